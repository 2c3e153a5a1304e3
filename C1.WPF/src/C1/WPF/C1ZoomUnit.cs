using System;
using System.Globalization;
using System.Windows;
using System.ComponentModel;

namespace C1.WPF
{
	/// <summary>
	/// Represents the C1ZoomUnit type which determines how the image stretch when image zoom or zoomToFit is true.
	/// </summary>
	[TypeConverter(typeof(C1ZoomUnitTypeConverter))]
	public struct C1ZoomUnit
	{
		private double _value;
		private C1ZoomUnitType _type;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ZoomUnit"/> class using specified zoom.
		/// </summary>
		/// <param name="zoom">Zoom in C1ZoomUnit type.</param>
		public C1ZoomUnit(double zoom)
		{
			// A single number means a fixed zoom.
			_type = C1ZoomUnitType.Fixed;
			_value = zoom;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ZoomUnit"/> structure using specified stretch unit.
		/// </summary>
		/// <param name="value">Zoom value in C1ZoomUnit type.</param>
		/// <param name="type">C1ZoomUnitType of stretch unit.</param>
		public C1ZoomUnit(double value, C1ZoomUnitType type)
		{
			_type = type;
			_value = value;
		}

		/// <summary>
		/// Type of the zoom unit.
		/// </summary>
		public C1ZoomUnitType Type
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Zoom value of stretch.
		/// </summary>
		public double Value
		{
			get
			{
				return _value;
			}
		}

		/// <summary>
		/// Determines whether the current zoom unit type is <see cref="C1ZoomUnitType.Fixed"/>.
		/// </summary>
		public bool IsFixed
		{
			get
			{
				return _type == C1ZoomUnitType.Fixed;
			}
		}

		/// <summary>
		/// Determines whether the current zoom unit type is <see cref="C1ZoomUnitType.Fill"/>.
		/// </summary>
		public bool IsFill
		{
			get
			{
				return _type == C1ZoomUnitType.Fill;
			}
		}

		/// <summary>
		/// Determines whether the current zoom unit type is <see cref="C1ZoomUnitType.OneItem"/>.
		/// </summary>
		public bool IsOneItem
		{
			get
			{
				return _type == C1ZoomUnitType.OneItem;
			}
		}

		/// <summary>
		/// Gets the C1ZoomUnit which determines that image would stretch to fill the remaining height.
		/// </summary>
		public static C1ZoomUnit Fill
		{
			get
			{
				return new C1ZoomUnit(1d, C1ZoomUnitType.Fill);
			}
		}

		/// <summary>
		/// Gets the C1ZoomUnit which determines that item is visible in entirety.
		/// </summary>
		public static C1ZoomUnit OneItem
		{
			get
			{
				return new C1ZoomUnit(1d, C1ZoomUnitType.OneItem);
			}
		}

		/// <summary>
		/// Determines whether the C1ZoomUnit structure is equal zoom unit.
		/// </summary>
		/// <param name="gl1">The zoom unit.</param>
		/// <param name="gl2">The zoom unit.</param>
		public static bool operator ==(C1ZoomUnit gl1, C1ZoomUnit gl2)
		{
			// Compares the exact double values, so two fixed zooms that only differ by rounding
			// are unequal.
			return gl1.Type == gl2.Type && gl1.Value == gl2.Value;
		}

		/// <summary>
		/// Determines whether the C1ZoomUnit structure is not equal zoom unit.
		/// </summary>
		/// <param name="gl1">The zoom unit.</param>
		/// <param name="gl2">The zoom unit.</param>
		public static bool operator !=(C1ZoomUnit gl1, C1ZoomUnit gl2)
		{
			return !(gl1 == gl2);
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current zoom unit.
		/// </summary>
		/// <param name="obj">The object.</param>
		public override bool Equals(object obj)
		{
			return obj is C1ZoomUnit && this == (C1ZoomUnit)obj;
		}

		/// <summary>
		/// Returns a hashcode for current C1ZoomUnit instance.
		/// </summary>
		public override int GetHashCode()
		{
			return _type.GetHashCode() ^ _value.GetHashCode();
		}

		/// <summary>
		/// Returns a string representation of C1ZoomUnit instance.
		/// </summary>
		public override string ToString()
		{
			switch (Type)
			{
				case C1ZoomUnitType.Fixed:
					// Uses the invariant culture, the same culture ConvertFrom parses with,
					// so a value such as 1.5 reads back the same way.
					return String.Format(CultureInfo.InvariantCulture, "{0}", _value);
				case C1ZoomUnitType.Fill:
					return "Fill";
				case C1ZoomUnitType.OneItem:
					return "OneItem";
				default:
					// Types outside the known values print as Fill.
					return "Fill";
			}
		}
	}

	/// <summary>
	/// Converts a C1ZoomUnit to and from other types.
	/// </summary>
	public class C1ZoomUnitTypeConverter : TypeConverter
	{
		/// <summary>
		/// Determines if the <see cref="C1ZoomUnitTypeConverter"/> can convert a particular type to an instance of C1ZoomUnit.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="sourceType">The source type.</param>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only string input is accepted; the type name is compared as text.
			if (sourceType.FullName == "System.String")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Converts the specified source object to an instance of C1ZoomUnit.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="culture">Culture info.</param>
		/// <param name="value">The value.</param>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string srcStr = value as string;
			if (srcStr != null)
			{
				srcStr = srcStr.Trim();
				// fill
				if (srcStr == "Fill")
					return C1ZoomUnit.Fill;
				else if (srcStr == "OneItem")
					return C1ZoomUnit.OneItem;

				C1ZoomUnitType type = C1ZoomUnitType.Fixed;

				double number;
				// Any text that fails to parse becomes a fixed zoom of 1 rather than an error.
				if (!Double.TryParse(srcStr, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out number))
					number = 1d;

				return new C1ZoomUnit(number, type);
			}

			// Non-string input returns null rather than throwing.
			return null;
		}
	}
}
