/*
 * Holds a list viewer panel's visible area as a rectangle plus first and last row and column
 * indices, written only through internal setters and readable by any caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using C1.WPF;

internal class ListViewerViewport : INotifyPropertyChanged
{
    /// <summary>
    /// Panel passed to the constructor, kept for the life of this object.
    /// </summary>
    private C1ListViewerPanel owner;
    private Rect viewport;
    private int firstRow;
    private int firstColumn;
    private int lastRow;
    private int lastColumn;

    #region Constructor
    internal ListViewerViewport(C1ListViewerPanel control)
    {
        this.owner = control;
    }

    #endregion Constructor

    #region Public members
    public Rect Viewport
    {
        get { return this.viewport; } internal set { this.viewport = value; }
    }

    /// <summary>
    /// Like the other index properties, this stores the value as given, with no range check and no
    /// check that first stays at or before last.
    /// </summary>
    public int FirstRow
    {
        get { return this.firstRow; } internal set { this.firstRow = value; }
    }

    public int FirstColumn
    {
        get { return this.firstColumn; } internal set { this.firstColumn = value; }
    }

    public int LastRow
    {
        get { return this.lastRow; } internal set { this.lastRow = value; }
    }

    public int LastColumn
    {
        get { return this.lastColumn; } internal set { this.lastColumn = value; }
    }
    #endregion Public members

    #region Implementation of INotifyPropertyChanged members
    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
        // With no subscribers the event field is null, and invoking it would throw.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion Implementation of INotifyPropertyChanged members
}
