/*
 * Draws the column header row of the grid: the top-left corner header, an optional vertical
 * freezing separator, and one header presenter for each column in view. MeasureOverride derives
 * the range of visible column indices from the scroll manager's clamped anchor, drops presenters
 * outside that range, and then measures headers from the anchor until the available width is
 * filled. It repeats that pass until the rows panel accepts the reached x position.
 * ArrangeOverride resolves column widths through the rows panel, places each header, and sets
 * z-order and clipping so scrolled headers stay between the separator and the right frozen area.
 * All state comes from the shared GridContext, which must be assigned before layout runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    public class DataGridColumnsHeaderPanel : RecyclingPanel
    {
        /// <summary>
        /// Cached on first request so that the factory is called at most once while it returns a
        /// peer.
        /// </summary>
        private AutomationPeer _automationPeer;
        /// <summary>
        /// Created lazily in MeasureOverride only when the grid has freezing, and reset to null by
        /// ClearChildren so that the next measure creates it again.
        /// </summary>
        private DataGridVerticalFreezingSeparatorPresenter _freezingSeparatorPresenter;
        /// <summary>
        /// Header presenter with no column content, found by its null Content; it fills the
        /// row-header width at the left edge and is kept by Freeze.
        /// </summary>
        private DataGridColumnHeaderPresenter _cornerPresenter;

        internal GridContext Context { get; set; }

        /// <summary>
        /// Creates automation peer by delegating it to the owner grid.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
            {
                _automationPeer = C1DataGrid.AutomationPeerFactory.CreateElementAutomationPeer(this, typeof(DataGridColumnsHeaderPanel), "DataGridColumnsHeaderPanel");
            }

            // Falls back to the default WPF peer if the grid's factory gives none; a null result
            // is not cached, so the factory is asked again next time.
            return _automationPeer ?? base.OnCreateAutomationPeer();
        }

        public C1DataGrid DataGrid
        {
            get 
            {
                // Unlike Model, this reads Context without a null check, so it throws until
                // Context is assigned.
                return Context.Grid;
            }
        }

        internal DataGridModel Model
        {
            get
            {
                return Context != null ? Context.Model : null;
            }
        }

        internal KeyRangeIndex<DataGridColumn> ColumnItems { get { return Context.VisibleRanges.ColumnItems; } }

        public DataGridRowsPanel Panel
        {
            get
            {
                return Context.RowsPanel;
            }
        }

        /// <summary>
        /// Read again on every access, so each measure pass sees the anchor the scroll manager
        /// holds at that moment.
        /// </summary>
        private GeneratorAnchor ClampedAnchor
        {
            get
            {
                return Context.ScrollManager.ClampedAnchor;
            }
        }

        public double ClipTopMargin
        {
            get { return (double)GetValue(ClipTopMarginProperty); }
            set { SetValue(ClipTopMarginProperty, value); }
        }

        public static readonly DependencyProperty ClipTopMarginProperty =
            DependencyProperty.Register("ClipTopMargin", typeof(double), typeof(DataGridColumnsHeaderPanel), new PropertyMetadata(0.0));

        public double ClipBottomMargin
        {
            get { return (double)GetValue(ClipBottomMarginProperty); }
            set { SetValue(ClipBottomMarginProperty, value); }
        }

        public static readonly DependencyProperty ClipBottomMarginProperty =
            DependencyProperty.Register("ClipBottomMargin", typeof(double), typeof(DataGridColumnsHeaderPanel), new PropertyMetadata(0.0));

        public DataGridColumnsHeaderPanel()
        {
            SetupEvents();
        }

        private void SetupEvents()
        {
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object s, SizeChangedEventArgs e)
        {
            var desired = e.NewSize;
            // The clip reaches ClipTopMargin above the panel and ClipBottomMargin below it; for
            // example, height 30 with margins 5 and 2 gives a rect from y = -5 with height 37.
            this.Clip = new RectangleGeometry { Rect = new Rect(0, -ClipTopMargin, desired.Width, desired.Height + ClipTopMargin + ClipBottomMargin) };
        }


        internal override void ClearChildren()
        {
            // Only the base class empties Children, so the cached references are dropped here to
            // stop MeasureOverride from reusing presenters that are no longer children.
            base.ClearChildren();

            _freezingSeparatorPresenter = null;
            _cornerPresenter = null;
        }

        internal void InvalidateColumnMeasure(ColumnView column)
        {
            foreach (var child in Children)
            {
                var presenter = child as DataGridColumnHeaderPresenter;
                if (presenter != null && presenter.Content == column)
                {
                    presenter.InvalidateMeasure();
                }
            }
            // The panel itself is invalidated too, so MeasureOverride runs again and recomputes
            // AutoWidth and the reached x; InvalidateColumnArrange below leaves the panel's own
            // layout as it is.
            this.InvalidateMeasure();
        }

        internal void InvalidateColumnArrange(ColumnView column)
        {
            foreach (var child in Children)
            {
                var presenter = child as DataGridColumnHeaderPresenter;
                if (presenter != null && presenter.Content == column)
                {
                    presenter.InvalidateArrange();
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Context == null)
            {
                return new Size();
            }

            var scrollManager = Context.ScrollManager;
            // Only the width comes from this panel; the height the rows panel gave the scroll
            // manager is kept.
            scrollManager.AvailableSize = new Size(availableSize.Width, Context.ScrollManager.AvailableSize.Height);
            double availableHeight;
            GeneratorAnchor anchor;
            double startX;
            // Loops until the rows panel's CanAdvanceHorizontally accepts startX, so a pass is
            // rerun whenever that check fails for the current anchor.
            do
            {
                availableHeight = availableSize.Height;
                anchor = ClampedAnchor;
                startX = anchor.ColumnOffset;
                if (!double.IsInfinity(availableSize.Width))
                {
                    // Width left for data columns once the extended row-header area is taken out,
                    // never negative; for example, 500 available with 60 for headers leaves 440.
                    var x = Math.Max(0, availableSize.Width - Context.GetRowHeaderExtendedWidth());
                    double dstart;
                    int start, end;
                    var vr = ClampedAnchor;
                    switch (vr.ColumnDirection)
                    {
                        // Growing right, the range begins at the anchor column and ends at the
                        // column found one viewport width past the anchor's left edge.
                        case VisibleIndicesGrowDirection.Right:
                            var left = Context.ScrollManager.GetColumnOffset(vr.ColumnIndex) - vr.ColumnOffset;
                            start = vr.ColumnIndex;
                            end = Context.ScrollManager.GetColumnIndexAtOffset(left + x, out dstart);
                            break;

                        // Otherwise the anchor column is the last one, and the first is found one
                        // viewport width to the left of its right edge.
                        default:
                            var right = Context.ScrollManager.GetColumnOffset(vr.ColumnIndex + 1) + vr.ColumnOffset;
                            end = vr.ColumnIndex;
                            start = Context.ScrollManager.GetColumnIndexAtOffset(right - x, out dstart);
                            break;
                    }
                    // Removes presenters for columns outside the computed range before new ones
                    // are measured; frozen columns stay.
                    Freeze(start, end, false);
                }
                // Rebuilt on every pass from the columns this loop reaches, so MinKey and MaxKey
                // always describe the last pass.
                ColumnItems.Clear();

                if (_cornerPresenter == null)
                {
                    _cornerPresenter = ColumnView.CreateStandalonePresenter(this.DataGrid);
                    Children.Add(_cornerPresenter);
                }
                ShowElement(_cornerPresenter);
                var rowHeaderWidth = Context.GetRowHeaderWidth();

                // Measured with unlimited height so that the corner presenter reports its natural
                // height.
                _cornerPresenter.Measure(new Size(rowHeaderWidth, double.PositiveInfinity));
                // The corner header takes the row-header width, so column headers begin after it.
                startX += rowHeaderWidth;

                if (Context.Grid.HasFreezing)
                {
                    if (_freezingSeparatorPresenter == null)
                    {
                        _freezingSeparatorPresenter = Context.GetSeparatorPresenter();
                        Children.Add(_freezingSeparatorPresenter);
                    }
                    ShowElement(_freezingSeparatorPresenter);
                    _freezingSeparatorPresenter.Measure(new Size(Context.Model.VerticalFreezingSeparatorWidth, double.PositiveInfinity));                   
                    startX += Context.Model.VerticalFreezingSeparatorWidth;
                }
                else if (_freezingSeparatorPresenter != null)
                {
                    // Hidden rather than removed, so the same presenter is reused if freezing is
                    // turned back on.
                    HideElement(_freezingSeparatorPresenter);
                }

                // Measure columns
                foreach (var columnView in Context.GetVisibleColumns(anchor.ColumnIndex, anchor.ColumnDirection))
                {
                    ColumnItems.Add(columnView.Column);
                    var presenter = columnView.GetHeaderPresenter(true);
                    if (presenter != null)
                    {
                        presenter.Measure(new Size(columnView.ComputedWidth, availableSize.Height));
                        // AutoWidth only grows: it keeps the widest desired width any header has
                        // reported.
                        columnView.AutoWidth = Math.Max(columnView.AutoWidth, presenter.DesiredSize.Width);
                    }
                    startX += columnView.EffectiveWidth;
                    // Stops once the headers reach the right edge; columns beyond it get no
                    // presenter in this pass.
                    if (startX >= availableSize.Width)
                    {
                        break;
                    }
                }
            }
            while (!Panel.CanAdvanceHorizontally(startX));
            // Final cleanup over the range actually measured: removes headers outside it and
            // measures each column presenter at zero size so that it takes no space.
            Freeze(ColumnItems.MinKey, ColumnItems.MaxKey, true);
            // Width is the reached x capped at the available width; height is the available height
            // from the last pass.
            return new Size(Math.Min(availableSize.Width, startX), availableHeight);
        }

        private void Freeze(int start, int end, bool measure)
        {
            // Iterates over a copy because RemoveChild changes Children during the loop.
            foreach (var child in new List<UIElement>(TypedCollectionWrapperExtensions.GetTypedUIElementCollectionWrapper(Children)))
            {
                var presenter = child as DataGridColumnHeaderPresenter;
                if (presenter != null)
                {
                    if (!presenter.IsColumnPresenter)
                    {
                        if (presenter.Content != null)
                        {
                            var column = presenter.Content.Column;
                            var columnIndex = column.ColumnIndex;
                            // By operator precedence a header is removed if it is out of range and
                            // not frozen, or if its column is not Visible; a collapsed frozen
                            // column is removed too.
                            if ((columnIndex < start || columnIndex > end) && !column.IsFrozen || column.Visibility != Visibility.Visible)
                            {
                                RemoveChild(presenter);
                            }
                        }
                    }
                    else if (measure)
                    {
                        // Only presenters flagged IsColumnPresenter reach this branch; they are
                        // measured at zero size, and headers with null content, such as the
                        // corner, are kept.
                        presenter.Measure(new Size(0, 0));
                    }
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Context == null)
            {
                return finalSize;
            }

            // Widths and column offsets must be resolved for this viewport width before
            // ResizeWidth and Width are read below.
            Context.ScrollManager.ViewportSize = new Size(finalSize.Width, Context.ScrollManager.ViewportSize.Height);
            Panel.ResolveColumnWidths();
            Panel.ArrangeColumnOffsets();

            var headerRegularWidth = Context.GetRowHeaderWidth();
            
            // Full header span: row header, both frozen areas, separator and all scrollable
            // columns, capped below at the panel width.
            var headerExtendedWidth = headerRegularWidth + Context.ScrollManager.FrozenLeftWidth + Context.ScrollManager.FrozenRightWidth + Context.Model.VerticalFreezingSeparatorWidth + Context.ScrollManager.ColumnsTotalWidth;
            
            // Limit the headerExtendedWidth to the available width
            headerExtendedWidth = Math.Min(finalSize.Width, headerExtendedWidth);
            
            // The separator sits right after the row header and the left frozen columns, and
            // scrolled headers are clipped so they show only to its right.
            var separatorStartX = Context.ScrollManager.FrozenLeftWidth + headerRegularWidth;            
            var separatorEndX = separatorStartX + Context.Model.VerticalFreezingSeparatorWidth;
            // Right clip edge for scrolled headers, leaving room for the right frozen columns at
            // the end of the span.
            var clipMaxX = headerExtendedWidth - Context.ScrollManager.FrozenRightWidth;

            foreach (var child in Children)
            {
                var headerPresenter = child as DataGridColumnHeaderPresenter;
                if (headerPresenter != null)
                {
                    if (!headerPresenter.IsColumnPresenter)
                    {
                        var columnHeader = headerPresenter.Content;
                        if (columnHeader != null)
                        {
                            // ResizeWidth is used as the header's x offset after the row header.
                            double columnStartX = headerRegularWidth + columnHeader.ResizeWidth;
                            var columnWidth = columnHeader.Width;
                            
                            if (columnHeader.Column.IsFrozen)
                            {
                                // Frozen headers are drawn above every scrolled header and are
                                // never clipped.
                                System.Windows.Controls.Panel.SetZIndex(headerPresenter, 1000);
                                headerPresenter.Clip = null;
                            }
                            else
                            {
                                // Earlier columns get higher z-order; with MinKey 3, display index
                                // 3 gets 999 and index 5 gets 997, so a left header is drawn over
                                // the one to its right.
                                System.Windows.Controls.Panel.SetZIndex(headerPresenter, 999 - (columnHeader.Column.DisplayIndex - ColumnItems.MinKey));
                                ClipPresenterVertically(headerPresenter, columnWidth, finalSize.Height, separatorEndX, clipMaxX, columnStartX);
                            }
                            
                            headerPresenter.Arrange(new Rect(columnStartX, 0, columnWidth, finalSize.Height));
                        }
                        else
                        {
                            // Corner presenter
                            System.Windows.Controls.Panel.SetZIndex(headerPresenter, 1000 + 1);
                            // The corner presenter gets z-order 1001, above frozen headers, and
                            // the row-header width at x = 0.
                            headerPresenter.Arrange(new Rect(0, 0, headerRegularWidth, finalSize.Height));
                        }
                    }
                    else
                    {
                        // Column presenters are placed at the panel's right edge with width 100,
                        // starting at the boundary of the area it arranges.
                        headerPresenter.Arrange(new Rect(finalSize.Width, 0, 100, finalSize.Height));
                    }
                }

                var separatorPresenter = child as DataGridVerticalFreezingSeparatorPresenter;
                if (separatorPresenter != null)
                {
                    // The separator is as tall as the panel and starts at separatorStartX, between
                    // the left frozen columns and the scrolled ones.
                    separatorPresenter.Arrange(new Rect(separatorStartX, 0, Context.Model.VerticalFreezingSeparatorWidth, finalSize.Height));
                }
            }
            return finalSize;
        }
    }
}
