/*
 * Shows the document's glass entries (BM.DocData.Glasses) in three tabbed lists so the user can
 * pick one by ID. Init sorts the glasses by ID form, wraps each group in a GlassSearchDc
 * collection, gives all three views the same userFilter, and picks the opening tab from
 * SelectedID. It also attaches a one-time Loaded handler that selects and focuses the matching
 * row. Typing in txtFilter refreshes every view, except while an IME composition is pending, which
 * imeFlag tracks. OK copies the active tab's selected ID into SelectedID and sets Result. Each
 * list's appearance is saved under its Name when its tab is left and when the window closes.
 */
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF.BrarerexAL;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    public partial class SearchGlassWindow : Window, IContent
    {
        /// <summary>
        /// Holds the ID passed in at construction, and after OK with a selected row the chosen ID;
        /// cancel leaves the initial value.
        /// </summary>
        public string SelectedID { get; private set; }
        /// <summary>
        /// Set to true only by OK with a selected row; callers read it after the window has closed.
        /// </summary>
        public bool Result { get; set; }
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();

        ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True while an IME composition has uncommitted text, so txtFilter_TextChanged skips
        /// refreshing the filter.
        /// </summary>
        bool imeFlag;

        /// <summary>
        /// Index of the tab shown before the current change, so tabGlasses_SelectionChanged knows
        /// which list to save; -1 until Init seeds it.
        /// </summary>
        int lastTabSelectedIndex = -1;

        ObservableCollection<GlassSearchDc> glassesItemSource = new ObservableCollection<GlassSearchDc>();
        ObservableCollection<GlassSearchDc> glassesArepoItemSource = new ObservableCollection<GlassSearchDc>();
        ObservableCollection<GlassSearchDc> glassesArepoH28ItemSource = new ObservableCollection<GlassSearchDc>();

        public SearchGlassWindow()
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            // A null ID means there is no preselection, so Init opens the first tab.
            SelectedID = null;

            Init();

            logger.Info(LogUtility.GetEndLog());
        }

        public SearchGlassWindow(string defaultID)
        {
            logger.Info(LogUtility.GetStartLog("defaultID:{0}", defaultID));

            InitializeComponent();

            SelectedID = defaultID;

            Init();

            logger.Info(LogUtility.GetEndLog("defaultID:{0}", defaultID));
        }

        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            var glassStd = new List<Glass>();
            var glassArepo = new List<Glass>();
            var glassArepoH28 = new List<Glass>();

            // 枚举组件构成要素
            foreach (var glass in BM.DocData.Glasses)
            {
                // Numeric IDs split at 1000, e.g. "12" goes to the first list and "1500" to the
                // second; an ID that does not parse, such as "12_AL", goes to the third.
                if (int.TryParse(glass.ID, out int id))
                {
                    // 纯数字ID：小于1000的是标准，其余是Arepo
                    if (id < 1000)
                    {
                        glassStd.Add(glass);
                    }
                    else
                    {
                        glassArepo.Add(glass);
                    }
                }
                else
                {
                    // 非数字ID视为旧版Arepo
                    glassArepoH28.Add(glass);
                }
            }

            // Each group is turned into a GlassSearchDc collection so rows get the GlassID,
            // FurnitureType and icon properties.
            glassesItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(glassStd, true);
            // The extra row with ID "0" sits only at the top of the first list and is filtered
            // like any other row.
            glassesItemSource.Insert(0, new GlassSearchDc() { ID="0",Name="(直接入力)" });
            lstGlasses.ItemsSource = glassesItemSource;
            // All three views share userFilter, so one filter text applies to every tab.
            CollectionViewSource.GetDefaultView(lstGlasses.ItemsSource).Filter = userFilter;

            glassesArepoItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(glassArepo, true);
            lstGlassesArepo.ItemsSource = glassesArepoItemSource;
            CollectionViewSource.GetDefaultView(lstGlassesArepo.ItemsSource).Filter = userFilter;

            glassesArepoH28ItemSource = ReflectionUtility.CopyInstance<ObservableCollection<GlassSearchDc>>(glassArepoH28, true);
            lstGlassesArepoH28.ItemsSource = glassesArepoH28ItemSource;
            CollectionViewSource.GetDefaultView(lstGlassesArepoH28.ItemsSource).Filter = userFilter;

            // Tab choice follows where SelectedID is found: null or a first-list ID gives tab 0,
            // an ID in the second list gives tab 1, and any other ID gives tab 2, even one in no
            // list; the Loaded handler then falls back to that list's first row.
            if(SelectedID==null
                || (glassesItemSource.Any(x => x.ID == SelectedID)))
            {
                tabGlasses.SelectedIndex = 0;
                // Removing before adding keeps the handler from being attached twice if Init runs
                // again.
                lstGlasses.Loaded -= listView_Loaded;
                lstGlasses.Loaded += listView_Loaded;
                // tbkMessage is hidden for the first tab and shown for the other two;
                // tabGlasses_SelectionChanged keeps the same rule.
                tbkMessage.Visibility = Visibility.Collapsed;
            }
            else if (glassesArepoItemSource.Any(x => x.ID == SelectedID))
            {
                tabGlasses.SelectedIndex = 1;
                lstGlassesArepo.Loaded -= listView_Loaded;
                lstGlassesArepo.Loaded += listView_Loaded;
                tbkMessage.Visibility = Visibility.Visible;
            }
            else
            {
                tabGlasses.SelectedIndex = 2;
                lstGlassesArepoH28.Loaded -= listView_Loaded;
                lstGlassesArepoH28.Loaded += listView_Loaded;
                tbkMessage.Visibility = Visibility.Visible;
            }
            // Seeding this lets the first tab change save the appearance of the tab that opened.
            lastTabSelectedIndex = tabGlasses.SelectedIndex;

            // These three handlers maintain imeFlag for txtFilter_TextChanged.
            TextCompositionManager.AddPreviewTextInputHandler(txtFilter, onPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(txtFilter, onPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(txtFilter, onPreviewTextInputUpdate);

            txtFilter.TextChanged += txtFilter_TextChanged;

            tabGlasses.SelectionChanged += tabGlasses_SelectionChanged;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;

            this.Closing += SearchGlassWindow_Closing;

            this.RestoreFromAppearanceInfo();

            // Each list restores its own appearance under its Name, matching the keys used when
            // saving.
            lstGlasses.RestoreFromAppearanceInfo(lstGlasses.Name);
            lstGlassesArepo.RestoreFromAppearanceInfo(lstGlassesArepo.Name);
            lstGlassesArepoH28.RestoreFromAppearanceInfo(lstGlassesArepoH28.Name);

            logger.Info(LogUtility.GetEndLog());
        }

        public void SetDataContext(BindManager binder)
        {
        }

        private void onPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            imeFlag = false;
        }

        private void onPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            imeFlag = true;
        }

        private void onPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // The flag stays set while composition text remains; an emptied composition clears it
            // so later edits refresh the filter.
            imeFlag = (e.TextComposition.CompositionText.Length > 0);
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // During composition the view is left as is; committing raises PreviewTextInput, which
            // clears the flag before the text changes, so the TextChanged that follows filters
            // with the final text.
            if (imeFlag)
                return;

            // Hidden tabs are refreshed too, so switching tabs shows lists already filtered by the
            // current text.
            CollectionViewSource.GetDefaultView(lstGlasses.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(lstGlassesArepo.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(lstGlassesArepoH28.ItemsSource).Refresh();
        }

        private void tabGlasses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab切换，保存上次Tab外观信息数值
            if (lastTabSelectedIndex == 0)
            {
                lstGlasses.SaveToAppearanceInfo(lstGlasses.Name);
            }
            else if(lastTabSelectedIndex == 1)
            {
                lstGlassesArepo.SaveToAppearanceInfo(lstGlassesArepo.Name);
            }
            else if (lastTabSelectedIndex == 2)
            {
                lstGlassesArepoH28.SaveToAppearanceInfo(lstGlassesArepoH28.Name);
            }
            else
            {
                // With no earlier tab recorded there is nothing to save, so only the new index is
                // stored.
                lastTabSelectedIndex = tabGlasses.SelectedIndex;
                return;
            }
            // 读取当前Tab外观信息数值
            if (tabGlasses.SelectedIndex == 0)
            {
                lstGlasses.RestoreFromAppearanceInfo(lstGlasses.Name);
                tbkMessage.Visibility = Visibility.Collapsed;
            }
            else if (tabGlasses.SelectedIndex == 1)
            {
                lstGlassesArepo.RestoreFromAppearanceInfo(lstGlassesArepo.Name);
                tbkMessage.Visibility = Visibility.Visible;
            }
            else if (tabGlasses.SelectedIndex == 2)
            {
                lstGlassesArepoH28.RestoreFromAppearanceInfo(lstGlassesArepoH28.Name);
                tbkMessage.Visibility = Visibility.Visible;
            }
            // 记录本次打开的Tab序号作为下一次切换的标记
            lastTabSelectedIndex = tabGlasses.SelectedIndex;
        }

        /// <summary>
        /// One-time handler: selects the SelectedID row, or else the first row, scrolls it into
        /// view, focuses its container if one was generated, then detaches itself.
        /// </summary>
        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null)
            {
                return;
            }

            var source = listView.ItemsSource as ObservableCollection<GlassSearchDc>;
            // Searches the whole collection, not just the rows the filter shows.
            var first = source.FirstOrDefault(x => x.ID == SelectedID);
            if (first == null)
            {
                first = source.FirstOrDefault();
            }
            if (first == null)
            {
                // It detaches itself even when the list is empty, so it never runs again.
                listView.Loaded -= listView_Loaded;
                return;
            }

            listView.SelectedItem = first;
            listView.ScrollIntoView(first);
            (listView.ItemContainerGenerator.ContainerFromItem(first) as ListBoxItem)?.Focus();

            listView.Loaded -= listView_Loaded;
        }

        private void listViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the header mouse-down as handled stops it from routing further up.
            e.Handled = true;
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click acts as OK.
            btnOK_Click(sender, new RoutedEventArgs());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the active tab's selection counts; with none, SelectedID and Result stay
            // unchanged, but the window still closes.
            GlassSearchDc selected = null;
            if (tabGlasses.SelectedIndex == 0)
            {
                selected = lstGlasses.SelectedItem as GlassSearchDc;
            }
            else if (tabGlasses.SelectedIndex == 1)
            {
                selected = lstGlassesArepo.SelectedItem as GlassSearchDc;
            }
            else if (tabGlasses.SelectedIndex == 2)
            {
                selected = lstGlassesArepoH28.SelectedItem as GlassSearchDc;
            }

            if (selected != null)
            {
                SelectedID = selected.ID;
                Result = true;
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SearchGlassWindow_Closing(object sender, CancelEventArgs e)
        {
            // Saves the window and only the active list; the other lists were saved when their
            // tabs were left.
            this.SaveToAppearanceInfo();

            if (tabGlasses.SelectedIndex == 0)
            {
                lstGlasses.SaveToAppearanceInfo(lstGlasses.Name);
            }
            else if (tabGlasses.SelectedIndex == 1)
            {
                lstGlassesArepo.SaveToAppearanceInfo(lstGlassesArepo.Name);
            }
            else if (tabGlasses.SelectedIndex == 2)
            {
                lstGlassesArepoH28.SaveToAppearanceInfo(lstGlassesArepoH28.Name);
            }
        }

        #region フィルター処理

        /// <summary>
        /// Case-insensitive substring match on ID, Name or Note through ToUpper; e.g. the text "al"
        /// becomes "AL" and matches the ID "12_AL".
        /// </summary>
        private bool userFilter(object item)
        {
            // フィルター用テキストが無い場合は全て表示対象にする
            if (string.IsNullOrEmpty(txtFilter.Text))
            {
                return true;
            }

            var filter = txtFilter.Text.ToUpper();
            var model = item as GlassSearchDc;

            // IDがマッチしたら表示
            if (model.ID.ToUpper().Contains(filter))
            {
                return true;
            }
            // Nameがマッチしたら表示
            if (!string.IsNullOrEmpty(((GlassEntity)model).Name)
                && ((GlassEntity)model).Name.ToUpper().Contains(filter))
            {
                return true;
            }
            // Noteがマッチしたら表示
            if (!string.IsNullOrEmpty(model.Note)
                && model.Note.ToUpper().Contains(filter))
            {
                return true;
            }

            // 表示しない
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Row item that adds a selection flag, an icon, and the two parts of an underscore ID.
    /// </summary>
    class GlassSearchDc : Glass
    {
        public bool IsSelected { get; set; }
        public string GlassID
        {
            get
            {
                // The ID is split at the first underscore: "12_AL" gives "12", and "12" stays
                // "12".
                int idx = ID.IndexOf('_');
                if (idx >= 0)
                {
                    return ID.Substring(0, idx);
                }
                else
                {
                    return ID;
                }
            }
        }
        public string FurnitureType
        {
            get
            {
                int idx = ID.IndexOf('_');
                if (idx < 0)
                {
                    return "";
                }

                // The suffix runs from the first underscore to the end, so "12_AL" gives "_AL" and
                // the aluminium label, while "12_AL_X" gives "_AL_X" and an empty string.
                switch (ID.Substring(idx))
                {
                    case "_AL":
                        return "アルミ";
                    case "_PL":
                        return "樹脂";
                    case "_AP":
                        return "アルミ樹脂複合";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Each row gets the glass icon from PresentationUtility when it is created.
        /// </summary>
        public BitmapImage GlassIcon { set; get; } = PresentationUtility.Get16x16Icon(ComponentTypes.Glass);
    }
}
