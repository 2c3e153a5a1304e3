/*
 * Provides an in-application floating window control that lives as a child of a WPF Canvas instead
 * of being a separate operating-system window. Windows that share a canvas share one WindowGroup,
 * found through a static map keyed by canvas. The group holds the back-to-front stacking list, a
 * short history of previously active windows, the modal windows and one overlay rectangle. Show,
 * ShowModal, BringToFront, activation changes, Hide and closing edit those lists and then call
 * RepositionWindows, which reassigns Panel.ZIndex later on the dispatcher. A default canvas is
 * created lazily and attached to the main window through an adorner, and Canvas can be changed
 * only before the window is added to its canvas. OnApplyTemplate wires dragging, resizing, the
 * header buttons and the closing storyboard to the template parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using C1.Util;

namespace C1.WPF
{
    #region C1Window
    /// <summary>
    /// Represents a control that may hold one User Control as subcontrol.
    /// C1Window has two modes of view: modal and non-modal.
    /// </summary>
    [TemplatePart(Name = C1Window.DragElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1Window.RootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1Window.CloseElementName, Type = typeof(Button))]
    [TemplatePart(Name = C1Window.ResizeElementName, Type = typeof(Border))]
    [TemplatePart(Name = C1Window.ContentElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1Window.MaximizeElementName, Type = typeof(Button))]
    [TemplatePart(Name = C1Window.MinimizeElementName, Type = typeof(Button))]
    [TemplateVisualState(Name = "Active", GroupName = "ActiveStates")]
    [TemplateVisualState(Name = "Inactive", GroupName = "ActiveStates")]
    [TemplateVisualState(Name = "Floating", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Maximized", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Minimized", GroupName = "WindowStateStates")]
    [TemplateVisualState(Name = "Dragged", GroupName = "DragStates")]
    [TemplateVisualState(Name = "Still", GroupName = "DragStates")]
    [TemplateVisualState(Name = "Open", GroupName = "OpenStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "OpenStates")]
    [LicenseProvider(typeof(C1.Util.Licensing.FlexibleProductLicenseProvider<C1Window>))]
    public class C1Window : C1HeaderedContentControl
    {
        /// <summary>
        /// Both helpers are created in ApplyTemplateDrag on the Drag part: a double tap on it
        /// toggles maximize when the window is resizable, and dragging it moves the window.
        /// </summary>
        private C1TapHelper _tapHelper;
        private C1DragHelper _dragHelper;
        /// <summary>
        /// Z-index given to the default canvas when it is created. In a parent Panel, -10000 places
        /// the canvas below siblings that keep the default z-index of 0.
        /// </summary>
        private const int _paddingZIndex = -10000;
        /// <summary>
        /// Largest number of entries kept in WindowGroup.recentWindows. OnIsActiveChanged drops
        /// entries from index 0, the oldest, while the count is above 5.
        /// </summary>
        private const int _undoLimit = 5;

        /// <summary>
        /// State shared by all windows on one canvas. stackOrder is back-to-front order: a window
        /// joins it when its Canvas is set and moves to the end in BringToFront. recentWindows is
        /// the activation history used to pick the next active window on close, and it can hold the
        /// same window more than once. modalWindows is in ShowModal order. modalOverlay is the
        /// single rectangle that RepositionWindows places just below the topmost visible modal
        /// window.
        /// </summary>
        internal class WindowGroup
        {
            public C1Window ActiveWindow;
            public Popup popup;
            public List<C1Window> recentWindows = new List<C1Window>();
            public List<C1Window> stackOrder = new List<C1Window>();
            public List<C1Window> modalWindows = new List<C1Window>();
            public Rectangle modalOverlay = new Rectangle();
        }

        /// <summary>
        /// Shared by every C1Window instance. Entries are added by InitializeWindowLayer and the
        /// Canvas setter. They are removed by RemoveWindowImpl when a group becomes fully empty, or
        /// by the Canvas setter when a window leaves a group with nothing left in stackOrder.
        /// </summary>
        internal static Dictionary<Canvas, WindowGroup> canvasGroups = new Dictionary<Canvas, WindowGroup>();
        /// <summary>
        /// Created lazily by InitializeWindowLayer. It is set back to null when the main window
        /// closes, when the main window renders while the default group has no stacked window, or
        /// when the adorner layer it was attached to unloads. The next constructor call then
        /// creates a fresh canvas.
        /// </summary>
        internal static Canvas defaultCanvas;

        /// <summary>
        /// canvas and group are always assigned together in the Canvas setter. The constructor sets
        /// Canvas, so group is available to every instance method that reads it.
        /// </summary>
        internal Canvas canvas;
        internal WindowGroup group;

        /// <summary>
        /// Each axis holds -1, 0 or 1 and tells which edge a resize drag moves. For example, (-1,
        /// 1) moves the left and bottom edges. It is recomputed on mouse move while no resize is
        /// running and reset to (0, 0) when the drag completes.
        /// </summary>
        private Point _resizeSnapDirectionMask;
        /// <summary>
        /// While true, HandleResizeMouseMove leaves the direction mask alone, so the edge being
        /// dragged cannot change during the drag.
        /// </summary>
        private bool _isResizing = false;
        /// <summary>
        /// Running totals of the requested size, before clamping. Because Resize keeps adding raw
        /// deltas here, dragging past a minimum and back only starts growing again once the pointer
        /// returns past the point where the limit was hit.
        /// </summary>
        private double _startWidth;
        private double _startHeight;

        /// <summary>
        /// Set in the constructor when the window is placed on a canvas that adorns another active
        /// application window. Close removes that adorner from its layer.
        /// </summary>
        private Tuple<AdornerLayer, ContentAdorner> _adornment;
        /// <summary>
        /// Position and size before maximizing. OnWindowStateChanged restores them when the state
        /// leaves Maximized.
        /// </summary>
        private Rect _restoreBounds;
        /// <summary>
        /// State held before the latest WindowState change. ToggleMinimized returns to it. For
        /// example, going from Maximized to Minimized stores Maximized, and the next toggle goes
        /// back to Maximized.
        /// </summary>
        private C1WindowState _oldWindowState;
        /// <summary>
        /// Stays false until the first OnWindowStateChanged call, which ApplyTemplateImpl makes. On
        /// that first call a Maximized window is moved to (0, 0) but is not resized to the canvas
        /// here.
        /// </summary>
        private bool _isInitialWindowState;
        /// <summary>
        /// Largest size seen so far for the window minus its content, per axis. BoundWidth and
        /// BoundHeight use it as a minimum so that a resize cannot make the window smaller than its
        /// non-content parts. The value only grows.
        /// </summary>
        private Size _clientAreaBounds;
        /// <summary>
        /// Set by RemoveWindowImpl. Afterwards Close returns at once, Show and ShowModal throw, the
        /// Canvas setter throws, and drag, resize, BringToFront and activation bookkeeping do
        /// nothing.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// Storyboard of the template's Closed visual state in the OpenStates group. Its Completed
        /// handler runs RemoveWindowImpl, so when it exists, Close defers removal until the
        /// animation ends.
        /// </summary>
        private Storyboard _closingStoryboard;
        /// <summary>
        /// Set on Loaded while the 100 ms timer started by Unloaded is still pending, and cleared
        /// when that timer ticks. BringToFront does nothing while it is true.
        /// </summary>
        private bool _isAnimating = false;
        private EventHandler _timerTickHandler;
        private DispatcherTimer _animationFlagTimer;
        /// <summary>
        /// Application main window captured when the default canvas is created.
        /// CleanUpDefaultCanvas sets it back to null once the canvas has been attached.
        /// </summary>
        private static Window _mainWindow;

        /// <summary>
        /// Template parts, looked up in OnApplyTemplate. Root and Content are required; the others
        /// stay null when the template lacks them, and every use of them checks for null.
        /// </summary>
        internal FrameworkElement _elementDrag;
        internal const string DragElementName = "Drag";
        internal FrameworkElement _elementRoot;
        internal const string RootElementName = "Root";
        internal Button _elementClose;
        internal const string CloseElementName = "Close";
        internal Border _elementResize;
        internal const string ResizeElementName = "Resize";
        internal FrameworkElement _elementContent;
        internal const string ContentElementName = "Content";
        internal Button _elementMaximize;
        internal const string MaximizeElementName = "Maximize";
        internal Button _elementMinimize;
        internal const string MinimizeElementName = "Minimize";

        /// <summary>
        /// Occurs when the <seealso cref="C1Window"/> is closing.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Occurs when <seealso cref="C1Window"/> has closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Occurs when window position has changed.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        #region Visual States
        /// <summary>
        /// Changes control's state according to its <see cref="IsActive"/> property.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating 
        /// the visual state, false to snap directly to the new visual state.</param>
        protected void ChangeVisualStateActive(bool useTransitions)
        {
            if (IsActive)
            {
                VisualStateHelper.GoToState(this, "Active", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Inactive", useTransitions);
            }
        }

        /// <summary>
        /// Changes control's state according to its <see cref="WindowState"/> property.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating 
        /// the visual state, false to snap directly to the new visual state.</param>
        protected void ChangeVisualStateWindowState(bool useTransitions)
        {
            // No visual state is requested for a WindowState value other than these three.
            switch (WindowState)
            {
                case C1WindowState.Floating:
                    VisualStateHelper.GoToState(this, "Floating", useTransitions);
                    break;
                case C1WindowState.Maximized:
                    VisualStateHelper.GoToState(this, "Maximized", useTransitions);
                    break;
                case C1WindowState.Minimized:
                    VisualStateHelper.GoToState(this, "Minimized", useTransitions);
                    break;
            }
        }

        /// <summary>
        /// Changes control's state according to its <see cref="IsDragging"/> property.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating 
        /// the visual state, false to snap directly to the new visual state.</param>
        protected void ChangeVisualStateDrag(bool useTransitions)
        {
            if (IsDragging)
            {
                VisualStateHelper.GoToState(this, "Dragged", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Still", useTransitions);
            }
        }
        #endregion Visual States

        #region Dependency properties

        /// <summary>
        /// Identifies the Left dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="Left"/> dependency property.
        /// </value>
        /// <seealso cref="Left"/>
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.Register("Left", typeof(double), typeof(C1Window),
            new PropertyMetadata((sender, args) =>
            {
                // Each property callback casts the sender back to the window and passes only the
                // old value on. The handler reads the new value from the property itself.
                C1Window me = (C1Window)sender;
                double oldValue = (double)args.OldValue;
                me.OnLeftChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the Top dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="Top"/> dependency property.
        /// </value>
        /// <seealso cref="Top"/>
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.Register("Top", typeof(double), typeof(C1Window),
            new PropertyMetadata((sender, args) =>
            {
                C1Window me = (C1Window)sender;
                double oldValue = (double)args.OldValue;
                me.OnTopChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the IsActive dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="IsActive"/> dependency property.
        /// </value>
        /// <seealso cref="IsActive"/>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(C1Window),
            new PropertyMetadata((sender, args) =>
            {
                C1Window me = (C1Window)sender;
                bool oldValue = (bool)args.OldValue;
                // The bookkeeping runs before IsActiveChanged is raised. It can switch another
                // window's IsActive off, re-entering this callback for that window, so handlers of
                // this event already see the updated group state.
                me.OnIsActiveChanged(oldValue);
                if (me.IsActiveChanged != null && me._firingEventsAllowed)
                    me.IsActiveChanged(me, new PropertyChangedEventArgs<bool>()
                    {
                        OldValue = (bool)args.OldValue,
		        NewValue = (bool)args.NewValue
                    });
                // The visual state is updated last, after both the bookkeeping and the event.
                me.ChangeVisualStateActive(true);
            }));

        private bool _firingEventsAllowed = true;
        /// <summary>
        /// Occurs when the value of <see cref="IsActive"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;

        /// <summary>
        /// Identifies the IsResizable dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="IsResizable"/> dependency property.
        /// </value>
        /// <seealso cref="IsResizable"/>
        public static readonly DependencyProperty IsResizableProperty =
            DependencyProperty.Register("IsResizable", typeof(bool), typeof(C1Window),
            new PropertyMetadata(true, (sender, args) =>
            {
                C1Window me = (C1Window)sender;
                bool oldValue = (bool)args.OldValue;
                me.OnIsResizableChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the ModalBackground dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ModalBackground"/> dependency property.
        /// </value>
        /// <seealso cref="ModalBackground"/>
        public static readonly DependencyProperty ModalBackgroundProperty =
            DependencyProperty.Register("ModalBackground", typeof(Brush), typeof(C1Window), null);

        /// <summary>
        /// Identifies the ShowMaximizeButton dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ShowMaximizeButton"/> dependency property.
        /// </value>
        /// <seealso cref="ShowMaximizeButton"/>
        public static readonly DependencyProperty ShowMaximizeButtonProperty =
            DependencyProperty.Register("ShowMaximizeButton", typeof(bool), typeof(C1Window),
            new PropertyMetadata(true, (sender, args) =>
            {
                C1Window me = (C1Window)sender;
                bool oldValue = (bool)args.OldValue;
                me.OnShowMaximizeButtonChanged(oldValue);

            }));

        /// <summary>
        /// Identifies the ShowCloseButton dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ShowCloseButton"/> dependency property.
        /// </value>
        /// <seealso cref="ShowCloseButton"/>
        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(C1Window),
            new PropertyMetadata(true, (sender, args) =>
            {
                C1Window me = (C1Window)sender;
                bool oldValue = (bool)args.OldValue;
                me.OnShowCloseButtonChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the DialogResult dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="DialogResult"/> dependency property.
        /// </value>
        /// <seealso cref="DialogResult"/>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(MessageBoxResult), typeof(C1Window),
            new PropertyMetadata(MessageBoxResult.None, (sender, args) =>
            {
                // Any change to a value other than None closes the window through
                // OnDialogResultChanged. The Close button sets Cancel here.
                C1Window me = (C1Window)sender;
                MessageBoxResult oldValue = (MessageBoxResult)args.OldValue;
                me.OnDialogResultChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the ShowMinimizeButton dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ShowMinimizeButton"/> dependency property.
        /// </value>
        /// <seealso cref="ShowMinimizeButton"/>
        public static readonly DependencyProperty ShowMinimizeButtonProperty =
            DependencyProperty.Register("ShowMinimizeButton", typeof(bool), typeof(C1Window),
            new PropertyMetadata(true, (sender, args) =>
            {
                C1Window me = (C1Window)sender;
                bool oldValue = (bool)args.OldValue;
                me.OnShowMinimizeButtonChanged(oldValue);
            }));

        /// <summary>
        /// Identifies the WindowState dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="WindowState"/> dependency property.
        /// </value>
        /// <seealso cref="WindowState"/>
        public static readonly DependencyProperty WindowStateProperty =
            DependencyProperty.Register("WindowState", typeof(C1WindowState), typeof(C1Window),
            new PropertyMetadata(C1WindowState.Floating, (sender, args) =>
            {
                C1Window me = (C1Window)sender;
                C1WindowState oldValue = (C1WindowState)args.OldValue;
                // OnWindowStateChanged records the old state and moves or resizes the window
                // before WindowStateChanged is raised and before the visual state changes.
                me.OnWindowStateChanged(oldValue);
                if (me.WindowStateChanged != null && me._firingEvents)
                    me.WindowStateChanged(me, new PropertyChangedEventArgs<C1WindowState>()
                    {
                        OldValue = (C1WindowState)args.OldValue,
                        NewValue = (C1WindowState)args.NewValue
                    });
                me.ChangeVisualStateWindowState(true);
            }));

        /// <summary>
        /// Occurs when the value of <see cref="WindowState"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<C1WindowState>> WindowStateChanged;

        /// <summary>
        /// Identifies the IsDraggable dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="IsDraggable"/> dependency property.
        /// </value>
        /// <seealso cref="IsDraggable"/>
        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.Register("IsDraggable", typeof(bool), typeof(C1Window),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the IsDragging dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="IsDragging"/> dependency property.
        /// </value>
        /// <seealso cref="IsDragging"/>
        internal static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool), typeof(C1Window),
            new PropertyMetadata((sender, args) =>
            {
                // IsDragging has no other effect than switching between the Dragged and Still
                // visual states.
                C1Window me = (C1Window)sender;
                me.ChangeVisualStateDrag(true);
            }));

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="MouseOverBrush"/> dependency property.
        /// </value>
        /// <seealso cref="MouseOverBrush"/>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1Window), null);

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="PressedBrush"/> dependency property.
        /// </value>
        /// <seealso cref="PressedBrush"/>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1Window), null);

        /// <summary>
        /// Identifies the ButtonBackground dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ButtonBackground"/> dependency property.
        /// </value>
        /// <seealso cref="ButtonBackground"/>
        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1Window), null);

        /// <summary>
        /// Identifies the ButtonForeground dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <seealso cref="ButtonForeground"/> dependency property.
        /// </value>
        /// <seealso cref="ButtonForeground"/>
        public static readonly DependencyProperty ButtonForegroundProperty =
            DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1Window), null);

        #endregion Dependency properties

        static C1Window()
        {
            // Points the default style key at this type, so a style keyed by typeof(C1Window)
            // supplies the template.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1Window), new FrameworkPropertyMetadata(typeof(C1Window)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Window"/> class.
        /// </summary>
        public C1Window()
        {
            // On load, the visual states are set from the current properties without transitions,
            // so the window does not animate into its initial state.
            Loaded += (sender, args) =>
            {
                ChangeVisualStateActive(false);
                ChangeVisualStateWindowState(false);
                ChangeVisualStateDrag(false);
            };
            InitializeInstanceMember();
        }

        /// <summary>
        /// Builds the visual tree of the window from its template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Errors from every template part are collected into one string before anything is
            // thrown. The parts are looked up in the order Drag, Root, Close, Resize, Content,
            // Maximize, Minimize, and each optional part present is wired as soon as it is found.
            string errors = string.Empty;
            base.OnApplyTemplate();

            _elementDrag = GetTemplateChild<FrameworkElement>(DragElementName, false, ref errors);
            if (_elementDrag != null)
            {
                ApplyTemplateDrag();
            }
            _elementRoot = GetTemplateChild<FrameworkElement>(RootElementName, true, ref errors);
            _elementClose = GetTemplateChild<Button>(CloseElementName, false, ref errors);
            if (_elementClose != null)
            {
                ApplyTemplateClose();
            }
            _elementResize = GetTemplateChild<Border>(ResizeElementName, false, ref errors);
            if (_elementResize != null)
            {
                ApplyTemplateResize();
            }
            _elementContent = GetTemplateChild<FrameworkElement>(ContentElementName, true, ref errors);
            _elementMaximize = GetTemplateChild<Button>(MaximizeElementName, false, ref errors);
            if (_elementMaximize != null)
            {
                ApplyTemplateMaximize();
            }
            _elementMinimize = GetTemplateChild<Button>(MinimizeElementName, false, ref errors);
            if (_elementMinimize != null)
            {
                ApplyTemplateMinimize();
            }

            // ApplyTemplateImpl needs Root and Content, so it runs only when no part reported an
            // error.
            if (string.IsNullOrEmpty(errors))
            {
                ChangeVisualStateActive(false);
                ChangeVisualStateWindowState(false);
                ChangeVisualStateDrag(false);
                ApplyTemplateImpl();
            }
            else if (Template != null && !PlatformIndependent.IsInDesignMode(this))
            {
                // Throws only when a template is actually set and the control is not in design
                // mode. Otherwise the errors are ignored and the control stays partly wired.
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Template cannot be applied to C1Window.\nDetails: {0}", errors));
            }
        }

        /// <summary>
        /// Looks up a named part and checks it against T; the errors string is passed by reference
        /// so the check can add to it. The 'as' cast returns null when the part is missing or has
        /// another type.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Collapses the Drag part, which includes the header drag area. Before a template is
        /// applied _elementDrag is null and nothing happens.
        /// </summary>
        internal void HideHeader()
        {
            if (_elementDrag != null)
                _elementDrag.Visibility = Visibility.Collapsed;
        }

        private void InitializeInstanceMember()
        {
            // The default canvas and its group must exist before the Canvas assignment below reads
            // defaultCanvas.
            InitializeWindowLayer();
            IsEnabled = true;

            // Registered with handledEventsToo set to true, so clicks that inner controls already
            // handled still bring the window to front. The handler marks the event handled itself.
            AddHandler(C1Window.MouseLeftButtonDownEvent, new MouseButtonEventHandler((sender1, args1) =>
            {
                args1.Handled = true;
                BringToFront();
                // Walks up from the logically focused element through visual or logical parents.
                // If the walk reaches this window, or a root Popup with no parent, focus is
                // already inside the window and is kept. If it runs out of parents, the window
                // takes focus itself.
                FrameworkElement focusOriginator = PlatformIndependent.C1GetLogicalFocusedElement(this);
                if (focusOriginator != null && focusOriginator != this)
                {
                    while (focusOriginator != null)
                    {
                        if (focusOriginator == this || (focusOriginator is Popup &&
                            VisualTreeHelper.GetParent(focusOriginator) == null &&
                            focusOriginator.Parent == null))
                        {
                            return;
                        }
                        focusOriginator = (VisualTreeHelper.GetParent(focusOriginator) ?? focusOriginator.Parent) as FrameworkElement;
                    }
                    Focus();
                }
            }), true);
            // When focus moves to an element outside this window, the window becomes inactive,
            // except while any modal window is registered in the group.
            LostFocus += (sender1, args1) =>
            {
                var newFocus = PlatformIndependent.C1GetLogicalFocusedElement(this);
                if (!this.IsVisualOrLogicalParentOf(newFocus))
                {
                    if (group.modalWindows.Count == 0)
                        IsActive = false;
                }
            };

            // Joins the default canvas group first. The block below may replace it with a canvas
            // of its own.
            Canvas = defaultCanvas;

            // When the application's main window is not active, the window is placed on a new
            // canvas instead. That canvas is added as an adorner over the content of the first
            // active window, falling back to a Panel found under that window. Setting Canvas a
            // second time moves this window out of the default group. The search stops at the
            // first active window, even when no adorning target is found.
            if (!System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
            {
                var app = Application.Current;
                if (app != null)
                {
                    var mainWindow = app.MainWindow;
		    if (mainWindow != null && !mainWindow.IsActive)
                    {
                        foreach (var window in app.Windows)
                        {
                            Window w = window as Window;
                            if (w.IsActive)
                            {
                                var adorningTarget = w.Content as UIElement ?? w.FindFirstChild<Panel>();
                                if (adorningTarget == null)
                                    break;
                                var adornerLayer = AdornerLayer.GetAdornerLayer(adorningTarget);
                                var adornerCanvas = new Canvas();
                                var adorner = new ContentAdorner(adorningTarget, adornerCanvas);
                                adornerLayer.Add(adorner);
                                Canvas = adornerCanvas;
                                _adornment = new Tuple<AdornerLayer, ContentAdorner>(adornerLayer, adorner);
                                break;
                            }
                        }
                    }
                }
            }

            // The last reported position, held by the closure below. On a layout pass where Left
            // or Top differs from it, PositionChanged receives the previous position. For example,
            // moving from (0, 0) to (50, 20) raises the event with (0, 0) and then stores (50,
            // 20).
            double undefLeftTop = 0;
            double undefTopTop = 0;
            LayoutUpdated += (sender, args) =>
            {
                if (Left != undefLeftTop || Top != undefTopTop)
                {
                    if (PositionChanged != null)
                        PositionChanged(this, new PositionChangedEventArgs(new Point(undefLeftTop, undefTopTop)));
                    undefLeftTop = Left;
                    undefTopTop = Top;
                }
            };

            // Goes to the Open state with a transition, starting from the Closed state set at the
            // end of this method. If the window is reloaded within 100 ms of an unload, the
            // pending timer is still set, so BringToFront is ignored until it ticks.
            Loaded += (sender, args) =>
            {
                VisualStateManager.GoToState(this, "Open", true);
                if (_animationFlagTimer != null)
                {
                    _isAnimating = true;
                }
            };

            // Each unload stops any previous timer before starting a new 100 ms one-shot timer, so
            // only one timer is active per window.
            Unloaded += (sender, args) =>
            {
                if (_animationFlagTimer != null)
                {
                    _animationFlagTimer.Stop();
                    _animationFlagTimer.Tick -= _timerTickHandler;
                    _animationFlagTimer = null;
                }
                _animationFlagTimer = new DispatcherTimer();
                _animationFlagTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _timerTickHandler = new EventHandler(_timerTrickHandlerFunc);
                _animationFlagTimer.Tick += _timerTickHandler;
                _animationFlagTimer.Start();
            };

            // Starts in Closed without a transition, so that going to Open on Loaded can animate.
            VisualStateManager.GoToState(this, "Closed", false);
        }

        /// <summary>
        /// Timer tick for the flag: clears _isAnimating, then stops and drops the timer so it fires
        /// only once.
        /// </summary>
        private void _timerTrickHandlerFunc(object sender, EventArgs e)
        {
            _isAnimating = false;
            if (_animationFlagTimer != null)
            {
                _animationFlagTimer.Stop();
                _animationFlagTimer.Tick -= _timerTickHandler;
                _animationFlagTimer = null;
            }
        }

        /// <summary>
        /// Runs the license check for this control type through the shared licensing helper.
        /// </summary>
        internal override void VerifyLicense()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1Window), this);
        }

        /// <summary>
        /// Is used to bring window to front when the keyboard focus is changed
        /// </summary>
        /// <param name="e">The event data for <see cref="KeyboardFocusChangedEventArgs"/>.</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Reacts only when the focused element is inside this window, so focus moving
            // elsewhere does not reorder windows.
            var focusedElement = PlatformIndependent.C1GetLogicalFocusedElement(this);
            if (this.IsVisualOrLogicalParentOf(focusedElement))
            {
                BringToFront();
            }
        }

        #region Private functions

        /// <summary>
        /// Attaches the default canvas to the main window's adorner layer and clears _mainWindow.
        /// The check that follows then throws if the canvas already holds windows but still has no
        /// visual parent, which happens when the attach step returned early.
        /// </summary>
        private static void CleanUpDefaultCanvas()
        {
            DefaultCanvasCleanup();
            _mainWindow = null;
            InsertDefaultCanvasToTree();
        }

        private static void DefaultCanvasCleanup()
        {
            // Returns without attaching when the main window's content is not a UIElement or has
            // no adorner layer. When the adorner layer later unloads, the canvas is emptied and
            // dropped, so the next window gets a new default canvas.
            var uiElem = _mainWindow.Content as UIElement;
            if (uiElem == null) return;

            var adornedLayer = AdornerLayer.GetAdornerLayer(uiElem);
            if (adornedLayer == null) return;
            adornedLayer.Add(new ContentAdorner(uiElem, defaultCanvas));
            adornedLayer.Unloaded += (s, arg) =>
            {
                if (defaultCanvas != null)
                {
                    defaultCanvas.Children.Clear();
                    defaultCanvas = null;
                }
            };
        }

        /// <summary>
        /// Only performs a check. It throws when no main window is recorded, the default canvas has
        /// children, and that canvas is not in any visual tree. This happens, for example, when
        /// Show runs without a main window and without AddDefaultPopupToVisualTree having been
        /// called.
        /// </summary>
        private static void InsertDefaultCanvasToTree()
        {
            if (_mainWindow == null &&
                defaultCanvas.Children.Count > 0 &&
                VisualTreeHelper.GetParent(defaultCanvas) == null)
            {
                throw new InvalidOperationException("Couldn't insert default C1Window canvas into the visual tree. Try setting the canvas manually.");
            }
        }

        /// <summary>
        /// Does nothing while a default canvas exists. Otherwise it creates the canvas, registers
        /// an empty group for it, and lowers its z-index. The early returns leave that canvas
        /// unattached when there is no application or no main window.
        /// </summary>
        private static void InitializeWindowLayer()
        {
            if (defaultCanvas == null)
            {
                defaultCanvas = new Canvas();
                var layer = new WindowGroup();
                canvasGroups[defaultCanvas] = layer;
                defaultCanvas.SetValue(Panel.ZIndexProperty, _paddingZIndex);

                var app = Application.Current;
                if (app == null) return;

                _mainWindow = app.MainWindow;
                if (_mainWindow == null) return;

                // After the main window closes, or renders while no window uses the default
                // canvas, the default canvas reference is dropped, so windows created later get a
                // fresh default canvas.
                _mainWindow.Closed += (sender, args) => { defaultCanvas = null; };
                _mainWindow.ContentRendered += (sender, args) =>
                {
                    WindowGroup defaultGroup;
                    if (defaultCanvas != null && (!canvasGroups.TryGetValue(defaultCanvas, out defaultGroup) || defaultGroup.stackOrder.Count == 0))
                        defaultCanvas = null;
                };
                // Attaches at once if the main window is already loaded; otherwise attaching waits
                // for its Loaded event.
                if (_mainWindow.IsLoaded)
                {
                    CleanUpDefaultCanvas();
                } 
                else
                {
                    _mainWindow.Loaded += (sender, args) => { CleanUpDefaultCanvas(); };
                }
            }
        }

        /// <summary>
        /// Keeps the content clipped to the presenter's own bounds after each size change, so
        /// oversized content does not draw outside the window. Nothing happens when the sender is
        /// not a ContentPresenter.
        /// </summary>
        private void OnElementContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var contentPresenter = sender as ContentPresenter;
            if (contentPresenter != null)
            {
                var rect = new RectangleGeometry()
                {
                    Rect = new Rect(0d, 0d, contentPresenter.ActualWidth, contentPresenter.ActualHeight)
                };
                _elementContent.Clip = rect;
            }
        }

        private void ApplyTemplateImpl()
        {
            if (_elementContent != null)
            {
                _elementContent.SizeChanged += OnElementContentSizeChanged;
            }
            {
                // Finds the OpenStates group on Root and takes the storyboard of its Closed state.
                // When such a storyboard exists, its completion, rather than Close itself, removes
                // the window from the canvas.
                IEnumerable<VisualStateGroup> visualStateGroup = VisualStateManager.GetVisualStateGroups(_elementRoot).Cast<VisualStateGroup>();
                if (visualStateGroup != null)
                {
                    var group = visualStateGroup.FirstOrDefault(g => g.Name == "OpenStates");
                    if (group != null)
                    {
                        VisualState state = group.States.Cast<VisualState>().FirstOrDefault(s => s.Name == "Closed");
                        if (state != null && state.Storyboard != null)
                        {
                            _closingStoryboard = state.Storyboard;
                            _closingStoryboard.Completed += (sender, args) =>
                            {
                                RemoveWindowImpl();
                            };
                        }
                    }
                }
            }
            // Width and Height can be NaN here when the window has no explicit size.
            _restoreBounds = new Rect(Left, Top, this.Width, this.Height);
            // Replays the change handlers with placeholder old values, so the template parts match
            // the current property values. The WindowState call also sets _oldWindowState to
            // Floating and ends the initial-state phase.
            OnWindowStateChanged(C1WindowState.Floating);
            OnIsResizableChanged(false);
            OnShowMaximizeButtonChanged(false);
            OnShowMinimizeButtonChanged(false);
            OnShowCloseButtonChanged(false);
            // When Content sits directly in a Border, an AdornerDecorator is put between them so
            // adorners inside the content get a layer below the window. The Border's child is
            // replaced first, which detaches Content. Content can only then become the decorator's
            // child, because an element can have a single parent.
            var elem = _elementContent.Parent as Border;
            if (elem != null)
            {
                var adorner = new AdornerDecorator();
                elem.Child = adorner;
                adorner.Child = _elementContent;
            }
        }

        private void ApplyTemplateDrag()
        {
            _tapHelper = new C1TapHelper(_elementDrag, false);
            _dragHelper = new C1DragHelper(_elementDrag, C1DragHelperMode.TranslateXY, 1d, true);
            // Double-clicking the header toggles maximize, but only for resizable windows.
            _tapHelper.DoubleTapped += (sender, args) =>
            {
                if (IsResizable)
                {
                    ToggleMaximized();
                }
            };
            // Pointer position in canvas coordinates at the previous drag step, shared by the
            // three drag handlers.
            Point movingStartOffset = new Point();
            _dragHelper.DragStarted += (sender, args) =>
            {
                IsDragging = true;
                movingStartOffset = args.GetPosition(canvas);
            };
            _dragHelper.DragCompleted += (sender, args) =>
            {
                IsDragging = false;
            };
            _dragHelper.DragDelta += (sender, args) =>
            {
                if (WindowState != C1WindowState.Maximized)
                {
                    if (IsDraggable && !_isClosed)
                    {
                        Size bounds = new Size(_getCanvasWidth, _getCanvasHeight);
                        Point currentMovingOffset = args.GetPosition(canvas);
                        // Both the previous and the current pointer positions are clamped to the
                        // canvas bounds before subtracting, so the window moves only while the
                        // pointer is over the canvas. With a canvas width of 800, a move from X
                        // 790 to 850 moves Left by 800 - 790 = 10. A further move to 900 gives 800
                        // - 800 = 0.
                        Left = Left + (Math.Min(bounds.Width, Math.Max(currentMovingOffset.X, 0)) - Math.Min(bounds.Width, Math.Max(movingStartOffset.X, 0)));
                        Top = Top + (Math.Min(bounds.Height, Math.Max(currentMovingOffset.Y, 0)) - Math.Min(bounds.Height, Math.Max(movingStartOffset.Y, 0)));
                        // The unclamped pointer position is stored for the next step.
                        movingStartOffset = currentMovingOffset;
                        InvalidateMeasure();
                    }
                }
            };
        }

        /// <summary>
        /// Selecting Close sets DialogResult to Cancel, and that change closes the window through
        /// OnDialogResultChanged.
        /// </summary>
        private void ApplyTemplateClose()
        {
            _elementClose.Click += (sender, args) =>
            {
                DialogResult = MessageBoxResult.Cancel;
            };
        }

        private void ApplyTemplateResize()
        {
            var resizeHelper = new C1DragHelper(_elementResize, C1DragHelperMode.TranslateXY, 1, true);
            resizeHelper.DragStarted += (sender, args) =>
            {
                _isResizing = true;
                // Pins Width and Height to the rendered size, so an auto size (NaN) becomes
                // explicit before Resize adds deltas to it. It also seeds the running totals.
                _startWidth = Width = ActualWidth;
                _startHeight = Height = ActualHeight;
            };
            resizeHelper.DragDelta += (sender, args) =>
            {
                Resize(args.DeltaTranslation);
            };
            resizeHelper.DragCompleted += (sender, args) =>
            {
                // Clears the direction mask and the resize flag, so the next mouse move over the
                // border can pick a new edge.
                _resizeSnapDirectionMask = new Point();
                _isResizing = false;
            };
            _elementResize.MouseMove += (sender, args) =>
            {
                if (!_isClosed)
                {
                    HandleResizeMouseMove(args);
                }
            };
        }

        private void ApplyTemplateMaximize()
        {
            _elementMaximize.Click += (sender, args) =>
            {
                ToggleMaximized();
            };
        }

        private void ApplyTemplateMinimize()
        {
            _elementMinimize.Click += (sender, args) =>
            {
                ToggleMinimized();
            };
        }
        #endregion Private functions

        #region Public member

        /// <summary>
        /// Brings window to front and activates it.
        /// </summary>
        public void BringToFront()
        {
            // Moving the window to the end of stackOrder puts it on top once RepositionWindows
            // runs. Nothing happens after close, or within 100 ms of an unload while the window
            // has been reloaded.
            if (!_isClosed && !_isAnimating)
            {
                group.stackOrder.Remove(this);
                group.stackOrder.Add(this);
                RepositionWindows();
                IsActive = true;
            }
        }

        /// <summary>
        /// Centers window on screen.
        /// </summary>
        public void CenterOnScreen()
        {
            // Defers centering until the next layout pass, so ActualWidth and ActualHeight reflect
            // the measured size.
            PerformActionAfterUpdateLayoutIfNeeded(CenterOnScreenImpl);
        }

        /// <summary>
        /// Shows window as non-modal.
        /// </summary>
        public void Show()
        {
            // Show can be called again on an open window: it is added to the canvas only once, and
            // each call shows it, enables it and brings it to front.
            CheckClosed();
            if (!canvas.Children.Contains(this))
            {
                canvas.Children.Add(this);
            }
            // Runs the default-canvas check, which can throw when that canvas has windows but is
            // not in a visual tree.
            InsertDefaultCanvasToTree();
            Visibility = Visibility.Visible;
            IsEnabled = true;
            BringToFront();
        }

        /// <summary>
        /// Shows window as modal.
        /// </summary>
        public void ShowModal()
        {
            // Throws for a window that is already on its canvas and visible. A window hidden with
            // Hide is still on the canvas but collapsed, so it can be shown modally again.
            CheckClosed();
            if (IsModalShown())
            {
                throw new InvalidOperationException("ShowModal can be called only on hidden windows.");
            }
            if (!canvas.Children.Contains(this))
            {
                canvas.Children.Add(this);
            }
            InsertDefaultCanvasToTree();
            // Moving the window to the end of modalWindows makes it the topmost modal window,
            // which the overlay is placed under on the next RepositionWindows.
            group.modalWindows.Remove(this);
            group.modalWindows.Add(this);
            // Cycle navigation keeps Tab inside the modal window.
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
            // A high z-index puts the window above the others at once, until RepositionWindows
            // assigns the stacked order.
            this.SetValue(Panel.ZIndexProperty, 100000);
            IsActive = true;
            Visibility = Visibility.Visible;
            IsEnabled = true;
            // If the window cannot take focus yet, for example before it is loaded, focus is tried
            // again on Loaded.
            if (!Focus())
            {
                IsTabStop = true;
                IsTabStop = false;
                Loaded += (sender, args) =>
                {
                    Focus();
                };
            }
        }

        /// <summary>
        /// True while the window is a child of its canvas and visible. Closed windows are no longer
        /// on the canvas, and hidden ones are collapsed.
        /// </summary>
        internal bool IsModalShown()
        {
            return canvas.Children.Contains(this) && Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Hides window.
        /// </summary>
        public void Hide()
        {
            // The window stays on the canvas and in the group lists. Because RepositionWindows
            // considers visible modal windows only, hiding the last visible modal window also
            // removes the overlay.
            Visibility = Visibility.Collapsed;
            IsEnabled = false;
            RepositionWindows();
        }

        /// <summary>
        /// Closes window.
        /// </summary>
        public void Close()
        {
            // Repeated calls after removal do nothing.
            if (_isClosed)
            {
                return;
            }
            if (Closing != null)
            {
                var args = new CancelEventArgs();
                Closing(this, args);
                if (args.Cancel)
                {
                    // When a handler cancels, DialogResult is reset to None, so setting the same
                    // result again later changes the property and tries to close once more.
                    DialogResult = MessageBoxResult.None;
                    return;
                }
            }
            // With a Closed storyboard, removal waits for its Completed handler. Without one, the
            // window is removed at once.
            VisualStateManager.GoToState(this, "Closed", true);
            if (_closingStoryboard == null)
            {
                RemoveWindowImpl();
            }
            // The adorner that hosts this window's own canvas is removed at once, even while a
            // closing animation is still running.
            if (_adornment != null && _adornment.Item1 != null)
            {
                _adornment.Item1.Remove(_adornment.Item2);
                _adornment = null;
            }
        }

        #endregion Public member

        #region Private member

        /// <summary>
        /// Leaves the group in a fixed order. It first clears the window from the modal list and
        /// from the active slot, then removes every copy of it from the history, then reactivates
        /// the most recent remaining window. Only then does it leave the stacking order, leave the
        /// canvas, and mark the window closed.
        /// </summary>
        private void RemoveWindowImpl()
        {
            group.modalWindows.Remove(this);
            if (group.ActiveWindow == this)
            {
                group.ActiveWindow = null;
            }
            // Remove takes out one occurrence per call, and activation bookkeeping can store the
            // same window more than once, so the loop runs until none is left.
            while (group.recentWindows.Remove(this))
            {
            }
            // Setting IsActive on the last window in the history makes that window the group's
            // ActiveWindow through its own OnIsActiveChanged.
            if (group.recentWindows.Count > 0)
            {
                group.recentWindows.Last().IsActive = true;
            }
            group.stackOrder.Remove(this);
            RepositionWindows();
            Visibility = Visibility.Collapsed;
            canvas.SizeChanged -= OnCanvasSizeChanged;
            canvas.Children.Remove(this);
            _isClosed = true;
            // Focus moves to the newly active window before Closed is raised.
            if (group.ActiveWindow != null)
            {
                group.ActiveWindow.Focus();
            }
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
            // When nothing in the group remains stacked, open or active, the canvas entry is
            // dropped from the static map so a later window starts with a fresh group.
            if (group.modalWindows.Count == 0 && group.recentWindows.Count == 0 && group.ActiveWindow == null && group.stackOrder.Count == 0)
            {
                canvasGroups.Remove(canvas);
            }
        }

        /// <summary>
        /// Gets or sets the <seealso cref="Canvas"/> where all windows are presented.
        /// </summary>
        /// <value>A <seealso cref="Canvas"/> where all windows are presented.</value>
        public Canvas Canvas
        {
            get
            {
                return canvas;
            }
            set
            {
                // Null is rejected. The canvas cannot change after the window closed, or while the
                // window is a child of its current canvas.
                if (value == null) throw new ArgumentNullException("value");
                if (_isClosed || (canvas != null && canvas.Children.Contains(this)))
                {
                    throw new InvalidOperationException("Cannot change Canvas when window has opened");
                }
                // Leaving the old canvas removes the window from the old group's stacking order
                // and restacks the windows left there.
                if (canvas != null)
                {
                    canvas.SizeChanged -= OnCanvasSizeChanged;
                    group.stackOrder.Remove(this);
                    RepositionWindows();
                }
                // Holds the outgoing group. If the new canvas has no group yet, a new group is
                // created. The old group's canvas entry is removed from the static map and its
                // lists are emptied only when no other window is still stacked in it.
                var areaBounds = group;
                canvas = value;
                canvas.SizeChanged += OnCanvasSizeChanged;
                if (!canvasGroups.TryGetValue(canvas, out group))
                {
                    Canvas oldCanvas = null;
                    // Finds the old group's key by reference, because WindowGroup does not
                    // override Equals. The old group is null on the first assignment, and no key
                    // then matches.
                    foreach (var kvp in canvasGroups)
                    {
                        if (kvp.Value.Equals(areaBounds))
                        {
                            oldCanvas = kvp.Key;
                            break;
                        }
                    }
                    if (oldCanvas != null && areaBounds.stackOrder.Count == 0)
                    {
                        canvasGroups.Remove(oldCanvas);
                        areaBounds.stackOrder.Clear();
                        areaBounds.modalWindows.Clear();
                        areaBounds.recentWindows.Clear();
                        areaBounds.ActiveWindow = null;
                    }
                    canvasGroups[canvas] = group = new WindowGroup();
                }
                // The window joins the new group's stacking order as soon as the canvas is set,
                // not only when it is shown.
                group.stackOrder.Add(this);
                // Called with null event arguments to clamp the window's position, size the
                // overlay and clip the canvas right away.
                OnCanvasSizeChanged(canvas, null);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the default theme resources of the <see cref="C1Window"/>.
        /// </summary>
        /// <remarks>
        /// The theme resources should be set before any <see cref="C1Window"/>
        /// is initialized, otherwise an exception is thrown.
        /// </remarks>
        public static ResourceDictionary ThemeResources
        {
            // Makes sure the default canvas exists, then reads or replaces its resources. Windows
            // that are children of that canvas find them through normal resource lookup. A default
            // canvas created later, after the current one is dropped, starts with its own
            // resources.
            get
            {
                InitializeWindowLayer();
                return defaultCanvas.Resources;
            }
            set
            {
                InitializeWindowLayer();
                defaultCanvas.Resources = value;
            }
        }

        /// <summary>
        /// Adds the default <see cref="C1Window"/> canvas to the visual tree 
        /// by appending it to the specified <see cref="Panel"/>.
        /// </summary>
        /// <param name="panel">The panel to which the default <see cref="C1Window"/> canvas is added.</param>
        public static void AddDefaultPopupToVisualTree(Panel panel)
        {
            // Attaches the default canvas as an adorner over the given panel, for hosts where no
            // main window is available. Nothing happens when the panel is null or has no adorner
            // layer.
            InitializeWindowLayer();
            UIElement adornedElem = panel;
            if (adornedElem == null) return;

            var adornedLayer = AdornerLayer.GetAdornerLayer(adornedElem);
            if (adornedLayer == null) return;
            adornedLayer.Add(new ContentAdorner(adornedElem, defaultCanvas));
        }
        #endregion Private member

        #region Dependency property handling

        /// <summary>
        /// Toggles between Maximized and Floating window state.
        /// </summary>
        private void ToggleMaximized()
        {
            // Any state other than Maximized, including Minimized, switches to Maximized.
            WindowState = WindowState == C1WindowState.Maximized ? C1WindowState.Floating : C1WindowState.Maximized;
        }

        /// <summary>
        /// Toggles between Minimized and the previous window state.
        /// </summary>
        private void ToggleMinimized()
        {
            // Leaving Minimized returns to _oldWindowState. Since that is the state before
            // Minimized, the window returns to where it was minimized from.
            WindowState = WindowState == C1WindowState.Minimized ? _oldWindowState : C1WindowState.Minimized;
        }

        /// <summary>
        /// Gets or sets the value describes the distance between the left edge of visual parent (<see cref="Canvas"/>) and the left edge of C1Window.
        /// </summary>
        public double Left
        {
            get { return (double)this.GetValue(LeftProperty); }
            set { this.SetValue(LeftProperty, value); }
        }

        private void OnLeftChanged(double oldValue)
        {
            // Left keeps its fractional value, so drag deltas add up exactly, while the canvas
            // position is rounded to whole units. OnTopChanged does the same for Top.
            SetValue(Canvas.LeftProperty, Math.Round(Left));
        }

        /// <summary>
        /// Gets or sets the value describes the distance between the top edge of visual parent (<see cref="Canvas"/>) and the top edge of C1Window.
        /// </summary>
        public double Top
        {
            get { return (double)this.GetValue(TopProperty); }
            set { this.SetValue(TopProperty, value); }
        }

        private void OnTopChanged(double oldValue)
        {
            SetValue(Canvas.TopProperty, Math.Round(Top));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1Window"/> is in active state
        /// </summary>
        public bool IsActive
        {
            get { return (bool)this.GetValue(IsActiveProperty); }
            set { this.SetValue(IsActiveProperty, value); }
        }

        private bool _firingEvents = true;

        /// <summary>
        /// A closed window takes no part in activation bookkeeping.
        /// </summary>
        private void OnIsActiveChanged(bool oldValue)
        {
            if (_isClosed) return;

            var oldActiveWindow = group.ActiveWindow;
            // The current active window goes into the history when this window deactivates itself,
            // or when another window is active and is not already last in the history. Example: A
            // is active and B is activated. B's handler adds A, then sets A inactive. A's handler
            // still sees A as ActiveWindow and adds A again, then clears the slot. B then becomes
            // ActiveWindow, and A is in the history twice.
            if (!IsActive && oldActiveWindow == this ||
              oldActiveWindow != this && oldActiveWindow != null && group.recentWindows.LastOrDefault() != oldActiveWindow)
            {
                group.recentWindows.Add(oldActiveWindow);
                while (group.recentWindows.Count > _undoLimit)
                    group.recentWindows.RemoveAt(0);
            }
            // Activating this window deactivates the previous one before this window takes the
            // active slot, so at most one window per group has IsActive set through this path.
            if (IsActive)
            {
                if (oldActiveWindow != this && oldActiveWindow != null)
                {
                    oldActiveWindow.IsActive = false;
                }
                group.ActiveWindow = this;
            }
            else if (oldActiveWindow == this)
            {
                group.ActiveWindow = null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1Window"/> is resizable.
        /// </summary>
        public bool IsResizable
        {
            get { return (bool)this.GetValue(IsResizableProperty); }
            set { this.SetValue(IsResizableProperty, value); }
        }

        private void OnIsResizableChanged(bool oldValue)
        {
            if (_elementResize != null)
            {
                UpdateResizeElement();
            }
            // Maximize button visibility depends on IsResizable too, so it is refreshed here. The
            // argument value is not used.
            OnShowMaximizeButtonChanged(ShowMaximizeButton);
        }

        /// <summary>
        /// The resize border accepts the pointer only when the window is resizable and floating, so
        /// maximized and minimized windows cannot be resized.
        /// </summary>
        private void UpdateResizeElement()
        {
            if (_elementResize != null)
            {
                _elementResize.IsHitTestVisible = IsResizable && WindowState == C1WindowState.Floating;
            }
        }

        /// <summary>
        /// Gets or sets the brush to paint the background of the windows when they are modal.
        /// </summary>
        public Brush ModalBackground
        {
            get { return (Brush)this.GetValue(ModalBackgroundProperty); }
            set { this.SetValue(ModalBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the maximize button is to be shown at top-right of the <see cref="C1Window"/>.
        /// </summary>
        public bool ShowMaximizeButton
        {
            get { return (bool)this.GetValue(ShowMaximizeButtonProperty); }
            set { this.SetValue(ShowMaximizeButtonProperty, value); }
        }

        private void OnShowMaximizeButtonChanged(bool oldValue)
        {
            if (_elementMaximize != null)
            {
                // Maximize is shown only when the window is resizable and ShowMaximizeButton is
                // set.
                _elementMaximize.Visibility = IsResizable && ShowMaximizeButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the close button is to be shown at top-right of the <see cref="C1Window"/>.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return (bool)this.GetValue(ShowCloseButtonProperty); }
            set { this.SetValue(ShowCloseButtonProperty, value); }
        }

        private void OnShowCloseButtonChanged(bool oldValue)
        {
            if (_elementClose != null)
            {
                _elementClose.Visibility = ShowCloseButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the result indicating which close button is used to close this window.
        /// </summary>
        public MessageBoxResult DialogResult
        {
            get { return (MessageBoxResult)this.GetValue(DialogResultProperty); }
            set { this.SetValue(DialogResultProperty, value); }
        }

        private void OnDialogResultChanged(MessageBoxResult oldValue)
        {
            // In design mode no value closes the window. Setting None only resets the property.
            if (!DesignerProperties.GetIsInDesignMode(this) && DialogResult != MessageBoxResult.None)
            {
                Close();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the minimize button is to be shown at top-right of the <see cref="C1Window"/>.
        /// </summary>
        public bool ShowMinimizeButton
        {
            get { return (bool)this.GetValue(ShowMinimizeButtonProperty); }
            set { this.SetValue(ShowMinimizeButtonProperty, value); }
        }
        private void OnShowMinimizeButtonChanged(bool oldValue)
        {
            if (_elementMinimize != null)
            {
                _elementMinimize.Visibility = ShowMinimizeButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating <see cref="C1Window"/> screen state.
        /// </summary>
        public C1WindowState WindowState
        {
            get { return (C1WindowState)this.GetValue(WindowStateProperty); }
            set { this.SetValue(WindowStateProperty, value); }
        }

        /// <summary>
        /// Entering Maximized saves the current bounds and moves the window to (0, 0). Leaving
        /// Maximized for any state, Minimized included, restores the saved bounds. Floating to
        /// Minimized changes no geometry here; the visual state handles the look.
        /// </summary>
        private void OnWindowStateChanged(C1WindowState oldValue)
        {
            _oldWindowState = oldValue;
            if (WindowState == C1WindowState.Maximized)
            {
                _restoreBounds = new Rect(Left, Top, Width, Height);
                Left = 0;
                Top = 0;
                // Skipped on the first call from ApplyTemplateImpl, where OnCanvasSizeChanged is
                // left to size a window that starts maximized.
                if (_isInitialWindowState)
                {
                    Width = _getCanvasWidth;
                    Height = _getCanvasHeight;
                }
            }
            else if (oldValue == C1WindowState.Maximized)
            {
                Left = _restoreBounds.Left;
                Top = _restoreBounds.Top;
                Width = _restoreBounds.Width;
                Height = _restoreBounds.Height;
            }
            // Resize hit-testing depends on the state, so it is refreshed after every change.
            UpdateResizeElement();
            _isInitialWindowState = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1Window"/> is draggable.
        /// </summary>
        public bool IsDraggable
        {
            get { return (bool)this.GetValue(IsDraggableProperty); }
            set { this.SetValue(IsDraggableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1Window"/> is being dragging.
        /// </summary>
        internal bool IsDragging
        {
            get { return (bool)this.GetValue(IsDraggingProperty); }
            set { this.SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Gets or set the background brush for header when the mouse is over.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)this.GetValue(MouseOverBrushProperty); }
            set { this.SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or set the background brush for header when the mouse is being pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)this.GetValue(PressedBrushProperty); }
            set { this.SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or set the background brush for buttons of header.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return (Brush)this.GetValue(ButtonBackgroundProperty); }
            set { this.SetValue(ButtonBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or set the foreground brush for buttons of header.
        /// </summary>
        public Brush ButtonForeground
        {
            get { return (Brush)this.GetValue(ButtonForegroundProperty); }
            set { this.SetValue(ButtonForegroundProperty, value); }
        }

        #endregion Dependency property handling

        #region Actual logic handling

        #region Window state logic handling

        /// <summary>
        /// Adds a one-shot LayoutUpdated handler that removes itself after running the action.
        /// InvalidateMeasure makes sure a layout pass happens, so the action runs even when nothing
        /// else changes.
        /// </summary>
        private void PerformActionAfterUpdateLayoutIfNeeded(Action action)
        {
            EventHandler handler = null;
            handler = (sender, args) =>
            {
                action();
                LayoutUpdated -= handler;
            };
            LayoutUpdated += handler;
            InvalidateMeasure();
        }

        /// <summary>
        /// Centers within the canvas, or pins to 0 on an axis where the window is larger than the
        /// canvas. Example: a canvas 800 wide and a window 300 wide give Left = 250.
        /// </summary>
        private void CenterOnScreenImpl()
        {
            if (_getCanvasWidth < ActualWidth)
            {
                Left = 0;
            }
            else
            {
                Left = (_getCanvasWidth - ActualWidth) / 2;
            }
            if (_getCanvasHeight < ActualHeight)
            {
                Top = 0;
            }
            else
            {
                Top = (_getCanvasHeight - ActualHeight) / 2;
            }
        }

        private void RepositionWindows()
        {
            // Deferred through the dispatcher, so it runs after the current handler has finished
            // changing group lists and visibility, for example after a window has been removed or
            // collapsed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                int i = 0;
                List<C1Window> modalWindows;
                // order windows like order in active stack
                foreach (var window in group.stackOrder)
                {
                    // set ZIndex of all windows
                    window.SetValue(Panel.ZIndexProperty, i++);
                }
                // The overlay is taken off the canvas first, so it is never added twice and
                // disappears when no modal window is visible.
                canvas.Children.Remove(group.modalOverlay);
                // Modal windows are also in stackOrder. The loop below renumbers the visible ones
                // above every stacked window.
                modalWindows = group.modalWindows.Where(w => w.Visibility == Visibility.Visible).ToList();
                if (modalWindows.Count > 0)
                {
                    foreach (var window in modalWindows)
                    {
                        window.SetValue(Panel.ZIndexProperty, i++);
                    }
                    {
                        // Example: three stacked windows get 0, 1 and 2, and two visible modal
                        // windows get 3 and 4, leaving i at 5. The overlay gets 5 and the topmost
                        // modal window is raised to 6. The overlay therefore covers all the other
                        // windows but not the topmost modal one, and it takes that window's
                        // ModalBackground.
                        var lastVisibleModalWindow = modalWindows[modalWindows.Count - 1];
                        lastVisibleModalWindow.SetValue(Panel.ZIndexProperty, i + 1);
                        group.modalOverlay.Fill = lastVisibleModalWindow.ModalBackground;
                        group.modalOverlay.SetValue(Panel.ZIndexProperty, i);
                        canvas.Children.Add(group.modalOverlay);
                    }
                }
            }));
        }

        internal void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A maximized window follows the canvas size.
            if (WindowState == C1WindowState.Maximized)
            {
                Width = canvas.ActualWidth;
                Height = canvas.ActualHeight;
            }
            else
            {
                // Pushes the window back inside the canvas. Example: with a canvas 500 wide, Left
                // 400 and width 200, Left becomes 300.
                if (Left + ActualWidth > canvas.ActualWidth)
                {
                    Left = canvas.ActualWidth - ActualWidth;
                }
                if (Top + ActualHeight > canvas.ActualHeight)
                {
                    Top = canvas.ActualHeight - ActualHeight;
                }
                // Applied after the right and bottom checks, so a window larger than the canvas
                // keeps its top-left corner at 0 instead of going negative.
                if (Left < 0) Left = 0;
                if (Top < 0) Top = 0;
            }
            // The shared overlay and the canvas clip follow the canvas size, so the overlay covers
            // the canvas and nothing draws outside it.
            group.modalOverlay.Width = canvas.ActualWidth;
            group.modalOverlay.Height = canvas.ActualHeight;
            canvas.Clip = new RectangleGeometry()
            {
                Rect = new Rect(0d, 0d, canvas.ActualWidth, canvas.ActualHeight)
            };
            RepositionWindows();
        }

        /// <summary>
        /// Before the canvas has been laid out, ActualWidth is 0, so an explicit Width is used when
        /// one is set. _getCanvasHeight works the same way for height.
        /// </summary>
        private double _getCanvasWidth
        {
            get
            {
                if (Canvas.ActualWidth == 0 && !double.IsNaN(Canvas.Width))
                {
                    return Canvas.Width;
                }
                else
                {
                    return Canvas.ActualWidth;
                }
            }
        }

        private double _getCanvasHeight
        {
            get
            {
                if (Canvas.ActualHeight == 0 && !double.IsNaN(Canvas.Height))
                {
                    return Canvas.Height;
                }
                else
                {
                    return Canvas.ActualHeight;
                }
            }
        }

        #endregion Window state logic handling

        /// <summary>
        /// Guards Show and ShowModal once RemoveWindowImpl has marked the window closed.
        /// </summary>
        private void CheckClosed()
        {
            if (_isClosed)
            {
                throw new InvalidOperationException("Cannot call Show or ShowModal after window has closed.");
            }
        }

        /// <summary>
        /// Adorner that hosts one element as its only visual child and arranges it over the whole
        /// adorned element. It is used to lay the window canvases over the application's content.
        /// </summary>
        internal class ContentAdorner : Adorner
        {
            private UIElement Adorning;
            public ContentAdorner(UIElement adorned, UIElement adorning)
                : base(adorned)
            {
                Adorning = adorning;
                AddVisualChild(adorning);
            }
            protected override int VisualChildrenCount
            {
                get { return 1; }
            }
            protected override Visual GetVisualChild(int index)
            {
                if (index == 0 && Adorning != null)
                {
                    return Adorning;
                }
                return base.GetVisualChild(index);
            }
            /// <summary>
            /// The hosted element is placed at (0, 0) with the adorner's final size, so a hosted
            /// canvas covers the adorned element exactly.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                Adorning.Arrange(new Rect(new Point(), finalSize));
                return finalSize;
            }
        }

        #region Resize logic handling

        /// <summary>
        /// Sets the resize direction and cursor from the pointer position over the resize border.
        /// It does nothing during a drag, so the edge chosen at drag start is kept.
        /// </summary>
        private void HandleResizeMouseMove(MouseEventArgs e)
        {
            if (_isResizing)
            {
                return;
            }
            _resizeSnapDirectionMask = CalculateResizeSnapDirection(e.GetPosition(_elementResize));
            // In right-to-left layout, the horizontal direction is negated before it picks the
            // cursor and before Resize uses it.
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                _resizeSnapDirectionMask.X = -_resizeSnapDirectionMask.X;
            }
            // Corners give diagonal cursors: top-left and bottom-right use the NW-SE cursor, the
            // other two corners use NE-SW. A single edge uses a horizontal or vertical cursor, and
            // the interior uses the arrow.
            if (_resizeSnapDirectionMask.X == -1 && _resizeSnapDirectionMask.Y == -1 ||
                _resizeSnapDirectionMask.X == 1 && _resizeSnapDirectionMask.Y == 1)
            {
                _elementResize.Cursor = Cursors.SizeNWSE;
            }
            else if (_resizeSnapDirectionMask.X == -1 && _resizeSnapDirectionMask.Y == 1 ||
                _resizeSnapDirectionMask.X == 1 && _resizeSnapDirectionMask.Y == -1)
            {
                _elementResize.Cursor = Cursors.SizeNESW;
            }
            else if (_resizeSnapDirectionMask.X != 0)
            {
                _elementResize.Cursor = Cursors.SizeWE;
            }
            else if (_resizeSnapDirectionMask.Y != 0)
            {
                _elementResize.Cursor = Cursors.SizeNS;
            }
            else
            {
                _elementResize.Cursor = Cursors.Arrow;
            }
        }

        internal void Resize(Point delta)
        {
            // The drag delta is scaled by the direction mask, so moving the pointer left on the
            // left edge (mask X = -1) grows the width.
            double dx = _resizeSnapDirectionMask.X * delta.X;
            double dy = _resizeSnapDirectionMask.Y * delta.Y;
            _startWidth += dx;
            _startHeight += dy;
            double newWidth = BoundWidth(_startWidth);
            double newHeight = BoundHeight(_startHeight);
            double adjustedByWidthDelta = newWidth - Width;
            double adjustedByHeightDelta = newHeight - Height;
            // When the left or top edge moves, the window also shifts by the change actually
            // applied, so the opposite edge stays put. Example: with width 300 and a left-edge
            // drag of -30, the width becomes 330 and Left decreases by 30.
            if (_resizeSnapDirectionMask.X < 0)
            {
                Left -= adjustedByWidthDelta;
            }
            if (_resizeSnapDirectionMask.Y < 0)
            {
                Top -= adjustedByHeightDelta;
            }
            Width = newWidth;
            Height = newHeight;
        }

        /// <summary>
        /// The border's thickness on each side is the grab zone. With a left thickness of 5 and a
        /// width of 300 (right thickness 5), X = 2 gives -1, X = 296 gives 1 (because 296 &gt;=
        /// 295), and X = 100 gives 0.
        /// </summary>
        private Point CalculateResizeSnapDirection(Point mousePosition)
        {
            var result = new Point();
            if (mousePosition.X < _elementResize.BorderThickness.Left)
            {
                result.X = -1;
            }
            else if (mousePosition.X >= _elementResize.ActualWidth - _elementResize.BorderThickness.Right)
            {
                result.X = 1;
            }
            if (mousePosition.Y < _elementResize.BorderThickness.Top)
            {
                result.Y = -1;
            }
            else if (mousePosition.Y >= _elementResize.ActualHeight - _elementResize.BorderThickness.Bottom)
            {
                result.Y = 1;
            }
            return result;
        }

        private double BoundWidth(double requestedWidth)
        {
            // The non-content width is the window width minus the content width, and it only
            // grows. Together with MinWidth and Root's MinWidth it forms the lower bound.
            _clientAreaBounds.Width = Math.Max(_clientAreaBounds.Width, ActualWidth - _elementContent.ActualWidth);
            double min = Math.Max(MinWidth, Math.Max(_elementRoot.MinWidth, _clientAreaBounds.Width));
            double max = Math.Min(MaxWidth, _elementRoot.MaxWidth);
            // Clamped first to the minimum and then to the maximum, so the maximum wins when the
            // two conflict. Example: with a non-content width of 20 and no other limits, a request
            // of 10 becomes 20. BoundHeight does the same for height.
            return Math.Min(Math.Max(requestedWidth, min), max);
        }

        private double BoundHeight(double requestedHeight)
        {
            _clientAreaBounds.Height = Math.Max(_clientAreaBounds.Height, ActualHeight - _elementContent.ActualHeight);
            double min = Math.Max(MinHeight, Math.Max(_elementRoot.MinHeight, _clientAreaBounds.Height));
            double max = Math.Min(MaxHeight, _elementRoot.MaxHeight);
            return Math.Min(Math.Max(requestedHeight, min), max);
        }

        #endregion Resize logic handling
#endregion Actual logic handling
    }
#endregion C1Window
}
