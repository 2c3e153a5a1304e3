/*
 * Adapts the label layout to pie charts by replacing the base forces with a CenterCollideForce and
 * a RadialForce. Both are tuned from the shared PieForceOptions instance.
 */
using System.Collections.Generic;
using C1.Chart;

internal class PieForceLayout : LabelLayout2
{
  double Radius;
  public PieForceLayout(double radius)
  {
    Radius = radius;
  }
  protected override Simulation CreateSimulation(List<Node> nodes, List<IDataRangeProvider> links, _Rect rect)
  {
    var options = PieForceOptions.Instance;

    Simulation force = new Simulation(nodes);
    force.SetVelocityDecay(0.2);
    // The default point is the origin, which is the plot center in node coordinates.
    force.SetForce("collide", new CenterCollideForce(default(_Point)).SetStrength(options.CollideStrength).SetIterations(options.Iterations));
    force.SetForce("radial", new RadialForce(0, 0, options.RadialStrength, (node, i, list) => Radius + options.RadialDelta));

    return force;
  }
}
