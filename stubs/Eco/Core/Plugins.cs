// Stand-in of the Eco server's plug-in system (Eco.Core.Plugins): it creates every plug-in of the loaded
// assemblies, dependencies first, and calls Initialize on each.
using System.Reflection;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;

namespace Eco.Core.Plugins.Interfaces
{
    public interface IServerPlugin { }

    public interface IModKitPlugin
    {
        string GetStatus();
        string GetCategory();
    }

    public interface IInitializablePlugin
    {
        void Initialize(TimedTask timer);
    }
}

namespace Eco.Core.Plugins
{
    public static class PluginManager
    {
        /// <summary>The plug-ins the server created, in the order it created them.</summary>
        public static List<IServerPlugin> Plugins { get; } = new();

        /// <summary>Raised once every plug-in is initialized.</summary>
        public static event Action Initialized;

        public static void Start()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var ordered = new List<Assembly>();
            void Visit(Assembly assembly)
            {
                if (ordered.Contains(assembly)) return;
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    var dependency = assemblies.FirstOrDefault(a => a.GetName().Name == name.Name);
                    if (dependency != null) Visit(dependency);
                }
                ordered.Add(assembly);
            }
            foreach (var assembly in assemblies.OrderBy(a => a.GetName().Name)) Visit(assembly);

            var types = ordered.SelectMany(a => a.GetTypes().OrderBy(t => t.FullName))
                .Where(t => typeof(IServerPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            foreach (var type in types) Plugins.Add((IServerPlugin)Activator.CreateInstance(type, true));
            foreach (var plugin in Plugins.OfType<IInitializablePlugin>().ToList()) plugin.Initialize(new TimedTask());
            Initialized?.Invoke();
        }
    }
}
