/*
 * Fills the glass solar-gain report with one two-row block per distinct glazing entry. Each block
 * shows floor, direction, room, window and glass names, blind settings, eaves and louver names,
 * and SC, IG, SG and qG2n values for the summer 9, 12, 14 and 16 o'clock steps. getGlassIGInfos
 * gathers enabled window-glass room structures, optionally limited to outputRooms, drops
 * duplicates by a composite key and sorts them, and UpdateSheet then writes them. Before writing,
 * UpdateSheet copies the untouched template to a "_Base" sheet. When a sheet reaches its
 * page-break limit, further output goes to copies of that base, and each sheet name used is added
 * to sheetNames.
 */
using Aspose.Cells;
using static Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using static Belnedex.ExBook.AS.ExSheet;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// ガラス貫流日射熱取得率帳
    /// </summary>
    public class ReportSheetGlassLoadList : ReportSheet
    {
        /// <summary>
        /// Cell keys resolved by the template through GetRow and SetValue. Values 1 to 50 lie in
        /// the repeating row block and are written with rowOffset, while the IGs keys in the 100s
        /// are written without an offset.
        /// </summary>
        private enum xlCell : int
        {
            階 = 1,
            方位,
            室番号,
            室名,
            記号,
            ブラインド,
            ひさし,
            ルーバー,
            SC_9 = 11,
            SC_12,
            SC_14,
            SC_16,
            IG_9 = 21,
            IG_12,
            IG_14,
            IG_16,
            SG_9 = 31,
            SG_12,
            SG_14,
            SG_16,
            qG2n_9 = 41,
            qG2n_12,
            qG2n_14,
            qG2n_16,
            最終行 = 50,

            IGs_9 = 101,  // 補正係数 Print用
            IGs_12,
            IGs_14,
            IGs_16,

            //ブラインド条件固定文 Print用
            ブラインド条件 = 201,

        };
        /// <summary>
        /// Flat record for one report block, built in getGlassIGInfos and read by UpdateSheet.
        /// Being a struct, each swap in the sort moves whole copies.
        /// </summary>
        private struct glassIGInfoType
        {
            public string FloorName;
            public DirectionTypes Direction;
            public int RoomStructureID;
            public int StructureID;
            public string StructureName;
            public string GlassName;
            public string BlindTypeName; 
            public BlindOpenType BlindAt9OpenCloseType;
            public BlindOpenType BlindOtherAt9OpenCloseType;
            public decimal BlindSolarHeatValue;
            public int WindowRoofID;
            public string WindowRoofName;
            public int LouverID;
            public string LouverName;
            public int RoomID;
            public int RoomViewOrder;
        }

        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Each record takes two sheet rows, so rowOffset advances by two per record.
        /// </summary>
        private readonly int rowBlockCount = 2;

        /// <summary>
        /// 出力対象室のリスト
        /// nullのとき、全部屋
        /// </summary>
        private List<int> outputRooms;

        // 該当データが最大行に至ったとき（ページブレイク数）で、シート複製し、新シートに処理を移す。
        // 新シートのシート名：もとのシート名 ＋ 数字を最大3桁追加。枝番的な
        // そのためシート印刷の呼ぶ側でどのシートを印刷するか、確定するために  シート名リスト を返す
        private int printSheetCount = 1;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetGlassLoadList(PageNumber pageNumber, List<int> outputRooms = null) : base(pageNumber)
        {
            // シート名
            _sheetName = Constant.ExcelSheetName(ExcelSheet.ガラス面日射負荷);

            // Null means every room is printed; otherwise only room structures whose RoomID is in
            // this list become records.
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// Excel帳票1ページ分のデータ挿入処理
        /// </summary>
        /// <param name="sheet">Excel帳票シート</param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {

            logger.LogInformation(LogUtility.GetStartLog());


            //
            ExSheet targetSheet = this.CopySheetAfter(sheet, base.SheetName + "_Base");
            //
            sheetNames.Add(base.SheetName);


            // Row offset of the current record from the first data row of the current page; it is
            // reset to zero at each page or sheet break.
            int rowOffset = 0;

            // Records arrive already deduplicated and sorted. With an empty list nothing is
            // written, but the _Base copy and the sheet name entry have already been made.
            List<glassIGInfoType> gigList = getGlassIGInfos(); // 印刷データ一覧リスト
            if (gigList.Count > 0)
            {
                int tempRow0 = sheet.GetRow((int)xlCell.階);
                // Example: with 階 on row 10 and 最終行 on row 50, offsets 0 to 40 fill rows 10 to 50,
                // which gives 21 records per page. Offset 42 reaches row 52 and triggers a break.
                int tempRow1 = sheet.GetRow((int)xlCell.最終行);  // 最終行を超えたときにページブレイクする。

                foreach (glassIGInfoType glassIGInfo in gigList)
                {
                    // The break test runs before writing, so a record never starts beyond the
                    // last-row marker.
                    if ((tempRow0 + rowOffset) > tempRow1)
                    {
                        rowOffset = 0;


                        // Once the sheet's page count reaches the per-sheet page-break limit, no
                        // page is added here; output moves to a new sheet instead.
                        if (sheet.PageCount > (Constant.MaxHPageBreaksParSheet - 1))
                        {
                            // ページブレイクの行数限界にきたとき、、（理屈はともかく物理的な限界だから）
                            // 　もし。sheetの「行」の物理的限界を超えていたら、sheetを複写して新規sheet名を付けて処理を継続させる。

                            printSheetCount += 1;
                            // Because printSheetCount starts at 1, the first extra sheet is
                            // suffixed 2, while the first sheet keeps the plain name.
                            string tempSheetName = base.SheetName + printSheetCount.ToString();

                            sheetNames.Add(tempSheetName); // この帳票のページ数とは、あくまで両面とかの帳票用語。「シート」名の話ではないことに留意。

                            // The copy is taken from the _Base sheet, which was copied before any
                            // data was written, so each new sheet starts from the clean template.
                            // It is inserted ahead of that base sheet. Reassigning sheet sends all
                            // later writes to the new copy.
                            sheet = targetSheet.OwnerCollection.Copy(targetSheet, tempSheetName, targetSheet);

                        }
                        else
                        {
                            // 物理シートの限界にきていないので、ページブレイクする。

                            this.AddPage(sheet);
                        }

                    }

                    // Room number and name are read again by room ID here rather than taken from
                    // the record.
                    Room room = this.BM.DocData.ReadRoom(glassIGInfo.RoomID);
                    var structureInfo = this.BM.DocData.ReadStructure(glassIGInfo.RoomStructureID);


                    // 印刷出力用
                    sheet.SetValue((int)xlCell.階, rowOffset, 0, glassIGInfo.FloorName);        // 階
                    sheet.SetValue((int)xlCell.方位, rowOffset, 0, Constant.DirectionTypeName(glassIGInfo.Direction));      // 向き
                    sheet.SetValue((int)xlCell.室番号, rowOffset, 0, room.Number);
                    sheet.SetValue((int)xlCell.室名, rowOffset, 0, room.Name);
                    string disp_text;
                    // Structure name and glass name share the 記号 cell on two lines.
                    disp_text = glassIGInfo.StructureName + Environment.NewLine + glassIGInfo.GlassName;
                    sheet.SetValue((int)xlCell.記号, rowOffset, 0, disp_text);      // 記号/窓名


                    // The blind cell starts with the blind type name, then gets one line for the 9
                    // o'clock setting and one for the 12, 14 and 16 o'clock setting. An enum value
                    // not listed in a switch adds no line.
                    disp_text = glassIGInfo.BlindTypeName;
                    switch (glassIGInfo.BlindAt9OpenCloseType)
                    {
                        case BlindOpenType.常に閉じる:
                            disp_text += Environment.NewLine + @"9時: 閉じる";
                            break;
                        case BlindOpenType.常に開く:
                            disp_text += Environment.NewLine + @"9時: 開く";
                            break;
                        case BlindOpenType.日射熱取得量により開閉:
                            disp_text += Environment.NewLine + @"9時: 開閉";
                            break;
                    }
                    switch (glassIGInfo.BlindOtherAt9OpenCloseType)
                    {
                        case BlindOpenType.常に閉じる:
                            disp_text += Environment.NewLine + @"12,14,16時: 閉じる";
                            break;
                        case BlindOpenType.常に開く:
                            disp_text += Environment.NewLine + @"12,14,16時: 開く"; ;
                            break;
                        case BlindOpenType.日射熱取得量により開閉:
                            disp_text += Environment.NewLine + @"12,14,16時: 開閉"; ;
                            break;
                    }
                    sheet.SetValue((int)xlCell.ブラインド, rowOffset, 0, disp_text);      //ブラインド


                    sheet.SetValue((int)xlCell.ひさし, rowOffset, 0, glassIGInfo.WindowRoofName);       //ひさし
                    sheet.SetValue((int)xlCell.ルーバー, rowOffset, 0, glassIGInfo.LouverName);       //ルーバー




                    //室別データ
                    var roomLoad = this.BM.DocData.ReadRoomLoad(glassIGInfo.RoomID);
                    // The glass load entry is matched on both the record's RoomStructureID and its
                    // Direction.
                    var GlassLoad = roomLoad.LoadTotal.GlassSurfaceLoad.Find(x => (x.RoomStructureID == glassIGInfo.RoomStructureID) && (x.Direction == glassIGInfo.Direction));


                    // Each quantity is read for the summer 9, 12, 14 and 16 o'clock steps, and a
                    // null result is written as 0.
                    sheet.SetValue((int)xlCell.SC_9, rowOffset, 0, GlassLoad.SC(CalcTimeType.夏期_9) ?? 0);       //SC                          
                    sheet.SetValue((int)xlCell.SC_12, rowOffset, 0, GlassLoad.SC(CalcTimeType.夏期_12) ?? 0);       //SC                          
                    sheet.SetValue((int)xlCell.SC_14, rowOffset, 0, GlassLoad.SC(CalcTimeType.夏期_14) ?? 0);       //SC                          
                    sheet.SetValue((int)xlCell.SC_16, rowOffset, 0, GlassLoad.SC(CalcTimeType.夏期_16) ?? 0);       //SC     

                    sheet.SetValue((int)xlCell.SG_9, rowOffset, 0, GlassLoad.SG(CalcTimeType.夏期_9) ?? 0);       //SG          
                    sheet.SetValue((int)xlCell.SG_12, rowOffset, 0, GlassLoad.SG(CalcTimeType.夏期_12) ?? 0);       //SG          
                    sheet.SetValue((int)xlCell.SG_14, rowOffset, 0, GlassLoad.SG(CalcTimeType.夏期_14) ?? 0);       //SG          
                    sheet.SetValue((int)xlCell.SG_16, rowOffset, 0, GlassLoad.SG(CalcTimeType.夏期_16) ?? 0);       //SG     

                    sheet.SetValue((int)xlCell.IG_9, rowOffset, 0, GlassLoad.GlassSurfaceSolarHeat(CalcTimeType.夏期_9) ?? 0);       //IG          
                    sheet.SetValue((int)xlCell.IG_12, rowOffset, 0, GlassLoad.GlassSurfaceSolarHeat(CalcTimeType.夏期_12) ?? 0);       //IG          
                    sheet.SetValue((int)xlCell.IG_14, rowOffset, 0, GlassLoad.GlassSurfaceSolarHeat(CalcTimeType.夏期_14) ?? 0);       //IG          
                    sheet.SetValue((int)xlCell.IG_16, rowOffset, 0, GlassLoad.GlassSurfaceSolarHeat(CalcTimeType.夏期_16) ?? 0);       //IG

                    sheet.SetValue((int)xlCell.qG2n_9, rowOffset, 0, GlassLoad.QG2n(CalcTimeType.夏期_9) ?? 0);       //qG2n    
                    sheet.SetValue((int)xlCell.qG2n_12, rowOffset, 0, GlassLoad.QG2n(CalcTimeType.夏期_12) ?? 0);       //qG2n   
                    sheet.SetValue((int)xlCell.qG2n_14, rowOffset, 0, GlassLoad.QG2n(CalcTimeType.夏期_14) ?? 0);       //qG2n    
                    sheet.SetValue((int)xlCell.qG2n_16, rowOffset, 0, GlassLoad.QG2n(CalcTimeType.夏期_16) ?? 0);       //qG2n

                    // This runs whenever rowOffset is zero, which happens for the first record on
                    // each page or new sheet. The north-facing summer IG correction factors are
                    // therefore written again after every break.
                    if (rowOffset == 0)
                    {
                        // １度だけ設定する。
                        // 補正係数
                        // ガラス面・日照時間時刻9～16    1月1日=冬、3月21日=中、8月1日=夏、
                        sheet.SetValue((int)xlCell.IGs_9, this.BM.DocData.GetGlassIG(SeasonType.夏期, DirectionTypes.N, (int)CalcTimeType.夏期_9) ?? 0);
                        sheet.SetValue((int)xlCell.IGs_12, this.BM.DocData.GetGlassIG(SeasonType.夏期, DirectionTypes.N, (int)CalcTimeType.夏期_12) ?? 0);
                        sheet.SetValue((int)xlCell.IGs_14, this.BM.DocData.GetGlassIG(SeasonType.夏期, DirectionTypes.N, (int)CalcTimeType.夏期_14) ?? 0);
                        sheet.SetValue((int)xlCell.IGs_16, this.BM.DocData.GetGlassIG(SeasonType.夏期, DirectionTypes.N, (int)CalcTimeType.夏期_16) ?? 0);
                    }


                    //次の行へ
                    rowOffset += rowBlockCount;

                }
            }


            logger.LogInformation(LogUtility.GetEndLog());


            // Returns true on every path that completes.
            return true;

        }

        /// <summary>
        /// 印刷データ一覧リスト
        /// </summary>
        /// <returns></returns>
        private List<glassIGInfoType> getGlassIGInfos()
        {
            List<glassIGInfoType> structureInfoList = new List<glassIGInfoType>();
            // total counts the records added, so it equals structureInfoList.Count and bounds the
            // sort loops below.
            int total = 0;

            // Holds keys already seen, built as chkKey below; the stored value is the record's
            // index in structureInfoList.
            Dictionary<string, int> targetList = new Dictionary<string, int>();
            // キー項目検索用の中間テーブル
            foreach (RoomStructure roomStructure in this.BM.DocData.RoomStructures)
            {
                // 出力対象室の指定がある場合は、
                // 指定室のみ出力する
                if (this.outputRooms != null && this.outputRooms.Contains(roomStructure.RoomID) == false)
                {
                    continue;
                }
                // Only enabled room structures of window-glass type become records.
                if ((roomStructure.IsEnabled) && (roomStructure.StructureType == ComponentTypes.窓ガラス))
                {

                    Room room = BM.DocData.ReadRoom(roomStructure.RoomID);       // 室
                    StructureInfo structure = BM.DocData.ReadStructure(roomStructure.StructureID); // 部位

                    // 同一室部位記号ブラインド種類ブラインド考慮時刻日除け効果係数ひさし記号ルーバー記号で括って印刷する。
                    // →印刷情報中間テーブルを作る

                    glassIGInfoType newRec = new glassIGInfoType();
                    newRec.FloorName = room.FloorName;
                    newRec.Direction = roomStructure.Direction;
                    newRec.RoomStructureID = roomStructure.ViewOrder;
                    newRec.StructureID = roomStructure.StructureID;
                    newRec.StructureName = structure.Name;
                    newRec.GlassName = structure.GlassName;
                    newRec.BlindTypeName = Constant.BlindTypeName(structure.BlindType);
                    newRec.BlindAt9OpenCloseType = room.BlindAt9OpenCloseType;
                    newRec.BlindOtherAt9OpenCloseType = room.BlindOtherAt9OpenCloseType;
                    // A null BlindSolarHeatValue becomes 0, so null and zero produce the same key.
                    newRec.BlindSolarHeatValue = room.BlindSolarHeatValue ?? 0;
                    newRec.WindowRoofID = roomStructure.WindowRoofID;
                    // An ID of 0, or an ID with no matching entry, gives an empty eaves name. The
                    // louver name below follows the same rules.
                    if (roomStructure.WindowRoofID == 0)
                    {
                        newRec.WindowRoofName = "";
                    }
                    else
                    {
                        WindowRoof windowRoof = BM.DocData.ReadWindowRoof(roomStructure.WindowRoofID);
                        if (windowRoof != null)
                        {
                            newRec.WindowRoofName = windowRoof.Name;
                        }
                        else
                        {
                            newRec.WindowRoofName = "";
                        }
                    }
                    newRec.LouverID = roomStructure.LouverID;
                    if (roomStructure.LouverID == 0)
                    {
                        newRec.LouverName = "";
                    }
                    else
                    {
                        WindowRoof windowRoof = BM.DocData.ReadWindowRoof(roomStructure.LouverID);
                        if (windowRoof != null)
                        {
                            newRec.LouverName = windowRoof.Name;
                        }
                        else
                        {
                            newRec.LouverName = "";
                        }
                    }

                    newRec.RoomID = room.ID;
                    newRec.RoomViewOrder = room.ViewOrder;

                    // Example: floor 2F, direction N, room 5, structure 12, eaves 0 and louver 3
                    // give a key like "[2F,N,5,12,常に閉じる,常に開く,0,0,3]". Records with equal keys
                    // print once, and the first one met is kept.
                    String chkKey = "[" + newRec.FloorName
                        + "," + newRec.Direction.ToString()
                        + "," + newRec.RoomID.ToString()
                        + "," + newRec.StructureID.ToString()
                        + "," + newRec.BlindAt9OpenCloseType.ToString()
                        + "," + newRec.BlindOtherAt9OpenCloseType.ToString()
                        + "," + newRec.BlindSolarHeatValue.ToString()
                        + "," + newRec.WindowRoofID.ToString()
                        + "," + newRec.LouverID.ToString()
                        + "]";

                    // 同一室部位記号ブラインド種類ブラインド考慮時刻日除け効果係数ひさし記号ルーバー記号で括って印刷する。
                    if (targetList.ContainsKey(chkKey) == false)
                    {
                        structureInfoList.Add(newRec);
                        targetList.Add(chkKey, total);
                        total += 1;
                    }

                }
            }


            // 階、方位、イメージ順でソート

            for (int ii = 0; ii < (total - 1); ii++)
            {
                // This is a selection sort: for position ii, fromIndex tracks the smallest
                // remaining record, and a swap moves it into place.
                int fromIndex = ii;
                for (int jj = ii + 1; jj < total; jj++)
                {
                    // Records are ordered by floor through CmpFloorName, then Direction by enum
                    // value, then structure name, eaves name, louver name and finally room view
                    // order. A negative cmpResult means record jj sorts before the current
                    // smallest.
                    int cmpResult = CalcUtility.CmpFloorName(structureInfoList[jj].FloorName, structureInfoList[fromIndex].FloorName);
                    if (cmpResult == 0)
                    {
                        //階番号が同じ
                        cmpResult = +1;

                        // On the same floor cmpResult defaults to +1, so jj replaces the current
                        // smallest only when a later field says it comes first. A full tie keeps
                        // the earlier candidate.
                        if ((int)structureInfoList[jj].Direction < (int)structureInfoList[fromIndex].Direction)
                        {
                            cmpResult = -1;
                        }
                        else if (structureInfoList[jj].Direction == structureInfoList[fromIndex].Direction)
                        {
                            //方位が同じ
                            int cmpStructureNameResult = structureInfoList[jj].StructureName.CompareTo(structureInfoList[fromIndex].StructureName);
                            if (cmpStructureNameResult < 0)
                            {
                                cmpResult = -1;
                            }
                            else if (cmpStructureNameResult == 0)
                            {
                                int cmpWindowRoofNameResult = structureInfoList[jj].WindowRoofName.CompareTo(structureInfoList[fromIndex].WindowRoofName);

                                if (cmpWindowRoofNameResult < 0)
                                {
                                    cmpResult = -1;
                                }
                                else if (cmpWindowRoofNameResult == 0)
                                {
                                    int cmpLouverNameResult = structureInfoList[jj].LouverName.CompareTo(structureInfoList[fromIndex].LouverName);

                                    if (cmpLouverNameResult < 0)
                                    {
                                        cmpResult = -1;
                                    }
                                    else if (cmpLouverNameResult == 0)
                                    {
                                        //名称が同じ
                                        if (structureInfoList[jj].RoomViewOrder < structureInfoList[fromIndex].RoomViewOrder)
                                        {
                                            cmpResult = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (cmpResult < 0)
                    {
                        fromIndex = jj;
                    }
                }
                // The swap runs only when a smaller record was found; tempRec holds a copy of the
                // displaced record.
                if (fromIndex != ii)
                {
                    // swap
                    glassIGInfoType tempRec = structureInfoList[ii];
                    structureInfoList[ii] = structureInfoList[fromIndex];
                    structureInfoList[fromIndex] = tempRec;
                }
            }


            // The list comes back sorted, and key duplicates were never added to it.
            return structureInfoList;
        }



    }
}
