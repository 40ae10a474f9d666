/*
 * Covers the Core plug-in in two ways. The startup tests run a Server and read back its console
 * output, log file and config files. The timer, helper and timezone tests go through InProcessCore
 * instead. Its static constructor runs once per process, loads the plug-in assemblies and starts
 * the Core with a FakeTimeProvider, so TimerManager ticks only when a test advances that clock.
 * The registered timers and GeneralConfig are shared by every test in the process. For that reason
 * each timer test removes what it added, and the timezone test restores the config in a finally
 * block.
 */
using System.Reflection;
using Eco.Core.Utils;
using Eco.Shared.IoC;
using Eco.Welbeto;
using Eco.Welbeto.CleanServer.Entities;
using Eco.Welbeto.Helpers;
using Microsoft.Extensions.Time.Testing;
using Xunit;

namespace Welbeto.Tests.Core
{
    public class CoreStartTests
    {
        [Fact]
        public void StartListsModulesLogsAndReusesItsConfig()
        {
            using var server = new Server();
            var output = server.Run();
            Assert.Contains("[WelbetoToolbox]: Starting WelbetoToolbox Core 1.10.0.0.", output);
            Assert.Contains("Loaded module Eco.Welbeto.Core 1.10.0.", output);
            Assert.Contains("Loaded module Eco.Welbeto.News 1.10.0.", output);
            // The module line must also reach the log file under the server's Logs folder, not
            // only the console.
            Assert.Contains("Loaded module Eco.Welbeto.News 1.10.0.", File.ReadAllText(Path.Combine(server.Dir, "Logs", "WelbetoToolbox.log")));
            var config = server.ConfigPath("WelbetoCore.json");
            // The first run wrote WelbetoCore.json with an empty ServerTag. After it is edited, a
            // second start must read the edited value back rather than overwrite it with defaults.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"ServerTag\": \"\"", "\"ServerTag\": \"[MyServer]\""));
            server.Run();
            Assert.Contains("\"ServerTag\": \"[MyServer]\"", File.ReadAllText(config));
        }

        [Fact]
        public void ConsoleTimeIsTheLogsTwentyFourHourTime()
        {
            using var server = new Server();
            var tz = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT zones carry the inverted sign, so Etc/GMT-N is UTC+N. With UTC hour 9 the
            // string is "Etc/GMT-5", giving 9+5 = 14. With hour 20 it is "Etc/GMT+6", giving 20-6
            // = 14. An afternoon hour makes a 12-hour clock print 02, so it would differ from the
            // 24-hour log.
            Environment.SetEnvironmentVariable("TZ", $"Etc/GMT{DateTime.UtcNow.Hour - 14:+0;-0}"); // 14:xx there
            string output;
            // TZ is restored in finally so the changed zone lasts only for this run, even if the
            // run throws.
            try { output = server.Run(); } finally { Environment.SetEnvironmentVariable("TZ", tz); }
            var logged = File.ReadLines(Path.Combine(server.Dir, "Logs", "WelbetoToolbox.log")).First(l => l.Contains("Starting WelbetoToolbox"));
            // Expects the log line to begin with a date and time stamp whose hour sits at
            // characters 11 and 12, as in yyyy-MM-dd HH:mm:ss. The console line must open with
            // that same hour.
            Assert.StartsWith($"[{logged[11..13]}:", output.Split('\n').First(l => l.Contains("Starting WelbetoToolbox")));
        }

