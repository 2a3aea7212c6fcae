using System;


namespace LitJson
{
    /// <summary>
    /// Values start at 65536, above every char code (0 to 65535), so they are never mistaken for a
    /// character.
    /// </summary>
    internal enum ParserToken
    {
        // Lexer tokens
        None = 65536,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        // Parser tokens
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        // End token
        End,

        // The empty string
        Epsilon,
    }
}
