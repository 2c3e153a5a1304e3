/*
 * Defines the row header column: fixed, read-only defaults are set once in the constructor. Each
 * cell gets a presenter whose brushes and style follow the grid's. Binding a row gives the
 * presenter its content plus mouse-over and selected states, which are computed over the row range
 * the viewport reports for that row's cell. The column's own header presenter gets a click handler
 * that, in multi-selection modes, selects everything visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF.DataGrid
{
	public partial class DataGridRowHeaderColumn : DataGridBoundColumn
	{
		public DataGridRowHeaderColumn()
		{
			DefaultAutoWidth = 20;
			IsSelectable = false;
			CanUserFilter = false;
			CanUserMove = false;
			CanUserResizeRows = true;
			CanUserSort = false;
			IsReadOnly = true;
			CellStyle = GridContext.DataGridRowHeaderCellStyle;
		}

		#region Override

		/// <summary>
		/// Every cell of this column shares one key, and CreateCellContent does not depend on the
		/// row, so any created presenter can be recycled for any row.
		/// </summary>
		public override object GetCellContentRecyclingKey(DataGridRow row)
		{
			return typeof(DataGridRowHeaderPresenter);
		}

		public override FrameworkElement CreateCellContent(DataGridRow row)
		{
			DataGridRowHeaderPresenter content = new DataGridRowHeaderPresenter();
			// These bindings target the grid, so changing the grid's header or selection brushes
			// restyles existing row headers without rebuilding them.
			content.SetBinding(FrameworkElement.StyleProperty, DataGrid, dg => dg.RowHeaderStyle);
			content.SetBinding(Control.BackgroundProperty, DataGrid, dg => dg.HeaderBackground);
			content.SetBinding(Control.ForegroundProperty, DataGrid, dg => dg.HeaderForeground);
			content.SetBinding(Control.BorderBrushProperty, DataGrid, dg => dg.BorderBrush);
			content.SetBinding(Control.BorderThicknessProperty, DataGrid, dg => dg.BorderThickness);
			content.SetBinding(DataGridRowHeaderPresenter.SelectedBackgroundProperty, DataGrid, dg => dg.SelectedBackground);
			content.SetBinding(DataGridRowHeaderPresenter.MouseOverBrushProperty, DataGrid, dg => dg.MouseOverBrush);
			content.IsMerging = true;
			return content;
		}

		public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
		{
			DataGridRowHeaderPresenter presenter = (DataGridRowHeaderPresenter)cellContent;
			if (Binding != null)
			{
			  	// A copy is needed because each row needs its own Source, and a WPF Binding that
			  	// is already in use cannot be changed.
			  	var binding = CopyBinding(Binding);
				binding.Source = row.DataItem;
				presenter.SetBinding(ContentControl.ContentProperty, binding);
			}
			else
			{
				// Clears content so a recycled presenter does not keep showing the previous row's
				// value.
				presenter.Content = null;
			}
			// Re-evaluated whenever the row's IsMouseOver changes; the converter ignores that
			// value and asks the view whether the mouse is over any row in this cell's row range,
			// so every row in that range lights up together.
			presenter.SetBinding(
				DataGridRowHeaderPresenter.ForceMouseOverProperty,
				new Binding { Converter = CustomConverter.Create((a, t, p, c) =>
				{
					var range = this.DataGrid.Viewport.GetRowRange(this.DataGrid[row, this]);
					return this.DataGrid.View.IsMouseOverRows(range.TopLeftCell.Row, range.BottomRightCell.Row);
				}) }.From(row, x => x.IsMouseOver));
			presenter.SetBinding(
				DataGridRowHeaderPresenter.IsSelectedProperty,
				new Binding { Converter = CustomConverter.Create((a, t, p, c) =>
				{
					// In column selection mode, row headers never show as selected.
					if (this.DataGrid.Model.SelectionManager.Selection.Mode.IsColumnSelectionMode())
						return false;
					var or = this.DataGrid.Viewport.GetRowRange(this.DataGrid[row, this]);
					var top = or.TopLeftCell.Row.Index;
					var bottom = or.BottomRightCell.Row.Index;
					foreach (var cell in this.DataGrid.Model.SelectionManager.SelectedCells)
					{
						var r = this.DataGrid.Viewport.GetRowRange(cell);
						// A selected cell counts only if its range overlaps this header's rows and
						// its own row falls inside them. With header rows 3–5, a cell in row 4
						// qualifies; a cell in row 7 spanning 2–8 overlaps but is excluded,
						// because 7 > 5.
						if (bottom >= r.TopLeftCell.Row.Index && r.BottomRightCell.Row.Index >= top &&
							cell.Row.Index >= top && cell.Row.Index <= bottom)
							return true;
					}
					return false;
				}) }.From(row, x => x.IsSelected));
		}

		public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
		{
			var presenter = (DataGridRowHeaderPresenter)cellContent;
			base.UnbindCellContent(cellContent, row);
		}

		protected internal override object GetColumnHeaderPresenterRecyclingKey()
		{
			// A separate key keeps this header presenter, which carries the click handler below,
			// from being recycled for other columns.
			return typeof(RowHeaderPresenterKey);
		}

		protected internal override DataGridColumnHeaderPresenter CreateColumnHeaderPresenter()
		{
			var views = base.CreateColumnHeaderPresenter();
			views.MouseLeftButtonDown += OnLeftButtonDown;
			return views;
		}
		private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// In multi-selection modes the click is always marked handled, even when nothing is
			// selected because no row or column is visible.
			if (DataGrid.SelectionMode.IsMultiMode())
			{
				e.Handled = true;
				var first = DataGrid.Rows.GetFirstVisibleRow(false);
				var firstCol = DataGrid.Columns.GetFirstVisibleColumn();
				if (first != null && firstCol != null)
				{
					var last = DataGrid.Rows.GetLastVisibleRow(false);
					var lastCol = DataGrid.Columns.GetLastVisibleColumn();
					var selection = DataGrid.Selection;
					selection.BeginUpdate();
					selection.Clear();
					// Replaces any selection with one range from the first visible row and column
					// to the last visible ones.
					selection.Add(DataGrid[first, firstCol], DataGrid[last, lastCol]);
					selection.EndUpdate();
				}
			}
		}
		#endregion
	}
}
