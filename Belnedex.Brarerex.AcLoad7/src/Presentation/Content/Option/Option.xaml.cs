/*
 * Extends SettingInfo into an editable settings model for the options screen.
 * CurrentDocumentFolder raises PropertyChanged when it changes. The nine structure name-format
 * overrides keep no value of their own; each reads and writes the NameFormat of one row in
 * StructureNameFormatItemsSource, chosen by a RowItem index. The constructor builds that list with
 * one row per RowItem in enum order and fills the folder paths. The list must keep that order and
 * length for the format properties to work.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Option
{
    /// <summary>
    /// The base values stay in SettingInfo; this subclass adds change notification and the
    /// row-backed name formats.
    /// </summary>
    public class Option : SettingInfo, INotifyPropertyChanged
    {
        public override string CurrentDocumentFolder
        {
            get => base.CurrentDocumentFolder; 
            set
            {
                // Notifies only on a real change, so assigning the same folder raises nothing.
                if (base.CurrentDocumentFolder != value)
                {
                    base.CurrentDocumentFolder = value;
                    // CallerMemberName fills in "CurrentDocumentFolder" as the property name.
                    this.notifyPropertyChanged();
                }
            }
        }

        public override string GlassRoofNameFormat
        {
            // Index by the enum value; this only works while row (int)RowItem.X is the row created
            // for X, as the constructor arranges.
            get { return this.StructureNameFormatItemsSource[(int)RowItem.ひさし_ルーバー].NameFormat; }
            set
            {
                // Stores the value in the list row and raises no PropertyChanged of its own.
                this.StructureNameFormatItemsSource[(int)RowItem.ひさし_ルーバー].NameFormat = value;
            }
        }

        public override string GlassNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.窓ガラス].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.窓ガラス].NameFormat = value;
            }
        }

        public override string OuterNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.外壁].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.外壁].NameFormat = value;
            }
        }

        public override string RoofNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.屋根].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.屋根].NameFormat = value;
            }
        }

        public override string PilotiNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.ピロティ床].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.ピロティ床].NameFormat = value;
            }
        }

        public override string InnerNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.内壁].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.内壁].NameFormat = value;
            }
        }

        public override  string CeilingOrFloorNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.天井_床].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.天井_床].NameFormat = value;
            }
        }

        public override  string GroundWallNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.地中壁].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.地中壁].NameFormat = value;
            }
        }

        public override string GroundFloorNameFormat
        {
            get { return this.StructureNameFormatItemsSource[(int)RowItem.土間床].NameFormat; }
            set
            {
                this.StructureNameFormatItemsSource[(int)RowItem.土間床].NameFormat = value;
            }
        }

        /// <summary>
        /// Replacing this list changes where all nine format properties read and write; it needs at
        /// least nine rows in RowItem order.
        /// </summary>
        public List<StructureNameFormatDc> StructureNameFormatItemsSource { get; set; }

        /// <summary>
        /// Starts empty and is overwritten by the constructor with the application's user data
        /// path.
        /// </summary>
        public string UserDataFolder { get; set; } = "";
        public string StructureImageFileFolder { get; set; } = "";

        /// <summary>
        /// Declaration order equals row order, e.g. 外壁 has value 2 and maps to the third row.
        /// </summary>
        private enum RowItem
        {
            ひさし_ルーバー,
            窓ガラス,
            外壁,
            屋根,
            ピロティ床,
            内壁,
            天井_床,
            地中壁,
            土間床,
        }
        public Option():base()
        {
            UserDataFolder = Constant.AppUserDataPath;
            StructureImageFileFolder = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);

            this.StructureNameFormatItemsSource = new List<StructureNameFormatDc>();
            // Enum.GetValues yields the values in ascending order, so each Add lands at index
            // (int)val and the following lines name the row just added.
            foreach (RowItem val in Enum.GetValues(typeof(RowItem)))
            {
                this.StructureNameFormatItemsSource.Add(new StructureNameFormatDc());
                switch (val)
                {
                    // Two rows take their display name from Constant.WallTypeName; the rest use
                    // the enum member's own name, e.g. the 外壁 row is named "外壁".
                    case RowItem.ひさし_ルーバー:
                        this.StructureNameFormatItemsSource[(int)val].StructureName = Constant.WallTypeName(ComponentTypes.遮へい体);
                        break;
                    case RowItem.天井_床:
                        this.StructureNameFormatItemsSource[(int)val].StructureName = Constant.WallTypeName(ComponentTypes.天井_床);
                        break;
                    default:
                        this.StructureNameFormatItemsSource[(int)val].StructureName = Enum.GetName(typeof(RowItem), val);
                        break;
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// One row of the name-format list: the structure's display name and its name format string.
    /// </summary>
    public class StructureNameFormatDc
    {
        public string StructureName { get; set; }
        public string NameFormat { get; set; }
    }
}
