/*
 * Converts story spreadsheets to JSON and back. ExcelToStory turns every sheet of each .xlsx file
 * into a JSON array through ConvertBase.ConvertStory, which calls Analysis for each non-empty
 * cell. Cells in "*" columns carry their own key as "[key]value", and the key's type is looked up
 * in keyValuePairs. StoryJsonToExcel reverses this, writing each JSON file into a workbook in the
 * same "[key]value" cell form. Both top-level methods end by waiting on Console.ReadLine.
 */
using ClosedXML.Excel;
using ExcelToJson.Tools;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;

namespace ExcelToJson
{
    public class StoryConvert
    {
        /// <summary>
        /// Shared instance, used by Program and by ConvertBase.ConvertStory.
        /// </summary>
        public static StoryConvert Instance=new StoryConvert();

        /// <summary>
        /// Type name for each story key, used only for "*" cells; a key missing here is logged as
        /// an error and keeps its column type.
        /// </summary>
        Dictionary<string, string> keyValuePairs;

        public StoryConvert()
        {
            keyValuePairs = new Dictionary<string, string>() {
        {"bgName","string" },
        {"showEffectType","int" },
        {"context","string" },
        {"orientation","int" },
        {"isPlay","boole" },
        {"discipleId","int" },
        {"npcId","int" },
        {"name","string" },
        {"icon","string" },
        {"describe","string" },
        {"propList","expend" },
        {"discipleList","expend" },
        {"goToStory","string" },
        {"goToLabel","string" },
        {"goToId","int" },
        {"labelName","string" },
        {"isShow","boole" },
        {"time","float" },
        {"bgId", "int"},
        {"fgName","string" },
        {"effect","int" },
        {"selectCostProps","string" },
        {"selectGetProps","string" },
        {"selectDisAttrChange","string" },
        {"combatId", "int"},
        };

        }

        

        /// <summary>
        /// For a "*" cell the key comes from the brackets, e.g. "[time]1.5" splits into "", "time",
        /// "1.5", giving key "time", value "1.5" and type "float". A value without a bracket has no
        /// element [1], so the error is logged and rethrown. data is changed in place and also
        /// returned.
        /// </summary>
        public JsonData Analysis(JsonData data,string _key,string _value,string _type,string _tableName)
        {
            if (_key  == "*" || _type == "*")
            {
                try
                {
                    _key = _value.Split('[', ']')[1];
                }
                catch (Exception e)
                {
                    MyConsloe.Error(string.Format("表名 {0} 格式错误,key:{1}", _tableName, _value));
                    Console.WriteLine(e.Message);
                    throw;
                }
                // Only the exact "[key]" text is removed, so "[time]1.5" leaves "1.5" for
                // conversion.
                _value = _value.Replace(string.Format("[{0}]", _key), string.Empty);
                if (keyValuePairs.ContainsKey(_key))
                {
                    _type = keyValuePairs[_key];
                }
                else
                {
                    MyConsloe.Error(string.Format("key匹配类型失败  _key: {0}", _key));
                }
                data[_key] = FiledsTypeConvert.instance.ConverType(_key, _type, _value, _tableName);
                
            }
            else
            {
                data[_key] = FiledsTypeConvert.instance.ConverType(_key, _type, _value, _tableName);
            }        
            return data;
        }
        public void ExcelToStory(string importPath, string outPath)
        {
            // Paths are made absolute before the search; only files with the xlsx postfix are read
            // below.
            string[] _paths = IOTool.GetDirAllFile(Path.GetFullPath(importPath), "*.xlsx");

            IOTool.DeleteCsFile(outPath);
            // File.Exists is false for a directory, so CreateDirectory is called on every run; it
            // does nothing when the folder already exists.
            if (!File.Exists(outPath))
            {
                Directory.CreateDirectory(outPath);
            }
            for (int i = 0; i < _paths.Length; i++)
            {
                string _path = _paths[i];
                var _postfix = IOTool.GetFilePostfix(_path);
                if (_postfix == "xlsx")
                {
                    var tables = ExcelConvert.instance.ReadExcel(_path);
                    for (int j = 0; j < tables.Count; j++)
                    {
                        JsonData data = ExcelConvert.instance.StoryTableToJson(tables[j]);
                        // outPath is concatenated directly and must end with a separator. Files
                        // are named after the sheet, so sheets with the same name in different
                        // workbooks overwrite each other.
                        string finalpath = outPath + tables[j].TableName + ".json";
                        Console.WriteLine("导出剧情 " + tables[j].TableName);
                        IOTool.SaveFile(JsonMapper.ToJson(data), finalpath);
                    }
                }
            }
            Console.WriteLine("完成");
            // Blocks until a line is read from the console before returning.
            Console.ReadLine();
        }



