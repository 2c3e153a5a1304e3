/*
 * Presents one Room entity as a row of the room registration screen, with each overridden property
 * writing through to the base entity and raising PropertyChanged only when the value changes.
 * While RoomRegist.DoCheck is set, setters also validate and derive values. A name refused by
 * CheckNullName is not stored, and the first non-blank name numbers the room, fills master
 * direction coefficients and assigns a zone. An area expression yields Area, Area with
 * CeilingHeight yields Volume, and dry-bulb temperature with humidity yields X and H. Copy methods
 * pull indoor-data rows into the room, and GetSashDraftVolume totals window draft air from page
 * data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室情報（室登録画面の1行）
    /// </summary>
    [DataContract]
    public class RoomDc : Belnedex.Brarerex.AcLoad7.Model.Entity.Room, INotifyPropertyChanged
    {
        /// <summary>
        /// 単票表示中の室ID
        /// </summary>
        public static int RoomID;

        /// <summary>
        /// Raised by NotifyPropertyChanged after a stored value changed. Derived properties
        /// (IsAirCondition, the PowerConsumptionPer aliases, DirectionCoefs) are announced by name
        /// from the setters they depend on.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name, so setters call
        /// it bare, while dependent properties pass nameof explicitly.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// DataContractシリアライザはコンストラクタを通らないので、既定値をここで作る
        /// </summary>
        [OnDeserializing]
        private void onDeserializing(StreamingContext context)
        {
            // OnDeserializing runs before member values are read. A stream holding
            // StructureItemsSource therefore replaces this empty list, and a stream lacking it
            // still leaves an empty list instead of null.
            StructureItemsSource = new List<StructureDc>();
        }

        #region 室固有の表示項目

        /// <summary>
        /// 部位（構成要素）リスト
        /// </summary>
        [DataMember]
        public List<StructureDc> StructureItemsSource { get; set; } = new List<StructureDc>();

        /// <summary>
        /// 並び順（表示上の行番号）
        /// </summary>
        [DataMember]
        public int SortIndex { get; set; }

        /// <summary>
        /// Backing field for the zone name typed on this row; joinZone turns it into ZoneID.
        /// </summary>
        private string zone;
        /// <summary>
        /// 系統名
        /// </summary>
        [DataMember]
        public string Zone
        {
            get { return zone; }
            set
            {
                // Returning on an equal name also keeps joinZone from running again for the same
                // text.
                if (zone == value) return;
                zone = value;
                NotifyPropertyChanged();
                // Runs after the notification. While checks are off or the room has no ID it does
                // nothing, and the Name setter calls it again once an ID is given.
                joinZone();
            }
        }

        /// <summary>
        /// 入力された室を系統欄の名前の系統に入れる：登録済みの名前はその系統（子があればその最下層）、新しい名前は追加した系統
        /// （ZoneRegist.CopyRoomRegist と同じ AddZone）、名前がなければ CopyRoomRegist が系統のない室に
        /// 与える最初の系統の最下層。読込中・貼り付け中（DoCheck なし）、名前のない行、系統名を写すだけ
        /// （室の系統の名前と同じ）のときは変えない
        /// </summary>
        private void joinZone()
        {
            // Stops when checks are off, when the room has no ID yet, or when the zone tree's item
            // source is not available.
            if (!RoomRegist.DoCheck || ID == 0 || BindManager.Get("")?.PageData.ZoneRegist?.ZoneTree?.ZtItemSource == null) return;
            // If the room's current zone already carries the typed name, the room keeps that zone
            // and nothing below runs, e.g. when Zone is filled in from the zone the room is
            // already in.
            if (ZoneRegist.ZoneRegist.GetZone(ZoneID) is ZoneRegist.ZoneTreeItemDc current && current.Name == Zone) return;
            // A null Zone is looked up as an empty name. The loop that follows descends through
            // first children until it reaches a zone with none, so a tree A → A1 → A1a places the
            // room in A1a.
            var named = ZoneRegist.ZoneRegist.GetZone(Zone ?? "");
            while (named?.Children?.Count > 0) named = named.Children[0];
            // Fallback order: the leaf found by name, else what AddZone returns for the typed
            // name, else the ID of GetDefaultZone when AddZone yields null.
            ZoneID = named?.ID ?? ZoneRegist.ZoneRegist.AddZone(Zone) ?? ZoneRegist.ZoneRegist.GetDefaultZone().ID;
        }

        /// <summary>
        /// Backing field for the draft air volume display text. Its setter only stores and
        /// notifies; nothing in this class composes the text.
        /// </summary>
        private string draftLoadSashAirVolume;
        /// <summary>
        /// すきま風風量（窓サッシ）の表示（"夏期=×× 冬期=××"）
        /// </summary>
        [DataMember]
        public string DraftLoadSashAirVolume
        {
            get { return draftLoadSashAirVolume; }
            set
            {
                if (draftLoadSashAirVolume == value) return;
                draftLoadSashAirVolume = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 空調室か（未設定の場合は室名のある室を空調室とする）
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public bool IsAirCondition
        {
            // Reads the overridden C_IsAirCondition, so an unset flag follows the name-based
            // default below.
            get { return C_IsAirCondition.GetValueOrDefault(false); }
        }

        /// <summary>
        /// エアコンの使用（未設定の場合は室名のある室を空調室とする）
        /// </summary>
        public override bool? C_IsAirCondition
        {
            // An explicit flag wins. When the base value is null, the room counts as
            // air-conditioned exactly when Name has non-whitespace text, e.g. "Office" gives true
            // and " " gives false.
            get { return base.C_IsAirCondition ?? !string.IsNullOrWhiteSpace(Name); }
            set
            {
                // Compares against the stored base value, not the defaulted getter. Explicitly
                // setting true on a named room whose flag is null therefore still stores true and
                // notifies.
                if (base.C_IsAirCondition == value) return;
                base.C_IsAirCondition = value;
                NotifyPropertyChanged();
                // IsAirCondition is derived from this flag, so its bindings are refreshed too.
                NotifyPropertyChanged(nameof(IsAirCondition));
            }
        }

        /// <summary>
        /// 照明負荷 消費電力[W/m²]
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public decimal? PowerConsumptionPerSquareMeter
        {
            // Alias of LightingLoadPowerConsumptionPerSquareMeter. Its change notification comes
            // from that property's setter, which writes here also raise.
            get { return LightingLoadPowerConsumptionPerSquareMeter; }
            set { LightingLoadPowerConsumptionPerSquareMeter = value; }
        }

        /// <summary>
        /// 照明負荷 消費電力[W/室]
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public decimal? PowerConsumptionPerRoom
        {
            // Alias of LightingLoadPowerConsumptionPerRoom, notified from that property's setter
            // in the same way.
            get { return LightingLoadPowerConsumptionPerRoom; }
            set { LightingLoadPowerConsumptionPerRoom = value; }
        }

        #endregion

        #region 基本情報

        public override int ID
        {
            get { return base.ID; }
            set
            {
                // An equal ID returns early, so the structure list is not walked again for the
                // same value.
                if (base.ID == value) return;
                // This runs regardless of DoCheck, so IDs set while loading also raise
                // RoomRegist.MaxRoomID. The structures are then re-keyed, keeping their RoomID
                // equal to this ID, which GetSashDraftVolume filters on.
                base.ID = value;
                // 採番の最大値を追従させる
                if (RoomRegist.MaxRoomID < value) RoomRegist.MaxRoomID = value;
                // 部位は室IDで室に結び付く
                if (StructureItemsSource != null)
                {
                    foreach (var structure in StructureItemsSource)
                        structure.RoomID = value;
                }
                NotifyPropertyChanged();
            }
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                // An unchanged name needs no check and no notification.
                if (base.Name == value) return;
                // Validation applies only while checks are on. During loading or pasting any
                // value, blank included, is stored directly.
                if (RoomRegist.DoCheck)
                {
                    // null（未入力）と空白は同じ扱い
                    if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                    // When CheckNullName returns false, the previous name is kept and nothing is
                    // notified.
                    if (!PresentationUtility.CheckNullName("室名", base.Name, value, true)) return;
                }
                // The name is stored even when blank. Clearing it later leaves ID unchanged,
                // because only the block below, which needs ID 0, assigns an ID.
                base.Name = value;
                // 室名の初回入力時にIDを採番し、方位係数をマスターから設定する
                if (!string.IsNullOrWhiteSpace(value) && ID == 0)
                {
                    // Runs once per room: afterwards ID is non-zero, so later renames skip the
                    // block. The ID setter also raises MaxRoomID and re-keys the structures.
                    ID = RoomRegist.GetNewRoomID();
                    // Enum.GetValues returns the members sorted by underlying value, so column k
                    // here is the same column DirectionCoefList uses. Each assignment rewrites
                    // DirectionCoefCsv, and a direction with no master coefficient gets an empty
                    // slot.
                    var directions = (DirectionTypes[])Enum.GetValues(typeof(DirectionTypes));
                    for (int column = 0; column < directions.Length; column++)
                        DirectionCoefs[column] = masterDirectionCoef(directions[column]);
                    // Must follow the ID assignment, because joinZone returns while ID is 0; a
                    // zone typed before the name is applied only now.
                    joinZone();
                }
                NotifyPropertyChanged();
                // The air-conditioning default depends on Name, so IsAirCondition is refreshed
                // with it.
                NotifyPropertyChanged(nameof(IsAirCondition));
            }
        }

        /// <summary>
        /// Written by joinZone. Setting it does not touch the Zone name text.
        /// </summary>
        public override int ZoneID
        {
            get { return base.ZoneID; }
            set
            {
                if (base.ZoneID == value) return;
                base.ZoneID = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Also announces the PowerConsumptionPerSquareMeter alias, so bindings on either name
        /// refresh.
        /// </summary>
        public override decimal? LightingLoadPowerConsumptionPerSquareMeter
        {
            get { return base.LightingLoadPowerConsumptionPerSquareMeter; }
            set
            {
                if (base.LightingLoadPowerConsumptionPerSquareMeter == value) return;
                base.LightingLoadPowerConsumptionPerSquareMeter = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(PowerConsumptionPerSquareMeter));
            }
        }

        /// <summary>
        /// Also announces the PowerConsumptionPerRoom alias.
        /// </summary>
        public override decimal? LightingLoadPowerConsumptionPerRoom
        {
            get { return base.LightingLoadPowerConsumptionPerRoom; }
            set
            {
                if (base.LightingLoadPowerConsumptionPerRoom == value) return;
                base.LightingLoadPowerConsumptionPerRoom = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(PowerConsumptionPerRoom));
            }
        }

        #endregion

        #region 室の各値（変更通知付き）

        /// <summary>
        /// From here the setters compare with static object.Equals, which treats two nulls as equal
        /// and compares boxed values by value. An unchanged value therefore raises no notification
        /// and starts no recalculation.
        /// </summary>
        public override string Number
        {
            get { return base.Number; }
            set
            {
                if (Equals(base.Number, value)) return;
                base.Number = value;
                NotifyPropertyChanged();
            }
        }

        public override string FloorName
        {
            get { return base.FloorName; }
            set
            {
                if (Equals(base.FloorName, value)) return;
                base.FloorName = value;
                NotifyPropertyChanged();
            }
        }

        public override string AreaExpression
        {
            get { return base.AreaExpression; }
            set
            {
                if (Equals(base.AreaExpression, value)) return;
                base.AreaExpression = value;
                // Notified before reformatting. The formatted text is then written to base
                // directly, so this setter is not re-entered and raises no second notification.
                NotifyPropertyChanged();
                // 面積の式から面積を求め、式の書式を整える
                if (RoomRegist.DoCheck && !string.IsNullOrWhiteSpace(value))
                {
                    // Blank expressions skip this step and leave Area as it was. GetArea gets the
                    // raw expression, returns the area and passes back the formatted text through
                    // ref; assigning Area runs its setter, which recomputes Volume.
                    string formatted = value;
                    Area = RecalcRoomRegist.GetArea(value, ref formatted);
                    base.AreaExpression = formatted;
                }
            }
        }

        public override decimal? FloorHeight
        {
            get { return base.FloorHeight; }
            set
            {
                if (Equals(base.FloorHeight, value)) return;
                base.FloorHeight = value;
                NotifyPropertyChanged();
            }
        }

        public override int? RoomCount
        {
            get { return base.RoomCount; }
            set
            {
                if (Equals(base.RoomCount, value)) return;
                base.RoomCount = value;
                NotifyPropertyChanged();
            }
        }

        public override int IndoorConditionGroupID
        {
            get { return base.IndoorConditionGroupID; }
            set
            {
                if (Equals(base.IndoorConditionGroupID, value)) return;
                base.IndoorConditionGroupID = value;
                NotifyPropertyChanged();
            }
        }

        public override int IndoorConditionRoomID
        {
            get { return base.IndoorConditionRoomID; }
            set
            {
                if (Equals(base.IndoorConditionRoomID, value)) return;
                base.IndoorConditionRoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionSummerDB
        {
            get { return base.IndoorConditionSummerDB; }
            set
            {
                if (Equals(base.IndoorConditionSummerDB, value)) return;
                base.IndoorConditionSummerDB = value;
                NotifyPropertyChanged();
                // A change to the dry-bulb temperature recomputes summer X and H. The X and H
                // setters do not call back here, so there is no loop.
                if (RoomRegist.DoCheck) recalcXAndH(SeasonType.夏期);
            }
        }

        public override decimal? IndoorConditionSummerRH
        {
            get { return base.IndoorConditionSummerRH; }
            set
            {
                if (Equals(base.IndoorConditionSummerRH, value)) return;
                base.IndoorConditionSummerRH = value;
                NotifyPropertyChanged();
                // A change to humidity starts the same summer recalculation, which does nothing
                // until both inputs are set.
                if (RoomRegist.DoCheck) recalcXAndH(SeasonType.夏期);
            }
        }

        /// <summary>
        /// Written by recalcXAndH and CopyIndoorCondition, and changing it triggers nothing
        /// further.
        /// </summary>
        public override decimal? IndoorConditionSummerH
        {
            get { return base.IndoorConditionSummerH; }
            set
            {
                if (Equals(base.IndoorConditionSummerH, value)) return;
                base.IndoorConditionSummerH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionSummerX
        {
            get { return base.IndoorConditionSummerX; }
            set
            {
                if (Equals(base.IndoorConditionSummerX, value)) return;
                base.IndoorConditionSummerX = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterDB
        {
            get { return base.IndoorConditionWinterDB; }
            set
            {
                if (Equals(base.IndoorConditionWinterDB, value)) return;
                base.IndoorConditionWinterDB = value;
                NotifyPropertyChanged();
                // Winter counterpart: recomputes winter X and H when checks are on.
                if (RoomRegist.DoCheck) recalcXAndH(SeasonType.冬期);
            }
        }

        public override decimal? IndoorConditionWinterRH
        {
            get { return base.IndoorConditionWinterRH; }
            set
            {
                if (Equals(base.IndoorConditionWinterRH, value)) return;
                base.IndoorConditionWinterRH = value;
                NotifyPropertyChanged();
                // Same winter recalculation, waiting until both winter inputs are present.
                if (RoomRegist.DoCheck) recalcXAndH(SeasonType.冬期);
            }
        }

        public override decimal? IndoorConditionWinterH
        {
            get { return base.IndoorConditionWinterH; }
            set
            {
                if (Equals(base.IndoorConditionWinterH, value)) return;
                base.IndoorConditionWinterH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterX
        {
            get { return base.IndoorConditionWinterX; }
            set
            {
                if (Equals(base.IndoorConditionWinterX, value)) return;
                base.IndoorConditionWinterX = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The corrected conditions are stored as given; nothing in this class derives them.
        /// </summary>
        public override decimal? IndoorConditionSummerCorrectedDB
        {
            get { return base.IndoorConditionSummerCorrectedDB; }
            set
            {
                if (Equals(base.IndoorConditionSummerCorrectedDB, value)) return;
                base.IndoorConditionSummerCorrectedDB = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionSummerCorrectedRH
        {
            get { return base.IndoorConditionSummerCorrectedRH; }
            set
            {
                if (Equals(base.IndoorConditionSummerCorrectedRH, value)) return;
                base.IndoorConditionSummerCorrectedRH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionSummerCorrectedH
        {
            get { return base.IndoorConditionSummerCorrectedH; }
            set
            {
                if (Equals(base.IndoorConditionSummerCorrectedH, value)) return;
                base.IndoorConditionSummerCorrectedH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionSummerCorrectedX
        {
            get { return base.IndoorConditionSummerCorrectedX; }
            set
            {
                if (Equals(base.IndoorConditionSummerCorrectedX, value)) return;
                base.IndoorConditionSummerCorrectedX = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterCorrectedDB
        {
            get { return base.IndoorConditionWinterCorrectedDB; }
            set
            {
                if (Equals(base.IndoorConditionWinterCorrectedDB, value)) return;
                base.IndoorConditionWinterCorrectedDB = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterCorrectedRH
        {
            get { return base.IndoorConditionWinterCorrectedRH; }
            set
            {
                if (Equals(base.IndoorConditionWinterCorrectedRH, value)) return;
                base.IndoorConditionWinterCorrectedRH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterCorrectedH
        {
            get { return base.IndoorConditionWinterCorrectedH; }
            set
            {
                if (Equals(base.IndoorConditionWinterCorrectedH, value)) return;
                base.IndoorConditionWinterCorrectedH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? IndoorConditionWinterCorrectedX
        {
            get { return base.IndoorConditionWinterCorrectedX; }
            set
            {
                if (Equals(base.IndoorConditionWinterCorrectedX, value)) return;
                base.IndoorConditionWinterCorrectedX = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set to the source row's ID by CopyLightingPowerConsumption.
        /// </summary>
        public override int LightingLoadRoomID
        {
            get { return base.LightingLoadRoomID; }
            set
            {
                if (Equals(base.LightingLoadRoomID, value)) return;
                base.LightingLoadRoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? LightingLoadPowerConsumptionPerUnit
        {
            get { return base.LightingLoadPowerConsumptionPerUnit; }
            set
            {
                if (Equals(base.LightingLoadPowerConsumptionPerUnit, value)) return;
                base.LightingLoadPowerConsumptionPerUnit = value;
                NotifyPropertyChanged();
            }
        }

        public override int? LightingLoadUnitCount
        {
            get { return base.LightingLoadUnitCount; }
            set
            {
                if (Equals(base.LightingLoadUnitCount, value)) return;
                base.LightingLoadUnitCount = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Decides which consumption CopyLightingPowerConsumption takes. Changing it afterwards
        /// does not copy again.
        /// </summary>
        public override LightingLoadType? LightingLoadType
        {
            get { return base.LightingLoadType; }
            set
            {
                if (Equals(base.LightingLoadType, value)) return;
                base.LightingLoadType = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? LightingLoadStandardIllumination
        {
            get { return base.LightingLoadStandardIllumination; }
            set
            {
                if (Equals(base.LightingLoadStandardIllumination, value)) return;
                base.LightingLoadStandardIllumination = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? LightingLoadPowerConsumption
        {
            get { return base.LightingLoadPowerConsumption; }
            set
            {
                if (Equals(base.LightingLoadPowerConsumption, value)) return;
                base.LightingLoadPowerConsumption = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? LightingLoadCorrectedIllumination
        {
            get { return base.LightingLoadCorrectedIllumination; }
            set
            {
                if (Equals(base.LightingLoadCorrectedIllumination, value)) return;
                base.LightingLoadCorrectedIllumination = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? LightingLoadcorrectionCoef
        {
            get { return base.LightingLoadcorrectionCoef; }
            set
            {
                if (Equals(base.LightingLoadcorrectionCoef, value)) return;
                base.LightingLoadcorrectionCoef = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set to the source row's ID by CopyHumanCalorificValue.
        /// </summary>
        public override int HumanLoadRoomID
        {
            get { return base.HumanLoadRoomID; }
            set
            {
                if (Equals(base.HumanLoadRoomID, value)) return;
                base.HumanLoadRoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? HumanLoadPeopleDensity
        {
            get { return base.HumanLoadPeopleDensity; }
            set
            {
                if (Equals(base.HumanLoadPeopleDensity, value)) return;
                base.HumanLoadPeopleDensity = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? HumanLoadPeopleCount
        {
            get { return base.HumanLoadPeopleCount; }
            set
            {
                if (Equals(base.HumanLoadPeopleCount, value)) return;
                base.HumanLoadPeopleCount = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? HumanLoadSH
        {
            get { return base.HumanLoadSH; }
            set
            {
                if (Equals(base.HumanLoadSH, value)) return;
                base.HumanLoadSH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? HumanLoadLH
        {
            get { return base.HumanLoadLH; }
            set
            {
                if (Equals(base.HumanLoadLH, value)) return;
                base.HumanLoadLH = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set to the source row's ID by CopyOfficeMachinePowerConsumption.
        /// </summary>
        public override int OtherLoadRoomID
        {
            get { return base.OtherLoadRoomID; }
            set
            {
                if (Equals(base.OtherLoadRoomID, value)) return;
                base.OtherLoadRoomID = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadOAPowerConsumption
        {
            get { return base.OtherLoadOAPowerConsumption; }
            set
            {
                if (Equals(base.OtherLoadOAPowerConsumption, value)) return;
                base.OtherLoadOAPowerConsumption = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadOALoadRate
        {
            get { return base.OtherLoadOALoadRate; }
            set
            {
                if (Equals(base.OtherLoadOALoadRate, value)) return;
                base.OtherLoadOALoadRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadLargePowerConsumption
        {
            get { return base.OtherLoadLargePowerConsumption; }
            set
            {
                if (Equals(base.OtherLoadLargePowerConsumption, value)) return;
                base.OtherLoadLargePowerConsumption = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadLargeLoadRate
        {
            get { return base.OtherLoadLargeLoadRate; }
            set
            {
                if (Equals(base.OtherLoadLargeLoadRate, value)) return;
                base.OtherLoadLargeLoadRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadSH
        {
            get { return base.OtherLoadSH; }
            set
            {
                if (Equals(base.OtherLoadSH, value)) return;
                base.OtherLoadSH = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OtherLoadLH
        {
            get { return base.OtherLoadLH; }
            set
            {
                if (Equals(base.OtherLoadLH, value)) return;
                base.OtherLoadLH = value;
                NotifyPropertyChanged();
            }
        }

        public override SashDraftCalcType DraftLoadSashCalcCategory
        {
            get { return base.DraftLoadSashCalcCategory; }
            set
            {
                if (Equals(base.DraftLoadSashCalcCategory, value)) return;
                base.DraftLoadSashCalcCategory = value;
                NotifyPropertyChanged();
            }
        }

        public override SashDraftDirectionType DraftLoadSashDirection
        {
            get { return base.DraftLoadSashDirection; }
            set
            {
                if (Equals(base.DraftLoadSashDirection, value)) return;
                base.DraftLoadSashDirection = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored as given; the draft air volume text is not recomputed when a wind speed changes.
        /// </summary>
        public override WindSpeedType DraftLoadSashSummerWindSpeed
        {
            get { return base.DraftLoadSashSummerWindSpeed; }
            set
            {
                if (Equals(base.DraftLoadSashSummerWindSpeed, value)) return;
                base.DraftLoadSashSummerWindSpeed = value;
                NotifyPropertyChanged();
            }
        }

        public override WindSpeedType DraftLoadSashWinterWindSpeed
        {
            get { return base.DraftLoadSashWinterWindSpeed; }
            set
            {
                if (Equals(base.DraftLoadSashWinterWindSpeed, value)) return;
                base.DraftLoadSashWinterWindSpeed = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Filled from the group's OutdoorAirVolumePerPerson by CopyIndoorConditionGroup, and no
        /// outdoor-air total is recomputed here when it changes.
        /// </summary>
        public override decimal? OutdoorAirPerPpeople
        {
            get { return base.OutdoorAirPerPpeople; }
            set
            {
                if (Equals(base.OutdoorAirPerPpeople, value)) return;
                base.OutdoorAirPerPpeople = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirPerRoom
        {
            get { return base.OutdoorAirPerRoom; }
            set
            {
                if (Equals(base.OutdoorAirPerRoom, value)) return;
                base.OutdoorAirPerRoom = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Filled from the group's VentilationCount by CopyIndoorConditionGroup.
        /// </summary>
        public override decimal? OutdoorAirTimes
        {
            get { return base.OutdoorAirTimes; }
            set
            {
                if (Equals(base.OutdoorAirTimes, value)) return;
                base.OutdoorAirTimes = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirPerRoomVentilation
        {
            get { return base.OutdoorAirPerRoomVentilation; }
            set
            {
                if (Equals(base.OutdoorAirPerRoomVentilation, value)) return;
                base.OutdoorAirPerRoomVentilation = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirRequired
        {
            get { return base.OutdoorAirRequired; }
            set
            {
                if (Equals(base.OutdoorAirRequired, value)) return;
                base.OutdoorAirRequired = value;
                NotifyPropertyChanged();
            }
        }

        public override bool OutdoorAirDesignIsDirect
        {
            get { return base.OutdoorAirDesignIsDirect; }
            set
            {
                if (Equals(base.OutdoorAirDesignIsDirect, value)) return;
                base.OutdoorAirDesignIsDirect = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirDesign
        {
            get { return base.OutdoorAirDesign; }
            set
            {
                if (Equals(base.OutdoorAirDesign, value)) return;
                base.OutdoorAirDesign = value;
                NotifyPropertyChanged();
            }
        }

        public override bool OutdoorAirIsCalc
        {
            get { return base.OutdoorAirIsCalc; }
            set
            {
                if (Equals(base.OutdoorAirIsCalc, value)) return;
                base.OutdoorAirIsCalc = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirSummerRate
        {
            get { return base.OutdoorAirSummerRate; }
            set
            {
                if (Equals(base.OutdoorAirSummerRate, value)) return;
                base.OutdoorAirSummerRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirWinterRate
        {
            get { return base.OutdoorAirWinterRate; }
            set
            {
                if (Equals(base.OutdoorAirWinterRate, value)) return;
                base.OutdoorAirWinterRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? OutdoorAirPassingRate
        {
            get { return base.OutdoorAirPassingRate; }
            set
            {
                if (Equals(base.OutdoorAirPassingRate, value)) return;
                base.OutdoorAirPassingRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? Humidification
        {
            get { return base.Humidification; }
            set
            {
                if (Equals(base.Humidification, value)) return;
                base.Humidification = value;
                NotifyPropertyChanged();
            }
        }

        public override AirconCalcType AirconCalcType
        {
            get { return base.AirconCalcType; }
            set
            {
                if (Equals(base.AirconCalcType, value)) return;
                base.AirconCalcType = value;
                NotifyPropertyChanged();
            }
        }

        public override CeilingTempCorrectionConditionType CeilingTempCorrectionCondition
        {
            get { return base.CeilingTempCorrectionCondition; }
            set
            {
                if (Equals(base.CeilingTempCorrectionCondition, value)) return;
                base.CeilingTempCorrectionCondition = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? CeilingTempCorrectionCoefDirectInput
        {
            get { return base.CeilingTempCorrectionCoefDirectInput; }
            set
            {
                if (Equals(base.CeilingTempCorrectionCoefDirectInput, value)) return;
                base.CeilingTempCorrectionCoefDirectInput = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? CeilingTempCorrectionCoefSearch
        {
            get { return base.CeilingTempCorrectionCoefSearch; }
            set
            {
                if (Equals(base.CeilingTempCorrectionCoefSearch, value)) return;
                base.CeilingTempCorrectionCoefSearch = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SHLoadCorrectionCoefSummarMargin
        {
            get { return base.SHLoadCorrectionCoefSummarMargin; }
            set
            {
                if (Equals(base.SHLoadCorrectionCoefSummarMargin, value)) return;
                base.SHLoadCorrectionCoefSummarMargin = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SHLoadCorrectionCoefWinterMargin
        {
            get { return base.SHLoadCorrectionCoefWinterMargin; }
            set
            {
                if (Equals(base.SHLoadCorrectionCoefWinterMargin, value)) return;
                base.SHLoadCorrectionCoefWinterMargin = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SHLoadCorrectionCoefSummarIntermittent
        {
            get { return base.SHLoadCorrectionCoefSummarIntermittent; }
            set
            {
                if (Equals(base.SHLoadCorrectionCoefSummarIntermittent, value)) return;
                base.SHLoadCorrectionCoefSummarIntermittent = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SHLoadCorrectionCoefWinterIntermittent
        {
            get { return base.SHLoadCorrectionCoefWinterIntermittent; }
            set
            {
                if (Equals(base.SHLoadCorrectionCoefWinterIntermittent, value)) return;
                base.SHLoadCorrectionCoefWinterIntermittent = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? SHLoadCorrectionCoefSummerFun
        {
            get { return base.SHLoadCorrectionCoefSummerFun; }
            set
            {
                if (Equals(base.SHLoadCorrectionCoefSummerFun, value)) return;
                base.SHLoadCorrectionCoefSummerFun = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// DirectionCoefs is a view over this CSV, so its bindings are told to re-read. Every
        /// DirectionCoefList write ends in this setter.
        /// </summary>
        public override string DirectionCoefCsv
        {
            get { return base.DirectionCoefCsv; }
            set
            {
                if (Equals(base.DirectionCoefCsv, value)) return;
                base.DirectionCoefCsv = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(DirectionCoefs));
            }
        }

        /// <summary>
        /// 方位別補正係数（方位係数グリッドの列順 = DirectionTypes の値順）
        /// </summary>
        [ScriptIgnore]
        public DirectionCoefList DirectionCoefs => new DirectionCoefList(this);

        /// <summary>
        /// ブラインド開閉条件グリッドの行見出し
        /// </summary>
        [ScriptIgnore]
        public string Hedder => Name;

        /// <summary>
        /// マスターの方位係数（区分ごと）のうち、方位に当たるもの。水平は陸屋根・最下階の床・ピロティ、
        /// S は南向、東と西の間の南側の方位は南東・南西向、そのほかの16方位は北・北東・北西・東・西向。
        /// 16方位でない方位（日影など）には係数なし。
        /// </summary>
        private static decimal? masterDirectionCoef(DirectionTypes direction)
        {
            // Chooses the master category through the switch. Directions not listed fall to the
            // default branch and are range-checked there.
            DirectionCoefType type;
            switch (direction)
            {
                case DirectionTypes.水平: type = DirectionCoefType.陸屋根_最下階の床_ピロティ; break;
                case DirectionTypes.S: type = DirectionCoefType.南向外壁; break;
                case DirectionTypes.ESE: case DirectionTypes.SE: case DirectionTypes.SSE:
                case DirectionTypes.SSW: case DirectionTypes.SW: case DirectionTypes.WSW:
                    type = DirectionCoefType.南東_南西向外壁; break;
                default:
                    // Compares enum values numerically: a direction outside N..NNW gets no
                    // coefficient and returns null.
                    if (direction < DirectionTypes.N || direction > DirectionTypes.NNW) return null;
                    type = DirectionCoefType.北_北東_北西_東_西向外壁; break;
            }
            // Looks the category up by ID in the master list. No matching entry gives null, which
            // DirectionCoefList stores as an empty slot.
            return BindManager.Get("").MasterData.DirectionCoefs.Find(x => x.ID == type)?.Value;
        }

        /// <summary>
        /// DirectionCoefCsv を方位の列番号で読み書きする（CSV は最小の方位値からの位置）
        /// </summary>
        public class DirectionCoefList
        {
            /// <summary>
            /// Sorted by underlying value, so directions[0] is the smallest value and column k
            /// means the k-th smallest direction.
            /// </summary>
            private static readonly DirectionTypes[] directions = (DirectionTypes[])Enum.GetValues(typeof(DirectionTypes));
            /// <summary>
            /// The row whose DirectionCoefCsv is read and written. The list keeps no values of its
            /// own, so the new instance made on each DirectionCoefs read sees current data.
            /// </summary>
            private readonly RoomDc room;

            public DirectionCoefList(RoomDc room)
            {
                this.room = room;
            }

            /// <summary>
            /// column runs from 0 to directions.Length - 1. A larger index throws
            /// IndexOutOfRangeException from the directions array.
            /// </summary>
            public decimal? this[int column]
            {
                get
                {
                    // Parses the whole CSV on each access.
                    var entries = Entries();
                    // The slot is the direction's value minus the smallest value. With consecutive
                    // values, column k is slot k; where values skip numbers, the skipped slots
                    // stay empty.
                    var text = entries[(int)directions[column] - (int)directions[0]];
                    // An empty slot reads as null. Any other text goes through decimal.Parse with
                    // the current culture, which throws FormatException for text it cannot read.
                    return text == "" ? null : new decimal?(decimal.Parse(text));
                }
                set
                {
                    var entries = Entries();
                    // null writes an empty slot, and the CSV is padded to the full slot count.
                    // With five consecutive values, "1.2,,0.9" with column 1 set to 1.1 becomes
                    // "1.2,1.1,0.9,,".
                    entries[(int)directions[column] - (int)directions[0]] = value?.ToString() ?? "";
                    // Goes through the DirectionCoefCsv setter, so the room notifies both
                    // DirectionCoefCsv and DirectionCoefs.
                    room.DirectionCoefCsv = string.Join(",", entries);
                }
            }

            private string[] Entries()
            {
                // One slot per value from the smallest to the largest direction.
                var entries = new string[(int)directions[directions.Length - 1] - (int)directions[0] + 1];
                // A null CSV splits to a single empty string, so every slot reads as empty. Stored
                // entries beyond the slot count are ignored and dropped on the next write.
                var stored = (room.DirectionCoefCsv ?? "").Split(',');
                for (int i = 0; i < entries.Length; i++)
                {
                    // Pads a short CSV with empty slots.
                    entries[i] = i < stored.Length ? stored[i] : "";
                }
                return entries;
            }
        }

        public override BlindOpenType BlindAt9OpenCloseType
        {
            get { return base.BlindAt9OpenCloseType; }
            set
            {
                if (Equals(base.BlindAt9OpenCloseType, value)) return;
                base.BlindAt9OpenCloseType = value;
                NotifyPropertyChanged();
            }
        }

        public override BlindOpenType BlindOtherAt9OpenCloseType
        {
            get { return base.BlindOtherAt9OpenCloseType; }
            set
            {
                if (Equals(base.BlindOtherAt9OpenCloseType, value)) return;
                base.BlindOtherAt9OpenCloseType = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? BlindSolarHeatValue
        {
            get { return base.BlindSolarHeatValue; }
            set
            {
                if (Equals(base.BlindSolarHeatValue, value)) return;
                base.BlindSolarHeatValue = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored as given; none of the winter internal-load rates below is recalculated in this
        /// class.
        /// </summary>
        public override bool WinterInnerIsCalc
        {
            get { return base.WinterInnerIsCalc; }
            set
            {
                if (Equals(base.WinterInnerIsCalc, value)) return;
                base.WinterInnerIsCalc = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterInnerLightingLoadRate
        {
            get { return base.WinterInnerLightingLoadRate; }
            set
            {
                if (Equals(base.WinterInnerLightingLoadRate, value)) return;
                base.WinterInnerLightingLoadRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterInnerHumanLoadRate
        {
            get { return base.WinterInnerHumanLoadRate; }
            set
            {
                if (Equals(base.WinterInnerHumanLoadRate, value)) return;
                base.WinterInnerHumanLoadRate = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterInnerOtherLoadAppliance
        {
            get { return base.WinterInnerOtherLoadAppliance; }
            set
            {
                if (Equals(base.WinterInnerOtherLoadAppliance, value)) return;
                base.WinterInnerOtherLoadAppliance = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? WinterInnerOtherLoadOther
        {
            get { return base.WinterInnerOtherLoadOther; }
            set
            {
                if (Equals(base.WinterInnerOtherLoadOther, value)) return;
                base.WinterInnerOtherLoadOther = value;
                NotifyPropertyChanged();
            }
        }

        public override LoadValueMinusType MinusTypeSummer
        {
            get { return base.MinusTypeSummer; }
            set
            {
                if (Equals(base.MinusTypeSummer, value)) return;
                base.MinusTypeSummer = value;
                NotifyPropertyChanged();
            }
        }

        public override LoadValueMinusType MinusTypeWinter
        {
            get { return base.MinusTypeWinter; }
            set
            {
                if (Equals(base.MinusTypeWinter, value)) return;
                base.MinusTypeWinter = value;
                NotifyPropertyChanged();
            }
        }

        public override bool AllTimeAirconIsCalc
        {
            get { return base.AllTimeAirconIsCalc; }
            set
            {
                if (Equals(base.AllTimeAirconIsCalc, value)) return;
                base.AllTimeAirconIsCalc = value;
                NotifyPropertyChanged();
            }
        }

        public override bool HumidificationIsCalc
        {
            get { return base.HumidificationIsCalc; }
            set
            {
                if (Equals(base.HumidificationIsCalc, value)) return;
                base.HumidificationIsCalc = value;
                NotifyPropertyChanged();
            }
        }

        public override decimal? HumidificationShRate
        {
            get { return base.HumidificationShRate; }
            set
            {
                if (Equals(base.HumidificationShRate, value)) return;
                base.HumidificationShRate = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Free text, stored and notified only.
        /// </summary>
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

        public override RoomLoadTotalType RoomLoadTotalCategory
        {
            get { return base.RoomLoadTotalCategory; }
            set
            {
                if (Equals(base.RoomLoadTotalCategory, value)) return;
                base.RoomLoadTotalCategory = value;
                NotifyPropertyChanged();
            }
        }

        public override string OtherTotalDirections
        {
            get { return base.OtherTotalDirections; }
            set
            {
                if (Equals(base.OtherTotalDirections, value)) return;
                base.OtherTotalDirections = value;
                NotifyPropertyChanged();
            }
        }

        public override Nullable<decimal> Area
        {
            get { return base.Area; }
            set
            {
                if (Equals(base.Area, value)) return;
                base.Area = value;
                NotifyPropertyChanged();
                // Volume depends on Area, so it is recomputed while checks are on. During loading
                // the stored Volume is kept.
                if (RoomRegist.DoCheck) recalcVolume();
            }
        }

        public override Nullable<decimal> CeilingHeight
        {
            get { return base.CeilingHeight; }
            set
            {
                if (Equals(base.CeilingHeight, value)) return;
                base.CeilingHeight = value;
                NotifyPropertyChanged();
                // Same Volume recalculation as for Area.
                if (RoomRegist.DoCheck) recalcVolume();
            }
        }

        public override Nullable<decimal> Volume
        {
            get { return base.Volume; }
            set
            {
                if (Equals(base.Volume, value)) return;
                base.Volume = value;
                // Set by recalcVolume or directly. It never feeds back into Area or CeilingHeight.
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region 再計算

        /// <summary>
        /// 容積 = 面積 × 天井高（どちらかが未入力なら空）
        /// </summary>
        private void recalcVolume()
        {
            // Example: Area 20 and CeilingHeight 2.7 give Volume 54.0. Clearing either value sets
            // Volume to null, which still notifies through the Volume setter.
            Volume = (Area.HasValue && CeilingHeight.HasValue) ? Area.Value * CeilingHeight.Value : (decimal?)null;
        }

        /// <summary>
        /// 乾球温度と相対湿度から絶対湿度と比エンタルピーを求める（どちらかが未入力なら何もしない）
        /// </summary>
        private void recalcXAndH(SeasonType season)
        {
            // SeasonType.夏期 reads the Summer inputs; any other season reads the Winter ones.
            decimal? db = season == SeasonType.夏期 ? IndoorConditionSummerDB : IndoorConditionWinterDB;
            decimal? rh = season == SeasonType.夏期 ? IndoorConditionSummerRH : IndoorConditionWinterRH;
            // With one input missing, X and H keep their previous values rather than being
            // cleared.
            if (!db.HasValue || !rh.HasValue) return;

            decimal? x = null;
            decimal? h = null;
            // The results come back through the ref parameters. They are assigned through the
            // setters, so bindings see the new X and H.
            Model.Logic.Calc.HeatCalcClass.CalcAirTempXAndH(db, rh, ref x, ref h);
            if (season == SeasonType.夏期)
            {
                IndoorConditionSummerX = x;
                IndoorConditionSummerH = h;
            }
            else
            {
                IndoorConditionWinterX = x;
                IndoorConditionWinterH = h;
            }
        }

        #endregion

        #region 屋内データのコピー

        /// <summary>
        /// 室内条件グループ（室用途）の値を室へコピーする
        /// </summary>
        public void CopyIndoorConditionGroup(IndoorConditionGroupDc group)
        {
            // A null group copies nothing. Values go through the setters, so with checks on the DB
            // and RH assignments recompute X and H, and the lighting value also notifies
            // PowerConsumptionPerSquareMeter.
            if (group == null) return;
            IndoorConditionGroupID = group.ID;
            IndoorConditionSummerDB = group.SummerDB;
            IndoorConditionSummerRH = group.SummerRH;
            IndoorConditionWinterDB = group.WinterDB;
            IndoorConditionWinterRH = group.WinterRH;
            LightingLoadPowerConsumptionPerSquareMeter = group.LightingLoadPerArea;
            HumanLoadPeopleDensity = group.HumanDencity;
            HumanLoadPeopleCount = group.HumanCount;
            HumanLoadSH = group.HumanLoadSH;
            HumanLoadLH = group.HumanLoadLH;
            OtherLoadOAPowerConsumption = group.OtherInnerHeatOAPowerConsumptionPerArea;
            OtherLoadOALoadRate = group.OtherInnerHeatOALoadRate;
            OutdoorAirPerPpeople = group.OutdoorAirVolumePerPerson;
            OutdoorAirTimes = group.VentilationCount;
        }

        /// <summary>
        /// 室内条件（温湿度）の値を室へコピーする
        /// </summary>
        public void CopyIndoorCondition(IndoorConditionDc indoor)
        {
            if (indoor == null) return;
            // Order matters: DB and RH are set first and, with checks on, recompute X and H. The
            // source row's H and X copied next then overwrite those results.
            IndoorConditionRoomID = indoor.ID;
            IndoorConditionSummerDB = indoor.SummerDB;
            IndoorConditionSummerRH = indoor.SummerRH;
            IndoorConditionSummerH = indoor.SummerH;
            IndoorConditionSummerX = indoor.SummerX;
            IndoorConditionWinterDB = indoor.WinterDB;
            IndoorConditionWinterRH = indoor.WinterRH;
            IndoorConditionWinterH = indoor.WinterH;
            IndoorConditionWinterX = indoor.WinterX;
        }

        /// <summary>
        /// 照明器具の消費電力を室へコピーする（照明の形式に合う消費電力を使う）
        /// </summary>
        public void CopyLightingPowerConsumption(LightingPowerConsumptionDc lighting)
        {
            if (lighting == null) return;
            LightingLoadRoomID = lighting.ID;
            LightingLoadStandardIllumination = lighting.StandardIllumination;
            // With no lighting type set, only the ID and standard illumination are copied. A type
            // not handled in the switch also leaves LightingLoadPowerConsumption unchanged.
            if (LightingLoadType != null)
            {
                switch (LightingLoadType.Value)
                {
                    case Model.LightingLoadType.下面開放形:
                        LightingLoadPowerConsumption = lighting.FluorescentUnderOpenPowerConsumption;
                        break;
                    case Model.LightingLoadType.ルーバー有:
                        LightingLoadPowerConsumption = lighting.FluorescentLouverPowerConsumption;
                        break;
                    case Model.LightingLoadType.アクリルカバー有:
                        LightingLoadPowerConsumption = lighting.FluorescentAcrylicCoverPowerConsumption;
                        break;
                    case Model.LightingLoadType.LED下面開放形:
                        LightingLoadPowerConsumption = lighting.LedUnderOpenPowerConsumption;
                        break;
                    case Model.LightingLoadType.LEDルーバー有:
                        LightingLoadPowerConsumption = lighting.LedLouverPowerConsumption;
                        break;
                }
            }
        }

        /// <summary>
        /// 人体発熱量を室へコピーする
        /// </summary>
        public void CopyHumanCalorificValue(HumanCalorificValueDc human)
        {
            // A null row copies nothing. Density and count are copied as given, with no
            // recomputation here.
            if (human == null) return;
            HumanLoadRoomID = human.ID;
            HumanLoadPeopleDensity = human.PeopleDensity;
            HumanLoadPeopleCount = human.PeopleCount;
            HumanLoadSH = human.SH;
            HumanLoadLH = human.LH;
        }

        /// <summary>
        /// 事務機器の消費電力を室へコピーする
        /// </summary>
        public void CopyOfficeMachinePowerConsumption(OfficeMachinePowerConsumptionDc office)
        {
            // Only the ID and OA consumption are copied; OtherLoadOALoadRate keeps its value.
            if (office == null) return;
            OtherLoadRoomID = office.ID;
            OtherLoadOAPowerConsumption = office.PowerConsumption;
        }

        #endregion

        #region すきま風

        /// <summary>
        /// 室の窓サッシのすきま風風量の合計（計算対象の窓のみ）
        /// </summary>
        /// <param name="roomID">室ID</param>
        /// <param name="season">季節</param>
        public static int GetSashDraftVolume(int roomID, SeasonType season)
        {
            // Looks the room up in the page's room list by ID. A missing room or structure list
            // gives 0.
            var room = BindManager.Get("").PageData?.RoomRegist?.Room?.RoomItemSource?.Find(x => x.ID == roomID);
            if (room == null || room.StructureItemsSource == null) return 0;

            // Counts only window-glass structures keyed to this room that are enabled and whose
            // CalcCategory is true for the season. A null air volume counts as 0.
            decimal total = room.StructureItemsSource
                .Where(x => x.RoomID == roomID
                    && x.StructureType == ComponentTypes.窓ガラス
                    && x.IsEnabled
                    && x.CalcCategory(season))
                .Sum(x => x.AirVolume(season).GetValueOrDefault(decimal.Zero));
            // Rounds half away from zero before the int cast: 12.5 becomes 13 and 12.4 becomes 12.
            return (int)Math.Round(total, MidpointRounding.AwayFromZero);
        }

        #endregion
    }
}
