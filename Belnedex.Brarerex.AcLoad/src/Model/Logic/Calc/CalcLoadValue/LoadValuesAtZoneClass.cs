/*
 * Computes load results per zone and stores one ZoneLoad for each computed zone in the document's
 * ZoneLoads list. Calc first runs GetZones, which builds the parent-to-children map and picks the
 * zones to compute: every zone, or one zone with all its ancestors and descendants. It then
 * computes childless zones, then parent zones from the deepest level up to level 0, so each
 * parent's children already have results in ZoneLoads when the parent is computed. DoCalc builds
 * each result from CalcLoadTotalAtZone. Per-category values are added only for childless zones,
 * and IsLoadZone picks those categories from the zone's rooms.
 */
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 空調室・ゾーン毎の負荷計算クラス
    /// </summary>
    public class LoadValuesAtZoneClass
    {
        /// <summary>
        /// ログ
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// ドキュメント
        /// </summary>
        private AlmDocument document;

        /// <summary>
        /// 計算対象ゾーン
        /// </summary>
        private Dictionary<int, Zone> zones;

        /// <summary>
        /// 子ゾーン
        /// </summary>
        private Dictionary<int, List<Zone>> childZones;
        /// <summary>
        /// 空調室・ゾーン毎の負荷計算クラス
        /// </summary>
        /// <param name="document"></param>
        public LoadValuesAtZoneClass(AlmDocument document)
        {
            // The document is held by reference, so GetZones and DoCalc change its ZoneLoads list
            // directly.
            this.document = document;
        }

        /// <summary>
        /// 計算対象のゾーンを取得する
        /// </summary>
        /// <param name="zoneID"></param>
        public void GetZones(int? zoneID = null)
        {
            // The field is replaced on every call, so zones chosen by an earlier run never carry
            // over.
            zones = new Dictionary<int, Zone>();
            // A single-zone run drops the earlier results of that zone and its related zones, so
            // reruns do not add a duplicate entry. A full run discards every earlier result.
            if (zoneID != null)
            {
                //２重登録防止
                document.ZoneLoads.RemoveAll(x => x.ID == zoneID.Value);
            }
            else
            {
                //初期化
                document.ZoneLoads = new List<ZoneLoad>();
            }

            // 子ゾーンの一覧を取得する
            childZones = new Dictionary<int, List<Zone>>();
            // This local dictionary holds every zone of the document by ID and hides the field of
            // the same name. Lookups go through it, while the field receives only the zones chosen
            // for this run.
            Dictionary<int, Zone> zones = new Dictionary<int, Zone>();
            document.Zones.ForEach(x =>
            {
                // childZones is keyed by parent ID, so top-level zones (ParentID 0, as IsLevel
                // treats them) are grouped under key 0. A zone counts as a parent only if its own
                // ID appears as a key.
                if (!childZones.Keys.Contains(x.ParentID))
                {
                    childZones[x.ParentID] = new List<Zone>();
                }
                childZones[x.ParentID].Add(x);

                // 検索用にゾーンを保持しておく
                zones[x.ID] = x;
            });

            // Example: C is under B, B is under A, and A's ParentID names no zone. A run for B
            // adds B and A in the walk below and C through GetChildZones. It then removes earlier
            // results for all three.
            if (zoneID != null)
            {
                // 親のゾーンを検索し一覧に登録する
                for (int loopZoneID = zoneID.Value; zones.ContainsKey(loopZoneID); loopZoneID = zones[loopZoneID].ParentID)
                {
                    // The walk climbs through ParentID until it reaches an ID that is not a zone,
                    // such as 0.
                    this.zones[zones[loopZoneID].ID] = zones[loopZoneID];
                }

                // 子ゾーンの検索を掛ける
                GetChildZones(zoneID.Value);

                //２重登録防止
                document.ZoneLoads.RemoveAll(x => this.zones.ContainsKey(x.ID));
            }
            else
            {
                // 全てのゾーンを対象にする
                this.zones = zones;
            }
        }

        /// <summary>
        /// 子ゾーンを検索し、引数のzoneIDのゾーンに追加する
        /// </summary>
        /// <param name="zoneID"></param>
        public void GetChildZones(int zoneID)
        {
            // 子ゾーンがある場合は再起にて処理する
            if (this.childZones.Keys.Contains(zoneID))
            {
                // Needs childZones and the zones field prepared by GetZones. Each descendant at
                // any depth is added to the zones field.
                foreach (Zone child in this.childZones[zoneID])
                {
                    this.zones[child.ID] = child;
                    GetChildZones(child.ID);
                }
            }
        }

        /// <summary>
        /// 計算処理
        /// </summary>
        public void Calc(int? zoneID = null)
        {
            logger.Info(LogUtility.GetStartLog("zoneID:{0}", zoneID));

            // 対象ゾーンを取得する
            GetZones(zoneID);

            // 子がない要素を計算
            foreach (Zone zone in zones.Values)
            {
                // Childless zones at any depth are handled first. Their ZoneLoad entries then
                // exist for GetChildLoad to find before any parent is computed.
                if (!IsChildren(zone))
                {
                    DoCalc(zone);
                }
            }

            // Levels run from the deepest down to 0, so a parent is computed after its child
            // parents. In the A-B-C example, C is done above, then B at level 1, then A at level
            // 0.
            for (int level = GetMaxLevel(); level >= 0; level--)
            {
                foreach (Zone zone in zones.Values)
                {
                    if (IsChildren(zone) && IsLevel(zone) == level)
                    {
                        DoCalc(zone);
                    }
                }
            }

            logger.Info(LogUtility.GetEndLog("zoneID:{0}", zoneID));
        }

        /// <summary>
        /// 計算処理メイン
        /// </summary>
        /// <param name="zone">ゾーン</param>
        public void DoCalc(Zone zone)
        {
            // A new entry is made on each call. GetZones has already removed earlier entries for
            // the zones in this run, so the list keeps one entry per zone.
            ZoneLoad zoneLoad = new ZoneLoad(zone.ID);

            // Only childless zones get per-category values; a parent's ZoneLoad carries just the
            // total.
            if (!IsChildren(zone))
            {
                // 現状を使うのは、空気負荷、室負荷、ゾーン負荷(冷暖房)
                foreach (LoadTotalInfo LoadTotal in GetLoadZones(zone))
                {
                    ZoneLoadValueByCategory zoneLoadCat = new ZoneLoadValueByCategory(LoadTotal.LoadTotal);
                    // Each category value comes from its own CalcLoadTotalAtZone run for that
                    // category, which also receives this instance.
                    zoneLoadCat.LoadValue = new CalcLoadTotalAtZone(this.document, zone, LoadTotal.LoadTotal, this).Calc();

                    zoneLoad.LoadCategory.Add(zoneLoadCat);
                }
            }

            // 合計値の計算
            zoneLoad.LoadTotal = new CalcLoadTotalAtZone(this.document, zone, null, this).Calc();

            // ZoneLoadへ追加
            this.document.ZoneLoads.Add(zoneLoad);
        }

        /// <summary>
        /// 子ゾーンがあるかチェーン実施
        /// </summary>
        /// <param name="zone">計算対象ゾーン</param>
        /// <returns>子ゾーンの存在フラグ</returns>
        public bool IsChildren(Zone zone)
        {
            // True when any zone of the document names this zone as its parent, whether or not
            // that child is in the current run.
            return childZones.Keys.Contains(zone.ID);
        }

        /// <summary>
        /// 子供ゾーンの負荷を返す
        /// </summary>
        /// <param name="zone">親ゾーン</param>
        /// <returns>子ゾーンの負荷</returns>
        public List<ZoneLoad> GetChildLoad(Zone zone)
        {
            // Each child contributes the first ZoneLoad with its ID. A child with no result yet is
            // skipped, so the list can be shorter than the child list. The list follows the
            // document's zone order.
            List<ZoneLoad> result = new List<ZoneLoad>();

            // 対象が親判定。それ以外は無視
            if (IsChildren(zone))
            {
                foreach (Zone child in childZones[zone.ID])
                {
                    foreach (ZoneLoad zoneLoad in document.ZoneLoads)
                    {
                        if (zoneLoad.ID == child.ID)
                        {
                            result.Add(zoneLoad);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// レベルを返す
        /// </summary>
        /// <param name="zone">ゾーン</param>
        /// <returns></returns>
        public int IsLevel(Zone zone)
        {
            // Counts steps up the parent chain within the current zones; C under B under A gives
            // 2. Counting stops at ParentID 0 or at a parent outside this run. A single-zone run
            // includes every ancestor, so its levels match the full tree.
            int level = 0;

            Zone current = zone;
            while (current.ParentID != 0)
            {
                // 再起無限ループ防止
                if (!zones.Keys.Contains(current.ParentID))
                {
                    break;
                }

                // 親が存在する場合はレベルを加算する
                current = zones[current.ParentID];
                level++;
            }

            return level;
        }

        /// <summary>
        /// 配下ゾーンの最大レベルを返す
        /// </summary>
        /// <returns></returns>
        public int GetMaxLevel()
        {
            // Returns 0 when there are no zones or when no zone has a parent in the run.
            int level = 0;

            foreach (Zone zone in zones.Values)
            {
                int zoneLevel = IsLevel(zone);
                if (zoneLevel > level)
                {
                    level = zoneLevel;
                }
            }

            return level;
        }

        /// <summary>
        /// 誘導対象か判定する
        /// </summary>
        /// <param name="zone">ゾーンマスタ</param>
        /// <param name="loadTotalInfo">計算種類</param>
        /// <returns>true:誘導対象</returns>
        public bool IsLoadZone(Zone zone, LoadTotalInfo loadTotalInfo)
        {
            // A parent zone never gets category values, which matches DoCalc asking for them only
            // on childless zones.
            if (IsChildren(zone))
            {
                return false;
            }
            // Only air-conditioned rooms of this zone count, and the first matching room makes the
            // result true. A break in the switch moves on to the next room.
            foreach (Room room in document.Rooms)
            {
                if (room.ZoneID == zone.ID)
                {
                    if (room.C_IsAirCondition == true)
                    {
                        switch (zone.RoomLoadTotalCategory)
                        {
                            // Average zones take only LA.
                            case RoomLoadTotalType.Average:// 平均冷暖房負荷
                                if (loadTotalInfo.LoadTotal == LoadTotalType.LA)
                                {
                                    return true;
                                }
                                break;
                            // Besides Free, direction entries from North through W count. They
                            // count only when OtherTotalDirection accepts that direction for the
                            // zone and the room has a wall facing it.
                            case RoomLoadTotalType.FreeCoolingHeating:// 冷暖房時間制用冷暖房負荷
                                if (loadTotalInfo.LoadTotal == LoadTotalType.Free)
                                {
                                    return true;
                                }
                                if (loadTotalInfo.LoadTotal >= LoadTotalType.North && loadTotalInfo.LoadTotal <= LoadTotalType.W)
                                {
                                    if (zone.OtherTotalDirection(loadTotalInfo.Direction) && document.IsRoomWallDirection(room.ID, loadTotalInfo.Direction, true))
                                    {
                                        return true;
                                    }
                                }
                                break;
                            // Cooling-only zones take C and Lc1, and no direction entries.
                            case RoomLoadTotalType.CoolingTimeOnly:// 冷房時のみ
                                if (loadTotalInfo.LoadTotal == LoadTotalType.C)
                                {
                                    return true;
                                }
                                if (loadTotalInfo.LoadTotal == LoadTotalType.Lc1)
                                {
                                    return true;
                                }
                                break;
                            // Heating-only zones take H and Lc1, plus the same direction entries
                            // as the free cooling/heating case.
                            case RoomLoadTotalType.HeatingTimeOnly:// 暖房時のみ
                                if (loadTotalInfo.LoadTotal == LoadTotalType.H)
                                {
                                    return true;
                                }
                                if (loadTotalInfo.LoadTotal == LoadTotalType.Lc1)
                                {
                                    return true;
                                }
                                if (loadTotalInfo.LoadTotal >= LoadTotalType.North && loadTotalInfo.LoadTotal <= LoadTotalType.W)
                                {
                                    if (zone.OtherTotalDirection(loadTotalInfo.Direction) && document.IsRoomWallDirection(room.ID, loadTotalInfo.Direction, true))
                                    {
                                        return true;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Also reached when no room belongs to the zone or its category matches none of the
            // cases.
            return false;
        }

        /// <summary>
        /// 引数のゾーンで使用されている列挙子を返す
        /// </summary>
        /// <param name="zone">ゾーン</param>
        /// <returns></returns>
        public List<LoadTotalInfo> GetLoadZones(Zone zone)
        {
            List<LoadTotalInfo> enums = new List<LoadTotalInfo>();

            // The result keeps the order of Constant.LoadTotals. An empty list leaves a childless
            // zone with only its total.
            foreach (LoadTotalInfo loadTotla in Constant.LoadTotals.Values)
            {
                if (IsLoadZone(zone, loadTotla))
                {
                    enums.Add(loadTotla);
                }
            }

            return enums;
        }
    }
}
