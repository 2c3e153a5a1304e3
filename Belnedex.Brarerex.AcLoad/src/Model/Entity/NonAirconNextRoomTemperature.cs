/*
 * Stores a named non-air-conditioned neighbouring room whose temperature is given as text
 * expressions, one for summer and one for winter, with a display order, a note and a read-only
 * flag. Expression picks the text for a season; nothing in this class parses or evaluates it.
 */
using Belnedex.CommonEntity;
using System.Runtime.Serialization;


namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 非空調隣室の温度を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class NonAirconNextRoomTemperature : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 非空調隣室の温度ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 非空調隣室名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// Kept as a raw string; an empty or malformed expression is stored as-is, since no
        /// validation happens here.
        /// </summary>
        [DataMember]
        public virtual string SummerExpression { get; set; }

        [DataMember]
        public virtual string WinterExpression { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }
        #endregion

        /// <summary>
        /// 指定した季節の計算式を返す
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public string Expression(SeasonType season)
        {
            // Only 夏期 yields SummerExpression; every other SeasonType value yields
            // WinterExpression.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerExpression;
                default:
                    return WinterExpression;
            }
        }
    }
}
