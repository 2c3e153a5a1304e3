/*
 * Implements the tree's behavior: container generation, selection, keyboard navigation, auto
 * search, header editing, single-expand tracking, drag and drop, and scrolling to items in
 * virtualized layouts. Selection runs through indexes. Calls flatten the tree into
 * _selectedNodesList with ToList and pass an index to TreeSelectionModel, whose SelectionChanged
 * is turned back into IsSelected flags, SelectedItems, SelectedItem and the public
 * SelectionChanged event. Listeners are removed and added again on each Loaded and removed on
 * Unloaded. When virtualizing, navigation uses index paths (a top-level index, then child indexes)
 * that are expanded, scrolled to and refined over later dispatcher passes.
 */
#pragma warning disable 108
#pragma warning disable 1591

namespace C1.WPF
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Collections;
	using System.Collections.Specialized;
    using C1.Util.Licensing;


	[LicenseProvider]
	[TemplatePart(Name = "Scroll", Type = typeof(ScrollViewer))]
	[TemplatePart(Name = "Root", Type = typeof(Grid))]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	public partial class C1TreeView : C1HierarchicalPresenter
	{
		#region Private Members

		/// <summary>
		/// Creates the peer once through AutomationPeerFactory and caches it. If the factory
		/// returns null, the base peer is returned and creation is tried again on the next call.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			if (_peer == null)
				_peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TreeView));

			return _peer ?? base.OnCreateAutomationPeer();
		}

        /// <summary>
        /// Chooses the state from this class's IsFocused property. Callers pass false at load and
        /// at template application, so the initial state is shown without animation, and true when
        /// focus changes.
        /// </summary>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
        }


		private AutomationPeer _peer;

		/// <summary>
		/// The "DropArrow" template part. It is null until PrepareTemplateParts runs, or if the
		/// template has no such part. HandleDragOver shows it when a drop would make the dragged
		/// node a child.
		/// </summary>
		public FrameworkElement DragDropArrowMarker
		{
			get
			{
				return _dragDropArrow;
			}
		}

		/// <summary>
		/// The "DropLine" template part. HandleDragOver shows it when a drop would insert before or
		/// after the node under the pointer.
		/// </summary>
		public FrameworkElement DragDropLineMarker
		{
			get
			{
				return _dragDropLine;
			}
		}

		/// <summary>
		/// This is the only path by which the AutoSearchResetDelay setter writes the property. A
		/// direct SetValue call on AutoSearchResetDelayProperty bypasses the clamp, because the
		/// property has no coercion.
		/// </summary>
		private void SetAutoSearchResetDelay(int value)
		{
			SetValue(AutoSearchResetDelayProperty, Math.Max(0, value));
		}


		/// <summary>
		/// Null until OnApplyTemplate finds the "Scroll" part. GoPage and the virtual navigation
		/// code dereference it, so they need the template applied.
		/// </summary>
		internal ScrollViewer ScrollViewer
		{
			get { return _elementScroll; }
		}

		/// <summary>
		/// Ticks of the previous key seen by ProcessAutoSearchKey. It starts at 0, so the first key
		/// always counts as a long enough idle gap to reset the buffer.
		/// </summary>
		private long _autoSearchCurrentTicks;
		private C1DragDropManager _dragDropManager;
		/// <summary>
		/// Node reported by the drag manager's DragStart. HandleMouseMove turns it into a system
		/// drag once the pointer leaves the tree.
		/// </summary>
		private C1TreeViewItem _dragDropSource;
		private FrameworkElement _dragDropArrow;
		private FrameworkElement _dragDropLine;
		private C1TreeViewPanel _panel;
		/// <summary>
		/// Holds the selection as integer indexes into _selectedNodesList, so its indexes only make
		/// sense against the most recent flattened snapshot.
		/// </summary>
		private TreeSelectionModel _selectionController;
        /// <summary>
        /// Flattened list of tree items from ToList, rebuilt by every ChangeSelection and
        /// SelectItem call. Indexes from the model and _lastSelectedNodeIndex refer to positions in
        /// it.
        /// </summary>
        private IList<C1TreeViewItem> _selectedNodesList;
		/// <summary>
		/// Re-entry guard. SelectItem, ClearContainerSelection and ClearSelection return at once
		/// while one of them is running, so nested selection calls made during a change are
		/// ignored.
		/// </summary>
		private bool _isSelecting;
		/// <summary>
		/// Zero-size TextBox placed in the Root grid. While focused it receives typed text for auto
		/// search, and its key presses reach ProcessKeyDown through the handler added in
		/// Initialize.
		/// </summary>
		private TextBox _hiddenTextBox;
		/// <summary>
		/// Weak references to nodes expanded while ExpandMode is Single. Dead references stay in
		/// the list and are skipped.
		/// </summary>
		private IList<WeakReference> _openedNodes;
		/// <summary>
		/// Item whose header is being edited, or null. While it is set, auto search and
		/// FocusSearchBox are skipped.
		/// </summary>
		private C1TreeViewItem _editedItem;
		/// <summary>
		/// Anchor for range selection, stored as an index into _selectedNodesList; ClearSelection
		/// resets it to 0.
		/// </summary>
		private int _lastSelectedNodeIndex;
		internal Size? cachedViewportSize;

		/// <summary>
		/// Accumulated auto-search text. It is emptied after an idle gap, after a failed search,
		/// after an exact match, and after a virtualized search that selects a node.
		/// </summary>
		private string _autoSearchBuffer = string.Empty;
		/// <summary>
		/// True while CloseAllOtherNodes is collapsing nodes, so UntrackExpandedItem leaves
		/// _openedNodes to that loop.
		/// </summary>
		private bool _isNodeClosing;
		/// <summary>
		/// Set by HandleDragOver when the pointer is in the middle half of a node; HandleDragDrop
		/// then inserts the dragged node as that node's first child.
		/// </summary>
		private bool _betweenItemChildren;
		/// <summary>
		/// Set by FindInChildren on a match, so each enclosing recursion level appends its index
		/// and stops. StartSearch clears it before each search.
		/// </summary>
		private bool _wasFoundNode;
		/// <summary>
		/// Flattened index of the selected item when FindNodeByString starts; the first search pass
		/// only accepts nodes after it.
		/// </summary>
		private int _searchStartIndex;

		/// <summary>
		/// Both offsets are bound to the ScrollViewer in AttachScrollViewer, and their change
		/// callbacks re-measure the panel.
		/// </summary>
		internal static readonly DependencyProperty VerticalOffsetProperty;
		internal static readonly DependencyProperty HorizontalOffsetProperty;
		public static readonly DependencyProperty IsVirtualizingProperty;

		internal bool _isLoaded;

		internal ScrollViewer _elementScroll;
		internal const string ScrollElementName = "Scroll";
		internal Grid _elementRoot;
		internal const string RootElementName = "Root";

		/// <summary>
		/// Resolves the items host lazily and caches it, and the first successful lookup triggers a
		/// re-measure. It returns null while the host is not a C1TreeViewPanel. When virtualizing,
		/// PrepareTemplateParts resets the cache so the host is looked up again for the new
		/// template.
		/// </summary>
		protected internal C1TreeViewPanel Panel
		{
			get
			{
				if (_panel == null)
				{
					_panel = Extensions.GetItemsHost(this, true) as C1TreeViewPanel;

					if (_panel != null)
					{
						InvalidatePanel();
					}
				}
				return _panel;
			}
		}

		/// <summary>
		/// Registered default is false. When true, PrepareTemplateParts and
		/// PrepareContainerForItemOverride ensure C1TreeViewPanel hosts, and Home, End and auto
		/// search switch to index paths.
		/// </summary>
		public bool IsVirtualizing
		{
			get { return (bool)GetValue(IsVirtualizingProperty); }
			set { SetValue(IsVirtualizingProperty, value); }
		}

		#endregion Private Members

		#region Private API

		/// <summary>
		/// Registers every dependency property. Defaults: AutoSearch and KeyboardNavigation true,
		/// SelectionMode Single, ExpandMode Multiple, AutoScrollMode Both, LineThickness 1, a black
		/// LineStroke, ShowLines false, and both cue visibilities Visible. Properties registered
		/// with null metadata default to null or false.
		/// </summary>
		static C1TreeView()
		{
			VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(C1TreeView),
				new PropertyMetadata(0.0, (o, e) => ((C1TreeView)o).OnVerticalOffsetChanged()));

			HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(C1TreeView),
				new PropertyMetadata(0.0, (o, e) => ((C1TreeView)o).OnHorizontalOffsetChanged()));

			IsVirtualizingProperty = DependencyProperty.Register("IsVirtualizing", typeof(bool), typeof(C1TreeView), new PropertyMetadata(false));

			AutoSearchResetDelayProperty = DependencyProperty.Register("AutoSearchResetDelay", typeof(int), typeof(C1TreeView), new PropertyMetadata(400));
			SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(C1TreeViewItem), typeof(C1TreeView), null);
			AllowDragDropProperty = DependencyProperty.Register("AllowDragDrop", typeof(bool), typeof(C1TreeView), null);
			AutoSearchProperty = DependencyProperty.Register("AutoSearch", typeof(bool), typeof(C1TreeView), new PropertyMetadata(true));
			KeyboardNavigationProperty = DependencyProperty.Register("KeyboardNavigation", typeof(bool), typeof(C1TreeView), new PropertyMetadata(true));
			SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(C1SelectionMode), typeof(C1TreeView), new PropertyMetadata(C1SelectionMode.Single, OnSelectionModeChanged));
			SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList<C1TreeViewItem>), typeof(C1TreeView), null);
			ExpandOnClickProperty = DependencyProperty.Register("ExpandOnClick", typeof(bool), typeof(C1TreeView), null);
			ExpandModeProperty = DependencyProperty.Register("ExpandMode", typeof(ExpandMode), typeof(C1TreeView), new PropertyMetadata(C1.WPF.ExpandMode.Multiple, OnExpandModeChanged));
			ScrollBarStyleProperty = DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1TreeView), null);
			AutoScrollModeProperty = DependencyProperty.Register("AutoScrollMode", typeof(AutoScrollMode), typeof(C1TreeView), new PropertyMetadata(C1.WPF.AutoScrollMode.Both));
			EditTemplateProperty = DependencyProperty.Register("EditTemplate", typeof(DataTemplate), typeof(C1TreeView), null);
			LineThicknessProperty = DependencyProperty.Register("LineThickness", typeof(double), typeof(C1TreeView), new PropertyMetadata(1.0));
			LineStrokeProperty = DependencyProperty.Register("LineStroke", typeof(Brush), typeof(C1TreeView), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
			ShowLinesProperty = DependencyProperty.Register("ShowLines", typeof(bool), typeof(C1TreeView), new PropertyMetadata(false));
			LineDashArrayProperty = DependencyProperty.Register("LineDashArray", typeof(DoubleCollection), typeof(C1TreeView), new PropertyMetadata((object)null));
			FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1TreeView), new PropertyMetadata(Visibility.Visible));
			DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1TreeView), new PropertyMetadata(Visibility.Visible));
			IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1TreeView), new PropertyMetadata(OnIsFocusedChanged));
			ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1TreeView), null);
			MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TreeView), null);
			SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1TreeView), null);

			// Makes the default theme style keyed on C1TreeView apply to this control.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TreeView), new FrameworkPropertyMetadata(typeof(C1TreeView)));
		}

		/// <summary>
		/// Runs once from the constructor. It licenses the control, makes it a tab stop, and wires
		/// keyboard, mouse, selection and load/unload handling. _selectionController must be
		/// created before RegisterSelectionListener subscribes to its event.
		/// </summary>
		private void Initialize()
		{
			C1.Util.Licensing.LicenseHelper.License(typeof(C1TreeView), this);
			// initialize
			this.IsTabStop = true;
			// Added with handledEventsToo set to true, so it still runs when a child has already
			// handled the key. It forwards only when keyboard focus is in a TextBox, which
			// includes the hidden auto-search box, so arrow keys navigate while a search is being
			// typed.
			this.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler((s, e) => {
                //UserControls used within C1TreeView inherit KeyDown event and C1TreeView handles this event.
                FrameworkElement fwe = PlatformIndependent.GetKeyboardFocusedElement() as FrameworkElement;
                if (fwe != null && fwe is System.Windows.Controls.TextBox)
                {
                    ProcessKeyDown(new C1KeyEventArgs(e));
                }
                
            }), true);
            
                // ForceMouseOver follows the pointer entering and leaving the tree.
                MouseEnter += (s, e) => { ForceMouseOver = true; };
                MouseLeave += (s, e) => { ForceMouseOver = false; };

		_dragDropManager = new C1DragDropManager();
		SelectedItems = new List<C1TreeViewItem>();
		// Single is also the registered default, so this assignment does not fire the change
		// callback.
		SelectionMode = C1SelectionMode.Single;
		_selectionController = new TreeSelectionModel();
		// Subscribed here and again by registerEventListeners. Because Loaded unregisters first,
		// exactly one subscription remains after load: +1 here, then -1 and +1 on Loaded.
		RegisterSelectionListener(true);
		_openedNodes = new List<WeakReference>();

		// Runs on every Loaded after the unregister step. It also copies the current SelectionMode
		// into the model, which covers mode changes made while the listener was detached.
		Action registerEventListeners = delegate
		{
		    RegisterDropTarget(true);
		    DragDrop += HandleDragDrop;
		    DragOver += HandleDragOver;
		    DragStart += HandleDragStart;
		    RegisterSelectionListener(true);
		    _selectionController.Mode = SelectionMode;
		};

		// Detaches everything registerEventListeners attached, empties the expanded-node and
		// flattened lists, and commits any header edit without moving focus.
		Action unregisterEventListeners = delegate
		{
		    RegisterDropTarget(false);
		    DragDrop -= HandleDragDrop;
		    DragOver -= HandleDragOver;
		    DragStart -= HandleDragStart;
		    RegisterSelectionListener(false);
		    if (_openedNodes != null)
		        _openedNodes.Clear();
		    if (_selectedNodesList != null)
		        _selectedNodesList.Clear();
		    FinishEditing(false, true);
		};

            // Unregistering first keeps repeated Loaded events from stacking duplicate handlers.
            Loaded += (s, e) =>
            {
                unregisterEventListeners();
                registerEventListeners();
            };
            Unloaded += (s, e) =>
            {
                unregisterEventListeners();
            };

            SetParentAndRoot(this, null);
		}

		/// <summary>
		/// Attaches or detaches the tree as a drop target of its drag manager, together with the
		/// manager's DragOver, DragDrop and DragStart events and the canvas's MouseMove. Removing
		/// with a new MouseEventHandler works because delegates compare equal by target and method.
		/// </summary>
		private void RegisterDropTarget(bool register)
		{
			_dragDropManager.RegisterDropTarget(this, register);
			if (register)
			{
				_dragDropManager.Canvas.MouseMove += new MouseEventHandler(HandleMouseMove);
				_dragDropManager.DragOver += OnDragOver;
				_dragDropManager.DragDrop += OnDragDrop;
				_dragDropManager.DragStart += OnDragStart;
			}
			else
			{
				_dragDropManager.DragOver -= OnDragOver;
				_dragDropManager.DragDrop -= OnDragDrop;
				_dragDropManager.DragStart -= OnDragStart;
				_dragDropManager.Canvas.MouseMove -= new MouseEventHandler(HandleMouseMove);
			}
		}

		/// <summary>
		/// Pairs the model's SelectionChanged with the tree's own SelectionModeChanged listener. It
		/// is called with false on Unloaded and with true on Loaded.
		/// </summary>
		private void RegisterSelectionListener(bool register)
		{
			if (register)
			{
				_selectionController.SelectionChanged += SelectionControllerSelectionChangedIndices;
				SelectionModeChanged += OnSelectionModeChanged;
			}
			else
			{
				SelectionModeChanged -= OnSelectionModeChanged;
				_selectionController.SelectionChanged -= SelectionControllerSelectionChangedIndices;
			}
		}

		/// <summary>
		/// Starts a system DoDragDrop with the Move effect when the pointer leaves the tree's
		/// bounds while the drag manager has a source. For example, with ActualWidth 200, a pointer
		/// at (210, 50) lies outside the rectangle. The data carries the item itself and, when
		/// present, the header text, which OnDrop in a receiving tree reads.
		/// </summary>
		private void HandleMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
		    Point point = e.GetPosition(this);
		    Rect rect = new Rect(0, 0, ActualWidth, ActualHeight);
		    if (!rect.Contains(point) && _dragDropSource != null && AllowDragDrop)
		    {
		        e.Handled = true;
		        DataObject data = new DataObject();
		        data.SetData(_dragDropSource);
		        if (_dragDropSource.Header != null)
		            data.SetData(DataFormats.Text, _dragDropSource.Header.ToString());
		        System.Windows.DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
		    }
		}

		/// <summary>
		/// Keeps the model's mode equal to SelectionMode and commits any header edit without moving
		/// focus.
		/// </summary>
		private void OnSelectionModeChanged(object sender, PropertyChangedEventArgs<C1SelectionMode> e)
		{
			_selectionController.Mode = SelectionMode;
			FinishEditing(false, false);
		}

		/// <summary>
		/// Turns the model's index selection back into items. For each selected index inside the
		/// snapshot, an item already in the old selection is removed from the copy; otherwise it is
		/// marked selected and recorded as added. What is left in the copy is deselected and
		/// reported as removed. Example: with old {A, B} and model {B, C}, B leaves the copy, C is
		/// added, and A remains and is deselected, so the event reports removed [A] and added [C].
		/// </summary>
		private void SelectionControllerSelectionChangedIndices(object sender, SelectionChangedEventArgs<Int32> e)
		{
            FinishEditing(false, false);
            IList oldSelection = new List<C1TreeViewItem>(SelectedItems);
            IList added = new List<C1TreeViewItem>();
            SelectedItems.Clear();
            foreach (Int32 selectedIndex in _selectionController.SelectedItems)
            {
                // An index past the snapshot ends the loop, so any indexes after it are skipped as
                // well.
                if (selectedIndex >= _selectedNodesList.Count)
                    break;

                if (((List<C1TreeViewItem>)oldSelection).Remove(_selectedNodesList[selectedIndex]) == false)
                {
                    _selectedNodesList[selectedIndex].IsSelected = true;
                    added.Add(_selectedNodesList[selectedIndex]);
                }
                SelectedItems.Add(_selectedNodesList[selectedIndex]);
            }
            foreach (C1TreeViewItem childNode in oldSelection)
            {
                childNode.IsSelected = false;
            }
            // SelectedItem follows the model's primary index, or becomes null when the model has
            // none or the index falls outside the snapshot.
            if (_selectionController.SelectedItem.HasValue)
            {
                if (_selectionController.SelectedItem.Value < _selectedNodesList.Count)
                    SelectedItem = _selectedNodesList[_selectionController.SelectedItem.Value];
                else
                    SelectedItem = null;
            }
            else
                SelectedItem = null;
            // Scrolls the new primary item into view before listeners are told.
            if (SelectedItem != null)
                SelectedItem.EnsureVisible();
            if (_selectionChanged != null)
                _selectionChanged(this, new System.Windows.Controls.SelectionChangedEventArgs(Selector.SelectionChangedEvent, oldSelection, added));
        }

		/// <summary>
		/// Called from OnApplyTemplate after the "Scroll" and "Root" parts are found. When
		/// virtualizing, it drops the cached panel, binds the scroll offsets and ensures a
		/// C1TreeViewPanel host. It then creates the hidden search box and moves the drop markers
		/// out of the template into the drag manager's canvas, where HandleDragOver positions them
		/// with Canvas.Left and Canvas.Top.
		/// </summary>
		private void PrepareTemplateParts()
		{
			if (IsVirtualizing)
			{
				_panel = null;
				AttachScrollViewer();
				FillPanel(this);
			}
			_dragDropLine = GetTemplateChild("DropLine") as FrameworkElement;
			_dragDropArrow = GetTemplateChild("DropArrow") as FrameworkElement;
			_hiddenTextBox = new TextBox();
			// handledEventsToo is true because a TextBox marks the text input it consumes as
			// handled.
			_hiddenTextBox.AddHandler(TextInputEvent, new TextCompositionEventHandler(HandleTextInput), true);
			// Zero size and no style keep the box invisible while it can still take focus.
			_hiddenTextBox.MinWidth = _hiddenTextBox.MinHeight = _hiddenTextBox.Width = _hiddenTextBox.Height = 0;
			_hiddenTextBox.Style = null;
			_hiddenTextBox.ContextMenu = null;
			_elementRoot.Children.Add(_hiddenTextBox);
			if (_dragDropLine != null && _dragDropManager != null)
            {
                _dragDropLine.RemoveFromParent();
                _dragDropManager.Canvas.Children.Add(_dragDropLine);
            }
            if (_dragDropArrow != null && _dragDropManager != null)
            {
                _dragDropArrow.RemoveFromParent();
                _dragDropManager.Canvas.Children.Add(_dragDropArrow);
            }
		}

		/// <summary>
		/// The box holds only the text typed since StartSearch last cleared it, so each call
		/// appends just the new characters to the buffer.
		/// </summary>
		private void HandleTextInput(object sender, TextCompositionEventArgs e)
		{
			StartSearch(_hiddenTextBox.Text);
		}

		/// <summary>
		/// Focus moves to the search box only when auto search is on, no header is being edited,
		/// and the template has been applied.
		/// </summary>
		internal void FocusSearchBox()
		{
			if (AutoSearch && _editedItem == null && _hiddenTextBox != null)
			{
				_hiddenTextBox.Focus();
			}
		}

		/// <summary>
		/// Items that are already C1TreeViewItem are used as their own containers; anything else
		/// gets a new C1TreeViewItem.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is C1TreeViewItem;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new C1TreeViewItem();
		}

		/// <summary>
		/// Undoes the preparation. It removes the container as a drag source, resets IsCleared, and
		/// clears the model's whole selection if this container was among the selected items.
		/// </summary>
		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			base.ClearContainerForItemOverride(element, item);
            UnregisterDragSource(element as C1TreeViewItem);
            if (element is C1TreeViewItem)
                (element as C1TreeViewItem).IsCleared = false;
			ClearContainerSelection(element);
		}

		/// <summary>
		/// Registers the container as a drag source and ensures a C1TreeViewPanel host for it when
		/// virtualizing. It then binds the tree's brushes and line settings onto the container and
		/// sets its Position.
		/// </summary>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			C1TreeViewItem node = element as C1TreeViewItem;
			RegisterDragSource(node);

			if (IsVirtualizing && node.IsPanelMissing())
			{
				FillPanel(node);
			}

            FrameworkElement _element = element as FrameworkElement;
            if (_element != null)
            {
                _element.SetBinding(Control.ForegroundProperty, this, tv => tv.Foreground);
                _element.SetBinding(C1TreeViewItem.SelectedBackgroundProperty, this, tv => tv.SelectedBackground);
                _element.SetBinding(C1TreeViewItem.MouseOverBrushProperty, this, tv => tv.MouseOverBrush);
                C1TreeViewItem _item = _element as C1TreeViewItem;
                if (_item != null)
                {
                    _item.SetBinding(C1TreeViewItem.ShowLinesProperty, this, x => x.ShowLines);
                    _item.SetBinding(C1TreeViewItem.LineStrokeProperty, this, x => x.LineStroke);
                    _item.SetBinding(C1TreeViewItem.LineThicknessProperty, this, x => x.LineThickness);
                    _item.SetBinding(C1TreeViewItem.LineDashArrayProperty, this, x => x.LineDashArray);
                    _item.Position = GetPositionInHierarchyForItem(item);
                    // A newly prepared last item becomes Leaf, so the item before it is recomputed
                    // because it is no longer last. Example: with 3 items, preparing index 2 makes
                    // it Leaf, and index 1 becomes Normal.
                    if (_item.Position == NodeKind.Leaf && this.Items.Count>1)
                    {
                        
                        var item1 = GetContainerFromIndex(this.Items.Count-2);
                        if(item1!=null)
                            item1.Position = GetPositionInHierarchyForIndex(this.Items.Count - 2);
                    }
                }
            }
		}

		#region DragDrop

		private DragDropEventHandler _onDragStart;
		/// <summary>
		/// Add and remove read the current delegate, combine or remove the handler, and swap the
		/// result in with Interlocked.CompareExchange. They retry whenever the field no longer
		/// holds the delegate that was read. The other events below use the same loop.
		/// </summary>
		public event DragDropEventHandler DragStart
		{
			add {
			    DragDropEventHandler oldHandler;
			    DragDropEventHandler newEventHandler;
			    do
			    {
			        oldHandler = _onDragStart;
			        newEventHandler = (DragDropEventHandler)Delegate.Combine(oldHandler, value);
			    }
                while (System.Threading.Interlocked.CompareExchange(ref _onDragStart, newEventHandler, oldHandler) != oldHandler);
			}
			remove {
			    DragDropEventHandler oldHandler;
			    DragDropEventHandler newEventHandler;
			    do
			    {
			        oldHandler = _onDragStart;
			        newEventHandler = (DragDropEventHandler)Delegate.Remove(oldHandler, value);
			    }
                while (System.Threading.Interlocked.CompareExchange(ref _onDragStart, newEventHandler, oldHandler) != oldHandler);
			}
		}

		/// <summary>
		/// OnDragStart
		/// </summary>
		protected virtual void OnDragStart(Object source, DragDropEventArgs e)
		{
			// The manager's DragStart reaches the tree through this method. With AllowDragDrop
			// false, the drag gets no effect and no DragStart handler runs, including the tree's
			// own HandleDragStart.
			if (AllowDragDrop == false)
			{
				e.Effect = DragDropEffect.None;
				return;
			}


			if (_onDragStart != null)
			{
			    _onDragStart.Invoke(source, e);
			}
		}

		private DragDropEventHandler _onDragOver;

		public event DragDropEventHandler DragOver {
			add
			{
			    DragDropEventHandler oldHandler;
			    DragDropEventHandler newEventHandler;
			    do
			    {
			        oldHandler = _onDragOver;
			        newEventHandler = (DragDropEventHandler)Delegate.Combine(oldHandler, value);
			    }
                while (System.Threading.Interlocked.CompareExchange(ref _onDragOver, newEventHandler, oldHandler) != oldHandler);
			}
			remove {
			    DragDropEventHandler oldHandler;
			    DragDropEventHandler newEventHandler;
			    do
			    {
			        oldHandler = _onDragOver;
			        newEventHandler = (DragDropEventHandler)Delegate.Remove(oldHandler, value);
			    }
                while (System.Threading.Interlocked.CompareExchange(ref _onDragOver, newEventHandler, oldHandler) != oldHandler);
			}
		}

		/// <summary>
		/// OnDragOver
		/// </summary>
		protected virtual void OnDragOver(Object source, DragDropEventArgs e)
		{
			// Same gate as OnDragStart; with drag and drop off, HandleDragOver never runs and the
			// markers are left as they were.
			if (AllowDragDrop == false)
			{
				e.Effect = DragDropEffect.None;
				return;
			}


			if (_onDragOver != null)
			{
			    _onDragOver.Invoke(source, e);
			}
		}

		private DragDropEventHandler _onDragDrop;

		public event DragDropEventHandler DragDrop
		{
			add{
			    DragDropEventHandler oldHandler;
			    DragDropEventHandler newEventHandler;
			    do
			    {
			        oldHandler = _onDragDrop;
			        newEventHandler = (DragDropEventHandler)Delegate.Combine(oldHandler, value);
			    }
                    while (System.Threading.Interlocked.CompareExchange(ref _onDragDrop, newEventHandler, oldHandler) != oldHandler);
            }
			remove {
                DragDropEventHandler oldHandler;
                DragDropEventHandler newEventHandler;
                do
                {
                    oldHandler = _onDragDrop;
                    newEventHandler = (DragDropEventHandler)Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _onDragDrop, newEventHandler, oldHandler) != oldHandler);
			}
		}

		/// <summary>
		/// OnDragDrop
		/// </summary>
		protected virtual void OnDragDrop(Object source, DragDropEventArgs e)
		{
			// Same gate; with drag and drop off, HandleDragDrop never moves a node.
			if (AllowDragDrop == false)
			{
				e.Effect = DragDropEffect.None;
				return;
			}


			if (_onDragDrop != null)
			{
			    _onDragDrop.Invoke(source, e);
			}
		}
		#endregion DragDrop

		private System.Windows.Controls.SelectionChangedEventHandler _selectionChanged;
		private SelectionChangingEventHandler _selectionChanging;
		private EventHandler<SourcedEventArgs> _itemClick;
		private EventHandler<SourcedEventArgs> _itemExpanding;
		private EventHandler<SourcedEventArgs> _itemExpanded;
		private EventHandler<SourcedEventArgs> _itemCollapsing;
		private EventHandler<SourcedEventArgs> _itemCollapsed;
		private EventHandler<AutoSearchBufferChangedEventArgs> _onAutoSearchBufferChanged;

		/// <summary>
		/// Raised by SelectionControllerSelectionChangedIndices after the IsSelected flags,
		/// SelectedItems and SelectedItem have been updated.
		/// </summary>
		public event System.Windows.Controls.SelectionChangedEventHandler SelectionChanged
		{
			add {
                System.Windows.Controls.SelectionChangedEventHandler oldHandler;
                System.Windows.Controls.SelectionChangedEventHandler newEventHandler;
                do
                {
                    oldHandler = _selectionChanged;
                    newEventHandler = (System.Windows.Controls.SelectionChangedEventHandler)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _selectionChanged, newEventHandler, oldHandler) != oldHandler);
			}
            remove {
                System.Windows.Controls.SelectionChangedEventHandler oldHandler;
                System.Windows.Controls.SelectionChangedEventHandler newEventHandler;
                do
                {
                    oldHandler = _selectionChanged;
                    newEventHandler = (System.Windows.Controls.SelectionChangedEventHandler)Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _selectionChanged, newEventHandler, oldHandler) != oldHandler);
			}
		}

        /// <summary>
        /// Raised by ChangeSelection before the selection is applied, and a handler that sets
        /// Cancel stops the change. Selections made by calling SelectItem directly skip this event.
        /// </summary>
        public event SelectionChangingEventHandler SelectionChanging
        {
            add {
                SelectionChangingEventHandler oldHandler;
                SelectionChangingEventHandler newEventHandler;
                do
                {
                    oldHandler = _selectionChanging;
                    newEventHandler = (SelectionChangingEventHandler)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _selectionChanging, newEventHandler, oldHandler) != oldHandler);
            }
            remove {
                SelectionChangingEventHandler oldHandler;
                SelectionChangingEventHandler newEventHandler;
                do
                {
                    oldHandler = _selectionChanging;
                    newEventHandler = (SelectionChangingEventHandler)Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _selectionChanging, newEventHandler, oldHandler) != oldHandler);
            }
        }

		/// <summary>
		/// Occurs when node item is clicked.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemClick
		{
			add
			{
                EventHandler<SourcedEventArgs> oldHandler;
                EventHandler<SourcedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _itemClick;
                    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _itemClick, newEventHandler, oldHandler) != oldHandler);
            }
			remove
			{
			EventHandler<SourcedEventArgs> oldHandler;
			EventHandler<SourcedEventArgs> newEventHandler;
			do
			{
			    oldHandler = _itemClick;
			    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Remove(oldHandler, value);
			}
            while (System.Threading.Interlocked.CompareExchange(ref _itemClick, newEventHandler, oldHandler) != oldHandler);
		}
		}

		/// <summary>
		/// occurs when ItemClick event occurs
		/// </summary>
		protected internal virtual void OnItemClick(SourcedEventArgs e)
		{

			// Handlers receive the tree itself as the sender.
			if (_itemClick != null)
			{
				_itemClick(this, e);
			}
		}

		/// <summary>
		/// This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemExpanding
		{
			add{
                
                EventHandler<SourcedEventArgs> oldHandler;
                EventHandler<SourcedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _itemExpanding;
                    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _itemExpanding, newEventHandler, oldHandler) != oldHandler);
            }
			remove{
			EventHandler<SourcedEventArgs> oldHandler;
			EventHandler<SourcedEventArgs> newEventHandler;
			do
			{
			    oldHandler = _itemExpanding;
			    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Remove(oldHandler, value);
			}
            while (System.Threading.Interlocked.CompareExchange(ref _itemExpanding, newEventHandler, oldHandler) != oldHandler);
		}
		}

		/// <summary>
		///This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		protected internal virtual void OnItemExpanding(SourcedEventArgs e)
		{
			if (_itemExpanding != null)
			{
				_itemExpanding(this, e);
			}
		}

		/// <summary>
		/// This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemExpanded
		{
			add{
                EventHandler<SourcedEventArgs> oldHandler;
                EventHandler<SourcedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _itemExpanded;
                    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _itemExpanded, newEventHandler, oldHandler) != oldHandler);
            }
			remove{
			EventHandler<SourcedEventArgs> oldHandler;
			EventHandler<SourcedEventArgs> newEventHandler;
			do
			{
			    oldHandler = _itemExpanded;
			    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Remove(oldHandler, value);
			}
            while (System.Threading.Interlocked.CompareExchange(ref _itemExpanded, newEventHandler, oldHandler) != oldHandler);
		}
		}

		/// <summary>
		///This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		protected internal virtual void OnItemExpanded(SourcedEventArgs e)
		{
			if (_itemExpanded != null)
			{
				_itemExpanded(this, e);
			}
		}

		/// <summary>
		/// This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemCollapsing
		{
			add{
                EventHandler<SourcedEventArgs> oldHandler;
                EventHandler<SourcedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _itemCollapsing;
                    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _itemCollapsing, newEventHandler, oldHandler) != oldHandler);
            }
			remove{
			EventHandler<SourcedEventArgs> oldHandler;
			EventHandler<SourcedEventArgs> newEventHandler;
			do
			{
			    oldHandler = _itemCollapsing;
			    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Remove(oldHandler, value);
			}
            while (System.Threading.Interlocked.CompareExchange(ref _itemCollapsing, newEventHandler, oldHandler) != oldHandler);
		}
		}

		/// <summary>
		///This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		protected internal virtual void OnItemCollapsing(SourcedEventArgs e)
		{
			if (_itemCollapsing != null)
			{
				_itemCollapsing(this, e);
			}
		}

		/// <summary>
		/// This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		public event EventHandler<SourcedEventArgs> ItemCollapsed
		{
			add{
                EventHandler<SourcedEventArgs> oldHandler;
                EventHandler<SourcedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _itemCollapsed;
                    newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _itemCollapsed, newEventHandler, oldHandler) != oldHandler);
			}
			remove{
			 EventHandler<SourcedEventArgs> oldHandler;
			 EventHandler<SourcedEventArgs> newEventHandler;
			 do
			 {
			     oldHandler = _itemCollapsed;
			     newEventHandler = (EventHandler<SourcedEventArgs>)Delegate.Remove(oldHandler, value);
			 }
             while (System.Threading.Interlocked.CompareExchange(ref _itemCollapsed, newEventHandler, oldHandler) != oldHandler);
			}
		}

		/// <summary>
		///This event occurs every time when IsExpanded property is being changed.
		/// </summary>
		protected internal virtual void OnItemCollapsed(SourcedEventArgs e)
		{
			if (_itemCollapsed != null)
			{
				_itemCollapsed(this, e);
			}
		}

		public event EventHandler<AutoSearchBufferChangedEventArgs> AutoSearchBufferChanged
		{
			add
			{
                EventHandler<AutoSearchBufferChangedEventArgs> oldHandler;
                EventHandler<AutoSearchBufferChangedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _onAutoSearchBufferChanged;
                    newEventHandler = (EventHandler<AutoSearchBufferChangedEventArgs>)Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _onAutoSearchBufferChanged, newEventHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<AutoSearchBufferChangedEventArgs> oldHandler;
                EventHandler<AutoSearchBufferChangedEventArgs> newEventHandler;
                do
                {
                    oldHandler = _onAutoSearchBufferChanged;
                    newEventHandler = (EventHandler<AutoSearchBufferChangedEventArgs>)Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _onAutoSearchBufferChanged, newEventHandler, oldHandler) != oldHandler);
            }
		}

		/// <summary>
		/// Handlers run only while AutoSearch is on. They can fill the args' Indexes with an index
		/// path, which StartSearch then uses instead of its own search.
		/// </summary>
		protected internal virtual void OnAutoSearchBufferChanged(AutoSearchBufferChangedEventArgs e)
		{
			if (_onAutoSearchBufferChanged != null && AutoSearch)
			{
				_onAutoSearchBufferChanged(this, e);
			}
		}
		#region
		/// <summary>
		/// Outside design mode, any change first drops the current selection, because model indexes
		/// refer to the old snapshot. On Remove, every realized top-level container gets its
		/// Position recomputed. New C1HierarchicalPresenter items get this tree as parent and root,
		/// and Reset clears the selection again.
		/// </summary>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			if (!PlatformIndependent.IsInDesignMode(this))
			{
				BuildItemsCollection();
			}
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				for (Int32 i = 0; i < Items.Count; i++)
				{
					C1TreeViewItem treeViewItem = GetContainerFromIndex(i);
					if (treeViewItem != null)
					{
						 treeViewItem.Position = GetPositionInHierarchyForIndex(i);
					}
				}
			}

			if (e.NewItems != null)
			{
				foreach (object _item in e.NewItems)
				{
					C1HierarchicalPresenter hierarchy = _item as C1HierarchicalPresenter;
					if (hierarchy != null)
					{
						hierarchy.SetParentAndRoot(this, this);
					}
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ClearSelection();
			}
		}
		#endregion

		#region added

		/// <summary>
		/// Clears only when the model holds at least one index, so an empty selection causes no
		/// work.
		/// </summary>
		internal void BuildItemsCollection()
		{
			if(_selectionController != null && _selectionController.SelectedItems.Count != 0)
			{
				ClearSelection();
			}
		}

		/// <summary>
		/// With Ctrl or Shift held, the key is ignored entirely, including navigation. Example with
		/// the default 400 ms: keys at 0 ms and 300 ms keep the buffer, while a key at 1000 ms sees
		/// 700 ms elapsed and empties it.
		/// </summary>
		internal void ProcessAutoSearchKey(C1KeyEventArgs e)
		{
			if(KeyboardUtil.Ctrl || KeyboardUtil.Shift)
			{
				return;
			}

			if(AutoSearch && _editedItem == null)
			{
				long ticks = DateTime.Now.Ticks;
				TimeSpan autoSearchTicks = new TimeSpan(ticks - _autoSearchCurrentTicks);
				_autoSearchCurrentTicks = ticks;

				if (autoSearchTicks.TotalMilliseconds >= AutoSearchResetDelay)
				{
					_autoSearchBuffer = string.Empty;
				}
			}
			ProcessKeyDown(e);
		}

		/// <summary>
		/// Appends to the buffer and raises AutoSearchBufferChanged. The index path comes from the
		/// internal FindNodeByString only when nobody handles that event and the tree is
		/// virtualizing; otherwise it is whatever the handlers put into the args. A failed search
		/// empties the buffer, so the next key starts a new search.
		/// </summary>
		private void StartSearch(string key)
		{
            _wasFoundNode = false;

			if(!AutoSearch)
			{
				return;
			}

			_autoSearchBuffer += key;
			var args = new AutoSearchBufferChangedEventArgs(_autoSearchBuffer);
			OnAutoSearchBufferChanged(args);

            List<int> resultNodeIndexes;
            if (_onAutoSearchBufferChanged == null && IsVirtualizing)
			    resultNodeIndexes = FindNodeByString(_autoSearchBuffer);
            else
                resultNodeIndexes = args.Indexes;

			if(!TryFindNodeByString(_autoSearchBuffer, resultNodeIndexes))
			{
				_autoSearchBuffer = string.Empty;
			}
			_hiddenTextBox.Text = string.Empty;
		}

		/// <summary>
		/// Moves the selection according to the key. The starting node is SelectedItem; when
		/// nothing is selected, it is the item the key event came from, which is then focused and
		/// selected. Keys that only expand or collapse set the node to null so the selection stays
		/// where it is. When virtualizing, the new selection is posted to the dispatcher so it
		/// applies after the pending layout.
		/// </summary>
		private void ProcessKeyDown(C1KeyEventArgs e)
		{
			if(KeyboardNavigation == false) return;

			C1TreeViewItem currentNode = SelectedItem;

			if (currentNode == null)
			{
				currentNode = e.Args.OriginalSource as C1TreeViewItem;
				if (currentNode == null)
				{
					FrameworkElement element = e.Args.OriginalSource as FrameworkElement;
					currentNode = VTreeHelper.GetParentOfType(element, typeof (C1TreeViewItem)) as C1TreeViewItem;
				}
				if (currentNode!=null)
				{
					currentNode.Focus();
					currentNode.IsSelected = true;

				}
			}

			bool handled = false;
			if (currentNode != null)
			{
				// Keys are ignored while the starting node is disabled or not visible.
				if(currentNode.IsEnabled == false || currentNode.Visibility != Visibility.Visible)
				{
					return;
				}
				switch (e.Key)
				{
					case Key.Down:
						currentNode = currentNode.NextVisibleNode;
						handled = true;
						break;
					case Key.Up:
						currentNode = currentNode.PrevVisibleNode;
						handled = true;
						break;
					// Right expands a collapsed node that has children and otherwise moves to the
					// next visible node. Left, below, collapses an expanded node and otherwise
					// moves to the parent.
					case Key.Right:
						if (!currentNode.IsExpanded && currentNode.Items.Count > 0)
					{
						currentNode.Expand();
						currentNode = null;
					}
						else
						{
							currentNode = currentNode.NextVisibleNode;
						}
						handled = true;
						break;
					case Key.Left:
						if(currentNode.IsExpanded)
					{
						currentNode.Collapse();
						currentNode = null;
					}
						else
						{
							currentNode = currentNode.ParentItem;
						}
						handled = true;
						break;
					// When virtualizing, Home and End go through GoToStart and GoToEnd and return
					// at once. Otherwise they walk visible nodes to the first or last one.
					case Key.Home:
						if (IsVirtualizing)
						{
							GoToStart();
							handled = true;
							return;
						}
						while ((currentNode.PrevVisibleNode != null))
						{
							currentNode = currentNode.PrevVisibleNode;
						}
						handled = true;
						break;
					case Key.End:
						if (IsVirtualizing)
						{
							GoToEnd();
							handled = true;
							return;
						}
						while ((currentNode.NextVisibleNode != null))
						{
							currentNode = currentNode.NextVisibleNode;
						}
						handled = true;
						break;
					case Key.PageDown:
					case Key.PageUp:
						currentNode = GoPage(currentNode, e.Key);
						handled = true;
						break;
					case Key.Add:
						if (currentNode.IsExpanded == false && currentNode.Items.Count > 0)
						{
							currentNode.Expand();
							currentNode = null;
						}
						handled = true;
						break;
					case Key.Subtract:
						if (currentNode.IsExpanded)
						{
							currentNode.Collapse();
							currentNode = null;
						}
						handled = true;
						break;
					case Key.F2:
						StartEditing(currentNode);
						handled = true;
						break;
					case Key.Enter:
						FinishEditing(false, true);
						handled = true;
						break;
					case Key.Escape:
						FinishEditing(true, true);
						handled = true;
						break;
					// IME keys, Space and unlisted keys return without marking the event handled,
					// which leaves them to other handlers.
					case Key.ImeConvert:
					case Key.ImeNonConvert:
					case Key.ImeAccept:
					case Key.ImeModeChange:
					case Key.Space:
						return;
					case Key.Apps:
						handled = true;
						break;
						default:
						return;
				}
				if (IsVirtualizing)
				{
					if (currentNode != null)
					PlatformIndependent.BeginInvoke(Dispatcher, new Action(() => currentNode.IsSelected = true));
				}
				else
				{
					if(currentNode != null)
						currentNode.IsSelected = true;
				}
				e.Handled = handled;
			}
		}

		/// <summary>
		/// Walks visible nodes from the start node while the summed header heights fit in the
		/// viewport. Example: viewport 100 and headers 20 each; the sum starts at 20, four more
		/// nodes bring it to 100, and the next would make 120, so the result is 4 nodes away.
		/// Key.Prior and Key.PageUp are the same enum value, so PageUp walks upward. When
		/// virtualizing it also scrolls: up by the summed height, or down by the sum minus the last
		/// node's height.
		/// </summary>
		private C1TreeViewItem GoPage(C1TreeViewItem node, Key key)
		{
			var containerHeight = node.HeaderSize.Height;
			var pageSizeScrollOffset = _elementScroll.ViewportHeight;

			while (true)
			{
				var next = key == Key.Prior ? node.PrevVisibleNode : node.NextVisibleNode;

				if (next == null || (containerHeight + next.HeaderSize.Height) > pageSizeScrollOffset) break;

				containerHeight += next.HeaderSize.Height;
				node = next;
			}

			if (IsVirtualizing)
			{
				if (key == Key.Prior)
					ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - containerHeight);
				else
					ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + (containerHeight - node.HeaderSize.Height));
			}
			return node;
		}

		public void StartEditing()
		{
			StartEditing(SelectedItem);
		}
		/// <summary>
		/// Commits any current edit first, then does nothing more if there is no EditTemplate or no
		/// item.
		/// </summary>
		public void StartEditing(C1TreeViewItem item)
		{
			FinishEditing(false, false);

			if (EditTemplate == null)
				return;

			if (item == null)
				return;

			_editedItem = item;
			_editedItem.BeginHeaderEdit();
		}

		public void FinishEditing()
		{
			FinishEditing(false, true);
		}

		/// <summary>
		/// Does nothing when no header is being edited. cancel is passed to EndHeaderEdit, and
		/// focusElement moves focus back to the edited item before the reference is dropped.
		/// </summary>
		public void FinishEditing(Boolean cancel, Boolean focusElement)
		{
			if (_editedItem == null) return;

			_editedItem.EndHeaderEdit(cancel);
			if (focusElement)
			{
				_editedItem.Focus();
			}
			_editedItem = null;
		}

		/// <summary>
		/// Selects the node for the search. A handler-supplied path is selected along that path,
		/// and when virtualizing the path is opened and selected. Otherwise it scans visible nodes
		/// starting after the selected one, wrapping to the first enabled visible node, until it
		/// comes back to the start; with no selection it finds nothing. Matching is a
		/// case-insensitive prefix test, and an exact match empties the buffer. Example: buffer
		/// "ap" with "Apple" selected skips "Banana" and selects "Apricot".
		/// </summary>
		private bool TryFindNodeByString(string text, List<int> indexes)
		{
            if (_onAutoSearchBufferChanged != null && indexes != null && indexes.Count != 0)
            {
                return SelectItem(indexes);
            }
            if (IsVirtualizing)
            {
                if (indexes == null || indexes.Count == 0)
                     return false;
                OpenAndSelectNode(indexes);
                _autoSearchBuffer = String.Empty;
                return true;
            }

            var currentNode = SelectedItem;
			var foundNode = currentNode;
            if (foundNode != null)
            {
                foundNode = foundNode.NextVisibleNode;
                if (foundNode == null)
                {
                    foundNode = FindFirstEnabledAndVisibleItem(true);
                }
                while (foundNode != null && foundNode != currentNode)
                {
					string temp = foundNode.Header != null ? GetTreeViewItemHeaderAsString(foundNode) : "";
                    if (string.IsNullOrEmpty(text) == false && string.IsNullOrEmpty(temp) == false && temp.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (temp == text)
                            _autoSearchBuffer = string.Empty;
                        foundNode.IsSelected = true;
                        return true;
                    }
                    foundNode = foundNode.NextVisibleNode;
                    if (foundNode == null)
                        foundNode = FindFirstEnabledAndVisibleItem(true);
                }
                // Reached when the scan comes back to the starting node without a match. Focus
                // goes to that node's header and then into its first focusable element.
                foundNode._elementHeader.Focus();
                foundNode._elementHeader.MoveFocus(new TraversalRequest (FocusNavigationDirection.First));
            }
			return false;
		}

		/// <summary>
		/// Reads Items[0], so the tree needs at least one item.
		/// </summary>
		private C1TreeViewItem FindFirstEnabledAndVisibleItem(bool checkVisibility)
		{
			var current = (C1TreeViewItem)GetContainer(Items[0]);

			while (current != null && (!current.IsEnabled || (checkVisibility && current.Visibility != Visibility.Visible)))
				current = checkVisibility ? current.NextVisibleNode : current.NextNode;

			return current;
		}

		private string GetTreeViewItemHeaderAsString(C1TreeViewItem item)
		{
			return ItemConverter.ConvertToString(item);
		}
		#endregion

		#region FindNode
		/// <summary>
		/// Returns the descendant found by FindDescendant whose string form equals text under
		/// String.CompareTo, which is culture-sensitive and case-sensitive. ToString is used when
		/// no ItemConverter is set.
		/// </summary>
		public C1TreeViewItem FindItem(String text)
		{
		    return FindDescendant((tvi, e) => (ItemConverter == null ? tvi.ToString() : ItemConverter.ConvertToString(tvi)).CompareTo(e) == 0, text, this) as C1TreeViewItem;
		}

		#endregion

		#region GetNode
		/// <summary>
		/// Hit-tests by height only. In item order, the last item whose top lies above the point's
		/// Y wins, and the search descends into expanded items. Example: with tops at 0, 20 and 40
		/// and Y = 30, the first two qualify and the third ends the loop, so the second item or one
		/// of its expanded descendants is returned.
		/// </summary>
		public C1TreeViewItem GetNode(Point position)
		{
			return GetNode(null, this, position);
		}

		/// <summary>
		/// Item tops are measured in root-visual coordinates, so the point must be given in the
		/// same space. Any exception ends the walk and returns the best item found so far.
		/// </summary>
		private C1TreeViewItem GetNode(C1TreeViewItem prevItem, C1HierarchicalPresenter presenter, Point p)
		{
			var found = prevItem;
			try
			{
				var trav = UIElementEx.C1GetRootVisual(this);
				foreach (var item in presenter.Items)
				{
					C1TreeViewItem newItem = (C1TreeViewItem)presenter.GetContainer(item);
					// When virtualizing, containers that are null or whose IsCleared is false are
					// skipped.
					if (IsVirtualizing && (newItem == null || newItem.IsCleared == false))
						continue;
					var rp = newItem.TransformToVisual(trav).Transform(new Point(0, 0));
					if ((p.Y - rp.Y) <= 0)
						break;
					found = newItem;

					{
						if (newItem.IsExpanded && newItem.Items.Count > 0)
						{
							found = GetNode(found, newItem, p);
						}
					}
				}
			}
			catch {}

			return found;
		}
		#endregion

		#region SelectNode
		/// <summary>
		/// Selects with multiSelect set to true.
		/// </summary>
		internal void SelectItem(C1TreeViewItem item)
		{
			SelectItem(item, true);
		}

		/// <summary>
		/// Passes multiSelect as the opposite of the item's current IsSelected.
		/// </summary>
		internal void ToggleSelection(C1TreeViewItem item)
		{
			ChangeSelection(item, !item.IsSelected);
		}

		/// <summary>
		/// Rebuilds the snapshot and, when the item is in it, computes added and removed lists for
		/// the current mode. It raises SelectionChanging with them and, if not cancelled, passes
		/// the item's index to the model. The lists only preview the change; the model decides what
		/// actually gets selected.
		/// </summary>
		internal void ChangeSelection(C1TreeViewItem item, Boolean multiSelect)
		{
			_selectedNodesList = this.ToList<C1TreeViewItem>();

			if (_selectedNodesList.Count > 0 && _selectedNodesList.IndexOf(item) >= 0)
            {
                IList added = new List<C1TreeViewItem>();
                IList removed = new List<C1TreeViewItem>();
                switch (SelectionMode)
                {
                    case C1SelectionMode.Multiple:
                        SelectItemModeMultiple(added, removed, item);
                        break;
                    case C1SelectionMode.Single:
                        SelectItemModeSingle(added, removed, item);
                        break;
                    case C1SelectionMode.Extended :
                        SelectItemModeExtended(added, removed, item);
                        break;
                }
                SelectionChangingEventArgs selectionArgs = new SelectionChangingEventArgs(removed, added);
                if (_selectionChanging != null)
                    _selectionChanging(this, selectionArgs);
                if (!selectionArgs.Cancel)
                    SelectItem(item, multiSelect);
            }
        }

		/// <summary>
		/// Single: everything currently selected is reported as removed, and the target becomes the
		/// anchor.
		/// </summary>
		private void SelectItemModeSingle(IList toSelect, IList toUnselect, C1TreeViewItem target)
		{
			foreach (var currentlySelected in SelectedItems.ToList())
				toUnselect.Add(currentlySelected);

			_lastSelectedNodeIndex = _selectedNodesList.IndexOf(target);

			toSelect.Add(target);
            }
            
		/// <summary>
		/// Toggle: a selected target is reported as removed and the anchor is kept; an unselected
		/// target is added and becomes the anchor.
		/// </summary>
		private void SelectItemModeToggle(IList toSelect, IList toUnselect, C1TreeViewItem target)
		{
			if (SelectedItems.Contains(target))
			{
				toUnselect.Add(target);
		}
			else
			{
				toSelect.Add(target);
				_lastSelectedNodeIndex = _selectedNodesList.IndexOf(target);
			}
		}

		/// <summary>
		/// Reports every unselected item between the anchor and the target, inclusive and in either
		/// direction, as added; the anchor is not moved. Example: anchor 2 and target 5 give 2..5,
		/// and anchor 4 and target 1 give 1..4.
		/// </summary>
		private void SelectItemModeRange(IList toSelect, IList toUnselect, C1TreeViewItem target1)
		{
			int targetIndex;
			int lastSelectedIndex = 0;

			if (_selectedNodesList.IndexOf(target1) > _lastSelectedNodeIndex)
			{
				targetIndex = _lastSelectedNodeIndex;
				lastSelectedIndex = _selectedNodesList.IndexOf(target1);
			}
			else
			{
				targetIndex = _selectedNodesList.IndexOf(target1);
				lastSelectedIndex = _lastSelectedNodeIndex;
			}

			for (Int32 i = targetIndex; i <= lastSelectedIndex; i++)
			{
                if (i >= _selectedNodesList.Count)
                    break;
				if (SelectedItems.Contains(_selectedNodesList[i]) == false)
				toSelect.Add(_selectedNodesList[i]);
			}
		}

		/// <summary>
		/// Takes a range from the anchor, then moves the anchor to the target.
		/// </summary>
		private void SelectItemModeMultiple(IList toSelect, IList toUnselect, C1TreeViewItem target)
		{
			SelectItemModeRange(toSelect, toUnselect, target);
			_lastSelectedNodeIndex = _selectedNodesList.IndexOf(target);
		}

		/// <summary>
		/// Ctrl+Shift extends a range and moves the anchor, Ctrl toggles, Shift extends without
		/// moving the anchor, and no modifier selects a single item.
		/// </summary>
		private void SelectItemModeExtended(IList toSelect, IList toUnselect, C1TreeViewItem target)
		{
			if (KeyboardUtil.Ctrl && KeyboardUtil.Shift)
			{
				SelectItemModeMultiple(toSelect, toUnselect, target);
			}
			else if (KeyboardUtil.Ctrl)
			{
				SelectItemModeToggle(toSelect, toUnselect, target);
			}
			else if (KeyboardUtil.Shift)
			{
				SelectItemModeRange(toSelect, toUnselect, target);
			}
			else
			{
				SelectItemModeSingle(toSelect, toUnselect, target);
			}
		}

		/// <summary>
		/// Returns at once on re-entry or when there is no model. Otherwise it flattens the tree
		/// and passes the item's index to the model, whose SelectionChanged updates the items and
		/// raises the public event. Items outside the flattened list are ignored.
		/// </summary>
		internal void SelectItem(C1TreeViewItem item, Boolean multiSelect)
		{
			if (_isSelecting || _selectionController == null)
				return;

			_isSelecting = true;
			_selectedNodesList = this.ToList<C1TreeViewItem>();

			if (_selectedNodesList.Count > 0 && _selectedNodesList.IndexOf(item) >= 0)
            {
                _selectionController.SelectItem(_selectedNodesList.IndexOf(item), multiSelect);
            }
			_isSelecting = false;
		}

		/// <summary>
		/// If the container was selected, the model's whole selection is cleared, not just that
		/// item.
		/// </summary>
		internal void ClearContainerSelection(object container)
		{
			if (_isSelecting || _selectionController == null)
				return;

			_isSelecting = true;
			C1TreeViewItem item = container as C1TreeViewItem;
			if (item != null && SelectedItems.Contains(item))
			{
				_selectionController.ClearSelection();
			}
			_isSelecting = false;
		}

		/// <summary>
		/// Also resets the range anchor to the first item.
		/// </summary>
		internal void ClearSelection()
		{
			if (_isSelecting)
				return;

			_isSelecting = true;
			if (_selectionController != null)
			{
				_selectionController.ClearSelection();
			}
			_lastSelectedNodeIndex = 0;
			_isSelecting = false;
		}
		#endregion

		#region Expanding

		/// <summary>
		/// Only in Single mode: closes every tracked node that is not an ancestor of item, then
		/// tracks item. Multiple mode tracks nothing.
		/// </summary>
		internal void TrackExpandedItem(C1TreeViewItem item)
		{
			if (ExpandMode == C1.WPF.ExpandMode.Single)
			{
				CloseAllOtherNodes(item);
				_openedNodes.Add(new WeakReference(item));
			}
		}

		/// <summary>
		/// Removes the first live reference to item. It is skipped while CloseAllOtherNodes is
		/// running.
		/// </summary>
		internal void UntrackExpandedItem(C1TreeViewItem item)
		{
			if (ExpandMode == C1.WPF.ExpandMode.Single && _isNodeClosing == false)
			{
				for (Int32 i = 0; i < _openedNodes.Count; i++)
				{
					if (_openedNodes[i].IsAlive == false)
						continue;

					if (_openedNodes[i].Target == item)
					{
						_openedNodes.RemoveAt(i);
						break;
					}
				}
			}
		}

		#region Close all other nodes in single expanding mode

		/// <summary>
		/// Collapses each tracked node that is not an ancestor of currentNode and drops it from
		/// _openedNodes, so expanding a nested node keeps its parents open. Dead references are
		/// left in place.
		/// </summary>
		private void CloseAllOtherNodes(C1TreeViewItem currentNode)
		{
			if (ExpandMode == C1.WPF.ExpandMode.Single)
			{
				// Lock the collection
				_isNodeClosing = true;

				// Make copy of the list
				List<WeakReference> opened = _openedNodes.ToList();

				// Close all items but our ancestors
				for (Int32 i = 0; i < opened.Count; i++)
				{
					if (opened[i].IsAlive == false || ((C1TreeViewItem)opened[i].Target).IsAncestorOf(currentNode))
						continue;

					((C1TreeViewItem)opened[i].Target).IsExpanded = false;
					_openedNodes.Remove(opened[i]);
				}

				_isNodeClosing = false;
			}
		}

		/// <summary>
		/// Switching to Multiple forgets all tracked nodes; switching to Single starts tracking
		/// from the next expansion.
		/// </summary>
		private void OnExpandModeChanged(ExpandMode oldValue)
		{
			if (ExpandMode == C1.WPF.ExpandMode.Multiple)
			{
				_openedNodes.Clear();
			}
		}

		#endregion

		#endregion

		#region DragDrop
		/// <summary>
		/// Reached through OnDragStart. It records the node being dragged, or null when the source
		/// is not a C1TreeViewItem.
		/// </summary>
		private void HandleDragStart(object sender, DragDropEventArgs e)
		{
			_dragDropSource = e.DragSource as C1TreeViewItem;
		}

		/// <summary>
		/// Built-in drop feedback. It runs only when exactly one handler is attached to DragOver,
		/// which after Loaded is the tree's own, so attaching any other handler turns it off. It
		/// hides both markers, then shows one for the node under the pointer unless that node is
		/// the dragged node or one of its descendants.
		/// </summary>
		private void HandleDragOver(object sender, DragDropEventArgs e)
		{
			if (_onDragOver.GetInvocationList().Length == 1)
			{
				_dragDropLine.Visibility = Visibility.Collapsed;
				_dragDropArrow.Visibility = Visibility.Collapsed;
				e.Effect = DragDropEffect.None;
				_betweenItemChildren = false;


				C1TreeViewItem uiItem = GetNode(e.GetPosition(null));
				if (uiItem != null && AreInRelation(e.DragSource as C1HierarchicalPresenter, uiItem))
				{
					Point marker = uiItem.TransformToVisual(_dragDropManager.Canvas).Transform(new Point(0, 0));
					Point pos = e.GetPosition(uiItem);

					Double height = uiItem.RenderSize.Height / 4;
					FrameworkElement indicator = _dragDropLine;
					if (pos.Y > height && pos.Y < height * 3)
					{
						indicator = _dragDropArrow;
						marker.Y = marker.Y + height * 2;
						_betweenItemChildren = true;
					}
					else if (pos.Y >= height * 3)
					{
						marker.Y = marker.Y + uiItem.RenderSize.Height;
					}

					// Centers the marker vertically on the chosen Y.
					marker.Y = marker.Y - indicator.RenderSize.Height / 2;

					indicator.SetValue(Canvas.LeftProperty, marker.X);
					indicator.SetValue(Canvas.TopProperty, marker.Y);

					indicator.Visibility = Visibility.Visible;

					e.Effect = DragDropEffect.Move;
				}
			}
		}

		/// <summary>
		/// Built-in move. It runs only when the tree's own handler is the sole DragDrop subscriber
		/// and the drag had an effect. It removes the source from its parent's list and inserts it
		/// into the target's list, preferring each parent's ItemsSource over Items.
		/// </summary>
		private void HandleDragDrop(object sender, DragDropEventArgs e)
		{
			if (_onDragDrop.GetInvocationList().Length == 1 && e.Effect != DragDropEffect.None)
			{
				C1TreeViewItem source = e.DragSource as C1TreeViewItem;
				if (source != null)
				{
					C1TreeViewItem target = GetNode(e.GetPosition(null));
					if (target != null)
					{
						Int32 sourceIndex = source.Index;
						Int32 targetIndex = target.Index;
						IList sourceNodes = source.ParentPresenter.Items;
						if (source.ParentPresenter.ItemsSource != null)
							sourceNodes = source.ParentPresenter.ItemsSource as IList;
						IList targetNodes = target.ParentPresenter.Items;
						if (target.ParentPresenter.ItemsSource != null)
							targetNodes = target.ParentPresenter.ItemsSource as IList;

						// check if in children
						// There is no need to change sourceIndex 'cause sourceNodes must be != targetNodes
						if (_betweenItemChildren)
						{
							targetNodes = target.Items;
							if (target.ItemsSource != null)
							    targetNodes = target.ItemsSource as IList;
							targetIndex = 0;
						}
						else
						{
							// The lower half of the target means insert after it. Example in one
							// list: source 1, target 4, pointer in the lower half gives 5, and
							// then 4 once the source's removal is accounted for.
							if (e.GetPosition(target).Y > (target.RenderSize.Height / 2))
							{
								targetIndex++;
							}
							if (sourceNodes == targetNodes)
							{
								if (sourceIndex < targetIndex)
								{
									// Moving the node down within the same list: removing it first shifts the target index
									targetIndex--;
								}
							}
						}



						// Nothing moves when either list is null or read-only.
						if (sourceNodes != null && targetNodes != null && !sourceNodes.IsReadOnly && !targetNodes.IsReadOnly)
						{
							// When the list does not contain the container, the header is used as
							// the entry to remove and insert instead.
							Object sourceNode = sourceNodes.IndexOf(source) == -1 ? source.Header : (Object)source;
							sourceNodes.Remove(sourceNode);
							targetNodes.Insert(targetIndex, sourceNode);
						}
					}
				}
			}
		}
		#endregion

		#endregion Private API

		#region Panel manage

		/// <summary>
		/// When the source has an ItemsPanel that does not produce a C1TreeViewPanel, replaces it
		/// with one that does. LoadContent creates a throwaway panel only to test its type. A null
		/// ItemsPanel is left unchanged.
		/// </summary>
		internal void FillPanel(ItemsControl source)
		{
			var panelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(C1TreeViewPanel)));

			if (source.ItemsPanel != null)
			{
				var panel = source.ItemsPanel.LoadContent() as C1TreeViewPanel;
				if (panel == null)
				{
					source.ItemsPanel = panelTemplate;
				}
			}
		}

		/// <summary>
		/// Scrolling or resizing the viewer then re-measures the panel through the offset callbacks
		/// and OnScrollSizeChanged.
		/// </summary>
		private void AttachScrollViewer()
		{
			this.SetBinding(HorizontalOffsetProperty, new Binding { Path = new PropertyPath("HorizontalOffset"), Source = _elementScroll });
			this.SetBinding(VerticalOffsetProperty, new Binding { Path = new PropertyPath("VerticalOffset"), Source = _elementScroll });

			_elementScroll.SizeChanged += OnScrollSizeChanged;
		}

		#endregion Panel manage

		/// <summary>
		/// Each container becomes a drag source for Move with no modifier key.
		/// </summary>
		internal void RegisterDragSource(C1TreeViewItem source)
		{
			if (source != null && _dragDropManager != null)
				_dragDropManager.RegisterDragSource(source, DragDropEffect.Move, ModifierKeys.None, true);
		}

		internal void UnregisterDragSource(C1TreeViewItem source)
		{
			if (source != null && _dragDropManager != null)
				_dragDropManager.RegisterDragSource(source, DragDropEffect.None, ModifierKeys.None, false);
		}

		/// <summary>
		/// True only when both exist and the target is neither the source nor a descendant of it.
		/// </summary>
		private Boolean AreInRelation(C1HierarchicalPresenter source, C1HierarchicalPresenter target)
		{
			return (source != null) && (target != null) && (!source.IsAncestorOf(target) && source != target);
		}

		/// <summary>
		/// Handles WPF system drops, such as those started by HandleMouseMove. Text data is
		/// preferred and becomes a new item whose header is the text; otherwise the dragged
		/// C1TreeViewItem is used. The new entry goes before the node under the pointer, or after
		/// it when the pointer is in its lower half. Bound lists get the item's DataContext, and
		/// unbound ones a cloned branch.
		/// </summary>
		protected override void OnDrop(System.Windows.DragEventArgs e)
		{
			IDataObject data = e.Data;

			// Rejects the drop when the effects include neither Copy nor Move, or when the data is
			// not acceptable.
			if ((e.Effects & DragDropEffects.Copy) != DragDropEffects.Copy && (e.Effects & DragDropEffects.Move) != DragDropEffects.Move || CheckIfDraggableDataPresent(data) == false)
			{
				e.Effects = DragDropEffects.None;
				return;
			}

			string draggedTreeNodeText = string.Empty;
			C1TreeViewItem draggedTreeNode = null;

			if (data.GetDataPresent(typeof(string)))
			{
				draggedTreeNodeText = (string)data.GetData(typeof(System.String));
				draggedTreeNode = new C1TreeViewItem() { Header = draggedTreeNodeText };
			}

			else if (data.GetDataPresent(typeof(C1TreeViewItem)))
			{
				draggedTreeNode = (C1TreeViewItem)data.GetData(typeof(C1TreeViewItem));
			}
			if (draggedTreeNode != null)
			{
				C1TreeViewItem treeNode = this.GetNode(e.GetPosition(UIElementEx.C1GetRootVisual(this)));

				if (treeNode != null)
				{
                    Int32 index = treeNode.Index;
                    IList itemsOfCaller;

				    if (treeNode.ParentPresenter != null)
				    {
                        itemsOfCaller = ((treeNode.ParentPresenter.ItemsSource as IList) ?? treeNode.ParentPresenter.Items );
				    }
				    else
				    {
				         itemsOfCaller = ( (ItemsSource as IList) ?? Items);
					}

				    IList items = itemsOfCaller;

					if (e.GetPosition(treeNode).Y > treeNode.RenderSize.Height / 2)
					{
						index++;
					}

                    // if datasource, insert in datasource
                    if (treeNode.ParentPresenter.ItemsSource != null)
                    {
                        items.Insert(index, draggedTreeNode.DataContext);
                    }
                    else
                    {
                        items.Insert(index, draggedTreeNode.CloneBranch(draggedTreeNode));
                    }

				}
			}

			base.OnDrop(e);
		}

		protected override void OnDragOver(System.Windows.DragEventArgs e)
		{
			if (CheckAndSetEffectForDragEvents(e))
			{
				base.OnDragOver(e);
			}
		}

		protected override void OnDragEnter(System.Windows.DragEventArgs e)
		{
			if (CheckAndSetEffectForDragEvents(e))
			{
				base.OnDragEnter(e);
			}
		}

		/// <summary>
		/// Sets None first, so unacceptable data shows no drop. For acceptable data, Copy is
		/// preferred over Move. It returns whether the data is acceptable, and callers run base
		/// handling only then.
		/// </summary>
		private Boolean CheckAndSetEffectForDragEvents(System.Windows.DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;

			if (CheckIfDraggableDataPresent(e.Data))
			{
				if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
				{
					e.Effects = DragDropEffects.Copy;
				}
				else if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
				{
					e.Effects = DragDropEffects.Move;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A bound tree accepts only a C1TreeViewItem whose DataContext has exactly the element
		/// type that AsQueryable reports for ItemsSource, so a derived type is refused. An unbound
		/// tree accepts text or a C1TreeViewItem.
		/// </summary>
		private Boolean CheckIfDraggableDataPresent(IDataObject dataObject)
		{
			if (ItemsSource != null)
			{
				if (dataObject.GetDataPresent(typeof(C1TreeViewItem)) && (dataObject.GetData(typeof(C1TreeViewItem)) as C1TreeViewItem).DataContext.GetType() == (ItemsSource.AsQueryable().ElementType))
				{
					return true;
				}
				else
				    return false;
			}
			else
			return dataObject.GetDataPresent(typeof(string)) || dataObject.GetDataPresent(typeof(C1TreeViewItem));
		}

		#region Positions

		/// <summary>
		/// An item that is its own container is returned as it is; otherwise the generator's
		/// container is returned, or null if none is realized.
		/// </summary>
		private C1TreeViewItem GetTreeViewItemFromItem(object item)
		{
			C1TreeViewItem container = item as C1TreeViewItem;
			if (container != null)
				return container;
			return (C1TreeViewItem)ItemContainerGenerator.ContainerFromItem(item);
		}

		/// <summary>
		/// Out-of-range indexes give null.
		/// </summary>
		private C1TreeViewItem GetContainerFromIndex(int index)
		{
			if (index >= Items.Count || index < 0)
				return null;
			return GetTreeViewItemFromItem(Items[index]);
		}

		/// <summary>
		/// A lone item is Parent, the first is Root, the last is Leaf, and the rest are Normal.
		/// Example with 3 items: 0 is Root, 1 is Normal and 2 is Leaf.
		/// </summary>
		private NodeKind GetPositionInHierarchyForIndex(int index)
		{
			NodeKind position = NodeKind.Normal;
			if (Items.Count == 1)
				position = NodeKind.Parent;
			else if (index == 0)
				position = NodeKind.Root;
			else if (index == Items.Count - 1)
				position = NodeKind.Leaf;
			return position;
		}

		private NodeKind GetPositionInHierarchyForItem(object item)
		{
			return GetPositionInHierarchyForIndex(Items.IndexOf(item));
		}

		#endregion

		#region Virtual navigation

		/// <summary>
		/// When virtualizing, opens and selects the path and empties the buffer. Otherwise it
		/// follows realized containers level by level, and a null one ends the walk with false. The
		/// found item is selected only if it is top-level or its parent is expanded, but true is
		/// returned either way.
		/// </summary>
		private bool SelectItem(List<int> indexes)
		{
			int count = indexes.Count;
			int i = 0;
			ItemsControl current = this;
			if (IsVirtualizing)
			{
				OpenAndSelectNode(indexes);
				_autoSearchBuffer = string.Empty;
				return true;
			}
			while (i < count && current != null)
			{
				current = current.ItemContainerGenerator.ContainerFromIndex(indexes[i]) as ItemsControl;
				i++;
			}
			C1TreeViewItem item = current as C1TreeViewItem;
			if (item != null)
			{
				C1TreeViewItem parent = item.ParentItem;
				if (parent == null || parent.IsExpanded)
				{
					item.IsSelected = true;
					return true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Zero until the template supplies a ScrollViewer.
		/// </summary>
		internal Size ViewportSize
		{
			get
			{
				if (ScrollViewer != null)
					return new Size(ScrollViewer.ViewportWidth, ScrollViewer.ViewportHeight);
				return new Size(0, 0);
			}
		}

		/// <summary>
		/// The path [0] refers to the first top-level item.
		/// </summary>
		private void GoToStart()
		{
			OpenAndSelectNode(new List<int> { 0 });
		}

		/// <summary>
		/// Follows the last child downward through expanded, enabled nodes that have items.
		/// Example: if the last top-level index 4 is expanded with 3 children and child 2 is
		/// collapsed, the path is [4, 2].
		/// </summary>
		private void GoToEnd()
		{
			if (!HasItems)
				return;

			List<int> path = new List<int>();
			int lastIndex = Items.Count - 1;
			path.Add(lastIndex);
			C1TreeViewItem item = Panel.GetItemContainer(lastIndex);
			if (item != null)
			{
				while (item != null && item.HasItems && item.IsExpanded && item.IsEnabled)
				{
					int childIndex = item.Items.Count - 1;
					path.Add(childIndex);
					item = item.Panel.GetItemContainer(childIndex);
				}
			}
			OpenAndSelectNode(path);
		}

		/// <summary>
		/// Expands down the path, selects the target and then scrolls. If the target's parent panel
		/// has ScrollMode None, it scrolls straight to the computed offset. A top-level target
		/// whose panel is in None mode is left to the panel's layout. Otherwise it scrolls to the
		/// offset adjusted for the scroll mode and schedules ContinueScrollToItem to refine it. It
		/// returns false when the path is empty or no container is found.
		/// </summary>
		private bool OpenAndSelectNode(List<int> indexPath)
		{
			C1TreeViewItem targetItem = null;
			int count = indexPath.Count;
			if (indexPath == null || count == 0)
				return false;

			ExpandPath(indexPath, ref targetItem);
			if (targetItem != null)
			{
				if (targetItem.ParentItem != null && targetItem.ParentItem.Panel != null && targetItem.ParentItem.Panel.ScrollMode == DisplayState.None)
				{
					targetItem.IsSelected = true;
					double offset = CalculateOffset(indexPath, false);
					ScrollViewer.ScrollToVerticalOffset(offset);
					return true;
				}
				if (targetItem.ParentPresenter is C1TreeView)
				{
					targetItem.IsSelected = true;
					if (Panel != null && Panel.ScrollMode == DisplayState.None)
					{
						Panel.IsBringIntoViewActive = false;
						Panel.InvalidateMeasure();
						Panel.InvalidateArrange();
						return true;
					}
				}
				double targetOffset = CalculateOffset(indexPath, true);
				DisplayState scrollMode = count == 1 ? Panel.ScrollMode : targetItem.ParentItem.Panel.ScrollMode;
				ScrollViewer.ScrollToVerticalOffset(Math.Max(0, AdjustOffset(targetOffset, scrollMode)));
				PlatformIndependent.BeginInvoke(Dispatcher, new Action(() => ContinueScrollToItem(targetOffset, indexPath, targetItem)));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Recomputes the offset after layout. While it differs from the previous pass, it scrolls
		/// again and reschedules itself, so it stops once two passes agree and then re-measures and
		/// re-arranges the panel. It also reselects the item if it is no longer selected.
		/// </summary>
		private void ContinueScrollToItem(double previousOffset, List<int> indexPath, C1TreeViewItem item)
		{
			double offset = CalculateOffset(indexPath, false);
			if (item != null && !item.IsSelected)
			{
				item.IsSelected = true;
			}
			if (previousOffset != offset)
			{
				ScrollViewer.ScrollToVerticalOffset(AdjustOffset(offset, item.ParentItem == null ? Panel.ScrollMode : item.ParentItem.Panel.ScrollMode));
				PlatformIndependent.BeginInvoke(Dispatcher, new Action(() => ContinueScrollToItem(offset, indexPath, item)));
				return;
			}
			Panel.InvalidateMeasure();
			Panel.InvalidateArrange();
		}

		/// <summary>
		/// Sums each level's offset from its panel's ItemExtents, and nested levels also add the
		/// default item height. Each item on the path is expanded and UpdateLayout is forced so its
		/// child panel exists, and a level without a panel ends the sum early. Example: top-level
		/// offset 100, child offset 40 and default height 20 give 160. With bringIntoView false,
		/// each panel passed has IsBringIntoViewActive turned off.
		/// </summary>
		private double CalculateOffset(List<int> indexPath, bool bringIntoView)
		{
			double offset = 0;
			int count = indexPath.Count;
			ItemsControl current = this;
			for (int i = 0; i < count; i++)
			{
				C1TreeView tree = current as C1TreeView;
				if (tree != null)
				{
					offset += tree.Panel.ItemExtents.FindByIndex(indexPath[i]).Offset;
					current = tree.Panel.GetItemContainer(indexPath[i]);
					if (!bringIntoView)
						tree.Panel.IsBringIntoViewActive = false;
				}
				else
				{
					C1TreeViewItem item = current as C1TreeViewItem;
					if (item != null)
					{
						item.IsExpanded = true;
						UpdateLayout();
						if (item.Panel == null)
							break;
						offset = offset + item.Panel.ItemExtents.FindByIndex(indexPath[i]).Offset + item.Panel.DefaultItemSize.Value.Height;
						current = item.Panel.GetItemContainer(indexPath[i]);
						if (!bringIntoView)
							item.Panel.IsBringIntoViewActive = false;
					}
				}
			}
			return offset;
		}

		/// <summary>
		/// Second places the item at the bottom of the viewport: offset 500, viewport 300 and item
		/// height 20 give 220. First places it at the top; None and any other mode give 0.
		/// </summary>
		private double AdjustOffset(double offset, DisplayState scrollMode)
		{
			switch (scrollMode)
			{
				case DisplayState.Second:
					return offset - ViewportSize.Height + Panel.DefaultItemSize.Value.Height;
				case DisplayState.First:
					return offset;
				case DisplayState.None:
					return 0;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Ignores out-of-range indexes and a null panel.
		/// </summary>
		private void ScrollItemIntoView(int index)
		{
			if (index > -1 && index < Items.Count && Panel != null)
			{
				Panel.ScrollIndexIntoView(index);
			}
		}

		/// <summary>
		/// Returns the root-first index path of the first match in item or its subtree, or an empty
		/// list. The item itself wins over its descendants when its header starts with text and it
		/// is not selected. With afterSelection, only nodes after _searchStartIndex in the
		/// flattened list count. Example: for a match at child 2 of child 1 of top-level item 3,
		/// FindInChildren gives [2, 1], 3 is appended, and the reversed path is [3, 1, 2].
		/// </summary>
		private List<int> FindNodePath(string text, C1TreeViewItem item, bool afterSelection)
		{
			List<int> path = new List<int>();
			FindInChildren(item, text, ref path, afterSelection);
			if ((item.Header != null ? GetTreeViewItemHeaderAsString(item) : "").StartsWith(text, StringComparison.InvariantCultureIgnoreCase) && !item.IsSelected)
			{
				if (!afterSelection || _selectedNodesList == null || _selectedNodesList.IndexOf(item) > _searchStartIndex)
				{
					path.Clear();
					path.Add(Items.IndexOf(item));
					return path;
				}
			}
			if (path.Count != 0)
			{
				path.Add(Items.IndexOf(item));
			}
			path = Reverse(path);
			return path;
		}

		/// <summary>
		/// Searches the children depth-first. Selected children, and in afterSelection mode
		/// children at or before the start index, are skipped together with their subtrees. The
		/// path is built leaf-first as the recursion unwinds.
		/// </summary>
		private void FindInChildren(C1TreeViewItem parent, string text, ref List<int> path, bool afterSelection)
		{
			for (int i = 0; i < parent.Items.Count; i++)
			{
				C1TreeViewItem child = parent.Items[i] as C1TreeViewItem;
				if (child != null && !child.IsSelected)
				{
					if (!(afterSelection && _selectedNodesList != null && _selectedNodesList.IndexOf(child) <= _searchStartIndex))
					{
						if ((child.Header != null ? GetTreeViewItemHeaderAsString(child) : "").StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
						{
							_wasFoundNode = true;
							path.Add(i);
							return;
						}
						FindInChildren(child, text, ref path, afterSelection);
						if (_wasFoundNode)
						{
							path.Add(i);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a new list and leaves the input unchanged.
		/// </summary>
		private List<int> Reverse(List<int> list)
		{
			List<int> result = new List<int>();
			for (int i = list.Count - 1; i >= 0; i--)
			{
				result.Add(list[i]);
			}
			return result;
		}

		/// <summary>
		/// Without DisplayMemberPath, it searches top-level containers and their subtrees, first
		/// after the current selection and then from the top. With DisplayMemberPath, only
		/// top-level items are tested, from after the selected item to the end and then from the
		/// start up to it, which gives a one-element path or an empty list.
		/// </summary>
		private List<int> FindNodeByString(string text)
		{
			List<int> result = new List<int>();
			if (string.IsNullOrEmpty(DisplayMemberPath))
			{
				if (Items.Count != 0)
				{
					if (SelectedItem != null)
						_searchStartIndex = _selectedNodesList.IndexOf(SelectedItem);
					else
						_searchStartIndex = 0;

					foreach (object obj in Items)
					{
						C1TreeViewItem item = obj as C1TreeViewItem;
						if (item != null)
						{
							List<int> path = FindNodePath(text, item, true);
							if (path.Count != 0)
								return path;
						}
					}
					foreach (object obj in Items)
					{
						C1TreeViewItem item = obj as C1TreeViewItem;
						if (item != null)
						{
							List<int> path = FindNodePath(text, item, false);
							if (path.Count != 0)
								return path;
						}
					}
				}
				return result;
			}

			C1TreeViewItem selected = SelectedItem;
			// The selected item is looked up first by its Header, as a bound data item, and then
			// as a container.
			int selectedIndex = selected == null ? -1 : Items.IndexOf(selected.Header);
			if (selectedIndex == -1 && Items.Count > 0)
			{
				selectedIndex = Items.IndexOf(selected);
			}
			for (int i = Math.Max(0, selectedIndex + 1); i < Items.Count; i++)
			{
				object value = GetDisplayMemberValue(Items[i]);
				if (!string.IsNullOrEmpty(text) && value.ToString().StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
				{
					result.Add(i);
					break;
				}
			}
			if (result.Count == 0)
			{
				for (int i = 0; i < selectedIndex; i++)
				{
					object value = GetDisplayMemberValue(Items[i]);
					if (!string.IsNullOrEmpty(text) && value.ToString().StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
					{
						result.Add(i);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// DisplayMemberPath is used as a single property name on the item's runtime type, not as a
		/// binding path.
		/// </summary>
		private object GetDisplayMemberValue(object item)
		{
			return item.GetType().GetProperty(DisplayMemberPath).GetValue(item, null);
		}

		/// <summary>
		/// For each level, scrolls the index into view so its container exists, takes that
		/// container, and expands every level except the last. target ends as the last container,
		/// or null if it is not realized.
		/// </summary>
		private void ExpandPath(List<int> indexPath, ref C1TreeViewItem target)
		{
			int count = indexPath.Count;
			ItemsControl current = this;
			for (int i = 0; i < count; i++)
			{
				C1TreeViewItem item = current as C1TreeViewItem;
				if (item != null)
				{
					item.ScrollItemIntoView(indexPath[i]);
					current = item.Panel.GetItemContainer(indexPath[i]);
					if (i < indexPath.Count - 1 && current is C1TreeViewItem)
					{
						((C1TreeViewItem)current).IsExpanded = true;
					}
				}
				else
				{
					C1TreeView tree = current as C1TreeView;
					if (tree != null)
					{
						tree.ScrollItemIntoView(indexPath[i]);
						current = tree.Panel.GetItemContainer(indexPath[i]);
						if (i < indexPath.Count - 1 && current != null && current is C1TreeViewItem)
						{
							((C1TreeViewItem)current).IsExpanded = true;
						}
					}
				}
			}
			target = current as C1TreeViewItem;
		}

		#endregion

		/// <summary>
		/// Reads Panel, which may resolve the host lazily. The getter calls back here after caching
		/// the panel, so the second entry sees the cached panel and does not recurse further.
		/// </summary>
		internal void InvalidatePanel()
		{
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
		}

		#region events handlers

		/// <summary>
		/// Offset and viewport changes re-measure the panel so it lays out for the new view.
		/// </summary>
		private void OnVerticalOffsetChanged()
		{
			InvalidatePanel();
		}

		private void OnHorizontalOffsetChanged()
		{
			InvalidatePanel();
		}

		private void OnScrollSizeChanged(Object sender, SizeChangedEventArgs e)
		{
			InvalidatePanel();
		}

		#endregion
	}
}
