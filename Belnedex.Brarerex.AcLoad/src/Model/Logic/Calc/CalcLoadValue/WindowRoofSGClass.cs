/*
 * Computes an SG factor for each window or roof, for every direction and time slot, from its sizes
 * and the summer sun angles, and stores the entries in its RoofSG list. Calc picks one entry by ID
 * or every entry in the document and places it in the windowRoof field. For each one it resets the
 * derived values with Clear, fills the derived widths and height, and calls AddCalcInfo for each
 * direction from W to FH2 and each time index from 0 to 3. Clear and AddCalcInfo both work on
 * whatever entry the field holds, so the field must be set before they run.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using System;
using System.Reflection;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 窓面－太陽入射角度クラス
    /// </summary>
    public class WindowRoofSGClass
    {
        /// <summary>
        /// ログ
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// ドキュメント
        /// </summary>
        private AlmDocument document;

        /// <summary>
        /// 窓面
        /// </summary>
        private WindowRoof windowRoof;

        /// <summary>
        /// 窓面－太陽入射角度クラス
        /// </summary>
        /// <param name="document"></param>
        public WindowRoofSGClass(AlmDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// クリア処理
        /// </summary>
        public void Clear()
        {
            // Needs the windowRoof field to be set, as Calc does before calling it.
            windowRoof.SizeOfB = null;
            windowRoof.SizeOfB_bd1 = null;
            windowRoof.SizeOfB_bd2 = null;
            windowRoof.SizeOfH_hd = null;

            // A fresh list makes a rerun start from no entries instead of adding to the old ones.
            windowRoof.RoofSG = new System.Collections.Generic.List<WindowRoofSG>();
        }

        /// <summary>
        /// 計算する
        /// </summary>
        /// <param name="windowRoofID">窓・屋根</param>
        public void Calc(int? windowRoofID = null)
        {
            logger.Info(LogUtility.GetStartLog("windowRoofID:{0}", windowRoofID));

            System.Collections.Generic.List<WindowRoof> windowRoofs = new System.Collections.Generic.List<WindowRoof>();
            // With no ID, the loop runs over the document's own WindowRoofs list, not a copy.
            if (windowRoofID != null)
            {
                // 単一データ
                windowRoofs.Add(document.ReadWindowRoof(windowRoofID.Value));
            }
            else
            {
                // 複数データ
                windowRoofs = document.WindowRoofs;
            }

            // 計算実施
            foreach (WindowRoof loopWindowRoof in windowRoofs)
            {
                windowRoof = loopWindowRoof;
                // Clear runs before the sizes are read, so the derived sizes written below replace
                // stale ones.
                Clear();

                decimal a = windowRoof.SizeOfCalc(WindowRoofSizeType.A).ToDecimal();
                decimal b = windowRoof.SizeOfCalc(WindowRoofSizeType.B).ToDecimal();
                decimal c = windowRoof.SizeOfCalc(WindowRoofSizeType.C).ToDecimal();
                decimal h = windowRoof.SizeOfCalc(WindowRoofSizeType.h).ToDecimal();
                decimal hd = windowRoof.SizeOfCalc(WindowRoofSizeType.HD).ToDecimal();

                // Example: a=100, b=800 and c=100 give SizeOfB 1000, bd1 900 and bd2 900.
                // AddCalcInfo uses these derived widths for X2 and X1.
                windowRoof.SizeOfB = a + b + c;
                windowRoof.SizeOfB_bd1 = windowRoof.SizeOfB - a;
                windowRoof.SizeOfB_bd2 = windowRoof.SizeOfB - c;

                // SizeOfH_hd is the height from which AddCalcInfo computes Y.
                windowRoof.SizeOfH_hd = h - hd;

                // The loop covers the numeric range of DirectionTypes from W to FH2. Every enum
                // value in that range gets four entries, one per time index.
                for (int directionTemp = (int)DirectionTypes.W; directionTemp <= (int)DirectionTypes.FH2; directionTemp++)
                {
                    for (int timeIndex = 0; timeIndex <= 3; timeIndex++)
                    {
                        AddCalcInfo((DirectionTypes)directionTemp, timeIndex);
                    }
                }
            }

            logger.Info(LogUtility.GetEndLog("windowRoofID:{0}", windowRoofID));
        }

        /// <summary>
        /// 計算情報の追加
        /// </summary>
        /// <param name="direction">方位</param>
        /// <param name="timeIndex">時間番号（9:00、12:00、14:00、17:00・・・０、１、２、３）</param>
        public void AddCalcInfo(DirectionTypes direction, int timeIndex)
        {
            // 垂直・上向きだけは全ての時刻が「１」の値になる
            int verticalInt = 1;
            // One entry is appended on every call, even when SG stays unset.
            WindowRoofSG roofSG = new WindowRoofSG(direction, timeIndex);

            switch (direction)
            {
                case DirectionTypes.Vertical:
                    // 全ての時刻が「０」の値になる
                    roofSG.SG = decimal.Zero;
                    break;

                case DirectionTypes.Roof:
                    // 垂直・上向きだけは全ての時刻が「１」の値になる
                    roofSG.SG = verticalInt;
                    break;

                default:
                    // 窓面－太陽入射角度（指定値入力）
                    if (windowRoof.DirectInputSG == true)
                    {
                        switch (timeIndex)
                        {
                            case 0:
                                roofSG.SG = windowRoof.SGAt09;
                                break;

                            case 1:
                                roofSG.SG = windowRoof.SGAt12;
                                break;

                            case 2:
                                roofSG.SG = windowRoof.SGAt14;
                                break;

                            case 3:
                                roofSG.SG = windowRoof.SGAt16;
                                break;
                        }

                        break;
                    }

                    // 太陽の見かけ高度、太陽の方向角から、タンジェントθ、タンジェントγを入手する
                    roofSG.TanTheta = document.GetSunLooksAngleValue(SeasonType.Summer, direction, ApparentSunAngleType.TanTheta, timeIndex);
                    roofSG.TanGamma = document.GetSunLooksAngleValue(SeasonType.Summer, direction, ApparentSunAngleType.TanGamma, timeIndex);

                    // SG becomes 0 only when both angles are missing. If just one is present, the
                    // calculation still runs.
                    if (!(roofSG.TanTheta == null && roofSG.TanGamma == null))
                    {
                        // X/B is set to 1 in any of three cases: neither V1 nor V2 is present,
                        // tanγ is 0, or the needed V size is missing or 0. SG then depends on Y/H
                        // alone.
                        if (windowRoof.IsSize(WindowRoofSizeType.V1) == true || windowRoof.IsSize(WindowRoofSizeType.V2) == true)
                        {
                            if (roofSG.TanGamma.ToDecimal() != decimal.Zero)
                            {
                                decimal? x = null;

                                // A negative tanγ uses V1 with bd2; a positive one uses V2 with
                                // bd1.
                                if (roofSG.TanGamma.ToDecimal() < decimal.Zero)
                                {
                                    // V1 * タンジェントγ（絶対値） ＝ V1γ
                                    if (windowRoof.IsSize(WindowRoofSizeType.V1) == true)
                                    {
                                        decimal v1 = windowRoof.SizeOfCalc(WindowRoofSizeType.V1).ToDecimal();
                                        if (v1 != decimal.Zero)
                                        {
                                            decimal temp = Math.Abs(roofSG.TanGamma.ToDecimal());
                                            // Example: V1=300 and tanγ=-0.5 give V1γ=150.00, and
                                            // with bd2=900, X1=750. The next Round has no digit
                                            // count, so X1 is a whole number.
                                            roofSG.V1_TanGamma = Math.Round(v1 * temp, 2, MidpointRounding.AwayFromZero);

                                            // 窓・屋根の(b-bd2)－V1γ ＝ X１
                                            roofSG.X1 = Math.Round(windowRoof.SizeOfB_bd2.ToDecimal() - roofSG.V1_TanGamma.Value, MidpointRounding.AwayFromZero);
                                            x = roofSG.X1;
                                        }
                                    }
                                }
                                else
                                {
                                    // V2 * タンジェントγ（絶対値） ＝ V2γ
                                    if (windowRoof.IsSize(WindowRoofSizeType.V2) == true)
                                    {
                                        decimal v2 = windowRoof.SizeOfCalc(WindowRoofSizeType.V2).ToDecimal();
                                        if (v2 != decimal.Zero)
                                        {
                                            decimal temp = Math.Abs(roofSG.TanGamma.ToDecimal());
                                            roofSG.V2_TanGamma = Math.Round(v2 * temp, 2, MidpointRounding.AwayFromZero);

                                            // 窓・屋根の(b-bd1)－V2γ ＝ X２
                                            roofSG.X2 = Math.Round(windowRoof.SizeOfB_bd1.ToDecimal() - roofSG.V2_TanGamma.Value, MidpointRounding.AwayFromZero);
                                            // X2 is also rounded to a whole number. With V2=200,
                                            // tanγ=0.5 and bd1=900, V2γ=100.00 and X2=800.
                                            x = roofSG.X2;
                                        }
                                    }
                                }

                                if (x != null)
                                {
                                    // Ｘ／Ｂ
                                    decimal b = windowRoof.SizeOfCalc(WindowRoofSizeType.B).ToDecimal();
                                    if (b != decimal.Zero)
                                    {
                                        // X is divided by the B size itself, not by the summed
                                        // SizeOfB. With B=800 and X=750, 0.9375 rounds to 0.94,
                                        // and the result is then held within 0 to 1.
                                        roofSG.X_DivideB = Math.Round(x.Value / b, 2, MidpointRounding.AwayFromZero);

                                        // マイナス値になったら０にする
                                        if (roofSG.X_DivideB < decimal.Zero)
                                        {
                                            roofSG.X_DivideB = decimal.Zero;
                                        }
                                        else if (roofSG.X_DivideB > verticalInt)
                                        {
                                            roofSG.X_DivideB = verticalInt;
                                        }
                                    }
                                    else
                                    {
                                        // A B size of 0 gives a factor of 0, which makes SG 0.
                                        roofSG.X_DivideB = decimal.Zero;
                                    }
                                }
                                else
                                {
                                    // x stays null when the needed V size is missing or 0, so the
                                    // factor is 1.
                                    roofSG.X_DivideB = verticalInt;
                                }
                            }
                            else
                            {
                                roofSG.X_DivideB = verticalInt;
                            }
                        }
                        else
                        {
                            roofSG.X_DivideB = verticalInt;
                        }

                        // Y/H follows the same pattern. It is 1 when W is missing or 0 or when
                        // tanθ is not above 0. Otherwise it is held within 0 to 1, and it is 0
                        // when H is 0.
                        if (windowRoof.IsSize(WindowRoofSizeType.W) == true)
                        {
                            if (roofSG.TanTheta.ToDecimal() > decimal.Zero)
                            {
                                // W * タンジェントθ＝ W(tanθ)
                                decimal w = windowRoof.SizeOfCalc(WindowRoofSizeType.W).ToDecimal();
                                if (w != decimal.Zero)
                                {
                                    // Example: W=400 and tanθ=0.75 give W(tanθ)=300.00. With
                                    // SizeOfH_hd=900, Y becomes the whole number 600.
                                    roofSG.W_TanTheta = Math.Round(w * roofSG.TanTheta.ToDecimal(), 2, MidpointRounding.AwayFromZero);

                                    // h－W(tanθ) ＝ Ｙ
                                    roofSG.Y = Math.Round(windowRoof.SizeOfH_hd.ToDecimal() - roofSG.W_TanTheta.Value, MidpointRounding.AwayFromZero);

                                    // Ｙ／Ｈ
                                    decimal h = windowRoof.SizeOfCalc(WindowRoofSizeType.H).ToDecimal();
                                    if (h != decimal.Zero)
                                    {
                                        // Y is divided by the H size, not by SizeOfH_hd; with
                                        // H=1200, 600/1200 gives 0.50.
                                        roofSG.Y_DivideH = Math.Round(roofSG.Y.Value / h, 2, MidpointRounding.AwayFromZero);

                                        // マイナス値になったら０にする
                                        if (roofSG.Y_DivideH < decimal.Zero)
                                        {
                                            roofSG.Y_DivideH = decimal.Zero;
                                        }
                                        else if (roofSG.Y_DivideH > verticalInt)
                                        {
                                            roofSG.Y_DivideH = verticalInt;
                                        }
                                    }
                                    else
                                    {
                                        roofSG.Y_DivideH = decimal.Zero;
                                    }
                                }
                                else
                                {
                                    roofSG.Y_DivideH = verticalInt;
                                }
                            }
                            else
                            {
                                roofSG.Y_DivideH = verticalInt;
                            }
                        }
                        else
                        {
                            roofSG.Y_DivideH = verticalInt;
                        }

                        // 窓面－太陽入射角度＝（Ｘ／Ｂ）＊（Ｙ／Ｈ）
                        roofSG.SG = Math.Round(roofSG.X_DivideB.ToDecimal() * roofSG.Y_DivideH.ToDecimal(), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Reached only when neither tanθ nor tanγ is available for this direction
                        // and time.
                        roofSG.SG = decimal.Zero;
                    }
                    break;
            }

            // Combining the examples, SG = round(0.94 × 0.50, 2) = 0.47. The entry goes to the
            // current window or roof, whose RoofSG list Clear emptied before the first call.
            windowRoof.RoofSG.Add(roofSG);
        }
    }
}
