using System.Collections.Generic;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Common
{
    /// <summary>
    /// 電計費コマンド定義
    /// </summary>
    public static class BrarerexCommand
    {
        /// <summary>
        /// インポート
        /// </summary>
        public static ICommand Import = new RoutedCommand("Import", typeof(BrarerexCommand));

        /// <summary>
        /// CSV出力
        /// </summary>
        public static ICommand OutputCsv = new RoutedCommand("OutputCsv", typeof(BrarerexCommand));

        /// <summary>
        /// オプション
        /// </summary>
        public static ICommand Option = new RoutedCommand("Option", typeof(BrarerexCommand));

        /// <summary>
        /// ソフトウェアバージョン情報
        /// </summary>
        public static ICommand Version = new RoutedCommand("Version", typeof(BrarerexCommand));

        /// <summary>
        /// セル編集命令
        /// </summary>
        public static ICommand CellEdit = new RoutedCommand("CellEdit", typeof(BrarerexCommand));

        /// <summary>
        /// 元に戻す
        /// </summary>
        public static ICommand Undo = new RoutedCommand("Undo", typeof(BrarerexCommand));

        /// <summary>
        /// やり直し
        /// </summary>
        public static ICommand Redo = new RoutedCommand("Redo", typeof(BrarerexCommand));

        /// <summary>
        /// 履歴を消去する
        /// </summary>
        public static ICommand ClearHistory = new RoutedCommand("ClearHistory", typeof(BrarerexCommand));

        /// <summary>
        /// 行挿入
        /// </summary>
        public static ICommand RowInsert = new RoutedCommand("RowInsert", typeof(BrarerexCommand));

        /// <summary>
        /// 行貼り付け
        /// </summary>
        public static ICommand RowPaste = new RoutedCommand("RowPaste", typeof(BrarerexCommand));

        /// <summary>
        /// 行削除
        /// </summary>
        public static ICommand RowDelete = new RoutedCommand("RowDelete", typeof(BrarerexCommand));

        /// <summary>
        /// マニュアル・説明書の表示
        /// </summary>
        public static ICommand Manual = new RoutedCommand("Manual", typeof(BrarerexCommand));

        /// <summary>
        /// オンラインサポート
        /// </summary>
        public static ICommand OnlineSupport = new RoutedCommand("OnlineSupport", typeof(BrarerexCommand));

        /// <summary>
        /// ホームページ
        /// </summary>
        public static ICommand BelnedexHomePage = new RoutedCommand("BelnedexHomePage", typeof(BrarerexCommand));

        /// <summary>
        /// バージョンチェック
        /// </summary>
        public static ICommand UpdateCheck = new RoutedCommand("UpdateCheck", typeof(BrarerexCommand));

        /// <summary>
        /// 起動時更新情報表示
        /// </summary>
        public static ICommand StartUpCheck = new RoutedCommand("StartUpCheck", typeof(BrarerexCommand));

        /// <summary>
        /// バージョン情報の表示
        /// </summary>
        public static ICommand ShowUpdateHistory = new RoutedCommand("ShowUpdateHistory", typeof(BrarerexCommand));

        /// <summary>
        /// logフォルダを開く
        /// </summary>
        public static ICommand OpenLogFolder = new RoutedCommand("OpenLogFolder", typeof(BrarerexCommand));

        /// <summary>
        /// サポート情報の送信
        /// </summary>
        public static ICommand SendSupportInfo = new RoutedCommand("SendSupportInfo", typeof(BrarerexCommand));

        /// <summary>
        /// 画面の変更履歴を表示する
        /// </summary>
        public static ICommand UndoHistory = new RoutedCommand("UndoHistory", typeof(BrarerexCommand));
        /// <summary>
        /// 構造体画面
        /// </summary>
        public static ICommand StructurePage = new RoutedCommand("StructurePage", typeof(BrarerexCommand));

        /// <summary>
        /// 構造体表
        /// </summary>
        public static ICommand StructureSheet = new RoutedCommand("StructureSheet", typeof(BrarerexCommand));
        /// <summary>
        /// 構造体表のキー移動（横）
        /// </summary>
        public static ICommand StructureKeyMoveAcross = new RoutedCommand("StructureKeyMoveAcross", typeof(BrarerexCommand));
        /// <summary>
        /// 構造体表のキー移動（下）
        /// </summary>
        public static ICommand StructureKeyMoveDown = new RoutedCommand("StructureKeyMoveDown", typeof(BrarerexCommand));
        /// <summary>
        /// 構造体上に移動
        /// </summary>
        public static ICommand StructureMoveUp = new RoutedCommand("StructureMoveUp", typeof(BrarerexCommand));

        /// <summary>
        /// 構造体下に移動
        /// </summary>
        public static ICommand StructureMoveDown = new RoutedCommand("StructureMoveDown", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件画面
        /// </summary>
        public static ICommand RoomRegistPage = new RoutedCommand("RoomRegistPage", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件表
        /// </summary>
        public static ICommand RoomRegistSheet = new RoutedCommand("RoomRegistSheet", typeof(BrarerexCommand));
        /// <summary>
        /// 室内条件表のキー移動（横）
        /// </summary>
        public static ICommand RoomRegistKeyMoveAcross = new RoutedCommand("RoomRegistKeyMoveAcross", typeof(BrarerexCommand));
        /// <summary>
        /// 室内条件表のキー移動（下）
        /// </summary>
        public static ICommand RoomRegistKeyMoveDown = new RoutedCommand("RoomRegistKeyMoveDown", typeof(BrarerexCommand));
        /// <summary>
        /// 室内条件の室番号順ソート
        /// </summary>
        public static ICommand RoomRegistSortRoomNum = new RoutedCommand("RoomRegistSortRoomNum", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件の階順ソート
        /// </summary>
        public static ICommand RoomRegistSortFloor = new RoutedCommand("RoomRegistSortFloor", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件の形態順ソート
        /// </summary>
        public static ICommand RoomRegistSortRegist = new RoutedCommand("RoomRegistSortRegist", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件上に移動
        /// </summary>
        public static ICommand RoomRegistMoveUp = new RoutedCommand("RoomRegistMoveUp", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件下に移動
        /// </summary>
        public static ICommand RoomRegistMoveDown = new RoutedCommand("RoomRegistMoveDown", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件画面項目表示
        /// </summary>
        public static ICommand RoomRegistViewItem = new RoutedCommand("RoomRegistViewItem", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件入力順ソート
        /// </summary>
        public static ICommand RoomRegistSortInput = new RoutedCommand("RoomRegistSortInput", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件区分順ソート
        /// </summary>
        public static ICommand RoomRegistSortDivision = new RoutedCommand("RoomRegistSortDivision", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン新規
        /// </summary>
        public static ICommand ZoneRegistNew = new RoutedCommand("ZoneRegistNew", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン編集
        /// </summary>
        public static ICommand ZoneRegistRename = new RoutedCommand("ZoneRegistRename", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン削除
        /// </summary>
        public static ICommand ZoneRegistDelete = new RoutedCommand("ZoneRegistDelete", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン移動
        /// </summary>
        public static ICommand ZoneRegistMove = new RoutedCommand("ZoneRegistMove", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン処理
        /// </summary>
        public static ICommand ZoneRegistChange = new RoutedCommand("ZoneRegistChange", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン上に移動
        /// </summary>
        public static ICommand ZoneRegistMoveUp = new RoutedCommand("ZoneRegistMoveUp", typeof(BrarerexCommand));

        /// <summary>
        /// 室内条件ゾーン下に移動
        /// </summary>
        public static ICommand ZoneRegistMoveDown = new RoutedCommand("ZoneRegistMoveDown", typeof(BrarerexCommand));

        /// <summary>
        /// 行コピー種類
        /// </summary>
        public static string RowCopyType = "";

        /// <summary>
        /// 行コピーテキスト
        /// </summary>
        public static string RowCopyText = "";

        /// <summary>
        /// 行コピーJSON
        /// </summary>
        public static List<string> RowCopyJsonList = new List<string>();
    }
}
