namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// 気密性能
    /// </summary>
    public enum AirTightnessType
    {
        //'0900 項目1
        A_良好,
        /// <summary>
        /// Second air-tightness grade.
        /// </summary>
        B_中程度,
    }
}
