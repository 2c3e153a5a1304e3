/*
 * Lays out children around a centre as equal wedges of the sweep between StartAngle and EndAngle.
 * ArrangeItems orders children by DisplayIndex and pads empty slots. It gives each child without
 * an explicit Angle the next slot angle, then either rotates a radius-long strip about the centre
 * or places the child at half radius. For C1RadialMenuItem children it also writes the arc
 * geometry their templates use. For every arranged child it sets ArcSegmentDefinition, and sets
 * ArcThickness from values read off the owning ItemsControl.
 */
namespace C1.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    [System.ComponentModel.LicenseProvider]
    public partial class C1RadialPanel : System.Windows.Controls.Panel
    {
        /// <summary>
        /// When true, arrange writes each computed angle back into the Angle attached property of
        /// children that are not menu items; on later passes those children then count as
        /// explicitly positioned.
        /// </summary>
        bool explicitAngles;
        ItemsControl itemsOwner;
        C1RadialMenu ownerMenu;
        public bool SetExplicitAngles
        {
            get
            {
                return explicitAngles;
            }
            set
            {
                explicitAngles = value;
            }
        }
        /// <summary>
        /// <see cref="ArcRelativeRadiusProperty"/>
        /// </summary>
        public static double GetArcRelativeRadius(DependencyObject obj)
        {
            return (double)obj.GetValue(ArcRelativeRadiusProperty);
        }
        /// <summary>
        /// <see cref="ArcRelativeRadiusProperty"/>
        /// </summary>
        public static void SetArcRelativeRadius(DependencyObject obj, double value)
        {
            obj.SetValue(ArcRelativeRadiusProperty, value);
        }
        /// <summary>
        /// <see cref="ArcThicknessProperty"/>
        /// </summary>
        public static double GetArcThickness(DependencyObject obj)
        {
            return (double)obj.GetValue(ArcThicknessProperty);
        }
        /// <summary>
        /// <see cref="ArcThicknessProperty"/>
        /// </summary>
        public static void SetArcThickness(DependencyObject obj, double value)
        {
            obj.SetValue(ArcThicknessProperty, value);
        }
        /// <summary>
        /// <see cref="ArcSegmentDefinitionProperty"/>
        /// </summary>
        public static ArcSegmentDef GetArcSegmentDefinition(DependencyObject obj)
        {
            return (ArcSegmentDef)obj.GetValue(ArcSegmentDefinitionProperty);
        }
        /// <summary>
        /// <see cref="ArcSegmentDefinitionProperty"/>
        /// </summary>
        public static void SetArcSegmentDefinition(DependencyObject obj, ArcSegmentDef value)
        {
            obj.SetValue(ArcSegmentDefinitionProperty, value);
        }

        /// <summary>
        /// <see cref="AngleProperty"/>
        /// </summary>
        public static double GetAngle(DependencyObject obj)
        {
            return (double)obj.GetValue(AngleProperty);
        }
        /// <summary>
        /// <see cref="AngleProperty"/>
        /// </summary>
        public static void SetAngle(DependencyObject obj, double value)
        {
            obj.SetValue(AngleProperty, value);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangeItems(finalSize.Width, finalSize.Height);
            return base.ArrangeOverride(finalSize);
        }
        /// <summary>
        /// Each child is measured against the full available size, and menu items get
        /// OnApplyTemplate on every measure, ahead of the arrange pass that fills in their arc
        /// geometry.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);

                var ret = child as C1RadialMenuItem;
                if (ret != null)
                {
                    ret.OnApplyTemplate();
                }
            }
            return base.MeasureOverride(availableSize);
        }
        /// <summary>
        /// The radius r is half the smaller side, so a zero size leaves children unarranged.
        /// Without an owning ItemsControl the band has zero thickness and reaches the full radius.
        /// </summary>
        void ArrangeItems(double width, double height)
        {
            double r = Math.Min(width, height) * 0.5;
            if (r <= 0)
                return;

            double arcThickness = ParentItemsControl != null ? GetArcThickness(ParentItemsControl) : 0;
            double initArcRadius = r * (ParentItemsControl != null ? GetArcRelativeRadius(ParentItemsControl) : 1);

            var children = Children;
            int childrenCount = children.Count;
            var sectorCount = -1;
            var arrangeChildren = new List<UIElement>(childrenCount);
            int numberOfItemsExplicitlyPositioned = 0;
            // First pass: skips collapsed children and counts explicit angles. A menu item with
            // DisplayIndex n lands at index n, where a later child with the same index replaces
            // the earlier one; all other children are appended.
            for (int i = 0; i < childrenCount; ++i)
            {
                var child = children[i] as FrameworkElement;
                if (child.Visibility == Visibility.Collapsed)
                    continue;

                if (!double.IsNaN(GetAngle(child)))
                    ++numberOfItemsExplicitlyPositioned;

                var item = child as C1RadialMenuItem ?? child.DataContext as C1RadialMenuItem;
                if (item != null)
                {
                    // SectorCount is read only from the owner of the first child, and only when
                    // that child is a visible menu item; otherwise sectorCount stays -1.
                    if (i == 0)
                    {
                        // 经固定分区后，C1RadialMenu的两个层级的SectorCount属性存在差异
                        // 在这里进行兼容处理
                        var owner = item.ParentItem;
                        if (owner is C1RadialMenu)
                            sectorCount = ((C1RadialMenu)owner).SectorCount;
                        else
                            sectorCount = ((C1RadialMenuItem)owner).SectorCount;
                    }
                    if (item.DisplayIndex >= 0)
                    {
                        int index = item.DisplayIndex;
                        FillToCount(arrangeChildren, index);
                        arrangeChildren[index] = child;
                        continue;
                    }
                }

                arrangeChildren.Add(child);
            }

            // Slot count is the owner's SectorCount when known, otherwise the list length minus
            // explicitly angled children; for example, 5 children with one explicit Angle give 4
            // slots.
            childrenCount = sectorCount >= 0 ? sectorCount : arrangeChildren.Count - numberOfItemsExplicitlyPositioned;
            FillToCount(arrangeChildren, childrenCount);

            int anglelessItemItemCounter = 0;
            double startAngle = StartAngle;
            double endAngle = EndAngle;
            // Swaps the bounds without a temporary so start is the smaller: start 270 and end 90
            // become start 360, end 270, then start 90.
            if (startAngle > endAngle)
            {
                startAngle = startAngle + endAngle;
                endAngle = startAngle - endAngle;
                startAngle = startAngle - endAngle;
            }   
            double totalAnglesToFill = endAngle - startAngle;
            if (totalAnglesToFill == 0)
                totalAnglesToFill = 360;
            // Sweep per slot, assuming at least two slots: 360 degrees over 6 slots gives 60, and
            // a single slot gets 180.
            double defaultedAngle = totalAnglesToFill / Math.Max(childrenCount, 2);

            // Half a slot in radians (30 degrees for a 60-degree slot); the next two values take
            // 0.5 and 1 degree off it for the expand and check arcs.
            double ninetyDegFromStartAngle = ToRadians(defaultedAngle * .5);
            double minus45andGap = ToRadians(defaultedAngle * .5 - .5);
            double ninetyDegFromDefaultStartAngle = ToRadians(defaultedAngle * 1 / 2 - 1);

            bool rotateItems = RotateChildren;

            // Ends of the slot's outer chord: with r = 100 and a 30-degree half slot they sit 86.6
            // out from the centre and 50 either side of the axis, so a strip is 100 tall.
            double pivotDistanceFromCenter = r * Math.Cos(ninetyDegFromStartAngle);
            double pivotDistanceDownCenter = r * Math.Sin(ninetyDegFromStartAngle);
            double wholeItemWidth = pivotDistanceDownCenter * 2;

            // Second pass: a null entry is an empty slot that still advances the automatic angle,
            // while children with explicit angles keep them and do not advance it; with start 0
            // and 60-degree slots the third automatic entry gets 120.
            for (int j = 0; j < arrangeChildren.Count; ++j)
            {
                UIElement child = arrangeChildren[j];
                if (child == null)
                {
                    ++anglelessItemItemCounter;
                    continue;
                }

                double angle = GetAngle(child);
                if (double.IsNaN(angle))
                {
                    angle = startAngle + defaultedAngle * anglelessItemItemCounter;
                    ++anglelessItemItemCounter;
                }

                var pi = child as C1RadialMenuItem;
                var ci = pi as C1RadialColorItem;

                double expandThickness = 0;
                if (pi != null)
                {
                    pi.Angle = angle;
                    // Menu item geometry is in the item's own frame, where the panel centre is (0,
                    // pivotDistanceDownCenter) and the slot points along +x.
                    pi.CenterPoint = new Point(0, pivotDistanceDownCenter);

                    pi.OuterArc.Size = new Size(r, r);
                    pi.OuterArc.StartPoint = new Point(pivotDistanceFromCenter, 0);
                    pi.OuterArc.EndPoint = new Point(pivotDistanceFromCenter, wholeItemWidth);

                    expandThickness = pi.ExpandAreaThickness; 
                    // The expand arc runs along the middle of the expand band; colour items use
                    // the full half slot, other items lose half a degree.
                    setRelativeArcSegmentDef(pi.ExpandArc, r - expandThickness * .5, pivotDistanceDownCenter,
                        ci == null ? minus45andGap : ninetyDegFromStartAngle);

                    setRelativeArcSegmentDef(pi.CheckArc, r - expandThickness - 4, pivotDistanceDownCenter, ninetyDegFromDefaultStartAngle);

                }
                else if (explicitAngles)
                {
                    SetAngle(child, angle);
                }

                // Colour items get a band 0.35 r thick just inside the expand area; these locals
                // are not reset, so later children in the loop keep the values.
                if (ci != null)
                {
                    arcThickness = r * .35;
                    initArcRadius = r - expandThickness - 2;
                }

                // Arc along the middle of the band: r = 100, relative radius 1 and thickness 20
                // give a radius of 90.
                var segDef = new ArcSegmentDef();
                setRelativeArcSegmentDef(segDef, initArcRadius - arcThickness * .5,  pivotDistanceDownCenter, ninetyDegFromStartAngle);
                SetArcSegmentDefinition(child, segDef);
                SetArcThickness(child, arcThickness);

                // The strip is r wide and one chord tall, with its left middle on the panel
                // centre, and is turned about that point; positive angles turn clockwise in WPF's
                // y-down space.
                if (rotateItems)
                {
                    RotateTransform rt = new RotateTransform();
                    rt.CenterX = 0;
                    rt.CenterY = pivotDistanceDownCenter;
                    rt.Angle = angle;
                    child.RenderTransform = rt;

                    child.Arrange(new Rect(width * .5, height * .5 - pivotDistanceDownCenter,
                        r, wholeItemWidth));
                }
                else
                {
                    // Unrotated children are centred horizontally on the point at half radius
                    // along the angle, e.g. 50 right of centre for 0 degrees and r = 100.
                    double childAngle = ToRadians(angle);
                    double x = r * .5 * Math.Cos(childAngle);
                    double y = r * .5 * Math.Sin(childAngle);

                    child.Arrange(new Rect(
                        x + width * .5 - child.DesiredSize.Width * .5,
                        y + height * .5 - pivotDistanceDownCenter,
                        child.DesiredSize.Width,
                        child.DesiredSize.Height));
                }
            }
        }

        /// <summary>
        /// Grows the list to count + 1 entries so index count is valid. Under a menu the padding is
        /// disabled C1RadialMenuItem placeholders in the menu's AccentBrush; without one it is
        /// null, which arrange treats as an empty slot.
        /// </summary>
        void FillToCount(List<UIElement> list, int count)
        {
            var menu = Menu;
            if (menu != null)
            {
                while (list.Count <= count)
                {
                    var ri = new C1RadialMenuItem();
                    ri.IsEnabled = false;
                    ri.AccentBrush = menu.AccentBrush;
                    list.Add(ri);

                }
            }
            else
                while (list.Count <= count)
                    list.Add(null);
        }

        /// <summary>
        /// Arc of the given radius centred at (0, verticalOffset) spanning angle either side of +x:
        /// both ends have x = radius·cos(angle) and lie radius·sin(angle) above and below the
        /// offset.
        /// </summary>
        static void setRelativeArcSegmentDef(ArcSegmentDef def, double radius, double verticalOffset, double angle)
        {
            double horizontalOffset = radius * Math.Cos(angle);
            double verticalHeight = radius * Math.Sin(angle);

            def.StartPoint = new Point(horizontalOffset, verticalOffset - verticalHeight);
            def.EndPoint = new Point(horizontalOffset, def.StartPoint.Y + verticalHeight * 2);
            def.Size = new Size(radius, radius);
        }

        static double ToRadians(double angle)
        {
            return Math.PI / 180.0 * angle;
        }
        /// <summary>
        /// Cached once found; while GetItemsOwner yields null the lookup repeats on each access.
        /// </summary>
        ItemsControl ParentItemsControl
        {
            get
            {
                if (itemsOwner == null)
                {
                    itemsOwner = ItemsControl.GetItemsOwner(this);
                }
                return itemsOwner;
            }
        }
        /// <summary>
        /// The menu is the owning ItemsControl itself or the Menu of an owning C1RadialMenuItem,
        /// cached once non-null.
        /// </summary>
        C1RadialMenu Menu
        {
            get
            {
                if (ownerMenu == null && ParentItemsControl != null)
                {
                    ownerMenu = ParentItemsControl as C1RadialMenu;
                    if (ownerMenu == null && ParentItemsControl is C1RadialMenuItem)
                        ownerMenu = ((C1RadialMenuItem)ParentItemsControl).Menu;
                }
                return ownerMenu;
            }
        }
        private void CheckLicense()
        {
            global::C1.Util.Licensing.LicenseHelper.License(typeof(C1RadialPanel), this);
        }
        public C1RadialPanel()
        {
            CheckLicense();
        }
    }
}