        public void StoryJsonToExcel(string jsonPath, string excelPath)
        {
            string[] fileNames = Directory.GetFiles(jsonPath, "*.json");
            Console.WriteLine(fileNames.Length);
            for (int i = 0; i < fileNames.Length; i++)
            {
                var file = fileNames[i];
                Console.WriteLine(file);
                var _jsonStr = File.ReadAllText(file);
                // Splits on both slash kinds to get the file name, e.g. "a/b/intro.json" gives
                // "intro".
                var _arr = file.Split('\\', '/');
                var _fileName = _arr[_arr.Length - 1].Replace(".json", "");


                WriteExcel(_jsonStr, excelPath, _fileName);
            }
            MyConsloe.Log("完成 : " + excelPath, ConsoleColor.White);
            Console.ReadLine();
        }


        /// <summary>
        /// Rebuilds the three header rows that ConvertStory reads: id and commandType come first,
        /// and the other columns are "*" so that every cell carries its own key.
        /// </summary>
        public void WriteExcel(string jsonList, string excelPath, string _fileName)
        {
            // Each JSON file gets its own workbook with a single worksheet named after the file.
            var excel = new XLWorkbook();
            var ws = excel.AddWorksheet(_fileName);
            //添加描述
            ws.Cell(1, 1).Value = "Id";
            ws.Cell(2, 1).Value = "id";
            ws.Cell(3, 1).Value = "int";


            ws.Cell(1, 2).Value = "命令名称";
            ws.Cell(2, 2).Value = "commandType";
            ws.Cell(3, 2).Value = "string";

            // Columns 3 to 29 get "*" in all three header rows, which is room for 27 extra keys
            // per entry; any cell past column 29 has no header.
            for (int i = 3; i < 30; i++)
            {
                ws.Cell(1, i).Value = "*";
                ws.Cell(2, i).Value = "*";
                ws.Cell(3, i).Value = "*";
            }

            // The JSON must be an array of objects. Entry i goes to sheet row i + 4, below the
            // three header rows.
            var jsonData = JsonMapper.ToObject<JsonData>(jsonList);

            for (int i = 0; i < jsonData.Count; i++)
            {
                var data = jsonData[i];
                if (data.Keys.Contains("id"))
                    ws.Cell(i + 4, 1).Value = (int)data["id"];
                if (data.Keys.Contains("commandType"))
                    ws.Cell(i + 4, 2).Value = data["commandType"].ToString();
            }

            for (int i = 0; i < jsonData.Count; i++)
            {
                var data = jsonData[i];
                var _index = 0;
                // The other keys fill columns from 3 in the object's key order; e.g.
                // {"id":1,"commandType":"Bg","bgName":"x"} puts "[bgName]x" in column 3.
                foreach (var item in data.Keys)
                {
                    if (item != "id" && item != "commandType")
                    {
                        ws.Cell(i + 4, _index + 3).Value = "[" + item + "]" + data[item].ToString();
                        _index += 1;
                    }
                }



            }

            var finalpath = excelPath + "/" + _fileName + ".xlsx";
            // Any existing workbook at this path is deleted before the new one is saved.
            if (File.Exists(finalpath))
            {
                File.Delete(finalpath);
                MyConsloe.Log("[删除] " + finalpath, ConsoleColor.White);
            }
            excel.SaveAs(finalpath);
            MyConsloe.Log("[创建] " + finalpath, ConsoleColor.White);
        }



    }
}
