#region Header

/**
 * WrapperFactory.cs
 *   Delegate for creating IJsonWrapper instances.
 **/

#endregion


namespace LitJson
{
    /// <summary>
    /// Supplies IJsonWrapper instances, letting callers choose which concrete wrapper type gets
    /// created.
    /// </summary>
    public delegate IJsonWrapper WrapperFactory();
}
