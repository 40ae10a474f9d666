/*
 * Exercises chat tags end to end: each test feeds a script of player, console and rcon lines to a
 * Server, then checks the chat, error, tooltip and name-tag lines it printed and, where it
 * matters, the saved ChatTags.json. Most scripts start from ModOnBob, which makes Ann an admin and
 * gives Bob a red Mod tag, and then read the first chat line Bob says after each change. Said and
 * Printed pick single lines out of the combined output, trimming carriage returns so the checks
 * work with either line ending. Tests that rewrite the config file while the server runs use a
 * started session instead of one Run call.
 */
using Xunit;

namespace Welbeto.Tests.ChatTags
{
    public class ChatTagsTests
    {
        /// <summary>
        /// Bob's Mod tag as chat renders it: bracket characters in #FDE698 around the name in
        /// #FF0000, which is what the red given in ModOnBob becomes.
        /// </summary>
        private const string Mod = "<color=#FDE698>[</color><color=#FF0000>Mod</color><color=#FDE698>]</color>";
        /// <summary>
        /// Ann joins as an admin and Bob as a plain player, then Ann creates Mod in red and grants
        /// it to Bob. Tests compare against the Mod string, so changing the colour or name here
        /// breaks their expected text.
        /// </summary>
        private static readonly string[] ModOnBob = ["join Ann admin", "join Bob", "say Ann /tag-add Mod, red", "say Ann /tag-grant Mod, Bob"];

        /// <summary>
        /// Puts ModOnBob ahead of the given lines, so With("say Bob hi") runs five script lines.
        /// </summary>
        private static string[] With(params string[] lines) => [.. ModOnBob, .. lines];

        /// <summary>The chat line that ends with ": text".</summary>
        private static string Said(string output, string text)
            => output.Split('\n').Select(l => l.TrimEnd('\r')).Single(l => l.StartsWith("[chat] ") && l.EndsWith(": " + text));

        /// <summary>
        /// Takes the last line beginning with start, so a repeated print yields the newest one;
        /// Last throws when no line matches.
        /// </summary>
        private static string Printed(string output, string start) => output.Split('\n').Select(l => l.TrimEnd('\r')).Last(l => l.StartsWith(start));

        // Tags on names

        [Fact]
        public void GrantedTagShowsOnMembersNextChatLine()
        {
            using var server = new Server();
            var output = server.Run(With("say Bob hello", "say Ann hi"));
            // Bob's line starts with the tag wrapped in a ChatTag link, then his name in a User
            // link, with nothing between the two.
            Assert.Equal("[chat] <link=\"ChatTag:Mod\">" + Mod + "</link><link=\"User:Bob\">Bob</link>: hello", Said(output, "hello"));
            Assert.DoesNotContain("Mod", Said(output, "hi"));
            // Reading the file checks that /tag-add and /tag-grant were saved to disk, not only
            // applied in memory.
            Assert.Contains("\"TagName\": \"Mod\"", File.ReadAllText(server.ConfigPath("ChatTags.json")));
        }

        [Fact]
        public void HiddenTagDoesNotShowUntilUnhidden()
        {
            using var server = new Server();
            // Cid also holds Mod so that unhiding it on Cid, where it was never hidden, takes the
            // error path, while Bob's hidden copy is unhidden right after.
            var output = server.Run(With("join Cid", "say Ann /tag-grant Mod, Cid", "say Ann /tag-hideOnUser Mod, Bob", "say Bob hidden",
                "say Ann /tag-unhideOnUser Mod, Cid", "say Ann /tag-unhideOnUser Mod, Bob", "say Bob shown"));
            Assert.DoesNotContain("Mod", Said(output, "hidden"));
            // The error spells the command /tag-unHideOnUser although the script typed
            // /tag-unhideOnUser, so the expected text follows the spelling in the error.
            Assert.Contains("[Ann] error: Command /tag-unHideOnUser failed: Specified tag Mod is not hidden on that user.", output);
            Assert.Contains(Mod, Said(output, "shown"));
        }

