/*
 * Adapts one of the two entity collections of a RootDataEntity to the data-binding interfaces, so
 * a bound control can list, add, edit, remove and sort failover or load-balanced entries. The
 * EntityDataType given at construction picks which collection the private SourceList property
 * returns, and the IList and ICollection members forward to it. Edits made through this class
 * raise ListChanged so bound views stay in step. AddNew and CancelNew pair up to create and then
 * discard a row, and ApplySort reorders the root's collection in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DalroTo.FailOver.MMC.Data.Metadata;
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.FailOver.MMC.Data
{
    public class BindingSourceList :
        IBindingList,
        IList,
        ICollection,
        IEnumerable,
        ICancelAddNew,
        ITypedList,
        IPropertyHintGenerator
    {
        /// <summary>
        /// Fixed for the lifetime of the instance; every switch in this class branches on it, and
        /// any value other than LoadBalanced is handled as FailOver.
        /// </summary>
        private readonly EntityDataType _sourceType;
        private readonly RootDataEntity _sourceRoot;
        /// <summary>
        /// These three sort fields are written only by ApplySort and are reported back through
        /// IsSorted, SortProperty and SortDirection.
        /// </summary>
        private bool _isSorted;
        private ListSortDirection _sortDirection;
        private PropertyDescriptor _sortProperty;

        /// <summary>
        /// Static, so every BindingSourceList instance hands out the same SyncRoot object.
        /// </summary>
        private static readonly object _syncRoot = new object();

        public BindingSourceList(EntityDataType type, RootDataEntity source)
        {
            _sourceType = type;
            _sourceRoot = source;
        }

        #region IBindingList members
        public event ListChangedEventHandler ListChanged;

        public RootDataEntity SourceRoot
        {
            get { return _sourceRoot; }
        }

        public EntityDataType SourceType
        {
            get { return _sourceType; }
        }

        /// <summary>
        /// Read from the root on every access rather than cached, so if the root's FailOverList or
        /// LoadBalancedList property is replaced, this list follows the new collection.
        /// </summary>
        private IList SourceList
        {
            get
            {
                switch (_sourceType)
                {
                    case EntityDataType.LoadBalanced:
                        return _sourceRoot.LoadBalancedList;
                    case EntityDataType.FailOver:
                    default:
                        return _sourceRoot.FailOverList;
                }
            }
        }

        public bool AllowNew
        {
            get { return true; }
        }

        public bool AllowEdit
        {
            get { return true; }
        }

        public bool AllowRemove
        {
            get { return true; }
        }

        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        public bool SupportsSearching
        {
            get { return true; }
        }

        public bool SupportsSorting
        {
            get { return true; }
        }

        public bool IsSorted
        {
            get { return _isSorted; }
        }

        public PropertyDescriptor SortProperty
        {
            get { return _sortProperty; }
        }

        public ListSortDirection SortDirection
        {
            get { return _sortDirection; }
        }

        /// <summary>
        /// Copies the chosen collection with ToList and keeps entries whose Name equals the value
        /// under string equality, which is case-sensitive and treats two nulls as equal; the result
        /// is cast to the common base type.
        /// </summary>
        public IEnumerable<HADataEntity> FindAllByName(string value)
        {
            switch (_sourceType)
            {
                case EntityDataType.LoadBalanced:
                    return SourceRoot.LoadBalancedList.ToList().FindAll(delegate(LoadBalancedDataEntity e)
                    {
                        return Object.Equals(e.Name, value);
                    }).Cast<HADataEntity>();
                case EntityDataType.FailOver:
                default:
                    return SourceRoot.FailOverList.ToList().FindAll(delegate(FailOverDataEntity e)
                    {
                        return Object.Equals(e.Name, value);
                    }).Cast<HADataEntity>();
            }
        }

        /// <summary>
        /// Load-balanced entries are matched on Clients, failover entries on ActiveClient, each by
        /// exact string equality.
        /// </summary>
        public IEnumerable<HADataEntity> FindAllByMembers(string value)
        {
            switch (_sourceType)
            {
                case EntityDataType.LoadBalanced:
                    return SourceRoot.LoadBalancedList.ToList().FindAll(delegate(LoadBalancedDataEntity e)
                    {
                        return Object.Equals(e.Clients, value);
                    }).Cast<HADataEntity>();
                case EntityDataType.FailOver:
                default:
                    return SourceRoot.FailOverList.ToList().FindAll(delegate(FailOverDataEntity e)
                    {
                        return Object.Equals(e.ActiveClient, value);
                    }).Cast<HADataEntity>();
            }
        }

        /// <summary>
        /// Looks the column up case-insensitively among the properties of the current entity type
        /// and hands it to GroupDataEntityTypeDescriptor; a source that is not a DataEntity is
        /// passed on as null.
        /// </summary>
        public string GetHint(object source, string propertyName, bool bIsHeader)
        {
            PropertyDescriptorCollection pdc;
            switch (_sourceType)
            {
                case EntityDataType.LoadBalanced:
                    pdc = TypeDescriptor.GetProperties(typeof(LoadBalancedDataEntity));
                    break;
                case EntityDataType.FailOver:
                default:
                    pdc = TypeDescriptor.GetProperties(typeof(FailOverDataEntity));
                    break;
            }
            return new GroupDataEntityTypeDescriptor().GetHint(source as DataEntity, pdc.Find(propertyName, true), bIsHeader);
        }

        /// <summary>
        /// The new entity is appended to the root collection at once, so it is already in the data
        /// before EndNew or CancelNew is called.
        /// </summary>
        public object AddNew()
        {
            DataEntity entity;
            switch (_sourceType)
            {
                case EntityDataType.LoadBalanced:
                    entity = new LoadBalancedDataEntity();
                    break;
                case EntityDataType.FailOver:
                default:
                    entity = new FailOverDataEntity();
                    break;
            }
                
            // Add raises ItemAdded.
            Add(entity);

            return entity;
        }

        public void AddIndex(PropertyDescriptor property)
        {
            Console.WriteLine("todo");
        }

        /// <summary>
        /// Sorts by reading the named property through reflection on each element, then moves the
        /// elements into the sorted order one by one, raising an ItemMoved event for each move
        /// rather than a single Reset.
        /// </summary>
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            switch (SourceType)
            {
                case EntityDataType.LoadBalanced:

                    LoadBalancedDataEntity[] lbelements;

                    if (direction == ListSortDirection.Ascending)
                    {
                        // OrderBy is stable, so entries with equal keys keep their current
                        // relative order.
                        lbelements = SourceRoot.LoadBalancedList.OrderBy(elem => elem.GetType().GetProperty(property.Name).GetValue(elem, null)).ToArray();
                    }
                    else
                    {
                        lbelements = SourceRoot.LoadBalancedList.OrderByDescending(elem => elem.GetType().GetProperty(property.Name).GetValue(elem, null)).ToArray();
                    }

                    // Positions before elementIndex already hold their final elements, so each
                    // pass only pulls the next one forward. For example, with names C, A, B
                    // ascending, the sorted array is A, B, C: pass 0 moves A from 1 to 0 giving A,
                    // C, B; pass 1 moves B from 2 to 1 giving A, B, C; pass 2 reinserts C at 2.
                    for (int elementIndex = 0; elementIndex < lbelements.Length; elementIndex++)
                    {
                        int oldIndex = SourceRoot.LoadBalancedList.IndexOf(lbelements[elementIndex]);
                        int newIndex = elementIndex;

                        // Works on the root collection directly, not through this class's RemoveAt
                        // and Insert, so no ItemDeleted or ItemAdded events are raised during the
                        // sort.
                        SourceRoot.LoadBalancedList.RemoveAt(oldIndex);
                        SourceRoot.LoadBalancedList.Insert(newIndex, lbelements[elementIndex]);

                        if (ListChanged != null)
                        {
                            ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
                        }
                    }

                    break;

                case EntityDataType.FailOver:
                default:

                    FailOverDataEntity[] foelements;

                    if (direction == ListSortDirection.Ascending)
                    {
                        foelements = SourceRoot.FailOverList.OrderBy(elem => elem.GetType().GetProperty(property.Name).GetValue(elem, null)).ToArray();
                    }
                    else
                    {
                        foelements = SourceRoot.FailOverList.OrderByDescending(elem => elem.GetType().GetProperty(property.Name).GetValue(elem, null)).ToArray();
                    }

                    // Same in-place move loop as the load-balanced branch, applied to the failover
                    // collection.
                    for (int elementIndex = 0; elementIndex < foelements.Length; elementIndex++)
                    {
                        int oldIndex = SourceRoot.FailOverList.IndexOf(foelements[elementIndex]);
                        int newIndex = elementIndex;

                        SourceRoot.FailOverList.RemoveAt(oldIndex);
                        SourceRoot.FailOverList.Insert(newIndex, foelements[elementIndex]);

                        if (ListChanged != null)
                        {
                            ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
                        }
                    }
                    break;
            }


            // The sort state is recorded only after the collection has been reordered.
            _sortProperty = property;
            _sortDirection = direction;
            _isSorted = true;
        }

        public int Find(PropertyDescriptor property, object key)
        {
            Console.WriteLine("todo");
            return 0;
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
            Console.WriteLine("todo");
        }

        public void RemoveSort()
        {
            Console.WriteLine("todo");
        }
        #endregion

        #region IList members
        /// <summary>
        /// The reported index assumes the underlying collection appends at the end, so it is the
        /// last position after the add.
        /// </summary>
        public int Add(object value)
        {
            SourceList.Add(value as DataEntity);
            int index = SourceList.Count - 1;
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
            return index;
        }

        public bool Contains(object value)
        {
            return SourceList.Contains(value as DataEntity);
        }

        /// <summary>
        /// Raises a single Reset with index -1 so bound controls rebuild their whole view.
        /// </summary>
        public void Clear()
        {
            SourceList.Clear();
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        public int IndexOf(object value)
        {
            return SourceList.IndexOf(value as DataEntity);
        }

        /// <summary>
        /// Listeners get the caller's index, which is where the item now sits.
        /// </summary>
        public void Insert(int index, object value)
        {
            SourceList.Insert(index, value as DataEntity);
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        /// <summary>
        /// Removes the first occurrence found by IndexOf and raises ItemDeleted through RemoveAt.
        /// </summary>
        public void Remove(object value)
        {
            RemoveAt(SourceList.IndexOf(value as DataEntity));
        }

        public void RemoveAt(int index)
        {
            SourceList.RemoveAt(index);
            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Indices at or past Count return null instead of being passed to the collection; the
        /// setter replaces the item without raising ListChanged.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index >= SourceList.Count)
                {
                    return null;
                }
                return SourceList[index];
            }
            set
            {
                SourceList[index] = value as DataEntity;
            }
        }
        #endregion

        #region ICollection members
        public void CopyTo(Array array, int index)
        {
            SourceList.CopyTo(array as DataEntity[], index);
        }

        public int Count
        {
            get { return SourceList.Count; }
        }

        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }
        #endregion

        #region IEnumerable members
        public System.Collections.IEnumerator GetEnumerator()
        {
            return SourceList.GetEnumerator();
        }
        #endregion

        #region ICancelAddNew members
        /// <summary>
        /// Undoes AddNew by removing the row at the given index, which also raises ItemDeleted.
        /// </summary>
        public void CancelNew(int itemIndex)
        {
            RemoveAt(itemIndex);
        }

        /// <summary>
        /// Nothing to commit here, because AddNew has already stored the entity in the root
        /// collection.
        /// </summary>
        public void EndNew(int itemIndex)
        {

        }
        #endregion

        #region ITypedList members
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return String.Empty;
        }

        /// <summary>
        /// The list accessors are ignored; columns come from the current entity type, so a bound
        /// grid can build its columns even when the collection is empty.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            switch (_sourceType)
            {
                case EntityDataType.LoadBalanced:
                    return TypeDescriptor.GetProperties(typeof(LoadBalancedDataEntity));
                case EntityDataType.FailOver:
                default:
                    return TypeDescriptor.GetProperties(typeof(FailOverDataEntity));
            }
        }
        #endregion
    }
}
