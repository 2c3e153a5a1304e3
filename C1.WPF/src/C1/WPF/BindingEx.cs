using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace C1.WPF
{
    /// <summary>
    /// Extension methods used only in this library.
    /// </summary>
    internal static class BindingEx
    {
        /// <summary>
        /// Read the property of the binding.
        /// </summary>
        /// <typeparam name="T">The type of the returning type.</typeparam>
        /// <param name="binding">The Binding object.</param>
        /// <param name="source">The source.</param>
        /// <returns>The property value.</returns>
        public static object Execute<T>(this Binding binding, object source)
        {
            // With an XPath and an XmlNode source, the first matching node's TypedValue is cast to
            // T, and default(T) is returned when nothing matches. Otherwise Path is read through
            // ObjectEx along with the converter settings.
            if (!string.IsNullOrWhiteSpace(binding.XPath) && source is XmlNode)
            {
                return (source as XmlNode).CreateNavigator().Select(binding.XPath).Cast<System.Xml.XPath.XPathNavigator>().Select(n => (T)n.TypedValue).FirstOrDefault();
            }
            else
            {
                return ObjectEx.GetPropertyValue<T>(source, binding.Path.Path, binding.Converter, binding.ConverterParameter, binding.ConverterCulture);
            }
        }

        /// <summary>
        /// Read the property of the binding.
        /// </summary>
        /// <param name="binding">The Binding object.</param>
        /// <param name="source">The source.</param>
        /// <param name="type">The type of the returning value.</param>
        /// <returns>The property value.</returns>
        public static object Execute(this Binding binding, Type type, object source)
        {
            // Reflection bridge for a type known only at run time. The (Binding, object) parameter
            // list picks the generic Execute<T>, not this overload.
            return typeof(BindingEx).GetMethod("Execute", new[] { typeof(Binding), typeof(object)}).MakeGenericMethod(new[] { type }).Invoke(null, new object[] { binding, source });
        }
    }
}
