/*
 * Fills one Excel report sheet with building details, winter sun positions, the angles of the four
 * window faces, glass solar heat gain and apparent sun angle tangents, all read from
 * this.BM.DocData. Each value is written through ExSheet.SetValue at an integer position taken
 * from the private xlCell enum. The building direction diagram is built as a WPF control on a
 * separate STA thread, rendered to a JPEG in memory and placed as an image between two enum
 * positions. UpdateSheet waits for that thread with Join, so the image is in the sheet before the
 * remaining values are written.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.Common;
using Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// エクセルのシートの作成
    /// </summary>
    public class ReportSheetAngleList : ReportSheet
    {
        /// <summary>
        /// エクセルシート列挙対
        /// </summary>
        private enum xlCell
        {
            /// <summary>
            /// Each number is the integer key handed to ExSheet, so changing a value moves where
            /// that item lands in the sheet; 建物方位図 and 建物方位図_終点 are only used together as the start
            /// and end of the image range.
            /// </summary>
            建物名称 = 1
            , 所在地 = 2
            , 用途 = 3
            , 階数 = 4
            , 構造 = 5
            , 延床面積 = 6

            , 建物方位角 = 10
            , 建物方位図 = 11
            , 建物方位図_終点 = 12

            , 太陽位置_地名 = 50
            , 太陽位置_高度_9 = 51
            , 太陽位置_高度_12 = 52
            , 太陽位置_高度_14 = 53
            , 太陽位置_高度_16 = 54
            , 太陽位置_方位_9 = 61
            , 太陽位置_方位_12 = 62
            , 太陽位置_方位_14 = 63
            , 太陽位置_方位_16 = 64

            , 窓面の法線と南のなす角_北 = 71
            , 窓面の法線と南のなす角_東 = 72
            , 窓面の法線と南のなす角_南 = 73
            , 窓面の法線と南のなす角_西 = 74

            , ガラス日射熱取得_地区 = 100
            , ガラス日射熱取得_IG_9 = 101
            , ガラス日射熱取得_IG_12 = 102
            , ガラス日射熱取得_IG_14 = 103
            , ガラス日射熱取得_IG_16 = 104

            , 太陽高度_地区 = 150
            , 太陽高度_tanφ_9 = 151
            , 太陽高度_tanφ_12 = 152
            , 太陽高度_tanφ_14 = 153
            , 太陽高度_tanφ_16 = 154
            , 太陽高度_tanγ_9 = 161
            , 太陽高度_tanγ_12 = 162
            , 太陽高度_tanγ_14 = 163
            , 太陽高度_tanγ_16 = 164
        }

        /// <summary>
        /// ログ作成用 
        /// </summary>
        private static log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetAngleList(PageNumber pageNumber)
            : base(pageNumber)
        {
            // 指定されたシートIDからシート名を取得
            _sheetName = Constant.ExcelSheetName(AcLoad6.Model.ExcelSheet.Angle);
        }

        /// <summary>
        /// シートの更新
        /// </summary>
        /// <param name="sheet">出力先 </param>
        /// <returns></returns>
        public override bool UpdateSheet(Belnedex.ExBook.AS.ExSheet sheet)
        {
            // The end log at the bottom is written only if no step in between throws.
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());

            //エクセルシート処理

            // 処理シート名を保持
            sheetNames.Add(this.SheetName);

            sheet.SetValue((int)xlCell.建物名称, this.BM.DocData.BuildingInfo.Name);
            sheet.SetValue((int)xlCell.所在地, this.BM.DocData.BuildingInfo.Location);
            sheet.SetValue((int)xlCell.用途, this.BM.DocData.BuildingInfo.Model);

            // The two parts are joined only when present: ground 5 and basement 2 give "地上5階
            // 地下2階", basement only gives "   地下2階" with the leading spaces, and both null leave
            // the cell empty.
            string texts = "";
            if (this.BM.DocData.BuildingInfo.GroundFloorCount != null)
            {
                texts = "地上" + this.BM.DocData.BuildingInfo.GroundFloorCount + "階";
            }

            if (this.BM.DocData.BuildingInfo.UndergroundFloorCount != null)
            {
                texts = texts + "   地下" + this.BM.DocData.BuildingInfo.UndergroundFloorCount + "階";
            }
            sheet.SetValue((int)xlCell.階数, texts);

            sheet.SetValue((int)xlCell.構造, this.BM.DocData.BuildingInfo.Construction);

            texts = "";
            // A null area leaves the cell empty; otherwise the value gets the unit appended, e.g.
            // 1234.5 becomes "1234.5 m²".
            if (this.BM.DocData.BuildingInfo.Area != null)
            {
                texts = this.BM.DocData.BuildingInfo.Area + " m²";
            }
            sheet.SetValue((int)xlCell.延床面積, texts);

            // The same Direction value feeds this cell, the diagram below and the window angle
            // calculation, so all three stay consistent.
            sheet.SetValueDblStr((int)xlCell.建物方位角, this.BM.DocData.BuildingInfo.Direction);


            // 建物方位図の表示
            outputBuildingAngleImage(sheet, this.BM.DocData.BuildingInfo.Direction);


            // 太陽位置情報
            // 地名：得られてる緯度経度から地区を決定
            Belnedex.Brarerex.AcLoad6.Model.Entity.SunAngleDistrict SunAngleDistrict;
            // The district object is used without a null check, so DocData must already hold it
            // when the sheet is written.
            SunAngleDistrict = this.BM.DocData.SunAngleDistrict;
            sheet.SetValue((int)xlCell.太陽位置_地名, SunAngleDistrict.Name);

            // 9時、12時、14時、16時の値設定（一応冬季だけ）
            Belnedex.Brarerex.AcLoad6.Model.Entity.SunAngle angle;
            // Only winter values are read; Value(0) to Value(3) go to the 9, 12, 14 and 16 o'clock
            // cells in that order.
            angle = this.BM.DocData.ReadSunAngle(SeasonType.Winter, SunAngleType.Altitude);
            sheet.SetValue((int)xlCell.太陽位置_高度_9, angle.Value(0));
            sheet.SetValue((int)xlCell.太陽位置_高度_12, angle.Value(1));
            sheet.SetValue((int)xlCell.太陽位置_高度_14, angle.Value(2));
            sheet.SetValue((int)xlCell.太陽位置_高度_16, angle.Value(3));

            angle = this.BM.DocData.ReadSunAngle(SeasonType.Winter, SunAngleType.Azimuth);
            sheet.SetValue((int)xlCell.太陽位置_方位_9, angle.Value(0));
            sheet.SetValue((int)xlCell.太陽位置_方位_12, angle.Value(1));
            sheet.SetValue((int)xlCell.太陽位置_方位_14, angle.Value(2));
            sheet.SetValue((int)xlCell.太陽位置_方位_16, angle.Value(3));

            // 窓面の法線と南のなす角情報
            // 建物方角から、4つの窓の方角角を求める
            decimal dir;
            // Each face is offset from the building direction with no wrapping: a direction of 30
            // gives north 210, east -60, south 30 and west 120.
            dir = ConvertUtility.ToDecimal(this.BM.DocData.BuildingInfo.Direction);
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_北, dir + 180);
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_東, dir - 90);
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_南, dir);
            sheet.SetValue((int)xlCell.窓面の法線と南のなす角_西, dir + 90);


            // ガラス日射熱取得情報

            // 地区を算出：得られてる緯度経度から地区を決定

            Belnedex.Brarerex.AcLoad6.Model.Entity.GlassSurfaceSolarHeatDistrict GlassSurfaceSolarHeatDistrict;

            GlassSurfaceSolarHeatDistrict = this.BM.DocData.GlassSurfaceSolarHeatDistrict;

            sheet.SetValue((int)xlCell.ガラス日射熱取得_地区, GlassSurfaceSolarHeatDistrict.Name);


            // 9時、12時、14時、16時の値設定（一応冬季だけ）
            Belnedex.Brarerex.AcLoad6.Model.Entity.GlassSurfaceSolarHeat sh;
            // dirIndex is the row offset passed to SetValue; it advances for every direction even
            // when no data is found, so rows keep the order of the DirectionTypes values and a
            // missing direction leaves its row blank.
            int dirIndex = 0;
            foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
            {
                sh = this.BM.DocData.ReadGlassSurfaceSolarHeat(SeasonType.Winter, GlassType.IG, direction);
                if (!(sh is null))
                {
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_9, dirIndex, 0, sh.Value(0));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_12, dirIndex, 0, sh.Value(1));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_14, dirIndex, 0, sh.Value(2));
                    sheet.SetValue((int)xlCell.ガラス日射熱取得_IG_16, dirIndex, 0, sh.Value(3));
                }

                dirIndex += 1;
            }


            Belnedex.Brarerex.AcLoad6.Model.Entity.ApparentSunAngleDistrict ApparentSunAngleDistrict;
            ApparentSunAngleDistrict = this.BM.DocData.ApparentSunAngleDistrict;

            sheet.SetValue((int)xlCell.太陽高度_地区, ApparentSunAngleDistrict.Name);


            // 9時、12時、14時、16時の値設定
            Belnedex.Brarerex.AcLoad6.Model.Entity.ApparentSunAngle apparentsunangle;
            dirIndex = 0;

            foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
            {
                // North and south are skipped and do not advance the offset; each remaining
                // direction moves it by 2, so the first gets offset 0 and the next offset 2.
                if ((direction != DirectionTypes.North) && (direction != DirectionTypes.South))
                {
                    // tanφ and tanγ are read separately, and a null result leaves only that group
                    // of four cells unwritten.
                    apparentsunangle = this.BM.DocData.ReadApparentSunAngle(SeasonType.Winter, direction, ApparentSunAngleType.tanφ);
                    if (!(apparentsunangle is null))
                    {
                        sheet.SetValue((int)xlCell.太陽高度_tanφ_9, dirIndex, 0, apparentsunangle.Value(0));
                        sheet.SetValue((int)xlCell.太陽高度_tanφ_12, dirIndex, 0, apparentsunangle.Value(1));
                        sheet.SetValue((int)xlCell.太陽高度_tanφ_14, dirIndex, 0, apparentsunangle.Value(2));
                        sheet.SetValue((int)xlCell.太陽高度_tanφ_16, dirIndex, 0, apparentsunangle.Value(3));
                    }

                    apparentsunangle = this.BM.DocData.ReadApparentSunAngle(SeasonType.Winter, direction, ApparentSunAngleType.tanγ);
                    if (!(apparentsunangle is null))
                    {
                        sheet.SetValue((int)xlCell.太陽高度_tanγ_9, dirIndex, 0, apparentsunangle.Value(0));
                        sheet.SetValue((int)xlCell.太陽高度_tanγ_12, dirIndex, 0, apparentsunangle.Value(1));
                        sheet.SetValue((int)xlCell.太陽高度_tanγ_14, dirIndex, 0, apparentsunangle.Value(2));
                        sheet.SetValue((int)xlCell.太陽高度_tanγ_16, dirIndex, 0, apparentsunangle.Value(3));
                    }
                    dirIndex += 2;
                }
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog());

            // The method returns true once all writes have run; failures surface as exceptions
            // instead.
            return true;
        }

        /// <summary>
        /// 建物方位図の出力
        /// </summary>
        /// <param name="sheet">ExSheetオブジェクト</param>
        /// <param name="Angle">建物の方向</param>
        private void outputBuildingAngleImage(Belnedex.ExBook.AS.ExSheet sheet, object Angle)
        {
            // The thread entry takes a single object, so the sheet goes in slot 0 and the angle,
            // already converted to double, in slot 1.
            var args = new object[2];
            args[0] = sheet;
            args[1] = ConvertUtility.ToDouble(Angle);

            // IsBackground keeps this thread from holding the process open if it is still running
            // at shutdown.
            var thread = new System.Threading.Thread(setBuildingAngleImage)
            {
                IsBackground = true
            };
            // The WPF control and bitmap created in setBuildingAngleImage need an STA thread; Join
            // then blocks the caller until the image has been inserted.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start(args);
            thread.Join();
        }

        /// <summary>
        /// 建物方位図の設定
        /// </summary>
        /// <param name="args">ExSheetオブジェクト,建物の方位</param>
        /// <remarks></remarks>
        private void setBuildingAngleImage(object args)
        {
            var _args = (object[])args;

            Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition.BuildingAngle wBA =
                new BuildingAngle();
            // The unboxing cast succeeds because outputBuildingAngleImage stored a double in this
            // slot.
            wBA.Angle = (double)_args[1];
            wBA.StrokeThickness = 0.5;

            int _width, _height;
            // The size comes from the control's content when it is a FrameworkElement; otherwise a
            // 180 by 180 area is used.
            if (wBA.Content is FrameworkElement wL)
            {
                _width = (int)wL.Width;
                _height = (int)wL.Height;
            }
            else
            {
                _width = 180;
                _height = 180;
            }

            // Arrange lays the control out without a window so that Render has something to draw.
            wBA.Arrange(new Rect(0, 0, _width, _height));
            // Pixel size and DPI are both multiplied by s, so a 180 by 180 control becomes a 360
            // by 360 bitmap at 192 DPI: the same physical size at twice the resolution.
            int s = 2;
            RenderTargetBitmap renderBmp = new RenderTargetBitmap(_width * s, _height * s, 96 * s, 96 * s,
                PixelFormats.Pbgra32);
            renderBmp.Render(wBA);
            renderBmp.Freeze();

            // BMPの操作は速度重視の理由から画像保存に変更する
            var encoder = new JpegBitmapEncoder();
            // The bitmap is encoded as JPEG into memory so that it can be handed to the sheet as a
            // System.Drawing.Image.
            encoder.Frames.Add(BitmapFrame.Create(renderBmp));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                // The stream is rewound after Save so that Image.FromStream reads from the first
                // byte.
                ms.Position = 0;
                ((ExSheet)_args[0]).SetRangeImage((int)xlCell.建物方位図, (int)xlCell.建物方位図_終点, System.Drawing.Image.FromStream(ms));
            }

            // The shutdown is queued at idle priority and Run processes this thread's dispatcher
            // queue until it runs; this ends the thread so the Join in outputBuildingAngleImage
            // returns.
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
            Dispatcher.Run();
        }
    }
}
