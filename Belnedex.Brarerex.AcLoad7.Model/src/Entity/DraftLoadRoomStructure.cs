/*
 * Holds the calculated load for one room structure entry, keyed by its structure ID and direction.
 * The constructor always creates the LoadValue, so the load is never null after construction.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;


namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 居室の構造体別の計算結果
    /// </summary>
    [DataContract()]
    public class DraftLoadRoomStructure : EntityBase
    {
        /// <summary>
        /// 居室ID
        /// </summary>
        [DataMember()]
        public int RoomStructureID { get; set; }

        /// <summary>
        /// 構造物ID
        /// </summary>
        [DataMember()]
        public int StructureID { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember()]
        public DirectionTypes Direction { get; set; }

        /// <summary>
        /// 負荷
        /// </summary>
        [DataMember()]
        public LoadValue LoadValue { get; set; }

        /// <summary>
        /// Unlike DraftLoadDoor and DraftLoadSash, even the parameterless constructor allocates the
        /// load here.
        /// </summary>
        public DraftLoadRoomStructure()
        {
            this.LoadValue = new LoadValue();
        }

    }
}
