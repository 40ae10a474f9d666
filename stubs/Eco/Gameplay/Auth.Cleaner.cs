// Stand-in of the Eco server's owner aliases (Eco.Gameplay.Aliases): the one user behind an owner.
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Aliases
{
    public static partial class AliasExtensions
    {
        /// <summary>The one user behind the alias: the user itself, or the only user of a set; else null.</summary>
        public static User OneUser(this IAlias alias) => alias switch
        {
            User user => user,
            AliasSet set when set.Members.Count == 1 => set.Members[0].OneUser(),
            _ => null,
        };
    }
}
