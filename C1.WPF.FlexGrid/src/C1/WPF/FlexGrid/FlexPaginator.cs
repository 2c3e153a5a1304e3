using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Specifies encapsulated document page(s).
    /// </summary>
    public class FlexPaginator : DocumentPaginator
    {
        C1FlexGrid _g;

        Size _pageSize;
        Size _contentSize;
        Point _contentLocation;

        PrintParameters _pp;
        List<FrameworkElement> _pages;

        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> object owning this <see cref="FlexPaginator"/>.
        /// </summary>
        protected C1FlexGrid FlexGrid
        {
            get { return _g; }
        }
        /// <summary>
        /// Gets the <see cref="PrintParameters"/> object containing printing parameters.
        /// </summary>
        protected PrintParameters PrintParameters
        {
            get { return _pp; }
        }
        /// <summary>
        /// Gets the list of the <see cref="FrameworkElement"/> objects representing document pages.
        /// </summary>
        protected List<FrameworkElement> Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// Initializes a new instance of the specified <see cref="FlexPaginator"/> class.
        /// </summary>
        /// <param name="flex">Source grid.</param>
        /// <param name="pageSize">Paper page size.</param>
        /// <param name="pages">Source pages returned by the GetPages method of the source document.</param>
        /// <param name="printParameters">Printing parameters.</param>
        public FlexPaginator(C1FlexGrid flex, Size pageSize, List<FrameworkElement> pages, PrintParameters printParameters)
        {
            _g = flex;
            _pp = printParameters;
            _pageSize = pageSize;
            _pages = pages;
            Thickness tm = printParameters.Margin;

            // Content area is the page minus the margins; with the default 96 margin, a 816x1056
            // page gives 624x864 starting at (96,96).
            ContentSize = new Size(
            PageSize.Width - tm.Left - tm.Right,
            PageSize.Height - tm.Top - tm.Bottom);
            ContentLocation = new Point(tm.Left, tm.Top);
        }

        /// <summary>
        /// Gets the document page for the specified page number.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber)
        {
            Size size;

            Grid host = new Grid();

            TextBlock footer = new TextBlock();
            // Page numbers are shown from 1, so zero-based pageNumber 0 prints as "Name - 1 / N".
            footer.Text = string.Format("{0} - {1} / {2}", PrintParameters.DocumentName, pageNumber + 1, this.PageCount);
            footer.Margin = new Thickness(0, 12, 0, 0);
            footer.HorizontalAlignment = HorizontalAlignment.Right;
            footer.VerticalAlignment = VerticalAlignment.Bottom;
            host.Children.Add(footer);

            // The bottom padding that leaves room for the footer is at least 20; for example 1056
            // - 864 - 96 - 30 = 66.
            double margin = Math.Max(20, PageSize.Height - ContentSize.Height - ContentLocation.Y - 30);
           

            size = new Size(ContentSize.Width, ContentSize.Height + margin);
            // A page number out of range gives a page with only the footer.
            if (pageNumber > -1 && pageNumber < Pages.Count)
            {
                FrameworkElement fe = _pages[pageNumber];
                // The bottom margin keeps the content clear of the footer, which aligns to the
                // bottom of the host.
                fe.Margin = new Thickness(0, 0, 0, margin);
                Panel oldHost = fe.Parent as Panel;
                if (oldHost != null)
                {
                    oldHost.Children.Remove(fe);
                }
                host.Children.Add(fe);
            }

            // Without arranging the host, the unparented visual would have no layout when
            // rendered.
            host.Arrange(new Rect(ContentLocation, size));

            // The bleed box adds the footer's 12 top margin plus 18 for its text height below the
            // content area.
            return new DocumentPage(host, PageSize, new Rect(ContentLocation.X, ContentLocation.Y, ContentSize.Width, ContentSize.Height + 12 + 18), new Rect(ContentLocation, ContentSize));
        }

        /// <summary>
        /// Gets the number of pages in the document.
        /// </summary>
        public override int PageCount
        {
            get { return _pages.Count; }
        }

        /// <summary>
        /// Gets the document that this <see cref="FlexPaginator"/> is paginating. This value is <c>null</c> for this class.
        /// </summary>
        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the page size. Setting it is not supported.
        /// </summary>
        public override Size PageSize
        {
            get { return _pageSize; }
            // The page size is fixed when the paginator is built.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets a value indicating whether GetPageCount will return a value that represents the total document pagination, or if the document is still paginating.
        /// </summary>
        public override bool IsPageCountValid
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the size of the printable content area of a page.
        /// </summary>
        public Size ContentSize
        {
            get { return _contentSize; }
            private set { _contentSize = value; }
        }

        /// <summary>
        /// Gets the printed page coordinates.
        /// </summary>
        public Point ContentLocation
        {
            get { return _contentLocation; }
            private set { _contentLocation = value; }
        }
    }


}
