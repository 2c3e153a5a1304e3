using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace C1.WPF
{
    /// <summary>
    /// <see cref="DependencyProperty"/> description.
    /// </summary>
    public partial class C1RangeSlider
    {


        #region public

        /// <summary>
        /// Identifies the <see cref="Maximum">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Identifies the <see cref="Minimum">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Identifies the <see cref="LowerValue">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty;

        /// <summary>
        /// Identifies the <see cref="UpperValue">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty UpperValueProperty;

        /// <summary>
        /// Identifies the <see cref="ValueChange">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty ValueChangeProperty;

        /// <summary>
        /// Identifies the <see cref="Delay">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty DelayProperty;

        /// <summary>
        /// Identifies the <see cref="Interval">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty;

        /// <summary>
        /// Identifies the <see cref="Orientation">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Identifies the <see cref="SmallValueChange">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty SmallValueChangeProperty;

        /// <summary>
        /// Identifies the <see cref="RangeSliderBarVisibility">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty RangeSliderBarVisibilityProperty;

        /// <summary>
        /// Identifies the <see cref="ScrollBehavior">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty ScrollBehaviorProperty;

		#endregion public
		#region internal
        internal static readonly DependencyProperty ForceMouseOverProperty;
		
        public static readonly DependencyProperty IsFocusedProperty;
        #endregion internal
        #region validation

        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty;

        /// <summary>
        /// Identifies the <see cref="MouseOverBrush">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty;

        /// <summary>
        /// Identifies the <see cref="PressedBrush">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty;

        /// <summary>
        /// Identifies the <see cref="FocusBrush">dependency property</see>.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty;

        #endregion validation
    }
}
