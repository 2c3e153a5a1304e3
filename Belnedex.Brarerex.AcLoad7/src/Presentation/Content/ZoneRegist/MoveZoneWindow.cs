/*
 * Shows a modal dialog that copies the screen's zone tree into MoveZoneTreeItemDc nodes so the
 * user can pick a target zone. With MoveZone true, the user picks a new parent for FromZone; with
 * it false, the user picks the zone a room should belong to. On OK, the selected node is mapped
 * back by name to the original ZoneTreeItemDc, which becomes ToZone, and DialogResult becomes
 * true. If no tree can be built, the dialog closes itself with false as soon as it loads.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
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
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// MoveZoneWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MoveZoneWindow : Window, IContent
    {
        /// <summary>
        /// The callback runs only when the value actually changes. Because the default is true,
        /// constructing with moveZone true never calls onMoveZoneChanged.
        /// </summary>
        public static readonly DependencyProperty MoveZoneProperty =
            DependencyProperty.Register("MoveZone", typeof(bool), typeof(MoveZoneWindow)
            , new PropertyMetadata(true, (s, e) => {
                var view = s as MoveZoneWindow;
                if (view != null)
                {
                    view.onMoveZoneChanged();
                }
            })
        );
        private void onMoveZoneChanged()
        {
            if (this.MoveZone)
            {
                Title = "系統の階層移動";
                tbkMessage.Text = "移動先の親系統を選択してください。";
            }
            else
            {
                Title = "室の系統変更";
                tbkMessage.Text = "変更先の系統を選択してください。";
            }
        }

        public bool MoveZone
        {
            get { return (bool)GetValue(MoveZoneProperty); }
            set { SetValue(MoveZoneProperty, value); }
        }

        public ZoneTreeItemDc FromZone { get; private set; }

        public ZoneTreeItemDc ToZone { get; private set; }

        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// logger
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Stays empty unless Init finds a tree, and an empty collection makes Loaded close the
        /// dialog.
        /// </summary>
        private ObservableCollection<MoveZoneTreeItemDc> zonesItemSource = new ObservableCollection<MoveZoneTreeItemDc>();

        public MoveZoneWindow(ZoneTreeItemDc fromZone, bool moveZone = true)
        {
            // fromZone must not be null, because its ID is read before anything else.
            logger.LogInformation(LogUtility.GetStartLog("zoneID:{0} - moveZone:{1}", fromZone.ID, moveZone));

            InitializeComponent();
            this.FromZone = fromZone;
            // Must be set before Init, because getMoveZoneTreeItem reads both MoveZone and
            // FromZone.
            this.MoveZone = moveZone;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("zoneID:{0} - moveZone:{1}", fromZone.ID, moveZone));
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        public void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // 呼び出し元と同じ系統ツリーを作成する。
            var ztItemSource = this.BM?.PageData?.ZoneRegist?.ZoneTree?.ZtItemSource;
            // The copy is built only when the root collection holds exactly one item; otherwise
            // the tree stays empty.
            if (ztItemSource != null
                && ztItemSource.Count == 1)
            {
                // 建物下に系統ツリーを作成する。
                this.zonesItemSource = new ObservableCollection<MoveZoneTreeItemDc>();
                this.zonesItemSource.Add(this.getMoveZoneTreeItem(ztItemSource[0]));
                this.trvZoneTree.ItemsSource = this.zonesItemSource;
            }

            // 画面初期化
            this.Loaded -= MoveZoneWindow_Loaded;
            // Removing the handler first keeps a repeated Init from subscribing Loaded twice.
            this.Loaded += MoveZoneWindow_Loaded;

            this.Closing += MoveZoneWindow_Closing;

            this.btnOK.Click += btnOK_Click;

            // Restores the appearance that the Closing handler saves.
            PresentationUtility.RestoreFromAppearanceInfo(this);

            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Left empty; the dialog reads BM directly instead.
        /// </summary>
        public void SetDataContext(BindManager binder)
        {
        }

        private void MoveZoneWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, which requires it to have been shown with
            // ShowDialog.
            if (this.zonesItemSource.Count <= 0)
            {
                this.DialogResult = false;
            }
            this.trvZoneTree.Focus();
            // Unsubscribes so the handler runs only once.
            this.Loaded -= MoveZoneWindow_Loaded;
        }

        private void MoveZoneWindow_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
        }

        /// <summary>
        /// ダブルクリックでも親系統を選択にする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zoneItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click acts as OK on whatever item is selected.
            if (e.ClickCount == 2)
            {
                this.btnOK_Click(sender, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the dialog stays open.
            var mztItemDc = this.trvZoneTree.SelectedItem as MoveZoneTreeItemDc;
            if (mztItemDc != null)
            {
                // Names are matched level by level before descending, so with duplicate names the
                // shallowest, earliest match is used. If no name matches, ToZone is null while
                // DialogResult is still true.
                this.ToZone = this.getZoneTreeItem(this.BM.PageData.ZoneRegist.ZoneTree.ZtItemSource, mztItemDc.Name);
                this.DialogResult = true;
            }
        }

        private MoveZoneTreeItemDc getMoveZoneTreeItem(ZoneTreeItemDc source)
        {
            // Copies one node and, recursively, its children.
            var item = new MoveZoneTreeItemDc(source);
            if (source.Children != null)
            {
                foreach (var zone in source.Children)
                {
                    // When moving a zone, FromZone and its whole subtree are left out, and its
                    // current parent is preselected.
                    if (this.MoveZone && zone.Equals(this.FromZone))
                    {
                        // 系統の移動で移動対象は含まれない
                        item.IsSelected = true;
                        continue;
                    }
                    item.Children.Add(this.getMoveZoneTreeItem(zone));
                    // When changing a room's zone, the current zone itself is selected.
                    if (!this.MoveZone && zone.Equals(this.FromZone))
                    {
                        // 室の系統変更では現状の系統を選択した状態にする
                        item.Children[item.Children.Count - 1].IsSelected = true;
                    }
                }
            }

            return item;
        }

        private ZoneTreeItemDc getZoneTreeItem(ObservableCollection<ZoneTreeItemDc> data, string name)
        {
            // Searches the current level first; Where never returns null, so only the count
            // matters.
            var items = data.Where(p => p.Name == name);
            if (items != null
                && items.Count() > 0)
            {
                return items.First() as ZoneTreeItemDc;
            }

            // Descends into each child collection in order and returns the first match found.
            foreach (var item in data)
            {
                if (item.Children != null && item.Children.Count > 0)
                {
                    var zoneTreeItem = this.getZoneTreeItem(item.Children, name);
                    if (zoneTreeItem != null)
                    {
                        return zoneTreeItem;
                    }
                }
            }

            // Returned when no node at any depth has the name.
            return null;
        }
    }
}
