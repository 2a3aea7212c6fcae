/*
 * Lists the export targets; the Story values name the conversion direction.
 */
using LitJson;

namespace ExcelToJson
{
    public enum ExportType
    {
        None,
        Client,
        Server,
        Story_ExcelToJson,//从excel到json
        Story_JsonToExcel,//从json到excel		
    }
}
