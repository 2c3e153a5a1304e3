/*
 * Fills heat-load calculation sheets in a workbook, one block of cells for each load category of
 * each room, by copying a template sheet. The constructor picks one of two templates: which one
 * depends on whether any registered room computes winter internal loads. UpdateSheet filters the
 * room loads by an optional list of room IDs and starts a new copy of the template every ten
 * rooms, naming it by a room-number range. For each category it calls updateSheetSub, which
 * spreads wall and glass rows over as many pages as needed. The room header goes on every page,
 * and the indoor, draft, correction and total blocks go on the last page only. The static
 * OutputBookCount is shared by every instance and shifts the numbering for each later call, and
 * the template sheet is removed once its copies exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad6.Model.Others;
using Belnedex.ExBook.AS;
using AlriDex.Common;
using AlriDex.WPF.BrarerexAL;
using AlriDex.Common.BrarerexAL;
using AlriDex.UI.BrarerexAL;
using AlriDex.WPF.C1.BrarerexAL;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// Each value is written with ExSheet.SetValue, addressed by an xlCell member cast to int; new
    /// pages come from the inherited AddPage, and maximum marks from SetULine.
    /// </summary>
    public class ReportSheetLoadCalcList
        : ReportSheet
    {
        /// <summary>
        /// Cell identifiers handed to SetValue as plain ints. Members inside a block count up by
        /// one from the block's explicit start, so the 9, 12, 14 and 16 o'clock members of a group
        /// are consecutive, and code may add an offset to the At09 member to reach the others.
        /// Renumbering a member shifts every implicit member after it.
        /// </summary>
        private enum xlCell
        {
            // 共通
            階 = 1,
            室番号,
            室名,
            系統,
            ゾーン名,
            室面積_式,
            室面積_計,
            階高,
            天井高,
            室容積,
            室数,
            温湿度条件_夏_DB,
            温湿度条件_夏_RH,
            温湿度条件_夏_h,
            温湿度条件_夏_X,
            温湿度条件_冬_DB,
            温湿度条件_冬_RH,
            温湿度条件_冬_h,
            温湿度条件_冬_X,
            天井高による補正値,
            
            // 構造体
            構造体_方位 = 101,
            構造体_種類,
            構造体_寸法,
            構造体_面積,
            構造体_夏_K,
            構造体_夏_KA,
            構造体_夏_温度差_9,
            構造体_夏_温度差_12,
            構造体_夏_温度差_14,
            構造体_夏_温度差_16,
            構造体_夏_間欠運転係数,
            構造体_夏_負荷_9,
            構造体_夏_負荷_12,
            構造体_夏_負荷_14,
            構造体_夏_負荷_16,
            構造体_冬_K,
            構造体_冬_KA,
            構造体_冬_温度差,
            構造体_冬_方位係数,
            構造体_冬_負荷,
            構造体_小計_夏_9,
            構造体_小計_夏_12,
            構造体_小計_夏_14,
            構造体_小計_夏_16,
            構造体_小計_冬,

            // ガラス面
            ガラス面_方位 = 151,
            ガラス面_種類,
            ガラス面_寸法,
            ガラス面_面積,
            ガラス面_単位_9,
            ガラス面_単位_12,
            ガラス面_単位_14,
            ガラス面_単位_16,
            ガラス面_負荷_9,
            ガラス面_負荷_12,
            ガラス面_負荷_14,
            ガラス面_負荷_16,
            ガラス面_小計_9,
            ガラス面_小計_12,
            ガラス面_小計_14,
            ガラス面_小計_16,

            // 室内
            照明_夏_SH = 171,
            照明_負荷_9,
            照明_負荷_12,
            照明_負荷_14,
            照明_負荷_16,
            照明_冬_負荷率,
            照明_冬_SH,
            人体_夏_LH = 181,
            人体_夏_SH,
            人体_LH,
            人体_SH_9,
            人体_SH_12,
            人体_SH_14,
            人体_SH_16,
            人体_冬_負荷率,
            人体_冬_LH,
            人体_冬_SH,
            事務機器_計算式 = 201,
            事務機器_SH_9,
            事務機器_SH_12,
            事務機器_SH_14,
            事務機器_SH_16,
            複写機_計算式,
            複写機_SH_9,
            複写機_SH_12,
            複写機_SH_14,
            複写機_SH_16,
            その他_計算式,
            その他_LH,
            その他_SH_9,
            その他_SH_12,
            その他_SH_14,
            その他_SH_16,
            機器_冬_負荷率,
            その他_冬_負荷率,
            その他_冬_LH,
            事務機器_冬_SH,
            複写機_冬_SH,
            その他_冬_SH,
            内部小計_夏_LH = 231,
            内部小計_夏_SH_9,
            内部小計_夏_SH_12,
            内部小計_夏_SH_14,
            内部小計_夏_SH_16,
            内部小計_冬_LH,
            内部小計_冬_SH,

            // すきま風
            すきま_窓_夏_LH_9 = 241,
            すきま_窓_夏_LH_12 = 248,
            すきま_窓_夏_LH_14,
            すきま_窓_夏_LH_16,
            すきま_窓_夏_SH_9 = 242,
            すきま_窓_夏_SH_12,
            すきま_窓_夏_SH_14,
            すきま_窓_夏_SH_16,
            すきま_窓_冬_LH,
            すきま_窓_冬_SH,

            // すきま風 その他
            すきま_夏_LH_9 = 351,
            すきま_夏_LH_12 = 358,
            すきま_夏_LH_14,
            すきま_夏_LH_16,
            すきま_夏_SH_9 = 352,
            すきま_夏_SH_12,
            すきま_夏_SH_14,
            すきま_夏_SH_16,
            すきま_冬_LH,
            すきま_冬_SH,

            // 補正後顕熱負荷計算書
            補正係数_余裕_夏_9 = 261,
            補正係数_余裕_夏_12,
            補正係数_余裕_夏_14,
            補正係数_余裕_夏_16,
            補正係数_余裕_冬,
            補正係数_送風_夏_9,
            補正係数_送風_夏_12,
            補正係数_送風_夏_14,
            補正係数_送風_夏_16,
            補正係数_間欠_冬,
            補正係数_結果_夏_9,
            補正係数_結果_夏_12,
            補正係数_結果_夏_14,
            補正係数_結果_夏_16,
            補正係数_結果_冬,
            /// <summary>
            /// Interleaved like the draft blocks. LH_9 is 281, SH_9 to SH_16 are 282 to 285, winter
            /// LH and SH are 286 and 287, and LH_12 to LH_16 are 288 to 290.
            /// </summary>
            補正前_夏_LH_9 = 281,
            補正前_夏_LH_12 = 288,
            補正前_夏_LH_14,
            補正前_夏_LH_16,
            補正前_夏_SH_9 = 282,
            補正前_夏_SH_12,
            補正前_夏_SH_14,
            補正前_夏_SH_16,
            補正前_冬_LH,
            補正前_冬_SH,
            補正後_夏_SH_9 = 292,
            補正後_夏_SH_12,
            補正後_夏_SH_14,
            補正後_夏_SH_16,
            補正後_冬_LH,
            補正後_冬_SH,
            室内全熱_夏_9 = 301,
            室内全熱_夏_12,
            室内全熱_夏_14,
            室内全熱_夏_16,
            室内全熱_冬,
            単位負荷_夏_9 = 311,
            単位負荷_夏_12,
            単位負荷_夏_14,
            単位負荷_夏_16,
            単位負荷_冬,
            外気_設計外気量 = 321,
            外気_全熱交効率_夏,
            外気_全熱交効率_冬,
            外気_夏_SH_9,
            外気_夏_SH_12,
            外気_夏_SH_14,
            外気_夏_SH_16,
            外気_冬_SH,
            加湿量,
            外気_全熱交効率_通過率,
            /// <summary>
            /// 合計_夏_9 to 合計_夏_16 are 331 to 334. The maximum-time offset at the end of
            /// updateSheetSubTotalAndFreshAir is added to 331 and to 341, so both groups must stay
            /// consecutive and in the same time order.
            /// </summary>
            合計_夏_9 = 331,
            合計_夏_12,
            合計_夏_14,
            合計_夏_16,
            合計_冬,

            最大印_夏_SH_9 = 341,
            最大印_夏_SH_12,
            最大印_夏_SH_14,
            最大印_夏_SH_16,
            説明1,
            説明2,

        };

        /// <summary>
        /// Set in the constructor from the registered rooms and used only there to pick the
        /// template sheet name.
        /// </summary>
        private bool loadFactorInputFlag;   // 外気負荷補正係数表示or冬期負荷最終比表示
        /// <summary>
        /// IDs of the rooms to print; null means every room load in the document.
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// Static, so every instance shares it. Each UpdateSheet call adds one after its loop, and
        /// when an ID list is given the sheet numbering starts at OutputBookCount × 50 + 1. Nothing
        /// in this class resets it, so the order of calls decides the numbers.
        /// </summary>
        public static int OutputBookCount;

        /// <summary>
        /// One logger for this type, resolved from the declaring type of the field initializer's
        /// method.
        /// </summary>
        private log4net.ILog logger
            = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        
        /// <summary>
        /// Rooms per copied sheet. When the per-book counter passes this minus one, a new copy of
        /// the template is started.
        /// </summary>
        private readonly int maxRoomParSheet = 10;  // シート毎に定義される室数
        /// <summary>
        /// Width of each call's numbering range. With an ID list, the Nth call (counting from 0)
        /// numbers from N × 50 + 1.
        /// </summary>
        private readonly int maxRoomParBook = 50;   // ブック毎に定義される室数＝次のブックまでに必要な「室」のシート数
        /// <summary>
        /// Wall rows per page. A category with more structure entries than this spills onto extra
        /// pages.
        /// </summary>
        private readonly int structureRowBlockCount = 14;   // 構造体箇所が次の行場所だけ移動する条件作り
        /// <summary>
        /// Glass rows per page, used the same way as the wall limit.
        /// </summary>
        private readonly int glassSurfaceRowBlockCount = 11;   // ガラス面箇所が次の行場所だけ移動する条件作り

        /// <summary>
        /// A null outputRooms prints every room load; a list narrows both the rooms printed and the
        /// number range used in sheet names.
        /// </summary>
        public ReportSheetLoadCalcList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            // 外気負荷補正係数表示or冬期負荷最終比
            loadFactorInputFlag = false;
            // True as soon as any registered room has WinterInnerIsCalc set; an empty room list
            // leaves it false and selects the other template.
            if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.WinterInnerIsCalc))
            {
                loadFactorInputFlag = true;
            }

            // テンプレートシート名 
            if (loadFactorInputFlag)
            {
                // 外気負荷補正係数
                _sheetName = Constant.ExcelSheetName(ExcelSheet.ReportSheet_LoadCalcList);
            }
            else
            {
                // 冬期負荷最終比
                _sheetName = Constant.ExcelSheetName(ExcelSheet.ReportSheet_LoadCalcList_WinterLoadRatio);
            }

            // Kept as given, without copying, so changes the caller makes to the list before
            // UpdateSheet runs are seen there.
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// Walks the selected room loads in document order. The first category of the first room,
        /// and the first category reached after ten rooms, go onto a fresh copy of the template;
        /// every other category goes onto a page added to the current copy. The unused template is
        /// then removed, and the method returns true.
        /// </summary>
        public override bool UpdateSheet(Belnedex.ExBook.AS.ExSheet sourceSheet)
        {
            // ログ出力
            logger.Info(LogUtility.GetStartLog(""));

            // Counts processed rooms from 0. It is only 0 for the first room, which forces the
            // first copy.
            int cRoom = 0;          // 部屋カウンタ
            // Rooms placed on the current copy. It is reset to 0 when a new copy starts and
            // decides when the next copy is needed.
            int cRoomByBook = 0;    // ブック毎の部屋カウンタ

            ExSheet _sheet = sourceSheet;

            //
            var rooms = BM.DocData.RoomLoads;
            // Start and end of the room numbers shown in sheet names; both stay 0 when no room
            // matches.
            int outputRoomsRegion_Start = 0;
            int outputRoomsRegion_End = 0;

            // Keeps document order. IDs in outputRooms with no room load are simply not matched,
            // and duplicates in the list do not duplicate rooms.
            var instance = rooms.FindAll(x => (outputRooms == null) || (outputRooms.Contains(x.RoomID)) );


            // Example: on the second call (OutputBookCount = 1) with a 12-ID list, the start is 51
            // and the end is 62. The end is taken from the list length, not from the matches
            // found.
            if (instance.Count > 0)
            {
                outputRoomsRegion_Start = (OutputBookCount * maxRoomParBook) + 1;
                // With an ID list the range end follows the list count; without one it follows the
                // number of loads found.
                if (outputRooms != null)
                    outputRoomsRegion_End = outputRoomsRegion_Start + outputRooms.Count - 1;
                else
                    outputRoomsRegion_End = outputRoomsRegion_Start + instance.Count - 1;
            }

            // Rooms with no load categories add no page but still advance both room counters.
            foreach (var FindRoomLoad in instance)
            {
                //
                int catogorykCount = 0; // カテゴリ総数
                // The room entity supplies names, areas and conditions, while the room load
                // supplies the computed values.
                Room FindRoom = BM.DocData.ReadRoom(FindRoomLoad.RoomID);
                // Each category of a room gets its own block of pages.
                foreach (var cat in FindRoomLoad.LoadCategory)
                {
                    //
                    if ((cRoom == 0 && catogorykCount == 0) || cRoomByBook > (maxRoomParSheet - 1))
                    {
                        // シート数を１０(maxRoomParSheet)でカウント/最大値を超えたら再度カウント開始（再度０からカウント
                        if (cRoomByBook != 0)
                            cRoomByBook = 0;

                        // 必要なシート枚数を作る
                        int _dispNoE = 0;

                        // 
                        if (outputRooms != null)
                        {
                            // With an ID list, each new copy after the first moves the start on by
                            // ten. In the example above, the first copy is named 51-60, and after
                            // ten rooms the start becomes 61 and the end is clamped to 62.
                            if (cRoom > 0)
                                outputRoomsRegion_Start += maxRoomParSheet;

                            // The end of the name range is clamped to the region end, so the last
                            // copy can cover fewer than ten numbers.
                            _dispNoE = outputRoomsRegion_Start + (maxRoomParSheet - 1);
                            if (_dispNoE > outputRoomsRegion_End)
                                _dispNoE = outputRoomsRegion_End;
                        }
                        else
                        {
                            //（レポートシート）室毎の計算結果 とインスタンスの順番を合わす
                            outputRoomsRegion_Start = cRoom + 1;
                            // Without a list, numbering restarts from the room counter and ignores
                            // OutputBookCount. With 23 rooms the copies are named 1-10, 11-20 and
                            // 21-23.
                            _dispNoE = outputRoomsRegion_Start + (maxRoomParSheet - 1);
                            // Clamped to the count of all room loads, which equals the matched
                            // count when no filter is given.
                            if (_dispNoE > rooms.Count)
                                _dispNoE = rooms.Count;

                        }

                        // シート名作成
                        string _sheetName = "";
                        // A single-room range gives a name without a dash, such as "熱負荷計算書 61";
                        // otherwise the name reads start-end. This local hides the inherited
                        // _sheetName field, which keeps the template name.
                        if (outputRoomsRegion_Start == _dispNoE)
                            _sheetName = "熱負荷計算書 " + outputRoomsRegion_Start;
                        else
                            _sheetName = "熱負荷計算書 " + outputRoomsRegion_Start + "-" + _dispNoE;

                        // Records the name of each copy in the inherited sheetNames list.
                        sheetNames.Add(_sheetName);
                        // Copies the template under the new name and makes the copy the target of
                        // every later write until the next split.
                        _sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, _sheetName, sourceSheet);
                    }
                    else
                    {
                        // Later categories of the same room, and rooms up to the tenth, continue
                        // on the current copy as a new page.
                        AddPage(_sheet);
                    }
                    // Writes one category onto the sheet, adding further pages itself when the
                    // wall or glass rows overflow.
                    updateSheetSub(_sheet, FindRoom, FindRoomLoad, cat);
                    catogorykCount++;
                }

                // Counted once per room, not per category, so a copy holds up to ten rooms
                // whatever their category counts.
                cRoomByBook++;  // 改ブックまでの計算回数
                cRoom++;    // =1始まり/処理する総数の計算回数のカウンター
            }
            // Advances the shared base, so the next call's numbering starts 50 higher.
            OutputBookCount++;  // 必要な書籍数をカウントアップ

            // ガーベージコレクション
            if (cRoomByBook % 5 == 0)
            {
                // Runs when the rooms on the last copy are a multiple of five, including zero, for
                // example 0, 5 or 10 rooms.
                GC.Collect();
            }

            ((System.Collections.ObjectModel.Collection<Belnedex.ExBook.AS.ExSheet>)sourceSheet.OwnerCollection).Remove(sourceSheet);

            // ログ出力
            logger.Info(LogUtility.GetEndLog(""));

            // The template sheet has just been removed from its owner collection, so only the
            // named copies remain.
            return true;
        }

        // 熱源シートを更新
        private void updateSheetSub(ExSheet sheet, Room room, RoomLoad load, RoomLoadByCategory category)
        {
            //
            int pageCountStructure = 1 + (category.LoadValue.StructureLoad.Count - 1) / structureRowBlockCount;     // 構造体箇所が１４行超える場合、次シートへ移動
            // Pages needed = 1 + (n − 1) / limit, using integer division. For walls: 0 or 14
            // entries give 1 page, 15 give 2, and 29 give 3. The glass count here is taken from
            // the GW-typed entries of StructureLoad, and 12 of them give 1 + 11 / 11 = 2 pages.
            int pageCountGlassSurface = 1 + (category.LoadValue.StructureLoad.Count(x =>                       // ガラス面箇所が１１行超える場合、次シートへ移動
                x.StructureTypeID == Belnedex.CommonEntity.Building.ComponentTypes.GW) - 1) / glassSurfaceRowBlockCount;
            // The larger of the two counts wins, so both wall and glass rows fit. For example, 15
            // walls and 3 glass entries give 2 pages.
            var pageCount = (pageCountGlassSurface > pageCountStructure) ? pageCountGlassSurface : pageCountStructure;  // １シート数あたり指定している行数達成した場合、次シートの生成箇所を決める

            // Page 1 is written to the current position, and each later page is added first. The
            // room header is repeated on every page.
            for (int i = 1; i <= pageCount; i++)
            {
                // 改ページ
                if (i > 1)
                {
                    AddPage(sheet);
                }

                // The header marks the page number in the room name when more than one page is
                // needed.
                updateSheetSubRoomInfo(sheet, room, category, pageCount, i);
                updateSheetSubWallValue(sheet, room, category, pageCount, i);
                updateSheetSubGlassValue(sheet, room, category, pageCount, i);

                // ページ数が１行数箏実施し次シートへ移りそうな設定
                if (i == pageCount)
                {
                    // 次の表見出しの 室内負荷計
                    updateSheetSubIndoorValue(sheet, room, category);
                    // すきま風
                    updateSheetSubDraftValue(sheet, room, category);
                    // 補正後顕熱負荷計算書
                    updateSheetSubTotalAndFreshAir(sheet, room, category);
                }
            }
        }


        /// <summary>
        /// Writes the room header, dimensions and corrected indoor conditions for both seasons. The
        /// same cells are rewritten on each page of a category.
        /// </summary>
        private void updateSheetSubRoomInfo(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            sheet.SetValue((int)xlCell.階, room.FloorName);
            sheet.SetValue((int)xlCell.室番号, room.Number);
            // RoomEntity's Name, Area, CeilingHeight and Volume are read through a cast of the
            // room.
            string name = ((RoomEntity)room).Name;
            // Example: on page 2 of 3 the name becomes "Name [2/3]"; a single-page category keeps
            // the plain name.
            if (pageCount > 1)
            {
                name += " [" + page + "/" + pageCount + "]";
            }
            sheet.SetValue((int)xlCell.室名, name);
            // The zone name is read from the document by the room's ZoneID.
            sheet.SetValue((int)xlCell.系統, BM.DocData.ReadZone(room.ZoneID).Name);
            // This cell receives the name from Constant.LoadTotals for the category, so each
            // category's pages show their own label.
            sheet.SetValue((int)xlCell.ゾーン名,
                Constant.LoadTotals[category.LoadTotalCategory].Name);

            sheet.SetValue((int)xlCell.室面積_式, room.AreaExpression);
            sheet.SetValue((int)xlCell.室面積_計, ((RoomEntity)room).Area);
            sheet.SetValue((int)xlCell.階高, room.FloorHeight);
            sheet.SetValue((int)xlCell.天井高, ((RoomEntity)room).CeilingHeight);
            sheet.SetValue((int)xlCell.室容積, ((RoomEntity)room).Volume);
            sheet.SetValue((int)xlCell.室数, room.RoomCount);

            // 室内条件
            sheet.SetValue((int)xlCell.温湿度条件_夏_DB, room.IndoorConditionCorrectedDB(SeasonType.Summer));
            sheet.SetValue((int)xlCell.温湿度条件_夏_RH, room.IndoorConditionCorrectedRH(SeasonType.Summer));
            sheet.SetValue((int)xlCell.温湿度条件_夏_h, room.IndoorConditionCorrectedH(SeasonType.Summer));
            sheet.SetValue((int)xlCell.温湿度条件_夏_X, room.IndoorConditionCorrectedX(SeasonType.Summer));
            sheet.SetValue((int)xlCell.温湿度条件_冬_DB, room.IndoorConditionCorrectedDB(SeasonType.Winter));
            sheet.SetValue((int)xlCell.温湿度条件_冬_RH, room.IndoorConditionCorrectedRH(SeasonType.Winter));
            sheet.SetValue((int)xlCell.温湿度条件_冬_h, room.IndoorConditionCorrectedH(SeasonType.Winter));
            sheet.SetValue((int)xlCell.温湿度条件_冬_X, room.IndoorConditionCorrectedX(SeasonType.Winter));

            //室内設計
            //天井高による補正値
            switch (room.CeilingTempCorrectionCondition)
            {
                // A directly entered coefficient is written as is.
                case CeilingTempCorrectionConditionType.DirectInput:
                    sheet.SetValue((int)xlCell.天井高による補正値, room.CeilingTempCorrectionCoefDirectInput);
                    break;
                default:
                    // DirectNoInput prints "-"; every other condition prints the looked-up
                    // coefficient.
                    if (room.CeilingTempCorrectionCondition != CeilingTempCorrectionConditionType.DirectNoInput)
                    {
                        sheet.SetValue((int)xlCell.天井高による補正値, room.CeilingTempCorrectionCoefSearch);
                    }
                    else
                    {
                        sheet.SetValue((int)xlCell.天井高による補正値, "-");
                    }
                    break;
            }
        }


        /// <summary>
        /// Writes at most 14 wall rows for this page, starting at entry (page − 1) × 14. For 20
        /// entries, page 1 covers entries 0 to 13 and page 2 covers entries 14 to 19. The subtotals
        /// are written on the last page.
        /// </summary>
        private void updateSheetSubWallValue(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            //構造体
            int structureCount = 0;
            // Row offset within the page's block. It is passed as the second SetValue argument and
            // starts again at 0 on every page.
            int farstColumn = 0;

            // The start index skips the entries already printed on earlier pages.
            for (int i = (page - 1) * structureRowBlockCount; i < category.LoadValue.StructureLoad.Count; i++)
            {
                // 行のページが終わる場合抜け出す
                if (structureCount > (structureRowBlockCount - 1))
                    break;

                var load = category.LoadValue.StructureLoad[i];
                // The room's own instance of the structure gives the width, height and area; the
                // structure gives K.
                var rs = BM.DocData.ReadRoomStructure(room.ID, load.RoomStructureID);   // 室と総合負荷計算書との紐づき
                var structure = BM.DocData.ReadStructure(load.StructureID);

                sheet.SetValue((int)xlCell.構造体_方位, (int)farstColumn, 0, Constant.DirectionTypeName(load.Direction));
                sheet.SetValue((int)xlCell.構造体_種類, (int)farstColumn, 0, ((WallEntity)structure).Name);
                // Written when either side is set, with a missing side shown as zero. Width 3.5
                // and no height print "3.50×0.00".
                if (rs.Width != null || rs.Height != null)
                    sheet.SetValue((int)xlCell.構造体_寸法, (int)farstColumn, 0, string.Format("{0}×{1}", (rs.Width ?? 0m).ToString("#,##0.00"), (rs.Height ?? 0m).ToString("#,##0.00")));
                sheet.SetValue((int)xlCell.構造体_面積, (int)farstColumn, 0, rs.Total.Value);
                // 単位負荷
                LoadValue value = load.LoadValue as LoadValue;
                // Inner ceilings, floors and inner walls get no summer columns here; their winter
                // columns below are still written.
                if (load.StructureTypeID != ComponentTypes.InnerCeilingFloor
                    && load.StructureTypeID != ComponentTypes.InnerWall)
                {
                    sheet.SetValue((int)xlCell.構造体_夏_K, (int)farstColumn, 0, structure.K(SeasonType.Summer) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_KA, (int)farstColumn, 0, load.KA(SeasonType.Summer));
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_9, (int)farstColumn, 0, load.Dt(CalcTimeType.At09) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_間欠運転係数, (int)farstColumn, 0, load.SummerAt09Intermittent);
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_9, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At09) ?? 0);

                    sheet.SetValue((int)xlCell.構造体_夏_温度差_12, (int)farstColumn, 0, load.Dt(CalcTimeType.At12) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_12, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_14, (int)farstColumn, 0, load.Dt(CalcTimeType.At14) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_14, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_16, (int)farstColumn, 0, load.Dt(CalcTimeType.At16) ?? 0);
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_16, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At16) ?? 0);


                }
                // Winter K, KA, temperature difference, direction coefficient and load are written
                // for every wall row.
                sheet.SetValue((int)xlCell.構造体_冬_K, (int)farstColumn, 0, structure.K(SeasonType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.構造体_冬_KA, (int)farstColumn, 0, load.KA(SeasonType.Winter));
                sheet.SetValue((int)xlCell.構造体_冬_温度差, (int)farstColumn, 0, load.Dt(CalcTimeType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.構造体_冬_方位係数, (int)farstColumn, 0, load.WinterDirectionCoef);
                sheet.SetValue((int)xlCell.構造体_冬_負荷, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.Winter) ?? 0);

                // Both counters advance together, so the next entry lands on the next row of the
                // block.
                farstColumn++;
                structureCount++;
            }

            //構造体　表記してなくても、下記記述が必要
            farstColumn = 0;
            // The loop stops at 14 rows, so the first test always holds and the subtotals appear
            // only when this is the last page. The subtotals go at offset 0.
            if (structureCount <= structureRowBlockCount && page == pageCount)
            {
                sheet.SetValue((int)xlCell.構造体_小計_夏_9, (int)farstColumn, 0, (category.LoadValue.StructureLoadTotal.Value(HeatType.SH, CalcTimeType.At09)).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_12, (int)farstColumn, 0, (category.LoadValue.StructureLoadTotal.Value(HeatType.SH, CalcTimeType.At12)).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_14, (int)farstColumn, 0, (category.LoadValue.StructureLoadTotal.Value(HeatType.SH, CalcTimeType.At14)).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_16, (int)farstColumn, 0, (category.LoadValue.StructureLoadTotal.Value(HeatType.SH, CalcTimeType.At16)).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_冬, (int)farstColumn, 0, (category.LoadValue.StructureLoadTotal.Value(HeatType.SH, CalcTimeType.Winter)).ToDecimal());
            }
        }


        /// <summary>
        /// Mirrors the wall writer for GlassSurfaceLoad, with 11 rows per page, four summer times
        /// and no winter columns.
        /// </summary>
        private void updateSheetSubGlassValue(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            //ガラス面
            int glassSurfaceCount = 0;
            int farstColumn = 0;

            // Page 2 starts at entry 11. The page count comes from updateSheetSub, which counts
            // GW-typed structure entries.
            for (int i = (page - 1) * glassSurfaceRowBlockCount; i < category.LoadValue.GlassSurfaceLoad.Count; i++)
            {
                // 行のページが終わる場合抜け出す
                if (glassSurfaceCount > (glassSurfaceRowBlockCount - 1))
                    break;

                var load = category.LoadValue.GlassSurfaceLoad[i];
                var rs = BM.DocData.ReadRoomStructure(room.ID, load.RoomStructureID);   // 室と総合負荷計算書との紐づき
                var structure = BM.DocData.ReadStructure(load.StructureID);

                sheet.SetValue((int)xlCell.ガラス面_方位, (int)farstColumn, 0, Constant.DirectionTypeName(load.Direction));
                sheet.SetValue((int)xlCell.ガラス面_種類, (int)farstColumn, 0, ((WallEntity)structure).Name);

                if (rs.Width != null || rs.Height != null)
                    sheet.SetValue((int)xlCell.ガラス面_寸法, (int)farstColumn, 0, string.Format("{0}×{1}", (rs.Width ?? 0m).ToString("#,##0.00"), (rs.Height ?? 0m).ToString("#,##0.00")));
                // The area is converted with ToDecimal before it is written.
                sheet.SetValue((int)xlCell.ガラス面_面積, (int)farstColumn, 0, rs.Total.Value.ToDecimal());
                // 単位負荷
                LoadValue value = load.LoadValue as LoadValue;
                // The unit values are read from QG2n for each of the four summer times, with null
                // written as 0.
                sheet.SetValue((int)xlCell.ガラス面_単位_9, (int)farstColumn, 0, load.QG2n(CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_単位_12, (int)farstColumn, 0, load.QG2n(CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_単位_14, (int)farstColumn, 0, load.QG2n(CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_単位_16, (int)farstColumn, 0, load.QG2n(CalcTimeType.At16) ?? 0);

                // Sensible load per time from the entry's LoadValue, with null written as 0.
                sheet.SetValue((int)xlCell.ガラス面_負荷_9, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_負荷_12, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_負荷_14, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.ガラス面_負荷_16, (int)farstColumn, 0, value.Value(HeatType.SH, CalcTimeType.At16) ?? 0);

                farstColumn++;
                glassSurfaceCount++;
            }

            //ガラス面　表記してなくても、下記記述が必要
            farstColumn = 0;
            // Glass subtotals cover the four summer times only and go at offset 0 on the last
            // page.
            if (glassSurfaceCount <= glassSurfaceRowBlockCount && page == pageCount)
            {
                sheet.SetValue((int)xlCell.ガラス面_小計_9, (int)farstColumn, 0, (category.LoadValue.GlassSurfaceLoadTotal.Value(HeatType.SH, CalcTimeType.At09)).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_12, (int)farstColumn, 0, (category.LoadValue.GlassSurfaceLoadTotal.Value(HeatType.SH, CalcTimeType.At12)).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_14, (int)farstColumn, 0, (category.LoadValue.GlassSurfaceLoadTotal.Value(HeatType.SH, CalcTimeType.At14)).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_16, (int)farstColumn, 0, (category.LoadValue.GlassSurfaceLoadTotal.Value(HeatType.SH, CalcTimeType.At16)).ToDecimal());
            }
        }


        /// <summary>
        /// Fills the lighting, occupant, equipment and internal subtotal blocks. The first three
        /// are written only for usage-time categories, because their getters return null otherwise,
        /// and their winter cells only when the room computes winter internal loads.
        /// </summary>
        private void updateSheetSubIndoorValue(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            // 照明
            LoadValue light = getLightingLoad(category);
            if (light != null)
            {
                // The summer SH cell repeats the 9 o'clock value that is also written to the first
                // time column.
                sheet.SetValue((int)xlCell.照明_夏_SH, (light.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.照明_負荷_9, (light.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.照明_負荷_12, (light.Value(HeatType.SH, CalcTimeType.At12) ?? 0));
                sheet.SetValue((int)xlCell.照明_負荷_14, (light.Value(HeatType.SH, CalcTimeType.At14) ?? 0));
                sheet.SetValue((int)xlCell.照明_負荷_16, (light.Value(HeatType.SH, CalcTimeType.At16) ?? 0));
                // Without winter calculation, the winter rate and SH cells stay as the template
                // has them.
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.照明_冬_負荷率, room.WinterInnerLoad(InnerLoadType.Lighting));
                    sheet.SetValue((int)xlCell.照明_冬_SH, (light.Value(HeatType.SH, CalcTimeType.Winter) ?? 0));
                }
            }

            // 人体
            LoadValue human = getHumanLoad(category);
            if (human != null)
            {
                // Latent heat from occupants is printed once, from the 9 o'clock value, for all
                // times; sensible heat is printed for each time.
                sheet.SetValue((int)xlCell.人体_夏_LH, (human.Value(HeatType.LH, CalcTimeType.At09) ?? 0));  //9-16
                sheet.SetValue((int)xlCell.人体_夏_SH, (human.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.人体_LH, (human.Value(HeatType.LH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.人体_SH_9, (human.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.人体_SH_12, (human.Value(HeatType.SH, CalcTimeType.At12) ?? 0));
                sheet.SetValue((int)xlCell.人体_SH_14, (human.Value(HeatType.SH, CalcTimeType.At14) ?? 0));
                sheet.SetValue((int)xlCell.人体_SH_16, (human.Value(HeatType.SH, CalcTimeType.At16) ?? 0));
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.人体_冬_負荷率, room.WinterInnerLoad(InnerLoadType.Person));
                    sheet.SetValue((int)xlCell.人体_冬_LH, (human.Value(HeatType.LH, CalcTimeType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.人体_冬_SH, (human.Value(HeatType.SH, CalcTimeType.Winter) ?? 0));
                }
            }

            // 機器
            OtherLoad equipment = getOtherLoad(category);
            // Reached only when getOtherLoad returned a value, which happens for the four
            // usage-time categories.
            if (equipment != null)
            {
                // The formula text appears only for a non-zero consumption, with null treated as
                // zero.
                if ((room.OtherLoadOAPowerConsumption ?? 0) != 0)
                {
                    // Example: 15 W/m², rate 0.5 and area 100 give "15.0W/m² × 0.50 × 100.0m²".
                    string calc = string.Format("{0}W/m² × {1} × {2}m²",
                       (room.OtherLoadOAPowerConsumption ?? 0).ToString("###,##0.0"),
                       (room.OtherLoadOALoadRate ?? 0).ToString("##0.00"),
                       (((RoomEntity)room).Area ?? 0).ToString("##,###,##0.0"));
                    sheet.SetValue((int)xlCell.事務機器_計算式, (calc));
                }
                // The same summer OfficeMachineSH value fills all four time columns.
                sheet.SetValue((int)xlCell.事務機器_SH_9, (equipment.OfficeMachineSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.事務機器_SH_12, (equipment.OfficeMachineSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.事務機器_SH_14, (equipment.OfficeMachineSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.事務機器_SH_16, (equipment.OfficeMachineSH(SeasonType.Summer) ?? 0));

                if ((room.OtherLoadLargePowerConsumption ?? 0) != 0)
                {
                    // Example: 1200 W at rate 0.8 gives "1,200W × 0.80".
                    string calc = string.Format("{0}W × {1}",
                        (room.OtherLoadLargePowerConsumption ?? 0).ToString("###,###,##0"),
                        (room.OtherLoadLargeLoadRate ?? 0).ToString("##0.00"));
                    sheet.SetValue((int)xlCell.複写機_計算式, (calc));
                }
                sheet.SetValue((int)xlCell.複写機_SH_9, (equipment.LargeEquipmentSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.複写機_SH_12, (equipment.LargeEquipmentSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.複写機_SH_14, (equipment.LargeEquipmentSH(SeasonType.Summer) ?? 0));
                sheet.SetValue((int)xlCell.複写機_SH_16, (equipment.LargeEquipmentSH(SeasonType.Summer) ?? 0));

                // The other loads use the 9 o'clock latent value for every time and a separate
                // sensible value per time.
                sheet.SetValue((int)xlCell.その他_LH, (equipment.OtherLoadValue.Value(HeatType.LH, CalcTimeType.At09) ?? 0));  //9-16
                sheet.SetValue((int)xlCell.その他_SH_9, (equipment.OtherLoadValue.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.その他_SH_12, (equipment.OtherLoadValue.Value(HeatType.SH, CalcTimeType.At12) ?? 0));
                sheet.SetValue((int)xlCell.その他_SH_14, (equipment.OtherLoadValue.Value(HeatType.SH, CalcTimeType.At14) ?? 0));
                sheet.SetValue((int)xlCell.その他_SH_16, (equipment.OtherLoadValue.Value(HeatType.SH, CalcTimeType.At16) ?? 0));
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.機器_冬_負荷率, room.WinterInnerLoad(InnerLoadType.OA));
                    sheet.SetValue((int)xlCell.その他_冬_負荷率, room.WinterInnerLoad(InnerLoadType.Other));
                    sheet.SetValue((int)xlCell.その他_冬_LH, (equipment.OtherLoadValue.Value(HeatType.LH, CalcTimeType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.事務機器_冬_SH, (equipment.OfficeMachineSH(SeasonType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.複写機_冬_SH, (equipment.LargeEquipmentSH(SeasonType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.その他_冬_SH, (equipment.OtherLoadValue.Value(HeatType.SH, CalcTimeType.Winter) ?? 0));
                }
            }

            // 室内負荷計
            LoadValue indLoad = category.LoadValue.InnerLoadTotal;
            {
                // The subtotal is written for every category, with no null check, unlike the three
                // blocks above.
                sheet.SetValue((int)xlCell.内部小計_夏_LH, (indLoad.Value(HeatType.LH, CalcTimeType.At09) ?? 0));  //9-16
                sheet.SetValue((int)xlCell.内部小計_夏_SH_9, (indLoad.Value(HeatType.SH, CalcTimeType.At09) ?? 0));
                sheet.SetValue((int)xlCell.内部小計_夏_SH_12, (indLoad.Value(HeatType.SH, CalcTimeType.At12) ?? 0));
                sheet.SetValue((int)xlCell.内部小計_夏_SH_14, (indLoad.Value(HeatType.SH, CalcTimeType.At14) ?? 0));
                sheet.SetValue((int)xlCell.内部小計_夏_SH_16, (indLoad.Value(HeatType.SH, CalcTimeType.At16) ?? 0));
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.内部小計_冬_LH, (indLoad.Value(HeatType.LH, CalcTimeType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.内部小計_冬_SH, (indLoad.Value(HeatType.SH, CalcTimeType.Winter) ?? 0));
                }
            }
        }

        /// <summary>
        /// Returns the lighting load for the four usage-time categories and null for any other,
        /// which leaves the lighting block empty.
        /// </summary>
        private LoadValue getLightingLoad(RoomLoadByCategory category)
        {
            LoadValue retVal = null;
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.UsageTimeWithoutEachDay:
                case LoadTotalType.UsageTimeWithWeekday:
                case LoadTotalType.UsageTimeWithWeekend:
                case LoadTotalType.UsageTimeWithHoliday:
                    retVal = category.LoadValue.LightingLoad;
                    break;
            }

            return retVal;
        }
        /// <summary>
        /// Same category filter as getLightingLoad, returning HumanLoad.
        /// </summary>
        private LoadValue getHumanLoad(RoomLoadByCategory category)
        {
            LoadValue retVal = null;
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.UsageTimeWithoutEachDay:
                case LoadTotalType.UsageTimeWithWeekday:
                case LoadTotalType.UsageTimeWithWeekend:
                case LoadTotalType.UsageTimeWithHoliday:
                    retVal = category.LoadValue.HumanLoad;
                    break;
            }

            return retVal;
        }
        /// <summary>
        /// Same category filter again, returning OtherLoad; a change to one filter must be repeated
        /// in all three.
        /// </summary>
        private OtherLoad getOtherLoad(RoomLoadByCategory category)
        {
            OtherLoad retVal = null;
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.UsageTimeWithoutEachDay:
                case LoadTotalType.UsageTimeWithWeekday:
                case LoadTotalType.UsageTimeWithWeekend:
                case LoadTotalType.UsageTimeWithHoliday:
                    retVal = category.LoadValue.OtherLoad;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Writes the sash draft block from the first DraftLoadSash entry whose category matches,
        /// then copies those same values into a new LoadValue and writes them to the second draft
        /// block. With no match, both blocks are left untouched.
        /// </summary>
        private void updateSheetSubDraftValue(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            // すきま風
            // すきま風(勤務時間) 
            LoadValue wind = null;
            // Find returns the first match in list order, so later duplicates for the same
            // category are ignored.
            DraftLoadSash hindranceLoad = category.LoadValue.DraftLoadSash.Find(x => x.LoadTotalCategory == category.LoadTotalCategory);
            if (hindranceLoad != null)
            {
                LoadValue val = hindranceLoad.LoadValue;
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_9, val.Value(HeatType.LH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_12, val.Value(HeatType.LH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_14, val.Value(HeatType.LH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_16, val.Value(HeatType.LH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_9, val.Value(HeatType.SH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_12, val.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_14, val.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_16, val.Value(HeatType.SH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_冬_LH, val.Value(HeatType.LH, CalcTimeType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.すきま_窓_冬_SH, val.Value(HeatType.SH, CalcTimeType.Winter) ?? 0);

                // Only the four summer LH and SH times and the winter LH and SH values are copied
                // over; no other members of val are set on wind.
                wind = new LoadValue();
                wind.SummerLH.At09 = val.SummerLH.At09;
                wind.SummerLH.At12 = val.SummerLH.At12;
                wind.SummerLH.At14 = val.SummerLH.At14;
                wind.SummerLH.At16 = val.SummerLH.At16;
                wind.SummerSH.At09 = val.SummerSH.At09;
                wind.SummerSH.At12 = val.SummerSH.At12;
                wind.SummerSH.At14 = val.SummerSH.At14;
                wind.SummerSH.At16 = val.SummerSH.At16;
                wind.WinterLH = val.WinterLH;
                wind.WinterSH = val.WinterSH;
            }
            // 隙間風(その他)
            if (wind != null)
            {
                // The numbers match the sash block above, because wind holds the copied values.
                sheet.SetValue((int)xlCell.すきま_夏_LH_9, wind.Value(HeatType.LH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_LH_12, wind.Value(HeatType.LH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_LH_14, wind.Value(HeatType.LH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_LH_16, wind.Value(HeatType.LH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_SH_9, wind.Value(HeatType.SH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_SH_12, wind.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_SH_14, wind.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.すきま_夏_SH_16, wind.Value(HeatType.SH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.すきま_冬_LH, wind.Value(HeatType.LH, CalcTimeType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.すきま_冬_SH, wind.Value(HeatType.SH, CalcTimeType.Winter) ?? 0);
            }
        }
        /// <summary>
        /// Fills the correction coefficients, the loads before and after correction, the indoor
        /// totals and unit loads, the outdoor-air block for categories without a direction, and the
        /// grand totals. The highest summer total is marked with ★Max.
        /// </summary>
        private void updateSheetSubTotalAndFreshAir(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            // The resulting coefficient per time comes from the category's calculated LoadValue,
            // not from the room.
            var coef = category.LoadValue.Coefficient;
            // 補正係数
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_9, (room.SHLoadCorrectionCoefMargin(AirconType.Individual)));
            // The summer margin uses the Individual air-conditioning coefficient in all four time
            // cells, and the winter cell uses Central.
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_12, (room.SHLoadCorrectionCoefMargin(AirconType.Individual)));
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_14, (room.SHLoadCorrectionCoefMargin(AirconType.Individual)));
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_16, (room.SHLoadCorrectionCoefMargin(AirconType.Individual)));
            sheet.SetValue((int)xlCell.補正係数_余裕_冬, (room.SHLoadCorrectionCoefMargin(AirconType.Central)));

            // One fan coefficient fills all four summer times; winter uses the Central
            // intermittent coefficient instead.
            sheet.SetValue((int)xlCell.補正係数_送風_夏_9, (room.SHLoadCorrectionCoefSummerFun));
            sheet.SetValue((int)xlCell.補正係数_送風_夏_12, (room.SHLoadCorrectionCoefSummerFun));
            sheet.SetValue((int)xlCell.補正係数_送風_夏_14, (room.SHLoadCorrectionCoefSummerFun));
            sheet.SetValue((int)xlCell.補正係数_送風_夏_16, (room.SHLoadCorrectionCoefSummerFun));
            sheet.SetValue((int)xlCell.補正係数_間欠_冬, (room.SHLoadCorrectionCoefIntermittent(AirconType.Central)));

            // These are written without the ?? 0 fallback used elsewhere, so a null goes to
            // SetValue as is.
            sheet.SetValue((int)xlCell.補正係数_結果_夏_9, (coef.Value(HeatType.SH, CalcTimeType.At09)));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_12, (coef.Value(HeatType.SH, CalcTimeType.At12)));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_14, (coef.Value(HeatType.SH, CalcTimeType.At14)));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_16, (coef.Value(HeatType.SH, CalcTimeType.At16)));
            sheet.SetValue((int)xlCell.補正係数_結果_冬, (coef.Value(HeatType.SH, CalcTimeType.Winter)));

            // 室内負荷計
            LoadValue indLoad = category.LoadValue.IndoorLoadSubtotal;
            {
                // Before correction, from IndoorLoadSubtotal: latent and sensible heat for each
                // summer time and for winter.
                sheet.SetValue((int)xlCell.補正前_夏_LH_9, indLoad.Value(HeatType.LH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_LH_12, indLoad.Value(HeatType.LH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_LH_14, indLoad.Value(HeatType.LH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_LH_16, indLoad.Value(HeatType.LH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_SH_9, indLoad.Value(HeatType.SH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_SH_12, indLoad.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_SH_14, indLoad.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.補正前_夏_SH_16, indLoad.Value(HeatType.SH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.補正前_冬_LH, indLoad.Value(HeatType.LH, CalcTimeType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.補正前_冬_SH, indLoad.Value(HeatType.SH, CalcTimeType.Winter) ?? 0);
            }

            // After correction, from IndoorLoadTotal: summer sensible heat only, plus winter
            // latent and sensible heat.
            LoadValue ind = category.LoadValue.IndoorLoadTotal;
            {
                sheet.SetValue((int)xlCell.補正後_夏_SH_9, ind.Value(HeatType.SH, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.補正後_夏_SH_12, ind.Value(HeatType.SH, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.補正後_夏_SH_14, ind.Value(HeatType.SH, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.補正後_夏_SH_16, ind.Value(HeatType.SH, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.補正後_冬_LH, ind.Value(HeatType.LH, CalcTimeType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.補正後_冬_SH, ind.Value(HeatType.SH, CalcTimeType.Winter) ?? 0);

                // The total-heat row of the same corrected load.
                sheet.SetValue((int)xlCell.室内全熱_夏_9, ind.Value(HeatType.Total, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.室内全熱_夏_12, ind.Value(HeatType.Total, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.室内全熱_夏_14, ind.Value(HeatType.Total, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.室内全熱_夏_16, ind.Value(HeatType.Total, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.室内全熱_冬, ind.Value(HeatType.Total, CalcTimeType.Winter) ?? 0);
            }

            // The unit loads come from IndoorUnit on the category's totals, using total heat for
            // each time.
            RoomLoadTotalValue iUnit = category.LoadValue;
            {
                sheet.SetValue((int)xlCell.単位負荷_夏_9, iUnit.IndoorUnit(HeatType.Total, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.単位負荷_夏_12, iUnit.IndoorUnit(HeatType.Total, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.単位負荷_夏_14, iUnit.IndoorUnit(HeatType.Total, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.単位負荷_夏_16, iUnit.IndoorUnit(HeatType.Total, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.単位負荷_冬, iUnit.IndoorUnit(HeatType.Total, CalcTimeType.Winter) ?? 0);
            }

            // Looks up the category's LoadTotals entry; outdoor air is printed only for entries
            // whose Direction is null.
            var roomLoadCategory = Constant.LoadTotals[category.LoadTotalCategory];
            if (roomLoadCategory.Direction == null)
            {
                // The design outdoor air volume is written for every such category. The exchanger
                // rates and passing rate are written only when the room calculates outdoor air.
                sheet.SetValue((int)xlCell.外気_設計外気量, (room.OutdoorAirDesign));
                if (room.OutdoorAirIsCalc)
                {
                    sheet.SetValue((int)xlCell.外気_全熱交効率_夏, (room.OutdoorAirRate(SeasonType.Summer)));
                    sheet.SetValue((int)xlCell.外気_全熱交効率_冬, (room.OutdoorAirRate(SeasonType.Winter)));
                    sheet.SetValue((int)xlCell.外気_全熱交効率_通過率, (room.OutdoorAirPassingRate));
                }
                LoadValue df = category.LoadValue.OutdoorAirLoad;
                {
                    // These cells receive the Total heat values of OutdoorAirLoad for each time
                    // and for winter.
                    sheet.SetValue((int)xlCell.外気_夏_SH_9, (df.Value(HeatType.Total, CalcTimeType.At09) ?? 0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_12, (df.Value(HeatType.Total, CalcTimeType.At12) ?? 0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_14, (df.Value(HeatType.Total, CalcTimeType.At14) ?? 0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_16, (df.Value(HeatType.Total, CalcTimeType.At16) ?? 0));
                    sheet.SetValue((int)xlCell.外気_冬_SH, (df.Value(HeatType.Total, CalcTimeType.Winter) ?? 0));
                    sheet.SetValue((int)xlCell.加湿量, (room.Humidification));
                }
            }

            // Grand total per time, from LoadTotal.
            LoadValue sum = category.LoadValue.LoadTotal;
            {
                sheet.SetValue((int)xlCell.合計_夏_9, sum.Value(HeatType.Total, CalcTimeType.At09) ?? 0);
                sheet.SetValue((int)xlCell.合計_夏_12, sum.Value(HeatType.Total, CalcTimeType.At12) ?? 0);
                sheet.SetValue((int)xlCell.合計_夏_14, sum.Value(HeatType.Total, CalcTimeType.At14) ?? 0);
                sheet.SetValue((int)xlCell.合計_夏_16, sum.Value(HeatType.Total, CalcTimeType.At16) ?? 0);
                sheet.SetValue((int)xlCell.合計_冬, sum.Value(HeatType.Total, CalcTimeType.Winter) ?? 0);

                // The integer of SummerTHMaxTime is used as an offset from the 9 o'clock cells. A
                // value of 2 underlines 333 (合計_夏_14) and writes ★Max at 343 (最大印_夏_SH_14).
                var max = (int)sum.SummerTHMaxTime();
                SetULine(sheet, (int)xlCell.合計_夏_9 + max);
                sheet.SetValue((int)xlCell.最大印_夏_SH_9 + max, ("★Max"));
            }
        }
    }
}
