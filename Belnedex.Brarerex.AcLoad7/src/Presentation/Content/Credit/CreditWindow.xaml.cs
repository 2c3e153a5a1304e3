using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Credit
{
    /// <summary>
    /// Interaction logic for CreditWindow.xaml
    /// </summary>
    public partial class CreditWindow : Window
    {
        public CreditWindow(Credit bindData = null)
        {
            this.DataContext = bindData ?? new Credit(); 
            InitializeComponent();
        }
    }
}
