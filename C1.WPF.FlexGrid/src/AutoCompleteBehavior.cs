/*
 * Adds type-ahead completion to a TextBox. Each typed key looks for the first ListBox item whose
 * text starts with what was typed. It writes that item into the box and selects the part not yet
 * typed, so the next keystroke overwrites it. The list sits in a Popup under the box; Ctrl or
 * Shift with Down can open it, and Enter, Escape, Tab, lost focus or a resize, move or
 * deactivation of the host closes it. Text and selection changes made by the code itself raise
 * ignoreTextChange and ignoreSelectionChange, so the TextChanged and SelectionChanged handlers
 * skip them instead of feeding back into each other.
 */
using C1.Util;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

internal class AutoCompleteBehavior
{
	private TextBox inputBox;

	private Popup popup;

	private ListBox listBox;

	/// <summary>
	/// SetText raises this flag just before writing Text, and the TextChanged event that follows
	/// clears it and skips completion, so text written here is not completed a second time.
	/// </summary>
	private bool ignoreTextChange;

	/// <summary>
	/// SelectItem raises this flag around its own SelectedIndex writes. OnListSelectionChanged then
	/// skips typing and arrow-key moves, and treats other changes, such as a mouse pick, as a
	/// choice that fills the box and closes the drop-down.
	/// </summary>
	private bool ignoreSelectionChange;

	private double maxDropDownHeight;

	private bool autoSelectMatch;

	private bool keyboardNavigationEnabled;

	/// <summary>
	/// Any key other than Backspace or Delete sets this flag. OnTextChanged reads it and clears it,
	/// so with AutoSelectMatch on, deleting characters does not complete the text again.
	/// </summary>
	private bool completeOnTextChange = true;

	/// <summary>
	/// IME composition updates clear this flag, so SelectItem moves the list selection without
	/// overwriting text still being composed. A completing pass of OnTextChanged sets it back.
	/// </summary>
	private bool updateTextOnSelect = true;

	public ICollection ItemsSource
	{
		get
		{
			return SuggestionList.Items;
		}
		set
		{
			SuggestionList.ItemsSource = value;
		}
	}

	public int SelectedIndex
	{
		get
		{
			return SuggestionList.SelectedIndex;
		}
		set
		{
			SelectItem(value);
		}
	}

	public bool IsDropDownOpen
	{
		get
		{
			if (popup != null)
			{
				return popup.IsOpen;
			}
			return false;
		}
		set
		{
			// The state is read before and after because OpenDropDown can return without opening,
			// for example with no items. The changed event fires only on a real open or close.
			bool wasOpen = IsDropDownOpen;
			if (IsDropDownOpen && !value)
			{
				try
				{
					inputBox.SelectAll();
					CloseDropDown();
				}
				catch
				{
				}
			}
			else if (value)
			{
				OpenDropDown();
			}
			if (wasOpen != IsDropDownOpen)
			{
				this.OnIsDropDownOpenChanged(EventArgs.Empty);
			}
		}
	}

	public double MaxDropDownHeight
	{
		get
		{
			return maxDropDownHeight;
		}
		set
		{
			maxDropDownHeight = value;
		}
	}

	public bool AutoSelectMatch
	{
		get
		{
			return autoSelectMatch;
		}
		set
		{
			autoSelectMatch = value;
		}
	}

	public bool KeyboardNavigationEnabled
	{
		get
		{
			return keyboardNavigationEnabled;
		}
		set
		{
			keyboardNavigationEnabled = value;
		}
	}

	public ListBox SuggestionList
	{
		get
		{
			// The list is created on first access. ItemsSource, SelectedIndex and the popup all go
			// through this property, so its handlers are attached once.
			if (listBox == null)
			{
				listBox = new ListBox();
				listBox.BorderBrush = new SolidColorBrush(BorderColor);
				listBox.IsTabStop = false;
				listBox.SelectionChanged += OnListSelectionChanged;
				listBox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
				listBox.PreviewMouseLeftButtonDown += OnListPreviewMouseLeftButtonDown;
			}
			return listBox;
		}
	}

	public event EventHandler IsDropDownOpenChanged;

	public AutoCompleteBehavior(TextBox textBox)
	{
		AutoSelectMatch = true;
		KeyboardNavigationEnabled = true;
		MaxDropDownHeight = 150.0;
		inputBox = textBox;
		textBox.TextChanged += OnTextChanged;
		textBox.LostFocus += OnLostFocus;
		textBox.AddHandler(TextCompositionManager.TextInputUpdateEvent, new TextCompositionEventHandler(OnTextInputUpdate), false);
		textBox.PreviewKeyDown += OnPreviewKeyDown;
	}

