using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Encapsulates and describes a palette of available colors.
	/// </summary>
	/// <remarks>
	/// The palette is a collection of colors and names that identify the highlight colors or fonts.
	/// </remarks>
	public sealed class ColorPalette : IEnumerable<ColorPaletteEntry>
	{
		/// <summary>
		/// Owns its entries, and Set changes them in place, so callers of GetColorPalette share and
		/// can mutate the cached palettes.
		/// </summary>
		List<ColorPaletteEntry> _colorList;
		string _themeName;
		static Dictionary<Office2007ColorTheme, ColorPalette> _colorPalette;

		/// <summary>
		/// Initializes a new instance of the <see cref="ColorPalette"/> class.
		/// </summary>
		/// <param name="themeName">A string that contains the name of the palette. The default palette is named "Standard".</param>
		public ColorPalette(string themeName)
		{
			_colorList = new List<ColorPaletteEntry>();
			_themeName = themeName;
		}
		/// <summary>
		/// Gets or sets the name of the palette.
		/// </summary>
		/// <remarks>
		/// The default name for a palette is "Standard".
		/// </remarks>
		public string ThemeName
		{
			get
			{
				return _themeName;
			}
			set
			{
				_themeName = value;
			}
		}
		/// <summary>
		/// Gets the <see cref="ColorPaletteEntry"/> entry at the specified index in palette.
		/// </summary>
		public ColorPaletteEntry this[int index]
		{
			get
			{
				return _colorList[index];
			}
		}
		/// <summary>
		/// Gets the number of color entries in the palette.
		/// </summary>
		public int Count
		{
			get
			{
				return _colorList.Count;
			}
		}
		/// <summary>
		/// Determines whether a color is in the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="color">The <see cref="Color"/> to locate in the <see cref="ColorPalette"/>.</param>
		/// <returns>
		/// true if color is found in the <see cref="ColorPalette"/>; otherwise, false.
		/// </returns>
		public bool Contains(Color color)
		{
			for (int i = 0; i < _colorList.Count; i++)
			{
				if (_colorList[i].Color.Equals(color))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Determines the index of a specific <see cref="Color"/> in the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="color">The <see cref="Color"/> to locate in the <see cref="ColorPalette"/>.</param>
		/// <returns>
		/// The index of color if found in the <see cref="ColorPalette"/>; otherwise, -1.
		/// </returns>
		public int IndexOf(Color color)
		{
			for (int i = 0; i < _colorList.Count; i++)
			{
				if (_colorList[i].Color.Equals(color))
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Appends a color to the end of the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="color">The <see cref="Color"/> to be added to the end of the <see cref="ColorPalette"/>. The value cannot be <see langword="null"/>.</param>
		public void Add(Color color)
		{
			_colorList.Add(new ColorPaletteEntry(color));
		}
		/// <summary>
		/// Appends a color and a color name to the end of the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="color">The <see cref="Color"/> to be added to the end of the <see cref="ColorPalette"/>. The value cannot be <see langword="null"/>.</param>
		/// <param name="colorName">The display name of the color.</param>
		public void Add(Color color, string colorName)
		{
			_colorList.Add(new ColorPaletteEntry(color, colorName));
		}
		/// <summary>
		/// Appends a color name, color, and color description to the end of the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="color">The <see cref="Color"/> to be added to the end of the <see cref="ColorPalette"/>. The value cannot be <see langword="null"/>.</param>
		/// <param name="colorName">The display name of the color.</param>
		/// <param name="description">The string that describes the color.</param>
		public void Add(Color color, string colorName, string description)
		{
			_colorList.Add(new ColorPaletteEntry(color, colorName, description));
		}
		/// <summary>
		/// Replaces the color at a specific position in the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the color to replace.</param>
		/// <param name="color">The new <see cref="Color"/> value. The value cannot be <see langword="null"/>.</param>
		public void Set(int index, Color color)
		{
			_colorList[index].SetColor(color);
		}
		/// <summary>
		/// Replaces the color and the color name at a specific position in the <see cref="ColorPalette"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the color to replace.</param>
		/// <param name="color">The new <see cref="Color"/> value. The value cannot be <see langword="null"/>.</param>
		/// <param name="colorName">The display name of the new <see cref="Color"/>.</param>
		public void Set(int index, Color color, string colorName)
		{
			_colorList[index].SetColor(color, colorName);
		}
		/// <summary>
		/// Removes all the colors from the <see cref="ColorPalette"/>.
		/// </summary>
		public void Clear()
		{
			_colorList.Clear();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ColorPalette"/> class that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="ColorPalette"/> that is a copy of this instance.
		/// </returns>
		public ColorPalette Clone(string themeName)
		{
			ColorPalette colorPalette = new ColorPalette(themeName);
			foreach (ColorPaletteEntry entry in _colorList)
			{
				colorPalette._colorList.Add(new ColorPaletteEntry(entry.Color, entry.ColorName, entry.Description));
			}
			return colorPalette;
		}
		/// <summary>
		/// Gets The standard color themes.
		/// </summary>
		/// <param name="colorPalette">The name of a supported <see cref="ColorPalette"/>.</param>
		/// <returns>
		/// A collection of <see cref="Color"/> objects that contains a subset of all the standard colors that Excel has available.
		/// </returns>
		public static ColorPalette GetColorPalette(Office2007ColorTheme colorPalette)
		{
			// Built lazily on first request without locking; the first call from two threads at
			// once could race.
			if (_colorPalette == null)
			{
				InitializeColorPalette();
			}
			// Throws KeyNotFoundException for an enum value that has no palette built below.
			return _colorPalette[colorPalette];
		}
		private static void InitializeColorPalette()
		{
			_colorPalette = new Dictionary<Office2007ColorTheme, ColorPalette>();

			// Standard
			ColorPalette themeColors = new ColorPalette("Standard");
			_colorPalette[Office2007ColorTheme.Standard] = themeColors;

			// The Standard and Highlight palettes each hold ten plain colours with names and no
			// descriptions.
			themeColors.Add(FromArgb(0xC00000), "Dark Red");
			themeColors.Add(FromArgb(0xFF0000), "Red");
			themeColors.Add(FromArgb(0xFFC000), "Orange");
			themeColors.Add(FromArgb(0xFFFF00), "Yellow");
			themeColors.Add(FromArgb(0x92D050), "Light Green");
			themeColors.Add(FromArgb(0x00B050), "Green");
			themeColors.Add(FromArgb(0x00B0F0), "Light Blue");
			themeColors.Add(FromArgb(0x0070C0), "Blue");
			themeColors.Add(FromArgb(0x002060), "Dark Blue");
			themeColors.Add(FromArgb(0x7030A0), "Purple");

			// Highlight
			themeColors = new ColorPalette("Highlight");
			_colorPalette[Office2007ColorTheme.Highlight] = themeColors;

			themeColors.Add(FromArgb(0xFFFF00), "Yellow");
			themeColors.Add(FromArgb(0x00FF00), "Bright Green");
			themeColors.Add(FromArgb(0xFF00FF), "Pink");
			themeColors.Add(FromArgb(0x0000FF), "Blue");
			themeColors.Add(FromArgb(0xFF0000), "Red");
			themeColors.Add(FromArgb(0x008080), "Teal");
			themeColors.Add(FromArgb(0x008000), "Green");
			themeColors.Add(FromArgb(0x800080), "Violet");
			themeColors.Add(FromArgb(0x808080), "Gray-50%");
			themeColors.Add(FromArgb(0x000000), "Black");

			// Office
			themeColors = new ColorPalette("Office");
			_colorPalette[Office2007ColorTheme.Office] = themeColors;

			// Office has ten entries: indexes 0–3 are backgrounds and text and 4–9 are accents.
			// The themes below clone the previous one and overwrite only indexes 2–9, so indexes 0
			// and 1 (white and black) and every description carry through unchanged.
			themeColors.Add(FromArgb(0xFFFFFF), "White", "Background 1");
			themeColors.Add(FromArgb(0x000000), "Black", "Text 1");
			themeColors.Add(FromArgb(0xEEECE1), "Tan", "Background 2");
			themeColors.Add(FromArgb(0x1F497D), "Dark Blue", "Text 2");
			themeColors.Add(FromArgb(0x4F81BD), "Blue", "Accent 1");
			themeColors.Add(FromArgb(0xC0504D), "Red", "Accent 2");
			themeColors.Add(FromArgb(0x9BBB59), "Olive Green", "Accent 3");
			themeColors.Add(FromArgb(0x8064A2), "Purple", "Accent 4");
			themeColors.Add(FromArgb(0x4BACC6), "Aqua", "Accent 5");
			themeColors.Add(FromArgb(0xF79646), "Orange", "Accent 6");

			// GrayScale
			themeColors = themeColors.Clone("GrayScale");
			_colorPalette[Office2007ColorTheme.GrayScale] = themeColors;

			themeColors.Set(2, FromArgb(0xF8F8F8), "White");
			themeColors.Set(3, FromArgb(0x000000), "Black");
			themeColors.Set(4, FromArgb(0xDDDDDD), "Gray-25%");
			themeColors.Set(5, FromArgb(0xB2B2B2), "Gray-25%");
			themeColors.Set(6, FromArgb(0x969696), "Gray-50%");
			themeColors.Set(7, FromArgb(0x808080), "Gray-50%");
			themeColors.Set(8, FromArgb(0x5F5F5F), "Gray-80%");
			themeColors.Set(9, FromArgb(0x4D4D4D), "Gray-80%");

			// Apex
			themeColors = themeColors.Clone("Apex");
			_colorPalette[Office2007ColorTheme.Apex] = themeColors;
			themeColors.Set(2, FromArgb(0xC9C2D1), "Lavender");
			themeColors.Set(3, FromArgb(0x69676D), "Gray-50%");
			themeColors.Set(4, FromArgb(0xCEB966), "Tan");
			themeColors.Set(5, FromArgb(0x9CB084), "Olive Green");
			themeColors.Set(6, FromArgb(0x6BB1C9), "Aqua");
			themeColors.Set(7, FromArgb(0x6585CF), "Blue");
			themeColors.Set(8, FromArgb(0x7E6BC9), "Lavender");
			themeColors.Set(9, FromArgb(0xA379BB), "Lavender");

			// Aspect
			themeColors = themeColors.Clone("Aspect");
			_colorPalette[Office2007ColorTheme.Aspect] = themeColors;
			themeColors.Set(2, FromArgb(0xE3DED1), "Tan");
			themeColors.Set(3, FromArgb(0x323232), "Gray-80%");
			themeColors.Set(4, FromArgb(0xF07F09), "Orange");
			themeColors.Set(5, FromArgb(0x9F2936), "Red");
			themeColors.Set(6, FromArgb(0x1b587c), "Dark Blue");
			themeColors.Set(7, FromArgb(0x4e8542), "Dark Green");
			themeColors.Set(8, FromArgb(0x604878), "Dark Purple");
			// A decimal literal, handled exactly like the hex ones; FromArgb uses only the low 24
			// bits.
			themeColors.Set(9, FromArgb(12687449), "Tan");

			// Civic
			themeColors = themeColors.Clone("Civic");
			_colorPalette[Office2007ColorTheme.Civic] = themeColors;
			themeColors.Set(2, FromArgb(0xC5D1D7), "Ice Blue");
			themeColors.Set(3, FromArgb(0x646B86), "Blue-Gray");
			themeColors.Set(4, FromArgb(0xD16349), "Red");
			themeColors.Set(5, FromArgb(0xCCB400), "Dark Yellow");
			themeColors.Set(6, FromArgb(0x8CADAE), "Teal");
			themeColors.Set(7, FromArgb(0x8C7B70), "Brown");
			themeColors.Set(8, FromArgb(0x8FB08C), "Green");
			themeColors.Set(9, FromArgb(0xD19049), "Orange");

			// Concourse
			themeColors = themeColors.Clone("Concourse");
			_colorPalette[Office2007ColorTheme.Concourse] = themeColors;
			themeColors.Set(2, FromArgb(0xDEF5FA), "Light Turquoise");
			themeColors.Set(3, FromArgb(0x464646), "Gray-80%");
			themeColors.Set(4, FromArgb(0x2DA2BF), "Turquoise");
			themeColors.Set(5, FromArgb(0xDA1F28), "Red");
			themeColors.Set(6, FromArgb(0xEB641B), "Orange");
			themeColors.Set(7, FromArgb(0x39639D), "Blue");
			themeColors.Set(8, FromArgb(0x474B78), "Indigo");
			themeColors.Set(9, FromArgb(0x7D3C4A), "Dark Red");

			// Equity
			themeColors = themeColors.Clone("Equity");
			_colorPalette[Office2007ColorTheme.Equity] = themeColors;
			themeColors.Set(2, FromArgb(0xE9E5DC), "Tan");
			themeColors.Set(3, FromArgb(0x696464), "Gray-50%");
			themeColors.Set(4, FromArgb(0xD34817), "Orange");
			themeColors.Set(5, FromArgb(0x9B2D1F), "Dark Red");
			themeColors.Set(6, FromArgb(0xA28E6A), "Brown");
			themeColors.Set(7, FromArgb(0x956251), "Brown");
			themeColors.Set(8, FromArgb(0x918485), "Gray-50%");
			themeColors.Set(9, FromArgb(0x855D5D), "Brown");

			// Flow
			themeColors = themeColors.Clone("Flow");
			_colorPalette[Office2007ColorTheme.Flow] = themeColors;
			themeColors.Set(2, FromArgb(0xDBF5F9), "Light Turquoise");
			themeColors.Set(3, FromArgb(0x04617B), "Dark Teal");
			themeColors.Set(4, FromArgb(0x0F6FC6), "Blue");
			themeColors.Set(5, FromArgb(0x009DD9), "Turquoise");
			themeColors.Set(6, FromArgb(0x0BD0D9), "Turquoise");
			themeColors.Set(7, FromArgb(0x10CF9B), "Bright Green");
			themeColors.Set(8, FromArgb(0x7CCA62), "Green");
			themeColors.Set(9, FromArgb(0xA5C249), "Lime");

			// Foundry
			themeColors = themeColors.Clone("Foundry");
			_colorPalette[Office2007ColorTheme.Foundry] = themeColors;
			themeColors.Set(2, FromArgb(0xEAEBDE), "Tan");
			themeColors.Set(3, FromArgb(0x676A55), "Olive Green");
			themeColors.Set(4, FromArgb(0x72A376), "Green");
			themeColors.Set(5, FromArgb(0xB0CCB0), "Light Green");
			themeColors.Set(6, FromArgb(0xA8CDD7), "Sky Blue");
			themeColors.Set(7, FromArgb(0xC0BEAF), "Tan");
			themeColors.Set(8, FromArgb(0xCEC597), "Tan");
			themeColors.Set(9, FromArgb(0xE8B7B7), "Rose");

			// Median
			themeColors = themeColors.Clone("Median");
			_colorPalette[Office2007ColorTheme.Median] = themeColors;
			themeColors.Set(2, FromArgb(0xEBDDC3), "Tan");
			themeColors.Set(3, FromArgb(0x775F55), "Brown");
			themeColors.Set(4, FromArgb(0x94B6D2), "Ice Blue");
			themeColors.Set(5, FromArgb(0xDD8047), "Orange");
			themeColors.Set(6, FromArgb(0xA5AB81), "Olive Green");
			themeColors.Set(7, FromArgb(0xD8B25C), "Gold");
			themeColors.Set(8, FromArgb(0x7ba79d), "Green");
			themeColors.Set(9, FromArgb(0x968c8c), "Gray-50%");

			// Metro
			themeColors = themeColors.Clone("Metro");
			_colorPalette[Office2007ColorTheme.Metro] = themeColors;
			themeColors.Set(2, FromArgb(0xD6ECFF), "Light Blue");
			themeColors.Set(3, FromArgb(0x4E5B6F), "Blue-Gray");
			themeColors.Set(4, FromArgb(0x7FD13B), "Green");
			themeColors.Set(5, FromArgb(0xEA157A), "Pink");
			themeColors.Set(6, FromArgb(0xFEB80A), "Gold");
			themeColors.Set(7, FromArgb(0x00ADDC), "Turquoise");
			themeColors.Set(8, FromArgb(0x738AC8), "Periwinkle");
			themeColors.Set(9, FromArgb(0x1AB39F), "Teal");

			// Module
			themeColors = themeColors.Clone("Module");
			_colorPalette[Office2007ColorTheme.Module] = themeColors;
			themeColors.Set(2, FromArgb(0xD4D4D6), "Gray-25%");
			themeColors.Set(3, FromArgb(0x5A6378), "Blue-Gray");
			themeColors.Set(4, FromArgb(0xF0AD00), "Gold");
			themeColors.Set(5, FromArgb(0x60B5CC), "Aqua");
			themeColors.Set(6, FromArgb(0xE66C7D), "Rose");
			themeColors.Set(7, FromArgb(0x6BB76D), "Green");
			themeColors.Set(8, FromArgb(0xE88651), "Orange");
			themeColors.Set(9, FromArgb(0xC64847), "Red");

			// Opulent
			themeColors = themeColors.Clone("Opulent");
			_colorPalette[Office2007ColorTheme.Opulent] = themeColors;
			themeColors.Set(2, FromArgb(0xF4E7ED), "Lavender");
			themeColors.Set(3, FromArgb(0xB13F9A), "Pink");
			themeColors.Set(4, FromArgb(0xB83D68), "Pink");
			themeColors.Set(5, FromArgb(0xAC66BB), "Purple");
			themeColors.Set(6, FromArgb(0xDE6C36), "Orange");
			themeColors.Set(7, FromArgb(0xF9B639), "Gold");
			themeColors.Set(8, FromArgb(0xCF6DA4), "Pink");
			themeColors.Set(9, FromArgb(0xFA8D3D), "Orange");

			// Oriel
			themeColors = themeColors.Clone("Oriel");
			_colorPalette[Office2007ColorTheme.Oriel] = themeColors;
			themeColors.Set(2, FromArgb(0xFFF39D), "Light Yellow");
			themeColors.Set(3, FromArgb(0x575F6D), "Blue-Gray");
			themeColors.Set(4, FromArgb(0xFE8637), "Orange");
			themeColors.Set(5, FromArgb(0x7598D9), "Blue");
			themeColors.Set(6, FromArgb(0xB32C16), "Red");
			themeColors.Set(7, FromArgb(0xF5CD2D), "Gold");
			themeColors.Set(8, FromArgb(0xAEBAD5), "Ice Blue");
			themeColors.Set(9, FromArgb(0x777C84), "Gray-50%");

			// Origin
			themeColors = themeColors.Clone("Origin");
			_colorPalette[Office2007ColorTheme.Origin] = themeColors;
			themeColors.Set(2, FromArgb(0xDDE9EC), "Ice Blue");
			themeColors.Set(3, FromArgb(0x464653), "Indigo");
			themeColors.Set(4, FromArgb(0x727CA3), "Blue-Gray");
			themeColors.Set(5, FromArgb(0x9FB8CD), "Ice Blue");
			themeColors.Set(6, FromArgb(0xD2DA7A), "Lime");
			themeColors.Set(7, FromArgb(0xFADA7A), "Light Yellow");
			themeColors.Set(8, FromArgb(0xB88472), "Brown");
			themeColors.Set(9, FromArgb(0x8E736A), "Brown");

			// Paper
			themeColors = themeColors.Clone("Paper");
			_colorPalette[Office2007ColorTheme.Paper] = themeColors;
			themeColors.Set(2, FromArgb(0xFEFAC9), "Light Yellow");
			themeColors.Set(3, FromArgb(0x444D26), "Dark Green");
			themeColors.Set(4, FromArgb(0xA5B592), "Olive Green");
			themeColors.Set(5, FromArgb(0xF3A447), "Orange");
			themeColors.Set(6, FromArgb(0xE7BC29), "Gold");
			themeColors.Set(7, FromArgb(0xD092A7), "Lavender");
			themeColors.Set(8, FromArgb(0x9C85C0), "Lavender");
			themeColors.Set(9, FromArgb(0x809EC2), "Blue-Gray");

			// Solstice
			themeColors = themeColors.Clone("Solstice");
			_colorPalette[Office2007ColorTheme.Solstice] = themeColors;
			themeColors.Set(2, FromArgb(0xE7DEC9), "Tan");
			themeColors.Set(3, FromArgb(0x4F271C), "Brown");
			themeColors.Set(4, FromArgb(0x3891A7), "Aqua");
			themeColors.Set(5, FromArgb(0xFEB80A), "Gold");
			themeColors.Set(6, FromArgb(0xC32D2E), "Red");
			themeColors.Set(7, FromArgb(0x84AA33), "Green");
			themeColors.Set(8, FromArgb(0x964305), "Brown");
			themeColors.Set(9, FromArgb(0x475A8D), "Indigo");

			// Technic
			themeColors = themeColors.Clone("Technic");
			_colorPalette[Office2007ColorTheme.Technic] = themeColors;
			themeColors.Set(2, FromArgb(0xD4D2D0), "Gray-25%");
			themeColors.Set(3, FromArgb(0x3B3B3B), "Gray-80%");
			themeColors.Set(4, FromArgb(0x6EA0B0), "Aqua");
			themeColors.Set(5, FromArgb(0xCCAF0A), "Gold");
			themeColors.Set(6, FromArgb(0x8D89A4), "Lavender");
			themeColors.Set(7, FromArgb(0x748560), "Olive Green");
			themeColors.Set(8, FromArgb(0x9E9273), "Brown");
			themeColors.Set(9, FromArgb(0x7E848D), "Gray-50%");

			// Trek
			themeColors = themeColors.Clone("Trek");
			_colorPalette[Office2007ColorTheme.Trek] = themeColors;
			themeColors.Set(2, FromArgb(0xFBEEC9), "Light Yellow");
			themeColors.Set(3, FromArgb(0x4E3B30), "Brown");
			themeColors.Set(4, FromArgb(0xF0A22E), "Orange");
			themeColors.Set(5, FromArgb(0xA5644E), "Brown");
			themeColors.Set(6, FromArgb(0xB58B80), "Brown");
			themeColors.Set(7, FromArgb(0xC3986D), "Brown");
			themeColors.Set(8, FromArgb(0xA19574), "Brown");
			themeColors.Set(9, FromArgb(12678441), "Orange");

			// Urban
			themeColors = themeColors.Clone("Urban");
			_colorPalette[Office2007ColorTheme.Urban] = themeColors;
			themeColors.Set(2, FromArgb(0xDEDEDE), "Gray-25%");
			themeColors.Set(3, FromArgb(0x424456), "Blue-Gray");
			themeColors.Set(4, FromArgb(0x53548A), "Indigo");
			themeColors.Set(5, FromArgb(0x438086), "Teal");
			themeColors.Set(6, FromArgb(0xA04DA3), "Purple");
			themeColors.Set(7, FromArgb(0xC4652D), "Orange");
			themeColors.Set(8, FromArgb(0x8B5D3D), "Brown");
			themeColors.Set(9, FromArgb(0x5C92B5), "Blue-Gray");

			// Verve
			themeColors = themeColors.Clone("Verve");
			_colorPalette[Office2007ColorTheme.Verve] = themeColors;
			themeColors.Set(2, FromArgb(0xD2D2D2), "Gray-25%");
			themeColors.Set(3, FromArgb(0x666666), "Gray-50%");
			themeColors.Set(4, FromArgb(0xFF388C), "Pink");
			themeColors.Set(5, FromArgb(0xE40059), "Pink");
			themeColors.Set(6, FromArgb(0x9C007F), "Plum");
			themeColors.Set(7, FromArgb(0x68007F), "Dark Purple");
			themeColors.Set(8, FromArgb(0x005BD3), "Blue");
			themeColors.Set(9, FromArgb(0x00349E), "Dark Blue");
		}
		/// <summary>
		/// Takes 0xRRGGBB and always yields an opaque colour; for example, 0x1F497D gives R = 31, G
		/// = 73, B = 125, A = 255. Any alpha bits in the input are discarded.
		/// </summary>
		static Color FromArgb(int colorrgb)
		{
			byte red = (byte)((colorrgb & 0xFF0000) >> 16);
			byte green = (byte)((colorrgb & 0x00FF00) >> 8);
			byte blue = (byte)(colorrgb & 0x0000FF);
			return Color.FromArgb(255, red, green, blue);
		}
		#region IEnumerable<ColorPaletteEntry> Members

		IEnumerator<ColorPaletteEntry> IEnumerable<ColorPaletteEntry>.GetEnumerator()
		{
			return _colorList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)_colorList).GetEnumerator();
		}

		#endregion
	}

}
