using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Presents a single <see cref="DataGridRow"/>.
	/// </summary>
	[TemplatePart(Name = CellsElementName, Type = typeof(DataGridCellsPanel))]
	[TemplatePart(Name = HorizontalGridLineElementName, Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
	public class DataGridRowPresenter : Control, IGridOperations, INotifyPropertyChanged
	{
		#region Nested class: ValidationVisualStateManager
		/// <summary>
		/// Visual state manager installed on the template root so that a request for "Valid" is
		/// ignored while the row still reports an invalid state. This stops generic state refreshes
		/// elsewhere from hiding the row's error indicator.
		/// </summary>
		private class ValidationVisualStateManager : VisualStateManager
		{
			private DataGridRowPresenter _rowPresenter;

			public ValidationVisualStateManager(DataGridRowPresenter rowPresenter)
			{
				_rowPresenter = rowPresenter;
			}

			protected override bool GoToStateCore(FrameworkElement control, FrameworkElement stateGroupsRoot, string stateName,
				VisualStateGroup group, VisualState state, bool useTransitions)
			{
				// Returning true reports success without changing state, so the invalid visual
				// stays in place until ValidationState itself becomes Valid.
				if(stateName == "Valid" && _rowPresenter != null && _rowPresenter.ValidationState != ValidationState.Valid)
				{
					return true;
				}
				// With no matching group the call counts as handled, so a template that lacks the
				// ValidationStates group does not make state changes fail.
				return (group == null || base.GoToStateCore(control, stateGroupsRoot, stateName, group, state, useTransitions));
			}
		}
		#endregion

		private AutomationPeer _automationPeer;
		private DataGridRowManager _owner;
		private MouseButtonEventHandler _mouseLeftButtonDownEventHandler;
		private DataGridCellsPanel _cellsPanel;
		private bool _isSelected;
		private PropertyChangedEventHandler _propertyChanged;
		private bool _isEditing;

		#region Cells Element
		internal DataGridCellsPanel _elementCells;
		internal const string CellsElementName = "Cells";
		#endregion

		#region HorizontalGridLine Element
		internal FrameworkElement _elementHorizontalGridLine;
		internal const string HorizontalGridLineElementName = "HorizontalGridLine";
		#endregion

		public static readonly DependencyProperty HorizontalGridLineVisibilityProperty = 
			DependencyProperty.Register("HorizontalGridLineVisibility", typeof(Visibility), typeof(DataGridRowPresenter),
				new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty HorizontalGridLineBrushProperty = 
			DependencyProperty.Register("HorizontalGridLineBrush", typeof(Brush), typeof(DataGridRowPresenter),
				new PropertyMetadata(new SolidColorBrush()));

        public static readonly DependencyProperty HorizontalGridLineOpacityProperty = 
			DependencyProperty.Register("HorizontalGridLineOpacity", typeof(double), typeof(DataGridRowPresenter),
				new PropertyMetadata(1.0));

		public static readonly DependencyProperty CellsAreaMarginProperty = DependencyProperty.Register("CellsAreaMargin",
			typeof (Thickness), typeof (DataGridRowPresenter),
			null);

		public static readonly DependencyProperty RowAreaMarginProperty = DependencyProperty.Register("RowAreaMargin",
			typeof (Thickness), typeof (DataGridRowPresenter),
			null);

        public static readonly DependencyProperty ValidationStateProperty = DependencyProperty.Register("ValidationState",
            typeof(ValidationState), typeof(DataGridRowPresenter), new PropertyMetadata(OnValidationStateChanged));

        public static readonly DependencyProperty ValidationResultsProperty = DependencyProperty.Register("ValidationResults",
            typeof(ICollection<ValidationResult>), typeof(DataGridRowPresenter), null);

        public static readonly DependencyProperty ValidationBackgroundProperty = DependencyProperty.Register("ValidationBackground",
            typeof(Brush), typeof(DataGridRowPresenter), null);

		public static readonly DependencyProperty VerticalGridLineVisibilityProperty = 
			DependencyProperty.Register("VerticalGridLineVisibility", typeof(Visibility), typeof(DataGridRowPresenter),
				new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty VerticalGridLineBrushProperty = 
			DependencyProperty.Register("VerticalGridLineBrush", typeof(Brush), typeof(DataGridRowPresenter), null);

		/// <summary>
		/// Returns class-specific <see cref="AutomationPeer"/> implementation.
		/// </summary>
		/// <returns>A <c>DataGridRowAutomationPeer</c> for the <see cref="DataGridRowPresenter"/> object.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			if (_automationPeer == null)
			{
				_automationPeer = C1DataGrid.AutomationPeerFactory.CreateAutomationPeer(this, typeof (DataGridRowPresenter), "DataGridRowPresenter");
			}
			// The factory result is cached after the first non-null value. While it keeps
			// returning null, the factory is asked again on every call and the base peer is used.
			return _automationPeer ?? base.OnCreateAutomationPeer();
		}

		/// <summary>
		/// Change to the correct visual state for the DataGridRowPresenter.
		/// </summary>
		protected void ChangeVisualStateValidation(bool useTransitions)
		{
			switch (ValidationState)
			{
				case ValidationState.Valid:
					VisualStateHelper.GoToState(this, "Valid", useTransitions);
					break;
				case ValidationState.InvalidFocused:
					VisualStateHelper.GoToState(this, "InvalidFocused", useTransitions);
					break;
				case ValidationState.InvalidUnfocused:
					VisualStateHelper.GoToState(this, "InvalidUnfocused", useTransitions);
					break;
			}
		}

		static DataGridRowPresenter()
		{
			// Rows are not tab stops, so keyboard focus moves between the cells instead.
			IsTabStopProperty.OverrideMetadata(typeof(DataGridRowPresenter), new FrameworkPropertyMetadata(false));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridRowPresenter), 
				new FrameworkPropertyMetadata(typeof(DataGridRowPresenter)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridRowPresenter"/> class.
		/// </summary>
        public DataGridRowPresenter()
        {
            Loaded += HandleLoaded;
            SubscribeToEvents();
        }

		private void SubscribeToEvents()
		{
		}

		private void RefreshLines()
		{
			UpdateLines();
		}

		/// <summary>
		/// Refreshes the selection and validation state of the row.
		/// </summary>
		protected internal virtual void Load()
		{
			UpdateSelection();
			UpdateValidationState();
		}

		/// <summary>
		/// Releases the cells hosted by the row.
		/// </summary>
		protected internal virtual void Unload()
		{
			// Only recyclable cells are removed here. The panel itself stays attached to this
			// presenter.
			if (CellsPanel != null)
			{
				CellsPanel.RemoveRecyclableChildren();
			}
		}

		private void RegisterElementCells()
		{
			// CellsPanel is assigned even when the value is null, but only a non-null panel is
			// linked back to this row.
			CellsPanel = _elementCells;
			if (CellsPanel != null)
			{
				CellsPanel.RowPresenter = this;
			}
		}

        private void SetupVisualStateManager()
        {
			// Assumes the template has already produced at least one visual child. The custom
			// manager is attached to that root because the validation state groups are looked up
			// there.
			VisualStateManager.SetCustomVisualStateManager(VisualTreeHelper.GetChild(this, 0) as FrameworkElement, new ValidationVisualStateManager(this));

			// Recyclable cells are dropped whenever a template is applied, so cells built against
			// the previous template are never reused with the new one.
			if (CellsPanel != null)
			{
				CellsPanel.RemoveRecyclableChildren();
			}
        }

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application
		/// code or internal processes (such as a rebuilding layout pass) call
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
		/// In simplest terms, this means the method is
		/// called just before a UI element displays in an application. For
		/// more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// This runs before base.OnApplyTemplate and before the template parts are looked up.
			// CellsPanel still refers to the panel from the previous template at this point, so
			// that panel is the one whose recyclable cells are released.
			SetupVisualStateManager();

			// Template part lookups append to this text. It stays empty only when every part
			// either was found or is optional.
			string templateError = String.Empty;
			base.OnApplyTemplate();

			// The cells panel is optional (isRequired is false). When it is absent, CellsPanel
			// keeps its previous value and every cell operation below checks for null.
			_elementCells = GetTemplateChildT<DataGridCellsPanel>(CellsElementName, false, ref templateError);

			if (_elementCells != null)
			{
				RegisterElementCells();
			}

			_elementHorizontalGridLine = GetTemplateChildT<FrameworkElement>(HorizontalGridLineElementName, false, ref templateError);

			// The template error is thrown only when a template is actually set and the control is
			// not in a designer. In the designer an incomplete template is tolerated silently.
			if (string.IsNullOrEmpty(templateError))
			{
				// The visual state is set without transitions so a freshly applied template shows
				// the current validation state immediately, with no animation.
				ChangeVisualStateValidation(false);
                RefreshLines();
			}
			else if (Template != null && !PlatformIndependent.IsInDesignMode(this))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
					"Template cannot be applied to DataGridRowPresenter.\nDetails: {0}", templateError));
			}
		}

		private T GetTemplateChildT<T>(string name, bool isRequired, ref string templateError) where T : class
		{
			DependencyObject element = GetTemplateChild(name);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, element, isRequired, ref templateError);

			// A part of the wrong type yields null here, and VerifyTemplateChild records the
			// problem in templateError.
			return element as T;
		}

		private static T GetResourceT<T>(FrameworkElement element, string name, bool isRequired, ref string templateError) where T : class
		{
			object resource = element.Resources[name];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, isRequired, ref templateError);

			return resource as T;
		}

		private static Storyboard GetResource(FrameworkElement element, string name, bool isRequired, ref string templateError) 
        { 
            return GetResourceT<Storyboard>(element, name, isRequired, ref templateError);
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The state is applied again on Loaded because the visual state manager may have had
            // no states available before the control entered the tree.
            ChangeVisualStateValidation(false);
        }

		internal DataGridRowManager RowContainer
		{
			get
			{
				return _owner;
			}
			set
			{
				if(_owner != value)
				{
					_owner = value;
					// The notification names "Row" because Row is derived from this container.
					// Changing the owner changes Row and DataGrid together.
					RaisePropertyChanged("Row");
				}
			}
		}

        internal GridContext GridContext
        {
            get
            {
                if(RowContainer == null)
                {
                    return null;
                }
                return RowContainer.Presenter;
            }
        }

		/// <summary>
		/// The row for which this instance is the presenter.
		/// </summary>
		public DataGridRow Row { get { return RowContainer == null ? null : RowContainer.Row; } }

		/// <summary>
		/// The C1DataGrid that contains this presenter.
		/// </summary>
		public C1DataGrid DataGrid { get { return RowContainer == null ? null : RowContainer.Grid; } }

		/// <summary>
		/// Occurs when the left mouse button is pressed.
		/// </summary>
		public event MouseButtonEventHandler MouseLeftButtonDown
		{
			add { _mouseLeftButtonDownEventHandler += value; }
			remove { _mouseLeftButtonDownEventHandler -= value; }
		}

		/// <summary>
		/// DataGridCellsPanel on the row represented by the DataGridRowPresenter.
		/// </summary>
		/// <subcategory>Common</subcategory>
		public DataGridCellsPanel CellsPanel
		{
			get
			{
				return _cellsPanel;
			}
			private set
			{
				_cellsPanel = value;
			}
		}

		/// <summary>
		/// Gets the <see cref="DataGridCellPresenter"/> for the specified <see cref="DataGridColumn"/> on this <see cref="DataGridRow"/>.
		/// </summary>
		/// <param name="column">Specifies the <see cref="DataGridColumn"/>.</param>
		/// <returns>The <see cref="DataGridCellPresenter"/> for the specified <see cref="DataGridColumn"/> on this <see cref="DataGridRow"/>.</returns>
		/// <subcategory>Common</subcategory>
		public DataGridCellPresenter this[DataGridColumn column]
		{
			get
			{
				if (RowContainer != null)
				{
					// Returns null while the presenter has no container. When a container is
					// present, column must not be null.
					return RowContainer.GetCellPresenter2(column.columnAdapter, false);
				}
				return null;
			}
		}

		internal void InvalidateCellsMeasure()
		{
			if(CellsPanel != null)
			{
				CellsPanel.InvalidateMeasure();
			}
		}

		internal void InvalidateCellsArrange()
		{
			if(CellsPanel != null)
			{
				CellsPanel.InvalidateArrange();
			}
		}

		internal void InvalidateCellsMeasure(ColumnView column)
		{
			if (CellsPanel != null)
			{
				// The cached measures for the given column are invalidated first, so the following
				// measure pass recomputes that column instead of reusing old sizes.
				CellsPanel.InvalidateCellMeasures(column);
				CellsPanel.InvalidateMeasure();
			}
		}

		internal void InvalidateCellsArrange(ColumnView column)
		{
			if (CellsPanel != null)
			{
				CellsPanel.InvalidateCellArranges(column);
			}
		}

		/// <summary>
		/// Update the IsSelected property.
		/// </summary>
		public virtual void UpdateSelection()
		{
			if (CellsPanel != null)
				CellsPanel.UpdateSelection();
		}

		/// <summary>
		/// Update the IsInEdit state.
		/// </summary>
		public virtual void UpdateEditingRow()
		{
		}

		/// <summary>
		/// Update the IsMouseOver state.
		/// </summary>
		public virtual void UpdateMouseOver()
		{
			if (CellsPanel != null)
				CellsPanel.UpdateMouseOver();
		}

		/// <summary>
		/// Update the ValidationState for this DataGridRow.
		/// </summary>
		public virtual void UpdateValidationState()
		{
			// A new-row placeholder with no data item has nothing to validate, so it is always
			// shown as Valid and any stale ValidationResults are left as they were.
			if(Row is DataGridNewRow && Row.DataItem == null)
			{
                ValidationState = ValidationState.Valid;
                return;
			}

            // This requires Row to be non-null, and GridContext must be non-null on the next line.
            // Call it only after RowContainer has been assigned.
            ValidationResults = Row.Errors.Select(err => new ValidationResult(err.Message, err.ColumnNames)).ToArray();
            // Errors produce the unfocused invalid state only when the grid shows validation
            // indicators. Otherwise the row looks Valid even though ValidationResults still lists
            // the errors.
            ValidationState = Row.Errors.Count > 0 && GridContext.Grid.ShowValidationIndicators
                               ? ValidationState.InvalidUnfocused
                               : ValidationState.Valid;

            if (CellsPanel != null)
            {
                CellsPanel.UpdateValidationState();
            }
		}

		/// <summary>
		/// Update IsCurrent for cells and synchronize label and CellPresenter.IsCurrent.
		/// </summary>
		public virtual void UpdateCurrentCell()
		{
			if(CellsPanel != null)
				CellsPanel.UpdateCurrentCell();
		}

		/// <summary>
		/// Update the grid lines of the row and its cells.
		/// </summary>
		public virtual void UpdateLines()
		{
			if (CellsPanel != null)
				CellsPanel.UpdateLines();

			// Only the Vertical flag is tested. For example, a value that combines Vertical with
			// Horizontal still makes vertical lines Visible. DataGrid must be non-null here.
			VerticalGridLineVisibility = (DataGrid.GridLinesVisibility & DataGridGridLinesVisibility.Vertical) ==
			                         DataGridGridLinesVisibility.Vertical
			                             ? Visibility.Visible
			                             : Visibility.Collapsed;

			VerticalGridLineBrush = DataGrid.VerticalGridLinesBrush;
		}

		internal virtual FrameworkElement GetCellElement(ColumnView column)
		{
			if (CellsPanel != null)
			{
				return CellsPanel.RefreshEditingCellFor(column);
			}
			return null;
		}

		internal virtual void DetachCell(ColumnView column)
		{
			if (CellsPanel != null)
			{
				CellsPanel.RefreshEditingCell(column);
			}
		}

		/// <summary>
		/// Handle mouse event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Subscribers run before the base handler. If any subscriber marks the event handled,
			// the default Control processing is skipped.
			if (_mouseLeftButtonDownEventHandler != null)
				_mouseLeftButtonDownEventHandler(this, e);
			if (!e.Handled)
				base.OnMouseLeftButtonDown(e);
		}

		#region Implementation of IGridOperations

		/// <summary>
		/// A reset flags the presenter as dirty (IsSelected doubles as the dirty flag through
		/// IsDirty) and detaches it from its container.
		/// </summary>
		void IGridOperations.Reset()
		{
			// The flag is set before unloading so that IsDirty already reports true while the
			// container tears the presenter down.
			IsSelected = true;
			RowContainer.UnloadRowPresenter();
		}

		void IGridOperations.Apply()
		{
			// Apply clears the dirty flag and requests a new measure of the cells so they pick up
			// the applied state.
			IsSelected = false;
			InvalidateCellsMeasure();
		}

		bool IGridOperations.IsDirty
		{
			get { return IsSelected; }
		}

		/// <summary>
		/// This is used only as the IGridOperations dirty flag. It is not the grid's row selection.
		/// </summary>
		internal bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; }
		}

		object IGridOperations.GetState()
		{
			if(RowContainer == null)
				return null;
			// The state key comes from the container. A presenter without a container has no state
			// and returns null.
			return RowContainer.GetRowPresenterKey();
		}

		#endregion


		#region INotifyPropertyChanged Members

		/// <summary>
		/// Raises the PropertyChanged event for the specified property.
		/// </summary>
		/// <param name="propertyName">Specifies the property name.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (_propertyChanged != null) 
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Occurs when any properties are changed on this object.
		/// </summary>
		/// <subcategory>N/A</subcategory>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		#endregion

		internal bool IsEditing
		{
			get
			{
				return _isEditing;
			}
			set
			{
				_isEditing = value;
			}
		}

        #region Dependency properties

		/// <summary>
		/// Gets or sets the visibility of the row border line separating the rows.
		/// </summary>
		public Visibility HorizontalGridLineVisibility
		{
			get { return (Visibility)GetValue(HorizontalGridLineVisibilityProperty); }
			set { SetValue(HorizontalGridLineVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets a Brush with which to paint the row border line between the rows.
		/// </summary>
		public Brush HorizontalGridLineBrush
		{
			get { return (Brush)GetValue(HorizontalGridLineBrushProperty); }
			set { SetValue(HorizontalGridLineBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the opacity of the row border line. 
		/// </summary>
		public double HorizontalGridLineOpacity
		{
			get { return (double)GetValue(HorizontalGridLineOpacityProperty); }
			set { SetValue(HorizontalGridLineOpacityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the void border area of the Cells area.
		/// </summary>
		public Thickness CellsAreaMargin
		{
			get { return (Thickness)GetValue(CellsAreaMarginProperty); }
			set { SetValue(CellsAreaMarginProperty, value); }
		}

        /// <summary>
        /// Gets or sets the void border area of the Row area.
        /// </summary>
        public Thickness RowAreaMargin
        {
            get { return (Thickness)GetValue(RowAreaMarginProperty); }
            set { SetValue(RowAreaMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValidationState for a given Formatting.
        /// </summary>
        /// <subcategory>Common</subcategory>
        public ValidationState ValidationState
        {
            get { return (ValidationState)GetValue(ValidationStateProperty); }
            set { SetValue(ValidationStateProperty, value); }
        }

        private static void OnValidationStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rowPresenter = d as DataGridRowPresenter;
            // Every change animates, unlike the non-animated refreshes on template apply and on
            // load. The callback assumes d is always a DataGridRowPresenter.
            rowPresenter.ChangeVisualStateValidation(true);
        }

        /// <summary>
        /// Gets or sets the ValidationResults for a given Formatting.
        /// </summary>
        /// <subcategory>Common</subcategory>
        public ICollection<ValidationResult> ValidationResults
        {
            get { return (ICollection<ValidationResult>)GetValue(ValidationResultsProperty); }
            set { SetValue(ValidationResultsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValidationBackground for a given Formatting.
        /// </summary>
        /// <subcategory>Common</subcategory>
        public Brush ValidationBackground
        {
            get { return (Brush)GetValue(ValidationBackgroundProperty); }
            set { SetValue(ValidationBackgroundProperty, value); }
        }

		/// <summary>
		/// Gets or sets the visibility of the cell border lines separating the column/rows.
		/// </summary>
		public Visibility VerticalGridLineVisibility
		{
			get { return (Visibility) GetValue(VerticalGridLineVisibilityProperty); }
			set { SetValue(VerticalGridLineVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets a Brush with which to paint the cell border lines between the columns/rows.
		/// </summary>
		public Brush VerticalGridLineBrush
		{
			get { return (Brush) GetValue(VerticalGridLineBrushProperty); }
			set { SetValue(VerticalGridLineBrushProperty, value); }
		}

		#endregion
	}
}
