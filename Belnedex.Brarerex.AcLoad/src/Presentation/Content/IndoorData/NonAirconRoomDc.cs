/*
 * Holds one non-air-conditioned adjacent-room row, with the same shared ID counter as the other
 * grid rows. Each summer or winter expression is evaluated with fixed outdoor and estimated zone
 * temperatures, and the result is kept as display text in SummerTemp or WinterTemp. When a row
 * first gets a non-blank name while its ID is 0, it receives a new ID and both temperatures start
 * at "0.0".
 */
using System;
using System.Runtime.CompilerServices;

using System.ComponentModel;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// 非空調隣室温度データクラス
    /// </summary>
    public class NonAirconRoomDc : NonAirconNextRoomTemperature, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance; NewID increments it and a larger assigned ID raises it.
        /// </summary>
        public static int MaxID = 1000;
        public event PropertyChangedEventHandler PropertyChanged;
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 新規時の採番を行う
        /// </summary>
        public static int NewID()
        {
            return MaxID = MaxID + 1;
        }
        /// <summary>
        /// 最大採番情報をクリアする
        /// </summary>
        public static void ClearID()
        {
            MaxID = 1000;
        }

        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            set
            {
                if (this.ID == value)
                { 
                    return; 
                }
                base.ID = value;
                // Keeps NewID above any ID loaded from a document. After loading ID 1200, the next
                // NewID returns 1201.
                if (MaxID < ID)
                {
                    MaxID = ID;
                }
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (this.Name == value)
                {
                    return;
                }
                //nullと空白は変更しない
                if (string.IsNullOrWhiteSpace(this.Name) && string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                //nullは不許可
                if (!PresentationUtility.CheckNullName("非空調隣室名", this.Name, value, true))
                {
                    return;
                }
                base.Name = value;
                //nameが登録され、IDが０の時、採番を行う
                if (!string.IsNullOrWhiteSpace(this.Name) && this.ID == 0)
                {
                    // A newly numbered row shows "0.0" for both seasons, and the notifications
                    // make the grid refresh.
                    this.ID =NewID();
                    this.SummerTemp = "0.0";
                    this.notifyPropertyChanged(nameof(this.SummerTemp));
                    this.WinterTemp = "0.0";
                    this.notifyPropertyChanged(nameof(this.WinterTemp));
                }
            }
        }

        [DataMember]
        public override string SummerExpression
        {
            get { return base.SummerExpression; }
            set
            {
                // A changed expression is evaluated with outdoor 35 and zone 26. The stored
                // expression is the formatted text from getTemp, or the input as given when it is
                // blank or has an error.
                if (this.SummerExpression != value)
                {
                    var calcExp = value;
                    this.SummerTemp = this.getTemp(value, 35m, 26m, out calcExp);
                    base.SummerExpression = calcExp;
                    this.notifyPropertyChanged(nameof(this.SummerTemp));
                }
                else
                {
                    // Setting the same blank expression again resets the summer temperature to
                    // "0.0".
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        this.SummerTemp = "0.0";
                    }
                }
            }
        }

        /// <summary>
        /// Holds a number with one decimal, "0.0", or the text 式の誤り when the expression has an
        /// error.
        /// </summary>
        [DataMember]
        public string SummerTemp { set; get; }

        [DataMember]
        public override string WinterExpression
        {
            get { return base.WinterExpression; }
            set
            {
                if (this.WinterExpression != value)
                {
                    var calcExp = value;
                    // Winter uses outdoor 2 and zone 22.
                    this.WinterTemp = this.getTemp(value, 2m, 22m, out calcExp);
                    base.WinterExpression = calcExp;
                    this.notifyPropertyChanged(nameof(this.WinterTemp));
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        this.WinterTemp = "0.0";
                    }
                }
            }
        }

        /// <summary>
        /// Holds the same kinds of text as SummerTemp, for winter.
        /// </summary>
        [DataMember]
        public string WinterTemp { set; get; }

        /// <summary>
        /// 温度計算結果を返却する
        /// </summary>
        private string getTemp(string expression , decimal outerTemp, decimal innerTemp,out string expressionFormated)
        {
            // The input is returned unchanged unless the calculation succeeds.
            expressionFormated = expression;
            if (string.IsNullOrWhiteSpace(expression))
            {
                return "0.0";
            }
            // A new calculator is created for each call. Only the outdoor and zone temperature
            // variables are defined, under the names held in Constant.
            var expCalcClass = new ExpressionCalcClass();
            expCalcClass.ClearVariable();
            expCalcClass.AddVariable(Belnedex.Brarerex.AcLoad.Common.Constant.OuterTempVariable, outerTemp); //外気温
            expCalcClass.AddVariable(Belnedex.Brarerex.AcLoad.Common.Constant.InnerTempVariable, innerTemp); //推定ゾーン温度
            expCalcClass.Expression = expression;
            // A CalcError of 0 means success. The result is rounded to one decimal with halves
            // away from zero, so 27.25 becomes "27.3" and 5 becomes "5.0".
            if (expCalcClass.CalcError == 0)
            {
                expressionFormated = expCalcClass.ExpressionFormated;
                return Math.Round(ConvertUtility.ToDecimal(expCalcClass.Value),1,MidpointRounding.AwayFromZero).ToString("#0.0");
            }

            // Any non-zero CalcError gives the error text, and the caller stores it as the
            // temperature.
            return "式の誤り";
        }
    }
}
