/*
 * Holds the name, display name, value type and read-only flag of one property of a bound item.
 * These come either from a reflected PropertyInfo, where a missing setter means read-only, or from
 * explicit values.
 */
using System;
using System.Reflection;

/// <summary>
/// Describes a property of a bound data item.
/// </summary>
internal class BoundPropertyInfo
{
    private string _name;
    private string _displayName;
    private Type _valueType;
    private bool _isReadOnly;
    private PropertyInfo _sourceProperty;

    public BoundPropertyInfo(PropertyInfo property)
    {
        _sourceProperty = property;
        _name = property.Name;
        _valueType = property.PropertyType;
        _isReadOnly = !property.CanWrite;
    }

    public BoundPropertyInfo(string name, string displayName, Type valueType, bool isReadOnly)
    {
        _name = name;
        _displayName = displayName;
        _valueType = valueType;
        _isReadOnly = isReadOnly;
    }

    public PropertyInfo SourceProperty
    {
        get { return _sourceProperty; }
    }

    public string Name
    {
        get { return _name; }
    }

    public string DisplayName
    {
        // Falls back to the name when no display name was given, which is always so for the
        // reflection constructor.
        get { return _displayName ?? _name; }
    }

    public Type ValueType
    {
        get { return _valueType; }
    }

    public bool IsReadOnly
    {
        get { return _isReadOnly; }
    }
}
