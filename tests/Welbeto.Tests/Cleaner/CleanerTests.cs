/*
 * Exercises the server cleaner: each test places rubble, trees, branches, tailings and storages
 * through script lines, runs clear commands as Ann or over rcon, and checks the replies together
 * with the counts from the debris and tailings reports. DebrisCount and TailingsCount build the
 * exact report lines, so any wording change fails every count check. Timer tests rely on skip
 * moving the clock in seconds, while ScheduledHourCleansAtThatTime waits on the real clock. Config
 * and WriteConfig read and edit ServerCleaner.json, and tests that change settings check both the
 * reply and the saved file.
 */
using Xunit;

namespace Welbeto.Tests.Cleaner
{
    public class CleanerTests
    {
        private const string Admin = "join Ann admin";
        /// <summary>
        /// The reports are asked for over rcon, so each reply is a single plain chat line that
        /// DebrisCount or TailingsCount can match exactly.
        /// </summary>
        private const string Debris = "rcon /debris-report";
        private const string Tailings = "rcon /tailings-report";

        private static string DebrisCount(int stumps, int debris, int rubble, int withStump, int noStump)
            => $"[RCON] chat: There are {stumps} lone tree stumps, {debris} tree debris, {rubble} mining rubble, {withStump} fallen trees with stump and {noStump} fallen trees with no stump in the world.";

        /// <summary>
        /// The third figure is the sum: TailingsCount(21, 6) expects 21 tailings, 6 wet and 27 in
        /// total.
        /// </summary>
        private static string TailingsCount(int dry, int wet)
            => $"[RCON] chat: There are {dry} tailings and {wet} wet tailings that sum up to {dry + wet} tailings of all kinds, in total.";

        /// <summary>Everything the cleaner knows, once each: rubble, trees, branches, tailings and a storage.</summary>
        private static readonly string[] World =
        [
            Admin, "rubble 1 0 1", "tree 2 0 2", "tree 3 0 3 fallen", "tree 4 0 4 fallen nostump", "tree 5 0 5 stump",
            "debris 6 0 6", "tailings 7 0 7", "tailings 8 0 8 wet", "storage 9 0 9 tailings 20 wet 5 owner Ann",
        ];

        /// <summary>
        /// Reads the file afresh on each call, so checks see what is on disk at that moment.
        /// </summary>
        private static string Config(Server server) => File.ReadAllText(server.ConfigPath("ServerCleaner.json"));

        /// <summary>
        /// Runs the server once with no script so it writes the default ServerCleaner.json, then
        /// applies each replacement in order and writes the result back. A from text that doesn't
        /// match the saved layout changes nothing and raises no error, so keys and values must be
        /// spelled as saved, such as 1440.0 with its decimal.
        /// </summary>
        private static void WriteConfig(Server server, params (string from, string to)[] changes)
        {
            server.Run();
            var text = Config(server);
            foreach (var (from, to) in changes) text = text.Replace(from, to);
            File.WriteAllText(server.ConfigPath("ServerCleaner.json"), text);
        }

        [Fact]
        public void ReportsCountWhatLiesInTheWorld()
        {
            using var server = new Server();
            // With World the debris report gives one of each kind: the stump at 5 0 5, the branch,
            // the rubble and the two fallen trees, while the standing tree counts in none.
            // Tailings add loose and stored: 1 + 20 = 21 dry and 1 + 5 = 6 wet. The two player
            // reports also open info panels.
            var output = server.Run([.. World, Debris, Tailings, "say Ann /debris-report", "say Ann /tailings-report", "wait 1"]);
            Assert.Contains(DebrisCount(1, 1, 1, 1, 1), output);
            Assert.Contains(TailingsCount(21, 6), output);
            Assert.Contains("[Ann] info panel \"Debris report\"", output);
            Assert.Contains("[Ann] info panel \"Tailings report\"", output);
            Assert.Contains("Tailings in storages:     <color=green>20</color>", output);
        }

