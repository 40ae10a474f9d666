/*
 * Renames old property names in an existing config file before it is loaded. If the file exists
 * and its text contains ShowInTooltip, SizeInTooltip or Visible in any letter case, those names
 * become ShowInUserTooltip, SizeInUserTooltip and ShowInChat, and the file is rewritten. A read or
 * write failure prints a console message and the method ends; the text of that message says
 * default values will be used.
 */
using Eco.Welbeto.ChatTags.Helpers;

using Textual = Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.ChatTags
{
    class Patches
    {
        internal static void PatchTooltipProperties()
        {
            var modVersion = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(x => x.FullName.StartsWith(Config.moduleFullName))
                .GetName().Version;

            // to account for changed property names for config file
            var configFileName = Config.configFileName + Config.configFileType;
            var configFullPath = Path.Combine(Defaults.configsPath, configFileName);
            var oldShowInTooltip = "ShowInTooltip"; var oldSizeInTooltip = "SizeInTooltip"; var oldVisible = "Visible";
            var tooltipVariables = new List<string>() { oldShowInTooltip, oldSizeInTooltip, oldVisible };
            
            if(!File.Exists(configFullPath)) return;
            try
            {
                var configFile = File.ReadAllText(configFullPath);
                // Matching is by substring over the whole file text, not by JSON key, and ignores
                // letter case.
                var isOldVersion = tooltipVariables.Any(s => configFile.Contains(s, StringComparison.OrdinalIgnoreCase));
                if(!isOldVersion) return;

                // Each rename ignores letter case and applies to every occurrence in the text.
                configFile = configFile.Replace(oldShowInTooltip, "ShowInUserTooltip", StringComparison.OrdinalIgnoreCase);
                configFile = configFile.Replace(oldSizeInTooltip, "SizeInUserTooltip", StringComparison.OrdinalIgnoreCase);
                configFile = configFile.Replace(oldVisible, "ShowInChat", StringComparison.OrdinalIgnoreCase);
                
                Textual.WriteLine("Updated " + configFullPath + " with new property names.");

                // Writes only after all three replacements, so the file gets the fully renamed
                // text in one write.
                File.WriteAllText(configFullPath, configFile);
            }            
            catch (Exception ex)
            {
                var consoleMessage = Textual.LocalizeFormat("There was an error updating config file: {0}, default values will be used.", 
                                                                configFullPath);
                var errorMessage = Textual.LocalizeFormat("Eror was: {0}", ex.Message);
                Console.WriteLine(consoleMessage);
                Console.WriteLine(errorMessage);
            }
        }
    }
}
