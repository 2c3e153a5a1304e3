/*
 * Code-behind for a panel of color pickers whose reset button restores default colors. After the
 * user confirms, it walks the logical children of grdColorPickers. For each C1ColorPicker whose
 * SelectedBrush is bound, it copies the same-named property from a fresh SettingInfo into the
 * bound data item and refreshes the picker. The constructor only loads the XAML and logs.
 */
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Option
{
    public partial class ColorPicker
    {
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ColorPicker()
        {
            logger.Info(LogUtility.GetStartLog(""));
            InitializeComponent();

            init();

            logger.Info(LogUtility.GetEndLog(""));
        }

        void init()
        {
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Answering No leaves every color untouched; only Yes continues to the reset.
            if (MessageBox.Show("すべての色の設定をリセットし、初期状態に戻します。", "", MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // A new SettingInfo supplies the default values, and one instance serves every picker
            // in the loop.
            var newSettingInfo = new SettingInfo();
            grdColorPickers.OperateLogicalChildren(target =>
            {
                var picker = target as C1.WPF.Extended.C1ColorPicker;
                if (picker == null) return;

                var bindingExp = picker.GetBindingExpression(C1.WPF.Extended.C1ColorPicker.SelectedBrushProperty);
                // Pickers without a binding on SelectedBrush, or with no data item or path, are
                // skipped and keep their current color.
                if (bindingExp == null || bindingExp.DataItem == null || bindingExp.ParentBinding.Path == null)
                    return;

                var dataItem = bindingExp.DataItem;
                // The whole binding path is used as a single property name, so a nested path such
                // as "A.B" finds no property and that picker is skipped.
                var pi = dataItem.GetType().GetProperty(bindingExp.ParentBinding.Path.Path);
                if (pi == null) return;

                var val = newSettingInfo.GetType()
                                        .GetProperty(bindingExp.ParentBinding.Path.Path)
                                        .GetValue(newSettingInfo, null);

                pi.SetValue(dataItem, val, null);

                // Pushes the newly written source value back into the picker, so it shows the
                // reset color even if the data item raises no change notification.
                bindingExp.UpdateTarget();
            });

            logger.DebugFormat("オプション－色のリセット実施 {0}",System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}
