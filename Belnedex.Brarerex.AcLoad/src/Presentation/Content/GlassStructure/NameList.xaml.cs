/*
 * Shows a grid of symbol names whose first column header follows the StructureKind dependency
 * property. Init lays out the grid and hooks its SourceUpdated and LostFocus events. The selection
 * is carried across a history screen switch by the lstSelection field: OnHistoryRestoring saves it
 * and the next SetDataContext applies it, so the two must run in that order for it to survive. The
 * parameterless constructor calls InitializeComponent and Init only in the designer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Common.Classes;
using Belnedex.Brarerex.AcLoad6.Model.DC;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF.BrarerexAL;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// NameList.xaml の相互作用ロジック
    /// </summary>
    public partial class NameList : ContentUserControl
    {
        #region フィールド
        /// <summary>
        /// Holds the selection saved by OnHistoryRestoring until the next SetDataContext applies it
        /// and resets it to null. Null means no selection is waiting to be restored.
        /// </summary>
        private CellRange? lstSelection = null;

        #endregion

        #region プロパティ

        /// <summary>
        /// 構造種別の依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty StructureKindProperty = DependencyProperty.Register(nameof(StructureKind), typeof(ComponentTypes),
            typeof(NameList), new PropertyMetadata(ComponentTypes.None, (s, e) =>
            {
                (s as NameList)?.onStructureKindChanged();
            }));

        /// <summary>
        /// 構造種別の依存関係プロパティ
        /// </summary>
        public ComponentTypes StructureKind
        {
            // Setting a new value triggers the metadata callback registered above, which runs
            // onStructureKindChanged for NameList instances.
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }

        #endregion

        #region メソッド

        /// <summary>構造種別の変更時処理</summary>
        private void onStructureKindChanged()
        {
            // The header is two lines: the wall type name for the current kind, a line break, then
            // "記号". The header row from initGrid is tall enough to show both lines.
            c1grdNameList.ColumnHeaders[0, 0] = Constant.WallTypeName(StructureKind) + Environment.NewLine + "記号";
        }

        #endregion

        /// <summary>
        /// ログクラス
        /// </summary>
        private readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// コンストラクター
        /// </summary>
        public NameList() : this(null)
        {
            // Outside the designer this constructor does nothing beyond the chained one, so Init
            // must be called from elsewhere there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// 名称リスト
        /// </summary>
        /// <param name="appWindowManager">画面マネージャー</param>
        public NameList(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // Init must run before any screen data reaches the grid, because initGrid rebuilds the
            // header rows and the grid helper.
            logger.Info(LogUtility.GetStartLog());
            base.Init();

            initGrid();

            c1grdNameList.SourceUpdated += c1grdNameList_SourceUpdated;

            // ロストフォーカスしたときにエディタが開いたままになる場合があるため処理を追加
            c1grdNameList.LostFocus += c1grdNameList_LostFocus;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Gridの初期化
        /// </summary>
        private void initGrid()
        {
            var grd = c1grdNameList;

            // Enter opens the cell editor instead of the grid's default Enter action.
            grd.KeyActionEnter = C1.WPF.FlexGrid.KeyAction.Edit;

            var ch = grd.ColumnHeaders;
            // The header rows are cleared and a single row is added at doubled height, so the
            // two-line header text fits.
            ch.Rows.Clear();
            ch.Rows.DefaultSize = grd.MaxRowHeight;
            ch.Rows.Add(new C1.WPF.FlexGrid.Row());
            ch.Rows[0].Height = ch.Rows[0].ActualHeight * 2;
            // Clearing the header rows drops any earlier header text, so the header text is
            // applied again here.
            onStructureKindChanged();

            // The helper numbers the rows, treats column 0 as the key column named "Name", and
            // always keeps the row selection. The helper object is not stored after Initialize.
            new C1FlexGridEx(grd)
            {
                IsDispRowNumber = true,
                KeyCols = { { 0, "Name" } },
                IsKeepRowSelection = () => true
            }.Initialize();
        }

        /// <summary>
        /// 画面のデータとバインドする
        /// </summary>
        /// <param name="binder">DataBinderManager</param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());
            // The base binding runs first because the base binding can reset the grid's selection.
            // Restoring the selection afterwards keeps the saved value.
            base.SetDataContext(binder);

            // Selectionを使わないと処理が終わる頃にはSelectionがデフォルトに書き換えられる可能性があるため
            if (lstSelection != null)
            {
                c1grdNameList.Selection = lstSelection.Value;
                lstSelection = null;
            }
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 履歴画面切り替え前イベント
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">履歴画面切り替えイベント引数</param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryRestoring(sender, e);

            // 画面切り替え時に編集中判定が残る場合があるので、編集内容を破棄して判定も解除する
            c1grdNameList.FinishEditing(true);
            // 画面切替え時にSelectionが初期値に戻されるのでSelectionを保存しておく
            lstSelection = c1grdNameList.Selection;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>編集終了通知</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">データ転送イベント引数</param>
        private void c1grdNameList_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Redraws the cells that were covered by the editor, so a value the binding has just
            // pushed to the source shows at once.
            c1grdNameList.Invalidate(c1grdNameList.EditorRange);
        }

        /// <summary>ロストフォーカスしたときにエディタが開いたままになる場合があるため処理を追加</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">ルーティングイベント引数</param>
        private void c1grdNameList_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var grd = sender as C1.WPF.FlexGrid.C1FlexGrid;
            if (grd == null) return;

            var colView = grd.CollectionView as IEditableCollectionView;
            if (colView == null) return;

            // Reselecting the current cell closes an editor that was left open, but only when the
            // collection view is not editing an item. An edit that is still in progress keeps its
            // editor. If the grid's view does not support IEditableCollectionView, the method
            // returns without changes.
            if (!colView.IsEditingItem)
            {
                // 編集状態でない場合は、編集用のコントロール（エディター）を閉じる
                grd.Select(grd.Selection.Row, grd.Selection.Column);
            }
        }
    }
}
