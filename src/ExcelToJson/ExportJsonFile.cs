/*
 * Writes each loaded table as a JSON file. Every table list in the dictionary is walked, each
 * table is converted to JsonData by ExcelConvert, and the text is saved under the name that the
 * config manager maps the table name to.
 */
using ExcelToJson.Tools;
using LitJson;
using System.Collections.Generic;
using System.Data;

namespace ExcelToJson
{
    public class ExportJsonFile
    {
        public static void ExportAllFileToJsonFile (Dictionary<string, List<DataTable>> tableList, string outPath)
        {
            if (tableList == null || tableList.Count == 0)
            {
                return;
            }
            foreach (var item in tableList)
            {
                ExportJsonToFile(item.Value, outPath);
            }          
        }

        public static void ExportJsonToFile (List<DataTable> tableList, string outPath)
        {
            for (int i = 0; i < tableList.Count; i++)
            {
                // The sheet named nameCfg is skipped, so it never produces a JSON file.
                if (tableList[i].TableName =="nameCfg")
                {
                    continue;
                }

                var jsonName = Program.GetJsonScriptName(tableList[i].TableName);

                JsonData data = ExcelConvert.instance.ReadTableTojson(tableList[i]);

                var _fullName = jsonName + ".json";
                // outPath is joined by plain concatenation, so it must end with a separator; e.g.
                // "out/" and "Item" give "out/Item.json".
                var _fullPath = outPath + _fullName;

                IOTool.SaveFile(JsonMapper.ToJson(data), _fullPath);

                MyConsloe.LogTabName(tableList[i].TableName, _fullName);

            }

        }
    }
}
