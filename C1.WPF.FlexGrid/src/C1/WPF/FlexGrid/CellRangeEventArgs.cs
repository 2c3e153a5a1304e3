using System.ComponentModel;
using System.Windows;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Provides data for events that represent a range of cells in a certain panel
/// (see <see cref="P:C1.WPF.FlexGrid.CellRangeEventArgs.Panel" />).
/// </summary>
/// <remarks>
/// When subscribing to a FlexGrid event, check the event argument's class. If it derives from
/// <c>CellRangeEventArgs</c>, the argument can be cast to <c>CellRangeEventArgs</c> and used to
/// access the additional data that this class provides.
/// </remarks>
public class CellRangeEventArgs : CancelEventArgs
{
	/// <summary>
	/// Gets the type of cell the range refers to.
	/// </summary>
	public CellType CellType => Panel.CellType;

	/// <summary>
	/// Gets the range of cells the event refers to.
	/// </summary>
	public CellRange CellRange { get; }

	/// <summary>
	/// Gets the <see cref="P:C1.WPF.FlexGrid.CellRangeEventArgs.Row" /> of the top-left
	/// cell the event refers to.
	/// </summary>
	public int Row => CellRange.Row;

	/// <summary>
	/// Gets the <see cref="P:C1.WPF.FlexGrid.CellRangeEventArgs.Column" /> of the
	/// top-left cell the event refers to.
	/// </summary>
	public int Column => CellRange.Column;

	/// <summary>
	/// Gets the <see cref="T:C1.WPF.FlexGrid.GridPanel" /> containing the cells
	/// (see <see cref="P:C1.WPF.FlexGrid.CellRangeEventArgs.CellType" />) the event refers to.
	/// </summary>
	public GridPanel Panel { get; }

	/// <summary>
	/// Initializes a new instance of the <see cref="T:C1.WPF.FlexGrid.CellRangeEventArgs" /> class.
	/// </summary>
	/// <param name="panel">The panel containing the cells to refer to.</param>
	/// <param name="rng">The cell range to refer to.</param>
	public CellRangeEventArgs(GridPanel panel, CellRange rng)
	{
		// CellType is read from this panel, so a null panel makes CellType throw.
		Panel = panel;
		// Row and Column are the top-left of this range; the range is stored as given.
		CellRange = rng;
	}
}
