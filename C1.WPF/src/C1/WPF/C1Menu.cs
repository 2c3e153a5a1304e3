using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using C1.Util.Licensing;
using System.ComponentModel;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Documents;
using System.Collections.Generic;

namespace C1.WPF
{
	#region documentation - not for release
	/// <summary>
	/// <para>Represents a control that displays a hierarchical list of items, which can be selected by the user.</para>
	/// </summary>
	/// <remarks>
	/// <para><see cref="C1Menu"/> control consists of the ordered <see cref="C1MenuItem"/> collection. Each of the 
	/// <see cref="C1MenuItem"/> control, in their turn, can contain the underlying <see cref="C1MenuItem"/> 
	/// items, at any nesting level. Such kind of hierarchy is displayed going from top to bottom, left to right 
	/// (for <see cref="C1Menu"/> of the horizontal orientation). The each item can be selected by the mouse, or 
	/// via keyboard.
	/// </para>
	/// 
	/// <para>Where it is necessary, <see cref="C1Menu"/> displays items in the separate pop-up, with an automatic 
	/// scrolling feature. And if enough height is maintained, the underlying <see cref="C1MenuItem"/> items are 
	/// displayed right beside the <see cref="C1Menu"/>, also adjusting to the screen size, if necessary.</para>
	/// 
	/// <para>Each item of the <see cref="C1Menu"/> can be represented by different kinds of  classes, which are 
	/// used for organizing certain group semantics, easing the application development:
	/// <list type="numbered">
	/// <item><see cref="C1MenuItem"/> class, which provide the basic item (menu command), in an unchecked state.</item>
	/// <item><see cref="C1Separator"/> class, used for separating groups of items of the same nesting level.</item>
	/// </list>
	/// </para>
	/// 
	/// <para>Each <see cref="C1MenuItem"/> item can either be a root-level object (<see cref="C1MenuItem.Menu"/> 
	/// property), or the underlying item of another <see cref="C1MenuItem"/> (<see cref="C1MenuItem.ParentItem"/> 
	/// property). The click on each menu command initiates the <see cref="C1Menu.ItemClick"/> event. For more 
	/// information on events working with <see cref="C1Menu"/>, please, refer to its events section. The properties of the 
	/// <see cref="C1MenuItem"/> class can be grouped at the following - content related, behavioral and appearance - 
	/// categories:
	/// <list type="bullet">
	/// <item>Properties of the content-related category: <see cref="C1MenuItem.Header"/>, 
	/// <see cref="C1MenuItem.HeaderTemplate"/>, <see cref="C1MenuItem.Icon"/>, <see cref="C1MenuItem.IconTemplate"/>, 
	/// <see cref="C1MenuItem.ImageMargin"/>, <see cref="C1MenuItem.InputGestureText"/>, 
	/// <see cref="C1MenuItem.InputGestureTextTemplate"/>, <see cref="C1MenuItem.CheckBoxTemplate"/>, 
	/// <see cref="C1MenuItem.RadioButtonTemplate"/>.</item>
	/// <item>Properties of the behavioral category: <see cref="C1MenuItem.CausesValidation"/>, 
	/// <see cref="C1MenuItem.DisconnectedCue"/>, <see cref="C1MenuItem.DisconnectedCueTemplate"/>. 
	/// <see cref="C1MenuItem.FocusCue"/>, <see cref="C1MenuItem.FocusCueTemplate"/>, <see cref="C1MenuItem.GroupName"/>,
	/// <see cref="C1MenuItem.IsChecked"/>, <see cref="C1MenuItem.IsCheckable"/>, <see cref="C1MenuItem.IsEnabled"/>, 
	/// <see cref="C1MenuItem.IsHighlighted"/>, <see cref="C1MenuItem.IsSubmenuOpen"/>, 
	/// <see cref="C1MenuItem.IsThreeState"/>, <see cref="C1MenuItem.IsVisible"/>, 
	/// <see cref="C1MenuItem.SubmenuClosingType"/>.</item>
	/// <item>Properties of the appearance category: <see cref="C1MenuItem.FocusCuePosition"/>, 
	/// <see cref="C1MenuItem.StaysOpenOnClick"/>.</item>
	/// </list>
	/// </para>
	/// </remarks>
	#endregion
	[LicenseProvider]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[StyleTypedProperty(Property = "SeparatorStyle", StyleTargetType = typeof(C1Separator))]
	[StyleTypedProperty(Property = "FirstLevelStyle", StyleTargetType = typeof(C1MenuItem))]
	[StyleTypedProperty(Property = "NonFirstLevelStyle", StyleTargetType = typeof(C1MenuItem))]
	public class C1Menu : C1HierarchicalPresenter
	{
		#region Fields

