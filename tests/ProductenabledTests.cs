using System;
using System.Data;
using System.IO;
using Xunit;

namespace tests
{
    public class ProductenabledTests
    {
        /// <summary>
        /// These period bounds apply whenever a time selection of 1 is passed; a product whose
        /// lmodified falls outside them is left out.
        /// </summary>
        private static readonly DateTime gdFrom = new DateTime(2026, 1, 1);
        private static readonly DateTime gdTo = new DateTime(2026, 12, 31);

        private static void AddProduct(TestDatabase toDatabase, string tcProduct, int tnFirm, string tcMaster, string tcModified)
        {
            // The prodmaster firm is always 93 while the prodfirm firm varies, so the firm filter
            // and the master act on prodfirm. Both inserts go in one command text, and a null
            // master is written as the SQL null literal rather than a quoted string.
            toDatabase.Execute("insert into prodmaster (product, producttype, firm, lmodified, inactive) values ('" + tcProduct + "', 'TABLET', 93, '" + tcModified + "', 0);"
                + "insert into prodfirm (product, firm, master, form, innerpack, unitpack) values ('" + tcProduct + "', " + tnFirm + ", " + (tcMaster == null ? "null" : "'" + tcMaster + "'") + ", 'F', 'I', 'U');");
        }

        /// <summary>
        /// Runs the export for session firm 93 with the given firm filter and time selection. All
        /// later options are off, and "3.0" is passed as the version that is stored next to the
        /// file name.
        /// </summary>
        private static DataTable Run(TestDatabase toDatabase, string tcFirmfilter, int tnTimeselection, out Ldcommon.ldclasslibrary loLdcommon, out string lcFile)
        {
            loLdcommon = toDatabase.Session("93");
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                return loBrilarix.Productenabled(toDatabase.Folder + Path.DirectorySeparatorChar, loLdcommon, 1, string.Empty, 0, tcFirmfilter, out lcFile, "3.0",
                    tnTimeselection, gdFrom, gdTo, 0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Joins each row as "product,firm", separated by spaces; Trim drops the trailing space,
        /// and an empty table gives an empty string.
        /// </summary>
        private static string Lines(DataTable toRows)
        {
            string lcLines = string.Empty;
            foreach (DataRow loRow in toRows.Rows)
            {
                lcLines += Convert.ToString(loRow["product"]) + "," + Convert.ToString(loRow["firm"]) + " ";
            }
            return lcLines.Trim();
        }

        [Fact]
        public void WritesTheProductAndItsPackCodesAndRecordsTheFile()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddProduct(loDatabase, "4711", 93, null, "2026-05-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                DataTable loRows = Run(loDatabase, string.Empty, 1, out loLdcommon, out lcFile);

                // The message ends with the number of rows written, which is 4 here for one
                // product.
                Assert.Equal("Countries- 4", loLdcommon.gcErrormessage);
                Assert.StartsWith(Path.Combine(loDatabase.Folder, "Product_userimportfile_TESTER_"), lcFile);
                string[] laLines = File.ReadAllLines(lcFile);
                Assert.StartsWith("userimport_", laLines[0]);
                Assert.Equal(new[] { "0000000004711,TABLET,000000093", "000000004711F,TABLET,000000093", "000000004711I,TABLET,000000093", "000000004711U,TABLET,000000093" },
                    new[] { laLines[1], laLines[2], laLines[3], laLines[4] });
                // One header line plus the four product lines.
                Assert.Equal(5, laLines.Length);
                Assert.Equal(4, loRows.Rows.Count);
                // The stats row keeps the import type, the file name with the version appended
                // after a comma, the selected and written counts, and the file size in bytes.
                Assert.Equal("Productenabled|" + lcFile + ",3.0|4|4|" + new FileInfo(lcFile).Length,
                    loDatabase.Scalar("select cimporttype || '|' || cfilename || '|' || nselected || '|' || nwritten || '|' || nfilesize from userimportfilesstat"));
            }
        }

        [Fact]
        public void TheFirmIsTheSessionsOrTheFiltersAndTheMasterTakesItsPlace()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddProduct(loDatabase, "11", 93, null, "2026-05-01");
                AddProduct(loDatabase, "22", 94, null, "2026-05-01");
                AddProduct(loDatabase, "33", 94, "000000012", "2026-05-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                // With no filter only the session firm 93 is exported, so products 22 and 33 are
                // left out.
                Assert.Equal("0000000000011,000000093 000000000011F,000000093 000000000011I,000000093 000000000011U,000000093",
                    Lines(Run(loDatabase, string.Empty, 0, out loLdcommon, out lcFile)));
                // Filter 94 picks both firm-94 products; for product 33 its master 000000012 is
                // written in place of the firm.
                Assert.Equal("0000000000033,000000012 000000000033F,000000012 000000000033I,000000012 000000000033U,000000012"
                    + " 0000000000022,000000094 000000000022F,000000094 000000000022I,000000094 000000000022U,000000094",
                    Lines(Run(loDatabase, "94", 0, out loLdcommon, out lcFile)));

                // the filter is a value: a firm code that is not a number is compared, not read as SQL
                AddProduct(loDatabase, "44", 0, null, "2026-05-01");
                // AddProduct takes the firm as a number, so a non-numeric code has to be set
                // afterwards.
                loDatabase.Execute("update prodfirm set firm = 'F94' where product = '44'");
                Assert.Equal("0000000000044,000000F94 000000000044F,000000F94 000000000044I,000000F94 000000000044U,000000F94",
                    Lines(Run(loDatabase, "F94", 0, out loLdcommon, out lcFile)));
            }
        }

