/*
 * Describes one air-conditioning system node. ParentID links nodes into a tree, and ViewOrder sets
 * the display order among them. OtherTotalDirections stores a comma-separated list of integer
 * DirectionTypes values, and OtherTotalDirection tests whether a given direction is in that list.
 */
using System;
using System.Runtime.Serialization;

using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 空調ゾーン（PolyチューブのZone）
    /// </summary>
    [DataContract]
    public class Zone : EntityUidBase
    {
        [DataMember]
        public int ID { get; set; }
        /// <summary>
        /// 表示順(上から)
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 親ノード
        /// </summary>
        [DataMember]
        public int ParentID { get; set; }
        /// <summary>
        /// 系統名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Note { get; set; }
        /// <summary>
        /// 総合計区分
        /// </summary>
        [DataMember]
        public RoomLoadTotalType RoomLoadTotalCategory { get; set; }
        /// <summary>
        /// その他総合計ゾーン定義
        /// </summary>
        [DataMember]
        public string OtherTotalDirections { get; set; }
        /// <summary>
        /// 他のその他総合計ゾーンに含まれているかを判定する
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool OtherTotalDirection(Belnedex.CommonEntity.Building.DirectionTypes? direction)
        {
            // A null direction is never a member and returns false.
            if (direction != null)
            {
                // Only the sixteen compass directions are looked up; any other DirectionTypes
                // value goes to default and returns false.
                switch (direction.GetValueOrDefault())
                {
                    case CommonEntity.Building.DirectionTypes.N:
                    case CommonEntity.Building.DirectionTypes.NNE:
                    case CommonEntity.Building.DirectionTypes.NE:
                    case CommonEntity.Building.DirectionTypes.ENE:
                    case CommonEntity.Building.DirectionTypes.E:
                    case CommonEntity.Building.DirectionTypes.ESE:
                    case CommonEntity.Building.DirectionTypes.SE:
                    case CommonEntity.Building.DirectionTypes.SSE:
                    case CommonEntity.Building.DirectionTypes.S:
                    case CommonEntity.Building.DirectionTypes.SSW:
                    case CommonEntity.Building.DirectionTypes.SW:
                    case CommonEntity.Building.DirectionTypes.WSW:
                    case CommonEntity.Building.DirectionTypes.W:
                    case CommonEntity.Building.DirectionTypes.WNW:
                    case CommonEntity.Building.DirectionTypes.NW:
                    case CommonEntity.Building.DirectionTypes.NNW:
                        // Membership is an exact string match on the integer value. Example: with
                        // OtherTotalDirections "1,5", a direction whose int value is 5 matches,
                        // but "1, 5" splits to " 5" and would not. A null list returns false.
                        if (OtherTotalDirections != null && Array.IndexOf(OtherTotalDirections.Split(new char[] { ',' }), ((int)direction).ToString()) >= 0)
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }
            return false;
        }
    }
}
