/*
 * Tests two session behaviours of the player manager. A learnt profession with no skills under it
 * must be cleared when the player logs in again. PlayerManager.json must be reloadable while the
 * server keeps running, and a broken file must be refused.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class LoginTests : PlayerManagerTest
    {
        [Fact]
        public void ProfessionWithoutLearntSkillIsResetAtLogin()
        {
            using var server = new Server();
            // Bob learns Farmer with Farming under it, but Smith with nothing under it. After the
            // logout and login, only Smith is reported and reset.
            var output = server.Run("join Ann admin", "join Bob", "learn Bob Farmer 1", "learn Bob Farming 2", "learn Bob Smith 1", "logout Bob", "login Bob", "rcon /player-lvlSync Bob");
            Assert.Contains("[WelbetoToolbox]: Updated incorrect state of profession: Smith for player Bob. It had no learnt skills under it.", output);
            Assert.DoesNotContain("profession: Farmer", output);
        }

        [Fact]
        public void ReloadReadsTheFileAndRefusesABrokenOne()
        {
            using var server = new Server();
            using var session = server.Start();
            session.TypeAndWait("join Ann admin");
            var path = server.ConfigPath("PlayerManager.json");
            // The vehicle rescue option is switched on in the file before the reload, and the
            // cooldown command then serves as a probe of the reloaded settings.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"EnableUserVehicleRescueCommand\": false", "\"EnableUserVehicleRescueCommand\": true"));
            session.TypeAndWait("say Ann /player-rl", "say Ann /car-Cd Ann");
            File.WriteAllText(path, "{ \"ShowIPinTooltip\": tru");
            session.TypeAndWait("say Ann /player-rl", "rcon /player-rl", "say Ann /car-Cd Ann");
            var output = session.End();
            Assert.Contains("[Ann] chat: " + Tb + "<color=yellow>Configuration has been reloaded.</color>", output);
            Assert.Contains("[Ann] error: Command /player-rl failed: Your configuration file contains errors, reload aborted.", output);
            Assert.Contains("[RCON] error: Command player-rl failed: Your configuration file contains errors, reload aborted.", output);
            // Both cooldown replies appear, the second one after the broken reload. This shows
            // that a refused reload keeps the settings already loaded.
            Assert.Equal(2, output.Split("[Ann] error: Command /car-Cd failed: User has no active cooldown.").Length - 1);
        }
    }
}
