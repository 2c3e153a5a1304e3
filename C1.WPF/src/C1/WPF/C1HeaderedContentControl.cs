using C1.Util.Licensing;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace C1.WPF
{
    /// <summary>
    /// Provides a Header for any content control.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = C1HeaderedContentControl.HeaderPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    public class C1HeaderedContentControl : ContentControl
    {
        #region Private Members

        internal ContentPresenter _elementHeaderPresenter;

        #endregion //Private Members

        #region Parts

        internal const string HeaderPresenterElementName = "HeaderPresenter";

        #endregion //Parts

        #region Properties

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(C1HeaderedContentControl), new PropertyMetadata(new PropertyChangedCallback(OnHeaderPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="HeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HeaderFontFamily"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontFamilyProperty =
            DependencyProperty.Register("HeaderFontFamily", typeof(FontFamily), typeof(C1HeaderedContentControl), new PropertyMetadata(new FontFamily("Portable User Interface")));

        /// <summary>
        /// Identifies the <see cref="HeaderFontSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(C1HeaderedContentControl), new PropertyMetadata(11.0));

        /// <summary>
        /// Identifies the <see cref="HeaderFontStretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStretchProperty =
            DependencyProperty.Register("HeaderFontStretch", typeof(FontStretch), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HeaderFontStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStyleProperty =
            DependencyProperty.Register("HeaderFontStyle", typeof(FontStyle), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HeaderFontWeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontWeightProperty =
            DependencyProperty.Register("HeaderFontWeight", typeof(FontWeight), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HeaderPadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty =
            DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HorizontalHeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty =
            DependencyProperty.Register("HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(C1HeaderedContentControl), new PropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Identifies the <see cref="VerticalHeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty =
            DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(C1HeaderedContentControl), new PropertyMetadata(VerticalAlignment.Stretch));

        /// <summary>
        /// Identifies the <see cref="HeaderBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Identifies the <see cref="HeaderForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1HeaderedContentControl), null);

        /// <summary>
        /// Gets or sets the content of the header.
        /// </summary>
        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cast with "as" is not null-checked; the callback is only registered on this type, so
            // d is always this control or a subclass.
            var contentControl = d as C1HeaderedContentControl;
            var old = e.OldValue;
            // Passes only the old value; OnHeaderChanged reads the new one back through Header.
            contentControl.OnHeaderChanged(old);
        }

        /// <summary>
        /// Gets or sets the DataTemplate used to display the content of the header. This is a dependency property.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }
            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the font family of the header of the <see cref="C1HeaderedContentControl"/>. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// The <b>HeaderFontFamily</b> property specifies the name of font family for the control headers.
        /// </remarks>
        public FontFamily HeaderFontFamily
        {
            get
            {
                return (FontFamily)GetValue(HeaderFontFamilyProperty);
            }
            set
            {
                SetValue(HeaderFontFamilyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the top-level header font size for the headers. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Control headers do not share a common font size. This is due to the styles applied to the control.
        /// <b>HeaderFontSize</b> sets and retrieves the top level font size for all headers of the stated control. 
        /// Use this property to set top-level header font size properties.
        /// </para>
        /// </remarks>
        public double HeaderFontSize
        {
            get
            {
                return (double)GetValue(HeaderFontSizeProperty);
            }
            set
            {
                SetValue(HeaderFontSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the top-level font stretch for the headers. This is a dependency property.
        /// </summary>
        public FontStretch HeaderFontStretch
        {
            get
            {
                return (FontStretch)GetValue(HeaderFontStretchProperty);
            }
            set
            {
                SetValue(HeaderFontStretchProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the top-level font style for the headers. This is a dependency property.
        /// </summary>
        public FontStyle HeaderFontStyle
        {
            get
            {
                return (FontStyle)GetValue(HeaderFontStyleProperty);
            }
            set
            {
                SetValue(HeaderFontStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the top-level font weight for the headers. This is a dependency property.
        /// </summary>
        public FontWeight HeaderFontWeight
        {
            get
            {
                return (FontWeight)GetValue(HeaderFontWeightProperty);
            }
            set
            {
                SetValue(HeaderFontWeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the padding for content of the header. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// The <b>HeaderPadding</b> property gets or sets the padding around header content.
        /// The <b>HeaderPadding</b> property specifies the uniform or thickness of padding for 
        /// the C1HeaderedContentControl control headers. It takes values either as a number type 
        /// defining uniform padding or as a padding structure for thickness of padding.
        /// </remarks>
        public Thickness HeaderPadding
        {
            get
            {
                return (Thickness)GetValue(HeaderPaddingProperty);
            }
            set
            {
                SetValue(HeaderPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment characteristics that will be applied to the
        /// header within the parent control. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// By default, the horizontal alignment for a header is set as
        /// <see cref="HorizontalAlignment.Stretch"/>. You can set this to <b>Left</b>, <b>Center</b>,
        /// and <b>Right</b> to enable more precise horizontal positioning.
        /// </remarks>
        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty);
            }
            set
            {
                SetValue(HorizontalHeaderAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment characteristics that will be applied to the
        /// header within the parent control.  This is a dependency property.
        /// </summary>
        /// <remarks>
        /// By default, the vertical alignment for a header is set as
        /// <see cref="VerticalAlignment.Stretch"/>. You can set this to <b>Top</b>, <b>Bottom</b>,
        /// and <b>Center</b> to enable more precise vertical positioning.
        /// </remarks>
        public VerticalAlignment VerticalHeaderAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty);
            }
            set
            {
                SetValue(VerticalHeaderAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the designated background of the header. This is a dependency property.
        /// </summary>
        public Brush HeaderBackground
        {
            get
            {
                return (Brush)GetValue(HeaderBackgroundProperty);
            }
            set
            {
                SetValue(HeaderBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the designated  foreground of the header. This is a dependency property.
        /// </summary>
        public Brush HeaderForeground
        {
            get
            {
                return (Brush)GetValue(HeaderForegroundProperty);
            }
            set
            {
                SetValue(HeaderForegroundProperty, value);
            }
        }
        #endregion Properties

        #region Events

        /// <summary>
        /// Raised when the value of the IsMouseOver property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1HeaderedContentControl c1HeaderedContentControl = d as C1HeaderedContentControl;
            // IsMouseOverChanged is raised only while _IsMouseOverRaisesEvents is true, but the
            // visual state below is updated regardless of that flag.
            if ((c1HeaderedContentControl.IsMouseOverChanged != null) && c1HeaderedContentControl._IsMouseOverRaisesEvents)
            {
                c1HeaderedContentControl.IsMouseOverChanged(c1HeaderedContentControl, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue,
                });
            }
            // Uses transitions because this runs from live pointer movement, unlike the initial
            // state set on load or template application.
            c1HeaderedContentControl.ChangeVisualStateCommon(true);
        }

        #endregion Events

        #region Methods And Eventhandlers

        /// <summary>
        /// Override OnPropertyChanged method
        /// </summary>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsMouseOver is a read-only framework property with no callback of its own here, so
            // its changes are picked up in the general OnPropertyChanged override.
            if (e.Property == C1HeaderedContentControl.IsMouseOverProperty)
                C1HeaderedContentControl.OnIsMouseOverPropertyChanged(this, e);
        }

        #endregion Methods And Eventhandlers
        /// <summary>
        /// Lets other code show the MouseOver state while the pointer is elsewhere; it is ORed with
        /// IsMouseOver when choosing the state.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
                    DependencyProperty.Register(
                        "ForceMouseOver",
                        typeof(bool),
                        typeof(C1HeaderedContentControl),
                        new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged))
                    );

        internal bool ForceMouseOver
        {
            get
            {
                return (bool)GetValue(ForceMouseOverProperty);
            }
            set
            {
                SetValue(ForceMouseOverProperty, value);
            }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1HeaderedContentControl c1HeaderedContentControl = d as C1HeaderedContentControl;
            c1HeaderedContentControl.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Disabled takes precedence: a disabled control never shows MouseOver, even when
        /// ForceMouseOver is set.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (this.IsEnabled)
            {
                if (this.IsMouseOver ||
                    this.ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }
        /// <summary>
        /// Always true in this class, so the event is raised on every IsMouseOver change while
        /// handlers are attached.
        /// </summary>
        private bool _IsMouseOverRaisesEvents = true;

        static C1HeaderedContentControl()
        {
            // Points the default style lookup at this type so the theme's style for
            // C1HeaderedContentControl is used rather than ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1HeaderedContentControl),
                new FrameworkPropertyMetadata(typeof(C1HeaderedContentControl)));
            // The container itself is not a focus stop by default, so tabbing moves directly into
            // its content.
            IsTabStopProperty.OverrideMetadata(typeof(C1HeaderedContentControl),
                new FrameworkPropertyMetadata(false));
        }

        public C1HeaderedContentControl()
        {
            // Loaded resets the state without transitions, covering controls that are loaded again
            // after being removed from the tree.
            this.Loaded += new RoutedEventHandler(OnC1HeaderedContentControlLoaded);
            // Enabling or disabling must switch between Disabled and the Normal or MouseOver
            // states.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnC1HeaderedContentControlIsEnabledChanged);
            // The licence check runs during construction, before any template is applied.
            this.Initialize();
        }

        private void Initialize()
        {
            VerifyLicense();
        }

        internal virtual void VerifyLicense()
        {
            LicenseHelper.License(typeof(C1HeaderedContentControl), this);
        }

        private void OnHeaderChanged(object oldHeader)
        {
            if (_elementHeaderPresenter != null)
            {
                // Before a template is applied there is no presenter yet;
                // InitializeHeaderPresenterPart pushes the header in once the part is found.
                _elementHeaderPresenter.Content = Header;
            }
            // Header is registered as a logical child so that resource lookup, inherited
            // properties and ElementName bindings inside a header element work outside the
            // template. The old value must leave the logical tree first, or the same element could
            // be parented twice.
            RemoveLogicalChild(oldHeader);
            AddLogicalChild(Header);
        }

        private void InitializeHeaderPresenterPart()
        {
            _elementHeaderPresenter.Content = Header;
            FrameworkElement headerElement = Header as FrameworkElement;
            if (headerElement != null)
            {
                // Only applied when the header is itself an element; plain strings or data objects
                // get their style through HeaderTemplate or the template's bindings instead.
                headerElement.SetValue(Control.FontStyleProperty, HeaderFontStyle);
            }
        }

        private void DetachHeaderPresenterPartEvents()
        {
            if (_elementHeaderPresenter != null)
            {
                _elementHeaderPresenter.Content = null;
            }
        }

        public override void OnApplyTemplate()
        {
            // Clears the content of the presenter from the previous template so the same header
            // object is not shown by two presenters at once.
            DetachHeaderPresenterPartEvents();

            string errorInfo = string.Empty;

            base.OnApplyTemplate();
            // The presenter is optional: a template without it is accepted and simply shows no
            // header.
            _elementHeaderPresenter = GetTemplatePart<ContentPresenter>(HeaderPresenterElementName, isRequired: false, errorMessage: ref errorInfo);
            if (_elementHeaderPresenter != null)
            {
                InitializeHeaderPresenterPart();
            }

            // errorInfo is only filled in by failed required parts; since the only part here is
            // optional, the exception branch is reached only if that helper reports an error for
            // optional parts.
            if (!string.IsNullOrEmpty(errorInfo))
            {
                // With no template there is nothing to complain about, so the method returns
                // quietly.
                if (Template == null)
                    return;

                // In the designer the error is swallowed so a broken template does not stop the
                // design surface.
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1HeaderedContentControl.\nDetails: {0}", errorInfo));
            }
            else
            {
                // The first state after applying a template is set without transitions, so it
                // appears immediately.
                ChangeVisualStateCommon(false);
            }
        }

        private T GetTemplatePart<T>(string name, bool isRequired, ref string errorMessage) where T : class
        {
            DependencyObject templatePart = GetTemplateChild(name);
            // The check records problems in errorMessage instead of throwing, letting
            // OnApplyTemplate gather every problem and report them in one exception.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
                "template part", name, templatePart, isRequired, ref errorMessage);
            return templatePart as T;
        }

        private static T GetTemplateResource<T>(FrameworkElement el, string name, bool isRequired, ref string errorMessage) where T : class
        {
            // Looks only in the element's own Resources dictionary, not in parent or application
            // resources.
            object resource = el.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
                "resource", name, resource, isRequired, ref errorMessage);
            return resource as T;
        }

        private static Storyboard GetTemplateStoryboard(FrameworkElement el, string name, bool isRequired, ref string errorMessage)
        {
            return GetTemplateResource<Storyboard>(el, name, isRequired, ref errorMessage);
        }

        private void OnC1HeaderedContentControlLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateCommon(false);
        }

        private void OnC1HeaderedContentControlIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }
    }
}
