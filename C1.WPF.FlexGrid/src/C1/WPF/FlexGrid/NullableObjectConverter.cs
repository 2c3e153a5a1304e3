using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Provides type conversions for nullable types.
    /// </summary>
    /// <typeparam name="T">Nullable type.</typeparam>
    public class NullableObjectConverter<T> : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
        /// <returns>Returns <c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted, so every ConvertFrom path casts value to string.
            return (sourceType == typeof(string));
        }

        /// <summary>
        /// Converts the given value to the type of this converter.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="Object" /> to convert.</param>
        /// <returns>The converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Enum names are matched ignoring case, so "center" works; an unknown name throws from
            // Enum.Parse.
            if (typeof(T).IsEnum)
            {
                return Enum.Parse(typeof(T), (string)value, true);
            }
            if (typeof(T) == typeof(FontWeight))
            {
                // The FontWeights static properties are matched by name ignoring case, so "bold"
                // gives FontWeights.Bold.
                PropertyInfo[] fontweights = typeof(FontWeights).GetProperties();
                foreach (var item in fontweights)
                {
                    if (string.Equals(item.Name, (string)value, StringComparison.OrdinalIgnoreCase))
                    {
                        // Static properties have no instance and no index, so both arguments are
                        // null.
                        return item.GetValue(null, null);
                    }
                }
            }
            // Reached for a FontWeight that matched no name as well; that falls through to
            // ChangeType, which cannot convert a string to a WPF struct and throws.
            if (typeof(T) == typeof(FontStyle))
            {
                PropertyInfo[] fontstyles = typeof(FontStyles).GetProperties();
                foreach (var item in fontstyles)
                {
                    if (string.Equals(item.Name, (string)value, StringComparison.OrdinalIgnoreCase))
                    {
                        return item.GetValue(null, null);
                    }
                }
            }
            // Numbers and booleans such as FontSize or TextWrapping are parsed with the supplied
            // culture, so a decimal separator depends on it.
            return Convert.ChangeType(value, typeof(T), culture);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
        /// <returns>Returns value of the base method.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // No string form for output is added; writing values back uses the base TypeConverter
            // behaviour.
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="Object" /> to convert.</param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to.</param>
        /// <returns>The converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
