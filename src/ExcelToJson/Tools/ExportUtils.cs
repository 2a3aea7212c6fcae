/*
 * Helpers for the array-column convention, in which a name such as "cost[0]" marks one element of
 * a list field, plus a mapping from a type name to the text of a conversion call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelToJson.Tools
{
    public class ExportUtils
    {

        /// <summary>
        /// Wraps the type in "List&lt;...&gt; " when the name contains "[", and leaves the name
        /// unchanged.
        /// </summary>
        public static void ParseType(ref string typeName, string varName)
        {

            int _bracIndex = varName.IndexOf('[');

            bool _isArr = _bracIndex != -1;

            if (_isArr)
            {
                typeName = "List<" + typeName + "> ";
            }
        }

        /// <summary>
        /// e.g. "int" with "cost[2]" becomes "List&lt;int&gt; " and "cost"; a name without "["
        /// leaves both values unchanged.
        /// </summary>
        public static void ParseTypeVar(ref string typeName, ref string varName)
        {

            int _bracIndex = varName.IndexOf('[');

            bool _isArr = _bracIndex != -1;

            if (_isArr)
            {
                varName = varName.Substring(0, _bracIndex);

                typeName = "List<" + typeName + "> ";
            }
        }


        /// <summary>
        /// Matching is by substring after lowercasing, and a later match overwrites an earlier one;
        /// e.g. "Int" gives StringUtils.ToInt32, and a type matching none of them gives an empty
        /// string.
        /// </summary>
        public static string GetTypeConvertString(string t)
        {
            string convert = "";
            t = t.ToLower();
            if (t.Contains("int")) convert = "StringUtils.ToInt32";
            if (t.Contains("long")) convert = "StringUtils.ToInt64";
            if (t.Contains("string")) convert = "Convert.ToString";
            if (t.Contains("float")) convert = "(float)StringUtils.ToDouble";

            return convert;
        }
    }
}
