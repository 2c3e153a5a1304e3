using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 時刻別の値データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class KeepDecimalValueByTime : EntityBase
    {
        /// <summary>
        /// ９時の値を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? At09 { get; set; }
        /// <summary>
        /// １２時の値を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? At12 { get; set; }

        /// <summary>
        /// １４時の値を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? At14 { get; set; }

        /// <summary>
        /// １６時の値を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? At16 { get; set; }

        /// <summary>
        /// 時刻別の値データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public KeepDecimalValueByTime()
        { }
    }
}
