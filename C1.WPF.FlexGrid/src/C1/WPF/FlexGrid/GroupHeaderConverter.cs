/*
 * Value converter that builds a caption for a group row in the form "Property: name (count
 * suffix)". It uses "name (count suffix)" when the view has no property group description at that
 * row's level. The group row arrives as the converter parameter. Without a row or group, or for a
 * non-string target, the value passes through unchanged. An IFormattable name is formatted with
 * the Format of the matching grid column. Null or empty names show NullEmptyString.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Converts group rows into header captions that show the group name and item count.
    /// </summary>
    public class GroupHeaderConverter : IValueConverter
    {
        private string _nullEmptyString;

        /// <summary>
        /// Gets or sets the text shown for groups with a null or empty name.
        /// </summary>
        public string NullEmptyString
        {
            get { return _nullEmptyString; }
            set { _nullEmptyString = value; }
        }

        /// <summary>
        /// Builds the header caption for the group row passed as the parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var groupRow = parameter as GroupRow;
            if (groupRow == null || targetType != typeof(string))
                return value;

            var group = groupRow.Group;
            if (group == null)
                return value;

            ICollectionView view = groupRow.Grid.CollectionView;
            object name = group.Name;
            int itemCount = group.ItemCount;
            string itemsText = "個の項目";
            string nameText = name != null ? name.ToString() : string.Empty;
            // The text of WPF's unset-value marker is treated as an empty name.
            if (nameText == "{DependencyProperty.UnsetValue}")
                nameText = string.Empty;

            // The row's Level indexes the view's group descriptions. A level past the end, or a
            // non-property description, leaves this null.
            var groupDescription = view != null && groupRow.Level < view.GroupDescriptions.Count
                ? view.GroupDescriptions[groupRow.Level] as PropertyGroupDescription
                : null;

            var formattable = name as IFormattable;
            if (formattable != null && groupDescription != null && groupRow.Grid.Columns.Contains(groupDescription.PropertyName))
            {
                var column = groupRow.Grid.Columns[groupDescription.PropertyName];
                if (column != null && !string.IsNullOrEmpty(column.Format))
                {
                    try
                    {
                        nameText = formattable.ToString(column.Format, culture);
                    }
                    catch
                    {
                        // keep the unformatted name
                    }
                }
            }

            // This branch shows the raw name object rather than the formatted text, and it
            // replaces only a null name, not an empty one.
            if (groupDescription == null)
                return string.Format("{0} ({1:n0} {2})", name ?? NullEmptyString, itemCount, itemsText);

            return string.Format("{0}: {1} ({2:n0} {3})",
                StripBrackets(groupDescription.PropertyName),
                string.IsNullOrEmpty(nameText) ? NullEmptyString : nameText,
                itemCount,
                itemsText);
        }

        /// <summary>
        /// Removes one pair of enclosing square brackets, so "[Price]" becomes "Price". Other names
        /// come back as they are.
        /// </summary>
        private static string StripBrackets(string propertyName)
        {
            if (propertyName == null || !propertyName.StartsWith("[") || !propertyName.EndsWith("]"))
                return propertyName;
            return propertyName.Substring(1, propertyName.Length - 2);
        }

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
