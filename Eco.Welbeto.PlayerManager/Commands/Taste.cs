/*
 * Admin chat commands that read and rewrite a player's food taste preferences: set an ordinary
 * taste for one food, move the favorite or worst food, or report tastes. Each subcommand resolves
 * the food name with ClosestMatchingEntity against every food item, hidden ones included, and
 * rejects bad input before touching the target's TasteBuds. Every reply and error branches on
 * CallerRCON: in-game callers get marked-up names through player chat, while RCON callers get
 * plain display names. The two commands that move the favorite or worst food take
 * PlayerManagerDirector.tasteLock around their writes and update FoodToTaste in a set order.
 */
using System;
using System.Linq;
using System.Reflection;
using Eco.Core.Utils;
using Eco.EM.Framework.Logging;
using Eco.EM.Framework.Resolvers;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Civics.Laws;
using Eco.Gameplay.Economy;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Chat.Channels;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Utils;
using Eco.Mods.TechTree;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.Simulation.Time;
using Eco.Gameplay.Pipes;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.World;
using Eco.Welbeto.Helpers;
using static Eco.Welbeto.Helpers.Text;
using static Eco.Welbeto.Helpers.Formatter;
using static Eco.Welbeto.Helpers.Player;
using static Eco.Welbeto.Helpers.Textual;
using static Eco.Welbeto.Helpers.Items;
using static Eco.Welbeto.Helpers.Roles;
using Eco.Gameplay.Food;
using Eco.Gameplay.Players.PlayerFood.MVC;
using Eco.Gameplay.StatusBars;
using Eco.Shared.SharedTypes;
using Eco.Shared.View;
using Eco.Gameplay.Aliases;
using Eco.Core.Plugins.Interfaces;
using Eco.Simulation.Agents;
using Eco.Moderation;
using Newtonsoft.Json;


namespace Eco.Welbeto.PlayerManager.Commands
{
    /// <summary>
    /// Holds the WelbetoFood command and its subcommands; all members are static, so no state lives
    /// in the class itself.
    /// </summary>
    [ChatCommandHandler]
    public class Taste
    {

        /// <summary>
        /// Parent command with an empty body; the subcommands below attach to it through the
        /// "WelbetoFood" name in their attributes, and each of them requires Admin level.
        /// </summary>
        [ChatCommand("WelbetoFood", "WelbetoToolbox: Player food related commands.", ChatAuthorizationLevel.User)]
        public static void WelbetoFood() { }

