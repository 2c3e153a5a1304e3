namespace AlriDex.Common
{
    /// <summary>
    /// 通知種類。
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// 種類なし（ProgressSettings.IsHidden が有効）。
        /// </summary>
        None,
    }
}
