/*
 * A data-binding wrapper over the IndoorConditionGroup entity. Each overridden property setter
 * normalises its input through PresentationUtility.ValidateDecimal before writing to the base
 * entity, and the dry-bulb and humidity setters then pass it through HeatCalcClass. IDs come from
 * a static counter that this class alone shares. Naming a row issues its ID, and assigning a
 * loaded ID raises the counter past it. Human density and human count exclude each other: a real
 * change to either one nulls the other. ClearID puts the counter back to 1000, so IDs issued after
 * it begin again at 1001.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using AlriDex;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    public class IndoorConditionGroupDc : Belnedex.Brarerex.AcLoad7.Model.Entity.IndoorConditionGroup, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every IndoorConditionGroupDc and kept apart from the other Dc classes'
        /// counters, so IDs are unique only within this class.
        /// </summary>
        public static int MaxID = 1000;


        public event PropertyChangedEventHandler PropertyChanged;


        void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 最大のIDに1を加算して返す
        /// </summary>
        public static int NewID()
        {
            // Pre-increments the shared counter and returns the new value. From 1000 the result is
            // 1001.
            return MaxID = MaxID + 1;
        }

        /// <summary>
        /// Called before creating a new room or closing a room.
        /// </summary>
        public static void ClearID()
        {
            MaxID = 1000;
        }

        [DataMember]
        public override int ID
        {
            set
            {
                if (base.ID != value)
                {
                    base.ID = value;
                    // Raises the counter when a larger ID arrives. Loading IDs 1003 and 1002
                    // leaves MaxID at 1003, so the next NewID gives 1004.
                    if (MaxID < base.ID) MaxID = base.ID;
                }
            }

            get { return base.ID; }
        }


        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // An unchanged name exits early, and so does a change from one blank value to
                // another, before CheckNullName can run.
                if (base.Name == value) return;
                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                //重複を許可しているのでContains((x => x == value(name)))は動かないようにする
                if (!PresentationUtility.CheckNullName("室名", base.Name, value, true)) return;

                base.Name = value;
                // Only a row that still has ID 0 gets a fresh ID when it first receives a
                // non-blank name. Existing rows keep their ID through renames.
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0) base.ID = NewID();
            }
        }


        [DataMember]
        public override decimal? SummerDB
        {
            get { return base.SummerDB; }
            set
            {
                // Normalised to one decimal place with no bounds, then
                // HeatCalcClass.ValidateTempDB adjusts the result. Only the final value is
                // compared with the stored one.
                value = PresentationUtility.ValidateDecimal(value, null, null, 1);
                value = HeatCalcClass.ValidateTempDB(value);

                if (base.SummerDB == value) return;
                base.SummerDB = value;
            }
        }


        [DataMember]
        public override decimal? SummerRH
        {
            get { return base.SummerRH; }
            set
            {
                // Relative humidity is normalised to zero decimal places before ValidateTempRH,
                // whereas dry bulb uses one.
                value = PresentationUtility.ValidateDecimal(value, null, null, 0);
                value = HeatCalcClass.ValidateTempRH(value);

                if (base.SummerRH == value) return;
                base.SummerRH = value;
            }
        }


        [DataMember]
        public override decimal? WinterDB
        {
            get { return base.WinterDB; }
            set
            {
                // Winter dry bulb follows the same two-step validation as summer dry bulb.
                value = PresentationUtility.ValidateDecimal(value, null, null, 1);
                value = HeatCalcClass.ValidateTempDB(value);

                if (base.WinterDB == value) return;
                base.WinterDB = value;
            }
        }


        [DataMember]
        public override decimal? WinterRH
        {
            get { return base.WinterRH; }
            set
            {
                // Winter humidity follows the same two-step validation as summer humidity.
                value = PresentationUtility.ValidateDecimal(value, null, null, 0);
                value = HeatCalcClass.ValidateTempRH(value);

                if (base.WinterRH == value) return;
                base.WinterRH = value;
            }
        }


        [DataMember]
        public override decimal? LightingLoadPerArea
        {
            get { return base.LightingLoadPerArea; }
            // Validated with the arguments 0, 999.9 and 1.
            set { base.LightingLoadPerArea = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999.9m, 1); }
        }


        [DataMember]
        public override decimal? HumanDencity
        {
            get { return base.HumanDencity; }
            set
            {
                // Density is validated with the arguments 0, 9.99 and 2 before the equality check.
                // Re-entering a value that normalises to the current one therefore does not clear
                // HumanCount.
                value = PresentationUtility.ValidateDecimal(value, decimal.Zero, 9.99m, 2);

                if (base.HumanDencity == value) return;
                base.HumanDencity = value;
                // Written through base to bypass the HumanCount override and its own clearing of
                // density.
                base.HumanCount = null;
            }
        }


        [DataMember]
        public override decimal? HumanCount
        {
            get { return base.HumanCount; }
            set
            {
                // Count is validated with the arguments 0, 99999 and 0. A real change stores the
                // count and nulls HumanDencity, so the last field edited is the one kept.
                value = PresentationUtility.ValidateDecimal(value, decimal.Zero, 99999m, 0);

                if (base.HumanCount == value) return;
                base.HumanCount = value;
                base.HumanDencity = null;
            }
        }


        [DataMember]
        public override decimal? HumanLoadLH
        {
            get { return base.HumanLoadLH; }
            // The latent and sensible human loads take the same arguments, 0, 999 and 0.
            set { base.HumanLoadLH = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999m, 0); }
        }


        [DataMember]
        public override decimal? HumanLoadSH
        {
            get { return base.HumanLoadSH; }
            set { base.HumanLoadSH = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999m, 0); }
        }


        [DataMember]
        public override decimal? OtherInnerHeatOAPowerConsumptionPerArea
        {
            get { return base.OtherInnerHeatOAPowerConsumptionPerArea; }
            // Validated with 0, 999 and 0, while the matching load rate below takes two decimals
            // up to 9.99.
            set { base.OtherInnerHeatOAPowerConsumptionPerArea = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999m, 0); }
        }


        [DataMember]
        public override decimal? OtherInnerHeatOALoadRate
        {
            get { return base.OtherInnerHeatOALoadRate; }
            set { base.OtherInnerHeatOALoadRate = PresentationUtility.ValidateDecimal(value, decimal.Zero, 9.99m, 2); }
        }


        [DataMember]
        public override decimal? OutdoorAirVolumePerPerson
        {
            get { return base.OutdoorAirVolumePerPerson; }
            // Validated with the arguments 0, 9999 and 0.
            set { base.OutdoorAirVolumePerPerson = PresentationUtility.ValidateDecimal(value, decimal.Zero, 9999m, 0); }
        }


        [DataMember]
        public override decimal? VentilationCount
        {
            get { return base.VentilationCount; }
            // Validated with the arguments 0, 99.9 and 1.
            set { base.VentilationCount = PresentationUtility.ValidateDecimal(value, decimal.Zero, 99.9m, 1); }
        }
    }
}
