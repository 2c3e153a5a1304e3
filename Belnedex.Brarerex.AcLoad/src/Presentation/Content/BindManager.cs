/*
 * Keeps a registry of document managers keyed by id and moves data between the loaded document
 * model (DocData, MasterData, UserData) and the page view models held in PageData. TryLoad calls
 * the base loader. Only when that succeeds does it run SetPageData, which rebuilds every page
 * section, padding lists with blank rows and filling ETD rows from their headings. Both save
 * methods first run SetDocData in Save mode before handing off to the base class. SetDocData
 * replaces DocData with a new AlmDocument, keeps four sections from the old one, copies the page
 * rows back without blank padding rows, and reruns the room and zone load calculations. SetDocData
 * reads the sections that SetPageData creates, so a successful load must come before any save.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Content.LoadCheck;
using Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content
{
    /// <summary><![CDATA[統合管理クラス]]></summary>
    public class BindManager : DocumentManager
    {
        #region フィールド

        /// <summary><![CDATA[インスタンス一覧]]></summary>
        public static Dictionary<string, BindManager> BindManagers = new Dictionary<string, BindManager>();

        /// <summary>
        /// Public delegate field, not an event. TryLoad invokes it before the base load with the
        /// document path as sender and null args, so it fires even when the load then fails.
        /// </summary>
        public EventHandler OnFileLoading;

        /// <summary>
        /// Invoked only after a successful load, once SetPageData has rebuilt PageData, with the
        /// path as sender and null args.
        /// </summary>
        public EventHandler OnFileLoaded;

        private log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        #endregion

        #region プロパティ

        /// <summary><![CDATA[資料]]></summary>
        public PageDataContextContainer PageData { get; set; } = new PageDataContextContainer(); 

        #endregion

        #region コンストラクタ

        /// <summary>
        /// The default id is the empty string. Registration uses the dictionary indexer, so a
        /// second instance created with the same id replaces the earlier one in BindManagers
        /// instead of throwing.
        /// </summary>
        public BindManager(string id = "") : base(id)
        {
            // Id is set before registration, so the dictionary key and the instance's Id are the
            // same value.
            Id = id;
            BindManagers[Id] = this;
        }

        #endregion

        #region メソッド

        // IDに対応するインスタンスの取得
        public static BindManager Get(string id = "")
        {
            // Returns null instead of throwing when no manager was ever built with this id, e.g.
            // Get("x") before new BindManager("x").
            if (!BindManagers.ContainsKey(id))
            {
                return null;
            }

            return BindManagers[id];
        }

            #region ロード

        // データ（物）の取込
        public override bool TryLoad(string documentDataPath = "")
        {
            // The path is passed as the sender argument. Handlers get no EventArgs.
            OnFileLoading?.Invoke(documentDataPath, null);

            // 取込
            bool result = base.TryLoad(documentDataPath);

            // 新データモデルをページに割り当て
            if (result) {
                // When the base load fails, PageData is left exactly as it was and no loaded
                // notification is raised.
                SetPageData();
                OnFileLoaded?.Invoke(documentDataPath, null);
                // Forces a full collection after all the old page sections have been replaced by
                // new instances.
                GC.Collect();
            }

            // The result is the base loader's result unchanged. SetPageData does not affect it.
            return result;
        }

        // データ（物）の出力
        public override bool TrySave(string documentDataPath = "")
        {
            // DocData is rebuilt from the page view models before writing. Without this, edits
            // made in the pages would not reach the saved file. Save mode also keeps
            // non-air-conditioned rooms and clones room structures.
            SetDocData(ProsessMode.Save);
            return base.TrySave(documentDataPath);
        }

        // 他形式での保存
        public override bool TrySaveWithoutSettings(string documentDataPath = "")
        {
            // Same rebuild as TrySave, so the other-format output also reflects the current page
            // contents.
            SetDocData(ProsessMode.Save);
            return base.TrySaveWithoutSettings(documentDataPath);
        }

            #endregion

        // データ（者）の資料桁への割当
        public void SetPageData()
        {
            // Each section below gets a new instance. Calling this again after a second load does
            // not carry over page state from the previous document.
            logger.Info(LogUtility.GetStartLog());

            #region 設計条件

            PageData.DesignCondition = new DesignCondition.DesignCondition();
            // The page keeps a converted copy of BuildingInfo rather than the document object
            // itself. SetDocData later assigns the page's Property back by reference.
            PageData.DesignCondition.Property = DocData.BuildingInfo.CopyInstance<Property>(true);

            #endregion

            #region 地域データ

            // A missing DesignDistrict in the document gives the page an empty DesignDistrict
            // instead of null.
            PageData.DistrictData = new DistrictData.DistrictData(UserData);

            if (DocData.DesignDistrict != null)
            {
                PageData.DistrictData.DesignDistrict = DocData.DesignDistrict.CopyInstance<DesignDistrict>(true);
            }
            else
            {
                PageData.DistrictData.DesignDistrict = new DesignDistrict();
            }

            #region マスタから割当

            // 採用地域で利用する「各種区分毎地域データ」のリストを作成 各種区分毎地域データのマスタにユーザ情報を加える ＝表形式の資料へ表示用
            List<DesignDistrict> list = MasterData.DesignDistricts.CopyInstance<List<DesignDistrict>>(true);
            // Master rows come first, then user-registered rows are appended. For example, 3
            // master districts plus 2 user districts give a 5-row items source, with the user rows
            // at positions 3 and 4.
            list.AddRange(UserData.DesignDistricts);
            PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource = new ObservableCollection<DesignDistrict>(list);
            // Unlike the selections below, this one is the document's own DesignDistrict object,
            // not a copy.
            PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = DocData.DesignDistrict;

            // Each lookup below follows the same pattern: copy the master list, append the user
            // list, wrap the result for the selector, then select a copy of the document's current
            // row.
            List<OutdoorCondition> list_OutdoorCondition = MasterData.OutdoorConditions.CopyInstance<List<OutdoorCondition>>(true);
            list_OutdoorCondition.AddRange(UserData.OutdoorConditions);
            PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource = new ObservableCollection<OutdoorCondition>(list_OutdoorCondition);
            PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = DocData.OutdoorCondition.CopyInstance<OutdoorCondition>(true);

            List<GlassSurfaceSolarHeatDistrict> list_GlassSurfaceSolarHeatDistrict = MasterData.GlassSurfaceSolarHeatDistricts.CopyInstance<List<GlassSurfaceSolarHeatDistrict>>(true);
            list_GlassSurfaceSolarHeatDistrict.AddRange(UserData.GlassSurfaceSolarHeatDistricts);
            PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource = new ObservableCollection<GlassSurfaceSolarHeatDistrict>(list_GlassSurfaceSolarHeatDistrict);
            PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = DocData.GlassSurfaceSolarHeatDistrict.CopyInstance<GlassSurfaceSolarHeatDistrict>(true);



            List<SunAngleDistrict> list_SunAngleDistrict = MasterData.SunAngleDistricts.CopyInstance<List<SunAngleDistrict>>(true);
            list_SunAngleDistrict.AddRange(UserData.SunAngleDistricts);
            PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource = new ObservableCollection<SunAngleDistrict>(list_SunAngleDistrict);
            PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = DocData.SunAngleDistrict.CopyInstance<SunAngleDistrict>(true);

            List<ApparentSunAngleDistrict> list_ApparentSunAngleDistrict = MasterData.ApparentSunAngleDistricts.CopyInstance<List<ApparentSunAngleDistrict>>(true);
            list_ApparentSunAngleDistrict.AddRange(UserData.ApparentSunAngleDistricts);
            PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictItemsSource = new ObservableCollection<ApparentSunAngleDistrict>(list_ApparentSunAngleDistrict);
            PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem = DocData.ApparentSunAngleDistrict.CopyInstance<ApparentSunAngleDistrict>(true);

            List<EtdDistrict> list_EtdDistrict = MasterData.EtdDistricts.CopyInstance<List<EtdDistrict>>(true);
            list_EtdDistrict.AddRange(UserData.EtdDistricts);
            PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource = new ObservableCollection<EtdDistrict>(list_EtdDistrict);
            PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = DocData.EtdDistrict.CopyInstance<EtdDistrict>(true);

            List<UndergroundTemperature> list_UndergroundTemperature = MasterData.UndergroundTemps.CopyInstance<List<UndergroundTemperature>>(true);
            list_UndergroundTemperature.AddRange(UserData.UndergroundTemps);
            PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource = new ObservableCollection<UndergroundTemperature>(list_UndergroundTemperature);
            PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = DocData.UndergroundTemp.CopyInstance<UndergroundTemperature>(true);


            //------------------------------------------
            // 各種区分毎地域データ から ボタン関連のデータを作成
            //------------------------------------------
            // 外気条件
            List<OutdoorCondition> list_outdoor = MasterData.OutdoorConditions.CopyInstance<List<OutdoorCondition>>(true);
            list_outdoor.AddRange(UserData.OutdoorConditions);

            // This list feeds the outdoor-condition button data, separate from the selector items
            // source built above.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList = new List<OutdoorCondition>(list_outdoor);

            List<OutdoorConditionByTime> list2_outdoor = MasterData.OutdoorConditionsByTime.CopyInstance<List<OutdoorConditionByTime>>(true);
            list2_outdoor.AddRange(UserData.OutdoorConditionsByTime);
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList = new List<OutdoorConditionByTime>(list2_outdoor);

            // Adds the document's outdoor condition to the grid collection. SetDocData later reads
            // the numeric values back from the first entry of this collection.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.Add(DocData.OutdoorCondition.CopyInstance<OutdoorConditionGridDc>(true));
            // The document's time-based outdoor rows are turned into grid rows by the DistrictData
            // helper. SetDocData reverses this with setOutdoorConditionByTime.
            PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(DocData.OutdoorConditionsByTime);
            List<GlassSurfaceSolarHeat> list2 = MasterData.GlassSurfaceSolarHeats.CopyInstance<List<GlassSurfaceSolarHeat>>(true);
            list2.AddRange(UserData.GlassSurfaceSolarHeats);
            PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource = new List<GlassSurfaceSolarHeat>(list2);

            int index = 0;
            // The captured index pairs document row i with bind row i. Each document row's values
            // are passed onto a bind row that must already exist, so the bind collection needs at
            // least as many rows as DocData.GlassSurfaceSolarHeats, or the indexer throws.
            DocData.GlassSurfaceSolarHeats.ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(item, PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[index++]));

            // 日射マスタ関連
            List<SunAngle> list_sun = MasterData.SunAngles.CopyInstance<List<SunAngle>>(true);
            list_sun.AddRange(UserData.SunAngles);
            PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource = new List<SunAngle>(list_sun);
            // The shared counter is reset so the sun-angle rows again start at bind row 0.
            index = 0;
            DocData.SunAngles.ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(item, PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[index++]));

            // 見かけ日射関連
            List<ApparentSunAngle> list2_sun = MasterData.ApparentSunAngles.CopyInstance<List<ApparentSunAngle>>(true);
            list2_sun.AddRange(UserData.ApparentSunAngles);
            PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleItemsSource = new List<ApparentSunAngle>(list2_sun);
            index = 0;
            DocData.ApparentSunAngles.ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(item, PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource[index++]));

            // ETD
            List<Etd> list_etd = MasterData.Etds.CopyInstance<List<Etd>>(true);
            list_etd.AddRange(UserData.Etds);
            PageData.DistrictData.ETDDc.EtdItemsSource = new List<Etd>(list_etd);

            //方位方向の一覧を作成
            index = 0;

            //設計用データを設定
            foreach (Etd data in DocData.Etds)
            {
                // The room temperature type is taken only from the first ETD row. SetDocData
                // passes this selection to the room load calculation.
                if (index == 0)
                {
                    var roomTemp = new EnumValueNameDc<ETDRoomTempType>() { Value = data.RoomTemp };
                    PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp = roomTemp;
                }

                // Document ETD row i is written onto bind row i by position, so the bind
                // collection must already hold at least DocData.Etds.Count rows.
                ReflectionUtility.OverrideDifferentValueProperty(data, PageData.DistrictData.ETDDc.EtdDcItemsSource[index]);
                
                //バインドデータに設定した方位文字列を列挙想像子に変換する
                if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].Direction == DirectionTypes.None)
                {
                    //方位文字を列挙想像子に変換する 8方位の文言でなかった場合は例外が発生して指定なしとなる
                    try
                    {
                        // Enum.Parse is case-sensitive and throws on an unknown name. It also
                        // accepts a numeric string, which yields that integer value even if no
                        // member has it.
                        DirectionTypes direction = (DirectionTypes)Enum.Parse(typeof(DirectionTypes), PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddDirection);
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].Direction = direction;
                    }
                    catch (Exception ex)
                    {
                        //8方位以外の記載になっていた場合はなにもしない (初期化状態から更新しない) ことで指定なしとする
                        ex.DebugException();
                    }
                }

                //見出しの文字列から壁タイプを設定する
                if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType == ETDWallType.None)
                {
                    // The heading is compared with the display name from Constant.ETDWallTypeName
                    // for six wall types, and the first match wins. A heading matching none of
                    // them leaves WallType at None.
                    if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_80))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_80;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_75))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_75;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_50))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_50;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_35))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_35;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_25))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_25;
                    }
                    else if (PageData.DistrictData.ETDDc.EtdDcItemsSource[index].HeddType == Constant.ETDWallTypeName(ETDWallType.Type40_20))
                    {
                        PageData.DistrictData.ETDDc.EtdDcItemsSource[index].WallType = ETDWallType.Type40_20;
                    }
                }
                // Incremented after all work on the row, so row positions and document positions
                // stay aligned.
                index++;
            }

            //情報が登録されていない方位に最後の地域IDと[指定なし]を代入する
            for (int i = index; i < Enum.GetNames(typeof(DirectionTypes)).Length * (Enum.GetNames(typeof(ETDWallType)).Length - 1); i++)
            {
                // The padding loop runs up to the count of DirectionTypes names times the count of
                // ETDWallType names minus one. For example, 4 direction names and 3 wall-type
                // names would give 8 rows. With no document rows (index 0), DistrictID is left
                // untouched. Otherwise every padded row gets the DistrictID of the last document
                // row.
                if (index > 0)
                {
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].DistrictID = PageData.DistrictData.ETDDc.EtdDcItemsSource[index - 1].DistrictID;
                }

                try
                {
                    // Padded rows parse the direction from the heading without first checking
                    // whether Direction is None.
                    DirectionTypes direction = (DirectionTypes)Enum.Parse(typeof(DirectionTypes), PageData.DistrictData.ETDDc.EtdDcItemsSource[i].HeddDirection);
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].Direction = direction;
                }
                catch (Exception ex)
                {
                    //8方位以外の記載になっていた場合はなにもしない (初期化状態から更新しない) ことで指定なしとする
                    ex.DebugException();
                }
                
                try
                {
                    // Unlike the document rows, which match display names, padded rows parse
                    // HeddType as an ETDWallType member name. A failed parse leaves WallType
                    // unchanged.
                    ETDWallType type = (ETDWallType)Enum.Parse(typeof(ETDWallType), PageData.DistrictData.ETDDc.EtdDcItemsSource[i].HeddType);
                    PageData.DistrictData.ETDDc.EtdDcItemsSource[i].WallType = type;
                }
                catch (Exception ex)
                {
                    //壁タイプ以外の記載になっていた場合はなにもしない (初期化状態から更新しない) ことで指定なしとする
                    ex.DebugException();
                }

                // The four time values are cleared, so rows with no document data show empty
                // cells. SetDocData still saves these rows as part of DocData.Etds.
                PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At09 = null;
                PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At12 = null;
                PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At14 = null;
                PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At16 = null;
            }

            List<UndergroundTemperature> list3 = MasterData.UndergroundTemps.CopyInstance<List<UndergroundTemperature>>(true);
            list3.AddRange(UserData.UndergroundTemps);
            PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource = new List<UndergroundTemperature>(list3);
            // Only the first underground-temperature bind row is filled. SetDocData also reads
            // back only row 0.
            ReflectionUtility.OverrideDifferentValueProperty(DocData.UndergroundTemp, PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[0]);
            //------------------------------------------

            #endregion

            #endregion

            #region 室内条件

            PageData.IndoorData = new IndoorData.IndoorData();
            // Each indoor list starts from a copy of the document rows and is padded with blank
            // rows. The cap is the master row count plus Constant.MaxIndoorConditionAddCount.
            PageData.IndoorData.IndoorConditionItemsSource = DocData.IndoorConditions.CopyInstance<List<IndoorConditionDc>>(true);
            // For example, 10 master rows with an add count of 5 give a cap of 15. A document with
            // 12 rows gets 3 blank rows, and one with 15 or more gets none. Existing rows are
            // never removed.
            int maxRowCount = MasterData.IndoorConditions.Count + Constant.MaxIndoorConditionAddCount;

            for (int i = PageData.IndoorData.IndoorConditionItemsSource.Count; i < maxRowCount; i++)
            {
                PageData.IndoorData.IndoorConditionItemsSource.Add(new IndoorConditionDc());
            }

            // Same padding rule as the indoor conditions, with the cap based on the master
            // lighting-power count.
            PageData.IndoorData.LightingPowerConsumptionItemsSource = DocData.LightingPowerConsumptions.CopyInstance<List<LightingPowerConsumptionDc>>(true);
            maxRowCount = MasterData.LightingPowerConsumptions.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.LightingPowerConsumptionItemsSource.Count; i < maxRowCount; i++)
            {
                PageData.IndoorData.LightingPowerConsumptionItemsSource.Add(new LightingPowerConsumptionDc());
            }

            // Same padding rule, with the cap based on the master human-calorific-value count.
            PageData.IndoorData.HumanCalorificValueItemsSource = DocData.HumanCalorificValues.CopyInstance<List<HumanCalorificValueDc>>(true);
            maxRowCount = MasterData.HumanCalorificValues.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.HumanCalorificValueItemsSource.Count; i < maxRowCount; i++)
            {
                PageData.IndoorData.HumanCalorificValueItemsSource.Add(new HumanCalorificValueDc());
            }

            // Same padding rule, with the cap based on the master office-machine count.
            PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource = DocData.OfficeMachinePowerConsumptions.CopyInstance<List<OfficeMachinePowerConsumptionDc>>(true);
            maxRowCount = MasterData.OfficeMachinePowerConsumptions.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource.Count; i < maxRowCount; i++)
            {
                PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource.Add(new OfficeMachinePowerConsumptionDc());
            }

            // Same padding rule, with the cap based on the master non-air-conditioned room
            // temperature count.
            PageData.IndoorData.NonAirconRoomItemsSource = DocData.NonAirconNextRoomTemps.CopyInstance<List<NonAirconRoomDc>>(true);
            maxRowCount = MasterData.NonAirconNextRoomTemps.Count + Constant.MaxIndoorConditionAddCount;
            for (int i = PageData.IndoorData.NonAirconRoomItemsSource.Count; i < maxRowCount; i++)
            {
                PageData.IndoorData.NonAirconRoomItemsSource.Add(new NonAirconRoomDc());
            }

            #endregion

            #region 窓・構造体

            PageData.GlassStructure = new GlassStructure.GlassStructure();
            // Window/roof rows are padded to the fixed Constant.MaxStructureCount, not to a master
            // count.
            maxRowCount = Constant.MaxStructureCount;

            // A null or empty document list gives a new empty list, which the loop below fills
            // entirely with blank rows.
            if (DocData.WindowRoofs is null || DocData.WindowRoofs.Count <= 0)
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource = new List<WindowRoofSymbolNameDc>();
            }
            else
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource = DocData.WindowRoofs.CopyInstance<List<WindowRoofSymbolNameDc>>(true);
            }

            for (int i = PageData.GlassStructure.WindowRoof.NameListItemSource.Count; i < maxRowCount; i++)
            {
                PageData.GlassStructure.WindowRoof.NameListItemSource.Add(new WindowRoofSymbolNameDc());
            }

            // Structures and their materials are copied into the glass/structure page by
            // GlassStructure's own CopyDocData.
            PageData.GlassStructure.CopyDocData(DocData.Structures, DocData.StructureMaterials, true);

            #endregion

            #region 室データ

            // 新規登録の有無確認をOffにして室データを割り当てる
            PageData.RoomRegist = new RoomRegist.RoomRegist();

            // FilteredRoom is the same list object as DocData.Rooms. The zone loop at the end of
            // this method relies on RoomItemSource's first FilteredRoom.Count entries matching it
            // in order.
            List<Room> FilteredRoom = DocData.Rooms;

            bool beforeDoCheck = RoomRegist.RoomRegist.DoCheck;
            // The static RoomRegist.DoCheck flag is switched off while the loaded rooms are
            // assigned, then set back to its earlier value.
            RoomRegist.RoomRegist.DoCheck = false;

            // 室（空調対象室の資料桁）
            PageData.RoomRegist.Room.RoomItemSource = FilteredRoom.CopyInstance<List<RoomDc>>(false);
            // The earlier value is restored only after the copy returns normally.
            RoomRegist.RoomRegist.DoCheck = beforeDoCheck;

            //構造体画面のコントロールセットは構造体読み込み前に作られるのでテーブルは後からセットする
            foreach (RoomDc room in PageData.RoomRegist.Room.RoomItemSource)
            {
                // Structure rows are rebuilt here from DocData.RoomStructures rather than kept
                // from the room copy.
                room.StructureItemsSource.Clear();

                //取り込んだ各室の構造体情報を設定する
                List<RoomStructure> RoomStructureList = DocData.RoomStructures.FindAll(str => str.RoomID == room.ID);

                // Only RoomStructures whose RoomID equals this room's ID are attached. Rooms with
                // none get only padding rows.
                foreach (RoomStructure rmStr in RoomStructureList)
                {
                    // NonAirconNextRoomID is copied explicitly after CopyInstance.
                    StructureDc rmDc = rmStr.CopyInstance<StructureDc>(false);
                    rmDc.NonAirconNextRoomID = rmStr.NonAirconNextRoomID;

                    //窓入力の場合は窓情報も設定する
                    if (DataManagementSys.IsStartFrom)
                    {
                        // GlassArea is carried over only when DataManagementSys.IsStartFrom is
                        // set. Otherwise the copied value is left as CopyInstance produced it.
                        rmDc.GlassArea = rmStr.GlassArea;
                    }

                    room.StructureItemsSource.Add(rmDc);
                }

                //新規入力ならば構造体登録行をデフォルト数追加する
                if (!DataManagementSys.IsInputLock)
                {
                    //１つの室に登録できる構造体数を最大数にする
                    maxRowCount = Constant.MaxRoomStructureCount;

                    //最大行数分データを追加
                    for (int i = room.StructureItemsSource.Count; i < maxRowCount; i++)
                    {
                        // When input is not locked, each room is padded to
                        // Constant.MaxRoomStructureCount rows. Each padded row is built with this
                        // room's ID, which ties it to the room.
                        room.StructureItemsSource.Add(new StructureDc(room.ID));
                    }
                }
            }

            //データが最大行数未満の場合はデフォルトの室入力列数まで追加する
            if (FilteredRoom.Count < Constant.MaxRoomCount && !DataManagementSys.IsInputLock)
            {
                // Applies only below Constant.MaxRoomCount and when not input-locked. For example,
                // with a default of 10 rows, 3 loaded rooms get 7 blank rooms added, while 12
                // rooms get one blank room. At the maximum, nothing is added.
                if (FilteredRoom.Count < Constant.DefaultRoomRowCount)
                {
                    for (int i = FilteredRoom.Count; i < Constant.DefaultRoomRowCount; i++)
                    {
                        // The new room lands at position i, because RoomItemSource held exactly
                        // FilteredRoom.Count rooms before padding began.
                        PageData.RoomRegist.Room.RoomItemSource.Add(new RoomDc());

                        // roomDcList is the same list as RoomItemSource, not a copy.
                        var roomDcList = PageData.RoomRegist.Room.RoomItemSource;

                        //追加したデータの構造体行も最大行数分追加する
                        for (int j = 0; j < Constant.MaxRoomStructureCount; j++)
                        {
                            // Each added room gets the full MaxRoomStructureCount of blank
                            // structure rows, tied to its own ID.
                            PageData.RoomRegist.Room.RoomItemSource[i].StructureItemsSource.Add(new StructureDc(roomDcList[i].ID));
                        }
                    }
                }
                else //デフォルトの室数分を超えて追加する場合は１行だけ追追加する
                {
                    //デフォルトの室数を超えて新規で登録する場合に行を追加する
                    PageData.RoomRegist.Room.RoomItemSource.Add(new RoomDc());

                    var roomDcList = PageData.RoomRegist.Room.RoomItemSource;

                    for (int j = 0; j < Constant.MaxRoomStructureCount; j++)
                    {
                        // The room just added is the last element, so its index is Count - 1.
                        PageData.RoomRegist.Room.RoomItemSource[roomDcList.Count - 1].StructureItemsSource.Add(new StructureDc(roomDcList[roomDcList.Count - 1].ID));
                    }
                }
            }

            #endregion

            #region ゾーン登録

            PageData.ZoneRegist = new ZoneRegist.ZoneRegist();

            // The zone data is copied through static ZoneRegist members, not through the
            // PageData.ZoneRegist instance created just above.
            ZoneRegist.ZoneRegist.CopyDocData(DocData.Zones, true);

            ZoneRegist.ZoneRegist.CopyRoomRegist();

            for (int i = 0; i < FilteredRoom.Count; i++)
            {
                // ZoneID is copied by position. Room i in the page list is assumed to be room i of
                // DocData.Rooms, which holds because padding rooms were only appended after them.
                PageData.RoomRegist.Room.RoomItemSource[i].ZoneID = FilteredRoom[i].ZoneID;
            }

            #endregion

            // The load-check page is reset to a new instance. No document data is copied into it
            // here.
            PageData.LoadCheck = new LoadCheck.LoadCheck();

            logger.Info(LogUtility.GetEndLog());
        }

        // ページデータの各桁をドキュメントに割り当て内部データへマッピング
        public void SetDocData(ProsessMode mode = ProsessMode.None)
        {
            // Zone assignments are pushed to the rooms before the document is rebuilt, as the
            // following comment explains.
            logger.Info(LogUtility.GetStartLog("mode:{0}", mode));

            //ゾーン情報が変更された場合を考慮する
            //新規保存させないために先に割当てしておく
            ZoneRegist.ZoneRegist.SetRoomRegistZone();

            #region 受け皿 / 過去データ

            //受け皿の生成
            var docProperty = DocData.DocumentProperty;
            // These four sections are held in locals because DocData is about to be replaced. They
            // are carried into the new document unchanged, while every other section is rebuilt
            // from PageData.
            var information = DocData.Information;
            var glasses = DocData.Glasses;
            var materials = DocData.Materials;

            //ドキュメントデータを再生成
            DocData = null;
            // Every section not set below keeps whatever a new AlmDocument starts with.
            DocData = new AlmDocument();

            //過去データを引継ぎ
            DocData.DocumentProperty = docProperty;
            DocData.Information = information;
            DocData.Glasses = glasses;
            DocData.Materials = materials;

            #endregion

            #region ページデータ → 新モデル

            #region 設計条件

            // Assigned by reference, so the document and the design-condition page share one
            // Property object until the next load.
            DocData.BuildingInfo = PageData.DesignCondition.Property;

            #endregion

            #region 地域データ

            DocData.DesignDistrict = PageData.DistrictData.DesignDistrict.CopyInstance<DesignDistrict>(false);
            
            // The numeric values come from the first grid row. FirstOrDefault yields null if the
            // collection is empty.
            DocData.OutdoorCondition = PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault().CopyInstance<OutdoorCondition>(false);
            // The summer temperature calculation type is kept on the DistrictData page object, not
            // on the grid row, so it is set separately.
            DocData.OutdoorCondition.SummerTempCalcType = PageData.DistrictData.OutdoorConditionDc.TempCalcType;

            //リストボックスで設定したIDとNameをDocument情報に設定する
            DocData.OutdoorCondition.ID = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;
            // ID, Name and Note come from the selector while the values come from the grid row. So
            // the saved record is named after the selected list item even if the grid values were
            // edited.
            DocData.OutdoorCondition.Name = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.Name;
            DocData.OutdoorCondition.Note = PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.Note;

            //時刻別外気条件の数値は地域データの外気条件IDに依存したコントロール値なので直接マッピングしない
            DocData.OutdoorConditionsByTime = PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource, PageData.DistrictData.DesignDistrict.OutdoorConditionID);
            // District selections and their direction rows are copied back one to one. This
            // includes ETD padding rows created in SetPageData.
            DocData.GlassSurfaceSolarHeatDistrict = PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.CopyInstance<GlassSurfaceSolarHeatDistrict>(false);
            DocData.GlassSurfaceSolarHeats = PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource.CopyInstance<List<GlassSurfaceSolarHeat>>(false);
            DocData.SunAngleDistrict = PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.CopyInstance<SunAngleDistrict>(false);
            DocData.SunAngles = PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource.CopyInstance<List<SunAngle>>(false);
            DocData.ApparentSunAngleDistrict = PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem.CopyInstance<ApparentSunAngleDistrict>(false);
            DocData.ApparentSunAngles = PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource.CopyInstance<List<ApparentSunAngle>>(false);
            DocData.EtdDistrict = PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(false);
            DocData.Etds = PageData.DistrictData.ETDDc.EtdDcItemsSource.CopyInstance<List<Etd>>(false);

            // Only row 0 is read back, matching SetPageData. Its identity fields come from the
            // selector, as with the outdoor condition.
            DocData.UndergroundTemp = PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[0].CopyInstance<UndergroundTemperature>(false);
            DocData.UndergroundTemp.ID = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;
            DocData.UndergroundTemp.Name = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.Name;
            DocData.UndergroundTemp.Note = PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.Note;

            #endregion

            #region 室内条件

            // Rows with ID 0 are the blank padding rows added in SetPageData, so they are not
            // saved. For example, 15 rows with 12 non-zero IDs save 12 entries.
            DocData.IndoorConditions = PageData.IndoorData.IndoorConditionItemsSource.FindAll(x => x.ID != 0).CopyInstance<List<IndoorCondition>>(false);
            DocData.LightingPowerConsumptions = PageData.IndoorData.LightingPowerConsumptionItemsSource.FindAll(x => x.ID != 0).CopyInstance<List<LightingPowerConsumption>>(false);
            DocData.HumanCalorificValues = PageData.IndoorData.HumanCalorificValueItemsSource.FindAll(x => x.ID != 0).CopyInstance<List<HumanCalorificValue>>(false);
            DocData.OfficeMachinePowerConsumptions = PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource.FindAll(x => x.ID != 0).CopyInstance<List<OfficeMachinePowerConsumption>>(false);
            DocData.NonAirconNextRoomTemps = PageData.IndoorData.NonAirconRoomItemsSource.FindAll(x => x.ID != 0).CopyInstance<List<NonAirconNextRoomTemperature>>(false);

            #endregion

            #region ガラス・構造体

            //構造体情報をストラクチャに代入するために使用するSymbolName配列を生成
            Dictionary<int, StructureInfo> structureSymbolDic = new Dictionary<int, StructureInfo>();

            //DocDataに窓屋根情報を反映する
            DocData.WindowRoofs = PageData.GlassStructure.WindowRoof.NameListItemSource.FindAll(x => x.ID != 0).CopyInstance<List<WindowRoof>>(false);

            //DocDataをガラス情報で上書きする
            foreach (GlassSymbolNameDc dc in PageData.GlassStructure.Glass.NameListItemSource)
            {
                //ＩＤが空の場合は記号もない行なのでスキップする
                if (dc.ID != 0)
                {
                    // Each glass row with a non-zero ID becomes a new StructureInfo. It is added
                    // to DocData.Structures and indexed by ID.
                    StructureInfo str = GetStructureInfoClone(dc);
                    DocData.Structures.Add(str);

                    //構造体情報をＩＤ毎に保持しておく
                    structureSymbolDic[str.ID] = str;
                }
            }

            // Structures is then reassigned to a new list of copied glass rows. The dictionary
            // still holds the objects built in the loop above, not these copies.
            DocData.Structures = PageData.GlassStructure.Glass.NameListItemSource.FindAll(x => x.ID != 0).CopyInstance<List<StructureInfo>>(false);

            //DocDataを構造体壁材料で上書きする
            DocData.StructureMaterials = new List<StructureMaterial>();

            //壁面構造体が出来る配列を作る
            List<ComponentTypes> wallArray = new List<ComponentTypes>() { ComponentTypes.WindowWall,
                                                                          ComponentTypes.Roof,
                                                                          ComponentTypes.Piloti,
                                                                          ComponentTypes.InnerWall,
                                                                          ComponentTypes.HeatCeiling,
                                                                          ComponentTypes.GroundWall,
                                                                          ComponentTypes.GroundFloor};

            // Each of the seven component types maps to one GlassStructure list, filtered to rows
            // with a non-zero ID. The default branch leaves the list empty.
            foreach (ComponentTypes element in wallArray)
            {
                // Starts empty so an unmapped type adds nothing.
                List<SymbolNameDc> wallStructList = new List<SymbolNameDc>();
                switch (element)
                {
                    case ComponentTypes.WindowWall:
                    {
                        wallStructList = PageData.GlassStructure.Outer.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.Roof:
                    {
                        wallStructList = PageData.GlassStructure.Roof.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.Piloti:
                    {
                        wallStructList = PageData.GlassStructure.Piloti.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.InnerWall:
                    {
                        wallStructList = PageData.GlassStructure.Inner.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.HeatCeiling:
                    {
                        wallStructList = PageData.GlassStructure.CeilingOrFloor.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.GroundWall:
                    {
                        wallStructList = PageData.GlassStructure.GroundWall.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    case ComponentTypes.GroundFloor:
                    {
                        wallStructList = PageData.GlassStructure.GroundFloor.NameListItemSource.FindAll(x => x.ID != 0);
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                //壁面構造体をリストに追加する
                foreach (var element2 in wallStructList)
                {
                    // Wall structures are appended to the reassigned Structures list. The
                    // dictionary indexer replaces any earlier entry with the same ID instead of
                    // throwing.
                    StructureInfo str = GetStructureInfoClone(element2);
                    DocData.Structures.Add(str);

                    //構造体情報をＩＤ毎に別途保持しておく
                    structureSymbolDic[str.ID] = str;

                    //ストラクチャ用の材料を表示順を振り直して別に保持しておく
                    int order = 0;
                    // Only materials with an ID are kept. ViewOrder is renumbered from 1 for each
                    // structure, e.g. materials at rows 1, 3 and 4 get 1, 2 and 3. The renumbering
                    // is written onto the page's own bind objects.
                    var materialList = element2.WallMaterialItemsSource.FindAll(x => x.ID.HasValue);
                    foreach (WallMaterialDc element3 in materialList)
                    {
                        order++;
                        element3.ViewOrder = order;
                        DocData.StructureMaterials.Add(GetStructureMaterialClone(element3));
                    }
                }
            }

            #endregion

            #region ゾーン

            // Zones are read from the zone tree's items source. Rooms look up their ZoneInfo from
            // this list below, so this must come first.
            DocData.Zones = ZoneRegist.ZoneRegist.GetDocData(PageData.ZoneRegist.ZoneTree.ZtItemSource);

            #endregion

            #region 室データ

            // Rooms and room structures are always rebuilt from scratch from the room page.
            DocData.Rooms = new List<Room>();
            DocData.RoomStructures = new List<RoomStructure>();

            var existsRoomList = new List<RoomDc>();

            //室データを読みこんで追加する
            if (mode.HasFlag(ProsessMode.CalcLoad )||mode.HasFlag( ProsessMode.Save))
            {
                //CalcLoadの場合は非空調室も処理に含める
                existsRoomList = PageData.RoomRegist.Room.RoomItemSource.FindAll(room => room.Name != null);
            }
            else
            {
                // Rooms with a null Name (blank padding rows) are always dropped. If mode has the
                // CalcLoad or Save flag, non-air-conditioned rooms are kept. Otherwise, including
                // the default None, only rooms with IsAirCondition are kept.
                existsRoomList = PageData.RoomRegist.Room.RoomItemSource.FindAll(room => room.Name != null && room.IsAirCondition);
            }

            //室の登録順を採番しなおす
            RoomListDc.SetViewOrder(existsRoomList);

            //空調室を取得する
            foreach (RoomDc room in existsRoomList)
            {
                // Rooms are cloned with ReflectionUtility.OverrideProperty, while the other clone
                // helpers use OverrideDifferentValueProperty.
                var copiedRoom = GetRoomClone(room);

                //室のゾーン情報はドキュメントのゾーンから読み込む
                copiedRoom.ZoneInfo = DocData.ReadZone(room.ZoneID);

                DocData.Rooms.Add(copiedRoom);

                // Rooms with a null structure list are saved without room structures.
                if (room.StructureItemsSource != null)
                {
                    // Structure rows without a StructureName are skipped, so padded rows created
                    // with only a room ID are left out.
                    var roomStructureList = room.StructureItemsSource.FindAll(str => str.StructureName != null);

                    foreach (StructureDc roomStructure in roomStructureList)
                    {
                        // The dictionary indexer throws KeyNotFoundException if StructureID is not
                        // among the structures built above.
                        roomStructure.Structure = structureSymbolDic[roomStructure.StructureID];
                        // Exact equality, unlike the HasFlag test above. Only plain Save stores
                        // fresh RoomStructure clones. Other modes store the page's StructureDc
                        // objects themselves, so the document and the page share them.
                        if (mode == ProsessMode.Save)
                        {
                            RoomStructure str = GetRoomStructureClone(roomStructure);
                            str.Structure = structureSymbolDic[roomStructure.StructureID];
                            DocData.RoomStructures.Add(str);
                        }
                        else
                        {
                            DocData.RoomStructures.Add(roomStructure);
                        }
                    }
                }
            }

            //室に構造体を割り当てる
            foreach (Room room in DocData.Rooms)
            {
                room.RoomStructures = new List<RoomStructure>();

                // Room structures are linked by RoomID. Structure is then replaced with the first
                // entry in DocData.Structures with the same ID, or null if none matches.
                foreach (RoomStructure structure in DocData.RoomStructures.Where(structure => structure.RoomID == room.ID))
                {
                    room.RoomStructures.Add(structure);

                    structure.Structure = DocData.Structures.FirstOrDefault(info => info.ID == structure.StructureID);
                }
            }


            //計算処理を行う
            new RefreshValueClass(DocData, MasterData).RoomRefreshValue();

            //窓屋根の値を計算する
            new WindowRoofSGClass(DocData).Calc();

            //空調荷重値を計算する
            LoadValuesAtRoomClass valuesAtRoomClass = new LoadValuesAtRoomClass(DocData, PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value);
            // The calculations run in sequence on every call, Save included: refresh room values,
            // then window and roof values, then room loads using the room temperature selected on
            // the ETD page.
            valuesAtRoomClass.Calc();

            //ゾーンに対する各室毎の熱負荷を計算する
            var zoneValuesClass = new LoadValuesAtZoneClass(DocData);
            // Zone loads are calculated after the room loads.
            zoneValuesClass.Calc();

            //計算処理実行後にゾーンの表示順を採番しなおす
            int viewIndex = 0;
            foreach (Zone zone in DocData.Zones)
            {
                // Zones are numbered 1..n in list order after the calculations, e.g. three zones
                // get ViewOrder 1, 2 and 3.
                zone.ViewOrder = ++viewIndex;
            }

            #endregion

            #endregion

            // Logs the mode again on exit, matching the start entry.
            logger.Info(LogUtility.GetEndLog("mode:{0}", mode));
        }

        //進捗状況を表示するインディケーターをクリアする
        public void SetNotifyClear()
        {
            // A single-space message replaces the previous notification text, and the progress
            // area is hidden.
            AlriDex.WPF.WindowManager.Get().Notificator.Notify(new Notification()
            {
                Message = " ",
                Progress = new ProgressSettings()
                {
                    IsHidden = true //.IsHidden = true : 「プログレスメッセージ」の表示領域を残しほぼ透明化
                }
            });
        }

        #region リンクから呼ばれるメソッド

        /// <summary>
        /// Each clone helper creates a new model object and fills it from the page row through
        /// ReflectionUtility, so the saved model does not share its instance with the page.
        /// </summary>
        private StructureMaterial GetStructureMaterialClone(object bindData)
        {
            StructureMaterial myData = new StructureMaterial();
            ReflectionUtility.OverrideDifferentValueProperty(bindData, myData);
            return myData;
        }

        private StructureInfo GetStructureInfoClone(object bindData)
        {
            StructureInfo myData = new StructureInfo();
            ReflectionUtility.OverrideDifferentValueProperty(bindData, myData);
            return myData;
        }

        private RoomStructure GetRoomStructureClone(object bindData)
        {
            RoomStructure myData = new RoomStructure();
            ReflectionUtility.OverrideDifferentValueProperty(bindData, myData);
            return myData;
        }

        /// <summary>
        /// Uses ReflectionUtility.OverrideProperty instead of OverrideDifferentValueProperty,
        /// unlike the three helpers above.
        /// </summary>
        private Room GetRoomClone(object bindData)
        {
            Room myData = new Room();
            ReflectionUtility.OverrideProperty(bindData, myData);
            return myData;
        }

        #endregion

        #endregion
    }
}
