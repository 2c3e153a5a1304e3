using System;

namespace AlriDex.Common
{
    /// <summary>
    /// 通知オブジェクト。
    /// WindwosTosst及びMessageBox両方の内容を兼ねる。
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// 通知種類。
        /// </summary>
        public NotificationType Type { get; set; }
        /// <summary>
        /// 通知を識別するID。
        /// </summary>
        public Nullable<int> Id { get; set; } = null;
        /// <summary>
        /// 重要度。
        /// </summary>
        public int Level { get; set; } = 0;
        /// <summary>
        /// タイトル。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// メッセージ。
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Primary Button to identify the callback.
        /// </summary>
        public string C1Sum { get; set; }

        /// <summary>
        /// 文字色。
        /// </summary>
        public string ForegroundColor { get; set; } = "Black";
        /// <summary>
        /// 背景色。
        /// </summary>
        public string BackgroundColor { get; set; } = "Blue";
        /// <summary>
        /// アイコンファイルのパス。
        /// </summary>
        public string IconFilePath { get; set; }
        /// <summary>
        /// アイコンの画像ファイル。
        /// </summary>
        public Object IconImage { get; set; } = null;

        /// <summary>
        /// データコンテキスト用の対象オブジェクト。
        /// </summary>
        public Object Tag { get; set; } = null;
        /// <summary>
        /// カスタム部分用の、追加UIオブジェクト
        /// </summary>
        public object Content { get; set; } = null;
        /// <summary>
        /// 進捗状況表示用オブジェクト
        /// </summary>
        public ProgressSettings Progress { get; set; } = null;
    }

    /// <summary>
    /// 進捗状況を表示する際の内容を保持する。
    /// </summary>
    public class ProgressSettings
    {
        /// <summary>
        /// 進捗表示しないフラグ。
        /// Noneのときのみ有効。
        /// </summary>
        public bool IsHidden { get; set; } = false;
        /// <summary>
        /// 0-100の数値。
        /// </summary>
        public int Rate { get; set; } = 0;
        /// <summary>
        /// 進捗状況の進捗値に付随する文字。
        /// プロセスにより、どういった意味の値かを伝える。
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 進捗状況が不明な時のフラグ。
        /// trueのとき、Rate,Textは参照しない。
        /// </summary>
        public bool IsIndeterminate { get; set; } = false;
    }
}
