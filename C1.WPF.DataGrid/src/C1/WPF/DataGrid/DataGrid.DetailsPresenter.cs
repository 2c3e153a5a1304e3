using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a control to present details in DataGrid.
	/// </summary>
	public class DataGridDetailsPresenter : ContentControl
	{
		/// <summary>
		/// RowContext is assigned from outside; DataGrid reads it without a null check, so it must
		/// be set before use, while Row returns null.
		/// </summary>
		private DataGridRowManager _rowContext;
		internal bool _isLoaded;

		/// <summary>Identifies the <see cref="HorizontalGridLineVisibility"/> dependency property.</summary>
		public static readonly DependencyProperty HorizontalGridLineVisibilityProperty;

		/// <summary>Identifies the <see cref="HorizontalGridLineBrush"/> dependency property.</summary>
		public static readonly DependencyProperty HorizontalGridLineBrushProperty;

        static DataGridDetailsPresenter()
        {
            HorizontalGridLineVisibilityProperty = DependencyProperty.Register("HorizontalGridLineVisibility", typeof(Visibility), typeof(DataGridDetailsPresenter), new PropertyMetadata(Visibility.Collapsed));
            // The default brush is one shared instance for all presenters.
            HorizontalGridLineBrushProperty = DependencyProperty.Register("HorizontalGridLineBrush", typeof(Brush), typeof(DataGridDetailsPresenter), new PropertyMetadata(new SolidColorBrush())); 
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridDetailsPresenter), new FrameworkPropertyMetadata(typeof(DataGridDetailsPresenter)));
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridDetailsPresenter"/> class.
		/// </summary>
		public DataGridDetailsPresenter()
		{
		}

		/// <summary>
		/// Gets or sets owner row for the DataGridDetailsPresenter.
		/// </summary>
		internal DataGridRowManager RowContext
		{
			get { return _rowContext; }
			set { _rowContext = value; }
		}

		/// <summary>
		/// Gets owner row for the DataGridDetailsPresenter.
		/// </summary>
		public DataGridRow Row
		{
			get
			{
				if (RowContext == null)
					return null;

				return RowContext.Row;
			}
		}

		/// <summary>
		/// Gets owner DataGrid for the DataGridDetailsPresenter.
		/// </summary>
		public C1DataGrid DataGrid
		{
			get
			{
				return RowContext.Grid;
			}
		}

		/// <summary>
		/// Gets or sets visibility state of the horizontal lines below the presenter.
		/// </summary>
		public Visibility HorizontalGridLineVisibility
		{
			get { return (Visibility)GetValue(HorizontalGridLineVisibilityProperty); }
			set { SetValue(HorizontalGridLineVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets brush of the horizontal lines, if displyed.
		/// </summary>
		public Brush HorizontalGridLineBrush
		{
			get { return (Brush)GetValue(HorizontalGridLineBrushProperty); }
			set { SetValue(HorizontalGridLineBrushProperty, value); }
		}
    }
}
