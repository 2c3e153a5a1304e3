/*
 * Type converters limited to strings. The abstract base accepts only string as source and target
 * type and routes ConvertFrom and ConvertTo to two abstract string methods. BooleanStringConverter
 * implements those methods.
 */
using System;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// Base for type converters that convert only from and to strings.
/// </summary>
internal abstract class StringConverterBase : TypeConverter
{
    public new abstract object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text);

    public abstract string ConvertToString2(ITypeDescriptorContext context, CultureInfo culture, object value);

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == null)
        {
            throw new ArgumentNullException("sourceType");
        }
        return sourceType == typeof(string);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return destinationType == typeof(string);
    }

    /// <summary>
    /// Any source value is first turned into text, with null becoming empty. The result goes to the
    /// abstract ConvertFromString, which hides TypeConverter's method of that name.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        return ConvertFromString(context, culture, value == null ? string.Empty : value.ToString());
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // Any destination type other than string throws.
        if (destinationType != typeof(string))
        {
            throw new ArgumentNullException("Only supports string ");
        }
        return ConvertToString2(context, culture, value);
    }

    protected StringConverterBase()
    {
    }
}

/// <summary>
/// Converts strings either by passing them through or by yielding null.
/// </summary>
internal class BooleanStringConverter : StringConverterBase
{
    private bool _passThrough;

    public BooleanStringConverter(bool passThrough)
    {
        _passThrough = passThrough;
    }

    /// <summary>
    /// With passThrough the text comes back unchanged; without it, every input, even empty, yields
    /// null.
    /// </summary>
    public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
    {
        if (_passThrough)
        {
            return text;
        }
        return null;
    }

    /// <summary>
    /// A null value becomes the empty string; any other value is converted with its ToString.
    /// </summary>
    public override string ConvertToString2(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value != null)
        {
            return value.ToString();
        }
        return string.Empty;
    }
}
