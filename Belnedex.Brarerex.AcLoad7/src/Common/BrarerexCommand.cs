/*
 * Holds the program's WPF routed commands as public static fields, so XAML and code-behind share
 * one instance of each, along with three static row-copy fields. Every command is built with a
 * name equal to its field name and with this class as owner type. A RoutedCommand runs no code
 * itself. Executing it raises routed Executed events from the target up the element tree, and
 * whichever CommandBinding handles them decides what happens and whether the command can run. The
 * row-copy fields last for the whole process and are visible to every caller.
 */
using System.Windows.Input;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System.Collections.Generic;

namespace Belnedex.Brarerex.AcLoad7.Common
{
    /// <summary>
    ///  １．コマンドを定義
    /// </summary>
    public static class BrarerexCommand
    {
        //メニューのみ
        public static ICommand Import = new RoutedCommand("Import", typeof(BrarerexCommand));
        /// <summary>
        /// Bindings match a command by object reference, so these fields must keep the instances
        /// created here. No field is readonly, and assigning a new object would leave earlier
        /// CommandBindings and InputBindings pointing at the old one.
        /// </summary>
        public static ICommand OutputCsv = new RoutedCommand("OutputCsv", typeof(BrarerexCommand));
        public static ICommand TextDataImport = new RoutedCommand("TextDataImport", typeof(BrarerexCommand));
        public static ICommand Option = new RoutedCommand("Option", typeof(BrarerexCommand));
        public static ICommand OutputUserSetting = new RoutedCommand("OutputUserSetting", typeof(BrarerexCommand));
        public static ICommand ImportUserSetting = new RoutedCommand("ImportUserSetting", typeof(BrarerexCommand));
        public static ICommand Version = new RoutedCommand("Version", typeof(BrarerexCommand));

        //コマンド管理クラス
        public static ICommand CellEdit = new RoutedCommand("CellEdit", typeof(BrarerexCommand));
        /// <summary>
        /// These Undo and Redo objects are separate from ApplicationCommands.Undo and Redo and are
        /// built without input gestures, so Ctrl+Z and Ctrl+Y raise them only if a KeyBinding or
        /// InputBinding maps those keys to them.
        /// </summary>
        public static ICommand Undo = new RoutedCommand("Undo", typeof(BrarerexCommand));
        public static ICommand Redo = new RoutedCommand("Redo", typeof(BrarerexCommand));
        public static ICommand ClearHistory = new RoutedCommand("ClearHistory", typeof(BrarerexCommand));
        public static ICommand RowInsert = new RoutedCommand("RowInsert", typeof(BrarerexCommand));
        public static ICommand RowPaste = new RoutedCommand("RowPaste", typeof(BrarerexCommand));
        public static ICommand RowDelete = new RoutedCommand("RowDelete", typeof(BrarerexCommand));
        public static ICommand Manual = new RoutedCommand("Manual", typeof(BrarerexCommand));
        public static ICommand CalcMethod = new RoutedCommand("CalcMethod", typeof(BrarerexCommand));
        public static ICommand Sample = new RoutedCommand("Sample", typeof(BrarerexCommand));
        public static ICommand OnlineSupport = new RoutedCommand("OnlineSupport", typeof(BrarerexCommand));
        public static ICommand BelnedexHomePage = new RoutedCommand("BelnedexHomePage", typeof(BrarerexCommand));
        public static ICommand UpdateCheck = new RoutedCommand("UpdateCheck", typeof(BrarerexCommand));
        public static ICommand StartUpCheck = new RoutedCommand("StartUpCheck", typeof(BrarerexCommand));

        public static ICommand ShowUpdateHistory = new RoutedCommand("ShowUpdateHistory", typeof(BrarerexCommand));
        public static ICommand OpenLogFolder = new RoutedCommand("OpenLogFolder", typeof(BrarerexCommand));
        public static ICommand SendSupportInfo = new RoutedCommand("SendSupportInfo", typeof(BrarerexCommand));

        public static ICommand UndoHistory = new RoutedCommand("UndoHistory", typeof(BrarerexCommand));

