/*
 * C1ProgressBar is a WPF RangeBase control that shows either a "Determinate" or an "Indeterminate"
 * visual state, chosen only by IsIndeterminate. When it is indeterminate, a looping storyboard
 * built in code slides a container grid, five ellipses and five borders from the template along X.
 * The constructor hooks Loaded and IsEnabledChanged, runs licensing and creates the template
 * settings object, whose PropertyChanged event rebuilds and restarts the storyboard.
 * OnApplyTemplate sets the state, fetches the named parts, builds the storyboard and begins it.
 * Until a template is applied there is no storyboard, so IsIndeterminate changes only switch the
 * visual state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using C1.Util.Licensing;

namespace C1.WPF
{
    /// <summary>
    /// Represents a ProgressBar that indicates the progress of a given operation.
    /// The progress value of a ProgressBar falls between a minimum value and a maximum value.
    /// </summary>
    [TemplateVisualState(Name = "Indeterminate", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Determinate", GroupName = "CommonStates")]
    [LicenseProvider]
    public class C1ProgressBar : RangeBase
    {
        #region Fields

        /// <summary>
        /// Created once in License and never reassigned, so TemplateSettings returns the same
        /// instance for the life of the control; its positions feed the keyframes and are read only
        /// when the storyboard is built.
        /// </summary>
        private C1ProgressBarTemplateSettings _templateSettings;
        /// <summary>
        /// Template parts B1 to B5; each is null if the template lacks a part of that name or of
        /// type Border.
        /// </summary>
        private Border _border1;
        private Border _border2;
        private Border _border3;
        private Border _border4;
        private Border _border5;
        /// <summary>
        /// Template parts E1 to E5, fetched the same way as the borders, each animated with a
        /// slightly later start than the one before it.
        /// </summary>
        private Ellipse _ellipse1;
        private Ellipse _ellipse2;
        private Ellipse _ellipse3;
        private Ellipse _ellipse4;
        private Ellipse _ellipse5;
        /// <summary>
        /// Replaced with a new storyboard each time InitContainerAnimation runs; stays null until
        /// the template has been applied.
        /// </summary>
        private Storyboard _containerStoryboard;
        /// <summary>
        /// Template part EllipseGrid, which the storyboard's first animation slides as a whole
        /// while the ellipses and borders move inside it.
        /// </summary>
        private Grid _ellipseGrid;

        /// <summary>
        /// Set to true in OnApplyTemplate and not read anywhere in this class.
        /// </summary>
        internal bool _isLoaded;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ProgressBar"/> class.
        /// </summary>
        public C1ProgressBar()
        {
            // Loaded sets the state without transitions, while an IsEnabled change uses
            // transitions, though neither handler looks at IsEnabled itself.
            Loaded += new RoutedEventHandler(C1ProgressBar_Loaded);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(C1ProgressBar_IsEnabledChanged);
            // Runs last, so both handlers are already attached when the template settings object
            // is created.
            License();
        }
        #endregion

        #region "License For Dialog Preview Control"
        private void License()
        {
            // Passes the control type and this instance to the licensing helper before any
            // template settings exist.
            LicenseHelper.License(typeof(C1ProgressBar), this);

            // The settings object is handed this control, and the subscription that follows makes
            // any of its property changes rebuild the animation.
            _templateSettings = new C1ProgressBarTemplateSettings(this);
            _templateSettings.PropertyChanged += new PropertyChangedEventHandler(OnTemplateSettingsChanged);
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Called when a derived class's template has been applied to the instance.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call comes first. The visual state is then set before the template parts
            // are fetched and the storyboard is built, so the storyboard is started from
            // FetchTemplateChild, not here.
            base.OnApplyTemplate();

            _isLoaded = true;
            ChangeVisualStateCommon(false);
            FetchTemplateChild();
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// The keyframe values are copied out of TemplateSettings when the storyboard is built, so
        /// a settings change only reaches the animation by building a new storyboard and beginning
        /// it again.
        /// </summary>
        private void OnTemplateSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            InitContainerAnimation();
            StartAnimation();
        }

        void C1ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the state once the control is loaded, without transitions, in case
            // IsIndeterminate was set before any template was applied.
            ChangeVisualStateCommon(false);
        }

        void C1ProgressBar_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The resulting state depends only on IsIndeterminate, so this re-applies the current
            // state with transitions.
            ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// VisualState for the Determinate and Indeterminate ProgressBar.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // The two state names match the TemplateVisualState attributes on the class; the same
            // state is requested again on every call.
            if (IsIndeterminate)
            {
                VisualStateHelper.GoToState(this, "Indeterminate", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Determinate", useTransitions);
            }
        }
        #endregion

        #region Private Methods
        private void FetchTemplateChild()
        {
            // GetTemplateChild with an "as" cast leaves a field null when the part is missing or
            // is of another type.
            _ellipseGrid = this.GetTemplateChild("EllipseGrid") as Grid;
            _border1 = this.GetTemplateChild("B1") as Border;
            _border2 = this.GetTemplateChild("B2") as Border;
            _border3 = this.GetTemplateChild("B3") as Border;
            _border4 = this.GetTemplateChild("B4") as Border;
            _border5 = this.GetTemplateChild("B5") as Border;

            _ellipse1 = this.GetTemplateChild("E1") as Ellipse;
            _ellipse2 = this.GetTemplateChild("E2") as Ellipse;
            _ellipse3 = this.GetTemplateChild("E3") as Ellipse;
            _ellipse4 = this.GetTemplateChild("E4") as Ellipse;
            _ellipse5 = this.GetTemplateChild("E5") as Ellipse;

            // Built only after every part has been fetched, because Storyboard.SetTarget stores
            // the element references that exist at build time.
            InitContainerAnimation();
            StartAnimation();
        }
        private void InitContainerAnimation()
        {
            _containerStoryboard = new Storyboard();
            // With RepeatBehavior.Forever the whole cycle restarts as soon as its longest child
            // ends.
            _containerStoryboard.RepeatBehavior = RepeatBehavior.Forever;

            // The grid slides from ContainerAnimationStartPosition to
            // ContainerAnimationEndPosition over 3.917 seconds. That is the longest child, so one
            // cycle lasts 3.917 seconds and each ellipse holds its end position until the cycle
            // restarts; ellipse 5 finishes at 3.667, so it holds for 0.25 seconds.
            DoubleAnimation animation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(3.917),
                From = TemplateSettings.ContainerAnimationStartPosition,
                To = TemplateSettings.ContainerAnimationEndPosition,
            };
            // The path resolves only if the template gives the grid a TranslateTransform as its
            // RenderTransform; every ellipse and border target uses the same path and needs the
            // same.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(animation, _ellipseGrid);

            // Ellipse 1 eases from 0 to EllipseAnimationWellPosition between 0 and 1 second, using
            // spline (0.4, 0, 0.6, 1), which is slow at both ends. It holds there until 2 seconds,
            // then eases to EllipseAnimationEndPosition by 3 seconds.
            DoubleAnimationUsingKeyFrames ellipse1Animation = new DoubleAnimationUsingKeyFrames();
            ellipse1Animation.KeyFrames = new DoubleKeyFrameCollection();
            ellipse1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            ellipse1Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)), new KeySpline(0.4, 0, 0.6, 1)));
            ellipse1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2))));
            ellipse1Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationEndPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3)), new KeySpline(0.4, 0, 0.6, 1)));
            Storyboard.SetTargetProperty(ellipse1Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(ellipse1Animation, _ellipse1);

            // Same shape as ellipse 1 with an extra hold at 0, so every keyframe is 0.167 seconds
            // later. Ellipses 3, 4 and 5 add 0.333, 0.5 and 0.667 seconds, which staggers the five
            // dots.
            DoubleAnimationUsingKeyFrames ellipse2Animation = new DoubleAnimationUsingKeyFrames();
            ellipse2Animation.KeyFrames = new DoubleKeyFrameCollection();
            ellipse2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            ellipse2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.167))));
            ellipse2Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.167)), new KeySpline(0.4, 0, 0.6, 1)));
            ellipse2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.167))));
            ellipse2Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationEndPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.167)), new KeySpline(0.4, 0, 0.6, 1)));
            Storyboard.SetTargetProperty(ellipse2Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(ellipse2Animation, _ellipse2);

            DoubleAnimationUsingKeyFrames ellipse3Animation = new DoubleAnimationUsingKeyFrames();
            ellipse3Animation.KeyFrames = new DoubleKeyFrameCollection();
            ellipse3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            ellipse3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.333))));
            ellipse3Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.333)), new KeySpline(0.4, 0, 0.6, 1)));
            ellipse3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.333))));
            ellipse3Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationEndPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.333)), new KeySpline(0.4, 0, 0.6, 1)));
            Storyboard.SetTargetProperty(ellipse3Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(ellipse3Animation, _ellipse3);

            DoubleAnimationUsingKeyFrames ellipse4Animation = new DoubleAnimationUsingKeyFrames();
            ellipse4Animation.KeyFrames = new DoubleKeyFrameCollection();
            ellipse4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            ellipse4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            ellipse4Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.5)), new KeySpline(0.4, 0, 0.6, 1)));
            ellipse4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.5))));
            ellipse4Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationEndPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.5)), new KeySpline(0.4, 0, 0.6, 1)));
            Storyboard.SetTargetProperty(ellipse4Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(ellipse4Animation, _ellipse4);

            DoubleAnimationUsingKeyFrames ellipse5Animation = new DoubleAnimationUsingKeyFrames();
            ellipse5Animation.KeyFrames = new DoubleKeyFrameCollection();
            ellipse5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            ellipse5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.667))));
            ellipse5Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.667)), new KeySpline(0.4, 0, 0.6, 1)));
            ellipse5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(TemplateSettings.EllipseAnimationWellPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.667))));
            ellipse5Animation.KeyFrames.Add(new SplineDoubleKeyFrame(TemplateSettings.EllipseAnimationEndPosition, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.667)), new KeySpline(0.4, 0, 0.6, 1)));
            Storyboard.SetTargetProperty(ellipse5Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(ellipse5Animation, _ellipse5);

            // The border keyframes set no easing function, so they move linearly. Border 1 goes
            // from -50 to 0 by 0.5 seconds, holds until 2 seconds, then moves to 100 by 3 seconds.
            // Its hold ends at the same time as ellipse 1's.
            DoubleAnimationUsingKeyFrames border1Animation = new DoubleAnimationUsingKeyFrames();
            border1Animation.KeyFrames = new DoubleKeyFrameCollection();
            border1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(-50, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            border1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            border1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2))));
            border1Animation.KeyFrames.Add(new EasingDoubleKeyFrame(100, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3))));
            Storyboard.SetTargetProperty(border1Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(border1Animation, _border1);

            // Border 2 also starts at time zero but reaches 0 later, at 0.667 seconds, so it
            // enters more slowly. Its hold ends at 2.167 seconds, matching ellipse 2, and borders
            // 3 to 5 follow at the same 0.167-second step.
            DoubleAnimationUsingKeyFrames border2Animation = new DoubleAnimationUsingKeyFrames();
            border2Animation.KeyFrames = new DoubleKeyFrameCollection();
            border2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(-50, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            border2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.667))));
            border2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.167))));
            border2Animation.KeyFrames.Add(new EasingDoubleKeyFrame(100, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.167))));
            Storyboard.SetTargetProperty(border2Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(border2Animation, _border2);

            DoubleAnimationUsingKeyFrames border3Animation = new DoubleAnimationUsingKeyFrames();
            border3Animation.KeyFrames = new DoubleKeyFrameCollection();
            border3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(-50, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            border3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.833))));
            border3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.333))));
            border3Animation.KeyFrames.Add(new EasingDoubleKeyFrame(100, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.333))));
            Storyboard.SetTargetProperty(border3Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(border3Animation, _border3);

            DoubleAnimationUsingKeyFrames border4Animation = new DoubleAnimationUsingKeyFrames();
            border4Animation.KeyFrames = new DoubleKeyFrameCollection();
            border4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(-50, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            border4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            border4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.5))));
            border4Animation.KeyFrames.Add(new EasingDoubleKeyFrame(100, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.5))));
            Storyboard.SetTargetProperty(border4Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(border4Animation, _border4);

            DoubleAnimationUsingKeyFrames border5Animation = new DoubleAnimationUsingKeyFrames();
            border5Animation.KeyFrames = new DoubleKeyFrameCollection();
            border5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(-50, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            border5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.167))));
            border5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.667))));
            border5Animation.KeyFrames.Add(new EasingDoubleKeyFrame(100, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3.667))));
            Storyboard.SetTargetProperty(border5Animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            Storyboard.SetTarget(border5Animation, _border5);

            // A storyboard runs its children in parallel from time zero, so the order of these Add
            // calls does not change any timing.
            _containerStoryboard.Children.Add(animation);
            _containerStoryboard.Children.Add(ellipse1Animation);
            _containerStoryboard.Children.Add(ellipse2Animation);
            _containerStoryboard.Children.Add(ellipse3Animation);
            _containerStoryboard.Children.Add(ellipse4Animation);
            _containerStoryboard.Children.Add(ellipse5Animation);
            _containerStoryboard.Children.Add(border1Animation);
            _containerStoryboard.Children.Add(border2Animation);
            _containerStoryboard.Children.Add(border3Animation);
            _containerStoryboard.Children.Add(border4Animation);
            _containerStoryboard.Children.Add(border5Animation);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets an object used to configure the 
        /// <see cref="C1ProgressBar"/> control
        /// at run time.
        /// </summary>
        public C1ProgressBarTemplateSettings TemplateSettings
        {
            // Never null after construction, because the constructor calls License, which assigns
            // the field.
            get
            {
                return _templateSettings;
            }
        }
        #endregion

        #region OnIsIndeterminateChanged
        private void OnIsIndeterminateChanged(bool oldIsIndeterminate)
        {
            // The old value is passed in but not used here; StartAnimation only begins the
            // storyboard if the new value is true.
            StartAnimation();
        }

        private void StartAnimation()
        {
            // The storyboard is null before the template is applied. Begin is called only when the
            // storyboard exists and the bar is indeterminate; otherwise the storyboard is left as
            // it is.
            if (_containerStoryboard != null && IsIndeterminate)
            {
                // Begin(this) starts the storyboard with this control as the containing object;
                // each child already has its own target element from SetTarget.
                _containerStoryboard.Begin(this);
            }
        }
        #endregion

        #region IsIndeterminate
        /// <summary>
        /// Gets or sets if the ProgressBar has progress to report.
        /// </summary>
        public bool IsIndeterminate
        {
            get
            {
                // The metadata supplies only a change callback, so the default value is false and
                // a new bar starts in the Determinate state.
                return (bool)GetValue(IsIndeterminateProperty);
            }
            set
            {
                SetValue(IsIndeterminateProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsIndeterminate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="IsIndeterminate"/> dependency property.</returns>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate",
            typeof(bool), typeof(C1ProgressBar),
            new PropertyMetadata((d, e) =>
            {
                // The property is registered on C1ProgressBar, so d is expected to be that type
                // here.
                var c1pb = d as C1ProgressBar;
                var oldIsIndeterminate = (bool)e.OldValue;
                // The animation is started before the visual state changes, so the storyboard is
                // already running when the Indeterminate state is entered with transitions.
                c1pb.OnIsIndeterminateChanged(oldIsIndeterminate);
                c1pb.ChangeVisualStateCommon(true);
            }));
        #endregion

        #region CornerRadius
        /// <summary>
        /// Gets or sets the CornerRadius property of the ProgressBar.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                // CornerRadius is registered with null metadata, so its default is a zero radius
                // on all corners and no change callback runs; a new value affects neither the
                // visual state nor the storyboard.
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="CornerRadius"/> dependency property.</returns>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ProgressBar), null);
        #endregion

        #region IndeterminateForeground
        /// <summary>
        /// Gets or sets the Indeterminate Foreground property of the ProgressBar.
        /// </summary>
        public Brush IndeterminateForeground
        {
            get
            {
                // Like CornerRadius, this property has no metadata, so its default is null and
                // setting it triggers no code in this class.
                return (Brush)GetValue(IndeterminateForegroundProperty);
            }
            set
            {
                SetValue(IndeterminateForegroundProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IndeterminateForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="IndeterminateForeground"/> dependency property.</returns>
        public static readonly DependencyProperty IndeterminateForegroundProperty =
            DependencyProperty.Register("IndeterminateForeground", typeof(Brush), typeof(C1ProgressBar), null);
        #endregion

        /// <summary>
        /// Overrides the default style key so WPF looks up the theme style keyed by C1ProgressBar;
        /// this style supplies the template whose named parts FetchTemplateChild reads.
        /// </summary>
        static C1ProgressBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ProgressBar), new FrameworkPropertyMetadata(typeof(C1ProgressBar)));
        }
    }
}
