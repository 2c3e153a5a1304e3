/*
 * Converts between the owning C1ComboBox's items and their display text. Text is resolved to an
 * item by checking the selected item first, then a circular search over the owner's items, then
 * the optional inner converter. If nothing matches, the raw text may be returned, depending on the
 * owner's editability and text-setting state. Item-to-text conversion unwraps C1ComboBoxItem
 * content, then uses DisplayMemberPath or the inner converter before falling back to ToString.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using C1.WPF;

internal class ItemConverterBridge : StringConverterBase
{
    private C1ComboBox _owner;
    public TypeConverter InnerConverter { get; set; }
    internal ItemConverterBridge(C1ComboBox owner)
    {
        _owner = owner;
    }

    public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string value)
    {
        var value_ = value;
        // Empty text maps to null without any search or inner conversion.
        if (value_.Length == 0)
            return null;

        object result = null;

        if (result == null)
        {
            object searchResult = null;
            // Reuses the current selection when its text matches exactly under ordinal comparison;
            // for example, selected item "Apple" and text "Apple" skip the search.
            if (_owner.SelectedItem != null && String.Compare(this.ConvertToString(_owner.SelectedItem), value_, StringComparison.Ordinal) == 0)
            {
                searchResult = _owner.SelectedItem;
            }
            else
            {
                int index = -1;
                // IsTextSearchCaseSensitive decides the comparison, so "apple" finds "Apple" only
                // when it is false.
                index = _owner.DoCircularSearch(s => String.Compare(s, value_, _owner.IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0);
                if (index != -1)
                    searchResult = _owner.Items[index];
            }
            // A match wrapped in C1ComboBoxItem resolves to its Content, not the container.
            var comboBoxItem = searchResult as C1ComboBoxItem;
            if (comboBoxItem != null)
                result = comboBoxItem.Content;
            else
                result = searchResult;
        }

        if (result == null && InnerConverter != null)
            result = InnerConverter.ConvertFrom(context, culture, value_);
        if (result == null)
        {
            // With no match, the raw text is returned only for an editable box, while text is
            // being set, or for a non-editable box with ItemStringFormat and no ItemTemplate;
            // otherwise the result is null.
            if (_owner.IsEditable || _owner._isSettingText || (!_owner.IsEditable && _owner.ItemStringFormat!=null && _owner.ItemTemplate==null))
                return value_;
            else
                return result;
        }
        else
            return result;
    }

    public override string ConvertToString2(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == null)
            return "";

        var item = value as C1ComboBoxItem;
        if (item != null)
            value = item.Content;

        if (!String.IsNullOrEmpty(_owner.DisplayMemberPath))
        {
            var propertyValue = ObjectEx.GetPropertyValue<object>(value, _owner.DisplayMemberPath);
            // A missing value at DisplayMemberPath yields "" unless the value is itself a string,
            // which falls through to ToString.
            if (propertyValue != null)
                return propertyValue.ToString() ?? "";
            else
            {

                if (!(value is String))
                    return "";
            }
        }
        else
        {
            if (InnerConverter != null)
            {
                // A NotImplementedException from the inner converter falls back to ToString below.
                try
                {
                    var convertedValue = (String)InnerConverter.ConvertTo(context, culture, value, typeof(String));
                    return convertedValue;
                }
                catch (NotImplementedException)
                {
                }
            }
        }
        if (value != null)
            return value.ToString();
        return "";
    }

    /// <summary>
    /// Unlike ConvertFromString, this skips the selected-item shortcut, returns the matched item
    /// unwrapped (a C1ComboBoxItem container stays as is), and has no ItemStringFormat fallback.
    /// </summary>
    public object ResolveItemFromText(string value)
    {
        var value_ = value;
        object result = null;
        int index = -1;
        index = _owner.DoCircularSearch(s => String.Compare(s, value_, _owner.IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0);
        if (index != -1)
            result = _owner.Items[index];
        if (result == null && InnerConverter != null)
            result = InnerConverter.ConvertFrom(value_);
        if (result == null)
        {
            if (_owner.IsEditable || _owner._isSettingText)
                return value_;
            else
                return result;
        }
        else
            return result;
    }
}
