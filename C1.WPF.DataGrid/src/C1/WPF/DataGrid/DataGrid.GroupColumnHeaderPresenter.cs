using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a control that defines the appearance of a <see cref="DataGridGroupColumnHeader"/>.
	/// </summary>
	public class DataGridGroupColumnHeaderPresenter : DataGridColumnHeaderPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridGroupColumnHeaderPresenter"/> class.
        /// </summary>
        public DataGridGroupColumnHeaderPresenter()
        {
            // Takes its own default style instead of the plain column header style.
            DefaultStyleKey = typeof(DataGridGroupColumnHeaderPresenter);
        }
    }
}
