/*
 * Computes, for each opening, an SG ratio for each compass direction and time, and stores the
 * results in the opening's RoofSG list. Calc takes one opening or all of them and first fills in
 * the derived width and height sums that the later steps read. It then calls AddCalcInfo for every
 * direction and time in the enum ranges. AddCalcInfo sets SG directly for shade and horizontal,
 * copies entered values, or looks up the summer sun altitude and azimuth tangents and passes them
 * to one of two geometric methods. The opening being worked on is kept in a field, so these steps
 * must run in this order, for one opening at a time.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using static AlriDex.Common.ConvertUtility;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 開口面日射率SGクラス
    /// </summary>
    public class WindowRoofSGClass
    {
        /// <summary>ロガー</summary>
        private static readonly ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>資料</summary>
        private AlmDocument document;

        /// <summary>開口</summary>
        private WindowRoof windowRoof;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document"></param>
        public WindowRoofSGClass(AlmDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // Clears the sizes that Calc derives and starts an empty RoofSG list, so a rerun
            // replaces earlier results instead of adding to them. It reads the field, which must
            // already hold the opening.
            windowRoof.SizeOfB = null;
            windowRoof.SizeOfB_bd1 = null;
            windowRoof.SizeOfB_bd2 = null;
            windowRoof.SizeOfH_hd = null;

            windowRoof.RoofSG = new List<Entity.WindowRoofSG>();
        }

        /// <summary>
        /// 開口SG 計算
        /// </summary>
        /// <param name="windowRoofID">開口ID(省略時資料全体)</param>
        public void Calc(int? windowRoofID = null)
        {
            logger.LogInformation(LogUtility.GetStartLog("[計算]ガラス面日射率SG windowRoofID:{0}", windowRoofID));

            List<WindowRoof> windowRoofs = new List<WindowRoof>();

            if (windowRoofID != null)
            {
                // A single ID is read through ReadWindowRoof. Otherwise the document's own list is
                // used.
                windowRoofs.Add(document.ReadWindowRoof(windowRoofID.Value));
            }
            else
            {
                windowRoofs = document.WindowRoofs;
            }

            foreach (var info in windowRoofs)
            {
                windowRoof = info;

                // 計算用の値をクリア
                Clear();

                decimal sizeOfB = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.bd1));     //開口幅(左[])
                decimal sizeOfC = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.b));     //開口幅(中央[])
                decimal sizeOfD = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.bd2));     //開口幅(右[])
                decimal sizeOfH = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.H));     //開口高さ[]
                decimal sizeOfHd = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.hd));   //開口頭高(h1[])
                // Worked widths: with bd1 300, b 1200 and bd2 500, SizeOfB is 2000, SizeOfB_bd1 is
                // 1700 (b plus bd2) and SizeOfB_bd2 is 1500 (bd1 plus b). SizeOfH_hd is H minus
                // hd. The local sizeOfB holds bd1, not b.
                windowRoof.SizeOfB = sizeOfB + sizeOfC + sizeOfD;
                windowRoof.SizeOfB_bd1 = windowRoof.SizeOfB.Value - sizeOfB;
                windowRoof.SizeOfB_bd2 = windowRoof.SizeOfB.Value - sizeOfD;
                windowRoof.SizeOfH_hd = sizeOfH - sizeOfHd;

                // Every direction in the enum range is paired with every time in the range, and
                // each pair adds one entry to RoofSG.
                for (int direction = (int)DirectionTypes.N; direction <= (int)DirectionTypes.NNW; direction++)
                {
                    for (int timeIndex = (int)WindowRoofTimeType.TIMEAT_09; timeIndex <= (int)WindowRoofTimeType.TIMEAT_16; timeIndex++)
                    {
                        AddCalcInfo((DirectionTypes)direction, timeIndex);
                    }
                }
            }

            logger.LogInformation(LogUtility.GetEndLog("[計算]ガラス面日射率SG windowRoofID:{0}", windowRoofID));
        }

        /// <summary>
        /// 計算用の情報を追加
        /// </summary>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">時刻</param>
        public void AddCalcInfo(DirectionTypes direction, int timeIndex)
        {
            #region Define
            // 内外別
            int INSIDETYPE_IN = 1;

            #endregion

            WindowRoofSG sgInfo = new WindowRoofSG(direction, timeIndex);

            // Shade always gets 0 and horizontal always gets 1, without using sun angles or
            // entered values.
            switch (direction)
            {
                case DirectionTypes.日影:
                    #region 日影
                    sgInfo.SG = 0.00m;
                    #endregion
                    break;

                case DirectionTypes.水平:
                    #region 水平
                    sgInfo.SG = INSIDETYPE_IN;
                    #endregion
                    break;

                default:

                    // With direct input, the entered value for that time is copied. Only the four
                    // named times have a case, so any other time index leaves SG untouched here.
                    if (windowRoof.DirectInputSG)
                    {
                        #region 直接入力あり
                        switch (timeIndex)
                        {
                            case (int)WindowRoofTimeType.TIMEAT_09:
                                sgInfo.SG = windowRoof.SGAt09;
                                break;
                            case (int)WindowRoofTimeType.TIMEAT_12:
                                sgInfo.SG = windowRoof.SGAt12;
                                break;
                            case (int)WindowRoofTimeType.TIMEAT_14:
                                sgInfo.SG = windowRoof.SGAt14;
                                break;
                            case (int)WindowRoofTimeType.TIMEAT_16:
                                sgInfo.SG = windowRoof.SGAt16;
                                break;
                        }
                        #endregion
                    }
                    else
                    {
                        // Both tangents come from the summer table for this direction and time.
                        // The altitude tangent later drives the height factor, and the azimuth
                        // tangent drives the width factor.
                        sgInfo.TanTheta = document.GetSunLooksAngleValue(SeasonType.夏期, direction, ApparentSunAngleType.高度, timeIndex);
                        sgInfo.TanGamma = document.GetSunLooksAngleValue(SeasonType.夏期, direction, ApparentSunAngleType.方位角, timeIndex);


                        if (windowRoof.IsWindowRoof)
                        {

                            #region 建具ありの場合（建具想定時）
                            calcWindowRoofSG(sgInfo);
                            #endregion
                        }
                        else
                        {
                            #region ルーバーの場合（平行変位で覆った面積比で計算）
                            calcLouverSG(sgInfo);
                            #endregion
                        }
                    }
                    break;
            }

            // Every call adds one entry, whichever branch set SG.
            windowRoof.RoofSG.Add(sgInfo);
        }


        /// <summary>
        /// 建具想定時の日射率を計算します。
        /// </summary>
        /// <param name="calcSG"></param>
        private void calcWindowRoofSG(WindowRoofSG calcSG)
        {
            #region Define
            // 値を1より大きくすると遮蔽物の裏側も計算してしまう為、ハードコードで１にしています。
            int limitSGValue = 1;

            #endregion
            // The shading calculation runs if either tangent is present. Only when both are null
            // does SG fall to 0 at the end.
            if (calcSG.TanTheta != null || calcSG.TanGamma != null)
            {
                #region 太陽高度・方位の値がNULLでない 計算するか判定
                // A zero azimuth tangent skips the width factor and leaves X/B at 1.
                if (ToDecimal(calcSG.TanGamma) != 0.00m)
                {
                    #region 前方判定
                    decimal? V_TanGamma = null;

                    // The sign of the azimuth tangent picks the side. A negative tangent uses
                    // depth v1 against width SizeOfB_bd2, and a positive one uses v2 against
                    // SizeOfB_bd1. If that depth is missing or 0, V_TanGamma stays null and X/B
                    // becomes 1.
                    if (ToDecimal(calcSG.TanGamma) < 0.00m)
                    {
                        //東方

                        if (windowRoof.IsSize(WindowRoofSizeType.v1))
                        {
                            decimal SizeOfD = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.v1));

                            if (SizeOfD != 0.00m)
                            {
                                decimal SizeOfTanGamma = Math.Abs(ToDecimal(calcSG.TanGamma));

                                //直角三角形の底辺のなす角度
                                calcSG.V1_TanGamma = Math.Round(SizeOfD * SizeOfTanGamma, 2, MidpointRounding.AwayFromZero);

                                decimal SizeOfC = ToDecimal(windowRoof.SizeOfB_bd2);

                                //ルーバーを持った開口上端部と開口と、中心線の交点距離
                                calcSG.X1 = Math.Round(SizeOfC - calcSG.V1_TanGamma.Value, MidpointRounding.AwayFromZero);

                                V_TanGamma = calcSG.X1;
                            }
                        }
                    }
                    else
                    {
                        //西方
                        if (windowRoof.IsSize(WindowRoofSizeType.v2))
                        {
                            decimal SizeOfE = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.v2));
                            if (SizeOfE != 0.00m)
                            {
                                decimal SizeOfTanGamma = Math.Abs(ToDecimal(calcSG.TanGamma));

                                //直角三角形の底辺のなす角度
                                calcSG.V2_TanGamma = Math.Round(SizeOfE * SizeOfTanGamma, 2, MidpointRounding.AwayFromZero);

                                decimal SizeOfC = ToDecimal(windowRoof.SizeOfB_bd1);

                                //ルーバーを持った開口上端部と開口と、中心線の交点距離
                                calcSG.X2 = Math.Round(SizeOfC - calcSG.V2_TanGamma.Value, MidpointRounding.AwayFromZero);

                                V_TanGamma = calcSG.X2;
                            }
                        }
                    }

                    if (V_TanGamma.HasValue)
                    {
                        #region 値が入っていたら計算して収める
                        decimal SizeOfB = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.b));

                        if (SizeOfB != 0.00m)
                        {
                            // X/B is rounded to two places and kept within 0 to 1. With X1 300 and
                            // b 1000 it is 0.30. A zero b gives 0.
                            calcSG.X_DivideB = Math.Round(V_TanGamma.Value / SizeOfB, 2, MidpointRounding.AwayFromZero);
                            if (calcSG.X_DivideB < 0.00m)
                            {
                                //0以下の値であれば、0
                                calcSG.X_DivideB = 0.00m;
                            }
                            else if (calcSG.X_DivideB > limitSGValue)
                            {
                                //1以上の値であれば、1
                                calcSG.X_DivideB = limitSGValue;
                            }
                        }
                        else
                        {
                            calcSG.X_DivideB = 0.00m;
                        }
                        #endregion
                    }
                    else
                    {
                        #region 該当が無い場合は1(通過方位ではない方位)
                        calcSG.X_DivideB = limitSGValue;
                        #endregion
                    }
                    #endregion
                }
                else
                {
                    #region 入力値がNullの場合は１(通過方位ではない方位)
                    calcSG.X_DivideB = limitSGValue;//通過方位[X/B]
                    #endregion
                }

                #region たてルーバーの計算
                // The height factor needs size hd to be set and non-zero, and the altitude tangent
                // to be positive. Otherwise Y/H is 1.
                if (windowRoof.IsSize(WindowRoofSizeType.hd))
                {
                    if (ToDecimal(calcSG.TanTheta) > 0.00m)
                    {

                        decimal SizeOfH1 = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.hd));

                        if (SizeOfH1 != 0.00m)
                        {
                            // Example: hd 500 and tangent 1.2 give 600.00. With H 2000, SizeOfH_hd
                            // is 1500 and Y is 900, rounded to a whole number like X1.
                            calcSG.W_TanTheta = Math.Round(SizeOfH1 * ToDecimal(calcSG.TanTheta), 2, MidpointRounding.AwayFromZero);
                            decimal SizeOfH2 = ToDecimal(windowRoof.SizeOfH_hd);
                            calcSG.Y = Math.Round(SizeOfH2 - calcSG.W_TanTheta.Value, MidpointRounding.AwayFromZero);

                            decimal SizeOfH = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.h2));

                            if (SizeOfH != 0.00m)
                            {
                                // Y is divided by size h2, not by H, then rounded to two places
                                // and kept within 0 to 1. An h2 of 1500 gives 0.60, and a zero h2
                                // gives 0.
                                calcSG.Y_DivideH = Math.Round(calcSG.Y.Value / SizeOfH, 2, MidpointRounding.AwayFromZero);
                                if (calcSG.Y_DivideH < 0.00m)
                                {
                                    calcSG.Y_DivideH = 0.00m;
                                }
                                else if (calcSG.Y_DivideH > limitSGValue)
                                {
                                    calcSG.Y_DivideH = limitSGValue;
                                }
                            }
                            else
                            {
                                calcSG.Y_DivideH = 0.00m;
                            }
                        }
                        else
                        {
                            calcSG.Y_DivideH = 1.00m;
                        }
                    }
                    else
                    {
                        calcSG.Y_DivideH = 1.00m;
                    }
                }
                else
                {
                    calcSG.Y_DivideH = 1.00m;
                }
                #endregion

                //set sg
                calcSG.SG = Math.Round(ToDecimal(calcSG.X_DivideB) * ToDecimal(calcSG.Y_DivideH), 2, MidpointRounding.AwayFromZero);
                return;
                #endregion
            }

            calcSG.SG = 0.00m;
        }

        /// <summary>
        /// 平行変移で覆われた面積比で日射率を計算
        /// </summary>
        /// <param name="calcSG"></param>
        private void calcLouverSG(WindowRoofSG calcSG)
        {
            #region Define
            // 値を1より大きくすると遮蔽物の裏側も計算してしまう為、ハードコードで１にしています。
            int limitSGValue = 1;

            #endregion

            // With no azimuth tangent, or with louver length l at 0 or less, SG is 0.
            if (calcSG.TanGamma == null)
            {
                #region 太陽方位がnullの場合は0
                calcSG.SG = 0.00m;
                return;
                #endregion
            }

            decimal swcSG = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.lLouver));

            if (swcSG <= 0.00m)
            {
                #region 開口SG 0の時は0
                calcSG.SG = 0.00m;
                return;
                #endregion
            }

            decimal swcW = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.wLouver));                 //開口奥行き
            decimal swcX = ToDecimal(windowRoof.SizeOfCalc(WindowRoofSizeType.dLouver));                 //ルーバ天井

            // Only the size of the azimuth tangent counts, so both sides of the opening are
            // treated alike.
            decimal tanGamma = Math.Abs(ToDecimal(calcSG.TanGamma));                          //方位角タンジェント

            if (swcW > 0.00m)
            {
                //ルーバが挿入されている時

                #region アルゴリズム

                #region 入力値
                //swc_W     //開口_奥行き     ：選択縦長さ
                //swc_X     //開口_ルーバー天井：選択横長さ

                #endregion

                #region 計算
                // 0.85はハードコード(一旦)
                //0.85 : εr のこと EP(入力部)エネルギー計算プログラムより抜粋
                calcSG.SG_Louver = Math.Round(1.00m - (swcW + ToDecimal(0.85) * swcX * tanGamma) / swcSG, 2, MidpointRounding.AwayFromZero);
                // Example: w 100, d 200, tangent 0.5 and l 1000 give 1 - (100 + 85) / 1000 =
                // 0.815, which rounds away from zero to 0.82. Results below 0 give SG 0, and
                // results above 1 give SG 1.
                if (calcSG.SG_Louver < 0.00m)
                {
                    #region SGの値が0以下の時は影も何にもない(事実上あり得ない
                    calcSG.SG = 0.00m;
                    return;
                    #endregion
                }
                else if (calcSG.SG_Louver > limitSGValue)
                {
                    #region 一旦リミットを１以上にしない
                    calcSG.SG = (decimal)limitSGValue;
                    return;
                    #endregion
                }

                // Within 0 to 1, the rounded louver value is used as it is.
                calcSG.SG = calcSG.SG_Louver;
                return;
                #endregion

                #endregion
            }

            #region 上記以外は全面に1
            // Reached when w is 0 or less, which gives SG 1.
            calcSG.SG = limitSGValue;
            #endregion
        }
    }
}
