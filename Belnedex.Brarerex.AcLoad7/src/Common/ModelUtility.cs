namespace Belnedex.Brarerex.AcLoad7.Common
{
    /// <summary>
    /// モデル用ユーティリティ
    /// </summary>
    public static class ModelUtility
    {
        /// <summary>
        /// 未登録（新規作成中）のデータを表すID
        /// </summary>
        public const int NewId = -1;
    }
}
