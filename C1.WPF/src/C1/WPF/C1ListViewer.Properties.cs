using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
  /// <summary>
  /// Represents a control capable of displaying large sets of items as a grid with zoom support.
  /// </summary>
  public partial class C1ListViewer
  {
    /// <summary>
    /// Identifies the <see cref="ItemWidth"/> dependency property
    /// </summary>
    public static readonly DependencyProperty ItemWidthProperty =
        DependencyProperty.Register("ItemWidth", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(double.NaN, (a, b) => (a as C1ListViewer).OnItemWidthChanged((double)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the width of each item in a C1ListViewer.
    /// </summary>
    public double ItemWidth
    {
      get
      {
        return (double)GetValue(ItemWidthProperty);
      }
      set
      {
        SetValue(ItemWidthProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ItemHeight"/> dependency property
    /// </summary>
    public static readonly DependencyProperty ItemHeightProperty =
        DependencyProperty.Register("ItemHeight", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(double.NaN, (a, b) => (a as C1ListViewer).OnItemHeightChanged((double)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the height of each item in a C1ListViewer.
    /// </summary>
    public double ItemHeight
    {
      get
      {
        return (double)GetValue(ItemHeightProperty);
      }
      set
      {
        SetValue(ItemHeightProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="PreviewItemTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PreviewItemTemplateProperty =
        DependencyProperty.Register("PreviewItemTemplate", typeof(DataTemplate), typeof(C1ListViewer),
        new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the <see cref="DataTemplate"/>  that is used to display the preview of each item.
    /// </summary>
    public DataTemplate PreviewItemTemplate
    {
      get
      {
        return (DataTemplate)GetValue(PreviewItemTemplateProperty);
      }
      set
      {
        SetValue(PreviewItemTemplateProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="Orientation"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1ListViewer),
        new PropertyMetadata(Orientation.Vertical, (a, b) => (a as C1ListViewer).OnOrientationChanged((Orientation)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the flow direction of items in <see cref="C1ListViewer"/>.
    /// </summary>
    public Orientation Orientation
    {
      get
      {
        return (Orientation)GetValue(OrientationProperty);
      }
      set
      {
        SetValue(OrientationProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="RefreshWhileScrolling"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RefreshWhileScrollingProperty =
        DependencyProperty.Register("RefreshWhileScrolling", typeof(bool), typeof(C1ListViewer),
        new PropertyMetadata(true));

    /// <summary>
    /// Gets or sets a value that indicates whether UI refresh during inertia is performed or only at the end of inertia.
    /// </summary>
    public bool RefreshWhileScrolling
    {
      get
      {
        return (bool)GetValue(RefreshWhileScrollingProperty);
      }
      set
      {
        SetValue(RefreshWhileScrollingProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ViewportGap"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ViewportGapProperty =
        DependencyProperty.Register("ViewportGap", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(0.5));

    /// <summary>
    /// Gets or sets a value that indicates the size of items taken to create a regular viewport.
    /// </summary>
    public double ViewportGap
    {
      get
      {
        return (double)GetValue(ViewportGapProperty);
      }
      set
      {
        SetValue(ViewportGapProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ViewportPreviewGap"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ViewportPreviewGapProperty =
        DependencyProperty.Register("ViewportPreviewGap", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(5.0));

    /// <summary>
    /// Gets or sets a value that indicates the size of items taken to create a preview viewport.
    /// </summary>
    public double ViewportPreviewGap
    {
      get
      {
        return (double)GetValue(ViewportPreviewGapProperty);
      }
      set
      {
        SetValue(ViewportPreviewGapProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="Zoom"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ZoomProperty =
        DependencyProperty.Register("Zoom", typeof(C1ZoomUnit), typeof(C1ListViewer),
        new PropertyMetadata(new C1ZoomUnit(1), (a, b) => (a as C1ListViewer).OnZoomChanged((C1ZoomUnit)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the zoom ratio of <see cref="C1ListViewer"/>. Zooming out shows smaller content, zooming in larger.
    /// </summary>
    public C1ZoomUnit Zoom
    {
      get
      {
        return (C1ZoomUnit)GetValue(ZoomProperty);
      }
      set
      {
        SetValue(ZoomProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="MinZoom"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MinZoomProperty =
        DependencyProperty.Register("MinZoom", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(0.3, (a, b) => (a as C1ListViewer).OnMinZoomChanged((double)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the minimum zoom ratio of <see cref="C1ListViewer"/> Zooming out shows smaller content, zooming in larger.
    /// </summary>
    public double MinZoom
    {
      get
      {
        return (double)GetValue(MinZoomProperty);
      }
      set
      {
        SetValue(MinZoomProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="MaxZoom"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MaxZoomProperty =
        DependencyProperty.Register("MaxZoom", typeof(double), typeof(C1ListViewer),
        new PropertyMetadata(3.0, (a, b) => (a as C1ListViewer).OnMaxZoomChanged((double)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates the maximum zoom ratio of <see cref="C1ListViewer"/> Zooming out shows smaller content, zooming in larger.
    /// </summary>
    public double MaxZoom
    {
      get
      {
        return (double)GetValue(MaxZoomProperty);
      }
      set
      {
        SetValue(MaxZoomProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ZoomMode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ZoomModeProperty =
        DependencyProperty.Register("ZoomMode", typeof(ZoomMode), typeof(C1ListViewer),
        new PropertyMetadata(ZoomMode.Enabled, (a, b) => (a as C1ListViewer).OnZoomModeChanged((ZoomMode)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates whether the control can be zoomed.
    /// </summary>
    public ZoomMode ZoomMode
    {
      get
      {
        return (ZoomMode)GetValue(ZoomModeProperty);
      }
      set
      {
        SetValue(ZoomModeProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
        DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1ListViewer),
        new PropertyMetadata(ScrollBarVisibility.Auto, (a, b) => (a as C1ListViewer).OnVerticalScrollBarVisibilityChanged((ScrollBarVisibility)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates whether a vertical scroll bar is displayed.
    /// </summary>
    public ScrollBarVisibility VerticalScrollBarVisibility
    {
      get
      {
        return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
      }
      set
      {
        SetValue(VerticalScrollBarVisibilityProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
        DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1ListViewer),
        new PropertyMetadata(ScrollBarVisibility.Auto, (a, b) => (a as C1ListViewer).OnHorizontalScrollBarVisibilityChanged((ScrollBarVisibility)b.OldValue)));

    /// <summary>
    /// Gets or sets a value that indicates whether a horizontal scroll bar is displayed.
    /// </summary>
    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
      get
      {
        return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
      }
      set
      {
        SetValue(HorizontalScrollBarVisibilityProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="CornerRadius"/> dependency property
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ListViewer),
        null);

    /// <summary>
    /// Gets or sets a value that indicates the round corners of all buttons in <see cref="C1ListViewer"/>.
    /// </summary>
    public CornerRadius CornerRadius
    {
      get
      {
        return (CornerRadius)GetValue(CornerRadiusProperty);
      }
      set
      {
        SetValue(CornerRadiusProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ButtonBackground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ButtonBackgroundProperty =
        DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1ListViewer),
        null);

    /// <summary>
    /// Gets or sets a value that indicates the background of all buttons in <see cref="C1ListViewer"/>.
    /// </summary>
    public Brush ButtonBackground
    {
      get
      {
        return (Brush)GetValue(ButtonBackgroundProperty);
      }
      set
      {
        SetValue(ButtonBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="ButtonForeground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ButtonForegroundProperty =
        DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1ListViewer),
        null);

    /// <summary>
    /// Gets or sets a value that indicates the foreground of all buttons in <see cref="C1ListViewer"/>.
    /// </summary>
    public Brush ButtonForeground
    {
      get
      {
        return (Brush)GetValue(ButtonForegroundProperty);
      }
      set
      {
        SetValue(ButtonForegroundProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="PressedBrush"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PressedBrushProperty =
        DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ListViewer),
        null);

    /// <summary>
    /// Gets or sets a value that indicates the opacity mask applied to a button when pressed.
    /// </summary>
    public Brush PressedBrush
    {
      get
      {
        return (Brush)GetValue(PressedBrushProperty);
      }
      set
      {
        SetValue(PressedBrushProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="MouseOverBrush"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MouseOverBrushProperty =
        DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ListViewer),
        null);

    /// <summary>
    /// Gets or sets a value that indicates the opacity mask applied to a button when mouse is over.
    /// </summary>
    public Brush MouseOverBrush
    {
      get
      {
        return (Brush)GetValue(MouseOverBrushProperty);
      }
      set
      {
        SetValue(MouseOverBrushProperty, value);
      }
    }

    /// <summary>
    /// Identifies the <see cref="IsSwipeEnabled"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSwipeEnabledProperty =
        DependencyProperty.Register("IsSwipeEnabled", typeof(bool), typeof(C1ListViewer),
        new PropertyMetadata(true));

    /// <summary>
    /// Gets or sets a value that indicates whether scrolling can be performed using gestures.
    /// </summary>
    public bool IsSwipeEnabled
    {
      get
      {
        return (bool)GetValue(IsSwipeEnabledProperty);
      }
      set
      {
        SetValue(IsSwipeEnabledProperty, value);
      }
    }
  }
}
