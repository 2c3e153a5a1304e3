using C1.Data;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a <see cref="DataGrid"/> column that can bind auto-generated values to a check boxes
    /// to a enables editing of boolean or three-state values.
    /// </summary>
    public class DataGridCheckBoxColumn : DataGridBoundColumn
    {
        /// <summary>
        /// Identifies the <see cref="CheckedText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedTextProperty = 
            DependencyProperty.Register("CheckedText", typeof(string), typeof(DataGridCheckBoxColumn), new PropertyMetadata("Yes"));
        /// <summary>
        /// Identifies the <see cref="UncheckedText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UncheckedTextProperty =
           DependencyProperty.Register("UncheckedText", typeof(string), typeof(DataGridCheckBoxColumn), new PropertyMetadata("No"));
        /// <summary>
        /// Identifies the <see cref="UndefinedText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UndefinedTextProperty =
           DependencyProperty.Register("UndefinedText", typeof(string), typeof(DataGridCheckBoxColumn), new PropertyMetadata("Undefined"));

        /// <summary>
        /// Initializes a new instance of the DataGridCheckBoxColumn class.
        /// </summary>
        public DataGridCheckBoxColumn()
        {
            // The parameterless and property-based constructors share Construct so both leave the
            // column with EditOnSelection on.
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the DataGridCheckBoxColumn class.
        /// </summary>
        /// <param name="property">The property that this column represents.</param>
        public DataGridCheckBoxColumn(PropertyInfo property)
            : base(property)
        {
            Construct();
        }

        /// <summary>
        /// Selecting a cell already puts it in edit mode, so one click on an editable check box
        /// toggles it through BeginEdit instead of needing a second click.
        /// </summary>
        private void Construct()
        {
            this.EditOnSelection = true;
        }

        static DataGridCheckBoxColumn()
        {
            // Overridden for this column type only, so check boxes sit centred unless a column
            // sets its own alignment.
            DataGridColumn.HorizontalAlignmentProperty.OverrideMetadata(typeof(DataGridCheckBoxColumn),
                new PropertyMetadata(System.Windows.HorizontalAlignment.Center));
        }

        /// <summary>
        /// The default converter to use if none is set explicitly.
        /// </summary>
        public override IValueConverter DefaultConverter
        {
            get
            {
                // A fresh converter on every read, tied to this column so later changes to
                // CheckedText, UncheckedText or UndefinedText are seen at conversion time.
                return new DataGridCheckBoxConverter(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Converter"/> property should be persisted.
        /// </summary>
        public override bool ShouldSerializeConverter()
        {
            // A converter that came from the binding is persisted only when the column's own
            // converter differs from it.
            if (Binding != null && Binding.Converter != null)
            {
                return Converter != Binding.Converter;
            }
            else
            {
                // Without a binding converter, any DataGridCheckBoxConverter is taken as the
                // default and not persisted, even one that was set explicitly.
                return !(Converter is DataGridCheckBoxConverter);
            }
        }

        /// <summary>
        /// Gets or sets the text that is shown when the check box is checked.
        /// </summary>
        public string CheckedText
        {
            get { return (string)GetValue(CheckedTextProperty); }
            set { SetValue(CheckedTextProperty, value); }
        }
        /// <summary>
        /// Gets or sets the text that is shown when the check box is not checked.
        /// </summary>
        public string UncheckedText
        {
            get { return (string)GetValue(UncheckedTextProperty); }
            set { SetValue(UncheckedTextProperty, value); }
        }
        /// <summary>
        /// Gets or sets the text that is shown when the check box is null or undetermined.
        /// </summary>
        public string UndefinedText
        {
            get { return (string)GetValue(UndefinedTextProperty); }
            set { SetValue(UndefinedTextProperty, value); }
        }

        /// <summary>
        /// Returns a key that uniquely identifies the Content type of a DataGridCell.
        /// </summary>
        /// <param name="row">The row that the cell is in.</param>
        /// <returns></returns>
        public override object GetCellContentRecyclingKey(DataGridRow row)
        {
            // Every cell of this column shares one key, so any recycled CheckBox can be reused for
            // any row.
            return typeof(CheckBox);
        }

        /// <summary>
        /// Creates a view-state CheckBox.
        /// </summary>
        /// <param name="row">The row that the cell is in.</param>
        /// <returns>A checkbox.</returns>
        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            CheckBox checkBox = new CheckBox();
            // View-mode check boxes take no clicks; a mouse or touch press reaches the cell, which
            // starts editing and toggles through BeginEdit.
            checkBox.IsHitTestVisible = false;
            // Space, plus and minus keys are ignored on view-mode check boxes,
            // because cells in view mode are not focusable
            checkBox.PreviewKeyDown += (sender, args) =>
            {
                // Both the numeric keypad and main keyboard plus and minus keys are blocked, since
                // CheckBox reacts to either.
                if (args.Key == Key.Space || args.Key == Key.Subtract || args.Key == Key.Add || 
                    args.Key == Key.OemPlus || args.Key == Key.OemMinus)
                {
                    args.Handled = true;
                }
            };
            return checkBox;
        }

        /// <summary>
        /// Binds a CheckBox to the row data item.
        /// </summary>
        /// <param name="cellContent">The cell's content (a CheckBox).</param>
        /// <param name="row">The data item to bind to.</param>
        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            // We know that cellContent is a CheckBox because our CreateCellContent override
            // created it.
            CheckBox checkBox = (CheckBox)cellContent;
            if (this.Binding != null)
            {
                // Copied per cell because Source is set next, and setting it on the shared column
                // binding would tie every cell to one item.
                Binding b = CopyBinding(this.Binding);

                // The source of the binding is the current data object, not the DataGrid.
                b.Source = row.DataItem;

                // Apply the binding to the content.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, b);
            }
   
            checkBox.HorizontalAlignment = this.HorizontalAlignment;
            checkBox.VerticalAlignment = this.VerticalAlignment;

            // Apply the CellContentStyle if one exists.
            if (this.CellContentStyle != null)
            {
                checkBox.Style = this.CellContentStyle;
            }
            else
            {
                // Used only when no style is given, so a CellContentStyle keeps full control of
                // spacing.
                checkBox.Margin = new Thickness(4, 4, 4, 4);            
            }
        }

        /// <summary>
        /// Creates a CheckBox to put in the cell for editing.
        /// </summary>
        /// <param name="row">The row that the cell is in.</param>
        /// <returns>A check box whose IsThreeState property is set depending on the column's AllowNull setting.</returns>
        public override FrameworkElement GetCellEditingContent(DataGridRow row)
        {
            CheckBox checkBox = new CheckBox();
            // Null is reachable by clicking only when the column allows null; a false value keeps
            // the editor two-state.
            checkBox.IsThreeState = this.AllowNull;
            if (this.Binding != null)
            {
                Binding b = CopyBinding(this.Binding);
                // No Source here: the editing element is assumed to inherit the row item as its
                // data context.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, b);
            }

            checkBox.HorizontalAlignment = HorizontalAlignment;
            checkBox.VerticalAlignment = VerticalAlignment;

            if (CellEditingContentStyle != null)
            {
                checkBox.Style = CellEditingContentStyle;
            }
            else
            {
                checkBox.Margin = new Thickness(4, 4, 4, 4);
            }
            return checkBox;
        }

        /// <summary>
        /// Called when a cell goes into editing mode.
        /// </summary>
        /// <param name="editingElement">The cell content, which should be a checkbox (created by the GetCellEditingContent method).</param>
        /// <returns>Returns the check box's IsChecked value.</returns>
        public override object PrepareCellForEdit(FrameworkElement editingElement)
        {
            // The returned value is kept by the grid and passed back to CancelCellEdit to restore
            // the box.
            return ((CheckBox)editingElement).IsChecked;
        }

        /// <summary>
        /// Called when a cell in a DataGridCheckBoxColumn stops editing.
        /// </summary>
        /// <param name="editingElement">The cell content, which should be a checkbox (created by the GetCellEditingContent method).</param>
        /// <param name="uneditedValue">The unedited value (true/false/null) prior to begining the edit.</param>
        public override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            ((CheckBox)editingElement).IsChecked = (bool?)uneditedValue;
        }

        /// <summary>
        /// Toggles three-state or reverses the value of the IsChecked property.
        /// </summary>
        /// <param name="editingElement">The cell content, which should be a checkbox (created by the GetCellEditingContent method).</param>
        /// <param name="routedEventArgs">The event args for the begin edit.</param>
        /// <returns>True if the value was toggled; otherwise false.</returns>
        public override bool BeginEdit(FrameworkElement editingElement, RoutedEventArgs routedEventArgs)
        {
            bool toggleChecked = false;
            TextCompositionEventArgs t = routedEventArgs as TextCompositionEventArgs;
            // The && binds tighter than ||, so this reads as "a typed space, or any mouse button
            // press". Other keys and text start an edit without changing the value.
            if (t != null && t.Text == " " || routedEventArgs is MouseButtonEventArgs)
            {
                toggleChecked = true;
            }
            if (routedEventArgs is TouchEventArgs)
            {
                toggleChecked = true;
            }

            if (toggleChecked)
            {
                CheckBox checkBox = (CheckBox)editingElement;
                // a three-state check box cycles through false, true and null
                if (AllowNull)
                {
                    if (checkBox.IsChecked == null)
                    {
                        checkBox.IsChecked = false;
                    }
                    else if (checkBox.IsChecked == true)
                    {
                        checkBox.IsChecked = null;
                    }
                    else
                    {
                        checkBox.IsChecked = true;
                    }
                }
                else
                {
                    // A null value counts as not checked here, so it becomes true.
                    checkBox.IsChecked = checkBox.IsChecked != true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when a the user finished editing a cell.
        /// </summary>
        /// <param name="editingElement">The cell content created by GetCellEditingContent.</param>
        public override void EndEdit(FrameworkElement editingElement)
        {
            CheckBox checkBox = editingElement as CheckBox;
            if (checkBox != null)
            {
                // The editing binding is assumed not to push on every change; the value reaches
                // the data item only here, so a cancelled edit leaves the source untouched.
                BindingExpression binding = checkBox.GetBindingExpression(ToggleButton.IsCheckedProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
            }
        }
        /// <summary>
        /// Returns a filter that should be used by the DataGridHeaderFilter.
        /// </summary>
        /// <returns>The IDataGridFilter.</returns>
        public override IDataGridFilter GetFilter()
        {
            DataGridFilter df = new DataGridFilter();
            DataGridCheckBoxFilter dgFilter = new DataGridCheckBoxFilter();
            // The header filter matches the column: three states only when the column allows null.
            dgFilter.IsThreeState = this.AllowNull;
            // These brushes follow the grid's header colours and border, so the filter matches
            // header theming at run time.
            dgFilter.SetBinding<C1DataGrid>(CheckBox.BackgroundProperty, DataGrid, dg => dg.HeaderBackground);
            dgFilter.SetBinding<C1DataGrid>(CheckBox.ForegroundProperty, DataGrid, dg => dg.HeaderForeground);
            dgFilter.SetBinding<C1DataGrid>(CheckBox.BorderBrushProperty, DataGrid, dg => dg.BorderBrush);
            df.InnerControl = dgFilter;
            return df;
        }
        /// <summary>
        /// Retrieves the cell's text value to be used when copying to clipboard.
        /// </summary>
        /// <param name="row">DataGridRow to copy the cell text from.</param>
        /// <returns>The text from the column binding.</returns>
        public override string GetCellText(DataGridRow row)
        {
            // A temporary bound check box is built just to read the value through the column's
            // binding and converter, then released below.
            FrameworkElement cellContent = CreateCellContent(row);
            BindCellContent(cellContent, row);
            string text = "";
            if (cellContent is CheckBox)
            {
                CheckBox chk = cellContent as CheckBox;
                // The column's texts are used, so a checked cell copies as "Yes" unless
                // CheckedText was changed.
                text = !chk.IsChecked.HasValue ? UndefinedText : (chk.IsChecked.Value ? CheckedText : UncheckedText);
            }
            // Releasing the binding keeps the temporary check box from holding on to the row item.
            UnbindCellContent(cellContent, row);
            return text;
        }
    }
}
