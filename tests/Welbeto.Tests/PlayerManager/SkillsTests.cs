/*
 * Tests the skill, talent and specialty point commands, from chat and over RCON. Each test scripts
 * joins, learnt skills, talents and confirm answers into a run and matches the feedback. Free and
 * Invested build the exact spec report line about Bob, so a test can assert his point balance
 * after a sequence of commands. A confirm prompt takes the answer queued by an earlier answer
 * line, which is why each answer comes before the command that asks.
 */
using Xunit;

namespace Welbeto.Tests.PlayerManager
{
    public class SkillsTests : PlayerManagerTest
    {
        private const string Ann = "join Ann admin";
        private const string Conf = "[Ann] chat: " + Tb;
        /// <summary>
        /// Builds the spec report line for Bob's free points; Free(3), for example, expects a
        /// yellow 3 in that line.
        /// </summary>
        private static string Free(int n) => Conf + $"<link=\"User:Bob\">Bob</link>'s free specialty points <color=yellow>{n}</color>";
        private static string Invested(int n) => Conf + $"<link=\"User:Bob\">Bob</link>'s invested specialty points <color=red>{n}</color>";

        [Fact]
        public void GrantSpecNotBelowZeroAndSpecReport()
        {
            using var server = new Server();
            // After learning Farming 2, Bob has no free points, so deducting 2 is refused.
            // Granting 3 brings him to 3. The RCON deduction of 4 reports -4 but leaves the free
            // points at 0 rather than -1.
            var output = server.Run(Ann, "join Bob", "learn Bob Farming 2", "say Ann /grant-spec Bob, -2", "say Ann /grant-spec Bob, 3", "rcon /grant-spec Bob, -4", "say Ann /spec-report Bob", "rcon /spec-report Bob");
            Assert.Contains("[Ann] error: Command /grant-spec failed: Target player does not have free specialty points to deduct.", output);
            Assert.Contains(Conf + "<link=\"User:Bob\">Bob</link>'s specialty points have been changed by <color=yellow>3</color>", output);
            Assert.Contains("[RCON] chat: Bob's specialty points have been changed by -4", output);
            Assert.Contains(Free(0), output);
            // The one invested point comes from learning Farming 2, the only skill Bob has learnt.
            Assert.Contains(Invested(1), output);
        }

        [Fact]
        public void GrantSpecAllAfterConfirmation()
        {
            using var server = new Server();
            // The first answer is no, so the first grant leaves Bob's free points at 1. After yes,
            // the same grant of 2 raises them from 1 to 3.
            var output = server.Run(Ann, "join Bob", "answer Ann no", "say Ann /grant-specAll 2", "say Ann /spec-report Bob", "answer Ann yes", "say Ann /grant-specAll 2", "say Ann /spec-report Bob", "say Ann /grant-specAll 0");
            Assert.Contains("[Ann] PopupConfirmBox: This will grant <color=yellow>2</color> stars to every single player on your server!", output);
            Assert.Contains(Free(1), output);
            Assert.Contains(Conf + "Everyone has been granted 2 specialty points.", output);
            Assert.Contains(Free(3), output);
            Assert.Contains("[Ann] error: Command /grant-specAll failed: When targetting everyone, amount must be positive!", output);
        }

        [Fact]
        public void LevelSyncAndSet()
        {
            using var server = new Server();
            // Farming 2 and Gathering 1 give 2 invested stars and 1 available, from which level 2
            // is calculated. The second sync finds nothing to change and level 0 is refused. After
            // level 5 is set over RCON, the final sync calculates level 2 again.
            var output = server.Run(Ann, "join Bob", "learn Bob Farming 2", "learn Bob Gathering 1", "say Ann /player-lvlSync Bob", "say Ann /player-lvlSync Bob",
                "say Ann /player-lvlSet Bob, 0", "rcon /player-lvlSet Bob, 5", "say Ann /player-lvlSync Bob");
            Assert.Contains(Conf + "Total stars invested: 2, Stars available: 1, calculated correct level 2", output);
            Assert.Contains("[Ann] error: Command /player-lvlSync failed: Player's level is correct, no need to sync.", output);
            Assert.Contains("[Ann] error: Command /player-lvlSet failed: Level must be higher than zero.", output);
            Assert.Contains("[RCON] chat: Player level has been set to 5", output);
            // Exactly two reports of level 2 appear: one from the first sync and one from the sync
            // after the level was set to 5.
            Assert.Equal(2, output.Split("calculated correct level 2").Length - 1);
        }

