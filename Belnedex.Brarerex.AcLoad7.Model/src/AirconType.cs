namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// 冷暖房
    /// </summary>
    public enum AirconType
    {
        /// <summary>
        /// 冷房
        /// </summary>
        冷房,
        /// <summary>
        /// 暖房
        /// </summary>
        暖房
    }
}