        [Fact]
        public void ThePeriodLeavesOutProductsModifiedOutsideIt()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddProduct(loDatabase, "11", 93, null, "2026-05-01");
                AddProduct(loDatabase, "22", 93, null, "2025-05-01");
                Ldcommon.ldclasslibrary loLdcommon;
                string lcFile;

                // Time selection 0 ignores the period, so both products are exported at four rows
                // each, giving 8.
                Assert.Equal(8, Run(loDatabase, string.Empty, 0, out loLdcommon, out lcFile).Rows.Count);
                Assert.Equal("0000000000011,000000093 000000000011F,000000093 000000000011I,000000093 000000000011U,000000093",
                    Lines(Run(loDatabase, string.Empty, 1, out loLdcommon, out lcFile)));
            }
        }

        /// <summary>
        /// Each case switches on a different set of options; the productwisefile flag adds one row
        /// to the four and raises the count in the message to match.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, 0, 0)]
        [InlineData(1, 0, 1, 1, 0)]
        [InlineData(0, 0, 0, 1, 1)]
        public void EveryOptionBuildsAStatementThatRuns(int tnEntireclient, int tnOnlyactiveclient, int tnIgnoreprovider, int tnOnlymodified, int tnProductwisefile)
        {
            using (TestDatabase loDatabase = new TestDatabase())
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                AddProduct(loDatabase, "11", 93, null, "2026-05-01");
                Ldcommon.ldclasslibrary loLdcommon = loDatabase.Session("93");
                string lcFile;

                // The whole-client and active-client flags come with firm "93", and
                // tnProductwisefile is passed in both of the last two positions.
                DataTable loRows = loBrilarix.Productenabled(loDatabase.Folder + Path.DirectorySeparatorChar, loLdcommon, tnEntireclient, "93", tnOnlyactiveclient, "93", out lcFile, "1",
                    1, gdFrom, gdTo, tnIgnoreprovider, 0, tnOnlymodified, tnProductwisefile, tnProductwisefile);

                Assert.Equal("Countries- " + (4 + tnProductwisefile), loLdcommon.gcErrormessage);
                Assert.Equal(4 + tnProductwisefile, loRows.Rows.Count);
            }
        }
    }
}
