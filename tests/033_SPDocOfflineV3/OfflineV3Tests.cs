/*
 * Checks an offline list reader through a nested subclass that exposes its protected members for
 * list filtering, folder path splitting and item fetching. Each test builds its own reader, so no
 * state is shared between tests. The extern alias picks the assembly that supplies the list and
 * template types.
 */
extern alias ddv3;
using System;
using System.IO;
using System.Reflection;
using ddv3::SPDirectDip;
using Xunit;

namespace Tests.SPDocOfflineV3
{
    // the 2007 offline reader's own rules: which lists the browse leaves out, and how a folder path splits
    public class OfflineV3Tests
    {
        class Reader : global::SPDocOfflineV3.CSPDocOfflineV3
        {
            public bool Filter(CvSPListTemplateType t) { return FilterList("", t); }
            public string Part(string path, int part) { return GetFolderNameOrTitleFromPath(path, part); }
            public int Files(string file, CvSPList list) { string err = ""; return GetFilesInList(ref err, ref file, list, list.m_sTitle); }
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
            Assert.Equal("Shared Documents", r.Part("Shared Documents\\a/b", 0));
            // Part 101 yields everything after the first backslash, with forward slashes kept as
            // they are.
            Assert.Equal("a/b", r.Part("Shared Documents\\a/b", 101));
            // Without a backslash there is no folder part, so the result is empty.
            Assert.Equal("", r.Part("Shared Documents", 101));
        }

        [Fact]
        public void FailedItemFetchLeavesTheFileListClosed()
        {
            // a list whose root folder is known but whose items cannot be read (no content database here)
            CvSPList list = new CvSPList("http://intranet/Docs", "Docs", "Docs", Guid.NewGuid(), "WSS_Content") { m_nServerTemplate = (int)CvSPListTemplateType.DocumentLibrary };
            // Sets the private root folder field by reflection so the fetch gets past it and fails
            // on the items instead.
            typeof(CvSPList).GetField("m_ListAsFolder", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, new CvSPFolder { m_ParentList = list });
            string file = Path.GetTempFileName();
            Assert.ThrowsAny<Exception>(() => new Reader().Files(file, list));
            // Opening with FileShare.None throws if the failed fetch left a handle on the file
            // open.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            File.Delete(file);
        }
    }
}
