/*
 * Data context for one eave/louver symbol row, built over the WindowRoof entity, whose overrides
 * check input and keep the UI-side values in step with RoofType. The static GlassStructure.DoCheck
 * flag turns the checks, warning dialogs and UI syncing on or off. While it is off, values are
 * stored as given. RoofType, RoofDispType and SelectedSizeImage feed one another, and each setter
 * returns early on an equal value so the loop stops. Each size dimension has a *Back copy that
 * keeps the last entry made while that dimension applied, so changing the type blanks unused sizes
 * and restores them when the type returns. IDs and names go through GlassStructure statics.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ひさし･ルーバー記号データコンテキスト
    /// </summary>
    public class WindowRoofSymbolNameDc : Belnedex.Brarerex.AcLoad7.Model.Entity.WindowRoof, INotifyPropertyChanged
    {
        /// <summary>
        /// Built lazily by the SizeImageItemsSource getter, with one item per WindowRoofType value.
        /// </summary>
        private ObservableCollection<EnumValueNameDc<WindowRoofType>> sizeImageItemsSource;
        /// <summary>
        /// The type chosen in the image picker; SelectedSizeImage reads and writes it, separately
        /// from base.RoofType.
        /// </summary>
        private WindowRoofType sizeImage;
        private string _selectedImageName;
        /// <summary>
        /// Stays null until a valid type is first set. After that, the RoofDispType setter refuses
        /// null.
        /// </summary>
        private int? roofDispType;
        /// <summary>
        /// Starts empty so that RoofDispImage yields null until a type has set an image path.
        /// </summary>
        private string roofImage = "";
        /// <summary>
        /// プロパティーの値が変更された時に呼ばれるイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// プロパティーの値変更通知
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        private void notifyPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Set by RoofDispType: "ひさし" when IsWindowRoof holds for the new type, otherwise
        /// "Louver_16x".
        /// </summary>
        public string SelectedImageName
        {
            get { return _selectedImageName; }
            set
            {
                if (_selectedImageName != value)
                {
                    _selectedImageName = value;
                    notifyPropertyChanged("SelectedImageName");
                }
            }
        }

        /// <summary>
        /// 部材記号
        /// </summary>
        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            // Keeps GlassStructure.MaxWindowRoofID at or above every ID assigned here. For
            // example, with max 4, setting 7 raises it to 7, while setting 2 leaves it at 4. This
            // setter raises no notification.
            set
            {
                if (base.ID == value)
                {
                    return;
                }
                base.ID = value;
                if (GlassStructure.MaxWindowRoofID < base.ID)
                {
                    GlassStructure.MaxWindowRoofID = value;
                   
                }
            }
        }

        /// <summary>
        /// 記号
        /// </summary>
        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            // When DoCheck is on, the new name is refused, leaving base.Name unchanged and raising
            // nothing, if CheckNullName rejects it, if both old and new are blank, or if
            // IsNameExists reports it. When DoCheck is off, the value is stored with none of these
            // steps.
            set
            {
                if (base.Name == value)
                {
                    return;
                }
                if (GlassStructure.DoCheck)
                {
                    if (!PresentationUtility.CheckNullName("記号", base.Name, value))
                    {
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value))
                    {
                        return;
                    }
                    if (GlassStructure.IsNameExists(Belnedex.CommonEntity.Building.ComponentTypes.None, value))
                    {
                        return;
                    }
                    // base.Name still holds the old value here, so this tests whether the row was
                    // blank before. The type reset therefore runs only on the first name entered.
                    if (string.IsNullOrWhiteSpace(base.Name))
                    {
                        initializeAfterNameInput();
                    }
                    // ID is assigned through this.ID rather than base.ID so that the override also
                    // raises MaxWindowRoofID. Rows that already have an ID keep it when renamed.
                    if (!string.IsNullOrWhiteSpace(value) && base.ID == 0)
                    {
                        this.ID = GlassStructure.GetNewWindowRoofID();
                    }
                }

                base.Name = value;
                notifyPropertyChanged();

            }
        }

        /// <summary>
        /// 形式
        /// </summary>
        [IgnoreDataMember]
        public int? RoofDispType
        {
            get { return roofDispType; }
            // The value is ignored if it would go from a value back to null, if it is equal to the
            // current value, or if it is not a valid WindowRoofType.
            set
            {
                if (roofDispType != null && value == null)
                {
                    return;
                }
                if (roofDispType == value)
                {
                    return;
                }
                if (!EnumHelper.IsValidEnumValue<WindowRoofType>(ConvertUtility.ToInt(value)))
                {
                    return;
                }

                // The display value is stored even when DoCheck is off. In that case RoofType, the
                // picker and the image name are not touched.
                roofDispType = value;

                if (GlassStructure.DoCheck)
                {
                    // RoofType's setter calls back into RoofDispType only when the two differ.
                    // Since roofDispType was already set above, that call ends at the equality
                    // check instead of looping.
                    RoofType = (WindowRoofType)value.Value;
                    var newVal = new EnumValueNameDc<WindowRoofType>() { Value = (WindowRoofType)value.Value };
                    SelectedSizeImage = newVal;
                    // IsWindowRoof is read after RoofType has been updated, so it reflects the new
                    // type.
                    SelectedImageName = IsWindowRoof ? "ひさし" : "Louver_16x";
                    notifyPropertyChanged();
                }
            }
        }

        [DataMember]
        public override WindowRoofType RoofType {
            get {
                return base.RoofType;
            }
            // Whatever DoCheck is, the stored type and RoofDispType are kept in step. Only with
            // DoCheck on does it notify, reload the image and swap the size values.
            set
            {
                if (base.RoofType == value)
                {
                    return;
                }
                
                base.RoofType = value;
                // This reaches RoofDispType only when it differs, for example on the first type
                // set or a change made from the picker. That setter sees RoofType already equal
                // and returns without recursing.
                if (RoofDispType == null || (int)value != RoofDispType.Value)
                {
                    RoofDispType = (int)value;
                }

                if (GlassStructure.DoCheck)
                {
                    notifyPropertyChanged();
                    // RoofImage's own setter notifies RoofDispImage, and the line after this one
                    // notifies RoofImage itself.
                    RoofImage = PresentationUtility.GetInputWindowRoofImageFullPath(value);
                    notifyPropertyChanged("RoofImage");

                    // Each size is either restored from its *Back copy or blanked, depending on
                    // whether the new type uses it. The setters update *Back only when the size
                    // applies, so blanking never erases the saved entry. For example, bd1 = 300,
                    // then a type without bd1 gives Bd1 null with Bd1Back still 300, and switching
                    // back restores 300.
                    Bd1 = IsSize(WindowRoofSizeType.bd1) ? Bd1Back : null;
                    BOfSmall = IsSize(WindowRoofSizeType.b) ? BOfSmallBack : null;
                    Bd2 = IsSize(WindowRoofSizeType.bd2) ? Bd2Back : null;
                    // HofLarge, Hd and HofSmall are assigned in this order. Each setter checks h +
                    // h' against H using the values the other two hold at that moment.
                    HofLarge = IsSize(WindowRoofSizeType.H) ? HofLargeBack : null;
                    Hd = IsSize(WindowRoofSizeType.hd) ? HdBack : null;
                    HofSmall = IsSize(WindowRoofSizeType.h2) ? HofSmallBack : null;
                    V1 = IsSize(WindowRoofSizeType.v1) ? V1Back : null;
                    V2 = IsSize(WindowRoofSizeType.v2) ? V2Back : null;
                    W = IsSize(WindowRoofSizeType.w) ? WBack : null;
                    WLouver = IsSize(WindowRoofSizeType.wLouver) ? WLouverBack : null;
                    DLouver = IsSize(WindowRoofSizeType.dLouver) ? DLouverBack : null;
                    LLouver = IsSize(WindowRoofSizeType.lLouver) ? LLouverBack : null;


                }
                
            }
        }

        [System.Web.Script.Serialization.ScriptIgnore]
        [IgnoreDataMember]
        public ObservableCollection<EnumValueNameDc<WindowRoofType>> SizeImageItemsSource
        {
            // The list is built on the first read, with one item per value that Enum.GetValues
            // returns. After that the same collection is returned until the setter replaces it.
            get {
                if (sizeImageItemsSource == null)
                {
                    sizeImageItemsSource = new ObservableCollection<EnumValueNameDc<WindowRoofType>>();
                    var vals = Enum.GetValues(typeof(WindowRoofType));
                    foreach (WindowRoofType val in vals)
                    {
                        sizeImageItemsSource.Add(
                            new EnumValueNameDc<Model.WindowRoofType>() { Value = val });
                    }
                }
                return sizeImageItemsSource;
            }
            set
            {
                if (value != sizeImageItemsSource)
                {
                    sizeImageItemsSource = value;
                    notifyPropertyChanged();
                }
            }
        }
        public EnumValueNameDc<WindowRoofType> SelectedSizeImage
        {
            get
            {
                // The item is looked up by Value, so the getter returns null if a replaced list
                // has no item for sizeImage.
                return SizeImageItemsSource.FirstOrDefault(x => x.Value == sizeImage);
            }
            set
            {
                // Items are compared by Value, not by reference. That lets callers pass a fresh
                // EnumValueNameDc, as RoofDispType and initializeAfterNameInput do. A null value
                // is ignored.
                if (value == null || sizeImage == value.Value)
                {
                    return;
                }
                sizeImage = value.Value;
                // A choice in the picker becomes the row's type. From there the RoofType setter
                // carries it on to RoofDispType.
                RoofType = value.Value;
               
                notifyPropertyChanged("SelectedSizeImage");
            }
        }


        [IgnoreDataMember]
        public string RoofImage
        {
            get
            {
                return roofImage;
            }
            // The setter has no equality check. It notifies RoofDispImage so that the bound image
            // is rebuilt from the new path.
            set
            {
                roofImage = value;
                notifyPropertyChanged("RoofDispImage");
            }
        }


        [System.Web.Script.Serialization.ScriptIgnore]
        [IgnoreDataMember]
        public ImageSource RoofDispImage
        {
            get
            {
                // The ImageSource is converted from the path string on every read and is not
                // cached. A blank path gives null.
                System.Windows.Media.ImageSourceConverter converter = new System.Windows.Media.ImageSourceConverter();
                if (!string.IsNullOrWhiteSpace(RoofImage))
                {
                    return converter.ConvertFromString(RoofImage) as ImageSource;
                }
                else
                {
                    return null;
                }
            }
            set
            {
            }
        }


        /// <summary>
        /// Bd1
        /// </summary>
        [DataMember]
        public override decimal? Bd1
        {
            get
            {
                return base.Bd1;
            }
            // The value passes through ValidateDecimal with bounds 0 and 9999999 before it is
            // stored. Bd1Back is copied only when bd1 applies to the current RoofType, so the null
            // written during a type switch leaves the saved entry intact.
            set
            {
                base.Bd1 = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.bd1))
                {
                    Bd1Back = base.Bd1;
                }
            }
        }

        /// <summary>
        /// B' of hd
        /// </summary>
        [DataMember]
        public override decimal? BOfSmall
        {
            get
            {
                return base.BOfSmall;
            }
            set
            {
                // Same pattern as Bd1: the checked value is stored, and BOfSmallBack is updated
                // only while b applies.
                base.BOfSmall = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.b))
                {
                    BOfSmallBack = base.BOfSmall;
                }
            }
        }

        /// <summary>
        /// Bd2
        /// </summary>
        [DataMember]
        public override decimal? Bd2
        {
            get
            {
                return base.Bd2;
            }
            set
            {
                // Bd2Back follows the stored value only while bd2 applies to the current type.
                base.Bd2 = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.bd2))
                {
                    Bd2Back = base.Bd2;
                }
            }
        }

        /// <summary>
        /// H of hd
        /// </summary>
        [DataMember]
        public override decimal? HofLarge
        {
            get
            {
                return base.HofLarge;
            }
            set
            {
                // The checked value is compared with the current one. Assigning an equal value
                // returns before the check, so no warning dialog appears.
                value = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (HofLarge == value)
                {
                    return;
                }
                if (GlassStructure.DoCheck)
                {
                    // Unlike Hd and HofSmall, a null H is checked too, and it counts as 0.
                    // Clearing H is therefore refused while h + h' is above 0.
                    if (IsSize(WindowRoofSizeType.H)
                        && !checkOverH(value, this.Hd, this.HofSmall))
                    {
                        return;
                    }
                }

                base.HofLarge = value;

                if (IsSize(WindowRoofSizeType.H))
                {
                    HofLargeBack = base.HofLarge;
                }
            }
        }

        /// <summary>
        /// hd
        /// </summary>
        [DataMember]
        public override decimal? Hd
        {
            get
            {
                return base.Hd;
            }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (Hd == value)
                {
                    return;
                }

                if (GlassStructure.DoCheck)
                {
                    // A null hd skips the check, so clearing hd is always accepted.
                    if (value.HasValue && IsSize(WindowRoofSizeType.hd)
                        && !checkOverH(this.HofLarge, value, this.HofSmall))
                    {
                        return;
                    }
                }

                base.Hd = value;
                if (IsSize(WindowRoofSizeType.hd))
                {
                    HdBack = base.Hd;
                }
            }
        }

        /// <summary>
        /// H' of hd
        /// </summary>
        [DataMember]
        public override decimal? HofSmall
        {
            get
            {
                return base.HofSmall;
            }
            set
            {
                value = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                // A null h' skips the check below, so clearing it is always accepted. Only a value
                // that fails the check leaves base.HofSmall unchanged.
                if (value == base.HofSmall)
                {
                    return;
                }
                if (GlassStructure.DoCheck)
                {
                    if (value.HasValue
                        && IsSize(WindowRoofSizeType.h2)
                        && !checkOverH(this.HofLarge, this.Hd, value))
                    {
                        return;
                    }
                }

                base.HofSmall = value;
                if (IsSize(WindowRoofSizeType.h2))
                {
                    HofSmallBack = base.HofSmall;
                }
            }
        }

        /// <summary>
        /// V1
        /// </summary>
        [DataMember]
        public override decimal? V1
        {
            get
            {
                return base.V1;
            }
            set
            {
                // No range dependency like the H check applies to V1. Only ValidateDecimal runs,
                // followed by the *Back copy while v1 applies.
                base.V1 = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.v1))
                {
                    V1Back = base.V1;
                }
            }
        }
        /// <summary>
        /// V2
        /// </summary>
        [DataMember]
        public override decimal? V2
        {
            get
            {
                return base.V2;
            }
            set
            {
                base.V2 = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.v2))
                {
                    V2Back = base.V2;
                }
            }
        }

        /// <summary>
        /// W
        /// </summary>
        [DataMember]
        public override decimal? W
        {
            get
            {
                return base.W;
            }
            set
            {
                // W, WLouver, DLouver and LLouver follow the same store-then-back-up pattern with
                // the same bounds. None of them raises change notification.
                base.W = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.w))
                {
                    WBack = base.W;
                }
            }
        }
        /// <summary>
        /// Wl
        /// </summary>         
        [DataMember]
        public override decimal? WLouver
        {
            get
            {
                return base.WLouver;
            }
            set
            {
                base.WLouver = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.wLouver))
                {
                    WLouverBack = base.WLouver;
                }
            }
        }
        /// <summary>
        /// Dl
        /// </summary>
        [DataMember]
        public override decimal? DLouver
        {
            get
            {
                return base.DLouver;
            }
            set
            {
                base.DLouver = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.dLouver))
                {
                    DLouverBack = base.DLouver;
                }
            }
        }

        /// <summary>
        /// Ll
        /// </summary>
        [DataMember]
        public override decimal? LLouver
        {
            get
            {
                return base.LLouver;
            }
            set
            {
                base.LLouver = PresentationUtility.ValidateDecimal(value, 0, 9999999);
                if (IsSize(WindowRoofSizeType.lLouver))
                {
                    LLouverBack = base.LLouver;
                }
            }
        }

        /// <summary>
        /// 直接形状係数フラグ
        /// </summary>
        [DataMember]
        public override bool DirectInputSG
        {
            get
            {
                return base.DirectInputSG;
            }
            set
            {
                // An equal value returns early. Otherwise the value is stored and notified,
                // whether or not DoCheck is on.
                if (base.DirectInputSG == value)
                {
                    return;
                }
                base.DirectInputSG = value;
                notifyPropertyChanged();
            }
        }

        /// <summary>
        /// 形状係数0.9未満
        /// </summary>
        [DataMember]
        public override decimal? SGAt09
        {
            get
            {

                return base.SGAt09;
            }
            set
            {
                // This uses ValidateDecimal with the arguments 0, 1 and 2, not the 0 to 9999999
                // bounds used for sizes. It keeps no *Back copy and raises no notification; the
                // other SGAt setters work the same way.
                base.SGAt09 = PresentationUtility.ValidateDecimal(value, 0, 1, 2);
            }
        }
        /// <summary>
        /// 形状係数0.9以上1.2未満
        /// </summary>
        [DataMember]
        public override decimal? SGAt12
        {
            get
            {
                return base.SGAt12;
            }
            set
            {
                base.SGAt12 = PresentationUtility.ValidateDecimal(value, 0, 1, 2);
            }
        }
        /// <summary>
        /// 形状係数1.2以上1.4未満
        /// </summary>
        [DataMember]
        public override decimal? SGAt14
        {
            get
            {
                return base.SGAt14;
            }
            set
            {
                base.SGAt14 = PresentationUtility.ValidateDecimal(value, 0, 1, 2);
            }
        }
        /// <summary>
        /// 形状係数1.4以上1.6未満
        /// </summary>
        [DataMember]
        public override decimal? SGAt16
        {
            get
            {
                return base.SGAt16;
            }
            set
            {
                base.SGAt16 = PresentationUtility.ValidateDecimal(value, 0, 1, 2);
            }
        }

        #region サイズの一時保持変数

        /// <summary>
        /// Bd1
        /// </summary>
        [IgnoreDataMember]
        public decimal? Bd1Back { get; set; }
        /// <summary>
        /// B' of hd
        /// </summary>
        [IgnoreDataMember]
        public decimal? BOfSmallBack { get; set; }
        /// <summary>
        /// Bd2
        /// </summary>
        [IgnoreDataMember]
        public decimal? Bd2Back { get; set; }
        /// <summary>
        /// H of hd
        /// </summary>
        [IgnoreDataMember]
        public decimal? HofLargeBack { get; set; }
        /// <summary>
        /// hd
        /// </summary>
        [IgnoreDataMember]
        public decimal? HdBack { get; set; }
        /// <summary>
        /// H' of hd
        /// </summary>
        [IgnoreDataMember]
        public decimal? HofSmallBack { get; set; }
        /// <summary>
        /// V1
        /// </summary>
        [IgnoreDataMember]
        public decimal? V1Back { get; set; }
        /// <summary>
        /// V2
        /// </summary>
        [IgnoreDataMember]
        public decimal? V2Back { get; set; }
        /// <summary>
        /// W
        /// </summary>
        [IgnoreDataMember]
        public decimal? WBack { get; set; }
        /// <summary>
        /// Wl
        /// </summary>
        [IgnoreDataMember]
        public decimal? WLouverBack { get; set; }
        /// <summary>
        /// Dl
        /// </summary>
        [IgnoreDataMember]
        public decimal? DLouverBack { get; set; }
        /// <summary>
        /// Ll
        /// </summary>
        [IgnoreDataMember]
        public decimal? LLouverBack { get; set; }

        #endregion
        #region methods
        /// <summary>
        /// Skipped while the main window manager's status has DataLoadingCore (set while a document
        /// is copied into the page data), so loading a file does not reset the loaded type and
        /// flags. Otherwise the type goes back to None with direct input off.
        /// </summary>
        private void initializeAfterNameInput()
        {
            if (WindowManager.Get().Status.HasFlag(WindowStatus.DataLoadingCore))
            {
                return;
            }
            // DirectInputSG is cleared first. RoofType then goes to None through its setter, which
            // syncs RoofDispType and, with DoCheck on, blanks sizes according to None.
            DirectInputSG = false;
            RoofType = WindowRoofType.None;

            var newVal = new EnumValueNameDc<WindowRoofType>() { Value = WindowRoofType.None };
            // The picker is set explicitly because RoofType's setter reaches SelectedSizeImage
            // only through a RoofDispType change.
            SelectedSizeImage = newVal;
            
        }

        /// <summary>
        /// H,hd, h' の値が正常かどうかをチェックする
        /// </summary>
        /// <param name="hofLarge"></param>
        /// <param name="hd"></param>
        /// <param name="hofSmall"></param>
        /// <returns></returns>
        private bool checkOverH(decimal? hofLarge, decimal? hd, decimal? hofSmall)
        {
            // Null values count as 0, and equality passes. For example, H 1000, h 600 and h' 400
            // pass, while h' 401 fails. On failure a modal warning titled with Constant.AppTitle
            // is shown, and false makes the calling setter drop the value.
            if (hd.GetValueOrDefault() + hofSmall.GetValueOrDefault() > hofLarge.GetValueOrDefault())
            {
                MessageBox.Show("h ＋ h' が H を超えています。変更してください。", Constant.AppTitle,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        #endregion
    }

}
