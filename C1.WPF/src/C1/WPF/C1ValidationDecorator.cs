/*
 * Reflects a validation result by moving the control among three visual states: Valid,
 * InvalidFocused and InvalidUnfocused. Changing ValidationState goes through the property-changed
 * callback and animates the switch. Loaded, every LayoutUpdated pass and OnApplyTemplate reapply
 * the current state with transitions off, so a template applied or reloaded later still shows the
 * right state at once. Target and CornerRadius are only stored as dependency properties; this
 * class never reads them itself.
 */
using C1.Util.Licensing;
using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    /// <summary>
    /// Represents a control that displays the validation state of a target element.
    /// </summary>
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "Valid")]
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidFocused")]
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidUnfocused")]
    public class C1ValidationDecorator : Control
    {
        #region Private Members

        /// <summary>
        /// Set to true once OnApplyTemplate has run the base template application; it stays false
        /// from construction until then.
        /// </summary>
        internal bool _isLoaded = false;

        #endregion //Private Members

        #region Properties
        /// <summary>
        /// Identifies the <see cref="ValidationState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationStateProperty =
            DependencyProperty.Register("ValidationState", typeof(ValidationState), typeof(C1ValidationDecorator), new PropertyMetadata(ValidationState.Valid, OnValidationStatePropertyChanged));

        /// <summary>
        /// Gets or sets the state of the <see cref="ValidationState"/>.
        /// </summary>
        public ValidationState ValidationState
        {
            get
            {
                return (ValidationState)GetValue(ValidationStateProperty);
            }
            set
            {
                SetValue(ValidationStateProperty, value);
            }
        }

        /// <summary>
        /// The property system calls this only when the stored value really changes, so assigning
        /// the state it already has starts no transition; passing true lets the template animate
        /// the switch.
        /// </summary>
        private static void OnValidationStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ValidationDecorator c1ValidationDecorator = d as C1ValidationDecorator;
            c1ValidationDecorator.ChangeVisualStateValidationStates(true);
        }

        /// <summary>
        /// Identifies the <see cref="Target"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(C1ValidationDecorator), null);

        /// <summary>
        /// Gets or sets the Target of <see cref="C1ValidationDecorator"/>.
        /// </summary>
        public FrameworkElement Target
        {
            get
            {
                return (FrameworkElement)GetValue(TargetProperty);
            }
            set
            {
                SetValue(TargetProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ValidationDecorator), null);
        /// <summary>
        /// Gets or sets the Corner radius of <see cref="C1ValidationDecorator"/>.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
        #endregion Properties


        #region Methods

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by this type,
        /// which supplies the template that defines the three visual states named above.
        /// </summary>
        static C1ValidationDecorator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ValidationDecorator),
                new FrameworkPropertyMetadata(typeof(C1ValidationDecorator)));
        }

        /// <summary>
        /// Both handlers are hooked here, once per instance, so the visual state is synced on load
        /// and again after layout passes without any caller having to trigger it.
        /// </summary>
        public C1ValidationDecorator()
        {
            this.Loaded += new RoutedEventHandler(OnC1ValidationDecoratorLoaded);

            this.AttachLayoutUpdated();
        }

        #endregion Methods

        #region StateHelpers

        /// <summary>
        /// Any value other than Valid and InvalidFocused falls through to InvalidUnfocused. For
        /// example, ValidationState.InvalidUnfocused, or any other enum member that is added later,
        /// ends in the "InvalidUnfocused" state.
        /// </summary>
        protected void ChangeVisualStateValidationStates(bool useTransitions)
        {
            if (this.ValidationState == ValidationState.Valid)
            {
                VisualStateHelper.GoToState(this, "Valid", useTransitions);
            }
            else if (this.ValidationState == ValidationState.InvalidFocused)
            {
                VisualStateHelper.GoToState(this, "InvalidFocused", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "InvalidUnfocused", useTransitions);
            }
        }

        #endregion StateHelpers

        #region EventHandlers

        private void OnC1ValidationDecoratorLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateValidationStates(false);
        }
        #endregion EventHandlers

        /// <summary>
        /// LayoutUpdated is raised after layout passes anywhere on the element's dispatcher, not
        /// only for this control, so this reapplies the current state often and always without
        /// transitions.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            ChangeVisualStateValidationStates(false);
        }

        #region Method Overrides

        private void AttachLayoutUpdated()
        {
            this.LayoutUpdated += new EventHandler(OnLayoutUpdated);
        }

        /// <summary>
        /// A freshly applied template has its own state groups, so the current ValidationState is
        /// pushed into it right after base.OnApplyTemplate, with transitions off so nothing
        /// animates on first display.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errorInfo = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;
            if (!string.IsNullOrEmpty(errorInfo))
            {
                _isLoaded = false;
                if (Template == null)
                    return;

                // Outside design mode a template error stops the control with an exception; inside
                // a designer it is ignored so the designer can still render.
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1ValidationDecorator.\nDetails: {0}", errorInfo));
            }
            else
            {
                ChangeVisualStateValidationStates(false);
            }
        }
        #endregion Method Overrides

    }
}
