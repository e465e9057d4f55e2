extern alias fsr;
using System;
using Xunit;
using Module1 = fsr::Module1;

namespace Tests.FsRestoreLayer
{
    public unsafe class FsRestoreLayerTests
    {
        [Fact]
        public void JobClientHandleHoldsTheClientUntilFreedAndRefusesASecondFree()
        {
            long slot = 0;
            fsr::JobClientHandle* handle = (fsr::JobClientHandle*)&slot;
            var client = new fsr::TelleVia.RALNEREXJobClient();
            Module1.AllocJobClientHandle(handle);
            Assert.Null(Module1.GetJobClientTarget(handle));
            Module1.SetJobClientTarget(handle, client);
            Assert.Same(client, Module1.ReadJobClient(handle));
            Module1.FreeJobClientHandle(handle);
            Assert.Equal(0, slot);
            bool refused = false;
            try { Module1.FreeJobClientHandle(handle); } catch (InvalidOperationException) { refused = true; }
            Assert.True(refused);
        }

        [Fact]
        public void ClientKindsAreSortedByTheirCodes()
        {
            uint document = 42, other = 35;
            Assert.True(Module1.IsDocumentAppType(&document));
            Assert.False(Module1.IsDocumentAppType(&other));
            Assert.Equal(0, Module1.NtFactoryIsNonWindowsOs(null, 213));
            Assert.Equal(1, Module1.NtFactoryIsNonWindowsOs(null, 1));
            // A non-Windows client is foreign before the native platform check is asked.
            Assert.Equal(1, Module1.NtFactoryIsForeignClient(null, 1, 0));
            Assert.True(Module1.NtFactoryIsPortableUnicode(null, 8));
            Assert.False(Module1.NtFactoryIsPortable(null, 8));
        }

        [Fact]
        public void StringCopyRejectsACountOutsideTheBufferRange()
        {
            char* dest = stackalloc char[4];
            Assert.Equal(-2147024809, Module1.StringCchCopyW(dest, 0, dest));
            Assert.Equal(-2147024809, Module1.StringCchCopyW(dest, 2147483648ul, dest));
            Assert.Equal(0, Module1.StringValidateDestA(null, 260, 260));
            Assert.Equal(-2147024809, Module1.StringValidateDestA(null, 261, 260));
        }
    }
}
