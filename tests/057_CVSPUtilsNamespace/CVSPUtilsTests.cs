/*
 * Tests the path helpers that pack web application, site collection, web and sub path into one
 * string and parse them back. It also tests the database path checks. A last test covers a SQLite
 * store of change tokens, written by one wrapper and read by another over the same folder.
 */
using System.IO;
using CVSPUtilsNamespace;
using Xunit;

namespace Tests.CVSPUtilsTests
{
    public class CVSPPathTests
    {
        [Fact]
        public void GeneratedPathParsesBackIntoItsLevels()
        {
            string path = CVSPPath.GeneratePath("http://portal", "/sites/hr", "/sites/hr/team", "Shared Documents/a.docx");
            CVSPPath.ParsePath(path, out string webApp, out string site, out string web, out string sub);
            Assert.Equal(("http://portal", "/sites/hr", "/sites/hr/team", "Shared Documents/a.docx"), (webApp, site, web, sub));
            // Nothing before the sub path contains '/', so the first three levels are not kept as
            // plain slashed text.
            Assert.DoesNotContain("/", path.Substring(0, path.IndexOf("Shared")));
        }

        [Fact]
        public void LevelsAfterAnEmptyOneAreDropped()
        {
            // An empty site collection cuts off the web and sub path, so both calls give the same
            // string.
            Assert.Equal(CVSPPath.GeneratePath("http://portal", "", "", ""), CVSPPath.GeneratePath("http://portal", "", "/web", "x"));
        }

        [Fact]
        public void RootSiteCollectionGivenAsUrlKeepsTheLevelsBelowIt()
        {
            // The root site collection given as its full url becomes "/", and the web url becomes
            // /hr, after a round trip through the string form.
            CVSPPath path = new CVSPPath(new CVSPPath("http://portal", "http://portal", "http://portal/hr", "Lists/Tasks").GetSPPath());
            Assert.Equal(("/", "/hr", "Lists/Tasks"), (path.GetSiteCollection(), path.GetWeb(), path.GetSubPath()));
        }

        [Fact]
        public void RelativePathAgainstItselfIsEmptyAndAgainstAPrefixSiblingWhole()
        {
            CVSPPath web = new CVSPPath("http://portal", "/sites/hr", "/sites/hr/team", "");
            Assert.Equal("", web.GetRelativeSPPath(web));
            // /sites/hr/te is a string prefix of the web's url but not its parent, so the relative
            // path is the whole path.
            Assert.Equal(web.GetSPPath(), web.GetRelativeSPPath(new CVSPPath("http://portal", "/sites/hr", "/sites/hr/te", "")));
        }
    }

    public class CVSPDBPathTests
    {
        // the constructors put the farm prefix in front, so the folder is recognised after it
        [Fact]
        public void GacFeatureAndSiteDefinitionPathsAreRecognised()
        {
            Assert.True(new CVSPDBPath(@"\MB\GACAssemblies\GAC_MSIL").IsPathForGacAsseblies());
            Assert.True(new CVSPDBPath(@"CustomFeatures\MyFeature").IsPathForCustomFeatures());
            Assert.True(new CVSPDBPath("SiteDefinitions", new CVSPDBPath(@"\MB")).IsPathForSiteDefinitions());
        }
    }

    public class ChangeTokenStoreTests
    {
        [Fact]
        public void StoresAndUpdatesTokensPerItem()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "chgtoken-" + Path.GetRandomFileName())).FullName;
            string err = "";
            using (var writer = new CVSPSqliteChangeTokenWrapper())
            {
                // The writer and the reader open the folder with opposite flags, and both use
                // number 7.
                Assert.True(writer.openDb(dir, 7, true, false));
                // The apostrophe in the key must survive the round trip through the database.
                Assert.True(writer.updateDb("doc'1", 7, "tok1", ref err));
                // A second update for the same key replaces tok1.
                Assert.True(writer.updateDb("doc'1", 7, "tok2", ref err));
            }
            using (var reader = new CVSPSqliteChangeTokenWrapper())
            {
                Assert.True(reader.openDb(dir, 7, false, true));
                string token = "none";
                Assert.True(reader.queryDb("doc'1", 7, ref token, ref err));
                Assert.Equal("tok2", token);
                token = "none";
                // A key that was never stored leaves the token unchanged.
                reader.queryDb("other", 7, ref token, ref err);
                Assert.Equal("none", token);
            }
            // Nothing was stored under 8 in this folder, so opening it with the reader's flags
            // fails.
            Assert.False(new CVSPSqliteChangeTokenWrapper().openDb(dir, 8, false, true));
        }
    }
}
