/*
 * Runs AgentHost's doc-backup, doc-restore and doc-users commands once with the 2007 module and
 * once with the 2010 module, each run on its own farm copy. A backup writes a file that the
 * following restore reads, so each backup must run before its restore. Results are checked in the
 * farm's files folder, in farm.xml or in the command output.
 */
using System.IO;
using static Tests.SP2K3DocServerTests.DocServerTests;
using Xunit;

namespace Tests.SP2k7DocServerTests
{
    // AgentHost's doc-* jobs with the 2007 and 2010 modules (SP2k7DocServer.DLL, SP2k10DocServer.DLL) loaded
    // through 063's factory, on a copy of example/farm
    public class DocServerVersionTests
    {
        /// <summary>
        /// The virtual server, site and web URLs; the web is the site root, and a restore into
        /// another web passes that web's URL where Web would go.
        /// </summary>
        const string Vs = "http://intranet/", Site = "http://intranet", Web = "http://intranet";

        [Theory]
        [InlineData("2007")]
        [InlineData("2010")]
        public void LibraryAndDocumentRoundTripIntoAnotherWeb(string version)
        {
            string farm = NewFarm(), output, list = Path.Combine(farm, "list.bin"), doc = Path.Combine(farm, "doc.bin");
            // A dash as the item name backs up the whole library into list; the file name backs up
            // only that document into doc.
            Assert.Equal(0, Run(farm, out output, "doc-backup", version, Vs, Site, Web, "Shared Documents", "-", list));
            Assert.Equal(0, Run(farm, out output, "doc-backup", version, Vs, Site, Web, "Shared Documents", "Handbook.txt", doc));
            Assert.Equal(0, Run(farm, out output, "doc-restore", version, list, Vs, Site, "http://intranet/it", "Shared Documents", "-"));
            Assert.Equal(0, Run(farm, out output, "doc-restore", version, doc, Vs, Site, "http://intranet/it", "Shared Documents", "Handbook.txt"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt")),
                File.ReadAllBytes(Path.Combine(farm, "files", "intranet", "it", "Shared Documents", "Handbook.txt")));
        }

        [Theory]
        [InlineData("2007")]
        [InlineData("2010")]
        public void RestoreWritesTheFieldsOfADocumentWithTwoFieldsOfOneTitle(string version)
        {
            string farm = NewFarm(), output, doc = Path.Combine(farm, "doc.bin"), xml = Path.Combine(farm, "farm.xml");
            // two columns titled Department, and the metadata written through the object model (the SharePointDM key)
            File.WriteAllText(xml, File.ReadAllText(xml)
                .Replace("type=\"DocumentLibrary\">", "type=\"DocumentLibrary\"><field name=\"Department\" type=\"Text\" /><field name=\"Dept2\" title=\"Department\" type=\"Text\" />")
                .Replace("<field name=\"Title\" value=\"Staff handbook\" />", "<field name=\"Title\" value=\"Staff handbook\" /><field name=\"Department\" value=\"HR\" /><field name=\"Dept2\" value=\"HR\" />"));
            // Run points MONO_REGISTRY_PATH at the farm's registry folder, so creating this empty
            // folder is enough to make the key exist.
            Directory.CreateDirectory(Path.Combine(farm, "registry", "LocalMachine", "software", "pelvevel systems", "galaxy", "instance001", "sharepointdm"));
            Assert.Equal(0, Run(farm, out output, "doc-backup", version, Vs, Site, Web, "Shared Documents", "Handbook.txt", doc));
            // The values are changed to Sales after the backup, so the restore has to write HR
            // back from the backup file.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("value=\"HR\"", "value=\"Sales\""));
            Assert.Equal(0, Run(farm, out output, "doc-restore", version, doc, Vs, Site, Web, "Shared Documents", "Handbook.txt"));
            Assert.Contains("<field name=\"Department\" value=\"HR\" />", File.ReadAllText(xml));
        }

        [Theory]
        [InlineData("2007")]
        [InlineData("2010")]
        public void UserScanListsTheGroupsAndUsers(string version)
        {
            string farm = NewFarm(), output;
            Assert.Equal(0, Run(farm, out output, "doc-users", version));
            Assert.Contains("Intranet Owners", output);
            Assert.Contains("CORP\\carol", output);
        }
    }
}
