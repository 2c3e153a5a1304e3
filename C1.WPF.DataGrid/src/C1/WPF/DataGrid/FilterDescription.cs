/*
 * Turns a column's filter state into an expression tree that tests one item of type T, and can
 * compile that tree into a delegate. GetPredicate calls GetExpression, which wraps
 * BuildExpressionBody in a one-parameter lambda. BuildExpressionBody builds a test for each filter
 * info in State through BuildOperationExpression and folds the tests together with And or Or.
 * BuildOperationExpression reads the value at PropertyName, aligns its type with the filter value
 * and branches on the filter type. Text tests first pass the value through
 * HandleNullPropertyAccess and GetPropertyAccessWithConverterAndFormat, use regex patterns from
 * GetPatternFromFilterOperation for whole-word matches, and multi-value tests call the static
 * IsOneOf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Describes how you can create a Predicate using the <see cref="DataGridFilterState"/> and a property name.
    /// Use the <see cref="FilterDescription.GetPredicate"/> method which will build an appropriate predicate.
    /// </summary>
    public class FilterDescription
    {
        /// <summary>
        /// Gets or sets the converter for the filter (used for filtering the data).
        /// </summary>
        public System.Windows.Data.IValueConverter Converter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the format for the filter (used for filtering the data).
        /// </summary>
        public string Format
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PropertyName which is used to build the Predicate.     
        /// </summary>
        public string PropertyName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DataGridFilterState which is used to build the Predicate.   
        /// </summary>
        public DataGridFilterState State
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new <see cref="FilterDescription"/>.
        /// </summary>
        public FilterDescription()
        {

        }
        /// <summary>
        /// Initializes a new <see cref="FilterDescription"/> with specified parameters.
        /// </summary>
        /// <param name="propertyName">The PropertyName which is used to build the Predicate.</param>
        /// <param name="state">The <see cref="DataGridFilterState"/> which is used to build the Predicate.</param>
        /// <param name="format">The format (used for filtering the data)</param>
        /// <param name="converter">The converter (used for filtering the data)</param>
        public FilterDescription(string propertyName, DataGridFilterState state, string format = null, IValueConverter converter = null)
        {
            // Only stores the arguments; nothing is built until GetPredicate or GetExpression
            // runs, so changing these properties later changes what the next build produces.
            this.PropertyName = propertyName;
            this.State = state;
            this.Format = format;
            this.Converter = converter;
        }

        /// <summary>
        /// Builds a Predicate using the FilterDescription.
        /// </summary>
        public Func<T, bool> GetPredicate<T>()
        {
            // Every call rebuilds and recompiles the tree, so a caller filtering many items should
            // keep the returned delegate rather than calling this per item.
            var expression = GetExpression<T>();
            if (expression != null)
            {
                return expression.Compile();
            }
            return null;
        }

        /// <summary>
        /// Builds an expression using the FilterDescription.
        /// </summary>
        public Expression<Func<T, bool>> GetExpression<T>()
        {
            // Passes this instance, so the current PropertyName, State, Format and Converter are
            // read at the moment of the call.
            return BuildExpression<T>(this);
        }

        private Expression<Func<T, bool>> BuildExpression<T>(FilterDescription filterDescription)
        {
            // The single parameter named "i" is shared by every sub-expression built below, so all
            // filter infos test the same item.
            ParameterExpression pe = Expression.Parameter(typeof(T), "i");
            return Expression.Lambda<Func<T, bool>>(BuildExpressionBody<T>(filterDescription, pe), new ParameterExpression[] { pe });
        }

        /// <summary>
        /// The parameter comes from outside, so the returned body fits any lambda that declares
        /// that same parameter. State must be non-null, because its FilterInfo is read directly.
        /// </summary>
        internal Expression BuildExpressionBody<T>(FilterDescription filterDescription, ParameterExpression param)
        {
            Expression resultExpression = null;
            // A null or empty FilterInfo list yields the constant true, so every item passes.
            if (filterDescription.State.FilterInfo != null && filterDescription.State.FilterInfo.Count > 0)
            {
                foreach (var fi in filterDescription.State.FilterInfo)
                {
                    Expression nextExp = null;
                    // Expression factories throw InvalidOperationException when no operator exists
                    // between the two operand types (for example, comparing a string property with
                    // an int value). The retry sets forceConvertion, which converts the property
                    // to the value's type before comparing.
                    try
                    {
                        nextExp = BuildOperationExpression<T>(param, filterDescription.PropertyName, fi, false, filterDescription.Format, filterDescription.Converter);
                    }
                    catch (InvalidOperationException)
                    {
                        nextExp = BuildOperationExpression<T>(param, filterDescription.PropertyName, fi, true, filterDescription.Format, filterDescription.Converter);
                    }
                    // The first info only starts the chain, so its FilterCombination is never
                    // read. Later infos fold left: for A, B (And), C (Or) the result is (A And B)
                    // Or C. Any other combination value leaves the result unchanged, even though
                    // nextExp was built.
                    if (resultExpression == null)
                    {
                        resultExpression = nextExp;
                    }
                    else if (fi.FilterCombination == DataGridFilterCombination.And)
                    {
                        // Expression.And and Expression.Or on bool operands are the
                        // non-short-circuit logical operators, so every operand is evaluated.
                        resultExpression = Expression.And(resultExpression, nextExp);
                    }
                    else if (fi.FilterCombination == DataGridFilterCombination.Or)
                    {
                        resultExpression = Expression.Or(resultExpression, nextExp);
                    }
                }
            }
            else
            {
                resultExpression = Expression.Constant(true, typeof(bool));
            }
            return resultExpression;
        }

        private Expression BuildOperationExpression<T>(ParameterExpression param, string propertyPath, DataGridFilterInfo filterInfo, bool forceConvertion, object format = null, object converter = null)
        {
            // Starting from false means an operation not handled by the switch yields false.
            // nullChecks starts at true and is passed by ref so the property helper can add guards
            // to it.
            Expression resultExpression = Expression.Constant(false, typeof(bool));
            Expression nullChecks = Expression.Constant(true, typeof(bool));

            // build the left value
            Expression propertyAccess = C1PropertyPathHelper.MakePropertyAccess(typeof(T), param, propertyPath, ref nullChecks);

            //build the right value
            Type rightType = (filterInfo.Value == null ? ((propertyAccess.Type.IsNullableType() || propertyAccess.Type.IsClass) ? propertyAccess.Type : typeof(object)) : filterInfo.Value.GetType());
            // A null Value takes the property's type when that type accepts null (nullable or
            // class) and object otherwise, so the null constant is valid. A non-null Value keeps
            // its runtime type; for example, an int 5 gives int even against a double property.
            Expression constantExpression = Expression.Constant(filterInfo.Value, rightType);
            // Boxes the property, calls Convert.ChangeType(value, constantType, null) when the
            // predicate runs, then unboxes to the constant's type so both sides match. For
            // example, a string property "12" and an int Value give 12; text that cannot be
            // converted throws during filtering, not during building.
            if (forceConvertion)
            {
                // use the static Convert.ChangeType method
                propertyAccess = Expression.Call(
                        typeof(Convert).GetMethod("ChangeType", new Type[] { typeof(object), typeof(Type), typeof(IFormatProvider) }),
                        Expression.Convert(propertyAccess, typeof(object)),
                        Expression.Constant(constantExpression.Type, typeof(Type)),
                        Expression.Constant(null, typeof(IFormatProvider))
                        );
                propertyAccess = Expression.Convert(propertyAccess, constantExpression.Type);
            }

            // build the expression depending on the FilterType
            switch (filterInfo.FilterType)
            {
                // Text tests work on a non-null string form of the property: null strings and null
                // references become the empty string before the converter and format are applied.
                case DataGridFilterType.Text:
                    var pType = propertyAccess.Type;
                    if (pType.IsNullableType())
                        propertyAccess = Expression.Convert(propertyAccess, pType);

                    propertyAccess = HandleNullPropertyAccess(propertyAccess);
                    propertyAccess = GetPropertyAccessWithConverterAndFormat(propertyAccess, format, converter);
                    // Guarantees a string receiver for the string methods called below, whatever
                    // type the format step produced.
                    if (!propertyAccess.Type.Equals(typeof(string)))
                        propertyAccess = Expression.Call(propertyAccess, typeof(object).GetMethod("ToString", new Type[] { }));

                    // Because null was already mapped to the empty string, a null property counts
                    // as empty, and IsNotEmpty just negates the equality.
                    if (filterInfo.FilterOperation == DataGridFilterOperation.IsEmpty
                        || filterInfo.FilterOperation == DataGridFilterOperation.IsNotEmpty)
                    {
                        resultExpression = Expression.Equal(propertyAccess, Expression.Constant(string.Empty, typeof(string)));
                        if (filterInfo.FilterOperation == DataGridFilterOperation.IsNotEmpty)
                        {
                            resultExpression = Expression.Not(resultExpression);
                        }
                    }
                    else
                    {
                        // A plain DataGridFilterInfo with the Text type is therefore matched
                        // case-insensitively and never by whole word.
                        var matchCase = false;
                        var matchWholeWord = false;
                        var textFilterInfo = filterInfo as DataGridFilterTextInfo;
                        if (textFilterInfo != null)
                        {
                            matchCase = textFilterInfo.MatchCase;
                            matchWholeWord = textFilterInfo.MatchWholeWord;
                        }

                        // Value must be non-null for these operations, since its ToString is
                        // called; a non-string value is matched by its text, so 42 becomes "42".
                        string query = filterInfo.Value as string ?? filterInfo.Value.ToString();
                        // Case-insensitive matching uppercases both the query and the property, so
                        // "abc" and "ABC" both become "ABC". The query constant is replaced by a
                        // string constant here; with MatchCase on, the original constant is kept.
                        if (!matchCase)
                        {
                            query = query.ToUpper();
                            constantExpression = Expression.Constant(query, typeof(string));
                            propertyAccess = Expression.Call(propertyAccess, typeof(string).GetMethod("ToUpper", new Type[] { }));
                        }

                        switch (filterInfo.FilterOperation)
                        {
                            case DataGridFilterOperation.Contains:
                                {
                                    if (matchWholeWord)
                                    {
                                        // The regex is built once, while the tree is built, and
                                        // embedded as a constant. Its pattern comes from the
                                        // already uppercased query when MatchCase is off.
                                        string pattern = GetPatternFromFilterOperation(filterInfo.FilterOperation, query);
                                        Regex regex = new Regex(pattern);
                                        MethodInfo regExMI = regex.GetType().GetMethod("IsMatch", new Type[] { typeof(string) });
                                        resultExpression = Expression.Call(Expression.Constant(regex), regExMI, propertyAccess);
                                    }
                                    else
                                    {
                                        // The operation's enum name is used as the string method
                                        // name, so Contains resolves to string.Contains(string).
                                        // This relies on the enum name matching the method name
                                        // exactly.
                                        resultExpression = Expression.Call(propertyAccess, typeof(string).GetMethod(filterInfo.FilterOperation.ToString(), new Type[] { typeof(string) }), constantExpression);
                                    }
                                    break;
                                }
                            // string.Equals(string) is an ordinal, case-sensitive comparison; case
                            // is ignored only through the uppercasing above.
                            case DataGridFilterOperation.Equal:
                                {
                                    var equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string) });
                                    resultExpression = Expression.Call(propertyAccess, equalsMethod, constantExpression);
                                    break;
                                }
                            case DataGridFilterOperation.NotEqual:
                                {
                                    var equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string) });
                                    resultExpression = Expression.Not(Expression.Call(propertyAccess, equalsMethod, constantExpression));
                                    break;
                                }
                            // NotContains reuses string.Contains and negates it; MatchWholeWord
                            // has no effect on this operation.
                            case DataGridFilterOperation.NotContains:
                                {
                                    var containsMethod = typeof(string).GetMethod(DataGridFilterOperation.Contains.ToString(), new Type[] { typeof(string) });
                                    resultExpression = Expression.Not(Expression.Call(propertyAccess, containsMethod, constantExpression));
                                    break;
                                }
                            case DataGridFilterOperation.StartsWith:
                            case DataGridFilterOperation.EndsWith:
                                {
                                    if (matchWholeWord)
                                    {
                                        string pattern = GetPatternFromFilterOperation(filterInfo.FilterOperation, query);
                                        Regex regex = new Regex(pattern);
                                        MethodInfo regExMI = regex.GetType().GetMethod("IsMatch", new Type[] { typeof(string) });
                                        resultExpression = Expression.Call(Expression.Constant(regex), regExMI, propertyAccess);
                                    }
                                    else
                                    {
                                        resultExpression = Expression.Call(propertyAccess, typeof(string).GetMethod(filterInfo.FilterOperation.ToString(), new Type[] { typeof(string) }), constantExpression);
                                    }
                                    break;
                                }
                            // Any other text operation leaves the result at the initial false.
                            default:
                                break;
                        }
                    }
                    break;
                case DataGridFilterType.DateTime:
                case DataGridFilterType.Numeric:
                    // Only these six comparisons are built for numbers and dates; any other
                    // operation stays false.
                    if (filterInfo.FilterOperation == DataGridFilterOperation.Equal ||
                        filterInfo.FilterOperation == DataGridFilterOperation.NotEqual ||
                        filterInfo.FilterOperation == DataGridFilterOperation.GreaterThan ||
                        filterInfo.FilterOperation == DataGridFilterOperation.GreaterThanOrEqual ||
                        filterInfo.FilterOperation == DataGridFilterOperation.LessThan ||
                        filterInfo.FilterOperation == DataGridFilterOperation.LessThanOrEqual)
                    {
                        if (filterInfo.FilterType == DataGridFilterType.Numeric)
                        {
                            // A property whose underlying type is not numeric gets a not-null
                            // guard, then is converted to double, or double? when it is nullable,
                            // so the comparison operators below apply.
                            if (!TypeEx.GetNonNullableType(propertyAccess.Type).IsNumeric())
                            {
                                nullChecks = Expression.AndAlso(nullChecks, Expression.NotEqual(propertyAccess, Expression.Constant(null)));
                                propertyAccess = C1PropertyPathHelper.Convert(propertyAccess, propertyAccess.Type.IsNullableType() ? typeof(double?) : typeof(double));
                            }
                        }
                        else if (TypeEx.GetNonNullableType(propertyAccess.Type) != typeof(DateTime))
                        {
                            nullChecks = Expression.AndAlso(nullChecks, Expression.NotEqual(propertyAccess, Expression.Constant(null)));
                            propertyAccess = C1PropertyPathHelper.Convert(propertyAccess, propertyAccess.Type.IsNullableType() ? typeof(DateTime?) : typeof(DateTime));
                        }
                        // When the underlying types differ, the Value is converted with the
                        // invariant culture and written back into filterInfo, so the caller's
                        // filter info changes and later builds see the converted value. For
                        // example, an int 5 against a double? property becomes 5.0, and its
                        // constant is then lifted to double?.
                        if (rightType != propertyAccess.Type)
                        {
                            //to prevent ArgumentException after ChangeType and #110576
                            if (TypeEx.GetNonNullableType(rightType) != TypeEx.GetNonNullableType(propertyAccess.Type))
                            {
                                filterInfo.Value = Convert.ChangeType(filterInfo.Value, TypeEx.GetNonNullableType(propertyAccess.Type), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            constantExpression = Expression.Convert(Expression.Constant(filterInfo.Value), propertyAccess.Type);
                        }
                        // On nullable operands the lifted operators return false whenever either
                        // side is null, except Equal, which is true for null and null, and
                        // NotEqual, which is its negation.
                        if (filterInfo.FilterOperation == DataGridFilterOperation.Equal)
                        {
                            resultExpression = Expression.Equal(propertyAccess, constantExpression);
                        }
                        else if (filterInfo.FilterOperation == DataGridFilterOperation.NotEqual)
                        {
                            resultExpression = Expression.NotEqual(propertyAccess, constantExpression);
                        }
                        else if (filterInfo.FilterOperation == DataGridFilterOperation.GreaterThan)
                        {
                            resultExpression = Expression.GreaterThan(propertyAccess, constantExpression);
                        }
                        else if (filterInfo.FilterOperation == DataGridFilterOperation.GreaterThanOrEqual)
                        {
                            resultExpression = Expression.GreaterThanOrEqual(propertyAccess, constantExpression);
                        }
                        else if (filterInfo.FilterOperation == DataGridFilterOperation.LessThan)
                        {
                            resultExpression = Expression.LessThan(propertyAccess, constantExpression);
                        }
                        else if (filterInfo.FilterOperation == DataGridFilterOperation.LessThanOrEqual)
                        {
                            resultExpression = Expression.LessThanOrEqual(propertyAccess, constantExpression);
                        }
                    }
                    break;
                // All passes every item. For IsOneOf, Value must be an IEnumerable; it is copied
                // into an object array while the tree is built, so later changes to that
                // collection do not affect the predicate.
                case DataGridFilterType.MultiValue:
                    if (filterInfo.FilterOperation == DataGridFilterOperation.All)
                    {
                        resultExpression = Expression.Constant(true, typeof(bool));
                    }
                    else if (filterInfo.FilterOperation == DataGridFilterOperation.IsOneOf)
                    {
                        //#88042, #99964
                        var array = ((IEnumerable)filterInfo.Value)
                            .Cast<object>()
                            .ToArray();
                        var containsMethod = GetType().GetMethod("IsOneOf", BindingFlags.Static | BindingFlags.NonPublic);
                        // IsOneOf takes object, so value-type properties are boxed here;
                        // comparison then uses boxed Equals, so an int 1 does not match a long 1
                        // in the list.
                        if (propertyAccess.Type != typeof(object))
                        {
                            propertyAccess = Expression.Convert(propertyAccess, typeof(object));
                        }
                        resultExpression = Expression.Call(containsMethod, Expression.Constant(array), propertyAccess);
                    }
                    break;
                // Types are aligned first: a nullable property whose underlying type equals the
                // constant's type lifts the constant; CheckBox converts both sides to bool?; Other
                // downcasts the property when the constant's type can be assigned to it.
                case DataGridFilterType.CheckBox:
                case DataGridFilterType.Other:
                    if (propertyAccess.Type != constantExpression.Type)
                    {
                        if (propertyAccess.Type.IsNullableType()
                            && TypeEx.GetNonNullableType(propertyAccess.Type) == constantExpression.Type)
                        {
                            constantExpression = Expression.Convert(constantExpression, propertyAccess.Type);
                        }
                        else if (filterInfo.FilterType == DataGridFilterType.CheckBox)
                        {
                            if (propertyAccess.Type != typeof(bool?))
                            {
                                propertyAccess = Expression.Convert(propertyAccess, typeof(bool?));
                            }
                            if (constantExpression.Type != typeof(bool?))
                            {
                                constantExpression = Expression.Convert(constantExpression, typeof(bool?));
                            }
                        }
                        else
                        {
                            if (propertyAccess.Type.IsAssignableFrom(constantExpression.Type))
                            {
                                propertyAccess = Expression.Convert(propertyAccess, constantExpression.Type);
                            }
                        }
                    }

                    // If the types still differ, no comparison is built: Equal becomes false and
                    // NotEqual becomes true for every item. Any other operation stays false.
                    if (filterInfo.FilterOperation == DataGridFilterOperation.Equal)
                    {
                        if (propertyAccess.Type == constantExpression.Type)
                        {
                            resultExpression = Expression.Equal(propertyAccess, constantExpression);
                        }
                        else
                        {
                            resultExpression = Expression.Constant(false);
                        }
                    }
                    else if (filterInfo.FilterOperation == DataGridFilterOperation.NotEqual)
                    {
                        if (propertyAccess.Type == constantExpression.Type)
                        {
                            resultExpression = Expression.NotEqual(propertyAccess, constantExpression);
                        }
                        else
                        {
                            resultExpression = Expression.Constant(true);
                        }
                    }
                    break;
            }

            // AndAlso evaluates the null guards first and stops on false, so a comparison never
            // runs on a value the guards rejected.
            return Expression.AndAlso(nullChecks, resultExpression);
        }

        /// <summary>
        /// Strings map null to the empty string; other reference types map null to the empty string
        /// and anything else to its ToString text; value types are returned unchanged. A reference
        /// input therefore always yields a string expression.
        /// </summary>
        private Expression HandleNullPropertyAccess(Expression propertyAccess)
        {
            Expression processedInstance = propertyAccess;
            //if the type is string, check if null
            if (processedInstance.Type.Equals(typeof(string)))
            {
                processedInstance = Expression.Condition(
                    Expression.Equal(processedInstance, Expression.Constant(null)),
                    Expression.Constant(string.Empty),
                    processedInstance);
            }
            else if (!processedInstance.Type.IsValueType)
            {
                var processedInstanceToString = Expression.Call(propertyAccess, typeof(object).GetMethod("ToString", new Type[] { }));
                processedInstance = Expression.Condition(
                    Expression.Equal(propertyAccess, Expression.Constant(null)),
                    Expression.Constant(string.Empty),
                    processedInstanceToString);
            }
            return processedInstance;
        }

        /// <summary>
        /// Runs in this order: ToString, then the converter, then the format, then null handling.
        /// The converter therefore receives the string form of the value, not the raw value.
        /// </summary>
        private Expression GetPropertyAccessWithConverterAndFormat(Expression propertyAccess, object format, object converter)
        {
            Expression processedInstance = propertyAccess;
            if (!processedInstance.Type.Equals(typeof(string)))
            {
                processedInstance = Expression.Call(processedInstance, typeof(object).GetMethod("ToString", new Type[] { }));
            }
            if (converter != null)
            {
                // Convert is looked up on the converter's runtime type and called as Convert(text,
                // typeof(string), format or the empty string, culture). The culture is captured
                // when the tree is built, not when the predicate runs.
                var converterConvertMethod = converter.GetType().GetMethod("Convert", new Type[] { typeof(object), typeof(Type), typeof(object), typeof(System.Globalization.CultureInfo) });
                processedInstance = Expression.Call(Expression.Constant(converter), converterConvertMethod, processedInstance, Expression.Constant(typeof(string)), Expression.Constant(format ?? string.Empty), Expression.Constant(System.Globalization.CultureInfo.CurrentCulture));
            }

            // Formatting goes through the non-public static SafeConvertWithFormat on
            // C1DataGridFilterHelper, found by reflection; if that lookup finds nothing, the
            // format is silently not applied.
            if (!string.IsNullOrEmpty(format != null ? format.ToString() : null))
            {
                MethodInfo formatConvertMethod = typeof(C1DataGridFilterHelper).GetMethod("SafeConvertWithFormat", BindingFlags.NonPublic | BindingFlags.Static);
                if (formatConvertMethod != null)
                {
                    processedInstance = Expression.Call(
                        null,
                        formatConvertMethod,
                        processedInstance,
                        Expression.Constant(typeof(string)),
                        Expression.Constant(format),
                        Expression.Constant(System.Globalization.CultureInfo.CurrentCulture));
                }
            }

            return HandleNullPropertyAccess(processedInstance);
        }

        /// <summary>
        /// Called from the built expression with the array captured at build time. A null entry
        /// matches only a null value; otherwise the entry's Equals decides.
        /// </summary>
        private static bool IsOneOf(object[] array, object elem)
        {
            return array.Any(item =>
                (item == null && elem == null) ||
                (item != null && item.Equals(elem))
                );
        }

        /// <summary>
        /// The query is passed through Regex.Escape, so its characters match literally. Operations
        /// other than these three return the empty pattern.
        /// </summary>
        internal static string GetPatternFromFilterOperation(DataGridFilterOperation operation, string query)
        {
            string pattern = string.Empty;

            switch (operation)
            {
                // The query must begin at the start of the text or next to whitespace, and end at
                // the end of the text or next to whitespace. "CAT" matches in "THE CAT SAT" but
                // not in "CATS" or "THE CAT, SAT", because punctuation counts as part of the word.
                case DataGridFilterOperation.Contains:
                    pattern = string.Format(
                        @"(?:(?<=^|\s)(?=\S)|(?<=\S|^)(?=\s)){0}(?:(?<=\S)(?=\s|$)|(?<=\s)(?=\S|$))", 
                        Regex.Escape(query)
                    );
                    break;
                // The query must sit at the start of the text and end on a word boundary, so "CAT"
                // matches "CAT FOOD" but not "CATFOOD".
                case DataGridFilterOperation.StartsWith:
                    pattern = string.Format(@"^(\b{0}\b)", Regex.Escape(query));
                    break;
                // The query must begin on a word boundary and either end the text or be followed
                // by one last non-word character. So "DOG" matches "HOT DOG" and "HOT DOG." but
                // not "HOTDOG".
                case DataGridFilterOperation.EndsWith:
                    pattern = string.Format(@"(\b{0}(\b|\W))$", Regex.Escape(query));
                    break;
            }
            return pattern;
        }
    }
}
