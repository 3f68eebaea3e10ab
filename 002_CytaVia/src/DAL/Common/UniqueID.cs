using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Common
{
    /// <summary>
    /// Used as a helper class to build list of objects with unique key, since standard List<T>.Contains() method
    /// does not fit need, mostly because data calss from Linq2SQL is not equal comperable.
    /// </summary>
    /// <typeparam name="Key"></typeparam>
    /// <typeparam name="T"></typeparam>
    public static class UniqueID<T, Key>
    {
        /// <summary>
        /// Define delegate function for getting Unique ID(Key).
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public delegate Key GetKeyDelegate(T obj);
    }
}
