/*
 * Checks DM2WebDB helpers in a setting with no databases: a DataTable rendered as SQL text, three
 * database calls that must fail by returning null, a query's CreateTime in local time, and one
 * restore-bin line written for bulk loading. The time test changes the TZ variable and the process
 * time-zone cache, and puts both back in finally.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Xunit;

namespace Tests.DM2WebDB
{
    public class TableStringTests
    {
        [Fact]
        public void RowsBecomeQuotedSelectsJoinedByUnion()
        {
            DataTable table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("note", typeof(string));
            // The apostrophe must come out doubled as O''Brien, and DBNull must come out as a bare
            // NULL rather than a quoted string.
            table.Rows.Add("O'Brien", DBNull.Value);
            table.Rows.Add("x", "y");

            // The final empty element adds a trailing newline after the last SELECT; every string
            // value gets the N prefix, and the rows are joined by UNION lines.
            string expected = string.Join(Environment.NewLine, "declare @t T", "insert into @t",
                "SELECT N'O''Brien' AS name, NULL AS note", "UNION", "SELECT N'x' AS name, N'y' AS note", "");
            Assert.Equal(expected, global::DM2WebDB.dmClient.getTableAsString(table, "@t", "T"));
        }
    }

    public class ReportProcedureTests
    {
        [Fact]
        public void NullArgumentEndsInTheFailureResultNotAnException()
        {
            // No console database here, so the call fails and gives the documented null.
            Assert.Null(global::DM2WebDB.WebReports.DBLayer.DorneNia.GetResultsetFromStoredProc("sp_report", "a", null));
        }
    }

    public class SrmReportProcedureTests
    {
        [Fact]
        public void FailedCallGivesTheNullFailureResultNotAnEmptyTable()
        {
            // No reporting database here, so the procedure call fails.
            Assert.Null(global::DM2WebDB.SRMWebReports.DBLayer.SRM.GetResultsetFromStoredProc("sp_report", "a"));
        }
    }

    public class ContainerViewTests
    {
        [Fact]
        public void FailedItemQueryGivesTheNullFailureResultNotANullReference()
        {
            // No console database here, so the item query fails.
            Assert.Null(new global::DM2WebDB.dmContainerView().GetContainerViewItems(new global::DM2ContentIndexingMsg.ItemViewFilterReq(), "user", new global::DM2ContentIndexingMsg.SearchProcessingInfo { pageSize = 10 }));
        }
    }

    public class QueryTimeTests
    {
        [Fact]
        public void AfternoonCreateTimeKeepsItsHour()
        {
            // Picks a fixed-offset zone in which it is now 15:xx local time.
            int offset = 15 - DateTime.UtcNow.Hour;
            offset = offset > 14 ? offset - 24 : offset < -12 ? offset + 24 : offset;
            string oldTz = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT names invert the sign, so a local offset of +5 is written Etc/GMT-5.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Without clearing the cache, TimeZoneInfo.Local would keep the zone read before TZ
            // changed.
            TimeZoneInfo.ClearCachedData();
            try
            {
                string created = (string)new global::DM2WebDB.dmQuery()["CreateTime"];
                DateTime stored = DateTime.ParseExact(created, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // The stored time must be within a minute of local now, so any conversion that
                // shifts the hour fails at this 15:xx local time.
                Assert.InRange((DateTime.Now - stored).TotalMinutes, -1, 1);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", oldTz);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }

    public class RestoreBinBulkLineTests
    {
        [Fact]
        public void NullColumnLeavesAnEmptyFieldInItsPlace()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var writer = new global::DM2WebLib.TextFileWriter(dir, "bulk");
            Assert.True(writer.openFile(true));
            var item = new global::DM2WebDB.dmRestoreBinItem();
            // Eleven values, with a null in the fifth place; they are assigned to columns by
            // position in the Columns enum's names, so that order decides which field is null.
            string[] values = { "rs", "2", "3", "4", null, "78", "6", "2024-01-01", "9", "r", "c:\\a.txt" };
            string[] cols = Enum.GetNames(typeof(global::DM2WebDB.dmResultSet.Columns));
            for (int i = 0; i < values.Length; i++)
                item[cols[i]] = values[i];
            Assert.True(item.AddToRestoreBinBulk("bin", "q", null, writer));
            writer.close();
            // TrimEnd removes only the line ending, so the empty field stays between its
            // delimiters.
            string line = File.ReadAllText(Path.Combine(dir, "bulk")).TrimEnd('\r', '\n');
            Directory.Delete(dir, true);
            // No settings database here, so the delimiter is the default CV0X12.
            Assert.Equal(string.Join("CV0X12", values), line);
        }
    }
}
