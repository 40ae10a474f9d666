/*
 * Runs a server clean once a day at Hour:Minutes. TimeLeft compares the current time in the
 * configured time zone, as HH:mm:ss, with TriggerTime built from this object. Initializer and
 * Ticker do nothing, so all the work is in Triggerer.
 */
using System;
using Eco.Welbeto.CleanServer.Helpers;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto.CleanServer.Entities;

// scheduled clean: cleans every day at Hour:Minutes server time
public class ScheduledCleaner : IWelbetoSchedulable
{
    public string Title { get; set; }
    public string ModId { get; set; } = "welbetocleanserver";
    public bool IsActive { get; set; } = true;
    public bool IsInitialized { get; set; }
    public bool IsTriggering { get; set; }
    public int Hour { get; set; }
    public int Minutes { get; set; }
    public TimeSpan TimeLeft => TimersDisplay.GetTimeLeft(Timezones.GetCurrentTime().Value.ToString("HH:mm:ss"), TriggerTime);
    public string TriggerTime => TimersDisplay.FormatTriggerTime(this);

    public void Initializer()
    {
    }

    public void Ticker()
    {
    }

    public void Triggerer()
    {
        // Title becomes the prefix of the clean report.
        Automatic.Clean(Title);
    }
}
