using System;
using System.Collections.Generic;

namespace CytaVia.Algorithms
{
    /// <summary>
    /// Compares two objects by evaluating a series of IComparable interfaces.
    /// Initial comparison will be sorted from left to right in set order.
    /// If the comparison is equal for the evaluated interface, a continuation of evaluation helps
    /// provide a consecutive sort based on attributes from left to right.
    /// examples:
    ///		this.Compare
    ///			.Add(n=>n.Attribute1)
    ///			.Add(n=>n.Attribute2)
    ///			.Add(n=>n.attribute3);
    /// returns a int value. Coding mechanism similar to LINQ aggregating.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CompareCode<T>
    {
        /// <summary>
        /// Comparisons run in the order they were added, and the first nonzero result decides, so
        /// each later selector only breaks ties left by the earlier ones.
        /// </summary>
        List<Func<T, T, int>> mCompareResultList = new List<Func<T, T, int>>();

        public CompareCode()
        {

        }

        /// <summary>
        /// Copies the list of comparisons, so adding to the new instance leaves the source's order
        /// and count unchanged.
        /// </summary>
        public CompareCode(CompareCode<T> compareCode)
        {
            mCompareResultList.AddRange(compareCode.mCompareResultList);
        }

        /// <summary>
        /// Returns this so calls can be chained; the selector runs on both values each time Compare
        /// reaches it.
        /// </summary>
        public CompareCode<T> Add<T1>(Converter<T, T1> selector) where T1 : IComparable
        {
            this.mCompareResultList.Add
                (
                    (n1, n2) => Comparer<T1>.Default.Compare(selector(n1), selector(n2))
                );

            return this;
        }

        /// <summary>
        /// Returns 0 when no selector was added or when every selector finds the two values equal.
        /// </summary>
        public int Compare(T value1, T value2)
        {
            int result;
            foreach (Func<T, T, int> compare in mCompareResultList)
            {
                result = compare(value1, value2);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
