using C1.Util;
using C1.WPF.C1DataGridLocalization;
using C1.WPF.Core;
using C1.WPF.DataGrid.Dialogs;
using C1.WPF.DataGrid.Filter;
using C1.WPF.DataGrid.Resources;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
namespace C1.WPF.DataGrid
{
    public partial class C1DataGrid : Control, ISupportInitialize, INotifyPropertyChanged
    {
        #region GridLinesVisibility

        /// <summary>
        /// WPF runs static callbacks like this one only when the effective value really changes, so
        /// assigning the same value again never reaches the instance method. The callback only
        /// unpacks the old value and passes it on to the instance handler.
        /// </summary>
        private static void OnHeadersVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The cast with as yields null for any sender that is not a C1DataGrid, so the call
            // below relies on the callback firing only for grid instances.
            C1DataGrid grid = sender as C1DataGrid;
            // OldValue holds the metadata default on the first change. Unboxing needs that boxed
            // value to be exactly this enum type, or it throws InvalidCastException.
            DataGridHeadersVisibility oldValue = (DataGridHeadersVisibility)args.OldValue;

            grid.OnHeadersVisibilityChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value that specifies which grid lines are show between cells.
        /// </summary>
        public DataGridGridLinesVisibility GridLinesVisibility
        {
            get { return (DataGridGridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            // Keep this setter to a bare SetValue call. XAML and bindings set the dependency
            // property directly and skip this wrapper, so any extra logic added here would not run
            // for them. The same holds for every wrapper in this class.
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

        private static void OnGridLinesVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridGridLinesVisibility oldValue = (DataGridGridLinesVisibility)args.OldValue;

            grid.OnGridLinesVisibilityChanged(oldValue);
        }

        #endregion GridLinesVisibility

        #region NewRowVisibility

        private static void OnNewRowVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridNewRowVisibility oldValue = (DataGridNewRowVisibility)args.OldValue;
            grid.OnNewRowVisibilityChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets if new row showed in the end of he grid
        /// </summary>
        public DataGridNewRowVisibility NewRowVisibility
        {
            get { return (DataGridNewRowVisibility)GetValue(NewRowVisibilityProperty); }
            set { SetValue(NewRowVisibilityProperty, value); }
        }

        #endregion NewRowVisibility

        #region ShowFluidMouseOver

        private static void OnShowFluidMouseOverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // Unboxing to bool requires the registered default to be a boxed bool such as false.
            // Any other boxed type throws here.
            bool oldValue = (bool)args.OldValue;
            grid.OnShowFluidMouseOverChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether the grid shows fluid mouse over.
        /// </summary>
        public bool ShowFluidMouseOver
        {
            get { return (bool)GetValue(ShowFluidMouseOverProperty); }
            set { SetValue(ShowFluidMouseOverProperty, value); }
        }

        #endregion ShowFluidMouseOver

        #region ShowValidationIndicators

        private static void OnShowValidationIndicatorsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            bool oldValue = (bool)args.OldValue;

            grid.OnUpdateRowsFlagChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether the grid shows indicator when the data is invalid.
        /// </summary>
        public bool ShowValidationIndicators
        {
            get { return (bool)GetValue(ShowValidationIndicatorsProperty); }
            set { SetValue(ShowValidationIndicatorsProperty, value); }
        }

        #endregion ShowValidationIndicators

        #region ShowVerticalFreezingSeparator

        private static void OnShowVerticalFreezingSeparatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridColumnFreezing oldValue = (DataGridColumnFreezing)args.OldValue;

            grid.OnFreezingModeChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets when the grid shows separator between frozen and non-frozen columns.
        /// </summary>
        public DataGridColumnFreezing ShowVerticalFreezingSeparator
        {
            get { return (DataGridColumnFreezing)GetValue(ShowVerticalFreezingSeparatorProperty); }
            set { SetValue(ShowVerticalFreezingSeparatorProperty, value); }
        }

        #endregion ShowVerticalFreezingSeparator

        #region ShowGroupingPanel

        private static void OnShowGroupingPanelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            bool oldValue = (bool)args.OldValue;
            grid.OnGroupingPanelFlagChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether the grouping panel is shown.
        /// </summary>
        public bool ShowGroupingPanel
        {
            get { return (bool)GetValue(ShowGroupingPanelProperty); }
            set { SetValue(ShowGroupingPanelProperty, value); }
        }

        #endregion ShowGroupingPanel

        #region VerticalScrollBarVisibility

        private static void OnVerticalScrollBarVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            ScrollBarVisibility oldValue = (ScrollBarVisibility)args.OldValue;
            grid.OnVerticalScrollBarVisibilityChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a vertical ScrollBar should be (fully) visible, partially visible or not displayed during the display of DataGrid.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        #endregion VerticalScrollBarVisibility

        #region HorizontalScrollBarVisibility

        private static void OnHorizontalScrollBarVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            ScrollBarVisibility oldValue = (ScrollBarVisibility)args.OldValue;

            grid.OnHorizontalScrollBarVisibilityChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a horizontal ScrollBar should be (fully) visible, partially visible or not displayed during the display of DataGrid.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        #endregion HorizontalScrollBarVisibility

        #region ColumnWidth

        private static void OnColumnWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // DataGridLength is a struct, so this is an unboxing conversion. The stored value,
            // default included, must be a DataGridLength and not, for example, a double.
            DataGridLength oldValue = (DataGridLength)args.OldValue;
            grid.OnColumnWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the default width for the columns.
        /// </summary>
        public DataGridLength ColumnWidth
        {
            get { return (DataGridLength)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        #endregion ColumnWidth

        #region MinColumnWidth

        private static void OnMinColumnWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // Unboxing needs a boxed double. A default written as an int literal (0 rather than
            // 0.0) would be a boxed int and throw InvalidCastException on the first change.
            double oldValue = (double)args.OldValue;

            grid.OnMinColumnWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum width for the columns.
        /// </summary>
        public double MinColumnWidth
        {
            get { return (double)GetValue(MinColumnWidthProperty); }
            set { SetValue(MinColumnWidthProperty, value); }
        }

        #endregion MinColumnWidth

        #region MaxColumnWidth

        private static void OnMaxColumnWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnMaxColumnWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the maximum width for the columns.
        /// </summary>
        public double MaxColumnWidth
        {
            get { return (double)GetValue(MaxColumnWidthProperty); }
            set { SetValue(MaxColumnWidthProperty, value); }
        }

        #endregion MaxColumnWidth

        #region IndentWidth

        private static void OnIndentWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnFrozenColumnsWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the indent width for the columns in GroupColumnHeader.
        /// </summary>
        public double IndentWidth
        {
            get { return (double)GetValue(IndentWidthProperty); }
            set { SetValue(IndentWidthProperty, value); }
        }

        #endregion IndentWidth

        #region LeadingColumnWidth

        /// <summary>
        /// Gets or sets the witdh of the column headers in the GroupColumnHeader.
        /// </summary>
        public DataGridLength LeadingColumnWidth
        {
            get { return (DataGridLength)GetValue(LeadingColumnWidthProperty); }
            set { SetValue(LeadingColumnWidthProperty, value); }
        }

        /// <summary>
        /// Occurs when the LeadingColumnWidth property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DataGridLength>> LeadingColumnWidthChanged
        {
            // This event has no field of its own and goes through columnWidthChangedHandler.
            // Delegate += builds a new combined delegate. Removing a handler that was never added
            // leaves the list unchanged.
            add { columnWidthChangedHandler += value; }
            remove { columnWidthChangedHandler -= value; }
        }

        /// <summary>
        /// This callback both updates the grid and raises LeadingColumnWidthChanged. It is the only
        /// path that raises that event.
        /// </summary>
        private static void OnLeadingColumnWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as C1DataGrid;
            var oldValue = (DataGridLength)args.OldValue;

            // The grid handles the change before the event is raised, so subscribers run after
            // OnLeadingColumnWidthChanged has already processed the new width.
            grid.OnLeadingColumnWidthChanged(oldValue);

            // The event fires only when a handler is attached and isHeaderVisible is true.
            // Otherwise the change is still applied above but no notification goes out. Both
            // values come from args, so a width changing from Auto to 100 reports OldValue Auto
            // and NewValue 100.
            if (grid.columnWidthChangedHandler != null && grid.isHeaderVisible)
                grid.columnWidthChangedHandler(grid, new PropertyChangedEventArgs<DataGridLength>() { OldValue = (DataGridLength)args.OldValue, NewValue = (DataGridLength)args.NewValue });
        }

        #endregion LeadingColumnWidth

        #region ColumnHeaderHeight

        private static void OnColumnHeaderHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnColumnHeaderHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the height of column headers in grid.
        /// </summary>
        public double ColumnHeaderHeight
        {
            get { return (double)GetValue(ColumnHeaderHeightProperty); }
            set { SetValue(ColumnHeaderHeightProperty, value); }
        }

        #endregion ColumnHeaderHeight

        #region RowHeight

        private static void OnRowHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridLength oldValue = (DataGridLength)args.OldValue;

            grid.OnRowHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the height for rows
        /// </summary>
        public DataGridLength RowHeight
        {
            get { return (DataGridLength)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        #endregion RowHeight

        #region GroupRowHeight

        private static void OnGroupRowHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridLength oldValue = (DataGridLength)args.OldValue;

            grid.OnGroupRowHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the height for grouping rows
        /// </summary>
        public DataGridLength GroupRowHeight
        {
            get { return (DataGridLength)GetValue(GroupRowHeightProperty); }
            set { SetValue(GroupRowHeightProperty, value); }
        }

        #endregion GroupRowHeight

        #region GroupRowPosition

        private static void OnGroupRowPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridGroupRowPosition oldValue = (DataGridGroupRowPosition)args.OldValue;

            grid.OnGroupRowPositionChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the position of DataGroup.
        /// </summary>
        public DataGridGroupRowPosition GroupRowPosition
        {
            get { return (DataGridGroupRowPosition)GetValue(GroupRowPositionProperty); }
            set { SetValue(GroupRowPositionProperty, value); }
        }

        #endregion GroupRowPosition

        #region MinRowHeight

        private static void OnMinRowHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnMinRowHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum row height.
        /// </summary>
        public double MinRowHeight
        {
            get { return (double)GetValue(MinRowHeightProperty); }
            set { SetValue(MinRowHeightProperty, value); }
        }

        #endregion MinRowHeight

        #region MaxRowHeight

        private static void OnMaxRowHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnMaxRowHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the maximum row height.
        /// </summary>
        public double MaxRowHeight
        {
            get { return (double)GetValue(MaxRowHeightProperty); }
            set { SetValue(MaxRowHeightProperty, value); }
        }

        #endregion MaxRowHeight

        #region RowHeaderWidth

        private static void OnRowHeaderWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnRowHeaderWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the witdh of the rows headers.
        /// </summary>
        public double RowHeaderWidth
        {
            get { return (double)GetValue(RowHeaderWidthProperty); }
            set { SetValue(RowHeaderWidthProperty, value); }
        }

        #endregion RowHeaderWidth

        #region VerticalFreezingSeparatorWidth

        private static void OnVerticalFreezingSeparatorWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            double oldValue = (double)args.OldValue;

            grid.OnCellSpacingChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the witdh of the VerticalFreezingSeparator.
        /// </summary>
        public double VerticalFreezingSeparatorWidth
        {
            get { return (double)GetValue(VerticalFreezingSeparatorWidthProperty); }
            set { SetValue(VerticalFreezingSeparatorWidthProperty, value); }
        }

        #endregion VerticalFreezingSeparatorWidth

        #region FrozenColumnCount

        /// <summary>
        /// Unlike the other callbacks, this one calls no instance method. Its whole effect is the
        /// FrozenColumnCountChanged notification below.
        /// </summary>
        private static void OnFrozenColumnCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as C1DataGrid;
            // Nothing happens here unless a handler is attached and isGroupingVisible is true.
            // Changing the count from 0 to 2 in that state reports OldValue 0 and NewValue 2.
            if (grid.frozenColumnCountChangedHandler != null && grid.isGroupingVisible)
                grid.frozenColumnCountChangedHandler(grid, new PropertyChangedEventArgs<int>() { OldValue = (int)args.OldValue, NewValue = (int)args.NewValue });
        }

        /// <summary>
        /// Gets or sets the number of the frozen columns.
        /// </summary>
        public int FrozenColumnCount
        {
            get { return (int)GetValue(FrozenColumnCountProperty); }
            set { SetValue(FrozenColumnCountProperty, value); }
        }

        /// <summary>
        /// Occurs when the FrozenColumnCount property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FrozenColumnCountChanged
        {
            // The custom accessors keep subscribers in frozenColumnCountChangedHandler. That field
            // stays null until the first add, which is why the callback checks it for null before
            // invoking.
            add { frozenColumnCountChangedHandler += value; }
            remove { frozenColumnCountChangedHandler -= value; }
        }

        #endregion FrozenColumnCount

        #region FrozenTopRowsCount

        /// <summary>
        /// Like the frozen column callback, this one only raises FrozenTopRowsCountChanged and has
        /// no other effect.
        /// </summary>
        private static void OnFrozenTopRowsCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as C1DataGrid;
            // Raised only when a handler is attached and isRowsHeaderVisible is true. Old and new
            // counts are unboxed from args, so both must be stored as int.
            if (grid.frozenTopRowsCountChangedHandler != null && grid.isRowsHeaderVisible)
                grid.frozenTopRowsCountChangedHandler(grid, new PropertyChangedEventArgs<int>() { OldValue = (int)args.OldValue, NewValue = (int)args.NewValue });
        }

        /// <summary>
        /// Gets or sets the number of the frozen top rows.
        /// </summary>
        public int FrozenTopRowsCount
        {
            get { return (int)GetValue(FrozenTopRowsCountProperty); }
            set { SetValue(FrozenTopRowsCountProperty, value); }
        }

        /// <summary>
        /// Occurs when the FrozenTopRowsCount property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FrozenTopRowsCountChanged
        {
            add { frozenTopRowsCountChangedHandler += value; }
            remove { frozenTopRowsCountChangedHandler -= value; }
        }

        #endregion FrozenTopRowsCount

        #region FrozenBottomRowsCount

        /// <summary>
        /// This callback only raises FrozenBottomRowsCountChanged and has no other effect.
        /// </summary>
        private static void OnFrozenBottomRowsCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as C1DataGrid;
            // Raised only when a handler is attached and isColumnsHeaderVisible is true. Otherwise
            // the change goes unreported.
            if (grid.frozenBottomRowsCountChangedHandler != null && grid.isColumnsHeaderVisible)
                grid.frozenBottomRowsCountChangedHandler(grid, new PropertyChangedEventArgs<int>() { OldValue = (int)args.OldValue, NewValue = (int)args.NewValue });
        }

        /// <summary>
        /// Gets or sets the number of the frozen bottom rows.
        /// </summary>
        public int FrozenBottomRowsCount
        {
            get { return (int)GetValue(FrozenBottomRowsCountProperty); }
            set { SetValue(FrozenBottomRowsCountProperty, value); }
        }

        /// <summary>
        /// Occurs when the FrozenBottomRowsCount property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FrozenBottomRowsCountChanged
        {
            add { frozenBottomRowsCountChangedHandler += value; }
            remove { frozenBottomRowsCountChangedHandler -= value; }
        }

        #endregion FrozenBottomRowsCount

        #region SelectionMode

        private static void OnSelectionModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            DataGridSelectionMode oldValue = (DataGridSelectionMode)args.OldValue;

            grid.OnSelectionModeChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the selection behavior of DataGridSelection target, see <see cref="DataGridSelectionMode"/>
        /// </summary>
        public DataGridSelectionMode SelectionMode
        {
            get { return (DataGridSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        #endregion SelectionMode

        #region SelectedIndex

        private static void OnSelectedIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // SelectedIndex is an int, so its default must be a boxed int for this unboxing to
            // succeed.
            int oldValue = (int)args.OldValue;

            grid.OnSelectedIndexChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets index of selected item.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        #endregion SelectedIndex

        #region SelectedItem

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // No unboxing happens here. OldValue may be null, for example when nothing was
            // selected before, and that null passes through to the instance handler unchanged.
            object oldValue = args.OldValue;

            grid.OnSelectedItemChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return (object)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion SelectedItem

        #region RowDetailsTemplate

        /// <summary>
        /// Gets or sets a data template that specifies a visual representation of the row details
        /// </summary>
        public DataTemplate RowDetailsTemplate
        {
            get { return (DataTemplate)GetValue(RowDetailsTemplateProperty); }
            set { SetValue(RowDetailsTemplateProperty, value); }
        }

        #endregion RowDetailsTemplate

        #region RowDetailsVisibilityMode

        /// <summary>
        /// Gets or sets a value that specifies when the row details section is visible or collapsed
        /// </summary>
        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get { return (DataGridRowDetailsVisibilityMode)GetValue(RowDetailsVisibilityModeProperty); }
            set { SetValue(RowDetailsVisibilityModeProperty, value); }
        }

        #endregion RowDetailsVisibilityMode

        #region IsLoading

        /// <summary>
        /// Gets or sets a value that specifies whether a loading indicator is displayed instead of the default DataGrid content.
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// Occurs when the IsLoading property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsLoadingChanged
        {
            // Subscribers are held in isLoadingChangedHandler, which stays null while nobody is
            // subscribed.
            add { isLoadingChangedHandler += value; }
            remove { isLoadingChangedHandler -= value; }
        }

        /// <summary>
        /// This callback raises IsLoadingChanged first and then updates the loading visual state.
        /// </summary>
        private static void OnIsLoadingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = sender as C1DataGrid;

            // The event fires only with a handler attached and isFooterVisible true, and it
            // reports the old and new flags from args.
            if (grid.isLoadingChangedHandler != null && grid.isFooterVisible)
                grid.isLoadingChangedHandler(grid, new PropertyChangedEventArgs<bool>() { OldValue = (bool)args.OldValue, NewValue = (bool)args.NewValue });

            // This runs on every IsLoading change, whether or not the event above fired.
            // Subscribers therefore run before the visual state is switched.
            grid.ChangeVisualStateLoading(true);
        }

        #endregion IsLoading

        #region BodyRect

        /// <summary>
        /// Gets screen coordinates/size of the body in grid.
        /// </summary>
        public System.Windows.Rect BodyRect
        {
            get { return (System.Windows.Rect)GetValue(BodyRectProperty); }
            set { SetValue(BodyRectProperty, value); }
        }

        #endregion BodyRect

        #region CurrentColumn

        private static void OnCurrentColumnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // Casting null to a reference type succeeds. When no column was current before,
            // oldValue is null and the instance handler must accept that.
            DataGridColumn oldValue = (DataGridColumn)args.OldValue;
            grid.OnCurrentColumnChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the column to make current in grid.
        /// </summary>
        public DataGridColumn CurrentColumn
        {
            get { return (DataGridColumn)GetValue(CurrentColumnProperty); }
            set { SetValue(CurrentColumnProperty, value); }
        }

        #endregion CurrentColumn

        #region CurrentRow

        private static void OnCurrentRowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // As with CurrentColumn, the previous row can be null, and the cast passes it through
            // without throwing.
            DataGridRow oldValue = (DataGridRow)args.OldValue;

            grid.OnCurrentRowChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the row to make current in grid.
        /// </summary>
        public DataGridRow CurrentRow
        {
            get { return (DataGridRow)GetValue(CurrentRowProperty); }
            set { SetValue(CurrentRowProperty, value); }
        }

        #endregion CurrentRow

        #region ColumnHeaderClickAction

        /// <summary>
        /// Gets or sets the action perormed at a click on the column header.
        /// </summary>
        public DataGridColumnHeaderClickAction ColumnHeaderClickAction
        {
            get { return (DataGridColumnHeaderClickAction)GetValue(ColumnHeaderClickActionProperty); }
            set { SetValue(ColumnHeaderClickActionProperty, value); }
        }

        #endregion ColumnHeaderClickAction

        #region ColumnHeaderOptionsVisibility

        /// <summary>
        /// Gets or sets the visibility of buttons on column headers.
        /// </summary>
        public DataGridOptionsVisibility ColumnHeaderOptionsVisibility
        {
            get { return (DataGridOptionsVisibility)GetValue(ColumnHeaderOptionsVisibilityProperty); }
            set { SetValue(ColumnHeaderOptionsVisibilityProperty, value); }
        }

        #endregion ColumnHeaderOptionsVisibility

        #region VerticalScrollStep

        /// <summary>
        /// Gets or sets the step to use when scrolling.
        /// </summary>
        public DataGridScrollStep VerticalScrollStep
        {
            get { return (DataGridScrollStep)GetValue(VerticalScrollStepProperty); }
            set { SetValue(VerticalScrollStepProperty, value); }
        }

        #endregion VerticalScrollStep

        #region ScrollPreviewRowTemplate

        /// <summary>
        /// Gets or sets the DataTemplate to use to preview the target row when scrolling.
        /// </summary>
        public DataTemplate ScrollPreviewRowTemplate
        {
            get { return (DataTemplate)GetValue(ScrollPreviewRowTemplateProperty); }
            set { SetValue(ScrollPreviewRowTemplateProperty, value); }
        }

        #endregion ScrollPreviewRowTemplate

        #region ScrollMode

        /// <summary>
        /// Gets or sets whether the grid can be scrolled using Pixels or Items.
        /// </summary>
        public DataGridScrollMode ScrollMode
        {
            get { return (DataGridScrollMode)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        #endregion ScrollMode

        #region FiltersCombination

        /// <summary>
        /// Gets or sets whether filter of each column should be AND-ed or OR-ed together.
        /// </summary>
        public DataGridFilterCombination FiltersCombination
        {
            get { return (DataGridFilterCombination)GetValue(FiltersCombinationProperty); }
            set { SetValue(FiltersCombinationProperty, value); }
        }

        #endregion FiltersCombination

        #region RowStyle

        /// <summary>
        /// Gets or sets the Style that is applied to every row in grid.
        /// </summary>
        public Style RowStyle
        {
            get { return (Style)GetValue(RowStyleProperty); }
            set { SetValue(RowStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Style that is applied to new row in grid.
        /// </summary>
        public Style NewRowStyle
        {
            get { return (Style)GetValue(NewRowStyleProperty); }
            set { SetValue(NewRowStyleProperty, value); }
        }

        private static void OnNewRowStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // The previous style is null when none was set before. A plain reference cast keeps
            // that null rather than throwing.
            Style oldValue = (Style)args.OldValue;
            grid.OnRowStyleChanged(oldValue);
        }

        #endregion RowStyle

        #region RowHeaderStyle

        private static void OnRowHeaderStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // Style is a reference type, so a null previous value reaches the instance handler as
            // null.
            Style oldValue = (Style)args.OldValue;
            grid.OnRowHeaderStyleChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the style that is applied to row header cell in grid.
        /// </summary>
        public Style RowHeaderStyle
        {
            get { return (Style)GetValue(RowHeaderStyleProperty); }
            set { SetValue(RowHeaderStyleProperty, value); }
        }

        private static void OnNewRowHeaderStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1DataGrid grid = sender as C1DataGrid;
            // The old style may be null here too, and the handler receives it unchanged.
            Style oldValue = (Style)args.OldValue;
            grid.OnNewRowHeaderStyleChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the style that is applied to new row header cell in grid.
        /// </summary>
        public Style NewRowHeaderStyle
        {
            get { return (Style)GetValue(NewRowHeaderStyleProperty); }
            set { SetValue(NewRowHeaderStyleProperty, value); }
        }

        #endregion RowHeaderStyle
    }
}
