/*
 * Loads, adjusts and saves the cleaner settings held in CleanServerDirector.Config, using
 * FileManager's read and write. When loading fails, ReloadConfig falls back to a default Config
 * and returns without saving. Otherwise it seeds two scheduled times if no settings file exists
 * yet and raises intervals that are too short. It then writes the result back, so the file gains
 * any new values.
 */
using System.IO;
using System;

using static Eco.Welbeto.Errors;
using static Eco.Welbeto.Helpers.Textual;

using Eco.EM.Framework.FileManager;

namespace Eco.Welbeto.CleanServer.Helpers;

internal class Configs
{
    internal static void ReloadConfig()
    {
        // Load file
        if (LoadConfig() is null)
        {
            CleanServerDirector.Config = new Config();

            ErrorConsoleUnableConfig(Config.configFullName);
            WriteLine("Using default configuration");
            return;
        }
        else
        {
            // LoadConfig runs a second time here, so on success the settings are read twice.
            CleanServerDirector.Config = LoadConfig();

            // Procrastination in action
            if (!File.Exists(Config.configFullNamePath))
            {
                if (CleanServerDirector.Config is not null && CleanServerDirector.Config.ScheduledTime is not null)
                {
                    CleanServerDirector.Config.ScheduledTime.Add("10:00");
                    CleanServerDirector.Config.ScheduledTime.Add("18:00");
                }
            }

            if (CleanServerDirector.Config is not null)
            {
                // An interval of 9 or less, such as 0 or 5, becomes 10; 9.5 stays unchanged
                // because the test is against 9.
                if (CleanServerDirector.Config.CleanEveryMinutes <= 9)
                {
                    CleanServerDirector.Config.CleanEveryMinutes = 10;
                }
            }
        }

        // Save, to set new values.
        SaveConfig();
    }

    internal static void SaveConfig()
    {
        try
        {
            FileManager<Config>.WriteTypeHandledToFile
                (CleanServerDirector.Config, Defaults.configsPath, Config.configFileName);
        }
        catch (Exception exception)
        {
            ErrorConsoleSavingData(Config.configFullName, exception);
        }
    }

    internal static Config LoadConfig()
    {
        try
        {
            // Any read failure is logged and yields null, which ReloadConfig treats as the signal
            // to use defaults.
            return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, Config.configFileName);
        }
        catch (Exception exception)
        {
            ErrorConsoleLoadingData(Config.configFullName, exception);
        }

        return null;
    }
}
