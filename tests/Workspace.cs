using ClosedXML.Excel;
using System;
using System.IO;
using System.Reflection;
using Xunit;

// Program keeps its settings in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelToJson.Tests
{
    /// <summary>
    /// A temp folder for one test: writes .xlsx input with ClosedXML and runs Program.Main.
    /// </summary>
    internal sealed class Workspace : IDisposable
    {
        public string Root { get; } = Directory.CreateTempSubdirectory("exceltojson").FullName;

        public string Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        public string Read(params string[] parts)
        {
            return File.ReadAllText(Path.Combine(Root, Path.Combine(parts)));
        }

        public static void WriteSheet(string path, string sheet, params object[][] rows)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.AddWorksheet(sheet);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    worksheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
            workbook.SaveAs(path);
        }

        /// <summary>
        /// nameCfg.xlsx naming one table: Item gives item.json and ItemCfg.
        /// </summary>
        public static void NameTable(string cfg, string table)
        {
            WriteSheet(Path.Combine(cfg, "nameCfg.xlsx"), "nameCfg",
                new object[] { "表名", "数据名", "类名", "ts名" },
                new object[] { "cfgName", "dataName", "csCfgName", "tsName" },
                new object[] { "string", "string", "string", "string" },
                new object[] { table, table.ToLower(), table + "Cfg", table + "Cfg" });
        }

        /// <summary>
        /// nameCfg.xlsx and Item.xlsx, with a client-only and a server-only column.
        /// </summary>
        public string ItemTables()
        {
            string cfg = Dir("cfg");
            NameTable(cfg, "Item");
            WriteSheet(Path.Combine(cfg, "Item.xlsx"), "Item",
                new object[] { "编号", "名字", "价格", "标签", "奖励", "编号组", "编号组", "图标", "掉落" },
                new object[] { "id", "name", "price", "tags", "award", "ids[0]", "ids[1]", "icon<C>", "drop<S>" },
                new object[] { "int", "string", "float", "string[]", "award", "int", "int", "string", "int" },
                new object[] { 1, "Sword", 1.5, "a|b", "1001-5|1002:3", 7, 8, "s.png", 3 },
                new object[] { 2, "Shield", 2, "c", "1003-1", 9, 10, "h.png", 4 });
            return cfg;
        }

        /// <summary>
        /// Runs Program.Main with an empty standard input and returns what it printed.
        /// </summary>
        public static string Run(params string[] args)
        {
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Empty));
            try
            {
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(stdin);
            }
            return output.ToString();
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