        [Fact]
        public void TalentsListUnlearnAndReset()
        {
            using var server = new Server();
            // Talents are granted directly, then listed, removed once by an unknown name and once
            // by a partial name, listed again and reset. An RCON listing follows each change.
            var output = server.Run(Ann, "join Bob", "say Ann /talents-list Bob", "talent Bob FarmingLuckyTalent", "talent Bob MiningDeepTalent",
                "rcon /talents-list Bob", "say Ann /talent-unlearn Bob, Nope", "say Ann /talent-unlearn Bob, MiningDeep", "rcon /talents-list Bob",
                "say Ann /talents-reset Bob", "rcon /talents-list Bob");
            Assert.Contains("[Ann] error: Command /talent-list failed: <link=\"User:Bob\">Bob</link> does not have any talents selected.", output);
            Assert.Contains("[RCON] chat: FarmingLuckyTalent MiningDeepTalent", output);
            Assert.Contains(Conf + "Could not find Nope among target user's talents.", output);
            // The panel has one row per talent: its command ID, then its display name link.
            Assert.Contains("[Ann] info panel \"Talents list for user <link=\"User:Bob\">Bob</link>\": <size=24><u>Talent ID for commands</u></size>\t\t\t\t\t<size=24><u>Talent display name</u></size>\t<br><br>FarmingLuckyTalent     <link>FarmingLuckyTalentGroup</link><br>MiningDeepTalent     <link>MiningDeepTalentGroup</link><br>", output);
            Assert.Contains(Conf + "Unlearnt talent <link>MiningDeepTalentGroup</link> for player <link=\"User:Bob\">Bob</link>.", output);
            // After MiningDeep is removed, only FarmingLuckyTalent is left, so the RCON line ends
            // right after it. Carriage returns are removed so that the check holds with either
            // line ending.
            Assert.Contains("[RCON] chat: FarmingLuckyTalent\n", output.Replace("\r", ""));
            Assert.Contains(Conf + "Reset talents for user <link=\"User:Bob\">Bob</link>", output);
            Assert.Contains("[RCON] error: Command talent-list failed: Bob does not have any talents selected.", output);
        }

        [Fact]
        public void PlayerResetAfterConfirmationAndOverRcon()
        {
            using var server = new Server();
            // The no answer cancels the first chat reset, and the yes answer lets the second one
            // go through. The RCON reset needs no answer and disconnects Bob, so the last chat
            // reset finds Bob offline.
            var output = server.Run(Ann, "join Bob", "learn Bob Farming 3", "talent Bob FarmingLuckyTalent", "say Ann /grant-spec Bob, 4",
                "answer Ann no", "say Ann /player-reset Bob", "answer Ann yes", "say Ann /player-reset Bob", "say Ann /spec-report Bob", "rcon /talents-list Bob",
                "learn Bob Mining 2", "rcon /player-reset Bob", "say Ann /player-reset Bob");
            Assert.Contains(Conf + "Character reset cancelled.", output);
            Assert.Contains(Conf + "You have reset<link=\"User:Bob\">Bob</link> character to the starting state.", output);
            Assert.Contains("[Bob] chat: " + Tb + "User <link=\"User:Ann\">Ann</link> has reset your character to the starting state", output);
            // After the reset, Bob has 1 free point and none invested, the same as a new player in
            // the grant-all test, even though 4 points had been granted.
            Assert.Contains(Free(1), output);
            Assert.Contains(Invested(0), output);
            Assert.Contains("[RCON] error: Command talent-list failed: Bob does not have any talents selected.", output);
            Assert.Contains("[Bob] disconnected: Disconnected due to skills update!", output);
            Assert.Contains("[RCON] chat: You have reset Bob character to the starting state. Target player was disconnected to apply the changes.", output);
            Assert.Contains("[Ann] error: Command /player-reset failed: Target user <link=\"User:Bob\">Bob</link> is offline.", output);
        }

