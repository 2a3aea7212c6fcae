/*
 * Tests the bundled LitJson: the JsonReaderTool and JsonWriteTool accessors, JsonMapper object
 * mapping, how numbers keep their kind, string escaping, key order in objects and rejection of
 * malformed text. Reward covers several field and property kinds, including a nested list and a
 * computed read-only property.
 */
using LitJson;
using System;
using System.Collections.Generic;
using Xunit;

namespace ExcelToJson.Tests
{
    public class LitJsonTests
    {
        public class Reward
        {
            public int propId;
            public long num;
            public float rate;
            public double weight;
            public string note;
            public List<List<int>> groups;
            public string Label { get; set; }
            /// <summary>
            /// Total has no setter, yet ToJson writes it and a Total key in input is accepted.
            /// </summary>
            public int Total => propId + 1;
        }

        [Fact]
        public void JsonReaderToolReadsTypedValuesAndDefaults()
        {
            JsonData data = JsonMapper.ToObject("{\"i\":7,\"f\":1.5,\"d\":2.25,\"s\":\"x\",\"b\":true,\"t\":0,\"l\":[1,2]}");
            var reader = JsonReaderTool.Instance;

            Assert.Equal(7, reader.GetIntData(data, "i"));
            Assert.Equal(1.5f, reader.GetFloatData(data, "f"));
            // The float reader also accepts an int value: 7 gives 7f.
            Assert.Equal(7f, reader.GetFloatData(data, "i"));
            Assert.Equal(2.25, reader.GetDoubleData(data, "d"));
            Assert.Equal("x", reader.GetStringData(data, "s"));
            Assert.True(reader.GetBoolData(data, "b"));
            // Numbers are read as milliseconds, so 7 minus 0 gives a 7 ms difference.
            Assert.Equal(7, (reader.GetDateTimeData(data, "i") - reader.GetDateTimeData(data, "t")).TotalMilliseconds);
            Assert.Equal(new List<int> { 1, 2 }, reader.GetObjData<List<int>>(data, "l"));
            // Missing keys give defaults, and a missing list gives an empty list rather than null.
            Assert.Equal(0, reader.GetIntData(data, "missing"));
            Assert.Equal(0f, reader.GetFloatData(data, "missing"));
            Assert.Equal(string.Empty, reader.GetStringData(data, "missing"));
            Assert.Empty(reader.GetObjData<List<int>>(data, "missing"));
            // Reading the double 1.5 as an int throws rather than truncating.
            Assert.Throws<InvalidCastException>(() => reader.GetIntData(data, "f"));
        }

        [Fact]
        public void JsonWriteToolStoresTheValueUnderTheKey()
        {
            var data = new JsonData();
            var writer = JsonWriteTool.Instance;

            writer.WriteValue(data, "i", 1);
            writer.WriteValue(data, "f", 1.1f);
            writer.WriteValue(data, "s", "x");
            writer.WriteValue(data, "b", false);
            writer.WriteValue(data, "l", new List<int> { 1 });
            // Writing "i" a second time replaces its value but keeps its first position in the
            // output.
            writer.WriteValue(data, "i", 2L);

            Assert.Equal("{\"i\":2,\"f\":1.1,\"s\":\"x\",\"b\":false,\"l\":[1]}", data.ToJson());
            Assert.True(data["f"].IsFloat);
            // DateTime is not a supported value type.
            Assert.Throws<ArgumentException>(() => writer.WriteValue(data, "d", DateTime.Now));
        }

        [Fact]
        public void JsonMapperWritesObjectsAndReadsThemBack()
        {
            var reward = new Reward { propId = 1001, num = 5, rate = 0.1f, weight = 2, groups = new List<List<int>> { new List<int> { 1, 2 }, new List<int>() }, Label = "gold" };

            string json = JsonMapper.ToJson(reward);

            // Fields come first in declaration order, then Label and Total. A null string is
            // written as null and the double 2 as 2.0.
            Assert.Equal("{\"propId\":1001,\"num\":5,\"rate\":0.1,\"weight\":2.0,\"note\":null,\"groups\":[[1,2],[]],\"Label\":\"gold\",\"Total\":1002}", json);
            Reward back = JsonMapper.ToObject<List<Reward>>("[" + json + "]")[0];
            // Compared through ToJson because Reward has no equality of its own.
            Assert.Equal(JsonMapper.ToJson(reward), JsonMapper.ToJson(back));
            Assert.Equal(json, JsonMapper.ToObject(json).ToJson());
            Assert.Equal(json, JsonMapper.ToObject<JsonData>(json).ToJson());
        }

