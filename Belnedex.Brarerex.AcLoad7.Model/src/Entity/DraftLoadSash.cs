/*
 * Summed aluminum sash results for one load total category. It holds the total area, the
 * area-based draft volume, the real summer airflow and the load, each as a LoadValue. Only the
 * category constructor creates these objects. The parameterless constructor leaves all four null.
 */
using static Belnedex.CommonEntity.Building;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 集計対象のアルミサッシ計算結果
    /// </summary>
    [DataContract()]
    public class DraftLoadSash : EntityBase
    {
        /// <summary>
        /// アルミサッシ集計対象区分
        /// </summary>
        [DataMember()]
        public LoadTotalType LoadTotalCategory { get; set; }

        /// <summary>
        /// 面積計
        /// </summary>
        [DataMember()]
        public LoadValue SashAreaTotal { get; set; }

        /// <summary>
        /// 面積由来すきま風量計
        /// </summary>
        [DataMember()]
        public LoadValue WindVolumeTotal { get; set; }

        /// <summary>
        /// 実風量（夏季)
        /// </summary>
        [DataMember()]
        public LoadValue WindVolumeTotalReal { get; set; }

        /// <summary>
        /// 負荷
        /// </summary>
        [DataMember()]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// The parameterless constructor leaves all four LoadValue properties null.
        /// </summary>
        public DraftLoadSash() : base()
        {

        }

        /// <summary>
        /// This constructor prepares an empty total for a category, ready to be added to.
        /// </summary>
        public DraftLoadSash(LoadTotalType loadTotalCategory)
        {
            this.LoadTotalCategory = loadTotalCategory;

            // All four totals get their own instance, so adding to one never changes another.
            this.SashAreaTotal = new LoadValue();
            this.WindVolumeTotal = new LoadValue();
            this.WindVolumeTotalReal = new LoadValue();
            this.LoadValue = new LoadValue();
        }
    }
}
