#region Header

/**
 * IJsonWrapper.cs
 *   Interface that represents a type capable of handling all kinds of JSON
 *   data.
 **/

#endregion


using System.Collections;
using System.Collections.Specialized;

namespace LitJson
{
    /// <summary>
    /// Lets one value serve as either a JSON array, through IList, or an ordered JSON object,
    /// through IOrderedDictionary. The Is flags and GetJsonType report which JSON kind it currently
    /// holds.
    /// </summary>
    public interface IJsonWrapper : IList, ICollection, IEnumerable,
                                    IOrderedDictionary, IDictionary
    {

        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsDouble { get; }
        bool IsInt { get; }
        bool IsLong { get; }
        bool IsObject { get; }
        bool IsString { get; }
        bool IsFloat { get; }

        bool GetBoolean();
        double GetDouble();
        int GetInt();
        JsonType GetJsonType();
        long GetLong();
        string GetString();
        float GetFloat();

        /// <summary>
        /// Each Set method pairs with a Get method for the same scalar kind, and SetJsonType sets
        /// the kind directly.
        /// </summary>
        void SetFloat(float val);
        void SetBoolean(bool val);
        void SetDouble(double val);
        void SetInt(int val);
        void SetJsonType(JsonType type);
        void SetLong(long val);
        void SetString(string val);

        /// <summary>
        /// The overload writes into a caller-supplied JsonWriter instead of returning a string.
        /// </summary>
        string ToJson();
        void ToJson(JsonWriter writer);
    }
}
