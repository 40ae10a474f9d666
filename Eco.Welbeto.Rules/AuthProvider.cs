/*
 * Decides whether a game action or a user may touch a world object, plot, range or deed, acting as
 * the game's auth manager. The action entry point first applies the rules config through
 * Helpers.ShouldPrevent. It then routes by the access the action needs, either to the action's
 * world object or to every deed the action affects. The object, plot, range and target overloads
 * all end in a private check that compares the needed access with the level from
 * GetAuthorizationLevel. That level comes from ownership, the dev tool, and membership in an auth
 * component, plot or deed, and listeners or the world object may raise it to full access when it
 * falls short. Failures carry lazily built localized messages that name the property.
 */
using System.Collections.Generic;
using System.Linq;
using Eco.Core;
using Eco.Core.Systems;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Auth;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Shared.Items;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.SharedTypes;
using Eco.Shared.Utils;
using Eco.Shared.Voxel;

namespace Eco.Welbeto.Rules;

public class AuthProvider : IAuthManager
{
    private static readonly Result NoUserProvided = Result.FailLocStr("No user provided");
    private static readonly Result NoObjectProvided = Result.FailLocStr("No object provided");

    public LazyResult IsAuthorized(GameAction action)
    {
        // Actions without a citizen succeed before any rule or access check is made.
        var user = action is IUserGameAction { Citizen: { } } u ? u.Citizen : null;
        if (user == null) return LazyResult.Succeeded;

        // The rules check runs before the access check, so it can deny even actions that need no
        // access at all.
        if (Helpers.ShouldPrevent(RulesDirector.RulesConfig, action, user)) // our own magic
            return NotAuthedRules();

        var accessNeeded = (action as IAuthGameAction)?.AccessNeeded ?? AccessType.None;

        if (accessNeeded == AccessType.None) return LazyResult.Succeeded;

        var citizen = (action as IUserGameAction)?.Citizen;
        if (citizen == null) return LazyResult.Succeeded;

        // An action carrying a world object is judged by that object alone; any other action is
        // judged by every deed it affects.
        if (action is IWorldObjectGameAction { WorldObject: { } wo })
            return IsAuthorized(wo, citizen, accessNeeded, action);

        return IsAuthorized(action.AffectedDeeds(), citizen, accessNeeded, action);
    }

    public static Result NotAuthedRules()
    {
        return Result.LocalizeStr(RulesDirector.RulesDeny);
    }

    public LazyResult IsAuthorized(
        WorldObject obj,
        IAlias alias,
        AccessType access = AccessType.CitizenAccess,
        GameAction action = null)
    {
        if (alias == null) return NoUserProvided;
        if (obj == null) return NoObjectProvided;

        // An object without an AuthComponent is judged by the action's affected deeds, or by the
        // plot under the object when no action is given.
        if (!obj.TryGetComponent<AuthComponent>(out var authComponent))
        {
            if (action != null)
                return IsAuthorized(action.AffectedDeeds(), alias, access);

            return IsAuthorized(obj.PlotPos(), alias, access, action);
        }

        return IsAuthorized(authComponent, alias, access, action);
    }

    public LazyResult IsAuthorized(
        PlotPos plotPos,
        IAlias alias,
        AccessType access = AccessType.CitizenAccess,
        GameAction action = null)
    {
        return IsAuthorized(PropertyManager.GetPlotFromPlotPos(plotPos), alias, access, action);
    }

    public LazyResult IsAuthorized(WorldRange range, User user, AccessType access = AccessType.CitizenAccess)
    {
        // Each intersecting plot is checked in turn, and the first failure is returned; a range
        // touching no plots succeeds.
        foreach (var plot in range.IntersectingPlotsExc())
        {
            var result = IsAuthorized(plot, user, access);
            if (!result) return result;
        }

        return LazyResult.Succeeded;
    }

    public LazyResult IsAuthorized(
        Player player,
        InteractionTarget target,
        AccessType accessType = AccessType.CitizenAccess,
        GameAction action = null)
    {
        // A world-object target takes precedence, and a block target is judged by the plot
        // containing its XZ column; any other target succeeds.
        if (target.NetObj is WorldObject worldObject)
            return IsAuthorized(worldObject, player.User, accessType, action);

        if (target.IsBlock)
        {
            var position = target.BlockPosition.Value.XZ.ToPlotPos();
            return IsAuthorized(position, player.User, accessType, action);
        }

        return LazyResult.Succeeded;
    }

    public AccessType GetAuthorizationLevel(IAlias alias, IOwned property, GameAction action = null)
    {
        return GetAuthorizationLevel(alias, property, out _, action);
    }

    /// <summary>Gets whether a player is allowed to override auth on a particular piece of property.</summary>
    /// <returns>Result.Success if auth should be overridden.</returns>
    public LazyResult ShouldOverrideAuth(IAlias alias, IOwned property, GameAction action)
    {
        // Listeners are asked in order, and the first success wins. After that, the action's world
        // object decides through ICanOverrideAuth if it implements it, or through its own
        // ShouldOverrideAuth otherwise; with no object the result fails without a message.
        foreach (var listener in ActionUtil.Listeners)
        {
            var listenerResult = listener.ShouldOverrideAuth(alias, property, action);
            if (listenerResult)
                return listenerResult;
        }

        var worldObject = (action as IWorldObjectGameAction)?.WorldObject;

        var result = worldObject is ICanOverrideAuth overrideAuth
            ? overrideAuth.ShouldOverrideAuth(alias, property, action)
            : worldObject != null
                ? worldObject.ShouldOverrideAuth(action)
                : LazyResult.FailedNoMessage;
        if (result)
            return result;

        return LazyResult.FailedNoMessage;
    }

