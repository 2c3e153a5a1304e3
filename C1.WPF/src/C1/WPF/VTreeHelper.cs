#nullable disable
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A helper class that provides methods to traverse the visual tree of the XAML 
    /// tree / page, looking up ancestors or discovering children of a control using specific criteria.
    /// </summary>
    public static class VTreeHelper
    {
        #region GetChildOfType
        /// <summary>
        /// Finds the topmost child control of the specified type.
        /// </summary>
        /// <param name="reference">The control to search in.</param>
        /// <param name="type">The type of the control to search for.</param>
        /// <returns></returns>
        public static DependencyObject GetChildOfType(DependencyObject reference, Type type)
        {
            // Only the first child at each level is followed, so this walks a single chain down
            // the tree. A match in a sibling branch is never found.
            DependencyObject control = null;
            if (VisualTreeHelper.GetChildrenCount(reference) > 0)
            {
                control = VisualTreeHelper.GetChild(reference, 0);
                for (; control != null; control = VisualTreeHelper.GetChild(control, 0))
                {
                    if (type.IsAssignableFrom(control.GetType()))
                        return control;
                    // The descent stops at the first leaf, and null is returned.
                    if (VisualTreeHelper.GetChildrenCount(control) <= 0)
                        break;
                }
            }
            return null;
        }
        #endregion // GetChildOfType

        #region GetChildrenOfType
        /// <summary>
        /// Gets all visual tree children of a specific type.
        /// </summary>
        /// <param name="reference">The control to search for the children in.</param>
        /// <param name="type">Type of the control to search for.</param>
        /// <param name="list">An IList instance to add the children in.</param>
        public static void GetChildrenOfType(DependencyObject reference, Type type, ref IList<DependencyObject> list)
        {
            DependencyObject control = null;
            int childCount = VisualTreeHelper.GetChildrenCount(reference);
            for (int i = 0; i < childCount; i++)
            {
                control = VisualTreeHelper.GetChild(reference, i);
                if (control != null)
                {
                    // Recursion stops at a matching element, so matches nested inside another
                    // match are not added. Results are appended to the caller's list in
                    // depth-first order.
                    if (type.IsAssignableFrom(control.GetType()))
                        list.Add(control);
                    else if (VisualTreeHelper.GetChildrenCount(control) > 0)
                        GetChildrenOfType(control, type, ref list);
                }
            }
        }
        #endregion // GetChildrenOfType

        #region GetParentOfType
        /// <summary>
        /// Gets the visual tree parent of a specific type.
        /// </summary>
        /// <param name="reference">The control to search for the parent in.</param>
        /// <param name="type">Type of the control to search for.</param>
        /// <returns>The first parent of the reference control, matching the type, null if no match found.</returns>
        public static DependencyObject GetParentOfType(DependencyObject reference, Type type)
        {
            return GetParentOfType(reference, type, null);
        }

        public static DependencyObject GetParentOfType(DependencyObject reference, Type type, DependencyObject endObject)
        {
            return GetParentOfType(reference, type, endObject, false);
        }

        public static DependencyObject GetParentOfType(DependencyObject reference, Type type, bool lookOutsideVisualTree)
        {
            return GetParentOfType(reference, type, null, lookOutsideVisualTree);
        }

        public static DependencyObject GetParentOfType(DependencyObject reference, Type type, DependencyObject endObject, bool lookOutsideVisualTree)
        {
            if (reference == null)
            {
                return null;
            }

            while (true)
            {
                var parent = VisualTreeHelper.GetParent(reference);

                // Elements outside the visual tree, such as some popup content, have no visual
                // parent, so the logical Parent is tried instead.
                if (parent == null && lookOutsideVisualTree)
                {
                    var fe = reference as FrameworkElement;
                    if (fe != null)
                    {
                        parent = fe.Parent;
                    }
                }

                // The endObject is exclusive: reaching it ends the search with null even if it
                // matches the type.
                if (parent == null || parent == endObject)
                    return null;

                // The reference itself is never tested; only its ancestors are.
                if (type.IsAssignableFrom(parent.GetType()))
                {
                    return parent;
                }
                else
                {
                    reference = parent;
                }
            }
        }

        /// <summary>
        /// Gets the first visual tree parent of any of the types provided.
        /// </summary>
        /// <param name="reference">The control to search for the parent in.</param>
        /// <param name="types">Types of the control to search for.</param>
        /// <param name="endObject">Specifies on which object to stop the recursive search.</param>
        /// <returns>The first parent of the reference control, matching one of the types, null if no match found.</returns>
        public static DependencyObject GetFirstParent(DependencyObject reference, IList<Type> types, DependencyObject endObject)
        {
            if (reference == null)
            {
                return null;
            }

            while (true)
            {
                var parent = VisualTreeHelper.GetParent(reference);

                if (parent == null || parent == endObject)
                    return null;

                var type = parent.GetType();

                // Types are checked in list order against each ancestor, so the nearest ancestor
                // matching any type wins. An empty list always yields null.
                foreach (var controlType in types)
                {
                    if (controlType.IsAssignableFrom(type))
                    {
                        return parent;
                    }
                }

                reference = parent;
            }
        }
        #endregion // GetParentOfType
    }
}
