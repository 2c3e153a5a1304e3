/*
 * Binds a ColorPaletteEditor's selection to a ColorPalette property. A property value is shown as
 * the editor's own list entry with the same ThemeName, and a selected entry is written back
 * unchanged.
 */
using C1.WPF;
using C1.WPF.Extended;
using C1.WPF.Extended.PropertyGrid;
using System;
using System.Windows.Data;

class ColorPaletteConverter : IValueConverter
{
    private Type type;
    private ColorPaletteEditor editor;

    public ColorPaletteConverter(ColorPaletteEditor editor)
    {
        // Reads the editor's current group, so the editor must set currentGroup before creating
        // this converter.
        this.type = editor.currentGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType();
        this.editor = editor;
    }

    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        ColorPalette color = propertyValue as ColorPalette;
        if (color == null)
        {
            return null;
        }
        // Returns the list's own instance rather than the property's, so the combo box can select
        // it; no match gives null and no selection.
        return this.editor.FindPaletteByName(color.ThemeName);
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return controlValue;
    }   
}
