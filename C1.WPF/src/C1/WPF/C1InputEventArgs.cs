using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// Base of the tap, scroll, zoom and drag event arguments. It wraps the routed event that
    /// caused the gesture and reads position, pointer kind and the handled flag from it, whatever
    /// kind of input (mouse, touch, stylus or manipulation) it came from.
    /// </summary>
    public class C1InputEventArgs : EventArgs
    {
        #region Fields
        private RoutedEventArgs _originalArgs;
        private C1PointerDeviceType _pointerDeviceType;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="C1InputEventArgs"/>; the pointer kind is
        /// read from <paramref name="originalArgs"/>.
        /// </summary>
        /// <param name="originalArgs">Original event arguments.</param>
        public C1InputEventArgs(RoutedEventArgs originalArgs)
            : this(originalArgs, GetPointerType(originalArgs))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1InputEventArgs"/>.
        /// </summary>
        /// <param name="originalArgs">Original event arguments.</param>
        /// <param name="pointerType">The kind of pointer that caused the event.</param>
        public C1InputEventArgs(RoutedEventArgs originalArgs, C1PointerDeviceType pointerType)
        {
            _originalArgs = originalArgs;
            _pointerDeviceType = pointerType;
        }

        /// <summary>
        /// Gets the routed event arguments this event was built from.
        /// </summary>
        public RoutedEventArgs OriginalEventArgs
        {
            get { return _originalArgs; }
        }

        /// <summary>
        /// Gets the original source of the routed event, or null when there is none.
        /// </summary>
        public object OriginalSource
        {
            get { return _originalArgs != null ? _originalArgs.OriginalSource : null; }
        }

        /// <summary>
        /// Gets the kind of pointer that caused the event.
        /// </summary>
        public C1PointerDeviceType PointerDeviceType
        {
            get { return _pointerDeviceType; }
        }

        /// <summary>
        /// Gets or sets whether the original routed event is handled.
        /// </summary>
        public bool Handled
        {
            get { return GetIsHandled(_originalArgs); }
            set { SetIsHandled(_originalArgs, value); }
        }

        /// <summary>
        /// Returns the pointer position relative to <paramref name="relativeTo"/>.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return GetPosition(_originalArgs, relativeTo);
        }

        /// <summary>
        /// Returns the pointer position of a mouse, touch, stylus or manipulation event relative
        /// to <paramref name="relativeTo"/>; a null <paramref name="relativeTo"/> means the root of
        /// the visual tree. Other events give (0,0).
        /// </summary>
        public static Point GetPosition(RoutedEventArgs e, UIElement relativeTo)
        {
            var mouse = e as MouseEventArgs;
            if (mouse != null)
                return mouse.GetPosition(relativeTo);
            var touch = e as TouchEventArgs;
            if (touch != null)
                return touch.GetTouchPoint(relativeTo).Position;
            var stylus = e as StylusEventArgs;
            if (stylus != null)
                return stylus.GetPosition(relativeTo);

            // Manipulation events report their origin relative to the manipulation container.
            UIElement container = null;
            Point origin = new Point();
            if (e is ManipulationStartedEventArgs)
            {
                container = ((ManipulationStartedEventArgs)e).ManipulationContainer as UIElement;
                origin = ((ManipulationStartedEventArgs)e).ManipulationOrigin;
            }
            else if (e is ManipulationDeltaEventArgs)
            {
                container = ((ManipulationDeltaEventArgs)e).ManipulationContainer as UIElement;
                origin = ((ManipulationDeltaEventArgs)e).ManipulationOrigin;
            }
            else if (e is ManipulationInertiaStartingEventArgs)
            {
                container = ((ManipulationInertiaStartingEventArgs)e).ManipulationContainer as UIElement;
                origin = ((ManipulationInertiaStartingEventArgs)e).ManipulationOrigin;
            }
            else if (e is ManipulationCompletedEventArgs)
            {
                container = ((ManipulationCompletedEventArgs)e).ManipulationContainer as UIElement;
                origin = ((ManipulationCompletedEventArgs)e).ManipulationOrigin;
            }
            if (container != null)
                return UIElementEx.C1TransformToVisual(container, relativeTo).Transform(origin);
            return origin;
        }

        /// <summary>
        /// Returns the kind of pointer behind a routed event. Mouse events promoted from a stylus
        /// or a touch screen report that device; manipulation events come from touch.
        /// </summary>
        public static C1PointerDeviceType GetPointerType(RoutedEventArgs e)
        {
            if (e is TouchEventArgs)
                return C1PointerDeviceType.Touch;
            if (e is StylusEventArgs)
                return FromStylus(((StylusEventArgs)e).StylusDevice);
            if (e is MouseEventArgs)
                return FromStylus(((MouseEventArgs)e).StylusDevice);
            if (e is ManipulationStartedEventArgs || e is ManipulationDeltaEventArgs
                || e is ManipulationInertiaStartingEventArgs || e is ManipulationCompletedEventArgs)
                return C1PointerDeviceType.Touch;
            return C1PointerDeviceType.Mouse;
        }

        private static C1PointerDeviceType FromStylus(StylusDevice device)
        {
            if (device == null)
                return C1PointerDeviceType.Mouse;
            return device.TabletDevice != null && device.TabletDevice.Type == TabletDeviceType.Touch
                ? C1PointerDeviceType.Touch
                : C1PointerDeviceType.Pen;
        }

        /// <summary>
        /// Returns whether the routed event is handled; null counts as not handled.
        /// </summary>
        public static bool GetIsHandled(RoutedEventArgs e)
        {
            return e != null && e.Handled;
        }

        /// <summary>
        /// Marks the routed event handled or not; a null event is ignored.
        /// </summary>
        public static void SetIsHandled(RoutedEventArgs e, bool value)
        {
            if (e != null)
                e.Handled = value;
        }
    }
}
