// Stand-in of the Eco server's game actions (Eco.Gameplay.GameActions): what a player does in the world, and the
// server's path for it: the auth manager is asked and the player is told.
using Eco.Gameplay.Auth;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.IoC;
using Eco.Shared.Items;
using Eco.Shared.Utils;

namespace Eco.Gameplay.GameActions
{
    public abstract partial class GameAction
    {
        /// <summary>The deeds whose land the action touches: none in the stand-in's world.</summary>
        public virtual IEnumerable<Deed> AffectedDeeds() => Enumerable.Empty<Deed>();
    }

    public interface IUserGameAction
    {
        User Citizen { get; }
    }

    public interface IAuthGameAction
    {
        AccessType AccessNeeded { get; }
    }

    public interface IWorldObjectGameAction
    {
        WorldObject WorldObject { get; }
    }

    public partial class ChopTree : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    public partial class DigOrMine : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    public partial class ClaimOrUnclaimProperty : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    public partial class DropOrPickupGarbage : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    public static partial class ActionUtil
    {
        /// <summary>Whatever may let an action through on property its owners keep closed.</summary>
        public static List<ICanOverrideAuth> Listeners { get; } = new();

        /// <summary>
        /// The server performs the action: asks the auth manager and tells the citizen whether it was allowed or why not.
        /// </summary>
        public static LazyResult Perform(GameAction action)
        {
            var result = ServiceHolder<IAuthManager>.Obj?.IsAuthorized(action) ?? LazyResult.Succeeded;
            var who = (action as IUserGameAction)?.Citizen?.Name ?? "server";
            StandIn.Out.Show(who, action.GetType().Name, result ? "allowed" : "refused: " + result.Message);
            return result;
        }
    }
}
