/*
 * A drop-down property-grid editor for enum and nullable-enum properties. Attach lists the enum's
 * named values as KeyValuePair entries of field name and display text, with a blank string entry
 * first for nullable types. It binds SelectedItem through EnumValueConverter, which matches
 * property values to entries by name and parses selected names back. Selection changes are
 * forwarded as ValueChanged with the group's member name, and Detach unsubscribes and empties the
 * list.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.WPF.Extended.PropertyGrid
{
    /// <summary>
    /// Represents a editor which support any Enum.
    /// </summary>
    public class EnumEditor : ComboBox, ITypeMutipleEditorControl
    {
        /// <summary>
        /// Group being edited. EnumValueConverter's constructor reads its first property's type, so
        /// Attach sets it before the converter is created.
        /// </summary>
        internal PropertyGroup currentGroup;

        private PropertyChangedEventHandler _valueChange;
        public new event PropertyChangedEventHandler ValueChanged
        {
            // Lock-free subscribe: combine with a snapshot of the field and install via
            // CompareExchange only if the field is unchanged, retrying otherwise so no concurrent
            // add or remove is lost.
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler _valueChange = this._valueChange;
                do
                {
                    handler2 = _valueChange;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    _valueChange = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._valueChange, handler3, handler2);
                }
                while (_valueChange != handler2);
            }
            // Same CompareExchange retry loop as add, using Delegate.Remove.
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler _valueChange = this._valueChange;
                do
                {
                    handler2 = _valueChange;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    _valueChange = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._valueChange, handler3, handler2);
                }
                while (_valueChange != handler2);
            }
        }

        private string propertyPath = "SelectedItem";

        public EnumEditor()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Left;
            // Entries are KeyValuePair<string,string>: Key is the enum field name used for
            // selection, Value the text shown in the list.
            this.SelectedValuePath = "Key";
            this.DisplayMemberPath = "Value";
        }

        /// <summary>
        /// Create an editor.
        /// </summary>
        /// <returns>An editor</returns>
        public virtual ITypeEditorControl Create()
        {
            return new EnumEditor();
        }

        /// <summary>
        /// Determine whether editor supports or not.
        /// </summary>
        /// <param name="Property">Property</param>
        /// <returns>True if support, false if not</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Nullable<T> is unwrapped first, so both MyEnum and MyEnum? properties qualify.
            return Property.PropertyInfo.PropertyType.GetNonNullableType().IsEnum;
        }

        /// <summary>
        /// Attach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Attach(PropertyAttribute property)
        {
            // Passes the current group and the property to PropertyGrouping.AddToGroup, keeps the
            // returned group, then rebinds through the group overload.
            currentGroup = PropertyGrouping.AddToGroup(currentGroup, property);
            Attach(currentGroup);
        }

        /// <summary>
        /// Attach a editor with a PropertyGroup.
        /// </summary>
        /// <param name="group">The property group to attach</param>
        public void Attach(PropertyGroup group)
        {
            currentGroup = group;
            // Unsubscribing first means the clearing and refilling below raise no ValueChanged.
            this.SelectionChanged -= new SelectionChangedEventHandler(comboBox_SelectionChanged);
            // The old binding goes first, so clearing the items writes no null back to the object.
            this.ClearValue(SelectedItemProperty);
            this.Items.Clear();
            // The list is filled before binding because EnumValueConverter.Convert searches
            // this.Items for the matching entry.
            InitData();
            PropertyBinder.BindProperty(this, this.propertyPath, SelectedItemProperty, group, new global::EnumValueConverter(this));
            // Subscribed only after the list and the binding are in place; removal at the top
            // keeps it to a single subscription.
            this.SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);
        }

        /// <summary>
        /// Detach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Detach(PropertyAttribute property)
        {
            this.SelectionChanged -= new SelectionChangedEventHandler(comboBox_SelectionChanged);
            // Emptying the list leaves no stale entries until the next Attach refills them.
            this.Items.Clear();
        }

        private void comboBox_SelectionChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        private void InitData()
        {
            // A nullable enum gets a blank first entry. Selecting it makes the converter's
            // ConvertBack fail its cast and return null, which clears the property.
            if (currentGroup.Properties[0].PropertyInfo.PropertyType.IsNullableType())
            {
                this.Items.Add(" ");
            }

            // The first property's type decides the entries for the whole group.
            FieldInfo[] fields = currentGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().GetFields();

            foreach (FieldInfo field in fields)
            {
                // GetFields also returns the enum's special-name instance field that holds the
                // underlying value. Skipping it leaves only the named values, e.g. enum {Left,
                // Right} yields (Left, Left) and (Right, Right).
                if (!field.IsSpecialName)
                {
                    KeyValuePair<string, string> item = new KeyValuePair<string, string>();
                    object[] objs = field.GetCustomAttributes(typeof(DisplayAttribute), false);
                    // A DisplayAttribute changes only the shown text, not the Key: [Display(Name =
                    // "On the left")] on Left gives (Left, On the left).
                    if (objs.Length > 0)
                    {
                        item = new KeyValuePair<string, string>(field.Name, (objs[0] as DisplayAttribute).Name);
                    }
                    else
                    {
                        item = new KeyValuePair<string, string>(field.Name, field.Name);
                    }
                    this.Items.Add(item);
                }
            }
        }

        protected void OnValueChanged()
        {
            if (_valueChange != null)
            {
                _valueChange(this, new PropertyChangedEventArgs(currentGroup.memberName));
            }
        }

        public void SetDefaultValue()
        {
            // -1 clears the selection; the property is not written here directly.
            this.SelectedIndex = -1;
        }
    }
}
