using System;
using System.Data;
using Xunit;

namespace tests
{
    public class ConnectionTests
    {
        [Fact]
        public void EveryExportOnAClosedConnectionReturnsNullWithItsMessage()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session("93");
                loLdcommon.gcConn.Close();
                DataTable loFiles;
                string lcFile;

                Assert.Null(loBrilarix.Bankmapping(1, string.Empty, loDatabase.Folder, "bank.txt", loLdcommon, out loFiles, string.Empty, 0, 0, 0, 1, DateTime.Today, DateTime.Today, 0, 0));
                Assert.Null(loFiles);
                Assert.Equal("Connection closed", loLdcommon.gcErrormessage);

                Assert.Null(loBrilarix.Clientexportenabled(loDatabase.Folder, loLdcommon, 1, string.Empty, 0, string.Empty, out lcFile, "1", 1, DateTime.Today, DateTime.Today, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0));
                Assert.Null(lcFile);
                Assert.Equal("No Connection with database. Please connect to database to execute this method", loLdcommon.gcErrormessage);

                Assert.Null(loBrilarix.Productenabled(loDatabase.Folder, loLdcommon, 1, string.Empty, 0, string.Empty, out lcFile, "1", 1, DateTime.Today, DateTime.Today, 0, 0, 0, 0, 0));
                Assert.Null(lcFile);
                Assert.Equal("Oracle server is down.", loLdcommon.gcErrormessage);

                Assert.Null(loBrilarix.Brilarixmtfposition(0, loDatabase.Folder, "mtf.txt", loLdcommon, 0, DateTime.Today, "1", "ORACLE", new LdAddon.ldclasslibrary(), 0, DateTime.Today, 0, 0, 0, string.Empty, string.Empty, string.Empty, 0, 0, 0, 0));
            }
        }
    }
}
