using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 圧縮ファイル情報を表現します。
    /// </summary>
    [Serializable]
    public class EntityCompressFileInfo
    {
        /// <summary>
        /// 圧縮ファイルのファイルパスを取得または設定します。
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 圧縮ファイル内のエントリー名を取得または設定します。
        /// </summary>
        public string EntryName;
    }
}
