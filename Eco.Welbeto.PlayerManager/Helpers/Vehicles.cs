/*
 * Vehicle helpers behind chat commands: checking whether a vehicle may be moved to a target
 * position, performing the move, and rendering a clickable list of vehicles. CanMoveVehicle runs
 * its checks in a fixed order and stops at the first failure, reporting it to the caller.
 * MoveVehicle itself performs none of those checks. Players get messages in chat, and RCON callers
 * get them through the chat client's error reply. Limits for distance, calories and empty storage
 * come from PlayerManagerDirector.Config and apply only when requireAuth is set.
 */
using System.Text;
using Eco.EM.Framework.Resolvers;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Components;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Gameplay.World.EcoLog;
using Eco.Welbeto.Helpers;
using Eco.Shared.IoC;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Gameplay.Placement;
using System.Numerics;
using Eco.Shared.Voxel;
using Quaternion = Eco.Shared.Math.Quaternion;
using Player = Eco.Welbeto.Helpers.Player;
using Chat = Eco.Welbeto.Helpers.Chat;
using Text = Eco.Shared.Utils.Text;

namespace Eco.Welbeto.PlayerManager.Helpers
{
    internal class Vehicles
    {
        /// <summary>
        /// Returns true only when every check passes. Each failing check sends its own message and
        /// returns false, so the order of the checks decides which single error the caller sees.
        /// The caller's User is looked up from the chat client name and is used for ownership,
        /// calories and error delivery.
        /// </summary>
        internal static bool CanMoveVehicle(IChatClient chatClient, PhysicsWorldObject vehicle, Quaternion rotation, Vector3 spawnPosition, bool requireAuth, User movingUser)
        {
            User user = PlayerUtils.GetUser(chatClient.Name);
            if (vehicle is null)
            {
                chatClient.ErrorLocStr("Unable to find vehicle with given ID.");
                return false;
            }

            // Ownership is enforced only when requireAuth is set and the vehicle has an Auth
            // value; a vehicle without one passes this check.
            if (requireAuth && vehicle.Auth is not null && !vehicle.Auth.Owners.ContainsUser(user))
            {
                chatClient.ErrorLocStr("You don't have the necessary permissions to move this vehicle.");
                return false;
            }

            // Is this vehicle active in-game world?
            if (ServiceHolder<IWorldObjectManager>.Obj.All.FirstOrDefault(x => x == vehicle) is null)
            {
                chatClient.ErrorLocStr("The WorldObject you're attempting to move is not placed anywhere.");
                return false;
            }

            // Is the vehicle mounted by someone?
            if (vehicle.GetComponent<MountComponent>()?.IsMounted is true)
            {
                chatClient.ErrorLocStr("You can't move an object that has occupants.");
                return false;
            }

            // Is the target position even valid?
            if (vehicle.CreatingItem.IsValidPlacement(spawnPosition, rotation).NotifyIfFailed(user))
            {
                // Placement is tested using the item that created the vehicle, at the target
                // position and rotation. NotifyIfFailed receives the caller's User, and an RCON
                // caller also gets this chat-client error.
                if (Player.CallerRCON(chatClient))
                {
                    chatClient.ErrorLocStr("Unable to move vehicle, the target postion is blocked.");
                }
                return false;
            }

            // If the user isn't an admin, check for 'move' distance...
            if (requireAuth && PlayerManagerDirector.Config.UserVehicleCommandDistanceLimit > 0f)
            {
                // Distance is measured with the world's wrapped distance. A limit of zero or less
                // disables the check, and a move exactly at the limit passes. With the '.0#'
                // format, 150 shows as 150.0 and 87.456 as 87.46.
                float maxDist = PlayerManagerDirector.Config.UserVehicleCommandDistanceLimit;
                float currDist = Eco.World.World.WrappedDistance(vehicle.Position, spawnPosition);

                if (currDist > maxDist)
                {
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendError(Textual.LocalizeFormat("This server enforces maximum vehicle move distance of {0} meters, your move would be {1} meters.", $"<color=yellow>{maxDist:.0#}</color>", $"<color=green>{currDist:.0#}</color>"), user);
                    }
                    else
                    {
                        // RCON output has no color tags, only the plain numbers in the same
                        // sentence.
                        string rconMsg = Textual.LocalizeFormat("This server enforces maximum vehicle move distance of {0} meters, your move would be {1} meters.", $"{maxDist:.0#}", $"{currDist:.0#}");
                        chatClient.ErrorLocStr(rconMsg);
                    }
                    return false;
                }
            }

            // Does the caller have enough calories to perform the spawn?
            if (requireAuth && PlayerManagerDirector.Config.UserVehicleCommandCaloricCost > 0f)
            {
                // Only the current stomach calories are compared, and a value equal to the cost
                // passes; with a cost of 500, a stomach holding 499 calories is refused. No
                // calories are deducted here.
                float costCal = PlayerManagerDirector.Config.UserVehicleCommandCaloricCost;
                float curCal = user.Stomach.Calories;

                if (curCal < costCal)
                {
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendError(Textual.LocalizeFormat("This server enforces required calories cost of {0} your stomach has total amount of {1} calories.", $"<color=yellow>{costCal:.0#}</color>", $"<color=green>{curCal:.0#}</color>"), user);
                    }
                    else
                    {
                        string rconMsg = Textual.LocalizeFormat("This server enforces required calories cost of {0} your stomach has total amount of {1} calories.", $"{costCal:.0#}", $"{curCal:.0#}");
                        chatClient.ErrorLocStr(rconMsg);
                    }
                    return false;
                }
            }

