/*
 * Holds the layout and presentation state of one grid column for the owning GridContext. It
 * resolves the column's width from the type of its DataGridLength (Pixel, Auto, Star, AutoStar)
 * using two cached values, an auto width and a star width. When either cache changes in a way that
 * matters for the current length type, it reports back to the owner through arj or ark. It also
 * creates, binds and later detaches the column's header presenter and its grouping-panel header
 * presenter. Resize, auto-size and filter events from the header are turned into Column.Width
 * changes, owner calls or grid filtering. Remove tears this down in a fixed order: presenters
 * first, then the view entry, then layout.
 */
using System;
using System.Windows;
using System.Windows.Data;
using C1.WPF;
using C1.WPF.DataGrid;
using ContentControl = System.Windows.Controls.ContentControl;
using Control = System.Windows.Controls.Control;
using TextBlock = System.Windows.Controls.TextBlock;

internal class ColumnView : IPageNavigator
{
    /// <summary>
    /// Null means no auto width has been resolved yet; HasResolvedWidth and the width getters
    /// depend on that difference.
    /// </summary>
    private double? autoWidth;
    /// <summary>
    /// Null means no star width has been assigned. The AutoWidth setter resets it for AutoStar
    /// columns so the star share is worked out again.
    /// </summary>
    private double? starWidth;
    private DataGridColumnHeaderPresenter headerPresenter;
    private DataGridGroupColumnHeaderPresenter groupHeaderPresenter;
    private GridContext owner;
    private DataGridColumn column;
    private double resizeWidth;
    /// <summary>
    /// Stays -1 when built from a column. If it is zero or more, PageCount returns it instead of
    /// Column.Index.
    /// </summary>
    private int index = -1;

    public ColumnView(GridContext owner, DataGridColumn column)
    {
        Owner = owner;
        Column = column;
    }

    /// <summary>
    /// Column is left unset by this constructor; PageCount returns the index passed here.
    /// </summary>
    public ColumnView(GridContext owner, int index)
    {
        Owner = owner;
        this.index = index;
    }

    public void MoveNext()
    {
    }

    public void MovePrevious()
    {
    }

    public GridContext Owner
    {
        get
        {
            return owner;
        }
        private set
        {
            owner = value;
        }
    }

    public DataGridColumn Column
    {
        get
        {
            return column;
        }
        private set
        {
            column = value;
        }
    }

    public C1DataGrid Grid
    {
        get
        {
            return Owner.px;
        }
    }

    public double MinWidth
    {
        get
        {
            return Column.vz;
        }
    }

    public double MaxWidth
    {
        get
        {
            return Column.wa;
        }
    }

    public DataGridLength Length
    {
        get
        {
            return Column.vg();
        }
    }

    public double AutoWidth
    {
        get
        {
            // Only AutoStar columns get a lazy seed from Column.DefaultAutoWidth. Other types read
            // 0 until the setter stores a value.
            if (!autoWidth.HasValue)
            {
                if (Length.Type == DataGridUnitType.AutoStar)
                {
                    autoWidth = Column.DefaultAutoWidth;
                }
            }
            return autoWidth ?? 0d;
        }
        set
        {
            // Rounds up, then clamps with MinWidth applied last, so MinWidth wins if it exceeds
            // MaxWidth. Example: value 87.2, MinWidth 20, MaxWidth 80 gives ceiling 88, then 80,
            // then 80.
            double width = Math.Max(MinWidth, Math.Min(MaxWidth, Math.Ceiling(value)));
            double? current = autoWidth;
            double newWidth = width;
            // True unless a value is already stored and equals the new one, so the first
            // assignment always counts, even one of 0.
            if (!((current.GetValueOrDefault() == newWidth) && current.HasValue))
            {
                autoWidth = width;
                // Auto columns notify the owner at once. AutoStar columns first drop the star
                // width so it is recalculated from the new auto width, then notify. Other types
                // store the value silently.
                switch (Length.Type)
                {
                    case DataGridUnitType.Auto:
                        Owner.arj(this);
                        return;
                    case DataGridUnitType.AutoStar:
                        break;
                    default:
                        return;
                }
                starWidth = null;
                Owner.arj(this);
            }
        }
    }

