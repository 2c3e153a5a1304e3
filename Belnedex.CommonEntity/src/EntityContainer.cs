/*
 * Wraps a collection of entities so the collection itself carries the EntityBase members and can
 * be serialized, saved and cloned like any other entity; Items starts out empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>エンティティコンテナクラス</summary>
    [Serializable]
    [DataContract]
    public class EntityContainer<TCollection, TItem> : EntityBase where TCollection : ICollection<TItem>, new() where TItem : EntityBase
    {
        #region プロパティ

        /// <summary>コレクション</summary>
        [DataMember]
        public TCollection Items { get; set; } = new TCollection();
        #endregion

        #region コンストラクタ

        /// <summary>新規作成</summary>
        public EntityContainer()
        { }

        #endregion

        #region メソッド

        /// <summary>On Deserializing メソッド</summary>
        /// <param name="context">StreamingContext</param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization runs no constructor or initializer, so Items is recreated here;
            // otherwise JSON without Items would leave it null.
            this.Items = new TCollection();
        }

        #endregion
    }
}