		private Dictionary<string, List<C1MenuItem>> _menuItemGroups = new Dictionary<string, List<C1MenuItem>>();
		//currently highlighted item
		private C1MenuItem _highlightedItem;
		private C1MenuItem _lastHighlightedItem;
		//container of menu items
		private Panel _panel;
		//timer that closes the menu after it loses focus
		private DispatcherTimer _timer;
		//flag set when the timer has closed the menu
		private bool _clickTimer;

		//window of the menu
		private Window _window;
		//root visual hooked for mouse clicks outside the menu
		private FrameworkElement _rootVisual;
		#endregion

		#region Events

		/// <summary>
		/// Fires when some item (a submenu or command) is clicked.
		/// </summary>
		/// <remarks>
		/// The <see cref="C1Menu.ItemClick"/> event can be processed globally from the <see cref="C1Menu"/> 
		/// when this event is preceded by the bubbling routine.
		/// </remarks>
		#region -
		public event EventHandler<SourcedEventArgs> ItemClick;
		#endregion

		/// <summary>
		/// Fires when some item is opening.
		/// </summary>
		#region -
		public event EventHandler<CancelSourceEventArgs> ItemOpening;
		#endregion

		/// <summary>
		/// Fires when some item was opened.
		/// </summary>
		#region -
		public event EventHandler<SourcedEventArgs> ItemOpened;
		#endregion

		/// <summary>
		/// Fires when some item is closing.
		/// </summary>
		#region -
		public event EventHandler<CancelSourceEventArgs> ItemClosing;
		#endregion

		/// <summary>
		/// Fires when some item was closed.
		/// </summary>
		#region -
		public event EventHandler<SourcedEventArgs> ItemClosed;
		#endregion

		/// <summary>
		/// Fires when some item (a checkable submenu or command) is checked.
		/// </summary>
		/// <remarks>
		/// The <see cref="C1Menu.ItemChecked"/> event can be processed globally from the menu, when this event is preceded by the bubbling routine.
		/// </remarks>
		#region -
		public event EventHandler<SourcedEventArgs> ItemChecked;
		#endregion

		/// <summary>
		/// Fires when some item (a checkable submenu or command) is unchecked.
		/// </summary>
		/// <remarks>
		/// The <see cref="C1Menu.ItemUnchecked"/> event can be processed globally from the menu, when this event is preceded by the bubbling routine.
		/// </remarks>
		#region -
		public event EventHandler<SourcedEventArgs> ItemUnchecked;
		#endregion

		#region documentation - not for release
		/// <summary>
		/// Occurs when the menu is closing, after leaving it focus.
		/// </summary>
		/// <remarks>
		/// <para>Usually this event is implemented if <see cref="AutoClose"/> property is set to true.</para>
		/// <para>The event handler receives an argument of type <see cref="CancelEventArgs"/>.
		/// Use the Cancel property to avoid instance from closing.</para>
		/// </remarks>
		#endregion
		public event EventHandler<CancelEventArgs> AutoClosing;

		#region documentation - not for release
		/// <summary>
		/// Occurs when the menu was automatically closed, after leaving it focus.
		/// </summary>
		/// <remarks>
		/// <para>Usually this event is implemented if <see cref="AutoClose"/> property is set to true.</para>
		/// <para>The event handler receives an argument of type <see cref="EventArgs"/>.</para>
		/// </remarks>
		#endregion
		public event EventHandler<EventArgs> AutoClosed;
		#endregion

