/*
 * Decorates a read-only numeric TextBlock. When attached, it right-aligns the block and rebuilds
 * its Text binding so values show with group separators and a fixed number of decimals, then
 * subscribes to TargetUpdated. Each time the binding pushes a new value, the displayed text is
 * parsed back into a decimal and compared with MinValue and MaxValue. The block's Style then
 * switches between an error style and the style it had when the behavior was attached.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using AlriDex.WPF.BrarerexAL.Presentation;
using AlriDex.WPF.BrarerexAL.Presentation.Behavior;

namespace Belnedex.Brarerex.AcLoad.Presentation.Behavior
{
    /// <summary>
    /// 数値用テキストブロックビヘイビア
    /// </summary>
    public class NumericDispBehavior : Behavior<TextBlock>
    {
        /// <summary>小数点以下の最大桁数</summary>
        public static readonly DependencyProperty DecimalMaxLengthProperty
                = DependencyProperty.Register(
                    "DecimalMaxLength", typeof(int), typeof(NumericDispBehavior),
                    new PropertyMetadata(0));
        /// <summary>
        /// Read only in OnAttached, when the format string is built, so changing it after
        /// attachment leaves the displayed digit count unchanged.
        /// </summary>
        public int DecimalMaxLength
        {
            get { return (int)GetValue(DecimalMaxLengthProperty); }
            set { SetValue(DecimalMaxLengthProperty, value); }
        }
        /// <summary>最小値</summary>
        public static readonly DependencyProperty MinValueProperty
                = DependencyProperty.Register(
                    "MinValue", typeof(decimal?), typeof(NumericDispBehavior),
                    new PropertyMetadata(null));
        /// <summary>
        /// Either bound may be null, meaning no limit on that side. The comparisons are strict, so
        /// a value exactly equal to a bound is not an error.
        /// </summary>
        public decimal? MinValue
        {
            get { return (decimal?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        /// <summary>最大値</summary>
        public static readonly DependencyProperty MaxValueProperty
                = DependencyProperty.Register(
                    "MaxValue", typeof(decimal?), typeof(NumericDispBehavior),
                    new PropertyMetadata(null));
        public decimal? MaxValue
        {
            get { return (decimal?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        /// <summary>
        /// When this is null, checkValue falls back to the application resource named by
        /// Constant.TextBlockErrorStyle.
        /// </summary>
        public static readonly DependencyProperty ErrorStyleProperty = DependencyProperty.Register(
            "ErrorStyle", typeof(Style), typeof(NumericDispBehavior),
            new PropertyMetadata(null));
        /// <summary>エラー時に適用するスタイル</summary>
        public Style ErrorStyle
        {
            get { return (Style)GetValue(ErrorStyleProperty); }
            set { SetValue(ErrorStyleProperty, value); }
        }

        #region Behavior<TextBlock> メンバー
        /// <summary>
        /// ビヘイビアがアタッチされた時の処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            TextBlock textBlock = AssociatedObject;
            if (null == textBlock) return;
            // Captured before any error style is applied so that checkValue can restore it. It may
            // be null, in which case a new empty TextBlock style is used instead.
            originalStyle = textBlock.Style;

            // Alignment
            textBlock.HorizontalAlignment = HorizontalAlignment.Right;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Padding = new Thickness(0, 0, 4, 0);

            // TextのBinding情報を退避
            Binding bind = BindingOperations.GetBinding(textBlock, TextBlock.TextProperty);
            if (null != bind)
            {
                // The new binding keeps only the path of the old one, so it resolves against the
                // TextBlock's DataContext.
                string path = bind.Path.Path;
                BindingOperations.ClearBinding(textBlock, TextBlock.TextProperty);
                Binding newBind = new Binding(path);

                // With DecimalMaxLength 2 this builds "{0:N2}", so 1234.5 is shown as 1,234.50
                // where the group separator is a comma. checkValue strips those commas again
                // before parsing.
                newBind.StringFormat = "{0:N" + DecimalMaxLength.ToString() + "}";
                // Required for TargetUpdated to be raised. Without it onTargetUpdated never runs
                // and no range check happens.
                newBind.NotifyOnTargetUpdated = true;

                // Null値の場合は空文字を表示する（距離が入っていない場合に0を表示されるため）
                newBind.TargetNullValue = "";
                textBlock.SetBinding(TextBlock.TextProperty, newBind);
            }

            // ターゲット（View）の更新後
            textBlock.TargetUpdated += onTargetUpdated;

        }
        /// <summary>
        /// ビヘイビアがデタッチされた時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            TextBlock textBlock = AssociatedObject;
            if (null == textBlock) return;
            // Only the event is unhooked. The rebuilt binding, the alignment, the padding and any
            // style set by checkValue stay on the TextBlock.
            textBlock.TargetUpdated -= onTargetUpdated;
        }

        #endregion
        // ログ
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // アタッチ時のスタイル
        private Style originalStyle;

        /// <summary>コントロールの更新後＝》数値チェックすること</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void onTargetUpdated(object sender, DataTransferEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (null == textBlock) return;

            checkValue(textBlock);
        }

        /// <summary>チェック</summary>
        /// <param name="textBlock"></param>
        /// <param name="newValue">NULL：現在値で。指定：判定対象</param>
        private void checkValue(TextBlock textBlock, decimal? newValue = null)
        {
            // With no value passed, the text currently shown is checked. Empty text, including a
            // null source shown as "", means no value and no error. Text that fails to parse
            // leaves the current style untouched.
            if (newValue == null)
            {
                if (textBlock.Text == "")
                {
                    newValue = null;
                }
                else
                {
                    decimal val;
                    if (!decimal.TryParse(textBlock.Text.Replace(",", ""), out val)) return;
                    newValue = val;
                }
            }

            // 範囲外かどうかを判定する
            bool isError = false;

            // Example: with MinValue 0 and MaxValue 100, displayed "120.00" parses to 120, which
            // exceeds MaxValue, so isError becomes true and the error style is applied.
            if (newValue != null)
            {
                isError |= (MinValue != null && newValue < MinValue);
                isError |= (MaxValue != null && newValue > MaxValue);
            }

            // The original style (or a fresh empty style) resets any earlier error style when the value is back in range.
            object style = originalStyle ?? new Style(typeof(TextBlock));
            if (isError)
            {
                style = ErrorStyle;
                if (style == null)
                {
                    // Resolves the named resource through a service-provider object, and the
                    // result is applied as the Style value below.
                    style = (new DynamicResourceExtension(Belnedex.Brarerex.AcLoad.Common.Constant.TextBlockErrorStyle)).ProvideValue(new Belnedex.Brarerex.AcLoad.Model.Logic.ServiceProviderDynamicResource());
                }

            }
            textBlock.SetValue(TextBlock.StyleProperty, style);

            logger.Debug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
        }
    }
}
