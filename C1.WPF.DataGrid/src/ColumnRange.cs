/*
 * Pairs a cloned grid fragment with the first and last indices, in display order, of the columns
 * it prints.
 */
using C1.WPF.DataGrid;

internal class ColumnRange
{
	private readonly C1DataGrid _grid;
	private readonly int _start;
	private readonly int _end;
	public ColumnRange(C1DataGrid grid, int start, int end)
	{
		_grid = grid;
		_start = start;
		_end = end;
	}
	public C1DataGrid Grid { get { return _grid; } }
	public int StartColumn { get { return _start; } }
	public int EndColumn { get { return _end; } }
}
