/*
 * Holds the command-line settings for one export run. InitPathData scans flag/value pairs into the
 * path fields and into a raw export-type string, then maps that string onto ExportType. Program
 * creates an instance, calls Rest, then calls InitPathData, and other classes read the result
 * through Program.inputParam.
 */
using System;

namespace ExcelToJson
{
    public class ExportInputParam
    {
        public string cfgPath;
        public string outResPath;
        public string outCodePath;
        public string tempCodePath;

        /// <summary>
        /// Raw text that followed -ExportType; it is only read by the switch at the end of
        /// InitPathData.
        /// </summary>
        private string exportTypeStr;
        public ExportType exportType;

        public string generateCfgIniPath;

        public ExportInputParam()
        {

        }

        /// <summary>
        /// Sets the four folder paths and the type string to empty and exportType to None;
        /// generateCfgIniPath keeps whatever value it had.
        /// </summary>
        public void Rest ()
        {
            cfgPath = string.Empty;
            outResPath = string.Empty;
            outCodePath = string.Empty;
            tempCodePath = string.Empty;
            exportTypeStr = string.Empty;
            exportType = ExportType.None;
        }

        public void InitPathData(string[] args)
        {
            // With no arguments the method returns before the switch, so exportType keeps the None
            // that Rest set.
            if (args == null || args.Length == 0)
            {
                return;
            }

            // Each flag takes the next argument as its value, so a flag given as the last argument
            // is left unset. When a flag repeats, the last one wins.
            for (int i = 0; i < args.Length - 1; i++)
            {
                // string.Equals is ordinal and case-sensitive, so "-exporttype" or "-inputfolder"
                // is not recognised and the matching field keeps its value.
                if (args[i].Equals("-ExportType"))
                {
                    exportTypeStr = args[i + 1];
                }

                if (args[i].Equals("-InputFolder"))
                {
                    cfgPath = args[i + 1];
                }

                if (args[i].Equals("-OutResFolder"))
                {
                    outResPath = args[i + 1];
                }

                if (args[i].Equals("-OutCodeFolder"))
                {
                    outCodePath = args[i + 1];
                }

                if (args[i].Equals("-TemplatePath"))
                {
                    tempCodePath = args[i + 1];
                }

                if (args[i].Equals("-GenerateCfgIniPath"))
                {
                    generateCfgIniPath = args[i + 1];
                }               

            }

            // Matching is exact, so "client" or an absent flag (empty string) falls to default and
            // gives None.
            switch (exportTypeStr)
            {
                case "Client":
                    exportType = ExportType.Client;
                    break;
                case "Server":
                    exportType = ExportType.Server;
                    break;
                case "Story_ExcelToJson":
                    exportType = ExportType.Story_ExcelToJson;
                    break;
                case "Story_JsonToExcel":
                    exportType = ExportType.Story_JsonToExcel;
                    break;
                default:
                    exportType = ExportType.None;
                    break;
            }

        }

    }
}
