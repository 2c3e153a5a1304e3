/*
 * A dialog that registers the structure held in SymbolInfo into the user data owned by the
 * BindManager, under a name the user types. Setting SymbolInfo updates the title and proposes a
 * name not yet used by structures of the same kind. On OK, saveUserData either overwrites an entry
 * with the same name, after the user confirms, or appends a copy with a new ID. It then copies the
 * wall material rows linked to that ID and persists everything through BM.SaveUserData.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using System.Reflection;
using AlriDex.Common;
using log4net;

using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.BusinessLogic;
using Belnedex.Brarerex.AcLoad.Analysis.Mansion;
using Belnedex.Brarerex.AcLoad.Presentation.Grid;
using Belnedex.Brarerex.AcLoad.Presentation.Model;
using Belnedex.Brarerex.AcLoad.Base.Interface.Grid;
using Belnedex.Brarerex.AcLoad.Base.Model.Grid;
using Belnedex.Brarerex.AcLoad.Base.Model.Output.Drawing.GlassStructure;
using Belnedex.Brarerex.AcLoad.Base.Model.Piping.Config;
using Belnedex.Brarerex.AcLoad.Model.Logic;
using Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Analysis;
using Belnedex.Brarerex.AcLoad.Analysis.Model.Apartment;
using Belnedex.Brarerex.AcLoad.Analysis.Mansion.Handler;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Report;
using Belnedex.Brarerex.AcLoad.Presentation.Style;
using Belnedex.Brarerex.AcLoad.Base.Model.Analysis;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Common.Edit;
using Belnedex.Brarerex.AcLoad.Analysis.Handler;
using Belnedex.Brarerex.AcLoad.Base.Model.Analysis.Mansion.Room;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure {
	/// <summary>
	/// SaveUserDataWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SaveUserDataWindow : Window, IContent {
		#region Binding Properties

        public static readonly DependencyProperty SymbolInfoProperty = DependencyProperty.Register(
            "SymbolInfo",
            typeof(SymbolNameDc),
            typeof(SaveUserDataWindow),
            new PropertyMetadata(
                (s, e) => {
                    // The change callback is static, so the sender is cast back to the window
                    // before its instance handler can run.
                    var container = s as SaveUserDataWindow;
                    if (container != null) {
                        container.onSymbolInfoChanged();
                    }
                }
            )
        );

        /// <summary>
        /// Dereferences SymbolInfo without a null check, so it relies on the callback firing only
        /// for non-null assignments.
        /// </summary>
        private void onSymbolInfoChanged() {
            this.Title = Constant.WallTypeName(SymbolInfo.StructureKind) + "の名前を付けて登録";
            this.txtName.Text = getUniqueName(SymbolInfo.StructureKind);
        }

        public SymbolNameDc SymbolInfo {
            get { return (SymbolNameDc)GetValue( SymbolInfoProperty ); }
            set { SetValue( SymbolInfoProperty, value ); }
        }

		#endregion
 
		#region Properties

		/// <summary>
		/// ウィンドウ マネージャ
		/// </summary>
		public AppWindowManager WM { get; set; } = AppWindowManager.Get( "" );

		/// <summary>
		/// バインディングマネージャ
		/// </summary>
		public BindManager BM { get; set; } = BindManager.Get( "" );

		#endregion

		#region DebugLog

		ILog logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		#endregion

		#region Constructor

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SaveUserDataWindow() {
			this.logger.Info( LogUtility.GetStartLog() );

			InitializeComponent();

			// The property's default is null, so assigning null here raises no change callback and
			// onSymbolInfoChanged does not run.
			this.SymbolInfo = null;

			Init();

			this.logger.Info( LogUtility.GetEndLog() );
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Init() {
			this.logger.Info( LogUtility.GetStartLog() );

			// The OK handler is attached in code, so Init must run once after InitializeComponent
			// has created btnOK.
			btnOK.Click += new RoutedEventHandler(btnOK_Click);

			this.logger.Info( LogUtility.GetEndLog() );
		}

		#endregion
 
		#region Initialize
 
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="binder">バインド対象のデータを含む BindManager オブジェクト</param>
		public void SetDataContext(BindManager binder) {
		}

		#endregion

		#region MenuEvent
  
		/// <summary>
		/// OKボタンのクリックイベント
		/// </summary>
		/// <param name="sender">イベントが発生したオブジェクト</param>
		/// <param name="e">イベント引数</param>
        void btnOK_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the window. saveUserData returns true on every path,
            // including a blank name or a declined overwrite.
            if (saveUserData()) {
                this.DialogResult = true;
            }
        }

        private string getUniqueName(ComponentTypes type) {
            string newName = Constant.WallTypeName(type) + "1";

            // Uniqueness is checked only against structures of the same kind. saveUserData, by
            // contrast, matches names across all kinds.
            var structures = BM.UserData.Structures.FindAll(x => x.StructureKind == type);
            if (structures != null) {
                // Starting from the kind name plus "1", TextCountUp is applied repeatedly while
                // any same-kind structure already uses the candidate name.
                while (structures.FindIndex(x => x.Name == newName) >= 0) {
                    newName = NameUtility.TextCountUp(newName);
                }
            }

            return newName;
        }

		/// <summary>
		/// 外皮情報を保存する
		/// </summary>
		private bool saveUserData() {
            // The value 1 stays as the ID only when the list is empty and no existing entry
            // matches the name.
            int newID = 1;
            string newName = this.txtName.Text;

            if (string.IsNullOrWhiteSpace(newName)) {
                return true;
            }

            int index = BM.UserData.Structures.FindIndex(x => x.Name == newName);
            if (index >= 0) {
                if (MessageBox.Show(string.Format("'{0}' は既に存在します。", newName) + Environment.NewLine + "上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) {
                    return true;
                }
                // Keeping the existing ID means material rows and other references that use this
                // WallID still point to the replaced entry.
                newID = BM.UserData.Structures[index].ID;

                // The copy replaces the whole entry, so the ID and Name it inherits from
                // SymbolInfo are overwritten just below.
                BM.UserData.Structures[index] = ReflectionUtility.CopyInstance<StructureInfo>(this.SymbolInfo, true);
                BM.UserData.Structures[index].ID = newID;
                BM.UserData.Structures[index].Name = newName;

                // The old material rows are removed before the loop below adds the current ones,
                // so an overwritten structure does not accumulate duplicates.
                BM.UserData.StructureMaterials.RemoveAll(x => x.WallID == newID);
            }
            else {
                if (BM.UserData.Structures.Count > 0) {
                    // The new ID is one above the current maximum. For example, existing IDs 1, 4
                    // and 2 give 5.
                    newID = BM.UserData.Structures.Select(x => x.ID).Max() + 1;
                }
                BM.UserData.Structures.Add(ReflectionUtility.CopyInstance<StructureInfo>(this.SymbolInfo, true));
                // Add appends to the end of the list, so the last index is the entry just
                // inserted.
                BM.UserData.Structures[BM.UserData.Structures.Count - 1].ID = newID;
                BM.UserData.Structures[BM.UserData.Structures.Count - 1].Name = newName;
            }

            // Only material rows whose ID has a value are copied, and each copy is tied to the
            // structure through WallID set to newID.
            foreach (var wallInfo in SymbolInfo.WallMaterialItemsSource.Where(x => x.ID.HasValue)) {
                BM.UserData.StructureMaterials.Add(ReflectionUtility.CopyInstance<StructureMaterial>(wallInfo, true));
                BM.UserData.StructureMaterials[BM.UserData.StructureMaterials.Count - 1].WallID = newID;
            }

            // The data is persisted before the confirmation message appears, so the entry is saved
            // even if the user dismisses the message.
            BM.SaveUserData();
            MessageBox.Show(string.Format("'{0}' を登録しました。", newName), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);

			return true;
		}

		#endregion
		
	}
}
