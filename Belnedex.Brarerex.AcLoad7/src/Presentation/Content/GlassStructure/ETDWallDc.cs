/*
 * Holds one wall-type choice for a selection list. Name looks up its display text from ETDWallType
 * through Constant.ETDWallTypeName on every read, and ToString returns that name so the choice
 * displays as it.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 壁タイプ（ETD）の選択肢
    /// </summary>
    public class ETDWallDc
    {
        /// <summary>壁タイプ</summary>
        public ETDWallType ETDWallType { get; set; }

        /// <summary>表示名</summary>
        public string Name { get { return Constant.ETDWallTypeName(ETDWallType); } }

        public override string ToString()
        {
            return Name;
        }
    }
}
