/*
 * Separates overlapping label boxes by nudging their velocities, for Iterations passes over every
 * pair of nodes. Each overlapping pair is pushed apart along the axis where the overlap is
 * smaller, scaled by strength, with a 4-unit padding added to the combined half-sizes. CorrectX
 * and CorrectY then apply a nudge only when it points away from _center, so a label is moved
 * outward from the center but never pulled toward it.
 */
using System;
using C1.Chart;

internal class CenterCollideForce : ForceBase, IDataBinder
{
  _Point _center;

  public CenterCollideForce(_Point center) :
    base()
  {
    iterations = 2;
    strength = 0.5;
    _center = center;
  }
  public override void SetOffset(double alpha = 0)
  {
    int n = nodes.Count;
    double padding = 4;
    for (var q = 0; q < Iterations; ++q)
    {
      for (var k = 0; k < n; ++k)
      {
        var i = k + 1; var node1 = nodes[k];
        for (; i < n; ++i)
        {
          var node2 = nodes[i];
          if (node1.HasFixedPosition || node2.HasFixedPosition) continue;

          // Positions are read as MinOffset and MaxOffset plus the velocity already gathered, so
          // corrections from earlier pairs in this pass are taken into account.
          double dx = node1.MinOffset + node1.Vx - node2.MinOffset - node2.Vx;
          double dy = node1.MaxOffset + node1.Vy - node2.MaxOffset - node2.Vy;
          var dxAbs = Math.Abs(dx);
          var dyAbs = Math.Abs(dy);
          var rW = node1.HalfWidth + node2.HalfWidth + padding;
          var rH = node1.HalfHeight + node2.HalfHeight + padding;
          if (dxAbs < rW && dyAbs < rH)
          {
            // The separation happens along the axis with the smaller
            // overlap, so the correction stays small.
            if (rW - dxAbs < rH - dyAbs)
            {
              // Example: rW 20, dx +15, strength 0.5 gives (15 - 20) * 0.5 = -2.5, so node k gets
              // +2.5 and moves right, away from node i on its left.
              dxAbs = (dxAbs - rW) * (dx < 0 ? -strength : strength);
              CorrectX(nodes[k], -dxAbs);
              CorrectX(nodes[i], dxAbs);
            }
            else
            {
              dyAbs = (dyAbs - rH) * (dy < 0 ? -strength : strength);
              CorrectY(nodes[k], -dyAbs);
              CorrectY(nodes[i], dyAbs);
            }
            
          }
        }
      }
    }
  }

  void CorrectX(Node node, double d)
  {
    // The node is corrected only when the sign of d matches the x direction from the center, so
    // the nudge pushes it outward.
    var alpha = Math.Atan2(node.MaxOffset - _center.Y, node.MinOffset - _center.X);
    if (d * Math.Cos(alpha) > 0)
      node.Vx += d;
  }
  void CorrectY(Node node, double d)
  {
    var alpha = Math.Atan2(node.MaxOffset - _center.Y, node.MinOffset - _center.X);
    if (d * Math.Sin(alpha) > 0)
      node.Vy += d;
  }


}
