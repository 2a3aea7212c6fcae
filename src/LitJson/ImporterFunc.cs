#region Header

/**
 * ImporterFunc.cs
 *   Generic delegate for populating an object
 **/

#endregion




namespace LitJson
{
    internal delegate object ImporterFunc(object input);
    /// <summary>
    /// The generic form converts an input of type TJson into a TValue.
    /// </summary>
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
