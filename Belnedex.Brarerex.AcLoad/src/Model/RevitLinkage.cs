/*
 * Converts a surface-model document, read as JSON, into a load-calculation AlmDocument holding
 * structures, structure materials, rooms and room structures. ConvertSurface first walks every
 * surface and its openings, and AddStructure registers at most one structure per pair of
 * construction Id and component type. It then walks the spaces, building each Room and its
 * RoomStructure rows. The structureIDs map, filled in the first pass, is how the second pass finds
 * structures, so structures must be built before rooms. Materials that carry a master number are
 * matched against master data from BindManager, and the source values are used when no match is
 * found.
 */
namespace Belnedex.Brarerex.AcLoad.Model
{
    using Belnedex.CommonEntity;
    using Belnedex.CommonEntity.Building;
    using Belnedex.Brarerex.AcLoad.Presentation;
    using Belnedex.Brarerex.AcLoad.Presentation.Content;
    using Belnedex.Brarerex.AcLoad6.Model;
    using Belnedex.Brarerex.AcLoad6.Model.Entity;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// Holds the loaded source document, the target document being built and the running ID and
    /// view-order counters, so one instance carries state across ConvertSurface and its helper
    /// methods.
    /// </summary>
    public class RevitLinkage
    {
        /// <summary>
        /// Revit-CAD 変換後のデータ
        /// </summary>
        private AlriDex.SurfaceModel.Document SurfaceDoc { get; set; }

        /// <summary>
        /// 負荷計算用データ
        /// </summary>
        private Belnedex.Brarerex.AcLoad6.Model.AlmDocument BrarerexDoc { get; set; }


        /// <summary>
        /// (BindMngerから) マスター情報参照用
        /// </summary>
        private BindManager BM { get; set; } = BindManager.Get("");

        // 負荷計算データ内での構造体、RoomのID
        private int structureID;
        /// <summary>
        /// Last issued room ID. GetRoom pre-increments it, so rooms are numbered from 1, and
        /// structureID above is used the same way for structures.
        /// </summary>
        private int roomID;

        // 負荷計算データ内での構造体、RoomのViewOrder
        private int structureViewOrder;
        /// <summary>
        /// Reset to 0 for each structure in AddStructure, so material view orders restart per
        /// structure as 0, 1, 2 and so on.
        /// </summary>
        private int materialViewOrder;
        /// <summary>
        /// Post-incremented in GetRoom, so the first room gets view order 0 while its ID is 1.
        /// </summary>
        private int roomViewOrder;

        /// <summary>
        /// 構造体管理用
        /// </summary>
        /// <remarks>
        /// Key: CAD支援ツール内での構造体ID、 Value: 負荷計算データ内でのID
        /// </remarks>
        private Dictionary<Tuple<string, ComponentTypes>, int> structureIDs
            = new Dictionary<Tuple<string, ComponentTypes>, int>();
        /// <summary>
        /// 室使用管理用
        /// </summary>
        /// <remarks>
        /// Key: CAD支援ツール内での室ID、 Value: 負荷計算データ内でのID
        /// </remarks>
        private Dictionary<string, int> roomIDs = new Dictionary<string, int>();

