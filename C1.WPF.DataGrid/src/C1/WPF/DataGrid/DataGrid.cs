/*
 * Public delegates, enums and small interfaces shared across the grid: signatures for preparing,
 * ending and cancelling cell edits, options for clipboard, selection, filtering, sorting, layout,
 * scrolling and print scaling, plus the internal RelativePositionType. Most enums take default
 * sequential values; the ones with explicit or combined values are noted where they are declared.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF.DataGrid
{
	public delegate void C1CollectionChangedEventHandler(object sender, C1CollectionChangedEventArgs e);
    public enum C1RowIndexHeaderMode
    {
        RowIndex,
        DataIndex
    }
    public delegate void CancellingCellEditEventHandler(FrameworkElement editingElement, object uneditedValue);

    /// <summary>
    /// Bit values: None 0, ExcludeHeader 1, IncludeColumnHeaders 3, IncludeRowHeaders 5,
    /// IncludeAllHeaders 7. Every non-None value contains bit 1, so a HasFlag(ExcludeHeader) test
    /// is true for all of them.
    /// </summary>
    [Flags]
    public enum DataGridClipboardMode
    {
        None,
        ExcludeHeader,
        IncludeColumnHeaders = 1 | 2,
        IncludeRowHeaders = 1 | 4,
        IncludeAllHeaders = 1 | 2 | 4,
    }
    public enum DataGridColumnFreezing
    {
        None,
        Left,
    }
    public enum DataGridColumnHeaderClickAction
    {
        Sort,
        Select
    }
    public enum DataGridDateTimeColumnEditMode
    {
        Date,
        Time,
        DateTime,
        Custom
    }
    public enum DataGridFilterCombination
	{
		None,
		And,
		Or
	}
    public enum DataGridFilterOperation
	{
		Contains,
		NotContains,
		Equal,
		GreaterThan,
		GreaterThanOrEqual,
		IsEmpty,
		IsNotEmpty,
		IsOneOf,
		LessThan,
		LessThanOrEqual,
		NotEqual,
		StartsWith,
		EndsWith,
		All,
		None,
		Some
	}
    public enum DataGridFilterType
	{
        CheckBox,
        MultiValue,
		DateTime,
		Numeric,
		Text,
        Other,
	}
    /// <summary>
    /// All equals Horizontal | Vertical (1 | 2 = 3), although the enum carries no Flags attribute.
    /// </summary>
    public enum DataGridGridLinesVisibility
	{
		All = 3,
		Horizontal = 1,
		Vertical = 2,
		None = 0
	}
    public enum DataGridGroupRowPosition
	{
		AboveData,
		BelowData,
	}
	/// <summary>
	/// All is Column | Row (1 | 2 = 3), and None is the empty set.
	/// </summary>
	[Flags]
    public enum DataGridHeadersVisibility
	{
		Column = 1,
		Row = 2,
		All = 3,
		None = 0
	}
    public enum DataGridNewRowVisibility
	{
		Top,
		Bottom,
	}
    public enum DataGridOptionsVisibility
	{
		Visible,
		OnMouseOver,
	}
    public enum DataGridRowDetailsVisibilityMode
	{
		VisibleWhenSelected,
		Visible,
		Collapsed
	}
    public enum DataGridRowType
	{
		Undefined,
		Item,
		New,
		Group,
		Top,
		Bottom
	}
    public enum DataGridScrollMode
	{
		RealTime,
		Deferred,
	}
    public enum DataGridScrollStepUnitType
	{
		Discrete,
		Pixel
	}
    public enum DataGridSelectionMode
    {
        None,
        SingleCell,
        SingleRow,
        SingleColumn,
        SingleRange,
        MultiRow,
        MultiColumn,
        MultiRange
    }
    /// <summary>
    /// Explicit values, so None is also the enum's default (zero) value.
    /// </summary>
    public enum DataGridSortDirection
	{
		None = 0,
		Ascending = 1,
		Descending = 2
	}
    public enum DataGridUnitType
	{
		Auto,
		Pixel,
		Star,
		AutoStar
	}
    public delegate void EndingCellEditEventHandler(FrameworkElement editingElement);
    public interface IDataGridInputHandlingStrategy
    {
        void HandleKeyDown(KeyEventArgs e);
    }
    public interface IFilterSource
	{
		FilterSourceInfo FilterSource { get; set; }
	}
    public delegate object PreparingCellEditEventHandler(FrameworkElement editingElement);
    internal enum RelativePositionType
    {
        BeforeFirstFrozen,
        FirstFrozen,
        ScrollingArea,
        EmptyZone,
        LastFrozen,
        AfterLastFrozen
    }
    public enum ScaleMode
    {
        ActualSize,
        PageWidth,
        SinglePage,
    }
}
