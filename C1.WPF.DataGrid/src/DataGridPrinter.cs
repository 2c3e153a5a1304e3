/*
 * Splits a C1DataGrid into printable pages using off-screen clones: columns are grouped into
 * horizontal fragments that fit the page width, and rows into vertical pages that fit its height.
 * BuildLayout hosts the clones on a hidden canvas under the grid's root element and computes the
 * fragments, row pages, page count and scale factor. GetPageElement then turns a page index into a
 * bordered page holding a further clone scrolled to that page's rows. ClearLayout must follow to
 * remove the canvas and clones and detach copied handlers. Print and GetPages both run this
 * sequence, and clones are built by reflection from public settable properties.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq;
using C1.WPF.DataGrid;
using DataGridColumn = C1.WPF.DataGrid.DataGridColumn;
using DataGridHeadersVisibility = C1.WPF.DataGrid.DataGridHeadersVisibility;
using DataGridLength = C1.WPF.DataGrid.DataGridLength;

/// <summary>
/// Exposes printing functionality.
/// </summary>
internal class DataGridPrinter
{
	/// <summary>
	/// The C1DataGrid associated with the DataGridPrinter.
	/// </summary>
	private readonly C1DataGrid _dataGrid;

	private readonly PrintDialog _printDialog;

	/// <summary>
	/// Total pages, row pages times column fragments; set by BuildLayout and used as the loop bound
	/// in GetPages.
	/// </summary>
	private int _pageCount;

	/// <summary>
	/// Full page size, from the print dialog or PageSize; every page presenter is sized to it.
	/// </summary>
	private Size _printableAreaSize;
	/// <summary>
	/// Page size minus margins and the top and bottom bands; fragments and row pages are fitted
	/// into this area.
	/// </summary>
	private Size _pageContentSize;
	/// <summary>
	/// True between BuildLayout and ClearLayout; GetPageElement builds the layout itself when it is
	/// false.
	/// </summary>
	private bool _isPagesPreparationCompleted;

	/// <summary>
	/// Canvas holding every clone while a layout exists; it is added to and removed from the grid's
	/// own root element.
	/// </summary>
	private Canvas _printElementRoot;

	private ScaleMode _scaleMode;
	private bool _needScale;
	/// <summary>
	/// Multiplier below 1 that shrinks the page content when _needScale is set; 1 otherwise.
	/// </summary>
	private double _scaleFactor = 1;

	/// <summary>
	/// Presenter of the last page produced; it stays on the canvas until the next page or
	/// ClearLayout removes it.
	/// </summary>
	private FrameworkElement _datapagePresenter;

	private Thickness _pageMargin = new Thickness(20);
	/// <summary>
	/// Upper bound on row pages; rows that would start a page past it are not printed.
	/// </summary>
	private int _maxRowPages = 100;

	/// <summary>
	/// Creates a new instance of the DataGridPrinter class.
	/// </summary>
	/// <param name="dataGrid">The C1DataGrid to associate with the DataGridPrinter.</param>
	public DataGridPrinter(C1DataGrid dataGrid)
	{
		_dataGrid = dataGrid;
		ShowPageNumbers = true;
		_printDialog = new PrintDialog();
	}

	/// <summary>
	/// Gets or sets the ScaleMode.
	/// </summary>
	public ScaleMode ScaleMode
	{
		get { return _scaleMode; }
		set { _scaleMode = value; }
	}

	/// <summary>
	/// Column fragments across the page width and row pages down its height; each printed page
	/// pairs one of each.
	/// </summary>
	private List<ColumnRange> _horFragments = new List<ColumnRange>();
	private List<RowPage> _rowFragments = new List<RowPage>();

	/// <summary>
	/// Gets or sets the PageMargin.
	/// </summary>
	public Thickness PageMargin
	{
		get { return _pageMargin; }
		set { _pageMargin = value; }
	}

	/// <summary>
	/// Gets or sets the maximum number of row pages.
	/// </summary>
	public int MaxRowPages
	{
		get { return _maxRowPages; }
		set { _maxRowPages = value; }
	}

    /// <summary>
    /// Gets or sets whether page numbers are shown.
    /// </summary>
    public bool ShowPageNumbers { get; set; }

	/// <summary>
	/// Gets or sets whether the cloned grid of a previous page is cleared.
	/// </summary>
	public bool ClearClonedItems { get; set; }

	internal bool IsPaginated
	{
		get { return _isPagesPreparationCompleted; }
	}

	internal Size PageSize
	{
		get { return _printableAreaSize; }
		set { _printableAreaSize = value; }
	}

    /// <summary>
    /// Gets the number of pages.
    /// </summary>
    internal int PageCount
    {
        get { return _pageCount; }
    }

	/// <summary>
	/// Height of the band placed above the content row of each page.
	/// </summary>
	private double FooterHeight
	{
		get { return 0; }
	}

	/// <summary>
	/// Height of the band below the content row, where the page number is drawn; it is also
	/// subtracted from the content height.
	/// </summary>
	private double SignatureHeight
	{
		get { return 40; }
	}

	#region Print/Export

	public void Print(string jobDescription)
	{
        // A fresh dialog is shown on each call; only a confirmed dialog (true, not false or null)
        // prints.
        PrintDialog printDialog = new PrintDialog();
        if (printDialog.ShowDialog() == true)
        {
            // Pagination is computed against the dialog's printable area, so it has to be set
            // before the paginator asks for pages.
            _printableAreaSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            printDialog.PrintDocument(new GridDocumentPaginator(this), jobDescription);
            // Removes the clones and hidden canvas once the document has been handed to the
            // printer.
            ClearLayout();
        }
    }

	#endregion

	/// <summary>
	/// Builds the layout, renders every page in order and tears the layout down again. The out
	/// value is the number of row pages, while the list holds one element per row page and column
	/// fragment. Each page is taken off the canvas when the next is built, and the last one by
	/// ClearLayout, so callers receive elements outside the grid's tree.
	/// </summary>
	public List<FrameworkElement> GetPages(out int pageCount)
	{
		BuildLayout();
		pageCount = _rowFragments.Count;
		var result = new List<FrameworkElement>(_pageCount);
		try
		{
			for (var i = 0; i < _pageCount; i++)
			{
				var page = (FrameworkElement)(GetPageElement(i));
				// Pages are for display only, so they take no mouse input.
				page.IsHitTestVisible = false;
				result.Add(page);
			}
		}
		finally
		{
			// Runs even when a page fails, so the canvas and clones do not stay attached to the
			// grid.
			ClearLayout();
		}
		return result;
	}

	internal void BuildLayout()
	{
		// Clearing first keeps a repeated BuildLayout from appending to a previous layout.
		_horFragments.Clear();
		_rowFragments.Clear();

		Grid elementRoot = _dataGrid._elementRoot;
		_printElementRoot = new Canvas();
		// An empty clip keeps the clones from being drawn over the live grid while they are still
		// measured and arranged.
		_printElementRoot.Clip = Geometry.Empty;
		elementRoot.Children.Add(_printElementRoot);

		_pageCount = 0;
		// Example: an 816 x 1056 printable area with the default margin of 20 gives 776 wide and
		// 1056 - 40 - 0 - 40 = 976 high; negative results are clamped to 0.
		_pageContentSize =
            new Size(
                Math.Max(
                    0, _printableAreaSize.Width - PageMargin.Left - PageMargin.Right),
                Math.Max(
                    0, _printableAreaSize.Height - PageMargin.Top - PageMargin.Bottom - FooterHeight - SignatureHeight));
		// Any non-default scale mode keeps all columns in one fragment; SinglePage with a grid
		// taller than the content area also stops rows from splitting, leaving the whole grid to
		// be scaled down.
		var singlePageMode = ScaleMode != default(ScaleMode);
		var verInsufficientSpace = ScaleMode == ScaleMode.SinglePage
								   && elementRoot.ActualHeight > _pageContentSize.Height;

		var columns = new List<DataGridColumn>(_dataGrid.Columns);
		// Fragments follow the on-screen column order, and clone columns are later matched to
		// these sorted indices.
		columns.Sort(CompareDataGridColumnsByDisplayIndex);
		var baseWidth = GetBaseWidth(_dataGrid);
		C1DataGrid horFragment = null;

		// Clamps the frozen count to [0, columns.Count] so the width loop cannot overrun.
		var horFrozenStart = Math.Max(0, Math.Min(_dataGrid.FrozenColumnCount, columns.Count));
		var hasHorFrozenColumns = horFrozenStart > 0;
		double horFrozenWidth = 0;

		// Only visible frozen columns take width; collapsed ones count as zero.
		for (var i = 0; i < horFrozenStart; i++)
		{
			var column = columns[i];
			if (column.Visibility == Visibility.Visible)
			{
				horFrozenWidth += column.ActualWidth;
			}
		}

		// When 15 px or less would remain for the other columns, frozen columns are not repeated
		// and are paginated like the rest.
		if (_pageContentSize.Width - baseWidth - horFrozenWidth <= 15)	//Not enough room left beside the frozen columns
			hasHorFrozenColumns = false;

		// Repeated frozen columns appear on every fragment, so their width joins the fixed base
		// width.
		if (hasHorFrozenColumns)
			baseWidth += horFrozenWidth;
		else
			horFrozenStart = 0;

		var widthTemp = baseWidth;
		var startFreezingIndex = horFrozenStart;
		// The index advances only when a column fits or when it is the first of its fragment, so a
		// column wider than the page gets a fragment of its own instead of looping forever.
		// Example: content width 500, base 40, three columns of 200: 240 and 440 fit, 640 does
		// not, so columns 0-1 close at width 440; column 2 restarts at 40, reaches 240 and closes
		// as the last column.
		for (var i = horFrozenStart; i < columns.Count;)
		{
			var column = columns[i];

			if (horFragment == null)
			{
				// Every fragment clones all sorted columns; those outside its range are collapsed
				// after this loop.
				horFragment = CreateDataGridFragment(_dataGrid, columns);
				_printElementRoot.Children.Add(horFragment);
				horFragment.FrozenColumnCount = horFrozenStart;
			}

			var actualWidth = column.Visibility == Visibility.Visible ? column.ActualWidth : 0;
			var nextWidth = widthTemp + actualWidth;

			// Here true means the current fragment is closed.
			var appendDataGridColumn = !singlePageMode && nextWidth > _pageContentSize.Width;
			if (appendDataGridColumn)
			{
				if (i == startFreezingIndex)
				{
					i++;
					widthTemp = nextWidth;
				}
			}
			else
			{
				widthTemp = nextWidth;
				i++;
				// Reaching the last column closes the open fragment.
				appendDataGridColumn = i == columns.Count;
			}

			if (appendDataGridColumn)
			{
				var index = i - 1;
				_horFragments.Add(new ColumnRange(horFragment, startFreezingIndex, index));
				startFreezingIndex = index + 1;
				// Fragment width is the accumulated width, base width included.
				horFragment.Width = widthTemp;
				horFragment.UpdateLayout();
				horFragment = null;
				widthTemp = baseWidth;
			}
		}

		// Happens when the loop never ran, for example when every column is repeated as frozen or
		// there are no columns; one fragment then spans all columns.
		if (_horFragments.Count == 0)
		{
			horFragment = CreateDataGridFragment(_dataGrid, columns);
			_printElementRoot.Children.Add(horFragment);
			horFragment.FrozenColumnCount = horFrozenStart;
			horFragment.Width = widthTemp;
			horFragment.UpdateLayout();
			_horFragments.Add(new ColumnRange(horFragment, horFrozenStart, columns.Count - 1));
			horFragment = null;
		}

		if (_horFragments.Count > 0)
		{
			for (var i = 0; i < _horFragments.Count; i++)
			{
				var fragment = _horFragments[i];
				var cis = fragment.Grid.Columns;
				for (var j = 0; j < cis.Count; j++)
				{
					// Indices below horFrozenStart are the repeated frozen columns and stay
					// visible in every fragment.
					if (j >= horFrozenStart)
					{
						if (j < fragment.StartColumn || j > fragment.EndColumn)
						{
							cis[j].Visibility = Visibility.Collapsed;
						}
					}
				}
				MeasureAndArrange(fragment.Grid);
			}
		}

		// Row heights are read from the first fragment only, and the resulting row pages are used
		// for every fragment.
		var dataGrid = _horFragments[0].Grid;

		var baseHeight = GetBaseHeight(dataGrid);
		var availableHeight = _pageContentSize.Height;
		var height = availableHeight - baseHeight;

		// Giving the fragment the full content height lets it realize as many rows as fit before
		// their heights are read.
		dataGrid.Height = availableHeight;
		MeasureAndArrange(dataGrid);

		var rowsCount = dataGrid.Rows.Count;
		var numRowsTop = Math.Max(0, Math.Min(dataGrid.FrozenTopRowsCount, rowsCount));
		double rowsTopFrozenHeight = 0;
		for (var rowIndex = 0; rowIndex < numRowsTop; rowIndex++)
		{
			rowsTopFrozenHeight += dataGrid.Rows[rowIndex].ActualHeight;
		}

		var numRowsBottom = Math.Max(0, Math.Min(dataGrid.FrozenBottomRowsCount, rowsCount));
		var rowsBottomBegins = rowsCount - numRowsBottom;
		double rowsBottomFrozenHeight = 0;

		for (var rowIndex = rowsBottomBegins; rowIndex < rowsCount; rowIndex++)
		{
			rowsBottomFrozenHeight += dataGrid.Rows[rowIndex].ActualHeight;
		}

		var rowsFrozenHeight = rowsTopFrozenHeight + rowsBottomFrozenHeight;
		// Frozen rows are repeated on each page only if more than 15 px stays free for the other
		// rows; otherwise freezing is turned off on every fragment and all rows flow normally.
		if (rowsFrozenHeight + 15 < height)
		{
			baseHeight += rowsFrozenHeight;
		}
		else
		{
			numRowsTop = 0;
			numRowsBottom = 0;
			rowsBottomBegins = rowsCount;
			foreach (var fragment in _horFragments)
			{
				fragment.Grid.FrozenTopRowsCount = 0;
				fragment.Grid.FrozenBottomRowsCount = 0;
				MeasureAndArrange(fragment.Grid);
			}
		}

		var scaleFactorInner = 1.0;

		// When a single-page layout is too wide, the height budget grows by the same ratio, so
		// rows are cut at the height they will have once scaled. Example: width 1200 against 800
		// gives 1.5, so 976 becomes 1464.
		if (singlePageMode && !verInsufficientSpace && dataGrid.Width > _pageContentSize.Width)
		{
			scaleFactorInner = dataGrid.Width / _pageContentSize.Width;
			availableHeight *= scaleFactorInner;
		}

		var startIndex = 0;
		var startTop = baseHeight;
		// Scrolls past the top frozen rows so the first scrollable row is realized.
		if (numRowsTop != 0)
		{
			dataGrid.View.Scroller.ScrollVertically(numRowsTop, 0, GeneratorDirection.Forward);
			MeasureAndArrange(dataGrid);
		}

		if (rowsCount > 0)
		{
			// Pages are cut between rows. A row that does not fit closes the page before it and
			// opens the next page at base height plus its own height; a row too tall for a fresh
			// page forms a page alone. Example: base 20, budget 100, rows of 30: 50 and 80 fit,
			// 110 does not, so rows 0-1 form a page with Bottom 80 and the next starts at 50 with
			// row 2.
			for (var rowIndex = numRowsTop; rowIndex < rowsBottomBegins && _rowFragments.Count < MaxRowPages; rowIndex++)
			{
				var rowActualHeight = dataGrid.Rows[rowIndex].ActualHeight;
				var nextTop = startTop + rowActualHeight;

				var appendDataGridRow = !verInsufficientSpace && nextTop > availableHeight;
				if (appendDataGridRow)
				{
					var rowFragment = new RowPage { StartRow = startIndex };
					if (rowIndex == startIndex)
					{
						rowFragment.EndRow = rowIndex;
						rowFragment.Bottom = nextTop;
						startTop = baseHeight;
					}
					else
					{
						rowFragment.EndRow = rowIndex - 1;
						rowFragment.Bottom = startTop;
						startTop = baseHeight + rowActualHeight;
					}
					startIndex = rowFragment.EndRow + 1;
					_rowFragments.Add(rowFragment);
				}
				else
				{
					startTop = nextTop;
				}

				// When the last realized row is reached, the fragment is scrolled onward so the
				// following rows exist before their heights are read.
				if (rowIndex == dataGrid.Viewport.LastVisibleRow && rowIndex + 1 < rowsCount)
				{
					dataGrid.View.Scroller.ScrollVertically(rowIndex + 1, 0, GeneratorDirection.Forward);
					MeasureAndArrange(dataGrid);
				}
			}

			// Rows left after the loop form the final page, its range running to the last row,
			// unless the page cap is reached.
			if (startIndex < rowsCount && _rowFragments.Count < MaxRowPages)
			{
				_rowFragments.Add(new RowPage { StartRow = startIndex, EndRow = rowsCount - 1, Bottom = startTop });
			}
		}
		else
		{
			// An empty grid still yields one page, with no start row, showing only the header
			// area.
			_rowFragments.Add(new RowPage { StartRow = -1, EndRow = -1, Bottom = startTop });
		}

		// Returns the measuring fragment to its top after the pass.
		dataGrid.View.Scroller.ScrollVertically(0, 0, GeneratorDirection.Forward);
		MeasureAndArrange(dataGrid);

		// Example: 3 row pages and 2 column fragments give 6 pages.
		_pageCount = _rowFragments.Count * _horFragments.Count;
		// Scaling applies to an over-wide single-page layout, or to SinglePage content whose total
		// height (startTop, since rows were not split) exceeds the content area; the factor is the
		// inverse of the larger overflow ratio. Example: width ratio 1.5 and height 1952 against
		// 976 give 1 / max(1.5, 2) = 0.5.
		_needScale = scaleFactorInner > 1.0 || verInsufficientSpace && startTop > _pageContentSize.Height;
		if (_needScale)
		{
			_scaleFactor = 1 / Math.Max(scaleFactorInner, startTop / _pageContentSize.Height);
		}
		else
		{
			_scaleFactor = 1.0;
		}

		// Marks the layout usable for GetPageElement and IsPaginated.
		_isPagesPreparationCompleted = true;
	}

	/// <summary>
	/// Undoes BuildLayout: removes the last page and every fragment, unsubscribes copied handlers
	/// and detaches the canvas from the grid.
	/// </summary>
	internal void ClearLayout()
	{
		if (_datapagePresenter != null)
		{
			_printElementRoot.Children.Remove(_datapagePresenter);
			_datapagePresenter = null;
		}

		foreach (var horFragment in _horFragments)
		{
			_printElementRoot.Children.Remove(horFragment.Grid);
			RestoreEvents(horFragment.Grid);
		}

		_dataGrid._elementRoot.Children.Remove(_printElementRoot);

		_horFragments.Clear();
		_rowFragments.Clear();
		_isPagesPreparationCompleted = false;
	}

	/// <summary>
	/// Produces one page: the previous page is removed, the chosen fragment is cloned again,
	/// scrolled to its row page's first row and wrapped in a presenter that stays on the canvas
	/// until the next call or ClearLayout.
	/// </summary>
	internal UIElement GetPageElement(int pageIndex)
	{
		if (!_isPagesPreparationCompleted)
		{
			BuildLayout();
		}

		// Only one page exists at a time; with ClearClonedItems the old clone also drops its items
		// and columns.
		if (_datapagePresenter != null)
		{
			var oldDataGrid = C1.WPF.VTreeHelper.GetChildOfType(
							_datapagePresenter,
							typeof(C1DataGrid)) as C1DataGrid;
			_printElementRoot.Children.Remove(_datapagePresenter);
			_datapagePresenter = null;

			if (oldDataGrid != null && ClearClonedItems)
			{
				oldDataGrid.ItemsSource = null;
				oldDataGrid.Columns.Clear();
			}
		}

		// Example with 3 column fragments: page index 7 gives row page 7 / 3 = 2 and fragment 7 %
		// 3 = 1, so all fragments of one row page are consecutive.
		var verIndex = pageIndex / _horFragments.Count;
		var horIndex = pageIndex % _horFragments.Count;
		var rowFragment = _rowFragments[verIndex];
		// A fresh clone per page leaves the fragment used for measuring untouched.
		var dataGrid = CreateDataGridFragment(_horFragments[horIndex].Grid);
		var pagePresenter = GetPagePresenter(
			dataGrid,
			verIndex,
			horIndex,
			rowFragment.Bottom);
		_printElementRoot.Children.Add(pagePresenter);
		MeasureAndArrange(pagePresenter);

		// Scroll first, then height: the clone shows rows from StartRow and is cut at the row
		// page's Bottom, so rows of the next page stay out of view.
		dataGrid.View.Scroller.ScrollVertically(rowFragment.StartRow, 0, GeneratorDirection.Forward);
		dataGrid.Height = rowFragment.Bottom;
		MeasureAndArrange(pagePresenter);

		// Runs a nested dispatcher loop until work queued at Loaded priority is processed, so
		// pending layout and loading of the page finish before it is returned.
		var dispatcher = Dispatcher.CurrentDispatcher;
		var frame = new DispatcherFrame();
		dispatcher.BeginInvoke(DispatcherPriority.Loaded,
					new DispatcherOperationCallback(ExitFrame), frame);

		Dispatcher.PushFrame(frame);

		_datapagePresenter = pagePresenter;
		return pagePresenter;
	}

	/// <summary>
	/// Ends the nested frame pushed by GetPageElement.
	/// </summary>
	private object ExitFrame(object frame)
	{
		(frame as DispatcherFrame).Continue = false;
		return null;
	}

	/// <summary>
	/// Fixed width every fragment needs besides its columns: row headers when shown, one indent per
	/// grouped column, a left freezing separator and the left and right borders. Example: row
	/// header 20, two groups at indent 10 and borders of 1 give 42.
	/// </summary>
	private static double GetBaseWidth(C1DataGrid dataGrid)
	{
		var rowHeaderVisibility = dataGrid.HeadersVisibility;
		var borderThickness = dataGrid.BorderThickness;
		return (rowHeaderVisibility == DataGridHeadersVisibility.All
			|| rowHeaderVisibility == DataGridHeadersVisibility.Row
				? dataGrid.RowHeaderWidth : 0)
			+ dataGrid.GroupedColumns.Length * Math.Max(0, dataGrid.IndentWidth)
			+ (dataGrid.ShowVerticalFreezingSeparator == DataGridColumnFreezing.Left
				? dataGrid.VerticalFreezingSeparatorWidth : 0)
			+ borderThickness.Left + borderThickness.Right;
	}

	/// <summary>
	/// Fixed height besides rows: the column header when shown plus top and bottom borders.
	/// </summary>
	private static double GetBaseHeight(C1DataGrid dataGrid)
	{
		var columnHeaderVisibility = dataGrid.HeadersVisibility;
		var borderThickness = dataGrid.BorderThickness;
		return (columnHeaderVisibility == DataGridHeadersVisibility.All
			|| columnHeaderVisibility == DataGridHeadersVisibility.Column
				? dataGrid.ColumnHeaderHeight : 0)
			+ borderThickness.Top + borderThickness.Bottom;
	}

	/// <summary>
	/// Builds a page of the full printable size, padded by PageMargin, with three rows: the top
	/// band, the content area and the bottom band with the page number. Scaled pages put the clone
	/// in a Viewbox aligned top-left.
	/// </summary>
	private FrameworkElement GetPagePresenter(
		C1DataGrid dataGrid,
		int verIndex,
		int horIndex,
		double dataGridHeight)
	{
		var pagePresenter = new Border
		{
			Padding = PageMargin,
			Width = _printableAreaSize.Width,
			Height = _printableAreaSize.Height,
			Background = new SolidColorBrush(Colors.Transparent)
		};

		var contentGrid = new Grid();
		pagePresenter.Child = contentGrid;
		contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FooterHeight) });
		contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_pageContentSize.Height) });
		var c1DataGridRow = contentGrid.RowDefinitions.Count - 1;
		contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SignatureHeight) });
		var pageNumberRow = contentGrid.RowDefinitions.Count - 1;

		if (dataGrid != null)
		{
			if (_needScale)
			{
				var viewbox = new Viewbox();
				Grid.SetRow(viewbox, c1DataGridRow);
				viewbox.Width = _pageContentSize.Width;
				// The clone's height shrunk by the scale factor; Uniform stretch scales the clone
				// to fit while keeping its proportions.
				viewbox.Height = dataGridHeight * _scaleFactor;
				viewbox.Stretch = Stretch.Uniform;
				viewbox.HorizontalAlignment = HorizontalAlignment.Left;
				viewbox.VerticalAlignment = VerticalAlignment.Top;
				viewbox.Child = dataGrid;
				contentGrid.Children.Add(viewbox);
			}
			else
			{
				Grid.SetRow(dataGrid, c1DataGridRow);
				dataGrid.HorizontalAlignment = HorizontalAlignment.Left;
				dataGrid.VerticalAlignment = VerticalAlignment.Top;
				contentGrid.Children.Add(dataGrid);
			}
		}

		if (ShowPageNumbers)
		{
			// The label reads row page, then fragment when there are several, over the row page
			// count, for example "2-3 / 5".
			var page = (verIndex + 1).ToString();
			if (_horFragments.Count > 1)
			{
				page += "-" + (horIndex + 1);
			}

			page += " / " + _rowFragments.Count;
			var pageText = new TextBlock
			{
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center,
				TextAlignment = TextAlignment.Center,
				Text = page
			};
			Grid.SetRow(pageText, pageNumberRow);
			contentGrid.Children.Add(pageText);
		}
		return pagePresenter;
	}

	/// <summary>
	/// Lays the element out at its own Width and Height outside the normal layout pass and flushes
	/// layout, so actual sizes are current for the next reads; null is ignored.
	/// </summary>
	private void MeasureAndArrange(FrameworkElement element)
	{
		if (element == null)
		{
			return;
		}
		element.Measure(new Size(element.Width, element.Height));
		element.Arrange(new Rect(0, 0, element.Width, element.Height));
		element.UpdateLayout();
	}

	/// <summary>
	/// Clones a grid for printing: copies its public settable properties apart from identity,
	/// selection, sizing and data source, hides scrollbars, turns off adding, filtering and
	/// grouping, and clones the columns before binding to the same data view. Absolute row heights
	/// and group-row visibility are copied by row index.
	/// </summary>
	private static C1DataGrid CreateDataGridFragment(
		C1DataGrid originDataGrid,
		IList<DataGridColumn> requiredDataGridColumns = null)
	{
		var dataGrid = (C1DataGrid)CreateClone(originDataGrid);
		dataGrid.Margin = new Thickness(0);
		dataGrid.AutoGenerateColumns = false;

		// Starting height covers only headers and borders plus 5; callers set the real height
		// later.
		dataGrid.Height = GetBaseHeight(originDataGrid) + 5;

		CopyProperties(
				dataGrid,
				originDataGrid,
				"Name",
				"Resources",
				"SelectedIndex",
				"SelectedItem",
				"AutoGenerateColumns",
				"Height",
				"Margin",
				"CurrentColumn",
                "ItemsSource",
                "CurrentCell");
		// Gives each clone a distinct name, since the original's name is not copied.
		dataGrid.Name = "C1DataGridPrintClone" + dataGrid.GetHashCode();

		dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
		dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

		dataGrid.ShowGroupingPanel = false;
		dataGrid.CanUserAddRows = false;
		dataGrid.CanUserFilter = false;
		dataGrid.CanUserGroup = false;

        //Copy event
        CopyAndSaveEvents(originDataGrid, dataGrid, new [] { "LoadedRowHeaderPresenter" });

		// Columns passed in (sorted by BuildLayout) set the clone's column order; otherwise the
		// original's collection order is used.
		var columns = requiredDataGridColumns ?? originDataGrid.Columns;

		// Original horizontal scroll position, restored after each column has been scrolled into
		// view for measuring.
		var horizontalOffset = originDataGrid.View.Scroller.HorizontalOffset;
		foreach (var originColumn in columns)
		{
			var column = (DataGridColumn)CreateClone(originColumn);
			CopyProperties(
				column,
				originColumn,
				"DisplayIndex", "SortState", "FilterState", "GroupState",
				"IsAutoGenerated",
				"Header");
			//Copy the text headers
			if (originColumn.Header is string)
			{
				column.Header = originColumn.Header;
			}
			// A TextBlock header is rebuilt rather than shared, because a WPF element can have
			// only one logical parent.
			if (originColumn.Header is TextBlock)
			{
				var header = originColumn.Header as TextBlock;
				column.Header = new TextBlock
				{
					Text = header.Text,
					TextAlignment = header.TextAlignment,
					HorizontalAlignment = header.HorizontalAlignment,
					VerticalAlignment = header.VerticalAlignment,
					Margin = header.Margin,
					FontFamily = header.FontFamily,
					FontSize = header.FontSize,
				};
			}

			//Scroll to the column before copying
			originDataGrid.View.Scroller.ScrollHorizontally(
								originColumn.DisplayIndex,
								0,
								GeneratorDirection.Backward);
			// Flushes layout after scrolling so the column's ActualWidth read below is a measured
			// value.
			originDataGrid.UpdateLayout();

			//Width is only set when ColumnWidth is absolute
			if (dataGrid.ColumnWidth.IsAbsolute)
			{
				// Uses the original's measured width so the fragment widths computed in
				// BuildLayout match the clone.
				column.Width = new DataGridLength(originColumn.ActualWidth);
			}

			dataGrid.Columns.Add(column);
		}
		originDataGrid.View.Scroller.ScrollHorizontally(horizontalOffset);
		// The clone shares the original's data view rather than a copy.
		dataGrid.ItemsSource = originDataGrid.DataSourceView;

		foreach (var originRow in originDataGrid.Rows)
		{
			if (originRow.Height.IsAbsolute)
			{
				// Only absolute heights are copied, matched by row index.
				dataGrid.Rows[originRow.Index].Height = originRow.Height;
			}
		}

		if (originDataGrid.GroupedColumns.Length > 0)
		{
			// Bounded by the shorter row list so each index exists in both grids.
			var count = Math.Min(originDataGrid.Rows.Count, dataGrid.Rows.Count);
			for (var i = 0; i < count; i++)
			{
				var row = originDataGrid.Rows[i] as DataGridGroupRow;
				if (row == null || row.GroupRowsVisibility == DataGridGroupRowsVisibility.None)
				{
					continue;
				}
				var cloneRow = dataGrid.Rows[i] as DataGridGroupRow;
				if (cloneRow == null)
				{
					continue;
				}
				cloneRow.GroupRowsVisibility = row.GroupRowsVisibility;
			}
		}

		return dataGrid;
	}

	/// <summary>
	/// Handler lists copied onto clones, keyed by event; static, so shared by all printer instances
	/// until RestoreEvents clears it.
	/// </summary>
	private static Dictionary<EventInfo, Delegate[]> _savedEvents = new Dictionary<EventInfo, Delegate[]>();

    /// <summary>
    /// Scans the non-public fields declared on the target's own type for the given names, reads
    /// each backing delegate from the source, records its invocation list and subscribes every
    /// handler to the target's event of the same name. Stops once all names have been found.
    /// </summary>
    private static void CopyAndSaveEvents(object from, object to, string[] names)
    {
        var count = 0;
        var type = to.GetType();
        var fieldInfos = type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
        foreach (var fi in fieldInfos)
        {
            if (Array.IndexOf(names, fi.Name) >= 0)
            {
                var eh1 = fi.GetValue(from);
                var eh2 = fi.GetValue(from);

                if (eh1 != null && eh2 != null)
                {
                    var ei = type.GetEvent(fi.Name);
                    // The invocation list is fetched through reflection because the field value is
                    // only known as object.
                    var invocationList = (Delegate[])eh1.GetType().GetMethod("GetInvocationList").Invoke(eh1, new object[] { });
                    _savedEvents[ei] = invocationList;
                    foreach (var d in invocationList)
                    {
                        ei.AddEventHandler(to, d);
                    }
                }

                count++;

                if (count == names.Length)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes every recorded handler from the given grid, then forgets them all.
    /// </summary>
    private static void RestoreEvents(C1DataGrid dataGrid)
    {
        foreach (var item in _savedEvents)
        {
            foreach (var d in item.Value)
            {
                item.Key.RemoveEventHandler(dataGrid, d);
            }
        }
        _savedEvents.Clear();
    }

	/// <summary>
	/// Instantiates the target's runtime type through its parameterless constructor; controls get
	/// their template applied so template parts exist, and properties are copied only on request.
	/// Null yields null.
	/// </summary>
	private static object CreateClone(object target, bool copyProperties = false, params string[] properties)
	{
		if (target == null)
		{
			return null;
		}

		var clone = Activator.CreateInstance(target.GetType());

		var c = clone as System.Windows.Controls.Control;
		if (c != null)
		{
			c.ApplyTemplate();
		}
		if (copyProperties)
		{
			CopyProperties(clone, target, properties);
		}
		return clone;
	}

	/// <summary>
	/// Copies each public, settable, non-indexed property value from target to clone, skipping
	/// listed names; a setter that throws is ignored so the remaining properties still copy.
	/// </summary>
	private static void CopyProperties(object clone, object target, params string[] properties)
	{
		if (clone == null || target == null)
		{
			return;
		}
		// With no names given, nothing is skipped.
		var useFilter = !(properties == null || properties.Length == 0);
		var props = useFilter ? (IList<string>)properties : null;
		var typeInfo = target.GetType();
		var propInfoAll = typeInfo.GetProperties();
		foreach (var propInfo in propInfoAll)
		{
			if (propInfo.GetSetMethod(false) == null)
			{
				continue;
			}
			if (propInfo.GetIndexParameters().Length > 0)
			{
				continue;
			}
			if (useFilter && props.Contains(propInfo.Name))
			{
				continue;
			}
			try
			{
				propInfo.SetValue(
					clone,
					propInfo.GetValue(target, null),
					null);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Maps each source column to the first destination column with the same Name; First throws if
	/// a name has no match, and a null list gives null.
	/// </summary>
	private static DataGridColumn[] CreateDataGridColumns(IList<DataGridColumn> sourceDataGridColumns, IList<DataGridColumn> destDataGridColumns)
	{
		if (sourceDataGridColumns == null || destDataGridColumns == null)
		{
			return null;
		}
		var result = new DataGridColumn[sourceDataGridColumns.Count];
		for (var i = 0; i < sourceDataGridColumns.Count; i++)
		{
			var name = sourceDataGridColumns[i].Name;
			result[i] = destDataGridColumns.First(c => c.Name == name);
		}
		return result;
	}

	/// <summary>
	/// Orders columns by ascending DisplayIndex for List.Sort.
	/// </summary>
	private static int CompareDataGridColumnsByDisplayIndex(DataGridColumn c1, DataGridColumn c2)
	{
		return c1.DisplayIndex - c2.DisplayIndex;
	}
}
