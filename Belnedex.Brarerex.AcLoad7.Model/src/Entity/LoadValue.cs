/*
 * Keeps one set of heat loads: sensible, latent and total for the four summer times, one winter
 * value each, and peak copies with a peak time. Value selects a stored load by HeatType and
 * CalcTimeType. SummerTHMaxTime picks the summer time with the largest total, and its result can
 * be passed to SetPeak, which copies the three loads at that time into the peak fields. UnitValue
 * and SHRatio use no stored state; they derive a per-area load and a sensible-to-total percentage
 * from the values passed in.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 負荷値の定義を行います。
    /// </summary>
    [DataContract()]
    public class LoadValue : EntityBase
    {
        /// <summary>
        /// 室負荷の顕熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerSH { get; set; }

        /// <summary>
        /// 室負荷の潜熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerLH { get; set; }

        /// <summary>
        /// 室負荷の全熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public KeepDecimalValueByTime SummerTH { get; set; }

        /// <summary>
        /// 冬期負荷の顕熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterSH { get; set; }

        /// <summary>
        /// 冬期負荷の潜熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterLH { get; set; }

        /// <summary>
        /// 冬期負荷の全熱負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterTH { get; set; }

        private decimal? summerSHPeak;
        /// <summary>
        /// A null peak is not written at all, and reading data without this member leaves the
        /// property null.
        /// </summary>
        [DataMember(EmitDefaultValue=false)]//旧バージョンのデータとの整合性のため
        public decimal? SummerSHPeak
        {
            get { return this.summerSHPeak; }
            set { this.summerSHPeak = value; }
        }
        private decimal? summerLHPeak;
        [DataMember(EmitDefaultValue = false)]//旧バージョンのデータとの整合性のため
        public decimal? SummerLHPeak
        {
            get { return this.summerLHPeak; }
            set { this.summerLHPeak = value; }
        }
        private decimal? summerTHPeak;
        [DataMember(EmitDefaultValue = false)]//旧バージョンのデータとの整合性のため
        public decimal? SummerTHPeak
        {
            get { return this.summerTHPeak; }
            set { this.summerTHPeak = value; }
        }
        /// <summary>
        /// Nothing in this class assigns PeakTime; SetPeak stores only the three peak loads.
        /// </summary>
        private int? peakTime;
        [DataMember(EmitDefaultValue = false)]//旧バージョンのデータとの整合性のため
        public int? PeakTime
        {
            get { return this.peakTime; }
            set { this.peakTime = value; }
        } 
        /// <summary>
        /// 指定した時刻・熱別の値を返します。
        /// </summary>
        /// <param name="heat">熱別</param>
        /// <param name="calcTime">時刻</param>
        public decimal? Value(HeatType heat, CalcTimeType calcTime)
        {
            // The outer switch picks the heat kind and the inner switch picks the time. 冬期 returns
            // the single winter value, so every winter request shares one number.
            switch (heat)
            {
                case HeatType.顕熱:
                    switch (calcTime)
                    {
                        case CalcTimeType.夏期_9:
                            return SummerSH.At09;
                        case CalcTimeType.夏期_12:
                            return SummerSH.At12;
                        case CalcTimeType.夏期_14:
                            return SummerSH.At14;
                        case CalcTimeType.夏期_16:
                            return SummerSH.At16;
                        case CalcTimeType.冬期:
                            return WinterSH;
                    }
                    break;
                case HeatType.潜熱:
                    switch (calcTime)
                    {
                        case CalcTimeType.夏期_9:
                            return SummerLH.At09;
                        case CalcTimeType.夏期_12:
                            return SummerLH.At12;
                        case CalcTimeType.夏期_14:
                            return SummerLH.At14;
                        case CalcTimeType.夏期_16:
                            return SummerLH.At16;
                        case CalcTimeType.冬期:
                            return WinterLH;
                    }
                    break;
                case HeatType.全熱:
                    switch (calcTime)
                    {
                        case CalcTimeType.夏期_9:
                            return SummerTH.At09;
                        case CalcTimeType.夏期_12:
                            return SummerTH.At12;
                        case CalcTimeType.夏期_14:
                            return SummerTH.At14;
                        case CalcTimeType.夏期_16:
                            return SummerTH.At16;
                        case CalcTimeType.冬期:
                            return WinterTH;
                    }
                    break;
            }

            // Reached when the heat kind or the time matches no case, so unknown combinations give
            // null, the same as an unset slot.
            return null;
        }

        /// <summary>
        /// 指定した総負荷の単位負荷を返します。
        /// </summary>
        /// <param name="totalValue">総負荷</param>
        /// <param name="floorArea">床面積</param>
        public decimal? UnitValue(decimal? totalValue, decimal? floorArea)
        {
            // Returns null when either input is null, and 0 for a zero floor area instead of
            // dividing by zero. Otherwise the quotient is rounded to a whole number with halves
            // away from zero: 2500 / 40 = 62.5 gives 63, and -62.5 gives -63.
            if (totalValue.HasValue && floorArea.HasValue)
            {
                if (floorArea.Value == 0.0M)
                {
                    return 0.0M;
                }
                else
                {
                    return Math.Round(totalValue.Value / floorArea.Value, MidpointRounding.AwayFromZero);
                }
            }

            return null;
        }

        /// <summary>
        /// 全熱負荷が最大となる時刻を取得します。
        /// </summary>
        public CalcTimeType SummerTHMaxTime()
        {
            // Unset slots count as 0, so when every slot is null the method returns 夏期_9.
            decimal At09 = this.SummerTH.At09.HasValue ? this.SummerTH.At09.Value : 0.0M;
            decimal At12 = this.SummerTH.At12.HasValue ? this.SummerTH.At12.Value : 0.0M;
            decimal At14 = this.SummerTH.At14.HasValue ? this.SummerTH.At14.Value : 0.0M;
            decimal At16 = this.SummerTH.At16.HasValue ? this.SummerTH.At16.Value : 0.0M;

            // Each later test uses strict > against the earlier slots, so ties go to the earliest
            // time. For example, At09 = 0, At12 = 500, At14 = 500, At16 = 300 returns 夏期_12.
            if (At09 >= At12 && At09 >= At14 && At09 >= At16)
            {
                return CalcTimeType.夏期_9;
            }
            else if (At12 > At09 && At12 >= At14 && At12 >= At16)
            {
                return CalcTimeType.夏期_12;
            }
            else if (At14 > At09 && At14 > At12 && At14 >= At16)
            {
                return CalcTimeType.夏期_14;
            }
            else
            {
                // Only reached when At16 is strictly greater than all three earlier slots.
                return CalcTimeType.夏期_16;
            }
        }

        /// <summary>
        /// SH/TH値を求めます。
        /// </summary>
        public decimal SHRatio(decimal? sh, decimal? th)
        {
            decimal value = 0.0M;

            if (sh.HasValue && th.HasValue && th.Value != 0.0M)
            {
                // Scales to tenths of a percent, then rounds away from zero before dividing by 10.
                // With sh = 30 and th = 70 the value is 428.57…, the ceiling is 429, and the
                // result is 42.9; sh = -30 gives -42.9 through Floor. A null input or a zero total
                // returns 0.
                value = sh.Value / th.Value * 100.0M * 10.0M;
                if (value >= 0.0M)
                {
                    value = decimal.Ceiling(value) / 10.0M;
                }
                else
                {
                    value = decimal.Floor(value) / 10.0M;
                }
            }

            return value;
        }

        /// <summary>
        /// 負荷最大の時刻をピーク時刻として設定します。
        /// </summary>
        public void SetPeak(CalcTimeType peakTime)
        {
            // The fields are written directly through Value, so passing 冬期 stores the winter
            // values as the peaks and an unmatched time stores null.
            this.summerSHPeak = this.Value(HeatType.顕熱, peakTime);
            this.summerLHPeak = this.Value(HeatType.潜熱, peakTime);
            this.summerTHPeak = this.Value(HeatType.全熱, peakTime);
        }

        /// <summary>
        /// 負荷値の新しいインスタンスを初期化します。
        /// </summary>
        public LoadValue()
        {
            // Allocating the summer holders lets Value, SummerTHMaxTime and SetPeak dereference
            // them. Winter and peak values start null.
            this.SummerSH = new KeepDecimalValueByTime();
            this.SummerLH = new KeepDecimalValueByTime();
            this.SummerTH = new KeepDecimalValueByTime();
        }
    }
}
