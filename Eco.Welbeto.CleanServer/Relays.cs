/*
 * Connects the plugin's startup stages to the cleaner. Before initialization it checks the core
 * library version and loads the settings. After initialization it registers whichever timer or
 * scheduled cleaning tasks the settings enable.
 */
using System;
using Eco.EM.Framework.Logging;
using Eco.EM.Framework.Resolvers;
using Eco.Welbeto.CleanServer.Entities;
using Eco.Welbeto.CleanServer.Helpers;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.CleanServer;

internal class Relays
{
    internal static void OnPreInit()
    {
        General.CoreCorrectVersion(new Version(1, 7, 6));
        Configs.ReloadConfig();
    }

    internal static void OnPostInit()
    {
        // The outer check skips both Assign calls when neither switch is on; each inner check
        // handles one switch, so both kinds of task can run together.
        if (CleanServerDirector.Config is not null &&
            (CleanServerDirector.Config.CleanPeriodically ||
            CleanServerDirector.Config.CleanAtScheduledTime))
        {
            if (CleanServerDirector.Config.CleanPeriodically)
            {
                Assigners.AssignCleanerTimerTask();
            }

            if (CleanServerDirector.Config.CleanAtScheduledTime)
            {
                Assigners.AssignCleanerScheduledTasks();
            }
        }
    }
}
