/*
 * Static checks shared by the startup code, the login handler and the chat commands: whether a
 * configured news delay lies in the allowed range, whether the MOTD module is loaded, and whether
 * the core module is new enough to run at all.
 */
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using static Eco.Welbeto.News.Config;

namespace Eco.Welbeto.News
{
    public class Helpers
    {
        /// <summary>
        /// Returns false for a null config; otherwise the lower bound depends on MOTD, so a delay
        /// of 20 passes alone but fails beside MOTD, where 30 is the minimum, and anything above 60
        /// always fails.
        /// </summary>
        public static bool NewsDisplayDelayCorrect(Config config)
        {
            if (config != null)
            {
                bool hasWelbetoMotd = false;
                if (HasWelbetoMotd())
                    hasWelbetoMotd = true;

                if (!hasWelbetoMotd)
                {
                    if (config.DisplayDelay > 0 && config.DisplayDelay <= maxNewsDelaySeconds)
                        return true;
                }
                else
                {
                    if (config.DisplayDelay >= defaultDelaySeconds && config.DisplayDelay <= maxNewsDelaySeconds)
                        return true;
                }
            }
            return false;
        }

        public static bool HasWelbetoMotd()
        {
            return General.GetWelbetoModules().Any(m => m.ModuleFullName.Contains("Eco.Welbeto.Motd", StringComparison.OrdinalIgnoreCase));
        }

        public static void CoreCorrectVersion(Version requiredVersion)
        {
            // The trailing comma in the prefix matches only the assembly whose simple name is
            // exactly Eco.Welbeto.Core; if none is loaded the method returns without failing.
            var welbetoCore = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName.StartsWith("Eco.Welbeto.Core,"));
            if (welbetoCore != null)
            {
                Version version = welbetoCore.GetName().Version;
                if (version >= requiredVersion)
                    return;

                WelbetoToolbox.logger.Error("This module requires welbeto-core version: " + requiredVersion.ToString() + ". Update welbeto-core module and restart your server.");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine();
                Console.WriteLine($"[WelbetoToolbox]: FATAL ERROR! Module requires welbeto-core version: {requiredVersion.ToString()}! Update WelbetoToolbox core module to required version and restart your server.");
                // The pause keeps the red console message readable before FailFast ends the
                // process; with 1.0.3 required, a loaded 1.0.2 stops here while 1.1.0 returns
                // above.
                Thread.Sleep(3000);
                Console.ResetColor();
                Environment.FailFast(null);
            }
        }
    }
}
