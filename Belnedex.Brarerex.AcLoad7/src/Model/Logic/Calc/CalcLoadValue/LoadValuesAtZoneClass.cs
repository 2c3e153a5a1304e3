/*
 * Computes air-conditioning loads for a tree of zones and stores one ZoneLoad per zone in the
 * document. GetZones builds a parent-to-children map from document.Zones and picks the zones to
 * recompute: either all of them, or one zone with its ancestors and descendants. It also removes
 * their old results. Calc then runs DoCalc on zones without children first, and on parent zones
 * from the deepest level up, so each parent's children already have results in document.ZoneLoads
 * when GetChildLoad reads them. IsChildren, IsLevel and the other helpers read the maps that
 * GetZones builds, so GetZones must run first.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 熱負荷 ゾーン
    /// </summary>
    public class LoadValuesAtZoneClass
    {
        /// <summary>ロガー</summary>
        private static readonly ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>資料</summary>
        private AlmDocument document;
        /// <summary>部屋</summary>
        private Dictionary<int, Zone> zones;
        /// <summary>親子関係</summary>
        private Dictionary<int, List<Zone>> childZones;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">資料</param>
        public LoadValuesAtZoneClass(AlmDocument document)
        {
            this.document = document;
        }


        #region 計算用

        /// <summary>
        /// ゾーン情報取得
        /// </summary>
        /// <param name="zoneID">ゾーンID(省略時全室)</param>
        public void GetZones(int? zoneID = null)
        {
            // The field is reset here. The local dictionary below holds every zone, and in a
            // single-zone run only the chosen subset is copied into the field.
            this.zones = new Dictionary<int, Zone>();

            if (zoneID != null)
            {
                // A single-zone run drops only the old results of the zones it recomputes; the
                // other results stay, so parents can still read their children's loads through GetChildLoad.
                document.ZoneLoads.RemoveAll(x => x.ID == zoneID.Value);
            }
            else
            {
                document.ZoneLoads = new List<ZoneLoad>();
            }

            childZones = new Dictionary<int, List<Zone>>();
            var zones = new Dictionary<int, Zone>();

            // Every zone is listed under its ParentID, so childZones has a key only for IDs that
            // some zone names as its parent.
            document.Zones.ForEach(x =>
            {
                if (!childZones.Keys.Contains(x.ParentID))
                {
                    childZones[x.ParentID] = new List<Zone>();
                }

                childZones[x.ParentID].Add(x);
                zones[x.ID] = x;
            });

            if (zoneID != null)
            {
                #region ゾーンID指定があった時

                // Walks up from the requested zone through each parent until an ID is not a known
                // zone, adding the zone and all its ancestors. For example, zone 5 with parent 3,
                // where zone 3 has ParentID 0 and no zone has ID 0, selects 5 and 3.
                for (int i = zoneID.Value; zones.ContainsKey(i); i = zones[i].ParentID)
                {
                    this.zones[zones[i].ID] = zones[i];
                }
                // Descendants are added next. Then the old results of every selected zone are
                // removed, so each one ends with a single fresh ZoneLoad.
                GetChildZones(zoneID.Value);
                document.ZoneLoads.RemoveAll(x => this.zones.ContainsKey(x.ID));
                #endregion
            }
            else
            {
                this.zones = zones;
            }
        }

        /// <summary>
        /// 子項目を取得
        /// </summary>
        /// <param name="zoneID"></param>
        public void GetChildZones(int zoneID)
        {
            // Recurses depth-first into each child and adds it to the selected zones. A zone
            // without children ends the recursion.
            if (childZones.Keys.Contains(zoneID))
            {
                foreach (var info in childZones[zoneID])
                {
                    zones[info.ID] = info;
                    GetChildZones(info.ID);
                }
            }
        }

        /// <summary>
        /// 計算処理
        /// </summary>
        /// <param name="zoneID">ゾーンID(省略時は資料全体)</param>
        public void Calc(int? zoneID = null)
        {
            logger.LogInformation(LogUtility.GetStartLog("[計算]系統負荷 zoneID:{0}", zoneID));

            GetZones(zoneID);

            // Zones without children are computed first, from their rooms' load categories.
            foreach (var zone in zones.Values)
            {
                if (!IsChildren(zone))
                {
                    DoCalc(zone);
                }
            }

            // Parents are computed deepest first. With A above B above C, C is a leaf and runs in
            // the loop above, then B runs at level 1 and A at level 0, so each parent sees its
            // children's results.
            for (int lv = GetMaxLevel(); lv >= 0; lv--)
            {
                foreach (var zone in zones.Values)
                {
                    if (IsChildren(zone) && IsLevel(zone) == lv)
                    {
                        DoCalc(zone);
                    }
                }
            }

            logger.LogInformation(LogUtility.GetEndLog("[計算]系統負荷 zoneID:{0}", zoneID));
        }

        /// <summary>
        /// 計算処理
        /// </summary>
        /// <param name="zone">ゾーン情報</param>
        public void DoCalc(Zone zone)
        {
            //保存用のオブジェクトを作成
            ZoneLoad zoneLoad = new ZoneLoad(zone.ID);

            // Only zones without children get per-category results. A parent zone receives just
            // the overall total below.
            if (!IsChildren(zone))
            {
                //部屋登録されている負荷項目数分計算を行う
                List<Common.LoadTotalInfo> zones = GetLoadZones(zone);
                foreach (var z in zones)
                {
                    ZoneLoadValueByCategory info = new ZoneLoadValueByCategory(z.LoadTotal);
                    // Each category is computed by its own CalcLoadTotalAtZone, which receives
                    // this object as its parent.
                    info.LoadValue = new CalcLoadTotalAtZone(document:document, zone:zone, loadTotal:z.LoadTotal, parent:this).Calc();
                    zoneLoad.LoadCategory.Add(info);
                }


            }
            //全体計算
            zoneLoad.LoadTotal = new CalcLoadTotalAtZone(document: document, zone: zone, loadTotal: null, parent: this).Calc();
            document.ZoneLoads.Add(zoneLoad);
        }


        /// <summary>
        /// True when the zone has children, not when it is a child: it checks whether any zone
        /// names this one as its parent.
        /// </summary>
        public bool IsChildren(Zone zone)
        {
            return childZones.Keys.Contains(zone.ID);
        }

        /// <summary>
        /// Returns, in child order, the first stored ZoneLoad for each child. A child with no
        /// stored result is skipped, and a zone without children gets an empty list.
        /// </summary>
        public List<ZoneLoad> GetChildLoad(Zone zone)
        {
            List<ZoneLoad> loads = new List<ZoneLoad>();

            if (IsChildren(zone))
            {
                foreach (var child in childZones[zone.ID])
                {
                    foreach (var l in document.ZoneLoads)
                    {
                        if (l.ID == child.ID)
                        {
                            loads.Add(l);
                            break;
                        }
                    }
                }
            }
            return loads;
        }

        /// <summary>
        /// Counts how many ancestors lie within the selected zones, stopping at ParentID 0 or at a
        /// parent that is not in this run. A root gives 0 and its grandchild gives 2.
        /// </summary>
        public int IsLevel(Zone zone)
        {
            int cnt = 0;
            var z = zone;
            while (z.ParentID != 0)
            {
                if (!this.zones.Keys.Contains(z.ParentID))
                {
                    break;
                }
                z = this.zones[z.ParentID];
                cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Returns the largest IsLevel over the selected zones, or 0 when there are none.
        /// </summary>
        public int GetMaxLevel()
        {
            int maxLevel = 0;

            foreach (var zone in zones.Values)
            {
                int level = IsLevel(zone);
                if (level > maxLevel)
                {
                    maxLevel = level;
                }
            }
            return maxLevel;
        }


        /// <summary>
        /// Decides whether a leaf zone gets a result for one load category. It returns true as soon
        /// as any air-conditioned room in the zone meets the zone's RoomLoadTotalCategory rules. It
        /// returns false for parent zones and when no room matches.
        /// </summary>
        public bool IsLoadZone(Zone zone, Common.LoadTotalInfo loadTotalInfo)
        {
            #region 子ゾーンは計算しない
            if (IsChildren(zone))
            {
                return false;
            }
            #endregion

            // ゾーンに入っている部屋を取得
            foreach (var room in document.Rooms)
            {
                if (room.ZoneID == zone.ID)
                {
                    #region エアコン画外しか計算しない
                    // A null air-conditioning flag counts as false, so the room is skipped.
                    if (!room.C_IsAirCondition.GetValueOrDefault(false))
                    {
                        continue;
                    }
                    #endregion


                    // Inside this switch, continue moves on to the next room. break leaves the
                    // switch and then also moves on, so both reject only the current room.
                    switch (zone.RoomLoadTotalCategory)
                    {
                        #region ゾーン方位、屋上コード別
                        case RoomLoadTotalType.All:
                            if (loadTotalInfo.LoadTotal == LoadTotalType.合計)
                            {
                                return true;
                            }
                            break;

                        case RoomLoadTotalType.外皮_内部外気:
                            // [通過方位]が入っているのは方位集計だけ
                            if (loadTotalInfo.LoadTotal == LoadTotalType.内部_外気)
                            {
                                return true;
                            }

                            #region ここから 外壁設定 壁集計
                            // The directional categories are the enum members from 外皮N to 外皮NNW
                            // inclusive. A room counts for one of them only if both the zone's
                            // OtherTotalDirection check and the document's IsRoomWallDirection
                            // check pass for that direction.
                            if (!(LoadTotalType.外皮N <= loadTotalInfo.LoadTotal && loadTotalInfo.LoadTotal <= LoadTotalType.外皮NNW))
                            {
                                continue;
                            }
                            if (!zone.OtherTotalDirection(loadTotalInfo.Direction))
                            {
                                continue;
                            }
                            //対象方位の内壁もしくは外壁を持ったルームのみ
                            if (!document.IsRoomWallDirection(room.ID, loadTotalInfo.Direction, true))
                            {
                                continue;
                            }
                            return true;
                        #endregion

                        case RoomLoadTotalType.外皮内部_外気:
                            if (loadTotalInfo.LoadTotal == LoadTotalType.外皮_内部)
                            {
                                return true;
                            }
                            if (loadTotalInfo.LoadTotal == LoadTotalType.外気)
                            {
                                return true;
                            }
                            break;

                        // Uses the same directional test as above, but here 内部 and 外気 are the
                        // non-directional categories that are accepted.
                        case RoomLoadTotalType.外皮_内部_外気:
                            if (loadTotalInfo.LoadTotal == LoadTotalType.内部)
                            {
                                return true;
                            }
                            if (loadTotalInfo.LoadTotal == LoadTotalType.外気)
                            {
                                return true;
                            }
                            // [通過方位]が入っているのは方位集計だけ
                            if (!(LoadTotalType.外皮N <= loadTotalInfo.LoadTotal && loadTotalInfo.LoadTotal <= LoadTotalType.外皮NNW))
                            {
                                continue;
                            }
                            if (!zone.OtherTotalDirection(loadTotalInfo.Direction))
                            {
                                continue;
                            }
                            //対象方位の内壁もしくは外壁を持ったルームのみ
                            if (!document.IsRoomWallDirection(room.ID, loadTotalInfo.Direction, true))
                            {
                                continue;
                            }
                            return true;

                            #endregion

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ゾーンの負荷履歴取得
        /// </summary>
        /// <param name="zone">ゾーン情報</param>
        /// <returns>ゾーンの負荷履歴</returns>
        public List<Common.LoadTotalInfo> GetLoadZones(Zone zone)
        {
            List<Common.LoadTotalInfo> zones = new List<Common.LoadTotalInfo>();

            // Keeps each category that IsLoadZone accepts, in the order Constant.LoadTotals yields
            // them. A parent zone always gets an empty list.
            foreach (var ltInfo in Common.Constant.LoadTotals.Values)
            {
                if (IsLoadZone(zone, ltInfo))
                {
                    zones.Add(ltInfo);
                }
            }
            return zones;
        }
        #endregion

    }
}
