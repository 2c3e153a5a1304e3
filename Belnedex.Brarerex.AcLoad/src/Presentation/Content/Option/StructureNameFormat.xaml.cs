/*
 * Structure name format tab. Its FlexGrid has one column-header row labelled 記号形式 and one
 * row-header column labelled 種類, with row headers bound to StructureName. The reset button, after
 * a Yes answer, restores all nine name formats of the bound Option to the values of a new
 * SettingInfo. The Option is read from the DataItem of the grid's ItemsSource binding, not from
 * DataContext. The reset does nothing if that binding is missing or its source is not an Option.
 */
using System.Windows;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad.Model;
using Microsoft.Win32;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using AlriDex.WPF;
using AlriDex.DataUtility;
using AlriDex.WPF.C1;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using AlriDex.WPF.Bind;
using AlriDex.WPF.Control.C1;
using AlriDex.Common;
using System.Windows.Markup;
using System.Web.UI.WebControls;
using C1.WPF;
using C1.C1Preview;
using C1.WPF.FlexGrid;
using C1.WPF.FlexSheet;
using System.Web.Script.Services;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Option
{
    /// <summary>
    /// 構造体名称表タブ
    /// </summary>
    public partial class StructureNameFormat : UserControl
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public StructureNameFormat()
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            init();

            logger.Info(LogUtility.GetEndLog());
        }

        private void init()
        {
            logger.Info(LogUtility.GetStartLog());

            var c1Grid = c1grdStructureNameFormat;
            c1Grid.RowHeaderSelectedBackground = null;

            // 見出しの設定（大項目）
            var columnHeader = c1Grid.ColumnHeaders;
            // The headers are rebuilt as one column-header row and one row-header column 80 wide.
            columnHeader.Rows.Clear();
            columnHeader.Rows.Add(new Row());
            columnHeader[0, 0] = "記号形式";

            // 見出しの設定（小項目）
            var rowHeader = c1Grid.RowHeaders;
            rowHeader.Columns.Clear();
            rowHeader.Columns.Add(new Column());

            // 幅調節
            rowHeader.Columns[0].Width = new GridLength(80);

            // 左上
            var topLeftCells = c1Grid.TopLeftCells;
            topLeftCells[0, 0] = "種類";

            // The StructureName row-header binding is added to the helper before its Initialize
            // runs.
            var c1Ex = new C1FlexGridEx(c1Grid);
            c1Ex.RowHeaderBinding.Add("StructureName");
            c1Ex.Initialize();

            logger.Info(LogUtility.GetEndLog());
        }

        #region event
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            //DataContext取得
            var grdBiding = c1grdStructureNameFormat.GetBindingExpression(global::C1.WPF.FlexGrid.C1FlexGrid.ItemsSourceProperty);
            if (grdBiding == null || grdBiding.DataItem == null)
            {
                return;
            }
            //設定情報取得
            if (!(grdBiding.DataItem is Option))
                return;

            if (MessageBox.Show("すべての構造体記号形式の設定をリセットし、初期状態に戻します。", "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            var dc = grdBiding.DataItem as Option;
            // A new SettingInfo supplies the default values. Each of the nine format properties is
            // copied from it onto the Option.
            var setting = new SettingInfo();

            //バインドを初期化
            dc.GlassRoofNameFormat = setting.GlassRoofNameFormat;
            dc.GlassNameFormat = setting.GlassNameFormat;
            dc.OuterNameFormat = setting.OuterNameFormat;
            dc.RoofNameFormat = setting.RoofNameFormat;
            dc.PilotiNameFormat = setting.PilotiNameFormat;
            dc.InnerNameFormat = setting.InnerNameFormat;
            dc.CeilingOrFloorNameFormat = setting.CeilingOrFloorNameFormat;
            dc.GroundWallNameFormat = setting.GroundWallNameFormat;
            dc.GroundFloorNameFormat = setting.GroundFloorNameFormat;

            // UpdateTarget re-reads the bound Option into the grid's ItemsSource so the reset
            // values show. Invalidate then redraws the grid, and the first row is selected.
            grdBiding.UpdateTarget();

            c1grdStructureNameFormat.Invalidate();
            c1grdStructureNameFormat.SelectedIndex = 0;
        }
        #endregion
    }

}
