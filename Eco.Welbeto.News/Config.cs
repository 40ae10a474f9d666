/*
 * Holds the Server News settings that are read from and written to a JSON file, along with the
 * fixed names and paths of that file and of the news text file; NewsDirector loads and saves it,
 * while Helpers and the chat commands check DisplayDelay against the constants here.
 */
using System.IO;
using Eco.EM.Framework.Groups;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.News
{
    public class Config : IGroupAuthorizable
    {
        public const int defaultDelaySeconds = 30;

        public const int maxNewsDelaySeconds = 60;

        public const string moduleName = "Server News";

        public const string configFileName = "ServerNews";

        public const string configFileType = ".json";

        public static readonly string configFullName = configFileName + configFileType;
        /// <summary>
        /// Joins the configs folder and the file name with the platform's directory separator,
        /// giving configsPath followed by the separator and ServerNews.json.
        /// </summary>
        public static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;
        // Texts
        public const string txtFileName = "NewsMessage";

        public const string txtFileType = ".txt";

        public static readonly string txtFullName = txtFileName + txtFileType;
        public static readonly string txtFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + txtFullName;
        public string Identifier => "WelbetoToolbox-ServerNews";

        public bool BlackListed { get; set; }
        public bool Permit(SimpleGroupUser user) { return true; } // stub
        public string Info1 { get; set; } = "WelbetoToolbox Light: Server News settings.";
        public string WindowTitle { get; set; } = "<color=#add8e6><i>MyServer</i>™</color> <color=yellow>Server News</color>";

        public bool ShowOnLogin { get; set; } = true;

        /// <summary>
        /// Seconds to wait after login before the news panel opens; Helpers accepts 1 to 60, or 30
        /// to 60 when the MOTD module is loaded.
        /// </summary>
        public int DisplayDelay { get; set; } = defaultDelaySeconds;
    }
}
