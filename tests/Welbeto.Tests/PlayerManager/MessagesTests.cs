/*
 * Tests the announcement, warning and direct message commands, from chat and over RCON, by
 * matching the exact markup each recipient receives. The comma-separated arguments after the text
 * choose the size, the popup, OK box and mail delivery, and a title. Defaults apply when the
 * arguments are left out. Refused calls are checked to deliver nothing.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class MessagesTests : PlayerManagerTest
    {
        private const string Ann = "join Ann admin";

        [Fact]
        public void AnnouncementReachesChatMailAndPopupsAsFlagged()
        {
            using var server = new Server();
            // Cid logs out before the first announcement, so Cid can only receive it as mail. Bob
            // is online and gets both a chat line and a popup panel titled by the last argument.
            var output = server.Run(Ann, "join Bob", "join Cid", "logout Cid", "say Ann /Ann Hello all, 20, true, false, true, News", "rcon /Ann Quiet, 20, false, false, false", "say Ann /AnnTest Testing, 20");
            Assert.Contains("[Cid] mail: <size=20><color=yellow>News</color>: Hello all</size>", output);
            Assert.Contains("[Bob] chat: <size=20><color=yellow>News</color>: Hello all</size>", output);
            // No chat line at all reaches the offline Cid.
            Assert.DoesNotContain("[Cid] chat:", output);
            Assert.Contains("[Bob] info panel \"News\": <size=20>Hello all</size>", output);
            Assert.Contains("[Ann] chat: " + Tb + "Announcement has been sent.", output);
            // The RCON announcement leaves the title empty, which shows as an empty coloured tag.
            // Its mail flag is off, so no mail is written.
            Assert.Contains("[Bob] chat: <size=20><color=yellow></color>: Quiet</size>", output);
            Assert.DoesNotContain("mail: <size=20><color=yellow></color>: Quiet", output);
            Assert.Contains("[RCON] chat: Announcement has been sent.", output);
            // The test announcement goes only to the sender, as an OK box and a chat line under a
            // fixed title, and never to Bob.
            Assert.Contains("[Ann] ok box: <size=20><color=yellow>Server Announcement</color><br><br>Testing</size>", output);
            Assert.Contains("[Ann] chat: <size=20><color=yellow>Server Announcement</color>: Testing</size>", output);
            Assert.DoesNotContain("[Bob] chat: <size=20><color=yellow>Server Announcement</color>: Testing</size>", output);
            Assert.DoesNotContain("[Bob] ok box", output);
        }

        [Fact]
        public void ConflictingPopupFlagsOrUnknownTagRefused()
        {
            using var server = new Server();
            // The first three commands set both the popup and the OK box flags, and the last one
            // passes an unknown tag. Each must be refused.
            var output = server.Run(Ann, "join Bob", "say Ann /Ann Hello, 20, true, true", "say Ann /MsgMe Bob, Hi, 20, true, true", "rcon /Ann Hello, 20, true, true", "say Ann /Ann Hi, 20, false, true, true, , Bogus");
            Assert.Contains("[Ann] error: Command /ann failed: Use only one, either: <color=yellow>showAsPopUp</color> or <color=yellow>showAsOKBox</color>.", output);
            Assert.Contains("[RCON] chat: Use only one, either: showAsPopUp or showAsOKBox.", output);
            Assert.Contains("[Ann] error: Command /ann failed: For tag types use either: <color=yellow>Notification, General</color>", output);
            // None of the refused commands produces mail or any chat line for Bob.
            Assert.DoesNotContain("mail:", output);
            Assert.DoesNotContain("[Bob] chat:", output);
        }

        [Fact]
        public void WarningToUserInChatMailAndPopup()
        {
            using var server = new Server();
            // Given only a name and text, the warning uses size 26 and goes out as mail, chat and
            // an OK box at size 28. The RCON call asks for a popup panel instead and turns mail
            // off.
            var output = server.Run(Ann, "join Bob", "say Ann /Warn Bob, Stop that", "rcon /Warn Bob, Again, 26, true, false, false");
            var warned = "<size=26>You have been <color=red>warned</color> by <link=\"User:Ann\">Ann</link><br><br><color=yellow>Warning text:</color> Stop that</size>";
            Assert.Contains("[Bob] mail: " + warned, output);
            Assert.Contains("[Bob] chat: " + warned, output);
            Assert.Contains("[Bob] ok box: <size=28><color=yellow>Warning</color><br><br>" + warned, output);
            Assert.Contains("[Ann] chat: " + Tb + "Warning has been sent.", output);
            // The panel nests the size tag twice around the warning and names RCON as the sender.
            Assert.Contains("[Bob] info panel \"Warning\": <size=26><size=26>You have been <color=red>warned</color> by RCON", output);
            Assert.DoesNotContain("mail: <size=26>You have been <color=red>warned</color> by RCON", output);
            Assert.Contains("[RCON] chat: Warning has been sent.", output);
        }

        [Fact]
        public void MessageToUserInChatMailAndPopup()
        {
            using var server = new Server();
            // With no extra arguments, the message arrives as an OK box with a sender footer plus
            // chat and mail lines. The RCON call asks for size 28 and a popup panel titled Ops.
            var output = server.Run(Ann, "join Bob", "say Ann /MsgMe Bob, hi there", "rcon /MsgMe Bob, from console, 28, true, false, Ops");
            Assert.Contains("[Bob] ok box: <size=28><color=yellow>Administrative Message</color><br><br>hi there<br><br><i><size=16>(-)sent by: <link=\"User:Ann\">Ann</link></i></size></size>", output);
            Assert.Contains("[Bob] chat: <color=yellow>Administrative Message</color>: hi there", output);
            Assert.Contains("[Bob] mail: <color=yellow>Administrative Message</color>: hi there", output);
            Assert.Contains("[Ann] chat: " + Tb + "Your message has been sent.", output);
            Assert.Contains("[Bob] info panel \"Ops\": <size=28>from console<br><br><i><size=16>(-)sent by: RCON</i></size></size>", output);
            Assert.Contains("[RCON] chat: Your message has been sent.", output);
        }
    }
}
