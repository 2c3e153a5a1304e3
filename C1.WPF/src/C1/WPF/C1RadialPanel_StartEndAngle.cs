/*
 * Wraps the panel's sweep bounds and rotation switch as instance dependency properties. Each
 * change callback requests a new measure when the value differs, so the following layout pass
 * re-runs ArrangeItems with the new setting.
 */
using System.Windows;

namespace C1.WPF
{
    public partial class C1RadialPanel
    {
        public double StartAngle
        {
            get
            {
                return (double)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }

        /// <summary>
        /// StartAngle may exceed EndAngle, since arrange swaps them; equal bounds are laid out as a
        /// full circle.
        /// </summary>
        private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as C1RadialPanel;
            double angleOld = (double)e.OldValue;
            if ((double)e.NewValue != angleOld)
            {
                p.InvalidateMeasure();
            }
        }

        /// <summary>
        /// The default 360 together with a StartAngle of 0 spreads slots over the whole circle.
        /// </summary>
        public double EndAngle
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }

        private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as C1RadialPanel;
            double angleOld = (double)e.OldValue;
            if ((double)e.NewValue != angleOld)
            {
                p.InvalidateMeasure();
            }
        }

        /// <summary>
        /// True turns each child about the panel centre to its angle; false places children
        /// unrotated at half radius.
        /// </summary>
        public bool RotateChildren
        {
            get
            {
                return (bool)GetValue(RotateChildrenProperty);
            }
            set
            {
                SetValue(RotateChildrenProperty, value);
            }
        }

        private static void OnRotateChildrenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as C1RadialPanel;
            bool rotate = (bool)e.OldValue;
            if ((bool)e.NewValue != rotate)
            {
                p.InvalidateMeasure();
            }
        }
    }
}
