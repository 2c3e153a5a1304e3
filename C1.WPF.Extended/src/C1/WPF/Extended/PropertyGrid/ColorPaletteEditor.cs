/*
 * A drop-down property-grid editor for ColorPalette properties. Attach fills the list with one
 * palette per Office2007ColorTheme value. It then binds SelectedItem to the property group through
 * ColorPaletteConverter, which maps the property's palette to the list entry with the same
 * ThemeName. Selection changes are forwarded as ValueChanged, carrying the group's member name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.Extended.PropertyGrid
{
    public class ColorPaletteEditor : ComboBox, ITypeMutipleEditorControl
    {
        /// <summary>
        /// Group being edited. ColorPaletteConverter's constructor reads its first property's type,
        /// so this must be set before the converter is built, as Attach does.
        /// </summary>
        internal PropertyGroup currentGroup;
        private PropertyChangedEventHandler _valueChange;
        public new event PropertyChangedEventHandler ValueChanged
        {
            // Lock-free subscribe: combine the handler with a snapshot of the field, then install
            // the result with CompareExchange only if the field still holds that snapshot.
            // Otherwise retry with the newer value, so concurrent add and remove calls never drop
            // a handler.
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
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the list as it was.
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

        /// <summary>
        /// Binding path of the combo box property that the group is bound to.
        /// </summary>
        private string propertyPath = "SelectedItem";

        public ColorPaletteEditor()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// Create an editor.
        /// </summary>
        /// <returns>An editor</returns>
        public virtual ITypeEditorControl Create()
        {
            return new ColorPaletteEditor();
        }

        /// <summary>
        /// Determine whether editor supports or not.
        /// </summary>
        /// <param name="Property">Property</param>
        /// <returns>True if support, false if not</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Exact type match, so a property declared as a subclass of ColorPalette is not
            // offered this editor.
            return Property.PropertyInfo.PropertyType == typeof(ColorPalette);
        }

        /// <summary>
        /// Attach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Attach(PropertyAttribute property)
        {
            // Passes the current group and the new property to PropertyGrouping.AddToGroup, keeps
            // the group it returns, and rebinds everything through the group overload.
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
            // Items must exist before binding, because the converter's Convert looks the value up
            // among Items through FindPaletteByName.
            InitData();
            PropertyBinder.BindProperty(this, this.propertyPath, SelectedItemProperty, group, new global::ColorPaletteConverter(this));
            // Removing first keeps a repeated Attach from subscribing the handler twice.
            this.SelectionChanged -= new SelectionChangedEventHandler(comboBox_SelectionChanged);
            this.SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);
        }

        /// <summary>
        /// Detach a editor with a PropertyAttribute.
        /// </summary>
        /// <param name="property">A property attribute</param>
        public virtual void Detach(PropertyAttribute property)
        {
            this.SelectionChanged -= new SelectionChangedEventHandler(comboBox_SelectionChanged);
        }

        private void InitData()
        {
            this.DisplayMemberPath = "ThemeName";
            // Clearing first keeps a repeated Attach from listing every theme twice.
            this.Items.Clear();
            
            var items = TypeEx.GetEnumValues<Office2007ColorTheme>(typeof(Office2007ColorTheme));
            foreach (var item in items)
            {
                ColorPalette colorTheme = ColorPalette.GetColorPalette(item);
                this.Items.Add(colorTheme);
            }
        }

        private void comboBox_SelectionChanged(object sender, System.EventArgs e)
        {
            OnValueChanged();
        }

        protected void OnValueChanged()
        {
            if (_valueChange != null)
                _valueChange(this, new PropertyChangedEventArgs(currentGroup.memberName));
        }

        /// <summary>
        /// Linear search by exact, case-sensitive ThemeName. An empty name or no match returns
        /// null, which the converter hands on as no selection.
        /// </summary>
        internal ColorPalette FindPaletteByName(string themeName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                return null;
            }
            foreach (ColorPalette palette in this.Items)
            {
                if (palette.ThemeName.Equals(themeName))
                {
                    return palette;
                }
            }
            return null;
        }

        public void SetDefaultValue()
        {
            // -1 clears the selection; if an item was selected and the handler is attached, this
            // raises SelectionChanged and therefore ValueChanged.
            this.SelectedIndex = -1;
        }
    }
}
