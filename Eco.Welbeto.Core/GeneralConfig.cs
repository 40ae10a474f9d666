using Newtonsoft.Json;

namespace Eco.Welbeto
{
    /// <summary>
    /// Settings of the Core, kept in WelbetoCore.json.
    /// </summary>
    public class GeneralConfig
    {
        /// <summary>
        /// File name without extension.
        /// </summary>
        public const string configFileName = "WelbetoCore";

        public string Info1 { get; set; } = "WelbetoToolbox Core: general settings.";
        /// <summary>Time zone id (Windows or IANA) the timers use instead of the host's; empty for the host's.</summary>
        public string ForceTimezone { get; set; } = "";
        public string ServerTag { get; set; } = "";
        /// <summary>Prefix of command feedback in chat; null for the WelbetoToolbox tag.</summary>
        public string CommandFeedbackString { get; set; }
        public string ServerIconId { get; set; } = "WelbetoToolbox";

        /// <summary>
        /// Not written to the JSON file. It holds the host's zone until something sets it.
        /// </summary>
        [JsonIgnore]
        public TimeZoneInfo OverriddenTimezone { get; set; } = TimeZoneInfo.Local;
    }
}
