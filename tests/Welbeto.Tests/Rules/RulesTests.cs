/*
 * Tests the server rules module. This covers showing and accepting the rules, the popup and
 * password paths to acceptance, the stored acceptance list, blocking actions for players who have
 * not accepted, the admin commands and reloading. Write puts settings or a stored acceptance list
 * into the config folder before a run, so a test can start from a chosen state. A later run on the
 * same Server starts from what the earlier run saved. Some scripts print an echo marker, and the
 * transcript is split at it to check what happened before and after.
 */
using Xunit;

namespace Welbeto.Tests.Rules
{
    public class RulesTests
    {
        private const string Admin = "join Ann admin";
        private const string Deny = "refused: You need to accept the server rules first";
        /// <summary>
        /// The four acts a player can try and the four action names the transcript reports them
        /// under. The checks loop over the names only.
        /// </summary>
        private static readonly string[] Acts = ["chop Bob", "mine Bob", "claim Bob", "litter Bob"];
        private static readonly string[] ActionNames = ["ChopTree", "DigOrMine", "ClaimOrUnclaimProperty", "DropOrPickupGarbage"];

        /// <summary>Writes a file under the config folder before the server starts.</summary>
        private static void Write(Server server, string name, string text)
        {
            var path = server.ConfigPath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Turns all four prevent flags on. The extra text is pasted before the closing brace, so
        /// it must begin with a comma.
        /// </summary>
        private static void AllPrevented(Server server, string extra = "") =>
            Write(server, "ServerRules.json", "{ \"PreventChopping\": true, \"PreventMining\": true, \"PreventClaiming\": true, \"PreventLittering\": true" + extra + " }");

        [Fact]
        public void RulesShowIsTitledPanelWithTokensReplaced()
        {
            using var server = new Server();
            // The title set by the admin names the panel, and the token in the rules text is
            // replaced by the viewer's name.
            var output = server.Run(Admin, "say Ann /rules-WindowTitle House Rules", "join Bob", "say Bob /rules-show");
            Assert.Contains("[Bob] info panel \"House Rules\": Welcome Bob! The server rules:", output);
        }

        [Fact]
        public void AcceptedThroughPopupIsStoredAndKeptAcrossRestart()
        {
            using var server = new Server();
            // The yes answer is queued before the accept command, and the popup line records that
            // answer.
            var output = server.Run("join Bob", "answer Bob yes", "say Bob /rules-accept");
            Assert.Contains("[Bob] PopupConfirmBox: Bob, do you accept the server rules? You can read them with /rules-Show. -> yes", output);
            Assert.Contains("Acceptance succeeded!", output);
            // The accepted name is stored under the Internal folder of the config.
            Assert.Contains("\"Name\": \"Bob\"", File.ReadAllText(server.ConfigPath(Path.Combine("Internal", "AcceptanceStorage.json"))));

            // The second run reads the stored list back, so Bob is told at once and gets no popup.
            output = server.Run("join Bob", "say Bob /rules-accept");
            Assert.Contains("[Bob] chat: <color=#50C878>[WelbetoToolbox]: </color>You have already accepted server rules.", output);
            Assert.DoesNotContain("PopupConfirmBox", output);
        }

        [Fact]
        public void RejectedPopupStoresNothing()
        {
            using var server = new Server();
            // Each accept attempt shows a popup, so there are two, and nothing is stored after the
            // rejection.
            var output = server.Run("join Bob", "answer Bob no", "say Bob /rules-accept", "say Bob /rules-accept");
            Assert.Contains("Rules have been rejected. You can try accept again, when you are ready.", output);
            Assert.Equal(2, output.Split("[Bob] PopupConfirmBox:").Length - 1);
            Assert.DoesNotContain("already accepted", output);
        }

        [Fact]
        public void PasswordWhenRequiredIsCheckedIgnoringCase()
        {
            using var server = new Server();
            var output = server.Run(Admin, "say Ann /rules-requirepass true", "join Bob",
                "say Bob /rules-accept", "say Bob /rules-accept guess", "echo right", "answer Bob yes", "say Bob /rules-accept SOMESECRETPASSWORD");
            // The echo marker splits the transcript into the failed attempts before it and the
            // successful one after it.
            var (wrong, right) = (output[..output.IndexOf("\nright")], output[output.IndexOf("\nright")..]);
            // The missing password and the wrong password are refused with the same error, and no
            // popup appears before a password passes.
            Assert.Equal(2, wrong.Split("[Bob] error: Command /rules-accept failed: Wrong or empty password.").Length - 1);
            Assert.Contains("[Bob] ok box: <color=red>Acceptance failed!</color>", wrong);
            Assert.DoesNotContain("PopupConfirmBox", wrong);
            // The password is given in upper case and is still accepted.
            Assert.Contains("Acceptance succeeded!", right);
        }

        [Fact]
        public void AcceptanceIsToldToOtherOnlinePlayersWhenInformEveryone()
        {
            using var server = new Server();
            Write(server, "ServerRules.json", "{ \"InformEveryone\": true }");
            // Ann is online and gets the notice. Cid logged out before Bob accepted, so no chat
            // reaches Cid, and Bob gets no third-person notice about his own acceptance.
            var output = server.Run(Admin, "join Cid", "logout Cid", "join Bob", "answer Bob yes", "say Bob /rules-accept");
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color><link=\"User:Bob\">Bob</link> has accepted server rules.", output);
            Assert.DoesNotContain("[Bob] chat: <color=#50C878>[WelbetoToolbox]: </color>Bob has accepted", output);
            Assert.DoesNotContain("[Cid] chat", output);
        }

