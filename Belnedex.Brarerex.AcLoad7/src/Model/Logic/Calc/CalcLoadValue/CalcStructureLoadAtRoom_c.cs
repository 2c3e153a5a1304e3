/*
 * Computes one room's structure conduction loads, window solar gains and window draft loads for
 * each entry of Constant.CalcTimes, and writes them into the room's result and a running sum. Calc
 * walks the room's structures in ViewOrder and skips disabled ones. For each enabled structure it
 * builds a StructureLoad and adds its load both to sumLoad and to the structure subtotal through
 * parent.AddLoad. Window structures also get a GlassSurfaceLoad, which is added to the same sum
 * and its own subtotal, and a DraftLoadRoomStructure, which is only appended to the result list.
 * Per-time values come from the document's lookup tables and the room's settings;
 * parent.IsAirConditioningCalc decides which cooling or heating entries are computed for structure
 * and glass loads.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using System;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
	/// <summary>
	/// 各室ごとの計算結果を管理するクラスです。
	/// </summary>
	public class CalcStructureLoadAtRoom_c
	{
		#region メンバー変数
		/// <summary>
		/// Source of the lookup tables read here: room temperature and humidity differences, ETD
		/// values, glass solar gain, SG factors, outdoor conditions and underground temperature.
		/// </summary>
		private AlmDocument document;
		private Room room;
		private RoomLoad roomLoad;
		private LoadValue sumLoad;
		/// <summary>
		/// Owner of the summation (AddLoad) and of the decision which air-conditioning modes are
		/// calculated; both Calc and the glass calculation consult it.
		/// </summary>
		private LoadValuesAtRoomClass parent;
		/// <summary>
		/// Chooses the 28 or 26 degree base temperature used for the summer ETD of exterior
		/// structures in GetStructureDt.
		/// </summary>
		private ETDRoomTempType etdRoomTempType;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="room">室</param>
		/// <param name="roomLoad">各室ごとの計算結果</param>
		/// <param name="sumLoad">各室の合計負荷</param>
		/// <param name="type">室温条件の種類</param>
		/// <param name="parent">呼び出し元のインスタンス</param>
		public CalcStructureLoadAtRoom_c(AlmDocument document, Room room, RoomLoad roomLoad, LoadValue sumLoad,
			ETDRoomTempType type, LoadValuesAtRoomClass parent)
		{
			// Only stores references; nothing is computed until Calc runs, and Calc then mutates
			// roomLoad and sumLoad in place.
			this.document = document;
			this.room = room;
			this.roomLoad = roomLoad;
			this.sumLoad = sumLoad;
			this.parent = parent;
			etdRoomTempType = type;
		}
		#endregion

		#region ・構造体負荷()
		/// <summary>
		/// 構造体負荷を計算します。
		/// </summary>
		public void Calc()
		{
			// 画面表示順で計算していく
			foreach (RoomStructure roomStructure in room.RoomStructures.OrderBy((x) => x.ViewOrder))
			{
				// A disabled structure gets no result entry and adds nothing to any total.
				if (roomStructure.IsEnabled)
				{
					// 構造体負荷の計算
					StructureLoad structureLoad = CalcStructureLoadAtRoom(roomStructure, etdRoomTempType);
					// Entries are appended in ViewOrder, so the result list follows display order.
					roomLoad.LoadTotal.StructureLoad.Add(structureLoad);
					// 負荷を足し込む
					parent.AddLoad(sumLoad, structureLoad.LoadValue);
					// The same load value goes into both the room-wide sum and the structure-load
					// subtotal.
					parent.AddLoad(roomLoad.LoadTotal.StructureLoadTotal, structureLoad.LoadValue);

					// 窓ならガラス面日射を計算する
					if (roomStructure.StructureType == ComponentTypes.窓ガラス)
					{
						// ガラス面日射計算
						GlassSurfaceLoad glassSurfaceLoad = CalcGlassSurfaceLoadAtRoom(roomStructure);
						// Glass solar gain is summed into both sumLoad and its own subtotal, like
						// the structure load above.
						roomLoad.LoadTotal.GlassSurfaceLoad.Add(glassSurfaceLoad);
						parent.AddLoad(sumLoad, glassSurfaceLoad.LoadValue);
						parent.AddLoad(roomLoad.LoadTotal.GlassSurfaceLoadTotal, glassSurfaceLoad.LoadValue);

						// すきま風負荷計算
						DraftLoadRoomStructure draftLoadRoomStructure = CalcDraftLoadStructureAtRoom(roomStructure);
						// The draft result can be null when draft calculation is off or no time
						// entry qualifies, and it is appended as returned.
						roomLoad.LoadTotal.DraftLoadRoomStructure.Add(draftLoadRoomStructure);
					}
				}
			}
		}

		/// <summary>
		/// 各室の構造体負荷計算を実行します。
		/// </summary>
		/// <param name="roomStructure">室構造体</param>
		/// <param name="type">室温条件の種類</param>
		/// <returns>各室の構造体負荷計算結果</returns>
		private StructureLoad CalcStructureLoadAtRoom(RoomStructure roomStructure, ETDRoomTempType type)
		{
			// 各室の構造体負荷計算結果のインスタンスを作る
			StructureLoad ret = new StructureLoad(
				roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.StructureType, roomStructure.Direction);
			// KA値を計算する
			ret.SummerKA = GetKA(roomStructure, roomStructure.Structure, SeasonType.夏期);
			// Both KA values are computed up front, whichever modes are enabled, and are stored on
			// the result as well as used below.
			ret.WinterKA = GetKA(roomStructure, roomStructure.Structure, SeasonType.冬期);

			// 冷房時と暖房時を同時に処理する
			foreach (CalcTimeInfo calcInfo in Constant.CalcTimes)
			{
				// 冷暖房計算対象の場合
				if (parent.IsAirConditioningCalc(calcInfo.Aircon))
				{
					// 相当温度差計算
					decimal structureDt = GetStructureDt(roomStructure, roomStructure.Structure,
						calcInfo.Season, calcInfo.Aircon, calcInfo.TimeIndex, type);

					// 間欠空調率の取得
					decimal? intermittentValue = GetIntermittent(roomStructure.StructureType,
						roomStructure.Direction, calcInfo.Season, calcInfo.TimeIndex);

					// 外壁方位係数の取得
					decimal? directionCoef = GetDirectionCoef(roomStructure.StructureType,
						roomStructure.Direction, calcInfo.Season);

					// Load is KA × temperature difference, multiplied by the intermittent and
					// direction coefficients only when they are non-null, then rounded to a whole
					// number.
					decimal structureLoad = default(decimal);
					// 室構造体負荷計算
					if (calcInfo.Season == SeasonType.夏期)
					{
						// Summer entries use SummerKA, all others WinterKA.
						structureLoad = GetStructureLoad(ret.SummerKA,
							structureDt,
							intermittentValue, directionCoef);
					}
					else
					{
						structureLoad = GetStructureLoad(ret.WinterKA,
							structureDt,
							intermittentValue, directionCoef);
					}
					// フィルター種類掛け算
					structureLoad = room.MinusFilter(calcInfo.Aircon, structureLoad);

					// Only the 9 o'clock slot stores the intermittent rate and only winter stores
					// the direction coefficient, matching GetIntermittent and GetDirectionCoef,
					// which return null elsewhere. TH is set equal to SH because this load has no
					// latent part.
					switch (calcInfo.CalcTime)
					{
						case CalcTimeType.夏期_9://負荷集計の時刻が9時刻（AM9時）のとき
							ret.SummerDt.At09 = structureDt;
							ret.SummerAt09Intermittent = intermittentValue;
							ret.LoadValue.SummerSH.At09 = structureLoad;
							ret.LoadValue.SummerTH.At09 = structureLoad;
							break;
						case CalcTimeType.夏期_12://負荷集計の時刻が12時刻（PM12時）のとき
							ret.SummerDt.At12 = structureDt;
							ret.LoadValue.SummerSH.At12 = structureLoad;
							ret.LoadValue.SummerTH.At12 = structureLoad;
							break;
						case CalcTimeType.夏期_14://負荷集計の時刻が14時刻（PM14時）のとき
							ret.SummerDt.At14 = structureDt;
							ret.LoadValue.SummerSH.At14 = structureLoad;
							ret.LoadValue.SummerTH.At14 = structureLoad;
							break;
						case CalcTimeType.夏期_16://負荷集計の時刻が16時刻（PM16時）のとき
							ret.SummerDt.At16 = structureDt;
							ret.LoadValue.SummerSH.At16 = structureLoad;
							ret.LoadValue.SummerTH.At16 = structureLoad;
							break;
						case CalcTimeType.冬期://暖房計算時
							ret.WinterDt = structureDt;
							ret.WinterDirectionCoef = directionCoef;
							ret.LoadValue.WinterSH = structureLoad;
							ret.LoadValue.WinterTH = structureLoad;
							break;
						default:
							break;
					}
				}
			}
			// Slots for modes that IsAirConditioningCalc rejected keep whatever defaults
			// StructureLoad was created with.
			return ret;
		}

		/// <summary>
		/// KA値を取得する。
		/// </summary>
		/// <param name="roomStructure">室内条件情報</param>
		/// <param name="structureInfo">構造体情報</param>
		/// <param name="season">季節</param>
		/// <returns>KA値</returns>
		public decimal GetKA(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season)
		{
			// 室内条件の構造体のメンバ値と、構造体情報のメンバ値をかける。
			decimal total = ConvertUtility.ToDecimal(roomStructure.Total);
			// KA is the structure's K value for the season times the room structure's Total.
			decimal value = default(decimal);
			if(season == SeasonType.夏期)
			{
				value = ConvertUtility.ToDecimal(structureInfo.SummerK);
			}
			else
			{
				value = ConvertUtility.ToDecimal(structureInfo.WinterK);
			}

			// Rounded to two decimals with midpoints away from zero, e.g. K 3.5 × Total 12.345 =
			// 43.2075 gives 43.21.
			return Math.Round(value * total, 2, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 負荷計算を行う
		/// </summary>
		/// <param name="ka">KA値</param>
		/// <param name="structureDt">相当温度差</param>
		/// <param name="intermittentRunRate">間欠空調率</param>
		/// <param name="directionCoefs">外壁方位係数</param>
		/// <returns>負荷計算結果</returns>
		public decimal GetStructureLoad(decimal? ka, decimal? structureDt, decimal? intermittentRunRate, decimal? directionCoefs)
		{
			decimal value = default(decimal);
			// Null KA or temperature difference goes through ConvertUtility.ToDecimal, while null
			// coefficients below are skipped, acting as a factor of 1.
			value = ConvertUtility.ToDecimal(ka) * ConvertUtility.ToDecimal(structureDt);
			if(intermittentRunRate != null)
			{
				value *= intermittentRunRate.Value;
			}
			if(directionCoefs != null)
			{
				value *= directionCoefs.Value;
			}
			// Rounds to an integer with midpoints away from zero; e.g. KA 43.21 × dt 5.5 =
			// 237.655, × intermittent 1.1 = 261.4205, giving 261.
			value = Math.Round(value, MidpointRounding.AwayFromZero);

			return value;
		}

		/// <summary>
		/// 相当温度差を取得する
		/// </summary>
		/// <param name="roomStructure">室構造体</param>
		/// <param name="structureInfo">構造体情報</param>
		/// <param name="season">季節</param>
		/// <param name="aircon">冷暖房負荷計算</param>
		/// <param name="timeIndex">時刻表インデックス</param>
		/// <param name="type">室温条件の種類</param>
		/// <returns>相当温度差</returns>
		public decimal GetStructureDt(RoomStructure roomStructure, StructureInfo structureInfo, SeasonType season,AirconType aircon, int timeIndex, ETDRoomTempType type)
		{
			decimal value = default(decimal);
			// The temperature difference depends on structure type; any type not listed returns 0.
			switch (roomStructure.StructureType)
			{
				//窓の場合
				case ComponentTypes.窓ガラス:
					// Windows always use the room temperature difference from the document, in
					// both seasons.
					value = document.GetRoomDt(room, season, timeIndex);
					break;
				//屋根の場合
				case ComponentTypes.屋根:
				//間仕切天井の場合
				case ComponentTypes.ピロティ床:
				//屋上の場合
				case ComponentTypes.外壁:
					// 冷房の場合
					if (season == SeasonType.夏期)
					{
						// Summer exterior structures take the tabulated ETD for the wall type,
						// direction and time, then correct it for the indoor design temperature.
						value = document.GetETDValue(season, structureInfo.ETDWallType,
							roomStructure.Direction, timeIndex);

						// etdRoomTempType picks 28 when it is 室温28 and 26 otherwise.
						decimal baseTemp = type == ETDRoomTempType.室温28 ? 28 : 26;

						// Adds base minus indoor dry-bulb; e.g. ETD 10, base 26, indoor 27 gives
						// 10 + (26 − 27) = 9.
						value += baseTemp - ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
						// Negative results are clamped to 0, e.g. ETD 0.5 with the same correction
						// gives −0.5, stored as 0.
						value = value < 0 ? 0 : value;
					}
					// 暖房の場合
					else
					{
						// In winter these exterior structures use the room temperature difference,
						// as windows do.
						value = document.GetRoomDt(room, season, timeIndex);
					}
					break;
				//壁の場合
				case ComponentTypes.内壁:
				//天井の場合
				case ComponentTypes.天井_床:
					{
						//相当温度差計算式を作成する
						NonAirconNextRoomTemperature temp
							= document.ReadNonAirconNextRoomTemp(roomStructure.NonAirconNextRoomID);
						// With no adjacent-room record the value stays 0.
						if (temp != null)
						{
							decimal? result;
							// The adjacent room's expression is evaluated with the outdoor
							// dry-bulb for this time and the indoor dry-bulb; a return of 0 is
							// treated as success.
							if (ExpressionCalcClass.GetResult(temp.Expression(
								season),
								document.ReadOutdoorConditionByTime(season, timeIndex, room.AllTimeAirconIsCalc).DB.GetValueOrDefault(),
								room.IndoorConditionDB(season).GetValueOrDefault(), out result) == 0)
							{
								value = ConvertUtility.ToDecimal(result);
								// Successful results are rounded to one decimal, e.g. 4.25 becomes
								// 4.3.
								value = Math.Round(value, 1, MidpointRounding.AwayFromZero);
							}
							else
							{
								// Any non-zero status from GetResult yields a difference of 0.
								value = default(decimal);
							}
						}
					}
					break;
				//地下壁の場合
				case ComponentTypes.地中壁:
				//床の場合
				case ComponentTypes.土間床:
					// Underground walls and earth floors only have a difference when heating:
					// indoor dry-bulb minus ground temperature at the structure's depth; cooling
					// leaves 0.
					if (aircon == AirconType.暖房)
					{
						value = ConvertUtility.ToDecimal(room.IndoorConditionDB(season));
						value -= ConvertUtility.ToDecimal(document.UndergroundTemp.Value(roomStructure.UndergroundDepth));
					}
					break;
				default:
					break;
			}

			return value;
		}

		/// <summary>
		/// 間欠運転式冷房負荷補正係数を取得する。
		/// </summary>
		/// <param name="structureType">室内条件の種類</param>
		/// <param name="direction">方位</param>
		/// <param name="season">季節</param>
		/// <param name="timeIndex">時刻位置</param>
		/// <returns>間欠運転式冷房負荷補正係数</returns>
		public decimal? GetIntermittent(ComponentTypes structureType, DirectionTypes direction, SeasonType season, int timeIndex)
		{
			// Null means no intermittent correction; GetStructureLoad then skips the factor.
			decimal? value = default(decimal?);
			//夏で9時以外なら実施しない。
			if(season == SeasonType.夏期 && timeIndex == 0)
			{
				// Applies only to summer time index 0 and to the exterior types listed; other
				// types fall through with null.
				switch (structureType)
				{
					case ComponentTypes.窓ガラス:
					case ComponentTypes.屋根:
					case ComponentTypes.ピロティ床:
					case ComponentTypes.外壁:
						// 日影-facing structures never get the coefficient.
						if (direction != DirectionTypes.日影)
						{
							// Horizontal surfaces always get the room's cooling coefficient; other
							// directions get it only when the apparent sun altitude lookup returns
							// a value.
							if (direction == DirectionTypes.水平)
							{
								value = room.SHLoadCorrectionCoefIntermittent(AirconType.冷房);
							}
							else
							{
								// 見かけの太陽高度算出
								if (document.GetSunLooksAngleValue(season, direction, ApparentSunAngleType.高度, timeIndex) != null)
								{
									value = room.SHLoadCorrectionCoefIntermittent(AirconType.冷房);
								}
							}
						}
						break;
				}
			}
			return value;
		}

		/// <summary>
		/// 外壁方位係数取得
		/// </summary>
		/// <param name="structureType">構造体の種類</param>
		/// <param name="direction">方位</param>
		/// <param name="season">季節</param>
		/// <returns>外壁方位係数</returns>
		public decimal? GetDirectionCoef(ComponentTypes structureType, DirectionTypes direction, SeasonType season)
		{
			decimal? value = default(decimal?);
			// Only winter entries of rooms that are not calculated as all-time air-conditioned get
			// a direction coefficient; everything else returns null.
			if (season == SeasonType.冬期 && !(room.AllTimeAirconIsCalc))
			{
				switch (structureType)
				{
					case ComponentTypes.窓ガラス:
					case ComponentTypes.屋根:
					case ComponentTypes.ピロティ床:
					case ComponentTypes.外壁:
						// Exterior types take the room's coefficient for their direction.
						value = room.DirectionCoef(direction);
						break;
					default:
						break;
				}
			}
			return value;
		}

		/// <summary>
		/// ガラス面日射計算(単一の室のガラス面日射計算)を行う
		/// </summary>
		/// <param name="roomStructure">室構造体</param>
		/// <returns>ガラス面日射計算結果</returns>
		public GlassSurfaceLoad CalcGlassSurfaceLoadAtRoom(RoomStructure roomStructure)
		{
			// 内外面総合熱伝達抵抗に関する温度差係数
			int GHOS = 1;

			// ガラス面日射計算結果のインスタンスを作る
			GlassSurfaceLoad ret = new GlassSurfaceLoad(
				roomStructure.ViewOrder, roomStructure.StructureID, roomStructure.Direction);

			// Only summer entries are processed, so winter fields of the glass result are never
			// set.
			foreach (CalcTimeInfo calc in Constant.CalcTimes)
			{
				// 夏以外は動かさない
				if (calc.Season != SeasonType.夏期)
				{
					continue;
				}

				// 冷暖房計算対象の場合
				if (parent.IsAirConditioningCalc(calc.Aircon))
				{
					// IGとIGsの取得
					decimal? refIG = default(decimal?);
					decimal? refIGs = default(decimal?);
					// IG is looked up for the window's own direction and IGs for 日影, giving the
					// baseline used when shading reduces SG.
					GetGlassIGIGs(calc.Season, roomStructure.Direction, calc.TimeIndex, ref refIG, ref refIGs);

					// ブラインド閉鎖判定
					bool isBlindCloseResult = IsBlindCloseState(roomStructure.Structure, calc.Season, calc.TimeIndex, refIG);

					// 標準入射日射量補正係数ブラインド込みのSGを求める
					decimal SG = 1;
					// 障害物などの面積ブロック面積率(庇+袖壁)
					decimal? refRoofWindowSG = GHOS;
					// Both default to GHOS (1), so a missing eave or louver leaves the product
					// unchanged.
					decimal? refLouverSG = GHOS;
					// ブラインド利用状態の利用係数
					decimal? SC;

					// "利用状態
					switch (roomStructure.Direction)
					{
						// 日影 windows get SG 0, horizontal ones SG 1; other directions use the
						// eave/side-wall and louver factors.
						case DirectionTypes.日影:
							// 窓方位が水平の場合
							SG = 0;
							break;
						case DirectionTypes.水平:
							SG = 1;
							break;
						default:
							// ベランダ庇補正係数を取得
							if (document.ReadWindowRoof(roomStructure.WindowRoofID) != null)
							{
								// A present eave record replaces the default with the document's
								// SG for that direction and time.
								refRoofWindowSG = document.GetSG(roomStructure.WindowRoofID, roomStructure.Direction, calc.TimeIndex);
							}
							// ルーバー補正係数を取得
							if (document.ReadWindowRoof(roomStructure.LouverID) != null)
							{
								refLouverSG = document.GetSG(roomStructure.LouverID, roomStructure.Direction, calc.TimeIndex);
							}

							// 標準入射日射量補正係数ブラインド無しのSG
							SG = ConvertUtility.ToDecimal(refRoofWindowSG) * ConvertUtility.ToDecimal(refLouverSG);
							// Rounded up to two decimals, e.g. 0.8 × 0.73 = 0.584 becomes 0.59.
							SG = Math.Ceiling(SG * 100) / 100;

							break;
					}

					// ブラインド込みのSG
					decimal? SGBlindIn = GetGlassIG2(refIG, refIGs, SG);

					// ブラインドの種類
					SC = roomStructure.Structure.BlindSC(isBlindCloseResult);

					// Gain per unit area is SG-adjusted IG times the blind's SC rounded to an
					// integer, e.g. 300.6 × 0.5 = 150.3 gives 150.
					decimal gs_cooling = Math.Round(ConvertUtility.ToDecimal(SGBlindIn) * ConvertUtility.ToDecimal(SC), MidpointRounding.AwayFromZero);
					// Uses the already rounded per-area gain, e.g. Total 4.2 × 150 = 630.
					decimal Qog2n = Math.Round(ConvertUtility.ToDecimal(roomStructure.Total) * ConvertUtility.ToDecimal(gs_cooling), MidpointRounding.AwayFromZero);

					// No winter case exists since winter entries were skipped earlier.
					switch (calc.CalcTime)
					{
						case CalcTimeType.夏期_9:
							ret.SummerGlassSurfaceSolarHeat.At09 = refIG;
							ret.SummerIsBlindClose.IsAt09 = isBlindCloseResult;
							ret.SummerSG.At09 = SG;
							ret.SummerSC.At09 = SC;
							ret.SummerQG2n.At09 = gs_cooling;

							ret.LoadValue.SummerSH.At09 = Qog2n;
							ret.LoadValue.SummerTH.At09 = Qog2n;
							break;
						case CalcTimeType.夏期_12:
							ret.SummerGlassSurfaceSolarHeat.At12 = refIG;
							ret.SummerIsBlindClose.IsAt12 = isBlindCloseResult;
							ret.SummerSG.At12 = SG;
							ret.SummerSC.At12 = SC;
							ret.SummerQG2n.At12 = gs_cooling;

							ret.LoadValue.SummerSH.At12 = Qog2n;
							ret.LoadValue.SummerTH.At12 = Qog2n;
							break;
						case CalcTimeType.夏期_14:
							ret.SummerGlassSurfaceSolarHeat.At14 = refIG;
							ret.SummerIsBlindClose.IsAt14 = isBlindCloseResult;
							ret.SummerSG.At14 = SG;
							ret.SummerSC.At14 = SC;
							ret.SummerQG2n.At14 = gs_cooling;

							ret.LoadValue.SummerSH.At14 = Qog2n;
							ret.LoadValue.SummerTH.At14 = Qog2n;
							break;
						case CalcTimeType.夏期_16:
							ret.SummerGlassSurfaceSolarHeat.At16 = refIG;
							ret.SummerIsBlindClose.IsAt16 = isBlindCloseResult;
							ret.SummerSG.At16 = SG;
							ret.SummerSC.At16 = SC;
							ret.SummerQG2n.At16 = gs_cooling;

							ret.LoadValue.SummerSH.At16 = Qog2n;
							ret.LoadValue.SummerTH.At16 = Qog2n;
							break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// IGとIGsを取得
		/// </summary>
		/// <param name="season">季節</param>
		/// <param name="direction">方位</param>
		/// <param name="timeIndex">時刻インデックス</param>
		/// <param name="refIG">ガラス面日射熱取得量</param>
		/// <param name="refIGs">ガラス面日射熱取得量(水平面換算値)</param>
		public void GetGlassIGIGs(SeasonType season, DirectionTypes direction, int timeIndex, ref decimal? refIG, ref decimal? refIGs)
		{
			// Two separate lookups at the same time index; only the direction differs.
			refIG = document.GetGlassIG(season, direction, timeIndex);
			refIGs = document.GetGlassIG(season, DirectionTypes.日影, timeIndex);
		}

		/// <summary>
		/// ブラインド閉鎖判定
		/// </summary>
		/// <param name="structureInfo">探す構造体の情報一覧</param>
		/// <param name="season">季節</param>
		/// <param name="timeIndex">時刻インデックス</param>
		/// <param name="ig">ガラス面日射熱取得量</param>
		/// <returns>ブラインド閉鎖判定</returns>
		public bool IsBlindCloseState(StructureInfo structureInfo, SeasonType season, int timeIndex, decimal? ig)
		{
			// The result is only true when a blind exists and the season or its open/close setting
			// closes it.
			bool value = false;
			// 窓情報
			if (structureInfo.BlindType == BlindType.なし)
			{
				// Without a blind the window counts as open.
				value = false;
			}
			else
			{
				if (season == SeasonType.夏期)
				{
					// ブラインド開閉状態取得
					BlindOpenType openClose;
					// Time index 0 uses the room's 9 o'clock blind setting, every other index the
					// setting for other times.
					if (timeIndex == 0)
					{
						openClose = room.BlindAt9OpenCloseType;
					}
					else
					{
						openClose = room.BlindOtherAt9OpenCloseType;
					}
					switch (openClose)
					{
						case BlindOpenType.常に開く:
							value = false;
							break;
						case BlindOpenType.常に閉じる:
							value = true;
							break;
						case BlindOpenType.日射熱取得量により開閉:
							// Closes only when IG strictly exceeds the room's threshold; equal
							// values stay open.
							if (ConvertUtility.ToDecimal(ig) <= ConvertUtility.ToDecimal(room.BlindSolarHeatValue))
							{
								value = false;
							}
							else
							{
								value = true;
							}
							break;
						// Unlisted open/close settings leave the blind open.
						default:
							break;
					}
				}
				else
				{
					// Outside summer a window with a blind is always treated as closed.
					value = true;
				}
			}
			return value;
		}

		/// <summary>
		/// ガラス面日射熱取得量を取得
		/// </summary>
		/// <param name="ig">ガラス面日射熱取得量</param>
		/// <param name="igs">ガラス面日射熱取得量(水平面換算値)</param>
		/// <param name="sg">標準入射日射量補正係数(庇、袖壁込み)</param>
		/// <returns>ガラス面日射熱取得量</returns>
		public decimal? GetGlassIG2(decimal? ig, decimal? igs, decimal? sg)
		{
			decimal? value = default(decimal?);

			// For SG below 1 the gain interpolates between IGs and IG; e.g. IG 500, IGs 100, SG
			// 0.59 gives 400 × 0.59 + 100 = 336, and SG 0 gives IGs.
			if (ConvertUtility.ToDecimal(sg) < 1)
			{
				value = (ConvertUtility.ToDecimal(ig) - ConvertUtility.ToDecimal(igs))
					* ConvertUtility.ToDecimal(sg) + ConvertUtility.ToDecimal(igs);
			}
			else
			{
				// SG of 1 or more returns IG unchanged, including when IG is null.
				value = ig;
			}

			return value;
		}

		/// <summary>
		/// すきま風負荷計算(単一室のすきま風負荷計算)を行う
		/// </summary>
		/// <param name="roomStructure">室構造体</param>
		/// <returns>すきま風負荷計算結果</returns>
		public DraftLoadRoomStructure CalcDraftLoadStructureAtRoom(RoomStructure roomStructure)
		{
			// Stays null unless draft calculation is enabled for the room, the structure is a
			// window and at least one time entry qualifies.
			DraftLoadRoomStructure ret = null;

			// 条件１：すきま風負荷の計算が常設計算の場合
			if (room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する &&
				// 条件２：窓の場合
				roomStructure.StructureType == ComponentTypes.窓ガラス)
			{
				// Unlike the structure and glass paths, entries are filtered by the room's
				// AirconCalcType rather than parent.IsAirConditioningCalc: cooling-only rooms skip
				// winter entries and heating-only rooms skip summer entries.
				foreach (CalcTimeInfo calc in Constant.CalcTimes)
				{
					// 条件３：窓の計算カテゴリーの場合（ＡＰの窓情報の計算区分判断はＲ５では不明）
					if (roomStructure.CalcCategory(calc.Season))
					{
						// 条件４：空調方式が全時空調ではない場合
						// 条件５：季節が夏の場合
						if (room.AirconCalcType != AirconCalcType.冷房負荷のみ || calc.Season == SeasonType.夏期)
						{
							// 条件６：空調方式が夏のみ通年空調で季節が冬の場合
							// 条件７：空調方式が冬のみ通年空調で季節が夏の場合
							if (room.AirconCalcType != AirconCalcType.暖房負荷のみ || calc.Season == SeasonType.冬期)
							{
								if (ret == null)
								{
									// Created lazily on the first qualifying entry, so later
									// entries fill the same LoadValue.
									ret = new DraftLoadRoomStructure();
									ret.RoomStructureID = roomStructure.ID;
									ret.StructureID = roomStructure.StructureID;
									ret.Direction = roomStructure.Direction;
								}
								GetLoadValue(roomStructure, calc, ret.LoadValue);
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// 負荷値取得
		/// </summary>
		/// <param name="roomStructure">室構造体</param>
		/// <param name="calcTimeInfo">計算時刻情報</param>
		/// <param name="loadValue">負荷値</param>
		private void GetLoadValue(RoomStructure roomStructure, CalcTimeInfo calcTimeInfo, LoadValue loadValue)
		{

			// A missing air volume for the season counts as 0, giving zero draft load.
			decimal qi = roomStructure.AirVolume(calcTimeInfo.Season).GetValueOrDefault();

			decimal roomDt = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);
			decimal roomDx = document.GetRoomDx(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);

			decimal sh = default(decimal);
			decimal lh = default(decimal);

			GetDraftLoad(qi, roomDt, roomDx, calcTimeInfo.Season, ref sh, ref lh);

			// TH is the sum of the already rounded sensible and latent parts.
			switch (calcTimeInfo.CalcTime)
			{
				case CalcTimeType.夏期_9:
					loadValue.SummerSH.At09 = sh;
					loadValue.SummerLH.At09 = lh;
					loadValue.SummerTH.At09 = sh + lh;
					break;
				case CalcTimeType.夏期_12:
					loadValue.SummerSH.At12 = sh;
					loadValue.SummerLH.At12 = lh;
					loadValue.SummerTH.At12 = sh + lh;
					break;
				case CalcTimeType.夏期_14:
					loadValue.SummerSH.At14 = sh;
					loadValue.SummerLH.At14 = lh;
					loadValue.SummerTH.At14 = sh + lh;
					break;
				case CalcTimeType.夏期_16:
					loadValue.SummerSH.At16 = sh;
					loadValue.SummerLH.At16 = lh;
					loadValue.SummerTH.At16 = sh + lh;
					break;
				case CalcTimeType.冬期:
					loadValue.WinterSH = sh;
					loadValue.WinterLH = lh;
					loadValue.WinterTH = sh + lh;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// すきま風負荷計算
		/// </summary>
		/// <param name="qi">外部風量</param>
		/// <param name="roomDt">相当温度差</param>
		/// <param name="roomDx">比較湿度差</param>
		/// <param name="season">季節</param>
		/// <param name="refSH">顕熱負荷値</param>
		/// <param name="refLH">潜熱負荷値</param>
		private void GetDraftLoad(decimal qi, decimal roomDt, decimal roomDx, SeasonType season, ref decimal refSH, ref decimal refLH)
		{
			// Sensible load is 0.33 × temperature difference × air volume, latent load 833 ×
			// humidity difference × air volume.
			decimal sh = 0.33M * roomDt * qi;
			decimal lh = 833 * roomDx * qi;

			// Each part is rounded to an integer separately; e.g. qi 50, dt 7, dx 0.006 gives SH
			// 115.5 → 116 and LH 249.9 → 250.
			sh = Math.Round(sh, MidpointRounding.AwayFromZero);
			lh = Math.Round(lh, MidpointRounding.AwayFromZero);

			refSH = sh;
			refLH = lh;
		}

		#endregion
	}
}
