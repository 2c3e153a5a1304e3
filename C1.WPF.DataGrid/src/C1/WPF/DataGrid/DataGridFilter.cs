using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using C1.WPF.DataGrid.Localization;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// An element of C1DataGrid which implements the filter dialog that the end-user utilizes to filter for display of 
    /// rows within C1DataGrid at runtime.
    /// </summary>
    [TemplatePart(Name = "InnerControlContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "FilterButton", Type = typeof(Button))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    public class DataGridFilter : Control, IDataGridFilter
    {
        /// <summary>
        /// Message for the exception thrown when Clear, Create or Load runs before InnerControl is
        /// set.
        /// </summary>
        private const string innerControlSetError = "InnerControl not set.";
        /// <summary>
        /// Occurs when the filter has been applied to the C1DataGrid.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;
        /// <summary>
        /// The inner control does the real filtering work. This control only hosts it and forwards
        /// the button clicks and the change events.
        /// </summary>
        private IDataGridFilter _innerControl;
        internal bool _isLoaded;
        internal ContentControl _elementInnerControlContainer;
        internal const string InnerControlContainerElementName = "InnerControlContainer";

        internal Button _elementFilterButton;
        internal const string FilterButtonElementName = "FilterButton";

        internal Button _elementClearButton;
        internal const string ClearButtonElementName = "ClearButton";


        /// <summary>
        /// Points the default style key at this type so the theme style and template for
        /// DataGridFilter are picked up.
        /// </summary>
        static DataGridFilter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridFilter), new FrameworkPropertyMetadata(typeof(DataGridFilter)));
        }

        /// <summary>
        /// Gets or sets the custom control, or filter dialog container, that the end-user interacts with to define the filter.
        /// </summary>
        /// <example>The use of this property to set a custom filter dialog is demonstrated in the sample code below.
        /// <code lang="XAML">
        /// &lt;c1:C1DataGrid x:Name="dataGrid" AutoFilter="True"
        ///         HorizontalScrollBarVisibility="Auto"
        ///         VerticalScrollBarVisibility="Auto"
        ///         ClipboardCopyMode="ExcludeHeader">
        ///     &lt;c1:C1DataGrid.FilterTypes>
        ///         &lt;x:Array Type="{x:Type c1:DataGridFilterType}">
        ///             &lt;c1:DataGridFilterType>Close&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>Strings&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>Numbers&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>Dates&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>Bool&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>NullsAndBlanks&lt;/c1:DataGridFilterType>
        ///             &lt;c1:DataGridFilterType>Custom&lt;/c1:DataGridFilterType>
        ///         &lt;/x:Array>
        ///     &lt;/c1:C1DataGrid.FilterTypes>
        /// 
        ///     &lt;c1:C1DataGrid.CustomFilter>
        ///         &lt;c1:DataGridFilter InnerControl="{Binding ElementName=filter}"/>
        ///     &lt;/c1:C1DataGrid.CustomFilter>
        /// &lt;/c1:C1DataGrid&gt;
        ///
        ///
        /// &lt;Grid>
        ///     &lt;Grid.Resources>
        ///         &lt;Style x:Key="CustomFilterButton" TargetType="Button">
        ///             &lt;Setter Property="Width" Value="16"/>
        ///             &lt;Setter Property="Height" Value="16"/>
        ///             &lt;Setter Property="Background" Value="#FF6EA0CF"/>
        ///             &lt;Setter Property="Foreground" Value="#FFFFFFFF"/>
        ///             &lt;Setter Property="BorderBrush" Value="#FF3632FF"/>
        ///             &lt;Setter Property="Template">
        ///                 &lt;Setter.Value>
        ///                     &lt;ControlTemplate TargetType="Button">
        ///                         &lt;Border
        ///                             Background="{TemplateBinding Background}"
        ///                             BorderBrush="{TemplateBinding BorderBrush}"
        ///                             BorderThickness="{TemplateBinding BorderThickness}"
        ///                             Width="{TemplateBinding Width}"
        ///                             Height="{TemplateBinding Height}"
        ///                             Margin="2">
        ///                             &lt;Border.LayoutTransform>
        ///                                 &lt;RotateTransform Angle="-45" />
        ///                             &lt;/Border.LayoutTransform>
        ///                         &lt;/Border>
        ///                     &lt;/ControlTemplate>
        ///                 &lt;/Setter.Value>
        ///             &lt;/Setter>
        ///         &lt;/Style>
        ///
        ///         &lt;Style x:Key="CustomClearButton" TargetType="Button">
        ///             &lt;Setter Property="Width" Value="16"/>
        ///             &lt;Setter Property="Height" Value="16"/>
        ///             &lt;Setter Property="Background" Value="#FF6EA0CF"/>
        ///             &lt;Setter Property="Foreground" Value="#FFFFFFFF"/>
        ///             &lt;Setter Property="BorderBrush" Value="#FF3632FF"/>
        ///             &lt;Setter Property="Template">
        ///                 &lt;Setter.Value>
        ///                     &lt;ControlTemplate TargetType="Button">
        ///                         &lt;Border
        ///                             Background="{TemplateBinding Background}"
        ///                             BorderBrush="{TemplateBinding BorderBrush}"
        ///                             BorderThickness="{TemplateBinding BorderThickness}"
        ///                             Width="{TemplateBinding Width}"
        ///                             Height="{TemplateBinding Height}"
        ///                             Margin="2">
        ///                             &lt;Border.LayoutTransform>
        ///                                 &lt;RotateTransform Angle="-45" />
        ///                             &lt;/Border.LayoutTransform>
        ///                             &lt;Line
        ///                                 Stroke="{TemplateBinding Foreground}"
        ///                                 StrokeThickness="1.5"
        ///                                 Stretch="Fill"
        ///                                 X1="2"
        ///                                 Y1="7"
        ///                                 X2="12"
        ///                                 Y2="7"
        ///                                 SnapsToDevicePixels="True"
        ///                                 StrokeEndLineCap="Round"
        ///                                 StrokeStartLineCap="Round"/>
        ///                         &lt;/Border>
        ///                     &lt;/ControlTemplate>
        ///                 &lt;/Setter.Value>
        ///             &lt;/Setter>
        ///         &lt;/Style>
        ///     &lt;/Grid.Resources>
        /// 
        ///     &lt;Grid.RowDefinitions>
        ///         &lt;RowDefinition Height="*" />
        ///         &lt;RowDefinition Height="Auto" />
        ///     &lt;/Grid.RowDefinitions>
        /// 
        ///     &lt;c1:C1DataGrid x:Name="dataGrid" AutoFilter="True" AllowDrop="True" Grid.Row="0"
        ///         HorizontalScrollBarVisibility="Auto"
        ///         VerticalScrollBarVisibility="Auto"
        ///         ClipboardCopyMode="ExcludeHeader">
        ///         &lt;c1:C1DataGrid.FilterTypes>
        ///             &lt;x:Array Type="{x:Type c1:DataGridFilterType}">
        ///                 &lt;c1:DataGridFilterType>Close&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>Strings&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>Numbers&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>Dates&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>Bool&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>NullsAndBlanks&lt;/c1:DataGridFilterType>
        ///                 &lt;c1:DataGridFilterType>Custom&lt;/c1:DataGridFilterType>
        ///             &lt;/x:Array>
        ///         &lt;/c1:C1DataGrid.FilterTypes>
        ///         &lt;c1:C1DataGrid.CustomFilter>
        ///             &lt;c1:DataGridFilter InnerControl="{Binding ElementName=filter}">
        ///                 &lt;c1:DataGridFilter.Resources>
        ///                     &lt;Style BasedOn="{StaticResource CustomFilterButton}" TargetType="Button" x:Key="{x:Static c1:DataGridFilter.FilterButtonElementName}"/>
        ///                     &lt;Style BasedOn="{StaticResource CustomClearButton}" TargetType="Button" x:Key="{x:Static c1:DataGridFilter.ClearButtonElementName}"/>
        ///                 &lt;/c1:DataGridFilter.Resources>
        ///             &lt;/c1:DataGridFilter>
        ///         &lt;/c1:C1DataGrid.CustomFilter>
        ///     &lt;/c1:C1DataGrid&gt;
        /// &lt;/Grid&gt;
        /// </code>
        /// </example>
        public IDataGridFilter InnerControl
        {
            get
            {
                return _innerControl;
            }
            set
            {
                // A new value is not placed in the container or hooked to events until the
                // template is applied again.
                _innerControl = value;
            }
        }

        /// <summary>
        /// Removes any existing filter on the associated data column in C1DataGrid.
        /// </summary>
        public void Clear()
        {
            // Every public action goes to the inner control, so it must be set first.
            if (InnerControl == null)
            {
                throw new Exception(innerControlSetError);
            }
            InnerControl.Clear();
        }

        /// <summary>
        /// Commences filtering rows in C1DataGrid based on current state of the filter instructions tracked by the 
        /// control, or filter dialog, attached to filter.
        /// </summary>
        public void Create()
        {
            if (InnerControl == null)
            {
                throw new Exception(innerControlSetError);
            }
            InnerControl.Create();
        }

        /// <summary>
        /// Loads the passed filter state into the control, or filter dialog, attached to filter.
        /// </summary>
        /// <param name="filterState">The filter state to load.</param>
        public void Load(DataGridFilterState filterState)
        {
            if (InnerControl == null)
            {
                throw new Exception(innerControlSetError);
            }
            InnerControl.Load(filterState);
        }
        /// <summary>
        /// Initializes a new instance of the C1.WPF.DataGrid.DataGridFilter class.
        /// </summary>
        public DataGridFilter()
        {
        }

        /// <summary>
        /// Detaches the inner control from the old container, so one control is never the content
        /// of two containers when the template changes.
        /// </summary>
        private void clearFilterControl()
        {
            if (_elementInnerControlContainer != null)
            {
                _elementInnerControlContainer.Content = null;
            }
        }

        /// <summary>
        /// Builds the visual tree for the C1.WPF.DataGrid.DataGridFilter control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // This runs before the template parts are looked up again, so it empties the container
            // from the previous template.
            clearFilterControl();

            string error = String.Empty;

            base.OnApplyTemplate();
            // Marked as loaded first and reset below if any required part is missing.
            _isLoaded = true;

            _elementInnerControlContainer = GetTemplateChild<ContentControl>(DataGridFilter.InnerControlContainerElementName, true, ref error);

            _elementFilterButton = GetTemplateChild<Button>(DataGridFilter.FilterButtonElementName, true, ref error);
            _elementClearButton = GetTemplateChild<Button>(DataGridFilter.ClearButtonElementName, true, ref error);

            // Each missing or wrongly typed part adds to the error text, so every fault is
            // reported together in one message.
            if (!string.IsNullOrEmpty(error))
            {
                _isLoaded = false;
                // With no template at all, nothing is thrown and no events are hooked, leaving the
                // control inactive.
                if (this.Template == null)
                {
                    // it's OK to not have a templatel it will be provided by the inheritor
                    return;
                }
                // In design mode a broken template is tolerated so the designer can still render
                // the control.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to DataGridFilter.\nDetails: {0}", error));
                }
            }
            else
                HookupEvents();
        }

        /// <summary>
        /// Looks up a named template part and records an error when a required part is missing or
        /// of the wrong type. Returns null in that case.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool isRequired, ref string error) where T : class 
        {
            var child = GetTemplateChild(childName);
            Debug.WriteLineIf((object)child == null, $"Template does not contain {childName} part!");
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, isRequired, ref error);
            return child as T;
        }

        private static T GetTemplateResource<T>(FrameworkElement templatedParent, string resourceName, bool isRequired, ref string error) where T : class
        {
            var resource = templatedParent.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, isRequired, ref error);
            return resource as T;
        }

        private static Storyboard GetTemplateResource(FrameworkElement templatedParent, string resourceName, bool isRequired, ref string error)
        {
            return GetTemplateResource<Storyboard>(templatedParent, resourceName, isRequired, ref error);
        }

        private void HookupEvents()
        {
            // These handlers are added each time the template is applied. New template parts are
            // new buttons, but the inner control's handler is added again each time.
            _elementFilterButton.Click += new RoutedEventHandler(Button_Click);
            _elementClearButton.Click += new RoutedEventHandler(ClearButton_Click);
            
            // The inner control is placed in the container even when it is null, which empties the
            // container.
            _elementInnerControlContainer.Content = InnerControl;
            if(InnerControl != null)
                InnerControl.FilterChanged += new System.EventHandler<PropertyChangedEventArgs<DataGridFilterState>>(OnInnerControlFilterChanged);
        }

        /// <summary>
        /// Raises this control's FilterChanged with itself as the sender and the inner control's
        /// event data.
        /// </summary>
        private void OnInnerControlFilterChanged(object sender, PropertyChangedEventArgs<DataGridFilterState> e)
        {
            if (FilterChanged != null)
                FilterChanged.Invoke(this, e);
        }

        #region MouseOverBrush
        /// <summary>
        /// Gets or sets the spread mouse over brush, a brush with a gradient defined that can span across all draggable splits so as to always match up between all splits in the C1DataGrid.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)this.GetValue(MouseOverBrushProperty); }
            set { this.SetValue(MouseOverBrushProperty, value); }
        }

        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridFilter), null);
        #endregion

        #region PressedBrush
        /// <summary>
        /// Gets or sets the pressed brush, a brush with a gradient brush defined that can span across all draggable splits so as to always match up between all splits in the C1DataGrid.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)this.GetValue(PressedBrushProperty); }
            set { this.SetValue(PressedBrushProperty, value); }
        }

        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridFilter), null);
        #endregion

        #region FocusBrush
        /// <summary>
        /// Gets or sets the focus brush, a brush with a gradient defined that can span across all draggable splits so as to always match up between all splits in the C1DataGrid.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)this.GetValue(FocusBrushProperty); }
            set { this.SetValue(FocusBrushProperty, value); }
        }

        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridFilter), null);
        #endregion

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Create();
        }
        void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }
    }
}
