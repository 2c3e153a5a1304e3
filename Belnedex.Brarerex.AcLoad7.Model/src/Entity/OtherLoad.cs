/*
 * Holds per-area sensible loads of office machines and large equipment for summer and winter, read
 * by season. It also carries two LoadValue sets: one for other equipment and one for load flowing
 * in from other rooms. The constructor allocates both sets, so their holders can be used right
 * away.
 */
using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 事務用機器と大型設備機器の顕熱負荷データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class OtherLoad : EntityBase
    {
        /// <summary>
        /// 夏期の事務用機器顕熱負荷（W/㎡）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? SummerOfficeMachineSH { get; set; }

        /// <summary>
        /// 冬期の事務用機器顕熱負荷（W/㎡）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterOfficeMachineSH { get; set; }

        /// <summary>
        /// 指定した季節の事務用機器顕熱負荷（W/㎡）を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? OfficeMachineSH(SeasonType season)
        {
            // Unlike a two-way ternary, this switch returns null for any SeasonType other than 夏期
            // and 冬期 instead of falling back to winter.
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerOfficeMachineSH;
                case SeasonType.冬期:
                    return this.WinterOfficeMachineSH;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 夏期の大型設備機器顕熱負荷（W/㎡）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? SummerLargeEquipmentSH { get; set; }

        /// <summary>
        /// 冬期の大型設備機器顕熱負荷（W/㎡）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterLargeEquipmentSH { get; set; }


        /// <summary>
        /// 指定した季節の大型設備機器顕熱負荷（W/㎡）を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? LargeEquipmentSH(SeasonType season)
        {
            // Same season mapping over the large equipment values, again returning null for any
            // other season.
            switch (season)
            {
                case SeasonType.夏期:
                    return this.SummerLargeEquipmentSH;
                case SeasonType.冬期:
                    return this.WinterLargeEquipmentSH;
                default:
                    return null;
            }
        }

        /// <summary>
        /// その他の設備負荷の負荷値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public LoadValue OtherLoadValue { get; set; }

        /// <summary>
        /// 他室からの流入による空調負荷の負荷値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// 事務用機器と大型設備機器の負荷データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public OtherLoad()
        {
            // Each LoadValue constructor allocates its summer holders, so Value and
            // SummerTHMaxTime can be called on either set right away.
            this.OtherLoadValue = new LoadValue();
            this.LoadValue = new LoadValue();
        }
    }
}
