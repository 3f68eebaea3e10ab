/*
 * Small string helpers for code generation: changing the case of a word's first letter, and
 * mapping .NET type names to their C# keyword spelling.
 */
using System;

namespace CytaVia
{
    public static class CommonHelper
    {
        /// <summary>
        /// Splits off the first character, changes its case and rejoins it with the rest, so
        /// "UserName" becomes "userName". An empty string makes Substring(0, 1) throw, here and in
        /// UpperFirstLetter.
        /// </summary>
        public static string LowerFirstLetter(string word)
        {
            return String.Format("{0}{1}", word.Substring(0, 1).ToLower(), word.Substring(1));
        }

        public static string UpperFirstLetter(string word)
        {
            return String.Format("{0}{1}", word.Substring(0, 1).ToUpper(), word.Substring(1));
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Int32" gives "int", but "int32" or "Guid" come
        /// back unchanged through the default branch.
        /// </summary>
        public static String ConvertToCSharpTypeString(string type)
        {
            switch (type)
            {
                case "String":
                    return "string";
                case "Int16":
                    return "short";
                case "Int32":
                    return "int";
                case "Int64":
                    return "long";
                case "Decimal":
                    return "decimal";
                case "Double":
                    return "double";
                case "DateTime":
                    return "DateTime";
                case "Boolean":
                    return "bool";
                case "Byte":
                    return "byte";
                default:
                    return type;
            }

        }
    }
}
