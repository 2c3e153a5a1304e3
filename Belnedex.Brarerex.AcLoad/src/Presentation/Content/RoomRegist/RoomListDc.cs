using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Web.Script.Serialization;
using System.Runtime.Serialization;
using System.Reflection;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.ExteriorLocation;
using Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData;
using Gw = Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData.DistrictDataContainer;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData;
using log4net;
using log4net.Config;
using AlriDex.WPF.Control;
using AlriDex.Common;
using Bm = Belnedex.Brarerex.AcLoad.Common.Constant;
using m = Belnedex.Brarerex.AcLoad6.Model;
using mu = Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure.MasterUtility;
using cm = Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
	/// <summary>
	/// Serialized room list plus the static recalculation and copy routines that work on the
	/// page-wide room data.
	/// </summary>
	public class RoomListDc
	{
		#region プロパティ

		/// <summary>
		/// 画面表示データ取得用
		/// </summary>
		[ScriptIgnore]
		[IgnoreDataMember]
		public BindManager BM { get; set; }

		/// <summary>
		/// 室一覧
		/// </summary>
		[DataMember]
		public List<RoomDc> RoomItemSource { get; set; }

		/// <summary>
		/// 一覧表示種別
		/// </summary>
		[DataMember]
		public m.ViewType ViewType { get; set; }

		/// <summary>
		/// 室一覧画面の選択Index
		/// </summary>
		[ScriptIgnore]
		[IgnoreDataMember]
		[DataMember]
		public int SelectedIndex { get; set; }
		#endregion


		#region メンバ変数
		/// <summary>ソート種別</summary>
		public static m.SortType SortKind;
		/// <summary>
		/// Static, so one setting is shared by every instance; SetStructureViewOrder reads it each
		/// time it numbers structures.
		/// </summary>
		public static m.StructureSortType StructureSortKind;

		#endregion
		#region コンストラクタ

		public RoomListDc()
					: base()
		{
			// RoomItemSource starts as an empty list, so callers can add rooms without a null
			// check.
			BM = BindManager.Get();
			RoomItemSource = new List<RoomDc>();
		}
		#endregion
		#region static関数


		/// <summary>
		/// 負荷条件
		/// </summary>
		public static void CopyDistrictData()
		{
			// Start and end log lines are written on every path, including the early return.
			ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
			log.Info(LogUtility.GetStartLog());
			var bm = BindManager.Get();

			// Rooms without a name are skipped here and in each routine below.
			var rooms = bm.PageData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);

			if (rooms == null)
			{
				log.Info(LogUtility.GetEndLog());
				return;
			}

			// Declared outside the loops, so a wind-speed type missing from the switch below keeps
			// the value set for the previous structure or season.
			decimal? calcWindSpeed = null;
			m.WindSpeedType windSpeeed = m.WindSpeedType._0Onwards;

			foreach (RoomDc roomData in rooms)
			{
				// Only enabled window structures whose RoomID equals the room's own ID take part
				// in the draft calculation.
				List<StructureDc> structures = roomData.StructureItemsSource.FindAll(item => item.RoomID == roomData.ID && item.StructureType == cm.ComponentTypes.Window &&
								item.IsEnabled);
				if (structures == null)
				{
					break;
				}

				foreach (StructureDc structure in structures)
				{
					// Each season is handled in turn; every non-summer value writes to the winter
					// fields.
					foreach (m.SeasonType season in Enum.GetValues(typeof(m.SeasonType)))
					{
						#region サッシすき間風換気量を求める
						//サッシすき間風換気量(Div)*2016-0119-2
						//対象室のサッシすき間風負荷計算区分が[係数計算]の場合は
						//対象室の部位配置図より部位の方位を算出
						//部位の方位と外部条件より算出した最多風向を比較して、冬期の場合は上半分（0～90°、270～360°）に含まれ
						//ているかの比較、夏期の場合は下半分（90～270°）に含まれているかの比較を行い、含まれている場合はすき間風
						//の対象とする。
						if (roomData.DraftLoadSashDirection == m.SashDraftDirectionType.Direction)
						{
							// The most frequent wind direction for the season comes from the first
							// outdoor condition row only.
							cm.DirectionTypes direction = bm.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault().MostWindDirection(season);
							// The result becomes the season's calc-category flag, marking whether
							// this window counts for draft.
							bool wind = structure.IsDraftWindSashDirectionRange(direction, structure.Direction);
							if (season == m.SeasonType.Summer)
							{
								structure.SummerCalcCategory = wind;
							}
							else
							{
								structure.WinterCalcCategory = wind;
							}
						}

						if (structure.DraftSash != m.SashDefaultType.Nothing)
						{
							// The master row must match both the sash type, cast to its int ID,
							// and the window's air tightness; the first match is used.
							m.Entity.AluminumSashDraftVolume sashVolume =
									(bm.MasterData.AluminumSashDrafts.FindAll(item => item.AluminumSashID == (int)structure.DraftSash && item.AirTightness == structure.AirTightness)).FirstOrDefault();
							if (season == m.SeasonType.Summer)
							{
								windSpeeed = roomData.DraftLoadSashSummerWindSpeed;
							}
							else
							{
								windSpeeed = roomData.DraftLoadSashWinterWindSpeed;
							}
							// The room's per-season wind-speed band selects a master column; for
							// example _4Onwards reads WindSpeed04, and _0Onwards reads
							// WindSpeed02.
							switch (windSpeeed)
							{
								case m.WindSpeedType._0Onwards:
									calcWindSpeed = sashVolume.WindSpeed02;
									break;
								case m.WindSpeedType._4Onwards:
									calcWindSpeed = sashVolume.WindSpeed04;
									break;
								case m.WindSpeedType._6Onwards:
									calcWindSpeed = sashVolume.WindSpeed06;
									break;
								case m.WindSpeedType._8Onwards:
									calcWindSpeed = sashVolume.WindSpeed08;
									break;
								case m.WindSpeedType._10Onwards:
									calcWindSpeed = sashVolume.WindSpeed10;
									break;
							}
							if (season == m.SeasonType.Summer)
							{
								structure.SummerAirVolumePerArea = calcWindSpeed;
							}
							else
							{
								structure.WinterAirVolumePerArea = calcWindSpeed;
							}
							//サッシすき間風換気量計算
							decimal total = structure.Total.HasValue ? structure.Total.Value : decimal.Zero;
							// A missing total or a missing per-area value counts as zero, so the
							// volume becomes 0 and no exception is raised.
							decimal volumePerArea = structure.AirVolumePerArea(season).HasValue ? structure.AirVolumePerArea(season).Value : decimal.Zero;

							// Rounded half away from zero to a whole number: total 3.5 × per-area
							// 2.3 = 8.05 gives 8, and 2.5 gives 3.
							decimal dc = Math.Round((total * volumePerArea), MidpointRounding.AwayFromZero);
							if (season == m.SeasonType.Summer)
							{
								structure.SummerAirVolume = dc;
							}
							else
							{
								structure.WinterAirVolume = dc;
							}
						}
					}
					#endregion
				}
			}
			// サッシすき間風換気量
			foreach (RoomDc data in rooms)
			{
				// サッシすき間風負荷計算区分＝係数計算
				if (data.DraftLoadSashCalcCategory == m.SashDraftCalcType.SashCalc)
				{
					int summer = RoomDc.GetSashDraftVolume(data.ID, m.SeasonType.Summer);
					int winter = RoomDc.GetSashDraftVolume(data.ID, m.SeasonType.Winter);
					// For example, summer 12 and winter 9 give the text "夏期=12 冬期=9".
					data.DraftLoadSashAirVolume = string.Format("夏期={0} 冬期={1}", summer, winter);
				}
			}

			log.Info(LogUtility.GetEndLog());
		}
		#endregion
		#region static関数


		/// <summary>屋外負荷再計算</summary>
		public static void RecalcOutdoorAir()
		{
			var bm = BindManager.Get();
			var data = bm.PageData;
			var rooms = data.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
			// DoCheck is saved and switched off while the room values change, then restored at the
			// end of the method.
			bool check = RoomRegist.DoCheck;
			RoomRegist.DoCheck = false;

			// 換気回数、人数密度、主要な照明や機器の消費電力が入力された場合、夏期と冬期の屋外負荷を再計算
			for (int i = 0; i < rooms.Count; i++)
			{
				// The people count is area × density; a missing area counts as zero.
				if (rooms[i].HumanLoadPeopleDensity != null)
				{
					decimal area = rooms[i].Area ?? decimal.Zero;
					decimal HumanLoadPeopleCount = decimal.Zero;
					if (data.DesignCondition.Property.HumanRound == m.HumanRoundType.RoundUp)
					{
						// With round-up, area 23 × density 0.15 = 3.45 gives 4 people; the else
						// branch would give 3.
						HumanLoadPeopleCount = Math.Ceiling(area * rooms[i].HumanLoadPeopleDensity.Value);
					}
					else
					{
						HumanLoadPeopleCount = Math.Round(area * rooms[i].HumanLoadPeopleDensity.Value, MidpointRounding.AwayFromZero); //   端数四捨五入。
					}

					// A small but non-zero result is raised to one person: area 2 × density 0.2 =
					// 0.4 rounds to 0 and becomes 1.
					if (HumanLoadPeopleCount == 0 && rooms[i].HumanLoadPeopleDensity.Value != 0 && area != 0)
					{
						HumanLoadPeopleCount = 1;
					}
					rooms[i].HumanLoadPeopleCount = HumanLoadPeopleCount;
				}

				if (rooms[i].OutdoorAirPerPpeople != null)
				{
					decimal PeopleCount = rooms[i].HumanLoadPeopleCount == null ? decimal.Zero : rooms[i].HumanLoadPeopleCount.Value;
					// Outdoor air from occupancy is rounded up: 3 people × 25.5 = 76.5 gives 77.
					rooms[i].OutdoorAirPerRoom = Math.Ceiling(PeopleCount * rooms[i].OutdoorAirPerPpeople.Value);
					rooms[i].NotifyPropertyChanged("OutdoorAirPerRoom");
				}

				if (rooms[i].OutdoorAirTimes != null)
				{
					decimal volume = rooms[i].Volume ?? 0;
					// Outdoor air from ventilation is room volume × air changes, rounded up; a
					// missing volume gives 0.
					rooms[i].OutdoorAirPerRoomVentilation = Math.Ceiling(volume * rooms[i].OutdoorAirTimes.Value);
					rooms[i].NotifyPropertyChanged("OutdoorAirPerRoomVentilation");
				}

				if (rooms[i].OutdoorAirPerRoom != null || rooms[i].OutdoorAirPerRoomVentilation != null)
				{
					decimal propleVlue = rooms[i].OutdoorAirPerRoom ?? 0;
					decimal ventilationValue = rooms[i].OutdoorAirPerRoomVentilation ?? 0;
					// The larger of the occupancy and ventilation figures is the required amount,
					// with a missing figure treated as 0.
					rooms[i].OutdoorAirRequired = (propleVlue > ventilationValue) ? propleVlue : ventilationValue;
					rooms[i].NotifyPropertyChanged("OutdoorAirRequired");
				}
				// Runs only when the design value is not entered directly, so it always follows
				// the newly computed requirement.
				if (rooms[i].OutdoorAirDesignIsDirect == false)
				{
					decimal outdoorAirMinimum = data.DesignCondition.Property.DesignOutdoorAir;
					decimal wanted = rooms[i].OutdoorAirRequired ?? decimal.Zero;

					// Rounds the requirement up to a multiple of DesignOutdoorAir: with 100, 250
					// gives floor(349/100) = 3, so 300, and exactly 300 stays 300. A
					// DesignOutdoorAir of zero makes the decimal division throw.
					decimal factor = Math.Floor((wanted + outdoorAirMinimum - 1) / outdoorAirMinimum);
					rooms[i].OutdoorAirDesign = outdoorAirMinimum * factor;



					rooms[i].NotifyPropertyChanged("OutdoorAirDesign");
				}

			}
			RoomRegist.DoCheck = check;
		}

		/// <summary>
		/// 室負荷の内部発熱の設定値をコピー。
		/// </summary>
		public static void CopyIndoorData()
		{
			ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
			log.Info(LogUtility.GetStartLog());
			PageDataContextContainer outdoorData = BindManager.Get().PageData;
			var rooms = outdoorData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);

			for (int i = 0; i < rooms.Count; i++)
			{
				// Each room's selected ID is matched only against rows that have a name; a room
				// with no match keeps its current values.
				IndoorConditionDc dcIndoorCondition = (outdoorData.IndoorData.IndoorConditionItemsSource.FindAll(x => x.ID == rooms[i].IndoorConditionRoomID && !string.IsNullOrEmpty(x.Name))).FirstOrDefault();
				if (dcIndoorCondition != null)
				{
					rooms[i].CopyIndoorCondition(dcIndoorCondition);
				}

				// Same lookup, applied to the lighting power list through the room's lighting
				// selection.
				LightingPowerConsumptionDc dcLightingPowerConsumption = (outdoorData.IndoorData.LightingPowerConsumptionItemsSource.FindAll(x => x.ID == rooms[i].LightingLoadRoomID && !string.IsNullOrEmpty(x.Name))).FirstOrDefault();
				if (dcLightingPowerConsumption != null)
				{
					rooms[i].CopyLightingPowerConsumption(dcLightingPowerConsumption);
				}

				// Same lookup, applied to the human heat list through the room's human-load
				// selection.
				HumanCalorificValueDc dcHumanCalorificValue = (outdoorData.IndoorData.HumanCalorificValueItemsSource.FindAll(x => x.ID == rooms[i].HumanLoadRoomID && !string.IsNullOrEmpty(x.Name))).FirstOrDefault();
				if (dcHumanCalorificValue != null)
				{
					rooms[i].CopyHumanCalorificValue(dcHumanCalorificValue);
				}

				// Same lookup, applied to the office machine list through the room's other-load
				// selection.
				OfficeMachinePowerConsumptionDc dcOfficeMachinePowerConsumption = (outdoorData.IndoorData.OfficeMachinePowerConsumptionItemsSource.FindAll(x => x.ID == rooms[i].OtherLoadRoomID && !string.IsNullOrEmpty(x.Name))).FirstOrDefault();
				if (dcOfficeMachinePowerConsumption != null)
				{
					rooms[i].CopyOfficeMachinePowerConsumption(dcOfficeMachinePowerConsumption);
				}
			}
			log.Info(LogUtility.GetEndLog());
		}

		/// <summary>
		/// ガラス/構造体設定値をコピーする。
		/// </summary>
		public static void CopyGlassStructureData()
		{
			ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
			log.Info(LogUtility.GetStartLog());
			var outdoorData = BindManager.Get().PageData;
			var rooms = outdoorData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);

			if (rooms == null)
			{
				log.Info(LogUtility.GetEndLog());
				return;
			}

			foreach (RoomDc dcRoom in rooms)
			{
				// Only structures with a name are refreshed from the glass and structure masters.
				var structures = dcRoom.StructureItemsSource.FindAll(x => x.StructureName != null);
				if (structures != null)
				{
					foreach (StructureDc structure in structures)
					{
						//構造体の場合、ガラスの名称を検索
						switch (structure.StructureType)
						{
							// Windows are looked up in the glass name list and copied together
							// with their WindowRoofID.
							case cm.ComponentTypes.Window:
								//ガラス名を特定
								GlassSymbolNameDc dcGlassName = (outdoorData.GlassStructure.Glass.NameListItemSource.Where(x => x.ID == structure.StructureID)).FirstOrDefault();
								if (dcGlassName == null)
								{
									// Inside the loop, continue moves on to the next structure, so
									// an unmatched window is left unchanged.
									continue;
								}
								structure.CopyGlass(dcGlassName, structure.WindowRoofID);
								break;
							case cm.ComponentTypes.Floor:
							case cm.ComponentTypes.GlassTop:
							case cm.ComponentTypes.GlassWall:
							case cm.ComponentTypes.GlassBottom:
							case cm.ComponentTypes.OuterWall:
							case cm.ComponentTypes.RoofStructure:
							case cm.ComponentTypes.Door:
								// Every other listed type uses the name list for its own component
								// type; types not listed in the switch are left as they are.
								SymbolNameDc dcStructure = (outdoorData.GlassStructure.GetNameListItemSource(structure.StructureType).Where(x => x.ID == structure.StructureID)).FirstOrDefault();
								if (dcStructure != null)
								{
									structure.CopyStructure(dcStructure);
								}
								break;
						}
					}
				}
			}
			log.Info(LogUtility.GetEndLog());
		}

		/// <summary>
		/// Renumbers rooms in the order set by the static SortKind and then renumbers each room's
		/// structures.
		/// </summary>
		public static void SetViewOrder(IEnumerable<RoomDc> rooms, bool isSave = false)
		{
			IEnumerable<RoomDc> orders;
			int index = 0;

			switch (SortKind)
			{
				case m.SortType.RoomNumber:
					// OrderBy is stable, so rooms with equal keys keep their input order; the
					// default case keeps the whole input order.
					orders = rooms.OrderBy(x => x.Number);
					break;

				case m.SortType.FloorName:
					orders = rooms.OrderBy(x => x.FloorName).ThenBy(x => x.Name);
					break;

				default:
					orders = rooms;
					break;
			}

			foreach (var room in orders)
			{
				// SortIndex is zero-based and ViewOrder one-based: the first room gets 0 and 1,
				// the second 1 and 2.
				room.SortIndex = index++;
				room.ViewOrder = index;
				SetStructureViewOrder(room);
			}
		}

		/// <summary>
		/// Numbers a room's named structures; unnamed ones are skipped and keep their earlier
		/// numbers.
		/// </summary>
		public static void SetStructureViewOrder(RoomDc room)
		{
			IEnumerable<StructureDc> orders;
			int index = 0;

			if (StructureSortKind == m.StructureSortType.ID)
			{
				// In ID mode, structures sort by division number, then direction number, then
				// name.
				orders = room.StructureItemsSource.FindAll(x => x.StructureName != null).OrderBy(x => x.DivisionNumber).ThenBy(x => x.DirectionNumber).ThenBy(x => x.StructureName);
			}
			else
			{
				orders = room.StructureItemsSource.FindAll(x => x.StructureName != null);
			}

			foreach (var structure in orders)
			{
				structure.SortIndex = index++;
				structure.ViewOrder = index;
			}
		}
		#endregion
		#region メンバ関数


		/// <summary>室条件.屋内条件 変換値に。</summary>
		public Dictionary<int, string> GetValueConverterIndoorCondition()
		{
			// Key 0 is reserved for the direct-input label before any master rows are added.
			Dictionary<int, string> dic = new Dictionary<int, string>();
			dic[0] = Constant.DirectInput;
			foreach (var o in BM.PageData.IndoorData.IndoorConditionItemsSource)
			{
				if (o.Name != null)
				{
					string t = o.Name;
					while (RoomRegist.isExistName(dic, t))
					{
						t += "\u0003";
					}
					dic[o.ID] = t;
				}
			}
			return dic;
		}

		/// <summary>室条件.照明負荷 変換値に。</summary>
		public Dictionary<int, string> GetValueConverterLightingLoad()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			dic[0] = Constant.DirectInput;
			// The power-consumption choice is keyed by Constant.RoomLightShohi and, like key 0, is
			// added before the master rows.
			dic[Constant.RoomLightShohi] = Constant.PowerConsumptionInput;
			foreach (var o in BM.PageData.IndoorData.LightingPowerConsumptionItemsSource)
			{
				if (o.Name != null)
				{
					string t = o.Name;
					while (RoomRegist.isExistName(dic, t))
					{
						t += "\u0003";
					}
					dic[o.ID] = t;
				}
			}
			return dic;
		}

		/// <summary>室条件.照明負荷.種別 変換値に。</summary>
		public Dictionary<int, string> GetValueConverterLightingLoadType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			// Enum-based maps have one entry per enum value, keyed by its int value, in the order
			// Enum.GetValues returns.
			foreach (m.LightingLoadType t in Enum.GetValues(typeof(m.LightingLoadType)))
			{
				dic[(int)t] = Constant.LightFormTypeName(t);
			}
			return dic;
		}

		/// <summary>室条件.人体負荷</summary>
		public Dictionary<int, string> GetValueConverterHumanLoad()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			dic[0] = Constant.DirectInput;
			// Same pattern as the indoor condition map, using the human heat list.
			foreach (var o in BM.PageData.IndoorData.HumanCalorificValueItemsSource)
			{
				if (o.Name != null)
				{
					string t = o.Name;
					while (RoomRegist.isExistName(dic, t))
					{
						t += "\u0003";
					}
					dic[o.ID] = t;
				}
			}
			return dic;
		}

		/// <summary>室条件.機器負荷</summary>
		public Dictionary<int, string> GetValueConverterOtherLoad()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			dic[0] = Constant.DirectInput;
			// Same pattern as the indoor condition map, using the office machine list.
			foreach (var o in BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource)
			{
				if (o.Name != null)
				{
					string t = o.Name;
					while (RoomRegist.isExistName(dic, t))
					{
						t += "\u0003";
					}
					dic[o.ID] = t;
				}
			}
			return dic;
		}
		/// <summary>室条件.サッシすき間風負荷計算区分</summary>
		public Dictionary<int, string> GetValueConverterSashDraftCalcType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.SashDraftCalcType t in Enum.GetValues(typeof(m.SashDraftCalcType)))
			{
				dic[(int)t] = Constant.SashDraftCalcTypeName(t);
			}
			return dic;
		}

		/// <summary>
		/// 室条件.計算種別
		/// </summary>
		public Dictionary<int, string> GetValueConverterCalcType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.CalcType t in Enum.GetValues(typeof(m.CalcType)))
			{
				dic[(int)t] = Constant.OutdoorAirCalcTypeName(t);
			}
			return dic;
		}

		/// <summary>室.屋外負荷.外気負荷計算方法</summary>
		public Dictionary<int, string> GetValueConverterAirconCalcType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.AirconCalcType t in Enum.GetValues(typeof(m.AirconCalcType)))
			{
				dic[(int)t] = Constant.AirconCalcTypeName(t);
			}
			return dic;
		}

		/// <summary>室.天井面温度条件.補正条件</summary>
		public Dictionary<int, string> GetValueConverterCorrectionConditionType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.CeilingTempCorrectionConditionType t in Enum.GetValues(typeof(m.CeilingTempCorrectionConditionType)))
			{
				dic[(int)t] = Constant.CeilingTempCorrectionConditionTypeName(t);
			}
			return dic;
		}

		/// <summary>室.日射負荷.ブラインド出幅</summary>
		public Dictionary<int, string> GetValueConverterBlindOpenType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.BlindOpenType t in Enum.GetValues(typeof(m.BlindOpenType)))
			{
				dic[(int)t] = Constant.AirconCalcTypeName(t);
			}
			return dic;
		}

		/// <summary>室.屋外負荷.条件負荷減</summary>
		public Dictionary<int, string> GetValueConverterLoadValueMinusType()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (m.LoadValueMinusType t in Enum.GetValues(typeof(m.LoadValueMinusType)))
			{
				dic[(int)t] = Constant.LoadValueMinusTypeName(t);
			}
			return dic;
		}

		/// <summary>室条件.ゾーン</summary>
		public List<string> GetValueConverterZone()
		{
			List<string> names = new List<string>();
			// The zone names from ZoneRegist are copied into a new list, so callers may change it
			// without affecting the source.
			names.AddRange(ZoneRegist.ZoneRegist.GetValueConverterZone(null));
			return names;
		}

		/// <summary>室条件.非空調室条件 変換値に。</summary>
		public Dictionary<int, string> GetValueConverterNonAirconRoom()
		{
			// Unlike the other master-based maps, this one has no direct-input entry at key 0.
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (var o in BM.PageData.IndoorData.NonAirconRoomItemsSource)
			{
				if (o.Name != null)
				{
					string t = o.Name;
					while (RoomRegist.isExistName(dic, t))
					{
						t += "\u0003";
					}
					dic[o.ID] = t;
				}
			}
			return dic;
		}

		/// <summary>地下深さ 変換値に。</summary>
		public Dictionary<int, string> GetValueConverterUndergroundDepth()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			foreach (var o in Enum.GetValues(typeof(m.UndergroundDepthType)))
			{
				// Each underground depth value is mapped to its display name through
				// Constant.GroundDepthName.
				dic[(int)o] = Constant.GroundDepthName((m.UndergroundDepthType)o);
			}
			return dic;
		}

		#endregion
	}
}
