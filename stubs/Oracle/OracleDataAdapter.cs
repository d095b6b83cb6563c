// Stand-in for Oracle.ManagedDataAccess.Client.OracleDataAdapter: fills a DataTable from the
// SQLite connection, naming a repeated column as ADO.NET does (NAME, NAME1, ...).
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataAdapter : IDisposable
    {
        public OracleCommand SelectCommand;

        public OracleDataAdapter(string tcSelectcommand, OracleConnection toConnection)
        {
            SelectCommand = new OracleCommand(tcSelectcommand, toConnection);
        }

        public OracleDataAdapter(OracleCommand toSelectcommand)
        {
            SelectCommand = toSelectcommand;
        }

        public int Fill(DataTable toTable)
        {
            int lnRows = 0;
            using (SqliteCommand loCommand = SelectCommand.Prepare())
            using (SqliteDataReader loReader = loCommand.ExecuteReader())
            {
                int[] laColumns = new int[loReader.FieldCount];
                for (int i = 0; i < loReader.FieldCount; i++)
                {
                    string lcName = loReader.GetName(i);
                    string lcUnique = lcName;
                    for (int j = 1; toTable.Columns.Contains(lcUnique); j++)
                    {
                        lcUnique = lcName + j.ToString();
                    }
                    laColumns[i] = toTable.Columns.Add(lcUnique, typeof(object)).Ordinal;
                }
                while (loReader.Read())
                {
                    DataRow loRow = toTable.NewRow();
                    for (int i = 0; i < loReader.FieldCount; i++)
                    {
                        loRow[laColumns[i]] = loReader.GetValue(i);
                    }
                    toTable.Rows.Add(loRow);
                    lnRows++;
                }
            }
            return lnRows;
        }

        public void Dispose()
        {
        }
    }
}
