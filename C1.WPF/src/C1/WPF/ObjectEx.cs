/*
 * Walks binding-style paths over objects: ParsePath splits a path string into PathStep items (a
 * name, or indexer arguments), GetPropertyValue reads each step in turn and then converts the
 * result, and SetPropertyValue follows all but the last step and writes through the last one after
 * ChangeType. GetPropertyPath and EscapeName build strings in the same syntax that ParsePath reads
 * back. Lambda member accesses become ".Name" parts and indexer accesses become "[args]" parts.
 * Names with special characters become escaped indexer steps. The only static state is the fixed
 * character table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// Reads and writes values along binding-style property paths ("Customer.Address.City",
    /// "Lines[2].Amount", "[Unit Price]"), and builds such paths from lambda expressions.
    /// Names are looked up through the type descriptor, so data rows and custom descriptors work
    /// as in a binding; an indexer step uses an array, a list or the object's indexer.
    /// </summary>
    internal static class ObjectEx
    {
        // Characters that end a name in a property path; a name holding one is written as an indexer.
        private static readonly char[] PathSpecialChars = { '.', '[', ']', '/', '(', ')', '^', ',' };

        #region Paths from expressions
        /// <summary>
        /// Returns the property path of a lambda such as <c>x =&gt; x.Customer.Name</c> or
        /// <c>x =&gt; x.Lines[2].Amount</c>.
        /// </summary>
        public static string GetPropertyPath(LambdaExpression expr)
        {
            if (expr == null) throw new ArgumentNullException("expr");
            // Parts are inserted at the front because the walk starts at the outermost access and
            // moves inward toward the parameter.
            var parts = new List<string>();
            var e = Unwrap(expr.Body);
            // The walk ends at the lambda parameter, or at null when a member is static (its
            // Expression is null). Example x => x.Lines[2].Amount: ".Amount", then "[2]" from
            // get_Item, then ".Lines", which gives ".Lines[2].Amount" before the leading dot is
            // cut.
            while (e != null && !(e is ParameterExpression))
            {
                var member = e as MemberExpression;
                if (member != null)
                {
                    parts.Insert(0, "." + member.Member.Name);
                    e = Unwrap(member.Expression);
                    continue;
                }
                var call = e as MethodCallExpression;
                // get_Item is the getter method of a C# indexer; requiring an instance object
                // rules out static methods of that name.
                if (call != null && call.Method.Name == "get_Item" && call.Object != null)
                {
                    // Several indexer arguments are joined with commas, which ParsePath splits
                    // again into separate arguments.
                    parts.Insert(0, "[" + string.Join(",", call.Arguments.Select(GetConstant)) + "]");
                    e = Unwrap(call.Object);
                    continue;
                }
                var binary = e as BinaryExpression;
                // An index into a one-dimensional array appears as an ArrayIndex binary node, not
                // as a method call.
                if (binary != null && binary.NodeType == ExpressionType.ArrayIndex)
                {
                    parts.Insert(0, "[" + GetConstant(binary.Right) + "]");
                    e = Unwrap(binary.Left);
                    continue;
                }
                // Any other node, such as a method call or arithmetic, makes the lambda unusable
                // as a path.
                throw new ArgumentException("The expression is not a property path: " + expr, "expr");
            }
            var path = string.Concat(parts);
            // A path that starts with an indexer, e.g. "[0].Name" from x => x[0].Name, has no
            // leading dot and is returned as built.
            return path.StartsWith(".") ? path.Substring(1) : path;
        }

        /// <summary>
        /// Returns the name of the property that <paramref name="expr"/> reads, for example
        /// "Width" for <c>c =&gt; c.Width</c>.
        /// </summary>
        public static string GetPropertyName<C, P>(this Expression<Func<C, P>> expr)
        {
            // Only the outermost member is taken, so c => c.A.B gives "B"; Unwrap removes the
            // Convert node added when P is object and the property is a value type.
            var member = Unwrap(expr.Body) as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression does not read a property: " + expr, "expr");
            return member.Member.Name;
        }

        private static Expression Unwrap(Expression e)
        {
            // Convert nodes appear for boxing or casts and Quote nodes for nested lambdas; neither
            // changes which member is read.
            while (e != null && (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote))
                e = ((UnaryExpression)e).Operand;
            return e;
        }

        private static string GetConstant(Expression e)
        {
            e = Unwrap(e);
            var c = e as ConstantExpression;
            // A non-constant argument, such as a captured local variable, is compiled into a
            // parameterless lambda and run, so its current value goes into the path.
            object value = c != null ? c.Value : Expression.Lambda(e).Compile().DynamicInvoke();
            // Invariant formatting matches the invariant parsing in PathStep, so an index such as
            // 1000 is not written with a group separator.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Names
        /// <summary>
        /// Returns <paramref name="name"/> as a property path step: unchanged when it is a plain
        /// name, otherwise as an indexer "[...]" with '^' before the characters that would end it,
        /// so that names such as "Price (USD)" or "A.B" still reach their column.
        /// </summary>
        public static string EscapeName(string name)
        {
            // Null, empty and plain names come back unchanged.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(PathSpecialChars) < 0)
                return name;
            var sb = new StringBuilder("[");
            foreach (var ch in name)
            {
                // Inside brackets ParsePath treats ']' as the end, ',' as a separator and '^' as
                // an escape, so only these four need the prefix; e.g. "A,B" becomes "[A^,B]" and
                // parses back to the single argument "A,B".
                if (ch == '^' || ch == '[' || ch == ']' || ch == ',')
                    sb.Append('^');
                sb.Append(ch);
            }
            sb.Append(']');
            return sb.ToString();
        }
        #endregion

        #region Reading and writing values
        /// <summary>
        /// Returns the value at <paramref name="path"/> of <paramref name="obj"/> as T; an empty
        /// path or "." gives the object itself, and a missing step gives default(T).
        /// </summary>
        public static T GetPropertyValue<T>(this object obj, string path)
        {
            // Passing a null culture leaves ChangeType to use the current culture.
            return GetPropertyValue<T>(obj, path, null, null, null);
        }

        /// <summary>
        /// Returns the value at <paramref name="path"/> of <paramref name="obj"/>, passed through
        /// <paramref name="converter"/> when one is given, as T.
        /// </summary>
        public static T GetPropertyValue<T>(this object obj, string path, IValueConverter converter, object converterParameter, CultureInfo culture)
        {
            object value = obj;
            foreach (var step in ParsePath(path))
            {
                // A null part-way along stops the walk; the null then still goes through the
                // converter and ChangeType, which turn it into null or default(T).
                if (value == null)
                    break;
                bool found;
                value = step.GetValue(value, out found);
                // A step that does not apply to the object skips the converter and gives
                // default(T) at once.
                if (!found)
                    return default(T);
            }
            if (converter != null)
                value = converter.Convert(value, typeof(T), converterParameter, culture ?? CultureInfo.CurrentCulture);
            // ChangeType returns a value of T or null, or throws, so the cast fails only when T is
            // a non-nullable value type and the converter itself returned null.
            return (T)ChangeType(value, typeof(T), culture);
        }

        /// <summary>
        /// Writes <paramref name="value"/> at <paramref name="path"/> of <paramref name="obj"/>:
        /// back through <paramref name="converter"/> when one is given, then changed to the type of
        /// the target property. Throws when the path cannot be followed or the target is read-only.
        /// </summary>
        public static void SetPropertyValue<T>(object obj, string path, T value, IValueConverter converter, object converterParameter, CultureInfo culture)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            var steps = ParsePath(path);
            if (steps.Count == 0)
                throw new ArgumentException("An empty path names no property to set.", "path");
            object owner = obj;
            // Every step but the last must lead to a non-null owner; unlike the getter, a break in
            // the path throws here.
            for (int i = 0; i < steps.Count - 1; i++)
            {
                bool found;
                owner = steps[i].GetValue(owner, out found);
                if (!found || owner == null)
                    throw new InvalidOperationException(string.Format("The path '{0}' cannot be followed on {1}.", path, obj.GetType().Name));
            }
            var last = steps[steps.Count - 1];
            // For a dictionary owner this is the type of the value already stored, or object when
            // the key is absent, so the new value is not converted.
            var targetType = last.GetValueType(owner);
            object v = value;
            if (converter != null)
                v = converter.ConvertBack(v, targetType, converterParameter, culture ?? CultureInfo.CurrentCulture);
            last.SetValue(owner, ChangeType(v, targetType, culture));
        }

        /// <summary>
        /// Changes <paramref name="value"/> to <paramref name="type"/>: null and the empty string
        /// become null for nullable and reference types, strings go through the type converter,
        /// other convertible values through <see cref="Convert.ChangeType(object, Type, IFormatProvider)"/>.
        /// </summary>
        private static object ChangeType(object value, Type type, CultureInfo culture)
        {
            // A null type, object, or a value already of the type needs no work.
            if (type == null || type == typeof(object) || (value != null && type.IsInstanceOfType(value)))
                return value;
            var underlying = TypeEx.GetNonNullableType(type);
            // An empty string counts as null for every target except string, so "" written to an
            // int? property stores null.
            if (value == null || (value is string && ((string)value).Length == 0 && underlying != typeof(string)))
            {
                if (!type.IsValueType || TypeEx.IsNullableType(type))
                    return null;
                // Null written to a non-nullable value type becomes its default, e.g. 0 for int;
                // an empty string in that case goes on to the conversions below.
                if (value == null)
                    return Activator.CreateInstance(type);
            }
            culture = culture ?? CultureInfo.CurrentCulture;
            if (underlying.IsEnum)
                return value is string ? Enum.Parse(underlying, (string)value, true) : Enum.ToObject(underlying, value);
            if (value is string)
            {
                // The target's type converter parses the string in the given culture.
                var typeConverter = TypeDescriptor.GetConverter(underlying);
                if (typeConverter != null && typeConverter.CanConvertFrom(typeof(string)))
                    return typeConverter.ConvertFrom(null, culture, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return Convert.ChangeType(value, underlying, culture);
            // As a last attempt, the source value's own converter is asked whether it can produce
            // the target type.
            var from = TypeDescriptor.GetConverter(value.GetType());
            if (from != null && from.CanConvertTo(underlying))
                return from.ConvertTo(null, culture, value, underlying);
            throw new InvalidCastException(string.Format("A {0} cannot be changed to {1}.", value.GetType().Name, type.Name));
        }
        #endregion

        #region Path steps
        /// <summary>
        /// Example "Lines[2].Amount": "Lines" is added when '[' is met, the bracket gives an
        /// indexer step with the argument "2", the following '.' adds nothing since the name is
        /// empty, and "Amount" is added at the end, three steps in all. Outside brackets every
        /// character other than '.' and '[' is part of the name, including ']' and '^'.
        /// </summary>
        private static List<PathStep> ParsePath(string path)
        {
            var steps = new List<PathStep>();
            if (string.IsNullOrEmpty(path))
                return steps;
            var name = new StringBuilder();
            int i = 0;
            while (i < path.Length)
            {
                var ch = path[i];
                if (ch == '.')
                {
                    AddName(steps, name);
                    i++;
                }
                else if (ch == '[')
                {
                    AddName(steps, name);
                    var args = new List<string>();
                    var arg = new StringBuilder();
                    i++;
                    while (i < path.Length && path[i] != ']')
                    {
                        // '^' takes the next character literally, so an escaped ']' or ',' stays
                        // in the argument.
                        if (path[i] == '^' && i + 1 < path.Length)
                        {
                            arg.Append(path[i + 1]);
                            i += 2;
                            continue;
                        }
                        if (path[i] == ',')
                        {
                            args.Add(arg.ToString());
                            arg.Clear();
                        }
                        else
                            arg.Append(path[i]);
                        i++;
                    }
                    // Reaching the end without ']' means the bracket was never closed.
                    if (i >= path.Length)
                        throw new ArgumentException("The path '" + path + "' has an unclosed '['.", "path");
                    // The last argument is added even when empty, so "[]" gives one empty
                    // argument.
                    args.Add(arg.ToString());
                    steps.Add(new PathStep(null, args.ToArray()));
                    i++;
                }
                else
                {
                    name.Append(ch);
                    i++;
                }
            }
            AddName(steps, name);
            return steps;
        }

        private static void AddName(List<PathStep> steps, StringBuilder name)
        {
            // Spaces around a name are ignored, but spaces inside brackets are kept as part of the
            // argument.
            var s = name.ToString().Trim();
            name.Clear();
            if (s.Length > 0)
                steps.Add(new PathStep(s, null));
        }

        /// <summary>
        /// One step of a path: a property name, or the arguments of an indexer.
        /// </summary>
        private sealed class PathStep
        {
            private readonly string _name;
            private readonly string[] _args;

            public PathStep(string name, string[] args)
            {
                _name = name;
                _args = args;
            }

            /// <summary>
            /// found is false only when the step does not apply to the object; a property that
            /// exists but holds null gives found true and a null result.
            /// </summary>
            public object GetValue(object obj, out bool found)
            {
                found = true;
                if (_name != null)
                {
                    // String-keyed dictionaries, such as ExpandoObject, are read by key before the
                    // type descriptor is asked.
                    var dictionary = obj as IDictionary<string, object>;
                    if (dictionary != null)
                    {
                        object v;
                        found = dictionary.TryGetValue(_name, out v);
                        return v;
                    }
                    // The descriptor lookup is case-sensitive and also sees properties supplied by
                    // custom type descriptors.
                    var pd = TypeDescriptor.GetProperties(obj).Find(_name, false);
                    if (pd == null)
                    {
                        found = false;
                        return null;
                    }
                    return pd.GetValue(obj);
                }

                var array = obj as Array;
                if (array != null)
                    return array.GetValue(_args.Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray());
                object[] indexArgs;
                // A matching public indexer is tried before the IList fallback, so this[string] on
                // a list-like type is used for "[Name]".
                var indexer = FindIndexer(obj, out indexArgs);
                if (indexer != null)
                    return indexer.GetValue(obj, indexArgs);
                int index;
                var list = obj as IList;
                // The fallback covers lists whose public indexer did not match, for example when
                // the index is read only through the interface.
                if (list != null && _args.Length == 1 && int.TryParse(_args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    return list[index];
                found = false;
                return null;
            }

            public Type GetValueType(object obj)
            {
                if (_name != null)
                {
                    var dictionary = obj as IDictionary<string, object>;
                    if (dictionary != null)
                    {
                        object v;
                        // With no stored value, or a null one, object is returned, and ChangeType
                        // then leaves the written value unchanged.
                        return dictionary.TryGetValue(_name, out v) && v != null ? v.GetType() : typeof(object);
                    }
                    // A missing property throws here rather than in SetValue.
                    return GetDescriptor(obj).PropertyType;
                }
                var array = obj as Array;
                if (array != null)
                    return array.GetType().GetElementType();
                object[] indexArgs;
                var indexer = FindIndexer(obj, out indexArgs);
                // Object is returned when no indexer matches; SetValue then throws for the same
                // step.
                return indexer != null ? indexer.PropertyType : typeof(object);
            }

            public void SetValue(object obj, object value)
            {
                if (_name != null)
                {
                    var dictionary = obj as IDictionary<string, object>;
                    if (dictionary != null)
                    {
                        // This adds the key when it is missing and replaces its value otherwise.
                        dictionary[_name] = value;
                        return;
                    }
                    var pd = GetDescriptor(obj);
                    // A read-only descriptor throws with the property and type names.
                    if (pd.IsReadOnly)
                        throw new InvalidOperationException(string.Format("The property '{0}' of {1} is read-only.", _name, obj.GetType().Name));
                    pd.SetValue(obj, value);
                    return;
                }
                var array = obj as Array;
                if (array != null)
                {
                    array.SetValue(value, _args.Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray());
                    return;
                }
                object[] indexArgs;
                var indexer = FindIndexer(obj, out indexArgs);
                if (indexer == null || !indexer.CanWrite)
                    throw new InvalidOperationException(string.Format("{0} has no writable indexer for [{1}].", obj.GetType().Name, string.Join(",", _args)));
                indexer.SetValue(obj, value, indexArgs);
            }

            private PropertyDescriptor GetDescriptor(object obj)
            {
                // Unlike the lookup in GetValue, a missing property is an error here, because both
                // callers need a descriptor.
                var pd = TypeDescriptor.GetProperties(obj).Find(_name, false);
                if (pd == null)
                    throw new InvalidOperationException(string.Format("{0} has no property '{1}'.", obj.GetType().Name, _name));
                return pd;
            }

            /// <summary>
            /// Finds the indexer whose parameters the step's arguments convert to, trying integer
            /// indexers first, so "[2]" picks this[int] and "[Name]" this[string].
            /// </summary>
            private PropertyInfo FindIndexer(object obj, out object[] indexArgs)
            {
                // Only public instance indexers with as many parameters as there are arguments
                // qualify; OrderBy is stable, so the declared order is kept within each group.
                var candidates = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == _args.Length)
                    .OrderBy(p => p.GetIndexParameters().Any(ip => ip.ParameterType == typeof(string)) ? 1 : 0);
                foreach (var p in candidates)
                {
                    var parameters = p.GetIndexParameters();
                    var converted = new object[_args.Length];
                    bool ok = true;
                    for (int i = 0; i < _args.Length && ok; i++)
                    {
                        try
                        {
                            // An object parameter receives the raw string, and a nullable
                            // parameter is converted to its underlying type.
                            converted[i] = parameters[i].ParameterType == typeof(object)
                                ? _args[i]
                                : Convert.ChangeType(_args[i], TypeEx.GetNonNullableType(parameters[i].ParameterType), CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            // A failed conversion, such as "Name" to int, rejects this indexer and
                            // the next candidate is tried.
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        indexArgs = converted;
                        return p;
                    }
                }
                // No candidate fits; GetValue then falls back to IList, and SetValue throws.
                indexArgs = null;
                return null;
            }
        }
        #endregion
    }
}
