using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Controls;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Specifies possible grid aggregate function.
    /// </summary>
    public enum Aggregate
    {
		/// <summary>
		/// No aggregate will be applied.
		/// </summary>
		None = 0,

		/// <summary>
        /// The SUM(column value) will be applied.
        /// </summary>
        Sum = 1,

        /// <summary>
        /// The COUNT(column value) will be applied.  The null values will not be counted.
        /// </summary>
        Count = 2,

        /// <summary>
        /// The AVERAGE the (column value) will be applied.  The null values will be also counted.  The NaN values will be excluded.
        /// </summary>
        Average = 3,

        /// <summary>
        /// The MAX(column value) will be applied.
        /// </summary>
        Maximum = 4,

        /// <summary>
        /// The MIN(column value) will be applied.
        /// </summary>
        Minimum = 5,

        /// <summary>
        /// The MAX(column value) - MIN(column value) will be applied.
        /// </summary>
        Range = 6,

        /// <summary>
        /// The STANDARD DEVIATION all nodes  will be applied.
        /// </summary>
        Std = 7,

        /// <summary>
        /// The VARIANT all nodes  will be applied.
        /// </summary>
        Var = 8,

        /// <summary>
        /// The STANDARD DEVIATION for the all nodes  will be applied. We use the n parameter in the denominator.
        /// </summary>
        StdPop = 9,

        /// <summary>
        /// The VARIANT for the all nodes  will be applied. We use the n parameter in the denominator.
        /// </summary>
        VarPop = 10,

        /// <summary>
        /// Value will be ignored.
        /// </summary>
        Custom = 11
    }

    /// <summary> Specifies the way in which the user is allowed to resize rows and columns with the mouse. </summary>
    public enum AllowResizing
    {
        /// <summary> No row resizing. </summary>
        None = 0,
        /// <summary> Only columns can be resized. </summary>
        Columns = 1,
        /// <summary> Only rows can be resized. </summary>
        Rows = 2,
        /// <summary> Both columns and rows can be resized. </summary>
        Both = 3
    }

    /// <summary> Specifies the way in which the user is allowed to rearrange the rows or columns of the grid by dragging them. </summary>
    public enum AllowDragging
    {
        /// <summary> Dragging is disabled. </summary>
        None = 0,
        /// <summary> Columns can be dragged to reorder them. </summary>
        Columns = 1,
        /// <summary> Rows can be dragged to reorder them. </summary>
        Rows = 2,
        /// <summary> Both rows and columns can be dragged to reorder them. </summary>
        Both = 3
    }

    /// <summary> Specifies whether/how the grid freezes cells when users scroll. </summary>
    [Flags]
    public enum AllowFreezing
    {
        /// <summary> Freezing disabled. </summary>
        None = 0,
        /// <summary> Freezing is enabled on rows. </summary>
        Rows = 1,
        /// <summary> Freezing is enabled on columns. </summary>
        Columns = 2,
        /// <summary> Freezing is enabled on both rows and columns. </summary>
        Both = 3
    }

    /// <summary> Specifies which parts of the grid may merge adjacent cells. </summary>
    [Flags]
    public enum AllowMerging
    {
        /// <summary> Merging disabled. </summary>
        None = 0,
        /// <summary> Merge regular cells. </summary>
        Cells = 0x01,
        /// <summary> Merge column header cells. </summary>
        ColumnHeaders = 0x02,
        /// <summary> Merge row header cells. </summary>
        RowHeaders = 0x04,
        /// <summary> Merge column footer cells. </summary>
        ColumnFooters = 0x08,
        /// <summary> Merge column and row header cells. </summary>
        AllHeaders = ColumnHeaders | RowHeaders,
        /// <summary> Merge all cells. </summary>
        All = Cells | ColumnHeaders | RowHeaders | ColumnFooters
    }

	/// <summary> Identifies the type of a cell, whether it is a header or an actual item. </summary>
	public enum CellType
    {
        /// <summary> No cell type. </summary>
        None = 0,
        /// <summary> Cell is a regular data cell. </summary>
        Cell = 1,
        /// <summary> Cell is a column header. </summary>
        ColumnHeader = 2,
        /// <summary> Cell is a row header. </summary>
        RowHeader = 3,
        /// <summary> Cell is in the top-left header. </summary>
        TopLeft = 4,
        /// <summary> Cell is in the bottom-right header. </summary>
        BottomRight = 5,
        /// <summary> Cell is in the column footer panel. </summary>
        ColumnFooter = 6,
        /// <summary> Cell is in the bottom-left header. </summary>
        BottomLeft = 7
    }

	/// <summary> Specifies if/how the grid processes the Escape key. </summary>
	public enum KeyAction
    {
        /// <summary>Depending on the edit mode value. If not editing, then moveAcrossOut. If editing, cancel and move down.</summary>
        Default = 0,
        /// <summary>Like the Enter key.</summary>
        MoveDown = 1,
        /// <summary>Move next focusable control. Like Tab key (tabbing outside the grid, not just within it).</summary>
        MoveAcross = 2,
        /// <summary> Move next focusable control (outside the grid). </summary>
        MoveAcrossOut = 3,
        /// <summary> No action is taken. The key is passed to the cell editors. </summary>
        None = 4
    }

	/// <summary> Specifies where new items are inserted in the collection. </summary>
	public enum NewRowPosition
    {
        /// <summary> Inserted at the bottom. </summary>
        Bottom = 0,
        /// <summary> Inserted at the top. </summary>
        Top = 1
    }

	/// <summary> Determines which features are currently enabled for row. </summary>
	[Flags]
    internal enum RowColFlags : ushort
    {
        /// <summary> Row or Column is visible.</summary>
        Visible = 0x0001,
        /// <summary> Row or Column has resizing enabled.</summary>
        AllowResizing = 0x0002,
        /// <summary> Row or Column has dragging enabled.</summary>
        AllowDragging = 0x0004,
        /// <summary> Row or Column has merging enabled.</summary>
        AllowMerging = 0x0008,
        /// <summary> Row or Column has sorting enabled.</summary>
        AllowSorting = 0x0010,

        /// <summary>Row was collapsed via Hierarchy.</summary>
        Collapsed = 0x0020,
        /// <summary>A parent Row was collapsed via Hierarchy.</summary>
        ParentCollapsed = 0x0040,
        /// <summary>Row has been selected in ListBox mode.</summary>
        Selected = 0x0080,
        
        /// <summary> Row or column read only.</summary>
        ReadOnly = 0x0100,

        /// <summary> All flags set, except Hide flags</summary>
        RowDefault = Visible | AllowResizing | AllowDragging,
        /// <summary> All flags set, except Hide and Merging flags</summary>
        ColumnDefault = Visible | AllowResizing | AllowDragging | AllowSorting
    }

    /// <summary> Specifies how the grid is scaled when it is printed. </summary>
    public enum ScaleMode
    {
        /// <summary> Appears at its normal size without any scaling applied. </summary>
        ActualSize = 0,
        /// <summary> Scaled to fit the page width. </summary>
        PageWidth,
        /// <summary> Entire grid is scaled to fit as much as possibe within a single page. </summary>
        SinglePage,
        /// <summary> Print the selected range. </summary>
        Selection
    }

    /// <summary> Identifies the selection value. </summary>
    public enum SelectedState
    {
        /// <summary> Not selected (or selected but mode doesn't allow multiselect in this direction). </summary>
        None = 0,
        /// <summary> Regular selected cell. </summary>
        Selected = 1,
        /// <summary> Selection anchor (remains selected when Shift+arrows are pressed). </summary>
        Cursor = 2
    }

    /// <summary> Specifies how users can make to a selection. </summary>
    public enum SelectionMode
    {
        /// <summary> Cell by cell </summary>
        Cell = 0,
        /// <summary> Range of cells </summary>
        CellRange,
        /// <summary> Rows at a time, but no more than one at a time can be selected. </summary>
        Row,
        /// <summary> Users may select more than one row at a time. </summary>
        RowRange,
        /// <summary> Displays the selection items as a list. </summary>
        ListBox,
        /// <summary> One column at a time can be selected. </summary>
        Column,
        /// <summary> Users may select more than one column at a time.</summary>
        ColumnRange
    }

	/// <summary>
	/// Flags value: DeferBoth is the union of the vertical and horizontal bits.
	/// </summary>
	[Flags]
	public enum DeferScrolling 
	{
		None = 0,
		DeferVertical = 1,
		DeferHorizontal = 2,
		DeferBoth = DeferVertical | DeferHorizontal
	}

	/// <summary> Specifies the ways in which the grid exports data to the clipboard. </summary>
	public enum ClipboardCopyMode
	{
		/// <summary> Exclude column/row headers when copying data to the clipboard. </summary>
		None = 0,

		/// <summary> Exclude column/row headers when copying data to the clipboard. </summary>
		ExcludeHeader = 1,

		/// <summary> Include all column/row headers when copying data to the clipboard. </summary>
		IncludeAllHeaders = 2,

		/// <summary> Include column headers when copying data to the clipboard. </summary>
		IncludeColumnHeaders = 3,

		/// <summary> Include row headers when copying data to the clipboard. </summary>
		IncludeRowHeaders = 4
	}

	/// <summary> Specifies the format of files the grid saves. </summary>
	public enum FileFormat
	{
		/// <summary> Comma-separated values. </summary>
		Csv = 0,

		/// <summary> Plain text. </summary>
		Text = 1,

		/// <summary> HTML. </summary>
		Html = 2
	}

    /// <summary> Specification for saving options. </summary>
    [Flags]
    public enum SaveOptions
    {
        /// <summary> Do not save headers or formatting. </summary>
        None = 0,
        /// <summary> Include column headers in the file. </summary>
        SaveColumnHeaders = 0x01,
        /// <summary> Include column footers in the file. </summary>
        SaveColumnFooters = 0x02,
        /// <summary> Include row headers in the file. </summary>
        SaveRowHeaders = 0x04,
        /// <summary> Include all column/row headers in the file. </summary>
        SaveHeaders = SaveColumnHeaders | SaveColumnFooters | SaveRowHeaders,
        /// <summary> Include only visible rows in the file. </summary>
        VisibleRows = 0x08,
        /// <summary> Include only visible columns in the file. </summary>
        VisibleColumns = 0x10,
        /// <summary> Include only visible rows and columns in the file. </summary>
        VisibleOnly = VisibleRows | VisibleColumns,
        /// <summary> Include formatted text in the file. </summary>
        Formatted = 0x20,
        /// <summary> Exclude empty rows from the file. </summary>
        ExcludeEmptyRows = 0x40,
        /// <summary> Exclude empty columns from the file. </summary>
        ExcludeEmptyColumns = 0x80,
    }

    /// <summary> Specifies how grid lines are displayed in the grid. </summary>
    [Flags]
    public enum GridLinesVisibility
    {
        /// <summary> Hide all grid lines. </summary>
        None = 0,
        /// <summary> Display horizontal grid lines. </summary>
        Horizontal = 0x01,
        /// <summary> Display vertical grid lines. </summary>
        Vertical = 0x02,
        /// <summary> Display horizontal and vertical grid lines. </summary>
        All = Horizontal | Vertical
    }

	/// <summary>	Specifies how to display the header information of the presenter.	</summary>
	[Flags]
    public enum HeadersVisibility
    {
        /// <summary> None header </summary>
        None = 0,
        /// <summary> Column header </summary>
        Column = 0x01,
        /// <summary> Row header </summary>
        Row = 0x02,
        /// <summary> All headers </summary>
        All = Column | Row
    }

	/// <summary> Specifies how the presenter displays group row. </summary>
	public enum GroupRowPosition
	{
		/// <summary> Above the grid's regular rows. </summary>
		AboveData,

		/// <summary> Below the grid's regular rows. </summary>
		BelowData,

		/// <summary> No group rows. </summary>
		None
	}

	/// <summary> Specifies which grid elements are highlighted when the mouse moves over them. </summary>
	public enum GridMouseOverMode
	{
		/// <summary> No highlighting. </summary>
		None = 0,

		/// <summary> Highlighting follows the selection mode. </summary>
		Selection = 1,

		/// <summary> The cell under the mouse is highlighted. </summary>
		Cell = 2,

		/// <summary> The row under the mouse is highlighted. </summary>
		Row = 3,

		/// <summary> The column under the mouse is highlighted. </summary>
		Column = 4
	}

	/// <summary>
	/// Creates and disposes the elements that represent grid cells and cell editors.
	/// </summary>
	public interface ICellFactory
	{
		/// <summary>
		/// Cells made by CreateCell are returned to DisposeCell when no longer used.
		/// </summary>
		FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng);
		FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng);
		void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell);
	}

	/// <summary>
	/// Allows a custom cell to request measuring by layout.
	/// </summary>
	public interface ICustomCellRender
	{
		bool RequireMeasureByLayout();
	}

	/// <summary>
	/// Value converter that also provides the list of values for the cell editor.
	/// </summary>
	public interface IEditValueConverter : IValueConverter
	{
		ICollection Values { get; }
		bool Exclusive { get; }
	}

	/// <summary>
	/// Allows to change merged range on grid rendering stage.
	/// </summary>
	public interface IMergeManager
	{
		CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng);
	}

	/// <summary>
	/// Creates the paginator used to print the grid.
	/// </summary>
	public interface IPrintFactory
	{
		DocumentPaginator CreatePrintPaginator(Size pageSize, List<FrameworkElement> pages, PrintParameters printParameters, List<int> colBreaks, List<int> rowBreaks, double zoom);
	}
}
