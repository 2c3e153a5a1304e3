/*
 * Shows a picker window listing the window roofs (ひさし) from
 * BM.PageData.GlassStructure.WindowRoof.NameListItemSource, with a detail list and an image for
 * the selected one, and hands the chosen name back through SelectedName and IsSelected. Assigning
 * SelectedName rebuilds the list: a "(なし)" entry with ID 0 comes first, then one WindowRoofDc for
 * each entry with a positive ID. Each WindowRoofDc carries WindowRoofInfoDc rows, limited to the
 * dimensions its roof type uses. Selection changes refresh the detail pane through
 * ChangeCurrentWindowRoof. Double-click or Enter records the selection and closes the window,
 * while Esc closes it without recording. The layout is restored in Init and saved on Closing under
 * "RoomRegist"-prefixed keys in BM.Settings.AppearanceInfo.
 */
using AlriDex.Common;
using AlriDex.WPF.C1;
using log4net;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.General;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist.Popup;
using Belnedex.Brarerex.AcLoad6.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// SearchWindowRoofWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchWindowRoofWindow : Window, IContent
    {
        /// <summary>
        /// ログ出力用
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ウィンドウ管理クラス
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        /// <summary>
        /// データバインドクラス
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// 指定された名称
        /// </summary>
        public string SelectedName
        {
            // Every assignment rebuilds the whole list from page data, not just the selection; the
            // name itself is only matched later in lstWindowRoofs_Loaded.
            set
            {
                selectedName = value;
                setWindowRoofData();
                // The count is zero only when no entry has a positive ID, because the "(なし)" row
                // is added only alongside real entries.
                if ((windowRoofItemSource.Count) == 0)
                {
                    tbkNoData.Text = "ひさしはありません。";
                }
            }
            get
            {
                return selectedName;
            }
        }
        /// <summary>
        /// 指定された名称
        /// </summary>
        private string selectedName { get; set; }

        /// <summary>
        /// なんか選択されたか
        /// </summary>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// ひさしの一覧ItemsSource
        /// </summary>
        private ObservableCollection<WindowRoofDc> windowRoofItemSource { get; set; } = new ObservableCollection<WindowRoofDc>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="defaultName">デフォルトで選択状態にさせる名称を指定</param>
        public SearchWindowRoofWindow(string defaultName)
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            // This must follow InitializeComponent, because the setter writes to lstWindowRoofs
            // and tbkNoData. It runs before Init registers the Loaded handler, but Loaded fires
            // later, so that handler still sees the filled list and this name.
            this.SelectedName = defaultName;

            Init();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            // 外観情報を設定
            PresentationUtility.RestoreFromAppearanceInfo(this);
            // The keys are "RoomRegist" plus the control name, the same keys Window_Closing
            // writes, so a saved layout is read back here on the next open.
            PresentationUtility.RestoreFromAppearanceInfo(lstWindowRoofs, $"{nameof(RoomRegist)}{lstWindowRoofs.Name}");
            PresentationUtility.RestoreFromAppearanceInfo(lstWindowRoofInfo, $"{nameof(RoomRegist)}{lstWindowRoofInfo.Name}");

            // The grid column width and row height are applied only if an earlier close stored
            // them; otherwise the sizes from the markup stay.
            if(BM.Settings.AppearanceInfo.ContainsKey($"{nameof(RoomRegist)}WindowRoofGridColumn"))
            {
                this.grdCol.Width = new GridLength(BM.Settings.AppearanceInfo[$"{nameof(RoomRegist)}WindowRoofGridColumn"].Width);
            }
            if(BM.Settings.AppearanceInfo.ContainsKey($"{nameof(RoomRegist)}WindowRoofGridRow"))
            {
                this.grdRow.Height = new GridLength(BM.Settings.AppearanceInfo[$"{nameof(RoomRegist)}WindowRoofGridRow"].Height);
            }

            // 一覧のロード時と選択変更時の処理
            lstWindowRoofs.Loaded += new RoutedEventHandler(lstWindowRoofs_Loaded);
            // The selection handler keeps the detail pane, image and background in step with the
            // highlighted row.
            lstWindowRoofs.SelectionChanged += new SelectionChangedEventHandler(lstWindowRoofs_SelectionChanged);

            // 閉じたときの処理
            Closing += new CancelEventHandler(Window_Closing);

            // [Esc]で閉じる
            this.PreviewKeyDown += new KeyEventHandler(SearchWindowRoofWindow_PreviewKeyDown);

            logger.Info(LogUtility.GetEndLog());
        }
        /// <summary>
        /// データバインド情報の設定（処理なし）
        /// </summary>
        /// <param name="binder">データバインド情報</param>
        public void SetDataContext(BindManager binder)
        {
        }

        /// <summary>
        /// 選択したものをセットする
        /// </summary>
        private void lstWindowRoofs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ChangeCurrentWindowRoof reads lstWindowRoofs.SelectedItem directly, so the event
            // arguments are not needed.
            ChangeCurrentWindowRoof();
        }

        /// <summary>
        /// ダブルクリックでDialogをCloseする
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 選択されているものをセットしてWindowを閉じる
            setSelectedName();

            // Closing raises Window_Closing, which saves the layout; the caller then reads
            // SelectedName and IsSelected.
            this.Close();
        }
        /// <summary>
        /// カラムヘッダークリック無効
        /// </summary>
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-down as handled stops it from routing further, so header clicks
            // have no effect.
            e.Handled = true;
        }

        /// <summary>
        /// [Enter]で閉じる
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same value, so either name matches the Enter key.
            if (e.Key == Key.Return)
            {
                // 選択されているものをセットしてWindowを閉じる
                setSelectedName();
                this.Close();
            }
        }

        /// <summary>
        /// 一覧のロード時
        /// </summary>
        private void lstWindowRoofs_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // The handler is attached only to lstWindowRoofs in Init, so the sender is normally
            // that list.
            var listView = sender as System.Windows.Controls.ListView;
            if (listView == null)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }
            // This relies on setWindowRoofData having set ItemsSource to an
            // ObservableCollection<WindowRoofDc>, which the constructor does before the window
            // loads.
            var dataItemSource = (ObservableCollection<WindowRoofDc>)listView.ItemsSource;

            // 指定された名称を選択状態にする
            if (dataItemSource.Count > 0)
            {
                // 指定された名称と同じ行データを取得
                var selectedData = dataItemSource.FirstOrDefault(x => x.WindowRoofName == this.SelectedName);
                // When the name is not found, row 0 is chosen, and that row is always "(なし)" when
                // the list has entries. For example, a default name that no longer exists selects
                // "(なし)".
                if (selectedData == null)
                {
                    // 指定された名称と同じ行データが見つからない場合は先頭データに自動的に戻す
                    selectedData = dataItemSource[0];
                }

                // 指定された行を選択状態にする
                listView.SelectedItem = selectedData;

                //選択された行データが見えるようにスクロールする
                listView.ScrollIntoView(selectedData);

                // フォーカスする
                (listView.ItemContainerGenerator.ContainerFromItem(selectedData) as ListBoxItem)?.Focus();
            }
            // Loaded can fire more than once for an element, so the handler detaches itself after
            // the first run to keep a later load from resetting the user's selection.
            listView.Loaded -= new RoutedEventHandler(lstWindowRoofs_Loaded);

            logger.Info(LogUtility.GetEndLog());
        }


        /// <summary>
        /// [Esc]で閉じる
        /// </summary>
        private void SearchWindowRoofWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Preview handling on the window sees Esc before the child lists do. The window closes
            // without calling setSelectedName, so IsSelected stays false.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 閉じた時
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 外観情報を保存
            PresentationUtility.SaveToAppearanceInfo(this);
            // These run on every way of closing (Esc, Enter, double-click, title bar) and mirror
            // the restore calls in Init.
            PresentationUtility.SaveToAppearanceInfo(lstWindowRoofs, $"{nameof(RoomRegist)}{lstWindowRoofs.Name}");
            PresentationUtility.SaveToAppearanceInfo(lstWindowRoofInfo, $"{nameof(RoomRegist)}{lstWindowRoofInfo.Name}");

            // Only the numeric Value of each GridLength is stored, and Init reads it back as a
            // GridLength built from that number. Both entries are overwritten on every close.
            BM.Settings.AppearanceInfo[$"{nameof(RoomRegist)}WindowRoofGridColumn"] = new AcLoad6.Model.Entity.AppearanceInfo() { Width = (double)this.grdCol.Width.Value };
            BM.Settings.AppearanceInfo[$"{nameof(RoomRegist)}WindowRoofGridRow"] = new AcLoad6.Model.Entity.AppearanceInfo() { Height = (double)this.grdRow.Height.Value };
        }

        /// <summary>
        /// 選択されているものをセットする
        /// </summary>
        private void setSelectedName()
        {
            // If nothing is selected, selectedName keeps its earlier value but IsSelected still
            // becomes true.
            var windowRoof = lstWindowRoofs.SelectedItem as WindowRoofDc;
            if (windowRoof != null)
            {
                // This writes the private backing property, which skips the public setter, so the
                // list is not rebuilt while the window is closing.
                this.selectedName = windowRoof.WindowRoofName;
            }
            this.IsSelected = true;
        }
        #region よく使う処理

        /// <summary>
        /// ひさしの一覧用データ設定
        /// </summary>
        private bool setWindowRoofData()
        {
            // The result becomes true only once at least one real entry has been added; the
            // SelectedName setter ignores it.
            var ret = false;
            // 初期化
            windowRoofItemSource = new ObservableCollection<WindowRoofDc>();
            // 本体
            var data = BM.PageData.GlassStructure.WindowRoof.NameListItemSource.Where(wr => wr.ID > 0);
            if(data.Count() > 0)
            {
                // This row is placed first so it sits at index 0, the fallback used in
                // lstWindowRoofs_Loaded. Its null info source makes ChangeCurrentWindowRoof
                // disable the detail list and hide the image.
                windowRoofItemSource.Add(new WindowRoofDc() { WindowRoofIcon = null, ID = 0, WindowRoofName = "(なし)", WindowRoofInfoItemsSource = null});

                foreach (var item in data)
                {
                    WindowRoofDc dc = new WindowRoofDc();
                    dc.ID = item.ID;
                    // The cast assumes every entry in the name list is a GlassRoofEntity, and it
                    // throws otherwise.
                    dc.WindowRoofName = ((GlassRoofEntity)item).Name;
                    dc.TypeName = "ひさし";
                    dc.Type = item.RoofType;

                    string name;
                    string value;
                    // The first info row is a header showing the type name. Its constructor sets
                    // the flags that decide which dimension rows follow.
                    var windowRoofInfo = new WindowRoofInfoDc(item.RoofTypeName, item.RoofType);
                    dc.WindowRoofInfoItemsSource.Add(windowRoofInfo);
                    if (windowRoofInfo.Bd1)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.Bd1);
                        // A missing dimension is shown as "0 mm". The format adds group separators
                        // and drops decimals, so 1500 gives "1,500 mm" under a culture that uses
                        // commas.
                        value = item.Bd1 != null ? item.Bd1.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.BOfSmall)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.BOfSmall);
                        value = item.BOfSmall != null ? item.BOfSmall.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.Bd2)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.Bd2);
                        value = item.Bd2 != null ? item.Bd2.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.HofLarge)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.HofLarge);
                        value = item.HofLarge != null ? item.HofLarge.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.Hd)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.Hd);
                        value = item.Hd != null ? item.Hd.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.HofSmall)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.HofSmall);
                        value = item.HofSmall != null ? item.HofSmall.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.V1)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.V1);
                        value = item.V1 != null ? item.V1.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.V2)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.V2);
                        value = item.V2 != null ? item.V2.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }
                    if (windowRoofInfo.W)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.W);
                        value = item.W != null ? item.W.Value.ToString("#,0 mm") : "0 mm";
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc($"寸法{name}", value));
                    }

                    // A note row is added only when the note has visible characters.
                    if (!string.IsNullOrWhiteSpace(item.Note))
                    {
                        dc.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("備考", item.Note));
                    }

                    windowRoofItemSource.Add(dc);
                    ret = true;
                }
            }
            // A new collection instance is assigned on every rebuild, so the list always shows the
            // latest one. The detail pane is then refreshed for it.
            lstWindowRoofs.ItemsSource = windowRoofItemSource;
            ChangeCurrentWindowRoof();
            return ret;
        }

        /// <summary>
        /// 現在のひさし情報の表示切り替え
        /// </summary>
        private void ChangeCurrentWindowRoof()
        {
            // isNoData starts as an empty-list test and is widened below when the selected row has
            // no info rows.
            var isNoData = false;

            // 一覧のデータソースがnullまたはカウントが0件ならTrue
            if (windowRoofItemSource == null || windowRoofItemSource.Count == 0)
            {
                isNoData = true;
            }

            // データ無しの表示切替
            tbkNoData.Visibility = isNoData ? Visibility.Visible : Visibility.Collapsed;

            System.Windows.Controls.ListView listView = lstWindowRoofs;
            WindowRoofDc selectItem = null;
            // データがあり、選択されている時
            if (!isNoData && listView.SelectedItem != null)
            {
                // 現在のひさし情報
                selectItem = listView.SelectedItem as WindowRoofDc;
            }
            // 現在の資材情報のItemsSource
            if (selectItem?.WindowRoofInfoItemsSource != null)
            {
                lstWindowRoofInfo.DataContext = selectItem?.WindowRoofInfoItemsSource;
            }
            else
            {
                lstWindowRoofInfo.DataContext = null;
                // This is set after tbkNoData is updated, so "(なし)" or no selection disables the
                // pane and greys the background without showing the no-data text.
                isNoData = true;
            }

            // 現在の資材情報の有効無効
            lstWindowRoofInfo.IsEnabled = !(isNoData);

            // 表示非表示の設定
            imgImage.Visibility = isNoData ? Visibility.Hidden : Visibility.Visible;

            // 背景色の設定
            bdrImage.Background = isNoData ? SystemColors.ControlBrush : new SolidColorBrush(Colors.White);

            // The image is reloaded only for a selected row, including "(なし)", whose Type stays at
            // the enum default. With no selection, the old source stays but the image is hidden.
            if (selectItem != null)
            {
                ImageSourceConverter ISC = new ImageSourceConverter();
                string source = PresentationUtility.GetSelectWindowRoofImageFullPath(selectItem.Type);
                // An empty path clears the image; any other path goes through
                // ImageSourceConverter.
                if (source.Length > 0)
                {
                    imgImage.Source = (ImageSource)ISC.ConvertFromString(source);
                }
                else
                {
                    imgImage.Source = null;
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// ひさしの一覧用データ
    /// </summary>
    class WindowRoofDc : INotifyPropertyChanged
    {
        /// <summary>
        /// 変更通知イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChangedイベント発火
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            // CallerMemberName fills in the calling property's name. Only WindowRoofName raises
            // change notifications, so changes to the other properties are not pushed to bindings.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// ひさしID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// ひさしの名称
        /// </summary>
        private string windowRoofName;

        /// <summary>
        /// ひさしの名称
        /// </summary>
        public string WindowRoofName
        {
            get
            {
                return windowRoofName;
            }
            set
            {
                windowRoofName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// ひさしの種別名
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// ひさしの種別
        /// </summary>
        public WindowRoofType Type { get; set; }

        /// <summary>
        /// ひさしアイコン（16x16）
        /// </summary>
        public BitmapImage WindowRoofIcon { get; set; } = PresentationUtility.Get16x16Icon("ひさし.png");

        /// <summary>
        /// ひさし情報ItemsSource
        /// </summary>
        public List<WindowRoofInfoDc> WindowRoofInfoItemsSource { get; set; } = new List<WindowRoofInfoDc>();
    }

    /// <summary>
    /// Each row serves as a display row (icon, name, value) in the detail list. The header row
    /// built from a roof type also holds the flags that setWindowRoofData checks to decide which
    /// dimension rows to add.
    /// </summary>
    class WindowRoofInfoDc
    {
        /// <summary>
        /// 資材のアイコン
        /// </summary>
        public BitmapImage MaterialIcon { get; set; }

        /// <summary>
        /// 資材の名前
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 資材の値
        /// </summary>
        public string MaterialValue { get; set; }

        /// <summary>
        /// Every flag starts as true, so a roof type not handled in the switch shows all nine
        /// dimension rows.
        /// </summary>
        public bool Bd1 { get; set; } = true;
        public bool BOfSmall { get; set; } = true;
        public bool Bd2 { get; set; } = true;
        public bool HofLarge { get; set; } = true;
        public bool Hd { get; set; } = true;
        public bool HofSmall { get; set; } = true;
        public bool V1 { get; set; } = true;
        public bool V2 { get; set; } = true;
        public bool W { get; set; } = true;

        /// <summary>
        /// This builds a value row with the note icon; its flags stay true and are never read.
        /// </summary>
        public WindowRoofInfoDc(string name, string value)
        {
            // アイコンの登録
            MaterialIcon = PresentationUtility.Get16x16Icon("Note.png");

            // 名前のセット
            MaterialName = name;

            // 数値のセット
            MaterialValue = value;
        }

        /// <summary>
        /// This builds the header row with the window roof icon and no value; only this constructor
        /// clears flags.
        /// </summary>
        public WindowRoofInfoDc(string name, WindowRoofType roofType)
        {
            // アイコンの登録
            MaterialIcon = PresentationUtility.Get16x16Icon("ひさし.png");

            // 名前のセット
            MaterialName = name;

            // 数値のセット
            MaterialValue = null;


            // Each case hides the dimensions that type does not use. For example, 水返し型 clears Bd1
            // and V1, which leaves seven dimension rows: BOfSmall, Bd2, HofLarge, Hd, HofSmall, V2
            // and W.
            switch (roofType)
            {
                case WindowRoofType.水返し型:
                    Bd1 = false;
                    V1 = false;
                    break;
                case WindowRoofType.受け庇型:
                    Bd2 = false;
                    V2 = false;
                    break;
                case WindowRoofType.庇E:
                    Bd1 = false;
                    BOfSmall = false;
                    Bd2 = false;
                    V1 = false;
                    V2 = false;
                    break;
                case WindowRoofType.オリジナル:
                    HofLarge = false;
                    Hd = false;
                    HofSmall = false;
                    W = false;
                    break;
                case WindowRoofType.型3:
                    Bd1 = false;
                    HofLarge = false;
                    Hd = false;
                    HofSmall = false;
                    V1 = false;
                    W = false;
                    break;
                case WindowRoofType.型4:
                    Bd2 = false;
                    HofLarge = false;
                    Hd = false;
                    HofSmall = false;
                    V2 = false;
                    W = false;
                    break;
            }
        }
    }
}
