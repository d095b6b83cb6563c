/*
 * Holds one shared Oracle connection together with per-session values, and runs its queries and
 * inserts on that connection. gcConn has to hold an open connection, as initconnection.Connect
 * sets it, before any method here is called. getsetupparameters reports its outcome through
 * gcErrormessage. setUserImportFilesstat lets database exceptions reach its caller, while
 * WriteToErrorLog discards its own.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    public class ldclasslibrary
    {
        /// <summary>
        /// Stays null until a connection is assigned.
        /// </summary>
        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter;
        /// <summary>
        /// Holds "Connected" or "OK" after a success, or "ERROR: " followed by the exception
        /// message after a failure.
        /// </summary>
        public string gcErrormessage = string.Empty;
        public string gcFirmnumber = string.Empty;
        public string gcUserid = string.Empty;
        public string gcBranchid = string.Empty;
        public string gcBranchcode = string.Empty;
        public int gnSubho;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnTeamleaderfilter;
        public int gnIntroducerfilter;
        public int gnRelationshipfilter;
        public int gnCurDealerfilter;
        /// <summary>
        /// These start as empty arrays rather than null, so Length reads 0 until they are assigned.
        /// </summary>
        public string[] gaSubbranchho = new string[0];
        public string[] gaSubbranchcode = new string[0];

        /// <summary>
        /// Records one import run as a new userimportfilesstat row and returns that row's id as
        /// text. It has no try/catch, so a failed query or insert throws to the caller and leaves
        /// gcErrormessage as it was.
        /// </summary>
        public string setUserImportFilesstat(DateTime tdImported, string tcImporttype, string tcFilename, string tcRemarks1, string tcRemarks2, int tnStatus,
            long tnSelected, long tnWritten, long tnFilesize, DateTime tdLastwrite, int tnFlag, double tnValue)
        {
            // The new id is the table's current maximum plus one: a maximum of 41 gives 42, and an
            // empty table gives 1 because nvl turns the null max into 0.
            OracleCommand loCommand = new OracleCommand("select nvl(max(nid),0)+1 from userimportfilesstat", gcConn);
            string lcId = Convert.ToString(loCommand.ExecuteScalar());
            loCommand = new OracleCommand("insert into userimportfilesstat (nid, dimported, cimporttype, cfilename, cremarks1, cremarks2, nstatus, nselected, nwritten, nfilesize, dlastwrite, nflag, nvalue)"
                + " values (:pId, :pImported, :pImporttype, :pFilename, :pRemarks1, :pRemarks2, :pStatus, :pSelected, :pWritten, :pFilesize, :pLastwrite, :pFlag, :pValue)", gcConn);
            // With BindByName set, each parameter matches its :p placeholder by name instead of by
            // the order it was added.
            loCommand.BindByName = true;
            loCommand.Parameters.Add(new OracleParameter("pId", lcId));
            loCommand.Parameters.Add(new OracleParameter("pImported", tdImported));
            loCommand.Parameters.Add(new OracleParameter("pImporttype", tcImporttype));
            loCommand.Parameters.Add(new OracleParameter("pFilename", tcFilename));
            loCommand.Parameters.Add(new OracleParameter("pRemarks1", tcRemarks1));
            loCommand.Parameters.Add(new OracleParameter("pRemarks2", tcRemarks2));
            loCommand.Parameters.Add(new OracleParameter("pStatus", tnStatus));
            loCommand.Parameters.Add(new OracleParameter("pSelected", tnSelected));
            loCommand.Parameters.Add(new OracleParameter("pWritten", tnWritten));
            loCommand.Parameters.Add(new OracleParameter("pFilesize", tnFilesize));
            loCommand.Parameters.Add(new OracleParameter("pLastwrite", tdLastwrite));
            loCommand.Parameters.Add(new OracleParameter("pFlag", tnFlag));
            loCommand.Parameters.Add(new OracleParameter("pValue", tnValue));
            loCommand.ExecuteNonQuery();
            return lcId;
        }

        /// <summary>
        /// Returns the setupparameters rows for one module and section. A failure is not thrown;
        /// the table is still returned with only the rows Fill had loaded, so gcErrormessage, not
        /// the row count, shows whether the query worked.
        /// </summary>
        public DataTable getsetupparameters(int tnModule, int tnSection)
        {
            DataTable loSetup = new DataTable();
            try
            {
                OracleCommand loCommand = new OracleCommand("select * from setupparameters where nmodule = :pModule and nsection = :pSection", gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("pModule", tnModule));
                loCommand.Parameters.Add(new OracleParameter("pSection", tnSection));
                new OracleDataAdapter(loCommand).Fill(loSetup);
                // This is reached only after Fill completes, so it replaces any earlier "ERROR: "
                // text.
                gcErrormessage = "OK";
            }
            catch (Exception loEx)
            {
                gcErrormessage = "ERROR: " + loEx.Message;
            }
            return loSetup;
        }

        /// <summary>
        /// Inserts one errorlog row stamped with the local DateTime.Now. Any exception is
        /// swallowed, including the one raised when gcConn is unset, so nothing reaches the caller.
        /// </summary>
        public void WriteToErrorLog(string tcErrorcode, string tcStacktrace, string tcMessage, string tcFirmnumber, string tcUserid, string tcSql)
        {
            try
            {
                OracleCommand loCommand = new OracleCommand("insert into errorlog (dlogged, cerrorcode, cstacktrace, cmessage, cfirmnumber, cuserid, csql)"
                    + " values (:pLogged, :pErrorcode, :pStacktrace, :pMessage, :pFirmnumber, :pUserid, :pSql)", gcConn);
                loCommand.BindByName = true;
                loCommand.Parameters.Add(new OracleParameter("pLogged", DateTime.Now));
                loCommand.Parameters.Add(new OracleParameter("pErrorcode", tcErrorcode));
                loCommand.Parameters.Add(new OracleParameter("pStacktrace", tcStacktrace));
                loCommand.Parameters.Add(new OracleParameter("pMessage", tcMessage));
                loCommand.Parameters.Add(new OracleParameter("pFirmnumber", tcFirmnumber));
                loCommand.Parameters.Add(new OracleParameter("pUserid", tcUserid));
                loCommand.Parameters.Add(new OracleParameter("pSql", tcSql));
                loCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // the log must not hide the failure that the caller reports
            }
        }
    }
}
