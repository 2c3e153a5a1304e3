using System;

namespace AlriDex.Common
{
    /// <summary>
    /// 保存状態変更通知
    /// </summary>
    public interface ISaveNotification
    {
        /// <summary>
        /// 保存や上記引数の必要な処理が完了した際に通知するイベント
        /// </summary>
        event EventHandler Saved;

        /// <summary>
        /// 保存と引数の必要な処理が完了したことを通知する。
        /// </summary>
        void NotifySaved();
    }
}
