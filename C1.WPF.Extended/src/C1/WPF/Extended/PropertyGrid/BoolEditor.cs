using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;

namespace C1.WPF.Extended.PropertyGrid
{
	/// <summary>
	/// Represents an editor that is able to edit the boolean values.
	/// </summary>
	public class BoolEditor : CheckBox, ITypeMutipleEditorControl
	{
		private PropertyGroup _group;

		private string _controlPropertyName = "IsChecked";

		/// <summary>
		/// Occurs when the property value of the editor control is changed.
		/// </summary>
		public event PropertyChangedEventHandler ValueChanged;

		/// <summary>
		/// Creates a new instance of the class that implements the <see cref="C1.WPF.Extended.PropertyGrid.ITypeEditorControl"/> interface.
		/// In this case, the method returns an instance of the <see cref="C1.WPF.Extended.PropertyGrid.BoolEditor"/> class.
		/// </summary>
		/// <returns>
		/// The instance of the class that implements the <see cref="C1.WPF.Extended.PropertyGrid.ITypeEditorControl"/> interface.
		/// In this case, the method returns an instance of the <see cref="C1.WPF.Extended.PropertyGrid.BoolEditor"/> class.
		/// </returns>
		public virtual ITypeEditorControl Create()
		{
			return new BoolEditor();
		}

		/// <summary>
		/// Determines if this editor is able to edit the specified property.
		/// </summary>
		/// <param name="Property">
		/// The property to be edited.
		/// </param>
		/// <returns>
		/// True if this editor is able to edit the specified property; otherwise, false.
		/// </returns>
		public virtual bool Supports(PropertyAttribute Property)
		{
			return TypeEx.GetNonNullableType(Property.PropertyInfo.PropertyType) == typeof(bool);
		}

		/// <summary>
		/// Attaches the editor to the specified property of the selected object.
		/// </summary>
		/// <param name="property">
		/// The property to become assigned to the specified editor.
		/// </param>
		public virtual void Attach(PropertyAttribute property)
		{
			// Each attached property joins the editor's group, so one editor can edit the same
			// member on several objects.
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
			// Three-state only when every grouped property is nullable; a single non-nullable bool
			// rules out the indeterminate state.
			this.IsThreeState = _group.Properties.All(a => TypeEx.IsNullableType(a.PropertyInfo.PropertyType));
			PropertyBinder.BindProperty(
				this,
				(string)this._controlPropertyName,
				CheckBox.IsCheckedProperty,
				group,
				null);
			// Removing first keeps a repeated Attach from subscribing the handlers twice.
			this.Checked -= new RoutedEventHandler(this.BoolEditor_CheckedChanged);
			this.Unchecked -= new RoutedEventHandler(this.BoolEditor_CheckedChanged);
			this.Checked += new RoutedEventHandler(this.BoolEditor_CheckedChanged);
			this.Unchecked += new RoutedEventHandler(this.BoolEditor_CheckedChanged);
		}

		/// <summary>
		/// Detaches the editor from the specified property of the selected object.
		/// </summary>
		/// <param name="property">
		/// The property to become detached from the specified editor.
		/// </param>
		public virtual void Detach(PropertyAttribute property)
		{
			// Removes one subscription of each; the binding set during Attach is left in place.
			this.Checked -= new RoutedEventHandler(this.BoolEditor_CheckedChanged);
			this.Unchecked -= new RoutedEventHandler(this.BoolEditor_CheckedChanged);
		}

		private void BoolEditor_CheckedChanged(object sender, EventArgs e)
		{
			this.OnValueChanged();
		}

		/// <summary>
		/// Raises the <see cref="C1.WPF.Extended.PropertyGrid.BoolEditor.ValueChanged"/> event.
		/// </summary>
		protected void OnValueChanged()
		{
			if (this.ValueChanged != null)
			{
				// Requires an attached group; raising this before Attach dereferences a null
				// group.
				this.ValueChanged((object)this, new PropertyChangedEventArgs(this._group.memberName));
			}
		}

		public override string ToString()
		{
			return this.GetType().ToString();
		}

		/// <summary>
		/// Resets the property bound to the editor control to its default value.
		/// </summary>
		public void SetDefaultValue()
		{
			// Defaults to false even for nullable properties, never to the indeterminate state.
			this.IsChecked = new bool?(false);
		}
	}
}
