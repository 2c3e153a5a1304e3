using System.Windows.Media;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents a color entry of a <see cref="ColorPalette"/>.
	/// </summary>
	public class ColorPaletteEntry
	{
		Color _color;
		string _colorName;
		string _description;

		internal ColorPaletteEntry(Color color)
		{
			_color = color;
			// With no name supplied, the colour's ToString text, such as "#FFRRGGBB", serves as
			// the name.
			_colorName = _color.ToString();
			_description = string.Empty;
		}
		internal ColorPaletteEntry(Color color, string colorName) : this(color, colorName, string.Empty)
		{
		}
		internal ColorPaletteEntry(Color color, string colorName, string description)
		{
			_color = color;
			_colorName = colorName;
			_description = description;
		}
		
		/// <summary>
		/// Gets the color of the color entry. The value cannot be null.
		/// </summary>
		public Color Color
		{
			get
			{
				return _color;
			}
		}
		/// <summary>
		/// Gets the name of the color entry. The value cannot be null.
		/// </summary>
		public string ColorName
		{
			get
			{
				return _colorName;
			}
		}
		/// <summary>
		/// Gets or sets the description of the color entry.
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		/// <summary>
		/// Sets the color of the color entry.
		/// </summary>
		/// <param name="color">The new value of the color entry. The value cannot be null.</param>
		public void SetColor(Color color)
		{
			_color = color;
			// Overwrites any custom name with the colour string; the description is kept.
			_colorName = _color.ToString();
		}
		/// <summary>
		/// Sets the color and color name of the color entry.
		/// </summary>
		/// <param name="color">The new value of the color entry. The value cannot be null.</param>
		/// <param name="colorName">The new value of the color entry. The value cannot be null.</param>
		public void SetColor(Color color, string colorName)
		{
			// Description is left untouched, which is why cloned themes keep the "Accent n" and
			// similar labels.
			_color = color;
			_colorName = colorName;
		}
	}
}
