/*
 * Provides the "Cars" chat commands that list a user's deployed vehicles, teleport a vehicle in
 * front of a user, and manage the settings and cooldown for users rescuing their own vehicles.
 * Each handler checks Player.CallerRCON and sends its reply either as a plain RCON message or as
 * in-game chat, errors and info boxes. Vehicles are found by scanning NetObjectManager for
 * PhysicsWorldObject instances, matching either their owners or their ToString text against the
 * given id. Per-user cooldowns live in TimerManager under the key from Player.CreateExtendedId.
 * Settings changes write PlayerManagerDirector.Config and save it while holding configSaveLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using Eco.Welbeto.PlayerManager.Entities;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Services;
using Eco.Shared.Voxel;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.PlayerManager.Commands
{
    /// <summary>
    /// Holds the static handlers; the chat system finds them through the ChatCommandHandler
    /// attribute.
    /// </summary>
    [ChatCommandHandler]
    public class Vehicles
    {
        /// <summary>
        /// Parent command of the group; every subcommand below names it as "Cars", and its own body
        /// does nothing.
        /// </summary>
        [ChatCommand("Cars", "WelbetoToolbox: Vehicles management.", ChatAuthorizationLevel.User)]
        public static void Cars()
        { }

        /// <summary>
        /// Admin listing of the vehicles that targetUser is an owner of, shown as an info box in
        /// game or as one line of text over RCON.
        /// </summary>
        [ChatSubCommand("Cars", "Lists player's deployed vehicles.", "car-List", ChatAuthorizationLevel.Admin)]
        public static void CarList(IChatClient chatClient, User targetUser, bool focusCopyOnIssuer = false)
        {
            string commandType = "car-List";
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            // Skips null objects and objects without Auth before checking owners, so unowned
            // physics objects never appear.
            List<PhysicsWorldObject> cars = NetObjectManager.Default
                .GetNetObjectsOfType<PhysicsWorldObject>()
                .Where(x => x != null && x.Auth != null && x.Auth.Owners.ContainsUser(targetUser)).ToList();

            // An empty result stops the command here and reports an error through the channel that
            // matches the caller.
            if (cars == null || !cars.Any())
            {
                var errStr = "User has no deployed vehicles.".LocalizeStr();
                if (!Player.CallerRCON(chatClient)) Welbeto.Errors.Error(calledBy, commandType, null, null, errStr);
                else Welbeto.Errors.SendRCONError(chatClient, commandType, null, null, errStr);

                return;
            }

            if (!Player.CallerRCON(chatClient))
            {
                // The list text is built with targetUser as the viewer, and is rebuilt with the
                // issuer as the viewer when focusCopyOnIssuer is true.
                var text = Helpers.Vehicles.FormatCarsList(cars, false, targetUser);
                if (focusCopyOnIssuer) text = Helpers.Vehicles.FormatCarsList(cars, false, calledBy);
                calledBy.Player.LargeInfoBox(Localizer.NotLocalizedStr($"<size=28>{targetUser.UILink()}'s {"<color=yellow>"}deployed{"</color>"} vehicles</size>"), Localizer.NotLocalizedStr(text));
            }
            else
            {
                // Each ID is the object's ToString text, the same string that CarTpToUsr and
                // CarSelfTp compare against, ignoring case, to pick a vehicle.
                List<string> carList = cars.Select(x => "Vehicle: " + $"{x.Name}, ID: {x}").ToList();
                string msg = "{0} has the following vehicles: {1}".LocalizeFormat(targetUser.Name, string.Join(" ", carList));
                Chat.SendRCONMsg(chatClient, msg);
            }
        }

        /// <summary>
        /// Admin rescue that moves a vehicle, chosen by its ID text, to a spot in front of
        /// targetUser; it does not check who owns the vehicle.
        /// </summary>
        [ChatSubCommand("Cars", "Rescue user's vehicle. Teleports vehicle with all its content the to user's position.", "car-TpToUsr", ChatAuthorizationLevel.Admin)]
        public static void CarTpToUsr(IChatClient chatClient, string vehicleId, User targetUser)
        {
            string commandType = "car-TpToUsr";
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            // The target's position and rotation set the destination, so an offline target stops
            // the command before any lookup.
            if (!Player.IsOnline(targetUser))
            {
                if (!Player.CallerRCON(chatClient)) Errors.ErrorPlayerNotOnline(calledBy, commandType, targetUser);
                else Errors.ErrorPlayerNotOnline(chatClient, commandType, targetUser);

                return;
            }

            // Takes the first object whose ToString text matches vehicleId, ignoring case; a null
            // result means nothing in the world matches any more.
            PhysicsWorldObject car = NetObjectManager.Default.GetNetObjectsOfType<PhysicsWorldObject>()
                .FirstOrDefault(x => x.ToString().Equals(vehicleId, StringComparison.OrdinalIgnoreCase));

            if (car == null)
            {
                Errors.CarNoLongerInWorld(chatClient);
                return;
            }

            Quaternion desiredRotation = targetUser.Rotation;
            // offset player position by 3 units in its forward direction
            System.Numerics.Vector3 desiredPosition = targetUser.Position + desiredRotation.Forward * 3;
            // Measured before the move, because afterwards car.Position would already be the
            // destination and the distance would read as zero.
            float distanceFromOrigin = Eco.World.World.WrappedDistance(car.Position, desiredPosition); // detect a distance moved
            // The admin path passes false for this flag and the self-rescue path passes true; when
            // this returns false the command ends with no further message here.
            if (!Helpers.Vehicles.CanMoveVehicle(chatClient, car, desiredRotation, desiredPosition, false, calledBy)) return;

            // A confirmation is sent only when MoveVehicle returns true; when it returns false
            // nothing more is sent from this method.
            if (Helpers.Vehicles.MoveVehicle(chatClient, car, desiredRotation, desiredPosition))
            {
                if (!Player.CallerRCON(chatClient))
                {
                    string moved = Helpers.Display.CarMoved(distanceFromOrigin);
                    Chat.SendWarning(calledBy, moved);
                    Chat.SendPlayerConf(calledBy, moved);
                }
                else chatClient.MsgLocStr("Vehicle has been moved.");
            }
        }

        /// <summary>
        /// Self-service version of CarList for in-game users, limited to vehicles the caller is an
        /// owner of.
        /// </summary>
        [ChatSubCommand("Cars", "Lists player's own deployed vehicles.", "car-MyCars", ChatAuthorizationLevel.User)]
        public static void CarMyCars(User user)
        {
            string commandType = "car-MyCars";
            List<PhysicsWorldObject> cars = NetObjectManager.Default
                .GetNetObjectsOfType<PhysicsWorldObject>()
                .Where(x => x != null && x.Auth != null && x.Auth.Owners.ContainsUser(user)).ToList();

            if (cars == null || !cars.Any())
            {
                string errStr = "You have no deployed vehicles that you own or have ownership rights to.".LocalizeStr();
                Welbeto.Errors.Error(user, commandType, null, null, errStr);
                return;
            }

            // Passes true for the flag that CarList sets to false, with the caller as the viewer.
            var text = Helpers.Vehicles.FormatCarsList(cars, true, user);
            user.Player.LargeInfoBox(Localizer.NotLocalizedStr($"<size=28>{user.UILink()}'s {"<color=yellow>"}deployed{"</color>"} vehicles</size>"), Localizer.NotLocalizedStr(text));
        }

        /// <summary>
        /// Order of steps: check that the command is enabled, check the cooldown, find the vehicle,
        /// check the move, then move, and only after a successful move start the cooldown and burn
        /// calories.
        /// </summary>
        [ChatSubCommand("Cars", "Teleports user's vehicle, with all its content - to the user. Subject to cooldown.", "car-Rez", ChatAuthorizationLevel.User)]
        public static void CarSelfTp(User user, string vehicleId)
        {
            if (PlayerManagerDirector.Config.EnableUserVehicleRescueCommand)
            {
                // The same key is used by CarCd and ClearCd to find this user's cooldown.
                string userCd = Player.CreateExtendedId(user);
                IWelbetoTickable tickable = TimerManager.GetTickable<CarCooldown>(userCd);
                if (tickable != null && tickable.TimeLeft > 0)
                {
                    // TimeLeft is read as milliseconds; for example 90000 becomes a span of 1.5
                    // minutes before it is formatted.
                    var dueInMinutes = TimeSpan.FromMilliseconds(tickable.TimeLeft);
                    Chat.SendError("You have an exiting cooldown of {0}.".LocalizeFormat(Helpers.Display.GetTimeLeft(dueInMinutes)), user);
                    return;
                }

                // Picks the vehicle by ID text alone, like CarTpToUsr.
                PhysicsWorldObject car = NetObjectManager.Default.GetNetObjectsOfType<PhysicsWorldObject>()
                .FirstOrDefault(x => x.ToString().Equals(vehicleId, StringComparison.OrdinalIgnoreCase));

                if (car == null)
                {
                    Errors.CarNoLongerInWorld(user);
                    return;
                }

                Quaternion desiredRotation = user.Rotation;
                // offset player position by 3 units in its forward direction
                System.Numerics.Vector3 desiredPosition = user.Position + desiredRotation.Forward * 3;
                float distanceFromOrigin = Eco.World.World.WrappedDistance(car.Position, desiredPosition); // detect a distance moved

                if (!Helpers.Vehicles.CanMoveVehicle(user, car, desiredRotation, desiredPosition, true, user)) return;
                bool moved = Helpers.Vehicles.MoveVehicle(user, car, desiredRotation, desiredPosition);
                // A cooldown setting of zero or less means no timer is created, so the user can
                // repeat the command at once; a failed move never starts one.
                if (moved && PlayerManagerDirector.Config.UserVehicleCommandCooldownMinutes > 0)
                {
                    // Only the key and the active flag are set here; this call replaces any
                    // earlier timer that has the same key.
                    TimerManager.AddOrUpdateTickable<CarCooldown>(new CarCooldown() { Title = userCd, IsActive = true });
                }

                // Calories are charged only after a move succeeds, and only when the configured
                // cost is positive.
                if (moved && PlayerManagerDirector.Config.UserVehicleCommandCaloricCost > 0)
                {
                    user.Stomach.BurnCalories(PlayerManagerDirector.Config.UserVehicleCommandCaloricCost);
                }

                if (moved)
                {
                    // let issuing player know
                    string iMoved = Helpers.Display.CarMoved(distanceFromOrigin);
                    // The same moved-distance text goes out as both a warning and a confirmation.
                    Chat.SendWarning(user, Helpers.Display.CarMoved(distanceFromOrigin));
                    Chat.SendPlayerConf(user, iMoved);
                }
            }
            else
            {
                string commandType = "car-Rez";
                var errStr = "Command is disabled on this server.".LocalizeStr();
                Welbeto.Errors.Error(user, commandType, null, null, errStr);
            }
        }

        /// <summary>
        /// Admin check of a user's remaining self-rescue cooldown; it reports an error if the
        /// feature is disabled, if no cooldown length is set, or if the user has no time left.
        /// </summary>
        [ChatSubCommand("Cars", "Checks user's timer on self vehicle rescue command", "car-Cd", ChatAuthorizationLevel.Admin)]
        public static void CarCd(IChatClient chatClient, User targetUser)
        {
            string commandType = "car-Cd";
            if (!PlayerManagerDirector.Config.EnableUserVehicleRescueCommand)
            {
                var errStr = "Self vehicle rescue is disabled on this server.".LocalizeStr();
                if (Player.CallerRCON(chatClient)) Welbeto.Errors.SendRCONError(chatClient, commandType, null, null, errStr);
                else Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), commandType, null, null, errStr);
                return;
            }

            if (PlayerManagerDirector.Config.UserVehicleCommandCooldownMinutes <= 0)
            {
                var errStr = "Car rez cooldown is not defined on this server.".LocalizeStr();
                if (Player.CallerRCON(chatClient)) Welbeto.Errors.SendRCONError(chatClient, commandType, null, null, errStr);
                else Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), commandType, null, null, errStr);
                return;
            }

            // Uses the same key that CarSelfTp uses when it creates the timer.
            IWelbetoTickable tickable = TimerManager.GetTickable<CarCooldown>(Player.CreateExtendedId(targetUser));

            // A timer that is still registered but has run out counts as no cooldown here.
            if (tickable == null || tickable.TimeLeft <= 0)
            {
                var errStr = "User has no active cooldown.".LocalizeStr();
                if (Player.CallerRCON(chatClient)) Welbeto.Errors.SendRCONError(chatClient, commandType, null, null, errStr);
                else Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), commandType, null, null, errStr);
                return;
            }

            if (tickable != null && tickable.TimeLeft > 0)
            {
                var dueInMinutes = TimeSpan.FromMilliseconds(tickable.TimeLeft);
                var msg = "{0} has an existing cooldown of {1}.".LocalizeFormat(targetUser.MarkedUpName, Helpers.Display.GetTimeLeft(dueInMinutes));
                if (Player.CallerRCON(chatClient)) Chat.SendRCONMsg(chatClient, msg);
                else Chat.SendWarning(PlayerUtils.GetUser(chatClient.Name), msg);
            }
        }

        [ChatSubCommand("Cars", "Enable user vehicle rescue self command.", "car-EnableRez", ChatAuthorizationLevel.Admin)]
        public static void CarEnableRez(IChatClient chatClient, bool enable)
        {
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            // Holding configSaveLock keeps this write and save from running at the same time as
            // the other settings commands that use the lock.
            lock (PlayerManagerDirector.configSaveLock)
            {
                // CarSelfTp and CarCd read this flag on every call, so the change applies to the
                // next command.
                PlayerManagerDirector.Config.EnableUserVehicleRescueCommand = enable;
                PlayerManagerDirector.SaveConfig();
                if (!Player.CallerRCON(chatClient)) Chat.SendPlayerConfProperty(calledBy, "EnableUserVehicleRescueCommand", enable);
                else Chat.SendPlayerConfModuleStatus(chatClient, "EnableUserVehicleRescueCommand", enable);
            }
        }

        [ChatSubCommand("Cars", "Set car self rez cooldown.", "car-SetCd", ChatAuthorizationLevel.Admin)]
        public static void CarSetCd(IChatClient chatClient, float minutes)
        {
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            lock (PlayerManagerDirector.configSaveLock)
            {
                // A value of zero or less stops CarSelfTp from creating timers and makes CarCd
                // report that no cooldown is defined.
                PlayerManagerDirector.Config.UserVehicleCommandCooldownMinutes = minutes;
                PlayerManagerDirector.SaveConfig();
                if (!Player.CallerRCON(chatClient)) Chat.SendPlayerConfPropertySet(calledBy, "UserVehicleCommandCooldownMinutes", minutes.ToString());
                else Chat.SendPlayerConfPropertySet(chatClient, "UserVehicleCommandCooldownMinutes", minutes.ToString());
            }
        }

        /// <summary>
        /// Removes a user's self-rescue cooldown timer so they can use car-Rez again.
        /// </summary>
        [ChatSubCommand("Cars", "Clears car rez cooldown on target user.", "car-clearCd", ChatAuthorizationLevel.Admin)]
        public static void ClearCd(IChatClient chatClient, User targetUser)
        {
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            string userCd = Player.CreateExtendedId(targetUser);
            IWelbetoTickable tickable = TimerManager.GetTickable<CarCooldown>(userCd);

            // Only a missing timer counts as no cooldown here, so a timer that has run out but is
            // still registered is removed and reported as cleared.
            if (tickable == null)
            {
                var userHasNoCd = "User has no exisitng cooldown.".LocalizeStr();
                if (!Player.CallerRCON(chatClient)) Chat.SendError(userHasNoCd, calledBy);
                else chatClient.ErrorLocStr(userHasNoCd);

                return;
            }

            TimerManager.RemoveTickable<CarCooldown>(userCd);
            var cleared = "Cooldown has been cleared.".LocalizeStr();
            if (!Player.CallerRCON(chatClient)) Chat.SendWarning(calledBy, cleared);
            else Chat.SendRCONMsg(chatClient, cleared);
        }

        /// <summary>
        /// Sets all three self-rescue limits in one call; a caloricCost of zero or less turns off
        /// the calorie charge in CarSelfTp.
        /// </summary>
        [ChatSubCommand("Cars", "Set car self rez command limitations.", "car-SetLimits", ChatAuthorizationLevel.Admin)]
        public static void CarSetLimits(IChatClient chatClient, bool requireEmpty, float maximumDistance, float caloricCost)
        {
            User calledBy = PlayerUtils.GetUser(chatClient.Name);
            lock (PlayerManagerDirector.configSaveLock)
            {
                PlayerManagerDirector.Config.UserVehicleMustBeEmpty = requireEmpty;
                PlayerManagerDirector.Config.UserVehicleCommandDistanceLimit = maximumDistance;
                PlayerManagerDirector.Config.UserVehicleCommandCaloricCost = caloricCost;
                // Saved once, after all three values are set, while the lock is still held.
                PlayerManagerDirector.SaveConfig();
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConfPropertySet(calledBy, "UserVehicleMustBeEmpty", requireEmpty.ToString());
                    Chat.SendPlayerConfPropertySet(calledBy, "UserVehicleCommandDistanceLimit", maximumDistance.ToString());
                    Chat.SendPlayerConfPropertySet(calledBy, "UserVehicleCommandCaloricCost", caloricCost.ToString());

                }
                else
                {
                    Chat.SendPlayerConfPropertySet(chatClient, "UserVehicleMustBeEmpty", requireEmpty.ToString());
                    Chat.SendPlayerConfPropertySet(chatClient, "UserVehicleCommandDistanceLimit", maximumDistance.ToString());
                    Chat.SendPlayerConfPropertySet(chatClient, "UserVehicleCommandCaloricCost", caloricCost.ToString());
                }
            }
        }
    }
}
