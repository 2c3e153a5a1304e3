using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary> 現場情報。 </summary>
    [DataContract]
    public class Property : CommonEntity.BuildingInfoEntity
    {
        /// <summary> 件名。 </summary>
        [DataMember]
        public virtual string Subject { get; set; }

        /// <summary> 所在地 </summary>
        [DataMember]
        public virtual string Location { get; set; }

        /// <summary> 型式。 </summary>
        [DataMember]
        public virtual string Model { get; set; }

        /// <summary> 構造。 </summary>
        [DataMember]
        public virtual BuildingStructureTypes BuildingStructureType { get; set; }

        /// <summary> 構造「その他」の内容。 </summary>
        [DataMember]
        public virtual string BuildingStructureOther { get; set; }

        /// <summary> 建物の概要。 </summary>
        [DataMember]
        public string Construction { get; set; }

        /// <summary> 延床面積[m2]。 </summary>
        [DataMember]
        public virtual decimal? Area { get; set; }

        /// <summary> 建物日射の算定に用いる方位角情報の方位。 </summary>
        [DataMember]
        public virtual string Direction { get; set; }

        /// <summary> 建物情報入力者。 </summary>
        [DataMember]
        public virtual string Writer { get; set; }

        /// <summary> メモ。 </summary>
        [DataMember]
        public virtual string Note { get; set; }

        /// <summary> 建物構造を文字列に変換したものを取得する。 </summary>
        public string BuildingStructure()
        {
            var buffer = new List<string>();
            foreach (BuildingStructureTypes item in Enum.GetValues(typeof(BuildingStructureTypes)))
            {
                // None is excluded: it has no bits, so it would pass the bit test below for every
                // stored value.
                if (item == BuildingStructureTypes.None)
                    continue; // スキップ
                // BuildingStructureType is tested as a bit set, so several structure types can be
                // listed together. Output follows the declaration order of the enum values.
                if ((BuildingStructureType & item) == item)
                {
                    // The その他 flag is replaced by the free-text description, and it is dropped
                    // entirely when that text is null or blank.
                    if (item == BuildingStructureTypes.その他)
                    {
                        if (!String.IsNullOrWhiteSpace(BuildingStructureOther))
                            buffer.Add(BuildingStructureOther);
                    }
                    else
                    {
                        // The enum member name itself is used as the display text, so renaming a
                        // member changes what is shown.
                        buffer.Add(item.ToString());
                    }
                }
            }
            // Returns an empty string when no flag matches. For example, two matching types give
            // "A、B".
            return String.Join("、", buffer);
        }

        /// <summary> 設計外気量[m3/h]。 </summary>
        [DataMember]
        public virtual decimal DesignOutdoorAir { get; set; }
    }
}