        [Fact]
        public void ClearRubbleAndTreeDebrisRemoveAllThenSaySoWhenNoneLeft()
        {
            using var server = new Server();
            // Two rubble pieces and one branch; each clear runs twice so the second hits the
            // nothing-left reply.
            var output = server.Run(Admin, "rubble 1 0 1", "rubble 90 0 90", "debris 6 0 6",
                "say Ann /clear-rubble", "say Ann /clear-rubble", "say Ann /clear-treeDebris", "say Ann /clear-treeDebris", Debris);
            Assert.Contains("Destroyed <color=yellow>2</color> rubble items.", output);
            Assert.Contains("There are currently no mining rubble items to destroy.", output);
            Assert.Contains("Destroyed <color=yellow>1</color> tree debris items.", output);
            Assert.Contains("There are currently no tree debris (branches) to remove.", output);
            Assert.Contains(DebrisCount(0, 0, 0, 0, 0), output);
        }

        [Fact]
        public void ClearFallenTreesKeepsStumpsUnlessAsked()
        {
            using var server = new Server();
            // Tree 2 stands, tree 3 has fallen onto a stump and tree 4 has fallen without one. The
            // first clear takes both trunks and leaves tree 3's stump as the one lone stump; a
            // second plain clear finds only stumps and warns. With true it takes the stump too,
            // after which nothing is left. Re-adding a stumpless fallen tree and a lone stump
            // shows the plain clear again taking only the trunk.
            var output = server.Run(Admin, "tree 2 0 2", "tree 3 0 3 fallen", "tree 4 0 4 fallen nostump",
                "say Ann /clear-fallenTrees", Debris, "say Ann /clear-fallenTrees",
                "say Ann /clear-fallenTrees true", Debris, "say Ann /clear-fallenTrees",
                "tree 4 0 4 fallen nostump", "tree 5 0 5 stump", "say Ann /clear-fallenTrees");
            Assert.Contains("Destroyed <color=yellow>2</color> <color=green>fallen trees</color> . Stumps preserved.", output);
            Assert.Contains(DebrisCount(1, 0, 0, 0, 0), output);
            Assert.Contains("[Ann] warning: There are no more fallen trees trunks remaning, only stumps.", output);
            Assert.Contains("Destroyed <color=yellow>1</color> <color=green>fallen trees</color> .", output);
            Assert.Contains(DebrisCount(0, 0, 0, 0, 0), output);
            Assert.Contains("There are currently no fallen trees or tree stumps to remove.", output);
            Assert.Contains("Destroyed <color=yellow>1</color> <color=green>fallen trees</color> . Stumps preserved.", output);
        }

        [Fact]
        public void ClearAllDebrisRemovesRubbleBranchesTreesAndStumps()
        {
            using var server = new Server();
            // /clear-alldebris leaves all five debris counts at zero, stumps included, and doesn't
            // touch tailings, which stay at 21 and 6.
            var output = server.Run([.. World, "say Ann /clear-alldebris", "wait 1", Debris, Tailings]);
            Assert.Contains("Destroyed <color=yellow>1</color> rubble items.", output);
            Assert.Contains("Destroyed <color=yellow>3</color> <color=green>fallen trees</color> .", output);
            Assert.Contains(DebrisCount(0, 0, 0, 0, 0), output);
            Assert.Contains(TailingsCount(21, 6), output);
        }

        [Fact]
        public void ClearAllDebrisFinishesTheRubbleBeforeGoingOn()
        {
            using var server = new Server();
            // Enumerable.Range(10, 3000) places 3000 rubble pieces at x 10 to 3009 before the
            // single branch.
            var output = server.Run([Admin, "say Ann /clear-treeDebris", .. Enumerable.Range(10, 3000).Select(i => $"rubble {i} 0 0"), "debris 6 0 6", "say Ann /clear-alldebris", Debris]);
            var rubble = output.IndexOf("Destroyed <color=yellow>3000</color> rubble items.");
            // The rubble total must appear and must come before the branch total: a missing rubble
            // message gives -1, below the range, a missing branch message makes the upper bound
            // -1, and a branch message printed first gives an upper bound below the rubble index.
            Assert.InRange(rubble, 0, output.IndexOf("Destroyed <color=yellow>1</color> tree debris items."));
            Assert.Contains(DebrisCount(0, 0, 0, 0, 0), output);
        }

