/*
 * Sends error messages for every module: Error goes to a player, SendRCONError to an RCON client,
 * and ErrorConsole to the console and log. The named helpers build a localized reason and send it
 * through one of these three. Join drops null, empty and whitespace parts, so optional arguments
 * that are left out add no stray spaces. ErrorFatalConsole ends the whole process.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto
{
    /// <summary>
    /// Error messages shared by every module: to the player who typed a command, to RCON and to the console.
    /// </summary>
    public static partial class Errors
    {
        /// <summary>
        /// Join("a", null, " ", "b") gives "a b".
        /// </summary>
        private static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        /// <summary>
        /// Tells the user that the command failed and why.
        /// </summary>
        public static bool Error(User user, string command, string response = null, string argumentName = null, string message = null, string errMsg2 = null, string errorDetail = null, string playerFeedback = null)
        {
            // Returns false when there is nobody to tell, so callers can see that nothing was
            // sent.
            if (user == null) return false;
            // Players see the command with a leading slash. The detail parts always appear in
            // parameter order.
            user.Player.ErrorLocStr(Textual.LocalizeFormat("Command {0} failed: {1}", "/" + command, Join(response, argumentName, message, errMsg2, errorDetail, playerFeedback)));
            return true;
        }

        /// <summary>
        /// Tells the RCON caller that the command failed and why, in plain text.
        /// </summary>
        public static bool SendRCONError(IChatClient chatClient, string command, string response = null, string argumentName = null, string message = null, string errMsg2 = null, string errorDetail = null, string playerFeedback = null)
        {
            // Returns false when there is no client.
            if (chatClient == null) return false;
            // RCON callers see the command name without a slash.
            chatClient.ErrorLocStr(Textual.LocalizeFormat("Command {0} failed: {1}", command, Join(response, argumentName, message, errMsg2, errorDetail, playerFeedback)));
            return true;
        }

        public static void ErrorSavingData(User user, string command) => Error(user, command, Textual.LocalizeStr("Unable to save the data."));

        /// <summary>
        /// A null exception leaves no message part, because Join drops it.
        /// </summary>
        public static void ErrorUnableModule(User user, string command, bool enable, string module, Exception ex)
            => Error(user, command, Textual.LocalizeFormat("Unable to {0} {1}.", enable ? "enable" : "disable", module), ex?.Message);

        public static void ErrorColorInvalid(IChatClient chatClient, string command, string color, bool underline)
        {
            // The underline flag adds the word "underline " so the text names which color was
            // wrong.
            string reason = Textual.LocalizeFormat("{0} is not a valid {1}color. Use a HEX color code or one of the 16 color names.", color, underline ? "underline " : "");
            // A caller that is not a User is treated as RCON and gets plain text; any other caller
            // is a User and gets the player error.
            if (Helpers.Player.CallerRCON(chatClient)) SendRCONError(chatClient, command, reason);
            else Error(chatClient as User, command, reason);
        }

        public static void ErrorModuleDisabled(User user, string command) => Error(user, command, Textual.LocalizeStr("This module is disabled."));

        /// <summary>
        /// With a null user the name in the message is empty.
        /// </summary>
        public static void ConsolePopUpFailed(User user) => ErrorConsole(Textual.LocalizeFormat("Unable to show a popup to {0}.", user?.Name));

        #region Console
        /// <summary>
        /// Writes the error to the console and the log.
        /// </summary>
        public static void ErrorConsole(string message, string reason = null, string exMessage = null, bool logAllLoggers = false)
        {
            Textual.WriteLine(ConsoleColor.Red, Join(message, reason, exMessage), true, Log.LogType.Error);
        }

        /// <summary>
        /// A null exception is allowed; the text then has no exception part.
        /// </summary>
        public static void ErrorConsoleLoadingData(string file, Exception ex) => ErrorConsole(Textual.LocalizeFormat("Unable to load {0}.", file), null, ex?.Message);

        public static void ErrorConsoleSavingData(string file, Exception ex) => ErrorConsole(Textual.LocalizeFormat("Unable to save {0}.", file), null, ex?.Message);

        public static void ErrorConsoleUnableConfig(string file) => ErrorConsole(Textual.LocalizeFormat("{0} contains errors. Please check the log above, correct errors and restart the server.", file));

        public static void ErrorConsoleElementNameExists(string name) => ErrorConsole(Textual.LocalizeFormat("An element named {0} already exists.", name));

        public static void ErrorConsoleElementNameNoExists(string name) => ErrorConsole(Textual.LocalizeFormat("No element named {0} exists.", name));

        public static void ErrorConsoleUnableAddTickable(string title, string exMessage) => ErrorConsole(Textual.LocalizeFormat("Unable to add timer {0}.", title), null, exMessage);

        public static void ErrorConsoleUnableAddSchedulable(string title, string exMessage) => ErrorConsole(Textual.LocalizeFormat("Unable to add scheduled task {0}.", title), null, exMessage);

        public static void ErrorConsoleCreateDirectory(string path, Exception ex) => ErrorConsole(Textual.LocalizeFormat("Unable to create directory {0}.", path), null, ex?.Message);

        /// <summary>
        /// Writes the lines to the console and the log, waits so they can be read, and stops the server.
        /// </summary>
        public static void ErrorFatalConsole(params string[] lines)
        {
            // Every line is written before the wait.
            foreach (var line in lines) Textual.WriteLine(ConsoleColor.Red, line, true, Log.LogType.Error);
            // Pauses 3 seconds so the output can be read before the process ends.
            Thread.Sleep(3000);
            // FailFast ends the process at once without running finally blocks or finalizers, so
            // anything not yet saved is lost.
            Environment.FailFast(null);
        }
        #endregion
    }
}
