/*
 * Holds application settings serialized as a data contract: sort choices, the last used import
 * preset id, file history, the document folder, grid color strings, default structure name formats
 * and a few flags. GetNameFormat is the only logic; it maps a ComponentTypes value to the matching
 * name format property, so a caller can look up the default name pattern for a structure kind.
 * Most properties have initializers, so a newly constructed instance already carries usable
 * defaults.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using ComponentTypes = Belnedex.CommonEntity.Building.ComponentTypes;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class SettingInfo : Belnedex.CommonEntity.EntityBase
    {
        [DataMember]
        public SortType RoomSortType { get; set; }

        [DataMember]
        public StructureSortType RoomStructureSortType { get; set; }

        /// <summary>
        /// スタックワークの＞＞構造体名のフォーマットを取得
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetNameFormat( ComponentTypes type)
        {
            // Nine component types have a format; any other ComponentTypes value returns null, so
            // callers must handle a missing format. For example 外壁 yields OuterNameFormat, "OW-01"
            // by default.
            switch (type)
            {
                case ComponentTypes.ガラス屋根:
                    return this.GlassRoofNameFormat;
                case ComponentTypes.窓ガラス:
                    return this.GlassNameFormat;
                case ComponentTypes.外壁:
                    return this.OuterNameFormat;
                case ComponentTypes.屋根:
                    return this.RoofNameFormat;
                case ComponentTypes.ピロティ床:
                    return this.PilotiNameFormat;
                case ComponentTypes.内壁 :
                    return this.InnerNameFormat;
                case ComponentTypes.天井_床:
                    return this.CeilingOrFloorNameFormat;
                case ComponentTypes.地中壁:
                    return this.GroundWallNameFormat;
                case ComponentTypes.土間床:
                    return this.GroundFloorNameFormat;
                default:
                    return null;
            }
        }

        /// <summary>
        /// With EmitDefaultValue = false this member is left out of the serialized output while it
        /// is null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public Belnedex.Brarerex.AcLoad7.Model.Entity.Room RoomDefault { get; set; }

        /// <summary>
        /// 最後に使用したエクセルデータ取込プリセットUID
        /// </summary>
        [DataMember]
        public Guid TextDataImportPresetUid { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so entries can be added to a new instance
        /// directly.
        /// </summary>
        [DataMember]
        public List<string> FileHistrys { get; set; } = new List<string>();

        /// <summary>
        /// スタックワークファイルの最終カレントフォルダ 
        /// </summary>
        [DataMember]
        public virtual string CurrentDocumentFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// エクセル書き出し時のファイル名に追加する名称
        /// </summary>
        [DataMember]
        public string OutputExcelFileNameAddString { get; set; } = " 熱負荷計算書";
        /// <summary>
        /// Grid colors are held as #AARRGGBB strings; every default begins with FF, meaning fully
        /// opaque.
        /// </summary>
        [DataMember]
        public string GridHeaderBackground { get; set; } = "#FFF2F2F2";
        [DataMember]
        public string GridHeaderForeground { get; set; } = "#FF000000";
        [DataMember]
        public string GridHeaderLineColor { get; set; } = "#FFA0A0A0";
        [DataMember]
        public string GridActiveBackground { get; set; } = "#FFFFC06F";
        [DataMember]
        public string GridLineColor { get; set; } = "#FFC0C0C0";
        [DataMember]
        public string GridReadOnlyBackground { get; set; } = "#FFD6F2F5";

        /// <summary>入力エラー表示文字色</summary>
        [DataMember]
        public string ErrorCellForeground { get; set; } = "#FFFE00FE";/// 紫系の色

        /// <summary>
        /// Defaults returned by GetNameFormat, one per mapped component type; each is a prefix, a
        /// hyphen and a two-digit number.
        /// </summary>
        [DataMember]
        public virtual string GlassRoofNameFormat { get; set; } = "E-01";
        [DataMember]
        public virtual string GlassNameFormat { get; set; } = "OG-01";
        [DataMember]
        public virtual string OuterNameFormat { get; set; } = "OW-01";
        [DataMember]
        public virtual string RoofNameFormat { get; set; } = "RW-01";
        [DataMember]
        public virtual string PilotiNameFormat { get; set; } = "PLT-01";
        [DataMember]
        public virtual string InnerNameFormat { get; set; } = "IW-01";
        [DataMember]
        public virtual string CeilingOrFloorNameFormat { get; set; } = "CF-01";
        [DataMember]
        public virtual string GroundWallNameFormat { get; set; } = "GW-01";
        [DataMember]
        public virtual string GroundFloorNameFormat { get; set; } = "GF-01";

        [DataMember]
        public bool IsStartingUpdateCheck { get; set; } = true;

        /// <summary>室番号フォーマット</summary>
        [DataMember]
        public string RoomNumberFormat { get; set; } = "001";

        /// <summary>構造体一括変更フラグ</summary>
        [DataMember]
        public bool IsBulkChangeStructure { get; set; } = true;
    }
}
