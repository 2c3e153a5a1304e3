using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>ルートエンティティ</summary>
    /// <typeparam name="TInformation">建物情報関連情報を扱うエンティティ</typeparam>
    /// <typeparam name="TBuildingInfo">建物情報を扱うエンティティ</typeparam>
    /// <typeparam name="TFloor">各フロアの情報を扱うエンティティ</typeparam>
    /// <typeparam name="TFloorCollection">各フロアの情報を扱うコレクション</typeparam>
    /// <typeparam name="TFloorContainer">各フロアの情報を扱うコンテナ</typeparam>
    /// <typeparam name="TRoom">任意のゾーンリソースを扱うエンティティ</typeparam>
    /// <typeparam name="TRoomCollection">任意のゾーンリソースを扱うコレクション</typeparam>
    /// <typeparam name="TRoomContainer">任意のゾーンリソースを扱うコンテナ</typeparam>
    /// <typeparam name="TGlass">窓リソースを扱うエンティティ</typeparam>
    /// <typeparam name="TGlassCollection">窓を扱うコレクション</typeparam>
    /// <typeparam name="TGlassContainer">窓を扱うコンテナ</typeparam>
    /// <typeparam name="TWallMaterial">外壁リソースを扱うエンティティ</typeparam>
    /// <typeparam name="TWallMaterialCollection">外壁を扱うコレクション</typeparam>
    /// <typeparam name="TWallMaterialContainer">外壁を扱うコンテナ</typeparam>
    /// <typeparam name="TGlassRoof">天窓リソースを扱うエンティティ</typeparam>
    /// <typeparam name="TGlassRoofCollection">天窓リソースを扱うコレクション</typeparam>
    /// <typeparam name="TGlassRoofContainer">天窓リソースを扱うコンテナ</typeparam>
    /// <typeparam name="TWall">壁リソースを扱うエンティティ</typeparam>
    /// <typeparam name="TWallCollection">壁を扱うコレクション</typeparam>
    /// <typeparam name="TWallContainer">壁を扱うコンテナ</typeparam>
    /// <typeparam name="TWallStructure">壁仕様リソースを扱うエンティティ</typeparam>
    /// <typeparam name="TWallStructureCollection">壁仕様を扱うコレクション</typeparam>
    /// <typeparam name="TWallStructureContainer">壁仕様を扱うコンテナ</typeparam>
    [DataContract]
    public class RootEntity
        <TInformation, TBuildingInfo, TFloor, TFloorCollection, TFloorContainer, TRoom, TRoomCollection, TRoomContainer, TGlass, TGlassCollection, TGlassContainer,
        TWallMaterial, TWallMaterialCollection, TWallMaterialContainer, TGlassRoof, TGlassRoofCollection, TGlassRoofContainer,
        TWall, TWallCollection, TWallContainer, TWallStructure, TWallStructureCollection, TWallStructureContainer>
        : EntityUidBase

        where TInformation : EntityBase, IInformationEntity, new()
        where TBuildingInfo : EntityBase, IBuildingInfoEntity, new()

        where TFloor : EntityBase, IEntityUid, IFloorEntity
        where TFloorCollection : ICollection<TFloor>, new()
        where TFloorContainer : EntityContainer<TFloorCollection, TFloor>, new()


        where TRoom : EntityBase, IEntityUid, IRoomEntity
        where TRoomCollection : ICollection<TRoom>, new()
        where TRoomContainer : EntityContainer<TRoomCollection, TRoom>, new()

        where TGlass : EntityBase, IEntityUid, IGlassEntity
        where TGlassCollection : ICollection<TGlass>, new()
        where TGlassContainer : EntityContainer<TGlassCollection, TGlass>, new()

        where TWallMaterial : EntityBase, IEntityUid, IWallMaterialEntity
        where TWallMaterialCollection : ICollection<TWallMaterial>, new()
        where TWallMaterialContainer : EntityContainer<TWallMaterialCollection, TWallMaterial>, new()

        where TGlassRoof : EntityBase, IEntityUid, IGlassRoofEntity
        where TGlassRoofCollection : ICollection<TGlassRoof>, new()
        where TGlassRoofContainer : EntityContainer<TGlassRoofCollection, TGlassRoof>, new()

        where TWall : EntityBase, IEntityUid, IWallEntity
        where TWallCollection : ICollection<TWall>, new()
        where TWallContainer : EntityContainer<TWallCollection, TWall>, new()

        where TWallStructure : EntityBase, IEntityUid, IWallStructureEntity
        where TWallStructureCollection : ICollection<TWallStructure>, new()
        where TWallStructureContainer : EntityContainer<TWallStructureCollection, TWallStructure>, new()
    {
        #region プロパティ

        /// <summary>建物情報関連を扱うエンティティ</summary>
        [DataMember]
        public virtual TInformation Information { get; set; }

        /// <summary>建物情報を扱うエンティティ</summary>
        [DataMember]
        public virtual TBuildingInfo BuildingInfo { get; set; }

        /// <summary>各フロアの情報を扱うコレクション</summary>
        [DataMember]
        public virtual TFloorContainer FloorContainer { get; set; }

        /// <summary>任意ゾーン情報を扱うコレクション</summary>
        [DataMember]
        public virtual TRoomContainer RoomContainer { get; set; }

        /// <summary>窓情報を扱うコレクション</summary>
        [DataMember]
        public virtual TGlassContainer GlassContainer { get; set; }

        /// <summary>外壁情報を扱うコレクション</summary>
        [DataMember]
        public virtual TWallMaterialContainer WallMaterialContainer { get; set; }

        /// <summary>天窓情報を扱うコレクション</summary>
        [DataMember]
        public virtual TGlassRoofContainer GlassRoofContainer { get; set; }

        /// <summary>壁情報を扱うコレクション</summary>
        [DataMember]
        public virtual TWallContainer WallContainer { get; set; }

        /// <summary>壁仕様情報を扱うコレクション</summary>
        [DataMember]
        public virtual TWallStructureContainer WallStructureContainer { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>新規作成</summary>
        public RootEntity()
        { }

        #endregion
    }
}
