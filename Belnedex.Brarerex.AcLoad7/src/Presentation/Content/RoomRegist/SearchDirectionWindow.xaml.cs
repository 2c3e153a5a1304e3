/*
 * Shows a dialog that lists wall directions plus an unknown entry, lets the user narrow the list
 * by typing, and returns the choice through SelectedID and IsSelected. The constructor stores the
 * starting direction. Init builds the rows and attaches the filter, and the Loaded handler then
 * highlights the row matching that direction. OK or a double-click copies the highlighted row into
 * SelectedID before closing. Cancel closes with SelectedID still at its starting value and
 * IsSelected false.
 */
using Belnedex.Brarerex.AcLoad7.Common;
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

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// SearchDirectionWindow.xaml の相互作用ロジック
    /// 部位の方位を選ぶ（「不明」は なし）
    /// </summary>
    public partial class SearchDirectionWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// 選択した方位（OKで選択行がある場合のみ上書き）
        /// </summary>
        public DirectionTypes SelectedID { get; private set; }

        /// <summary>
        /// OKで方位を選んだ場合にtrue
        /// </summary>
        public bool IsSelected { get; private set; } = false;

        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Holds every row. The filter only hides rows in the view, so listView_Loaded searches
        /// this list directly.
        /// </summary>
        private List<DirectionSearchDc> directionsItemSource = new List<DirectionSearchDc>();
        #endregion Properties and Variables

        #region Constructors
        /// <summary>
        /// Starting with なし preselects the 不明 row, because that row carries the なし value.
        /// </summary>
        public SearchDirectionWindow() : this(DirectionTypes.なし)
        {
        }

        public SearchDirectionWindow(DirectionTypes defaultDirection)
        {
            InitializeComponent();
            // Set before Init and before the list loads, so that listView_Loaded can highlight the
            // matching row.
            this.SelectedID = defaultDirection;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]方位選択 defaultDirection:{0}", defaultDirection));
        }
        #endregion Constructors

        #region Methods
        public void Init()
        {
            // 部位に指定できる方位（日影～下屋南）と不明
            for (var direction = DirectionTypes.日影; direction <= DirectionTypes.下屋南; direction++)
            {
                // The loop steps through the enum numerically, so every value between 日影 and 下屋南
                // gets a row labelled by Constant.DirectionTypeName.
                this.directionsItemSource.Add(new DirectionSearchDc(direction, Constant.DirectionTypeName(direction)));
            }
            this.directionsItemSource.Add(new DirectionSearchDc(DirectionTypes.なし, "不明"));

            this.lstDirections.ItemsSource = this.directionsItemSource;
            // The filter is attached to the default view of this list, and txtFilter_TextChanged
            // refreshes that view to run userFilter again.
            CollectionViewSource.GetDefaultView(this.lstDirections.ItemsSource).Filter = this.userFilter;

            PresentationUtility.RestoreFromAppearanceInfo(this);
        }

        public void SetDataContext(BindManager binder) { }
        #endregion Methods

        #region Event Handler
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(this.lstDirections.ItemsSource)?.Refresh();
        }

        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            var selected = this.directionsItemSource.FirstOrDefault(x => x.Value == this.SelectedID);
            // A starting value with no row leaves nothing highlighted, and OK then keeps the
            // starting direction.
            if (selected != null)
            {
                this.lstDirections.SelectedItem = selected;
                this.lstDirections.ScrollIntoView(selected);
            }
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking confirms like OK, and with no highlighted row it simply closes.
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.lstDirections.SelectedItem as DirectionSearchDc;
            if (selected != null)
            {
                this.SelectedID = selected.Value;
                this.IsSelected = true;
            }
            // Closing raises window_Closing, which saves the window appearance restored in Init.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
        }
        #endregion Event Handler

        private bool userFilter(object item)
        {
            if (string.IsNullOrEmpty(this.txtFilter.Text))
                return true;

            var value = this.txtFilter.Text.ToUpper();
            var rec = item as DirectionSearchDc;
            // Matches the filter text against both the enum member name and the display name,
            // upper-casing both sides so Latin letters compare without case. For example, the text
            // 不明 keeps the row whose display name is 不明.
            return rec.Value.ToString().ToUpper().Contains(value)
                || (!string.IsNullOrEmpty(rec.Name) && rec.Name.ToUpper().Contains(value));
        }
    }

    /// <summary>
    /// 方位選択の1行
    /// </summary>
    class DirectionSearchDc
    {
        public DirectionSearchDc(DirectionTypes value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        public DirectionTypes Value { get; }
        public string Name { get; }
    }
}
