/*
 * Adds the slice attributes a pie animation scales, radius by default, to the animation options;
 * PieAnimator tests radius, thickness and offset as separate bits, and setting an unchanged value
 * raises no notification.
 */
using System.Windows;

namespace C1.Chart
{
    /// <summary>
    /// Specifies the options for pie animation.
    /// </summary>
    public class PieAnimationOptions : AnimationOptions
    {
        /// <summary>
        /// Slice attribute.
        /// </summary>
        private SliceAttribute _attribute = SliceAttribute.Radius;
        public SliceAttribute Attributes
        {
            get
            {
                return _attribute;
            }
            set
            {
                if (_attribute != value)
                {
                    _attribute = value;
                    OnPropertyChanged("Attributes");
                }
            }
        }
    }
}
