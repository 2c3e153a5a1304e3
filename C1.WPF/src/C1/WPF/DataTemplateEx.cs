/*
 * Builds the visual tree a DataTemplate describes by calling its LoadContent method.
 */
using System.Windows;

namespace C1.WPF
{
    internal static class DataTemplateEx
    {
        public static DependencyObject CreateContent(this DataTemplate dataTemplate)
        {
            return dataTemplate.LoadContent();
        }
    }
}
