using System;
using System.IO;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.EM.Framework.FileManager;
using Eco.Gameplay.Auth;
using Eco.Gameplay.Players;
using Eco.Shared.IoC;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.Rules
{
    /// <summary>
    /// The constructor reads the config and writes it when no file exists. Initialize later loads
    /// the texts and acceptances, hooks logins and installs the auth provider.
    /// </summary>
    public class RulesDirector : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        public static Config RulesConfig { get; set; }

        public static object configSaveLock => Config.configSaveLock;

        public static string RulesText { get; set; }
        public static string ConfirmMessage { get; set; }
        public static string RulesDeny { get; set; }
        public static string RulesNotification { get; set; }

        public static Entities.AcceptanceStorage UsersAccepted { get; set; }

        public RulesDirector()
        {
            General.CoreCorrectVersion(new Version(1, 10, 0));

            // This runs in the constructor, before Initialize reads the confirm text, so the
            // rewritten file is the one that gets loaded.
            Patches.PatchConfirmMessage();

            // load config; if json config file doesn't exist yet, create one with default config values.
            RulesConfig = LoadConfig();
            // The file is saved only when missing, so an existing file is never overwritten at
            // start-up.
            if (!File.Exists(Config.configFullNamePath))
                SaveConfig();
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
            return "WelbetoToolbox Server Rules";
        }

        #region Eco API interface methods
        public void Initialize(TimedTask timer)
        {
            // Each resource sets only the property its Id names, so the order of the list does not
            // matter.
            Config.textualResourcesList.ForEach(x => LoadAssignTextuals(x));
            UsersAccepted = LoadAcceptanceStorage();

            try
            {
                // RulesEnabled is read at each login, not when the hook is added, so a change to
                // RulesConfig applies to later logins. The prompt's task is not awaited.
                UserManager.OnUserLoggedIn.Add(user => { if (RulesConfig.RulesEnabled) _ = Helpers.ShowPrompt(user); });
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleUnableChatListener(ex);
            }

            ServiceHolder<IAuthManager>.Obj = new AuthProvider();
        }
        #endregion Eco API interface methods

        #region Config methods
        public static Config LoadConfig()
        {
            try
            {
                return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, Config.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(Config.configFullName, ex);
                // On a read error, a config already in memory is kept. Defaults are used only when
                // none is loaded yet, as on the first call from the constructor.
                return RulesConfig ?? new Config();
            }
        }

        public static void SaveConfig()
        {
            try
            {
                // Errors are logged and not rethrown, so a caller cannot tell that the save
                // failed.
                FileManager<Config>.WriteTypeHandledToFile(RulesConfig, Defaults.configsPath, Config.configFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleSavingData(Config.configFullName, ex);
            }
        }

        /// <summary>
        /// Reads the text file (created from its default when missing) and assigns it to the text its Id names.
        /// </summary>
        public static void LoadAssignTextuals(Entities.TextualResource textual)
        {
            string fileName = Path.GetFileName(textual.NameFullPath);
            // The embedded default is the fallback. If creating or reading the file throws, this
            // text is still assigned.
            string text = textual.Resource;
            try
            {
                if (!File.Exists(textual.NameFullPath))
                {
                    Textual.WriteLine(fileName + " not found, creating the default one.".LocalizeStr(), true);
                    File.WriteAllText(textual.NameFullPath, textual.Resource);
                }
                // After creation the text is read back from disk, so what is assigned always
                // matches the file when no error occurs.
                text = File.ReadAllText(textual.NameFullPath);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(fileName, ex);
            }

            // An Id with no case leaves every text unchanged.
            switch (textual.Id)
            {
                case Entities.TextualType.rules: RulesText = text; break;
                case Entities.TextualType.confirm: ConfirmMessage = text; break;
                case Entities.TextualType.deny: RulesDeny = text; break;
                case Entities.TextualType.notification: RulesNotification = text; break;
            }
        }

        private static Entities.AcceptanceStorage LoadAcceptanceStorage()
        {
            try
            {
                // The Internal subfolder is created first, since it is nested under the configs
                // folder and may not exist yet.
                Directory.CreateDirectory(Config.configAcceptancesPath);
                return FileManager<Entities.AcceptanceStorage>.ReadTypeHandledFromFile(Config.configAcceptancesPath, Config.configAcceptancesFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleLoadingData(Config.configAcceptancesFullName, ex);
                // On failure the acceptances start empty. Committing this storage writes it to the
                // same path as the unreadable file.
                return new Entities.AcceptanceStorage();
            }
        }

        public static void CommitAcceptanceStorage(Entities.AcceptanceStorage storage)
        {
            try
            {
                // Errors are logged and swallowed, so acceptances added since the last good write
                // are lost from disk without the caller knowing.
                FileManager<Entities.AcceptanceStorage>.WriteTypeHandledToFile(storage, Config.configAcceptancesPath, Config.configAcceptancesFileName);
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.ErrorConsoleSavingData(Config.configAcceptancesFullName, ex);
            }
        }
        #endregion Config methods
    }
}
