namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// T-ACマニュアル 5.2.2 冷暖房負荷の計算(1)計算モード
    /// </summary>
    public enum AirconCalcType
    {
        /// <summary>
        /// Calculates both cooling and heating loads.
        /// </summary>
        冷暖房負荷,
        冷房負荷のみ,
        暖房負荷のみ
    }
}
