using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace C1.WPF
{
  /// <summary>
  /// Represents a control capable of displaying large sets of items as a grid with zoom support.
  /// </summary>
  [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1ListViewerItem))]
  [LicenseProvider]
  [TemplatePart(Name = ScrollViewerElementName, Type = typeof(System.Windows.Controls.ScrollViewer))]
  public partial class C1ListViewer : C1ItemsControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Set by nothing in this class, so IsScrolling reports false unless another part of the class
    /// assigns it.
    /// </summary>
    private bool _isScrolling = false;
    /// <summary>
    /// Backing field for IsZooming; internal so collaborators can read it without raising
    /// PropertyChanged.
    /// </summary>
    internal bool zoomingActive = false;
    private C1ListViewerPanel _itemsHost;
    /// <summary>
    /// ActualZoom captured when a pinch starts; every delta scales from this value, not from the
    /// previous step, so rounding does not accumulate.
    /// </summary>
    private double _requisiteZoom;
    /// <summary>
    /// Absolute pinch centre, in unzoomed units, so it can be mapped back to screen at any later
    /// zoom.
    /// </summary>
    private double _midAbsoluteX;
    private double _midAbsoluteY;
    /// <summary>
    /// Pinch centre in ScrollViewer coordinates at gesture start.
    /// </summary>
    private double _midScreenX;
    private double _midScreenY;

    #region Protected/Internal members


    /// <summary>
    /// Gets the <see cref="C1ListViewerPanel"/> that contains items inside this control.
    /// </summary>
    protected internal C1ListViewerPanel Panel
    {
      get
      {
        // The panel is looked up lazily because the items host only exists after the template is
        // applied and items are generated; until then this returns null and callers must check.
        if(_itemsHost == null)
        {
          _itemsHost = this.GetItemsHost(false) as C1ListViewerPanel;
          if (_itemsHost != null)
          {
            // Runs once per resolved host; DisposePanel clears the cache so a new template gets a
            // freshly initialized panel.
            InitializePanel();
          }
        }
        return _itemsHost;
      }
    }

    #endregion Protected/Internal members

    #region Public members


    /// <summary>
    /// Occurs when the VerticalOffset property is changed.
    /// </summary>
    public event EventHandler VerticalOffsetChanged;

    /// <summary>
    /// Occurs when the HorizontalOffset property is changed.
    /// </summary>
    public event EventHandler HorizontalOffsetChanged;

    /// <summary>
    /// Occurs when the Zoom property is changed.
    /// </summary>
    public event EventHandler ZoomChanged;

    /// <summary>
    /// Occurs when an item container is loaded into Panel.
    /// </summary>
    public event EventHandler ItemContainerLoaded;

    /// <summary>
    /// Occurs when an item container is about to unloaded from Panel.
    /// </summary>
    public event EventHandler ItemContainerUnloading;

    /// <summary>
    /// Occures when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Item has been clicked.
    /// </summary>
    #pragma warning disable CS0419
    [Obsolete("Use ItemTapped event instead.")]
    #pragma warning restore CS0419
    public event EventHandler<EventArgs> ItemClick;

    /// <summary>
    /// Item has been tapped.
    /// </summary>
    public event EventHandler<C1TappedEventArgs> ItemTapped;

    /// <summary>
    /// Item has been held with the pointer.
    /// </summary>
    public event EventHandler<C1TappedEventArgs> ItemHolding;



    /// <summary>
    /// Gets the index of item located at <paramref name="screenPoint"/>.
    /// </summary>
    /// <param name="screenPoint">Screen point.</param>
    /// <returns>Index of the item located at <paramref name="screenPoint"/> if an item exists at the point, or -1 otherwise.</returns>
    public int GetIndexAt(Point screenPoint)
    {
      if(Panel != null)
      {
        // Screen point is shifted by the scroll offsets before conversion, so the point is
        // relative to the viewport, not the whole content.
        return Panel.GetIndexAt(GetAbsoluteCoordinates(screenPoint));
      }

      return -1;
    }

    private Point GetAbsoluteCoordinates(Point p)
    {
      // Needs both Panel and ScrollViewer to be non-null; callers only guard Panel.
      return Panel.ConvertToAbsoluteCoordinates(new Point(ScrollViewer.HorizontalOffset + p.X, ScrollViewer.VerticalOffset + p.Y));
    }

    /// <summary>
    /// Scrolls to <paramref name="offset"/>.
    /// </summary>
    /// <param name="offset">vertical offset</param>
    public void ScrollToVerticalOffset(double offset)
    {
      if(ScrollViewer != null)
      {
        ScrollViewer.ScrollToVerticalOffset(offset);
      }
    }

    /// <summary>
    /// Scrolls to <paramref name="offset"/>.
    /// </summary>
    /// <param name="offset">horizontal offset</param>
    public void ScrollToHorizontalOffset(double offset)
    {
        // Uses the field directly, which is the same object the ScrollViewer property returns.
        if (_elementScrollViewer != null)
        {
            _elementScrollViewer.ScrollToHorizontalOffset(offset);
        }
    }

    #endregion Public members

    #region Overrides
    /// <summary>
    /// Initializes the scroll viewer part: binds to its horizontal and vertical offsets and listens to its size changes.
    /// </summary>
    protected virtual void InitializeScrollViewerPart()
    {
      // One-way mirror of the ScrollViewer offsets into dependency properties so their change
      // callbacks can re-measure the panel and raise the offset events.
      SetBinding(HorizontalOffsetProperty, new Binding { Path = new PropertyPath("HorizontalOffset"), Source = _elementScrollViewer });
      SetBinding(VerticalOffsetProperty, new Binding { Path = new PropertyPath("VerticalOffset"), Source = _elementScrollViewer });
      // A viewport resize changes how many items fit, so the panel layout is reset.
      _elementScrollViewer.SizeChanged += OnScrollViewerSizeChanged;
      UpdateScrollViewer();
    }

    /// <summary>
    /// Initializes panel: issues zoom and scroll support.
    /// </summary>
    protected virtual void InitializePanel()
    {
      // Measure first so the panel picks up ItemWidth and ItemHeight before gestures are wired.
      InvalidatePanelMeasure();
      C1TapHelper helper = new C1TapHelper(Panel, false);
      helper.Tapped += OnItemTappedHandler;
      helper.RightTapped += OnItemTappedHandler;
      helper.Holding += OnItemHoldingHandler;
      // Pushes the current Zoom directly; OnZoomChanged did nothing while Panel was still null.
      Panel.Zoom = Zoom;
      Extensions.SetBinding<C1ListViewer>(Panel, System.Windows.Controls.Panel.BackgroundProperty, this, o => o.Background);
      C1ScrollHelper scrollHelper = new C1ScrollHelper(Panel, true, true, true);
      scrollHelper.ScrollDelta += OnScrollDelta;
      // In the designer only tap and scroll are wired; pinch zoom and panel change tracking are
      // left off.
      if(PlatformIndependent.IsInDesignMode(this))
      {
        return;
      }

      C1ZoomHelper zoomHelper = new C1ZoomHelper(Panel, true, true, true);
      zoomHelper.ZoomStarted += OnZoomStarted;
      zoomHelper.ZoomDelta += OnZoomDelta;
      zoomHelper.ZoomCompleted += OnZoomCompleted;
      // Forwards the panel's ActualZoom changes as this control's PropertyChanged.
      Panel.PropertyChanged += OnPanelPropertyChanged;
      UpdatePanelPropertyChanged();
    }



    #endregion Overrides

    #region Zooming Controller


    /// <summary>
    /// Progress of the zoom animation; each change moves the zoom and scroll position towards the animation target.
    /// </summary>
    internal static readonly DependencyProperty MoveAnimationProperty = DependencyProperty.Register("MoveAnimation", typeof(double), typeof(C1ListViewer),
               new PropertyMetadata(1.0, (a, b) =>
               {
                 (a as C1ListViewer).OnAnimationZooming((double)b.NewValue);
               }));

    internal static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(C1ListViewer),
               new PropertyMetadata(0.0, (a, b) =>
               {
                 (a as C1ListViewer).OnHorizontalOffsetChanged();
               }));
    internal static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(C1ListViewer),
               new PropertyMetadata(0.0, (a, b) =>
               {
                 (a as C1ListViewer).OnVerticalOffsetChanged();
               }));

    private Storyboard _animationStoryboard = new Storyboard();
    private DoubleAnimation _zoomingAnimation = new DoubleAnimation();

    private void InitializeAnimation()
    {
      // 500 ms ease-out drives MoveAnimation from 0 to 1; OnAnimationZooming treats that value as
      // progress.
      _zoomingAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseOut };
      _zoomingAnimation.Duration = TimeSpan.FromMilliseconds(500);
      _zoomingAnimation.From = 0;
      _zoomingAnimation.To = 1;
      Storyboard.SetTarget(_zoomingAnimation, this);
      // Targeting by property path needs the MoveAnimation dependency property registered under
      // that exact name.
      Storyboard.SetTargetProperty(_zoomingAnimation, new PropertyPath("MoveAnimation"));
      _animationStoryboard.Completed += OnAnimationCompleted;
      _animationStoryboard.Children.Add(_zoomingAnimation);
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="C1ListViewer"/> is currently scrolling.
    /// </summary>
    public bool IsScrolling
    {
      get
      {
        return _isScrolling;
      }
    }

    /// <summary>
    /// Gets the <see cref="System.Windows.Controls.ScrollViewer"/> contained in the template of C1ListViewer.
    /// </summary>
    protected internal System.Windows.Controls.ScrollViewer ScrollViewer
    {
      get
      {
        return _elementScrollViewer;
      }
    }


    /// <summary>
    /// Gets the current zoom ratio for this object.
    /// </summary>
    public double ActualZoom
    {
      get
      {
        if(Panel != null)
        {
          return Panel.ActualZoom;
        }
        else
        {
          return 1d;
        }
      }
    }

    /// <summary>
    /// Gets min zoom.
    /// </summary>
    public double ActualMinZoom
    {
      get
      {
        // NaN, infinity and values below double.Epsilon all fall back to double.Epsilon, keeping
        // the lower bound positive so zoom ratios and divisions by zoom never hit zero.
        if(!double.IsNaN(MinZoom) && !double.IsInfinity(MinZoom) && MinZoom >= double.Epsilon)
        {
          return MinZoom;
        }
        else
        {
          return double.Epsilon;
        }
      }
    }

    /// <summary>
    /// Gets max zoom.
    /// </summary>
    public double ActualMaxZoom
    {
      get
      {
        // Invalid values mean no upper limit; a MaxZoom below MinZoom is not corrected here.
        if(!double.IsNaN(MaxZoom) && !double.IsInfinity(MaxZoom) && MaxZoom >= double.Epsilon)
        {
          return MaxZoom;
        }
        else
        {
          return double.PositiveInfinity;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the <see cref="C1ListViewer"/> has been zoomed.
    /// </summary>
    public bool IsZooming
    {
      get
      {
        return zoomingActive;
      }
      private set
      {
        zoomingActive = value;
        RaisePropertyChanged("IsZooming");
      }
    }

    /// <summary>
    /// Update the Zoom attribute of the Control.
    /// </summary>
    /// <param name="value">new Zoom attribute.</param>
    internal void SetZoomSilently(C1ZoomUnit value)
    {
      // Turns off the offset rescaling in OnZoomChanged because the pinch and animation code sets
      // the scroll offsets itself; the flag must be restored after the assignment.
      syncScrollOnZoom = false;
      this.Zoom = value;
      syncScrollOnZoom = true;
    }

    private void OnMinZoomChanged(double oldValue)
    {
      if(Panel != null)
      {
        Panel.Refresh();
      }
    }

    private void OnMaxZoomChanged(double oldValue)
    {
      if(Panel != null)
      {
        Panel.Refresh();
      }
    }

    private void OnZoomChanged(C1ZoomUnit value)
    {
      if(ScrollViewer != null && Panel != null)
      {
        // Keeps the same relative position: with offset 200 at zoom 1 and a new ActualZoom of 2,
        // the offset becomes 400.
        if(syncScrollOnZoom)
        {
          var x = ScrollViewer.HorizontalOffset;
          var y = ScrollViewer.VerticalOffset;
          var oldZoom = Panel.ActualZoom;
          Panel.Zoom = Zoom;
          // Layout must update first so the panel extent reflects the new zoom; otherwise the
          // ScrollViewer clamps the scaled offset to the old extent.
          Panel.UpdateLayout();
          var actualZoom = Panel.ActualZoom;
          ScrollViewer.ScrollToHorizontalOffset(x * actualZoom / oldZoom);
          ScrollViewer.ScrollToVerticalOffset(y * actualZoom / oldZoom);
        }
        else
        {
          Panel.Zoom = Zoom;
        }
      }
      if(ZoomChanged != null)
      {
        ZoomChanged(this, new EventArgs());
      }
    }

    private void OnPanelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if(e.PropertyName == "ActualZoom")
      {
        RaisePropertyChanged("ActualZoom");
      }
    }
    #endregion Zooming Controller


    #region Helpers


    private void UpdatePanelPropertyChanged()
    {
      var p = Panel;
    }

    private void UpdateScrollViewer()
    {
      if(ScrollViewer != null)
      {
        ScrollViewer.HorizontalScrollBarVisibility = HorizontalScrollBarVisibility;
        ScrollViewer.VerticalScrollBarVisibility = VerticalScrollBarVisibility;
      }
    }

    #endregion helpers

    #region Callbacks


    private void OnOrientationChanged(Orientation oldValue)
    {
      UpdatePanelPropertyChanged();
      UpdateScrollViewer();
      if(Panel != null)
      {
        Panel.ResetLayout();
      }
    }

    private void OnZoomModeChanged(ZoomMode oldValue)
    {
      UpdateScrollViewer();
    }

    private void OnHorizontalScrollBarVisibilityChanged(ScrollBarVisibility oldValue)
    {
      UpdateScrollViewer();
    }

    private void OnVerticalScrollBarVisibilityChanged(ScrollBarVisibility oldValue)
    {
      UpdateScrollViewer();
    }

    /// <summary>
    /// Handles the property and template changed
    /// </summary>
    /// <param name="oldValue"></param>
    private void OnItemWidthChanged(double oldValue)
    {
      InvalidatePanelMeasure();
    }

    /// <summary>
    /// Handles the property and template changed
    /// </summary>
    /// <param name="oldValue"></param>
    private void OnItemHeightChanged(double oldValue)
    {
      InvalidatePanelMeasure();
    }

    #endregion Callbacks

    #region Overridden virtual methods

    /// <summary>
    /// Determines whether or not the specified item is (or is eligible to be)
    /// its own container.
    /// </summary>
    /// <param name="item">The item to check.</param>
    /// <returns>
    /// True if the item is (or is eligible to be) its own container;
    /// otherwise, false.
    /// </returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is C1ListViewerItem;
    }

    /// <summary>
    /// Returns a new instance of the container for this items control.
    /// The container is always a ListViewerItem in this case.
    /// </summary>
    /// <returns>A container object.</returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
      C1ListViewerItem item = new C1ListViewerItem();
      item.SetBinding(StyleProperty, new Binding().From(this, o => o.ItemStyle));
      return item;
    }

    /// <summary>
    /// Prepares an item container for use: sets the binding between an item view model and a container.
    /// </summary>
    /// <param name="element">The element used to display the specified item.</param>
    /// <param name="item">The item to display.</param>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);
      C1ListViewerItem listViewerItem = element as C1ListViewerItem;
      if(element != item)
      {
        // Template selector wins, then ItemTemplate; the preview falls back to the same template
        // when PreviewItemTemplate is null.
        var dataTemplate = (ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(item, element) : null) ?? ItemTemplate;
        listViewerItem.ContentTemplate = dataTemplate;
        // UI elements are not put into PreviewContent, since one element cannot be shown in two
        // places in the visual tree.
        if(!(item is FrameworkElement))
        {
            listViewerItem.PreviewContent = item;
            }

            listViewerItem.PreviewContentTemplate = PreviewItemTemplate ?? dataTemplate;
        }

        Extensions.SetBinding<C1ListViewer>(listViewerItem, C1ListViewerItem.HorizontalContentAlignmentProperty, this, o => o.HorizontalContentAlignment);
        Extensions.SetBinding<C1ListViewer>(listViewerItem, C1ListViewerItem.VerticalContentAlignmentProperty, this, o => o.VerticalContentAlignment);
        // Visual state changes stay off while the container is in use and are turned back on when
        // it is cleared.
        listViewerItem.VisualStateSuppressed = true;

        if(ItemContainerLoaded !=null)
        {
          ItemContainerLoaded(listViewerItem, new EventArgs());
        }
    }

    /// <summary>
    /// Undoes the effects of the PrepareContainerForItemOverride method.
    /// </summary>
    /// <param name="element">The container element.</param>
    /// <param name="item">The item to clear.</param>
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
      C1ListViewerItem listViewerItem = element as C1ListViewerItem;

      // Assumes the container is a C1ListViewerItem, which GetContainerForItemOverride and
      // IsItemItsOwnContainerOverride ensure.
      listViewerItem.VisualStateSuppressed = false;

      if(ItemContainerUnloading != null)
      {
        ItemContainerUnloading(listViewerItem, new EventArgs());
      }
      if(element != item)
      {
        // Reused containers are emptied and put back into preview state so they do not show stale
        // content when recycled.
        listViewerItem.PreviewContent = null;
        listViewerItem.PreviewContentTemplate = null;
        listViewerItem.ContentTemplate = null;
        listViewerItem.Content = null;
        listViewerItem.State = C1ListBoxItemState.Preview;
      }
    }

    #endregion Overridden virtual methods

    #region ScrollViewer stuff

    /// <summary>
    /// Invalidates the panel measure in horizontal orientation and fires the <see cref="HorizontalOffsetChanged"/> event when the horizontal offset is changed.
    /// </summary>
    private void OnHorizontalOffsetChanged()
    {
      // Only the scroll axis matching the orientation changes which items are visible, so only
      // then is a re-measure needed.
      if (Orientation == Orientation.Horizontal)
      {
        InvalidatePanelMeasure();
      }
      RaiseHorizontalOffsetChanged();
    }

    /// <summary>
    /// Invalidates the panel measure in vertical orientation and fires the <see cref="VerticalOffsetChanged"/> event when the vertical offset is changed.
    /// </summary>
    private void OnVerticalOffsetChanged()
    {
      if (Orientation == Orientation.Vertical)
      {
        InvalidatePanelMeasure();
      }
      RaiseVerticalOffsetChanged();
    }

    private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if(Panel != null)
      {
        Panel.ResetLayout();
      }
    }
    #endregion ScrollViewer stuff

    #region Events

    internal void RaiseVerticalOffsetChanged()
    {
      if(VerticalOffsetChanged != null)
      {
        VerticalOffsetChanged(this, new EventArgs());
      }
    }

    internal void RaiseHorizontalOffsetChanged()
    {
      if(HorizontalOffsetChanged != null)
      {
        HorizontalOffsetChanged(this, new EventArgs());
      }
    }

    internal void InvalidatePanelMeasure()
    {
      if(Panel != null)
      {
        Panel.InvalidateMeasure();
      }
    }


    private void OnItemTappedHandler(object sender, C1TappedEventArgs e)
    {
      if(Panel != null)
      {
        Point position = e.GetPosition(null);
        // Hit testing from the window-relative position; the first C1ListViewerItem found is
        // taken, and taps that miss every item raise nothing.
        var item = UIElementEx.HitTest(this, position).FirstOrDefault(u => u is C1ListViewerItem) as C1ListViewerItem;
        if (item != null)
        {
          OnItemTapped(item, e);
        }
      }
    }

    /// <summary>
    /// Handles event <see cref="ItemTapped"/>.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event data.</param>
    protected virtual void OnItemTapped(object sender, C1TappedEventArgs e)
    {
      if (ItemTapped != null)
      {
        ItemTapped(sender, e);
      }
    }

    private void OnItemHoldingHandler(object sender, C1TappedEventArgs e)
    {
      if (Panel != null)
      {
        Point position = e.GetPosition(null);
        var item = UIElementEx.HitTest(this, position).FirstOrDefault(u => u is C1ListViewerItem) as C1ListViewerItem;
        if (item != null)
        {
          OnItemHolding(item, e);
        }
      }
    }

    /// <summary>
    /// Handles event <see cref="ItemHolding"/>.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event data.</param>
    protected virtual void OnItemHolding(object sender, C1TappedEventArgs e)
    {
      if (ItemHolding != null)
      {
        ItemHolding(sender, e);
      }
    }

    private void OnScrollDelta(object sender, C1ScrollDeltaEventArgs e)
    {
      if(Orientation == Orientation.Vertical)
      {
        // Delta is subtracted so content follows the pointer, as in a drag.
        ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - e.DeltaScroll);
      }
      else
      {
        ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - e.DeltaScroll);
      }
    }

    #endregion Events

    #region zooming

    private void OnZoomStarted(object sender, C1ZoomStartedEventArgs e)
    {
      if(ZoomMode == ZoomMode.Enabled)
      {
        IsZooming = true;

        // save requisites for changing the zoom ratio correctly
        _requisiteZoom = ActualZoom;

        // where?
        Point p = e.GetPosition(ScrollViewer);
        _midScreenX = p.X;
        _midScreenY = p.Y;

        // the summary value
        _midAbsoluteY = (_midScreenY + ScrollViewer.VerticalOffset) / ActualZoom;
        // get the horizontal scrolloffset:
        double extentWidth = ScrollViewer.ExtentWidth;
        double viewportWidth = ScrollViewer.ViewportWidth;
        // When the content is narrower than the viewport it is centred, so the effective offset is
        // negative half the gap, e.g. (400 - 600) / 2 = -100.
        double offsetx = (extentWidth >= viewportWidth) ? ScrollViewer.HorizontalOffset : (extentWidth - viewportWidth) / 2d;

        // the summary value
        _midAbsoluteX = (_midScreenX + offsetx) / ActualZoom;
      }
    }

    private void OnZoomDelta(object sender, C1ZoomDeltaEventArgs e)
    {
      // make the zoom change having applied scale ratio
      if(IsZooming)
      {
        // Scale is applied to the zoom at gesture start and clamped to the allowed range.
        this.SetZoomSilently(new C1ZoomUnit(Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, _requisiteZoom * e.UniformCumulativeScale))));

        // update the layout now: need of actual size
        this.UpdateLayout();

        // correct the scroll offset keeping the mid point on the same place (now moved along with mouse movements)
        var verticalOffset = Math.Max(0, Math.Min(Panel.ActualHeight, _midAbsoluteY * ActualZoom - _midScreenY - e.CumulativeTranslation.Y));
        var horizontalOffset = Math.Max(0, Math.Min(Panel.ActualWidth, _midAbsoluteX * ActualZoom - _midScreenX - e.CumulativeTranslation.X));

        ScrollViewer.ScrollToVerticalOffset(verticalOffset);
        ScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
      }
    }

    private void OnZoomCompleted(object sender, C1ZoomCompletedEventArgs e)
    {
      if(IsZooming)
      {
        IsZooming = false;
        InvalidatePanelMeasure();
      }
    }

    private void OnAnimationCompleted(object sender, EventArgs e)
    {
      IsZooming = false;
      InvalidatePanelMeasure();
      if(_endCallback != null)
      {
        _endCallback.Invoke();
        _endCallback = null;
      }
    }

    private void OnAnimationZooming(double percent)
    {
      double newZoom = _animationToZoom;
      // Interpolates geometrically: from zoom 1 to 4, progress 0.5 gives 1 * 4^0.5 = 2, so zoom
      // feels even in both directions.
      double coefZoom = _animationEndZoom / _animationToZoom;
      if(coefZoom != 1)
      {
        newZoom = _animationToZoom * Math.Exp(Math.Log(coefZoom) * percent);
        this.SetZoomSilently(new C1ZoomUnit(newZoom));

        // update the layout now: need of actual size
        this.UpdateLayout();
      }

      // correct the scroll offset keeping the mid point on the same place (now moved along with animation movements)
      // by now follow designer's solution 
      double midX = _panelPoint.X + (_animationEndPosition.X - _panelPoint.X) * percent;
      double midY = _panelPoint.Y + (_animationEndPosition.Y - _panelPoint.Y) * percent;

      // NOTE: now require to calculate relative offset coordinates to middle of panel
      var constSize = Panel.ConvertToRenderCoordinates(Panel.ConvertFromLayoutCoordinates(Panel.RenderSize));
      // Offsets are clamped to 0 and the panel's render size.
      var h = Math.Max(0, Math.Min(constSize.Width, Panel.ConvertToRenderCoordinates(midX) - _animationStartPosition.X));
      var v = Math.Max(0, Math.Min(constSize.Height, Panel.ConvertToRenderCoordinates(midY) - _animationStartPosition.Y));

      ScrollViewer.ScrollToHorizontalOffset(h);
      ScrollViewer.ScrollToVerticalOffset(v);
    }

    /// <summary>
    /// Scrolls <see cref="C1ListViewer"/> to <paramref name="area"/> with animation.
    /// </summary>
    /// <param name="area">Coordinates of element to navigate to.</param>
    /// <param name="changeZoomIfNecessary"> Specifies whether to scroll only or also change the zoom.
    /// If <value>true</value>, zoom is changed automatically to fit <paramref name="area"/>,
    /// if <value>false</value>, only scrolling operation is done.</param>
    /// <param name="completed">A callback method to be called after navigation is done.</param>
    public void BringIntoView(Rect area, bool changeZoomIfNecessary = true, Action completed = null)
    {
      if(ScrollViewer != null)
      {
        double requisiteZoom = ActualZoom;
        Point endingPoint;
        double zoom = requisiteZoom;
        var viewport = Panel.GetViewport();
        if(changeZoomIfNecessary)
        {
          // Zoom only ever decreases, to fit the area's width (vertical) or height (horizontal);
          // an area twice the viewport width at zoom 1 gives 0.5, then clamped to the limits.
          zoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, Math.Min(requisiteZoom, requisiteZoom / (Orientation == Orientation.Vertical ? (area.Width / viewport.Width) : (area.Height / viewport.Height)))));
        }

        if(Orientation == Orientation.Vertical)
        {
          // Scrolls as little as possible: keeps the current offset if the area is already
          // visible, otherwise aligns the nearer edge, preferring the left or top edge.
          var h = Panel.ConvertToAbsoluteCoordinates(Math.Min(area.Left, Math.Max(area.Right - viewport.Width, ScrollViewer.HorizontalOffset)));
          var v = Panel.ConvertToAbsoluteCoordinates(Math.Min(area.Top, Math.Max(area.Bottom - viewport.Height, ScrollViewer.VerticalOffset)));
          endingPoint = new Point(h, v);
        }
        else
        {
          // In horizontal orientation the axes are swapped before conversion and swapped back when
          // building the point.
          var v = Panel.ConvertToAbsoluteCoordinates(Math.Min(area.Left, Math.Max(area.Right - viewport.Width, ScrollViewer.HorizontalOffset)));
          var h = Panel.ConvertToAbsoluteCoordinates(Math.Min(area.Top, Math.Max(area.Bottom - viewport.Height, ScrollViewer.VerticalOffset)));
          endingPoint = new Point(v, h);
        }
        ZoomAnimation(null, endingPoint, zoom, completed);
      }
    }


    /// <summary>
    /// Scrolls <see cref="C1ListViewer"/> to the item with <paramref name="index"/> located anywhere in items collection.
    /// </summary>
    /// <param name="index">Index of the item to navigate to.</param>
    /// <param name="subOffset">Optional offset inside the item's bounds. By default, the item is located on the top and left edge of the viewport.</param>
    /// <param name="changeZoomIfNecessary">Specifies whether to scroll only or also change the zoom. If <value>true</value>,
    /// zoom is changed automatically to fit <paramref name="subOffset"/>, if <value>false</value>, only scrolling operation is done.</param>
    /// <param name="completed">A callback method to be called after navigation is done.</param>
    public void BringIndexIntoView(int index, Rect? subOffset = null, bool changeZoomIfNecessary = true, Action completed = null)
    {
      if (Panel != null)
      {
        var pos = Panel.GetItemPosition(index);
        if (subOffset != null)
        {
          // An empty Rect leaves the whole item bounds as the target.
          if (!subOffset.Value.IsEmpty)
          {
            subOffset = Panel.ConvertToRenderCoordinates(subOffset.Value);
            pos = new Rect(
              pos.X + subOffset.Value.X,
              pos.Y + subOffset.Value.Y,
              subOffset.Value.Width,
              subOffset.Value.Height);
          }
        }
        BringIntoView(pos, changeZoomIfNecessary, completed);
      }
    }

    /// <summary>
    /// Bring <see cref="C1ListViewer"/> into the screen point with animation.
    /// </summary>
    /// <param name="targetZoom">The desired zoom ratio.</param>
    /// <param name="screenPoint">The initialized location of the middle point.</param>
    /// <param name="completed">A callback method when the animation is completed.</param>
    public void ZoomAnimation(double targetZoom, Point screenPoint, Action completed)
    {
      ZoomAnimation(screenPoint, null, targetZoom, completed);
    }

    private double GetActualZoom()
    {
      return ActualZoom;
    }
    #endregion zooming

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    /// <param name="propertyName">The name of the property that changed.</param>
    protected void RaisePropertyChanged(string propertyName)
    {
      if(PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
