using Eco.Gameplay.Civics;
using Eco.Gameplay.Civics.Laws;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Settlements;
using Eco.Core.Controller;
using Eco.Core.Systems;
using Eco.Core.Utils;
using Eco.Welbeto.Laws.Interfaces;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Eco.Shared.Items;
using Eco.Gameplay.Aliases;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using System;
using Eco.Core.Plugins.Interfaces;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Economy;
using Eco.Core.Plugins;
using Eco.Core.Utils.Logging;
using Eco.Gameplay.Components;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Shared;
using Eco.Shared.Pooling;
using System.Collections.Concurrent;
using System.Numerics;

namespace Eco.Welbeto.Laws
{
    using Eco.Gameplay.GameActions;

    /// <summary>
    /// Holds the module's actions that laws can react to.
    /// </summary>
    class GameActions
    {
        /// <summary>Some action for consuming food.</summary>
        /// <remarks>
        /// Intented to be used by WelbetoToolbox
        /// </remarks>
        [Eco(true, Serialized = false), LocCategory("Citizens"), LocDisplayName("Food Consumed")]
        [LocDescription("(<color=yellow><i>WelbetoToolbox</i></color>) A citizen consumed a specific food. <color=green>Scope: All settlements.</color>")]
        [ChangeParentConfigLoc("Eater", "Consuming User")]

        [CannotBePrevented]
        public class FoodConsumedAction : AggregatableAction, IAuthGameAction, IUserGameAction, IPositionGameAction,IWelbetoFoodItemsGameAction
        {
            /// <summary>
            /// The type is the runtime type of the eaten item. The attributes limit law editors to
            /// FoodItem types tagged Food.
            /// </summary>
            [Eco(true), LocDescription("The food eaten."), Eco.Shared.Networking.Derives(typeof(FoodItem)), RequiredTag("Food"), CanAutoAssign]
            public Type FoodItem { get; set; }


            /// <summary>
            /// Eater is an alias, relabelled "Consuming User". LawsDirector sets it to the same
            /// user as Citizen.
            /// </summary>
            [Eco(true), LocDescription("Person eating."), Eco.Shared.Networking.Derives(typeof(User)), CanAutoAssign]
            public IAlias Eater { get; set; }

            [Eco(true), LocDescription("The citizen who performed the interaction."), CanAutoAssign] public User Citizen { get; set; }
            [Eco(true), LocDescription("The position where the interaction took place."), CanAutoAssign] public Vector3i ActionLocation { get; set; }
            /// <summary>
            /// Not exposed to laws. LawsDirector always sets it to AccessType.None.
            /// </summary>
            public AccessType AccessNeeded { get; set; }

            /// <summary>
            /// Scope is every settlement the eater holds citizenship in, and none when Citizen is
            /// null.
            /// </summary>
            [JsonIgnore, BsonIgnore] public override IEnumerable<Settlement> SettlementScopes => Citizen?.AllCitizenships ?? Enumerable.Empty<Settlement>();

        }


        /// <summary>
        /// Triggered when any citizen logs in for the first time.
        /// </summary>
        /// <remarks>
        /// The Welbeto re-work of the vanilla version.
        /// 
        /// Causing the action to be replayed for all settlements rather than just the Citizen's where the citizen joined. 
        /// </remarks>
        [Eco(true, Serialized = false), LocCategory("Citizens"), LocDisplayName("First Login"), RelatedFeature(nameof(SettlementPlugin.SettlementSystemEnabled), true)]
        [LocDescription("(<color=yellow><i>WelbetoToolbox</i></color>) A citizen logged in for the first time. <color=green>Scope: All settlements.</color>")]

        public class FirstLoginSettlementsAction : AggregatableAction, IUserGameAction, IDynamicPreventability
        {
            [Eco(true), LocDescription("The citizen who performed the interaction."), CanAutoAssign] public User Citizen { get; set; }
            /// <summary>
            /// Not auto-assigned. It is the user's position at the moment they joined.
            /// </summary>
            [Eco(true), LocDescription("The position of The citizen when they first login.")] public Vector3i ActionLocation { get; set; }

            /// <summary>Whether it's possible for the specified clause to prevent this action from taking place.</summary>
            /// <param name="section">The causal law clause for the action.</param>
            /// <returns>Whether it is possible for the law to prevent the action.</returns>
            public static Result CanPreventStatic(LawSection section) => Singleton<CivicsPlugin>.Obj.Config.AllowLawsToPreventLoginOrPlay ? Result.Succeeded : Result.FailLocStr("Cannot prevent login in this world due to world settings.");

            /// <summary>Whether the specified clause can prevent this object from taking place.</summary>
            /// <param name="section">The causal law clause for the action.</param>
            /// <returns>Whether the law section can prevent action.</returns>
            public Result CanPrevent(LawSection section) => CanPreventStatic(section);

            /// <summary>
            /// The scope doesn't depend on the new user holding any citizenship, so every
            /// settlement's laws see the join.
            /// </summary>
            [JsonIgnore, BsonIgnore] public override IEnumerable<Settlement> SettlementScopes => Registrars.Get<Settlement>(); // returns all settlements as the base IGameActionConcurrent.Evaluate(IGameAction, Settlement) is called once for each settlement.

        }

    }
}
