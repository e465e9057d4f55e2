/*
 * Tests AgentHost's doc-* jobs against the 2003 module on fresh copies of the sample farm: browse,
 * backup, restore and the user scan. Backups go to staged files, and restores and edits are
 * checked through farm.xml and the files folder. Several tests edit a staged file's metadata
 * before restoring it, to stand for backups carrying other markers. Each test makes its own farm
 * copy, so no state is shared between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Tests.CVAddSiteAdmin;
using Xunit;

namespace Tests.SP2K3DocServerTests
{
    // AgentHost's doc-* jobs: the 2003 module loaded through 063's factory, on a copy of example/farm
    public class DocServerTests
    {
        /// <summary>
        /// These values are the virtual server, site and web URLs that the jobs take first.
        /// </summary>
        const string Vs = "http://intranet/", Site = "http://intranet", Web = "http://intranet";

        // a farm copy with the agent's log folder (FarmProgram makes it)
        internal static string NewFarm() => FarmProgram.NewFarm();

        /// <summary>
        /// Every job runs AgentHost.exe on the given farm. The exit code is returned and the
        /// console text is passed back in output.
        /// </summary>
        internal static int Run(string farm, out string output, params string[] args)
        {
            return FarmProgram.Run("AgentHost.exe", farm, out output, args);
        }

        [Fact]
        public void BrowseListsTheWebsAndTheListsOfAWeb()
        {
            string farm = NewFarm(), output;
            // Given only the virtual server and site, the browse lists webs. Adding the web makes
            // it list that web's lists.
            Assert.Equal(0, Run(farm, out output, "doc-browse", Vs, Site));
            Assert.Contains("http://intranet/hr", output);
            Assert.Equal(0, Run(farm, out output, "doc-browse", Vs, Site, Web));
            Assert.Contains("Shared Documents", output);
            Assert.Contains("Announcements", output);
        }

        [Fact]
        public void BackupWritesTheMetadataAndTheContentOfADocument()
        {
            string farm = NewFarm(), output, staged = Path.Combine(farm, "handbook.bin");
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "Shared Documents", "Handbook.txt", staged));
            byte[] data = File.ReadAllBytes(staged);
            // The staged file begins with the metadata length, followed by the UTF-16 metadata and
            // then the document's bytes.
            int xmlLength = BitConverter.ToInt32(data, 0);
            Assert.Contains("<Name>Handbook.txt</Name><Author>CORP\\bob</Author>", Encoding.Unicode.GetString(data, 4, xmlLength));
            Assert.Equal(File.ReadAllBytes(Path.Combine(farm, "files", "intranet", "Shared Documents", "Handbook.txt")), data.Skip(4 + xmlLength).ToArray());
            // an item the web does not hold
            Assert.Equal(1, Run(farm, out output, "doc-backup", Vs, Site, Web, "Shared Documents", "Nothing.txt", staged));
        }

        [Fact]
        public void RestorePutsTheLibraryAndThenTheDocumentIntoAnotherWeb()
        {
            string farm = NewFarm(), output, list = Path.Combine(farm, "list.bin"), doc = Path.Combine(farm, "doc.bin");
            // A "-" in place of the item backs up the library itself rather than a document.
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "Shared Documents", "-", list));
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "Shared Documents", "Handbook.txt", doc));
            // the library does not exist in the target web yet: the list must come first
            Assert.Equal(1, Run(farm, out output, "doc-restore", doc, Vs, Site, "http://intranet/it", "Shared Documents", "Handbook.txt"));
            Assert.Equal(0, Run(farm, out output, "doc-restore", list, Vs, Site, "http://intranet/it", "Shared Documents", "-"));
            Assert.Equal(0, Run(farm, out output, "doc-restore", doc, Vs, Site, "http://intranet/it", "Shared Documents", "Handbook.txt"));
            Assert.StartsWith("Staff handbook", File.ReadAllText(Path.Combine(farm, "files", "intranet", "it", "Shared Documents", "Handbook.txt")));
            // CORP\bob created it, not the account that runs the restore
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            // The check stops at the first '>' after the restored file's attribute, so the author
            // must be on that item's own element.
            string item = xml.Substring(xml.IndexOf("file=\"files/intranet/it/Shared Documents/Handbook.txt\""));
            Assert.Contains("author=\"CORP\\bob\"", item.Substring(0, item.IndexOf('>')));
        }

        [Fact]
        public void OutOfPlaceRestoreAddsTheWebWithItsUsersUnderTheTarget()
        {
            string farm = NewFarm(), output, web = Path.Combine(farm, "web.bin");
            // A "-" for both list and item backs up the whole web.
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "-", "-", web));
            // With "outofplace", the web is added as a child of the projects site rather than
            // restored at its own URL.
            Assert.Equal(0, Run(farm, out output, "doc-restore", web, Vs, "http://intranet/sites/projects", "http://intranet/sites/projects", "-", "-", "outofplace"));
            string xml = File.ReadAllText(Path.Combine(farm, "farm.xml"));
            string projects = xml.Substring(xml.IndexOf("url=\"http://intranet/sites/projects\""));
            Assert.Contains("url=\"http://intranet/sites/projects/intranet\" title=\"Intranet\"", projects);
            // The user check stops at the projects site's closing tag, so alice must be a user of
            // that site.
            Assert.Contains("login=\"CORP\\alice\"", projects.Substring(0, projects.IndexOf("</site>")));
        }

        // rewrites the metadata of a staged file (its length, then the UTF-16 XML, then the rest)
        static void EditMetadata(string staged, Func<string, string> edit)
        {
            // For example, suppose an edit makes metadata of 100 bytes 120 bytes long. The new
            // file starts with 120, then the edited XML, then the content that followed the old 4
            // + 100 bytes.
            byte[] data = File.ReadAllBytes(staged);
            int xmlLength = BitConverter.ToInt32(data, 0);
            byte[] xml = Encoding.Unicode.GetBytes(edit(Encoding.Unicode.GetString(data, 4, xmlLength)));
            File.WriteAllBytes(staged, BitConverter.GetBytes(xml.Length).Concat(xml).Concat(data.Skip(4 + xmlLength)).ToArray());
        }

        [Fact]
        public void RestoreOfAnAreaDocumentLibraryCreatesADocumentLibrary()
        {
            string farm = NewFarm(), output, list = Path.Combine(farm, "list.bin");
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "Shared Documents", "-", list));
            // a library backed up from a portal area carries the area document library marker
            EditMetadata(list, xml => xml.Replace("</FolderMetaData>", "<AreaDocumentLibrary>yes</AreaDocumentLibrary></FolderMetaData>"));
            Assert.Equal(0, Run(farm, out output, "doc-restore", list, Vs, Site, "http://intranet/it", "Shared Documents", "-"));
            // The restored library appears as a DocumentLibrary with the description shown.
            Assert.Contains("title=\"Shared Documents\" type=\"DocumentLibrary\" description=\"PelveVel Created\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        [Fact]
        public void RestoreOfAnOlderWebBackupWithoutParentSiteUrlAddsTheWeb()
        {
            string farm = NewFarm(), output, web = Path.Combine(farm, "web.bin");
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "-", "-", web));
            // Removing ParentSiteUrl makes the backup look like an older one that lacked that
            // element.
            EditMetadata(web, xml => xml.Replace("<ParentSiteUrl>http://intranet</ParentSiteUrl>", ""));
            Assert.Equal(0, Run(farm, out output, "doc-restore", web, Vs, "http://intranet/sites/projects", "http://intranet/sites/projects", "-", "-", "outofplace"));
            Assert.Contains("url=\"http://intranet/sites/projects/intranet\" title=\"Intranet\"", File.ReadAllText(Path.Combine(farm, "farm.xml")));
        }

        [Fact]
        public void OutOfPlaceRestoreOfAWebWhoseRoleNameHoldsAnAmpersand()
        {
            string farm = NewFarm(), output, web = Path.Combine(farm, "web.bin"), xml = Path.Combine(farm, "farm.xml");
            // The role name holds an escaped ampersand, which the backup XML and the restore must
            // carry through.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("title=\"Intranet\">", "title=\"Intranet\"><role name=\"Editors &amp; Reviewers\" mask=\"3\"><member login=\"CORP\\bob\" /></role>"));
            Assert.Equal(0, Run(farm, out output, "doc-backup", Vs, Site, Web, "-", "-", web));
            // the users' role names go into the web's backup XML, which the restore parses
            Assert.Equal(0, Run(farm, out output, "doc-restore", web, Vs, "http://intranet/sites/projects", "http://intranet/sites/projects", "-", "-", "outofplace"));
            string restored = File.ReadAllText(xml);
            // After the restore, the added web still has the role with its escaped name.
            Assert.Contains("<role name=\"Editors &amp; Reviewers\"", restored.Substring(restored.IndexOf("url=\"http://intranet/sites/projects/intranet\"")));
        }

        [Fact]
        public void UserScanListsTheGroupsAndUsersOfTheSites()
        {
            string farm = NewFarm(), output;
            // The user scan takes no arguments and lists groups and users from all the farm's
            // sites.
            Assert.Equal(0, Run(farm, out output, "doc-users"));
            Assert.Contains("Intranet Owners", output);
            Assert.Contains("CORP\\bob", output);
        }
    }
}
