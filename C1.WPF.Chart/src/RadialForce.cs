/*
 * Pulls each free node toward a target distance from the point (_radius, _radiusDelta), and turns
 * it toward its sector's start angle. Fixed anchor nodes are skipped. BindItems works out a target
 * radius and strength for each node, so it must run before SetOffset. Every free node's Data must
 * be a SectorHitArea.
 */
using System;
using System.Collections.Generic;
using C1.Chart;

internal class RadialForce : ForceBase
{
  public RadialForce(double radius, double radiusDelta, double strength, Func<Node, int, IList<Node>, double> radius1 = null)
  {
    _radius = radius;
    _radiusDelta = radiusDelta;
    _radius1 = radius1;
    this.strength = strength;
  }
  public override void SetOffset(double alpha = 0)
  {
    for (int k = 0, n = nodes.Count; k < n; ++k)
    {
      Node node = nodes[k];
      if(Double.IsNaN(node.FixedX) && Double.IsNaN(node.FixedY))
      {
        var p = GetPoint(node);

        // A zero component is replaced by 1e-6 so that l is never zero in the division below.
        var x = p.X - _radius == 0 ? 0.000001 : p.X - _radius;
        var y = p.Y - _radiusDelta == 0 ? 0.000001 : p.Y - _radiusDelta;
        var l = Math.Sqrt(x * x + y * y);
        // Example: target 100, l 80, strength 5, alpha 0.1 gives dr 0.125; because it is positive,
        // the outward push is cut to 0.0125.
        var dr = (_radii[k] - l) * _strengths[k] * alpha / l;
        if(dr>0)
        {
          dr *= 0.1;
        }

        node.Vx += x * dr;
        node.Vy += y * dr;

        var g = ((SectorHitArea)node.Data).StartAngle * (Math.PI / 180);
        var beta = Math.Atan2(p.Y, p.X);
        // Adds a tangential push that grows with the angle between the node and the sector start
        // angle, and with the node's distance.
        var dx = -(beta - g) * l * 0.9;
        node.Vx += -dx * Math.Cos(Math.PI / 2 - beta);
        node.Vy +=  dx * Math.Sin(Math.PI / 2 - beta);
      }
    }
  }
  _Point GetPoint(Node node)
  {
    var width = node.HalfWidth;
    var height = node.HalfHeight;
    // Shifts the node position by its half-sizes, times the square root of 2, along the negated
    // angle of its position.
    var a = -Math.Atan2(node.MaxOffset, node.MinOffset);
    var skew = Math.Sqrt(2);
    return new _Point(node.MinOffset - skew * width * Math.Cos(a), node.MaxOffset + skew * height * Math.Sin(a));
  }

  public override void BindItems(IList<Node> nodes)
  {
    base.BindItems(nodes);
    if (nodes == null || nodes.Count == 0)
    {
      return;
    }
    var n = nodes.Count;
    _radii = new double[n];
    _strengths = new double[n];
    for (int i = 0; i < n; i++)
    {
      _radii[i] = _radius1 != null ? _radius1(nodes[i], i, nodes) : 0;
      // A NaN target radius turns the force off for that node.
      _strengths[i] = double.IsNaN(_radii[i]) ? 0 : strength;
    }
  }

  double _radius;
  double _radiusDelta;
  double[] _radii;
  double[] _strengths;
  Func<Node, int, IList<Node>, double> _radius1;
}