        [Fact]
        public void PriorityOrdersTagsAndBelowZeroIsRefused()
        {
            using var server = new Server();
            // Vip is created with priority 2 and lands after Mod on the first line; once /tag-pri
            // sets it to 0 it lands before Mod, so a smaller number moves a tag earlier. The -1 in
            // between is refused and changes nothing.
            var output = server.Run(With("say Ann /tag-add Vip, blue, 2", "say Ann /tag-grant Vip, Bob", "say Bob first",
                "say Ann /tag-pri Vip, -1", "say Ann /tag-pri Vip, 0", "say Bob second"));
            var first = Said(output, "first");
            // Searching for >Mod< and >Vip< hits only the visible name spans, not the links or
            // bracket colours, so the two indexes give the order of the names.
            Assert.True(first.IndexOf(">Mod<") < first.IndexOf(">Vip<"));
            Assert.Contains("[Ann] error: Command /tag-pri failed: Priority must not be negative!", output);
            var second = Said(output, "second");
            Assert.True(second.IndexOf(">Vip<") < second.IndexOf(">Mod<"));
        }

        [Fact]
        public void NameTagAndReputationFollowTheirOwnSettings()
        {
            using var server = new Server();
            // reputation gives Bob 7 points, and look Ann Bob prints the name-tag and reputation
            // lines Ann sees. The first /tag-UI call keeps Mod in chat, off Bob's name tag and in
            // the reputation line as Rep; the second puts it on the name tag as Named and drops it
            // from the reputation line.
            var output = server.Run(With("reputation Bob 7", "say Ann /tag-UI Mod, true, false, true, Ui, Rep", "look Ann Bob", "say Bob chat",
                "say Ann /tag-UI Mod, true, true, false, Named", "say Ann /tag-Space false, true", "look Ann Bob", "say Bob spaced"));
            // Each look adds one name-tag and one reputation line, so index 0 comes from before
            // the second /tag-UI call and index 1 from after it.
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            var nameTags = lines.Where(l => l.StartsWith("[Ann] name tag: ")).ToList();
            var reputations = lines.Where(l => l.StartsWith("[Ann] reputation: ")).ToList();
            Assert.Equal("[Ann] name tag: <link=\"User:Bob\">Bob</link>", nameTags[0]);
            Assert.Contains("<color=#FF0000>Rep</color>", reputations[0]);
            Assert.EndsWith("Bob</link> (7 reputation)", reputations[0]);
            Assert.Contains("<color=#FF0000>Mod</color>", Said(output, "chat"));
            // After /tag-Space false, true the name tag has a space between the tag link and Bob's
            // link, while the chat line checked below keeps them joined.
            Assert.Contains("<color=#FF0000>Named</color><color=#FDE698>]</color></link> <link=\"User:Bob\">", nameTags[1]);
            Assert.Equal("[Ann] reputation: <link=\"User:Bob\">Bob</link> (7 reputation)", reputations[1]);
            Assert.Contains("</link><link=\"User:Bob\">Bob</link>: spaced", Said(output, "spaced"));
        }

        // Making tags

        [Fact]
        public void TagAddRefusesTakenRestrictedAndBadlyColouredNames()
        {
            using var server = new Server();
            // Each refusal comes from a different check: mod differs from Mod only in case and is
            // still taken, default is a name that can't be added, notacolor fails colour parsing,
            // and Bob, not being an admin, is stopped before any of them.
            var output = server.Run(With("say Ann /tag-add mod, blue", "say Ann /tag-add default, blue", "say Ann /tag-add Vip, notacolor", "say Bob /tag-add Vip, blue"));
            Assert.Contains("[Ann] error: Command /tag-add failed: Specified tag mod already exists.", output);
            Assert.Contains("[Ann] error: Command /tag-add failed: Tag with this name, cannot be added or removed", output);
            Assert.Contains("[Ann] error: Command /tag-add failed: notacolor is not a valid color.", output);
            Assert.Contains("[Bob] error: You are not authorized to use /tag-add", output);
            // Both Vip attempts failed, so no Vip entry may reach the file.
            Assert.DoesNotContain("Vip", File.ReadAllText(server.ConfigPath("ChatTags.json")));
        }

