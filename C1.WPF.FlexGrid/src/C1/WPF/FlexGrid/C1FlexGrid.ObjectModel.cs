using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.IO;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Linq;
using System.Reflection;
using System.Text;
using C1.Util;
using System.Xml;

namespace C1.WPF.FlexGrid
{
	/// <summary>
	/// Control that displays a table of data in a grid format.
	/// </summary>
	public partial class C1FlexGrid : Control, IPrintFactory
	{
		/// <summary>
		/// Adjusts the width of the given range of fixed columns to fit their contents.
		/// </summary>
		public void AutoSizeFixedColumns(int startCol, int endCol, double extra)
		{
			AutoSizeColumnRange(topLeftPanel, rowHeaderPanel, startCol, endCol, extra, false, false);
		}

		/// <summary>
		/// Adjusts the width of the given range of fixed columns to fit their contents.
		/// </summary>
		public void AutoSizeFixedColumns(int startCol, int endCol, double extra, bool allCells, bool skipStars)
		{
			AutoSizeColumnRange(topLeftPanel, rowHeaderPanel, startCol, endCol, extra, allCells, skipStars);
		}

		/// <summary>
		/// Adjusts the width of a column to fit its contents.
		/// </summary>
		public void AutoSizeColumn(int col, double extra)
		{
			AutoSizeColumns(col, col, extra);
		}

		/// <summary>
		/// Adjusts the width of a fixed column to fit its contents.
		/// </summary>
		public void AutoSizeFixedColumn(int col, double extra)
		{
			AutoSizeFixedColumns(col, col, extra);
		}

		/// <summary>
		/// Sizes each column in both panels that share it (header and body) and keeps the wider
		/// result, so a column fits both its header and its cells. A result of -1 or less from both
		/// panels leaves the width untouched. Star-sized columns can be skipped so proportional
		/// layouts are kept. Layout is updated first so measured sizes are current; width changes
		/// are batched under deferred notifications.
		/// </summary>
		private void AutoSizeColumnRange(GridPanel pnlTop, GridPanel pnlBottom, int startCol, int endCol, double extra, bool allCells, bool skipStars)
		{
			UpdateLayout();
			// suspend notifications
			using (pnlTop.Columns.DeferNotifications())
			{
				for (int i = startCol; i <= endCol; i++)
				{
					if (skipStars && pnlBottom.Columns[i].Width.IsStar)
					{
						continue;
					}

					var w0 = pnlTop.AutoSizeColumn(i, extra, allCells);
					var w1 = pnlBottom.AutoSizeColumn(i, extra, allCells);
					var ww = Math.Max(w0, w1);

					if (ww > -1)
					{
						pnlTop.Columns[i].Width = new GridLength(ww);
					}
				}
			}
		}

		/// <summary>
		/// Adjusts the height of the given range of rows to fit their contents.
		/// </summary>
		public void AutoSizeRows(int startRow, int endRow, double extra)
		{
			AutoSizeRowRange(rowHeaderPanel, cellPanel, startRow, endRow, extra, false);
		}

		/// <summary>
		/// Adjusts the height of the given range of rows to fit their contents.
		/// </summary>
		public void AutoSizeRows(int startRow, int endRow, double extra, bool allCells)
		{
			AutoSizeRowRange(rowHeaderPanel, cellPanel, startRow, endRow, extra, allCells);
		}

		/// <summary>
		/// Adjusts the height of the given range of fixed rows to fit their contents.
		/// </summary>
		public void AutoSizeFixedRows(int startRow, int endRow, double extra)
		{
			AutoSizeRowRange(topLeftPanel, columnHeaderPanel, startRow, endRow, extra, false);
		}

		/// <summary>
		/// Adjusts the height of the given range of fixed rows to fit their contents.
		/// </summary>
		public void AutoSizeFixedRows(int startRow, int endRow, double extra, bool allCells)
		{
			AutoSizeRowRange(topLeftPanel, columnHeaderPanel, startRow, endRow, extra, allCells);
		}

		/// <summary>
		/// Adjusts the height of a row to fit its contents.
		/// </summary>
		public void AutoSizeRow(int row, double extra)
		{
			AutoSizeRows(row, row, extra);
		}

		/// <summary>
		/// Adjusts the height of a fixed row to fit its contents.
		/// </summary>
		public void AutoSizeFixedRow(int row, double extra)
		{
			AutoSizeFixedRows(row, row, extra);
		}

