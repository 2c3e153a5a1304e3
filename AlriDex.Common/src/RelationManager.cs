/*
 * Coordinates relation items under a string id. Each RelationManager registers itself in a shared
 * static dictionary when constructed, and Get looks it up by id. The three update methods run
 * every RelationBase in RelationItemContainer, in list order, against one target. RelationBase
 * supplies mode, name and condition values plus empty virtual hooks that subclasses override. Each
 * item's outcome is returned in a dictionary keyed by the item.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Reflection;

namespace AlriDex.Common
{
    public class RelationBase
    {
        /// <summary>
        /// 連携方式
        /// </summary>
        public RelationMode Mode { get; set; }

        /// <summary>
        /// 同期状態
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// 連携元プロパティ名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 連携先条件
        /// </summary>
        public object UpdateDestinationCondition { get; set; }

        /// <summary>
        /// 連携元条件
        /// </summary>
        public object UpdateSourceCondition { get; set; }

        /// <summary>
        /// Defaults to OneWay, not synced, with an empty name.
        /// </summary>
        public RelationBase(RelationMode mode = RelationMode.OneWay, bool isSynced = false, string name = "")
        {
            Mode = mode;
            IsSynced = isSynced;
            Name = name;
        }

        /// <summary>
        /// Empty hooks: a subclass that does not override one makes that kind of update do nothing
        /// for this item.
        /// </summary>
        public virtual void UpdateDestination(object target)
        {

        }

        public virtual void UpdateSource(object target)
        {

        }

        public virtual void Sync(object target)
        {

        }
    }

    public class RelationManager
    {
        #region Variable

        private static readonly Logging.Microsoft.Extensions.Logging.ILogger logger = CustomLogManager.GetLogger(
              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Public and shared by all instances; when an id is used twice, it maps to the last
        /// manager constructed with it.
        /// </summary>
        public static Dictionary<string, RelationManager> RelationManagers = new Dictionary<string, RelationManager>();
        #endregion Variable

        public string Id { get; protected set; }

        public IList<RelationBase> RelationItemContainer { get; } = new List<RelationBase>();

        public bool IsSaved { get; set; }

        public RelationManager(string id = "")
        {
            Id = id;
            // Registration happens in the constructor, so Get finds a manager as soon as it
            // exists; the default empty id is a key like any other.
            RelationManagers[Id] = this;
        }

        public static RelationManager Get(string id = "")
        {
            if (RelationManagers.ContainsKey(id)) { return RelationManagers[id]; }

            // 未登録はNullが返されます
            return null;
        }


        public Dictionary<object, bool> UpdateDestination(object target, bool onErrorResumeNextItem = false)
        {
            return update(target, onErrorResumeNextItem, updateType.Destination);
        }

        public Dictionary<object, bool> UpdateSource(object target, bool onErrorResumeNextItem = false)
        {
            return update(target, onErrorResumeNextItem, updateType.Source);
        }

        public Dictionary<object, bool> UpdateSync(object target, bool onErrorResumeNextItem = false)
        {
            return update(target, onErrorResumeNextItem, updateType.Sync);
        }

        private Dictionary<object, bool> update(object target, bool onErrorResumeNextItem, updateType type)
        {
            logger.LogInformation(LogUtility.GetStartLog("target:{0} - onErrorResumeNextItem:{1} - updateType:{2}", target, onErrorResumeNextItem, type));
            var result = new Dictionary<object, bool>();
            foreach (var linked in RelationItemContainer)
            {
                // ExceptionUtility.Try runs the hook that matches the update type and yields a
                // boolean, which is stored per item and decides whether the loop continues.
                var b = ExceptionUtility.Try(() =>
                {
                    logger.LogInformation("連携：" + linked.GetType()?.ToString());
                    if (type == updateType.Source) { linked.UpdateSource(target); }
                    else if (type == updateType.Destination) { linked.UpdateDestination(target); }
                    else if (type == updateType.Sync) { linked.Sync(target); }
                });

                // Items are the keys, so a RelationBase added twice keeps only its last outcome.
                result[linked] = b;

                // When an item yields false and onErrorResumeNextItem is false, the loop stops,
                // and later items are neither run nor present in the result; three items with the
                // second returning false give two entries.
                if (!b && !onErrorResumeNextItem) { break; }
            }

            logger.LogInformation(LogUtility.GetEndLog("target:{0} - onErrorResumeNextItem:{1} - updateType:{2}", target, onErrorResumeNextItem, type));
            return result;
        }

        private enum updateType
        {
            Destination,
            Source,
            Sync,
        }
    }
}
