/*
 * Lets the user tick rooms in a sortable list and returns the choice through DialogResult. The
 * constructor runs the argument through ReflectionUtility.CopyInstance and binds the result to the
 * list; every item's PropertyChanged goes to one handler that recomputes which of the select-all,
 * clear-all and OK buttons are enabled. Mouse and keyboard handlers keep a row focused so Space
 * can toggle its check, and the window and list appearance is restored in Init and saved on
 * Closing under matching keys.
 */
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad6.Model.Session;
using Belnedex.Brarerex.AcLoad6.Presentation.WindowDef;
using Belnedex.Brarerex.AcLoad6.Service;
using Belnedex.Brarerex.AcLoad6.Model.WebServices;
using AlriDex.Common;
using log4net;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Progress
{
    /// <summary>
    /// 空調室リスト選択
    /// </summary>
    public partial class SelectOutputRoomWindow : Window,IContent
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set once in the constructor; the list, the button rules and the select-all and clear-all
        /// loops all work on this collection, not on the constructor's argument.
        /// </summary>
        public ObservableCollection<OutputRoomDc> OutputRooms { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        public SelectOutputRoomWindow(ObservableCollection<OutputRoomDc> outputRooms)
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            this.OutputRooms = ReflectionUtility.CopyInstance<ObservableCollection<OutputRoomDc>>(outputRooms);

            this.Init();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            this.lstOutputRoom.ItemsSource = this.OutputRooms;

            this.Loaded -= new RoutedEventHandler(SelectOutputRoomWindow_Loaded);
            this.Loaded += new RoutedEventHandler(SelectOutputRoomWindow_Loaded);

            // Handlers are attached only to the items present now; rows added to the collection
            // later would not update the buttons.
            foreach (var item in this.OutputRooms)
            {
                item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
            }

            lstOutputRoom.PreviewMouseDown += lstOutputRoom_PreviewMouseDown;
            lstOutputRoom.PreviewKeyDown += lstOutputRoom_PreviewKeyDown;
            lstOutputRoom.LostFocus += lstOutputRoom_LostFocus;

            this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
            this.btnAllSelect.Click += new RoutedEventHandler(btnAllSelect_Click);
            this.btnAllUnSelect.Click += new RoutedEventHandler(btnAllUnSelect_Click);

            this.Closing += new CancelEventHandler(SelectOutputRoomWindow_Closing);

            // Called directly with a null sender to set the initial button states before any item
            // changes.
            item_PropertyChanged(null, new PropertyChangedEventArgs(""));

            // 外観情報の復元
            PresentationUtility.RestoreFromAppearanceInfo(this);
            // The key is "SelectOutputRoom" plus the list name; Closing saves under the same key,
            // so both sides must stay in step for the layout to come back.
            PresentationUtility.RestoreFromAppearanceInfo(lstOutputRoom, "SelectOutputRoom" + lstOutputRoom.Name);

            logger.Info(LogUtility.GetEndLog());
        }

        public void SetDataContext(BindManager binder)
        {
        }

        /// <summary>
        /// ウインドウ初期化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectOutputRoomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var listView = this.lstOutputRoom;
            if (listView == null)
            {
                return;
            }

            // An index of -1 (nothing selected) or 0 both lead to the first row being selected, so
            // the initial focus lands on a row that Space can toggle.
            if (listView.SelectedIndex <= 0)
            {
                listView.SelectedIndex = 0;
            }

            // ContainerFromIndex returns null when the row has no generated container yet, in
            // which case focus is left where it is.
            var item = (object)listView.ItemContainerGenerator.ContainerFromIndex
                (listView.SelectedIndex) as ListViewItem;
            if (item != null)
            {
                item.Focus();
            }
        }

        /// <summary>
        /// アイテムの選択状態が変わったとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var outputRooms = this.OutputRooms;

            // Select-all is enabled while any room is unchecked, clear-all while any is checked,
            // and OK only when a checked room also has IsAirCondition true; e.g. one checked room
            // without air conditioning leaves OK disabled, and an empty list disables all three.
            btnAllSelect.IsEnabled = outputRooms.Where(p => p.IsChecked == false).Count() != 0;
            btnAllUnSelect.IsEnabled = outputRooms.Where(p => p.IsChecked == true).Count() != 0;
            btnOK.IsEnabled = outputRooms.Where(p => p.IsChecked == true && p.IsAirCondition == true).Count() != 0;
        }

        /// <summary>
        /// ListView Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstOutputRoom_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var listView = this.lstOutputRoom;
            if (listView == null)
            {
                return;
            }

            // If the list already holds keyboard focus the click is left to normal selection;
            // otherwise focus is first moved onto a row, as in the Loaded handler.
            if (listView.IsKeyboardFocused || listView.IsKeyboardFocusWithin)
            {
                return;
            }

            if (listView.SelectedIndex <= 0)
            {
                listView.SelectedIndex = 0;
            }

            var item = (object)listView.ItemContainerGenerator.ContainerFromIndex
                (listView.SelectedIndex) as ListViewItem;
            if (item != null)
            {
                item.Focus();
            }
        }

        /// <summary>
        /// ListView KeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstOutputRoom_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the check on the selected row when the row, not the checkbox, has
            // focus; a focused checkbox toggles itself.
            if (e.Key == Key.Space)
            {
                if (e.OriginalSource is CheckBox)
                {
                    return;
                }
                // With no selected room, Space does nothing.
                OutputRoomDc item = lstOutputRoom.SelectedItem as OutputRoomDc;
                if (item == null)
                {
                    return;
                }
                item.IsChecked = !item.IsChecked;
            }
        }

        /// <summary>
        /// ListView LostFocus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstOutputRoom_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from rows and checkboxes, so the selection is cleared only when
            // focus has left the list and all its children.
            var listView = sender as ListView;

            if (!listView.IsKeyboardFocusWithin)
            {
                listView.SelectedItem = null;
            }
        }

        /// <summary>
        /// OKボタンClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window shown with ShowDialog and makes that
            // call return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// 全選択Btn Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.OutputRooms)
            {
                item.IsChecked = true;
            }

            // Focus goes to the cancel button rather than staying on a button that the new check
            // states can disable.
            btnCancel.Focus();
        }

        /// <summary>
        /// 全解除Btn Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllUnSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.OutputRooms)
            {
                item.IsChecked = false;
            }

            btnCancel.Focus();
        }

        private void SelectOutputRoomWindow_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(lstOutputRoom, "SelectOutputRoom" + this.lstOutputRoom.Name);
        }

        /// <summary>
        /// ListView に表示されているデータをソートするための処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 次に Click イベントが走らないようにしている
            e.Handled = true;
        }


        /// <summary>
        /// ListView に表示されているデータをソートするための処理
        /// ListView 内を ScrollViewer で挟んでも処理が動くようになっている
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // ソート対象の ListView を取得
            var sortDataTag = (sender as GridViewColumnHeader).Tag as string;

            // Single-column sort: any previous sort on other columns is dropped.
            sortListView(this.lstOutputRoom, sortDataTag, false);
        }

        /// <summary>
        /// ListView でのソート処理
        /// ListView に表示されているデータでソートをかけるためにはTagに対象の項目名が必要となる
        /// </summary>
        /// <param name="listView"></param>
        /// <param name="sortName"></param>
        /// <param name="isMultiSort"></param>
        private void sortListView(ListView listView, string sortName, bool isMultiSort)
        {
            // データが 0 個の時や null だった時に処理を抜ける
            if (listView.Items == null || listView.Items.Count <= 0)
            {
                return;
            }

            // Clicking a column toggles its direction, starting with descending: first click
            // Descending, second Ascending, third Descending again. The old description for that
            // property is removed before the new one is added, and without isMultiSort every other
            // description is cleared as well.
            var sortResult = listView.Items.SortDescriptions.Where(x =>
                x.PropertyName == sortName);

            var direction = ListSortDirection.Descending;
            if (sortResult.Count() != 0)
            {
                direction = (sortResult.First().Direction == ListSortDirection.Descending)
                    ? ListSortDirection.Ascending : ListSortDirection.Descending;

                listView.Items.SortDescriptions.Remove(sortResult.First());
            }

            if (!isMultiSort)
            {
                listView.Items.SortDescriptions.Clear();
            }
            listView.Items.SortDescriptions.Add(new SortDescription(sortName, direction));
        }

    }
    
}
