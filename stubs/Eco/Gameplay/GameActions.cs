// Stand-in of the Eco server's game actions (Eco.Gameplay.GameActions): what a player does in the world, and the
// server's path for it: the auth manager is asked, the player is told, and an allowed action goes on to the laws.
using Eco.Gameplay.Auth;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Settlements;
using Eco.Shared.IoC;
using Eco.Shared.Items;
using Eco.Shared.Math;
using Eco.Shared.Utils;

namespace Eco.Gameplay.GameActions
{
    public abstract partial class GameAction
    {
        /// <summary>The deeds whose land the action touches: none unless the action says.</summary>
        public virtual IEnumerable<Deed> AffectedDeeds() => Enumerable.Empty<Deed>();
    }

    /// <summary>An action laws can be written on, for the settlements it concerns.</summary>
    public abstract partial class AggregatableAction : GameAction
    {
        public abstract IEnumerable<Settlement> SettlementScopes { get; }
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

    public interface IPositionGameAction
    {
        Vector3i ActionLocation { get; }
    }

    public partial class ChopTree : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    public partial class DigOrMine : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    /// <summary>Claiming the plot at the location asks owner access on the deed that already holds it, if any.</summary>
    public partial class ClaimOrUnclaimProperty : GameAction, IUserGameAction, IAuthGameAction, IPositionGameAction
    {
        public User Citizen { get; set; }
        public Vector3i ActionLocation { get; set; }
        public AccessType AccessNeeded => AccessType.OwnerAccess;
        public override IEnumerable<Deed> AffectedDeeds() => PropertyManager.GetPlotFromPlotPos(ActionLocation.XZ.ToPlotPos())?.Deed is { } deed ? [deed] : [];
    }

    public partial class DropOrPickupGarbage : GameAction, IUserGameAction
    {
        public User Citizen { get; set; }
    }

    /// <summary>Stand-in only: the citizen uses a world object (opens a storage), which asks citizen access on it.</summary>
    public partial class UseWorldObject : GameAction, IUserGameAction, IAuthGameAction, IWorldObjectGameAction
    {
        public User Citizen { get; set; }
        public WorldObject WorldObject { get; set; }
        public AccessType AccessNeeded => AccessType.CitizenAccess;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class CannotBePreventedAttribute : Attribute { }

    public partial class CanAutoAssignAttribute : Attribute { }

    public partial class RequiredTagAttribute(string tag) : Attribute
    {
        public string Tag { get; } = tag;
    }

    public partial class ChangeParentConfigLocAttribute(string property, string newName) : Attribute
    {
        public string Property { get; } = property;
        public string NewName { get; } = newName;
    }

    public static partial class ActionUtil
    {
        /// <summary>Whatever may let an action through on property its owners keep closed.</summary>
        public static List<ICanOverrideAuth> Listeners { get; } = new();

        /// <summary>
        /// The server performs the action: asks the auth manager, tells the citizen whether it was allowed or why not,
        /// and hands an allowed action to the law system.
        /// </summary>
        public static LazyResult Perform(GameAction action)
        {
            var result = ServiceHolder<IAuthManager>.Obj?.IsAuthorized(action) ?? LazyResult.Succeeded;
            var who = (action as IUserGameAction)?.Citizen?.Name ?? "server";
            StandIn.Out.Show(who, action.GetType().Name, result ? "allowed" : "refused: " + result.Message);
            if (result && action is AggregatableAction lawAction) StandIn.LawSystem.Receive(lawAction);
            return result;
        }
    }
}
