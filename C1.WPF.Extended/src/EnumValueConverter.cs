/*
 * Maps enum property values to EnumEditor list entries by field name, and maps a selected entry
 * back to the enum value.
 */
using C1.WPF;
using C1.WPF.Extended.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

class EnumValueConverter : IValueConverter
{
    private Type type;
    private EnumEditor editor;

    public EnumValueConverter(EnumEditor editor)
    {
        // The non-nullable type is the one Enum.Parse needs when converting back.
        this.type = editor.currentGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType();
        this.editor = editor;
    }

    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (propertyValue == null)
        {
            return null;
        }
        // Skips the blank string entry added for nullable enums. A value whose ToString matches no
        // Key, such as a combined flags value "A, B", gives null.
        foreach (object entry in this.editor.Items)
        {
            if (!(entry is KeyValuePair<string, string>))
            {
                continue;
            }
            KeyValuePair<string, string> item = (KeyValuePair<string, string>)entry;
            if (item.Key.Equals(propertyValue.ToString()))
            {
                return item;
            }
        }
        return null;
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            KeyValuePair<string, string> item = (KeyValuePair<string, string>)controlValue;
            // Parses the Key case-insensitively. A selection that is not a pair, such as the blank
            // entry, fails the cast and returns null.
            return Enum.Parse(this.type, item.Key, true);
        }
        catch
        {
            return null;
        }
    }
}
