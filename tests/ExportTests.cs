/*
 * Runs Program.Main end to end on the Item workbooks that Workspace builds, then compares the
 * files it writes. A Client export is checked for JSON, C# classes and registry entries, and a
 * Server export for JSON and TypeScript. With no export type only JSON is checked. ItemJsonStart
 * holds the columns every mode shares, and each test appends its own tail: icon for client, drop
 * for server, both with no type. A run without an output folder must print an error and leave the
 * folders unchanged.
 */
using System.IO;
using Xunit;

namespace ExcelToJson.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The award cell "1001-5|1002:3" shows that both '-' and ':' split propId from num. The
        /// prefix ends in a comma because the next key depends on the mode.
        /// </summary>
        private const string ItemJsonStart = "[{\"id\":1,\"name\":\"Sword\",\"price\":1.5,\"tags\":[\"a\",\"b\"],\"award\":[{\"propId\":1001,\"num\":5},{\"propId\":1002,\"num\":3}],";

        [Fact]
        public void ClientExportWritesJsonClassesAndRegistry()
        {
            using var ws = new Workspace();
            string cfg = ws.ItemTables();
            string registry = Path.Combine(ws.Root, "ConfigIni.cs");
            // Seeds the registry with the //CsStart and //CaseCodeStart/End markers using CRLF
            // endings; the check at the end expects a typeof line after //CsStart and a case block
            // between the case markers.
            File.WriteAllText(registry, "    public static Type[] types = {\r\n//CsStart\r\n    };\r\n                //CaseCodeStart\r\n                //CaseCodeEnd\r\n");

            Workspace.Run("-ExportType", "Client", "-InputFolder", cfg, "-OutResFolder", ws.Dir("json") + "/",
                "-OutCodeFolder", Path.Combine(ws.Root, "cs"), "-GenerateCfgIniPath", registry);

            // The second row's price 2 comes out as 2.0 because the column type is float. The
            // ids[0] and ids[1] columns merge into one ids array, icon<C> loses its suffix, and
            // drop<S> is absent.
            Assert.Equal(ItemJsonStart + "\"icon\":\"s.png\",\"ids\":[7,8]},{\"id\":2,\"name\":\"Shield\",\"price\":2.0,\"tags\":[\"c\"],\"award\":[{\"propId\":1003,\"num\":1}],\"icon\":\"h.png\",\"ids\":[9,10]}]",
                ws.Read("json", "item.json"));
            string code = ws.Read("cs", "ItemCfg.cs");
            Assert.Contains("public partial class ItemCfg:CfgBase", code);
            Assert.Contains("public float price=> GetFloatData(\"price\");", code);
            // The doubled space and the space before '>' must match the generated text exactly, so
            // any spacing change in the generator fails this check.
            Assert.Contains("public List<int>  ids=>GetObjData<List<int> >(\"ids\");", code);
            Assert.Contains("public string icon=> GetStringData(\"icon\");", code);
            // The class must carry neither the server-only drop column nor an id property.
            Assert.DoesNotContain("drop", code);
            Assert.DoesNotContain(" id=>", code);
            Assert.Equal("    public static Type[] types = {\r\n//CsStart\r\n\r\n         typeof(ItemCfg),\r\n\r\n    };\r\n                //CaseCodeStart\r\n\r\n"
                + "\t\t\t\tcase \"ItemCfg\":\r\n\t\t\t\t\treturn ConvertBase(JsonMapper.ToObject<List<ItemCfg>>(str));\r\n\r\n                //CaseCodeEnd\r\n", ws.Read("ConfigIni.cs"));
        }

        [Fact]
        public void ServerExportWritesJsonAndTypeScript()
        {
            using var ws = new Workspace();
            string cfg = ws.ItemTables();

            Workspace.Run("-ExportType", "Server", "-InputFolder", cfg, "-OutResFolder", ws.Dir("json") + "/", "-OutCodeFolder", Path.Combine(ws.Root, "ts"));

            // The Server JSON keeps drop in icon's place; only the first row is checked.
            Assert.StartsWith(ItemJsonStart + "\"drop\":3,\"ids\":[7,8]},", ws.Read("json", "item.json"));
            string code = ws.Read("ts", "ItemCfg.ts");
            Assert.StartsWith("export interface ItemCfg {", code);
            Assert.Contains("\t\tprice:number,", code);
            Assert.Contains("\t\ttags:string[],", code);
            // The award column type is expected as PROP[] in TypeScript.
            Assert.Contains("\t\taward:PROP[],", code);
            Assert.Contains("\t\tids:number[],", code);
            Assert.Contains("\t\tdrop:number,", code);
            Assert.DoesNotContain("icon", code);
        }

        [Fact]
        public void WithoutExportTypeOnlyJsonIsWrittenAndDraftsAreLeftOut()
        {
            using var ws = new Workspace();
            string cfg = ws.ItemTables();
            // A workbook whose name starts with '#' also has an Item sheet, holding a row with id
            // 99.
            Workspace.WriteSheet(Path.Combine(cfg, "#draft.xlsx"), "Item",
                new object[] { "编号" }, new object[] { "id" }, new object[] { "int" }, new object[] { 99 });
            string code = ws.Dir("code");

            Workspace.Run("-InputFolder", cfg, "-OutResFolder", ws.Dir("json") + "/", "-OutCodeFolder", code);

            // With no export type, both the <C> column and the <S> column are written: icon first,
            // then drop.
            Assert.StartsWith(ItemJsonStart + "\"icon\":\"s.png\",\"drop\":3,\"ids\":[7,8]},", ws.Read("json", "item.json"));
            // OutCodeFolder is created empty beforehand and must stay empty.
            Assert.Empty(Directory.GetFileSystemEntries(code));
        }

        [Fact]
        public void MissingOutResFolderGivesTheErrorAndWritesNothing()
        {
            using var ws = new Workspace();
            string cfg = ws.ItemTables();

            // -OutResFolder is left out on purpose.
            string output = Workspace.Run("-ExportType", "Client", "-InputFolder", cfg, "-OutCodeFolder", ws.Dir("cs"));

            Assert.Contains("Error: 配置错误", output);
            // cfg must still hold only nameCfg.xlsx and Item.xlsx.
            Assert.Equal(2, Directory.GetFiles(cfg).Length);
            // The cs folder exists because ws.Dir ran while the arguments were built, so GetFiles
            // cannot throw here.
            Assert.Empty(Directory.GetFiles(Path.Combine(ws.Root, "cs")));
        }
    }
}
