using Xunit;

namespace Tests.SP2K3DocServerTests
{
    // doc-browse runs without a job, so each browse lists its own level, also in the folder of the browse before
    public class BrowseTests
    {
        [Fact]
        public void TwoBrowsesInOneFolderGiveTwoListings()
        {
            string farm = DocServerTests.NewFarm(), output;
            Assert.Equal(0, DocServerTests.Run(farm, out output, "doc-browse", "http://intranet"));
            Assert.Contains("http://intranet/sites/projects", output);
            Assert.Equal(0, DocServerTests.Run(farm, out output, "doc-browse", "http://my.intranet"));
            Assert.Contains("http://my.intranet/personal/carol", output);
            Assert.DoesNotContain("http://intranet/sites/projects", output);
        }
    }
}
