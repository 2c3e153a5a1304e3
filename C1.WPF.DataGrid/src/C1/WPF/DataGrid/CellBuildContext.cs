/*
 * Holds a row manager and a column view together, so that CreateCellElement can be passed to
 * GenerateChild as a parameterless factory for one cell presenter.
 */
namespace C1.WPF.DataGrid
{
    internal partial class DataGridRowManager
    {
        private sealed class CellBuildContext
        {
            public ColumnView Cell;

            public C1.WPF.DataGrid.DataGridRowManager Row;

            public CellBuildContext()
            {
            }

            internal System.Windows.UIElement CreateCellElement()
            {
  return this.Row.CreateCellPresenter(this.Cell);

            }
        }
    }
}
