/*
 * Data context for the indoor data pages and the editable row types behind its grids. IndoorData
 * holds one list per table and, on construction, resets the static temporary-ID counters of five
 * row types to 1000. IndoorConditionDc and LightingPowerConsumptionDc wrap model entities: each
 * setter normalises the value and skips unchanged ones, and a counter shared by all instances of
 * the type hands out a temporary ID once a row gets a name. For indoor conditions, a new dry-bulb
 * temperature or relative humidity recomputes the same season's absolute humidity and enthalpy and
 * raises change notifications for them.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using AlriDex.WPF.C1;
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using System.ComponentModel;
using System.Windows;
using Aspose.Cells;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using MsgBox = System.Windows.MessageBox;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    /// <summary>
    /// 室内条件画面用DataContext
    /// </summary>
    public class IndoorData
    {
        #region プロパティ
        //--------------------------------------------------------------------------------
        // 室内条件登録データ(空気調和負荷計算書(元データ))
        //--------------------------------------------------------------------------------
        [DataMember]
        public List<IndoorConditionDc> IndoorConditionItemsSource { get; set; }
        /// <summary>
        /// The constructor does not fill these lists, so each stays null until assigned.
        /// </summary>
        [DataMember]
        public List<LightingPowerConsumptionDc> LightingPowerConsumptionItemsSource { get; set; }
        [DataMember]
        public List<HumanCalorificValueDc> HumanCalorificValueItemsSource { get; set; }
        [DataMember]
        public List<OfficeMachinePowerConsumptionDc> OfficeMachinePowerConsumptionItemsSource { get; set; }
        [DataMember]
        public List<NonAirconRoomDc> NonAirconRoomItemsSource { get; set; }
        [DataMember]
        public List<IndoorConditionGroupDc> IndoorConditionGroupItemsSource { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IndoorData" /> class.
        /// </summary>
        public IndoorData()
        {
            // The counters are static, so constructing an IndoorData restarts temporary numbering
            // at 1001 for every row of these five types.
            IndoorConditionDc.ClearID();
            LightingPowerConsumptionDc.ClearID();
            HumanCalorificValueDc.ClearID();
            OfficeMachinePowerConsumptionDc.ClearID();
            NonAirconRoomDc.ClearID();
        }
    }

    /// <summary>
    /// 室内条件データ(業務クラス)
    /// </summary>
    public class IndoorConditionDc : Belnedex.Brarerex.AcLoad7.Model.Entity.IndoorCondition, INotifyPropertyChanged
    {
        #region ID採番・Binding通知
        /// <summary>
        /// Highest ID known to this type, shared by all instances; after ClearID the first NewID
        /// returns 1001.
        /// </summary>
        public static int MaxID = 1000;    // 仮採番用

        // コンストラクタ
        /// <summary>
        /// Initializes a new instance of the <see cref="IndoorConditionDc" /> class.
        /// </summary>
        public IndoorConditionDc() : base()
        { }

        //--------------------------------------------------------------------------------
        // Binding通知
        //--------------------------------------------------------------------------------
        // 値設定後Binding更新用
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from setRecalcXAndH; the property setters in this class raise no notification
        /// themselves.
        /// </summary>
        private void notifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                // Raised only when a handler is attached, with the explicit property name passed
                // by the caller.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static int NewID()
        {
            // Pre-increment returns the new value: with MaxID 1003 it returns 1004 and leaves
            // MaxID at 1004.
            return ++MaxID;
        }

        public static void ClearID()
        {
            MaxID = 1000;
        }
        #endregion

        #region プロパティ
        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            set
            {
                // Assigning an ID larger than MaxID raises MaxID, so IDs loaded from saved data
                // are not handed out again by NewID: loading ID 1010 makes the next NewID return
                // 1011.
                if (base.ID == value)
                    return;

                base.ID = value;
                if (MaxID < base.ID)
                    MaxID = base.ID;
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // Unchanged values and changes between two blank values (null, empty or
                // whitespace) are ignored; when CheckNullName returns false the old name stays.
                if (base.Name == value)
                    return;

                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value))
                    return;

                if (!PresentationUtility.CheckNullName("室名", base.Name, value, true))
                    return;

                    base.Name = value;
                // The first time a row gets a non-blank name while its ID is 0, it receives the
                // next temporary ID, for example 1001 after ClearID. This writes base.ID directly;
                // NewID has already advanced MaxID to that value.
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0)
                    base.ID = NewID();
            }
        }

        //----- 夏期 -----//
        [DataMember]
        public override decimal? SummerDB
        {
            get { return base.SummerDB; }
            set
            {
                // Rounded to one decimal with no bounds, then passed through
                // HeatCalcClass.ValidateTempDB; only a value that still differs after both steps
                // is stored and triggers recalculation of SummerX and SummerH.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 1);
                value = HeatCalcClass.ValidateTempDB(value);

                if (base.SummerDB == value)
                    return;

                base.SummerDB = value;
                setRecalcXAndH(SeasonType.夏期);
            }
        }
        [DataMember]
        public override decimal? SummerRH
        {
            get { return base.SummerRH; }
            set
            {
                // Relative humidity is kept to whole numbers before ValidateTempRH; as with
                // dry-bulb temperature, a change recomputes the summer absolute humidity and
                // enthalpy.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 0);
                value = HeatCalcClass.ValidateTempRH(value);

                if (base.SummerRH == value)
                    return;

                base.SummerRH = value;
                setRecalcXAndH(SeasonType.夏期);
            }
        }
        [DataMember]
        public override decimal? SummerH
        {
            get { return base.SummerH; }
            set
            {
                // Setting enthalpy or absolute humidity directly only stores that value; dry-bulb
                // temperature and humidity are not updated, and a later DB or RH change overwrites
                // it.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 1);
                value = HeatCalcClass.ValidateTempH(value);

                if (base.SummerH == value)
                    return;

                base.SummerH = value;
            }
        }
        [DataMember]
        public override decimal? SummerX
        {
            get { return base.SummerX; }
            set
            {
                // Absolute humidity keeps four decimal places, enthalpy one.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 4);
                value = HeatCalcClass.ValidateTempX(value);

                if (base.SummerX == value)
                    return;

                base.SummerX = value;
            }
        }

        //----- 冬期 -----//
        [DataMember]
        public override decimal? WinterDB
        {
            get { return base.WinterDB; }
            set
            {
                // The winter setters follow the same rules as the summer ones, with recalculation
                // writing WinterX and WinterH.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 1);
                value = HeatCalcClass.ValidateTempDB(value);

                if (base.WinterDB == value)
                    return;

                base.WinterDB = value;
                setRecalcXAndH(SeasonType.冬期);
            }
        }
        [DataMember]
        public override decimal? WinterRH
        {
            get { return base.WinterRH; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 0);
                value = HeatCalcClass.ValidateTempRH(value);

                if (base.WinterRH == value)
                    return;

                base.WinterRH = value;
                setRecalcXAndH(SeasonType.冬期);
            }
        }
        [DataMember]
        public override decimal? WinterH
        {
            get { return base.WinterH; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 1);
                value = HeatCalcClass.ValidateTempH(value);

                if (base.WinterH == value)
                    return;

                base.WinterH = value;
            }
        }
        [DataMember]
        public override decimal? WinterX
        {
            get { return base.WinterX; }
            set
            {
                // Winter absolute humidity, like summer, is stored without triggering any
                // recalculation.
                value = PresentationUtility.ValidateDecimal(value, min: null, max: null, decimals: 4);
                value = HeatCalcClass.ValidateTempX(value);

                if (base.WinterX == value)
                    return;

                base.WinterX = value;
            }
        }
        #endregion

        #region メソッド
        private void setRecalcXAndH(SeasonType season)
        {
            // Reads the chosen season's current values through the getters. Recalculation needs
            // both dry-bulb temperature and relative humidity; if either is null, X and H keep
            // their old values.
            decimal? dbProp = (season == SeasonType.夏期) ? SummerDB : WinterDB;
            decimal? rhProp = (season == SeasonType.夏期) ? SummerRH : WinterRH;
            decimal? xProp = (season == SeasonType.夏期) ? SummerX : WinterX;
            decimal? hProp = (season == SeasonType.夏期) ? SummerH : WinterH;

            if (!dbProp.HasValue || !rhProp.HasValue) return;

            // CalcAirTempXAndH returns the new absolute humidity and enthalpy through the ref
            // arguments.
            HeatCalcClass.CalcAirTempXAndH(dbProp, rhProp, ref xProp, ref hProp);

            // Results go straight to the base properties, bypassing the overriding setters'
            // rounding, validation and change checks, so PropertyChanged is raised by hand for
            // each one to refresh bound cells.
            if (season == SeasonType.夏期)
            {
                // 通知を送信
                base.SummerX = xProp;
                notifyPropertyChanged("SummerX");

                base.SummerH = hProp;
                notifyPropertyChanged("SummerH");
            }
            else
            {
                // 通知を送信
                base.WinterX = xProp;
                notifyPropertyChanged("WinterX");

                base.WinterH = hProp;
                notifyPropertyChanged("WinterH");
            }
        }
        #endregion
    }

    /// <summary>
    /// Lighting row type built like IndoorConditionDc, with its own static MaxID, NewID, ClearID,
    /// ID tracking and name-triggered temporary IDs, but no recalculation between fields.
    /// </summary>
    public class LightingPowerConsumptionDc : Belnedex.Brarerex.AcLoad7.Model.Entity.LightingPowerConsumption, INotifyPropertyChanged
    {
        #region ID採番・Binding通知
        /// <summary>
        /// Kept separately from IndoorConditionDc.MaxID, so the two types number from 1001
        /// independently.
        /// </summary>
        public static int MaxID = 1000;    // 仮採番用

        // コンストラクタ
        /// <summary>照明器具消費電力</summary>
        public LightingPowerConsumptionDc() : base()
        { }

        //--------------------------------------------------------------------------------
        // Binding通知
        //--------------------------------------------------------------------------------
        // 値設定後Binding更新用
        public event PropertyChangedEventHandler PropertyChanged;

        private void notifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static int NewID()
        {
            return ++MaxID;
        }

        public static void ClearID()
        {
            MaxID = 1000;
        }
        #endregion

        #region プロパティ
        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            set
            {
                if (base.ID == value)
                    return;

                base.ID = value;
                // As in IndoorConditionDc, a loaded ID above the counter moves the counter up so
                // that new temporary IDs follow it.
                if (MaxID < base.ID)
                    MaxID = base.ID;
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (base.Name == value)
                    return;

                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value))
                    return;

                // The same blank-name and CheckNullName rules apply as in IndoorConditionDc; a
                // first non-blank name on a row with ID 0 assigns the next temporary ID.
                if (!PresentationUtility.CheckNullName("室名", base.Name, value, true))
                    return;

                    base.Name = value;
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0)
                    base.ID = NewID();
            }
        }

        [DataMember]
        public override decimal? StandardIllumination
        {
            get { return base.StandardIllumination; }
            set
            {
                // Standard illumination goes through ValidateDecimal with range 0–999999 and no
                // decimals, and is stored even when unchanged.
                base.StandardIllumination = PresentationUtility.ValidateDecimal(value
                                                , min: 0
                                                , max: 999999
                                                , decimals: 0);
            }
        }

        //----- 蛍光灯(下面開放)の消費電力 -----//
        [DataMember]
        public override decimal? FluorescentUnderOpenPowerConsumption
        {
            get { return base.FluorescentUnderOpenPowerConsumption; }
            set
            {
                // Each power consumption goes through ValidateDecimal with range 0–999.9 and one
                // decimal, and only a changed result is stored; the three fluorescent and two LED
                // setters share these rules.
                value = PresentationUtility.ValidateDecimal(value
                                                            , min: 0
                                                            , max: 999.9m
                                                            , decimals: 1);

                if (base.FluorescentUnderOpenPowerConsumption == value)
                    return;

                base.FluorescentUnderOpenPowerConsumption = value;
            }
        }

        //----- 蛍光灯(ルーバー付)の消費電力 -----//
        [DataMember]
        public override decimal? FluorescentLouverPowerConsumption
        {
            get { return base.FluorescentLouverPowerConsumption; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value
                                                            , min: 0
                                                            , max: 999.9m
                                                            , decimals: 1);

                if (base.FluorescentLouverPowerConsumption == value)
                    return;

                base.FluorescentLouverPowerConsumption = value;
            }
        }

        //----- 蛍光灯(アクリルカバー付)の消費電力 -----//
        [DataMember]
        public override decimal? FluorescentAcrylicCoverPowerConsumption
        {
            get { return base.FluorescentAcrylicCoverPowerConsumption; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value
                                                            , min: 0
                                                            , max: 999.9m
                                                            , decimals: 1);

                if (base.FluorescentAcrylicCoverPowerConsumption == value)
                    return;

                base.FluorescentAcrylicCoverPowerConsumption = value;
            }
        }

        #region LED
        //----- LED(下面開放)の消費電力 -----//
        [DataMember]
        public override decimal? LedUnderOpenPowerConsumption
        {
            get { return base.LedUnderOpenPowerConsumption; }
            set
            {
                // LED values use the same range and precision as the fluorescent ones.
                value = PresentationUtility.ValidateDecimal(value
                                                            , min: 0
                                                            , max: 999.9m
                                                            , decimals: 1);

                if (base.LedUnderOpenPowerConsumption == value)
                    return;

                base.LedUnderOpenPowerConsumption = value;
            }
        }

        //----- LED(ルーバー付)の消費電力 -----//
        [DataMember]
        public override decimal? LedLouverPowerConsumption
        {
            get { return base.LedLouverPowerConsumption; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value
                                                            , min: 0
                                                            , max: 999.9m
                                                            , decimals: 1);

                if (base.LedLouverPowerConsumption == value)
                    return;

                base.LedLouverPowerConsumption = value;
            }
        }
        #endregion

        #endregion
    }
}
