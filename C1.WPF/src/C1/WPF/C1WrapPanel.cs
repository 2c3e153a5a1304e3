using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Util.Licensing;

namespace C1.WPF
{
    /// <summary>
    /// A wrapping panel that arranges elements in rows or columns that line wrap as necessary.
    /// </summary>
    [LicenseProvider]
    public class C1WrapPanel : Panel
    {
        /// <summary>Identifies the <see cref="Orientation"/> dependency property.</summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation",
                typeof(Orientation),
                typeof(C1WrapPanel),
                new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>Identifies the <see cref="ItemWidth"/> dependency property.</summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(
                "ItemWidth",
                typeof(double),
                typeof(C1WrapPanel),
                new PropertyMetadata(double.NaN, OnItemPropertyChanged));

        /// <summary>Identifies the <see cref="ItemHeight"/> dependency property.</summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(
                "ItemHeight",
                typeof(double),
                typeof(C1WrapPanel),
                new PropertyMetadata(double.NaN, OnItemPropertyChanged));

        /// <summary>Identifies the <see cref="BreakLine"/> attached property.</summary>
        public static readonly DependencyProperty BreakLineProperty =
            DependencyProperty.RegisterAttached("BreakLine", typeof(BreakLine), typeof(C1WrapPanel), new PropertyMetadata(OnChildPropertyChanged));

        /// <summary>
        /// Gets or sets a value that specifies the direction that child elements are arranged.
        /// The default is Horizontal.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Orientation changes swap which axis wraps, so the layout must be measured again, not
        /// only arranged.
        /// </summary>
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1WrapPanel;
            var oldOrientation = (Orientation)e.OldValue;

