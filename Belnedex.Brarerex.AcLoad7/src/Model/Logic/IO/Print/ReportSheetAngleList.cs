/*
 * Fills the building orientation and sun position report sheet from BM.DocData. It writes the
 * building summary, the building azimuth and a drawn orientation diagram, then four summer sun
 * values per series at indexes 0 to 3, the angles of the four window faces, and glass solar heat
 * gain and apparent sun angles for each direction. Every value goes to the integer position of an
 * xlCell member. The diagram is drawn by outputBuildingAngleImage, which runs
 * setBuildingAngleImage on an STA thread and waits for it, so the image is placed on the sheet
 * before UpdateSheet goes on.
 */
using System;
using System.Linq;
using static Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using WPF = System.Windows;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 帳票情報.建物方位角
    /// </summary>
    public class ReportSheetAngleList : ReportSheet
    {
        /// <summary>ロガー</summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>エクセルの列位置情報</summary>
        private enum xlCell
        {
            /// <summary>
            /// Each member's number is the position passed to ExSheet; members without a number
            /// take the previous value plus one, so 太陽位置_高度_12 is 52 and 太陽位置_高度_16 is 54.
            /// </summary>
            建物名称 = 1,
            所在地 = 2,
            用途 = 3,
            階数 = 4,
            構造 = 5,
            延床面積 = 6,

            建物方位角 = 10,
            /// <summary>
            /// btm is the second position of the range the diagram image fills, paired with 建物方位図.
            /// </summary>
            建物方位図 = 11, btm = 12,

            太陽位置_地名 = 50,
            太陽位置_高度_9 = 51,
            太陽位置_高度_12,
            太陽位置_高度_14,
            太陽位置_高度_16,

            太陽位置_方位_9 = 61,
            太陽位置_方位_12,
            太陽位置_方位_14,
            太陽位置_方位_16,

            /// <summary>
            /// The four faces take 71 to 74 in the order north, east, south, west.
            /// </summary>
            窓面の法線と南のなす角_北 = 71,
            窓面の法線と南のなす角_東,
            窓面の法線と南のなす角_南,
            窓面の法線と南のなす角_西,

            ガラス日射熱取得_地区 = 100,
            ガラス日射熱取得_IG_9 = 101,
            ガラス日射熱取得_IG_12,
            ガラス日射熱取得_IG_14,
            ガラス日射熱取得_IG_16,

            太陽高度_地区 = 150,
            太陽高度_tanφ_9 = 151,
            太陽高度_tanφ_12,
            太陽高度_tanφ_14,
            太陽高度_tanφ_16,

            太陽高度_tanγ_9 = 161,
            太陽高度_tanγ_12,
            太陽高度_tanγ_14,
            太陽高度_tanγ_16
        }

        /// <summary>
        /// 帳票情報.建物方位角
        /// </summary>
        /// <param name="pageNumber"></param>
        public ReportSheetAngleList(PageNumber pageNumber)
            : base(pageNumber)
        {
            // The sheet name comes from the shared constant table, keyed by the ExcelSheet value.
            _sheetName = Common.Constant.ExcelSheetName(ExcelSheet.建物方位_太陽位置図);
        }

        /// <summary>
        /// シートを更新する
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog());

            // シート名称
            sheetNames.Add(SheetName);

            //--------------------------------------
            // 建物用途情報
            //--------------------------------------

            // 建物名称
            sheet.SetValue((int)xlCell.建物名称, BM.DocData.BuildingInfo.Name);

            // 所在地
            sheet.SetValue((int)xlCell.所在地, BM.DocData.BuildingInfo.Location);

            // 用途
            sheet.SetValue((int)xlCell.用途, BM.DocData.BuildingInfo.Model);

            // 階数
            string strFloor = "";
            // With 5 floors above ground and 2 below, the text becomes "地上5階   地下2階"; with only an
            // underground count, it starts with the three spaces.
            if (BM.DocData.BuildingInfo.GroundFloorCount != null)
            {
                strFloor = $"地上{BM.DocData.BuildingInfo.GroundFloorCount}階";
            }

            // 地下階数
            if (BM.DocData.BuildingInfo.UndergroundFloorCount != null)
            {
                strFloor += $"   地下{BM.DocData.BuildingInfo.UndergroundFloorCount}階";
            }
            // If both counts are null, an empty string is written.
            sheet.SetValue((int)xlCell.階数, strFloor);

            // 構造
            sheet.SetValue((int)xlCell.構造, BM.DocData.BuildingInfo.BuildingStructure());

            // 延床面積
            strFloor = "";
            // strFloor is reused for the area text; an Area of 1234.5 gives "1,234.50 m²", and a
            // null Area leaves the cell empty.
            if (BM.DocData.BuildingInfo.Area != null)
            {
                decimal sum = (decimal)BM.DocData.BuildingInfo.Area;
                strFloor = sum.ToString("#,##0.00") + " m\u00B2";
            }
            // 延床面積
            sheet.SetValue((int)xlCell.延床面積, strFloor);

            //--------------------------------------
            // 建物方位角
            //--------------------------------------
            // 建物方位角
            sheet.SetValueDblStr((int)xlCell.建物方位角, BM.DocData.BuildingInfo.Direction);

            // 建物方位角図
            outputBuildingAngleImage(sheet, BM.DocData.BuildingInfo.Direction);

            //--------------------------------------
            // 気象データ
            //--------------------------------------

            // 太陽位置
            SunAngleDistrict clsSunAngleDistrict;
            clsSunAngleDistrict = BM.DocData.SunAngleDistrict;
            // The district name is written before the four altitude and four azimuth values read
            // below.
            sheet.SetValue((int)xlCell.太陽位置_地名, clsSunAngleDistrict.Name);

            // 太陽位置 高度
            var clsSunAngleAltitude = BM.DocData.ReadSunAngle(SeasonType.夏期, SunAngleType.高度);
            // Value indexes 0 to 3 line up with the cells named for 9, 12, 14 and 16.
            sheet.SetValue((int)xlCell.太陽位置_高度_9, clsSunAngleAltitude.Value(0));
            sheet.SetValue((int)xlCell.太陽位置_高度_12, clsSunAngleAltitude.Value(1));
            sheet.SetValue((int)xlCell.太陽位置_高度_14, clsSunAngleAltitude.Value(2));
            sheet.SetValue((int)xlCell.太陽位置_高度_16, clsSunAngleAltitude.Value(3));

            // 太陽位置 方位
            var clsSunAngleAzimuth = BM.DocData.ReadSunAngle(SeasonType.夏期, SunAngleType.方位);
            sheet.SetValue((int)xlCell.太陽位置_方位_9, clsSunAngleAzimuth.Value(0));
            sheet.SetValue((int)xlCell.太陽位置_方位_12, clsSunAngleAzimuth.Value(1));
            sheet.SetValue((int)xlCell.太陽位置_方位_14, clsSunAngleAzimuth.Value(2));
            sheet.SetValue((int)xlCell.太陽位置_方位_16, clsSunAngleAzimuth.Value(3));

            // 窓面の法線と南のなす角
            decimal direction = AlriDex.Common.ConvertUtility.ToDecimal(BM.DocData.BuildingInfo.Direction);

            // Each face is offset from the building direction, and the results are written as
            // computed: a direction of 10 gives north 190, east -80, south 10 and west 100.
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_北, direction + 180); // 北
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_東, direction - 90); // 東
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_南, direction); // 南
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_西, direction + 90); // 西

            // ガラス日射熱取得
            GlassSurfaceSolarHeatDistrict clsGlassSurfaceSolarHeatDistrict;
            clsGlassSurfaceSolarHeatDistrict = BM.DocData.GlassSurfaceSolarHeatDistrict;
            sheet.SetValue((int)xlCell.ガラス日射熱取得_地区, clsGlassSurfaceSolarHeatDistrict.Name);

            // nRow goes up for every DirectionTypes value, even when a direction has no data, so
            // each direction keeps a fixed offset in enum order.
            int nRow = 0;
            foreach (DirectionTypes dir in Enum.GetValues(typeof(DirectionTypes)))
            {
                var clsGlassSurfaceSolarHeat
                    = BM.DocData.ReadGlassSurfaceSolarHeat(SeasonType.夏期, dir);
                if (clsGlassSurfaceSolarHeat != null)
                {
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_9, nRow, 0, clsGlassSurfaceSolarHeat.Value(0));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_12, nRow, 0, clsGlassSurfaceSolarHeat.Value(1));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_14, nRow, 0, clsGlassSurfaceSolarHeat.Value(2));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_16, nRow, 0, clsGlassSurfaceSolarHeat.Value(3));
                }

                nRow++;
            }

            // 太陽高度
            ApparentSunAngleDistrict clsApparentSunAngleDistrict;
            clsApparentSunAngleDistrict = BM.DocData.ApparentSunAngleDistrict;
            sheet.SetValue((int)xlCell.太陽高度_地区, clsApparentSunAngleDistrict.Name);

            // nRow is reset because the apparent sun angle block counts its own offsets from zero.
            nRow = 0;
            foreach (DirectionTypes dir in Enum.GetValues(typeof(DirectionTypes)))
            {
                // N and 水平 are skipped before nRow changes, so they take no offset in this block.
                if (dir == DirectionTypes.N || dir == DirectionTypes.水平)
                {
                    continue;
                }

                var clsApparentSunAngle
                    = BM.DocData.ReadApparentSunAngle(SeasonType.夏期, dir, ApparentSunAngleType.高度);
                if (clsApparentSunAngle != null)
                {
                    sheet.SetValue((int)xlCell.太陽高度_tanφ_9, nRow, 0, clsApparentSunAngle.Value(0));
                    sheet.SetValue((int)xlCell.太陽高度_tanφ_12, nRow, 0, clsApparentSunAngle.Value(1));
                    sheet.SetValue((int)xlCell.太陽高度_tanφ_14, nRow, 0, clsApparentSunAngle.Value(2));
                    sheet.SetValue((int)xlCell.太陽高度_tanφ_16, nRow, 0, clsApparentSunAngle.Value(3));
                }

                // The azimuth set is written at the same nRow as the altitude set, but from base
                // positions 161 to 164 instead of 151 to 154.
                clsApparentSunAngle = BM.DocData.ReadApparentSunAngle(SeasonType.夏期, dir, ApparentSunAngleType.方位角);
                if (clsApparentSunAngle != null)
                {
                    sheet.SetValue((int)xlCell.太陽高度_tanγ_9, nRow, 0, clsApparentSunAngle.Value(0));
                    sheet.SetValue((int)xlCell.太陽高度_tanγ_12, nRow, 0, clsApparentSunAngle.Value(1));
                    sheet.SetValue((int)xlCell.太陽高度_tanγ_14, nRow, 0, clsApparentSunAngle.Value(2));
                    sheet.SetValue((int)xlCell.太陽高度_tanγ_16, nRow, 0, clsApparentSunAngle.Value(3));
                }

                // Each remaining direction takes two steps, so the third direction written starts
                // at offset 4.
                nRow += 2;
            }
            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog());
            // The method returns true on every path that reaches its end.
            return true;
        }

        /// <summary>建物方位角図</summary>
        private void outputBuildingAngleImage(ExSheet sheet, object Angle)
        {
            // Thread.Start takes a single object, so the sheet goes in slot 0 and the angle,
            // already converted to double, goes in slot 1.
            var paramList = new object[2];
            paramList[0] = sheet;
            paramList[1] = AlriDex.Common.ConvertUtility.ToDouble(Angle);

            // WPFコントロールでBMP作成する
            var backgroundThread = new System.Threading.Thread(setBuildingAngleImage);
            backgroundThread.IsBackground = true;
            // WPF controls need a single-threaded apartment. Join makes the caller wait until the
            // image has been placed.
            backgroundThread.SetApartmentState(System.Threading.ApartmentState.STA);
            backgroundThread.Start(paramList);
            backgroundThread.Join();
        }

        /// <summary>建物方位角図</summary>
        private void setBuildingAngleImage(object args)
        {
            var paramList = (object[])args;

            var buildingAngle = new BuildingAngle();
            buildingAngle.Angle = (double)paramList[1];
            buildingAngle.StrokeThickness = 0.5d;
            WPF.FrameworkElement dc = buildingAngle.Content as WPF.FrameworkElement;
            // If Content is not a FrameworkElement, a 180 by 180 size is used.
            int width = dc != null ? (int)dc.Width : 180;
            int height = dc != null ? (int)dc.Height : 180;
            // Arrange with an explicit rectangle lays out the control without a window, so it has
            // a size to render.
            buildingAngle.Arrange(new WPF.Rect(0, 0, width, height));

            // Scaling both the pixel size and the DPI by 2 keeps the logical size the same while
            // doubling resolution: 180 by 180 renders as 360 by 360 pixels at 192 DPI.
            const int scale = 2;
            var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(
                width * scale, height * scale, 96 * scale, 96 * scale, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(buildingAngle);
            // Freezing makes the bitmap read-only before it is handed to the encoder.
            rtb.Freeze();

            var enc = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));

            using (var memory = new System.IO.MemoryStream())
            {
                enc.Save(memory);
                // The stream is rewound after saving, so Image.FromStream reads the JPEG from its
                // start.
                memory.Position = 0;
                ((ExSheet)paramList[0])
                    .SetRangeImage((int)xlCell.建物方位図, (int)xlCell.btm, System.Drawing.Image.FromStream(memory));
            }

            // The queued shutdown runs at idle priority after pending work, so Dispatcher.Run
            // processes the dispatcher work left on this thread and then returns, letting the
            // thread end and Join complete.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.SystemIdle);
            System.Windows.Threading.Dispatcher.Run();
        }

    }
}
