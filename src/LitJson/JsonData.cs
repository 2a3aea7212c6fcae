#region Header

/**
 * JsonData.cs
 *   One JSON value: an object, an array, a string, a number, a boolean or nothing yet.
 **/

#endregion


using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

namespace LitJson
{
    /// <summary>
    /// A fresh JsonData becomes an object on its first string key and an array on its first Add.
    /// Object keys keep their insertion order.
    /// </summary>
    public class JsonData : IJsonWrapper
    {
        /// <summary>
        /// Tells which store is live: _value for scalars, _list for Array, _object for Object; Set
        /// and SetJsonType keep the other stores null.
        /// </summary>
        private JsonType _type;
        // The bool, int, long, float, double or string of a scalar.
        private object _value;
        /// <summary>
        /// Non-null only while the type is Array; SetJsonType(JsonType.Array) allocates a new list
        /// each time, dropping any earlier items.
        /// </summary>
        private List<JsonData> _list;
        private OrderedDictionary<string, JsonData> _object;

        /// <summary>
        /// Leaves the type at its default, so the first string-key access, Keys, or Add picks
        /// object or array through EnsureObject or EnsureList.
        /// </summary>
        public JsonData()
        {
        }

        /// <summary>
        /// Takes a bool, int, long, float, double or string; anything else throws
        /// ArgumentException.
        /// </summary>
        public JsonData(object obj)
        {
            // The type is tested exactly, so a boxed short, a decimal or null matches no branch
            // and throws; null gives the message "Unable to wrap  with JsonData".
            _type = obj is bool ? JsonType.Boolean : obj is int ? JsonType.Int : obj is long ? JsonType.Long
                : obj is float ? JsonType.Float : obj is double ? JsonType.Double : obj is string ? JsonType.String
                : throw new ArgumentException("Unable to wrap " + obj + " with JsonData");
            _value = obj;
        }

        public bool IsArray => _type == JsonType.Array;
        public bool IsBoolean => _type == JsonType.Boolean;
        public bool IsDouble => _type == JsonType.Double;
        public bool IsInt => _type == JsonType.Int;
        public bool IsLong => _type == JsonType.Long;
        public bool IsObject => _type == JsonType.Object;
        public bool IsString => _type == JsonType.String;
        public bool IsFloat => _type == JsonType.Float;

        internal object Value => _value;

        /// <summary>
        /// Reads the list first, then the object, then 0 for scalars and untyped values; unlike
        /// Keys or Add, it never changes the type, which lets ReadValue ask it before the first
        /// item.
        /// </summary>
        public int Count => _list?.Count ?? _object?.Count ?? 0;

        /// <summary>
        /// On a fresh value this turns it into an empty object; on an array or scalar it throws
        /// InvalidOperationException.
        /// </summary>
        public ICollection<string> Keys => EnsureObject().Keys;

        public JsonData this[string key]
        {
            get { return EnsureObject()[key]; }
            // Assigning any key, even with a null value, turns a fresh value into an object.
            set { EnsureObject()[key] = value; }
        }

        /// <summary>
        /// Read-only; on a fresh value it creates an empty array first, so any index then falls
        /// outside the list.
        /// </summary>
        public JsonData this[int index] => EnsureList()[index];

        public void Add(JsonData item)
        {
            // On an object or a scalar, EnsureList finds _list null and throws
            // InvalidOperationException.
            EnsureList().Add(item);
        }

        public bool GetBoolean() => _type == JsonType.Boolean ? (bool)_value : throw NotA("a boolean");
        public string GetString() => _type == JsonType.String ? (string)_value : throw NotA("a string");
        /// <summary>
        /// A Long is narrowed in an unchecked context, so 4294967297L gives 1; Float and Double are
        /// refused rather than truncated.
        /// </summary>
        public int GetInt() => _type == JsonType.Int ? (int)_value : _type == JsonType.Long ? (int)(long)_value : throw NotA("an int");
        public long GetLong() => _type == JsonType.Int ? (int)_value : _type == JsonType.Long ? (long)_value : throw NotA("a long");
        /// <summary>
        /// Converts any of the four numeric kinds, so a stored 1.1f widens to 1.100000023841858
        /// rather than 1.1.
        /// </summary>
        public double GetDouble() => IsNumber() ? Convert.ToDouble(_value, CultureInfo.InvariantCulture) : throw NotA("a number");
        public float GetFloat() => IsNumber() ? Convert.ToSingle(_value, CultureInfo.InvariantCulture) : throw NotA("a number");
        public JsonType GetJsonType() => _type;