        /// <summary>
        /// Screen-specific commands carry their group prefix in both field and name. RoutedCommand
        /// does not check names for uniqueness, so the prefix is what keeps two commands from
        /// sharing a name.
        /// </summary>
        public static ICommand StructurePage = new RoutedCommand("StructurePage", typeof(BrarerexCommand));
        public static ICommand StructureSheet = new RoutedCommand("StructureSheet", typeof(BrarerexCommand));
        public static ICommand StructureKeyMoveAcross = new RoutedCommand("StructureKeyMoveAcross", typeof(BrarerexCommand));
        public static ICommand StructureKeyMoveDown = new RoutedCommand("StructureKeyMoveDown", typeof(BrarerexCommand));
        public static ICommand StructureMoveUp = new RoutedCommand("StructureMoveUp", typeof(BrarerexCommand));
        public static ICommand StructureMoveDown = new RoutedCommand("StructureMoveDown", typeof(BrarerexCommand));

        public static ICommand RoomRegistPage = new RoutedCommand("RoomRegistPage", typeof(BrarerexCommand));
        public static ICommand RoomRegistSheet = new RoutedCommand("RoomRegistSheet", typeof(BrarerexCommand));
        public static ICommand RoomRegistKeyMoveAcross = new RoutedCommand("RoomRegistKeyMoveAcross", typeof(BrarerexCommand));
        public static ICommand RoomRegistKeyMoveDown = new RoutedCommand("RoomRegistKeyMoveDown", typeof(BrarerexCommand));
        public static ICommand RoomRegistSortRoomNum = new RoutedCommand("RoomRegistSortRoomNum", typeof(BrarerexCommand));
        public static ICommand RoomRegistSortFloor = new RoutedCommand("RoomRegistSortFloor", typeof(BrarerexCommand));
        public static ICommand RoomRegistSortRegist = new RoutedCommand("RoomRegistSortRegist", typeof(BrarerexCommand));
        public static ICommand RoomRegistMoveUp = new RoutedCommand("RoomRegistMoveUp", typeof(BrarerexCommand));
        public static ICommand RoomRegistMoveDown = new RoutedCommand("RoomRegistMoveDown", typeof(BrarerexCommand));
        public static ICommand RoomRegistViewItem = new RoutedCommand("RoomRegistViewItem", typeof(BrarerexCommand));
        public static ICommand RoomRegistSortInput = new RoutedCommand("RoomRegistSortInput", typeof(BrarerexCommand));
        public static ICommand RoomRegistSortDivision = new RoutedCommand("RoomRegistSortDivision", typeof(BrarerexCommand));
        public static ICommand RoomRegistShowBulkChangeMessage = new RoutedCommand("RoomRegistShowBulkChangeMessage", typeof(BrarerexCommand));

        public static ICommand ZoneRegistNew = new RoutedCommand("ZoneRegistNew", typeof(BrarerexCommand));
        public static ICommand ZoneRegistRename = new RoutedCommand("ZoneRegistRename", typeof(BrarerexCommand));
        public static ICommand ZoneRegistDelete = new RoutedCommand("ZoneRegistDelete", typeof(BrarerexCommand));
        public static ICommand ZoneRegistMove = new RoutedCommand("ZoneRegistMove", typeof(BrarerexCommand));
        public static ICommand ZoneRegistChange = new RoutedCommand("ZoneRegistChange", typeof(BrarerexCommand));
        public static ICommand ZoneRegistMoveUp = new RoutedCommand("ZoneRegistMoveUp", typeof(BrarerexCommand));
        public static ICommand ZoneRegistMoveDown = new RoutedCommand("ZoneRegistMoveDown", typeof(BrarerexCommand));


        /// <summary>
        /// Being static, a value written here by one view stays visible to every other view and
        /// survives window changes until it is overwritten or the process ends.
        /// </summary>
        public static string RowCopyType = "";
        public static string RowCopyText = "";

        /// <summary>
        /// The list is created once at type initialisation and shared by reference, so anything
        /// holding it sees every later Add or Clear made through this field.
        /// </summary>
        public static List<string> RowCopyJsonList = new List<string>();
    }
}
