namespace C1.WPF {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq.Expressions;
    using System.Collections.Specialized;

    /// <summary>
    /// Represents a visual element in <see cref="C1RadialMenu"/> that displays an <see cref="System.Windows.Controls.Primitives.RangeBase"/>-based control.
    /// </summary>
    public class C1RadialNumericItem : C1RadialMenuItem {

        #region Fields

        private C1RadialSlider radialSlider;

        /// <summary>
        /// Range ends as last seen; NaN until a Minimum or Maximum is set or the items supply them.
        /// </summary>
        private double mn = double.NaN;
        private double mx = double.NaN;
        /// <summary>
        /// True while the items were generated from Minimum, Maximum and Interval, so
        /// OnItemsChanged skips the type check and regeneration.
        /// </summary>
        private bool manageableItems;
        
        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(double.NaN, ValuePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(double.NaN, MinimumPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(double.NaN, MaximumPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Interval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(double.NaN, IntervalPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="GaugeStartAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GaugeStartAngleProperty =
            DependencyProperty.Register("GaugeStartAngle",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(-180.0, GaugeStartAnglePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MarkStartAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkStartAngleProperty =
            DependencyProperty.Register("MarkStartAngle",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(-180.0, MarkStartAnglePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MarkEndAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkEndAngleProperty =
            DependencyProperty.Register("MarkEndAngle",
            typeof(double), typeof(C1RadialNumericItem), new PropertyMetadata(180d, MarkEndAnglePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SliderMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMarginProperty =
            DependencyProperty.Register("SliderMargin",
            typeof(Thickness), typeof(C1RadialNumericItem), new PropertyMetadata(SliderMarginPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PointerStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointerStyleProperty =
            DependencyProperty.Register("PointerStyle",
            typeof(Style), typeof(C1RadialNumericItem), new PropertyMetadata(PointerStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MarkStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MarkStyleProperty =
            DependencyProperty.Register("MarkStyle",
            typeof(Style), typeof(C1RadialNumericItem), new PropertyMetadata(MarkStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility",
            typeof(Visibility), typeof(C1RadialNumericItem), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility",
            typeof(Visibility), typeof(C1RadialNumericItem), new PropertyMetadata(Visibility.Visible));

        #endregion

        #region ctor

        static C1RadialNumericItem() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1RadialNumericItem), new FrameworkPropertyMetadata(typeof(C1RadialNumericItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RadialNumericItem"/> class.
        /// </summary>
        public C1RadialNumericItem() {
            this.Initialize();
        }

        #endregion

        #region Public Properties and Events

        /// <summary>
        /// Gets or sets the Value of this NumericItem.
        /// </summary>
        public double Value {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;
            numericItem.onRadialSliderUpdate(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum value of the NumericItem.
        /// </summary>
        public double Minimum {
            get { return (double)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        private static void MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.minimumOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the maximum value of the NumericItem.
        /// </summary>
        public double Maximum {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        private static void MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.maximumOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the interval of the NumericItem.
        /// </summary>
        public double Interval {
            get { return (double)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        private static void IntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.intervalOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the number of degrees by which the gauge is offset from zero degrees, which is the top of the control.
        /// </summary>
        public double GaugeStartAngle {
            get { return (double)this.GetValue(GaugeStartAngleProperty); }
            set { this.SetValue(GaugeStartAngleProperty, value); }
        }

        private static void GaugeStartAnglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.gaugeStartAngleOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the starting point of the gauge markings.
        /// </summary>
        public double MarkStartAngle {
            get { return (double)this.GetValue(MarkStartAngleProperty); }
            set { this.SetValue(MarkStartAngleProperty, value); }
        }

        private static void MarkStartAnglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.markStartAngleOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the ending point of the gauge markings.
        /// </summary>
        public double MarkEndAngle {
            get { return (double)this.GetValue(MarkEndAngleProperty); }
            set { this.SetValue(MarkEndAngleProperty, value); }
        }

        private static void MarkEndAnglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (double)e.OldValue;

            numericItem.markEndAngleOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the distance of the gauge and marking from the center of the control.
        /// </summary>
        public Thickness SliderMargin {
            get { return (Thickness)this.GetValue(SliderMarginProperty); }
            set { this.SetValue(SliderMarginProperty, value); }
        }

        private static void SliderMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (Thickness)e.OldValue;

            numericItem.sliderMarginOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a <see cref="T:System.Windows.Style"/> for the pointer.
        /// </summary>
        public Style PointerStyle {
            get { return (Style)this.GetValue(PointerStyleProperty); }
            set { this.SetValue(PointerStyleProperty, value); }
        }

        private static void PointerStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (Style)e.OldValue;

            numericItem.pointerStyleOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the style of the marks that indicate the markStartAngle and markEndAngle.
        /// </summary>
        public Style MarkStyle {
            get { return (Style)this.GetValue(MarkStyleProperty); }
            set { this.SetValue(MarkStyleProperty, value); }
        }

        private static void MarkStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var numericItem = d as C1RadialNumericItem;
            var oldValue = (Style)e.OldValue;

            numericItem.markStyleOnPropertyChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the focus cues are visible/displayed.
        /// </summary>
        public Visibility FocusCuesVisibility {
            get { return (Visibility)this.GetValue(FocusCuesVisibilityProperty); }
            set { this.SetValue(FocusCuesVisibilityProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets a value that indicates whether the disabled cues are visible/displayed.
        /// </summary>
        public Visibility DisabledCuesVisibility {
            get { return (Visibility)this.GetValue(DisabledCuesVisibilityProperty); }
            set { this.SetValue(DisabledCuesVisibilityProperty, value); }
        }
        

        /// <summary>
        /// Gets the C1RadialSlider of the parent menu.
        /// </summary>
        private C1RadialSlider RadialSlider {
            // Taken from the owning menu the first time both exist, and cached afterwards.
            get {
                if (this.radialSlider == null && this.Menu != null) {
                    this.radialSlider = this.Menu._elementRadialSlider;
                }

                return this.radialSlider;
            }
        }

        internal double RangeEnd {
            get {
                return this.mx;
            }
        }

        internal double RangeStart {
            get {
                return this.mn;
            }
        }

        #endregion //Public Properties

        #region Event handler

        private void Initialize() {
            this.SliderMargin = new System.Windows.Thickness(32);
            this.IsCheckable = false;
            this.AutoSelect = true;
            this.ShowSelectedItem = true;
        }

        private void OnApplyTemplateInternal() {
            this.onRadialSliderUpdate(-1);
        }

        private void onRadialSliderUpdate(double change) {
            this.doUpdate();
        }

        /// <summary>
        /// Clearing Interval to NaN drops back to list mode; setting it may switch to generated
        /// items.
        /// </summary>
        private void intervalOnPropertyChanged(double oldValue) {
            if (double.IsNaN(this.Interval)) {
                this.manageableItems = false;
            }

            this.doUpdateItems();
        }

        private void pointerStyleOnPropertyChanged(Style oldValue) {
            this.doUpdate();
        }

        private void markStyleOnPropertyChanged(Style oldValue) {
            this.doUpdate();
        }

        private void sliderMarginOnPropertyChanged(Thickness oldValue) {
            this.doUpdate();
        }

        /// <summary>
        /// A NaN Maximum keeps the previous range end but ends generated mode.
        /// </summary>
        private void maximumOnPropertyChanged(double oldValue) {
            if (!double.IsNaN(this.Maximum)) {
                this.mx = this.Maximum;
            } else {
                this.manageableItems = false;
            }

            this.doUpdateItems();
        }

        private void minimumOnPropertyChanged(double oldValue) {
            if (!double.IsNaN(this.Minimum)) {
                this.mn = this.Minimum;
            } else {
                this.manageableItems = false;
            }

            this.doUpdateItems();
        }

        /// <summary>
        /// With all three range values set, items are rebuilt from the range. For example Minimum
        /// 0, Maximum 10 and Interval 2.5 give 0, 2.5, 5, 7.5 and 10. Repeated adds can drift in
        /// floating point and lose the last value. A zero or negative Interval gives no items.
        /// </summary>
        private void doUpdateItems() {
            if (!double.IsNaN(this.Minimum) && !double.IsNaN(this.Maximum) && !double.IsNaN(this.Interval)) {
                this.manageableItems = true;
                this.Items.Clear();
                for (double d = this.Minimum; this.Interval > 0 && d <= this.Maximum; d += this.Interval) {
                    Items.Add(d);
                }
            } else {
                // In list mode the range comes from the first and last items, taken in ascending
                // order, e.g. 10, 5, 1 gives 1 to 10. The middle items are not checked, and an
                // empty list leaves the range unchanged.
                if (this.Items.Count > 0) {
                    this.manageableItems = false;
                    if (Convert.ToDouble(this.Items[0]) < Convert.ToDouble(this.Items[this.Items.Count - 1])) {
                        this.mn = Convert.ToDouble(this.Items[0]);
                        this.mx = Convert.ToDouble(this.Items[this.Items.Count - 1]);
                    } else {
                        this.mn = Convert.ToDouble(this.Items[this.Items.Count - 1]);
                        this.mx = Convert.ToDouble(this.Items[0]);
                    }
                }
            }

            this.doUpdate();
        }

        private void gaugeStartAngleOnPropertyChanged(double oldValue) {
            this.doUpdate();
        }

        private void markStartAngleOnPropertyChanged(double oldValue) {
            this.doUpdate();
        }

        private void markEndAngleOnPropertyChanged(double oldValue) {
            this.doUpdate();
        }

        /// <summary>
        /// Only the item currently shown by the menu's shared slider pushes updates to it.
        /// </summary>
        private void doUpdate() {
            if (this.RadialSlider != null && this.RadialSlider.RadialNumericItem == this) {
                this.RadialSlider.UpdateFromSelectedItem();
            }
        }

        internal void SelectValue(double itemValue) {
            // Assigning an equal value raises no change callback, so the slider is refreshed here
            // directly.
            if (this.Value == itemValue) {
                doUpdate();    
            }

            this.Value = itemValue;

            // Selecting a value counts as a click on this item.
            var newArgs = new SourcedEventArgs();
            newArgs.Source = this;
            this.OnClick(newArgs);
        }
 
        /// <summary>
        /// Called when items change.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e) {
            // A user-supplied list must hold only numbers, otherwise an ArgumentException is
            // thrown; the range is then derived from the list again.
            if (!manageableItems) {
                foreach (object o in this.Items) {
                    if (!TypeEx.IsNumeric(o.GetType())) {
                        throw new ArgumentException(string.Format("The C1RadialNumerItem only supports numeric items, {0} is not supported.", o.GetType().ToString()));
                    }
                }

                this.doUpdateItems();
            }

            base.OnItemsChanged(e);
        }

        #endregion //Event handlers
    
        #region Methods

        internal bool _isLoaded;
        internal bool isTemplateReady;

        /// <summary>Builds the visual tree when the control template is applied.</summary>
        public override void OnApplyTemplate() {
            // The issues text is never filled here, so the ready branch always runs.
            string structuralIssues = string.Empty;
            
            base.OnApplyTemplate();
            _isLoaded = true;

            if (!string.IsNullOrEmpty(structuralIssues)) {
                this.isTemplateReady = false;

                _isLoaded = false; 
                if (Template == null) {
                    return;
                }

                if (false == PlatformIndependent.IsInDesignMode(this)) {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1RadialNumericItem.\nDetails: {0}", structuralIssues));
                }
                
            } 
            else {
                this.isTemplateReady = true;
                this.OnApplyTemplateInternal();
            }
        }

        #endregion //Methods
    }
}
