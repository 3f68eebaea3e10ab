/*
 * Argument guards. CheckString throws on a null or empty string, and CheckNull throws
 * NullReferenceException on null. Calls to the Conditional variants are compiled only when DEBUG
 * is defined, so release builds skip those checks entirely, argument evaluation included.
 */
using System;
using System.Diagnostics;

namespace CytaVia
{
    public class ThrowException
    {
        public static void CheckString(string str)
        {
            if (string.IsNullOrEmpty(str))
                throw new Exception("string value is empty or null.");
        }

        [Conditional("DEBUG")]
        public static void ConditionalCheckString(string str)
        {
            CheckString(str);
        }

        public static void CheckNull(object obj)
        {
            if (obj == null)
                throw new NullReferenceException();
        }

        [Conditional("DEBUG")]
        public static void ConditionalCheckNull(object obj)
        {
            CheckNull(obj);
        }
    }
}
