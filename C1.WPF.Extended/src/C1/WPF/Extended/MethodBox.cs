using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents a control that displays a button which invokes the method described by a <see cref="MethodAttribute"/>.
	/// </summary>
	[TemplatePart(Name = ActionButtonElementName, Type = typeof(Button))]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	public class MethodBox : Control
	{
		private System.Windows.Automation.Peers.AutomationPeer _automationPeer;

		internal Button _elementActionButton;
		
		internal const string ActionButtonElementName = "ActionButton";
		
		/// <summary>
		/// Identifies the <see cref="MethodAttribute"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="P:C1.WPF.Extended.MethodBox.MethodAttribute"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty MethodAttributeProperty  = DependencyProperty.Register("MethodAttribute", typeof(MethodAttribute), typeof(MethodBox), new PropertyMetadata(OnMethodAttributeChanged));
		private bool _isMethodAttributeChangedHandlerEnabled = true;

		/// <summary>
		/// Occurs when the value of the <see cref="P:C1.WPF.Extended.MethodBox.MethodAttribute"/> property changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<MethodAttribute>> MethodAttributeChanged;

		private static void OnMethodAttributeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MethodBox instance = d as MethodBox;
			if (instance.MethodAttributeChanged != null && instance._isMethodAttributeChangedHandlerEnabled)
				instance.MethodAttributeChanged(instance, new PropertyChangedEventArgs<MethodAttribute> { OldValue = (MethodAttribute)e.OldValue, NewValue = (MethodAttribute)e.NewValue });
		}

		/// <summary>
		/// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="C1.WPF.Extended.MethodBox.FocusCuesVisibility"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(MethodBox), new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="C1.WPF.Extended.MethodBox.DisabledCuesVisibility"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(MethodBox), new PropertyMetadata(Visibility.Visible));
		private bool _isIsMouseOverChangedHandlerEnabled = true;

		/// <summary>
		/// Occurs when the value of the <see cref="System.Windows.UIElement.IsMouseOver"/> property changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		/// <summary>
		/// This is called from OnPropertyChanged, not from property metadata, because
		/// IsMouseOverProperty belongs to UIElement.
		/// </summary>
		private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MethodBox instance = d as MethodBox;
			if (instance.IsMouseOverChanged != null && instance._isIsMouseOverChangedHandlerEnabled)
				instance.IsMouseOverChanged(instance, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
			// The visual state is refreshed whether or not the event was raised.
			instance.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// When true, this keeps the MouseOver visual state even if the pointer is elsewhere.
		/// ChangeVisualStateCommon treats it the same as a real IsMouseOver.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty  = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(MethodBox), new PropertyMetadata(OnForceMouseOverChanged));
		
		private static void OnForceMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MethodBox).ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Identifies the <see cref="IsFocused"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="C1.WPF.Extended.MethodBox.IsFocused"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(MethodBox), new PropertyMetadata(OnIsFocusedChanged));

		private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MethodBox).ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// This points the default style key at MethodBox, so the theme style for this type
		/// supplies the template that holds the ActionButton part.
		/// </summary>
		static MethodBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MethodBox), new FrameworkPropertyMetadata(typeof(MethodBox)));
		}
		
		private void RegisterEvents()
		{
			// The button text refresh runs through this public event. Turning
			// _isMethodAttributeChangedHandlerEnabled off therefore also stops the button content
			// from following MethodAttribute.
			MethodAttributeChanged += OnMethodAttributeChanged;
		}
		
		private void RegisterTemplateEvents()
		{
			_elementActionButton.Click += ActionButton_Click;
			// The content is set right away because MethodAttribute may have been assigned before
			// the template existed. Until then, SetPropertiesForActionButton returns without doing
			// anything.
			SetPropertiesForActionButton();
		}
		
		/// <summary>
		/// Creates an AutomationPeer
		/// </summary>
		/// <returns>Automation peer for <see cref="MethodBox"/>.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// The peer is created once and cached. If the factory returns null, the base peer is
			// returned and the factory is asked again on the next call.
			if (_automationPeer == null)
			{
				_automationPeer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(MethodBox));
			}

			return _automationPeer == null ? base.OnCreateAutomationPeer() : _automationPeer;
		}
		
		/// <summary>
		/// Gets or sets the <see cref="MethodAttribute"/> that is displayed by this <see cref="MethodBox"/>.
		/// </summary>
		/// <value>
		/// The <see cref="MethodAttribute"/> that is displayed by this <see cref="MethodBox"/>.
		/// <para>This is a dependency property.</para>
		/// </value>
		public MethodAttribute MethodAttribute
		{
			get { return (MethodAttribute)GetValue(MethodAttributeProperty); }
			set {	SetValue(MethodAttributeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility of focus cue for this <see cref="MethodBox"/>
		/// </summary>
		/// <value>
		/// The visibility of focus cue for this <see cref="MethodBox"/>.
		/// <para>This is a dependency property.</para>
		/// </value>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility of disabled cue for this <see cref="MethodBox"/>
		/// </summary>
		/// <value>
		/// The visibility of disabled cue for this <see cref="MethodBox"/>.
		/// <para>This is a dependency property.</para>
		/// </value>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this control needs to be displayed in MouseOver state.
		/// </summary>
		/// <value>
		/// <b>true</b> if this control needs to be displayed in MouseOver state; otherwise, <b>false</b>.
		/// <para>This is a dependency property.</para></value>
		/// <remarks>
		/// This property is used to 'force' this control to be in "IsMouseOver" state. This should be needed
		/// only in very limited cases.
		/// </remarks>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="MethodBox"/> has focus.
		/// </summary>
		/// <value>
		/// This property is used to represent whether this <see cref="MethodBox"/> needs to be displayed in focused state
		/// To update the visual state of this <see cref="MethodBox"/>.
		/// <para>This is a dependency property.</para>
		/// </value>
		public bool IsFocused
		{
			get { return (bool)GetValue(IsFocusedProperty); }
			// Set only from the GotFocus and LostFocus handlers. Those are bubbling routed events,
			// so this is true while the control or an element inside it, such as the button, has
			// logical focus.
			internal set	{	SetValue(IsFocusedProperty, value);	}
		}
		
		private void OnMethodAttributeChanged(object sender, PropertyChangedEventArgs<MethodAttribute> e)
		{
			SetPropertiesForActionButton();
		}
		#region Private Event Handlers
		
		private void ActionButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any exception thrown here is caught and discarded, including the one raised when
				// MethodAttribute is null, so a click never passes an error on. SelectedObject is
				// the invocation target and ParameterValues are the arguments.
				MethodAttribute.MethodInfo.Invoke(MethodAttribute.SelectedObject, MethodAttribute.ParameterValues);
			}
			catch
			{
			}
		}

		private void MethodBox_Loaded(object sender, RoutedEventArgs e)
		{
			// States are snapped without transitions so the first appearance does not animate.
			ChangeVisualStateCommon(false);
			ChangeVisualStateFocus(false);
		}
		
		private void MethodBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangeVisualStateCommon(true);
		}

        private void MethodBox_LostFocus(object sender, RoutedEventArgs e)
        {
			IsFocused = false;
        }

        private void MethodBox_GotFocus(object sender, RoutedEventArgs e)
        {
			IsFocused = true;
        }
		#endregion Private Event Handlers

		#region Public Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MethodBox"/> class.
		/// </summary>
		public MethodBox()
		{
			Loaded += MethodBox_Loaded;
			IsEnabledChanged += MethodBox_IsEnabledChanged;
			// These also fire when focus moves to or from the inner button, because the events
			// bubble.
			GotFocus += MethodBox_GotFocus;
			LostFocus += MethodBox_LostFocus;
			
			RegisterEvents();
		}
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Builds the visual tree for the <see cref="MethodBox"/> when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Receives the reason a required part is missing or has the wrong type. An empty value
			// means every part was found.
			string s = string.Empty;
			base.OnApplyTemplate();
			
			_elementActionButton = GetTemplateChild<Button>(ActionButtonElementName, true, ref s);
			
			// When a part is missing in design mode or with no template, this returns quietly and
			// _elementActionButton stays null. Every member that uses the button checks for null.
			if (!string.IsNullOrEmpty(s))
			{
				// Do not raise if in design mode to avoid breaking designer
				if (null == Template || PlatformIndependent.IsInDesignMode(this))
				{
					// Don't raise - at design time for partially defined templates
					return;
				}
				else
				{
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to MethodBox.\nDetails: {0}", s));
				}
			}
			else
			{
				// The new template's states are snapped to match the current IsEnabled,
				// IsMouseOver and IsFocused values before the button is wired up.
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
				RegisterTemplateEvents();
			}
		}
		
		/// <summary>
		/// Gets a <see cref="T:System.Windows.Controls.ControlTemplate" /> part by name.
		/// </summary>
		/// <param name="name">The name of the part to retrieve.</param>
		/// <param name="isRequired">True if the part is required.</param>
		/// <param name="reason">The reason the part could not be retrieved.</param>
		/// <typeparam name="T">A <see cref="T:System.Windows.FrameworkElement" /> that represent the type of part.</typeparam>
		/// <returns>The <see cref="T:System.Windows.Controls.ControlTemplate" /> part.  If the part was not found then it returns <b>null</b>.</returns>
		private T GetTemplateChild<T>(string name, bool isRequired, ref string reason) where T : class
		{
			DependencyObject element = GetTemplateChild(name);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, element, isRequired, ref reason);
			// An element of the wrong type comes back as null from the "as" cast.
			return element as T;
		}

		/// <summary>
		/// Gets a <see cref="FrameworkElement" /> resource by name.
		/// </summary>
		/// <param name="element">Element resources in which to check.</param>
		/// <param name="name">The name of the resource to retrieve.</param>
		/// <param name="isRequired">True if the part is required.</param>
		/// <param name="reason">The reason the part could not be retrieved.</param>
		/// <typeparam name="T">A <see cref="FrameworkElement" /> that represent the type of resource.</typeparam>
		/// <returns>The <see cref="FrameworkElement" /> resource.  If the resource was not found then it returns <b>null</b>.</returns>
		private static T GetTemplateResource<T>(FrameworkElement element, string name, bool isRequired, ref string reason) where T : class
		{
			// The ResourceDictionary indexer returns null for a missing key, and that null is
			// passed on to the check.
			object resource = element.Resources[name];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, isRequired, ref reason);
			return resource as T;
		}
		
		/// <summary>
		/// Gets a <see cref="System.Windows.Media.Animation.Storyboard" /> resource by name.
		/// </summary>
		/// <param name="element">Element resources in which to check.</param>
		/// <param name="name">The name of the storyboard resource to retrieve.</param>
		/// <param name="isRequired">True if the part is required.</param>
		/// <param name="reason">The reason the part could not be retrieved.</param>
		/// <returns>The <see cref="System.Windows.Media.Animation.Storyboard" /> resource.  If the resource was not found then it returns <b>null</b>.</returns>
		private static System.Windows.Media.Animation.Storyboard GetTemplateResource(FrameworkElement element, string name, bool isRequired, ref string reason)
		{
			return GetTemplateResource<System.Windows.Media.Animation.Storyboard>(element, name, isRequired, ref reason);
		}
		#endregion Public Methods

		/// <summary>
		/// Invoked whenever the effective value of any dependency property on this <see cref="T:System.Windows.FrameworkElement"/> has been updated. The specific dependency property that changed is reported in the event data.
		/// </summary>
		/// <param name="e">Event data that will contain the dependency property that changed, as well as old and new values.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == UIElement.IsMouseOverProperty)
			{
				OnIsMouseOverChanged(this, e);
				return;
			}
		}

		#region VisualState Handling
		/// <summary>
		/// Change to the correct visual state for the MethodBox.
		/// </summary>
		/// <param name="useTransitions">
		/// True to use transitions when updating the visual state, false to
		/// snap directly to the new visual state.
		/// </param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			// Handle the Common and Active States
			if (IsEnabled)
			{
				// Disabled takes precedence over hover. A real or forced hover selects MouseOver.
				if (!IsMouseOver && !ForceMouseOver)
				{
					VisualStateHelper.GoToState(this, "Normal", useTransitions);
				}
				else
				{
					VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
				}
			}
			else
			{
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			}
		}
		
		/// <summary>
		/// Change to the correct Focused visual state for the MethodBox.
		/// </summary>
		/// <param name="useTransitions">
		/// True to use transitions when updating the visual state, false to
		/// snap directly to the new visual state.
		/// </param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			// Handle the Focused and Inactive States
			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
			}
			else
			{
				VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
			}
		}
		#endregion
		
		private void SetPropertiesForActionButton()
		{
			// Before the template is applied there is no button. OnApplyTemplate calls this method
			// again once the button exists.
			if (null == _elementActionButton)
			{
				return;
			}

			// A null MethodAttribute clears the button content.
			_elementActionButton.Content = MethodAttribute != null ? MethodAttribute.DisplayName : null;
		}
	}
}
