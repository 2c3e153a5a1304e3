using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using C1.Util.Licensing;

namespace C1.WPF
{
    /// <summary>
    /// C1ItemsControl is a simple alternate implementation of <see cref="ItemsControl"/> that is lightweight.
    /// </summary>
    [LicenseProvider]
    [StyleTypedProperty(Property = "ItemStyle", StyleTargetType = typeof(ContentControl))]
	public class C1ItemsControl : ItemsControl
    {

        /// <summary>
        /// Identifies the <see cref="C1ItemsControl.ItemStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof(Style), typeof(C1ItemsControl), null);

        /// <summary>
        /// Identifies the <see cref="C1ItemsControl.ItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(C1ItemsControl), null);

        static C1ItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ItemsControl), new FrameworkPropertyMetadata(typeof(C1ItemsControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ItemsControl"/> class.
        /// </summary>
        public C1ItemsControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1ItemsControl), this);

        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var presenter = new ContentControl();

            // The container style is bound, not copied, so a later change to ItemStyle reaches
            // containers already created.
            presenter.SetBinding(ContentControl.StyleProperty, new Binding().From(this, x => x.ItemStyle));

            return presenter;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Containers are always ContentControl, because GetContainerForItemOverride makes no
            // other type; an item that is its own container is left untouched.
            if (element != item)
            {
                var presenter = element as ContentControl;
                // The selector, when set, wins over ItemTemplate, even when it returns null.
                var template = ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(item, element) : ItemTemplate;

                presenter.ContentTemplate = template;
                presenter.Content = item;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Content and template are cleared so a recycled container does not keep the old item
            // or template.
            if (element != item)
            {
                (element as ContentControl).ContentTemplate = null;
                (element as ContentControl).Content = null;
            }
        }

        /// <summary>
        /// Gets or sets the style of the item.
        /// </summary>
        /// <value>The style.</value>
        public Style ItemStyle
        {
            get
            {
                return (Style)GetValue(ItemStyleProperty);
            }
            set
            {
                SetValue(ItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data template.
        /// </summary>
        /// <value>The data template.</value>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }
	}
}
