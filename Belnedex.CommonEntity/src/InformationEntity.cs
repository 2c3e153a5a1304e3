/*
 * Holds the data ID, format version, program version and file save history. AddFileHistory grows
 * that history, or overwrites its newest entry, depending on how the current data ID and program
 * version compare with that entry.
 */
using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// データ情報を表現します。
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract()]
    public class InformationEntity : EntityBase, IInformationEntity
    {
        /// <summary>
        /// 一意にデータを示すIDを取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual string DataID { get; set; }

        /// <summary>
        /// フォーマットバージョンを取得また設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Version FormatVersion { get; set; }

        /// <summary>
        /// プログラムバージョンを取得又は設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Version ProgramVersion { get; set; } = System.Reflection.Assembly.GetEntryAssembly() != null ?
                                System.Reflection.Assembly.GetEntryAssembly().GetName().Version : null;

        /// <summary>
        /// ファイル保存履歴リストを取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual EntityContainer<System.Collections.Generic.List<FileHistory>, FileHistory> FileHistoryContainer { get; set; }

        /// <summary>
        /// Appends fileHistory, or replaces the last entry when the record is a repeat. Nothing
        /// happens when info or fileHistory is null.
        /// </summary>
        public static void AddFileHistory(InformationEntity info, FileHistory fileHistory, bool isAlwaysAdd)
        {
            if (info != null && fileHistory != null)
            {
                if (info.FileHistoryContainer == null)
                {
                    // The history container is created on first use, so a freshly deserialized or
                    // new info with no history still works.
                    info.FileHistoryContainer = new EntityContainer<System.Collections.Generic.List<FileHistory>, FileHistory>();
                }

                // isAlwaysAdd forces an append, and an empty history always gets its first entry.
                if (isAlwaysAdd || info.FileHistoryContainer.Items.Count < 1)
                {
                    info.FileHistoryContainer.Items.Add(fileHistory);
                }
                else
                {
                    FileHistory lastFile = info.FileHistoryContainer.Items[info.FileHistoryContainer.Items.Count - 1];
                    // Version's != compares values, so a repeat is a last entry whose DataID and
                    // ProgramVersion both equal info's current ones.
                    if (info.DataID != lastFile.DataID || info.ProgramVersion != lastFile.ProgramVersion)
                    {
                        info.FileHistoryContainer.Items.Add(fileHistory);
                    }
                    else
                    {
                        // For example, saving twice with the same DataID and the same program
                        // version keeps one entry, which is updated to the latest save.
                        info.FileHistoryContainer.Items[info.FileHistoryContainer.Items.Count - 1] = fileHistory;
                    }
                }
            }
        }
    }
}
