/*
 * Checks that IsStandardTemplateGallery accepts the values 111 and 123 and rejects 112 and 101.
 */
extern alias docbackup;
using Xunit;
using Module1 = docbackup::Module1;

namespace Tests.DocumentBackup
{
    public class DocumentBackupTests
    {
        [Fact]
        public void OnlyTheStandardTemplateGalleriesAreRecognised()
        {
            Assert.True(Module1.IsStandardTemplateGallery(111));
            Assert.True(Module1.IsStandardTemplateGallery(123));
            // Because 112, which lies between the two accepted values, is rejected, the check is
            // not a range.
            Assert.False(Module1.IsStandardTemplateGallery(112));
            Assert.False(Module1.IsStandardTemplateGallery(101));
        }
    }
}
