namespace AlriDex.WPF
{
    /// <summary>
    /// ドキュメントファイルに関する定義
    /// </summary>
    public static class DocumentModel
    {
        /// <summary>
        /// ドキュメントファイルのロック結果
        /// </summary>
        public enum LockFileResult
        {
            /// <summary>ロックしていない(新規ドキュメント等)</summary>
            None,
            /// <summary>ロックした(書き込み可能)</summary>
            Success,
            /// <summary>他で開かれているためロックできない(読み取り専用)</summary>
            Busy,
            /// <summary>書き込み権限がないためロックできない(読み取り専用)</summary>
            ReadOnly,
        }
    }
}
