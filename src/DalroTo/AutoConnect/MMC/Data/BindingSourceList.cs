/*
 * Presents one list of data entities, picked by an entity type from a root entity, to a data-bound
 * grid as a filtered, sorted and editable view. DirectSourceList looks up the live backing list on
 * the root on every read. SourceList builds the view from it by applying every filter and then the
 * sort, and keeps the result until a ListChanged event fires. Every change to the data, the
 * filters or the sort raises that event. Indexer, IndexOf, RemoveAt and Insert use view positions
 * and map them back to the backing list, while Add and the move methods use backing positions.
 * Column properties, list names and hints come from a type descriptor for the row type, built once
 * per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Metadata;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.AutoConnect.MMC.Data.Types;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
    public class BindingSourceList : IBindingListView, ITypedList, ICancelAddNew, IPropertyHintGenerator
    {
        #region Fields

        /// <summary>
        /// Fixed for the instance's lifetime; it decides which backing list is read, which row type
        /// CreateNew builds and which descriptor supplies the columns.
        /// </summary>
        private readonly EntityDataType _entityDataType;
        private readonly DataEntity _sourceRoot;
        /// <summary>
        /// Static, so every instance returns the same lock object from SyncRoot.
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// The filtered and sorted view; null means it is rebuilt on the next read. It is cleared
        /// by the ListChanged handler attached in the constructor and directly by Insert.
        /// </summary>
        private IList cachedSourceList_;

        public DataEntity SourceRoot
        {
            get { return _sourceRoot; }
        }

        #endregion
        #region Ctors

        public BindingSourceList(EntityDataType type, DataEntity source)
        {
            _entityDataType = type;
            _sourceRoot = source;

            // Attached in the constructor, before any outside subscriber can attach, so it runs
            // first on every ListChanged. A grid that rereads the list on a Reset then sees the
            // rebuilt view.
            ListChanged += delegate { cachedSourceList_ = null; };
        }

        #endregion
        #region Properties

        /// <summary>
        /// Count of the whole backing list, ignoring filters, so it can differ from Count. It is
        /// set as a side effect of each DirectSourceList read and is 0 when no list resolves.
        /// </summary>
        public int TotalCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Copies the backing list at the moment of the call, so later changes do not show in the
        /// result. It needs a backing list: with none, Cast receives null and throws
        /// ArgumentNullException.
        /// </summary>
        public ReadOnlyCollection<DataEntity> DirectSourceListPublic
        {
            get
            {
                return this.DirectSourceList.Cast<DataEntity>().ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Not cached: each read resolves the list again from the root and returns the live list,
        /// so Add, Remove and the moves write straight into the model.
        /// </summary>
        private IList DirectSourceList
        {
            get
            {
                if (SourceRoot == null)
                {
                    return null;
                }

                IList list;
                // The first five cases need SourceRoot to be a RootEntity. The others use a
                // checked cast with ?., so a root of another type gives a null list.
                var rootEntity = SourceRoot as RootEntity;

                switch (_entityDataType)
                {
                    case EntityDataType.ServerGroups: list = rootEntity.ServerAddressList; break;
                    case EntityDataType.AddressGroups: list = rootEntity.AddressRangeList; break;
                    case EntityDataType.TargetGroups: list = rootEntity.TargetList; break;
                    case EntityDataType.DynamicPrinterMatrix: list = rootEntity.DpmList; break;
                    case EntityDataType.MapAdditionalPrinters: list = rootEntity.MapList; break;
                    case EntityDataType.Addresses: list = (SourceRoot as AddressRangeGroup)?.Addresses; break;

                    case EntityDataType.Servers: list = (SourceRoot as ServerAddressGroup)?.Addresses; break;
                    case EntityDataType.Targets: list = (SourceRoot as TargetGroup)?.Targets; break;
                    case EntityDataType.Templates: list = (SourceRoot as PrinterTemplateList)?.Templates; break;
                    case EntityDataType.Events: list = (SourceRoot as EventLogList)?.EventLogs; break;
                    case EntityDataType.EventPrinters: list = (SourceRoot as EventLog)?.Printers; break;
                    case EntityDataType.Printers: list = (SourceRoot as PrinterList)?.Printers; break;
                    case EntityDataType.GroupPolicy: list = (SourceRoot as GroupPolicyContainerList)?.GroupPolicyEntities; break;
                    default: list = null; break;
                }

                // Runs on every read, so any member that touches DirectSourceList refreshes
                // TotalCount.
                TotalCount = list != null ? list.Count : 0;

                return list;
            }
        }

        /// <summary>
        /// Example: a backing list of 10 entities, filters that pass 4 of them and an ascending
        /// sort on Name give a view of those 4 ordered by name. With Filters null and no sort, the
        /// cache holds the backing list itself, so view positions equal backing positions.
        /// </summary>
        private IList SourceList
        {
            get
            {
                if (cachedSourceList_ != null)
                {
                    return cachedSourceList_;
                }


                var sourceList = DirectSourceList;

                // A non-null but empty Filters passes every entity, because All on an empty
                // dictionary is true, but the view becomes a copy of the backing list.
                if (Filters != null)
                {
                    sourceList = sourceList?.Cast<DataEntity>().Where(FullFilterMatch).ToList();
                }

                // Sorting runs after filtering. OrderBy is stable, so rows with equal keys keep
                // their backing-list order.
                if (SortProperty != null)
                {
                    if (SortDirection == ListSortDirection.Ascending)
                    {
                        sourceList = sourceList?.Cast<DataEntity>().OrderBy(PropertySort).ToList();
                    }
                    else
                    {
                        sourceList = sourceList?.Cast<DataEntity>().OrderByDescending(PropertySort).ToList();
                    }
                }

                // A null list is stored as null, so the view is looked up again on every read
                // until a list resolves.
                return cachedSourceList_ = sourceList;
            }
        }
        #endregion
        #region Privates

        /// <summary>
        /// Builds a sort key that the default comparer can order. Strings, integers, dates and
        /// enums are returned as they are. A collection becomes the concatenated ToString of its
        /// DataEntity items, so items "A" and "B" sort as "AB". Anything else becomes its string
        /// form, and null becomes an empty string, so empty values come first when ascending.
        /// </summary>
        private object PropertySort(DataEntity e)
        {
            object value = DataEntity.GetPropertyValue(e, SortProperty.Name);

            if (value is string
                || value is int
                || value is uint
                || value is long
                || value is DateTime
                || value is Enum)
            {
                return value;
            }

            if (value is ICollection)
            {
                return string.Join("", (value as ICollection).OfType<DataEntity>().Select(n => n.ToString()).ToArray());
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// Combines the filters with AND: each filter must match on at least one property it
        /// targets. "*" targets every property, a named filter targets only that property, and
        /// IgnoredProperties exempts properties from a filter. Example: filters Name="x" and
        /// "*"="y" pass an entity only if Name matches x and some property that is not ignored
        /// matches y.
        /// </summary>
        private bool FullFilterMatch(DataEntity e)
        {
            // Tracks per filter instance whether it has matched yet. FilterProperty does not
            // override Equals, so keys compare by reference, and the same instance listed twice
            // makes ToDictionary throw ArgumentException.
            var pairs = Filters.ToDictionary(x => x, x => false);

            foreach (var prop in DataEntity.GetAllProperties(e, true))
            {
                foreach (var fltr in Filters)
                {
                    if (fltr.IgnoredProperties != null && fltr.IgnoredProperties.Contains(prop))
                    {
                        continue;
                    }

                    if (fltr.PropertyName == "*" || fltr.PropertyName == prop)
                    {
                        // A filter that has already matched is not tested against further
                        // properties.
                        if (pairs[fltr])
                        {
                            continue;
                        }

                        bool res = false;
                        // With Or set, any one sub-filter matching counts as a match. Each
                        // sub-filter is tested against the property the outer filter selected,
                        // using its own Value, FilterInstance and InvertResult, and the outer
                        // filter's own values are not read.
                        if (fltr.Or != null)
                        {
                            foreach (var f in fltr.Or)
                            {
                                res = FilterMatches(f, e, prop);
                                if (res)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            res = FilterMatches(fltr, e, prop);
                        }

                        if (res)
                        {
                            pairs[fltr] = true;
                        }
                    }
                }
            }

            // A filter that names a property the entity does not have stays false, so the entity
            // is left out.
            return pairs.All(pair => pair.Value);
        }

        /// <summary>
        /// Reads the raw value with DataEntity.GetPropertyValue. For a list or collection it swaps
        /// in the value from the column descriptor, so the match runs against what the grid shows.
        /// When no column has that name, the value becomes null.
        /// </summary>
        private bool FilterMatches(FilterProperty fltr, DataEntity e, string n)
        {
            var v = DataEntity.GetPropertyValue(e, n);

            var srch = fltr.FilterInstance ?? new SimpleSearchFilter();

            if (v is IList || v is ICollection)
            {
                v = GetPropertyValue(e, n);
            }

            // The exact flag is true only for a filter naming one property, not for "*".
            var result = srch.IsMatch(SourceRoot, e, n, v, fltr.Value, fltr.PropertyName != "*", fltr.AllowWildcardMatch);

            return fltr.InvertResult ? !result : result;
        }
        #endregion
        #region IEnumerable Implementation

        /// <summary>
        /// Enumerates the view, so filtered-out rows are skipped and rows come in sort order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return SourceList.GetEnumerator();
        }

        #endregion
        #region ICollection Implementation

        /// <summary>
        /// Number of rows in the view; TotalCount holds the unfiltered size.
        /// </summary>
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

        public void CopyTo(Array array, int index)
        {
            Console.WriteLine("todo");
        }

        #endregion

        #region IList Implementation

        /// <summary>
        /// Appends to the backing list and returns the backing position, not a view position; it
        /// returns -1 when no list resolves. A value that is not a DataEntity is stored as null.
        /// </summary>
        public int Add(object value)
        {
            if (DirectSourceList == null)
            {
                return -1;
            }

            DirectSourceList.Add(value as DataEntity);

            // BackingDataListChanged is for listeners on the model data; ListChanged, raised next,
            // is what the grid reacts to.
            BackingDataListChanged?.Invoke(this, EventArgs.Empty);

            int newIndex = DirectSourceList.Count - 1;

            // A filtered view is reset, since the new row may not pass the filters and so has no
            // row position.
            if (!HasFilters)
            {
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, newIndex));
            }
            else
            {
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }


            return newIndex;
        }

        public void Remove(object value)
        {
            // Remove looks the item up in the view, whose positions RemoveAt takes; the items
            // removed are rows selected in the grid.
            var index = DirectSourceList != null ? IndexOf(value) : -1;
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the first backing entry equal to the item at that view position. A Reset or
        /// ItemDeleted then clears the cached view.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (DirectSourceList == null)
            {
                return;
            }

            // The index is a view position, as the grid passes it; under a filter or sort the
            // backing list holds that row elsewhere.
            DirectSourceList.Remove(SourceList[index]);
            BackingDataListChanged?.Invoke(this, EventArgs.Empty);

            if (!HasFilters)
            {
                // Without filters the view position is the grid row; with filters the whole
                // view is reset.
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            else
            {
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }

        }

        /// <summary>
        /// Swaps the item with the next one in the backing list, for example [A,B,C] with B becomes
        /// [A,C,B]. An item that is last or not found leaves the list unchanged and raises nothing.
        /// </summary>
        public void MoveItemDown(object value)
        {
            var index = DirectSourceList?.IndexOf(value) ?? -1;

            if (index >= 0 && index < (DirectSourceList?.Count ?? 0) - 1)
            {
                var temp = DirectSourceList[index];
                DirectSourceList[index] = DirectSourceList[index + 1];
                DirectSourceList[index + 1] = temp;

                BackingDataListChanged?.Invoke(this, EventArgs.Empty);

                // Always a Reset, since under a sort the grid's rows may not move the way the
                // backing list did.
                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        /// <summary>
        /// Mirror of MoveItemDown. The first item, or one not found, does nothing. When no list
        /// resolves, the index is -1, so the unguarded Count on the right of the &amp;&amp; is
        /// never evaluated.
        /// </summary>
        public void MoveItemUp(object value)
        {
            var index = DirectSourceList?.IndexOf(value) ?? -1;

            if (index > 0 && index < DirectSourceList.Count)
            {
                var temp = DirectSourceList[index];
                DirectSourceList[index] = DirectSourceList[index - 1];
                DirectSourceList[index - 1] = temp;

                BackingDataListChanged?.Invoke(this, EventArgs.Empty);

                ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        public bool Contains(object value)
        {
            Console.WriteLine("todo");
            return false;
        }

        /// <summary>
        /// Empties the whole backing list, including rows hidden by filters. Both events are raised
        /// even when no list resolves.
        /// </summary>
        public void Clear()
        {
            DirectSourceList?.Clear();
            BackingDataListChanged?.Invoke(this, EventArgs.Empty);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Gives a view position, so an entity hidden by a filter returns -1. A value that is not a
        /// DataEntity is searched for as null.
        /// </summary>
        public int IndexOf(object value)
        {
            return SourceList.IndexOf(value as DataEntity);
        }

        /// <summary>
        /// Example: backing [A,B,C] sorted descending with C filtered out gives the view [B,A].
        /// Insert(1, X) finds A, which is backing position 0, and the backing list becomes
        /// [X,A,B,C].
        /// </summary>
        public void Insert(int index, object value)
        {
            // Clear the cache before inserting, because the index is looked up in the view and
            // the view must be rebuilt afterwards.
            cachedSourceList_ = null;

            if (DirectSourceList != null)
            {
                // The index is a view position: the item goes in before the row shown there, and
                // an index past the last row turns the insert into an append.
                index = index < Count ? DirectSourceList.IndexOf(this[index]) : DirectSourceList.Count;


                DirectSourceList.Insert(index, value as DataEntity);
                // Needed because the event arguments below are built before ListChanged runs its
                // cache-clearing handler. Without this clear, IndexOf(value) would search the
                // stale view built by Count and this[index], which lacks the new item.
                cachedSourceList_ = null;
                BackingDataListChanged?.Invoke(this, EventArgs.Empty);
                // As in Add, a filtered view is reset, since the new row may not pass the filters.
                ListChanged?.Invoke(this, HasFilters ? new ListChangedEventArgs(ListChangedType.Reset, -1) : new ListChangedEventArgs(ListChangedType.ItemAdded, IndexOf(value)));
            }
        }

        public object this[int index]
        {
            // An index at or past the end of the view yields null instead of throwing; a negative
            // index is passed on to the underlying list.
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

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        #endregion

        #region IBindingList Implementation

        /// <summary>
        /// Builds a blank row of the type this list shows. Group rows get an empty child list, so a
        /// child view bound to them has a list to resolve. GroupPolicy and other unlisted types
        /// yield null.
        /// </summary>
        public object CreateNew()
        {
            DataEntity value = null;

            if (_entityDataType == EntityDataType.MapAdditionalPrinters)
            {
                value = new MatchingMapAdditionalPrinters();
            }
            if (_entityDataType == EntityDataType.DynamicPrinterMatrix)
            {
                value = new MatchingDynamicPrinterMatrix();
            }
            if (_entityDataType == EntityDataType.AddressGroups)
            {
                value = new AddressRangeGroup();
                (value as AddressRangeGroup).Addresses = new List<AddressRange>();
            }
            if (_entityDataType == EntityDataType.ServerGroups)
            {
                value = new ServerAddressGroup();
                (value as ServerAddressGroup).Addresses = new List<ServerAddress>();
            }
            if (_entityDataType == EntityDataType.TargetGroups)
            {
                value = new TargetGroup();
                (value as TargetGroup).Targets = new List<Target>();
            }
            if (_entityDataType == EntityDataType.Addresses)
            {
                value = new AddressRange();
            }
            if (_entityDataType == EntityDataType.Servers)
            {
                value = new ServerAddress();
            }
            if (_entityDataType == EntityDataType.Targets)
            {
                value = new Target();
            }
            if (_entityDataType == EntityDataType.Templates)
            {
                value = new PrinterTemplate();
            }
            if (_entityDataType == EntityDataType.Events)
            {
                value = new EventLog();
            }
            if (_entityDataType == EntityDataType.EventPrinters)
            {
                value = new EventLogPrinter();
            }
            if (_entityDataType == EntityDataType.Printers)
            {
                value = new Printer();
            }

            // The identifier is generated before the row enters any list.
            if (value is IIdentityEntity)
            {
                DataEntityReferences.GenerateIdentifier(value as IIdentityEntity);
            }

            if (value != null)
            {
                // A new row is flagged Dirty before it is returned.
                value.Dirty = true;
            }

            return value;
        }

        public object AddNew()
        {
            var val = CreateNew();
            // The view position is remembered so that CancelNew can remove this row only if the
            // grid cancels that same index; Add returns the backing list's.
            addNewPos_ = Add(val) >= 0 ? IndexOf(val) : -1;
            return val;
        }

        public void AddIndex(PropertyDescriptor property)
        {
            Console.WriteLine("todo");
        }

        /// <summary>
        /// The sort is not computed here; the Reset clears the cached view, and the next read of
        /// SourceList orders it.
        /// </summary>
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            if (!SupportsSorting)
            {
                return;
            }

            SortProperty = property;
            SortDirection = direction;
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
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
            // The Reset clears the cached sorted view, so the rows come back in list order.
            SortProperty = null;
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public bool AllowNew
        {
            // CreateNew has no branch for GroupPolicy rows.
            get { return _entityDataType != EntityDataType.GroupPolicy; }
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

        /// <summary>
        /// Settable, so a host can turn sorting off. ApplySort is then ignored, but an existing
        /// sort stays until RemoveSort.
        /// </summary>
        public bool SupportsSorting { get; set; } = true;

        public bool IsSorted
        {
            get { return SortProperty != null; }
        }

        public PropertyDescriptor SortProperty { get; private set; }

        /// <summary>
        /// Defaults to Ascending, the enum's zero value, until ApplySort sets it.
        /// </summary>
        public ListSortDirection SortDirection { get; private set; }

        /// <summary>
        /// Its first handler is always the cache clear attached in the constructor.
        /// </summary>
        public event ListChangedEventHandler ListChanged;
        /// <summary>
        /// Raised only by the members that change the backing list: Add, RemoveAt, both moves,
        /// Clear and Insert. Filter and sort changes do not raise it.
        /// </summary>
        public event EventHandler BackingDataListChanged;

        #endregion

        #region ITypedList Implementation

        /// <summary>
        /// Returns the row type's name. GroupPolicy has no branch here, so it reaches the exception
        /// like any unlisted type.
        /// </summary>
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            if (_entityDataType == EntityDataType.MapAdditionalPrinters)
            {
                return typeof(MatchingMapAdditionalPrinters).Name;
            }
            if (_entityDataType == EntityDataType.DynamicPrinterMatrix)
            {
                return typeof(MatchingDynamicPrinterMatrix).Name;
            }
            if (_entityDataType == EntityDataType.AddressGroups)
            {
                return typeof(AddressRangeGroup).Name;
            }
            if (_entityDataType == EntityDataType.ServerGroups)
            {
                return typeof(ServerAddressGroup).Name;
            }
            if (_entityDataType == EntityDataType.TargetGroups)
            {
                return typeof(TargetGroup).Name;
            }
            if (_entityDataType == EntityDataType.Addresses)
            {
                return typeof(AddressRange).Name;
            }
            if (_entityDataType == EntityDataType.Servers)
            {
                return typeof(ServerAddress).Name;
            }
            if (_entityDataType == EntityDataType.Targets)
            {
                return typeof(Target).Name;
            }
            if (_entityDataType == EntityDataType.Templates)
            {
                return typeof(PrinterTemplate).Name;
            }
            if (_entityDataType == EntityDataType.Events)
            {
                return typeof(EventLog).Name;
            }
            if (_entityDataType == EntityDataType.EventPrinters)
            {
                return typeof(EventLogPrinter).Name;
            }
            if (_entityDataType == EntityDataType.Printers)
            {
                return typeof(Printer).Name;
            }

            throw new NotImplementedException(string.Format("Unknown mapping type {0}.", _entityDataType));
        }

        /// <summary>
        /// Creates a new descriptor on every call; only the property collection from
        /// GetItemProperties is kept.
        /// </summary>
        private DataEntityTypeDescriptor<T> GetEntityTypeDescriptor<T>(DataEntity source)
        {
            return new DataEntityTypeDescriptor<T>(source);
        }


        /// <summary>
        /// Filled by the first GetItemProperties call and never rebuilt, so the list accessors
        /// passed on that first call fix the columns for the instance's lifetime.
        /// </summary>
        private PropertyDescriptorCollection itemProperties_;

        /// <summary>
        /// Built once a list: Mono's grid cells ask for the item properties on every value they
        /// read.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return itemProperties_ ?? (itemProperties_ = BuildItemProperties(listAccessors));
        }

        /// <summary>
        /// The descriptor is built over the root entity; listAccessors is not read.
        /// </summary>
        private PropertyDescriptorCollection BuildItemProperties(PropertyDescriptor[] listAccessors)
        {


            if (_entityDataType == EntityDataType.MapAdditionalPrinters)
            {
                return GetEntityTypeDescriptor<MatchingMapAdditionalPrinters>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.DynamicPrinterMatrix)
            {
                return GetEntityTypeDescriptor<MatchingDynamicPrinterMatrix>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.AddressGroups)
            {
                return GetEntityTypeDescriptor<AddressRangeGroup>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.ServerGroups)
            {
                return GetEntityTypeDescriptor<ServerAddressGroup>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.TargetGroups)
            {
                return GetEntityTypeDescriptor<TargetGroup>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Addresses)
            {
                return GetEntityTypeDescriptor<AddressRange>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Servers)
            {
                return GetEntityTypeDescriptor<ServerAddress>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Targets)
            {
                return GetEntityTypeDescriptor<Target>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Templates)
            {
                return GetEntityTypeDescriptor<PrinterTemplate>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Events)
            {
                return GetEntityTypeDescriptor<EventLog>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.EventPrinters)
            {
                return GetEntityTypeDescriptor<EventLogPrinter>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.Printers)
            {
                return GetEntityTypeDescriptor<Printer>(_sourceRoot).GetProperties();
            }
            if (_entityDataType == EntityDataType.GroupPolicy)
            {
                return GetEntityTypeDescriptor<GroupPolicyEntity>(_sourceRoot).GetProperties();
            }

            throw new NotImplementedException(string.Format("Unknown mapping type {0}.", _entityDataType));
        }

        /// <summary>
        /// Looks up a column by name in the cached item properties, returning null when none
        /// matches. The source argument is not read.
        /// </summary>
        private PropertyDescriptor GetDescriptor(DataEntity source, string propName)
        {
            return GetItemProperties(null).Cast<PropertyDescriptor>().FirstOrDefault(e => e.Name == propName);
        }

        /// <summary>
        /// Hints come from the descriptor only for six row types; other types and unknown property
        /// names give an empty string. Server rows append their StatusComment, and a null comment
        /// adds nothing to the concatenation.
        /// </summary>
        public string GetHint(object source, string propertyName, bool bIsHeader)
        {
            var desc = GetDescriptor(source as DataEntity, propertyName);
            if (desc != null)
            {
                if (_entityDataType == EntityDataType.MapAdditionalPrinters)
                {
                    return GetEntityTypeDescriptor<MatchingMapAdditionalPrinters>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader);
                }
                if (_entityDataType == EntityDataType.DynamicPrinterMatrix)
                {
                    return GetEntityTypeDescriptor<MatchingDynamicPrinterMatrix>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader);
                }
                if (_entityDataType == EntityDataType.Servers)
                {
                    return
                        GetEntityTypeDescriptor<ServerAddress>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader) +
                            (source as ServerAddress)?.StatusComment;
                }
                if (_entityDataType == EntityDataType.Targets)
                {
                    return GetEntityTypeDescriptor<Target>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader);
                }
                if (_entityDataType == EntityDataType.EventPrinters)
                {
                    return GetEntityTypeDescriptor<EventLogPrinter>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader);
                }
                if (_entityDataType == EntityDataType.Events)
                {
                    return GetEntityTypeDescriptor<EventLog>(_sourceRoot).GetHint(source as DataEntity, desc, bIsHeader);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the value through the column descriptor, which can differ from the raw value
        /// DataEntity.GetPropertyValue returns; FilterMatches uses this for collection properties.
        /// </summary>
        public object GetPropertyValue(DataEntity source, string propName)
        {
            return GetDescriptor(source, propName)?.GetValue(source);
        }

        /// <summary>
        /// Gives a value only for columns whose descriptor is an OverridenTypePropertyDescriptor,
        /// reading the wrapped original descriptor; other columns give null.
        /// </summary>
        public object GetUnfilteredPropertyValue(DataEntity source, string propName)
        {
            return (GetDescriptor(source, propName) as OverridenTypePropertyDescriptor)?.OriginalPropertyDescriptor.GetValue(source);
        }

        /// <summary>
        /// Only the two matching-row types provide a display value filter; every other type gets
        /// null.
        /// </summary>
        public IDisplayableValueFilter GetValueFilter(DataEntity source, string propName)
        {
            var desc = GetDescriptor(source, propName);

            if (desc != null)
            {
                if (_entityDataType == EntityDataType.MapAdditionalPrinters)
                {
                    return GetEntityTypeDescriptor<MatchingMapAdditionalPrinters>(_sourceRoot).GetDisplayValueFilter(source, desc);
                }
                if (_entityDataType == EntityDataType.DynamicPrinterMatrix)
                {
                    return GetEntityTypeDescriptor<MatchingDynamicPrinterMatrix>(_sourceRoot).GetDisplayValueFilter(source, desc);
                }
            }

            return null;
        }

        #endregion

        #region ICancelAddNew Implementation

        /// <summary>
        /// View position of the row added by AddNew; -1 when no added row is pending.
        /// </summary>
        private int addNewPos_ = -1;
        /// <summary>
        /// Removes the added row only when the grid cancels the same position AddNew recorded; a
        /// cancel for any other index leaves the list unchanged.
        /// </summary>
        void ICancelAddNew.CancelNew(int itemIndex)
        {
            if (addNewPos_ >= 0 && addNewPos_ == itemIndex)
            {
                RemoveAt(itemIndex);
                addNewPos_ = -1;
            }
        }

        /// <summary>
        /// Nothing to commit here, since AddNew has already put the row into the backing list.
        /// </summary>
        void ICancelAddNew.EndNew(int itemIndex)
        {
        }

        #endregion
        #region IBindingListView Implementation
        /// <summary>
        /// Null until the first AddFilter; once created, it stays non-null even after every filter
        /// is removed.
        /// </summary>
        private IList<FilterProperty> Filters { get; set; }

        /// <summary>
        /// Decides whether Add, RemoveAt and Insert raise a positional event or a full Reset.
        /// </summary>
        public bool HasFilters
        {
            get { return Filters?.Count > 0; }
        }

        public bool FiltersContains(FilterProperty fltr)
        {
            return HasFilters && Filters.Contains(fltr);
        }

        public void AddFilter(FilterProperty fltr)
        {
            if (Filters == null)
            {
                Filters = new List<FilterProperty>();
            }

            Filters.Add(fltr);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        /// <summary>
        /// First removes the given instance by reference. If that instance is absent, it removes
        /// every filter with the same Identity, so a newly built filter can replace an earlier one
        /// that carries the same Identity. A Reset is raised even when nothing was removed.
        /// </summary>
        public void RemoveFilter(FilterProperty fltr)
        {
            if (Filters == null)
            {
                return;
            }

            if (!Filters.Remove(fltr))
            {
                var similar = Filters.Where(e => e.Identity == fltr.Identity).ToList();

                if (similar.Any())
                {
                    foreach (var filter in similar)
                    {
                        Filters.Remove(filter);
                    }
                }
            }

            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        /// <summary>
        /// Rebuilds the view after a caller changes a FilterProperty in place, such as its Value,
        /// since the list cannot see such changes itself.
        /// </summary>
        public void TriggerFilterChangedAction()
        {
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        public void ApplySort(ListSortDescriptionCollection sorts)
        {
        }

        /// <summary>
        /// Clears the filter list but keeps it non-null, and clears the Filter string as well.
        /// </summary>
        public void RemoveFilter()
        {
            Filter = null;
            Filters?.Clear();
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        /// <summary>
        /// Stored only; building the view reads Filters, not this string.
        /// </summary>
        public string Filter { get; set; }

        public ListSortDescriptionCollection SortDescriptions
        {
            get
            {
                return null;
            }
        }

        public bool SupportsAdvancedSorting
        {
            get
            {
                return false;
            }
        }

        public bool SupportsFiltering
        {
            get
            {
                return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// One filter condition. PropertyName "*" targets every property, Or holds alternatives of
    /// which any one may match, and Identity lets RemoveFilter find equivalent filters.
    /// </summary>
    public class FilterProperty
    {
        public string Identity { get; set; }
        public string HintText { get; set; }
        public string PropertyName { get; set; }
        public bool AllowWildcardMatch { get; set; }
        public string Value { get; set; }
        public IList<FilterProperty> Or { get; set; }
        public ISearchFilter FilterInstance { get; set; }
        public bool InvertResult { get; set; }
        public IEnumerable<string> IgnoredProperties { get; set; }
    }
}
