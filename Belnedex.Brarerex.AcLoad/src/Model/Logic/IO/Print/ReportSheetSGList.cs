/*
 * Fills the SG-method sheet for windows and glass roofs, one block of values for each direction in
 * which a window or glass roof occurs in the selected rooms. getWindowRoofKeys first collects
 * "[id,direction]" keys from room structures, leaving out ceiling and floor directions.
 * UpdateSheet then walks BM.DocData.WindowRoofs and lays out the keyed directions of each one in a
 * grid of 4 columns by 2 rows per page. Each printed window or glass roof after the first starts
 * on a new page. The top-left block of a page carries the name, the two images and the dimension
 * values from setDataSizes, and setDataValues writes the four time values of one direction into
 * its grid block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using Belnedex.ExBook.AS;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Project;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

using log4net;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 窓・ガラスルーフの放射課表シートクラス
    /// </summary>
    /// <remarks>窓・ガラスルーフの空調負荷計算書（SG法）シート</remarks>
    public class ReportSheetSGList : ReportSheet
    {
        /// <summary>
        /// コンソールログ
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// 空調負荷計算書(単位計算書)シートに出力する室
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// データ項目の列
        /// </summary>
        private enum xlCell
        {
            /// <summary>
            /// 寸法図_左上
            /// </summary>
            寸法図_左上 = 301,
            /// <summary>
            /// 寸法図_右下
            /// </summary>
            寸法図_右下 = 302,
            /// <summary>
            /// 太陽図_左上
            /// </summary>
            太陽図_左上 = 303,
            /// <summary>
            /// 太陽図_右下
            /// </summary>
            太陽図_右下 = 304,
            /// <summary>
            /// 記号
            /// </summary>
            記号 = 1,
            /// <summary>
            /// 方位
            /// </summary>
            方位 = 2,
            /// <summary>
            /// 標準窓寸法 L×B
            /// </summary>
            寸法_LB = 11,
            /// <summary>
            /// 方立見下寸法 bd1
            /// </summary>
            寸法_bd1 =12,
            /// <summary>
            /// 方立見上寸法 bd2
            /// </summary>
            寸法_bd2 =13,
            /// <summary>
            /// 方立欠込見込寸法 L×B – bd1
            /// </summary>
            寸法_LB_bd1 =14,
            /// <summary>
            /// 方立欠込見込寸法 L×B – bd2
            /// </summary>
            寸法_LB_bd2 = 15,
            /// <summary>
            /// 欠込み高さ H
            /// </summary>
            寸法_H = 16,
            /// <summary>
            /// 胴欠部の高さ hd
            /// </summary>
            寸法_hd =17,
            /// <summary>
            /// 欠込み高さ H – hd
            /// </summary>
            寸法_H_hd = 18,
            /// <summary>
            /// 網かけ部の高さ b
            /// </summary>
            寸法_b = 19,
            /// <summary>
            /// 先フン h2
            /// </summary>
            寸法_h2 = 20,
            /// <summary>
            /// 窓面上部・天井面間の距離 v1
            /// </summary>
            寸法_v1 = 21,
            /// <summary>
            /// 天井面窓下端間の距離 v2
            /// </summary>
            寸法_v2 = 22,
            /// <summary>
            /// ガラスルーフ下端と窓面上部・天井面との距離 w
            /// </summary>
            寸法_w = 23,
            /// <summary>
            /// tanγ_9
            /// </summary>
            tanγ_9 = 31,
            /// <summary>
            /// v1_tanγ_9
            /// </summary>
            v1_tanγ_9 = 41,
            /// <summary>
            /// v2_tanγ_9
            /// </summary>
            v2_tanγ_9 = 51,
            /// <summary>
            /// X1
            /// </summary>
            X1 = 61,
            /// <summary>
            /// X2
            /// </summary>
            X2 = 71,
            /// <summary>
            /// X_b
            /// </summary>
            X_b = 81,
            /// <summary>
            /// tanφ
            /// </summary>
            tanφ = 91,
            /// <summary>
            /// w_tanφ
            /// </summary>
            w_tanφ = 101,
            /// <summary>
            /// Y
            /// </summary>
            Y = 111,
            /// <summary>
            /// Y_h
            /// </summary>
            Y_h = 121,
            /// <summary>
            /// SG
            /// </summary>
            SG = 131,
        }

        /// <summary>
        /// 1ページに配置される窓・ガラスルーフの個数
        /// </summary>
        private readonly int blockCountPerPage = 8;
        /// <summary>
        /// 1ページに配置される窓・ガラスルーフ行数
        /// </summary>
        private readonly int rowBlockCount = 2;
        /// <summary>
        /// 1ページに配置される窓・ガラスルーフ列数
        /// </summary>
        private readonly int colBlockCount = 4;

        /// <summary>
        /// 1つの窓・ガラスルーフのブロックが占める行数
        /// </summary>
        private readonly int rowsPerBlock = 13;
        /// <summary>
        /// 1つの窓・ガラスルーフのブロックが占める列数
        /// </summary>
        private readonly int colsPerBlock = 8;

        /// <summary>
        /// 放射課表クラス
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        /// <param name="outputRooms">室リスト</param>
        public ReportSheetSGList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            this._sheetName = Constant.ExcelSheetName(ExcelSheet.放射課表);
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// シート更新
        /// </summary>
        /// <see cref="Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print.ReportSheet.UpdateSheet"/>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog());

            var aryWindowRoofKey = new Dictionary<string, string>();

            this.sheetNames.Add(this._sheetName);

            // The keys act as a set of (window/roof ID, direction) pairs to print; only the keys
            // matter, and every value is an empty string.
            aryWindowRoofKey = getWindowRoofKeys();

            // rowOffset and colOffset give the grid position of the next block on the current
            // page, and a rowOffset of -1 means the next block needs a new page. Starting at 0
            // lets the first printed window or glass roof use the sheet's existing page.
            int rowOffset = 0;
            int colOffset = 0;

            foreach (WindowRoof wr in BM.DocData.WindowRoofs)
            {
                // Counts this window or glass roof's directions that appear in the key set. The
                // count decides whether it is printed at all and how many pages it needs.
                int direcionCount = 0;

                foreach (DirectionTypes dirn in Enum.GetValues(typeof(DirectionTypes)))
                {
                    if (aryWindowRoofKey.ContainsKey(getWindowRoofKey(wr.ID, dirn)))
                    {
                        direcionCount++;
                    }
                }

                // 使用されていない窓・ガラスルーフは出力しない
                if (direcionCount > 0)
                {
                    // 総図数
                    int totalBlockCount = ((direcionCount - 1) / this.blockCountPerPage) + 1;
                    // 図番
                    int curBlockCount = 1;

                    // Directions are visited in the same Enum.GetValues order as in the count
                    // above, so blocks are laid out in the enum's value order.
                    foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
                    {
                        if (aryWindowRoofKey.ContainsKey(getWindowRoofKey(wr.ID, direction)))
                        {
                            // -1 is set either after a page has filled all 8 blocks or after the
                            // previous window or glass roof ended. In both cases the grid restarts
                            // at 0,0 on a newly added page.
                            if (rowOffset < 0)
                            {
                                rowOffset = 0;
                                colOffset = 0;

                                // ページ追加
                                this.AddPage(sheet);
                            }

                            // Only the first block of each page writes the header, so continuation
                            // pages of the same window or glass roof repeat its name, images and
                            // dimensions.
                            if ((rowOffset == 0) && (colOffset == 0))
                            {
                                // totalBlockCount is ((count − 1) / 8) + 1 in integer division,
                                // the number of pages needed. 8 directions give 1 and the plain
                                // name; 10 directions give (9 / 8) + 1 = 2, titled "[1/2]" and
                                // then "[2/2]".
                                if (totalBlockCount == 1)
                                {
                                    // 記号
                                    sheet.SetValue((int)xlCell.記号, wr.Name);
                                }
                                else
                                {
                                    // 記号
                                    sheet.SetValue((int)xlCell.記号, wr.Name + " [" + curBlockCount + "/" + totalBlockCount + "]");
                                }

                                // 寸法図と太陽図は先に作っておく
                                string dirPath = Path.GetDirectoryName(this.ReportBook.TemplateFileName);
                                // RoofType values not listed below keep this first image; every
                                // image file is read from the folder that holds the report
                                // template.
                                string imageFileName = Constant.PrintWindowRoof1FileTitle; // デフォルト

                                switch (wr.RoofType)
                                {
                                    case WindowRoofType.窓面_窓上部なし_Hガラス型:
                                        imageFileName = Constant.PrintWindowRoof1FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部あり_BガラスHガラス型:
                                        imageFileName = Constant.PrintWindowRoof2FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部なし_A1ガラス窓上部Aガラス型:
                                        imageFileName = Constant.PrintWindowRoof3FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部あり_B1ガラス窓上部A1ガラス型:
                                        imageFileName = Constant.PrintWindowRoof4FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部あり_A1ガラス窓上部Bガラス型:
                                        imageFileName = Constant.PrintWindowRoof5FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部なし_計算値A1ガラスAガラス型:
                                        imageFileName = Constant.PrintWindowRoof6FileTitle;
                                        break;
                                    case WindowRoofType.窓面_窓上部あり_計算値A1ガラスBガラス型:
                                        imageFileName = Constant.PrintWindowRoof7FileTitle;
                                        break;
                                }

                                // Image.FromFile throws when the file is missing or is not a valid
                                // image, and nothing here catches it, so the exception leaves
                                // UpdateSheet.
                                System.Drawing.Image img = System.Drawing.Image.FromFile(Path.Combine(dirPath, imageFileName));
                                // Each image is placed in the range between its 左上 and 右下 cell
                                // ids: 301–302 for the dimension drawing, 303–304 for the sun
                                // drawing.
                                sheet.SetRangeImage((int)xlCell.寸法図_左上, (int)xlCell.寸法図_右下, img);

                                // 太陽の図を追加
                                System.Drawing.Image img2 = System.Drawing.Image.FromFile(Path.Combine(dirPath, Constant.PrintWindowRoofSunFileTitle));
                                sheet.SetRangeImage((int)xlCell.太陽図_左上, (int)xlCell.太陽図_右下, img2);

                                // 寸法編集
                                this.setDataSizes(sheet, wr);
                            }

                            // データ編集
                            this.setDataValues(sheet, wr, direction, (rowOffset * this.rowsPerBlock), (colOffset * this.colsPerBlock));

                            // setDataValues above received offsets of rowOffset × 13 rows and
                            // colOffset × 8 columns. For example, the sixth block on a page sits
                            // at grid (1,1), 13 rows down and 8 columns right of the first block.
                            colOffset++;

                            // Blocks fill four across and then the second row. After the eighth
                            // block, rowOffset becomes -1 and curBlockCount, the page number in
                            // the name suffix, advances.
                            if (colOffset >= this.colBlockCount)
                            {
                                colOffset = 0;

                                rowOffset++;

                                if (rowOffset >= this.rowBlockCount)
                                {
                                    rowOffset = -1;

                                    curBlockCount++;
                                }
                            }
                        }
                    }

                    // Sends the next printed window or glass roof to a new page, even when this
                    // page still has free blocks.
                    rowOffset = -1;
                }
            }

            logger.Info(LogUtility.GetEndLog());

            return true;
        }

        /// <summary>
        /// 窓・ガラスルーフの寸法表記を設定する
        /// </summary>
        /// <param name="sheet">シート</param>
        /// <param name="windowRoof">窓・ガラスルーフ</param>
        internal void setDataSizes(ExSheet sheet, WindowRoof windowRoof)
        {
            // 標準窓寸法 L×B

            if (windowRoof.IsSize(WindowRoofSizeType.BalconyB))
            {
                // L×B shows SizeOfB and, like the b cell below, depends on the BalconyB size.
                // Every size cell in this method shows "-" when its size is not set.
                sheet.SetValue((int)xlCell.寸法_LB, windowRoof.SizeOfB);
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_LB, "-");
            }

            // 方立見下寸法 bd1

            if (windowRoof.IsSize(WindowRoofSizeType.WindowBottomDistanceNotZero))
            {
                // bd1 and L×B−bd1 share the WindowBottomDistanceNotZero test, so both show values
                // or both show "-".
                sheet.SetValue((int)xlCell.寸法_bd1, windowRoof.Size(WindowRoofSizeType.WindowBottomDistanceNotZero));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_bd1, "-");
            }

            // 方立見上寸法 bd2
            if (windowRoof.IsSize(WindowRoofSizeType.WindowBottomDistanceZero))
            {
                // bd2 and L×B−bd2 share the WindowBottomDistanceZero test in the same way.
                sheet.SetValue((int)xlCell.寸法_bd2, windowRoof.Size(WindowRoofSizeType.WindowBottomDistanceZero));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_bd2, "-");
            }

            // 方立欠込見込寸法 L×B – bd1
            if (windowRoof.IsSize(WindowRoofSizeType.WindowBottomDistanceNotZero))
            {
                sheet.SetValue((int)xlCell.寸法_LB_bd1, windowRoof.SizeOfB_bd1);
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_LB_bd1, "-");
            }

            // 方立欠込見込寸法 L×B – bd2
            if (windowRoof.IsSize(WindowRoofSizeType.WindowBottomDistanceZero))
            {
                sheet.SetValue((int)xlCell.寸法_LB_bd2, windowRoof.SizeOfB_bd2);
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_LB_bd2, "-");
            }

            // 欠込み高さ H
            if (windowRoof.IsSize(WindowRoofSizeType.WindowHeight))
            {
                sheet.SetValue((int)xlCell.寸法_H, windowRoof.Size(WindowRoofSizeType.WindowHeight));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_H, "-");
            }

            // 胴欠部の高さ hd
            if (windowRoof.IsSize(WindowRoofSizeType.木枠の厚みあるガラス_Hクリア))
            {
                // hd and H−hd both depend on the 木枠の厚みあるガラス_Hクリア size; H itself depends only on
                // WindowHeight.
                sheet.SetValue((int)xlCell.寸法_hd, windowRoof.Size(WindowRoofSizeType.木枠の厚みあるガラス_Hクリア));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_hd, "-");
            }

            // 欠込み高さ H – hd
            if (windowRoof.IsSize(WindowRoofSizeType.木枠の厚みあるガラス_Hクリア))
            {
                sheet.SetValue((int)xlCell.寸法_H_hd, windowRoof.SizeOfH_hd);
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_H_hd, "-");
            }

            // 網かけ部の高さ b
            if (windowRoof.IsSize(WindowRoofSizeType.BalconyB))
            {
                sheet.SetValue((int)xlCell.寸法_b, windowRoof.Size(WindowRoofSizeType.BalconyB));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_b, "-");
            }

            // 先フン h2
            if (windowRoof.IsSize(WindowRoofSizeType.CalcAGlassHeight))
            {
                // h2 comes from CalcAGlassHeight; v1 and v2 below come from
                // CalcWindowBottomDistanceMinus and CalcWindowBottomDistancePlus.
                sheet.SetValue((int)xlCell.寸法_h2, windowRoof.Size(WindowRoofSizeType.CalcAGlassHeight));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_h2, "-");
            }

            // 窓面上部・天井面間の距離 v1
            if (windowRoof.IsSize(WindowRoofSizeType.CalcWindowBottomDistanceMinus))
            {
                sheet.SetValue((int)xlCell.寸法_v1, windowRoof.Size(WindowRoofSizeType.CalcWindowBottomDistanceMinus));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_v1, "-");
            }

            // 天井面窓下端間の距離 v2
            if (windowRoof.IsSize(WindowRoofSizeType.CalcWindowBottomDistancePlus))
            {
                sheet.SetValue((int)xlCell.寸法_v2, windowRoof.Size(WindowRoofSizeType.CalcWindowBottomDistancePlus));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_v2, "-");
            }

            // ガラスルーフ下端と窓面上部・天井面との距離 w
            if (windowRoof.IsSize(WindowRoofSizeType.GlassRoofLowerEdgeDistance))
            {
                // w is shown only when GlassRoofLowerEdgeDistance is set.
                sheet.SetValue((int)xlCell.寸法_w, windowRoof.Size(WindowRoofSizeType.GlassRoofLowerEdgeDistance));
            }
            else
            {
                sheet.SetValue((int)xlCell.寸法_w, "-");
            }

        }

        /// <summary>
        /// データ項目の出力
        /// </summary>
        /// <param name="sheet">シート</param>
        /// <param name="windowRoof">窓・ガラスルーフ</param>
        /// <param name="direction">方位</param>
        /// <param name="cellOffsetRow">行オフセット</param>
        /// <param name="cellOffsetCol">列オフセット</param>
        internal void setDataValues(ExSheet sheet, WindowRoof windowRoof, DirectionTypes direction, int cellOffsetRow, int cellOffsetCol)
        {
            // 方位
            sheet.SetValue((int)xlCell.方位, cellOffsetRow, cellOffsetCol, Constant.DirectionTypeName(direction));

            // Time indices 0–3 map to four consecutive cell ids after each base id: tanγ_9 is 31,
            // so time index 2 writes cell 33. The bases are 10 apart, so the four ids never
            // collide. The code expects RoofSG to hold an entry for this direction at each of the
            // four indices.
            for (int timeIndex = 0; timeIndex < 4; timeIndex++)
            {
                // 方位、時刻毎
                WindowRoofSG windowRoofSG = windowRoof.RoofSG.Find(x => (x.Direction == direction) && (x.TimeIndex == timeIndex));

                // tan(γ)
                if (windowRoofSG.TanGamma.HasValue)
                {
                    // Each value cell shows the number when it is present and "-" when it is null.
                    // The row and column offsets shift every cell into this direction's block.
                    sheet.SetValue(((int)xlCell.tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.TanGamma.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // v1×tan(γ)
                if (windowRoofSG.V1_TanGamma.HasValue)
                {
                    sheet.SetValue(((int)xlCell.v1_tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.V1_TanGamma.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.v1_tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // v2×tan(γ)
                if (windowRoofSG.V2_TanGamma.HasValue)
                {
                    sheet.SetValue(((int)xlCell.v2_tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.V2_TanGamma.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.v2_tanγ_9 + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // X1
                if (windowRoofSG.X1.HasValue)
                {
                    sheet.SetValue(((int)xlCell.X1 + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.X1.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.X1 + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // X2
                if (windowRoofSG.X2.HasValue)
                {
                    sheet.SetValue(((int)xlCell.X2 + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.X2.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.X2 + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // X_b
                if (windowRoofSG.X_DivideB.HasValue)
                {
                    sheet.SetValue(((int)xlCell.X_b + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.X_DivideB.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.X_b + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // tan(φ)
                if (windowRoofSG.TanTheta.HasValue)
                {
                    // The tan(φ) row is filled from TanTheta, and the w×tan(φ) row below from
                    // W_TanTheta.
                    sheet.SetValue(((int)xlCell.tanφ + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.TanTheta.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.tanφ + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // w×tan(φ)
                if (windowRoofSG.W_TanTheta.HasValue)
                {
                    sheet.SetValue(((int)xlCell.w_tanφ + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.W_TanTheta.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.w_tanφ + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // Y
                if (windowRoofSG.Y.HasValue)
                {
                    sheet.SetValue(((int)xlCell.Y + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.Y.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.Y + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // Y_h
                if (windowRoofSG.Y_DivideH.HasValue)
                {
                    // Y_h is the last value with a "-" fallback; the SG value below is written as
                    // it is.
                    sheet.SetValue(((int)xlCell.Y_h + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.Y_DivideH.Value);
                }
                else
                {
                    sheet.SetValue(((int)xlCell.Y_h + timeIndex), cellOffsetRow, cellOffsetCol, "-");
                }

                // 日よけ効果係数
                sheet.SetValue(((int)xlCell.SG + timeIndex), cellOffsetRow, cellOffsetCol, windowRoofSG.SG);
            }
        }

        /// <summary>
        /// 窓・ガラスルーフの方位でのキー
        /// </summary>
        /// <param name="windowRoofID">窓・ガラスルーフID</param>
        /// <param name="direction">方位</param>
        /// <returns></returns>
        private string getWindowRoofKey(int windowRoofID, DirectionTypes direction)
        {
            // Builds the key for one ID and direction: ID 5 gives "[5," followed by the
            // direction's enum member name and "]". UpdateSheet and getWindowRoofKeys both build
            // keys here, so their keys match.
            return "[" + windowRoofID + "," + direction + "]";
        }

        /// <summary>
        /// 放射課表の印刷対象となる窓・ガラスルーフIDのリスト
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> getWindowRoofKeys()
        {
            // The dictionary serves as a set of keys, and every value is an empty string.
            var aryKeys = new Dictionary<string, string>();

            foreach (Room room in BM.DocData.Rooms)
            {
                // Structures are gathered per room by RoomID, so a structure whose RoomID matches
                // no room in Rooms is never considered.
                var roomStructures = BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID);

                foreach (RoomStructure roomStructure in roomStructures)
                {
                    // A null outputRooms includes every room; otherwise the structure's room must
                    // be in the list.
                    if ((this.outputRooms == null) || (this.outputRooms.Contains(roomStructure.RoomID)))
                    {
                        switch (roomStructure.Direction)
                        {
                            // Ceiling and floor directions are never keyed, so a window or glass
                            // roof that appears only there is not printed.
                            case DirectionTypes.天井面_横基準:
                            case DirectionTypes.床面_横基準:
                                // 天井面と床面は印刷しない
                                break;

                            // Only window/glass-roof structures whose WindowRoofID exists in
                            // WindowRoofs are keyed.
                            default:
                                // 放射課表(SG法)の対象部位、窓・ガラスルーフシートに記載のものす
                                if ((roomStructure.StructureType == ComponentTypes.窓_ガラスルーフ) &&
                                    BM.DocData.WindowRoofs.Exists(x => x.ID == roomStructure.WindowRoofID))
                                {
                                    string key = getWindowRoofKey(roomStructure.WindowRoofID, roomStructure.Direction);

                                    // The same pair reached from several rooms or structures is
                                    // keyed only once.
                                    if (!aryKeys.ContainsKey(key))
                                    {
                                        aryKeys.Add(key, "");
                                    }
                                }

                                break;
                        }
                    }
                }
            }

            return aryKeys;
        }
    }
}
