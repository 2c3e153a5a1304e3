using System;
using System.Collections.Generic;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="InformationEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IInformationEntity
    {
        /// <summary>
        /// 一意にデータを示すIDを取得または設定します。
        /// </summary>
        string DataID { get; set; }

        /// <summary>
        /// フォーマットバーションを取得また設定します。
        /// </summary>
        Version FormatVersion { get; set; }

        /// <summary>
        /// プログラムバーションを取得また設定します。
        /// </summary>
        Version ProgramVersion { get; set; }

        /// <summary>
        /// ファイル保存履歴リストを取得または設定する。
        /// </summary>
        EntityContainer<List<FileHistory>, FileHistory> FileHistoryContainer { get; set; }

    }
}