            // Is the vehicle empty & is the config only allowing empty vehicles to be moved?
            if (requireAuth && PlayerManagerDirector.Config.UserVehicleMustBeEmpty && !vehicle.GetComponent<PublicStorageComponent>().Storage.IsEmpty)
            {
                chatClient.ErrorLocStr("Server settings require moved vehicle to be empty.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves the vehicle without validation. The physics controller is set with a predicate
        /// returning false, the object is moved to the integer position from XYZi with the given
        /// rotation, the network manager is told it moved, and the predicate is set back to true.
        /// Any exception is caught and reported under comID 'move-vehicle', and the method returns
        /// false.
        /// </summary>
        internal static bool MoveVehicle(IChatClient chatClient, PhysicsWorldObject vehicle, Quaternion rotation, Vector3 spawnPosition)
        {
            string comID = "move-vehicle";
            User movingUser = PlayerUtils.GetUser(chatClient.Name);

            try
            {
                vehicle.SetPhysicsController(null, () => { return false; });
                vehicle.MoveWorldObjectTo(spawnPosition.XYZi(), rotation);
                NetObjectManager.Default.OnObjectMoved(vehicle);
                vehicle.SetPhysicsController(null, () => { return true; });
                return true;
            }
            catch (Exception e)
            {
                string errorMsg = Textual.LocalizeFormat("Unable to teleport vehicle to user. Error was: {0}", e.Message);
                // In-game callers get the error through the shared error helper tied to their
                // User; RCON callers get it on the RCON channel.
                if (!Player.CallerRCON(chatClient))
                {
                    _ = Welbeto.Errors.Error(movingUser, comID, null, null, errorMsg, null);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, comID, null, null, errorMsg);
                }
                return false;
            }
        }

        /// <summary>
        /// Builds one block per non-null vehicle, holding its name, a copyable ID and a copyable
        /// ready-made command, then appends usage help. By default the command is '/car-TpToUsr
        /// &lt;vehicle&gt;, &lt;target name&gt;'; with selfCommands it becomes '/car-Rez
        /// &lt;vehicle&gt;' with no user suffix. The vehicle's string form serves as the ID in
        /// both.
        /// </summary>
        internal static string FormatCarsList(IEnumerable<PhysicsWorldObject> vehicles, bool selfCommands, User targetUser)
        {
            List<PhysicsWorldObject> carsToProduce = vehicles.Where(x => x != null).ToList();
            // When no non-null vehicle remains, a notice explaining that IDs change on redeploy is
            // returned in place of the list.
            if (carsToProduce is null || !carsToProduce.Any())
            {
                string seemsToBeNoLonger = Textual.LocalizeStr("It seems all of the vehicles are no longer deployed, or their IDs changed.");
                string vehIds = Textual.LocalizeStr("Vehicle entity IDs change everytime they are stored and re-deployed.");
                string withThisInMind = Textual.LocalizeStr("Please issue the command again, to refresh the list.");
                return $"<color=yellow>{seemsToBeNoLonger}</color>" + "<br>" + $"{vehIds}<color=green>" + "<br>" + $"<br>{withThisInMind}</color>";
            }

            StringBuilder help = new();
            StringBuilder sb = new();

            string command, commandFinisher;
            command = "/car-TpToUsr";
            commandFinisher = ", " + targetUser.Name;

            // Left-clicks = clipboard actions; ctrl+clicks = marker; shift-clicks = deed
            if (selfCommands)
            {
                command = "/car-Rez";
                commandFinisher = string.Empty;
            }

            carsToProduce.Where(x => x != null).Select(y =>
            {
                return $"<br><size=22>------------<color=#96d7f5><br>{y.MarkedUpName}</color><br><color=yellow></size>"
                + $"{Text.CopyToClipBoard($"<size=21><color=yellow>ID</color>", Text.Color("#ADD8E6", y), y.ToString())}</color></size>"
                + $"<br><color=yellow>{Text.CopyToClipBoard($"<size=21>Command", Text.Color("#ACD8E6", "click to copy</size>"), $"{command} {y}{commandFinisher}")}</color>";
            }).ToList().ForEach(z => { _ = sb.AppendLine(z); });

            // A closing separator ends the last entry before the help text is appended.
            _ = sb.AppendLine("<size=22>------------</size>");

            _ = help.AppendLine("<br><size=16>You can <color=yellow><i>left click</i></color> on the <color=green>ID</color> field to copy it's text to clipboard and then <color=yellow><i>Ctrl+V</i></color> in the command you want to use the ID in.");
            _ = help.AppendLine("<br><size=16><color=yellow><i>Left click</i></color> on the <color=green>command</color> field will copy it's text to clipboard - using <color=yellow><i>Ctrl+V</i></color> in chat prompt will paste the enitre command there.");
            _ = help.AppendLine("<br><color=yellow><i>Hover</i></color> over the <color=green>Vehicle</color> to get details in popup, <color=yellow><i>Ctrl+Click</i></color> to set map marker or <color=yellow><i>Shift+Click</i></color> to inspect deed ownership details.");

            return sb.ToString() +
                          help.ToString();
        }
    }
}