		/// <summary>
		/// Row counterpart of AutoSizeColumnRange: the two panels sharing the rows are both
		/// measured and the taller result is kept; -1 or less from both means no change.
		/// </summary>
		private void AutoSizeRowRange(GridPanel pnlTop, GridPanel pnlBottom, int startRow, int endRow, double extra, bool allCells)
		{
			try
			{ UpdateLayout(); }
			catch { }
			// suspend notifications
			using (pnlTop.Rows.DeferNotifications())
			{
				for (int i = startRow; i <= endRow; i++)
				{
					var h0 = pnlTop.AutoSizeRow(i, extra, allCells);
					var h1 = pnlBottom.AutoSizeRow(i, extra, allCells);
					var hh = Math.Max(h0, h1);

					if (hh > -1)
					{
						pnlTop.Rows[i].Height = Math.Max(h0, h1);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the layout of columns in the grid as a string of XML.
		/// </summary>
		public string ColumnLayout
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.OmitXmlDeclaration = true;
				// Indented XML without a declaration, so the string can be stored or embedded as a
				// fragment.
				XmlWriter xw = XmlWriter.Create(sb, settings);
				SaveColumnLayout(xw);
				return sb.ToString();
			}
			set
			{
				// A null or empty layout string is ignored and leaves columns as they are.
				if (!string.IsNullOrEmpty(value))
				{
					XmlReader xr = XmlReader.Create(new StringReader(value));
					LoadColumnLayout(xr);
				}
			}
		}

		/// <summary>
		/// Saves the layout of columns to an XmlWriter.
		/// </summary>
		public void SaveColumnLayout(XmlWriter xw)
		{
			// save the column properties to the XmlWriter
			CultureInfo ci = CultureInfo.InvariantCulture;
			xw.WriteStartElement("Columns");
			foreach (var col in this.Columns)
			{
				xw.WriteStartElement("Column");
				if (!string.IsNullOrEmpty(col.ColumnName))
				{
					xw.WriteAttributeString("ColumnName", col.ColumnName);
				}
				if (!string.IsNullOrEmpty(col.BoundPropertyName))
				{
					xw.WriteAttributeString("BoundPropertyName", col.BoundPropertyName);
				}
				xw.WriteAttributeString("Visible", col.Visible.ToString(ci));
				xw.WriteAttributeString("Width", col.Width.ToString());
				xw.WriteEndElement();
			}
			xw.WriteEndElement();
			xw.Flush();
		}

		/// <summary>
		/// Loads the layout of the columns from an XmlReader.
		/// </summary>
		public void LoadColumnLayout(XmlReader xr)
		{
			// load column properties
			using (this.Columns.DeferNotifications())
			{
				int iCol = 0;
				while (xr.Read())
				{
					if (xr.NodeType == XmlNodeType.Element && xr.Name == "Column")
					{
						// get column by name or binding name
						Column col = null;
						string name = xr.GetAttribute("ColumnName");
						// A name that does not exist in the grid falls through to the bound
						// property name and then to the positional match.
						if (!string.IsNullOrEmpty(name) && this.Columns.Contains(name))
						{
							col = this.Columns[name];
						}
						else
						{
							name = xr.GetAttribute("BoundPropertyName");
							if (!string.IsNullOrEmpty(name) && this.Columns.Contains(name))
							{
								col = this.Columns[name];
							}
						}
						if (col == null && (iCol > -1 && iCol < this.Columns.Count))
						{
							col = this.Columns[iCol];
						}

						// if column found, load properties
						if (col == null && (iCol > -1 && iCol < this.Columns.Count))
						{
							col = this.Columns[iCol];
						}
						if (col != null)
						{
							// read properties from file and set them
							bool visible;
							string visibleText = xr.GetAttribute("Visible");
							if (visibleText != null && bool.TryParse(visibleText, out visible))
							{
								col.Visible = visible;
							}
							GridLength width;
							string widthText = xr.GetAttribute("Width");
							if (widthText != null && TryParseGridLength(widthText, out width))
							{
								col.Width = width;
							}

							// update column order to match order in file
							int colOld = this.Columns.IndexOf(col);
							int colNew = Math.Min(iCol, this.Columns.Count - 1);
							this.Columns.LayoutUpdateMove(colOld, colNew);

							// get ready for the next column
							iCol++;
						}
					}
				}
			}
		} 

		
		/// <summary>
		/// Gets or sets the value that indicates when data scrolling takes place in a C1FlexGrid.
		/// </summary>
		public DeferScrolling DeferScrolling
		{
			get { return (DeferScrolling)GetValue(DeferScrollingProperty); }
			set { SetValue(DeferScrollingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background color for the grid. 
		/// </summary>
		public Brush RowBackground
		{
			get { return (Brush)GetValue(RowBackgroundProperty); }
			set { SetValue(RowBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color of alternating rows. 
		/// </summary>
		public Brush AlternatingRowBackground
		{
			get { return (Brush)GetValue(AlternatingRowBackgroundProperty); }
			set { SetValue(AlternatingRowBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color used to draw grid lines.
		/// </summary>
		public Brush GridLinesBrush
		{
			get { return (Brush)GetValue(GridLinesBrushProperty); }
			set { SetValue(GridLinesBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the brush used to draw frozen lines.
		/// </summary>
		public Brush FrozenLinesBrush
		{
			get { return (Brush)GetValue(FrozenLinesBrushProperty); }
			set { SetValue(FrozenLinesBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color used to draw grid headers.
		/// </summary>
		public Brush HeaderGridLinesBrush
		{
			get { return (Brush)GetValue(HeaderGridLinesBrushProperty); }
			set { SetValue(HeaderGridLinesBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw column headers.
		/// </summary>
		public Brush ColumnHeaderBackground
		{
			get { return (Brush)GetValue(ColumnHeaderBackgroundProperty); }
			set { SetValue(ColumnHeaderBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw column headers.
		/// </summary>
		public Brush ColumnHeaderForeground
		{
			get { return (Brush)GetValue(ColumnHeaderForegroundProperty); }
			set { SetValue(ColumnHeaderForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw row headers.
		/// </summary>
		public Brush RowHeaderBackground
		{
			get { return (Brush)GetValue(RowHeaderBackgroundProperty); }
			set { SetValue(RowHeaderBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw row headers.
		/// </summary>
		public Brush RowHeaderForeground
		{
			get { return (Brush)GetValue(RowHeaderForegroundProperty); }
			set { SetValue(RowHeaderForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw column headers of selected cells.
		/// </summary>
		public Brush ColumnHeaderSelectedBackground
		{
			get { return (Brush)GetValue(ColumnHeaderSelectedBackgroundProperty); }
			set { SetValue(ColumnHeaderSelectedBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw row headers of selected cells.
		/// </summary>
		public Brush RowHeaderSelectedBackground
		{
			get { return (Brush)GetValue(RowHeaderSelectedBackgroundProperty); }
			set { SetValue(RowHeaderSelectedBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the font weight used to draw column or row headers.
		/// </summary>
		[TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
		[DefaultValue(null)]
		public FontWeight? HeaderFontWeight
		{
			get { return (FontWeight?)GetValue(HeaderFontWeightProperty); }
			set { SetValue(HeaderFontWeightProperty, value); }
		}


		/// <summary>
		/// Gets or sets the background brush used to draw the top left cell.
		/// </summary>
		public Brush TopLeftCellBackground
		{
			get { return (Brush)GetValue(TopLeftCellBackgroundProperty); }
			set { SetValue(TopLeftCellBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw group rows.
		/// </summary>
		public Brush GroupRowBackground
		{
			get { return (Brush)GetValue(GroupRowBackgroundProperty); }
			set { SetValue(GroupRowBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw group rows.
		/// </summary>
		public Brush GroupRowForeground
		{
			get { return (Brush)GetValue(GroupRowForegroundProperty); }
			set { SetValue(GroupRowForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw cells when the mouse cursor hovers over them.
		/// </summary>
		public Brush CursorBackground
		{
			get { return (Brush)GetValue(CursorBackgroundProperty); }
			set { SetValue(CursorBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw cells when the mouse cursor hovers over them.
		/// </summary>
		public Brush CursorForeground
		{
			get { return (Brush)GetValue(CursorForegroundProperty); }
			set { SetValue(CursorForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw selected cells.
		/// </summary>
		public Brush SelectionBackground
		{
			get { return (Brush)GetValue(SelectionBackgroundProperty); }
			set { SetValue(SelectionBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw selected cells.
		/// </summary>
		public Brush SelectionForeground
		{
			get { return (Brush)GetValue(SelectionForegroundProperty); }
			set { SetValue(SelectionForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background brush used to draw cells when they are being edited.
		/// </summary>
		public Brush EditorBackground
		{
			get { return (Brush)GetValue(EditorBackgroundProperty); }
			set { SetValue(EditorBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the foreground brush used to draw cells when they are being edited.
		/// </summary>
		public Brush EditorForeground
		{
			get { return (Brush)GetValue(EditorForegroundProperty); }
			set { SetValue(EditorForegroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the brush used to draw the panning marquee.
		/// </summary>
		public Brush MarqueeColor
		{
			get { return (Brush)GetValue(MarqueeColorProperty); }
			set { SetValue(MarqueeColorProperty, value); }
		}


		/// <summary>
		/// Gets or sets the FlexGrid's cell factory.
		/// </summary>
		/// <remarks>
		/// Creating custom cells instead of the default ones may
		/// dramatically improve FlexGrid performance and memory usage
		/// by reducing the number of visual objects on the display.
		/// </remarks>
		public ICellFactory CellFactory
		{
			get { return cellFactory; }
			set
			{
				// Assigning the same factory again does not redraw the grid.
				if (cellFactory != value)
				{
					cellFactory = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Creates the default factory on first use when none was set, and keeps it.
		/// </summary>
		public ICellFactory GetCellFactory()
		{
			if (cellFactory == null)
			{
				cellFactory = new CellFactory();
			}
			return cellFactory;
		}

		/// <summary>
		/// Gets or sets the a custom manager that controls cell merging.
		/// </summary>
		/// <remarks>
		/// Use of a merge manager may dramatically affect the performance of FlexGrid,
		/// so it should only be used when no other merging mode provides the desired result.
		/// </remarks>
		public IMergeManager MergeManager
		{
			get { return mergeManager; }
			set
			{
				if (value != mergeManager)
				{
					mergeManager = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the converter used when converting the values of columns to display as grouping headers.
		/// </summary>
		/// <remarks>
		/// This converter is used when displaying a <see cref="GroupRow"/> with 
		/// <see cref="GroupRowPosition"/> set to <b>AboveData</b>.
		/// The <see cref="Aggregate"/> property determines the function used to produce the column summaries.
		/// </remarks>
		public IValueConverter GroupHeaderConverter
		{
			get { return (IValueConverter)GetValue(GroupHeaderConverterProperty); }
			set { SetValue(GroupHeaderConverterProperty, value); }
		}
		/// <summary>
		/// Falls back to the built-in converter when none is set.
		/// </summary>
		internal IValueConverter ResolveGroupHeaderConverter()
		{
			if (this.GroupHeaderConverter != null)
				return this.GroupHeaderConverter;
			return defaultGroupHeaderConverter;
		}

		/// <summary>
		/// Gets or sets the value of the cell at the given position.
		/// </summary>
		/// <param name="row">Row index of the cell.</param>
		/// <param name="col">Column object that owns the cell.</param>
		public virtual object this[int row, Column col]
		{
			get { return cellPanel[row, col]; }
			set { cellPanel[row, col] = value; }
		}

		/// <summary>
		/// Gets or sets the value of the cell at the given position.
		/// </summary>
		/// <param name="row">Row index of the cell.</param>
		/// <param name="col">Column index of the cell.</param>
		public object this[int row, int col]
		{
			// Resolves the column by index and goes through the Column indexer, so overrides of
			// that indexer also apply here.
			get { return this[row, Columns[col]]; }
			set { this[row, Columns[col]] = value; }
		}

		/// <summary>
		/// Gets or sets the value of the cell at the given position.
		/// </summary>
		/// <param name="row">Row index of the cell.</param>
		/// <param name="colName">Column name of the cell.</param>
		public object this[int row, string colName]
		{
			get { return this[row, Columns[colName]]; }
			set { this[row, Columns[colName]] = value; }
		}

		/// <summary>
		/// Copies the selected data to the Clipboard.
		/// </summary>
		public virtual void Copy()
		{
			// An empty result leaves the clipboard untouched; clipboard failures are ignored.
			var str = GetClipString(ClipboardCopyMode);
			if (!string.IsNullOrEmpty(str))
			{
				try { Clipboard.SetText(str); }
				catch { }
			}
		}

		/// <summary>
		/// Pastes the contents of the Clipboard to the grid.
		/// </summary>
		public virtual void Paste()
		{
			try
			{
				var text = Clipboard.GetText();
				SetClipString(text, Selection, ClipboardPasteMode);
			}
			catch { }
		}

		/// <summary>
		/// Gets a tab-delimited string with the contents of the given range of cells.
		/// </summary>
		/// <param name="copyMode">Defines whether the output should include headers.</param>
		public string GetClipString(ClipboardCopyMode copyMode)
		{
			return BuildClipboardText(Selection, copyMode, true, false);
		}

		/// <summary>
		/// Gets a tab-delimited string with the contents of the given range of cells.
		/// </summary>
		/// <param name="rng">Cell range to copy.</param>
		/// <param name="copyMode">Defines whether the output should include headers.</param>
		public string GetClipString(CellRange rng, ClipboardCopyMode copyMode)
		{
			return BuildClipboardText(rng, copyMode, false, false);
		}

		protected string GetUnboundString(ClipboardCopyMode copyMode)
		{
			return BuildClipboardText(this.Selection, copyMode, false, true);
		}

		/// <summary>
		/// Loads grid content from a tab-delimited string.
		/// </summary>
		/// <param name="text">Tab-delimited string containing grid data.</param>
		/// <param name="rng">Cell range to load.</param>
		/// <param name="copyMode">Defines whether the given text includes headers.</param>
		public void SetClipString(string text, CellRange rng, ClipboardCopyMode copyMode)
		{
			var glb = new ClipboardPasteContext();
			glb.Range = rng;

			// normalize text
			text = text.Replace("\r\n", "\r");
			// A single trailing line break is dropped so it does not add an empty last row; for
			// example "a\tb\r\n" becomes "a\tb".
			if (text.Length > 0 && text[text.Length - 1] == '\r')
			{
				text = text.Substring(0, text.Length - 1);
			}

			// repeat data as needed to fill selection
			if (ClipboardPasteMode == ClipboardCopyMode.ExcludeHeader && !glb.Range.IsSingleCell)
			{
				var rowCount = this.Rows.Where(glb.IsRowInRange).ToList().Count;
				var colCount = this.Columns.Where(glb.IsColumnInRange).ToList().Count;
				text = TileClipboardText(text, rowCount, colCount);
			}

			// parse grid
			int col;
			int row = col = 0;
			if (glb.Range.TopRow >= 0) row = glb.Range.TopRow;
			if (glb.Range.LeftColumn >= 0) col = glb.Range.LeftColumn;
			// The range is reduced to its top-left anchor (a negative edge becomes 0); the loops
			// below then grow Row2 and Column2 to cover exactly what was pasted, and that becomes
			// the new selection.
			glb.Range = new CellRange(row, col);

			var rows = text.Split(new[] { '\r', '\n' });
			int rowMin, colMin;
			rowMin = colMin = 0;
			// With headers in the text, the first line and/or first field of each line holds
			// headers and is skipped.
			switch (copyMode)
			{
				case ClipboardCopyMode.IncludeAllHeaders:
					rowMin = colMin = 1;
					break;
				case ClipboardCopyMode.IncludeColumnHeaders:
					rowMin = 1;
					break;
				case ClipboardCopyMode.IncludeRowHeaders:
					colMin = 1;
					break;
			}
			// Walks clipboard lines and grid rows together. A hidden grid row takes no text: iRow
			// is stepped back so the same line goes to the next visible row, while row still
			// advances. Stops at whichever runs out first.
			for (int iRow = rowMin; iRow < rows.Length && row < this.Rows.Count; iRow++, row++)
			{
				var rw = this.Rows[row];
				glb.Range.Row2 = row;
				if (!rw.Visible)
				{
					iRow--;
					continue;
				}
				// Empty fields are kept so that consecutive tabs still line up with their columns.
				var cols = rows[iRow].Split('\t'); // do not delete empty entries, they may be meaningful
				col = glb.Range.LeftColumn;
				// Same skip rule for columns: a hidden column keeps the current field for the next
				// visible column. Column2 is widened before the visibility test, so hidden columns
				// crossed during the paste stay inside the final selection.
				for (int iCol = colMin; iCol < cols.Length && col < this.Columns.Count; iCol++, col++)
				{
					var c = this.Columns[col];
					glb.Range.Column2 = Math.Max(glb.Range.Column2, col);
					if (!c.Visible)
					{
						iCol--;
						continue;
					}

					// Read-only cells at grid, row or column level are skipped without raising the
					// edit events, and their field is used up, so later fields keep their
					// positions.
					if (IsReadOnly || rw.IsReadOnly || c.IsReadOnly)
						continue;

					// fire BeginningEdit/CellEditEnded events
					var testCell = new CellRange(row, col);
					var e = new CellEditEventArgs(Cells, testCell, null, false);
					// A handler can cancel a single cell through BeginningEdit; that field is then
					// dropped. CellEditEnded is raised with the same args even when the assignment
					// throws, so every BeginningEdit that was not cancelled gets a matching end.
					OnBeginningEdit(e);
					if (e.Cancel)
						continue;
					object val = cols[iCol];
					try
					{
						this[row, col] = val;
						ResetColumnAggregates(c, false);
					}
					catch { }
					OnCellEditEnded(e);
				}
			}
			// Aggregates are reset again across the whole pasted column span once all values are
			// written.
			Selection = glb.Range;
			if(this.Columns.Count > 0)
			{
				for (int j = glb.Range.LeftColumn; j <= glb.Range.RightColumn; j++)
				{
					ResetColumnAggregates(this.Columns[j], false);
				}
			}
		}

		/// <summary>
		/// Repeats a rectangular block of text to fill rowCount by colCount cells. The text comes
		/// back unchanged when it is empty, when its lines have different field counts, or when the
		/// target size is not a whole multiple of the block size. Example: a 1x2 block "a\tb"
		/// pasted into 2x4 gives "a\tb\ta\tb\na\tb\ta\tb".
		/// </summary>
		private static string TileClipboardText(string src, int rowCount, int colCount)
		{
			if (string.IsNullOrEmpty(src))
			{
				return src;
			}
			var rows = src.Split(new[] { '\r', '\n' });
			int rowFrom = rows.Length;
			int colFrom = 0;
			var items = new List<string[]>();
			for (int r = 0; r < rowFrom; r++)
			{
				var cols = rows[r].Split('\t');
				items.Add(cols);
				if (r > 0 && cols.Length != colFrom)
				{
					return src;
				}
				colFrom = cols.Length;
			}
			// A target dimension of 1 is taken as "use the block's own size", so a single selected
			// row or column still accepts a full block instead of being cut down to one.
			if (rowCount > 1 || colCount > 1)
			{
				// duplicate content instead
				if (rowCount == 1)
					rowCount = rowFrom;
				if (colCount == 1)
					colCount = colFrom;

				// Tiling only when both dimensions divide evenly; for a 2x2 block into 3x2 cells,
				// 3 % 2 != 0 so the text is left as is.
				if (colCount % colFrom == 0 && rowCount % rowFrom == 0)
				{
					var s = new StringBuilder();
					for (int r = 0; r < rowCount; r++)
					{
						for (int c = 0; c < colCount; c++)
						{
							if (r > 0 && c == 0)
							{
								// Lines are joined with '\n'; SetClipString splits on both '\r'
								// and '\n', so either works.
								s.Append('\n');
							}
							if (c > 0)
							{
								s.Append('\t');
							}
							s.Append(items[r % rowFrom][c % colFrom]);
						}
					}
					src = s.ToString();
				}
			}
			return src;
		}

		/// <summary>
		/// Tries to start editing the current cell.
		/// </summary>
		/// <param name="fullEdit">Value indicating whether to use full editing mode.</param>
		/// <returns>A value indicating whether editing was started.</returns>
		public bool StartEditing(bool fullEdit)
		{
			// Editing starts at the selection's anchor cell; an out-of-bounds selection returns
			// false without calling the controller.
			var cell = this.Selection;
			if (!IsRangeInBounds(cell))
			{
				return false;
			}
			return editController.BeginEdit(fullEdit, cell.Row, cell.Column);
		}

		/// <summary>
		/// Tries to start editing a given cell.
		/// </summary>
		/// <param name="fullEdit">Value indicating whether to use full editing mode.</param>
		/// <returns>A value indicating whether editing was started.</returns>
		public bool StartEditing(bool fullEdit, int row, int col)
		{
			return editController.BeginEdit(fullEdit, row, col);
		}

		/// <summary>
		/// Ends editing and updates the underlying data source.
		/// </summary>
		/// <returns>
		/// Returns true if editing ended and the underlying data source was updated.
		/// </returns>
		public bool FinishEditing()
		{
			return FinishEditing(false);
		}

		/// <summary>
		/// Exits editing mode and optionally updates the underlying data store.
		/// </summary>
		/// <param name="cancel">Value indicating whether changes should be canceled.</param>
		/// <returns>
		/// Returns true if editing ended and the underlying data source was
		/// updated (or <strong>cancel</strong> is true).
		/// </returns>
		public bool FinishEditing(bool cancel)
		{
			// keep the focus in the grid if the editor had it
			bool containsFocus = C1.Util.Util.ContainsFocus(this);
			bool rValue = editController.FinishEditing(cancel);
			if (containsFocus && !C1.Util.Util.ContainsFocus(this))
				C1.Util.Util.SetFocus(this);
			return rValue;
		}

		/// <summary>
		/// Returns the control that is currently hosting the editor, or null if no editing is in place.
		/// </summary>
		public FrameworkElement ActiveEditor
		{
			get { return editController.ActiveEditor; }
		}

		/// <summary>
		/// Returns the range of cells where the editing control is currently active, or null if no editing is in place.
		/// </summary>
		public CellRange EditorRange
		{
			get
			{
				return editController.EditRange;
			}
		}
		
		internal bool EditingEnabled
		{ 
			get
			{
				return isDragging;
			}
			set
			{
				isDragging = value;
			}
		}
		
		internal bool IsEditorVisible
		{
			get
			{
				return mouseHandler.IsDragging;
			}
		}

		internal bool IsFocusPending
		{ 
			get
			{
				return isResizing;
			}
			set
			{
				isResizing = value;
			}
		}

		internal bool IsSelectionLocked
		{ 
			get
			{
				return isSelecting;
			}
			set
			{
				isSelecting = value;
			}
		}
		#region ** Support for Binding

		/// <summary>
		/// Creates a <see cref="BoundRow"/> for the given data item.
		/// </summary>
		/// <remarks>
		///	Inheritors can override this method to customize the BoundRow 
		/// added to the grid.
		/// </remarks>
		/// <param name="dataItem">Data item bound to the row.</param>
		/// <returns>A new row that has been data-bound to the data item.</returns>
		protected virtual Row CreateBoundRow(object dataItem)
		{
			return new BoundRow(dataItem);
		}


		/// <summary>
		/// Creates a <see cref="RowWithDetails"/> for the given data item.
		/// </summary>
		/// <remarks>
		///	Inheritors can override this method to customize the RowWithDetails 
		/// added to the grid.
		/// </remarks>
		/// <param name="dataItem">Data item bound to the row.</param>
		/// <returns>A new row that has been data-bound to the data item.</returns>
		protected virtual RowWithDetails CreateBoundRowWithDetails(object dataItem)
		{
			return new RowWithDetails(dataItem);
		}

		/// <summary>
		/// Refreshes the <see cref="BoundRow"/> and <see cref="GroupRow"/> objects corresponding to the data in the grid.
		/// </summary>
		/// <remarks>
		/// This method is called when the <see cref="C1FlexGrid.ItemsSource"/> property changes.
		/// Overriding it to refresh the rows objects in grids that override 
		/// the <see cref="C1FlexGrid.CreateBoundRow(object)"/> and/or 
		/// <see cref="C1FlexGrid.CreateBoundRowWithDetails(object)"/> methods to customize kind or type of rows created.
		/// </remarks>
		protected virtual void CreateBoundRows()
		{
			if (collectionView != null)
			{
				// unhook notifications from hierarchical child collections
				foreach (INotifyCollectionChanged coll in collectionChangeSources)
				{
					coll.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnBoundItemsChanged);
				}
				collectionChangeSources.Clear();

				// update child items property on an as-needed basis
				aggregateProperty = !string.IsNullOrEmpty(ChildItemsPath) && ItemType != null ? ItemType.GetProperty(ChildItemsPath) : null;
				if (aggregateProperty != null)
				{
					// hierarchical data
					foreach (object item in collectionView)
					{
						IEnumerable children = aggregateProperty.GetValue(item, null) as IEnumerable;
						AddGroupRows(item, children, 0);
					}
				}
				else if (CachedRowDetailsTemplate != null)
				{
					CachedRowDetailsVisibilityMode = RowDetailsVisibilityMode;
					bool isRowCollapsed = CachedRowDetailsVisibilityMode != DataGridRowDetailsVisibilityMode.Visible;

					// non-hierarchical data
					foreach (object item in collectionView)
					{
						// Skips the view's new-item placeholder, recognised by its ToString text;
						// null items and items of the data item type are always kept.
						if (item == null || item.GetType() == dataItemType || item.ToString() != "{NewItemPlaceholder}")
						{
							RowWithDetails r = CreateBoundRowWithDetails(item);
							this.Rows.Add(r);
							this.Rows.Add(r.DetailRow);
							r.IsCollapsed = isRowCollapsed;
						}
					}
				}
				else
				{
					// non-hierarchical data
					foreach (object item in collectionView)
					{
						if (item == null || item.GetType() == dataItemType || item.ToString() != "{NewItemPlaceholder}")
						{
							var row = CreateBoundRow(item);
							Rows.Add(row);
						}
					}
				}
			}
		}
		internal PropertyInfo GetChildItemsProperty()
		{
			return aggregateProperty;
		}

		/// <summary>
		/// Adds a group row for the item at the given depth, then its children one level deeper,
		/// recursively. The group row goes before the children for AboveData and after them for
		/// BelowData; with any other position it is not added, but children still are. Observable
		/// child collections are subscribed so edits in them update the grid.
		/// </summary>
		void AddGroupRows(object item, IEnumerable children, int level)
		{
			GroupRow groupRow = new GroupRow();
			groupRow.Level = level;
			groupRow.IsReadOnly = false;
			groupRow.DataItem = item;
			if (this.GroupRowPosition == GroupRowPosition.AboveData)
			{
				Rows.Add(groupRow);
			}
			if (children != null)
			{
				INotifyCollectionChanged inc = children as INotifyCollectionChanged;
				if (inc != null)
				{
					collectionChangeSources.Add(inc);
					inc.CollectionChanged += new NotifyCollectionChangedEventHandler(OnBoundItemsChanged);
				}

				// add all nested rows
				foreach (object childItem in children)
				{
					// get data (itemType might be an interface, so use reflected type if not)
					PropertyInfo pi = childItem.GetType().IsAssignableFrom(dataItemType) ? aggregateProperty : childItem.GetType().GetProperty(ChildItemsPath);
					IEnumerable childChildren = pi != null ? pi.GetValue(childItem, null) as IEnumerable : null;
					// recurse!
					AddGroupRows(childItem, childChildren, level + 1);
				}
			}

			if (this.GroupRowPosition == GroupRowPosition.BelowData)
			{
				Rows.Add(groupRow);
			}
		}

		/// <summary>
		/// Hierarchical data applies the single change; flat data rebuilds all rows and then syncs
		/// the selection.
		/// </summary>
		void OnBoundItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (GetChildItemsProperty() != null)
			{
				ApplyCollectionChange(e);
				return;
			}
			RebuildRows(false);
			SyncSelection(true);
		}
		/// <summary>
		/// Refreshes the <see cref="GroupRow"/> objects corresponding to the data in the grid.
		/// </summary>
		/// <remarks>
		/// Overriding it to refresh the rows objects in grids that override 
		/// the <see cref="C1FlexGrid.CreateGroupRows()"/> methods to customize kind or type of rows created.
		/// </remarks>
		protected virtual void CreateGroupRows()
		{
			CreateGroupRows(false);
		}

		/// <summary>
		/// Rebuilds group rows from the view's groups. Runs only while layout is suspended,
		/// grouping is shown and the data is not hierarchical; the suspended flag is always cleared
		/// at the end. Old group rows are removed but kept by group so collapsed state carries over
		/// to the new rows.
		/// </summary>
		protected virtual void CreateGroupRows(bool forceStateRefresh)
		{
			if (collectionView != null && isLayoutSuspended && collectionView.Groups != null
				&& this.GroupRowPosition != GroupRowPosition.None && GetChildItemsProperty() == null)
			{
				INotifyCollectionChanged inc = collectionView.Groups;
				if (inc != null)
				{
					// Unsubscribing before subscribing keeps exactly one handler even when this
					// runs repeatedly.
					inc.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnGroupItemsChanged); // avoid multiple subscriptions
					inc.CollectionChanged += new NotifyCollectionChangedEventHandler(OnGroupItemsChanged);
				}

				using (this.Rows.DeferNotifications())
				{
					// remove old rows (preserve group objects without row bindings for collapsed state updating later)
					var oldGroups = new Dictionary<object, GroupRow>();
					for (int i = 0; i < Rows.Count; i++)
					{
						var grouprow = Rows[i] as GroupRow;
						if (grouprow != null && grouprow.Group != null)
						{
							oldGroups[grouprow.Group] = grouprow;
							// Index stepped back after removal so the next row is not skipped.
							Rows.RemoveAt(i);
							i--;
						}
					}

					// find start of data
					int firstDataRow = 0;
					// Group rows are inserted from the first bound row, not counting the new-row
					// template.
					for (int i = 0; i < Rows.Count; i++)
					{
						if (Rows[i] is BoundRow && !(Rows[i] is NewRowTemplate))
						{
							firstDataRow = i;
							break;
						}
					}

					// add group rows and data rows with indent for group levels,
					// persist expanded/collapsed state if possible
					foreach (object groupItem in collectionView.Groups)
					{
						var group = groupItem as CollectionViewGroup;
						if (group != null)
							firstDataRow = InsertGroupRows(group, 0, firstDataRow, oldGroups);
					}

					// compare old expanded/collapsed state to new group rows
					isRowsChanging = true;
					for (int i = 0; i < Rows.Count; i++)
					{
						GroupRow grouprow = Rows[i] as GroupRow;
						GroupRow oldRow;
						if (grouprow != null && grouprow.Group != null && oldGroups.TryGetValue(grouprow.Group, out oldRow))
						{
							if (forceStateRefresh || oldRow.IsCollapsed != grouprow.IsCollapsed)
							{
								// need to update collapsed state and child rows
								grouprow.ApplyCollapsed(oldRow.IsCollapsed);
							}
						}
					}
					isRowsChanging = false;
				}
			}
			isLayoutSuspended = false;
		}

		/// <summary>
		/// Occurs when the value of the <see cref="C1FlexGrid.ItemsSource"/> property is about to be changed.
		/// </summary>
		public event EventHandler ItemsSourceChanging;

		/// <summary>
		/// Raises the <see cref="ItemsSourceChanging"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnItemsSourceChanging(EventArgs e)
		{
			if (ItemsSourceChanging != null)
				ItemsSourceChanging(this, e);
		}

		/// <summary>
		/// Occurs after the <see cref="C1FlexGrid.ItemsSource"/> property is changed.
		/// </summary>
		public event EventHandler ItemsSourceChanged;

		/// <summary>
		/// Raises the <see cref="ItemsSourceChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnItemsSourceChanged(EventArgs e)
		{
			if (ItemsSourceChanged != null)
				ItemsSourceChanged(this, e);
		}

		/// <summary>
		/// Occurs after the value of the <strong>SelectedItem</strong> property has been
		/// changed.
		/// </summary>
		public event EventHandler SelectedItemChanged;

		/// <summary>
		/// Raises the <see cref="SelectedItemChanged"/> event.
		/// </summary>
		/// <param name="e">A <strong>EventArgs</strong> that contains the event data.</param>
		protected virtual void OnSelectedItemChanged(EventArgs e)
		{
			if (SelectedItemChanged != null)
				SelectedItemChanged(this, e);
		}
		#endregion

		#region ** UI interaction
		/// <summary>
		/// Occurs when the grid is clicked.
		/// </summary>
		public event MouseButtonEventHandler Click;

		/// <summary>
		/// Raises the <see cref="Click"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseButtonEventArgs" /> that contains the event data.</param>
		protected internal virtual void OnClick(MouseButtonEventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		/// <summary>
		/// Occurs when the grid is double-clicked.
		/// </summary>
		public event MouseButtonEventHandler DoubleClick;

		/// <summary>
		/// Raises the <see cref="DoubleClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseButtonEventArgs" /> that contains the event data.</param>
		protected internal virtual void OnDoubleClick(MouseButtonEventArgs e)
		{
			if (DoubleClick != null)
				DoubleClick(this, e);
		}

		/// <summary>
		/// Raises the KeyDown event.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			renderHelper.HandleKeyDown(e);
		}

		internal void RaiseKeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
		}
		#endregion
	}
}
