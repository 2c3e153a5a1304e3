/*
 * Fills the louver list sheet of the shading report with one block of values for each facing
 * direction that is linked to a louver entry, meaning an entry of WindowRoofs whose IsWindowRoof
 * is false. getWindowRoofKeys first gathers the linked louver/direction pairs as string keys.
 * UpdateSheet counts the pairs for each entry to get that entry's page count, then lays the blocks
 * out in a 4 by 4 grid. It calls setDataSizes once per page for the header sizes and setDataValues
 * once per block. The first entry fills the sheet passed in, and each later entry, or a full grid,
 * starts a new page through AddPage.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 日射遮蔽物率計算報告書のリストシート
    /// </summary>
    public class ReportSheetSGLouverList : ReportSheet
    {
        /// <summary>
        /// Cell ids of the template, which the code passes as the same numbers written as literals:
        /// 101 and 102 bound the dimension drawing, 1 takes the title, 2 the direction, 11 to 13
        /// the sizes, and 21, 31 and 41 start the four-slot rows.
        /// </summary>
        private enum xlCell
        {
            寸法図_左上 = 101,
            寸法図_右下 = 102,

            記号 = 1,
            方位 = 2,

            寸法_w = 11,
            寸法_d = 12,
            寸法_l = 13,

            tanγ_9 = 21,
            tanγ_12 = 22,
            tanγ_14 = 23,
            tanγ_16 = 24,

            w_d_tanγ_9 = 31,
            w_d_tanγ_12 = 32,
            w_d_tanγ_14 = 33,
            w_d_tanγ_16 = 34,

            SG_9 = 41,
            SG_12 = 42,
            SG_14 = 43,
            SG_16 = 44,
        }

        /// <summary>ロガー</summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Room IDs whose components are printed; null means every room is used when the keys are
        /// collected.
        /// </summary>
        private List<int> outputRooms;

        /// <summary>コンストラクタ</summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetSGLouverList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.ガラス面日射面積率_SG_の算定_ルーバー);
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// 16 blocks per page equals rowBlockCount × colBlockCount (4 × 4); each block spans 5 rows
        /// and 8 columns, so the block at grid row 1, column 2 is written at offset (5, 16).
        /// </summary>
        private readonly int blockCountPerPage = 16;
        private readonly int rowBlockCount = 4;
        private readonly int colBlockCount = 4;
        private readonly int rowsPerBlock = 5;
        private readonly int colsPerBlock = 8;

        /// <summary>
        /// Returns true whenever it runs to the end; failures surface only as exceptions.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            Dictionary<string, string> wls = new Dictionary<string, string>();

            sheetNames.Add(_sheetName);

            // Keys have the form "[id,direction]" and mark the louver/direction pairs that need a
            // block.
            wls = getWindowRoofKeys();

            // rowCount and colCount give the grid position of the next block; a rowCount of -1
            // means the page is finished and the next block must call AddPage first.
            int rowCount = 0;
            int colCount = 0;
            // Only entries with IsWindowRoof false are printed on this sheet; an entry with no
            // linked direction gets no page.
            foreach (var wr in BM.DocData.WindowRoofs.Where(x => !x.IsWindowRoof))
            {
                int wlCount = 0;
                foreach (DirectionTypes dt in Enum.GetValues(typeof(DirectionTypes)))
                {
                    if (wls.ContainsKey(getWindowRoofKey(wr.ID, dt)))
                    {
                        wlCount++;
                    }
                }

                if (wlCount>0)
                {
                    // Ceiling division of the pair count by 16: 16 pairs give 1 page, 17 give 2.
                    int pageCount = (wlCount - 1) / blockCountPerPage + 1;
                    int pageOffsetCount = 1;

                    //----公比_係数
                    foreach (DirectionTypes dt in Enum.GetValues(typeof(DirectionTypes)))
                    {
                        if (wls.ContainsKey(getWindowRoofKey(wr.ID, dt)))
                        {
                            if (rowCount < 0)
                            {
                                rowCount = 0;
                                colCount = 0;

                                AddPage(sheet);
                            }

                            // Only the first block on a page writes the title, the drawing and the
                            // sizes, so every page repeats the header; the title gets "[n/m]" only
                            // when the entry spans more than one page.
                            if (rowCount == 0 && colCount == 0)
                            {
                                if (pageCount == 1)
                                {
                                    sheet.SetValue(1, wr.Name);
                                }
                                else
                                {
                                    sheet.SetValue(1, wr.Name+" ["+pageOffsetCount+"/"+pageCount+"]");
                                }

                                string templateDir = Path.GetDirectoryName(base.ReportBook.TemplateFileName);
                                var imagePartPath = Constant.PrintWindowLouverSunFileTitle;
                                if (wr.RoofType == WindowRoofType.ルーバー)
                                {
                                    imagePartPath = Constant.PrintWindowLouverSunFileTitle;
                                }
                                Image image = Image.FromFile(Path.Combine(templateDir, imagePartPath));
                                // 101 and 102 are the top-left and bottom-right corners of the
                                // drawing area in xlCell.
                                sheet.SetRangeImage(101, 102, image);

                                setDataSizes(sheet, wr);
                            }
                            // Turns the grid position into cell shifts, moving rowsPerBlock rows
                            // or colsPerBlock columns per step.
                            setDataValues(sheet, wr, dt, rowCount* rowsPerBlock, colCount* colsPerBlock);

                            // Blocks fill left to right and wrap to the next row after 4; after
                            // the fourth row the page is marked full and the page number used in
                            // the title moves on.
                            colCount++;
                            if (colCount >= colBlockCount)
                            {
                                colCount = 0;
                                rowCount ++;

                                if (rowCount >= rowBlockCount)
                                {
                                    rowCount = -1;
                                    pageOffsetCount++;
                                }
                            }
                        }
                    }
                    // Forces the next entry onto a fresh page even when this one still has room.
                    rowCount = -1;
                }
            }

            logger.LogInformation(LogUtility.GetEndLog());

            return true;
        }

        /// <summary>寸法値のセット処理を行う</summary>
        /// <param name="sheet"></param>
        /// <param name="windowRoof"></param>
        internal void setDataSizes(ExSheet sheet, WindowRoof windowRoof)
        {
            // Writes louver w, d and l to cells 11, 12 and 13, or "-" when the entry has no value
            // for that size; these cells take no block offset, so they belong to the page header.
            if (windowRoof.IsSize(WindowRoofSizeType.wLouver))
            {
                sheet.SetValue(11, windowRoof.Size(WindowRoofSizeType.wLouver));
            }
            else
            {
                sheet.SetValue(11, "-");
            }

            if (windowRoof.IsSize(WindowRoofSizeType.dLouver))
            {
                sheet.SetValue(12, windowRoof.Size(WindowRoofSizeType.dLouver));
            }
            else
            {
                sheet.SetValue(12, "-");
            }

            if (windowRoof.IsSize(WindowRoofSizeType.lLouver))
            {
                sheet.SetValue(13, windowRoof.Size(WindowRoofSizeType.lLouver));
            }
            else
            {
                sheet.SetValue(13, "-");
            }

        }

        /// <summary>公比データのセット処理を行う</summary>
        /// <param name="sheet"></param>
        /// <param name="windowRoof"></param>
        internal void setDataValues(ExSheet sheet, WindowRoof windowRoof, DirectionTypes direction, int cellOffsetRow, int cellOffsetCol)
        {
            // Writes one direction block: the direction name to cell 2, then for time slots 0 to 3
            // tanγ, SG_Louver and SG to cells 21, 31 and 41 plus the slot, all shifted by the
            // block offset; for example, slot 2 puts SG in cell 43 (SG_14), and a missing value is
            // written as "-".
            sheet.SetValue(2, cellOffsetRow, cellOffsetCol, Constant.DirectionTypeName(direction));

            for (int timeIndex = 0; timeIndex < 4; ++timeIndex)
            {
                var wrsg = windowRoof.RoofSG.Find(x => x.Direction == direction && x.TimeIndex == timeIndex);

                if (wrsg.TanGamma != null)
                {
                    // tanγ is printed as an absolute value, so a negative value in the data
                    // appears without its sign.
                    sheet.SetValue(21 + timeIndex, cellOffsetRow, cellOffsetCol, Math.Abs(wrsg.TanGamma.Value));
                }
                else
                {
                    sheet.SetValue(21 + timeIndex, cellOffsetRow, cellOffsetCol, "-");
                }

                if (wrsg.SG_Louver != null)
                {
                    sheet.SetValue(31 + timeIndex, cellOffsetRow, cellOffsetCol, wrsg.SG_Louver.Value);
                }
                else
                {
                    sheet.SetValue(31 + timeIndex, cellOffsetRow, cellOffsetCol, "-");
                }

                if (wrsg.SG != null)
                {
                    sheet.SetValue(41 + timeIndex, cellOffsetRow, cellOffsetCol, wrsg.SG.Value);
                }
                else
                {
                    sheet.SetValue(41 + timeIndex, cellOffsetRow, cellOffsetCol, "-");
                }

            }
        }


        /// <summary>
        /// Both getWindowRoofKeys and UpdateSheet build keys here, so they match; for example, ID 3
        /// gives "[3," followed by the enum name of the direction and "]".
        /// </summary>
        private string getWindowRoofKey(int windowRoofID, DirectionTypes direction)
        {
            return "["+ windowRoofID.ToString()+ ","+ direction.ToString()+"]";
        }

        /// <summary>
        /// The dictionary serves as a set with empty values, so a louver used by several windows
        /// that face the same direction yields one key and one block.
        /// </summary>
        private Dictionary<string, string> getWindowRoofKeys()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            foreach (var room in BM.DocData.Rooms)
            {
                foreach (var roomStructure in BM.DocData.RoomStructures.FindAll(x=>x.RoomID==room.ID))
                {
                    if (outputRooms != null)
                    {
                        if (!outputRooms.Contains(roomStructure.RoomID))
                            continue;
                    }

                    // Horizontal and no-direction components are left out, so only glass that
                    // faces a direction gets a block.
                    switch (roomStructure.Direction)
                    {
                        case DirectionTypes.水平:
                        case DirectionTypes.なし:
                            continue;
                    }
                    if (roomStructure.StructureType != ComponentTypes.窓ガラス)
                        continue;
                    // Components whose LouverID matches no WindowRoofs entry are skipped, since
                    // UpdateSheet only walks existing entries.
                    if (!BM.DocData.WindowRoofs.Exists(x=>x.ID == roomStructure.LouverID))
                        continue;

                    string key = getWindowRoofKey(roomStructure.LouverID, roomStructure.Direction);
                    if (!ret.ContainsKey(key))
                    {
                        ret.Add(key,"");
                    }

                }
            }
            return ret;
        }

    }
}
