/*
 * Two room-structure print groupings, valued 0 and 1 in declaration order.
 */
namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public enum PrintRoomStructureType
    {
        外壁_屋根,
        窓ガラス_内壁
    }
}
