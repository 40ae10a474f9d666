// Stand-in only (no counterpart in the Eco server): the player hovers over a link and sees its tooltip. The
// server makes the tooltip of an object from the static methods of the [TooltipLibrary] classes that take that
// object as their only argument; each part that is not empty is printed for the player, one line each.
using System.Reflection;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles;

namespace Eco.StandIn
{
    public static class Hover
    {
        private static readonly Dictionary<string, object> linked = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>The name of a link to the object ("User:Ann"); the object can then be hovered over by that name.</summary>
        public static string LinkId(object target)
        {
            var id = target.GetType().Name + ":" + target;
            lock (linked) linked[id] = target;
            return id;
        }

        /// <summary>The viewer hovers over the link of that name; false when no such link was shown.</summary>
        public static bool Show(User viewer, string linkId)
        {
            object target;
            lock (linked)
                if (!linked.TryGetValue(linkId, out target)) return false;
            var parts = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes()).Where(t => t.GetCustomAttribute<TooltipLibraryAttribute>() != null)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public))
                .Where(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(target));
            foreach (var part in parts)
            {
                var text = part.Invoke(null, [target])?.ToString();
                if (!string.IsNullOrEmpty(text)) Out.Show(viewer.Name, $"tooltip {part.Name}", text);
            }
            return true;
        }
    }
}
