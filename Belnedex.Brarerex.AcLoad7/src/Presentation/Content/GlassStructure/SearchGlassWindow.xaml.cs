/*
 * Lets the user pick a window-glass entry from three tabbed lists and returns its ID. Init splits
 * the glasses into three groups: numeric IDs below 1000, numeric IDs of 1000 or more, and IDs that
 * don't parse as integers. It copies each group into GlassSearchDc rows, puts a "(直接入力)" row with
 * ID "0" first in tab 0, and gives every list view the same text filter. The starting tab follows
 * SelectedID, and a Loaded handler that runs once selects and scrolls to the matching row.
 * Switching tabs and closing the window save each list's appearance under its control name, and
 * entering a tab restores it. OK copies the selected row's ID into SelectedID and sets Result.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// SearchGlassWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchGlassWindow : Window, IContent
    {
        #region Properties and Variables
        /// <summary>
        /// Holds the ID passed to the constructor, or null from the parameterless one, until OK
        /// replaces it with the chosen row's ID.
        /// </summary>
        public string SelectedID { get; private set; }
        /// <summary>
        /// Becomes true only when OK or a double-click finds a selected row in the current tab.
        /// </summary>
        public bool Result { get; set; } = false;

        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        // ロガーを生成
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// True while an IME composition is in progress, so TextChanged does not filter on
        /// half-composed text.
        /// </summary>
        private bool imeFlag = false;

        /// <summary>
        /// These back tabs 0, 1 and 2 in that order, and Init replaces all three.
        /// </summary>
        private ObservableCollection<GlassSearchDc> glassesItemSource = new ObservableCollection<GlassSearchDc>();
        private ObservableCollection<GlassSearchDc> glassesArepoItemSource = new ObservableCollection<GlassSearchDc>();
        private ObservableCollection<GlassSearchDc> glassesArepoH28ItemSource = new ObservableCollection<GlassSearchDc>();

        /// <summary>
        /// Records the tab that was showing before the latest SelectionChanged, so that tab's list
        /// can be saved before the new one is restored. It stays -1 until Init sets it.
        /// </summary>
        private int lastTabSelectedIndex = -1;
        #endregion Properties and Variables

        #region Constructors
        public SearchGlassWindow()
        {
            InitializeComponent();
            // SelectedID must be set before Init, because Init uses it to choose the starting tab
            // and row.
            this.SelectedID = null;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]窓ガラス選択"));
        }

        public SearchGlassWindow(string defaultID)
        {
            InitializeComponent();
            // Set before Init for the same reason as in the parameterless constructor.
            this.SelectedID = defaultID;

            this.Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]窓ガラス選択 defaultID:{0}", defaultID));
        }
        #endregion Constructors

        #region Methods
        public void Init()
        {
            List<Model.Entity.Glass> brarerexGlasses = new List<Model.Entity.Glass>();
            List<Model.Entity.Glass> arepoGlasses = new List<Model.Entity.Glass>();
            List<Model.Entity.Glass> arepoH28Glasses = new List<Model.Entity.Glass>();

            //ガラスデータを分離
            foreach (var glass in this.BM.DocData.Glasses)
            {
                int intID;
                // Example: "12" goes to the first group, "1500" to the second and "12_ME" to the
                // third. A negative number such as "-5" also parses and falls below 1000.
                if (int.TryParse(glass.ID, out intID))
                {
                    if (intID < 1000)
                        brarerexGlasses.Add(glass);
                    else
                        arepoGlasses.Add(glass);
                }
                else
                {
                    arepoH28Glasses.Add(glass);
                }
            }

            //すてぶろガラス
            this.glassesItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(brarerexGlasses, true);
            // Index 0 makes this row the fallback that listView_Loaded picks in tab 0 when no row
            // matches SelectedID.
            this.glassesItemSource.Insert(0, new GlassSearchDc{ IsSelected = false, ID = "0", Name = "(直接入力)" });

            this.lstGlasses.ItemsSource = this.glassesItemSource;
            // All three views share userFilter, which reads txtFilter.Text, so one filter box
            // filters every tab.
            CollectionViewSource.GetDefaultView(this.lstGlasses.ItemsSource).Filter = this.userFilter;

            //アーポガラス
            this.glassesArepoItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(arepoGlasses, true);

            this.lstGlassesArepo.ItemsSource = this.glassesArepoItemSource;
            CollectionViewSource.GetDefaultView(this.lstGlassesArepo.ItemsSource).Filter = this.userFilter;

            //アーポガラスH28
            this.glassesArepoH28ItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(arepoH28Glasses, true);

            this.lstGlassesArepoH28.ItemsSource = this.glassesArepoH28ItemSource;
            CollectionViewSource.GetDefaultView(this.lstGlassesArepoH28.ItemsSource).Filter = this.userFilter;

            // プロパティの選択されているタブを開く
            if (this.SelectedID == null || this.glassesItemSource.Any(x => x.ID == this.SelectedID)
                || (this.glassesArepoH28ItemSource.Count == 0 && !this.glassesArepoItemSource.Any(x => x.ID == this.SelectedID)))
            {
                this.tabGlasses.SelectedIndex = 0;
                //ロードが完了したらスクロールを移動させる
                this.lstGlasses.Loaded -= this.listView_Loaded;
                this.lstGlasses.Loaded += this.listView_Loaded;

                // メッセージは非表示
                this.tbkMessage.Visibility = Visibility.Collapsed;
            }
            else if (this.glassesArepoItemSource.Any(x => x.ID == this.SelectedID))
            {
                this.tabGlasses.SelectedIndex = 1;
                this.lstGlassesArepo.Loaded -= this.listView_Loaded;
                this.lstGlassesArepo.Loaded += this.listView_Loaded;

                // メッセージ表示
                this.tbkMessage.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabGlasses.SelectedIndex = 2;
                this.lstGlassesArepoH28.Loaded -= this.listView_Loaded;
                this.lstGlassesArepoH28.Loaded += this.listView_Loaded;

                // メッセージ表示
                this.tbkMessage.Visibility = Visibility.Visible;
            }

            // This lets the first real tab change save the starting tab's list. Setting
            // SelectedIndex above does not call tabGlasses_SelectionChanged, because that handler
            // is attached further down.
            this.lastTabSelectedIndex = tabGlasses.SelectedIndex;

            // Event ハンドラ登録
            TextCompositionManager.AddPreviewTextInputHandler(this.txtFilter, this.onPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.txtFilter, this.onPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(this.txtFilter, this.onPreviewTextInputUpdate);
            this.txtFilter.TextChanged += this.txtFilter_TextChanged;
            this.tabGlasses.SelectionChanged += this.tabGlasses_SelectionChanged;
            this.btnOK.Click += this.btnOK_Click;
            this.btnCancel.Click += this.btnCancel_Click;
            this.Closing += this.SearchGlassWindow_Closing;

            // Decode Save Data
            PresentationUtility.RestoreFromAppearanceInfo(this);
            PresentationUtility.RestoreFromAppearanceInfo(this.lstGlasses, this.lstGlasses.Name);
            PresentationUtility.RestoreFromAppearanceInfo(this.lstGlassesArepo, this.lstGlassesArepo.Name);
            PresentationUtility.RestoreFromAppearanceInfo(this.lstGlassesArepoH28, this.lstGlassesArepoH28.Name);
        }
        #endregion Methods

        #region IContent Members
        /// <summary>
        /// Does nothing, because Init fills the lists directly.
        /// </summary>
        public void SetDataContext(BindManager binder) { }
        #endregion IContent Members

        #region Event Handler
        private void onPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this.imeFlag = false;
        }
        private void onPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            this.imeFlag = true;
        }
        private void onPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // Once the composing text has been deleted, the IME state ends and filtering can
            // resume.
            this.imeFlag = e.TextComposition.CompositionText.Length > 0;
        }

        /// <summary>
        /// Refreshing all three views keeps hidden tabs filtered too, so switching tabs shows the
        /// current filter.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IMEが入力中のときはフィルタリング処理をスキップ
            if (this.imeFlag) return;

            // Update Filter
            CollectionViewSource.GetDefaultView(this.lstGlasses.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(this.lstGlassesArepo.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(this.lstGlassesArepoH28.ItemsSource).Refresh();
        }

        /// <summary>
        /// Saves the list appearance of the tab being left, then restores the appearance of the tab
        /// being entered and toggles the message line.
        /// </summary>
        private void tabGlasses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Save current state
            if (this.lastTabSelectedIndex == 0)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlasses, this.lstGlasses.Name);
            }
            else if (this.lastTabSelectedIndex == 1)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlassesArepo, this.lstGlassesArepo.Name);
            }
            else if (this.lastTabSelectedIndex == 2)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlassesArepoH28, this.lstGlassesArepoH28.Name);
            }
            else
            {
                // Set current tab index
                this.lastTabSelectedIndex = tabGlasses.SelectedIndex;
                return;
            }

            // Restore latest state
            if (this.tabGlasses.SelectedIndex == 0)
            {
                PresentationUtility.RestoreFromAppearanceInfo(this.lstGlasses, this.lstGlasses.Name);

                // Show/Hide Annotation
                tbkMessage.Visibility = Visibility.Collapsed;
            }
            else if (this.tabGlasses.SelectedIndex == 1)
            {
                PresentationUtility.RestoreFromAppearanceInfo(this.lstGlassesArepo, this.lstGlassesArepo.Name);

                // Show/Hide Annotation
                tbkMessage.Visibility = Visibility.Visible;
            }
            else if (this.tabGlasses.SelectedIndex == 2)
            {
                PresentationUtility.RestoreFromAppearanceInfo(this.lstGlassesArepoH28, this.lstGlassesArepoH28.Name);

                // Show/Hide Annotation
                tbkMessage.Visibility = Visibility.Visible;
            }

            // Set current tab index
            this.lastTabSelectedIndex = tabGlasses.SelectedIndex;
        }

        //ロードが完了したら選択行に移動
        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            // All three lists share this handler, and sender tells which list has loaded.
            ListView targetView = sender as ListView;
            if (targetView == null)
                return;

            ObservableCollection<GlassSearchDc> itemSource = (ObservableCollection<GlassSearchDc>)targetView.ItemsSource;
            GlassSearchDc selectedGlass = itemSource.FirstOrDefault(x => x.ID == this.SelectedID);
            // With no match the first row is selected, which in tab 0 is the "(直接入力)" row.
            if (selectedGlass == null)
                selectedGlass = itemSource.First();

            targetView.SelectedItem = selectedGlass;
            targetView.ScrollIntoView(selectedGlass);
            ((ListBoxItem)targetView.ItemContainerGenerator.ContainerFromItem(selectedGlass))?.Focus();

            // The handler detaches itself so later Loaded events on the same list don't move the
            // selection back.
            targetView.Loaded -= this.listView_Loaded;
        }

        // ヘッダークリックを抑止する ※固定幅のため動いてしまう
        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press as handled stops the column header from acting on it.
            e.Handled = true; // Prevent resizing
        }

        /// <summary>
        /// A double-click confirms the way OK does, using the current tab's selection.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the visible tab's selection counts. If nothing is selected, SelectedID and
            // Result stay unchanged and the window still closes.
            GlassSearchDc selected = null;
            if (this.tabGlasses.SelectedIndex == 0)
            {
                selected = this.lstGlasses.SelectedItem as GlassSearchDc;
            }
            else if (this.tabGlasses.SelectedIndex == 1)
            {
                selected = this.lstGlassesArepo.SelectedItem as GlassSearchDc;
            }
            else if (this.tabGlasses.SelectedIndex == 2)
            {
                selected = this.lstGlassesArepoH28.SelectedItem as GlassSearchDc;
            }
            if (selected != null)
            {
                this.SelectedID = selected.ID;
                this.Result = true;
            }

            // Close raises Closing, which saves the window and current-tab appearance.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the current tab's list is saved here, because tabs already left were saved in
        /// tabGlasses_SelectionChanged.
        /// </summary>
        private void SearchGlassWindow_Closing(object sender, CancelEventArgs e)
        {
            PresentationUtility.SaveToAppearanceInfo(this);
            // Save data of current tab
            if (this.tabGlasses.SelectedIndex == 0)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlasses, this.lstGlasses.Name);
            }
            else if (this.tabGlasses.SelectedIndex == 1)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlassesArepo, this.lstGlassesArepo.Name);
            }
            else if (this.tabGlasses.SelectedIndex == 2)
            {
                PresentationUtility.SaveToAppearanceInfo(this.lstGlassesArepoH28, this.lstGlassesArepoH28.Name);
            }
        }

        #endregion Event Handler

        /// <summary>
        /// The match is case-insensitive because both sides go through ToUpper, and a row passes on
        /// a substring of its ID, name or note. Example: typing "me" becomes "ME" and matches ID
        /// "12_ME". An empty filter shows every row.
        /// </summary>
        private bool userFilter(object item)
        {
            if (string.IsNullOrEmpty(this.txtFilter.Text))
                return true;

            var value = this.txtFilter.Text.ToUpper();
            var rec = item as GlassSearchDc;
            // ID
            if (rec.ID.ToUpper().Contains(value))
                return true;
            // 窓名
            var name = ((Belnedex.CommonEntity.GlassEntity)rec).Name;
            if (!string.IsNullOrEmpty(name) && name.ToUpper().Contains(value))
                return true;
            // 備考
            if (!string.IsNullOrEmpty(rec.Note) && rec.Note.ToUpper().Contains(value))
                return true;

            return false;
        }
    }

    //Glassクラスのラップ
    class GlassSearchDc : Model.Entity.Glass
    {
        public bool IsSelected
        {
            get;
            set;
        }

        public string GlassID
        {
            get
            {
                // Returns the part of ID before the first underscore: "12_ME" gives "12", and "12"
                // is returned whole.
                int underbarIndex = this.ID.IndexOf('_');
                if (underbarIndex < 0)
                    return this.ID;
                return this.ID.Substring(0, underbarIndex);
            }
        }

        public string FurnitureType
        {
            get
            {
                int underbarIndex = this.ID.IndexOf('_');
                if (underbarIndex < 0)
                    return "";

                // The whole suffix from the first underscore must match, so "12_ME" gives "金属製"
                // while "12_ME_2" or "12_XX" gives an empty string.
                switch(this.ID.Substring(underbarIndex))
                {
                    case "_ME":
                        return "金属製";

                    case "_WP":
                        return "木製・樹脂製";

                    case "_MP":
                        return "金属木複合製・金属樹脂複合製";

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Each row gets the 16x16 window-glass component icon when it is created.
        /// </summary>
        public BitmapImage GlassIcon
        {
            get;
            set;
        } = PresentationUtility.Get16x16Icon(CommonEntity.Building.ComponentTypes.窓ガラス);
    }
}
