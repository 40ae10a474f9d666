namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Resolves the server clock, honoring a timezone forced in the general config.
    /// </summary>
    public class Timezones
    {
        /// <summary>
        /// Read once, when the class is first used; zones added to the host afterwards are not seen
        /// by GetTimeZoneInfo.
        /// </summary>
        private static readonly IEnumerable<TimeZoneInfo> timeZonesList = TimeZoneInfo.GetSystemTimeZones();

        /// <summary>
        /// Gets current time in a valid timezone.
        /// </summary>
        /// <returns>Valid datetime.</returns>
        public static DateTime? GetCurrentTime()
        {
            // TimeZoneInfo has no == overload, so this is a reference comparison.
            // SetOverriddenTimezone returns TimeZoneInfo.Local itself when nothing is forced, so
            // that case reads the host clock.
            if (WelbetoToolbox.GeneralConfig.OverriddenTimezone != TimeZoneInfo.Local)
            {
                // Null here when the conversion fails.
                return ConvertTime(DateTime.Now, WelbetoToolbox.GeneralConfig.OverriddenTimezone.Id);
            }

            return DateTime.Now;
        }

        //Finds and returns TimeZone Info by the Id
        public static TimeZoneInfo GetTimeZoneInfo
        (
            string zoneId
        )
        {
            // An id matches, ignoring case, either directly or after converting the zone's own id
            // between IANA and Windows naming, so either name of a zone finds it. Gives null when
            // nothing matches.
            foreach (TimeZoneInfo timeZone in timeZonesList)
            {
                if (timeZone.Id.Equals(zoneId, StringComparison.OrdinalIgnoreCase) == false)
                {
                    string convertedId;

                    var neededId =
                        timeZone.HasIanaId == true ?
                            TimeZoneInfo.TryConvertIanaIdToWindowsId(timeZone.Id, out convertedId) :
                            TimeZoneInfo.TryConvertWindowsIdToIanaId(timeZone.Id, out convertedId);

                    bool evaluated =
                        neededId == true &&
                            convertedId.Equals(zoneId, StringComparison.OrdinalIgnoreCase);

                    if (evaluated == false)
                    {
                        continue;
                    }
                }

                return timeZone;
            }

            return null;
        }

        /// <summary>
        /// Gets all avaliable Id timezones.
        /// </summary>
        /// <returns>Hashed list of timezone Ids.</returns>
        public static HashSet<string> AvailableTimezones()
        {
            // Lists only ids as the host names them, so a name that TimezoneExists accepts through
            // conversion may not be in this set.
            return TimeZoneInfo.GetSystemTimeZones()
                .Select(x => x.Id)
                .ToHashSet();
        }

        /// <summary>
        /// Checks if timezone exists by Id.
        /// </summary>
        ///<returns>True or False statement.</returns>
        public static bool TimezoneExists
        (
            string zone
        )
        {
            if (zone == null)
            {
                return false;
            }

            return GetTimeZoneInfo(zone) != null;
        }

        /// <summary>
        /// Converts local time to the target zone's local time
        /// </summary>
        /// <param name="dateTime">DateTime to convert.</param>
        /// <param name="timeZoneId">Timezone Id.</param>
        /// <returns>Converted datetime with almost no errors.</returns>
        public static DateTime? ConvertTime
        (
            DateTime? dateTime, 
            string timeZoneId
        )
        {
            // Conversion errors are logged and turned into null rather than thrown.
            if (dateTime == null) return null;

            try
            {
                var targetTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                return TimeZoneInfo.ConvertTimeFromUtc(dateTime.Value.ToUniversalTime(), targetTimeZone);
            }
            catch (Exception e)
            {
                Errors.ErrorConsole("Converting local time failed.", null, e.Message, false);
                
                return null;
            }
        }
    }
}