    public double ComputedWidth
    {
        get
        {
            switch (Length.Type)
            {
                case DataGridUnitType.Pixel:
                    // Here MaxWidth is applied last, the reverse of the setters. Example: Value
                    // 150, MinWidth 20, MaxWidth 100 gives 100.
                    return Math.Min(MaxWidth, Math.Max(MinWidth, Length.Value));
                case DataGridUnitType.Star:
                    double? star = starWidth;
                    if (!star.HasValue)
                    {
                        // A star column with no assigned share reports MaxWidth. Auto, AutoStar
                        // and any other type also fall through to MaxWidth.
                        return MaxWidth;
                    }
                    return star ?? 0d;
                default:
                    return MaxWidth;
            }
        }
    }

    public double EffectiveWidth
    {
        get
        {
            switch (Length.Type)
            {
                case DataGridUnitType.Pixel:
                    return ComputedWidth;
                case DataGridUnitType.Auto:
                case DataGridUnitType.AutoStar:
                    return AutoWidth;
                default:
                    // Star columns land here and report only their MinWidth.
                    return MinWidth;
            }
        }
    }

    public bool HasResolvedWidth
    {
        get
        {
            switch (Length.Type)
            {
                case DataGridUnitType.Pixel:
                    return true;
                case DataGridUnitType.Auto:
                    return autoWidth.HasValue;
                case DataGridUnitType.Star:
                    return starWidth.HasValue;
                case DataGridUnitType.AutoStar:
                    // AutoStar needs both caches filled before its width counts as resolved.
                    return starWidth.HasValue && autoWidth.HasValue;
                default:
                    return false;
            }
        }
    }

    public double Width
    {
        get
        {
            DataGridUnitType unitType;
            DataGridLength length = Length;
            unitType = length.Type;
            double? star;
            switch (unitType)
            {
                case DataGridUnitType.Pixel:
                    return ComputedWidth;
                case DataGridUnitType.Auto:
                    return AutoWidth;
                case DataGridUnitType.Star:
                    star = starWidth;
                    if (!star.HasValue)
                    {
                        // An unassigned star column shows at MinWidth. An unassigned AutoStar
                        // column falls back to its auto width.
                        return MinWidth;
                    }
                    return star ?? 0d;
                case DataGridUnitType.AutoStar:
                    star = starWidth;
                    if (!star.HasValue)
                    {
                        return AutoWidth;
                    }
                    return star ?? 0d;
                default:
                    return MinWidth;
            }
        }
        set
        {
            // Clamps like the AutoWidth setter but without rounding up. The value is stored
            // whatever the length type, yet the owner is told through ark only for Star and
            // AutoStar columns.
            double width = Math.Max(MinWidth, Math.Min(MaxWidth, value));
            double? current = starWidth;
            double newWidth = width;
            if (!((current.GetValueOrDefault() == newWidth) && current.HasValue))
            {
                starWidth = width;
                if (Length.Type == DataGridUnitType.Star || Length.Type == DataGridUnitType.AutoStar) Owner.ark(this);
            }
        }
    }

    public void ClearAutoWidth()
    {
        // Does not notify the owner. The next AutoWidth read reseeds AutoStar columns or returns
        // 0.
        autoWidth = null;
    }

    public int PageCount
    {
        get
        {
            if (index >= 0)
            {
                return index;
            }
            return Column.Index;
        }
    }

    public int DisplayIndex
    {
        get
        {
            return Column.DisplayIndex;
        }
    }

    public double ResizeWidth
    {
        get
        {
            return resizeWidth;
        }
        set
        {
            resizeWidth = value;
        }
    }

    public DataGridColumnHeaderPresenter GetHeaderPresenter(bool create)
    {
        // The presenter is obtained only once, on the first call with create set. It comes from
        // the header panel's bjh using the recycling key, with CreateHeaderElement as the factory.
        // It is then attached, and the grid raises its column-reordered notification.
        if (headerPresenter == null && create)
        {
            headerPresenter = (DataGridColumnHeaderPresenter)Owner
                .ColumnsHeaderPanel
                .bjh(GetPresenterKey(), CreateHeaderElement);
            AttachHeaderPresenter();
            Grid.OnColumnReordered(new DataGridColumnEventArgs(Column));
        }
        return headerPresenter;
    }

    public object GetPresenterKey()
    {
        object key = Column.GetColumnHeaderPresenterRecyclingKey();
        // Without a recycling key from the column there is no key at all. Otherwise the key is
        // wrapped together with the column's header style in a StyleKey.
        if (key == null)
        {
            return null;
        }
        Style style = Column.GetColumnHeaderPresenterStyle();
        return new StyleKey(key, style);
    }

