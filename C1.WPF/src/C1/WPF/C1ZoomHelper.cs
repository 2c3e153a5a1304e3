/*
 * Turns mouse-wheel turns and touch manipulations on one element into a started, delta and
 * completed sequence of zoom events. A wheel turn multiplies the scale by a power of two. In
 * continuous mode it only raises a target scale, and a per-frame rendering handler moves the
 * current scale toward that target in small steps until the two are close. In step mode each wheel
 * notch raises one delta and completes at once. Touch manipulation deltas begin a zoom when their
 * scale is not 1. Cumulative scale and translation build up until completion. _zooming ensures a
 * new start first completes any zoom in progress.
 */
using C1.WPF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Defines a helper class for detecting zoom gesture performed with pointer device.
    /// </summary>   
    public class C1ZoomHelper
    {
        #region Fields

        private UIElement _element;
        /// <summary>
        /// _zooming is true between Start and Complete; every handler checks it so that completed
        /// events are raised once per gesture.
        /// </summary>
        private bool _zooming, _continuousZoom, _ctrlRequired, _handleMouseWheel;
        private C1PointerDeviceType _pointerDeviceType;
        /// <summary>
        /// _cumulativeTargetScale is the scale that continuous wheel zoom animates toward;
        /// _cumulativeScale is the scale already reported to listeners.
        /// </summary>
        private Point _cumulativeScale, _cumulativeTargetScale, _cumulativeTranslation;
        /// <summary>
        /// Kept so per-frame deltas, which have no input event of their own, can be reported with
        /// the event that began the zoom.
        /// </summary>
        private RoutedEventArgs _startArgs;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the <see cref="C1ZoomHelper"/> class.
        /// </summary>
        /// <param name="element">The element to detect the zoom gesture.</param>
        /// <param name="ctrlRequired">if set to true Ctrl should be pressed to zoom via mouse wheel. Ignored when zooming via touch.</param>
        /// <param name="continuousZoom">if set to true zooming will be continuous, otherwise step by step.</param>
        /// <param name="handleMouseWheel">Whether mouse wheel events with Ctrl key should be marked as handled (blocks mouse wheel default action).</param>
        public C1ZoomHelper(UIElement element, bool ctrlRequired = true, bool continuousZoom = true, bool handleMouseWheel = true)
        {
            _element = element;
            _handleMouseWheel = handleMouseWheel;
            _continuousZoom = continuousZoom;
            _ctrlRequired = ctrlRequired;
            Init();
        }

        #endregion

        #region Events

        public event EventHandler<C1ZoomStartedEventArgs> ZoomStarted;
        public event EventHandler<C1ZoomDeltaEventArgs> ZoomDelta;
        public event EventHandler<C1ZoomCompletedEventArgs> ZoomCompleted;

        #endregion

        #region Implementation

        private void Init()
        {
            _zooming = false;
            _element.MouseWheel += _eMouseWheel;
            // Without IsManipulationEnabled the element raises no manipulation events, so touch
            // zoom would never be detected.
            _element.IsManipulationEnabled = true;
            _element.ManipulationInertiaStarting += _eManipulationInertiaStarting;
            _element.ManipulationStarted += _eManipulationStarted;
            _element.ManipulationDelta += _eManipulationDelta;
            _element.ManipulationCompleted += _eManipulationCompleted;
        }

        /// <summary>
        /// Unsubscribes from all the events of the element made by this helper class.
        /// </summary>
        [Obsolete("Use FinalizeHelper method instead")]
        public void FinalizeZoom()
        {
            FinalizeHelper();
        }

        /// <summary>
        /// Unsubscribes from all the events of the element made by this helper class.
        /// </summary>
        public void FinalizeHelper()
        {
            _element.MouseWheel -= _eMouseWheel;
            _element.ManipulationInertiaStarting -= _eManipulationInertiaStarting;
            _element.ManipulationStarted -= _eManipulationStarted;
            _element.ManipulationDelta -= _eManipulationDelta;
            _element.ManipulationCompleted -= _eManipulationCompleted;
        }

        private void Start(RoutedEventArgs args)
        {
            // Starting while a zoom is active first finishes it, so listeners always see Completed
            // before the next Started.
            if (_zooming)
                Complete(args);

            _cumulativeTargetScale = new Point(1, 1);
            _cumulativeScale = new Point(1, 1);
            _cumulativeTranslation = new Point();
            _zooming = true;
            // The device type is fixed for the whole gesture and copied into every event args
            // raised until completion.
            _pointerDeviceType = C1InputEventArgs.GetPointerType(args);
            _startArgs = args;
            OnZoomStarted(args);
            // Only a mouse zoom is animated per frame; touch deltas already arrive continuously
            // from the manipulation events.
            if (_continuousZoom && _pointerDeviceType == C1PointerDeviceType.Mouse)
            {
                CompositionTarget.Rendering += _eCompositionTargetRendering;
            }
        }

        private void _eCompositionTargetRendering(object sender, EventArgs e)
        {
            // Each frame closes one tenth of the remaining gap in log2 terms. For example, with
            // target 1.414 and current 1, log2 gives 0.5, one tenth is 0.05, and the rate is
            // 2^0.05, about 1.035.
            double rateX = Math.Pow((double)2.0, Math.Log(_cumulativeTargetScale.X / _cumulativeScale.X, 2.0) / 10.0);
            double rateY = Math.Pow((double)2.0, Math.Log(_cumulativeTargetScale.Y / _cumulativeScale.Y, 2.0) / 10.0);

            Point deltaScale = new Point(rateX, rateY);
            _cumulativeScale = new Point(_cumulativeScale.X * deltaScale.X, _cumulativeScale.Y * deltaScale.Y);

            OnZoomDelta(_startArgs, _cumulativeScale, deltaScale, _cumulativeTranslation, new Point());

            // Stops once both axes are within 0.1 in log2 of the target. From a 0.5 gap the
            // remainder shrinks by 0.9 each frame, so the animation completes after 16 frames.
            if (Math.Abs(Math.Log(_cumulativeTargetScale.X / _cumulativeScale.X, 2.0)) < 0.1 &&
                Math.Abs(Math.Log(_cumulativeTargetScale.Y / _cumulativeScale.Y, 2.0)) < 0.1)
            {
                // Called without arguments, so ZoomCompleted from the frame animation carries null
                // original event args.
                Complete();
            }
        }

        /// <summary>
        /// Internal so the event args' Complete can end a zoom from inside a ZoomDelta handler;
        /// calling it when no zoom is active does nothing.
        /// </summary>
        internal void Complete(RoutedEventArgs originalArgs = null)
        {
            if (_zooming)
            {
                _zooming = false;
                if (_continuousZoom)
                {
                    CompositionTarget.Rendering -= _eCompositionTargetRendering;
                }
                OnZoomCompleted(originalArgs, _cumulativeScale, _cumulativeTranslation);
            }
        }

        private void _eManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // A new manipulation ends any zoom still running, such as an unfinished wheel
            // animation, before touch deltas are counted.
            if (_zooming)
                Complete(e);
        }

        private void _eManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            Point deltaScale = new Point(e.DeltaManipulation.Scale.X, e.DeltaManipulation.Scale.Y);

            if (!_zooming)
            {
                //just to make _zooming true if zooming occurs
                if (deltaScale.X != 1.0 || deltaScale.Y != 1.0)
                    Start(e);
            }

            if (_zooming)
            {
                // Scales multiply and translations add. For example, touch deltas of 1.1 and then
                // 1.2 give a cumulative scale of 1.32.
                _cumulativeScale = new Point(_cumulativeScale.X * deltaScale.X, _cumulativeScale.Y * deltaScale.Y);

                Point deltaTranslation = new Point(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
                _cumulativeTranslation = new Point(_cumulativeTranslation.X + deltaTranslation.X, _cumulativeTranslation.Y + deltaTranslation.Y);

                OnZoomDelta(e, _cumulativeScale, deltaScale, _cumulativeTranslation, deltaTranslation);
            }
        }

        private void _eManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            OnZoomInertiaStarting(e, new Point(e.InitialVelocities.LinearVelocity.X, e.InitialVelocities.LinearVelocity.Y));
        }

        private void _eManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (_zooming)
                Complete(e);
        }

        private void _eMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // When Ctrl is required and not held, the wheel event is left untouched and not marked
            // handled, so normal scrolling still happens.
            if (_ctrlRequired && !KeyboardUtil.Ctrl) return;

            if (!_zooming)
            {
                //mouse wheel: just to make _zooming true if zooming occurs
                Start(e);
            }
            // One standard notch of 120 gives 2^0.5, about 1.414; a notch of -120 gives about
            // 0.707; two notches double or halve the scale.
            var delta = Math.Pow(2, e.Delta / 240.0);
            if (_continuousZoom)
            {
                // Further notches during the animation multiply the same target, so quick turns
                // add together into one smooth zoom.
                _cumulativeTargetScale = new Point(_cumulativeTargetScale.X * delta, _cumulativeTargetScale.Y * delta);
            }
            else
            {
                Point deltaScale = new Point(delta, delta);
                _cumulativeScale = new Point(_cumulativeScale.X * deltaScale.X, _cumulativeScale.Y * deltaScale.Y);

                Point target = e.GetPosition(null);
                OnZoomDelta(e, _cumulativeScale, deltaScale, new Point(), new Point());

                // In step mode every notch is its own complete gesture of Started, one Delta and
                // Completed.
                Complete(e);
            }
            if (_handleMouseWheel)
            {
                // Marking the event handled stops the wheel's default action, such as scrolling a
                // parent ScrollViewer, while zooming.
                e.Handled = true;
            }
        }

        private void OnZoomStarted(RoutedEventArgs a)
        {
            if (ZoomStarted != null)
                ZoomStarted(_element, new C1ZoomStartedEventArgs(this, a, _pointerDeviceType));
        }

        private void OnZoomDelta(RoutedEventArgs a, Point cumulativeScale, Point deltaScale, Point cumulativeTranslation, Point deltaTranslation)
        {
            if (ZoomDelta != null)
                ZoomDelta(_element, new C1ZoomDeltaEventArgs(this, a, _pointerDeviceType, deltaScale,
                       cumulativeScale, deltaTranslation, cumulativeTranslation));
        }

        private void OnZoomInertiaStarting(RoutedEventArgs a, Point vector)
        {
        }

        private void OnZoomCompleted(RoutedEventArgs a, Point cumulativeScale, Point cumulativeTranslation)
        {
            if (ZoomCompleted != null)
                ZoomCompleted(_element, new C1ZoomCompletedEventArgs(this, a, _pointerDeviceType, cumulativeScale, cumulativeTranslation));
        }

        #endregion
    }

    /// <summary>
    /// Provides data for zoom events.
    /// </summary>
    public abstract class C1ZoomEventArgs : C1InputEventArgs
    {
        private C1ZoomHelper _zoomHelper;

        internal C1ZoomEventArgs(C1ZoomHelper helper, RoutedEventArgs a, C1PointerDeviceType pointerDeviceType)
            : base(a, pointerDeviceType)
        {
            ZoomHelper = helper;
        }

        internal C1ZoomHelper ZoomHelper
        {
            get { return _zoomHelper; }
            private set { _zoomHelper = value; }
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ZoomHelper.ZoomStarted"/> event
    /// </summary>
    public class C1ZoomStartedEventArgs : C1ZoomEventArgs
    {
        internal C1ZoomStartedEventArgs(C1ZoomHelper helper, RoutedEventArgs a, C1PointerDeviceType pointerDeviceType)
            : base(helper, a, pointerDeviceType)
        {
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ZoomHelper.ZoomDelta"/> event
    /// </summary>
    public class C1ZoomDeltaEventArgs : C1ZoomEventArgs
    {
        /// <summary>
        /// Delta values describe the latest step only; cumulative values are measured from the
        /// start of the current zoom.
        /// </summary>
        private Point _deltaScale, _cumulativeScale, _deltaTranslation, _cumulativeTranslation;

        internal C1ZoomDeltaEventArgs(C1ZoomHelper helper, RoutedEventArgs a, C1PointerDeviceType pointerDeviceType,
                                      Point deltaScale, Point cumulativeScale, Point deltaTranslation, Point cumulativeTranslation)
            : base(helper, a, pointerDeviceType)
        {
            DeltaScale = deltaScale;
            CumulativeScale = cumulativeScale;
            DeltaTranslation = deltaTranslation;
            CumulativeTranslation = cumulativeTranslation;
        }

        public Point DeltaScale
        {
            get { return _deltaScale; }
            private set { _deltaScale = value; }
        }

        public Point CumulativeScale
        {
            get { return _cumulativeScale; }
            private set { _cumulativeScale = value; }
        }

        public double UniformDeltaScale
        {
            // Uses the larger axis. For example, a delta scale of (1.2, 0.9) gives 1.2.
            get { return Math.Max(DeltaScale.X, DeltaScale.Y); }
        }

        public double UniformCumulativeScale
        {
            get { return Math.Max(CumulativeScale.X, CumulativeScale.Y); }
        }

        public Point DeltaTranslation
        {
            get { return _deltaTranslation; }
            private set { _deltaTranslation = value; }
        }

        public Point CumulativeTranslation
        {
            get { return _cumulativeTranslation; }
            private set { _cumulativeTranslation = value; }
        }

        public void Complete()
        {
            // Lets a ZoomDelta listener end the zoom early, which raises ZoomCompleted with the
            // scale reached so far.
            ZoomHelper.Complete();
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ZoomHelper.ZoomCompleted"/> event.
    /// </summary>
    public class C1ZoomCompletedEventArgs : C1ZoomEventArgs
    {
        private Point _cumulativeScale, _cumulativeTranslation;

        internal C1ZoomCompletedEventArgs(C1ZoomHelper helper, RoutedEventArgs a, C1PointerDeviceType pointerDeviceType, Point cumulativeScale, Point cumulativeTranslation)
            : base(helper, a, pointerDeviceType)
        {
            CumulativeScale = cumulativeScale;
            CumulativeTranslation = cumulativeTranslation;
        }

        public Point CumulativeScale
        {
            get { return _cumulativeScale; }
            // Unlike the delta args, this setter is public, so a ZoomCompleted listener can
            // overwrite the reported scale.
            set { _cumulativeScale = value; }
        }

        public double UniformCumulativeScale
        {
            get { return Math.Max(CumulativeScale.X, CumulativeScale.Y); }
        }

        public Point CumulativeTranslation
        {
            get { return _cumulativeTranslation; }
            private set { _cumulativeTranslation = value; }
        }
    }
}
