using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 相当外壁温度差区分
    /// </summary>
    [DataContract()]
    public class EtdDistrict : EntityBase
    {
        /// <summary>
        /// 相当外壁温度差区分(ID)フィールド
        /// </summary>
        [DataMember()]
        public int ID { get; set; }

        /// <summary>
        /// 計算タブの表示順　※ビューに表示される順番
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 名称フィールド
        /// </summary>
        [DataMember()]
        public string Name { get; set; }

        /// <summary>
        /// 備考フィールド
        /// </summary>
        [DataMember()]
        public string Note { get; set; }
    }
}
