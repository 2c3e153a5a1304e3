/*
 * One sash kind, with an ID, a display order on the calculation tab and a name.
 * AluminumSashDraftVolume rows point to it through their AluminumSashID.
 */
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// アルミサッシ種類
    /// </summary>
    [DataContract()]
    public class AluminumSash : EntityBase
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember()]
        public int ID { get; set; }

        /// <summary>
        /// 計算タブの表示順　※ビューに表示される順番
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 種類
        /// </summary>
        [DataMember()]
        public string Name { get; set; }

        /// <summary>
        /// The parameterless constructor leaves ID and ViewOrder at 0 and Name null.
        /// </summary>
        public AluminumSash()
        {
        }

    }
}
