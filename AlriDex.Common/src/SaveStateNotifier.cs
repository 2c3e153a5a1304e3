/*
 * Process-wide singleton that raises Saved when NotifySaved is called, so any code can reach
 * Instance to subscribe or to announce a completed save.
 */
using System;

namespace AlriDex.Common
{
    /// <summary>
    /// 保存状態変更通知を行うためのクラス
    /// </summary>
    public sealed class SaveStateNotifier : ISaveNotification
    {
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static SaveStateNotifier Instance { get; } = new SaveStateNotifier();

        /// <summary>
        /// 保存や上記引数の必要な処理が完了した際に通知するイベント
        /// </summary>
        public event EventHandler Saved;

        // シングルトンにする場合、インスタンス生成をprivateコンストラクタで禁止する
        private SaveStateNotifier() { }

        /// <summary>
        /// 保存と引数の必要な処理が完了したことを通知する。
        /// </summary>
        public void NotifySaved()
        {
            // With no subscribers nothing happens; the sender is always the singleton instance.
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
