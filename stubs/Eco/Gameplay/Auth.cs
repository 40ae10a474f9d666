// Stand-in of the Eco server's authorization (Eco.Gameplay.Auth, Eco.Gameplay.Aliases, Eco.Gameplay.Components.Auth):
// the auth manager every game action is asked of, owners, sets of users and the one user behind an owner.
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
        bool ContainsUser(User user);
        User OneUser();
    }

    public partial class AliasSet : IAlias
    {
        public List<IAlias> Members { get; } = new();
        public bool ContainsExactAlias(IAlias alias) => Members.Any(m => m == alias || m.ContainsExactAlias(alias));
        public bool ContainsUser(User user) => ContainsExactAlias(user);
        public User OneUser() => Members.Select(m => m.OneUser()).FirstOrDefault(u => u != null);
    }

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

namespace Eco.Gameplay.Components.Auth
{
    /// <summary>Who may use a world object.</summary>
    public partial class AuthComponent : WorldObjectComponent, Eco.Gameplay.Auth.IOwned
    {
        /// <summary>The deed holding the plot where the object stands.</summary>
        public Deed Deed => Parent == null ? null : PropertyManager.GetPlotFromPlotPos(Parent.PlotPos())?.Deed;
        private IAlias owners;

        /// <summary>The object's own owners, else its deed's.</summary>
        public IAlias Owners { get => owners ?? Deed?.Owners; set => owners = value; }
        public AliasSet UsersWithFullAccess { get; set; } = new();
        public AliasSet UsersWithConsumerAccess { get; set; } = new();
    }
}
