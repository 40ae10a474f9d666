using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Eco.Shared.Localization;
using Eco.Shared.Utils;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Localization helpers and the toolbox's console output. Every write takes
    /// Locks.threadConsoleWriterLocker, so one message's header, colour changes and text come out
    /// together even when several threads write at once. Keep any new Console call inside that
    /// lock.
    /// </summary>
    public class Textual
    {
        /// <summary>
        /// Returns localized message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>Localized string.</returns>
        public static LocString Localize(string message)
        {
            // Returns a LocString for APIs that take one; LocalizeStr gives plain text instead.
            return Localizer.DoStr(message);
        }

        /// <summary>
        /// Parameters: message (array of strings). Returns a concatenated string with localized messages.
        /// </summary>
        /// <param name="array">Array of strings.</param>
        /// <returns>Localized and concatenated string made from an array of strings.</returns>
        public static string LocalizeFromArray
        (
            params string[] array
        ) => string.Concat(
            array
                .Select(m => LocalizeStr(m))
                .ToArray()
        );

        /// <summary>
        /// Parameters: message (list of strings). Returns a concatenated string with localized messages
        /// </summary>
        /// <param name="list">List of strings.</param>
        /// <returns>Localized and concatenated string made from a list of strings.</returns>
        public static string LocalizeFromList
        (
            List<string> list
        )
        {
            // Items are localized one by one and joined with no separator. For example, ["Hello",
            // " world"] gives the two localized parts back to back, so spaces must sit inside the
            // items.
            return string.Concat(
                list
                    .ToArray()
                    .Select(m => LocalizeStr(m))
                    .ToArray()
            );
        }

        /// <summary>
        /// Returns localized message (named LocalizeStr to not conflict with EM Localize).
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>Localized string.</returns>
        public static string LocalizeStr(string message) => Localizer.LocalizeString(message);

        /// <summary>
        /// Takes a format text and selectors, returns a localized string with the localized selectors as format arguments {0}, {1} and so on.
        /// </summary>
        /// <param name="text">Format text.</param>
        /// <param name="selectors">An array of selectors to localize.</param>
        /// <returns>Returns string with localized selectors.</returns>
        public static string LocalizeFormat(string text, params string[] selectors)
        {
            // Each selector is localized on its own, as a one-item LocalizeFromArray, before it
            // goes into the text. A null selectors array throws.
            string[] result = selectors
                .Select(s => LocalizeFromArray(s))
                .ToArray();

            // FormattableStringFactory keeps the format text and its arguments apart, so
            // Localizer.Do gets the template and the values separately. A placeholder with no
            // matching selector throws a FormatException when formatted.
            return Localizer.Do(FormattableStringFactory.Create(text, result));
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            string text,
            bool log = true,
            Log.LogType logType = Log.LogType.Info
        )
        {
            // Localizing inside the lock keeps this message whole: the header, the text and the
            // log entry all belong to one turn.
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);
                // This overload always prints the yellow header.
                WelbetoToolBoxHeader(ConsoleColor.Yellow);
                // No line break is added, so whatever is written next continues on this line.
                Console.Write(text);

                if (log == true)
                {
                    // The log gets the localized text only, without the timestamp or header. The
                    // level comes from logType.
                    Log.LogMe(logType, text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            bool header,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                // Without the header, nothing marks the output as the toolbox's and no timestamp
                // is printed.
                if (header == true)
                {
                    WelbetoToolBoxHeader(ConsoleColor.Yellow);
                }

                Console.Write(text);

                if (log == true)
                {
                    // Logged at the logger's default level, because this overload takes no
                    // LogType.
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            ConsoleColor msgColor,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);
                WelbetoToolBoxHeader(ConsoleColor.Yellow);
                // Set after the header, which ends by resetting the colour; if set before it,
                // msgColor would be lost.
                Console.ForegroundColor = msgColor;
                Console.Write(text);
                // Reset so the next write, from this class or elsewhere, starts in the console's
                // default colour.
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            bool header,
            ConsoleColor msgColor,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                if (header == true)
                {
                    WelbetoToolBoxHeader(ConsoleColor.Yellow);
                }

                Console.ForegroundColor = msgColor;
                Console.Write(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }            
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="hourOnly">Time constratint: only this text gets the timestamp (hour only).</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            ConsoleColor msgColor,
            bool hourOnly,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                // This is a bare timestamp with no toolbox tag; with hourOnly false the text is
                // printed alone.
                if (hourOnly == true)
                {
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    // 24-hour clock with a trailing space, so 14:05:09 prints "[14:05:09] ".
                    Console.Write(DateTime.Now.ToString("[HH:mm:ss] "));
                    Console.ResetColor();
                }
                Console.ForegroundColor = msgColor;
                Console.Write(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="headerColor">Color of the | [WelbetoToolbox]: | message header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void Write
        (
            bool header,
            ConsoleColor headerColor,
            ConsoleColor msgColor,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                if (header == true)
                {
                    // The header takes its own colour here, and the message colour is applied
                    // after it.
                    WelbetoToolBoxHeader(headerColor);
                }

                Console.ForegroundColor = msgColor;
                Console.Write(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            string text,
            bool log = true,
            Log.LogType logType = Log.LogType.Info
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);
                WelbetoToolBoxHeader(ConsoleColor.Yellow);
                // WriteLine ends the line, so the next message, header and all, starts on a fresh
                // line.
                Console.WriteLine(text);

                if (log == true)
                {
                    Log.LogMe(logType, text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            bool header,
            string text,
            bool log = true
        )
        {
            text = LocalizeStr(text);

            lock (Locks.threadConsoleWriterLocker)
            {
                text = Localize(text).ToString();

                if (header == true)
                {
                    WelbetoToolBoxHeader(ConsoleColor.Yellow);
                }

                Console.WriteLine(text);

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="text">Message</param>
        public static void WriteLine
        (
            params string[] text
        )
        {
            // This overload prints no header and no colour.
            lock (Locks.threadConsoleWriterLocker)
            {
                // The parts are localized one by one and joined without separators.
                string textFromArray = LocalizeFromArray(text);
                Console.WriteLine(textFromArray);

                // Always logged, at the default level; there is no log switch here.
                Log.LogMe(textFromArray);
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            ConsoleColor msgColor,
            string text,
            bool log = true,
            Log.LogType logType = Log.LogType.Info
        )
        {
            // Localized before the lock is taken, so the lock covers only the console and the log.
            text = LocalizeStr(text);

            lock (Locks.threadConsoleWriterLocker)
            {
                WelbetoToolBoxHeader(ConsoleColor.Yellow);
                Console.ForegroundColor = msgColor;

                Console.WriteLine(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(logType, text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        /// <param name="logType">Option to choose one of the Log types: Info | Debug | Error | Important - general, debug, error or important logs.</param>
        /// <param name="logAllLoggers">If it's True, the message gets send to all loggers.</param>
        public static void WriteLine
        (
            ConsoleColor msgColor,
            bool log = true,
            Log.LogType logType = Log.LogType.Info,
            bool logAllLoggers = false,
            params string[] message
        )
        {
            // The message parts are joined without separators, so any spaces must be inside them.
            string messageText = LocalizeFromArray(message);

            lock (Locks.threadConsoleWriterLocker)
            {
                WelbetoToolBoxHeader(ConsoleColor.Yellow);
                Console.ForegroundColor = msgColor;
                Console.WriteLine(messageText);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(logType, messageText);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            bool header,
            ConsoleColor msgColor,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                // Localized through Localize, the LocString form, then turned back into text.
                text = Localize(text).ToString();

                if (header == true)
                {
                    WelbetoToolBoxHeader(ConsoleColor.Yellow);
                }

                Console.ForegroundColor = msgColor;
                Console.WriteLine(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="hourOnly">Time constratint: only this text gets the timestamp (hour only).</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            ConsoleColor msgColor,
            bool hourOnly,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = Localize(text).ToString();

                if (hourOnly == true)
                {
                    Console.ForegroundColor = ConsoleColor.DarkGreen;
                    Console.Write(DateTime.Now.ToString("[HH:mm:ss] "));
                    Console.ResetColor();
                }

                Console.ForegroundColor = msgColor;
                Console.WriteLine(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="headerColor">Color of the | [WelbetoToolbox]: | message header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="log">If it's True, message gets saved to the log by default.</param>
        public static void WriteLine
        (
            bool header,
            ConsoleColor headerColor,
            ConsoleColor msgColor,
            string text,
            bool log = true
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                if (header == true)
                {
                    WelbetoToolBoxHeader(headerColor);
                }

                Console.ForegroundColor = msgColor;
                Console.WriteLine(text);
                Console.ResetColor();

                if (log == true)
                {
                    Log.LogMe(text);
                }
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="headerColor">Color of the | [WelbetoToolbox]: | message header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="text">Message</param>
        /// <param name="logType">Option to choose one of the Log types: Info | Debug | Error | Important - general, debug, error or important logs.</param>
        /// <param name="logAllLoggers">If it's True, the message gets send to all loggers.</param>
        public static void WriteLine
        (
            bool header,
            ConsoleColor headerColor,
            ConsoleColor msgColor,
            string text,
            Log.LogType logType,
            bool logAllLoggers = false
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                text = LocalizeStr(text);

                if (header == true)
                {
                    WelbetoToolBoxHeader(headerColor);
                }

                Console.ForegroundColor = msgColor;
                Console.WriteLine(text);
                Console.ResetColor();

                // The log level comes from logType, and there is no switch to skip logging.
                Log.LogTypeSelect(text, logType);
            }
        }

        /// <summary>
        /// Writes text to the console with a new terminator character at the end.
        /// </summary>
        /// <param name="header">If this is True, adds [WelbetoToolbox] header.</param>
        /// <param name="headerColor">Color of the | [WelbetoToolbox]: | message header.</param>
        /// <param name="msgColor">Color of the message.</param>
        /// <param name="logType">Option to choose one of the Log types: Info | Debug | Error | Important - general, debug, error or important logs.</param>
        /// <param name="logAllLoggers">If it's True, the message gets send to all loggers.</param>
        public static void WriteLine
        (
            bool header,
            ConsoleColor headerColor,
            ConsoleColor msgColor,
            Log.LogType logType,
            bool logAllLoggers,
            params string[] message
        )
        {
            lock (Locks.threadConsoleWriterLocker)
            {
                // Localized inside the lock, unlike the params overload without a header flag.
                string messageText = LocalizeFromArray(message);

                if (header == true)
                {
                    WelbetoToolBoxHeader(headerColor);
                }

                Console.ForegroundColor = msgColor;
                Console.WriteLine(messageText);
                Console.ResetColor();

                Log.LogTypeSelect(messageText, logType);
            }
        }

        /// <summary>
        /// Prints "[HH:mm:ss] [WelbetoToolbox]: " with the tag in the given colour, then resets the
        /// colour. A caller's message colour must therefore be set after this call.
        /// </summary>
        private static void WelbetoToolBoxHeader
        (
            ConsoleColor color = ConsoleColor.Yellow
        )
        {
            Console.Write("");
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            // The timestamp is always dark green. 14:05:09 prints [14:05:09] with no trailing
            // space; the tag's leading space supplies it.
            Console.Write(DateTime.Now.ToString("[HH:mm:ss]"));
            Console.ForegroundColor = color;
            Console.Write($" [WelbetoToolbox]: ");
            Console.ResetColor();
        }

        /// <summary>
        /// Rich-text tags for chat and info panels. Every opening tag needs its closing one, as in
        /// colYel + "Warning" + colOff. Tags aliases several of these, so changing a value here
        /// changes Tags too.
        /// </summary>
        public class Formatters
        {
            public const string colYel = "<color=yellow>";
            public const string colRed = "<color=red>";
            public const string colGr = "<color=green>";
            public const string colWh = "<color=white>";
            public const string colBlu = "<color=blue>";
            public const string colOff = "</color>";
            public const string formIt = "<i>";
            public const string formItOff = "</i>";
            public const string formBl = "<b>";
            public const string formBlOff = "</b>";
            public const string newLn = "<br>";
            public const string formUn = "<u>";
            public const string FormUnEnd = "</u>";
            public const string colSp = "<color=#99ccff>";
            public const string colGray = "<color=#99ccff>";
            public const string size24 = "<size=24>";
            public const string size26 = "<size=26>";
            public const string sizeOff = "</size>";
            /// <summary>
            /// Same colour as the one inside tb.
            /// </summary>
            public const string colWelbeto = "<color=#50C878>";
            /// <summary>
            /// A whole coloured label with its own closing tag; put it in front of a message as is.
            /// </summary>
            public const string tb = "<color=#50C878>[WelbetoToolbox]: </color>";
        }

        /// <summary>
        /// Checks if ServerTag is set in the config file.
        /// </summary>
        public static bool IsValidServerTag()
        {
            // A missing config counts as not set, so this returns false instead of throwing before
            // the config is loaded.
            bool validTag = false;

            // Only null and zero length are rejected; a tag made of spaces counts as set.
            if (WelbetoToolbox.GeneralConfig != null
            && WelbetoToolbox.GeneralConfig.ServerTag != null
            && WelbetoToolbox.GeneralConfig.ServerTag.Length > 0)
            {
                validTag = true;
            }

            return validTag;
        }        

        /// <summary>
        /// Checks if CommandFeedbackString is set in the config file.
        /// </summary>
        public static bool IsValidServerNameInFeedback()
        {
            bool validTag = false;

            // Only null is rejected; unlike ServerTag, the length is not checked.
            if (WelbetoToolbox.GeneralConfig != null
            && WelbetoToolbox.GeneralConfig.CommandFeedbackString != null)
            {
                validTag = true;
            }

            return validTag;
        }

        /// <summary>
        /// Checks if Server Icon ID is set in the config file.
        /// </summary>
        public static bool IsValidSIconId()
        {
            bool validSid = false;

            // Null, zero length, and the value WelbetoToolbox in any letter case all count as not
            // set.
            if (WelbetoToolbox.GeneralConfig != null
            && WelbetoToolbox.GeneralConfig.ServerIconId != null
            && WelbetoToolbox.GeneralConfig.ServerIconId.Length > 0
            && !WelbetoToolbox.GeneralConfig.ServerIconId.Equals("WelbetoToolbox", StringComparison.OrdinalIgnoreCase))
            {
                validSid = true;
            }

            return validSid;
        }

        public static string EnabledDisabledText
        (
            bool switcher
        )
        {
            // Plain lower-case English, not localized here.
            return switcher ? "enabled" : "disabled";
        }

        public static string ToClipBoard
        (
            string name,
            object inner,
            string toCopy
        )
        {
            // The visible part is the name and the underlined value; toCopy is passed to Link as
            // its second argument. A null result becomes empty text, so callers can append it
            // without a check. For example, name "Id" and inner 42 give the label Id: <u>42</u>.
            return Eco.Shared.Utils.Text.Link($"{name}: {Underline(inner)}", toCopy) ?? "";
        }

        /// <summary>
        /// Takes object so any value is shown through its ToString; a null inner gives
        /// &lt;u&gt;&lt;/u&gt;.
        /// </summary>
        private static string Underline
        (
            object inner
        ) => $"<u>{inner}</u>";
    }
}
