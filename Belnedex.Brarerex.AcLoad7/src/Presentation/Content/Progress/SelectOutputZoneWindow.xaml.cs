/*
 * Lets the user tick output zones in a tree, working on a copy of the collection passed to the
 * constructor with its first top-level zone pre-selected. Init binds the copy to trvOutputZone,
 * subscribes item_PropertyChanged on zones at every depth and calls it once, so the buttons follow
 * ticks anywhere in the tree. The recursive helpers walk Children depth-first, parent before
 * children, to subscribe, to tick in bulk, and to test whether the whole tree shares one tick
 * state. Window appearance is restored in Init and saved in Closing.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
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
    /// 系統選択ウインドウクラス
    /// </summary>
    public partial class SelectOutputZoneWindow : Window, IContent
    {

        /// <summary>
        /// 系統印刷データリスト
        /// </summary>
        public ObservableCollection<OutputZoneDc> OutputZones { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        /// <summary>
        /// バインドマネージャプロパティ
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();

        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="outputZones">系統印刷データリスト</param>
        public SelectOutputZoneWindow(ObservableCollection<OutputZoneDc> outputZones)
        {
            InitializeComponent();
            this.OutputZones = ReflectionUtility.CopyInstance<ObservableCollection<OutputZoneDc>>(outputZones, true);
            // Only the first top-level zone is marked selected; a null or empty copy is skipped.
            if (this.OutputZones != null && this.OutputZones.Count > 0) { OutputZones[0].IsSelected = true; }
            Init();
            logger.LogInformation(LogUtility.GetEndLog("[起動]系統の選択"));
        }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public void Init()
        {
            this.trvOutputZone.ItemsSource = OutputZones;
            this.Loaded -= SelectOutputZoneWindow_Loaded;
            // Removing before adding keeps one Loaded handler if Init runs again.
            this.Loaded += SelectOutputZoneWindow_Loaded;
            // Subscribes every zone present now, children at any depth included.
            setZoneChangedEventHandler(OutputZones);
            this.trvOutputZone.PreviewKeyDown += trvOutputZone_PreviewKeyDown;
            this.trvOutputZone.PreviewMouseDown += trvOutputZone_PreviewMouseDown;
            this.btnOK.Click += btnOK_Click;
            this.btnAllSelect.Click += btnAllSelect_Click;
            this.btnAllUnSelect.Click += btnAllUnSelect_Click;
            this.Closing += SelectOutputZoneWindow_Closing;
            // Called once with no sender to set the button states before any zone changes.
            item_PropertyChanged(null, new PropertyChangedEventArgs(""));
            // Only the window is restored, under the same empty key that
            // SelectOutputZoneWindow_Closing saves with.
            PresentationUtility.RestoreFromAppearanceInfo(this, "");
        }

        /// <summary>
        /// バインディングメソッド
        /// </summary>
        /// <param name="binder">バインダマスタ</param>
        public void SetDataContext(BindManager binder)
        {
        }


        #region EventHandler
        /// <summary>
        /// SelectOutputZoneWindow_Loadedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void SelectOutputZoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // TreeViewにフォーカスを移動する
            this.trvOutputZone.Focus();
        }

        /// <summary>
        /// item_PropertyChangedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both checks walk the whole tree. With zone A ticked and its child A1 unticked,
            // neither is true, so all three buttons are enabled. An empty tree makes both true and
            // disables all three.
            bool isAllChecked = this.isZoneCheked(OutputZones, true); // 全部チェック済み？
            bool isAllUnChecked = this.isZoneCheked(this.OutputZones, false); // 全部チェック無し？
            this.btnAllSelect.IsEnabled = !isAllChecked;
            this.btnAllUnSelect.IsEnabled = !isAllUnChecked;
            // OK needs at least one ticked zone at any depth, parent or child.
            this.btnOK.IsEnabled = !isAllUnChecked;
        }

        /// <summary>
        /// trvOutputZone_PreviewKeyDownイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void trvOutputZone_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Space flips the selected zone's tick; nothing happens when no item is selected,
                // and the key event is not marked handled.
                var casObj = this.trvOutputZone.SelectedItem as OutputZoneDc;
                if (this.trvOutputZone.SelectedItem == null) { return; }
                casObj.IsChecked = !casObj.IsChecked;
            }
        }

        /// <summary>
        /// trvOutputZone_PreviewMouseDownイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void trvOutputZone_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TreeView treeView = this.trvOutputZone;
            if (treeView == null) { return; }
            // The tree takes focus only when it does not already hold it; the click is not marked
            // handled and goes on to the item.
            if (treeView.IsKeyboardFocused || treeView.IsKeyboardFocusWithin) return;
            treeView.Focus();
        }

        /// <summary>
        /// btnOK_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// btnAllSelect_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnAllSelect_Click(object sender, RoutedEventArgs e)
        {
            this.setZoneChecked(OutputZones, true);
            // Focus moves to btnCancel because item_PropertyChanged may just have disabled the
            // pressed button.
            this.btnCancel.Focus();
        }

        /// <summary>
        /// btnAllUnSelect_Clickイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnAllUnSelect_Click(object sender, RoutedEventArgs e)
        {
            this.setZoneChecked(OutputZones, false);
            this.btnCancel.Focus();
        }

        /// <summary>
        /// SelectOutputZoneWindow_Closingイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void SelectOutputZoneWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unlike the room window, no list layout is saved, only the window itself.
            PresentationUtility.SaveToAppearanceInfo(this, "");
        }

        /// <summary>
        /// ゾーンの<see cref="OutputZoneDc.PropertyChanged"/>にイベントハンドラを登録します。
        /// </summary>
        /// <param name="zones">ゾーン</param>
        private void setZoneChangedEventHandler(ObservableCollection<OutputZoneDc> zones)
        {
            foreach (OutputZoneDc zone in zones)
            {
                zone.PropertyChanged += item_PropertyChanged;
                // Recurses into Children only when it is non-null and non-empty, so leaves end the
                // walk.
                if (zone.Children != null && zone.Children.Count > 0)
                {
                    this.setZoneChangedEventHandler(zone.Children);
                }
            }
        }

        /// <summary>
        /// ゾーンのチェック状態を設定します。
        /// </summary>
        /// <param name="zones">ゾーン</param>
        /// <param name="value">チェック値</param>
        private void setZoneChecked(ObservableCollection<OutputZoneDc> zones, bool value)
        {
            foreach (OutputZoneDc zone in zones)
            {
                // Each parent is set before its children are visited.
                zone.IsChecked = value;
                if (zone.Children != null && zone.Children.Count > 0)
                {
                    this.setZoneChecked(zone.Children, value);
                }
            }
        }

        /// <summary>
        /// ゾーンが指定したチェック状態かどうかを返します。
        /// </summary>
        /// <param name="zones">ゾーン</param>
        /// <param name="value">チェック状態</param>
        /// <returns>true=指定したチェック状態、false=指定したチェック状態ではない</returns>
        private bool isZoneCheked(ObservableCollection<OutputZoneDc> zones, bool value)
        {
            foreach (OutputZoneDc zone in zones)
            {
                // The first zone at any depth whose tick differs ends the whole walk with false.
                if (zone.IsChecked != value)
                    return false;

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    if (!this.isZoneCheked(zone.Children, value))
                    {
                        return false;
                    }
                }
            }
            // Reached only when every zone here and below matches; an empty collection counts as
            // matching.
            return true;
        }


        #endregion EventHandler
     }
}
