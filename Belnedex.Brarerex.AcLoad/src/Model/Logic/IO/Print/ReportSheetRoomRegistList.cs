using Belnedex.CommonEntity;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{



	/// <summary>
	/// 室登録リストの書式に出力するレポートシートクラス
	/// </summary>
	public class ReportSheetRoomRegistList : ReportSheet
	{

		/// <summary>
		/// エクセルセルの列（桁）位置を表す列挙（使用しているカラムのみ記述）
		/// </summary>
		private enum xlCell : int
		{
			/// <summary>
			///  階（左テーブル）
			/// </summary>
			階 = 1,
			/// <summary>
			///  室番号
			/// </summary>
			室番号 = 2,
			/// <summary>
			///  室名
			/// </summary>
			室名 = 3,
			/// <summary>
			///  床面積式
			/// </summary>
			床面積式 = 4,
			/// <summary>
			///  床面積
			/// </summary>
			床面積 = 5,
			/// <summary>
			///  階高
			/// </summary>
			階高 = 6,
			/// <summary>
			///  天井高
			/// </summary>
			天井高 = 7,
			/// <summary>
			///  室容積
			/// </summary>
			室容積 = 8,
			/// <summary>
			///  室数
			/// </summary>
			室数 = 9,
			/// <summary>
			///  系統（右テーブル）
			/// </summary>
			系統 = 91,
			/// <summary>
			///  備考
			/// </summary>
			備考 = 92,
			/// <summary>
			///  空調室
			/// </summary>
			空調室 = 93,
			/// <summary>
			///  構造体計算
			/// </summary>
			構造体計算 = 94,
			/// <summary>
			///  温湿度．参照室名
			/// </summary>
			温湿度_参照室名 = 21,
			/// <summary>
			///  温湿度．夏　DB
			/// </summary>
			温湿度_夏_DB = 22,
			/// <summary>
			///  温湿度．夏　RH
			/// </summary>
			温湿度_夏_RH = 23,
			/// <summary>
			///  温湿度．夏　h
			/// </summary>
			温湿度_夏_h = 24,
			/// <summary>
			///  温湿度．夏　x
			/// </summary>
			温湿度_夏_x = 25,
			/// <summary>
			///  温湿度．冬　DB
			/// </summary>
			温湿度_冬_DB = 26,
			/// <summary>
			///  温湿度．冬　RH
			/// </summary>
			温湿度_冬_RH = 27,
			/// <summary>
			///  温湿度．冬　h
			/// </summary>
			温湿度_冬_h = 28,
			/// <summary>
			///  温湿度．冬　x
			/// </summary>
			温湿度_冬_x = 29,
			/// <summary>
			///  照明．参照室名
			/// </summary>
			照明_参照室名 = 21,
			/// <summary>
			///  照明．照明器具　台消費電力
			/// </summary>
			照明_照明器具_台消費電力 = 22,
			/// <summary>
			///  照明．照明器具　台数
			/// </summary>
			照明_照明器具_台数 = 23,
			/// <summary>
			///  照明．照明器具　形式
			/// </summary>
			照明_照明器具_形式 = 24,
			/// <summary>
			///  照明．照明器具　設計照度
			/// </summary>
			照明_照明器具_設計照度 = 25,
			/// <summary>
			///  照明．照明器具　消費電力
			/// </summary>
			照明_照明器具_消費電力 = 26,
			/// <summary>
			///  照明．照明器具　補正照度
			/// </summary>
			照明_照明器具_補正照度 = 27,
			/// <summary>
			/// 照明．照明器具　蛍光灯器具による補正
			/// </summary>
			照明_照明器具_蛍光灯器具による補正=28,
			/// <summary>
			///  照明．電力消費量
			/// </summary>
			照明_電力消費量 = 29,
			/// <summary>
			/// 照明．電力消費量　合計
			/// </summary>
			照明_電力消費量合計=30,
			/// <summary>
			///  人体．参照室名
			/// </summary>
			人体_参照室名 = 51,
			/// <summary>
			///  人体．密度
			/// </summary>
			人体_密度 = 52,
			/// <summary>
			///  人体．人数
			/// </summary>
			人体_人数 = 53,
			/// <summary>
			///  人体．発熱量　SH
			/// </summary>
			人体_発熱量_SH = 54,
			/// <summary>
			///  人体．発熱量　LH
			/// </summary>
			人体_発熱量_LH = 55,
			/// <summary>
			///  機器．事務機器　参照室名
			/// </summary>
			機器_事務機器_参照室名 = 21,
			/// <summary>
			///  機器．事務機器　消費電力
			/// </summary>
			機器_事務機器_消費電力 = 22,
			/// <summary>
			///  機器．事務機器　負荷率
			/// </summary>
			機器_事務機器_負荷率 = 23,
			/// <summary>
			///  機器．複写機　消費電力
			/// </summary>
			機器_複写機_消費電力 = 24,
			/// <summary>
			///  機器．複写機　負荷率
			/// </summary>
			機器_複写機_負荷率 = 25,
			/// <summary>
			///  その他．SH
			/// </summary>
			その他_SH = 26,
			/// <summary>
			///  その他．LH
			/// </summary>
			その他_LH = 27,
			/// <summary>
			///  すきま．窓サッシ　計算条件
			/// </summary>
			すきま_窓サッシ_計算条件 = 51,
			/// <summary>
			///  すきま．窓サッシ　風量　夏
			/// </summary>
			すきま_窓サッシ_風量_夏 = 52,
			/// <summary>
			///  すきま．窓サッシ　風量　冬
			/// </summary>
			すきま_窓サッシ_風量_冬 = 53,
			/// <summary>
			///  外気．外気量　1人当り
			/// </summary>
			外気_外気量_1人当り = 81,
			/// <summary>
			///  外気．外気量　室当り
			/// </summary>
			外気_外気量_室当り = 82,
			/// <summary>
			///  外気．全熱交換器　計算
			/// </summary>
			外気_全熱交換器_計算 = 83,
			/// <summary>
			///  外気．全熱交換効率　夏
			/// </summary>
			外気_全熱交換効率_夏 = 84,
			/// <summary>
			///  外気．全熱交換効率　冬
			/// </summary>
			外気_全熱交換効率_冬 = 85,
			/// <summary>
			///  外気．換気外気量　換気回数
			/// </summary>
			外気_換気外気量_換気回数 = 86,
			/// <summary>
			///  外気．換気外気量　室当り
			/// </summary>
			外気_換気外気量_室当り = 87,
			/// <summary>
			///  外気．必要外気量
			/// </summary>
			外気_必要外気量 = 88,
			/// <summary>
			///  外気．設計外気量
			/// </summary>
			外気_設計外気量 = 89,
			/// <summary>
			///  外気．全熱交換器　通過率
			/// </summary>
			外気_全熱交換器_通過率 = 90,
			/// <summary>
			///  計算条件．空調区分
			/// </summary>
			計算条件_空調区分 = 21,
			/// <summary>
			///  計算条件．天井高　暖房設計用屋内温度補正　条件
			/// </summary>
			計算条件_天井高暖房設計用屋内温度補正_条件 = 22,
			/// <summary>
			///  計算条件．天井高　暖房設計用屋内温度補正　係数
			/// </summary>
			計算条件_天井高暖房設計用屋内温度補正_係数 = 23,
			/// <summary>
			///  計算条件．SH負荷補正係数　冷房　余裕
			/// </summary>
			計算条件_顕熱負荷補正係数_冷房_余裕 = 24,
			/// <summary>
			///  計算条件．SH負荷補正係数　冷房　間欠運転
			/// </summary>
			計算条件_顕熱負荷補正係数_冷房_間欠運転 = 25,
			/// <summary>
			///  計算条件．SH負荷補正係数　冷房　送風機負荷
			/// </summary>
			計算条件_顕熱負荷補正係数_冷房_送風機負荷 = 26,
			/// <summary>
			///  計算条件．SH負荷補正係数　暖房　余裕
			/// </summary>
			計算条件_顕熱負荷補正係数_暖房_余裕 = 27,
			/// <summary>
			///  計算条件．SH負荷補正係数　暖房　間欠運転
			/// </summary>
			計算条件_顕熱負荷補正係数_暖房_間欠運転 = 28,
			/// <summary>
			///  計算条件．方位係数　室内側北
			/// </summary>
			計算条件_方位係数1 = 29,
			/// <summary>
			///  計算条件．方位係数　室内側北東
			/// </summary>
			計算条件_方位係数2 = 30,
			/// <summary>
			///  計算条件．方位係数　室内側東
			/// </summary>
			計算条件_方位係数3 = 31,
			/// <summary>
			///  計算条件．方位係数　室内側南東
			/// </summary>
			計算条件_方位係数4 = 32,
			/// <summary>
			///  計算条件．方位係数　室内側南
			/// </summary>
			計算条件_方位係数5 = 33,
			/// <summary>
			///  計算条件．方位係数　室内側南西
			/// </summary>
			計算条件_方位係数6 = 34,
			/// <summary>
			///  計算条件．方位係数　室内側西
			/// </summary>
			計算条件_方位係数7 = 35,
			/// <summary>
			///  計算条件．方位係数　室内側北西
			/// </summary>
			計算条件_方位係数8 = 36,
			/// <summary>
			///  計算条件．方位係数　室外側北
			/// </summary>
			計算条件_方位係数9 = 37,
			/// <summary>
			///  計算条件．方位係数　室外側北東
			/// </summary>
			計算条件_方位係数10 = 38,
			/// <summary>
			///  計算条件．方位係数　室外側東
			/// </summary>
			計算条件_方位係数11 = 39,
			/// <summary>
			///  計算条件．方位係数　室外側南東
			/// </summary>
			計算条件_方位係数12 = 40,
			/// <summary>
			///  計算条件．方位係数　室外側南
			/// </summary>
			計算条件_方位係数13 = 41,
			/// <summary>
			///  計算条件．方位係数　室外側南西
			/// </summary>
			計算条件_方位係数14 = 42,
			/// <summary>
			///  計算条件．方位係数　室外側西
			/// </summary>
			計算条件_方位係数15 = 43,
			/// <summary>
			///  計算条件．方位係数　室外側北西
			/// </summary>
			計算条件_方位係数16 = 44,
			/// <summary>
			///  計算条件．方位係数　室外側上
			/// </summary>
			計算条件_方位係数17 = 45,
			/// <summary>
			///  計算条件．方位係数　室外側下
			/// </summary>
			計算条件_方位係数18 = 46,
			/// <summary>
			///  計算条件．ブラインド　9時の開閉条件
			/// </summary>
			計算条件_ブラインド条件_9時の開閉条件 = 47,
			/// <summary>
			///  計算条件．ブラインド　12・14・16時の開閉条件
			/// </summary>
			計算条件_ブラインド条件_12_14_16時の開閉条件 = 48,
			/// <summary>
			///  計算条件．ブラインド　開いている上限の日射熱取得量
			/// </summary>
			計算条件_ブラインド条件_開いている上限の日射熱取得量 = 49,
			/// <summary>
			///  計算条件．冬期の内部発熱負荷計算　計算
			/// </summary>
			計算条件_冬期の内部発熱負荷計算_計算 = 50,
			/// <summary>
			///  計算条件．冬期の内部発熱負荷計算　照明負荷率
			/// </summary>
			計算条件_冬期の内部発熱負荷計算_照明負荷率 = 51,
			/// <summary>
			///  計算条件．冬期の内部発熱負荷計算　人体負荷率
			/// </summary>
			計算条件_冬期の内部発熱負荷計算_人体負荷率 = 52,
			/// <summary>
			///  計算条件．冬期の内部発熱負荷計算　機器負荷率
			/// </summary>
			計算条件_冬期の内部発熱負荷計算_機器負荷率 = 53,
			/// <summary>
			///  計算条件．冬期の内部発熱負荷計算　その他負荷率
			/// </summary>
			計算条件_冬期の内部発熱負荷計算_その他負荷率 = 54,
			/// <summary>
			///  計算条件．熱負荷値　負数条件　冷房
			/// </summary>
			計算条件_熱負荷値負数条件_冷房 = 55,
			/// <summary>
			///  計算条件．熱負荷値　負数条件　暖房
			/// </summary>
			計算条件_熱負荷値負数条件_暖房 = 56,
			/// <summary>
			///  タイトル
			/// </summary>
			タイトル = 201,
			/// <summary>
			/// 最終行
			/// </summary>
			最終行 = 100


		}




		/// <summary>
		/// ロガー
		/// </summary>
		private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

		/// <summary>
		/// 室登録リストの書式種別
		/// </summary>
		protected RoomPrintFormType type;
		/// <summary>
		/// 出力対象の室リスト
		/// </summary>
		private List<int> outputRooms;

		/// <summary>
		/// 室空調の項目を出力する場合はtrue
		/// </summary>
		private bool roomAirConditionFlag;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="pageNumber">ページ番号</param>
		/// <param name="type">室登録リストの書式種別</param>
		/// <param name="outputRooms">出力対象の室リスト</param>
		public ReportSheetRoomRegistList(Belnedex.ExBook.AS.PageNumber pageNumber, RoomPrintFormType type, List<int> outputRooms = null) : base(pageNumber)
		{
			// The flag is read once, here. It picks the template below and also decides whether
			// setDataRoomName writes the air-conditioned-room cell, so both always follow the same
			// setting.
			this.roomAirConditionFlag = BM.DocData.Information.IsRoomAirConditionEnabled;

			// Each form type has two templates, one with and one without the room air-conditioning
			// column. Many xlCell values are shared between forms (21, 51 and 81 each appear
			// several times), so a value only means something in the template chosen for its own
			// form.
			this.type = type;
			switch (this.type)
			{
				case RoomPrintFormType.寸法_設計用屋内条件:
					if (this.roomAirConditionFlag)
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_寸法_設計用屋内条件_室空調有り_テンプレート);
					}
					else
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_寸法_設計用屋内条件_テンプレート);
					}
					break;
				case RoomPrintFormType.照明_人体:
					if (this.roomAirConditionFlag)
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_照明_人体_室空調有り_テンプレート);
					}
					else
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_照明_人体_テンプレート);
					}
					break;
				case RoomPrintFormType.その他内部発熱_すきま風_外気:
					if (this.roomAirConditionFlag)
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_その他_すきま_外気_室空調有り_テンプレート);
					}
					else
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_その他_すきま_外気_テンプレート);
					}
					break;
				case RoomPrintFormType.計算条件:
					if (this.roomAirConditionFlag)
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_計算条件_室空調有り_テンプレート);
					}
					else
					{
						_sheetName = Constant.ExcelSheetName(ExcelSheet.室登録リスト_計算条件_テンプレート);
					}
					break;
				// For any other form type the constructor returns early. _sheetName and
				// outputRooms are left as they are.
				default:
					return;
			}
			// A null list means every room in the document is printed. Otherwise only rooms whose
			// ID is in the list are printed.
			this.outputRooms = outputRooms;
		}

		/// <summary>
		/// シートの印刷範囲を更新する
		/// </summary>
		/// <returns></returns>
		public override bool UpdateSheet(Belnedex.ExBook.AS.ExSheet sourceSheet)
		{
			logger.Info(LogUtility.GetStartLog());

			Belnedex.ExBook.AS.ExSheet sheet = sourceSheet;

			// The output sheet is a copy of the template under its output name. The name is added
			// to sheetNames, and the template itself is never written to.
			string newSheetName = Constant.OutputExcelSheetName(this._sheetName);
			sheetNames.Add(newSheetName);
			sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName, sourceSheet);

			// テンプレートがA3縦なのでシートを似たような出力形式にする為、用紙方向を横に変更
			sheet.PageOrientation = Belnedex.ExBook.AS.ExSheet.PageOrientations.Landscape;

			// The rows of the 階 and 最終行 cells bound the room rows of one page, so a page holds
			// lastRow - firstRow + 1 rooms.
			int firstRow = sheet.GetRow((int)xlCell.階);
			int lastRow = sheet.GetRow((int)xlCell.最終行);
			// The count is a decimal so that the division below keeps its fraction before
			// Math.Ceiling. With integers, a partly filled last page would be dropped from the
			// page total.
			decimal totalRoom = 0;
			// This first pass only counts the rooms that will be printed, using the same filter as
			// the writing loop, so the total page count is known before the first title is
			// written.
			foreach (Room room in BM.DocData.Rooms)
			{
				if (outputRooms == null || outputRooms.Contains(room.ID))
				{
					totalRoom = totalRoom + 1;
				}
			}
			// Example: first row 10, last row 39 gives 30 rooms per page, and 61 rooms give
			// Ceiling(61 / 30) = 3 pages. With no matching rooms this is 0, the loop below writes
			// nothing, and the title cell is never set.
			int pageSize = (int)Math.Ceiling(totalRoom / (decimal)(lastRow - firstRow + 1));
			// This is the row offset of the current room from firstRow on the current page. It
			// goes back to 0 at each new page.
			int cellOffsetRow = 0;

			// Rooms are printed in ViewOrder. The counting pass above does not need an order
			// because it only counts.
			foreach (Room room in BM.DocData.Rooms.OrderBy(x => x.ViewOrder))
			{
				// This filter must stay identical to the one in the counting pass, or the
				// "n/total" page numbers will not match the pages actually produced.
				if (outputRooms == null || outputRooms.Contains(room.ID))
				{
					// The page-full check runs before a room is written, so a new page is added
					// only when another room actually needs it. No empty trailing page is created.
					if (firstRow + cellOffsetRow > lastRow)
					{
						// The offset is reset before AddPage, so the next room is written to the
						// first row of the new page. The title below reads sheet.PageCount after
						// AddPage, so it shows the number of the new page.
						cellOffsetRow = 0;
						AddPage(sheet);
					}

					// ページ番号設定
					if (cellOffsetRow == 0)
					{
						// The "[n/total]" suffix is only added when the output spans more than one
						// page. A single page shows just the sheet name.
						if (pageSize > 1)
						{

							// Example: on the second of three pages the title reads the sheet name
							// followed by " [2/3]".
							sheet.SetValue((int)xlCell.タイトル, newSheetName + string.Format(" [{0}/{1}]", sheet.PageCount, pageSize));
						}
						else
						{
							sheet.SetValue((int)xlCell.タイトル, newSheetName);
						}
					}


					// 階名・室番号・室名
					this.setDataRoomName(sheet, room, cellOffsetRow);

					// The room name columns are written for every form above. Only the columns of
					// the chosen form are written here, because the other forms' xlCell values
					// point at cells of other templates.
					switch (this.type)
					{
						case RoomPrintFormType.寸法_設計用屋内条件:
							this.setDataRoomSize(sheet, room, cellOffsetRow);
							this.setDataIndoorCondition(sheet, room, cellOffsetRow);
							this.setDataZone(sheet, room, cellOffsetRow);
							this.setDataNote(sheet, room, cellOffsetRow);
							break;
						case RoomPrintFormType.照明_人体:
							this.setDataLightingLoad(sheet, room, cellOffsetRow);
							this.setDataHumanLoad(sheet, room, cellOffsetRow);
							break;
						case RoomPrintFormType.その他内部発熱_すきま風_外気:
							this.setDataOtherLoad(sheet, room, cellOffsetRow);
							this.setDataDraftLoad(sheet, room, cellOffsetRow);
							this.setDataOutdoorAir(sheet, room, cellOffsetRow);
							break;
						case RoomPrintFormType.計算条件:
							this.setDataCalcCondition(sheet, room, cellOffsetRow);
							break;
						default:
							break;
					}

					// The offset moves on only for rooms that were printed, so skipped rooms leave
					// no blank rows.
					cellOffsetRow++;
				}
			}

			logger.Info(LogUtility.GetEndLog());

			return true;
		}

		#region 階名・室番号・室名
		/// <summary>
		/// 階名・室番号・室名
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataRoomName(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 階（左テーブル）
			sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);
			// 室番号
			sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);
			// 室名
			sheet.SetValue((int)xlCell.室名, cellOffsetRow, 0, room.Name);

			// 室空調有り／無しで出力セルを制御
			if (this.roomAirConditionFlag)
				if (room.C_IsAirCondition == true)
				{
					// 空調室
					sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "○");
				}
				else
				{
					// 空調室
					sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "");
				}
		}
		#endregion

		#region 寸法．設計用屋内条件

		/// <summary>
		/// 寸法(室条件)
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataRoomSize(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 床面積式
			sheet.SetValue((int)xlCell.床面積式, cellOffsetRow, 0, room.AreaExpression);
			// 床面積
			sheet.SetValue((int)xlCell.床面積, cellOffsetRow, 0, room.Area);
			// 階高
			sheet.SetValue((int)xlCell.階高, cellOffsetRow, 0, room.FloorHeight);
			// 天井高
			sheet.SetValue((int)xlCell.天井高, cellOffsetRow, 0, room.CeilingHeight);
			// 室容積 
			sheet.SetValue((int)xlCell.室容積, cellOffsetRow, 0, room.Volume);
			// 室数
			sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, room.RoomCount);
		}

		/// <summary>
		/// 温湿度
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataIndoorCondition(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// When no indoor-condition entry matches the room's reference ID, the reference name
			// shows the direct-input label. The temperature and humidity values are still taken
			// from the room either way.
			IndoorCondition indoorCondition = BM.DocData.IndoorConditions.Find(
				delegate(IndoorCondition x) { return x.ID == room.IndoorConditionRoomID; }
			);
			if (indoorCondition != null)
			{
				// 参照室名
				sheet.SetValue((int)xlCell.温湿度_参照室名, cellOffsetRow, 0, indoorCondition.Name);
			}
			else
			{
				// 参照室名
				sheet.SetValue((int)xlCell.温湿度_参照室名, cellOffsetRow, 0, Constant.DirectInput);
			}

			// 温湿度・夏・DB
			sheet.SetValue((int)xlCell.温湿度_夏_DB, cellOffsetRow, 0, room.IndoorConditionDB(SeasonType.夏));
			// 温湿度・夏・RH
			sheet.SetValue((int)xlCell.温湿度_夏_RH, cellOffsetRow, 0, room.IndoorConditionTempRH(SeasonType.夏));
			// 温湿度・夏・h
			sheet.SetValue((int)xlCell.温湿度_夏_h, cellOffsetRow, 0, room.IndoorConditionTempH(SeasonType.夏));
			// 温湿度・夏・x
			sheet.SetValue((int)xlCell.温湿度_夏_x, cellOffsetRow, 0, room.IndoorConditionTempX(SeasonType.夏));
			// 温湿度・冬・DB
			sheet.SetValue((int)xlCell.温湿度_冬_DB, cellOffsetRow, 0, room.IndoorConditionDB(SeasonType.冬));
			// 温湿度・冬・RH
			sheet.SetValue((int)xlCell.温湿度_冬_RH, cellOffsetRow, 0, room.IndoorConditionTempRH(SeasonType.冬));
			// 温湿度・冬・h
			sheet.SetValue((int)xlCell.温湿度_冬_h, cellOffsetRow, 0, room.IndoorConditionTempH(SeasonType.冬));
			// 温湿度・冬・x
			sheet.SetValue((int)xlCell.温湿度_冬_x, cellOffsetRow, 0, room.IndoorConditionTempX(SeasonType.冬));
		}

		/// <summary>
		/// 系統
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataZone(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 系統・系統名
			Zone zone = BM.DocData.ReadZone(room.ZoneID);
			// A room with no zone gets an empty string, so the template cell is overwritten and
			// shows nothing.
			if (zone != null)
			{
				sheet.SetValue((int)xlCell.系統, cellOffsetRow, 0, zone.Name);
			}
			else
			{
				sheet.SetValue((int)xlCell.系統, cellOffsetRow, 0, "");
			}
		}

		/// <summary>
		/// 備考
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataNote(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 備考
			sheet.SetValue((int)xlCell.備考, cellOffsetRow, 0, room.Note);
		}
		#endregion

		#region 照明．人体
		/// <summary>
		/// 照明
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataLightingLoad(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// The RoomLightShohi reference ID marks input by per-unit power consumption. In this
			// mode only the per-unit figures are printed, and the fixture, illuminance and
			// correction cells are left as the template has them.
			if (room.LightingLoadRoomID == Constant.RoomLightShohi)
			{
				sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, Constant.PowerConsumptionInput);
				sheet.SetValue((int)xlCell.照明_照明器具_台消費電力, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerUnit);
				// The unit count is printed only if a per-unit consumption is set or the count is
				// non-zero. This keeps the cell blank rather than showing 0 when neither was
				// entered.
				if (room.LightingLoadPowerConsumptionPerUnit != null || room.LightingLoadUnitCount.GetValueOrDefault() != 0)
				{
					sheet.SetValue((int)xlCell.照明_照明器具_台数, cellOffsetRow, 0, room.LightingLoadUnitCount);
				}
			}
			else
			{
				// When the reference ID does not match a lighting entry, only the direct-input
				// label is printed. The fixture details are skipped.
				LightingPowerConsumption room2 = BM.DocData.LightingPowerConsumptions.Find(
					x => x.ID == room.LightingLoadRoomID
				);
				if (room2 != null)
				{
					// 参照室名
					sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, room2.Name);

					// The fixture type is nullable, and a missing type leaves its cell blank.
					if (room.LightingLoadType != null)
					{
						sheet.SetValue((int)xlCell.照明_照明器具_形式, cellOffsetRow, 0, Constant.LightFormTypeName(room.LightingLoadType.Value));
					}
					sheet.SetValue((int)xlCell.照明_照明器具_設計照度, cellOffsetRow, 0, room.LightingLoadStandardIllumination);
					sheet.SetValue((int)xlCell.照明_照明器具_消費電力, cellOffsetRow, 0, room.LightingLoadPowerConsumption);
					sheet.SetValue((int)xlCell.照明_照明器具_補正照度, cellOffsetRow, 0, room.LightingLoadCorrectedIllumination);
					sheet.SetValue((int)xlCell.照明_照明器具_蛍光灯器具による補正, cellOffsetRow, 0, room.LightingLoadcorrectionCoef);
				}
				else
				{
					sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, Constant.DirectInput);
				}
			}
			// Consumption per square metre is printed in every mode except per-unit input. The
			// room total on the next line is always printed.
			if (room.LightingLoadRoomID != Constant.RoomLightShohi)
			{
				sheet.SetValue((int)xlCell.照明_電力消費量, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerSquareMeter);
			}
			sheet.SetValue((int)xlCell.照明_電力消費量合計, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerRoom);
		}

		/// <summary>
		/// 人体
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataHumanLoad(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// As with the other loads, a reference ID with no match prints the direct-input label.
			// The density, head count and heat values still come from the room.
			HumanCalorificValue room2 = BM.DocData.HumanCalorificValues.Find(
				delegate(HumanCalorificValue x) { return x.ID == room.HumanLoadRoomID; }
			);
			if (room2 != null)
			{
				// 参照室名
				sheet.SetValue((int)xlCell.人体_参照室名, cellOffsetRow, 0, room2.Name);
			}
			else
			{
				sheet.SetValue((int)xlCell.人体_参照室名, cellOffsetRow, 0, Constant.DirectInput);
			}

			// 室人密度
			sheet.SetValue((int)xlCell.人体_密度, cellOffsetRow, 0, room.HumanLoadPeopleDensity);
			// 室人数
			sheet.SetValue((int)xlCell.人体_人数, cellOffsetRow, 0, room.HumanLoadPeopleCount);
			// 発熱量・SH
			sheet.SetValue((int)xlCell.人体_発熱量_SH, cellOffsetRow, 0, room.HumanLoad(HeatType.顕熱));
			// 発熱量・LH
			sheet.SetValue((int)xlCell.人体_発熱量_LH, cellOffsetRow, 0, room.HumanLoad(HeatType.潜熱));
		}
		#endregion

		#region その他．すきま．外気
		/// <summary>
		/// その他
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataOtherLoad(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// When no office-machine entry matches, the direct-input label is printed. The
			// consumption, load-rate and other SH/LH values are still written from the room.
			OfficeMachinePowerConsumption room2 = BM.DocData.OfficeMachinePowerConsumptions.Find(
				x => x.ID == room.OtherLoadRoomID
			);
			if (room2 != null)
			{
				// 事務機器
				sheet.SetValue((int)xlCell.機器_事務機器_参照室名, cellOffsetRow, 0, room2.Name);
			}
			else
			{
				sheet.SetValue((int)xlCell.機器_事務機器_参照室名, cellOffsetRow, 0, Constant.DirectInput);
			}
			// 事務機器・消費電力
			sheet.SetValue((int)xlCell.機器_事務機器_消費電力, cellOffsetRow, 0, room.OtherLoadOAPowerConsumption);
			// 事務機器・負荷率
			sheet.SetValue((int)xlCell.機器_事務機器_負荷率, cellOffsetRow, 0, room.OtherLoadOALoadRate);
			// 複写機・消費電力
			sheet.SetValue((int)xlCell.機器_複写機_消費電力, cellOffsetRow, 0, room.OtherLoadLargePowerConsumption);
			// 複写機・負荷率
			sheet.SetValue((int)xlCell.機器_複写機_負荷率, cellOffsetRow, 0, room.OtherLoadLargeLoadRate);
			// その他・SH
			sheet.SetValue((int)xlCell.その他_SH, cellOffsetRow, 0, room.OtherLoad(HeatType.顕熱));
			// その他・LH
			sheet.SetValue((int)xlCell.その他_LH, cellOffsetRow, 0, room.OtherLoad(HeatType.潜熱));
		}
		/// <summary>
		/// すきま
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataDraftLoad(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 計算条件
			sheet.SetValue((int)xlCell.すきま_窓サッシ_計算条件, cellOffsetRow, 0, Constant.SashDraftCalcTypeName(room.DraftLoadSashCalcCategory));
			// Summer and winter air volumes are only printed when the sash infiltration is
			// calculated from window area. For any other calculation type the volume cells stay
			// blank.
			if (room.DraftLoadSashCalcCategory == SashDraftCalcType.窓面積より計算)
			{
				// 風量・夏
				sheet.SetValue((int)xlCell.すきま_窓サッシ_風量_夏, cellOffsetRow, 0, BM.DocData.GetDraftSashWindVolume(room.ID, SeasonType.夏));
				// 風量・冬
				sheet.SetValue((int)xlCell.すきま_窓サッシ_風量_冬, cellOffsetRow, 0, BM.DocData.GetDraftSashWindVolume(room.ID, SeasonType.冬));
			}
		}
		/// <summary>
		/// 外気
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataOutdoorAir(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 外気量・1人当り
			sheet.SetValue((int)xlCell.外気_外気量_1人当り, cellOffsetRow, 0, room.OutdoorAirPerPpeople);
			// 外気量・室当り
			sheet.SetValue((int)xlCell.外気_外気量_室当り, cellOffsetRow, 0, room.OutdoorAirPerRoom);
			// 換気外気量・換気回数
			sheet.SetValue((int)xlCell.外気_換気外気量_換気回数, cellOffsetRow, 0, room.OutdoorAirTimes);
			// 換気外気量・室当り
			sheet.SetValue((int)xlCell.外気_換気外気量_室当り, cellOffsetRow, 0, room.OutdoorAirPerRoomVentilation);
			// 必要外気量
			sheet.SetValue((int)xlCell.外気_必要外気量, cellOffsetRow, 0, room.OutdoorAirRequired);
			// 設計外気量
			sheet.SetValue((int)xlCell.外気_設計外気量, cellOffsetRow, 0, room.OutdoorAirDesign);
			// Any value other than true prints "しない", and the efficiency and pass-rate cells are
			// left blank.
			if (room.OutdoorAirIsCalc == true)
			{
				// 全熱交換器・計算
				sheet.SetValue((int)xlCell.外気_全熱交換器_計算, cellOffsetRow, 0, "する");
				// 全熱交換効率・夏
				sheet.SetValue((int)xlCell.外気_全熱交換効率_夏, cellOffsetRow, 0, room.OutdoorAirRate(SeasonType.夏));
				// 全熱交換効率・冬
				sheet.SetValue((int)xlCell.外気_全熱交換効率_冬, cellOffsetRow, 0, room.OutdoorAirRate(SeasonType.冬));
				sheet.SetValue((int)xlCell.外気_全熱交換器_通過率, cellOffsetRow, 0, room.OutdoorAirPassingRate);
			}
			else
			{
				// 全熱交換器・計算
				sheet.SetValue((int)xlCell.外気_全熱交換器_計算, cellOffsetRow, 0, "しない");
			}
		}
		#endregion

		#region 計算条件
		/// <summary>
		/// 計算条件
		/// </summary>
		/// <param name="sheet"></param>
		/// <param name="room"></param>
		/// <param name="cellOffsetRow"></param>
		private void setDataCalcCondition(Belnedex.ExBook.AS.ExSheet sheet, Room room, int cellOffsetRow)
		{
			// 空調区分
			sheet.SetValue((int)xlCell.計算条件_空調区分, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.AirconCalcType));
			// 天井高暖房設計用屋内温度補正　条件
			sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_条件, cellOffsetRow, 0, Constant.CeilingTempCorrectionConditionTypeName(room.CeilingTempCorrectionCondition));
			// 天井高暖房設計用屋内温度補正　係数
			if (room.CeilingTempCorrectionCondition == Belnedex.Brarerex.AcLoad6.Model.CeilingTempCorrectionConditionType.直接入力)
			{
				// With direct input the entered coefficient is printed. With 補正しない no coefficient
				// is printed at all. Every other condition prints the coefficient found by lookup.
				sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_係数, cellOffsetRow, 0, room.CeilingTempCorrectionCoefDirectInput);
			}
			else if (room.CeilingTempCorrectionCondition != Belnedex.Brarerex.AcLoad6.Model.CeilingTempCorrectionConditionType.補正しない)
			{
				sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_係数, cellOffsetRow, 0, room.CeilingTempCorrectionCoefSearch);
			}
			// SH負荷補正係数・冷房・余裕
			sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_余裕, cellOffsetRow, 0, room.SHLoadCorrectionCoefMargin(AirconType.C));
			// SH負荷補正係数・冷房・間欠運転
			sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_間欠運転, cellOffsetRow, 0, room.SHLoadCorrectionCoefIntermittent(AirconType.C));
			// SH負荷補正係数・冷房・送風機負荷
			sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_送風機負荷, cellOffsetRow, 0, room.SHLoadCorrectionCoefSummerFun);
			// SH負荷補正係数・暖房・余裕
			sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_暖房_余裕, cellOffsetRow, 0, room.SHLoadCorrectionCoefMargin(AirconType.H));
			// SH負荷補正係数・暖房・間欠運転
			sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_暖房_間欠運転, cellOffsetRow, 0, room.SHLoadCorrectionCoefIntermittent(AirconType.H));
			// The direction coefficients are written across consecutive columns starting at 方位係数1,
			// with index as the column offset. This relies on the declaration order of
			// DirectionTypes matching 方位係数1 to 方位係数18 in the template (inside N, NE, E, SE, S, SW,
			// W, NW, then outside, up, down). Adding or reordering enum members shifts every
			// column after the change.
			int index = 0;
			foreach (Belnedex.CommonEntity.Building.DirectionTypes d in Enum.GetValues(typeof(Belnedex.CommonEntity.Building.DirectionTypes)))
			{
				// 方位係数
				sheet.SetValue((int)xlCell.計算条件_方位係数1, cellOffsetRow, index, room.DirectionCoef(d));
				index++;
			}
			// ブラインド条件・9時の開閉条件
			sheet.SetValue((int)xlCell.計算条件_ブラインド条件_9時の開閉条件, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.BlindAt9OpenCloseType));
			// ブラインド条件・12・14・16時の開閉条件
			sheet.SetValue((int)xlCell.計算条件_ブラインド条件_12_14_16時の開閉条件, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.BlindOtherAt9OpenCloseType));
			// ブラインド条件・開いている上限の日射熱取得量
			sheet.SetValue((int)xlCell.計算条件_ブラインド条件_開いている上限の日射熱取得量, cellOffsetRow, 0, room.BlindSolarHeatValue);
			// 冬期の内部発熱負荷計算・計算
			if (room.WinterInnerIsCalc)
			{
				// The four winter load rates are only printed when the winter internal-load
				// calculation is on. Otherwise only "しない" is written and the rate cells stay
				// blank.
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_計算, cellOffsetRow, 0, "する");
				// 冬期の内部発熱負荷計算・照明負荷率
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_照明負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.照明));
				// 冬期の内部発熱負荷計算・人体負荷率
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_人体負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.人体));
				// 冬期の内部発熱負荷計算・機器負荷率
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_機器負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.機器));
				// 冬期の内部発熱負荷計算・その他負荷率
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_その他負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.その他));
			}
			else
			{
				sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_計算, cellOffsetRow, 0, "しない");
			}
			// 熱負荷値　負数条件　冷房
			sheet.SetValue((int)xlCell.計算条件_熱負荷値負数条件_冷房, cellOffsetRow, 0, Constant.LoadValueMinusTypeName(room.MinusType(AirconType.C)));
			// 熱負荷値　負数条件　暖房
			sheet.SetValue((int)xlCell.計算条件_熱負荷値負数条件_暖房, cellOffsetRow, 0, Constant.LoadValueMinusTypeName(room.MinusType(AirconType.H)));
		}
		#endregion
	}
}
