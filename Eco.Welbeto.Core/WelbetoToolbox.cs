/*
 * Starts the toolbox core when the server initializes it. It reads the general settings, falling
 * back to defaults, and fills the module list. It then sets up the timer manager and its enable
 * lists, runs the pre-init hooks at once and the post-init hooks once the plug-in manager reports
 * it is initialized. Last, it starts a one-second beat that runs the tickable timers, then the
 * schedulable ones. GeneralConfig is shared static state that SaveConfig writes back.
 */
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.EM.Framework.FileManager;
using Eco.Shared.IoC;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using NLog;

namespace Eco.Welbeto
{
    /// <summary>
    /// The Core plug-in: loads the general settings, lists the modules, runs their pre- and post-init
    /// and drives the timers once a second.
    /// </summary>
    public class WelbetoToolbox : IModKitPlugin, IServerPlugin, IInitializablePlugin
    {
        public static readonly Logger logger = LogManager.GetLogger("WelbetoToolbox");

        public static GeneralConfig GeneralConfig { get; internal set; }

        /// <summary>
        /// Starts empty, so a read before Initialize sees no modules rather than null.
        /// </summary>
        public static IEnumerable<WelbetoModule> LoadedWelbetoModules { get; private set; } = new List<WelbetoModule>();

        private static ITimer timersBeat;

        public string GetStatus() => "Loaded.";

        public string GetCategory() => "Admin Tools";

        public override string ToString() => "WelbetoToolbox Core";

        public void Initialize(TimedTask timer)
        {
            Textual.WriteLine(Textual.LocalizeFormat("Starting WelbetoToolbox Core {0}.", typeof(WelbetoToolbox).Assembly.GetName().Version.ToString()));
            var config = LoadConfig();
            // LoadConfig gives null on a failed read, so defaults are used; the timezone is then
            // set on whichever config is kept.
            GeneralConfig = config ?? new GeneralConfig();
            GeneralConfig.OverriddenTimezone = TimerManager.SetOverriddenTimezone();
            // Written back only when a file was read, so defaults after a failed read don't
            // overwrite it.
            if (config != null) SaveConfig();

            LoadedWelbetoModules = General.GetWelbetoModules() ?? new List<WelbetoModule>();
            foreach (var module in LoadedWelbetoModules)
                Textual.WriteLine(Textual.LocalizeFormat("Loaded module {0} {1}.", module.ModuleFullName, module.DetailedVersion));

            TimerManager.Obj = new TimerManager();
            Helpers.Timers.PopulateTimedTypesEnableLists();

            // Pre-init hooks run right away, inside this method; post-init hooks wait for the
            // Initialized event.
            foreach (var plugin in PluginManager.Plugins.OfType<IWelbetoPreInit>()) plugin.OnPreInit();
            PluginManager.Initialized += () =>
            {
                foreach (var plugin in PluginManager.Plugins.OfType<IWelbetoPostInit>()) plugin.OnPostInit();
            };

            // The static field keeps the timer referenced; the first beat comes after one second,
            // then each second, on the registered TimeProvider or else the system clock.
            timersBeat = (ServiceHolder<TimeProvider>.Obj ?? TimeProvider.System).CreateTimer(_ => TimersRoutine(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private static void TimersRoutine()
        {
            // A throw from the tickables skips the schedulables for that beat and is logged by its
            // message only.
            try
            {
                Timers.Tickables.TickablesRoutine();
                Timers.Schedulables.SchedulablesRoutine();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole(Textual.LocalizeStr("Timers routine failed."), null, ex.Message);
            }
        }

        private static GeneralConfig LoadConfig()
        {
            try
            {
                return FileManager<GeneralConfig>.ReadTypeHandledFromFile(Defaults.configsPath, GeneralConfig.configFileName);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleLoadingData(GeneralConfig.configFileName + ".json", ex);
                return null;
            }
        }

        internal static void SaveConfig()
        {
            try
            {
                FileManager<GeneralConfig>.WriteTypeHandledToFile(GeneralConfig, Defaults.configsPath, GeneralConfig.configFileName);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleSavingData(GeneralConfig.configFileName + ".json", ex);
            }
        }
    }
}
