/*
 * Converts spreadsheet cell values into LitJson JsonData according to a type name written in the
 * sheet. A lazily created singleton fills two lookup tables in its constructor: one maps scalar
 * and array type names to converters that take one cell, the other maps "List<...>" names to
 * converters that take a list of cells. The two ConverType overloads look the name up and
 * dispatch. Array types are parsed out of a single cell string by FormatStr and FormatStrAry, then
 * round-tripped through JsonMapper.ToJson and ToObject to become JsonData arrays. DBNull cells
 * mostly become defaults such as 0, false, an empty string or an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
namespace ExcelToJson.Tools
{
    /// <summary>
    /// 字段类型转化为json数据
    /// </summary>
    public class FiledsTypeConvert
    {

        /// <summary>
        /// Keys must match the sheet's type text exactly; "float" and "double" share ConvertDouble,
        /// so float columns come out as JSON doubles.
        /// </summary>
        private Dictionary<string, Func<object, JsonData>> TypeConvertorManage;
        /// <summary>
        /// Keys here end with a space, so the list overload of ConverType matches only names that
        /// carry that trailing space.
        /// </summary>
        private Dictionary<string, Func<List<object>, JsonData>> ListTypeConvertorManage;

        private static FiledsTypeConvert single;

        /// <summary>
        /// The instance is created on first access without locking, so first use is expected from a
        /// single thread.
        /// </summary>
        public static FiledsTypeConvert instance
        {
            get
            {
                if (single == null)
                    return single = new FiledsTypeConvert();
                else
                    return single;
            }
        }

        /// <summary>
        /// FormatStr tries these in order, so a cell containing both ':' and '|' is split on ':'
        /// only.
        /// </summary>
        public List<char> formatList = new List<char>() { ':', '|'};

        FiledsTypeConvert()
        {
            Register();
        }

        void Register()
        {
            TypeConvertorManage = new Dictionary<string, Func<object, JsonData>>
            {
                {"int",ConvertInt},
                {"string",ConvertString },
                {"float",ConvertDouble },
                {"double",ConvertDouble },
                {"boole",ConvertBoole },
                {"bool",ConvertBoole },
                {"string[]",ConvertStringList },
                {"int[]",ConvertIntList },
                {"float[]",ConvertDoubleList },
                {"double[]",ConvertDoubleList },
                {"obj[]",ConvertObjList },
                {"award",ConvertObjList },
                {"expend",ConvertObjList },
                {"string[][]",ConvertStringListAry},
                {"int[][]",ConvertIntListAry},
                {"float[][]",ConvertDoubleListAry},
                {"double[][]",ConvertDoubleListAry},
            };

            // Each key includes a trailing space, for example "List<int> ".
            ListTypeConvertorManage = new Dictionary<string, Func<List<object>, JsonData>>()
            {
                {"List<string> ", ConvertListString},
                {"List<int> ", ConvertListInt},
                {"List<float> ", ConvertListDouble},
                {"List<double> ", ConvertListDouble},
            };
        }

        /// <summary>
        /// An "any" cell carries its own type, so "int:5" turns into type "int" and value "5"
        /// before lookup. An unknown type logs the sheet name, field and type, and returns null.
        /// </summary>
        public JsonData ConverType(string _key, string type, object value, string _name)
        {
            if (type == "any")   // 解析any类型 生成具体类型
            {
                ConverAny(ref type, ref value);
            }

            if (TypeConvertorManage.ContainsKey(type))
                return TypeConvertorManage[type](value);
            else
            {
                MyConsloe.Error(string.Format("转换失败:  表名{0} ,字段 {1} ,类型 {2} ,类型错误", _name, _key, type ));
                return null;
            }
        }

        /// <summary>
        /// Null and DBNull both count as an empty cell.
        /// </summary>
        bool CheckNull(object obj)
        {
            if (obj == null || obj == System.DBNull.Value || obj.GetType().ToString() == "System.DBNull")
                return true;
            return false;
        }

        /// <summary>
        /// An empty cell gives 0. A value Convert.ToInt32 rejects is logged and also gives 0. A
        /// double is rounded to the nearest even integer, so 2.5 gives 2.
        /// </summary>
        protected JsonData ConvertInt(object _value)
        {
            if (CheckNull(_value))
            {
                return 0;
            }
            int value = 0;
            try
            {
                value = Convert.ToInt32(_value);
            }
            catch (Exception e)
            {
                MyConsloe.Error("_value: " + _value + " Error: " + e.Message);
            }


            return value;
        }

        protected JsonData ConvertString(object _value)
        {
            // Non-empty text goes through the private ToString, which puts a backslash before each
            // double quote.
            return CheckNull(_value) ? string.Empty : ToString(_value);
        }

        protected JsonData ConvertDouble(object _value)
        {
            var value = 0.0;
            if(CheckNull(_value))
            {
                return value;
            }
            try
            {
                value = Convert.ToDouble(_value.ToString());
            }
            catch (Exception e)
            {
                MyConsloe.Error("_value: " + _value + " Error: " + e.Message);
            }

            return value;
        }

        /// <summary>
        /// TryParse failure gives 0 silently, without the log that ConvertDouble writes.
        /// </summary>
        public JsonData StrToFloat(object FloatString)
        {
            if (!CheckNull( FloatString))
            {
                float val;
                if (float.TryParse(FloatString.ToString(), out val))
                {
                    return val;
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts "true" and "false" in any case, and treats a nonzero number as
        /// true. Other text such as "1" is logged and gives false.
        /// </summary>
        protected JsonData ConvertBoole(object _value)
        {
            bool value = false;
            if (CheckNull(_value))
            {
                return value;
            }

            try
            {
                value = Convert.ToBoolean(_value);

            }
            catch (Exception e)
            {
                MyConsloe.Error("_value: " + _value + " Error: " + e.Message);
            }
            
            return value;
        }

        #region 返回 单纯List 类型数值

        /// <summary>
        /// "a|b|c" becomes ["a","b","c"]. A cell with no separator becomes a one-element array.
        /// </summary>
        protected JsonData ConvertStringList(object _value)
        {
            if(_value.GetType().ToString()== "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<string>()));

            var formatStr = _value.ToString();
            string[] strArr = FormatStr(formatStr);
            return JsonMapper.ToObject(JsonMapper.ToJson(new List<string>(strArr)));
        }

        protected JsonData ConvertDoubleList(object _value)
        {
            if (_value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<double>()));

            var formatStr = _value.ToString();
            string[] strArr = FormatStr(formatStr);
            // Each piece goes through ConvertDouble, so a bad piece becomes 0 and is logged
            // instead of stopping the array.
            return JsonMapper.ToObject(JsonMapper.ToJson(Array.ConvertAll(strArr, s => (double)ConvertDouble(s))));
        }

        protected JsonData ConvertIntList(object _value)
        {
            if (_value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<int>()));

            var formatStr = _value.ToString();
            // Blank text gives an empty array. A piece that is not an integer makes
            // Convert.ToInt32 throw out of this method.
            if (string.IsNullOrWhiteSpace(formatStr))
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<int>()));
            string[] strArr = FormatStr(formatStr);
            return JsonMapper.ToObject(JsonMapper.ToJson(Array.ConvertAll(strArr, s => Convert.ToInt32(s))));
        }

        /// <summary>
        /// Entries are separated by '|', and each entry is "id&lt;sep&gt;count". "101-5|102:3"
        /// becomes [{"propId":101,"num":5},{"propId":102,"num":3}].
        /// </summary>
        protected JsonData ConvertObjList(object _value)
        {
            if (_value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<JsonData>()));

            var formatStr = _value.ToString();
            var propList= formatStr.Split('|');

            JsonData jsd = new JsonData();
            for (int i = 0; i < propList.Length; i++) {
                JsonData p = new JsonData();
                // The separator is chosen per entry, checking '-', then '+', then ':', and falling
                // back to a space.
                char c = '-';
                if (propList[i].Contains('-'))
                    c = '-';
                else if (propList[i].Contains('+'))
                    c = '+';
                else if (propList[i].Contains(':'))
                    c = ':';
                else
                    c = ' ';

                var pp = propList[i].Split(c);
                // An entry with no separator yields only propId. int.Parse throws on non-numeric
                // text.
                if(pp.Length!=0)p["propId"] = int.Parse(pp[0]);
                if (pp.Length > 1) p["num"] = int.Parse(pp[1]);
                jsd.Add(p);
            }
            return JsonMapper.ToObject(JsonMapper.ToJson(jsd));
        }

        /// <summary>
        /// The type is the text before the first ':', so "float:1.5" gives type "float" and value
        /// "1.5". Text with no ':' leaves the whole string as the type, and ConverType then logs
        /// that type as unknown.
        /// </summary>
        public void ConverAny(ref string type,ref object value)
        {
            string str = value.ToString();
            type = str.Split(':')[0];
            value = str.Replace(type + ":", "");
            return;
        }
        #endregion

        #region 返回 List套List数 类型数值

        /// <summary>
        /// 格式化多个string 列表套列表 (物品的格式化)
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        protected JsonData ConvertStringListAry(object _value)
        {
            // "[a|b][c|d]" becomes [["a","b"],["c","d"]]. Empty text or DBNull gives [].
            var str = _value.ToString();
            if (string.IsNullOrEmpty(str)|| _value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<List<string>>()));
            List<List<string>> list = FormatStrAry(str);
            var jsonStr = JsonMapper.ToJson(list);
            return JsonMapper.ToObject(jsonStr);
        }

        protected JsonData ConvertDoubleListAry(object _value)
        {
            var str = _value.ToString();
            if (string.IsNullOrEmpty(str) || _value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<List<double>>()));
            List<List<string>> list = FormatStrAry(str);
            List<List<double>> retList= list.ConvertAll(x =>
            {
                return x.ConvertAll(y =>
                {
                    return Convert.ToDouble(y);
                });
            });
            var jsonStr = JsonMapper.ToJson(retList);
            return JsonMapper.ToObject(jsonStr);
        }

        /// <summary>
        /// Elements go through StrToFloat, so unparsable elements become 0 instead of throwing.
        /// DBNull gives an empty array.
        /// </summary>
        public JsonData ConvertFloatListAry(object _value)
        {
            if (_value.GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<List<int>>()));
            var str = _value.ToString();
            List<List<string>> list = FormatStrAry(str);
            List<List<float>> retList = list.ConvertAll(x =>
            {
                return x.ConvertAll(y => {
                    return (float)StrToFloat(y);
                    
                });
            });
            var jsonStr = JsonMapper.ToJson(retList);
            return JsonMapper.ToObject<JsonData>(jsonStr);
        }

        /// <summary>
        /// Works like ConvertDoubleListAry, with Convert.ToInt32 applied to each element.
        /// </summary>
        public JsonData ConvertIntListAry(object _value)
        {
            var str = _value.ToString();
            if (string.IsNullOrEmpty(str)|| _value.GetType().ToString() == "System.DBNull")
            {
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<List<int>>()));
            }
            else
            {
                List<List<string>> list = FormatStrAry(str);
                List<List<int>> retList = list.ConvertAll(x =>
                {
                    return x.ConvertAll(y => {
                        return Convert.ToInt32(y);
                    });
                });
                var jsonStr = JsonMapper.ToJson(retList);
                return JsonMapper.ToObject<JsonData>(jsonStr);
            }
        }

        /// <summary>
        /// Brackets become spaces and ':' becomes '|'. "[1:2][3:4]" turns into " 1|2  3|4 ", which
        /// splits on spaces into rows "1|2" and "3|4", giving [["1","2"],["3","4"]]. Rows separated
        /// only by spaces work without brackets, and blank pieces are skipped.
        /// </summary>
        public List<List<string>> FormatStrAry(string str)
        {
            List<List<string>> ArrList = new List<List<string>>();
            if (string.IsNullOrWhiteSpace(str))
                return ArrList;
            str = str.Replace("[", " ").Replace("]", " ").Replace(":", "|");
            string[] arr = str.Split(' ');
            for (int i = 0; i < arr.Length; i++)
            {
                string item = arr[i].Trim();
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }
                List<string> subList =new List<string>(FormatStr(item));
                ArrList.Add(subList);
            }
            return ArrList;
        }

        /// <summary>
        /// If the text is one character long or contains neither separator, c stays '\0', and Split
        /// returns the whole string as one element. For example, "5" gives ["5"] and "" gives [""].
        /// </summary>
        public string[] FormatStr(string str)
        {
            char c = new char();
            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                char[] ToCharArray = str.ToCharArray();
                List<char> strList = new List<char>();
                for (int i = 0; i < ToCharArray.Length; i++) {
                    strList.Add(ToCharArray[i]);
                }

                for (int i = 0; i < formatList.Count; i++) {
                    // Find returns default(char) when nothing matches, which is how the next test
                    // detects that the separator is absent.
                    var a = strList.Find((char x) => x.Equals(formatList[i]));
                    if (a != default(char)) {
                        c = formatList[i];
                        break;
                    }
                }
            }
            return str.Split(c);
        }

        private string ToString(object str)
        {
            var _str = str.ToString();
            _str = _str.Replace("\"", "\\\"");
            return _str;
        }
        #endregion

        /// <summary>
        /// Unlike the scalar overload, an unknown key returns null without logging.
        /// </summary>
        public JsonData ConverType(string key, List<object> valueList)
        {
            if (ListTypeConvertorManage.ContainsKey(key))
            {
                return ListTypeConvertorManage[key](valueList);
            }
            return null;
        }


        #region 2维数组    
        /// <summary>
        /// Only the first cell decides emptiness. If it is DBNull the whole result is [], while a
        /// later DBNull cell becomes "".
        /// </summary>
        private JsonData ConvertListString(List<object> arg)
        {
            if (arg == null || arg.Count == 0)
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<string>()));
            if (arg[0].GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<string>()));
            else
                return JsonMapper.ToObject(JsonMapper.ToJson(Array.ConvertAll(arg.ToArray(), s => s != System.DBNull.Value ? s.ToString() : string.Empty)));
        }

        /// <summary>
        /// Same rule with 0 for later DBNull cells. Convert.ToInt32 throws on text that is not an
        /// integer.
        /// </summary>
        JsonData ConvertListInt(List<object> arg)
        {
            if (arg == null || arg.Count == 0)
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<int>()));
            if (arg[0].GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<int>()));
            else
                return JsonMapper.ToObject(JsonMapper.ToJson(Array.ConvertAll(arg.ToArray(), s => s != System.DBNull.Value ? Convert.ToInt32(s) : 0)));
        }

        /// <summary>
        /// Same rule with 0.0 for later DBNull cells. Other cells go through ConvertDouble, so bad
        /// text is logged and becomes 0.
        /// </summary>
        JsonData ConvertListDouble(List<object> arg)
        {
            if (arg == null || arg.Count == 0)
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<double>()));
            if (arg[0].GetType().ToString() == "System.DBNull")
                return JsonMapper.ToObject(JsonMapper.ToJson(new List<double>()));
            else
                return JsonMapper.ToObject(JsonMapper.ToJson(Array.ConvertAll(arg.ToArray(), s => s !=System.DBNull.Value ? (double)ConvertDouble(s) : 0.0)));
        }
        #endregion
    }
}
