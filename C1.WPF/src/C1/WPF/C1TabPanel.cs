/*
 * Lays out the tab headers of an owning C1TabControl in one row or column, in the order given by
 * the owner's tab ranking; neighbouring headers overlap by up to Overlap. The first pinnedTabCount
 * ranks are always placed first. The rest start at the scroll offset held in SelectedRank, so
 * headers before that offset are scrolled out of view. MeasureOverride flags which headers start
 * inside the available space and sums their sizes. ArrangeOverride builds a LayoutResult with
 * SetVisibleItems, may step the offset back to fill free space, arranges the headers, sets their
 * z-order and reports the shown headers to the owner in screen order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Represents a TabPanel class. This class is used by <see cref="C1TabControl"/>.
    /// </summary>
    public class C1TabPanel : Panel
    {
        /// <summary>
        /// Raised from ArrangeOverride when the number of placed headers changes.
        /// </summary>
        internal event EventHandler LayoutChanged;

        #region Properties

        #region Orientation dependency property
        /// <summary>
        /// Gets or sets the orientation in which the <see cref="C1TabPanel"/> content is arranged
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1TabPanel.Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), 
            typeof(C1TabPanel), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            Orientation oldValue = (Orientation)e.OldValue;
            if ((Orientation)e.NewValue != oldValue)
            {                
                panel.InvalidateMeasure();                
            }
        }
        #endregion        

        #region Overlap dependency property        
        internal int Overlap
        {
            get { return (int)GetValue(OverlapProperty); }
            set { SetValue(OverlapProperty, value); }
        }

        /// <summary>
        /// Amount by which each header is drawn over its neighbour; CalculateOverlap caps it before
        /// layout uses it.
        /// </summary>
        internal static readonly DependencyProperty OverlapProperty =
            DependencyProperty.Register("Overlap", typeof(int), typeof(C1TabPanel), 
            new PropertyMetadata(OnOverlapPropertyChanged));

        private static void OnOverlapPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            int oldValue = (int)e.OldValue;
            if ((int)e.NewValue != oldValue)
            {
                panel.InvalidateMeasure();                
            }
        }
        #endregion
        
        #region OverlapDirection dependency property
        internal C1TabPanelOverlapDirection OverlapDirection
        {
            get { return (C1TabPanelOverlapDirection)GetValue(OverlapDirectionProperty); }
            set { SetValue(OverlapDirectionProperty, value); }
        }

        /// <summary>
        /// Chooses which neighbour is drawn on top where headers overlap; UpdateZIndex applies it.
        /// </summary>
        internal static readonly DependencyProperty OverlapDirectionProperty =
            DependencyProperty.Register("OverlapDirection", typeof(C1TabPanelOverlapDirection), 
            typeof(C1TabPanel), new PropertyMetadata(C1TabPanelOverlapDirection.Left, OnOverlapDirectionPropertyChanged));

        private static void OnOverlapDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            C1TabPanelOverlapDirection oldValue = (C1TabPanelOverlapDirection)e.OldValue;
            if ((C1TabPanelOverlapDirection)e.NewValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }
        #endregion
        
        /// <summary>
        /// Number of ranked headers placed by the last arrange, pinned ones included.
        /// </summary>
        internal int VisibleCount { get; set; }
        internal List<object> Entries { get; set; }
                
        /// <summary>
        /// Supplies the items, selection, pinned count and tab ranking that every layout pass
        /// reads; it is dereferenced without a null check, so it must be set before layout.
        /// </summary>
        internal C1TabControl owner;

        /// <summary>
        /// Top-left alignment keeps the panel at the size it reports rather than letting its parent
        /// stretch it.
        /// </summary>
        private void Init()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabPanel"/> class.
        /// </summary>
        public C1TabPanel()
        {
            Init();
        }
        #endregion

        #region SelectedRank property

        /// <summary>
        /// _itemOffset is the scroll offset among unpinned ranks used by the current layout;
        /// _itemOffsetPrev is the committed value that each arrange starts from.
        /// </summary>
        private int _itemOffset = 0;
        private int _itemOffsetPrev = 0;

        /// <summary>
        /// Called at the start of ArrangeOverride, so backward steps taken by an earlier arrange
        /// are undone unless SaveRank committed them.
        /// </summary>
        private void RestoreRank()
        {
            _itemOffset = _itemOffsetPrev;
        }

        internal void SaveRank()
        {
            _itemOffsetPrev = _itemOffset;
        }

        /// <summary>
        /// The setter accepts only a new value from 0 to Items.Count - 1, and it also commits that
        /// value, so the next arrange does not restore the old offset.
        /// </summary>
        internal int SelectedRank
        {
            get { return _itemOffset; }
            set
            {
                if (_itemOffset != value && (value >= 0 && value < owner.Items.Count))
                {
                    _itemOffset = value;
                    _itemOffsetPrev = value;
                    InvalidateArrange();
                }
            }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Measures headers in rank order and uses ContentVisible to flag whether each one starts
        /// inside size. A header starting at or past the edge is flagged hidden and not measured.
        /// Unpinned ranks before the offset are measured and flagged visible but do not move the
        /// position, because they are scrolled out of view. Headers that are not Visible never move
        /// the position.
        /// </summary>
        private void MakeChildrenVisible(Size size, double overlap)
        {
            Point offset = new Point();
            // first loop for non-overflowed items
            for (int n = 0; n < owner.pinnedTabCount; n++)
            {
                int index = owner.tabRanking.IndexFromRank(n);
                if (index == -1)
                    continue;
                C1TabItem c = Children[index] as C1TabItem;
                if ((Orientation == Orientation.Horizontal && offset.X >= size.Width) ||
                    (Orientation == Orientation.Vertical && offset.Y >= size.Height))
                {
                    c.ContentVisible = false;
                    continue;
                }
                c.ContentVisible = true;
                c.Measure(size);
                if (c.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                        offset.X += (c.DesiredSize.Width - overlap);
                    else
                        offset.Y += (c.DesiredSize.Height - overlap);
                }                
            }
            // second loop for overflowed items
            for (int n = owner.pinnedTabCount; n < owner.tabRanking.RankedCount; n++)
            {
                int index = owner.tabRanking.IndexFromRank(n);
                if (index == -1)
                    continue;
                C1TabItem c = Children[index] as C1TabItem;
                if ((Orientation == Orientation.Horizontal && offset.X >= size.Width) ||
                    (Orientation == Orientation.Vertical && offset.Y >= size.Height))
                {
                    c.ContentVisible = false;
                    continue;
                }
                c.ContentVisible = true;
                c.Measure(size);
                if (n >= SelectedRank + owner.pinnedTabCount)
                {
                    if (c.Visibility == Visibility.Visible)
                    {
                        if (Orientation == Orientation.Horizontal)
                            offset.X += (c.DesiredSize.Width - overlap);
                        else
                            offset.Y += (c.DesiredSize.Height - overlap);
                    }
                }
            }

            // The selected header is measured last, whatever its flag, so its DesiredSize is
            // current.
            if (owner.SelectedIndex != -1 && Children[owner.SelectedIndex] is C1TabItem)
                (Children[owner.SelectedIndex] as C1TabItem).Measure(size);
        }

        /// <summary>
        /// Measures the child elements of a C1TabPanel in anticipation of arranging them during the ArrangeOverride pass.
        /// </summary>
        /// <param name="availableSize">An upper limit Size that should not be exceeded.</param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;
            double length = 0;
            int visibleItems = 0;
            MakeChildrenVisible(availableSize, Overlap);

            // Only ranked children that are flagged visible and are Visible count toward the size.
            for (int n = 0; n < Children.Count; n++)
            {
                UIElement child = Children[n];
                if (owner.tabRanking.RankFromIndex(n) == -1 || (child as C1TabItem).ContentVisible == false 
                    || child.Visibility != Visibility.Visible)
                    continue;

                if (Orientation == Orientation.Horizontal)
                {
                    width += child.DesiredSize.Width;
                    height = Math.Max(height, child.DesiredSize.Height);
                } 
                else
                {
                    width = Math.Max(width, child.DesiredSize.Width);
                    height += child.DesiredSize.Height;
                }
                visibleItems++;
            }
            
            // The overlap is removed once between each pair of headers; for example, three 80-wide
            // tabs with an overlap of 10 need 240 - 20 = 220.
            length = visibleItems > 1 ? CalculateOverlap() * (visibleItems - 1) : 0;
            
            // Both results are capped at availableSize, and the main axis is kept at zero or more.
            if (Orientation == Orientation.Horizontal)
                return new Size(Math.Min(availableSize.Width, Math.Max(0, width - length)), Math.Min(availableSize.Height, height));
            return new Size(Math.Min(availableSize.Width, width), Math.Min(availableSize.Height, Math.Max(0, height - length)));
        }

        /// <summary>
        /// Clamps Overlap to zero or more and to half the smallest visible child along the main
        /// axis, so no header is more than half covered. For example, Overlap 30 with a 40-wide tab
        /// gives 20. Children that are not C1TabItem are still counted.
        /// </summary>
        private double CalculateOverlap()
        {
            double overlap = Math.Max(0, Overlap);

            foreach (UIElement child in Children)
            {
                C1TabItem tabItem = child as C1TabItem;
                if (tabItem != null)
                {
                    if (tabItem.ContentVisible == false)
                        continue;
                }
                if (child.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        overlap = Math.Min(overlap, child.DesiredSize.Width / 2);
                    }
                    else
                    {
                        overlap = Math.Min(overlap, child.DesiredSize.Height / 2);
                    }
                }
            }

            return overlap;
        }

        /// <summary>
        /// Fills out the C1TabPanel with children based on some rule set.
        /// </summary>
        /// <param name="finalSize">The final size</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            RestoreRank();

            LayoutResult arrangement = new LayoutResult(Children.Count);
            Dictionary<double, object> orderedHeaders;
            
            // When either dimension is zero, the empty result is kept, so every ranked header is
            // arranged at zero size.
            if (finalSize.Width > 0 && finalSize.Height > 0)
            {
                double overlapp = CalculateOverlap();
                bool recalculate = true;
                while (recalculate)
                {
                    recalculate = false;
                    arrangement = SetVisibleItems(finalSize, overlapp);

                    // the first overflowed item has changed, so the last visible item should be visible
                    if (arrangement.ArrangedCount < owner.tabRanking.RankedCount && SelectedRank > 0)
                    {
                        int lvItem = owner.tabRanking.IndexFromRank(SelectedRank + owner.pinnedTabCount - 1);
                        Size childSize = new Size();
                        if (lvItem != -1)
                        {
                            childSize = Children[lvItem].DesiredSize;
                        }
                        // When everything from the offset to the last rank fits, and the header
                        // just before the offset also fits in the space left, the offset steps
                        // back one and the layout is redone. This repeats until that header no
                        // longer fits or the offset reaches zero. ArrangedCount includes the
                        // pinned headers, so SelectedRank + ArrangedCount equals RankedCount
                        // exactly when the placed run reaches the end.
                        if (SelectedRank + arrangement.ArrangedCount == owner.tabRanking.RankedCount &&
                            ((Orientation == Orientation.Horizontal && finalSize.Width >= arrangement.UsedWidth + childSize.Width - overlapp) ||
                            (Orientation == Orientation.Vertical && finalSize.Height >= arrangement.UsedHeight + childSize.Height - overlapp)))
                        {
                            _itemOffset -= 1;
                            if (_itemOffset != -1)
                            {
                                // This is the header just brought back into view. Measure may have
                                // flagged it hidden, and SetVisibleItems stops at any hidden
                                // header, so it is flagged visible before the next pass.
                                int iCompensateVisibility = owner.tabRanking.IndexFromRank(_itemOffset + owner.pinnedTabCount);
                                (Children[iCompensateVisibility] as C1TabItem).ContentVisible = true;
                            }
                            recalculate = true;
                        }
                    }
                }
            }

            // Collects each placed header's item keyed by its leading edge, so sorting the keys
            // gives on-screen order; when two headers share an edge, the first child wins.
            orderedHeaders = new Dictionary<double, object>();
            // Iterating over all the children and arranging each visible one at its calculated position
            for (int n = 0; n < Children.Count; n++)
            {
                int rankIndex = owner.tabRanking.RankFromIndex(n);
                C1TabItem uiE = Children[n] as C1TabItem;
                // Headers flagged hidden are not arranged in this pass.
                if (!uiE.ContentVisible)
                    continue;

                // Unranked children get an empty rectangle. Ranked ones that did not fit keep the
                // default empty bounds in ItemBounds, and the size check leaves them out of
                // orderedHeaders.
                if (rankIndex == -1)
                {
                    uiE.Arrange(new Rect());
                }
                else
                {
                    uiE.Arrange(arrangement.ItemBounds[rankIndex]);
                    if (arrangement.ItemBounds[rankIndex].Width > 0 && arrangement.ItemBounds[rankIndex].Height > 0)
                    {
                        if (Orientation == Orientation.Horizontal)
                        {
                            if (!orderedHeaders.ContainsKey(arrangement.ItemBounds[rankIndex].Left))
                                orderedHeaders.Add(arrangement.ItemBounds[rankIndex].Left, owner.Items[n]);
                        }
                        else
                        {
                            if (!orderedHeaders.ContainsKey(arrangement.ItemBounds[rankIndex].Top))
                                orderedHeaders.Add(arrangement.ItemBounds[rankIndex].Top, owner.Items[n]);
                        }
                    }
                }
            }

            UpdateZIndex();

            // Listeners are told only when the count of placed headers changes.
            if (VisibleCount != arrangement.ArrangedCount)
            {
                VisibleCount = arrangement.ArrangedCount;
                RaiseLayoutChanged();
            }

            owner.SetVisibleItems(orderedHeaders.OrderBy(k => k.Key).Select(k => k.Value).ToList());            

            return new Size(Math.Max(0, arrangement.UsedWidth), Math.Max(0, arrangement.UsedHeight));
        }

        internal void RaiseLayoutChanged()
        {
            if (LayoutChanged != null)
            {
                LayoutChanged(this, EventArgs.Empty);
            }
        }

        // Gets the visible items and calculates the arrangement according to their desired sizes.
        private LayoutResult SetVisibleItems(Size s, double overlap)
        {
            // Places pinned ranks first, then unpinned ranks from the offset on. Each header gets
            // its rectangle at the current position, and the position then moves by its size minus
            // the overlap. The header is kept only if it is flagged visible and the moved position
            // is still within s; otherwise placement stops. Unranked slots count as placed but
            // take no space.
            LayoutResult a = new LayoutResult(Children.Count);
            Point offset = new Point();
            bool recalculate = false;

            for (int rank = 0; rank < owner.pinnedTabCount; rank++)
            {
                int index = owner.tabRanking.IndexFromRank(rank);
                if (index == -1)
                {
                    a.ArrangedCount += 1;
                    continue;
                }
                C1TabItem uie = Children[index] as C1TabItem;                
                Rect CurrentPosition = ArrangeInside(offset, uie);                
                if (uie.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                        offset.X += (uie.DesiredSize.Width - overlap);
                    else
                        offset.Y += (uie.DesiredSize.Height - overlap);
                }                

                // If a pinned header does not fit, recalculate makes the unpinned loop stop at
                // once, so no unpinned header is placed.
                if (uie.ContentVisible == false ||                    
                    (Orientation == Orientation.Horizontal && offset.X > s.Width) ||
                    (Orientation == Orientation.Vertical && offset.Y > s.Height))
                {
                    recalculate = true;
                    break;
                }
                a.ItemBounds[rank] = CurrentPosition;
                a.ArrangedCount += 1;
                if (uie.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        // offset already has the overlap subtracted, so adding it back gives the
                        // far edge of this header. For example, widths 100 and 120 with overlap 10
                        // give rectangles at 0 and 90 and a used width of 210.
                        a.UsedWidth = offset.X + overlap;
                        a.UsedHeight = Math.Max(a.UsedHeight, uie.DesiredSize.Height);
                    }
                    else
                    {
                        a.UsedWidth = Math.Max(a.UsedWidth, uie.DesiredSize.Width);
                        a.UsedHeight = offset.Y + overlap;
                    }
                }                
            }

            // Ranks between the pinned ones and the offset are skipped, because they are scrolled
            // out of view.
            for (int rank = SelectedRank + owner.pinnedTabCount; rank < owner.tabRanking.RankedCount; rank++)
            {
                if (recalculate)
                {
                    recalculate = false;
                    break;
                }
                int index = owner.tabRanking.IndexFromRank(rank);
                if (index == -1)
                {
                    a.ArrangedCount += 1;
                    continue;
                }
                C1TabItem uie = Children[index] as C1TabItem;
                Rect CurrentPosition = ArrangeInside(offset, uie);
                if (uie.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                        offset.X += (uie.DesiredSize.Width - overlap);
                    else
                        offset.Y += (uie.DesiredSize.Height - overlap);
                }                

                if (uie.ContentVisible == false ||
                    (Orientation == Orientation.Horizontal && offset.X > s.Width) ||
                    (Orientation == Orientation.Vertical && offset.Y > s.Height))
                    break;
                a.ItemBounds[rank] = CurrentPosition;
                a.ArrangedCount += 1;
                if (uie.Visibility == Visibility.Visible)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        a.UsedWidth = offset.X + overlap;
                        a.UsedHeight = Math.Max(a.UsedHeight, uie.DesiredSize.Height);
                    }
                    else
                    {
                        a.UsedWidth = Math.Max(a.UsedWidth, uie.DesiredSize.Width);
                        a.UsedHeight = offset.Y + overlap;
                    }
                }                
            }

            // Keep the used size positive
            if (a.UsedWidth < 0 || a.UsedHeight < 0)
            {
                a.UsedWidth = Math.Max(0, a.UsedWidth);
                a.UsedHeight = Math.Max(0, a.UsedHeight);
            }
            return a;
        }

        /// <summary>
        /// ItemBounds is indexed by rank, so the array, sized by the child count, must cover every
        /// rank.
        /// </summary>
        private class LayoutResult
        {           
            public LayoutResult(int numberOfItems) 
            {
                ItemBounds = new Rect[numberOfItems];
            }

            public Rect[] ItemBounds { get; private set; }
            public int ArrangedCount { get; set; }
            public double UsedWidth { get; set; }
            public double UsedHeight { get; set; }
        }
                
        /// <summary>
        /// This method can be used to calculate the right vertical and horizontal positions of an item inside the given space.
        /// </summary>
        /// <param name="position">The position at which the item starts.</param>
        /// <param name="child">The item in need of arrangement.</param>
        /// <returns>A rectangle that represents the proper arrangement for the item.</returns>
        private Rect ArrangeInside(Point position, UIElement child)
        {
            // Along the main axis the rectangle starts at position. Across it, the child's
            // alignment places it within the panel's DesiredSize; for example, a 24-high tab
            // centred in a 30-high panel moves down 3. Stretch takes the panel's full cross size.
            FrameworkElement feChild = child as FrameworkElement;            

            double height = child.DesiredSize.Height;
            double yOffset = position.Y;
            double width = child.DesiredSize.Width;
            double xOffset = position.X;

            if (feChild != null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    switch (feChild.VerticalAlignment)
                    {
                        case VerticalAlignment.Center:
                            yOffset += (this.DesiredSize.Height - child.DesiredSize.Height) / 2;
                            break;
                        case VerticalAlignment.Bottom:
                            yOffset += (this.DesiredSize.Height - child.DesiredSize.Height);
                            break;
                        case VerticalAlignment.Stretch:
                            height = this.DesiredSize.Height;
                            break;
                        case VerticalAlignment.Top:
                            break;
                    }
                }
                else
                {
                    switch (feChild.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Center:
                            xOffset += (this.DesiredSize.Width - child.DesiredSize.Width) / 2;
                            break;
                        case HorizontalAlignment.Right:
                            xOffset += (this.DesiredSize.Width - child.DesiredSize.Width);
                            break;
                        case HorizontalAlignment.Stretch:
                            width = this.DesiredSize.Width;
                            break;
                        case HorizontalAlignment.Left:
                            break;
                    }
                }
            }
            // Ceiling rounds the origin up to a whole pixel, while width and height stay as
            // measured.
            return new Rect(Math.Ceiling(xOffset), Math.Ceiling(yOffset), width, height);
        }

        /// <summary>
        /// Sets the z-indexes of the children according to the value of the <see cref="OverlapDirection"/> property.
        /// </summary>
        private void UpdateZIndex()
        {
            if (Children.Count == 0)
                return;
            // With no selection, the first child is treated as selected.
            int selectedIndex = owner.SelectedIndex;
            if (selectedIndex == -1)
                selectedIndex = 0;
            int rSelectedIndex = owner.tabRanking.RankFromIndex(selectedIndex);

            switch (OverlapDirection)
            {
                // Right gives lower ranks a higher z-index, so each header covers the one after
                // it; Left does the reverse.
                case C1TabPanelOverlapDirection.Right:
                    for (int i = 0; i < owner.tabRanking.RankedCount; i++)
                    {
                        int itemIndex = owner.tabRanking.IndexFromRank(i);
                        Panel.SetZIndex(Children[itemIndex], Children.Count - i);
                    }
                    break;
                case C1TabPanelOverlapDirection.Left:
                    for (int i = 0; i < owner.tabRanking.RankedCount; i++)
                    {
                        int itemIndex = owner.tabRanking.IndexFromRank(i);
                        Panel.SetZIndex(Children[itemIndex], i);
                    }
                    break;
                // The z-index rises toward the selected rank from both sides; for example, five
                // children with the selected header at rank 2 give ranks 0 to 4 the values 3, 4,
                // 5, 4, 3.
                case C1TabPanelOverlapDirection.RightLeftFromSelected:
                    for (int i = 0; i < rSelectedIndex; i++)
                    {
                        int itemIndex = owner.tabRanking.IndexFromRank(i);
                        Panel.SetZIndex(Children[itemIndex], Children.Count - rSelectedIndex + i);
                    }
                    for (int i = rSelectedIndex; i < owner.tabRanking.RankedCount; i++)
                    {
                        int itemIndex = owner.tabRanking.IndexFromRank(i);
                        Panel.SetZIndex(Children[itemIndex], Children.Count - i + rSelectedIndex);
                    }
                    break;
            }            
            // The selected header always ends with a z-index equal to the child count.
            Panel.SetZIndex(Children[selectedIndex], Children.Count);
        }

        #endregion        

    }
}
