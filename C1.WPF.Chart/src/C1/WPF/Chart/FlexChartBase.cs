using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using System.Windows.Data;
using System.Windows.Media.Converters;
using System.IO;
using C1.Util.Licensing;
using System.Windows.Resources;
using C1.Chart;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Orientation = C1.Chart.Orientation;
using TextWrapping = C1.Chart.TextWrapping;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using DashStyle = System.Windows.Media.DashStyle;
using Rect = System.Windows.Rect;
using ShapeType = System.Windows.Shapes.Path;
using TextBlock = System.Windows.Controls.TextBlock;

namespace C1.WPF.Chart
{
    /// <summary>
    /// Serves as a base class for FlexChart controls and implements base chart functionalities.
    /// </summary>
    [LicenseProvider]
    public abstract class FlexChartBase : Control, IChartBase, IStyleProvider, IPalette, IBrushConverter
    {
        /// <summary>
        /// Identifies the <see cref="Palette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(Palette), typeof(FlexChartBase),
                new PropertyMetadata(Palette.Standard, (a, b) =>
                {
                    FlexChartBase c = (FlexChartBase)a;
                    // Update the palette helper before redrawing so the new colours are used.
                    c._palette.Update(c.Palette);
                    c.Invalidate();
                }));

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
                    DependencyProperty.Register("SelectionMode", typeof(ChartSelectionMode), typeof(FlexChartBase),
                        new PropertyMetadata(ChartSelectionMode.None, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
                    DependencyProperty.Register("SelectedIndex", typeof(int), typeof(FlexChartBase),
                        new PropertyMetadata(-1, OnSelectionChanged));

        /// <summary>
        /// Identifies the <see cref="SelectionStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty =
                    DependencyProperty.Register("SelectionStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Binding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingProperty =
                    DependencyProperty.Register("Binding", typeof(string), typeof(FlexChartBase),
                        new PropertyMetadata(string.Empty, DataPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
                    DependencyProperty.Register("ItemsSource", typeof(object), typeof(FlexChartBase),
                        new PropertyMetadata(null, DataPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LegendToggle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendToggleProperty =
                    DependencyProperty.Register("LegendToggle", typeof(bool), typeof(FlexChartBase),
                        new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
                    DependencyProperty.Register("Header", typeof(string), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Footer"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterProperty =
                    DependencyProperty.Register("Footer", typeof(string), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HeaderStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty =
                    DependencyProperty.Register("HeaderStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PlotStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlotStyleProperty =
                    DependencyProperty.Register("PlotStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderAlignmentProperty =
                    DependencyProperty.Register("HeaderAlignment", typeof(HorizontalAlignment), typeof(FlexChartBase),
                        new PropertyMetadata(HorizontalAlignment.Center, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FooterStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterStyleProperty =
                    DependencyProperty.Register("FooterStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FooterAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterAlignmentProperty =
                    DependencyProperty.Register("FooterAlignment", typeof(HorizontalAlignment), typeof(FlexChartBase),
                        new PropertyMetadata(HorizontalAlignment.Center, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LegendPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendPositionProperty =
                    DependencyProperty.Register("LegendPosition", typeof(Position), typeof(FlexChartBase),
                        new PropertyMetadata(Position.Auto, (a, b) =>
                            {
                                FlexChartBase c = (FlexChartBase)a;
                                // Legend settings are forwarded to the legend object with no
                                // explicit redraw here. The same applies to the title, reversal,
                                // orientation, wrapping and maximum-width callbacks below.
                                c.legend.Position = c.LegendPosition;
                            }));

        /// <summary>
        /// Identifies the <see cref="LegendStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendStyleProperty =
                    DependencyProperty.Register("LegendStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LegendTitle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendTitleProperty =
                    DependencyProperty.Register("LegendTitle", typeof(string), typeof(FlexChartBase),
                        new PropertyMetadata(null, (a, b) =>
                            {
                                FlexChartBase c = (FlexChartBase)a;
                                c.legend.Title = c.LegendTitle;
                            }));

        /// <summary>
        /// Identifies the <see cref="LegendReversed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendReversedProperty =
                    DependencyProperty.Register("LegendReversed", typeof(bool), typeof(FlexChartBase),
                        new PropertyMetadata(false, (a, b) =>
                            {
                                FlexChartBase c = (FlexChartBase)a;
                                c.legend.Reversed = c.LegendReversed;
                            }));

        /// <summary>
        /// Identifies the <see cref="LegendTitleStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendTitleStyleProperty =
                    DependencyProperty.Register("LegendTitleStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LegendGroupHeaderStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendGroupHeaderStyleProperty =
                    DependencyProperty.Register("LegendGroupHeaderStyle", typeof(ChartStyle), typeof(FlexChartBase),
                        new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LegendOrientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendOrientationProperty =
                    DependencyProperty.Register("LegendOrientation", typeof(Orientation), typeof(FlexChartBase),
                        new PropertyMetadata(Orientation.Auto, (a, b) =>
                                    {
                                        FlexChartBase c = (FlexChartBase)a;
                                        c.legend.Orientation = c.LegendOrientation;
                                    }));

        /// <summary>
        /// Identifies the <see cref="LegendTextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendTextWrappingProperty =
                    DependencyProperty.Register("LegendTextWrapping", typeof(TextWrapping), typeof(FlexChartBase),
                        new PropertyMetadata(TextWrapping.None, (a, b) =>
                        {
                            FlexChartBase c = (FlexChartBase)a; 
                            c.legend.TextWrapping = c.LegendTextWrapping;
                        }));

        /// <summary>
        /// Identifies the <see cref="LegendMaxWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendMaxWidthProperty =
                    DependencyProperty.Register("LegendMaxWidth", typeof(int), typeof(FlexChartBase),
                        new PropertyMetadata(0, (a, b) =>
                        {
                            FlexChartBase c = (FlexChartBase)a;
                            // Zero is the default item width limit and is passed through
                            // unchanged.
                            c.legend.ItemMaxWidth = c.LegendMaxWidth;
                        }));

        /// <summary>
        /// Identifies the <see cref="ToolTipContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipContentProperty =
            DependencyProperty.Register("ToolTipContent", typeof(string), typeof(FlexChartBase),
                new PropertyMetadata(""));

        /// <summary>
        /// Identifies the <see cref="ToolTip"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(ToolTip), typeof(FlexChartBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CustomPalette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomPaletteProperty =
            DependencyProperty.Register(nameof(CustomPalette), typeof(IList<Brush>), typeof(FlexChartBase),
                new PropertyMetadata(null, PropertyChanged));

        /// <summary>
        /// The number of pending <see cref="BeginUpdate"/> calls.
        /// </summary>
        protected int _updating;

        /// <summary>
        /// Indicates whether the data source or binding has changed.
        /// </summary>
        protected bool _dataChanged;

        internal abstract Canvas RenderCanvas { get; }

        private PaletteHelper _palette = new PaletteHelper();
        internal ChartLegend legend;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlexChartBase"/> class.
        /// </summary>
        public FlexChartBase()
        {
            // The legend must exist before any property callback or LegendScrollBars access, since
            // they write to it directly.
            legend = new ChartLegend(this);
            // Seed the helper with the default palette, because the Palette callback does not run
            // for a default value.
            _palette.Update(Palette.Standard);

            this.License();

            this.Loaded += FlexChartBase_Loaded;
            this.Unloaded += FlexChartBase_Unloaded;

        }

        /// <summary>
        /// Invalidates the control to trigger a redraw.
        /// </summary>
        public abstract void Invalidate();

        /// <summary>
        /// Gets a <see cref="HitTestInfo"/> object with information about the specified point.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public abstract HitTestInfo HitTest(Point pt);

        internal abstract HeaderFooterLayout CreateRenderer();

        /// <summary>
        /// Suppresses the standard tooltip opening.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // Marking the event handled stops WPF's own tooltip opening, because this control
            // opens and positions its tooltip from mouse moves instead.
            base.OnToolTipOpening(e);
            e.Handled = true;
        }

        internal virtual void License()
        {
            LicenseHelper.License(typeof(FlexChartBase), this);
        }

        /// <summary>
        /// Gets or sets a color palette to use for displaying chart series.
        /// </summary>
        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brushes to use when <see cref="Palette"/> is set to Custom.
        /// </summary>   
        public IList<Brush> CustomPalette
        {
            get { return (IList<Brush>)GetValue(CustomPaletteProperty); }
            set { SetValue(CustomPaletteProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the chart allows the user to select one or more series or data points.
        /// </summary>
        public ChartSelectionMode SelectionMode
        {
            get { return (ChartSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the index of the selected series in <see cref="FlexChartCore.Series"/> collection, or the index of the selected point in a <see cref="FlexChartCore"/> instance.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style to apply when the series or data point is selected
        /// </summary>
        public ChartStyle SelectionStyle
        {
            get { return (ChartStyle)GetValue(SelectionStyleProperty); }
            set { SetValue(SelectionStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a string value containing multiple column names concatenated with a comma (',') char. The names represent the mapping
        /// between the <see cref="ItemsSource"/> and <see cref="FlexChartCore"/>.
        /// </summary>
        public string Binding
        {
            get { return (string)GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the items source of chart.
        /// </summary>
        public object ItemsSource
        {
            get
            {
                return (object)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether individual series can be shown or hidden when clicking legend items.
        /// </summary>
        public bool LegendToggle
        {
            get { return (bool)GetValue(LegendToggleProperty); }
            set
            {
                SetValue(LegendToggleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string to be displayed as the title at the top of the chart.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string to be displayed as the title at the bottom of the chart.
        /// </summary>
        public string Footer
        {
            get { return (string)GetValue(FooterProperty); }
            set
            {
                SetValue(FooterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the <see cref="Header"/> title.
        /// </summary>
        public ChartStyle HeaderStyle
        {
            get { return (ChartStyle)GetValue(HeaderStyleProperty); }
            set
            {
                SetValue(HeaderStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the chart plot area.
        /// </summary>
        public ChartStyle PlotStyle
        {
            get { return (ChartStyle)GetValue(PlotStyleProperty); }
            set
            {
                SetValue(PlotStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the <see cref="Header"/> title.
        /// </summary>
        public HorizontalAlignment HeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HeaderAlignmentProperty); }
            set
            {
                SetValue(HeaderAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the <see cref="Footer"/> title.
        /// </summary>
        public ChartStyle FooterStyle
        {
            get { return (ChartStyle)GetValue(FooterStyleProperty); }
            set
            {
                SetValue(FooterStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the <see cref="Footer"/> title.
        /// </summary>
        public HorizontalAlignment FooterAlignment
        {
            get { return (HorizontalAlignment)GetValue(FooterAlignmentProperty); }
            set
            {
                SetValue(FooterAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the position of a chart legend, relative to the chart plot area.
        /// </summary>
        public Position LegendPosition
        {
            get { return (Position)GetValue(LegendPositionProperty); }
            set { SetValue(LegendPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="ChartStyle"/> used to format legend items.
        /// </summary>
        public ChartStyle LegendStyle
        {
            get { return (ChartStyle)GetValue(LegendStyleProperty); }
            set { SetValue(LegendStyleProperty, value); }
        }


        /// <summary>
        /// Gets or sets the string to be displayed as the title for the chart legend.
        /// </summary>
        public string LegendTitle
        {
            get { return (string)GetValue(LegendTitleProperty); }
            set { SetValue(LegendTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to reverse the items order in the Legend.
        /// </summary>
        public bool LegendReversed
        {
            get { return (bool)GetValue(LegendReversedProperty); }
            set { SetValue(LegendReversedProperty, value); }
        }


        /// <summary>
        /// Gets or sets the <see cref="ChartStyle"/> used to format the legend title.
        /// </summary>
        public ChartStyle LegendTitleStyle
        {
            get { return (ChartStyle)GetValue(LegendTitleStyleProperty); }
            set { SetValue(LegendTitleStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="ChartStyle"/> used to format the group header text in the legend.
        /// </summary>
        public ChartStyle LegendGroupHeaderStyle
        {
            get { return (ChartStyle)GetValue(LegendGroupHeaderStyleProperty); }
            set { SetValue(LegendGroupHeaderStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the orientation of the items in the legend.
        /// </summary>
        public Orientation LegendOrientation
        {
            get { return (Orientation)GetValue(LegendOrientationProperty); }
            set { SetValue(LegendOrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets how to display the texts that are too long for the legend item. 
        /// </summary>
        public TextWrapping LegendTextWrapping
        {
            get { return (TextWrapping)GetValue(LegendTextWrappingProperty); }
            set { SetValue(LegendTextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width (when legend is at left or right) or height (when legend is at top or bottom) of the legend item.
        /// </summary>
        public int LegendMaxWidth
        {
            get { return (int)GetValue(LegendMaxWidthProperty); }
            set { SetValue(LegendMaxWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tooltip content when tooltip shows for chart series.
        /// </summary>
        public string ToolTipContent
        {
            get { return (string)GetValue(ToolTipContentProperty); }
            set { SetValue(ToolTipContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets an instance of ToolTip class for the chart.
        /// </summary>
        public ToolTip ToolTip
        {
            get { return (ToolTip)GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style that is used when rendering the legend scroll bar.
        /// </summary>
        public Style LegendScrollBarStyle
        {
            get { return (Style)GetValue(LegendScrollBarStyleProperty); }
            set { SetValue(LegendScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="LegendScrollBarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendScrollBarStyleProperty =
            DependencyProperty.Register("LegendScrollBarStyle", typeof(Style), typeof(FlexChartBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value that indicates whether scroll bars are always hidden, always shown, or shown only when needed.
        /// </summary>
        public C1.Chart.LegendScrollBars LegendScrollBars
        {
            // This is a plain property that stores its value on the legend, so it cannot be bound
            // or styled like the dependency properties.
            get { return legend.LegendScrollBars; }
            set { legend.LegendScrollBars = value; }
        }

        /// <summary>
        /// Occurs after the chart has been updated but before it is rendered.
        /// </summary>
        public event EventHandler<RenderEventArgs> Rendering;

        /// <summary>
        /// Occurs after the chart has been rendered.
        /// </summary>
        public event EventHandler<RenderEventArgs> Rendered;

        /// <summary>
        /// Occurs when the chart selection has changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when the legend item needs to be formatted.
        /// </summary>
        public event EventHandler<LegendItemFormatEventArgs> LegendItemFormat;

        /// <summary>
        /// Stops layout updates until <see cref="EndUpdate"/> (see <see cref="FrameworkElement.BeginInit"/>) is called.
        /// </summary>
        public void BeginUpdate()
        {
            // Calls nest. Each BeginUpdate needs a matching EndUpdate before redraws resume.
            _updating++;
        }

        /// <summary>
        /// Starts updating the layout.
        /// </summary>
        public void EndUpdate()
        {
            // The counter never goes below zero. An extra EndUpdate at zero still triggers a
            // redraw.
            if (_updating > 0)
                _updating--;
            // Only the outermost EndUpdate redraws.
            if (_updating == 0)
                Invalidate();
        }

        /// <summary>
        /// Saves current chart as image.
        ///
        /// 指定宽度和高度
        /// 图像导出指定DPI背景色
        /// </summary>
        /// <param name="stream">Stream</param>
        /// <param name="fmt">ImageFormat</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        /// <param name="backColor">Image background color; when null, the background of the chart or its parent is used, otherwise white.</param>
        /// <param name="dpiX">horizontal DPI.Only valid for PNG format.</param>
        /// <param name="dpiY">vertical DPI.Only valid for PNG format.</param>
        public void SaveImage(Stream stream, ImageFormat fmt, int w = 0, int h = 0, System.Windows.Media.Color? backColor = default, int dpiX = 0, int dpiY = 0)
        {
            // Build the chart's layout renderer first. If none is produced, nothing is written to
            // the stream and it is not rewound.
            var ren = CreateRenderer();
            if (ren != null)
            {
                var elm = RenderCanvas;
                // A zero width or height means "use the control's current size". ActualWidth is
                // truncated, so an actual width of 300.7 exports as 300 pixels.
                int width = w == 0 ? (int)ActualWidth : w;
                int height = h == 0 ? (int)ActualHeight : h;
                // The background defaults to opaque white. Each branch below overrides it, in
                // order of precedence: the backColor argument, the control's Background, a
                // non-transparent solid canvas background, then the background of a parent Control
                // or Panel.
                Brush brush = new SolidColorBrush { Color = Color.FromArgb(255, 255, 255, 255) };
                Brush eb = elm?.Background;
                Color eCol = Colors.Transparent;
                // Only a solid canvas brush has a single colour to test. Any other canvas brush
                // leaves eCol transparent, so the canvas branch below is skipped.
                if (eb is SolidColorBrush)
                    eCol = (eb as SolidColorBrush).Color;
                if (backColor != null)
                {
                    brush = new SolidColorBrush { Color = backColor.Value };
                }
                else if (Background != null)
                {
                    brush = Background;
                }
                else if (elm != null && eb != null && eCol != Colors.Transparent)
                {
                    brush = elm.Background;
                }
                else if (Parent is Control pc && pc.Background != null)
                {
                    brush = pc.Background;
                }
                else if (Parent is Panel p && p.Background != null)
                {
                    brush = p.Background;
                }
                // SVG output is text, so it skips the 4096-pixel limit that applies to the bitmap
                // path below.
                if (fmt == ImageFormat.Svg)
                {
                    var r = new SvgRenderer(width, height);
                    // Paint the background as one full-size rectangle, then clear the fill so the
                    // chart's own shapes are not drawn with the background brush.
                    r.SetFill(brush);
                    r.DrawRect(0, 0, width, height);
                    r.SetFill(null);
                    ren.RenderChart(this, r, 0, 0, width, height);
                    // The SVG markup is written as UTF-8 bytes with no byte-order mark.
                    byte[] img2 = System.Text.Encoding.UTF8.GetBytes(r.ToString());
                    if (img2 != null && img2.Length > 0)
                    {
                        stream.Write(img2, 0, img2.Length);
                    }
                    // Rewind so the caller can read the image from the start. This requires a
                    // seekable stream; otherwise Seek throws after the data has been written.
                    stream.Seek(0, SeekOrigin.Begin);
                    return;
                }
                // The limit applies to the w and h arguments as passed in.
                if (w > 4096)
                    throw new ArgumentException("Maximum image width is 4096.", nameof(w));
                if (h > 4096)
                    throw new ArgumentException("Maximum image height is 4096.", nameof(h));
                var stackRenderer = new BitmapRenderer(true);
                stackRenderer.Attach(new Canvas { Width = width, Height = height });
                // PreRender takes the background brush, so the bitmap is filled before the chart
                // is drawn over it.
                stackRenderer.PreRender(true, brush, new Size(width, height));
                ren.RenderChart(this, stackRenderer, 0, 0, width, height);
                // PostRender must run before SaveImage so the finished drawing is the one encoded.
                // The dpi values are passed through as given.
                stackRenderer.PostRender();
                stackRenderer.SaveImage(stream, fmt, width, height, dpiX, dpiY);
                stackRenderer.Dispose();
                stackRenderer = null;
                stream.Seek(0, SeekOrigin.Begin);
            }
        }

        #region //IChartBase implementations
        /// <summary>
        /// Returns the Chart's legend component.
        /// </summary>
        ILegend IChartBase.Legend
        {
            get { return legend; }
        }
        #endregion

        #region IPalette Members
        /// <summary>
        /// 取得颜色
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        object IPalette.GetColor(int index)
        {
            if (Palette == Palette.Custom
                && CustomPalette != null && CustomPalette.Count > 0)
            {
                // Custom brushes repeat cyclically. With 3 brushes, index 7 maps to brush 1.
                var col = CustomPalette[index % CustomPalette.Count];
                var f = col as Freezable;
                if (f != null)
                {
                    // Freeze the brush where possible so it becomes read-only while the renderer
                    // uses it. Brushes that cannot be frozen are returned as they are.
                    if (f.CanFreeze)
                        f.Freeze();
                }
                return col;
            }
            else
            {
                // Palette.Custom with a null or empty CustomPalette falls back to the helper,
                // which holds whatever palette was last given to it.
                return _palette.GetColor(index);
            }
        }
        #endregion

        #region IStyleProvider Members
        /// <summary>
        /// 取得制定对象的样式定义
        /// </summary>
        /// <param name="c">对象称谓</param>
        /// <returns>样式定义信息</returns>
        _Style IStyleProvider.GetStyle(string c)
        {
            // "Selected" and "Plot" return null when no style is set, while "Header" and "Footer"
            // always return a style so their alignment can be applied.
            if (c == "Selected")
                return SelectionStyle == null ? null : SelectionStyle.ToStyle();
            if (c == "Header")
            {
                var s = HeaderStyle != null ? HeaderStyle.ToStyle() : new _Style();
                // Alignment codes are Left = 0, Right = 2, and 1 for everything else, so Stretch
                // is treated like Center.
                s.HAlign = HeaderAlignment == HorizontalAlignment.Left ? 0 :
                    HeaderAlignment == HorizontalAlignment.Right ? 2 : 1;
                return s;
            }
            if (c == "Footer")
            {
                var s = FooterStyle != null ? FooterStyle.ToStyle() : new _Style();
                s.HAlign = FooterAlignment == HorizontalAlignment.Left ? 0 :
                    FooterAlignment == HorizontalAlignment.Right ? 2 : 1;
                return s;
            }
            if (c == "Plot")
                return PlotStyle == null ? null : PlotStyle.ToStyle();
            // Any other name, including null, gets a fresh style built from the control's
            // Foreground and font settings.
            return new _Style()
            {
                Stroke = Foreground,
                Font = new XamlFont()
                {
                    FontFamily = FontFamily,
                    FontSize = FontSize,
                    FontStretch = FontStretch,
                    FontStyle = FontStyle,
                    FontWeight = FontWeight
                }
            };
        }
        #endregion

        #region //IChartBase implementations
        string IChartBase.Header
        {
            get
            {
                return Header;
            }
            set
            {
                Header = value;
            }
        }

        string IChartBase.Footer
        {
            get
            {
                return Footer;
            }
            set
            {
                Footer = value;
            }
        }

        void IChartBase.OnRendering(IRenderEngine re, double w, double h)
        {
            EventHandler<RenderEventArgs> e = this.Rendering;
            if (e != null)
            {
                e(this, new RenderEventArgs(re, w, h));
            }
        }

        void IChartBase.OnRendered(IRenderEngine re, double w, double h)
        {
            EventHandler<RenderEventArgs> e = this.Rendered;
            if (e != null)
            {
                e(this, new RenderEventArgs(re, w, h));
            }
        }
        #endregion

        #region IBrushConverter
        /// <summary>
        /// To string
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        string IBrushConverter.Convert(object a)
        {
            if (a is int ia)
            {
                // The "X4" format pads to at least four hex digits. An ARGB value with a nonzero
                // alpha prints all eight, for example opaque red gives "FFFF0000".
                return string.Format("{0:X4}", ia);
            }
            else if (a is SolidColorBrush scb)
            {
                return string.Format("{0:X4}", scb.Color.ToArgb());
            }
            // Brushes other than solid ones, and any other object, convert to null.
            return null;
        }

        /// <summary>
        /// Back from alpha
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        object IBrushConverter.ConvertBack(string a)
        {
            throw new NotSupportedException();
        }
        #endregion

        void IStyleProvider.SetStyle(_Style s, string c)
        {
            // A null or empty name targets the control itself. Only the colours present in the
            // style are applied; a missing Fill or Stroke leaves that colour unchanged.
            if (string.IsNullOrEmpty(c))
            {
                if (s.Fill != null)
                {
                    Background = new SolidColorBrush(((int)s.Fill).FromArgb());
                }
                if (s.Stroke != null)
                {
                    Foreground = new SolidColorBrush(((int)s.Stroke).FromArgb());
                }
            }
            else
            {
                // Unknown names are ignored.
                if (c == "Header")
                    HeaderStyle = new ChartStyle(s);
                else if (c == "Footer")
                    FooterStyle = new ChartStyle(s);
                else if (c == "Plot")
                    PlotStyle = new ChartStyle(s);
                else if (c == "Selected")
                    SelectionStyle = new ChartStyle(s);
            }
        }

        /// <summary>
        /// Gets whether or not the control is hosted in an application that is in design mode.
        /// </summary>
        protected bool IsDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(this); }
        }

        /// <summary>
        /// This method is called when the user scrolls the mouse wheel up and down.
        /// You can override this method to customize the behavior.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Point p = e.GetPosition(this);
            // The wheel scrolls the legend only when the pointer is inside the legend's clip area.
            // Elsewhere the event is left to base handling only.
            if (legend.LegendClipRect.Contains(p.X, p.Y))
            {
                legend.LegendScroll(e.Delta);
            }
        }

        /// <summary>
        /// The default callback method for some specified properties.
        /// This method will invalidate the control to trigger a redraw.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((FlexChartBase)obj).Invalidate();
        }

        /// <summary>
        /// The callback method for <see cref="SelectedIndex"/>.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected static void OnSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The event is raised before the redraw, so handlers see the new SelectedIndex while
            // the old selection is still on screen.
            var c = (FlexChartBase)obj;
            c.OnSelectionChanged(EventArgs.Empty);
            c.Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnSelectionChanged(EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// The callback method for <see cref="Binding"/> and <see cref="ItemsSource"/>.
        /// This method marks the data as changed, closes the tooltip and invokes <see cref="OnItemsSourceChanged"/>.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected static void DataPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlexChartBase c = (FlexChartBase)obj;
            // This flag records that the data changed. It is set here and is not cleared anywhere
            // in this class.
            c._dataChanged = true;
            // Close any open tooltip, because its content refers to the previous data.
            if (c.ToolTip != null)
                c.ToolTip.IsOpen = false;
            c.OnItemsSourceChanged(args.OldValue);
        }

        /// <summary>
        /// The callback method for <see cref="ItemsSource"/>.
        /// The default behavior is just to invalidate the control. Derived classes
        /// can override this method to customize the update.
        /// </summary>
        protected virtual void OnItemsSourceChanged(object oldValue)
        {
            Invalidate();
        }

        void FlexChartBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Tooltips are shown only while the control is loaded. The flag is cleared on unload
            // and set again on load.
            _hasLicensed = false;
            HideTooltip();
        }

        void FlexChartBase_Loaded(object sender, RoutedEventArgs e)
        {
            _hasLicensed = true;
        }

        EventHandler _selectionHandler;

        internal void SuspendSelectionChanged()
        {
            // Capture all subscribers as one multicast delegate and detach them together, so
            // selection changes made in between raise nothing.
            _selectionHandler = SelectionChanged;
            if (_selectionHandler != null)
            {
                // Each subscriber contained in the delegate is removed as a whole.
                SelectionChanged -= _selectionHandler;
            }
        }

        /// <summary>
        /// Restore the captured subscribers and then raise the event once for the whole batch.
        /// </summary>
        internal void ResumeSelectionChanged()
        {
            if (_selectionHandler != null)
            {
                SelectionChanged += _selectionHandler;
            }

            // The event is raised even when nothing was captured, so a Resume call always notifies
            // the current subscribers.
            OnSelectionChanged(EventArgs.Empty);
            _selectionHandler = null;
        }

        /// <summary>
        /// When overridden in a derived class, executes a hit test.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        protected virtual HitTestInfo HitTestTooltip(Point pt)
        {
            return HitTest(pt);
        }

        void ShowTooltip(Point pt)
        {
            var tt = ToolTip;
            HitTestInfo hti = HitTestTooltip(pt);
            // A point is under the cursor only when the hit distance is below 2 and a real data
            // point was hit, meaning the point index is not negative.
            if (hti.Distance < 2 && hti.PointIndex >= 0)
            {
                var template = ToolTipContent;
                // A null template closes the tooltip. An empty template falls back to the default
                // format in GetContent.
                if (template != null)
                {
                    tt.Content = GetContent(hti, template);
                    PositionTooltip(pt);
                    // IsOpen is set only when it changes, so the tooltip is not reopened on every
                    // mouse move.
                    if (!tt.IsOpen)
                    {
                        tt.IsOpen = true;
                    }
                }
                else
                {
                    tt.IsOpen = false;
                }
            }
            else
            {
                tt.IsOpen = false;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets the tool tip content.
        /// </summary>
        /// <param name="hti"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected virtual string GetContent(HitTestInfo hti, string template)
        {
            // An empty template shows the series name over the y value.
            if (template.Equals(string.Empty))
            {
                template = "{seriesName}\n{y}";
            }
            var tt = new LabelFormatter(hti);
            return tt.FormatTooltip(template);
        }

        /// <summary>
        /// When overriden in a derived class,indicates whether the tool tip can be shown or not.
        /// </summary>
        protected virtual bool CanShowTooltip
        {
            get
            {
                // Callers check this before ShowTooltip, which uses ToolTip without a null check.
                return ToolTip != null && _hasLicensed;
            }
        }

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.MouseMove event using the routed event data.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (CanShowTooltip)
            {
                Point p = e.GetPosition(this);
                ShowTooltip(p);
            }
        }

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.MouseLeave attached event by using
        ///     the provided event data. This member overrides System.Windows.UIElement.OnMouseLeave(System.Windows.Input.MouseEventArgs).
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (CanShowTooltip)
            {
                Point p = e.GetPosition(this);
                ShowTooltip(p);
            }
        }

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.MouseEnter attached event by using
        ///     the provided event data. This member overrides System.Windows.UIElement.OnMouseEnter(System.Windows.Input.MouseEventArgs).
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (CanShowTooltip)
            {
                Point p = e.GetPosition(this);
                ShowTooltip(p);
            }
        }

        internal void PositionTooltip(Point pt)
        {
            ToolTip tooltip = ToolTip;

            // The tooltip is registered with ToolTipService only when it is not already set, so
            // repeated moves do not reassign it.
            if (ToolTipService.GetToolTip(this) != tooltip)
                ToolTipService.SetToolTip(this, tooltip);

            var point = Mouse.GetPosition(this);
            // With Relative placement, the offsets are measured from the control's top-left
            // corner.
            tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            tooltip.PlacementTarget = this;
            // Measure with unbounded size so the tooltip can take its natural size before its
            // height is used.
            tooltip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            tooltip.HorizontalOffset = point.X;
            // Place the tooltip at the cursor's X position, with its bottom edge 2 pixels above
            // the cursor.
            tooltip.VerticalOffset = point.Y - tooltip.ActualHeight - 2;
        }

        void HideTooltip()
        {
            if (ToolTip != null)
            {
                ToolTip.IsOpen = false;
            }
        }

        /// <summary>
        /// Creates the LegendRenderer instance used to render the legend. Derived class may override
        /// this method to provide customized LegendRenderer instance.
        /// </summary>
        /// <param name="legend"></param>
        /// <returns></returns>
        internal virtual LegendRenderer CreateLegendRenderer(ILegend legend)
        {
            return new LegendRenderer(this, legend);
        }

        _Margin IChartBase.GetMargin()
        {
            return new _Margin();
        }

        bool _hasLicensed;
        /// <summary>
        /// Raises the <see cref="LegendItemFormat"/> event.
        /// </summary>
        /// <param name="e"></param>
        internal void RaiseLegendItemFormat(LegendItemFormatEventArgs e)
        {
            // Legend items are formatted only when a handler exists. HasLegendItemFormatHandlers
            // lets callers skip building the event arguments.
            LegendItemFormat?.Invoke(this, e);
        }

        /// <summary>
        /// 通知调用者，是否有侦听图例制定渲染的事件处理程序
        /// </summary>
        internal bool HasLegendItemFormatHandlers
        {
            get
            {
                return LegendItemFormat != null;
            }
        }
    }

}
