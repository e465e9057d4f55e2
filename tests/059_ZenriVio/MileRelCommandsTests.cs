/*
 * Drives AgentHost's site-browse, site-backup and site-restore commands against a fresh sample
 * farm in each test, then checks the output, farm.xml and the files folder. Backup exports a
 * library through a staging folder into a file. Restore reads that file back in place, into
 * another web, or with Merge. MergeANewerVersion is the shared setup for the merge tests: it
 * hand-edits farm.xml and the files to add a version, backs up, puts the farm back, merges,
 * asserts the result and returns the list.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Tests.CVAddSiteAdmin;

namespace Tests.ZenriVio
{
    public class MileRelCommandsTests
    {
        // the agent's browse of the farm through BrilaFen's Scan/GetNextForScan, level by level
        [Fact]
        public void BrowseWalksTheFarmDownToTheLists()
        {
            // Browse output indents each level, so the hr web shows four spaces in. The address
            // spsrv01:2010 must not be listed at all.
            string farm = FarmProgram.NewFarm(), output;
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-browse"));
            Assert.Contains("CVSPScanLevelWebApplication http://intranet", output);
            Assert.Contains("    SPWeb http://intranet/hr", output);
            Assert.Contains("DocumentLibrary http://intranet/Shared Documents", output);
            Assert.Contains("SPListItem http://intranet/Shared Documents/Handbook.txt", output);
            Assert.DoesNotContain("spsrv01:2010", output);
        }

        // a library exported through staging to a file, its documents deleted, the file restored in place
        [Fact]
        public void BackupAndRestoreBringBackADeletedDocument()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            Assert.Contains("backed up 4 objects", output);
            string xml = Path.Combine(farm, "farm.xml");
            XDocument doc = XDocument.Load(xml);
            // Removing every item element of the first list deletes the documents as far as
            // farm.xml records them; the restore must then put each one back.
            doc.Descendants("list").First().Elements("item").Remove();
            doc.Save(xml);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Replace"));
            XElement list = XDocument.Load(xml).Descendants("list").First();
            // The restored items carry their original field values, so the restore brings back
            // metadata as well as names.
            Assert.Equal("Staff handbook", (string)list.Elements("item").Single(i => (string)i.Attribute("name") == "Handbook.txt").Element("field").Attribute("value"));
            Assert.Equal("Project plan", (string)list.Elements("item").Single(i => (string)i.Attribute("name") == "Plan.txt").Element("field").Attribute("value"));
        }

        // a library restored into another web: the library is made there with its documents and their contents
        [Fact]
        public void RestoreOutOfPlaceMakesTheLibraryInTheOtherWeb()
        {
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            // The extra url argument sends the restore into the hr web instead of the library's
            // own place.
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Replace", "http://intranet/hr"));
            XElement hr = XDocument.Load(Path.Combine(farm, "farm.xml")).Descendants("web").Single(w => (string)w.Attribute("url") == "http://intranet/hr");
            Assert.Equal("Shared Documents", (string)hr.Element("list").Attribute("title"));
            Assert.Contains(hr.Descendants("item"), i => (string)i.Attribute("name") == "Handbook.txt");
            // The document created under files/intranet/hr must have the same text as the original
            // under files/intranet.
            Assert.Equal(File.ReadAllText(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt")),
                File.ReadAllText(Path.Combine(farm, "files", "intranet", "hr", "Shared Documents", "Handbook.txt")));
        }

        // Handbook.txt gets a 3.0 that is backed up, then the library is put back as it was (2.0) and the backup merged
        // into it: the newer side is current and both sides' versions are kept; returns the farm's Shared Documents list
        static XElement MergeANewerVersion(string farm, params string[] version)
        {
            // Every path hangs off the farm folder: staging, the backup file, farm.xml, and the
            // library's files folder with its _v version folder.
            string output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak"), xml = Path.Combine(farm, "farm.xml");
            string docs = Path.Combine(farm, "files", "intranet", "Shared Documents"), handbook = Path.Combine(docs, "Handbook.txt");
            // farm.xml and Handbook.txt's text are saved before any edit, so the farm can be put
            // back to 2.0 once the backup is taken.
            string before = File.ReadAllText(xml), content = File.ReadAllText(handbook);
            XDocument doc = XDocument.Load(xml);
            XElement item = doc.Descendants("item").First(i => (string)i.Attribute("name") == "Handbook.txt");
            // The last existing version entry is pointed at a copy in _v, freeing the live
            // Handbook.txt path for the new 3.0 entry.
            item.Elements("version").Last().SetAttributeValue("file", "files/intranet/Shared Documents/_v/Handbook.txt.2.0");
            item.Add(new XElement("version", new XAttribute("label", "3.0"), new XAttribute("file", "files/intranet/Shared Documents/Handbook.txt")));
            doc.Save(xml);
            // The copy supplies the file the moved entry now names; only then is the live file
            // overwritten with 3.0's text.
            File.Copy(handbook, Path.Combine(docs, "_v", "Handbook.txt.2.0"));
            File.WriteAllText(handbook, "version three");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, new[] { "site-backup" }.Concat(version).Concat(new[] { "http://intranet", "Shared Documents", staging, file }).ToArray()));
            // Restoring the saved farm.xml and text, and deleting the _v copy, returns the library
            // to its 2.0 state before the merge.
            File.WriteAllText(xml, before);
            File.WriteAllText(handbook, content);
            File.Delete(Path.Combine(docs, "_v", "Handbook.txt.2.0"));
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, new[] { "site-restore" }.Concat(version).Concat(new[] { file, staging, "Merge" }).ToArray()));
            // After the merge, the backup's 3.0 text is the current content.
            Assert.Equal("version three", File.ReadAllText(handbook));
            XElement list = XDocument.Load(xml).Descendants("list").First();
            item = list.Elements("item").Single(i => (string)i.Attribute("name") == "Handbook.txt");
            // Versions from both sides must appear, in label order: 1.0, 2.0, 3.0.
            Assert.Equal(new[] { "1.0", "2.0", "3.0" }, item.Elements("version").Select(v => (string)v.Attribute("label")));
            // The middle version's file must hold the pre-edit text, so the destination's own 2.0
            // survives the merge.
            Assert.Equal(content, File.ReadAllText(Path.Combine(farm, (string)item.Elements("version").ElementAt(1).Attribute("file"))));
            Assert.Contains(list.Elements("item"), i => (string)i.Attribute("name") == "Plan.txt");
            return list;
        }

        [Fact]
        public void MergeKeepsTheVersionsOfBothSidesAndTheNewerCurrent()
        {
            MergeANewerVersion(FarmProgram.NewFarm());
        }

        // the destination holds only Handbook.txt, at 1.0: Merge brings its 2.0 from the backup and leaves Plan.txt out
        [Fact]
        public void MergeIntoALibraryHoldingOneDocumentMergesThatOne()
        {
            // Same layout as MergeANewerVersion, but the backup is taken of the untouched farm, so
            // it holds Handbook.txt with 1.0 and 2.0 plus Plan.txt.
            string farm = FarmProgram.NewFarm(), output, staging = Path.Combine(farm, "staging"), file = Path.Combine(farm, "docs.bak"), xml = Path.Combine(farm, "farm.xml");
            string docs = Path.Combine(farm, "files", "intranet", "Shared Documents");
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-backup", "http://intranet", "Shared Documents", staging, file));
            XDocument doc = XDocument.Load(xml);
            // Plan.txt and the first version labelled 2.0 are dropped from farm.xml; the next
            // steps leave Handbook.txt at 1.0 only.
            doc.Descendants("item").First(i => (string)i.Attribute("name") == "Plan.txt").Remove();
            doc.Descendants("version").First(v => (string)v.Attribute("label") == "2.0").Remove();
            doc.Save(xml);
            // The live file is overwritten with the 1.0 copy from _v, so its content agrees with
            // the version list.
            File.Copy(Path.Combine(docs, "_v", "Handbook.txt.1.0"), Path.Combine(docs, "Handbook.txt"), true);
            Assert.Equal(0, FarmProgram.Run("AgentHost.exe", farm, out output, "site-restore", file, staging, "Merge"));
            // Single also proves the merge did not bring Plan.txt back.
            XElement item = XDocument.Load(xml).Descendants("list").First().Elements("item").Single();
            Assert.Equal(new[] { "1.0", "2.0" }, item.Elements("version").Select(v => (string)v.Attribute("label")));
        }

        // 2007: the destination's items go to the recycle bin before the import; what the import did not bring back
        // (Plan.txt) comes back from the bin, the replaced Handbook.txt stays there
        [Fact]
        public void Merge2007RecyclesTheListAndRestoresWhatTheImportLeft()
        {
            XElement list = MergeANewerVersion(FarmProgram.NewFarm(), "2007");
            // Plan.txt must be back with id 2, and the site must hold exactly one recycled entry,
            // whose leaf name is Handbook.txt.
            Assert.Equal("2", (string)list.Elements("item").Single(i => (string)i.Attribute("name") == "Plan.txt").Attribute("id"));
            Assert.Equal("Handbook.txt", (string)list.Ancestors("site").Descendants("recycled").Single().Attribute("leafname"));
        }
    }
}
