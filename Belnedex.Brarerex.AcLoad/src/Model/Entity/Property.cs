using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// プロパティを表すエンティティクラス
    /// </summary>
    [DataContract]
    public class Property : BuildingInfoEntity
    {
        /// <summary>
        /// 件名
        /// </summary>
        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// 建設場所
        /// </summary>
        [DataMember]
        public string Location { get; set; }

        /// <summary>
        /// 型式
        /// </summary>
        [DataMember]
        public string Model { get; set; }

        /// <summary>
        /// 構造
        /// </summary>
        [DataMember]
        public string Construction { get; set; }

        /// <summary>
        /// 室面積(㎡)
        /// </summary>
        [DataMember]
        public int? Area { get; set; }

        /// <summary>
        /// 記入者
        /// </summary>
        [DataMember]
        public string Writer { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public string Direction { get; set; }
    }
}
