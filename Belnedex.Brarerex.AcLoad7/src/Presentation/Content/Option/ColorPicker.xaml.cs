/*
 * Resets every color setting to its default after a Yes/No confirmation. It walks the logical
 * children of grdColorPickers and handles each C1ColorPicker whose SelectedBrush is bound. For
 * each one, it reads the same-named property from a freshly constructed SettingInfo, writes that
 * value onto the binding's data item by reflection, and refreshes the picker from its source.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad7.Common;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using WinForms = System.Windows.Forms;
using System.Windows.Shapes;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System.Windows.Threading;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.Common.Logging;
using static Belnedex.CommonEntity.Building;
using C1.WPF.FlexGrid;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Option
{
    public partial class ColorPicker : UserControl
    {
        #region // フィールド /////////////////////////////////////////////////////////////

        /// <summary>
        /// Named after the declaring type, so log entries carry the class name.
        /// </summary>
        private readonly ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        #region // コンストラクタ  /////////////////////////////////////////////////////////

        /// <summary>
        ///   コンストラクタ
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();
            this.init();
        }
        /// <summary>
        ///   初期化
        /// </summary>
        private void init()
        { }

        #endregion

        #region // イベントメソッド   /////////////////////////////////////////////////////////

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Answering No returns before the fresh SettingInfo exists, so nothing changes.
            if (MessageBox.Show($"すべての色の設定をリセットし、初期状態に戻します。", "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }
            //リセットのため新しくインスタンスを作成
            SettingInfo newSettingInfo = new SettingInfo();

            // ベーシックGridの要素を回す
            AlriDex.WPF.WPFUtility.OperateLogicalChildren(grdColorPickers, target => {
                // ColorPickerのみ
                if (!(target is C1.WPF.Extended.C1ColorPicker element))
                {
                    return;
                }

                var binding = element.GetBindingExpression(C1.WPF.Extended.C1ColorPicker.SelectedBrushProperty);
                if (binding == null)
                {
                    return;
                }

                if (binding.DataItem == null || binding.ParentBinding.Path == null)
                {
                    return;
                }

                var item = binding.DataItem;

                // The binding path is used as one plain property name; a nested path such as "A.B"
                // resolves to null here and that picker is skipped.
                var bindingProperty = item.GetType().GetProperty(binding.ParentBinding.Path.Path);
                if (bindingProperty == null)
                {
                    return;
                }

                // リセットを実施
                object v = newSettingInfo.GetType().GetProperty(binding.ParentBinding.Path.Path).GetValue(newSettingInfo);
                // The default comes from the property of the same name on the new SettingInfo, so
                // the bound item's property names must match SettingInfo's.
                bindingProperty.SetValue(item, v);

                // The value was written by reflection, outside the binding, so the picker is made
                // to re-read its source and show the reset brush.
                binding.UpdateTarget();

            });


            // ログ出力
            logger.LogDebug("オプション－色のリセット実施 {0}", MethodBase.GetCurrentMethod().Name);
        }
        #endregion

    }
}
