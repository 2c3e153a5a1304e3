/*
 * Builds a tab-separated load summary table of zones and rooms, as one string with rows joined by
 * Environment.NewLine. GetTSV walks the document's zones in order and picks one of three layouts
 * per zone: child-zone rows, category rows with room detail, or plain room rows. Each layout ends
 * with a total row. Every row comes from one of the get…Row builders, which fill a string array
 * indexed by the Items enum and join it with joinChr, so all rows share the title row's column
 * order. The document reference is taken once, when the instance is created.
 */
using AlriDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Microsoft.VisualBasic;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.TSV
{
	/// <summary>
	/// 集計出力を担うクラス
	/// </summary>
	public class TSVAggregateList
	{
        /// <summary>
        /// Static logger named after the declaring type; GetTSV writes start and end log entries
        /// through it.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// The declaration order defines the column order. Members convert to consecutive indexes
        /// from 0, so (int) of each value is its array slot in every row builder. A new member
        /// widens every row, and any builder that does not set it leaves null, which string.Join
        /// writes as an empty cell.
        /// </summary>
        private enum Items
        {
            系統,
            集計区分,
            階,
            室番号,
            名称,
            室数,
            面積,
            容積,
            人員,
            外気量,

            /// <summary>
            /// Cooling values are split by hour (9, 12, 14, 16). Indoor load is split into sensible
            /// (SH) and latent (LH) heat, while outdoor air and total use total heat only.
            /// </summary>
            冷_室内SH_9,
            冷_室内SH_12,
            冷_室内SH_14,
            冷_室内SH_16,

            冷_室内LH_9,
            冷_室内LH_12,
            冷_室内LH_14,
            冷_室内LH_16,

            冷_外気TH_9,
            冷_外気TH_12,
            冷_外気TH_14,
            冷_外気TH_16,

            冷_合計TH_9,
            冷_合計TH_12,
            冷_合計TH_14,
            冷_合計TH_16,

            冷_単位負荷,

            /// <summary>
            /// Heating columns have no hour split; the row builders read them with CalcTimeType.冬期.
            /// </summary>
            暖_室内TH,
            暖_外気TH,
            暖_合計TH,

            暖_単位負荷,
        }

        /// <summary>
        /// Zone IDs to export; null means every zone. An empty list, unlike null, skips every zone
        /// and leaves only the title row.
        /// </summary>
        private List<int> outputZones;
		private string joinChr = "\t";
		/// <summary>
		/// Resolved by the field initializer, so each instance keeps the document that was bound
		/// when it was constructed.
		/// </summary>
		private AlmDocument doc = BindManager.Get("").DocData;

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="outputZones">出力系統（空白の場合は全系統）</param>
		public TSVAggregateList(List<int> outputZones = null)
		{
			// The list is stored by reference, so changes the caller makes to it before GetTSV
			// runs affect which zones are exported.
			this.outputZones = outputZones;
		}

        /// <summary>
		/// TBS用文字列を作成
		/// </summary>
		/// <returns>TBS用文字列</returns>
		public string GetTSV()
		{
			logger.LogInformation(LogUtility.GetStartLog(""));
			// With no rooms the result is an empty string, not even the title row, even if zones
			// exist.
			if (doc.Rooms.Count <= 0)
			{
				logger.LogInformation(LogUtility.GetEndLog(""));
				return "";
			}
			// Rows collect here in output order; the title row must be first so every later row
			// lines up under its headers.
			List<string> strs = new List<string>();
			strs.Add(getTitleRow());
			foreach (var zone in doc.Zones)
			{
				// Filtered zones contribute nothing: no detail rows and no total row.
				if (outputZones != null && !(outputZones.Contains(zone.ID)))
				{
					continue;
				}
				// Tracks whether the current block emitted anything, so a total row is only added
				// after detail rows.
				bool isValEE = false;
				ZoneLoad zoneLoad = doc.ReadZoneLoad(zone.ID);

				// A zone that is a parent of other zones gets one summary row per child, followed
				// by its own total. Its rooms are not listed here. The children are still visited
				// again on their own turn of the outer loop.
				if (doc.Zones.Count(x => x.ParentID == zone.ID) > 0) {
					foreach (var zone2 in doc.Zones.FindAll(x => x.ParentID == zone.ID))
					{
						// With no category passed, getZoneLoadRow labels the child row with 室番号
						// "系統" and the child's name.
						strs.Add(
							getZoneLoadRow(
								zone2.Name,
								doc.ReadZoneLoad(zone2.ID).LoadTotal));
						isValEE = true;
					}

					if (isValEE) {
						strs.Add(
							getZoneLoadTotalRow(
								zone.Name,
								zoneLoad));
					}
				} else {
					// Category layout applies when the zone has at least one category other than
					// 合計. Example: categories A and B, and room R with RoomCount 2 holding both.
					// Rows are A, B, zone total, R(A), R(A), A total, R(B), R(B), B total.
					if (zoneLoad.LoadCategory.Count >= 1 && zoneLoad.LoadCategory.Exists(x => x.LoadTotalCategory != LoadTotalType.合計)) {
						// Every category is written here, including a 合計 entry if the list holds
						// one.
						foreach (var cate in zoneLoad.LoadCategory) {
							strs.Add(getZoneLoadRow(zone.Name, cate.LoadValue, cate.LoadTotalCategory));
							isValEE = true;
						}

						if (isValEE) {
							strs.Add(getZoneLoadTotalRow(zone.Name, zoneLoad));
						}

						// Reset once before the per-category loop, not per category. After any
						// category has a matching room, every later category also gets its total
						// row.
						isValEE = false;

						//区分別の室負荷をだす
						foreach (var category in zoneLoad.LoadCategory)
						{
							// Rooms are matched by ZoneID and sorted by ViewOrder, so the row
							// order follows the display order, not list order.
							foreach (Room room in doc.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
							{
								//負荷計算対象室以外はパス
								if (doc.ReadRoomLoad(room.ID).LoadCategory.Exists(x => x.LoadTotalCategory == category.LoadTotalCategory))
								{
									// One identical row per room instance: RoomCount 3 gives three
									// rows each showing 室数 "1"; a null RoomCount counts as 0 and
									// gives none.
									for (int i = 1; i <= room.RoomCount.GetValueOrDefault(0); i++)
									{
										var appliance = doc.ReadRoomLoad(room.ID).LoadCategory.Find(x => x.LoadTotalCategory == category.LoadTotalCategory).LoadValue; //機器分はなくとも必ず存在するはず
														strs.Add(
										getRoomLoadRow(
											zone.Name,
											category.LoadTotalCategory,
											room,
															appliance)
										);
									}
									// Set even when RoomCount is 0, so a category can get a total
									// row without any room rows above it.
									isValEE = true;
								}
							}
							if (isValEE) {
								// The category total uses the zone's aggregated value for that
								// category (category.LoadValue), not a sum of the rows written
								// above.
								strs.Add(
									getRoomLoadTotalRow(
										zone.Name,
										category.LoadTotalCategory,
										category.LoadValue)
									);
							}
						}
					} else {
						// Plain layout: no categories, or only 合計. Each room is written with its
						// overall LoadTotal under the 合計 category.
						foreach (Room room in doc.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
						{
							for (int i = 1; i <= room.RoomCount.GetValueOrDefault(0); i++)
							{
								var load = doc.ReadRoomLoad(room.ID).LoadTotal;
								strs.Add(
									getRoomLoadRow(
										zone.Name,
										LoadTotalType.合計,
										room,
										load)
								);
							}
							// As in the category branch, any room in the zone triggers the zone
							// total, whatever its RoomCount.
							isValEE = true;
						}
						if (isValEE) {
							strs.Add(
								getZoneLoadTotalRow(
									zone.Name,
									zoneLoad)
								);
						}
				}
			}
			}
			logger.LogInformation(LogUtility.GetEndLog(""));

			// Rows are joined without a trailing newline.
			return string.Join(Environment.NewLine, strs);
		}

		/// <summary>
		/// TBSの最初の行を取である、タイトルを取る
		/// </summary>
		/// <returns></returns>
		private string getTitleRow()
		{
			// The array length equals the number of Items members, and every slot is filled, so
			// the header has no empty cells.
			var strs = new string[Enum.GetValues(typeof(Items)).Length];
			strs[(int)Items.系統] = "系統";
            strs[(int)Items.集計区分] = "集計区分";
            strs[(int)Items.階] = "階";
            // This column holds a room number on room rows and a row-kind label ("系統" or "ゾーン") on
            // zone rows, hence the combined header.
            strs[(int)Items.室番号] = "区分／室番号";
			strs[(int)Items.名称] = "名称";
			strs[(int)Items.室数] = "室数";
			strs[(int)Items.面積] = "面積[m²]";
			strs[(int)Items.容積] = "容積[m³]";
			strs[(int)Items.人員] = "人員[人]";
			strs[(int)Items.外気量] = "外気量[m³/h]";

			strs[(int)Items.冷_室内SH_9] = "冷房室内顕熱9時";
			strs[(int)Items.冷_室内SH_12] = "冷房室内顕熱12時";
			strs[(int)Items.冷_室内SH_14] = "冷房室内顕熱14時";
			strs[(int)Items.冷_室内SH_16] = "冷房室内顕熱16時";
			strs[(int)Items.冷_室内LH_9] = "冷房室内潜熱9時";
			strs[(int)Items.冷_室内LH_12] = "冷房室内潜熱12時";
			strs[(int)Items.冷_室内LH_14] = "冷房室内潜熱14時";
			strs[(int)Items.冷_室内LH_16] = "冷房室内潜熱16時";
			strs[(int)Items.冷_外気TH_9] = "冷房外気9時";
			strs[(int)Items.冷_外気TH_12] = "冷房外気12時";
			strs[(int)Items.冷_外気TH_14] = "冷房外気14時";
			strs[(int)Items.冷_外気TH_16] = "冷房外気16時";
			strs[(int)Items.冷_合計TH_9] = "冷房全熱9時";
			strs[(int)Items.冷_合計TH_12] = "冷房全熱12時";
			strs[(int)Items.冷_合計TH_14] = "冷房全熱14時";
			strs[(int)Items.冷_合計TH_16] = "冷房全熱16時";
			strs[(int)Items.冷_単位負荷] = "冷房全熱単位負荷(最大)[W/m²]";

			strs[(int)Items.暖_室内TH] = "暖房室内全熱";
			strs[(int)Items.暖_外気TH] = "暖房外気全熱";
			strs[(int)Items.暖_合計TH] = "暖房全熱合計";
			strs[(int)Items.暖_単位負荷] = "暖房単位負荷[W/m²]";

			return string.Join(joinChr, strs);
		}

		/// <summary>
		/// Builds a zone-level summary row. With loadtotalType null it describes a child zone as a
		/// whole; otherwise it describes one load category of the zone. 階 is never set, so that
		/// cell is empty.
		/// </summary>
		private string getZoneLoadRow(string zoneName, ZoneLoadTotalValue laod, LoadTotalType? loadtotalType = null)
		{
			var strs = new string[Enum.GetValues(typeof(Items)).Length];
			strs[(int)Items.系統] = zoneName;
            // Null selects the child-zone form: category 合計, label "系統" and the zone's own name. A
            // value selects the category form: label "ゾーン", and the category name in both the
            // category and name columns.
            if (loadtotalType == null)
			{
                strs[(int)Items.集計区分] = Constant.LoadTotals[LoadTotalType.合計].Name;
                strs[(int)Items.室番号] = "系統";
                strs[(int)Items.名称] = zoneName;
			} else {
                strs[(int)Items.集計区分] = Constant.LoadTotals[loadtotalType.Value].Name;
                strs[(int)Items.室番号] = "ゾーン";
                strs[(int)Items.名称] = Constant.LoadTotals[loadtotalType.Value].Name;
            }
            // Quantity cells stay empty when their value is null, while load cells below print 0
            // for a missing value. A blank therefore means "no data", but 0 may also mean missing.
            strs[(int)Items.室数] = laod.RoomCount.HasValue ? laod.RoomCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.面積] = laod.FloorArea.HasValue ? laod.FloorArea.GetValueOrDefault().ToString() : "";
			strs[(int)Items.容積] = laod.Volume.HasValue ? laod.Volume.GetValueOrDefault().ToString() : "";
			strs[(int)Items.人員] = laod.PeopleCount.HasValue ? laod.PeopleCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.外気量] = laod.OutdoorAirVolume.HasValue ? laod.OutdoorAirVolume.GetValueOrDefault().ToString() : "";

            var isl = laod.IndoorLoad;
            // Value(heat type, time) returns a nullable decimal. decimal.ToString uses the current
            // culture, which sets the decimal separator in the output.
            strs[(int)Items.冷_室内SH_9] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_12] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_14] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_16] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_9] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_12] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_14] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_16] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

            var ool = laod.OutdoorAirLoad;
            strs[(int)Items.冷_外気TH_9] = ool.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_外気TH_12] = ool.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_外気TH_14] = ool.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_外気TH_16] = ool.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

            var l = laod.Total;
            strs[(int)Items.冷_合計TH_9] = l.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_12] = l.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_14] = l.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_16] = l.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            // The unit load is taken at the time returned by SummerTHMaxTime on the total, so it
            // is the value behind the title's 最大. For example, if total heat peaks at 14, the 14
            // o'clock unit load is used.
            strs[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.全熱, l.SummerTHMaxTime()).GetValueOrDefault(decimal.Zero).ToString();

            // CalcTimeType.冬期 selects the heating value. Heating has a single figure, not one
            // per hour.
            strs[(int)Items.暖_室内TH] = isl.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_外気TH] = ool.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_合計TH] = l.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            
			return string.Join(joinChr, strs);
		}

		/// <summary>
		/// Zone total row: category 合計 and name "（合計）". 階 and 室番号 are left empty so it reads as a
		/// sum line. All figures come from the zone's LoadTotal.
		/// </summary>
		private string getZoneLoadTotalRow(string zoneName, ZoneLoad laod)
		{
			var strs = new string[Enum.GetValues(typeof(Items)).Length];
			strs[(int)Items.系統] = zoneName;
            strs[(int)Items.集計区分] = Constant.LoadTotals[LoadTotalType.合計].Name;
            strs[(int)Items.名称] = "（合計）";

			// Unlike getZoneLoadRow, this takes the whole ZoneLoad and reads its LoadTotal, so the
			// figures cover every category of the zone.
			var load = laod.LoadTotal;

			strs[(int)Items.室数] = load.RoomCount.HasValue ? load.RoomCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.面積] = load.FloorArea.HasValue ? load.FloorArea.GetValueOrDefault().ToString() : "";
			strs[(int)Items.容積] = load.Volume.HasValue ? load.Volume.GetValueOrDefault().ToString() : "";
			strs[(int)Items.人員] = load.PeopleCount.HasValue ? load.PeopleCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.外気量] = load.OutdoorAirVolume.HasValue ? load.OutdoorAirVolume.GetValueOrDefault().ToString() : "";

            var isl = load.IndoorLoad;
            strs[(int)Items.冷_室内SH_9] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_12] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_14] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_16] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_9] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_12] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_14] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_16] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

			var ool = load.OutdoorAirLoad;
			strs[(int)Items.冷_外気TH_9] = ool.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_12] = ool.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_14] = ool.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_16] = ool.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

			var l = load.Total;
            strs[(int)Items.冷_合計TH_9] = l.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_12] = l.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_14] = l.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_16] = l.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_単位負荷] = load.TotalUnit(HeatType.全熱, l.SummerTHMaxTime()).GetValueOrDefault(decimal.Zero).ToString();

            strs[(int)Items.暖_室内TH] = isl.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_外気TH] = ool.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_合計TH] = l.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_単位負荷] = load.TotalUnit(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();

            return string.Join(joinChr, strs);
		}

		/// <summary>
		/// Builds a single-room row for one category. Floor, number, name and quantities come from
		/// the Room itself, so they are the same for every category. Only the load columns change
		/// with laod.
		/// </summary>
		private string getRoomLoadRow(string zoneName, LoadTotalType loadtotalType, Room room, RoomLoadTotalValue laod)
		{
			var strs = new string[Enum.GetValues(typeof(Items)).Length];
			strs[(int)Items.系統] = zoneName;
            strs[(int)Items.集計区分] = Constant.LoadTotals[loadtotalType].Name;
			strs[(int)Items.階] = room.FloorName;
			strs[(int)Items.室番号] = room.Number;
			strs[(int)Items.名称] = room.Name;
			// Fixed at "1" because GetTSV writes one row per room instance instead of one row
			// carrying RoomCount.
			strs[(int)Items.室数] = "1";
			strs[(int)Items.面積] = (room.Area.HasValue) ? room.Area.GetValueOrDefault().ToString() : "";
			strs[(int)Items.容積] = (room.Volume.HasValue) ? room.Volume.GetValueOrDefault().ToString() : "";
			strs[(int)Items.人員] = (room.HumanLoadPeopleCount.HasValue) ? room.HumanLoadPeopleCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.外気量] = (room.OutdoorAirDesign.HasValue) ? room.OutdoorAirDesign.GetValueOrDefault().ToString() : "";
            // Room loads expose indoor load as IndoorLoadTotal, where the zone value types use
            // IndoorLoad; the columns filled are the same.
            var isl = laod.IndoorLoadTotal;
            strs[(int)Items.冷_室内SH_9] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_12] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_14] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_16] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_9] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_12] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_14] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_16] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

            var ool = laod.OutdoorAirLoad;
			strs[(int)Items.冷_外気TH_9] = ool.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_12] = ool.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_14] = ool.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_16] = ool.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

			var l = laod.LoadTotal;
            strs[(int)Items.冷_合計TH_9] = l.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_12] = l.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_14] = l.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_16] = l.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            // As in the zone rows, the cooling unit load is read at the hour of peak summer total
            // heat, which can differ from room to room.
            strs[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.全熱, l.SummerTHMaxTime()).GetValueOrDefault(decimal.Zero).ToString();

            strs[(int)Items.暖_室内TH] = isl.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_外気TH] = ool.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_合計TH] = l.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();

            return string.Join(joinChr, strs);
		}

		/// <summary>
		/// Category total row written after a category's room rows. It has the same layout as
		/// getZoneLoadTotalRow, but it is labelled with the given category and takes that
		/// category's value directly.
		/// </summary>
		private string getRoomLoadTotalRow(string zoneName, LoadTotalType loadtotalType, ZoneLoadTotalValue laod)
		{
			var strs = new string[Enum.GetValues(typeof(Items)).Length];
			strs[(int)Items.系統] = zoneName;
            strs[(int)Items.集計区分] = Constant.LoadTotals[loadtotalType].Name;
            strs[(int)Items.名称] = "（合計）";
			// Room count and other quantities come from the category's aggregate value, so they
			// need not match the number of room rows written above.
			strs[(int)Items.室数] = laod.RoomCount.HasValue ? laod.RoomCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.面積] = laod.FloorArea.HasValue ? laod.FloorArea.GetValueOrDefault().ToString() : "";
			strs[(int)Items.容積] = laod.Volume.HasValue ? laod.Volume.GetValueOrDefault().ToString() : "";
			strs[(int)Items.人員] = laod.PeopleCount.HasValue ? laod.PeopleCount.GetValueOrDefault().ToString() : "";
			strs[(int)Items.外気量] = laod.OutdoorAirVolume.HasValue ? laod.OutdoorAirVolume.GetValueOrDefault().ToString() : "";

            var isl = laod.IndoorLoad;
            strs[(int)Items.冷_室内SH_9] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_12] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_14] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内SH_16] = isl.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_9] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_12] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_14] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_室内LH_16] = isl.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

            var ool = laod.OutdoorAirLoad;
			strs[(int)Items.冷_外気TH_9] = ool.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_12] = ool.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_14] = ool.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
			strs[(int)Items.冷_外気TH_16] = ool.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();

			var l = laod.Total;
            strs[(int)Items.冷_合計TH_9] = l.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_12] = l.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_14] = l.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_合計TH_16] = l.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.冷_単位負荷] = laod.TotalUnit(HeatType.全熱, l.SummerTHMaxTime()).GetValueOrDefault(decimal.Zero).ToString();

            strs[(int)Items.暖_室内TH] = isl.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_外気TH] = ool.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_合計TH] = l.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();
            strs[(int)Items.暖_単位負荷] = laod.TotalUnit(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(decimal.Zero).ToString();

            return string.Join(joinChr, strs);
		}
	}
}
