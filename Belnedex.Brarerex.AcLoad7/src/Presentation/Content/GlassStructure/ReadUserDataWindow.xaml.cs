/*
 * Lets the user pick one stored structure of the kind in StructureKind and returns it together
 * with its materials. The caller must set StructureKind before showing the window, because Loaded
 * runs Init, which builds the sorted list, attaches the filter and restores the saved layout. OK
 * or a double-click fills SelectedStructure and SelectedMaterials and sets DialogResult to true.
 * Cancel sets it to false, and closing the window saves the layout.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ReadUserDataWindow.xaml の相互作用ロジック
    /// ユーザーデータに登録した構造体を選んで読み込む
    /// </summary>
    public partial class ReadUserDataWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// 読み込む構造体の種別
        /// </summary>
        public ComponentTypes StructureKind { get; set; }

        /// <summary>
        /// 選択した構造体（OKで選択行がある場合のみ）
        /// </summary>
        public StructureInfo SelectedStructure { get; private set; }

        /// <summary>
        /// 選択した構造体の構成材料
        /// </summary>
        public List<StructureMaterial> SelectedMaterials { get; private set; } = new List<StructureMaterial>();

        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion Properties and Variables

        #region Constructors
        public ReadUserDataWindow()
        {
            InitializeComponent();
            // 種別は表示前に設定されるので、一覧は表示時に作る
            this.Loaded += (s, e) => this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]ユーザーデータ読込"));
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Lists only structures whose StructureKind equals the window's kind, ordered by ViewOrder
        /// and then by Name, so entries that share a ViewOrder appear alphabetically.
        /// </summary>
        public void Init()
        {
            this.Title = Constant.WallTypeName(this.StructureKind) + "のユーザーデータ読込";
            this.lstStructures.ItemsSource = this.BM.UserData.Structures
                .FindAll(x => x.StructureKind == this.StructureKind)
                .OrderBy(x => x.ViewOrder).ThenBy(x => x.Name)
                .ToList();
            // txtFilter_TextChanged refreshes this same default view, so userFilter reruns for
            // every row on each keystroke.
            CollectionViewSource.GetDefaultView(this.lstStructures.ItemsSource).Filter = this.userFilter;

            PresentationUtility.RestoreFromAppearanceInfo(this);
            PresentationUtility.RestoreFromAppearanceInfo(this.lstStructures, this.lstStructures.Name);
        }

        public void SetDataContext(BindManager binder) { }
        #endregion Methods

        #region Event Handler
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(this.lstStructures.ItemsSource)?.Refresh();
        }

        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            // Preselects the first row only when there are rows and none is selected yet, so OK
            // works at once; an empty list stays at -1.
            if (this.lstStructures.Items.Count > 0 && this.lstStructures.SelectedIndex < 0)
                this.lstStructures.SelectedIndex = 0;
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.lstStructures.SelectedItem as StructureInfo;
            // With no selection the handler returns before DialogResult is set, so the window
            // stays open and the earlier results are kept.
            if (selected == null)
                return;

            this.SelectedStructure = selected;
            // Takes the materials whose WallID equals the chosen structure's ID, in ViewOrder
            // order; a structure with no materials gives an empty list, not null.
            this.SelectedMaterials = this.BM.UserData.StructureMaterials
                .FindAll(x => x.WallID == selected.ID)
                .OrderBy(x => x.ViewOrder)
                .ToList();
            // Setting DialogResult closes a window that was shown with ShowDialog.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(this.lstStructures, this.lstStructures.Name);
        }
        #endregion Event Handler

        private bool userFilter(object item)
        {
            if (string.IsNullOrEmpty(this.txtFilter.Text))
                return true;

            // Both texts are upper-cased, so matching ignores case: "wall" keeps a structure named
            // "Outer WALL A" or one whose Note contains "Wall".
            var value = this.txtFilter.Text.ToUpper();
            var rec = item as StructureInfo;
            if (!string.IsNullOrEmpty(rec.Name) && rec.Name.ToUpper().Contains(value))
                return true;
            if (!string.IsNullOrEmpty(rec.Note) && rec.Note.ToUpper().Contains(value))
                return true;
            return false;
        }
    }
}
