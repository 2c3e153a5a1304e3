/*
 * Holds the dimension grid for a window roof. RoofType decides which of the twelve dimension
 * columns are visible. DirectInputSG decides whether the grid can be edited, and it is disabled
 * exactly when direct SG input is on. Init only builds the single header row and wraps the grid in
 * C1FlexGridEx. It applies neither property, so column visibility and enable state change only
 * when one of the two dependency properties changes. A DirectInputSG change also reapplies the
 * roof-type visibility.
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
    /// WindowRoofSize.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoofSize : ContentUserControl
    {
        #region 定数
        /// <summary>
        /// Enum order is the column index order, so it must match the XAML column order: for
        /// example bd2 is column 0 and shows "b'2". Reordering members moves headers and visibility
        /// onto the wrong columns.
        /// </summary>
        private enum colItem // グリッドの列の並び順
        {
            bd2,
            b,
            bd1,
            H,
            h2,
            hd,
            /// <summary>
            /// w is the plain width column, while wL is the louver width; both carry the header "w"
            /// and differ only in the size type checked for visibility.
            /// </summary>
            w,
            v2,
            v1,
            wL,
            dL,
            lL,
        }
        #endregion

        #region 依存関係プロパティ
        // 屋根型詳細
        public static readonly DependencyProperty RoofTypeProperty =
            DependencyProperty.Register("RoofType", typeof(WindowRoofType), typeof(WindowRoofSize), new PropertyMetadata((s, e) =>
            {
                // Non-matching senders are ignored, so the handler only touches this control's
                // grid.
                WindowRoofSize w = s as WindowRoofSize;
                if (w != null)
                {
                    w.onRoofTypeChanged();
                }
            }));
        //「直接入力」添付図
        public static readonly DependencyProperty DirectInputSGProperty =
            DependencyProperty.Register("DirectInputSG", typeof(bool?), typeof(WindowRoofSize), new PropertyMetadata(false, (s, e) =>
            {
                WindowRoofSize w = s as WindowRoofSize;
                if (w != null)
                {
                    w.onDirectInputSGChanged();
                }
            }));
        #endregion

        #region 依存関係プロパティ定義プロパティ
        //屋根型詳細
        public WindowRoofType RoofType
        {
            get { return (WindowRoofType)GetValue(RoofTypeProperty); }
            set { SetValue(RoofTypeProperty, value); }
        }
        /// <summary>
        /// 「直接入力」添付図
        /// </summary>
        public bool? DirectInputSG
        {
            get { return (bool?)GetValue(DirectInputSGProperty); }
            set { SetValue(DirectInputSGProperty, value); }
        }
        #endregion

        public WindowRoofSize()
            : this((AppWindowManager)null)
        {
            //デザイン時のみの処理
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        public WindowRoofSize(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        public override void Init()
        {
            //--標準処理呼び出し
            base.Init();

            // Neither property handler is called here, so visibility and IsEnabled stay as the
            // XAML sets them until a property changes.
            initGrid();
        }

        private void initGrid()
        {
            var grd = c1grdWindowRoofSize;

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
            grp[0, (int)colItem.bd1] = "b'1";
            grp[0, (int)colItem.b] = "b";
            grp[0, (int)colItem.bd2] = "b'2";
            grp[0, (int)colItem.H] = "H";
            // hd is shown as "h'" and h2 as plain "h"; the suffixes in the names do not match the
            // displayed labels.
            grp[0, (int)colItem.hd] = "h'";
            grp[0, (int)colItem.h2] = "h";
            grp[0, (int)colItem.v1] = "v1";
            grp[0, (int)colItem.v2] = "v2";
            grp[0, (int)colItem.w] = "w";
            grp[0, (int)colItem.wL] = "w";
            grp[0, (int)colItem.dL] = "d";
            grp[0, (int)colItem.lL] = "l";

            //反射
            var gridEx = new C1FlexGridEx(grd);
            // Initialize runs after all header text is assigned, so the wrapper sees the complete
            // header.
            gridEx.Initialize();
            #endregion
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        private void onRoofTypeChanged()
        {
            var grd = c1grdWindowRoofSize;

            // Each column asks Constant.WindowRoofIsSize whether that dimension belongs to the
            // current roof type; the three louver columns map to the Louver size types, not to w,
            // d or l.
            grd.Columns[(int)colItem.bd1].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.bd1);
            grd.Columns[(int)colItem.b].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.b);
            grd.Columns[(int)colItem.bd2].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.bd2);
            grd.Columns[(int)colItem.H].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.H);
            grd.Columns[(int)colItem.hd].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.hd);
            grd.Columns[(int)colItem.h2].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.h2);
            grd.Columns[(int)colItem.v1].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.v1);
            grd.Columns[(int)colItem.v2].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.v2);
            grd.Columns[(int)colItem.w].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.w);
            grd.Columns[(int)colItem.wL].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.wLouver);
            grd.Columns[(int)colItem.dL].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.dLouver);
            grd.Columns[(int)colItem.lL].Visible = Constant.WindowRoofIsSize(this.RoofType, WindowRoofSizeType.lLouver);
        }

        private void onDirectInputSGChanged()
        {
            // Inverse of the SG grid: DirectInputSG = true gives IsEnabled = false here, while
            // null or false leaves the size grid editable.
            this.c1grdWindowRoofSize.IsEnabled = !this.DirectInputSG.GetValueOrDefault(false);
            // Reapplying visibility here means a direct-input toggle also brings the columns in
            // line with the current RoofType, even if RoofType itself never changed.
            this.onRoofTypeChanged();
        }
    }
}
