/*
 * Code-behind for a window-roof symbol panel that edits the symbol name and roof type of the
 * WindowRoofSymbolNameDc held as the control's DataContext. Init must run after
 * InitializeComponent, because it subscribes handlers on the named controls txtSymbol, btnAddNew
 * and btnRoofTypeSelect. The add-new button writes a generated unique name into that context. The
 * roof-type button opens a search window whose accepted choice is written back to RoofType. Both
 * paths then set IsViewPageDataContextChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using log4net;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WindowRoofInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoofInfo : ContentUserControl
    {
        #region Constructor
        /// <summary>
        /// Outside the designer this does nothing beyond the base constructor; InitializeComponent
        /// and Init run here only in design mode.
        /// </summary>
        public WindowRoofInfo() : this(null)
        {
            // WindowRoofInfoクラスのインスタンスを初期化します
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
        /// WindowRoofInfoクラスのインスタンスを作成します
        /// </summary>
        public WindowRoofInfo(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }
        #endregion

        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            // Each Init call adds one more subscription to each event, so running Init twice would
            // make every handler fire twice.
            txtSymbol.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(txtSymbol_PreviewLostKeyboardFocus);
            btnAddNew.Click += new System.Windows.RoutedEventHandler(btnAddNew_Click);
            btnRoofTypeSelect.Click += new System.Windows.RoutedEventHandler(btnRoofTypeSelect_Click);

            logger.Info(LogUtility.GetEndLog());
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        private void txtSymbol_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (txtSymbol.Text != "")
            {
                // Only when the symbol box is non-empty and focus is moving to the add-new button
                // is the typed text copied into Name. Marking the preview event handled cancels
                // the focus change, so the box keeps focus.
                if (e.NewFocus != null && e.NewFocus.Equals(btnAddNew))
                {
                    (txtSymbol.DataContext as WindowRoofSymbolNameDc).Name = txtSymbol.Text;
                    e.Handled = true;
                }
            }
        }
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            //ｼﾝﾎﾞﾙ名欄にフォーカスを合わせる
            txtSymbol.Focus();
            var data = this.DataContext as WindowRoofSymbolNameDc;
            // Without a WindowRoofSymbolNameDc context, no name is generated and the change flag
            // is left untouched.
            if (data == null)
            {
                return;
            }
            data.Name = GlassStructure.GetUniqueName(Belnedex.CommonEntity.Building.ComponentTypes.WindowRoof);
            WM.IsViewPageDataContextChanged = true;
        }
        private void btnRoofTypeSelect_Click(object sender, RoutedEventArgs e)
        {
            var data = this.DataContext as WindowRoofSymbolNameDc;

            //***** 検索画面の呼び出し ****************************************************************
            var searchWindowRoof = new SearchWindowRoofWindow(data.RoofType);
            // The search window starts from the current roof type. It is placed manually at the
            // lower-left corner of pnlRoofImage, and GetWindowPoint adjusts that point using the
            // panel's height.
            searchWindowRoof.WindowStartupLocation = WindowStartupLocation.Manual;
            Point searchWindowRoofPoint = WPFUtility.GetLeftUnderPoint(pnlRoofImage);
            searchWindowRoofPoint = PresentationUtility.GetWindowPoint(pnlRoofImage.ActualHeight, searchWindowRoof, searchWindowRoofPoint);
            // The search window is registered for automatic closing against the owning window. It
            // is then shown modelessly, so this method returns before any choice is made.
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), searchWindowRoof, searchWindowRoofPoint);
            searchWindowRoof.Show();

            // The choice is applied when the search window closes. data is the context captured at
            // click time. A search with Result false, or with no selection, leaves RoofType and
            // the change flag as they were.
            searchWindowRoof.Closing += new CancelEventHandler((o, ee) =>
            {
                var selectWindowRoof = o as SearchWindowRoofWindow;

                if (!selectWindowRoof.Result || selectWindowRoof.SelectedWindowRoof == null)
                {
                    return;
                }

                data.RoofType = selectWindowRoof.SelectedWindowRoof.Value;
                WM.IsViewPageDataContextChanged = true;
            });

        }
    }
}
