/*
 * Holds one calculation time as a plain value: an ID, a display name, the season and
 * air-conditioning type it belongs to, and a time index.
 */
using System;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Common
{
    /// <summary>
    /// 算出時刻クラス
    /// </summary>
    public struct CalcTimeInfo
    {
        /// <summary>ID</summary>
        public CalcTimeType CalcTime;

        /// <summary>名前</summary>
        public String Name;

        /// <summary>季節</summary>
        public SeasonType Season;

        /// <summary>空調タイプ</summary>
        public AirconType Aircon;

        /// <summary>時刻インデックス</summary>
        public int TimeIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="season"></param>
        public CalcTimeInfo(CalcTimeType id, String name, SeasonType season, AirconType aircon, int timeIndex)
        {
            // Every field is copied from the arguments with no checks, so a default instance of
            // this struct has a null Name and every enum field at its zero value.
            CalcTime = id;
            Name = name;
            Season = season;
            Aircon = aircon;
            TimeIndex = timeIndex;
        }
    }
}
