/*
 * Registers a server plugin that reports a fixed status and admin category, and hands both
 * initialization callbacks to the matching Relays methods.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto.CleanServer
{
    internal class CleanServerDirector : IServerPlugin, IModKitPlugin, IWelbetoPreInit, IWelbetoPostInit
    {
        /// <summary>
        /// Static, so one value is shared by all code that reads it; only code in this assembly can
        /// assign it.
        /// </summary>
        public static Config Config
        {
            get;
            internal set;
        }

        public string GetStatus() => "Loaded.";

        public string GetCategory() => "Admin Tools";

        public override string ToString() => "WelbetoToolbox Clean Server";

        public void OnPreInit()
        {
            Relays.OnPreInit();
        }

        public void OnPostInit()
        {
            Relays.OnPostInit();
        }
    }
}
