/*
 * Joins sequences into lists. The generic class wraps one sequence. Each non-null Add replaces
 * that sequence with a new list holding the old items followed by the new ones, and returns a
 * fresh wrapper over that same list. The static extensions copy two sequences into a new list,
 * treating a null one as empty.
 */
using System.Collections.Generic;

namespace CytaVia.Algorithms
{
    public class ConcatenationList<T>
    {
        private IEnumerable<T> mList;

        public ConcatenationList()
        {
            mList = new List<T>();
        }

        public ConcatenationList(IEnumerable<T> list)
        {
            mList = list;
        }

        public ConcatenationList<T>  Add(IEnumerable<T> list)
        {
            // A null argument leaves the stored sequence untouched, but a new wrapper over it is
            // still returned.
            if (list == null)
                return new ConcatenationList<T>(mList);
            else
            {
                List<T> _result = new List<T>(mList);
                _result.AddRange(list);
                mList = _result;
                return new ConcatenationList<T>(mList);
            }
        }

        public IEnumerable<T> List
        {
            get
            {
                return mList;
            }
        }
    }

    public static class CancatenationList
    {
        public static List<T> Concat<T>(this IEnumerable<T> list, IEnumerable<T> target)
        {
            List<T> result = new List<T>();
            result.AddRange(list.SafeToArray());
            result.AddRange(target.SafeToArray());
            return result;
        }

        public static T[] SafeToArray<T>(this IEnumerable<T> list)
        {
            // Returning an empty array here lets Concat accept a null on either side.
            if (list == null)
                return new T[0];
            return new List<T>(list).ToArray();
        }
    }
}
