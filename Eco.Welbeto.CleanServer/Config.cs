/*
 * Holds the Server Cleaner settings that Configs reads from and writes to a JSON file under the
 * configs folder. Assigners and Relays read these settings to decide whether cleaning tasks are
 * scheduled, and when. It also identifies the module for group-based authorization.
 */
using Eco.EM.Framework.Groups;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using System.Collections.Generic;
using System.IO;

namespace Eco.Welbeto.CleanServer;

public class Config : IGroupAuthorizable
{
    public const string moduleName = "Server Cleaner";
    public const string configFileName = "ServerCleaner";
    public const string configFileType = ".json";

    public static readonly string configFullName = configFileName + configFileType;
    /// <summary>
    /// Full path of the settings file: the configs folder joined by the platform separator to
    /// ServerCleaner.json.
    /// </summary>
    public static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;

    internal static readonly object saveLock = new object();

    /// <summary>
    /// Switches without initializers start false, so a fresh default config neither cleans on a
    /// timer nor at scheduled times until one is enabled.
    /// </summary>
    public bool CleanPeriodically { get; set; }
    public bool CleanAtScheduledTime { get; set; }
    public bool CleanStumps { get; set; }
    public bool CleanTailingsNotContained { get; set; }
    public bool CleanTailingsInStorages { get; set; }
    public bool CleanWetTailingsNotContained { get; set; }
    public bool CleanWetTailingsInStorages { get; set; }
    public string Identifier => "WelbetoToolbox-ServerCleaner";
    public bool BlackListed { get; set; }

    /// <summary>
    /// Grants access to every user regardless of group.
    /// </summary>
    public bool Permit(SimpleGroupUser user)
    {
        return true;
    }

    public string Info1 { get; set; } =
            "WelbetoToolbox Light: Server Cleaner Settings.";

    public string Info2 { get; set; } =
            "------------------------------------------";

    /// <summary>
    /// Interval for the periodic cleaner; 1440 minutes is one day. Configs raises any value of 9 or
    /// less to 10 on reload.
    /// </summary>
    public float CleanEveryMinutes { get; set; } = 1440;

    /// <summary>
    /// Entries are expected as five-character HH:mm strings such as "10:00"; Assigners skips
    /// malformed ones.
    /// </summary>
    public HashSet<string> ScheduledTime { get; set; } = new();

    public bool CleanMiningRubble { get; set; } = true;
    public bool CleanTreeDebris { get; set; } = true;
    public bool CleanFallenTrees { get; set; } = true;
    public bool ReportInConsole { get; set; } = true;
    public bool ReportInLog { get; set; } = true;
}
