/*
 * Shows a dialog that lists the glass and structure symbols registered on the GlassStructure page,
 * lets the user filter them by text, and returns the chosen symbol name through SelectedName and
 * IsSelected. Init reads BM.PageData.GlassStructure, builds one row per non-blank symbol with its
 * type, K value, note and icon, and attaches userFilter to the list view. The Loaded handler
 * highlights the row whose name equals the starting name. OK or a double-click copies the
 * highlighted row's name, while Cancel leaves the starting name with IsSelected false.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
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
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// SearchStructureWindow.xaml の相互作用ロジック
    /// 部位の記号（窓ガラス・構造体）を選ぶ
    /// </summary>
    public partial class SearchStructureWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// 選択した記号（OKで選択行がある場合のみ上書き）
        /// </summary>
        public string SelectedName { get; private set; }

        /// <summary>
        /// OKで記号を選んだ場合にtrue
        /// </summary>
        public bool IsSelected { get; private set; } = false;

        /// <summary>
        /// Property initializers run before the constructor body, so BM is already set when Init
        /// reads page data.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        private List<StructureSearchDc> structuresItemSource = new List<StructureSearchDc>();
        #endregion Properties and Variables

        #region Constructors
        /// <summary>
        /// The default empty name matches no row, because Init skips blank names, so nothing starts
        /// highlighted.
        /// </summary>
        public SearchStructureWindow() : this("")
        {
        }

        public SearchStructureWindow(string defaultName)
        {
            InitializeComponent();
            // The result is a name only, and the row's component type is not returned.
            this.SelectedName = defaultName;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]記号選択 defaultName:{0}", defaultName));
        }
        #endregion Constructors

        #region Methods
        public void Init()
        {
            var glassStructure = this.BM.PageData.GlassStructure;

            // 窓ガラス
            foreach (var glass in glassStructure.Glass.NameListItemSource.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
            {
                // Glass rows come first and take SummerK as their K value.
                this.structuresItemSource.Add(new StructureSearchDc(ComponentTypes.窓ガラス, glass.Name, glass.SummerK, glass.Note));
            }

            // 構造体（外壁/屋根/ピロティ/内壁/天井or床/地中壁/地盤面床）
            foreach (var type in new[] { ComponentTypes.外壁, ComponentTypes.屋根, ComponentTypes.ピロティ床, ComponentTypes.内壁,
                                         ComponentTypes.天井_床, ComponentTypes.地中壁, ComponentTypes.土間床 })
            {
                // Rows follow this fixed type order, and a type whose list is null adds nothing.
                var symbols = glassStructure.GetNameListItemSource(type);
                if (symbols == null) continue;
                foreach (var symbol in symbols.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
                {
                    // K falls back to WinterK when SummerK is null. For example, SummerK null and
                    // WinterK 2.5 gives 2.5, and both null leaves K null.
                    this.structuresItemSource.Add(new StructureSearchDc(type, symbol.Name, symbol.SummerK ?? symbol.WinterK, symbol.Note));
                }
            }

            this.lstStructures.ItemsSource = this.structuresItemSource;
            CollectionViewSource.GetDefaultView(this.lstStructures.ItemsSource).Filter = this.userFilter;

            PresentationUtility.RestoreFromAppearanceInfo(this);
            // Restores the list's own saved appearance under its control name, which pairs with
            // the save in window_Closing.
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
            // 現在の記号を選択状態にする
            var selected = this.structuresItemSource.FirstOrDefault(x => x.Name == this.SelectedName);
            if (selected != null)
            {
                this.lstStructures.SelectedItem = selected;
                this.lstStructures.ScrollIntoView(selected);
            }
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking confirms like OK, and with no highlighted row it simply closes.
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.lstStructures.SelectedItem as StructureSearchDc;
            if (selected != null)
            {
                this.SelectedName = selected.Name;
                this.IsSelected = true;
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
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

            var value = this.txtFilter.Text.ToUpper();
            var rec = item as StructureSearchDc;
            // Checks symbol name, type name and note in turn, upper-casing so Latin letters match
            // without case. For example, text matching a type name keeps every row of that type.
            if (!string.IsNullOrEmpty(rec.Name) && rec.Name.ToUpper().Contains(value))
                return true;
            if (!string.IsNullOrEmpty(rec.TypeName) && rec.TypeName.ToUpper().Contains(value))
                return true;
            if (!string.IsNullOrEmpty(rec.Note) && rec.Note.ToUpper().Contains(value))
                return true;
            return false;
        }
    }

    /// <summary>
    /// 記号選択の1行
    /// </summary>
    class StructureSearchDc
    {
        public StructureSearchDc(ComponentTypes type, string name, decimal? k, string note)
        {
            this.Type = type;
            this.Name = name;
            this.K = k;
            this.Note = note;
            // The icon is looked up once per row, at construction.
            this.Icon = PresentationUtility.Get16x16Icon(type);
        }

        public ComponentTypes Type { get; }
        /// <summary>
        /// Computed from Type on each read rather than stored.
        /// </summary>
        public string TypeName => Constant.WallTypeName(Type);
        public string Name { get; }
        public decimal? K { get; }
        public string Note { get; }
        public BitmapImage Icon { get; }
    }
}
