/*
 * Generates one C# config class per kept sheet, plus registration lines for all of them. The outer
 * Export checks its parameters, loads tables through Program.ExcelToJson and picks a template: the
 * file at tempCodePath if it exists, else the built-in m_Template. It then prepares the output
 * folder and calls the per-table Export for each sheet. The per-table Export reads three header
 * rows (titles, field names and types) and filters the columns. ChangeProperty turns each
 * remaining column into a property, and the result fills the template's class-name and declaration
 * placeholders. The collected typeof lines and switch cases go to GenerateConfigFile.
 */
using ExcelToJson.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LitJson;
namespace ExcelToJson
{
    /// <summary>
    /// 导出cs文件
    /// </summary>
    public class ExportCsScriptsFile
    {
        public static string nameSpace = "LH";

        public static string templatePath = "#Config_Template#.cs.txt";
        /// <summary>
        /// 导出配置存储类名后缀
        /// </summary>
        public static string OutEntityFileAdd = "Cfg";
        /// <summary>
        /// 导出配置cs脚本名后缀
        /// </summary>
        public static string OutFileExt = ".cs";


        //存储类
        public static string TV_ClassName = "__CLASSNAME__";
        //数据存储类型
        public static string TV_ConfigType = "__CONFIGTYPE__";
        //类属性
        public static string TV_VarDeclaretion = "__VARDECLARETION__";

        //内置模板
        public static string m_Template = "using System;\r\nusing System.Collections;\r\nusing System.Collections.Generic;\r\nusing Cfg;\r\n\r\nnamespace LH\r\n{\r\n    public partial class __CLASSNAME__:CfgBase\r\n    {\r\n" +
            "__VARDECLARETION__" +
            "\r\n    }\r\n}" +
            "";
        
        /// <summary>
        /// 导出cs脚本
        /// </summary>
        /// <param name="param"> 导出参数</param>

        public static void Export(ExportInputParam param)
        {
            // Without a cfgPath there is nothing to read, so the run logs an error and stops
            // before the output folder is touched.
            if (param == null || string.IsNullOrEmpty(param.cfgPath))
            {
                MyConsloe.Error("路径错误,无法转换为CS 脚本");
                return;
            }
                

            List<DataTable> list = new List<DataTable>();
            // Fills list through the ref parameter. An empty result also ends the export before
            // any file is deleted or written.
            Program.ExcelToJson(ref list,param.cfgPath);
            if (list == null || list.Count==0)
            {
                MyConsloe.Error("转换 DataTable 失败");
                return;
            }

            MyConsloe.Log("开始导出CS脚本", ConsoleColor.White);
            DateTime time = DateTime.Now;

            
            string template =m_Template;
            // A template file replaces m_Template entirely. It must contain the same __CLASSNAME__
            // and __VARDECLARETION__ placeholders for the class name and properties to be filled
            // in.
            if (File.Exists(param.tempCodePath))
            {
                template = File.ReadAllText(param.tempCodePath);
            }
            // These IOTool steps run once per export on outCodePath, before the first class file
            // is opened inside it.
            IOTool.DeleteCsFile(param.outCodePath);
            IOTool.CreateDirectory(param.outCodePath);

            MyConsloe.Log("导出脚本路径: " + param.outCodePath, ConsoleColor.Blue);

            List<string> classNameList = new List<string>();
            List<string> caseList = new List<string>();

            // Each table yields its class file plus two registration fragments. All three are
            // derived from the same script name, so they agree with each other.
            for (int i = 0; i < list.Count; i++)
            {
                Export(list[i], param.outCodePath, template);
                string scriptName = Program.GetScriptName(list[i].TableName);
                string classLine = @"         typeof(" + scriptName + "),\r\n";
                classNameList.Add(classLine);
                // For example, a script name of ItemCfg adds a tab-indented case "ItemCfg":
                // followed by return ConvertBase(JsonMapper.ToObject<List<ItemCfg>>(str)); which
                // deserializes a JSON string into a list of that class.
                string caseLine = "\t\t\t\tcase \"" + scriptName + "\":\r\n";
                caseLine += "\t\t\t\t\treturn ConvertBase(JsonMapper.ToObject<List<" + scriptName + ">>(str));\r\n";
                caseList.Add(caseLine);
            }

            // Both lists arrive in table order, so entry i of the typeof list and entry i of the
            // case list belong to the same table.
            GenerateConfigFile.GenerateCfgFile(param.generateCfgIniPath, classNameList, caseList);

            DateTime nowTime = DateTime.Now;
            // Wall-clock time for the whole export, including GenerateCfgFile, reported in
            // seconds.
            TimeSpan useTime = nowTime - time;
            MyConsloe.Log("Create All File Used Time : " + useTime.TotalSeconds.ToString(), ConsoleColor.White);
        }

