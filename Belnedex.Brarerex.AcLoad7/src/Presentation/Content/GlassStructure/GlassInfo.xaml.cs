/*
 * Code-behind for the glass information view, which edits one GlassSymbolNameDc. Init wires the
 * event handlers: the Add New button focuses the symbol box and assigns a unique glass symbol name
 * through GlassStructure.GetUniqueName, and a focus-loss hook copies the typed text to the model
 * when focus heads to that button. Two DataContextChanged handlers reset eave and louver default
 * IDs that no longer appear in their combo lists. ResetDefaultShielding rebuilds those combo lists
 * from the page data's WindowRoof entries, split by IsWindowRoof.
 */
using C1.WPF;
using C1.WPF.FlexGrid;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 窓ガラス構成_ガラス情報ビュー.xaml の相互作用ロジック
    /// </summary>
    public partial class GlassInfo : ContentUserControl
    {
        /// <summary>
        /// Parameterless form for the XAML designer: it chains to the manager constructor with
        /// null, and only in design mode does it build the XAML tree and run Init itself.
        /// </summary>
        public GlassInfo() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        public GlassInfo(AppWindowManager appWindowManager = null) : base(appWindowManager)
        { }

        public override void Init()
        {
            base.Init();

            // Each handler is removed before it is added, so calling Init more than once still
            // leaves a single subscription per event.
            this.Loaded -= GlassInfo_Loaded;
            this.Loaded += GlassInfo_Loaded;

            // 記号フォーカス喪失_イベント
            txtSymbol.PreviewLostKeyboardFocus -= txtSymbol_PreviewLostKeyboardFocus;
            txtSymbol.PreviewLostKeyboardFocus += txtSymbol_PreviewLostKeyboardFocus;

            // 新規追加ボタン_クリックイベント
            btnAddNew.Click -= btnAddNew_Click;
            btnAddNew.Click += btnAddNew_Click;

            //--------------------------------------------------
            // 庇_線名称変更監視
            //--------------------------------------------------
            // 庇_コンボ_表示データ_変更イベント
            cmbDefaultRoof.DataContextChanged -= cmbDefaultRoof_DataContextChanged;
            cmbDefaultRoof.DataContextChanged += cmbDefaultRoof_DataContextChanged;

            //--------------------------------------------------
            // ルーバ_線名称変更監視
            //--------------------------------------------------
            // ルーバ_コンボ_表示データ_変更イベント
            cmbDefaultLouver.DataContextChanged -= cmbDefaultLouver_DataContextChanged;
            cmbDefaultLouver.DataContextChanged += cmbDefaultLouver_DataContextChanged;
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        //--------------------------------------------------
        // 画面読込完了 後の初期処理
        //--------------------------------------------------
        private void GlassInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        // 記号フォーカス喪失処理
        private void txtSymbol_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // 入力が存在し
            if (txtSymbol.Text != "")
            {
                // フォーカス喪失処理が新規追加ボタンに対してなら
                if (btnAddNew.Equals(e.NewFocus))
                {
                    (txtSymbol.DataContext as GlassSymbolNameDc).Name = txtSymbol.Text; // 入力値をModel側に反映
                    // Marking the preview event handled cancels the focus move, so keyboard focus
                    // stays in the symbol box; the typed text is therefore copied to the model's
                    // Name first, because the box is never left.
                    e.Handled = true;
                    return;
                }
            }
        }

        // 新規追加_ボタンクリック
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            // 記号入力
            txtSymbol.Focus();
            // Focus goes back to the symbol box before this check, so that happens even when the
            // DataContext is not a GlassSymbolNameDc and no name is assigned.
            if (!(this.DataContext is GlassSymbolNameDc schema))
                return;
            // The generated name is unique across the glass and structure groups of the page data,
            // as IsNameExists checks them, and the page is then flagged as having a changed data
            // context.
            schema.Name = GlassStructure.GetUniqueName(Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス);
            WM.IsViewPageDataContextChanged = true;
        }

        //--------------------------------------------------
        // 庇_既定値 へ値を登録
        //--------------------------------------------------
        private void cmbDefaultRoof_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only in View status. An ID of -1 skips the check; otherwise an ID missing from
            // the combo's current items is reset to 0, the "(なし)" entry that resetDefaultShielding
            // puts first. Example: DefaultWindowRoofID 7 with items 0 and 5 becomes 0.
            if (WM.Status != WindowStatus.View)
                return;
            if (!(e.NewValue is GlassSymbolNameDc schema))
                return;
            if (schema.DefaultWindowRoofID == -1)
                return;
            if (!(cmbDefaultRoof.ItemsSource is ObservableCollection<DefaultRoofDc> itemsSource))
                return;
            // NameListItemSource と ItemsSource 不整合時はクリア
            var list = itemsSource.ToList();
            if (!list.Exists(x => x.ID == schema.DefaultWindowRoofID))
                schema.DefaultWindowRoofID = 0;
        }

        //--------------------------------------------------
        // ルーバ_既定値 へ値を登録
        //--------------------------------------------------
        private void cmbDefaultLouver_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same rule as the eave handler, applied to DefaultLouverID against the louver combo's
            // items, which are also DefaultRoofDc entries.
            if (WM.Status != WindowStatus.View)
                return;
            if (!(e.NewValue is GlassSymbolNameDc schema))
                return;
            if (schema.DefaultLouverID == -1)
                return;
            if (!(cmbDefaultLouver.ItemsSource is ObservableCollection<DefaultRoofDc> itemsSource))
                return;
            // NameListItemSource と ItemsSource 不整合時はクリア
            var list = itemsSource.ToList();
            if (!list.Exists(x => x.ID == schema.DefaultLouverID))
                schema.DefaultLouverID = 0;
        }

        /// <summary>
        /// Both combos are rebuilt from the same source list: the eave combo takes entries with
        /// IsWindowRoof true, the louver combo those with it false.
        /// </summary>
        public void ResetDefaultShielding()
        {
            resetDefaultShielding(cmbDefaultRoof, true);
            resetDefaultShielding(cmbDefaultLouver, false);
        }

        private void resetDefaultShielding(ComboBox cmb, bool isWindowRoof)
        {
            // srcList is null when the combo holds no DefaultRoofDc collection yet; that case
            // always counts as a change.
            var srcList = cmb.ItemsSource as ObservableCollection<DefaultRoofDc>;
            var dstList = new ObservableCollection<DefaultRoofDc>();
            bool isChanged = false;
            // Slot 0 is always the "(なし)" entry with ID 0, so source entries with ID 0 or a blank
            // name are skipped and that slot stays the only one with ID 0.
            dstList.Add(new DefaultRoofDc() { ID = 0, Name = "(なし)" });
            foreach (WindowRoofSymbolNameDc item in BM.PageData.GlassStructure.WindowRoof.NameListItemSource)
            {
                if (item.ID == 0 || string.IsNullOrWhiteSpace(item.Name))
                    continue;
                if (isWindowRoof && item.IsWindowRoof == false)
                    continue;
                if (isWindowRoof == false && item.IsWindowRoof)
                    continue;
                dstList.Add(new DefaultRoofDc() { ID = item.ID, Name = item.Name });
                // Compares slot by slot while building: each new item sits at dstList.Count - 1
                // and is checked against the same slot of the old list, as long as the old list
                // reaches that far. Example: old [0, 5:A] and new item 5:A match at slot 1, both
                // counts are 2, so nothing is replaced.
                if (!isChanged && srcList != null && srcList.Count >= dstList.Count)
                    isChanged = srcList[dstList.Count - 1].ID != item.ID || srcList[dstList.Count - 1].Name != item.Name;
            }
            // A length difference counts as a change even when every compared slot matched, e.g.
            // old [0, 5, 6] against new [0, 5].
            if (srcList == null || srcList.Count != dstList.Count)
                isChanged = true;
            if (!isChanged)
                return;
            // The page-changed flag is saved here and written back at the end, so swapping the
            // list leaves it as it was.
            var isTemp = WM.IsViewPageDataContextChanged;
            // A null selection is recorded as -1. After the swap the old ID is selected again; if
            // it is gone, SelectedValue comes back null and the selection falls back to 0, "(なし)".
            // A prior -1 is not given that fallback.
            int val = (int?)cmb.SelectedValue ?? -1;
            cmb.ItemsSource = dstList;
            cmb.SelectedValue = val;
            if (val != -1 && cmb.SelectedValue == null)
                cmb.SelectedValue = 0;
            WM.IsViewPageDataContextChanged = isTemp;
        }
    }
}
