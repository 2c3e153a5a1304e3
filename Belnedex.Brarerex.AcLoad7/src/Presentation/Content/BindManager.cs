/*
 * Moves data both ways between the loaded load-calculation document (DocData, read alongside
 * MasterData and UserData from the base DocumentManager) and the screen view models held in
 * PageData. TryLoad calls the base loader and merges user settings (for a new document) and master
 * rows into DocData. SetPageData then builds every page's view model from that merged data.
 * TrySave and TrySaveWithoutSettings first call SetDocData, which rebuilds DocData from the view
 * models and reruns the load calculations before the base class writes the file. Both directions
 * also call static members of RoomRegist, ZoneRegist and RoomListDc, so their effect depends on
 * state shared outside this instance.
 */
using System;
using System.Collections.Generic;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
using AlriDex.Common;
using AlriDex.WPF;
using EtdDistrict = Belnedex.Brarerex.AcLoad7.Model.Entity.EtdDistrict;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue;
using Belnedex.Brarerex.AcLoad7.Common;
using System.Linq;
using System.Collections.ObjectModel;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Reflection;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    /// <summary>
    /// Document manager that owns the page view models and keeps them and DocData in step at load
    /// and save time; each instance is kept in the static BindManagers registry under its id.
    /// </summary>
    public class 
        
        

        BindManager : DocumentManager
    {
        /// <summary>
        /// 画面項目データ
        /// </summary>
        public PageDataContextContainer PageData { get; set; } = new PageDataContextContainer();

        /// <summary>
        /// 読込/保存処理時のイベント
        /// </summary>
        public EventHandler OnFileLoading;
        /// <summary>
        /// Raised after a successful load, once PageData has been rebuilt; like OnFileLoading, the
        /// sender is the path passed to TryLoad (empty for a new document) and the event args are
        /// null.
        /// </summary>
        public EventHandler OnFileLoaded;

        /// <summary>
        /// Registry of managers keyed by id; the constructor writes into it, so a second manager
        /// created with the same id replaces the earlier entry, and nothing in this class removes
        /// entries.
        /// </summary>
        public static Dictionary<string , BindManager> BindManagers = new Dictionary<string , BindManager>();

        /// <summary>
        /// Logger named after the declaring type, used for the start and end log lines of
        /// SetPageData and SetDocData.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// The id defaults to the empty string, which is also Get's default key, so the default
        /// manager can be fetched with a bare Get().
        /// </summary>
        public BindManager(string id = "") : base(id)
        {
            Id = id;
            // Registers the new instance under this Id, or replaces whatever was registered there
            // before.
            BindManagers[Id] = this;
        }

        public static BindManager Get(string id = "")
        {
            // Returns null instead of throwing when no manager has been created with the id.
            if (!BindManagers.ContainsKey(id)) return null;
            return BindManagers[id];
        } 

        /// <summary>
        /// OnFileLoading is raised before the base load, and OnFileLoaded only when the load
        /// succeeds, so a failed load raises the first event without the second. An empty path is
        /// the new-document case.
        /// </summary>
        public override bool TryLoad(string documentDataPath = "")
        {
            OnFileLoading?.Invoke(documentDataPath , null);
            var res = base.TryLoad(documentDataPath);
            if (res)
            {
                // 新規物件はユーザー設定とこのプログラムのバージョンから始める
                if (string.IsNullOrEmpty(documentDataPath))
                {
                    CopyAlmData.CopyUserToDoc(UserData, DocData);
                    DocData.Information.ProgramVersion = Constant.ProgramVersion;
                }
                // マスターデータを物件へ（保存時に除かれたマスター行も戻す）
                CopyAlmData.CopyConstToDoc(MasterData, DocData);
                // PageData is rebuilt only after DocData holds the merged user and master data,
                // because SetPageData reads DocData, MasterData and UserData together.
                this.SetPageData();
                OnFileLoaded?.Invoke(documentDataPath , null);
                // Forces a collection after the previous view models have been replaced by the
                // ones SetPageData just built.
                GC.Collect();
            }
            // Returns the base loader's result unchanged; on failure SetPageData is not run and
            // PageData keeps its earlier contents.
            return res;
        }

        /// <summary>
        /// Pushes the view-model state into a newly built DocData before the base class writes it.
        /// SetDocData runs even if the base save then fails, so DocData is replaced either way.
        /// </summary>
        public override bool TrySave(string documentDataPath = "")
        {
            // Save mode keeps every named room and stores cloned RoomStructure objects rather than
            // the view-model rows.
            this.SetDocData(ProsessMode.Save , documentDataPath);
            
            var res = base.TrySave(documentDataPath);

            // The saved notification is sent only when the base save reports success.
            if (res) SaveStateNotifier.Instance.NotifySaved();

            return res;
        }
        /// <summary>
        /// Same sequence as TrySave, but ends in the base TrySaveWithoutSettings.
        /// </summary>
        public override bool TrySaveWithoutSettings(string documentDataPath = "")
        {
            this.SetDocData(ProsessMode.Save , documentDataPath);

            var res = base.TrySaveWithoutSettings(documentDataPath);

            if (res) SaveStateNotifier.Instance.NotifySaved();

            return res;
        }

        #region Model⇔ViewModel

        /// <summary>
        /// Docモデルから画面データ(ViewModel)へ設定
        /// </summary>
        public void SetPageData()
        {
            // Fills the pages in order: design condition, district tables, indoor data, glass and
            // structures, rooms, zones and then the load check. Room rows are in place before
            // ZoneRegist.CopyRoomRegist is called and before zone IDs are written back onto them.
            logger.LogInformation(LogUtility.GetStartLog());
            // 物件データを画面データへ写す間は読込中（入力時の初期化を止める）
            var windowManager = WindowManager.Get();
            // Sets the DataLoadingCore bit with |= so other status bits are kept; it is cleared
            // with &= ~ at the end. Without a window manager the method still runs, just without
            // the flag.
            if (windowManager != null) windowManager.Status |= WindowStatus.DataLoadingCore;

            // 設計条件
            PageData.DesignCondition = new DesignCondition.DesignCondition();
            // The page gets the CopyInstance result of BuildingInfo, and SetDocData later writes
            // the page's Property back into the new document.
            PageData.DesignCondition.Property = DocData.BuildingInfo.CopyInstance<PropertyDc>();
            // 地域
            PageData.DistrictData = new DistrictData.DistrictData(UserData);
            // 設計地域
            if (DocData.DesignDistrict != null)
                PageData.DistrictData.DesignDistrict = DocData.DesignDistrict.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict>();
            else
                PageData.DistrictData.DesignDistrict = new Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict();

            // Each district choice list is the CopyInstance result of the master list with the
            // user rows appended, so master rows always come before user rows.
            var designDistrictItemSource = MasterData.DesignDistricts.CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict>>();
            designDistrictItemSource.AddRange(UserData.DesignDistricts);

            PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource = new ObservableCollection<Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict>(designDistrictItemSource);
            // Unlike the other selected items, this one is DocData.DesignDistrict itself rather
            // than a CopyInstance result. It is null when the document has no design district,
            // even though DesignDistrict above was given a new instance in that case.
            PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = DocData.DesignDistrict;

            // 外気条件
            var outdoorConditionItemSource = MasterData.OutdoorConditions.CopyInstance<List<OutdoorCondition>>();
            outdoorConditionItemSource.AddRange(UserData.OutdoorConditions);

            PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource = new ObservableCollection<OutdoorCondition>(outdoorConditionItemSource);
            // The selected item is built from the document's own outdoor condition rather than
            // picked from the list just built.
            PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = DocData.OutdoorCondition.CopyInstance<OutdoorCondition>();

            // ガラス面日射熱取得率
            var glassSurfaceSolarHeatDistrictItemSource = MasterData.GlassSurfaceSolarHeatDistricts.CopyInstance<List<GlassSurfaceSolarHeatDistrict>>();
            glassSurfaceSolarHeatDistrictItemSource.AddRange(UserData.GlassSurfaceSolarHeatDistricts);

            PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource = new ObservableCollection<GlassSurfaceSolarHeatDistrict>(glassSurfaceSolarHeatDistrictItemSource);
            PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = DocData.GlassSurfaceSolarHeatDistrict.CopyInstance<GlassSurfaceSolarHeatDistrict>();

            // 高度別直達日射量
            var sunAngleDistrictItemSource = MasterData.SunAngleDistricts.CopyInstance<List<SunAngleDistrict>>();
            sunAngleDistrictItemSource.AddRange(UserData.SunAngleDistricts);

            PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource = new ObservableCollection<SunAngleDistrict>(sunAngleDistrictItemSource);
            PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = DocData.SunAngleDistrict.CopyInstance<SunAngleDistrict>();

            // 見かけの太陽高度別直達日射量
            var apparentSunAngleDistrictItemSource = MasterData.ApparentSunAngleDistricts.CopyInstance<List<ApparentSunAngleDistrict>>();
            apparentSunAngleDistrictItemSource.AddRange(UserData.ApparentSunAngleDistricts);

            PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictItemsSource = new ObservableCollection<ApparentSunAngleDistrict>(apparentSunAngleDistrictItemSource);
            PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem = DocData.ApparentSunAngleDistrict.CopyInstance<ApparentSunAngleDistrict>();

            // 相当外気温
            var etdDistrictItemSource = MasterData.EtdDistricts.CopyInstance<List<EtdDistrict>>();
            etdDistrictItemSource.AddRange(UserData.EtdDistricts);

            PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource = new ObservableCollection<EtdDistrict>(etdDistrictItemSource);
            PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = DocData.EtdDistrict.CopyInstance<EtdDistrict>();

            // 地中温度
            var undergroundTemperatureItemSource = MasterData.UndergroundTemps.CopyInstance<List<UndergroundTemperature>>();
            undergroundTemperatureItemSource.AddRange(UserData.UndergroundTemps);

            PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource = new ObservableCollection<UndergroundTemperature>(undergroundTemperatureItemSource);
            PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = DocData.UndergroundTemp.CopyInstance<UndergroundTemperature>();

            // 10.外気条件
            var outdoorConditionDcItemSource = MasterData.OutdoorConditions.CopyInstance<List<OutdoorCondition>>();
            outdoorConditionDcItemSource.AddRange(UserData.OutdoorConditions);
            // Same master-then-user merge as above, stored as plain Lists for the
            // outdoor-condition detail page rather than as an ObservableCollection.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList 
                = new List<OutdoorCondition>(outdoorConditionDcItemSource);
            var outdoorConditionByTimeDcItemSource = MasterData.OutdoorConditionsByTime.CopyInstance<List<OutdoorConditionByTime>>();
            outdoorConditionByTimeDcItemSource.AddRange(UserData.OutdoorConditionsByTime);
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList
                    = new List<OutdoorConditionByTime>(outdoorConditionByTimeDcItemSource);
            // The grid receives a row built from the document's outdoor condition; SetDocData
            // later reads the values back from the first row of this collection.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.Add(DocData.OutdoorCondition.CopyInstance<OutdoorConditionGridDc>());
            // Hourly rows are built by GetOutdoorConditionByTimeDc from the document's by-time
            // list; SetDocData converts them back with setOutdoorConditionByTime.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource
                    = PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(DocData.OutdoorConditionsByTime);

            // 11.ガラス面日射熱取得
            var glassSurfaceSolarHeatItemSource = MasterData.GlassSurfaceSolarHeats.CopyInstance<List<GlassSurfaceSolarHeat>>();
            glassSurfaceSolarHeatItemSource.AddRange(UserData.GlassSurfaceSolarHeats);
            PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource
                = new List<GlassSurfaceSolarHeat>(glassSurfaceSolarHeatItemSource);
            // intCount pairs the n-th document row with the n-th view-model row.
            // GlassSurfaceSolarHeatDcItemsSource must already hold at least as many rows as
            // DocData.GlassSurfaceSolarHeats, or the indexer throws. Rows past the document's
            // count are left as the view model created them.
            int intCount = 0;
            DocData.GlassSurfaceSolarHeats.ForEach(item
                => item.OverrideDifferentValueProperty(
                    PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[intCount++]));

            // 12.高度別直達日射量
            var sunAngleItemSource = MasterData.SunAngles.CopyInstance<List<SunAngle>>();
            sunAngleItemSource.AddRange(UserData.SunAngles);
            PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource
                = new List<SunAngle>(sunAngleItemSource);
            // Reset so the pairing starts again at row 0; SunAngleDcItemsSource needs at least as
            // many rows as DocData.SunAngles.
            intCount = 0;
            DocData.SunAngles.ForEach(item
                    => item.OverrideDifferentValueProperty(
                        PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[intCount++]));

            // 13.見かけの太陽高度別直達日射量
            var apparentSunAngleItemSource = MasterData.ApparentSunAngles.CopyInstance<List<ApparentSunAngle>>();
            apparentSunAngleItemSource.AddRange(UserData.ApparentSunAngles);
            PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleItemsSource
                    = new List<ApparentSunAngle>(apparentSunAngleItemSource);
            // Same index pairing for the apparent sun-angle rows, with the same row-count
            // precondition.
            intCount = 0;
            DocData.ApparentSunAngles.ForEach(item
                    => item.OverrideDifferentValueProperty(
                        PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource[intCount++]));

            // 15.相当外気温
            var etdItemSource = MasterData.Etds.CopyInstance<List<Etd>>();
            etdItemSource.AddRange(UserData.Etds);
            PageData.DistrictData.ETDDc.EtdItemsSource
                    = new List<Etd>(etdItemSource);
            // Each document ETD row is written onto the view-model row at the same index, and its
            // Direction and WallType are filled from the header strings when still unset. Example:
            // with 3 document rows and 5 view-model rows, rows 0–2 are handled here and rows 3–4
            // by the loop below.
            intCount = 0;
            foreach (Etd etd in DocData.Etds)
            {
                // Done once, and only when the document has at least one ETD row; with none,
                // SelectedRoomTemp keeps the value DistrictData gave it, which SetDocData passes
                // to LoadValuesAtRoomClass.
                if (intCount == 0)
                { PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp = new EnumValueNameDc<ETDRoomTempType>() { Value = DocData.ReadETDRoomTempType() }; }

                etd.OverrideDifferentValueProperty(
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount]);

                //Enumへ変換
                if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].Direction == DirectionTypes.なし)
                {
                    // When Direction is still なし it is parsed from HeddDirection by enum member
                    // name; a null or non-matching string makes Enum.Parse throw, the exception
                    // goes to DebugException, and Direction stays なし.
                    try
                    {
                        DirectionTypes etdDirection
                            = (DirectionTypes)Enum.Parse(typeof(DirectionTypes), PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddDirection);
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].Direction = etdDirection;
                    }
                    catch (Exception ex)
                    {
                        ex.DebugException();
                    }
                }
                // An unset WallType is recovered by comparing HeddType with the display names
                // Constant.ETDWallTypeName returns for Ⅱ to Ⅵ; a HeddType matching none of them
                // leaves WallType at Null.
                if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType == ETDWallType.Null)
                {
                    if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddType == Constant.ETDWallTypeName(ETDWallType.Ⅱ))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType = ETDWallType.Ⅱ;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddType == Constant.ETDWallTypeName(ETDWallType.Ⅲ))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType = ETDWallType.Ⅲ;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddType == Constant.ETDWallTypeName(ETDWallType.Ⅳ))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType = ETDWallType.Ⅳ;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddType == Constant.ETDWallTypeName(ETDWallType.Ⅴ))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType = ETDWallType.Ⅴ;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].HeddType == Constant.ETDWallTypeName(ETDWallType.Ⅵ))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount].WallType = ETDWallType.Ⅵ;
                    }
                }

                intCount++;
            }

            //足らない部分を設定
            for (int i = intCount; i < PageData.DistrictData.ETDDc.EtdDcItemsSource.Count; i++)
            {
                // Rows beyond the document's rows take the DistrictID of the last document row
                // (row 2 in the 3-row example). With no document rows, intCount is 0 and
                // DistrictID is left unchanged.
                if (intCount > 0)
                {
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].DistrictID = PageData.DistrictData.ETDDc.EtdDcItemsSource[intCount - 1].DistrictID;
                }

                // Here Direction is parsed from HeddDirection by member name whatever its current
                // value; parse failures are only logged.
                try
                {
                    DirectionTypes etdDirection
                        = (DirectionTypes)Enum.Parse(typeof(DirectionTypes), PageData.DistrictData.ETDDc.EtdDcItemsSource[i].HeddDirection);
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].Direction = etdDirection;
                }
                catch (Exception ex)
                {
                    ex.DebugException();
                }

                // Unlike the document rows above, WallType here is parsed from HeddType as an enum
                // member name, not matched against ETDWallTypeName. HeddType must spell a member
                // name for this to succeed; otherwise the failure is logged and WallType keeps its
                // previous value.
                try
                {
                    ETDWallType etdWallType
                        = (ETDWallType)Enum.Parse(typeof(ETDWallType), PageData.DistrictData.ETDDc.EtdDcItemsSource[i].HeddType);
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].WallType = etdWallType;
                }
                catch (Exception ex)
                {
                    ex.DebugException();
                }
            }

            // 16.地中温度
            var undergroundTempItemSource = MasterData.UndergroundTemps.CopyInstance<List<UndergroundTemperature>>();
            undergroundTempItemSource.AddRange(UserData.UndergroundTemps);
            PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource
                = new List<UndergroundTemperature>(undergroundTempItemSource);
            // Only the first view-model row receives the document's single underground
            // temperature; SetDocData reads it back from index 0, so that row must exist.
            DocData.UndergroundTemp.OverrideDifferentValueProperty(
                PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[0]);

            // 3.室内条件
            PageData.IndoorData = new IndoorData.IndoorData();
            PageData.IndoorData.IndoorConditionItemsSource
                = DocData.IndoorConditions.CopyInstance<List<IndoorConditionDc>>();
            // Each indoor list is the document's rows padded with new rows up to the master count
            // plus Constant.MaxIndoorConditionAddCount. Example: 12 master rows, an add count of 8
            // and 15 document rows give 5 new rows (20 in total). A document longer than the limit
            // is kept whole and gets no padding.
            int maxCount = MasterData.IndoorConditions.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.IndoorConditionItemsSource.Count; i < maxCount; i++)
            {
                PageData.IndoorData.IndoorConditionItemsSource.Add(new IndoorConditionDc());
            }
            // The remaining four indoor lists follow the same copy-then-pad rule, each measured
            // against its own master list count.
            PageData.IndoorData.LightingPowerConsumptionItemsSource
                = DocData.LightingPowerConsumptions.CopyInstance<List<LightingPowerConsumptionDc>>();
            maxCount = MasterData.LightingPowerConsumptions.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.LightingPowerConsumptionItemsSource.Count; i < maxCount; i++)
            {
                PageData.IndoorData.LightingPowerConsumptionItemsSource.Add(new LightingPowerConsumptionDc());
            }
            PageData.IndoorData.HumanCalorificValueItemsSource
                = DocData.HumanCalorificValues.CopyInstance<List<HumanCalorificValueDc>>();
            maxCount = MasterData.HumanCalorificValues.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.HumanCalorificValueItemsSource.Count; i < maxCount; i++)
            {
                PageData.IndoorData.HumanCalorificValueItemsSource.Add(new HumanCalorificValueDc());
            }
            PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource
                = DocData.OfficeMachinePowerConsumptions.CopyInstance<List<OfficeMachinePowerConsumptionDc>>();
            maxCount = MasterData.OfficeMachinePowerConsumptions.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource.Count; i < maxCount; i++)
            {
                PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource.Add(new OfficeMachinePowerConsumptionDc());
            }
            PageData.IndoorData.NonAirconRoomItemsSource
                = DocData.NonAirconNextRoomTemps.CopyInstance<List<NonAirconRoomDc>>();
            maxCount = MasterData.NonAirconNextRoomTemps.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.NonAirconRoomItemsSource.Count; i < maxCount; i++)
            {
                PageData.IndoorData.NonAirconRoomItemsSource.Add(new NonAirconRoomDc());
            }

            // Groups are copied only when the document has them, and the pad limit is the
            // document's own group count rather than a master count. When the document has none,
            // IndoorConditionGroupItemsSource stays as IndoorData created it.
            if (DocData.IndoorConditionGroup != null)
            {
                PageData.IndoorData.IndoorConditionGroupItemsSource
                        = DocData.IndoorConditionGroup.CopyInstance<List<IndoorConditionGroupDc>>();
                maxCount = DocData.IndoorConditionGroup.Count;
                for (int i = PageData.IndoorData.IndoorConditionGroupItemsSource.Count; i < maxCount; i++)
                {
                    PageData.IndoorData.IndoorConditionGroupItemsSource.Add(new IndoorConditionGroupDc());
                }
            }
            // 4.ガラス・部位構造登録

            // 構造登録
            PageData.GlassStructure = new GlassStructure.GlassStructure();

            // 最大行数
            maxCount = Constant.MaxStructureCount;
            // 窓庇の名前の設定
            var wfls = DocData.WindowRoofs;
            // Window-roof names come from the document when it has any and otherwise start empty;
            // either way they are padded with new rows to Constant.MaxStructureCount.
            if (wfls != null && wfls.Count > 0)
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource
                    = wfls.CopyInstance<List<WindowRoofSymbolNameDc>>();
            }
            else
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource = new List<WindowRoofSymbolNameDc>();
            }
            for (int i = PageData.GlassStructure.WindowRoof.NameListItemSource.Count; i < maxCount; i++)
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource.Add(new WindowRoofSymbolNameDc());
            }

            // The glass and wall structure pages are filled by GlassStructure.CopyDocData from the
            // document's structures and structure materials.
            PageData.GlassStructure.CopyDocData(DocData.Structures, DocData.StructureMaterials, true);

            // 室一覧
            PageData.RoomRegist = new RoomRegist.RoomRegist();
            var docRooms = DocData.Rooms;

            // The static RoomRegist.DoCheck flag is switched off while the room rows are created
            // from the document, then restored to its prior value, so whatever it gates does not
            // run during that copy.
            var doCheck = RoomRegist.RoomRegist.DoCheck;
            RoomRegist.RoomRegist.DoCheck = false;
            PageData.RoomRegist.Room.RoomItemSource
                = docRooms.CopyInstance<List<RoomDc>>(false);
            RoomRegist.RoomRegist.DoCheck = doCheck;

            foreach (var room in PageData.RoomRegist.Room.RoomItemSource)
            {

                // Structure rows on the copied room are discarded and rebuilt from
                // DocData.RoomStructures filtered by this room's ID, in document order.
                room.StructureItemsSource.Clear();
                #region モデルの値をViewModelへ_構造一覧
                foreach (RoomStructure structure in DocData.RoomStructures.FindAll(str=>str.RoomID == room.ID))
                {
                    // NonAirconNextRoomID is assigned explicitly after the copy; GlassArea is
                    // taken from the document only when DataManagementSys.IsStartFrom is set,
                    // otherwise the copied value stands.
                    var str = structure.CopyInstance<StructureDc>(false);
                    //部位面積を再設定する（前回入力在り以外の条件を入れる）
                    str.NonAirconNextRoomID = structure.NonAirconNextRoomID;
                    if (DataManagementSys.IsStartFrom)
                    {
                        str.GlassArea = structure.GlassArea;
                    }
                    
                    room.StructureItemsSource.Add(str);
                }
                //部位リストのNullを付け加える
                if (!DataManagementSys.IsInputLock)
                {
                    // When input is not locked, each room gets new structure rows bound to its ID,
                    // up to Constant.MaxRoomStructureCount; a locked document shows only its real
                    // rows.
                    maxCount = Constant.MaxRoomStructureCount;
                    for (int cnt = room.StructureItemsSource.Count; cnt < maxCount; cnt++)
                    {
                        room.StructureItemsSource.Add(new StructureDc(room.ID));
                    }
                }
                #endregion
            }

            //室数が最大室数未満だった場合に、空の室を登録する（部位リストも作成）
            //上限まで作成すると、Gridの描画が異常に長引いてしまうため、既定の行数までにする。
            if (docRooms.Count < Constant.MaxRoomCount && !DataManagementSys.IsInputLock)
            {
                // With fewer rooms than Constant.DefaultRoomRowCount, rooms are padded up to that
                // count, each new room with a full set of structure rows; otherwise, while still
                // under MaxRoomCount, exactly one new room is added. Example: a default of 30 and
                // 12 rooms gives 18 new rooms, and 40 rooms gives one. Nothing is added when input
                // is locked or the room limit is reached.
                if (docRooms.Count < Constant.DefaultRoomRowCount)
                {
                    for (int roomCount = docRooms.Count; roomCount < Constant.DefaultRoomRowCount; roomCount++)
                    {
                        PageData.RoomRegist.Room.RoomItemSource.Add(new RoomDc());

                        var roomItemSource = PageData.RoomRegist.Room.RoomItemSource;

                        for (int strCount = 0; strCount < Constant.MaxRoomStructureCount; strCount++)
                        {
                            // Indexing by roomCount relies on RoomItemSource having exactly
                            // docRooms.Count rows before padding, so index roomCount is the room
                            // just added.
                            PageData.RoomRegist.Room.RoomItemSource[roomCount].StructureItemsSource.Add(new StructureDc(roomItemSource[roomCount].ID));
                        }
                    }
                }
                else
                {
                    PageData.RoomRegist.Room.RoomItemSource.Add(new RoomDc());

                    var roomItemSource = PageData.RoomRegist.Room.RoomItemSource;

                    for (int strCount = 0; strCount < Constant.MaxRoomStructureCount; strCount++)
                    {
                        // The room just added is the last element, so its ID and structure list
                        // are read at Count - 1.
                        PageData.RoomRegist.Room.RoomItemSource[roomItemSource.Count - 1].StructureItemsSource.Add(new StructureDc(roomItemSource[roomItemSource.Count - 1].ID));
                    }
                }
            }

            //空調ゾーン
            PageData.ZoneRegist = new ZoneRegist.ZoneRegist();
            // ZoneRegist is driven through static methods: the zone tree is loaded from
            // DocData.Zones, then CopyRoomRegist is called with the room rows already in place.
            ZoneRegist.ZoneRegist.CopyDocData(DocData.Zones, true);

            //設定した室データ.
            ZoneRegist.ZoneRegist.CopyRoomRegist();

            // Zone assignments are written back by position, pairing docRooms[i] with row i; the
            // padding rooms after them are untouched. When GetZone finds no zone, the ?. leaves
            // Zone null.
            for (int i = 0; i < docRooms.Count; i ++)
            {
                PageData.RoomRegist.Room.RoomItemSource[i].ZoneID = docRooms[i].ZoneID;
                // 系統欄には室の系統の名称（インポートした室と同じく登録された系統から）
                PageData.RoomRegist.Room.RoomItemSource[i].Zone = ZoneRegist.ZoneRegist.GetZone(docRooms[i].ZoneID)?.Name;
            }

            // 負荷計算書
            PageData.LoadCheck = new  LoadCheck.LoadCheck();

            // RoomListDc.CopyIndoorData runs last, once indoor data, rooms and zones are all in
            // place.
            RoomListDc.CopyIndoorData();

            if (windowManager != null) windowManager.Status &= ~WindowStatus.DataLoadingCore;
            logger.LogInformation(LogUtility.GetEndLog());
        }


        /// <summary>
        /// ViewModelからdocモデルへ設定
        /// </summary>
        public void SetDocData(ProsessMode mode = ProsessMode.None , string documentDataPath = null)
        {
            // Builds a new AlmDocument from PageData: DocumentProperty, Information, Glasses and
            // Materials carry over from the old document, and every other part shown here is read
            // from the view models before the load calculations are rerun. SetRoomRegistZone(null)
            // runs first. mode selects which rooms are included and whether room structures are
            // cloned.
            logger.LogInformation(LogUtility.GetStartLog("mode:{0}" , mode));

            //部屋の設定化されていないところを削除
            ZoneRegist.ZoneRegist.SetRoomRegistZone(null);

            // ドキュメントプロパティ

            // ユーザー情報
            var docProperty = DocData.DocumentProperty;
            // These four parts are captured before DocData is replaced so they survive into the
            // new document.
            var information = DocData.Information;
            var glasses = DocData.Glasses;
            var materials = DocData.Materials;
            //以前のDocデータを破棄する
            DocData = null;
            DocData = new AlmDocument();

            DocData.DocumentProperty = docProperty;
            DocData.Information = information;
            DocData.Information.ProgramVersion = Constant.ProgramVersion;
            //Insert入れたら一緒にしちゃダメな箇所
            DocData.Information.Subject = System.IO.Path.GetFileNameWithoutExtension(documentDataPath);
            DocData.Glasses = glasses;
            DocData.Materials = materials;

            // 設計条件
            DocData.BuildingInfo
                    = PageData.DesignCondition.Property.CopyInstance<Property>(false);

            DocData.DesignDistrict = PageData.DistrictData.DesignDistrict.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.DesignDistrict>(false);

            // The stored outdoor condition takes its values from the first grid row, but its ID,
            // Name and Note from the item selected in the district list.
            DocData.OutdoorCondition
                    = PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource
                        .FirstOrDefault()
                        .CopyInstance<OutdoorCondition>(false);
            DocData.OutdoorCondition.ID
                = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;
            DocData.OutdoorCondition.Name
                = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.Name;
            DocData.OutdoorCondition.Note
                = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.Note;
            // Hourly rows are converted back by setOutdoorConditionByTime, given the design
            // district's OutdoorConditionID.
            DocData.OutdoorConditionsByTime
                = this.PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(
                    this.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource,
                    PageData.DistrictData.DesignDistrict.OutdoorConditionID);
            DocData.GlassSurfaceSolarHeatDistrict
                    = PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.CopyInstance<GlassSurfaceSolarHeatDistrict>(false);
            DocData.GlassSurfaceSolarHeats
                    = PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource.CopyInstance<List<GlassSurfaceSolarHeat>>(false);

            DocData.SunAngleDistrict
                = PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.CopyInstance<SunAngleDistrict>(false);
            DocData.SunAngles
                    = PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource.CopyInstance<List<SunAngle>>(false);

            DocData.ApparentSunAngleDistrict
                = PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem.CopyInstance<ApparentSunAngleDistrict>(false);
            DocData.ApparentSunAngles
                    = PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource.CopyInstance<List<ApparentSunAngle>>(false);

            DocData.EtdDistrict
                = PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(false);
            DocData.Etds
                    = PageData.DistrictData.ETDDc.EtdDcItemsSource.CopyInstance<List<Etd>>(false);

            // Same pattern as the outdoor condition: values from view-model row 0, ID, Name and
            // Note from the selected underground-temperature item.
            DocData.UndergroundTemp
                    = PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[0]
                            .CopyInstance<UndergroundTemperature>(false);
            DocData.UndergroundTemp.ID
                = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;
            DocData.UndergroundTemp.Name
                = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.Name;
            DocData.UndergroundTemp.Note
                = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.Note;

            // 室内条件
            DocData.IndoorConditions
                    = PageData.IndoorData.IndoorConditionItemsSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.IndoorCondition>>(false);

            // Every indoor list keeps only rows whose ID is non-zero, so padding rows added in
            // SetPageData are left out as long as their ID is still 0.
            DocData.LightingPowerConsumptions
                    = PageData.IndoorData.LightingPowerConsumptionItemsSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.LightingPowerConsumption>>(false);

            DocData.HumanCalorificValues
                    = PageData.IndoorData.HumanCalorificValueItemsSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.HumanCalorificValue>>(false);

            DocData.OfficeMachinePowerConsumptions
                    = PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.OfficeMachinePowerConsumption>>(false);

            DocData.NonAirconNextRoomTemps
                    = PageData.IndoorData.NonAirconRoomItemsSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<NonAirconNextRoomTemperature>>(false);

            // Groups are written only when the view model has a list; otherwise
            // IndoorConditionGroup stays as the new AlmDocument created it.
            if (PageData.IndoorData.IndoorConditionGroupItemsSource != null)
            {
                DocData.IndoorConditionGroup
                        = PageData.IndoorData.IndoorConditionGroupItemsSource
                            .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.IndoorConditionGroup>>(false);
            }

            // 構造部位
            Dictionary<int , StructureInfo> structInfoClones = new Dictionary<int , StructureInfo>();
            // structInfoClones, declared above, maps each structure ID to its StructureInfo clone
            // so room structures can be linked to it below; a repeated ID keeps the last clone.
            DocData.WindowRoofs
                    = PageData.GlassStructure.WindowRoof.NameListItemSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<Belnedex.Brarerex.AcLoad7.Model.Entity.WindowRoof>>(false);
            foreach (GlassSymbolNameDc glassDc in PageData.GlassStructure.Glass.NameListItemSource)
            {
                if (glassDc.ID != 0)
                {
                    StructureInfo str = this.GetStructureInfoClone(glassDc);
                    DocData.Structures.Add(str);
                    structInfoClones[str.ID] = str;
                }
            }
            // DocData.Structures is reassigned here to the CopyInstance result of the glass rows,
            // so the glass clones added just above remain only in structInfoClones. Wall
            // structures are appended to this new list next.
            DocData.Structures
                    = PageData.GlassStructure.Glass.NameListItemSource
                        .FindAll(x => x.ID != 0).CopyInstance<List<StructureInfo>>(false);

            // Structure materials are rebuilt from scratch from the wall structure pages below.
            DocData.StructureMaterials = new List<StructureMaterial>();


            // Walks every ComponentTypes value and picks the matching page's rows with a non-zero
            // ID; values without a case here are skipped.
            foreach (ComponentTypes componentType in Enum.GetValues(typeof(ComponentTypes)))
            {
                IEnumerable<SymbolNameDc> GlassStructures;
                switch (componentType)
                {
                    case ComponentTypes.外壁:
                        GlassStructures = this.PageData.GlassStructure.Outer.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.屋根:
                        GlassStructures = this.PageData.GlassStructure.Roof.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.ピロティ床:
                        GlassStructures = this.PageData.GlassStructure.Piloti.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.内壁:
                        GlassStructures = this.PageData.GlassStructure.Inner.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.天井_床:
                        GlassStructures = this.PageData.GlassStructure.CeilingOrFloor.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.地中壁:
                        GlassStructures = this.PageData.GlassStructure.GroundWall.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    case ComponentTypes.土間床:
                        GlassStructures = this.PageData.GlassStructure.GroundFloor.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    default:
                        continue;
                }
                foreach (SymbolNameDc wallDc in GlassStructures)
                {
                    StructureInfo str = this.GetStructureInfoClone(wallDc);
                    DocData.Structures.Add(str);
                    structInfoClones[str.ID] = str;

                    // Materials with an ID get ViewOrder 1, 2, 3 and so on in list order,
                    // restarting for each structure and written onto the view-model row before it
                    // is cloned. For example, three rows whose middle one has no ID get orders 1
                    // and 2.
                    int viewOrder = 0;
                    foreach (WallMaterialDc wallMat in wallDc.WallMaterialItemsSource.FindAll(x => x.ID.HasValue))
                    {
                        wallMat.ViewOrder = ++viewOrder;
                        DocData.StructureMaterials.Add(this.GetStructureMaterialClone(wallMat));
                    }

                }
            }


            // ゾーン
            DocData.Zones =  ZoneRegist.ZoneRegist.GetDocData(PageData.ZoneRegist.ZoneTree.ZtItemSource ,0);

            // 室一覧
            DocData.Rooms = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Room>();
            DocData.RoomStructures = new List<RoomStructure>();

            // 対象室
            IEnumerable<RoomDc> targetRooms = new List<RoomDc>();

            // Export or Save, tested as flags, keeps every room with a Name; any other mode also
            // requires IsAirCondition. Rooms whose Name is null are never written.
            if (mode.HasFlag(ProsessMode.Export) || mode.HasFlag(ProsessMode.Save))
            {
                // 空気調和設備（CSV出力）or 再計算用
                targetRooms = PageData.RoomRegist.Room.RoomItemSource
                                        .FindAll(room => room.Name != null);
            }
            else
            {
                targetRooms = PageData.RoomRegist.Room.RoomItemSource
                                        .FindAll(room => room.Name != null && room.IsAirCondition);
            }

            // View order is assigned to the selected rooms before they are cloned into the
            // document.
            RoomListDc.SetViewOrder(targetRooms , false);

            // 室
            foreach (RoomDc roomDc in targetRooms)
            {
                // Rooms are cloned with OverrideProperty, whereas the other clone helpers use
                // OverrideDifferentValueProperty.
                Belnedex.Brarerex.AcLoad7.Model.Entity.Room room = this.GetRoomClone(roomDc);
                // ReadZone reads the DocData.Zones rebuilt from the zone tree above, so zones must
                // be written before this loop.
                room.ZoneInfo = DocData.ReadZone(roomDc.ZoneID);
                DocData.Rooms.Add( room );
                if(roomDc.StructureItemsSource != null)
                    foreach (StructureDc strDc in roomDc.StructureItemsSource.FindAll(str => str.StructureName != null))
                {
                    // Every named structure row's StructureID must be a key of structInfoClones,
                    // meaning a glass or wall structure with a non-zero ID, or the indexer throws
                    // KeyNotFoundException.
                    strDc.Structure = structInfoClones[strDc.StructureID];
                    // Only the exact Save value stores cloned RoomStructure objects; in every
                    // other mode the StructureDc row itself is added, so the document shares those
                    // objects with the view model.
                    if (mode == ProsessMode.Save)
                    {
                            RoomStructure str = this.GetRoomStructureClone(strDc);
                        str.Structure = structInfoClones[strDc.StructureID];
                        DocData.RoomStructures.Add(str);
                    }
                    else
                    {
                        DocData.RoomStructures.Add(strDc);
                    }
                }

            }

            // A second pass links each room to its structures by RoomID and sets Structure again
            // by looking up the ID in DocData.Structures, replacing the link made above. A
            // StructureID absent from DocData.Structures leaves Structure null.
            foreach(Belnedex.Brarerex.AcLoad7.Model.Entity.Room room in DocData.Rooms)
            {
                room.RoomStructures = new List<RoomStructure>();
                foreach (RoomStructure structure in DocData.RoomStructures.Where(structure => structure.RoomID == room.ID))
                {
                    room.RoomStructures.Add(structure);
                    structure.Structure = DocData.Structures.FirstOrDefault(
                                            info => info.ID == structure.StructureID);
                }
            }

            // Calculations run on the rebuilt document in this order: room values refreshed
            // against master data, the window-roof calculation, room loads using the ETD room
            // temperature type selected on the district page, then zone loads.
            new RefreshValueClass(DocData , MasterData).RoomRefreshValue();

            new WindowRoofSGClass(DocData).Calc();

            new LoadValuesAtRoomClass(DocData , PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value).Calc();
            new LoadValuesAtZoneClass(DocData).Calc();

            // ゾーンの並び順を振りなおす
            int viewCount = 0;
            // Zones are renumbered 1, 2, 3 and so on in list order after the calculations.
            foreach (var zone in DocData.Zones)
            {
                zone.ViewOrder = ++viewCount;
            }

            logger.LogInformation(LogUtility.GetEndLog("mode:{0}" , mode));
        }

        /// <summary>
        /// Sends a one-space message with the progress display hidden; unlike SetPageData, this
        /// calls WindowManager.Get() without a null check.
        /// </summary>
        public void SetNotifyClear()
        {
            WindowManager.Get().Notificator.Notify(
                                new AlriDex.Common.Notification
                                {
                                    Message = " ",
                                    Progress = new ProgressSettings { IsHidden = true }
                                });
        }

        /// <summary>
        /// Each clone helper creates an empty entity, passes it with the view-model object to
        /// OverrideDifferentValueProperty, and returns the new entity rather than the view-model
        /// object.
        /// </summary>
        StructureMaterial GetStructureMaterialClone(object bindData)
        {
            var clone = new StructureMaterial();
            bindData.OverrideDifferentValueProperty(clone);
            return clone;
        }
        StructureInfo GetStructureInfoClone(object bindData)
        {
            var clone = new StructureInfo();
            bindData.OverrideDifferentValueProperty(clone);
            return clone;
        }
        RoomStructure GetRoomStructureClone(object bindData)
        {
            var clone = new RoomStructure();
            bindData.OverrideDifferentValueProperty(clone);
            return clone;
        }
        /// <summary>
        /// Same pattern for rooms, but using OverrideProperty.
        /// </summary>
        Belnedex.Brarerex.AcLoad7.Model.Entity.Room GetRoomClone(object bindData)
        {
            var clone = new Belnedex.Brarerex.AcLoad7.Model.Entity.Room();
            bindData.OverrideProperty(clone);
            return clone;
        }


        #endregion
    }
}
