namespace C1.WPF.FlexGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Xps;
    using System.Windows.Xps.Packaging;
    using Microsoft.Win32;

    public partial class C1FlexGrid : Control, IPrintFactory
    {
        private void WriteHtmlTable(StreamWriter sw, SaveOptions options)
        {
            sw.WriteLine("<html>\r\n<head>\r\n<style type='text/css'>");
            sw.WriteLine(BuildStyleSheet(options));
            sw.WriteLine("</style>\r\n<body>\r\n<table>");

            var saveColumnHeaders = (options & SaveOptions.SaveColumnHeaders) != 0;
            var saveRowHeaders = (options & SaveOptions.SaveRowHeaders) != 0;

            var range = GetSaveRange(options);

            // save column headers
            if (saveColumnHeaders)
            {
                sw.WriteLine("<thead>");
                for (var hr = 0; hr < this.ColumnHeaders.Rows.Count; hr++)
                {
                    var cells = new System.Text.StringBuilder();
                    if (saveRowHeaders) AppendCellHtml(cells, this.TopLeftCells, hr, options, "th");
                    AppendCellHtml(cells, this.ColumnHeaders, hr, options, "th", range.Column, range.Column2);
                    // A row whose cells were all skipped (hidden row or no visible columns) writes
                    // no empty <tr>.
                    if (cells.Length > 0)
                    {
                        sw.WriteLine("<tr>");
                        sw.Write(cells.ToString());
                        sw.WriteLine("</tr>");
                    }
                }
                sw.WriteLine("</thead>");
            }

            // save cells and row headers
            sw.WriteLine("<tbody>");
            for (var r = range.Row; r <= range.Row2; r++)
            {
                // Detail rows hold nested content rather than cell values, so they never produce a
                // table row.
                if (this.Rows[r] is DetailRow)
                    continue;

                var cells = new System.Text.StringBuilder();
                if (saveRowHeaders) AppendCellHtml(cells, this.RowHeaders, r, options, "td");
                AppendCellHtml(cells, this.Cells, r, options, "td", range.Column, range.Column2);
                if (cells.Length > 0)
                {
                    sw.WriteLine("<tr>");
                    sw.Write(cells.ToString());
                    sw.WriteLine("</tr>");
                }
            }

            // save Summary Row
            for (var sr = 0; sr < this.ColumnFooters.Rows.Count; sr++)
            {
                var cells = new System.Text.StringBuilder();
                if (saveRowHeaders) AppendCellHtml(cells, this.BottomLeftCells, sr, options, "td");
                AppendCellHtml(cells, this.ColumnFooters, sr, options, "td", range.Column, range.Column2);
                if (cells.Length > 0)
                {
                    sw.WriteLine("<tr>");
                    sw.Write(cells.ToString());
                    sw.WriteLine("</tr>");
                }
            }
            sw.WriteLine("</tbody>");

            sw.WriteLine("</table>\r\n</body>\r\n</html>");

            sw.Flush();
            return;
        }

        private void AppendCellHtml(System.Text.StringBuilder sb, GridPanel cells, int row, SaveOptions options, string elemName, int colStart = 0, int colEnd = -1)
        {
            // A row counts as hidden when its ActualHeight is 0. With VisibleRows set, such a row
            // contributes nothing, so the caller sees an empty builder and writes no <tr>.
            bool skipHiddenRow = (options & SaveOptions.VisibleRows) != 0 && cells.Rows[row].ActualHeight == 0;
            if (skipHiddenRow)
                return;

            bool formatted = (options & SaveOptions.Formatted) != 0;
            bool skipHidden = (options & SaveOptions.VisibleColumns) != 0;
            // A negative colEnd means "through the last column of this panel". Header and footer
            // panels rely on this default, while the cell panel passes the save range.
            if (colEnd < 0) colEnd = cells.Columns.Count - 1;
            for (int c = colStart; c <= colEnd; c++)
            {
                if (!skipHidden || cells.Columns[c].ActualWidth != 0)
                {
                    // skipHidden is passed along as well, so hidden columns are filtered both here
                    // and wherever GetCellText uses it.
                    string value = GetCellText(cells, row, c, formatted, skipHidden);
                    value = EscapeHtml(value);
                    // Only column-header and data cells get "c{n}" classes, which match the
                    // per-column rules from BuildStyleSheet. Every other panel gets "h{n}", which
                    // matches the row-header rules.
                    var cls = cells.CellType == CellType.ColumnHeader || cells.CellType == CellType.Cell ?
                        string.Format("c{0}", c) : string.Format("h{0}", c);
                    sb.AppendFormat("<{0} class={1}>{2}</{0}>\r\n", elemName, cls, value);
                }
            }
        }

        private string BuildStyleSheet(SaveOptions options)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // FontSize is in device-independent pixels (1/96 inch) and CSS wants points (1/72
            // inch), so a 16 px font is written as 12pt.
            sb.AppendFormat("\ttable\t{{ font-family:{0}; font-size:{1:0.##}pt; }}\r\n", this.FontFamily, this.FontSize / 96 * 72);
            sb.Append("\tth\t{ background-color:lightgray; }\r\n");

            if ((options & SaveOptions.SaveRowHeaders) != 0)
            {
                for (int c = 0; c < this.RowHeaders.Columns.Count; c++)
                {
                    var col = this.RowHeaders.Columns[c];
                    // Columns with zero ActualWidth get no style rule. Their cells are skipped on
                    // export when VisibleColumns is set.
                    if (col.ActualWidth > 0)
                    {
                        sb.AppendFormat("\t.h{0}\t {{ {1}background-color:lightgray; }}\r\n", c, this.BuildColumnStyle(col));
                    }
                }
            }

            for (int c = 0; c < this.Columns.Count; c++)
            {
                var col = this.Columns[c];
                if (col.ActualWidth > 0)
                {
                    sb.AppendFormat("\t.c{0}\t {{ {1} }}\r\n", c, this.BuildColumnStyle(col));
                }
            }

            return sb.ToString();
        }

        private string BuildColumnStyle(Column col)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The width is truncated to whole pixels, so a 99.7 px column is written as 99px.
            sb.AppendFormat("width:{0}px; ", (int)col.ActualWidth);

            // Only Center and Right emit text-align. Left and Stretch fall back to the browser's
            // default alignment.
            if (col.HorizontalAlignment != null)
                switch (col.HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Center:
                        sb.Append("text-align:center; ");
                        break;

                    case System.Windows.HorizontalAlignment.Right:
                        sb.Append("text-align:right; ");
                        break;
                }
            return sb.ToString();
        }

        /// <summary>
        /// The ampersand is replaced first; otherwise the "&amp;" in the "&amp;lt;" and "&amp;gt;"
        /// entities added below would be escaped a second time.
        /// </summary>
        private static string EscapeHtml(string value)
        {
            // Null and empty text both become an empty cell body.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            value = value.Replace("&", "&amp;");
            value = value.Replace("<", "&lt;");
            value = value.Replace(">", "&gt;");

            return value;
        }

        /// <summary>
        /// Prints the grid content to the default printer.
        /// </summary>
        /// <param name="docName">Print document name.</param>
        /// <remarks>
        /// The entire grid content is printed (including frozen areas, if any).
        /// The printing is performed directly without showing the print dialog.
        /// </remarks>
        public void Print(string docName)
        {
            var printParameters = new PrintParameters();
            printParameters.DocumentName = docName;
            PrintWithParameters(printParameters);
        }

        /// <summary>
        /// Prints the grid content to the default printer.
        /// </summary>
        /// <param name="docName">Print document name.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="margin">Margin around the page.</param>
        /// <param name="maxPages">The maximum number of pages to print.</param>
        /// <remarks>
        /// The <see cref="ScaleMode"/> parameter allows you to scale the content so that it fits a number of pages:
        /// <list type="bullet">
        /// <item><description><see cref="ScaleMode.ActualSize"/> (no zooming).</description></item>
        /// <item><description><see cref="ScaleMode.PageWidth"/> (zooms to fit all columns in pages).</description></item>
        /// <item><description><see cref="ScaleMode.SinglePage"/> (zooms to fit all rows and columns into a single page).</description></item>
        /// <item><description><see cref="ScaleMode.Selection"/> (prints only selected cells).</description></item>
        /// </list>
        /// </remarks>
        public void Print(string docName, ScaleMode scaleMode, Thickness margin, int maxPages)
        {
            var printParameters = new PrintParameters();
            printParameters.DocumentName = docName;
            printParameters.ScaleMode = scaleMode;
            printParameters.Margin = margin;
            printParameters.MaxPages = maxPages;
            PrintWithParameters(printParameters);
        }

        /// <summary>
        /// Prints the grid content to the default printer.
        /// </summary>
        /// <param name="printParameters">Instance of PrintParameters class which contatins print setings.</param>
        /// <remarks>
        /// The entire grid content is printed (including frozen areas, if any).
        /// The printing is performed directly without showing the print dialog.
        /// </remarks>
        public void Print(PrintParameters printParameters)
        {
            PrintWithParameters(printParameters);
        }

        /// <summary>
        /// Shows the print preview for the Grid.
        /// </summary>
        /// <param name="docName">Print document name.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="margin">Margin around the page.</param>
        /// <param name="maxPages">The maximum number of pages to print.</param>
        /// <remarks>
        /// The <see cref="ScaleMode"/> parameter allows you to scale the content so that it fits a number of pages:
        /// <list type="bullet">
        /// <item><description><see cref="ScaleMode.ActualSize"/> (no zooming).</description></item>
        /// <item><description><see cref="ScaleMode.PageWidth"/> (zooms to fit all columns in pages).</description></item>
        /// <item><description><see cref="ScaleMode.SinglePage"/> (zooms to fit all rows and columns into a single page).</description></item>
        /// <item><description><see cref="ScaleMode.Selection"/> (prints only selected cells).</description></item>
        /// </list>
        /// </remarks>
        public void PrintPreview(string docName, ScaleMode scaleMode, Thickness margin, int maxPages)
        {
            PrintPreview(new PrintParameters { DocumentName = docName, ScaleMode = scaleMode, Margin = margin, MaxPages = maxPages });
        }

        /// <summary>
        /// Shows the print preview for the Grid.
        /// </summary>
        /// <param name="p">Instance of PrintParameters class which contatins print setings.</param>
        public void PrintPreview(PrintParameters p)
        {
            if (p.ScaleMode == ScaleMode.Selection)
            {
                // Selection mode with no valid selection shows no preview at all.
                if (!Selection.IsValid) return;
            }

            // print the entire grid or just the selection
            var printRange = p.ScaleMode == ScaleMode.Selection
                ? this.Selection
                : new CellRange(0, 0, this.Rows.Count - 1, this.Columns.Count - 1);

            // GetTempFileName creates a zero-length file. It is deleted straight away so that
            // XpsDocument can create a fresh package at that reserved path.
            string tempFile = Path.GetTempFileName();
            File.Delete(tempFile);

            // printing to preview
            if (!printRange.IsValid)
            {
                using (var xps = new XpsDocument(tempFile, FileAccess.ReadWrite))
                {
                    XpsDocument.CreateXpsDocumentWriter(xps);
                    var previewWindow = new Window();
                    var dv = new System.Windows.Controls.DocumentViewer();
                    dv.Document = xps.GetFixedDocumentSequence();
                    previewWindow.Title = p.DocumentName ?? "Print Preview";
                    previewWindow.Content = dv;
                    this.ShowPrintPreviewWindow(previewWindow);
                }

                return;
            }

            // create print dialog and determine available page size
            var dlg = new PrintDialog();
            if (p.PrintQueue != null) dlg.PrintQueue = p.PrintQueue;
            if (p.PrintTicket != null) dlg.PrintTicket = p.PrintTicket;
            Size pageSize = new Size(dlg.PrintableAreaWidth, dlg.PrintableAreaHeight);
            // Margins are subtracted from the printable area. Pages and breaks are laid out in the
            // remaining size, while the paginator receives the full page size.
            var pageSizeWithMargin = new Size(pageSize.Width - (p.Margin.Left + p.Margin.Right), pageSize.Height - (p.Margin.Top + p.Margin.Bottom));

            // get pages
            var pages = this.GetPageImages(p.ScaleMode, pageSizeWithMargin, p.MaxPages);
            var rowBreaks = new List<int>();
            var colBreaks = new List<int>();
            this.GetPageBreaks(printRange, p.ScaleMode, pageSizeWithMargin, rowBreaks, colBreaks);

            // printing to preview
            double zoom = this.GetZoom(printRange, p.ScaleMode, pageSizeWithMargin);
            // The custom PrintFactory is used when one is set and it returns a paginator. If the
            // factory is null or returns null, the grid's own virtual CreatePrintPaginator is
            // used.
            var paginator = p.PrintFactory?.CreatePrintPaginator(pageSize, pages, p, colBreaks, rowBreaks, zoom)
                ?? CreatePrintPaginator(pageSize, pages, p, colBreaks, rowBreaks, zoom);

            {
                var xps = new XpsDocument(tempFile, FileAccess.ReadWrite);
                XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xps);
                // A supplied PrintTicket is written into the XPS, so the preview reflects its page
                // settings.
                if (p.PrintTicket != null)
                {
                    xw.Write(paginator, p.PrintTicket);
                }
                else
                {
                    xw.Write(paginator);
                }

                var prv = new FlexPrintViewer();
                prv.Document = xps.GetFixedDocumentSequence();
                prv.printParameters = p;

                var w = new Window();
                w.Content = prv;
                w.Title = p.DocumentName ?? "Print Preview";

                w.Closed += (s, e) => xps.Close();
                this.ShowPrintPreviewWindow(w);
            }
        }

        /// <summary>
        /// The method is called to display the print preview window.
        /// If overridden, it allows you to use a custom version of the window to further customize the experience.
        /// </summary>
        /// <param name="window">Print preview window with all settings for previewing.</param>
        protected virtual void ShowPrintPreviewWindow(Window window)
        {
            window.Show();
        }

        private void PrintWithParameters(PrintParameters pp)
        {
            // These parameters are kept in fields and read back below. MaxPages is held in
            // pendingScrollRow.
            this.printDocumentName = pp.DocumentName;
            this.printScaleMode = pp.ScaleMode;
            this.cellPadding = pp.Margin;
            this.pendingScrollRow = pp.MaxPages;

            if (pp.ShowPrintPreview)
            {
                PrintPreview(pp);
                return;
            }

            var dlg = new PrintDialog();
            if (pp.PrintQueue != null) dlg.PrintQueue = pp.PrintQueue;
            if (pp.PrintTicket != null) dlg.PrintTicket = pp.PrintTicket;

            if (pp.ShowPrintDialog)
            {
                // Cancelling the dialog ends printing without output.
                if (!dlg.ShowDialog().Value)
                    return;
            }

            Size pageSize = new Size(dlg.PrintableAreaWidth, dlg.PrintableAreaHeight);
            var pageSizeWithMargin = new Size(pageSize.Width - (this.cellPadding.Left + this.cellPadding.Right), pageSize.Height - (this.cellPadding.Top + this.cellPadding.Bottom));

            // get page images
            var pages = this.GetPageImages(this.printScaleMode, pageSizeWithMargin, this.pendingScrollRow);
            // When no page images are produced, nothing is sent to the printer.
            if (pages != null && pages.Count > 0)
            {
                var colBreaks = new List<int>();
                var rowBreaks = new List<int>();
                var printRange = this.printScaleMode == ScaleMode.Selection
                    ? this.Selection
                    : new CellRange(0, 0, this.Rows.Count - 1, this.Columns.Count - 1);
                this.GetPageBreaks(printRange, this.printScaleMode, pageSizeWithMargin, colBreaks, rowBreaks);

                // printing
                double zoom = this.GetZoom(printRange, this.printScaleMode, pageSizeWithMargin);
                var paginator = pp.PrintFactory?.CreatePrintPaginator(pageSize, pages, pp, rowBreaks, colBreaks, zoom)
                    ?? CreatePrintPaginator(pageSize, pages, pp, rowBreaks, colBreaks, zoom);

                dlg.PrintDocument(paginator, this.printDocumentName);
            }
        }

        /// <summary>
        /// The method is called to create print paginator. 
        /// If overridden, it provides new custom for the print paginator for previewing.
        /// </summary>
        /// <param name="pageSize">Print page size.</param>
        /// <param name="pages">Image for printing on the pages.</param>
        /// <param name="printParameters">Print settings.</param>
        /// <param name="colBreaks">The breaks by column that is required for printing.</param>
        /// <param name="rowBreaks">The breaks by row that is required for printing.</param>
        /// <param name="zoom">Zoom value.</param>
        public virtual DocumentPaginator CreatePrintPaginator(Size pageSize, List<FrameworkElement> pages, PrintParameters printParameters, List<int> colBreaks, List<int> rowBreaks, double zoom)
        {
            return new FlexPaginator(this, pageSize, pages, printParameters);
        }

        /// <summary>
        /// Gets pages with rendered target content of <see cref="C1FlexGrid"/> ready to print.
        /// </summary>
        /// <param name="rng">Range to print.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="pageSize">Page size of the rendered pages.</param>
        /// <param name="maxPages">The maximum number of pages to print.</param>
        public List<FrameworkElement> GetPageImages(CellRange rng, ScaleMode scaleMode, Size pageSize, int maxPages)
        {
            // hasStar is only evaluated for PageWidth with a valid range. In every other mode,
            // images are rendered at their natural size.
            var hasStar = false;
            int frozenRows = this.Rows.Frozen, frozenColumns = this.Columns.Frozen;

            var pages = new List<FrameworkElement>();
            if (scaleMode == ScaleMode.Selection)
            {
                rng = this.Selection;
            }
            else if (scaleMode == ScaleMode.PageWidth && rng.IsValid)
            {
                for (int i = rng.LeftColumn; i <= rng.RightColumn; i++)
                {
                    var col = this.Columns[i];
                    if (col.IsVisible)
                    {
                        if (col.Width.IsStar)
                        {
                            hasStar = true;
                            break;
                        }
                    }
                }
            }

            if (rng.IsValid)
            {
                rng = rng.Normalize();

                var rowBreaks = new List<int>();
                var colBreaks = new List<int>();
                this.GetPageBreaks(rng, scaleMode, pageSize, rowBreaks, colBreaks);
                // -1 means "not computed yet". The zoom is taken from the first page image only,
                // and all later pages reuse it so every page shares one scale.
                double zoom = -1;
                for (int i = 0; i < rowBreaks.Count; i++)
                {
                    // maxPages caps the total across all row and column bands. Once it is reached,
                    // the remaining pages are skipped.
                    for (int j = 0; j < colBreaks.Count && pages.Count < maxPages; j++)
                    {
                        // Each break is the last index on its page, so the next page starts one
                        // past the previous break. The first page starts at the range origin.
                        var rng2 = new CellRange(
                            i == 0 ? rng.Row : rowBreaks[i - 1] + 1,
                            j == 0 ? rng.Column : colBreaks[j - 1] + 1,
                            rowBreaks[i],
                            colBreaks[j]);
                        // Star-sized columns need a target width to resolve, so the page size is
                        // passed only when a visible star column exists in PageWidth mode.
                        FrameworkElement img = hasStar
                            ? this.GetGridImage(rng2, pageSize, scaleMode)
                            : this.GetGridImage(rng2, scaleMode);

                        if (zoom == -1)
                        {
                            zoom = 1;
                            if (scaleMode == ScaleMode.SinglePage)
                            {
                                // For SinglePage, the larger overflow ratio wins. For example, a
                                // 1600x800 image on an 800x1000 page gives max(2, 0.8) = 2, so the
                                // page is drawn at half size.
                                var cx = Math.Max(img.Width / pageSize.Width, img.Height / pageSize.Height);
                                // The zoom is only ever raised above 1. Content that already fits
                                // is never enlarged.
                                if (cx > 1) zoom = cx;
                            }
                            else if (scaleMode == ScaleMode.PageWidth)
                            {
                                var cx = img.Width / pageSize.Width;
                                if (cx > 1) zoom = cx;
                            }
                        }
                        img.HorizontalAlignment = HorizontalAlignment.Left;
                        img.VerticalAlignment = VerticalAlignment.Top;
                        var pc = new Canvas { Width = pageSize.Width, Height = pageSize.Height };

                        // The inverse zoom shrinks the image onto the page. With a zoom of 2, the
                        // scale is 0.5.
                        img.RenderTransform = new ScaleTransform { ScaleX = 1 / zoom, ScaleY = 1 / zoom };
                        pc.Children.Add(img);

                        pages.Add(pc);
                    }
                }
            }

            // The frozen counts read at entry are written back before returning.
            this.Rows.Frozen = frozenRows;
            this.Columns.Frozen = frozenColumns;

            return pages;
        }

        /// <summary>
        /// Gets pages with rendered target content of <see cref="C1FlexGrid"/> ready to print.
        /// </summary>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="pageSize">Page size of the rendered pages.</param>
        /// <param name="maxPages">The maximum number of pages to print.</param>
        /// <returns>List of <see cref="FrameworkElement"/>.</returns>
        public List<FrameworkElement> GetPageImages(ScaleMode scaleMode, Size pageSize, int maxPages)
        {
            var rng = new CellRange(0, 0, this.Rows.Count - 1, this.Columns.Count - 1);
            return this.GetPageImages(rng, scaleMode, pageSize, maxPages);
        }

        /// <summary>
        /// Gets a rendered target content of the specified rectangular grid area from the <see cref="C1FlexGrid"/>.
        /// </summary>
        /// <param name="rng">Cell range of the area to be included in the print.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <returns>The <see cref="FrameworkElement"/>.</returns>
        /// <remarks>
        /// When using this method, you can specify which part of the grid to include in the print output via the <paramref name="rng"/> parameter.
        /// </remarks>
        public FrameworkElement GetGridImage(CellRange rng, ScaleMode scaleMode = ScaleMode.ActualSize)
        {
            return this.GetGridImage(rng, Size.Empty, scaleMode);
        }

        /// <summary>
        /// Gets a rendered target content of the specified rectangular grid area from the <see cref="C1FlexGrid"/>.
        /// </summary>
        /// <param name="rng">Cell range of the area to be included in the print.</param>
        /// <param name="size">Page size.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <returns>The <see cref="FrameworkElement"/>.</returns>
        /// <remarks>
        /// When using this method, you can specify which part of the grid to include in the print output via the <paramref name="rng"/> parameter.
        /// </remarks>
        public FrameworkElement GetGridImage(CellRange rng, Size size, ScaleMode scaleMode = ScaleMode.ActualSize)
        {
            // The image is a fresh grid of the same runtime type. It is never added to the visual
            // tree, so it can be laid out at any size without disturbing this control.
            var gc = (C1FlexGrid)Activator.CreateInstance(this.GetType());
            gc.ApplyTemplate();
            foreach (var p in gc.GetType().GetProperties())
            {
                // All writable, non-indexed properties are copied except Name, Resources,
                // ItemsSource and Selection. Those four are handled separately or left at their
                // defaults.
                if (p.CanWrite
                    && p.GetIndexParameters().Length == 0
                    && p.Name != nameof(this.Name)
                    && p.Name != nameof(this.Resources)
                    && p.Name != nameof(this.ItemsSource)
                    && p.Name != nameof(this.Selection)
                    )
                {
                    try
                    {
                        p.SetValue(gc, p.GetValue(this, null), null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // This grid's resources are merged rather than assigned, so styles and templates it
            // defines still resolve in the copy.
            if (this.Resources != null && this.Resources.Count > 0)
                gc.Resources.MergedDictionaries.Add(this.Resources);

            gc.collectionView = collectionView;
            // The copy is given a distinct name built from its hash code in hex, so it never
            // carries the same Name as this grid.
            gc.Name = $"{this.Name}_{gc.GetHashCode():x}";

            // Each panel pair shares one collection, as in a live grid: top-left with column
            // headers, row headers with cells, and bottom-left with footers.
            RowCollection printRows = this.CopyRowCollection(ColumnHeaders);
            gc.TopLeftCells.Rows = printRows;
            gc.ColumnHeaders.Rows = printRows;

            RowCollection cellRows = this.CopyRowCollection(Cells);
            gc.RowHeaders.Rows = cellRows;
            gc.Cells.Rows = cellRows;

            RowCollection footerRows = this.CopyRowCollection(ColumnFooters);
            gc.BottomLeftCells.Rows = footerRows;
            gc.ColumnFooters.Rows = footerRows;

            ColumnCollection printCols = this.CopyColumnCollection(RowHeaders);
            gc.TopLeftCells.Columns = printCols;
            gc.RowHeaders.Columns = printCols;
            gc.BottomLeftCells.Columns = printCols;

            ColumnCollection cellCols = this.CopyColumnCollection(Cells);
            gc.ColumnHeaders.Columns = cellCols;
            gc.Cells.Columns = cellCols;
            gc.ColumnFooters.Columns = cellCols;

            gc.Columns.MinSize = MinColumnWidth;
            gc.Columns.MaxSize = MaxColumnWidth;
            gc.Rows.MinSize = MinRowHeight;
            gc.Rows.MaxSize = MaxRowHeight;

            gc.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            gc.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;

            gc.FrozenColumns = this.FrozenColumns;
            gc.FrozenRows = this.FrozenRows;
            gc.CursorBackground = null;
            gc.SelectionBackground = null;
            gc.ColumnHeaderSelectedBackground = null;
            gc.RowHeaderSelectedBackground = null;

            gc.ShowMarquee = false;
            gc.AreRowGroupHeadersFrozen = false;

            // Selection printing shows no frozen area, matching GetPageBreaks, which counts no
            // frozen header size in that mode.
            if (scaleMode == ScaleMode.Selection)
            {
                gc.FrozenColumns = 0;
                gc.FrozenRows = 0;
            }

            // get output size based on range being printed
            double cx = gc.Columns.GetFrozenSize();
            if ((gc.HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Row) != 0)
                cx += gc.RowHeaders.Columns.GetTotalSize();
            for (int c = Math.Max(gc.Columns.Frozen, rng.LeftColumn); c <= rng.RightColumn; c++)
            {
                // Widths come from this grid's columns, since those are the same Column objects
                // the copy holds.
                cx += Columns[c].ActualWidth;
            }

            double cy = gc.Rows.GetFrozenSize();
            if ((gc.HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Column) != 0)
                cy += gc.ColumnHeaders.Rows.GetTotalSize();
            // Footer rows are always counted in the height, whether or not headers are shown.
            cy += gc.ColumnFooters.Rows.GetTotalSize();
            for (int r = Math.Max(gc.Rows.Frozen, rng.TopRow); r <= rng.BottomRow; r++)
            {
                cy += Rows[r].ActualHeight;
            }

            // set gc size
            gc.Width = cx;
            gc.Height = cy;
            // A page size can only widen the image to the page width. It never narrows content
            // that is wider than the page.
            if (!size.IsEmpty)
            {
                if (cx < size.Width)
                    gc.Width = size.Width;
            }

            // don't allow first row to get stuck in headers
            if (!rng.ContainsRow(0))
            {
                gc.Cells.ScrollOffset = new System.Windows.Point(0, 0);
            }

            // adjust print position to show range (TFS 40812)
            var rcPrint = gc.Cells.GetCellRect(rng);

            if (!size.IsEmpty)
            {
                // Star columns are re-resolved against the widened width, so they fill the page
                // instead of keeping their on-screen sizes.
                if (cx < size.Width)
                    gc.Columns.UpdateStarSizes(gc.Width);
            }

            // set up a nice viewport: this allows the grid to set up visual properties (e.g. alternating colors)
            gc.ScrollPosition = new System.Windows.Point(-rcPrint.X, -rcPrint.Y);
            gc.UpdateLayout();

            // the grid is not in the visual tree, so we have to set the arrange bounds...
            gc.Arrange(new Rect(0, 0, (double)gc.Width, (double)gc.Height));

            return gc;
        }

        private RowCollection CopyRowCollection(GridPanel gp)
        {
            var rows = new RowCollection(gp, (int)gp.Rows.DefaultSize);
            using (rows.DeferNotifications())
            {
                foreach (var row in gp.Rows)
                {
                    // The same row objects are added to the new collection. Owner is then set back
                    // to the source collection so the rows keep reporting this grid's panel as
                    // their owner.
                    rows.Add(row);
                    row.Owner = gp.Rows;
                }
            }
            // Only MinSize is copied. Row heights come from the shared row objects and the default
            // size passed to the constructor.
            rows.MinSize = gp.Rows.MinSize;
            return rows;
        }

        private ColumnCollection CopyColumnCollection(GridPanel gp)
        {
            var cols = new ColumnCollection(gp, (int)gp.Columns.DefaultSize);
            // FixedWidth is carried over before any columns are added.
            cols.FixedWidth = gp.Columns.FixedWidth;
            using (cols.DeferNotifications())
            {
                foreach (var col in gp.Columns)
                {
                    cols.Add(col);
                    col.Owner = gp.Columns;
                }
            }
            return cols;
        }

        /// <summary>
        /// Get zoom for specified range.
        /// </summary>
        /// <param name="rng">Cell range.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="pageSize">Page size of the rendered pages.</param>
        /// <returns><see cref="double"/> value.</returns>
        protected double GetZoom(CellRange rng, ScaleMode scaleMode, Size pageSize)
        {
            // Unlike GetGridImage, this measures every column in the range plus the row headers
            // and ignores frozen sizes.
            var pageWidth = (HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Row) != 0 ? this.RowHeaders.Columns.GetTotalSize() : 0;
            for (int i = rng.LeftColumn; i <= rng.RightColumn; i++)
            {
                pageWidth += this.Columns[i].ActualWidth;
            }

            var pageHeight = (HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Column) != 0 ? this.ColumnHeaders.Rows.GetTotalSize() : 0;
            for (int i = rng.TopRow; i <= rng.BottomRow; i++)
            {
                pageHeight += this.Rows[i].ActualHeight;
            }
            pageHeight += this.ColumnFooters.Rows.GetTotalSize();

            double zoom = 1;
            if (scaleMode == ScaleMode.SinglePage)
            {
                var cx = Math.Max(pageWidth / pageSize.Width, pageHeight / pageSize.Height);
                // The zoom is never below 1. For example, content 1200 px wide on an 800 px page
                // in PageWidth mode gives 1.5, which shrinks it by a third.
                if (cx > 1) zoom = cx;
            }
            else if (scaleMode == ScaleMode.PageWidth)
            {
                var cx = pageWidth / pageSize.Width;
                if (cx > 1) zoom = cx;
            }

            return zoom;
        }

        /// <summary>
        /// Get page breaks for specified range and <see cref="ScaleMode"/>.
        /// </summary>
        /// <param name="printRange">Cell range.</param>
        /// <param name="scaleMode">Value determining how the grid content is scaled to fit the page size.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="rowBreaks">The breaks by row that is required for printing.</param>
        /// <param name="colBreaks">The breaks by column that is required for printing.</param>
        protected void GetPageBreaks(CellRange printRange, ScaleMode scaleMode, Size pageSize, List<int> rowBreaks, List<int> colBreaks)
        {
            // calculate zoom (maybe)
            double zoom = this.GetZoom(printRange, scaleMode, pageSize);

            // update page size
            double pw = pageSize.Width * zoom;
            double ph = pageSize.Height * zoom;
            // SinglePage breaks neither rows nor columns. PageWidth breaks only rows, because its
            // zoom already fits all columns onto one page width.
            bool breakPages = scaleMode == ScaleMode.ActualSize ||
                                scaleMode == ScaleMode.PageWidth ||
                                scaleMode == ScaleMode.Selection;
            bool fitWidth = scaleMode == ScaleMode.ActualSize ||
                                scaleMode == ScaleMode.Selection;

            // get width of row headers
            double xHdr = scaleMode == ScaleMode.Selection
                ? 0
                : this.Columns.GetFrozenSize();
            if ((this.HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Row) != 0)
                xHdr += this.RowHeaders.Columns.GetTotalSize();

            // get height of column headers
            double yHdr = scaleMode == ScaleMode.Selection
                ? 0
                : this.Rows.GetFrozenSize();
            if ((this.HeadersVisibility & C1.WPF.FlexGrid.HeadersVisibility.Column) != 0)
                yHdr += this.ColumnHeaders.Rows.GetTotalSize();

            // get row page breaks
            rowBreaks.Clear();
            double hgt = yHdr;
            for (int i = printRange.TopRow; i <= printRange.BottomRow && breakPages; i++)
            {
                // Frozen rows are already counted in yHdr and are skipped here, except in
                // Selection mode, where they print like any other row.
                if (i >= this.Rows.Frozen || scaleMode == ScaleMode.Selection)
                {
                    hgt += this.Rows[i].ActualHeight;
                    // When a row overflows, the previous row ends the page and the new page starts
                    // with headers plus this row. For example, with yHdr 20, rows of 30 and ph
                    // 100, rows 0 and 1 fit (80), row 2 overflows (110), giving a break at 1.
                    if (hgt > ph)
                    {
                        // A single row taller than the page still overflows. If it is the first
                        // row, the break becomes TopRow - 1.
                        rowBreaks.Add(i - 1);
                        hgt = yHdr + this.Rows[i].ActualHeight;
                    }
                }
            }
            // The range's last row closes the final page unless the last break already equals the
            // grid's last row. Modes that do not break therefore get exactly one band.
            if (rowBreaks.Count == 0 || rowBreaks[rowBreaks.Count - 1] != this.Rows.Count - 1)
                rowBreaks.Add(printRange.Row2);

            // get column page breaks
            colBreaks.Clear();
            double wid = xHdr;
            for (int i = printRange.LeftColumn; i <= printRange.RightColumn && fitWidth; i++)
            {
                if (i >= this.Columns.Frozen || scaleMode == ScaleMode.Selection)
                {
                    wid += this.Columns[i].ActualWidth;
                    if (wid > pw)
                    {
                        colBreaks.Add(i - 1);
                        wid = xHdr + this.Columns[i].ActualWidth;
                    }
                }
            }
            // Same closing rule as for rows, so PageWidth and SinglePage yield one column band
            // ending at Column2.
            if (colBreaks.Count == 0 || colBreaks[colBreaks.Count - 1] != this.Columns.Count - 1)
                colBreaks.Add(printRange.Column2);
        }

        public System.Windows.Point ScrollPosition
        {
            get
            {
                return this.cellPanel.ScrollOffset;
            }
            set
            {
                // this is how big the grid is
                Size size = this.cellPanel.DesiredSize;
                // Offsets run from 0 down to minus the overflow. For example, 1000 px of rows in a
                // 400 px panel allows Y from -600 to 0.
                double maximumVerticalOffset = this.Rows.GetTotalSize() - size.Height;
                double maximumHorizontalOffset = this.Columns.GetTotalSize() - size.Width;

                // limit range
                value.X = Math.Max(-maximumHorizontalOffset, Math.Min(value.X, 0));
                value.Y = Math.Max(-maximumVerticalOffset, Math.Min(value.Y, 0));

                // update and notify if changed
                if (value != this.ScrollPosition)
                {
                    // An active checkbox editor is committed before scrolling, but only when
                    // merging is enabled.
                    var tb = this.ActiveEditor as Border;
                    if (tb != null && tb.Child is CheckBox)
                    {
                        if (this.AllowMerging != AllowMerging.None)
                            this.FinishEditing();
                    }

                    // The Changing event fires before any panel moves, and Changed fires after all
                    // panels and scrollbars agree.
                    OnScrollPositionChanging(EventArgs.Empty);
                    this.cellPanel.ScrollOffset = value;
                    // Header and footer panels follow only the horizontal offset, and row headers
                    // follow only the vertical one, so headers stay pinned.
                    this.columnHeaderPanel.ScrollOffset = new System.Windows.Point(value.X, 0);
                    this.columnFooterPanel.ScrollOffset = new System.Windows.Point(value.X, 0);
                    this.rowHeaderPanel.ScrollOffset = new System.Windows.Point(0, value.Y);

                    // adjust scrollbars without generating events (that would loop and deadlock of DeferScrolling == None)
                    if (horizontalScrollBar != null && verticalScrollBar != null)
                    {
                        // Scrollbar values are positive distances, the negation of the offsets.
                        // Setting Value directly raises no Scroll event, so OnScrollBarScroll is
                        // not re-entered.
                        this.horizontalScrollBar.Value = -value.X;
                        this.verticalScrollBar.Value = -value.Y;
                    }
                    OnScrollPositionChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// -1 for row or column leaves that axis unscrolled. The view's first row or column is then
        /// used only to measure the other axis.
        /// </summary>
        public void ScrollIntoView(int row, int col)
        {
            // get scroll position and rectangle
            System.Windows.Point pos = this.ScrollPosition;

            // get control's rectangle
            int currentRow = row > -1 ? row : this.ViewRange.Row;
            int currentCol = col > -1 ? col : this.ViewRange.Column;
            Rect rcOld = this.cellPanel.GetCellBounds(currentRow, currentCol, false, false);
            Size panelSize = this.cellPanel.DesiredSize;
            Rect rcCurrentView = new Rect(ZeroOffset, panelSize);
            Rect rcNew = rcOld;

            // horizontal scroll
            if (col > -1 && !this.Columns.IsFrozen(currentCol))
            {
                // ensure column is not in frozen area
                rcCurrentView.X = this.Columns.GetFrozenSize();
                rcCurrentView.Width = Math.Max(0, rcCurrentView.Width - rcCurrentView.X);

                // adjust horizontal scroll so cell is visible
                if (rcNew.Right > rcCurrentView.Right && rcCurrentView.Right > 0)
                {
                    rcNew.X = rcCurrentView.Right - rcNew.Width;
                }
                if (rcNew.X < rcCurrentView.X)
                {
                    rcNew.X = rcCurrentView.X;
                }
            }

            // vertical scroll
            if (row > -1 && !this.Rows.IsFrozen(currentRow))
            {
                // ensure row is not in frozen area
                rcCurrentView.Y = this.Rows.GetFrozenSize();
                rcCurrentView.Height = Math.Max(0, rcCurrentView.Height - rcCurrentView.Y);

                // adjust vertical scroll so cell is visible
                if (rcNew.Bottom > rcCurrentView.Bottom && rcCurrentView.Bottom > 0)
                {
                    rcNew.Y = rcCurrentView.Bottom - rcNew.Height;
                }
                if (rcNew.Y < rcCurrentView.Top)
                {
                    rcNew.Y = rcCurrentView.Top;
                }
            }

            // update viewport
            if (rcNew.X != rcOld.X || rcNew.Y != rcOld.Y)
            {
                // The cell's required shift is added to the scroll offset. The ScrollPosition
                // setter then clamps the result to the scrollable range.
                pos.X += rcNew.X - rcOld.X;
                pos.Y += rcNew.Y - rcOld.Y;
                this.ScrollPosition = pos;
            }
        }
        private void AttachScrollBarHandlers()
        {
            if (this.horizontalScrollBar != null && this.verticalScrollBar != null)
            {
                // update ScrollPosition when scrollbars change
                this.verticalScrollBar.Scroll += new ScrollEventHandler(OnScrollBarScroll);
                this.horizontalScrollBar.Scroll += new ScrollEventHandler(OnScrollBarScroll);

                // update scrollbars when the cell panel changes size
                this.cellPanel.SizeChanged += new SizeChangedEventHandler(OnCellPanelSizeChanged);

                // set up scrollbars
                this.UpdateScrollBars(true);
                // The scrollbars are sized before their visibility is applied. The bottom-right
                // cell is rebuilt between the two steps.
                this.RecreateBottomRightCell();

                // and set visibility properties
                this.SetScrollBarVisibility(verticalScrollBar, VerticalScrollBarVisibility);
                this.SetScrollBarVisibility(horizontalScrollBar, HorizontalScrollBarVisibility);
            }
        }
        void OnCellPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateScrollBars();
        }
        private void ApplyScrollBarVisibility(ScrollBar sb, ScrollBarVisibility vis, bool show)
        {
            // Only Auto visibility is switched here. Visible, Hidden and Disabled settings are
            // left as they are.
            if (vis == ScrollBarVisibility.Auto)
            {
                sb.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        internal void UpdateScrollBars(bool force = false)
        {
            // no scrollbars, nothing to do
            if (_root != null && this.horizontalScrollBar != null && this.verticalScrollBar != null)
            {
                // get client rectangle
                double width = GridExtensions.GetColumn1Width(_root) + GridExtensions.GetColumn2Width(_root);
                double height = GridExtensions.GetRow1Height(_root) + GridExtensions.GetRow3Height(_root);
                // this can be executed when Dependency Properties causes re-calculating of the Layout,
                // but the Root is not rendered yet
                if (force || (height > 0 && width > 0))
                {
                    // This is for WPF Designer - it calls Width.Measure(double.infinitive, double.infinitive) 
                    // which passes double.infinitive into the ScrollBar's Width and Height
                    if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
                    {
                        return;
                    }

                    // adjust client rectangle to consider showing scrollbars
                    if (this.verticalScrollBar.Visibility == Visibility.Visible && !this.verticalScrollBar.IsEnabled && !double.IsNaN(this.verticalScrollBar.ActualWidth))
                    {
                        width -= this.verticalScrollBar.ActualWidth;
                    }
                    if (this.horizontalScrollBar.Visibility == Visibility.Visible && !this.horizontalScrollBar.IsEnabled && !double.IsNaN(this.horizontalScrollBar.ActualHeight))
                    {
                        height -= horizontalScrollBar.ActualHeight;
                    }
                    this.SyncColumnsWidth();

                    // find out how much space we need
                    double nRows = this.Rows.GetTotalSize();
                    double nCols = this.Columns.GetTotalSize();

                    // if we don't have all the vertical space, show vertical scrollbar
                    bool vbar = nRows > height - GridExtensions.GetRow2Height(_root);
                    if (vbar)
                    {
                        // When the template already reserves a scrollbar column, that width is
                        // subtracted rather than the bar's ActualWidth.
                        if (GridExtensions.GetColumn2Width(_root) == 0)
                        {
                            // show and adjust width to consider vertical scrollbar
                            this.ApplyScrollBarVisibility(verticalScrollBar, VerticalScrollBarVisibility, true);
                            width -= this.verticalScrollBar.ActualWidth;
                        }
                        else
                        {
                            // adjust width to consider the space already reserved for the vertical scrollbar
                            width -= GridExtensions.GetColumn2Width(_root);
                        }
                    }

                    // if we don't have all the horizontal space, show horizontal scrollbar
                    bool hbar = nCols > width;
                    if (hbar)
                    {
                        if (GridExtensions.GetRow3Height(_root) == 0)
                        {
                            // show and adjust height to consider horizontal scrollbar
                            this.ApplyScrollBarVisibility(horizontalScrollBar, HorizontalScrollBarVisibility, true);
                            height -= horizontalScrollBar.ActualHeight;
                        }
                        else
                        {
                            // adjust height to consider the space already reserved for the horizontal scrollbar
                            height -= GridExtensions.GetRow3Height(_root);
                        }

                        // if we just showed the H scrollbar and we didn't have enough vertical space before, check again
                        if (!vbar)
                        {
                            vbar = nRows > height - GridExtensions.GetRow2Height(_root);
                            if (vbar)
                            {
                                if (GridExtensions.GetColumn2Width(_root) == 0)
                                {
                                    // show and adjust width to consider vertical scrollbar
                                    this.ApplyScrollBarVisibility(verticalScrollBar, VerticalScrollBarVisibility, true);
                                    width -= this.verticalScrollBar.ActualWidth;
                                }
                                else
                                {
                                    // adjust width to consider the space already reserved for the vertical scrollbar
                                    width -= GridExtensions.GetColumn2Width(_root);
                                }
                            }
                        }
                    }

                    // turn negatives into zeroes
                    height = Math.Max(0, height);
                    // A client area smaller than the scrollbars is treated as zero, not as a
                    // negative viewport.
                    width = Math.Max(0, width);

                    // update visible sizes
                    this.verticalScrollBar.SmallChange = this.horizontalScrollBar.SmallChange = this.Rows.DefaultSize;
                    this.verticalScrollBar.LargeChange = this.verticalScrollBar.ViewportSize = height;
                    this.horizontalScrollBar.LargeChange = this.horizontalScrollBar.ViewportSize = width;

                    // update maximum values
                    double rowFooterExtra = nRows + this.ColumnFooterRows.GetTotalSize();
                    // For example, 1000 px of rows with no footers in a 400 px viewport gives a
                    // Maximum of 601.
                    this.verticalScrollBar.Maximum = rowFooterExtra - height + 1;
                    this.horizontalScrollBar.Maximum = nCols - width + 1;

                    // show/hide scrollbars
                    this.ApplyScrollBarVisibility(verticalScrollBar, VerticalScrollBarVisibility, vbar);
                    this.ApplyScrollBarVisibility(horizontalScrollBar, HorizontalScrollBarVisibility, hbar);

                    // and update ScrollPosition to reset scrollbars if the range changed
                    this.ScrollPosition = this.ScrollPosition;
                }
            }
        }
        private void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // Scrollbar values are positive, so they are negated back into panel offsets.
            System.Windows.Point pt = new System.Windows.Point(-this.horizontalScrollBar.Value, -this.verticalScrollBar.Value);
            // While the thumb is dragged on an axis with deferred scrolling, only the would-be
            // view range is reported. The grid itself moves on the next non-ThumbTrack scroll
            // event.
            if (e.ScrollEventType == ScrollEventType.ThumbTrack && this.DeferScrolling != DeferScrolling.None && ((sender == verticalScrollBar && (this.DeferScrolling & DeferScrolling.DeferVertical) != 0)
                   || (sender == horizontalScrollBar && (this.DeferScrolling & DeferScrolling.DeferHorizontal) != 0)))
            {
                CellRange range = this.cellPanel.ComputeViewRange(pt);
                OnScrollingDeferred(new CellRangeEventArgs(cellPanel, range));
            }
            else
            {
                this.ScrollPosition = pt;
            }
        }
        public C1IconTemplate ActiveFilterIconTemplate
        {
            get
            {
                return (C1IconTemplate)GetValue(ActiveFilterIconTemplateProperty);
            }
            set
            {
                SetValue(ActiveFilterIconTemplateProperty, value);
            }
        }

        public C1IconTemplate InactiveFilterIconTemplate
        {
            get
            {
                return (C1IconTemplate)GetValue(InactiveFilterIconTemplateProperty);
            }
            set
            {
                SetValue(InactiveFilterIconTemplateProperty, value);
            }
        }

        internal ScrollBar VerticalScrollBarPart2
        {
            get { return verticalScrollBar; }
        }
        internal ScrollBar HorizontalScrollBarPart2
        {
            get { return horizontalScrollBar; }
        }
    }
}
