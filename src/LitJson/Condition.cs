#region Header

/**
 * Condition.cs
 *   Simple enumeration to track the parser condition.
 **/
#endregion


namespace LitJson
{
    /// <summary>
    /// Parser states. Being internal, only this project's code can use them.
    /// </summary>
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
