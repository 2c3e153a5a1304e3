using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a panel that arranges grouping columns.
	/// </summary>
	public class DataGridGroupingPanel : Panel
	{
        /// <summary>Identifies the <see cref="IndentHeight"/> dependency property.</summary>
        public static readonly DependencyProperty IndentHeightProperty =
            DependencyProperty.Register("IndentHeight", typeof(double), typeof(DataGridGroupingPanel), new PropertyMetadata(8d, (s, e) => ((DataGridGroupingPanel)s).OnIndentHeightChanged(s, e)));
        /// <summary>Identifies the <see cref="ColumnsHeaderGap"/> dependency property.</summary>
        public static readonly DependencyProperty ColumnsHeaderGapProperty =
            DependencyProperty.Register("ColumnsHeaderGap", typeof(double), typeof(DataGridGroupingPanel), new PropertyMetadata(4d, (s, e) => ((DataGridGroupingPanel)s).OnColumnsHeaderGapChanged(s, e)));
        /// <summary>
        /// Stacks group headers left to right, each one IndentHeight lower than the one before, as
        /// a staircase.
        /// </summary>
        private GridContext _context;

		/// <summary>
		/// Gets a reference to an owner context instance.
		/// </summary>
		internal GridContext Context
		{
			get { return _context; }
			set { _context = value; }
		}

		/// <summary>
		/// Gets the C1DataGrid instance to which this control belongs.
		/// </summary>
		public C1DataGrid DataGrid
		{
			get { return Context.Grid; }
		}

		/// <summary>
		/// Measures and returns desired size of the control.
		/// </summary>
		/// <param name="availableSize">The available size that the parent can give to the child. The child can't give an infinite size.</param>
		/// <returns>
		/// The size that this object determines it needs during layout, based on its calculations of child object allocated sizes.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			double width = 0;
			double height = 0;
			int level = 0;
			foreach (DataGridGroupColumnHeaderPresenter child in Children)
			{
				child.Measure(new Size(Double.PositiveInfinity, DataGrid.ColumnHeaderHeight));
				// Height is the deepest step, for example three headers 24 high with indent 8 give
				// 24 + 2 * 8 = 40.
				height = Math.Max(height, Math.Max(child.DesiredSize.Height, DataGrid.ColumnHeaderHeight) + level * IndentHeight);
                // A gap is added after every header, including the last one, so three 50-wide
                // headers with gap 4 give 162.
                width += child.DesiredSize.Width + ColumnsHeaderGap;
				level++;
			}

			return new Size(width, height);
		}

		/// <summary>
		/// Arranges the content of the panel.
		/// </summary>
		/// <param name="finalSize">The final area within the parent that the object should use to arrange itself and its children.</param>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			double offsetX = 0;
			double offsetY = 0;
			int level = 0;

			foreach (DataGridGroupColumnHeaderPresenter child in Children)
			{
				// Headers are at least ColumnHeaderHeight tall, as in measure, so the arranged
				// heights match the measured ones.
				child.Arrange(new Rect(offsetX, offsetY, child.DesiredSize.Width, Math.Max(child.DesiredSize.Height, DataGrid.ColumnHeaderHeight)));
                offsetX += child.DesiredSize.Width + ColumnsHeaderGap;
				level++;
				offsetY = level * IndentHeight;
			}

			return finalSize;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridGroupingPanel"/> class.
		/// </summary>
		public DataGridGroupingPanel()
		{
		}

		/// <summary>
		/// Gets or sets height of the indent between head row presenters. Works only for Group level bound columns.
		/// </summary>
        public double IndentHeight
        {
            get { return (double)GetValue(IndentHeightProperty); }
            set { SetValue(IndentHeightProperty, value); }
        }
        private void OnIndentHeightChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;
            // Only a real change of value triggers a new measure.
            if (newValue != oldValue)
                InvalidateMeasure();
        }

        /// <summary>
        /// Gets or sets width of the horizontal indent between column headers.
        /// </summary>
        public double ColumnsHeaderGap
        {
            get { return (double)GetValue(ColumnsHeaderGapProperty); }
            set { SetValue(ColumnsHeaderGapProperty, value); }
        }
        private void OnColumnsHeaderGapChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            double oldValue = (double)e.OldValue;
            if (newValue != oldValue)
                InvalidateMeasure();
        }
	}
}
