using System;

namespace LorroRix
{
    class CvSQLUtility
    {
        /// <summary>
        /// Convert a Unix time value (seconds since 00:00:00 on 1 January 1970) to a date.
        /// No adjustment for leap seconds or time zone.
        /// </summary>
        /// <param name="unixtime">the unix time to be converted. No adjustment for leap seconds.</param>
        /// <returns>a datetime structure that represents the datetimestamp</returns>
        public static DateTime ConvertUnixTimeToLocalTime(ulong unixtime)
        {
            // get unix time, convert to windows date time structure
            DateTime dtU = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The result has Kind Unspecified and is not shifted to local time. AddSeconds throws
            // ArgumentOutOfRangeException past year 9999.
            return dtU.AddSeconds(unixtime);
        }

        /// <summary>
        /// Converts a .NET Framework date/time (DateTime) to a Unix time value, which is a 64 
        /// bit unsigned integer of the number of seconds since 00:00:00 on 1 January 1970.
        /// </summary>
        /// <param name="localtime">Local time to be converted</param>
        /// <returns>Unix time</returns>
        public static ulong ConvertLocalTimeToUnixTime(DateTime localtime)
        {
            DateTime dtU = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Kind-Unspecified or Local values are shifted from local time by ToUniversalTime;
            // Kind-Utc values are left as they are. The cast drops fractional seconds, so
            // 00:00:01.9 UTC on 1 January 1970 gives 1.
            return (ulong)(localtime.ToUniversalTime() - dtU).TotalSeconds;
        }
    }
}
