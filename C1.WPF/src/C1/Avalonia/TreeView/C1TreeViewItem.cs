using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Extensions = C1.WPF.Internals.Extensions;
using C1.WPF;
using PlatformIndependent = C1.WPF.PlatformIndependent;

#if MAUI
using Microsoft.Maui;
using Microsoft.Maui.Controls;
#elif !AVALONIA
#endif

#if !MAUI
using C1.WPF.Core;
#endif

#if AVALONIA
namespace C1.Avalonia.TreeView
#else
namespace C1.WPF
#endif
{
    /// <summary>
    /// Represents an item in the <see cref="C1TreeView"/> that can contain nested items.
    /// </summary>
    [TemplatePart(Name = HeaderPanelElementName, Type = typeof(Grid))]
    [TemplatePart(Name = HeaderElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = ExpandButtonElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ChildrenPanelElementName, Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = HeaderPanelContainerElementName, Type = typeof(Grid))]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpandedStatesStates")]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpandedStatesStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    public class C1TreeViewItem : C1HierarchicalPresenter
    {
        #region Fields

        private AutomationPeer _automationPeer = null;
        private bool _containerWasOutOfView;
        private bool _isEditing = false;
        private C1TapHelper _tapHelper;
        private C1TreeViewPanel _parentPanel = null;
        private bool _itemPrepared = false;        

        internal static readonly DependencyProperty ShowLinesProperty;
        internal static readonly DependencyProperty PositionProperty;

        internal bool _isLoaded;
        internal bool isTemplateApplied;

        internal Grid _elementHeaderPanel;
        internal const string HeaderPanelElementName = "HeaderPanel";
        internal ContentControl _elementHeader;
        internal const string HeaderElementName = "Header";
        internal ToggleButton _elementExpandButton;
        internal const string ExpandButtonElementName = "ExpandButton";
        internal ItemsPresenter _elementChildrenPanel;
        internal const string ChildrenPanelElementName = "ChildrenPanel";
        internal Grid _elementHeaderPanelContainer;
        internal const string HeaderPanelContainerElementName = "HeaderPanelContainer";

        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty;
        /// <summary>
        /// Identifies the <see cref="TextDecorations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty;
        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty;
        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty;
        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty;
        /// <summary>
        /// Identifies the <see cref="EditTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditTemplateProperty;
        /// <summary>
        /// Identifies the <see cref="LineThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty;
        /// <summary>
        /// Identifies the <see cref="LineStroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineStrokeProperty;
        /// <summary>
        /// Identifies the <see cref="LineDashArray"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineDashArrayProperty;
        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty;

        #endregion //Fields

        #region Events

        /// <summary>
        /// Occurs when the IsExpanded property value changes.
        /// </summary>
        [Obsolete("Use Expanding/Expanded and Collapsing/Collapsed events instead")]
        public event EventHandler<PropertyChangedEventArgs<bool>> IsExpandedChanged;

        /// <summary>
        /// Occurs before IsExpanded value changed to true.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Expanding;
        /// <summary>
        /// Occurs immediately after the value of IsExpanded property is changed to true, 
        /// or another item has required brought into view. 
        /// </summary>
        public event EventHandler<SourcedEventArgs> Expanded;

        /// <summary>
        /// Occurs before IsExpanded value changed to false.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Collapsing;
        /// <summary>
        /// Occurs immediately after the value of IsExpanded property is changed to false.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Collapsed;

        /// <summary>
        /// Occurs when the item is selected and visible.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Click;

        /// <summary>
        /// Occurs before IsExpanded value changed to true.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExpanding(SourcedEventArgs e)
        {
            if (Expanding != null)
                Expanding(this, e);
            TreeView.OnItemExpanding(e);
        }

        /// <summary>
        /// Occurs immediately after the value of IsExpanded property is changed to true, 
        /// or another item has required brought into view. 
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExpanded(SourcedEventArgs e)
        {
            if (Expanded != null)
                Expanded(this, e);
            TreeView.OnItemExpanded(e);
        }

        /// <summary>
        /// Occurs before IsExpanded value changed to false.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCollapsing(SourcedEventArgs e)
        {
            if (Collapsing != null)
                Collapsing(this, e);
            TreeView.OnItemCollapsing(e);
        }

        /// <summary>
        /// Occurs immediately after the value of IsExpanded property is changed to false.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCollapsed(SourcedEventArgs e)
        {
            if (Collapsed != null)
                Collapsed(this, e);
            TreeView.OnItemCollapsed(e);
        }

        /// <summary>
        /// Occurs when the item is selected and visible.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnClick(SourcedEventArgs e)
        {
            if (Click != null)
                Click(this, e);
            TreeView.OnItemClick(e);
        }

        /// <summary>
        /// Called when a container of this item is cleared.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnItemCleared(ItemPreparedEventArgs e)
        {
            base.OnItemCleared(e);
            TreeView.OnItemCleared(e);
        }

        /// <summary>
        /// Called when a container of this item is prepared.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnItemPrepared(ItemPreparedEventArgs e)
        {
            base.OnItemPrepared(e);
            TreeView.OnItemPrepared(e);
        }

        #endregion Events

        #region ctor

        static C1TreeViewItem()
        {
            ShowLinesProperty = 
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.ShowLines),
                    typeof(bool),
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(false, ShowLinesChanged));
            PositionProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.Position),
                    typeof(NodeKind),
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(NodeKind.Normal, PositionChanged));
            TextAlignmentProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.TextAlignment),
                    typeof(TextAlignment),
                    typeof(C1TreeViewItem),
                    null);
            TextDecorationsProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.TextDecorations),
                    typeof(TextDecorationCollection),
                    typeof(C1TreeViewItem),
                    null);
            TextWrappingProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.TextWrapping), 
                    typeof(TextWrapping), 
                    typeof(C1TreeViewItem), 
                    null);
            IsSelectedProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.IsSelected), 
                    typeof(bool), 
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(OnIsSelectedPropertyChanged));
            IsExpandedProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.IsExpanded), 
                    typeof(bool), 
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(OnIsExpandedPropertyChanged));
            EditTemplateProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.EditTemplate), 
                    typeof(DataTemplate), 
                    typeof(C1TreeViewItem),
                    null);
            LineThicknessProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.LineThickness), 
                    typeof(double), 
                    typeof(C1TreeViewItem),
                    null);
            LineStrokeProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.LineStroke),
                    typeof(Brush),
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(new SolidColorBrush(Colors.Black)));
            LineDashArrayProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.LineDashArray), 
                    typeof(DoubleCollection), 
                    typeof(C1TreeViewItem),
                    new PropertyMetadata(null));
            MouseOverBrushProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.MouseOverBrush), 
                    typeof(Brush), 
                    typeof(C1TreeViewItem),
                    null);
            SelectedBackgroundProperty =
                DependencyProperty.Register(
                    nameof(C1TreeViewItem.SelectedBackground), 
                    typeof(Brush), 
                    typeof(C1TreeViewItem),
                    null);

            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TreeViewItem), new FrameworkPropertyMetadata(typeof(C1TreeViewItem)));
            IsTabStopProperty.OverrideMetadata(typeof(C1TreeViewItem), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TreeViewItem"/> class.
        /// </summary>
        public C1TreeViewItem()
        {
            Loaded += OnLoaded;
            InitializeKeyboardNavigation();
        }

        private void InitializeKeyboardNavigation()
        {
            KeyDown += OnKeyDown;
            RequestBringIntoView += (sender, e) => e.Handled = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateExpandedStates(false);
            ChangeVisualStateSelection(false);
        }

        #endregion ctor

        #region helpers

        /// <summary>
        /// Creates AutomationPeer (UIAutomation)
        /// </summary>
        /// <returns><see cref="AutomationPeer" /> object for this control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
          {
            _automationPeer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TreeViewItem), TreeView);
          }

          return _automationPeer ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Gets the <see cref="C1TreeView"/>.
        /// </summary>
        public C1TreeView TreeView
        {
            get
            {
                if (RootPresenter != null)
                {
                    if (RootPresenter is C1TreeView)
                        return (C1TreeView)RootPresenter;
                    else
                        throw new InvalidOperationException("C1TreeViewItem must be descendant of a C1TreeView control");
                }

                throw new InvalidOperationException("C1TreeViewItem must be initialized in order to perform this action");
            }
        }
        
        /// <summary>
        /// Gets the <see cref="C1TreeViewItem"/> that owns this instance.
        /// </summary>
        public C1TreeViewItem ParentItem
        {
            get
            {
                if (ParentPresenter != null)
                {
                    return ParentPresenter as C1TreeViewItem;
                }

                throw new InvalidOperationException("C1TreeViewItem must be initialized in order to perform this action");
            }
        }

        /// <summary>
        /// Gets the <see cref="C1TreeViewItem"/> that owns this instance.
        /// </summary>
        [Obsolete("The Parent property overload is obsolete, use the ParentItem property instead.")]
        public C1TreeViewItem Parent
        {
            get { return ParentItem; }
        }

        internal bool IsPanelMissing()
        {
            return _parentPanel == null; 
        }

        /// <summary>
        /// Gets the <see cref="C1TreeViewPanel"/> that parent this item.
        /// </summary>
        protected internal C1TreeViewPanel Panel
        {
            get
            {
                if (_parentPanel == null)
                {
                    try
                    {
                        _parentPanel = Extensions.GetItemsHost(this, true) as C1TreeViewPanel;
                        if (_parentPanel != null)
                            InvalidatePanelMeasure();
                        return _parentPanel;
                    }
                    catch (System.Exception exception)
                    {
                        return null;
                    }
                }
                else
                {
                    return _parentPanel;
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag that is reset when the container of this item is cleared.
        /// </summary>
        internal bool IsCleared
        {
            get { return _itemPrepared; }
            set { _itemPrepared = value; }
        }

        internal void ScrollItemIntoView(int index)
        {
            if (index > -1 && index < Items.Count && Panel != null)
            {
                Panel.ScrollIndexIntoView(index);
            }
        }

        internal double MeasureChildrenHeight(double availableHeight, double itemHeight, ref bool isOverflow)
        {
            double height = itemHeight;
            if (IsExpanded)
            {
                for (int i = Items.Count - 1; i >= 0; i--)
                {
                    if (Panel == null)
                        Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    if (Panel == null)
                        break;
                    C1TreeViewItem child = Panel.GetItemContainer(i);
                    height += child.MeasureChildrenHeight(availableHeight, itemHeight, ref isOverflow);
                    availableHeight -= height;
                    if (availableHeight < 0d)
                    {
                        isOverflow = true;
                        break;
                    }
                }
            }
            return height;
        }

        internal void InvalidatePanelMeasure()
        {
            if (_parentPanel != null)
                Panel.InvalidateMeasure();
        }

        private C1TreeViewItem ContainerFromItemOrSelf(object item)
        {
            C1TreeViewItem container = item as C1TreeViewItem;
            if (container != null)
                return container;
            return (C1TreeViewItem)ItemContainerGenerator.ContainerFromItem(item);
        }

        private C1TreeViewItem ContainerFromIndex(int index)
        {
            if (index >= Items.Count || index < 0)
                return null;
            return ContainerFromItemOrSelf(Items[index]);
        }

        #endregion helpers

        #region Visual states

        /// <summary>
        /// Updates the expanded/collapsed visual state.
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions.</param>
        protected void ChangeVisualStateExpandedStates(bool useTransitions)
        {
            if (IsExpanded)
            {
                VisualStateHelper.GoToState(this, "Expanded", useTransitions);
                return;
            }
            VisualStateHelper.GoToState(this, "Collapsed", useTransitions);
        }

        /// <summary>
        /// Updates the selected/unselected visual state.
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions.</param>
        protected void ChangeVisualStateSelection(bool useTransitions)
        {
            if (IsSelected)
            {
                VisualStateHelper.GoToState(this, "Selected", useTransitions);
                return;
            }
            VisualStateHelper.GoToState(this, "Unselected", useTransitions);
        }

        /// <summary>
        /// Updates the visual state that shows or hides the lines.
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions.</param>
        protected void ChangeVisualStateShowLines(bool useTransitions)
        {
            if (ShowLines)
            {
                VisualStateHelper.GoToState(this, "ShowLines", useTransitions);
                ChangeVisualStateItemLine(false, true);
                return;
            }
            VisualStateHelper.GoToState(this, "HideLines", useTransitions);
        }

        /// <summary>
        /// Updates the visual state of the item line according to the item position.
        /// </summary>
        /// <param name="useTransitions">Whether to use transitions.</param>
        /// <param name="showLines">Whether the lines are shown.</param>
        protected void ChangeVisualStateItemLine(bool useTransitions, bool showLines)
        {
            if (showLines && _isLoaded)
            {
                VisualStateHelper.GoToState(this, "ShowNormalItemLine", useTransitions);
                switch (Position)
                {
                    case NodeKind.Parent:
                        VisualStateHelper.GoToState(this, "ShowExclusiveItemLine", useTransitions);
                        break;
                    case NodeKind.Root:
                        VisualStateHelper.GoToState(this, "ShowRootItemLine", useTransitions);
                        break;
                    case NodeKind.Leaf:
                        VisualStateHelper.GoToState(this, "ShowLastItemLine", useTransitions);
                        break;
                }
            }
        }

        private void UpdateShowLinesState()
        {
            ChangeVisualStateShowLines(false);
        }

        internal void UpdateItemLine()
        {
            if (!ShowLines)
                return;
            C1TreeViewLine line = GetTemplateChild("ItemLine") as C1TreeViewLine;
            if (line == null)
                return;
            line.ApplyTemplate();
            System.Windows.Shapes.Path path = line._elementLine as System.Windows.Shapes.Path;
            if (path == null)
                return;

            double height = Math.Max(_elementHeader.DesiredSize.Height, 20d);
            double half = height * 0.5;
            path.Height = line.Height = height;
            switch (Position)
            {
                case NodeKind.Parent:
                    path.Data = CreateLineGeometry(0d, 0d, half, half);
                    break;
                case NodeKind.Root:
                    path.Data = CreateLineGeometry(height, half, half, half);
                    break;
                case NodeKind.Leaf:
                    path.Data = CreateLineGeometry(0d, half, half, half);
                    break;
                default:
                    path.Data = CreateLineGeometry(0d, height, half, half);
                    break;
            }
        }

        private PathGeometry CreateLineGeometry(double verticalStart, double verticalEnd, double horizontalStart, double horizontalEnd)
        {
            double lineX = 6.5;
            double lineEndX = 15d;
            PathFigure verticalFigure = new PathFigure { StartPoint = new Point(lineX, verticalStart) };
            verticalFigure.Segments.Add(new PolyLineSegment { Points = new PointCollection { new Point(lineX, verticalEnd) } });
            PathFigure horizontalFigure = new PathFigure { StartPoint = new Point(lineX, horizontalStart) };
            horizontalFigure.Segments.Add(new PolyLineSegment { Points = new PointCollection { new Point(lineEndX, horizontalEnd) } });
            return new PathGeometry { Figures = new PathFigureCollection { verticalFigure, horizontalFigure } };
        }

        #endregion Visual states

        #region Template

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ClearHeaderContent();
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            _elementHeaderPanel = GetTemplatePart<Grid>(HeaderPanelElementName, true, ref errors);
            _elementHeader = GetTemplatePart<ContentControl>(HeaderElementName, true, ref errors);
            if (_elementHeader != null)
                InitializeHeader();
            _elementExpandButton = GetTemplatePart<ToggleButton>(ExpandButtonElementName, true, ref errors);
            _elementChildrenPanel = GetTemplatePart<ItemsPresenter>(ChildrenPanelElementName, true, ref errors);
            _elementHeaderPanelContainer = GetTemplatePart<Grid>(HeaderPanelContainerElementName, false, ref errors);
            if (!string.IsNullOrEmpty(errors))
            {
                isTemplateApplied = false;
                _isLoaded = false;
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1TreeViewItem.\nDetails: {0}", errors));
            }
            else
            {
                isTemplateApplied = true;
                ChangeVisualStateExpandedStates(false);
                ChangeVisualStateSelection(false);
                OnTemplateApplied();
            }
        }

        private T GetTemplatePart<T>(string name, bool required, ref string errors) where T : class
        {
            DependencyObject part = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, part, required, ref errors);
            return part as T;
        }

        private void ClearHeaderContent()
        {
            if (_elementHeaderPresenter == null && _elementHeader != null)
                _elementHeader.Content = null;
        }

        private void InitializeHeader()
        {
            _elementHeader.IsTabStop = false;
            if (_elementHeaderPresenter == null)
            {
                try
                {
                    _elementHeader.Content = Header;
                }
                catch (Exception)
                {
                    FrameworkElement headerElement = Header as FrameworkElement;
                    if (headerElement != null)
                    {
                        Extensions.RemoveFromParent(headerElement);
                        _elementHeader.Content = Header;
                    }
                }
            }
        }

        private void OnTemplateApplied()
        {
            if (isTemplateApplied)
            {
                if (!PlatformIndependent.IsInDesignMode(this))
                    RefreshState();
                ResetExpandButton();
                if (_containerWasOutOfView)
                {
                    EnsureVisible();
                    _containerWasOutOfView = false;
                }

                Grid headerPanelHost = _elementHeaderPanelContainer ?? _elementHeaderPanel;
                Action attachAction = () =>
                {
                    _tapHelper = new C1TapHelper(headerPanelHost, true);
                    _tapHelper.Tapped += OnTapped;
                    _tapHelper.DoubleTapped += OnHeaderDoubleTapped;
                    headerPanelHost.MouseEnter += OnHeaderMouseEnter;
                    headerPanelHost.MouseLeave += OnHeaderMouseLeave;
                    headerPanelHost.TouchLeave += OnHeaderTouchLeave;
                };
                Action detachAction = () =>
                {
                    headerPanelHost.MouseEnter -= OnHeaderMouseEnter;
                    headerPanelHost.MouseLeave -= OnHeaderMouseLeave;
                    headerPanelHost.TouchLeave -= OnHeaderTouchLeave;
                    if (_tapHelper != null)
                        _tapHelper.FinalizeHelper();
                    _tapHelper = null;
                };

                if (IsLoaded)
                {
                    detachAction();
                    attachAction();
                }
                Loaded += (sender, e) =>
                {
                    detachAction();
                    attachAction();
                };
                Unloaded += (sender, e) => detachAction();
            }
            PlatformIndependent.C1BeginInvoke(this, new Action(UpdateShowLinesState));
        }

        private void OnHeaderTouchLeave(object sender, TouchEventArgs e)
        {
            ForceMouseOver = false;
        }

        private void OnHeaderMouseLeave(object sender, MouseEventArgs e)
        {
            ForceMouseOver = false;
        }

        private void OnHeaderMouseEnter(object sender, MouseEventArgs e)
        {
            ForceMouseOver = true;
        }

        private void RefreshState()
        {
            if (IsExpanded)
                UpdateExpansion();
            if (IsSelected)
                UpdateSelection();
        }

        /// <summary>
        /// Called when the header changes.
        /// </summary>
        /// <param name="oldValue">The previous header.</param>
        protected override void OnHeaderChanged(object oldValue)
        {
            base.OnHeaderChanged(oldValue);
            if (_elementHeaderPresenter == null && _elementHeader != null)
                _elementHeader.Content = Header;
        }

        /// <summary>
        /// Measures the item.
        /// </summary>
        /// <param name="constraint">The available size.</param>
        /// <returns>The desired size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (PlatformIndependent.IsInDesignMode(this))
                RefreshState();
            if (Panel != null)
                Panel.InvalidateMeasure();
            UpdateItemLine();
            return base.MeasureOverride(constraint);
        }

        private void ResetExpandButton()
        {
            if (_elementExpandButton != null)
            {
                _elementExpandButton.Checked -= OnExpandButtonCheckedChanged;
                _elementExpandButton.Unchecked -= OnExpandButtonCheckedChanged;
                if (Items != null && Items.Count > 0)
                {
                    _elementExpandButton.Checked += OnExpandButtonCheckedChanged;
                    _elementExpandButton.Unchecked += OnExpandButtonCheckedChanged;
                    C1TreeViewExpandButton expandButton = _elementExpandButton as C1TreeViewExpandButton;
                    if (expandButton != null)
                        Extensions.SetBinding<C1TreeViewItem>(expandButton, C1TreeViewExpandButton.ShowLinesProperty, this, x => x.ShowLines);
                    _elementExpandButton.Visibility = Visibility.Visible;
                    return;
                }
                _elementExpandButton.Visibility = Visibility.Collapsed;
            }
        }

        private void OnExpandButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            OnExpandButtonClick();
        }

        /// <summary>
        /// Called when the expand button is clicked.
        /// </summary>
        protected virtual void OnExpandButtonClick()
        {
            if (_elementExpandButton.IsChecked.GetValueOrDefault())
            {
                Expand();
                return;
            }
            Collapse();
        }

        #endregion Template

        #region Items

        /// <summary>
        /// Determines whether the item is its own container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TreeViewItem;
        }

        /// <summary>
        /// Creates the container for an item.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TreeViewItem();
        }

        /// <summary>
        /// Clears the container of an item.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            TreeView.UnregisterDragSource(element as C1TreeViewItem);
            if (element is C1TreeViewItem)
                (element as C1TreeViewItem).IsCleared = false;
            TreeView.ClearContainerSelection(element);
        }

        /// <summary>
        /// Prepares the container of an item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            C1TreeViewItem container = element as C1TreeViewItem;
            TreeView.RegisterDragSource(container);
            if (TreeView.IsVirtualizing && container.IsPanelMissing())
            {
                TreeView.PrepareVirtualizedContainer(container);
                container.Measure(DesiredSize);
            }

            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                Extensions.SetBinding<C1TreeViewItem>(frameworkElement, ForegroundProperty, this, tvi => tvi.Foreground);
                Extensions.SetBinding<C1TreeViewItem>(frameworkElement, SelectedBackgroundProperty, this, tvi => tvi.SelectedBackground);
                Extensions.SetBinding<C1TreeViewItem>(frameworkElement, MouseOverBrushProperty, this, tvi => tvi.MouseOverBrush);
                C1TreeViewItem childItem = frameworkElement as C1TreeViewItem;
                if (childItem != null)
                {
                    Extensions.SetBinding<C1TreeViewItem>(childItem, ShowLinesProperty, this, x => x.ShowLines);
                    Extensions.SetBinding<C1TreeViewItem>(childItem, LineStrokeProperty, this, x => x.LineStroke);
                    Extensions.SetBinding<C1TreeViewItem>(childItem, LineThicknessProperty, this, x => x.LineThickness);
                    Extensions.SetBinding<C1TreeViewItem>(childItem, LineDashArrayProperty, this, x => x.LineDashArray);
                    childItem.Position = Items[Items.Count - 1] == item ? NodeKind.Leaf : NodeKind.Normal;
                    if (childItem.Position == NodeKind.Leaf && Items.Count > 1 && ContainerFromIndex(Items.Count - 2) != null)
                        ContainerFromIndex(Items.Count - 2).Position = NodeKind.Normal;
                }
            }
        }

        /// <summary>
        /// Called when the items collection changes.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    C1TreeViewItem child = ContainerFromIndex(i);
                    if (child != null)
                        child.Position = i == Items.Count - 1 ? NodeKind.Leaf : NodeKind.Normal;
                }
            }
            base.OnItemsChanged(e);
            if (!PlatformIndependent.IsInDesignMode(this) && _isLoaded)
                TreeView.OnNestedItemsChanged();
            ResetExpandButton();
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    C1HierarchicalPresenter presenter = newItem as C1HierarchicalPresenter;
                    if (presenter != null)
                        presenter.SetParentAndRoot(null, this);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset && _isLoaded)
                TreeView.ClearSelection();
        }

        internal C1TreeViewItem CloneBranch(C1TreeViewItem source)
        {
            if (source == null)
                return null;
            C1TreeViewItem clone = new C1TreeViewItem { Header = source.Header, IsExpanded = source.IsExpanded };
            for (int i = 0; i < source.Items.Count; i++)
            {
                clone.Items.Add(CloneBranch((C1TreeViewItem)source.Items[i]));
            }
            return clone;
        }

        #endregion Items

        #region Input

        /// <summary>
        /// Handles the left mouse button press.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        /// <summary>
        /// Called when the header is tapped.
        /// </summary>
        protected internal virtual void OnTapped(object sender, C1TappedEventArgs e)
        {
            UIElementEx.TryCaptureMouse(this);
            if (e.OriginalSource == _elementExpandButton)
                return;
            if (_isEditing)
                return;
            TreeView.ToggleSelection(this);
            SourcedEventArgs args = new SourcedEventArgs();
            args.Source = this;
            OnClick(args);
            if (TreeView.ExpandOnClick && HasItems)
                IsExpanded = !IsExpanded;
        }

        private void OnHeaderDoubleTapped(object sender, C1TappedEventArgs e)
        {
            if (!TreeView.ExpandOnClick && HasItems)
                IsExpanded = !IsExpanded;
        }

        /// <summary>
        /// Called when a key is pressed on the item.
        /// </summary>
        protected virtual void OnKeyDown(object sender, KeyEventArgs e)
        {
            TreeView.ProcessAutoSearchKey(new C1KeyEventArgs(e));
            if (!e.Handled)
                TreeView.FocusSearchBox();
        }

        #endregion Input

        #region Expansion and selection

        /// <summary>
        /// Scrolls the item into view and focuses it.
        /// </summary>
        public void EnsureVisible()
        {
            if (_isLoaded)
            {
                ScrollIntoViewport(TreeView.ScrollViewer, HeaderBounds);
                PlatformIndependent.BeginInvoke(Dispatcher, new Action(FocusHeader));
                return;
            }
            _containerWasOutOfView = true;
        }

        private void ScrollIntoViewport(ScrollViewer scrollViewer, Rect bounds)
        {
            if (TreeView.AutoScrollMode == AutoScrollMode.Both)
            {
                if (scrollViewer.HorizontalOffset > bounds.Left)
                    scrollViewer.ScrollToHorizontalOffset(bounds.Left);
                else if (scrollViewer.HorizontalOffset < bounds.Right - scrollViewer.ViewportWidth && scrollViewer.ViewportWidth > bounds.Width)
                    scrollViewer.ScrollToHorizontalOffset(bounds.Right - scrollViewer.ViewportWidth);
            }
            if (TreeView.AutoScrollMode == AutoScrollMode.Both || TreeView.AutoScrollMode == AutoScrollMode.Vertical)
            {
                if (scrollViewer.VerticalOffset > bounds.Top)
                {
                    scrollViewer.ScrollToVerticalOffset(bounds.Top);
                    return;
                }
                if (scrollViewer.VerticalOffset < bounds.Bottom - scrollViewer.ViewportHeight)
                    scrollViewer.ScrollToVerticalOffset(bounds.Bottom - scrollViewer.ViewportHeight);
            }
        }

        private void FocusHeader()
        {
            if (_elementHeader.Focus())
            {
                _elementHeader.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                return;
            }
            Focus();
        }

        internal Rect HeaderBounds
        {
            get
            {
                if (_isLoaded)
                {
                    FrameworkElement firstContainer = TreeView.GetContainer(TreeView.Items[0]);
                    Point origin;
                    if (TreeView.IsVirtualizing)
                    {
                        origin = Extensions.C1TransformToVisual(_elementHeaderPanel, TreeView.Panel).Transform(new Point(0d, 0d));
                    }
                    else
                    {
                        origin = Extensions.C1TransformToVisual(_elementHeaderPanel, firstContainer).Transform(new Point(0d, 0d));
                        if (firstContainer != null)
                        {
                            Vector offset = VisualTreeHelper.GetOffset(firstContainer);
                            origin.X += offset.X;
                            origin.Y += offset.Y;
                        }
                    }
                    return new Rect(origin.X, origin.Y, _elementHeaderPanel.ActualWidth, _elementHeaderPanel.ActualHeight);
                }
                return default(Rect);
            }
        }

        /// <summary>
        /// Collapses the item.
        /// </summary>
        public void Collapse()
        {
            IsExpanded = false;
        }

        /// <summary>
        /// Expands the item.
        /// </summary>
        public void Expand()
        {
            IsExpanded = true;
        }

        private void OnIsSelectedChanged(bool oldValue)
        {
            UpdateSelection();
        }

        private void OnIsExpandedChanged(bool oldValue)
        {
            if (IsExpandedChanged != null)
                IsExpandedChanged(this, new PropertyChangedEventArgs<bool> { OldValue = oldValue, NewValue = IsExpanded });
            UpdateExpansion();
        }

        private void UpdateExpansion()
        {
            if (!_isLoaded)
                return;
            SourcedEventArgs args = new SourcedEventArgs();
            args.Source = this;
            if (IsExpanded)
                OnExpanding(args);
            else
                OnCollapsing(args);

            C1TreeView treeView = TreeView;
            _elementExpandButton.IsChecked = IsExpanded;
            if (!IsExpanded && treeView.SelectedItem != null && IsAncestorOf(treeView.SelectedItem))
                IsSelected = true;
            if (IsExpanded)
            {
                treeView.TrackExpandedItem(this);
                OnExpanded(args);
            }
            else
            {
                treeView.UntrackExpandedItem(this);
                OnCollapsed(args);
            }
            if (TreeView != null && TreeView.IsVirtualizing && Panel != null && Items.Count != 0)
                Panel.InvalidateAncestors(this);
        }

        private void UpdateSelection()
        {
            if (_isLoaded)
                TreeView.SelectItem(this, IsSelected);
        }

        #endregion Expansion and selection

        #region Editing

        internal DataTemplate EffectiveEditTemplate
        {
            get { return EditTemplate ?? TreeView.EditTemplate; }
        }

        internal void BeginHeaderEdit()
        {
            DataTemplate editTemplate = EffectiveEditTemplate;
            if (editTemplate == null)
                return;
            object header = Header;
            _elementHeader.ContentTemplate = editTemplate;
            IEditableCollectionView collectionView = ParentPresenter.ItemsSource as IEditableCollectionView;
            IEditableObject editableObject = header as IEditableObject;
            if (collectionView != null && collectionView.CurrentEditItem != header)
                collectionView.EditItem(header);
            else if (editableObject != null)
                editableObject.BeginEdit();
            LostFocus += OnEditorLostFocus;
            PlatformIndependent.BeginInvoke(Dispatcher, new Action(FocusEditor));
            _isEditing = true;
        }

        internal void EndHeaderEdit(bool cancel)
        {
            LostFocus -= OnEditorLostFocus;
            if (!_isEditing)
                return;
            if (_elementHeader.IsKeyboardFocusWithin)
                Focus();
            object header = Header;
            IEditableCollectionView collectionView = ParentPresenter.ItemsSource as IEditableCollectionView;
            IEditableObject editableObject = header as IEditableObject;
            if (cancel)
            {
                if (collectionView != null && collectionView.CurrentEditItem == header && collectionView.CanCancelEdit)
                    collectionView.CancelEdit();
                else if (editableObject != null)
                    editableObject.CancelEdit();
            }
            else if (collectionView != null && collectionView.CurrentEditItem == header)
            {
                collectionView.CommitEdit();
            }
            else if (editableObject != null)
            {
                editableObject.EndEdit();
            }
            _elementHeader.ContentTemplate = HeaderTemplate;
            _isEditing = false;
        }

        private void OnEditorLostFocus(object sender, RoutedEventArgs e)
        {
            Window activeWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            FrameworkElement focused = FocusManager.GetFocusedElement(activeWindow) as FrameworkElement;
            if (focused != null && focused != this
                && !Extensions.GetAllParents(focused).Contains(this)
                && !Extensions.GetParentsPopup(focused).Contains(this))
            {
                EndHeaderEdit(false);
            }
        }

        private void FocusEditor()
        {
            if (EffectiveEditTemplate == null)
                return;
            Control editor = FindVisualChildren<Control>(_elementHeader).FirstOrDefault();
            if (editor != null)
            {
                editor.Focus();
                TextBox textBox = FindVisualChildren<TextBox>(_elementHeader).FirstOrDefault();
                if (textBox != null)
                    textBox.SelectAll();
            }
        }

        private IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T)
                    yield return (T)child;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        #endregion Editing

        #region Navigation

        /// <summary>
        /// Gets the index of this item among its siblings.
        /// </summary>
        public int Index
        {
            get { return GetParentContainers<C1TreeViewItem>().IndexOf(this); }
        }

        private static bool IsSkipped(C1TreeViewItem item, bool visibleOnly)
        {
            return !item.IsEnabled || (visibleOnly && item.Visibility != Visibility.Visible);
        }

        private C1TreeViewItem GetNextNode(bool visibleOnly)
        {
            C1TreeViewItem next = null;
            if (!visibleOnly || IsExpanded)
            {
                if (Items.Count > 0)
                {
                    next = (C1TreeViewItem)GetContainer(Items[0]);
                    if (next != null && IsSkipped(next, visibleOnly))
                        return next.GetNextNode(visibleOnly);
                    return next;
                }
            }

            IList siblings = ParentCollection;
            int index = Index + 1;
            if (index < siblings.Count)
            {
                next = (C1TreeViewItem)ParentPresenter.GetContainer(siblings[index]);
                if (next != null && IsSkipped(next, visibleOnly))
                    return next.GetNextNode(visibleOnly);
                return next;
            }

            for (C1TreeViewItem parent = ParentItem; parent != null; parent = parent.ParentItem)
            {
                siblings = parent.ParentCollection;
                index = parent.Index + 1;
                if (index < siblings.Count)
                {
                    next = (C1TreeViewItem)parent.ParentPresenter.GetContainer(siblings[index]);
                    if (next != null && IsSkipped(next, visibleOnly))
                        return next.GetNextNode(visibleOnly);
                    return next;
                }
            }
            return null;
        }

        private C1TreeViewItem GetPreviousNode(bool visibleOnly)
        {
            C1TreeViewItem previous;
            int index = Index;
            if (index <= 0)
            {
                previous = ParentItem;
                if (previous != null && IsSkipped(previous, visibleOnly))
                    return previous.GetPreviousNode(visibleOnly);
                return previous;
            }

            previous = (C1TreeViewItem)ParentPresenter.GetContainer(ParentCollection[index - 1]);
            while (previous != null && (!visibleOnly || previous.IsExpanded))
            {
                C1TreeViewItem parent = previous;
                if (previous.Items.Count > 0)
                {
                    for (int i = previous.Items.Count - 1; i >= 0; i--)
                    {
                        C1TreeViewItem child = (C1TreeViewItem)previous.GetContainer(previous.Items[i]);
                        if (child.IsEnabled && child.Visibility == Visibility.Visible)
                        {
                            previous = child;
                            break;
                        }
                    }
                }
                if (previous == parent)
                    break;
            }

            if (previous == null || !IsSkipped(previous, visibleOnly))
                return previous;
            return previous.GetPreviousNode(visibleOnly);
        }

        /// <summary>
        /// Gets the next node.
        /// </summary>
        public C1TreeViewItem NextNode
        {
            get { return GetNextNode(false); }
        }

        /// <summary>
        /// Gets the next visible node.
        /// </summary>
        public C1TreeViewItem NextVisibleNode
        {
            get { return GetNextNode(true); }
        }

        /// <summary>
        /// Gets the previous node.
        /// </summary>
        public C1TreeViewItem PrevNode
        {
            get { return GetPreviousNode(false); }
        }

        /// <summary>
        /// Gets the previous visible node.
        /// </summary>
        public C1TreeViewItem PrevVisibleNode
        {
            get { return GetPreviousNode(true); }
        }

        /// <summary>
        /// Gets the first child node.
        /// </summary>
        public C1TreeViewItem FirstNode
        {
            get
            {
                if (Items.Count <= 0)
                    return null;
                return (C1TreeViewItem)GetContainer(Items[0]);
            }
        }

        /// <summary>
        /// Gets the last child node.
        /// </summary>
        public C1TreeViewItem LastNode
        {
            get
            {
                if (Items.Count <= 0)
                    return null;
                return (C1TreeViewItem)GetContainer(Items[Items.Count - 1]);
            }
        }

        #endregion Navigation

        #region Properties

        internal bool ShowLines
        {
            get { return (bool)GetValue(ShowLinesProperty); }
            set { SetValue(ShowLinesProperty, value); }
        }

        private static void ShowLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1TreeViewItem).ChangeVisualStateShowLines(true);
        }

        internal NodeKind Position
        {
            get { return (NodeKind)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TreeViewItem item = d as C1TreeViewItem;
            item.ChangeVisualStateItemLine(true, item.ShowLines);
        }

        /// <summary>
        /// Gets or sets the text alignment of the header.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text decorations of the header.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text wrapping of the header.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TreeViewItem item = d as C1TreeViewItem;
            bool oldValue = (bool)e.OldValue;
            item.OnIsSelectedChanged(oldValue);
            item.ChangeVisualStateSelection(true);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TreeViewItem item = d as C1TreeViewItem;
            bool oldValue = (bool)e.OldValue;
            item.OnIsExpandedChanged(oldValue);
            item.ChangeVisualStateExpandedStates(true);
        }

        /// <summary>
        /// Gets or sets the template used to edit the header.
        /// </summary>
        public DataTemplate EditTemplate
        {
            get { return (DataTemplate)GetValue(EditTemplateProperty); }
            set { SetValue(EditTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the lines.
        /// </summary>
        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the lines.
        /// </summary>
        public Brush LineStroke
        {
            get { return (Brush)GetValue(LineStrokeProperty); }
            set { SetValue(LineStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dash pattern of the lines.
        /// </summary>
        public DoubleCollection LineDashArray
        {
            get { return (DoubleCollection)GetValue(LineDashArrayProperty); }
            set { SetValue(LineDashArrayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used when the mouse is over the item.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background of the selected item.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        #endregion Properties
    }
}
