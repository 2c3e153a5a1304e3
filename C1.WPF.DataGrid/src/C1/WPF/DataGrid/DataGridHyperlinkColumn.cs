/*
 * Defines a read-only grid column whose cells are hyperlink buttons, plus a converter that turns
 * bound strings into Uri values. A single copied binding per cell feeds both the button's target
 * address and its displayed content, and an optional ContentTemplate can replace that content with
 * the whole row item. Cell buttons are recycled: BindCellContent sets values and hooks Click, and
 * UnbindCellContent clears the same values and unhooks, so a reused button carries nothing over
 * from its previous row. Filtering uses a text filter styled from the grid's brushes.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Documents;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a column that hosts hyperlinks in its cells.
    /// </summary>
    public class DataGridHyperlinkColumn : DataGridBoundColumn
    {
        #region fields
        /// <summary>
        /// Applied in BindCellContent with the whole row item as the button content, replacing the
        /// text taken from the binding.
        /// </summary>
        private DataTemplate _contentTemplate;
        private string _targetName;
        #endregion fields

        #region ctor

        /// <summary>
        /// Initializes a new instance of the DataGridHyperlinkColumn class.
        /// </summary>
        public DataGridHyperlinkColumn() : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the DataGridHyperlinkColumn class.
        /// </summary>
        /// <param name="property"></param>
        public DataGridHyperlinkColumn(PropertyInfo property) : base(property)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Shared by both constructors so either way of creating the column gets the same
            // defaults.
            DefaultAutoWidth = 150;
            // Copied onto each cell button in BindCellContent whenever it is not null.
            TargetName = "_blank";
        }
        #endregion ctor

        #region overrides
        /// <summary>
        /// Cells of this column never enter edit mode.
        /// </summary>
        public override bool IsEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the DataTemplate used to display the new content of the cell
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return _contentTemplate; }
            set { _contentTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the text the the HyperlinkButton appends to the handle of a new browser window.
        /// </summary>
        public string TargetName
        {
            get { return _targetName; }
            set { _targetName = value; }
        }

        /// <summary>
        /// Builds a new converter on each read; it maps bound strings to Uri values for the
        /// NavigateUri target.
        /// </summary>
        public override IValueConverter DefaultConverter
        {
            get
            {
                return new DataGridUriConverter();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// The Event fired when any Hyperlink is clicked in this column.
        /// </summary>
        public event EventHandler<DataGridRowEventArgs> Click;
        #endregion Events

        #region Cell Content Template
        /// <summary>
        /// Every cell holds the same button type, so all cells share one key and any recycled
        /// button can serve any row.
        /// </summary>
        public override object GetCellContentRecyclingKey(DataGridRow row)
        {
            return typeof(C1HyperlinkButton);
        }

        public override FrameworkElement CreateCellContent(DataGridRow row)
        {
            return new C1HyperlinkButton();
        }

        public override void BindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            C1HyperlinkButton hyperlink = (C1HyperlinkButton)cellContent;

            if (DesignerProperties.GetIsInDesignMode(hyperlink))
            {
                hyperlink.Content = "docs.gridsuite.example/controls";
                hyperlink.NavigateUri = new Uri("https://docs.gridsuite.example/controls");
            }
            else
            {
                if (Binding != null)
                {
                    // The binding is copied so each cell can set Source to its own row item
                    // without changing the column's shared binding.
                    Binding binding = CopyBinding(Binding, null);
                    binding.Source = row.DataItem;
                    hyperlink.SetBinding(C1HyperlinkButton.NavigateUriProperty, binding);
                    hyperlink.SetBinding(C1HyperlinkButton.ContentProperty, binding);
                }
                // Runs after the binding is set, so the row item placed here overwrites the bound
                // content while NavigateUri stays bound.
                if (ContentTemplate != null)
                {
                    hyperlink.Content = row.DataItem;
                    hyperlink.ContentTemplate = ContentTemplate;
                }
            }

            hyperlink.HorizontalAlignment = this.HorizontalAlignment;
            hyperlink.VerticalAlignment = this.VerticalAlignment;

            if (TargetName != null)
            {
                hyperlink.TargetName = TargetName;
            }
            // A supplied style takes over the button's look; otherwise only a 4-pixel margin is
            // set.
            if (CellContentStyle != null)
            {
                hyperlink.Style = CellContentStyle;
            }
            else
            {
                hyperlink.Margin = new Thickness(4);
            }

            // Hooked on every bind and removed in UnbindCellContent; without that pairing a
            // recycled button would raise Click once per earlier bind.
            hyperlink.Click += new RoutedEventHandler(OnButtonClick);
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                // The row is found by walking up to the enclosing cell presenter, because the
                // button itself keeps no reference to its row.
                DataGridRow row = (sender as C1HyperlinkButton).FindParent<DataGridCellPresenter>().Row;
                Click(sender, new DataGridRowEventArgs(row));
            }
        }

        public override void UnbindCellContent(FrameworkElement cellContent, DataGridRow row)
        {
            base.UnbindCellContent(cellContent, row);

            C1HyperlinkButton hyperlink = (C1HyperlinkButton)cellContent;
            hyperlink.ClearValue(C1HyperlinkButton.ContentProperty);
            hyperlink.ClearValue(C1HyperlinkButton.ContentTemplateProperty);
            hyperlink.ClearValue(C1HyperlinkButton.TargetNameProperty);
            hyperlink.ClearValue(C1HyperlinkButton.NavigateUriProperty);
            hyperlink.ClearValue(C1HyperlinkButton.StyleProperty);
            hyperlink.ClearValue(C1HyperlinkButton.MarginProperty);

            // A new delegate to the same instance method compares equal to the one added in
            // BindCellContent, so this removes it.
            hyperlink.Click -= new RoutedEventHandler(OnButtonClick);
        }
        #endregion

        #region Filtering
        /// <summary>
        /// Creates a new filter on each call with its brushes bound to the grid; a transparent row
        /// background is replaced by white for the input area so the text box stays visible.
        /// </summary>
        public override IDataGridFilter GetFilter()
        {
            DataGridFilter dgFilter = new DataGridFilter();
            DataGridTextFilter filter = new DataGridTextFilter();
            filter.SetBinding(DataGridTextFilter.BackgroundProperty, this.DataGrid, dg => dg.HeaderBackground);
            filter.SetBinding(DataGridTextFilter.ForegroundProperty, this.DataGrid, dg => dg.HeaderForeground);
            filter.SetBinding(DataGridTextFilter.BorderBrushProperty, this.DataGrid, dg => dg.BorderBrush);
            filter.SetBinding(DataGridTextFilter.MouseOverBrushProperty, this.DataGrid, dg => dg.MouseOverBrush);
            filter.SetBinding(DataGridTextFilter.PressedBrushProperty, this.DataGrid, dg => dg.PressedBrush);
            filter.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, this.DataGrid, dg => dg.SelectedBackground);
            filter.SetBinding(DataGridTextFilter.FocusBrushProperty, this.DataGrid, dg => dg.SelectedBackground);
            filter.SetBinding(DataGridTextFilter.InputBackgroundProperty, this.DataGrid, dg => dg.RowBackground, new FuncValueConverter(
                x =>
                {
                    return UIElementExtensions.IsTransparentBrush((Brush)x) ? Brushes.White : x;
                }));
            filter.SetBinding(DataGridTextFilter.InputForegroundProperty, this.DataGrid, dg => dg.RowForeground);
            dgFilter.InnerControl = filter;
            return dgFilter;
        }
        #endregion

        #region Auto width
        /// <summary>
        /// Builds, binds and then unbinds a temporary cell to read its text for auto width. Content
        /// that is a string is returned as is; with a ContentTemplate, text is returned only when
        /// the template's root is a TextBlock, otherwise the result is empty.
        /// </summary>
        public override string GetCellText(DataGridRow row)
        {
            FrameworkElement c = CreateCellContent(row);
            BindCellContent(c, row);

            string text = "";
            object cn = ((C1HyperlinkButton)c).Content;
            if (ContentTemplate != null)
            {
                var ct = ContentTemplate.LoadContent() as FrameworkElement;
                if (ct != null)
                {
                    ct.DataContext = row; 
                    cn = ct;
                }
            }
            if (cn is string)
            {
                text = cn as string;
            }
            else if (cn is System.Windows.Controls.TextBlock)
            {
                text = (cn as TextBlock).Text;
            }
            UnbindCellContent(c, row);
            return text;
        }
        #endregion
    }

    /// <summary>
    /// Provides a binding converter from String to Uri.
    /// </summary>
    public class DataGridUriConverter : IValueConverter
    {
        /// <summary>
        /// A non-empty string becomes a Uri when the target type is named Uri; UriBuilder adds the
        /// http scheme if the string has none. A string that fails to parse is returned unchanged,
        /// a Uri becomes its string form when a String is wanted, and every other value passes
        /// through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && targetType.Name == "Uri")
            {
                string s = value as string;
                if (!string.IsNullOrEmpty(s))
                {
                    try
                    {
                        return new UriBuilder(s).Uri;
                    }
                    catch { }
                }
            }
            if (value is Uri && targetType.Name == "String")
            {
                return (value as Uri).ToString();
            }
            return value;
        }

        /// <summary>
        /// No reverse mapping; the value is returned as received.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
