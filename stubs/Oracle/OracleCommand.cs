// Stand-in for Oracle.ManagedDataAccess.Client.OracleCommand, its parameters and OracleDbType:
// runs the statement on the SQLite connection and binds each parameter by its name (:name).
// Like Oracle, it refuses an empty statement (ORA-00900).
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Varchar2
    }

    public class OracleParameter
    {
        internal string ParameterName;
        public object Value;

        public OracleParameter(string tcName, object toValue)
        {
            ParameterName = tcName;
            Value = toValue;
        }
    }

    public class OracleParameterCollection
    {
        internal List<OracleParameter> maParameters = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter toParameter)
        {
            maParameters.Add(toParameter);
            return toParameter;
        }

        public OracleParameter Add(string tcName, OracleDbType tnType)
        {
            return Add(new OracleParameter(tcName, null));
        }
    }

    public class OracleCommand : IDisposable
    {
        internal string CommandText;
        internal OracleConnection Connection;
        public bool BindByName;
        public OracleParameterCollection Parameters = new OracleParameterCollection();

        public OracleCommand(string tcCommandtext, OracleConnection toConnection)
        {
            CommandText = tcCommandtext;
            Connection = toConnection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand loCommand = Prepare())
            {
                return loCommand.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand loCommand = Prepare())
            {
                return loCommand.ExecuteScalar();
            }
        }

        internal SqliteCommand Prepare()
        {
            if (string.IsNullOrWhiteSpace(CommandText))
            {
                throw new InvalidOperationException("ORA-00900: invalid SQL statement");
            }
            SqliteCommand loCommand = Connection.moSqlite.CreateCommand();
            loCommand.CommandText = CommandText;
            foreach (OracleParameter loParameter in Parameters.maParameters)
            {
                object loValue = loParameter.Value ?? DBNull.Value;
                if (loValue is DateTime)
                {
                    loValue = OracleFunctions.IsoDate((DateTime)loValue);
                }
                loCommand.Parameters.AddWithValue(":" + loParameter.ParameterName.TrimStart(':'), loValue);
            }
            return loCommand;
        }

        // each call makes and disposes its own SQLite command, so nothing is held between calls
        public void Dispose()
        {
        }
    }
}
