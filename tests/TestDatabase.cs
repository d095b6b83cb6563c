/*
 * Gives each test its own SQLite file in a unique temporary folder, built from schema.sql in the
 * build output. Helpers run statements or read a single value, and Session logs in through
 * initconnection. Dispose deletes the folder and the database with it.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace tests
{
    // A SQLite database made from src/schema.sql in a temporary folder, and a session on it.
    public sealed class TestDatabase : IDisposable
    {
        public readonly string Folder;
        public readonly string File;

        public TestDatabase()
        {
            // A new Guid per instance keeps tests running in parallel from sharing a database.
            Folder = Path.Combine(Path.GetTempPath(), "brilarix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File = Path.Combine(Folder, "test.db");
            Execute(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        public void Execute(string tcSql)
        {
            // Pooling is off so each connection really closes, leaving no open handle on the file
            // when Dispose deletes the folder.
            using (SqliteConnection loConn = new SqliteConnection("Data Source=" + File + ";Pooling=False"))
            {
                loConn.Open();
                SqliteCommand loCommand = loConn.CreateCommand();
                loCommand.CommandText = tcSql;
                loCommand.ExecuteNonQuery();
            }
        }

        public object Scalar(string tcSql)
        {
            using (SqliteConnection loConn = new SqliteConnection("Data Source=" + File + ";Pooling=False"))
            {
                loConn.Open();
                SqliteCommand loCommand = loConn.CreateCommand();
                loCommand.CommandText = tcSql;
                return loCommand.ExecuteScalar();
            }
        }

        public Ldcommon.ldclasslibrary Session(string tcFirmnumber)
        {
            Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary();
            // The test fails with the connection's error message if Connect returns false; the
            // user id TESTER set below then shows up in exported file names.
            Assert.True(new initconnect.initconnection().Connect("Data Source=" + File, loLdcommon), loLdcommon.gcErrormessage);
            loLdcommon.gcFirmnumber = tcFirmnumber;
            loLdcommon.gcUserid = "TESTER";
            loLdcommon.gcBranchid = "HO";
            loLdcommon.gcBranchcode = "HO";
            return loLdcommon;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
