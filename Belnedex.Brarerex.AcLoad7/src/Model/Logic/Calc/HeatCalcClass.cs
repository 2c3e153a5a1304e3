/*
 * Moist-air property formulas: standard pressure by altitude, saturation and partial vapor
 * pressure, humidity ratio, relative humidity and specific enthalpy, along with clamping helpers
 * and airflow-based sensible and latent loads. The pressure functions build on one another:
 * GetAirX goes through GetAirPws and GetAirXp, and GetAirRH goes through GetAirPwx and GetAirPws.
 * Every humidity-ratio conversion uses the sea-level pressure from GetAirP(0). CalcAirTempXAndH
 * chains these steps, rounding and clamping the humidity ratio before computing enthalpy from it,
 * and the class holds no state beyond its constants.
 */
using System;
using Belnedex.Brarerex.AcLoad7.Model;

using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc
{
    public static class HeatCalcClass
    {
        #region private

        #region public
        /// <summary>
        /// Upper bound that ValidateTempRH clamps to, exposed for callers.
        /// </summary>
        public static decimal MaxRH
        {
            get { return maxRH; }
        }

        #endregion

        #region private
        /// <summary>
        /// 0摂氏度[k]
        /// </summary>
        private static readonly decimal zerodoK = 273.15M;
        /// <summary>
        /// 標準気圧[kPa]
        /// </summary>
        private static readonly decimal p0 = 101.325M;

        /// <summary>
        /// 水蒸気と乾き空気の分子量比
        /// </summary>
        private const decimal s0 = 0.62198M;
        /// <summary>
        /// 0℃の水の蒸発潜熱[J/kg]
        /// </summary>
        private static readonly decimal r0 = 2501000.0M;
        /// <summary>
        /// 乾き空気の定圧比熱[J/(kg・K)]
        /// </summary>
        private static readonly decimal ca = 1005M;
        /// <summary>
        /// 水蒸気の定圧比熱[J/(kg・K)]
        /// </summary>
        private static readonly decimal cv = 1846M;

        /// <summary>
        /// Clamping ranges used by the Validate methods for dry-bulb temperature, relative humidity
        /// in percent, enthalpy and humidity ratio.
        /// </summary>
        private static readonly decimal minDB = -99.9M;
        private static readonly decimal maxDB = 99.9M;
        private static readonly decimal minRH = 0;
        private static readonly decimal maxRH = 100;
        private static readonly decimal minH = -99.9M;
        private static readonly decimal maxH = 999.9M;
        private static readonly decimal minX = 0;
        private static readonly decimal maxX = 0.03M;

        /// <summary>
        /// 水の蒸発潜熱
        /// </summary>
        private static readonly decimal r = 2500M; // (定数)

        /// <summary>
        /// 空気の密度
        /// </summary>
        private static readonly decimal rho = 1.2M;
        /// <summary>
        /// 空気の比熱
        /// </summary>
        private static readonly decimal cp = 1M;

        #endregion

        #endregion

        /// <summary>
        /// 標準大気圧（高度ｚ［ｍ］）
        /// </summary>
        public static decimal GetAirP(decimal z = 0.0M)
        {

            // Standard-atmosphere pressure in kPa at altitude z in metres. z = 0 gives exactly
            // 101.325, and z = 1000 gives about 89.9.
            return p0 * (decimal)Math.Pow((double)(1.0M - (0.0065M * z) / (15.0M + zerodoK)), 5.256);
        }


        /// <summary>
        /// 飽和水蒸気圧
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static decimal GetAirPws(decimal db)
        {
            // Converts °C to K, because the correlations take absolute temperature.
            decimal t = db + zerodoK;
            decimal ret = 0.0M;

            try
            {
                // Uses one fitted correlation above 0 °C and another at 0 °C and below. Both
                // produce Pa, which is divided by 1000 to give kPa.
                if (db > 0)
                {
                    ret = (decimal)(Math.Exp((double)((-(58002206.0M / 10000)) / t + (13914993.0M / 10000000) - (48640239.0M / 1000000000) * t + (41764768.0M / 100000000) * (decimal)Math.Pow(10, -4.0) * (decimal)Math.Pow((double)t, 2.0) - (14452093.0M / 100000000) * (decimal)Math.Pow(10, -7) * (decimal)Math.Pow((double)t, 3.0) + (65459673.0M / 10000000) * (decimal)Math.Log((double)t))) / 1000.0);
                }
                else
                {
                    ret = (decimal)(Math.Exp((double)((-(56745359.0M / 10000)) / t + (63925247.0M / 10000000) - (9677843.0M / 10000000) * (decimal)Math.Pow(10, -2) * t + (62215701.0M / 100000000) * (decimal)Math.Pow(10, -6) * (decimal)Math.Pow((double)t, 2.0) + (20747825.0M / 100000000) * (decimal)Math.Pow(10, -8) * (decimal)Math.Pow((double)t, 3.0) - (9484024.0M / 10000000) * (decimal)Math.Pow(10, -12) * (decimal)Math.Pow((double)t, 4.0) + (41635019.0M / 10000000) * (decimal)Math.Log((double)t))) / 1000.0);
                }
            }
            catch (Exception ex)
            {
                // If the math or a conversion fails, the error is logged and 0 is returned.
                ExceptionUtility.DebugException(ex);
            }

            return ret;
        }


        /// <summary>
        /// 大気圧中の水蒸気分圧
        /// </summary>
        public static decimal GetAirPwx(decimal x, decimal z = 0.0M)
        {
            // Inverts the humidity-ratio relation x = s0·pw/(P − pw) to recover the vapor pressure
            // pw in kPa.
            return x * GetAirP(z) / (x + s0);
        }


        /// <summary>
        /// 絶対湿度
        /// </summary>
        /// <param name="db"></param>
        /// <param name="rh"></param>
        /// <returns></returns>
        public static decimal GetAirX(decimal db, decimal rh)
        {
            // rh is a percentage, so it is divided by 100 before scaling the saturation pressure.
            // For pw = 1.1695 kPa, GetAirXp gives 0.62198 × 1.1695 / (101.325 − 1.1695) ≈ 0.0073
            // after rounding to four places.
            return GetAirXp(GetAirPws(db) * rh / 100.0M);
        }

        /// <summary>
        /// 絶対湿度
        /// </summary>
        /// <param name="pw"></param>
        /// <returns></returns>
        public static decimal GetAirXp(decimal pw)
        {
            // 小数点以下4桁で正直に丸める
            return Math.Round(s0 * pw / (GetAirP(0) - pw), 4, MidpointRounding.AwayFromZero);
        }


        /// <summary>
        /// 相対湿度
        /// </summary>
        /// <param name="db"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static decimal GetAirRH(decimal db, decimal x)
        {

            // The vapor pressure is computed at sea level because z defaults to 0, and the result
            // is in percent.
            return 100.0M * GetAirPwx(x) / GetAirPws(db);
        }


        /// <summary>
        /// 比エンタルピー
        /// </summary>
        /// <param name="db"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static decimal GetAirH(decimal db, decimal x)
        {
            // Specific enthalpy in kJ per kg of dry air, obtained by dividing the J/kg sum by
            // 1000. For db 20 and x 0.0073: (20100 + 2537920 × 0.0073) / 1000 ≈ 38.63.
            return (ca * db + (cv * db + r0) * x) / 1000.0M;
        }


        public static void CalcAirTempXAndH(decimal? db, decimal? rh, ref decimal? refX, ref decimal? refH)
        {
            // Null inputs are treated as 0.
            decimal dummyX = Math.Round(GetAirX(db ?? 0.0M, rh ?? 0.0M), 4, MidpointRounding.AwayFromZero);
            refX = ValidateTempX(dummyX);

            // Enthalpy is computed from the clamped humidity ratio, so the two outputs agree; with
            // the example above, h rounds to 38.6.
            dummyX = refX ?? 0.0M;
            decimal dummyH = Math.Round(GetAirH(db ?? 0.0M, dummyX), 1, MidpointRounding.AwayFromZero);

            refH = ValidateTempH(dummyH);
        }

        public static decimal? ValidateTempDB(decimal? db)
        {
            // A null value passes through unchanged, because lifted comparisons against null are
            // false.
            decimal? result = db;
            if (result < minDB) result = minDB;
            if (result > maxDB) result = maxDB;
            return result;
        }

        public static decimal? ValidateTempRH(decimal? rh)
        {
            decimal? result = rh;
            if (result < minRH) result = minRH;
            if (result > MaxRH) result = MaxRH;
            return result;
        }

        public static decimal? ValidateTempH(decimal? h)
        {
            decimal? result = h;
            if (result < minH) result = minH;
            if (result > maxH) result = maxH;
            return result;
        }

        public static decimal? ValidateTempX(decimal? x)
        {
            decimal? result = x;
            if (result < minX) result = minX;
            if (result > maxX) result = maxX;
            return result;
        }

        public static decimal GetDraftLoadSH(decimal? qi, decimal roomDt, SeasonType season)
        {
            // Density times specific heat times temperature difference times qi, where the 3.6
            // divisor converts a per-hour kJ figure into W. For qi 100 and roomDt 10: 1.2 × 10 ×
            // 100 / 3.6 = 333.3, rounded to 333.
            return Math.Round(cp * rho * roomDt * qi.ToDecimal() / 3.6M, MidpointRounding.AwayFromZero);
        }

        public static decimal GetDraftLoadLH(decimal? qi, decimal roomDx, SeasonType season)
        {

            // Same form using the latent heat r in kJ/kg and the humidity-ratio difference roomDx.
            // For qi 100 and roomDx 0.005: 2500 × 1.2 × 0.005 × 100 / 3.6 ≈ 416.7, rounded to 417.
            return Math.Round(r * rho * roomDx * qi.ToDecimal() / 3.6M, MidpointRounding.AwayFromZero);
        }



    }
}
