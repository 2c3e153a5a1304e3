using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
	/// <summary>
	/// 系統
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class Zone : EntityBase
	{
		#region プロパティー

        /// <summary>
        /// ID
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int ViewOrder { get; set; }

		/// <summary>
		/// 親ID
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public int ParentID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Note { get; set; }

        /// <summary>
        /// 系統内集計区分
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public RoomLoadTotalType RoomLoadTotalCategory { get; set; }

        /// <summary>
        /// 各系統総計方位（ｶﾝﾏ区切り）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string OtherTotalDirections { get; set; }

        /// <summary>
        /// 各系統総計方位（指定された方位が各系統総計方位と同じならtrue)
        /// </summary>
        /// <param name="direction">DirectionTypes型 方位</param>
        /// <returns>「1.特になし」「2.陸屋根最下階の床・ピロティ」なら常にfalse</returns>
        public bool OtherTotalDirection(DirectionTypes? direction)
        {
            // A null direction, or any value outside the sixteen compass points handled below,
            // always yields false, so categories such as flat roofs, lowest floors or pilotis
            // never count toward the per-zone total.
            if (direction != null)
            {
                // Every compass value falls through to the same membership test, so adding a new
                // compass direction means adding a case label here too.
                switch (direction)
                {
                    case DirectionTypes.北:
                    case DirectionTypes.北北東:
                    case DirectionTypes.北東:
                    case DirectionTypes.東北東:
                    case DirectionTypes.東:
                    case DirectionTypes.東南東:
                    case DirectionTypes.南東:
                    case DirectionTypes.南南東:
                    case DirectionTypes.南:
                    case DirectionTypes.南南西:
                    case DirectionTypes.南西:
                    case DirectionTypes.西南西:
                    case DirectionTypes.西:
                    case DirectionTypes.西北西:
                    case DirectionTypes.北西:
                    case DirectionTypes.北北西:
                        // OtherTotalDirections holds comma-separated integer enum values, not
                        // names; for example "0,4,8" matches the directions whose underlying
                        // values are 0, 4 and 8. Entries must have no spaces, because " 4" would
                        // not match "4". A null OtherTotalDirections or an empty
                        // string never matches.
                        if (OtherTotalDirections != null && System.Array.IndexOf(OtherTotalDirections.Split(','), ((int)direction).ToString()) >= 0)
                            return true;
                        return false;
                }
            }
            return false;
        }

		#endregion
	}
}
