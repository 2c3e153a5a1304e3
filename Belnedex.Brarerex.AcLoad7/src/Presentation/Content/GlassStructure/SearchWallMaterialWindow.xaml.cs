/*
 * Lets the user pick a material from BM.DocData.Materials, or a leading row with ID 0 for direct
 * input, and reports the choice through SelectedID and Result. The constructor stores the default
 * ID and runs Init, which builds the rows, attaches the text filter and restores the saved layout.
 * When the list loads, the row with the default ID is selected and scrolled into view. OK stores
 * the chosen ID and sets Result before closing; Cancel only closes.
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
using System.Windows.Media.Imaging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// SearchWallMaterialWindow.xaml の相互作用ロジック
    /// 構成材料を材料一覧から選ぶ（番号0は直接入力）
    /// </summary>
    public partial class SearchWallMaterialWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// 選択した材料番号（OKで選択行がある場合のみ上書き）
        /// </summary>
        public int? SelectedID { get; private set; }

        /// <summary>
        /// OKで材料を選んだ場合にtrue
        /// </summary>
        public bool Result { get; set; } = false;

        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        private List<MaterialSearchDc> materialsItemSource = new List<MaterialSearchDc>();
        #endregion Properties and Variables

        #region Constructors
        public SearchWallMaterialWindow() : this(null)
        {
        }

        public SearchWallMaterialWindow(int? defaultID)
        {
            InitializeComponent();
            // Stored before Init so that listView_Loaded can preselect it; after Cancel it still
            // holds this default.
            this.SelectedID = defaultID;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]構成材料選択 defaultID:{0}", defaultID));
        }
        #endregion Constructors

        #region Methods
        public void Init()
        {
            // Document materials are ordered by ViewOrder and then by ID, and are turned into
            // MaterialSearchDc rows through ReflectionUtility.CopyInstance.
            this.materialsItemSource = ReflectionUtility.CopyInstance<List<MaterialSearchDc>>(
                this.BM.DocData.Materials.OrderBy(x => x.ViewOrder).ThenBy(x => x.ID).ToList(), true);
            // 材料一覧に無い材料を入力する行
            this.materialsItemSource.Insert(0, new MaterialSearchDc() { ID = 0, Name = "(直接入力)" });

            this.lstMaterials.ItemsSource = this.materialsItemSource;
            CollectionViewSource.GetDefaultView(this.lstMaterials.ItemsSource).Filter = this.userFilter;

            PresentationUtility.RestoreFromAppearanceInfo(this);
            PresentationUtility.RestoreFromAppearanceInfo(this.lstMaterials, this.lstMaterials.Name);
        }

        public void SetDataContext(BindManager binder) { }
        #endregion Methods

        #region Event Handler
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(this.lstMaterials.ItemsSource)?.Refresh();
        }

        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            // A null SelectedID matches no row, so nothing is preselected. A default of 0 selects
            // the direct-input row, because FirstOrDefault finds it first at index 0.
            var selected = this.materialsItemSource.FirstOrDefault(x => x.ID == this.SelectedID);
            if (selected != null)
            {
                this.lstMaterials.SelectedItem = selected;
                this.lstMaterials.ScrollIntoView(selected);
            }
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.lstMaterials.SelectedItem as MaterialSearchDc;
            // Without a selected row, OK still closes, leaving Result false and SelectedID at its
            // default, so only Result tells whether a choice was made.
            if (selected != null)
            {
                this.SelectedID = selected.ID;
                this.Result = true;
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without touching Result, so it stays false unless something set it
            // earlier.
            Close();
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(this.lstMaterials, this.lstMaterials.Name);
        }
        #endregion Event Handler

        private bool userFilter(object item)
        {
            if (string.IsNullOrEmpty(this.txtFilter.Text))
                return true;

            var value = this.txtFilter.Text.ToUpper();
            var rec = item as MaterialSearchDc;
            // IDs are matched as digit strings, so "12" keeps IDs 12, 112 and 120, and "0" also
            // keeps the direct-input row; Name and Note are matched ignoring case.
            if (rec.ID.ToString().Contains(value))
                return true;
            if (!string.IsNullOrEmpty(rec.Name) && rec.Name.ToUpper().Contains(value))
                return true;
            if (!string.IsNullOrEmpty(rec.Note) && rec.Note.ToUpper().Contains(value))
                return true;
            return false;
        }
    }

    /// <summary>
    /// 構成材料選択の1行
    /// </summary>
    class MaterialSearchDc : Material
    {
        /// <summary>
        /// The initializer runs for every row, so each row calls Get16x16Icon for the same
        /// component type.
        /// </summary>
        public BitmapImage Icon { get; set; } = PresentationUtility.Get16x16Icon(CommonEntity.Building.ComponentTypes.外壁);
    }
}
