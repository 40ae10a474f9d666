/*
 * Decision helpers for the rules module, built on RulesDirector's shared acceptance list.
 * Acceptance is checked by building a member for the user and looking it up. ShouldPrevent
 * combines that result with the config flags to decide whether a game action is blocked.
 * ShowPrompt sends the notification text after a delay, and ConfirmBoxStatic pops a confirmation
 * box on the client without waiting for the answer.
 */
using System;
using System.Threading.Tasks;
using NLog;
using Eco.Gameplay.Players;
using Eco.Gameplay.GameActions;
using Eco.Mods.TechTree;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.Rules
{
    internal class Helpers 
    {
        private static Logger logger = LogManager.GetLogger("WelbetoToolbox");

        public static async Task ShowPrompt(User user)
        {
            // Acceptance is checked and the text prepared before the 8 second wait, so a user who
            // accepts during the wait still receives it.
            if (!HasAcceptedRules(user)) {
                string msgTxt = TokenReplacer.ReplaceTokens(RulesDirector.RulesNotification, user);

                await Task.Delay(8000);
                Chat.SendFeed(true, user, msgTxt);
            }
        }

        public static bool HasAcceptedRules(User user)
        {
            return RulesDirector.UsersAccepted.ListMembers.Contains(Player.CreateMember(user));
        }


        public static bool IsOneOfBlockables(GameAction action)
        {
            // Matches exact runtime types only, so a subclass of a listed action is not treated as
            // blockable.
            return Config.blockables.Contains(action.GetType());
        }

        public static bool ShouldPrevent(Config config, GameAction action, User user)
        {
            bool hasAccepted = HasAcceptedRules(user);
            bool rulesEnabled = config.RulesEnabled;
            bool preventChopping = config.PreventChopping;
            bool preventMining = config.PreventMining;
            bool preventClaiming = config.PreventClaiming;
            bool preventLittering = config.PreventLittering;

            // A disabled module or an accepted user is never blocked; otherwise only an action
            // whose Prevent flag is on is blocked.
            if (!rulesEnabled) { return false; }
            if (!hasAccepted)
            {
                if (preventChopping && action is ChopTree) { return true; }
                if (preventMining && action is DigOrMine) { return true; }
                if (preventClaiming && action is ClaimOrUnclaimProperty)
                {
                    // Claiming is still allowed when AllowStarterCamp is on and the selected
                    // toolbar item is a starter camp.
                    if (config.AllowStarterCamp && user.Inventory.Toolbar.SelectedItem != null && user.Inventory.Toolbar.SelectedItem is StarterCampItem)
                        return false;

                    return true;
                }
                if (preventLittering && action is DropOrPickupGarbage) { return true; }
            } else
            {
                return false;
            }
            return false;
        }

        public static void ConfirmBoxStatic(User targetUser, FormattableString msg)
        {
            targetUser.Client.RPC("PopupConfirmBox", targetUser.Client, Localizer.Do(msg));
        }
    }
}
