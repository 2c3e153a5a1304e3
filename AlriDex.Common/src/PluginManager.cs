/*
 * Keeps named registries of plugin instances discovered by reflection in assembly files, and
 * dispatches calls to them. Loading instantiates public concrete classes that derive from
 * PluginBase and stores one instance per type. Each dispatch walks plugins in ascending
 * ExecutionOrder and swallows exceptions, so one failing plugin never stops the rest. Calls by
 * method name route through ExecMethod, which fits the argument count to the target's parameters
 * and raises the executing, executed and exception events around each invocation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AlriDex.Common
{
    public class PluginManager
    {
         /// <summary>
         /// Registers a manager under the empty id as soon as the class is first used, which is
         /// what Current returns.
         /// </summary>
         static PluginManager()
        {
            PluginManagers = new Dictionary<string, PluginManager>();
            var _ = new PluginManager();
        }

        public static Dictionary<string, PluginManager> PluginManagers;
        /// <summary>
        /// Returns null for an id that has never been registered.
        /// </summary>
        public static PluginManager Get(string id = "")
        {
            return PluginManagers.ContainsKey(id) ? (PluginManagers[id]) : null;
        }

        public static PluginManager Current => Get();

        public string Id { get; protected set; }
        public Dictionary<Type, PluginBase> Plugins { get; set; } = new Dictionary<Type, PluginBase>();

        /// <summary>
        /// Registering an id that already exists replaces the earlier manager in the static
        /// registry.
        /// </summary>
        public PluginManager(string id = "")
        {
            Id = id;
            PluginManagers[Id] = this;
        }

        public void LoadPluginAssemblyInDirectory(string path, Type type = null)
        {
            // A missing directory is ignored without error.
            if (!Directory.Exists(path)) return;
            var extensions = new[] { ".dll", ".exe" };
            // Searches subdirectories too; the extension match is case-sensitive, so a file named
            // with ".DLL" is skipped.
            foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).Where(file => extensions.Any(ext => (ext == Path.GetExtension(file)))))
            {
                LoadPluginAssembly(Path.GetFullPath(file), type);
            }
        }

        public void LoadPluginAssembly(string path, Type type = null)
        {
            type = type ?? typeof(PluginBase);
            try
            {
                var asm = Assembly.LoadFile(path);
                if (asm == null) return;
                // Every public concrete class is constructed, even ones that turn out not to be
                // plugins.
                var PluginClasses = asm.GetTypes().Where(t => t.IsClass && t.IsPublic && !t.IsAbstract);
                foreach (var TypePlugin in PluginClasses)
                {
                    try
                    {
                        var constructor = TypePlugin.GetConstructor(Type.EmptyTypes);
                        // Types without a parameterless constructor, or whose instance is not a
                        // PluginBase, yield null and are skipped.
                        var Plugin = constructor?.Invoke(new object[] { }) as PluginBase;
                        if (Plugin != null && !Plugin.IsIgnore)
                            Plugins[TypePlugin] = Plugin;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #region "Common methods"

        public void CallOnStartup(object application = null, params object[] args)
        {
            // Return values are discarded; the result each hook reports does not affect the
            // remaining plugins.
            foreach (var Plugin in Plugins.OrderBy(i => i.Value.ExecutionOrder))
            {
                try
                {
                    Plugin.Value.OnStartup(application, args);
                }
                catch (Exception)
                {

                }
            }
        }

        public void CallOnStartuped(object application = null, params object[] args)
        {
            foreach (var Plugin in Plugins.OrderBy(i => i.Value.ExecutionOrder))
            {
                try
                {
                    Plugin.Value.OnStartuped(application, args);
                }
                catch (Exception)
                {

                }
            }
        }

        public void CallOnExit(object application = null, params object[] args)
        {
            foreach (var Plugin in Plugins.OrderBy(i => i.Value.ExecutionOrder))
            {
                try
                {
                    Plugin.Value.OnExit(application, args);
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        #region "Method calling"

        public delegate void OnMethodExecutingEventHandler(object sender, CancelEventArgs e, object[] args = null);
        public delegate void OnMethodExecutedEventHandler(object sender, object result, object[] args = null);
        public delegate void OnMethodThrowExceptionEventHandler(object sender, Exception ex, object[] args = null);

        public event OnMethodExecutingEventHandler OnMethodExecuting;
        public event OnMethodExecutedEventHandler OnMethodExecuted;
        public event OnMethodThrowExceptionEventHandler OnMethodThrowException;

        /// <summary>
        /// Sends the named call to every plugin in order; plugins lacking a matching method are
        /// skipped because ExecMethod returns null for them.
        /// </summary>
        public void CallMethod(string methodName, params object[] args)
        {
            foreach (var Plugin in Plugins.OrderBy(i => i.Value.ExecutionOrder))
            {
                try
                {
                    ExecMethod(Plugin, methodName, args);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Without a method argument, frame 1 is whatever called this method. A call from
        /// Document.Save, for example, looks for "CanDocument_Save". Any failure here allows the
        /// action.
        /// </summary>
        public bool CallCanExecute(MethodBase calledMethod = null, params object[] args)
        {
            try
            {
                var method = calledMethod ?? new System.Diagnostics.StackTrace(false).GetFrame(1).GetMethod();
                var methodName = "Can" + method.DeclaringType.Name + "_" + method.Name;
                return CallCanExecute(methodName, args);
            }
            catch (Exception)
            {

            }
            return true;
        }
        public bool CallCanExecute(string methodName, params object[] args)
        {
            // The first plugin, in order, whose bool-returning method gives a non-null answer
            // decides. A cancelled or throwing call yields null and falls through to the next
            // candidate; when no plugin answers, the result is true.
            foreach (var Plugin in Plugins.OrderBy(i => i.Value.ExecutionOrder))
            {
                try
                {
                    // A method qualifies only if it has at least as many parameters as arguments
                    // supplied; missing trailing ones are filled with null later.
                    foreach (var method in Plugin.Key.GetMethods().Where(m => m.Name == methodName && m.ReturnType == typeof(bool) && !(m.GetParameters().Count() < args.Count())))
                    {
                        try
                        {
                            var ret = ExecMethod(method, Plugin.Value, args) as bool?;
                            if (ret.HasValue) return ret.Value;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            return true;
        }

        public object ExecMethod(KeyValuePair<Type, PluginBase> pluginInstance, string methodName, params object[] args)
        {
            // Null arguments are matched as object, so an exact overload lookup with a null
            // argument can miss a method and fall back to the name-only lookup.
            var ParamTypes = args.Select(arg => (arg?.GetType()) ?? typeof(object)).ToArray();
            // The name-only lookup throws AmbiguousMatchException when overloads exist; CallMethod
            // catches it.
            var method = pluginInstance.Key.GetMethod(methodName, ParamTypes) ?? pluginInstance.Key.GetMethod(methodName);
            if (method == null) return null;
            return ExecMethod(method, pluginInstance.Value, args);
        }

        public object ExecMethod(MethodInfo method, object instance, params object[] args)
        {
            return ExecMethod<object>(method, instance, args);
        }

        public T ExecMethod<T>(MethodInfo method, object instance, params object[] args)
        {
            try
            {
                var methodParamCount = method.GetParameters().Count();
                // Fits the arguments to the parameter count: one argument for a three-parameter
                // method becomes [a, null, null], and extra arguments are dropped. The resized
                // array is new, so the caller's array keeps its length.
                if (args.Length != methodParamCount) Array.Resize(ref args, methodParamCount);
                if (OnMethodExecuting != null)
                {
                    var e = new CancelEventArgs(false);
                    OnMethodExecuting?.Invoke(method, e, args);
                    // A handler that sets Cancel stops the invocation and the method returns
                    // default(T).
                    if (e.Cancel) return default(T);
                }
                var val = method.Invoke(instance, args);
                OnMethodExecuted?.Invoke(method, val, args);
                return (T)val;
            }
            catch (Exception ex)
            {
                // Invoke wraps a thrown plugin exception, so the inner exception is the plugin's
                // own; for other failures it may be null.
                OnMethodThrowException?.Invoke(method, ex?.InnerException, args);
            }
            return default(T);

        }

        #endregion
    }
}
