/*
 * Shows a dialog that lists either window roof (ひさし) entries or vertical louver entries taken from
 * the shared glass-structure page data. For the selected entry it shows a detail list of dimension
 * rows and a type image, and it hands back the chosen name. Setting SelectedName rebuilds the list
 * through setWindowRoofData, which turns each source entry into a WindowRoofDc with
 * WindowRoofInfoDc rows; ChangeCurrentWindowRoof then binds the selected entry's rows and image.
 * Double-click or Enter stores the selected name and sets IsSelected before closing, while Escape
 * closes without doing either. Window, list and grid sizes are restored in Init and saved in
 * Window_Closing under the same keys.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// ひさし選択ウィンドウ
    /// </summary>
    public partial class SearchWindowRoofWindow : Window, IContent
    {
        #region ロガー

        /// <summary>ロガー</summary>
        private static ILogger logger =
            AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        #region プロパティ
        /// <summary>画面管理</summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get(nameof(AppWindowManager));
        /// <summary>設定</summary>
        public BindManager BM { get; set; } = BindManager.Get(nameof(BindManager));
        /// <summary>ひさし/ルーバーリストソース</summary>
        private ObservableCollection<WindowRoofDc> windowRoofItemSource { get; set; } = new ObservableCollection<WindowRoofDc>();
        /// <summary>選択されたひさし/ルーバー名</summary>
        private string selectedName { get; set; }
        /// <summary>
        /// 選択されたひさし/ルーバー名
        /// </summary>
        public string SelectedName
        {
            get
            {
                return this.selectedName;
            }
            set
            {
                // Every assignment rebuilds the list, replacing windowRoofItemSource and the
                // ListView's ItemsSource; setSelectedName writes the backing field directly so
                // choosing an entry does not trigger this rebuild.
                this.selectedName = value;
                //ひさし/ルーバーデータの設定
                this.setWindowRoofData();

                // ひさし/ルーバーデータが0個だった場合はメッセージを表示
                if (this.windowRoofItemSource.Count == 0)
                {
                    // Only the message text is chosen here, by IsWindowRoof; whether tbkNoData is
                    // visible is decided in ChangeCurrentWindowRoof.
                    if (IsWindowRoof)
                    {
                        this.tbkNoData.Text = "ひさしはありません。";
                    }
                    else
                    {
                        this.tbkNoData.Text = "ルーバー(縦)はありません。";
                    }
                }
            }
        }

        /// <summary>
        /// Set to true only by setSelectedName (double-click or Enter); it stays false when the
        /// window is closed by Escape or any other way, which separates a confirmed choice from a
        /// cancel.
        /// </summary>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// ひさし情報フラグ
        /// </summary>
        public bool IsWindowRoof { get; private set; }
        #endregion

        #region 公開関数

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="defaultName">選択中のひさし/ルーバー名</param>
        /// <param name="isWindowRoof">ひさし選択可能ならTrue、ルーバーならFalse</param>
        public SearchWindowRoofWindow(string defaultName, bool isWindowRoof)
        {
            // InitializeComponent must run first, and IsWindowRoof must be set before
            // SelectedName, because the SelectedName setter fills lstWindowRoofs and tbkNoData
            // through setWindowRoofData, which filters the source by IsWindowRoof.
            InitializeComponent();

            //ひさし情報フラグ
            this.IsWindowRoof = isWindowRoof;

            //選択中のひさし/ルーバー名
            SelectedName = defaultName;

            //汎用画面初期化
            this.Init();

            // Logged after Init, so the entry marks a fully built window.
            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog("[起動]ひさし記号選択"));
        }

        /// <summary>
        /// 汎用画面初期化
        /// </summary>
        public void Init()
        {
            //ウィンドウの場所などを復元
            PresentationUtility.RestoreFromAppearanceInfo(this, "");
            //リストビューの幅を復元
            PresentationUtility.RestoreFromAppearanceInfo(this.lstWindowRoofs, $"{nameof(RoomModel.RoomRegist)}{this.lstWindowRoofs.Name}");
            // The keys join the RoomRegist name with the control name; Window_Closing saves under
            // the same strings, so the widths stored there come back here.
            PresentationUtility.RestoreFromAppearanceInfo(this.lstWindowRoofInfo, $"{nameof(RoomModel.RoomRegist)}{this.lstWindowRoofInfo.Name}");
            //リストビューの高さと幅を復元
            if (this.BM.Settings.AppearanceInfo.ContainsKey("RoomRegistWindowRoofGridColumn"))
            {
                // Restored only when a saved entry exists, so on the first run the column keeps
                // the width from the XAML.
                this.grdCol.Width = new GridLength(this.BM.Settings.AppearanceInfo["RoomRegistWindowRoofGridColumn"].Width);
            }
            if (this.BM.Settings.AppearanceInfo.ContainsKey("RoomRegistWindowRoofGridRow"))
            {
                // Same rule for the row height: without a saved entry the XAML height stays.
                this.grdRow.Height = new GridLength(this.BM.Settings.AppearanceInfo["RoomRegistWindowRoofGridRow"].Height);
            }

            //ロード完了時のイベントハンドラを登録
            this.lstWindowRoofs.Loaded += this.lstWindowRoofs_Loaded;
            //オブジェクト変更時のイベントハンドラを登録
            this.lstWindowRoofs.SelectionChanged += this.lstWindowRoofs_SelectionChanged;
            //ウィンドウクローズ時のイベントハンドラを登録
            this.Closing += Window_Closing;
            // PreviewKeyDown tunnels through the window before any child control sees the key, so
            // Escape closes the dialog whichever control has focus.
            this.PreviewKeyDown += SearchWindowRoofWindow_PreviewKeyDown;
        }

        /// <summary>
        /// this.DataContext設定関数（動作未実装）
        /// </summary>
        /// <param name="binder">画面間情報</param>
        public void SetDataContext(BindManager binder)
        {
            //何もしない
        }
        #endregion

        #region 内部関数

        /// <summary>
        ///ひさしを一覧変更を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lstWindowRoofs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //ひさしを一覧変更
            this.ChangeCurrentWindowRoof();
        }

        /// <summary>
        /// ダブルクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //ひさし/ルーバーを返却
            this.setSelectedName();
            // The name and IsSelected are stored before Close, which then runs Window_Closing and
            // saves the layout.
            Close();
        }

        /// <summary>
        /// 列ヘッダークリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ドラッグ操作の対象から除外するためにイベントはハンドル済みにしておく＝何もしない
            e.Handled = true;
        }

        /// <summary>
        /// Enterキー押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter takes the same path as a double-click: store the selection, then close.
            if (e.Key == Key.Enter)
            {
                //ひさし/ルーバーを返却
                this.setSelectedName();
                Close();
            }
        }

        /// <summary>
        /// ひさし/ルーバーリストのフォーカスを設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lstWindowRoofs_Loaded(object sender, RoutedEventArgs e)
        {
            // If the sender is not a ListView, the method returns before it reaches the
            // unsubscribe at the end.
            var view = sender as ListView;
            if (view == null)
            {
                return;
            }

            //リストの内容を取得
            var itemSource = (ObservableCollection<WindowRoofDc>)view.ItemsSource;
            // The cast relies on ItemsSource being the ObservableCollection assigned in
            // setWindowRoofData; with an empty list nothing is selected or focused.
            if (0 < itemSource.Count)
            {
                //既に配置されているひさし/ルーバーがリスト内に存在するかチェック
                var focusItem = itemSource.FirstOrDefault(x => x.WindowRoofName == this.SelectedName);
                // Without a name match, the first row is used, which is always the "(なし)" row
                // because setWindowRoofData adds it first whenever any entry exists. For example,
                // SelectedName "X" that is not in the list focuses "(なし)".
                if (focusItem == null)
                {
                    //配置されているひさし/ルーバーがリスト内に存在しないなら、デフォルトひさし/ルーバーをフォーカスを当てる
                    focusItem = itemSource[0];
                }
                //フォーカスを当てる
                view.SelectedItem = focusItem;
                // Scrolling first lets a virtualized ListView create the item's container; if no
                // container exists yet, the null-conditional call skips the focus.
                view.ScrollIntoView(focusItem);
                (view.ItemContainerGenerator.ContainerFromItem(focusItem) as ListBoxItem)?.Focus();
            }

            // Loaded can fire again when the control is reloaded, so the handler detaches itself
            // and the initial focus is applied only once.
            view.Loaded -= lstWindowRoofs_Loaded;
        }

        /// <summary>
        /// Escapeキー押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SearchWindowRoofWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape does not call setSelectedName, so IsSelected stays false and selectedName
            // keeps the value passed to the constructor.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// ウィンドウが閉じられる直前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //ウィンドウの場所などを保存
            PresentationUtility.SaveToAppearanceInfo(this, "");
            //リストビューの幅を保存
            PresentationUtility.SaveToAppearanceInfo(this.lstWindowRoofs, $"{nameof(RoomModel.RoomRegist)}{this.lstWindowRoofs.Name}");
            // Uses the same keys as the restore calls in Init.
            PresentationUtility.SaveToAppearanceInfo(this.lstWindowRoofInfo, $"{nameof(RoomModel.RoomRegist)}{this.lstWindowRoofInfo.Name}");
            //リストビューの高さと幅を保存
            this.BM.Settings.AppearanceInfo["RoomRegistWindowRoofGridColumn"] = new AppearanceInfo() { Width = this.grdCol.Width.Value };
            // Only the numeric Value of each GridLength is stored; Init rebuilds a GridLength from
            // it.
            this.BM.Settings.AppearanceInfo["RoomRegistWindowRoofGridRow"] = new AppearanceInfo() { Height = this.grdRow.Height.Value };
        }

        /// <summary>
        /// ひさし/ルーバー名選択
        /// </summary>
        private void setSelectedName()
        {
            // With no selection the stored name is left unchanged, but IsSelected still becomes
            // true.
            var windowRoof = lstWindowRoofs.SelectedItem as WindowRoofDc;
            if (windowRoof != null)
            {
                // Choosing the first row returns the literal name "(なし)", whose ID is 0.
                this.selectedName = windowRoof.WindowRoofName;
            }

            this.IsSelected = true;
        }

        /// <summary>
        /// ひさし/ルーバーデータの設定
        /// </summary>
        /// <returns>ひさし/ルーバーが存在すればtrue</returns>
        private bool setWindowRoofData()
        {
            // Becomes true once at least one real entry is added; the SelectedName setter ignores
            // this return value.
            bool ret = false;

            // A fresh collection is created on each call and bound to the ListView at the end, so
            // the previous one is discarded rather than cleared.
            this.windowRoofItemSource = new ObservableCollection<WindowRoofDc>();

            IEnumerable<WindowRoofSymbolNameDc> data = null;

            //ひさしフラグによって参照先を変える
            if (IsWindowRoof)
            {
                // ID > 0 drops entries with ID 0 or below; IsWindowRoof then keeps either the roof
                // entries or the louver entries.
                data = this.BM.PageData.GlassStructure.WindowRoof.NameListItemSource.Where(wr => wr.ID > 0 && wr.IsWindowRoof);
            }
            else
            {
                data = this.BM.PageData.GlassStructure.WindowRoof.NameListItemSource.Where(wr => wr.ID > 0 && !wr.IsWindowRoof);
            }

            // Count() runs the query once here, and the foreach runs it again. With no matching
            // entries the list stays empty, with no "(なし)" row, and ChangeCurrentWindowRoof shows
            // tbkNoData.
            if (data.Count() > 0)
            {
                // 先頭行「なし」
                this.windowRoofItemSource.Add(new WindowRoofDc() { WindowRoofIcon = null, ID = 0, WindowRoofName = "(なし)", WindowRoofInfoItemsSource = null });

                foreach (var d in data)
                {
                    var dto = new WindowRoofDc();

                    // Roof rows keep the default "ひさし.png" icon from the WindowRoofDc initializer;
                    // only louver rows replace it.
                    if (IsWindowRoof)
                    {
                        dto.TypeName = "ひさし";
                    }
                    else
                    {
                        dto.WindowRoofIcon = PresentationUtility.Get16x16Icon("Louver_16x.png");
                        dto.TypeName = "ルーバー";
                    }
                    dto.ID = d.ID;
                    dto.WindowRoofName = d.Name;
                    dto.Type = d.RoofType;

                    // The first detail row is built with the roof-type constructor. Its flags
                    // decide which dimension rows are added below, and it shows the size-image
                    // name with a null value.
                    string name = d.SelectedSizeImage.Name;
                    string value;
                    WindowRoofInfoDc info = new WindowRoofInfoDc(name, d.RoofType);
                    dto.WindowRoofInfoItemsSource.Add(info);

                    // Dimension rows are always added in this fixed order: bd2, b, bd1, H, h2, hd,
                    // w, v2, v1, then the three louver sizes, then the note.
                    if (info.Bd2)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.bd2);
                        // A missing value shows as "0 mm"; "#,0 mm" adds group separators, so 1200
                        // becomes "1,200 mm" under a culture that groups with commas.
                        value = d.Bd2.HasValue ? d.Bd2.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.BOfSmall)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.b);
                        value = d.BOfSmall.HasValue ? d.BOfSmall.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.Bd1)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.bd1);
                        value = d.Bd1.HasValue ? d.Bd1.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.HofLarge)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.H);
                        value = d.HofLarge.HasValue ? d.HofLarge.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.HofSmall)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.h2);
                        value = d.HofSmall.HasValue ? d.HofSmall.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.Hd)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.hd);
                        value = d.Hd.HasValue ? d.Hd.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.W)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.w);
                        value = d.W.HasValue ? d.W.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.V2)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.v2);
                        value = d.V2.HasValue ? d.V2.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.V1)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.v1);
                        value = d.V1.HasValue ? d.V1.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.WL)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.wLouver);
                        value = d.WLouver.HasValue ? d.WLouver.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.DL)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.dLouver);
                        value = d.DLouver.HasValue ? d.DLouver.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    if (info.LL)
                    {
                        name = Constant.WindowRoofSizeTypeName(WindowRoofSizeType.lLouver);
                        value = d.LLouver.HasValue ? d.LLouver.Value.ToString("#,0 mm") : "0 mm";
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("寸法" + name, value));
                    }
                    // The note row is added only when the note has visible text.
                    if (!string.IsNullOrWhiteSpace(d.Note))
                    {
                        dto.WindowRoofInfoItemsSource.Add(new WindowRoofInfoDc("備考", d.Note));
                    }

                    this.windowRoofItemSource.Add(dto);
                    // Set inside the loop, so one real entry is enough to return true.
                    ret = true;
                }
            }
            //ひさし/ルーバーリストをセット
            this.lstWindowRoofs.ItemsSource = this.windowRoofItemSource;
            //ひさし/ルーバーを一覧変更
            this.ChangeCurrentWindowRoof();

            // The list has already been bound and the detail pane refreshed before returning.
            return ret;
        }

        /// <summary>
        /// ひさし/ルーバーを一覧変更
        /// </summary>
        private void ChangeCurrentWindowRoof()
        {
            //ひさし/ルーバー情報が1個もない場合は空行情報を使用（データグリッドビューにてバインディングしないと表=ヘッダーが表示されないので）
            bool emptyFlag = false;
            // A null or empty list counts as empty, so the message shows and the detail pane is
            // cleared below.
            if (this.windowRoofItemSource == null || this.windowRoofItemSource.Count == 0)
            {
                emptyFlag = true;
            }

            //データがない場合は、メッセージを表示
            tbkNoData.Visibility = emptyFlag ? Visibility.Visible : Visibility.Collapsed;

            ListView listview = this.lstWindowRoofs;
            WindowRoofDc dto = null;
            // The selection is read only when the list has rows; a selection that is not a
            // WindowRoofDc leaves dto null.
            if (!emptyFlag)
            {
                //アイテムが選択されているか
                if (listview.SelectedItem != null)
                {
                    //選択アイテムを取得
                    dto = listview.SelectedItem as WindowRoofDc;
                    
                }
            }

            //リストビューデータソース設定（ひさし/ルーバー情報がない場落とす場合はバインディングをクリアしないと白地色が表示されてしまう）
            if (dto?.WindowRoofInfoItemsSource != null)
            {
                // The detail list is bound through DataContext to the selected entry's info rows.
                this.lstWindowRoofInfo.DataContext = dto?.WindowRoofInfoItemsSource;
            }
            else
            {
                // The "(なし)" row has a null info list, so selecting it, or having no selection,
                // lands here.
                this.lstWindowRoofInfo.DataContext = null;
                // Setting the flag here disables the detail list, hides the image and greys the
                // border, even when the main list has rows.
                emptyFlag = true;
            }
            this.lstWindowRoofInfo.IsEnabled = !emptyFlag;

            //画像
            this.imgImage.Visibility = emptyFlag ? Visibility.Hidden : Visibility.Visible;
            // White background only when a real entry with details is shown; otherwise the system
            // control colour.
            this.bdrImage.Background = emptyFlag ? SystemColors.ControlBrush : new SolidColorBrush(Colors.White);

            // For the "(なし)" row, Type keeps its default value; its image is still loaded but
            // stays hidden because emptyFlag was set above.
            if (dto != null)
            {
                var converter = new ImageSourceConverter();
                var path = PresentationUtility.GetSelectWindowRoofImageFullPath(dto.Type);
                // An empty path clears the image instead of calling the converter.
                if (0 < path.Length)
                {
                    // ImageSourceConverter turns the full path string into an ImageSource.
                    this.imgImage.Source = (ImageSource)converter.ConvertFromString(path);
                }
                else
                {
                    this.imgImage.Source = null;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// ひさし/ルーバーのDataContext
    /// </summary>
    class WindowRoofDc : INotifyPropertyChanged
    {
        /// <summary>ひさし/ルーバー名</summary>
        private string windowRoofName;

        /// <summary>プロパティハンドラ</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only WindowRoofName raises this event; the other properties change silently for
        /// bindings.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>ひさし/ルーバー記号ID;未選択時は0</summary>
        public int ID { get; set; }
        /// <summary>ひさし/ルーバー名</summary>
        public string WindowRoofName
        {
            get
            {
                return windowRoofName;
            }
            set
            {
                windowRoofName = value;
                // The property name is passed explicitly, so it does not depend on the
                // CallerMemberName default.
                NotifyPropertyChanged(nameof(WindowRoofName));
            }
        }
        /// <summary>
        /// ひさし/ルーバー種別名
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// ひさし/ルーバー種別
        /// </summary>
        public WindowRoofType Type { get; set; }
        /// <summary>ひさし/ルーバーアイコン画像</summary>
        public BitmapImage WindowRoofIcon { get; set; } = PresentationUtility.Get16x16Icon("ひさし.png");
        /// <summary>
        /// ひさし/ルーバー情報ItemSource
        /// </summary>
        public List<WindowRoofInfoDc> WindowRoofInfoItemsSource { get; set; } = new List<WindowRoofInfoDc>();
    }

    /// <summary>
    /// One row of the detail list, holding an icon, a name and a value. Its twelve dimension flags
    /// start true and are cleared only by the roof-type constructor; setWindowRoofData reads them
    /// only from the row built that way.
    /// </summary>
    class WindowRoofInfoDc
    {
        /// <summary>
        /// 材料アイコン
        /// </summary>
        public BitmapImage MaterialIcon { get; set; }
        /// <summary>
        /// 材料名
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 材料値
        /// </summary>
        public string MaterialValue { get; set; }
        /// <summary>
        /// 寸法Bd1
        /// </summary>
        public bool Bd1 { get; set; } = true;
        /// <summary>
        /// 寸法BOfSmall
        /// </summary>
        public bool BOfSmall { get; set; } = true;
        /// <summary>
        /// 寸法Bd2
        /// </summary>
        public bool Bd2 { get; set; } = true;
        /// <summary>
        /// 寸法HofLarge
        /// </summary>
        public bool HofLarge { get; set; } = true;
        /// <summary>
        /// 寸法Hd
        /// </summary>
        public bool Hd { get; set; } = true;
        /// <summary>
        /// 寸法HofSmall
        /// </summary>
        public bool HofSmall { get; set; } = true;
        /// <summary>
        /// 寸法V1
        /// </summary>
        public bool V1 { get; set; } = true;
        /// <summary>
        /// 寸法V2
        /// </summary>
        public bool V2 { get; set; } = true;
        /// <summary>
        /// 寸法W
        /// </summary>
        public bool W { get; set; } = true;
        /// <summary>
        /// 寸法WL
        /// </summary>
        public bool WL { get; set; } = true;
        /// <summary>
        /// 寸法DL
        /// </summary>
        public bool DL { get; set; } = true;
        /// <summary>
        /// 寸法LL
        /// </summary>
        public bool LL { get; set; } = true;
        /// <summary>
        /// ひさし/ルーバー情報
        /// </summary>
        /// <param name="name">ひさし/ルーバー名</param>
        /// <param name="value">値</param>
        public WindowRoofInfoDc(string name, string value)
        {
            // Used for the dimension and note rows: Note icon plus name and value text.
            MaterialIcon = PresentationUtility.Get16x16Icon("Note.png");
            MaterialName = name;
            MaterialValue = value;
        }
        public WindowRoofInfoDc(string name, WindowRoofType roofType)
        {
            // Used for the first row: roof icon, the size-image name and a null value, followed by
            // the flag setup below.
            MaterialIcon = PresentationUtility.Get16x16Icon("ひさし.png");
            MaterialName = name;
            MaterialValue = null;
            // A type with no case here leaves all twelve flags true, so every dimension row is
            // shown.
            switch (roofType)
            {
                // Hides only the three louver sizes, leaving nine dimension rows.
                case WindowRoofType.ひさし_左袖壁_右袖壁:
                    WL = false; DL = false; LL = false;
                    break;
                // Leaves seven rows: BOfSmall, Bd2, HofLarge, Hd, HofSmall, V2 and W.
                case WindowRoofType.ひさし_左袖壁:
                    Bd1 = false; V1 = false; WL = false; DL = false; LL = false;
                    break;
                // Leaves seven rows: Bd1, BOfSmall, HofLarge, Hd, HofSmall, V1 and W.
                case WindowRoofType.ひさし_右袖壁:
                    Bd2 = false; V2 = false; WL = false; DL = false; LL = false;
                    break;
                // Leaves four rows: HofLarge, Hd, HofSmall and W.
                case WindowRoofType.ひさし:
                    Bd1 = false; BOfSmall = false; Bd2 = false; V1 = false; V2 = false; WL = false; DL = false; LL = false;
                    break;
                // Leaves five rows: Bd1, BOfSmall, Bd2, V1 and V2.
                case WindowRoofType.左袖壁_右袖壁:
                    HofLarge = false; Hd = false; HofSmall = false; W = false; WL = false; DL = false; LL = false;
                    break;
                // Leaves three rows: BOfSmall, Bd2 and V2.
                case WindowRoofType.左袖壁:
                    Bd1 = false; HofLarge = false; Hd = false; HofSmall = false; V1 = false; W = false; WL = false; DL = false; LL = false;
                    break;
                // Leaves three rows: Bd1, BOfSmall and V1.
                case WindowRoofType.右袖壁:
                    Bd2 = false; HofLarge = false; Hd = false; HofSmall = false; V2 = false; W = false; WL = false; DL = false; LL = false;
                    break;
                case WindowRoofType.ルーバー:
                    // Louver rows swap in the louver icon and keep only the three louver sizes:
                    // WL, DL and LL.
                    MaterialIcon = PresentationUtility.Get16x16Icon("Louver_16x.png");
                    Bd1 = false; BOfSmall = false; Bd2 = false; HofLarge = false; Hd = false; HofSmall = false; V1 = false; V2 = false; W = false;
                    break;
            }
        }
    }
}
