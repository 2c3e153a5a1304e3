/*
 * Manages the visual parts of one grid row: a row presenter with its cell presenters, a row header
 * presenter and an optional details presenter. Row, header and cell presenters come from recycling
 * panels through GenerateChild with a key and a factory, are bound to grid brushes and are
 * released again by the unload methods. The class also holds the row's layout state: explicit
 * height, measured details height, container index and header width. Heights are clamped to the
 * row's min and max, and a change tells the GridContext to lay the row out again. Presenters are
 * set up with IsEditing true, and the unload methods skip any presenter still flagged. Cell
 * presenters can only be created while a row presenter exists, because they are generated in its
 * CellsPanel.
 */
namespace C1.WPF.DataGrid
{
    internal partial class DataGridRowManager : C1.WPF.DataGrid.IPageNavigator
    {
        /// <summary>
        /// Created by GetOrCreateRowPresenter and set back to null by UnloadRowPresenter; most
        /// Update methods do nothing while it is null.
        /// </summary>
        private C1.WPF.DataGrid.DataGridRowPresenter rowPresenter;

        private C1.WPF.DataGrid.DataGridRowHeaderPresenter rowHeaderPresenter;

        /// <summary>
        /// Created by GetOrCreateDetailsPresenter from the grid's RowDetailsTemplate and dropped by
        /// UnloadDetailsPresenter.
        /// </summary>
        private C1.WPF.DataGrid.DataGridDetailsPresenter detailsPresenter;

        private C1.WPF.DataGrid.GridContext presenter;

        private C1.WPF.DataGrid.DataGridRow row;

        /// <summary>
        /// Cell presenters this row created through GetCellPresenter2, keyed by column view. An
        /// entry is removed only by UnloadCellPresenter, so while it exists the cached presenter is
        /// returned instead of a second one being generated.
        /// </summary>
        private System.Collections.Generic.Dictionary<C1.WPF.DataGrid.ColumnView, C1.WPF.DataGrid.DataGridCellPresenter> cellPresenters = new System.Collections.Generic.Dictionary<C1.WPF.DataGrid.ColumnView, C1.WPF.DataGrid.DataGridCellPresenter>();

        /// <summary>
        /// Starts at 0 with a value, so HasExplicitHeight is true for a new manager. ResetLayout
        /// clears it to null, after which ExplicitHeight reads 0 and HasExplicitHeight is false.
        /// </summary>
        private System.Nullable<double> explicitHeight = new System.Nullable<double>(0);

        /// <summary>
        /// Follows the same convention as explicitHeight: it starts at 0, is cleared to null by
        /// ResetLayout and is read as 0 while null.
        /// </summary>
        private System.Nullable<double> detailsHeight = new System.Nullable<double>(0);

        /// <summary>
        /// Set to -1 by the constructor and by ResetLayout; any other value comes from callers
        /// through ContainerIndex.
        /// </summary>
        private int containerIndex;

        public double rowHeaderWidth;

        public double measuredHeight;

        public DataGridRowManager(C1.WPF.DataGrid.GridContext context, C1.WPF.DataGrid.DataGridRow row)
        {
            this.Presenter = context;
            this.Row = row;
            this.ContainerIndex = -1;
        }

        /// <summary>
        /// Subscribes OnErrorsChanged to the row's error collection so validation visuals refresh
        /// when errors change. Each call adds another subscription, so it is paired with
        /// MovePrevious, which removes the same handler.
        /// </summary>
        public void MoveNext()
        {
            this.Row.Errors.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnErrorsChanged);
        }

