/*
 * Partitions property descriptors from several selected objects into PropertyGroup instances, each
 * holding the same member across objects. Each property joins the first group it matches, or else
 * starts a new one. Only groups with at least as many members as there are selected objects are
 * kept.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System;
using C1.WPF.Extended;

static class PropertyGrouping
{
	internal static bool CanJoinGroup(this PropertyAttribute p, PropertyGroup pp)
	{
		// A match needs the same name, display name, type, category, browsable flag and format.
		var isEqual = pp.memberName == p.MemberName
			&& pp.displayName == p.DisplayName
			&& pp.memberType == p.PropertyInfo.PropertyType
			&& pp.category == p.Category
			&& pp.browsable == p.Browsable
			&& pp.format == p.Format;

		// Range limits are compared only when the candidate's limit is not NaN, and always against
		// the group's first member.
		if (!double.IsNaN(p.MaximumValue))
			isEqual &= pp.maximumValue == p.MaximumValue;
		if (!double.IsNaN(p.MinimumValue))
			isEqual &= pp.minimumValue == p.MinimumValue;
		// Rejects a second property from the same object, so a group holds at most one property
		// per object.
		isEqual &= pp.Properties.FirstOrDefault(c => c.SelectedObject == p.SelectedObject) == null;
		return isEqual;
	}
	internal static PropertyGroup AddToGroup(PropertyGroup gp, PropertyAttribute p)
	{
		// A null group creates a new one from p. If p does not match, gp comes back unchanged and
		// p is not added.
		if (gp == null)
		{
			gp = new PropertyGroup(p);
		}
		else if (p.CanJoinGroup(gp))
		{
			gp.Properties.Add(p);
		}
		return gp;
	}
	internal static PropertyGroup[] GroupProperties(IEnumerable<PropertyAttribute> properties, int multiObjectCount)
	{
		var categories = new List<PropertyGroup>();
		foreach (var p in properties)
		{
			var c = categories.FirstOrDefault(pp => p.CanJoinGroup(pp));

			// The category is not exists, create a new
			if (c != null)
			{
				c.Properties.Add(p);
			}
			else
			{
				c = new PropertyGroup(p);
				categories.Add(c);
			}
		}

		// Filter the matched properties (by count)
		for (int i = categories.Count - 1; i >= 0; i--)
		{
			// Remove the categories that donot have the same number of SelectedObject
			if (categories[i].Properties.Count < multiObjectCount)
			{
				categories.RemoveAt(i);
			}
		}
		return categories.ToArray();
	}
}
