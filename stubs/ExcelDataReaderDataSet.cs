// Stand-in for the AsDataSet() extension of the ExcelDataReader.DataSet package, which the
// package registry here does not serve. Written from its one caller, ConvertBase.GetTables.
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderDataSetExtensions
    {
        /// <summary>
        /// One DataTable per sheet, named after the sheet, with every row from the first and a
        /// column per field. Values are kept as the reader gives them; empty cells are DBNull.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            var dataSet = new DataSet();
            do
            {
                var table = new DataTable(reader.Name);
                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount)
                        table.Columns.Add(null, typeof(object));

                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[i] = reader.GetValue(i) ?? System.DBNull.Value;
                    table.Rows.Add(row);
                }
                dataSet.Tables.Add(table);
            } while (reader.NextResult());
            return dataSet;
        }
    }
}
