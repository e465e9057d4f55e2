using System;

namespace CVManagedUtility
{
    /// <summary>
    /// Time utility
    /// </summary>
    public class CVTimeUtility
    {
        /// <summary>
        /// convert unixtime to local time
        /// </summary>
        public static DateTime ConvertUnixTimeToLocalTime(ulong unixtime)
        {
            // The epoch is built with DateTimeKind.Unspecified, so ToLocalTime below treats it as
            // UTC, and unixtime is read as seconds since 1970-01-01 UTC.
            System.DateTime dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dtUTC = dtStart.AddSeconds(unixtime);

            return dtUTC.ToLocalTime();
        }

        /// <summary>
        /// convert local time to unixtime
        /// </summary>
        public static ulong ConvertLocalTimeToUnixTime(DateTime localtime)
        {
            System.DateTime dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

            // ToUniversalTime assumes an Unspecified kind is local, and a value before 1970 gives
            // a negative span.
            TimeSpan toNow = localtime.ToUniversalTime().Subtract(dtStart);

            // The cast drops fractional seconds, so 1.9 seconds becomes 1.
            return (ulong)toNow.TotalSeconds;
        }
    }
}
