/*
 * Orders two items by the value a property descriptor reads from each, so a list can be sorted by
 * a chosen property in either direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CytaVia.Controls
{
    internal class SortCompare<T> : System.Collections.Generic.IComparer<T>
    {
        private PropertyDescriptor mPropertyDesc = null;
        private ListSortDirection mSortDirection = ListSortDirection.Ascending;
        
        public SortCompare(PropertyDescriptor propDesc, ListSortDirection direction)
        {
            mPropertyDesc = propDesc;
            mSortDirection = direction;
        }
        
        public int Compare(T x, T y)
        {
            object xValue = mPropertyDesc.GetValue(x);
            object yValue = mPropertyDesc.GetValue(y);
            return CompareValues(xValue, yValue, mSortDirection);
        }
        
        private int CompareValues(object xValue, object yValue, ListSortDirection direction)
        {
            int retValue = 0;

            // Nulls come first in ascending order: null against 5 gives -1, 5 against null gives
            // 1, and two nulls are equal.
            if (xValue == null && yValue == null)
                return retValue;
            if (xValue == null)
                retValue = -1;
            else if (yValue == null)
                retValue = 1;
            else if (xValue is IComparable)
            {
                retValue = ((IComparable)xValue).CompareTo(yValue);
            }
            else if (yValue is IComparable)
            {
                // Here the comparison is made from y's side, so its sign is turned to match the
                // other branches.
                retValue = -((IComparable)yValue).CompareTo(xValue);
            }
            else if (!xValue.Equals(yValue))
            {
                // Values that neither side can compare and that are not equal are ordered by their
                // string text; equal ones keep 0.
                retValue = xValue.ToString().CompareTo(yValue.ToString());
            }
            // Direction is applied last by flipping the sign, so in descending order nulls move to
            // the end.
            if (direction == ListSortDirection.Descending)
                retValue = -1 * retValue;
            return retValue;
        }
    }
}
