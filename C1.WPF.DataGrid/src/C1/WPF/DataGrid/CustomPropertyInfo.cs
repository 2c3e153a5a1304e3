/*
 * Presents a PropertyDescriptor through the PropertyInfo reflection API, so code that reflects
 * over properties can read and write values that come from the descriptor. Reads and writes
 * forward straight to the descriptor. Index arguments, binding flags, binder and culture are all
 * ignored. Attribute queries are answered with attributes built from the descriptor's metadata.
 * Several reflection members throw NotSupportedException, so callers may only rely on name, type,
 * get, set and the two attribute kinds handled below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace C1.WPF.DataGrid
{
	public class CustomPropertyInfo : PropertyInfo
	{
		/// <summary>
		/// Source of the name, type, value access and metadata for every member below.
		/// </summary>
		private PropertyDescriptor propertyDescriptor;

		/// <summary>
		/// Returned as both DeclaringType and ReflectedType; it is set by the caller and not taken
		/// from the descriptor.
		/// </summary>
		private Type declaringType;

		public CustomPropertyInfo(Type declaringType, PropertyDescriptor pd)
		{
			this.declaringType = declaringType;
			this.propertyDescriptor = pd;
		}

		public override string Name
		{
			get
			{
				return this.propertyDescriptor.Name;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return this.propertyDescriptor.PropertyType;
			}
		}

		/// <summary>
		/// The index argument is dropped, so indexed access reads the same whole-property value as
		/// a plain get.
		/// </summary>
		public override object GetValue(object obj, object[] index)
		{
			return this.propertyDescriptor.GetValue(obj);
		}

		public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
		{
			return this.propertyDescriptor.GetValue(obj);
		}

		public override void SetValue(object obj, object value, object[] index)
		{
			this.propertyDescriptor.SetValue(obj, value);
		}

		public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
		{
			this.propertyDescriptor.SetValue(obj, value);
		}

		/// <summary>
		/// Reading is always reported as possible; only writing depends on the descriptor's
		/// IsReadOnly.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return !this.propertyDescriptor.IsReadOnly;
			}
		}

		public override bool IsDefined(Type attributeType, bool inherit)
		{
			throw new NotSupportedException();
		}

		public override object[] GetCustomAttributes(bool inherit)
		{
			return new object[0];
		}

		/// <summary>
		/// Only an exact match on DisplayAttribute or EditableAttribute yields a result; any other
		/// type, including base Attribute, gives an empty array. DisplayAttribute carries the
		/// descriptor's DisplayName and Description, and EditableAttribute is true exactly when the
		/// descriptor is not read-only.
		/// </summary>
		public override object[] GetCustomAttributes(Type attributeType, bool inherit)
		{
			List<Attribute> list = new List<Attribute>();
			if (attributeType == typeof(DisplayAttribute))
			{
				list.Add(new DisplayAttribute
				{
					Name = this.propertyDescriptor.DisplayName,
					Description = this.propertyDescriptor.Description
				});
			}
			if (attributeType == typeof(EditableAttribute))
			{
				list.Add(new EditableAttribute(!this.propertyDescriptor.IsReadOnly));
			}
			return list.ToArray();
		}

		public override Type DeclaringType
		{
			get
			{
				return this.declaringType;
			}
		}

		public override Type ReflectedType
		{
			get
			{
				return this.declaringType;
			}
		}

		public override PropertyAttributes Attributes
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override ParameterInfo[] GetIndexParameters()
		{
			throw new NotSupportedException();
		}

		public override MethodInfo GetSetMethod(bool nonPublic)
		{
			// Returns the method named SetValue on the descriptor's runtime type, which is a
			// descriptor method taking (component, value) rather than a property setter.
			return this.propertyDescriptor.GetType().GetMethod("SetValue");
		}

		public override MethodInfo GetGetMethod(bool nonPublic)
		{
			throw new NotSupportedException();
		}

		public override MethodInfo[] GetAccessors(bool nonPublic)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Two instances are equal when name and property type match; the declaring type and the
		/// descriptor instance are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			CustomPropertyInfo customPropertyInfo = obj as CustomPropertyInfo;
			return customPropertyInfo != null && customPropertyInfo.Name == this.Name && customPropertyInfo.PropertyType == this.PropertyType;
		}

		/// <summary>
		/// Combines the same two fields Equals compares, so equal instances hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Name.GetHashCode() ^ this.PropertyType.GetHashCode();
		}
	}
}
