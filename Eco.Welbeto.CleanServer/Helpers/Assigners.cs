/*
 * Builds the cleaner's timer task and clock-time tasks from CleanServerDirector.Config and
 * registers them with TimerManager. Each Assign method first clears tasks of its own kind, so
 * calling it again after a config change replaces them rather than adding more. It then returns
 * early if the matching switch is off. Each scheduled time passes a length-and-colon check and
 * then an exact HH:mm:ss parse before MakeScheduledCleanerTask turns it into an hour and minute.
 */
using Eco.Welbeto.CleanServer.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using System;
using System.Globalization;
using System.Linq;

using static Eco.Welbeto.Errors;
using static Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.CleanServer.Helpers;

internal class Assigners
{
    // add tasks if enough of the config items are completed
    internal static void AssignCleanerScheduledTasks()
    {
        // Clearing happens before the switch check, so turning CleanAtScheduledTime off and
        // reassigning also removes tasks registered earlier.
        ClearCleanerScheduledTasks();

        if (!CleanServerDirector.Config.CleanAtScheduledTime)
        {
            return;
        }

        WriteLine(LocalizeStr("Assigning Server Scheduled Cleaner Tasks"));

        if (CleanServerDirector.Config is not null && CleanServerDirector.Config.ScheduledTime is not null && CleanServerDirector.Config.ScheduledTime.Any())
        {
            // Most likely foreach will be OK since this is not a performance-critical scenario.
            foreach (var time in CleanServerDirector.Config.ScheduledTime)
            {
                // Force failure for big strings. This also cheks for whitespace and such
                if (time is not null && time.Length.Equals(5) && time.Contains(':'))
                {
                    // NOP - all good, continue.
                }
                else
                {
                    ErrorConsole(LocalizeFormat("Trigger time {0} is not formatted properly, skipping!", time));
                    continue;
                }

                // Appending ":00" lets the exact HH:mm:ss pattern validate hour and minute.
                // "18:30" parses, while "25:00" or "ab:cd" pass the length check but fail here.
                if (!DateTime.TryParseExact(time + ":00", "HH:mm:ss", null, DateTimeStyles.None, out _))
                {
                    ErrorConsole(LocalizeFormat("Cannot parse {0} trigger time into DateTime, skipping!", time));
                    continue;
                }

                // Only the hour and minute of this DateTime are used later; its date part plays no
                // role.
                var parsedTime = DateTime.ParseExact(time + ":00", "HH:mm:ss", null, DateTimeStyles.None);

                try
                {
                    TimerManager.AddOrUpdateSchedulable<ScheduledCleaner>(MakeScheduledCleanerTask(parsedTime));
                }
                catch (Exception ex)
                {
                    ErrorConsole(LocalizeStr("Unable to add Cleaner Scheduled task"), null, ex.Message);
                    // A failed registration ends the whole loop, so times later in the set are not
                    // added.
                    return;
                }
            }
        }
    }

    // wipe old tasks
    internal static void ClearCleanerScheduledTasks()
    {
        try
        {
            TimerManager.RemoveSchedulables<ScheduledCleaner>();
            WriteLine(LocalizeStr("Cleared Server Scheduled Cleaner Tasks"));
        }
        catch (Exception ex)
        {
            // Failures are only logged, so the Assign method that called this still goes on to
            // register new tasks.
            Errors.ErrorConsoleUnableClear("Cleaner Scheduled Tasks", ex.Message);
        }
    }

    // wipe old timertask
    internal static void ClearCleanerTimerTasks()
    {
        try
        {
            TimerManager.RemoveTickables<TimerCleaner>();
            WriteLine(LocalizeStr("Cleared Server Timer Cleaner Tasks"));
        }
        catch (Exception ex)
        {
            Errors.ErrorConsoleUnableClear("Cleaner Timer Tasks", ex.Message);
        }
    }

    // assign timered task
    internal static void AssignCleanerTimerTask()
    {
        ClearCleanerTimerTasks();

        // Unlike the scheduled path, a missing config is reported here rather than silently
        // skipped.
        if (CleanServerDirector.Config is null)
        {
            ErrorConsole(LocalizeStr("Unable to read CleanEveryMinutes value"));
            return;
        }

        if (!CleanServerDirector.Config.CleanPeriodically)
        {
            return;
        }

        WriteLine(LocalizeStr("Assigning Server Timer Cleaner Tasks"));

        // The interval is passed on as configured; Configs.ReloadConfig raises values of 9 or less
        // to 10 before this runs at startup.
        TimerManager.AddOrUpdateTickable<TimerCleaner>(new TimerCleaner
        {
            TimerMinutes = CleanServerDirector.Config.CleanEveryMinutes
        });
    }

    // make tasks
    private static ScheduledCleaner MakeScheduledCleanerTask(DateTime parsedTime)
    {
        // For a parsed 18:00 this yields Hour 18, Minutes 0 and the title "Server Scheduled
        // Cleaner Task (18:00)".
        return new ScheduledCleaner
        {
            Title = $"Server Scheduled Cleaner Task ({parsedTime:HH:mm})",
            Hour = parsedTime.Hour,
            Minutes = parsedTime.Minute,
        };
    }
}
