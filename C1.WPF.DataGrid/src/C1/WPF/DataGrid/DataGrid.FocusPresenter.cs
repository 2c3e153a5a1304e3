using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Display focus visual cues in DataGrid.
	/// </summary>
	public class DataGridFocusPresenter : Control
	{
		/// <summary>
		/// Not a tab stop, so Tab never lands on the focus cue itself.
		/// </summary>
		internal bool _isLoaded;

		static DataGridFocusPresenter()
		{
			IsTabStopProperty.OverrideMetadata(typeof(DataGridFocusPresenter), new FrameworkPropertyMetadata(false));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridFocusPresenter), new FrameworkPropertyMetadata(typeof(DataGridFocusPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridFocusPresenter"/> class.
		/// </summary>
		public DataGridFocusPresenter()
		{
		}

	}
}
