/*
 * Exports client rows for the current or filtered firms from an Oracle database to a
 * pipe-delimited text file and returns the same rows as a DataTable. Clientexportenabled assembles
 * one SELECT. In it, each firm-specific column is a correlated subquery opened by SynonymLookup
 * and closed by FirmCondition, and most of them are also narrowed by PeriodCondition.
 * FirmPlaceholders names the bind variables that the method then binds as firm0, firm1 and so on.
 * The connection held by loLdcommon must be open on entry; once the try block is reached, the
 * finally block disposes the command, the shared data adapter and that connection, and sets
 * loLdcommon.gcConn to null. Status or error text is left in loLdcommon.gcErrormessage, the file
 * path comes back through tcProductfile, and failures return null.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;

namespace brilarix
{
    public partial class brilarix : BLL.BllDisposable
    {
        /// <summary>
        /// Some switches are tested with == 1 and others with == 0 or != 0, so a value other than 0
        /// or 1 can take different branches in different places. For example, tnProductwisefile 2
        /// gets the _NRI file name but none of the writer's == 1 columns.
        /// </summary>
        public DataTable Clientexportenabled(string tcFilepath, Ldcommon.ldclasslibrary loLdcommon, int tnEntireclient, string tcClientlike, int tnOnlyactiveclient, string tcFirmfilter,
                                                                                                        out string tcProductfile, string tcVersionnumber,
                                                                          int tnTimeselection, DateTime tdStartdate, DateTime tdEnddate, int tnOnlymodified, int tnMarketwatch,
                                                                                                                                                   int tncodefilter, int tnIgnoreprovider, int tnUserdefinedfield1, int tnUserdefinedfield2, int tnProductwisefile, int tnUserdefinedfield3,
                                                                                                                                                                                                                             int tnExcludeNriclients, int tnOnlyNriclients, int tnUserdefinedfield4, int tnIgnoresuffix)
        {
            // This check returns before the try block, so the finally block does not run and the
            // connection is left as it was.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "No Connection with database. Please connect to database to execute this method";
                tcProductfile = null;
                return null;
            }
            // A 32-bit process on a 64-bit system is refused. This path closes the open connection
            // but, being outside the try block, does not dispose it.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Please set Platform of the calling application to 64-bit.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    tcProductfile = null;
                    return null;
                }
            }
            // These are declared outside the try block so the catch and finally blocks can close
            // the writer and dispose the command, and so the catch can log the SQL text built so
            // far.
            StreamWriter objWriter = null;
            string lcSQLCommand = string.Empty;
            DataTable loClients = null;
            OracleCommand loCommand = null;
            try
            {
                #region variable declarations
                string lcfilepath = "";
                string lcSelectionwhere = "";
                string lcselectioncriteria = "";
                string lcfilename = "";
                #endregion

                //get File path name
                if (tcFilepath.Trim() == "")
                    lcfilepath = System.IO.Path.GetTempPath();
                else
                    lcfilepath = tcFilepath.Trim();
                //check path
                if (System.IO.Directory.Exists(lcfilepath) == false)
                {
                    // A missing folder is created together with any missing parents. If creation
                    // throws, the error is logged and the method returns null, and that return
                    // still passes through the finally block, which disposes the connection.
                    try
                    {
                        System.IO.Directory.CreateDirectory(lcfilepath);
                    }
                    catch (Exception ex)
                    {
                        loLdcommon.gcErrormessage = "Directory : " + lcfilepath + " does not exist and unable to create new directory." + " Reason : System does not have permission to create the directory";
                        loLdcommon.WriteToErrorLog("GSSDI50", ex.StackTrace, loLdcommon.gcErrormessage, "", "100001", lcSQLCommand);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        tcProductfile = null;
                        return null;
                    }
                }
                //selection criteria  
                if (tnTimeselection == 1)
                {
                    // With tnTimeselection 1 the client's delta_dd, cut to its date, must fall
                    // within tdStartdate and tdEnddate inclusive. The time of day in both
                    // arguments is ignored because only yyyy-MM-dd is formatted.
                    lcSelectionwhere = lcSelectionwhere + " and trunc(bproduct.delta_dd)>=to_date('" + tdStartdate.ToString("yyyy-MM-dd") + "','YYYY-MM-DD')";
                    lcSelectionwhere = lcSelectionwhere + " and trunc(bproduct.delta_dd)<=to_date('" + tdEnddate.ToString("yyyy-MM-dd") + "','YYYY-MM-DD')";
                }
                //get file name
                lcfilename = string.Empty;
                // The name carries the user id and a timestamp to the second, and any nonzero
                // tnProductwisefile adds _NRI whatever tnExcludeNriclients holds. Two calls by the
                // same user into the same folder within one second produce the same name, and the
                // later StreamWriter overwrites the earlier file.
                if (tnProductwisefile == 0)
                    lcfilename = lcfilepath + "\\RS_CVT_CUSTOMERS_" + loLdcommon.gcUserid.Trim() + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                else if (tnExcludeNriclients == 1)
                    lcfilename = lcfilepath + "\\RS_CVT_CUSTOMERS_" + loLdcommon.gcUserid.Trim() + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_NRI" + ".txt";
                else
                    lcfilename = lcfilepath + "\\RS_CVT_CUSTOMERS_" + loLdcommon.gcUserid.Trim() + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_NRI" + ".txt";
                //Get DataTable
                loClients = new DataTable();

                // DISTINCT applies to the whole row, so a client whose code exists in several
                // selected firms yields one row per firm, since FIRM_ID differs.
                lcSQLCommand += "select distinct bgroup.id as FIRM_ID, bproduct.product_id as PRODUCT_ID, bproduct.name as NAME, bproduct.name1 as NAME1,";
                // Each firm-specific column follows the same steps: SynonymLookup opens a subquery
                // and its 'in (' list, FirmCondition supplies the firm ids and closes the list,
                // and the following ') as NAME' closes the subquery. With tcFirmfilter '10,20'
                // this gives (select max(s.nsic_code) from synonym s where s.code = synonym.code
                // and s.group_id in (:firm0,:firm1)) as NSIC_CODE.
                lcSQLCommand += " bproduct.ntlldgrname, bproduct.grff, bproduct.crshrname, bproduct.regname," + SynonymLookup("nsic_code");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter);
                lcSQLCommand += ") as NSIC_CODE," + SynonymLookup("cr_dr");
                // From CR_DR through DISCPATTERN the lookup also takes PeriodCondition, so with
                // tnOnlymodified 1 only code rows whose delta_dd falls in the period count.
                // NSIC_CODE, PLSNOTUSED and PlsNOTUSED2 never take that condition.
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as CR_DR," + SynonymLookup("cash_flag");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as CASH_FLAG," + SynonymLookup("code2");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as CODE2," + SynonymLookup("cpr_code");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as cpr_code," + SynonymLookup("elements");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as ELEMENTS," + SynonymLookup("prod_categ");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as PROD_CATEG," + SynonymLookup("labelflag");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as LABELFLAG," + SynonymLookup("disctype");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as DISCTYPE," + SynonymLookup("discpattern");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter) + PeriodCondition(tdStartdate, tdEnddate, tnOnlymodified);
                lcSQLCommand += ") as DISCPATTERN," + SynonymLookup("plsnotused");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter);
                // SODC_CODE and, below, STATECODE are read from bgroup for the firms in
                // gcFirmnumber, pasted in as text, and ignore tcFirmfilter. gcFirmnumber must
                // therefore be a comma-separated id list that is valid inside SQL.
                lcSQLCommand += ") as PLSNOTUSED, (select max(g.sodc_code) from bgroup g where g.id in (";
                lcSQLCommand += loLdcommon.gcFirmnumber + ")";
                lcSQLCommand += ") as SODC_CODE," + SynonymLookup("plsnotused2");
                lcSQLCommand += FirmCondition(loLdcommon, tcFirmfilter);
                lcSQLCommand += ") as PlsNOTUSED2, (select max(g.statecode) from bgroup g where g.id in (";
                lcSQLCommand += loLdcommon.gcFirmnumber + ")";
                lcSQLCommand += ") as STATECODE, ";
                // tnOnlyNriclients is selected back unchanged as the literal column onlynri.
                lcSQLCommand += tnOnlyNriclients.ToString();
                lcSQLCommand += " as onlynri, case when ";
                lcSQLCommand += tnIgnoresuffix.ToString();
                // When tnIgnoresuffix is 1, CODE keeps only the first eight characters; SUFFIX is
                // always the rest from the ninth character on. A code ABCDEFGH01 gives CODE
                // ABCDEFGH (or the full code when the switch is not 1) and SUFFIX 01, while a code
                // of eight or fewer characters gives a null SUFFIX.
                lcSQLCommand += " = 1 then substr(synonym.code,1,8) else synonym.code end as CODE, substr(synonym.code,9) as SUFFIX,";

                // The real GSTIN is selected only when tnIgnoresuffix, tnProductwisefile and
                // tnOnlyNriclients are all nonzero. Otherwise the column is an empty string, which
                // Oracle treats as null.
                if (tnIgnoresuffix == 0 || tnProductwisefile == 0 || tnOnlyNriclients == 0)
                    lcSQLCommand += " '' as GST_REG_NO, ";
                else
                    lcSQLCommand += " synonym.GSTIN as GST_REG_NO,";
                lcSQLCommand += " bproduct.phoneno as PHONENO, bproduct.mobile_no as MOBILE_NO, bproduct.contact_person as CONTACT_PERSON, bproduct.lat_long as LAT_LONG";

                // tnUserdefinedfield1, and tnUserdefinedfield3 further down, pick a column number
                // N and select bproduct.udfN as text, or an empty value when 0. For example, 5
                // selects nvl(to_char(bproduct.udf5),''). Neither column gets an alias.
                if (tnUserdefinedfield1 != 0)
                {
                    lcSQLCommand += ", nvl(to_char(bproduct.udf" + tnUserdefinedfield1.ToString() + "),'')";
                }
                else
                {
                    lcSQLCommand += ",''";
                }
                // tnUserdefinedfield2 and tnUserdefinedfield4 add a column only when nonzero,
                // aliased udfN and BRAND_ID. The writer reads those names under the same != 0
                // tests, so both places must stay alike or the row lookup throws on a missing
                // column.
                if (tnUserdefinedfield2 != 0)
                {
                    lcSQLCommand += ", nvl(to_char(bproduct.udf" + tnUserdefinedfield2.ToString();
                    lcSQLCommand += "),'') as udf" + tnUserdefinedfield2.ToString();
                }
                if (tnUserdefinedfield4 != 0)
                {
                    lcSQLCommand += ", nvl(to_char(bproduct.udf" + tnUserdefinedfield4.ToString();
                    lcSQLCommand += "),'') as BRAND_ID";
                }
                // With tnProductwisefile 0 the extra column is stkratio when tnExcludeNriclients
                // is 1 and GST_Reg_TYPE otherwise. With a nonzero tnProductwisefile, GST_Reg_Type
                // is added only when tnIgnoresuffix is nonzero.
                if (tnProductwisefile == 0)
                {
                    if (tnExcludeNriclients == 1)
                        lcSQLCommand += ",bproduct.stkratio";
                    else
                        lcSQLCommand += ",bproduct.GST_Reg_TYPE";
                }
                else if (tnIgnoresuffix != 0)
                    lcSQLCommand += ", bproduct.GST_Reg_Type  ";

                if (tnUserdefinedfield3 != 0)
                    lcSQLCommand += ",nvl(to_char(bproduct.udf" + tnUserdefinedfield3.ToString() + "),'')";
                else
                    lcSQLCommand += ",'' ";
                // Client, code row and firm are joined by product_id and by the code row's
                // group_id. The clause that follows drops product ids beginning with a space when
                // tnIgnoreprovider is 0, and those beginning with the literal MY_COMP otherwise.
                lcSQLCommand += " from bproduct, synonym, bgroup where synonym.product_id = bproduct.product_id and bgroup.id = synonym.group_id";

                //Ignore 
                if (tnIgnoreprovider == 0)
                    lcSQLCommand += " and (substr(bproduct.product_Id,1,1)<>' ')";
                else
                    lcSQLCommand += " and (substr(bproduct.product_Id,1,7)<>'MY_COMP')";

                #region Filter part
                lcselectioncriteria = "";
                // The date window built earlier is placed first, ahead of the name, firm, activity
                // and modification filters.
                lcselectioncriteria = lcselectioncriteria + lcSelectionwhere;
                // With tnEntireclient 0 the client's trimmed, upper-cased name must start with
                // tcClientlike. Single quotes are doubled so they stay inside the literal, and %
                // or _ in the value act as wildcards. The pattern itself is not upper-cased, so
                // lower-case letters in it never match. A null tcClientlike becomes an empty
                // prefix that matches every non-null name.
                if (tnEntireclient == 0)
                    lcselectioncriteria = lcselectioncriteria + " and upper(rtrim(ltrim(bproduct.name))) like '" + (tcClientlike ?? "").Replace("'", "''") + "%'";

                //Firmnumber if empty then current firmnumber
                if (tcFirmfilter == String.Empty)
                    lcselectioncriteria = lcselectioncriteria + " and bgroup.Id in (" + loLdcommon.gcFirmnumber + ")";
                else
                    lcselectioncriteria = lcselectioncriteria + " and bgroup.Id in (" + FirmPlaceholders(tcFirmfilter) + ")";

                // Inactive clients are left out only when tnOnlyactiveclient is 1.
                if (tnOnlyactiveclient == 1)
                {
                    lcselectioncriteria = lcselectioncriteria + " and bproduct.Inactive=0";
                }
                // With tnOnlymodified 1 the client's u_entdt must be on or after tdStartdate.
                // Unlike the tnTimeselection window, there is no upper bound here.
                if (tnOnlymodified == 1)
                {
                    lcselectioncriteria = lcselectioncriteria + " and trunc(bproduct.u_entdt)>=to_date('" + tdStartdate.ToString("yyyy-MM-dd") + "','YYYY-MM-DD')";
                }
                lcSQLCommand += lcselectioncriteria;
                // Rows are ordered by product id, then code, then trimmed name, then GST columns
                // whose order depends on tnProductwisefile and tnIgnoresuffix. File lines follow
                // this order.
                lcSQLCommand += " order by bproduct.product_id, synonym.code, trim(bproduct.name),";
                if (tnProductwisefile == 0)
                {
                    lcSQLCommand += " bproduct.GST_Reg_TYPE,";
                    lcSQLCommand += " synonym.GSTIN";
                }
                else if (tnIgnoresuffix == 0)
                {
                    lcSQLCommand += " synonym.GSTIN,";
                    lcSQLCommand += " bproduct.GST_Reg_TYPE";
                }
                else
                {
                    lcSQLCommand += " bproduct.GST_Reg_Type";

                }

                #endregion
                // BindByName is needed because each :firmN placeholder appears once per lookup
                // column and again in the main filter; by name, one parameter serves every
                // occurrence.
                loCommand = new OracleCommand(lcSQLCommand, loLdcommon.gcConn);
                loCommand.BindByName = true;
                // The loop splits tcFirmfilter exactly as FirmPlaceholders does, so parameter
                // firmJ always lines up with the J-th entry, and values are trimmed, so '10, 20'
                // binds 10 and 20. With no filter nothing is bound, because the SQL then holds
                // gcFirmnumber as text.
                if (!string.IsNullOrEmpty(tcFirmfilter))
                {
                    string[] laFirms = tcFirmfilter.Split(',');
                    for (int j = 0; j < laFirms.Length; j++)
                        loCommand.Parameters.Add("firm" + j, OracleDbType.Varchar2).Value = laFirms[j].Trim();
                }
                // The adapter is kept on loLdcommon.moDataadapter, which the finally block
                // disposes and resets.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                loLdcommon.moDataadapter.Fill(loClients);
                // The first line of the file is a creation stamp, and the client lines follow in
                // query order.
                objWriter = new StreamWriter(lcfilename);
                objWriter.WriteLine("File Created at -- " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                int lntotalrecord = 0;
                // lntotalrecord counts the lines written, so it ends equal to the row count unless
                // a write throws and the catch takes over. The udf1 and udf3 columns, GST_REG_NO,
                // onlynri and the GST type column are selected but not written.
                for (int i = 0; i <= loClients.Rows.Count - 1; i++)
                {
                    // NAME is padded and cut to 45 characters, and the five joined name parts to
                    // 100, before trimming, so short values never make Substring throw. When
                    // tnProductwisefile, tnExcludeNriclients or tnOnlyNriclients is 1 and CODE2
                    // does not start with OM, CODE2 and cpr_code are joined, so AB and 12 give
                    // AB12. Under the first two switches the next field is OMEB for an OM prefix
                    // and OMIN otherwise. BRAND_ID and udf2 are cut to 10 characters. SUFFIX and a
                    // closing pipe appear only when tnProductwisefile, tnExcludeNriclients or
                    // tnIgnoresuffix is 1.
                    objWriter.WriteLine(Convert.ToString(loClients.Rows[i]["SODC_CODE"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["FIRM_ID"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["CODE"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["PRODUCT_ID"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["NAME"]).PadRight(45, ' ').Substring(0, 45).Trim() + "|"
                                     + (Convert.ToString(loClients.Rows[i]["NAME1"]).Trim()
                                      + Convert.ToString(loClients.Rows[i]["ntlldgrname"]).Trim()
                                      + Convert.ToString(loClients.Rows[i]["grff"]).Trim()
                                      + Convert.ToString(loClients.Rows[i]["crshrname"]).Trim()
                                      + Convert.ToString(loClients.Rows[i]["regname"]).Trim()).PadRight(100, ' ').Substring(0, 100).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["CR_DR"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["CASH_FLAG"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["PHONENO"]).Trim() + "|"
                                     + ((tnProductwisefile == 1 || tnExcludeNriclients == 1 || tnOnlyNriclients == 1) && Convert.ToString(loClients.Rows[i]["CODE2"]).Trim().PadRight(2, ' ').Substring(0, 2) != "OM" ? Convert.ToString(loClients.Rows[i]["CODE2"]).Trim() + Convert.ToString(loClients.Rows[i]["cpr_code"]).Trim() : Convert.ToString(loClients.Rows[i]["CODE2"]).Trim()) + "|"
                                     + (tnProductwisefile == 1 || tnExcludeNriclients == 1 ? (Convert.ToString(loClients.Rows[i]["CODE2"]).Trim().PadRight(2, ' ').Substring(0, 2) == "OM" ? "OMEB" : "OMIN") : Convert.ToString(loClients.Rows[i]["CODE2"]).Trim()) + "|"
                                     + Convert.ToString(loClients.Rows[i]["cpr_code"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["MOBILE_NO"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["PlsNOTUSED2"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["ELEMENTS"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["NSIC_CODE"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["PLSNOTUSED"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["PROD_CATEG"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["LABELFLAG"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["CONTACT_PERSON"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["STATECODE"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["LAT_LONG"]).Trim() + "|"
            + (tnUserdefinedfield4 != 0 ? Convert.ToString(loClients.Rows[i]["BRAND_ID"]).Trim().PadRight(10, ' ').Substring(0, 10).Trim() : "") + "|"
                                     + (tnUserdefinedfield2 != 0 ? Convert.ToString(loClients.Rows[i]["udf" + tnUserdefinedfield2.ToString()]).Trim().PadRight(10, ' ').Substring(0, 10).Trim() : "") + "|"
                                     + (tnProductwisefile == 1 || tnExcludeNriclients == 1 || tnOnlyNriclients == 1 ? (Convert.ToString(loClients.Rows[i]["CODE2"]).Trim().PadRight(2, ' ').Substring(0, 2) != "OM" ? Convert.ToString(loClients.Rows[i]["CODE2"]).Trim() + Convert.ToString(loClients.Rows[i]["cpr_code"]).Trim() : Convert.ToString(loClients.Rows[i]["cpr_code"]).Trim()) : "") + "|"
                                     + Convert.ToString(loClients.Rows[i]["DISCTYPE"]).Trim() + "|"
                                     + Convert.ToString(loClients.Rows[i]["DISCPATTERN"]).Trim() + "|"
                                     + (tnProductwisefile == 1 || tnExcludeNriclients == 1 || tnOnlyNriclients == 1 ? Convert.ToString(loClients.Rows[i]["CODE2"]).Trim() + Convert.ToString(loClients.Rows[i]["cpr_code"]).Trim() : "") + "|"
                                     + (tnProductwisefile == 1 || tnExcludeNriclients == 1 || tnIgnoresuffix == 1 ? Convert.ToString(loClients.Rows[i]["SUFFIX"]) : "")
                                     + (tnExcludeNriclients == 1 || tnProductwisefile == 1 || tnIgnoresuffix == 1 ? "|" : "")
                                     );
                    lntotalrecord++;
                }
                // The writer is closed before the file is measured, so the buffered text is
                // flushed and the length and write time logged next are final.
                if (objWriter != null) objWriter.Close();
                // The export is recorded with the file name and version joined by a hyphen, the
                // row count, the written count, the file size and its last write time.
                loLdcommon.setUserImportFilesstat(System.DateTime.Now, "Brilarix Export", lcfilename.Trim() + "-" + tcVersionnumber.Trim(), "", "", 0, loClients.Rows.Count, lntotalrecord, new FileInfo(lcfilename).Length, File.GetLastWriteTime(lcfilename), 0, 0.00);
                tcProductfile = lcfilename;
                // On success gcErrormessage carries the exported row count rather than an error.
                loLdcommon.gcErrormessage = "No of Exported Records : " + loClients.Rows.Count.ToString();
                // The connection is closed here, then disposed and cleared in the finally block.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                objWriter?.Dispose();
                objWriter = null;
                lcSQLCommand = null;
                return loClients;
            }
            catch (Exception ex)
            {
                Int32 lnLinenumber = 0;
                // The number after ':line' in the stack trace is taken when the trace has text
                // following the word line. Otherwise it stays 0.
                if (Regex.IsMatch(ex.StackTrace, "(?<=line)(.|\n|\r)+")) { if (Regex.Match(ex.StackTrace, "(?<=line)(.|\n|\r)+").Index > 0) { lnLinenumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line ([0-9]+)").Groups[1].Value); } }
                loLdcommon.gcErrormessage = "Error: " + ex.Message + System.Environment.NewLine + "Method Name: " + MethodBase.GetCurrentMethod().Name + "Line Number: " + lnLinenumber;
                // The log entry includes the SQL built so far, which is partial if the failure
                // came during assembly.
                loLdcommon.WriteToErrorLog("GSSDI50", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSQLCommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // The writer is closed so a partly written file is released. tcProductfile is null
                // and the caller gets no table.
                if (objWriter != null) objWriter.Close();
                objWriter?.Dispose();
                objWriter = null;
                tcProductfile = null;
                return null;
            }
            finally
            {
                // This block runs after every return inside the try block, including the directory
                // failure and the catch. The connection is disposed and gcConn set to null, so
                // loLdcommon needs a new open connection before any further call.
                if (loLdcommon.moDataadapter != null)
                    loLdcommon.moDataadapter.Dispose();
                loLdcommon.moDataadapter = null;
                if (loCommand != null)
                    loCommand.Dispose();
                if (loLdcommon.gcConn != null)
                    loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Completes an 'in (' list that the caller has opened, then closes it. With no filter the
        /// list is gcFirmnumber as text; otherwise it is the firm placeholders, so '10,20' gives
        /// ':firm0,:firm1)'.
        /// </summary>
        private static string FirmCondition(Ldcommon.ldclasslibrary loLdcommon, string tcFirmfilter)
        {
            if (string.IsNullOrEmpty(tcFirmfilter))
                return loLdcommon.gcFirmnumber + ")";
            return FirmPlaceholders(tcFirmfilter) + ")";
        }

        /// <summary>
        /// Makes one placeholder per comma-separated entry, named by position only, and
        /// Clientexportenabled binds values under the same names. Empty entries still get a
        /// placeholder, so '10,,20' yields three names and binds an empty value to firm1.
        /// </summary>
        private static string FirmPlaceholders(string tcFirmfilter)
        {
            string[] laFirms = tcFirmfilter.Split(',');
            string[] laNames = new string[laFirms.Length];
            for (int i = 0; i < laFirms.Length; i++)
                laNames[i] = ":firm" + i;
            return string.Join(",", laNames);
        }

        // the lookup's code row s: with tnOnlymodified 1, only one changed in the period
        private static string PeriodCondition(DateTime tdStartdate, DateTime tdEnddate, int tnOnlymodified)
        {
            // The trailing 'or N = 0' turns the date test off when tnOnlymodified is 0, because
            // 'or 0 = 0' is always true. Any other value leaves only the inclusive range on
            // delta_dd. The result must go inside the subquery's where clause, after the closed
            // group list.
            return " and (trunc(s.delta_dd) between to_date('" + tdStartdate.ToString("yyyy-MM-dd") + "','YYYY-MM-DD')"
                 + " and to_date('" + tdEnddate.ToString("yyyy-MM-dd") + "','YYYY-MM-DD')"
                 + " or " + tnOnlymodified.ToString() + " = 0)";
        }

        // a firm-specific value of the client's code row, from that row in the firms that follow
        private static string SynonymLookup(string tcColumn)
        {
            // Returns an unclosed fragment ending in 'in ('. The caller must add the group list,
            // its closing parenthesis and one more to end the subquery. max picks a single value
            // when several code rows in the listed firms have one.
            return " (select max(s." + tcColumn + ") from synonym s where s.code = synonym.code and s.group_id in (";
        }

    }
}
