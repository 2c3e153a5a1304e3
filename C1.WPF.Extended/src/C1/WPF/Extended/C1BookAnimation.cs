using System.Windows;
using System.Windows.Media.Animation;

namespace C1.WPF.Extended
{
    // Animation mode
    public enum AnimationMode
    {
        // continuous animation
        /// <summary>
        /// represents continuous animation.
        /// </summary>
        Continuous,

        // animation synchronized with current turning page animation
        /// <summary>
        /// represents animation synchronized with current turning page animation.
        /// </summary>
        Synchronous
    }

    // Animated pages
    public enum BookZone
    {
        /// <summary>
        /// Out is the first member, so a default BookZone value means no zone is affected.
        /// </summary>
        Out, // nothing changes

        // left page
        /// <summary>
        /// represents the left buttom of component.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// represents the left top of component.
        /// </summary>
        TopLeft,

        // animated page
        /// <summary>
        /// represents the center of component.
        /// </summary>
        Center,

        // right page
        /// <summary>
        /// represents the right top of component.
        /// </summary>
        TopRight,
        /// <summary>
        /// represents the right buttom of component.
        /// </summary>
        BottomRight
    }

    // Animation direction
    public enum AnimationOrigin
    {
        /// <summary>
        /// First and End give the direction an animation runs from.
        /// </summary>
        First,
        End
    }

    // Animation kind
    public enum AnimationType
    {
        /// <summary>
        /// None is the first member, so a default AnimationType value means no animation.
        /// </summary>
        None,
        Fade,
        Scroll,
        Blind,
        Bounce,
        Clip,
        Drop,
        Fold,
        Puff,
        Pulsate,
        Scale,
        Shake
    }

    // Animation representation
    public interface IAnimationFactory
    {
        // Get animation for forward direction
        Storyboard GetForwardAnimation(FrameworkElement target, AnimationType animationType);

        // Get animation for backward direction
        Storyboard GetBackwardAnimation(FrameworkElement target, AnimationType animationType);
    }

}
