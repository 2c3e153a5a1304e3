/*
 * Fills in room and room-structure values that are still empty and leaves entered values as they
 * are. RecalcRoomValue works on each room. It derives the area from the area expression through
 * GetArea, the volume from area and ceiling height, and the seasonal X and H through RecalcXAndH.
 * RecalcRoomStructureValue first sums window-glass area per room and direction. Then, in data link
 * mode only, it uses those sums as each other structure's glass area and derives a net area. Rooms
 * with ID 0 are skipped, as are structures with ID 0 in the first structure pass.
 */
using AlriDex.WPF.C1;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室再計算
    /// </summary>
    public static class RecalcRoomRegist
    {
        /// <summary>
        /// 室計算値処理
        /// </summary>
        /// <param name="doc"></param>
        public static void RecalcRoomValue(Model.AlmDocument doc)
        {
            foreach (var room in doc.Rooms)
            {
                // Rooms with ID 0 are left untouched.
                if(room.ID != 0)
                {
                    // An area that is already set wins over the expression, so only an empty area
                    // is derived.
                    if(!room.Area.HasValue)
                    {
                        if(!string.IsNullOrWhiteSpace(room.AreaExpression))
                        {
                            //式として計算する
                            var areaExpression = string.Empty;
                            // GetArea hands back the formatted expression on success and the
                            // unchanged input on failure, so AreaExpression is rewritten either
                            // way. Area becomes null if the expression fails to evaluate or falls
                            // outside 0 to 9999.99.
                            room.Area = GetArea(room.AreaExpression,ref areaExpression);
                            //書式整理
                            room.AreaExpression = areaExpression;
                        }
                        else
                        {
                            room.Area = null;
                        }
                    }

                    // Runs after the area step, so an area just derived from the expression feeds
                    // the volume; for example, area 25.5 and ceiling height 2.6 give 66.30.
                    if (!room.Volume.HasValue)
                    {
                        //面積と天井高が入っていたら容積計算
                        if (room.Area.HasValue && room.CeilingHeight.HasValue)
                        {
                            room.Volume = room.Area.Value * room.CeilingHeight.Value;
                        }
                        else
                        {
                            //容積は天井高か面積が入ったら自動で容積再計算
                            room.Volume = null;
                        }
                    }
                    //明示的に入力されていればそのまま採用するが、自動値が空白であれば再計算する。そのため、暫定計算を走らせない。（CalcRoomTmpValue)
                    if (!room.IndoorConditionSummerX.HasValue || !room.IndoorConditionSummerH.HasValue)
                    {
                        // Called when either X or H is empty; RecalcXAndH keeps whichever of the
                        // two is already set.
                        RecalcXAndH(Model.SeasonType.夏期, room);
                    }
                    if (!room.IndoorConditionWinterX.HasValue || !room.IndoorConditionWinterH.HasValue)
                    {
                        RecalcXAndH(Model.SeasonType.冬期, room);
                    }
                }
            }
        }


        public static void RecalcXAndH(AcLoad7.Model.SeasonType season, Model.Entity.Room room)
        {

            // These ternaries pick the summer or winter fields, and any season other than 夏期 is
            // treated as winter.
            decimal? db = season == AcLoad7.Model.SeasonType.夏期 ? room.IndoorConditionSummerDB : room.IndoorConditionWinterDB;
            decimal? rh = season == AcLoad7.Model.SeasonType.夏期 ? room.IndoorConditionSummerRH : room.IndoorConditionWinterRH;
            decimal? x = season == AcLoad7.Model.SeasonType.夏期 ? room.IndoorConditionSummerX : room.IndoorConditionWinterX;
            decimal? h = season == AcLoad7.Model.SeasonType.夏期 ? room.IndoorConditionSummerH : room.IndoorConditionWinterH;
            // Holds the values from before the calculation; they take precedence over the
            // calculated ones below.
            var tmpX = x;
            var tmpH = h;
            // An empty dry-bulb temperature or relative humidity leaves X and H as they are,
            // so they are calculated once both values are entered.
            if (!db.HasValue || !rh.HasValue)
            {
                return;
            }
            // Computes X and H from dry-bulb temperature and relative humidity into the ref locals
            // x and h.
            Model.Logic.Calc.HeatCalcClass.CalcAirTempXAndH(db.Value, rh.Value, ref x, ref h);
            if (season == AcLoad7.Model.SeasonType.夏期)
            {
                // A value set before the call survives and only an empty one takes the result; for
                // example, X set and H empty keeps X and fills H.
                room.IndoorConditionSummerX = tmpX ?? x;
                room.IndoorConditionSummerH = tmpH ?? h;
            }
            else
            {
                room.IndoorConditionWinterX = tmpX ?? x;
                room.IndoorConditionWinterH = tmpH ?? h;
            }
        }

        /// <summary>
        /// 部位計算値処理
        /// </summary>
        /// <param name="doc"></param>
        public static void RecalcRoomStructureValue(Model.AlmDocument doc)
        {
            //現在の合計ガラス面積（方位ごと）
            Dictionary<int, Dictionary<Belnedex.CommonEntity.Building.DirectionTypes, decimal>> totalGlassArea = new Dictionary<int, Dictionary<Belnedex.CommonEntity.Building.DirectionTypes, decimal>>();

            //最初に窓の面積を調べる。
            foreach (var st in doc.RoomStructures)
            {
                // Structures with ID 0 get no area and are not counted into the glass totals,
                // though the data link pass below still processes them.
                if (st.ID != 0)
                {
                    //算出面積
                    if (!st.Area.HasValue)
                    {
                        if (st.Width.HasValue && st.Height.HasValue)
                        {
                            var val = st.Width.Value * st.Height.Value;
                            // The width-by-height product is passed to ValidateDecimal with the
                            // 0.0 to 9999.9 range and 1. An area already entered is not
                            // overwritten here, and without both width and height the area stays
                            // empty.
                            st.Area = PresentationUtility.ValidateDecimal(val, 0.0m, 9999.9m, 1);
                        }
                    }
                    // Glass rows are summed after their own area was derived above, so a window
                    // given only width and height still counts.
                    if (st.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス)
                    {
                        //窓面積を調べる。
                        if (!totalGlassArea.ContainsKey(st.RoomID))
                        {
                            // Totals are keyed by room ID, then by direction, with both levels
                            // created the first time they are seen.
                            totalGlassArea.Add(st.RoomID, new Dictionary<Belnedex.CommonEntity.Building.DirectionTypes, decimal>());
                        }
                        if (!totalGlassArea[st.RoomID].ContainsKey(st.Direction))
                        {
                            totalGlassArea[st.RoomID].Add(st.Direction, 0.0m);
                        }
                        // An empty area counts as 0. For example, two 窓ガラス rows in room 3 facing
                        // the same direction with areas 4.0 and 2.5 give a total of 6.5 for that
                        // room and direction.
                        totalGlassArea[st.RoomID][st.Direction] += st.Area ?? 0.0m;
                    }
                }
            }

            //自動計算
            if (Common.DataManagementSys.IsDataLinkMode)
            {
                // This pass starts only after the totals loop has seen every structure, so each
                // lookup gets the complete sum. For Total, area 20.0 with glass 6.5 gives 13.5,
                // and area 5.0 with glass 6.5 gives 0 rather than -1.5.
                foreach (var st in doc.RoomStructures)
                {
                    //窓の透過（ガラス）面積は空欄
                    if (st.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス)
                    {
                        // Glass rows get an empty glass area in this mode, so their Total below
                        // equals their own area.
                        st.GlassArea = null;
                    }
                    else
                    {
                        //透過面積
                        //入力がなければ方位ごとの窓面積を取得
                        if(!st.GlassArea.HasValue)
                        {
                            //建築データが0ではない（＝取り込み済）
                            if(st.Direction != Belnedex.CommonEntity.Building.DirectionTypes.なし &&
                               totalGlassArea.ContainsKey(st.RoomID) &&
                               totalGlassArea[st.RoomID].ContainsKey(st.Direction))
                            {
                                // Only an empty glass area takes the room-and-direction total. A
                                // direction of なし, or one with no glass rows, gets 0.
                                st.GlassArea = totalGlassArea[st.RoomID][st.Direction];
                            }
                            else
                            {
                                //その他は0で設置
                                st.GlassArea = 0.0m;
                            }
                        }
                    }
                    //純壁面積は、「面積－透過面積」のマイナスでない方（Math()）で実現
                    st.Total = Math.Max((st.Area ?? 0.0m) - (st.GlassArea ?? 0.0m), 0.0m);
                }
            } 
        }

        /// <summary>
        /// 入力値を面積に変換
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static decimal? GetArea(string expression, ref string expressionFormated)
        {
            // Set before any check, so a null, empty or failed expression hands the caller back
            // what it passed in.
            expressionFormated = expression;
            // Only null and the empty string return here; whitespace goes on to the evaluator.
            if ((expression ?? "") == "")
            {
                return null;
            }
            var calc = new Model.Logic.Calc.ExpressionCalcClass();
            // Each call uses a fresh evaluator with its variables cleared, so nothing carries over
            // between rooms.
            calc.ClearVariable();

            //計算実行
            calc.Expression = expression;

            // The result is read right after Expression is assigned, and any error state other
            // than Success yields null.
            if (calc.CalcError == Model.Logic.Calc.ExpressionCalcClass.ExpressionCalcError.Success)
            {
                expressionFormated = calc.ExpressionFormated;
                var val = AlriDex.Common.ConvertUtility.ToDecimal(calc.Value);

                //元パッケージのバリデーションを面積に適用
                var convertedVal = Math.Round(val, 2, MidpointRounding.AwayFromZero);
                // The range check uses the value rounded to two places away from zero: 12.345
                // becomes 12.35 and is returned, while 9999.995 rounds to 10000.00 and gives null.
                if (convertedVal > 9999.99m || convertedVal < 0.0m)
                {
                    return null;
                }
                else
                {
                    return Math.Round(val, 2, MidpointRounding.AwayFromZero);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
