using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
	/// <summary>
	/// Provides two-way conversion of column values.
	/// FlexGrid columns use this class automatically to provide fill-down and
	/// auto-complete functionality on columns with a limited list of distinct values.
	/// </summary>
	public class ColumnValueConverter : IEditValueConverter, IValueConverter
	{
		//--------------------------------------------------------------------------
		// ** fields
		Dictionary<object, string> _dct;
		ICollection _values;
		bool _exclusive;
		INotifyCollectionChanged _values_Notified;
		string _valuePath;
		string _displayMemberPath;

		#region ** constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnValueConverter"/> class.
		/// </summary>
		public ColumnValueConverter()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnValueConverter"/> class.
		/// </summary>
		/// <param name="dictionary">Dictionary with values and their display equivalents (e.g. {false,"No"},{true,"Yes"}).</param>
		public ColumnValueConverter(IDictionary dictionary)
		{
			SetSource(dictionary);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnValueConverter"/> class.
		/// </summary>
		/// <param name="values">Collection with valid values.</param>
		/// <param name="exclusive">Indicates whether values in the collection are exclusive or recommended.</param>
		public ColumnValueConverter(ICollection values, bool exclusive)
		{
			SetSource(values, exclusive);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnValueConverter"/> class.
		/// </summary>
		/// <param name="values">Collection of collection item</param>
		/// <param name="valuePath">Name of the property that is used as the value</param>
		/// <param name="displayMemberPath">Name of the property whose value is used in the editor</param>
		public ColumnValueConverter(IEnumerable values, string valuePath, string displayMemberPath)
		{
			SetSource(values, valuePath, displayMemberPath);
		}
		#endregion ** end: constructors

		#region ** object model

		/// <summary>
		/// Gets or sets a dictionary with the values that the column can take, paired with their display equivalent.
		/// The dictionary keys are the column values that will be bound to the grid cells, while the dictionary values are the
		/// string equivalents that will be displayed within the grid cells.
		/// </summary>
		/// <param name="dictionary">
		/// <see cref="IDictionary"/> with two-way conversion values, e.g. new Dictionary &lt;bool, string&gt; {{false, "No" },{ true, "Yes" }.
		/// </param>
		public void SetSource(IDictionary dictionary)
		{
			_values = null;
			_dct = new Dictionary<object, string>();
			// A dictionary source is always exclusive: ConvertBack throws for text that matches no
			// entry.
			_exclusive = true;
			if (dictionary != null)
			{
				foreach (var key in dictionary.Keys)
				{
					// Display text is the ToString of each value; a null value throws here.
					_dct[key] = dictionary[key].ToString();
				}
			}
		}

		/// <summary>
		/// Sets collection to be two-way convert.For convert to string it will use the result of ToString method.
		/// </summary>
		/// <param name="values">Collection of values to convert.</param>
		/// <param name="exclusive">Value indicating whether only the values in the collection should be allowed, or whether other values may be used.</param>
		public void SetSource(ICollection values, bool exclusive)
		{
			this._values = values;
			this._exclusive = exclusive;
		}

		/// <summary>
		/// Sets the source data.
		/// </summary>
		/// <param name="values">Collection of collection item.</param>
		/// <param name="valuePath">Name of the property that is used as the value.</param>
		/// <param name="displayMemberPath">Name of the property whose value is used in the editor.</param>
		public void SetSource(IEnumerable values, string valuePath, string displayMemberPath)
		{
			// Unsubscribe from the old source first so that only the current collection rebuilds
			// the dictionary.
			if (_values_Notified != null)
			{
				_values_Notified.CollectionChanged -= ValuesItemsCollection_CollectionChanged;
			}

			_values_Notified = values as INotifyCollectionChanged;
			_valuePath = valuePath;
			_displayMemberPath = displayMemberPath;
			if (_values_Notified != null)
			{
				_values_Notified.CollectionChanged += ValuesItemsCollection_CollectionChanged;
			}
			// Builds the dictionary right away, as if the collection had been reset.
			ValuesItemsCollection_CollectionChanged(values, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Update the values in dictionary when itemsSource changed.
		/// </summary>
		/// <param name="sender">EventSource.</param>
		/// <param name="e">EventArgs.</param>
		private void ValuesItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var valuePropInfo = default(System.Reflection.PropertyInfo);
			var displayPropInfo = default(System.Reflection.PropertyInfo);
			var newDct = new Dictionary<object, string>();
			if (sender is IEnumerable values)
			{
				foreach (var item in values)
				{
					// Property lookups happen once, from the first item's type; if a path isn't
					// found, the lookup is tried again for the next item.
					if (valuePropInfo == null || displayPropInfo == null)
					{
						var itemType = item.GetType();
						valuePropInfo = itemType.GetProperty(_valuePath);
						displayPropInfo = itemType.GetProperty(_displayMemberPath);
					}
					if (valuePropInfo != null && displayPropInfo != null)
					{
						var value = valuePropInfo.GetValue(item, null);
						var displayValue = displayPropInfo.GetValue(item, null);
						// A null display value throws; a value that appears twice keeps its last
						// display text.
						newDct[value] = displayValue.ToString();
					}
				}
			}
			// Rebuilding through SetSource(IDictionary) clears _values and turns on exclusive
			// mode.
			SetSource(newDct);
		}

		#endregion ** end: object model

		#region ** IValueConverter
		/// <summary>Gets the collection of values allowed for this column.</summary>
		public ICollection Values
		{
			// A dictionary, when set, takes priority over a plain values list.
			get { return _dct != null ? _dct.Values : _values; }
		}

		/// <summary>Gets a value indicating whether only the values in the collection should be allowed, or whether other values may be used.</summary>
		public bool Exclusive
		{
			get { return _exclusive; }
		}

		/// <summary>
		/// Tries to convert a value for the given column. 
		/// The binding source value will be converted to the corresponding string if the target type is string.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (targetType == typeof(string) || targetType == typeof(object))
			{
				// Dictionary lookup only when the target is string or object; values not found
				// pass through unchanged.
				if (_dct != null && value != null && _dct.ContainsKey(value))
				{
					value = _dct[value];
				}
			}
			// format to string
			if (targetType == typeof(string) && value != null && !(value is IFormattable))
			{
				value = value.ToString();
			}

			return value;
		}

		/// <summary>
		/// Tries to convert editor value (string) back to a value for the given column.
		/// Result will be one of the dictionary/set items if exclusive mode is on.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			value = _getConvertBackValue(value);
			var column = parameter as Column;
			// With a generic object target, the column's own data type is used to parse the text.
			if (column != null && targetType == typeof(object))
			{
				targetType = column.DataType;
			}

			if (value is string && column != null && !string.IsNullOrEmpty(column.Format))
			{
				if (targetType == typeof(DateTime?) || targetType == typeof(DateTime))
				{
					DateTime typedValue;
					const System.Globalization.DateTimeStyles dateTimeStyles = System.Globalization.DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.AllowInnerWhite | System.Globalization.DateTimeStyles.AssumeLocal;
					// Dates are parsed exactly with the column format, and inner blanks are
					// allowed. If parsing fails, the text goes on unchanged.
					if (DateTime.TryParseExact((string)value, column.Format, culture, dateTimeStyles, out typedValue))
						return typedValue;
				}
			}
			if (column != null && column.Grid != null)
			{
				column.OnConverterValueChanged(ref value);
				return value;
			}
			return value;
		}

		private object _getConvertBackValue(object value)
		{
			if (_dct != null && value != null)
			{
				string sValue = value.ToString();
				foreach (object k in _dct.Keys)
				{
					// Display texts are matched first, ignoring case; raw key text is tried only
					// if none matches, so "yes" maps to the key shown as "Yes".
					if (string.Equals(sValue, _dct[k], StringComparison.OrdinalIgnoreCase))
					{
						return k;
					}
				}
				foreach (object k in _dct.Keys)
				{
					if (string.Equals(sValue, k.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						return k;
					}
				}
				// A value that matches neither throws, and the edit is rejected.
				throw new Exception("Value not found in converter dictionary.");
			}
			else if (_values != null && _exclusive && value != null)
			{
				string sValue = value.ToString();
				foreach (object v in _values)
				{
					if (v != null && string.Equals(sValue, v.ToString(), StringComparison.OrdinalIgnoreCase))
						return v;
				}
				throw new Exception("Value not found in converter value list.");
			}

			// Null values and non-exclusive lists pass through as they are.
			return value;
		}

		#endregion ** end: IValueConverter
	}
}
