/*
 * Dialog for choosing directions, taking and returning them as a comma-separated list of
 * DirectionTypes integer values. Init builds one row per direction except なし and 水平. A row starts
 * checked when its number is in the input, and it is marked "○" when a passed room has
 * ComponentTypes.窓ガラス or 外壁 facing that way. OK writes the checked set back to
 * OtherTotalDirections and sets DialogResult. The all-select and all-unselect buttons set every
 * row. Every row change re-enables or disables those two buttons. Window and list appearance are
 * restored in Init and saved on Closing.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Reflection;
using AlriDex.Common;
using Aspose.Cells;
using System.Data;
using System.ComponentModel;
using Belnedex.Brarerex.AcLoad7.Model;
using System.Collections.ObjectModel;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// SelectDirectionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectDirectionWindow : Window, IContent
    {
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// Comma-separated integer values, for example "2,5". It holds the input (with null turned
        /// into "") until OK replaces it, so a caller reading it after a cancel gets the input
        /// back.
        /// </summary>
        public string OtherTotalDirections { get; private set; } = "";

        /// <summary>
        /// logger
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Rows bound to lstDirection. It stays an empty collection when Init does not build it.
        /// </summary>
        private ObservableCollection<OtherDirectionItemDc> directionsItemSource = new ObservableCollection<OtherDirectionItemDc>();

        private ObservableCollection<Room> rooms = new ObservableCollection<Room>();

        public SelectDirectionWindow(string otherTotalDirections, ObservableCollection<Room> rooms)
        {
            logger.LogInformation(LogUtility.GetStartLog("otherTotalDirections:{0}", otherTotalDirections));

            // Must run before Init, which uses lstDirection and the buttons.
            InitializeComponent();
            this.OtherTotalDirections = otherTotalDirections ?? "";
            this.rooms = rooms;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("otherTotalDirections:{0}", otherTotalDirections));
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        public void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // 方位リストを作成する。
            var ztItemSource = this.BM?.PageData?.ZoneRegist?.ZoneTree?.ZtItemSource;
            // Rows are built only when the zone tree has exactly one item. With none or several,
            // the list stays empty and both all-select buttons end up disabled.
            if (ztItemSource != null
                && ztItemSource.Count == 1)
            {
                // An input of "" splits into one empty entry that matches no number, so every row
                // starts unchecked. Input "2,5" checks exactly the rows whose (int)direction is 2
                // or 5.
                var totalDirections = this.OtherTotalDirections.Split(',');

                this.directionsItemSource = new ObservableCollection<OtherDirectionItemDc>();
                foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
                {
                    if (direction == DirectionTypes.なし || direction == DirectionTypes.水平)
                    {
                        continue;
                    }

                    var directionItem = new OtherDirectionItemDc()
                    {
                        Direction = direction,
                        IsChecked = (Array.IndexOf(totalDirections, ((int)direction).ToString()) > -1),
                    };

                    // 対象室に当該方位の外壁・窓があれば計算方位とする
                    if (this.rooms != null)
                    {
                        foreach (var room in this.rooms)
                        {
                            // Each room is matched by ID against the room page's items. The first
                            // room with a window glass or outer wall in this direction marks the
                            // row and stops the search.
                            var roomDc = this.BM.PageData.RoomRegist.Room.RoomItemSource.Find(x => x.ID == room.ID);
                            if (roomDc != null
                                && roomDc.StructureItemsSource.Exists(x => (x.StructureType == ComponentTypes.窓ガラス || x.StructureType == ComponentTypes.外壁) && x.Direction == direction))
                            {
                                directionItem.CalcDirection = "○";
                                break;
                            }
                        }
                    }

                    this.directionsItemSource.Add(directionItem);
                }
                this.lstDirection.ItemsSource = this.directionsItemSource;
            }

            // 画面初期化
            this.Loaded -= SelectDirectionWindow_Loaded;
            // Removing the handler before adding it keeps Loaded subscribed only once if Init runs
            // again.
            this.Loaded += SelectDirectionWindow_Loaded;

            foreach (var item in this.directionsItemSource)
            {
                // Rows are subscribed after they are built with their initial IsChecked values, so
                // building them fires no handler.
                item.PropertyChanged += this.item_PropertyChanged;
            }

            this.lstDirection.PreviewKeyDown += lstDirection_PreviewKeyDown;
            this.lstDirection.PreviewMouseDown += lstDirection_PreviewMouseDown;
            this.lstDirection.LostFocus += lstDirection_LostFocus;

            this.btnOK.Click += btnOK_Click;
            this.btnAllSelect.Click += btnAllSelect_Click;
            this.btnAllUnSelect.Click += btnAllUnSelect_Click;

            this.Closing += SelectDirectionWindow_Closing;

            // 全選択・全解除ボタンの状態を更新
            this.item_PropertyChanged(null, new PropertyChangedEventArgs(""));


            PresentationUtility.RestoreFromAppearanceInfo(this);
            // The list's state is keyed by "SelectDirection" plus its Name. Closing saves under
            // the same key, so the two must stay in step.
            PresentationUtility.RestoreFromAppearanceInfo(this.lstDirection, "SelectDirection" + this.lstDirection.Name);

            logger.LogInformation(LogUtility.GetEndLog());
        }

        public void SetDataContext(BindManager binder)
        {
        }

        private void SelectDirectionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var lv = this.lstDirection;
            if (lv == null)
            {
                return;
            }

            // No selection (-1) and index 0 both become 0. The row's container then gets keyboard
            // focus so Space works at once, and ?. skips focusing when no container has been
            // generated yet.
            if (lv.SelectedIndex <= 0)
            {
                lv.SelectedIndex = 0;
            }
            (lv.ItemContainerGenerator.ContainerFromIndex(lv.SelectedIndex) as ListViewItem)?.Focus();
        }

        /// <summary>
        /// ヘッダクリック時イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the header mouse-down from travelling further along
            // its route.
            e.Handled = true;
        }

        /// <summary>
        /// Ignores sender and args and recounts every row on each change. Init also calls it once
        /// with a null sender to set the initial button state. Example: with all rows checked,
        /// all-select is disabled and all-unselect is enabled.
        /// </summary>
        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 転記
            var dcs = this.directionsItemSource;

            this.btnAllSelect.IsEnabled = (dcs.Where(p => p.IsChecked == false).Count() != 0);
            this.btnAllUnSelect.IsEnabled = (dcs.Where(p => p.IsChecked == true).Count() != 0);
        }

        /// <summary>
        /// 選択行でスペースキーを押したら、当該選択行のチェックを切り替える。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstDirection_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through untouched. Toggling IsChecked raises PropertyChanged, which
            // refreshes the buttons.
            if (e.Key != Key.Space)
            {
                return;
            }

            var item = this.lstDirection.SelectedItem as OtherDirectionItemDc;
            if (item == null)
            {
                return;
            }
            item.IsChecked = !item.IsChecked;
        }

        /// <summary>
        /// リストビューにフォーカスが無いときクリックしたら、フォーカスを強制移動する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstDirection_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var lv = this.lstDirection;
            if (lv == null)
            {
                return;
            }

            // Acts only when focus is outside the list. Clicks inside an already focused list are
            // left to normal selection.
            if (lv.IsKeyboardFocused || lv.IsKeyboardFocusWithin)
            {
                return;
            }

            if (lv.SelectedIndex <= 0)
            {
                lv.SelectedIndex = 0;
            }
            (lv.ItemContainerGenerator.ContainerFromIndex(lv.SelectedIndex) as ListViewItem)?.Focus();
        }

        /// <summary>
        /// リストフォーカスなくなったら選択なしにする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstDirection_LostFocus(object sender, RoutedEventArgs e)
        {
            var lv = sender as ListView;
            // LostFocus also bubbles up from rows. The selection is cleared only once focus has
            // left the list and all its children.
            if (!lv.IsKeyboardFocusWithin)
            {
                lv.SelectedItem = null;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Output follows the row order, which is the ascending value order from
            // Enum.GetValues, not the input order. Input "5,2" with both rows still checked comes
            // back as "2,5". No checked rows gives "".
            var checkedDirections = this.directionsItemSource.Where(p => p.IsChecked);
            var directions = checkedDirections
                .Select(s => ((int)s.Direction).ToString()).ToArray();
            this.OtherTotalDirections = string.Join(",", directions);

            // For a window shown with ShowDialog, this closes it, which raises Closing.
            this.DialogResult = true; // OKボタンを選択したものとする。
        }

        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // Each assignment that changes a value raises PropertyChanged, so the buttons are
            // correct once the loop ends.
            foreach (var item in this.directionsItemSource)
            {
                item.IsChecked = true;
                // 計算方位は保持しておくからフラグのみ書き換え
            }
            // The button click took focus, so a row is selected and focused again, as in the
            // Loaded handler.
            var lv = this.lstDirection;
            if (lv.SelectedIndex <= 0)
            {
                lv.SelectedIndex = 0;
            }
            (lv.ItemContainerGenerator.ContainerFromIndex(lv.SelectedIndex) as ListViewItem).Focus();
        }

        private void btnAllUnSelect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.directionsItemSource)
            {
                item.IsChecked = false;
                // 計算方位は保持しておくからフラグのみ書き換え
            }
            var lv = this.lstDirection;
            if (lv.SelectedIndex <= 0)
            {
                lv.SelectedIndex = 0;
            }
            (lv.ItemContainerGenerator.ContainerFromIndex(lv.SelectedIndex) as ListViewItem).Focus();
        }

        private void SelectDirectionWindow_Closing(object sender, CancelEventArgs e)
        {
            // Appearance is saved on every close, whether by OK or by any other way.
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(this.lstDirection, "SelectDirection" + this.lstDirection.Name);
        }
    }
}
