/*
 * Small static helpers: reading the install folder from the registry, sending an exception to the
 * SQL client when running inside SQL Server, and converting between DateTime and Unix seconds
 * against a UTC epoch.
 */
using System;
using Microsoft.SqlServer.Server;
using Microsoft.Win32;

public static class Utils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The install folder (dBASEHOME of Instance001) with a closing backslash, or "" when it is
    /// not registered.
    /// </summary>
    public static string GetPelveVelPath()
    {
        string path = "";
        using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PelveVel Systems\Galaxy\Instance001\Base"))
        {
            if (baseKey != null)
            {
                // Convert.ToString turns a missing value into "", so a missing value gives the
                // same result as a missing key.
                path = Convert.ToString(baseKey.GetValue("dBASEHOME"));
            }
        }
        if (path != "" && !path.EndsWith("\\"))
        {
            path += "\\";
        }
        return path;
    }

    public static void OnException(Exception ex)
    {
        // Outside a SQL Server CLR context, the exception is not reported anywhere.
        if (SqlContext.IsAvailable)
        {
            SqlContext.Pipe.Send(ex.ToString());
        }
    }

    public static DateTime ConvertFromUnixTime(long unixTime)
    {
        return UnixEpoch.AddSeconds(unixTime);
    }

    public static double ConvertToUnixTime(DateTime time)
    {
        // Local times are converted to UTC first; the result keeps fractions of a second, e.g.
        // 90.5 for 90 and a half seconds after the epoch.
        return (time.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }
}
