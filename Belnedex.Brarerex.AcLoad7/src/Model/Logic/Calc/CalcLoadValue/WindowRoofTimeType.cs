namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 開口面日射率SGの時刻番号（ガラス面日射熱取得・見かけの太陽高度の時刻順インデックスと同じ）
    /// </summary>
    public enum WindowRoofTimeType
    {
        /// <summary>9時</summary>
        TIMEAT_09 = 0,
        /// <summary>12時</summary>
        TIMEAT_12 = 1,
        /// <summary>14時</summary>
        TIMEAT_14 = 2,
        /// <summary>16時</summary>
        TIMEAT_16 = 3,
    }
}
