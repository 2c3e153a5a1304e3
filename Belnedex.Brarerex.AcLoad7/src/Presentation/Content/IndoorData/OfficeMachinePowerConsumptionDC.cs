/*
 * A data-binding wrapper over the OfficeMachinePowerConsumption entity. Its setters validate input
 * before storing it in the base entity. IDs come from a static counter that this class alone
 * shares. Naming a row issues its ID, and assigning a loaded ID raises the counter past it.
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
using AlriDex;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    public class OfficeMachinePowerConsumptionDc : Belnedex.Brarerex.AcLoad7.Model.Entity.OfficeMachinePowerConsumption, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 1000 and is reset there by ClearID, so the first ID issued afterwards is 1001.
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
            // Increments the counter and returns the new value as the ID.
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
                    // An assigned ID larger than the counter becomes the new maximum, so later new
                    // IDs follow it.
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
                // Blank-to-blank and unchanged names return early, before CheckNullName is
                // consulted.
                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                //重複を許可しているのでContains((x => x == value(name)))は動かないようにする
                if (!PresentationUtility.CheckNullName("室名", base.Name, value, true)) return;

                base.Name = value;
                // An ID is issued only once, when a row with ID 0 first gets a non-blank name.
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0) base.ID = NewID();
            }
        }


        [DataMember]
        public override decimal? PowerConsumption
        {
            get { return base.PowerConsumption; }
            // Validated with the arguments 0, 999 and 0 on every set, with no equality check
            // first.
            set { base.PowerConsumption = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999, 0); }
        }
    }
}
