/*
 * Lets touch drags scroll a ScrollViewer. Setting the attached TouchBehavior property gives a
 * viewer an instance, which finds the viewer's content and watches that content's LayoutUpdated
 * event. It waits for Loaded, or for an ItemsPresenter's first child, when the content is not
 * ready yet. Each time the viewer turns scrollable a C1DragHelper is created on the content; when
 * it stops being scrollable, the helper is finalized. The helper's events cancel non-touch drags,
 * record the starting offsets and direction, and scroll to those offsets minus the cumulative
 * translation. Replacing the behavior or changing HasInertia tears this down and searches again.
 */
#nullable disable

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using C1.WPF;

namespace C1.WPF
{
    /// <summary>
    /// Enables touch-manipulation interactions with a <see cref="ScrollViewer"/>.
    /// </summary>
    public class ScrollViewerTouchBehavior : FrameworkElement
    {
        /// <summary>
        /// Identifies the <see cref="TouchBehavior"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TouchBehaviorProperty = DependencyProperty.RegisterAttached("TouchBehavior", typeof(ScrollViewerTouchBehavior), typeof(ScrollViewerTouchBehavior), new PropertyMetadata(null, new PropertyChangedCallback(OnTouchBehaviorChanged)));
        /// <summary>
        /// Identifies the <see cref="HasInertia"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasInertiaProperty = DependencyProperty.Register("HasInertia", typeof(bool), typeof(ScrollViewerTouchBehavior), new PropertyMetadata(true, new PropertyChangedCallback(OnHasInertiaChanged)));
        /// <summary>
        /// Identifies the <see cref="PanningDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanningDirectionProperty = DependencyProperty.Register("PanningDirection", typeof(Orientation), typeof(ScrollViewerTouchBehavior), new PropertyMetadata(Orientation.Vertical));
        /// <summary>
        /// Identifies the <see cref="IgnoreSwipe"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IgnoreSwipeProperty = DependencyProperty.Register("IgnoreSwipe", typeof(bool), typeof(ScrollViewerTouchBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Gets the <see cref="C1.WPF.ScrollViewerTouchBehavior"/> of a specified <see cref="ScrollViewer"/>.
        /// </summary>
        /// <param name="scrollViewer">
        ///  The <see cref="ScrollViewer"/> to get the effect from.
        /// </param>
        /// <returns>
        ///  The <see cref="C1.WPF.ScrollViewerTouchBehavior"/>.
        /// </returns>
        public static ScrollViewerTouchBehavior GetTouchBehavior(ScrollViewer scrollViewer)
        {
            return (ScrollViewerTouchBehavior)scrollViewer.GetValue(TouchBehaviorProperty);
        }

        /// <summary>
        /// Sets the <see cref="C1.WPF.ScrollViewerTouchBehavior"/> of a specified <see cref="ScrollViewer"/>.
        /// </summary>
        /// <param name="scrollViewer">
        ///  The <see cref="ScrollViewer"/> to set the effect on.
        /// </param>
        /// <param name="value">
        ///  The <see cref="C1.WPF.ScrollViewerTouchBehavior"/>.
        /// </param>
        public static void SetTouchBehavior(ScrollViewer scrollViewer, ScrollViewerTouchBehavior value)
        {
            scrollViewer.SetValue(TouchBehaviorProperty, value);
        }

        /// <summary>
        /// Exists only after the viewer has been seen scrollable; it is finalized, not cleared,
        /// when scrolling stops.
        /// </summary>
        private C1DragHelper _helper;
        /// <summary>
        /// Offsets captured when a drag starts; each delta is applied to these rather than to the
        /// current offsets, because the translation it carries is cumulative.
        /// </summary>
        private double _originalHorizontalOffset;
        private double _originalVerticalOffset;
        /// <summary>
        /// True when the content implements IScrollInfo, in which case OnDragDelta rescales the
        /// vertical translation.
        /// </summary>
        private bool _scrollableByTranslate;
        /// <summary>
        /// Last scrollable state seen, so a helper is created or finalized only when that state
        /// changes.
        /// </summary>
        private bool _fireDrag;
        private FrameworkElement _content;
        /// <summary>
        /// Passed to each C1DragHelper created below, right after the helper mode.
        /// </summary>
        internal const double GESTURE_THRESHOLD = 20;

        private void Element_Loaded(object sender, RoutedEventArgs e)
        {
            LookForScrollableContent();
        }

