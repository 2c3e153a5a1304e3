/*
 * A user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;

using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Core;
using Belnedex.Brarerex.AcLoad.Common.Model;
using C1.WPF.FlexGrid;
using Microsoft.Win32;

namespace Belnedex.Brarerex.AcLoad.Main
{
    /// <summary>
    /// NaviArrow.xaml の相互作用ロジック
    /// </summary>
    public partial class NaviArrow : UserControl
    {
        public NaviArrow()
        {
            InitializeComponent();
        }
    }
}
