/*
 * Code-behind for the NaviArrow user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Main
{
	/// <summary>
	/// naviarrow.xaml の相互作用ロジック
	/// </summary>
	public partial class NaviArrow : UserControl
	{
		public NaviArrow()
		{
			InitializeComponent();
		}
	}
}
