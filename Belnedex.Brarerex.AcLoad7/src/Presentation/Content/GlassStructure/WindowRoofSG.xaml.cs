/*
 * Holds an SG grid with one column per summer calculation time: 9, 12, 14 and 16 o'clock. The grid
 * can be edited only while DirectInputSG is true. Init builds the grid's two header rows, wraps
 * the grid in C1FlexGridEx, and then applies the current DirectInputSG value directly. The
 * property callback reruns the same enable logic on later changes. The sibling size grid reads the
 * same flag inverted, so the two grids are not meant to be editable together.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using C1.WPF.FlexGrid;

using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Common;

using AlriDex.Common.Logging;




namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WindowRoofSG.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoofSG : ContentUserControl
    {
        //-------------------------
        // ログ
        //-------------------------
        AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger =
            CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region 定数
        /// <summary>
        /// Each value is a column index, so the order must match the four Column elements in the
        /// XAML. Columns run one per calculation time: 9, 12, 14 and 16 o'clock.
        /// </summary>
        private enum colItem // グリッドの列の並び順
        {
            At09,
            At12,
            At14,
            At16,
        }
        #endregion

        #region 依存関係プロパティ
        // ＳＧ直接入力
        public static readonly DependencyProperty DirectInputSGProperty =
            DependencyProperty.Register("DirectInputSG", typeof(bool?), typeof(WindowRoofSG), new PropertyMetadata(false, (s, e) =>
            {
                // The callback receives a DependencyObject; the cast check skips any sender that
                // is not this control.
                WindowRoofSG w = s as WindowRoofSG;
                if (w != null)
                {
                    w.onDirectInputSGChanged();
                }
            }));
        #endregion

        #region 依存関係プロパティ定義プロパティ
        /// <summary>
        /// ＳＧ直接入力
        /// </summary>
        public bool? DirectInputSG
        {
            // The property is nullable, so a binding may push null; readers must treat null as
            // well as false.
            get { return (bool?)GetValue(DirectInputSGProperty); }
            set { SetValue(DirectInputSGProperty, value); }
        }
        #endregion

        /// <remarks>Windowのみだとデザイナー起動時にエラーが出る</remarks>

        public WindowRoofSG()
            : this((AppWindowManager)null)
        {
            //デザイン時のみの処理
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        public WindowRoofSG(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        public override void Init()
        {
            //--標準処理呼び出し
            base.Init();

            initGrid();

            // Called explicitly because the property callback fires only on a change; with the
            // default false it would never run, and the grid would keep whatever IsEnabled the
            // XAML gave it.
            onDirectInputSGChanged();
        }

        private void initGrid()
        {
            var grd = this.c1grdWindowRoofSG;

            #region 見出し初期化
            var grp = grd.ColumnHeaders;

            //ローをクリア
            grp.Rows.Clear();

            //デフォルトのローサイズ設定
            grp.Rows.DefaultSize = grd.MaxRowHeight;

            //ロー追加
            grp.Rows.Add(new C1.WPF.FlexGrid.Row());
            grp.Rows[0].Height = grp.Rows[0].ActualHeight;
            //見出し文字設定
            grp[0, (int)colItem.At09] = "ＳＧ";
            grp[0, (int)colItem.At12] = "ＳＧ";
            grp[0, (int)colItem.At14] = "ＳＧ";
            grp[0, (int)colItem.At16] = "ＳＧ";

            //ロー追加
            grp.Rows.Add(new C1.WPF.FlexGrid.Row());
            grp.Rows[1].Height = grp.Rows[1].ActualHeight;

            //見出し文字設定
            grp[1, (int)colItem.At09] = Constant.TimeName(CalcTimeType.夏期_9);
            grp[1, (int)colItem.At12] = Constant.TimeName(CalcTimeType.夏期_12);
            grp[1, (int)colItem.At14] = Constant.TimeName(CalcTimeType.夏期_14);
            grp[1, (int)colItem.At16] = Constant.TimeName(CalcTimeType.夏期_16);
            #endregion

            //反射
            var gridEx = new C1FlexGridEx(grd);
            // Runs after the header text is set, so the wrapper sees the finished header rows.
            gridEx.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        private void onDirectInputSGChanged()
        {
            // Null and false both disable the grid; for example DirectInputSG = null gives
            // GetValueOrDefault(false) = false, and so IsEnabled = false.
            this.c1grdWindowRoofSG.IsEnabled = this.DirectInputSG.GetValueOrDefault(false);
        }
    }
}
