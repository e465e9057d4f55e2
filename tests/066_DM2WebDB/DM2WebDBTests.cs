using System;
using System.Data;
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
            table.Rows.Add("O'Brien", DBNull.Value);
            table.Rows.Add("x", "y");

            // A quote inside a value is doubled, DBNull becomes a bare NULL, strings are
            // N-prefixed literals aliased by column name, rows are joined by UNION and the text
            // ends with a newline.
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
}
