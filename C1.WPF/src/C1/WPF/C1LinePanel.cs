/*
 * Lays out children in one line, horizontally or vertically. Child i is paired with
 * LineDefinitions[i], and the line's GridLength decides how its length is found. Measure and
 * arrange share _GetLinesInfo, which builds the pairs and applies Reverse. Each pass first totals
 * the non-star lines, using each child's own desired size, and then splits what space is left
 * among the star lines by their weights. Any change to Orientation, Reverse or the LineDefinitions
 * collection invalidates measure, so layout runs again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
  /// <summary>
  /// Controls child elements with predefined lengths either horizontally or vertically.
  /// </summary>
  /// <remarks>
  /// <para>The <b>C1LinePanel</b> can be used instead of a <see cref="Grid"/> panel when there is a need to provide a fixed length of the grid rows or columns.</para>
  /// <para>Each <see cref="LineDefinition"/> sets the length of the child element at the same position.</para>
  /// </remarks>
  public class C1LinePanel : Panel
  {
    #region ** dependency properties

    /// <summary>
    /// Identifies the <see cref="Orientation"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
        "Orientation", typeof(Orientation), typeof(C1LinePanel), new PropertyMetadata(Orientation.Horizontal, _OnPropertyChanged));

    /// <summary>
    /// Identifies the <see cref="Reverse"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ReverseProperty = DependencyProperty.Register(
        "Reverse", typeof(bool), typeof(C1LinePanel), new PropertyMetadata(false, _OnPropertyChanged));
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="C1LinePanel"/> class.
    /// </summary>
    public C1LinePanel()
    {
      // Adding, removing or replacing a LineDefinition triggers a new layout. Changing the Length
      // of a definition already in the collection raises no event.
      _lines.CollectionChanged += HandleCollectionChanged;
    }

    #region ** public
    /// <summary>
    /// Gets or sets the the direction of the items across the panel.
    /// </summary>
    /// <value>The default value is <see cref="Orientation.Horizontal"/>.</value>
    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    /// <summary>
    /// Gets or sets the value that indicates whether the order of elements will be reversed.
    /// </summary>
    /// <value>The default value is false.</value>
    public bool Reverse
    {
      get { return (bool)GetValue(ReverseProperty); }
      set { SetValue(ReverseProperty, value); }
    }

    /// <summary>
    /// Gets all <see cref="LineDefinition"/> instances.
    /// </summary>
    public Collection<LineDefinition> LineDefinitions
    {
      get
      {
        return _lines;
      }
    }
    #endregion

    #region ** private
    /// <summary>
    /// This is exposed through LineDefinitions as a plain Collection, so callers can edit it but
    /// cannot see the notifications this panel listens to.
    /// </summary>
    private ObservableCollection<LineDefinition> _lines = new ObservableCollection<LineDefinition>();

    private static void _OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((C1LinePanel)d).InvalidateMeasure();
    }

    private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      InvalidateMeasure();
    }

    /// <summary>
    /// One slot is made per LineDefinition, not per child. Children past _lines.Count get no slot
    /// and are never measured or arranged, and extra lines get a null Element. Reverse is applied
    /// after the pairing, so child i keeps line i and only the placement order flips.
    /// </summary>
    private List<LineSlot> _GetLinesInfo()
    {
      var result = new List<LineSlot>();
      var count = Children.Count;
      for (int i = 0; i < _lines.Count; i++)
      {
        result.Add(new LineSlot()
        {
          Element = i < count ? Children[i] : null,
          LineLength = _lines[i].Length
        });
      }

      if (Reverse)
      {
        result.Reverse();
      }
      return result;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      var items = _GetLinesInfo();

      // Despite the names, summaryWidth is the total along the layout axis (heights when
      // vertical), and maxWidth is the largest extent across it.
      var maxWidth = 0.0;
      var summaryWidth = 0.0;
      foreach (var item in items)
      {
        var child = item.Element;
        if (child != null)
        {
          var length = item.LineLength;

          // For a non-star line, GridLength.Value is not read. The child is measured unbounded
          // along the axis, so its desired size alone sets its extent, whether the length is Auto
          // or a pixel value.
          if (!length.IsStar)
          {
            if (Orientation == Orientation.Vertical)
            {
              child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
              summaryWidth += child.DesiredSize.Height;
              maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
            }
            else
            {
              child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
              summaryWidth += child.DesiredSize.Width;
              maxWidth = Math.Max(maxWidth, child.DesiredSize.Height);
            }
          }
        }
      }

      var starSum = 0.0d;
      foreach (var item in items)
      {
        if (item.LineLength.IsStar)
        {
          starSum += item.LineLength.Value;
        }
      }

      // For example, horizontal with width 300, one Auto child that wants 100, and stars 1* and
      // 2*: remaining is 200, so the star children get 66.7 and 133.3. starSum is only divided
      // when at least one star line exists, so it is never zero there.
      var remaining = Math.Max(0.0, (Orientation == Orientation.Vertical ? availableSize.Height : availableSize.Width) - summaryWidth);
      var newSummaryWidth = 0.0;
      foreach (var item in items)
      {
        var child = item.Element;
        if (child != null)
        {
          var length = item.LineLength;
          if (length.IsStar)
          {
            var itemWidth = remaining * length.Value / starSum;

            if (Orientation == Orientation.Vertical)
            {
              child.Measure(new Size(availableSize.Width, itemWidth));
              newSummaryWidth += child.DesiredSize.Height;
              maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
            }
            else
            {
              child.Measure(new Size(itemWidth, availableSize.Height));
              newSummaryWidth += child.DesiredSize.Width;
              maxWidth = Math.Max(maxWidth, child.DesiredSize.Height);
            }
          }
        }
      }

      // Along the axis the panel asks for at most the available size. Across the axis it asks for
      // its widest child.
      var result = Orientation == Orientation.Vertical
        ? new Size(maxWidth, Math.Min(availableSize.Height, summaryWidth + newSummaryWidth))
        : new Size(Math.Min(availableSize.Width, summaryWidth + newSummaryWidth), maxWidth);

      return result;
    }

    /// <summary>
    /// Arrange repeats the measure split using the children's DesiredSize, so it relies on
    /// MeasureOverride having run first.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      var items = this._GetLinesInfo();

      var presetHeight = 0.0d;
      foreach (var item in items)
      {
        var child = item.Element;
        if (child != null)
        {
          var length = item.LineLength;
          if (!length.IsStar)
          {
            if (Orientation == Orientation.Vertical)
            {
              presetHeight += child.DesiredSize.Height;
            }
            else
            {
              presetHeight += child.DesiredSize.Width;
            }
          }
        }
      }

      var starSum = 0.0d;
      foreach (var item in items)
      {
        if (item.LineLength.IsStar)
        {
          starSum += item.LineLength.Value;
        }
      }

      var remaining = Math.Max(0.0, (Orientation == Orientation.Vertical ? finalSize.Height : finalSize.Width) - presetHeight);

      var offset = 0.0d;
      foreach (var item in items)
      {
        var child = item.Element;
        var length = item.LineLength;
        var itemWidth = 0.0;

        if (length.IsStar)
        {
          itemWidth = remaining * length.Value / starSum;
        }
        else if (child != null)
        {
          if (Orientation == Orientation.Vertical)
          {
            // A fixed child is cut down to the space left after the earlier children.
            itemWidth = Math.Min(child.DesiredSize.Height, finalSize.Height - offset);
          }
          else
          {
            itemWidth = Math.Min(child.DesiredSize.Width, finalSize.Width - offset);
          }
        }

        if (child != null)
        {
          if (Orientation == Orientation.Vertical)
          {
            child.Arrange(new Rect(0.0d, offset, finalSize.Width, itemWidth));
          }
          else
          {
            child.Arrange(new Rect(offset, 0.0d, itemWidth, finalSize.Height));
          }
          // The offset only advances for a line that has a child. A star line with no child takes
          // up no space, and the space it was given is left unused at the end.
          offset += itemWidth;
        }
      }
      return finalSize;
    }
    #endregion

    private struct LineSlot
    {
      public UIElement Element;
      public GridLength LineLength;
    }
  }
}
