/*
 * Holds one window-glass symbol row for the glass structure screen and adds input checks and
 * change notification on top of the StructureInfo values it inherits. Several inputs come in
 * pairs: a nullable field that the UI binds (GlassNo, BlindDispType, SummerKType, WinterKType) and
 * a serialized base property (GlassID, BlindType, SummerGlassKType, WinterGlassKType). Each side
 * writes the other, but only the UI side checks and notifies. The checks run only while the shared
 * static GlassStructure.DoCheck is true; with it off, most setters just store the value. Choosing
 * a glass or a blind type goes through SetGlassValue, which copies name, shading coefficients,
 * note and K values from the glass master in BindManager's document data, or keeps typed values
 * for the user-defined glass "0". SetGlassImage then refreshes the preview.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.WPF;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ガラス記号
    /// </summary>
    public class GlassSymbolNameDc : StructureInfo, INotifyPropertyChanged
    {
        #region 基本情報

        #region 記号ID
        /// <summary>
        /// 記号ID
        /// </summary>
        [DataMember]
        public override int ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                if (base.ID == value) return;
                base.ID = value;
                // Keeps the shared GlassStructure.MaxGlassStructureID at least as large as any ID
                // assigned here, including IDs set while checks are off.
                if (GlassStructure.MaxGlassStructureID < base.ID) GlassStructure.MaxGlassStructureID = value;
            }
        }
        #endregion

        #region 記号
        /// <summary>
        /// 記号
        /// </summary>
        [DataMember]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                if (base.Name == value) return;
                if (GlassStructure.DoCheck)
                {
                    // A false result from CheckNullName rejects the edit, and the old name stays.
                    if (!PresentationUtility.CheckNullName("記号", base.Name, value)) return;

                    //null（未入力）と、whiteSpace（空白）の場合は通過させる
                    if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;

                    //記号名がすでに存在していた場合はアボート
                    if (GlassStructure.IsNameExists(ComponentTypes.窓ガラス, value)) return;

                    // Runs only when a row gets its first real name, and before that name is
                    // stored.
                    if (string.IsNullOrWhiteSpace(base.Name))
                    {
                        //以前の値がnull、またはwhiteSpace（空白）だった場合は
                        //それを初期値から入力値に置き換える操作になるので
                        //デフォルト値を再設定する（ID、日照、日射を）
                        //但し、同時にそれなりの値を代入させている物もあるので、それに干渉しないように入力を有効、無効で区別しておく
                        initializeAfterNameInput();
                    }

                    // ID 0 means no ID yet, so the first non-blank name draws a new ID from
                    // GlassStructure. The ID setter then raises MaxGlassStructureID if needed.
                    if (!string.IsNullOrWhiteSpace(value) && ID == 0)
                    {
                        //記号が空白以外の場合でID指定されていなければID取得
                        ID = GlassStructure.GetNewGlassStructureID();
                    }
                }
                base.Name = value;
                // No argument is passed, so CallerMemberName reports "Name". This also runs when
                // checks are off.
                notifyPropertyChanged();
            }
        }
        #endregion

        #region ガラスの仕様ID
        /// <summary>
        /// ガラスID
        /// </summary>
        private string glassNo;

        /// <summary>
        /// ガラスID
        /// </summary>
        [IgnoreDataMember]
        public string GlassNo
        {
            get
            {
                return glassNo;
            }
            set
            {
                #region 値の変更チェック

                if (glassNo == value) return;
                if (GlassStructure.DoCheck)
                {
                    // Once a glass is chosen, it cannot be cleared back to null while checks are
                    // on.
                    if (glassNo != null && value == null) return;

                    // SetGlassValue runs before glassNo changes because it compares the old
                    // GlassNo and BlindType with the new input to decide what to refresh. It
                    // returns false for a blank number or one not found in the glass master, and
                    // that rejects the edit.
                    if (!SetGlassValue(value, this.BlindType)) return;
                }
                #endregion

                glassNo = value;

                // Written to the base field directly, so the serialized GlassID matches without
                // running its override again.
                base.GlassID = value;

                if (GlassStructure.DoCheck)
                {
                    notifyPropertyChanged("GlassNo");
                    notifyPropertyChanged("GlassID");
                }
                // Runs even with checks off, so the preview also follows values that were set
                // without checks.
                SetGlassImage();
            }
        }


        /// <summary>
        /// ガラスID
        /// </summary>
        [DataMember]
        public override string GlassID
        {
            get
            {
                return base.GlassID;
            }
            set
            {
                if (base.GlassID == value) return;

                // This is the serialized mirror of GlassNo: it does no checks, sends no
                // notification and does not refresh the image.
                base.GlassID = value;
                glassNo = value;
            }
        }
        #endregion

        #region ガラスの仕様
        /// <summary>
        /// ガラスの仕様
        /// </summary>
        [DataMember]
        public override string GlassName
        {
            get
            {
                return base.GlassName;
            }
            set
            {
                if (base.GlassName == value) return;
                if (GlassStructure.DoCheck)
                {
                    // Three cases follow: no glass chosen yet, the user-defined glass "0", or a
                    // glass from the master.
                    if (GlassNo == null)
                    {
                        //初期（未入力）状態で入力値がある場合は「0 ユーザ定義」を表す数字を設定し、値を代入
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // Example: typing a name while no glass is chosen stores the name,
                            // then sets GlassNo to "0". That runs SetGlassValue("0", ...), which
                            // clears both K types to null. A blank name in this case stores
                            // nothing but still notifies GlassName.
                            base.GlassName = value;

                            GlassNo = "0";
                            notifyPropertyChanged("GlassNo");
                        }
                    }
                    else if (GlassNo == "0")
                    {
                        //もうすでに「0 ユーザ定義」だった場合はそのまま代入
                        base.GlassName = value;
                    }
                    else
                    {
                        //マスタにその名前が存在する場合は代入
                        Belnedex.Brarerex.AcLoad7.Model.Entity.Glass findGlass = BindManager.Get().DocData.Glasses.Find(x => x.Name == value);
                        // For a master glass, the name must match a master entry by Name.
                        // Otherwise the edit is dropped with no notification.
                        if (findGlass == null) return;

                        base.GlassName = value;

                        // Changing the name moves GlassNo to that entry's ID, which pulls in its
                        // coefficients, note and K values through SetGlassValue.
                        GlassNo = findGlass.ID.ToString();
                        notifyPropertyChanged("GlassNo");
                    }
                    notifyPropertyChanged("GlassName");
                    return;
                }
                // With checks off, the name is stored without any notification.
                base.GlassName = value;
            }
        }
        #endregion

        #region ブラインドがついているか列挙体
        /// <summary>
        /// ブラインドがついているか列挙体
        /// </summary>
        private Nullable<int> blindDispType;

        /// <summary>
        /// ブラインドがついているか列挙体
        /// </summary>
        [IgnoreDataMember]
        public Nullable<int> BlindDispType
        {
            get
            {
                return blindDispType;
            }
            set
            {
                #region 値の変更チェック
                if (blindDispType == value) return;

                if (GlassStructure.DoCheck)
                {
                    // A blind type that has been chosen cannot be cleared to null.
                    if (blindDispType != null && value == null) return;

                    // A null value is checked as (BlindType)0. With no glass chosen there is
                    // nothing to recompute, so any value passes.
                    if (glassNo != null && !SetGlassValue(glassNo, (BlindType)value.GetValueOrDefault(0))) return;
                }
                #endregion

                blindDispType = value;
                // Goes through the BlindType override. Its mirror step finds blindDispType already
                // equal and leaves it alone.
                BlindType = (BlindType)value.GetValueOrDefault(0);

                if (GlassStructure.DoCheck)
                {
                    notifyPropertyChanged("BlindDispType");
                    notifyPropertyChanged("BlindType");
                }
                SetGlassImage();
            }
        }
        #endregion

        #region ブラインドの有無(表示用)
        /// <summary>
        /// ブラインドの有無(表示用)
        /// </summary>
        [DataMember]
        public override BlindType BlindType
        {
            get
            {
                return base.BlindType;
            }
            set
            {
                if (base.BlindType == value) return;
                base.BlindType = value;
                // Mirror for values set without the UI: it updates the bound field with no checks,
                // no notification and no image refresh.
                if (blindDispType != (Nullable<int>)value) blindDispType = (Nullable<int>)value;
            }
        }
        #endregion

        #region ブラインドなしの場合の遮蔽係数
        /// <summary>
        /// ブラインドなしの場合の遮蔽係数
        /// </summary>
        [DataMember]
        public override Nullable<decimal> BlindSCAsOpen
        {
            get
            {
                return base.BlindSCAsOpen;
            }
            set
            {
                // Every assignment, checked or not, passes through ValidateDecimal with range 0 to
                // 9.99 and 2 decimal places.
                base.BlindSCAsOpen = PresentationUtility.ValidateDecimal(value, 0m, 9.99m, 2);
            }
        }
        #endregion

        #region 遮蔽係数(ブラインドあり)
        /// <summary>
        /// 遮蔽係数(ブラインドあり)
        /// </summary>
        [DataMember]
        public override Nullable<decimal> BlindSCAsClose
        {
            get
            {
                return base.BlindSCAsClose;
            }
            set
            {
                // Same 0 to 9.99, 2-decimal rule as BlindSCAsOpen. SetGlassValue sets this to null
                // when there is no blind.
                base.BlindSCAsClose = PresentationUtility.ValidateDecimal(value, 0m, 9.99m, 2);
            }
        }
        #endregion

        #region ガラスの仕様K値種別・夏
        /// <summary>
        /// ガラスの仕様K値種別・夏
        /// </summary>
        private Nullable<int> summerKType;

        /// <summary>
        /// ガラスの仕様K値種別・夏
        /// </summary>
        [IgnoreDataMember]
        public Nullable<int> SummerKType
        {
            get
            {
                return summerKType;
            }
            set
            {
                #region 値の変更チェック

                if (summerKType == value) return;

                if (GlassStructure.DoCheck)
                {
                    // Clearing the type to null is refused only when a blind is fitted and a type
                    // was already set. Without a blind, it may be cleared.
                    if (BlindType != BlindType.なし && summerKType != null && value == null) return;
                }
                #endregion

                summerKType = value;

                if (GlassStructure.DoCheck)
                {
                    // SummerK is taken from the master glass for the new type. With a null type, a
                    // blank GlassNo, or a GlassNo not found in the master, the typed SummerK is
                    // kept.
                    SummerK = getGlassK(SeasonType.夏期, (BlindExistType?)value);

                    // Written to base directly, because the override would only set summerKType to
                    // the value it already has. With checks off, neither this nor the K lookup
                    // runs, so base.SummerGlassKType keeps its old value.
                    base.SummerGlassKType = (BlindExistType)value.GetValueOrDefault(0);
                    notifyPropertyChanged("SummerGlassKType");
                    notifyPropertyChanged("SummerKType");
                }
            }
        }


        /// <summary>
        /// ガラスの仕様K値種別・夏
        /// </summary>
        [DataMember]
        public override BlindExistType SummerGlassKType
        {
            get
            {
                return base.SummerGlassKType;
            }
            set
            {
                if (base.SummerGlassKType == value) return;

                base.SummerGlassKType = value;
                // Mirror for stored values; nothing is checked, recalculated or notified.
                if (summerKType != (Nullable<int>)value) summerKType = (Nullable<int>)value;
            }
        }

        /// <summary>
        /// ガラスの仕様K値・夏
        /// </summary>
        [DataMember]
        public override Nullable<decimal> SummerK
        {
            get
            {
                return base.SummerK;
            }
            set
            {
                // Stored through ValidateDecimal with range 0 to 999.9 and one decimal place.
                base.SummerK = PresentationUtility.ValidateDecimal(value, 0m, 999.9m, 1);
            }
        }
        #endregion

        #region ガラスの仕様K値種別・冬
        /// <summary>
        /// ガラスの仕様K値種別・冬
        /// </summary>
        private Nullable<int> winterKType;

        /// <summary>
        /// ガラスの仕様K値種別・冬
        /// </summary>
        [IgnoreDataMember]
        public Nullable<int> WinterKType
        {
            get
            {
                return winterKType;
            }
            set
            {
                #region 値の変更チェック
                if (winterKType == value) return;
                if (GlassStructure.DoCheck)
                {
                    // Same clearing rule as SummerKType, applied to the winter type.
                    if (BlindType != BlindType.なし && winterKType != null && value == null) return;
                }
                #endregion

                winterKType = value;

                if (GlassStructure.DoCheck)
                {
                    // Follows the summer path, using SeasonType.冬期 and the winter fields.
                    WinterK = getGlassK(SeasonType.冬期, (BlindExistType?)value);
                    base.WinterGlassKType = (BlindExistType)value.GetValueOrDefault(0);
                    notifyPropertyChanged("WinterGlassKType");
                    notifyPropertyChanged("WinterKType");
                }
            }
        }


        /// <summary>
        /// ガラスの仕様K値種別・冬
        /// </summary>
        [DataMember]
        public override BlindExistType WinterGlassKType
        {
            get
            {
                return base.WinterGlassKType;
            }
            set
            {
                if (base.WinterGlassKType == value) return;

                base.WinterGlassKType = value;
                if (winterKType != (Nullable<int>)value) winterKType = (Nullable<int>)value;
            }
        }




        /// <summary>
        /// ガラスの仕様K値・冬
        /// </summary>
        [DataMember]
        public override Nullable<decimal> WinterK
        {
            get
            {
                return base.WinterK;
            }
            set
            {
                // Same 0 to 999.9, one-decimal rule as SummerK.
                base.WinterK = PresentationUtility.ValidateDecimal(value, 0m, 999.9m, 1);
            }
        }




        /// <summary>
        /// ガラスイメージの相対パス
        /// </summary>
        private string glassImage = "";

        /// <summary>
        /// ガラスイメージの相対パス
        /// </summary>
        [IgnoreDataMember]
        public string GlassImage
        {
            get
            {
                return glassImage;
            }
            set
            {
                glassImage = value;
                // Only GlassDispImage is notified here. SetGlassImage raises GlassImage itself.
                notifyPropertyChanged("GlassDispImage");
            }
        }



        [ScriptIgnore]
        [IgnoreDataMember]
        public ImageSource GlassDispImage
        {
            get
            {
                // Builds a new ImageSource from the stored path on every read. A blank path gives
                // null, so no image is shown.
                ImageSourceConverter cnv = new System.Windows.Media.ImageSourceConverter();

                //イメージのパスが設定されていたら
                if (!string.IsNullOrWhiteSpace(GlassImage))
                {
                    //そのファイルのURLをImageにセットする
                    return (ImageSource)cnv.ConvertFromString(GlassImage);
                }
                return null;
            }
            // Assigned values are ignored; the image only follows GlassImage.
            set { }
        }




        /// <summary>
        /// Iconの相対パス
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        public string StructureIcon { get; set; } = PresentationUtility.GetStructureIconFullPath(ComponentTypes.窓ガラス);
        #endregion
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GlassSymbolNameDc()
            : base()
        {
            // Goes through the GlassID override, so glassNo stays in step with the base value.
            GlassID = null;
            NetGlassRate = 1;
            StructureKind = ComponentTypes.窓ガラス;

            // Stays -1 until the first name is entered. initializeAfterNameInput then sets it to
            // 0, except in base-set edit mode.
            DefaultWindowRoofID = -1;
        }


        /// <summary>
        /// Sets blind type and default window roof ID to 0 when a row first gets a name.
        /// </summary>
        private void initializeAfterNameInput()
        {
            //基準値編集の場合はスキップ
            if (AppWindowManager.Get().Status == AlriDex.WPF.WindowStatus.BaseSetEdit)
            {
                return;
            }

            // Goes through the BlindDispType setter, so its checks, the BlindType mirror and the
            // image refresh all run. With no glass chosen, SetGlassValue is not called.
            this.BlindDispType = 0;
            notifyPropertyChanged("BlindDispType");

            this.DefaultWindowRoofID = 0;
            notifyPropertyChanged("DefaultWindowRoofID");
        }

        #region ガラスの仕様に関する操作
        /// <summary>
        /// ガラスの仕様をセットする
        /// </summary>
        /// <param name="glassNo">入力されたGlassID</param>
        /// <param name="blindType">ブラインドの種類</param>
        public bool SetGlassValue(string glassNo, BlindType blindType)
        {
            // Blank numbers are rejected, which lets the GlassNo and BlindDispType setters refuse
            // the edit.
            if (string.IsNullOrWhiteSpace(glassNo))
            {
                return false;
            }

            //変更が無い場合は何もせず終了
            if (this.GlassNo == glassNo && this.BlindType == blindType)
            {
                // If both the glass and the blind type are unchanged, there is nothing to refresh,
                // so it reports success.
                return true;
            }

            //マスタの場合
            if (glassNo != "0")
            {
                // Master entries are matched by their ID string against the given number.
                Belnedex.Brarerex.AcLoad7.Model.Entity.Glass findGlass = BindManager.Get().DocData.Glasses.Find((x) => { return x.ID == glassNo; });
                if (findGlass == null) return false;

                // Name, open shading coefficient and note are copied only when the glass itself
                // changes. A change of blind type alone leaves them as they are.
                if(this.GlassNo != glassNo)
                {
                    // Goes through the GlassName override, so its DoCheck rules apply.
                    this.GlassName = findGlass.Name;

                    this.BlindSCAsOpen = findGlass.NoBlindSC;
                    this.addNote(findGlass.Note);
                }

                // The closed shading coefficient follows the blind type every time: none gives
                // null, light uses LightColorBlindSC, and neutral uses NeutralColorBlindSC.
                switch (blindType)
                {
                    case BlindType.なし:
                        this.BlindSCAsClose = null;
                        break;
                    case BlindType.明色:
                        this.BlindSCAsClose = findGlass.LightColorBlindSC;
                        break;
                    case BlindType.中間色:
                        this.BlindSCAsClose = findGlass.NeutralColorBlindSC;
                        break;
                }


                // K types are reset when leaving the user-defined glass or when the blind type
                // changes. Example: a master glass going from なし to 明色 sets summer to ブラインドあり and
                // winter to ガラスのみ. Below, SummerK then becomes GlassBlindK and WinterK becomes
                // GlassK.
                if (this.GlassNo == "0" || this.BlindType != blindType)
                {
                    switch (blindType)
                    {
                        case BlindType.なし:
                            base.SummerGlassKType = BlindExistType.ガラスのみ;
                            base.WinterGlassKType = BlindExistType.ガラスのみ;
                            // Fields are set directly to skip the K-type setters, which would look
                            // up the glass again and notify. The K values are set once below,
                            // using findGlass.
                            this.summerKType = 0;
                            this.winterKType = 0;
                            break;
                        case BlindType.明色:
                        case BlindType.中間色:
                            // Switching from one blind colour to the other keeps the chosen K
                            // types, unless they are unset.
                            if (this.BlindType == BlindType.なし || !this.SummerKType.HasValue)
                            {
                                base.SummerGlassKType = BlindExistType.ブラインドあり;
                                this.summerKType = 1;
                            }
                            if (this.BlindType == BlindType.なし || !this.WinterKType.HasValue)
                            {
                                base.WinterGlassKType = BlindExistType.ガラスのみ;
                                this.winterKType = 0;
                            }
                            break;
                    }
                }

                // SummerKType returns the field set above, so the K values match the new types.
                SummerK = getGlassK(SeasonType.夏期, (BlindExistType?)this.SummerKType, findGlass);
                WinterK = getGlassK(SeasonType.冬期, (BlindExistType?)this.WinterKType, findGlass);
            }
            else
            {
                //ユーザ定義の場合


                //ブラインドを薄色のみ濃色のみ関係なしに有→無か、無→有の場合は
                //遮蔽係数（ブラインドありを）更新する
                if (this.BlindType != blindType)
                {
                    // Any change of blind type, including between the two colours, resets the
                    // closed coefficient: null for none, and otherwise a copy of BlindSCAsOpen.
                    switch (blindType)
                    {
                        case BlindType.なし:
                            this.BlindSCAsClose = null;
                            break;
                        case BlindType.明色:
                        case BlindType.中間色:
                            this.BlindSCAsClose = this.BlindSCAsOpen;
                            break;
                    }
                }

                //入力用に設定されているガラスID変数が「0のユーザ定義」であった場合（ユーザ定義以外からユーザ定義に入力変換されてきた場合も含む）は
                //ガラス情報の表示を初期値に戻す
                if(this.GlassNo != glassNo)
                {
                    // Moving to the user-defined glass clears both K types to null. The typed
                    // SummerK and WinterK are not touched here.
                    summerKType = null;
                    winterKType = null;
                }
            }
            return true;
        }
        #endregion

        #region ガラスの仕様K値を設定する
        /// <summary>
        /// ガラス仕様のK値を設定する
        /// </summary>
        /// <param name="season">期(夏、冬)</param>
        /// <param name="blindExist">ブラインドの有無</param>
        /// <param name="glass">Nullはユーザ定義</param>
        /// <returns></returns>
        private decimal? getGlassK(SeasonType season, BlindExistType? blindExist, Belnedex.Brarerex.AcLoad7.Model.Entity.Glass glass = null)
        {
            // The current value is the fallback for every case that cannot be resolved from the
            // master.
            decimal? k = season == SeasonType.夏期 ? this.SummerK : this.WinterK;
            if (!blindExist.HasValue)
            {
                return k;
            }

            if (glass == null)
            {
                if (string.IsNullOrWhiteSpace(this.GlassNo))
                {
                    return k;
                }
                // When no glass is passed in, the master is looked up by the current GlassNo.
                glass = BindManager.Get().DocData.Glasses.Find((x) => { return x.ID == this.GlassNo; });
                if (glass == null)
                {
                    return k;
                }
            }

            switch (blindExist)
            {
                case BlindExistType.ガラスのみ:
                    return glass.GlassK;

                case BlindExistType.ブラインドあり:
                    return glass.GlassBlindK;
            }
            
            // Any other BlindExistType keeps the current K value.
            return k;
        }

        #endregion

        #region ガラスイメージの設定
        /// <summary>
        /// ガラスイメージの設定
        /// </summary>
        public void SetGlassImage()
        {
            // The preview needs both a glass number and a blind type; if either is missing, it is
            // cleared.
            if (string.IsNullOrWhiteSpace(this.GlassNo))
            {
                this.GlassImage = null;
            }
            else if (this.BlindDispType.HasValue)
            {
                this.GlassImage = PresentationUtility.GetGlassImageFullPath((BlindType)this.BlindDispType.Value);
            }
            else
            {
                this.GlassImage = null;
            }
            notifyPropertyChanged("GlassImage");
        }
        #endregion

        private void addNote(string note)
        {
            if (string.IsNullOrWhiteSpace(note))
            {
                return;
            }
            // Skips a note that already appears anywhere in Note as a substring, so picking the
            // same master glass again does not add a second copy.
            if (this.Note != null && this.Note.IndexOf(note) != -1)
            {
                return;
            }


            string noteValue = "";
            if (string.IsNullOrWhiteSpace(this.Note))
            {
                noteValue = note;
            }
            else
            {
                // New notes go in front: with Note "A" and note "B", the result is "B,A".
                noteValue = note + "," + this.Note;
            }

            // The combined text passes through ValidateString with a limit argument of 255 before
            // it is stored.
            this.Note = PresentationUtility.ValidateString(noteValue, 255);
            notifyPropertyChanged("Note");
        }
    }
}
