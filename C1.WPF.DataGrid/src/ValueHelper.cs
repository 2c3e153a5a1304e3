/*
 * Static value helpers for the grid: empty and blank checks, type conversion with null and DBNull
 * handling, TimeSpan adjustment for database types, per-type default values, and list utilities.
 * ConvertValue throws the exception that TryConvertValue returns, and FilterExpressionBuilder
 * relies on it to format numbers.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using C1.WPF;
using System.Collections;
using System.Collections.Generic;

internal static class ValueHelper
{
	/// <summary>
	/// A whitespace-only string such as " " does not count as empty here, unlike in IsBlankString.
	/// </summary>
	internal static bool IsEmptyValue(object value)
	{
		if (value == null || value == Convert.DBNull)
		{
			return true;
		}
		if (value is string && ((string)value).Length == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Null, or text that is empty after Trim.
	/// </summary>
	internal static bool IsBlankString(string text)
	{
		return text == null || text.Trim() == "";
	}

	/// <summary>
	/// Blank input such as "  " or null becomes ""; any other text is returned unchanged.
	/// </summary>
	internal static string BlankToEmpty(string text)
	{
		if (!ValueHelper.IsBlankString(text))
		{
			return text;
		}
		return "";
	}

	internal static void ConvertValue(ref object value, Type targetType, CultureInfo culture)
	{
		Exception ex = ValueHelper.TryConvertValue(ref value, targetType, culture);
		if (ex != null)
		{
			throw ex;
		}
	}

	/// <summary>
	/// Uses the defaults: null is turned into DBNull, and DBNull is left as it is.
	/// </summary>
	internal static Exception TryConvertValue(ref object value, Type targetType, CultureInfo culture)
	{
		return ValueHelper.TryConvertValue(ref value, targetType, culture, true, false);
	}

	/// <summary>
	/// Tries the cases in order: null or DBNull (mapped only when the flags say so), a source type
	/// equal to or derived from the target (left unchanged), a TimeSpan target, the source type's
	/// converter, the target type's converter, and finally Convert.ChangeType for IConvertible
	/// values. Any exception is returned instead of thrown. Because value is assigned only after a
	/// conversion succeeds, a failure leaves it as it was.
	/// </summary>
	internal static Exception TryConvertValue(ref object value, Type targetType, CultureInfo culture, bool nullToDBNull, bool dbNullToNull)
	{
		Exception result;
		try
		{
			if (value == null)
			{
				if (nullToDBNull)
				{
					value = Convert.DBNull;
				}
				result = null;
			}
			else if (value.Equals(Convert.DBNull))
			{
				if (dbNullToNull)
				{
					value = null;
				}
				result = null;
			}
			else
			{
				Type type = value.GetType();
				if (type == targetType || type.IsSubclassOf(targetType))
				{
					result = null;
				}
				else
				{
					TypeConverter converter;
					// Strings are parsed with TimeSpan.Parse, and a parse error reaches the outer
					// catch and is returned. Other values are read as ticks, so 600000000 becomes
					// one minute. A failure there is swallowed, leaving the value unconverted and
					// returning null.
					if (targetType == typeof(TimeSpan))
					{
						if (type == typeof(string))
						{
							value = TimeSpan.Parse((string)value);
							return null;
						}
						try
						{
							long ticks = Convert.ToInt64(value, CultureInfo.InvariantCulture);
							value = TimeSpan.FromTicks(ticks);
						}
						catch
						{
						}
						return null;
					}
					else
					{
						converter = TypeDescriptor.GetConverter(type);
						if (converter != null && converter.CanConvertTo(targetType))
						{
							value = converter.ConvertTo(null, culture, value, targetType);
							result = null;
						}
						else
						{
							converter = TypeDescriptor.GetConverter(targetType);
							if (converter != null && converter.CanConvertFrom(type))
							{
								value = converter.ConvertFrom(null, culture, value);
								result = null;
							}
							else
							{
								// A value that no converter handles and that is not IConvertible
								// is left unchanged, and no error is reported.
								if (value is IConvertible)
								{
									value = Convert.ChangeType(value, targetType, culture);
								}
								result = null;
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			result = ex;
		}
		return result;
	}

	/// <summary>
	/// Only TimeSpan values are changed. For a string DbType one minute becomes "00:01:00", and for
	/// a numeric DbType it becomes 600000000 ticks; every other type or DbType is left untouched.
	/// </summary>
	internal static void AdjustForDbType(ref object value, DbType dbType)
	{
		if (value == null)
		{
			return;
		}
		if (value.GetType() == typeof(TimeSpan))
		{
			if (ValueHelper.IsStringDbType(dbType))
			{
				value = value.ToString();
				return;
			}
			if (ValueHelper.IsNumericDbType(dbType))
			{
				value = ((TimeSpan)value).Ticks;
				return;
			}
		}
	}

	internal static bool IsStringDbType(DbType dbType)
	{
		return dbType == DbType.AnsiString || dbType == DbType.String || dbType == DbType.StringFixedLength || dbType == DbType.AnsiStringFixedLength;
	}

	internal static bool IsNumericDbType(DbType dbType)
	{
		return dbType == DbType.Decimal || dbType == DbType.Double || dbType == DbType.Int16 || dbType == DbType.Int32 || dbType == DbType.Int64 || dbType == DbType.Single || dbType == DbType.UInt16 || dbType == DbType.UInt32 || dbType == DbType.UInt64 || dbType == DbType.VarNumeric;
	}

	/// <summary>
	/// Guid and TimeSpan are checked first because their TypeCode is Object, which would otherwise
	/// give DBNull. DateTime gives today's date at midnight, string gives "", and the remaining
	/// primitives give zero or false. A null type has TypeCode Empty and gives null.
	/// </summary>
	internal static object DefaultValueForType(Type type)
	{
		if (type == typeof(Guid))
		{
			return Guid.Empty;
		}
		if (type == typeof(TimeSpan))
		{
			return TimeSpan.Zero;
		}
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.Boolean:
			return new ValueHelper.DefaultValueHolder().BooleanDefault;
		case TypeCode.Char:
			return new ValueHelper.DefaultValueHolder().CharDefault;
		case TypeCode.SByte:
			return new ValueHelper.DefaultValueHolder().SByteDefault;
		case TypeCode.Byte:
			return new ValueHelper.DefaultValueHolder().ByteDefault;
		case TypeCode.Int16:
			return new ValueHelper.DefaultValueHolder().Int16Default;
		case TypeCode.UInt16:
			return new ValueHelper.DefaultValueHolder().UInt16Default;
		case TypeCode.Int32:
			return new ValueHelper.DefaultValueHolder().Int32Default;
		case TypeCode.UInt32:
			return new ValueHelper.DefaultValueHolder().UInt32Default;
		case TypeCode.Int64:
			return new ValueHelper.DefaultValueHolder().Int64Default;
		case TypeCode.UInt64:
			return new ValueHelper.DefaultValueHolder().UInt64Default;
		case TypeCode.Single:
			return new ValueHelper.DefaultValueHolder().SingleDefault;
		case TypeCode.Double:
			return new ValueHelper.DefaultValueHolder().DoubleDefault;
		case TypeCode.Decimal:
			return new ValueHelper.DefaultValueHolder().DecimalDefault;
		case TypeCode.DateTime:
			return new ValueHelper.DefaultValueHolder().DateTimeDefault;
		case TypeCode.String:
			return new ValueHelper.DefaultValueHolder().StringDefault;
		case TypeCode.Object:
			return Convert.DBNull;
		}
		return null;
	}

	/// <summary>
	/// DBNull is matched by reference to its single shared instance.
	/// </summary>
	internal static bool IsNullOrDBNull(object value)
	{
		return value == null || value == DBNull.Value;
	}

	/// <summary>
	/// Gives the index of the first null or DBNull item, or -1 when the list is null or holds none.
	/// </summary>
	internal static int IndexOfNull(IList list)
	{
		if (list == null)
		{
			return -1;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (ValueHelper.IsNullOrDBNull(list[i]))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Scans characters directly instead of trimming; null counts as whitespace-only.
	/// </summary>
	internal static bool IsWhiteSpaceOnly(string text)
	{
		if (text == null)
		{
			return true;
		}
		int length = text.Length;
		for (int i = 0; i < length; i++)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The arrays must have equal lengths, otherwise ArgumentException is thrown. Values are
	/// converted in place, so a failure partway leaves the earlier elements already converted.
	/// </summary>
	internal static void ConvertValues(object[] values, Type[] types, CultureInfo culture)
	{
		if (values.Length != types.Length)
		{
			throw new ArgumentException();
		}
		for (int i = 0; i < values.Length; i++)
		{
			ValueHelper.ConvertValue(ref values[i], types[i], culture);
		}
	}

	/// <summary>
	/// Returns the same list when it has fewer than two items or no duplicates. Otherwise it
	/// returns a new array of the distinct values in the dictionary's key order. A null element
	/// throws, because dictionary keys cannot be null.
	/// </summary>
	internal static IList<T> DistinctList<T>(IList<T> list)
	{
		if (list == null || list.Count < 2)
		{
			return list;
		}
		Dictionary<T, T> dictionary = new Dictionary<T, T>(list.Count);
		foreach (T current in list)
		{
			dictionary[current] = current;
		}
		if (list.Count == dictionary.Count)
		{
			return list;
		}
		T[] array = new T[dictionary.Count];
		dictionary.Keys.CopyTo(array, 0);
		return array;
	}

	/// <summary>
	/// Each field keeps its type's zero default, except StringDefault, which is "", and
	/// DateTimeDefault, which reads DateTime.Today when the holder is created, so every call gets
	/// the current day.
	/// </summary>
	private class DefaultValueHolder
	{
		internal DateTime DateTimeDefault = DateTime.Today;
		internal bool BooleanDefault;
		internal byte ByteDefault;
		internal char CharDefault;
		internal decimal DecimalDefault;
		internal double DoubleDefault;
		internal short Int16Default;
		internal int Int32Default;
		internal long Int64Default;
		internal sbyte SByteDefault;
		internal float SingleDefault;
		internal string StringDefault = "";
		internal ushort UInt16Default;
		internal uint UInt32Default;
		internal ulong UInt64Default;
	}

}
