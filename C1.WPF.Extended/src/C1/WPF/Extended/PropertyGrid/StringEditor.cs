/*
 * A text-box property-grid editor for string properties, which can also edit a Thickness group
 * attached directly. Attach binds C1Text to the group. Thickness properties go through
 * ThicknessConverter; all other types go through ChangeTypeConverter, which converts typed text to
 * the property type with Convert.ChangeType. Each text change is forwarded as ValueChanged with
 * the group's member name.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

namespace C1.WPF.Extended.PropertyGrid
{
    /// <summary>
    /// Represents a simply Text Editor.
    /// </summary>
    public class StringEditor : C1TextBoxBase, ITypeMutipleEditorControl
    {
        /// <summary>
        /// Set by Attach; its first property's type picks the converter, and its member name is
        /// sent with ValueChanged.
        /// </summary>
        private PropertyGroup _propertyGroup;
        private PropertyChangedEventHandler _valueChange;
        public new event PropertyChangedEventHandler ValueChanged
        {
            // Lock-free subscribe: the combined delegate is installed with CompareExchange only if
            // the field still holds the snapshot, otherwise the loop retries.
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
            // Same retry loop as add, using Delegate.Remove.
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

        private string propertyPath = "C1Text";

        /// <summary>
        /// Create an editor.
        /// </summary>
        /// <returns>An editor</returns>
        public virtual ITypeEditorControl Create()
        {
            return new StringEditor();
        }

        /// <summary>
        /// Determine whether editor supports or not.
        /// </summary>
        /// <param name="Property">Property</param>
        /// <returns>True if support, false if not</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Exact match on string. The Thickness branch in Attach is therefore reached only when
            // a group is attached directly through the group overload.
            return Property.PropertyInfo.PropertyType == typeof(String);
        }

        /// <summary>
        /// Attach a editor with a PropertyGroup.
        /// </summary>
        /// <param name="group">The property group to attach</param>
        public void Attach(PropertyGroup group)
        {
            _propertyGroup = group;
            // ThicknessConverter in this namespace shows Thickness.ToString() and parses typed
            // text such as "1,2,3,4" as an invariant-culture Thickness. Text that fails to parse
            // is passed back unchanged.
            if (_propertyGroup.Properties[0].PropertyInfo.PropertyType == typeof(Thickness))
            {
                PropertyBinder.BindProperty(this, this.propertyPath, C1TextBoxBase.C1TextProperty, group, new ThicknessConverter());
            }
            else
            {
                // The non-nullable type is used, so for an int? property the text "12" becomes 12,
                // and text that ChangeType rejects becomes null.
                PropertyBinder.BindProperty(this, this.propertyPath, C1TextBoxBase.C1TextProperty, group, new global::ChangeTypeConverter(_propertyGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType()));
            }
            // Remove-then-add keeps repeated Attach calls from subscribing text_Changed more than
            // once.
            this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(text_Changed);
            this.TextChanged += new System.Windows.Controls.TextChangedEventHandler(text_Changed);
        }

        /// <summary>
        /// Attach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Attach(PropertyAttribute property)
        {
            // Passes the current group and the property to PropertyGrouping.AddToGroup, keeps the
            // returned group, and rebinds through the group overload.
            _propertyGroup = PropertyGrouping.AddToGroup(_propertyGroup, property);
            Attach(_propertyGroup);
        }

        /// <summary>
        /// Detach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Detach(PropertyAttribute property)
        {
            // Only stops change reporting; the binding stays in place.
            this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(text_Changed);
        }

        private void text_Changed(object sender, System.EventArgs e)
        {
            OnValueChanged();
        }

        protected void OnValueChanged()
        {
            if (_valueChange != null)
            {
                _valueChange(this, new PropertyChangedEventArgs(_propertyGroup.memberName));
            }
        }

        public void SetDefaultValue()
        {
            // Clears C1Text, the property bound in Attach.
            this.C1Text = "";
        }
    }
}
