/*
 * Exports client bank-mapping records from an Oracle database to a dated text file and returns the
 * rows it wrote. Bankmapping first checks the open connection held by the shared ldclasslibrary
 * object and prepares an output folder. It then reads the filename rows from msbankmaptrans into
 * the out table. Next it builds one UNION query over sbclt_det and msfirminvestdetail, with
 * filters set by the integer flags. Each result row becomes one numbered line in the file, and
 * import statistics are then recorded through the shared object, whose gcErrormessage carries the
 * outcome.
 */
using System;
using System.Data;
using System.IO;
using BLL;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Reflection;

namespace brilarix
{
    public partial class brilarix : BllDisposable
    {
        #region Methods

        /// <summary>
        /// Returns the exported rows, or null on any failure with the reason left in
        /// gcErrormessage. The integer flags act as switches compared against 0 or 1. The columns
        /// of the returned table are named by the first SELECT: cFirmcode, cSrcsolid, cClientcode,
        /// ccltname, cpannum and caadharnum. tblFilename receives the msbankmaptrans rows plus one
        /// added row holding the export path.
        /// </summary>
        public DataTable Bankmapping(int tnEntireclients, string tcClientcode, string tcFilepath, string tcFilename, ldclasslibrary loLdcommon, out DataTable tblFilename,
            string tcFirmfilter, int tnIncludedormant, int tnIgnoreprovider, int tnProductwisefile,
            int tnTimeselection, DateTime tdStartdate, DateTime tdEnddate, int tnOnlymodified, int tnIgnoresuffix)
        {
            //check - connections open
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                // This return happens before the try block, so the finally block does not run and
                // the connection is left as it is.
                loLdcommon.gcErrormessage = "Connection closed";//(E1)
                tblFilename = null;
                return null;
            }

