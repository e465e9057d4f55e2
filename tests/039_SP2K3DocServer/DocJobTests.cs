/*
 * Runs AgentHost's archiving scan, large-file read and archive stub jobs against the 2003 modules
 * on a fresh farm copy. The staged output is compared byte for byte with the files under
 * files/intranet. Farm behaviour is changed by editing farm.xml as text and by creating folders in
 * the farm's registry tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using static Tests.SP2K3DocServerTests.DocServerTests;
using Xunit;

namespace Tests.SP2K3DocServerTests
{
    // AgentHost's archiving scan, large-file read and archive stub with the 2003 modules, on a copy of example/farm
    public class DocJobTests
    {
        /// <summary>
        /// These values are the virtual server, site and web URLs passed to every job.
        /// </summary>
        const string Vs = "http://intranet/", Site = "http://intranet", Web = "http://intranet";

        /// <summary>
        /// A staged file holds a 4-byte length, then that many bytes of metadata, then the content.
        /// For example, a length of 200 means the content starts at byte 204.
        /// </summary>
        internal static byte[] Content(string staged)
        {
            byte[] data = File.ReadAllBytes(staged);
            return data.Skip(4 + BitConverter.ToInt32(data, 0)).ToArray();
        }

        [Fact]
        public void ArchiveScanStagesWhatEachRuleSetSelectsWithTheOlderVersions()
        {
            string farm = NewFarm(), output, docs = Path.Combine(farm, "files", "intranet", "Shared Documents");
            // versioning on for the library, and the agent instance set up for data migration (the SharePointDM key)
            string xml = Path.Combine(farm, "farm.xml");
            // Adding enableversioning to the library's element turns versioning on for Shared
            // Documents.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("title=\"Shared Documents\"", "title=\"Shared Documents\" enableversioning=\"true\""));
            // The registry is simulated as folders under the farm copy, so creating this folder
            // creates the key.
            Directory.CreateDirectory(Path.Combine(farm, "registry", "LocalMachine", "software", "pelvevel systems", "galaxy", "instance001", "sharepointdm"));

            string bob = Path.Combine(farm, "bob"), alice = Path.Combine(farm, "alice");
            // The rule combines an owner and a type. The "-" in place of a list name scans the
            // whole web, and the final argument is the staging folder.
            Assert.Equal(0, Run(farm, out output, "doc-archive-scan", "owner=CORP\\bob&type=txt", Vs, Site, Web, "-", bob));
            Assert.Contains("2 item(s)", output);
            // The older version from the _v folder is staged with the ";512" suffix and the
            // current file with ";1024".
            Assert.Equal(File.ReadAllBytes(Path.Combine(docs, "_v", "Handbook.txt.1.0")), Content(Path.Combine(bob, "Shared Documents", "Handbook.txt;512")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(docs, "Handbook.txt")), Content(Path.Combine(bob, "Shared Documents", "Handbook.txt;1024")));

            // This rule string uses "|" between a size rule and an owner rule, and it is limited
            // to Shared Documents. It selects a single item.
            Assert.Equal(0, Run(farm, out output, "doc-archive-scan", "size=1|owner=CORP\\alice", Vs, Site, Web, "Shared Documents", alice));
            Assert.Contains("1 item(s)", output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(docs, "Plan.txt")), Content(Path.Combine(alice, "Shared Documents", "Plan.txt;512")));
        }

        [Fact]
        public void LargeDocumentComesInChunksThatAddUpToItsBytes()
        {
            string farm = NewFarm(), output, staged = Path.Combine(farm, "plan.bin"), plan = Path.Combine(farm, "files", "intranet", "Shared Documents", "Plan.txt");
            // A fixed seed makes the 120000 bytes the same on every run.
            byte[] big = new byte[120000];
            new Random(13).NextBytes(big);
            File.WriteAllBytes(plan, big);
            Assert.Equal(0, Run(farm, out output, "doc-largefile", "100000", Vs, Site, Web, "Shared Documents", "Plan.txt", staged));
            // The job reports the total size and the number of chunks it read. The reassembled
            // content must then equal the original bytes.
            Assert.Contains("120000 bytes in 4 chunk(s)", output);
            Assert.Equal(big, Content(staged));
        }

        [Fact]
        public void ArchiveStubReplacesTheDocumentAndRecordsIt()
        {
            string farm = NewFarm(), output, db = Path.Combine(farm, "stubdb");
            Assert.Equal(0, Run(farm, out output, "doc-archive-stub", db, Vs, Site, Web, "Shared Documents", "Handbook.txt", "-", "1001", "30"));
            // The stub text replaces the document and is written as UTF-16.
            Assert.Equal("The file has been archived", Encoding.Unicode.GetString(File.ReadAllBytes(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt"))));
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            // The search starts at Handbook's item and stops at its first closing item tag, so the
            // Stub field is checked on that item alone.
            string handbook = xml.Substring(xml.IndexOf("name=\"Handbook.txt\""));
            Assert.Contains("<field name=\"Stub\" value=\"True\" />", handbook.Substring(0, handbook.IndexOf("</item>")));
            // the stub's record in the agent's stub database
            Assert.Contains("/Shared%20Documents/Handbook.txt", File.ReadAllText(Path.Combine(db, "SPDAStubDatabase.db")));
        }

        [Fact]
        public void ArchiveStubInAVersionedLibraryKeepsTheDocumentUnrecorded()
        {
            string farm = NewFarm(), output, db = Path.Combine(farm, "stubdb"), xml = Path.Combine(farm, "farm.xml");
            // Versioning is switched on the same way as in the scan test, before the stub job
            // runs.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("title=\"Shared Documents\"", "title=\"Shared Documents\" enableversioning=\"true\""));
            Assert.Equal(0, Run(farm, out output, "doc-archive-stub", db, Vs, Site, Web, "Shared Documents", "Handbook.txt", "-", "1001", "30"));
            // 2003 leaves a versioned library's document in place, so it is no stub and gets no record
            Assert.StartsWith("Staff handbook", File.ReadAllText(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt")));
            Assert.DoesNotContain("Handbook.txt", File.ReadAllText(Path.Combine(db, "SPDAStubDatabase.db")));
        }
    }
}
