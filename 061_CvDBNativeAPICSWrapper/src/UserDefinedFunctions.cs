/*
 * Two SQL CLR scalar functions that convert between UTC and a named Windows time zone, falling
 * back to the server's local zone when the name is not found.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

public class UserDefinedFunctions
{
    [Microsoft.SqlServer.Server.SqlFunction]
    public static DateTime UTCToLocalDateTimeConversion(DateTime UTCDateTime, string timeZoneName)
    {
        DateTime retVal;
        try
        {
            TimeZoneInfo tz = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
            // ConvertTimeFromUtc expects the input to be UTC or unspecified, which is how SQL
            // datetime values arrive.
            retVal = TimeZoneInfo.ConvertTimeFromUtc(UTCDateTime, tz);
            return retVal;
        }
        catch (TimeZoneNotFoundException)
        {
            retVal = TimeZoneInfo.ConvertTimeFromUtc(UTCDateTime, TimeZoneInfo.Local);
            return retVal;
        }
    }

    [Microsoft.SqlServer.Server.SqlFunction]
    public static DateTime LocalToUTCDateTimeConversion(DateTime LocalDateTime, string timeZoneName)
    {
        DateTime retVal;

        try
        {
            // For this zone, local times inside the fixed window below are shifted by a flat nine
            // hours instead of by the zone's rules.
            if (("W. Australia Standard Time" == timeZoneName)
                && (LocalDateTime.CompareTo(new DateTime(2008, 10, 26, 3, 0, 0)) >= 0)
                && (LocalDateTime.CompareTo(new DateTime(2009, 3, 29, 2, 0, 0)) < 0))
            {
                retVal = LocalDateTime.AddHours(-9.0);
            }
            else
            {
                TimeZoneInfo tz = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
                retVal = TimeZoneInfo.ConvertTimeToUtc(LocalDateTime, tz);
            }

            return retVal;
        }
        catch (TimeZoneNotFoundException)
        {
            // The one-argument overload treats a DateTime of kind Unspecified, the usual case from
            // SQL, as local time.
            retVal = TimeZoneInfo.ConvertTimeToUtc(LocalDateTime);
            return retVal;
        }
    }

}
