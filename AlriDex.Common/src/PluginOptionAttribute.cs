/*
 * Holds the result codes that plugin hooks return, and an attribute carrying the same name, order,
 * description and ignore settings as PluginBase, with the same defaults.
 */
using System;

namespace AlriDex.Common
{
    public enum PluginResult
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public class PluginOptionAttribute : Attribute
    {
        public PluginOptionAttribute(string name = null, int executionOrder = 5000, string description = null, bool isIgnore = false)
        {
            Name = name;
            ExecutionOrder = executionOrder;
            Description = description;
            IsIgnore = isIgnore;
        }

        /// <summary>
        /// Sets only the order; name and description stay null and the ignore flag stays false.
        /// </summary>
        public PluginOptionAttribute(int executionOrder)
            : this(null, executionOrder, null)
        { }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsIgnore { get; set; } = false;
        public int ExecutionOrder { get; set; } = 5000;

    }
}
