/*
 * Stores a window's layout so it can be serialized: its position, size, WPF WindowState and list
 * column widths. OtherValues holds any extra keyed settings. No property is initialized, so each
 * one stays at 0 or null until set.
 */
using System.Collections.Generic;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using System.Runtime.Serialization;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 計算箇所の明細一覧列
    /// </summary>
    [DataContract()]
    public class AppearanceInfo : EntityBase
    {
        [DataMember()]
        public List<double> columnWidths { get; set; }

        [DataMember()]
        public double Left { get; set; }

        [DataMember()]
        public double Top { get; set; }

        [DataMember()]
        public double Width { get; set; }

        [DataMember()]
        public double Height { get; set; }

        [DataMember()]
        public WindowState WindowState { get; set; }

        /// <summary>
        /// Both keys and values are typed as object, so any entry must be serializable with the
        /// data contract.
        /// </summary>
        [DataMember()]
        public Dictionary<object, object> OtherValues { get; set; }
    }
}
