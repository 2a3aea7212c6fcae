/*
 * Unit tests for FiledsTypeConvert.instance, which turns a cell value and a declared type name
 * into JsonData. The Convert helper passes fixed field and table names and returns the JSON text,
 * or null when the converter returns null. The tests cover scalars, delimited lists, nested lists
 * and the overload that merges several cells into one List column.
 */
using ExcelToJson.Tools;
using System;
using System.Collections.Generic;
using Xunit;

namespace ExcelToJson.Tests
{
    public class FiledsTypeConvertTests
    {
        /// <summary>
        /// The ?. turns a null result for an unsupported type into a null string rather than an
        /// exception.
        /// </summary>
        private static string Convert(string type, object value)
        {
            return FiledsTypeConvert.instance.ConverType("field", type, value, "Table")?.ToJson();
        }

        [Fact]
        public void ScalarTypes()
        {
            Assert.Equal("2", Convert("int", 2.0));
            // Unparseable or empty cells fall back to 0 for int, to "" for string and to false for
            // bool.
            Assert.Equal("0", Convert("int", "x"));
            Assert.Equal("0", Convert("int", DBNull.Value));
            Assert.Equal("\"a b\"", Convert("string", "a b"));
            Assert.Equal("\"\"", Convert("string", DBNull.Value));
            Assert.Equal("1.5", Convert("float", "1.5"));
            Assert.Equal("3.0", Convert("double", 3.0));
            Assert.Equal("true", Convert("boole", "TRUE"));
            Assert.Equal("false", Convert("bool", DBNull.Value));
            // For any, the type comes from the "int:" prefix in the cell.
            Assert.Equal("5", Convert("any", "int:5"));
            // date is not a supported type, so the result is null.
            Assert.Null(Convert("date", "1"));
        }

        [Fact]
        public void ListTypes()
        {
            Assert.Equal("[\"a\",\"b\"]", Convert("string[]", "a|b"));
            // Both ':' and '|' separate items, and a numeric cell such as 7.0 becomes a one-item
            // list.
            Assert.Equal("[1,2]", Convert("int[]", "1:2"));
            Assert.Equal("[7]", Convert("int[]", 7.0));
            Assert.Equal("[]", Convert("int[]", DBNull.Value));
            Assert.Equal("[1.5,2.0]", Convert("double[]", "1.5|2"));
            // Pairs split on '-', '+' or ':'; the lone 7 gives an object with only propId.
            Assert.Equal("[{\"propId\":1,\"num\":2},{\"propId\":3,\"num\":4},{\"propId\":5,\"num\":6},{\"propId\":7}]", Convert("expend", "1-2|3+4|5:6|7"));
            // Nested groups are bracketed and may be adjacent or separated by spaces.
            Assert.Equal("[[\"a\",\"b\"],[\"c\"]]", Convert("string[][]", "[a:b][c]"));
            Assert.Equal("[[1,2],[3,4]]", Convert("int[][]", "[1:2][3|4]"));
            Assert.Equal("[[1.5],[2.0]]", Convert("float[][]", "[1.5] [2]"));
            Assert.Equal("[]", Convert("double[][]", DBNull.Value));
            // Unlike the scalar int case, a bad item inside a list throws instead of becoming 0.
            Assert.Throws<FormatException>(() => Convert("int[]", "1|x"));
        }

        [Fact]
        public void ArrayColumnTypes()
        {
            var convert = FiledsTypeConvert.instance;

            // A later empty cell becomes 0, but an empty first cell yields an empty list.
            Assert.Equal("[7,0]", convert.ConverType("List<int> ", new List<object> { 7.0, DBNull.Value }).ToJson());
            Assert.Equal("[]", convert.ConverType("List<int> ", new List<object> { DBNull.Value, 7.0 }).ToJson());
            Assert.Equal("[\"a\",\"\"]", convert.ConverType("List<string> ", new List<object> { "a", DBNull.Value }).ToJson());
            Assert.Equal("[1.5,0.0]", convert.ConverType("List<float> ", new List<object> { 1.5, DBNull.Value }).ToJson());
            // The List type names end with a space; without it the result is null.
            Assert.Null(convert.ConverType("List<int>", new List<object> { 1.0 }));
        }
    }
}
