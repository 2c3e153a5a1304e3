using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 構造体の値(熱伝達率・熱貫流抵抗・K値)の一行: 夏期と冬期の値
    /// </summary>
    public class WallValueDc : INotifyPropertyChanged
    {
        /// <summary>
        /// 項目名(行ヘッダー)
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 夏期の値
        /// </summary>
        [DataMember]
        public decimal? Summer { get; set; }

        /// <summary>
        /// 冬期の値
        /// </summary>
        [DataMember]
        public decimal? Winter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters do not notify: whoever changes a value calls this.
        /// </summary>
        public void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
