/*
 * Holds one import header drop-down candidate: an ImportRoomCols value, the text that ToString
 * returns, and an IsUsed flag that marks values other columns claim.
 */
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import
{
    public sealed class ComboOption
    {
        public Belnedex.Brarerex.AcLoad7.Model.ImportRoomCols Value { get; set; }
        public string Display { get; set; }   // = Description を格納
        public bool IsUsed { get; set; }   // 他列で使われているか
        public override string ToString() => Display;
    }
}
