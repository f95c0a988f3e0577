/*
 * Exposes a list of BindingSourceClient items to data binding through IBindingList and ITypedList,
 * backed by a private generic list. Each change made through Add, Insert, Remove, RemoveAt, Clear,
 * AddNew or Sort raises ListChanged so bound views can update. Sorting works only for the Address
 * and TPUID properties, using comparers defined on BindingSourceClient. Binders get their column
 * descriptions from the BindingSourceClient type, not from the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalroto.VelmeBex.BrinoTo
{
    public class BindingSourceList : IBindingList, ITypedList
    {
        public virtual event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Every item must be a BindingSourceClient; the object-typed members cast their argument,
        /// so any other type throws InvalidCastException.
        /// </summary>
        private List<BindingSourceClient> m_list = new List<Dalroto.VelmeBex.BrinoTo.BindingSourceClient>();

        /// <summary>
        /// The null check lets mutations run safely when nothing has subscribed yet.
        /// </summary>
        public virtual void raise_ListChanged(object o, ListChangedEventArgs args)
        {
            if (this.ListChanged != null)
            {
                this.ListChanged(o, args);
            }
        }

        #region IBindingList Members

        public virtual bool AllowNew
        {
            get { return true; }
        }

        public virtual bool AllowEdit
        {
            get { return true; }
        }

        public virtual bool AllowRemove
        {
            get { return true; }
        }

        public virtual bool SupportsSorting
        {
            get { return true; }
        }

        public virtual bool SupportsChangeNotification
        {
            get { return true; }
        }

        public virtual bool SupportsSearching
        {
            get { return false; }
        }

        public virtual bool IsSorted
        {
            get { return true; }
        }

        public virtual ListSortDirection SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        public virtual PropertyDescriptor SortProperty
        {
            get { return null; }
        }

        public virtual void RemoveSort()
        {
        }

        public virtual void AddIndex(PropertyDescriptor p)
        {
        }

        /// <summary>
        /// Only the names Address and TPUID are handled, and Descending becomes the comparer's true
        /// flag. Any other property name leaves the order unchanged and raises no event.
        /// </summary>
        public virtual void ApplySort(PropertyDescriptor p, ListSortDirection direction)
        {
            if (p.Name == "Address")
            {
                Sort(new BindingSourceClient.ClientAddressComparer(direction == ListSortDirection.Descending));
            }
            else if (p.Name == "TPUID")
            {
                Sort(new BindingSourceClient.ClientTPUIDComparer(direction == ListSortDirection.Descending));
            }
        }

        public virtual int Find(PropertyDescriptor p, object key)
        {
            return 0;
        }

        public virtual object AddNew()
        {
            // The new client wraps a DefaultClient built with null. Going through Add appends it
            // at the end and raises ItemAdded.
            BindingSourceClient objClient = new BindingSourceClient(new DefaultClient(null));

            Add(objClient);
            return objClient;
        }

        public virtual void RemoveIndex(PropertyDescriptor p)
        {
            // nothing to do
        }

        #endregion

        #region IList Members

        public virtual int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        public virtual object this[int index]
        {
            get
            {
                return m_list[index];
            }
            set
            {
                m_list[index] = (BindingSourceClient)value;
            }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        public virtual bool IsFixedSize
        {
            get { return false; }
        }

        public virtual int Add(object value)
        {
            m_list.Add((BindingSourceClient)value);
            // The appended item is last, so its index is Count minus one; adding to a list of 3
            // gives Count 4 and returns 3.
            int ret = (m_list.Count - 1);

            this.raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, ret));
            return ret;

        }

        public virtual void Clear()
        {
            m_list.Clear();
            // Reset tells bound controls to reread the whole list rather than track single
            // positions.
            this.raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        public virtual bool Contains(object value)
        {
            return m_list.Contains((BindingSourceClient)value);
        }

        public virtual int IndexOf(object value)
        {
            return m_list.IndexOf((BindingSourceClient)value);
        }

        public virtual void Insert(int index, object value)
        {
            m_list.Insert(index, (BindingSourceClient)value);
            raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }

        public virtual void Remove(object value)
        {
            // The index is read before removal because the item can no longer be found afterwards.
            // The event reports its old position.
            int index = m_list.IndexOf((BindingSourceClient)value);

            m_list.Remove((BindingSourceClient)value);
            this.raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        public virtual void RemoveAt(int index)
        {
            m_list.RemoveAt(index);
            // Items after the removed one shift down by one, and the event carries the index the
            // item had before.
            this.raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        #endregion

        #region ICollection Members

        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        public virtual void CopyTo(Array array, int index)
        {
            // The target array must really be a BindingSourceClient array; an object array throws
            // InvalidCastException here.
            m_list.CopyTo((BindingSourceClient[])array, index);
        }

        public virtual object SyncRoot
        {
            get { return null; }
        }

        #endregion

        #region IEnumerable Members

        public virtual IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion

      #region List<> wrapper
        /// <summary>
        /// The comparer reorders the list in place. Then one ItemMoved event is raised for each
        /// position from 0 upward, so a list of 3 yields events for 0, 1 and 2. An empty list
        /// raises none.
        /// </summary>
        public void Sort(IComparer<BindingSourceClient> comparer)
        {
            m_list.Sort(comparer);
            int index = 0;
            foreach (BindingSourceClient client in m_list)
                this.raise_ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index++));
        }

        #endregion

        #region ITypedList Members

        public virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Columns are the properties of BindingSourceClient, whatever accessor path the binder
            // passes in.
            return TypeDescriptor.GetProperties(typeof(BindingSourceClient));
        }

        public virtual string GetListName(PropertyDescriptor[] listAccessors)
        {
            // The list name is the fully qualified type name of BindingSourceClient.
            return typeof(BindingSourceClient).ToString();
        }

        #endregion
    }
}
