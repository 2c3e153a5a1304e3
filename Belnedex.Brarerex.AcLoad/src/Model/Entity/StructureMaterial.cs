/*
 * Holds one material layer within a wall, linked to the wall by WallID and to a material by
 * MaterialID, with thickness, conductivity, unit weight, a soil flag and a file name. Clone
 * returns a distinct StructureMaterial object filled by the reflection helper.
 */
using System.Runtime.Serialization;
using AlriDex.Common;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 壁体材料を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class StructureMaterial : WallStructureEntity
    {
        #region プロパティ

        /// <summary>
        /// 壁体ID
        /// </summary>
        [DataMember]
        public int WallID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 材料ID
        /// </summary>
        [DataMember]
        public virtual int MaterialID { get; set; }

        /// <summary>
        /// 土
        /// </summary>
        [DataMember]
        public bool IsSoil { get; set; }

        /// <summary>
        /// 厚さ(mm)
        /// </summary>
        [DataMember]
        public virtual decimal? Thickness { get; set; }

        /// <summary>
        /// 熱伝導率
        /// </summary>
        [DataMember]
        public virtual decimal? Lambda { get; set; }

        /// <summary>
        /// 重力単位体積重量
        /// </summary>
        [DataMember]
        public virtual decimal? Gamma { get; set; }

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
        #endregion


        public StructureMaterial Clone()
        {
            var cloneTarget = new StructureMaterial();

            // The new instance comes from the parameterless constructor and is handed, with this
            // one, to ReflectionUtility.OverrideDifferentValueProperty, which decides which
            // properties are copied. The caller always gets a reference different from this one,
            // even if the helper copies nothing.
            ReflectionUtility.OverrideDifferentValueProperty(this, cloneTarget);

            return cloneTarget;

        }


    }
}
