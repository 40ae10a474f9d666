/*
 * Routes the cleaner module's error reports to the shared Welbeto error helpers. It adds one
 * wrapper that logs a localized "Unable to clear" console message for a named kind of task.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.CleanServer;

internal class Errors
{
    /// <summary>
    /// The type text fills the template's placeholder, so "Cleaner Scheduled Tasks" gives "Unable
    /// to clear Cleaner Scheduled Tasks", and the exception text is passed along as detail.
    /// </summary>
    internal static void ErrorConsoleUnableClear(string type, string exception)
    {
        Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Unable to clear {0}", type), null, exception);
    }

    // this class hides the Core's Errors in this namespace: pass the Core's members on
    internal static void Error(User user, string command, string response = null, string errorDetail = null) => Eco.Welbeto.Errors.Error(user, command, response, errorDetail: errorDetail);
    internal static void SendRCONError(IChatClient chatClient, string command, string response) => Eco.Welbeto.Errors.SendRCONError(chatClient, command, response);
    internal static void ErrorModuleDisabled(User user, string command) => Eco.Welbeto.Errors.ErrorModuleDisabled(user, command);
}
