/*
 * Carries a list of entities with an event. The single-entity constructor wraps the entity in a
 * new list, the list constructor keeps the caller's own list object, and the parameterless one
 * leaves EntityList null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.CommonEntity
{
    /// <summary>EntityEventの引数</summary>
    [Serializable]
    public class EntityEventArgs : EventArgs
    {
        #region コンストラクタ

        /// <summary>新規作成</summary>
        public EntityEventArgs()
        { }

        /// <summary>新規作成</summary>
        /// <param name="entity">エンティティ</param>
        public EntityEventArgs(EntityBase entity)
        {
            EntityList = new List<EntityBase>();
            EntityList.Add(entity);
        }

        /// <summary>新規作成</summary>
        /// <param name="entityList">エンティティリスト</param>
        public EntityEventArgs(IList<EntityBase> entityList)
        {
            EntityList = entityList;
        }

        #endregion

        #region プロパティ

        /// <summary>選択エンティティリスト</summary>
        public IList<EntityBase> EntityList { get; set; }

        /// <summary>最初のエンティティ、エンティティリストがnullの場合はnull、　EntityBaseを取得する場合に利用</summary>
        public EntityBase FirstOrDefaultEntity
        {
            get
            {
                // FirstOrDefaultEntity returns null both when EntityList is null and when it is
                // empty.
                if (this.EntityList == null) return null;
                return this.EntityList.FirstOrDefault();
            }
        }

        #endregion
    }
}
