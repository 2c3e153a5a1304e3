/*
 * Builds WPF storyboards that hide or reveal a FrameworkElement with one of several visual
 * effects, picked by an AnimationType value. Both public methods check for a null element and map
 * the effect kind to a private builder, passing true for the hiding direction and false for the
 * revealing one. Each builder creates a new Storyboard whose child animations all start together,
 * using opacity, a clip rectangle or a translate offset. Many builders replace the element's Clip
 * or RenderTransform first, because their property paths only resolve against the types they
 * install. No target element is set on the animations, so the caller supplies it when it starts
 * the storyboard.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Creates a new, unstarted Storyboard on every call, so each effect starts from the element's
    /// state and size at the moment it is requested.
    /// </summary>
    internal class StoryboardAnimationFactory : IAnimationFactory
    {
        /// <summary>
        /// Returns a storyboard that hides the element: opacity, clip or offset goes from the
        /// normal state to the hidden one. It returns null for a null element, for
        /// AnimationType.None and for any value not listed, so callers must handle a null result.
        /// </summary>
        public Storyboard GetForwardAnimation(FrameworkElement element, AnimationType effectKind)
        {
            if (element == null)
            {
                return null;
            }

            switch (effectKind)
            {
                case AnimationType.None:
                    {
                        return null;
                    }

                case AnimationType.Fade:
                    {
                        return getFadeAnimation(element, true);
                    }

                case AnimationType.Scroll:
                    {
                        return getScrollAnimation(element, true);
                    }

                case AnimationType.Blind:
                    {
                        return getBlindAnimation(element, true);
                    }

                case AnimationType.Bounce:
                    {
                        return getBounceAnimation(element, true);
                    }

                case AnimationType.Clip:
                    {
                        return getClipAnimation(element, true);
                    }

                case AnimationType.Drop:
                    {
                        return getDropAnimation(element, true);
                    }

                case AnimationType.Fold:
                    {
                        return getFoldAnimation(element, true);
                    }

                case AnimationType.Puff:
                    {
                        return getPuffAnimation(element, true);
                    }

                case AnimationType.Pulsate:
                    {
                        return getPulsateAnimation(element, true);
                    }

                case AnimationType.Scale:
                    {
                        return getScaleAnimation(element, true);
                    }

                case AnimationType.Shake:
                    {
                        return getShakeAnimation(element, true);
                    }

                // Any AnimationType value not listed above, including an out-of-range cast, yields
                // no animation instead of an exception.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirror of GetForwardAnimation with isFrom set to false, so each effect runs from its
        /// hidden state back to the normal state. The null element, None and unlisted cases also
        /// return null here.
        /// </summary>
        public Storyboard GetBackwardAnimation(FrameworkElement element, AnimationType effectKind)
        {
            if (element == null)
            {
                return null;
            }

            switch (effectKind)
            {
                case AnimationType.None:
                    {
                        return null;
                    }

                case AnimationType.Fade:
                    {
                        return getFadeAnimation(element, false);
                    }

                case AnimationType.Scroll:
                    {
                        return getScrollAnimation(element, false);
                    }

                case AnimationType.Blind:
                    {
                        return getBlindAnimation(element, false);
                    }

                case AnimationType.Bounce:
                    {
                        return getBounceAnimation(element, false);
                    }

                case AnimationType.Clip:
                    {
                        return getClipAnimation(element, false);
                    }

                case AnimationType.Drop:
                    {
                        return getDropAnimation(element, false);
                    }

                case AnimationType.Fold:
                    {
                        return getFoldAnimation(element, false);
                    }

                case AnimationType.Puff:
                    {
                        return getPuffAnimation(element, false);
                    }

                case AnimationType.Pulsate:
                    {
                        return getPulsateAnimation(element, false);
                    }

                case AnimationType.Scale:
                    {
                        return getScaleAnimation(element, false);
                    }

                case AnimationType.Shake:
                    {
                        return getShakeAnimation(element, false);
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Animates only opacity, over 0.25 s instead of the 0.5 s most other effects use. The
        /// element is not changed until the storyboard runs.
        /// </summary>
        private Storyboard getFadeAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.25);

            var a1 = new DoubleAnimation();
            // isFrom true means hiding (1 to 0); false means revealing (0 to 1).
            if (isFrom)
            {
                a1.From = 1.0;
                a1.To = 0.0;
            }
            else
            {
                a1.From = 0.0;
                a1.To = 1.0;
            }

            a1.Duration = duration;

            storyboard.Children.Add(a1);
            // Binds to the dependency property directly, so it needs no transform or clip on the
            // element.
            Storyboard.SetTargetProperty(a1, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Wipes the element horizontally by animating its clip rectangle, while fading opacity in
        /// step with it.
        /// </summary>
        private Storyboard getScrollAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            a1.Duration = duration;

            var a2 = new DoubleAnimation();
            a2.Duration = duration;

            storyboard.Children.Add(a1);
            storyboard.Children.Add(a2);

            // With W=200, H=100 and isFrom true, the clip goes from (0,0,200,100) to
            // (200,0,0,100). RectAnimation interpolates each component, so at the halfway point it
            // is (100,0,100,100), leaving only the right half visible.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.To = new Rect(element.ActualWidth, 0, 0, element.ActualHeight);
                a2.From = 1;
                a2.To = 0;
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(element.ActualWidth, 0, 0, element.ActualHeight);
                a2.From = 0;
                a2.To = 1;
            }
            // Replaces any existing Clip on the element with a full-size rectangle. The
            // "Clip.Rect" path below only resolves because Clip is now a RectangleGeometry.
            // ActualWidth and ActualHeight are read now, so an element with no layout yet gets
            // zero-sized rectangles.
            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;

            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));
            Storyboard.SetTargetProperty(a2, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Collapses or expands the clip vertically toward the top edge, with a matching opacity
        /// fade.
        /// </summary>
        private Storyboard getBlindAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            a1.Duration = duration;

            var a2 = new DoubleAnimation();
            a2.Duration = duration;

            storyboard.Children.Add(a1);
            storyboard.Children.Add(a2);

            // Only the clip height changes: for H=100, the height halves to 50 at the midpoint of
            // the hide while the top edge stays fixed.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.To = new Rect(0, 0, element.ActualWidth, 0);
                a2.From = 1;
                a2.To = 0;
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(0, 0, element.ActualWidth, 0);
                a2.From = 0;
                a2.To = 1;
            }

            // Overwrites any Clip the element already had, for the same path-resolution reason as
            // in the scroll effect.
            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;

            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));
            Storyboard.SetTargetProperty(a2, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Fades opacity while the element bounces vertically via a TranslateTransform with a
        /// BounceEase.
        /// </summary>
        private Storyboard getBounceAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new DoubleAnimation();
            a1.Duration = duration;

            // A new TranslateTransform replaces any existing RenderTransform, so the
            // "RenderTransform.Y" path resolves and any previous offset or scale on the element is
            // lost.
            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            // Two bounces at bounciness 1.0 give the vertical offset its springy motion. The
            // opacity animation has no easing, so it stays linear.
            var ease = new BounceEase();
            ease.Bounces = 2;
            ease.Bounciness = 1.0;

            anim.EasingFunction = ease;

            if (isFrom)
            {
                a1.From = 1;
                a1.To = 0;
                // No From is set when hiding, so the offset starts from the transform's current Y.
                // That is 0 for the transform just installed, so it travels from 0 up to -15.
                anim.To = -15;
            }
            else
            {
                a1.From = 0;
                a1.To = 1;
                anim.From = -15;
                anim.To = 0;
            }

            anim.Duration = duration;

            // Both children share the same 0.5 s duration and start together, so their order in
            // Children does not affect timing.
            storyboard.Children.Add(anim);
            storyboard.Children.Add(a1);

            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Y"));
            Storyboard.SetTargetProperty(a1, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Collapses the clip height toward the top while sliding the element 50 units down. It
        /// does not animate opacity.
        /// </summary>
        private Storyboard getClipAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            a1.Duration = duration;

            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            anim.Duration = duration;

            storyboard.Children.Add(a1);
            storyboard.Children.Add(anim);

            // Hiding: for H=100, at the midpoint the clip is (0,0,W,50) and Y is 25. Revealing
            // runs the same values backwards.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.To = new Rect(0, 0, element.ActualWidth, 0);
                anim.From = 0;
                anim.To = 50;
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(0, 0, element.ActualWidth, 0);
                anim.To = 0;
                anim.From = 50;
            }

            // The clip is installed after the RenderTransform. Both must be in place before the
            // storyboard starts so that "Clip.Rect" and "RenderTransform.Y" can resolve.
            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;
            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));

            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Y"));

            return storyboard;
        }

        /// <summary>
        /// Uses the same horizontal clip wipe as the scroll effect, but pairs it with a 50-unit
        /// shift to the left on the X axis instead of an opacity fade.
        /// </summary>
        private Storyboard getDropAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            a1.Duration = duration;

            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            anim.Duration = duration;

            storyboard.Children.Add(a1);
            storyboard.Children.Add(anim);

            // Hiding: the clip's left edge moves right toward W while X goes from 0 to -50.
            // Revealing starts from the narrow clip at x=W with X at -50.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.To = new Rect(element.ActualWidth, 0, 0, element.ActualHeight);
                anim.From = 0;
                anim.To = -50;
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(element.ActualWidth, 0, 0, element.ActualHeight);
                anim.To = 0;
                anim.From = -50;
            }

            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;
            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));

            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.X"));

            return storyboard;
        }

        /// <summary>
        /// Shrinks the clip toward the top-left corner by animating width and height together. It
        /// uses no opacity or transform animation.
        /// </summary>
        private Storyboard getFoldAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            a1.Duration = duration;

            storyboard.Children.Add(a1);

            // Hiding goes to an empty (0,0,0,0) rectangle. For a 200×100 element, at the midpoint
            // the clip is (0,0,100,50), a quarter of the area.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.To = new Rect(0, 0, 0, 0);
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(0, 0, 0, 0);
            }

            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;

            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));

            return storyboard;
        }

        /// <summary>
        /// Moves the element 15 units up and 15 units left while fading it. Unlike most other
        /// effects, it does not change the element's Clip.
        /// </summary>
        private Storyboard getPuffAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);


            // Replacing RenderTransform is required for both "RenderTransform.X" and
            // "RenderTransform.Y" paths to resolve against this TranslateTransform.
            var transform = new TranslateTransform();
            element.RenderTransform = transform;

            var anim = new DoubleAnimation();
            var anim2 = new DoubleAnimation();
            var anim3 = new DoubleAnimation();

            anim.Duration = duration;
            anim2.Duration = duration;
            anim3.Duration = duration;

            storyboard.Children.Add(anim);
            storyboard.Children.Add(anim2);
            storyboard.Children.Add(anim3);

            // The offsets move together, so the element travels diagonally: at the midpoint of
            // hiding it sits at (-7.5, -7.5) with opacity 0.5.
            if (isFrom)
            {
                anim.From = 0;
                anim.To = -15;
                anim2.From = 0;
                anim2.To = -15;
                anim3.From = 1;
                anim3.To = 0;
            }
            else
            {
                anim.To = 0;
                anim.From = -15;
                anim2.To = 0;
                anim2.From = -15;
                anim3.To = 1;
                anim3.From = 0;
            }

            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Y"));
            Storyboard.SetTargetProperty(anim2, new PropertyPath("RenderTransform.X"));
            Storyboard.SetTargetProperty(anim3, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Makes a small vertical jitter with a six-bounce ease while fading opacity over 0.5 s.
        /// </summary>
        private Storyboard getPulsateAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new DoubleAnimation();
            a1.Duration = duration;
            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            // More bounces over the same duration give quicker oscillations than the bounce
            // effect, which uses two bounces.
            var ease = new BounceEase();
            ease.Bounces = 6;
            ease.Bounciness = 1;

            anim.EasingFunction = ease;


            // Hiding moves Y from -2 to 2, a 4-unit range. Revealing goes from 2 back to 0, so the
            // element ends at its rest position.
            if (isFrom)
            {
                a1.From = 1;
                a1.To = 0;
                anim.From = -2;
                anim.To = 2;
            }
            else
            {
                a1.To = 1;
                a1.From = 0;
                anim.To = 0;
                anim.From = 2;
            }

            anim.Duration = duration;

            storyboard.Children.Add(anim);
            storyboard.Children.Add(a1);

            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Y"));
            Storyboard.SetTargetProperty(a1, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Combines a clip rectangle sliding toward the bottom-right, a 15-unit diagonal shift down
        /// and right, and an opacity fade, all over 0.5 s.
        /// </summary>
        private Storyboard getScaleAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.5);

            var a1 = new RectAnimation();
            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            var anim2 = new DoubleAnimation();
            var anim3 = new DoubleAnimation();

            a1.Duration = duration;
            anim.Duration = duration;
            anim2.Duration = duration;
            anim3.Duration = duration;

            storyboard.Children.Add(anim);
            storyboard.Children.Add(anim2);
            storyboard.Children.Add(anim3);
            storyboard.Children.Add(a1);

            // All four animations run in parallel, so their order in Children only affects
            // enumeration, not timing.
            if (isFrom)
            {
                a1.From = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                // The clip keeps its W×H size and its origin moves from (0,0) to (W,H). For
                // 200×100, at the midpoint it is (100,50,200,100), so only the bottom-right
                // quarter of the element stays visible.
                a1.To = new Rect(element.ActualWidth, element.ActualHeight, element.ActualWidth, element.ActualHeight);
                anim.From = 0;
                anim.To = 15;
                anim2.From = 0;
                anim2.To = 15;
                anim3.From = 1;
                anim3.To = 0;
            }
            else
            {
                a1.To = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
                a1.From = new Rect(element.ActualWidth, element.ActualHeight, element.ActualWidth, element.ActualHeight);
                anim.To = 0;
                anim.From = 15;
                anim2.To = 0;
                anim2.From = 15;
                anim3.To = 1;
                anim3.From = 0;
            }

            // The full-size clip is set here. Its Rect is then driven entirely by a1 once the
            // storyboard runs.
            System.Windows.Media.RectangleGeometry mask = new System.Windows.Media.RectangleGeometry();
            mask.Rect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            element.Clip = mask;

            Storyboard.SetTargetProperty(a1, new PropertyPath("Clip.Rect"));
            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Y"));
            Storyboard.SetTargetProperty(anim2, new PropertyPath("RenderTransform.X"));
            Storyboard.SetTargetProperty(anim3, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

        /// <summary>
        /// Shakes the element horizontally with a four-bounce ease while fading opacity. Like the
        /// fade effect, it lasts 0.25 s.
        /// </summary>
        private Storyboard getShakeAnimation(FrameworkElement element, bool isFrom)
        {
            var storyboard = new Storyboard();
            var duration = System.TimeSpan.FromSeconds(0.25);

            var a1 = new DoubleAnimation();
            a1.Duration = duration;
            var transform = new TranslateTransform();
            element.RenderTransform = transform;
            var anim = new DoubleAnimation();
            // Four bounces packed into 0.25 s give a fast side-to-side motion, unlike the vertical
            // motion in the bounce and pulsate effects.
            var ease = new BounceEase();
            ease.Bounces = 4;
            ease.Bounciness = 1;

            anim.EasingFunction = ease;

            if (isFrom)
            {
                a1.From = 1;
                a1.To = 0;
                anim.To = -15;
            }
            else
            {
                a1.From = 0;
                a1.To = 1;
                anim.From = -15;
                anim.To = 0;
            }

            anim.Duration = duration;

            storyboard.Children.Add(anim);
            storyboard.Children.Add(a1);

            // This effect targets X instead of Y. When hiding, no From is set, so X starts from
            // the new transform's 0 and goes to -15.
            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.X"));
            Storyboard.SetTargetProperty(a1, new PropertyPath(UIElement.OpacityProperty));

            return storyboard;
        }

    }
}
