/*
 * Shared constants: a seconds-to-ticks factor for the Unix time helpers, and regex patterns the
 * text helpers use to strip, escape or isolate special and wildcard characters.
 */
using System;


namespace Pelvevel.Utils
{
    public class Constants
    {
        public const long SECONDTOTICKSCONVERTOR = 10000000;
        const Int32 DEFAULT_INTEGER_TIMEVALUE = 0;
        public const long ONEDAYTICKS = TimeSpan.TicksPerDay;

        public const string SPECIALCHARSTOESCAPEREGEX = @"[""\'\\]";
        public const string SPECIALCHARSREGEX = "(?<splchars>[^\\?\\*\\d\\s\\w\"\\'\\\\\\(\\)])";
        public const string GUIDCHARSREGEX = @"[-]";

        public const string WILDCARDALONEREGEX = @"(^[\s]?[\*\?\s]+$[\s]?)|([\s]+[\*\?\s]+$[\s]?)|(^[\s]?[\*\?\s]+[\s]+)|([\s]+[\*\?\s]+[\s]+)";


    }
}