        [Fact]
        public void ClearTailingsRemovesTheChosenKinds()
        {
            using var server = new Server();
            // The chosen kinds take the loose dry piece and the 5 wet in the storage, 1 + 5 = 6,
            // leaving the 20 stored dry and the loose wet piece, hence 20 and 1. With no arguments
            // the second call takes the rest, 20 + 1 = 21.
            var output = server.Run([.. World, "say Ann /clear-Tailings true, false, false, true", Tailings, "say Ann /clear-Tailings", Tailings]);
            Assert.Contains("In total: destroyed <color=yellow>6</color> tailings. <color=yellow>1</color> tailings and <color=yellow>5</color> wet tailings", output);
            Assert.Contains(TailingsCount(20, 1), output);
            Assert.Contains("In total: destroyed <color=yellow>21</color> tailings.", output);
            Assert.Contains(TailingsCount(0, 0), output);
        }

        [Fact]
        public void RadiusCommandsClearOnlyNearThePlayer()
        {
            using var server = new Server();
            // Ann stands at the origin; all of World lies within 15 of her, while the extra
            // objects at x 60, including the storage holding 3 tailings, lie outside every radius
            // used. The debris clear takes the near objects and leaves the far stump, branch and
            // rubble, the 1, 1, 1 in the report.
            var output = server.Run([.. World, "rubble 60 0 60", "tree 60 0 61 stump", "debris 60 0 62", "tailings 60 0 63",
                "storage 60 0 64 tailings 3", "stand Ann 0 0 0",
                "say Ann /clear-DebrisRadius 15", Debris, "debris 0 0 1", "say Ann /clear-DebrisRadius 1",
                "say Ann /clear-tailingsRadius 15, true, false, false", "say Ann /clear-tailingsRadius 15, true, true, false", Tailings, "say Ann /clear-tailingsRadius 15", Tailings]);
            Assert.Contains("Destroyed <color=yellow>5</color> objects.", output);
            Assert.Contains(DebrisCount(1, 1, 1, 0, 0), output);
            // A branch placed 1 away from Ann is taken by radius 1.
            Assert.Contains("Destroyed <color=yellow>1</color> objects.", output);
            // /clear-tailingsRadius 15, true, false, false is refused as selecting no category.
            Assert.Contains("[Ann] error: At least one category of tailings cleanup must be set to true!", output);
            // The accepted call takes the near loose dry piece and the 20 dry in the storage, 21,
            // and no wet; left are the 4 far dry (1 loose, 3 stored) and all 6 wet. With only the
            // radius the last call takes the 6 wet and nothing dry.
            Assert.Contains("Destroyed <color=yellow>21</color> tailing blocks and <color=yellow>0</color> wet tailing blocks", output);
            Assert.Contains(TailingsCount(4, 6), output);
            Assert.Contains("Destroyed <color=yellow>0</color> tailing blocks and <color=yellow>6</color> wet tailing blocks", output);
            Assert.Contains(TailingsCount(4, 0), output);
        }

        [Fact]
        public void ClearTailingsObjectEmptiesTheTargetedStorage()
        {
            using var server = new Server();
            // Rubble, a storage owned by Ann with 20 dry and 5 wet, one with 7 dry and an empty
            // one; the number after /clear-tailingsObject picks what Ann targets. 2 picks the
            // storage at 9 0 9, shown as Storage-2, and empties both its kinds, 20 + 5 = 25, so
            // only the other storage's 7 remain. Over rcon the command is refused, as it needs a
            // player.
            var output = server.Run(Admin, "rubble 1 0 1", "storage 9 0 9 tailings 20 wet 5 owner Ann", "storage 20 0 20 tailings 7", "storage 30 0 30",
                "say Ann /clear-tailingsObject 4", "say Ann /clear-tailingsObject 1", "say Ann /clear-tailingsObject 2", Tailings,
                "rcon /clear-tailingsObject 3");
            Assert.Contains("[Ann] error: Storage does not have any tailings type item.", output);
            Assert.Contains("[Ann] error: You need to target a world object.", output);
            Assert.Contains("Target was <color=yellow><link=\"WorldObject:Storage-2\">Storage</link></color> belonging to: <link=\"User:Ann\">Ann</link>", output);
            Assert.Contains("Destroyed <color=yellow>20</color> tailing blocks and <color=yellow>5</color> wet tailing blocks for a total of <color=yellow>25</color> blocks in the target storage.", output);
            Assert.Contains(TailingsCount(7, 0), output);
            Assert.Contains("[RCON] error: /clear-tailingsObject can only be used by a player.", output);
        }

