/*
 * Generates TypeScript interface declarations, one .ts file per table, from the header rows of the
 * tables already loaded. The folder overload takes the tables from the config manager, reads a
 * template file if one exists, clears and recreates the output folder, and calls the table
 * overload for each table. That overload builds one field line per usable column from row 0
 * (description), row 1 (field name) and row 2 (type). It maps each type with ChangeType, puts the
 * class name and fields into the template, and writes the file named after the class.
 */
using ExcelToJson.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace ExcelToJson
{
    public class ServerExportCsScriptsFile
    {
        public static string templatePath= "#Server_Template#.ts.txt";
        public static string OutEntityFileAdd= "Cfg";
        public static string OutFileExt = ".ts";
        public static string TV_ClassName = "__CLASSNAME__";
        public static string TV_ConfigType = "__CONFIGTYPE__";
        public static string TV_VarDeclaretion = "__VARDECLARETION__";

        /// <summary>
        /// Built-in template; __CLASSNAME__ and __VARDECLARETION__ are the placeholders that Export
        /// replaces.
        /// </summary>
        public static string m_Template = "export interface __CLASSNAME__ {\r\n" +
    "__VARDECLARETION__\r\n" +
    "}";

        public static void Export(string filePath, string outTemplatePath, string outPutPath)
        {

                       
            if (string.IsNullOrEmpty(filePath))
            {
                MyConsloe.Error("路径错误,无法转换为TS 脚本");
                return;
            }
            List<DataTable> list = new List<DataTable>();
            // filePath is only checked for emptiness; the tables come from the config manager
            // loaded by Program.LoadCfgTable.
            Program.ExcelToJson(ref list, filePath);

            // The error stops the export, so the output folder is not cleared.
            if (list == null || list.Count == 0) { MyConsloe.Error("转换 DataTable 失败"); return; }

            MyConsloe.Log("开始导出TS脚本", ConsoleColor.White);
            
            DateTime time1 = System.DateTime.Now;

            string template = m_Template;

            // An outTemplatePath that does not exist, including an empty one, falls back to
            // m_Template without any message.
            if (File.Exists(outTemplatePath))
            {
                template = File.ReadAllText(outTemplatePath);
            }

            // The output folder is cleared and recreated once, before any table is written.
            IOTool.DeleteCsFile(outPutPath);
            IOTool.CreateDirectory(outPutPath);

            MyConsloe.Log("导出脚本路径: " + outPutPath, ConsoleColor.Blue);


            for (int i = 0; i < list.Count; i++)
            {
                Export(list[i], outPutPath, template);
            }

            DateTime _time2 = System.DateTime.Now;
            TimeSpan _outTime = _time2 - time1;
            MyConsloe.Log("Create All File Used Time : " + _outTime.TotalSeconds, ConsoleColor.White);

        }

        /// <summary>
        /// An empty or null template text falls back to m_Template.
        /// </summary>
        public static void Export(DataTable table, string outPutPath ,string templateText=null)
        {

            string template = m_Template;

            if (!string.IsNullOrEmpty(templateText)) {
                template = templateText;
            }

            var _rows = table.Rows;

            // These lines read rows 0 to 2, so a table with fewer than three rows makes the
            // indexers throw.
            object[] colNameArr = _rows[0].ItemArray;
            object[] fieldNameArr = _rows[1].ItemArray;
            object[] fieldTypeArr = _rows[2].ItemArray;
            // The field count comes from row 1; every row of a DataTable has the same column
            // count, so all three arrays have this length.
            int _countField = _rows[1].ItemArray.Length;



            string builder =template;

            string _className = Program.GetScriptName(table.TableName);

            // The return comes before the FileStream is opened, so a class name containing "<C>"
            // gets no file at all.
            if (_className.Contains("<C>")) return;

            builder = builder.Replace(TV_ClassName, _className);

            //建立本文件
            using FileStream fileIO = new FileStream(outPutPath + "/"+ _className + OutFileExt, FileMode.Create, FileAccess.Write);

            string fileFieldTemplate = string.Empty; //字段声明

            //补充类的变量
            List<string> filedNameList = new List<string>();

            for (int i = 0; i < _countField; i++)
            {
                string _descript = "";

                // Empty DataTable cells hold DBNull.Value, so this test decides whether the
                // description comment is left off.
                if (colNameArr[i].Equals(null) || colNameArr[i] == DBNull.Value)
                {
                }
                else
                {
                    _descript = $"\t\t /**\n\t\t*{ colNameArr[i]?.ToString() }\n\t\t*/\n";// @描述
                }

                //如果字段为空，则不用生成（即该字段视为无效字段）
                if (fieldNameArr[i].Equals(null) || fieldNameArr[i] == (DBNull.Value) || fieldTypeArr[i] == DBNull.Value) continue;

                //字段类型 e.g. int , string
                string _fieldType = (string)fieldTypeArr[i];
                //字段的名字 e.g. id , name
                string _fieldName = (string)fieldNameArr[i];

                //字段类型为 ignore 或者字段类型、字段名以#开头则跳过
                if (_fieldType == "ignore" || _fieldType.StartsWith("#") || _fieldName.StartsWith("#")) continue;


                //<c>前端不导出
                if (_fieldName.Contains("<C>"))
                {
                    MyConsloe.Warn(table.TableName + "  排除字段:" + _fieldName);
                    continue;
                }

                // The name is taken from whatever ConverAny leaves in obj, and the type is set
                // back to "any" whatever ConverAny did to it.
                if (_fieldType == "any")
                {
                    object obj = fieldNameArr[i];
                    FiledsTypeConvert.instance.ConverAny(ref _fieldType, ref obj);
                    _fieldName = obj.ToString();
                    _fieldType = "any";
                }

                // "<S>" is only stripped here, so server-marked fields stay in this output under
                // their plain name.
                if (_fieldName.Contains("<S>"))
                {
                    _fieldName = _fieldName.Replace("<S>", string.Empty);
                }



                //判断是否为数组数据
                bool _isArr = _fieldName.Contains("[");

                //如果是数组数据
                if (_isArr)
                {
                    // ParseTypeVar cuts the name at "[" and wraps the type; e.g. type "int" with
                    // name "cost[0]" becomes "List<int> " and "cost".
                    string field = _fieldType;
                    string fieldArr = _fieldName;
                    ExportUtils.ParseTypeVar(ref field, ref fieldArr);

                    // The key is e.g. "List<int> cost". Every later "cost[n]" column finds it in
                    // the list and is skipped, so the array is declared once.
                    string _key = field + fieldArr;

                    //已记录相同的字段
                    if (filedNameList.Find(c => c.Equals(_key)) == null)
                    {
                        filedNameList.Add(_key);
                    }
                    else
                    {
                        continue;
                    }
                    //去除数组符号
                    _fieldName = fieldArr;
                    // e.g. "List<int> " maps to "number[]"; the trailing space in ChangeType's
                    // List labels matches the text ParseTypeVar produces.
                    _fieldType = ChangeType(field);
                }
                else
                {
                    //不是数组

                    _fieldType = ChangeType(_fieldType);
                }

                // Each field line ends with a comma, e.g. "\t\tcost:number[],".
                fileFieldTemplate = fileFieldTemplate.Insert(fileFieldTemplate.Length, _descript + "\t\t" + _fieldName + ":" + _fieldType + ",");

                //不是最后一个变量则换行
                if (i != _countField - 1)
                {
                    // The test compares against the last column, not the last emitted field, so a
                    // field from an earlier column still gets a newline even when every later
                    // column is skipped.
                    fileFieldTemplate = fileFieldTemplate.Insert(fileFieldTemplate.Length, "\n");
                }

            }

            //构建出剩余部分
            builder = builder.Replace(TV_VarDeclaretion, fileFieldTemplate);

            if (fileIO != null)
            {
                // StreamWriter without an encoding argument writes UTF-8 without a byte order
                // mark.
                StreamWriter _streamWriter = new StreamWriter(fileIO);
                _streamWriter.Write(builder);
                _streamWriter.Flush();
                _streamWriter.Dispose();
                _streamWriter.Close();
            }
            fileIO.Close();
            MyConsloe.LogTabScriptsName(table.TableName, _className + OutFileExt);
        }

        /// <summary>
        /// Lowercases only the first character, e.g. "ItemCfg" gives "itemCfg"; an empty string
        /// throws at str[0].
        /// </summary>
        public static string ChangeLower(string str)
        {
            return str[0].ToString().ToLower() + str.Substring(1);
        }

        /// <summary>
        /// Maps spreadsheet type names to TypeScript ones: int, float and double become number,
        /// bool and boole become boolean, and obj[], award and expend become PROP[]. Any type not
        /// listed is returned unchanged.
        /// </summary>
        public static string ChangeType(string type)
        {
            switch (type)
            {
                case "int":
                case "float":
                case "double":
                    return "number";
                case "string":
                    return type;
                case "bool":
                case "boole":
                    return "boolean"; 
                case "string[]":
                case "List<string> ":
                    return "string[]";
                case "int[]":
                case "float[]":
                case "double[]":
                case "List<int> ":
                case "List<float> ":
                case "List<double> ":
                    return "number[]";
                case "obj[]":
                    return "PROP[]";
                case "award":
                    return "PROP[]";
                case "expend":
                    return "PROP[]";
                case "string[][]":
                    return "string[][]";
                case "int[][]":
                case "float[][]":
                case "double[][]":
                    return "number[][]";
                default:
                    return type;
            }
        }

    }
}
