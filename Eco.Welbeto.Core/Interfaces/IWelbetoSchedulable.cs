namespace Eco.Welbeto.Interfaces
{
    /// <summary>
    /// A task that triggers every day at its hour and minute, server time.
    /// </summary>
    public interface IWelbetoSchedulable
    {
        string Title { get; set; }
        string ModId { get; set; }
        bool IsActive { get; set; }
        bool IsInitialized { get; set; }
        /// <summary>
        /// While true, ticking is skipped.
        /// </summary>
        bool IsTriggering { get; set; }
        /// <summary>
        /// Compared to the clock's Hour and Minute, so values outside 0–23 and 0–59 never trigger.
        /// </summary>
        int Hour { get; set; }
        int Minutes { get; set; }
        /// <summary>Time left until it triggers.</summary>
        TimeSpan TimeLeft { get; }
        /// <summary>Trigger time as "HH:mm:ss".</summary>
        string TriggerTime { get; }
        void Initializer();
        void Ticker();
        void Triggerer();
    }
}
