// Stand-in only: the server's tooltip service. When a player hovers over a user, every tooltip library method
// for users is asked (the hovered user first, the viewer as a second User argument when the method takes one),
// and each part that is not empty is shown to the viewer.
using System.Reflection;
using Eco.Core.Controller;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles;
using Eco.Shared.Localization;

namespace Eco.StandIn
{
    public partial class Tooltips : ITooltipSubscriptions
    {
        /// <summary>Parts are built each time they are shown here, so nothing needs marking.</summary>
        public void MarkTooltipPartDirty(string part, Type type = null, IController controller = null) { }

        public static void Hover(User viewer, User hovered)
        {
            var methods = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                .Where(t => t.GetCustomAttribute<TooltipLibraryAttribute>() != null)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.ReturnType == typeof(LocString) && m.GetParameters() is { Length: 1 or 2 } p && p[0].ParameterType == typeof(User) && p.Skip(1).All(x => x.ParameterType == typeof(User)));
            foreach (var method in methods)
            {
                var args = method.GetParameters().Length == 1 ? new object[] { hovered } : new object[] { hovered, viewer };
                var text = ((LocString)method.Invoke(null, args)).ToString().Trim();
                if (text.Length > 0) Out.Show(viewer.Name, $"tooltip {hovered.Name} {method.Name}", text.Replace("\r", "").Replace("\n", " | "));
            }
        }
    }
}
