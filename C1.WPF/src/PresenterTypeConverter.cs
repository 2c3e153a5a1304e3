/*
 * Converts strings to presenters and back. A string becomes a new presenter whose Header is that
 * text. Converting back yields Header's text when the value is a presenter with a Header.
 * Otherwise it yields the value's own ToString, and null throws.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using C1.WPF;

/// <summary>
/// Converts between strings and <see cref="C1HierarchicalPresenter"/> instances.
/// </summary>
internal class PresenterTypeConverter : StringConverterBase
{
    internal PresenterTypeConverter()
    {
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return typeof(C1HierarchicalPresenter).IsAssignableFrom(sourceType) || typeof(string).IsAssignableFrom(sourceType);
    }

    public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
    {
        return new C1HierarchicalPresenter { Header = text };
    }

    public override string ConvertToString2(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        var presenter = value as C1HierarchicalPresenter;
        if (presenter != null && presenter.Header != null)
        {
            return presenter.Header.ToString();
        }

        // Reached for non-presenter values and for presenters whose Header is null.
        return value.ToString();
    }
}
