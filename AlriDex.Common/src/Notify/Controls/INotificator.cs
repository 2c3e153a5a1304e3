namespace AlriDex.Common.Notify.Controls
{
    /// <summary>
    /// 通知を表示するもの(ステータスバー等)
    /// </summary>
    public interface INotificator
    {
        /// <summary>
        /// 通知を表示する
        /// </summary>
        /// <param name="notification">通知内容</param>
        void Notify(Notification notification);
    }
}
