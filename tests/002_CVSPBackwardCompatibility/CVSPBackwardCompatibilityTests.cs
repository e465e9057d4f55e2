/*
 * Tests the compatibility layer in two ways. ParseXMLFile gets temporary files laid out as a
 * four-byte length followed by UTF-16 XML. A whole item is also backed up and then restored as
 * old-format data on a fresh farm copy, with the backup, then the deletions, then the restore.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Tests.SP2K3DocServerTests;
using Xunit;

namespace Tests.CVSPBackwardCompatibilityTests
{
    public class CVSPBackwardCompatibilityTests
    {
        /// <summary>
        /// The header counts bytes, not characters: "&lt;other/&gt;" has 8 characters, so
        /// Encoding.Unicode gives 16 bytes and the header holds 16. GetBytes writes no byte order
        /// mark, so the body starts right after the four header bytes.
        /// </summary>
        private static string Staged(string xml)
        {
            string path = Path.GetTempFileName();
            byte[] body = Encoding.Unicode.GetBytes(xml);
            using (FileStream f = File.Create(path))
            {
                f.Write(BitConverter.GetBytes((uint)body.Length), 0, 4);
                f.Write(body, 0, body.Length);
            }
            return path;
        }

        [Fact]
        public void StagedHeaderRootGivesTheItemType()
        {
            CVSPBackwardCompatibility.CVSPBackwardCompatibility layer = new CVSPBackwardCompatibility.CVSPBackwardCompatibility();
            int type;
            Assert.True(layer.ParseXMLFile(Staged("<FolderMetaData><Type>List</Type></FolderMetaData>"), out type));
            Assert.Equal(0, type);
            // The lowercase root still gives type 1, so the root name must match without regard to
            // case; this call's return value is not checked.
            layer.ParseXMLFile(Staged("<filemetadata/>"), out type);
            Assert.Equal(1, type);
            Assert.True(layer.ParseXMLFile(Staged("<other/>"), out type));
            Assert.Equal(-1, type);
        }

        // an item doc-backup staged, restored as old-format data through 059's site-level server and the real 2007 module
        [Fact]
        public void OldFormatRestoreBringsBackADeletedDocument()
        {
            string farm = DocServerTests.NewFarm(), output, staged = Path.Combine(farm, "handbook.bin");
            string xml = Path.Combine(farm, "farm.xml"), content = Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt");
            byte[] bytes = File.ReadAllBytes(content);
            Assert.Equal(0, DocServerTests.Run(farm, out output, "doc-backup", "2007", "http://intranet/", "http://intranet", "http://intranet", "Shared Documents", "Handbook.txt", staged));
            XDocument doc = XDocument.Load(xml);
            // Both the item's element and its content file are removed, so the assertions below
            // pass only if the restore writes each one back.
            doc.Descendants("item").Single(i => (string)i.Attribute("name") == "Handbook.txt").Remove();
            doc.Save(xml);
            File.Delete(content);
            Assert.Equal(0, DocServerTests.Run(farm, out output, "site-restore-old", "2007", Path.Combine(farm, "staging"), "Replace", "http://intranet",
                "Shared Documents", "Handbook.txt", staged));
            Assert.Contains("restored: \\MB\\http://intranet\\http://intranet\\http://intranet\\Shared Documents\\Handbook.txt", output);
            XElement item = XDocument.Load(xml).Descendants("item").Single(i => (string)i.Attribute("name") == "Handbook.txt");
            Assert.Equal("Shared Documents", (string)item.Parent.Attribute("title"));
            Assert.Equal(bytes, File.ReadAllBytes(content));
        }
    }
}
