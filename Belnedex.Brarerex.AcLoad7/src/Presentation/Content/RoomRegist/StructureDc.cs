/*
 * Holds one row of the room registration screen's component list, wrapping RoomStructure so that
 * every overridden property raises PropertyChanged, but only when its value really changes. When
 * RoomRegist.DoCheck is on, entering a symbol name looks the symbol up in the glass/structure page
 * data from BindManager.Get(""). That lookup sets StructureType and StructureID, and on first
 * entry it also takes a new ID from RoomRegist. Numeric edits then cascade: Width or Height
 * recalculates Area, and Area or GlassArea recalculates Total. No recalculation runs while the
 * window is loading data. RoomRegist.DoCheck and RoomRegist.MaxRoomStructureID are static state
 * shared by all rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 部位（室の構成要素）情報（室登録画面の部位リストの1行）
    /// </summary>
    [DataContract]
    public class StructureDc : RoomStructure, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the setters below after the stored value has changed, never for an assignment
        /// of the same value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public StructureDc()
        {
        }

        /// <summary>
        /// 室に属する空の部位
        /// </summary>
        /// <param name="roomID">室ID</param>
        public StructureDc(int roomID)
        {
            // Assigning through base uses the base implementation rather than the override below,
            // so no notification is raised while constructing.
            base.RoomID = roomID;
        }

        #region 表示項目

        /// <summary>
        /// 並び順（表示上の行番号）
        /// </summary>
        [DataMember]
        public int SortIndex { get; set; }

        /// <summary>
        /// 構造体区分の並び順
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public int DivisionNumber { get { return (int)StructureType; } }

        /// <summary>
        /// 方位の並び順
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public int DirectionNumber { get { return (int)Direction; } }

        /// <summary>
        /// Null means not yet known; the getter fills it lazily from StructureType and StructureID.
        /// </summary>
        private string structureName;
        /// <summary>
        /// 記号（窓ガラス・構造体の記号名）
        /// </summary>
        [DataMember]
        public string StructureName
        {
            // A StructureID of 0 means no symbol, so no lookup is made. If the lookup finds
            // nothing, the field stays null and the lookup runs again on the next read.
            get
            {
                // 文書から読み込んだ部位は記号名を持たないので、記号IDから名前を引く
                if (structureName == null && StructureID != 0)
                    structureName = findStructureName();
                return structureName;
            }
            set
            {
                // An equal value returns before any lookup or notification, so re-applying the
                // same symbol through CopyGlass or CopyStructure changes nothing.
                if (structureName == value) return;
                structureName = value;
                // Lookup and ID assignment happen only with DoCheck on and a non-blank name.
                // Clearing the name leaves StructureType, StructureID and ID as they were.
                if (RoomRegist.DoCheck && !string.IsNullOrWhiteSpace(value))
                {
                    // 記号から構造体種別と記号IDを決める
                    resolveStructure(value);
                    // 記号の初回入力時にIDを採番し、計算対象にする
                    if (ID == 0)
                    {
                        // Going through the ID setter also raises RoomRegist.MaxRoomStructureID to
                        // at least this value.
                        ID = RoomRegist.GetNewRoomStructureID();
                        // The row is enabled only together with its first ID; renaming the symbol
                        // later does not re-enable a disabled row.
                        IsEnabled = true;
                    }
                }
                // This runs after resolveStructure, so the StructureType and StructureID
                // notifications arrive before the one for the name.
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Also written by the Direction setter through Constant.DirectionTypeName, so changing
        /// Direction keeps the displayed name in step.
        /// </summary>
        private string directionName;
        /// <summary>
        /// 方位名
        /// </summary>
        [DataMember]
        public string DirectionName
        {
            get { return directionName; }
            set
            {
                if (directionName == value) return;
                directionName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Written by CopyGlass when isWindowRoof is true.
        /// </summary>
        private string windowRoofName;
        /// <summary>
        /// 庇の記号
        /// </summary>
        [DataMember]
        public string WindowRoofName
        {
            get { return windowRoofName; }
            set
            {
                if (windowRoofName == value) return;
                windowRoofName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Written by CopyGlass when isWindowRoof is false.
        /// </summary>
        private string louverName;
        /// <summary>
        /// ルーバーの記号
        /// </summary>
        [DataMember]
        public string LouverName
        {
            get { return louverName; }
            set
            {
                if (louverName == value) return;
                louverName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Excluded from serialization, so it is never saved with the row.
        /// </summary>
        private bool isMarked;
        /// <summary>
        /// 窓面積の控除対象として印を付けるか（外壁の窓面積控除の表示用）
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public bool IsMarked
        {
            get { return isMarked; }
            set
            {
                if (isMarked == value) return;
                isMarked = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region 基本情報

        public override int ID
        {
            get { return base.ID; }
            set
            {
                // An unchanged ID returns here, skipping both the maximum update and the
                // notification.
                if (base.ID == value) return;
                // The maximum is only raised, never lowered, so it covers every ID assigned
                // through this setter, including IDs set while loading.
                base.ID = value;
                // 採番の最大値を追従させる
                if (RoomRegist.MaxRoomStructureID < value) RoomRegist.MaxRoomStructureID = value;
                NotifyPropertyChanged();
            }
        }

        public override DirectionTypes Direction
        {
            get { return base.Direction; }
            set
            {
                if (base.Direction == value) return;
                base.Direction = value;
                // DirectionName raises its own notification before the one for Direction below.
                DirectionName = Constant.DirectionTypeName(value);
                NotifyPropertyChanged();
            }
        }

        public override int StructureID
        {
            get { return base.StructureID; }
            set
            {
                if (base.StructureID == value) return;
                base.StructureID = value;
                NotifyPropertyChanged();
            }
        }

        public override int RoomID
        {
            get { return base.RoomID; }
            set
            {
                if (Equals(base.RoomID, value)) return;
                base.RoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                if (Equals(base.IsEnabled, value)) return;
                base.IsEnabled = value;
                NotifyPropertyChanged();
            }
        }

        public override ComponentTypes StructureType
        {
            get { return base.StructureType; }
            set
            {
                if (Equals(base.StructureType, value)) return;
                base.StructureType = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? Width
        {
            get { return base.Width; }
            set
            {
                if (Equals(base.Width, value)) return;
                base.Width = value;
                NotifyPropertyChanged();
                // The notification comes first, then Area is recalculated, which in turn may
                // recalculate Total.
                if (RoomRegist.DoCheck) recalcArea();
            }
        }

        public override decimal? Height
        {
            get { return base.Height; }
            set
            {
                if (Equals(base.Height, value)) return;
                base.Height = value;
                NotifyPropertyChanged();
                // Same cascade as Width, because the area depends on both values.
                if (RoomRegist.DoCheck) recalcArea();
            }
        }

        public override decimal? Area
        {
            get { return base.Area; }
            set
            {
                if (Equals(base.Area, value)) return;
                base.Area = value;
                NotifyPropertyChanged();
                // Area is the second link of the cascade; setting it directly also refreshes
                // Total.
                if (RoomRegist.DoCheck) recalcTotal();
            }
        }

        public override decimal? GlassArea
        {
            get { return base.GlassArea; }
            set
            {
                if (Equals(base.GlassArea, value)) return;
                base.GlassArea = value;
                NotifyPropertyChanged();
                // Changing the window area to deduct also refreshes Total.
                if (RoomRegist.DoCheck) recalcTotal();
            }
        }

        public override decimal? Total
        {
            get { return base.Total; }
            set
            {
                if (Equals(base.Total, value)) return;
                base.Total = value;
                // Total ends the cascade; setting it triggers no further recalculation.
                NotifyPropertyChanged();
            }
        }

        public override int WindowRoofID
        {
            get { return base.WindowRoofID; }
            set
            {
                if (Equals(base.WindowRoofID, value)) return;
                base.WindowRoofID = value;
                NotifyPropertyChanged();
            }
        }

        public override int LouverID
        {
            get { return base.LouverID; }
            set
            {
                if (Equals(base.LouverID, value)) return;
                base.LouverID = value;
                NotifyPropertyChanged();
            }
        }

        public override int NonAirconNextRoomID
        {
            get { return base.NonAirconNextRoomID; }
            set
            {
                if (Equals(base.NonAirconNextRoomID, value)) return;
                base.NonAirconNextRoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override UndergroundDepthType UndergroundDepth
        {
            get { return base.UndergroundDepth; }
            set
            {
                if (Equals(base.UndergroundDepth, value)) return;
                base.UndergroundDepth = value;
                NotifyPropertyChanged();
            }
        }

        public override string Note
        {
            get { return base.Note; }
            set
            {
                if (Equals(base.Note, value)) return;
                base.Note = value;
                NotifyPropertyChanged();
            }
        }

        public override SashDefaultType DraftSash
        {
            get { return base.DraftSash; }
            set
            {
                if (Equals(base.DraftSash, value)) return;
                base.DraftSash = value;
                NotifyPropertyChanged();
            }
        }

        public override AirTightnessType AirTightness
        {
            get { return base.AirTightness; }
            set
            {
                if (Equals(base.AirTightness, value)) return;
                base.AirTightness = value;
                NotifyPropertyChanged();
            }
        }

        public override bool SummerCalcCategory
        {
            get { return base.SummerCalcCategory; }
            set
            {
                if (Equals(base.SummerCalcCategory, value)) return;
                base.SummerCalcCategory = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SummerAirVolumePerArea
        {
            get { return base.SummerAirVolumePerArea; }
            set
            {
                if (Equals(base.SummerAirVolumePerArea, value)) return;
                base.SummerAirVolumePerArea = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SummerAirVolume
        {
            get { return base.SummerAirVolume; }
            set
            {
                if (Equals(base.SummerAirVolume, value)) return;
                base.SummerAirVolume = value;
                NotifyPropertyChanged();
            }
        }

        public override bool WinterCalcCategory
        {
            get { return base.WinterCalcCategory; }
            set
            {
                if (Equals(base.WinterCalcCategory, value)) return;
                base.WinterCalcCategory = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterAirVolumePerArea
        {
            get { return base.WinterAirVolumePerArea; }
            set
            {
                if (Equals(base.WinterAirVolumePerArea, value)) return;
                base.WinterAirVolumePerArea = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterAirVolume
        {
            get { return base.WinterAirVolume; }
            set
            {
                if (Equals(base.WinterAirVolume, value)) return;
                base.WinterAirVolume = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region 再計算

        /// <summary>
        /// 面積 = 幅 × 高さ（どちらかが未入力なら面積はそのまま）
        /// </summary>
        private void recalcArea()
        {
            // While the DataLoadingCore flag is set, stored values are kept as loaded. With no
            // WindowManager, the comparison with true is false, so recalculation goes ahead.
            if (WindowManager.Get()?.Status.HasFlag(WindowStatus.DataLoadingCore) == true) return;
            // Example: Width 2.5 and Height 3.0 give 7.5, which is passed through ValidateDecimal
            // with bounds 0.0 and 9999.9 before being assigned.
            if (Width.HasValue && Height.HasValue)
                Area = PresentationUtility.ValidateDecimal(Width.Value * Height.Value, 0.0m, 9999.9m, 1);
        }

        /// <summary>
        /// 合計 = 面積 − 差し引く窓面積（マイナスなら0）
        /// </summary>
        private void recalcTotal()
        {
            // Skipped during data loading for the same reason as recalcArea.
            if (WindowManager.Get()?.Status.HasFlag(WindowStatus.DataLoadingCore) == true) return;
            // A null value counts as 0. For example, Area 7.5 and GlassArea 1.2 give 6.3, while
            // Area 4.0 and GlassArea 5.0 give -1.0, which is clamped to 0.0.
            Total = Math.Max((Area ?? 0.0m) - (GlassArea ?? 0.0m), 0.0m);
        }

        #endregion

        #region 窓ガラス・構造体の反映

        /// <summary>
        /// 窓ガラスの記号と、庇（isWindowRoof=true）またはルーバー（false）の記号を反映する
        /// </summary>
        /// <param name="glass">窓ガラス記号</param>
        /// <param name="windowRoofID">庇またはルーバーのID</param>
        /// <param name="isWindowRoof">庇ならtrue、ルーバーならfalse</param>
        public void CopyGlass(GlassSymbolNameDc glass, int windowRoofID, bool isWindowRoof)
        {
            // A null glass changes nothing, including the eave and louver names.
            if (glass == null) return;
            // Through the setter, this also resolves StructureType and StructureID and may assign
            // an ID.
            StructureName = glass.Name;

            string name = null;
            // A windowRoofID of 0 leaves the name null, which clears the eave or louver name
            // chosen below.
            if (windowRoofID != 0)
            {
                // A null at any step of the chain, or an ID with no match, also yields null.
                name = BindManager.Get("").PageData?.GlassStructure?.WindowRoof?.NameListItemSource?
                    .Find(x => x.ID == windowRoofID)?.Name;
            }
            // Only one of the two names is written; the other keeps its previous value.
            if (isWindowRoof)
                WindowRoofName = name;
            else
                LouverName = name;
        }

        /// <summary>
        /// 構造体種別と記号IDから記号名を引く（見つからない場合はnull）
        /// </summary>
        private string findStructureName()
        {
            var glassStructure = BindManager.Get("").PageData?.GlassStructure;
            // Without page data, the name stays null and the lookup is retried on a later read.
            if (glassStructure == null) return null;
            // Glass symbols live in their own list; all other types are looked up per type.
            if (StructureType == ComponentTypes.窓ガラス)
                return glassStructure.Glass?.NameListItemSource?.Find(x => x.ID == StructureID)?.Name;
            return glassStructure.GetNameListItemSource(StructureType)?.Find(x => x.ID == StructureID)?.Name;
        }

        /// <summary>
        /// 記号名から窓ガラス・構造体を探し、構造体種別と記号IDを設定する（記号名は全種別で一意）
        /// </summary>
        private void resolveStructure(string name)
        {
            var glassStructure = BindManager.Get("").PageData?.GlassStructure;
            // Without page data, StructureType and StructureID keep their current values.
            if (glassStructure == null) return;

            // Glass is searched first, so a name that also exists in a structure list resolves to
            // glass.
            var glass = glassStructure.Glass?.NameListItemSource?.Find(x => x.Name == name);
            if (glass != null)
            {
                StructureType = ComponentTypes.窓ガラス;
                StructureID = glass.ID;
                return;
            }
            // Types are searched in this order and the first match wins. If nothing matches,
            // StructureType and StructureID are left unchanged.
            foreach (var type in new[] { ComponentTypes.外壁, ComponentTypes.屋根, ComponentTypes.ピロティ床, ComponentTypes.内壁,
                                         ComponentTypes.天井_床, ComponentTypes.地中壁, ComponentTypes.土間床 })
            {
                var symbol = glassStructure.GetNameListItemSource(type)?.Find(x => x.Name == name);
                if (symbol != null)
                {
                    StructureType = type;
                    StructureID = symbol.ID;
                    return;
                }
            }
        }

        /// <summary>
        /// 構造体の記号を反映する
        /// </summary>
        public void CopyStructure(SymbolNameDc symbol)
        {
            if (symbol == null) return;
            // Same path as CopyGlass: with DoCheck on, the setter fills in the type, the ID and a
            // first row ID.
            StructureName = symbol.Name;
        }

        #endregion
    }
}
