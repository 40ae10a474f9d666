/*
 * Reports a failure to attach the Server Rules chat listener as a console error carrying the
 * exception message.
 */
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.Rules
{
    internal class Errors
    {
        public static void ErrorConsoleUnableChatListener(System.Exception ex)
        {
            Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Unable to add {0} listener.", Config.moduleName), null, ex.Message);
        }
    }
}
