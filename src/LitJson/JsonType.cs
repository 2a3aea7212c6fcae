#region Header

/**
 * JsonType.cs
 *   Enumeration of the different JSON data types.
 **/

#endregion


namespace LitJson
{

    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean,
        /// <summary>
        /// Float is last, keeping earlier members' implicit numeric values unchanged.
        /// </summary>
        Float
    }

}
