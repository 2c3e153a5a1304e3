/*
 * Declares the shape of a WPF data grid control: the named template parts and visual states its
 * control template is expected to supply, the style target type for each styleable sub-element,
 * and the per-instance fields that hold event handlers, template elements and working state.
 * Template part names live in internal constants that the TemplatePart attributes reuse, so the
 * metadata and the code share one spelling. Dependency property identifiers are declared as static
 * fields alongside these. OnCreateAutomationPeer builds an accessibility peer on first request and
 * caches it. Two protected methods map the IsLoading, IsEnabled, IsMouseOver and ForceMouseOver
 * values onto the LoadingStates and CommonStates groups through VisualStateHelper.
 */
using C1.WPF.DateTimeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a DataGrid control.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = HorizontalScrollBarElementName, Type = typeof(ScrollBar))]
    [TemplatePart(Name = VerticalScrollBarElementName, Type = typeof(ScrollBar))]
    [TemplatePart(Name = RowsHeaderElementName, Type = typeof(DataGridRowsHeaderPanel))]
    [TemplatePart(Name = ColumnsHeaderElementName, Type = typeof(DataGridColumnsHeaderPanel))]
    [TemplatePart(Name = BodyElementName, Type = typeof(DataGridRowsPanel))]
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = GroupingElementName, Type = typeof(DataGridGroupingPresenter))]
    [TemplatePart(Name = TopLeftCornerElementName, Type = typeof(Button))]
    [TemplatePart(Name = PopupElementName, Type = typeof(Popup))]
    [TemplateVisualState(Name = "Loading", GroupName = "LoadingStates")]
    [TemplateVisualState(Name = "Ready", GroupName = "LoadingStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [StyleTypedProperty(Property = "RowStyle", StyleTargetType = typeof(DataGridRowPresenter))]
    [StyleTypedProperty(Property = "NewRowStyle", StyleTargetType = typeof(DataGridNewRowPresenter))]
    [StyleTypedProperty(Property = "RowHeaderStyle", StyleTargetType = typeof(DataGridRowHeaderPresenter))]
    [StyleTypedProperty(Property = "NewRowHeaderStyle", StyleTargetType = typeof(DataGridNewRowHeaderPresenter))]
    [StyleTypedProperty(Property = "FocusStyle", StyleTargetType = typeof(DataGridFocusPresenter))]
    [StyleTypedProperty(Property = "CellStyle", StyleTargetType = typeof(DataGridCellPresenter))]
    [StyleTypedProperty(Property = "ColumnHeaderStyle", StyleTargetType = typeof(DataGridColumnHeaderPresenter))]
    [StyleTypedProperty(Property = "GroupColumnHeaderStyle", StyleTargetType = typeof(DataGridGroupColumnHeaderPresenter))]
    [StyleTypedProperty(Property = "DragSourceColumnStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "DropIndicatorStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "DragOverColumnStyle", StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = "FilterStyle", StyleTargetType = typeof(DataGridFilter))]
    [StyleTypedProperty(Property = "LoadingIndicatorStyle", StyleTargetType = typeof(C1.WPF.C1ProgressIndicator))]
    [StyleTypedProperty(Property = "GroupRowStyle", StyleTargetType = typeof(DataGridGroupRowPresenter))]
    [StyleTypedProperty(Property = "GroupRowHeaderStyle", StyleTargetType = typeof(DataGridRowHeaderPresenter))]
    [StyleTypedProperty(Property = "VerticalFreezingSeparatorStyle", StyleTargetType = typeof(DataGridVerticalFreezingSeparatorPresenter))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    [StyleTypedProperty(Property = "GroupingPanelStyle", StyleTargetType = typeof(DataGridGroupingPresenter))]
    [StyleTypedProperty(Property = "RowDetailButtonStyle", StyleTargetType = typeof(ToggleButton))]
    public partial class C1DataGrid : Control, ISupportInitialize, INotifyPropertyChanged
    {
        // Cache for OnCreateAutomationPeer. It holds null until the factory returns a peer. If the
        // factory returns null, nothing is cached, the base peer is handed out instead, and the
        // next request asks the factory again.
        private AutomationPeer automationPeer;
        private bool isUpdating;
        private bool isInitializing;
        // Each handler field from here down stores one delegate typed to a single event-args
        // class, so whatever is stored can only be invoked with that argument type. Like any
        // reference field they start as null, meaning nothing is stored. keyDownHandler differs in
        // using WPF's KeyEventHandler delegate rather than the generic EventHandler.
        private EventHandler<DataGridAutoGeneratingColumnEventArgs> autoGeneratingColumnHandler;
        private EventHandler loadedHandler;
        private EventHandler<DataGridMergingCellsEventArgs> mergingCellsHandler;
        private KeyEventHandler keyDownHandler;
        private EventHandler<DataGridCreatingRowEventArgs> creatingRowHandler;
        private EventHandler<DataGridRowEventArgs> rowPreparedHandler;
        private EventHandler<DataGridRowEventArgs> rowUnpreparedHandler;
        private EventHandler<DataGridCellEventArgs> cellPreparedHandler;
        private EventHandler<DataGridRowEventArgs> rowLoadedHandler;
        private EventHandler<DataGridColumnEventArgs> columnAttachedHandler;
        private EventHandler<DataGridRowDetailsEventArgs> rowDetailsShownHandler;
        private EventHandler<DataGridRowEventArgs> rowDetailsHiddenHandler;
        private EventHandler<DataGridRowEventArgs> pendingRowHandler;
        private EventHandler<DataGridCellEventArgs> cellExitedHandler;
        private EventHandler<DataGridRowEventArgs> rowExitedHandler;
        private EventHandler<DataGridColumnEventArgs> columnResizedHandler2;
        private EventHandler<DataGridRowDetailsEventArgs> rowDetailsChangedHandler;
        private EventHandler<DataGridBeginningEditEventArgs> beginningEditHandler;
        private EventHandler<DataGridBeganEditEventArgs> beganEditHandler;
        private EventHandler<DataGridEndingEditEventArgs> endingEditHandler;
        private EventHandler<DataGridCellEventArgs> cellEditStartedHandler;
        private EventHandler<DataGridEndingEditEventArgs> cancelingEditHandler;
        private EventHandler<DataGridEditingRowEventArgs> beginningRowEditHandler;
        private EventHandler<DataGridEditingRowEventArgs> committingRowEditHandler;
        private EventHandler<DataGridRowEventArgs> committedRowEditHandler;
        private EventHandler<DataGridEditingRowEventArgs> cancelingRowEditHandler;
        private EventHandler<DataGridRowEventArgs> canceledRowEditHandler;
        private EventHandler<DataGridSelectionChangedEventArgs> selectionChangedHandler;
        private EventHandler<DataGridSelectionChangedEventArgs> selectionChangedAfterHandler;
        private EventHandler<DataGridCellEventArgs> cellSelectedHandler;
        private EventHandler<DataGridSortChangingEventArgs> sortChangingHandler;
        private EventHandler<DataGridSortChangedEventArgs> sortChangedHandler;
        private EventHandler<DataGridFilterChangingEventArgs> filterChangingHandler;
        private EventHandler<DataGridFilterChangedEventArgs> filterChangedHandler;
        private EventHandler<DataGridGroupChangingEventArgs> groupChangingHandler;
        private EventHandler<DataGridGroupChangedEventArgs> groupChangedHandler;
        private EventHandler<DataGridBeginningNewRowEventArgs> beginningNewRowHandler;
        private EventHandler<DataGridEndingNewRowEventArgs> committingNewRowHandler;
        private EventHandler<DataGridRowEventArgs> committedNewRowHandler;
        private EventHandler<DataGridEndingNewRowEventArgs> cancelingNewRowHandler;
        private EventHandler<DataGridRowEventArgs> canceledNewRowHandler;
        private EventHandler<DataGridDeletingRowsEventArgs> deletingRowsHandler;
        private EventHandler<DataGridRowsAddedEventArgs> rowsAddedHandler;
        private EventHandler<DataGridRowsDeletedEventArgs> rowsDeletedHandler;
        private EventHandler<C1DragStartedEventArgs> columnHeaderDragStartedHandler;
        private EventHandler<C1DragDeltaEventArgs> columnHeaderDragDeltaHandler;
        private EventHandler<C1DragCompletedEventArgs> columnHeaderDragCompletedHandler;
        private EventHandler<DataGridColumnReorderingEventArgs> columnReorderingHandler;
        private EventHandler<DataGridColumnEventArgs> columnFrozenHandler;
        private EventHandler<DataGridColumnEventArgs> columnResizingHandler;
        private EventHandler<DataGridColumnEventArgs> columnResizedHandler;
        private EventHandler<DataGridRowEventArgs> rowDetailsVisibilityChangedHandler;
        private EventHandler<DataGridRowEventArgs> rowResizingHandler;
        private EventHandler<DataGridRowEventArgs> rowHeaderHandler;
        // Both filter-related handlers are closed over IDataGridFilter, so the value their event
        // args carry is typed as that interface rather than as a concrete filter class.
        private EventHandler<DataGridColumnEditableValueEventArgs<IDataGridFilter>> editableValueFilterHandler;
        private EventHandler<DataGridColumnValueEventArgs<IDataGridFilter>> columnValueFilterHandler;
        // The global:: alias makes the compiler look GridContext up from the root namespace, so a
        // type with the same simple name inside C1.WPF.DataGrid or an enclosing namespace is never
        // picked instead.
        private global::GridContext gridState;
        private DataGridModel gridModel;
        private List<DataGridCellsRange> cellsRanges;
        private bool isColumnSizing;
        private bool isRowSizing;
        private bool isSelectionDragging;
        private Brush separatorBrush;
        private Brush gridLineBrush;
        // Internal rather than public, unlike ShowGroupingPanelProperty below, so only code in
        // this assembly can reference this identifier when reading or setting the value.
        internal static readonly DependencyProperty ActualShowGroupingPanelProperty;
        private EventHandler<DataGridSelectionDragStartedEventArgs> selectionDragStartedHandler;
        private EventHandler<DataGridSelectionDragEventArgs> selectionDragHandler;
        private EventHandler<DataGridSelectionDragEventArgs> selectionDragCompletedHandler;
        private Rectangle selectionRectangle;
        private bool isSelectionActive;
        // Typed as PropertyChangedEventHandler, the delegate type of the PropertyChanged event
        // that INotifyPropertyChanged requires; the class lists that interface in its declaration.
        private PropertyChangedEventHandler propertyChangedHandler;
        // Resolved through global:: like gridState, so the top-level DataGridPrinter type is
        // meant, not a type of that name in this namespace.
        private global::DataGridPrinter changeTracker;
        private List<FrameworkElement> frameworkElements;
        // A DispatcherTimer raises Tick on the thread that owns its Dispatcher, normally the UI
        // thread for a control, so a tick handler can touch elements directly. The field is null
        // until a timer is assigned.
        private DispatcherTimer refreshTimer;
        private EventHandler<GetPageCompletedEventArgs> getPageCompletedHandler;
        // Internal, unlike the private state flags above, so other types in this assembly can read
        // or set it directly.
        internal bool _isLoaded;

        // Each template element field sits beside the constant naming it, and the TemplatePart
        // attribute for that name declares the same type as the field, for example ScrollBar for
        // both scroll bars and Grid for Root. When adding a part, keep the field, the constant and
        // the attribute in agreement. The fields start null.
        internal ScrollBar _elementHorizontalScrollBar;
        // These names must remain const: attribute arguments accept only compile-time constants,
        // and the TemplatePart attributes on the class pass these values. Changing a string here
        // also changes the part name advertised to template authors.
        internal const string HorizontalScrollBarElementName = "HorizontalScrollBar";
        internal ScrollBar _elementVerticalScrollBar;
        internal const string VerticalScrollBarElementName = "VerticalScrollBar";
        internal DataGridRowsHeaderPanel _elementRowsHeader;
        internal const string RowsHeaderElementName = "RowsHeader";
        internal DataGridColumnsHeaderPanel _elementColumnsHeader;
        internal const string ColumnsHeaderElementName = "ColumnsHeader";
        internal DataGridRowsPanel _elementBody;
        internal const string BodyElementName = "Body";
        internal Grid _elementRoot;
        internal const string RootElementName = "Root";
        internal DataGridGroupingPresenter _elementGrouping;
        internal const string GroupingElementName = "Grouping";
        internal Button _elementTopLeftCorner;
        internal const string TopLeftCornerElementName = "TopLeftCorner";
        internal Popup _elementPopup;
        internal const string PopupElementName = "Popup";

        // Dependency property identifiers are static readonly, so one identifier per property is
        // shared by every C1DataGrid. Per-instance values are kept by the WPF property system and
        // reached through GetValue and SetValue with the identifier as key. None is initialized in
        // its declaration, and readonly allows assignment only in a static constructor or a field
        // initializer.
        public static readonly DependencyProperty AutoGenerateColumnsProperty;
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty CanUserReorderColumnsProperty;
        public static readonly DependencyProperty CanUserResizeColumnsProperty;
        public static readonly DependencyProperty CanUserResizeRowsProperty;
        public static readonly DependencyProperty CanUserFilterProperty;
        public static readonly DependencyProperty CanUserSortProperty;
        public static readonly DependencyProperty CanUserGroupProperty;
        public static readonly DependencyProperty CanUserAddRowsProperty;
        public static readonly DependencyProperty CanUserEditRowsProperty;
        public static readonly DependencyProperty CanUserRemoveRowsProperty;
        public static readonly DependencyProperty CanUserToggleDetailsProperty;
        public static readonly DependencyProperty CanUserFreezeColumnsProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty HeadersVisibilityProperty;
        public static readonly DependencyProperty GridLinesVisibilityProperty;
        public static readonly DependencyProperty NewRowVisibilityProperty;
        public static readonly DependencyProperty ShowFluidMouseOverProperty;
        public static readonly DependencyProperty ShowValidationIndicatorsProperty;
        public static readonly DependencyProperty ShowVerticalFreezingSeparatorProperty;
        public static readonly DependencyProperty ShowGroupingPanelProperty;
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty;
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty;
        public static readonly DependencyProperty ColumnWidthProperty;
        public static readonly DependencyProperty MinColumnWidthProperty;
        public static readonly DependencyProperty MaxColumnWidthProperty;
        public static readonly DependencyProperty IndentWidthProperty;
        public static readonly DependencyProperty LeadingColumnWidthProperty;
        // Change-handler fields declared beside some properties use PropertyChangedEventArgs<T>,
        // with T matching that property's kind of value: DataGridLength for the column width here,
        // int for the three frozen row and column counts below, and bool for the loading flag.
        private EventHandler<PropertyChangedEventArgs<DataGridLength>> columnWidthChangedHandler;
        public static readonly DependencyProperty ColumnHeaderHeightProperty;
        public static readonly DependencyProperty RowHeightProperty;
        public static readonly DependencyProperty GroupRowHeightProperty;
        public static readonly DependencyProperty GroupRowPositionProperty;
        public static readonly DependencyProperty MinRowHeightProperty;
        public static readonly DependencyProperty MaxRowHeightProperty;
        public static readonly DependencyProperty RowHeaderWidthProperty;
        public static readonly DependencyProperty VerticalFreezingSeparatorWidthProperty;
        public static readonly DependencyProperty FrozenColumnCountProperty;
        private EventHandler<PropertyChangedEventArgs<int>> frozenColumnCountChangedHandler;
        public static readonly DependencyProperty FrozenTopRowsCountProperty;
        private EventHandler<PropertyChangedEventArgs<int>> frozenTopRowsCountChangedHandler;
        public static readonly DependencyProperty FrozenBottomRowsCountProperty;
        private EventHandler<PropertyChangedEventArgs<int>> frozenBottomRowsCountChangedHandler;
        public static readonly DependencyProperty SelectionModeProperty;
        public static readonly DependencyProperty SelectedIndexProperty;
        public static readonly DependencyProperty SelectedItemProperty;
        public static readonly DependencyProperty RowDetailsTemplateProperty;
        public static readonly DependencyProperty RowDetailsVisibilityModeProperty;
        public static readonly DependencyProperty IsLoadingProperty;
        private EventHandler<PropertyChangedEventArgs<bool>> isLoadingChangedHandler;
        public static readonly DependencyProperty BodyRectProperty;
        public static readonly DependencyProperty CurrentColumnProperty;
        public static readonly DependencyProperty CurrentRowProperty;
        public static readonly DependencyProperty ColumnHeaderClickActionProperty;
        public static readonly DependencyProperty ColumnHeaderOptionsVisibilityProperty;
        public static readonly DependencyProperty VerticalScrollStepProperty;
        public static readonly DependencyProperty ScrollPreviewRowTemplateProperty;
        public static readonly DependencyProperty ScrollModeProperty;
        public static readonly DependencyProperty FiltersCombinationProperty;
        public static readonly DependencyProperty RowStyleProperty;
        public static readonly DependencyProperty NewRowStyleProperty;
        public static readonly DependencyProperty RowHeaderStyleProperty;
        public static readonly DependencyProperty NewRowHeaderStyleProperty;
        public static readonly DependencyProperty FocusStyleProperty;
        public static readonly DependencyProperty CellStyleProperty;
        public static readonly DependencyProperty ColumnHeaderStyleProperty;
        public static readonly DependencyProperty GroupColumnHeaderStyleProperty;
        public static readonly DependencyProperty DragSourceColumnStyleProperty;
        public static readonly DependencyProperty DropIndicatorStyleProperty;
        public static readonly DependencyProperty DragOverColumnStyleProperty;
        public static readonly DependencyProperty FilterStyleProperty;
        public static readonly DependencyProperty LoadingIndicatorStyleProperty;
        public static readonly DependencyProperty GroupRowStyleProperty;
        public static readonly DependencyProperty GroupRowHeaderStyleProperty;
        public static readonly DependencyProperty VerticalFreezingSeparatorStyleProperty;
        public static readonly DependencyProperty ScrollBarStyleProperty;
        public static readonly DependencyProperty RowBackgroundProperty;
        public static readonly DependencyProperty RowForegroundProperty;
        public static readonly DependencyProperty AlternatingRowBackgroundProperty;
        public static readonly DependencyProperty AlternatingRowForegroundProperty;
        public static readonly DependencyProperty HorizontalGridLinesBrushProperty;
        public static readonly DependencyProperty VerticalGridLinesBrushProperty;
        public static readonly DependencyProperty HeaderBackgroundProperty;
        public static readonly DependencyProperty HeaderForegroundProperty;
        public static readonly DependencyProperty GroupingPanelBackgroundProperty;
        public static readonly DependencyProperty GroupingPanelForegroundProperty;
        public static readonly DependencyProperty GroupingPanelStyleProperty;
        public static readonly DependencyProperty ClipboardCopyModeProperty;
        public static readonly DependencyProperty ClipboardPasteModeProperty;
        public static readonly DependencyProperty CanUserSelectByDraggingProperty;
        public static readonly DependencyProperty RowDetailButtonStyleProperty;
        private EventHandler<PropertyChangedEventArgs<bool>> rowDetailButtonStyleChangedHandler;
        // Internal like ActualShowGroupingPanelProperty, so code outside this assembly cannot use
        // this identifier.
        internal static readonly DependencyProperty ForceMouseOverProperty;
        public static readonly DependencyProperty MouseOverBrushProperty;
        public static readonly DependencyProperty PressedBrushProperty;
        public static readonly DependencyProperty SelectedBackgroundProperty;
        public static readonly DependencyProperty ValidationBackgroundProperty;
        public static readonly DependencyProperty ValidationForegroundProperty;

        /// <summary>
        /// Creates AutomationPeer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The ?? chain has three outcomes. If a peer is already cached, it is returned and the
            // factory is not called. Otherwise the factory result is stored in the field and, if
            // non-null, returned, so later calls reuse that same instance. If the factory returns
            // null, the field is set to null again and the base class creates a peer. That peer is
            // not cached, so each later call repeats the factory attempt and may get a different
            // base peer. The second argument passes typeof(C1DataGrid), not GetType(), so a
            // derived grid asks the factory for the same type key.
            return automationPeer ?? (automationPeer = AutomationPeerFactory.CreatePeer(this, typeof(C1DataGrid)))
                   ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Change the visible state of the control.
        /// Used when implementing a new control.
        /// </summary>
        /// <param name="useTransitions">Specify whether we should use a transition or just transit to the state.</param>
        protected void ChangeVisualStateLoading(bool useTransitions)
        {
            // LoadingStates has exactly the two states named in the class attributes, and this
            // if/else always picks one of them: IsLoading true goes to Loading, false goes to
            // Ready. useTransitions is passed through unchanged, so the caller alone decides
            // whether a transition is used.
            if (IsLoading)
            {
                VisualStateHelper.GoToState(this, "Loading", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Ready", useTransitions);
            }
        }

        /// <summary>
        /// Change the visible state of the control.
        /// Used when implementing a new control.
        /// </summary>
        /// <param name="useTransitions">Specify whether we should use a transition or just transit to the state.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // IsEnabled is tested first, so a disabled grid always shows Disabled whatever the
            // pointer does. For example, IsEnabled false with IsMouseOver true still goes to
            // Disabled; the mouse test below runs only when IsEnabled is true. Each path ends in
            // one of the three CommonStates names declared on the class.
            if (IsEnabled)
            {
                // ForceMouseOver is ORed with the real pointer state, so setting it shows
                // MouseOver while the pointer is elsewhere. When both IsMouseOver and
                // ForceMouseOver are false, the grid returns to Normal.
                if (IsMouseOver || ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }
    }
}
