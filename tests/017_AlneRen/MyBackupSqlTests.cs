using System;
using AlneRen;
using Xunit;

namespace Tests.AlneRen
{
    public class MyBackupSqlTests
    {
        private const string Unreachable = "127.0.0.1,1";

        [Fact]
        public void JobsEndInTheirErrorPathWhenTheServerCannotBeReached()
        {
            MyBackupSql sql = new MyBackupSql();
            Assert.Equal(0, sql.Connect(Unreachable, "", ""));
            Assert.Equal(0, sql.RunSqlQuery("select 1"));
            Assert.False(sql.getServerVersion(Unreachable, out _, out _, out _, out string versionError));
            Assert.NotEqual("", versionError);
            Assert.False(sql.getDatabaseStatus(Unreachable, "db1", out int status, out string state));
            Assert.Equal("NOTEXIST", state);
            Assert.True(sql.getLastBackupsetid(Unreachable, "db1", "msdb", out int setId, out ulong finish));
            Assert.Equal(0UL, finish);
            Assert.False(sql.truncateDatabaseLog(Unreachable, "db1", out _));
            Assert.False(sql.isFileOrFileGroupAdded(Unreachable, "db1"));
            sql.getErrorString(out string error);
            Assert.Contains("Call connect first", error);
        }

        [Fact]
        public void SqlTimeZoneCountsQuarterHoursFromUtc()
        {
            DateTime local = new DateTime(2020, 1, 1, 12, 0, 0);
            Assert.Equal(new DateTime(2020, 1, 1, 17, 0, 0), MyBackupSql.ConvertSQLTimeToUTCTime(local, -20));
            Assert.Equal(new DateTime(2020, 1, 1, 6, 30, 0), MyBackupSql.ConvertSQLTimeToUTCTime(local, 22));
            Assert.Equal(local, MyBackupSql.ConvertSQLTimeToUTCTime(local, 0));
            Assert.Equal(60UL, MyBackupSql.ConvertSQLTimeToUnixTime(new DateTime(1970, 1, 1, 1, 1, 0), 4));
        }

        [Fact]
        public void LocalTimeRoundTripsThroughUnixSeconds()
        {
            DateTime local = MyBackupSql.ConvertUnixTimeToLocalTime(1600000000);
            Assert.Equal(1600000000UL, MyBackupSql.ConvertLocalTimeToUnixTime(local));
        }
    }
}
