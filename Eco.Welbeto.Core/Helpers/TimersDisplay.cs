using System.Globalization;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Builds countdown texts for timers. The NoTags and console variants are plain text; the
    /// others carry color and size tags.
    /// </summary>
    public class TimersDisplay
    {
        /// <summary>
        /// Returns formatted string with the time message will trigger and the countdown time.
        /// </summary>
        public static string FormatTimeTimers(IWelbetoSchedulable msg)
        {
            // Schedulable TimeLeft is already a TimeSpan, while tickable TimeLeft is in
            // milliseconds.
            TimeSpan triggerTime = msg.TimeLeft;

            // The "hh" and "mm" custom formats give the hours and minutes components and drop
            // whole days, so a span of 25h10m shows as 01h10m.
            return Textual.LocalizeFormat
            (
                "{0}{1}{2} will trigger at {3}{4}{5} server time, in about {6}.",
                Textual.Formatters.colGr,
                msg.Title,
                Textual.Formatters.colOff,
                Textual.Formatters.colYel,
                FormatTriggerTime(msg, false),
                Textual.Formatters.colOff,
                $"{Textual.Formatters.colYel}{triggerTime.ToString("hh")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>h{Textual.Formatters.sizeOff}{Textual.Formatters.colYel}{triggerTime.ToString("mm")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>m{Textual.Formatters.sizeOff}"
            );
        }

        /// <summary>
        /// Returns formatted string with the time message will trigger and the countdown time.
        /// </summary>
        public static string FormatTimeTimers(IWelbetoTickable msg)
        {
            // For example, 90500 ms becomes 00h01m30s.
            TimeSpan triggerTime = TimeSpan.FromMilliseconds(msg.TimeLeft);

            return Textual.LocalizeFormat
            (
                "{0}{1}{2} will trigger in about {3}.",
                Textual.Formatters.colGr,
                msg.Title,
                Textual.Formatters.colOff,
                $"{Textual.Formatters.colYel}{triggerTime.ToString("hh")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>h{Textual.Formatters.sizeOff}{Textual.Formatters.colYel}{triggerTime.ToString("mm")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>m{Textual.Formatters.sizeOff}{Textual.Formatters.colYel}{triggerTime.ToString("ss")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>s{Textual.Formatters.sizeOff}"
            );
        }

        /// <summary>
        /// Returns a short formatted string with amount of time left to trigger for this timer.
        /// </summary>
        /// <param name="scheduledMessage">Scheduled Message.</param>
        /// <returns>Trigger time |  1s, 3s, 1m, 122s, 1h and so on |.</returns>
        public static string FormatTimeLeftShortTimers(IWelbetoSchedulable scheduledMessage, bool console = false)
        {
            // One second is added to now before the difference is taken. With a trigger of
            // 07:30:00, the text is 00h00m00s at 07:29:59 and wraps to 23h59m59s at 07:30:00.
            TimeSpan timeLeft = GetTimeLeft
            (
                Timezones.GetCurrentTime().Value.Add(new(0, 0, 1)).ToString("HH:mm:ss"),
                scheduledMessage.TriggerTime
            );

            // With console set, the result is the tag-free "00h00m00s" form.
            return console == false ?
                    $"{Textual.Formatters.colYel}{timeLeft.ToString("hh")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>h{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}{Textual.Formatters.colYel}{timeLeft.ToString("mm")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>m{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}{Textual.Formatters.colYel}{timeLeft.ToString("ss")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>s{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}" :
                    $"{timeLeft.ToString("hh")}h{timeLeft.ToString("mm")}m{timeLeft.ToString("ss")}s";
        }

        /// <summary>
        /// Returns a short formatted string with amount of time left to trigger for this timer.
        /// </summary>
        /// <param name="timerMessage">Timer Message.</param>
        /// <returns>Trigger time, | 1s, 3s, 1m, 122s, 1h and so on |.</returns>
        public static string FormatTimeLeftShortTimers(IWelbetoTickable timerMessage, bool console = false)
        {
            TimeSpan timeLeft = TimeSpan.FromMilliseconds(timerMessage.TimeLeft);

            return console == false ?
                    $"{Textual.Formatters.colYel}{timeLeft.ToString("hh")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>h{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}{Textual.Formatters.colYel}{timeLeft.ToString("mm")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>m{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}{Textual.Formatters.colYel}{timeLeft.ToString("ss")}{Textual.Formatters.colOff}{Textual.Formatters.colWh}<size=14>s{Textual.Formatters.sizeOff}{Textual.Formatters.colOff}" :
                    $"{timeLeft.ToString("hh")}h{timeLeft.ToString("mm")}m{timeLeft.ToString("ss")}s";
        }

        /// <summary>
        /// Returns formatted string with the time message will trigger and the countdown time.
        /// </summary>
        public static string FormatTimeTimersNoTags(IWelbetoTickable msg)
        {
            TimeSpan triggerTime = TimeSpan.FromMilliseconds(msg.TimeLeft);

            return Textual.LocalizeFormat
            (
                "{0} will trigger in about {1}.",
                msg.Title,
                $"{triggerTime.ToString("hh")}h{triggerTime.ToString("mm")}m{triggerTime.ToString("ss")}s"
            );
        }

        /// <summary>
        /// Returns formatted string with the time message will trigger and the countdown time.
        /// </summary>
        public static string FormatTimeTimersNoTags(IWelbetoSchedulable msg)
        {
            // This variant shows hours and minutes only, without seconds.
            TimeSpan triggerTime = msg.TimeLeft;

            return Textual.LocalizeFormat
            (
                "{0} will trigger at {1} server time, in about {2}.",
                msg.Title,
                FormatTriggerTime(msg, false),
                $"{triggerTime.ToString("hh")}h{triggerTime.ToString("mm")}m"
            );
        }

        /// <summary>
        /// Both arguments must be "HH:mm:ss" in 24-hour form, or ParseExact throws FormatException.
        /// NoCurrentDateDefault puts both on the same date, so only clock times are compared.
        /// </summary>
        public static TimeSpan GetTimeLeft
        (
            string nowTime,
            string triggerTime
        )
        {
            DateTime now = DateTime.ParseExact(nowTime, "HH:mm:ss", null, DateTimeStyles.NoCurrentDateDefault);
            DateTime trigger = DateTime.ParseExact(triggerTime, "HH:mm:ss", null, DateTimeStyles.NoCurrentDateDefault);

            // Equal times give zero, not a full day.
            if (trigger >= now)
            {
                return trigger - now;
            }
            else
            {
                // A trigger earlier in the day than now falls on the next day. For now 23:00:00
                // and trigger 01:30:00, -21:30:00 + 24h = 02:30:00. The result always lies in [0,
                // 24h).
                return trigger - now + TimeSpan.FromHours(24);
            }
        }

        /// <summary>
        /// Hour 7 and Minutes 5 give "07:05:00" when full, else "07:05". The full form is the one
        /// GetTimeLeft parses.
        /// </summary>
        public static string FormatTriggerTime
        (
            IWelbetoSchedulable message,
            bool full = true
        )
        {
            if (full == true)
                return $"{message.Hour.ToString("D2")}:{message.Minutes.ToString("D2")}:00";

            return $"{message.Hour.ToString("D2")}:{message.Minutes.ToString("D2")}";
        }
    }
}