        /// <summary>
        /// 导出cs脚本
        /// </summary>
        /// <param name="table">传入的表格的数据</param>
        /// <param name="outPutPath">导出cs脚本路径</param>
        /// <param name="templateText"> 生成配置类的模板内容 如果传null则调用内置模板</param> 
        public static void Export(DataTable table, string outPutPath, string templateText = null)
        {
            // A null or empty templateText falls back to the built-in template.
            string template = m_Template;

            if (!string.IsNullOrEmpty(templateText))
            {
                template = templateText;
            }

            // Rows 0 to 2 are header rows. Row 0 holds descriptions used as summary comments, row
            // 1 the field names and row 2 the type names. A table with fewer than three rows
            // throws here.
            DataRowCollection rows = table.Rows;
            object[] titleRows = rows[0].ItemArray;
            object[] rowsName = rows[1].ItemArray;
            object[] rowsType = rows[2].ItemArray;
            // The column count comes from the name row. All rows of one DataTable share the same
            // column count, so it indexes the other two header rows as well.
            int arrLen = rows[1].ItemArray.Length;

            string classText = template;
            string tableName = Program.GetScriptName(table.TableName);
            // The class name and the output file name both use the script name, not the raw sheet
            // name.
            classText = classText.Replace(TV_ClassName, tableName);

            //创建存储文件
            using FileStream fileStream = new FileStream(outPutPath + "/" + tableName + OutFileExt, FileMode.Create, FileAccess.Write);
            // The file tableName.cs has just been opened with FileMode.Create, so an existing file
            // of that name is truncated and rewritten.
            string varText = string.Empty;
            // Holds a type-plus-name key for each bracketed column already emitted. Only the first
            // of several columns that parse to the same field produces a property.
            List<string> typeList = new List<string>();
            for (int i = 0; i < arrLen; i++)
            {

                string title = "";

                // A DBNull description just leaves the property without a summary comment.
                if (titleRows[i].Equals(null) || titleRows[i] == DBNull.Value)
                {
                }
                else
                {
                    title = "\t /// <summary>" + titleRows[i]?.ToString() + "</summary>\n";
                }


                // Columns with no name or no type are dropped entirely, together with their
                // description.
                if (!rowsName[i].Equals(null) && rowsName[i] != DBNull.Value
                    && rowsType[i] != DBNull.Value)
                {
                   

                    // These cells must hold strings. A numeric name or type cell makes the casts
                    // throw InvalidCastException.
                    var type = (string)rowsType[i];
                    var varName = (string)rowsName[i];

                    // Skips type ignore, any type or name starting with #, and an ID column
                    // matched case-insensitively by type or by name, so id, Id and ID are all
                    // excluded.
                    bool isMatch = (type == "ignore" || type.ToUpper().Equals("ID") || type.StartsWith("#") || varName.StartsWith("#") || varName.ToUpper().Equals("ID"));
                    if (isMatch)
                    {
                        continue;
                    }

                    // Names tagged <S> are left out of the class with a warning, while <C> tags
                    // are only stripped further down.
                    if (varName.Contains("<S>"))
                    {
                        MyConsloe.Warn(table.TableName+ "排除字段 " + varName );
                        continue;
                    }


                    // For type any, the property name comes from the name cell as
                    // FiledsTypeConvert.ConverAny leaves it. Whatever ConverAny puts into type is
                    // discarded, because type is forced back to any. The property is then typed
                    // LitJson.JsonData.
                    if (type =="any")
                    {
                       
                        object any = rowsName[i];
                        FiledsTypeConvert.instance.ConverAny(ref type, ref any);
                        type = "any";
                        varName = any.ToString();
                    }

                    //去除客户端标记
                    if (varName.Contains("<C>"))
                    {
                        varName = varName.Replace("<C>", string.Empty);
                    }

                    //非法字符名称 有[可能是数组类型
                    bool isWei = varName.Contains("[");
                    // A [ in the name marks a field that ParseTypeVar rewrites. Here it runs on
                    // copies only to build the duplicate key, and ChangeProperty parses the
                    // original values again.
                    if (isWei)
                    {
                        string type2 = type;
                        string varName2=varName;
                        ExportUtils.ParseTypeVar(ref type2, ref varName2);
                        string key = type2+varName2;
                        // Find returns null when no stored key matches, which means this
                        // type-and-name pair has not been emitted yet.
                        if (typeList.Find(c=>c.Equals(key)) == null)
                        {
                            typeList.Add(key);
                        }
                        else
                        {
                            //跳过重复的字段
                            continue;
                        }
                    }



                    type = ChangeProperty(type, varName);
                    // Appends the optional summary line and then the property declaration.
                    varText = varText.Insert(varText.Length, title + type);


                    // Line breaks are placed by column index, so no break follows the final column
                    // even when earlier ones were skipped.
                    if (i != arrLen - 1)
                    {
                        varText = varText.Insert(varText.Length, "\r\n");
                    }
                }
            }


            // An all-skipped table still produces a class, just with no properties.
            classText = classText.Replace(TV_VarDeclaretion, varText);

            if (fileStream != null)
            {
                StreamWriter sw = new StreamWriter(fileStream);
                sw.Write(classText);
                sw.Flush();
                sw.Dispose();
                sw.Close();
            }
            fileStream.Close();

            // Logs which sheet produced which script file.
            MyConsloe.LogTabScriptsName(table.TableName, tableName + OutFileExt);
        }
        /// <summary>
        /// 首字母小写
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ChangeLower(string str)
        {
            // Lowercases only the first character; for example, ItemId becomes itemId. An empty
            // string throws because str[0] does not exist.
            return str[0].ToString().ToLower() + str.Substring(1);
        }

