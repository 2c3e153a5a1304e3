/*
 * Holds the glass symbol list that the list and drop-bar data contexts share, plus a static
 * routine that re-applies each glass entry's glass number. CopyGlass does not read this instance's
 * list: it walks the glass list in the page data held by BindManager. For each entry it writes "0"
 * with GlassStructure.DoCheck off, then writes the real or remapped number with DoCheck on, so the
 * GlassNo setter always sees a change.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// リストのデータコンテキスト、ドロップバーのデータコンテキスト間でデータを共有するクラス
    /// </summary>
    public class GlassListDc : INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティーの値が変更された時に呼ばれるイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// プロパティーの値変更通知
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        private void notifyPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 編集モードで編集中のIndex
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        [System.Web.Script.Serialization.ScriptIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Only entries with a non-blank Name and a glass number other than blank or "0" are
        /// reassigned. With changeNo null, each entry is reassigned its own number. Otherwise only
        /// entries whose number is a key are touched. For example, the map {"3"→"5"} turns "3" into
        /// "5" and leaves "4" as it was.
        /// </summary>
        public static void CopyGlass(Dictionary<string, string> changeNo = null)
        {
            foreach (var glass in BindManager.Get().PageData.GlassStructure.Glass.NameListItemSource
                .FindAll(x => !string.IsNullOrWhiteSpace(x.Name)))
            {
                if (string.IsNullOrWhiteSpace(glass.GlassNo) || glass.GlassNo == "0")
                {
                    // "0"は複製しない
                    continue;
                }

                string beforeNo = glass.GlassNo;
                if (string.IsNullOrWhiteSpace(beforeNo))
                {
                    beforeNo = "0";
                }

                if (changeNo != null)
                {
                    // Entries whose number is not in the map are left alone; no "0" is written to
                    // them.
                    if (!changeNo.ContainsKey(beforeNo))
                    {
                        continue;
                    }
                    beforeNo = changeNo[beforeNo];
                }

                // GlassNoへの代入でdoubleRC不要室算出がおこなわれる
                GlassStructure.DoCheck = false;
                glass.GlassNo = "0";
                GlassStructure.DoCheck = true;
                glass.GlassNo = beforeNo;

            }
             

        }

        /// <summary>
        /// ガラス記号リスト
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public List<GlassSymbolNameDc> NameListItemSource { get; set; } = new List<GlassSymbolNameDc>();


        
    }
}
