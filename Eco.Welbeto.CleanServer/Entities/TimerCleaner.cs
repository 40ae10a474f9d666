/*
 * Repeats a server clean on a countdown. Initializer sets the countdown from TimerMinutes, and
 * Triggerer cleans and then sets it again.
 */
using Eco.Welbeto.CleanServer.Helpers;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto.CleanServer.Entities;

// periodic clean: counts down its minutes, cleans, starts over
public class TimerCleaner : IWelbetoTickable
{
    public string Title { get; set; } = "Server Cleaner Timer Task";
    public string ModId { get; set; } = "welbetocleanserver";
    public bool IsActive { get; set; } = true;
    public bool IsInitialized { get; set; }
    public float TimeLeft { get; set; }
    public float TimerMinutes { get; set; }

    public void Initializer()
    {
        // Counts in milliseconds, so 5 minutes gives 300000.
        TimeLeft = TimerMinutes * 60000f;
    }

    public void Ticker()
    {
    }

    public void Triggerer()
    {
        Automatic.Clean(Title);
        // Restarts the countdown for the next round. Without this call TimeLeft keeps its spent
        // value.
        Initializer();
    }
}
