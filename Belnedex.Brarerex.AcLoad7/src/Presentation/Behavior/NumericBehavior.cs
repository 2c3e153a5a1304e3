/*
 * Restricts an attached TextBox to numeric text. It filters keys and typed characters, sanitizes
 * and checks pasted text, and on losing focus clamps the value to MinValue and MaxValue and pushes
 * any change to the binding source. Typed input and pastes both go through isCheckText, which
 * builds the text as it would read after the edit and rejects it on sign, number format or digit
 * counts. Focus entry saves the window manager's changed flag, and focus exit restores it when the
 * text is unchanged, so a mere visit to the box does not mark the page as edited.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Behavior
{
    /// <summary>
    /// 数値用テキストボックスビヘイビア
    /// </summary>
    public class NumericBehavior : Behavior<TextBox>
    {
        /// <summary>整数部の最大桁数</summary>
        public static readonly DependencyProperty IntegerMaxLengthProperty
                = DependencyProperty.Register(
                    "IntegerMaxLength", typeof(int?), typeof(NumericBehavior),
                    new PropertyMetadata(null));
        public int? IntegerMaxLength
        {
            get { return (int?)GetValue(IntegerMaxLengthProperty); }
            set { SetValue(IntegerMaxLengthProperty, value); }
        }
        /// <summary>小数点以下の最大桁数</summary>
        /// <remarks>0桁の場合は、小数点を入力直前で停止する</remarks>
        public static readonly DependencyProperty DecimalMaxLengthProperty
                = DependencyProperty.Register(
                    "DecimalMaxLength", typeof(int), typeof(NumericBehavior),
                    new PropertyMetadata(0));
        public int DecimalMaxLength
        {
            get { return (int)GetValue(DecimalMaxLengthProperty); }
            set { SetValue(DecimalMaxLengthProperty, value); }
        }
        /// <summary>最小値</summary>
        public static readonly DependencyProperty MinValueProperty
                = DependencyProperty.Register(
                    "MinValue", typeof(decimal?), typeof(NumericBehavior),
                    new PropertyMetadata(null));
        public decimal? MinValue
        {
            get { return (decimal?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>最大値</summary>
        public static readonly DependencyProperty MaxValueProperty
                = DependencyProperty.Register(
                    "MaxValue", typeof(decimal?), typeof(NumericBehavior),
                    new PropertyMetadata(null));
        public decimal? MaxValue
        {
            get { return (decimal?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }


        # region Behavior<TextBox> メンバー
        /// <summary>
        /// ビヘイビアがアタッチされた時の処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            TextBox textBox = AssociatedObject;
            if (null == textBox) return;

            textBox.HorizontalContentAlignment = HorizontalAlignment.Right;

            // イベントの登録
            textBox.GotFocus += onGotFocus;
            textBox.LostFocus += onLostFocus;
            textBox.PreviewKeyDown += onPreviewKeyDown;
            textBox.PreviewTextInput += onPreviewTextInput;

            // Pastes do not raise PreviewTextInput, so they get their own handler that cancels the
            // default paste and applies a filtered one.
            DataObject.AddPastingHandler(textBox, onPasting);
        }

        /// <summary>
        /// ビヘイビアがデタッチされた時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            // Removes exactly the handlers added in OnAttached.
            base.OnDetaching();

            TextBox textBox = AssociatedObject;
            if (null == textBox) return;

            // イベントの登録解除
            textBox.GotFocus -= onGotFocus;
            textBox.LostFocus -= onLostFocus;
            textBox.PreviewKeyDown -= onPreviewKeyDown;
            textBox.PreviewTextInput -= onPreviewTextInput;

            DataObject.RemovePastingHandler(textBox, onPasting);
        }

        #endregion
        // ログ
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        // Focusを得た場合
        void onGotFocus(Object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null == textBox) return;

            // Saves the text exactly as shown on entry, for the comparison in onLostFocus.
            previewText = textBox.Text;
            // 「,」 3桁ごとにカンマ区切りだったものを、区切りなし
            if (null != textBox.Text) textBox.Text = textBox.Text.Replace(",", "");

            // IMEを常に無効
            InputMethod.Current.ImeState = InputMethodState.Off;

            // 状態を退避
            changeStatus = AppWindowManager.Get("").IsViewPageDataContextChanged;
        }

        // Focusを失った場合
        void onLostFocus(Object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null == textBox) return;
            // Clamping runs before the comparison, so a value rewritten by clamping counts as a
            // change and the changed flag keeps its current value.
            checkValue(textBox);

            // テキストがフォーカス取得時から変わっていない場合は、Windowの状態を戻す
            if (previewText == textBox.Text)
            {
                // Restores the flag saved in onGotFocus, which drops any changed mark raised while
                // the box was being visited.
                AppWindowManager.Get("").IsViewPageDataContextChanged = changeStatus;
            }
        }

        // 事前テキスト入力を検証する
        void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            // Space and IME-processed keys are blocked at the key level, so neither can insert
            // text past the character filter in onPreviewTextInput.
            if (e.Key == Key.Space) e.Handled = true;

            if (e.Key == Key.ImeProcessed) e.Handled = true;
        }

        void onPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null == textBox) return;

            string ignore = "";
            bool isCheck = isCheckText(textBox, e.Text, ref ignore);
            // The candidate text is not needed for typing; marking the event handled when the
            // check fails drops the character.
            e.Handled = !isCheck;
        }

        // 貼り付け時のイベント
        void onPasting(Object sender, DataObjectPastingEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (null == textBox) return;

            string pasteText = e.DataObject.GetData(typeof(string)) as string;
            // Data that is not a string becomes null here and then empty after validateValue, so
            // such a paste inserts nothing.
            pasteText = validateValue(pasteText);
            if (!string.IsNullOrEmpty(pasteText))
            {
                string tempNewText = "";
                if (isCheckText(textBox, pasteText, ref tempNewText))
                {
                    // Counts the characters after the replaced selection so the caret can land
                    // right after the pasted text. For "1234" with "23" selected, pastBack is 1
                    // and the caret ends up before the "4".
                    int pastBack = textBox.Text.Length - (textBox.SelectionStart + textBox.SelectionLength);
                    textBox.Text = tempNewText;
                    textBox.SelectionStart = textBox.Text.Length - pastBack;
                }
            }
            // The default paste is cancelled whether or not the filtered text was accepted, so
            // only the checked text can enter the box.
            e.CancelCommand();
            e.Handled = true;
        }

        // テキスト入力値をチェックして、有効な数値表現だけを返します。
        private string validateValue(string text)
        {
            // Keeps only digits, minus signs and, when decimals are allowed, periods, in their
            // original order. For example "1,234.5円" becomes "1234.5", or "12345" when
            // DecimalMaxLength is 0.
            string result = "";
            if (null == text) return result;
            char[] valid_chrs = text.ToCharArray();
            foreach (char chr in valid_chrs)
            {
                if (System.Text.RegularExpressions.Regex.Match(chr.ToString(), "^[-0-9]$").Success)
                {
                    //  数値とマイナス記号は、有効文字として追加します。
                    result += chr;
                }
                else if ((chr.Equals('.')) && (DecimalMaxLength != 0))
                {
                    //  桁数指定で「0」が設定されていなければ、小数点を有効文字として追加します。
                    result += chr;
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether inserting addText over the current selection still leaves an acceptable
        /// number, and hands the resulting text back through newText for onPasting. A lone comma, a
        /// period when DecimalMaxLength is 0, and a minus when MinValue is zero or more are refused
        /// before that text is built. A bare "-" passes so that a negative number can be started.
        /// Otherwise the text must parse as a decimal, with at most IntegerMaxLength integer digits
        /// (sign ignored) and at most DecimalMaxLength decimal digits.
        /// </summary>
        private bool isCheckText(TextBox textBox, string addText, ref string newText)
        {
            // 3桁ごとの「,」区切りを禁止
            if (addText == ",") return false;

            // 小数点禁止
            if ((DecimalMaxLength == 0) && (addText == ".")) return false;

            if (MinValue != null)
            {
                if (MinValue >= 0 && addText == "-") return false;
            }

            // 入力後の新しいテキストを作成
            newText = textBox.Text.Substring(0, textBox.SelectionStart) +
                     addText +
                     textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);
            // マイナスはOK
            if (newText == "-") return true;

            // マイナスが先頭以外にあったら禁止
            if ((newText.Length >= 1) && (newText.Substring(1).IndexOf("-") >= 0)) return false;

            // 数値か?
            decimal val;
            // The parse accepts partial forms such as "1." and ".5", so a decimal can be typed one
            // character at a time.
            if (!decimal.TryParse(newText, out val)) return false;

            // 桁数チェック
            var parts = newText.Split('.');

            // 整数部チェック
            if ((IntegerMaxLength != null) && (IntegerMaxLength > 0) && (parts[0].Replace("-", "").Length > IntegerMaxLength)) return false;

            // 小数部チェック
            int decimalMaxLength = DecimalMaxLength;
            // With DecimalMaxLength 2, "3.14" passes and "3.141" is refused. A null or
            // non-positive IntegerMaxLength leaves the integer part unlimited.
            if ((2 <= parts.Length) && (decimalMaxLength < parts[1].Length))
            {
                return false;
            }

            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
            return true;
        }

        // フォーカスを失うタイミングでの補正（キーを押してから入力されるため）
        private void checkValue(TextBox textBox)
        {
            decimal val;
            // Text that does not parse, such as an empty box or a lone "-", is left as it is.
            if (!decimal.TryParse(textBox.Text, out val)) return;
            // MaxValue is only tested when the minimum did not apply. With a min of 0 and a max of
            // 100, "-5" becomes 0 and "250" becomes 100.
            if (MinValue != null && val < MinValue.Value)
            {
                val = MinValue.Value;
            }
            else if (MaxValue != null)
            {
                if (val > MaxValue.Value) val = MaxValue.Value;
            }

            // Rewriting through ToString also normalizes the text, so "007" becomes "7". The new
            // text is then pushed to the binding source straight away.
            string valueText = val.ToString();
            if (textBox.Text != valueText)
            {
                textBox.Text = valueText;
                var exp = textBox.GetBindingExpression(TextBox.TextProperty);
                exp?.UpdateSource();
            }
            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
        }
        /// <summary>
        /// The window manager's changed flag as it was on focus entry, restored on exit when the
        /// text is unchanged.
        /// </summary>
        private bool changeStatus;
        /// <summary>
        /// The text as it was on focus entry, compared on exit.
        /// </summary>
        private string previewText;
    }
}
