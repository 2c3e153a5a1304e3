/*
 * Lookup row for a non-air-conditioned adjacent room temperature entry. Its summer and winter
 * calculation expressions are stored as strings and chosen by season through Expression.
 */
using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 非空調隣室温度(㍵c)データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class NonAirconNextRoomTemperature : EntityBase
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
        /// 名称の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 夏季計算式の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string SummerExpression { get; set; }

        /// <summary>
        /// 冬季計算式の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string WinterExpression { get; set; }

        /// <summary>
        /// 備考の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string Note { get; set; }

        /// <summary>
        /// 読み取り専用項目の判断を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 指定した季節の計算式を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public string Expression(SeasonType season)
        {
            // Only 夏期 selects the summer text; any other SeasonType value, not just 冬期, returns
            // WinterExpression. The string is returned as stored and nothing here parses or checks
            // it, so a null or empty expression passes through to the caller.
            return season == SeasonType.夏期 ? this.SummerExpression : this.WinterExpression;
        }
        
        /// <summary>
        /// 非空調隣室温度(㍵c)データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public NonAirconNextRoomTemperature()
        {
        }
    }
}
