/*
 * Zone tree control with inline renaming of tree items. Each item's ZoneTreeItemDc carries an
 * IsEdit flag that marks an edit in progress. Enter, the name box losing focus, and a mouse press
 * on the tree all commit through commitEditName. That method ends editing on the selected item and
 * sets the view data-changed flag. Escape puts the item's Name back into the box and ends editing
 * without setting that flag. When the name box becomes visible, it selects its whole text and
 * takes focus.
 */
using System.Windows;
using System.Windows.Input;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// ゾーン設定（ゾーンツリー）
    /// </summary>
    public partial class ZoneTreeView : ContentUserControl
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneTreeView() : this(null)
        {
            // The parameterless constructor chains with a null window manager and builds
            // components only inside the designer.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent(); // FOR Visual Studio
                Init();                // Constructor相当のイベント
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneTreeView(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 初期化イベント
        /// </summary>
        /// <remarks>
        /// オーバーライド時は base.Init() を実行する必要あり
        /// その他のページのイベントを処理する必要がある場合は必要に応じてオーバーライドする
        /// WindowManagerでのページ遷移直後（マウス操作不可）に処理される
        /// ページ切替が発生してマウス操作可能になった時にページ毎の初期化を行う場合は、WindowManager.ExecuteInitialNavigatedPageを利用する。
        /// </remarks>
        public override void Init()
        {
            // 初期化処理
            base.Init();

            // その他必要な(イベントの）初期化を行う

            trvZoneTree.MouseDown += trvZoneTree_MouseDown;
        }

        /// <summary>
        /// コンテントへのデータのバインドを設定
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            // Adds nothing to the base binding.
            base.SetDataContext(binder);
        }
        #endregion

        #region イベント

        /// <summary>
        /// ツリーでクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press on the tree commits a pending name edit, for example when the user
            // clicks a different item.
            commitEditName();
        }

        /// <summary>
        /// 名称エディットでキー入力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtEditName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter commits through the same path as a focus loss.
                commitEditName();
            }
            else if (e.Key == Key.Escape)
            {
                // Any other sender, or a data context that is not a tree item, leaves the edit
                // untouched.
                if (!(sender is System.Windows.Controls.TextBox textbox)) return;
                if (!(textbox.DataContext is ZoneTreeItemDc dc)) return;

                // The typed text is discarded by putting the item's current Name back into the
                // box.
                textbox.Text = dc.Name;
                // Editing ends without setting the data-changed flag, so a cancelled edit does not
                // count as a change.
                dc.IsEdit = false;
            }
        }

        /// <summary>
        /// 名称エディット表示切替
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtEditName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox textbox)) return;

            // Only becoming visible matters here; nothing happens when the box is hidden.
            if (textbox.IsVisible)
            {
                // Selecting everything before focusing means the first keystroke replaces the
                // whole name.
                textbox.SelectAll();
                textbox.Focus();
            }
        }

        /// <summary>
        /// 名称エディットからフォーカス抜ける
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtEditName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box commits the edit. After Enter, this call stops early because IsEdit
            // is already false.
            commitEditName();
        }
        #endregion

        #region 関数
        /// <summary>
        /// 入力途中の名前を確定
        /// </summary>
        private void commitEditName()
        {
            // The edit is found through the tree's selected item rather than the sender, and
            // nothing happens if the tree is null or no zone item is selected.
            if (!(trvZoneTree?.SelectedItem is ZoneTreeItemDc dc)) return;
            // Without this guard, every click on the tree would set the data-changed flag even
            // when no edit was in progress.
            if (!dc.IsEdit) return; // 入力なしで terxtboxから抜ける場合もあるので必要

            // Clearing IsEdit first makes any later commit call for the same edit return at the
            // guard above.
            dc.IsEdit = false;
            // ZoneRegistPage merges this flag into IsDocumentDataChanged when the user leaves the
            // page.
            WM.IsViewPageDataContextChanged = true;
        }
        #endregion

    }
}
