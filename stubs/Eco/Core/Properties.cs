// Stand-in of the Eco server's property change watching (Eco.Core.Properties).
namespace Eco.Core.Properties
{
    public static partial class ChangeWatcher
    {
        private static readonly List<(Type Type, string Property, Action<object, object> Action)> watchers = new();

        /// <summary>Calls the action with the object and the new value whenever that property of any object of the type changes.</summary>
        public static void WatchPropOnAllInstances(object owner, Type type, string property, Action<object, object> action)
        {
            lock (watchers) watchers.Add((type, property, action));
        }

        /// <summary>Stand-in only: a watched property changed.</summary>
        public static void Changed(object obj, string property, object value)
        {
            List<(Type Type, string Property, Action<object, object> Action)> found;
            lock (watchers) found = watchers.Where(w => w.Property == property && w.Type.IsInstanceOfType(obj)).ToList();
            foreach (var watcher in found) watcher.Action(obj, value);
        }
    }
}