		#region Dependency Properties
		/// <summary>
		/// Identifies the <see cref="FirstLevelTemplate"/> dependency property.
		/// </summary>
		[Obsolete("Use C1Menu.FirstLevelStyle instead.", true)]
		public static readonly DependencyProperty FirstLevelTemplateProperty =
		DependencyProperty.Register(
			"FirstLevelTemplate",
			typeof(ControlTemplate),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="NonFirstLevelTemplate"/> dependency property.
		/// </summary>
		[Obsolete("Use C1Menu.NonFirstLevelStyle instead.", true)]
		public static readonly DependencyProperty NonFirstLevelTemplateProperty =
		DependencyProperty.Register(
			"NonFirstLevelTemplate",
			typeof(ControlTemplate),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="MenuOpenDelay"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MenuOpenDelayProperty =
		DependencyProperty.Register(
			"MenuOpenDelay",
			typeof(int),
			typeof(C1Menu),
			new PropertyMetadata(600));

		/// <summary>
		/// Identifies the <see cref="AutoClose"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoCloseProperty =
		DependencyProperty.Register(
			"AutoClose",
			typeof(bool),
			typeof(C1Menu),
			new PropertyMetadata(false, (d, e) => ((C1Menu)d).OnAutoCloseChanged(((bool)e.OldValue))));

		/// <summary>
		/// Identifies the <see cref="DetectBoundaries"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DetectBoundariesProperty =
		DependencyProperty.Register(
			"DetectBoundaries",
			typeof(bool),
			typeof(C1Menu),
			new PropertyMetadata(false)
		);

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
		DependencyProperty.Register(
			"Orientation",
			typeof(Orientation),
			typeof(C1Menu),
			new PropertyMetadata(Orientation.Horizontal, (d, e) => ((C1Menu)d).OnOrientationChanged(((Orientation)e.OldValue))));

		/// <summary>
		/// Identifies the <see cref="SubMenuMaxHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SubMenuMaxHeightProperty =
		DependencyProperty.Register(
			"SubMenuMaxHeight",
			typeof(double),
			typeof(C1Menu),
			new PropertyMetadata(double.PositiveInfinity));

		/// <summary>
		/// Identifies the <see cref="SeparatorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SeparatorStyleProperty =
		DependencyProperty.Register(
			"SeparatorStyle",
			typeof(Style),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="FirstLevelStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FirstLevelStyleProperty =
		DependencyProperty.Register(
			"FirstLevelStyle",
			typeof(Style),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="NonFirstLevelStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty NonFirstLevelStyleProperty =
		DependencyProperty.Register(
			"NonFirstLevelStyle",
			typeof(Style),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="IsFocused"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty =
		DependencyProperty.Register(
			"IsFocused",
			typeof(bool),
			typeof(C1Menu),
			new PropertyMetadata(ChangeFocusVisualState));

		/// <summary>
		/// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty =
		DependencyProperty.Register(
			"FocusCuesVisibility",
			typeof(Visibility),
			typeof(C1Menu),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty =
		DependencyProperty.Register(
			"DisabledCuesVisibility",
			typeof(Visibility),
			typeof(C1Menu),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the <see cref="HighlightedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HighlightedBackgroundProperty =
		DependencyProperty.Register(
			"HighlightedBackground",
			typeof(Brush),
			typeof(C1Menu),
			null);

		/// <summary>
		/// Identifies the <see cref="OpenedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OpenedBackgroundProperty =
		  DependencyProperty.Register(
			"OpenedBackground",
			typeof(Brush),
			typeof(C1Menu),
			null);

		static C1Menu()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(C1Menu),
				new FrameworkPropertyMetadata(typeof(C1Menu)));
		}
		#endregion

		#region Ctors
		/// <summary>
		/// Creates new instance of the <see cref="C1Menu"/>.
		/// </summary>
		public C1Menu()
		{
			Loaded += OnLoaded;
			// IsFocused also follows focus events that bubble up from child items, and each change
			// updates the visual state.
			GotFocus += (d, e) => IsFocused = true;
			LostFocus += (d, e) => IsFocused = false;
			Init();
		}

		#endregion

		#region Template

		private void InitWindow()
		{
			_panel = null;
			// The window can only be found once the menu is in a window's tree. A menu hosted
			// without a window never gets these window hooks.
			_window = Window.GetWindow(this);
			if (_window != null)
			{
				Loaded += OnWindowLoaded;
				Unloaded += OnWindowUnloaded;
			}
		}

		/// <summary>
		/// Builds the visual tree for the <see cref="C1Menu"/> when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			InitWindow();
			base.OnApplyTemplate();
			// The visual state is set without transitions so a new template starts in the right
			// state immediately.
			ChangeVisualStateFocus(false);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ChangeVisualStateFocus(false);
		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Deactivating, resizing or moving the window closes the menu when AutoClose is on.
			_window.Deactivated += OnWindowDeactivated;
			_window.SizeChanged += OnRootVisualSizeChanged;
			_window.LocationChanged += _reCloseMenu;
		}

		private void OnWindowUnloaded(object sender, RoutedEventArgs e)
		{
			_window.Deactivated -= OnWindowDeactivated;
			_window.SizeChanged -= OnRootVisualSizeChanged;
			_window.LocationChanged -= _reCloseMenu;
		}

		/// <summary>
		/// Moves the <see cref="C1Menu"/> to the Focused or Unfocused visual state.
		/// </summary>
		/// <param name="useTransitions">Whether to use transitions between the states.</param>
		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
				return;
			}
			VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Obsolete. Use <see cref="FirstLevelStyle"/> instead.
		/// </summary>
		[Obsolete("Use C1Menu.FirstLevelStyle instead.", true)]
		public ControlTemplate FirstLevelTemplate
		{
			get { return (ControlTemplate)GetValue(FirstLevelTemplateProperty); }
			set { SetValue(FirstLevelTemplateProperty, value); }
		}

		/// <summary>
		/// Obsolete. Use <see cref="NonFirstLevelStyle"/> instead.
		/// </summary>
		[Obsolete("Use C1Menu.NonFirstLevelStyle instead.", true)]
		public ControlTemplate NonFirstLevelTemplate
		{
			get { return (ControlTemplate)GetValue(NonFirstLevelTemplateProperty); }
			set { SetValue(NonFirstLevelTemplateProperty, value); }
		}

		/// <summary>
		/// Gets or sets the delay that is used to open or close the <see cref="C1MenuItem"/>.
		/// </summary>
		#region documentation - not for release
		/// <remarks>
		/// The delay is measured in milliseconds. Negative values are stored as zero.
		/// </remarks>
		#endregion
		public int MenuOpenDelay
		{
			get { return (int)GetValue(MenuOpenDelayProperty); }
			set { SetMenuOpenDelay(value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the menu should be closed after it loses focus.
		/// </summary>
		#region documentation - not for release
		/// <remarks>When set to <b>false</b> the menu stays open when it loses focus. Set to <b>true</b> for automatically closing on losing focus.</remarks>
		#endregion
		public bool AutoClose
		{
			get { return (bool)GetValue(AutoCloseProperty); }
			set { SetValue(AutoCloseProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the menu detects screen boundaries.
		/// </summary>
		public bool DetectBoundaries
		{
			get { return (bool)GetValue(DetectBoundariesProperty); }
			set { SetValue(DetectBoundariesProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether items are displayed horizontally or vertically in a <see cref="C1Menu"/>.
		/// </summary>
		#region documentation - not for release
		/// <remarks><b>Orientation</b> may be Horizontal (default) or Vertical. At Horizontal menu <see cref="C1MenuItem"/> root items are displayed in one line in the given order. If Vertical then the root items are positioned one under another.</remarks>
		#endregion
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		/// <summary>Gets or sets the maximum height for submenus.</summary>
		/// <value>The maximum height for submenus. The default value is infinity.</value>
		public double SubMenuMaxHeight
		{
			get { return (double)GetValue(SubMenuMaxHeightProperty); }
			set { SetValue(SubMenuMaxHeightProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Style that is applied to separator elements of a <see cref="C1Menu"/>.
		/// </summary>
		public Style SeparatorStyle
		{
			get { return (Style)GetValue(SeparatorStyleProperty); }
			set { SetValue(SeparatorStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Style that is applied to items of the first level of a <see cref="C1Menu"/>.
		/// </summary>
		public Style FirstLevelStyle
		{
			get { return (Style)GetValue(FirstLevelStyleProperty); }
			set { SetValue(FirstLevelStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Style that is applied to items of the second level and deeper of a <see cref="C1Menu"/>.
		/// </summary>
		public Style NonFirstLevelStyle
		{
			get { return (Style)GetValue(NonFirstLevelStyleProperty); }
			set { SetValue(NonFirstLevelStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the menu has input focus.
		/// </summary>
		#region documentation - not for release
		/// <remarks>Changes the visual state of the <see cref="C1Menu"/> when the value of this property changes.</remarks>
		#endregion
		public bool IsFocused
		{
			get { return (bool)GetValue(IsFocusedProperty); }
			internal set { SetValue(IsFocusedProperty, value); }
		}

		private static void ChangeFocusVisualState(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as C1Menu).ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// Gets or sets visibility of focus cues.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets visibility of disabled cues.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for menu items highlighted background.
		/// </summary>
		public Brush HighlightedBackground
		{
			get { return (Brush)GetValue(HighlightedBackgroundProperty); }
			set { SetValue(HighlightedBackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> for background of opened menu items.
		/// </summary>
		public Brush OpenedBackground
		{
			get { return (Brush)GetValue(OpenedBackgroundProperty); }
			set { SetValue(OpenedBackgroundProperty, value); }
		}
		#endregion

		#region Non-public Properties
		internal C1MenuItem HighlightedItem
		{
			get
			{
				return _highlightedItem;
			}
			set
			{
				// The previous item is cleared only when a different item takes its place. Setting
				// the same item again does not switch its highlight off, and setting null clears
				// the current one.
				if (_highlightedItem != null && _highlightedItem != value)
				{
					_highlightedItem.IsHighlighted = false;
				}
				_highlightedItem = value;
			}
		}

		internal bool IsAnySubmenuOpen
		{
			get
			{
				// Only first-level items are checked. A submenu opened further down always has an
				// open first-level ancestor.
				foreach (C1MenuItem i in MenuItems)
				{
					if (i.IsSubmenuOpen)
					{
						return true;
					}
				}
				return false;
			}
		}

		internal IList MenuItems
		{
			get
			{
				// A new list is built on every call, and items whose container is not a
				// C1MenuItem, such as separators, are left out.
				IList c = new List<object>();
				foreach (var i in Items)
				{
					C1MenuItem item = GetContainer(i) as C1MenuItem;
					if (item != null)
						c.Add(item);
				}
				return c;
			}
		}
		#endregion

		#region Public methods

		private void Init()
		{
			// The menu is its own focus scope, so focus inside it is tracked separately from the
			// window's focus.
			FocusManager.SetIsFocusScope(this, true);
			LicenseHelper.License(typeof(C1Menu), this);

			IsTabStop = true;
			// Tab enters the menu once and the next Tab leaves it, instead of stepping through
			// every item.
			KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Once);
			KeyDown += (s, e) => OnKeyDown(new C1KeyEventArgs(e));
			KeyUp += (s, e) => ProcessKeyUpReturn(new C1KeyEventArgs(e));
			LostFocus += OnMenuLostFocus;
			GotFocus += OnMenuGotFocus;
			SetParentAndRoot(this, null);

			IsEnabledChanged += OnEnabledChanged;

			// No timer is created in design mode. Focus handling there must not start or stop it.
			if (!PlatformIndependent.IsInDesignMode(this))
			{
				_timer = new DispatcherTimer();
				// Closing is delayed by 150 ms after focus leaves. If focus comes back inside that
				// window, OnMenuGotFocus stops the timer and the menu stays open.
				_timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
				_timer.Tick += TimerTick;
			}
		}

		private void OnEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			foreach (var o in Items)
			{
				var item = o as C1MenuItem;
				if (item != null)
				{
					// Only items that are their own C1MenuItem objects in Items get the new
					// enabled state. Generated containers for data items are not reached here.
					item.SetMenuEnabled(IsEnabled);
				}
			}
		}

		private void SetMenuOpenDelay(int value)
		{
			// Negative delays are stored as zero, for example -200 becomes 0.
			SetValue(MenuOpenDelayProperty, Math.Max(0, value));
		}

		private void _reCloseMenu(object sender, EventArgs e)
		{
			if (AutoClose)
				CloseMenu();
		}

		private void OnRootVisualSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (AutoClose)
				CloseMenu();
		}

		private void OnWindowDeactivated(object sender, EventArgs e)
		{
			if (AutoClose)
				CloseMenu();
		}
		#endregion

		#region Non-public methods

		#region C1MenuItem methods and events

		/// <summary>
		/// Raises the <see cref="E:ItemClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SourcedEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemClick(SourcedEventArgs e)
		{
			if (ItemClick != null)
			{
				ItemClick(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemOpening"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:CancelSourceEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemOpening(CancelSourceEventArgs e)
		{
			if (ItemOpening != null)
			{
				ItemOpening(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemOpened"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SourcedEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemOpened(SourcedEventArgs e)
		{
			if (ItemOpened != null)
			{
				ItemOpened(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:CancelSourceEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemClosing(CancelSourceEventArgs e)
		{
			if (ItemClosing != null)
			{
				ItemClosing(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemClosed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SourcedEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemClosed(SourcedEventArgs e)
		{
			if (ItemClosed != null)
			{
				ItemClosed(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemChecked"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SourcedEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemChecked(SourcedEventArgs e)
		{
			if (ItemChecked != null)
			{
				ItemChecked(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ItemUnchecked"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SourcedEventArgs"/> that contains the event data.</param>
		#region -
		protected internal virtual void OnItemUnchecked(SourcedEventArgs e)
		{
			if (ItemUnchecked != null)
			{
				ItemUnchecked(this, e);
			}
		}
		#endregion
		#endregion

		#region Keyboard methods

		internal virtual void ProcessKeyUpReturn(C1KeyEventArgs e)
		{
			// Return acts on key up. OnKeyDown skips Return, so a single press triggers the click
			// only once.
			if (HighlightedItem != null && e.Key == Key.Return)
			{
				HighlightedItem.OnMouseClick(null, null);
			}
		}

		internal virtual void OnKeyDown(C1KeyEventArgs e)
		{
			// Escape closes all submenus and clears the highlight, whatever is highlighted at the
			// time.
			if (e.Key == Key.Escape)
			{
				CloseMenu();
			}
			else if (HighlightedItem != null && e.Key != Key.Return)
			{
				var newHighlightedItem = HighlightedItem.GetItemForKey(e.Key);
				// When the key moves the highlight up to the parent item, that parent's submenu is
				// closed so the open chain matches the new highlight.
				if (HighlightedItem.ParentItem == newHighlightedItem)
				{
					newHighlightedItem.OnSubmenuClosing(new CancelSourceEventArgs() { Source = newHighlightedItem, Cancel = false });
				}

				// Every closed ancestor submenu is opened first so the newly highlighted item is
				// visible.
				ScrollToItem(newHighlightedItem);
				newHighlightedItem.IsHighlighted = true;

				// Navigation keys are marked handled so they are not also processed further along
				// the route. Other keys, such as letters, stay unhandled.
				if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Home || e.Key == Key.End)
				{
					e.Handled = true;
				}
			}
		}

		private void ScrollToItem(C1MenuItem item)
		{
			ScrollToItem_impl(item);
		}

		private void ScrollToItem_impl(C1MenuItem item)
		{
			// The call recurses before it opens anything, so the outermost closed ancestor opens
			// first. For a third-level item with both ancestors closed, the first-level parent
			// opens, then the second-level one.
			if (!item.IsFirstLevel && item.ParentItem != null && !item.ParentItem.IsSubmenuOpen)
			{
				ScrollToItem_impl(item.ParentItem);
				item.ParentItem.OnSubmenuOpening(new CancelSourceEventArgs() { Source = item.ParentItem, Cancel = false });
			}
		}

		private void TimerTick(object sender, EventArgs e)
		{
			CloseMenu();

			// The remembered item is forgotten after an automatic close, so focusing the menu
			// again highlights the first item instead.
			_lastHighlightedItem = null;
			// This records that the delayed close really happened. After that, the next focus gain
			// has no pending close to cancel.
			_clickTimer = true;

			_timer.Stop();
		}
		#endregion

		#region Mouse Methods
		internal virtual void OnMenuGotFocus(object sender, RoutedEventArgs e)
		{
			// Skip events of children elements
			if (e != null && e.OriginalSource != this)
			{
				return;
			}


			// The timer is stopped only while a close is still pending, that is, after a focus
			// loss that has not yet fired.
			if (!_clickTimer)
			{
				_timer?.Stop();
			}

			// With no item containers, for example a menu holding only separators, nothing can be
			// highlighted.
			if (MenuItems.Count > 0)
			{
				if (HighlightedItem == null)
				{
					if (_lastHighlightedItem == null)
					{
						((C1MenuItem)MenuItems[0]).IsHighlighted = true;
					}
					else
					{
						_lastHighlightedItem.IsHighlighted = true;
					}
				}
			}
		}

		internal virtual void OnMenuLostFocus(object sender, RoutedEventArgs e)
		{
			// Focus changes between child elements are ignored. Only the menu's own focus loss
			// starts the close logic.
			if ((e != null) && e.OriginalSource != this) return;

			var currentFocus = Keyboard.FocusedElement as FrameworkElement;
			if (AutoClose)
			{
				// Focus moving into one of this menu's items, including items shown in a popup,
				// does not count as leaving the menu.
				if (currentFocus == null || !IsWithinMenu(currentFocus))
				{
					_timer?.Start();
					_clickTimer = false;
					return;
				}
			}
			// The highlight is remembered so that focusing the menu again restores it. This line
			// is skipped when a delayed close has been started.
			_lastHighlightedItem = HighlightedItem;
		}

		/// <summary>
		/// Checks if given framework element belongs to C1Menu
		/// </summary>
		/// <param name="fe">Element to check</param>
		/// <returns>Returns true if the element belongs to C1Menu</returns>
		internal bool IsWithinMenu(FrameworkElement fe)
		{
			bool isParent = false;

			if (fe != null)
			{
				if (fe == this)
				{
					isParent = true;
				}
				else
				{
					var parents = GetParents(fe);
					if (parents.Contains(this))
					{
						isParent = true;
					}
					else
					{
						// An element inside a submenu popup may not have this menu among its
						// parents, so the nearest menu item is asked which menu owns it.
						var parentMenuItem = parents.FirstOrDefault(x => typeof(C1MenuItem).IsAssignableFrom(x.GetType())) as C1MenuItem;

						if (parentMenuItem != null && parentMenuItem.Menu == this)
						{
							isParent = true;
						}
					}
				}
			}

			return isParent;
		}

		private IList<FrameworkElement> GetParents(FrameworkElement element)
		{
			var list = new List<FrameworkElement>();

			if (element == null)
			{
				return list;
			}

			var parent = element;
			bool condition = false;
			while (!condition)
			{
				FrameworkElement tmpEl =
					VisualTreeHelper.GetParent(parent) as FrameworkElement //parent in visual tree
					?? parent.Parent as Popup; //parent in the visual tree is null if element is in popup...
				if (tmpEl != null)
				{
					parent = tmpEl;
					list.Add(parent);
				}
				// The loop ends at the first element that has neither a visual parent nor a popup
				// parent. The list runs from the nearest parent to the farthest.
				condition = tmpEl == null;
			}

			return list;
		}
		#endregion

		/// <summary>
		/// Closes the menu.
		/// </summary>
		#region -
		public void Close()
		{
			CloseMenu();
		}
		#endregion

		internal virtual void CloseMenu()
		{
			// close all submenu
			foreach (C1MenuItem item in MenuItems)
			{
				item.OnSubmenuClosing(new CancelSourceEventArgs() { Source = item, Cancel = false });
			}

			// The highlight is cleared after the submenus close, so keyboard navigation starts
			// again from nothing.
			if (HighlightedItem != null)
			{
				HighlightedItem.IsHighlighted = false;
				HighlightedItem = null;
			}
		}

		private void OnOrientationChanged(Orientation oldValue)
		{
			InvalidateOrientation();
		}

		/// <summary>
		/// Called when the <see cref="AutoClose"/> property changes.
		/// </summary>
		/// <param name="oldValue">The previous value.</param>
		protected virtual void OnAutoCloseChanged(bool oldValue)
		{
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// C1MenuItem and C1Separator instances are used directly as their own containers. Any
			// other item is wrapped in a new C1MenuItem.
			return item is C1MenuItem || item is C1Separator;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			// This runs for each container because the items panel can only be found once the
			// first container exists.
			InvalidateOrientation();

			var mi = element as C1MenuItem;
			if (mi != null)
			{
				base.PrepareContainerForItemOverride(element, item);
				mi.IsFirstLevel = true;
				// A FirstLevelStyle is applied when the item has no style. It also replaces a
				// style the item got from elsewhere, for example an implicit one, when
				// FirstLevelStyle is set locally on the menu. A style set locally on the item
				// itself is never replaced.
				if (mi.Style == null && FirstLevelStyle != null)
				{
					mi.Style = FirstLevelStyle;
				}
				else if (mi.ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue
					&& ReadLocalValue(FirstLevelStyleProperty) != DependencyProperty.UnsetValue)
				{
					mi.Style = FirstLevelStyle;
				}
				// First-level items get a navigator built for this item.
				mi.Navigator = new ClickMenuNavigator(mi);

				// Making C1MenuItems' properties like menu's
				mi.SetBinding(Control.FontFamilyProperty, this, m => m.FontFamily);
				mi.SetBinding(Control.FontSizeProperty, this, m => m.FontSize);
				mi.SetBinding(Control.FontStretchProperty, this, m => m.FontStretch);
				mi.SetBinding(Control.FontStyleProperty, this, m => m.FontStyle);
				mi.SetBinding(Control.FontWeightProperty, this, m => m.FontWeight);
				mi.SetBinding(Control.BackgroundProperty, this, m => m.Background);
				mi.SetBinding(Control.ForegroundProperty, this, m => m.Foreground);
				mi.SetBinding(C1MenuItem.HeaderBackgroundProperty, this, m => m.Background);
				mi.SetBinding(C1MenuItem.HeaderForegroundProperty, this, m => m.Foreground);
				mi.SetBinding(Control.BorderBrushProperty, this, m => m.BorderBrush);
				mi.SetBinding(UIElement.OpacityProperty, this, m => m.Opacity);
				mi.SetBinding(C1MenuItem.HighlightedBackgroundProperty, this, m => m.HighlightedBackground);
				mi.SetBinding(C1MenuItem.OpenedBackgroundProperty, this, m => m.OpenedBackground);
				mi.SetBinding(C1MenuItem.SubMenuMaxHeightProperty, this, m => m.SubMenuMaxHeight);

				// Setting GroupName for C1MenuItem
				mi.UpdateGroupName(string.Empty, mi.GroupName);
			}

			var separator = item as C1Separator;
			if (separator != null)
			{
				// A separator runs across the menu's direction: a Horizontal menu gets Vertical
				// separators and the other way round. The converter handles any value other than
				// Horizontal as Vertical.
				separator.SetBinding(C1Separator.OrientationProperty, new Binding() { Converter = CustomConverter.Create((v, t, p, c) => ((v as Orientation?) == Orientation.Horizontal) ? Orientation.Vertical : Orientation.Horizontal) }.From(this, x => x.Orientation));
				// The separator style is copied once, when the container is prepared. Later
				// changes to SeparatorStyle do not reach existing separators.
				separator.Style = SeparatorStyle;
				separator.SetBinding(Control.BackgroundProperty, this, m => m.Background);
			}
		}

		private void InvalidateOrientation()
		{
			// The panel is found from the parent of the first container and then cached.
			// InitWindow resets the cache so a new template is searched again.
			if (_panel == null && ItemContainerGenerator.ContainerFromIndex(0) != null)
			{
				// The items panel is taken as the visual parent of the first generated container.
				_panel = VisualTreeHelper.GetParent(ItemContainerGenerator.ContainerFromIndex(0)) as Panel;
			}
			// Orientation is only applied when the items panel is a StackPanel. Other panels keep
			// their own layout.
			if (_panel != null && _panel is StackPanel)
			{
				_panel.SetValue(StackPanel.OrientationProperty, Orientation);
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new C1MenuItem();
		}

		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			base.ClearContainerForItemOverride(element, item);
			var mi = element as C1MenuItem;
			if (mi != null && !PlatformIndependent.IsInDesignMode(this))
			{
				// A cleared container leaves its group. In design mode the group registry is left
				// as it is.
				mi.UpdateGroupName(mi.GroupName, string.Empty);
			}
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			// A Reset carries no NewItems, so the whole Items collection is walked instead.
			// Otherwise items added through a reset would never get their parent, root or group
			// set up.
			IList items = e.Action == NotifyCollectionChangedAction.Reset ? Items : e.NewItems;
			if (items != null && !PlatformIndependent.IsInDesignMode(this))
			{
				foreach (var i in items)
				{
					var presenter = i as C1HierarchicalPresenter;
					if (presenter != null)
					{
						// Nested presenters get this menu as both parent and root. Here, unlike
						// the constructor call, the root is not null.
						presenter.SetParentAndRoot(this, this);
					}
					var mi = i as C1MenuItem;
					if (mi != null)
					{
						// Passing the same name as old and new removes the item and then adds it
						// back. An item that is already registered therefore stays in its group
						// list exactly once, even when the same item is added again.
						UpdateGroupRegistration(mi.GroupName, mi.GroupName, mi);
						// This keeps at most one checked item per group. Among the new items, the
						// last checked one to be processed wins and unchecks every earlier checked
						// member of that group.
						UncheckOtherGroupItems(mi);

						// Each item returned by ToList is registered and unchecked against its
						// group in the same way as the top item, so group rules also cover items
						// below the first level.
						foreach (var childMi in mi.ToList<C1MenuItem>())
						{
							UpdateGroupRegistration(childMi.GroupName, childMi.GroupName, childMi);
							UncheckOtherGroupItems(childMi);
						}
					}
				}
			}
		}
		#endregion

		#region Root visual methods
		internal virtual void HookRootVisual()
		{
			// Clicks outside the menu are watched only when AutoClose is on at the time of the
			// call.
			if (AutoClose)
			{
				// The root is hooked only once. A second call does not add a second mouse handler.
				if (_rootVisual != null)
				{
					return;
				}

				_rootVisual = UIElementEx.C1GetRootVisual(this) as FrameworkElement;
				if (_rootVisual != null)
				{
					_rootVisual.PreviewMouseLeftButtonDown += RootVisual_PreviewMouseLeftButtonDown;
				}
			}
		}

		internal void UnhookRootVisual()
		{
			if (_rootVisual == null)
				return;
			_rootVisual.PreviewMouseLeftButtonDown -= RootVisual_PreviewMouseLeftButtonDown;
			// The field is cleared so a later HookRootVisual can attach again, possibly to a
			// different root.
			_rootVisual = null;
		}

		private void RootVisual_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			FrameworkElement element = e.OriginalSource as FrameworkElement;

			if (element == null)
			{
				// A click on text inside a text block reports a Run, which is not a
				// FrameworkElement, so its parent element is used instead.
				element = (e.OriginalSource as Run)?.Parent as FrameworkElement;
			}

			if (element != null)
			{
				var parent = Extensions.GetAllParents(element).FirstOrDefault(x => x is C1MenuItem) as C1MenuItem;
				// Clicks on this menu's own items never close it. A click on an item of another
				// menu still does.
				if (parent != null && parent.Menu == this)
					return;
			}

			// Handlers can cancel the close. In that case AutoClosed is not raised either.
			System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs() { Cancel = false };
			OnAutoClosing(args);
			if (!args.Cancel)
			{
				CloseMenu();
				OnAutoClosed(new EventArgs());
			}
		}

		/// <summary>
		/// Raises the <see cref="AutoClosing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
		protected virtual void OnAutoClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (AutoClosing != null)
				AutoClosing(this, e);
		}

		/// <summary>
		/// Raises the <see cref="AutoClosed"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnAutoClosed(EventArgs e)
		{
			if (AutoClosed != null)
				AutoClosed(this, e);
		}
		#endregion

		/// <summary>
		/// Updates variable that stores references to C1MenuItem with new value.
		/// </summary>
		/// <param name="oldValue">Previous group name</param>
		/// <param name="newValue">New group name</param>
		/// <param name="item">C1Menu item whose group name changed</param>
		internal void UpdateGroupRegistration(string oldValue, string newValue, C1MenuItem item)
		{
			// Items whith oldValue group name need to be removed from variable (if oldValue is not null)
			if (!string.IsNullOrEmpty(oldValue))
			{
				// When the last item leaves a group, the group key is dropped. The dictionary
				// therefore only holds groups with at least one member.
				if (_menuItemGroups.TryGetValue(oldValue, out var items))
				{
					items.Remove(item);
					if (items.Count == 0)
					{
						_menuItemGroups.Remove(oldValue);
					}
				}
			}

			// New group name needs to be added to the variable (if newValue is not null)
			if (!string.IsNullOrEmpty(newValue))
			{
				// The list is created on the first member of a group. Duplicates are not filtered
				// here, so callers must remove an item before adding it again.
				if (!_menuItemGroups.ContainsKey(newValue))
				{
					_menuItemGroups.Add(newValue, new List<C1MenuItem>());
				}

				_menuItemGroups[newValue].Add(item);
			}
		}

		internal void UncheckOtherGroupItems(C1MenuItem item)
		{
			// Only a checked item that belongs to a named group forces the others off. Unchecking
			// an item, or an empty group name, leaves the rest of the group as it is.
			if (!string.IsNullOrEmpty(item.GroupName) && item.IsChecked)
			{
				if (_menuItemGroups.TryGetValue(item.GroupName, out var items))
				{
					foreach (var menuItem in items)
					{
						// Skipping the item itself keeps it checked while every other checked
						// member is cleared.
						if (menuItem.IsChecked && menuItem != item)
						{
							menuItem.IsChecked = false;
						}
					}
				}
			}
		}
	}
}
