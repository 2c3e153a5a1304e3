/*
 * Holds a load-total identifier with a name, an optional direction and a second name, which the
 * constructor sets directly from its arguments.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Common
{
  public struct LoadTotalInfo
  {
    public LoadTotalType LoadTotal;
    public string Name;
    /// <summary>
    /// Nullable, so a total may have no direction.
    /// </summary>
    public DirectionTypes? Direction;
    public string NameNoOutdoorAir;

    public LoadTotalInfo(LoadTotalType id, string name, DirectionTypes? direction, string nameNoOutdoorAir)
    {
      LoadTotal = id;
      Name = name;
      Direction = direction;
      NameNoOutdoorAir = nameNoOutdoorAir;
    }
  }
}