        /// <summary>
        /// Gives one food an ordinary preference (Horrible to Delicious) for the target user;
        /// Favorite and Worst are refused here and must be set with the dedicated commands.
        /// </summary>
        [ChatSubCommand("WelbetoFood", "Changes player's food tastiness.", "food-ChangeTaste", ChatAuthorizationLevel.Admin)]
        public static void FoodChangeTaste(IChatClient chatClient, User targetUser, string foodItem, string taste)
        {
            // Passed as the title to each error helper so that failures name the subcommand.
            var _Title = "food-ChangeTaste";
            // Trimming first means the name check and TryParse below see the same text, and the
            // RCON reply echoes this trimmed text.
            taste = taste.Trim();
            foodItem = foodItem.Trim();

            // The list holds every FoodItem in Item.AllItemsIncludingHidden; the name is matched
            // on both Name and DisplayName.
            var food = ClosestMatchingEntity(chatClient, foodItem, Item.AllItemsIncludingHidden.OfType<FoodItem>().ToList(), y => y.Name, y => y.DisplayName);

            var tasteBuds = targetUser.Stomach.TasteBuds;
            var tasteTypes = Enum.GetNames(typeof(ItemTaste.TastePreference)).ToList();
            // A failed match simply ends the command here; this method sends no message of its
            // own.
            if (food == null) return;

            // Accepts any enum name, ignoring case, so "good" and "GOOD" both pass; numeric text
            // such as "3" fails here, so the TryParse below never sees a number.
            if (!tasteTypes.Any(x => x.Equals(taste, StringComparison.OrdinalIgnoreCase)))
            {
                // The list in this text is fixed and is not built from tasteTypes.
                var errorMsg = LocalizeFormat("Taste value is wrong, pick one of these: {0}", $"Horrible, Bad, Ok, Good, Delicious");
                if (!CallerRCON(chatClient)) Chat.SendError(errorMsg, PlayerUtils.GetUser(chatClient.Name));
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Worst and Favorite are real enum names and so pass the check above; they are refused
            // here because those two slots are moved only by the SetFavorite and SetWorst
            // commands, which also reassign the previous holder.
            if (taste.Equals("worst", StringComparison.OrdinalIgnoreCase) || taste.Equals("favorite", StringComparison.OrdinalIgnoreCase))
            {
                var errorMsg = LocalizeFormat("Do not use {0}, to set favorite or worst food, use appropriate command.", $"Worst, Favorite");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Parses case-insensitively; after the two checks above this should match, and the
            // branch only guards against a parse failure.
            if (!Enum.TryParse(taste, true, out ItemTaste.TastePreference tastePref))
            {
                var errorMsg = LocalizeStr("There was an error when matching your selected preference type.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Stops an ordinary taste from being written over the current favorite or worst food,
            // which would leave the Favorite or Worst property pointing at a food whose stored
            // preference no longer agrees.
            if (food == tasteBuds.Favorite || food == tasteBuds.Worst)
            {
                var errorMsg = LocalizeFormat("Selected food is either user's favourite or worst food, please use appropriate commands to change these.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Keeps the existing Discovered flag so changing the taste does not reveal or hide it;
            // the ContainsKey test comes first so a food with no entry yields false instead of a
            // missing-key lookup.
            var foodDiscovered = tasteBuds.FoodToTaste.ContainsKey(food.Type) && tasteBuds.FoodToTaste[food.Type].Discovered;

            ItemTaste f = new()
            {
                Discovered = foodDiscovered,
                Preference = tastePref
            };
            // The indexer adds a new entry or replaces the existing one.
            tasteBuds.FoodToTaste[food.Type] = f;

            if (!CallerRCON(chatClient))
            {
                // In-game reply uses DescribeTaste on the parsed value, while the RCON reply below
                // echoes the caller's trimmed text, e.g. "good" stays lowercase.
                var msg = LocalizeFormat("Taste for {0} was set to {1}, for user {2}.", food.MarkedUpName, DescribeTaste(tastePref), targetUser.MarkedUpName);
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
            }
            else
            {
                var msg = LocalizeFormat("Taste for {0} was set to {1}, for user {2}.", food.DisplayName, taste, targetUser.Name);
                Chat.SendRCONMsg(chatClient, msg);
            }
        }

        /// <summary>
        /// Makes one food the target's favorite and gives the previous favorite a random
        /// non-extreme taste, keeping the previous favorite's discovered state.
        /// </summary>
        [ChatSubCommand("WelbetoFood", "Sets specified food as favorite.", "food-SetFavorite", ChatAuthorizationLevel.Admin)]
        public static void FoodSetFav(IChatClient chatClient, User targetUser, string foodItem)
        {
            var _Title = "food-SetFavorite";
            foodItem = foodItem.Trim();

            // Same name match as the other subcommands: all food items including hidden, by Name
            // or DisplayName.
            var food = ClosestMatchingEntity(chatClient, foodItem, Item.AllItemsIncludingHidden.OfType<FoodItem>().ToList(), y => y.Name, y => y.DisplayName);

            var tasteBuds = targetUser.Stomach.TasteBuds;
            if (food == null) return;

            // CheckViableFoodPreference gates the move; the message quotes the
            // ItemTaste.MinCaloriesToBeFavOrWorst and MinNutrientsToBeFavOrWorst values.
            if (!CheckViableFoodPreference(food))
            {
                var errorMsg = LocalizeFormat("Your server settings require that food has at least {0} calories and {1} nutrients as well as cannot be in hidden category to be set as favorite.", $"{ItemTaste.MinCaloriesToBeFavOrWorst}", $"{ItemTaste.MinNutrientsToBeFavOrWorst}");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }
            // Rejecting the current favorite matters: otherwise the old-favorite step below would
            // give this same food a random taste and then overwrite it again.
            if (food == tasteBuds.Favorite)
            {
                var errorMsg = LocalizeStr("This food item is already set as user's favorite.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }
            // Refused so one food cannot be favorite and worst at once; the worst must be moved
            // first.
            if (food == tasteBuds.Worst)
            {
                var errorMsg = LocalizeStr("This food item is already this user's worst food. Please select a different item, or change user's worst food first.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Read before taking the lock, from the food's existing entry if it has one; this flag
            // is carried over to the new favorite entry.
            var foodDiscovered = tasteBuds.FoodToTaste.ContainsKey(food.Type) && tasteBuds.FoodToTaste[food.Type].Discovered;

            // Writes to Favorite and FoodToTaste happen under PlayerManagerDirector.tasteLock, the
            // same lock FoodSetWorst takes, so the two moves run one at a time.
            lock (PlayerManagerDirector.tasteLock)
            {
                // Favorite is set through reflection using the public instance property; if no
                // such property is found the command reports an internal error and changes
                // nothing.
                var propertyToUpdate = tasteBuds.GetType().GetProperty("Favorite", BindingFlags.Instance | BindingFlags.Public);
                if (propertyToUpdate is null)
                {
                    var errorMsg = LocalizeStr("Unable to assign the selected food. This is an internal logic error, report at WelbetoToolbox discord.");
                    if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                    else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                    return;
                }

                // The old favorite must be captured and re-tasted before SetValue, because after
                // that call Favorite already returns the new food.
                FoodItem oldFav = tasteBuds.Favorite;
                // The old favorite's new entry takes its Discovered flag from FavoriteDiscovered
                // as it stands before the switch.
                tasteBuds.FoodToTaste[oldFav.Type] = ItemTaste.MakeRandomNonExtremeTaste(tasteBuds.FavoriteDiscovered);

                propertyToUpdate.SetValue(tasteBuds, food);

                // A fresh entry with Preference Favorite replaces any ordinary taste the food had,
                // keeping only its discovered flag.
                tasteBuds.FoodToTaste[food.Type] = new ItemTaste()
                {
                    Discovered = foodDiscovered,
                    Preference = ItemTaste.TastePreference.Favorite
                };

                if (!CallerRCON(chatClient))
                {
                    var msg = LocalizeFormat("Favorite food for {0} was set to {1}.", targetUser.MarkedUpName, food.MarkedUpName);
                    // Reads back the random preference just stored for the old favorite so the
                    // admin sees what it became, e.g. "Good".
                    var oldMsg = LocalizeFormat("Tastiness of old Favorite food {0} was changed to a random value of {1}.", oldFav.MarkedUpName, Enum.GetName(typeof(ItemTaste.TastePreference), tasteBuds.FoodToTaste[oldFav.Type].Preference));
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), oldMsg);
                }
                else
                {
                    var msg = LocalizeFormat("Favorite food for {0} was set to {1}.", targetUser.Name, food.DisplayName);
                    var oldMsg = LocalizeFormat("Tastiness of old Favorite food {0} was changed to a random value of {1}.", oldFav.DisplayName, Enum.GetName(typeof(ItemTaste.TastePreference), tasteBuds.FoodToTaste[oldFav.Type].Preference));
                    Chat.SendRCONMsg(chatClient, msg);
                    Chat.SendRCONMsg(chatClient, oldMsg);
                }
            }
        }

        /// <summary>
        /// Mirror of FoodSetFav for the worst slot: validates, re-tastes the old worst food
        /// randomly, then points Worst at the new food.
        /// </summary>
        [ChatSubCommand("WelbetoFood", "Sets specified food as favorite.", "food-SetWorst", ChatAuthorizationLevel.Admin)]
        public static void FoodSetWorst(IChatClient chatClient, User targetUser, string foodItem)
        {
            var _Title = "food-SetWorst";
            foodItem = foodItem.Trim();

            var food = ClosestMatchingEntity(chatClient, foodItem, Item.AllItemsIncludingHidden.OfType<FoodItem>().ToList(), y => y.Name, y => y.DisplayName);

            var tasteBuds = targetUser.Stomach.TasteBuds;
            var tasteTypes = Enum.GetNames(typeof(ItemTaste.TastePreference)).ToList();
            if (food == null) return;

            // Same viability gate as for favorites.
            if (!CheckViableFoodPreference(food))
            {
                var errorMsg = LocalizeFormat("Your server settings require that food has at least {0} calories and {1} nutrients as well as cannot be in hidden category to be set as favorite.", $"{ItemTaste.MinCaloriesToBeFavOrWorst}", $"{ItemTaste.MinNutrientsToBeFavOrWorst}");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }
            // Rejecting the current worst prevents the old-worst re-taste from hitting the same
            // food it is about to assign.
            if (food == tasteBuds.Worst)
            {
                var errorMsg = LocalizeStr("This food item is already set as user's worst.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }
            // Keeps favorite and worst distinct; the favorite has to be moved first.
            if (food == tasteBuds.Favorite)
            {
                var errorMsg = LocalizeStr("This food item is this user's favorite food. Please select a different item, or change user's favorite food first.");
                if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                return;
            }

            // Discovered flag copied from the food's existing entry, or false when it has none.
            var foodDiscovered = tasteBuds.FoodToTaste.ContainsKey(food.Type) && tasteBuds.FoodToTaste[food.Type].Discovered;

            // Same lock as FoodSetFav, so a concurrent favorite move cannot interleave with this
            // one.
            lock (PlayerManagerDirector.tasteLock)
            {
                // Looks up the public instance Worst property for the reflective write; a missing
                // property aborts before any change.
                var propertyToUpdate = tasteBuds.GetType().GetProperty("Worst", BindingFlags.Instance | BindingFlags.Public);
                if (propertyToUpdate is null)
                {
                    var errorMsg = LocalizeStr("Unable to assign the selected food. This is an internal logic error, report at WelbetoToolbox discord.");
                    if (!CallerRCON(chatClient)) Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), _Title, message: errorMsg);
                    else Welbeto.Errors.SendRCONError(chatClient, _Title, message: errorMsg);
                    return;
                }

                // Captured before SetValue, since Worst returns the new food afterwards.
                FoodItem oldWorst = tasteBuds.Worst;
                // The replacement taste inherits WorstDiscovered as it was before the switch.
                tasteBuds.FoodToTaste[oldWorst.Type] = ItemTaste.MakeRandomNonExtremeTaste(tasteBuds.WorstDiscovered);

                propertyToUpdate.SetValue(tasteBuds, food);

                // Overwrites any prior entry for the new worst food with Preference Worst, keeping
                // its discovered flag.
                tasteBuds.FoodToTaste[food.Type] = new ItemTaste()
                {
                    Discovered = foodDiscovered,
                    Preference = ItemTaste.TastePreference.Worst
                };

                if (!CallerRCON(chatClient))
                {
                    var msg = LocalizeFormat("Worst food for {0} was set to {1}.", targetUser.MarkedUpName, food.MarkedUpName);
                    // Reports the random preference just written for the former worst food.
                    var oldMsg = LocalizeFormat("Tastiness of old worst food {0} was changed to a random value of {1}.", oldWorst.MarkedUpName, Enum.GetName(typeof(ItemTaste.TastePreference), tasteBuds.FoodToTaste[oldWorst.Type].Preference));
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), oldMsg);
                }
                else
                {
                    var msg = LocalizeFormat("Worst food for {0} was set to {1}.", targetUser.Name, food.DisplayName);
                    var oldMsg = LocalizeFormat("Tastiness of old worst food {0} was changed to a random value of {1}.", oldWorst.DisplayName, Enum.GetName(typeof(ItemTaste.TastePreference), tasteBuds.FoodToTaste[oldWorst.Type].Preference));
                    Chat.SendRCONMsg(chatClient, msg);
                    Chat.SendRCONMsg(chatClient, oldMsg);
                }
            }
        }

        /// <summary>
        /// With a food name, reports the stored preference for that food; without one, reports the
        /// favorite and worst foods and whether the user has discovered each.
        /// </summary>
        [ChatSubCommand("WelbetoFood", "Check user's taste in specific food item. Displays user's favorite and worst foods.", "food-Check", ChatAuthorizationLevel.Admin)]
        public static void FoodCheck(IChatClient chatClient, User targetUser, string foodItem = null)
        {
            // Both labels default to "undiscovered" and are used only in the branch that has no
            // food name.
            var favDiscovered = LocalizeStr("undiscovered");
            var worstDiscovered = LocalizeStr("undiscovered");

            var tasteBuds = targetUser.Stomach.TasteBuds;
            if (tasteBuds.FavoriteDiscovered) favDiscovered = LocalizeStr("discovered");
            if (tasteBuds.WorstDiscovered) worstDiscovered = LocalizeStr("discovered");

            // The optional argument defaults to null, which selects the summary branch; unlike the
            // other subcommands, the name is not trimmed.
            if (foodItem != null)
            {
                var food = ClosestMatchingEntity(chatClient, foodItem, Item.AllItemsIncludingHidden.OfType<FoodItem>().ToList(), y => y.Name, y => y.DisplayName);
                if (food == null) return;

                // A food with no FoodToTaste entry is reported as untried; the command then ends
                // without reading a preference.
                if (!targetUser.Stomach.TasteBuds.FoodToTaste.ContainsKey(food.Type))
                {

                    if (!CallerRCON(chatClient))
                    {
                        var msg = LocalizeFormat("{0} haven't tried {1} yet, they don't know how it tastes.", targetUser.MarkedUpName, food.MarkedUpName);
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
                    }
                    else
                    {
                        var msg = LocalizeFormat("{0} haven't tried {1} yet, they don't know how it tastes.", targetUser.Name, food.DisplayName);
                        Chat.SendRCONMsg(chatClient, msg);
                    }
                    return;
                }

                var foodTaste = targetUser.Stomach.TasteBuds.FoodToTaste[food.Type];
                // The preference is reported whether or not the entry's Discovered flag is set, so
                // admins can see tastes the player has not yet found.
                var preference = foodTaste.Preference.ToString();

                if (!CallerRCON(chatClient))
                {
                    var msg = LocalizeFormat("{0} finds {1} to have {2} taste.", targetUser.MarkedUpName, food.MarkedUpName, preference);
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
                }
                else
                {
                    var msg = LocalizeFormat("{0} finds {1} to have {2} taste.", targetUser.Name, food.DisplayName, preference);
                    Chat.SendRCONMsg(chatClient, msg);
                }
            }
            else
            {
                // Summary reads the Favorite and Worst properties directly, pairing each with the
                // discovered label prepared above.
                if (!CallerRCON(chatClient))
                {
                    var msgFav = LocalizeFormat("Favorite food for {0} is {1}. It is {2} by them.", targetUser.MarkedUpName, tasteBuds.Favorite.MarkedUpName, favDiscovered);
                    var msgWorst = LocalizeFormat("Worst food for {0} is {1}. It is {2} by them.", targetUser.MarkedUpName, tasteBuds.Worst.MarkedUpName, worstDiscovered);
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgFav);
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgWorst);
                }
                else
                {
                    var msgFav = LocalizeFormat("Favorite food for {0} is {1}. It is {2} by them.", targetUser.Name, tasteBuds.Favorite.DisplayName, favDiscovered);
                    var msgWorst = LocalizeFormat("Worst food for {0} is {1}. It is {2} by them.", targetUser.Name, tasteBuds.Worst.DisplayName, worstDiscovered);
                    Chat.SendRCONMsg(chatClient, msgFav);
                    Chat.SendRCONMsg(chatClient, msgWorst);
                }
            }
        }
    }
}
