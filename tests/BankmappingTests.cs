using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace tests
{
    public class BankmappingTests
    {
        private static readonly DateTime gdFrom = new DateTime(2026, 1, 1);
        private static readonly DateTime gdTo = new DateTime(2026, 12, 31);

        private static void AddClient(TestDatabase toDatabase, string tcFirm, string tcCode, string tcName, string tcSrcsolid, string tcAccmode, string tcModified)
        {
            toDatabase.Execute("insert into sbclt_det (cfirmcode, cclientcode, ccltname, cpannum, caadharnum, csrcsolid, cbenfacc, cscheme, cstatus, cdefaultclearingbank, cpayee_accno, cpayee_ifsc, cpayee_bankname, cpayee_branchname, caccmode, cbenf_benfid, cusercode, dcreated, dmodified, nmodified, cmodified)"
                + " values ('" + tcFirm + "', '" + tcCode + "', '" + tcName + "', 'PAN" + tcCode + "', 'AAD" + tcCode + "', '" + tcSrcsolid + "', 'BEN" + tcCode + "', 'EQ', 'A', 'HDFC', '111', 'HDFC0000001', 'HDFC BANK', 'MAIN', '" + tcAccmode + "', 'B1', 'U1', '2026-01-01', '" + tcModified + "', 0, 'N');"
                + "insert into msfirminvestdetail (cfirmcode, cclientcode, cstatus, norder, cscheme, caccoutcode) values ('" + tcFirm + "', '" + tcCode + "', 'A', '1', 'EQ', 'AC01');");
        }

        private static DataTable Run(TestDatabase toDatabase, string tcFirm, int tnIncludedormant, int tnIgnoreprovider, out Ldcommon.ldclasslibrary loLdcommon, out DataTable loFiles)
        {
            loLdcommon = toDatabase.Session(tcFirm);
            using (brilarix.brilarix loBrilarix = new brilarix.brilarix())
            {
                return loBrilarix.Bankmapping(1, string.Empty, Path.Combine(toDatabase.Folder, "out"), "bank.txt", loLdcommon, out loFiles,
                    string.Empty, tnIncludedormant, tnIgnoreprovider, 0, 1, gdFrom, gdTo, 0, 0);
            }
        }

        private static List<string> Codes(DataTable toRows)
        {
            List<string> laCodes = new List<string>();
            foreach (DataRow loRow in toRows.Rows)
            {
                laCodes.Add(Convert.ToString(loRow["cclientcode"]));
            }
            laCodes.Sort();
            return laCodes;
        }

        [Fact]
        public void WritesALineAClientAndRecordsTheFile()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, "93", "C001", "ASHA RAO", "SOL1", "A", "2026-03-01");
                AddClient(loDatabase, "93", "C002", "VIJAY SHAH", "SOL1", "A", "2026-04-01");
                Ldcommon.ldclasslibrary loLdcommon;
                DataTable loFiles;

                DataTable loRows = Run(loDatabase, "93", 0, 0, out loLdcommon, out loFiles);

                Assert.Equal("File generated successfully. No of records - 2", loLdcommon.gcErrormessage);
                Assert.Equal(2, loRows.Rows.Count);
                string lcFile = Convert.ToString(loFiles.Rows[0]["cFilename"]);
                Assert.Equal(Path.Combine(loDatabase.Folder, "out") + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_bank.txt", lcFile);
                Assert.Equal(0, Convert.ToInt32(loFiles.Rows[0]["iRowfilter"]));
                string[] laLines = File.ReadAllLines(lcFile);
                Assert.Equal(3, laLines.Length);
                Assert.StartsWith("pos - line from ", laLines[0]);
                for (int i = 0; i < 2; i++)
                {
                    string lcCode = Convert.ToString(loRows.Rows[i]["cclientcode"]);
                    Assert.Equal((i + 1).ToString() + "." + lcCode + "." + loRows.Rows[i]["ccltname"] + ".PAN" + lcCode + "-AAD" + lcCode + ".", laLines[i + 1]);
                }
                Assert.Equal(new List<string> { "C001", "C002" }, Codes(loRows));
                Assert.Equal("Bankmap|" + lcFile + "|2|2|" + new FileInfo(lcFile).Length,
                    loDatabase.Scalar("select cimporttype || '|' || cfilename || '|' || nselected || '|' || nwritten || '|' || nfilesize from userimportfilesstat"));
                Assert.Null(loLdcommon.gcConn);
            }
        }

        [Fact]
        public void DormantAndProviderClientsAreLeftOutUnlessAsked()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                // the firm that the second part of the union names; no sol id keeps the clients out of the first part
                AddClient(loDatabase, "5011..2456", "A001", "ACTIVE ONE", " ", "A", "2026-05-01");
                AddClient(loDatabase, "5011..2456", "D001", "DORMANT ONE", " ", "D", "2026-05-01");
                AddClient(loDatabase, "5011..2456", "P001", "NSDL PROVIDER", " ", "A", "2026-05-01");
                Ldcommon.ldclasslibrary loLdcommon;
                DataTable loFiles;

                Assert.Equal(new List<string> { "A001" }, Codes(Run(loDatabase, "5011..2456", 0, 0, out loLdcommon, out loFiles)));
                Assert.Equal(new List<string> { "A001", "D001" }, Codes(Run(loDatabase, "5011..2456", 1, 0, out loLdcommon, out loFiles)));
                Assert.Equal(new List<string> { "A001", "P001" }, Codes(Run(loDatabase, "5011..2456", 0, 1, out loLdcommon, out loFiles)));
            }
        }

        [Fact]
        public void APeriodWithNoClientWritesNoFile()
        {
            using (TestDatabase loDatabase = new TestDatabase())
            {
                AddClient(loDatabase, "93", "C001", "ASHA RAO", "SOL1", "A", "2025-03-01");
                Ldcommon.ldclasslibrary loLdcommon;
                DataTable loFiles;

                Assert.Null(Run(loDatabase, "93", 0, 0, out loLdcommon, out loFiles));

                Assert.Equal("No outstanding data available", loLdcommon.gcErrormessage);
                Assert.Null(loFiles);
                Assert.Single(Directory.GetFiles(loDatabase.Folder));
                Assert.Equal(0L, loDatabase.Scalar("select count(*) from userimportfilesstat"));
            }
        }
    }
}
