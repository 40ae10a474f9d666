namespace Eco.Welbeto.Interfaces
{
    /// <summary>
    /// A timer that counts down once a second and triggers when its time has run out.
    /// </summary>
    public interface IWelbetoTickable
    {
        string Title { get; set; }
        string ModId { get; set; }
        /// <summary>
        /// Only active, initialized tickables are ticked or can trigger.
        /// </summary>
        bool IsActive { get; set; }
        bool IsInitialized { get; set; }
        /// <summary>Time left in milliseconds.</summary>
        float TimeLeft { get; set; }
        void Initializer();
        void Ticker();
        void Triggerer();
    }
}
