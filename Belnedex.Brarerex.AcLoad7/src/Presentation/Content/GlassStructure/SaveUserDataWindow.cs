/*
 * A dialog that registers the structure held in SymbolInfo into the user data under a name.
 * Setting SymbolInfo sets the title and proposes a name not yet used by structures of that kind.
 * OK copies the structure and its materials into BM.UserData, either replacing the entry with the
 * same name or appending a new entry with a new ID. It then saves the data and closes the dialog
 * with a true result. A blank name or a declined overwrite changes nothing, but the dialog still
 * closes with a true result.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    public partial class SaveUserDataWindow : Window, IContent
    {
        /// <summary>構造体情報</summary>
        public static readonly DependencyProperty SymbolInfoProperty =
            DependencyProperty.Register("SymbolInfo", typeof(SymbolNameDc), typeof(SaveUserDataWindow),
                new PropertyMetadata((s, e) =>
                {
                    // The callback reads SymbolInfo.StructureKind, so it expects a non-null value
                    // to be set.
                    if (s is SaveUserDataWindow sender)
                        sender.onSymbolInfoChanged();
                }));
        private void onSymbolInfoChanged()
        {
            // The title is built from the wall type name of the structure being registered.
            Title = Constant.WallTypeName(this.SymbolInfo.StructureKind) + "の名前を付けて登録";
            this.txtName.Text = getUniqueName(this.SymbolInfo.StructureKind);
        }

        /// <summary>構造体情報</summary>
        public SymbolNameDc SymbolInfo { get { return (SymbolNameDc)GetValue(SymbolInfoProperty); } set { SetValue(SymbolInfoProperty, value); } }

        /// <summary>ウィンドウを管理するマネージャー</summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        /// <summary>データソースを管理する共有クラス</summary>
        public BindManager BM { get; set; } = BindManager.Get();

        #region ログ
        /// <summary>
        /// The logger is named after the declaring type.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name);
        #endregion

        public SaveUserDataWindow()
        {
            InitializeComponent();

            // The default value is already null, so this assignment does not fire the change
            // callback.
            this.SymbolInfo = null;

            Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]構造体ユーザーデータ登録"));
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init()
        {
            btnOK.Click += btnOK_Click;
        }

        /// <summary>
        /// データソースの設定
        /// </summary>
        public void SetDataContext(BindManager binder)
        {
        }

        /// <summary>
        /// OKボタン クリック処理
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // saveUserData returns true on every path, so any click closes the dialog with a
            // positive result.
            if (saveUserData())
                DialogResult = true;
        }

        /// <summary>名前を生成する</summary>
        private string getUniqueName(ComponentTypes type)
        {
            // Starts from the type name followed by 1. While a structure of the same kind already
            // uses the name, it is passed through NameUtility.TextCountUp.
            string newName = Constant.WallTypeName(type) + "1";
            var items = this.BM.UserData.Structures.FindAll(x => x.StructureKind == type);
            if (items != null)
            {
                while (items.FindIndex(x => x.Name == newName) >= 0)
                    newName = NameUtility.TextCountUp(newName);
            }
            return newName;
        }

        /// <summary>ユーザーデータを登録する</summary>
        private bool saveUserData()
        {
            // ID 1 is used when the list is empty and nothing is overwritten.
            int newID = 1;
            string newName = this.txtName.Text;
            if (string.IsNullOrWhiteSpace(newName))
                return true;

            // This lookup matches names across all kinds, while getUniqueName only checks the same
            // kind. A proposed name can therefore still match an entry of another kind.
            int index = this.BM.UserData.Structures.FindIndex(x => x.Name == newName);
            if (index >= 0)
            {
                // 確認
                if (MessageBox.Show(string.Format("'{0}' は既に存在します。", newName) + Environment.NewLine +
                    "上書きしますか？", Constant.AppTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return true;

                // The existing ID is kept so that materials linked through WallID stay tied to
                // this entry.
                newID = this.BM.UserData.Structures[index].ID;

                // A copy of SymbolInfo replaces the old entry, and the ID and name are then
                // written over the copied values.
                this.BM.UserData.Structures[index] = ReflectionUtility.CopyInstance<StructureInfo>(this.SymbolInfo, true);
                this.BM.UserData.Structures[index].ID = newID;
                this.BM.UserData.Structures[index].Name = newName;

                // The old materials of this ID are removed, and the loop below adds the current
                // ones, so an overwrite replaces the materials rather than merging them.
                this.BM.UserData.StructureMaterials.RemoveAll(x => x.WallID == newID);
            }
            else
            {
                // A new ID is one more than the largest existing ID. For example, IDs 1, 4 and 2
                // give 5, and gaps are not reused.
                if (this.BM.UserData.Structures.Count > 0)
                    newID = this.BM.UserData.Structures.Select(x => x.ID).Max() + 1;

                this.BM.UserData.Structures.Add(ReflectionUtility.CopyInstance<StructureInfo>(this.SymbolInfo, true));
                // The entry just added is the last one in the list, so it is addressed by Count -
                // 1.
                this.BM.UserData.Structures[this.BM.UserData.Structures.Count - 1].ID = newID;
                this.BM.UserData.Structures[this.BM.UserData.Structures.Count - 1].Name = newName;
            }

            // Only material rows that have an ID are copied. Each copy is linked to the structure
            // by setting WallID to the new or kept ID.
            foreach (var data in this.SymbolInfo.WallMaterialItemsSource.Where(x => x.ID.HasValue))
            {
                this.BM.UserData.StructureMaterials.Add(ReflectionUtility.CopyInstance<StructureMaterial>(data, true));
                this.BM.UserData.StructureMaterials[this.BM.UserData.StructureMaterials.Count - 1].WallID = newID;
            }
            // Persists the user data before the confirmation message is shown.
            this.BM.SaveUserData();

            MessageBox.Show(string.Format("'{0}' を登録しました。", newName), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);

            return true;
        }
    }
}