        [Fact]
        public void PeriodicAndScheduledSwitchSaveConfirmAndRegister()
        {
            using var server = new Server();
            // skip 1 moves the clock one second, so the default 1440-minute timer shows 24 hours
            // less one second, 23h59m59s. With no hours added, the scheduled cleaner lists the two
            // default hours 10:00 and 18:00. /clear-TimerWhen is refused both before enabling and
            // after disabling the periodic cleaner, which the count of two checks.
            var output = server.Run(Admin, "say Ann /clear-TimerWhen", "say Ann /clear-periodic true", "skip 1", "rcon /clear-TimerWhen",
                "say Ann /clear-scheduled true", "rcon /clear-SchedWhen", "say Ann /clear-periodic false", "say Ann /clear-TimerWhen");
            Assert.Contains("[Ann] error: Command /clear-TimerWhen failed: This module is disabled.", output);
            Assert.Contains("CleanPeriodically is now enabled.", output);
            Assert.Contains("[RCON] chat: Server Cleaner Timer Task will trigger in about 23h59m59s.", output);
            Assert.Contains("CleanAtScheduledTime is now enabled.", output);
            Assert.Contains("[RCON] chat: Server Scheduled Cleaner Task (10:00) will trigger at 10:00 server time", output);
            Assert.Contains("[RCON] chat: Server Scheduled Cleaner Task (18:00) will trigger at 18:00 server time", output);
            Assert.Contains("CleanPeriodically is now disabled.", output);
            Assert.Equal(2, output.Split("This module is disabled.").Length - 1);
            Assert.Contains("\"CleanAtScheduledTime\": true", Config(server));
            Assert.Contains("\"CleanPeriodically\": false", Config(server));
        }

        [Fact]
        public void ConfigAndLoggerSaveTheirFlags()
        {
            using var server = new Server();
            // Both replies carry the same text; only Ann's has the coloured WelbetoToolbox prefix.
            var output = server.Run(Admin, "say Ann /clear-config false, false, false, true, true, true, true, true", "rcon /clear-logger false, true");
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>Configuration changed.", output);
            Assert.Contains("[RCON] chat: Configuration changed.", output);
            var saved = Config(server);
            foreach (var flag in new[] { "CleanMiningRubble\": false", "CleanTreeDebris\": false", "CleanFallenTrees\": false", "CleanStumps\": true",
                "CleanTailingsNotContained\": true", "CleanWetTailingsInStorages\": true", "ReportInConsole\": false", "ReportInLog\": true" })
                Assert.Contains(flag, saved);
        }

        [Fact]
        public void AddHourAndDelHourChangeTheSchedule()
        {
            using var server = new Server();
            // 9:5 is refused for having three characters instead of five and 24:00 because no such
            // time parses; 12:35 is added and listed. Deleting 07:00 fails as it was never set,
            // and deleting 10:00, 18:00 and 12:35 empties the list, which is saved as an empty
            // array.
            var output = server.Run(Admin, "say Ann /clear-scheduled true", "say Ann /clear-AddHour 9:5", "say Ann /clear-AddHour 24:00",
                "say Ann /clear-AddHour 12:35", "rcon /clear-SchedWhen", "say Ann /clear-DelHour 07:00",
                "say Ann /clear-DelHour 10:00", "say Ann /clear-DelHour 18:00", "say Ann /clear-DelHour 12:35", "say Ann /clear-SchedWhen");
            Assert.Contains("Command /clear-AddHour failed: Time must consist of five characters", output);
            Assert.Contains("Command /clear-AddHour failed: Cannot parse 24:00 trigger time into DateTime", output);
            Assert.Contains("[RCON] chat: Server Scheduled Cleaner Task (12:35) will trigger at 12:35 server time", output);
            Assert.Contains("Command /clear-DelHour failed: Specified time/hour was not found in your config.", output);
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>There are no hours set for Scheduled Server Cleaner.", output);
            Assert.Contains("\"ScheduledTime\": []", Config(server));
        }