        [Fact]
        public void RefundSpecGivesInvestedStarsBack()
        {
            using var server = new Server();
            // Farming 3 and Gathering 2 are learnt before the accepted refund, after which Bob has
            // 2 free points and 0 invested. The no answer is queued for the second refund, which
            // is therefore cancelled.
            var output = server.Run(Ann, "join Bob", "learn Bob Farming 3", "learn Bob Gathering 2", "answer Ann yes", "say Ann /player-refundspec Bob", "say Ann /spec-report Bob",
                "answer Ann no", "say Ann /player-refundspec Bob");
            Assert.Contains(Conf + "You have refunded <link=\"User:Bob\">Bob</link> spec points.", output);
            Assert.Contains("[Bob] chat: " + Tb + "User <link=\"User:Ann\">Ann</link> has refunded your spec points. Skills have been reset.", output);
            Assert.Contains(Free(2), output);
            Assert.Contains(Invested(0), output);
            Assert.Contains(Conf + "Character spec refund cancelled.", output);
        }

        [Fact]
        public void JobResetAndJobSet()
        {
            using var server = new Server();
            // Bob has Farmer with Farming under it and Smith with Mining under it. The job-set
            // calls cover level 0, level 9, a name that matches both Farmer and Farming, a name
            // that matches nothing, and a root skill.
            var output = server.Run(Ann, "join Bob", "learn Bob Farmer 1", "learn Bob Farming 3", "learn Bob Smith 1", "learn Bob Mining 2",
                "say Ann /job-set Bob, Gathering, 0", "say Ann /job-set Bob, Gathering, 9", "say Ann /job-set Bob, Farm, 3", "say Ann /job-set Bob, Nothing, 3", "say Ann /job-set Bob, Farmer, 3",
                "say Ann /job-reset Bob, Farming", "say Ann /spec-report Bob", "rcon /job-reset Bob, Gathering, false", "say Ann /job-reset Bob, Mining", "say Ann /job-set Bob, Mining, 2");
            Assert.Contains("[Ann] error: Command /job-set failed: Selected level 0. To reset skill, please use command: job-reset", output);
            // The request for level 9 on Gathering is reported as level 7.
            Assert.Contains(Conf + "You have set skill <link>Gathering</link> to level 7 for player <link=\"User:Bob\">Bob</link>", output);
            Assert.Contains("[Ann] error: Command /job-set failed: String Farm returns multiple options. Use more precise name.", output);
            Assert.Contains("[Ann] error: Command /job-set failed: Could not find anything. Check name.", output);
            Assert.Contains("[Ann] error: Command /job-set failed: <link>Farmer</link> is a root skill and cannot be altered.", output);
            Assert.Contains(Conf + "Abandoned skill <link>Farming</link> for user <link=\"User:Bob\">Bob</link>", output);
            Assert.Contains("[Ann] error: Command /job-reset failed: This skill requires no scroll to learn, it has no unlearnt state. Standard reset will be performed.", output);
            // After Farming is abandoned, the following report shows 2 free points.
            Assert.Contains(Free(2), output);
            // Bob is disconnected with a relog message during the later resets, so the final
            // job-set finds Bob offline.
            Assert.Contains("[Bob] disconnected: Relog required! Skills UI Update required, please relog!", output);
            Assert.Contains("[Ann] error: Command /job-set failed: Target user <link=\"User:Bob\">Bob</link> is offline.", output);
        }
    }
}
