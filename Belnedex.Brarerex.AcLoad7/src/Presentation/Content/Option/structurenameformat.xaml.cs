/*
 * Sets up the structure name format grid and resets its formats. init gives the grid one
 * column-header row titled 記号形式 and one 80-wide row-header column under the 種類 corner, then lets
 * C1FlexGridEx bind that row header to StructureName. The reset button takes the Option behind the
 * grid's ItemsSource binding, asks for confirmation, copies the nine name formats from a new
 * SettingInfo, and refreshes the grid.
 */
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.WPF.C1;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Shapes = System.Windows.Shapes;




namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Option
{
    /// <summary>
    /// StructureNameFormat.xaml の相互作用ロジック
    /// </summary>
    public partial class StructureNameFormat : UserControl
    {
        public StructureNameFormat()
        {
            InitializeComponent();
            init();
        }

        private void init()
        {
            var c1 = this.c1grdStructureNameFormat;
            // 行ヘッダの背景色
            c1.RowHeaderSelectedBackground = null;
            // 構築物形式名定義
            var top = c1.ColumnHeaders;    // 列ヘッダ
            top.Rows.Clear();
            top.Rows.Add(new Row());
            top[0, 0] = "記号形式";

            var left = c1.RowHeaders;    // 行ヘッダ
            left.Columns.Clear();
            left.Columns.Add(new Column());
            left.Columns[0].Width = new GridLength(80);
            c1.TopLeftCells[0, 0] = "種類";

            // 全般プロパティ 「構築物形式名」オプションは部材別構築物形式
            C1FlexGridEx c1Ex = new C1FlexGridEx(c1)
            {
                RowHeaderBinding = {
                    "StructureName", //0 構築物形式記号（種類）
                }
            };
            // Runs after the initializer has filled RowHeaderBinding, so the binding list is
            // complete when it runs.
            c1Ex.Initialize();
        }


        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The Option comes from this binding's DataItem, the source object the ItemsSource
            // binding reads from, not from the grid rows.
            BindingExpression bindingData =
                    c1grdStructureNameFormat.GetBindingExpression(C1.WPF.FlexGrid.C1FlexGrid.ItemsSourceProperty);
            // Check C1FlexGrid DataItem is null
            // Since this code is processed when the Load screen is closed
            if (bindingData == null || bindingData.DataItem == null)
            {
                return;
            }
            // Anything other than an Option lacks the format properties, so the reset stops here.
            if (!(bindingData.DataItem is Option))
            {
                return;
            }
            // すべての構造体記号形式の設定をリセットし、初期状態に戻します。
            if (System.Windows.MessageBox.Show("すべての構造体記号形式の設定をリセットし、初期状態に戻します。"
                , "", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            var opt = bindingData.DataItem as Option;
            // 正しくは初期値での上書きだが、リセットしたい項目が見つからなかったので、
            // 引数なしで初期化する
            var defaultInfo = new SettingInfo();
            // Only these nine format properties are reset; the other Option values are left as
            // they are.
            opt.GlassRoofNameFormat = defaultInfo.GlassRoofNameFormat;
            opt.GlassNameFormat = defaultInfo.GlassNameFormat;
            opt.OuterNameFormat = defaultInfo.OuterNameFormat;
            opt.RoofNameFormat = defaultInfo.RoofNameFormat;
            opt.PilotiNameFormat = defaultInfo.PilotiNameFormat;
            opt.InnerNameFormat = defaultInfo.InnerNameFormat;
            opt.CeilingOrFloorNameFormat = defaultInfo.CeilingOrFloorNameFormat;
            opt.GroundWallNameFormat = defaultInfo.GroundWallNameFormat;
            opt.GroundFloorNameFormat = defaultInfo.GroundFloorNameFormat;

            // UpdateTarget re-reads the source into ItemsSource so the grid shows the new formats,
            // Invalidate redraws it, and the first row is then selected.
            bindingData.UpdateTarget();
            c1grdStructureNameFormat.Invalidate();
            c1grdStructureNameFormat.SelectedIndex = 0;
        }
    }
}
