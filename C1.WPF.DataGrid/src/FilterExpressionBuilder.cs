/*
 * Turns per-column filter states into one text expression with bracketed column names, #-delimited
 * dates, single-quoted strings and LIKE patterns using * wildcards. BuildFilterExpression joins
 * one clause per column, and BuildColumnExpression joins each column's filter entries. Values go
 * through FormatValue, or through one of the two escape helpers for text. All formatting uses the
 * invariant culture. Entries that produce no text are dropped together with their connector, so
 * the output never has a dangling AND or OR.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using C1.WPF;
using C1.WPF.DataGrid;

internal static class FilterExpressionBuilder
{
	/// <summary>
	/// Each non-blank column clause is wrapped in parentheses and joined by the combination: And
	/// gives AND, while Or and None both give OR. For example, clauses "[A] &gt; 5" and "[B] IS
	/// NULL" give "([A] &gt; 5) AND ([B] IS NULL)". An empty array or all-blank clauses give "".
	/// </summary>
	internal static string BuildFilterExpression(DataGridColumnValue<DataGridFilterState>[] columnFilters, DataGridFilterCombination combination = DataGridFilterCombination.And)
	{
		string expression = "";
		bool hasPrevious = false;
		for (int index = 0; index < columnFilters.Count<DataGridColumnValue<DataGridFilterState>>(); index++)
		{
			string columnExpression = FilterExpressionBuilder.BuildColumnExpression(columnFilters[index]);
			if (!ValueHelper.IsBlankString(columnExpression))
			{
				if (hasPrevious)
				{
					expression += ((combination == DataGridFilterCombination.And) ? " AND " : " OR ");
				}
				expression = expression + "(" + columnExpression + ")";
				hasPrevious = true;
			}
		}
		return expression;
	}

	/// <summary>
	/// Within one column, each entry's own FilterCombination decides the connector written before
	/// it: Or gives OR, and And or None give AND. The first written clause gets no connector.
	/// </summary>
	private static string BuildColumnExpression(DataGridColumnValue<DataGridFilterState> columnFilter)
	{
		string expression = "";
		bool hasPrevious = false;
		foreach (DataGridFilterInfo filterInfo in columnFilter.Value.FilterInfo)
		{
			FilterExpressionBuilder.ValueFormatter formatter = new FilterExpressionBuilder.ValueFormatter();
			// entryStart marks where this entry began, so the connector can be rolled back;
			// clauseStart marks where the clause itself begins, so the code can tell whether
			// anything was written.
			int entryStart = expression.Length;
			if (hasPrevious)
			{
				expression += ((filterInfo.FilterCombination == DataGridFilterCombination.Or) ? " OR " : " AND ");
			}
			int clauseStart = expression.Length;
			// The member path is placed between brackets without any escaping.
			string column = "[" + columnFilter.Column.ActualFilterMemberPath + "]";
			// Invariant culture keeps the decimal separator and date text independent of the
			// user's locale.
			formatter.Culture = CultureInfo.InvariantCulture;
			object value = filterInfo.Value;
			DataGridFilterOperation operation = filterInfo.FilterOperation;
			switch (filterInfo.FilterType)
			{
			case DataGridFilterType.CheckBox:
				// The value must be a bool: true tests the column itself, and false negates it.
				expression += ((bool)value) ? column : ("NOT " + column);
				break;
			case DataGridFilterType.MultiValue:
				switch (operation)
				{
				case DataGridFilterOperation.IsOneOf:
				{
					// Null items become an IS NULL test, and the rest go into an IN list. For
					// example, items {1, null, 3} give "[Col] IS NULL OR [Col] IN (1,3)". An empty
					// list matches nothing, so it writes False.
					List<object> items = value as List<object>;
					if (items.Count > 0)
					{
						string[] formattedItems = (from x in items
						where x != null
						select x).Select(new Func<object, string>(formatter.FormatItem)).ToArray<string>();
						if (items.Contains(null))
						{
							expression = expression + column + " IS NULL";
							if (formattedItems.Count<string>() > 0)
							{
								expression += " OR ";
							}
						}
						if (formattedItems.Count<string>() > 0)
						{
							expression = expression + column + " IN (" + string.Join(",", formattedItems) + ")";
						}
					}
					else
					{
						expression += "False";
					}
					break;
				}
				// All and None become the literal conditions True and False; other operations
				// write nothing here.
				case DataGridFilterOperation.All:
					expression += "True";
					break;
				case DataGridFilterOperation.None:
					expression += "False";
					break;
				}
				break;
			case DataGridFilterType.DateTime:
				switch (operation)
				{
				// DateTime and Numeric share one comparison shape. FormatValue decides whether the
				// value is written as a number, a #date# or a quoted string.
				case DataGridFilterOperation.Equal:
					expression = expression + column + " = " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.NotEqual:
					expression = expression + column + " <> " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.GreaterThan:
					expression = expression + column + " > " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.LessThan:
					expression = expression + column + " < " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.GreaterThanOrEqual:
					expression = expression + column + " >= " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.LessThanOrEqual:
					expression = expression + column + " <= " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				}
				break;
			case DataGridFilterType.Numeric:
				switch (operation)
				{
				case DataGridFilterOperation.Equal:
					expression = expression + column + " = " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.GreaterThan:
					expression = expression + column + " > " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.GreaterThanOrEqual:
					expression = expression + column + " >= " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.LessThan:
					expression = expression + column + " < " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.LessThanOrEqual:
					expression = expression + column + " <= " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				case DataGridFilterOperation.NotEqual:
					expression = expression + column + " <> " + FilterExpressionBuilder.FormatValue(value, formatter.Culture);
					break;
				}
				break;
			// The column is converted to string so text operations work on any column type. LIKE
			// operations escape wildcards and quotes with EscapeValue, while = and <> need only
			// EscapeQuotes. For example, Contains "50%" gives "Convert([Col], 'System.String')
			// LIKE '*50[%]*'".
			case DataGridFilterType.Text:
				switch (operation)
				{
				case DataGridFilterOperation.Contains:
					expression += string.Format("Convert({0}, 'System.String') LIKE '*{1}*'", column, FilterExpressionBuilder.EscapeValue((string)value));
					break;
				case DataGridFilterOperation.NotContains:
					expression += string.Format("Convert({0}, 'System.String') NOT LIKE '*{1}*'", column, FilterExpressionBuilder.EscapeValue((string)value));
					break;
				case DataGridFilterOperation.Equal:
					expression += string.Format("Convert({0}, 'System.String') = '{1}'", column, FilterExpressionBuilder.EscapeQuotes((string)value));
					break;
				case DataGridFilterOperation.NotEqual:
					expression += string.Format("Convert({0}, 'System.String') <> '{1}'", column, FilterExpressionBuilder.EscapeQuotes((string)value));
					break;
				case DataGridFilterOperation.StartsWith:
					expression += string.Format("Convert({0}, 'System.String') LIKE '{1}*'", column, FilterExpressionBuilder.EscapeValue((string)value));
					break;
				case DataGridFilterOperation.EndsWith:
					expression += string.Format("Convert({0}, 'System.String') LIKE '*{1}'", column, FilterExpressionBuilder.EscapeValue((string)value));
					break;
				}
				break;
			case DataGridFilterType.Other:
				break;
			}
			// When no clause was written (type Other, or an unhandled operation), the separator
			// added for this entry is removed again.
			if (expression.Length > clauseStart)
			{
				// Only an entry that wrote a clause makes later entries prepend a connector.
				hasPrevious = true;
			}
			else
			{
				expression = expression.Substring(0, entryStart);
			}
		}
		return expression;
	}

	/// <summary>
	/// Numeric types are converted to string through ValueHelper.ConvertValue with the given
	/// culture, DateTime values go between # marks, and anything else is quoted with its single
	/// quotes doubled, so O'Brien becomes 'O''Brien'. The value must not be null because GetType is
	/// called first; the IsOneOf path filters out nulls before it gets here.
	/// </summary>
	private static string FormatValue(object value, CultureInfo culture)
	{
		string result;
		if (TypeEx.IsNumeric(value.GetType()))
		{
			object converted = value;
			ValueHelper.ConvertValue(ref converted, typeof(string), culture);
			result = (string)converted;
		}
		else if (value is DateTime)
		{
			result = string.Format("#{0}#", ((DateTime)value).ToString(culture));
		}
		else
		{
			result = string.Format("'{0}'", FilterExpressionBuilder.EscapeQuotes(value.ToString()));
		}
		return result;
	}

	/// <summary>
	/// Wraps each %, [, ] and * in brackets so LIKE treats them literally, and doubles single
	/// quotes; "a*b'c" becomes "a[*]b''c". The builder is created only at the first special
	/// character, seeded with the text before it. Text with no special characters, null or empty
	/// text is returned as the same instance.
	/// </summary>
	private static string EscapeValue(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder stringBuilder = null;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '%' || c == '[' || c == ']' || c == '*' || c == '\'')
			{
				if (stringBuilder == null)
				{
					stringBuilder = new StringBuilder(text.Substring(0, i), text.Length + 2);
				}
				if (c != '\'')
				{
					stringBuilder.Append('[');
					stringBuilder.Append(c);
					stringBuilder.Append(']');
				}
				else
				{
					stringBuilder.Append("''");
				}
			}
			else if (stringBuilder != null)
			{
				stringBuilder.Append(c);
			}
		}
		if (stringBuilder == null)
		{
			return text;
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Doubles single quotes for comparisons that use = or &lt;&gt;, where wildcards carry no
	/// meaning; null or empty input is returned unchanged.
	/// </summary>
	private static string EscapeQuotes(string text)
	{
		return string.IsNullOrEmpty(text) ? text : text.Replace("'", "''");
	}

	/// <summary>
	/// Holds the culture so FormatItem can be passed as a one-argument delegate to LINQ Select.
	/// </summary>
	private class ValueFormatter
	{
		internal CultureInfo Culture;

		internal string FormatItem(object item)
		{
			return FilterExpressionBuilder.FormatValue(item, this.Culture);
		}
	}

}
