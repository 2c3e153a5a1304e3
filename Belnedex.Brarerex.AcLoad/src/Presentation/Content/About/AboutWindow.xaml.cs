/*
 * Shows the About window bound to the AboutBase it is given, or to a new empty AboutBase when none
 * is passed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.About
{
    /// <summary>
    /// AboutWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AboutWindow(AboutBase bindData = null)
        {

            // Set before InitializeComponent so the XAML bindings find this object while the
            // window loads.
            this.DataContext = bindData ?? new AboutBase();
            
            InitializeComponent();
        }
    }
}
