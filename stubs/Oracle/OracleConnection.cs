// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnection: no Oracle server can be had here,
// so it opens the SQLite file named by the connection string's Data Source (Microsoft.Data.Sqlite)
// and registers the Oracle SQL functions that the library's SQL calls and SQLite lacks.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        internal SqliteConnection moSqlite;

        public OracleConnection(string tcConnectionstring)
        {
            DbConnectionStringBuilder loOracle = new DbConnectionStringBuilder();
            loOracle.ConnectionString = tcConnectionstring;
            SqliteConnectionStringBuilder loSqlite = new SqliteConnectionStringBuilder();
            loSqlite.DataSource = Convert.ToString(loOracle["Data Source"]);
            loSqlite.Mode = SqliteOpenMode.ReadWrite;
            loSqlite.Pooling = false;
            moSqlite = new SqliteConnection(loSqlite.ConnectionString);
        }

        public ConnectionState State
        {
            get { return moSqlite.State; }
        }

        public void Open()
        {
            moSqlite.Open();
            OracleFunctions.Register(moSqlite);
        }

        public void Close()
        {
            moSqlite.Close();
        }

        public void Dispose()
        {
            moSqlite.Dispose();
        }
    }
}
