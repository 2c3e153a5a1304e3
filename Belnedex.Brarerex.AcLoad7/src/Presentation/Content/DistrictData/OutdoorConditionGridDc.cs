/*
 * Wraps one row of the outdoor design condition table so a bound grid sees each edit. Every
 * overridden property reads and writes the inherited OutdoorCondition storage, and its setter
 * stores a new value and then raises PropertyChanged through NotifyPropertyChanged. Each setter
 * first compares the old and new values and returns early when they are equal, so writing the same
 * value again raises no event. All setters follow the same three steps in the same order. The
 * event name comes from CallerMemberName, so no setter passes a string.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// 設計用屋外条件の表の1行（値の変更を表示へ通知する）
    /// </summary>
    public class OutdoorConditionGridDc : OutdoorCondition, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only after a stored value has actually changed. It stays null until a binding or
        /// other listener subscribes, which is why it is invoked with ?.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters call this without an argument, so CallerMemberName fills in the calling
        /// property's name, for example "SummerDBAt12" from that property's setter; renaming a
        /// property therefore renames its notification with it.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call means a row with no subscribers can still be edited
            // without error.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            set
            {
                // The static Equals compares the two ints by value, so writing the same ID again
                // returns here and raises no event, which keeps bound views from refreshing on
                // writes that change nothing.
                if (Equals(base.ID, value)) return;
                // The base value is stored before notifying so that a listener reading ID from
                // inside its handler gets the new value, not the old one.
                base.ID = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override int ViewOrder
        {
            get { return base.ViewOrder; }
            set
            {
                // Changing ViewOrder only stores the number and notifies; nothing here re-sorts
                // the row.
                if (Equals(base.ViewOrder, value)) return;
                base.ViewOrder = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // For strings Equals compares contents, so retyping the same text raises nothing,
                // while null and an empty string count as different values and switching between
                // them does raise the event.
                if (Equals(base.Name, value)) return;
                base.Name = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerDBMaxOfDay
        {
            get { return base.SummerDBMaxOfDay; }
            set
            {
                // For decimal? values, Equals treats two nulls as equal and a null against a
                // number as different. Two numbers compare by value, so 25.0 written over 25
                // counts as unchanged: it is not stored, and the old scale is kept.
                if (Equals(base.SummerDBMaxOfDay, value)) return;
                base.SummerDBMaxOfDay = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerDBAt09
        {
            get { return base.SummerDBAt09; }
            set
            {
                // Each hourly reading (09, 12, 14, 16) is its own property, so an edit to one
                // reading notifies only with that property's name.
                if (Equals(base.SummerDBAt09, value)) return;
                base.SummerDBAt09 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerDBAt12
        {
            get { return base.SummerDBAt12; }
            set
            {
                if (Equals(base.SummerDBAt12, value)) return;
                base.SummerDBAt12 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerDBAt14
        {
            get { return base.SummerDBAt14; }
            set
            {
                if (Equals(base.SummerDBAt14, value)) return;
                base.SummerDBAt14 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerDBAt16
        {
            get { return base.SummerDBAt16; }
            set
            {
                if (Equals(base.SummerDBAt16, value)) return;
                base.SummerDBAt16 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerXAt09
        {
            get { return base.SummerXAt09; }
            set
            {
                if (Equals(base.SummerXAt09, value)) return;
                base.SummerXAt09 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerXAt12
        {
            get { return base.SummerXAt12; }
            set
            {
                if (Equals(base.SummerXAt12, value)) return;
                base.SummerXAt12 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerXAt14
        {
            get { return base.SummerXAt14; }
            set
            {
                if (Equals(base.SummerXAt14, value)) return;
                base.SummerXAt14 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerXAt16
        {
            get { return base.SummerXAt16; }
            set
            {
                if (Equals(base.SummerXAt16, value)) return;
                base.SummerXAt16 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerRHAt09
        {
            get { return base.SummerRHAt09; }
            set
            {
                // Clearing a cell to null over a stored number is a change and is stored and
                // notified; writing null over null is not.
                if (Equals(base.SummerRHAt09, value)) return;
                base.SummerRHAt09 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerRHAt12
        {
            get { return base.SummerRHAt12; }
            set
            {
                if (Equals(base.SummerRHAt12, value)) return;
                base.SummerRHAt12 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerRHAt14
        {
            get { return base.SummerRHAt14; }
            set
            {
                if (Equals(base.SummerRHAt14, value)) return;
                base.SummerRHAt14 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerRHAt16
        {
            get { return base.SummerRHAt16; }
            set
            {
                if (Equals(base.SummerRHAt16, value)) return;
                base.SummerRHAt16 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerHAt09
        {
            get { return base.SummerHAt09; }
            set
            {
                if (Equals(base.SummerHAt09, value)) return;
                base.SummerHAt09 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerHAt12
        {
            get { return base.SummerHAt12; }
            set
            {
                if (Equals(base.SummerHAt12, value)) return;
                base.SummerHAt12 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerHAt14
        {
            get { return base.SummerHAt14; }
            set
            {
                if (Equals(base.SummerHAt14, value)) return;
                base.SummerHAt14 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerHAt16
        {
            get { return base.SummerHAt16; }
            set
            {
                if (Equals(base.SummerHAt16, value)) return;
                base.SummerHAt16 = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string SummerMostWindDirection
        {
            get { return base.SummerMostWindDirection; }
            set
            {
                // Wind direction is held as a string, so the comparison is exact and
                // case-sensitive: a value that differs only in letter case is stored and notified.
                if (Equals(base.SummerMostWindDirection, value)) return;
                base.SummerMostWindDirection = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterDBMaxOfDay
        {
            get { return base.WinterDBMaxOfDay; }
            set
            {
                // A write to any winter field notifies only that field; no setter here touches or
                // notifies another property.
                if (Equals(base.WinterDBMaxOfDay, value)) return;
                base.WinterDBMaxOfDay = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterX
        {
            get { return base.WinterX; }
            set
            {
                if (Equals(base.WinterX, value)) return;
                base.WinterX = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterRH
        {
            get { return base.WinterRH; }
            set
            {
                if (Equals(base.WinterRH, value)) return;
                base.WinterRH = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterH
        {
            get { return base.WinterH; }
            set
            {
                if (Equals(base.WinterH, value)) return;
                base.WinterH = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterDBNight
        {
            get { return base.WinterDBNight; }
            set
            {
                // The night values are separate properties from the daytime winter ones, so
                // editing one never changes or notifies the other.
                if (Equals(base.WinterDBNight, value)) return;
                base.WinterDBNight = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterXNight
        {
            get { return base.WinterXNight; }
            set
            {
                if (Equals(base.WinterXNight, value)) return;
                base.WinterXNight = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterRHNight
        {
            get { return base.WinterRHNight; }
            set
            {
                if (Equals(base.WinterRHNight, value)) return;
                base.WinterRHNight = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterHNight
        {
            get { return base.WinterHNight; }
            set
            {
                if (Equals(base.WinterHNight, value)) return;
                base.WinterHNight = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string WinterMostWindDirection
        {
            get { return base.WinterMostWindDirection; }
            set
            {
                if (Equals(base.WinterMostWindDirection, value)) return;
                base.WinterMostWindDirection = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Note
        {
            get { return base.Note; }
            set
            {
                // Note follows the same rule as Name: a case-sensitive content comparison in which
                // null and empty text are different values.
                if (Equals(base.Note, value)) return;
                base.Note = value;
                NotifyPropertyChanged();
            }
        }
    }
}
