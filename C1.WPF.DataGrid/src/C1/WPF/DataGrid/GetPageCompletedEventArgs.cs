using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Provides data for a completed page request.
    /// </summary>
    public class GetPageCompletedEventArgs : System.ComponentModel.CancelEventArgs
    {
        private bool _isPageCountValid;
        private int _pageCount;
        private List<FrameworkElement> _pages;

        /// <summary>
        /// Gets a value indicating whether the page count is valid.
        /// </summary>
        public bool IsPageCountValid
        {
            get
            {
                return _isPageCountValid;
            }

            internal set
            {
                _isPageCountValid = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of prepared pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                return _pageCount;
            }

            set
            {
                _pageCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the prepared pages.
        /// </summary>
        public List<FrameworkElement> Pages
        {
            get
            {
                return _pages;
            }

            set
            {
                _pages = value;
            }
        }
    }
}
