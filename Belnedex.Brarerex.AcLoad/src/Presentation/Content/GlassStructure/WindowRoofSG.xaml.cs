/*
 * Code-behind for a grid of window-roof SG values at four times of day, whose editability follows
 * the DirectInputSG dependency property. Changes to that property reach onDirectInputSGChanged
 * through the registered callback. Init builds the grid's two header rows and then applies the
 * current property value once, because the default false never raises the change callback.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.Reflection;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad.Common;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity.Building;
using System.Windows.Markup;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WindowRoofSG.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoofSG : ContentUserControl
    {

        private void onDirectInputSGChanged()
        {
            // GetValueOrDefault(false) maps null to false, so null and false both disable the
            // grid; only true enables it.
            c1grdWindowRoofSG.IsEnabled = DirectInputSG.GetValueOrDefault(false);
        }

        #region 依存関係プロパティ

        public bool? DirectInputSG
        {
            get { return (bool?)GetValue(DirectInputSGProperty); }
            set { SetValue(DirectInputSGProperty, value); }
        }

        /// <summary>
        /// 風除室の４時間帯参照ＳＧ
        /// </summary>
        public static readonly DependencyProperty DirectInputSGProperty =
            DependencyProperty.Register("DirectInputSG", typeof(bool?), typeof(WindowRoofSG),
                new PropertyMetadata(false,
                    // プロパティに変更があったときのイベント
                    ((s, e) =>
                    {
                        // Only a WindowRoofSG sender is handled; any other sender is ignored.
                        var c = s as WindowRoofSG;
                        if (c != null)
                        {
                            c.onDirectInputSGChanged();
                        }
                    })));

        #endregion

        #region Constructor
        public WindowRoofSG() : this(null)
        {
            // WindowRoofSGクラスのインスタンスを初期化します
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// 実ログを使用する場合
        /// </summary>
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// WindowRoofSGクラスのインスタンスを作成します
        /// </summary>
        public WindowRoofSG(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {

        }
        #endregion

        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            initGrid();
            onDirectInputSGChanged();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// C1FlexGridの初期化
        /// </summary>
        private void initGrid()
        {
            var grid = c1grdWindowRoofSG;
            var columnPanel = grid.ColumnHeaders;

            // 行を設定する
            columnPanel.Rows.Clear();
            // Header rows default to the grid's MaxRowHeight, and each added row's height is then
            // pinned to its ActualHeight.
            columnPanel.Rows.DefaultSize = grid.MaxRowHeight;
            columnPanel.Rows.Add(new Row());
            columnPanel.Rows[0].Height = columnPanel.Rows[0].ActualHeight;
            // In the top header row, all four columns (0 to 3) get the same label, sitting over
            // the four time columns of the second row.
            columnPanel[0, 0] = "ＳＧ";
            columnPanel[0, 1] = "ＳＧ";
            columnPanel[0, 2] = "ＳＧ";
            columnPanel[0, 3] = "ＳＧ";

            columnPanel.Rows.Add(new Row());
            columnPanel.Rows[1].Height = columnPanel.Rows[1].ActualHeight;
            // In the second header row, column indexes come from colItem, so AT09 labels column 0
            // and AT16 labels column 3, with text from Constant.TimeName.
            columnPanel[1, (int)colItem.At09] = Constant.TimeName(CalcTimeType.AT09);
            columnPanel[1, (int)colItem.At12] = Constant.TimeName(CalcTimeType.AT12);
            columnPanel[1, (int)colItem.At14] = Constant.TimeName(CalcTimeType.AT14);
            columnPanel[1, (int)colItem.At16] = Constant.TimeName(CalcTimeType.AT16);

            // The C1FlexGridEx wrapper is created and initialized only after both header rows
            // exist.
            C1FlexGridEx c1FlexGridEx = new C1FlexGridEx(grid);
            c1FlexGridEx.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// Member order fixes each column index: At09=0, At12=1, At14=2, At16=3. Reordering the
        /// members moves the time labels to other columns.
        /// </summary>
        private enum colItem
        {
            At09,
            At12,
            At14,
            At16
        }
    }
}
