/*
 * Four room print form kinds, valued 0 to 3 in declaration order.
 */
namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public enum RoomPrintFormType
    {
        寸法_設計用屋内条件,

        照明_人体,

        その他内部発熱_すきま風_外気,

        計算条件
    }
}
