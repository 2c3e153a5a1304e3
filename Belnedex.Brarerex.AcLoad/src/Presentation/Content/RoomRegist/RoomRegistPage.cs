/*
 * A WPF content page for room registration that binds page data into the Room control, passes
 * edited data on when the user leaves through a menu, and keeps view state across history
 * restores. SetDataContext rebinds Room to binder.PageData.RoomRegist.Room. OnUnNavigating pushes
 * pending text edits to their bindings, copies room data through ZoneRegist, and merges change
 * flags, with a progress notice shown around the work. The history hooks record the view-item
 * selection when history is created, turn RoomRegist.DoCheck off before a restore and back on
 * afterwards, then reapply the recorded selection.
 */
using System.Reflection;
using System.Windows;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist;
using log4net;
using C1.WPF.FlexGrid;
using System.ComponentModel;
using AlriDex.WPF.C1;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist {
    /// <summary>
    /// 室登録画面を提供します
    /// </summary>
    public partial class RoomRegistPage : ContentPage {
        /// <summary>
        /// The selection index is captured in OnHistoryCreated and written back in
        /// OnHistoryResotored, so the view-item combo keeps its position across a restore.
        /// </summary>
        int viewItemIndex = 0;

        ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);
        /// <summary>
        /// 室登録ページのインスタンスを初期化します
        /// </summary>
        /// <param name="appWindowManager">親のウィンドウマネージャ。</param>
        public RoomRegistPage(AppWindowManager appWindowManager = null) : base(appWindowManager) {
            // InitializeComponent and Init run here only in design mode.
            if (DesignerProperties.GetIsInDesignMode(this)) {
                InitializeComponent();
                Init();
            }

            // Registers the "RoomRegist.Room" history key with a null value.
            HistoryDataContextContainer[new HistoryDataSettings("RoomRegist.Room")] = null;
        }

        public override void SetDataContext(BindManager binder) {
            // The binding is timed and logged under the given label.
            DevelopmentUtility.WatchElapsedMilliseconds("室登録ページのバインド ", () => { 
                // リフレッシュ時は選択タブは「室概要」にする
                if (WM.Status.HasFlag(WindowStatus.WindowRefreshing)){
                    this.Room.RoomInfo.tabRoom.SelectedIndex = 0;
                }
                
                // バインド前にDataContextを更新しておかないと、検索グリッドに値が表示されない
                this.Room.DataContext = null;
                // Setting null first makes WPF see a change even when the same Room object is
                // assigned again, so bindings under Room re-evaluate.
                this.Room.DataContext = binder.PageData.RoomRegist.Room;
                this.Room.SetDataContext(binder);
            });
        }

        public override void Init() {
            logger.Info(LogUtility.GetStartLog());
            base.Init();
            logger.Info(LogUtility.GetEndLog());
        }

        //------------------------------
        // メニューボタン押下
        //------------------------------
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e) {
            logger.Info(LogUtility.GetStartLog());
            // Only the page that raised the event does the recalculation.
            if (e.OriginalSource != this) {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // 再計算処理を行う前にUI側で保持しているデータをバインドされている変数にセットしておく
            WM.Notificator.Notify(new Notification() { Message = "再計算中...", Progress = new ProgressSettings() { IsIndeterminate = true } });
            PresentationUtility.TextUpdateSource();

            // 移動元を状態に応じて、ゾーン登録ページにデータを保持、室登録ページにデータを保持
            ZoneRegist.ZoneRegist.CopyRoomRegist();

            // The OR can set the document flag but never clears it. If the view page changed and
            // the document had not, the document becomes marked as changed.
            WM.IsDocumentDataChanged = WM.IsViewPageDataContextChanged || WM.IsDocumentDataChanged;

            // A blank message with a hidden progress bar clears the indeterminate notice shown
            // earlier.
            WM.Notificator.Notify(new Notification() { Message = " ", Progress = new ProgressSettings { IsHidden = true } });

            logger.Info(LogUtility.GetEndLog());
        }

        //------------------------------
        // 履歴データの取得後
        //------------------------------
        public override void OnHistoryCreated(object sender, AppWindowManagerEventArgs e) {
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryRestoring(sender, e);
            if (WM.NavigatedPage != this) {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // 表示項目の選択位置を履歴を戻す前に記録しておく
            viewItemIndex = Room.cmbViewItem.SelectedIndex;

            C1FlexGrid currentGrid = null;
            // RoomSheet's grid is checked first, so it wins if both grids report focus.
            if (Room.RoomSheet.c1grdRoomSheet.IsFocused == true) {
                currentGrid = Room.RoomSheet.c1grdRoomSheet;
            } else if (Room.RoomInfo.Structure.c1grdStructure.IsFocused == true) {
                currentGrid = Room.RoomInfo.Structure.c1grdStructure;
            }
            // A sum is reported only for a focused grid in ListBox selection mode.
            if (currentGrid != null && currentGrid.SelectionMode == SelectionMode.ListBox) {
                string summaryText = "合計=" + C1FlexGridUtility.TryGetSelectionSummary(currentGrid).ToString();
                WM.Notify(new Notification() { C1Sum = summaryText });
            }
            logger.Info(LogUtility.GetEndLog());
        }

        //------------------------------
        // 履歴データが戻された前
        //------------------------------
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e) {
            base.OnHistoryRestoring(sender, e);
            if (WM.NavigatedPage != this) {
                return;
            }
            // Checks stay off while restored data is written back and are turned on again in
            // OnHistoryResotored.
            RoomRegist.DoCheck = false;
        }

        //------------------------------
        // 履歴データが戻された後
        //------------------------------
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e) {
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryResotored(sender, e);
            if (WM.NavigatedPage != this) {
                logger.Info(LogUtility.GetEndLog());
                return;
            }
            RoomRegist.DoCheck = true;

            Room.cmbViewItem.SelectedIndex = viewItemIndex;
            // After a restore, the structure grid's selection resets to the first row and the room
            // sheet grid is redrawn.
            Room.RoomInfo.Structure.c1grdStructure.SelectedIndex = 0;
            Room.RoomSheet.c1grdRoomSheet.Invalidate();
            // Clearing this flag after the restore means OnUnNavigating only carries it into
            // IsDocumentDataChanged when later edits set it again.
            WM.IsViewPageDataContextChanged = false;
            logger.Info(LogUtility.GetEndLog());

        }
    }
}
