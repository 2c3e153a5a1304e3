using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Represents class for round layout.
    /// </summary>
    public sealed class C1LayoutRounder : ContentPresenter
    {
        /// <summary>
        /// Content measurement.
        /// </summary>
        /// <param name="constraint">
        /// Constraint size.
        /// </param>
        /// <returns>
        /// The computed desired Size.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            Size nonRoundedDesired = base.MeasureOverride(constraint);
            // Rounds the desired size up to whole units so content is not clipped or blurred by
            // fractional sizes, but never goes past the constraint: a desired width of 10.2 with a
            // constraint of 10.5 gives 10.5, not 11. An infinite constraint leaves the ceiling
            // unchanged.
            nonRoundedDesired.Width = Math.Min(constraint.Width, Math.Ceiling(nonRoundedDesired.Width));
            nonRoundedDesired.Height = Math.Min(constraint.Height, Math.Ceiling(nonRoundedDesired.Height));
            return (nonRoundedDesired);
        }
    }
}