            if ((Orientation)e.NewValue != oldOrientation)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the width in pixels allocated for all items. The default is Double.NaN.
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height in pixels allocated for all items. 
        /// The default is Double.NaN.
        /// </summary>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// Shared by ItemWidth and ItemHeight. A change in either one alters child constraints and
        /// wrapping, so measure runs again. Note that NaN never equals NaN, so setting NaN again
        /// still causes a new measure.
        /// </summary>
        private static void OnItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1WrapPanel;
            var oldValue = (double)e.OldValue;
            if ((double)e.NewValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets the value of the <see cref="BreakLine"/> attached property for the
        /// specified element.
        /// </summary>
        /// <param name="element">The element from which the attached property is read.</param>
        /// <returns>The <see cref="BreakLine"/> value of the specified element.</returns>
        public static BreakLine GetBreakLine(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (BreakLine)element.GetValue(BreakLineProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="BreakLine"/> attached property for the
        /// specified element. 
        /// </summary>
        /// <param name="element">The element on which the attached property is writen.</param>
        /// <param name="value">The value of the <see cref="BreakLine"/> attached property.</param>
        public static void SetBreakLine(DependencyObject element, BreakLine value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(BreakLineProperty, value);
        }

        /// <summary>
        /// A break change only matters when the element sits directly under this panel. Any other
        /// parent is left alone.
        /// </summary>
        private static void OnChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement child = d as FrameworkElement;
            if (child != null)
            {
                // The visual parent is used, so an element that has not been added to the tree yet
                // causes no layout pass.
                var parent = VisualTreeHelper.GetParent(child) as C1WrapPanel;
                if (parent != null)
                {
                    if (!object.Equals(e.OldValue, e.NewValue))
                    {
                        parent.InvalidateMeasure();
                    }
                }
            }
        }

        /// <summary>
        /// A size that is read as main and cross lengths: main runs along the stacking direction,
        /// cross runs across it. For Horizontal, main is width; for Vertical, main is height.
        /// </summary>
        private struct OrientedSize
        {
            internal double MainLength;
            internal double CrossLength;
            private Orientation orientation;

            internal OrientedSize(Orientation orientation)
            {
                // Both lengths must be set before any property is used, because a struct
                // constructor has to assign every field.
                this.MainLength = this.CrossLength = 0.0;
                this.orientation = orientation;
            }

            internal OrientedSize(Orientation orientation, double width, double height)
            {
                this.MainLength = this.CrossLength = 0.0;
                this.orientation = orientation;
                // Width and Height are assigned only after the orientation is stored, because the
                // setters use it to choose the field.
                this.Width = width;
                this.Height = height;
            }

            internal double Width
            {
                get
                {
                    if (this.orientation == Orientation.Horizontal)
                    {
                        return this.MainLength;
                    }
                    else
                    {
                        return this.CrossLength;
                    }
                }

                set
                {
                    if (this.orientation == Orientation.Horizontal)
                    {
                        this.MainLength = value;
                    }
                    else
                    {
                        this.CrossLength = value;
                    }
                }
            }

            internal double Height
            {
                get
                {
                    if (this.orientation == Orientation.Horizontal)
                    {
                        return this.CrossLength;
                    }
                    else
                    {
                        return this.MainLength;
                    }
                }

                set
                {
                    if (this.orientation == Orientation.Horizontal)
                    {
                        this.CrossLength = value;
                    }
                    else
                    {
                        this.MainLength = value;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1WrapPanel" /> class.
        /// </summary>
        public C1WrapPanel()
        {
            this.ApplyLicense();
        }

        private void ApplyLicense()
        {
            LicenseHelper.License(typeof(C1WrapPanel), this);
        }

        #region Base overrides

        /// <summary>
        /// Measures the current size for layout and overall sizing requirements of a System.Windows.FrameworkElement
        /// and gets the desired size of the element.
        /// </summary>
        /// <param name="constraint">The input constraint space made available by the parent layout and any other influencing factors.</param>
        /// <returns>The element's desired size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            OrientedSize curLineSize = new OrientedSize(this.Orientation);
            OrientedSize panelSize = new OrientedSize(this.Orientation);
            // The constraint is turned into main and cross lengths so the wrapping logic below
            // works the same for rows and columns. An infinite constraint never forces a wrap, so
            // everything stays on one line.
            OrientedSize parentSize = new OrientedSize(this.Orientation, constraint.Width, constraint.Height);

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            bool itemWidthSet = !double.IsNaN(itemWidth);
            bool itemHeightSet = !double.IsNaN(itemHeight);

            // A set ItemWidth or ItemHeight replaces the constraint in that direction, so every
            // child is measured against the shared item size and not the whole panel.
            Size childConstraint = new Size(itemWidthSet ? itemWidth : constraint.Width, itemHeightSet ? itemHeight : constraint.Height); // The contraint that will be used for measuring children.

            bool linebreak = false;

            foreach (UIElement child in this.Children)
            {
                if (child != null)
                {
                    // Measure the child.
                    child.Measure(childConstraint);

                    // Determine if the item can fit in the current row or it should go to a new one.
                    OrientedSize childSize = new OrientedSize(this.Orientation, itemWidthSet ? itemWidth : child.DesiredSize.Width, itemHeightSet ? itemHeight : child.DesiredSize.Height);

                    // Flow the current item to a new line if it does not fit, or Linebreak is set to Before/AfterAndBefore                        
                    if (curLineSize.MainLength + childSize.MainLength > parentSize.MainLength || linebreak
                        || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.Before
                        || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore)
                    {
                        // Closing a line: the panel's main length is the widest line so far, and
                        // its cross length is the sum of all closed lines.
                        panelSize.MainLength = Math.Max(curLineSize.MainLength, panelSize.MainLength);
                        panelSize.CrossLength += curLineSize.CrossLength;
                        // The child that did not fit starts the next line, so its size becomes
                        // that line's running total.
                        curLineSize = childSize;

                        // If the item can't fit on a line alone and is too big to see.
                        if (childSize.MainLength > parentSize.MainLength)
                        {
                            // Move it to a new line and update size indications.
                            panelSize.MainLength = Math.Max(childSize.MainLength, panelSize.MainLength);
                            // A child longer than the panel on its own gets a line to itself, and
                            // that line is closed at once. With a 100-pixel panel and a 150-pixel
                            // child, the panel still reports 150, and the next child starts on a
                            // fresh line.
                            panelSize.CrossLength += childSize.CrossLength;
                            curLineSize = new OrientedSize(this.Orientation);
                        }
                    }
                    else
                    {
                        // Else just continue on current line, and update size indications.
                        curLineSize.MainLength += childSize.MainLength;
                        // Items on a line are summed along the main axis; the line's cross length
                        // is that of its tallest item. For example, widths 30 and 40 with heights
                        // 10 and 25 give a 70 by 25 row.
                        curLineSize.CrossLength = Math.Max(childSize.CrossLength, curLineSize.CrossLength);
                    }

                    // Read only after this child is placed, so After and AfterAndBefore push the
                    // next child, not this one, onto a new line.
                    linebreak = (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.After
                        || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore;
                }
            }

            // Update the panel size indications to account for last line.
            panelSize.MainLength = Math.Max(curLineSize.MainLength, panelSize.MainLength);
            // The last line is never closed inside the loop, so it is added here. With no children
            // the panel measures as zero by zero.
            panelSize.CrossLength += curLineSize.CrossLength;

            // OrientedSize maps the main and cross lengths back to width and height for the
            // current orientation.
            return new Size(panelSize.Width, panelSize.Height);
        }

        /// <summary>
        /// Arranges an entire row/column of Items.
        /// </summary>
        /// <param name="offset">The secondary offset for arranging.</param>
        /// <param name="size">The secondary size of the line, e.g. the height of a row in horizontal orientation.</param>
        /// <param name="first">The index of the first child in this line.</param>
        /// <param name="last">The index of the last child in this line.</param>
        /// <param name="uniform">If all items should be arranged uniformly.</param>
        /// <param name="itemMajor">The major size of any any item in this line when <paramref name="uniform"/> is set.</param>
        private void ArrangeLine(double offset, double size, int first, int last, bool uniform, double itemMajor)
        {
            // Main-axis position inside the line. It restarts at zero for each line, so every line
            // begins at the panel's leading edge.
            double primaryOffset = 0;
            bool inHorizontal = this.Orientation == Orientation.Horizontal;

            // Arrange every child in the panels Children collection.
            UIElementCollection children = this.Children;
            // last is exclusive: the range covers children first through last minus one.
            for (int i = first; i < last; i++)
            {
                var child = children[i];
                if (child != null)
                {
                    // Collapsed children take no space and are not arranged, so primaryOffset does
                    // not move for them.
                    if (child.Visibility == Visibility.Collapsed)
                        continue;

                    OrientedSize childSize = new OrientedSize(this.Orientation, child.DesiredSize.Width, child.DesiredSize.Height);
                    // With a shared item size, every child gets the same main length, whatever its
                    // desired size. The cross length is always the full line size passed in.
                    double childMajor = uniform ? itemMajor : childSize.MainLength;

                    // Arrange the child in the correct position and size.
                    child.Arrange(new Rect(
                        inHorizontal ? primaryOffset : offset,
                        inHorizontal ? offset : primaryOffset,
                        inHorizontal ? childMajor : size,
                        inHorizontal ? size : childMajor));

                    primaryOffset += childMajor; // iterate the offset with the correct major.
                }
            }
        }

        /// <summary>
        /// Components arranges its children.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Start index of the line being gathered. It moves to the next line's first child each
            // time a line is arranged.
            int curLine = 0; // The index of the first item in the currently arranged line. Within this method this variable is also used to track the index of the currently arranged item. 

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            double secondaryOffset = 0; // The offset at which a row/column will be arranged. Updated every time a line is arranged.

            // Determine which item-size should be used if the items have the same size in the given orientation. 
            double itemMajor = this.Orientation == Orientation.Horizontal ? itemWidth : itemHeight;

            OrientedSize lineSize = new OrientedSize(this.Orientation);
            OrientedSize panelSize = new OrientedSize(this.Orientation, finalSize.Width, finalSize.Height);
            bool itemWidthSet = !double.IsNaN(itemWidth);
            bool itemHeightSet = !double.IsNaN(itemHeight);
            // Lines are measured here with the same rules as MeasureOverride, so the lines match
            // the measured size.
            bool itemMeasured = this.Orientation == Orientation.Horizontal ? itemWidthSet : itemHeightSet; // If the item size should be uniform in the direction we are stacking items.
            bool lineBreak = false; // When LineBreak is set, this flag is used so that the next item can be flowed to a new line
            int index = 0;
            foreach (UIElement child in this.Children)
            {
                if (child != null)
                {
                    // Collapsed children still advance index, so index keeps matching the Children
                    // collection even when they are skipped.
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        index++;
                        continue;
                    }
                    if (curLine >= this.Children.Count)
                        break;

                    OrientedSize childSize = new OrientedSize(this.Orientation, itemWidthSet ? itemWidth : child.DesiredSize.Width, itemHeightSet ? itemHeight : child.DesiredSize.Height);

                    // Same wrap rule as in MeasureOverride: overflow, an After break on the
                    // previous child, or a Before or AfterAndBefore break on this child.
                    if (lineSize.MainLength + childSize.MainLength > panelSize.MainLength || lineBreak
                        || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.Before
                        || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore)
                    {
                        // Arrange the current row.
                        ArrangeLine(secondaryOffset, lineSize.CrossLength, curLine, index, itemMeasured, itemMajor);

                        secondaryOffset += lineSize.CrossLength;
                        lineSize = childSize;

                        // The next line starts at the current index.
                        curLine = index;

                        if (childSize.MainLength > panelSize.MainLength)
                        {
                            // If the child is too big to fit on it's own row, arrange and move on.
                            ArrangeLine(secondaryOffset, childSize.CrossLength, index, index + 1, itemMeasured, itemMajor);
                            secondaryOffset += childSize.CrossLength;
                            lineSize = new OrientedSize(this.Orientation);
                            curLine = index + 1;
                        }
                    }
                    else
                    {
                        // Continue to gather the sizes of the current row.
                        lineSize.MainLength += childSize.MainLength;
                        lineSize.CrossLength = Math.Max(childSize.CrossLength, lineSize.CrossLength);
                    }

                    // lineBreak is true when the LineBreak is set to After on the current child. It is used to flow the next item to a new line
                    lineBreak = (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.After
                                || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore;
                }
                index++;

            }

            // Arranges whatever line is still open. The end is Children.Count, so any trailing
            // children are included.
            if (curLine < this.Children.Count)
            {
                ArrangeLine(secondaryOffset, lineSize.CrossLength, curLine, this.Children.Count, itemMeasured, itemMajor);
            }

            // The panel takes all of the space it is given, whatever the measured lines add up to.
            return finalSize;
        }

        #endregion
    }

    /// <summary>Contains extension method(s) for the <see cref="Dock"/> enum.</summary>
    public static class DockExtensions
    {
        /// <summary>Gets the <see cref="System.Windows.Controls.Orientation"/> that matches the <see cref="Dock"/>.</summary>
        /// <param name="dock">The <see cref="Dock"/> for which to retrieve an <see cref="System.Windows.Controls.Orientation"/>.</param>
        /// <returns>The <see cref="System.Windows.Controls.Orientation"/> that matches <paramref name="dock"/>.</returns>
        public static Orientation GetOrientation(this Dock dock)
        {
            // Left and Right map to Horizontal, Top and Bottom to Vertical. Any value outside the
            // four sides throws.
            switch (dock)
            {
                case Dock.Left:
                case Dock.Right:
                    return Orientation.Horizontal;
                case Dock.Top:
                case Dock.Bottom:
                    return Orientation.Vertical;
                default:
                    throw new System.ArgumentException();
            }
        }

        /// <summary>Gets the opposite <see cref="Dock"/>.</summary>
        /// <param name="dock">The <see cref="Dock"/> for which to retrieve the opposite.</param>
        /// <returns>The opposite <see cref="Dock"/>.</returns>
        public static Dock GetOpposite(this Dock dock)
        {
            // Each side maps to the side facing it. Values outside the four sides throw.
            switch (dock)
            {
                case Dock.Left:
                    return Dock.Right;
                case Dock.Top:
                    return Dock.Bottom;
                case Dock.Right:
                    return Dock.Left;
                case Dock.Bottom:
                    return Dock.Top;
                default:
                    throw new System.ArgumentException();
            }
        }
    }
}
