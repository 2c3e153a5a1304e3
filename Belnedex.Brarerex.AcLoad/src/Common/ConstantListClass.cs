using Belnedex.CommonEntity.LocationEstimate;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Common
{
    /// <summary>
    /// 計算時刻情報
    /// </summary>
    public struct CalcTimeInfo
    {
        /// <summary>
        /// 列挙子
        /// </summary>
        public Belnedex.Brarerex.AcLoad6.Model.CalcTimeType CalcTime;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 季節
        /// </summary>
        public Belnedex.Brarerex.AcLoad6.Model.SeasonType Season;

        /// <summary>
        /// 冷暖房区分
        /// </summary>
        public Belnedex.Brarerex.AcLoad6.Model.AirconType Aircon;

        /// <summary>
        /// 時間番号
        /// </summary>
        public int TimeIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">列挙子</param>
        /// <param name="name">名称</param>
        /// <param name="season">季節区分</param>
        /// <param name="aircon"></param>
        /// <param name="timeIndex"></param>
        public CalcTimeInfo(Belnedex.Brarerex.AcLoad6.Model.CalcTimeType id, string name, Belnedex.Brarerex.AcLoad6.Model.SeasonType season, Belnedex.Brarerex.AcLoad6.Model.AirconType aircon, int timeIndex)
        {
            // This is a plain value struct. A default instance has a null Name and a TimeIndex of
            // 0.
            this.CalcTime = id;
            this.Name = name;
            this.Season = season;
            this.Aircon = aircon;
            this.TimeIndex = timeIndex;
        }
    }

    /// <summary>
    /// 負荷計算情報
    /// </summary>
    public struct LoadTotalInfo
    {
        /// <summary>
        /// 列挙子
        /// </summary>
        public Belnedex.Brarerex.AcLoad6.Model.LoadTotalType LoadTotal;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        
        /// <summary>
        /// 方位
        /// </summary>
        public Belnedex.CommonEntity.Building.DirectionTypes? Direction;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">列挙子</param>
        /// <param name="name">名称</param>
        /// <param name="direction">方位</param>
        public LoadTotalInfo(Belnedex.Brarerex.AcLoad6.Model.LoadTotalType id, string name, Belnedex.CommonEntity.Building.DirectionTypes? direction)
        {
            this.LoadTotal = id;
            this.Name = name;
            // Direction is null for categories that are not directional. IsLoadZone passes it on
            // only for the North-to-W categories.
            this.Direction = direction;
        }
    }
}
