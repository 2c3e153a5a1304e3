/*
 * Adds change tracking and display helpers to a material entity for an editing screen. Each
 * override of ID, Name, Lambda, Gamma, FileName and Note returns early when the new value equals
 * the stored one, so only real edits reach the base entity. The Name, Lambda, Gamma, FileName and
 * Note setters set IsChanged. ID keeps DispID in sync, and Name and FileName refresh MaterialIcon.
 */
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// Property-change events are raised only for DispID, Lambda, Gamma and FileName. Name, Note,
    /// ID and MaterialIcon changes notify nobody directly.
    /// </summary>
    internal class AddMaterialDc : Material, INotifyPropertyChanged
    {
        #region 社内繁雑欠陥対応
        private bool isChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // イベントハンドラがnullでない(なにかしらハンドラが登録されている)場合にハンドラを呼び出す  
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Nothing in this class clears the flag, so it stays true until outside code resets it.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; }
        }
        private string dispID = "";
        public string DispID
        {
            get { return dispID; }
            set
            {
                this.dispID = value;
                notifyPropertyChanged();
            }
        }
        public override int ID { 
            get { return base.ID; }
            set
            {
                if (base.ID == value) return;
                base.ID = value;
                // Zero shows as blank: ID 0 gives DispID "", and ID 12 gives "12". Because DispID
                // raises the event, the notification for an ID change comes through here.
                this.DispID = (value == 0 ? "" : value.ToString() );
            }
        }
        public int LastID { get; set; }
        /// <summary>
        /// 繁雑欠陥-01 材料アイコンをModelに持たせる
        /// </summary>
        [ScriptIgnore, IgnoreDataMember]
        public BitmapImage MaterialIcon { get; set; }
        public override string Name {
            get { return base.Name; }
            set
            {
                if (base.Name == value) return;
                // Changing one blank value to another, such as null to "  ", is not counted as an
                // edit.
                if (String.IsNullOrWhiteSpace(base.Name) && String.IsNullOrWhiteSpace(value)) return;
                this.IsChanged = true;
                // Nothing is stored if this check fails, but IsChanged has already been set on the
                // line above.
                if (!PresentationUtility.CheckNullName("材料名", base.Name, value, true)) return;
                base.Name = value;
                // The icon is looked up from FileName, not from Name.
                setMaterialIcon();
            }
        }
        public override decimal? Lambda {
            get { return base.Lambda; }
            set
            {
                // The value is passed through the 0 to 9999.999, 3-place check first, and the
                // equality test compares the checked value. If it comes back equal to the stored
                // value, nothing is marked or raised.
                value = PresentationUtility.ValidateDecimal(value, 0m, 9999.999m, 3);
                if (base.Lambda == value) return;
                this.IsChanged = true;
                base.Lambda = value;
                notifyPropertyChanged();
            }
        }
        public override decimal? Gamma {
            get { return base.Gamma; }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, 0m, 9999.999m, 3);
                if (base.Gamma == value) return;
                this.IsChanged = true;
                base.Gamma = value;
                notifyPropertyChanged();
            }
        }
        public override string FileName {
            get { return base.FileName; }
            set
            {
                if (base.FileName == value) return;
                this.IsChanged = true;
                base.FileName = value;
                // The icon is refreshed after the base value is stored, because setMaterialIcon
                // reads this.FileName.
                setMaterialIcon();
                notifyPropertyChanged();
            }
        }
        public override string Note {
            get { return base.Note; }
            set
            {
                if (base.Note == value) return;
                this.IsChanged = true;
                base.Note = value;
            }
        }
        private void setMaterialIcon()
        {
            this.MaterialIcon = PresentationUtility.GetMaterialIcon(this.FileName);
        }
        #endregion
    }
}
