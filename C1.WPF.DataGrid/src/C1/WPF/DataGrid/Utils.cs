/*
 * Provides reflection and visual-tree helpers for the grid, plus a value converter built from
 * delegates. GetItemTypeAndProperties inspects a collection view's source, and sometimes its first
 * item, to find the item type and the properties available for columns. CopyProperties copies
 * readable and writable property values from one object onto another and prefers type-descriptor
 * properties. FindFirstTabStop walks the visual tree to find the first control that takes tab
 * focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Wraps delegates as a binding converter. Target type, parameter and culture are ignored, and
    /// without a convert-back delegate ConvertBack passes the value through unchanged.
    /// </summary>
    internal class FuncValueConverter : IValueConverter
    {
        private Func<object, object> _convert; 
        private Func<object, object> _convertBack;

        public FuncValueConverter(Func<object, object> convert)
        {
            _convert = convert;
        }

        public FuncValueConverter(Func<object, object> convert, Func<object, object> convertBack)
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return _convert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (_convertBack != null)
            {
                return _convertBack(value);
            }
            return value;
        }

        #endregion
    }

    internal static class DataGridHelpers
    {
        /// <summary>
        /// Returns true only when both the item type and a property list are found. The type comes
        /// first from the collection's declared element type, skipping object and the entity type
        /// named below. An ITypedList source supplies the properties.
        /// </summary>
        internal static bool GetItemTypeAndProperties(this ICollectionView obj, out Type t, out IEnumerable<PropertyInfo> raw)
        {
            t = null;
            raw = null;
            var isrc = obj.SourceCollection;
            Type generictype = null;
            var ey = isrc.GetType();
            if (TypeEx.IsEnumerableType(ey))
            {
                var et = TypeEx.GetItemType(ey);
                if (et != typeof(object) && !et.FullName.Equals("System.ServiceModel.DomainServices.Client.Entity"))
                {
                    t = et;
                    generictype = t;
                }
            }
            var itl = isrc as ITypedList;
            if (itl != null)
            {
                List<PropertyInfo> pi = new List<PropertyInfo>();
                foreach (PropertyDescriptor p in itl.GetItemProperties(null))
                {
                    pi.Add(new CustomPropertyInfo(null, p));
                }
                raw = pi;
            }
            // When the declared type tells nothing, the first real item decides. Items whose text
            // is the new-item placeholder are skipped, and an ICustomTypeDescriptor item supplies
            // its own properties.
            if (t == null || t == typeof(object) || t.IsInterface)
            {
                var ei = isrc.Cast<object>().FirstOrDefault(e => e == null || e.ToString() != "{NewItemPlaceholder}");
                if (ei != null)
                {
                    t = ei.GetType();
                    if (generictype == null || generictype == typeof(object))
                    {
                        generictype = t;
                    }
                    if (raw == null && ei is System.ComponentModel.ICustomTypeDescriptor)
                    {
                        List<PropertyInfo> pi = new List<PropertyInfo>();
                        var ctd = ei as System.ComponentModel.ICustomTypeDescriptor;
                        var itd = ctd.GetType();
                        foreach (PropertyDescriptor p in ctd.GetProperties())
                        {
                            pi.Add(new CustomPropertyInfo(itd, p));
                        }
                        raw = pi;
                    }
                }
            }
            // Reflection is the last resort and is used only for non-simple types, so a list of
            // ints or strings gets no properties and the method returns false. Indexers are
            // filtered out, and a property whose index parameters cannot be read is kept.
            if (raw == null && generictype != null)
            {
                if (!IsSimpleType(generictype))
                {
                    raw = generictype.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p =>
                    {
                        try
                        {
                            return p.GetIndexParameters().Length == 0;
                        }
                        catch (Exception)
                        {
                            return true;
                        }
                    }).ToArray();
                    Array.Sort(raw as Array, new PropertyMetadataComparer());
                }
            }
            return t != null && raw != null;
        }

        /// <summary>
        /// Null counts as not simple. DateTime, decimal and string are grouped with primitives as
        /// scalar values.
        /// </summary>
        internal static bool IsSimpleType(Type t)
        {
            if (t != null)
            {
                return t.IsPrimitive || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Type-descriptor properties take precedence over reflected public properties, and a
        /// descriptor that fails to wrap is skipped.
        /// </summary>
        internal static void CopyProperties(this object objOriginal, object destination)
        {
            if (objOriginal != null && destination != null)
            {
                List<PropertyInfo> oi = null;
                var ctd = objOriginal as ICustomTypeDescriptor;
                if (ctd != null)
                {
                    oi = new List<PropertyInfo>();
                    var itd = objOriginal.GetType();
                    foreach (PropertyDescriptor p in ctd.GetProperties())
                    {
                        try
                        {
                            oi.Add(new CustomPropertyInfo(itd, p));
                        }
                        catch
                        { /* Catch edge case bugs and just skip the property */
                        }
                    }
                }

                if (oi == null)
                {
                    oi = objOriginal.GetType().GetProperties().ToList();
                }
                objOriginal.CopyProperties(destination, oi);
            }
        }

        /// <summary>
        /// Copies each readable and writable property in list order. A failure on one property is
        /// swallowed so the rest are still copied.
        /// </summary>
        internal static void CopyProperties(this object objOriginal, object destination, IList<PropertyInfo> originalProperties)
        {
            if (objOriginal != null && destination != null)
            {
                for (int p = 0; p < originalProperties.Count; p++)
                {
                    try
                    {
                        if (originalProperties[p].CanRead && originalProperties[p].CanWrite)
                        {
                            originalProperties[p].SetValue(destination, originalProperties[p].GetValue(objOriginal, null), null);
                        }
                    }
                    catch
                    { /* Catch edge case no-setter or indexing bugs */ }
                }
            }
        }

        /// <summary>
        /// Searches depth-first in visual order and checks the element itself first. Each child is
        /// tested before its descendants, so in a panel holding a non-tab-stop border with a text
        /// box inside, followed by a button, the text box is returned. Returns null if no control
        /// in the tree is a tab stop.
        /// </summary>
        public static Control FindFirstTabStop(this DependencyObject element)
        {
            if (element is Control && (element as Control).IsTabStop)
            {
                return element as Control;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is Control && (child as Control).IsTabStop)
                {
                    return child as Control;
                }
                else
                {
                    Control childTest = child.FindFirstTabStop();
                    if (childTest != null)
                    {
                        return childTest;
                    }
                }
            }

            return null;
        }
    }
}
