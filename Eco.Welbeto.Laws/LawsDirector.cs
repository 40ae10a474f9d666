/*
 * Hooks two server events when the plug-in initializes. A new user's first join performs a
 * first-login settlements action. Every meal performs a food-consumed action that names the food's
 * type, with the eater also as the citizen and no access needed. Both actions are placed at the
 * user's position at that moment.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Players;
using Eco.Shared.Items;
using Eco.Shared.Math;

namespace Eco.Welbeto.Laws
{
    /// <summary>
    /// Performs the module's game actions when the server's events happen: a new user's first login, a citizen eating.
    /// </summary>
    public class LawsDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        public string GetStatus()
        {
            return "Loaded.";
        }

        public string GetCategory()
        {
            return "Laws";
        }

        public override string ToString()
        {
            return "WelbetoToolbox Law Triggers";
        }

        public void Initialize(TimedTask timer)
        {
            UserManager.NewUserJoinedEvent.Add(user =>
                ActionUtil.Perform(new GameActions.FirstLoginSettlementsAction { Citizen = user, ActionLocation = user.Position.XYZi() }));

            Stomach.OnEat += (user, food) =>
                ActionUtil.Perform(new GameActions.FoodConsumedAction { FoodItem = food.GetType(), Eater = user, Citizen = user, ActionLocation = user.Position.XYZi(), AccessNeeded = AccessType.None });
        }
    }
}
