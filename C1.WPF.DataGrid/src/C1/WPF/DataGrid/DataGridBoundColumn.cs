using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Binds a column in a <see cref="C1DataGrid"/> to a property specified in a <see cref="Binding"/> object.
    /// </summary>
    public class DataGridBoundColumn : DataGridColumn
    {
        /// <summary>
        /// Null until set by the PropertyInfo constructor or by the caller; most members check for
        /// null before reading it, but GetCellValue and SetCellValue do not.
        /// </summary>
        private Binding _binding;
        private string _format = "";
        /// <summary>
        /// Each column owns its own converter instance. Setting Converter replaces this, and
        /// ResolveConverter falls back to it whenever Binding has no converter of its own.
        /// </summary>
        private IValueConverter _defaultConverter = new DataGridBoundConverter();
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridBoundColumn"/> class.
        /// </summary>
        public DataGridBoundColumn()
        {
            this.Init();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridBoundColumn"/> class.
        /// </summary>
        /// <param name="property">Property descriptor.</param>
        public DataGridBoundColumn(PropertyInfo property)
            : this()
        {
            // Init already ran through this(), so the group converter is resolved a second time.
            // This has no effect because Binding is still null at this point and both calls return
            // DefaultConverter.
            this.Init();
            Binding = new Binding(property.Name);
            Binding.ValidatesOnExceptions = true;
            Binding.ValidatesOnDataErrors = true;
            Binding.UpdateSourceTrigger = UpdateSourceTrigger.Default;
            IsReadOnly = !property.CanWrite;
            Header = property.Name;
            // Sorting is offered only when the underlying type is IComparable. For example, int?
            // is checked as int and passes, while a plain class type that is not comparable fails.
            CanUserSort = typeof(IComparable).IsAssignableFrom(TypeEx.GetNonNullableType(property.PropertyType));
            AllowNull = TypeEx.IsNullableType(property.PropertyType);
            // Attributes are applied last so they override the defaults above. For example,
            // EditableAttribute can make a property with a setter read-only, and ShortName
            // replaces the property-name header.
            this.UpdateFromPropertyAttributes(property);
        }
        private void Init()
        {
            GroupContentConverter = this.ResolveConverter();
        }
        private void UpdateFromPropertyAttributes(PropertyInfo prop)
        {
            DisplayAttribute displayAttribute = GetAttribute<DisplayAttribute>(prop);
            if (displayAttribute != null)
            {
                // Only an explicit false turns filtering off. If the value is unset or true,
                // CanUserFilter is left as it is.
                if (displayAttribute.GetAutoGenerateFilter().HasValue)
                {
                    if (!displayAttribute.GetAutoGenerateFilter().Value)
                        CanUserFilter = false;
                }

                // The null check uses GetGroupName, which may return a localized value, but the
                // raw GroupName is what gets assigned.
                if (!string.IsNullOrEmpty(displayAttribute.GetGroupName())) GroupHeader = displayAttribute.GroupName;

                if (!string.IsNullOrEmpty(displayAttribute.GetShortName())) Header = displayAttribute.GetShortName();
            }

            DisplayFormatAttribute displayFormatAttribute = GetAttribute<DisplayFormatAttribute>(prop);
            if (displayFormatAttribute != null)
            {
                if (!string.IsNullOrEmpty(displayFormatAttribute.DataFormatString))
                    Format = displayFormatAttribute.DataFormatString;
            }

            EditableAttribute editableAttribute = GetAttribute<EditableAttribute>(prop);
            if (editableAttribute != null)
            {
                IsReadOnly = !editableAttribute.AllowEdit;
            }
        }

        /// <summary>
        /// Returns the first matching attribute, including inherited ones. Returns default(T),
        /// which is null for attribute types, when the member is null or carries no such attribute.
        /// </summary>
        private T GetAttribute<T>(MemberInfo attributeProvider)
        {
            if (attributeProvider != null)
            {
                object[] attributes = attributeProvider.GetCustomAttributes(typeof(T), true);
                if (attributes.Length > 0)
                    return (T)attributes[0];
            }

            return default(T);
        }

        /// <summary>
        /// Gets or sets the <see cref="Binding"/> associated with the column in a <see cref="C1DataGrid"/>.
        /// </summary>
        public Binding Binding
        {
            get
            {
                return _binding;
            }
            set
            {
                _binding = value;
            }
        }
        /// <summary>
        /// Gets or sets the name value that is used to reference the column. 
        /// </summary>
        /// <remarks>  
        /// <para>If the Name property is not explicitly set, 
        /// it tries to detect using the <see cref="Binding"/> property.</para> 
        /// </remarks>  
        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(base.Name))
                    return base.Name;
                // A column with no explicit Name takes its binding path as its name, so two
                // columns bound to the same path end up with the same name.
                return BindingPropertyName;
            }
            set
            {
                base.Name = value;
            }
        }
        private string BindingPropertyName
        {
            get
            {
                if (Binding == null || Binding.Path == null || string.IsNullOrEmpty(Binding.Path.Path))
                    return null;
                return Binding.Path.Path;
            }
        }
        /// <summary>
        /// Returns true is the column has valid binding defined and is allowed for editing.
        /// </summary>
        /// <remarks>  
        /// <para>This property could be useful if view is much complex and bindings are defined at child elements of the column.
        /// If binding is defined at the child element, <see cref="GetCellEditingContent(DataGridRow)"/> methods could be overriden and
        /// the corresponding property should be bind to child cell element in the method.</para> 
        /// </remarks>  
        /// <seealso cref="GetCellEditingContent(DataGridRow)"/>
        public override bool IsEditable
        {
            get
            {
                // An XPath binding counts as editable even when it has no Path.
                return this.BindingPropertyName != null || (Binding != null && !string.IsNullOrWhiteSpace(Binding.XPath));
            }
        }
        /// <summary>
        /// Gets the path used for sorting this column in a <see cref="C1DataGrid"/>.
        /// </summary>
        public override string ActualSortMemberPath
        {
            get
            {
                if (!string.IsNullOrEmpty(base.ActualSortMemberPath))
                    return base.ActualSortMemberPath;
                return this.BindingPropertyName;
            }
        }
        /// <summary>
        /// Gets the path used for filtering this column in a <see cref="C1DataGrid"/>.
        /// </summary>
        public override string ActualFilterMemberPath
        {
            get
            {
                if (!string.IsNullOrEmpty(base.ActualFilterMemberPath))
                    return base.ActualFilterMemberPath;
                return this.BindingPropertyName;
            }
        }
        /// <summary>
        /// Gets an <see cref="IValueConverter"/> object applied to the binding to transform the content before it is added to the column cell or header.
        /// </summary>
        /// <remarks>If you write the preceding code in XAML, use "{x:Null}".</remarks>
        public override IValueConverter Converter
        {
            get
            {
                // Binding.Converter takes priority over the value set through this property, so
                // the getter can return something other than what was last set.
                return this.ResolveConverter();
            }
            set
            {
                this.DefaultConverter = value;
                this.OnPropertyChanged("Converter", true);
            }
        }
        /// <summary>
        /// Determines whether the Converter property should be serialized.
        /// </summary>
        /// <returns>
        /// true if the property should be serialized; otherwise, false.
        /// </returns>
        public virtual bool ShouldSerializeConverter()
        {
            if (Binding != null && Binding.Converter != null)
                return this.Converter != Binding.Converter;
            // With no binding converter, the property serializes only when the resolved converter
            // differs from the default. As written, the two are the same whenever
            // Binding.Converter is null.
            return this.Converter != this.DefaultConverter;
        }
        /// <summary>
        /// Gets default <see cref="IValueConverter"/> object applied to the binding to transform the content before it is added to the column cell or header.
        /// </summary>
        public virtual IValueConverter DefaultConverter
        {
            get
            {
                return _defaultConverter;
            }
            private set
            {
                _defaultConverter = value;
            }
        }
        /// <summary>
        /// Gets or sets allows to enter empty values.
        /// </summary>
        public bool AllowNull
        {
            get { return (bool)GetValue(AllowNullProperty); }
            set { this.SetValue(AllowNullProperty, value); }
        }
        /// <summary>
        /// '<see cref="AllowNull"/> Dependency Property.</summary>
        public static readonly DependencyProperty AllowNullProperty =
            DependencyProperty.Register(
                "AllowNull",
                typeof(bool),
                typeof(DataGridBoundColumn),
                new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets text wrapping.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { this.SetValue(TextWrappingProperty, value); }
        }
        /// <summary>
        /// '<see cref="TextWrapping"/> Dependency Property.</summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(DataGridBoundColumn),
                new PropertyMetadata(TextWrapping.NoWrap, OnVisualPropertyPropertyChanged));

        /// <summary>
        /// Gets or sets text trimming.
        /// </summary>
        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { this.SetValue(TextTrimmingProperty, value); }
        }
        /// <summary>
        /// '<see cref="TextTrimming"/> Dependency Property.</summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(
                "TextTrimming",
                typeof(TextTrimming),
                typeof(DataGridBoundColumn),
                new PropertyMetadata(TextTrimming.None, OnVisualPropertyPropertyChanged));

        private static void OnVisualPropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataGridBoundColumn).Refresh();
        }

        #region Cell Content methods
        /// <summary>
        /// Gets an object that associates the element style with the content object when the element arrives in the data virtualization window.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public override object GetCellContentRecyclingKey(DataGridRow row)
        {
            // All cells in this column share one recycling key, because CreateCellContent always
            // produces a TextBlock.
            return typeof(TextBlock);
        }

        /// <summary>
        /// Creates and returns the content for a a read-only cell.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            TextBlock txtBox = new TextBlock();
            // An empty template hides the validation adorner on read-only cells.
            Validation.SetErrorTemplate(txtBox, new ControlTemplate());
            return txtBox;
        }
        /// <summary>
        /// Binds or initializes content for a cell, row details, or row group header.
        /// </summary>
        /// <param name="cellContent"></param>
        /// <param name="row"></param>
        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            if (cellContent is TextBlock)
            {
                TextBlock element = (TextBlock)cellContent;
                element.HorizontalAlignment = this.HorizontalAlignment;
                element.VerticalAlignment = this.VerticalAlignment;
                element.TextWrapping = TextWrapping;
                element.TextTrimming = TextTrimming;
                if (CellContentStyle != null)
                    element.Style = CellContentStyle;
                else
                    element.Margin = new Thickness(4, 4, 4, 4);

                if (Binding != null)
                {
                    Binding binding = CopyBinding(Binding, this.DataGrid != null ? this.DataGrid.Language : null);
                    // An empty string stands in for a null data item so the binding still has a
                    // source and does not fall back to the DataContext.
                    binding.Source = row.DataItem ?? "";
                    // The copy picks TwoWay when the column is editable, but display cells are
                    // always forced to OneWay.
                    binding.Mode = BindingMode.OneWay;
                    element.SetBinding(TextBlock.TextProperty, binding);
                }
                else
                    element.ClearValue(TextBlock.TextProperty);
            }
            else
            {
                cellContent.HorizontalAlignment = this.HorizontalAlignment;
                cellContent.VerticalAlignment = this.VerticalAlignment;
                if (CellContentStyle != null)
                    cellContent.Style = CellContentStyle;
                else
                    cellContent.Margin = new Thickness(4, 4, 4, 4);
            }
        }


        /// <summary>
        /// Clears the value-binding on the provided cellContent element. Called when the cell transitions out of view.
        /// </summary>
        /// <param name="cellContent"></param>
        /// <param name="row"></param>
        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            cellContent.InvalidateMeasure();
        }

        /// <summary>
        /// Creates a cell content for editing.
        /// </summary>
        /// <returns></returns>
        public override FrameworkElement GetCellEditingContent(DataGridRow row)
        {
            // This column type supplies no editor of its own. The documentation for IsEditable
            // points to overriding this method in subclasses.
            return null;
        }
        /// <summary>
        /// Prepares a column editing element for display.
        /// </summary>
        /// <param name="editingElement"></param>
        /// <returns></returns>
        public override object PrepareCellForEdit(FrameworkElement editingElement)
        {
            return null;
        }
        /// <summary>
        /// Returns a column editing element to its uneditedValue state.
        /// </summary>
        /// <param name="editingElement"></param>
        /// <param name="uneditedValue"></param>
        public override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
        }

        /// <summary>
        /// Prepares the cell for editing.
        /// </summary>
        /// <returns></returns>
        public override bool BeginEdit(FrameworkElement editingElement, RoutedEventArgs routedEventArgs)
        {
            // No editor is created here, so the return value only reports whether editing is
            // allowed.
            return ActualIsEditable;
        }

        /// <summary>
        /// Is executed on end edit row in grid
        /// </summary>
        /// <param name="editingElement"></param>
        public override void EndEdit(FrameworkElement editingElement)
        {
        }
        #endregion //Cell Content methods
        #region Group methods
        /// <summary>
        /// Creates and returns a <see cref="FrameworkElement"/> to be used when displaying the GroupContent.
        /// </summary>
        /// <returns></returns>
        public override FrameworkElement CreateGroupContent()
        {
            TextBlock txtBlock = new TextBlock();
            txtBlock.TextTrimming = TextTrimming.WordEllipsis;
            txtBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // The binding has no path, so the group row's data item itself is converted. The
            // format and culture are captured when the element is created, so later changes to
            // Format or to the grid language are not reflected.
            txtBlock.SetBinding(TextBlock.TextProperty, new Binding() { TargetNullValue = "", Converter = this.GroupContentConverter, ConverterParameter = GetActualFormat(), ConverterCulture = GetActualCulture() });
            if (GroupContentStyle != null)
                txtBlock.Style = GroupContentStyle;
            else
                txtBlock.Margin = new Thickness(4);
            return txtBlock;
        }
        #endregion //Group methods
        /// <summary>
        /// Gets bounded cell value.
        /// </summary>
        /// <param name="Row"></param>
        /// <returns></returns>
        public override object GetCellValue(DataGridRow Row)
        {
            // Reads through the binding path. A column without a binding path (for example an
            // XPath-only binding) yields null.
            if (Binding == null || Binding.Path == null)
                return null;
            return Row.DataItem.GetPropertyValue<object>(Binding.Path.Path);
        }
        /// <summary>
        /// Sets bounded cell value.
        /// </summary>
        /// <param name="Row"></param>
        /// <param name="value"></param>
        public override void SetCellValue(DataGridRow Row, object value)
        {
            // Writes through the resolved converter, format and culture. This is the same
            // converter chain used for display, so values can round-trip.
            if (Binding == null || Binding.Path == null)
                return;
            Row.DataItem.SetPropertyValue<object>(Binding.Path.Path, value, this.ResolveConverter(), Format, this.GetActualCulture());
        }

        /// <summary>
        /// Gets the text to describe particular group.
        /// </summary>
        /// <param name="groupRow">Group row.</param>
        /// <returns>Text that describe group.</returns>
        public override string GetGroupText(DataGridGroupRow groupRow)
        {
            if (this.GroupContentConverter != null)
                return this.GroupContentConverter.Convert(groupRow.DataItem, typeof(string), GetActualFormat(), GetActualCulture()) as string;
            return base.GetGroupText(groupRow);
        }
        #region Binding methods
        /// <summary>
        /// Creates a binding with property values of a parent binding.
        /// </summary>
        /// <param name="binding"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        protected internal Binding CopyBinding(Binding binding, XmlLanguage lang = null)
        {
            Binding b;
            // A binding with no path binds to the whole source object.
            if (binding.Path == null)
                b = new Binding();
            else
                b = new Binding(binding.Path.Path);            
            if (ActualIsEditable)
                b.Mode = BindingMode.TwoWay;
            else
                b.Mode = BindingMode.OneWay;
            // Each setting on the parent binding wins; column-level values fill in only the gaps.
            // For example, a binding with StringFormat "N2" overrides Format.
            b.Converter = binding.Converter ?? this.ResolveConverter(); 
            b.ConverterCulture = binding.ConverterCulture ?? DataGridColumn.GetCulture(lang);
            // The format is passed both as the converter parameter and as StringFormat. The
            // default converter applies the parameter when the target is a string.
            b.ConverterParameter = binding.ConverterParameter ?? GetActualFormat();
            b.StringFormat = binding.StringFormat ?? GetActualFormat();
            b.NotifyOnValidationError = binding.NotifyOnValidationError;
            if (binding.Source != null)
                b.Source = binding.Source;
            b.ValidatesOnExceptions = binding.ValidatesOnExceptions;
            b.ValidatesOnDataErrors = binding.ValidatesOnDataErrors;
            b.XPath = binding.XPath;
            b.UpdateSourceTrigger = binding.UpdateSourceTrigger;
            b.NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated;
            b.NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated;
            
            // The rules are shared by reference, not cloned, so any state inside them is shared
            // with the parent binding.
            foreach (ValidationRule r in binding.ValidationRules)
                b.ValidationRules.Add(r);

            return b;
        }

        /// <summary>
        /// Gets or sets format string.
        /// </summary>
        public override string Format
        {
            // Returns Binding.StringFormat when one is set, so reading Format back can differ from
            // what was just assigned.
            get { return GetActualFormat(); }
            set
            {
                _format = value;
                this.OnPropertyChanged("Format", true);
            }
        }

        /// <summary>
        /// Gets actual Format.
        /// </summary>
        /// <returns></returns>
        public virtual string GetActualFormat()
        {
            // The binding's StringFormat takes priority; _format starts as an empty string rather
            // than null.
            if (Binding == null || Binding.StringFormat == null)
                return _format;
            return Binding.StringFormat;
        }

        internal virtual IValueConverter ResolveConverter()
        {
            if (Binding == null || Binding.Converter == null)
                return DefaultConverter;
            return Binding.Converter;
        }

        /// <summary>
        /// Gets actual Culture.
        /// </summary>
        /// <returns></returns>
        public virtual CultureInfo GetActualCulture()
        {
            if (Binding == null || Binding.ConverterCulture == null)
                return DataGridColumn.GetCulture(this.DataGrid != null ? this.DataGrid.Language : null);
            return Binding.ConverterCulture;
        }
        #endregion //Binding methods
    }
}
