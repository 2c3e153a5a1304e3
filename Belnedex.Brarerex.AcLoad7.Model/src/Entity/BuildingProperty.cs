using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 補正条件 (冷房計算条件シート)
    /// </summary>
    [DataContract()]
    class BuildingProperty : EntityBase
    {
    }
}
