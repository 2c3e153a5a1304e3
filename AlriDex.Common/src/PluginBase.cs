/*
 * Defines the base type every plugin derives from. It carries the name, description, ignore flag,
 * execution order and version, plus virtual hooks for the application, main view and sub view
 * lifecycles. Each hook returns Succeeded unless a subclass overrides it, so a plugin overrides
 * only the events it cares about.
 */
using System;

namespace AlriDex.Common
{
    public class PluginBase
    {
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// A plugin whose constructor leaves this true is dropped during loading and never receives
        /// any hook.
        /// </summary>
        public bool IsIgnore { get; set; } = false;
        /// <summary>
        /// Plugins run in ascending order of this value, so a plugin below the default of 5000 runs
        /// before one that keeps it.
        /// </summary>
        public int ExecutionOrder { get; set; } = 5000;
        public string Version { get; set; }

        #region "Application"

        /// <summary>
        /// Each hook takes the host object and any extra arguments untyped, so an override must
        /// cast them to whatever the host passes.
        /// </summary>
        public virtual PluginResult OnStartup(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnStartuped(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnExit(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }

        #endregion

        #region "MainView"
        public virtual PluginResult OnMainViewClosing(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnMainViewClosed(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnMainViewInit(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnMainViewRibbonCreated(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        #endregion

        #region "SubView"
        public virtual PluginResult OnViewClosing(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnViewClosed(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnViewInit(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }
        public virtual PluginResult OnViewCreating(object application = null, params object[] args)
        {
            return PluginResult.Succeeded;
        }

        #endregion
    }
}
