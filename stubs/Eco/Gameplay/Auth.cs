// Stand-in of the Eco server's authorization (Eco.Gameplay.Auth, Eco.Gameplay.Aliases, Eco.Gameplay.Components.Auth):
// the auth manager every game action is asked of, owners, and sets of users.
using Eco.Gameplay.Aliases;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.Utils;

namespace Eco.Gameplay.Auth
{
    /// <summary>The server's auth manager (installed through ServiceHolder&lt;IAuthManager&gt;).</summary>
    public interface IAuthManager
    {
        /// <summary>Whether the game action may happen.</summary>
        LazyResult IsAuthorized(GameAction action);
    }

    public interface IOwned
    {
        IAlias Owners { get; }
    }

    public interface ICanOverrideAuth
    {
        LazyResult ShouldOverrideAuth(IAlias alias, IOwned property, GameAction action);
    }
}

namespace Eco.Gameplay.Aliases
{
    /// <summary>A user or a set of users.</summary>
    public interface IAlias
    {
        bool ContainsExactAlias(IAlias alias);
    }

    public partial class AliasSet : IAlias
    {
        public List<IAlias> Members { get; } = new();
        public bool ContainsExactAlias(IAlias alias) => Members.Any(m => m == alias || m.ContainsExactAlias(alias));
        public bool ContainsUser(User user) => ContainsExactAlias(user);
    }
}

namespace Eco.Gameplay.Components.Auth
{
    /// <summary>Who may use a world object.</summary>
    public partial class AuthComponent : WorldObjectComponent, Eco.Gameplay.Auth.IOwned
    {
        public Deed Deed { get; set; }
        public IAlias Owners => Deed?.Owners;
        public AliasSet UsersWithFullAccess { get; set; } = new();
        public AliasSet UsersWithConsumerAccess { get; set; } = new();
    }
}
