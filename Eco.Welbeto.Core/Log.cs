/*
 * Sends text to WelbetoToolbox.logger. The string parts are combined and localized by the Textual
 * helpers, prefixed with a fixed header, and routed to the logger method that matches the chosen
 * level.
 */
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto
{
    public class Log
    {
        private const string logHeader = "[WelbetoToolbox] ";

        public static void LogMe(params string[] strings)
        {
            LogTypeSelect(Textual.LocalizeFromArray(strings), LogType.Info);
        }

        public static void LogMe(LogType logType = LogType.Info, params string[] strings)
        {
            LogTypeSelect(Textual.LocalizeFromArray(strings), logType);
        }

        /// <summary>
        /// The message is passed through LocalizeStr here so that direct callers of this method get
        /// the same handling as LogMe callers.
        /// </summary>
        public static void LogTypeSelect(string message, LogType logType)
        {
            message = logHeader + Textual.LocalizeStr(message);
            // Each level is tested on its own, so a LogType value not listed below logs nothing.
            if (logType == LogType.Info)
            {
                WelbetoToolbox.logger.Info(message);
            }

            if (logType == LogType.Error)
            {
                WelbetoToolbox.logger.Error(message);
            }

            if (logType == LogType.Warn)
            {
                WelbetoToolbox.logger.Warn(message);
            }

            if (logType == LogType.Debug)
            {
                WelbetoToolbox.logger.Debug(message);
            }
        }

        public enum LogType
        {
            Info,
            Error,
            Debug,
            Warn,
        }
    }
}
