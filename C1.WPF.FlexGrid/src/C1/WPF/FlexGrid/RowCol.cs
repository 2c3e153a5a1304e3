using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Defines the base class for <see cref="Row"/> and <see cref="Column"/> classes.
    /// </summary>
    public abstract class RowCol
    {
        /// <summary>
        /// Gets the grid that owns this row or column.
        /// </summary>
        public abstract C1FlexGrid Grid { get; }

        /// <summary>
        /// Gets the grid panel that contains the row or column.
        /// </summary>
        public abstract GridPanel GridPanel { get; }

        #region panel properties

        /// <summary>
        /// Size, extent, position, order and visible index all start at -1 and stay there until
        /// something assigns them. Code reading them must treat -1 as the unassigned value.
        /// </summary>
        double _size = -1.0;
        double _extent = -1.0;
        int _position = -1;
        int _order = -1;
        int _vis = -1;
        IList _itemList;

        /// <summary>
        /// Gets or sets a value indicating whether the row or column is visible.
        /// </summary>
        /// <remarks>
        /// Setting this property to False hides the row or column in the grid.
        /// </remarks>
        [DefaultValue(true)]
        public bool Visible
        {
            get { return HasFlag(RowColFlags.Visible); }
            set { SetFlag(RowColFlags.Visible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the row or column is visible.
        /// </summary>
        /// <remarks>
        /// This property takes into account both visibility and grouping,
        /// so rows or column that are not <see cref="Visible"/> or that are children of
        /// a collapsed grouping node return <b>false</b>.
        /// </remarks>
        public bool IsVisible
        {
            // Visible alone is not enough here. A row hidden by a collapsed parent node keeps
            // Visible true, but IsVisible returns false for it.
            get { return HasFlag(RowColFlags.Visible) && !HasFlag(RowColFlags.ParentCollapsed); }
        }

        /// <summary>
        /// Gets the order of the row or column in the <b>Rows</b> or <b>Columns</b> collection.
        /// </summary>
        /// <remarks>
        /// The visible index may be different from the row index in cases where some rows are 
        /// not visible, or are not being shown due to grouping.
        /// </remarks>
        public int VisibleIndex
        {
            // VisibleIndex is assigned from inside the assembly without notification. Its value is
            // -1 until that happens.
            get { return _vis; }
            internal set { _vis = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the row or column can be resized.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowResizing
        {
            get { return HasFlag(RowColFlags.AllowResizing); }
            set { SetFlag(RowColFlags.AllowResizing, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the row or column can be dragged to a different order.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowDragging
        {
            get { return HasFlag(RowColFlags.AllowDragging); }
            set { SetFlag(RowColFlags.AllowDragging, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether adjacent cells in this column that contain 
        /// the same value are automatically merged.
        /// </summary>
        /// <remarks>
        /// The <see cref="C1FlexGrid.AllowMerging"/> property must be enabled on the grid
        /// and the grid panel to which this column belongs must support merging, as described
        /// in the <see cref="C1FlexGrid.AllowMerging"/> property help.
        /// <para>
        /// In addition, this property does not have any effect on "hierarchical" panels 
        /// (columns in the row lables area or rows in the column labels ares).
        /// </para>
        /// <para>
        /// For more cell-level control, the <see cref="CellRange.AllowMerging"/> property
        /// may be used to merge individual ranges.
        /// </para>
        /// </remarks>
        public bool AllowMerging
        {
            get { return HasFlag(RowColFlags.AllowMerging); }
            set { SetFlag(RowColFlags.AllowMerging, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the row or column is being selected.
        /// </summary>
        /// <remarks>
        /// If all values in a row or column are selected, the row or column index is highlighted.
        /// </remarks>
        public virtual bool Selected
        {
            get { return HasFlag(RowColFlags.Selected); }
            set { SetFlag(RowColFlags.Selected, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the row or column is read-only.
        /// </summary>
        /// <remarks>
        /// Rows and columns are regular (non-read-only) by default. Setting this property
        /// to True takes precedence over grid properties such as 
        /// <see cref="C1FlexGrid.AllowEditing"/> and <see cref="C1FlexGrid.DefaultEditor"/>.
        /// </remarks>
        public bool IsReadOnly
        {
            get { return HasFlag(RowColFlags.ReadOnly); }
            set { SetFlag(RowColFlags.ReadOnly, value); }
        }
        #endregion

        #region cellstyle

        CellStyle _cs;
        /// <summary>
        /// Gets or sets the <see cref="CellStyle"/> object used to format this row or column's cells.
        /// </summary>
        /// <remarks>
        /// Cell styles may be copied to new <see cref="CellStyle"/> objects as follows:<br/>
        /// <c>g.Columns[2].CellStyle = new CellStyle(g.Columns[3].CellStyle)</c>
        /// </remarks>
        public CellStyle CellStyle
        {
            get { return _cs; }
            set
            {
                // Assigning the same instance again does nothing, so there is no second
                // subscription and no redraw.
                if (_cs != value)
                {
                    // The handler is detached from the old style first. After replacement, edits
                    // to a style that is no longer attached no longer redraw this grid.
                    if (_cs != null)
                        _cs.PropertyChanged -= StylePropertyChanged;
                    _cs = value;
                    if (_cs != null)
                        _cs.PropertyChanged += StylePropertyChanged;
                    // Grid is abstract and may be null. A style can be assigned before a grid
                    // exists, and the redraw is simply skipped in that case.
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }

        CellStyle _hcs;
        /// <summary>
        /// Gets or sets the style to be applied for all cells in this row or column header.
        /// </summary>
        /// <remarks>
        /// Cell styles may be copied to new <see cref="CellStyle"/> objects as follows:<br/>
        /// <c>g.Columns[2].HeaderCellStyle = new CellStyle(g.Columns[3].HeaderCellStyle)</c>
        /// </remarks>
        public CellStyle HeaderCellStyle
        {
            get { return _hcs; }
            set
            {
                // This follows the same sequence as CellStyle: detach from the old style, attach
                // to the new one, then redraw once.
                if (_hcs != value)
                {
                    if (_hcs != null)
                        _hcs.PropertyChanged -= StylePropertyChanged;
                    _hcs = value;
                    if (_hcs != null)
                        _hcs.PropertyChanged += StylePropertyChanged;
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontFamily"/> value for all cells in this row or column.
        /// </summary>
        [DefaultValue(null)]
        public FontFamily FontFamily
        {
            // The shortcut getters never create a style and return null when CellStyle is null.
            // Reading them has no side effects.
            get { return CellStyle != null ? CellStyle.FontFamily : null; }
            // Every shortcut setter creates CellStyle on demand, even when the value being
            // assigned is null. Setting a property to null therefore still leaves a non-null
            // CellStyle behind.
            set { getStyle().FontFamily = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontWeight"/> value for all cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        [DefaultValue(null)]
        public FontWeight? FontWeight
        {
            get { return CellStyle != null ? CellStyle.FontWeight : null; }
            set { getStyle().FontWeight = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontStyle"/> value for all cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        [DefaultValue(null)]
        public FontStyle? FontStyle
        {
            get { return CellStyle != null ? CellStyle.FontStyle : null; }
            set { getStyle().FontStyle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontSize"/> (in points) for all cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<double>))]
        [DefaultValue(typeof(double?), null)]
        public double? FontSize
        {
            get { return CellStyle != null ? CellStyle.FontSize : null; }
            set { getStyle().FontSize = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cell text should be wrapped in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<bool>))]
        [DefaultValue(null)]
        public bool? TextWrapping
        {
            get { return CellStyle != null ? CellStyle.TextWrapping : null; }
            set { getStyle().TextWrapping = value; }
        }

        /// <summary>
        /// Gets or sets the cell text trimming behavior for this row or column's cells.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        [DefaultValue(null)]
        public TextTrimming? TextTrimming
        {
            get { return CellStyle != null ? CellStyle.TextTrimming : null; }
            set { getStyle().TextTrimming = value; }
        }

        /// <summary>
        /// Gets or sets the Brush for the background of the cells in this row or column.
        /// </summary>
        [DefaultValue(null)]
        public Brush Background
        {
            get { return CellStyle != null ? CellStyle.Background : null; }
            set { getStyle().Background = value; }
        }

        /// <summary>
        /// Gets or sets the <b>Brush</b> for the foreground of the cells in this row or column.
        /// </summary>
        [DefaultValue(null)]
        public Brush Foreground
        {
            get { return CellStyle != null ? CellStyle.Foreground : null; }
            set { getStyle().Foreground = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/> value used for cells in this
        /// row or column.
        /// </summary>
        /// <remarks>
        /// Setting this property to null removes the row or column's <see cref="HorizontalAlignment"/>
        /// setting, so cells return to the column or row's default or the grid's default 
        /// <see cref="C1FlexGrid.HorizontalAlignment"/> setting.
        /// </remarks>
        [TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        [DefaultValue(null)]
        public HorizontalAlignment? HorizontalAlignment
        {
            get { return CellStyle != null ? CellStyle.HorizontalAlignment : null; }
            set { getStyle().HorizontalAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="VerticalAlignment"/> value used for cells in this
        /// row or column.
        /// </summary>
        /// <remarks>
        /// Setting this property to null removes the row or column's <see cref="VerticalAlignment"/>
        /// setting, so cells return to the column's default or the grid's default setting.
        /// </remarks>
        [TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        [DefaultValue(null)]
        public VerticalAlignment? VerticalAlignment
        {
            get { return CellStyle != null ? CellStyle.VerticalAlignment : null; }
            set { getStyle().VerticalAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontFamily"/> value for all header cells in this row or column.
        /// </summary>
        [DefaultValue(null)]
        public FontFamily HeaderFontFamily
        {
            // The header shortcuts read and write HeaderCellStyle only. They never fall back to
            // CellStyle, so header and ordinary formatting stay independent.
            get { return HeaderCellStyle != null ? HeaderCellStyle.FontFamily :  null; }
            set { getHeaderStyle().FontFamily = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontWeight"/> value for all header cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        [DefaultValue(null)]
        public FontWeight? HeaderFontWeight
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.FontWeight :  null; }
            set { getHeaderStyle().FontWeight = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontStyle"/> value for all header cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        [DefaultValue(null)]
        public FontStyle? HeaderFontStyle
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.FontStyle :  null; }
            set { getHeaderStyle().FontStyle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontSize"/> (in points) for all header cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<double>))]
        [DefaultValue(null)]
        public double? HeaderFontSize
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.FontSize :  null; }
            set { getHeaderStyle().FontSize = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cell text should be wrapped in all header cells in this row or column.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<bool>))]
        [DefaultValue(null)]
        public bool? HeaderTextWrapping
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.TextWrapping :  null; }
            set { getHeaderStyle().TextWrapping = value; }
        }

        /// <summary>
        /// Gets or sets the header cell text trimming behavior for this row or column's cells.
        /// </summary>
        [TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        [DefaultValue(null)]
        public TextTrimming? HeaderTextTrimming
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.TextTrimming :  null; }
            set { getHeaderStyle().TextTrimming = value; }
        }

        /// <summary>
        /// Gets or sets the Brush for the background of the all header cells
        /// </summary>
        [DefaultValue(null)]
        public Brush HeaderBackground
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.Background :  null; }
            set { getHeaderStyle().Background = value; }
        }

        /// <summary>
        /// Gets or sets the Brush for the foreground of the all header cells
        /// </summary>
        [DefaultValue(null)]
        public Brush HeaderForeground
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.Foreground :  null; }
            set { getHeaderStyle().Foreground = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/> value used for all header celles in this
        /// row or column.
        /// </summary>
        /// <remarks>
        /// Setting this property to null removes the row or column's <see cref="HorizontalAlignment"/>
        /// setting, so cells return to the column or row's default or the grid's default 
        /// <see cref="C1FlexGrid.HorizontalAlignment"/> setting.
        /// </remarks>
        [TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        [DefaultValue(null)]
        public HorizontalAlignment? HeaderHorizontalAlignment
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.HorizontalAlignment :  null; }
            set { getHeaderStyle().HorizontalAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="VerticalAlignment"/> value used for all header cells in this
        /// row or column.
        /// </summary>
        /// <remarks>
        /// Setting this property to null removes the row or column's <see cref="VerticalAlignment"/>
        /// setting, so cells return to the column's default or the grid's default setting.
        /// </remarks>
        [TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        [DefaultValue(null)]
        public VerticalAlignment? HeaderVerticalAlignment
        {
            get { return HeaderCellStyle != null ? HeaderCellStyle.VerticalAlignment :  null; }
            set { getHeaderStyle().VerticalAlignment = value; }
        }

        /// <summary>
        /// This handler is shared by CellStyle and HeaderCellStyle. Any property change on either
        /// style invalidates the whole grid, and nothing happens while Grid is null.
        /// </summary>
        protected void StylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Grid != null)
            {
                Grid.Invalidate();
            }
        }

        CellStyle getStyle()
        {
            // The style is created lazily, at most once, and the created instance is kept in _cs.
            // It is not routed through the CellStyle setter, so creating it does not call
            // Invalidate. The redraw comes from the PropertyChanged handler attached here when the
            // caller then sets a property on the style.
            if (_cs == null)
            {
                _cs = new CellStyle();
                // The handler is attached at creation. Without it, values set through the shortcut
                // properties would never redraw the grid.
                _cs.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(StylePropertyChanged);
            }
            return _cs;
        }

        CellStyle getHeaderStyle()
        {
            // This is the header counterpart of getStyle and follows the same rules: created once,
            // subscribed at creation, and no redraw of its own.
            if (_hcs == null)
            {
                _hcs = new CellStyle();
                _hcs.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(StylePropertyChanged);
            }
            return _hcs;
        }
        #endregion

        #region misc

        object _tag;
        /// <summary>
        /// Allows you to attach arbitrary user information to this object.
        /// </summary>
        /// <remarks>
        /// The <b>Tag</b> property is ignored by the grid, so you can use it to attach any
        /// information that you want to store in the row or column.
        /// </remarks>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion member

        #region internal

        protected abstract void OnPropertyChanged(string name);
        internal abstract void ApplyLayout();

        internal double Size
        {
            get { return _size; }
            set
            {
                // The notification fires only for a real change. Because _size starts at -1, the
                // first assignment of any other value always notifies, while assigning -1 never
                // does.
                if (value != _size)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Extent, Position and Order are plain storage that raises no notification. Only Size
        /// notifies when it changes.
        /// </summary>
        internal double Extent
        {
            get { return _extent; }
            set { _extent = value; }
        }

        internal int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        internal int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        internal bool HasFlag(RowColFlags flag)
        {
            // A nonzero test means that a flag value made of several bits returns true when any
            // one of them is set, not only when all are set.
            return (_flags & flag) != 0;
        }

        internal void SetFlag(RowColFlags flag, bool value)
        {
            // The assignment and the notification happen only when the bit actually changes.
            // Setting Visible to true on a visible row raises nothing.
            if (value != HasFlag(flag))
            {
                _flags = value ? _flags | flag : _flags & ~flag;
                // The change name is the enum member's text, not the public property's name.
                // Setting IsReadOnly reports "ReadOnly", and setting Visible reports "Visible", so
                // listeners must match on the RowColFlags names.
                OnPropertyChanged(flag.ToString());
            }
        }

        /// <summary>
        /// This stores the size without calling OnPropertyChanged. Use it where the new size must
        /// not trigger the "Size" notification, and use Size everywhere else.
        /// </summary>
        internal void SetSize(double size)
        {
            _size = size;
        }

        /// <summary>
        /// Every row or column starts from RowDefault. The getters of Visible, AllowResizing,
        /// AllowDragging, AllowMerging, Selected and IsReadOnly read their initial values from
        /// these bits.
        /// </summary>
        RowColFlags _flags = RowColFlags.RowDefault;

        /// <summary>
        /// Assigning Flags replaces every bit at once and raises no OnPropertyChanged, unlike
        /// SetFlag.
        /// </summary>
        internal RowColFlags Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        internal IList ItemList
        {
            get { return _itemList; }
            set { _itemList = value; }
        }

        /// <summary>
        /// Index in the owning collection, kept current by the collection (see VerifyVersion).
        /// </summary>
        internal int _index = -1;

        /// <summary>
        /// The collection that owns this row or column.
        /// </summary>
        internal object _owner;

        internal object Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Gets the laid-out start position (top of a row, left of a column).
        /// </summary>
        internal double Pos
        {
            get
            {
                var owner = _owner as IRowColOwner;
                if (owner == null)
                    return 0;
                owner.VerifyVersion();
                return owner.GetItemPosition(_index);
            }
        }

        internal bool GetFlag(RowColFlags flag)
        {
            return HasFlag(flag);
        }

        /// <summary>
        /// Refreshes the cells that show this row or column; rows override it.
        /// </summary>
        internal virtual void InvalidateRowView()
        {
            var grid = Grid;
            if (grid != null)
                grid.Invalidate();
        }

        #endregion
    }
}
