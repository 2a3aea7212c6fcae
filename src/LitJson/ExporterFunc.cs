#region Header

/**
 * ExporterFunc.cs
 *   Delegate definition for method invokation when
 *   JSON-serializing an object.
 **/
#endregion
using System;


namespace LitJson
{
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    /// <summary>
    /// The generic form lets a custom exporter receive the typed object directly.
    /// </summary>
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
