/*
 * A data-binding wrapper over the HumanCalorificValue entity: its setters run incoming values
 * through PresentationUtility checks before storing them in the base entity. IDs come from a
 * static counter that this class alone shares. Naming a row that has no ID gives it a new ID.
 * Loaded IDs push the counter up, so later new IDs come after them. People density and people
 * count exclude each other: storing a new value in one clears the other.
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
    public class HumanCalorificValueDc : Belnedex.Brarerex.AcLoad7.Model.Entity.HumanCalorificValue, INotifyPropertyChanged
    {
        /// <summary>
        /// The highest ID seen or issued by any instance of this class. It starts at 1000, so the
        /// first NewID returns 1001.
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
            // The increment and the assignment happen in one expression, so the returned value is
            // also the new MaxID. Two calls in a row from 1000 give 1001 and then 1002.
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
                    // An assigned ID above the counter raises it. After a load sets ID 1005 while
                    // MaxID is 1000, the next NewID returns 1006 rather than a duplicate.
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
                // Going from blank to another blank value, such as null to "  ", counts as no
                // change and skips the name check.
                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                //重複を許可しているのでContains((x => x == value(name)))は動かないようにする
                if (!PresentationUtility.CheckNullName("室名", base.Name, value, true)) return;

                base.Name = value;
                // The ID is issued only on the first non-blank name, while ID is still 0. Renaming
                // later keeps the ID.
                if (!string.IsNullOrWhiteSpace(base.Name) && base.ID == 0) base.ID = NewID();
            }
        }


        [DataMember]
        public override decimal? PeopleDensity
        {
            get { return base.PeopleDensity; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, decimal.Zero, 9.99m, 2);
                // The value is compared after validation, so input that normalises to the stored
                // density changes nothing and leaves PeopleCount in place.
                if (base.PeopleDensity == value) return;

                base.PeopleDensity = value;
                // Written through base so the PeopleCount override does not run and clear the
                // density in return.
                base.PeopleCount = null;
            }
        }


        [DataMember]
        public override decimal? PeopleCount
        {
            get { return base.PeopleCount; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, decimal.Zero, 99999m, 0);
                if (base.PeopleCount == value) return;

                base.PeopleCount = value;
                // Mirrors the density setter: a real change to the count discards the density, so
                // only the last one entered is kept.
                base.PeopleDensity = null;
            }
        }


        [DataMember]
        public override decimal? SH
        {
            get { return base.SH; }
            // Validated with the arguments 0, 999 and 0 each time, with no equality check first.
            set { base.SH = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999, 0); }
        }


        [DataMember]
        public override decimal? LH
        {
            get { return base.LH; }
            set { base.LH = PresentationUtility.ValidateDecimal(value, decimal.Zero, 999, 0); }
        }
    }
}
