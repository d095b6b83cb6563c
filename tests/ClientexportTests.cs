using System;
using System.Data;
using System.IO;
using Xunit;

namespace tests
{
    public class ClientexportTests
    {
        private static readonly DateTime gdFrom = new DateTime(2026, 1, 1);
        private static readonly DateTime gdTo = new DateTime(2026, 12, 31);

        private static void AddClient(TestDatabase toDatabase, int tnFirm, string tcProduct, string tcCode, string tcCode2, int tnInactive, string tcModified)
        {
            toDatabase.Execute("insert into bgroup (id, sodc_code, statecode) select " + tnFirm + ", 'SO" + tnFirm + "', '27' where not exists (select 1 from bgroup where id = " + tnFirm + ");"
                + "insert into bproduct (product_id, name, name1, ntlldgrname, phoneno, mobile_no, contact_person, lat_long, inactive, delta_dd, u_entdt, gst_reg_type)"
                + " values ('" + tcProduct + "', 'NAME " + tcProduct + "', 'ADDR', ' CITY', 'PH', 'MOB', 'CP', 'LL', " + tnInactive + ", '" + tcModified + "', '" + tcModified + "', 'REGULAR');"
                + "insert into synonym (code, product_id, group_id, gstin, cr_dr, cash_flag, code2, cpr_code, elements, prod_categ, labelflag, disctype, discpattern, nsic_code, plsnotused, plsnotused2, delta_dd)"
                + " values ('" + tcCode + "', '" + tcProduct + "', " + tnFirm + ", 'GSTIN', 'CR', 'Y', '" + tcCode2 + "', '77', 'EL', 'PC', 'L', 'DT', 'DP', 'NS', 'X', 'Y', '" + tcModified + "');");
        }

        private static DataTable Run(TestDatabase toDatabase, string tcFirmfilter, int tnTimeselection, int tnOnlyactiveclient, int tnProductwisefile, out Ldcommon.ldclasslibrary loLdcommon, out string lcFile)
        {
            loLdcommon = toDatabase.Session("93");
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                return loBrilarix.Clientexportenabled(toDatabase.Folder, loLdcommon, 1, string.Empty, tnOnlyactiveclient, tcFirmfilter, out lcFile, "2.1",
                    tnTimeselection, gdFrom, gdTo, 0, 0, 0, 0, 0, 0, tnProductwisefile, 0, 0, 0, 0, 0);
            }
        }

        private static string Products(DataTable toRows)
        {
            string lcProducts = string.Empty;
            foreach (DataRow loRow in toRows.Rows)
            {
                lcProducts += Convert.ToString(loRow["PRODUCT_ID"]) + " ";
            }
            return lcProducts.Trim();
        }

