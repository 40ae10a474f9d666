/*
 * Holds localized RCON reply texts. The server time line is rebuilt on each read, giving for
 * example "It is now 14:05 server time."
 */
using System;

using static Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.CleanServer;

internal class RconConstants
{
    internal static string settingChanged = LocalizeStr("Setting had been changed.");
    internal static string moduleOff = LocalizeStr("Module is not enabled.");
    internal static string nowServerTime => LocalizeFormat("It is now {0} server time.", DateTime.Now.ToString("HH:mm"));
}
