using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 時刻別の判定データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class KeepBoolValueByTime : EntityBase
    {
        /// <summary>
        /// ９時の判定を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsAt09 { get; set; }

        /// <summary>
        /// １２時の判定を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsAt12 { get; set; }

        /// <summary>
        /// １４時の判定を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsAt14 { get; set; }

        /// <summary>
        /// １６時の判定を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsAt16 { get; set; }

        /// <summary>
        /// 時刻別の判定データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public KeepBoolValueByTime()
        { }
    }
}
