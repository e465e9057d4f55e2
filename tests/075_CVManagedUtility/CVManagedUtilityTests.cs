/*
 * Checks three static helpers: Unix time converted to local time and back, quote escaping in
 * database names, and splitting a domain from a user name.
 */
using System;
using CVManagedUtility;
using Xunit;

namespace Tests.CVManagedUtilityTests
{
    public class CVManagedUtilityTests
    {
        [Fact]
        public void UnixTimeRoundTripsThroughLocalTime()
        {
            DateTime local = CVTimeUtility.ConvertUnixTimeToLocalTime(1700000000);
            // The result is compared after converting it to UTC, so the check holds in any machine
            // time zone.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), local.ToUniversalTime());
            Assert.Equal(1700000000UL, CVTimeUtility.ConvertLocalTimeToUnixTime(local));
        }

        [Fact]
        public void EscapesEveryQuoteInADatabaseName()
        {
            Assert.Equal("O''Brien''s", CVCommonUtility.GetEscapedDbName("O'Brien's"));
            Assert.Equal("plain", CVCommonUtility.GetEscapedDbName("plain"));
        }

        [Fact]
        public void SplitsDomainFromUserOrDefaultsToLocalMachine()
        {
            // Only the first backslash splits, so the rest stays in the user part; with no
            // backslash the domain is '.'.
            CVCommonUtility.ParseUserName(@"corp\svc\x", out string domain, out string user);
            Assert.Equal(("corp", @"svc\x"), (domain, user));
            CVCommonUtility.ParseUserName("svc", out domain, out user);
            Assert.Equal((".", "svc"), (domain, user));
        }
    }
}
