using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// Helper class with static methods for finding property values using Binding property path syntax
    /// </summary>
    public static class C1PropertyPathHelper
    {
        /// <summary>
        /// Evaluates the value of the specified property path.
        /// 
        /// Example of a property path is "Property.SubProperty.SubSubProperty" 
        /// or "Property.SubProperty[1].SubSubProperty"
        /// </summary>
        /// <param name="item">Root item</param>
        /// <param name="propertyPath">Property path</param>
        /// <returns>The property value associated with the specified property path</returns>
        public static object GetPropertyPathValue(object item, string propertyPath)
        {
            return item.GetPropertyValue<object>(propertyPath);
        }

        /// <summary>
        /// Creates a <see cref="Func{T, TResult}"/> using property path.
        /// 
        /// Example of a property path is "Property.SubProperty.SubSubProperty" 
        /// or "Property.SubProperty[1].SubSubProperty"
        /// </summary>
        /// <typeparam name="T">The type of data source.</typeparam>
        /// <typeparam name="X">The type of property value.</typeparam>
        /// <param name="path">The property path.</param>
        /// <returns>Created selector.</returns>
        public static Func<T, X> CreateSelector<T, X>(string path)
        {
            // nullCheck is built alongside the access chain but never applied to the compiled
            // lambda. A null intermediate value therefore throws NullReferenceException when the
            // selector runs.
            var param = Expression.Parameter(typeof(T), "i");
            Expression nullCheck = Expression.Constant(true, typeof(bool));
            return Expression.Lambda<Func<T, X>>(
                MakePropertyAccess(typeof(T), param, path, ref nullCheck), param).Compile();
        }

        /// <summary>
        /// Creates an object selector using property path.
        /// 
        /// Example of a property path is "Property.SubProperty.SubSubProperty" 
        /// or "Property.SubProperty[1].SubSubProperty"
        /// </summary>
        /// <typeparam name="X">The type of property.</typeparam>
        /// <param name="type">The type of data source.</param>
        /// <param name="path">The property path.</param>
        /// <returns>Created selector.</returns>
        public static Func<object, X> CreateSelector<X>(Type type, string path)
        {
            // The object parameter is cast to the given type, so calling the selector with an
            // instance of another type throws InvalidCastException. The result is converted to
            // the requested type.
            var param = Expression.Parameter(typeof(object), "i");
            Expression nullCheck = Expression.Constant(true, typeof(bool));
            return Expression.Lambda<Func<object, X>>(
                Expression.Convert(MakePropertyAccess(type,
                    Expression.Convert(param, type), path, ref nullCheck), typeof(X)), param).Compile();
        }

        internal static Expression MakePropertyAccess(Type type, Expression param, string propertyPath, ref Expression nullCheck)
        {
            // The path is split only on '.', so each segment is either a plain property name,
            // "Name[arg]" or "[arg]". Dots inside brackets are not supported.
            var names = propertyPath.Split('.');
            Expression body = param;
            for (var i = 0; i < names.Length; i++)
            {
                // A plain property reference is tried first. Indexer access is used when the
                // segment has a bracket or the type has no public property of that name.
                if (NeedsIndexerAccess(body, names[i]))
                {
                    Expression indexAccessor = MakeIndexedAccess(body.Type, body, names[i], typeof(int), ref nullCheck);
                    if (indexAccessor == null)
                    {
                        // An int indexer is tried before a string indexer. "Items[1]" therefore
                        // uses this[int] when one exists, and this[string] otherwise.
                        indexAccessor = MakeIndexedAccess(body.Type, body, names[i], typeof(string), ref nullCheck);
                    }
                    if (indexAccessor != null)
                    {
                        body = indexAccessor;
                    }
                    else
                    {
                        // When no indexer matches, Expression.Property throws ArgumentException
                        // for an unknown name. Bad paths fail when the selector is created, not
                        // when it is called.
                        body = Expression.Property(body, names[i]);
                    }
                }
                else
                {
                    body = Expression.Property(body, names[i]);
                }
                // Only intermediate reference-typed steps are added to nullCheck. The final value
                // may legitimately be null.
                if (!body.Type.IsValueType && i < names.Length - 1)
                {
                    nullCheck = Expression.AndAlso(nullCheck, Expression.NotEqual(body, Expression.Constant(null, typeof(object))));
                }
            }
            return body;
        }

        internal static bool NeedsIndexerAccess(Expression body, string name)
        {
            // A property lookup that is ambiguous, for example one hidden with new, throws
            // AmbiguousMatchException here.
            return body.Type.GetProperty(name) == null || name.Contains("[");
        }

        internal static Expression MakeIndexedAccess(Type baseType, Expression body, string propertyName, Type argType, ref Expression nullCheck)
        {
            const string ItemIndexerName = "Item";

            Expression outExpression = null;
            int indexerPos = propertyName.IndexOf('[');

            // Attempt to handle indexed properties
            if (indexerPos == 0 || (indexerPos == -1 && argType == typeof(string)))
                // Property is an indexer name + "[n]" format or simply a string with "item" type
            {
                string indexerName = (indexerPos == 0) ? ItemIndexerName : ItemIndexerName;
                // This takes the text between '[' and ']'. "[3]" gives "3", which is then
                // converted to the indexer's argument type.
                string argStr = (indexerPos == 0) ? propertyName.Substring(1, propertyName.IndexOf(']') - 1) : propertyName;

                foreach (PropertyInfo pi in baseType.GetProperties())
                {
                    ParameterInfo[] pis = pi.GetIndexParameters();
                    if (pi.Name.Equals(indexerName) && pis.Length == 1 && pis[0].ParameterType == argType)
                    {
                        try
                        {
                            // If the argument cannot be converted, for example "abc" for an int
                            // indexer, the result stays null. The caller then tries the string
                            // indexer.
                            object arg = System.Convert.ChangeType(argStr, argType, null);
                            outExpression = Expression.Call(body,
                                                            pi.GetGetMethod(),
                                                            Expression.Constant(arg));
                        }
                        catch
                        {
                            // Cannot convert, skip
                        }
                        // Only the first "Item" indexer with one parameter of the requested type
                        // is considered.
                        break;
                    }
                }
            }
            else if (indexerPos > 0)
                // PropertyName contains a property name followed by an indexer
            {
                indexerPos = propertyName.IndexOf('[');
                string indexerString = propertyName.Substring(0, indexerPos);
                // For "Rows[2]" this splits into "Rows" and "[2]". The property is resolved first
                // and then indexed on its declared type.
                string argString = propertyName.Substring(indexerPos, propertyName.IndexOf(']') - indexerPos + 1);

                outExpression = MakePropertyAccess(baseType, body, indexerString, ref nullCheck);
                outExpression = MakeIndexedAccess(baseType.GetProperty(indexerString).PropertyType, outExpression, argString, argType, ref nullCheck);
            }

            return outExpression;
        }

        internal static Expression Convert(Expression exp, Type type)
        {
            Expression converted = exp;
            if (exp.Type != type)
            {
                try
                {
                    // Lifting T to T? is a plain conversion. Any other mismatch goes through
                    // Convert.ChangeType at runtime and then an unbox or cast to the target type.
                    if (type.IsNullableType() && type.GetNonNullableType() == exp.Type)
                    {
                        converted = Expression.Convert(converted, type);
                    }
                    else
                    {
                        converted = Expression.Call(typeof(System.Convert).GetMethod("ChangeType", new Type[] { typeof(object), typeof(Type), typeof(IFormatProvider) }), Expression.Convert(exp, typeof(object)), Expression.Constant(type, typeof(Type)), Expression.Constant(null, typeof(IFormatProvider)));
                        converted = Expression.Convert(converted, type);
                    }
                }
                catch
                {
                }
            }
            return converted;
        }
    }
}
