/*
 * Checks the list and web options that CvSPList and CvSPWeb derive from their stored flags and
 * ids, along with two CvSPFile and CvSPListItem behaviours. Each test builds the object directly,
 * sets its public fields, and asserts on what the methods return. Nothing is read from a database.
 */
extern alias ddv3;
using System;
using System.Collections.Generic;
using System.Data;
using ddv3::SPDirectDip;
using Xunit;

namespace Tests.SPDirectDipV3
{
    // the list options the 2007 reader derives from the content database's list flags
    public class ListFlagTests
    {
        /// <summary>
        /// Flags are a long because some tested bits lie above 32 bits; 0x800000000 is bit 35. Each
        /// call gets a new list id.
        /// </summary>
        static CvSPList List(long flags) => new CvSPList("http://intranet/Docs", "Docs", "Docs", Guid.NewGuid(), "WSS_Content") { m_lFlags = flags };

        [Fact]
        public void VersioningIsOnWithEitherBitAndMinorOnlyWithItsOwn()
        {
            // With no bits set, versioning is off. Bit 0x80 turns on versioning but not minor
            // versioning, and bit 0x80000 turns on minor versioning.
            Assert.False(List(0).IsEnabledVersioning());
            Assert.True(List(0x80).IsEnabledVersioning());
            Assert.False(List(0x80).IsEnabledMinorVersioning());
            Assert.True(List(0x80000).IsEnabledMinorVersioning());
        }

        [Fact]
        public void InvertedBitsTurnOptionsOff()
        {
            // Attachments, folder creation, crawl and default open read their bits inverted, so 0
            // means on and a set bit means off or Browser. Moderation reads its bit 0x400
            // directly.
            Assert.True(List(0).IsAttchmentsEnabled());
            Assert.False(List(0x8).IsAttchmentsEnabled());
            Assert.False(List(0x20000000).IsEnabledFolderCreation());
            Assert.False(List(0x800000000).IsCrawl());
            Assert.True(List(0x400).IsEnabledModeration());
            Assert.Equal(CvDefaultItemOpen.Browser, List(0x10000000).IsDefaultItemOpenClientApplication());
        }

        [Fact]
        public void WebInheritingThroughItsParentHasNoUniquePermissions()
        {
            Guid top = Guid.NewGuid(), parent = Guid.NewGuid(), web = Guid.NewGuid();
            // A web has unique permissions only when its first unique ancestor id is its own id,
            // not an ancestor's.
            Assert.False(new CvSPWeb("a/b", "http://intranet/a/b", web, parent, Guid.NewGuid(), "WSS_Content") { m_gFirstUniqueAncestorWebId = top }.HasUniquePermission());
            Assert.True(new CvSPWeb("a/b", "http://intranet/a/b", web, parent, Guid.NewGuid(), "WSS_Content") { m_gFirstUniqueAncestorWebId = web }.HasUniquePermission());
        }

        [Fact]
        public void SetupPathFileIsReadAsItsBytes()
        {
            // The content includes bytes such as 0x00 and 0xFF, which are not valid text, so
            // GetFileContent must return the raw bytes unchanged.
            byte[] stored = { 0x89, 0x50, 0x4E, 0x47, 0x00, 0xFF, 0xC3 };
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "setup:" + Guid.NewGuid() + ".png");
            System.IO.File.WriteAllBytes(path, stored);
            byte[] content = null;
            Assert.True(new CvSPFile { m_sSetupPath = path }.GetFileContent(ref content));
            Assert.Equal(stored, content);
            System.IO.File.Delete(path);
        }

        [Fact]
        public void CalculatedFieldKeepsItsFormulaAndFormat()
        {
            var list = new CvSPList("http://intranet/Orders", "Orders", "Orders", Guid.NewGuid(), "WSS_Content")
                { m_sFields = "<Field Type=\"Calculated\" Name=\"Due\" Format=\"DateOnly\" ResultType=\"DateTime\"><Formula>=[Created]+7</Formula></Field>" };
            // Assert.Single requires the field XML to yield exactly one field, and IsType requires
            // the calculated subclass.
            var field = Assert.IsType<CvSPFieldCalculated>(Assert.Single(list.GetListFields()));
            Assert.Equal("=[Created]+7", field.sFormula);
            Assert.Equal("DateOnly", field.sFormat);
        }

        [Fact]
        public void EachVersionKeepsTheFieldValuesOfItsOwnRow()
        {
            // The template item's Title field is read from column nvarchar1. The two items built
            // from it each take their value from their own row, and the template must still hold
            // "v3" afterwards, so SetFields cannot share field objects whose values are
            // overwritten later.
            var item = new CvSPListItem { m_Fields = new List<CvSPField> { new CvSPField { sName = "Title", sColumnName = "nvarchar1", DataType = CvSPDataType.DT_TEXT, sValue = "v3" } } };
            var rows = new DataTable();
            rows.Columns.Add("nvarchar1");
            var first = new CvSPListItem();
            first.SetFields(item.m_Fields);
            first.SetFieldValue(rows.Rows.Add("v1"));
            var second = new CvSPListItem();
            second.SetFields(item.m_Fields);
            second.SetFieldValue(rows.Rows.Add("v2"));
            Assert.Equal("v1", first.GetField("Title").sValue);
            Assert.Equal("v2", second.GetField("Title").sValue);
            Assert.Equal("v3", item.GetField("Title").sValue);
        }
    }
}
