/*
 * Declares the public enumerations, delegates and interfaces shared across the control library,
 * plus a few internal types. Most are plain enums with explicit values, and several are
 * byte-backed. In a few enums, one member's value equals the bitwise union of other members. The
 * interfaces describe contracts that are implemented elsewhere: context menus, incremental
 * loading, spell checking, character ranges and an indexed ordered set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace C1.WPF
{
	public enum Anchor
	{
		TopLeft = 0,
		TopRight = 1,
		BottomLeft = 2,
		BottomRight = 3,
		Center = 4,
	}

	public enum AutoScrollMode
	{
		Vertical = 0,
		Both = 1,
		None = 2,
	}

	public enum AutoSizeMode
	{
		GrowAndShrink = 0,
		GrowOnly = 1,
		GrowHorizontally = 2,
	}

	/// <summary>
	/// Byte-backed. AfterAndBefore (3) equals After (1) | Before (2) numerically, although the enum
	/// carries no Flags attribute.
	/// </summary>
	public enum BreakLine : byte
	{
		None = 0,
		After = 1,
		Before = 2,
		AfterAndBefore = 3,
	}

	public enum BrushBuilderExtrapolationMethod
	{
		Absolute = 0,
	}

	public enum C1ComboBoxSelectionMode
	{
		Single = 0,
		Multiple = 1,
	}

	internal enum C1DragDirection
	{
		Vertical = 0,
		Horizontal = 1,
		Diagonal = 2,
		None = 3,
	}

	/// <summary>
	/// Every value is a power of two except TranslateXY, which equals TranslateX | TranslateY (1 |
	/// 2 = 3). Members can therefore be combined as bits even without a Flags attribute.
	/// </summary>
	public enum C1DragHelperMode : byte
	{
		TranslateX = 1,
		TranslateY = 2,
		TranslateXY = 3,
		Inertia = 4,
		TranslateRailX = 8,
		TranslateRailY = 16,
	}

	public enum C1ExpandDirection
	{
		Down = 0,
		Up = 1,
		Left = 2,
		Right = 3,
	}

	public enum C1ListBoxItemState
	{
		Preview = 0,
		Full = 1,
	}

	public enum C1MessageBoxButton
	{
		OK = 0,
		OKCancel = 1,
		YesNoCancel = 2,
		YesNo = 3,
	}

	public enum C1MessageBoxIcon
	{
		None = 0,
		Error = 1,
		Warning = 2,
		Information = 3,
		Question = 4,
	}

	public enum C1PointerDeviceType
	{
		Mouse = 0,
		Touch = 1,
		Pen = 2,
	}

	public enum C1SelectionMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
		Extended = 3,
	}

	public enum C1TabItemCloseOptions
	{
		None = 0,
		InEachTab = 1,
		GlobalClose = 2,
	}

	public enum C1TabItemShape
	{
		Rectangle = 0,
		Rounded = 1,
		Sloped = 2,
		Ribbon = 3,
	}

	/// <summary>
	/// Numbering starts at 1, so the default value 0 matches no named member.
	/// </summary>
	public enum C1TabPanelOverlapDirection
	{
		Right = 1,
		Left = 2,
		RightLeftFromSelected = 3,
	}

	public enum C1WindowState
	{
		Floating = 0,
		Maximized = 1,
		Minimized = 2,
	}

	public enum C1ZoomUnitType
	{
		Fixed = 0,
		Fill = 1,
		OneItem = 2,
	}

	public enum Condition
	{
		StartWith = 0,
		Contains = 1,
	}

	public enum Dock : byte
	{
		Left = 0,
		Right = 1,
		Top = 2,
		Bottom = 3,
	}

	public enum DragDropEffect
	{
		None = 0,
		Move = 1,
		Copy = 2,
	}

	public delegate void DragDropEventHandler(object source, DragDropEventArgs e);

	public enum DropAction
	{
		None = 0,
		Move = 1,
		Copy = 2,
	}

	public enum DropDownDirection
	{
		BelowOrAbove = 0,
		AboveOrBelow = 1,
		ForceBelow = 2,
		ForceAbove = 3,
	}

	public enum ExpandMode
	{
		Single = 0,
		Multiple = 1,
	}

	internal enum HighLightMode
	{
		HighLightAll = 0,
		HighLightFirst = 1,
		HighLightLast = 2,
	}

	public interface IC1ContextMenu
	{
		void Show(FrameworkElement placementTarget, Point offset);
		FrameworkElement PlacementTarget { get; set; }
	}

	/// <summary>
	/// Follows the Begin/End asynchronous pattern. BeginLoadMoreItems takes a count, a callback and
	/// a state object, and EndLoadMoreItems receives the resulting IAsyncResult together with a
	/// Dispatcher and returns a uint.
	/// </summary>
	public interface IC1SupportIncrementalLoading
	{
		bool HasMoreItems { get; }
		IAsyncResult BeginLoadMoreItems(uint count, AsyncCallback callback, object state);
		uint EndLoadMoreItems(IAsyncResult ar, Dispatcher dispatcher);
	}

	public interface ICharRange
	{
		int Start { get; }
		int Length { get; }
	}

	/// <summary>
	/// An ICollection that also offers positional indexing, and adds or removes values given by two
	/// endpoint values.
	/// </summary>
	public interface IOrderedSet<T> : ICollection<T>, IEnumerable<T>, IEnumerable
	{
		T this[int index] { get; }
		void AddRange(T from, T to);
		bool RemoveRange(T from, T to);
	}

	/// <summary>
	/// CheckText yields ICharRange results for a text, and GetSuggestions caps its output at
	/// maxSuggestions. The ignore list and user dictionary are exposed as
	/// ICollection&lt;string&gt;, and DictionaryChanged signals dictionary updates.
	/// </summary>
	public interface ISpellChecker
	{
		IEnumerable<ICharRange> CheckText(string text);
		IEnumerable<string> GetSuggestions(string word, int maxSuggestions);
		void ShowSuggestionsMenu(object editor, Point position, string word, Action<string> correctCallback);
		void CheckControlAsync(object editor);
		ICollection<string> IgnoreList { get; }
		ICollection<string> UserDictionary { get; }
		bool Enabled { get; }
		event EventHandler DictionaryChanged;
	}

	/// <summary>
	/// Pairs an integer index with an offset of any type T. Because it is a struct, both public
	/// fields are copied on assignment.
	/// </summary>
	internal struct IndexOffset<T>
	{
		public int Index;
		public T Offset;
	}

	public enum MaskFormat
	{
		IncludePrompt = 0,
		IncludeLiterals = 1,
		IncludePromptAndLiterals = 2,
		ExcludePromptAndLiterals = 3,
	}

	public delegate void MaskedTextChangedEventHandler(object sender, MaskedTextChangedEventArgs e);

	public enum PinMode
	{
		Unpinned = 0,
		Pinned = 1,
	}

	public enum RangeSliderScrollBehavior
	{
		None = 0,
		Thumb = 1,
		Range = 2,
	}

	public enum RangeValidationMode
	{
		Always = 0,
		AlwaysTruncate = 1,
		OnLostFocus = 2,
	}

	public enum SelectOnFocusCondition
	{
		Never = 0,
		Always = 1,
		OnDefaultSelection = 2,
	}

	/// <summary>
	/// All (3) is the union of Header (1) and Icon (2).
	/// </summary>
	[Flags]
	public enum SelectedItemOptions
	{
		None = 0,
		Header = 1,
		Icon = 2,
		All = 3,
	}

	public delegate void SelectionChangingEventHandler(object source, SelectionChangingEventArgs e);

	public enum UnselectedContentMode
	{
		Default = 0,
		OutsideVisualTree = 1,
		Collapsed = 2,
	}

	public enum ValidationState
	{
		Valid = 0,
		InvalidFocused = 1,
		InvalidUnfocused = 2,
	}

	public enum ZoomMode
	{
		Disabled = 0,
		Enabled = 1,
	}
}
