/*
 * Maps a resource base name and key to a localized string from an assembly's embedded resources,
 * and falls back to the caller's default text. GetString asks GetManager for a ResourceManager,
 * which is built once per assembly and resource name and kept in a shared, locked cache, then
 * reads the key in the given culture or else the current UI culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace C1.WPF.Localization
{
    /// <summary>
    /// Looks up the UI strings of the controls in the string resources embedded in their
    /// assembly. A resource set is found by its base name ("C1.Silverlight" matches
    /// "….C1.Silverlight.resources"); a missing set or key gives the default text.
    /// </summary>
    internal static class C1Localizer
    {
        /// <summary>
        /// Keyed by assembly full name plus resource name; a null value records that no matching
        /// resource exists, so later calls skip the manifest scan.
        /// </summary>
        private static readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        public static string GetString(string resourceName, string key, string defaultValue, CultureInfo culture, Assembly assembly)
        {
            if (assembly == null || string.IsNullOrEmpty(key))
                return defaultValue;
            var manager = GetManager(resourceName, assembly);
            if (manager == null)
                return defaultValue;
            try
            {
                // A key that is absent from the set gives null here, which also falls back to
                // defaultValue.
                return manager.GetString(key, culture ?? CultureInfo.CurrentUICulture) ?? defaultValue;
            }
            catch (MissingManifestResourceException)
            {
                return defaultValue;
            }
        }

        private static ResourceManager GetManager(string resourceName, Assembly assembly)
        {
            var cacheKey = assembly.FullName + "|" + resourceName;
            // The lock makes the lookup and the insertion one step when several threads localize
            // at once.
            lock (_managers)
            {
                ResourceManager manager;
                if (!_managers.TryGetValue(cacheKey, out manager))
                {
                    var suffix = resourceName + ".resources";
                    // Accepts the whole manifest name or a name ending in "." plus the suffix,
                    // ignoring case; e.g. "C1.Silverlight" matches "Ns.C1.Silverlight.resources",
                    // and the manager gets the base name "Ns.C1.Silverlight". When several names
                    // match, the first one listed wins.
                    var resource = assembly.GetManifestResourceNames()
                        .FirstOrDefault(n => n.Equals(suffix, StringComparison.OrdinalIgnoreCase) || n.EndsWith("." + suffix, StringComparison.OrdinalIgnoreCase));
                    if (resource != null)
                        manager = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
                    _managers[cacheKey] = manager;
                }
                return manager;
            }
        }
    }
}
