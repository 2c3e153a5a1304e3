using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF.DataGrid
{
  /// <summary>
  /// Represents a fully featured WPF data grid control.
  /// </summary>
  public partial class C1DataGrid : Control, ISupportInitialize, INotifyPropertyChanged
  {
    #region event IsMouseOverChanged

    /// <summary>Occurs when the value of <see cref="System.Windows.UIElement.IsMouseOver" /> property changes.</summary>
    public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
    {
      add { rowDetailButtonStyleChangedHandler += value; }
      remove { rowDetailButtonStyleChangedHandler -= value; }
    }

    #endregion

    #region property IsMouseOver (or mouseover event)

    /// <summary>
    /// The public event is raised only when raiseMouseOverChanged is true and there are
    /// subscribers. The visual state is refreshed in every case, whether or not the event fires.
    /// </summary>
    private static void OnIsMouseOverChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
    {
      // In the code shown, this method is called only with the grid itself from OnPropertyChanged,
      // so the "as" cast yields a non-null grid.
      var c1DataGrid = e as C1DataGrid;

      if (c1DataGrid.rowDetailButtonStyleChangedHandler != null && c1DataGrid.raiseMouseOverChanged)
      {
        c1DataGrid.rowDetailButtonStyleChangedHandler.Invoke(c1DataGrid, new PropertyChangedEventArgs<bool>
        {
          OldValue = (bool)args.OldValue,
          NewValue = (bool)args.NewValue
        });
      }

      // change visual state manually because we are using dependency property ForceMouseOver
      // to simulate mouseover effect in some cases
      c1DataGrid.ChangeVisualStateCommon(true);
    }

    #endregion

    #region ForceMouseOver

    /// <summary>
    /// Internal switch used to show the mouse-over look without a real pointer. Changing it only
    /// re-evaluates the common visual state.
    /// </summary>
    internal bool ForceMouseOver
    {
      get { return (bool)GetValue(ForceMouseOverProperty); }
      set { SetValue(ForceMouseOverProperty, value); }
    }

    private static void OnForceMouseOverChanged(DependencyObject e, DependencyPropertyChangedEventArgs args)
    {
      (e as C1DataGrid).ChangeVisualStateCommon(true);
    }

    #endregion

    #region fields

    /// <summary>
    /// Created with the grid, so every instance has its own services object.
    /// </summary>
    internal GridServices Services = new GridServices();
    /// <summary>
    /// All visibility flags start as true, so every region is shown until one of them is cleared.
    /// </summary>
    private bool isHeaderVisible = true;
    private bool isGroupingVisible = true;
    private bool isRowsHeaderVisible = true;
    private bool isColumnsHeaderVisible = true;
    private bool isFooterVisible = true;
    /// <summary>
    /// Gates only the IsMouseOverChanged event. It defaults to true, so the event is raised unless
    /// this field is cleared.
    /// </summary>
    private bool raiseMouseOverChanged = true;

    #endregion

    #region public properties

    #region FocusStyle
    /// <summary>
    /// Gets or sets the style that is applied to a <see cref="DataGridCellPresenter"/> 
    /// when it contains the current cell.
    /// </summary>
    /// <returns>
    /// A reference to the style that specifies the visual styling to apply to 
    /// <see cref="DataGridCellPresenter"/> objects that contain the focus.
    /// The default is <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridFocusPresenter"/>.</exception>
    public Style FocusStyle
    {
      get { return (Style)GetValue(FocusStyleProperty); }
      set { SetValue(FocusStyleProperty, value); }
    }

    private static void OnFocusStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnNewRowStyleChanged(oldValue);
    }

    #endregion

    #region CellStyle

    /// <summary>
    /// Gets or sets the style used by the class when rendering the <see cref="DataGridCellPresenter"/> objects.
    /// </summary>
    /// <returns>
    /// A reference to the style of the cell.    The default is <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridCellPresenter"/>.</exception>
    public Style CellStyle
    {
      get { return (Style)GetValue(CellStyleProperty); }
      set { SetValue(CellStyleProperty, value); }
    }

    private static void OnCellStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnDropIndicatorStyleChanged(oldValue);
    }

    #endregion

    #region ColumnHeaderStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridColumnHeaderPresenter" /> objects that display 
    /// <see cref="C1DataGrid" /> column headers.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridColumnHeaderPresenter" /> styling for column headers. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridColumnHeaderPresenter"/>.</exception>
    public Style ColumnHeaderStyle
    {
      get { return (Style)GetValue(ColumnHeaderStyleProperty); }
      set { SetValue(ColumnHeaderStyleProperty, value); }
    }

    private static void OnColumnHeaderStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnDragOverColumnStyleChanged(oldValue);
    }

    #endregion

    #region GroupColumnHeaderStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridGroupColumnHeaderPresenter" /> objects that display
    ///     <see cref="C1DataGrid" /> column headers in group row content.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridGroupColumnHeaderPresenter" /> styling for
    ///     column headers in group row content. The default is <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridColumnHeaderPresenter"/>.</exception>
    public Style GroupColumnHeaderStyle
    {
      get { return (Style)GetValue(GroupColumnHeaderStyleProperty); }
      set { SetValue(GroupColumnHeaderStyleProperty, value); }
    }

    private static void OnGroupColumnHeaderStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnFilterStyleChanged(oldValue);
    }

    #endregion

    #region DragSourceColumnStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="ContentControl" /> objects that are used as a datasource for 
    /// <see cref="DataGridColumnHeader" /> objects that display 
    /// <see cref="C1DataGrid" /> column headers.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="ContentControl" /> styling for column headers. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="ContentControl"/>.</exception>
    public Style DragSourceColumnStyle
    {
      get { return (Style)GetValue(DragSourceColumnStyleProperty); }
      set { SetValue(DragSourceColumnStyleProperty, value); }
    }

    private static void OnDragSourceColumnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnRowHeaderStyleChanged(oldValue);
    }

    #endregion

    #region DropIndicatorStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="ContentControl" /> objects that are used as a indicator 
    /// when a dragged column is over a column.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="ContentControl" /> styling for the 
    /// drop indicator. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="ContentControl"/>.</exception>
    public Style DropIndicatorStyle
    {
      get { return (Style)GetValue(DropIndicatorStyleProperty); }
      set { SetValue(DropIndicatorStyleProperty, value); }
    }

    private static void OnDropIndicatorStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnNewRowHeaderStyleChanged(oldValue);
    }

    #endregion

    #region DragOverColumnStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="ContentControl" /> objects that are used as a 
    /// datasource for <see cref="DataGridColumnHeader" /> objects that display column headers which  
    /// represent a column to which a dragged column will be dropped.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="ContentControl" /> styling for drag column's 
    /// previous position, the default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="ContentControl"/>.</exception>
    public Style DragOverColumnStyle
    {
      get { return (Style)GetValue(DragOverColumnStyleProperty); }
      set { SetValue(DragOverColumnStyleProperty, value); }
    }

    private static void OnDragOverColumnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnFocusStyleChanged(oldValue);
    }

    #endregion

    #region FilterStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridFilter" /> that is used to filter a <see cref="C1DataGrid" />.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridFilter" /> styling. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridFilter"/>.</exception>
    public Style FilterStyle
    {
      get { return (Style)GetValue(FilterStyleProperty); }
      set { SetValue(FilterStyleProperty, value); }
    }

    private static void OnFilterStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnCellStyleChanged(oldValue);
    }

    #endregion

    #region LoadingIndicatorStyle

    /// <summary>
    /// Gets or sets the style that is applied to a <see cref="C1ProgressIndicator"/> 
    /// of a <see cref="C1DataGrid"/> during the loading the items from the <see cref="C1DataGrid"/>'s ItemsSource. 
    /// </summary>
    /// <returns>
    /// A reference to the style that specifies the visual styling to apply to <see cref="C1ProgressIndicator"/> 
    /// of a <see cref="C1DataGrid"/>.The default is a <c>null</c> reference. 
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="C1ProgressIndicator"/>.</exception>
    public Style LoadingIndicatorStyle
    {
      get { return (Style)GetValue(LoadingIndicatorStyleProperty); }
      set { SetValue(LoadingIndicatorStyleProperty, value); }
    }
    #endregion //LoadingIndicatorStyle;

      #region GroupRowStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridGroupRowPresenter" />.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridGroupRowPresenter" /> styling. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridGroupRowPresenter"/>.</exception>
    public Style GroupRowStyle
    {
      get { return (Style)GetValue(GroupRowStyleProperty); }
      set { SetValue(GroupRowStyleProperty, value); }
    }

    private static void OnGroupRowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnColumnHeaderStyleChanged(oldValue);
    }

    #endregion

    #region GroupRowHeaderStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridRowHeaderPresenter" /> objects that are displayed in the case of 
    /// grouping row when <see cref="DataGridView.HeadersVisibility" /> contains Row header.
    /// </summary>
    /// <remarks>
    /// <para>
    ///     This property determines the header style used by the <see cref="DataGridRowHeaderPresenter" /> objects shown in the
    ///     row header cells for <see cref="DataGridGroupRow" /> objects that are either the parent or contained within other 
    ///     <see cref="DataGridGroupRow" /> objects when the group row is expanded.
    /// </para>
    /// </remarks>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridRowHeaderPresenter" /> styling for the 
    /// group row header for expanded rows. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridRowHeaderPresenter"/>.</exception>
    public Style GroupRowHeaderStyle
    {
      get { return (Style)GetValue(GroupRowHeaderStyleProperty); }
      set { SetValue(GroupRowHeaderStyleProperty, value); }
    }

    private static void OnGroupRowHeaderStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnGroupColumnHeaderStyleChanged(oldValue);
    }

    #endregion

    #region VerticalFreezingSeparatorStyle

    /// <summary>
    /// Gets or sets a style used by the <see cref="DataGridVerticalFreezingSeparatorPresenter" />.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridVerticalFreezingSeparatorPresenter" /> styling. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridVerticalFreezingSeparatorPresenter"/>.</exception>
    public Style VerticalFreezingSeparatorStyle
    {
      get { return (Style)GetValue(VerticalFreezingSeparatorStyleProperty); }
      set { SetValue(VerticalFreezingSeparatorStyleProperty, value); }
    }

    private static void OnVerticalFreezingSeparatorStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Style)e.OldValue;
      dataGrid.OnGroupRowHeaderStyleChanged(oldValue);
    }

    #endregion

    #region ScrollBarStyle

    /// <summary>
    /// Gets or sets a style used by the <see cref="ScrollBar"/> of <see cref="C1DataGrid" />.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="ScrollBar" /> styling. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="ScrollBar"/>.</exception>
    public Style ScrollBarStyle
    {
      get { return (Style)GetValue(ScrollBarStyleProperty); }
      set { SetValue(ScrollBarStyleProperty, value); }
    }

    #endregion

    #region RowBackground

    /// <summary>
    /// Gets or sets a brush for rows within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A brush image for rows in the grid.
    /// </returns>
    public Brush RowBackground
    {
      get { return (Brush)GetValue(RowBackgroundProperty); }
      set { SetValue(RowBackgroundProperty, value); }
    }

    private static void OnRowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnRowBackgroundChanged(oldValue);
    }

    #endregion

    #region RowForeground

    /// <summary>
    /// Gets or sets foreground <see cref="Brush"/> for rows within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A foreground brush image for rows in the control.
    /// </returns>
    public Brush RowForeground
    {
      get { return (Brush)GetValue(RowForegroundProperty); }
      set { SetValue(RowForegroundProperty, value); }
    }

    private static void OnRowForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnColumnHeaderBackgroundChanged(oldValue);
    }

    #endregion

    #region AlternatingRowBackground

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for alternating rows within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A alternating row brush image for rows in the control.
    /// </returns>
    public Brush AlternatingRowBackground
    {
      get { return (Brush)GetValue(AlternatingRowBackgroundProperty); }
      set { SetValue(AlternatingRowBackgroundProperty, value); }
    }

    private static void OnAlternatingRowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnAlternatingRowBackgroundChanged(oldValue);
    }

    #endregion

    #region AlternatingRowForeground

    /// <summary>
    /// Gets or sets a foreground <see cref="Brush"/> for alternating rows within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A brush image for alternating rows in the control.
    /// </returns>
    public Brush AlternatingRowForeground
    {
      get { return (Brush)GetValue(AlternatingRowForegroundProperty); }
      set { SetValue(AlternatingRowForegroundProperty, value); }
    }

    private static void OnAlternatingRowForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnRowHeaderBackgroundChanged(oldValue);
    }

    #endregion

    #region HorizontalGridLinesBrush

    /// <summary>
    /// Gets or sets the brush that is used to draw the horizontal grid lines of a <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    ///  The brush that is used to draw the horizontal grid lines of a <see cref="C1DataGrid"/>.  The default is Black.
    /// </returns>
    public Brush HorizontalGridLinesBrush
    {
      get { return (Brush)GetValue(HorizontalGridLinesBrushProperty); }
      set { SetValue(HorizontalGridLinesBrushProperty, value); }
    }

    private static void OnHorizontalGridLinesBrushChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnHorizontalGridLinesBrushChanged(oldValue);
    }

    #endregion

    #region VerticalGridLinesBrush

    /// <summary>
    /// Gets or sets the brush that is used to draw the vertical grid lines of a <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// The brush that is used to draw the vertical grid lines of a <see cref="C1DataGrid"/>.  
    /// The default is Black.
    /// </returns>
    public Brush VerticalGridLinesBrush
    {
      get { return (Brush)GetValue(VerticalGridLinesBrushProperty); }
      set { SetValue(VerticalGridLinesBrushProperty, value); }
    }

    private static void OnVerticalGridLinesBrushChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnVerticalGridLinesBrushChanged(oldValue);
    }

    #endregion

    #region HeaderBackground

    /// <summary>
    /// Gets or sets brush of the header region in <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A background brush image for header regions in the control.
    /// </returns>
    public Brush HeaderBackground
    {
      get { return (Brush)GetValue(HeaderBackgroundProperty); }
      set { SetValue(HeaderBackgroundProperty, value); }
    }

    private static void OnHeaderBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnSelectionBackgroundChanged(oldValue);
    }

    #endregion

    #region HeaderForeground

    /// <summary>
    /// Gets or sets header foreground <see cref="Brush"/> for the <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A foreground image for header regions in the control.
    /// </returns>
    public Brush HeaderForeground
    {
      get { return (Brush)GetValue(HeaderForegroundProperty); }
      set { SetValue(HeaderForegroundProperty, value); }
    }

    private static void OnHeaderForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var oldValue = (Brush)e.OldValue;
      dataGrid.OnMouseOverBackgroundChanged(oldValue);
    }

    #endregion

    #region GroupingPanelBackground

    /// <summary>
    /// Gets or sets a background <see cref="Brush"/> for the <see cref="DataGridGroupingPresenter"/> objects that display 
    /// <see cref="C1DataGrid"/> grouping panel.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A background image for the grouping panel regions in the control.
    /// </returns>
    public Brush GroupingPanelBackground
    {
      get { return (Brush)GetValue(GroupingPanelBackgroundProperty); }
      set { SetValue(GroupingPanelBackgroundProperty, value); }
    }

    #endregion

    #region GroupingPanelForeground

    /// <summary>
    /// Gets or sets the foreground <see cref="Brush"/> for the <see cref="DataGridGroupingPresenter"/> objects that display 
    /// <see cref="C1DataGrid" /> grouping panel.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A foreground image for the grouping panel regions in the control.
    /// </returns>
    public Brush GroupingPanelForeground
    {
      get { return (Brush)GetValue(GroupingPanelForegroundProperty); }
      set { SetValue(GroupingPanelForegroundProperty, value); }
    }

    #endregion

    #region GroupingPanelStyle

    /// <summary>
    /// Gets or sets the style used by the <see cref="DataGridGroupingPresenter" /> objects that are displayed in the grouping panel.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the <see cref="DataGridGroupingPresenter" /> styling for the 
    /// group row header for grouping panel. The default is <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="DataGridRowHeaderPresenter"/>.</exception>
    public Style GroupingPanelStyle
    {
      get { return (Style)GetValue(GroupingPanelStyleProperty); }
      set { SetValue(GroupingPanelStyleProperty, value); }
    }

    #endregion

    #region ClipboardCopyMode

    /// <summary>
    /// Gets or sets a value indicating how the C1DataGrid control handles the headers relative to copying cells to the clipboard.
    /// </summary>
    /// <returns>
    /// One of the <see cref="DataGridClipboardMode" /> values.
    /// </returns>
    public DataGridClipboardMode ClipboardCopyMode
    {
      get { return (DataGridClipboardMode)GetValue(ClipboardCopyModeProperty); }
      set { SetValue(ClipboardCopyModeProperty, value); }
    }

    #endregion

    #region ClipboardPasteMode

    /// <summary>
    /// Gets or sets a value indicating how the C1DataGrid control handles the headers relative to pasting in cells from the clipboard.
    /// </summary>
    /// <returns>
    /// One of the <see cref="DataGridClipboardMode" /> values.
    /// </returns>
    public DataGridClipboardMode ClipboardPasteMode
    {
      get { return (DataGridClipboardMode)GetValue(ClipboardPasteModeProperty); }
      set { SetValue(ClipboardPasteModeProperty, value); }
    }

    #endregion

    #region CanUserSelectByDragging

    /// <summary>
    /// A value indicating whether it is allowed to drag row selector of DataGrid control to select rows. This is a dependency property.  
    /// </summary>
    /// <value>
    /// <c>true</c> if 'select-rows-by-dragging' behavior (that refeen to the fact that the user, holding the left mouse button pressed over the row selector, is able to move it up and down selecting the appropriate range of data rows) is available to a user; otherwise, <c>false</c>. Default value is <c>true</c>.
    /// </value>
    public bool CanUserSelectByDragging
    {
      get { return (bool)GetValue(CanUserSelectByDraggingProperty); }
      set { SetValue(CanUserSelectByDraggingProperty, value); }
    }

    private static void OnCanUserSelectByDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dataGrid = d as C1DataGrid;
      var value = (bool)e.OldValue;
      dataGrid.OnShowCellsChanged(value);
    }
    #endregion CanUserSelectByDragging

    #region RowDetailButtonStyle

    /// <summary>
    /// Gets or sets the style used by the ToggleButton objects that displays the collapse/expand row details on the left
    /// of each row's header.
    /// </summary>
    /// <returns>
    /// A reference to the style that provides the ToggleButton styling. The default is
    ///     <c>null</c>.
    /// </returns>
    /// <exception cref="InvalidOperationException">The specified value is not null, and 
    /// it is not of type <see cref="ToggleButton"/>.</exception>
    public Style RowDetailButtonStyle
    {
      get { return (Style)GetValue(RowDetailButtonStyleProperty); }
      set { SetValue(RowDetailButtonStyleProperty, value); }
    }

    #endregion

    #region MouseOverBrush

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for highlighting mouseover state within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A mouseover brush image to highlight mouseover states in the grid.
    /// </returns>
    public Brush MouseOverBrush
    {
      get { return (Brush)GetValue(MouseOverBrushProperty); }
      set { SetValue(MouseOverBrushProperty, value); }
    }

    #endregion

    #region PressedBrush

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for highlighting pressed state within <see cref="C1DataGrid"/>.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A pressed brush image to highlight pressed states in the grid.
    /// </returns>
    public Brush PressedBrush
    {
      get { return (Brush)GetValue(PressedBrushProperty); }
      set { SetValue(PressedBrushProperty, value); }
    }
    #endregion

    #region SelectedBackground

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for highlighting selected item background.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A selection brush image to highlight selected rows in the grid.
    /// </returns>
    public Brush SelectedBackground
    {
      get { return (Brush)GetValue(SelectedBackgroundProperty); }
      set { SetValue(SelectedBackgroundProperty, value); }
    }
    #endregion

    #region ValidationBackground

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for highlighting invalid region within rows.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A brush image to highlight invalid cells in rows.
    /// </returns>
    public Brush ValidationBackground
    {
      get { return (Brush)GetValue(ValidationBackgroundProperty); }
      set { SetValue(ValidationBackgroundProperty, value); }
    }
    #endregion

    #region ValidationForeground

    /// <summary>
    /// Gets or sets a <see cref="Brush"/> for highlighting invalid forergound within cells.
    /// </summary>
    /// <returns>
    /// <see cref="Brush"/> – A brush image to highlight invalid cells within rows.
    /// </returns>
    public Brush ValidationForeground
    {
      get { return (Brush)GetValue(ValidationForegroundProperty); }
      set { SetValue(ValidationForegroundProperty, value); }
    }
    #endregion

    #endregion

    #region constructors

    /// <summary>
    /// The Loaded and IsEnabledChanged handlers are attached before Init runs.
    /// </summary>
    public C1DataGrid()
    {
      Loaded += OnLoaded;
      IsEnabledChanged += OnIsEnabledChanged;
      Init();
    }

    #endregion

    #region OnApplyTemplate
    /// <summary>
    /// Tolerates a null View. Nothing happens unless a load is actually in progress.
    /// </summary>
    private void RefreshViewIfReady()
    {
      if (View != null && View.IsLoading)
      {
        View.StopLoading();
      }
    }
    /// <summary>
    /// Any load the view has in progress is stopped before the template parts are looked up. After
    /// that, each part is located and type-checked, and the grid is initialized only if every
    /// required part was found.
    /// </summary>
    public override void OnApplyTemplate()
    {    
      RefreshViewIfReady();

      # region Base OnApplyTemplate Code

      // Collects the problems reported for each template part. Any non-empty text marks the
      // template as unusable.
      string exceptions = String.Empty;

      base.OnApplyTemplate();
      // Set before the lookups and reset to false on failure. As a result, _isLoaded stays true
      // only when all required parts were verified.
      _isLoaded = true;

      // The boolean marks the part as required. The scroll bars, body, root and popup are
      // required. The rows header, columns header, grouping panel and top-left corner are
      // optional, and their fields may be null after this method.
      _elementHorizontalScrollBar = FindTemplateChild<ScrollBar>(
        HorizontalScrollBarElementName,
        true,
        ref exceptions);

      _elementVerticalScrollBar = FindTemplateChild<ScrollBar>(
        VerticalScrollBarElementName,
        true,
        ref exceptions);

      _elementRowsHeader = FindTemplateChild<DataGridRowsHeaderPanel>(
        RowsHeaderElementName,
        false,
        ref exceptions);

      _elementColumnsHeader = FindTemplateChild<DataGridColumnsHeaderPanel>(
          ColumnsHeaderElementName,
          false,
          ref exceptions);

      _elementBody = FindTemplateChild<DataGridRowsPanel>(
        BodyElementName,
        true,
        ref exceptions);

      _elementRoot = FindTemplateChild<Grid>(
        RootElementName,
        true,
        ref exceptions);

      // Root-dependent setup runs only when the root was found. A missing root is still reported
      // through exceptions and fails the template below.
      if (_elementRoot != null)
        SetUpRootAttachedElements();

      _elementGrouping = FindTemplateChild<DataGridGroupingPresenter>(
        GroupingElementName,
        false,
        ref exceptions);

      _elementTopLeftCorner = FindTemplateChild<Button>(
        TopLeftCornerElementName,
        false,
        ref exceptions);

      _elementPopup = FindTemplateChild<Popup>(
        PopupElementName,
        true,
        ref exceptions);

      if (!string.IsNullOrEmpty(exceptions))
      {
        _isLoaded = false;

        // With no template at all, the method returns quietly and leaves the grid not loaded
        // instead of throwing.
        if (this.Template == null)
        {
          // shouldn't throw an exceptions if there is no template at all
          return;
        }

        // At design time the collected problems are swallowed so the designer can still render the
        // control. At run time they are thrown together in one message, formatted with the
        // invariant culture.
        if (!PlatformIndependent.IsInDesignMode(this))
          throw new InvalidOperationException(
            string.Format(CultureInfo.InvariantCulture,
            "Template cannot be applied to C1DataGrid.\nDetails: {0}", exceptions));

        return;
      }

      // The initial states are applied with false, while the property and enable handlers pass
      // true. Both calls run only after the parts are verified.
      ChangeVisualStateLoading(false);
      ChangeVisualStateCommon(false);

      // Runs only when every required part is present, so it can rely on the required fields being
      // non-null.
      InitializeCore();

      # endregion
    }

    /// <summary>
    /// Returns null when the named part is missing or has another type, because of the "as" cast.
    /// The required flag and the collected messages are passed to the verifier.
    /// </summary>
    private TInstance FindTemplateChild<TInstance>(
      string name, bool throwException, ref string exceptions) where TInstance : class
    {
      DependencyObject child = GetTemplateChild(name);
      ApplyTemplateHelper.VerifyTemplateChild(
        typeof(TInstance), "template part", name, child, throwException, ref exceptions);
      return child as TInstance;
    }

    /// <summary>
    /// Reads only the element's own Resources dictionary through its indexer. Unlike FindResource,
    /// it does not search ancestors or application resources.
    /// </summary>
    private static TInstance FindResourceChild<TInstance>(
      FrameworkElement element, string name, bool throwException, ref string exceptions)
      where TInstance : class
    {
      object child = element.Resources[name];
      ApplyTemplateHelper.VerifyTemplateChild(
        typeof(TInstance), "resource", name, child, throwException, ref exceptions);

      return child as TInstance;
    }

    private static Storyboard FindStoryboard(FrameworkElement element, string name, bool throwException, ref string exception)
    {
      return FindResourceChild<Storyboard>(element, name, throwException, ref exception);
    }

    #endregion

    #region OnPropertyChanged

    /// <summary>
    /// IsMouseOver is a standard read-only property of UIElement, so the grid watches it here
    /// instead of through its own property metadata. The base implementation runs first.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // handle standart WPF dependency properties
      if (e.Property == IsMouseOverProperty)
      {
        OnIsMouseOverChanged(this, e);
      }
    }

    #endregion

    #region OnCurrentKeyDown
    /// <summary>
    /// The user-supplied handler runs first. If it sets Handled, the grid's own cell navigation is
    /// skipped. View is dereferenced without a null check, so it must exist whenever keys reach the
    /// grid.
    /// </summary>
    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (keyDownHandler != null)
      {
        keyDownHandler(this, e);
      }

      if (!e.Handled)
        View.CellNavigation.HandleKeyDown(e);
    }
    /// <summary>
    /// Typing a printable character starts editing the current cell. A single control character is
    /// left for key handling, for example "\r" from Enter or "\b" from Backspace. Null or empty
    /// text does nothing.
    /// </summary>
    private void OnTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
      if (!string.IsNullOrEmpty(e.Text))
      {
        char[] text = e.Text.ToCharArray();
        // Checking text[0] is only reached after the empty-string test above. Input of more than
        // one character, such as a composed string, always begins an edit even if it starts with a
        // control character.
        if ((text.Length > 1) || !char.IsControl(text[0]))
        {
          BeginEdit(e);
          // Marked handled so the text input does not continue routing once editing has started.
          e.Handled = true;
        }
      }
    }
    #endregion

    #region OnGridLostFocus2
    /// <summary>
    /// Losing focus turns off the fluid mouse-over effect.
    /// </summary>
    private void OnGridLostFocus2(object sender, RoutedEventArgs e)
    {
      OnShowFluidMouseOverChanged(false);
    }
    #endregion

    #region OnLoaded
    /// <summary>
    /// Repeats the state reset done after a successful template apply. Loaded can fire more than
    /// once when the grid is removed from the visual tree and added again, and each time the states
    /// are reapplied.
    /// </summary>
    void OnLoaded(object sender, RoutedEventArgs e)
    {
      ChangeVisualStateLoading(false);
      ChangeVisualStateCommon(false);
    }
    #endregion

    #region OnIsEnabledChanged
    void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // update the visual state of the DataGrid
      ChangeVisualStateCommon(true);
    }
    #endregion

    /// <summary>
    /// Loads the optional automation assembly at most once for the whole process and builds
    /// automation peers from it by naming convention. Both factory methods share the same cached
    /// state, so whichever runs first decides whether the assembly is available to both. Every
    /// failure path returns null, so callers must cope with having no peer.
    /// </summary>
    internal static class AutomationPeerFactory
    {
      private static Assembly loadedAssembly;
      private static bool assemblyLoadAttempted;
      public static AutomationPeer CreateAutomationPeer(object owner, Type classType)
      {
        AutomationPeer peer = null;
        // The grid's own assembly full name is split on commas, and only the first token (the
        // simple name) is replaced. The remaining tokens, such as version, culture and public key
        // token, are carried over unchanged to the automation assembly name.
        var tokens = classType.Assembly.FullName.Split(',');
        var auto = "";
        auto = "C1.WPF" + ".Automation";
        tokens[0] = auto + ".4.6.2";
        // The flag is set before the load is tried, so a failed load is never retried. Later calls
        // skip this block and return null at the check on loadedAssembly.
        if (!assemblyLoadAttempted)
        {
          assemblyLoadAttempted = true;
          var dllName = string.Join(", ", tokens);
          try
          {
            loadedAssembly = Assembly.Load(dllName);
          }
          catch
          {
            // A load failure of any kind is swallowed here, leaving loadedAssembly null for every
            // later call.
            return peer;
          }
        }
        if (loadedAssembly == null)
          return null;
        // The peer type is found by convention. For classType.Name "C1DataGrid" it looks up
        // "C1.WPF.Automation.C1DataGridAutomationPeer" in the loaded assembly. A missing type
        // gives a null peer.
        var automationPeerName = string.Format("{0}.{1}AutomationPeer", auto, classType.Name);
        var automationPeerType = loadedAssembly.GetType(automationPeerName);
        if (automationPeerType == null)
          return peer;
        try
        {
          // The peer type needs a public constructor that takes the owner. If the constructor
          // throws, or the result is not an AutomationPeer, the method returns null.
          peer = Activator.CreateInstance(automationPeerType, owner) as AutomationPeer;
        }
        catch
        {
        }
        return peer;
      }

      /// <summary>
      /// Same lookup as CreateAutomationPeer, except the peer type name comes from className rather
      /// than classType.Name. This lets a class pick the peer registered under another name, while
      /// classType still selects the assembly whose name is reused.
      /// </summary>
      public static AutomationPeer CreateAutomationPeerNamed(object owner, Type classType, string className)
      {
        AutomationPeer peer = null;
        var tokens = classType.Assembly.FullName.Split(',');
        var auto = "";
        auto = "C1.WPF" + ".Automation";
        tokens[0] = auto + ".4.6.2";
        if (!assemblyLoadAttempted)
        {
          assemblyLoadAttempted = true;
          var dllName = string.Join(", ", tokens);
          try
          {
            loadedAssembly = Assembly.Load(dllName);
          }
          catch
          {
            return peer;
          }
        }
        if (loadedAssembly == null)
          return null;
        // For className "Foo" this resolves "C1.WPF.Automation.FooAutomationPeer".
        var automationPeerName = string.Format("{0}.{1}AutomationPeer", auto, className);
        var automationPeerType = loadedAssembly.GetType(automationPeerName);
        if (automationPeerType == null)
          return peer;
        try
        {
          peer = Activator.CreateInstance(automationPeerType, owner) as AutomationPeer;
        }
        catch
        {
        }
        return peer;
      }

    }
  }
}
