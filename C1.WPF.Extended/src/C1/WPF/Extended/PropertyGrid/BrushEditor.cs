using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace C1.WPF.Extended.PropertyGrid
{
	/// <summary>
	/// Represents an editor for the <see cref="System.Windows.Media.Brush"/> type properties.
	/// </summary>
	public class BrushEditor : C1ColorPicker, ITypeMutipleEditorControl
	{
		private PropertyGroup _group;

		private string _controlPropertyName = "SelectedBrush";

		/// <summary>
		/// Occurs when the property value of the editor control is changed.
		/// </summary>
		public event PropertyChangedEventHandler ValueChanged;

		/// <summary>
		/// Creates a new instance of the class that implements the <see cref="C1.WPF.Extended.PropertyGrid.ITypeEditorControl"/> interface.
		/// In this case, the method returns an instance of the <see cref="C1.WPF.Extended.PropertyGrid.BrushEditor"/> class.
		/// </summary>
		/// <returns>
		/// The instance of the class that implements the <see cref="C1.WPF.Extended.PropertyGrid.ITypeEditorControl"/> interface.
		/// In this case, the method returns an instance of the <see cref="C1.WPF.Extended.PropertyGrid.BrushEditor"/> class.
		/// </returns>
		public virtual ITypeEditorControl Create()
		{
			return new BrushEditor();
		}

		/// <summary>
		/// Determines whether this editor is able to edit the specified property.
		/// </summary>
		/// <param name="Property">
		/// The property to be edited.
		/// </param>
		/// <returns>
		/// True if this editor is able to edit the specified property; otherwise, false.
		/// </returns>
		public virtual bool Supports(PropertyAttribute Property)
		{
			// Exact type match: properties declared as a Brush subclass are not offered to this
			// editor.
			return Property.PropertyInfo.PropertyType == typeof(Brush);
		}

		/// <summary>
		/// Attaches the editor to the specified property of the selected object.
		/// </summary>
		/// <param name="property">
		/// The property to become assigned to the specified editor.
		/// </param>
		public virtual void Attach(PropertyAttribute property)
		{
			this._group = PropertyGrouping.AddToGroup(this._group, property);
			this.Attach(this._group);
		}

		/// <summary>
		/// Attaches the editor to the specified property group of the selected object.
		/// </summary>
		/// <param name="group">
		/// The property group to become assigned to the specified editor.
		/// </param>
		public void Attach(PropertyGroup group)
		{
			this._group = group;
			PropertyBinder.BindProperty(
				this,
				(string)this._controlPropertyName,
				C1ColorPicker.SelectedBrushProperty,
				group,
				null);
			// Change notification follows the selected colour while the binding targets the
			// selected brush.
			this.SelectedColorChanged -= new EventHandler<PropertyChangedEventArgs<Color>>(this.PropertyGroup_ValueChanged);
			this.SelectedColorChanged += new EventHandler<PropertyChangedEventArgs<Color>>(this.PropertyGroup_ValueChanged);
		}

		/// <summary>
		/// Detaches the editor from the specified property of the selected object.
		/// </summary>
		/// <param name="property">
		/// The property to become detached from the specified editor.
		/// </param>
		public virtual void Detach(PropertyAttribute property)
		{
			// Only unsubscribes; the brush binding stays active after Detach.
			this.SelectedColorChanged -= new EventHandler<PropertyChangedEventArgs<Color>>(this.PropertyGroup_ValueChanged);
		}

		private void PropertyGroup_ValueChanged(object sender, PropertyChangedEventArgs<Color> e)
		{
			this.OnValueChanged();
		}

		/// <summary>
		/// Raises the <see cref="C1.WPF.Extended.PropertyGrid.BrushEditor.ValueChanged"/> event.
		/// </summary>
		protected void OnValueChanged()
		{
			if (this.ValueChanged != null)
			{
				this.ValueChanged((object)this, new PropertyChangedEventArgs(this._group.memberName));
			}
		}

		/// <summary>
		/// Resets the property bound to the editor control to its default value.
		/// </summary>
		public void SetDefaultValue()
		{
			// Sets the colour, not the brush; the bound value changes only through the picker's
			// colour-to-brush handling.
			this.SelectedColor = Colors.Transparent;
		}
	}
}
