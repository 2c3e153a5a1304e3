using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace C1.WPF
{
    /// <summary>
    /// Gestures helper for easier detection of tap and double tap like gestures for instances of type <see cref="UIElement"/>.
    /// It combines a set of events that happen in a certain manner and raises those only if patterns are found.
    /// It currently supports detection of the following gestures:
    /// <list type="bullet">
    ///     <item>
    ///         <description>Tapped - click for a mouse and tap for a touch.</description>
    ///     </item>
    ///     <item>
    ///         <description>DoubleTapped - two clicks in a row for a mouse
    /// or two <c>ManipulationStarted</c> events in a row at the same place.</description>
    ///     </item>
    ///     <item>
    ///         <description>RightTapped - right click for a mouse.</description>
    ///     </item>
    ///     <item>
    ///         <description>Holding - touch pressed and held for a second.</description>
    ///     </item>
    /// </list>
    /// </summary>
    public class C1TapHelper
    {
        /// <summary>
        /// Window in milliseconds between two ManipulationStarted events for a touch double tap.
        /// Mouse double clicks go by ClickCount instead and ignore it.
        /// </summary>
        private const int DOUBLETAPTIME = 400;
        /// <summary>
        /// Both limits are compared with the squared distance between press and release. So 4
        /// allows a move of 2 units and 10 about 3.16 units in the element's coordinates.
        /// </summary>
        private const double POINTERMOVE = 4;
        private const double POINTERMOVETOUCH = 10;

        private UIElement _element;
        private bool _handledEvents;

        private Point _posMouse;
        private Point _posDoubleTap;
        private Point _posRight;
        /// <summary>
        /// Starts at DateTime's default, so the first ManipulationStarted always falls far outside
        /// the window and never pairs with anything.
        /// </summary>
        private DateTime _lastTime;

        private EventHandler<C1TappedEventArgs> _tapped;
        private EventHandler<C1TappedEventArgs> _doubleTapped;
        private EventHandler<C1TappedEventArgs> _rightTapped;
        private EventHandler<C1TappedEventArgs> _holding;

        private DispatcherTimer _holdingTimer;
        private C1TappedEventArgs _holdingEventArgs;

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TapHelper"/> for any instance of type <see cref="UIElement"/>.
        /// Enables Tapped, DoubleTapped, RightTapped and Holding events for a specified element.
        /// </summary>
        /// <param name="element">UI element.</param>
        /// <param name="handledEventsToo">Some inner operations treat all events as handled =(.</param>
        public C1TapHelper(UIElement element, bool handledEventsToo = false)
        {
            _element = element;
            _handledEvents = handledEventsToo;

            InitializeDoubleTap();
            InitTap();
            InitRightTap();
            InitHolding();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TapHelper"/> for any instance of type <see cref="UIElement"/>.
        /// Enables the Tapped event and, optionally, the DoubleTapped event.
        /// </summary>
        /// <param name="element">UI element.</param>
        /// <param name="doubleTapped">Show if DoubleTapped event should be handled.</param>
        /// <param name="handledEventsToo">Some inner operations treat all events as handled =(.</param>
        public C1TapHelper(UIElement element, bool doubleTapped, bool handledEventsToo)
        {
            _element = element;
            _handledEvents = handledEventsToo;

            // This constructor never wires RightTapped or Holding. FinalizeHelper still works,
            // because removing absent handlers is a no-op and FinalizeHolding checks the timer for
            // null.
            if (doubleTapped)
                InitializeDoubleTap();

            InitTap();
        }

        #endregion

        #region Finalizers

        /// <summary>
        /// Removes all the event handlers from the UI element
        /// and saves the helper from further hassle until is GC'd =).
        /// </summary>
        public void FinalizeHelper()
        {
            FinalizeDoubleTap();
            FinalizeTap();
            FinalizeRightTap();
            FinalizeHolding();

            // With the element cleared, a second FinalizeHelper call would throw at the first
            // RemoveHandler, so call it only once.
            _element = null;
        }

        #endregion

        #region Public events.

        /// <summary>
        /// Raised when a click and release at the same pixel for mouse or a tap and untap at the same pixel for touch are detected.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> Tapped
        {
            add { _tapped += value; }
            remove { _tapped -= value; }
        }

        /// <summary>
        /// Raised when two consecutive clicks at the same pixel for mouse and two consecutive taps at the same pixel for touch are detected.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> DoubleTapped
        {
            add { _doubleTapped += value; }
            remove { _doubleTapped -= value; }
        }

        /// <summary>
        /// Raised when the right mouse button is pressed and released at the same pixel.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> RightTapped
        {
            add { _rightTapped += value; }
            remove { _rightTapped -= value; }
        }

        /// <summary>
        /// Raised when a touch is held down for a second.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> Holding
        {
            add { _holding += value; }
            remove { _holding -= value; }
        }

        #endregion

        #region Tapped / Handled Events

        #region Overview

        /// <summary>
        /// Tapped event.
        /// Fired when mouse left button is clicked or released at the same place or touch is tapped and untapped at the same place.
        /// </summary>

        private void InitTap()
        {
            _posMouse = new Point();

            // Registered for handled events too, whatever the flag says, so a press already
            // handled elsewhere still reaches this handler. The handler then clears the stored
            // position instead of leaving the previous one in place.
            _element.AddHandler(UIElement.MouseLeftButtonDownEvent,
                                new MouseButtonEventHandler(OnElementMouseLeftButtonDown), true);
            _element.AddHandler(UIElement.MouseLeftButtonUpEvent,
                                new MouseButtonEventHandler(OnElementMouseLeftButtonUp), _handledEvents);

            // Touch goes through the same handlers, which take plain RoutedEventArgs and read
            // position and pointer type through C1InputEventArgs.
            _element.AddHandler(UIElement.TouchDownEvent,
                                new RoutedEventHandler(OnElementMouseLeftButtonDown), _handledEvents);
            _element.AddHandler(UIElement.TouchUpEvent,
                                new RoutedEventHandler(OnElementMouseLeftButtonUp), _handledEvents);
        }

        private void FinalizeTap()
        {
            // RemoveHandler matches by target and method, so these new delegate instances remove
            // the ones added in InitTap.
            _element.RemoveHandler(UIElement.MouseLeftButtonDownEvent,
                                   new MouseButtonEventHandler(OnElementMouseLeftButtonDown));
            _element.RemoveHandler(UIElement.MouseLeftButtonUpEvent,
                                   new MouseButtonEventHandler(OnElementMouseLeftButtonUp));

            _element.RemoveHandler(UIElement.TouchDownEvent,
                                   new RoutedEventHandler(OnElementMouseLeftButtonDown));
            _element.RemoveHandler(UIElement.TouchUpEvent,
                                   new RoutedEventHandler(OnElementMouseLeftButtonUp));
        }

        #endregion

        #region Event Handlers

        private void OnElementMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Mouse events that report a touch pointer are skipped. The same touch is already
            // handled through TouchDown and TouchUp and would otherwise count twice.
            if (e is MouseButtonEventArgs)
                if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch)
                    return;

            // Another event could have handled it before position was updated
            if (C1InputEventArgs.GetIsHandled(e) && !_handledEvents)
            {
                _posMouse = new Point();
                return;
            }

            _posMouse = C1InputEventArgs.GetPosition(e, _element);
        }

        private void OnElementMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (e is MouseButtonEventArgs)
                if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch)
                    return;

            // Nothing is measured while no one listens to Tapped.
            if (_tapped != null)
            {
                var newPos = C1InputEventArgs.GetPosition(e, _element);
                var deltaY = _posMouse.Y - newPos.Y;
                var deltaX = _posMouse.X - newPos.X;
                var estimation = deltaX * deltaX + deltaY * deltaY;

                // Example: press at (10,10) and release at (12,11) give 4 + 1 = 5. That is too far
                // for a mouse tap but within the touch limit of 10.
                if (estimation <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? POINTERMOVETOUCH : POINTERMOVE))
                {
                    _tapped(_element, new C1TappedEventArgs(e, false));
                    return;
                }
            }
        }
        #endregion

        #endregion

        #region RightTapped events

        #region Overview

        /// <summary>
        /// RightTapped event.
        /// Fired when mouse right button is clicked or released at the same place.
        /// </summary>

        private void InitRightTap()
        {
            _posRight = new Point();

            _element.MouseRightButtonDown += OnElementMouseRightButtonDown;
            _element.MouseRightButtonUp += OnElementMouseRightButtonUp;
        }

        private void FinalizeRightTap()
        {
            _element.MouseRightButtonDown -= OnElementMouseRightButtonDown;
            _element.MouseRightButtonUp -= OnElementMouseRightButtonUp;
        }

        #endregion

        #region Event Handlers

        private void OnElementMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Another event could have handled it before position was updated

            if (C1InputEventArgs.GetIsHandled(e) && !_handledEvents)
            {
                _posRight = new Point();
                return;
            }

            _posRight = C1InputEventArgs.GetPosition(e, _element);
        }

        private void OnElementMouseRightButtonUp(object sender, RoutedEventArgs e)
        {
            if (_rightTapped != null)
            {
                var newPos = C1InputEventArgs.GetPosition(e, _element);
                var deltaY = _posRight.Y - newPos.Y;
                var deltaX = _posRight.X - newPos.X;
                var estimation = deltaX * deltaX + deltaY * deltaY;

                if (estimation <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? POINTERMOVETOUCH : POINTERMOVE))
                {
                    _rightTapped(_element, new C1TappedEventArgs(e, true));
                    return;
                }
            }
        }
        #endregion

        #endregion

        #region DoubleTapped events

        #region Overview

        /// <summary>
        /// DoubleTapped event.
        /// Fired when mouse left button is clicked twice
        /// or when two ManipulationStarted events are fired at the same place within a short time.
        /// </summary>

        private void InitializeDoubleTap()
        {
            _posDoubleTap = new Point();
            _lastTime = new DateTime();

            // WPF raises ManipulationStarted only while the element's IsManipulationEnabled is
            // true.
            _element.AddHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(OnElementManipulationStarted), _handledEvents);
            _element.AddHandler(UIElement.MouseLeftButtonDownEvent,
                                new MouseButtonEventHandler(OnElementMouseLeftButtonDoubleDown), _handledEvents);
        }

        private void FinalizeDoubleTap()
        {
            _element.RemoveHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(OnElementManipulationStarted));
            _element.RemoveHandler(UIElement.MouseLeftButtonDownEvent,
                                   new MouseButtonEventHandler(OnElementMouseLeftButtonDoubleDown));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// ClickCount comes from WPF's own double-click time and distance, not from the constants
        /// above. Only a count of exactly 2 raises the event, so a third quick click does not raise
        /// it again.
        /// </summary>
        private void OnElementMouseLeftButtonDoubleDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && _doubleTapped != null)
                _doubleTapped(_element, new C1TappedEventArgs(e, false));
        }

        private void OnElementManipulationStarted(object sender, RoutedEventArgs e)
        {
            if (_doubleTapped != null)
            {
                var newTime = DateTime.Now;
                var newPos = C1InputEventArgs.GetPosition(e, _element);

                // Both the time window and the distance limit must hold to pair with the stored
                // tap.
                if (newTime.Subtract(_lastTime).TotalMilliseconds <= DOUBLETAPTIME)
                {
                    var deltaY = _posDoubleTap.Y - newPos.Y;
                    var deltaX = _posDoubleTap.X - newPos.X;
                    var estimation = deltaX * deltaX + deltaY * deltaY;

                    if (estimation <= (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch ? POINTERMOVETOUCH : POINTERMOVE))
                    {
                        _doubleTapped(_element, new C1TappedEventArgs(e, false));

                        // Resetting after a match makes a third quick tap start a new pair instead
                        // of pairing with the second.
                        _posDoubleTap = new Point();
                        _lastTime = new DateTime();

                        return;
                    }
                }

                // A tap that is too late or too far becomes the first tap of a new pair.
                _lastTime = newTime;
                _posDoubleTap = newPos;
            }
        }

        #endregion

        #endregion

        #region Holding events

        #region Overview

        /// <summary>
        /// Holding event.
        /// Fired when a touch is held down for a second.
        /// </summary>

        private void InitHolding()
        {
            // A mouse press starts the timer too. Only the pointer check in the tick keeps Holding
            // to touch.
            _element.AddHandler(UIElement.MouseLeftButtonDownEvent,
                                   new MouseButtonEventHandler(OnElementMouseLeftButtonDownTouchTimer), _handledEvents);
            _element.AddHandler(UIElement.MouseLeftButtonUpEvent,
                                   new MouseButtonEventHandler(OnElementMouseLeftButtonUpTouchTimer), _handledEvents);

            _holdingTimer = new DispatcherTimer();
            // Holding needs the press to last one full second without a release.
            _holdingTimer.Interval = TimeSpan.FromSeconds(1);
            _holdingTimer.Tick += OnTouchTimerTick;
        }

        private void FinalizeHolding()
        {
            if (_holdingTimer != null)
            {
                _element.RemoveHandler(UIElement.MouseLeftButtonDownEvent,
                                       new MouseButtonEventHandler(OnElementMouseLeftButtonDownTouchTimer));
                _element.RemoveHandler(UIElement.MouseLeftButtonUpEvent,
                                       new MouseButtonEventHandler(OnElementMouseLeftButtonUpTouchTimer));

                _holdingTimer.Stop();
                _holdingTimer.Tick -= OnTouchTimerTick;
                _holdingTimer = null;
                _holdingEventArgs = null;
            }
        }

        #endregion

        #region Event handlers

        private void OnElementMouseLeftButtonDownTouchTimer(object sender, MouseButtonEventArgs e)
        {
            // The args are captured at press time, so Holding reports where the press began.
            _holdingEventArgs = new C1TappedEventArgs(e);
            _holdingTimer.Start();
        }

        private void OnTouchTimerTick(object sender, EventArgs e)
        {
            // Stopped at once so Holding fires at most once per press.
            _holdingTimer.Stop();

            if (_holding != null && _holdingEventArgs != null && _holdingEventArgs.PointerDeviceType == C1PointerDeviceType.Touch)
            {
                _holding(_element, _holdingEventArgs);
                // Cleared so the same args are not raised again.
                _holdingEventArgs = null;
            }
        }

        private void OnElementMouseLeftButtonUpTouchTimer(object sender, MouseButtonEventArgs e)
        {
            // A release before the tick cancels the pending Holding.
            _holdingEventArgs = null;
            _holdingTimer.Stop();
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Provides data for the <see cref="C1TapHelper"/> events.
    /// </summary>
    public class C1TappedEventArgs : C1InputEventArgs
    {
        #region Fields
        private bool _isRightTapped;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="C1TappedEventArgs"/>.
        /// </summary>
        /// <param name="originalArgs">Original event arguments.</param>
        /// <param name="isRightTapped"> Shows whether the event is an right tap-like raised event.</param>
        public C1TappedEventArgs(RoutedEventArgs originalArgs, bool isRightTapped = false)
            : base(originalArgs)
        {
           // Only the RightTapped path in C1TapHelper passes true.
           IsRightTapped = isRightTapped;
        }

        /// <summary>
        /// Shows whether the event is an right tap-like raised event.
        /// </summary>
        public bool IsRightTapped
        {
            get { return _isRightTapped; }
            private set { _isRightTapped = value; }
        }
    }
}
