using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Gives access to information about the location of the mouse cursor.
/// </summary>
public class HitTestInfo
{
	private C1FlexGrid owner;

	private GridPanel hitPanel;

	private Point hitPoint;

	private int hitRow;

	private int hitColumn;

	private RoutedEventArgs mouseArgs;

	/// <summary>
	/// Gets the type of cell that the mouse cursor is currently over.
	/// </summary>
	public CellType CellType
	{
		get
		{
			if (hitPanel != null)
			{
				return hitPanel.CellType;
			}
			return CellType.None;
		}
	}

	/// <summary>
	/// Gets the panel (see <see cref="T:C1.WPF.FlexGrid.GridPanel" />) that contains the cell
	/// that the mouse cursor is currently over.
	/// </summary>
	public GridPanel Panel => hitPanel;

	/// <summary>
	/// Gets the coordinates of the mouse cursor within the panel
	/// (see <see cref="P:C1.WPF.FlexGrid.HitTestInfo.Panel" />).
	/// </summary>
	public Point Point => hitPoint;

	/// <summary>
	/// Gets the row index of the cell that the mouse cursor is currently over.
	/// Row coordinates are relative to the cell panel where the cell resides.
	/// </summary>
	public int Row => hitRow;

	/// <summary>
	/// Gets the column index of the cell that the mouse cursor is currently over.
	/// Column coordinates are relative to the cell panel where the cell resides.
	/// </summary>
	public int Column => hitColumn;

	/// <summary>
	/// Gets the cell range (<see cref="T:C1.WPF.FlexGrid.CellRange" />) of the cell that the mouse cursor is currently over.
	/// </summary>
	public CellRange CellRange => new CellRange(hitRow, hitColumn);

	/// <summary>
	/// Gets the rectangle coordinates (in the grid control's coordinate system) of the cell that the mouse cursor is currently over.
	/// </summary>
	public Rect Rect
	{
		get
		{
			if (hitPanel != null && hitRow > -1 && hitColumn > -1)
			{
				return hitPanel.GetCellRect(hitRow, hitColumn);
			}
			return Rect.Empty;
		}
	}

	/// <summary>
	/// Gets the mouse event's arguments. It can be used to get additional data like mouse buttons, keyboard keys, etc..
	/// </summary>
	/// <remarks>
	/// You can use the mouse event arguments to get information on the mouse position at the time of the event.
	/// However, the grid does not always cast the mouse event arguments to <see cref="T:System.Windows.Input.MouseEventArgs" />
	/// so you should use the static methods provided by the base class (<see cref="T:C1.WPF.FlexGrid.C1InputEventArgs" />) rather than
	/// trying to cast the event argument. The <see cref="M:C1.WPF.FlexGrid.C1InputEventArgs.GetPosition(System.Windows.RoutedEventArgs,System.Windows.UIElement)" />
	/// method, in particular, is robust than the methods or properties of <see cref="T:System.Windows.Input.MouseEventArgs" />.
	/// </remarks>
	public RoutedEventArgs MouseEventArgs => mouseArgs;

	internal HitTestInfo(C1FlexGrid grid, RoutedEventArgs e)
	{
		mouseArgs = e;
		// Position is taken through C1InputEventArgs since e may not be a MouseEventArgs.
		Point point = default(Point);
		point = C1InputEventArgs.GetPosition(e, grid);
		HitTest(grid, point);
	}

	internal HitTestInfo(GridPanel panel, RoutedEventArgs e)
	{
		mouseArgs = e;
		Point point = default(Point);
		point = C1InputEventArgs.GetPosition(e, panel);
		HitTest(panel, point);
	}

	internal HitTestInfo(C1FlexGrid grid, Point pt)
	{
		HitTest(grid, pt);
	}

	private void HitTest(C1FlexGrid grid, Point pt)
	{
		owner = grid;
		hitPoint = pt;
		// -1 marks no cell; Rect returns Rect.Empty until both indices are set.
		hitRow = (hitColumn = -1);
		// Layout is forced so hit testing uses current sizes; a zero-size grid hits nothing.
		grid.UpdateLayout();
		Size renderSize = grid.RenderSize;
		if (renderSize.Width == 0.0 || renderSize.Height == 0.0)
		{
			return;
		}
		GridPanel gridPanel = null;
		IInputElement hoveredInputElement = grid.InputHitTest(pt);
		Run run = hoveredInputElement as Run;
		// A Run is not a Visual, so text hits climb to the Border around its TextBlock before
		// walking up the visual tree.
		Visual visual = ((!(run is Run run2)) ? (hoveredInputElement as Visual) : ((run2.Parent is TextBlock textBlock) ? (Extensions.FindParent<Border>(textBlock)?.Parent as Visual) : (hoveredInputElement as Visual)));
		while (visual != null)
		{
			gridPanel = visual as GridPanel;
			// Only a panel of this grid counts; nested grids' panels are skipped.
			if (gridPanel != null && gridPanel.Grid == owner)
			{
				break;
			}
			visual = VisualTreeHelper.GetParent(visual) as Visual;
		}
		if (gridPanel != null)
		{
			// The point is moved into panel coordinates before the panel-level test.
			pt = grid.TransformToVisual(gridPanel).Transform(pt);
			HitTest(gridPanel, pt);
		}
	}

	private void HitTest(GridPanel panel, Point pt)
	{
		owner = panel.Grid;
		hitPanel = panel;
		hitPoint = pt;
		hitRow = (hitColumn = -1);
		double frozenWidth = hitPanel.Columns.GetFrozenSize();
		double frozenHeight = hitPanel.Rows.GetFrozenSize();
		Point scrollOffset = hitPanel.ScrollOffset;
		// Points inside the frozen area are not scrolled; others are shifted by the scroll offset
		// before the index lookup.
		if (pt.X < 0.0 || pt.X > frozenWidth)
		{
			pt.X -= scrollOffset.X;
		}
		if (pt.Y < 0.0 || pt.Y > frozenHeight)
		{
			pt.Y -= scrollOffset.Y;
		}
		hitRow = hitPanel.Rows.GetItemAt(pt.Y);
		hitColumn = hitPanel.Columns.GetItemAt(pt.X);
	}
}
