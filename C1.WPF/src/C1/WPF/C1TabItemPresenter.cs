using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
	/// <summary>
	/// The header for a C1TabItem visual.
	/// </summary>
	[TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "LeftTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "TopTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "RightTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "BottomTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	public class C1TabItemPresenter : ContentControl
	{
		#region ** Internal
		internal bool _isLoaded;
		private bool _isConstructed = true;
		#endregion ** Internal

		#region ** constructor
		static C1TabItemPresenter()
		{
			// This points the default style lookup at this type, so the theme must supply a style
			// keyed by C1TabItemPresenter. Without it the control has no template and no visual
			// states.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(C1TabItemPresenter),
				new FrameworkPropertyMetadata(typeof(C1TabItemPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the C1TabItemPresenter class.
		/// </summary>
		public C1TabItemPresenter()
		{
			// Both handlers are attached for the control's whole lifetime and are never detached.
			// They only reset the control's own visual state.
			Loaded += OnLoaded;
			this.IsEnabledChanged += OnIsEnabledChanged;
		}
		#endregion ** constructor

		#region ** Methods
		/// <summary>
		/// Called when it is time to ensure that the applied visual state for the control 
		/// reflects the state defined by the control's IsSelected property.
		/// </summary>
		protected void ChangeVisualStateSelection(bool useTransitions)
		{
			// Going to Unselected first means a selected item whose cues are turned off ends up in
			// Unselected. Without this step it would keep the Selected look from an earlier call.
			VisualStateHelper.GoToState(this, "Unselected", useTransitions);
			// Selected is shown only when both flags are true. With ShowSelectedCues false, a
			// selected tab looks the same as an unselected one.
			if (this.IsSelected && this.ShowSelectedCues)
			{
				VisualStateHelper.GoToState(this, "Selected", useTransitions);
			}
		}

		/// <summary>
		/// Called when it is time to ensure that the applied visual state for the control 
		/// reflects the state defined by the control's TabStripPlacement property.
		/// </summary>
		protected void ChangeVisualStateTabStripPlacement(bool useTransitions)
		{
			// No other Dock value exists, so every placement maps to exactly one state in
			// TabStripPlacementStates.
			switch (this.TabStripPlacement)
			{
				case Dock.Left:
					VisualStateHelper.GoToState(this, "LeftTabStripPlacement", useTransitions);
					break;
				case Dock.Top:
					VisualStateHelper.GoToState(this, "TopTabStripPlacement", useTransitions);
					break;
				case Dock.Right:
					VisualStateHelper.GoToState(this, "RightTabStripPlacement", useTransitions);
					break;
				case Dock.Bottom:
					VisualStateHelper.GoToState(this, "BottomTabStripPlacement", useTransitions);
					break;
			}
		}

		/// <summary>
		/// Called when it is time to ensure that the applied visual state for the control 
		/// reflects the state defined by the control's IsMouseOver/Disabled properties.
		/// </summary>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (IsEnabled)
			{
				// ForceMouseOver keeps the hover look while the pointer is elsewhere, but only
				// when the control is enabled. Disabled always takes priority over both flags.
				if (IsMouseOver || ForceMouseOver)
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
		#endregion ** Methods

		#region ** Bindings
		#region ** IsSelected
		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register(
				"IsSelected",
				typeof(bool),
				typeof(C1TabItemPresenter),
				new PropertyMetadata(
					new PropertyChangedCallback(OnIsSelectedChanged)));

		/// <summary>
		/// Gets or sets a value indicating whether the item presenter is selected.
		/// </summary>
		public bool IsSelected
		{
			// This defaults to false, so a new presenter starts in Unselected until a value is
			// set.
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		/// The `as` cast assumes the callback fires only for this type. The property is registered
		/// to C1TabItemPresenter, so it always does.
		/// </summary>
		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1TabItemPresenter).ChangeVisualStateSelection(true);
		}
		#endregion

		#region ** TabShape
		/// <summary>
		/// Identifies the TabShape dependency property.
		/// </summary>
		public static readonly DependencyProperty TabShapeProperty =
			DependencyProperty.Register(
				"TabShape",
				typeof(C1TabItemShape),
				typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets the type of TabItemPresenter.
		/// </summary>
		public C1TabItemShape TabShape
		{
			get { return (C1TabItemShape)GetValue(TabShapeProperty); }
			set { SetValue(TabShapeProperty, value); }
		}
		#endregion

		#region ** CornerRadius
		/// <summary>
		/// Identifies the CornerRadius dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(
				"CornerRadius",
				typeof(double),
				typeof(C1TabItemPresenter),
				new PropertyMetadata(15d));

		/// <summary>
		/// Gets or sets the corner radius of the tab item presenter.
		/// </summary>
		public double CornerRadius
		{
			get { return (double)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}
		#endregion

		#region ** TabStripPlacement
		/// <summary>
		/// Identifies the TabStripPlacement dependency property.
		/// </summary>
		public static readonly DependencyProperty TabStripPlacementProperty =
			DependencyProperty.Register(
				"TabStripPlacement",
				typeof(Dock),
				typeof(C1TabItemPresenter),
				new PropertyMetadata(Dock.Top, OnTabStripPlacementChanged));

		/// <summary>
		/// Gets or sets the location of the tab strip with respect to the items in a 
		/// tab control.
		/// </summary>
		public Dock TabStripPlacement
		{
			get { return (Dock)GetValue(TabStripPlacementProperty); }
			set { SetValue(TabStripPlacementProperty, value); }
		}

		private static void OnTabStripPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1TabItemPresenter).ChangeVisualStateTabStripPlacement(true);
		}
		#endregion

		#region ** ShowSelectedCues
		/// <summary>
		/// Identifies the ShowSelectedCues dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowSelectedCuesProperty =
			DependencyProperty.Register(
				"ShowSelectedCues",
				typeof(bool),
				typeof(C1TabItemPresenter),
				new PropertyMetadata(true, OnShowSelectedCuesChanged));

		/// <summary>
		/// Gets or sets a value indicating whether to show the selection cues for the 
		/// tab item.
		/// </summary>
		public bool ShowSelectedCues
		{
			get { return (bool)GetValue(ShowSelectedCuesProperty); }
			set { SetValue(ShowSelectedCuesProperty, value); }
		}

		/// <summary>
		/// Toggling the cues re-evaluates the selection group with transitions. Turning them off on
		/// a selected tab animates it to Unselected.
		/// </summary>
		private static void OnShowSelectedCuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1TabItemPresenter).ChangeVisualStateSelection(true);
		}
		#endregion

		#region ** internal bindings
		#region ** IsMouseOverChanged
		/// <summary>
		/// Occurs when the value of the IsMouseOver property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1TabItemPresenter C1TabItemPresenter = d as C1TabItemPresenter;
			// _isConstructed starts as true and no shown code changes it, so this check only tests
			// for subscribers. The visual state below is updated whether or not anyone is
			// listening.
			if (C1TabItemPresenter.IsMouseOverChanged != null && C1TabItemPresenter._isConstructed)
			{
				C1TabItemPresenter.IsMouseOverChanged(C1TabItemPresenter,
					new PropertyChangedEventArgs<bool>
					{
						OldValue = (bool)e.OldValue,
						NewValue = (bool)e.NewValue
					});
			}
			// This runs after listeners are notified. A handler that sets ForceMouseOver sees its
			// change reflected by this same call.
			C1TabItemPresenter.ChangeVisualStateCommon(true);
		}
		#endregion

		#region ** ForceMouseOver
		/// <summary>
		/// Identifies the ForceMouseOver dependency property.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register(
				"ForceMouseOver",
				typeof(bool),
				typeof(C1TabItemPresenter),
				new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverChanged)));

		/// <summary>
		/// This is internal so the tab container can drive the hover look from code. It is not
		/// meant for styling.
		/// </summary>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		private static void OnForceMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1TabItemPresenter).ChangeVisualStateCommon(true);
		}
		#endregion
		#endregion ** internal bindings
		#endregion ** Bindings

		#region ** Brushes
		#region ** MouseOverBrush
		/// <summary>
		/// Identifies the MouseOverBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register(
				"MouseOverBrush",
				typeof(Brush),
				typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets the background highlight color for the tab item's header when the 
		/// mouse pointer is over the header.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		#endregion

		#region ** PressedBrush
		/// <summary>
		/// Identifies the PressedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register(
				"PressedBrush",
				typeof(Brush),
				typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets the background color for the tab item's header when the tab item's 
		/// header is clicked.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}
		#endregion

		#region ** SelectedBackgroundBrush
		/// <summary>
		/// Identifies the SelectedBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty =
			DependencyProperty.Register(
				"SelectedBackground",
				typeof(Brush),
				typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets the background brush used to paint the selection cue of the tab
		/// header.
		/// </summary>
		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}
		#endregion
		#endregion ** Brushes

		#region ** overrides
		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal
		/// processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms,
		/// this means the method is called just before a UI element displays in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// _isLoaded is set here, when the template is applied, rather than in the Loaded
			// handler. Code reading it can rely on template parts existing, but not on the element
			// being in a loaded tree.
			_isLoaded = true;
			// The states are applied without transitions so a fresh template shows its final look
			// at once instead of animating from defaults. The three groups are independent, so
			// their order does not matter.
			ChangeVisualStateSelection(false);
			ChangeVisualStateTabStripPlacement(false);
			ChangeVisualStateCommon(false);
		}

		/// <summary>
		/// Called when a dependency property changes. Raises IsMouseOverChanged and updates 
		/// the visual state when the IsMouseOver property changes.
		/// </summary>
		///<param name="e">DependencyPropertyChangedEventArgs</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// IsMouseOver is a read-only property inherited from UIElement, so its change is
			// caught here rather than through a registered callback. This is the only path that
			// raises IsMouseOverChanged.
			if (e.Property == IsMouseOverProperty)
			{
				OnIsMouseOverPropertyChanged(this, e);
			}
		}
		#endregion ** overrides

		#region ** events
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// This repeats the template-time state update. A control that is unloaded and loaded
			// again gets its states reapplied even if the template is not rebuilt.
			ChangeVisualStateSelection(false);
			ChangeVisualStateTabStripPlacement(false);
			ChangeVisualStateCommon(false);
		}
		/// <summary>
		/// Enabling or disabling changes only the CommonStates group. Selection and placement
		/// states are left as they are.
		/// </summary>
		private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChangeVisualStateCommon(true);
		}
		#endregion ** events
	}
}
