using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
    public partial class C1TabControl
    {

        #region ShowTabsProperty
        /// <summary>
        /// Computed by UpdateTabVisibilityAndButtonState; the template reads it to show or hide the
        /// strip.
        /// </summary>
        internal static readonly DependencyProperty ShowTabsProperty = DependencyProperty.Register("ShowTabs", typeof(bool), typeof(C1TabControl), new PropertyMetadata(true));

        internal bool ShowTabs
        {
            get { return (bool)GetValue(ShowTabsProperty); }
            set { SetValue(ShowTabsProperty, value); }
        }
        #endregion ShowTabsProperty

        #region ShowSingleTabProperty

        /// <summary>
        /// Identifies the <see cref="ShowSingleTab"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowSingleTabProperty = DependencyProperty.Register("ShowSingleTab", typeof(bool), typeof(C1TabControl), new PropertyMetadata(true, new PropertyChangedCallback(OnShowSingleTabPropertyChanged)));

        /// <summary>
        /// Gets or sets a value determining whether the TabStrip area is shown when there is one or fewer Items.
        /// The default is true.
        /// </summary>
        public bool ShowSingleTab
        {
            get { return (bool)GetValue(ShowSingleTabProperty); }
            set { SetValue(ShowSingleTabProperty, value); }
        }

        /// <summary>
        /// Recomputes ShowTabs for the new setting.
        /// </summary>
        private static void OnShowSingleTabPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            bool oldValue = (bool)e.OldValue;
            ctrl.OnShowSingleTabChanged(oldValue);
        }
        #endregion ShowSingleTabProperty

        #region TabStripPlacementProperty

        /// <summary>
        /// Identifies the <see cref="TabStripPlacement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabControl), new PropertyMetadata(Dock.Bottom, new PropertyChangedCallback(OnTabStripPlacementPropertyChanged)));

        /// <summary>
        /// Gets or sets the location of the tab strip on the tab control.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public Dock TabStripPlacement
        {
            get { return (Dock)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }

        /// <summary>
        /// Switches the placement visual state on the control and on every tab.
        /// </summary>
        private static void OnTabStripPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            Dock oldValue = (Dock)e.OldValue;
            ctrl.OnTabStripPlacementChanged(oldValue);
        }
        #endregion TabStripPlacementProperty

        #region TabStripOverlapProperty

        /// <summary>
        /// Identifies the <see cref="TabStripOverlap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripOverlapProperty = DependencyProperty.Register("TabStripOverlap", typeof(int), typeof(C1TabControl), new PropertyMetadata(2));

        /// <summary>
        /// Gets or sets the number of pixels that each tab header will overlap from left to right.
        /// </summary>
        public int TabStripOverlap
        {
            get { return (int)GetValue(TabStripOverlapProperty); }
            set { SetValue(TabStripOverlapProperty, value); }
        }
        #endregion TabStripOverlapProperty

        #region TabStripOverlapDirectionProperty

        /// <summary>
        /// Identifies the <see cref="TabStripOverlapDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripOverlapDirectionProperty = DependencyProperty.Register("TabStripOverlapDirection", typeof(C1TabPanelOverlapDirection), typeof(C1TabControl), new PropertyMetadata(C1TabPanelOverlapDirection.Right));

        /// <summary>
        /// Gets or sets the direction that the tab header will overlap from left to right. Right is default.
        /// </summary>
		public C1TabPanelOverlapDirection TabStripOverlapDirection
        {
            get { return (C1TabPanelOverlapDirection)GetValue(TabStripOverlapDirectionProperty); }
            set { SetValue(TabStripOverlapDirectionProperty, value); }
        }
        #endregion TabStripOverlapDirectionProperty

        #region TabItemShapeProperty

        /// <summary>
        /// Identifies the <see cref="TabItemShape"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabItemShapeProperty = DependencyProperty.Register("TabItemShape", typeof(C1TabItemShape), typeof(C1TabControl), new PropertyMetadata(C1TabItemShape.Rectangle, new PropertyChangedCallback(OnTabItemShapePropertyChanged)));

        /// <summary>
        /// Gets or sets the shape of the TabItem.
        /// </summary>
        /// <value>
        /// The tab item shape.
        /// </value>
        public C1TabItemShape TabItemShape
        {
            get { return (C1TabItemShape)GetValue(TabItemShapeProperty); }
            set { SetValue(TabItemShapeProperty, value); }
        }

        /// <summary>
        /// Switches the shape visual state with transitions.
        /// </summary>
        private static void OnTabItemShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            C1TabItemShape oldValue = (C1TabItemShape)e.OldValue;
            ctrl.OnTabItemShapeChanged(oldValue);
            ctrl.ChangeVisualStateShape(true);
        }
        #endregion TabItemShapeProperty

        #region TabItemCloseProperty

        /// <summary>
        /// Identifies the <see cref="TabItemClose"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabItemCloseProperty = DependencyProperty.Register("TabItemClose", typeof(C1TabItemCloseOptions), typeof(C1TabControl), new PropertyMetadata(C1TabItemCloseOptions.None, new PropertyChangedCallback(OnTabItemClosePropertyChanged)));

        /// <summary>
        /// Gets or sets the C1TabItemCloseOptions.
        /// </summary>
        public C1TabItemCloseOptions TabItemClose
        {
            get { return (C1TabItemCloseOptions)GetValue(TabItemCloseProperty); }
            set { SetValue(TabItemCloseProperty, value); }
        }

        /// <summary>
        /// Refreshes the global and per-tab close buttons.
        /// </summary>
        private static void OnTabItemClosePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            C1TabItemCloseOptions oldValue = (C1TabItemCloseOptions)e.OldValue;
            ctrl.OnTabItemCloseChanged(oldValue);
        }
        #endregion TabItemCloseProperty

        #region ItemContainerStyleProperty

        /// <summary>
        /// Identifies the <see cref="ItemContainerStyle"/> dependency property.
        /// </summary>
        public new static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(C1TabControl), new PropertyMetadata(new PropertyChangedCallback(OnItemContainerStylePropertyChanged)));

        /// <summary>
        /// Gets or sets the item container style.
        /// </summary>
        public new Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        private static void OnItemContainerStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            Style oldValue = (Style)e.OldValue;
            ctrl.OnItemContainerStyleChanged(oldValue);
        }
        #endregion ItemContainerStyleProperty

        #region TabStripMenuVisibilityProperty

        /// <summary>
        /// Identifies the <see cref="TabStripMenuVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripMenuVisibilityProperty = DependencyProperty.Register("TabStripMenuVisibility", typeof(Visibility), typeof(C1TabControl), new PropertyMetadata(Visibility.Collapsed, new PropertyChangedCallback(OnTabStripMenuVisibilityPropertyChanged)));

        /// <summary>
        /// Gets or sets the visibility of the drop-down menu which lists the current tabs.
        /// </summary>
        public Visibility TabStripMenuVisibility
        {
            get { return (Visibility)GetValue(TabStripMenuVisibilityProperty); }
            set { SetValue(TabStripMenuVisibilityProperty, value); }
        }

        private static void OnTabStripMenuVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            Visibility oldValue = (Visibility)e.OldValue;
            ctrl.OnTabStripMenuVisibilityChanged(oldValue);
        }
        #endregion TabStripMenuVisibilityProperty

        #region CanUserReorderProperty

        /// <summary>
        /// Identifies the <see cref="CanUserReorder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanUserReorderProperty = DependencyProperty.Register("CanUserReorder", typeof(bool), typeof(C1TabControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the user can reorder the tabs within the <see cref="C1TabControl"/>.
        /// </summary>
        public bool CanUserReorder
        {
            get { return (bool)GetValue(CanUserReorderProperty); }
            set { SetValue(CanUserReorderProperty, value); }
        }
        #endregion CanUserReorderProperty

        #region UpdateSourceCollectionProperty

        /// <summary>
        /// Identifies the <see cref="UpdateSourceCollection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UpdateSourceCollectionProperty = DependencyProperty.Register("UpdateSourceCollection", typeof(bool), typeof(C1TabControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1TabControl"/>  should update the source collection when reordering or closing occurs.
        /// </summary>
        public bool UpdateSourceCollection
        {
            get { return (bool)GetValue(UpdateSourceCollectionProperty); }
            set { SetValue(UpdateSourceCollectionProperty, value); }
        }
        #endregion UpdateSourceCollectionProperty

        #region TabStripHorizontalAlignmentProperty

        /// <summary>
        /// Identifies the <see cref="TabStripHorizontalAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripHorizontalAlignmentProperty = DependencyProperty.Register("TabStripHorizontalAlignment", typeof(HorizontalAlignment), typeof(C1TabControl), new PropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Gets or sets TabStrip's horizontal alignment
        /// </summary>
        public HorizontalAlignment TabStripHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TabStripHorizontalAlignmentProperty); }
            set { SetValue(TabStripHorizontalAlignmentProperty, value); }
        }
        #endregion TabStripHorizontalAlignmentProperty

        #region TabStripVerticalAlignmentProperty

        /// <summary>
        /// Identifies the <see cref="TabStripVerticalAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripVerticalAlignmentProperty = DependencyProperty.Register("TabStripVerticalAlignment", typeof(VerticalAlignment), typeof(C1TabControl), new PropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Gets or sets TabStrip's vertical alignment
        /// </summary>
        public VerticalAlignment TabStripVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TabStripVerticalAlignmentProperty); }
            set { SetValue(TabStripVerticalAlignmentProperty, value); }
        }
        #endregion TabStripVerticalAlignmentProperty

        #region ContentTemplateProperty
        /// <summary>
        /// Identifies the <see cref="ContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the content data template to apply.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
        #endregion ContentTemplateProperty

        #region UnselectedContentModeProperty
        /// <summary>
        /// Identifies the <see cref="UnselectedContentMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnselectedContentModeProperty = DependencyProperty.Register("UnselectedContentMode", typeof(UnselectedContentMode), typeof(C1TabControl), new PropertyMetadata(UnselectedContentMode.Default));

        /// <summary>
        /// Gets or sets how the unselected contents should be managed.
        /// </summary>
        public UnselectedContentMode UnselectedContentMode
        {
            get { return (UnselectedContentMode)GetValue(UnselectedContentModeProperty); }
            set { SetValue(UnselectedContentModeProperty, value); }
        }
        #endregion UnselectedContentModeProperty

        #region IsMouseOverChanged
        /// <summary>
        /// Raised from OnPropertyChanged only while _allowChangeEvents is true.
        /// </summary>
        private EventHandler<PropertyChangedEventArgs<bool>> _isMouseOverChanged;
        /// <summary>
        /// Occurs when the <see cref="P:System.Windows.UIElement.IsMouseOver" /> property has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
        {
            add { _isMouseOverChanged += value; }
            remove { _isMouseOverChanged -= value; }
        }
        #endregion IsMouseOverChanged

        #region ForceMouseOverProperty
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1TabControl), new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

        /// <summary>
        /// Gets or sets a value indicating whether the MouseOver visual state should be forced
        /// without changing the IsMouseOver property.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        /// <summary>
        /// Re-evaluates the common visual state so the forced hover look shows or clears at once.
        /// </summary>
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl ctrl = d as C1TabControl;
            ctrl.ChangeVisualStateCommon(true);
        }
        #endregion ForceMouseOverProperty
        #region MouseOverBrushProperty
        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the brush to use when the C1TabItem MouseOver event is triggered. 
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        #endregion MouseOverBrushProperty
        #region PressedBrushProperty
        /// <summary>
        /// Identifies the <see cref="PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the brush to use when a C1TabItem is pressed. 
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
        #endregion PressedBrushProperty
        #region SelectedBackgroundProperty
        /// <summary>
        /// Identifies the <see cref="SelectedBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the brush to use when a C1TabItem is selected. 
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }
        #endregion SelectedBackgroundProperty
        #region TabStripBackgroundProperty
        /// <summary>
        /// Identifies the <see cref="TabStripBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripBackgroundProperty = DependencyProperty.Register("TabStripBackground", typeof(Brush), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the background brush to use for the TabStrip. 
        /// </summary>
        public Brush TabStripBackground
        {
            get { return (Brush)GetValue(TabStripBackgroundProperty); }
            set { SetValue(TabStripBackgroundProperty, value); }
        }
        #endregion TabStripBackgroundProperty
        #region TabStripForegroundProperty
        /// <summary>
        /// Identifies the <see cref="TabStripForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TabStripForegroundProperty = DependencyProperty.Register("TabStripForeground", typeof(Brush), typeof(C1TabControl), null);

        /// <summary>
        /// Gets or sets the foreground brush to use for the TabStrip. 
        /// </summary>
        public Brush TabStripForeground
        {
            get { return (Brush)GetValue(TabStripForegroundProperty); }
            set { SetValue(TabStripForegroundProperty, value); }
        }
        #endregion TabStripForegroundProperty
    }
}
