/*
 * Tests the two Story modes. Excel to JSON turns '*' cells of the form [key]value into JSON
 * members named by the key. JSON to Excel writes that data back as one workbook per file. Both
 * tests share StoryJson, so the layout read back must match what the first test writes.
 */
using ClosedXML.Excel;
using System.IO;
using Xunit;

namespace ExcelToJson.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// Each '*' value is typed by its text: 1.5 as a number, true as a bool, hello as a string.
        /// </summary>
        private const string StoryJson = "[{\"id\":1,\"commandType\":\"ShowBg\",\"bgName\":\"forest\",\"time\":1.5},{\"id\":2,\"commandType\":\"Talk\",\"context\":\"hello\",\"isPlay\":true}]";

        [Fact]
        public void StoryExcelToJsonTypesStarCellsByTheirKey()
        {
            using var ws = new Workspace();
            string story = ws.Dir("story");
            // Row 1 holds labels, row 2 keys and row 3 types; '*' in both marks columns whose key
            // comes from each cell.
            Workspace.WriteSheet(Path.Combine(story, "chapter1.xlsx"), "s1",
                new object[] { "编号", "命令", "参数", "参数" },
                new object[] { "id", "commandType", "*", "*" },
                new object[] { "int", "string", "*", "*" },
                new object[] { 1, "ShowBg", "[bgName]forest", "[time]1.5" },
                new object[] { 2, "Talk", "[context]hello", "[isPlay]true" });

            // The output file is named after the sheet s1, not the workbook chapter1.
            Workspace.Run("-ExportType", "Story_ExcelToJson", "-InputFolder", story, "-OutResFolder", ws.Dir("json") + "/");

            Assert.Equal(StoryJson, ws.Read("json", "s1.json"));
        }

        [Fact]
        public void StoryJsonToExcelWritesOneWorkbookPerFile()
        {
            using var ws = new Workspace();
            File.WriteAllText(Path.Combine(ws.Dir("json"), "s1.json"), StoryJson);

            Workspace.Run("-ExportType", "Story_JsonToExcel", "-InputFolder", Path.Combine(ws.Root, "json"), "-OutResFolder", ws.Dir("xlsx"));

            // The workbook and sheet take the JSON file name s1, with keys in row 2, types in row
            // 3 and data from row 4; each row's extra keys fill columns 3 and 4 in order.
            using var workbook = new XLWorkbook(Path.Combine(ws.Root, "xlsx", "s1.xlsx"));
            var sheet = workbook.Worksheet("s1");
            Assert.Equal("id", sheet.Cell(2, 1).GetString());
            Assert.Equal("commandType", sheet.Cell(2, 2).GetString());
            Assert.Equal("string", sheet.Cell(3, 2).GetString());
            Assert.Equal("*", sheet.Cell(3, 3).GetString());
            Assert.Equal(1, sheet.Cell(4, 1).GetValue<int>());
            Assert.Equal("ShowBg", sheet.Cell(4, 2).GetString());
            Assert.Equal("[bgName]forest", sheet.Cell(4, 3).GetString());
            Assert.Equal("[time]1.5", sheet.Cell(4, 4).GetString());
            // true is written back in lower case.
            Assert.Equal("[isPlay]true", sheet.Cell(5, 4).GetString());
        }
    }
}
