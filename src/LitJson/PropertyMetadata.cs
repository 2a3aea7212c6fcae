#region Header
/**
 * PropertyMetadata.cs
 *   Stores information about a JSON property.
 **/
#endregion

using System;
using System.Reflection;

namespace LitJson
{
    /// <summary>
    /// This is a struct, so assignment copies it. Changing a copy leaves the stored one unchanged.
    /// </summary>
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }
}