            // On a 32-bit operating system this check is skipped and processing continues. Only a
            // 32-bit process on a 64-bit system is rejected.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "This utility requires a 64 bit operating system";//(E205)
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    tblFilename = null;
                    return null;
                }
            }

            // Declared outside the try block so the catch block can still close a half-written
            // file.
            StreamWriter objStreamWriter = null;
            tblFilename = new DataTable();
            string lcSql = string.Empty;

            try
            {
                #region Create Directory

                string lcDirectory;
                // An empty or whitespace-only path falls back to the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcDirectory = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcDirectory = tcFilepath.Trim();
                }

                if (!System.IO.Directory.Exists(lcDirectory))
                {
                    try
                    {
                        //create directory if it doesn't exist
                        System.IO.Directory.CreateDirectory(lcDirectory);
                    }
                    catch (Exception e)
                    {
                        loLdcommon.gcErrormessage = "ERROR: " + "Please check if the folder " + lcDirectory + " is present, and try again.";//(E350)
                        // The logged SQL is still empty here because no query has been built yet.
                        loLdcommon.WriteToErrorLog("ERR10000", e.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);
                        //clean up
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        tblFilename = null;
                        return null;
                    }
                }
                #endregion Create Directory

                // Filling tblFilename from this query gives it the cFilename and iRowfilter
                // columns that the row added after the export relies on.
                lcSql = "SELECT nTranid, iLabel, cFromfirm, cTofirm, cFromaccount, cToaccount";
                lcSql += ", cFilename, iRowfilter";
                lcSql += " FROM msbankmaptrans  WHERE nTranid = 36 ";
                lcSql += " AND nFirmid = 93 ";
                lcSql += " ORDER BY iSrNo";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(tblFilename);

                // With no filter, the firm code must equal gcFirmnumber. Otherwise the filter text
                // follows the column name with "==" turned into "=" and a closing quote appended,
                // so a filter of "=='F1" becomes "and m.cFirmcode ='F1'".
                string lcFirmfil = (string.IsNullOrEmpty(tcFirmfilter)) ? " and m.cFirmcode= '" + loLdcommon.gcFirmnumber + "' " : "and m.cFirmcode " + tcFirmfilter.Replace("==", "=") + "'";
                string lcModifiedDate = string.Empty;
                // The optional modified-date range is added to the second and third branches only
                // when tnTimeselection is 1.
                if (tnTimeselection == 1)
                {
                    lcModifiedDate += "  and m.dModified between to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                    lcModifiedDate += " and to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                }

                lcSql = string.Empty;
                // The first branch takes clients with a non-blank cSrcsolid. It always applies the
                // start and end dates, whatever tnTimeselection holds. The nModified test admits
                // every row when tnOnlymodified is 0, and only rows with nModified of at least 1
                // when it is 1, with null counted as 0.
                lcSql += "SELECT distinct m.cFirmcode, m.cSrcsolid ";
                lcSql += ", m.cClientcode, m.ccltname, m.cpannum, m.caadharnum ";
                lcSql += "FROM sbclt_det m ";
                lcSql += "WHERE length(rtrim(m.cSrcsolid))>0 ";
                if (string.IsNullOrEmpty(tcFirmfilter))
                {
                    lcSql += "AND m.cFirmcode= '" + loLdcommon.gcFirmnumber + "' ";
                }
                else
                {
                    lcSql += "AND m.cFirmcode " + tcFirmfilter.Replace("==", "=") + "'";
                }
                lcSql += "And m.dModified between to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                lcSql += " and to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                lcSql += "and nvl(m.nModified,0) >= " + tnOnlymodified.ToString() + "";
                // UNION removes duplicate rows across branches, and the result takes its column
                // names from the first SELECT. The cbenfacc values selected here therefore appear
                // under the cSrcsolid column name.
                lcSql += " UNION ";
                lcSql += "SELECT distinct m.cFirmcode, m.cbenfacc ";
                lcSql += ", m.cClientcode, m.ccltname, m.cpannum, m.caadharnum ";
                lcSql += "FROM sbclt_det m, msfirminvestdetail p ";
                lcSql += "WHERE length(rtrim(m.cbenfacc))>0 ";
                lcSql += "and p.cClientcode = m.cClientcode ";
                lcSql += "and p.cFirmcode = m.cFirmcode ";
                // The fixed firm list and lcFirmfil (appended further down) both apply, so a row
                // must satisfy both firm conditions.
                lcSql += " and m.cFirmcode in( '5011..2456','5011..2337') ";
                lcSql += " and (m.cscheme <> 'INSCID' and length(ltrim(m.cScheme))>0 and m.cscheme is not null) ";
                lcSql += "and m.cpannum is not null ";
                lcSql += "and m.cclientcode is not null ";
                lcSql += "and length(rtrim(m.cclientcode))>0 ";
                lcSql += "and m.cstatus is not null ";
                lcSql += "and m.ccltname is not null ";
                // The :pClientcode placeholder is bound after the query is built, under the same
                // tnEntireclients test.
                if (tnEntireclients == 0)
                {
                    lcSql += " and m.cClientcode=:pClientcode ";
                }
                lcSql += "and m.cdefaultclearingbank is not null ";
                lcSql += "and m.cpayee_accno is not null ";
                lcSql += "and m.cpayee_ifsc is not null ";
                lcSql += "and m.cSrcsolid is not null ";
                lcSql += "and m.dModified is not null ";
                lcSql += "and length(rtrim(m.cpannum))>0 ";
                lcSql += "and p.cstatus is not null ";
                lcSql += "and m.cpayee_bankname is not null ";
                lcSql += "and m.cpayee_branchname is not null ";
                if (tnIncludedormant == 1)
                {
                    // With dormant included, only modes 'A' and 'D' pass, so a mode such as 'X'
                    // passes when tnIncludedormant is 0 but is dropped when it is 1.
                    lcSql += "and m.cAccmode in ('A','D') ";
                }
                else
                {
                    lcSql += "and m.cAccmode != 'D' ";
                }
                lcSql += "and m.cbenfacc is not null ";
                lcSql += "and m.cFirmcode is not null ";
                lcSql += "and m.cbenf_benfid is not null ";
                lcSql += "and m.cusercode is not null ";
                if (tnProductwisefile == 1)
                {
                    lcSql += " and m.cscheme <> 'INSCID' ";
                }
                if (tnOnlymodified == 1)
                {
                    lcSql += "and m.dModified >= m.dCreated ";
                    lcSql += "and m.cModified = 'Y' ";
                }
                // lcFirmfil and lcModifiedDate each begin with "and", so they can be joined
                // straight onto the preceding condition.
                lcSql += "and m.cclientcode <> ' ' " + lcFirmfil + "" + lcModifiedDate;
                lcSql += "and m.cclientcode = p.cclientcode ";
                lcSql += "and m.dModified is not null ";
                if (tnOnlymodified == 1)
                {
                    lcSql += "and m.dModified >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                }
                if (tnIgnoreprovider == 0)
                {
                    // When tnIgnoreprovider is 0, client names containing PROV in any letter case
                    // are dropped. When it is 1, they are kept.
                    lcSql += "and upper(m.ccltname) not like '%PROV%' ";
                }
                // The third branch puts the investment-detail client code into both the second and
                // third columns. The output loop reads the third column, so that code is what gets
                // written.
                if (tnProductwisefile == 1)
                {
                    lcSql += "union ";
                    if (tnIgnoresuffix == 0)
                    {
                        lcSql += "SELECT distinct m.cFirmcode, p.cclientcode cClientcode ";
                        lcSql += ", p.cclientcode, m.ccltname, m.cpannum, m.caadharnum ";
                    }
                    else
                    {
                        // With tnIgnoresuffix set, only the first 8 characters are kept, so
                        // "ABCDEFGH01" becomes "ABCDEFGH". Codes sharing that prefix can then
                        // merge under DISTINCT and UNION when the other columns match.
                        lcSql += "SELECT distinct m.cFirmcode, substr(p.cclientcode,1,8) cClientcode ";
                        lcSql += ", substr(p.cclientcode,1,8), m.ccltname, m.cpannum, m.caadharnum ";
                    }
                    lcSql += "FROM sbclt_det m, msfirminvestdetail p ";
                    lcSql += "WHERE length(rtrim(m.cbenfacc))>0 ";
                    lcSql += "and p.cClientcode = m.cClientcode ";
                    lcSql += "and p.cFirmcode = m.cFirmcode ";
                    lcSql += " and m.cFirmcode in( '5011..2456','5011..2337') ";
                    lcSql += " and (m.cscheme <> 'INSCID' and length(ltrim(m.cScheme))>0 and m.cscheme is not null) ";
                    lcSql += "and m.cpannum is not null ";
                    lcSql += "and m.cclientcode is not null ";
                    lcSql += "and length(rtrim(m.cclientcode))>0 ";
                    lcSql += "and m.cstatus is not null ";
                    lcSql += "and m.ccltname is not null ";
                    // This test always holds inside the enclosing productwise block, so these
                    // filters always apply to the third branch.
                    if (tnProductwisefile == 1)
                    {
                        lcSql += "and p.norder ='1' ";
                        lcSql += "and m.cScheme != 'INSCID' ";
                        lcSql += "and p.cScheme not in('BONUS','LSCAPI','RMKHI','RMKLO','TRANS','_UG_','RIMBES01','FORF1','KP1005','KP1010','KP1015','KP1020','KP1025','KP1030','KP1035','KP1040','KP1045','KP1050','KP1055','KP1060','KP1065','KP1070','KP1075','KP1080','KP1085','KP1090','KP1095','KP1100','KP1105','KP1110') ";
                        lcSql += "and p.cAccoutcode not in('CD0903','CD0904','CD0905','CD0906','CD0907','CD0908','CD0909','CD0910','CD0911','CD0912','CD0913','CD0914','CD0915','CD0916','CD0917','CD0918','CD0919','CD0920','CD0921','CD0922','CD0923','CD0924','CD0925','CD0926','CD0927','CD0928','CD0929','CD0930','CD0931','CD0932','CD0933','CD0934','CD0935','CD0936','CD0937','CD0938','CD0939','CD0940','CD0941','CD0942','CD0943','CD0944','CD0945','CD0946','CD0947','CD0948','CD0949','CD0950','CD0951','CD0952','CD0953','CD0954','CD0955','CD0956','CD0957','CD0958','CD0959','CD0960','CD0961','CD0962','CD0963','CD0964','CD0965','CD0966','CD0967','CD0968','CD0969','CD0970','CD0971','CD0972','CD0973','CD0974','CD0975','CD0976','CD0977','CD0978','CD0979','CD0980','CD0981','CD0982','CD0983','CD0984','CD0985','CD0986','CD0987','CD0988', 'CD0989','CD0990','CD0991','CD0992','CD0993','CD0995','CD0996','CD0997','CD0998','CD0999','CD1000','CD1001','CD1002','CD1003','CD1004','CD1005','CD1006','CD1007','CD1008','CD1009','CD1010','CD1011','CD1012','CD1013','CD1014','CD1015','CD1016','CD1017','CD1018','CD1019','CD1020','CD1021','CD1022','CD1023','CD1024','CD1025','CD1026','CD1027','CD1028','CD1029','CD1030','CD1031','CD1032','CD1033','CD1034','CD1035','CD1036','RMBMIP','FUTWS') ";
                        lcSql += "and p.cclientcode is not null ";
                        lcSql += "and length(rtrim(p.cclientcode))>0 ";
                        lcSql += "and p.cScheme is not null ";
                        lcSql += "and p.cAccoutcode is not null ";
                    }
                    if (tnEntireclients == 0)
                    {
                        // Both uses of :pClientcode share one name, so with BindByName a single
                        // bound parameter serves both.
                        lcSql += " and p.cClientcode=:pClientcode ";
                    }
                    lcSql += "and m.cdefaultclearingbank is not null ";
                    lcSql += "and m.cpayee_accno is not null ";
                    lcSql += "and m.cpayee_ifsc is not null ";
                    lcSql += "and m.cSrcsolid is not null ";
                    lcSql += "and m.dModified is not null ";
                    lcSql += "and length(rtrim(m.cpannum))>0 ";
                    lcSql += "and p.cstatus is not null ";
                    lcSql += "and m.cpayee_bankname is not null ";
                    lcSql += "and m.cpayee_branchname is not null ";
                    if (tnIncludedormant == 1)
                    {
                        lcSql += "and m.cAccmode in ('A','D') ";
                    }
                    else
                    {
                        lcSql += "and m.cAccmode != 'D' ";
                    }
                    lcSql += "and m.cbenfacc is not null ";
                    lcSql += "and m.cFirmcode is not null ";
                    lcSql += "and m.cbenf_benfid is not null ";
                    lcSql += "and m.cusercode is not null ";
                    lcSql += "and p.cScheme <> 'INSCID' ";
                    if (tnOnlymodified == 1)
                    {
                        lcSql += "and m.dModified >= m.dCreated ";
                        lcSql += "and m.cModified = 'Y' ";
                    }
                    lcSql += "and m.cclientcode <> ' ' " + lcFirmfil + "" + lcModifiedDate;
                    lcSql += "and m.cclientcode = p.cclientcode ";
                    lcSql += "and p.norder is not null ";
                    lcSql += "and m.dModified is not null ";
                    if (tnOnlymodified == 1)
                    {
                        lcSql += "and m.dModified >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                    }
                    if (tnIgnoreprovider == 0)
                    {
                        lcSql += "and upper(m.ccltname) not like '%PROV%' ";
                    }
                }
                // This condition attaches only to whichever branch comes last. ORDER BY 1 sorts
                // the whole UNION by firm code.
                lcSql += "and m.cFirmcode is not null ";
                lcSql += "ORDER BY 1";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                if (tnEntireclients == 0)
                {
                    loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                    // A null client code is bound as DBNull, and an equality test against NULL
                    // matches no rows.
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pClientcode", (object)tcClientcode ?? DBNull.Value));
                }
                DataTable lorsTrans = new DataTable();
                loLdcommon.moDataadapter.Fill(lorsTrans);
                // When there are no rows, the method clears the out table and sets the message
                // before returning null. The finally block still runs after this return.
                if (lorsTrans.Rows.Count == 0)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loLdcommon.gcErrormessage = "No outstanding data available"; //(E703)
                    tblFilename?.Dispose();
                    tblFilename = null;
                    lorsTrans?.Dispose();
                    lorsTrans = null;
                    lcSql = null;
                    return null;
                }

                // The path is the folder, a backslash, today's date as yyyyMMdd, an underscore and
                // tcFilename, e.g. "C:\out" plus "map.txt" gives "C:\out\<yyyyMMdd>_map.txt".
                // StreamWriter overwrites any existing file at that path.
                string lcExportfile = string.Concat(lcDirectory, @"\", DateTime.Now.ToString("yyyyMMdd"), "_", tcFilename);
                objStreamWriter = new StreamWriter(lcExportfile);
                // The header line uses a 12-hour clock with no AM/PM marker and is not counted in
                // lnCnttext.
                objStreamWriter.WriteLine("pos - line from " + DateTime.Now.ToString("hh:mm:ss"));
                long lnCntselected = lorsTrans.Rows.Count;
                long lnCnttext = 0;
                // Only cFilename and iRowfilter are set on this row, and its other columns stay
                // DBNull.
                DataRow loRow = tblFilename.NewRow();
                loRow["cFilename"] = lcExportfile;
                loRow["iRowfilter"] = 0;
                tblFilename.Rows.Add(loRow);

                for (int i = 0; i <= lorsTrans.Rows.Count - 1; i++)
                {
                    // Each line holds a 1-based index, then the code, name, PAN and Aadhaar
                    // values, e.g. "1.C1.N1.P1-A1.". Null values convert to empty text, so a
                    // missing Aadhaar gives "1.C1.N1.P1-.".
                    objStreamWriter.WriteLine((i + 1).ToString() + "." + Convert.ToString(lorsTrans.Rows[i]["cclientcode"]).Trim()
                        + "." + Convert.ToString(lorsTrans.Rows[i]["ccltname"]).Trim() + "."
                        + lorsTrans.Rows[i]["cpannum"].ToString().Trim() + "-"
                        + lorsTrans.Rows[i]["caadharnum"].ToString().Trim() + ".");
                    lnCnttext++;
                }
                objStreamWriter?.Close();
                // The writer is closed first, so the file length and last-write time passed here
                // reflect the flushed content. lnCntselected and lnCnttext are equal because each
                // row writes exactly one line.
                loLdcommon.setUserImportFilesstat(DateTime.Now, "Bankmap", lcExportfile, "", "", 0, lnCntselected, lnCnttext,
                           new FileInfo(lcExportfile).Length, File.GetLastWriteTime(lcExportfile), 0, 0);


                loLdcommon.gcErrormessage = "File generated successfully. No of records - " + lorsTrans.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                objStreamWriter?.Dispose();
                objStreamWriter = null;
                lcSql = null;

                return lorsTrans;
            }
            catch (Exception loEx)
            {
                int lnResult = 0;
                if (Regex.IsMatch(loEx.StackTrace, @":line [0-9]"))
                {
                    if (Regex.Match(loEx.StackTrace, @":line [0-9]").Index > 0)
                    {
                        lnResult = Convert.ToInt32(Regex.Match(loEx.StackTrace, @":line ([0-9]+)").Groups[1].Value);
                    }
                }

                loLdcommon.gcErrormessage = "ERROR: " + loEx.Message + Environment.NewLine + "Method:" + MethodBase.GetCurrentMethod().Name + "()" + ", Line:" + lnResult.ToString();//(E10000)
                loLdcommon.WriteToErrorLog("ERR10000", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Closing the writer flushes whatever was written, and any partial file stays on
                // disk.
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
                objStreamWriter?.Dispose();
                objStreamWriter = null;
                tblFilename = null;
                return null;
            }
            finally
            {
                // This runs after every return inside the try and catch blocks. It disposes the
                // adapter and connection and sets gcConn to null on the shared object, so gcConn
                // must be set again before the next call on that object.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        #endregion Methods
    }
}
