/*
 * Backs the window glass and structure page. It binds nine tab controls to matching sections of
 * the page data, widens each tab's grid name column when that tab is selected, and opens dialogs
 * that add a glass or a material. When OnNavigating passes its page check, it copies the editable
 * (IsReadOnly false) entries of BM.DocData.Glasses and Materials into two backup lists.
 * OnHistoryRestoring puts those backups back into BM.DocData just before a history restore.
 * OnUnNavigating calls RoomRegist and PresentationUtility, then folds
 * WM.IsViewPageDataContextChanged into WM.IsDocumentDataChanged. These three handlers do their
 * page-specific work only when WM.NavigatedPage is this page.
 */
using AlriDex.WPF;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// GlassStructurePage.xaml の相互作用ロジック
    /// </summary>
    public partial class GlassStructurePage : ContentPage
    {
        /// <summary>
        /// The logger is named after the declaring type, which reflection finds when the field is
        /// initialised, so every entry carries this page's class name.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        // ガラス・材料用バックアップデータ
        List<Belnedex.Brarerex.AcLoad7.Model.Entity.Glass> glassesData = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Glass>();
        List<Belnedex.Brarerex.AcLoad7.Model.Entity.Material> materialsData = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Material>();

        /// <summary>
        /// GlassStructurePage クラスのインタンスを初期化します。
        /// </summary>
        public GlassStructurePage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
            logger.LogInformation(LogUtility.GetStartLog());
            // The constructor builds the XAML components and calls Init itself only in design
            // mode; outside design mode it does neither.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }

            // 履歴復元対象データリストの登録
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.WindowRoof", true)] = null;
            // These keys, together with the WindowRoof key above, match the nine sections that
            // SetDataContext binds, and each is stored with a null value.
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.Glass", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.Outer", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.Roof", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.Piloti", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.Inner", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.CeilingOrFloor", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.GroundWall", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("GlassStructure.GroundFloor", true)] = null;
            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// ページの描画を開始します。
        /// </summary>
        /// <remarks>イベントハンドラなど描画開始時に必要な処理を行います。</remarks>
        public override void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());
            // Base initialisation runs before the Click handlers are attached. Because the
            // handlers are added with +=, each further call of Init would subscribe them again,
            // and one click would then open its dialog more than once.
            base.Init();         

            // 追加ボタン押下時のハンドラを追加
            this.btnAddGlass.Click += new RoutedEventHandler(this.btnAddGlass_Click);
            this.btnAddMaterial.Click += new RoutedEventHandler(this.btnAddMaterial_Click);

            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// プロジェクトデータとのデータバインドを行います。
        /// </summary>
        /// <param name="binder">データバインドの設定を行うデータの元のデータ</param>
        public override void SetDataContext(BindManager binder)
        {
            // The whole binding runs as a delegate inside
            // DevelopmentUtility.WatchElapsedMilliseconds under the given label, so the start and
            // end logs are written from within that delegate.
            DevelopmentUtility.WatchElapsedMilliseconds("窓ガラス・構造体のデータバインド処理 ", () =>
            {
                logger.LogInformation(LogUtility.GetStartLog());
                // 構造タブが選択されている場合、インデックス番号が0になる。
                // GetGlassStructureDataの場合、窓ガラス一覧の選択状態をInitし窓ガラス一覧を表示するため、別途窓ガラス一覧を再描画必要ある。
                // 仕組み的には履歴や更新時は一律にそうしたい、しかしプレゼンテーションの性質の都合でワークする方に変更を加えることできず、
                // ユーザー操作に限定したいので、履歴リストア中や、アプリ起動のタイミングのデータ適用でなければタブインデックスを0にしたい。
                if (WM.Status.HasFlag(WindowStatus.Navigating))
                {
                    // HasFlag is true whenever Navigating is among the set flags, even alongside
                    // other flags, so the first tab is selected for any navigating status.
                    this.tabItem.SelectedIndex = 0;
                }
                // Each DataContext is cleared before it is set. WPF raises no change when a
                // dependency property receives the same object again, so the null step forces
                // every tab to rebind even when its section instance has not changed.
                this.WindowRoof.DataContext = null;
                this.WindowRoof.DataContext = binder.PageData.GlassStructure.WindowRoof;
                this.Glass.DataContext = null;
                this.Glass.DataContext = binder.PageData.GlassStructure.Glass;
                this.OuterStructure.DataContext = null;
                this.OuterStructure.DataContext = binder.PageData.GlassStructure.Outer;
                this.RoofStructure.DataContext = null;
                this.RoofStructure.DataContext = binder.PageData.GlassStructure.Roof;
                this.PilotiStructure.DataContext = null;
                this.PilotiStructure.DataContext = binder.PageData.GlassStructure.Piloti;
                this.InnerStructure.DataContext = null;
                this.InnerStructure.DataContext = binder.PageData.GlassStructure.Inner;
                this.CeilingOrFloorStructure.DataContext = null;
                this.CeilingOrFloorStructure.DataContext = binder.PageData.GlassStructure.CeilingOrFloor;
                this.GroundWallStructure.DataContext = null;
                this.GroundWallStructure.DataContext = binder.PageData.GlassStructure.GroundWall;
                this.GroundFloorStructure.DataContext = null;
                this.GroundFloorStructure.DataContext = binder.PageData.GlassStructure.GroundFloor;
                logger.LogInformation(ReflectionUtility.GetCurrentMethodName(1) + " 終了");
            });
        }

        /// <summary>
        /// ページ遷移（ページ離脱時）、前の画面に戻る際に一時的に保持しておくデータの複製処理を行います。
        /// </summary>
        /// <param name="sender">イベントの発生元オブジェクト</param>
        /// <param name="e">イベントの値</param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // The base handler runs before the page check, so it runs whichever page is being
            // navigated.
            base.OnNavigating(sender, e);
            if (WM.NavigatedPage != this)
            {
                return;
            }

            // New lists replace the old ones, and only editable entries are copied. For example,
            // three glasses of which one is read-only give a backup of two.
            this.glassesData = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Glass>();
            foreach (var ele in BM.DocData.Glasses.FindAll(x => x.IsReadOnly == false))
            {
                this.glassesData.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.Glass>(ele, true));
            }
            this.materialsData = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Material>();
            foreach (var ele in BM.DocData.Materials.FindAll(x => x.IsReadOnly == false))
            {
                this.materialsData.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.Material>(ele, true));
            }
            logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        /// <summary>
        /// ページ遷移（ページ離脱時）、前の画面に戻る際に一時的に保持しておくデータの復元処理を行います。
        /// </summary>
        /// <param name="sender">イベントの発生元オブジェクト</param>
        /// <param name="e">イベントの値</param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            base.OnUnNavigating(sender, e);
            if (WM.NavigatedPage != this)
            {
                return;
            }
            // 窓ガラスの復元は部屋情報以外の部屋業務画面では備考を初めプレゼンでUI操作編集できると共に
            // ほぼ必ず構造体タブを訪問するのでここに集約してよい。窓ガラスデータコピーはここをわかりやすくするために部屋情報へ移譲する。
            RoomRegist.RoomListDc.CopyGlassStructureData();

            // The OR below can set IsDocumentDataChanged but never clears it. A document already
            // marked changed stays marked, and an unmarked one becomes marked only when
            // IsViewPageDataContextChanged is true. TextUpdateSource runs first, so its effects
            // are in place before that check.
            PresentationUtility.TextUpdateSource();
            // 部屋情報の窓ガラス・構造体は必ずここに来るので、この一行で漏れなくCtrl+Zを効かせることができる。(他入力系画面はViewModelをCtrl+Zの対象としていないのでしてはいけない)
            WM.IsDocumentDataChanged = WM.IsViewPageDataContextChanged || WM.IsDocumentDataChanged;
            logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        /// <summary>
        /// 戻る前進の履歴復元実行する直前にデータを初期化するために一時データに保たれている情報を元データに復元する
        /// </summary>
        /// <remarks>前画面がデータ適用未対象の画面(SaveUIData=false)の場合は、ページ遷移時に適用されるので、本メソッドは走らない。</remarks>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);
            if (WM.NavigatedPage != this)
            {
                return;
            }

            // Editable entries are removed and then rebuilt from the backups, so read-only entries
            // keep their relative order and the editable ones are appended after them. For
            // example, [R1, E1, R2, E2] becomes [R1, R2] followed by the backed-up entries. Each
            // backup entry goes through CopyInstance again instead of being added itself.
            BM.DocData.Glasses.RemoveAll(x => x.IsReadOnly == false);
            foreach (var glass in this.glassesData)
            {
                BM.DocData.Glasses.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.Glass>(glass, true));
            }
            BM.DocData.Materials.RemoveAll(x => x.IsReadOnly == false);
            foreach (var material in this.materialsData)
            {
                BM.DocData.Materials.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.Material>(material, true));
            }
        }

        /// <summary>
        /// Windowサイズ、窓ガラス・構造体タブ切り替えを行った際に表部分をグリッドの名称欄の幅に揃える処理
        /// </summary>
        /// <param name="sender">イベントの発生元オブジェクト</param>
        /// <param name="e">イベントの値</param>   
        private void tabItem_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // This uses equality, not HasFlag, so widths are applied only when the status is
            // exactly OpenMainWindow; any other or combined status returns at once.
            if (WM.Status != WindowStatus.OpenMainWindow)
            {
                return;
            }
            // AddedItems can hold several items. An item that is not a TabItem, or whose width
            // setting is missing or not a double, is skipped on its own without ending the loop.
            foreach (var item in e.AddedItems)
            {            
                System.Windows.Controls.TabItem tabItem = item as System.Windows.Controls.TabItem;
                if (tabItem == null)
                {
                    continue;
                }
                if (!BM.Settings.AppearanceInfo.ContainsKey(Constant.GlassStructureListWidth))
                {
                    continue;
                }
                // The stored width sits under the key ActualWidth in the setting's OtherValues
                // dictionary. For example, a stored 180.0 makes the first column of the selected
                // tab's grid 180 device-independent units wide.
                double? value = ((Dictionary<object, object>)BM.Settings.AppearanceInfo[Constant.GlassStructureListWidth].OtherValues)["ActualWidth"] as double?;
                if (!value.HasValue)
                {
                    continue;
                }
            
                // --------------------------------------------------
                // 構造体タブを切り替えた
                // --------------------------------------------------
                if (tabItem?.Content is Structure structure)
                {
                    // The three content checks are separate ifs, so each TabItem is matched by its
                    // content type and only that control's first column is resized.
                    structure.grdStructure.ColumnDefinitions[0].Width = new GridLength(value.Value);
                    logger.LogInformation(LogUtility.GetSelectionTabLog(structure.StructureKind.ToString()));
                }
                // --------------------------------------------------
                // 窓ガラスタブを切り替えた
                // --------------------------------------------------
                if (tabItem?.Content is Glass glass)
                {
                    glass.grdStructure.ColumnDefinitions[0].Width = new GridLength(value.Value);
                    logger.LogInformation(LogUtility.GetSelectionTabLog("窓ガラス"));
                }
                // --------------------------------------------------
                // ひさし・ルーバタブを切り替えた
                // --------------------------------------------------
                if (tabItem?.Content is WindowRoof windowRoof)
                {
                    // On the WindowRoof tab the width is applied only when its WindowRoofListDc is
                    // in ページ表示 view, but the selection is logged in either case.
                    if (((WindowRoofListDc)windowRoof.DataContext).ViewType == Model.ViewType.ページ表示)
                    {
                        windowRoof.grdWindowRoof.ColumnDefinitions[0].Width = new GridLength(value.Value);
                    }
                    logger.LogInformation(LogUtility.GetSelectionTabLog("ひさし・ルーバー(縦)"));
                }
            }
        }

        private void btnAddGlass_Click(object sender, RoutedEventArgs e)
        {
            AddGlassWindow dialog = new AddGlassWindow();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = WM.MainWindow;
            // ShowDialog blocks until the dialog closes and returns a nullable bool. Value is true
            // only when the dialog was confirmed, so a cancel leaves the glass list untouched.
            if (dialog.ShowDialog().Value)
            {
                // The chosen ID goes to GlassListDc.CopyGlass, then the Glass tab re-selects its
                // current glass. The page is then flagged as changed, and OnUnNavigating later
                // folds that flag into the document flag.
                GlassListDc.CopyGlass(dialog.ChangeGlassID);
                this.Glass.SetCurrentGlass();
                WM.IsViewPageDataContextChanged = true;
            }
        }

        private void btnAddMaterial_Click(object sender, RoutedEventArgs e)
        {
            AddMaterialWindow dialog = new AddMaterialWindow();
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = WM.MainWindow;
            if (dialog.ShowDialog().Value)
            {
                // After CopyMaterial, each of the seven structure tabs invalidates its wall
                // material grid so that it redraws. The change flag is then set, as it is for
                // glasses.
                StructureListDc.CopyMaterial(dialog.ChangeMaterialID);
                this.OuterStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.RoofStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.PilotiStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.InnerStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.CeilingOrFloorStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.GroundWallStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                this.GroundFloorStructure.WallInfo.WallMaterial.c1grdWallMaterial.Invalidate();
                WM.IsViewPageDataContextChanged = true;
            }
        }
    }
}
