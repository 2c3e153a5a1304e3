/*
 * Turns a string written as a bracketed list, such as "[a, b]", into a List<string> of trimmed
 * items; any other string is returned as given, untrimmed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF.DataGrid
{
	public class DataGridColumnHeaderTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return Type.GetTypeCode(sourceType) == TypeCode.String;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = ((string)value).Trim();
			if (text.StartsWith("[") && text.EndsWith("]"))
			{
				// Strips the brackets and splits on every comma: " [a, b ,c] " gives a, b, c,
				// while "[]" gives a list holding one empty string rather than an empty list.
				string[] array = text.Substring(1, text.Length - 2).Split(new char[]
				{
					','
				});
				List<string> list = new List<string>();
				foreach (string text2 in array)
				{
					list.Add(text2.Trim());
				}
				return list;
			}
			return value;
		}
	}
}