        public void MovePrevious()
        {
  // Removing an event handler that was never added has no effect, so this is harmless when
  // MoveNext was not called.
  if ((object)this.Row != null)
  {
    this.Row.Errors.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnErrorsChanged);
  }

        }

        public C1.WPF.DataGrid.GridContext Presenter
        {
            get
            {
                return this.presenter;
            }

            private set
            {
                this.presenter = value;
            }
        }

        public C1.WPF.DataGrid.DataGridRow Row
        {
            get
            {
                return this.row;
            }

            private set
            {
                this.row = value;
            }
        }

        /// <summary>
        /// The recycling panel that row presenters are generated into and removed from;
        /// UnloadDetailsPresenter also removes details presenters from its children.
        /// </summary>
        public C1.WPF.DataGrid.RecyclingPanel RowContainerPanel
        {
            get
            {
                return this.Presenter.RowsPanel;
            }
        }

        public C1.WPF.DataGrid.C1DataGrid Grid
        {
            get
            {
                return this.Presenter.Grid;
            }
        }

        /// <summary>
        /// Lower bound used when clamping in ExplicitHeight and ResolvedHeight.
        /// </summary>
        public double MinHeight
        {
            get
            {
                return this.Row.ActualMinHeight;
            }
        }

        public double MaxHeight
        {
            get
            {
                return this.Row.ActualMaxHeight;
            }
        }

        /// <summary>
        /// The row's height as a DataGridLength; its Type decides whether ResolvedHeight and
        /// RowHeight use the pixel value or the explicit height.
        /// </summary>
        public C1.WPF.DataGrid.DataGridLength HeightSpec
        {
            get
            {
                return this.Row.GetActualHeight();
            }
        }

        public int ContainerIndex
        {
            get
            {
                return this.containerIndex;
            }

            set
            {
                this.containerIndex = value;
            }
        }

        public double ExplicitHeight
        {
            get
            {
  return this.explicitHeight.GetValueOrDefault();

            }

            set
            {
  // Rounds up, then clamps to the range from MinHeight to MaxHeight. For example, with Min 20 and
  // Max 100, 33.2 becomes 34 and 150 becomes 100. Max is applied first, so MinHeight wins if it
  // exceeds MaxHeight.
  double height = System.Math.Max(this.MinHeight, System.Math.Min(this.MaxHeight, System.Math.Ceiling(value)));

  // Invalidates only on a real change. The HasValue test makes the first assignment after
  // ResetLayout invalidate even when the new height is 0, the value the getter already reported.
  if (this.explicitHeight.GetValueOrDefault() != height || !this.explicitHeight.HasValue)
  {
    this.explicitHeight = new System.Nullable<double>(height);

    this.Presenter.InvalidateRowHeight(this);
  }

            }
        }

        public bool HasExplicitHeight
        {
            get
            {
                return this.explicitHeight != null;
            }
        }

        /// <summary>
        /// A pixel spec returns its value clamped to min and max; for example, 250 with Max 200
        /// gives 200. Any other unit type returns MaxHeight.
        /// </summary>
        public double ResolvedHeight
        {
            get
            {
  if (this.HeightSpec.Type == C1.WPF.DataGrid.DataGridUnitType.Pixel)
  {
    return System.Math.Max(this.MinHeight, System.Math.Min(this.MaxHeight, this.HeightSpec.Value));
  }

  return this.MaxHeight;

            }
        }

        /// <summary>
        /// Pixel rows use the clamped spec. Other rows use the height last assigned to
        /// ExplicitHeight, which is 0 after ResetLayout until something sets it again.
        /// </summary>
        public double RowHeight
        {
            get
            {
  if (this.HeightSpec.Type == C1.WPF.DataGrid.DataGridUnitType.Pixel)
  {
    return this.ResolvedHeight;
  }

  return this.ExplicitHeight;

            }
        }

        public double InfiniteHeight
        {
            get
            {
  return double.PositiveInfinity;

            }
        }

        /// <summary>
        /// The value is stored as given, with no rounding or clamping, and the row is laid out
        /// again only when the value changes or was cleared.
        /// </summary>
        public double MeasuredDetailsHeight
        {
            get
            {
  return this.detailsHeight.GetValueOrDefault();

            }

            set
            {
  if (this.detailsHeight.GetValueOrDefault() != value || !this.detailsHeight.HasValue)
  {
    this.detailsHeight = new System.Nullable<double>(value);

    this.Presenter.InvalidateRowHeight(this);
  }

            }
        }

        /// <summary>
        /// A read-only view of the same stored value as MeasuredDetailsHeight.
        /// </summary>
        public double DetailsHeight
        {
            get
            {
                return this.detailsHeight.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Returns the layout state to unmeasured: container index -1, and both heights cleared to
        /// null rather than 0, so HasExplicitHeight becomes false. It does not invalidate anything
        /// itself; RecycleRow and AutoSizeRow do their own invalidation.
        /// </summary>
        public void ResetLayout()
        {
  this.ContainerIndex = -1;

  this.explicitHeight = default(System.Nullable<double>);

  this.detailsHeight = default(System.Nullable<double>);

        }

        public double RowsHeaderWidth
        {
            get
            {
  return this.rowHeaderWidth;

            }

            set
            {

  // An equal value returns early, so an unchanged width never triggers a header panel remeasure.
  if (this.rowHeaderWidth == value)
  {
    return;
  }

  this.rowHeaderWidth = value;

  if (this.Presenter.RowsHeaderPanel != null)
  {
    this.Presenter.RowsHeaderPanel.InvalidateMeasure();
  }

            }
        }

        /// <summary>
        /// Returns the cached presenter. With create true and none cached, it asks
        /// RowContainerPanel for a child matching GetRowPresenterKey (BuildRowPresenter runs when a
        /// new one must be built) and then prepares it. With create false and nothing cached, it
        /// returns null.
        /// </summary>
        public C1.WPF.DataGrid.DataGridRowPresenter GetOrCreateRowPresenter(bool create)
        {
  if (this.rowPresenter == null & create)
  {
    this.rowPresenter = (C1.WPF.DataGrid.DataGridRowPresenter) this.RowContainerPanel.GenerateChild(this.GetRowPresenterKey(), new System.Func<System.Windows.UIElement>(this.BuildRowPresenter));

    // Flagged as editing for the whole setup, so UnloadRowPresenter, which skips editing
    // presenters, leaves it alone until the flag is cleared below.
    this.rowPresenter.IsEditing = true;

    this.rowPresenter.RowContainer = this;

    // Runs after the field is assigned, because UpdateRowIndent does nothing while rowPresenter is
    // null.
    this.UpdateRowIndent();

    // Only when details toggling is allowed is the horizontal grid line opacity bound to the row's
    // ActualDetailsVisibility through ToOpacity: 0 while details are visible, 1 otherwise. The
    // converter delegate is created once and then reused from its static field.
    if (this.Grid.IsDetailsTogglingAllowed)
    {
      this.rowPresenter.SetBinding(C1.WPF.DataGrid.DataGridRowPresenter.HorizontalGridLineOpacityProperty, (System.Windows.Data.BindingBase)C1.WPF.Extensions.From<C1.WPF.DataGrid.DataGridRow>(new System.Windows.Data.Binding()
        {
          Converter = C1.WPF.CustomConverter.Create(C1.WPF.DataGrid.DataGridRowManager.ValueConverters.OpacityConverter ??
                (C1.WPF.DataGrid.DataGridRowManager.ValueConverters.OpacityConverter =
                new System.Func<object, System.Type, object, System.Globalization.CultureInfo, object>(C1.WPF.DataGrid.DataGridRowManager.ValueConverters.Instance.ToOpacity)))
        }, this.Row, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.DataGridRow, object>>)(x => x.ActualDetailsVisibility), (System.Windows.Data.IValueConverter)null));

    }

    this.UpdateRowPresenterColors();

    this.rowPresenter.Load();

    this.Row.BindRowPresenter(this.rowPresenter);

    this.rowPresenter.IsEditing = false;

    this.Grid.OnUnloadingRow(new C1.WPF.DataGrid.DataGridRowEventArgs(this.Row));

    // Measures the cells panel with no size limit, so each cell reports its full desired size.
    this.rowPresenter.CellsPanel?.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

  }

  return this.rowPresenter;

        }

        /// <summary>
        /// Combines the row's recycling key with its row presenter style into a StyleKey, so a
        /// presenter is only reused for the same key and style. A null key from the row is passed
        /// on as null without reading the style.
        /// </summary>
        public object GetRowPresenterKey()
        {
  object key = this.Row.GetRowPresenterRecyclingKey();

  if (key == null)
  {
    return null;
  }

  System.Windows.Style style = this.Row.GetRowPresenterStyle();

  return new C1.WPF.DataGrid.StyleKey(key, style);

        }

        /// <summary>
        /// The factory reached through BuildRowPresenter when the panel has no reusable presenter.
        /// The row's style is applied only when there is one, so a null style keeps the presenter's
        /// default. The presenter's brushes are then bound to the grid and its cells area margin to
        /// the view properties.
        /// </summary>
        private C1.WPF.DataGrid.DataGridRowPresenter CreateRowPresenter()
        {
  C1.WPF.DataGrid.DataGridRowPresenter presenter = this.Row.CreateRowPresenter();

  System.Windows.Style style = this.Row.GetRowPresenterStyle();

  if ((object)style != null)
  {
    presenter.Style = style;
  }

  C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, System.Windows.Controls.Control.BorderBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.BorderBrush));

  C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowPresenter.ValidationBackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.ValidationBackground));

  // Selectable presenters also track the grid's selected, pressed and mouse-over brushes.
  if ((object)presenter is C1.WPF.DataGrid.DataGridSelectableRowPresenter)
  {
    C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridSelectableRowPresenter.SelectedBackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.SelectedBackground));

    C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridSelectableRowPresenter.PressedBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.PressedBrush));

    C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridSelectableRowPresenter.MouseOverBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.MouseOverBrush));

  }

  presenter.SetBinding(C1.WPF.DataGrid.DataGridRowPresenter.CellsAreaMarginProperty, (System.Windows.Data.BindingBase)C1.WPF.Extensions.From<C1.WPF.DataGrid.DataGridViewProperties>(new System.Windows.Data.Binding(), this.Presenter.ViewProperties, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.DataGridViewProperties, object>>)(x => x.CellsAreaMargin), (System.Windows.Data.IValueConverter)null));

  return presenter;

        }

        /// <summary>
        /// Alternates brushes by the item's position among item rows: LocalIndex minus the group
        /// rows counted before it. For example, LocalIndex 5 with 2 group rows before gives 3,
        /// which is odd, so the alternating brushes apply.
        /// </summary>
        public void UpdateRowPresenterColors()
        {
  if ((object)this.rowPresenter != null)
  {
    C1.WPF.DataGrid.DataGridRow presentedRow = this.rowPresenter.Row;

    if ((object)presentedRow != null && presentedRow.Type == C1.WPF.DataGrid.DataGridRowType.Item)
    {
      int index = presentedRow.LocalIndex;

      index -= this.Grid.Model.CountGroupRowsBefore(index);

      // Background is written only when it is null or was last set through SetCurrentValue. A
      // non-null background from another source is kept, and only Foreground alternates.
      if ((object)this.rowPresenter.Background == null || System.Windows.DependencyPropertyHelper.GetValueSource((System.Windows.DependencyObject)this.rowPresenter, System.Windows.Controls.Control.BackgroundProperty).IsCurrent)
      {
        if ((index & 1) == 0)
        {
          this.rowPresenter.SetCurrentValue(System.Windows.Controls.Control.BackgroundProperty, (object)this.Grid.RowBackground);

          this.rowPresenter.Foreground = this.Grid.RowForeground;

        }
        else
        {
          this.rowPresenter.SetCurrentValue(System.Windows.Controls.Control.BackgroundProperty, (object)this.Grid.AlternatingRowBackground);

          this.rowPresenter.Foreground = this.Grid.AlternatingRowForeground;

        }

      }
      else if ((index & 1) == 0)
      {
        this.rowPresenter.Foreground = this.Grid.RowForeground;

      }
      else
      {
        this.rowPresenter.Foreground = this.Grid.AlternatingRowForeground;

      }

    }
    else
    {
      // With no presented row, or a row that is not an Item, any local Foreground is cleared.
      this.rowPresenter.ClearValue(System.Windows.Controls.Control.ForegroundProperty);

    }

    // Grid lines are refreshed in every case once the presenter exists.
    this.rowPresenter.UpdateLines();

  }

        }

        /// <summary>
        /// Item rows get the same even/odd brushes as UpdateRowPresenterColors, assigned directly.
        /// Any other row type, or no row, gets Background and Foreground bound to the grid's header
        /// brushes.
        /// </summary>
        public void UpdateDetailsColors()
        {
  if ((object)this.detailsPresenter != null)
  {
    C1.WPF.DataGrid.DataGridRow presentedRow = this.detailsPresenter.Row;

    if ((object)presentedRow != null && presentedRow.Type == C1.WPF.DataGrid.DataGridRowType.Item)
    {
      int index = presentedRow.LocalIndex;

      index -= this.Grid.Model.CountGroupRowsBefore(index);

      if ((index & 1) == 0)
      {
        this.detailsPresenter.Background = this.Grid.RowBackground;

        this.detailsPresenter.Foreground = this.Grid.RowForeground;

      }
      else
      {
        this.detailsPresenter.Background = this.Grid.AlternatingRowBackground;

        this.detailsPresenter.Foreground = this.Grid.AlternatingRowForeground;

      }

    }
    else
    {
      C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)this.detailsPresenter, System.Windows.Controls.Control.BackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.HeaderBackground));

      C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)this.detailsPresenter, System.Windows.Controls.Control.ForegroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.HeaderForeground));

    }

  }

        }

        internal void UnloadRowPresenter()
        {
  // Skipped while the presenter is still being set up. The field is nulled first, and the
  // presenter kept in a local is then unbound, removed from the panel and detached from this
  // manager.
  if ((object)this.rowPresenter != null && !this.rowPresenter.IsEditing)
  {

    C1.WPF.DataGrid.DataGridRowPresenter presenter = this.rowPresenter;

    this.Grid.OnRowDetailsHidden(new C1.WPF.DataGrid.DataGridRowEventArgs(this.Row));

    presenter.Unload();

    // Clears the opacity binding that GetOrCreateRowPresenter adds when details toggling is
    // allowed.
    presenter.ClearValue(C1.WPF.DataGrid.DataGridRowPresenter.HorizontalGridLineOpacityProperty);

    this.rowPresenter = null;

    this.Row.UnbindRowPresenter(presenter);

    this.RowContainerPanel.RemoveChild(presenter);

    presenter.RowContainer = null;

  }

        }

        internal C1.WPF.DataGrid.DataGridDetailsPresenter GetOrCreateDetailsPresenter(bool create)
        {
  // With create true, builds a presenter, fills it with fresh content from RowDetailsTemplate,
  // applies colours, sets the content's DataContext to the row's data item and raises the loaded
  // event with that content. Details presenters are not taken from a recycling panel here.
  if ((object)this.detailsPresenter == null & create)
  {
    this.detailsPresenter = this.CreateDetailsPresenter();

    this.detailsPresenter.RowContext = this;

    System.Windows.FrameworkElement content = this.Presenter.Grid.RowDetailsTemplate.LoadContent() as System.Windows.FrameworkElement;

    this.detailsPresenter.Content = content;

    this.UpdateDetailsColors();

    content.DataContext = this.Row.DataItem;

    this.Grid.OnLoadedRowDetailsPresenter(new C1.WPF.DataGrid.DataGridRowDetailsEventArgs(this.Row, content));

  }

  return this.detailsPresenter;

        }

        private C1.WPF.DataGrid.DataGridDetailsPresenter CreateDetailsPresenter()
        {
  C1.WPF.DataGrid.DataGridDetailsPresenter presenter = new C1.WPF.DataGrid.DataGridDetailsPresenter();

  C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridDetailsPresenter.HorizontalGridLineBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.HorizontalGridLinesBrush));

  // Horizontal grid lines are shown only while GridLinesVisibility includes the Horizontal flag,
  // converted through ToVisibility.
  C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridDetailsPresenter.HorizontalGridLineVisibilityProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.GridLinesVisibility), C1.WPF.CustomConverter.Create(C1.WPF.DataGrid.DataGridRowManager.ValueConverters.GridLinesConverter ??
            (C1.WPF.DataGrid.DataGridRowManager.ValueConverters.GridLinesConverter =
            new System.Func<object, System.Type, object, System.Globalization.CultureInfo, object>(C1.WPF.DataGrid.DataGridRowManager.ValueConverters.Instance.ToVisibility))));

  return presenter;

        }

        /// <summary>
        /// Raises the unloaded event with the content before dropping the reference;
        /// removeFromPanel decides whether the presenter is also taken out of
        /// RowContainerPanel.Children.
        /// </summary>
        private void UnloadDetailsPresenter(bool removeFromPanel)
        {
  if ((object)this.detailsPresenter != null)
  {
    C1.WPF.DataGrid.DataGridDetailsPresenter presenter = this.detailsPresenter;

    this.Grid.OnUnloadedRowDetailsPresenter(new C1.WPF.DataGrid.DataGridRowDetailsEventArgs(this.Row, presenter.Content as System.Windows.FrameworkElement));

    this.detailsPresenter = null;

    if (removeFromPanel)
    {
      this.RowContainerPanel.Children.Remove((System.Windows.UIElement)presenter);
    }

  }

        }

        /// <summary>
        /// Returns null when the row has no presenter for this column, or when none is cached and
        /// create is false. Otherwise it returns the cached presenter, or generates one in the row
        /// presenter's CellsPanel, so rowPresenter must exist when create is true. The
        /// CellBuildContext factory runs only when no recycled element matches the key.
        /// </summary>
        internal C1.WPF.DataGrid.DataGridCellPresenter GetCellPresenter2(C1.WPF.DataGrid.ColumnView column, bool create)
        {
            C1.WPF.DataGrid.DataGridRowManager.CellBuildContext context = new C1.WPF.DataGrid.DataGridRowManager.CellBuildContext();
            context.Row = this;
            context.Cell = column;

            if (this.Row.HasCellPresenter(context.Cell.Column))
            {
                if (this.cellPresenters.ContainsKey(context.Cell))
                {
                    return this.cellPresenters[context.Cell];
                }

                if (create)
                {
                    C1.WPF.DataGrid.DataGridCellPresenter cellPresenter = (C1.WPF.DataGrid.DataGridCellPresenter)this.rowPresenter.CellsPanel.GenerateChild(this.GetCellRecyclingKey(context.Cell.Column), new System.Func<System.Windows.UIElement>(context.CreateCellElement));

                    // Cached immediately, before setup, under the column view.
                    this.cellPresenters[context.Cell] = cellPresenter;

                    // IsEditing stays true until setup ends, so UnloadCellPresenter skips this
                    // presenter in the meantime.
                    cellPresenter.IsEditing = true;
                    cellPresenter.View = context.Cell;
                    cellPresenter.RowContainer = this;

                    // A new presenter gets fresh content. A recycled one keeps the content that
                    // matched its key and only has its style reapplied and its visual tree
                    // invalidated.
                    if (!cellPresenter.IsRecycled)
                    {
                        cellPresenter.Content = this.Row.CreateCellContent(context.Cell.Column);
                    }
                    else
                    {
                        cellPresenter.Style = this.Row.GetCellPresenterStyle(context.Cell.Column);

                        C1.WPF.Extensions.InvalidateVisualTree((System.Windows.FrameworkElement)cellPresenter);
                    }

                    C1.WPF.DataGrid.DataGridRowHeaderPresenter headerPresenter = cellPresenter.Content as C1.WPF.DataGrid.DataGridRowHeaderPresenter;

                    if ((object)headerPresenter != null)
                    {
                        headerPresenter.RowContainer = this;
                    }

                    C1.WPF.DataGrid.DataGridCell cell = cellPresenter.Cell;

                    // Every cell starts as a merged range covering only itself.
                    cellPresenter.MergedRange = new C1.WPF.DataGrid.DataGridCellsRange(cell);

                    // Content is bound after RowContainer and View are set and before Load.
                    // OnCellPrepared is raised only after IsEditing is cleared.
                    this.Row.BindCellContent(cellPresenter.CellContent, context.Cell.Column);

                    cellPresenter.Load();

                    cellPresenter.IsEditing = false;

                    this.Grid.OnCellPrepared(new C1.WPF.DataGrid.DataGridCellEventArgs(cell));

                    return cellPresenter;

                }

            }

            return null;

        }
        /// <summary>
        /// Returns null if the row gives no presenter key or no content key, so CellRecyclingKey is
        /// never built with a null key. Either style may be null.
        /// </summary>
        public object GetCellRecyclingKey(C1.WPF.DataGrid.DataGridColumn column)
        {
  object presenterKey = this.Row.GetCellPresenterRecyclingKey(column);

  object contentKey = this.Row.GetCellContentRecyclingKey(column);

  if (presenterKey == null || contentKey == null)
  {
    return null;
  }

  System.Windows.Style presenterStyle = this.Row.GetCellPresenterStyle(column);

  System.Windows.Style contentStyle = this.Row.GetCellContentStyle(column);

  return new C1.WPF.DataGrid.CellRecyclingKey(presenterKey, presenterStyle, contentKey, contentStyle);

        }

        /// <summary>
        /// Reached through CellBuildContext.CreateCellElement. A null presenter from the row breaks
        /// the rule that HasCellPresenter true means a cell exists, and throws. The brushes bind to
        /// the column's own DataGrid.
        /// </summary>
        private C1.WPF.DataGrid.DataGridCellPresenter CreateCellPresenter(C1.WPF.DataGrid.ColumnView column)
        {
            C1.WPF.DataGrid.DataGridCellPresenter presenter = this.Row.GetCellPresenter(column.Column);

            if ((object)presenter == null)
            {
                throw new System.Exception("The method GetCellPresenter(column) of DataGridRow must return a cell if the method HasCellPresenter(column) regarding the same column returned true.");
            }

            System.Windows.Style style = this.Row.GetCellPresenterStyle(column.Column);

            if ((object)style != null)
            {
                presenter.Style = style;
            }

            C1.WPF.DataGrid.C1DataGrid grid = column.Column.DataGrid;

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridCellPresenter.FocusStyleProperty, grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.FocusStyle));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridCellPresenter.SelectedBackgroundProperty, grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.SelectedBackground));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridCellPresenter.PressedBrushProperty, grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.PressedBrush));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridCellPresenter.MouseOverBrushProperty, grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.MouseOverBrush));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridCellPresenter.ValidationBackgroundProperty, grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.ValidationBackground));

            return presenter;

        }

        /// <summary>
        /// Does nothing for a column without a cached presenter, or for one still being set up.
        /// Otherwise it unloads and unbinds the presenter, removes it from the cache and from the
        /// cells panel, then clears RowContainer and View.
        /// </summary>
        internal void UnloadCellPresenter(C1.WPF.DataGrid.ColumnView column)
        {
            C1.WPF.DataGrid.DataGridCellPresenter presenter;

            if (this.cellPresenters.TryGetValue(column, out presenter) && !presenter.IsEditing)
            {
                this.Grid.OnCellEditing(new C1.WPF.DataGrid.DataGridCellEventArgs(presenter.Cell));

                presenter.Unload();

                this.Row.UnbindCellContent(presenter.CellContent, column.Column);

                presenter.MergedRange = null;

                this.cellPresenters.Remove(column);

                this.rowPresenter.CellsPanel.RemoveChild(presenter);

                presenter.RowContainer = null;
                presenter.View = null;
            }
        }

        private void RecycleCells()
        {
  // Does nothing without a row presenter or its _elementCells panel.
  if ((object)this.rowPresenter != null && (object)this.rowPresenter._elementCells != null)
  {
    this.rowPresenter._elementCells.RemoveRecyclableChildren();

  }

        }

        /// <summary>
        /// Follows the row presenter pattern in RowsHeaderPanel. CanUserResize and
        /// CanUserToggleDetails bind one way, while DetailsVisibility binds two-way, so toggling
        /// details in the header writes back to the row. The three resize events route to this
        /// manager.
        /// </summary>
        internal C1.WPF.DataGrid.DataGridRowHeaderPresenter GetOrCreateRowHeaderPresenter(bool create)
        {
  if ((object)this.rowHeaderPresenter == null & create)
  {
    this.rowHeaderPresenter = (C1.WPF.DataGrid.DataGridRowHeaderPresenter) this.Presenter.RowsHeaderPanel.GenerateChild(this.GetRowHeaderRecyclingKey(), new System.Func<System.Windows.UIElement>(this.BuildRowHeaderPresenter));

    this.rowHeaderPresenter.IsEditing = true;

    this.rowHeaderPresenter.RowContainer = this;

    this.rowHeaderPresenter.SetBinding(C1.WPF.DataGrid.DataGridRowHeaderPresenter.CanUserResizeProperty, (System.Windows.Data.BindingBase)C1.WPF.Extensions.From<C1.WPF.DataGrid.DataGridRow>(new System.Windows.Data.Binding(), this.Row, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.DataGridRow, object>>)(x => x.CanUserResize), (System.Windows.Data.IValueConverter)null));

    this.rowHeaderPresenter.SetBinding(C1.WPF.DataGrid.DataGridRowHeaderPresenter.CanUserToggleDetailsProperty, (System.Windows.Data.BindingBase)C1.WPF.Extensions.From<C1.WPF.DataGrid.DataGridRow>(new System.Windows.Data.Binding(), this.Row, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.DataGridRow, object>>)(x => x.ActualCanUserToggleDetails), (System.Windows.Data.IValueConverter)null));

    this.rowHeaderPresenter.SetBinding(C1.WPF.DataGrid.DataGridRowHeaderPresenter.DetailsVisibilityProperty, (System.Windows.Data.BindingBase)C1.WPF.Extensions.From<C1.WPF.DataGrid.DataGridRow>(new System.Windows.Data.Binding()
    {
      Mode = System.Windows.Data.BindingMode.TwoWay
    }, this.Row, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.DataGridRow, object>>)(x => x.DetailsVisibility), (System.Windows.Data.IValueConverter)null));

    this.rowHeaderPresenter.Resized += new System.EventHandler<C1.WPF.PropertyChangedEventArgs<double>>(this.OnRowHeaderResized);

    this.rowHeaderPresenter.Resizing += new System.EventHandler<C1.WPF.PropertyChangedEventArgs<double>>(this.OnRowHeaderResizing);

    this.rowHeaderPresenter.AutoSized += new System.EventHandler(this.OnRowHeaderAutoSized);

    this.Row.BindRowHeaderPresenter(this.rowHeaderPresenter);

    this.rowHeaderPresenter.Load();

    this.rowHeaderPresenter.IsEditing = false;

    this.Grid.OnRowUnloaded(new C1.WPF.DataGrid.DataGridRowEventArgs(this.Row));

  }

  return this.rowHeaderPresenter;

        }

        /// <summary>
        /// Mirrors GetRowPresenterKey for the header: a null key from the row gives null; otherwise
        /// a StyleKey of the key and the header style.
        /// </summary>
        public object GetRowHeaderRecyclingKey()
        {
  object key = this.Row.GetRowHeaderPresenterRecyclingKey();

  if (key == null)
  {
    return null;
  }

  System.Windows.Style style = this.Row.GetRowHeaderPresenterStyle();

  return new C1.WPF.DataGrid.StyleKey(key, style);

        }

        /// <summary>
        /// The factory reached through BuildRowHeaderPresenter. The row's header style is applied
        /// only when present, and the presenter is bound to the grid's header, border, selection,
        /// pressed, mouse-over and validation brushes.
        /// </summary>
        private C1.WPF.DataGrid.DataGridRowHeaderPresenter CreateRowHeaderPresenter()
        {
            C1.WPF.DataGrid.DataGridRowHeaderPresenter presenter = this.Row.CreateRowHeaderPresenter();

            System.Windows.Style style = this.Row.GetRowHeaderPresenterStyle();

            if ((object)style != null)
            {
                presenter.Style = style;
            }

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, System.Windows.Controls.Control.BackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.HeaderBackground));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, System.Windows.Controls.Control.ForegroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.HeaderForeground));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, System.Windows.Controls.Control.BorderBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.BorderBrush));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowHeaderPresenter.SelectedBackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.SelectedBackground));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowHeaderPresenter.PressedBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.PressedBrush));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowHeaderPresenter.MouseOverBrushProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.MouseOverBrush));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowHeaderPresenter.ValidationBackgroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.ValidationBackground));

            C1.WPF.Extensions.SetBinding<C1.WPF.DataGrid.C1DataGrid>((System.Windows.FrameworkElement)presenter, C1.WPF.DataGrid.DataGridRowHeaderPresenter.ValidationForegroundProperty, this.Grid, (System.Linq.Expressions.Expression<System.Func<C1.WPF.DataGrid.C1DataGrid, object>>)(dg => dg.ValidationForeground));

            return presenter;

        }

        /// <summary>
        /// Undoes GetOrCreateRowHeaderPresenter. The three bindings are cleared and the three
        /// handlers removed before Unload, so a recycled header no longer drives this row.
        /// </summary>
        internal void UnloadRowHeaderPresenter()
        {
  if ((object)this.rowHeaderPresenter != null && !this.rowHeaderPresenter.IsEditing)
  {
    C1.WPF.DataGrid.DataGridRowHeaderPresenter presenter = this.rowHeaderPresenter;

    this.Grid.OnRowEditEnding(new C1.WPF.DataGrid.DataGridRowEventArgs(this.Row));

    presenter.ClearValue(C1.WPF.DataGrid.DataGridRowHeaderPresenter.CanUserResizeProperty);

    presenter.ClearValue(C1.WPF.DataGrid.DataGridRowHeaderPresenter.CanUserToggleDetailsProperty);

    presenter.ClearValue(C1.WPF.DataGrid.DataGridRowHeaderPresenter.DetailsVisibilityProperty);

    presenter.Resized -= new System.EventHandler<C1.WPF.PropertyChangedEventArgs<double>>(this.OnRowHeaderResized);

    presenter.Resizing -= new System.EventHandler<C1.WPF.PropertyChangedEventArgs<double>>(this.OnRowHeaderResizing);

    presenter.AutoSized -= new System.EventHandler(this.OnRowHeaderAutoSized);

    presenter.Unload();

    this.rowHeaderPresenter = null;

    this.Row.UnbindRowHeaderPresenter(presenter);

    this.Presenter.RowsHeaderPanel.RemoveChild(presenter);

    presenter.RowContainer = null;

  }

        }

        /// <summary>
        /// Both resize handlers store the new height on the row first and only then notify the
        /// GridContext.
        /// </summary>
        private void OnRowHeaderResizing(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
        {
  this.SetRowHeight(e.NewValue);

  this.Presenter.OnRowResizing(this.Row, e.NewValue);

        }

        private void OnRowHeaderResized(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
        {
  this.SetRowHeight(e.NewValue);

  this.Presenter.OnRowResized(this.Row, e.NewValue);

        }

        /// <summary>
        /// Caps the height at the viewport height. While details are visible, it subtracts
        /// DetailsHeight so the row plus details match the requested total. For example, 120 with
        /// 40 of details gives 80, and with 150 of details it gives 0 rather than a negative value.
        /// </summary>
        public void SetRowHeight(double height)
        {
  height = System.Math.Min(height, this.Presenter.Viewport.AvailableSize.Height);

  if (this.Row.ActualDetailsVisibility == System.Windows.Visibility.Visible)
  {
    this.Row.Height = new C1.WPF.DataGrid.DataGridLength(System.Math.Max(height - this.DetailsHeight, 0));
  }
  else
  {
    this.Row.Height = new C1.WPF.DataGrid.DataGridLength(height);
  }

        }

        private void OnRowHeaderAutoSized(object sender, System.EventArgs e)
        {
  this.AutoSizeRow();

        }

        /// <summary>
        /// Clears the layout state and sets the height to Auto, so RowHeight falls back to
        /// ExplicitHeight. It then invalidates the rows and reports Row.RowManager.ExplicitHeight
        /// as the new height.
        /// </summary>
        public void AutoSizeRow()
        {
  this.ResetLayout();

  this.Row.Height = C1.WPF.DataGrid.DataGridLength.Auto;

  this.Presenter.InvalidateRows();

  this.Presenter.OnRowResized(this.Row, this.Row.RowManager.ExplicitHeight);

        }

        internal C1.WPF.DataGrid.DataGridVerticalFreezingSeparatorPresenter GetVerticalFreezingSeparator()
        {
  // Requires a row presenter; the separator factory delegates to the GridContext.
  return this.rowPresenter.CellsPanel.GetVerticalFreezingSeparator(new System.Func<C1.WPF.DataGrid.DataGridVerticalFreezingSeparatorPresenter>(this.BuildVerticalFreezingSeparator));

        }

        public int PageCount
        {
            get
            {
                return this.Row.Index;
            }
        }

        /// <summary>
        /// RowHeight plus DetailsHeight while details are visible; for example, 30 + 50 gives 80.
        /// Otherwise it is RowHeight alone.
        /// </summary>
        internal double GetTotalHeight()
        {
  if (this.Row.ActualDetailsVisibility == System.Windows.Visibility.Visible)
  {
    return this.RowHeight + this.DetailsHeight;
  }

  return this.RowHeight;

        }

        public void UpdateSelection()
        {
  this.Row.UpdateSelection();

  if ((object)this.rowHeaderPresenter != null)
  {
    this.rowHeaderPresenter.UpdateSelection();
  }

  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.UpdateSelection();
  }

        }

        public void UpdateMouseOver()
        {
  // Per-row mouse-over updates happen only when fluid mouse-over is off.
  if (!this.Grid.ShowFluidMouseOver)
  {
    this.Row.UpdateMouseOver();

    if ((object)this.rowHeaderPresenter != null)
    {
      this.rowHeaderPresenter.UpdateMouseOver();
    }

    if ((object)this.rowPresenter != null)
    {
      this.rowPresenter.UpdateMouseOver();
    }

  }

        }

        private void OnErrorsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
  this.UpdateValidationState();

        }

        /// <summary>
        /// Called from OnErrorsChanged; forwards only to the presenters that currently exist.
        /// </summary>
        public void UpdateValidationState()
        {
  if ((object)this.rowHeaderPresenter != null)
  {
    this.rowHeaderPresenter.UpdateValidationState();
  }

  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.UpdateValidationState();
  }

        }

        internal void UpdateRowIndent()
        {
  if ((object)this.rowPresenter != null)
  {
    // The left margin is Level times IndentWidth; for example, level 2 with an indent of 16 gives
    // 32.
    this.rowPresenter.RowAreaMargin = new System.Windows.Thickness((double)this.Row.Level * this.Grid.IndentWidth, 0, 0, 0);
  }

        }

        public void UpdateCurrentCell()
        {
  if ((object)this.rowHeaderPresenter != null)
  {
    this.rowHeaderPresenter.UpdateCurrentCell();
  }

  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.UpdateCurrentCell();
  }

        }

        internal System.Windows.FrameworkElement GetCellElement(C1.WPF.DataGrid.ColumnView column)
        {
  // Null when no row presenter exists.
  if ((object)this.rowPresenter != null)
  {
    return this.rowPresenter.GetCellElement(column);
  }

  return null;

        }

        public void ScrollCellIntoView(C1.WPF.DataGrid.ColumnView column)
        {
  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.DetachCell(column);
  }

        }

        internal void UpdateEditingRow()
        {
  if ((object)this.rowHeaderPresenter != null)
  {
    this.rowHeaderPresenter.UpdateEditingRow();
  }

  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.UpdateEditingRow();
  }

        }

        public C1.WPF.DataGrid.DataGridRowHeaderPresenter FindRowHeaderPresenter()
        {
            return null;
        }

        /// <summary>
        /// With unloadRow, the row presenter and the details presenter are released. Otherwise,
        /// with recycleCells, only the recyclable cells are dropped. The header is handled
        /// independently, and the layout is always reset and the panel remeasured.
        /// </summary>
        internal void RecycleRow(bool unloadRow = true, bool recycleCells = true, bool unloadHeader = true)
        {
  if (unloadRow)
  {
    this.UnloadRowPresenter();

    this.UnloadDetailsPresenter(true);

  }
  else if (recycleCells)
  {
    this.RecycleCells();

  }

  if (unloadHeader)
  {
    this.UnloadRowHeaderPresenter();

  }

  this.ResetLayout();

  if ((object)this.RowContainerPanel != null)
  {
    this.RowContainerPanel.InvalidateMeasure();

  }

        }

        internal void UpdateLines()
        {
  if ((object)this.rowPresenter != null)
  {
    this.rowPresenter.UpdateLines();

  }

        }

        /// <summary>
        /// These adapters give the panels a Func of UIElement or separator that calls the private
        /// factories.
        /// </summary>
        private System.Windows.UIElement BuildRowPresenter()
        {
  return this.CreateRowPresenter();

        }

        private System.Windows.UIElement BuildRowHeaderPresenter()
        {
  return this.CreateRowHeaderPresenter();

        }

        private C1.WPF.DataGrid.DataGridVerticalFreezingSeparatorPresenter BuildVerticalFreezingSeparator()
        {
  return this.Presenter.CreateVerticalFreezingSeparator();

        }
    }
}
