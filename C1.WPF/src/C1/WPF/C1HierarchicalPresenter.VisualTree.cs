/*
 * Keeps the presenter's CommonStates visual state and its header template part in step with its
 * own state. The constructor hooks Loaded and IsEnabledChanged. Both handlers, like the
 * ForceMouseOver change callback, feed into ChangeVisualStateCommon, which picks Disabled,
 * MouseOver or Normal. OnPropertyChanged forwards IsMouseOver changes to the IsMouseOverChanged
 * event. OnApplyTemplate empties the previous header part, finds the new one, copies Header into
 * it, and sets the first state only if no part error was recorded.
 */
namespace C1.WPF
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class C1HierarchicalPresenter
    {
        internal ContentPresenter _elementHeaderPresenter;

        /// <summary>
        /// The callback ignores the old and new values and re-evaluates the whole state with
        /// transitions, so clearing the flag drops back to Normal unless the mouse is really over
        /// the element.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1HierarchicalPresenter), new PropertyMetadata((d, e) => (d as C1HierarchicalPresenter).ChangeVisualStateCommon(true)));

        /// <summary>
        /// Starts true; when false, OnIsMouseOverChanged skips raising the event.
        /// </summary>
        private bool raiseIsMouseOverChanged = true;

        /// <summary>
        /// Represents the method that will handle the <see cref="C1HierarchicalPresenter.IsMouseOverChanged"/> event.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HierarchicalPresenter"/> class.
        /// </summary>
        public C1HierarchicalPresenter()
        {
            this.Loaded += C1HierarchicalPresenter_Loaded;
            this.IsEnabledChanged += OnIsEnabledChanged;
            this.InitParts();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mouse over state is shown even if the mouse is not over the element.
        /// </summary>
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

        /// <summary>
        /// Moves the control to the visual state that matches its current state.
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled)
            {
                // IsEnabled is checked first, so Disabled wins even when ForceMouseOver is set.
                // IsMouseDirectlyOver is false while the pointer is over a child element, so a
                // parent does not show MouseOver for a nested presenter under the pointer.
                if (IsMouseDirectlyOver || ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                    return;
                }
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
                return;
            }
            VisualStateHelper.GoToState(this, "Disabled", useTransitions);
        }

        /// <summary>
        /// Raises the <see cref="C1HierarchicalPresenter.IsMouseOverChanged"/> event.
        /// </summary>
        /// <param name="e">The property change data.</param>
        private void OnIsMouseOverChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IsMouseOverChanged != null && raiseIsMouseOverChanged)
            {
                IsMouseOverChanged(this, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
        }

        /// <summary>
        /// Releases the template parts.
        /// </summary>
        private void ReleaseParts()
        {
            if (_elementHeaderPresenter != null)
            {
                _elementHeaderPresenter.Content = null;
            }
        }
        /// <summary>
        /// Occurs when the System.Windows.Controls.Control.ApplyTemplate() method is called in managed code.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Empties the old header part before the new template is applied, so a Header that is
            // a UIElement is detached from it before being placed in the new part.
            this.ReleaseParts();

            // Lookups append their problems to this string by ref; it stays empty when no problem
            // was reported.
            string errorMessage = string.Empty;

            base.OnApplyTemplate();

            // The part is looked up as optional (isRequired false); a wrong type yields null and
            // the header is then not copied.
            this._elementHeaderPresenter = GetTemplatePart<ContentPresenter>(HeaderPresenterElementName, false, ref errorMessage);
            if (_elementHeaderPresenter != null)
            {
            InitializeHeaderPresenterPart();
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // With no template there is nothing to apply, so recorded errors are ignored and
                // no visual state is set.
                if (Template == null)
                {
                    return;
                }
                // In design mode errors are swallowed rather than thrown, and the visual state is
                // left unset.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1HierarchicalPresenter.\nDetails: {0}", errorMessage));
                }
            }
            else
            {
                ChangeVisualStateCommon(false); 
            }
        }

        private T GetTemplatePart<T>(string name, bool isRequired, ref string errors) where T : class
        {
            DependencyObject part = GetTemplateChild(name);
            // Any mismatch found for this child is added to errors; the result is null when the
            // child is missing or not a T.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, part, isRequired, ref errors);
            return part as T;
        }

        private static T GetResource<T>(FrameworkElement element, string key, bool isRequired, ref string errors) where T : class
        {
            // Reads from the element's own Resources dictionary by key, with the same verification
            // as template parts.
            object resource = element.Resources[key];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", key, resource, isRequired, ref errors);
            return resource as T;
        }

        private static Storyboard GetStoryboard(FrameworkElement element, string key, bool isRequired, ref string errors)
        {
            return GetResource<Storyboard>(element, key, isRequired, ref errors);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Base handling runs first; afterwards only IsMouseOver changes are forwarded to the
            // event.
            base.OnPropertyChanged(e);
            if (e.Property == UIElement.IsMouseOverProperty)
            {
                OnIsMouseOverChanged(e);
            }
        }

        private void C1HierarchicalPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // No transitions here, so the initial state shows at once instead of animating in.
            ChangeVisualStateCommon(false);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }
    }
}
