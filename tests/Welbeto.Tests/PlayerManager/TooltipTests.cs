/*
 * Tests the player info and shop tooltips shown when one player hovers over another. It also tests
 * the commands that choose which ID lines appear and which groups may see them. Only viewers in an
 * allowed group get the ID line, so each test puts Ann into such a group before the hover that
 * should show it. Settings changed by command are checked again in the saved PlayerManager.json.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class TooltipTests : PlayerManagerTest
    {
        /// <summary>
        /// The full ID line in its default order: IP address, Steam ID, then Slg ID, each wrapped
        /// in a link that carries its value.
        /// </summary>
        private const string BobInfo = "[Ann] tooltip PlayerInfo: <link=\"81.2.69.160\">IP Address: <color=#FFFF00>81.2.69.160</color></link> | <link=\"76562\">Steam ID: <color=#FFFF00>76562</color></link> | <link=\"slgbob\">Slg ID: <color=#FFFF00>slgbob</color></link>";

        [Fact]
        public void IdsShownOnlyToViewersInAllowedGroupAndShopsListEnabledStores()
        {
            using var server = new Server();
            // The first hover comes before Ann joins the Admin group and must show no ID line. Of
            // the two stores, only the open Bakery appears in the shop line.
            var output = server.Run(AnnIds, BobIds, "hover Ann Bob", "group-create Admin", "group-add Admin Ann", "store Bob Bakery 5 0 5", "store Bob Depot 6 0 6 closed", "hover Ann Bob", "hover Bob Ann");
            Assert.Equal(1, output.Split("[Ann] tooltip PlayerInfo").Length - 1);
            Assert.Contains(BobInfo, output);
            Assert.DoesNotContain("[Bob] tooltip PlayerInfo", output);
            Assert.Contains("[Ann] tooltip PlayerShopsInfo: Shops: <color=#30ECB9><link=\"StoreObject:Bakery-1\">Bakery</link></color> at <color=#3E7EEC><link>(5, 0, 5)</link></color>", output);
            Assert.DoesNotContain("Depot</link></color> at", output);
        }

        [Fact]
        public void TooltipConfChoosesTheLines()
        {
            using var server = new Server();
            // The first tooltip-conf keeps only the Steam line. The RCON call turns IP and Slg on
            // and Steam off.
            var output = server.Run(AnnIds, BobIds, "group-create Admin", "group-add Admin Ann", "say Ann /tooltip-conf false, true, false", "hover Ann Bob", "rcon /tooltip-conf true, false, true", "hover Ann Bob");
            Assert.Contains("[Ann] chat: " + Tb + "Player info tooltip options changed.", output);
            // Only the Steam link is present and it ends the line. Carriage returns are removed so
            // that the check holds with either line ending.
            Assert.Contains("[Ann] tooltip PlayerInfo: <link=\"76562\">Steam ID: <color=#FFFF00>76562</color></link>\n", output.Replace("\r", ""));
            Assert.Contains("[RCON] chat: Player info tooltip options changed.", output);
            Assert.Contains("[Ann] tooltip PlayerInfo: <link=\"81.2.69.160\">IP Address: <color=#FFFF00>81.2.69.160</color></link> | <link=\"slgbob\">Slg ID: <color=#FFFF00>slgbob</color></link>", output);
            var saved = File.ReadAllText(server.ConfigPath("PlayerManager.json"));
            Assert.Contains("\"ShowIPinTooltip\": true", saved);
        }

        [Fact]
        public void AllowedGroupsAddListDelete()
        {
            using var server = new Server();
            server.Run(); // the groups are read from the config file, as on every later start
            // Admin is on the allowed list by default. Deleting the lowercase name removes it, so
            // the second delete of Admin finds nothing. Ann stays allowed through Mods for the
            // first hover and loses that once Mods is removed.
            var output = server.Run(AnnIds, BobIds, "group-create Mods", "group-add Mods Ann", "say Ann /tooltip-grpAdd Nobody", "say Ann /tooltip-grpAdd Mods", "say Ann /tooltip-grpLs",
                "say Ann /tooltip-grpDel admin", "say Ann /tooltip-grpDel Admin", "hover Ann Bob", "say Ann /tooltip-grpDel Mods", "say Ann /tooltip-grpLs", "hover Ann Bob");
            Assert.Contains("[Ann] error: Command /tooltip-grpAdd failed: EM Group does not exist!", output);
            Assert.Contains("<color=yellow>Mods</color> added to allowed tootip info groups.", output);
            Assert.Contains("[Ann] chat: " + Tb + "Tooltip info groups: Admin, Mods", output);
            Assert.Contains("<color=yellow>admin</color> removed from allowed tootip info groups.", output);
            Assert.Contains("[Ann] error: Command /tooltip-grpdel failed: This group is not on the allowed list. Nothing to delete.", output);
            // Only the hover made while Mods was still allowed produces an ID line.
            Assert.Equal(1, output.Split("[Ann] tooltip PlayerInfo").Length - 1);
            Assert.Contains("[Ann] error: Command /tooltip-grpLs failed: Allowed groups list is empty.", output);
            Assert.Contains("\"ShowTooltipInfoToGroups\": []", File.ReadAllText(server.ConfigPath("PlayerManager.json")));
        }
    }
}