        [Fact]
        public void AMalformedScheduledTimeIsSkippedAndTheOthersStillRegister()
        {
            using var server = new Server();
            // Turns the scheduled cleaner on and replaces the default 10:00 with 25:00 in the
            // saved file before the run that reads it.
            WriteConfig(server, ("\"CleanAtScheduledTime\": false", "\"CleanAtScheduledTime\": true"), ("\"10:00\"", "\"25:00\""));
            var output = server.Run("rcon /clear-SchedWhen");
            // Start-up skips the hour that doesn't parse and still registers 18:00.
            Assert.Contains("Cannot parse 25:00 trigger time into DateTime, skipping!", output);
            Assert.Contains("[RCON] chat: Server Scheduled Cleaner Task (18:00) will trigger at 18:00 server time", output);
        }

        [Fact]
        public void SetTimerRefusesUnderTenMinutesAndRestartsTheTimer()
        {
            using var server = new Server();
            // 15 minutes less one skipped second reads 00h14m59s, so the timer restarted from the
            // new interval instead of running on from 1440 minutes.
            var output = server.Run(Admin, "say Ann /clear-periodic true", "say Ann /clear-SetTimer 9", "rcon /clear-SetTimer 15", "skip 1", "rcon /clear-TimerWhen");
            Assert.Contains("[Ann] error: Command /clear-SetTimer failed: Value must be at least 10 minutes.", output);
            Assert.Contains("[RCON] chat: Setting had been changed.", output);
            Assert.Contains("[RCON] chat: Server Cleaner Timer Task will trigger in about 00h14m59s.", output);
            // The interval is saved as a floating-point number, hence 15.0.
            Assert.Contains("\"CleanEveryMinutes\": 15.0", Config(server));
        }

        [Fact]
        public void ReloadTakesTheFileButRefusesABrokenOne()
        {
            using var server = new Server();
            // Periodic cleaning is switched on in the file so the timer runs from start-up.
            WriteConfig(server, ("\"CleanPeriodically\": false", "\"CleanPeriodically\": true"));
            using var session = server.Start();
            session.TypeAndWait(Admin, "say Ann /clear-SetTimer 20");
            // Changes the 20.0 just saved by /clear-SetTimer to 30.0 in the file; after
            // /clear-Reload and one skipped second the timer reads 00h29m59s.
            File.WriteAllText(server.ConfigPath("ServerCleaner.json"), Config(server).Replace("\"CleanEveryMinutes\": 20.0", "\"CleanEveryMinutes\": 30.0"));
            session.TypeAndWait("say Ann /clear-Reload", "skip 1", "rcon /clear-TimerWhen");
            // Truncated JSON: both reloads are refused, Ann's naming the command with its slash
            // and the console's without it.
            File.WriteAllText(server.ConfigPath("ServerCleaner.json"), "{ \"CleanEveryMinutes\": ");
            // /clear-logger saves the config still held in memory, so the final file again
            // contains 30.0 instead of the broken text.
            session.Type("say Ann /clear-Reload", "rcon /clear-Reload", "say Ann /clear-logger true, true");
            var output = session.End();
            Assert.Contains("Configuration has been reloaded.", output);
            Assert.Contains("[RCON] chat: Server Cleaner Timer Task will trigger in about 00h29m59s.", output);
            Assert.Contains("[Ann] error: Command /clear-Reload failed: Your configuration file contains errors, reload aborted.", output);
            Assert.Contains("[RCON] error: Command clear-Reload failed: Your configuration file contains errors, reload aborted.", output);
            Assert.Contains("\"CleanEveryMinutes\": 30.0", Config(server));
        }

