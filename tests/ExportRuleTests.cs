/*
 * End-to-end tests of the spreadsheet-to-JSON converter and of GenerateConfigFile, each working
 * inside a disposable Workspace. Sheets are built with WriteSheet as a label row, a row of JSON
 * keys, a row of types and then data rows, and a table is registered with NameTable before
 * Workspace.Run converts the input folder. The assertions compare the exact JSON text or file
 * text, so key order, array layout and line endings all count.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ExcelToJson.Tests
{
    public class ExportRuleTests
    {
        [Fact]
        public void MissingNameTableStopsBeforeTheOutputFolderIsTouched()
        {
            using var ws = new Workspace();
            string json = ws.Dir("json");
            File.WriteAllText(Path.Combine(json, "old.json"), "[]");

            // An empty input folder must be rejected with the read-path error before any work
            // starts.
            Assert.Contains("Error: 读取路径错误", Workspace.Run("-InputFolder", ws.Dir("empty"), "-OutResFolder", json + "/"));

            string cfg = ws.ItemTables();
            // The item tables stay in place but their name table is removed, so the run must
            // report that name as unreadable.
            File.Delete(Path.Combine(cfg, "nameCfg.xlsx"));
            Assert.Contains("Error: 未能读取到名字 nameCfg.xlsx", Workspace.Run("-InputFolder", cfg, "-OutResFolder", json + "/"));
            // Neither failed run may clear or rewrite files already in the output folder.
            Assert.Equal("[]", ws.Read("json", "old.json"));
        }

        [Fact]
        public void ArrayColumnsKeepNamesThatHoldTypeWords()
        {
            using var ws = new Workspace();
            string cfg = ws.Dir("cfg");
            Workspace.NameTable(cfg, "Pos");
            Workspace.WriteSheet(Path.Combine(cfg, "Pos.xlsx"), "Pos",
                new object[] { "编号", "点", "点", "名" },
                new object[] { "id", "points[0]", "points[1]", "stringList[0]" },
                new object[] { "int", "int", "int", "string" },
                new object[] { 1, 3, 4, "x" });

            Workspace.Run("-InputFolder", cfg, "-OutResFolder", ws.Dir("json") + "/");

            // points[0] and points[1] merge into one points array in index order; stringList keeps
            // its full name even though it contains the word string; the file name is the
            // lowercased table name.
            Assert.Equal("[{\"id\":1,\"points\":[3,4],\"stringList\":[\"x\"]}]", ws.Read("json", "pos.json"));
        }

        [Fact]
        public void RowWhoseIdIsCommentedOutIsLeftOut()
        {
            using var ws = new Workspace();
            string cfg = ws.Dir("cfg");
            Workspace.NameTable(cfg, "Monster");
            Workspace.WriteSheet(Path.Combine(cfg, "Monster.xlsx"), "Monster",
                new object[] { "编号", "名字", "血量" },
                new object[] { "id", "name", "hp" },
                new object[] { "int", "string", "int" },
                new object[] { 1, "Goblin", 120 },
                new object[] { "#3", "Ghost", 1 });

            // The row whose id cell reads "#3" must be dropped while the one above it is kept.
            Workspace.Run("-InputFolder", cfg, "-OutResFolder", ws.Dir("json") + "/");

            // Keys follow column order, and the int columns are written as bare numbers.
            Assert.Equal("[{\"id\":1,\"name\":\"Goblin\",\"hp\":120}]", ws.Read("json", "monster.json"));
        }

        [Fact]
        public void RegistryFileKeepsItsTextAndReplacesOldGeneratedLines()
        {
            using var ws = new Workspace();
            string registry = Path.Combine(ws.Root, "ConfigIni.cs");
            // The file holds a //CsStart marker and a //CaseCodeStart marker, each followed by old
            // generated lines.
            File.WriteAllText(registry, "// 配置注册表\r\n//CsStart\r\n         typeof(OldCfg),\r\n                //CaseCodeStart\r\n\t\t\t\tcase \"OldCfg\":\r\n\t\t\t\t\treturn ConvertBase(x);\r\n}\r\n");

            GenerateConfigFile.GenerateCfgFile(registry, new List<string> { "         typeof(ItemCfg),\r\n" }, new List<string> { "\t\t\t\tcase \"ItemCfg\":\r\n" });

            // Text up to and including each marker is kept, the old lines after it are dropped,
            // each new block is wrapped in blank lines, and text from the closing brace on is kept
            // unchanged.
            Assert.Equal("// 配置注册表\r\n//CsStart\r\n\r\n         typeof(ItemCfg),\r\n\r\n                //CaseCodeStart\r\n\r\n\t\t\t\tcase \"ItemCfg\":\r\n\r\n}\r\n", ws.Read("ConfigIni.cs"));
        }
    }
}
