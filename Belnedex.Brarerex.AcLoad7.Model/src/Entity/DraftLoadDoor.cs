/*
 * One summed result for doors and similar fittings in a load total category. It holds summer and
 * winter draft volumes and the load for that category. The two constructors differ in what they
 * set up. Only the category constructor creates a LoadValue, so an instance built with the
 * parameterless constructor has a null load until one is assigned.
 */
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 集計対象の建具計算結果
    /// </summary>
    [DataContract()]
    public class DraftLoadDoor : EntityBase
    {
        /// <summary>
        /// ドア等の集計対象区分
        /// </summary>
        [DataMember()]
        public LoadTotalType LoadTotalCategory { get; set; }

        /// <summary>
        /// 夏期すきま風量
        /// </summary>
        [DataMember()]
        public decimal? SummerDraftVolme { get; set; }

        /// <summary>
        /// 冬期すきま風量
        /// </summary>
        [DataMember()]
        public decimal? WinterDraftVolme { get; set; }

        /// <summary>
        /// 負荷
        /// </summary>
        [DataMember()]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// 空コンストラクタ（DataContractリフレクション用）
        /// </summary>
        public DraftLoadDoor()
        {
        }

        /// <summary>
        /// 集計対象区分を使って初期化
        /// </summary>
        /// <param name="loadTotalCategory"></param>
        public DraftLoadDoor(LoadTotalType loadTotalCategory)
        {
            // The category is stored first, so this result can be matched to its load total
            // bucket.
            this.LoadTotalCategory = loadTotalCategory;
            
            // A fresh LoadValue is created so the calculation can add to it without checking for
            // null.
            this.LoadValue = new LoadValue();
        }
    }
}
