/*
 * Code-behind for a zone registration screen that edits a tree of ZoneTreeItemDc zones and the
 * Room lists attached to them. Init wires the zone TreeView and the room ListView to handlers and
 * routed commands. Each change of tree selection runs changeCurrentZone, which rebinds the name,
 * note, total-category and totals panels and fills the room list with either the zone's own rooms
 * or, for a zone with children, a sorted collection of every room beneath it. Commands add,
 * rename, delete, move and reorder zones in place, and rooms move between zones through
 * MoveZoneWindow or by dragging from the list onto the tree. While a drag runs, the field
 * lstSelectedZone holds the source zone, which makes changeCurrentZone skip its work as DragOver
 * selects possible targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.SheetReport;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist;

using AlriDex.Common;
using log4net;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using AlriDex.WPF.C1.BrarerexAL;
using C1.WPF.FlexGrid;
using System.Windows.Interop;
using System.Security.Cryptography;
using C1.WPF.FlexGrid.SheetReport;




namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    public partial class ZoneRegistInfo : ContentUserControl
    {
        /// <summary>
        /// Logger for this class, named after the declaring type found by reflection; the handlers
        /// below write start, end and debug lines through it.
        /// </summary>
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        // コンストラクタ
        public ZoneRegistInfo() : this(null)
        {
            // The parameterless constructor passes a null AppWindowManager to the other
            // constructor, and only in the designer does it load the XAML and run Init itself.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        // コンストラクタ
        public ZoneRegistInfo(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        // 初期化処理
        public override void Init()
        {
            // Connects the embedded ZoneTreeView and RoomOfZoneList controls to this class's
            // handlers, binds the zone commands to the tree and binds the room-change command to
            // the list.
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;
            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

            // The Loaded handler is removed before it is added, so running Init more than once
            // still leaves a single Loaded subscription.
            TreeViewZone.Loaded -= trvZoneTree_Loaded;
            TreeViewZone.Loaded += trvZoneTree_Loaded;
            TreeViewZone.SelectedItemChanged += trvZoneTree_SelectedItemChanged;
            TreeViewZone.DragOver += trvZoneTree_DragOver;
            TreeViewZone.DragLeave += trvZoneTree_DragLeave;
            TreeViewZone.Drop += trvZoneTree_Drop;

            btnSelectDirection.Click += btnSelectDirection_Click;
            lstRoomOfZone.PreviewMouseLeftButtonDown += lstRoomOfZone_PreviewMouseLeftButtonDown;
            lstRoomOfZone.PreviewMouseLeftButtonUp += lstRoomOfZone_PreviewMouseLeftButtonUp;
            lstRoomOfZone.MouseMove += lstRoomOfZone_MouseMove;
            lstRoomOfZone.LostFocus += lstRoomOfZone_LostFocus;

            List<CommandBinding> commandBindings = new List<CommandBinding>();

            // Each zone command pairs an Executed handler with a CanExecute handler; new and
            // rename are always enabled, while delete, move and the two reorder commands check the
            // current selection first.
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistNew, newCommandExecuted, newCommandCanExecute));
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistRename, renameCommandExecuted, renameCommandCanExecute));
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistDelete, deleteCommandExecuted, deleteCommandCanExecute));
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistMove, moveCommandExecuted, moveCommandCanExecute));
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));

            // The private deleteKey command reuses the delete handler; it is the command the
            // Delete key gesture below triggers, and this binding gives it no CanExecute handler.
            commandBindings.Add(new CommandBinding(deleteKey, deleteCommandExecuted));

            PresentationUtility.SetCommand(TreeViewZone, commandBindings);

            // Delete and F2 are input bindings on the tree itself, so they act only while the tree
            // or one of its items has keyboard focus.
            KeyBinding deleteKeyBinding = new KeyBinding(deleteKey, new KeyGesture(Key.Delete));
            TreeViewZone.InputBindings.Add(deleteKeyBinding);
            KeyBinding renameKeyBinding = new KeyBinding(BrarerexCommand.ZoneRegistRename, new KeyGesture(Key.F2));
            TreeViewZone.InputBindings.Add(renameKeyBinding);

            commandBindings = new List<CommandBinding>();

            // The list gets its own binding for ZoneRegistChange, whose CanExecute depends on the
            // list selection rather than on the tree selection.
            commandBindings.Add(new CommandBinding(BrarerexCommand.ZoneRegistChange, changeCommandExecuted, changeCommandCanExecute));

            PresentationUtility.SetCommand(lstRoomOfZone, commandBindings);

            logger.Info(LogUtility.GetEndLog());
        }

        // DataContextの設定
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// Routed command owned by TreeView, used only so the Delete key reaches
        /// deleteCommandExecuted.
        /// </summary>
        private ICommand deleteKey = new RoutedCommand("deleteKey", typeof(TreeView));

        // 新規作成
        private void newCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        // 新規作成
        private void newCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Adds a child zone, named by ZoneRegist.GetUniqueName, under the zone selected in the
            // tree.
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            DispatchObservableCollection<Room> copyData = null;

            // getZoneLevel counts the top level as 1, so a zone whose level already equals
            // MaxZoneLevel cannot take a child; a zone that is not found gives -1 and passes this
            // check.
            if (getZoneLevel(selectedZone) >= Constant.MaxZoneLevel)
            {
                MessageBox.Show(string.Format("系統の階層数の最大は {0} です。これ以上作成できません。", Constant.MaxZoneLevel), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // When the selected zone holds rooms the user must confirm, and a copy of those rooms
            // is taken for the new child.
            if (selectedZone.Rooms != null && selectedZone.Rooms.Count > 0)
            {
                var ret = MessageBox.Show("系統を新規作成します。" + Environment.NewLine +
                                          Environment.NewLine +
                                          "※所属室は、新規系統に移動します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                if (ret != MessageBoxResult.Yes)
                    return;

                copyData = ReflectionUtility.CopyInstance<DispatchObservableCollection<Room>>(selectedZone.Rooms);
            }

            if (selectedZone.Children == null)
                selectedZone.Children = new DispatchObservableCollection<ZoneTreeItemDc>();

            // The new child is appended, so Children[Count - 1] below is always that child.
            selectedZone.Children.Add(new ZoneTreeItemDc() { Name = ZoneRegist.GetUniqueName() });

            // The new child takes over the copied rooms together with the parent's
            // RoomLoadTotalCategory and OtherTotalDirections, while the parent is left with an
            // empty room list and its category reset to All.
            if (copyData != null)
            {
                selectedZone.Rooms = new DispatchObservableCollection<Room>();

                selectedZone.Children[selectedZone.Children.Count - 1].Rooms = copyData;
                selectedZone.Children[selectedZone.Children.Count - 1].RoomLoadTotalCategory = selectedZone.RoomLoadTotalCategory;
                selectedZone.Children[selectedZone.Children.Count - 1].OtherTotalDirections = selectedZone.OtherTotalDirections;

                selectedZone.RoomLoadTotalCategory = RoomLoadTotalType.All;
            }

            // Refreshes the panels for the still-selected parent, which now has a child and so
            // shows the aggregated rooms of its subtree.
            changeCurrentZone();

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 名称変更
        private void renameCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        // 名称変更
        private void renameCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            // Renaming only flags the selected zone with IsEdit; the name is not changed here, and
            // this handler does not set IsViewPageDataContextChanged.
            selectedZone.IsEdit = true;

            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 削除
        private void deleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled and enables only when a zone is selected and its IsOwner is false,
            // so ZoneRegistDelete stays disabled for an IsOwner zone.
            e.CanExecute = false;

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            if (selectedZone.IsOwner)
                return;

            e.CanExecute = true;
        }

        // 削除
        private void deleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            // The tree must have exactly one top-level item, because GetParentZone searches from
            // it; a zone whose parent is not found is left alone.
            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null)
                return;

            var selIndex = 0;
            // Every room in the doomed subtree is collected and copied before removal so it can be
            // placed in a neighbouring zone.
            List<Room> moveRooms = getAllRooms(selectedZone);

            moveRooms = ReflectionUtility.CopyInstance<List<Room>>(moveRooms);
            var moveZone = parentZone;

            // Chooses the zone that receives the rooms. It takes the next sibling and descends
            // through first children to a leaf, or, for the last child, takes the previous sibling
            // and descends through last children; an only child leaves moveZone as the parent. For
            // children [X, Y, Z], deleting Y sends rooms to the leaf reached from Z, and deleting
            // Z sends them to the leaf reached from Y.
            if (moveRooms.Count > 0)
            {
                selIndex = moveZone.Children.IndexOf(selectedZone);

                if (selIndex < moveZone.Children.Count - 1)
                {
                    moveZone = moveZone.Children[selIndex + 1];

                    while (moveZone.Children != null && moveZone.Children.Count > 0)
                        moveZone = moveZone.Children[0];
                }
                else if (selIndex > 0)
                {
                    moveZone = moveZone.Children[selIndex - 1];

                    while (moveZone.Children != null && moveZone.Children.Count > 0)
                        moveZone = moveZone.Children[moveZone.Children.Count - 1];
                }
            }

            // The message names the destination zone only when there are rooms to move.
            var msg = "選択した系統を削除します。（含まれるすべての系統も削除します。）" + Environment.NewLine +
                      Environment.NewLine;

            if (moveRooms.Count > 0)
                msg += string.Format("※所属室の系統は '{0}' に移動します。", moveZone.Name);

            var ret = MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (ret != MessageBoxResult.Yes)
                return;

            // The zone to select after deletion is chosen and selected while the deleted node is
            // still in the tree.
            ZoneTreeItemDc selZone = ZoneRegist.GetMoveZone(selectedZone, zoneSources.ZoneTree.ZtItemSource[0]);

            if (selZone != null)
                selZone.IsSelected = true;

            parentZone.Children.Remove(selectedZone);

            // A null or empty destination list is replaced outright, otherwise the rooms are
            // appended; either way the list is rebuilt sorted by Number, so the destination ends
            // with a new collection instance.
            if (moveRooms.Count > 0)
            {
                if (moveZone.Rooms == null || moveZone.Rooms.Count <= 0)
                {
                    moveZone.Rooms = new DispatchObservableCollection<Room>(moveRooms);
                }
                else
                {
                    foreach (var room in moveRooms)
                        moveZone.Rooms.Add(room);
                }

                moveZone.Rooms = new DispatchObservableCollection<Room>(moveZone.Rooms.OrderBy(n => n.Number));
            }

            // Focus returns to the tree and the panels are refreshed for whichever zone is now
            // selected.
            TreeViewZone.Focus();

            changeCurrentZone();

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 移動
        private void moveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            if (selectedZone.IsOwner)
                return;

            e.CanExecute = true;
        }

        // 移動
        private void moveCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null)
                return;

            // MoveZoneWindow is opened with true for a zone move (the room-change command passes
            // false) and is owned by the main window.
            MoveZoneWindow moveZoneWin = new MoveZoneWindow(selectedZone, true);

            moveZoneWin.Owner = WM.MainWindow;

            if ((bool)moveZoneWin.ShowDialog())
            {
                if (moveZoneWin.ToZone == null)
                    return;

                // Only a zone without rooms can receive a moved subtree.
                if (moveZoneWin.ToZone.Rooms != null && moveZoneWin.ToZone.Rooms.Count > 0)
                {
                    MessageBox.Show("指定した系統には室が設定されているため、移動先にすることはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // The move is refused when the target's level plus the depth of the moved subtree
                // exceeds MaxZoneLevel; with the target at level 2 and a subtree two levels deep
                // the sum is 4. If either value comes back -1 the check is skipped.
                var newLevel = getZoneLevel(moveZoneWin.ToZone);
                var underLevel = getUnderZoneLevel(selectedZone);

                if (newLevel != -1 && underLevel != -1 && (newLevel + underLevel) > Constant.MaxZoneLevel)
                {
                    MessageBox.Show(string.Format("系統の階層数の最大は {0} です。これ以上作成できません。", Constant.MaxZoneLevel), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // The subtree is serialized to JSON before it is detached, and a zone rebuilt from
                // that JSON is added under the target, so the target receives new instances built
                // from whatever JavaScriptSerializer writes out, not the removed objects.
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                var jsonData = js.Serialize(selectedZone);

                parentZone.Children.Remove(selectedZone);

                if (moveZoneWin.ToZone.Children == null)
                    moveZoneWin.ToZone.Children = new DispatchObservableCollection<ZoneTreeItemDc>();

                moveZoneWin.ToZone.Children.Add(js.Deserialize<ZoneTreeItemDc>(jsonData));

                // Only a confirmed dialog marks the data as changed, while e.Handled is set either
                // way.
                WM.IsViewPageDataContextChanged = true;
            }

            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 上へ移動
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the selected zone has a parent with at least two children and is
            // not already the first of them.
            e.CanExecute = false;

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null || parentZone.Children.Count <= 1)
                return;

            if (parentZone.Children[0].Equals(selectedZone))
                return;

            e.CanExecute = true;
        }

        // 上へ移動
        private void moveUpCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null)
                return;

            // IndexOf gives -1 when the zone is not found and 0 when it is first, and both stop
            // here; for children [A, B, C], moving C up gives [A, C, B].
            var selIndex = parentZone.Children.IndexOf(selectedZone);

            if (selIndex <= 0)
                return;

            parentZone.Children.Move(selIndex, selIndex - 1);

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 下へ移動
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mirror of the move-up check: enabled only when the zone has a parent with two or
            // more children and is not already the last one.
            e.CanExecute = false;

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null || parentZone.Children.Count <= 1)
                return;

            if (parentZone.Children[parentZone.Children.Count - 1].Equals(selectedZone))
                return;

            e.CanExecute = true;
        }

        // 下へ移動
        private void moveDownCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone);

            if (parentZone == null)
                return;

            var selIndex = parentZone.Children.IndexOf(selectedZone);

            // A missing zone (-1) or the last index stops here; for children [A, B, C], moving A
            // down gives [B, A, C].
            if (selIndex < 0 || selIndex >= parentZone.Children.Count - 1)
                return;

            parentZone.Children.Move(selIndex, selIndex + 1);

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 変更
        private void changeCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when rooms are selected in the list and the list shows the selected
            // zone's own rooms rather than the aggregated rooms of a zone with children.
            e.CanExecute = false;

            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

            if (lstRoomOfZone == null)
                return;

            if (lstRoomOfZone.SelectedItems.Count <= 0)
                return;

            if (RoomOfZoneList.ExistChildren)
                return;

            e.CanExecute = true;
        }

        // 変更
        private void changeCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;

            if (TreeViewZone == null)
                return;

            ZoneTreeItemDc selectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            ZoneRegist zoneSources = TreeViewZone.DataContext as ZoneRegist;

            if (zoneSources == null || zoneSources.ZoneTree.ZtItemSource.Count != 1)
                return;

            // The selected zone must have a parent in the single-root tree before the dialog
            // opens.
            if (ZoneRegist.GetParentZone(zoneSources.ZoneTree.ZtItemSource[0], selectedZone) == null)
                return;

            // With false the dialog chooses a target zone for the selected rooms, and FromZone and
            // ToZone are read back from it.
            MoveZoneWindow moveZoneWin = new MoveZoneWindow(selectedZone, false);

            moveZoneWin.Owner = WM.MainWindow;

            if ((bool)moveZoneWin.ShowDialog())
            {
                // Nothing happens when no target is chosen or the target is the source itself, and
                // a target with child zones is refused with a message, so rooms only go to zones
                // without children.
                if (moveZoneWin.ToZone != null && !ReferenceEquals(moveZoneWin.FromZone, moveZoneWin.ToZone))
                {
                    if (moveZoneWin.ToZone.Children != null && moveZoneWin.ToZone.Children.Count > 0)
                    {
                        MessageBox.Show("指定した系統は子系統が存在するため変更することはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

                        if (lstRoomOfZone == null)
                            return;

                        if (lstRoomOfZone.SelectedItems.Count <= 0)
                            return;

                        // moveRooms receives the list's live SelectedItems collection rather than
                        // a copy.
                        moveRooms(moveZoneWin.FromZone, moveZoneWin.ToZone, lstRoomOfZone.SelectedItems);

                        WM.IsViewPageDataContextChanged = true;
                    }
                }
            }

            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        // 初期化
        private void trvZoneTree_Loaded(object sender, RoutedEventArgs e)
        {
            // When the tree has loaded it takes focus so its key bindings work, and the panels are
            // filled for the initial selection.
            ZoneTreeView.trvZoneTree.Focus();

            changeCurrentZone();
        }

        // 選択系統の変更
        private void trvZoneTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This also fires when DragOver selects a possible drop target; changeCurrentZone then
            // returns early because lstSelectedZone is set.
            changeCurrentZone();
        }

        private void trvZoneTree_DragOver(object sender, DragEventArgs e)
        {
            // Starts as no drop, and only data whose format is the type name of a list's
            // SelectedItems collection, as passed to DoDragDrop in lstRoomOfZone_MouseMove, is
            // considered.
            e.Effects = DragDropEffects.None;

            if (!e.Data.GetDataPresent("System.Windows.Controls.SelectedItemCollection"))
                return;

            TreeView trvZoneTree = sender as TreeView;
            ZoneTreeItemDc posZone = getPosZone(e.GetPosition(trvZoneTree));

            // The zone under the pointer becomes the tree's selection, which Drop later reads as
            // the target, and Copy is allowed only if that zone has no children.
            if (posZone != null)
            {
                if (!posZone.IsSelected)
                    posZone.IsSelected = true;

                if (posZone.Children == null || posZone.Children.Count <= 0)
                    e.Effects = DragDropEffects.Copy;
            }
            else
            {
                // A drop outside any item is still allowed when the zone already selected has no
                // child zones. The target is then that selected zone.
                ZoneTreeItemDc selZone = trvZoneTree.SelectedItem as ZoneTreeItemDc;

                if (selZone != null && (selZone.Children == null || selZone.Children.Count <= 0))
                    e.Effects = DragDropEffects.Copy;
            }

            e.Handled = true;
        }

        private void trvZoneTree_DragLeave(object sender, DragEventArgs e)
        {
            // When the pointer leaves the tree entirely and the hit test finds nothing at its
            // position, the drag's source zone is selected again so the last highlighted target
            // does not stay selected.
            TreeView trvZoneTree = sender as TreeView;

            if (VisualTreeHelper.HitTest(trvZoneTree, e.GetPosition(trvZoneTree)) == null && lstSelectedZone != null)
                lstSelectedZone.IsSelected = true;
        }

        /// <summary>
        /// Source zone of a room drag, set in lstRoomOfZone_MouseMove only for the duration of
        /// DoDragDrop and null otherwise; while it is set, changeCurrentZone does nothing, so the
        /// room list keeps showing the dragged rooms.
        /// </summary>
        ZoneTreeItemDc lstSelectedZone = null;

        private void trvZoneTree_Drop(object sender, DragEventArgs e)
        {
            // A drop is acted on only during a drag started from the room list.
            if (lstSelectedZone == null)
                return;

            TreeView TreeViewZone = ZoneTreeView.trvZoneTree;
            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

            // The target is the tree's current selection, which DragOver has set to the zone under
            // the pointer; afterwards the source zone is selected again.
            moveRooms(lstSelectedZone, TreeViewZone.SelectedItem as ZoneTreeItemDc, lstRoomOfZone.SelectedItems);

            WM.IsViewPageDataContextChanged = true;

            if (lstSelectedZone != null)
                lstSelectedZone.IsSelected = true;

            e.Handled = true;
        }

        private void btnSelectDirection_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is its zone; that zone's OtherTotalDirections and rooms
            // seed SelectDirectionWindow, and the result is written back only if the dialog
            // returns true.
            Button btnSelDir = sender as Button;

            if (btnSelDir == null)
                return;

            ZoneTreeItemDc selectedZone = btnSelDir.DataContext as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            SelectDirectionWindow SelectDirectionWin = new SelectDirectionWindow(selectedZone.OtherTotalDirections, selectedZone.Rooms);

            SelectDirectionWin.Owner = WM.MainWindow;

            if ((bool)SelectDirectionWin.ShowDialog())
            {
                selectedZone.OtherTotalDirections = SelectDirectionWin.OtherTotalDirections;

                WM.IsViewPageDataContextChanged = true;
            }
        }

        /// <summary>
        /// Index of an already-selected row pressed without Ctrl, kept until mouse-up so the
        /// selection survives a press that may start a drag; -1 when there is none.
        /// </summary>
        private int listSelectedIndex = -1;

        private void lstRoomOfZone_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListView lstRoomOfZone = sender as ListView;
            var idx = getRoomIndex(e.GetPosition(lstRoomOfZone));

            if (idx == -1)
                return;

            // A press on a row that is already selected, without Ctrl, is marked handled so a
            // multi-row selection stays intact for dragging.
            if (lstRoomOfZone.SelectedItems.IndexOf(lstRoomOfZone.Items[idx]) != -1 &&
                !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                listSelectedIndex = idx;
                e.Handled = true;
            }
        }

        private void lstRoomOfZone_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListView lstRoomOfZone = sender as ListView;

            var idx = getRoomIndex(e.GetPosition(RoomOfZoneList.lstRoomOfZone));

            if (idx == -1)
                return;

            // On release without Ctrl or Shift after such a press, the selection shrinks to the
            // row under the pointer; with rows 1 to 3 selected, pressing and releasing on row 2
            // leaves only row 2.
            if (listSelectedIndex != -1 && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl) &&
                !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
            {
                lstRoomOfZone.SelectedItems.Clear();
                lstRoomOfZone.SelectedIndex = idx;
                listSelectedIndex = -1;
            }
        }

        /// <summary>
        /// True while the left button has been seen pressed during mouse moves, so a drag can start
        /// only on the first move after the press.
        /// </summary>
        private bool rozLeftBtn;

        private void lstRoomOfZone_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var FirstMove = !rozLeftBtn;

                rozLeftBtn = true;

                if (!FirstMove)
                    return;

                // No drag starts when the list shows aggregated rooms of a zone with children or
                // when the pointer is not over a row.
                if (RoomOfZoneList.ExistChildren)
                    return;

                if (getRoomIndex(e.GetPosition(RoomOfZoneList.lstRoomOfZone)) == -1)
                    return;

                TreeView TreeViewZone = ZoneTreeView.trvZoneTree;
                lstSelectedZone = TreeViewZone.SelectedItem as ZoneTreeItemDc;

                ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;
                // DoDragDrop blocks until the drop ends; meanwhile lstSelectedZone stays set so
                // tree selection changes do not refresh the list, and afterwards the source zone
                // is selected again and the field is cleared.
                DragDrop.DoDragDrop(lstRoomOfZone, lstRoomOfZone.SelectedItems, DragDropEffects.Copy);

                if (lstSelectedZone != null)
                    lstSelectedZone.IsSelected = true;

                lstSelectedZone = null;
            }
            else
            {
                rozLeftBtn = false;
            }
        }

        // ListView離脱
        private void lstRoomOfZone_LostFocus(object sender, RoutedEventArgs e)
        {
            ListView lstRoomOfZone = sender as ListView;

            // Clears the list selection only when focus leaves the list and all its descendants,
            // not when focus moves between rows.
            if (!lstRoomOfZone.IsKeyboardFocusWithin)
                lstRoomOfZone.SelectedItem = null;
        }

        // ウィンドウの復元中
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            var methodName = ReflectionUtility.GetCurrentMethodName() + " {0}";
            logger.InfoFormat(methodName, "開始");

            base.OnHistoryRestoring(sender, e);
            // ZoneRegist.DoCheck is off while the window history is restored and is set back on in
            // OnHistoryResotored once restoring completes.
            ZoneRegist.DoCheck = false;

            logger.InfoFormat(methodName, "終了");
        }

        // ウィンドウの復元完了
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            var methodName = ReflectionUtility.GetCurrentMethodName() + " {0}";
            logger.InfoFormat(methodName, "開始");

            base.OnHistoryResotored(sender, e);
            ZoneRegist.DoCheck = true;

            logger.InfoFormat(methodName, "終了");
        }

        // 選択系統の変更
        private void changeCurrentZone()
        {
            // Skipped during a room drag, as described for lstSelectedZone.
            if (lstSelectedZone != null)
                return;

            ZoneTreeItemDc selectedZone = ZoneTreeView.trvZoneTree.SelectedValue as ZoneTreeItemDc;

            if (selectedZone == null)
                return;

            bool Children = false;
            DispatchObservableCollection<Room> roomOfZoneCopy = selectedZone.Rooms;

            // A zone with children shows a new collection of all rooms in its subtree sorted by
            // Number; a zone without children shows its own Rooms collection itself, so changes in
            // the list act on that zone directly.
            if (selectedZone.Children != null && selectedZone.Children.Count > 0)
            {
                Children = true;
                roomOfZoneCopy = new DispatchObservableCollection<Room>(getAllRooms(selectedZone).OrderBy(n => n.Number));
            }

            // Each DataContext is cleared before it is set so the bindings refresh even when the
            // same zone is assigned again.
            txtName.DataContext = null;
            txtName.DataContext = selectedZone;
            txtNote.DataContext = null;
            txtNote.DataContext = selectedZone;

            grpTotalCategory.DataContext = null;
            grpTotalCategory.DataContext = selectedZone;

            // Clearing the sort descriptions makes the list show rows in the collection's own
            // order.
            RoomOfZoneList.lstRoomOfZone.Items.SortDescriptions.Clear();
            RoomOfZoneList.lstRoomOfZone.DataContext = roomOfZoneCopy;

            // ExistChildren tells the list, the change command and the drag start that the rows
            // are aggregated from child zones.
            RoomOfZoneList.ExistChildren = Children;
            RoomOfZoneList.tbkNoData.Visibility = (roomOfZoneCopy.Count == 0) ? Visibility.Visible : Visibility.Collapsed;

            // 設置室数、合計値の計算結果を取得する。
            setRoomTotal();
        }

        #region プロパティ
        private void setRoomTotal()
        {
            RoomTotalDc roomTotal = new RoomTotalDc();
            DispatchObservableCollection<Room> rooms = RoomOfZoneList.lstRoomOfZone.DataContext as DispatchObservableCollection<Room>;

            if (rooms != null)
            {
                // Each total weights a row by its RoomCount; for rows with Area 20 and RoomCount 3
                // and Area 10 and RoomCount 1, Area is 70, RoomRowCount is 2 and RoomCount is 4.
                // Area and Volume are read through a cast to RoomEntity, and when the list holds
                // no room collection a new RoomTotalDc is bound without these values being set.
                roomTotal.Area = rooms.Select(d => ((RoomEntity)d).Area * d.RoomCount).Sum();
                roomTotal.Volume = rooms.Select(d => ((RoomEntity)d).Volume * d.RoomCount).Sum();
                roomTotal.HumanLoadPeopleCount = rooms.Select(d => d.HumanLoadPeopleCount * d.RoomCount).Sum();
                roomTotal.OutdoorAirDesign = rooms.Select(d => d.OutdoorAirDesign * d.RoomCount).Sum();

                roomTotal.RoomRowCount = rooms.Count();
                roomTotal.RoomCount = rooms.Select(d => d.RoomCount).Sum();
            }

            grpRoomTotal.DataContext = roomTotal;
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// Depth-first collection: the zone's own rooms come first, then each child's subtree in
        /// child order.
        /// </summary>
        private List<Room> getAllRooms(ZoneTreeItemDc target)
        {
            List<Room> rooms = new List<Room>();

            if (target.Rooms != null)
            {
                foreach (Room room in target.Rooms)
                    rooms.Add(room);
            }

            if (target.Children != null)
            {
                foreach (ZoneTreeItemDc zone in target.Children)
                    rooms.AddRange(getAllRooms(zone));
            }

            return rooms;
        }

        private ZoneTreeItemDc getPosZone(Point pos)
        {
            TreeView target = ZoneTreeView.trvZoneTree;
            // Walks up from the visual hit to the nearest TreeViewItem and returns its zone, or
            // null when the walk finds no item.
            DependencyObject trg = VisualTreeHelper.HitTest(target, pos).VisualHit;

            while (trg != null)
            {
                if (trg is TreeViewItem)
                    return (trg as TreeViewItem).DataContext as ZoneTreeItemDc;

                trg = VisualTreeHelper.GetParent(trg);
            }

            return null;
        }

        /// <summary>
        /// Returns the Items index of the row under pos, or -1 when the point hits nothing or no
        /// ListViewItem.
        /// </summary>
        private int getRoomIndex(Point pos)
        {
            var lst = RoomOfZoneList.lstRoomOfZone;
            HitTestResult htr = VisualTreeHelper.HitTest(lst, pos);

            if (htr == null)
                return -1;

            DependencyObject trg = htr.VisualHit;

            while (trg != null)
            {
                if (trg is ListViewItem)
                    return lst.Items.IndexOf((trg as ListViewItem).Content);

                trg = VisualTreeHelper.GetParent(trg);
            }

            return -1;
        }

        /// <summary>
        /// Searches from the tree's top items by Name, not by reference, counting the top level as
        /// 1, and returns -1 when the zone is not found or there is no tree data. For top item A
        /// with child B, getZoneLevel(B) returns 2; when two zones share a name, the first in
        /// search order is matched.
        /// </summary>
        private int getZoneLevel(ZoneTreeItemDc target, DispatchObservableCollection<ZoneTreeItemDc> data = null)
        {
            if (data == null)
                data = (ZoneTreeView.trvZoneTree.DataContext as ZoneRegist)?.ZoneTree?.ZtItemSource;

            if (data == null || data.Count <= 0)
                return -1;

            foreach (ZoneTreeItemDc child in data)
            {
                if (child.Name == target.Name)
                    return 1;

                if (child.Children != null && child.Children.Count > 0)
                {
                    var level = getZoneLevel(target, child.Children);

                    if (level > 0)
                        return level + 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Depth of the subtree counted from target itself: a zone without children gives 1, a zone
        /// whose children have none gives 2, one level more gives 3, and null gives -1.
        /// </summary>
        private int getUnderZoneLevel(ZoneTreeItemDc target)
        {
            if (target == null)
                return -1;

            if (target.Children == null || target.Children.Count <= 0)
                return 1;

            var level = 0;

            foreach (ZoneTreeItemDc child in target.Children)
                level = Math.Max(level, getUnderZoneLevel(child));

            if (level > 0)
                return level + 1;

            return level;
        }

        /// <summary>
        /// Nothing happens when any argument is null, when both zones have the same name, or when
        /// no rooms are given.
        /// </summary>
        private void moveRooms(ZoneTreeItemDc fromZone, ZoneTreeItemDc toZone, IList rooms)
        {
            if (fromZone == null || toZone == null || rooms == null)
                return;

            if (fromZone.Name == toZone.Name)
                return;

            if (rooms.Count <= 0)
                return;

            if (toZone.Rooms == null)
                toZone.Rooms = new DispatchObservableCollection<Room>();

            // Each pass takes the first entry of rooms, adds a copy of it to toZone and removes
            // the original from fromZone. The loop ends only once rooms is empty, so it depends on
            // each removal also taking the entry out of rooms, and it returns at the first entry
            // that is not a Room.
            do
            {
                var target = rooms[0] as Room;

                if (target == null)
                    return;

                toZone.Rooms.Add(ReflectionUtility.CopyInstance<Room>(target));
                fromZone.Rooms.Remove(target);
            }
            while (rooms.Count > 0);

            // The destination is rebuilt sorted by Number, an emptied source gets a fresh empty
            // collection, and the totals are recomputed for the list.
            toZone.Rooms = new DispatchObservableCollection<Room>(toZone.Rooms.OrderBy(n => n.Number));

            if (fromZone.Rooms.Count <= 0)
                fromZone.Rooms = new DispatchObservableCollection<Room>();

            setRoomTotal();
        }
        #endregion
    }
}
