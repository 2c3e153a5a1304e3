/*
 * Wraps the Glass entity as an editable, bindable row of glass master data. Each overridden setter
 * skips values equal to the stored one, marks the row changed, then writes through to the base
 * entity. Decimal values pass through PresentationUtility.ValidateDecimal first, so the equality
 * check sees the adjusted value. Only DispID and Name raise PropertyChanged, and setting ID
 * refreshes DispID.
 */
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure {
    /// <summary>
    /// ガラス構成マスタＤＣクラス
    /// </summary>
    class AddGlassDc : Belnedex.Brarerex.AcLoad7.Model.Entity.Glass, INotifyPropertyChanged {
        /// <summary>
        /// Backing flag for IsChanged. This class only sets it to true, and never from the ID
        /// setter, so clearing it is up to callers.
        /// </summary>
        private bool isChanged;

        #region プロパティ

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        /// <param name="propertyName"></param>
        private void notifyPropertyChanged([CallerMemberName] string propertyName = "") {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 変更されたかどうか
        /// </summary>
        public bool IsChanged {
            get { return isChanged; }
            set { isChanged = value; }
        }

        /// <summary>
        /// 表示用ＩＤ
        /// </summary>
        public string DispID {
            get { return this.dispID; }
            set { dispID = value; this.notifyPropertyChanged("DispID"); }
        }

        /// <summary>
        /// ＩＤ
        /// </summary>
        public override string ID {
            get {
                return base.ID;
            }
            set {
                // An unchanged ID returns early, so DispID is not rewritten and no notification
                // fires. ID changes never mark the row as changed.
                if (base.ID == value) return;
                base.ID = value;
                // A null ID sets DispID to null instead of calling ToString on a null reference,
                // which would throw.
                if (value == null) { this.DispID = null; return; }
                this.DispID = value.ToString();
            }
        }

        /// <summary>
        /// 編集前のＩＤ
        /// </summary>
        public string LastID { get; set; }

        /// <summary>
        /// ガラス種類
        /// </summary>
        public override string Name {
            get {
                return base.Name;
            }
            set {
                if (base.Name == value) return;//名称に変更がなければ処理なし。
                //未入力→未入力は変更ありにならないように。
                if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;
                // IsChanged is set before the CheckNullName call, so a name that is then rejected
                // still leaves the row marked changed while the stored name stays as it was.
                this.IsChanged = true;
                // Receives the current Name and the new value. When it returns false, the value is
                // not stored and no Name notification is raised.
                if (!PresentationUtility.CheckNullName("ガラス種類", Name, value, true)) return;
                base.Name = value;
                this.notifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// カテゴリ
        /// </summary>
        public override string Category {
            get { return base.Category; }
            set {
                // Category and Note use plain equality, so switching between null and an empty
                // string counts as a change here, unlike in Name.
                if (base.Category == value) return;
                IsChanged = true;
                base.Category = value;
            }
        }

        /// <summary>
        /// ブラインドなしSC
        /// </summary>
        public override decimal? NoBlindSC {
            get {
                return base.NoBlindSC;
            }
            set {
                // ValidateDecimal is given the range 0 to 9.99 and the count 2. Its result
                // replaces the incoming value before the comparison, and the two blind SC setters
                // below use the same arguments.
                value = PresentationUtility.ValidateDecimal(value, 0, 9.99m, 2);
                if (base.NoBlindSC == value) return;//値に変更がなければ処理なし。
                this.IsChanged = true;
                base.NoBlindSC = value;
            }
        }

        /// <summary>
        /// 明色ブラインドSC
        /// </summary>
        public override decimal? LightColorBlindSC {
            get {
                return base.LightColorBlindSC;
            }
            set {
                value = PresentationUtility.ValidateDecimal(value, 0, 9.99m, 2);
                if (base.LightColorBlindSC == value) return;//値に変更がなければ処理なし。
                this.IsChanged = true;
                base.LightColorBlindSC = value;
            }
        }

        /// <summary>
        /// 中間色ブラインドSC
        /// </summary>
        public override decimal? NeutralColorBlindSC {
            get {
                return base.NeutralColorBlindSC;
            }
            set {
                value = PresentationUtility.ValidateDecimal(value, 0, 9.99m, 2);
                if (base.NeutralColorBlindSC == value) return;//値に変更がなければ処理なし。
                this.IsChanged = true;
                base.NeutralColorBlindSC = value;
            }
        }

        /// <summary>
        /// ガラスK値
        /// </summary>
        public override decimal? GlassK {
            get {
                return base.GlassK;
            }
            set {
                // The two K values use the range 0 to 999.9 with the count 1, instead of the SC
                // fields' 0 to 9.99 with 2.
                value = PresentationUtility.ValidateDecimal(value, 0, 999.9m, 1);
                if (base.GlassK == value) return;//値に変更がなければ処理なし。
                this.IsChanged = true;
                base.GlassK = value;
            }
        }

        /// <summary>
        /// ガラス＋ブラインドK値
        /// </summary>
        public override decimal? GlassBlindK {
            get {
                return base.GlassBlindK;
            }
            set {
                value = PresentationUtility.ValidateDecimal(value, 0, 999.9m, 1);
                if (base.GlassBlindK == value) return;//値に変更がなければ処理なし。
                this.IsChanged = true;
                base.GlassBlindK = value;
            }
        }

        /// <summary>
        /// 備考
        /// </summary>
        public override string Note {
            get { return base.Note; }
            set {
                if (base.Note == value) return;
                IsChanged = true;
                base.Note = value;
            }
        }
        /// <summary>
        /// Starts as an empty string, so DispID reads "" rather than null until ID is first set to
        /// a different value.
        /// </summary>
        private string dispID = "";
        #endregion

    }
}
