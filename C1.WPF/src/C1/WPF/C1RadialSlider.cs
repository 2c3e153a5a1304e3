/*
 * Implements a radial slider inside a radial menu. The items of the current C1RadialNumericItem
 * become marks laid out by a C1RadialPanel items host. The template's PointerPanel, a second
 * C1RadialPanel, holds three overlays: a hover bar, the value pointer and an indicator for values
 * between marks. Setting RadialNumericItem runs UpdateFromSelectedItem, which copies styles and
 * colours and gives both panels the same mark angles. Mouse input goes from point to angle to
 * value, and releasing the button selects that value on the numeric item.
 */
namespace C1.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// The template must supply a C1RadialPanel named PointerPanel; OnApplyTemplate throws outside
    /// design mode when it does not.
    /// </summary>
    [TemplatePart(Name = PointerPanelElementName, Type = typeof(C1RadialPanel))]
    public class C1RadialSlider : ItemsControl
    {
        /// <summary>
        /// Gradient generator placed in the root panel while loaded; its Output is mirrored into
        /// CircularBrush.
        /// </summary>
        RadialGradientPreview _elementPointerSource;
        C1RadialMenu _menu;
        /// <summary>
        /// Half-transparent bar that follows the mouse across the pointer panel.
        /// </summary>
        ContentControl _elementPointerBarSource;
        ContentControl _elementPointer;
        /// <summary>
        /// Shows the selected value as text when it matches none of the marks.
        /// </summary>
        ContentControl _elementMarkindicator;
        C1RadialPanel _itemsHost;

        public static readonly DependencyProperty PointerStyleProperty =
            DependencyProperty.Register("PointerStyle", typeof(Style), typeof(C1RadialSlider),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CircularBrushProperty =
            DependencyProperty.Register("CircularBrush", typeof(Brush), typeof(C1RadialSlider),
              new PropertyMetadata(null));

        /// <summary>
        /// Numeric item whose Items feed ItemsSource and whose ranges and angles drive the angle
        /// and value conversions.
        /// </summary>
        C1RadialNumericItem _element;
        /// <summary>
        /// Set true by OnApplyTemplate and back to false when PointerPanel is missing.
        /// </summary>
        internal bool _isLoaded;
        internal bool templateValid;
        internal C1RadialPanel _elementPointerPanel;
        internal const string PointerPanelElementName = "PointerPanel";

        /// <summary>
        /// Points default style lookup at this type so the theme style for C1RadialSlider applies.
        /// </summary>
        static C1RadialSlider()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1RadialSlider), new FrameworkPropertyMetadata(
                typeof(C1RadialSlider)));
        }

        /// <summary>
        /// The overlay controls are created once here and only added to the pointer panel later, by
        /// UpdateFromSelectedItem.
        /// </summary>
        void InitializeParts()
        {
            _elementPointerSource = new RadialGradientPreview();
            _elementPointerBarSource = new ContentControl();
            _elementPointerBarSource.Opacity = 0.5;
            _elementPointer = new ContentControl();
            _elementMarkindicator = new ContentControl();

            Loaded += C1RadialSlider_Loaded;
            Unloaded += C1RadialSlider_Unloaded;
        }

        /// <summary>
        /// Copies the current output before subscribing, so CircularBrush is set even if the output
        /// never changes; Unloaded undoes both steps.
        /// </summary>
        private void C1RadialSlider_Loaded(object sender, RoutedEventArgs e)
        {
            CircularBrush = _elementPointerSource.Output;
            _elementPointerSource.OutputChanged += _elementBrushGenerator_OutputChanged;
            AttachToRootPanel(_elementPointerSource);
        }

        void _elementBrushGenerator_OutputChanged(object sender, EventArgs e)
        {
            CircularBrush = _elementPointerSource.Output;
        }

        /// <summary>
        /// The parent is cast to Panel, matching AttachToRootPanel, which only inserts into a
        /// Panel.
        /// </summary>
        private void C1RadialSlider_Unloaded(object sender, RoutedEventArgs e)
        {
            _elementPointerSource.OutputChanged -= _elementBrushGenerator_OutputChanged;
            if (_elementPointerSource.Parent != null)
                ((Panel)_elementPointerSource.Parent).Children.Remove(_elementPointerSource);
        }

        /// <summary>
        /// 挂接 <see cref="_elementPointerSource"/> 到 根 <see cref="Panel"/> (一般是<see langword="Grid"/>)
        /// </summary>
        void AttachToRootPanel(FrameworkElement fe)
        {
            // Only a parentless element is attached, so repeated Loaded events do not insert it
            // twice.
            if (VisualTreeHelper.GetParent(fe) == null)
            {
                var rv = this.C1GetRootVisual() as FrameworkElement;
                if (rv != null)
                {
                    // The host is the root visual when that is a Panel, otherwise the first Panel
                    // that GetChildren finds under it.
                    var host = rv as Panel;

                    if (host == null)
                        host = rv.GetChildren<Panel>().FirstOrDefault();

                    if (host != null)
                    {
                        try
                        {
                            // Index 0 puts the preview first in the host, drawn beneath siblings
                            // with the same ZIndex; in a Grid it spans every row and column.
                            host.Children.Insert(0, fe);
                            var g = host as Grid;
                            if (g != null)
                            {
                                if (g.RowDefinitions != null && g.RowDefinitions.Count > 1)
                                    Grid.SetRowSpan(fe, g.RowDefinitions.Count);
                                if (g.ColumnDefinitions != null && g.ColumnDefinitions.Count > 1)
                                    Grid.SetColumnSpan(fe, g.ColumnDefinitions.Count);
                            }
                        }
                        catch
                        {
                            // A failed insert is swallowed and the preview stays detached.
                            host = null;
                        }
                    }
                }
            }
        }

        public Style PointerStyle
        {
            get
            {
                return (Style)GetValue(PointerStyleProperty);
            }
            set
            {
                SetValue(PointerStyleProperty, value);
            }
        }
        /// <summary>
        /// Read-only to callers; only the gradient preview's Output sets it.
        /// </summary>
        public Brush CircularBrush
        {
            get
            {
                return (Brush)GetValue(CircularBrushProperty);
            }
            private set
            {
                SetValue(CircularBrushProperty, value);
            }
        }
        /// <summary>
        /// Found once by walking up to the nearest C1RadialMenu ancestor and cached; internal code
        /// can set it directly.
        /// </summary>
        public C1RadialMenu Menu
        {
            get
            {
                if (_menu == null)
                    _menu = VTreeHelper.GetParentOfType(this, typeof(C1RadialMenu)) as C1RadialMenu;
                return _menu;
            }
            internal set
            {
                _menu = value;
            }
        }

        /// <summary>
        /// Cached after the first non-null lookup; an items host of any other panel type throws
        /// ArgumentException.
        /// </summary>
        C1RadialPanel RadialItemsHost
        {
            get
            {
                if (_itemsHost == null)
                {
                    var host = this.GetItemsHost(true);
                    if (host != null && !(host is C1RadialPanel))
                        throw new ArgumentException(string.Format(
                            "The C1RadialSlider only works with C1RadialPanel. It doesn't support {0} as ItemsPanelTemplate.", host.GetType().ToString()));

                    _itemsHost = host as C1RadialPanel;
                }
                return _itemsHost;
            }
        }

        public C1RadialNumericItem RadialNumericItem
        {
            get
            {
                return _element;
            }
            // A different item clears Angle on every pointer panel child and empties the panel, so
            // UpdateFromSelectedItem re-adds the three overlays collapsed; the new item's Items
            // become ItemsSource. UpdateFromSelectedItem runs even when the same item is set
            // again.
            internal set
            {
                if (this._element != value)
                {
                    this._element = value;
                    if (_elementPointerPanel != null)
                    {
                        foreach (var item in _elementPointerPanel.Children)
                        {
                            ((FrameworkElement)item).ClearValue(C1RadialPanel.AngleProperty);
                        }
                        _elementPointerPanel.Children.Clear();
                    }
                    if (this._element != null)
                        this.ItemsSource = this._element.Items;
                }
                UpdateFromSelectedItem();
            }
        }

        /// <summary>
        /// Every item, even a UIElement, is wrapped in a ContentControl, which lets
        /// GetValueFromAngle read each mark's value from its container's Content.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl();
        }

        /// <summary>
        /// Mark width is half the slider's width at preparation time, and the border follows the
        /// menu's AccentBrush.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var container = element as ContentControl;
            if (container != null)
            {
                base.PrepareContainerForItemOverride(element, item);
                container.Width = this.ActualWidth * .5;
                container.SetBinding(ContentControl.BorderBrushProperty, Menu, m => m.AccentBrush);
            }
        }

        /// <summary>
        /// A left-button drag with the mouse disables the menu's navigation button until release or
        /// leave. The hover bar moves to the pointer's angle, and the tooltip previews the mapped
        /// value without selecting it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse &&
                e.LeftButton == MouseButtonState.Pressed)
            {
                Menu._elementNavigationButton.IsEnabled = false;
            }
            if (_elementPointerPanel != null)
            {
                double newAngle = GetAngleFromPoint(e.GetPosition(_elementPointerPanel));
                _elementPointerBarSource.Visibility = Visibility.Visible;
                C1RadialPanel.SetAngle(_elementPointerBarSource, newAngle);
                _elementPointerPanel.InvalidateArrange();
                Menu.ShowTextToolTip(GetValueFromAngle(newAngle).ToString());
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Marking the press handled stops it bubbling on to ancestors such as the menu.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        /// <summary>
        /// The pointer sits at the raw angle, not snapped to a mark, and the numeric item receives
        /// the interpolated value.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            Menu._elementNavigationButton.IsEnabled = true;
            if (_elementPointerPanel != null)
            {
                double angle = GetAngleFromPoint(e.GetPosition(_elementPointerPanel));
                double value = GetValueFromAngle(angle);
                ShowPointer(angle, value);
                _elementPointerPanel.InvalidateArrange();

                this.RadialNumericItem.SelectValue(value);
                Menu.ShowTextToolTip(value.ToString());
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            Menu._elementNavigationButton.IsEnabled = true;
            _elementPointerBarSource.Visibility = Visibility.Collapsed;
            _elementPointerPanel.InvalidateArrange();
            Menu.RestartToolTipTimer();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Does nothing until a numeric item is set; the item's pointer and mark styles replace the
        /// slider's only when they are not null.
        /// </summary>
        internal void UpdateFromSelectedItem()
        {
            if (_element != null)
            {
                this.Padding = _element.SliderMargin;
                this.PointerStyle = _element.PointerStyle ?? this.PointerStyle;
                this.ItemContainerStyle = _element.MarkStyle ?? this.ItemContainerStyle;

                _elementPointerSource.Height = ActualHeight;
                _elementPointerSource.Width = ActualWidth;
                _elementPointerSource.Color1 = ToColor(Menu.Background);
                _elementPointerSource.Color2 = ToColor(_element.AccentBrush);
                _elementPointerSource.Angle = _element.GaugeStartAngle;

                _elementPointerBarSource.SetBinding(ContentControl.StyleProperty,
                    this, m => m.PointerStyle);
                _elementPointerBarSource.Width = this.ActualWidth * 0.5;
                _elementPointerBarSource.SetBinding(ContentControl.BorderBrushProperty,
                    Menu, m => m.AccentBrush);

                _elementPointer.SetBinding(ContentControl.StyleProperty,
                    this, m => m.PointerStyle);
                _elementPointer.SetBinding(ContentControl.BorderBrushProperty,
                    Menu, m => m.AccentBrush);
                _elementPointer.Width = this.ActualWidth * .5;

                // The indicator background is the menu background at alpha 160 of 255.
                Color tmpColor = ToColor(Menu.Background);
                tmpColor = Color.FromArgb(160, tmpColor.R, tmpColor.G, tmpColor.B);
                _elementMarkindicator.Background = new SolidColorBrush(tmpColor);
                _elementMarkindicator.SetBinding(ContentControl.BorderBrushProperty,
                    Menu, m => m.AccentBrush);
                _elementMarkindicator.SetBinding(ContentControl.StyleProperty,
                    this, m => m.ItemContainerStyle);
                _elementMarkindicator.SetBinding(ContentControl.ForegroundProperty,
                    this, m => m.Foreground);
                _elementMarkindicator.Width = this.ActualWidth * .5;

                // Both panels get the same mark angles, so a pointer at a given Angle lines up
                // with the mark laid out at that angle.
                if (RadialItemsHost != null)
                {
                    RadialItemsHost.StartAngle = _element.MarkStartAngle;
                    RadialItemsHost.EndAngle = _element.MarkEndAngle;
                }
                if (_elementPointerPanel != null)
                {
                    _elementPointerPanel.StartAngle = _element.MarkStartAngle;
                    _elementPointerPanel.EndAngle = _element.MarkEndAngle;
                }
                // Each overlay is added once, collapsed, and becomes visible when the mouse moves
                // or a value is shown.
                if (_elementPointerPanel != null)
                {
                    if (!_elementPointerPanel.Children.Contains(_elementPointerBarSource))
                    {
                        _elementPointerBarSource.Visibility = Visibility.Collapsed;
                        _elementPointerPanel.Children.Add(_elementPointerBarSource);
                    }
                    if (!_elementPointerPanel.Children.Contains(_elementMarkindicator))
                    {
                        _elementMarkindicator.Visibility = Visibility.Collapsed;
                        _elementPointerPanel.Children.Add(_elementMarkindicator);
                    }
                    if (!_elementPointerPanel.Children.Contains(_elementPointer))
                    {
                        _elementPointer.Visibility = Visibility.Collapsed;
                        _elementPointerPanel.Children.Add(_elementPointer);
                    }
                    _elementPointerPanel.InvalidateArrange();
                }

                // A NaN value means nothing is selected, so pointer and indicator stay hidden.
                if (!double.IsNaN(_element.Value))
                {
                    ShowPointer(GetAngleFromValue(_element.Value), _element.Value);
                }
                else
                {
                    _elementMarkindicator.Visibility = Visibility.Collapsed;
                    _elementPointer.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Items must all be boxed doubles, since the foreach casts each one. The indicator appears
        /// only when value equals no item, such as 60 among marks 0, 25, 50, 75, and then shows the
        /// number at the pointer's angle.
        /// </summary>
        void ShowPointer(double angle, double value)
        {
            _elementPointer.Visibility = Visibility.Visible;
            C1RadialPanel.SetAngle(_elementPointer, angle);

            bool itemsAreValuesOffSlider = true;
            foreach (double item in this.Items)
            {
                if (item == value)
                {
                    itemsAreValuesOffSlider = false;
                    _elementMarkindicator.Visibility = Visibility.Collapsed;
                    break;
                }
            }
            if (itemsAreValuesOffSlider)
            {
                _elementMarkindicator.Content = value;
                _elementMarkindicator.Visibility = Visibility.Visible;
                C1RadialPanel.SetAngle(_elementMarkindicator, angle);
            }
        }

        static Color ToColor(Brush br)
        {
            return (Color)ColorConverter.ConvertValue(br, typeof(Color));
        }

        /// <summary>
        /// Mark i is taken to sit at MarkStartAngle + i × gaugeRange. Without more than two items
        /// or a value above RangeStart the result is MarkStartAngle, and a value at or past
        /// RangeEnd gets the last mark's angle. Otherwise the value is interpolated between its
        /// neighbouring marks: marks 0, 25, 50, 75 over 0 to 360 give gaugeRange 90, so 60 lies
        /// between 50 at 180 and 75 at 270 and maps to 180 + 10 × 90 / 25 = 216.
        /// </summary>
        double GetAngleFromValue(double value)
        {

            if (this.Items.Count > 2 && !double.IsNaN(value) && value > _element.RangeStart)
            {
                double angle0 = _element.MarkStartAngle, angle1 = _element.MarkEndAngle;
                double value0 = _element.RangeStart, value1 = _element.RangeEnd;
                var numberOfItems = this.Items.Count;
                var gaugeRange = ((angle1 - angle0) / numberOfItems);

                if (value >= _element.RangeEnd)
                {
                    return _element.MarkEndAngle - gaugeRange;
                }

                foreach (double item in this.Items)
                {
                    if (item == value)
                    {
                        return angle0 + this.Items.IndexOf(item) * gaugeRange;
                    }
                    else if (item > value)
                    {
                        value1 = item;
                        break;
                    }
                    else if (item < value)
                    {
                        value0 = item;
                    }
                }

                angle0 = _element.MarkStartAngle + this.Items.IndexOf(value0) * gaugeRange;
                angle1 = _element.MarkStartAngle + this.Items.IndexOf(value1) * gaugeRange;
                return angle0 + (value - value0) * (angle1 - angle0) / (value1 - value0);
            }
            return _element.MarkStartAngle;
        }

        /// <summary>
        /// Returns degrees clockwise from the panel's +x axis, from -90 up to 270. The y axis is
        /// flipped to point up, the arctangent is negated for WPF's y-down rotation, π is added on
        /// the left half, and 57.295779513 converts radians to degrees. Right of centre gives 0,
        /// below gives 90, left gives 180 and above gives -90.
        /// </summary>
        double GetAngleFromPoint(Point hitTestPoint)
        {
            double angle;

            double x = hitTestPoint.X - _elementPointerPanel.ActualWidth * .5;
            double y = (_elementPointerPanel.ActualHeight * .5) - hitTestPoint.Y;

            // 对Cos以及Sin函数的边界值进行限定
            if (x == 0)
            {
                angle = y < 0 ? 90 : -90;
            }
            else
            {
                angle = 57.295779513 * (x < 0 ? -Math.Atan(y / x) + Math.PI : -Math.Atan(y / x));
            }

            return angle;
        }

        /// <summary>
        /// Uses only realized mark containers, reading each one's Angle attached property and its
        /// Content as a double; none realized gives 0 and one gives its value.
        /// </summary>
        double GetValueFromAngle(double angle)
        {
            var validMarks = new List<ContentControl>();
            foreach (var item in Items)
            {
                var ic = ItemContainerGenerator.ContainerFromItem(item) as ContentControl;
                if (ic != null)
                    validMarks.Add(ic);
            }

            if (validMarks.Count == 0)
                return 0;

            if (validMarks.Count == 1)
                return (double)validMarks[0].Content;

            // 把Angle整理到StartAngle与360之间
            while (angle > _element.GaugeStartAngle + 360)
                angle -= 360;
            while (angle < _element.GaugeStartAngle)
                angle += 360;

            // Walks the marks in order, keeping the last one before the angle and stopping at the
            // first one after it; an exact angle match returns that mark's value.
            double min = double.NaN, max = double.NaN;
            double minValue = _element.RangeStart, maxValue = _element.RangeEnd;
            for (var i = 0; i < validMarks.Count; i++)
            {
                double itemAngle = C1RadialPanel.GetAngle(validMarks[i]);
                if (itemAngle == angle)
                    return (double)validMarks[i].Content;

                if (itemAngle > angle)
                {
                    max = itemAngle;
                    maxValue = (double)validMarks[i].Content;
                    break;
                }
                else if (itemAngle < angle)
                {
                    min = itemAngle;
                    minValue = (double)validMarks[i].Content;
                }
            }

            // An angle before the first mark snaps to RangeEnd when within 2 degrees of the last
            // mark, directly or across the 360 wrap, and to RangeStart otherwise.
            if (double.IsNaN(min))
            {
                double dis = Math.Abs(angle - C1RadialPanel.GetAngle(validMarks[validMarks.Count - 1]));
                if (dis <= 2 || Math.Abs(360 - dis) <= 2)
                    return _element.RangeEnd;
                return _element.RangeStart;
            }

            if (double.IsNaN(max))
                return _element.RangeEnd;

            if (max == min)
                return minValue;

            // Linear interpolation rounded to a whole number with ties to even: marks 0 at 0
            // degrees and 25 at 90 degrees give 12.5 for 45 degrees, which rounds to 12.
            return Math.Round(minValue + (angle - min) * (maxValue - minValue) / (max - min), 0, MidpointRounding.ToEven);
        }

        public C1RadialSlider()
        {
            InitializeParts();
        }

        /// <summary>
        /// _isLoaded is set before the part lookup and cleared if PointerPanel is missing. A
        /// missing part is tolerated when there is no template or in design mode; otherwise it
        /// throws with the collected errors.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            _elementPointerPanel = GetTemplatePart<C1RadialPanel>(PointerPanelElementName, true, ref errors);
            if (!string.IsNullOrEmpty(errors))
            {
                templateValid = false;
                _isLoaded = false;
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1RadialSlider.\nDetails: {0}", errors));
                }
            }
            else
            {
                templateValid = true;
            }
        }

        /// <summary>
        /// Returns null when the child is missing or of another type; the verifier receives the
        /// required flag and adds its findings to errors.
        /// </summary>
        T GetTemplatePart<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }
    }
}
