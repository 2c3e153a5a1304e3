/*
 * Four sections of a printed room form.
 */
namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    public enum RoomPrintFormType
    {
        寸法_設計用屋内条件,
        照明_人体,
        その他内部発熱_すきま風_外気,
        計算条件
    }
}
