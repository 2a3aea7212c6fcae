/*
 * Single shared instance that exposes ConvertBase's protected steps: ReadExcel loads a workbook's
 * sheets, ReadTableTojson converts a config sheet and StoryTableToJson converts a story sheet.
 */
using LitJson;
using System.Data;

namespace ExcelToJson.Tools
{
    public class ExcelConvert : ConvertBase
    {
        public static ExcelConvert instance = new ExcelConvert();

        public DataTableCollection ReadExcel(string xlsxPath)
        {
            return GetTables(xlsxPath);
        }

        public JsonData ReadTableTojson(DataTable dataTable)
        {
            return ReadSheet(dataTable);
        }

        public JsonData StoryTableToJson(DataTable dataTable)
        {
            return ConvertStory(dataTable);
        }
    }
}
