using C1.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.FlexGrid
{
	/// <summary>
	/// Creates cells for the <see cref="GridPanel"/> class.
	/// </summary>
	public class CellFactory : ICellFactory, ICustomCellRender
	{
		private static Thickness _togglePadding = new Thickness(4, 0, 4, 0);
		private static Thickness _validationPadding = new Thickness(4);
		private static Thickness CellBorderThickness = new Thickness(0, 0, 1, 1);
		private static Thickness CellBorderThicknessRight = new Thickness(0, 0, 1, 0);
		private static Thickness CellBorderThicknessBottom = new Thickness(0, 0, 0, 1);
		private static Thickness CellBorderThicknessOne = new Thickness(0, 0, 1, 1);
		private static Thickness CellBorderThicknessEmpty = C1.Util.Util.ThicknessEmpty;

		internal const string DefaultCellTag = "default cell content";
		private static BitmapImage _errorImage = null;
		private const double ToggleButtonSize = 10;
		private const double SortingIconSize = 10;
		private const int _cellRendererNumberOfCells = 6; // row headers, data cell, column footers, column headers, bottom left cells, top left cells.
		private const int _cellRendererNumberOfIcons = 8; // one for header, sort symbol, error symbol for row header, error symbol for cell, group toggle, increment/decrement buttons for numeric edit field, drop-down button for combo edit field

		private C1FlexGrid _owner;
		private Dictionary<DataTemplate, List<UIElement>> _templateToRecyclableElementCache = new Dictionary<DataTemplate, List<UIElement>>();
		private Dictionary<UIElement, bool> _recyclableCellElements = new Dictionary<UIElement, bool>();

		/// <summary>
		/// Creates the element that displays a cell.
		/// </summary>
		public virtual FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			// create a new border
			var bdr = CreateCellBorder(grid, cellType, rng);

			// An invalid range still gets a styled border, so the panel has an element to place,
			// but it gets no content and no selection or hover state.
			if (!rng.IsValid)
			{
				return bdr; // out of range
			}

			// create content
			switch (cellType)
			{
				case CellType.Cell:
					CreateCellContent(grid, bdr, rng);
					break;

				case CellType.ColumnHeader:
					CreateColumnHeaderContent(grid, bdr, rng);
					break;

				case CellType.ColumnFooter:
					CreateColumnFooterContent(grid, bdr, rng);
					break;

				case CellType.RowHeader:
					CreateRowHeaderContent(grid, bdr, rng);
					break;

				case CellType.TopLeft:
					CreateTopLeftContent(grid, bdr, rng);
					break;

				case CellType.BottomLeft:
					CreateBottomLeftContent(grid, bdr, rng);
					break;
			}

			// State is applied last because selection and hover backgrounds must override the row
			// background set when the border was made.
			ApplyCellState(grid, cellType, rng, bdr, false);

			return bdr;
		}

		/// <summary>
		/// Creates cell editor for editable column
		/// </summary>
		public virtual FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			// create a new border
			var bdr = CreateCellBorder(grid, cellType, rng);

			// This background is applied before ApplyCellState, and that call may replace it with
			// the cursor or selection colors.
			if (grid.EditorBackground != null)
				bdr.Background = grid.EditorBackground;

			// create content only if within bounds
			if (!grid.IsRangeInBounds(rng))
			{
				return bdr;
			}

			CreateCellContentEditor(grid, bdr, rng);

			ApplyCellState(grid, cellType, rng, bdr, true);

			// The group toggle is added after ApplyCellState so that the toggle is wrapped
			// together with the finished editor content.
			var gr = grid.Rows[rng.Row] as GroupRow;
			if (gr != null && rng.Column <= grid.Columns.FirstVisibleIndex)
			{
				Brush foreground = gr.GetForegroundBrush(grid);
				var groupToggle = CreateGroupToggle(grid, gr, gr.IsCollapsed, foreground);
				var originalContentAsUIElement = bdr.Child;
				// The toggle stays in auto-sized column 0 and the editor moves to column 1 (see
				// SetCellIcon).
				SetCellIcon(bdr, groupToggle, originalContentAsUIElement, 0);
			}

			// return element
			return bdr;
		}

		/// <summary>
		/// This event is called immediately before any customization is to be applied to the cell <see cref="Border"/> element, typically near the
		/// end of the creation process. For example, by overriding this method, users can incorporate logic to create and assign something like a
		/// cell tooltip to an item in the grid based on the <see cref="CellRange"/> to which an event pertains.
		/// </summary>
		/// <param name="grid">The <see cref="C1FlexGrid"/> that has called this callback.</param>
		/// <param name="cellType">Indicates the <see cref="CellType"/> of the cell with which this callback is associated.</param>
		/// <param name="rng"><see cref="CellRange"/> pertaining to the cell, i.e. the indexes of the row and column where the cell is located in the grid.</param>
		/// <param name="bdr">The framework element <see cref="Border"/> that is the parent of the cell content.</param>
		public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr)
		{
		}

		/// <summary>
		/// This event is invoked as a part of the cell recycling process, which allows a grid to reuse visual
		/// elements created to display items in the grid to new items of the grid rather than initializing
		/// new elements. This is why it is important to clean up cell data from elements representing the former
		/// item, as there is a chance that the element will be used by a later new item.
		/// </summary>
		/// <param name="grid">The <see cref="C1FlexGrid"/> that has called this callback.</param>
		/// <param name="cellType">Indicates the <see cref="CellType"/> of the cell with which this callback is associated.</param>
		/// <param name="cell">The cell element, typically the child of the parent element with type <see cref="Border"/> (<see cref="UIElement"/>), that is to be disposed.</param>
		public virtual void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell)
		{
			// Only Border cells are cleaned. Anything else passed in is left as it is.
			var bdr = cell as Border;
			if (bdr != null)
			{
				var child = bdr.Child;
				// Template elements tracked in _recyclableCellElements keep their bindings because
				// they are handed out again by GetDataTemplateContent. Other content is cleared so
				// it no longer holds the old item.
				if (child != null && !_recyclableCellElements.ContainsKey(child))
				{
					if (child is TextBlock)
					{
						child.ClearValue(TextBlock.TextProperty);
					}
					else if (child is CheckBox)
					{
						bdr.Child.ClearValue(ToggleButton.IsCheckedProperty);
					}
					else if (bdr.Child is TextBox)
					{
						child.ClearValue(TextBox.TextProperty);
					}
					else
					{
						C1.Util.Util.CancelBindings(bdr);
					}
				}
				// This undoes the handler that CreateDataCellContent attaches to checkbox cells.
				// Without it, a reused border would keep reacting to clicks.
				if (child is CheckBox)
				{
					bdr.MouseLeftButtonDown -= VerifyMouseLeftButton;
				}
				// Clearing Child leaves the recyclable element with no parent.
				// GetDataTemplateContent uses that as the test that the element is free again.
				bdr.DataContext = null;
				bdr.Child = null;
			}
		}

		/// <summary>
		/// Creates a border element to delineate the cells in the grid.
		/// </summary>
		public virtual Border CreateCellBorder(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			// create border element
			Border bdr = new Border();

			// initialize border specifically for row
			Brush bkg = null;
			switch (cellType)
			{
				case CellType.Cell:

					// set border data context
					var row = grid.Rows[rng.Row];
					// Data cells take the row's item as their data context, so column bindings
					// resolve against it.
					bdr.DataContext = row.DataItem;

					// set border backbround
					bkg = row.GetBackgroundBrush(grid, rng);

					// set borders appropriately
					bdr.BorderThickness = GetBorderThickness(grid, rng);
					bdr.BorderBrush = grid.CachedGridLinesBrush;
					bdr.Padding = GetCellPadding(grid, grid.Cells, rng);
					break;

				case CellType.ColumnHeader:
					bdr.BorderThickness = CellBorderThickness;
					bdr.BorderBrush = grid.CachedHeaderGridLinesBrush;
					// Within the ColumnHeader case this condition is always true, so headers
					// always use the ColumnHeaders panel padding.
					bdr.Padding = cellType == CellType.ColumnHeader
						? GetCellPadding(grid, grid.ColumnHeaders, rng)
						: GetCellPadding(grid, grid.ColumnFooters, rng);
					// A CellRange with row -1 asks whether the whole column is selected. If no
					// selected brush is set, the normal header brush is used.
					bkg = grid.GetSelectedState(new CellRange(-1, rng.Column)) != SelectedState.None
						? grid.CachedColumnHeaderSelectedBackgroundBrush ?? grid.CachedColumnHeaderBackgroundBrush
						: grid.CachedColumnHeaderBackgroundBrush;
					break;

				case CellType.ColumnFooter:
					bdr.BorderThickness = CellBorderThickness;
					bdr.BorderBrush = grid.CachedHeaderGridLinesBrush;
					// Within the ColumnFooter case this condition is always false, so footers
					// always use the ColumnFooters panel padding.
					bdr.Padding = cellType == CellType.ColumnHeader
						? GetCellPadding(grid, grid.ColumnHeaders, rng)
						: GetCellPadding(grid, grid.ColumnFooters, rng);
					bkg = grid.CachedColumnHeaderBackgroundBrush;
					break;

				case CellType.RowHeader:
					bdr.BorderThickness = CellBorderThickness;
					bdr.BorderBrush = grid.CachedHeaderGridLinesBrush;
					bdr.Padding = _togglePadding;
					// A CellRange with column -1 asks for the selected state of the whole row.
					bkg = grid.GetSelectedState(new CellRange(rng.Row, -1)) != SelectedState.None
						? grid.CachedRowHeaderSelectedBackgroundBrush ?? grid.CachedRowHeaderBackgroundBrush
						: grid.CachedRowHeaderBackgroundBrush;
					break;

				case CellType.BottomLeft:
					bdr.BorderThickness = CellBorderThickness;
					bdr.BorderBrush = grid.CachedHeaderGridLinesBrush;
					bdr.Padding = _togglePadding;
					bkg = grid.CachedRowHeaderBackgroundBrush;
					break;

				case CellType.TopLeft:
					bkg = grid.TopLeftCellBackground; // background for top left
					bdr.BorderThickness = CellBorderThickness;
					bdr.BorderBrush = grid.CachedHeaderGridLinesBrush;
					bdr.Padding = _togglePadding;
					break;

				case CellType.BottomRight:
					bkg = grid.BottomRightCellBackground; // background for bottom right
					break;
			}

			// use defaults where appropriate
			bdr.Background = bkg ?? C1.Util.Util.TransparentBrush;
			// The cell inherits the grid's language so that bound values are formatted with the
			// same culture.
			bdr.Language = grid.Language;

			// return border element
			return bdr;
		}

		/// <summary>
		/// Gets the padding.
		/// </summary>
		/// <returns>The padding.</returns>
		/// <param name="grid">Grid.</param>
		/// <param name="panel">Panel.</param>
		/// <param name="rng">Rng.</param>
		public virtual Thickness GetCellPadding(C1FlexGrid grid, GridPanel panel, CellRange rng)
		{
			// Thickness is a struct, so the shared static value is copied here before it is
			// changed.
			Thickness padding = _togglePadding;

			// check if it's group row
			if (grid.Rows.MaxGroupLevel > -1)
			{
				// gr is null for ordinary data rows. Those rows are indented one level past the
				// deepest group. For example, with MaxGroupLevel 1 and TreeIndent 20, a data row
				// gets Left = 4 + 20*2 = 44, and a level-0 group row gets Left = 4.
				var gr = panel.Rows[rng.Row] as GroupRow;
				// Indentation applies only up to the first visible column, so the tree shape shows
				// in a single column.
				if (rng.Column <= panel.Columns.FirstVisibleIndex)
				{
					// compute the indentation
					int rowLevel = gr == null ? grid.Rows.MaxGroupLevel + 1 : Math.Max(0, gr.Level);
					padding.Left += grid.TreeIndent * rowLevel;
				}
			}

			// return default padding
			return padding;
		}

		/// <summary>
		/// This is called to create the thickness for the grid lines.
		/// </summary>
		/// <param name="grid">The <see cref="C1FlexGrid"/> owning the cells.</param>
		/// <param name="rng">The range of the cell being created thus which can be used to determine if a cell is in the last row or column.</param>
		public virtual Thickness GetBorderThickness(C1FlexGrid grid, CellRange rng)
		{
			switch (grid.CachedGridLinesVisibility)
			{
				case GridLinesVisibility.Horizontal:
					return CellBorderThicknessBottom;
				case GridLinesVisibility.Vertical:
					// In vertical-only mode, group rows in a grid without child items also get a
					// bottom line. This keeps group headers separated from the rows under them.
					return grid.Rows[rng.Row] is GroupRow && grid.GetChildItemsProperty() == null
						? CellBorderThicknessOne
						: CellBorderThicknessRight;
				case GridLinesVisibility.None:
					return CellBorderThicknessEmpty;
				default:
					return CellBorderThicknessOne;
			}
		}

		/// <summary>
		/// Create the content of a column header.
		/// </summary>
		/// <param name="grid">Owner grid.</param>
		/// <param name="bdr">Border element.</param>
		/// <param name="rng">Range.</param>
		public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			// create new element
			var element = new TextBlock();
			element.VerticalAlignment = VerticalAlignment.Center;

			// add it to the border
			bdr.Child = element;

			// get header text
			var text = grid.ColumnHeaders[rng.Row, rng.Column];
			if (text != null)
			{
				element.Text = text.ToString();
			}

			// bind header to column if no text (and no custom HeaderTemplate)
			if (string.IsNullOrEmpty(element.Text) && (rng.Row == 0))
			{
				// get header from binding
				element.Text = grid.Columns[rng.Column].GetBoundHeader() ?? "";
			}

			// configure header's text
			if (grid.ColumnHeaderForeground != null)
			{
				element.Foreground = grid.ColumnHeaderForeground;
			}

			if (grid.HeaderFontWeight.HasValue)
			{
				element.FontWeight = grid.HeaderFontWeight.Value;
			}

			//create new element with HeaderTemplate content
			var c = grid.Columns[rng.Column];
			// A HeaderTemplate replaces the TextBlock built above. Text, foreground and font
			// weight are then discarded, and the template's left and right toggle padding is
			// removed.
			if (c.HeaderTemplate != null)
			{
				bdr.Padding = AdjustPaddingForDataTemplate(bdr.Padding);
				bdr.Child = GetDataTemplateContent(grid, c.HeaderTemplate);
				if (bdr.Child != null)
				{
					bdr.Child.InvalidateMeasure();
				}
			}

			// adjust content to conform to the cell
			ApplyStyles(grid, grid.ColumnHeaders, rng, bdr, false);

			//set tooltip to column header
			System.Windows.Controls.ToolTipService.SetToolTip(bdr, c.ToolTip);

			// attach sorting symbol
			if (grid.ShowSort && IsSortSymbolRow(grid, rng))
			{
				ListSortDirection? direction = GetSortDirection(ref rng, grid);
				if (direction != null)
				{
					var symbol = GetSortIconSymbol(grid, direction.Value);

					//update size for old C1Icons
					var defaultSortAscending = C1FlexGrid.SortAscendingIconTemplateProperty.GetMetadata(typeof(C1FlexGrid)).DefaultValue as C1IconTemplate;
					var defaultSortDescending = C1FlexGrid.SortDescendingIconTemplateProperty.GetMetadata(typeof(C1FlexGrid)).DefaultValue as C1IconTemplate;
					if ((grid.SortAscendingIconTemplate == defaultSortAscending && direction == ListSortDirection.Ascending) || (grid.SortDescendingIconTemplate == defaultSortDescending && direction == ListSortDirection.Descending))
					{
						symbol.Width = SortingIconSize;
						symbol.Height = SortingIconSize;
					}

					// sortOrder appear after the header
					SetCellIcon(bdr, bdr.Child, symbol, 1);
				}
			}

			//show the collapsed group toggle
			if (grid.ShowOutlineBar && rng.Row == grid.ColumnHeaders.Rows.Count - 1 && rng.Column <= grid.Columns.FirstVisibleIndex)
			{
				// MaxGroupLevel is zero-based, so +1 gives the number of levels. Hierarchical
				// grids with child items use one level fewer. For example, MaxGroupLevel 1 gives 2
				// buttons, and only 1 when child items are used.
				int maxLevel = grid.Rows.MaxGroupLevel + 1;
				if (grid.GetChildItemsProperty() != null)
					maxLevel--;
				if (maxLevel > 0)
					CreateCollapsedGroupToggle(bdr, grid, maxLevel);
			}
		}

		/// <summary>
		/// Gets the sort direction of the column in the specified range.
		/// </summary>
		/// <param name="grid">The owning grid.</param>
		/// <param name="rng">The range in question.</param>
		/// <returns>The sort direction of the column, or null if the column is not sorted.</returns>
		protected static ListSortDirection? GetSortDirection(ref CellRange rng, C1FlexGrid grid)
		{
			// Sort state is read from the grid that owns the columns, which may not be the grid
			// passed in. An empty column collection falls back to the given grid.
			C1FlexGrid owner = grid.Columns.Count > 0 ? grid.Columns[0].Grid : grid;
			return owner.GetSortDirection(rng.Column);
		}

		/// <summary>
		/// This applies selection, cursor and hover backgrounds on top of the content styles, then
		/// calls the ApplyCellStyles hook last so overrides win.
		/// </summary>
		internal void ApplyCellState(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr, bool isEditor)
		{
			bool hasStyle = false;

			GridMouseOverMode actualHoverMode = grid.ActualMouseOverMode;
			// determine which style to apply, if any.
			if (cellType == CellType.Cell)
			{
				Row row = grid.Rows[rng.Row];
				Column col = grid.Columns[rng.Column];
				// Detail rows never show a selection or cursor state.
				if (!(row is DetailRow))
				{
					// check if the cell is selected/cursor
					var cellState = grid.GetSelectedState(rng);
					if (cellState == SelectedState.Selected)
					{
						// _cellStateStyle is one static instance shared by every factory.
						// Background and Foreground must be set each time before Apply, or values
						// from the previous cell would carry over.
						_cellStateStyle.Background = grid.SelectionBackground;
						_cellStateStyle.Foreground = grid.SelectionForeground ?? col.Foreground ?? grid.Foreground;
						_cellStateStyle.Apply(bdr);
						hasStyle = true;
					}
					else if (cellState == SelectedState.Cursor)
					{
						_cellStateStyle.Background = isEditor && grid.EditorBackground != null
							? grid.EditorBackground
							: grid.CursorBackground;
						_cellStateStyle.Foreground = isEditor && grid.EditorForeground != null
							? grid.EditorForeground
							: grid.CursorForeground != null ? grid.CursorForeground : grid.SelectionForeground;
						if (_cellStateStyle.Foreground == null)
						{
							_cellStateStyle.Foreground = col.Foreground ?? grid.Foreground;
						}
						_cellStateStyle.Apply(bdr);
						hasStyle = true;

						// a cursor without background lets the mouse over state show through
						if (_cellStateStyle.Background == null && actualHoverMode != GridMouseOverMode.None && bdr.Background == grid.MouseOverBrush)
						{
							hasStyle = false;
						}
					}
				}

				// group row
				if (row is GroupRow && rng.Column == 0)
				{
					var element = bdr.Child as FrameworkElement;
					if (element != null)
					{
						element.HorizontalAlignment = HorizontalAlignment.Left;
					}
				}
			}

			if (actualHoverMode != GridMouseOverMode.None)
			{
				// A mouseOverRowIndex of -1 means the pointer has left the rows. The background is
				// rebuilt from a fresh border plus styles to clear any hover brush that was left
				// over. Building a throwaway border is how the base background is recovered.
				if (!hasStyle && grid.mouseOverRowIndex == -1 && grid.currentCellType != CellType.None)
				{
					Border border = CreateCellBorder(grid, cellType, rng);
					if (border != null)
					{
						ApplyStyles(grid, grid.GetPanel(cellType), rng, border, isEditor);
						bdr.Background = border.Background;
					}
				}
				else if (!isEditor)
					ApplyHoverStyle(grid, cellType, rng, bdr, actualHoverMode);
			}

			ApplyCellStyles(grid, cellType, rng, bdr);
		}

		/// <summary>
		/// Only the cell, row or column under the mouse gets MouseOverBrush. Row mode reaches row
		/// headers and cells only, and column mode reaches column headers and cells only.
		/// </summary>
		internal protected void ApplyHoverStyle(C1FlexGrid grid, CellType cellType, CellRange rng,
			Border bdr, GridMouseOverMode actualHoverMode)
		{
			switch (actualHoverMode)
			{
				case GridMouseOverMode.Cell:
					// check if the cell is currently affected
					if (rng.Row == grid.mouseOverRowIndex
						&& rng.Column == grid.mouseOverColumnIndex
						&& grid.currentCellType == CellType.Cell
						&& cellType == CellType.Cell)
					{
						bdr.Background = grid.MouseOverBrush;
					}
					break;

				case GridMouseOverMode.Row:
					if (rng.Row == grid.mouseOverRowIndex
						&& (grid.currentCellType == CellType.RowHeader ||
						 grid.currentCellType == CellType.Cell)
						&& (cellType == CellType.RowHeader || cellType == CellType.Cell))
					{
						bdr.Background = grid.MouseOverBrush;
					}
					break;

				case GridMouseOverMode.Column:
					if (rng.Column == grid.mouseOverColumnIndex
						&& (grid.currentCellType == CellType.ColumnHeader ||
						 grid.currentCellType == CellType.Cell)
						&& (cellType == CellType.ColumnHeader || cellType == CellType.Cell))
					{
						bdr.Background = grid.MouseOverBrush;
					}
					break;
			}
		}

		/// <summary>
		/// This builds maxlevel+1 level buttons in columns 0..maxlevel and moves the original
		/// header to column maxlevel+1. For maxlevel 2, the buttons are labeled 1, 2 and 3 and the
		/// header sits in column 3.
		/// </summary>
		private void CreateCollapsedGroupToggle(Border cell, C1FlexGrid grid, int maxlevel)
		{
			var original = cell.Child as FrameworkElement;
			if (original != null)
			{
				// The original must be detached from the cell before it can be added to the new
				// Grid, because an element can have only one visual parent.
				cell.Child = null;

				var grd = new Grid();
				for (int colLevel = 0; colLevel <= maxlevel; colLevel++)
				{
					var colDef = new ColumnDefinition();
					grd.ColumnDefinitions.Add(colDef);
					colDef.MinWidth = grid.TreeIndent;
					colDef.Width = new GridLength(1, GridUnitType.Auto);
					FrameworkElement gt = CreateCollapsedGroupIcon(grid, colLevel);
					gt.SetValue(Grid.ColumnProperty, colLevel);
					grd.Children.Add(gt);
				}

				// add entry for original content
				var newColDef = new ColumnDefinition();
				grd.ColumnDefinitions.Add(newColDef);

				// clean up original
				original.SetValue(Grid.ColumnProperty, maxlevel + 1);
				original.Margin = _togglePadding;

				grd.Children.Add(original);
				cell.Padding = _togglePadding;
				cell.Child = grd;
			}
		}

		private FrameworkElement CreateCollapsedGroupIcon(C1FlexGrid grid, int level)
		{
			var border = new Border
			{
				Background = C1.Util.Util.TransparentBrush,
				BorderThickness = new Thickness(0, 0, 1, 0),
				BorderBrush = grid.CachedHeaderGridLinesBrush
			};
			// Handling the tap stops it from also reaching the header's own click handling, such
			// as sorting.
			new C1TapHelper(border, false, false).Tapped += (sender, e) =>
			{
				e.Handled = true;
				grid.CollapseGroupsToLevel(level);
			};

			// Visual cue to collapse group level
			border.MouseEnter += (sender, e) => (border.Child as TextBlock).Opacity = 1;
			border.MouseLeave += (sender, e) => (border.Child as TextBlock).Opacity = 0.4;

			var textblock = new TextBlock
			{
				Opacity = 0.4,
				Foreground = grid.CachedForegroundBrush,
				Text = string.Format("{0}", level + 1),
				VerticalAlignment = VerticalAlignment.Center,
				TextAlignment = TextAlignment.Center,
				Margin = new Thickness(6, 0, 6, 0)
			};
			border.Child = textblock;
			return border;
		}

		/// <summary>
		/// The icon argument always goes to column 1 and the original argument stays in column 0.
		/// iconColumn only chooses which of the two columns is auto-sized; the other one takes the
		/// remaining space. Callers that pass the toggle as original and 0 get the toggle in an
		/// auto column on the left.
		/// </summary>
		private void SetCellIcon(Border cell, UIElement original, UIElement icon, int iconColumn)
		{
			var grd = new Grid();
			grd.Background = C1.Util.Util.TransparentBrush;
			grd.ColumnDefinitions.Add(new ColumnDefinition());
			grd.ColumnDefinitions.Add(new ColumnDefinition());
			grd.ColumnDefinitions[iconColumn].Width = new GridLength(1, GridUnitType.Auto);

			// update presenter
			cell.Child = null;
			grd.Children.Add(original);
			grd.Children.Add(icon);
			icon.SetValue(Grid.ColumnProperty, 1);
			cell.Child = grd;
		}

		/// <summary>
		/// Determines whether the specific range should render the sort symbol.
		/// </summary>
		public virtual bool IsSortSymbolRow(C1FlexGrid grid, CellRange rng)
		{
			// The sort symbol goes on the last header row, counting filter rows out. With three
			// header rows, one of them a filter row, the symbol goes on row 1.
			return (rng.BottomRow == grid.ColumnHeaders.Rows.Where(r => !(r is FilterRow)).Count() - 1);
		}

		/// <summary>
		/// Create the content of a row header.
		/// </summary>
		/// <param name="grid">Owner grid.</param>
		/// <param name="bdr">Border element.</param>
		/// <param name="rng">Range.</param>
		public virtual void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			var text = grid.RowHeaders[rng.Row, rng.Column];

			// set special icon for New Row Template
			var row = grid.Rows[rng.Row];
			// The asterisk glyph is shown only when the row header has no text of its own.
			if (text == null && row is NewRowTemplate)
			{
				var glyph = grid.GetGlyph(grid.NewRowIconTemplate, C1IconTemplate.Asterisk);

				//update size for old C1Icon
				if ((grid.NewRowIconTemplate == (C1FlexGrid.NewRowIconTemplateProperty.GetMetadata(typeof(C1FlexGrid)).DefaultValue as C1IconTemplate)))
				{
					glyph.Width = SortingIconSize;
					glyph.Height = SortingIconSize;
				}
				bdr.Child = glyph;
			}

			if (text != null)
			{
				// create new element
				var element = new TextBlock();
				element.VerticalAlignment = VerticalAlignment.Center;
				element.Text = text.ToString();

				// add it to the border
				bdr.Child = element;

				// configure header's text
				if (grid.RowHeaderForeground != null)
				{
					element.Foreground = grid.RowHeaderForeground;
				}
				if (grid.HeaderFontWeight.HasValue)
				{
					element.FontWeight = grid.HeaderFontWeight.Value;
				}
			}

			// add erro provider image if needed
			if (grid.ShowErrors && rng.Column == 0)
			{
				// Row errors replace any header text or glyph with the error image. Only column 0
				// of the row header shows it.
				var err = row.GetErrors(null);
				if (!string.IsNullOrEmpty(err))
				{
					var image = new Image
					{
						VerticalAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Center,
						Stretch = Stretch.None,
						Source = GetErrorImage()
					};
					bdr.Child = image;
					SetErrorTip(grid, bdr, err);
				}
			}

			// add group sign if the row is a group
			if (row is RowWithDetails)
			{
				var gr = row as IDetailRow;
				var foreground = row.GetForegroundBrush(grid);
				var groupToggle = CreateGroupToggle(grid, gr, gr.IsCollapsed, foreground);
				var originalContentAsUIElement = bdr.Child;
				if (originalContentAsUIElement == null)
					bdr.Child = groupToggle;
				else
					SetCellIcon(bdr, groupToggle, originalContentAsUIElement, 1);
			}

			// adjust content to conform to the cell
			ApplyStyles(grid, grid.RowHeaders, rng, bdr, false);
		}

		/// <summary>
		/// Create the content of a top left.
		/// </summary>
		/// <param name="grid">Owner grid.</param>
		/// <param name="bdr">Border element.</param>
		/// <param name="rng">Range.</param>
		public virtual void CreateTopLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			var text = grid.TopLeftCells[rng.Row, rng.Column];
			if (text != null)
			{
				// create new element
				var element = new TextBlock();
				element.VerticalAlignment = VerticalAlignment.Center;
				element.Text = text.ToString();

				// add it to the border
				bdr.Child = element;

				// configure header's text
				if (grid.ColumnHeaderForeground != null)
				{
					element.Foreground = grid.ColumnHeaderForeground;
				}
				if (grid.HeaderFontWeight.HasValue)
				{
					element.FontWeight = grid.HeaderFontWeight.Value;
				}
			}

			// adjust content to conform to the cell
			ApplyStyles(grid, grid.TopLeftCells, rng, bdr, false);
		}

		/// <summary>
		/// This createa the cell content for the standard cells with data in a grid.
		/// </summary>
		/// <param name="grid">The grid owning the cell.</param>
		/// <param name="bdr">The container for the cell, into which the content should be loaded.</param>
		/// <param name="rng">The range of the cell.</param>
		public virtual void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			CreateDataCellContent(grid, grid.Cells, bdr, rng);
		}

		/// <summary>
		/// Create cell content for column footer panel.
		/// </summary>
		public virtual void CreateColumnFooterContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			CreateDataCellContent(grid, grid.ColumnFooters, bdr, rng);
		}

		/// <summary>
		/// This creates the content within the standard panel located in the lower left of the grid when frozen.
		/// </summary>
		/// <param name="grid">The grid owning the cell.</param>
		/// <param name="bdr">The container for the cell, into which the content should be loaded.</param>
		/// <param name="rng">The range of the cell.</param>
		public virtual void CreateBottomLeftContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			CreateDataCellContent(grid, grid.BottomLeftCells, bdr, rng);
		}

		private void CreateDataCellContent(C1FlexGrid grid, GridPanel panel, Border bdr, CellRange rng)
		{
			// optimization
			var row = panel.Rows[rng.Row]; 
			var col = panel.Columns[rng.Column];
			Binding binding = null;
			object value = null;

			// Detail rows show only the details template and skip bindings, checkboxes and group
			// toggles.
			if (row is DetailRow)
			{
				bdr.Padding = AdjustPaddingForDataTemplate(bdr.Padding);
				// LoadContent creates a new element on each call. Detail content is not recycled.
				var detailUIElement = grid.CachedRowDetailsTemplate.LoadContent() as UIElement;
				bdr.Child = detailUIElement;
				ApplyStyles(grid, panel, rng, bdr, false);
				return;
			}

			if (row.DataItem != null)
			{
				// get item data
				if (col.CellTemplate != null && panel.CellType == CellType.Cell)
				{
					bdr.Padding = AdjustPaddingForDataTemplate(bdr.Padding);
					bdr.Child = GetDataTemplateContent(grid, col.CellTemplate);
					if (bdr.Child != null)
					{
						if (col.Binding != null)
						{
							// try to bind to "Text" property of content
							var textBox = bdr.Child as TextBox;
							if (textBox != null)
							{
								textBox.SetBinding(TextBox.TextProperty, col.Binding);
							}
						}
						bdr.Child.InvalidateMeasure();
					}

					// adjust content to conform to the cell
					ApplyStyles(grid, panel, rng, bdr, false);

					// create group toggle if needed
					CreateGroupToggleIfNeeded(grid, rng, bdr);

					return;
				}

				// get binding object as we may need to add a parent object to it
				binding = col.Binding;
			}

			// Without a data item or a column binding, the value is read directly from the panel.
			if (binding == null)
			{
				// get value if no binding
				value = panel[rng.Row, rng.Column];
			}

			bool showOutlineBar = (grid.GetChildItemsProperty() != null);

			var groupRow = row as GroupRow;
			// Group rows show their group caption through a converter, but only in the first
			// visible column, only when the panel has no value, and only when the grid has no
			// child items.
			bool addGroupBinding = (groupRow != null) && (groupRow.Group != null) && value == null && !showOutlineBar && rng.Column <= grid.Columns.FirstVisibleIndex;
			if (addGroupBinding)
			{
				// attach the group object to bindging
				binding = new Binding();
				binding.Source = groupRow.Group;
				binding.Converter = grid.ResolveGroupHeaderConverter();
				binding.ConverterParameter = row; // pass the GroupRow as the converter parameter so we can customize 
												  // its look (e.g. ':' at the end of the group name and the 'level' style)
			}

			// calculate cell foreground
			Brush foreground = row.GetForegroundBrush(grid);

			bool hasDropDown = col.HasDropDown;
			TextBlock element = null;

			// create element to present data
			if ((groupRow == null || showOutlineBar) && panel.CellType == CellType.Cell && col.ShowCheckbox)
			{
				// create checkbox
				var checkbox = new CheckBox
				{
					Tag = DefaultCellTag,
					IsThreeState = col.IsThreeState,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					IsHitTestVisible = false,
					IsTabStop = false
				};
				if (foreground != null)
					checkbox.Foreground = foreground;
				// attach it to the cell
				bdr.Child = checkbox;

				// set binding or value
				if (binding != null)
					checkbox.SetBinding(ToggleButton.IsCheckedProperty, binding);
				else
				{
					bool? boolValue = value as bool?;
					checkbox.IsChecked = boolValue;
				}

				// Since we have disabled it to prevent native handling, we need to handle here.
				bdr.MouseLeftButtonDown += VerifyMouseLeftButton;
			}
			else
			{
				// create element to present data
				element = new TextBlock();
				element.Tag = DefaultCellTag;
				element.VerticalAlignment = VerticalAlignment.Center;
				if (foreground != null)
					element.Foreground = foreground;

				bdr.Child = element;

				// set binding or value
				if (binding != null)
				{
					element.SetBinding(TextBlock.TextProperty, binding);

					//align numbers right
					if (IsAlignRight(row, col, hasDropDown))
					{
						element.HorizontalAlignment = HorizontalAlignment.Right;
						element.TextAlignment = TextAlignment.Right;
					}
				}
				else if (value != null)
				{
					// take into account converter
					element.Text = row.GetDataFormatted(col);

					//align numbers right
					if (IsAlignRight(row, col, value.GetType(), hasDropDown))
					{
						element.HorizontalAlignment = HorizontalAlignment.Right;
						element.TextAlignment = TextAlignment.Right;
					}
				}
			}

			// adjust content to conform to the cell
			ApplyStyles(grid, panel, rng, bdr, false);

			if (panel.CellType == CellType.Cell)
			{
				// create group toggle if needed
				CreateGroupToggleIfNeeded(grid, rng, bdr);

				// show the drop-down button if needed
				if (element != null && hasDropDown && grid.IsCellInView(rng.Row, rng.Column))
				{
					EnableImmediateEditing(grid, bdr);
				}
			}

		}

		/// <summary>
		/// Gets the error image.
		/// </summary>
		/// <returns>Image</returns>
		public virtual BitmapImage GetErrorImage()
		{
			// The image is static and loaded once for all grids. If no resource matches, an empty
			// BitmapImage is still cached and returned from then on.
			if (_errorImage == null)
			{
				_errorImage = new BitmapImage();
				var assm = typeof(C1FlexGrid).GetTypeInfo().Assembly;
				foreach (var res in assm.GetManifestResourceNames())
				{
					if (res.EndsWith("ErrorIcon.png"))
					{
						_errorImage.BeginInit();
						_errorImage.StreamSource = assm.GetManifestResourceStream(res);
						_errorImage.EndInit();
						break;
					}
				}
			}
			return _errorImage;
		}

		private void CreateGroupToggleIfNeeded(C1FlexGrid grid, CellRange rng, Border bdr)
		{
			var groupRow = grid.Rows[rng.Row] as GroupRow;
			// add toggle only to first column cell (level > -1)
			if (groupRow != null && rng.Column <= grid.Columns.FirstVisibleIndex)
			{
				Brush foreground = groupRow.GetForegroundBrush(grid);
				var groupToggle = CreateGroupToggle(grid, groupRow, groupRow.IsCollapsed, foreground);
				UIElement original = bdr.Child;
				SetCellIcon(bdr, groupToggle, original, 0);
			}
		}

		private bool IsAlignRight(Row row, Column col, bool hasDropDown)
		{
			// Cells in the first column of group rows stay left-aligned, so the group caption sits
			// next to the toggle.
			if (row as GroupRow != null && col.Grid != null && col.Index <= col.Grid.Columns.FirstVisibleIndex)
				return false;
			return col.IsNumericType && !hasDropDown;
		}

		private bool IsAlignRight(Row row, Column col, Type type, bool hasDropDown)
		{
			if (row as GroupRow != null && col.Grid != null && col.Index <= col.Grid.Columns.FirstVisibleIndex)
				return false;
			return TypeEx.IsNumeric(TypeEx.GetNonNullableType(type)) && !hasDropDown;
		}

		/// <summary>
		/// This wraps the cell content with a drop-down button that starts editing and opens the
		/// list in one click.
		/// </summary>
		private void EnableImmediateEditing(C1FlexGrid grid, Border bdr)
		{
			// put the cell's content in a grid
			var original = bdr.Child;
			var g = new System.Windows.Controls.Grid();
			g.ColumnDefinitions.Add(new ColumnDefinition());
			g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

			var btn = C1FlexComboBox.CreateDropDownButton();
			btn.SetValue(Grid.ColumnProperty, 1);
			// show the editor and toggle its drop-down on mouse down
			btn.MouseLeftButtonDown += (sender, e) =>
			{
				C1.Util.Util.SetFocus(grid);
				var rng = new CellRange(bdr);
				grid.Select(rng, false);
				// The first call starts editing. Opening the list is deferred through the
				// dispatcher so that it runs after the editor is in place. The combo box is then
				// fetched again from the active editor.
				var cb = CreateEditorAndVerifyMouseDown(grid);
				if (cb != null)
				{
					grid.Dispatcher.BeginInvoke(new Action(() =>
					{
						cb = CreateEditorAndVerifyMouseDown(grid);
						if (cb != null)
						{
							cb.IsDroppedDown = !cb.IsDroppedDown;
						}
					}));
				}
			};
			// The vertical padding is removed and the right padding reduced by 2, so the button
			// fits into the cell's right edge.
			bdr.Padding = new Thickness(bdr.Padding.Left, 0, bdr.Padding.Right - 2, 0);
			bdr.Child = g;

			g.Children.Add(original);
			g.Children.Add(btn);
		}

		private C1FlexComboBox CreateEditorAndVerifyMouseDown(C1FlexGrid grid)
		{
			// Start editing
			if (grid.ActiveEditor == null)
				grid.StartEditing(true);
			var border = grid.ActiveEditor as Border;
			var cb = border != null ? border.Child as C1FlexComboBox : null;
			if (cb != null)
			{
				C1.Util.Util.SetFocus(cb);
			}
			return cb;
		}

		private void VerifyMouseLeftButton(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var bdr = sender as Border;
			// The checkbox ignores hit testing, so a click is checked against its bounds by hand.
			// A click elsewhere in the cell gets no toggle.
			CheckBox chk = C1.Util.Util.GetFirstChildOfType<CheckBox>(bdr);
			if (chk != null)
			{
				var grid = C1.Util.Util.GetParentOfType<C1FlexGrid>(bdr);
				var hitTestResult = e.GetPosition(chk);
				if (grid != null && (hitTestResult.X > -1 && hitTestResult.Y > -1
					&& hitTestResult.X < chk.ActualWidth && hitTestResult.Y < chk.ActualHeight))
				{
					var CellRange = new CellRange(bdr);
					// The toggle is applied to the editor's own checkbox, not to the display one,
					// so the change goes through the editing binding. The event is only marked
					// handled when that checkbox exists.
					if (grid.StartEditing(false, CellRange.Row, CellRange.Column))
					{
						bdr = grid.ActiveEditor as Border;
						chk = C1.Util.Util.GetFirstChildOfType<CheckBox>(bdr);
						if (chk != null)
						{
							e.Handled = true;
							// An indeterminate (null) value counts as unchecked, so the first
							// click sets it to checked.
							var boolValue = chk.IsChecked.HasValue ? chk.IsChecked.Value : false;
							chk.IsChecked = !boolValue;
							// Focus is deferred so that it happens after the editor has been laid
							// out.
							grid.Dispatcher.BeginInvoke(new Action(() => { chk.Focus(); }));
						}
					}
				}
			}
		}

		/// <summary>
		/// Occurring during the process of cell creation, if in editing mode, this creates a custom element that
		/// will be served as the cell editor for a specific cell.
		/// </summary>
		/// <param name="grid">The grid owning the cell.</param>
		/// <param name="bdr">The Border element that is the parent container of the cell.</param>
		/// <param name="rng">The range of the cell to be edited.</param>
		public virtual void CreateCellContentEditor(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			// see if we have something already
			var row = grid.Rows[rng.Row];
			var col = grid.Columns[rng.Column];
			if (row.DataItem != null)
			{
				// CellEditingTemplate takes precedence. CellTemplate is used as the editor when no
				// editing template exists.
				var template = (col.CellEditingTemplate != null)
					? col.CellEditingTemplate
					: col.CellTemplate;
				if (template != null)
				{
					bdr.Padding = AdjustPaddingForDataTemplate(bdr.Padding);
					bdr.Child = GetDataTemplateContent(grid, template);
					if (bdr.Child != null)
					{
						bdr.Child.InvalidateMeasure();
					}
					return;
				}
			}

			// calculate cell foreground
			Brush foreground = grid.EditorForeground;
			if (foreground == null)
			{
				foreground = grid.CursorForeground ?? grid.SelectionForeground;
			}

			// get binding
			Binding binding = col.GetEditingBinding(grid.Rows[rng.Row]);

			// update validation if needed
			var cv = grid.CollectionView as IEditableCollectionView;
			// The new-row item gets a cloned binding with validation turned off, so the incomplete
			// item is not reported as invalid while it is being filled in. The column's own
			// binding is left unchanged.
			if (cv != null && object.Equals(bdr.DataContext, cv.CurrentAddItem))
			{
				binding = C1.Util.Util.CloneBinding(binding);
				C1.Util.Util.SetBindingValidation(binding, false);
			}

			bool showOutlineBar = grid.GetChildItemsProperty() != null;

			var groupRow = row as GroupRow;
			var typ = col.DataType;
			if ((groupRow == null || showOutlineBar) && col.ShowCheckbox)
			{
				// create checkbox
				var checkbox = new CheckBox
				{
					Tag = DefaultCellTag,
					IsThreeState = col.IsThreeState,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
				};
				if (foreground != null)
					checkbox.Foreground = foreground;

				// attach it to the cell
				bdr.Child = checkbox;

				// set binding or value
				if (binding != null)
					checkbox.SetBinding(ToggleButton.IsCheckedProperty, binding);

				// The focus rectangle is removed because the cell itself already shows the cursor.
				checkbox.FocusVisualStyle = null;
			}
			else
				rng = CreateTextEditor(grid, bdr, rng, col, foreground, binding, typ);

			ApplyStyles(grid, grid.Cells, rng, bdr, true);
		}

		private CellRange CreateTextEditor(C1FlexGrid grid, Border bdr, CellRange rng, Column col, Brush foreground, Binding binding, Type typ)
		{
			var element = new C1FlexComboBox
			{
				Tag = DefaultCellTag,
				VerticalAlignment = VerticalAlignment.Center
			};
			if (foreground != null)
				element.Foreground = foreground;
			bdr.Child = element;
			// The editor takes 2 off the left and right padding compared with the display cell.
			bdr.Padding = new Thickness(bdr.Padding.Left - 2, 0, bdr.Padding.Right - 2, 0);

			if (binding != null)
				element.SetBinding(TextBox.TextProperty, binding);
			else
			{
				var value = grid[rng.Row, rng.Column];
				if (value != null)
				{
					element.Text = value.ToString();
				}
			}

			var converter = col.ValueConverter;
			IEditValueConverter editValueConverter = converter as IEditValueConverter;
			// An IEditValueConverter supplies the list items. When it is Exclusive, only values
			// from the list can be chosen.
			if (editValueConverter != null)
			{
				element.DropDownItems = editValueConverter.Values;
				element.IsEditable = !editValueConverter.Exclusive;
			}

			return rng;
		}

		/// <summary>
		/// This removes the 4-unit toggle padding on each side but keeps any group indentation. A
		/// padding of Left 44 becomes 40.
		/// </summary>
		private Thickness AdjustPaddingForDataTemplate(Thickness padding)
		{
			padding.Left -= _togglePadding.Left;
			padding.Right -= _togglePadding.Right;
			return padding;
		}

		private UIElement GetDataTemplateContent(C1FlexGrid grid, DataTemplate dataTemplate)
		{
			// Recycling is tied to the first grid that asks for template content. Other grids
			// always get new elements that are not cached.
			if (_owner == null)
			{
				_owner = grid;
			}

			List<UIElement> recyclables = null;
			if (grid == _owner)
			{
				if (_templateToRecyclableElementCache.TryGetValue(dataTemplate, out recyclables) && recyclables.Count > 0)
				{
					foreach (var element in recyclables)
					{
						// An element with no visual parent has been released by DisposeCell or
						// ClearCaches and can be handed out again.
						if (VisualTreeHelper.GetParent(element) == null)
						{
							return element;
						}
					}
				}
			}

			var result = dataTemplate.LoadContent() as UIElement;
			if (result != null && grid == _owner)
			{
				if (recyclables == null)
				{
					recyclables = new List<UIElement>();
					_templateToRecyclableElementCache[dataTemplate] = recyclables;
				}
				recyclables.Add(result);
				// This marks the element as recyclable, so DisposeCell keeps its bindings instead
				// of clearing them.
				_recyclableCellElements[result] = true;
			}
			return result;
		}

		internal void ApplyStyles(C1FlexGrid grid, GridPanel p, CellRange rng, Border bdr, bool editing)
		{
			var row = p.Rows[rng.Row];
			var col = p.Columns[rng.Column];

			// Row styles apply first and column styles second, so column settings win where both
			// set the same property.
			CellStyle s = row.CellStyle;
			CellStyle cs = col.CellStyle;

			// apply column styles
			switch (p.CellType)
			{
				case CellType.ColumnHeader:
					cs = col.HeaderCellStyle; break;

				case CellType.ColumnFooter:
					cs = col.FooterCellStyle; break;

				case CellType.RowHeader:
				case CellType.BottomLeft:
					s = row.HeaderCellStyle; break;

				case CellType.TopLeft:
					s = row.HeaderCellStyle;
					cs = col.HeaderCellStyle;
					break;

				case CellType.Cell:
					// Detail rows and spanned group rows skip the column style, so one column's
					// style does not spread across the merged cell.
					if (row is DetailRow || ((row is GroupRow) && rng.ColumnSpan > 1))
					{
						cs = null;
					}
					break;
			}

			// apply styles
			if (s != null) s.Apply(bdr);
			if (cs != null) cs.Apply(bdr);

			// apply error styles
			if (p.CellType == CellType.Cell && (!editing && grid.ShowErrors && grid.ErrorStyle != null))
			{
				var err = row.GetErrors(col);
				if (!string.IsNullOrEmpty(err))
				{
					grid.ErrorStyle.Apply(bdr);
					SetErrorTip(grid, bdr, err);
				}
			}
		}

		private FrameworkElement GetSortIconSymbol(C1FlexGrid grid, ListSortDirection d)
		{
			return d != ListSortDirection.Ascending
				? grid.GetGlyph(grid.SortDescendingIconTemplate, C1IconTemplate.TriangleSouth)
				: grid.GetGlyph(grid.SortAscendingIconTemplate, C1IconTemplate.TriangleNorth);
		}

		private FrameworkElement CreateGroupToggle(C1FlexGrid grid, IDetailRow row, bool isCollapsed, Brush normalForeground)
		{
			// IsAboveData chooses between the "expanded below" and "expanded above" icons.
			var rowBelowItem = row.IsAboveData;

			var border = new Border
			{
				Background = C1.Util.Util.TransparentBrush,
				MinWidth = grid.TreeIndent
			};

			if (row.HasChildren)
			{
				var icon = isCollapsed
					? grid.GetGlyph(grid.CollapsedIconTemplate, C1IconTemplate.TriangleEast)
					: rowBelowItem
						? grid.GetGlyph(grid.ExpandedBelowIconTemplate, C1IconTemplate.TriangleSouthEast)
						: grid.GetGlyph(grid.ExpandedAboveIconTemplate, C1IconTemplate.TriangleNorthEast);
				icon.HorizontalAlignment = HorizontalAlignment.Center;

				//update size for old C1Icons
				if (icon is C1PolygonIcon && double.IsNaN(icon.Width) && double.IsNaN(icon.Height))
				{
					icon.Width = 6;
					icon.Height = 8;
				}

				border.Child = icon;
				border.MouseEnter += (sender, e) =>
				{
					C1IconEx.SetForeground(icon, C1.Util.Util.BlueBrush);
				};
				border.MouseLeave += (sender, e) =>
				{
					C1IconEx.SetForeground(icon, normalForeground);
				};

				// clicking toggle with ctrl collapses all groups to the same level
				border.MouseLeftButtonDown += (sender, e) =>
				{
					e.Handled = true;
					// If the current edit cannot be committed, nothing is toggled.
					if (grid.FinishEditing())
					{
						C1.Util.Util.SetFocus(grid);
						// update row's collapse/expand state
						var groupRow = row as GroupRow;
						if (groupRow != null)
						{
							// The row is fetched again by index because the captured row object
							// may no longer be the one in the grid. If the index is out of range,
							// nothing happens.
							int rowindex = groupRow.Index;
							if (rowindex > -1 && grid.Rows.Count > rowindex)
							{
								groupRow = grid.Rows[rowindex] as GroupRow;

								if (ShortcutKeys.IsControlDown())
								{
									// With Ctrl held, a collapsed group expands its own level
									// (Level + 1) and an expanded group collapses to its level.
									// Every group at that depth follows.
									grid.CollapseGroupsToLevel(groupRow.IsCollapsed ? groupRow.Level + 1 : groupRow.Level);
								}
								else if (groupRow != null)
								{
									groupRow.IsCollapsed = !groupRow.IsCollapsed;
								}
							}
						}
						else
						{
							row.IsCollapsed = !row.IsCollapsed;
						}

					}
				};
			}

			return border;
		}

		/// <summary>
		/// Set the error tip for the specific cell in the grid.
		/// </summary>
		protected void SetErrorTip(C1FlexGrid grid, Border cell, string err)
		{
			if (string.IsNullOrEmpty(err))
			{
				// An empty message removes the tooltip instead of showing a blank one.
				cell.SetValue(System.Windows.Controls.ToolTipService.ToolTipProperty, null);
			}
			else
			{
				var tt = new System.Windows.Controls.ToolTip();
				tt.Content = err;
				tt.BorderThickness = CellBorderThicknessEmpty;
				tt.Padding = _validationPadding;
				tt.Foreground = C1.Util.Util.WhiteBrush;
				tt.Background = C1.Util.Util.ErrorBrush;

				// apply error tips styles
				var style = grid.ErrorStyle;
				if (style != null)
				{
					if (style.BorderBrush != null)
						tt.Background = style.BorderBrush;
					if (style.FontSize != null)
						tt.FontSize = style.FontSize.Value;
					if (style.FontFamily != null)
						tt.FontFamily = style.FontFamily;
				}

				cell.SetValue(System.Windows.Controls.ToolTipService.ToolTipProperty, tt);
			}
		}

		/// <summary>
		/// The generalized API for custom cell render factories in the grid to indicate whether the grid will need to performance
		/// layout measurement of a wider cells internally at run time (i.e. multi column non user generated columns), else
		/// they no layout measurement will be required. Refer to <see cref="ICustomCellRender.RequireMeasureByLayout"/> for
		/// what is needed with this property. Note that when true this will
		/// cause layout measures to be performed multiple times, meaning some performance impact.
		/// </summary>
		public virtual bool RequireMeasureByLayout()
		{
			return false;
		}

		/// <summary>
		/// Clear the caches.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ClearCaches()
		{
			if (_templateToRecyclableElementCache != null)
			{
				// The lists are cleared before the dictionary, so any outside reference to a list
				// also ends up empty.
				foreach (var elements in _templateToRecyclableElementCache.Values)
				{
					elements.Clear();
				}
				_templateToRecyclableElementCache.Clear();
			}
			if (_recyclableCellElements != null)
			{
				foreach (var e in _recyclableCellElements.Keys)
				{
					// Recyclable elements still in use are detached from their borders, so
					// templates loaded later do not find them still attached.
					var bdr = e.GetVisualOrLogicalParent() as Border;
					if (bdr != null)
					{
						C1.Util.Util.CancelBindings(bdr);
						bdr.DataContext = null;
						bdr.Child = null;
					}
				}
				_recyclableCellElements.Clear();
			}
			if (_owner != null)
			{
				// Resetting the owner lets the next grid that asks become the recycling owner.
				_owner = null;
			}
		}

		#region ** static **

		/// <summary>
		/// This is one instance for all cells and factories. ApplyCellState overwrites its colors
		/// before every Apply.
		/// </summary>
		private static CellStyle _cellStateStyle = new CellStyle();
		#endregion
	}
}
