#nullable disable

using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// A ContentPresenter that displays shape content in a small space.
    /// </summary>
    [ContentProperty("Content")]
    public class SmallShapePresenter : ContentPresenter
    {
        /// <summary>
        /// When overridden in a derived class, measures the size in layout 
        /// required for child elements and determines a size for the 
        /// <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent can give to the child. 
        /// This is soft constraint. Child can return whatever size it want and parent will deal with it.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Measuring the content with zero space makes this presenter ask for no layout room.
            // The shape is then drawn within whatever size the parent arranges.
            return base.MeasureOverride(new Size(0, 0));
        }
    }
}
