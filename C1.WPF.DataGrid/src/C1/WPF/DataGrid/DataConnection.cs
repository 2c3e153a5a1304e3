/*
 * Adapts any bound IEnumerable for the grid by resolving it to an ICollectionView and routing
 * editing, adding, removing, sorting, grouping and filtering through that view. Setting DataSource
 * unwires the old view, caches the item type and its properties, then subscribes to collection and
 * currency events, which are re-raised as this class's own events; collection changes are
 * translated into added and removed index/item pairs. Sort, filter and group state is read and
 * written through the C1 extension interfaces when the source implements them, and otherwise
 * translated to and from the view's SortDescriptions, GroupDescriptions and Filter. Sorts on
 * grouped fields are kept at the front of SortDescriptions so the grouping order survives later
 * sort changes. Filtering goes through a reflection call made generic over the cached item type.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Data;
using System.Diagnostics;

namespace C1.WPF.DataGrid
{
  internal class DataConnection
  {
    /// <summary>
    /// The resolved view; every other member reaches the source through it or through its IList and
    /// IEditableCollectionView casts.
    /// </summary>
    private ICollectionView _dataSource;
    private SortManager _sortManager;
    private FilterCoordinator _filterManager;
    private GroupManager _groupManager;
    /// <summary>
    /// Item type and its properties, cached when the source is set and replaced when a collection
    /// change reveals a different item shape.
    /// </summary>
    private Type _dataType;
    private IEnumerable<PropertyInfo> _dataProperties;
    private C1DataGrid _owner;
    /// <summary>
    /// Token from DeferRefresh, held between BeginUpdate and EndUpdate; disposing it releases the
    /// deferral.
    /// </summary>
    private IDisposable _deferRefreshDisposable;
    /// <summary>
    /// The predicate this class last installed as CollectionView.Filter, compared by reference to
    /// tell whether the view still carries that filter.
    /// </summary>
    private Predicate<object> _desiredMSfilters;
    /// <summary>
    /// The C1 filter state behind that predicate or custom filter string; it starts as an empty
    /// array so it is not null before any filter is set.
    /// </summary>
    private DataGridColumnValue<DataGridFilterState>[] _desiredC1filters = new DataGridColumnValue<DataGridFilterState>[0];

    public event C1CollectionChangedEventHandler CollectionChanged;

    public event CurrentChangingEventHandler CurrentChanging;

    public event EventHandler CurrentChanged;

    public bool AllowAdd => this.EditableCollectionView != null && this.EditableCollectionView.CanAddNew;

    public bool AllowEdit => this.EditableCollectionView != null;

    public bool AllowFilter
    {
      get
      {
        // BindingListCollectionView filters through a string CustomFilter rather than a predicate,
        // so it counts as filterable when CanCustomFilter is true even if its CanFilter is false.
        return this.CollectionView is BindingListCollectionView && ((BindingListCollectionView)this.CollectionView).CanCustomFilter ? true : this.CollectionView != null && this.CollectionView.CanFilter;
      }
    }

    public bool AllowRemove => this.EditableCollectionView != null && this.EditableCollectionView.CanRemove;

    public bool AllowSort => this.CollectionView != null && this.CollectionView.CanSort;

    public bool AllowGroup => this.CollectionView != null && this.CollectionView.CanGroup;

    public bool DataIsPrimitive => DataGridHelpers.IsSimpleType(this._dataType);

    /// <summary>
    /// Copies into a new array on each call; null until a source has been set.
    /// </summary>
    public PropertyInfo[] DataProperties => this._dataProperties == null ? (PropertyInfo[])null : this._dataProperties.ToArray<PropertyInfo>();

    public Type DataType => this._dataType;

    public IEnumerable DataSource
    {
      get => (IEnumerable) this._dataSource;
      set
      {
        // Events are unwired while _dataSource still holds the old view, because UnWireEvents
        // reaches it through the CollectionView property.
        if (this._dataSource != null)
        {
          this.UnWireEvents((IEnumerable) this._dataSource);
          this._dataSource = (ICollectionView) null;
          this._dataProperties = (IEnumerable<PropertyInfo>) null;
          this._dataType = (Type) null;
        }
        // A null value leaves the connection with no view and no cached type.
        if (value == null)
          return;
        IEnumerable list;
        ICollectionView c;
        // An IListSource such as a DataTable is replaced by the list it exposes before wrapping.
        if (value is IListSource listSource)
          list = listSource.GetList();
        else
          list = value;
        if (list == null)
          return;
        // A plain collection is wrapped in its WPF default view, which is shared by all bindings
        // to that same collection, so sorting or filtering here affects them as well.
        c = list is ICollectionView ? (ICollectionView) list : CollectionViewSource.GetDefaultView((object) list);
        this._dataSource = c;
        // Type and properties are cached before wiring, so the first change notification is
        // compared against them.
        DataGridHelpers.GetItemTypeAndProperties(this._dataSource, out this._dataType, out this._dataProperties);
        this.WireEvents((IEnumerable) this._dataSource);
      }
    }

    public DataGridColumnValue<DataGridFilterState>[] FilterDescriptions
    {
      get
      {
        // Sources with the filter extension keep their own C1 filter state; otherwise the state is
        // rebuilt from what this class last applied.
        return this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewFilterExtension collectionViewFilterExtension ? collectionViewFilterExtension.C1FilterDescriptions : this.ToC1FilterDescriptions();
      }
      set
      {
        // Without the extension, the generic ToMSFilterDescriptions is called by reflection with T
        // set to the cached _dataType; with no cached type nothing is applied.
        if (this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewFilterExtension collectionViewFilterExtension)
          collectionViewFilterExtension.C1FilterDescriptions = value;
        else
          this.InvokeMethod("ToMSFilterDescriptions", new object[1]
          {
            (object) value
          }, new Type[1]{ value.GetType() });
      }
    }

    public DataGridColumnValue<DataGridSortDirection>[] SortDescriptions
    {
      get
      {
        // Without the sort extension, the view's SortDescriptions are mapped back to grid columns
        // by ActualSortMemberPath.
        return this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewSortExtension collectionViewSortExtension ? collectionViewSortExtension.C1SortDescriptions : this.ToC1SortDescriptions();
      }
      set
      {
        if (this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewSortExtension collectionViewSortExtension)
          collectionViewSortExtension.C1SortDescriptions = value;
        else
          this.ToMSSortDescriptions(value);
      }
    }

    public GroupDescriptor[] GroupedFields
    {
      get
      {
        // With the group extension, each column's ActualSortMemberPath becomes the field name.
        if (this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewGroupExtension collectionViewGroupExtension)
          return collectionViewGroupExtension.C1GroupDescriptions.Select<DataGridColumnValue<DataGridSortDirection>, GroupDescriptor>((Func<DataGridColumnValue<DataGridSortDirection>, GroupDescriptor>) (pair => new GroupDescriptor()
          {
            FieldName = pair.Column.ActualSortMemberPath,
            SortDirection = pair.Value
          })).ToArray<GroupDescriptor>();
        if (!this.CollectionView.CanGroup)
          return new GroupDescriptor[0];
        List<GroupDescriptor> source = new List<GroupDescriptor>(this.CollectionView.GroupDescriptions.Count);
        // Each group description is cast to PropertyGroupDescription, so the view must hold only
        // that kind.
        foreach (PropertyGroupDescription groupDescription in (Collection<GroupDescription>) this.CollectionView.GroupDescriptions)
        {
          // A group's direction comes from the first sort description on the same property, and is
          // None when there is none. Example: groups [Region] with sorts [Name asc, Region desc]
          // yields Region with Descending.
          SortDescription? nullable = this.CollectionView.SortDescriptions.Cast<SortDescription?>().FirstOrDefault<SortDescription?>((Func<SortDescription?, bool>) (sd => sd.Value.PropertyName.Equals(groupDescription.PropertyName)));
          DataGridSortDirection dataGridSortDirection = DataGridSortDirection.None;
          if (nullable.HasValue)
            dataGridSortDirection = nullable.Value.Direction == ListSortDirection.Ascending ? DataGridSortDirection.Ascending : DataGridSortDirection.Descending;
          GroupDescriptor groupDescription1 = new GroupDescriptor()
          {
            FieldName = groupDescription.PropertyName,
            SortDirection = dataGridSortDirection
          };
          source.Add(groupDescription1);
        }
        return source.ToArray();
      }
      set
      {
        if (this.DataSource is C1.WPF.DataGrid.Data.ICollectionViewGroupExtension collectionViewGroupExtension)
        {
          List<DataGridColumnValue<DataGridSortDirection>> dataGridColumnValueList = new List<DataGridColumnValue<DataGridSortDirection>>();
          foreach (GroupDescriptor groupDescription1 in value)
          {
            GroupDescriptor gd = groupDescription1;
            // Descriptors whose field matches no grid column by ActualSortMemberPath are dropped.
            DataGridColumn dataGridColumn = this._owner.Columns.FirstOrDefault<DataGridColumn>((Func<DataGridColumn, bool>) (c => c.ActualSortMemberPath == gd.FieldName));
            if (dataGridColumn != null)
              dataGridColumnValueList.Add(new DataGridColumnValue<DataGridSortDirection>(dataGridColumn, gd.SortDirection));
          }
          collectionViewGroupExtension.C1GroupDescriptions = dataGridColumnValueList.ToArray();
        }
        else
        {
          if (this.CollectionView == null || !this.CollectionView.CanGroup)
            return;
          // Clearing, resorting and regrouping inside one deferral produce a single refresh
          // instead of one per change.
          using (this.CollectionView.DeferRefresh())
          {
            this.CollectionView.GroupDescriptions.Clear();
            // A null value returns after clearing, so disposing the deferral refreshes the view
            // with all grouping removed.
            if (value == null)
              return;
            // Sorts for the grouped fields are placed first before the groups are added, so items
            // come out ordered by their group keys.
            this.SynchronizeGroupSort(value);
            foreach (GroupDescriptor groupDescription in value)
            {
              if (groupDescription.Converter == null)
                this.CollectionView.GroupDescriptions.Add((GroupDescription) new PropertyGroupDescription(groupDescription.FieldName));
              else
                this.CollectionView.GroupDescriptions.Add((GroupDescription) new PropertyGroupDescription(groupDescription.FieldName, groupDescription.Converter));
            }
          }
        }
      }
    }

    public ReadOnlyObservableCollection<object> Groups => this.CollectionView.Groups;

    public ICollectionView CollectionView => this._dataSource as ICollectionView;

    public IEditableCollectionView EditableCollectionView => this._dataSource as IEditableCollectionView;

    public IList List => this._dataSource as IList;

    public int Count
    {
      get
      {
        // Uses the cheapest count available: IList, then CollectionView, and only otherwise
        // enumerates the whole source.
        if (this.List != null)
          return this.List.Count;
        if (this.DataSource is System.Windows.Data.CollectionView dataSource1)
          return dataSource1.Count;
        int num = 0;
        IEnumerable dataSource2 = this.DataSource;
        if (dataSource2 != null)
        {
          IEnumerator enumerator = dataSource2.GetEnumerator();
          if (enumerator != null)
          {
            while (enumerator.MoveNext())
              ++num;
          }
        }
        return num;
      }
    }

    public int CurrentPosition => this.CollectionView.CurrentPosition;

    public DataConnection(C1DataGrid owner, SortManager sortManager, FilterCoordinator filterManager, GroupManager groupManager)
    {
      this._owner = owner;
      this._sortManager = sortManager;
      this._filterManager = filterManager;
      this._groupManager = groupManager;
    }

    /// <summary>
    /// Returns null without adding when the view is not editable. Otherwise the owner copies values
    /// from item into the freshly added item before CommitNew, so the committed item already holds
    /// them.
    /// </summary>
    public object AddDataItem(object item)
    {
      if (this.EditableCollectionView == null)
        return (object) null;
      object newItem = this.EditableCollectionView.AddNew();
      this._owner.OnCopyPropertiesBeforeAddingItem(item, newItem, this.DataProperties);
      this.EditableCollectionView.CommitNew();
      return newItem;
    }

    public void BeginEdit(object dataItem)
    {
      // Items not present in the view, and null, are ignored.
      if (this.CollectionView != null && !this.CollectionView.Contains(dataItem))
        return;
      if (dataItem == null)
        return;
      if (this.EditableCollectionView != null)
      {
        // EditItem is called again only when no edit is open or a different item is being edited,
        // so a repeated BeginEdit on the same item keeps the current edit.
        if (!this.EditableCollectionView.IsEditingItem || dataItem != this.EditableCollectionView.CurrentEditItem)
          this.EditableCollectionView.EditItem(dataItem);
      }
      else
      {
        // Without an editable view the item's own IEditableObject is used; any other item is
        // ignored.
        if (!(dataItem is IEditableObject editableObject))
          return;
        editableObject.BeginEdit();
      }
    }

    public void CancelEdit(object dataItem)
    {
      // With an editable view dataItem is not consulted: the view's current edit is cancelled, or
      // committed instead when the view cannot cancel.
      if (this.EditableCollectionView != null)
      {
        if (this.EditableCollectionView.CanCancelEdit)
          this.EditableCollectionView.CancelEdit();
        else
          this.EditableCollectionView.CommitEdit();
      }
      else
      {
        if (!(dataItem is IEditableObject editableObject))
          return;
        editableObject.CancelEdit();
      }
    }

    public object CreateItem()
    {
      ICollectionView collectionView = this.CollectionView;
      // For a DataView source, AddNew on a separate DataView over the same table supplies the new
      // DataRowView, leaving the bound view's own add state untouched.
      if (collectionView != null && collectionView.SourceCollection is DataView sourceCollection)
        return (object) new DataView(sourceCollection.Table).AddNew();
      // Otherwise an instance of the cached item type is attempted through TypeEx.New.
      if (this._dataType != (Type) null)
      {
        object obj = TypeEx.New(this._dataType);
        if (obj != null)
          return obj;
      }
      IEditableCollectionView editableCollectionView = this.EditableCollectionView;
      // As a last resort a new item is added and committed directly in the view and null is
      // returned, so the caller gets no item back.
      if (editableCollectionView != null && editableCollectionView.CanAddNew)
      {
        editableCollectionView.AddNew();
        editableCollectionView.CommitNew();
      }
      return (object) null;
    }

    public void EndEdit(object dataItem)
    {
      if (this.EditableCollectionView != null)
      {
        // With an editable view nothing is committed unless an edit is open; dataItem is not
        // consulted.
        if (!this.EditableCollectionView.IsEditingItem)
          return;
        this.EditableCollectionView.CommitEdit();
      }
      else
      {
        if (!(dataItem is IEditableObject editableObject))
          return;
        editableObject.EndEdit();
      }
    }

    public void RemoveDataItems(int[] removedIndexes)
    {
      if (this.EditableCollectionView == null)
        return;
      // Duplicates are removed and indexes processed from highest to lowest so earlier removals do
      // not shift later ones; [1, 3, 3] removes index 3, then index 1.
      foreach (int index in ((IEnumerable<int>) removedIndexes).Distinct<int>().OrderByDescending<int, int>((Func<int, int>) (i => i)))
        this.EditableCollectionView.RemoveAt(index);
    }

    public void BeginUpdate()
    {
      if (this.CollectionView == null)
        return;
      // Pairs with EndUpdate; refreshes are held back until that token is disposed.
      this._deferRefreshDisposable = this.CollectionView.DeferRefresh();
    }

    public void EndUpdate()
    {
      if (this._deferRefreshDisposable == null)
        return;
      this._deferRefreshDisposable.Dispose();
      this._deferRefreshDisposable = (IDisposable) null;
    }

    public void Refresh()
    {
      if (this.CollectionView == null)
        return;
      this.CollectionView.Refresh();
    }

    public object GetDataItem(int index)
    {
      // An index past the end gives null on each of the three paths.
      if (this.List != null)
        return index < this.List.Count ? this.List[index] : (object) null;
      if (this.DataSource is System.Windows.Data.CollectionView)
        return index >= ((System.Windows.Data.CollectionView) this.DataSource).Count ? (object) null : ((System.Windows.Data.CollectionView) this.DataSource).GetItemAt(index);
      if (this.DataSource != null)
      {
        IEnumerator enumerator = this.DataSource.GetEnumerator();
        int num = -1;
        // Walks the enumeration with num starting at -1; for index 2 the third MoveNext makes num
        // 2 and that element is returned.
        while (enumerator.MoveNext() && num < index)
        {
          ++num;
          if (num == index)
            return enumerator.Current;
        }
      }
      return (object) null;
    }

    public int IndexOf(object dataItem)
    {
      // Same lookup order as Count; the fallback compares with Equals and returns -1 when the item
      // is not found.
      if (this.List != null)
        return this.List.IndexOf(dataItem);
      if (this.DataSource is System.Windows.Data.CollectionView)
        return ((System.Windows.Data.CollectionView) this.DataSource).IndexOf(dataItem);
      if (this.DataSource != null && dataItem != null)
      {
        int num = 0;
        foreach (object x in this.DataSource)
        {
          if (dataItem == null && x == null || dataItem.Equals(x))
            return num;
          ++num;
        }
      }
      return -1;
    }

    public bool MoveCurrentToPosition(int position)
    {
      return this.CollectionView != null && this.CollectionView.MoveCurrentToPosition(position);
    }

    private void HandleCollectionChanged(
      object sender,
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Nothing is raised without subscribers, or while grouping is configured but the view has
      // not yet built its Groups.
      if (this.CollectionChanged == null || this.GroupedFields != null && ((IEnumerable<GroupDescriptor>) this.GroupedFields).Count<GroupDescriptor>() > 0 && this.Groups == null)
        return;
      // Move and Replace are reported as a Remove at the old index followed by an Add at the new
      // index, using the first old item and the first new item.
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
      {
        System.Collections.Specialized.NotifyCollectionChangedEventArgs args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, e.OldItems[0], e.OldStartingIndex);
        C1CollectionChangedEventArgs collectionChangedEventArgs1 = this.ToC1CollectionChangedEventArgs(args);
        this.CollectionChanged((object) this, collectionChangedEventArgs1);
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e1 = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, e.NewItems[0], e.NewStartingIndex);
        C1CollectionChangedEventArgs collectionChangedEventArgs2 = this.ToC1CollectionChangedEventArgs(e1);
        this.CollectionChanged((object) this, collectionChangedEventArgs2);
      }
      else
      {
        // Adds and removes are logged to debug output before being forwarded.
        this.PrintCollectionChangedEventArgs(e);
        C1CollectionChangedEventArgs collectionChangedEventArgs = this.ToC1CollectionChangedEventArgs(e);
        this.CollectionChanged((object) this, collectionChangedEventArgs);
      }
    }

    private void PrintCollectionChangedEventArgs(
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Only Add and Remove actions are written; other actions produce no output.
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        string str = this.PrintList(e.NewItems);
        Debug.WriteLine("New index=" + e.NewStartingIndex.ToString() + "; new item=[" + str + "]");
      }
      else
      {
        if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
          return;
        string list = this.PrintList(e.OldItems);
        Debug.WriteLine("Remove item : index=" + e.OldStartingIndex.ToString() + "; item=[" + list + "]");
      }
    }

    private string PrintList(System.Collections.IList list)
    {
      string str = "";
      foreach (object obj in (IEnumerable) list)
      {
        str += Convert.ToString(obj);
        str += ",";
      }
      // Drops the trailing comma; an empty list yields an empty string.
      if (str.Length > 0)
        str = str.Remove(str.Length - 1);
      return str;
    }

    /// <summary>
    /// Builds args from ready-made index/item pairs, with ItemPropertiesChanged always false.
    /// </summary>
    private C1CollectionChangedEventArgs ToC1CollectionChangedEventArgs(
      KeyValuePair<int, object>[] addedItems,
      KeyValuePair<int, object>[] removedItems)
    {
      return new C1CollectionChangedEventArgs()
      {
        AddedItems = addedItems,
        RemovedItems = removedItems,
        ItemPropertiesChanged = false
      };
    }

    private C1CollectionChangedEventArgs ToC1CollectionChangedEventArgs(NotifyCollectionChangedEventArgs e)
    {
      C1CollectionChangedEventArgs e2 = new C1CollectionChangedEventArgs();
      // Each item is paired with its absolute index, starting index plus offset: NewStartingIndex
      // 5 with items a and b gives (5, a) and (6, b).
      if (e.NewItems != null && e.NewItems.Count > 0)
      {
        KeyValuePair<int, object>[] keyValuePairArray = new KeyValuePair<int, object>[e.NewItems.Count];
        for (int index = 0; index < e.NewItems.Count; ++index)
          keyValuePairArray[index] = new KeyValuePair<int, object>(e.NewStartingIndex + index, e.NewItems[index]);
        e2.AddedItems = keyValuePairArray;
      }
      if (e.OldItems != null && e.OldItems.Count > 0)
      {
        KeyValuePair<int, object>[] keyValuePairArray = new KeyValuePair<int, object>[e.OldItems.Count];
        for (int index = 0; index < e.OldItems.Count; ++index)
          keyValuePairArray[index] = new KeyValuePair<int, object>(e.OldStartingIndex + index, e.OldItems[index]);
        e2.RemovedItems = keyValuePairArray;
      }
      Type elementType;
      IEnumerable<PropertyInfo> dataProperties;
      // The item type is re-read after every change. When it is a concrete type other than object
      // and the cache is empty, holds a different type, or lacks one of the new properties, the
      // cache is replaced and ItemPropertiesChanged is set.
      if (this._dataSource != null && DataGridHelpers.GetItemTypeAndProperties(this._dataSource, out elementType, out dataProperties) && (!(elementType == (Type) null) && !(elementType == typeof (object))) && (this._dataProperties == null || this._dataType != elementType || dataProperties.Any<PropertyInfo>((Func<PropertyInfo, bool>) (p => !this._dataProperties.Contains<PropertyInfo>(p)))))
      {
        this._dataType = elementType;
        this._dataProperties = dataProperties;
        e2.ItemPropertiesChanged = true;
      }
      return e2;
    }

    private DataGridColumnValue<DataGridSortDirection>[] ToC1SortDescriptions()
    {
      List<DataGridColumnValue<DataGridSortDirection>> source = new List<DataGridColumnValue<DataGridSortDirection>>();
      using (IEnumerator<SortDescription> enumerator = this.CollectionView.SortDescriptions.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          SortDescription sd = enumerator.Current;
          // Every column whose ActualSortMemberPath matches yields an entry, so one sort
          // description can map to several columns or to none.
          foreach (DataGridColumn column in this._owner.Columns.Where<DataGridColumn>((Func<DataGridColumn, bool>) (c => c.ActualSortMemberPath == sd.PropertyName)))
          {
            DataGridSortDirection sortDirection = sd.Direction == ListSortDirection.Ascending ? DataGridSortDirection.Ascending : DataGridSortDirection.Descending;
            DataGridColumnValue<DataGridSortDirection> dataGridColumnValue = new DataGridColumnValue<DataGridSortDirection>(column, sortDirection);
            source.Add(dataGridColumnValue);
          }
        }
      }
      return source.ToArray();
    }

    private DataGridColumnValue<DataGridFilterState>[] ToC1FilterDescriptions()
    {
      // The stored C1 filters come back while the view still holds the exact predicate set here,
      // or for a custom-filter BindingListCollectionView; if the Filter was replaced elsewhere the
      // result is an empty array.
      if (this.CollectionView.CanFilter && this.CollectionView.Filter == this._desiredMSfilters)
        return this._desiredC1filters;
      return this.CollectionView is BindingListCollectionView && ((BindingListCollectionView)this.CollectionView).CanCustomFilter ? this._desiredC1filters : new DataGridColumnValue<DataGridFilterState>[0];
    }

    private void ToMSSortDescriptions(DataGridColumnValue<DataGridSortDirection>[] sortDescriptions)
    {
      if (this.CollectionView == null || !this.CollectionView.CanSort)
        return;
      using (this.CollectionView.DeferRefresh())
      {
        // Snapshot of the current sorts, used below to keep a group's direction when the new
        // request does not mention that group's field.
        List<SortDescription> list = this.CollectionView.SortDescriptions.ToList<SortDescription>();
        this.CollectionView.SortDescriptions.Clear();
        // A null request returns after clearing, leaving the view unsorted when the deferral ends.
        if (sortDescriptions == null)
          return;
        foreach (DataGridColumnValue<DataGridSortDirection> sortDescription in sortDescriptions)
        {
          // Sorts on grouped fields are skipped here and re-added at the front below, in group
          // order.
          if (!this.IsColumnGrouped(sortDescription.Column.ActualSortMemberPath))
          {
            // Any direction other than Ascending, None included, maps to Descending.
            ListSortDirection direction = sortDescription.Value == DataGridSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            SortDescription sortDescription1 = new SortDescription(sortDescription.Column.ActualSortMemberPath, direction);
            this.CollectionView.SortDescriptions.Add(sortDescription1);
          }
        }
        // Example: groups [Region], current sorts [Region desc, Name asc], request [Name desc]
        // first gives [Name desc], then Region desc from the snapshot is inserted at 0 for [Region
        // desc, Name desc].
        int index1 = 0;
        foreach (GroupDescription groupDescription in (Collection<GroupDescription>) this.CollectionView.GroupDescriptions)
        {
          SortDescription? descriptionForGroup = this.GetSortDescriptionForGroup(((PropertyGroupDescription) groupDescription).PropertyName, sortDescriptions, list);
          if (descriptionForGroup.HasValue)
            this.CollectionView.SortDescriptions.Insert(index1++, descriptionForGroup.Value);
        }
      }
    }

    private bool IsColumnGrouped(string propertyName)
    {
      return this.CollectionView.GroupDescriptions.FirstOrDefault<GroupDescription>((Func<GroupDescription, bool>) (g => ((PropertyGroupDescription) g).PropertyName.Equals(propertyName))) != null;
    }

    private SortDescription? GetSortDescriptionForGroup(
      string propertyName,
      DataGridColumnValue<DataGridSortDirection>[] sortDescriptions,
      List<SortDescription> currentSortDescriptions)
    {
      // A direction in the new request wins over the existing one.
      DataGridColumnValue<DataGridSortDirection> dataGridColumnValue = ((IEnumerable<DataGridColumnValue<DataGridSortDirection>>) sortDescriptions).FirstOrDefault<DataGridColumnValue<DataGridSortDirection>>((Func<DataGridColumnValue<DataGridSortDirection>, bool>) (sd => sd.Column.ActualSortMemberPath.Equals(propertyName)));
      if (dataGridColumnValue != null)
      {
        ListSortDirection direction = dataGridColumnValue.Value == DataGridSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
        return new SortDescription?(new SortDescription(propertyName, direction));
      }
      SortDescription sortDescription = currentSortDescriptions.FirstOrDefault<SortDescription>((Func<SortDescription, bool>) (sd => sd.PropertyName.Equals(propertyName)));
      // SortDescription is a struct, so a missing match comes back as a default with no
      // PropertyName; that case becomes an empty nullable.
      return !string.IsNullOrEmpty(sortDescription.PropertyName) ? new SortDescription?(sortDescription) : new SortDescription?();
    }

    private void ToMSFilterDescriptions<T>(
      DataGridColumnValue<DataGridFilterState>[] filterDescriptions)
    {
      // Predicate path: inside one deferral the old filter is cleared and a predicate built for
      // item type T is installed; both it and the C1 state are kept for ToC1FilterDescriptions.
      if (this.CollectionView.CanFilter)
      {
        this._desiredC1filters = filterDescriptions;
        using (this.CollectionView.DeferRefresh())
        {
          this.CollectionView.Filter = (Predicate<object>) null;
          this._desiredMSfilters = C1DataGridFilterHelper.BuildFilterPredicate<T>(filterDescriptions, this._owner.FiltersCombination);
          this.CollectionView.Filter = this._desiredMSfilters;
        }
      }
      else
      {
        // Otherwise a custom-filter BindingListCollectionView gets a filter expression string
        // built from the same descriptions; a view supporting neither leaves the stored state
        // unchanged.
        if (!(this.CollectionView is BindingListCollectionView) || !((BindingListCollectionView)this.CollectionView).CanCustomFilter)
          return;
        this._desiredC1filters = filterDescriptions;
        ((BindingListCollectionView)this.CollectionView).CustomFilter = FilterExpressionBuilder.BuildFilterExpression(filterDescriptions, this._owner.FiltersCombination);
      }
    }

    private void SynchronizeGroupSort(GroupDescriptor[] groupDescriptions)
    {
      foreach (GroupDescriptor gd in groupDescriptions)
      {
        // ToList copies the matches first so removing them does not modify the collection being
        // enumerated.
        foreach (SortDescription sortDescription in this.CollectionView.SortDescriptions.Where<SortDescription>((Func<SortDescription, bool>) (sd => sd.PropertyName.Equals(gd.FieldName))).ToList<SortDescription>())
          this.CollectionView.SortDescriptions.Remove(sortDescription);
      }
      // Group sorts are inserted at the front in group order, skipping None: groups [A asc, B
      // none, C desc] with sorts [X asc, A desc] end as [A asc, C desc, X asc].
      int index = 0;
      foreach (GroupDescriptor groupDescription in groupDescriptions)
      {
        if (groupDescription.SortDirection != DataGridSortDirection.None)
        {
          ListSortDirection direction = groupDescription.SortDirection == DataGridSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
          SortDescription sortDescription = new SortDescription(groupDescription.FieldName, direction);
          this.CollectionView.SortDescriptions.Insert(index, sortDescription);
          ++index;
        }
      }
    }

    private object InvokeMethod(
      string methodName,
      object[] methodParameterValues,
      Type[] methodParameterTypes)
    {
      // Returns null without calling anything when no item type is cached.
      return this._dataType != (Type) null ? this.InvokeGenericMethod((object) this, this._dataType, methodName, methodParameterValues, methodParameterTypes) : (object) null;
    }

    private void UnWireEvents(IEnumerable value)
    {
      if (value is INotifyCollectionChanged notifyCollectionChanged)
        notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.HandleCollectionChanged);
      if (this.CollectionView == null)
        return;
      this.CollectionView.CurrentChanged -= new EventHandler(this.CollectionView_CurrentChanged);
      this.CollectionView.CurrentChanging -= new CurrentChangingEventHandler(this.CollectionView_CurrentChanging);
    }

    private void WireEvents(IEnumerable value)
    {
      // Subscribes on the view itself, so change indexes refer to positions in the view.
      if (value is INotifyCollectionChanged notifyCollectionChanged)
        notifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(this.HandleCollectionChanged);
      if (this.CollectionView == null)
        return;
      this.CollectionView.CurrentChanged += new EventHandler(this.CollectionView_CurrentChanged);
      this.CollectionView.CurrentChanging += new CurrentChangingEventHandler(this.CollectionView_CurrentChanging);
    }

    private void CollectionView_CurrentChanged(object sender, EventArgs e)
    {
      // The view is passed on as sender, not this connection.
      if (this.CurrentChanged == null)
        return;
      this.CurrentChanged(sender, e);
    }

    private void CollectionView_CurrentChanging(object sender, CurrentChangingEventArgs e)
    {
      if (this.CurrentChanging == null)
        return;
      this.CurrentChanging(sender, e);
    }

    public object InvokeGenericMethod(
      object owner,
      Type methodGenericType,
      string methodName,
      object[] methodParameterValues,
      Type[] methodParameterTypes)
    {
      object obj;
      if (methodGenericType != (Type) null)
      {
        try
        {
          // Looks up a non-public instance method by name and exact parameter types, closes it
          // over methodGenericType and invokes it on owner.
          obj = owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic, (Binder) null, methodParameterTypes, (ParameterModifier[]) null).MakeGenericMethod(new Type[1]
          {
            methodGenericType
          }).Invoke(owner, methodParameterValues);
        }
        catch (TargetInvocationException ex)
        {
          // The reflection wrapper is removed so callers see the exception thrown inside the
          // invoked method.
          if (ex.InnerException != null)
            throw ex.InnerException;
          throw;
        }
      }
      else
        throw new ArgumentNullException("type");
      return obj;
    }
  }
}
