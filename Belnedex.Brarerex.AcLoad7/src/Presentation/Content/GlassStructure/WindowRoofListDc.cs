/*
 * Shares the eave/louver symbol list, the edit-mode index and the display type between the list
 * and drop-bar data contexts. Only ViewType raises change notification. NameListItemSource starts
 * as an empty list, and SelectedIndex is a plain auto-property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// リストのデータコンテキスト、ドロップバーのデータコンテキスト間でデータを共有するクラス
    /// </summary>
    public class WindowRoofListDc : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for ViewType; it holds the enum's default value until it is first
        /// assigned.
        /// </summary>
        private ViewType viewType;




        public event PropertyChangedEventHandler PropertyChanged;

        private void notifyPropertyChanged(
                    [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 表示形式
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        [System.Runtime.Serialization.DataMember]
        public ViewType ViewType
        {
            get
            {
                return viewType;
            }
            set
            {
                // Notification fires only on a real change, so assigning the same view type again
                // does not refresh bindings.
                if (viewType != value)
                {
                    viewType = value;
                    notifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 編集モードで編集中のIndex
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public int SelectedIndex { get; set; }
        
        /// <summary>
        /// 記号リスト
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public List<WindowRoofSymbolNameDc> NameListItemSource { get; set; } = new List<WindowRoofSymbolNameDc>();

    }
}