    private DataGridColumnHeaderPresenter CreateHeaderPresenter()
    {
        DataGridColumnHeaderPresenter presenter = Column.CreateColumnHeaderPresenter();
        ApplyHeaderBindings(Grid, Column, presenter);
        return presenter;
    }

    internal void AttachHeaderPresenter()
    {
        // The back-reference on the presenter is set before the event and binding setup below.
        // DetachHeaderPresenter clears it again.
        headerPresenter.nt = this;
        AttachHeaderPresenter(headerPresenter);
    }

    internal void AttachHeaderPresenter(DataGridColumnHeaderPresenter presenter)
    {
        presenter.Resized += OnResized;
        presenter.Resizing += OnResizing;
        presenter.AutoSized += OnAutoSized;
        presenter.FilterChanged += OnFilterChanged;
        presenter.FilterOpened += OnFilterOpened;
        presenter.FilterLoading += OnFilterLoading;
        presenter.SetBinding(
            DataGridColumnHeaderPresenter.CanUserResizeProperty,
            new Binding().From(Column, x => x.ActualCanUserResize));
        presenter.SetBinding(
            DataGridColumnHeaderPresenter.CanUserFilterProperty,
            new Binding().From(Column, x => x.ActualCanUserFilter));
        presenter.SetBinding(
            DataGridColumnHeaderPresenter.OptionsVisibilityProperty,
            new Binding().From(Grid, x => x.ColumnHeaderOptionsVisibility));
        // The filter indicator is on whenever the column has any FilterState; null means off.
        presenter.SetBinding(
            DataGridColumnHeaderPresenter.IsFilteringProperty,
            new Binding()
            {
                Converter = CustomConverter.Create((value, targetType, parameter, culture) => value != null)
            }.From(Column, x => x.FilterState));
        presenter.Load();
        // The header is converted once here, not bound, so the result reflects Header at attach
        // time. A string becomes a trimmed, left-aligned TextBlock. An element that already sits
        // inside a ContentControl is taken out of it first, because a WPF element can only have
        // one logical parent.
        presenter.Content = new Func<DataGridColumn, object>(headerColumn =>
        {
            if (headerColumn.Header is FrameworkElement
                && (headerColumn.Header as FrameworkElement).Parent is ContentControl)
            {
                ((headerColumn.Header as FrameworkElement).Parent as ContentControl).Content = null;
            }
            return headerColumn.Header is string
                ? new TextBlock
                {
                    Text = headerColumn.Header as string,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    TextTrimming = TextTrimming.WordEllipsis
                }
                : headerColumn.Header;
        })(Column);
        Column.BindColumnHeaderPresenter(presenter);
        presenter.InvalidateVisualTree();
    }

    /// <summary>
    /// Does nothing when no presenter is attached. Otherwise handlers and bindings are removed
    /// before the presenter leaves the header panel, and its back-reference is cleared last.
    /// </summary>
    internal void DetachHeaderPresenter()
    {
        if (headerPresenter != null)
        {
            DataGridColumnHeaderPresenter presenter = headerPresenter;
            DetachHeaderPresenter(presenter);
            headerPresenter = null;
            Owner.ColumnsHeaderPanel.RemoveChild(presenter);
            presenter.nt = null;
        }
    }

    internal void DetachHeaderPresenter(DataGridColumnHeaderPresenter presenter)
    {
        // The grid's display-index-changed notification is raised before anything is unhooked.
        Grid.OnColumnDisplayIndexChanged(new DataGridColumnEventArgs(Column));
        presenter.Resized -= OnResized;
        presenter.Resizing -= OnResizing;
        presenter.AutoSized -= OnAutoSized;
        presenter.FilterChanged -= OnFilterChanged;
        presenter.FilterOpened -= OnFilterOpened;
        presenter.FilterLoading -= OnFilterLoading;
        presenter.ClearValue(DataGridColumnHeaderPresenter.IsFilteringProperty);
        presenter.ClearValue(DataGridColumnHeaderPresenter.CanUserResizeProperty);
        presenter.ClearValue(DataGridColumnHeaderPresenter.CanUserFilterProperty);
        presenter.Unload();
        Column.UnbindColumnHeaderPresenter(presenter);
    }