        [Fact]
        public void RenameForceCapAndDeleteShowOnNextChatLine()
        {
            using var server = new Server();
            // Admin is the tag created for the admin EM group, so renaming or deleting it is
            // refused, while Mod, renamed to Helper, can be recapitalised and deleted.
            // /tag-ForceCap Helper, Other is refused because only letter case may change, and
            // /tag-del has to use the current name HELPER.
            var output = server.Run(With("say Ann /tag-rename Mod, Helper", "say Bob renamed", "say Ann /tag-rename Admin, Boss",
                "say Ann /tag-ForceCap Helper, Other", "say Ann /tag-ForceCap Helper, HELPER", "say Bob capped",
                "say Ann /tag-del Admin", "say Ann /tag-del HELPER", "say Bob deleted"));
            Assert.Contains("<color=#FF0000>Helper</color>", Said(output, "renamed"));
            Assert.Contains("[Ann] error: Command /tag-rename failed: <color=yellow>Admin</color> was created for <b>EM Group</b>", output);
            Assert.Contains("Only size (capitalisation) of the letters can differ.", output);
            Assert.Contains("<color=#FF0000>HELPER</color>", Said(output, "capped"));
            Assert.Contains("[Ann] error: Command /tag-del failed: Tag with this name, cannot be added or removed", output);
            // After deletion Bob's line carries no tag markup at all, and the file loses the
            // entry.
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: deleted", Said(output, "deleted"));
            Assert.DoesNotContain("HELPER", File.ReadAllText(server.ConfigPath("ChatTags.json")));
        }

        [Fact]
        public void ListAndShowDescribeTheTags()
        {
            using var server = new Server();
            // The same /tag-list from Ann and from the console: Ann's reply has the coloured
            // prefix and brackets, the rcon reply bare names, both with Admin before Mod.
            var output = server.Run(With("say Ann /tag-list", "rcon /tag-list", "say Ann /tag-show Mod", "say Ann /tag-show Nope"));
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Available tags: <color=#FDE698>[</color><color=#FFFF00>Admin</color><color=#FDE698>]</color>, " + Mod, output);
            Assert.Contains("[RCON] chat: Available tags: Admin, Mod", output);
            // Slices the output from the info box onward so the following checks look only at the
            // box and what follows it.
            var box = output[output.IndexOf("[Ann] info box \"" + Mod + "\"")..];
            Assert.Contains("Tag name: </color>\t<color=yellow>Mod</color>", box);
            // Carriage returns are removed first, so the newline after the Members heading matches
            // with either line ending.
            Assert.Contains("<u>Members</u>: </color></size>\n<link=\"User:Bob\">Bob</link>", box.Replace("\r", ""));
            Assert.Contains("[Ann] error: Command /tag-show failed: Specified tag Nope does not exist.", output);
        }

        [Fact]
        public void ReloadTakesEditedFileAndRefusesBrokenOne()
        {
            using var server = new Server();
            // A session lets the config file be rewritten between batches of commands while the
            // same server keeps running.
            using var session = server.Start();
            session.TypeAndWait(ModOnBob);
            var path = server.ConfigPath("ChatTags.json");
            // Swaps Mod's stored red for #00FF00 directly in the file; the chat colour changes
            // only once /tag-reload reads it.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"#FF0000\"", "\"#00FF00\""));
            session.TypeAndWait("say Ann /tag-reload", "say Bob reloaded");
            // Invalid JSON makes the second reload fail, and the kept line shows the last good
            // config, still green, remains in use.
            File.WriteAllText(path, "{ broken");
            session.TypeAndWait("say Ann /tag-reload", "say Bob kept");
            var output = session.End();
            Assert.Contains("Tag Configuration has been reloaded.", output);
            Assert.Contains("<color=#00FF00>Mod</color>", Said(output, "reloaded"));
            Assert.Contains("[Ann] error: Command /tag-reload failed: Your tag configuration file contains errors, reload aborted.", output);
            Assert.Contains("<color=#00FF00>Mod</color>", Said(output, "kept"));
        }

