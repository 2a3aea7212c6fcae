#region Header

/**
 * JsonMapper.cs
 *   Turns values and objects into JSON text, and JSON text back into JsonData or a given type.
 **/

#endregion


using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace LitJson
{
    /// <summary>
    /// Reading is done in two passes: text becomes a JsonData tree, and ToObject&lt;T&gt; then maps
    /// that tree onto the requested type.
    /// </summary>
    public class JsonMapper
    {
        // Scalars are written by these; lists go element by element, and other objects by the
        // members kept in their ObjectMetadata.
        private static readonly Dictionary<Type, ExporterFunc> _baseExporters = new Dictionary<Type, ExporterFunc>
        {
            { typeof(string), (obj, writer) => writer.Write((string)obj) },
            { typeof(bool), (obj, writer) => writer.Write((bool)obj) },
            { typeof(int), (obj, writer) => writer.Write((int)obj) },
            { typeof(long), (obj, writer) => writer.Write((long)obj) },
            { typeof(float), (obj, writer) => writer.Write((float)obj) },
            { typeof(double), (obj, writer) => writer.Write((double)obj) },
        };

        /// <summary>
        /// Filled by GetObjectMetadata, one entry per type, and shared by WriteValue and
        /// ReadObject.
        /// </summary>
        private static readonly Dictionary<Type, ObjectMetadata> _objectMetadata = new Dictionary<Type, ObjectMetadata>();

        public static string ToJson(object obj)
        {
            var writer = new JsonWriter();
            WriteValue(obj, writer);
            return writer.ToString();
        }

        /// <summary>
        /// JSON text that is just null gives null rather than an untyped JsonData.
        /// </summary>
        public static JsonData ToObject(string json)
        {
            return (JsonData)ReadWrapper(() => new JsonData(), json);
        }

        /// <summary>
        /// T is a JsonData, a List of a supported type, a class filled by its public fields and
        /// properties named like the keys (other keys are skipped), or a scalar.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            // The whole text is parsed into JsonData first, so malformed text throws
            // FormatException even where the keys it holds would be skipped.
            return (T)ReadObject(typeof(T), ToObject(json));
        }

        // Parses the text into wrappers that the factory creates. JSON null comes back as null;
        // malformed text throws FormatException.
        private static IJsonWrapper ReadWrapper(WrapperFactory factory, string json)
        {
            var lexer = new Lexer(new StringReader(json));
            // The first NextToken places the lexer on the value's first token; ReadValue leaves it
            // on the last, and the next token must be End, so "1 2" throws and an empty text
            // throws as an unexpected End.
            lexer.NextToken();
            IJsonWrapper value = ReadValue(factory, lexer);
            lexer.NextToken();
            Expect(lexer, (int)ParserToken.End);
            return value;
        }

        internal static void WriteValue(object obj, JsonWriter writer)
        {
            // A null becomes JSON null through the string overload of Write.
            if (obj == null)
            {
                writer.Write((string)null);
                return;
            }

            if (obj is IJsonWrapper wrapper)
            {
                wrapper.ToJson(writer);
                return;
            }

            // The lookup uses the exact runtime type, so a short or decimal is not found here and,
            // not being a list, falls through to the member-by-member object form.
            if (_baseExporters.TryGetValue(obj.GetType(), out ExporterFunc exporter))
            {
                exporter(obj, writer);
                return;
            }

            if (obj is IList list)
            {
                writer.WriteArrayStart();
                foreach (object item in list)
                    WriteValue(item, writer);
                writer.WriteEnd();
                return;
            }

            // Any remaining type is written as an object of the public instance fields and
            // readable properties gathered by GetObjectMetadata, keyed by member name.
            writer.WriteObjectStart();
            foreach (var pair in GetObjectMetadata(obj.GetType()).Properties)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(pair.Value.IsField ? ((FieldInfo)pair.Value.Info).GetValue(obj) : ((PropertyInfo)pair.Value.Info).GetValue(obj), writer);
            }
            writer.WriteEnd();
        }

        // The lexer stands on the value's first token, and is left on its last.
        private static IJsonWrapper ReadValue(WrapperFactory factory, Lexer lexer)
        {
            // JSON null returns null without calling the factory, so containers store a null item
            // or member.
            if (lexer.Token == (int)ParserToken.Null)
                return null;

            IJsonWrapper instance = factory();
            switch (lexer.Token)
            {
                case '[':
                    instance.SetJsonType(JsonType.Array);
                    lexer.NextToken();
                    while (lexer.Token != ']')
                    {
                        // A comma is demanded only once an item has been added: "[1 2]" fails here
                        // on the number, "[,1]" fails in ReadValue on the comma, and "[1,]" fails
                        // when ']' reaches ReadValue.
                        if (instance.Count > 0)
                            Skip(lexer, ',');
                        instance.Add(ReadValue(factory, lexer));
                        lexer.NextToken();
                    }
                    break;
                case '{':
                    instance.SetJsonType(JsonType.Object);
                    lexer.NextToken();
                    while (lexer.Token != '}')
                    {
                        if (instance.Count > 0)
                            Skip(lexer, ',');
                        // Member names must be string tokens, so {a:1} throws here.
                        Expect(lexer, (int)ParserToken.CharSeq);
                        string name = lexer.StringValue;
                        lexer.NextToken();
                        Skip(lexer, ':');
                        // A repeated key assigns through the indexer, so the later value replaces
                        // the earlier one.
                        instance[name] = ReadValue(factory, lexer);
                        lexer.NextToken();
                    }
                    break;
                case (int)ParserToken.CharSeq:
                    instance.SetString(lexer.StringValue);
                    break;
                case (int)ParserToken.True:
                case (int)ParserToken.False:
                    instance.SetBoolean(lexer.Token == (int)ParserToken.True);
                    break;
                case (int)ParserToken.Number:
                    string number = lexer.StringValue;
                    // "1e2" holds an 'e' and becomes the Double 100; "12" fits int and becomes
                    // Int; "3000000000" is too large for int and becomes Long; a loose text such
                    // as "1-2" fails both and long.Parse throws FormatException.
                    if (number.IndexOfAny(new[] { '.', 'e', 'E' }) != -1)
                        instance.SetDouble(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture));
                    else if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int intValue))
                        instance.SetInt(intValue);
                    else
                        instance.SetLong(long.Parse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture));
                    break;
                default:
                    // Reached by a token that cannot begin a value, such as ']', ',', ':', '}' or
                    // End.
                    throw new FormatException("Unexpected token " + Describe(lexer.Token) + " in JSON text");
            }
            return instance;
        }

        private static void Expect(Lexer lexer, int token)
        {
            if (lexer.Token != token)
                throw new FormatException("Expected " + Describe(token) + " but found " + Describe(lexer.Token) + " in JSON text");
        }

        private static void Skip(Lexer lexer, int token)
        {
            Expect(lexer, token);
            lexer.NextToken();
        }

        private static string Describe(int token)
        {
            // Token codes below ParserToken.None are characters and are shown quoted, as in ',';
            // others show the enum name.
            return token < (int)ParserToken.None ? "'" + (char)token + "'" : ((ParserToken)token).ToString();
        }

        private static object ReadObject(Type type, JsonData data)
        {
            // Covers JsonData and every type it can be assigned to, object included, so those get
            // the parsed tree back unchanged.
            if (type.IsAssignableFrom(typeof(JsonData)))
                return data;

            if (data == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            if (data.IsArray)
            {
                // The target is created through its parameterless constructor and must implement
                // IList; each element is converted by recursion to the element type.
                var list = (IList)Activator.CreateInstance(type);
                Type elementType = GetObjectMetadata(type).ElementType;
                for (int i = 0; i < data.Count; i++)
                    list.Add(ReadObject(elementType, data[i]));
                return list;
            }

            if (data.IsObject)
            {
                object instance = Activator.CreateInstance(type);
                IDictionary<string, PropertyMetadata> properties = GetObjectMetadata(type).Properties;
                // Keys are matched to member names case-sensitively; unknown keys and properties
                // without a public setter are passed over.
                foreach (string key in data.Keys)
                {
                    if (!properties.TryGetValue(key, out PropertyMetadata property))
                        continue;

                    if (property.IsField)
                        ((FieldInfo)property.Info).SetValue(instance, ReadObject(property.Type, data[key]));
                    else if (((PropertyInfo)property.Info).GetSetMethod() != null)
                        ((PropertyInfo)property.Info).SetValue(instance, ReadObject(property.Type, data[key]));
                }
                return instance;
            }

            // Scalars are converted by Convert.ChangeType: a stored Int 5 becomes 5L for long, a
            // Double 2.7 becomes 3 for int, and a String "12" becomes 12 for int.
            return Convert.ChangeType(data.Value, type, CultureInfo.InvariantCulture);
        }

        private static ObjectMetadata GetObjectMetadata(Type type)
        {
            if (_objectMetadata.TryGetValue(type, out ObjectMetadata metadata))
                return metadata;

            // Lists keep no member table; only their element type is recorded.
            if (typeof(IList).IsAssignableFrom(type))
            {
                // A list that is not generic sets no element type, so ElementType gives JsonData.
                if (type.IsGenericType)
                    metadata.ElementType = type.GetGenericArguments()[0];
            }
            else
            {
                metadata.Properties = new Dictionary<string, PropertyMetadata>();
                // Public instance fields go in first, then properties that have a public getter
                // and no index parameters; a property without a setter is still written and is
                // skipped only when reading.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    metadata.Properties[field.Name] = new PropertyMetadata { Info = field, IsField = true, Type = field.FieldType };
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
                        metadata.Properties[property.Name] = new PropertyMetadata { Info = property, Type = property.PropertyType };
                }
            }

            // Both list and object entries are cached, so each type is reflected over once.
            _objectMetadata[type] = metadata;
            return metadata;
        }
    }
}