    public DataGridGroupColumnHeaderPresenter GetGroupHeaderPresenter(bool create)
    {
        if (groupHeaderPresenter == null && create)
        {
            // Built by the column's vm, marked as living in the grouping panel. Its remove button
            // is shown only while the grid allows grouping.
            groupHeaderPresenter = Column.vm();
            groupHeaderPresenter.IsInGroupingPanel = true;
            groupHeaderPresenter.SetBinding(
                DataGridColumnHeaderPresenter.RemoveButtonVisibilityProperty,
                new Binding().From(
                    Grid,
                    x => x.CanUserGroup,
                    CustomConverter.Create((value, targetType, parameter, culture) =>
                        ((bool)value) ? Visibility.Visible : Visibility.Collapsed)));
            InitializeGroupHeaderPresenter();
        }
        return groupHeaderPresenter;
    }

    private void InitializeGroupHeaderPresenter()
    {
        groupHeaderPresenter.nt = this;

        // A style already on the presenter is kept. The column's vn style is applied only when
        // none is set and vn returns one.
        if (groupHeaderPresenter.Style == null)
        {
            Style style = Column.vn();
            if (style != null)
            {
                groupHeaderPresenter.Style = style;
            }
        }

        // Unlike the column header, the group header content is bound to ActualGroupHeader through
        // a converter, so later changes flow through. The same string wrapping and parent
        // detaching is applied on each update.
        groupHeaderPresenter.SetBinding(
           ContentControl.ContentProperty,
           new Binding()
           {
               Converter = CustomConverter.Create((value, targetType, parameter, culture) =>
               {
                   if (value is FrameworkElement
                       && (value as FrameworkElement).Parent is ContentControl)
                   {
                       ((value as FrameworkElement).Parent as ContentControl).Content = null;
                   }
                   return value is string
                       ? new TextBlock
                       {
                           Text = value as string,
                           VerticalAlignment = VerticalAlignment.Center,
                           HorizontalAlignment = HorizontalAlignment.Left,
                           TextTrimming = TextTrimming.WordEllipsis
                       }
                       : value;
               })
           }.From(Column, x => x.ActualGroupHeader));

        // Background, foreground and border brush come from Owner.aoc, while border thickness and
        // the state brushes come from the grid itself.
        groupHeaderPresenter.SetBinding(Control.BackgroundProperty, Owner.aoc, dg => dg.Background);
        groupHeaderPresenter.SetBinding(Control.ForegroundProperty, Owner.aoc, dg => dg.Foreground);
        groupHeaderPresenter.SetBinding(Control.BorderBrushProperty, Owner.aoc, dg => dg.BorderBrush);
        groupHeaderPresenter.SetBinding(Control.BorderThicknessProperty, Grid, dg => dg.BorderThickness);

        groupHeaderPresenter.SetBinding(DataGridColumnHeaderPresenter.SelectedBackgroundProperty, Grid, dg => dg.SelectedBackground);
        groupHeaderPresenter.SetBinding(DataGridColumnHeaderPresenter.PressedBrushProperty, Grid, dg => dg.PressedBrush);
        groupHeaderPresenter.SetBinding(DataGridColumnHeaderPresenter.MouseOverBrushProperty, Grid, dg => dg.MouseOverBrush);
    }

    private void DetachGroupHeaderPresenter()
    {
        if (groupHeaderPresenter != null)
        {
            Owner.aoc.pq();
            groupHeaderPresenter.nt = null;
            groupHeaderPresenter = null;
        }
    }

    /// <summary>
    /// Builds a header that has no column, styled from grid.ColumnHeaderStyle. The grid is stored
    /// in Tag so the static handlers can find it. Both Resizing and Resized go to the same handler,
    /// so live dragging and the final size update LeadingColumnWidth alike.
    /// </summary>
    public static DataGridColumnHeaderPresenter CreateStandalonePresenter(C1DataGrid grid)
    {
        var presenter = new DataGridColumnHeaderPresenter();
        ApplyHeaderBindings(grid, null, presenter);
        presenter.Tag = grid;
        presenter.SetBinding(
            DataGridColumnHeaderPresenter.CanUserResizeProperty,
            new Binding().From(grid, x => x.CanUserResizeColumns));
        presenter.Resized += OnStandaloneResized;
        presenter.Resizing += OnStandaloneResized;
        presenter.AutoSized += OnStandaloneAutoSized;
        return presenter;
    }

