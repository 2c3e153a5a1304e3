/*
 * Code-behind for the room registration page that binds room data, recalculates when the user
 * leaves the page, and keeps view state across history snapshots. Leaving the page flushes pending
 * text edits and runs ZoneRegist.CopyRoomRegist. It also merges the view-changed flag into the
 * document-changed flag, all under a progress notification. OnHistoryCreated saves the selected
 * view item index, OnHistoryRestoring switches RoomRegist.DoCheck off, and OnHistoryResotored
 * switches it back on and restores the index. Most handlers return early unless this page is the
 * navigated page.
 */
using System;
using System.ComponentModel;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Reflection;
using System.Windows;
using AlriDex.WPF.C1;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.CommonEntity;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室登録ページ
    /// </summary>
    public partial class RoomRegistPage : ContentPage
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private readonly ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 保管した表示項目のindex
        /// </summary>
        private int viewItemIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public RoomRegistPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            // Only in the designer does the constructor build the XAML tree and call Init itself.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();

                this.Init();
            }

            // Registers this page's history slot under the key "RoomRegist.Room" with a null
            // value.
            this.HistoryDataContextContainer[new HistoryDataSettings("RoomRegist.Room", false)] = null;
        }

        /// <summary>
        /// バインド
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            // The binding work is wrapped in WatchElapsedMilliseconds under the given label.
            AlriDex.Common.DevelopmentUtility.WatchElapsedMilliseconds
                ("室登録ページのバインド ", () =>
                {
                    // While the window is still loading, the room tab resets to the first tab.
                    if (this.WM.Status.HasFlag(AlriDex.WPF.WindowStatus.Loading))
                    {
                        this.Room.RoomInfo.tabRoom.SelectedIndex = 0;
                    }

                    //データバインド
                    this.Room.DataContext = null;
                    // Clearing DataContext first means that assigning the same object again still
                    // counts as a change, since WPF raises no change when a dependency property
                    // gets an equal value.
                    this.Room.DataContext = binder.PageData.RoomRegist.Room;
                    // Passes the binder on so the child control can bind its own parts.
                    this.Room.SetDataContext(binder);
                });

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // Start and end log entries bracket the base initialisation.
            this.logger.LogInformation(LogUtility.GetStartLog());
            base.Init();
            this.logger.LogInformation(LogUtility.GetEndLog());
        }


        /// <summary>
        /// ページ遷移時イベント
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AppWindowManagerEventArgs"/> instance containing the event data.</param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Only the page currently navigated to logs the transition.
            if (this.WM.NavigatedPage != this)
            {
                return;
            }

            // 遷移ログ
            this.logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));

        }

        /// <summary>
        /// ページ遷移時イベント
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AppWindowManagerEventArgs"/> instance containing the event data.</param>
        /// Bindする前にnullが入らないか注意する。
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            //自身のページのみ処理を通す（ページ遷移の都度、遷移するページ、遷移していきたページなど両方に通ってしまう）
            if (e.OriginalSource != this)
            {
                return;
            }
            // The indeterminate progress notice stays up until the hide notification after the
            // copy step.
            this.WM.Notificator.Notify(new Notification
            {
                Message = "再計算中...",
                Progress = new ProgressSettings { IsIndeterminate = true }
            });
            //編集中の部位もあるため、バインドを全て切る（未編集の項目は通らないはず）
            PresentationUtility.TextUpdateSource();

            //室登録で計算された変数のうち、部位に依存する変数を更新する。
            ZoneRegist.ZoneRegist.CopyRoomRegist();

// OR-ing keeps a document-changed flag that is already true and adds any view changes made on this
// page.
WM.IsDocumentDataChanged = WM.IsViewPageDataContextChanged | WM.IsDocumentDataChanged;
            // A blank message with IsHidden clears the progress notice shown above.
            this.WM.Notificator.Notify(new Notification
            {
                Message = " ",
                Progress = new ProgressSettings { IsHidden = true }
            });

            // 遷移ログ
            this.logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        /// <summary>
        /// Records the view item index so OnHistoryResotored can bring the view back, and refreshes
        /// the selection sum.
        /// </summary>
        public override void OnHistoryCreated(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);

            if (this.WM.NavigatedPage != this)
            {
                return;
            }
            //切れ切れで出来上がった履歴データ前提のため、部屋登録の履歴の位置を保持しておく。
            this.viewItemIndex = this.Room.cmbViewItem.SelectedIndex;

            //クリックしたgridを取得
            C1FlexGrid targetGrid = null;
            // Only a grid with keyboard focus is considered, so if neither grid is focused no sum
            // is shown.
            if (this.Room.RoomSheet.c1grdRoomSheet.IsFocused == true)
            {
                targetGrid = this.Room.RoomSheet.c1grdRoomSheet;
            }
            else if (this.Room.RoomInfo.Structure.c1grdStructure.IsFocused == true)
            {
                targetGrid = this.Room.RoomInfo.Structure.c1grdStructure;
            }

            //クリックした表　かつ　行範囲選択の場合
            if (targetGrid != null && targetGrid.SelectionMode == SelectionMode.RowRange)
            {
                //選択したセルの合計を計算
                var sum = "合計=" + C1FlexGridUtility.TryGetSelectionSummary(targetGrid).ToString();
                // The sum of the selected cells reaches the window as text prefixed with 合計=.
                this.WM.Notify(new Notification() { C1Sum = sum });
            }

        }

        /// <summary>
        /// Turning DoCheck off here and back on in OnHistoryResotored brackets the restore of each
        /// structure.
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);
            if (this.WM.NavigatedPage != this)
            {
                return;
            }
            //各部位の履歴復元に際して、carvas等が初期化されると、部位情報へ値が誤って入る。選択状態も変わってしまう。そのため、一時的にDoCheckを止める。
            RoomRegist.DoCheck = false;
        }


        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryResotored(sender, e);
            if (this.WM.NavigatedPage != this)
            {
                return;
            }

            //部位矩形を再描画処理の前に実行することで、チェックboxと選択された矩形の関係性を最新の状態に保つ
            RoomRegist.DoCheck = true;

            // The index saved in OnHistoryCreated is applied to the combo box and, cast directly,
            // to the sheet's view type, so the combo order must match the RoomRegistViewItemType
            // values.
            this.Room.cmbViewItem.SelectedIndex = this.viewItemIndex;
            this.Room.RoomSheet.RoomRegistViewItemType = (RoomRegistViewItemType)this.viewItemIndex;
            // The structure grid returns to its first row, and the room sheet is redrawn next.
            this.Room.RoomInfo.Structure.c1grdStructure.SelectedIndex = 0;
            this.Room.RoomSheet.c1grdRoomSheet.Invalidate();

            //復元後はビューデータはそのままの状態のため
            this.WM.IsViewPageDataContextChanged = false;
        }

    }
}
