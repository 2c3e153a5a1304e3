/*
 * Shows the name of a window-roof item and lets the user reset it. Init hooks two handlers. When
 * focus leaves a non-empty symbol text box for the add-new button, the typed text is written to
 * the box's data context and the focus change is cancelled. A click on the button refocuses the
 * text box and replaces Name with a unique name for the shading component type. It then raises the
 * page's data-context-changed flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using AlriDex.Common.Logging;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WindowRoofInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoofInfo : ContentUserControl
    {
        //-------------------------
        // ログ
        //-------------------------
        AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger =
            CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);


        /// <remarks>Windowのみだとデザイナー起動時にエラーが出る</remarks>

        public WindowRoofInfo()
            : this((AppWindowManager)null)
        {
            //デザイン時のみの処理
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // The parameterless constructor builds and initialises the view only in design
                // mode; at run time it just passes a null manager to the base constructor.
                this.InitializeComponent();
                this.Init();
            }
        }

        public WindowRoofInfo(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        public override void Init()
        {
            //--標準処理呼び出し
            base.Init();

            //名称
            this.txtSymbol.PreviewLostKeyboardFocus -= this.txtSymbol_PreviewLostKeyboardFocus;
            // Removing before adding keeps exactly one subscription even if Init runs more than
            // once.
            this.txtSymbol.PreviewLostKeyboardFocus += this.txtSymbol_PreviewLostKeyboardFocus;
            this.btnAddNew.Click -= this.btnAddNew_Click;
            this.btnAddNew.Click += this.btnAddNew_Click;
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// シンボルテキストボックス　フォーカスアウト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSymbol_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //他のコントロールにフォーカスが映る時
            if (txtSymbol.Text != "" && this.btnAddNew.Equals(e.NewFocus))
            {
                WindowRoofSymbolNameDc dContext = txtSymbol.DataContext as WindowRoofSymbolNameDc;
                dContext.Name = txtSymbol.Text;
                // Marking the preview event handled cancels the focus change, so the text box
                // keeps focus.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 「名称」リセット
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            this.txtSymbol.Focus();
            var context = this.DataContext as WindowRoofSymbolNameDc;
            // Focus has already moved back to the text box, so a missing context still leaves the
            // caret there.
            if (context == null)
                return;
            context.Name = GlassStructure.GetUniqueName(
                ComponentTypes.遮へい体, //ここはWindowRoofの時だけ呼ばれるので。
                null);

            // Set only after a new name was assigned, since the null-context path returns before
            // this line.
            WM.IsViewPageDataContextChanged = true;
        }
    }

}