        /// <summary>
        /// Direction reported when the current drag started; IsOppositeSwipe reads it for every
        /// delta of that drag.
        /// </summary>
        private C1DragDirection DragDirection;

        /// <summary>
        /// Specifies whether or not to have the inertia behavior after panning.
        /// </summary>
        public bool HasInertia
        {
            get
            {
                return (bool)GetValue(HasInertiaProperty);
            }
            set
            {
                SetValue(HasInertiaProperty, value);
            }
        }

        /// <summary>
        /// Specifies the panning direction of the targeted <see cref="System.Windows.Controls.ScrollViewer"/>.
        /// </summary>
        public Orientation PanningDirection
        {
            get
            {
                return (Orientation)GetValue(PanningDirectionProperty);
            }
            set
            {
                SetValue(PanningDirectionProperty, value);
            }
        }

        /// <summary>
        /// Ignore swipe in opposite direction.
        /// </summary>
        public bool IgnoreSwipe
        {
            get
            {
                return (bool)GetValue(IgnoreSwipeProperty);
            }
            set
            {
                SetValue(IgnoreSwipeProperty, value);
            }
        }


        /// <summary>
        /// Set by OnTouchBehaviorChanged to the viewer the behavior is attached to; the content
        /// search and all scrolling go through it.
        /// </summary>
        private ScrollViewer ScrollViewer
        {
            get;
            set;
        }

        private void LookForScrollableContent()
        {
            // The content is not available yet, so the search is retried from the viewer's Loaded
            // event.
            if (ScrollViewer.Content == null)
            {
                ScrollViewer.Loaded += new RoutedEventHandler(Element_Loaded);
                return;
            }

            FrameworkElement fe = ScrollViewer.Content as FrameworkElement;

            //need to loop to get the actual template content
            if (ScrollViewer.Content is ItemsPresenter ip)
            {
                fe = ip.GetChildren<FrameworkElement>().FirstOrDefault();
                if (fe == null)
                    ip.LayoutUpdated += Ip_LayoutUpdated;
            }

            if (fe != null)
                SetScrollViewerContent(fe);
        }

        private void Ip_LayoutUpdated(object sender, EventArgs e)
        {
            var ip = ScrollViewer.Content as ItemsPresenter;
            if (ip != null)
            {
                var fe = ip.GetChildren<FrameworkElement>().FirstOrDefault();
                if (fe != null)
                {
                    // The handler unsubscribes as soon as a child is found, so the retry stops
                    // after the first successful pass.
                    ip.LayoutUpdated -= Ip_LayoutUpdated;
                    SetScrollViewerContent(fe);
                }
            }
        }

        private void SetScrollViewerContent(FrameworkElement fe)
        {
            // IScrollInfo content scrolls itself and may report offsets in its own units rather
            // than pixels, which OnDragDelta compensates for.
            _scrollableByTranslate = fe is IScrollInfo;

            _content = fe;
            _content.LayoutUpdated += Fe_LayoutUpdated;
        }

        private void Fe_LayoutUpdated(object sender, EventArgs e)
        {
            // Only changes of scrollability act. _fireDrag starts false, so the first change
            // always creates _helper, and the else branch can run only after that.
            var isScrollable = ScrollViewer.ScrollableWidth > 0 || ScrollViewer.ScrollableHeight > 0;
            if (_fireDrag != isScrollable)
            {
                _fireDrag = isScrollable;
                if (isScrollable)
                {
                    // By default drags on both axes are tracked; with IgnoreSwipe only the
                    // PanningDirection axis is tracked, and HasInertia adds inertia. These values
                    // are read only when a helper is built, so later IgnoreSwipe or
                    // PanningDirection changes reach the mode only with a new helper.
                    var helperMode = C1DragHelperMode.TranslateX | C1DragHelperMode.TranslateY | C1DragHelperMode.TranslateRailX | C1DragHelperMode.TranslateRailY;
                    if (IgnoreSwipe)
                    {
                        if (PanningDirection == Orientation.Vertical)
                            helperMode = C1DragHelperMode.TranslateY | C1DragHelperMode.TranslateRailY;
                        else
                            helperMode = C1DragHelperMode.TranslateX | C1DragHelperMode.TranslateRailX;
                    }
                    if (HasInertia)
                        helperMode |= C1DragHelperMode.Inertia;

                    _helper = new C1DragHelper(_content, helperMode, GESTURE_THRESHOLD, false, true, false, false);
                    _helper.DragStarting += OnDragStarting;
                    _helper.DragStarted += OnDragStarted;
                    _helper.DragDelta += OnDragDelta;
                }
                else
                    _helper.FinalizeHelper();
            }
        }

