using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Data;
using C1.WPF.DataGrid.Localization;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A class which helps to apply filtering feature of C1DataGrid programmatically and independent to filter dialog.
    /// </summary>
    public static class C1DataGridFilterHelper
    {
        /// <summary>
        /// Returns the words of the first text filter that treats spaces as an AND operator, or
        /// null when no filter asks for it. Empty entries are dropped, so "a  b" gives two words
        /// and a value of only spaces gives an empty array.
        /// </summary>
        private static string[] GetSpaceSeperatedValues(DataGridColumnValue<DataGridFilterState>[] filterStates)
        {
            string[] spaceSeperatedValues = null;
            foreach (var filterstate in filterStates)
            {
                if (filterstate.Value == null
                    || filterstate.Value.FilterInfo == null)
                    continue;

                foreach (var filterInfo in filterstate.Value.FilterInfo)
                {
                    if (filterInfo is DataGridFilterTextInfo filterText && filterText.TreatSpacesAsAndOperator && filterInfo.Value != null)
                    {
                        spaceSeperatedValues = filterInfo.Value.ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only the first such filter is split; text filters in later columns keep
                        // their whole value.
                        break;
                    }
                }
                if (spaceSeperatedValues != null)
                    break;
            }

            return spaceSeperatedValues;
        }

        /// <summary>
        /// Passing a value overwrites the value of every filter info in every state, so one typed
        /// word reaches all columns at once.
        /// </summary>
        private static void SetDisplayValue(DataGridColumnValue<DataGridFilterState>[] filterStates, string value = null)
        {
            foreach (var filterstate in filterStates)
            {
                if (filterstate.Value == null
                    || filterstate.Value.FilterInfo == null)
                    continue;

                foreach (var filterInfo in filterstate.Value.FilterInfo)
                {
                    SetDisplayValue(filterInfo, value, filterstate.Column.Format, filterstate.Column.Converter);
                }
            }
        }

        /// <summary>
        /// A filter backed by a lookup list has its typed text replaced by the list of matching
        /// underlying values and is turned into an IsOneOf multi-value filter. Other filters only
        /// take the passed value when one is given.
        /// </summary>
        private static void SetDisplayValue(DataGridFilterInfo filterInfo, string value = null, string format = null, IValueConverter converter = null)
        {
            if (filterInfo is IFilterSource filterSource && filterSource.FilterSource != null)
            {
                // Without a passed value the current filter value is used, which throws if that
                // value is null.
                if (value == null)
                {
                    if (filterInfo.Value is IList)
                        return;
                    value = filterInfo.Value.ToString();
                }
                // Only text filters carry match-case and whole-word settings; other filters match
                // without case and ignore word boundaries.
                if (filterInfo is DataGridFilterTextInfo matchCaseFilterTextInfo)
                    filterInfo.Value = GetMatchingDisplayValue(value,
                        filterSource.FilterSource.ItemsSource,
                        filterSource.FilterSource.TextMemberPath,
                        filterSource.FilterSource.ValueMemberPath,
                        filterSource.FilterSource.FilterOperation,
                        matchCaseFilterTextInfo.MatchCase,
                        matchCaseFilterTextInfo.MatchWholeWord
                        , format, converter);
                else
                    filterInfo.Value = GetMatchingDisplayValue(value,
                    filterSource.FilterSource.ItemsSource,
                    filterSource.FilterSource.TextMemberPath,
                    filterSource.FilterSource.ValueMemberPath,
                    filterSource.FilterSource.FilterOperation, format: format, converter: converter);

                // The type and operation are overwritten after matching, so the lookup operation
                // is used only for the text match and rows are then tested for membership in the
                // matched values.
                filterInfo.FilterType = DataGridFilterType.MultiValue;
                filterInfo.FilterOperation = DataGridFilterOperation.IsOneOf;
            }
            else
            {
                if (value != null)
                    filterInfo.Value = value;
            }
        }

        /// <summary>
        /// Builds one expression per column and chains them with AndAlso or OrElse in array order.
        /// Returns null when the array is empty.
        /// </summary>
        private static Expression GetFilterExpression<T>(DataGridColumnValue<DataGridFilterState>[] filterStates, DataGridFilterCombination concat, ParameterExpression param)
        {
            Expression body = null;
            foreach (var filterState in filterStates)
            {
                var filterDesc = new FilterDescription(filterState.Column.ActualFilterMemberPath,
                    filterState.Value, filterState.Column.Format, filterState.Column.Converter);

                var tempBody = filterDesc.BuildExpressionBody<T>(filterDesc, param);
                if (concat == DataGridFilterCombination.And)
                    body = body == null ? tempBody : Expression.AndAlso(body, tempBody);
                else
                    body = body == null ? tempBody : Expression.OrElse(body, tempBody);
            }
            return body;
        }

        /// <summary>
        /// A new regex is built for every call, which happens once for each lookup item when
        /// whole-word matching is on.
        /// </summary>
        private static bool DoesDisplayValuaMatchesUsingRegex(DataGridFilterOperation operation, string propertyValue, string filterValue)
        {
            Regex theRegex = new Regex(FilterDescription.GetPatternFromFilterOperation(operation, filterValue));
            return theRegex.IsMatch(propertyValue);
        }


        /// <summary>
        /// Generates a C# property evaluation method for the filtering of data rows, using the passed filtering instructions.
        /// </summary>
        /// <typeparam name="T">Defines the type of object bound to the target row in the C1DataGrid.</typeparam>
        /// <param name="filterStates">Contans the list of DataGridFilterState instances. A DataGridFilterState defines the filtering instructions for
        /// a DataGridColumn that is used to filter the data rows in C1DataGrid.</param>
        /// <param name="concat">Combines the filtering instructions across columns. If And is specified, the filtering instructions 
        /// for all columns are referenced together using an ANDALSO conditional statement. If Or is specified, the filtering  instructions 
        /// for all columns are referenced together using an ORELSE conditional statement.</param>
        /// <returns>https://msdn.microsoft.com/en-us/library/bfcke1bz(v=vs.110).aspx</returns>
        public static Predicate<object> BuildFilterPredicate<T>(DataGridColumnValue<DataGridFilterState>[] filterStates, DataGridFilterCombination concat)
        {
            // Returns null, not an always-true predicate, when no filter states are given.
            Predicate<object> predicate = null;
            Expression body = null;
            var param = Expression.Parameter(typeof(T), "i");
            if(filterStates != null && filterStates.Length > 0)
            {
                var spaceSeperatedValues = GetSpaceSeperatedValues(filterStates);
                if (spaceSeperatedValues != null && spaceSeperatedValues.Length > 0)
                {
                    Expression tempBody = null;
                    // Each word rewrites the shared filter infos and builds its own expression,
                    // and the words are then ANDed. For "red car", rows must pass the column
                    // filters for "red" and also for "car".
                    foreach (var spaceSeperatedValue in spaceSeperatedValues)
                    {
                        // This changes the callers' filter states; after the loop their values
                        // hold the results for the last word.
                        SetDisplayValue(filterStates, spaceSeperatedValue);
                        tempBody = GetFilterExpression<T>(filterStates, concat, param);
                        body = body == null ? tempBody : Expression.AndAlso(body, tempBody);
                    }
                }
                else
                {
                    SetDisplayValue(filterStates);
                    body = GetFilterExpression<T>(filterStates, concat, param);
                }

                // If nothing produced an expression, every row passes.
                body = body == null ? Expression.Constant(true) : body;
                var lambda = Expression.Lambda<Func<T, bool>>(body, param).Compile();
                // A null row never passes. A row that is not a T throws an invalid cast.
                predicate = new Predicate<object>(delegate (Object i)
                {
                    if (i == null) return false;
                    return lambda((T)i);
                });
            }
            return predicate;
        }

        /// <summary>
        /// Retrieves the property value associated with the passed object and corresponding property path.
        /// </summary>
        /// <typeparam name="T">The type of property to retrieve.</typeparam>
        /// <param name="source">The object containing the property being retrieved.</param>
        /// <param name="propertyPath">A dot (.) separated path resolving to the property value
        /// required.</param>
        /// <returns>The property value required.</returns>
        public static T GetPropertyValue<T>(object source, string propertyPath)
        {
            return ObjectEx.GetPropertyValue<T>(source, propertyPath);
        }

        /// <summary>
        /// Retrieves the list of values that match the passed filtering instructions.
        /// The filter instructions are applied to corresponding display values in the passed items collection.
        /// The return value represents the underlying data values for these matching display values.
        /// </summary>
        /// <param name="value">A provided value string that the data should be filtered for. The provided string value is evaluated based on the passed filter operation.</param>
        /// <param name="items">Provides the underlying collection that should be filtered.</param>
        /// <param name="displayMemberPath">Gets or sets the name of the property to use as the visual representation of the item
        /// on which to evaluate the filter.</param>
        /// <param name="valueMemberPath">The name of the property whose value is returned for each matching item.</param>
        /// <param name="operation">A DataGridFilterOperation that determines the filter operation to apply when filtering list values.</param>
        /// <param name="matchCase">A boolean value that determines whether the list values should be filtered using a case-sensitive
        /// text comparison operation.</param>
        /// <param name="matchWholeWord">A boolean value that determines whether an entire word should be used to match the filter operation.
        /// Applies to the Contains, StartsWith and EndsWith operations.</param>
        /// <param name="format">A format string to apply to the list values when evaluating the filter operation.</param>
        /// <param name="converter">A value converter to mediate between the underlying source data and the filtering being performed.</param>
        /// <returns>A list of values from the passed items collection that match the passed filter instructions</returns>
        public static List<object> GetMatchingDisplayValue(string value, IEnumerable items, string displayMemberPath, string valueMemberPath
            , DataGridFilterOperation operation, bool matchCase = false, bool matchWholeWord = false, string format = null, IValueConverter converter = null)
        {
            if (items != null)
            {
                var collection = items.Cast<object>();
                // An empty or null items collection yields an empty list, so the filter then
                // matches no value.
                if (collection.Count() > 0)
                {
                    if (!matchCase)
                    {
                        // The filter text is lowered once here, and each display value is lowered
                        // inside the filter, so both sides use the current culture.
                        value = value.ToLower();
                    }

                    Func<string, DataGridFilterOperation, bool> filter = (currentValue, dataGridFilterOperation) =>
                    {
                        if (!matchCase)
                        {
                            // Applying case insensitive filter
                            currentValue = currentValue.ToLower();
                        }

                        // Any operation not named below is handled as Contains, or as a regex
                        // match when whole-word matching is on.
                        switch (dataGridFilterOperation)
                        {
                            case DataGridFilterOperation.Equal:
                                return currentValue.Equals(value);
                            case DataGridFilterOperation.NotEqual:
                                return !currentValue.Equals(value);
                            case DataGridFilterOperation.StartsWith:
                                return matchWholeWord ? DoesDisplayValuaMatchesUsingRegex(DataGridFilterOperation.StartsWith, currentValue, value) :
                                currentValue.StartsWith(value);
                            case DataGridFilterOperation.EndsWith:
                                return matchWholeWord ? DoesDisplayValuaMatchesUsingRegex(DataGridFilterOperation.EndsWith, currentValue, value) :
                                    currentValue.EndsWith(value);
                            case DataGridFilterOperation.NotContains:
                                return !currentValue.Contains(value);
                            default:
                                return matchWholeWord ? DoesDisplayValuaMatchesUsingRegex(dataGridFilterOperation, currentValue, value) :
                                    currentValue.Contains(value);
                        }
                    };

                    // Items whose display member resolves to null throw here on ToString. The
                    // values are returned in item order, and duplicates are kept.
                    return collection.Where(item => filter(GetPropertyValue<object>(item, displayMemberPath).ToString(), operation))
                                        .Select(item => GetPropertyValue<object>(item, valueMemberPath)).ToList();
                }
            }
            return new List<object>();
        }

        /// <summary>
        /// Matches a format string that already holds a brace placeholder, so it is passed to
        /// string.Format as written.
        /// </summary>
        private static readonly Regex s_regex = new Regex(@"\S*\s*{\S*\s*}\S*\s*", RegexOptions.Compiled);
        // Use item.ToString("format") what ever specified as format and fallback to String.Format("{0:format}", item) for everything else.
        internal static string SafeConvertWithFormat(object value, Type targetType, object parameterFormatString, CultureInfo culture)
        {
            string formatDefault = "{0}";
            string formatString = parameterFormatString as string;
            if (!string.IsNullOrEmpty(formatString))
            {
                // For example "N2" becomes "{0:N2}", "{0:N2}" is kept as is, and "Total {0}" is
                // kept as a full composite format.
                if (s_regex.IsMatch(formatString))
                    formatDefault = formatString;
                else
                    formatDefault = formatString.StartsWith("{0:", StringComparison.Ordinal) ? formatString : ("{0:" + formatString + "}");
            }

            try
            {
                return string.Format(culture, formatDefault, value);
            }
            catch (NotSupportedException)
            {
                // This fallback uses the current culture rather than the passed culture.
                return string.Format("{0}", value);
            }
            catch (FormatException)
            {
                return string.Format(culture, "{0}", value);
            }
        }
    }
}
