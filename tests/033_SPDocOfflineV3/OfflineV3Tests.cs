extern alias ddv3;
using ddv3::SPDirectDip;
using Xunit;

namespace Tests.SPDocOfflineV3
{
    // the 2007 offline reader's own rules: which lists the browse leaves out, and how a folder path splits
    public class OfflineV3Tests
    {
        /// <summary>
        /// The subclass exposes the reader's protected list filter and path split.
        /// </summary>
        class Reader : global::SPDocOfflineV3.CSPDocOfflineV3
        {
            /// <summary>
            /// True means the list stays in the browse.
            /// </summary>
            public bool Filter(CvSPListTemplateType t) { return FilterList("", t); }
            public string Part(string path, int part) { return GetFolderNameOrTitleFromPath(path, part); }
        }

        [Fact]
        public void TasksAndWikiListsAreLeftOutOfTheBrowse()
        {
            Reader r = new Reader();
            Assert.False(r.Filter(CvSPListTemplateType.Tasks));
            Assert.False(r.Filter(CvSPListTemplateType.WebPageLibrary));
            Assert.True(r.Filter(CvSPListTemplateType.DocumentLibrary));
            Assert.Equal(3, r.GetSPVersion());
        }

        [Fact]
        public void FolderPathSplitsIntoListAndFolderBelowIt()
        {
            Reader r = new Reader();
            // Part 0 is the text before the first backslash.
            Assert.Equal("Shared Documents", r.Part("Shared Documents\\a/b", 0));
            // Part 101 is everything after the first backslash, with its forward slashes kept.
            Assert.Equal("a/b", r.Part("Shared Documents\\a/b", 101));
            // A path with no backslash has an empty folder part.
            Assert.Equal("", r.Part("Shared Documents", 101));
        }
    }
}
