/*
 * Declares the attributes that PropertyAttribute.ReadAttributes looks for on a property to set
 * visibility, numeric bounds, editor, binding, display name, order, group and format. The
 * single-value attributes take their value in the constructor and keep it behind a private setter.
 * DisplayAttribute and DisplayFormatAttribute are filled through public setters instead.
 * DisplayAttribute's Get methods return its stored values, null where unset, and the reader uses
 * them rather than its properties.
 */
using System;
using System.Windows.Data;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies whether a property is shown in the property grid.
    /// </summary>
    public class BrowsableAttribute : Attribute
    {
        private bool _browsable;

        /// <summary>
        /// When this attribute is present, it wins over System.ComponentModel.BrowsableAttribute on
        /// the same property.
        /// </summary>
        public bool Browsable
        {
            get { return _browsable; }
            private set { _browsable = value; }
        }

        public BrowsableAttribute(bool isBrowsable)
        {
            Browsable = isBrowsable;
        }
    }

    /// <summary>
    /// Specifies the minimum value of a property.
    /// </summary>
    public class MinimumValueAttribute : Attribute
    {
        private double _minimumValue;

        /// <summary>
        /// Copied into PropertyAttribute.MinimumValue, replacing its NaN start value.
        /// </summary>
        public double MinimumValue
        {
            get { return _minimumValue; }
            private set { _minimumValue = value; }
        }

        public MinimumValueAttribute(double minimumValue)
        {
            MinimumValue = minimumValue;
        }
    }

    /// <summary>
    /// Specifies the maximum value of a property.
    /// </summary>
    public class MaximumValueAttribute : Attribute
    {
        private double _maximumValue;

        /// <summary>
        /// Copied into PropertyAttribute.MaximumValue, replacing its NaN start value.
        /// </summary>
        public double MaximumValue
        {
            get { return _maximumValue; }
            private set { _maximumValue = value; }
        }

        public MaximumValueAttribute(double maximumValue)
        {
            MaximumValue = maximumValue;
        }
    }

    /// <summary>
    /// Specifies the editor type used to edit a property.
    /// </summary>
    public class EditorAttribute : Attribute
    {
        private Type _editor;

        /// <summary>
        /// The type to instantiate for editing. It is not checked until EditorInstance is read.
        /// </summary>
        public Type Editor
        {
            get { return _editor; }
            private set { _editor = value; }
        }

        /// <summary>
        /// Gets a new instance of the editor, or null when it cannot be created.
        /// </summary>
        public ITypeEditorControl EditorInstance
        {
            // Each read makes a new call to TypeEx.New, and any exception there becomes null. A
            // type that cannot be created as an ITypeEditorControl therefore leaves the property's
            // Editor as it was.
            get
            {
                try
                {
                    return TypeEx.New<ITypeEditorControl>(Editor);
                }
                catch
                {
                    return null;
                }
            }
        }

        public EditorAttribute(Type editor)
        {
            Editor = editor;
        }
    }

    /// <summary>
    /// Specifies the binding used for a property.
    /// </summary>
    [CLSCompliant(false)]
    public class PropertyBindingAttribute : Attribute
    {
        private Binding _propertyBinding;

        public Binding PropertyBinding
        {
            get { return _propertyBinding; }
            private set { _propertyBinding = value; }
        }

        public PropertyBindingAttribute(Binding binding)
        {
            PropertyBinding = binding;
        }
    }

    /// <summary>
    /// Specifies display information of a property.
    /// </summary>
    public class DisplayAttribute : Attribute
    {
        private string _description;
        private string _name;
        /// <summary>
        /// Null until Order is set. GetOrder exposes the null, so readers can map it to -1 instead
        /// of hitting the exception in the Order getter.
        /// </summary>
        private int? _order;
        /// <summary>
        /// Starts true, so an attribute that never sets it reports true.
        /// </summary>
        private bool _autoGenerateField = true;
        private string _groupName;

        public string GetDescription()
        {
            return _description;
        }

        public string GetName()
        {
            return _name;
        }

        public int? GetOrder()
        {
            return _order;
        }

        public bool GetAutoGenerateField()
        {
            return _autoGenerateField;
        }

        public string GetGroupName()
        {
            return _groupName;
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Order
        {
            // Reading Order before it was set throws InvalidOperationException; use GetOrder to
            // test for an unset order.
            get
            {
                if (!_order.HasValue)
                {
                    throw new InvalidOperationException();
                }
                return _order.Value;
            }
            set { _order = value; }
        }

        public bool AutoGenerateField
        {
            get { return _autoGenerateField; }
            set { _autoGenerateField = value; }
        }

        public string GroupName
        {
            // When set, this is used as the category and overrides any CategoryAttribute on the
            // property.
            get { return _groupName; }
            set { _groupName = value; }
        }
    }

    /// <summary>
    /// Specifies the format used to display a property value.
    /// </summary>
    public class DisplayFormatAttribute : Attribute
    {
        private string _dataFormatString;

        public string DataFormatString
        {
            // Copied unchanged into PropertyAttribute.Format.
            get { return _dataFormatString; }
            set { _dataFormatString = value; }
        }
    }
}
