/*
 * Holds one row of the per-area human heat-gain grid, adding automatic ID numbering and input
 * checks on top of the HumanCalorificValue entity. The static MaxID counter is shared by every
 * instance: NewID hands out the next number, and the ID setter raises the counter whenever a
 * larger ID is assigned, such as one loaded from a document. When a row first gets a non-blank
 * name while its ID is 0, the Name setter gives it a new ID. ClearID puts the counter back to
 * 1000.
 */
using System.Runtime.CompilerServices;

using System.ComponentModel;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// 単位面積あたりの人体発熱量グリッド用データクラス
    /// </summary>
    public class HumanCalorificValueDc : HumanCalorificValue, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 1000, so the first NewID after a reset returns 1001.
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
            // The increment and the store happen in one expression, so MaxID 1000 returns 1001 and
            // leaves the counter at 1001.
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
                // Returning early when the ID is unchanged avoids writing to base and touching the
                // counter.
                if (this.ID == value)
                { 
                    return; 
                }
                base.ID = value;
                // The counter follows the largest ID seen. Loading a row with ID 1050 sets MaxID
                // to 1050, so the next NewID gives 1051 and no loaded ID is handed out again.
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
                    // This assignment goes back through the ID setter; NewID has already stored
                    // the value, so MaxID is left as it is.
                    this.ID =NewID();
                }
            }
        }

        [DataMember]
        public override decimal? PeopleDensity
        {
            get { return base.PeopleDensity; }
            set 
            {
                // The value is passed through ValidateDecimal before the comparison, so the
                // no-change check compares the value that would actually be stored.
                value = PresentationUtility.ValidateDecimal(value, 0m, 9.99m, 2);
                if (this.PeopleDensity == value) { return; }
                base.PeopleDensity = value;
            }
        }

        [DataMember]
        public override decimal? SH
        {
            get { return base.SH; }
            // SH and LH have no equality check, so every assignment writes the validated value to
            // base.
            set { base.SH = PresentationUtility.ValidateDecimal(value, 0m, 999m, 0); }
        }

        [DataMember]
        public override decimal? LH
        {
            get { return base.LH; }
            set { base.LH = PresentationUtility.ValidateDecimal(value, 0m, 999m, 0); }
        }

    }
}
