/*
 * A BindingList that can be sorted by a property and later put back in the order it had before
 * sorting. ApplySortCore builds a SortCompare from the property and direction, snapshots the items
 * on the first sort, sorts the inner list in place and raises a Reset change. RemoveSortCore
 * refills the list from that snapshot. While sorted, the list reports through IBindingList that
 * adding and removing are not allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

namespace CytaVia.Controls
{
    public class SortedBindingList<T>:BindingList<T>, IBindingList
    {
        private bool mSorted = false;
        private ListSortDirection mSortDirection = ListSortDirection.Ascending;
        private PropertyDescriptor mSortProperty = null;
        /// <summary>
        /// Item order from before the first sort; it is kept across later sorts and emptied when
        /// the sort is removed.
        /// </summary>
        private List<T> mOriginalCollection = new List<T>();
       
        public SortedBindingList()
        {
        }
        
        public SortedBindingList(IList<T> list)
            :base(list)
        {
        }
        
        protected override bool SupportsSortingCore
        {
            get  { return true; }
        }
        
        protected override bool IsSortedCore
        {
            get { return mSorted; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return mSortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return mSortProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            mSortDirection = direction;
            mSortProperty = prop;
            ApplySortInternal(new SortCompare<T>(prop, direction));
        }

        private void ApplySortInternal(SortCompare<T> sortCompare)
        {
            // Only an empty snapshot is filled, so sorting again by another column still restores
            // the order from before the first sort.
            if (mOriginalCollection.Count == 0)
                mOriginalCollection.AddRange(this);
            
            List<T> items = this.Items as List<T>;
            // If the inner list is not a List<T>, nothing is sorted and the list is not marked as
            // sorted.
            if (items == null)
                return;
            items.Sort(sortCompare); // it encapsulate a lot of code.
            mSorted = true;
            // A Reset tells bound controls to reread every row, since any position may have
            // changed.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            if (!mSorted)
                return;
            // Clear and base.Add each raise list change events, so bound views rebuild from the
            // restored order.
            Clear();
            foreach (T t in mOriginalCollection)
                base.Add(t);
            mOriginalCollection.Clear();
            mSortProperty = null;
            mSorted = false;            
        }

        // combination of IBindingList and IList members

        private bool CheckReadOnly()
        {
            // While sorted this gives false, blocking new and removed rows that the snapshot would
            // not contain.
            return !mSorted;
        }

        bool IBindingList.AllowNew
        {
            get
            {
                return CheckReadOnly();
            }
        }

        bool IBindingList.AllowRemove
        {
            get
            {
                return CheckReadOnly();
            }
        }
    }
}