        // Looks

        [Fact]
        public void LooksChangeTheNextChatLine()
        {
            using var server = new Server();
            // Each look command is followed by a line from Bob, so each Said check sees the look
            // after that command. Refused calls (nocolour, the four-character <<>>) leave the
            // previous look in place, which is why the font line still has lime brackets.
            var output = server.Run(With("say Ann /tag-color Mod, blue", "say Bob colour", "say Ann /tag-color Mod, nocolour",
                "say Ann /tag-brackets Mod, <>, lime", "say Bob brackets", "say Ann /tag-brackets Mod, <<>>, lime",
                "say Ann /tag-font Mod, true, true, aqua", "say Bob font",
                "say Ann /tag-format Mod, (), white, false, false, white", "say Bob format",
                "say Ann /tag-TextInChat Mod, Moderator", "say Bob text",
                "say Ann /tag-config Mod, red, false, true, true, true, 20, 1", "say Bob config"));
            Assert.Contains("<color=#0000FF>Mod</color>", Said(output, "colour"));
            Assert.Contains("[Ann] error: Command /tag-color failed: nocolour is not a valid color.", output);
            Assert.Contains("<color=#00FF00><</color><color=#0000FF>Mod</color><color=#00FF00>></color>", Said(output, "brackets"));
            Assert.Contains("[Ann] error: Command /tag-brackets failed: Bracket type should contain only two characters", output);
            // The font flags add italic and underline in aqua, nested as italic outside, then the
            // aqua colour, underline, and the tag's own blue.
            Assert.Contains("<color=#00FF00><</color><i><color=#00FFFF><u><color=#0000FF>Mod</color></u></color></i><color=#00FF00>></color>", Said(output, "font"));
            // /tag-format sets white () brackets, and with its two false flags the italic and
            // underline markup from /tag-font is gone.
            Assert.Contains("<color=#FFFFFF>(</color><color=#0000FF>Mod</color><color=#FFFFFF>)</color>", Said(output, "format"));
            Assert.Contains("<color=#0000FF>Moderator</color>", Said(output, "text"));
            // The /tag-config call leaves Bob's chat line with no tag markup at all.
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: config", Said(output, "config"));
        }

        // Tooltips

        [Fact]
        public void TooltipsShowUserRolesAndTagDescription()
        {
            using var server = new Server();
            // hover Ann User:Bob shows Bob's user tooltip and hover Ann ChatTag:Mod the tag
            // tooltip. There are four user hovers but three RolesTip lines, because the last
            // /tag-Tooltip call turns Mod off in user tooltips and that hover prints the header
            // alone.
            var output = server.Run(With("hover Ann User:Bob", "hover Ann ChatTag:Mod", "say Ann /tag-Description Mod, Keeps order", "hover Ann ChatTag:Mod",
                "say Ann /tag-Tooltip Mod, true, 25, false, Keeper", "hover Ann User:Bob", "say Ann /tag-TxtTooltip Mod, Warden", "hover Ann User:Bob",
                "say Ann /tag-Tooltip Mod, false, 25, true", "hover Ann User:Bob"));
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            Assert.Equal(4, lines.Count(l => l == "[Ann] tooltip SetUserHeader: <size=32>Bob</size>"));
            var roles = lines.Where(l => l.StartsWith("[Ann] tooltip RolesTip: ")).ToList();
            Assert.Equal(3, roles.Count);
            // The default roles entry is size 16, bold, in the tag colour. After /tag-Tooltip Mod,
            // true, 25, false, Keeper it is size 25, not bold, and reads Keeper; /tag-TxtTooltip
            // then changes only the text, to Warden.
            Assert.Equal("[Ann] tooltip RolesTip: <link=\"ChatTag:Mod\"><size=16><color=#FF0000><b>Mod</b></color></size></link>", roles[0]);
            Assert.Equal("[Ann] tooltip RolesTip: <link=\"ChatTag:Mod\"><size=25><color=#FF0000>Keeper</color></size></link>", roles[1]);
            Assert.Contains("<color=#FF0000>Warden</color>", roles[2]);
            // Before /tag-Description runs, the tag tooltip shows a fixed placeholder text.
            Assert.Contains("[Ann] tooltip ChatTagDescription: This tag has no description.", lines);
            Assert.Contains("[Ann] tooltip ChatTagDescription: Keeps order", lines);
        }

