using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.CleanServer;

internal class Errors
{
    internal static void ErrorConsoleUnableClear(string type, string exception)
    {
        Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Unable to clear {0}", type), null, exception);
    }
}
