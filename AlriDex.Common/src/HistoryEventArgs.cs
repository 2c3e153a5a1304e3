namespace AlriDex.Common
{
    /// <summary>
    /// 履歴更新イベントに渡す引数
    /// 押されたボタン・現在の状態
    /// </summary>
    public class HistoryEventArgs : System.EventArgs
    {
        /// <summary>
        /// 押されたボタンの履歴管理者
        /// </summary>
        public HistoryManager HistoryManager { get; set; }
        /// <summary>
        /// 押されたボタンのフォルダ
        /// </summary>
        public HistoryContainer PushedBuffer { get; set; }
        /// <summary>
        /// 現在の状態のフォルダ
        /// </summary>
        public HistoryContainer CurrentBuffer { get; set; }

        /// <summary>
        /// 履歴更新 引数
        /// </summary>
        /// <param name="hm">押されたボタンの履歴管理者</param>
        /// <param name="pushed">押されたボタンのフォルダ</param>
        /// <param name="current">現在の状態のフォルダ</param>
        public HistoryEventArgs(HistoryManager hm, HistoryContainer pushed, HistoryContainer current)
        {
            // Arguments are stored as given, and any of them may be null.
            this.HistoryManager = hm;
            this.PushedBuffer = pushed;
            this.CurrentBuffer = current;
        }
    }
}
