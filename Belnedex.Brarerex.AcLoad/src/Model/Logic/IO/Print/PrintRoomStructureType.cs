/*
 * Two groupings of room structure items used for printing.
 */
namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    public enum PrintRoomStructureType
    {
        外壁_屋根,
        窓ガラス_内壁
    }
}
