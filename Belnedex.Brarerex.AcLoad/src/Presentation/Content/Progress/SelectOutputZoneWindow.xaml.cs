/*
 * Lets the user tick output zones in a tree and returns the choice through DialogResult. The
 * constructor runs the argument through ReflectionUtility.CopyInstance, marks the first top-level
 * zone selected and binds the result; Init then attaches one PropertyChanged handler to every zone
 * at every depth. Select-all, clear-all and the enabled state of the buttons all walk the same
 * tree recursively, and Space toggles the selected node's check.
 */
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad6.Model.Session;
using AlriDex.Common;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Belnedex.Brarerex.AcLoad6.Presentation.WindowDef;
using Belnedex.Brarerex.AcLoad6.Service;
using Belnedex.Brarerex.AcLoad6.Model.WebServices;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Progress
{
    /// <summary>
    /// 出力系統リスト選択
    /// </summary>
    public partial class SelectOutputZoneWindow : Window,IContent
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ObservableCollection<OutputZoneDc> OutputZones { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        public SelectOutputZoneWindow(ObservableCollection<OutputZoneDc> outputZones)
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            this.OutputZones = ReflectionUtility.CopyInstance<ObservableCollection<OutputZoneDc>>(outputZones);

            // Only the first top-level zone is marked; an empty result skips this.
            if (this.OutputZones != null && this.OutputZones.Count > 0)
            {
                this.OutputZones[0].IsSelected = true;
            }

            this.Init();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            this.trvOutputZone.ItemsSource = this.OutputZones;

            this.Loaded -= new RoutedEventHandler(SelectOutputZoneWindow_Loaded);
            this.Loaded += new RoutedEventHandler(SelectOutputZoneWindow_Loaded);

            setZoneChangedEventHandler(this.OutputZones);

            trvOutputZone.PreviewKeyDown += trvOutputZone_PreviewKeyDown;
            trvOutputZone.PreviewMouseDown += new MouseButtonEventHandler(trvOutputZone_PreviewMouseDown);

            this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
            this.btnAllSelect.Click += new RoutedEventHandler(btnAllSelect_Click);
            this.btnAllUnSelect.Click += new RoutedEventHandler(btnAllUnSelect_Click);

            this.Closing += new CancelEventHandler(SelectOutputZoneWindow_Closing);

            item_PropertyChanged(null, new PropertyChangedEventArgs(""));

            // 外観情報の復元
            PresentationUtility.RestoreFromAppearanceInfo(this);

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
        private void SelectOutputZoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the tree as a whole; unlike the room window, no particular node is
            // focused.
            this.trvOutputZone.Focus();
        }

        /// <summary>
        /// TreeViewItemイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // isZoneCheked(tree, true) holds only if every zone at every depth is checked, and
            // (tree, false) only if every one is unchecked. With a checked parent and one
            // unchecked child both are false, so all three buttons are enabled; when every zone is
            // unchecked, clear-all and OK are disabled. An empty tree makes both true and disables
            // all three.
            var isAllSelect = isZoneCheked(this.OutputZones,true);
            var isAllUnSelect = isZoneCheked(this.OutputZones,false);

            btnAllSelect.IsEnabled = !isAllSelect;
            btnAllUnSelect.IsEnabled = !isAllUnSelect;
            btnOK.IsEnabled = !isAllUnSelect;
        }

        /// <summary>
        /// TreeView KeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvOutputZone_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Space with nothing selected in the tree does nothing.
                var item = this.trvOutputZone.SelectedItem as OutputZoneDc;
                if (this.trvOutputZone.SelectedItem == null)
                {
                    return;
                }
                item.IsChecked = !item.IsChecked;
            }
        }

        /// <summary>
        /// TreeView Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvOutputZone_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var treeView = this.trvOutputZone;
            if (treeView == null)
            {
                return;
            }

            // If the tree already has keyboard focus the click proceeds normally; otherwise the
            // tree itself takes focus first.
            if (treeView.IsKeyboardFocused || treeView.IsKeyboardFocusWithin)
            {
                return;
            }

            treeView.Focus();
        }


        /// <summary>
        /// OKボタンClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window opened with ShowDialog and makes that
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
            // Button states are not recomputed here directly; they follow from the PropertyChanged
            // handlers attached in Init.
            setZoneChecked(this.OutputZones, true);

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
            setZoneChecked(this.OutputZones, false);

            btnCancel.Focus();
        }

        private void SelectOutputZoneWindow_Closing(object sender, CancelEventArgs e)
        {
            // Only the window's appearance is saved here, matching Init, which restores only the
            // window.
            PresentationUtility.SaveToAppearanceInfo(this);
        }

        /// <summary>
        /// ゾーンツリーの各要素に、変更イベントハンドラを設定
        /// </summary>
        /// <param name="zones"></param>
        private void setZoneChangedEventHandler(ObservableCollection<OutputZoneDc> zones)
        {
            foreach (var zone in zones)
            {
                // The same handler is attached to every node, so a change at any depth
                // re-evaluates the whole tree.
                zone.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    // 子要素がある場合は、子要素にも適用
                    setZoneChangedEventHandler(zone.Children);
                }
            }
        }

        /// <summary>
        /// 指定したゾーンのチェック状態を、value値に変更
        /// </summary>
        /// <param name="zones"></param>
        private void setZoneChecked(ObservableCollection<OutputZoneDc> zones, bool value)
        {
            // 指定したツリーの、値を1階\層ずつチェック
            foreach (var zone in zones)
            {
                // 指定ツリーのチェック状態を、value値に揃える
                zone.IsChecked = value;

                // Each parent is set before its children, and the walk goes depth-first through
                // the whole tree.
                if (zone.Children != null && zone.Children.Count > 0)
                {
                    // 子要素がある場合は、子要素にも適用
                    setZoneChecked(zone.Children, value);
                }
            }
        }

        /// <summary>
        /// ゾーンツリーに、指定したゾーンのチェック状態を取得する
        /// 指定した値(True or False)と異なるチェック状態が1つでもあったらFalseを返す
        /// 問題なければTrue
        /// </summary>
        /// <param name="zones"></param>
        /// <returns></returns>
        private bool isZoneCheked(ObservableCollection<OutputZoneDc> zones, bool value)
        {
            // 指定したツリーの、値を1階\層ずつチェック
            foreach (var zone in zones)
            {
                // A parent is tested before its children, and the walk stops at the first
                // mismatch, returning false up through every recursive level.
                if (zone.IsChecked != value)
                {
                    return false;
                }

                if (zone.Children != null && zone.Children.Count > 0 && !isZoneCheked(zone.Children, value))
                {
                    // 子要素がある場合は、子要素にも適用
                    return false;
                }
            }

            // Reached only when no zone at this level or below differs, which includes an empty
            // level.
            return true;
        }


    }
    
}
