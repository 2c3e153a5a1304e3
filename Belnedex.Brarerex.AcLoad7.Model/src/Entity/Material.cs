using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 内外装データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class Material : WallMaterialEntity
    {
        /// <summary>
        /// IDの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual int ID { get; set; }

        /// <summary>
        /// ViewOrderの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 外装材の表面熱伝達抵抗（A）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? Gamma { get; set; }

        /// <summary>
        /// ファイル名の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string FileName { get; set; }

        /// <summary>
        /// 備考の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string Note { get; set; }

        /// <summary>
        /// 読み取り専用項目の判断を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 内外装データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public Material()
        {
        }
    }
}
