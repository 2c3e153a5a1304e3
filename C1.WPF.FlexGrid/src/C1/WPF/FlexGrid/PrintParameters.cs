using System.Windows;
using System.Printing;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Specifies parameters of the printing process.
    /// </summary>
    public class PrintParameters
    {
        /// <summary>
        /// Margins are in device-independent units (1/96 inch), so 96 gives a one-inch margin on
        /// each side despite the name.
        /// </summary>
        Thickness _marginMm = new Thickness(96);
        string _documentName;
        ScaleMode _scaleMode;

        /// <summary>
        /// Default page cap of 100.
        /// </summary>
        int _maxPages = 100;
        /// <summary>
        /// The system print dialog is shown by default; the preview is off by default.
        /// </summary>
        bool _showDialog = true;
        PrintQueue _printQueue;
        PrintTicket _printTicket;
        bool _showPrintPreview = false;
        IPrintFactory _pf;

        /// <summary>
        /// Creates a new and empty instance of the <see cref="PrintParameters"/> class.
        /// </summary>
        public PrintParameters()
        {
        }

        /// <summary>
        /// Gets or sets the printed document name.
        /// </summary>
        public string DocumentName
        {
            get { return _documentName; }
            set { _documentName = value; }
        }
        /// <summary>
        /// Gets or sets the scale mode for the printed doucment.
        /// </summary>
        public ScaleMode ScaleMode
        {
            get { return _scaleMode; }
            set { _scaleMode = value; }
        }
        /// <summary>
        /// Gets or sets the print area margin relative to the paper.
        /// </summary>
        public Thickness Margin
        {
            get { return _marginMm; }
            set { _marginMm = value; }
        }
        /// <summary>
        /// Gets or sets the maximum number of pages that can be printed.
        /// </summary>
        public int MaxPages
        {
            get { return _maxPages; }
            set { _maxPages = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to show the standard windows print dialog.
        /// </summary>
        public bool ShowPrintDialog
        {
            get { return _showDialog; }
            set { _showDialog = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="System.Printing.PrintQueue"/> that
        /// should be used for printing.
        /// </summary>
        /// <remarks>
        /// This property does not have to be specified if <see cref="ShowPrintDialog"/> is set to <c>true</c>.
        /// </remarks>
        public PrintQueue PrintQueue
        {
            get { return _printQueue; }
            set { _printQueue = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="System.Printing.PrintTicket"/> that
        /// should be used for printing.
        /// </summary>
        /// <remarks>
        /// This property does not have to be specified if <see cref="ShowPrintDialog"/> is set to <c>true</c>.
        /// </remarks>
        public PrintTicket PrintTicket
        {
            get { return _printTicket; }
            set { _printTicket = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether to show the print preview dialog before printing.
        /// </summary>

        public bool ShowPrintPreview
        {
            get { return _showPrintPreview; }
            set { _showPrintPreview = value; }
        }
        /// <summary>
        /// Gets or sets the print factory instance used to print the document.
        /// </summary>
        public IPrintFactory PrintFactory
        {
            get { return _pf; }
            set { _pf = value; }
        }
    }
}
