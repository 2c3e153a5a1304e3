using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Turns mouse, touch or manipulation input on an element into drag gestures: DragStarting
    /// when the pointer is pressed, DragStarted once it has moved past the threshold, DragDelta
    /// for each move (and for the inertial glide after release when the mode has Inertia), and
    /// DragCompleted at the end. Translations are measured in the coordinates of the visual root,
    /// so they stay right when the dragged element itself moves.
    /// </summary>
    public class C1DragHelper
    {
        #region Fields
        // Below this speed (pixels per millisecond) a release ends the drag without inertia, and
        // the inertial glide stops.
        private const double MinInertiaSpeed = 0.05;
        // Fraction of the speed kept after each millisecond of glide.
        private const double InertiaFriction = 0.996;
        // A release this long after the last move counts as a release at rest.
        private const double VelocityTimeoutMs = 100;

        private UIElement _element;
        private C1DragHelperMode _mode;
        private double _initialThreshold;
        private bool _captureElementOnPointerPressed;
        private bool _handledEventsToo;
        private bool _useManipulationEvents;
        private bool _useRightButton;

        private bool _pressed, _dragging, _inertial, _captured;
        private C1DragHelperMode _currentMode;
        private double _currentThreshold;
        private C1PointerDeviceType _pointerType;
        private TouchDevice _touchDevice;
        private RoutedEventArgs _lastArgs;
        private Point _origin, _cumulative, _rawTranslation, _velocity, _lastPosition;
        private DateTime _lastMoveTime, _lastInertiaTick;
        private C1DragDirection _direction;
        #endregion

        /// <summary>
        /// Creates a drag helper on <paramref name="element"/>.
        /// </summary>
        /// <param name="element">The element that receives the pointer input.</param>
        /// <param name="mode">Which translations are reported, and whether inertia follows a release.</param>
        /// <param name="initialThreshold">How far the pointer must move before the drag starts.</param>
        /// <param name="captureElementOnPointerPressed">Whether the pointer is captured already on press; otherwise when the drag starts.</param>
        /// <param name="handledEventsToo">Whether input already marked handled is used too.</param>
        /// <param name="useManipulationEvents">Whether the manipulation events drive the drag instead of the pointer events.</param>
        /// <param name="useRightButton">Whether the right mouse button drags instead of the left one.</param>
        public C1DragHelper(UIElement element, C1DragHelperMode mode = C1DragHelperMode.TranslateXY, double initialThreshold = 1, bool captureElementOnPointerPressed = true, bool handledEventsToo = false, bool useManipulationEvents = false, bool useRightButton = false)
        {
            if (element == null) throw new ArgumentNullException("element");
            _element = element;
            _mode = mode;
            _initialThreshold = initialThreshold;
            _captureElementOnPointerPressed = captureElementOnPointerPressed;
            _handledEventsToo = handledEventsToo;
            _useManipulationEvents = useManipulationEvents;
            _useRightButton = useRightButton;
            Attach();
        }

        #region Events
        /// <summary>
        /// Fires when the pointer is pressed; handlers may change the mode, threshold and capture, or cancel.
        /// </summary>
        public event EventHandler<C1DragStartingEventArgs> DragStarting;
        /// <summary>
        /// Fires when the pointer has moved past the threshold.
        /// </summary>
        public event EventHandler<C1DragStartedEventArgs> DragStarted;
        /// <summary>
        /// Fires for each move of a started drag and for each step of the inertial glide.
        /// </summary>
        public event EventHandler<C1DragDeltaEventArgs> DragDelta;
        /// <summary>
        /// Fires when the pointer is released fast enough for the inertial glide to start.
        /// </summary>
        public event EventHandler<C1DragInertiaStartedEventArgs> DragInertiaStarted;
        /// <summary>
        /// Fires when a started drag ends.
        /// </summary>
        public event EventHandler<C1DragCompletedEventArgs> DragCompleted;
        #endregion

        #region Public methods
        /// <summary>
        /// Ends the current gesture at once: the pointer is released, the inertial glide stops and
        /// DragCompleted fires if the drag had started.
        /// </summary>
        public void Complete()
        {
            _pressed = false;
            ReleaseCapture();
            if (_dragging)
                Finish(_lastArgs);
        }

        /// <summary>
        /// Ends any gesture and detaches the helper from its element.
        /// </summary>
        public void FinalizeHelper()
        {
            Complete();
            Detach();
        }
        #endregion

        #region Attach / detach
        private void Attach()
        {
            if (_useManipulationEvents)
            {
                _element.IsManipulationEnabled = true;
                _element.AddHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(OnManipulationStarted), _handledEventsToo);
                _element.AddHandler(UIElement.ManipulationDeltaEvent, new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta), _handledEventsToo);
                _element.AddHandler(UIElement.ManipulationInertiaStartingEvent, new EventHandler<ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting), _handledEventsToo);
                _element.AddHandler(UIElement.ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(OnManipulationCompleted), _handledEventsToo);
                return;
            }
            _element.AddHandler(_useRightButton ? UIElement.MouseRightButtonDownEvent : UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown), _handledEventsToo);
            _element.AddHandler(_useRightButton ? UIElement.MouseRightButtonUpEvent : UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp), true);
            _element.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove), true);
            _element.AddHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
            _element.AddHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(OnTouchDown), _handledEventsToo);
            _element.AddHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(OnTouchMove), true);
            _element.AddHandler(UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(OnTouchUp), true);
            _element.AddHandler(UIElement.LostTouchCaptureEvent, new EventHandler<TouchEventArgs>(OnLostTouchCapture), true);
        }

        private void Detach()
        {
            if (_useManipulationEvents)
            {
                _element.RemoveHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(OnManipulationStarted));
                _element.RemoveHandler(UIElement.ManipulationDeltaEvent, new EventHandler<ManipulationDeltaEventArgs>(OnManipulationDelta));
                _element.RemoveHandler(UIElement.ManipulationInertiaStartingEvent, new EventHandler<ManipulationInertiaStartingEventArgs>(OnManipulationInertiaStarting));
                _element.RemoveHandler(UIElement.ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(OnManipulationCompleted));
                return;
            }
            _element.RemoveHandler(_useRightButton ? UIElement.MouseRightButtonDownEvent : UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown));
            _element.RemoveHandler(_useRightButton ? UIElement.MouseRightButtonUpEvent : UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp));
            _element.RemoveHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove));
            _element.RemoveHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
            _element.RemoveHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(OnTouchDown));
            _element.RemoveHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(OnTouchMove));
            _element.RemoveHandler(UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(OnTouchUp));
            _element.RemoveHandler(UIElement.LostTouchCaptureEvent, new EventHandler<TouchEventArgs>(OnLostTouchCapture));
        }
        #endregion

        #region Pointer handlers
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from touch are skipped: the touch handlers see that input.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Touch)
                return;
            Press(e, null);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_touchDevice == null && C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Touch)
                Move(e);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_touchDevice == null && C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Touch)
                Release(e);
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture taken away by someone else (a popup, another element) ends the gesture.
            if (_captured && _touchDevice == null && _pressed)
                Complete();
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            Press(e, e.TouchDevice);
        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            if (e.TouchDevice == _touchDevice)
                Move(e);
        }

        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            if (e.TouchDevice == _touchDevice)
                Release(e);
        }

        private void OnLostTouchCapture(object sender, TouchEventArgs e)
        {
            if (_captured && e.TouchDevice == _touchDevice && _pressed)
                Complete();
        }
        #endregion

        #region Manipulation handlers
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            Press(e, null);
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (!_pressed && !_dragging)
                return;
            if (e.IsInertial)
            {
                if (_dragging)
                    Translate(e, Add(_rawTranslation, e.DeltaManipulation.Translation), true);
                return;
            }
            Move(e, e.CumulativeManipulation.Translation);
        }

        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            if (!_dragging || (_currentMode & C1DragHelperMode.Inertia) == 0)
            {
                // Without inertia the gesture ends at the release.
                _pressed = false;
                e.Cancel();
                return;
            }
            _pressed = false;
            _inertial = true;
            DragInertiaStarted?.Invoke(_element, new C1DragInertiaStartedEventArgs(e, _pointerType));
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            _pressed = false;
            if (_dragging)
                Finish(e);
        }
        #endregion

        #region Gesture
        private void Press(RoutedEventArgs e, TouchDevice touchDevice)
        {
            if (_pressed)
                return;
            // A press during the inertial glide stops the glide first.
            if (_dragging)
                Finish(e);

            var pointerType = C1InputEventArgs.GetPointerType(e);
            var starting = new C1DragStartingEventArgs(e, pointerType, _mode, _initialThreshold, _captureElementOnPointerPressed);
            DragStarting?.Invoke(_element, starting);
            if (starting.Cancel)
                return;

            _currentMode = starting.Mode;
            _currentThreshold = starting.InitialThreshold;
            _pointerType = pointerType;
            _touchDevice = touchDevice;
            _lastArgs = e;
            _pressed = true;
            _origin = _lastPosition = C1InputEventArgs.GetPosition(e, null);
            _cumulative = _rawTranslation = _velocity = new Point();
            _lastMoveTime = DateTime.Now;
            _direction = C1DragDirection.None;
            if (starting.CaptureElementOnPointerPressed)
                Capture();
        }

        private void Move(RoutedEventArgs e)
        {
            if (!_pressed)
                return;
            var position = C1InputEventArgs.GetPosition(e, null);
            Move(e, new Point(position.X - _origin.X, position.Y - _origin.Y));
        }

        private void Move(RoutedEventArgs e, Vector translation)
        {
            Move(e, new Point(translation.X, translation.Y));
        }

        private void Move(RoutedEventArgs e, Point raw)
        {
            if (!_pressed)
                return;
            _lastArgs = e;
            if (!_dragging)
            {
                // The drag starts once the pointer is at least the threshold away from the press.
                if (raw.X * raw.X + raw.Y * raw.Y < _currentThreshold * _currentThreshold)
                    return;
                _direction = GetDirection(raw);
                if (!_captured)
                    Capture();
                _dragging = true;
                DragStarted?.Invoke(_element, new C1DragStartedEventArgs(e, _pointerType, _origin, _direction));
                // A handler may have ended the gesture.
                if (!_dragging)
                    return;
            }

            var now = DateTime.Now;
            var ms = (now - _lastMoveTime).TotalMilliseconds;
            if (ms > 0)
            {
                // Smoothed so a single jittery reading does not decide the release speed.
                _velocity = new Point(0.5 * _velocity.X + 0.5 * (raw.X - _rawTranslation.X) / ms,
                                      0.5 * _velocity.Y + 0.5 * (raw.Y - _rawTranslation.Y) / ms);
            }
            _lastMoveTime = now;
            Translate(e, raw, false);
        }

        private void Release(RoutedEventArgs e)
        {
            if (!_pressed)
                return;
            _pressed = false;
            _lastArgs = e;
            ReleaseCapture();
            if (!_dragging)
            {
                _touchDevice = null;
                return;
            }

            var rest = (DateTime.Now - _lastMoveTime).TotalMilliseconds > VelocityTimeoutMs;
            var velocity = Constrain(_velocity);
            var speed = Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y);
            if ((_currentMode & C1DragHelperMode.Inertia) != 0 && !rest && speed >= MinInertiaSpeed)
            {
                _inertial = true;
                _velocity = velocity;
                _lastInertiaTick = DateTime.Now;
                DragInertiaStarted?.Invoke(_element, new C1DragInertiaStartedEventArgs(e, _pointerType));
                if (_inertial)
                    CompositionTarget.Rendering += OnInertiaTick;
                return;
            }
            Finish(e);
        }

        private void OnInertiaTick(object sender, EventArgs e)
        {
            var now = DateTime.Now;
            var ms = (now - _lastInertiaTick).TotalMilliseconds;
            _lastInertiaTick = now;
            if (ms <= 0)
                return;
            var keep = Math.Pow(InertiaFriction, ms);
            _velocity = new Point(_velocity.X * keep, _velocity.Y * keep);
            if (Math.Sqrt(_velocity.X * _velocity.X + _velocity.Y * _velocity.Y) < MinInertiaSpeed)
            {
                Finish(_lastArgs);
                return;
            }
            Translate(_lastArgs, new Point(_rawTranslation.X + _velocity.X * ms, _rawTranslation.Y + _velocity.Y * ms), true);
        }

        private void Translate(RoutedEventArgs e, Point raw, bool isInertial)
        {
            _rawTranslation = raw;
            var cumulative = Constrain(raw);
            var delta = new Point(cumulative.X - _cumulative.X, cumulative.Y - _cumulative.Y);
            _cumulative = cumulative;
            DragDelta?.Invoke(_element, new C1DragDeltaEventArgs(this, e, _pointerType, delta, cumulative, isInertial));
        }

        private void Finish(RoutedEventArgs e)
        {
            if (_inertial)
            {
                CompositionTarget.Rendering -= OnInertiaTick;
                _inertial = false;
            }
            _touchDevice = null;
            if (!_dragging)
                return;
            _dragging = false;
            DragCompleted?.Invoke(_element, new C1DragCompletedEventArgs(e, _pointerType));
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Keeps only the axes the mode allows; on a rail the drag stays on the axis it started along.
        /// </summary>
        private Point Constrain(Point p)
        {
            double x = (_currentMode & C1DragHelperMode.TranslateX) != 0 ? p.X : 0;
            double y = (_currentMode & C1DragHelperMode.TranslateY) != 0 ? p.Y : 0;
            if ((_currentMode & C1DragHelperMode.TranslateRailX) != 0 && _direction == C1DragDirection.Horizontal)
                y = 0;
            if ((_currentMode & C1DragHelperMode.TranslateRailY) != 0 && _direction == C1DragDirection.Vertical)
                x = 0;
            return new Point(x, y);
        }

        /// <summary>
        /// Horizontal or vertical when one axis is at least twice the other, else diagonal.
        /// </summary>
        private static C1DragDirection GetDirection(Point p)
        {
            double ax = Math.Abs(p.X), ay = Math.Abs(p.Y);
            if (ax == 0 && ay == 0)
                return C1DragDirection.None;
            if (ax >= 2 * ay)
                return C1DragDirection.Horizontal;
            if (ay >= 2 * ax)
                return C1DragDirection.Vertical;
            return C1DragDirection.Diagonal;
        }

        private static Point Add(Point p, Vector v)
        {
            return new Point(p.X + v.X, p.Y + v.Y);
        }

        private void Capture()
        {
            if (_useManipulationEvents)
                return;
            _captured = _touchDevice != null ? _element.CaptureTouch(_touchDevice) : _element.CaptureMouse();
        }

        private void ReleaseCapture()
        {
            if (!_captured)
                return;
            _captured = false;
            if (_touchDevice != null)
                _element.ReleaseTouchCapture(_touchDevice);
            else if (_element.IsMouseCaptured)
                _element.ReleaseMouseCapture();
        }
        #endregion
    }

    /// <summary>
    /// Base of the <see cref="C1DragHelper"/> event arguments.
    /// </summary>
    public class C1DragEventArgs : C1InputEventArgs
    {
        internal C1DragEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
            : base(originalArgs, pointerType)
        {
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1DragHelper.DragStarting"/> event.
    /// </summary>
    public class C1DragStartingEventArgs : C1DragEventArgs
    {
        internal C1DragStartingEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType, C1DragHelperMode mode, double initialThreshold, bool captureElementOnPointerPressed)
            : base(originalArgs, pointerType)
        {
            Mode = mode;
            InitialThreshold = initialThreshold;
            CaptureElementOnPointerPressed = captureElementOnPointerPressed;
        }

        /// <summary>
        /// Gets or sets the mode of this drag.
        /// </summary>
        public C1DragHelperMode Mode { get; set; }

        /// <summary>
        /// Gets or sets how far the pointer must move before this drag starts.
        /// </summary>
        public double InitialThreshold { get; set; }

        /// <summary>
        /// Gets or sets whether the pointer is captured already on press.
        /// </summary>
        public bool CaptureElementOnPointerPressed { get; set; }

        /// <summary>
        /// Gets or sets whether this drag is cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Provides data for the <see cref="C1DragHelper.DragStarted"/> event.
    /// </summary>
    public class C1DragStartedEventArgs : C1DragEventArgs
    {
        internal C1DragStartedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType, Point origin, C1DragDirection direction)
            : base(originalArgs, pointerType)
        {
            Origin = origin;
            Direction = direction;
        }

        /// <summary>
        /// Gets the point where the pointer was pressed, relative to the visual root.
        /// </summary>
        public Point Origin { get; private set; }

        /// <summary>
        /// Gets the direction of the first movement.
        /// </summary>
        internal C1DragDirection Direction { get; private set; }
    }

    /// <summary>
    /// Provides data for the <see cref="C1DragHelper.DragDelta"/> event.
    /// </summary>
    public class C1DragDeltaEventArgs : C1DragEventArgs
    {
        private C1DragHelper _helper;

        internal C1DragDeltaEventArgs(C1DragHelper helper, RoutedEventArgs originalArgs, C1PointerDeviceType pointerType, Point deltaTranslation, Point cumulativeTranslation, bool isInertial)
            : base(originalArgs, pointerType)
        {
            _helper = helper;
            DeltaTranslation = deltaTranslation;
            CumulativeTranslation = cumulativeTranslation;
            IsInertial = isInertial;
        }

        /// <summary>
        /// Gets the translation since the previous DragDelta.
        /// </summary>
        public Point DeltaTranslation { get; private set; }

        /// <summary>
        /// Gets the translation since the drag started.
        /// </summary>
        public Point CumulativeTranslation { get; private set; }

        /// <summary>
        /// Gets whether this delta belongs to the inertial glide after release.
        /// </summary>
        public bool IsInertial { get; private set; }

        /// <summary>
        /// Ends the drag now.
        /// </summary>
        public void Complete()
        {
            _helper.Complete();
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1DragHelper.DragInertiaStarted"/> event.
    /// </summary>
    public class C1DragInertiaStartedEventArgs : C1DragEventArgs
    {
        internal C1DragInertiaStartedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
            : base(originalArgs, pointerType)
        {
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1DragHelper.DragCompleted"/> event.
    /// </summary>
    public class C1DragCompletedEventArgs : C1DragEventArgs
    {
        internal C1DragCompletedEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
            : base(originalArgs, pointerType)
        {
        }
    }
}