	internal bool HasItems()
	{
		if (listBox != null && listBox.Items != null)
		{
			return listBox.Items.Count > 0;
		}
		return false;
	}

	protected virtual void OnIsDropDownOpenChanged(EventArgs e)
	{
		if (IsDropDownOpenChanged != null)
		{
			IsDropDownOpenChanged(this, e);
		}
	}

	private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (SuggestionList.SelectedItem != null)
		{
			SuggestionList.ScrollIntoView(SuggestionList.SelectedItem);
		}
		if (ignoreSelectionChange)
		{
			ignoreSelectionChange = false;
			return;
		}
		if (SuggestionList.SelectedItem != null)
		{
			SetText(SuggestionList.SelectedItem.ToString());
			inputBox.SelectAll();
		}
		IsDropDownOpen = false;
	}

	private void OnTextInputUpdate(object sender, TextCompositionEventArgs e)
	{
		updateTextOnSelect = false;
	}

	private void OnTextChanged(object sender, TextChangedEventArgs e)
	{
		if (ignoreTextChange)
		{
			ignoreTextChange = false;
		}
		else
		{
			if (!HasItems())
			{
				return;
			}
			// The key flag is read and cleared in one step, so only the first text change after a
			// key press may complete.
			bool shouldComplete = completeOnTextChange;
			completeOnTextChange = false;
			if (AutoSelectMatch && !shouldComplete)
			{
				return;
			}
			int typedLength = inputBox.Text.Length;
			int matchIndex = FindMatch();
			// With AutoSelectMatch off and no prefix match, the current selection (or item 0) is
			// used instead. typedLength 0 makes the later Select highlight the whole text.
			if (matchIndex < 0 && !AutoSelectMatch)
			{
				typedLength = 0;
				if (SuggestionList.Items.Count > 0)
				{
					matchIndex = Math.Max(0, SelectedIndex);
				}
				else
				{
					SetText(string.Empty);
				}
			}
			SelectItem(matchIndex);
			if (matchIndex > -1)
			{
				// Example: typed "ap" matches "Apple". SelectItem writes "Apple", then Select(2,
				// 3) highlights "ple", which the next keystroke replaces.
				inputBox.Select(typedLength, inputBox.Text.Length - typedLength);
			}
			updateTextOnSelect = true;
		}
	}

	private void OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Back && e.Key != Key.Delete)
		{
			completeOnTextChange = true;
		}
		if (!KeyboardNavigationEnabled || listBox == null || listBox.Items == null || listBox.Items.Count == 0)
		{
			return;
		}
		int selectedIndex = SelectedIndex;
		switch (e.Key)
		{
		case Key.Return:
		case Key.Escape:
			// Puts the caret after the text and drops the completion highlight before closing.
			inputBox.Select(int.MaxValue, 0);
			if (IsDropDownOpen)
			{
				IsDropDownOpen = false;
				e.Handled = true;
			}
			break;
		case Key.Down:
			// Down on a closed list with Ctrl or Shift opens it. Otherwise Down moves to the next
			// item and wraps from the last item to 0.
			if (!IsDropDownOpen && (ShortcutKeys.IsControlDown() || ShortcutKeys.IsShiftDown()))
			{
				IsDropDownOpen = true;
			}
			else
			{
				SelectItem((selectedIndex >= SuggestionList.Items.Count - 1) ? 0 : (selectedIndex + 1));
			}
			e.Handled = true;
			break;
		case Key.Up:
			// Up from no selection (-1) goes to 0, from 0 wraps to the last item, and otherwise
			// moves up one. With 5 items: 0 becomes 4, 3 becomes 2.
			SelectItem((selectedIndex < 0) ? 0 : ((selectedIndex > 0) ? (selectedIndex - 1) : (SuggestionList.Items.Count - 1)));
			e.Handled = true;
			break;
		case Key.Tab:
			IsDropDownOpen = false;
			break;
		}
	}

	private void OnLostFocus(object sender, EventArgs e)
	{
		if (IsDropDownOpen && !Util.ContainsFocus(inputBox))
		{
			IsDropDownOpen = false;
		}
	}

	private void OnHostChanged(object sender, EventArgs e)
	{
		CloseDropDown();
	}

	private void OpenDropDown()
	{
		if (SuggestionList.Items.Count == 0)
		{
			return;
		}
		// The popup is built once and hooked to the last parent that GetParents returns and to
		// that parent's window. Resizing, moving or deactivating them calls OnHostChanged, which
		// closes the drop-down.
		if (C1.WPF.UIElementEx.GetParents(inputBox, true, false).LastOrDefault() is FrameworkElement frameworkElement)
		{
			if (popup == null)
			{
				popup = new Popup();
				popup.Child = SuggestionList;
				frameworkElement.SizeChanged += OnHostChanged;
				Window window = Window.GetWindow(frameworkElement) ?? ((Application.Current != null) ? Application.Current.MainWindow : (frameworkElement as Window));
				if (window != null)
				{
					window.Deactivated += OnHostChanged;
					window.SizeChanged += OnHostChanged;
					window.LocationChanged += OnHostChanged;
				}
			}
			TextBox textBox = inputBox;
			// Preselects the list entry equal to the current text, if there is one.
			SuggestionList.SelectedItem = inputBox.Text;
			SuggestionList.FontFamily = inputBox.FontFamily;
			SuggestionList.FontSize = inputBox.FontSize;
			SuggestionList.MinWidth = textBox.ActualWidth;
			SuggestionList.MaxHeight = MaxDropDownHeight;
			SuggestionList.Width = double.NaN;
			SuggestionList.Foreground = inputBox.Foreground;
			if (inputBox.Background != null)
			{
				SuggestionList.Background = inputBox.Background;
			}
			// If the first placement throws, the popup stays closed.
			try
			{
				Util.PositionPopup(popup, textBox);
			}
			catch
			{
				return;
			}
			// Opens with Width NaN so the list can measure its own width, then sets the width to
			// at least the box width and places the popup again at the final size.
			popup.IsOpen = true;
			SuggestionList.UpdateLayout();
			SuggestionList.Width = Math.Max(inputBox.ActualWidth, SuggestionList.ActualWidth);
			Util.PositionPopup(popup, textBox);
			if (SuggestionList.SelectedItem != null)
			{
				SuggestionList.ScrollIntoView(SuggestionList.SelectedItem);
			}
		}
	}

	private void CloseDropDown()
	{
		if (popup != null && popup.IsOpen)
		{
			popup.IsOpen = false;
			Util.SetFocus(inputBox);
		}
	}

	private int FindMatch()
	{
		// The search starts at the current selection and wraps, so an item that still matches
		// stays selected. With 4 items and selection 2 the order is 2, 3, 0, 1. Case is ignored.
		int startIndex = Math.Max(0, SelectedIndex);
		for (int i = 0; i < SuggestionList.Items.Count; i++)
		{
			int index = (startIndex + i) % SuggestionList.Items.Count;
			if (SuggestionList.Items[index].ToString().StartsWith(inputBox.Text, StringComparison.OrdinalIgnoreCase))
			{
				return index;
			}
		}
		return -1;
	}

	private void SelectItem(int index)
	{
		if (SuggestionList.Items.Count > 0)
		{
			ignoreSelectionChange = true;
			SuggestionList.SelectedIndex = index;
			ignoreSelectionChange = false;
		}
		if (SuggestionList.SelectedItem != null && updateTextOnSelect)
		{
			SetText(SuggestionList.SelectedItem.ToString());
			inputBox.SelectAll();
		}
	}

	private void SetText(string text)
	{
		// The flag is raised only when the text really changes. An unchanged write raises no
		// TextChanged, so the flag would stay set and swallow the user's next edit.
		if (inputBox.Text != text)
		{
			ignoreTextChange = true;
			inputBox.Text = text;
		}
	}

	private static System.Windows.Media.Color BorderColor = System.Windows.Media.Color.FromArgb(byte.MaxValue, 192, 192, 192);

	private void OnListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// A click on a different item selects it and marks the event handled, and the resulting
		// SelectionChanged fills the box and closes the list. A click on the item already selected
		// passes through.
		if (Util.GetParentOfType<ListBoxItem>((DependencyObject)e.OriginalSource) is ListBoxItem listBoxItem)
		{
			object clickedItem = SuggestionList.ItemContainerGenerator.ItemFromContainer(listBoxItem);
			if (!clickedItem.Equals(SuggestionList.SelectedItem))
			{
				SuggestionList.SelectedItem = clickedItem;
				e.Handled = true;
			}
		}
	}
}