        // Constructor
        public RevitLinkage()
        {
            // The constructor always loads the source document from this fixed path; nothing is
            // passed in.
            string fname = @"C:\BRAREREX 負荷計算 .net\BRAREREX_ACLoadCalc_dotNET\Revit\Dev\Dev1\DebugDriverAndTest\Belnedex.ModelAnalyzeTests\ModelData\NewSFR_sample101.json";

            // Any exception here, such as a missing file or unreadable JSON, is caught and
            // ignored, which leaves SurfaceDoc null so that ConvertSurface returns null.
            try
            {
                using (FileStream fs = new FileStream(fname, FileMode.Open))
                {
                    // The `as` cast below also yields null when the deserialized object is not a
                    // Document.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(AlriDex.SurfaceModel.Document));

                    // A UTF-8 byte order mark is EF BB BF. ReadByte has already moved the position
                    // to 1, so the position is always set again: 3 skips the mark and 0 rereads
                    // from the start. Only the first byte is checked.
                    fs.Position = fs.ReadByte() == 0xef ? 3 : 0;
                    SurfaceDoc = serializer.ReadObject(fs) as AlriDex.SurfaceModel.Document;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// CAD支援ツールのデータから負荷計算データへのコンバート処理
        /// </summary>
        public Belnedex.Brarerex.AcLoad6.Model.AlmDocument ConvertSurface()
        {
            // A null result means no source document could be loaded.
            if (SurfaceDoc == null)
            {
                return null;
            }

            // CAD支援ツール(THERMOGUI)内でエクスポートされたデータの 定数、定数詳細、闇体入力データ情報を抽出し、利用者が現在有している負荷計算システム情報とマッチングする
            // 材料、ガラス、ブラインドは全て標準値で対応するように実装

            // 負荷計算用データ情報初期化
            BrarerexDoc = new Belnedex.Brarerex.AcLoad6.Model.AlmDocument();
            BrarerexDoc.InitializeZones();

            // 構造体ID
            structureID = 0;
            structureViewOrder = 0;
            // Clearing the map and resetting the counters makes the first new structure get ID 1
            // and view order 0.
            structureIDs.Clear();

            // 定数、定数詳細、構造体抽出
            foreach (var wall in SurfaceDoc.AllSurfaces)
            {
                // Undefined surfaces are skipped entirely, so their openings add no structures
                // either.
                if (wall.ComponentType == ComponentTypes.Undefined)
                {
                    continue;
                }

                // 窓やガラス戸(内部に開口が生成されている場合)
                foreach (var opening in wall.Openings)
                {
                    // 開口に設定されている定数IDから定数詳細取得
                    var construction = SurfaceDoc.Constructions.FirstOrDefault(x => x.Id == opening.WindowTypeIdRef);
                    if (construction != null)
                    {
                        // 構造体の種類から構造体詳細取得
                        var compoType = opening.IsGlass ? ComponentTypes.Window : opening.ComponentType;
                        // List.Find returns the first matching detail item, or null when the
                        // construction has none for this type.
                        var detailItem = construction.DetailItems.Find(x => x.ComponentType == compoType);
                        if (detailItem != null)
                        {
                            // 定数から構造体情報を作成
                            AddStructure(construction, detailItem);
                        }
                    }
                }

                // 閉曲線要素の構造体情報
                {
                    // 壁対象からも定数取得
                    var construction = SurfaceDoc.Constructions.FirstOrDefault(x => x.Id == wall.ConstructionIdRef);
                    // The wall's own construction is handled after its openings. For example, a
                    // wall with one new window gives the window structure ID 1 and the wall ID 2.
                    if (construction != null)
                    {
                        // 構造体の種類から構造体詳細取得
                        var detailItem = construction.DetailItems.Find(x => x.ComponentType == wall.ComponentType);
                        if (detailItem != null)
                        {
                            // 定数から構造体情報を作成
                            AddStructure(construction, detailItem);
                        }
                    }
                }
            }

            // 室情報抽出
            roomID = 0;
            roomViewOrder = 0;
            // Rooms are built only after all structures exist, because GetRoomStructures links a
            // surface only when its key is already in structureIDs.
            foreach (var space in SurfaceDoc.Spaces)
            {
                var details = GetRoom(space);
                if (details != null)
                {
                    BrarerexDoc.Rooms.Add(details);

                    // 室使用取得
                    var roomStructures = GetRoomStructures(details.ID, space);

                    // Each room's structures carry the ID that GetRoom just assigned, and rooms
                    // and their structures are appended in space order.
                    BrarerexDoc.RoomStructures.AddRange(roomStructures);
                }
            }

            return BrarerexDoc;
        }

        /// <summary>
        /// Registers the structure for one construction/type pair plus its materials. A repeated
        /// key returns early, so each pair yields one structure however many surfaces use it.
        /// </summary>
        private void AddStructure(AlriDex.SurfaceModel.Construction construction, AlriDex.SurfaceModel.StructureDetailItem detailItem)
        {
            // 構造体詳細取得
            Tuple<string, ComponentTypes> key = new Tuple<string, ComponentTypes>(construction.Id, detailItem.ComponentType);

            // The key uses detailItem.ComponentType, which the callers matched to the wall type or
            // to Window for glass openings.
            if (this.structureIDs.ContainsKey(key))
            {
                return;
            }

            // 構造体取得
            var structure = this.GetStructureInfo(construction, detailItem);

            // A rejected structure leaves no key, so later surfaces with the same pair call
            // GetStructureInfo again. A rejection inside GetStructureInfo after its ID step still
            // uses up an ID and a view order, so structure IDs can skip numbers.
            if (structure == null)
            {
                return;
            }

            // 取得した定数情報を構造体リストに登録
            BrarerexDoc.Structures.Add(structure);

            //s_at_acl構造体登録
            structureIDs.Add(key, structure.ID);

            // Only plain windows stop here. Slope constructions become WindowRoof and still get
            // material rows.
            if (structure.StructureKind == ComponentTypes.Window)
            {
                return;
            }

            // 構造体詳細に登録されている材料情報取得
            if (detailItem.Materials == null)
            {
                return;
            }

            // 取得した材料情報を構造体材料リストに登録
            this.materialViewOrder = 0;
            // Each material row links back through structure.ID, and its view order counts from
            // the reset just above.
            foreach (var item in detailItem.Materials)
            {
                var material = this.GetStructureMaterialInfo(structure.ID, item);
                if (material != null)
                {
                    BrarerexDoc.StructureMaterials.Add(material);
                }
            }

        }

        /// <summary>
        /// 定数から構造体情報取得処理
        /// </summary>
        /// <param name="construction">定数情報</param>
        /// <returns>構造体情報</returns>
        private StructureInfo GetStructureInfo(AlriDex.SurfaceModel.Construction construction, AlriDex.SurfaceModel.StructureDetailItem structureDetailItem)
        {
            // ガラス比 標準値設定
            decimal glassRate = 1;

            // Undefined is rejected before any ID or view order is used.
            if (structureDetailItem.ComponentType == ComponentTypes.Undefined)
            {
                return null;
            }

            //上記条件に引っかからない場合 構造体作成
            var result = new StructureInfo();

            // IDをセット
            result.RevitID = construction.RevitID;
            result.RevitUID = construction.RevitUID;
            // Pre-increment for the ID, post-increment for the view order: the first structure
            // gets ID 1 and view order 0.
            result.ID = ++structureID;
            result.ViewOrder = this.structureViewOrder++;

            // 構造体名をセット
            result.Name = structureDetailItem.BrarerexName;

            // 太陽輻射熱利用対応対応 standard値セット
            result.GlassID = "-1";
            // These defaults stand for every kind. Only the Window case overwrites the glass ID,
            // glass name, shading coefficient and K values below.
            result.GlassType = GlassType.NormalGlass;
            result.BlindType = BlindType.NothingBlind;
            result.NetGlassRate = glassRate;
            result.DefaultWindowRoofID = 0;
            result.ETDWallType = ETDWallType.NoETDWall;
            result.SummerGlassKType = BlindExistType.NoBlind;
            result.WinterGlassKType = BlindExistType.NoBlind;
            result.DirectInputK = false;
            result.PictureOrientation = OrientationType.None;

            // 窓情報の場合
            AlriDex.SurfaceModel.OrgWindowType opening;
            switch (structureDetailItem.ComponentType)
            {
                case ComponentTypes.Window:
                    // The window type is found by the construction's own Id, so a construction and
                    // its window type must share an Id; with no match the structure is rejected.
                    opening = SurfaceDoc.OrgWindowTypes.FirstOrDefault(item => item.Id == construction.Id);
                    if (opening == null)
                    {
                        return null;
                    }

                    // 構造体の種類をセット（窓）
                    result.StructureKind = ComponentTypes.Window;

                    // ガラス情報をセット
                    result.GlassID = "0";
                    result.GlassName = opening.GlassName;
                    // The heat-gain coefficient is rounded to 2 places away from zero, so 0.625
                    // becomes 0.63. Both summer and winter K come from the same U value rounded to
                    // 1 place, so 2.35 becomes 2.4.
                    result.BlindSCAsOpen = (decimal)(Math.Round(opening.SolarHeatGainCoeff, 2, MidpointRounding.AwayFromZero));
                    result.SummerK = (decimal)(Math.Round(opening.UValue, 1, MidpointRounding.AwayFromZero));
                    result.WinterK = (decimal)(Math.Round(opening.UValue, 1, MidpointRounding.AwayFromZero));
                    result.Note = opening.GlassName;

                    break;

                // A slope is accepted only when a window type shares the construction's Id. It
                // becomes WindowRoof and keeps the default glass values.
                case ComponentTypes.Slope:
                    if (SurfaceDoc.OrgWindowTypes.FirstOrDefault(item => item.Id == construction.Id) == null)
                    {
                        return null;
                    }

                    // 構造体の種類をセット（窓屋根）
                    result.StructureKind = ComponentTypes.WindowRoof;

                    break;

                default:

                    // Every other type needs a matching original construction, or it is rejected.
                    if (!SurfaceDoc.OrgConstructions.Any(item => item.Id == construction.Id))
                    {
                        return null;
                    }

                    // オリジナル定数に設定されている場合
                    // 構造体の種類をセット（窓以外）
                    if (!Enum.IsDefined(typeof(ComponentTypes), (int)structureDetailItem.ComponentType))
                    {
                        // IsDefined checks the integer value against the enum's members, so a
                        // value that names no member becomes OriginalWall.
                        result.StructureKind = ComponentTypes.OriginalWall;
                    }
                    else
                    {
                        result.StructureKind = structureDetailItem.ComponentType;
                    }

                    // OriginalWall, WindowRoof and Undergroundfloor keep orientation None, and
                    // every other type gets NothingSeleted.
                    switch (structureDetailItem.ComponentType)
                    {
                        case ComponentTypes.OriginalWall:
                        case ComponentTypes.WindowRoof:
                        case ComponentTypes.Undergroundfloor:
                            break;
                        default:
                            result.PictureOrientation = OrientationType.NothingSeleted;
                            break;
                    }

                    break;
            }

            return result;
        }

        /// <summary>
        /// 構造体詳細から構造体材料情報取得取得処理
        /// </summary>
        /// <param name="wallID">構造体情報ID</param>
        /// <param name="material">構造体詳細情報</param>
        /// <returns>構造体材料情報</returns>
        private StructureMaterial GetStructureMaterialInfo(int wallID, AlriDex.SurfaceModel.Material material)
        {
            // 材料ID取得
            Belnedex.Brarerex.AcLoad6.Model.Entity.Material material2 = null;
            // The master table is searched only when a master number is present. With no number or
            // no match, the source material's own values are used below.
            if (material.MasterMaterialNo.HasValue)
            {
                material2 = this.BM.MasterData.Materials.Find(x => x.ID == material.MasterMaterialNo.Value);
            }

            // 構造体材料情報作成
            var result = new StructureMaterial();
            result.WallID = wallID;
            // Post-increment, so a structure's materials get view orders 0, 1, 2 in source order.
            result.ViewOrder = this.materialViewOrder++;

            if (material2 == null)
            {
                // 材料ID取得できなかった場合
                result.Name = material.Name;
                result.MaterialID = 0;
                result.IsSoil = false;

                // The source thickness [m] is turned into millimetres, as materials hold it, and
                // rounded to 1 place, e.g. 0.125 becomes 125.
                result.Thickness = (decimal)(Math.Round(material.Thickness * 1000, 1, MidpointRounding.AwayFromZero));
                if (material.Conductivity.HasValue)
                {
                    result.Lambda = (decimal)(Math.Round(material.Conductivity.Value, 3, MidpointRounding.AwayFromZero));
                }

                // Gamma is set only when a conductivity exists and is non-zero. For example, 125
                // mm with lambda 0.05 gives 0.125 / 0.05 = 2.5, and otherwise Gamma stays unset.
                if (result.Lambda.HasValue)
                {
                    if (result.Lambda.Value != 0)
                    {
                        // 物体の厚さをしきい値[m]にて表現した値÷物体の熱伝導率の値=物体の断熱指標(γ値[m2・K/W])
                        result.Gamma = Math.Round((result.Thickness.Value / 1000) / (result.Lambda.Value), 3, MidpointRounding.AwayFromZero);
                    }
                }

                result.Note = material.Name;
            }
            else
            {
                // 材料ID取得できた場合
                result.Name = material2.Name;
                result.MaterialID = material2.ID;
                result.IsSoil = material2.IsSoil;

                // A master gamma is used as it is, and then thickness and lambda are left unset.
                if (material2.Gamma.HasValue)
                {
                    result.Gamma = material2.Gamma;
                }
                else
                {
                    // Without a master gamma, the source thickness is combined with the master
                    // lambda, using the same millimetre conversion and formula as the branch
                    // above.
                    result.Thickness = (decimal)(Math.Round(material.Thickness * 1000, 1, MidpointRounding.AwayFromZero));
                    result.Lambda = material2.Lambda;
                    if (result.Lambda.Value != 0)
                    {
                        // 物体の厚さをしきい値[m]にて表現した値÷物体の熱伝導率の値=物体の断熱指標(γ値[m2・K/W])
                        result.Gamma = Math.Round((result.Thickness.Value / 1000) / (result.Lambda.Value), 3, MidpointRounding.AwayFromZero);
                    }
                }

                result.FileName = material2.FileName;
                result.Note = material2.Note;
            }

            return result;
        }

        /// <summary>
        /// 室情報取得処理
        /// </summary>
        /// <param name="space">室情報</param>
        /// <returns></returns>
        private Room GetRoom(AlriDex.SurfaceModel.Space space)
        {
            //室情報作成
            var result = new Room();
            result.C_IsAirCondition = true;
            // Pre-increment gives the first room ID 1.
            result.ID = ++roomID;

            // Spaces with no CAD object id are not registered, so their room structures get no
            // direction later. If a CAD id repeats, the first room's ID is kept.
            if (space.CadObjectId != null)
            {
                if (!this.roomIDs.ContainsKey(space.CadObjectId))
                {
                    this.roomIDs.Add(space.CadObjectId, result.ID);
                }
            }

            // ViewOrder
            result.ViewOrder = roomViewOrder++;

            // 室番・室名をセット
            result.Number = space.Number;
            result.Name = space.Name;

            // 階高をセット
            result.FloorHeight = space.FloorHeight;

            // The floor name is set only when the space's storey reference matches a storey.
            var storey = SurfaceDoc.BuildingStoreys.FirstOrDefault(item => item.Id == space.BuildingStoreyIdRef);
            if (storey != null)
            {
                result.FloorName = storey.Name;
            }

            //面積をセット
            result.AreaExpression = space.Area.ToString();
            // AreaExpression keeps the unrounded value as text, while Area is rounded to 1 place,
            // so 24.56 becomes 24.6.
            result.Area = (decimal)Math.Round(space.Area, 1, MidpointRounding.AwayFromZero);

            //天井高をセット
            result.CeilingHeight = (decimal)(Math.Round(space.CeilingHeight, 2, MidpointRounding.AwayFromZero));

            //容積をセット
            result.Volume = (decimal)(Math.Round(space.Volume, 1, MidpointRounding.AwayFromZero));

            // 室数はCAD支援ツールでは"1"とする
            result.RoomCount = 1;
            result.ZoneID = 2;

            return result;
        }

        /// <summary>
        /// Builds a room's structure rows and orders them: perimeter windows, ceiling windows,
        /// other perimeter walls, ceiling roofs, perimeter window roofs, remaining ceiling items,
        /// then all floor items. Each filter group splits its list without overlap, so every row
        /// built appears exactly once.
        /// </summary>
        private List<RoomStructure> GetRoomStructures(int roomID, AlriDex.SurfaceModel.Space space)
        {
            var result = new List<RoomStructure>();
            var structures = new List<RoomStructure>();

            // 周壁要素
            foreach (var segment in space.PelimeterSegments)
            {
                // Rows from all perimeter segments are gathered into one list before the type
                // filters are applied.
                structures.AddRange(GetRoomStructures(roomID, segment.SurfaceIds));
            }

            // 天井要素、床要素
            var upperStructures = GetRoomStructures(roomID, space.UpperSurfaceIds);
            var lowerStructures = GetRoomStructures(roomID, space.LowerSurfaceIds);

            // 窓のみ
            foreach (var item in structures.FindAll(x => x.StructureType == ComponentTypes.Window))
            {
                result.Add(item);
            }

            // 天井要素の窓のみ
            foreach (var item in upperStructures.FindAll(x => x.StructureType == ComponentTypes.Window))
            {
                result.Add(item);
            }

            // その他の壁
            foreach (var item in structures.FindAll(x => x.StructureType != ComponentTypes.Window && x.StructureType != ComponentTypes.WindowRoof))
            {
                result.Add(item);
            }

            // 天井要素 外部屋根
            foreach (var item in upperStructures.FindAll(x => x.StructureType == ComponentTypes.Roof))
            {
                result.Add(item);
            }

            // 周壁要素の窓屋根
            foreach (var item in structures.FindAll(x => x.StructureType == ComponentTypes.WindowRoof))
            {
                result.Add(item);
            }

            // その他の天井要素
            foreach (var item in upperStructures.FindAll(x => x.StructureType != ComponentTypes.Window && x.StructureType != ComponentTypes.Roof))
            {
                result.Add(item);
            }

            // 床要素
            foreach (var item in lowerStructures)
            {
                result.Add(item);
            }

            // 表示順をセット
            int viewOrder = 0;
            // View orders are renumbered 0 to n-1 over the final order, replacing any value the
            // rows had.
            foreach (var item in result)
            {
                item.ViewOrder = viewOrder++;
            }

            return result;
        }

        /// <summary>
        /// Turns surface IDs into room-structure rows. Each host surface row is followed by one row
        /// per accepted opening. A null list gives an empty result.
        /// </summary>
        List<RoomStructure> GetRoomStructures(int roomID, List<string> surfaceIds)
        {
            var structures = new List<RoomStructure>();

            if (surfaceIds == null)
            {
                return structures;
            }

            foreach (var surfaceId in surfaceIds)
            {
                // IDs with no matching surface are skipped without error.
                var surface = SurfaceDoc.AllSurfaces.FirstOrDefault(item => item.Id == surfaceId);
                if (surface == null)
                {
                    continue;
                }

                // The surface is linked only when a structure was registered under its
                // construction and type in ConvertSurface, and otherwise it is skipped.
                Tuple<string, ComponentTypes> key = new Tuple<string, ComponentTypes>(surface.ConstructionIdRef, surface.ComponentType);
                if (!this.structureIDs.ContainsKey(key))
                {
                    continue;
                }

                // 構造体使用
                var structure = BrarerexDoc.ReadStructure(this.structureIDs[key]);
                if (structure == null)
                {
                    continue;
                }

                // 室使用
                var element = new RoomStructure();
                element.RoomID = roomID;
                element.IsEnabled = true;

                // 方位
                if (roomIDs.ContainsValue(roomID))
                {
                    // The room's space is found by reverse lookup from the room ID to the CAD id
                    // and then to the space. The direction is computed only when that space is
                    // found.
                    var keyValue = roomIDs.First(x => x.Value == roomID);
                    string spaceCadObjID = keyValue.Key;
                    var space = SurfaceDoc.Spaces.FirstOrDefault(x => x.CadObjectId == spaceCadObjID);
                    if (space != null)
                    {
                        var direction = AlriDex.SurfaceModel.Document.GetSurfaceDirection(this.SurfaceDoc, space, surface);
                        element.Direction = direction;
                    }
                }

                // 構造体情報
                element.StructureID = structure.ID;
                element.StructureType = structure.StructureKind;

                // For regular rectangles, width and height are rounded to 2 places and their
                // product to 1 place. For example, 3.456 by 2.104 becomes 3.46 by 2.10, giving
                // 7.266 and then 7.3. Other shapes use the surface area rounded to 1 place.
                if (surface.PolyLoop.IsRegularRectangle())
                {
                    //　幅をセット
                    element.Width = (decimal)(Math.Round(surface.Width, 2, MidpointRounding.AwayFromZero));
                    //　高さをセット
                    element.Height = (decimal)(Math.Round(surface.Height, 2, MidpointRounding.AwayFromZero));

                    element.Area = (Math.Round((element.Width.Value * element.Height.Value), 1, MidpointRounding.AwayFromZero));
                }
                else
                {
                    // 面積をセット
                    element.Area = (decimal)(Math.Round(surface.Area, 1, MidpointRounding.AwayFromZero));
                }

                // ガラス面積
                element.GlassArea = 0;
                // Total starts as the full area and is reduced below by each opening's area.
                element.Total = element.Area;
                element.WindowRoofID = 0;

                // 名称
                element.Note = surface.Name;

                // The host row is added before its openings, so each wall is directly followed by
                // the openings it holds.
                structures.Add(element);

                // 窓面積
                foreach (var opening in surface.Openings)
                {
                    Tuple<string, ComponentTypes> opkey;
                    // This uses the same key rule as the opening pass in ConvertSurface: glass
                    // counts as Window, and anything else uses its own type.
                    if (opening.IsGlass)
                    {
                        opkey = new Tuple<string, ComponentTypes>(opening.WindowTypeIdRef, ComponentTypes.Window);
                    }
                    else
                    {
                        opkey = new Tuple<string, ComponentTypes>(opening.WindowTypeIdRef, opening.ComponentType);
                    }

                    // Openings without a ConstructionExId are skipped even when a structure exists
                    // for their key.
                    if (opening.ConstructionExId == null)
                    {
                        continue;
                    }

                    if (!this.structureIDs.ContainsKey(opkey))
                    {
                        continue;
                    }

                    // 開口が窓の場合
                    var opStructure = BrarerexDoc.ReadStructure(this.structureIDs[opkey]);
                    if (opStructure == null)
                    {
                        continue;
                    }

                    var openingElement = new RoomStructure();
                    openingElement.RoomID = roomID;
                    openingElement.IsEnabled = true;

                    // Openings take the direction of their host surface and compute none of their
                    // own.
                    openingElement.Direction = element.Direction;

                    // 構造体情報
                    openingElement.StructureID = opStructure.ID;

                    // 構造体の種類
                    openingElement.StructureType = opStructure.StructureKind;

                    if (opening.PolyLoop.IsRegularRectangle())
                    {
                        // 幅をセット
                        openingElement.Width = (decimal)(Math.Round(opening.Width, 2, MidpointRounding.AwayFromZero));
                        // 高さをセット
                        openingElement.Height = (decimal)(Math.Round(opening.Height, 2, MidpointRounding.AwayFromZero));

                        // 面積をセット
                        openingElement.Area = (Math.Round(openingElement.Width.Value * openingElement.Height.Value, 1, MidpointRounding.AwayFromZero));
                    }
                    else
                    {
                        openingElement.Area = (decimal)(Math.Round(opening.Area, 1, MidpointRounding.AwayFromZero));
                    }

                    // ガラス面積
                    openingElement.GlassArea = 0;
                    openingElement.Total = openingElement.Area;

                    //窓・ドア透明部
                    openingElement.WindowRoofID = 0;

                    // 名称
                    openingElement.Note = opening.Name;

                    // The host accumulates opening areas, and its Total is its area minus their
                    // sum. For example, a 12.0 wall with windows of 1.8 and 2.4 gets GlassArea 4.2
                    // and Total 7.8.
                    structures.Add(openingElement);

                    // 構造体のガラス面積
                    element.GlassArea += openingElement.Area;

                    // 構造体の面積
                    element.Total = element.Area - element.GlassArea;
                }
            }

            return structures;
        }
    }
}
