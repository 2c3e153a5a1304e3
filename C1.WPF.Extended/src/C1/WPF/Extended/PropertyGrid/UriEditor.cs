/*
 * A text-box property-grid editor for Uri properties. Attach binds Text to the property group
 * through UriConverter. That converter shows a null Uri as empty text and any other value by
 * ToString, and passes typed text to Extensions.GetAbsoluteUri on the way back. Each text change
 * is forwarded as ValueChanged with the group's member name, until Detach stops the forwarding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace C1.WPF.Extended.PropertyGrid
{
    /// <summary>
    /// Represents a specialized TextBox for editing Uri type.
    /// </summary>
    public class UriEditor : C1TextBoxBase, ITypeMutipleEditorControl
    {
        /// <summary>
        /// Set by Attach; supplies the member name sent with ValueChanged.
        /// </summary>
        private PropertyGroup _propertyGroup;
        private PropertyChangedEventHandler _valueChange;
        public new event PropertyChangedEventHandler ValueChanged
        {
            // Lock-free subscribe: combine with a snapshot and install via CompareExchange only if
            // the field is unchanged, retrying otherwise.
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

        private string propertyPath = "Text";

        /// <summary>
        /// Create an editor.
        /// </summary>
        /// <returns>An editor</returns>
        public virtual ITypeEditorControl Create()
        {
            return new UriEditor();
        }

        /// <summary>
        /// Determine whether editor supports or not.
        /// </summary>
        /// <param name="Property">Property</param>
        /// <returns>True if support, false if not</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Exact type match on Uri; subclasses of Uri do not match.
            return Property.PropertyInfo.PropertyType == typeof(Uri);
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
        /// Attach a editor with a PropertyGroup.
        /// </summary>
        /// <param name="group">The property group to attach</param>
        public void Attach(PropertyGroup group)
        {
            _propertyGroup = group;
            PropertyBinder.BindProperty(this, this.propertyPath, TextBox.TextProperty, group, new global::UriConverter());
            // Remove-then-add keeps repeated Attach calls from subscribing text_Changed more than
            // once.
            this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(text_Changed);
            this.TextChanged += new System.Windows.Controls.TextChangedEventHandler(text_Changed);
        }

        /// <summary>
        /// Detach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Detach(PropertyAttribute property)
        {
            // Only stops ValueChanged forwarding; the binding made in Attach remains.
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
                // The event argument names the group's member, not a property of the text box.
                _valueChange(this, new PropertyChangedEventArgs(_propertyGroup.memberName));
            }
        }

        public void SetDefaultValue()
        {
            // Empty text, which is also how UriConverter displays a null Uri.
            this.Text = "";
        }
    }
}
