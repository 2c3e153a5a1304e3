/*
 * Holds one row of the office-equipment power-per-area grid, adding ID numbering and checks on top
 * of the OfficeMachinePowerConsumption entity. A static MaxID counter is shared by all rows and
 * raised by any larger ID that is assigned. A row that first gets a non-blank name while its ID is
 * 0 takes the next number, and PowerConsumption is passed through ValidateDecimal on every set.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Runtime.Serialization;

using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// 事務機器使用の単位面積あたりの消費電力データクラス
    /// </summary>
    public class OfficeMachinePowerConsumptionDc : OfficeMachinePowerConsumption, INotifyPropertyChanged
    {
        /// <summary>
        /// Reset to 1000 by ClearID, so the first NewID after a reset returns 1001.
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
                // Follows the largest ID assigned. With MaxID 1000, assigning 1010 makes the next
                // NewID return 1011.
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
                if (!PresentationUtility.CheckNullName("室名", this.Name, value, true))
                {
                    return;
                }
                base.Name = value;
                //nameが登録され、IDが０の時、採番を行う
                if (!string.IsNullOrWhiteSpace(this.Name) && this.ID == 0)
                { 
                    // Only a row that is still unnumbered gets an ID. Renaming a numbered row
                    // keeps its ID.
                    this.ID =NewID();
                }
            }
        }

        [DataMember]
        public override decimal? PowerConsumption
        {
            get { return base.PowerConsumption; }
            // There is no equality check, so every assignment stores the value returned by
            // ValidateDecimal.
            set { base.PowerConsumption = PresentationUtility.ValidateDecimal(value, 0m, 999m, 0); }
        }
    }
}
