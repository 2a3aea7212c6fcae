/*
 * Loads the table-name mapping and the Excel sheets that belong to it, and resolves the names used
 * for generated scripts and data files. InitCfg must run first, because it fills nameCfgs. Every
 * later name lookup reads nameCfgs, and so does the sheet filter in ExcelToTableData. After
 * filling it, InitCfg rescans the folder. Each workbook is read through ExcelConvert and filtered
 * to sheets whose name appears as a cfgName. The kept sheets are stored both per file path in
 * tableDic and flattened in tableAllList. The name lookups take the first matching entry and strip
 * the <C> and <S> markers.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using ExcelToJson;
using ExcelToJson.Tools;
using LitJson;
using ClosedXML.Excel;
using System.Data.OleDb;
using ExcelDataReader;

namespace ExcelToJson
{
    public class ConfigMgr
    {
        public List<NameCfg> nameCfgs
        {
            get;
            private set;
        }

        public void InitCfg(JsonData nameCfg,string filePath)
        {
            // Round-trips the JsonData through its JSON text so LitJson can map each entry onto
            // NameCfg by field name.
            nameCfgs = JsonMapper.ToObject<List<NameCfg>>(nameCfg.ToJson());
            InitTabAllList(filePath);
        }

        void InitTabAllList(string filePath)
        {
            // Both caches are cleared first, so calling InitCfg again replaces the previous scan
            // instead of appending to it.
            tableDic.Clear();
            tableAllList.Clear();
           
            // Only files matching *.xlsx under the absolute form of filePath are considered, and
            // each returned path string becomes a tableDic key.
            string[] excel = IOTool.GetDirAllFile(Path.GetFullPath(filePath), "*.xlsx");


            for (int i = 0; i < excel.Length; i++)
            {
                var list = ExcelToTableData(excel[i]);
                // A workbook with no matching sheets still gets a key, holding an empty list.
                SetToDic(list, excel[i]);
                tableAllList.AddRange(list); ;
            }
        }

        private void SetToDic(List<DataTable> tab,string v)
        {
            if (!tableDic.ContainsKey(v))
            {
                tableDic.Add(v, tab);
            }
            else
            {
                 // The dictionary is cleared before each scan, so this branch is reached only if
                 // the same path appears twice in one scan; the sheets are then merged under one
                 // key.
                 tableDic[v].AddRange(tab);
            }
        }

        /// <summary>
        /// Returns an empty list, never null, for the nameCfg workbook, for non-xlsx files and for
        /// names starting with ~!, ~$ or #. Otherwise it keeps only the sheets whose TableName
        /// equals some cfgName. nameCfgs must already be set, or the Exists call throws.
        /// </summary>
        public  List<DataTable> ExcelToTableData(string path)
        {
            List <DataTable> table = new List<DataTable>();
            string filename = IOTool.GetFileName(path);
            string filePost = IOTool.GetFilePostfix(path);

            //排除nameCfg表
            if (filename == "nameCfg")
            {
                return table;
            }

            // The ~$ prefix is the lock file Excel leaves beside an open workbook. Files prefixed
            // with # or ~! are skipped the same way.
            if (filePost == "xlsx" && !filename.StartsWith("~!") && !filename.StartsWith("~$") && !filename.StartsWith("#"))
            {             

                var tables = ExcelConvert.instance.ReadExcel(path);

                for (int i = 0; i < tables.Count; i++)
                {
                    // The comparison is exact and case-sensitive, so a sheet named item does not
                    // match a cfgName of Item.
                    if (nameCfgs.Exists((v)=>v.cfgName==tables[i].TableName))
                    {
                        table.Add(tables[i]);
                    }
                }

            }

            return table;
        }

        public  void AllExcelToTableData(ref List<DataTable> list,string[] paths)
        {
            // When paths is null or empty the method returns before touching list, so the caller's
            // contents survive. Otherwise list is created if null, cleared and refilled.
            if (paths == null || paths.Length == 0)
                return;
            if (list == null)
                list = new List<DataTable>();

            list.Clear();
            for (int i = 0; i < paths.Length; i++)
            {
                list.AddRange(ExcelToTableData(paths[i]));
            }
        }

        /// <summary>
        /// Every kept sheet from the last scan, in file order and then sheet order.
        /// </summary>
        public List<DataTable> tableAllList = new List<DataTable>();
        /// <summary>
        /// Kept sheets grouped by the full workbook path they came from.
        /// </summary>
        public Dictionary<string, List<DataTable> > tableDic = new Dictionary<string, List<DataTable>>();

        public string GetScriptToName(string tabName)
        {
            // Stays empty when no cfgName matches tabName, or when the export type is neither
            // Client nor Server.
            string tmp =string.Empty;
            for (int i = 0; i < nameCfgs.Count; i++)
            {
                if (nameCfgs[i].cfgName == tabName)
                {
                    // Client mode takes csCfgName without <C>, and Server mode takes tsName
                    // without <S>. For example, csCfgName ItemCfg<C> gives ItemCfg.
                    if (Program.inputParam.exportType == ExportType.Client)
                        tmp =  nameCfgs[i].csCfgName.Replace("<C>",string.Empty);
                    else if(Program.inputParam.exportType == ExportType.Server)
                        tmp =  nameCfgs[i].tsName.Replace("<S>", string.Empty);

                    break;
                }
            }
            return tmp;
        }

        public string GetJsonScriptToName(string tabName)
        {
            string tmp =string.Empty;
            for (int i = 0; i < nameCfgs.Count; i++)
            {
                if (nameCfgs[i].cfgName == tabName)
                {
                    // Both markers are removed whatever the export type, so a dataName of Item<S>
                    // or of Item<C> yields Item.
                    tmp = nameCfgs[i].dataName.Replace("<S>", string.Empty);
                    tmp=tmp.Replace("<C>", string.Empty);
                    break;
                }
            }
            return tmp;
        }

        
    }
   

    /// <summary>
    /// JsonMapper builds these entries from the nameCfg JSON, so the field names must match its
    /// keys. Sheet names are compared against cfgName.
    /// </summary>
    public class NameCfg
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string cfgName;
        /// <summary>
        /// 生成数据表的文件名
        /// </summary>
        public string dataName;
        /// <summary>
        /// 生成C#的文件名
        /// </summary>
        public string csCfgName;
        /// <summary>
        /// 生成ts的文件名
        /// </summary>
        public string tsName;
    }
    public class PathCfg
    {
        /// <summary>
        /// excel表格读取路径
        /// </summary>
        public string excelPath;
        /// <summary>
        /// 导出json存放路径
        /// </summary>
        public string jsonPath;
        /// <summary>
        /// C#表格存放路径
        /// </summary>
        public string csharpCfgPath;
        /// <summary>
        /// TS 表格存放路径
        /// </summary>
        public string tsPath;
    }

    
}