        [Fact]
        public void ToObjectConvertsNumbersToTheMemberTypes()
        {
            // A null propId becomes 0, the unknown key is skipped, and 3 and 4 are widened to long
            // and double.
            var reward = JsonMapper.ToObject<Reward>("{\"num\":3,\"rate\":2.5,\"weight\":4,\"propId\":null,\"note\":null,\"unknown\":{\"a\":[1]},\"Total\":9}");

            Assert.Equal(3L, reward.num);
            Assert.Equal(2.5f, reward.rate);
            Assert.Equal(4.0, reward.weight);
            Assert.Equal(0, reward.propId);
            Assert.Null(reward.note);
            Assert.Equal(new List<float> { 1f, 0.5f }, JsonMapper.ToObject<List<float>>("[1,0.5]"));
        }

        [Fact]
        public void NumbersKeepTheirKind()
        {
            JsonData data = JsonMapper.ToObject("[1,-3000000000,1.5,1e3,2E-1]");

            Assert.True(data[0].IsInt);
            // -3000000000 does not fit in an int, so it is stored as a long.
            Assert.True(data[1].IsLong);
            Assert.Equal(-3000000000L, (long)data[1]);
            Assert.True(data[2].IsDouble);
            Assert.Equal(1000.0, (double)data[3]);
            Assert.Equal(0.2, (double)data[4]);
            // Exponent forms read as doubles come back as 1000.0 and 0.2.
            Assert.Equal("[1,-3000000000,1.5,1000.0,0.2]", data.ToJson());
            // 1.1f is written as 1.1 rather than its widened double digits, 1e20 as 1E+20 and the
            // long 3 with no decimal point.
            Assert.Equal("[2.0,1.1,0.30000000000000004,1E+20,3]", JsonMapper.ToJson(new object[] { 2.0, 1.1f, 0.1 + 0.2, 1e20, 3L }));
            Assert.Equal(1.5f, (float)data[2]);
            Assert.Equal(1.0, (double)data[0]);
            // Narrowing a double to int throws, as do a string to long and a bool to float.
            Assert.Throws<InvalidCastException>(() => (int)data[2]);
            Assert.Throws<InvalidCastException>(() => (long)new JsonData("1"));
            Assert.Throws<InvalidCastException>(() => (float)new JsonData(true));
        }

        [Fact]
        public void StringsAreEscapedAndReadBack()
        {
            string text = "q\"b\\s/\n\r\t\b\f\u0001中";

            string json = JsonMapper.ToJson(text);

            Assert.Equal("\"q\\\"b\\\\s/\\n\\r\\t\\b\\f\\u0001中\"", json);
            Assert.Equal(text, JsonMapper.ToObject(json).ToString());
            Assert.Equal("中/A", (string)JsonMapper.ToObject("\"\\u4e2d\\/\\u0041\""));
        }

        [Fact]
        public void ObjectsKeepKeyOrderAndStoreNull()
        {
            var data = new JsonData();
            data["b"] = 1;
            data["a"] = null;
            data["c"] = "x";
            // Reassigning b keeps its first slot, and the null under a still counts toward Count.
            data["b"] = true;

            Assert.Equal(new[] { "b", "a", "c" }, data.Keys);
            Assert.Equal(3, data.Count);
            Assert.Equal("{\"b\":true,\"a\":null,\"c\":\"x\"}", data.ToJson());
            Assert.Equal(data.ToJson(), data.ToString());
            Assert.Null(JsonMapper.ToObject("{\"a\":null}")["a"]);
            Assert.Equal("true", JsonMapper.ToObject(" { \"a\" : [ true ] } ")["a"][0].ToString());
            // Add is for arrays, so calling it on an object throws.
            Assert.Throws<InvalidOperationException>(() => data.Add(1));
            Assert.Throws<ArgumentException>(() => new JsonData(new object()));
        }

        [Fact]
        public void MalformedTextThrows()
        {
            // Every input, including trailing commas, unquoted keys, the empty string and trailing
            // text, must throw FormatException or a subtype.
            foreach (string json in new[] { "[1,]", "[1 2]", "{\"a\" 1}", "{\"a\":1,}", "{1:2}", "tru", "\"open", "\"\\x\"", "1 2", "[", "", "1-2" })
                Assert.ThrowsAny<FormatException>(() => JsonMapper.ToObject(json));
        }
    }
}
