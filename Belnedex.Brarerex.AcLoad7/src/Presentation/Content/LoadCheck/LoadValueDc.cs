/*
 * Builds one display row of the load check table, with every number already formatted as a string
 * with thousands separators. One constructor takes a room or zone name, direction and result, and
 * formats the raw values as integers. The other takes a row type, sets the caption through Type,
 * and reads values per heat type and time, optionally dividing by the floor area for unit loads.
 * getValue picks or derives each number and getComma formats it, turning a missing value into an
 * empty string.
 */
using System;
using System.Web.Script.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// 負荷値データクラス
    /// </summary>
    public class LoadValueDc
    {
        #region Enum
        /// <summary>
        /// 行種別
        /// </summary>
        public enum RowType
        {
            /// <summary>
            /// 室内負荷小計(室内負荷の手前に挿入する)
            /// </summary>
            室内負荷小計,
            /// <summary>
            /// 補正係数
            /// </summary>
            補正係数,
            /// <summary>
            /// 室内負荷
            /// </summary>
            室内負荷,
            /// <summary>
            /// 室内負荷合計(室内負荷の直後に挿入する)
            /// </summary>
            室内負荷合計,
            /// <summary>
            /// 単位負荷(室内)
            /// </summary>
            単位負荷_室内,
            /// <summary>
            /// 外気負荷
            /// </summary>
            外気負荷,
            /// <summary>
            /// 負荷合計
            /// </summary>
            負荷合計,
            /// <summary>
            /// 単位負荷(合計)
            /// </summary>
            単位負荷_合計,
        }
        #endregion

        #region Property
        /// <summary>
        /// 行種別
        /// </summary>
        private RowType? type;
        /// <summary>
        /// 行種別
        /// </summary>
        public RowType? Type
        {
            get
            {
                return type;
            }
            set
            {
                // An unchanged value returns before the caption is touched.
                if (type == value)
                {
                    return;
                }
                type = value;
                // Clearing the type leaves the current Name as it was.
                if (type == null)
                {
                    return;
                }
                // Every RowType member has a caption, and setting Type after Name overwrites the
                // name.
                switch (type)
                {
                    case RowType.室内負荷小計:
                        Name = "室内負荷小計";
                        break;
                    case RowType.補正係数:
                        Name = "補正係数";
                        break;
                    case RowType.単位負荷_室内:
                        Name = "単位負荷(室内) [W/m²]";
                        break;
                    case RowType.室内負荷:
                        Name = "室内負荷";
                        break;
                    case RowType.室内負荷合計:
                        Name = "室内負荷合計";
                        break;
                    case RowType.外気負荷:
                        Name = "外気負荷";
                        break;
                    case RowType.負荷合計:
                        Name = "負荷合計";
                        break;
                    case RowType.単位負荷_合計:
                        Name = "単位負荷(合計) [W/m²]";
                        break;
                }
            }
        }
        /// <summary>
        /// 区切りかどうか
        /// </summary>
        public bool IsGroupEnd { get; set; }
        /// <summary>
        /// ゾーン名／室名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ゾーン方位
        /// </summary>
        public string Direction { get; set; }
        /// <summary>
        /// 室記号
        /// </summary>
        public string Symbol { get; set; }
        #region 夏期
        /// <summary>
        /// 夏期顕熱09
        /// </summary>
        public string SummerSH09 { get; set; }
        /// <summary>
        /// 夏期顕熱12
        /// </summary>
        public string SummerSH12 { get; set; }
        /// <summary>
        /// 夏期顕熱14
        /// </summary>
        public string SummerSH14 { get; set; }
        /// <summary>
        /// 夏期顕熱16
        /// </summary>
        public string SummerSH16 { get; set; }
        /// <summary>
        /// 夏期潜熱09
        /// </summary>
        public string SummerLH09 { get; set; }
        /// <summary>
        /// 夏期潜熱12
        /// </summary>
        public string SummerLH12 { get; set; }
        /// <summary>
        /// 夏期潜熱14
        /// </summary>
        public string SummerLH14 { get; set; }
        /// <summary>
        /// 夏期潜熱16
        /// </summary>
        public string SummerLH16 { get; set; }
        /// <summary>
        /// 夏期熱侵入09
        /// </summary>
        public string SummerTH09 { get; set; }
        /// <summary>
        /// 夏期熱侵入12
        /// </summary>
        public string SummerTH12 { get; set; }
        /// <summary>
        /// 夏期熱侵入14
        /// </summary>
        public string SummerTH14 { get; set; }
        /// <summary>
        /// 夏期熱侵入16
        /// </summary>
        public string SummerTH16 { get; set; }
        /// <summary>
        /// 夏期熱侵入最大時刻
        /// </summary>
        public CalcTimeType SummerTHMaxTime { get; set; } = CalcTimeType.Null;
        #endregion
        #region 冬期
        /// <summary>
        /// 冬期顕熱
        /// </summary>
        public string WinterSH { get; set; }
        /// <summary>
        /// 冬期潜熱
        /// </summary>
        public string WinterLH { get; set; }
        /// <summary>
        /// 冬期熱侵入
        /// </summary>
        public string WinterTH { get; set; }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadValueDc()
        {
        }
        /// <summary>
        /// コンストラクタ(単純室／ゾーン用)
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="direction">方向</param>
        /// <param name="symbol">記号</param>
        /// <param name="loadValue">室負荷計算結果</param>
        public LoadValueDc(string name, DirectionTypes? direction, string symbol, LoadValue loadValue)
        {
            Name = name;
            // With no direction given, Direction stays null and the cell is blank.
            if (direction != null)
            {
                Direction = Constant.DirectionTypeName((DirectionTypes)direction);
            }

            Symbol = symbol;
            // loadValue is dereferenced without a check, so it must not be null; all values are
            // shown as integers with separators.
            SummerSH09 = getComma(loadValue.SummerSH.At09, 0);
            SummerSH12 = getComma(loadValue.SummerSH.At12, 0);
            SummerSH14 = getComma(loadValue.SummerSH.At14, 0);
            SummerSH16 = getComma(loadValue.SummerSH.At16, 0);
            SummerLH09 = getComma(loadValue.SummerLH.At09, 0);
            SummerLH12 = getComma(loadValue.SummerLH.At12, 0);
            SummerLH14 = getComma(loadValue.SummerLH.At14, 0);
            SummerLH16 = getComma(loadValue.SummerLH.At16, 0);
            SummerTH09 = getComma(loadValue.SummerTH.At09, 0);
            SummerTH12 = getComma(loadValue.SummerTH.At12, 0);
            SummerTH14 = getComma(loadValue.SummerTH.At14, 0);
            SummerTH16 = getComma(loadValue.SummerTH.At16, 0);
            WinterSH = getComma(loadValue.WinterSH,0);
            WinterLH = getComma(loadValue.WinterLH,0);
            WinterTH = getComma(loadValue.WinterTH,0);
        }
        /// <summary>
        /// コンストラクタ(負荷要素単位)
        /// </summary>
        /// <param name="type">種別</param>
        /// <param name="loadValue">室負荷計算結果</param>
        /// <param name="floorArea">床面積</param>
        public LoadValueDc(RowType type, LoadValue loadValue, decimal? floorArea = null)
        {
            // These defaults decide how a missing value looks: 0 shows as "0", while null shows as
            // an empty cell.
            decimal? sh = 0, lh = 0, th = 0;
            int decimalCount = 0;
            switch (type)
            {
                case RowType.外気負荷:
                case RowType.負荷合計:
                    // Outside-air and total rows leave missing sensible and latent values blank,
                    // while a missing total-heat value still shows "0".
                    sh = lh = null;
                    break;
                case RowType.補正係数:
                    // The correction row keeps two decimals, shows a missing sensible value as
                    // "0", and leaves missing latent and total-heat values blank.
                    th = lh = null;
                    decimalCount = 2;
                    break;
            }
            // Setting Type also sets Name to the row caption.
            Type = type;
            switch (type)
            {
                // Unit-load rows leave the sensible, latent and winter columns null, so only the
                // total-heat columns are filled, divided by floorArea.
                case RowType.単位負荷_室内:
                case RowType.単位負荷_合計:
                    break;
                default:
                    #region 夏期
                    SummerSH09 = getComma(getValue(loadValue.Value(HeatType.顕熱, CalcTimeType.夏期_9), floorArea, sh), decimalCount);
                    SummerSH12 = getComma(getValue(loadValue.Value(HeatType.顕熱, CalcTimeType.夏期_12), floorArea, sh), decimalCount);
                    SummerSH14 = getComma(getValue(loadValue.Value(HeatType.顕熱, CalcTimeType.夏期_14), floorArea, sh), decimalCount);
                    SummerSH16 = getComma(getValue(loadValue.Value(HeatType.顕熱, CalcTimeType.夏期_16), floorArea, sh), decimalCount);
                    SummerLH09 = getComma(getValue(loadValue.Value(HeatType.潜熱, CalcTimeType.夏期_9), floorArea, lh), decimalCount);
                    SummerLH12 = getComma(getValue(loadValue.Value(HeatType.潜熱, CalcTimeType.夏期_12), floorArea, lh), decimalCount);
                    SummerLH14 = getComma(getValue(loadValue.Value(HeatType.潜熱, CalcTimeType.夏期_14), floorArea, lh), decimalCount);
                    SummerLH16 = getComma(getValue(loadValue.Value(HeatType.潜熱, CalcTimeType.夏期_16), floorArea, lh), decimalCount);
                    #endregion
                    #region 冬期
                    WinterSH = getComma(getValue(loadValue.Value(HeatType.顕熱, CalcTimeType.冬期), floorArea, sh), decimalCount);
                    WinterLH = getComma(getValue(loadValue.Value(HeatType.潜熱, CalcTimeType.冬期), floorArea, lh), decimalCount);
                    #endregion
                    break;
            }
            #region 外皮
            // Total heat is filled for every row type, including the unit rows skipped above.
            SummerTH09 = getComma(getValue(loadValue.Value(HeatType.全熱, CalcTimeType.夏期_9), floorArea, th), decimalCount);
            SummerTH12 = getComma(getValue(loadValue.Value(HeatType.全熱, CalcTimeType.夏期_12), floorArea, th), decimalCount);
            SummerTH14 = getComma(getValue(loadValue.Value(HeatType.全熱, CalcTimeType.夏期_14), floorArea, th), decimalCount);
            SummerTH16 = getComma(getValue(loadValue.Value(HeatType.全熱, CalcTimeType.夏期_16), floorArea, th), decimalCount);
            WinterTH = getComma(getValue(loadValue.Value(HeatType.全熱, CalcTimeType.冬期), floorArea, th), decimalCount);
            #endregion

            SummerTHMaxTime = loadValue.SummerTHMaxTime();
        }
        #endregion

        #region method
        /// <summary>
        /// 室負荷値及び床面積から単位負荷値を求める
        /// </summary>
        /// <param name="loadValue">室負荷値</param>
        /// <param name="floorArea">床面積。nullの場合、室負荷値を返す</param>
        /// <param name="defaultValue">値がnullの場合、未計算</param>
        /// <returns>単位負荷値</returns>
        private decimal? getValue(decimal? loadValue, decimal? floorArea, decimal? defaultValue)
        {
            // Division happens only when both values are present, e.g. 12345 / 100 = 123.45
            // becomes 123 and 250 / 100 = 2.5 becomes 3, rounding away from zero. A floor area of
            // 0 returns 0 rather than the default.
            decimal? retValue = 0;
            if (loadValue != null && floorArea != null)
            {
                if (floorArea != decimal.Zero)
                {
                    retValue = Math.Round((decimal)loadValue / (decimal)floorArea, MidpointRounding.AwayFromZero);
                }
            }
            else
            {
                // With no floor area, the load is returned unrounded; a null load falls through to
                // the default below.
                retValue = loadValue;
            }
            if (retValue == null)
            {
                retValue = defaultValue;
            }
            return retValue;
        }
        /// <summary>
        /// カンマ付き文字列を返す
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="decimalCount">小数点以下桁数。0の場合は整数変換する</param>
        /// <returns>カンマ付き文字列</returns>
        public static string getComma(decimal? value, int decimalCount = 0)
        {
            // "#,0" rounds to a whole number with group separators; a decimalCount of 2 gives
            // "#,0.00", so 1234.5 shows as "1,234.50" in a culture that uses commas. A count of 0
            // or below keeps the integer pattern.
            string str = "#,0";
            if (decimalCount > 0)
            {
                str = str + "." + new string('0', decimalCount);
            }

            if (value == null)
            {
                // A null value gives an empty string, whatever the digit count.
                return "";
            }

            return ((decimal)value).ToString(str);
        }
        #endregion
    }
}
