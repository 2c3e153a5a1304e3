using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// ガラス (建物情報シート)
    /// </summary>
    [DataContract()]
    public class Glass : GlassEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember()]
        public virtual string ID { get; set; }
        /// <summary>
        /// 建具シートの表示順　※ビューに表示される順番
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 建具の種類フィールド
        /// </summary>
        [DataMember()]
        public virtual string Category { get; set; }

        /// <summary>
        /// 単板ガラスのblindなしの遮蔽係数フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? NoBlindSC { get; set; }
        /// <summary>
        /// 単板ガラスの明るい色のブラインドの遮蔽係数フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? LightColorBlindSC { get; set; }
        /// <summary>
        /// 単板ガラスの中間色のブラインドの遮蔽係数フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? NeutralColorBlindSC { get; set; }
        /// <summary>
        /// ガラスの熱貫流率フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? GlassK { get; set; }
        /// <summary>
        /// ガラスのブラインドの熱貫流率フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? GlassBlindK { get; set; }

        /// <summary>
        /// 備考フィールド
        /// </summary>
        [DataMember()]
        public virtual string Note { get; set; }
        /// <summary>
        /// 読み取り専用フィールド
        /// </summary>
        [DataMember()]
        public bool IsReadOnly { get; set; }
    }
}
