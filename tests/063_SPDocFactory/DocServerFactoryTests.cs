using System.IO;
using SPDocFactory;
using Xunit;

namespace Tests.SPDocFactoryTests
{
    public class DocServerFactoryTests
    {
        [Fact]
        public void LoadFailsAndHandsOutNothingWhenTheModuleIsMissing()
        {
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "docfactory-empty")).FullName;
            DocServerFactory factory = DocServerFactory.Instance;
            Assert.False(factory.Load2003Assembly(78, bin));
            Assert.Null(factory.BackupObjectV2);
            Assert.False(factory.Load2003Assembly(5, bin));
        }
    }
}
