/*
 * Lets the user tick which rooms to output from a list, working on a copy of the collection passed
 * to the constructor. Init binds that copy to lstOutputRoom, subscribes item_PropertyChanged to
 * each room and then calls it once, so the OK, select-all and unselect-all buttons follow the
 * current ticks. Mouse, keyboard and focus handlers keep one row focused and let Space toggle the
 * selected row. Appearance is restored in Init and saved in Closing. OK closes the dialog with
 * DialogResult true, leaving the ticks in OutputRooms.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

// 名前空間
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress
{
    /// <summary>
    /// 室選択ウインドウクラス
    /// </summary>
    public partial class SelectOutputRoomWindow : Window, IContent
    {
        /// <summary>
        /// 室印刷データリスト
        /// </summary>
        public ObservableCollection<OutputRoomDc> OutputRooms { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        /// <summary>
        /// バインドマネージャプロパティ
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();

        /// <summary>
        /// The logger is named after the declaring type, found by reflection from the field
        /// initializer.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="outputRooms">室印刷データリスト</param>
        public SelectOutputRoomWindow(ObservableCollection<OutputRoomDc> outputRooms)
        {
            InitializeComponent();
            // The list, its bindings and every handler use the object CopyInstance returns, not
            // the caller's argument, so results must be read from OutputRooms.
            this.OutputRooms = ReflectionUtility.CopyInstance<ObservableCollection<OutputRoomDc>>(outputRooms, true);
            Init();
            logger.LogInformation(LogUtility.GetEndLog("[起動]室の選択"));
        }


        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public void Init()
        {
            // ListViewのItemsSourceに、室印刷データリスト(ObservableCollection)バインド
            this.lstOutputRoom.ItemsSource = this.OutputRooms;
            
            // LoadedイベントハンドラをLoadedイベント発生時に呼ぶように設定
            this.Loaded -= SelectOutputRoomWindow_Loaded;
            // Removing first keeps a single Loaded handler if Init runs more than once.
            this.Loaded += SelectOutputRoomWindow_Loaded;
            
            // 室印刷データリスト内アイテムのPropertyChangedイベント発生時に
            // item_PropertyChangedメソッドを呼ぶように設定
            foreach (OutputRoomDc item in OutputRooms)
            {
                // Any property change on a subscribed room re-runs item_PropertyChanged, which
                // recounts the whole list. With three rooms, only one ticked and that one with
                // IsAirCondition false, select-all and unselect-all stay enabled but OK is
                // disabled. An empty list disables all three. Only rooms present now are
                // subscribed here.
                item.PropertyChanged += item_PropertyChanged;
            }
            
            // ListViewのPreviewMouseDownイベント発生時にlstOutputRoom_PreviewMouseDownメソッドを呼ぶように設定
            this.lstOutputRoom.PreviewMouseDown += lstOutputRoom_PreviewMouseDown;

            // ListViewのKeyDownイベント発生時にlstOutputRoom_PreviewKeyDownメソッドを呼ぶように設定
            this.lstOutputRoom.PreviewKeyDown += lstOutputRoom_PreviewKeyDown;

            // ListViewのLostFocusイベント発生時にlstOutputRoom_LostFocusメソッドを呼ぶように設定
            this.lstOutputRoom.LostFocus += lstOutputRoom_LostFocus;

            // Button(btnOK)のClickイベント発生時にbtnOK_Clickメソッドを呼ぶように設定
            this.btnOK.Click += btnOK_Click;
            
            // Button(btnAllSelect)のClickイベント発生時にbtnAllSelect_Clickメソッドを呼ぶように設定
            this.btnAllSelect.Click += btnAllSelect_Click;
            
            // Button(btnAllUnSelect)のClickイベント発生時にbtnAllUnSelect_Clickメソッドを呼ぶように設定
            this.btnAllUnSelect.Click += btnAllUnSelect_Click;

            // SelectOutputRoomWindowのClosingイベント発生時にSelectOutputRoomWindow_Closingメソッドを呼ぶように設定
            this.Closing += SelectOutputRoomWindow_Closing;

            // PropertyChangedイベントハンドラを呼ぶ 
            item_PropertyChanged(null, new PropertyChangedEventArgs(""));

            // ウインドウ履歴を復元をする
            PresentationUtility.RestoreFromAppearanceInfo(this, "");
            // The list's key is the prefix plus the control name; SelectOutputRoomWindow_Closing
            // saves under these same two keys, so both sides must change together.
            PresentationUtility.RestoreFromAppearanceInfo(this.lstOutputRoom, "SelectOutputRoom" + this.lstOutputRoom.Name);
        }


        /// <summary>
        /// バインディングメソッド
        /// </summary>
        /// <param name="binder">バインドマネージャ</param>
        public void SetDataContext(BindManager binder)
        {
        }


        #region EventHandler
        /// <summary>
        /// SelectOutputRoomWindow_Loadedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void SelectOutputRoomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ListView
            ListView listView = this.lstOutputRoom;
            if (listView == null) return;

            // 先頭行がすでに選択されているか
            if (listView.SelectedIndex <= 0)
            {
                // An index of -1 (nothing selected) or 0 becomes 0, so the first row is selected
                // on opening, while a later row already selected is kept. ContainerFromIndex gives
                // null when no row container exists for the index, and then focus is not moved.
                listView.SelectedIndex = 0;
            }
            // 行の取得
            ListViewItem selectedItem = listView.ItemContainerGenerator.ContainerFromIndex(listView.SelectedIndex) as ListViewItem;
            // 行にフォーカスの移動
            if (selectedItem != null) selectedItem.Focus();
        }

        /// <summary>
        /// item_PropertyChangedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 室印刷データリスト
            ObservableCollection<OutputRoomDc> outputRooms = OutputRooms;
            // 一つでも未チェックになっている項目がなければ選択ボタンを使えなくする
            this.btnAllSelect.IsEnabled = outputRooms.Where(p => !p.IsChecked).Count() != 0;
            // 一つでもチェックになっている項目がなければ解除ボタンを使えなくする
            this.btnAllUnSelect.IsEnabled = outputRooms.Where(p => p.IsChecked).Count() != 0;
            // 一つでもチェックになって室の設定があるかどうか判定し、なければOKボタンを使えなくする
            this.btnOK.IsEnabled = outputRooms.Where(p => p.IsChecked && p.IsAirCondition).Count() != 0;
        }

        /// <summary>
        /// lstOutputRoom_PreviewMouseDownイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void lstOutputRoom_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // ListView
            ListView listView = this.lstOutputRoom;
            // Nothing happens while the list already has keyboard focus, so ordinary clicks on
            // rows are left to the ListView.
            if (listView == null) return;

            // フォーカスがListViewにあるか
            if (listView.IsKeyboardFocused || listView.IsKeyboardFocusWithin) return;

            // 先頭行がすでに選択されているか
            if (listView.SelectedIndex <= 0)
            {
                // When focus comes from outside, the first row is selected if none or the first is
                // selected, and focus moves to the selected row before the click itself is
                // processed. This preview (tunnelling) event is not marked handled, so the click
                // continues.
                listView.SelectedIndex = 0;
            }
            // 行の取得
            ListViewItem selectedItem = listView.ItemContainerGenerator.ContainerFromIndex(listView.SelectedIndex) as ListViewItem;
            // 行にフォーカスの移動
            if (selectedItem != null) selectedItem.Focus();
        }

        /// <summary>
        /// lstOutputRoom_PreviewKeyDownイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void lstOutputRoom_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space flips the selected row's tick; the key event is not marked handled, so it
            // still reaches the ListView.
            if (e.Key == Key.Space)
            {
                // 行のスペースを押す時、項目のチェック状況を反することができる
                var casObj = this.lstOutputRoom.SelectedItem as OutputRoomDc;
                // With no selected row, or a selected item that is not an OutputRoomDc, there is
                // nothing to toggle.
                if (casObj == null) { return; }
                casObj.IsChecked = !casObj.IsChecked;
            }
        }

        /// <summary>
        /// lstOutputRoom_LostFocusイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void lstOutputRoom_LostFocus(object sender, RoutedEventArgs e)
        {
            var lstOutputRoom = sender as ListView;
            // LostFocus bubbles up from rows and controls inside the list, so the selection is
            // kept while focus moves among them and cleared only when focus leaves the list
            // entirely.
            if (!lstOutputRoom.IsKeyboardFocusWithin)
            {
                // フォーカスがListViewの中ばないとき、選ばれた行を無しにする
                lstOutputRoom.SelectedItem = null;
            }
        }

        /// <summary>
        /// btnOK_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // ウインドウを閉める
            this.DialogResult = true;
        }

        /// <summary>
        /// btnAllSelect_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // 室印刷リストの項目を全部チェックになる
            foreach (OutputRoomDc item in this.OutputRooms) { item.IsChecked = true; }
            // キャンセルボタンのFocusを取る
            this.btnCancel.Focus();
        }

        /// <summary>
        /// btnAllUnSelect_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnAllUnSelect_Click(object sender, RoutedEventArgs e)
        {
            // 室印刷リストの項目をチェック解除する
            foreach (OutputRoomDc item in this.OutputRooms) { item.IsChecked = false; }
            // キャンセルボタンのFocusを取る
            this.btnCancel.Focus();
        }
        
        /// <summary>
        /// SelectOutputRoomWindow_Closingイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void SelectOutputRoomWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 窓の大きさ、位置を復元できる
            PresentationUtility.SaveToAppearanceInfo(this, "");
            // Closing runs on every close, after OK or otherwise, so appearance is saved each
            // time.
            PresentationUtility.SaveToAppearanceInfo(this.lstOutputRoom, "SelectOutputRoom" + this.lstOutputRoom.Name);
        }


        /// <summary>
        /// ListViewColumnHeaderマウスクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-down handled stops it from routing further up from the column
            // header.
            e.Handled = true;
        }

        /// <summary>
        /// ソートイベント
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">ルーティングイベント引数</param>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // The sort property comes from the clicked header's Tag, so each sortable column needs
            // its property path there.
            string path = (sender as GridViewColumnHeader).Tag as string;
            sortListView(this.lstOutputRoom, path, false);
        }

        /// <summary>
        /// リスト要素をソートする
        /// </summary>
        /// <param name="listView">リストビュー</param>
        /// <param name="sortName">ソート名</param>
        /// <param name="isMultiSort">複数ソートか</param>
        private void sortListView(ListView listView, string sortName, Boolean isMultiSort)
        {
            // An empty list records no sort, so a click on it leaves the next click starting from
            // Descending.
            if (listView.Items == null || listView.Items.Count <= 0)
            {
                // 何もしない
            }
            else
            {
                var sds = listView.Items.SortDescriptions.Where(x => x.PropertyName == sortName);
                var direction = ListSortDirection.Descending;
                if (sds.Count() != 0)
                {
                    // A column already sorted flips direction, and a new column starts Descending:
                    // the first click on a column gives Descending, the second Ascending, the
                    // third Descending again.
                    direction = sds.First().Direction == ListSortDirection.Descending
                            ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    // The old entry is removed before the new one is added, so a column never
                    // appears twice.
                    listView.Items.SortDescriptions.Remove(sds.First());
                }
                // With isMultiSort false, as GridViewColumnHeader_Click passes it, other columns'
                // sorts are dropped and only the clicked column sorts.
                if (!isMultiSort) { listView.Items.SortDescriptions.Clear(); }
                listView.Items.SortDescriptions.Add(new SortDescription(sortName, direction));
            }

        }
        #endregion
     }
}
