/*
 * Draws the row header column of the grid: headers for frozen top rows, frozen bottom rows and the
 * rows in view. MeasureOverride computes the visible row range from the scroll manager's clamped
 * anchor, removes header presenters outside it, then measures frozen headers and headers in the
 * visible range and adds up their heights. The indices kept from measure set z-order in
 * ArrangeOverride, where scrolled headers are clipped between the frozen top and bottom areas. All
 * data comes from the shared GridContext, which must be assigned before layout runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    public class DataGridRowsHeaderPanel : RecyclingPanel
    {
        /// <summary>
        /// Cached on first request so that the factory is called at most once while it returns a
        /// peer.
        /// </summary>
        private AutomationPeer _automationPeer;
        internal GridContext Context { get; set; }

        /// <summary>
        /// Creates automation peer by delegating it to the owner grid.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
            {
                _automationPeer = C1DataGrid.AutomationPeerFactory.CreateElementAutomationPeer(this, typeof(DataGridRowsHeaderPanel), "DataGridRowsHeaderPanel");
            }

            return _automationPeer ?? base.OnCreateAutomationPeer();
        }

        public C1DataGrid DataGrid
        {
            get { return Context.Grid; }
        }

        /// <summary>
        /// Filled by the shared visible ranges, not by this panel; MeasureOverride reads its bounds
        /// to pick the headers to measure.
        /// </summary>
        private KeyRangeIndex<DataGridRow> VisibleRowRange { get { return Context.VisibleRanges.RowRange; } }

        public DataGridRowsHeaderPanel()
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
            // Clips to the panel's own bounds, with no margins, unlike the column header panel.
            this.Clip = new RectangleGeometry { Rect = new Rect(0, 0, desired.Width, desired.Height) };
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Context == null)
            {
                return new Size();
            }
       
            if (!double.IsInfinity(availableSize.Height))
            {
                // Height left for rows once the corner header's height is taken out, never
                // negative; for example, 400 with a 30 corner leaves 370.
                var y = Math.Max(0, availableSize.Height - Context.GetCornerPresenterHeight());
                double dstart;
                int start, end;
                var vr = Context.ScrollManager.ClampedAnchor;
                switch (vr.RowDirection)
                {
                    // Growing down, the range begins at the anchor row and ends at the row one
                    // viewport height below the anchor's top.
                    case VisibleIndicesGrowDirection.Down:
                        var top = Context.ScrollManager.GetRowOffset(vr.RowIndex) - vr.RowOffset;
                        start = vr.RowIndex;
                        end = Context.ScrollManager.GetRowIndexAtOffset(top + y, out dstart);
                        break;

                    // Otherwise the anchor row is the last one, and the first is found one
                    // viewport height above its bottom.
                    default:
                        var bottom = Context.ScrollManager.GetRowOffset(vr.RowIndex + 1) + vr.RowOffset;
                        end = vr.RowIndex;
                        start = Context.ScrollManager.GetRowIndexAtOffset(bottom - y, out dstart);
                        break;
                }

                // Removes headers for rows outside the computed range before anything is measured;
                // frozen rows stay.
                Freeze(start, end, false);
            }

            var desiredHeight = 0d;

            var viewModel = Context.Model;
            var model = viewModel.Rows;
            var modelCount = model.Count;

            // Frozen top rows are the first FrozenTopRowsCount rows of the model; each visible one
            // is measured at its total height and adds that height to the desired height.
            for (var i = 0; i < viewModel.FrozenTopRowsCount; ++i)
            {
                var rowHeader = model[i];
                if (rowHeader.IsVisible(false))
                {
                    var header = rowHeader.RowHeader;
                    header.GetOrCreateRowHeaderPresenter(true).Measure(new Size(double.PositiveInfinity, header.GetTotalHeight()));
                    desiredHeight += header.GetTotalHeight();
                }
            }
            // Frozen bottom rows are the last FrozenBottomRowsCount rows of the model, handled the
            // same way.
            for (var i = modelCount - viewModel.FrozenBottomRowsCount; i < modelCount; ++i)
            {
                var rowHeader = model[i];
                if (rowHeader.IsVisible(false))
                {
                    var header = rowHeader.RowHeader;
                    header.GetOrCreateRowHeaderPresenter(true).Measure(new Size(double.PositiveInfinity, header.GetTotalHeight()));
                    desiredHeight += header.GetTotalHeight();
                }
            }

            // Clamps the shared range into the model; for example, MinKey 5 and MaxKey 40 with 30
            // rows give 5 and 29, and an empty model gives 0 for both.
            _firstIndex = Math.Max(0, Math.Min(VisibleRowRange.MinKey, modelCount - 1));
            _lastIndex = Math.Max(0, Math.Min(VisibleRowRange.MaxKey, modelCount - 1));
            if (modelCount > 0)
            {
                // Second cleanup over the clamped range; this one also measures every non-header
                // child at zero size.
                Freeze(_firstIndex, _lastIndex, true);

                for (var i = _firstIndex; i <= _lastIndex; ++i)
                {
                    var rowHeader = model[i];
                    if (rowHeader.IsVisible(false))
                    {
                        var header = rowHeader.RowHeader;
                        header.GetOrCreateRowHeaderPresenter(true).Measure(new Size(double.PositiveInfinity, header.GetTotalHeight()));
                        desiredHeight += header.GetTotalHeight();
                    }
                }
            }
            else
            {
                // With no rows, every row header presenter except row presenters is removed.
                RemoveInvisible();
            }

            // Width is whatever is offered; height is the summed header heights capped at the
            // available height.
            Size desired = new Size(availableSize.Width, Math.Min(desiredHeight, availableSize.Height));
            return desired;
        }

        private void Freeze(int start, int end, bool measure)
        {
            // Iterates over a copy because RemoveChild changes Children during the loop.
            foreach (var child in new List<UIElement>(TypedCollectionWrapperExtensions.GetTypedUIElementCollectionWrapper(Children)))
            {
                var presenter = child as DataGridRowHeaderPresenter;
                if (presenter != null)
                {
                    if (presenter.IsRowPresenter)
                    {
                        continue;
                    }

                    // Presenters with no row content are always removed, unlike the corner header
                    // in the column panel.
                    if (presenter.Content == null)
                    {
                        RemoveChild(presenter);
                        continue;
                    }

                    var row = presenter.Content.Row;
                    var rowIndex = row.Index;
                    // By operator precedence a header is removed if it is out of range and not
                    // frozen, or if its row is not visible.
                    if ((rowIndex < start || rowIndex > end) && !row.IsFrozen(rowIndex) || !row.IsVisible(false))
                    {
                        RemoveChild(presenter);
                        continue;
                    }
                }
                else
                {
                    // Children that are not row header presenters are measured at zero size only
                    // in the cleanup pass that follows range measuring.
                    if (measure)
                    {
                        child.Measure(new Size(0, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Removes all row header presenters except those flagged IsRowPresenter; other children
        /// are left untouched.
        /// </summary>
        private void RemoveInvisible()
        {
            foreach (var child in new List<UIElement>(TypedCollectionWrapperExtensions.GetTypedUIElementCollectionWrapper(Children)))
            {
                var presenter = child as DataGridRowHeaderPresenter;
                if (presenter != null)
                {
                    if (presenter.IsRowPresenter)
                    {
                        continue;
                    }
                    RemoveChild(presenter);
                    continue;
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Context == null)
            {
                return finalSize;
            }

            // Scrolled headers are clipped to the band between the frozen top height and the panel
            // height minus the frozen bottom height.
            var clipMaxY = finalSize.Height - Context.ScrollManager.FrozenBottomHeight;
            var clipMinY = Context.ScrollManager.FrozenTopHeight;

            foreach (var child in Children)
            {
                var headerPresenter = child as DataGridRowHeaderPresenter;
                if (headerPresenter != null)
                {
                    var rowHeader = headerPresenter.Content;
                    if (rowHeader != null)
                    {
                        // Z-order puts frozen bottom headers above frozen top ones, and both above
                        // scrolled headers, which are never clipped.
                        if (rowHeader.Row.IsFrozenBottom)
                        {
                            Panel.SetZIndex(headerPresenter, 1000);
                            headerPresenter.Clip = null;
                        }
                        else if (rowHeader.Row.IsFrozenTop)
                        {
                            Panel.SetZIndex(headerPresenter, 999);
                            headerPresenter.Clip = null;
                        }
                        else
                        {
                            // Rows nearer the top get higher z-order; with _firstIndex 10, row 10
                            // gets 998 and row 12 gets 996.
                            Panel.SetZIndex(headerPresenter, 998 - (rowHeader.Row.Index - _firstIndex));
                            ClipPresenterHorizontally(headerPresenter, finalSize.Width, rowHeader.GetTotalHeight(), clipMinY, clipMaxY, rowHeader.RowsHeaderWidth);
                        }

                        // RowsHeaderWidth is used as the header's y offset; presenters with no
                        // content are not arranged.
                        headerPresenter.Arrange(new Rect(0, rowHeader.RowsHeaderWidth, finalSize.Width, rowHeader.GetTotalHeight()));
                    }
                }
            }
            return finalSize;
        }

        /// <summary>
        /// Start at -1 and are set by MeasureOverride; ArrangeOverride reads _firstIndex as the
        /// base for z-order.
        /// </summary>
        private int _firstIndex = -1;
        private int _lastIndex = -1;
    }
}
