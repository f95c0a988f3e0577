/*
 * Generic list view model contract that mirrors the ICollection<T> members without inheriting that
 * interface, and adds a CollectionChanged event of the NotifyCollectionChangedEventHandler type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace JalveTec.Presentation.ViewModel.Interfaces
{
    public interface IListViewModelBase<T> : IViewModelBase
    {
        int Count { get; }
        bool IsReadOnly { get; }

        void Add(T item);
        void Clear();
        event NotifyCollectionChangedEventHandler CollectionChanged;
        bool Contains(T item);
        void CopyTo(T[] array, int arrayIndex);
        IEnumerator<T> GetEnumerator();
        bool Remove(T item);
    }
}