        /// <summary>
        /// Every setter goes through Set, so calling one on an array or object drops its items.
        /// </summary>
        public void SetBoolean(bool val) => Set(JsonType.Boolean, val);
        public void SetDouble(double val) => Set(JsonType.Double, val);
        public void SetFloat(float val) => Set(JsonType.Float, val);
        public void SetInt(int val) => Set(JsonType.Int, val);
        public void SetLong(long val) => Set(JsonType.Long, val);
        public void SetString(string val) => Set(JsonType.String, val);

        public void SetJsonType(JsonType type)
        {
            // Scalar kinds get a zero-like value and Array, Object and None get null; Set runs
            // first because it nulls both stores, and the matching store is created only
            // afterwards.
            Set(type, type switch
            {
                JsonType.Int => 0, JsonType.Long => 0L, JsonType.Float => 0f, JsonType.Double => 0.0,
                JsonType.Boolean => false, JsonType.String => string.Empty, _ => null
            });
            if (type == JsonType.Array)
                _list = new List<JsonData>();
            else if (type == JsonType.Object)
                _object = new OrderedDictionary<string, JsonData>();
        }

        public string ToJson()
        {
            var writer = new JsonWriter();
            ToJson(writer);
            return writer.ToString();
        }

        public void ToJson(JsonWriter writer)
        {
            // Element JsonData values come back through JsonMapper.WriteValue as IJsonWrapper and
            // so reach this method again, one level down.
            if (_type == JsonType.Array)
            {
                // The mapper writes a list element by element.
                JsonMapper.WriteValue(_list, writer);
            }
            else if (_type == JsonType.Object)
            {
                writer.WriteObjectStart();
                // Keys come out in their stored order; a null member value is written as null by
                // WriteValue.
                foreach (var pair in _object)
                {
                    writer.WritePropertyName(pair.Key);
                    JsonMapper.WriteValue(pair.Value, writer);
                }
                writer.WriteEnd();
            }
            else
            {
                // A scalar, or null for a JsonData that holds nothing yet.
                JsonMapper.WriteValue(_value, writer);
            }
        }

        /// <summary>
        /// A string's own text; the JSON text of anything else.
        /// </summary>
        public override string ToString()
        {
            // For a string holding a"b this returns a"b, while ToJson gives the quoted and escaped
            // "a\"b".
            return _type == JsonType.String ? (string)_value : ToJson();
        }

        public static implicit operator JsonData(bool data) => new JsonData(data);
        public static implicit operator JsonData(int data) => new JsonData(data);
        public static implicit operator JsonData(long data) => new JsonData(data);
        public static implicit operator JsonData(float data) => new JsonData(data);
        public static implicit operator JsonData(double data) => new JsonData(data);
        /// <summary>
        /// Goes through the object constructor, so a null string reaches no branch there and throws
        /// ArgumentException.
        /// </summary>
        public static implicit operator JsonData(string data) => new JsonData(data);

        /// <summary>
        /// Each cast needs the exact stored kind as its getter checks it; a Double cast to int
        /// throws InvalidCastException instead of rounding.
        /// </summary>
        public static explicit operator bool(JsonData data) => data.GetBoolean();
        public static explicit operator int(JsonData data) => data.GetInt();
        public static explicit operator long(JsonData data) => data.GetLong();
        public static explicit operator float(JsonData data) => data.GetFloat();
        public static explicit operator double(JsonData data) => data.GetDouble();
        public static explicit operator string(JsonData data) => data.GetString();

        private bool IsNumber()
        {
            return _type == JsonType.Int || _type == JsonType.Long || _type == JsonType.Float || _type == JsonType.Double;
        }

        private InvalidCastException NotA(string kind)
        {
            return new InvalidCastException("JsonData of type " + _type + " is not " + kind);
        }

