#region Header

/**
 * JsonToken.cs
 *   Internal representation of the tokens used by the lexer and the parser.
 **/
#endregion

namespace LitJson
{
    public enum JsonToken
    {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Double,
        String,

        Boolean,
        Null,

        /// <summary>
        /// Float is appended last, so the implicit values of earlier members stay unchanged.
        /// </summary>
        Float
    }
}
