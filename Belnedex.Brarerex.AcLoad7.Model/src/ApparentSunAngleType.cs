namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// T-ACマニュアル 5.2.2 冷暖房負荷の計算(1) 太陽位置表
    /// </summary>
    public enum ApparentSunAngleType
    {
        /// <summary>
        /// Sun altitude.
        /// </summary>
        高度,
        /// <summary>
        /// Sun azimuth angle.
        /// </summary>
        方位角
    }
}
