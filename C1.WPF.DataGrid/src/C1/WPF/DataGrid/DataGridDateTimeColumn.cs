using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using C1.WPF.DateTimeEditors;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a <see cref="DataGridColumn"/> displaying a <see cref="DateTime"/> value. 
    /// </summary>
    public class DataGridDateTimeColumn : DataGridBoundColumn
    {
        /// <summary>
        /// Identifies the DateFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat",
            typeof(C1DatePickerFormat), typeof(DataGridDateTimeColumn), new PropertyMetadata(C1DatePickerFormat.Short));

        /// <summary>
        /// Identifies the TimeFormatProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat",
            typeof(C1TimeEditorFormat), typeof(DataGridDateTimeColumn), new PropertyMetadata(C1TimeEditorFormat.ShortTime));

        /// <summary>
        /// Identifies the CustomDateFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomDateFormatProperty = DependencyProperty.Register("CustomDateFormat",
            typeof(string), typeof(DataGridDateTimeColumn), new PropertyMetadata(""));

        /// <summary>
        /// Identifies the CustomTimeFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomTimeFormatProperty = DependencyProperty.Register("CustomTimeFormat",
            typeof(string), typeof(DataGridDateTimeColumn), new PropertyMetadata(""));

        /// <summary>
        /// Identifies the MinDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate",
            typeof(DateTime), typeof(DataGridDateTimeColumn), new PropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// Identifies the MaxDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate",
            typeof(DateTime), typeof(DataGridDateTimeColumn), new PropertyMetadata(DateTime.MaxValue));

        /// <summary>
        /// Set through Format; when non-blank it wins over every format derived from EditMode and
        /// the custom date and time formats.
        /// </summary>
        private string _fmt;
        private DayOfWeek _firstDayOfWeek;
        /// <summary>
        /// True only once FirstDayOfWeek has been assigned, so editors and filters keep their own
        /// default first day until then.
        /// </summary>
        private bool _setFirstDayOfWeek;

        private DataGridDateTimeColumnEditMode _editMode;

        static DataGridDateTimeColumn()
        {
            // Date and time values are right-aligned by default for this column type only; other
            // columns keep the base default.
            DataGridColumn.HorizontalAlignmentProperty.OverrideMetadata(typeof(DataGridDateTimeColumn), new PropertyMetadata(HorizontalAlignment.Right));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridDateTimeColumn"/> class.
        /// </summary>
        public DataGridDateTimeColumn()
        {
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridDateTimeColumn"/> class with 
        /// the specified <see cref="PropertyInfo"/> object.
        /// </summary>
        /// <param name="property">The property that the column is bound to.</param>
        public DataGridDateTimeColumn(PropertyInfo property) : base(property)
        {
            Init();
        }

        /// <summary>
        /// Shared by both constructors so each starts in DateTime edit mode with the same auto
        /// width.
        /// </summary>
        private void Init()
        {
            _editMode = DataGridDateTimeColumnEditMode.DateTime;
            DefaultAutoWidth = 80;
        }

        #region ** overrides
        /// <summary>
        /// Gets the default value converter to be used to create the binding to the 
        /// column's data properties.
        /// </summary>
        public override IValueConverter DefaultConverter
        {
            get { return new DataGridDateTimeConverter(); }
        }

        /// <summary>
        /// The converter is serialized only when it differs from the binding's own converter or,
        /// without one, is not the default date/time converter.
        /// </summary>
        public override bool ShouldSerializeConverter()
        {
            if (Binding != null && Binding.Converter != null)
            {
                return Converter != Binding.Converter;
            }

            return !(Converter is DataGridDateTimeConverter);
        }
        #endregion

        /// <summary>Specifies how editing is done in cells within the 
        /// <see cref="DataGridDateTimeColumn"/>. For example <see cref="DataGridDateTimeColumnEditMode.Date"/> 
        /// means the cells in the column will only show a date when they are 
        /// in edit mode. However, read mode will use the property 
        /// set by <see cref="Format"/> or <see cref="DataGridColumn.Binding"/>.
        /// </summary>
        public DataGridDateTimeColumnEditMode EditMode 
        { 
            get
            {
                return _editMode;
            }
            set
            {
                if (_editMode != value)
                {
                    _editMode = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Resolution order: explicit Format, then custom formats for the edit mode, then a
        /// standard pattern. For example, DateTime mode with CustomDateFormat "yyyy-MM-dd" and
        /// CustomTimeFormat "HH:mm" gives "yyyy-MM-dd HH:mm"; with neither set it gives "g".
        /// </summary>
        private string GetDefaultFormat()
        {
            // A whitespace-only Format counts as unset, so the derived format is used.
            if (!string.IsNullOrWhiteSpace(_fmt))
            {
                return _fmt;
            }
            switch (_editMode)
            {
                // Custom mode shares the DateTime rule, so the text box column still displays both
                // parts.
                case DataGridDateTimeColumnEditMode.Custom:
                case DataGridDateTimeColumnEditMode.DateTime:
                    if (!string.IsNullOrWhiteSpace(CustomDateFormat) || !string.IsNullOrWhiteSpace(CustomTimeFormat))
                    {
                        if (!string.IsNullOrWhiteSpace(CustomDateFormat))
                        {
                            if (!string.IsNullOrWhiteSpace(CustomTimeFormat))
                            {
                                // Both parts set: date pattern, a single space, then time pattern.
                                return CustomDateFormat + " " + CustomTimeFormat;
                            }
                            return CustomDateFormat;
                        }
                        return CustomTimeFormat;
                    }
                    return "g";
                case DataGridDateTimeColumnEditMode.Date:
                    if (!string.IsNullOrWhiteSpace(CustomDateFormat))
                    {
                        return CustomDateFormat;                            
                    }
                    return "d";
                case DataGridDateTimeColumnEditMode.Time:
                    if (!string.IsNullOrWhiteSpace(CustomTimeFormat))
                    {
                        return CustomTimeFormat;
                    }
                    return "t";
            }
            // Reached only for an edit mode not listed above.
            return "g";
        }

        #region ** properties
        ///<summary>
        /// Gets or sets the composite format of <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/> displaying date value.
        ///</summary>
        public C1DatePickerFormat DateFormat
        {
            get { return (C1DatePickerFormat)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        ///<summary>
        /// Gets or sets the composite format of <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/> displaying time value.
        ///</summary>
        public C1TimeEditorFormat TimeFormat
        {
            get { return (C1TimeEditorFormat)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        ///<summary>
        /// Gets or sets the CustomDateFormat of <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/>.
        ///</summary>
        public string CustomDateFormat
        {
            get { return (string)GetValue(CustomDateFormatProperty); }
            set { SetValue(CustomDateFormatProperty, value); }
        }

        ///<summary>
        /// Gets or sets the CustomTimeFormat of <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/>.
        ///</summary>
        public string CustomTimeFormat
        {
            get { return (string)GetValue(CustomTimeFormatProperty); }
            set { SetValue(CustomTimeFormatProperty, value); }
        }

        ///<summary>
        /// Gets or sets a minimum date for <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/>.
        ///</summary>
        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        ///<summary>
        /// Gets or sets a maximum date for <see cref="C1.WPF.DataGrid.DataGridDateTimeColumn"/>.
        ///</summary>
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        ///<summary>
        /// Gets or sets the first day of the week of the calendar.
        ///</summary>
        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                return _firstDayOfWeek;
            }
            set
            {
                _firstDayOfWeek = value;
                _setFirstDayOfWeek = true;
                // A column not yet added to a grid only stores the value; editors and filters
                // created later read it.
                if (DataGrid != null)
                {
                    DataGrid.Refresh(false, true, true, true, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a composite string that specifies how to format the contents in the column.
        /// </summary>
        public override string Format
        {
            // The getter returns the effective format, so reading Format back may differ from what
            // was assigned.
            get { return GetActualFormat(); }
            set
            {
                _fmt = value;
                Refresh();
            }
        }

        #endregion

        /// <summary>
        /// Gets format of column. Returns the binding's StringFormat if it is set, otherwise the default format of the column.
        /// </summary>
        /// <returns>Format of column.</returns>
        public override string GetActualFormat()
        {
            // A StringFormat set on the binding takes precedence over Format and over every
            // derived format.
            return Binding != null && Binding.StringFormat != null ? Binding.StringFormat : GetDefaultFormat();
        }

        /// <summary>
        /// Retrieves the element that is bound to the column's <see cref="P:C1.WPF.DataGrid.DataGridColumn.Binding" /> property value.
        /// </summary>
        /// <param name="row">The cell to be edited.</param>
        /// <returns>
        /// A new <see cref="T:System.Windows.FrameworkElement" /> that is bound to the column's
        /// <see cref="P:C1.WPF.DataGrid.DataGridColumn.Binding" /> property value.
        /// </returns>
        public override FrameworkElement GetCellEditingContent(DataGridRow row)
        {
            Control ctrl;
            // Custom mode edits raw text bound to the value instead of using a picker.
            if (EditMode == DataGridDateTimeColumnEditMode.Custom)
            {
                var txt = new C1TextBoxBase();
                if (Binding != null)
                {
                    // Each editor gets its own binding copy so it does not share the column's
                    // Binding instance.
                    Binding b = CopyBinding(Binding, null);
                    txt.SetBinding(C1TextBoxBase.C1TextProperty, b);
                }
                ctrl = txt;
            }
            else
            {
                var editor = new C1DateTimePicker();
                // DateTime mode sets nothing here and leaves the picker's own edit mode in place.
                switch (EditMode)
                {
                    case DataGridDateTimeColumnEditMode.Date:
                        editor.EditMode = C1DateTimePickerEditMode.Date;
                        break;
                    case DataGridDateTimeColumnEditMode.Time:
                        editor.EditMode = C1DateTimePickerEditMode.Time;
                        break;
                }
                editor.DateFormat = DateFormat;
                editor.TimeFormat = TimeFormat;
                editor.CustomDateFormat = CustomDateFormat;
                editor.CustomTimeFormat = CustomTimeFormat;
                editor.HorizontalAlignment = HorizontalAlignment;
                editor.AllowNull = AllowNull;
                editor.MaxDate = MaxDate;
                editor.MinDate = MinDate;
                // The picker's first day is overridden only when the column's was set explicitly.
                if (_setFirstDayOfWeek)
                {
                    editor.FirstDayOfWeek = FirstDayOfWeek;
                }
                editor.Padding = new Thickness(0);
                editor.CornerRadius = new CornerRadius(0);
                if (Binding != null)
                {
                    Binding b = CopyBinding(Binding, null);
                    editor.SetBinding(C1DateTimePicker.DateTimeProperty, b);
                }

                // Registered with handledEventsToo so the handler still runs after an inner
                // control has marked Enter as handled.
                editor.AddHandler(UIElement.KeyDownEvent,
                    new KeyEventHandler(EditorKeyDown),
                    true);

                ctrl = editor;
            }

            ctrl.VerticalContentAlignment = VerticalAlignment;

            if (CellEditingContentStyle != null)
            {
                ctrl.Style = CellEditingContentStyle;
            }

            return ctrl;
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Clearing Handled lets Enter from the inner text fields keep bubbling, so it can
                // reach handlers that listen only for unhandled events.
                if (e.OriginalSource is DatePickerTextBox || e.OriginalSource is C1MaskedTextBox)
                {
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// Prepares the cell for editing when the inline editing element is displayed. 
        /// </summary>
        /// <param name="editingElement">The element that will host the editing content.</param>
        /// <returns>
        /// A <see cref="P:System.Windows.UIElement.Dispatcher">Dispatcher</see> on which the editing 
        /// element was created, or null to indicate that the current thread can be used.
        /// </returns>
        public override object PrepareCellForEdit(FrameworkElement editingElement)
        {
            // The returned value is the snapshot CancelCellEdit later gets back as uneditedValue:
            // a nullable DateTime for the picker, a string for the text box.
            var dtEditor = editingElement as C1DateTimePicker;
            if (dtEditor != null)
            {
                return dtEditor.DateTime;
            }
            var editor = editingElement as C1TextBoxBase;
            if (editor != null)
            {
                return editor.Text;
            }
            return null;
        }

        /// <summary>
        /// Stops the editing of a cell.
        /// </summary>
        /// <param name="editingElement">The element that was hosting the editing content.</param>
        /// <param name="uneditedValue">The original value of the cell content.</param>
        public override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            var dtEditor = editingElement as C1DateTimePicker;
            if (dtEditor != null)
            {
                // The cast matches the snapshot type PrepareCellForEdit returned for this editor.
                dtEditor.DateTime = (DateTime?) uneditedValue;
            }
            var editor = editingElement as C1TextBoxBase;
            if (editor != null)
            {
                editor.Text = (string) uneditedValue;
            }
        }

        /// <summary>
        /// Commits the editing of the cell.
        /// </summary>
        /// <param name="editingElement">The editing element.</param>
        public override void EndEdit(FrameworkElement editingElement)
        {
            var dtEditor = editingElement as C1DateTimePicker;
            if (dtEditor != null)
            {
                // Typed text is committed into DateTime before the binding is pushed; reversing
                // the order would write the old value.
                dtEditor.FinalizeEditing();
                BindingExpression be = dtEditor.GetBindingExpression(C1DateTimePicker.DateTimeProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }

            var editor = editingElement as C1TextBoxBase;
            if (editor != null)
            {
                BindingExpression be = editor.GetBindingExpression(C1TextBoxBase.C1TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
        }

        /// <summary>
        /// Starts the editing of a cell in preparation for user modifications.
        /// </summary>
        /// <param name="editingElement">The element that will host the editing content.</param>
        /// <param name="routedEventArgs">The event arguments that might be inspected to take actions 
        /// based on how editing was triggered.</param>
        /// <returns>
        /// True if the cell has successfully entered editing mode; otherwise, false.
        /// </returns>
        public override bool BeginEdit(FrameworkElement editingElement, RoutedEventArgs routedEventArgs)
        {
            // When editing starts from a key press in the text box, the typed key replaces the
            // cell text so the first keystroke is kept.
            if (editingElement is C1TextBoxBase && routedEventArgs is KeyEventArgs)
            {
                string key = KeyboardUtil.GetKeyString((KeyEventArgs)routedEventArgs);
                var editor = editingElement as C1TextBoxBase;
                editor.Text = key;
            }  

            return true;
        }

        #region Filter
        /// <summary>
        /// Returns column filter.
        /// </summary>
        /// <returns>
        /// Column filter.
        /// </returns>
        public override IDataGridFilter GetFilter()
        {
            DataGridFilter filter = new DataGridFilter();
            DataGridDateTimeFilter dataGridDateTimeFilter = new DataGridDateTimeFilter();
            dataGridDateTimeFilter.DateFormat = DateFormat;
            dataGridDateTimeFilter.TimeFormat = TimeFormat;
            if (_setFirstDayOfWeek)
            {
                dataGridDateTimeFilter.FirstDayOfWeek = FirstDayOfWeek;
            }
            // The filter's colors follow the grid's live brushes instead of fixed values.
            dataGridDateTimeFilter.SetBinding(Control.BackgroundProperty, DataGrid, dg => dg.HeaderBackground);
            dataGridDateTimeFilter.SetBinding(Control.ForegroundProperty, DataGrid, dg => dg.HeaderForeground);
            dataGridDateTimeFilter.SetBinding(Control.BorderBrushProperty, DataGrid, dg => dg.BorderBrush);
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.MouseOverBrushProperty, DataGrid, dg => dg.MouseOverBrush);
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.PressedBrushProperty, DataGrid, dg => dg.PressedBrush);
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.SelectedBackgroundProperty, DataGrid, dg => dg.SelectedBackground);
            // Focus uses the grid's selected background; there is no separate focus brush on the
            // grid.
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.FocusBrushProperty, DataGrid, dg => dg.SelectedBackground);
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.InputBackgroundProperty, DataGrid, dg => dg.RowBackground,
                new FuncValueConverter((v) => 
            {
                Brush background = (Brush)v;
                // A transparent row background would leave filter inputs without a visible fill,
                // so white is used instead.
                if (UIElementExtensions.IsTransparentBrush(background))
                {
                    return Brushes.White;
                }
                return background;
            }));
            dataGridDateTimeFilter.SetBinding(DataGridDateTimeFilter.InputForegroundProperty, DataGrid, dg => dg.RowForeground);

            // The filter is time-only only when it filters on a member other than the bound path
            // and the column edits time; otherwise time-only columns filter by full date and time.
            if (Binding != null && ActualFilterMemberPath != Binding.Path.Path && EditMode == DataGridDateTimeColumnEditMode.Time)
            {
                dataGridDateTimeFilter.EditMode = C1DateTimePickerEditMode.Time;
            }
            else
            {
                // Custom and Time modes both map to DateTime here.
                dataGridDateTimeFilter.EditMode = EditMode == DataGridDateTimeColumnEditMode.Date ? C1DateTimePickerEditMode.Date : C1DateTimePickerEditMode.DateTime;
            }
            filter.InnerControl = dataGridDateTimeFilter;
            return filter;
        }
        #endregion
    }
}
