/*
 * Holds the per-member settings that a property grid shows: a base record for names, category,
 * visibility and the target object, a property form that fills itself from attributes on a
 * reflected property, and a method form that records a method's parameter types. The internal
 * constructors take the target object and the reflected member. The property form then reads its
 * attributes through its own PropertyInfo lookup, so the target object has to be set before that
 * read. CopyFrom copies the settings of one description into another but leaves the target object
 * and the attached-property link as they are, so a copy resolves its member against its own
 * SelectedObject.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Describes a member of the selected object shown in the property grid.
    /// </summary>
    public class MemberAttribute
    {
        /// <summary>
        /// Set through MemberName, whose setter also fills DisplayName when that is still null or
        /// empty.
        /// </summary>
        private string _memberName;
        private object _tag;
        private string _displayName;
        private bool _browsable;
        private object _selectedObject;
        private string _category;

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public bool Browsable
        {
            get { return _browsable; }
            set { _browsable = value; }
        }

        public object SelectedObject
        {
            get { return _selectedObject; }
            internal set { _selectedObject = value; }
        }

        public string MemberName
        {
            get { return _memberName; }
            set
            {
                _memberName = value;
                // Only an empty DisplayName takes the member name, so a name given earlier
                // survives; e.g. DisplayName "Width (px)" stays when MemberName becomes "Width",
                // while a null DisplayName becomes "Width".
                if (string.IsNullOrEmpty(DisplayName))
                {
                    DisplayName = value;
                }
            }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// DisplayName is copied before MemberName, so the MemberName setter only fills it when the
        /// source had no display name of its own. A null source leaves every value unchanged.
        /// </summary>
        internal virtual void CopyFrom(MemberAttribute source)
        {
            if (source != null)
            {
                DisplayName = source.DisplayName;
                MemberName = source.MemberName;
                Browsable = source.Browsable;
                Category = source.Category;
                Tag = source.Tag;
            }
        }
    }

    /// <summary>
    /// Describes a property of the selected object shown in the property grid.
    /// </summary>
    public class PropertyAttribute : MemberAttribute
    {
        /// <summary>
        /// The PropertyInfo given to the internal constructor. PropertyInfo returns it only for
        /// attached properties; ordinary properties are looked up again by name.
        /// </summary>
        private PropertyInfo _attachedPropertyInfo;
        private int _displayIndex;
        private double _minimumValue;
        private double _maximumValue;
        private object _defaultValue;
        private ITypeEditorControl _editor;
        private Binding _propertyBinding;
        private string _format;
        private string _description;
        private bool _readOnly;
        private bool _isAttached;

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set { _displayIndex = value; }
        }

        public double MinimumValue
        {
            get { return _minimumValue; }
            set { _minimumValue = value; }
        }

        public double MaximumValue
        {
            get { return _maximumValue; }
            set { _maximumValue = value; }
        }

        public object DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public ITypeEditorControl Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        public Binding PropertyBinding
        {
            get { return _propertyBinding; }
            set { _propertyBinding = value; }
        }

        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        public bool IsAttached
        {
            get { return _isAttached; }
            set { _isAttached = value; }
        }

        public PropertyInfo PropertyInfo
        {
            // Resolves the member on the type that C1PropertyGrid.GetObjectType gives for
            // SelectedObject. It is null when there is no selected object or no property of that
            // name is found. Every read repeats the lookup, so GetAttribute runs it once per
            // attribute type.
            get
            {
                if (SelectedObject == null)
                {
                    return null;
                }
                if (IsAttached)
                {
                    return _attachedPropertyInfo;
                }
                return FindProperty(C1PropertyGrid.GetObjectType(SelectedObject), MemberName);
            }
        }

        /// <summary>
        /// Walks a dotted name one segment at a time: for "Margin.Left" it finds the public
        /// property Margin, then looks up Left on Margin's property type. A missing segment passes
        /// a null type to the next call, which then returns null.
        /// </summary>
        private PropertyInfo FindProperty(Type type, string name)
        {
            if (type == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains("."))
            {
                string ownerName = name.Substring(0, name.IndexOf('.'));
                PropertyInfo owner = type.GetProperty(ownerName);
                return FindProperty(owner?.PropertyType, name.Substring(name.IndexOf('.') + 1));
            }
            // A plain name is searched one class at a time with DeclaredOnly, starting at the most
            // derived type, so a property hidden with new in a subclass resolves to the subclass's
            // version instead of matching twice. The walk returns null once BaseType runs out.
            return type.GetProperty(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)
                ?? FindProperty(type.BaseType, name);
        }

        public PropertyAttribute()
        {
            // Both bounds start as NaN and change only when ReadAttributes finds a
            // MinimumValueAttribute or MaximumValueAttribute. Members are visible unless an
            // attribute says otherwise.
            MinimumValue = double.NaN;
            MaximumValue = double.NaN;
            Browsable = true;
        }

        internal PropertyAttribute(object selectedObject, PropertyInfo property)
            : this()
        {
            if (property != null)
            {
                // SelectedObject and the stored PropertyInfo must be in place before
                // ReadAttributes, because every GetAttribute call goes through PropertyInfo, which
                // returns null without a selected object.
                SelectedObject = selectedObject;
                MemberName = property.Name;
                // A PropertyDescriptorInfo wrapper marks the property as attached. Its
                // GetCustomAttributes reports only a CategoryAttribute, so such properties get
                // that category and otherwise keep the defaults.
                IsAttached = property is PropertyDescriptorInfo;
                _attachedPropertyInfo = property;
                ReadAttributes();
            }
        }

        internal override void CopyFrom(MemberAttribute source)
        {
            // IsAttached and the stored PropertyInfo are not copied, so a copy made from an
            // attached property resolves by name against its own SelectedObject.
            base.CopyFrom(source);
            PropertyAttribute property = source as PropertyAttribute;
            if (property != null)
            {
                MinimumValue = property.MinimumValue;
                MaximumValue = property.MaximumValue;
                DefaultValue = property.DefaultValue;
                DisplayIndex = property.DisplayIndex;
                Editor = property.Editor;
                PropertyBinding = property.PropertyBinding;
                Format = property.Format;
                Description = property.Description;
                ReadOnly = property.ReadOnly;
            }
        }

        private void ReadAttributes()
        {
            // Each supported attribute is read once, and a missing attribute leaves the current
            // value. DisplayAttribute's Name replaces the display name that MemberName set. Its
            // order becomes DisplayIndex, which is -1 when no order was given and stays 0 when
            // there is no DisplayAttribute at all.
            DisplayAttribute display = GetAttribute<DisplayAttribute>();
            if (display != null && display.GetName() != null)
            {
                DisplayName = display.GetName();
            }
            if (display != null)
            {
                DisplayIndex = display.GetOrder().GetValueOrDefault(-1);
            }

            DisplayFormatAttribute displayFormat = GetAttribute<DisplayFormatAttribute>();
            if (displayFormat != null)
            {
                Format = displayFormat.DataFormatString;
            }
            if (display != null)
            {
                // Description is taken from DisplayAttribute even when that description is null.
                Description = display.GetDescription();
            }

            System.ComponentModel.DefaultValueAttribute defaultValue = GetAttribute<System.ComponentModel.DefaultValueAttribute>();
            if (defaultValue != null)
            {
                DefaultValue = defaultValue.Value;
            }

            EditorAttribute editor = GetAttribute<EditorAttribute>();
            if (editor != null)
            {
                // EditorInstance returns null when the editor cannot be created, and in that case
                // any existing Editor is kept.
                ITypeEditorControl editorInstance = editor.EditorInstance;
                if (editorInstance != null)
                {
                    Editor = editorInstance;
                }
            }

            MaximumValueAttribute maximum = GetAttribute<MaximumValueAttribute>();
            if (maximum != null)
            {
                MaximumValue = maximum.MaximumValue;
            }

            MinimumValueAttribute minimum = GetAttribute<MinimumValueAttribute>();
            if (minimum != null)
            {
                MinimumValue = minimum.MinimumValue;
            }

            BrowsableAttribute browsable = GetAttribute<BrowsableAttribute>();
            System.ComponentModel.BrowsableAttribute componentBrowsable = GetAttribute<System.ComponentModel.BrowsableAttribute>();
            // The grid's own BrowsableAttribute takes precedence. The System.ComponentModel one
            // counts only when the first is absent.
            if (browsable != null)
            {
                Browsable = browsable.Browsable;
            }
            else if (componentBrowsable != null)
            {
                Browsable = componentBrowsable.Browsable;
            }

            System.ComponentModel.CategoryAttribute category = GetAttribute<System.ComponentModel.CategoryAttribute>();
            if (category != null)
            {
                Category = category.Category;
            }
            // This check comes after CategoryAttribute so that a DisplayAttribute group name
            // overrides it; e.g. Category "Misc" together with GroupName "Layout" ends as
            // "Layout".
            if (display != null && display.GetGroupName() != null)
            {
                Category = display.GetGroupName();
            }

            PropertyBindingAttribute binding = GetAttribute<PropertyBindingAttribute>();
            if (binding != null)
            {
                PropertyBinding = binding.PropertyBinding;
            }

            System.ComponentModel.ReadOnlyAttribute readOnly = GetAttribute<System.ComponentModel.ReadOnlyAttribute>();
            if (readOnly != null)
            {
                ReadOnly = readOnly.IsReadOnly;
            }
        }

        private T GetAttribute<T>()
        {
            PropertyInfo property = PropertyInfo;
            if (property == null)
            {
                return default(T);
            }
            // Inherited attributes count, and only the first match is used when several are
            // returned. For a reference-type T, a miss comes back as null.
            object[] attributes = property.GetCustomAttributes(typeof(T), true);
            if (attributes.Length == 0)
            {
                return default(T);
            }
            return (T)attributes[0];
        }
    }

    /// <summary>
    /// Describes a method of the selected object shown in the property grid.
    /// </summary>
    public class MethodAttribute : MemberAttribute
    {
        private Type[] _parameters;
        private object[] _parameterValues;

        public Type[] Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public object[] ParameterValues
        {
            get { return _parameterValues; }
            set { _parameterValues = value; }
        }

        public MethodInfo MethodInfo
        {
            get
            {
                if (SelectedObject == null)
                {
                    return null;
                }
                // The lookup needs the exact parameter types, which tells overloads apart. With
                // the default empty Parameters array, only a parameterless overload matches.
                return C1PropertyGrid.GetObjectType(SelectedObject).GetMethod(MemberName, Parameters);
            }
        }

        public MethodAttribute()
        {
            Parameters = new Type[0];
        }

        internal MethodAttribute(object selectedObject, MethodInfo method)
            : this()
        {
            if (method != null)
            {
                // MemberName is assigned first and its setter fills DisplayName; then DisplayName
                // is set to the same method name.
                DisplayName = MemberName = method.Name;
                Browsable = true;
                Parameters = method.GetParameters().Select(parameter => parameter.ParameterType).ToArray();
                // One slot per parameter, in the same order as Parameters, each starting as null.
                ParameterValues = new object[Parameters.Length];
                SelectedObject = selectedObject;
            }
        }

        internal override void CopyFrom(MemberAttribute source)
        {
            base.CopyFrom(source);
            MethodAttribute method = source as MethodAttribute;
            if (method != null)
            {
                // The arrays are shared with the source, not duplicated, so values written to
                // ParameterValues through either description show up in both.
                Parameters = method.Parameters;
                ParameterValues = method.ParameterValues;
            }
        }
    }
}