        [Fact]
        public void BrokenConfigIsKeptAndDefaultsUsed()
        {
            using var server = new Server();
            // The JSON has no closing brace. The start must report it, carry on with defaults and
            // leave the file byte-for-byte as written.
            const string broken = "{ \"ForceTimezone\": \"Tokyo Standard Time\", \"ServerTag\": \"[Mine]\" ";
            // No earlier run has created the config folder here, so it is made before the file is
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(server.ConfigPath("WelbetoCore.json")));
            File.WriteAllText(server.ConfigPath("WelbetoCore.json"), broken);
            var output = server.Run();
            Assert.Contains("Unable to load WelbetoCore.json.", output);
            Assert.Contains("Loaded module Eco.Welbeto.Core 1.10.0.", output);
            Assert.Equal(broken, File.ReadAllText(server.ConfigPath("WelbetoCore.json")));
        }
    }

    /// <summary>The Core plug-in started in this process, its timers driven by a clock the tests move.</summary>
    public static class InProcessCore
    {
        /// <summary>
        /// Starts at the real current UTC time and moves only when a test advances it.
        /// </summary>
        public static readonly FakeTimeProvider Clock = new(DateTimeOffset.UtcNow);

        static InProcessCore()
        {
            // Relative paths the plug-in uses then resolve inside a fresh temp directory.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("welbeto-core-").FullName);
            // Registered before Initialize, so the timers the plug-in creates read this fake
            // clock.
            ServiceHolder<TimeProvider>.Obj = Clock;
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "Eco.Welbeto.*.dll")) Assembly.LoadFrom(dll);
            // Initialize runs after the Eco.Welbeto DLLs are loaded by file, so their types are
            // present when the plug-in starts.
            new WelbetoToolbox().Initialize(new TimedTask());
        }

        public static GeneralConfig Config => WelbetoToolbox.GeneralConfig;

        public static void Seconds(int seconds)
        {
            // Advances one second per step, so a timer due every second fires on each step rather
            // than once for the whole jump.
            for (var i = 0; i < seconds; i++) Clock.Advance(TimeSpan.FromSeconds(1));
        }

        public static string Console(Action action)
        {
            var old = System.Console.Out;
            var writer = new StringWriter();
            System.Console.SetOut(writer);
            // Console.Out is put back in finally even if the action throws. The return value is
            // everything the action wrote while the StringWriter was installed.
            try { action(); } finally { System.Console.SetOut(old); }
            return writer.ToString();
        }
    }

    public class TimerTests
    {
        /// <summary>
        /// Seconds(0) moves no time, but touching InProcessCore runs its static constructor, so the
        /// Core exists before any timer is added.
        /// </summary>
        public TimerTests() => InProcessCore.Seconds(0); // the Core is started before a timer is added

        [Fact]
        public void SecondTimerWithSameTitleIsRefused()
        {
            TimerManager.AddTickable<TimerCleaner>(new TimerCleaner { TimerMinutes = 60 });
            // The second cleaner uses the same title the first one carries, so TimerManager
            // refuses it by name and exactly one entry remains.
            var console = InProcessCore.Console(() => TimerManager.AddTickable<TimerCleaner>(new TimerCleaner { Title = "server cleaner timer task" }));
            Assert.Contains("An element named server cleaner timer task already exists.", console);
            Assert.Single(TimerManager.GetAllTickablesType<TimerCleaner>());
            TimerManager.RemoveTickables<TimerCleaner>();
        }

        [Fact]
        public void SwitchedOffTimerTypeIsNotRunUntilSwitchedOn()
        {
            var timer = new TimerCleaner { TimerMinutes = 60 };
            TimerManager.AddTickable<TimerCleaner>(timer);
            TimerManager.ToggleTickables<TimerCleaner>(false);
            InProcessCore.Seconds(2);
            // While the type is switched off, two ticks pass and the timer is never initialized.
            Assert.False(timer.IsInitialized);
            TimerManager.ToggleTickables<TimerCleaner>(true);
            InProcessCore.Seconds(1);
            // The first tick after switching on initializes the timer and counts down one second:
            // 60 min × 60000 ms − 1000 = 3,599,000 ms.
            Assert.Equal(3600000 - 1000, timer.TimeLeft);
            TimerManager.RemoveTickables<TimerCleaner>();
        }

        [Fact]
        public void UpdateReplacesARegisteredTimerAndSchedule()
        {
            TimerManager.AddTickable<TimerCleaner>(new TimerCleaner { TimerMinutes = 60 });
            var timer = new TimerCleaner { TimerMinutes = 30 };
            TimerManager.UpdateTickable<TimerCleaner>(timer);
            // Update swaps in this exact instance, found again by its Title.
            Assert.Same(timer, TimerManager.GetTickableAsType<TimerCleaner>(timer.Title));
            TimerManager.RemoveTickables<TimerCleaner>();

            TimerManager.AddSchedulable<ScheduledCleaner>(new ScheduledCleaner { Title = "cleaner at 10:00", Hour = 10 });
            var schedule = new ScheduledCleaner { Title = "cleaner at 10:00", Hour = 11 };
            // The schedule is matched by its Title, so the Hour 11 entry takes the place of the
            // Hour 10 one.
            TimerManager.UpdateSchedulable<ScheduledCleaner>(schedule);
            Assert.Same(schedule, TimerManager.GetSchedulableAsType<ScheduledCleaner>(schedule.Title));
            TimerManager.RemoveSchedulables<ScheduledCleaner>();
        }

        [Fact]
        public void ScheduleAtMinute59IsFreedOnceItsMinuteIsPast()
        {
            // it triggered at :59 of the hour before, and must trigger again the next day
            var schedule = new ScheduledCleaner { Title = "cleaner at :59", Hour = DateTime.Now.AddHours(-1).Hour, Minutes = 59, IsTriggering = true };
            TimerManager.AddSchedulable<ScheduledCleaner>(schedule);
            // One tick is enough: the stored hour and minute 59 already lie in the past, so
            // IsTriggering must be cleared.
            InProcessCore.Seconds(1);
            Assert.False(schedule.IsTriggering);
            TimerManager.RemoveSchedulables<ScheduledCleaner>();
        }
    }

    public class HelperTests
    {
        [Fact]
        public void OldConfigsAreFilesOfAnotherExtension()
        {
            var dir = Directory.CreateTempSubdirectory("welbeto-configs-").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "old.json"));
            foreach (var file in new[] { "News.json", "News.json.bak", Path.Combine("old.json", "Rules.xml") }) File.WriteAllText(Path.Combine(dir, file), "{}");
            // The directory holds News.json (matching extension, left out), News.json.bak, and a
            // folder named old.json containing Rules.xml. Files inside subfolders are returned,
            // but the folder itself is not. The result is sorted ordinally because enumeration
            // order is not fixed.
            Assert.Equal([Path.Combine(dir, "News.json.bak"), Path.Combine(dir, "old.json", "Rules.xml")], IO.GetOldConfigsInLocFull(".json", dir).Order(StringComparer.Ordinal));
            Directory.Delete(dir, true);
        }
    }

    public class TimezoneTests
    {
        [Fact]
        public void ForcedZoneMovesCurrentTimeAndWrongOneFallsBack()
        {
            var config = InProcessCore.Config;
            try
            {
                config.ForceTimezone = "Asia/Kathmandu";
                // SetOverriddenTimezone reads ForceTimezone and returns the zone to use. The test
                // stores that zone back itself, as the plug-in's config expects.
                config.OverriddenTimezone = TimerManager.SetOverriddenTimezone();
                var expected = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kathmandu"));
                // Five seconds of slack cover the time between the two reads of the current time.
                Assert.True((Timezones.GetCurrentTime().Value - expected).Duration() < TimeSpan.FromSeconds(5));

                config.ForceTimezone = "Mars/Olympus";
                // An unknown zone ID falls back to the host zone, TimeZoneInfo.Local, and reports
                // this on the console.
                var console = InProcessCore.Console(() => config.OverriddenTimezone = TimerManager.SetOverriddenTimezone());
                Assert.Contains("Selected timezone to force Mars/Olympus is incorrect, will use host timezone.", console);
                Assert.Equal(TimeZoneInfo.Local, config.OverriddenTimezone);
            }
            finally
            {
                // GeneralConfig is shared by the whole process, so both fields are reset for later
                // tests.
                config.ForceTimezone = "";
                config.OverriddenTimezone = TimeZoneInfo.Local;
            }
        }
    }
}
