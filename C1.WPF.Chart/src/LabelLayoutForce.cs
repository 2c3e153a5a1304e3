/*
 * Lays out chart labels by a force simulation around the center of the plot. ArrangeLabels makes
 * two nodes for each label: a small fixed anchor node at the anchor point, then a movable label
 * node that starts there, joined by a link. The simulation built by the overridable
 * CreateSimulation moves the label nodes in place, and the settled positions are written back as
 * each label's bounds and LabelPoint. ForceSettings holds the tuning values that the base
 * simulation reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Chart;

internal class LabelLayout2
{
  /// <summary>
  /// This instance is kept across calls, and each call to ArrangeLabels overwrites its MaxLabels.
  /// </summary>
  protected ForceSettings Settings = new ForceSettings();

  public void ArrangeLabels(IRenderEngine re, List<LabelItem> labels, _Rect plotRect, int maxItems = 100)
  {
    var options = Settings;
    options.MaxLabels = maxItems;
    // Example: with 150 labels and maxItems 100, count is 100, and labels 100 to 149 are not laid
    // out.
    var count = System.Math.Min(labels.Count, Settings.MaxLabels);
    // Every node coordinate is relative to this center, which lets the pie forces work around the
    // origin.
    _Point center = new _Point(plotRect.Left + .5 * plotRect.Width, plotRect.Top + .5 * plotRect.Height);

    var nodes = new List<Node>();
    _Point pt;
    for (var i = 0; i < count; i++)
    {
      pt = labels[i].AnchorPoint;
      pt.X -= center.X;
      pt.Y -= center.Y;
      // Anchor nodes use indices 0 to count-1 and have a fixed position set in FixedX and FixedY.
      nodes.Add(new Node() { Weight = 6, HalfWidth = 6, HalfHeight = 6, Index = i, FixedX = pt.X, FixedY = pt.Y });
    }

    for (var i = 0; i < count; i++)
    {
      pt = labels[i].AnchorPoint;
      pt.X -= center.X;
      pt.Y -= center.Y;
      // Label nodes use indices count to 2*count-1; NaN in FixedX and FixedY marks them as free,
      // and Data carries the label's Tag.
      var node = new Node()
      {
        Weight = options.LabelPadding,
        Index = i + count,
        MinOffset = pt.X,
        MaxOffset = pt.Y,
        FixedX = Double.NaN,
        FixedY = Double.NaN,
        Data = labels[i].Tag
      };
      var r = labels[i].LabelBounds;
      // LabelBounds must have a value here. Example: a 40 by 20 label gives about 18.4 and 7.07,
      // so Weight becomes 18.4.
      node.HalfWidth = 1.3 * r.Value.Width * Math.Sqrt(2) / 4;
      node.HalfHeight = r.Value.Height * Math.Sqrt(2) / 4;
      node.Weight = Math.Max(node.HalfWidth, node.HalfHeight);
      nodes.Add(node);
    }

    var links = new List<IDataRangeProvider>();
    for (var i = 0; i < count; i++)
    {
      // Link i joins label node i+count to anchor node i.
      var link = new Link()
      {
        FirstItem = nodes[i + count],
        LastItem = nodes[i]
      };
      links.Add(link);
    }
    // Run changes the node positions in place; the loop below reads the results back.
    CreateSimulation(nodes, links, plotRect).Run();

    for (var i = 0; i < count; i++)
    {
      var node = nodes[i + count];
      // Converts the settled position back into plot coordinates.
      var p = new _Point(node.MinOffset + center.X, node.MaxOffset + center.Y);
      var rect = labels[i].LabelBounds.Value;
      var dx = 0.5 * rect.Width;
      var dy = 0.5 * rect.Height;
      labels[i].LabelBounds = new _Rect(p.X - dx, p.Y - dy, rect.Width, rect.Height);
      var beta = Math.Atan2(p.Y - labels[i].AnchorPoint.Y, p.X - labels[i].AnchorPoint.X);
      // Moves LabelPoint from the box center toward the anchor. Example: a label straight right of
      // its anchor has beta 0, so the point moves left by half the width, to the middle of the
      // left edge.
      p.X -= dx * Math.Cos(beta);
      p.Y -= dy * Math.Sin(beta);

      labels[i].LabelPoint = p;
    }
    if (labels.Count > count)
    {
      for (var j = count; j < labels.Count; j++)
      {
        LabelItem lb = labels[j];
        // Labels past count have their bounds cleared.
        lb.LabelBounds = null;
      }
    }
  }

  protected virtual Simulation CreateSimulation(List<Node> nodes, List<IDataRangeProvider> links, _Rect rect)
  {
    // Nodes hold anchors first and labels second, so half the count is the number of labels.
    var count = nodes.Count / 2;

    Simulation force = new Simulation(nodes);
    force
      .SetForce("link", new LinkForce(links).SetDistance((link, i, list) => Settings.LinkDistance).SetStrength((link, i, list) => Settings.LinkStrength)).SetVelocityDecay(0.2)
      .SetForce("collide", new CollideForce().SetStrength(Settings.CollideStrength).SetIterations(Settings.CollideIterations));

    // The x and y position forces are added only when their setting is nonzero. Example: XForce 1
    // on a 500-wide plot gives a strength of -0.1.
    if (Settings.XForce != 0)
    {
      force
      .SetForce("x", new PositionForceX(null).SetStrength((node, i, list) => -50 * Settings.XForce / rect.Width).SetTarget((node, i, list) => i <= count ? 0 : nodes[i - count].FixedX - .5 * rect.Width));
    }
    if (Settings.YForce != 0)
    {
      force
      .SetForce("y", new PositionForceY(null).SetStrength((node, i, list) => -50*Settings.YForce/rect.Height).SetTarget((node, i, list) => i <= count ? 0 : nodes[i - count].FixedY - .5 * rect.Height));
    }
    return force;
  }
}

/// <summary>
/// Tuning values for LabelLayout2, where each setter raises PropertyChanged only when the value
/// actually changes.
/// </summary>
internal class ForceSettings : System.ComponentModel.INotifyPropertyChanged
{
  #region INotifyPropertyChanged implementation

  public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

  private void OnPropertyChanged(string name)
  {
    if (PropertyChanged != null)
    {
      PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
  }
  #endregion

  private double _ManyBodyStrength = 0.0;
  public double ManyBodyStrength
  {
    get { return _ManyBodyStrength; }
    set
    {
      if (value != _ManyBodyStrength)
      {
        _ManyBodyStrength = value;
        OnPropertyChanged("ManyBodyStrength");
      }
    }
  }

  private double _CollideStrength = 0.5;
  public double CollideStrength
  {
    get { return _CollideStrength; }
    set
    {
      if (value != _CollideStrength)
      {
        _CollideStrength = value;
        OnPropertyChanged("CollideStrength");
      }
    }
  }

  private int _CollideIterations = 2;
  public int CollideIterations
  {
    get { return _CollideIterations; }
    set
    {
      if (value != _CollideIterations)
      {
        _CollideIterations = value;
        OnPropertyChanged("CollideIterations");
      }
    }
  }

  private double _LabelPadding = 5;
  public double LabelPadding
  {
    get { return _LabelPadding; }
    // Unlike the other properties, this setter raises no PropertyChanged.
    set { _LabelPadding = value; }
  }

  private double _LinkDistance = 8.0;
  public double LinkDistance
  {
    get { return _LinkDistance; }
    set
    {
      if (value != _LinkDistance)
      {
        _LinkDistance = value;
        OnPropertyChanged("LinkDistance");
      }
    }
  }

  private double _LinkStrength = 2.0;
  public double LinkStrength
  {
    get { return _LinkStrength; }
    set
    {
      if (value != _LinkStrength)
      {
        _LinkStrength = value;
        OnPropertyChanged("LinkStrength");
      }
    }
  }

  private bool _bounds = false;
  public bool Bounds
  {
    get { return _bounds; }
    set
    {
      if (value != _bounds)
      {
        _bounds = value;
        OnPropertyChanged("Bounds");
      }
    }
  }

  private double _XForce = 0;
  public double XForce
  {
    get { return _XForce; }
    set
    {
      if (value != _XForce)
      {
        _XForce = value;
        OnPropertyChanged("XForce");
      }
    }
  }

  private double _yForce = 0;
  public double YForce
  {
    get { return _yForce; }
    set
    {
      if (value != _yForce)
      {
        _yForce = value;
        OnPropertyChanged("YForce");
      }
    }
  }

  private int _maxLabels = 100;
  public int MaxLabels
  {
    get { return _maxLabels; }
    set
    {
      if (value != _maxLabels)
      {
        _maxLabels = value;
        OnPropertyChanged("MaxLabels");
      }
    }
  }
}
