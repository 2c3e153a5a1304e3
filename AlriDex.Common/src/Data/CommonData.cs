/*
 * Defines two JSON data-contract records. CommonData carries a sort order, an id and a private
 * link record. RevitRelationData holds element and document id pairs, an index, an order and an
 * arbitrary object. Both implement IExtensibleDataObject, so members the contract does not declare
 * survive a deserialize and serialize round trip in ExtensionData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace AlriDex.Common.Data
{
    /// <summary>
    /// 共通データクラス
    /// </summary>
    [DataContract]
    public class CommonData : IExtensibleDataObject
    {
        #region Property
        /// <summary>順序</summary>
        [DataMember]
        public int? SortOrder { get; set; }

        /// <summary>グローバルID</summary>
        [DataMember]
        public Guid? Guid { get; set; }
        #endregion

        /// <summary>
        /// Private but marked DataMember, so the serializer still writes and reads it even though
        /// no outside code can reach it through this type.
        /// </summary>
        [DataMember]
        private RevitRelationData RvtData { get; set; }

        #region 暗黙的メンバー

        /// <inheritdoc/>
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
    /// <summary>
    /// Rvt_Obj is typed object, so a data-contract serializer needs its runtime type among the
    /// known types, for example through the knownTypes argument of ReflectionUtility.Serialize.
    /// </summary>
    [DataContract]
    public class RevitRelationData : IExtensibleDataObject
    {
        #region Property

        /// <summary>関連要素情報(主キー)※現状不使用</summary>
        [DataMember]
        public RvtIdContainer Rvt_PrimaryId { get; set; }

        /// <summary>関連要素情報配列(formアクションで接続中の全容貌しか想定されていません<関連のあるForm内要素のみが対象>)</summary>
        [DataMember]
        public List<RvtIdContainer> Rvt_Ids { get; set; }

        /// <summary>配列のインデックス対応のための識別番号</summary>
        [DataMember]
        public int? Rvt_Index { get; set; }

        /// <summary>API対応外設計による順序対応用</summary>
        [DataMember]
        public int? Rvt_Order { get; set; }

        /// <summary>API変換不可能な値を保存可能なオブジェクト</summary>
        [DataMember]
        public object Rvt_Obj { get; set; }

        /// <summary>
        /// Has no DataContract attribute, so the data-contract serializers handle it by its public
        /// read/write members.
        /// </summary>
        public class RvtIdContainer
        {
            public string ElementUid { get; set; }
            public string DocUid { get; set; }
        }

        #endregion

        #region 暗黙的メンバー

        /// <inheritdoc/>
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
