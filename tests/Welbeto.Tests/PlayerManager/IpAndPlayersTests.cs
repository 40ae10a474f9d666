/*
 * Tests the player manager's IP lookup, shared-IP and IP-list commands, and its online player
 * list. Each test runs a scripted session on its own Server and searches the returned transcript
 * for exact lines, both from chat and over RCON. The detailed lookup test starts a separate IpInfo
 * process on a free loopback port and points the PlayerManager.json geolocation URL at it before
 * the run. It then kills that process to check the fallback. AnnIds gives Ann a local-pool address
 * and BobIds gives Bob a public one, and that difference decides whether a detailed lookup is
 * made.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class IpAndPlayersTests : PlayerManagerTest
    {

        [Fact]
        public void IpSimpleInGameAndOverRconAndOfflineRefused()
        {
            using var server = new Server();
            // Bob is logged out between the two pairs of lookups. The first pair reaches an online
            // target, and the last two, one from chat and one over RCON, must fail as offline.
            // Chat output wraps names in user links, while RCON output uses plain names.
            var output = server.Run(AnnIds, BobIds, "say Ann /ip Bob, true", "rcon /ip Bob", "logout Bob", "say Ann /ip Bob", "rcon /ip Bob");
            Assert.Contains("[Ann] chat: " + Tb + "The IP Address of user: <link=\"User:Bob\">Bob</link> is: <color=yellow> 81.2.69.160 </color>", output);
            Assert.Contains("[RCON] chat: Only simple IP check is available though RCON.", output);
            Assert.Contains("[RCON] chat: The IP Address of user: Bob is: 81.2.69.160", output);
            Assert.Contains("[Ann] error: Command /ip failed: Target user <link=\"User:Bob\">Bob</link> is offline.", output);
            Assert.Contains("[RCON] error: Command ip failed: Target user Bob is offline.", output);
            // The test never writes PlayerManager.json, so after the run the file holds the
            // default geolocation service address that the run wrote.
            Assert.Contains("\"IpGeolocationServiceUrl\": \"http://api.ipinfodb.com/v3/ip-city/\"", File.ReadAllText(server.ConfigPath("PlayerManager.json")));
        }

        [Fact]
        public void IpDetailedAsksTheGeolocationServiceOfTheSetting()
        {
            using var server = new Server();
            var ranges = Path.Combine(server.Dir, "ranges.txt");
            File.WriteAllText(ranges, "# test ranges\n81.2.69.0-81.2.69.255 | GB | United Kingdom | England | London | EC1A | 51.5 | -0.12 | +00:00\n");
            // Binding to port 0 lets the system pick a free loopback port. The listener is stopped
            // at once so that the IpInfo process can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var service = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(AppContext.BaseDirectory, "IpInfo.dll")} {port} {ranges}") { RedirectStandardOutput = true });
            try
            {
                // Reading the first output line blocks until the service reports that it is
                // listening, so no lookup is sent before it can answer.
                Assert.StartsWith("IpInfo listening", service.StandardOutput.ReadLine());
                Directory.CreateDirectory(Path.GetDirectoryName(server.ConfigPath("PlayerManager.json")));
                // The settings file is created and overwritten before the run with only the
                // service URL, so lookups go to the local service.
                File.WriteAllText(server.ConfigPath("PlayerManager.json"), $"{{ \"IpGeolocationServiceUrl\": \"http://127.0.0.1:{port}/v3/ip-city/\" }}");

                var output = server.Run(AnnIds, BobIds, "user Cid ip=5.6.7.8", "say Ann /ip Bob", "say Ann /ip Cid", "say Ann /ip Ann");
                Assert.Contains("Please wait... Retrieving detailed IP Address information...", output);
                Assert.Contains("User's <color=yellow>ISP</color> is located in: <color=yellow> United Kingdom </color> City: <color=yellow> London </color> Region: <color=yellow> England </color> Timezone: <color=yellow> +00:00 </color>", output);
                Assert.Contains("[Ann] error: Command /ip failed: There was an error retrieving detailed IP Address info. Status: ERROR, Error message: <i><color=yellow>IP address not found.</color></i>", output);
                Assert.Contains("The IP Address of user: <link=\"User:Cid\">Cid</link> is: <color=yellow> 5.6.7.8 </color>", output);
                Assert.Contains("Detailed connection and IP info is disabled for local addresses pools.", output);
                Assert.Contains("User <link=\"User:Ann\">Ann</link> connects from <color=yellow>local IP address</color>.", output);

                // With the service stopped, the second run cannot reach it. It must report that
                // geolocation is unavailable and still deliver Bob's basic address.
                service.Kill();
                service.WaitForExit();
                output = server.Run(AnnIds, BobIds, "say Ann /ip Bob");
                Assert.Contains("[Ann] error: Command /ip failed: Geolocation data unavailable at this time. Only basic information delivered.", output);
                Assert.Contains("The IP Address of user: <link=\"User:Bob\">Bob</link> is: <color=yellow> 81.2.69.160 </color>", output);
            }
            finally
            {
                service.Kill();
            }
        }

        [Fact]
        public void IpSameAndIpList()
        {
            using var server = new Server();
            // Before Cid is created with Bob's address, no two users share an IP. Afterwards Bob
            // and Cid are both listed with that address, in chat and over RCON.
            var output = server.Run(AnnIds, BobIds, "say Ann /ip-same", "user Cid ip=81.2.69.160", "say Ann /ip-same", "rcon /ip-same", "say Ann /ip-list", "rcon /ip-list");
            Assert.Contains("[Ann] chat: " + Tb + "There are no users who share same IPs.", output);
            Assert.Contains("[Ann] chat: " + Tb + "<link=\"User:Bob\">Bob</link> (81.2.69.160) <link=\"User:Cid\">Cid</link> (81.2.69.160)", output);
            Assert.Contains("[RCON] chat: Bob (81.2.69.160) Cid (81.2.69.160)", output);
            // The IP list panel has one row per user, address first, in the order Ann, Bob, Cid.
            Assert.Contains("[Ann] info panel \"Users and their IPs\": <size=24><u>IP Address</u></size>\t\t\t\t\t<size=24><u>Player's Name</u></size>\t<br><br>192.168.1.5    <link=\"User:Ann\">Ann</link><br>81.2.69.160    <link=\"User:Bob\">Bob</link><br>81.2.69.160    <link=\"User:Cid\">Cid</link><br>", output);
            Assert.Contains("[RCON] chat: Ann 192.168.1.5", output);
        }

        [Fact]
        public void OnlineVerticalHorizontalAndOverRcon()
        {
            using var server = new Server();
            // Cid joins and logs out, which leaves two online players and one offline out of
            // three. Bob then asks for the list in the default form, in both horizontal forms and
            // with an unknown argument.
            var output = server.Run(AnnIds, BobIds, "user Cid", "logout Cid", "say Bob /Online", "say Bob /Online h, 1", "say Bob /Online h, 0", "say Bob /Online x", "rcon /Online");
            Assert.Contains("Online Players: <color=yellow>2</color>\t\tOffline Players: <color=red>1</color>\t\tAll Players: <color=blue>3</color>", output);
            Assert.Contains("<link=\"User:Ann\">Ann</link><br><link=\"User:Bob\">Bob</link>", output);
            Assert.Contains("<link=\"User:Ann\">Ann</link>,<br><link=\"User:Bob\">Bob</link>", output);
            Assert.Contains("<link=\"User:Ann\">Ann</link>, <link=\"User:Bob\">Bob</link>", output);
            // Splitting on the panel title and subtracting one counts its occurrences. Four chat
            // requests must produce exactly three panels.
            Assert.Equal(3, output.Split("[Bob] info panel \"Online Players\"").Length - 1);
            Assert.Contains("[RCON] chat: Online Players: 2", output);
            Assert.Contains("All Players: 3", output);
            Assert.Contains("List of online players: Ann Bob", output);
        }
    }
}
