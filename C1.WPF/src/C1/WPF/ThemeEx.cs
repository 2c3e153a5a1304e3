using System;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
	/// <summary>
	/// Provides some extensions related to <see cref="Theme"/>.
	/// </summary>
	public static class ThemeEx
	{
		/// <summary>
		/// isDark always returns false, so GetHeaderBackgroundColor and getBorderColor always take
		/// their light branch.
		/// </summary>
		private static Lazy<bool>  _isDark = new Lazy<bool>(isDark);

		/// <summary>
		/// Each Lazy runs its factory once on first access, so every property hands out one shared
		/// brush instance; this is why getFrozen freezes it rather than copying.
		/// </summary>
		private static Lazy<Brush> _backgroundColor = new Lazy<Brush>(GetBackgroundColor);
		private static Lazy<Brush> _foregroundColor = new Lazy<Brush>(GetForegroundColor);
		
		private static Lazy<Brush> _accentBackground = new Lazy<Brush>(getAccentBackground);
		private static Lazy<Brush> _accentForeground = new Lazy<Brush>(getAccentForeground);

		private static Lazy<Brush> _selectionBackgroundColor = new Lazy<Brush>(GetSelectionBackgroundColor);

		private static Lazy<Brush> _cursorBackgroundColor = new Lazy<Brush>(getCursorBackgroundColor);

		private static Lazy<Brush> _editorBackgroundColor = new Lazy<Brush>(getEditorBackgroundColor);
		private static Lazy<Brush> _editorForegroundColor = new Lazy<Brush>(getEditorForegroundColor);

		private static Lazy<Brush> _headerBackgroundColor = new Lazy<Brush>(GetHeaderBackgroundColor);
		private static Lazy<Brush> _headerForegroundColor = new Lazy<Brush>(getHeaderForeground);
		
		private static Lazy<Brush> _borderColor = new Lazy<Brush>(getBorderColor);

		/// <summary>
		/// Whether current theme is a dark theme.
		/// </summary>
		public static bool IsDark => _isDark.Value;
		
		/// <summary>
		/// Gets the current background color.
		/// </summary>
		public static Brush BackgroundColor  => ThemeEx.getFrozen(_backgroundColor.Value);
		
		/// <summary>
		/// Gets the current foreground color.
		/// </summary>
		public static Brush ForegroundColor => ThemeEx.getFrozen(_foregroundColor.Value);

		/// <summary>
		/// Gets the accent background.
		/// </summary>
		public static Brush AccentBackground  => ThemeEx.getFrozen(_accentBackground.Value);

		/// <summary>
		/// Gets accent foreground.
		/// </summary>
		public static Brush AccentForeground =>  ThemeEx.getFrozen(_accentForeground.Value);

		/// <summary>
		/// Gets the selection background color.
		/// </summary>
		public static Brush SelectionBackgroundColor =>  ThemeEx.getFrozen(_selectionBackgroundColor.Value);

		/// <summary>
		/// Gets the selection foreground color.
		/// </summary>
		public static Brush SelectionForegroundColor => ForegroundColor;

		/// <summary>
		/// Gets cursor background color.
		/// </summary>
		public static Brush CursorBackgroundColor  => getFrozen(_cursorBackgroundColor.Value);

		/// <summary>
		/// Gets cursor foreground color.
		/// </summary>
		public static Brush CursorForegroundColor => ForegroundColor;

		/// <summary>
		/// Gets the editor background color.
		/// </summary>
		public static Brush EditorBackgroundColor => getFrozen(_editorBackgroundColor.Value);

		/// <summary>
		/// Gets the editor foreground color.
		/// </summary>
		public static Brush EditorForegroundColor => getFrozen(_editorForegroundColor.Value);

		/// <summary>
		/// Gets the header background color.
		/// </summary>
		public static Brush HeaderBackgroundColor => getFrozen(_headerBackgroundColor.Value);

		/// <summary>
		/// Gets the header foreground color.
		/// </summary>
		public static Brush HeaderForegroundColor => getFrozen(_headerForegroundColor.Value);

		/// <summary>
		/// Gets the border color.
		/// </summary>
		public static Brush BorderColor => getFrozen(_borderColor.Value);

		private static bool isDark()
		{
			return false;
		}		
		
		private static Brush GetBackgroundColor()
		{
			return new SolidColorBrush(Colors.White);
		}

		private static Brush GetForegroundColor()
		{
			return new SolidColorBrush(Colors.Black);
		}

		private static Brush getAccentBackground()
		{
			return ColorEx.FromARGB(0xFF, 212, 234, 241);
		}
		
		private static Brush getAccentForeground()
		{
			return new SolidColorBrush(Colors.Black);
		}
		
		private static Brush GetSelectionBackgroundColor()
		{			
			return ColorEx.FromARGB(0xFF, 212, 234, 241);
		}

		private static Brush getCursorBackgroundColor()
		{
			return ColorEx.FromARGB(0xFF, 186, 221, 233);
		}

		private static Brush getEditorBackgroundColor()
		{
			return new SolidColorBrush(Colors.White);
		}

		private static Brush getEditorForegroundColor()
		{
			return new SolidColorBrush(Colors.Black);
		}

		private static Brush GetHeaderBackgroundColor()
		{
			// IsDark resolves its own Lazy first, so reading it inside this factory is fine.
			return IsDark ? ColorEx.FromARGB(0xFF, 0x15, 0x15, 0x16) : ColorEx.FromARGB(0xFF, 0xEF, 0xEF, 0xF3);
		}
		
		/// <summary>
		/// This builds a second black brush, so HeaderForegroundColor is a different instance from
		/// ForegroundColor. SelectionForegroundColor and CursorForegroundColor return the same
		/// instance as ForegroundColor.
		/// </summary>
		private static Brush getHeaderForeground()
		{
			return GetForegroundColor();
		}
		
		private static Brush getBorderColor()
		{
			return IsDark ? ColorEx.FromARGB(0xFF, 0x26, 0x26, 0x26) : ColorEx.FromARGB(0xFF, 0xC7,0xC7, 0xCC);
		}

		private static object getResource(string id)
		{
			return Application.Current.Resources[id];
		}

		/// <summary>
		/// Freezing makes the shared brush read-only, so no consumer can alter it for all the
		/// others, and it can be used from any thread. A brush that cannot be frozen is returned
		/// unfrozen and still shared.
		/// </summary>
		private static Brush getFrozen(Brush brush)
		{
			if (brush.IsFrozen)
				return brush;
			if (brush.CanFreeze)
				brush.Freeze();
			return brush;
		}
	}
}
