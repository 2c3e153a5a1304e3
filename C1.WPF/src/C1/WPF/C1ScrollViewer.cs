/*
 * Wraps a ScrollViewer found in the control template under the part name "ScrollViewer", mirrors
 * its scroll state into this control's own dependency properties, and offers stepwise and
 * edge-to-edge scroll methods plus routed commands that call them. The static constructor binds
 * all eight move commands at class level to one handler, which dispatches on the command to a
 * scroll method. Every scroll method ends in ScrollToVerticalOffset or ScrollToHorizontalOffset,
 * which forward to the inner viewer and throw until OnApplyTemplate has found it. Once found,
 * InitializeScrollViewer binds the inner viewer's offsets, extents and viewport sizes into this
 * control and hooks its LayoutUpdated event, where the four CanScroll flags are recomputed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// ScrollViewer that reacts on mouse and keyboard.
    /// </summary>
    [System.ComponentModel.LicenseProvider()]
    [TemplatePart(Name = ScrollViewerElementName, Type = typeof(ScrollViewer))]
    public partial class C1ScrollViewer : ContentControl
    {
        /// <summary>
        /// Identifies the ExtentHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ExtentWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the HorizontalOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ScrollableHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ScrollableWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableWidthProperty = DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the VerticalOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ViewportHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ViewportWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollUp dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollUpProperty = DependencyProperty.Register("CanScrollUp", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollRight dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollRightProperty = DependencyProperty.Register("CanScrollRight", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollLeft dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollLeftProperty = DependencyProperty.Register("CanScrollLeft", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollDown dependency property.
        /// </summary>

        public static readonly DependencyProperty CanScrollDownProperty = DependencyProperty.Register("CanScrollDown", typeof(bool), typeof(C1ScrollViewer), null);


        /// <summary>
        /// Step sizes used by ScrollUp/Down/Left/Right, default 20.0; with VerticalOffset 50 and
        /// the default, ScrollUp requests 30 and two more calls request 10 and then -10, since this
        /// class never clamps the requested offset.
        /// </summary>
        public static readonly DependencyProperty HorizontalSmallChangeProperty = DependencyProperty.Register("HorizontalSmallChange", typeof(double), typeof(C1ScrollViewer), new PropertyMetadata(20.0));
        public static readonly DependencyProperty VerticalSmallChangeProperty = DependencyProperty.Register("VerticalSmallChange", typeof(double), typeof(C1ScrollViewer), new PropertyMetadata(20.0));

        /// <summary>
        /// Registered without metadata, so both default to Visibility.Visible; in this class they
        /// are only read in OnScrollViewerLayoutUpdated to gate the CanScroll flags, and they do
        /// not set the inner viewer's scroll bars.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(Visibility), typeof(C1ScrollViewer), null);            
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(Visibility), typeof(C1ScrollViewer), null);

        /// <summary>
        /// With no metadata its default is ClickMode.Release, the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register("ScrollMode", typeof(ClickMode), typeof(C1ScrollViewer), null);


        /// <summary>
        /// Overrides the default style key so the theme style for C1ScrollViewer is applied, then
        /// registers one class-level binding per move command; class bindings apply to every
        /// instance, so no per-instance CommandBindings are needed for the commands to work.
        /// </summary>
        static C1ScrollViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ScrollViewer), new FrameworkPropertyMetadata(typeof(C1ScrollViewer)));            
            // register handler for mouse and keyboard commands
            System.Windows.Input.CommandBinding scrollUpBinding = new System.Windows.Input.CommandBinding(MoveUpCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            // Each binding points at the same OnCommandExecuted, which tells commands apart by
            // e.Command, so a new command needs both a binding here and a branch there.
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollUpBinding);
            System.Windows.Input.CommandBinding scrollDownBinding = new System.Windows.Input.CommandBinding(MoveDownCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollDownBinding);
            System.Windows.Input.CommandBinding scrollRightBinding = new System.Windows.Input.CommandBinding(MoveRightCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollRightBinding);
            System.Windows.Input.CommandBinding scrollLeftBinding = new System.Windows.Input.CommandBinding(MoveLeftCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollLeftBinding);
            System.Windows.Input.CommandBinding scrollToTopBinding = new System.Windows.Input.CommandBinding(MoveTopCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollToTopBinding);
            System.Windows.Input.CommandBinding scrollToBottomBinding = new System.Windows.Input.CommandBinding(MoveBottomCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollToBottomBinding);
            System.Windows.Input.CommandBinding scrollToRightEndBinding = new System.Windows.Input.CommandBinding(MoveRightEndCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollToRightEndBinding);
            System.Windows.Input.CommandBinding scrollToLeftEndBinding = new System.Windows.Input.CommandBinding(MoveLeftEndCommand, new System.Windows.Input.ExecutedRoutedEventHandler(OnCommandExecuted));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), scrollToLeftEndBinding);
        }

        /// <summary>
        /// Handles the executed commands.
        /// </summary>
        private static void OnCommandExecuted(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The bindings are registered on the C1ScrollViewer type, so the sender is the
            // C1ScrollViewer instance handling the command.
            var sv = (C1ScrollViewer)target;
            // Commands are compared by reference with the static fields; a command matching none
            // of them falls through and does nothing.
            if (e.Command == MoveUpCommand)
            {
                sv.ScrollUp();
                return;
            }
            if (e.Command == MoveDownCommand)
            {
                sv.ScrollDown();
                return;
            }
            if (e.Command == MoveRightCommand)
            {
                sv.ScrollRight();
                return;
            }
            if (e.Command == MoveLeftCommand)
            {
                sv.ScrollLeft();
                return;
            }
            // The last four commands jump to an absolute edge instead of stepping by the
            // SmallChange values.
            if (e.Command == MoveTopCommand)
            {
                sv.ScrollToTop();
                return;
            }
            if (e.Command == MoveBottomCommand)
            {
                sv.ScrollToBottom();
                return;
            }
            if (e.Command == MoveRightEndCommand)
            {
                sv.ScrollToRightEnd();
                return;
            }
            if (e.Command == MoveLeftEndCommand)
            {
                sv.ScrollToLeftEnd();
                return;
            }
        }

        /// <summary>
        /// All vertical movement funnels through here, so before a template part has been found
        /// every vertical scroll method throws "Template not applied"; the offset is passed to the
        /// inner viewer unchanged.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            VerifyTemplateApplied();
            _elementScrollViewer.ScrollToVerticalOffset(offset);
        }
        /// <summary>
        /// Horizontal counterpart of ScrollToVerticalOffset, with the same template check.
        /// </summary>
        public void ScrollToHorizontalOffset(double offset)
        {
            VerifyTemplateApplied();
            _elementScrollViewer.ScrollToHorizontalOffset(offset);
        }

        /// <summary>
        /// Reads VerticalOffset from this control's bound property rather than from the inner
        /// viewer; with VerticalOffset 100 and VerticalSmallChange 20 it requests offset 80.
        /// </summary>
        public void ScrollUp()
        {
            this.ScrollToVerticalOffset(this.VerticalOffset - this.VerticalSmallChange);
        }

        /// <summary>
        /// Adds the step with no upper bound check, so near the bottom the requested offset may
        /// pass ExtentHeight - ViewportHeight.
        /// </summary>
        public void ScrollDown()
        {
            this.ScrollToVerticalOffset(this.VerticalOffset + this.VerticalSmallChange);
        }

        public void ScrollRight()
        {
            this.ScrollToHorizontalOffset(this.HorizontalOffset + this.HorizontalSmallChange);
        }

        public void ScrollLeft()
        {
            this.ScrollToHorizontalOffset(this.HorizontalOffset - this.HorizontalSmallChange);
        }

        /// <summary>
        /// Two separate calls, vertical first; if the template is missing, ScrollToTop throws and
        /// ScrollToLeftEnd is never reached.
        /// </summary>
        public void ScrollToHome()
        {
            this.ScrollToTop();
            this.ScrollToLeftEnd();
        }

        /// <summary>
        /// Same pattern as ScrollToHome but toward the bottom and right edges.
        /// </summary>
        public void ScrollToEnd()
        {
            this.ScrollToBottom();
            this.ScrollToRightEnd();
        }

        public void ScrollToTop()
        {
            this.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// The bottom offset is extent minus viewport: extent 1000 and viewport 300 give 700;
        /// content shorter than the viewport, such as 200 against 300, yields a request of -100.
        /// </summary>
        public void ScrollToBottom()
        {
            this.ScrollToVerticalOffset(this.ExtentHeight - this.ViewportHeight);
        }

        /// <summary>
        /// Same derivation as ScrollToBottom on the horizontal axis, from ExtentWidth and
        /// ViewportWidth.
        /// </summary>
        public void ScrollToRightEnd()
        {
            this.ScrollToHorizontalOffset(this.ExtentWidth - this.ViewportWidth);
        }

        public void ScrollToLeftEnd()
        {
            this.ScrollToHorizontalOffset(0);
        }

        /// <summary>
        /// Called from OnApplyTemplate only after the part was found; the eight bindings are the
        /// sole source of the read-only size and offset properties, which stay 0 before this runs.
        /// </summary>
        private void InitializeScrollViewer()
        {
            SetBinding(C1ScrollViewer.VerticalOffsetProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.VerticalOffset));
            SetBinding(C1ScrollViewer.HorizontalOffsetProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.HorizontalOffset));
            SetBinding(C1ScrollViewer.ExtentHeightProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ExtentHeight));
            SetBinding(C1ScrollViewer.ExtentWidthProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ExtentWidth));
            SetBinding(C1ScrollViewer.ScrollableHeightProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ScrollableHeight));
            SetBinding(C1ScrollViewer.ScrollableWidthProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ScrollableWidth));
            SetBinding(C1ScrollViewer.ViewportHeightProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ViewportHeight));
            SetBinding(C1ScrollViewer.ViewportWidthProperty, new System.Windows.Data.Binding().From(_elementScrollViewer, x => x.ViewportWidth));
            // Both inner scroll bars are forced to Visible regardless of the template's settings,
            // in line with the comment in OnScrollViewerLayoutUpdated that the CanScroll flags
            // depend on visible scroll bars.
            _elementScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            _elementScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            // PrepareTemplate removes this handler from the previous part before a new template is
            // looked up, so each re-templating leaves the handler attached to only the current
            // inner viewer.
            _elementScrollViewer.LayoutUpdated += new EventHandler(OnScrollViewerLayoutUpdated);
        }
        /// <summary>
        /// Runs from the constructor, before any template is applied, passing this type and
        /// instance to the licensing helper.
        /// </summary>
        private void ApplyLicense()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1ScrollViewer), this);
        }

        /// <summary>
        /// Recomputes all four CanScroll flags on every layout pass of the inner viewer; each axis
        /// needs this control's visibility setting and the inner viewer's computed visibility to
        /// both count as visible.
        /// </summary>
        private void OnScrollViewerLayoutUpdated(object s, EventArgs e)
        {
            // CanScrollUp/Right/Left/Down properties are not computed unless scrollbarvisibility is visible
            bool canScrollVertically = VerticalScrollBarVisibility.ToBool() && _elementScrollViewer.ComputedVerticalScrollBarVisibility.ToBool();
            CanScrollUp = canScrollVertically && VerticalOffset > 0 && ScrollableHeight > 0;
            // Down is allowed while the offset is below extent minus viewport: extent 1000,
            // viewport 300 and offset 700 give CanScrollUp true and CanScrollDown false, while
            // offset 0 gives the reverse.
            CanScrollDown = canScrollVertically && VerticalOffset < ExtentHeight - ViewportHeight && ScrollableHeight > 0;
            bool canScrollHorizontally = HorizontalScrollBarVisibility.ToBool() && _elementScrollViewer.ComputedHorizontalScrollBarVisibility.ToBool();
            CanScrollLeft = canScrollHorizontally && HorizontalOffset > 0 && ScrollableWidth > 0;
            // Horizontal flags follow the same rule; with ScrollableWidth 0 both stay false
            // whatever the offset.
            CanScrollRight = canScrollHorizontally && HorizontalOffset < ExtentWidth - ViewportWidth && ScrollableWidth > 0;
        }

        /// <summary>
        /// Throws if the template has not been applied yet.
        /// </summary>
        private void VerifyTemplateApplied()
        {
            // The field is null before OnApplyTemplate, and also after it when the named part is
            // absent or is not a ScrollViewer, because the lookup uses an "as" cast.
            if (this._elementScrollViewer == null)
            {
                throw new Exception("Template not applied");
            }
        }

        /// <summary>
        /// Gets a value that represents the vertical size of the ScrollViewer when measuring content.
        /// </summary>
        public double ExtentHeight
        {
            // This and the other size and offset getters below read values supplied only by the
            // bindings in InitializeScrollViewer; there is no public setter, and before binding
            // they return the type default of 0.
            get { return (double)GetValue(ExtentHeightProperty); }
        }

        /// <summary>
        /// Gets a value that represents the horizontal size of the ScrollViewer when measuring content.
        /// </summary>
        public double ExtentWidth
        {
            get { return (double)GetValue(ExtentWidthProperty); }
        }

        /// <summary>
        /// Gets a value that represents the distance the content has been scrolled horizontally.
        /// </summary>
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
        }

        /// <summary>
        /// Gets a value that represents the vertical size of the area beyond the viewport that can be scrolled.
        /// </summary>
        public double ScrollableHeight
        {
            get { return (double)GetValue(ScrollableHeightProperty); }
        }

        /// <summary>
        /// Gets a value that represents the horizontal size of the area beyond the viewport that can be scrolled.
        /// </summary>
        public double ScrollableWidth
        {
            get { return (double)GetValue(ScrollableWidthProperty); }
        }

        /// <summary>
        /// Gets a value that represents the distance the content has been scrolled vertically.
        /// </summary>
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
        }
        /// <summary>
        /// Gets a value that represents the vertical size of the content's viewable area.
        /// </summary>
        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
        }

        /// <summary>
        /// Gets a value that represents the horizontal size of the content's viewable area.
        /// </summary>
        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
        }

        /// <summary>
        /// Gets a value indicating whether the ScrollViewer could scroll up if necessary.
        /// </summary>
        public bool CanScrollUp
        {
            get { return (bool)GetValue(CanScrollUpProperty); }
            // In this class only OnScrollViewerLayoutUpdated writes these flags, so any value set
            // elsewhere is replaced on the next layout pass of the inner viewer.
            internal set { SetValue(CanScrollUpProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the ScrollViewer could scroll right if necessary.
        /// </summary>
        public bool CanScrollRight
        {
            get { return (bool)GetValue(CanScrollRightProperty); }
            internal set { SetValue(CanScrollRightProperty, value); }
        }
        /// <summary>
        /// Gets a value indicating whether the ScrollViewer could scroll left if necessary.
        /// </summary>
        public bool CanScrollLeft
        {
            get { return (bool)GetValue(CanScrollLeftProperty); }
            internal set { SetValue(CanScrollLeftProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the ScrollViewer could scroll down if necessary.
        /// </summary>
        public bool CanScrollDown
        {
            get { return (bool)GetValue(CanScrollDownProperty); }
            internal set { SetValue(CanScrollDownProperty, value); }
        }

        /// <summary>
        /// Backs the step used by ScrollLeft and ScrollRight; ScrollLeft subtracts it and
        /// ScrollRight adds it.
        /// </summary>
        public double HorizontalSmallChange
        {
            get { return (double)GetValue(HorizontalSmallChangeProperty); }
            set { SetValue(HorizontalSmallChangeProperty, value); }
        }

        public double VerticalSmallChange
        {
            get { return (double)GetValue(VerticalSmallChangeProperty); }
            set { SetValue(VerticalSmallChangeProperty, value); }
        }

        /// <summary>
        /// Combined with the inner viewer's computed vertical visibility to decide whether
        /// CanScrollUp and CanScrollDown may be true.
        /// </summary>
        public Visibility VerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }
        public Visibility HorizontalScrollBarVisibility
        {
            get { return (Visibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public ClickMode ScrollMode
        {
            get { return (ClickMode)GetValue(ScrollModeProperty); }
            set { SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// Only licensing happens here; the inner viewer is unknown until OnApplyTemplate, so
        /// scroll methods called earlier throw.
        /// </summary>
        public C1ScrollViewer()
        {
            ApplyLicense();
        }

        /// <summary>
        /// Resolves the content template: the selector's choice is taken first, but a non-null
        /// ContentTemplate overrides it; e.g. with ContentTemplate null and the selector returning
        /// A, ContentTemplate becomes A, and on a later pass A is non-null and wins over whatever
        /// the selector returns then.
        /// </summary>
        private void PrepareTemplate()
        {
            var selectedContentTemplate = default(DataTemplate);
            if (this.ContentTemplateSelector != null)
            {
                selectedContentTemplate = this.ContentTemplateSelector.SelectTemplate(this.Content, this);
            }
            if (this.ContentTemplate != null)
            {
                selectedContentTemplate = this.ContentTemplate;
            }
            this.ContentTemplate = selectedContentTemplate;

            // Detaches from the old inner viewer before OnApplyTemplate replaces the field, so the
            // previous viewer stops driving this control's flags.
            if (_elementScrollViewer != null)
            {
                _elementScrollViewer.LayoutUpdated -= OnScrollViewerLayoutUpdated;
            }
        }


        /// <summary>
        /// Order matters: PrepareTemplate runs first so the old part is unhooked while the field
        /// still refers to it, then the base applies the template, then the part is looked up and,
        /// if present, initialized.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.PrepareTemplate();
            // Starts empty and is filled through the ref parameter of the helper; a non-empty
            // value after the lookup means a required part was reported.
            string templatePartMessage = string.Empty;

            base.OnApplyTemplate();

            // The field is overwritten even when the lookup fails, so a template without the part
            // leaves it null and the scroll methods throw.
            this._elementScrollViewer = GetTemplateChildHelper<ScrollViewer>(ScrollViewerElementName, true, ref templatePartMessage);

            // initialize only if required template parts avaliable
            if (this._elementScrollViewer != null)
            {
                InitializeScrollViewer();
            }

            // required template parts are missing. throw exception unless in design mode
            if (!string.IsNullOrEmpty(templatePartMessage) && Template != null)
            {
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ScrollViewer.\nDetails: {0}", templatePartMessage));
                }
            }
        }


        /// <summary>
        /// Fetches the named template child, hands it with its expected type, the kind "template
        /// part" and the name to ApplyTemplateHelper.VerifyTemplateChild, and returns it cast with
        /// "as", so a child of the wrong type comes back as null.
        /// </summary>
        private T GetTemplateChildHelper<T>(string childName, bool throwIfMissing, ref string missingParts) where T : class
        {
            var child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, throwIfMissing, ref missingParts);
            return child as T;
        }
        /// <summary>
        /// Same check for a resource: the key is looked up in fe.Resources, which yields null for a
        /// missing key, and the result is returned via an "as" cast.
        /// </summary>
        private static T GetResourceHelper<T>(FrameworkElement fe, string resourceName, bool throwIfMissing, ref string missingParts) where T : class
        {
            var child = fe.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, child, throwIfMissing, ref missingParts);
            return child as T;
        }

        /// <summary>
        /// Typed shortcut over GetResourceHelper for Storyboard resources.
        /// </summary>
        private static System.Windows.Media.Animation.Storyboard GetStoryboardHelper(FrameworkElement fe, string resourceName, bool throwIfMissing, ref string missingParts)
        {
            return GetResourceHelper<System.Windows.Media.Animation.Storyboard>(fe, resourceName, throwIfMissing, ref missingParts);
        }
    }
}
