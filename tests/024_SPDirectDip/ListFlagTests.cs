extern alias ddv3;
using System;
using ddv3::SPDirectDip;
using Xunit;

namespace Tests.SPDirectDipV3
{
    // the list options the 2007 reader derives from the content database's list flags
    public class ListFlagTests
    {
        static CvSPList List(long flags) => new CvSPList("http://intranet/Docs", "Docs", "Docs", Guid.NewGuid(), "WSS_Content") { m_lFlags = flags };

        [Fact]
        public void VersioningIsOnWithEitherBitAndMinorOnlyWithItsOwn()
        {
            Assert.False(List(0).IsEnabledVersioning());
            Assert.True(List(0x80).IsEnabledVersioning());
            Assert.False(List(0x80).IsEnabledMinorVersioning());
            Assert.True(List(0x80000).IsEnabledMinorVersioning());
        }

        [Fact]
        public void InvertedBitsTurnOptionsOff()
        {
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
            Assert.False(new CvSPWeb("a/b", "http://intranet/a/b", web, parent, Guid.NewGuid(), "WSS_Content") { m_gFirstUniqueAncestorWebId = top }.HasUniquePermission());
            Assert.True(new CvSPWeb("a/b", "http://intranet/a/b", web, parent, Guid.NewGuid(), "WSS_Content") { m_gFirstUniqueAncestorWebId = web }.HasUniquePermission());
        }
    }
}
