/*
 * Shows the about dialog, binding it to the given AboutBase or, when none is passed, to a new
 * default instance.
 */
using System.Windows;
using System.Windows.Controls;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.About
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow(AboutBase bindData = null)
        {
            this.DataContext = bindData ?? new AboutBase();
            InitializeComponent();
        }
    }
}
