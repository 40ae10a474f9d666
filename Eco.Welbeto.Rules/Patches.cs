/*
 * Rewrites the confirmation message file in the configs folder, replacing every case-insensitive
 * occurrence of "welbeto-Rules" with "rules-Show". A missing file, or one without that text, is
 * left untouched. A read or write failure is printed to the console and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.Rules
{
    internal class Patches
    {
        internal static void PatchConfirmMessage()
        {
            var configDir = Defaults.configsPath;
            var configPath = Path.Combine(configDir, $"{Config.txtConfirmFileName}{Config.txtConfirmFileType}");
            var toRemove = new List<string> { "welbeto-Rules" };

            if (!File.Exists(configPath))
            {
                return;
            }

            try
            {
                string configFile = File.ReadAllText(configPath);
                // A file without the text is neither rewritten nor logged.
                if (!toRemove.Any(s => configFile.Contains(s, StringComparison.OrdinalIgnoreCase)))
                {
                    return;
                }
                configFile = configFile.Replace("welbeto-Rules", "rules-Show", StringComparison.OrdinalIgnoreCase);
                // The log line is printed before the write, so it appears even if the write then
                // fails.
                Textual.WriteLine("Fixed " + configPath + " with proper command name.");
                File.WriteAllText(configPath, configFile);
            }
            catch (Exception ex)
            {
                string errorMsg = Textual.LocalizeFormat("There was an error updating config file: {0}, default values will be used.", configPath);
                string reasonMsg = Textual.LocalizeFormat("Eror was: {0}", ex.Message);
                Console.WriteLine(errorMsg);
                Console.WriteLine(reasonMsg);
                return;
            }
        }
    }
}
