/*
 * Tests the SQL CLR helpers without a server: licence validation, time zone conversion, the
 * bitwise and duration aggregates, and the delimited file writer. The aggregates are driven as SQL
 * Server drives a user-defined aggregate: Init, Accumulate per row, Merge of partial results and
 * Terminate. EffectiveDuration's state also goes through Write and Read.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using Xunit;

namespace Tests.CvDBNativeAPICSWrapper
{
    public class CvDBNativeApiTests
    {
        [Fact]
        public void LicenceIsInvalidWithoutTheNativeDecryptor()
        {
            long expire; int valid; string error;
            // Without the native decryptor the licence comes back invalid, with expiry 0 and a
            // nonempty error.
            StoredProcedures.ValidateLicense("any", out expire, out valid, out error);
            Assert.Equal(0, valid);
            Assert.Equal(0, expire);
            Assert.NotEqual("", error);
        }

        [Fact]
        public void WesternAustraliaTrialSummerIsNineHoursAheadElseUnknownZoneIsLocal()
        {
            // In that summer Western Australia kept daylight saving at UTC+9, so noon local on 1
            // December 2008 is 03:00 UTC.
            DateTime summer = new DateTime(2008, 12, 1, 12, 0, 0);
            Assert.Equal(new DateTime(2008, 12, 1, 3, 0, 0), UserDefinedFunctions.LocalToUTCDateTimeConversion(summer, "W. Australia Standard Time"));
            DateTime utc = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // An unknown zone id falls back to the machine's local zone.
            Assert.Equal(TimeZoneInfo.ConvertTime(utc, TimeZoneInfo.Local), UserDefinedFunctions.UTCToLocalDateTimeConversion(utc, "No Such Zone"));
        }

        [Fact]
        public void BitwiseAggregatesFoldAndMerge()
        {
            // 0x0F & 0x3C = 0x0C; merging the other partial result, 0x1C, gives 0x0C & 0x1C =
            // 0x0C.
            BitwiseAND and = new BitwiseAND(); and.Init();
            and.Accumulate(0x0F); and.Accumulate(0x3C);
            BitwiseAND other = new BitwiseAND(); other.Init(); other.Accumulate(0x1C);
            and.Merge(other);
            Assert.Equal(0x0CL, and.Terminate().Value);
            BitwiseOR or = new BitwiseOR(); or.Init();
            // 0x01 | 0x10 = 0x11.
            or.Accumulate(0x01); or.Accumulate(0x10);
            Assert.Equal(0x11L, or.Terminate().Value);
        }

        [Fact]
        public void EffectiveDurationCountsOverlapsOnceAndSurvivesSerialisation()
        {
            DateTime t = new DateTime(2020, 1, 1);
            EffectiveDuration d = new EffectiveDuration(); d.Init();
            // Intervals 0–10, 20–30 and 5–25 overlap into 0–30, giving 30 seconds. The merged
            // 100–110 adds 10 with no overlap, for 40 in all.
            d.Accumulate(t, t.AddSeconds(10));
            d.Accumulate(t.AddSeconds(20), t.AddSeconds(30));
            d.Accumulate(t.AddSeconds(5), t.AddSeconds(25));
            EffectiveDuration gap = new EffectiveDuration();
            gap.Accumulate(t.AddSeconds(100), t.AddSeconds(110));
            d.Merge(gap);
            // Writing the merged state and reading it into a new instance checks that the
            // intervals survive serialisation, as aggregate state between steps must.
            MemoryStream ms = new MemoryStream();
            d.Write(new BinaryWriter(ms));
            ms.Position = 0;
            EffectiveDuration copy = new EffectiveDuration();
            copy.Read(new BinaryReader(ms));
            Assert.Equal(40, copy.Terminate().Value);
        }

        // a row whose interval is still open (no end time) is left out
        [Fact]
        public void EffectiveDurationSkipsAnOpenInterval()
        {
            DateTime t = new DateTime(2020, 1, 1);
            EffectiveDuration d = new EffectiveDuration(); d.Init();
            d.Accumulate(t, t.AddSeconds(10));
            // A null end time leaves that interval out, so only the first 10 seconds count.
            d.Accumulate(t.AddSeconds(20), SqlDateTime.Null);
            Assert.Equal(10, d.Terminate().Value);
        }

        [Fact]
        public void CsvWriterQuotesWhenAskedOrNeeded()
        {
            DataTable table = new DataTable();
            table.Columns.Add("a"); table.Columns.Add("b");
            table.Rows.Add("x,y", "say \"hi\"");
            table.Rows.Add("plain", DBNull.Value);
            StringWriter plain = new StringWriter(), quoted = new StringWriter();
            using (IDataReader dr = table.CreateDataReader())
            {
                // With quoting off, a field is quoted only when it holds the delimiter or a quote,
                // and inner quotes are doubled; a null value becomes an empty field.
                DelimitedFileWriter.WriteHeadersToStream(plain, dr, ",", false);
                while (dr.Read()) DelimitedFileWriter.WriteRowToStream(plain, dr, ",", false);
            }
            using (IDataReader dr = table.CreateDataReader())
            {
                dr.Read();
                // Asking for quoting gives the same first row as the plain case, because both of
                // its fields need quoting either way.
                DelimitedFileWriter.WriteRowToStream(quoted, dr, ",", true);
            }
            // Line ends are normalised, so the check holds whichever newline the writer emits.
            Assert.Equal("a,b\n\"x,y\",\"say \"\"hi\"\"\"\nplain,\n", plain.ToString().Replace("\r\n", "\n"));
            Assert.Equal("\"x,y\",\"say \"\"hi\"\"\"", quoted.ToString().TrimEnd());
        }
    }
}