    internal static void ApplyHeaderBindings(C1DataGrid grid, DataGridColumn column, DataGridColumnHeaderPresenter presenter)
    {
        Style style = column != null ? column.GetColumnHeaderPresenterStyle() : grid.ColumnHeaderStyle;
        if (style != null)
        {
            presenter.Style = style;
        }
        presenter.SetBinding(Control.BackgroundProperty, grid, dg => dg.HeaderBackground);
        presenter.SetBinding(Control.ForegroundProperty, grid, dg => dg.HeaderForeground);
        presenter.SetBinding(Control.BorderBrushProperty, grid, dg => dg.BorderBrush);
        presenter.SetBinding(DataGridColumnHeaderPresenter.SelectedBackgroundProperty, grid, dg => dg.SelectedBackground);
        presenter.SetBinding(DataGridColumnHeaderPresenter.PressedBrushProperty, grid, dg => dg.PressedBrush);
        presenter.SetBinding(DataGridColumnHeaderPresenter.MouseOverBrushProperty, grid, dg => dg.MouseOverBrush);
    }

    private static void OnStandaloneResized(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
    {
        C1DataGrid grid = (C1DataGrid)((DataGridColumnHeaderPresenter)sender).Tag;
        // Resizing is ignored while the group manager's aib is 0.
        if (grid.Model.GroupManager.aib == 0)
        {
            return;
        }
        grid.LeadingColumnWidth = new DataGridLength(e.NewValue);
    }

    private static void OnStandaloneAutoSized(object sender, EventArgs e)
    {
        ((C1DataGrid)((DataGridColumnHeaderPresenter)sender).Tag).LeadingColumnWidth = DataGridLength.Auto;
    }

    private void OnFilterChanged(object sender, C1.WPF.PropertyChangedEventArgs<DataGridFilterState> e)
    {
        try
        {
            // Filter and finalize-editing failures are swallowed so a rejected filter does not
            // escape the header's event. Any other exception still propagates.
            Grid.FilterBy(Column, e.NewValue, true);
        }
        catch (DataGridFilterException)
        {
        }
        catch (DataGridFinalizeEditingException)
        {
        }
    }

    /// <summary>
    /// Each drag step writes a pixel width to the column and reports it through are. OnResized does
    /// the same for the final width but reports through arf.
    /// </summary>
    private void OnResizing(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
    {
        Column.Width = new DataGridLength(e.NewValue);
        Owner.are(Column, e.NewValue);
    }

    private void OnResized(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
    {
        Column.Width = new DataGridLength(e.NewValue);
        Owner.arf(Column, e.NewValue);
    }

    private void OnAutoSized(object sender, EventArgs e)
    {
        // Goes through the setter, so the stored value is clamped up to MinWidth. The owner is
        // notified only if the length type at that moment is Auto or AutoStar.
        AutoWidth = 0;
        Column.Width = DataGridLength.Auto;
        Owner.aql();
        // The width reported to arf is read after the column has been switched to Auto and aql has
        // run.
        Owner.arf(Column, Column.nt.AutoWidth);
    }

    private void OnFilterOpened(object sender, DataGridColumnValueEventArgs<IDataGridFilter> e)
    {
        Owner.mu(e);
    }

    private void OnFilterLoading(object sender, DataGridColumnEditableValueEventArgs<IDataGridFilter> e)
    {
        Owner.mv(e);
    }

    public void Refresh()
    {
        // The column is refreshed first, then the header presenter if one exists; the group header
        // presenter is not touched.
        Column.ni();
        if (headerPresenter != null)
        {
            headerPresenter.ni();
        }
    }

    public void UpdateMouseOver()
    {
        Column.UpdateMouseOver();
        if (headerPresenter != null)
        {
            headerPresenter.UpdateMouseOver();
        }
        if (groupHeaderPresenter != null)
        {
            groupHeaderPresenter.UpdateMouseOver();
        }
    }

    /// <summary>
    /// Each flag skips one stage. Presenters are detached first, then the view is removed through
    /// apw, and finally the layout calls apv and aql run.
    /// </summary>
    internal void Remove(bool updateLayout = true, bool detachPresenters = true, bool removeFromView = true)
    {
        if (detachPresenters)
        {
            DetachGroupHeaderPresenter();
            DetachHeaderPresenter();
        }
        if (removeFromView)
        {
            Owner.apw(this);
        }
        if (updateLayout)
        {
            Owner.apv(this);
            Owner.aql();
        }
    }

    /// <summary>
    /// Adapts CreateHeaderPresenter to the UIElement factory that bjh takes in GetHeaderPresenter.
    /// </summary>
    private UIElement CreateHeaderElement()
    {
        return CreateHeaderPresenter();
    }
}