        [Fact]
        public void AcceptIsNotRequiredWhenRulesAreOff()
        {
            using var server = new Server();
            // The wait leaves time for the login prompt, which must not appear while the rules are
            // off.
            var output = server.Run(Admin, "say Ann /rules-enable false", "join Bob", "wait 9", "say Bob /rules-accept");
            Assert.Contains("[Bob] chat: <color=#50C878>[WelbetoToolbox]: </color>Accepting rules is not required on this server.", output);
            Assert.DoesNotContain("[Bob] feed", output);
        }

        [Fact]
        public void UnacceptedPlayerIsStoppedOnlyByPreventFlagsThatAreOn()
        {
            using var server = new Server();
            // Bob tries all four acts with the prevent flags off, then again after the admin turns
            // each flag on. The echo marker separates the two rounds.
            var output = server.Run([Admin, "join Bob", .. Acts, "echo on",
                "say Ann /rules-prevent chopping, true", "say Ann /rules-prevent mining, true", "say Ann /rules-prevent claiming, true", "say Ann /rules-prevent littering, true", .. Acts]);
            var (off, on) = (output[..output.IndexOf("\non")], output[output.IndexOf("\non")..]);
            foreach (var name in ActionNames)
            {
                Assert.Contains($"[Bob] {name}: allowed", off);
                Assert.Contains($"[Bob] {name}: {Deny}", on);
            }
        }

        [Fact]
        public void ClaimingWithStarterCampIsAllowedOnlyWhenAllowStarterCamp()
        {
            using var server = new Server();
            AllPrevented(server);
            var output = server.Run("join Bob", "select Bob StarterCamp", "claim Bob", "select Bob none", "claim Bob");
            // Holding the starter camp lets the claim through, and selecting none makes the next
            // claim refused. Carriage returns are removed so that both lines match as one string.
            Assert.Contains("[Bob] ClaimOrUnclaimProperty: allowed\n[Bob] ClaimOrUnclaimProperty: " + Deny, output.Replace("\r", ""));

            // With AllowStarterCamp false, even the starter camp claim is refused.
            AllPrevented(server, ", \"AllowStarterCamp\": false");
            output = server.Run("join Bob", "select Bob StarterCamp", "claim Bob");
            Assert.Contains("[Bob] ClaimOrUnclaimProperty: " + Deny, output);
        }

