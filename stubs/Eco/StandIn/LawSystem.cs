// Stand-in only: the server's law system, as far as an action reaches it. The laws are not rebuilt: the action is
// printed with its fields, the settlements whose laws it concerns, and whether a law may prevent it.
using System.Reflection;
using Eco.Gameplay.Civics.Laws;
using Eco.Gameplay.GameActions;

namespace Eco.StandIn
{
    public static partial class LawSystem
    {
        public static void Receive(AggregatableAction action)
        {
            var type = action.GetType();
            var fields = type.GetProperties().Where(p => p.Name != nameof(AggregatableAction.SettlementScopes))
                .Select(p => $"{p.Name}={Describe(p.GetValue(action))}");
            var scopes = action.SettlementScopes.Select(s => s.Name).ToList();
            var prevent = type.GetCustomAttribute<CannotBePreventedAttribute>() != null ? "no"
                : action is IDynamicPreventability dynamic && dynamic.CanPrevent(new LawSection()) is { Success: false } refusal ? "no: " + refusal.Message
                : "yes";
            Out.Show("laws", type.Name, $"{string.Join(", ", fields)}; scopes: {(scopes.Count == 0 ? "none" : string.Join(", ", scopes))}; can be prevented: {prevent}");
        }

        private static string Describe(object value) => value is Type type ? type.Name : value?.ToString() ?? "none";
    }
}
