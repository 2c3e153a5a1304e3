/*
 * A zone tree whose items support inline renaming, driven by each ZoneTreeItemDc's IsEdit flag.
 * When the edit TextBox becomes visible it selects all its text and takes focus. Pressing Enter,
 * losing focus or a mouse-down on the tree all run commitEditName. That method clears IsEdit on
 * the selected item and sets WM.IsViewPageDataContextChanged, which ZoneRegistPage later folds
 * into the document-changed flag. Escape restores the text from Name and leaves edit mode without
 * setting that flag.
 */
namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    public partial class ZoneTreeView : ContentUserControl
    {
        #region ログ
        //ログオブジェクト
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        #endregion

        #region ゾーン一覧
        /// <summary>
        /// Chains to the other constructor with a null window manager; only in design mode does it
        /// initialise the XAML and call Init.
        /// </summary>
        public ZoneTreeView() : this(null) //デザイン用
        {
            //デザイン画面表示用
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }
        public ZoneTreeView(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }
        public override void Init()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            base.Init();

            //フォーカス喪失対応
            this.trvZoneTree.MouseDown += new System.Windows.Input.MouseButtonEventHandler(trvZoneTree_MouseDown);

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
        /// <summary>
        /// トリー選択位置強制変更時フォーカスでの変更確定対応
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //フォーカス喪失対応
            this.commitEditName();
        }
        private void txtEditName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                //名前変更コミット
                this.commitEditName();
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
                if (tb == null)
                {
                    return;
                }
                ZoneTreeItemDc itemData = tb.DataContext as ZoneTreeItemDc;
                if (itemData == null)
                {
                    return;
                }

                //文字戻す
                tb.Text = itemData.Name;
                itemData.IsEdit = false;
            }
        }
        private void txtEditName_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            if (tb == null)
            {
                return;
            }

            // IsVisibleChanged fires on both showing and hiding; only showing selects all and
            // focuses, so typing replaces the whole name.
            if (tb.IsVisible)
            {
                //編集モードになったら全選択かまして直ぐ編集できる仕様に
                tb.SelectAll();
                tb.Focus();
            }
        }
        private void txtEditName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //名前変更コミット
            this.commitEditName();
        }
        /// <summary>
        /// Acts on the tree's SelectedItem, not on the TextBox that raised the event. It returns
        /// with no effect when there is no selection, when the selection is not a ZoneTreeItemDc,
        /// or when the item is not in edit mode.
        /// </summary>
        private void commitEditName()
        {
            System.Windows.Controls.TreeView trvZoneTree = this.trvZoneTree;
            if (trvZoneTree == null)
            {
                return;
            }
            ZoneTreeItemDc treeItemData = trvZoneTree.SelectedItem as ZoneTreeItemDc;
            if (treeItemData == null)
            {
                return;
            }
            if (!treeItemData.IsEdit)
            {
                return;
            }

            // Clearing IsEdit before setting the flag means that Enter followed by LostFocus
            // commits the same edit only once.
            treeItemData.IsEdit = false;

            //ゾーン編集情報をVMに通知
            WM.IsViewPageDataContextChanged = true;
        }
        #endregion
    }
}
