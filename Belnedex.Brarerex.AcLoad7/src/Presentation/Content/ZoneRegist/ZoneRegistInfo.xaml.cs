/*
 * Runs the page for editing a zone tree and the rooms assigned to each zone. Tree commands add,
 * rename, delete, move and reorder zones, and the room list can reassign selected rooms to another
 * zone by a dialog or by drag and drop. Every edit changes the ZoneTreeItemDc objects in place,
 * sets WM.IsViewPageDataContextChanged, and then calls changeCurrentZone where the shown room list
 * must follow the selection. During a drag, lstSelectedZone holds the source zone:
 * changeCurrentZone does nothing while it is set, and the drop and drag-leave handlers select that
 * zone again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// ZoneRegistInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class ZoneRegistInfo : ContentUserControl
    {
        /// <summary>
        /// Source zone of a room drag, set just before DoDragDrop and cleared after it returns.
        /// While it is non-null, changeCurrentZone returns at once, and Drop uses it as the zone
        /// the rooms move from.
        /// </summary>
        private ZoneTreeItemDc lstSelectedZone;
        /// <summary>
        /// Set by the first MouseMove seen with the left button pressed and cleared by a move with
        /// it released, so one press starts at most one drag.
        /// </summary>
        private bool rozLeftBtn;

        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Index of a click on an item that was already selected, with Ctrl up, whose selection
        /// change is put off until the button is released; -1 means nothing is pending.
        /// </summary>
        private int listSelectedIndex = -1;
        /// <summary>
        /// Local command used only so the Delete key can be bound on the tree; it has no CanExecute
        /// handler and routes straight to deleteCommandExecuted.
        /// </summary>
        private ICommand deleteKey = new RoutedCommand("deleteKey", typeof(TreeView));

        /// <summary>
        /// Runs InitializeComponent and Init itself only in the designer; otherwise it only chains
        /// to the constructor below with a null manager.
        /// </summary>
        public ZoneRegistInfo()
            : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        public ZoneRegistInfo(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        /// Wires tree and room-list mouse, drag and selection events, then command and key
        /// bindings. Loaded is the only handler removed before it is added, so that one cannot be
        /// attached twice by repeated calls.
        /// </summary>
        public override void Init()
        {
            base.Init();

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;
            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

            #region 系統ツリーイベント

            trvZoneTree.Loaded -= trvZoneTree_Loaded;
            trvZoneTree.Loaded += trvZoneTree_Loaded;

            trvZoneTree.SelectedItemChanged += trvZoneTree_SelectedItemChanged;

            trvZoneTree.DragOver += trvZoneTree_DragOver;
            trvZoneTree.DragLeave += trvZoneTree_DragLeave;
            trvZoneTree.Drop += trvZoneTree_Drop;

            // 見付面積算定方法の確認
            btnSelectDirection.Click += btnSelectDirection_Click;

            #endregion

            #region 室一覧イベント

            // 漫然とListBoxに対するマウス操作で複数Item選択解除
            lstRoomOfZone.PreviewMouseLeftButtonDown += lstRoomOfZone_PreviewMouseLeftButtonDown;
            lstRoomOfZone.PreviewMouseLeftButtonUp += lstRoomOfZone_PreviewMouseLeftButtonUp;

            lstRoomOfZone.MouseMove += lstRoomOfZone_MouseMove;

            lstRoomOfZone.LostFocus += lstRoomOfZone_LostFocus;

            #endregion

            #region コマンドバインド

            #region 系統ツリー

            // 操作対象になる件数
            // 0 : CreateNew
            // 1 : CreateNew, Rename, Delete, Move, MoveUp, MoveDown
            // 2～ : CreateNew, Delete, Move

            List<CommandBinding> comandBindings = new List<CommandBinding>();

            // Each tree command is paired with a CanExecute handler that decides from the current
            // tree selection whether the menu item or key is enabled.
            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistNew,
                newCommandExecuted,
                newCommandCanExecute));

            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistRename,
                renameCommandExecuted,
                renameCommandCanExecute));

            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistDelete,
                deleteCommandExecuted,
                deleteCommandCanExecute));

            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistMove,
                moveCommandExecuted,
                moveCommandCanExecute));

            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistMoveUp,
                moveUpCommandExecuted,
                moveUpCommandCanExecute));

            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistMoveDown,
                moveDownCommandExecuted,
                moveDownCommandCanExecute));

            // キーバインドをつけるために追加
            comandBindings.Add(new CommandBinding(
                    deleteKey,
                    deleteCommandExecuted));

            // All the tree bindings go to trvZoneTree, so these commands only take effect while
            // routing passes through the tree.
            PresentationUtility.SetCommand(trvZoneTree, comandBindings);

            // キーバインドの設定
            // Delete
            var deletekb = new KeyBinding(
                deleteKey,
                new KeyGesture(Key.Delete));
            // Delete goes through deleteKey, not ZoneRegistDelete, so deleteCommandCanExecute is
            // not consulted; deleteCommandExecuted still returns early when no parent zone is
            // found.
            trvZoneTree.InputBindings.Add(deletekb);

            //F2
            var renameKb = new KeyBinding(
                BrarerexCommand.ZoneRegistRename,
                new KeyGesture(Key.F2));
            // F2 uses the real rename command, whose CanExecute is always true.
            trvZoneTree.InputBindings.Add(renameKb);

            #endregion

            #region 室一覧

            // 操作対象になる件数
            // 0 or 1 : Change なし
            // 2～ : Change

            comandBindings = new List<CommandBinding>();

            // The change command is bound on the room list, so its CanExecute looks at the list's
            // selection, not the tree's.
            comandBindings.Add(new CommandBinding(
                BrarerexCommand.ZoneRegistChange,
                changeCommandExecuted,
                changeCommandCanExecute));

            PresentationUtility.SetCommand(lstRoomOfZone, comandBindings);

            #endregion

            #endregion
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #region コマンドイベント

        #region ツリー用

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void newCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creation is never blocked here; newCommandExecuted does its own depth and selection
            // checks.
            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void newCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            // Nothing happens unless a ZoneTreeItemDc is selected; the new zone becomes a child of
            // that selection.
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            // 室がある場合は最深部(子供がいない)系統に移動する
            DispatchObservableCollection<Room> rooms = null;
            // getZoneLevel counts the root as level 1, so a zone already at MaxZoneLevel would
            // produce a child one level deeper. For example, if MaxZoneLevel were 3, a selected
            // zone at level 3 is refused and one at level 2 may get a child.
            if (getZoneLevel(selItemDc, null) >= Constant.MaxZoneLevel)
            {
                // 系統の階層数の最大を超える場合は、エラーのポップアップを表示する。
                // 文言：系統の階層数の最大を超える場合は、”系統の階層数の最大は #### です。
                // これ以上作成できません。”
                MessageBox.Show(string.Format("系統の階層数の最大は {0} です。これ以上作成できません。", Constant.MaxZoneLevel), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else if (selItemDc.Rooms != null && selItemDc.Rooms.Count > 0)
            {
                // 室が存在する場合は、”系統を新規作成します。
                // ※所属室は、新規系統に移動します。よろしいですか？” (YES/NO)
                // YESで進む。NOでキャンセル。
                if (MessageBox.Show("系統を新規作成します。"
                    + Environment.NewLine
                    + Environment.NewLine
                    + "※所属室は、新規系統に移動します。",
                    Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
                // Only a zone that holds rooms asks for confirmation. The rooms are copied with
                // ReflectionUtility.CopyInstance, and the copy is what moves to the new child.
                rooms = ReflectionUtility.CopyInstance<DispatchObservableCollection<Room>>(selItemDc.Rooms, true);
            }

            if (selItemDc.Children == null)
            {
                selItemDc.Children = new DispatchObservableCollection<ZoneTreeItemDc>();
            }

            // The new child is appended, so Children[Count - 1] below always refers to it.
            selItemDc.Children.Add(new ZoneTreeItemDc
            {
                Name = ZoneRegist.GetUniqueName(),
            });

            if (rooms != null)
            {
                // The parent's room list is emptied and the child takes over the copied rooms
                // together with the parent's RoomLoadTotalCategory and OtherTotalDirections. The
                // parent's category is then reset to the enum default.
                selItemDc.Rooms = new DispatchObservableCollection<Room>();
                selItemDc.Children[selItemDc.Children.Count - 1].Rooms = rooms;

                selItemDc.Children[selItemDc.Children.Count - 1].RoomLoadTotalCategory = selItemDc.RoomLoadTotalCategory;
                selItemDc.Children[selItemDc.Children.Count - 1].OtherTotalDirections = selItemDc.OtherTotalDirections;

                selItemDc.RoomLoadTotalCategory = default(Belnedex.Brarerex.AcLoad7.Model.RoomLoadTotalType);
            }

            // Reloads the room panel for the still-selected parent. After rooms moved to a child,
            // it now shows them as the aggregate of its descendants.
            changeCurrentZone();
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void renameCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void renameCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            // Only flags the selected item for inline editing; the rename itself happens through
            // whatever binds to IsEdit.
            selItemDc.IsEdit = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void deleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled and turns on only when a ZoneTreeItemDc is selected and it is not
            // the owner (root) zone.
            e.CanExecute = false;

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;

            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;
            if (selItemDc.IsOwner)
            {
                // 削除対象がRoot系統の場合は何もしない
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void deleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            // Every structural command needs exactly one top-level item in ZtItemSource, because
            // parents are looked up from ZtItemSource[0].
            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            // A null parent means the selection was not found below the root, or is the root
            // itself, and nothing is deleted.
            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null) return;

            // Collects the rooms of the zone and of all its descendants, then copies the list; the
            // copies are what get reattached after the subtree is removed.
            var deptRooms = getAllRooms(selItemDc);

            deptRooms = ReflectionUtility.CopyInstance<List<Room>>(deptRooms, true);

            // 移動先フォーカスセット先の選択
            ZoneTreeItemDc moveText = parentZone;

            // Picks the zone that receives the orphaned rooms. The default is the parent. If a
            // next sibling exists, the rooms go to that sibling's first-child chain down to a
            // leaf; otherwise they go to the previous sibling's last-child chain. For example,
            // deleting B from parent P with children [A, B, C], where C has children [C1, C2],
            // sends the rooms to C1. If B were last, A's deepest last child would get them. If B
            // is the only child, P gets them.
            if (deptRooms.Count > 0)
            {
                var index = moveText.Children.IndexOf(selItemDc);
                if (index < moveText.Children.Count - 1)
                {
                    // 下方向
                    moveText = moveText.Children[index + 1];
                    while (moveText.Children != null && moveText.Children.Count > 0)
                    {
                        moveText = moveText.Children[0];
                    }
                }
                else if (index > 0)
                {
                    // 上方向
                    moveText = moveText.Children[index - 1];
                    while (moveText.Children != null && moveText.Children.Count > 0)
                    {
                        moveText = moveText.Children[moveText.Children.Count - 1];
                    }
                }
            }

            // The confirmation names the destination zone only when there are rooms to move.
            var message = "選択した系統を削除します。（含まれるすべての系統も削除します。）"
                + Environment.NewLine
                + Environment.NewLine;
            if (deptRooms.Count > 0)
            {
                message += string.Format("※所属室の系統は '{0}' に移動します。", moveText.Name);
            }
            if (MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // 削除後のフォーカス移動先を選択
            var moveChild = ZoneRegist.GetMoveZone(selItemDc, binder.ZoneTree.ZtItemSource[0]);
            // The selection is moved before the removal, so the tree does not keep a removed item
            // selected.
            if (moveChild != null)
            {
                moveChild.IsSelected = true;
            }

            // 削除
            parentZone.Children.Remove(selItemDc);

            // 系統削除で該当する室を系統(移動した系統)に移動させる。
            if (deptRooms.Count > 0)
            {
                // An empty or null room list on the destination is replaced rather than appended
                // to.
                if (moveText.Rooms == null || moveText.Rooms.Count <= 0)
                {
                    moveText.Rooms = new DispatchObservableCollection<Room>(deptRooms);
                }
                else
                {
                    foreach (Room copyItem in deptRooms)
                    {
                        moveText.Rooms.Add(copyItem);
                    }
                }
                // Re-creates the collection sorted by Number, so the moved rooms mix in with the
                // existing ones by number rather than staying at the end.
                moveText.Rooms = new DispatchObservableCollection<Room>(moveText.Rooms.OrderBy(n => n.Number));
            }


            // Focus goes back to the tree so that key bindings such as Delete and F2 keep working
            // after the dialog closes.
            trvZoneTree.Focus();
            changeCurrentZone();
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;

            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void moveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            // Enabled for any selected zone except the owner zone; the depth and room checks
            // happen only once the dialog has returned a target.
            if (trvZoneTree == null) return;

            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            if (selItemDc.IsOwner)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void moveCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null) return;

            // The second argument is true here and false for the room change command, so this
            // dialog is the zone-move variant.
            MoveZoneWindow win = new MoveZoneWindow(selItemDc, true);
            win.Owner = WM.MainWindow;

            if (win.ShowDialog().Value)
            {
                if (win.ToZone == null) return;
                // A zone that holds rooms cannot become a parent, which matches newCommandExecuted
                // moving rooms down to the new leaf.
                if (win.ToZone.Rooms != null && win.ToZone.Rooms.Count > 0)
                {
                    MessageBox.Show("指定した系統には室が設定されているため、移動先にすることはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The resulting depth is the target's level plus the height of the moved subtree.
                // For example, a target at level 2 and a subtree of height 3 (zone, child,
                // grandchild) give 5, refused when that exceeds MaxZoneLevel. If either value is
                // -1, the check is skipped.
                var currntLevel = getZoneLevel(win.ToZone);
                var underLevel = getUnderZoneLevel(selItemDc);

                if (currntLevel != -1 && underLevel != -1 && currntLevel + underLevel > Constant.MaxZoneLevel)
                {
                    // 系統の階層数の最大を超える場合は、エラーのポップアップを表示する。
                    // 文言：系統の階層数の最大を超える場合は、”系統の階層数の最大は #### です。
                    // これ以上作成できません。”
                    MessageBox.Show(string.Format("系統の階層数の最大は {0} です。これ以上作成できません。", Constant.MaxZoneLevel), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The subtree is detached from its parent, and a round-tripped JSON copy of it is
                // attached under the target, so the tree now holds a new instance rather than
                // selItemDc.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var org = serializer.Serialize(selItemDc);

                parentZone.Children.Remove(selItemDc);
                if (win.ToZone.Children == null)
                {
                    win.ToZone.Children = new DispatchObservableCollection<ZoneTreeItemDc>();
                }
                win.ToZone.Children.Add(serializer.Deserialize<ZoneTreeItemDc>(org));

                WM.IsViewPageDataContextChanged = true;
            }

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            // Disabled when the zone has no siblings or is already first; Equals is the comparison
            // used to find the first position.
            if (parentZone == null || parentZone.Children.Count <= 1) return;

            if (parentZone.Children[0].Equals(selItemDc))
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void moveUpCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null) return;

            var index = parentZone.Children.IndexOf(selItemDc);

            // IndexOf of -1 or 0 stops here, so Move never receives an index out of range.
            if (index <= 0) return;

            parentZone.Children.Move(index, index - 1);
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null || parentZone.Children.Count <= 1) return;

            if (parentZone.Children[parentZone.Children.Count - 1].Equals(selItemDc))
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void moveDownCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null) return;

            var index = parentZone.Children.IndexOf(selItemDc);

            // Mirror of move up: -1 or the last index is rejected before Move(index, index + 1).
            if (index < 0 || index >= parentZone.Children.Count - 1) return;

            parentZone.Children.Move(index, index + 1);
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        #endregion

        #region リスト用

        /// <summary>
        ///  CanExecuteRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="sender">コマンドの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void changeCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;
            if (lstRoomOfZone == null) return;

            if (lstRoomOfZone.SelectedItems.Count <= 0) return;

            // When the selected zone has child zones, the list shows an aggregated copy of the
            // descendants' rooms, so changing rooms from it is not allowed.
            if (RoomOfZoneList.ExistChildren)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// ExecutedRoutedEventHandlerデリゲート
        /// </summary>
        /// <param name="target">対象データ</param>
        /// <param name="e">イベントデータ</param>
        private void changeCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;

            if (trvZoneTree == null) return;
            if (!(trvZoneTree.SelectedItem is ZoneTreeItemDc selItemDc)) return;

            ZoneRegist binder = trvZoneTree.DataContext as ZoneRegist;

            if (binder == null || binder.ZoneTree.ZtItemSource.Count != 1) return;

            ZoneTreeItemDc parentZone = ZoneRegist.GetParentZone(binder.ZoneTree.ZtItemSource[0], selItemDc);

            if (parentZone == null) return;

            MoveZoneWindow win = new MoveZoneWindow(selItemDc, false);
            win.Owner = WM.MainWindow;

            // Requires an OK result, a chosen target and a target instance different from
            // FromZone; moveRooms also rejects a target whose Name equals the source's Name.
            if (win.ShowDialog().Value && win.ToZone != null && win.FromZone != win.ToZone)
            {
                // Rooms may only go to a leaf zone; a target with children only produces a
                // warning.
                if (win.ToZone.Children != null && win.ToZone.Children.Count > 0)
                {
                    MessageBox.Show("指定した系統は子系統が存在するため変更することはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Passes the list's live SelectedItems, which moveRooms empties as it moves
                    // each room.
                    ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;
                    if (lstRoomOfZone == null) return;

                    if (lstRoomOfZone.SelectedItems.Count <= 0) return;

                    moveRooms(win.FromZone, win.ToZone, lstRoomOfZone.SelectedItems);

                    WM.IsViewPageDataContextChanged = true;
                }
            }

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        #endregion

        #endregion

        #region ツリーイベント

        /// <summary>
        /// ユーザコントロールの読み込み時
        /// </summary>
        private void trvZoneTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the tree and fills the detail panel for whatever is selected when it first
            // loads.
            ZoneTreeView.trvZoneTree.Focus();
            changeCurrentZone();
        }

        /// <summary>
        /// TreeViewの現在選択されているデータが変更された際の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Runs on every selection change, including those made by DragOver while hovering.
            // changeCurrentZone ignores those while lstSelectedZone is set.
            changeCurrentZone();
        }

        /// <summary>
        /// TreeViewにリストアイテムがドラッグオンカーソルが来た場合挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_DragOver(object sender, DragEventArgs e)
        {
            // Starts with None, so the drop is refused unless a checked case below sets Copy.
            e.Effects = DragDropEffects.None;

            // Only accepts data started by lstRoomOfZone_MouseMove, which passes the list's
            // SelectedItems; DataObject names that format after the collection's type.
            if (!e.Data.GetDataPresent("System.Windows.Controls.SelectedItemCollection"))
            {
                return;
            }

            TreeView trv = sender as TreeView;
            ZoneTreeItemDc selItemDc = getPosZone(e.GetPosition(trv));

            // Hovering selects the zone under the pointer. Drop later reads the tree selection as
            // the target, so this selection is what decides where the rooms go.
            if (selItemDc != null)
            {
                if (!selItemDc.IsSelected)
                {
                    selItemDc.IsSelected = true;
                }
                // 移動先が子系統を持っている場合はマウスカーソルを変更しない

                if (selItemDc.Children == null || selItemDc.Children.Count <= 0)
                {
                    // Copy is shown only over leaf zones, matching the rule that rooms live only
                    // in zones without children.
                    e.Effects = DragDropEffects.Copy;
                }
            }
            else
            {
                // A position that is over no zone still shows Copy when the zone already selected
                // has no child zones. moveRooms then receives that selection.
                ZoneTreeItemDc selZone = trv.SelectedItem as ZoneTreeItemDc;
                if (selZone != null && (selZone.Children == null || selZone.Children.Count <= 0))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// TreeViewにリストアイテムがドラッグオンカーソルがTreeViewから離れた場合挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_DragLeave(object sender, DragEventArgs e)
        {
            TreeView trv = sender as TreeView;
            // A null hit test means the pointer has left the tree area, so the source zone is
            // selected again and a zone highlighted by hovering does not stay the target.
            HitTestResult result = VisualTreeHelper.HitTest(trv, e.GetPosition(trv));

            if (result == null && lstSelectedZone != null)
            {
                lstSelectedZone.IsSelected = true;
            }
        }

        /// <summary>
        /// TreeViewにリストアイテムがドラッグ後にドロップ動作した場合挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trvZoneTree_Drop(object sender, DragEventArgs e)
        {
            // Only a drag started by this page's room list, which sets lstSelectedZone, is
            // handled.
            if (lstSelectedZone == null)
            {
                return;
            }

            TreeView trvZoneTree = ZoneTreeView.trvZoneTree;
            ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;

            // Moves the dragged rooms from the source zone to the zone selected by hovering;
            // moveRooms ignores a null target or one with the same Name.
            moveRooms(lstSelectedZone, trvZoneTree.SelectedItem as ZoneTreeItemDc, lstRoomOfZone.SelectedItems);
            WM.IsViewPageDataContextChanged = true;

            // Selects the source zone again after the move, so the tree returns to the zone the
            // drag came from.
            if (lstSelectedZone != null)
            {
                lstSelectedZone.IsSelected = true;
            }

            e.Handled = true;
        }

        #endregion

        #region 見付面積算定方法

        /// <summary>
        /// 見付面積文言を確認する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectDirection_Click(object sender, RoutedEventArgs e)
        {
            // The button is inside a templated tree item, so its DataContext is the zone the
            // button belongs to.
            if (!(sender is Button btn)) return;
            if (!(btn.DataContext is ZoneTreeItemDc itemDc)) return;

            // The dialog gets the zone's current directions and rooms, and the zone is changed
            // only when the dialog returns true.
            SelectDirectionWindow win = new SelectDirectionWindow(itemDc.OtherTotalDirections, itemDc.Rooms);
            win.Owner = WM.MainWindow;
            if (win.ShowDialog().Value)
            {
                itemDc.OtherTotalDirections = win.OtherTotalDirections;
                WM.IsViewPageDataContextChanged = true;
            }
        }

        #endregion

        #region 室一覧イベント

        /// <summary>
        /// 選択済みのアイテム上で押した場合、
        /// 複数選択状態を維持したままドラッグできるように選択の変更を保留する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstRoomOfZone_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListView lstRoomOfZone = sender as ListView;
            int index = getRoomIndex(e.GetPosition(lstRoomOfZone));
            if (index == -1) return;
            // Without this, pressing on an already selected item would collapse a multi-selection
            // before a drag could start. Handling the event keeps all selected rooms for the drag.
            if (lstRoomOfZone.SelectedItems.IndexOf(lstRoomOfZone.Items[index]) != -1 &&
                    !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // 複数Item選択状態の場合、移動時に選択していない項目にすると単一選択になる
                listSelectedIndex = index;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 選択の変更を保留したままボタンを離した場合は、
        /// 押したアイテムだけを選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstRoomOfZone_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListView lstRoomOfZone = sender as ListView;

            // 移動した場所がListViewのアイテム上意外だったら何もしない
            int index = getRoomIndex(e.GetPosition(this.RoomOfZoneList.lstRoomOfZone));
            // Releasing over empty space leaves the pending index set; it is cleared only by a
            // later release over an item.
            if (index == -1) return;

            // A press that did not turn into a drag ends as a plain single selection of the item
            // under the pointer at release, which may differ from the pressed item.
            if (listSelectedIndex != -1 &&
                !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl) &&
                !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
            {
                lstRoomOfZone.SelectedItems.Clear();
                lstRoomOfZone.SelectedIndex = index;
                listSelectedIndex = -1;
            }
        }

        /// <summary>
        /// アイテムを系統に移動させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstRoomOfZone_MouseMove(object sender, MouseEventArgs e)
        {
            // Drag start uses rozLeftBtn as an edge detector: leftBtn is true only on the first
            // pressed move after a released one, so later moves during the same press return at
            // once.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                bool leftBtn = !rozLeftBtn;
                rozLeftBtn = true;
                if (!leftBtn) { return; }

                // 子系統を持っている場合は不可とする。
                if (RoomOfZoneList.ExistChildren)
                {
                    return;
                }

                // 移動した場所がListViewのアイテム上意外だったら何もしない
                int index = getRoomIndex(e.GetPosition(this.RoomOfZoneList.lstRoomOfZone));
                // Before a drag can start, the pointer must be over a list item and the zone must
                // be a leaf.
                if (index == -1) return;

                TreeView trvZoneTree = ZoneTreeView.trvZoneTree;
                // Storing the source zone here freezes changeCurrentZone until the drag ends, so
                // hovering over other zones does not replace the list whose selection is being
                // dragged.
                lstSelectedZone = trvZoneTree.SelectedItem as ZoneTreeItemDc;

                ListView lstRoomOfZone = RoomOfZoneList.lstRoomOfZone;
                // DoDragDrop blocks until the drop or cancel, so the lines after it run once the
                // whole drag and drop has finished.
                DragDrop.DoDragDrop(lstRoomOfZone, lstRoomOfZone.SelectedItems, DragDropEffects.Copy);

                // Selects the source zone again in case the drag ended elsewhere, then clears the
                // field so changeCurrentZone works normally.
                if (lstSelectedZone != null)
                {
                    lstSelectedZone.IsSelected = true;
                }

                lstSelectedZone = null;
            }
            else
            {
                // Any move with the button up arms the next drag.
                rozLeftBtn = false;
            }
        }

        /// <summary>
        /// 室リストからフォーカス離れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstRoomOfZone_LostFocus(object sender, RoutedEventArgs e)
        {
            var lstRoomOfZone = sender as ListView;

            // Clears the room selection only when focus has left the list and all of its children,
            // not when it moves between items.
            if (!lstRoomOfZone.IsKeyboardFocusWithin)
            {
                lstRoomOfZone.SelectedItem = null;
            }
        }

        #endregion

        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);
            // Turns off ZoneRegist.DoCheck while history is being restored; OnHistoryResotored
            // turns it back on after the base handler has run.
            ZoneRegist.DoCheck = false;
        }

        /// <summary>
        /// ページの復元が完了した時に呼ばれる処理を記述する。
        /// </summary>
        /// <param name="sender">Eventの送信者</param>
        /// <param name="e">EventArgs</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // DataContextchangedのチェックをもどす
            base.OnHistoryResotored(sender, e);
            ZoneRegist.DoCheck = true;
        }

        private void changeCurrentZone()
        {
            // Does nothing during a drag, because lstSelectedZone is set only between drag start
            // and drag end.
            if (lstSelectedZone != null)
            {
                return;
            }

            // Reads SelectedValue, so a missing or non-ZoneTreeItemDc selection leaves the panel
            // as it was.
            ZoneTreeItemDc zoneTree = ZoneTreeView.trvZoneTree.SelectedValue as ZoneTreeItemDc;

            if (zoneTree == null)
            {
                return;
            }

            bool existChild = false;
            DispatchObservableCollection<Room> rooms = zoneTree.Rooms;

            // 子系統がある場合は、配下すべての室を表示する。
            if (zoneTree.Children != null && zoneTree.Children.Count > 0)
            {
                // A zone with children shows a new collection of every descendant room sorted by
                // Number. Edits to that collection do not reach any zone, which is why
                // ExistChildren blocks change and drag.
                existChild = true;

                var all = getAllRooms(zoneTree);

                rooms = new DispatchObservableCollection<Room>(all.OrderBy(n => n.Number));
            }

            // Setting DataContext to null first forces the bindings to refresh even when the same
            // zone object is assigned again.
            txtName.DataContext = null;
            txtName.DataContext = zoneTree;

            txtNote.DataContext = null;
            txtNote.DataContext = zoneTree;

            grpTotalCategory.DataContext = null;
            grpTotalCategory.DataContext = zoneTree;

            // Clears any sort the user applied, so the list shows the order of the assigned
            // collection.
            this.RoomOfZoneList.lstRoomOfZone.Items.SortDescriptions.Clear();

            this.RoomOfZoneList.lstRoomOfZone.DataContext = rooms;
            this.RoomOfZoneList.ExistChildren = existChild;
            // The no-data text is shown exactly when the shown collection is empty.
            this.RoomOfZoneList.tbkNoData.Visibility = rooms.Count == 0 ?
                Visibility.Visible :
                Visibility.Collapsed;

            // Totals are recomputed from the list's DataContext, which was just set, so this call
            // must stay after that assignment.
            setRoomTotal();
        }

        /// <summary>
        /// RoomTotal 強制初期化してから再セットする処理
        /// </summary>
        private void setRoomTotal()
        {
            // A new RoomTotalDc is always assigned, so a list without rooms shows zero totals
            // instead of the previous zone's.
            var data = new RoomTotalDc();

            DispatchObservableCollection<Room> rooms = this.RoomOfZoneList.lstRoomOfZone.DataContext as DispatchObservableCollection<Room>;
            // Area, volume, people and outdoor air are weighted by RoomCount, with Area and Volume
            // read through RoomEntity. For example, rows (area 20, count 3) and (area 10, count 1)
            // give Area 70, RoomRowCount 2 and RoomCount 4.
            if (rooms != null)
            {
                // 面積合計
                data.Area = rooms.Sum(d => ((Belnedex.CommonEntity.RoomEntity)d).Area * d.RoomCount);

                // 室容積合計
                data.Volume = rooms.Sum(d => ((Belnedex.CommonEntity.RoomEntity)d).Volume * d.RoomCount);

                // 在室人数合計
                data.HumanLoadPeopleCount = rooms.Sum(d => d.HumanLoadPeopleCount * d.RoomCount);

                // 室内外気の外気量合計
                data.OutdoorAirDesign = rooms.Sum(d => d.OutdoorAirDesign * d.RoomCount);

                // 室一覧(行)
                data.RoomRowCount = rooms.Count();

                // 室一覧(室数)
                data.RoomCount = rooms.Sum(d => d.RoomCount);
            }

            // Replacing the DataContext makes the totals group rebind all its fields at once.
            this.grpRoomTotal.DataContext = data;
        }

        /// <summary>
        /// 配下を含む室リストを取得
        /// </summary>
        /// <param name="target">対象</param>
        /// <returns>室リスト(配下含)</returns>
        private List<Room> getAllRooms(ZoneTreeItemDc target)
        {
            // Returns the zone's own rooms first, then each child's rooms depth-first in child
            // order. These are the same Room instances, not copies.
            var result = new List<Room>();
            if (target.Rooms != null)
            {
                foreach (var item in target.Rooms)
                {
                    result.Add(item);
                }
            }

            if (target.Children != null)
            {
                foreach (var item in target.Children)
                {
                    result.AddRange(getAllRooms(item));
                }
            }

            return result;
        }


        /// <summary>
        /// Hit-tests the tree at a point and walks up visual parents to the first TreeViewItem,
        /// returning its zone, or null when the point is over no item.
        /// </summary>
        private ZoneTreeItemDc getPosZone(Point pos)
        {

            var result = VisualTreeHelper.HitTest(this.ZoneTreeView.trvZoneTree, pos);

            if (result == null) return null;

            // The hit is usually a text or border inside the item template, so the walk climbs
            // until it reaches the container.
            for (DependencyObject obj = result.VisualHit; obj != null; obj = VisualTreeHelper.GetParent(obj))
            {
                if (obj is TreeViewItem)
                {
                    return (obj as TreeViewItem).DataContext as ZoneTreeItemDc;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as getPosZone for the room list, returning the item's index in Items or -1
        /// when the point is not over an item.
        /// </summary>
        private int getRoomIndex(Point pos)
        {
            var lstRoomOfZone = this.RoomOfZoneList.lstRoomOfZone;

            var result = VisualTreeHelper.HitTest(lstRoomOfZone, pos);

            if (result == null) return -1;

            for (DependencyObject obj = result.VisualHit; obj != null; obj = VisualTreeHelper.GetParent(obj))
            {
                if (obj is ListViewItem)
                {
                    int index = -1;
                    // Finds the position by looking up the container's Content in Items, so the
                    // index is the same as the one SelectedIndex uses.
                    index = lstRoomOfZone.Items.IndexOf((obj as ListViewItem).Content);

                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// 特定の階層を取得
        /// </summary>
        private int getZoneLevel(ZoneTreeItemDc target, DispatchObservableCollection<ZoneTreeItemDc> data = null)
        {
            // Without a collection it starts from the tree's top-level items. It returns -1 when
            // there is no tree data or the zone is not found.
            if (data == null)
            {
                data = (ZoneTreeView.trvZoneTree.DataContext as ZoneRegist)?.ZoneTree?.ZtItemSource;
            }
            if (data == null || data.Count <= 0) { return -1; }

            foreach (ZoneTreeItemDc item in data)
            {
                // Zones are matched by Name, so with duplicate names the first match in
                // depth-first order decides the level.
                if (item.Name == target.Name) return 1;
                if (item.Children != null && item.Children.Count > 0)
                {
                    int level = getZoneLevel(target, item.Children);
                    if (level > 0)
                    {
                        // Each level of recursion adds one. For example, root A, child B,
                        // grandchild C: C is found at depth 1 in B's children, which becomes 2 in
                        // A's children and 3 at the top.
                        return level + 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// 配下の階層数を取得
        /// </summary>
        private int getUnderZoneLevel(ZoneTreeItemDc target)
        {
            // Returns the height of the subtree counting the target itself: a leaf gives 1, and a
            // zone whose deepest branch is child then grandchild gives 3.
            if (target == null) return -1;
            if (target.Children == null || target.Children.Count <= 0) return 1;

            int level = 0;
            foreach (ZoneTreeItemDc item in target.Children)
            {
                level = Math.Max(level, getUnderZoneLevel(item));
            }

            // Every child returns at least 1, so level is positive whenever children exist and the
            // final return of 0 is reached only when the loop sees no items.
            if (level > 0)
            {
                return level + 1;
            }

            return level;
        }

        /// <summary>
        /// 選択した室を移動元の系統から移動先の系統に移動する
        /// </summary>
        /// <param name="fromZone">移動元の系統</param>
        /// <param name="toZone">移動先の系統</param>
        /// <param name="rooms">移動する室</param>
        private void moveRooms(ZoneTreeItemDc fromZone, ZoneTreeItemDc toZone, IList rooms)
        {
            // Null inputs, an empty selection or a source with the same Name as the target leave
            // both zones unchanged.
            if (fromZone == null || toZone == null || rooms == null) return;
            if (fromZone.Name == toZone.Name) return;
            if (rooms.Count <= 0) return;

            // The target gets a room collection if it has none, so the loop below can always add
            // to it.
            if (toZone.Rooms == null)
            {
                toZone.Rooms = new DispatchObservableCollection<Room>();
            }

            // Each pass takes rooms[0]. The loop advances only because removing that room from
            // fromZone.Rooms also drops it from rooms, as with the list's SelectedItems for the
            // shown zone. A non-Room entry stops the move part way.
            while (rooms.Count > 0)
            {
                Room item = rooms[0] as Room;
                if (item == null) return;

                // The target receives a CopyInstance copy while the original leaves the source, so
                // the two zones never share a Room instance.
                toZone.Rooms.Add(ReflectionUtility.CopyInstance<Room>(item, true));
                fromZone.Rooms.Remove(item);
            }

            // The target's rooms are rebuilt in Number order, replacing the collection instance.
            toZone.Rooms = new DispatchObservableCollection<Room>(toZone.Rooms.OrderBy(n => n.Number));
            // An emptied source room list is replaced by a new empty collection.
            if (fromZone.Rooms.Count <= 0)
            {
                fromZone.Rooms = new DispatchObservableCollection<Room>();
            }
            // Recomputes totals for whatever collection the list is showing.
            setRoomTotal();
        }

    }
}