        /// <summary>
        /// Clearing both stores is what keeps only one representation live after any change of
        /// type.
        /// </summary>
        private void Set(JsonType type, object value)
        {
            _type = type;
            _value = value;
            _list = null;
            _object = null;
        }

        /// <summary>
        /// Only an untyped value is converted; an Object or scalar keeps a null _list, so the throw
        /// reports the current type.
        /// </summary>
        private List<JsonData> EnsureList()
        {
            if (_type == JsonType.None)
                SetJsonType(JsonType.Array);
            return _list ?? throw new InvalidOperationException("JsonData of type " + _type + " is not an array");
        }

        private OrderedDictionary<string, JsonData> EnsureObject()
        {
            if (_type == JsonType.None)
                SetJsonType(JsonType.Object);
            return _object ?? throw new InvalidOperationException("JsonData of type " + _type + " is not an object");
        }

        /// <summary>
        /// Lets the untyped interface setters accept raw scalars: null and JsonData pass through,
        /// and bool, int, long, float, double and string are wrapped, while anything else throws
        /// ArgumentException from the constructor.
        /// </summary>
        private static JsonData ToJsonData(object obj)
        {
            return obj == null || obj is JsonData ? (JsonData)obj : new JsonData(obj);
        }

        #region IList, IDictionary and IOrderedDictionary, which IJsonWrapper requires

        object IList.this[int index]
        {
            get { return EnsureList()[index]; }
            set { EnsureList()[index] = ToJsonData(value); }
        }

        object IOrderedDictionary.this[int index]
        {
            // Reads and writes by position in insertion order, not by key.
            get { return EnsureObject().GetAt(index).Value; }
            set { EnsureObject().SetAt(index, ToJsonData(value)); }
        }

        object IDictionary.this[object key]
        {
            // A key that is not a string throws InvalidCastException from the cast.
            get { return this[(string)key]; }
            set { this[(string)key] = ToJsonData(value); }
        }

        ICollection IDictionary.Keys => EnsureObject().Keys;
        ICollection IDictionary.Values => EnsureObject().Values;
        bool IList.IsFixedSize => false;
        bool IDictionary.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        bool IDictionary.IsReadOnly => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;

        int IList.Add(object value)
        {
            Add(ToJsonData(value));
            // Add has made sure _list exists, so the returned index is that of the item just
            // appended.
            return _list.Count - 1;
        }

        void IDictionary.Add(object key, object value) => EnsureObject().Add((string)key, ToJsonData(value));
        void IList.Clear() => EnsureList().Clear();
        void IDictionary.Clear() => EnsureObject().Clear();
        /// <summary>
        /// A value that is not a JsonData is looked up as null, so it matches only a null element;
        /// IndexOf and Remove below behave the same.
        /// </summary>
        bool IList.Contains(object value) => EnsureList().Contains(value as JsonData);
        bool IDictionary.Contains(object key) => EnsureObject().ContainsKey((string)key);
        int IList.IndexOf(object value) => EnsureList().IndexOf(value as JsonData);
        void IList.Insert(int index, object value) => EnsureList().Insert(index, ToJsonData(value));
        void IOrderedDictionary.Insert(int index, object key, object value) => EnsureObject().Insert(index, (string)key, ToJsonData(value));
        void IList.Remove(object value) => EnsureList().Remove(value as JsonData);
        void IDictionary.Remove(object key) => EnsureObject().Remove((string)key);
        void IList.RemoveAt(int index) => EnsureList().RemoveAt(index);
        void IOrderedDictionary.RemoveAt(int index) => EnsureObject().RemoveAt(index);
        /// <summary>
        /// An object's store is used when present; otherwise EnsureList runs, so a fresh value
        /// becomes an array and a scalar throws.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_object ?? EnsureList()).CopyTo(array, index);
        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_object ?? EnsureList()).GetEnumerator();
        /// <summary>
        /// Both dictionary enumerators make a fresh value an object and throw on arrays and
        /// scalars.
        /// </summary>
        IDictionaryEnumerator IDictionary.GetEnumerator() => ((IDictionary)EnsureObject()).GetEnumerator();
        IDictionaryEnumerator IOrderedDictionary.GetEnumerator() => ((IDictionary)EnsureObject()).GetEnumerator();

        #endregion
    }
}