        /// <summary>
        /// Finalizes the helper and resets _fireDrag, so the next scrollable layout pass builds a
        /// fresh helper. It also removes both LayoutUpdated handlers.
        /// </summary>
        private void FinalizeScrollViewerViewer()
        {
            if (_helper != null)
                _helper.FinalizeHelper();
            _fireDrag = false;

            if (ScrollViewer != null)
            {
                var ip = ScrollViewer.Content as ItemsPresenter;
                if (ip != null)
                    ip.LayoutUpdated -= Ip_LayoutUpdated;
            }

            if (_content != null)
                _content.LayoutUpdated -= Fe_LayoutUpdated;
        }

        private void OnDragStarting(object sender, C1DragStartingEventArgs e)
        {
            // Only touch drags scroll; any other pointer type is cancelled before the drag starts.
            if (e.PointerDeviceType != C1PointerDeviceType.Touch)
                e.Cancel = true;
        }

        private void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            DragDirection = e.Direction;
            _originalHorizontalOffset = ScrollViewer.HorizontalOffset;
            _originalVerticalOffset = ScrollViewer.VerticalOffset;
        }

        private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            if (e.PointerDeviceType == C1PointerDeviceType.Touch && ScrollViewer != null)
            {
                // With IgnoreSwipe set, deltas from a drag that started across the
                // PanningDirection are dropped.
                if(!IgnoreSwipe || !IsOppositeSwipe)
                {
                    if (_scrollableByTranslate)
                    {
                        if (ScrollViewer.ActualWidth > 0 && ScrollViewer.ActualHeight > 0)
                        {
                            // For IScrollInfo content, the vertical translation is divided by
                            // ActualHeight / ViewportHeight to convert pixels into viewport units.
                            // Example: a 400-pixel-high viewer with ViewportHeight 10 gives m =
                            // 40, so an 80-pixel drag moves the offset by 2. The horizontal
                            // translation is applied unscaled.
                            var m = (ScrollViewer.ActualHeight / ScrollViewer.ViewportHeight);
                            ScrollViewer.ScrollToHorizontalOffset(_originalHorizontalOffset - e.CumulativeTranslation.X);
                            ScrollViewer.ScrollToVerticalOffset(_originalVerticalOffset - e.CumulativeTranslation.Y / m);
                        }
                    }
                    else
                    {
                        // Other content scrolls in pixels, so the translation is subtracted
                        // directly; dragging down (positive Y) lowers the offset, so the content
                        // follows the finger.
                        ScrollViewer.ScrollToHorizontalOffset(_originalHorizontalOffset - e.CumulativeTranslation.X);
                        ScrollViewer.ScrollToVerticalOffset(_originalVerticalOffset - e.CumulativeTranslation.Y);
                    }
                }
            }
        }

        private bool IsOppositeSwipe
        {
            // A drag counts as opposite when its starting direction is the axis other than
            // PanningDirection.
            get { return (PanningDirection == Orientation.Vertical && DragDirection == C1DragDirection.Horizontal) || (PanningDirection == Orientation.Horizontal && DragDirection == C1DragDirection.Vertical); }
        }

        private static void OnTouchBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The previous instance is detached from its content before the new instance is given
            // the viewer and starts its search.
            if (e.OldValue != null)
            {
                ScrollViewerTouchBehavior ev = (ScrollViewerTouchBehavior)e.OldValue;
                ev.FinalizeScrollViewerViewer();
                ev.ScrollViewer = d as ScrollViewer;
            }
            if (e.NewValue != null)
            {
                ScrollViewerTouchBehavior ev = (ScrollViewerTouchBehavior)e.NewValue;
                ev.ScrollViewer = d as ScrollViewer;
                ev.LookForScrollableContent();
            }
        }

        private static void OnHasInertiaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = d as ScrollViewerTouchBehavior;
            // Finalizing and searching again is how a HasInertia change reaches the helper mode.
            // An instance that is not attached needs nothing, because the mode is read when a
            // helper is created.
            if (t.ScrollViewer != null)
            {
                t.FinalizeScrollViewerViewer();
                t.LookForScrollableContent();
            }
        }
    }
}