        [Fact]
        public void TimerRegisteredAtStartCleansWhatTheConfigSelectsAndStartsOver()
        {
            using var server = new Server();
            // Sets a 10-minute timer that also clears loose dry tailings and turns off the console
            // report, so the summary goes only to the log.
            WriteConfig(server, ("\"CleanPeriodically\": false", "\"CleanPeriodically\": true"), ("\"CleanEveryMinutes\": 1440.0", "\"CleanEveryMinutes\": 10.0"),
                ("\"CleanTailingsNotContained\": false", "\"CleanTailingsNotContained\": true"), ("\"ReportInConsole\": true", "\"ReportInConsole\": false"));
            // skip 599 stops one second short of the 600-second interval, so the first report
            // still shows everything; skip 1 then reaches it. Afterwards the trunks are gone, both
            // stumps remain as 2 lone stumps, and only the loose dry piece of tailings is taken,
            // 21 - 1 = 20 dry with 6 wet. The timer then starts over at 10 minutes.
            var output = server.Run([.. World, "skip 599", Debris, "skip 1", Debris, Tailings, "rcon /clear-TimerWhen"]);
            Assert.Contains(DebrisCount(1, 1, 1, 1, 1), output);
            Assert.Contains(DebrisCount(2, 0, 0, 0, 0), output);
            Assert.Contains(TailingsCount(20, 6), output);
            Assert.Contains("[RCON] chat: Server Cleaner Timer Task will trigger in about 00h10m00s.", output);
            Assert.DoesNotContain("Server Cleaner Timer Task: destroyed", output);
            Assert.Contains("Server Cleaner Timer Task: destroyed 1 rubble, 1 tree debris, 2 fallen trees, 0 stumps, 1 tailings blocks, 0 tailings in storages",
                File.ReadAllText(Path.Combine(server.Dir, "Logs", "WelbetoToolbox.log")));
        }

        [Fact]
        public void ScheduledHourCleansAtThatTime()
        {
            // With fewer than ten seconds left in the minute, sleeps into the next one, e.g. at
            // second 55 for 6 seconds to second 1, so the hour added for the coming minute is
            // still close to a minute ahead when it is registered.
            if (DateTime.Now.Second >= 50) Thread.Sleep(TimeSpan.FromSeconds(61 - DateTime.Now.Second));
            var next = DateTime.Now.AddMinutes(1).ToString("HH:mm");
            using var server = new Server();
            using var session = server.Start();
            session.TypeAndWait([.. World, "say Ann /clear-scheduled true", $"say Ann /clear-AddHour {next}"]);
            // Polls the live output every 200 ms for up to 75 seconds, long enough for the minute
            // to arrive, and stops as soon as the cleaner's summary shows up.
            var until = DateTime.Now.AddSeconds(75);
            while (!session.Output.Contains($"Server Scheduled Cleaner Task ({next}): destroyed") && DateTime.Now < until) Thread.Sleep(200);
            session.TypeAndWait(Debris);
            var output = session.End();
            // The default config takes no loose tailings and leaves stumps, so the run reports 0
            // tailings blocks and the later report shows 2 lone stumps.
            Assert.Contains($"Server Scheduled Cleaner Task ({next}): destroyed 1 rubble, 1 tree debris, 2 fallen trees, 0 stumps, 0 tailings blocks", output);
            Assert.Contains(DebrisCount(2, 0, 0, 0, 0), output);
        }

        [Fact]
        public void RconCallersGetPlainText()
        {
            using var server = new Server();
            // Every command goes through rcon. periodic, scheduled and config each reply that a
            // setting changed, three in all; /clear-SchedWhen is refused because the scheduled
            // cleaner was just switched off, and AddHour 7 fails the five-character check.
            var output = server.Run([.. World, "rcon /clear-rubble", "rcon /clear-treeDebris", "rcon /clear-fallenTrees", "rcon /clear-Tailings", "rcon /clear-periodic true",
                "rcon /clear-scheduled false", "rcon /clear-SchedWhen", "rcon /clear-AddHour 7", "rcon /clear-config true, true, true, true, true, true, true, true"]);
            // Slices from the first rcon reply, so these checks, including the one for <, cover
            // only output from that point on.
            var rcon = output[output.IndexOf("[RCON]")..];
            Assert.Contains("[RCON] chat: Destroyed 1 rubble items.", rcon);
            Assert.Contains("[RCON] chat: Destroyed 1 tree debris items.", rcon);
            Assert.Contains("[RCON] chat: Destroyed 2 fallen trees. Stumps preserved.", rcon);
            // 27 = 21 dry + 6 wet, every kind being cleared when no arguments are given.
            Assert.Contains("In total destroyed: 27 tailings. 21 tailings and 6 wet tailings.", rcon);
            Assert.Equal(3, rcon.Split("[RCON] chat: Setting had been changed.").Length - 1);
            Assert.Contains("[RCON] error: Command clearSchedWhen failed: Module is not enabled.", rcon);
            Assert.Contains("[RCON] error: Command clear-AddHour failed: Time must consist", rcon);
            Assert.DoesNotContain("<", rcon);
        }
    }
}
