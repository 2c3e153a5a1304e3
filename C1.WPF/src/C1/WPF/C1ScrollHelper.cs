using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Defines helper methods for enhanced scroll events (defines Scroll Started, Scroll Delta and Scroll Completed events)
    /// on any <seealso cref="UIElement"/>.
    /// This can be useful when we are working with a <seealso cref="ScrollViewer"/>.
    /// </summary>
    public class C1ScrollHelper
    {
        #region Fields
        private UIElement _element;

        private bool _isScrolling, _handleMouseWheel, _continuousScroll, _avoidIfCtrlPressed;
        private C1PointerDeviceType _pointerType;
        /// <summary>
        /// _targetScroll sums the raw wheel deltas of the gesture, and _currentScroll is what has
        /// been reported so far. Both restart at 0 with each gesture.
        /// </summary>
        private double _targetScroll, _currentScroll;
        private RoutedEventArgs _originalScrollArgs;

        #endregion
        #region Ctor
        /// <summary>
        /// Instantiates a new instance of <seealso cref="C1ScrollHelper"/>
        /// for a given <seealso cref="UIElement"/>.
        /// </summary>
        /// <param name="element">The element on which we want to enable enhanced events.</param>
        /// <param name="avoidIfCtrlPressed">Not raise events when Ctrl key is pressed (to not confuse with zoom gestures)</param>
        /// <param name="continuousScroll">Defines if events for different Mouse wheel "clicks" are continuous or not.</param>
        /// <param name="handleMouseWheel">
        /// If <c>true</c>, the mouse wheel events used to raise the enhanced scroll events are marked as handled.</param>
        public C1ScrollHelper(UIElement element, bool avoidIfCtrlPressed = true,
            bool continuousScroll = true, bool handleMouseWheel = true)
        {
            _element = element;
            _handleMouseWheel = handleMouseWheel;
            _continuousScroll = continuousScroll;
            _avoidIfCtrlPressed = avoidIfCtrlPressed;
            InitScroll();
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Occurs when a Scroll gesture starts.
        /// </summary>
        public event EventHandler<C1ScrollStartedEventArgs> ScrollStarted;
        /// <summary>
        /// Occurs for each new delta in a Scroll gesture.
        /// </summary>
        public event EventHandler<C1ScrollDeltaEventArgs> ScrollDelta;
        /// <summary>
        /// Occurs when a Scroll gesture has completed.
        /// </summary>
        public event EventHandler<C1ScrollCompletedEventArgs> ScrollCompleted;
        #endregion

        #region Init
        /// <summary>
        /// Until FinalizeHelper runs, the element's MouseWheel event holds a reference to this
        /// helper.
        /// </summary>
        private void InitScroll()
        {
            _isScrolling = false;

            _element.MouseWheel += ElementOnMouseWheel;
        }
        #endregion

        #region Finalizers

        /// <summary>
        /// Finalizes the scroll helper.
        /// </summary>
        [Obsolete("Use FinalizeHelper method instead")]
        public void FinalizeScroll()
        {
            FinalizeHelper();
        }

        /// <summary>
        /// Finalizes the scroll helper.
        /// </summary>
        public void FinalizeHelper()
        {
            _element.MouseWheel -= ElementOnMouseWheel;
        }
        #endregion

        private void StartScroll(RoutedEventArgs args)
        {
            // Ends a running gesture first, so a ScrollCompleted always comes before the next
            // ScrollStarted.
            if (_isScrolling) EndScroll(args);
            _targetScroll = _currentScroll = 0;
            _isScrolling = true;
            _pointerType = C1InputEventArgs.GetPointerType(args);
            // Rendering callbacks carry no routed args, so every ScrollDelta of a continuous
            // gesture reports the wheel event that started it.
            _originalScrollArgs = args;
            OnScrollStarted(args);
            // Subscribed only while a gesture runs. EndScroll removes it under the same flag,
            // which is set only in the constructor, so subscribe and unsubscribe always pair up.
            if (_continuousScroll) CompositionTarget.Rendering += CompositionTargetOnRendering;
        }

        private void CompositionTargetOnRendering(object o, EventArgs eventArgs)
        {
            // Each frame covers a tenth of the remaining distance. Example: one click of 120 gives
            // deltas 12, 10.8, 9.72 and so on; after 47 frames the delta drops to about 0.094 and
            // the gesture ends with a cumulative of about 119.15, just short of the target. A
            // click during the gesture raises the target and the easing goes on.
            var delta = (_targetScroll - _currentScroll) / 10;
            _currentScroll += delta;
            OnScrollDelta(_originalScrollArgs, _currentScroll, delta);
            // The last ScrollDelta is raised before this check. EndScroll gets no args here, so
            // ScrollCompleted then carries null original args.
            if(Math.Abs(delta) < .1) EndScroll();
        }

        /// <summary>
        /// Also reached through C1ScrollDeltaEventArgs.Complete, possibly from inside a ScrollDelta
        /// handler before the frame's own check. The guard makes any further call a no-op.
        /// </summary>
        internal void EndScroll(RoutedEventArgs args = null)
        {
            if (!_isScrolling) return;
            // Cleared before ScrollCompleted is raised, so a handler that calls Complete again
            // does nothing.
            _isScrolling = false;
            if (_continuousScroll) CompositionTarget.Rendering -= CompositionTargetOnRendering;
            OnScrollCompleted(args, _currentScroll);
        }

        private void ElementOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // ignore everything that comes with control - its for zoom
            if (_avoidIfCtrlPressed && KeyboardUtil.Ctrl) return;

            // Only the first click starts a gesture. In continuous mode later clicks just raise
            // the target of the running one.
            if (!_isScrolling) StartScroll(e);
            var delta = e.Delta;
            if (_continuousScroll) _targetScroll += delta;
            else
            {
                // Without continuous scrolling each click is a gesture of its own: Started, one
                // Delta and Completed. The cumulative equals that click's delta because
                // StartScroll reset it to 0.
                _currentScroll += delta;
                OnScrollDelta(e, _currentScroll, delta);
                EndScroll(e);
            }

            // Reached only when the Ctrl check passed, so Ctrl plus wheel stays unhandled for zoom
            // handlers.
            if (_handleMouseWheel) e.Handled = true;
        }

        #region Events Raising
        private void OnScrollStarted(RoutedEventArgs args)
        {
            // Handlers get the element, not the helper, as sender.
            if (ScrollStarted != null) ScrollStarted(_element, new C1ScrollStartedEventArgs(this, args, _pointerType));
        }

        private void OnScrollDelta(RoutedEventArgs args, double cumulativeScroll, double deltaScroll)
        {
            if (ScrollDelta != null) ScrollDelta(_element, new C1ScrollDeltaEventArgs(this, args, _pointerType, deltaScroll, cumulativeScroll));
        }

        private void OnScrollCompleted(RoutedEventArgs args, double totalScroll)
        {
            if (ScrollCompleted != null) ScrollCompleted(_element, new C1ScrollCompletedEventArgs(this, args, _pointerType, totalScroll));
        }
        #endregion
    }

    /// <summary>
    /// Provides data for <see cref="C1ScrollHelper"/> events.
    /// </summary>
    public abstract class C1ScrollEventArgs : C1InputEventArgs
    {
        #region Fields
        private C1ScrollHelper _scrollHelper;
        #endregion

        internal C1ScrollEventArgs(C1ScrollHelper owner, RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
            : base(originalArgs, pointerType)
        {
            this.ScrollHelper = owner;
        }

        internal C1ScrollHelper ScrollHelper
        {
            get { return _scrollHelper; }
            private set { _scrollHelper = value; }
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ScrollHelper.ScrollStarted"/> event.
    /// </summary>
    public class C1ScrollStartedEventArgs : C1ScrollEventArgs
    {
        internal C1ScrollStartedEventArgs(C1ScrollHelper owner, RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
            : base(owner, originalArgs, pointerType)
        {
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ScrollHelper.ScrollDelta"/> event.
    /// </summary>
    public class C1ScrollDeltaEventArgs : C1ScrollEventArgs
    {
        #region Fields
        private double _deltaScroll, _cumulativeScroll;
        #endregion

        internal C1ScrollDeltaEventArgs(C1ScrollHelper owner, RoutedEventArgs originalArgs, C1PointerDeviceType pointerType, double deltaScroll, double cumulativeScroll)
            : base(owner, originalArgs, pointerType)
        {
            DeltaScroll = deltaScroll;
            CumulativeScroll = cumulativeScroll;
        }

        /// <summary>
        /// Gets delta scroll for the current event - delta is the difference in the 'scroll offset' since the last ScrollDelta event.
        /// </summary>
        public double DeltaScroll
        {
            get { return _deltaScroll; }
            private set { _deltaScroll = value; }
        }
        /// <summary>
        /// Gets cumulative scroll for the current event - cumulative is the sum or difference 
        /// in the 'scroll offset' for the full scroll since the last ScrollStarted event.
        /// </summary>
        public double CumulativeScroll
        {
            get { return _cumulativeScroll; }
            private set { _cumulativeScroll = value; }
        }

        /// <summary>
        /// Use this method to stop the scroll.
        /// </summary>
        public void Complete()
        {
            // Ends the owning gesture and raises ScrollCompleted with null original args. Does
            // nothing once the gesture has already ended.
            ScrollHelper.EndScroll();
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1ScrollHelper.ScrollCompleted"/> event.
    /// </summary>
    public class C1ScrollCompletedEventArgs : C1ScrollEventArgs
    {
        #region Fields
        private double _cumulativeScroll;
        #endregion

        internal C1ScrollCompletedEventArgs(C1ScrollHelper owner, RoutedEventArgs originalArgs, C1PointerDeviceType pointerType, double cumulativeScroll)
            : base(owner, originalArgs, pointerType)
        {
            CumulativeScroll = cumulativeScroll;
        }

        /// <summary>
        /// Gets cumulative scroll for the current event - cumulative is the sum or difference 
        /// in the 'scroll offset' for the full scroll since the last ScrollStarted event.
        /// </summary>
        public double CumulativeScroll
        {
            get { return _cumulativeScroll; }
            private set { _cumulativeScroll = value; }
        }
    }
}
