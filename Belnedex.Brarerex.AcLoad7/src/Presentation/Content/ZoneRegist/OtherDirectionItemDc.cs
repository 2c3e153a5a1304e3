/*
 * Checkable list row for one direction. IsChecked drives the FontWeight shown for the row, Name
 * comes from Constant.DirectionTypeName, and CalcDirection holds a marker string that
 * SelectDirectionWindow sets while it builds the rows.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    class OtherDirectionItemDc : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers in this class pass the property name explicitly, so the CallerMemberName default
        /// is not used.
        /// </summary>
        private void notifyPropertyChanged([CallerMemberNameAttribute] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DirectionTypes Direction { get; set; }

        /// <summary>
        /// Starts true, so a row is checked unless its creator sets otherwise.
        /// </summary>
        private bool isChecked = true;
        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                // Assigning the same value returns early, so no change events are raised.
                if(this.isChecked == value){
                    return;
                }
                this.isChecked = value;
                notifyPropertyChanged("IsChecked");
                // FontWeight is computed from IsChecked, so its change is announced too, and a
                // bound FontWeight refreshes along with the check box.
                notifyPropertyChanged("FontWeight");
            }
        }

        public string Name
        {
            get { return Constant.DirectionTypeName(Direction); }
        }

        public FontWeight FontWeight
        {
            get
            {
                if (this.IsChecked)
                {
                    return FontWeights.UltraBold;
                }

                return FontWeights.Normal;
            }
        }

        /// <summary>
        /// Defaults to "－". Direction and CalcDirection raise no PropertyChanged, so changes made
        /// after binding do not reach the view.
        /// </summary>
        public string CalcDirection { get; set; } = "－";
    }
}