        [Fact]
        public void AcceptingOrDisablingRulesLiftsPrevention()
        {
            using var server = new Server();
            AllPrevented(server);
            // Bob accepts, so every act is allowed even though all four flags are on.
            var output = server.Run([Admin, "join Bob", "answer Bob yes", "say Bob /rules-accept", .. Acts]);
            Assert.DoesNotContain(Deny, output);
            Assert.All(ActionNames, name => Assert.Contains($"[Bob] {name}: allowed", output));

            // Cid never accepted, but once the rules are disabled every act is allowed.
            output = server.Run([Admin, "join Bob", "say Ann /rules-enable false", "logout Bob", "join Cid", .. Acts.Select(a => a.Replace("Bob", "Cid"))]);
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Server Rules is now disabled.", output);
            Assert.DoesNotContain(Deny, output);
            Assert.All(ActionNames, name => Assert.Contains($"[Cid] {name}: allowed", output));
        }

        [Fact]
        public void OnlyOwnersMayClaimTheirPlotAndUseTheirObjectsOnIt()
        {
            using var server = new Server();
            // Bob claims, Eve is refused on Bob's deed, and Bob claims again. A storage owned by
            // Bob refuses Eve and lets Bob use it. Turning prevent claiming on then refuses Eve
            // with the rules message, because Eve has not accepted.
            var output = server.Run(Admin, "join Bob", "join Eve", "claim Bob", "claim Eve", "claim Bob", "storage 10 60 10 owner Bob", "use Eve 1", "use Bob 1",
                "say Ann /rules-prevent claiming, true", "claim Eve").Replace("\r", "");
            Assert.Contains("[Bob] ClaimOrUnclaimProperty: allowed\n[Eve] ClaimOrUnclaimProperty: refused: You are not authorized to do that on Bob's Deed.\n[Bob] ClaimOrUnclaimProperty: allowed", output);
            Assert.Contains("[Eve] UseWorldObject: refused: You are not authorized to use <link>Storage</link>.\n[Bob] UseWorldObject: allowed", output);
            Assert.Contains("[Eve] ClaimOrUnclaimProperty: " + Deny, output);
        }

        [Fact]
        public void LoginPromptReachesOnlyPlayersWhoHaveNotAccepted()
        {
            using var server = new Server();
            // Bob is stored as accepted before the run, so only Cid should get the reminder in the
            // feed.
            Write(server, Path.Combine("Internal", "AcceptanceStorage.json"), "{ \"ListMembers\": [ { \"Name\": \"Bob\", \"SlgId\": \"\", \"SteamId\": \"\" } ] }");
            var output = server.Run("join Bob", "join Cid", "wait 9");
            Assert.Contains("[Cid] feed: <color=#50C878>[WelbetoToolbox]: </color>Cid, you haven't accepted the server rules yet", output);
            Assert.DoesNotContain("[Bob] feed", output);
        }

        [Fact]
        public void AdminSettingsChangeSaveAndConfirm()
        {
            using var server = new Server();
            // Each admin command is checked by its reply and by the value saved in
            // ServerRules.json. The unknown action swimming is refused.
            var output = server.Run(Admin, "say Ann /rules-prevent mining, true", "say Ann /rules-prevent swimming, true",
                "say Ann /rules-password Open Sesame", "say Ann /rules-requirepass true", "say Ann /rules-WindowTitle Our Rules", "say Ann /rules-enable false");
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Prevent Mining is now enabled.", output);
            Assert.Contains("[Ann] error: Command /rules-prevent failed: Unable to find swimming. Make sure you typed the action name correctly.", output);
            Assert.Contains("Password has been set to Open Sesame.", output);
            Assert.Contains("PasswordEnabled is now enabled.", output);
            Assert.Contains("WindowTitle has been set to Our Rules.", output);
            Assert.Contains("Server Rules is now disabled.", output);
            var saved = File.ReadAllText(server.ConfigPath("ServerRules.json"));
            foreach (var setting in new[] { "\"PreventMining\": true", "\"Password\": \"Open Sesame\"", "\"PasswordEnabled\": true", "\"RulesWindowTitle\": \"Our Rules\"", "\"RulesEnabled\": false" })
                Assert.Contains(setting, saved);

            // In a later run Bob, who is not an admin, is refused both commands.
            output = server.Run("join Bob", "say Bob /rules-enable true", "say Bob /rules-prevent mining, false");
            Assert.Contains("[Bob] error: You are not authorized to use /rules-enable", output);
            Assert.Contains("[Bob] error: You are not authorized to use /rules-prevent", output);
        }

