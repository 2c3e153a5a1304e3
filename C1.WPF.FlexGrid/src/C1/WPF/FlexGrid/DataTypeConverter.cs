/*
 * Turns a type name string into a Type for design-time use, trying the name as given and then with
 * "System." prefixed, both ignoring case, and returning null instead of throwing when neither
 * resolves.
 */
namespace C1.WPF.FlexGrid
{
    #region NameSpaces.

    using System;
    using System.ComponentModel;

    #endregion NameSpaces.

	/// <summary>
	/// Allow to simple way to supply the Data Type at design time.
	/// </summary>
	public class DataTypeConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(String));
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string str = (string)value;
			Type type = Type.GetType(str, false, true);
			if (type == null)
			{
				// Lets short names resolve, so "int32" becomes System.Int32.
				type = Type.GetType("System." + str, false, true);
			}
			return type;
		}
	}

}