        [Fact]
        public void WritesALineAClientAndRecordsTheFile()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, 93, "P001", "C001", "IN", 0, "2026-03-01");
                AddClient(loDatabase, 93, "P002", "C002", "OM", 0, "2026-04-01");
                AddClient(loDatabase, 94, "P003", "C003", "IN", 0, "2026-04-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                DataTable loRows = Run(loDatabase, string.Empty, 0, 0, 0, out loLdcommon, out lcFile);

                Assert.Equal("No of Exported Records : 2", loLdcommon.gcErrormessage);
                Assert.Equal(loDatabase.Folder + "\\RS_CVT_CUSTOMERS_TESTER_", lcFile.Substring(0, lcFile.Length - 18));
                string[] laLines = File.ReadAllLines(lcFile);
                Assert.Equal(3, laLines.Length);
                Assert.StartsWith("File Created at -- ", laLines[0]);
                Assert.Equal("SO93|93|C001|P001|NAME P001|ADDRCITY|CR|Y|PH|IN|IN|77|MOB|Y|EL|NS|X|PC|L|CP|27|LL||||DT|DP||", laLines[1]);
                Assert.Equal("SO93|93|C002|P002|NAME P002|ADDRCITY|CR|Y|PH|OM|OM|77|MOB|Y|EL|NS|X|PC|L|CP|27|LL||||DT|DP||", laLines[2]);
                Assert.Equal(2, loRows.Rows.Count);
                Assert.Equal("Brilarix Export|" + lcFile + "-2.1|2|2|" + new FileInfo(lcFile).Length,
                    loDatabase.Scalar("select cimporttype || '|' || cfilename || '|' || nselected || '|' || nwritten || '|' || nfilesize from userimportfilesstat"));
            }
        }

        [Fact]
        public void EachFirmOfTheFilterIsBound()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, 93, "P001", "C001", "IN", 0, "2026-03-01");
                AddClient(loDatabase, 94, "P002", "C002", "IN", 0, "2026-03-01");
                AddClient(loDatabase, 95, "P003", "C003", "IN", 0, "2026-03-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                DataTable loRows = Run(loDatabase, "94, 95", 0, 0, 0, out loLdcommon, out lcFile);

                Assert.Equal("P002 P003", Products(loRows));
                Assert.Equal("NS", Convert.ToString(loRows.Rows[1]["NSIC_CODE"]));
            }
        }

        [Fact]
        public void ThePeriodAndTheActiveFilterLeaveClientsOut()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, 93, "P001", "C001", "IN", 0, "2026-03-01");
                AddClient(loDatabase, 93, "P002", "C002", "IN", 0, "2025-03-01");
                AddClient(loDatabase, 93, "P003", "C003", "IN", 1, "2026-03-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                Assert.Equal("P001 P002 P003", Products(Run(loDatabase, string.Empty, 0, 0, 0, out loLdcommon, out lcFile)));
                Assert.Equal("P001 P003", Products(Run(loDatabase, string.Empty, 1, 0, 0, out loLdcommon, out lcFile)));
                Assert.Equal("P001 P002", Products(Run(loDatabase, string.Empty, 0, 1, 0, out loLdcommon, out lcFile)));
            }
        }

        [Fact]
        public void AProductWiseFileJoinsTheCodesAndMarksEachClient()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, 93, "P001", "C001", "IN", 0, "2026-03-01");
                AddClient(loDatabase, 93, "P002", "C002", "OM", 0, "2026-03-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                Run(loDatabase, string.Empty, 0, 0, 1, out loLdcommon, out lcFile);

                Assert.EndsWith("_NRI.txt", lcFile);
                string[] laLines = File.ReadAllLines(lcFile);
                Assert.Equal("SO93|93|C001|P001|NAME P001|ADDRCITY|CR|Y|PH|IN77|OMIN|77|MOB|Y|EL|NS|X|PC|L|CP|27|LL|||IN77|DT|DP|IN77||", laLines[1]);
                Assert.Equal("SO93|93|C002|P002|NAME P002|ADDRCITY|CR|Y|PH|OM|OMEB|77|MOB|Y|EL|NS|X|PC|L|CP|27|LL|||77|DT|DP|OM77||", laLines[2]);
            }
        }

        [Theory]
        [InlineData(0, 1, 0, 0, 0, 0, 0, 0, 0)]
        [InlineData(1, 0, 1, 2, 3, 4, 0, 0, 0)]
        [InlineData(0, 0, 0, 0, 0, 0, 1, 1, 1)]
        [InlineData(1, 1, 0, 0, 0, 0, 0, 1, 0)]
        public void EveryOptionBuildsAStatementThatRuns(int tnOnlymodified, int tnIgnoreprovider, int tnUserdefinedfield1, int tnUserdefinedfield2, int tnUserdefinedfield3, int tnUserdefinedfield4,
            int tnProductwisefile, int tnExcludeNriclients, int tnOnlyNriclients)
        {
            using (TestDatabase loDatabase = new TestDatabase())
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                AddClient(loDatabase, 93, "P001", "C001", "IN", 0, "2026-03-01");
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session("93");
                string lcFile;

                DataTable loRows = loBrilarix.Clientexportenabled(loDatabase.Folder, loLdcommon, 0, "NAME", 0, "93", out lcFile, "1", 1, gdFrom, gdTo, tnOnlymodified, 0, 0,
                    tnIgnoreprovider, tnUserdefinedfield1, tnUserdefinedfield2, tnProductwisefile, tnUserdefinedfield3, tnExcludeNriclients, tnOnlyNriclients, tnUserdefinedfield4, tnProductwisefile);

                Assert.Equal("No of Exported Records : 1", loLdcommon.gcErrormessage);
                Assert.Single(loRows.Rows);
            }
        }
    }
}
