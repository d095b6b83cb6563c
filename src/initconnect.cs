/*
 * Opens an Oracle connection from the given string and stores it on the shared ldclasslibrary
 * object, returning whether this worked and leaving a status text in gcErrormessage.
 */
using System;
using Oracle.ManagedDataAccess.Client;

namespace initconnect
{
    public class initconnection
    {
        public bool Connect(string tcConnectionstring, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                OracleConnection loConn = new OracleConnection(tcConnectionstring);
                loConn.Open();
                // The ldclasslibrary methods run their commands on this field, so they depend on
                // this succeeding first.
                loLdcommon.gcConn = loConn;
                loLdcommon.gcErrormessage = "Connected";
                return true;
            }
            catch (Exception loEx)
            {
                loLdcommon.gcErrormessage = "ERROR: " + loEx.Message;
                return false;
            }
        }
    }
}
