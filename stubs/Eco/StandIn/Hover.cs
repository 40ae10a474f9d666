// Stand-in only (no counterpart in the Eco server): the player hovers over a link or a user and sees the
// tooltip. The server makes the tooltip of an object from the static methods of the [TooltipLibrary] classes
// that take that object first (and the viewer second, when they take a second user); each part that is not
// empty is printed for the player, one line each.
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

        /// <summary>The viewer hovers over the link of that name, or over the user of that name; false when there is neither.</summary>
        public static bool Show(User viewer, string linkId)
        {
            object target;
            lock (linked)
                if (!linked.TryGetValue(linkId, out target)) target = UserManager.FindUserByName(linkId);
            if (target == null) return false;
            var parts = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes()).Where(t => t.GetCustomAttribute<TooltipLibraryAttribute>() != null)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetParameters() is { Length: 1 or 2 } p && p[0].ParameterType.IsInstanceOfType(target) && p.Skip(1).All(x => x.ParameterType == typeof(User)));
            foreach (var part in parts)
            {
                var text = part.Invoke(null, part.GetParameters().Length == 1 ? [target] : [target, viewer])?.ToString().Trim();
                if (!string.IsNullOrEmpty(text)) Out.Show(viewer.Name, $"tooltip {part.Name}", text.Replace("\r", "").Replace("\n", " | "));
            }
            return true;
        }
    }
}
