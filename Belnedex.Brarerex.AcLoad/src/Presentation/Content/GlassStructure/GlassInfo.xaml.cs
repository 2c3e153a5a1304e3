/*
 * Drives the detail panel for one glass symbol row: a symbol text box, a button that assigns a new
 * unique symbol, and a default window-roof combo box. On load the combo list is rebuilt from the
 * window-roof name list, with a leading entry "(なし)" of ID 0, but only when the list has actually
 * changed. The current selection is kept if that roof still exists, and the page's change flag is
 * preserved. When the panel is bound to another row, a default roof ID that is not in the list is
 * reset to 0.
 */
using log4net;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF.C1;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS.Entity.Property;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Command;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Base.Ledger;
using Belnedex.Brarerex.AcLoad6.Model.Search;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    public partial class GlassInfo : ContentUserControl
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GlassInfo()  : this(null)
        {
            // デザイナモードの場合
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // コンポーネントを初期化
                InitializeComponent();
                // 画面表示を初期化
                Init();
            }
        }

        #endregion

        #region メンバ変数

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GlassInfo(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }


        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 親メソッド呼び出し
            base.Init();

            #region 各イベント ～ グリッド、ボタンなどが配置された後に記述

            // Removing the handler before adding it keeps GlassInfo_Loaded attached once if Init
            // is called again.
            Loaded -= new RoutedEventHandler(GlassInfo_Loaded);
            Loaded += new RoutedEventHandler(GlassInfo_Loaded);

            txtSymbol.PreviewLostKeyboardFocus += txtSymbol_PreviewLostKeyboardFocus;
            btnAddNew.Click += btnAddNew_Click;
            cmbDefaultRoof.DataContextChanged += cmbDefaultRoof_DataContextChanged;

            #endregion

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }

        #endregion

        #region データのセット

        /// <summary>
        /// データのセット
        /// </summary>
        /// <param name="binder">データバインダ</param>
        public override void SetDataContext(BindManager binder)
        {
            // 親メソッド呼び出し
            base.SetDataContext(binder);
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 窓ガラス画面起動後のイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">ルート イベント情報</param>
        void GlassInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Builds the new list and compares it entry by entry with the old one. Example: an old
            // list of (0,(5,A),(7,B)) and new roofs (5,A),(8,C) differ at position 2, because ID 7
            // is not 8. Roofs with ID 0 or a blank name are left out.
            var prevItemsSource = cmbDefaultRoof.ItemsSource as ObservableCollection<DefaultRoofDc>;
            var itemsSource = new ObservableCollection<DefaultRoofDc>();
            var isChanged = false;
            itemsSource.Add(new DefaultRoofDc() { ID = 0, Name = "(なし)" });

            foreach (var item in BM.PageData.GlassStructure.WindowRoof.NameListItemSource)
            {
                if (item.ID != 0 && !string.IsNullOrWhiteSpace(item.Name))
                {
                    itemsSource.Add(new DefaultRoofDc() { ID = item.ID, Name = item.Name });
                    if (!isChanged && prevItemsSource != null && prevItemsSource.Count >= itemsSource.Count)
                    {
                        isChanged = (prevItemsSource[itemsSource.Count - 1].ID != item.ID
                                  || prevItemsSource[itemsSource.Count - 1].Name != item.Name);
                    }
                }
            }

            // A change in the number of entries also counts as a change, which covers entries
            // added past the old list's end.
            if (prevItemsSource == null || prevItemsSource.Count != itemsSource.Count)
                isChanged = true;

            if (!isChanged)
                return;

            // The change flag is saved and restored so that rebuilding the list and reselecting an
            // entry are not treated as user edits.
            var temp = WM.IsViewPageDataContextChanged;

            // If nothing is selected the value is -1, and that value is not remapped.
            var selectedValue = (int)(cmbDefaultRoof.SelectedValue ?? -1);
            cmbDefaultRoof.ItemsSource = itemsSource;

            cmbDefaultRoof.SelectedValue = selectedValue;
            // A previously selected roof that no longer exists in the list falls back to 0,
            // "(なし)".
            if (selectedValue != -1 && cmbDefaultRoof.SelectedValue == null)
            {
                cmbDefaultRoof.SelectedValue = 0;
            }
            WM.IsViewPageDataContextChanged = temp;
        }
        /// <summary>
        /// If the box is not empty and focus is moving to the add-new button, the typed text is
        /// written to Name directly. Handling the preview event keeps focus in the box.
        /// </summary>
        void txtSymbol_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (txtSymbol.Text != ""
                && btnAddNew.Equals(e.NewFocus))
            {
                (txtSymbol.DataContext as GlassSymbolNameDc).Name = txtSymbol.Text;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Focus returns to the symbol box first. Without a GlassSymbolNameDc context the button
        /// does nothing.
        /// </summary>
        void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            txtSymbol.Focus();

            var data = this.DataContext as GlassSymbolNameDc;
            if (data == null)
                return;

            // 窓ガラス符号の設定
            data.Name = GlassStructure.GetUniqueName(ComponentTypes.ガラス, null);

            // The generated name counts as an edit, so the page's change flag is set.
            WM.IsViewPageDataContextChanged = true;
        }


        /// <summary>
        /// デフォルト庇のデータコンテキスト変更時
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント情報</param>
        void cmbDefaultRoof_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DefaultWindowRoofID of -1 is left as it is, and nothing happens before the combo
            // list has been built.
            var newGlass = e.NewValue as GlassSymbolNameDc;
            if (newGlass == null
                || newGlass.DefaultWindowRoofID == -1)
                return;

            var itemSource = cmbDefaultRoof.ItemsSource as ObservableCollection<DefaultRoofDc>;
            if (itemSource == null)
                return;

            // An ID that is not in the current list, for example a deleted roof, is reset to 0,
            // "(なし)".
            if (!itemSource.ToList().Exists(x => x.ID == newGlass.DefaultWindowRoofID))
            {
                newGlass.DefaultWindowRoofID = 0;
            }
        }
        #endregion
    }
}
