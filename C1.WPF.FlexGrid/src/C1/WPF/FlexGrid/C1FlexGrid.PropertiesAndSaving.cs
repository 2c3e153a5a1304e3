using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using System.Windows.Media.Effects;
using C1.WPF;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    ///  Represents a spreadsheet that can bind to an external data source.
    /// </summary>
    public partial class C1FlexGrid : Control, IPrintFactory
    {
        /// <summary>
        /// Returns false when the value cannot be converted; dataVal may already be partly
        /// converted at that point. Returns true with dataVal unchanged when desiredType is null or
        /// object.
        /// </summary>
        internal bool TryConvertValue(ref object dataVal, Type desiredType)
        {
            if (desiredType != null && desiredType != typeof(object))
            {
                //targeting nullable data types
                if (TypeEx.IsNullableType(desiredType))
                {
                    // For nullable targets, null and the empty string both become null and count
                    // as a successful conversion, so clearing a cell stores null instead of
                    // failing.
                    if (dataVal == null || dataVal.Equals(string.Empty))
                    {
                        dataVal = null;
                        return true;
                    }
                    else
                    {
                        // From here on the value is converted to the underlying type, e.g. int for
                        // int?.
                        desiredType = Nullable.GetUnderlyingType(desiredType);
                    }
                }
                else if (desiredType.IsValueType)
                {
                    // A non-nullable value type cannot hold null, so the conversion fails rather
                    // than writing a default such as 0.
                    if (dataVal == null)
                        return false;
                }
                var culture = GetCulture();
                //convert percentages
                var s = dataVal as string;
                // Numeric strings are parsed with the grid culture, and a leading or trailing
                // percent sign divides by 100: "50%" gives 0.5m and "%25" gives 0.25m. The result
                // is a decimal, which ChangeType below turns into the target numeric type.
                if (!string.IsNullOrEmpty(s) && TypeEx.IsNumeric(desiredType))
                {
                    var m = s[0] == '%' || s[s.Length - 1] == '%';
                    if (m)
                        s = s.Trim(new char[] { '%' });
                    var n = 0m;
                    // A numeric target given text that does not parse fails here without reaching
                    // ChangeType.
                    if (decimal.TryParse(s, NumberStyles.Any, culture, out n))
                    {
                        if (m)
                            dataVal = n / 100;
                        else
                            dataVal = n;
                    }
                    else
                        return false;
                }
                // handing Enum type conversion
                if (dataVal != null && desiredType.BaseType == typeof(Enum))
                {
                    // Enums are parsed from their text name or number; ChangeType cannot convert a
                    // string to an enum.
                    try
                    {
                        dataVal = Enum.Parse(desiredType, dataVal.ToString());
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                try
                {
                    // ChangeType also covers values that are already the target type, and any
                    // failure is reported as false.
                    dataVal = Convert.ChangeType(dataVal, desiredType, culture);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        internal object GetCellValue(object value, int colIndex)
        {
            // A column with a DataType converts the value itself. Other values, and indexes
            // outside the column range, fall through to the parsing below.
            if (colIndex > -1 && colIndex < this.Columns.Count)
            {
                var col = this.Columns[colIndex];
                if (col.DataType != null)
                {
                    col.TryConvertValue(ref value);
                    return value;
                }
            }
            var s = value as string;
            if (s != null)
            {
                var culture = GetCulture();
                int i = 0;
                // Integer parsing comes first so that "12" stays an int and only text such as
                // "1.5" becomes a double. Text that is neither stays a string.
                if (int.TryParse(s, NumberStyles.Any, culture, out i))
                    return i;
                double d = 0;
                if (double.TryParse(s, NumberStyles.Any, culture, out d))
                    return d;
            }
            return value;
        }

        #region ** object model

        /// <summary>
        /// Gets or sets the IEnumerable that contains the items to view in the C1FlexGrid.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty) as IEnumerable; }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path to the collection within an item in a collection that contains a
        /// sub-collection of items.
        /// </summary>
        public string ChildItemsPath
        {
            get { return (string)GetValue(ChildItemsPathProperty); }
            set { SetValue(ChildItemsPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether columns are generated automatically from the items source.
        /// </summary>
        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        /// <summary>
        /// Shared change handler. Start and end notifications are raised only when the property
        /// that changed is not AutoGenerateColumns, that is, when the data source itself changed.
        /// </summary>
        private static void OnAutoGenerateColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).ReloadItemsSource(e.Property != AutoGenerateColumnsProperty);
        }

        /// <summary>
        /// Rebuilds columns and rows from ItemsSource. The old view is unhooked first so its events
        /// no longer reach this grid. A CollectionViewSource that the grid created for a plain
        /// collection is detached from that collection.
        /// </summary>
        private void ReloadItemsSource(bool itemsSourceChanged)
        {
            if (itemsSourceChanged)
                OnItemsSourceChanging(EventArgs.Empty);
            if (collectionView != null)
            {
                this.FinishEditing();
                collectionView.CollectionChanged -= OnSourceCollectionChanged;
                collectionView.CurrentChanged -= OnCurrentItemChanged;
                if (collectionView is CollectionViewSource && !collectionView.Equals(ItemsSource))
                    ((CollectionViewSource)collectionView).Source = null;
            }
            var source = ItemsSource;

            collectionView = source as ICollectionView;

            if (collectionView != null)
            {
                // Reads the first item of the view once before its columns are inspected.
                collectionView.Cast<object>().FirstOrDefault();
            }

            this.boundColumns = null;
            this.dataItemType = null;

            // convert Countable Enumerable into ICollectionView
            if (collectionView == null && source != null)
            {
                var listSource = source as IListSource;
                if (listSource != null) source = listSource.GetList();
                var cvs = new CollectionViewSource();
                cvs.Source = source;
                collectionView = cvs.View;
            }
            // Rows and generated columns are cleared even when the new source is null, so setting
            // ItemsSource to null empties the grid.
            this.Rows.Clear();
            RemoveAutoGeneratedColumns();
            if (collectionView != null)
            {
                collectionView.CollectionChanged += OnSourceCollectionChanged;
                collectionView.CurrentChanged += OnCurrentItemChanged;
                // Bound property info must be read before columns are generated and before user
                // columns are linked to it.
                boundColumns = GetBoundColumnInfos();
                RemoveAutoGeneratedColumns();

                if (AutoGenerateColumns)
                {
                    // Notifications are held back while columns are generated, so listeners see
                    // one change rather than one per column.
                    using (this.Columns.DeferNotifications())
                    {
                        GenerateColumns(boundColumns);
                    }
                }

                foreach (Column c in Columns)
                {
                    // Columns declared by the user are linked to the source properties here.
                    // Generated columns already got this link when they were created.
                    if (!c.AutoGenerated )
                        c.LinkToBoundProperty(boundColumns, columnValueConverter);
                }
                RebuildRows(false);
                // Called by hand so that the selection matches the view's current item from the
                // start, without waiting for the view to raise CurrentChanged.
                OnCurrentItemChanged(this, EventArgs.Empty);
            }
            SyncSelection(true);
            if (itemsSourceChanged)
                OnItemsSourceChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets a value indicating whether new items can be added to the collection through the grid.
        /// </summary>
        public bool AllowAddNew
        {
            get { return (bool)GetValue(AllowAddNewProperty); }
            set { SetValue(AllowAddNewProperty, value); }
        }

        private static void OnAllowAddNewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).cellHelper.UpdateNewRowPosition();
        }

        /// <summary>
        /// Gets or sets a value that indicates the position of the new row.
        /// </summary>
        public NewRowPosition NewRowPosition
        {
            get { return (NewRowPosition)GetValue(NewRowPositionProperty); }
            set { SetValue(NewRowPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the data item associated with the current row.
        /// </summary>
        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).SyncSelectedItem();
        }

        /// <summary>
        /// Moves the view's current item to SelectedItem. The equality check stops the loop that
        /// would otherwise start, because moving the current item updates SelectedItem again.
        /// </summary>
        private void SyncSelectedItem()
        {
            // avoid circular references:
            if (collectionView != null && IsSynchronizedWithCurrentItem && !object.Equals(collectionView.CurrentItem, SelectedItem))
            {
                var item = SelectedItem;
                if (item != null)
                {
                    foreach (Row row in Rows)
                    {
                        if (object.Equals(item, row.DataItem))
                        {
                            // Rows with a position in the view are selected by moving the current
                            // item. Other rows with a matching data item are selected directly in
                            // the grid.
                            if (row.BindingDataIndex > -1)
                                collectionView.MoveCurrentToPosition(row.BindingDataIndex);
                            else
                            {
                                // Direct selection is skipped while columns are being rebuilt.
                                if (isColumnsChanging)
                                    break;
                                var cr = Selection;
                                cr.Row = cr.Row2 = row.Index;
                                Select(cr, true);                                  
                            }                            
                            break;
                        }
                    }
                }
            }
            // Raised even when nothing was moved, e.g. for a null item or an item not found in the
            // rows.
            OnSelectedItemChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Gets the collection of items data in selected cell. 
        /// </summary>
        public IList SelectedItems
        {
            get { return (IList)this.GetValue(SelectedItemsProperty); }
        }

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set
            {
                // Setting the same index does not fire the property change callback, so the sync
                // is run here directly. This lets callers reapply an index after the view has
                // moved.
                if (value != this.SelectedIndex)
                    this.SetValue(SelectedIndexProperty, value);
                else
                    this.SyncSelectedIndex();
            }
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).SyncSelectedIndex();
        }

        /// <summary>
        /// Applies SelectedIndex. With a synchronized flat view it moves the view's current item;
        /// otherwise it selects the matching grid row and keeps the current column.
        /// </summary>
        private void SyncSelectedIndex()
        {
            // avoid circular references:
            if (isColumnsChanging)
                return;

            // Child item paths give hierarchical rows whose indexes do not match view positions,
            // so such grids use grid rows instead.
            if (this.collectionView != null && IsSynchronizedWithCurrentItem && this.GetChildItemsProperty() == null)
            {
                try
                {
                    collectionView.MoveCurrentToPosition(SelectedIndex);
                }
                catch
                {
                    // An index the view rejects is reset to -1. This runs the sync again with -1.
                    SelectedIndex = -1;
                }
            }
            else
            {
                var row = GetRowIndex(this.SelectedIndex);
                Select(row, Selection.Column);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid's current cell selection is synchronized with its underlying
        /// data source's current row.
        /// </summary>
        public bool IsSynchronizedWithCurrentItem
        {
            get { return (bool)GetValue(IsSynchronizedWithCurrentItemProperty); }
            set { SetValue(IsSynchronizedWithCurrentItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default selection mode.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// The new mode is passed to the row store before the redraw so the panels paint with it.
        /// </summary>
        private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = d as C1FlexGrid;
            g.rowStore.SelectionMode = (SelectionMode)e.NewValue;
            g.Invalidate();
        }
        #endregion

        #region ** properties

        /// <summary>
        /// Gets or sets the position of the group header row.
        /// </summary>
        public GroupRowPosition GroupRowPosition
        {
            get { return (GroupRowPosition)GetValue(GroupRowPositionProperty); }
            set { SetValue(GroupRowPositionProperty, value); }
        }

        private static void OnGroupRowPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).RebuildRows(false);
        }

        /// <summary>
        /// Gets or sets the indentation for each subgroup in a hierarchical <see cref="C1FlexGrid"/>.
        /// </summary>
        public double TreeIndent
        {
            get { return (double)this.GetValue(TreeIndentProperty); }
            set { this.SetValue(TreeIndentProperty, value); }
        }

        private static void OnTreeIndentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1FlexGrid)d).ApplyTreeIndent(e);
        }

        private void ApplyTreeIndent(DependencyPropertyChangedEventArgs e)
        {
            // The offset leaves one indent for every group level plus one more. With groups down
            // to level 1 and an indent of 12, the offset is (1 + 1) * 12 = 24.
            cellPanel.HorizontalOffset = (this.Rows.MaxGroupLevel + 1) * (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether vertical scrollbar is shown.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)this.GetValue(VerticalScrollBarVisibilityProperty); }
            set { this.SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        private static void OnVerticalScrollBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).SetScrollBarVisibility((d as C1FlexGrid).verticalScrollBar, (ScrollBarVisibility)e.NewValue);
        }

        /// <summary>
        /// Gets or sets a value indicating whether horizontal scrollbar is shown.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        private static void OnHorizontalScrollBarVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).SetScrollBarVisibility((d as C1FlexGrid).horizontalScrollBar, (ScrollBarVisibility)e.NewValue);
        }

        /// <summary>
        /// Gets or sets a value indicating which headers are shown.
        /// </summary>
        public HeadersVisibility HeadersVisibility
        {
            get { return (HeadersVisibility)this.GetValue(HeadersVisibilityProperty); }
            set { this.SetValue(HeadersVisibilityProperty, value); }
        }

        private static void OnHeadersVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).InvalidateArrange();
        }

        /// <summary>
        /// Headers are shown by flags: Row and Column each control their own panel. The top-left
        /// corner shows only for All. The bottom-left corner follows the row headers.
        /// </summary>
        private void UpdateHeadersVisibility()
        {
            CachedAreRowGroupHeadersFrozen = AreRowGroupHeadersFrozen;
            rowHeaderPanel.Visibility = (HeadersVisibility & HeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed;
            columnHeaderPanel.Visibility = (HeadersVisibility & HeadersVisibility.Column) != 0 ? Visibility.Visible : Visibility.Collapsed;
            topLeftPanel.Visibility = this.HeadersVisibility == HeadersVisibility.All ? Visibility.Visible : Visibility.Collapsed;
            bottomLeftPanel.Visibility = rowHeaderPanel.Visibility;
        }

        /// <summary>
        /// Gets or sets a value indicating whether rows are grouped to form a frozen pane. 
        /// </summary>
        public bool AreRowGroupHeadersFrozen
        {
            get { return (bool)GetValue(AreRowGroupHeadersFrozenProperty); }
            set { SetValue(AreRowGroupHeadersFrozenProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that defines the smallest possible <see cref="Column.Width"/> in the grid.
        /// </summary>
        /// <value>The value of this property must be greater than 0.</value>
        public double MinColumnWidth
        {
            get { return (double)this.GetValue(MinColumnWidthProperty); }
            set { this.SetValue(MinColumnWidthProperty, value); }
        }

        private static void OnMinColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as C1FlexGrid;
            grid.Columns.MinSize = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value that defines the largest possible <see cref="Column.Width"/> in the grid.
        /// </summary>
        /// <value>The value of this property must be greater than 0.</value>
        public double MaxColumnWidth
        {
            get { return (double)this.GetValue(MaxColumnWidthProperty); }
            set { this.SetValue(MaxColumnWidthProperty, value); }
        }

        private static void OnMaxColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as C1FlexGrid;
            grid.Columns.MaxSize = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value indicating the smallest value to which a row's height can adjust.
        /// </summary>
        /// <value>The value of this property must be greater than 0.</value>
        public double MinRowHeight
        {
            get { return (double)GetValue(MinRowHeightProperty); }
            set { SetValue(MinRowHeightProperty, value); }
        }

        private static void OnMinRowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as C1FlexGrid;
            grid.Rows.MinSize = (double)e.NewValue;
                // Header and footer rows get the same minimum height as data rows. The maximum is
                // set on data rows only.
                grid.ColumnHeaders.Rows.MinSize = (double)e.NewValue;
                grid.ColumnFooters.Rows.MinSize = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value indicating the greatest value to which a row's height can adjust.
        /// </summary>
        /// <value>The value of this property must be greater than 0.</value>
        public double MaxRowHeight
        {
            get { return (double)GetValue(MaxRowHeightProperty); }
            set { SetValue(MaxRowHeightProperty, value); }
        }

        private static void OnMaxRowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as C1FlexGrid;
            grid.Rows.MaxSize = (double)e.NewValue;
        }

        /// <summary>
        /// Gets or sets the data template used to display the content of the details section for rows.
        /// </summary>
        public DataTemplate RowDetailsTemplate
        {
            get { return (DataTemplate)GetValue(RowDetailsTemplateProperty); }
            set { SetValue(RowDetailsTemplateProperty, value); }
        }

        internal DataTemplate CachedRowDetailsTemplate
        {
            get { return rowDetailsTemplate; }
            set { rowDetailsTemplate = value; }
        }

        internal DataGridRowDetailsVisibilityMode CachedRowDetailsVisibilityMode
        {
            get { return rowDetailsVisibility; }
            set { rowDetailsVisibility = value; }
        }

        private static void OnRowDetailsTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1FlexGrid)d).ApplyRowDetailsSettings();
        }

        /// <summary>
        /// Both values are copied into the cache before the rows are rebuilt, because the rebuild
        /// reads them.
        /// </summary>
        private void ApplyRowDetailsSettings()
        {
            this.CachedRowDetailsVisibilityMode = this.RowDetailsVisibilityMode;
            this.CachedRowDetailsTemplate = this.RowDetailsTemplate;
            // A details template widens the row header to 36 so there is room next to the rows.
            if (this.CachedRowDetailsTemplate != null) 
                this.rowHeaderPanel.Columns.DefaultSize = 36;
            RebuildRows(false);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the details section of rows is hidden or visible.
        /// </summary>
        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get { return (DataGridRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityModeProperty); }
            set { SetValue(RowDetailsVisibilityModeProperty, value); }
        }


        private static void OnRowDetailsVisibilityModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as C1FlexGrid;
            // Every mode other than Visible collapses the details, including VisibleWhenSelected.
            // Only rows that have details are changed.
            bool isCollapsed = (DataGridRowDetailsVisibilityMode)e.NewValue != DataGridRowDetailsVisibilityMode.Visible;
            for (var i = 0; i < grid.Rows.Count; i++)
            {
                var detailedRow = grid.Rows[i] as RowWithDetails;
                if (detailedRow != null) detailedRow.IsCollapsed = isCollapsed;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the row details section is frozen.
        /// </summary>
        public bool AreRowDetailsFrozen
        {
            get { return (bool)GetValue(AreRowDetailsFrozenProperty); }
            set { SetValue(AreRowDetailsFrozenProperty, value); }
        }

        private static void OnAreRowDetailsFrozenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).CachedAreRowDetailsFrozen = (bool)e.NewValue;
            ((C1FlexGrid)d).InvalidateArrange();
        }

        #endregion

        #region ** Misc

        /// <summary>
        /// Registers a grid property. When invalidateMetadata is true, every change to it redraws
        /// the grid through Invalidate.
        /// </summary>
        private static DependencyProperty RegisterInvalidatingProperty(string name, Type propertyType, bool invalidateMetadata, object defaultValue)
        {
            PropertyMetadata md = invalidateMetadata ? new PropertyMetadata(defaultValue, OnInvalidatingPropertyChanged) : new PropertyMetadata(defaultValue);
            return DependencyProperty.Register(name, propertyType, typeof(C1FlexGrid), md);
        }

        private static DependencyProperty RegisterInvalidatingPropertyWithoutDefault(string name, Type propertyType, bool invalidateMetadata)
        {
            // Without invalidation no metadata is passed, so the property takes the default value
            // of its type.
            PropertyMetadata md = invalidateMetadata ? new PropertyMetadata(OnInvalidatingPropertyChanged) : null;
            return DependencyProperty.Register(name, propertyType, typeof(C1FlexGrid), md);
        }

        private static void OnInvalidatingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1FlexGrid).Invalidate();
        }

        /// <summary>
        /// Refreshes the cached styles and brushes and invalidates the grid panels.
        /// </summary>
        public void Invalidate()
        {
            // The default mask leaves out Bit7, so the bottom-right cell is not recreated.
            InvalidateRegions(BitFlags.LowerSevenBits);
        }

        #region Invalidate helpers
        internal Brush CachedBackgroundBrush
        {
            get { return cellBackgroundBrush; }
            set { cellBackgroundBrush = value; }
        }
        internal Brush CachedForegroundBrush
        {
            get { return headerBackgroundBrush; }
            set { headerBackgroundBrush = value; }
        }
        internal Brush CachedGroupRowForegroundBrush
        {
            get { return footerBackgroundBrush; }
            set { footerBackgroundBrush = value; }
        }
        internal Brush CachedGroupRowBackgroundBrush
        {
            get { return frozenBackgroundBrush; }
            set { frozenBackgroundBrush = value; }
        }
        internal Brush CachedRowBackgroundBrush
        {
            get { return selectionBrush; }
            set { selectionBrush = value; }
        }
        internal Brush CachedAlternatingRowBackgroundBrush
        {
            get { return selectionBorderBrush; }
            set { selectionBorderBrush = value; }
        }
        internal Brush CachedGridLinesBrush
        {
            get { return hoverBrush; }
            set { hoverBrush = value; }
        }
        internal Brush CachedColumnHeaderBackgroundBrush
        {
            get { return focusBrush; }
            set { focusBrush = value; }
        }
        internal Brush CachedColumnHeaderSelectedBackgroundBrush
        {
            get { return gridLineBrush; }
            set { gridLineBrush = value; }
        }
        internal Brush CachedRowHeaderBackgroundBrush
        {
            get { return dragIndicatorBrush; }
            set { dragIndicatorBrush = value; }
        }
        internal Brush CachedRowHeaderSelectedBackgroundBrush
        {
            get { return alternateRowBrush; }
            set { alternateRowBrush = value; }
        }
        internal Brush CachedHeaderGridLinesBrush
        {
            get { return newRowBrush; }
            set { newRowBrush = value; }
        }
        internal GridLinesVisibility CachedGridLinesVisibility
        {
            get { return gridLinesMode; }
            set { gridLinesMode = value; }
        }
        internal AllowMerging CachedAllowMerging
        {
            get { return allowMergingMode; }
            set { allowMergingMode = value; }
        }
        internal Brush CachedNewRowBackgroundBrush
        {
            get { return outlineBrush; }
            set { outlineBrush = value; }
        }
        internal bool CachedAreRowGroupHeadersFrozen
        {
            get { return isSyncingScroll; }
            set { isSyncingScroll = value; }
        }
        internal bool CachedAreRowDetailsFrozen
        {
            get { return isAutoSizing; }
            set { isAutoSizing = value; }
        }

        /// <summary>
        /// Invalidates the grid. If <c>True</c>, all regions are invalidated, including the bottom-right cell;<br/>
        /// if <c>False</c>, all regions except the bottom-right cell are invalidated.
        /// </summary>
        /// <param name="allCells">True to invalidate all regions, False to skip the bottom-right cell.</param>
        public void Invalidate(bool allCells)
        {
            if (allCells)
                InvalidateRegions(BitFlags.AllBits);
            else
                InvalidateRegions(BitFlags.LowerSevenBits);
        }

        /// <summary>
        /// Refreshes cached brushes and settings and redraws the regions chosen by the bits: 0
        /// column headers, 1 row headers, 2 styles, 3 brushes, 4 footers, 5 top-left, 6
        /// bottom-left, 7 bottom-right. Before the template is applied (_root null) it does
        /// nothing.
        /// </summary>
        internal void InvalidateRegions(BitFlags state = BitFlags.AllBits)
        {
            if (_root != null)
            {
                var upd_colHdr = (state & BitFlags.Bit0) == BitFlags.Bit0;
                var upd_rowHdr = (state & BitFlags.Bit1) == BitFlags.Bit1;
                var upd_style = (state & BitFlags.Bit2) == BitFlags.Bit2;
                var upd_brush = (state & BitFlags.Bit3) == BitFlags.Bit3;
                var upd_cells = upd_style | upd_brush;
                var upd_footer = (state & BitFlags.Bit4) == BitFlags.Bit4;
                var upd_topleftHdr = (state & BitFlags.Bit5) == BitFlags.Bit5;
                var upd_btmleftHdr = (state & BitFlags.Bit6) == BitFlags.Bit6;
                var upd_btmRight = (state & BitFlags.Bit7) == BitFlags.Bit7;


                if (upd_cells)
                {
                    // The order matters because later fallbacks read earlier cached values. Row
                    // background falls back to Background; group, new and alternating row
                    // backgrounds fall back to the row background; group foreground falls back to
                    // Foreground.
                    this.CachedRowDetailsVisibilityMode = this.RowDetailsVisibilityMode;
                    this.CachedBackgroundBrush = this.Background;
                    this.CachedForegroundBrush = this.Foreground;
                    this.CachedGroupRowForegroundBrush = this.GroupRowForeground ?? this.CachedForegroundBrush;
                    this.CachedRowBackgroundBrush = this.RowBackground ?? this.CachedBackgroundBrush;
                    this.CachedGroupRowBackgroundBrush = this.GroupRowBackground ?? CachedRowBackgroundBrush;
                    this.CachedNewRowBackgroundBrush = this.NewRowBackground ?? this.CachedRowBackgroundBrush;
                    this.CachedGridLinesBrush = this.GridLinesBrush;
                    this.CachedAlternatingRowBackgroundBrush = this.AlternatingRowBackground ?? this.CachedRowBackgroundBrush;
                    this.CachedHeaderGridLinesBrush = this.HeaderGridLinesBrush;
                    this.CachedGridLinesVisibility = this.GridLinesVisibility;
                    this.CachedAllowMerging = this.AllowMerging;
                }

                if (upd_colHdr)
                {
                    this.CachedColumnHeaderBackgroundBrush = this.ColumnHeaderBackground;
                    this.CachedColumnHeaderSelectedBackgroundBrush = this.ColumnHeaderSelectedBackground;
                }

                if (upd_rowHdr)
                {
                    this.CachedRowHeaderBackgroundBrush = this.RowHeaderBackground;
                    this.CachedRowHeaderSelectedBackgroundBrush = this.RowHeaderSelectedBackground;
                }
                // These two flags are cached on every call, whatever the mask.
                CachedAreRowGroupHeadersFrozen = this.AreRowGroupHeadersFrozen;
                CachedAreRowDetailsFrozen = this.AreRowDetailsFrozen;
                // Without a full column header refresh, only the sort symbols are redrawn, so sort
                // changes still show.
                if (upd_colHdr)
                    columnHeaderPanel.Invalidate();
                else
                    columnHeaderPanel.InvalidateCells(CellRange.Empty, GridPanel.InvalidateTarget.SortSymbols);
                if (upd_rowHdr)
                    rowHeaderPanel.InvalidateCells(CellRange.Empty, (GridPanel.InvalidateTarget)(upd_brush ? 7 : 5));
                if (upd_cells)
                    cellPanel.InvalidateCells(CellRange.Empty, (GridPanel.InvalidateTarget)(upd_brush ? 7 : 5));
                if (upd_topleftHdr)
                    topLeftPanel.Invalidate();
                if (upd_footer)
                    columnFooterPanel.Invalidate();
                if (upd_btmleftHdr)
                    bottomLeftPanel.Invalidate();
                if (upd_btmRight)
                    RecreateBottomRightCell();

                // Aggregates are computed again whenever cells or footers are refreshed, so
                // footers match the current data.
                if (upd_cells | upd_footer)
                {
                    this.ResetColumnAggregates(null, false);
                }
            }
        }

        /// <summary>
        /// Invalidates the specified area of grid.
        /// </summary>
        /// <param name="rng">CellRange value where invalidation to be applied is mentioned.</param>
        public void Invalidate(CellRange rng)
        {
            cellPanel.Invalidate(rng);
        }
        #endregion

        #endregion

        #region ** saving

        /// <summary>
        /// Saves the grid to a stream in the specified format and encoding.
        /// </summary>
        /// <param name="sw">The stream where the grid will be saved.</param>
        /// <param name="format">The file format.</param>
        /// <param name="options">The save options.</param>
        public void Save(StreamWriter sw, FileFormat format, SaveOptions options)
        {
            // Formats not listed here write nothing.
            switch (format)
            {
                case FileFormat.Csv:
                    var listSeparator = GetCulture().TextInfo.ListSeparator;
                    // The arguments are: separator, text to escape, replacement, cell format. CSV
                    // uses the culture's list separator and quotes each cell with quotes doubled,
                    // so a"b is written as "a""b". Text uses tabs and turns tabs inside cells into
                    // spaces.
                    WriteRows(sw, options, listSeparator, "\"", "\"\"", "\"{0}\"");
                    break;
                case FileFormat.Text:
                    WriteRows(sw, options, "\t", "\t", " ", "{0}");
                    break;
                case FileFormat.Html:
                    WriteHtmlTable(sw, options);
                    break;
            }
        }

        /// <summary>
        /// Saves the grid to a stream in the specified format and encoding.
        /// </summary>
        /// <param name="stream">The stream where the grid will be saved.</param>
        /// <param name="format">The file format.</param>
        /// <param name="encoding">The text encoding.</param>
        /// <param name="options">The save options.</param>
        public void Save(Stream stream, FileFormat format, Encoding encoding, SaveOptions options)
        {
            // The writer is not disposed, so the caller's stream stays open. The data is flushed
            // at the end of WriteRows.
            var sw = new StreamWriter(stream, encoding);
            Save(sw, format, options);
        }

        /// <summary>
        /// Saves the grid to a stream in the specified format.
        /// </summary>
        /// <param name="stream">The stream where the grid will be saved.</param>
        /// <param name="format">The file format.</param>
        /// <param name="options">The save options.</param>
        public void Save(Stream stream, FileFormat format, SaveOptions options)
        {
            Save(stream, format, Encoding.UTF8, options);
        }

        /// <summary>
        /// Saves the grid to a stream in the specified format.
        /// </summary>
        /// <param name="stream">The stream where the grid will be saved.</param>
        /// <param name="format">The file format.</param>
        public void Save(Stream stream, FileFormat format)
        {
            // Headers are saved according to what is shown. HeadersVisibility None saves formatted
            // cells only.
            var options = SaveOptions.Formatted;
            switch (HeadersVisibility)
            {
                case C1.WPF.FlexGrid.HeadersVisibility.All:
                    options |= SaveOptions.SaveHeaders;
                    break;
                case C1.WPF.FlexGrid.HeadersVisibility.Column:
                    options |= SaveOptions.SaveColumnHeaders;
                    break;
                case C1.WPF.FlexGrid.HeadersVisibility.Row:
                    options |= SaveOptions.SaveRowHeaders;
                    break;
            }
            Save(stream, format, options);
        }

        /// <summary>
        /// Saves the grid to a file on the hard disk using the specified name, text encoding and file format.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="format">The file format.</param>
        /// <param name="encoding">The text encoding.</param>
        /// <param name="options">The save options.</param>
        public void Save(string fileName, FileFormat format, Encoding encoding, SaveOptions options)
        {
            // FileMode.Create replaces any existing file.
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                Save(fs, format, encoding, options);
            }
        }

        /// <summary>
        /// Saves the grid to a file on the hard disk using the specified name and file format.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="format">The file format.</param>
        /// <param name="options">The save options.</param>
        public void Save(string fileName, FileFormat format, SaveOptions options)
        {
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                Save(fs, format, options);
            }
        }

        /// <summary>
        /// Saves the grid to a file on the hard disk using the specified name and file format.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="format">The file format.</param>
        public void Save(string fileName, FileFormat format)
        {
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                Save(fs, format);
            }
        }

        /// <summary>
        /// Writes column headers, then cells, then footers, one text line per grid row. args holds
        /// separator, text to escape, replacement and cell format, in that order.
        /// </summary>
        void WriteRows(StreamWriter sw, SaveOptions options, params string[] args)
        {
            bool colHeaders = (options & SaveOptions.SaveColumnHeaders) != 0;
            bool colFooters = (options & SaveOptions.SaveColumnFooters) != 0;
            bool rowHeaders = (options & SaveOptions.SaveRowHeaders) != 0;

            // column headers
            if (colHeaders)
            {
                for (int i = 0; i < ColumnHeaders.Rows.Count; i++)
                {
                    var sb = new StringBuilder();
                    if (rowHeaders)
                        AppendPanelLine(sb, TopLeftCells, i, options, args);
                    AppendPanelLine(sb, ColumnHeaders, i, options, args);
                    if (sb.Length > 0)
                        sw.WriteLine(sb.ToString());
                }
            }

            // cells
            CellRange rng = GetSaveRange(options);
            // Detail rows are skipped, but the indexes still refer to Rows, so the saved range is
            // in grid row positions.
            for (int i = rng.Row; i <= rng.Row2; i++)
            {
                // ignore detail rows:
                if (Rows[i] is DetailRow)
                    continue;

                var sb = new StringBuilder();
                if (rowHeaders)
                    AppendPanelLine(sb, RowHeaders, i, options, args);
                AppendPanelLine(sb, Cells, i, options, args, rng.Column, rng.Column2);
                if (sb.Length > 0)
                    sw.WriteLine(sb.ToString());
            }

            // column footers
            if (colFooters)
            {
                for (int i = 0; i < ColumnFooters.Rows.Count; i++)
                {
                    var sb = new StringBuilder();
                    if (rowHeaders)
                        AppendPanelLine(sb, BottomLeftCells, i, options, args);
                    AppendPanelLine(sb, ColumnFooters, i, options, args);
                    if (sb.Length > 0)
                        sw.WriteLine(sb.ToString());
                }
            }

            // done
            sw.Flush();
        }

        bool IsRowEmpty(int r, bool formatted, bool visibleOnly)
        {
            for (int c = 0; c < Cells.Columns.Count; c++)
            {
                if (GetCellText(Cells, r, c, formatted, visibleOnly).Length > 0)
                    return false;
            }
            return true;
        }
        bool IsColumnEmpty(int c, bool formatted, bool visibleOnly)
        {
            for (int r = 0; r < Cells.Rows.Count; r++)
            {
                if (GetCellText(Cells, r, c, formatted, visibleOnly).Length > 0)
                    return false;
            }
            return true;
        }
        CellRange GetSaveRange(SaveOptions options)
        {
            // get initial range
            var rng = new CellRange(0, 0, Cells.Rows.Count - 1, Cells.Columns.Count - 1);
            // When every row is empty, neither search finds a row and the range keeps all rows.
            // The same holds for columns.
            bool noRows = (options & SaveOptions.ExcludeEmptyRows) != 0;
            bool noCols = (options & SaveOptions.ExcludeEmptyColumns) != 0;
            bool visible = (options & SaveOptions.VisibleColumns) != 0;
            bool formatted = (options & SaveOptions.Formatted) != 0;

            // get actual number of rows
            if (noRows)
            {
                for (int i = 0; i < Cells.Rows.Count; i++)
                {
                    if (!IsRowEmpty(i, formatted, visible))
                    {
                        rng.Row = i;
                        break;
                    }
                }
                // The backward search stops at the first non-empty row, so empty rows inside the
                // range are kept.
                for (int i = Cells.Rows.Count - 1; i >= rng.Row; i--)
                {
                    if (!IsRowEmpty(i, formatted, visible))
                    {
                        rng.Row2 = i;
                        break;
                    }
                }
            }
            // get actual number of columns
            if (noCols)
            {
                for (int i = 0; i < Cells.Columns.Count; i++)
                {
                    if (!IsColumnEmpty(i, formatted, visible))
                    {
                        rng.Column = i;
                        break;
                    }
                }
                for (int i = Cells.Columns.Count - 1; i >= rng.Column; i--)
                {
                    if (!IsColumnEmpty(i, formatted, visible))
                    {
                        rng.Column2 = i;
                        break;
                    }
                }
            }

            // save range
            return rng;
        }

        /// <summary>
        /// Appends one row of a panel to sb. rngMax -1 means through the last column. The separator
        /// goes only between cells, so row header cells and data cells continue on the same line.
        /// </summary>
        void AppendPanelLine(StringBuilder sb, GridPanel panel, int rowIndex, SaveOptions options, string[] args, int rngMin = 0, int rngMax = -1)
        {
            // ignore rows with no height
            if ((options & SaveOptions.VisibleRows) != 0 && panel.Rows[rowIndex].ActualHeight == 0)
                return;

            int cols = 0;
            bool formatted = (options & SaveOptions.Formatted) != 0;
            bool visible = (options & SaveOptions.VisibleColumns) != 0;
            if (rngMax < 0)
                rngMax = panel.Columns.Count - 1;
            // get a row
            for (int c = rngMin; c <= rngMax; c++)
            {
                // With VisibleColumns, zero-width (hidden) columns are left out.
                if (visible && panel.Columns[c].ActualWidth == 0)
                    continue;
                if (cols > 0 || sb.Length > 0)
                    sb.Append(args[0]);
                var text = GetCellText(panel, rowIndex, c, formatted, visible);
                text = text.Replace(args[1], args[2]);
                sb.AppendFormat(args[3], text);
                cols++;
            }
            // A row of empty cells in text format may add nothing to sb. A space is appended so the
            // caller still writes the line and the row count stays the same.
            if (cols > 0 && sb.Length == 0)
                sb.Append(' ');
        }
        /// <summary>
        /// Provide suppport for <b>Saving</b>
        /// </summary>
        /// <param name="panel">GridPanel instance on which save operation has to be performed</param>
        /// <param name="rowIndex">Row-Index of Cell for save</param>
        /// <param name="columnIndex">Column-Index of Cell for save</param>
        /// <param name="formatted">Weather value should save formatted or not</param>
        /// <param name="visibleOnly">Weather value should save Visible Cells only or not.</param>
        /// <returns></returns>
        string GetCellText(GridPanel panel, int rowIndex, int columnIndex, bool formatted, bool visibleOnly)
        {
            // get text value
            var val = panel[rowIndex, columnIndex];
            // Group rows have no cell value, so their header text is written in the first column,
            // or the first visible column when only visible cells are saved.
            if (val == null && panel.CellType == CellType.Cell)
            {
                if (visibleOnly == false && columnIndex == 0 || visibleOnly && columnIndex == panel.Columns.FirstVisibleIndex)
                {
                    var groupRow = panel.Rows[rowIndex] as GroupRow;
                    if (groupRow != null)
                    {
                        val = (string)ResolveGroupHeaderConverter().Convert(null, typeof(string), groupRow, panel.Grid.GetCulture());
                        if (val != null)
                            return val.ToString();
                        return string.Empty;
                    }
                }
            }

            // if empty and at top-left, get binding (colname)
            if (val == null && panel.CellType == CellType.ColumnHeader && rowIndex == 0)
            {
                // An empty first header row falls back to the column header or its bound property
                // name.
                val = GetColumnHeaderText(columnIndex);
            }

            // apply formatting
            if (formatted)
            {
                // we only store dates and numbers formatted, most of those use CellFactory
                if (panel.CellType == CellType.Cell ||
                    panel.CellType == CellType.ColumnFooter)
                {
                    var row = panel.Rows[rowIndex];
                    var col = panel.Columns[columnIndex];
                    // Formatted output reads only data and footer cells again. Header text stays
                    // as found.
                    val = row.GetDataFormatted(col);
                }
            }
            if (val == null)
                return string.Empty;
            return val.ToString();
        }

        /// <summary>
        /// Returns the column's header, or its bound property name when the header is null or
        /// empty.
        /// </summary>
        string GetColumnHeaderText(int columnIndex)
        {
            var col = this.Columns[columnIndex];
            var header = col.Header;
            if (!string.IsNullOrEmpty(header))
                return header;
            return col.BoundPropertyName;
        }
        #endregion
    }
}
