using System.Runtime.Serialization;
using Belnedex.CommonEntity;


namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// ガラスを表すエンティティクラス
    /// </summary>
    [DataContract]
    public class Glass : GlassEntity
    {
        #region プロパティ

        /// <summary>
        /// ガラスID
        /// </summary>
        [DataMember]
        public virtual string ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// カテゴリー
        /// </summary>
        [DataMember]
        public virtual string Category { get; set; }

        /// <summary>
        /// ブラインド無し時のSC
        /// </summary>
        [DataMember]
        public virtual decimal? NoBlindSC { get; set; }

        /// <summary>
        /// 明色ブラインド時のSC
        /// </summary>
        [DataMember]
        public virtual decimal? LightColorBlindSC { get; set; }

        /// <summary>
        /// 中間色ブラインド時のSC
        /// </summary>
        [DataMember]
        public virtual decimal? NeutralColorBlindSC { get; set; }

        /// <summary>
        /// ガラスK値
        /// </summary>
        [DataMember]
        public virtual decimal? GlassK { get; set; }

        /// <summary>
        /// ガラス可動&ブラインド時のK値
        /// </summary>
        [DataMember]
        public virtual decimal? GlassBlindK { get; set; }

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
