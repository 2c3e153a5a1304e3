using System.Runtime.Serialization;
using Belnedex.CommonEntity;


namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 材料を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class Material : WallMaterialEntity
    {
        #region プロパティ

        /// <summary>
        /// 材料ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 重力単位体積重量
        /// </summary>
        [DataMember]
        public virtual decimal? Gamma { get; set; }

        /// <summary>
        /// 土
        /// </summary>
        [DataMember]
        public bool IsSoil { get; set; }

        /// <summary>
        /// ファイル名
        /// </summary>
        [DataMember]
        public virtual string FileName { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }
        #endregion

    }

}