    private AccessType GetAuthorizationLevel(IAlias alias, IOwned property, out LazyResult specialResult, GameAction action = null)
    {
        // Each early return below leaves specialResult at its default and grants full access
        // without asking for an override.
        specialResult = default;
        if (property?.Owners == null) return AccessType.FullAccess;
        if (property.Owners?.ContainsExactAlias(alias) is true) return AccessType.FullAccess;
        if (property.Owners == alias) return AccessType.FullAccess;
        if (alias is User { DevToolSelected: true }) return AccessType.FullAccess;

        var authorizationResult = AccessType.None;

        switch (property)
        {
            case AuthComponent authComponent:
            {
                // A component with no deed, or with no full-access list, is open to everyone.
                // Otherwise full-access users get OwnerAccess, consumer users get CitizenAccess,
                // and anyone else gets None.
                if (authComponent.Deed == null)
                {
                    authorizationResult = AccessType.FullAccess;
                    break;
                }

                if (authComponent.UsersWithFullAccess == null)
                {
                    authorizationResult = AccessType.FullAccess;
                    break;
                }

                if (authComponent.UsersWithFullAccess.ContainsExactAlias(alias))
                    authorizationResult = AccessType.OwnerAccess;
                else if (authComponent.UsersWithConsumerAccess.ContainsExactAlias(alias))
                    authorizationResult = AccessType.CitizenAccess;

                break;
            }
            case PropertyPlot plot:
            {
                if (plot.Deed == null)
                {
                    authorizationResult = AccessType.FullAccess;
                    break;
                }

                // Deed accessors get OwnerAccess, and residents of the deed, checked with the
                // alias as a User, get CitizenAccess.
                if (plot.Deed.Accessors.ContainsExactAlias(alias))
                    authorizationResult = AccessType.OwnerAccess;
                else if (plot.Deed.Residency.Residents.ContainsUser((User)alias))
                    authorizationResult = AccessType.CitizenAccess;

                break;
            }
            case Deed deed:
            {
                if (deed.Accessors.ContainsExactAlias(alias))
                    authorizationResult = AccessType.OwnerAccess;

                break;
            }
        }

        // Any level short of full access prompts an override check. A successful override is kept
        // in specialResult and raises the level to full.
        if (authorizationResult != AccessType.FullAccess) // Okay, cool, so we didn't fully resolve it, but let's ask and see if we should override this!
        {
            if (specialResult = ShouldOverrideAuth(alias, property, action))
                return AccessType.FullAccess;
        }

        return authorizationResult;
    }

    private LazyResult IsAuthorized(
        IOwned property,
        IAlias alias,
        AccessType access,
        GameAction action = null)
    {
        var foundAccess = GetAuthorizationLevel(alias, property, out var specialResult, action);
        // An override success is returned as is, ahead of the level comparison.
        if (specialResult) return specialResult;

        // This relies on AccessType values being ordered. For example, needing CitizenAccess when
        // OwnerAccess was found passes, while needing OwnerAccess when only CitizenAccess was
        // found falls through to NotAuthed.
        if (access <= foundAccess)
            return LazyResult.Succeeded;

        return NotAuthed(property);
    }

    private LazyResult IsAuthorized(
        IEnumerable<Deed> affectedDeeds,
        IAlias alias,
        AccessType access,
        GameAction action = null)
    {
        // The first deed whose level is below the needed access, and which no override rescued,
        // fails the whole check. Its message is built later from the deed's marked-up name, and an
        // empty deed list succeeds.
        var failingDeed = affectedDeeds.FirstOrDefault(deed => access > GetAuthorizationLevel(alias, deed, out var spResult, action) && !spResult);
        if (failingDeed is not null)
            return new LazyResult(false, failingDeed, deedContext => Result.FailLoc($"You are not authorized to do that on {((Deed)deedContext).MarkedUpName}."));

        return LazyResult.Succeeded;
    }

    private LazyResult NotAuthed(IOwned property)
    {
        // A null property gets the generic unauthorized text. Any other property is passed as
        // context so that NoAuthMessage builds the message only when it is read.
        if (property == null)
            return new LazyResult(Result.Fail(SharedLocs.Unauthorized));
        return new LazyResult(false, property, NoAuthMessage);
    }

    private static Result NoAuthMessage(object obj)
    {
        // Components are named through their parent object and other named things by their own
        // name; anything else gets the generic unauthorized text.
        if (obj is not WorldObjectComponent component)
        {
            if (obj is not INamed name)
                return Result.Fail(SharedLocs.Unauthorized);
            return Result.FailLoc($"You are not authorized to use {name.MarkedUpName}.");
        }

        return Result.FailLoc($"You are not authorized to use {component.Parent.MarkedUpName}.");
    }
}
