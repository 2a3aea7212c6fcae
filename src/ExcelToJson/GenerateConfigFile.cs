/*
 * Rewrites an existing source file in place and regenerates its marked blocks. The file is read
 * and split into lines, and every empty line is dropped, along with every line that looks like a
 * generated type entry or a generated case line. The class-name lines are then re-inserted after a
 * line reading exactly "//CsStart", and the case lines after the CfgCaseCodeStart marker. The file
 * is truncated and written back as UTF-8. List entries are appended exactly as given with no
 * separators, so each one must already carry its own line ending, e.g. built from
 * CfgClassFieldPrefix and CfgClassFieldSuffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ExcelToJson
{
    public class GenerateConfigFile
    {
        public const string Path_configFile = "";
        public const string CfgClassFieldPrefix = "         typeof(";
        public const string CfgClassFieldSuffix = "),\r\n";
        public const string CfgCaseCodeStart = "                //CaseCodeStart";

        public const string CfgCaseFileStar = "case \"";
        public const string CfgCaseFileEnd = "\":\r\n";
        public const string CfgCaseFunStart = "return ConvertBase(JsonMapper.ToObject<List<";
        public const string CfgCaseFunEnd = ">>(str));\r\n";
        public const string CfgCaseCodeEnd = "                //CaseCodeEnd";
        public static void GenerateCfgFile(string path,List<string> classNameList, List<string> caseList)
        {
            // Stops with a logged error when the path is empty or there are no class names; in
            // that case nothing is read or written.
            if (string.IsNullOrEmpty(path)||classNameList == null || classNameList.Count==0)
            {
                MyConsloe.Error("路径错误,无法转换为CS 脚本/ 类名读取失败");             
                return;
            }

            MyConsloe.Log("path :" + path + " 类名数量: " + classNameList.Count, ConsoleColor.White);

            // Each block is framed by line breaks. The blank lines this leaves in the file are
            // stripped again on the next run, because every empty line is removed.
            string classfields = "\r\n";
            string casecode = "\r\n";

            int _leng = classNameList.Count;

            for (int i = 0; i < _leng; i++)
            {
                classfields = classfields.Insert(classfields.Length, classNameList[i]);
            }

            classfields = classfields.Insert(classfields.Length, "\r\n");

            for (int i = 0; i < caseList.Count; i++)
            {
                casecode = casecode.Insert(casecode.Length, caseList[i]);
            }
            casecode += "\r\n";


            string rawstr;

            rawstr = File.ReadAllText(path, Encoding.UTF8);

            // Only CRLF counts as a line break. With LF-only endings the whole file is one
            // element, so neither marker line matches exactly and no blocks are inserted.
            var lines = Regex.Split(rawstr, "\r\n").ToList();

            //删除掉生成文件
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps the remaining indexes valid while removing. Every empty
                // line in the file goes, not only generated ones.
                if (string.IsNullOrEmpty(lines[i]))
                {
                    lines.RemoveAt(i);
                    continue;
                }

                if (lines[i].StartsWith(CfgClassFieldPrefix))
                {
                    lines.RemoveAt(i);
                    continue;
                }

                // The test matches anywhere in a line, so any line containing case followed by a
                // quote is removed, including hand-written ones outside the marker block.
                if (lines[i].Contains(CfgCaseFileStar))
                {
                    lines.RemoveAt(i);
                    continue;
                }

                if (lines[i].Contains("return ConvertBase"))
                {
                    lines.RemoveAt(i);
                    continue;
                }
                
            }


            string str = string.Empty;

            for (int i = 0; i < lines.Count; i++)
            {
                str = str.Insert(str.Length, lines[i] + "\r\n");

                // "//CsStart" must fill the whole line with no indentation, while the case marker
                // must have the exact sixteen-space indentation of CfgCaseCodeStart.
                if (lines[i].Equals("//CsStart"))
                {
                    str = str.Insert(str.Length, classfields);
                }

                if (lines[i].Equals(CfgCaseCodeStart))
                {
                    str = str.Insert(str.Length, casecode);
                }
            }


            // Opening with Truncate empties the file first, so a shorter new text leaves no tail
            // of the old content when the file is reopened.
            using (FileStream stream = new FileStream(path, FileMode.Truncate, FileAccess.ReadWrite))
            {
                stream.Close();
            }

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            {
                // A StreamWriter created with Encoding.UTF8 writes a byte order mark at the start
                // of the file.
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                if (sw != null)
                {
                    sw.Write(str);
                    sw.Flush();
                    sw.Dispose();
                    sw.Close();
                }
                fs.Close();
            }

            MyConsloe.Log("Generate ConfigIni Success", ConsoleColor.White);
        }
    }
}
