/*
 * Groups the same property taken from several selected objects so that one editor control can show
 * and edit all of them together. Initialize stores the editor control, its dependency property and
 * its converter, and pushes the shared value into the editor. It then subscribes to the editor
 * box's ValueChanged and creates one DataProxy per writable property, each bound one way to its
 * source. A source change reaches SetInfo through a proxy and reapplies the value. An editor
 * change reaches OnRightValueChanged, which converts the value and writes it to every writable
 * source. The fromBinding and isChanging flags stop these two paths from triggering each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Security;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Windows.Media.Imaging;
using C1.WPF;
using System.Windows.Media;
using C1.WPF.Extended.PropertyGrid;
using System.Windows.Controls;
using System.ComponentModel;
using C1.WPF.Extended;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents a group of properties.
	/// </summary>
	public class PropertyGroup
	{
		/// <summary>
		/// Gets an array of <see cref="PropertyAttribute"/> instances that belong to this group.
		/// </summary>
		public PropertyAttribute[] PropertyAttributes
		{
			get
			{
				// ToArray builds a new array on each call, so changing the returned array leaves
				// the group unchanged.
				return Properties.ToArray();
			}
		}

		List<PropertyAttribute> _properties;
		internal List<PropertyAttribute> Properties
		{
			get { return _properties; }
			set { _properties = value; }
		}
		internal Action<bool, object> valueChangedAction;

		string _propertyName;
		internal string BindingPath
		{
			get { return _propertyName; }
			set { _propertyName = value; }
		}

		List<DataProxy> _holders = new List<DataProxy>();


		PropertyBox _box;
		internal PropertyBox EditorBox
		{
			get { return _box; }
			set { _box = value; }
		}

		internal Control targetControl = null;
		internal DependencyProperty targetProperty = null;
		internal IValueConverter valueConverter = null;

		bool fromBinding = false;
		bool isChanging = false;

		internal string memberName;
		internal string displayName;
		internal Type memberType;
		internal string category;
		internal object defaultValue;
		internal bool browsable;
		internal double minimumValue;
		internal double maximumValue;
		internal string format;

		internal PropertyGroup()
		{
			Properties = new List<PropertyAttribute>();
		}
		/// <summary>
		/// The first member's descriptive fields are copied so CanJoinGroup can compare later
		/// candidates against them. That member becomes Properties[0], which GetValue and
		/// ApplySourceConverter use as the representative.
		/// </summary>
		internal PropertyGroup(PropertyAttribute m)
			: this()
		{
			memberName = m.MemberName;
			displayName = m.DisplayName;
			memberType = m.PropertyInfo.PropertyType;
			category = m.Category;
			browsable = m.Browsable;
			minimumValue = m.MinimumValue;
			maximumValue = m.MaximumValue;
			defaultValue = m.DefaultValue;
			format = m.Format;
			Properties.Add(m);
		}


		#region Binding

		void InternalBind()
		{
			// Clear the current bindings
			for (int i = _holders.Count - 1; i >= 0; i--)
			{
				// OnChanged is cleared before ClearValue so that dropping the Data binding does
				// not call back into SetInfo.
				_holders[i].OnChanged = null;
				_holders[i].ClearValue(DataProxy.DataProperty);
				_holders.RemoveAt(i);
			}

			// Set bindings for holders
			if (Properties.Count > 0)
			{
				foreach (var item in Properties)
				{
					if (item.PropertyInfo.CanWrite)
					{
						var binding = new Binding(item.PropertyInfo.Name);
						binding.Mode = BindingMode.OneWay;
						binding.Source = item.SelectedObject;

						var h = new DataProxy();
						h.SetBinding(DataProxy.DataProperty, binding);
						_holders.Add(h);
						
						// Binding and set OnChanged
						h.OnChanged = SetInfo;
					}
				}
			}
		}
		void SetInfo(object value)
		{
			// While OnRightValueChanged writes to the sources, those writes come back through the
			// proxies and are ignored here, so the editor is not rebound in the middle of an edit.
			if (isChanging) return;
			ApplySourceConverter();
		}
		/// <summary>
		/// Compares each object's value with the first one. For example, 5 and 5 return true with
		/// selectedValue 5, 5 and null return false, and null and null return true with
		/// selectedValue null. isReadOnly reflects only the first property.
		/// </summary>
		private bool GetValue(out object selectedValue, out bool isReadOnly)
		{
			selectedValue = null;
			
			var firstValue = Properties[0].PropertyInfo.GetValue(Properties[0].SelectedObject, null);
			isReadOnly = !Properties[0].PropertyInfo.CanWrite;

			for (int i = 1; i < Properties.Count; i++)
			{
				var value = Properties[i].PropertyInfo.GetValue(Properties[i].SelectedObject, null);
				
				// Determines whether the left value different than right 
				if (firstValue != null && value != null)
				{
					// Values are compared by their text, so distinct objects whose ToString
					// results match count as equal.
					if (firstValue.ToString() != value.ToString())
					{
						return false;
					}
				}
				else if ((firstValue == null) ^ (value == null))
				{
					return false;
				}
			}

			// All properties are equal
			selectedValue = firstValue;

			return true;
		}
		#endregion Binding

		#region Custom Editor Attached
		internal void Initialize(Control controlLeft, string propertyName, DependencyProperty dependencyPropertyLeft, IValueConverter converterLeft)
		{
			// The fields are set before ApplySourceConverter because it reads them. Removing the
			// handler before adding it keeps a single subscription when Initialize runs again.
			BindingPath = propertyName;
			targetControl = controlLeft;
			targetProperty = dependencyPropertyLeft;
			valueConverter = converterLeft;
			ApplySourceConverter();
			EditorBox.ValueChanged -= OnRightValueChanged;
			EditorBox.ValueChanged += OnRightValueChanged;
			InternalBind();
		}
		/// <summary>
		/// On right value changed: set converter value back to the original object
		/// </summary>
		void OnRightValueChanged(object sender, PropertyChangedEventArgs e)
		{
			if (fromBinding) return;
			isChanging = true;
			// Reads, by reflection, the editor control's property named by BindingPath; this is
			// the value written back to the sources.
			object context = targetControl.GetType().GetProperty(BindingPath).GetValue(targetControl, null);
			
			try
			{
				// The handler is detached while writing so events raised by the setters cannot
				// re-enter this method, and finally restores it even if a conversion or setter
				// throws.
				EditorBox.ValueChanged -= OnRightValueChanged;
				foreach (var item in Properties)
				{
					if (item.PropertyInfo.CanWrite)
					{
						var converterBack = GetSetValue(item.PropertyInfo, context);
						item.PropertyInfo.SetValue(item.SelectedObject, converterBack, null);
					}
				}
			}
			catch
			{
				// A failed conversion or setter shows the InvalidUnfocused state instead of
				// throwing; sources written before the failure keep their new values.
				VisualStateManager.GoToState(targetControl, "InvalidUnfocused", false);
			}
			finally
			{
				EditorBox.ValueChanged += OnRightValueChanged;
			}
			isChanging = false;
		}
		/// <summary>
		/// Cast value to the proper type
		/// </summary>
		private object GetSetValue(PropertyInfo pi, object value)
		{
			// Values for bool, Brush (matched by type name) and ColorPalette pass through
			// unchanged, while enums are parsed case-insensitively from text, so "left" matches a
			// member named Left.
			if (pi.PropertyType == typeof(bool))
				return value;

			if (pi.PropertyType.Name == "Brush")
				return value;

			if (pi.PropertyType == typeof(ColorPalette))
				return value;

			if (pi.PropertyType.IsEnum)
				return Enum.Parse(TypeEx.GetNonNullableType(pi.PropertyType), value.ToString(), true);

			// For specified ImageSourceEditor: create the image from the Uri
			if (targetControl is ImageSourceEditor)
				return new BitmapImage(Extensions.GetAbsoluteUri(value as string));

			// The value could be set to null back if the property is Nullable<double> and that value is NaN.
			if (TypeEx.GetNonNullableType(pi.PropertyType) == typeof(double))
			{
				// For double?, NaN becomes null; for plain double, NaN is returned as it is.
				if (TypeEx.IsNullableType(pi.PropertyType) && double.IsNaN((double)value))
				{
					// If the new value is NaN (and it doesn't equal to null)
					return null;
				}
				return value;
			}

			// Convert the string to a new instance of Thickness
			if (pi.PropertyType == typeof(Thickness))
			{
				try
				{
					// The text is escaped, wrapped in a XAML Thickness element and parsed, so
					// "1,2,3,4" becomes left 1, top 2, right 3, bottom 4. If parsing fails, the
					// raw value is returned.
					string t = string.Format("<Thickness xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>{0}</Thickness>", value == null ? null : SecurityElement.Escape(value.ToString()));
					return XamlReader.Load(new MemoryStream(Encoding.ASCII.GetBytes(t)));
				}
				catch
				{
				}
				return value;
			}

			// Any other type accepts only a string unchanged; every other value yields null.
			if (value is string)
				return value;

			return null;
		}
		/// <summary>
		/// Apply converter
		/// </summary>
		private void ApplySourceConverter()
		{
			object selectedValue = null;
			bool isReadOnly = false;
			var s = GetValue(out selectedValue, out isReadOnly);

			// fromBinding marks this update so that a ValueChanged raised by the new binding or
			// the default value is ignored by OnRightValueChanged.
			fromBinding = true;
			// The editor shows a value only when all sources agree, the first is writable and the
			// value is non-null. The OneTime binding does not track later changes; those arrive
			// through the proxies and rerun this method. Otherwise the editor is reset to its
			// default.
			if (s && !isReadOnly && selectedValue != null)
			{
				var binding = new Binding(Properties[0].MemberName);
				binding.Converter = valueConverter;
				binding.Source = Properties[0].SelectedObject;
				binding.Mode = BindingMode.OneTime;
				targetControl.SetBinding(targetProperty, binding);
			}
			else
			{
				((EditorBox.CurrentEditor as ITypeMutipleEditorControl)).SetDefaultValue();
			}
			fromBinding = false;
		}
		#endregion Custom Editor Attached
	}
}
