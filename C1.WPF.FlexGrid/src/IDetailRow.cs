/*
 * Detail rows report children, collapse state, placement and range.
 */
using C1.WPF.FlexGrid;

internal interface IDetailRow
{
	bool HasChildren { get; }
	bool IsCollapsed { get; set; }
	bool IsAboveData { get; }
	CellRange GetCellRange();
}
