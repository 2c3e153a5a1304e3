/*
 * Limits a TextBox to MaxLength measured in bytes of Constant.SjisEnc rather than in characters,
 * for typed, IME-composed and pasted text. Typing goes through onPreviewTextInput. The imeOff
 * flag, set by the composition start and update events, chooses between rejecting direct input
 * outright and trimming IME text already placed in the box. Pasting is always cancelled and
 * replaced by the behavior's own insertion of as much of the clipboard text as fits. A MaxLength
 * of 0 disables every check.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Behavior
{
	public class StringBehavior : Behavior<TextBox>
	{
		private ILogger logger = CustomLogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name);
		/// <summary>
		/// Set true when a text composition starts and false when it receives an update, so it
		/// stays true only for input that arrived without intermediate composition updates.
		/// </summary>
		private bool imeOff;

		protected override void OnAttached()
		{
			base.OnAttached();
			TextBox associatedObject = base.AssociatedObject;
			if (associatedObject != null)
			{
				associatedObject.IsUndoEnabled = false;
				associatedObject.HorizontalAlignment = HorizontalAlignment.Stretch;
				TextCompositionManager.AddPreviewTextInputStartHandler(associatedObject, onPreviewTextInputStart);
				TextCompositionManager.AddPreviewTextInputHandler(associatedObject, onPreviewTextInput);
				TextCompositionManager.AddPreviewTextInputUpdateHandler(associatedObject, onPreviewTextInputUpdate);
				DataObject.AddPastingHandler(associatedObject, onPasting);
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			TextBox associatedObject = base.AssociatedObject;
			if (associatedObject != null)
			{
				TextCompositionManager.RemovePreviewTextInputStartHandler(associatedObject, onPreviewTextInputStart);
				TextCompositionManager.RemovePreviewTextInputHandler(associatedObject, onPreviewTextInput);
				TextCompositionManager.RemovePreviewTextInputUpdateHandler(associatedObject, onPreviewTextInputUpdate);
				DataObject.RemovePastingHandler(associatedObject, onPasting);
			}
		}

		private void onPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox == null)
			{
				return;
			}
			string newText = "";
			// Direct input is rejected as a whole when the result would exceed the limit. IME
			// input has already been composed into Text, so it is trimmed in place instead.
			if (imeOff)
			{
				if (!isCheckText(textBox, e.Text, ref newText))
				{
					e.Handled = true;
				}
			}
			else if (!isCheckTextIme(textBox, e.Text, ref newText))
			{
				// The caret is kept at the same distance from the end, so it stays in front of the
				// text that followed it after the leading part is shortened.
				int charsAfterCaret = textBox.Text.Length - textBox.SelectionStart;
				textBox.Text = newText;
				textBox.SelectionStart = textBox.Text.Length - charsAfterCaret;
			}
		}

		private void onPreviewTextInputStart(object sender, TextCompositionEventArgs e)
		{
			if (sender is TextBox)
			{
				imeOff = true;
			}
		}

		private void onPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
		{
			if (sender is TextBox)
			{
				imeOff = false;
			}
		}

		private void onPasting(object sender, DataObjectPastingEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				// For a non-wrapping box, newlines are removed before measuring, so a pasted
				// multi-line text becomes one line.
				string text = e.DataObject.GetData(typeof(string)) as string;
				if (text != null && textBox.TextWrapping == TextWrapping.NoWrap)
				{
					text = text.Replace(Environment.NewLine, "");
				}
				if (!string.IsNullOrEmpty(text))
				{
					string newText = "";
					bool result = isCheckText(textBox, text, ref newText);
					// The characters after the selection are counted from the end so the caret can
					// be put back right after the inserted text.
					int charsAfterSelection = textBox.Text.Length - (textBox.SelectionStart + textBox.SelectionLength);
					textBox.Text = newText;
					textBox.SelectionStart = textBox.Text.Length - charsAfterSelection;
					// When the paste was trimmed, the selection is collapsed to the caret.
					if (!result)
					{
						textBox.SelectionLength = 0;
					}
				}
				// The default paste is always cancelled, including when the clipboard holds no
				// text, since the text has already been written above.
				e.CancelCommand();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Returns true when Text already fits. Otherwise it removes the just-inserted addText
		/// before the caret, when the characters there match it. It then keeps as many leading
		/// characters of addText as still fit, or cuts the remaining text when even that is too
		/// long. The trimmed result goes into newText.
		/// </summary>
		private bool isCheckTextIme(TextBox textBox, string addText, ref string newText)
		{
			logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
			if (textBox.MaxLength == 0)
			{
				return true;
			}
			newText = textBox.Text;
			if (Constant.SjisEnc.GetByteCount(newText) > textBox.MaxLength)
			{
				string textBefore = textBox.Text.Substring(0, textBox.SelectionStart);
				if (textBox.Text.Substring(textBox.SelectionStart - addText.Length, addText.Length) == addText)
				{
					textBefore = textBox.Text.Substring(0, textBox.SelectionStart - addText.Length);
				}
				string textAfter = textBox.Text.Substring(textBox.SelectionStart);
				if (Constant.SjisEnc.GetByteCount(textBefore + textAfter) > textBox.MaxLength)
				{
					newText = cutString(textBefore + textAfter, textBox.MaxLength);
					return false;
				}
				// Every prefix shorter than addText is tried in turn, and the full addText is
				// never tried because it already exceeded the limit. Stopping at the first prefix
				// that exceeds it keeps the longest one that fits.
				for (int i = 0; i < addText.Length; i++)
				{
					string candidate = textBefore + addText.Substring(0, i) + textAfter;
					if (Constant.SjisEnc.GetByteCount(candidate) > textBox.MaxLength)
					{
						break;
					}
					newText = candidate;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the text that would result from replacing the selection with addText. Returns
		/// false when its byte count exceeds MaxLength, with newText holding the longest fitting
		/// prefix of addText. Example: MaxLength 10, surrounding text of 8 one-byte characters and
		/// addText "abc": prefixes of length 0, 1 and 2 give 8, 9 and 10 bytes, so newText gets
		/// "ab" and the result is false.
		/// </summary>
		private bool isCheckText(TextBox textBox, string addText, ref string newText)
		{
			logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
			string textBefore = textBox.Text.Substring(0, textBox.SelectionStart);
			string textAfter = textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);
			newText = textBefore + addText + textAfter;
			if (textBox.MaxLength == 0)
			{
				return true;
			}
			if (Constant.SjisEnc.GetByteCount(newText) > textBox.MaxLength)
			{
				for (int i = 0; i < addText.Length; i++)
				{
					string candidate = textBefore + addText.Substring(0, i) + textAfter;
					if (Constant.SjisEnc.GetByteCount(candidate) > textBox.MaxLength)
					{
						break;
					}
					newText = candidate;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Drops one character at a time from the end until the byte count is at most maxLength.
		/// Example: five characters of two bytes each with maxLength 7 end after three characters
		/// (6 bytes). An empty string is returned only when not even the first character fits.
		/// </summary>
		private string cutString(string value, int maxLength)
		{
			int length = value.Length;
			while (length > 0)
			{
				string text = value.Substring(0, length);
				if (Constant.SjisEnc.GetByteCount(text) <= maxLength)
				{
					return text;
				}
				length--;
			}
			return "";
		}
	}
}
