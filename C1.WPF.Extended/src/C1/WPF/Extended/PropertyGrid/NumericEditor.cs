/*
 * A numeric-box property-grid editor for numeric and nullable-numeric properties. Attach first
 * configures the box from the property group: null support, minimum and maximum, and display
 * format. It then binds Value through NumericValueConverter, which maps null to NaN and NaN back
 * to null for nullable targets. The inherited C1NumericBox value event is forwarded as this
 * class's own ValueChanged, carrying the group's member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace C1.WPF.Extended.PropertyGrid
{
    /// <summary>
    /// Represent an editor which support all Numeric.
    /// </summary>
    public class NumericEditor : C1NumericBox, ITypeMutipleEditorControl
    {
        #region Fields
        /// <summary>
        /// Set by Attach; read by InitData for limits and format and by OnValueChanged for the
        /// member name.
        /// </summary>
        private PropertyGroup _propertyGroup;
        private PropertyChangedEventHandler _valueChange;
        /// <summary>
        /// Hides the inherited ValueChanged. Code in this class reaches the C1NumericBox event
        /// through base.ValueChanged.
        /// </summary>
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

        private string propertyPath = "Value";
        #endregion

        #region Methods
        /// <summary>
        /// Create a editor.
        /// </summary>
        /// <returns>An editor</returns>
        public virtual ITypeEditorControl Create()
        {
            return new NumericEditor();
        }

        /// <summary>
        /// Determine whether editor supports or not.
        /// </summary>
        /// <param name="Property">Property</param>
        /// <returns>True if support, false if not</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Nullable<T> is unwrapped, so int? and double? properties qualify as well as int and
            // double.
            return TypeEx.IsNumeric(Property.PropertyInfo.PropertyType.GetNonNullableType());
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
            // InitData runs before binding, so the box already has its limits and format when the
            // binding supplies a value.
            InitData();
            PropertyBinder.BindProperty(this, this.propertyPath, NumericEditor.ValueProperty, _propertyGroup, new global::NumericValueConverter());
            // base.ValueChanged is the C1NumericBox event, not the one declared here.
            // Remove-then-add keeps repeated Attach calls from subscribing twice.
            base.ValueChanged -= new System.EventHandler<PropertyChangedEventArgs<double>>(numeric_ValueChanged);
            base.ValueChanged += new System.EventHandler<PropertyChangedEventArgs<double>>(numeric_ValueChanged);
        }

        /// <summary>
        /// Detach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Detach(PropertyAttribute property)
        {
            base.ValueChanged -= new System.EventHandler<PropertyChangedEventArgs<double>>(numeric_ValueChanged);
        }

        private void numeric_ValueChanged(object sender, System.EventArgs e)
        {
            OnValueChanged();
        }

        private void InitData()
        {
            Type type = _propertyGroup.Properties[0].PropertyInfo.PropertyType;
            // AllowNull is set only for float and double, nullable or not; an int? property leaves
            // it false.
            this.AllowNull = type.Equals(typeof(double)) || type.Equals(typeof(float)) || type.Equals(typeof(double?)) || type.Equals(typeof(float?));
            // NaN in minimumValue means the group gives no limit, so the box keeps its current
            // Minimum.
            if (!double.IsNaN(_propertyGroup.minimumValue))
            {
                this.Minimum = _propertyGroup.minimumValue;
            }
            // Unsigned types never go below 0: a group minimum of -5 on a uint property, or a
            // negative existing Minimum, becomes 0.
            if (_propertyGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().IsNumericIntegralUnsigned() && this.Minimum < 0)
            {
                this.Minimum = 0;
            }
            // Same NaN convention for maximumValue.
            if (!double.IsNaN(_propertyGroup.maximumValue))
            {
                this.Maximum = _propertyGroup.maximumValue;
            }
            // Records whether the group's own format was accepted by the box.
            bool flag = false;
            if (!string.IsNullOrEmpty(_propertyGroup.format))
            {
                // If the box rejects the format by throwing, it is ignored and the default below
                // applies.
                try
                {
                    this.Format = _propertyGroup.format;
                    flag = true;
                }
                catch { }
            }
            if (!flag)
            {
                // Default formats: F2 for non-integral types, so 3.14159 shows as 3.14, and F0 for
                // integral types, so 42 shows as 42.
                if (_propertyGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().IsNumericNonIntegral())
                {
                    this.Format = "F2";
                }
                else
                {
                    this.Format = "F0";
                }
            }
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
            // Sets 0, not null, even for nullable properties.
            this.Value = 0;
        }
        #endregion
    }
}