        [Fact]
        public void AdminViewsAndTests()
        {
            using var server = new Server();
            // Ann has not accepted, so Ann is listed with Bob in the not-accepted panel. The test
            // commands show Ann the confirm popup, the deny error and the reminder.
            var output = server.Run(Admin, "join Bob", "say Ann /rules-not", "say Ann /rules-showconfig",
                "say Ann /rules-showbutton", "say Ann /rules-testDeny", "say Ann /rules-testNotify");
            Assert.Contains("[Ann] info panel \"Server Rules Module\": <size=24>Users who <color=red>haven't</color> accepted server rules yet:<br></size> Ann,<br> Bob", output);
            Assert.Contains("[Ann] info panel \"Settings\":", output);
            // The settings panel says where the password can be viewed instead of showing its
            // value.
            Assert.Contains("Password\t\t\t\t\t\t<i>viewable only inside the file.</i>", output);
            Assert.DoesNotContain("someSecretPassword", output);
            Assert.Contains("[Ann] PopupConfirmBox: Ann, do you accept the server rules?", output);
            Assert.Contains("[Ann] error: You need to accept the server rules first", output);
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Ann, you haven't accepted the server rules yet", output);

            // With only Ann stored as accepted, a run in which only Ann joins finds nobody left to
            // accept.
            Write(server, Path.Combine("Internal", "AcceptanceStorage.json"), "{ \"ListMembers\": [ { \"Name\": \"Ann\", \"SlgId\": \"\", \"SteamId\": \"\" } ] }");
            output = server.Run(Admin, "say Ann /rules-not");
            Assert.Contains("All players on this server have accepted the rules.", output);
        }

        [Fact]
        public void ReloadTakesEditedFiles()
        {
            using var server = new Server();
            using var session = server.Start();
            session.TypeAndWait(Admin);
            File.WriteAllText(server.ConfigPath("Rules.txt"), "Be nice, {username}.");
            File.WriteAllText(server.ConfigPath("RulesDenyMessage.txt"), "Accept first.");
            var path = server.ConfigPath("ServerRules.json");
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"PreventChopping\": false", "\"PreventChopping\": true"));
            // All three files are edited while the session runs. After the reload, the new rules
            // text with the name filled in and the new deny message must appear, and chopping must
            // now be prevented.
            session.Type("say Ann /rules-reload", "say Ann /rules-show", "chop Ann");
            var output = session.End();
            Assert.Contains("Server Rules config has been reloaded from file.", output);
            Assert.Contains("[Ann] info panel \"Server Rules\": Be nice, Ann.", output);
            Assert.Contains("[Ann] ChopTree: refused: Accept first.", output);
        }

        [Fact]
        public void OldCommandNameInConfirmTextIsRewrittenAtStart()
        {
            using var server = new Server();
            // The stored confirm text names the old command. The run rewrites it to /rules-Show,
            // both in the popup and on disk.
            Write(server, "RulesConfirmMessage.txt", "{0}, accept? See /welbeto-Rules.");
            var output = server.Run(Admin, "say Ann /rules-showbutton");
            Assert.Contains("[Ann] PopupConfirmBox: Ann, accept? See /rules-Show.", output);
            Assert.Equal("{0}, accept? See /rules-Show.", File.ReadAllText(server.ConfigPath("RulesConfirmMessage.txt")));

            // The old name in a different letter case is rewritten as well.
            Write(server, "RulesConfirmMessage.txt", "{0}, accept? See /WELBETO-rules.");
            Assert.Contains("[Ann] PopupConfirmBox: Ann, accept? See /rules-Show.", server.Run(Admin, "say Ann /rules-showbutton"));
        }
    }
}
