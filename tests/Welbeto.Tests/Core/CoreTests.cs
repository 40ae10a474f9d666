using Eco.Core.Utils;
using Eco.Shared.IoC;
using Eco.Welbeto;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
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
            Assert.Contains("Loaded module Eco.Welbeto.News 1.10.0.", File.ReadAllText(Path.Combine(server.Dir, "Logs", "WelbetoToolbox.log")));
            var config = server.ConfigPath("WelbetoCore.json");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"ServerTag\": \"\"", "\"ServerTag\": \"[MyServer]\""));
            server.Run();
            Assert.Contains("\"ServerTag\": \"[MyServer]\"", File.ReadAllText(config));
        }
    }

    /// <summary>The Core plug-in started in this process, its timers driven by a clock the tests move.</summary>
    public static class InProcessCore
    {
        public static readonly FakeTimeProvider Clock = new(DateTimeOffset.UtcNow);

        static InProcessCore()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("welbeto-core-").FullName);
            ServiceHolder<TimeProvider>.Obj = Clock;
            new WelbetoToolbox().Initialize(new TimedTask());
        }

        public static GeneralConfig Config => WelbetoToolbox.GeneralConfig;

        public static void Seconds(int seconds)
        {
            for (var i = 0; i < seconds; i++) Clock.Advance(TimeSpan.FromSeconds(1));
        }

        public static string Console(Action action)
        {
            var old = System.Console.Out;
            var writer = new StringWriter();
            System.Console.SetOut(writer);
            try { action(); } finally { System.Console.SetOut(old); }
            return writer.ToString();
        }
    }

    public class CountdownTickable : IWelbetoTickable
    {
        public string Title { get; set; }
        public string ModId { get; set; } = "Tests";
        public bool IsActive { get; set; } = true;
        public bool IsInitialized { get; set; }
        public float TimeLeft { get; set; }
        public int Triggers { get; private set; }
        public void Initializer() { }
        public void Ticker() { }
        public void Triggerer() { Triggers++; IsActive = false; }
    }

    public class DailySchedulable : IWelbetoSchedulable
    {
        public string Title { get; set; }
        public string ModId { get; set; } = "Tests";
        public bool IsActive { get; set; } = true;
        public bool IsInitialized { get; set; }
        public bool IsTriggering { get; set; }
        public int Hour { get; set; }
        public int Minutes { get; set; }
        public TimeSpan TimeLeft => TimersDisplay.GetTimeLeft(Timezones.GetCurrentTime().Value.ToString("HH:mm:ss"), TriggerTime);
        public string TriggerTime => TimersDisplay.FormatTriggerTime(this);
        public int Triggers { get; private set; }
        public void Initializer() { }
        public void Ticker() { }
        public void Triggerer() => Triggers++;
    }

    public class TimerTests
    {
        [Fact]
        public void TickableCountsDownEachSecondAndTriggers()
        {
            var tickable = new CountdownTickable { Title = "countdown", TimeLeft = 3000 };
            TimerManager.AddTickable<CountdownTickable>(tickable);
            InProcessCore.Seconds(2);
            Assert.True(tickable.IsInitialized);
            Assert.Equal(1000, tickable.TimeLeft);
            Assert.Equal("countdown will trigger in about 00h00m01s.", TimersDisplay.FormatTimeTimersNoTags(tickable));
            Assert.Equal(0, tickable.Triggers);
            InProcessCore.Seconds(1);
            Assert.Equal(1, tickable.Triggers);
            TimerManager.RemoveTickable<CountdownTickable>("countdown");
            Assert.False(TimerManager.HasTickable<CountdownTickable>("countdown"));
        }

        [Fact]
        public void SecondTimerWithSameTitleIsRefused()
        {
            TimerManager.AddTickable<CountdownTickable>(new CountdownTickable { Title = "twice", TimeLeft = 60000 });
            var console = InProcessCore.Console(() => TimerManager.AddTickable<CountdownTickable>(new CountdownTickable { Title = "Twice", TimeLeft = 1000 }));
            Assert.Contains("An element named Twice already exists.", console);
            Assert.Single(TimerManager.GetAllTickablesType<CountdownTickable>(), t => t.Title == "twice");
            TimerManager.RemoveTickable<CountdownTickable>("twice");
        }

        [Fact]
        public void SchedulableTriggersAtItsHourAndMinuteUnlessSwitchedOff()
        {
            var next = Timezones.GetCurrentTime().Value.AddMinutes(1);
            var on = new DailySchedulable { Title = "on time", Hour = next.Hour, Minutes = next.Minute };
            var off = new OtherSchedulable { Title = "off", Hour = next.Hour, Minutes = next.Minute };
            TimerManager.AddSchedulable<DailySchedulable>(on);
            TimerManager.AddSchedulable<OtherSchedulable>(off);
            TimerManager.ToggleSchedulables<OtherSchedulable>(false);
            InProcessCore.Seconds(1);
            Assert.Equal(0, on.Triggers);
            while (Timezones.GetCurrentTime().Value < next.AddSeconds(-next.Second).AddSeconds(1))
            {
                Thread.Sleep(200);
                InProcessCore.Seconds(1);
            }
            Assert.Equal(1, on.Triggers);
            Assert.Equal(0, off.Triggers);
            TimerManager.RemoveSchedulables();
        }

        public class OtherSchedulable : DailySchedulable { }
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
                config.OverridenTimezone = TimerManager.SetOverridenTimezone();
                var expected = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kathmandu"));
                Assert.True((Timezones.GetCurrentTime().Value - expected).Duration() < TimeSpan.FromSeconds(5));

                config.ForceTimezone = "Mars/Olympus";
                var console = InProcessCore.Console(() => config.OverridenTimezone = TimerManager.SetOverridenTimezone());
                Assert.Contains("Selected timezone to force Mars/Olympus is incorrect, will use host timezone.", console);
                Assert.Equal(TimeZoneInfo.Local, config.OverridenTimezone);
            }
            finally
            {
                config.ForceTimezone = "";
                config.OverridenTimezone = TimeZoneInfo.Local;
            }
        }
    }
}
