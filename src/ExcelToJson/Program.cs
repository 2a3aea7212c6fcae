/*
 * Entry point. It parses the arguments into the shared inputParam and chooses a path by export
 * type. The two story types pass the input and output folders straight to StoryConvert. The None,
 * Client and Server types need both folders: they load nameCfg.xlsx into _confiMgr, clear the
 * output folder, write JSON for every table, then generate Server or Client scripts. inputParam
 * and _confiMgr are static and are read by other classes, for example ConvertBase.IsContinue reads
 * inputParam.exportType, so InitPath and LoadCfgTable must run first.
 */
using ExcelToJson.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace ExcelToJson
{
    public class Program
    {
        /// <summary>
        /// Set only by LoadCfgTable. ExcelToJson, GetScriptName, GetJsonScriptName and
        /// ExportAllToJsonFile dereference it, so they work only after a successful load.
        /// </summary>
        private static ConfigMgr _confiMgr;

        public static ExportInputParam inputParam;     

        static void Main(string[] args)
        {

            InitPath(args);
                      
            // The story modes skip the folder check and do not load the name table.
            if (inputParam.exportType== ExportType.Story_ExcelToJson)
            {
                StoryConvert.Instance.ExcelToStory(inputParam.cfgPath,inputParam.outResPath);
            }
            else if (inputParam.exportType
                == ExportType.Story_JsonToExcel)
            {
                StoryConvert.Instance.StoryJsonToExcel(inputParam.cfgPath, inputParam.outResPath);
            }
            else if (string.IsNullOrEmpty(inputParam.cfgPath) ||string.IsNullOrEmpty(inputParam.outResPath))
            {
                MyConsloe.Error("配置错误,请检查配置输入 PathCfg " + inputParam.cfgPath + "outResPath "+inputParam.outResPath);
                return;
            }
            else
            {

                // Must run before the exports, which use _confiMgr; without a name table nothing is
                // deleted or written.
                if (!LoadCfgTable()) return;
                IOTool.DeleteCsFile(inputParam.outResPath);
                ExportAllToJsonFile();

                // With None the JSON files are still written, but no scripts are generated.
                if (inputParam.exportType == ExportType.Server)
                {                   
                    ServerExportCsScriptsFile.Export(inputParam.cfgPath, inputParam.tempCodePath, inputParam.outCodePath);
                }
                else if (inputParam.exportType == ExportType.Client)
                {
                    ExportCsScriptsFile.Export(inputParam);
                }
                else
                {
                    MyConsloe.Log("不进行导如脚本计划", ConsoleColor.Yellow);
                }
            }
        }
        static void ExportAllToJsonFile ()
        {
            MyConsloe.Log("开始进行导出文件", ConsoleColor.Green);
            MyConsloe.Log(inputParam.outResPath, ConsoleColor.Red);
            
            ExportJsonFile.ExportAllFileToJsonFile(_confiMgr.tableDic, inputParam.outResPath);
        }

        /// <summary>
        /// Resets the parameters, then parses them. With no arguments every path stays empty and
        /// the type is None, so Main logs the configuration error.
        /// </summary>
        static  void InitPath (string [] args)
        {
            inputParam = new ExportInputParam();

            inputParam.Rest();


            inputParam.InitPathData(args);
        }

        static bool LoadCfgTable()
        {

            var _dir = new DirectoryInfo(inputParam.cfgPath);
            // Only .xlsx files directly in the input folder are searched. A folder that does not
            // exist makes GetFiles throw DirectoryNotFoundException.
            var _filsInfo = _dir.GetFiles("*.xlsx", SearchOption.TopDirectoryOnly);

            if (_filsInfo == null || _filsInfo.Length == 0)
            {
                MyConsloe.Error("读取路径错误,未能读取到配置表");
                return false;
            }


            // The file name must match exactly, including case.
            var _filePath = _filsInfo.FirstOrDefault(s => s.Name == "nameCfg.xlsx")?.FullName ?? string.Empty;


            if (string.IsNullOrEmpty(_filePath))
            {
                MyConsloe.Error("未能读取到名字 nameCfg.xlsx");
                return false;

            }

            _confiMgr = new ConfigMgr();

            var _tableDataArg = ExcelConvert.instance.ReadExcel(_filePath);

            // Only the first sheet of nameCfg.xlsx is converted and used as the name table.
            var _tableJson = ExcelConvert.instance.ReadTableTojson(_tableDataArg[0]);

            _confiMgr.InitCfg(_tableJson, inputParam.cfgPath);
            return true;
        }

        /// <summary>
        /// Ignores path and returns the manager's full table list by reference; the caller's list
        /// is replaced, not filled.
        /// </summary>
        public static void ExcelToJson(ref List<DataTable> list, string path)
        {
            list = _confiMgr.tableAllList;
        }

        public static string GetScriptName(string tabName)
        {
           return _confiMgr.GetScriptToName(tabName);
        }

        public static string GetJsonScriptName(string tabName)
        {
            return _confiMgr.GetJsonScriptToName(tabName);
        }



    }
}
