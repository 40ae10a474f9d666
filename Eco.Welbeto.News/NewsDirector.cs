/*
 * Plugin entry point that owns the shared Config and news text. Construction checks the core
 * module version, loads or creates the JSON settings, corrects an out-of-range delay and falls
 * back to defaults if loading failed. Initialize then loads or creates the text file and hooks up
 * the login listener. The other classes reach the settings only through the static Config,
 * NewsMessage and configSaveLock members.
 */
using System;
using System.IO;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.EM.Framework.FileManager;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using WelbetoConfig = Eco.Welbeto.News.Config; // To distinguish between Welbeto.News.Config and Eco.Config

namespace Eco.Welbeto.News
{
    public class NewsDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        /// <summary>
        /// Set only inside this class; after construction it is never null, because the constructor
        /// falls back to a new default instance and a reload keeps the old one when reading fails.
        /// </summary>
        public static Config Config { get; private set; }

        public static string NewsMessage { get; set; }

        /// <summary>
        /// The chat commands and the startup delay check hold this lock around each change-and-save
        /// of Config.
        /// </summary>
        public static object configSaveLock = new object();

        public NewsDirector()
        {
            Helpers.CoreCorrectVersion(new Version(1, 0, 3));

            // load config(s)
            LoadGenerateConfigs();

            // Must follow loading, since it reads and may rewrite Config.DisplayDelay.
            Relays.CheckConfigDisplayDelay();

            // a config file that can't be read is kept; the defaults serve until it is mended and reloaded
            if (Config != null) SaveConfig();
            Config ??= new Config();
        }

        public string GetStatus()
        {
            return "Loaded.";
        }

        public string GetCategory()
        {
            return "Admin Tools";
        }

        public override string ToString()
        {
            return "WelbetoToolbox Server News";
        }

        #region Eco API interface methods
        public void Initialize(TimedTask timer)
        {
            CreateLoadTextuals();
            Relays.RegisterNewsListener();
        }
        #endregion Eco API interface methods

        #region Config methods
        public static string LoadTxt()
        {
            try
            {
                return File.ReadAllText(WelbetoConfig.txtFullNamePath);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleLoadingData(WelbetoConfig.txtFullName, ex);
                // The notice becomes the news text itself, so players see it in place of the news.
                return "Unable to load {0} message from the txt file.".LocalizeFormat(WelbetoConfig.moduleName);
            }
        }

        public static Config LoadConfig()
        {
            try
            {
                return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, WelbetoConfig.configFileName);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleLoadingData(WelbetoConfig.configFullName, ex);
                return null;
            }
        }

        public static void SaveConfig()
        {
            try
            {
                FileManager<Config>.WriteTypeHandledToFile(Config, Defaults.configsPath, WelbetoConfig.configFileName);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleSavingData(WelbetoConfig.configFullName, ex);
            }
        }

        public static void ReloadConfig()
        {
            // A failed read returns null, so the previous settings stay in use and the config is
            // not lost.
            NewsDirector.Config = LoadConfig() ?? Config;
            NewsMessage = LoadTxt();
        }
        #endregion Config methods

        #region Generator methods
        private static void LoadGenerateConfigs()
        {
            Config = LoadConfig();

            // if json config file doesn't exist yet, create one with default config values.
            if (!File.Exists(WelbetoConfig.configFullNamePath))
                SaveConfig();
        }

        private static void CreateLoadTextuals()
        {
            // if txt file doesn't exist yet, create one with default news message.
            if (!File.Exists(WelbetoConfig.txtFullNamePath))
            {
                Textual.WriteLine(WelbetoConfig.txtFullName + " not found, creating the default one.".LocalizeStr(), true);
                SaveDefaultTxt();
                // Uses the built-in default directly, so players still get news even if writing
                // the file just failed.
                NewsMessage = Properties.Resources.NewsMessage;
            }
            else
            {
                NewsMessage = LoadTxt();
            }
            
        }

        private static void SaveDefaultTxt()
        {
            try
            {
                File.WriteAllText(WelbetoConfig.txtFullNamePath, Properties.Resources.NewsMessage);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleSavingData(WelbetoConfig.txtFullName, ex);
            }
        }
        #endregion Generator methods
    }
}
