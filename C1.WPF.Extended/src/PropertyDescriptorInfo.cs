/*
 * Wraps a PropertyDescriptor so it can be passed where a PropertyInfo is expected, as
 * PropertyAttribute does for attached properties. Name, PropertyType and CanWrite come from the
 * descriptor, and the custom-attribute queries answer from the wrapper itself. PropertyAttribute
 * recognizes the wrapper by its type and keeps the instance instead of looking the property up by
 * name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Exposes a <see cref="PropertyDescriptor"/> as a <see cref="PropertyInfo"/>.
/// </summary>
internal class PropertyDescriptorInfo : PropertyInfo
{
    private PropertyDescriptor _descriptor;

    internal PropertyDescriptorInfo(PropertyDescriptor descriptor)
    {
        _descriptor = descriptor;
    }

    public override PropertyAttributes Attributes
    {
        get { throw new NotSupportedException(); }
    }

    public override bool CanRead
    {
        get { throw new NotSupportedException(); }
    }

    public override bool CanWrite
    {
        // Writable exactly when the descriptor is not read-only.
        get { return !_descriptor.IsReadOnly; }
    }

    public override MethodInfo[] GetAccessors(bool nonPublic)
    {
        throw new NotSupportedException();
    }

    public override MethodInfo GetGetMethod(bool nonPublic)
    {
        throw new NotSupportedException();
    }

    public override ParameterInfo[] GetIndexParameters()
    {
        // An empty array marks the property as not indexed.
        return new ParameterInfo[0];
    }

    public override MethodInfo GetSetMethod(bool nonPublic)
    {
        return new UnimplementedMethodInfo();
    }

    public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override Type PropertyType
    {
        get { return _descriptor.PropertyType; }
    }

    public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override Type DeclaringType
    {
        get { throw new NotSupportedException(); }
    }

    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        // Any request for CategoryAttribute returns a single fixed "Layout" category, which
        // PropertyAttribute.ReadAttributes turns into the property's Category. Every other
        // attribute type, and the untyped overload, yields an empty array.
        if (attributeType.Equals(typeof(CategoryAttribute)))
        {
            return new CategoryAttribute[] { new CategoryAttribute("Layout") };
        }
        return new object[0];
    }

    public override object[] GetCustomAttributes(bool inherit)
    {
        return new object[0];
    }

    public override bool IsDefined(Type attributeType, bool inherit)
    {
        throw new NotSupportedException();
    }

    public override string Name
    {
        get { return _descriptor.Name; }
    }

    public override Type ReflectedType
    {
        get { throw new NotSupportedException(); }
    }
}