        [Fact]
        public void TooltipSeparatorIsTakenOffWholeAfterTheLastTag()
        {
            using var server = new Server();
            using var session = server.Start();
            // Bob ends up with two tags, Mod and Vip, so his roles tooltip has a separator between
            // them.
            session.TypeAndWait(With("say Ann /tag-add Vip, blue", "say Ann /tag-grant Vip, Bob"));
            var path = server.ConfigPath("ChatTags.json");
            // The Replace only matches while the saved file writes the default separator as ", "
            // in exactly this form; the edited file takes effect through /tag-reload.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"TooltipTagSeparator\": \", \"", "\"TooltipTagSeparator\": \"<br>\""));
            session.TypeAndWait("say Ann /tag-reload", "hover Ann User:Bob");
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"TooltipTagSeparator\": \"<br>\"", "\"TooltipTagSeparator\": \"n\""));
            session.TypeAndWait("say Ann /tag-reload", "hover Ann User:Bob");
            var roles = session.End().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("[Ann] tooltip RolesTip: ")).ToList();
            Assert.Equal(2, roles.Count);
            // Each roles line must end on Vip's complete link with <br> only between the two tags,
            // so no part of a separator may follow the last tag.
            Assert.All(roles, r => Assert.EndsWith("</link><br><link=\"ChatTag:Vip\"><size=16><color=#0000FF><b>Vip</b></color></size></link>", r));
        }

        // Members

        [Fact]
        public void GrantAndRevokeMembership()
        {
            using var server = new Server();
            // Bob already holds Mod from ModOnBob, so the first grant is refused, and Admin can't
            // be granted by hand. The second revoke fails since Bob is no longer a member, and the
            // console grant at the end gives Mod back.
            var output = server.Run(With("say Ann /tag-grant Mod, Bob", "say Ann /tag-grant Admin, Bob", "say Ann /tag-revoke Mod, Bob", "say Bob revoked", "say Ann /tag-revoke Mod, Bob",
                "rcon /tag-grant Mod, Bob"));
            Assert.Contains("[RCON] chat: Tag Mod has been assigned to Bob.", output);
            Assert.Contains("[Ann] error: Command /tag-grant failed: <link=\"User:Bob\">Bob</link> is already a member of <color=yellow>Mod</color> tag.", output);
            Assert.Contains("[Ann] error: Command /tag-grant failed: Admin tag is assigned automatically to all admins.", output);
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: revoked", Said(output, "revoked"));
            Assert.Contains("[Ann] error: Command /tag-revoke failed: <link=\"User:Bob\">Bob</link> is not a member of <color=yellow>Mod</color> tag.", output);
        }

        [Fact]
        public void RevokeFromOneOfTwoMembersWithoutSteamIdKeepsTheOther()
        {
            using var server = new Server();
            // Cid gets Mod and loses it again; the revoke must remove only Cid's membership and
            // leave Bob's in place.
            var output = server.Run(With("join Cid", "say Ann /tag-grant Mod, Cid", "say Ann /tag-revoke Mod, Cid", "say Bob kept", "say Cid dropped"));
            Assert.Contains(Mod, Said(output, "kept"));
            Assert.Equal("[chat] <link=\"User:Cid\">Cid</link>: dropped", Said(output, "dropped"));
        }

        [Fact]
        public void AdminTagFollowsAdminsAndGoesOffAndOnDuty()
        {
            using var server = new Server();
            // Re-adding Bob as admin while off duty doesn't unhide the tag: the next /offduty
            // reports it already hidden. After /tag-SetOnDutyTag Mod, /offduty hides Mod instead
            // of Admin, and removing Bob as admin drops Admin while Mod stays hidden, leaving the
            // plain line.
            var output = server.Run(With("admin-add Bob", "say Bob admin", "say Bob /offduty", "say Bob off", "admin-add Bob", "say Bob /offduty", "say Bob /onduty", "say Bob on",
                "say Bob /onduty", "say Ann /tag-SetOnDutyTag Mod", "say Bob /offduty", "say Bob modoff", "admin-remove Bob", "say Bob plain"));
            const string admin = "<color=#FFFF00>Admin</color>";
            Assert.Contains(admin, Said(output, "admin"));
            // Said matches on ": off", so the later line ending in ": modoff" is not a second
            // match for Single.
            Assert.DoesNotContain(admin, Said(output, "off"));
            Assert.Contains("[Bob] error: Command /offduty failed: Specified tag Admin is already hidden.", output);
            Assert.Contains(admin, Said(output, "on"));
            Assert.Contains("[Bob] error: Command /onduty failed: Specified tag Admin is not hidden on that user.", output);
            Assert.Contains("\"OnDutyTag\": \"Mod\"", File.ReadAllText(server.ConfigPath("ChatTags.json")));
            Assert.Equal("[chat] <link=\"ChatTag:Admin\"><color=#FDE698>[</color>" + admin + "<color=#FDE698>]</color></link><link=\"User:Bob\">Bob</link>: modoff", Said(output, "modoff"));
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: plain", Said(output, "plain"));
        }

        [Fact]
        public void RenamedOnDutyTagStillGoesOffAndOnDuty()
        {
            using var server = new Server();
            // The on-duty tag is set to Mod and then renamed to Guard; going off and on duty must
            // still hide and show it, with no not-found message.
            var output = server.Run(With("admin-add Bob", "say Ann /tag-SetOnDutyTag Mod", "say Ann /tag-rename Mod, Guard",
                "say Bob /offduty", "say Bob off", "say Bob /onduty", "say Bob on"));
            Assert.DoesNotContain("Default on-duty tag not found.", output);
            Assert.DoesNotContain(">Guard<", Said(output, "off"));
            Assert.Contains("<color=#FF0000>Guard</color>", Said(output, "on"));
        }

        // Self-assigned tags

        [Fact]
        public void SelfAssignedTagsOnlyWhileEnabledAndAllowed()
        {
            using var server = new Server();
            // Without With, Bob starts with no tags. The first /tag-Me fails because the self
            // system is off, the second, after enabling it, because Vip is not yet
            // self-assignable. Console calls are refused since both commands need a player, and
            // the last /tag-DelMe, after switching the system off, gives the second not-enabled
            // error.
            var output = server.Run("join Ann admin", "join Bob", "say Ann /tag-add Vip, blue", "say Bob /tag-Me Vip", "say Ann /tag-EnableSelfSystem true",
                "say Bob /tag-Me Vip", "say Ann /tag-MakeSelfAssigned Vip, true", "rcon /tag-Me Vip", "rcon /tag-DelMe Vip", "say Bob /tag-Me Vip", "say Bob mine",
                "say Bob /tag-DelMe Vip", "say Bob dropped", "say Bob /tag-DelMe Vip", "say Ann /tag-EnableSelfSystem false", "say Bob /tag-DelMe Vip");
            // Counts both not-enabled errors, one from /tag-Me and one from /tag-DelMe; the lines
            // keep their carriage returns here, which StartsWith and Contains don't mind.
            Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("[Bob] error: Command /tag-") && l.Contains("failed: Self tagging system is not enabled on this server.")));
            Assert.Contains("[Bob] error: This tag is not self assignable.", output);
            Assert.Contains("[RCON] error: /tag-Me can only be used by a player.", output);
            Assert.Contains("[RCON] error: /tag-DelMe can only be used by a player.", output);
            Assert.Contains("<color=#0000FF>Vip</color>", Said(output, "mine"));
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: dropped", Said(output, "dropped"));
            Assert.Contains("[Bob] error: Command /tag-DelMe failed: <link=\"User:Bob\">Bob</link> is not a member of <color=yellow>Vip</color> tag.", output);
        }

        // EM groups

        [Fact]
        public void EmGroupBecomesTagForItsMembersUntilDeleted()
        {
            using var server = new Server();
            // Creating the group builders and adding Bob gives him a tag shown as Builders in
            // #FFFF00 with no /tag-add; it survives /tag-reload and can't be granted by hand.
            // Removing Bob from the group, or deleting the group after re-adding him, leaves him
            // untagged, and the deleted group leaves no entry in the file.
            var output = server.Run("join Ann admin", "join Bob", "group-create builders", "group-add builders Bob", "say Bob built", "say Ann /tag-reload", "say Bob reloaded",
                "say Ann /tag-grant Builders, Ann", "group-remove builders Bob", "say Bob left", "group-add builders Bob", "group-delete builders", "say Bob gone");
            Assert.Contains("<link=\"ChatTag:Builders\"><color=#FDE698>[</color><color=#FFFF00>Builders</color>", Said(output, "built"));
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Tag Configuration has been reloaded.", output);
            Assert.Contains("<link=\"ChatTag:Builders\">", Said(output, "reloaded"));
            Assert.Contains("[Ann] error: Command /tag-grant failed: <color=yellow>Builders</color> was created for <b>EM Group</b>", output);
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: left", Said(output, "left"));
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: gone", Said(output, "gone"));
            Assert.DoesNotContain("Builders", File.ReadAllText(server.ConfigPath("ChatTags.json")));
        }

        // Start

        [Fact]
        public void FirstStartWritesAdminTag()
        {
            using var server = new Server();
            // A run with no config file yet; start-up itself has to create the Admin tag and make
            // it the on-duty tag.
            var output = server.Run("echo started");
            Assert.Contains("Added following new EM Chat Tags: Admin", output);
            var saved = File.ReadAllText(server.ConfigPath("ChatTags.json"));
            Assert.Contains("\"TagName\": \"Admin\"", saved);
            Assert.Contains("\"OnDutyTag\": \"Admin\"", saved);
        }

        [Fact]
        public void OldConfigIsMigratedToNewPropertyNames()
        {
            using var server = new Server();
            // The directory is created by hand because no run has happened yet, and the old-style
            // file must be in place before the first start.
            Directory.CreateDirectory(Path.GetDirectoryName(server.ConfigPath("ChatTags.json")));
            // Uses the old property names Visible, ShowInTooltip and SizeInTooltip, whose values
            // must carry over to ShowInChat, ShowInUserTooltip and SizeInUserTooltip.
            File.WriteAllText(server.ConfigPath("ChatTags.json"), """
                { "PlayerTags": [ { "TagName": "Old", "Color": "#FF0000", "Visible": false, "ShowInTooltip": false, "SizeInTooltip": 20,
                  "Members": [ { "Name": "Bob", "SlgId": "", "SteamId": "" } ] } ] }
                """);
            var output = server.Run("join Bob", "say Bob migrated", "hover Bob User:Bob");
            Assert.Contains("with new property names.", output);
            var saved = File.ReadAllText(server.ConfigPath("ChatTags.json"));
            Assert.Contains("\"ShowInChat\": false", saved);
            Assert.Contains("\"ShowInUserTooltip\": false", saved);
            Assert.Contains("\"SizeInUserTooltip\": 20", saved);
            Assert.DoesNotContain("Visible", saved);
            Assert.Equal("[chat] <link=\"User:Bob\">Bob</link>: migrated", Said(output, "migrated"));
            // ShowInTooltip false carried over, so hovering Bob shows no roles entry.
            Assert.DoesNotContain("[Bob] tooltip RolesTip", output);
        }
    }
}
