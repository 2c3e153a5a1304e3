/*
 * A data-binding wrapper over NonAirconNextRoomTemperature that turns summer and winter
 * expressions into displayed temperatures. When an expression changes, getTemp evaluates it with
 * fixed outer and inner temperature variables. The evaluator's formatted form is stored as the
 * expression, and the result is stored as a one-decimal string in SummerTemp or WinterTemp, with a
 * change notification. IDs come from a static counter that this class alone shares. Naming a new
 * row also resets both temperatures to "0.0".
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using System;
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
    public class NonAirconRoomDc : NonAirconNextRoomTemperature, INotifyPropertyChanged
    {
        /// <summary>
        /// The highest ID issued or loaded for this class. ClearID sets it back to 1000.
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

        public static int NewID()
        {
            // Increments and returns the shared counter, so from 1000 the next ID is 1001.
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
                    // Loaded IDs raise the counter, so later NewID calls do not repeat them.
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
                if (base.Name == value) return;
                // A change from one blank value to another, or to the same name, leaves everything
                // untouched.
                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                //重複を許可しているのでContains((x => x == value(name)))は動かないようにする
                if (!PresentationUtility.CheckNullName("非空調隣室名", base.Name, value, true)) return;

                base.Name = value;

                // Only the first non-blank name on a row with ID 0 issues an ID and starts both
                // temperatures at "0.0". The displayed values are notified because they are plain
                // auto-properties.
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0)
                {
                    base.ID = NewID();
                    SummerTemp = "0.0";
                    notifyPropertyChanged("SummerTemp");
                    WinterTemp = "0.0";
                    notifyPropertyChanged("WinterTemp");
                }
            }
        }


        [DataMember]
        public override string SummerExpression
        {
            get { return base.SummerExpression; }
            set
            {
                if (base.SummerExpression != value)
                {
                    string m = value;
                    // Evaluated with 35 as the outer and 26 as the inner temperature. On success,
                    // m receives the formatted expression, and on failure it keeps the input.
                    SummerTemp = getTemp(value, 35, 26, ref m);
                    base.SummerExpression = m;

                    // The temperature is stored through the auto-property, which raises nothing,
                    // so the notification is sent here.
                    notifyPropertyChanged("SummerTemp");
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    // An unchanged blank expression still resets the displayed temperature, but
                    // without a notification.
                    SummerTemp = "0.0";
                }
            }
        }

        [DataMember]
        public string SummerTemp { get; set; }


        [DataMember]
        public override string WinterExpression
        {
            get { return base.WinterExpression; }
            set
            {
                if (base.WinterExpression != value)
                {
                    string m = value;
                    // Winter uses 2 as the outer and 22 as the inner temperature, with the same
                    // flow as summer.
                    WinterTemp = getTemp(value, 2, 22, ref m);
                    base.WinterExpression = m;

                    notifyPropertyChanged("WinterTemp");
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    // An unchanged blank winter expression resets the value the same way the
                    // summer one does.
                    WinterTemp = "0.0";
                }
            }
        }

        [DataMember]
        public string WinterTemp { get; set; }

        private string getTemp(string expression, decimal outerTemp, decimal innerTemp, ref string expressionFormated)
        {
            // Assigned first, so on the blank and error paths the caller still gets the input back
            // unchanged.
            expressionFormated = expression;
            if (string.IsNullOrWhiteSpace(expression)) return "0.0";

            var calc = new ExpressionCalcClass();
            // Each call creates its own evaluator and clears it, so only the two temperature
            // variables are defined.
            calc.ClearVariable();
            calc.AddVariable(Constant.OuterTempVariable, outerTemp);
            calc.AddVariable(Constant.InnerTempVariable, innerTemp);
            calc.Expression = expression;

            if (calc.CalcError == ExpressionCalcClass.ExpressionCalcError.Success)
            {
                expressionFormated = calc.ExpressionFormated;
                // Rounds to one decimal, with halves rounded away from zero, and always prints at
                // least one integer digit. A result of 27.25 becomes "27.3", and -0.05 becomes
                // "-0.1".
                return Math.Round(ConvertUtility.ToDecimal(calc.Value), 1, MidpointRounding.AwayFromZero).ToString("#0.0");
            }
            // If the evaluator reports anything other than Success, this fixed text is returned in
            // place of a number.
            return "式の誤り";
        }
    }
}
