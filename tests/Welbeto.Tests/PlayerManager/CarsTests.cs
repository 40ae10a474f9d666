/*
 * Tests the /car commands by running Server scripts with an admin, Ann, and a player, Bob, at
 * fixed positions. Vehicles are numbered by type in the order they are placed, so the first is
 * Truck-1, the next Cart-2 and so on. Refusals and results are matched in player chat, RCON chat
 * and PlayerManager.json. Distances are straight lines between positions, and "skip" moves time
 * forward for cooldowns.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class CarsTests : PlayerManagerTest
    {
        private const string Ann = "user Ann admin pos=0,0,0";
        private const string Bob = "user Bob pos=10,0,10";
        /// <summary>
        /// Prefix of Ann's confirmation lines in chat.
        /// </summary>
        private const string Conf = "[Ann] chat: " + Tb;

        [Fact]
        public void ListAndMyCars()
        {
            using var server = new Server();
            var output = server.Run(Ann, Bob, "say Bob /car-MyCars", "say Ann /car-List Bob", "vehicle Bob Truck 100 0 100", "vehicle Ann Cart 20 0 20",
                "say Ann /car-List Bob", "rcon /car-List Bob", "say Bob /car-MyCars");
            Assert.Contains("[Bob] error: Command /car-MyCars failed: You have no deployed vehicles that you own or have ownership rights to.", output);
            Assert.Contains("[Ann] error: Command /car-List failed: User has no deployed vehicles.", output);
            Assert.Contains("[Ann] info box \"<size=28><link=\"User:Bob\">Bob</link>'s <color=yellow>deployed</color> vehicles</size>\"", output);
            Assert.Contains("<link=\"/car-TpToUsr Truck-1, Bob\">", output);
            // Carriage returns are removed so the check holds for either line ending.
            Assert.Contains("[RCON] chat: Bob has the following vehicles: Vehicle: Truck, ID: Truck-1\n", output.Replace("\r", ""));
            Assert.Contains("<link=\"/car-Rez Truck-1\">", output);
        }

        [Fact]
        public void AdminMovesVehicleToUser()
        {
            using var server = new Server();
            var output = server.Run(Ann, Bob, "vehicle Bob Truck 100 0 100", "vehicle Bob Cart 20 0 20 mounted", "say Ann /car-TpToUsr Truck-1, Ann",
                "say Ann /car-TpToUsr Cart-2, Ann", "rcon /car-TpToUsr Cart-2, Bob", "rcon /car-TpToUsr Nope-9, Bob", "logout Bob", "say Ann /car-TpToUsr Truck-1, Bob");
            // The Truck moves from (100, 0, 100) to (0, 0, 3) beside Ann. The reported distance is
            // √(100² + 97²) = √19409 ≈ 139.32.
            Assert.Contains("[world] moved: Truck Truck-1 to (0, 0, 3)", output);
            Assert.Contains("Distance between points: <color=yellow>139.32</color> meters.", output);
            // Cart-2 was placed mounted, so its occupant blocks the move. Bob logging out makes
            // the last move fail because the target is offline.
            Assert.Contains("[Ann] error: You can't move an object that has occupants.", output);
            Assert.Contains("[RCON] error: Vehicle with the selected ID doesn't exist, is no longer deployed in the world", output);
            Assert.Contains("[Ann] error: Command /car-TpToUsr failed: Target user <link=\"User:Bob\">Bob</link> is offline.", output);
        }

        [Fact]
        public void RezRefusalsThenCooldownCountsDownOnTheTimers()
        {
            using var server = new Server();
            var output = server.Run(Ann, Bob, "vehicle Bob Truck 100 0 100", "vehicle Bob Cart 20 0 20 mounted", "vehicle Bob Wagon 30 0 30 loaded", "vehicle Ann Car 15 0 15",
                "say Bob /car-Rez Truck-1", "say Ann /car-EnableRez true", "say Bob /car-Rez Car-4", "say Bob /car-Rez Cart-2",
                "say Ann /car-SetLimits true, 50, 100", "say Bob /car-Rez Truck-1", "say Ann /car-SetLimits true, 500, 5000", "say Bob /car-Rez Truck-1",
                "say Ann /car-SetLimits true, 500, 100", "say Bob /car-Rez Wagon-3", "say Bob /car-Rez Truck-1", "skip 2", "say Bob /car-Rez Truck-1",
                "say Ann /car-Cd Bob", "skip 3600", "rcon /car-Cd Bob", "skip 3600", "say Ann /car-Cd Bob");
            Assert.Contains("[Bob] error: Command /car-Rez failed: Command is disabled on this server.", output);
            Assert.Contains(Conf + "EnableUserVehicleRescueCommand is now enabled.", output);
            Assert.Contains("[Bob] error: You don't have the necessary permissions to move this vehicle.", output);
            Assert.Contains("[Bob] error: You can't move an object that has occupants.", output);
            // Moving from (100, 0, 100) to Bob's spot (10, 0, 13) is √(90² + 87²) = √15669 ≈
            // 125.18, more than the 50 metre limit.
            Assert.Contains("[Bob] error: This server enforces maximum vehicle move distance of <color=yellow>50.0</color> meters, your move would be <color=green>125.18</color> meters.", output);
            // With the distance raised to 500, the 5000 calorie cost exceeds the 3000 in Bob's
            // stomach.
            Assert.Contains("[Bob] error: This server enforces required calories cost of <color=yellow>5000.0</color> your stomach has total amount of <color=green>3000.0</color> calories.", output);
            // With the limits at 500 and 100, the loaded Wagon-3 is refused, while the empty
            // Truck-1 is moved.
            Assert.Contains("[Bob] error: Server settings require moved vehicle to be empty.", output);
            Assert.Contains("[world] moved: Truck Truck-1 to (10, 0, 13)", output);
            // Two seconds after the successful rez, 2h − 2s = 1h 59m 58s of cooldown remains.
            // After skip 3600 it is 0h 59m 58s, and after another 3600 it is gone.
            Assert.Contains("[Bob] error: You have an exiting cooldown of <color=white><color=yellow>1</color>h <color=yellow>59</color>m <color=yellow>58</color>s.", output);
            Assert.Contains(Conf + "<color=yellow><link=\"User:Bob\">Bob</link> has an existing cooldown of <color=white><color=yellow>1</color>h <color=yellow>59</color>m <color=yellow>58</color>s.", output);
            Assert.Contains("[RCON] chat: <link=\"User:Bob\">Bob</link> has an existing cooldown of <color=white><color=yellow>0</color>h <color=yellow>59</color>m <color=yellow>58</color>s.", output);
            Assert.Contains("[Ann] error: Command /car-Cd failed: User has no active cooldown.", output);
        }

        [Fact]
        public void RezSettingsAndClearingTheCooldown()
        {
            using var server = new Server();
            var output = server.Run(Ann, Bob, "say Ann /car-Cd Bob", "say Ann /car-EnableRez true", "say Ann /car-SetCd 0", "say Ann /car-Cd Bob", "rcon /car-SetCd 1",
                "say Ann /car-clearCd Bob", "vehicle Bob Truck 12 0 12", "say Bob /car-Rez Truck-1", "skip 2", "say Ann /car-Cd Bob", "say Ann /car-clearCd Bob", "say Ann /car-Cd Bob",
                "rcon /car-SetLimits false, 10, 25.5", "rcon /car-EnableRez false");
            Assert.Contains("[Ann] error: Command /car-Cd failed: Self vehicle rescue is disabled on this server.", output);
            Assert.Contains(Conf + "UserVehicleCommandCooldownMinutes has been set to 0.", output);
            // A cooldown of 0 minutes counts as undefined, so /car-Cd refuses.
            Assert.Contains("[Ann] error: Command /car-Cd failed: Car rez cooldown is not defined on this server.", output);
            Assert.Contains("[RCON] chat: UserVehicleCommandCooldownMinutes has been set to 1.", output);
            Assert.Contains("[Ann] error: User has no exisitng cooldown.", output);
            // With a 1 minute cooldown and skip 2, 60 − 2 = 58 seconds are left. /car-clearCd then
            // removes them.
            Assert.Contains("has an existing cooldown of <color=white><color=yellow>0</color>h <color=yellow>0</color>m <color=yellow>58</color>s.", output);
            Assert.Contains(Conf + "<color=yellow>Cooldown has been cleared.</color>", output);
            Assert.Contains("[RCON] chat: EnableUserVehicleRescueCommand is now disabled.", output);
            var saved = File.ReadAllText(server.ConfigPath("PlayerManager.json"));
            // 10 is saved as 10.0, and EnableRez false is saved too.
            Assert.Contains("\"UserVehicleCommandDistanceLimit\": 10.0", saved);
            Assert.Contains("\"EnableUserVehicleRescueCommand\": false", saved);
        }
    }
}
