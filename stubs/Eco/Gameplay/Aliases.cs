// Stand-in of the Eco server's owner aliases (Eco.Gameplay.Aliases): who owns a world object.
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Aliases
{
    public partial interface IAlias
    {
        /// <summary>The one user behind the alias, or null.</summary>
        User OneUser();
    }
}

namespace Eco.StandIn
{
    /// <summary>Stand-in only: the owners of unowned property.</summary>
    public partial class NoOwner : Eco.Gameplay.Aliases.IAlias
    {
        public Eco.Gameplay.Players.User OneUser() => null;
    }
}
