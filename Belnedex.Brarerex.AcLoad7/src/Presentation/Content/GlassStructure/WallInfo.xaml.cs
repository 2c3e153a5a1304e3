/*
 * A WPF user control that edits the header of one wall symbol, a SymbolNameDc held in its
 * DataContext. It shows a title that follows StructureKind and a symbol-name box, and its buttons
 * assign a unique name, import or register user data, or pick an ETD wall type through dialogs.
 * Init wires every handler, so it has to run before any of them respond. Most edits set
 * WM.IsViewPageDataContextChanged to true, but the Loaded handler puts that flag back after
 * refilling the ETD combo box. After an import it redraws the grids inside the WallMaterial and
 * WallValue elements.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using C1.WPF;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;
using static Belnedex.CommonEntity.Building;
using System.Windows.Markup;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure {
    /// <summary>
    /// WallInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class WallInfo : ContentUserControl {
        #region プロパティ

        /// <summary>構造種別</summary>
        public ComponentTypes StructureKind {
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }
        /// <summary>
        /// The change callback rewrites the title on each new value; WPF does not raise it for the
        /// default value, so the title keeps its XAML text until a different kind is set.
        /// </summary>
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register("StructureKind", typeof(ComponentTypes), typeof(WallInfo),
            new PropertyMetadata(default(ComponentTypes), (s, e) => { var c = s as WallInfo; if (c != null) c.onStructureKindChanged(); }));

        #endregion

        /// <summary>
        /// Outside design mode this constructor calls neither InitializeComponent nor Init; it only
        /// passes a null manager to the base constructor.
        /// </summary>
        public WallInfo()
            : this(null) {
            // WPFデザイナーからのエントリポイント
            if (DesignerProperties.GetIsInDesignMode(this)) {
                InitializeComponent();
                Init();
            }
        }

        public WallInfo(AppWindowManager appWindowManager = null)
            : base(appWindowManager) {
        }

        // 名称の変わる見出し
        void onStructureKindChanged() {
            tbkTitle.Text = Constant.WallTypeName(StructureKind) + "記号：";
        }

        public override void Init() {
            base.Init();

            // Removing the handler before adding it keeps a single Loaded subscription when Init
            // runs more than once.
            Loaded -= WallInfo_Loaded;
            Loaded += WallInfo_Loaded;

            txtSymbol.PreviewLostKeyboardFocus += txtSymbol_PreviewLostKeyboardFocus;
            btnAddNew.Click += btnAddNew_Click;
            btnReadUserData.Click += btnReadUserData_Click;
            btnSaveUserData.Click += btnSaveUserData_Click;
            btnSelectETD.Click += btnSelectETD_Click;
        }

        /// <summary>
        /// DataContextをセットするイベント
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder) {
            base.SetDataContext(binder);
        }
        
        private void WallInfo_Loaded(object sender, RoutedEventArgs e) {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // ItemsSourceのインスタンスが別になるとComboBoxが初期化される対策
            var etdWallList = new ObservableCollection<ETDWallDc>() {
                new ETDWallDc(){ ETDWallType=ETDWallType.Ⅱ},
                new ETDWallDc(){ ETDWallType=ETDWallType.Ⅲ},
                new ETDWallDc(){ ETDWallType=ETDWallType.Ⅳ},
                new ETDWallDc(){ ETDWallType=ETDWallType.Ⅴ},
                new ETDWallDc(){ ETDWallType=ETDWallType.Ⅵ},
            };

            // Loaded can fire again whenever the control is shown; an existing
            // ObservableCollection with the same item count (five) means the list is already in
            // place, so it is left untouched.
            if (this.cmbETDType.ItemsSource != null) {
                var oc = this.cmbETDType.ItemsSource as ObservableCollection<ETDWallDc>;
                if ((oc != null) && (oc.Count == etdWallList.Count)) return;
            }

            // If the combo's DataContext is not a SymbolNameDc, ItemsSource is never set here.
            var info = this.cmbETDType.DataContext as SymbolNameDc;
            if (info != null) {
                // Assigning ItemsSource can clear the bound ETDWallType, so the old value and the
                // dirty flag are saved, then written back to undo that side effect.
                bool prevSaved = WM.IsViewPageDataContextChanged;
                var prevValue = info.ETDWallType;

                this.cmbETDType.ItemsSource = etdWallList;
                info.ETDWallType = prevValue;

                // Restoring the flag keeps the refill from counting as a user edit.
                WM.IsViewPageDataContextChanged = prevSaved;
            }
        }

        /// <summary>
        /// 記号名を入力したまま新規ボタンがクリックされたら、入力した記号名を確定してフォーカスの遷移をキャンセルする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void txtSymbol_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // An empty box or focus going anywhere other than the new button lets focus move
            // normally. Otherwise the text is written straight into Name, and marking the event
            // handled cancels the focus change.
            if (txtSymbol.Text != "" && btnAddNew.Equals(e.NewFocus)) {
                (txtSymbol.DataContext as SymbolNameDc).Name = txtSymbol.Text;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 新規ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnAddNew_Click(object sender, RoutedEventArgs e) {
            // Focus goes back to the name box first, and then the name is replaced by one from
            // GlassStructure.GetUniqueName for the current kind.
            txtSymbol.Focus();
            var item = this.DataContext as SymbolNameDc;
            if (item == null) return;

            item.Name = GlassStructure.GetUniqueName(this.StructureKind);

            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// ユーザーデータ取込ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnReadUserData_Click(object sender, RoutedEventArgs e) {
            var dlg = new ReadUserDataWindow();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = WM.MainWindow;
            dlg.StructureKind = this.StructureKind;

            // ShowDialog returns bool?, and only a true result leads to an import; cancelling or
            // closing the dialog does nothing.
            if (dlg.ShowDialog().Value) {
                if (null == dlg.SelectedStructure) return;
                
                var structure = this.DataContext as SymbolNameDc;
                // A confirmation is asked only when at least one existing material row has an ID;
                // answering anything but Yes keeps the current data.
                if (structure.WallMaterialItemsSource.Exists(x => x.ID.HasValue)) {
                    if (MessageBox.Show("既に構成材料が存在します。上書きしますか？",
                        Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
                }
                structure.CopyUserData(dlg.SelectedStructure, dlg.SelectedMaterials);

                // CopyUserData changes the bound data, and these invalidations force both grids to
                // redraw it.
                WallMaterial.c1grdWallMaterial.Invalidate();
                WallValue.c1grdWallValue.Invalidate();
            }
        }

        /// <summary>
        /// ユーザーデータ登録ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSaveUserData_Click(object sender, RoutedEventArgs e) {
            var dlg = new SaveUserDataWindow();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = WM.MainWindow;
            // The dialog gets the current symbol, and its result is not used.
            dlg.SymbolInfo = this.DataContext as SymbolNameDc;
            dlg.ShowDialog();
        }


        /// <summary>
        /// 躯体詳細計算符号選択ボタンのクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSelectETD_Click(object sender, RoutedEventArgs e) {
            var info = this.DataContext as SymbolNameDc;

            ETDWallType? prevEtdWallType = null;
            // Only the five listed types are passed as the initial choice; any other value leaves
            // prevEtdWallType null, so the dialog opens with nothing preselected.
            switch (info.ETDWallType) {
            case ETDWallType.Ⅵ:
            case ETDWallType.Ⅴ:
            case ETDWallType.Ⅳ:
            case ETDWallType.Ⅲ:
            case ETDWallType.Ⅱ:
                prevEtdWallType = info.ETDWallType;
                break;
            default:
                break;
            }

            var dlg = new SearchETDTypeWindow(prevEtdWallType);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = WM.MainWindow;
            if (dlg.ShowDialog().Value) {
                if (dlg.SelectedETDType.HasValue) {
                    info.ETDWallType = dlg.SelectedETDType.Value;
                }
                // An OK result marks the page as changed even when no type was returned.
                WM.IsViewPageDataContextChanged = true;
            }
        }
    }
}