        /// <summary>
        /// 类型转变
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="varName">名称</param>
        public static string ChangeProperty(string type, string varName)
        {

            bool isWei = varName.Contains("[");
            if (isWei)
            {
                // ParseTypeVar rewrites both type and name by ref, and the property then reads its
                // value through GetObjData with that rewritten type.
                ExportUtils.ParseTypeVar(ref type, ref varName);
                return String.Format("\t public {0} {1}=>GetObjData<{2}>(\"{3}\");", type, varName, type, varName);
            }
              

            // Each case emits one expression-bodied property whose getter calls the accessor for
            // that type, using the field name as the key. For example, type int and name hp
            // produce a tab followed by public int hp=> GetIntData("hp");
            switch (type)
            {
                case "int":
                    return String.Format("\t public {0} {1}=> GetIntData(\"{2}\");", "int", varName, varName);
                case "string":
                    return String.Format("\t public {0} {1}=> GetStringData(\"{2}\");", "string", varName, varName);
                case "float":
                    return String.Format("\t public {0} {1}=> GetFloatData(\"{2}\");", "float", varName, varName);
                case "double":
                    return String.Format("\t public {0} {1}=> GetDoubleData(\"{2}\");", "double", varName, varName);
                case "bool":
                    return String.Format("\t public {0} {1}=> GetBoolData(\"{2}\");", "bool", varName, varName);
                case "any":
                    return String.Format("\t public {0} {1}=> GetJsonData(\"{2}\");", "LitJson.JsonData", varName, varName);
                // boole produces the same bool property as bool.
                case "boole":
                    return String.Format("\t public {0} {1}=> GetBoolData(\"{2}\");", "bool", varName, varName);

                case "string[]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<string>>(\"{2}\");", "List<string>", varName, varName);
                case "int[]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<int>>(\"{2}\");", "List<int>", varName, varName);
                case "float[]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<float>>(\"{2}\");", "List<float>", varName, varName);
                case "double[]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<double>>(\"{2}\");", "List<double>", varName, varName);
                // The types obj[], award and expend all become List<PropNum>.
                case "obj[]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<PropNum>>(\"{2}\");", "List<PropNum>", varName, varName);
                case "award":
                    return String.Format("\t public {0} {1}=> GetObjData<List<PropNum>>(\"{2}\");", "List<PropNum>", varName, varName);
                case "expend":
                    return String.Format("\t public {0} {1}=> GetObjData<List<PropNum>>(\"{2}\");", "List<PropNum>", varName, varName);
                // Two-level array types become nested lists of the element type.
                case "string[][]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<List<string>>>(\"{2}\");", "List<List<string>>", varName, varName);
                case "int[][]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<List<int>>>(\"{2}\");", "List<List<int>>", varName, varName);
                case "float[][]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<List<float>>>(\"{2}\");", "List<List<float>>", varName, varName);
                case "double[][]":
                    return String.Format("\t public {0} {1}=> GetObjData<List<List<double>>>(\"{2}\");", "List<List<double>>", varName, varName);
                    
                default:
                    // Unknown types are logged, and the raw type string is returned unchanged, so
                    // that bare text is written into the class in place of a property line.
                    MyConsloe.Error("type Change Undefined");
                    return type;

            }
        }
    }

}
