/*
 * Helpers that map an ItemsControl's items to containers that are themselves ItemsControls, either
 * generated containers or the items themselves.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

static class ItemsControlExtensions
{
    internal static ItemsControl GetContainer(this ItemsControl ecc, object item)
    {
        return ecc.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl ?? item as ItemsControl;
    }

    /// <summary>
    /// A null control yields an empty list; items with no ItemsControl container, or one not of
    /// type T, are skipped.
    /// </summary>
    internal static IList<T> GetContainers<T>(this ItemsControl ec)
    {
        IList<T> list = new List<T>();
        if (ec != null)
        {
            foreach (var item in ec.Items)
            {
                object rv = ec.GetContainer(item);
                if (rv != null && rv is T)
                    list.Add((T)rv);
            }
        }
        return list;
    }
}
