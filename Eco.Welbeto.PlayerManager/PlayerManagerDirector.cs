using System;
using System.IO;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Shared.Localization;
using Eco.EM.Framework.FileManager;
using Eco.Welbeto.Interfaces;
using Eco.Welbeto.Helpers;
using JetBrains.Annotations;
using Eco.Welbeto.PlayerManager.Helpers;

namespace Eco.Welbeto.PlayerManager
{

    [UsedImplicitly]
    internal class PlayerManagerDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin, IWelbetoPreInit
    {

        public static Config Config { get; internal set; }
        public static readonly object configSaveLock = new object();
        internal static readonly object tasteLock = new object();

        /// <summary>
        /// Loads the config file, adds the default viewing group when no config file exists yet,
        /// saves the config and checks the core version.
        /// </summary>
        public void OnPreInit()
        {
            Config = LoadConfig();

            // This check runs before the save below, so it tells whether a config file existed
            // before this start. The Admin group is added only when it did not.
            if(!File.Exists(Config.configFullNamePath))
            {
                Config.ShowTooltipInfoToGroups.Add("Admin");
            }
            // The save runs on every start, not only the first one.
            if (Config != null) SaveConfig();

            General.CoreCorrectVersion(new Version(1,10,0));
        }

        /// <summary>
        /// Returns the category of this module.
        /// </summary>
        /// <returns></returns>
        public string GetCategory() => "Admin Tools";
        /// <summary>
        /// Returns the loaded status.
        /// </summary>
        /// <returns></returns>
        public string GetStatus() =>"Loaded.";

        /// <summary>
        /// Returns the Module Name.
        /// </summary>
        /// <returns></returns>
        public override string ToString() => "WelbetoToolbox Player Manager";

        public void Initialize(TimedTask timer)
        {
            Relays.OnInit();
            Relays.TooltipEventsSubscriptions();
        }
        /// <summary>
        /// Loads configuration or returns null.
        /// </summary>
        /// <returns>Returns the configuaration or null.</returns>
        public static Config LoadConfig()
        {
            try
            {
                return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, Config.configFileName);
            }
            catch(Exception exc)
            {
                Welbeto.Errors.ErrorConsoleLoadingData(Config.configFullName,exc);
                // Load errors are logged here and not rethrown. Callers receive null instead of an
                // exception and must check for it before use.
                return null;
            }
        }

        /// <summary>
        /// Saves configuration.
        /// </summary>
        public static void SaveConfig()
        {
            try
            {
                FileManager<Config>.WriteTypeHandledToFile(Config, Defaults.configsPath, Config.configFileName);
            }
            catch(Exception exc)
            {
                // Save errors are only logged and not rethrown, so the caller carries on with the
                // in-memory config.
                Welbeto.Errors.ErrorConsoleSavingData(Config.configFullName, exc);
            }
        }
    }
}
