/*
 * Binds an editor control's dependency property to the matching property of the selected object. A
 * group with one property gets a direct Binding, while a group of several is handed to the group's
 * own Initialize. The binding mode follows whether the source property can be written.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;
using C1.WPF.Extended;

internal static class PropertyBinder
{
	public static void BindProperty(Control control, string propertyName, DependencyProperty targetProperty, PropertyGroup group, IValueConverter converter)
	{
		// Expects at least one property in the group; an empty list throws here.
		var property = group.Properties[0];
		if (group.Properties.Count > 1)
		{
			group.Initialize(
				control,
				propertyName,
				targetProperty,
				converter);
		}
		else
		{
			BindAttribute(control, targetProperty, group.Properties[0], converter);
		}
	}

	internal static void BindAttribute(Control control, DependencyProperty targetProperty, PropertyAttribute property, IValueConverter converter)
	{
		Binding binding = null;
		if (property.PropertyBinding != null)
		{
			// A preset binding is used as given; without a Source it resolves against the
			// control's DataContext, which is set to the selected object.
			binding = property.PropertyBinding;

			if (property.PropertyBinding.Source == null)
			{
				control.DataContext = property.SelectedObject;
			}
		}
		else
		{
			// Attached members need parentheses in property-path syntax, e.g. "(Grid.Row)".
			binding = new Binding(property.IsAttached ? "(" + property.MemberName + ")" : property.MemberName);
			binding.Mode = IsReadOnlyProperty(property) ? BindingMode.OneWay : BindingMode.TwoWay;
			binding.NotifyOnValidationError = true;
			binding.ValidatesOnExceptions = true;
			binding.ValidatesOnDataErrors = true;
			binding.Converter = converter;
			binding.Source = property.SelectedObject;
		}

		control.SetBinding(targetProperty, binding);
	}

	private static bool IsReadOnlyProperty(PropertyAttribute property)
	{
		PropertyInfo clrProperty = property.PropertyInfo;
		if (!clrProperty.CanWrite)
		{
			return true;
		}

		// Uses the instance's type, so dependency properties registered by a subclass are found.
		Type type = (property.SelectedObject == null) ?
				clrProperty.DeclaringType :
				property.SelectedObject.GetType();

		DependencyPropertyDescriptor dP = DependencyPropertyDescriptor.FromName(clrProperty.Name, type, type);
		if (dP != null)
		{
			return dP.IsReadOnly;
		}

		// GetSetMethod() returns only a public setter, so a property with a private setter counts
		// as read-only.
		return clrProperty.GetSetMethod() == null;
	}
}
