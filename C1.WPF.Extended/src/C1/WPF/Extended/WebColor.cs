using System;
using System.Windows.Media;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Provides static method to convert hexadecimal value in web color to the <see cref="System.Windows.Media.Color"/>.
	/// </summary>
	public static class WebColor
	{
		/// <summary>
		/// Converts hexadecimal value in web color to the <see cref="System.Windows.Media.Color"/>.
		/// </summary>
		/// <param name="hexColor">Hexadecimal web color notation("RRGGBB)or("#RRGGBB")</param>
		/// <returns></returns>
		public static Color ToColor(string hexColor)
		{
			return ToColor(hexColor, 255);
		}

		/// <summary>
		/// Converts hexadecimal value in web color to the <see cref="System.Windows.Media.Color"/>.
		/// </summary>
		/// <param name="hexColor">Hexadecimal web color notation("RRGGBB)or("#RRGGBB")</param>
		/// <returns></returns>
		public static Color ToColor(string hexColor, byte alpha)
		{
			// Null, empty and malformed input all return default(Color), which is transparent
			// black, instead of throwing.
			if (String.IsNullOrEmpty(hexColor))
				return new Color();

			if (hexColor.StartsWith("#"))
				hexColor = hexColor.Substring(1);

			// We'll accept either 6 or 8 digit hex, with no leading pound
			// symbol. If it's 8, then the first two are the Alpha channel.
			if (hexColor.Length != 6 && hexColor.Length != 8)
				return new Color();

			string alphaString;
			// An 8-digit value carries its own alpha, which overrides the alpha argument; for
			// example, "80FF0000" gives A = 128 and red.
			if (hexColor.Length == 8)
			{
				alphaString = hexColor.Substring(0, 2);
				hexColor = hexColor.Substring(2);
			}
			else
			{
				// Turns the alpha argument into two hex digits so all four channels go through the
				// same parse; for example, 255 becomes "FF".
				alphaString = String.Format("{0:X2}", alpha);
			}
			string redString = hexColor.Substring(0, 2);
			string greenString = hexColor.Substring(2, 2);
			string blueString = hexColor.Substring(4, 2);

			Color result = new Color();
			try
			{
				// Invalid hex digits throw here and are caught below. A leading sign or whitespace
				// is rejected by HexNumber.
				int intAlpha = int.Parse(alphaString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				int intRed = int.Parse(redString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				int intGreen = int.Parse(greenString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
				int intBlue = int.Parse(blueString, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);

				result = Color.FromArgb(byte.Parse(intAlpha.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture),
					byte.Parse(intRed.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture),
					byte.Parse(intGreen.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture),
					byte.Parse(intBlue.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture));
			}
			catch
			{
				return new Color();
			}

			return result;
		}
	}
}
