/*
 * Builds a tree of grouped data items, one level per group field, where each node holds the summed
 * value field and the first item of its group. It then converts the tree into numeric ranges for
 * each level, starting from the leaves. LoadGroupedRanges either builds the tree itself or takes a
 * formatted tree from Grid, then selects the leaf-level nodes. It passes both results to the
 * caller's callback. GetNodesRange uses the ParentItem links to roll leaf positions up into index
 * spans for parent groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using C1.Chart;

internal class ChartTreeLoader
{
  internal static object ReadValue(object item, string member)
  {
    return DataUtils.GetValue(item, member);
  }

  internal static void LoadGroupedRanges(object items, string groupField, string valueField,
    string groupFields, string format, Action<object, List<IEnumerable<DoubleRange>>> action)
  {
    IEnumerable<TreeItem> filteredGroups = null;
    IEnumerable<TreeItem> groupTree = null;

    // Union drops duplicates. If groupField already appears in groupFields, it keeps its earlier
    // place, and the leaf level becomes whichever field ends up last.
    var fields = groupFields.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries).Union(new string[] { groupField });
    var newGroupFields = string.Join(",", fields);
    if (format == null)
    {
      // In BuildTree's signature, the second argument is the field that gets summed, so valueField
      // goes there.
      groupTree = BuildTree(items, valueField, newGroupFields, null);
      filteredGroups = FilterGroupTree(groupTree, fields.LastOrDefault());
    }
    else
    {
      filteredGroups = FilterGroupTree(Grid.GetGroupTree(items, valueField, newGroupFields, format), fields.LastOrDefault());
      // The tree is rebuilt upward from the filtered leaves, so that parents only list leaves that
      // survived the filter.
      groupTree = GetLeafTree(filteredGroups);
    }

    // Each leaf contributes the first data item of its group, in leaf order.
    var sourceItems = filteredGroups.Select<TreeItem, object>(item=>item.OriginalItem);

    List<IEnumerable<DoubleRange>> layers = GetNodesRange(groupTree, fields);

    if (action != null)
      action(sourceItems, layers);
  }
  
  // Group items for current level
  private static Dictionary<object, List<object>> GroupItems(System.Collections.IEnumerable items, Func<object, object> groupFunc)
  {
    var resultItems = new Dictionary<object, List<object>>();
    foreach (var item in items)
    {
      var key = groupFunc(item);
      if (key != null)
      {
        if (resultItems.Keys.Contains(key))
          resultItems[key].Add(item); 
        else
        {
          resultItems.Add(key, new List<object>());
          resultItems[key].Add(item);
        }
      }
    }
    // Returning null instead of an empty dictionary tells BuildTree that this level produced no
    // groups.
    if (!resultItems.Any())
      return null;
    return resultItems;
  }

  // Build tree
  private static List<TreeItem> BuildTree(object items, string groupField, string groupFields, TreeItem parentItem = null)
  {
    var groupItemCell = groupField;
    var fields = groupFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    List<TreeItem> returnItems = new List<TreeItem>();
    if(fields.Any())
    {
      var field = fields.FirstOrDefault();

      var enumerable = items as System.Collections.IEnumerable;
      if (enumerable == null && items is IListSource)
      {
        enumerable = ((IListSource)items).GetList();
      }

      if (enumerable != null)
      {
        var gItems = GroupItems(enumerable, data => ReadValue(data, field));
        if (gItems != null)
        {
          foreach (var g in gItems)
          {
            if (g.Key == null)
              continue;
            var treeItem = new TreeItem()
            {
              NameField = field,
              Name = g.Key.ToString(),
              Value = g.Value.Sum(data => DataUtils.ToDouble(ReadValue(data, groupItemCell))),
              OriginalItem = g.Value.FirstOrDefault(),
              ParentItem = parentItem
            };

            // Both branches recurse with the remaining fields. At the last field, that recursion
            // gets an empty field list and returns null Items, and the node is still kept. At
            // upper levels, a node is kept only when it has child groups.
            if (fields.Count() <= 1)
            {
              treeItem.Items = BuildTree(g.Value, groupItemCell, string.Join(",", fields.Skip(1)), treeItem);
              returnItems.Add(treeItem);
              continue;
            }
            else
            {
              treeItem.Items = BuildTree(g.Value, groupItemCell, string.Join(",", fields.Skip(1)), treeItem);
              if (treeItem.Items != null)
                returnItems.Add(treeItem);
              continue;
            }
          }
        }
      }
    }
    // A null result here is what the parent check above tests for.
    if (!returnItems.Any())
      return null;
    return returnItems;
  }

  // Get the ranges of the nodes for each level
  private static List<IEnumerable<DoubleRange>> GetNodesRange(IEnumerable<TreeItem> items, IEnumerable<string> fields)
  {
    List<IEnumerable<DoubleRange>> result = new List<IEnumerable<DoubleRange>>();
    Dictionary<TreeItem, DoubleRange> prev = new Dictionary<TreeItem, DoubleRange>();

    // Levels are processed from the leaf field upward, so result[0] holds the leaf ranges and each
    // later entry holds a higher level.
    foreach (var field in fields.Reverse())
    {
      var values = FilterGroupTree(items, field).ToArray();
      Dictionary<TreeItem, DoubleRange> ranges = new Dictionary<TreeItem, DoubleRange>();
      for (int i = 0; i < values.Length; i++)
      {
        var parent = values[i];
        var groups = prev.Where(p => p.Key.ParentItem == parent);
        // A node without child ranges, which always includes every leaf, uses its position as both
        // min and max. For example, leaves A, B and C get 0–0, 1–1 and 2–2. Parent P over A and B
        // then spans 0–1, and parent Q over C spans 2–2.
        double min = i, max = i;
        if (groups.Any())
        {
          min = groups.Min(data => data.Value.Min);
          max = groups.Max(data => data.Value.Max);
        }
        var item = new DoubleRange(parent.Name, min, max);
        ranges.Add(parent, item);
      }
      result.Add(ranges.Values);
      prev = ranges; 
    }
    return result;
  }

  //Filter by group field and group name
  private static IEnumerable<TreeItem> FilterGroupTree(IEnumerable<TreeItem> items, string groupField)
  {
    List<TreeItem> result = new List<TreeItem>();

    if (items != null)
    {
      foreach (var item in items)
      {
        if (item.NameField == groupField)
        {
          result.Add(item);
        }
        else
        {
          // On the first node whose field differs, the search moves down a level. It gathers the
          // children of every node in this list and returns that deeper result at once.
          var children = items.Where(it => it.Items != null && it.Items.Any());
          if (children.Any())
          {
            var childItems = new List<TreeItem>();
            foreach (var child in children.Select(it => it.Items))
              childItems.AddRange(child);
            return FilterGroupTree(childItems, groupField);
          }
        }
      }
    }
    return result;
  }

  // Rebuild the tree from the leaves up to the top parents
  private static IEnumerable<TreeItem> GetLeafTree(IEnumerable<TreeItem> items)
  {
    var result = new List<TreeItem>();
    foreach (var nodeItem in items)
    {
      // The first time a parent is seen, its Items are cleared and then refilled with only the
      // nodes passed in here. This changes the shared tree and needs the parent's Items to be
      // non-null.
      if (nodeItem.ParentItem != null)
      {
        if (!result.Contains(nodeItem.ParentItem))
        {
          nodeItem.ParentItem.Items.Clear();
          nodeItem.ParentItem.Items.Add(nodeItem);

          result.Add(nodeItem.ParentItem);
        }
        else
        {
          nodeItem.ParentItem.Items.Add(nodeItem);
        }
      }
    }
    // The recursion climbs until no node has a parent, then returns the top-level nodes.
    if (result.Any())
      return GetLeafTree(result);
    return items;
  }
}
