/*
 * Treats two PropertyInfo objects as equal when their names match, whatever type declared them, so
 * a hash set or Distinct built with it keeps one property per name.
 */
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Compares properties by their names.
/// </summary>
internal class PropertyInfoNameComparer : IEqualityComparer<PropertyInfo>
{
    public bool Equals(PropertyInfo x, PropertyInfo y)
    {
        return x.Name == y.Name;
    }

    public int GetHashCode(PropertyInfo obj)
    {
        // Hashes the name alone, matching Equals so that equal names land in the same bucket.
        return obj.Name.GetHashCode();
    }
}
