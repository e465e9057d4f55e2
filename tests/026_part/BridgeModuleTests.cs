extern alias bridgemodule;
using System;
using System.Runtime.InteropServices;
using SPV2BridgeServer;
using Xunit;
using Module1 = bridgemodule::Module1;
using es = bridgemodule::es;

namespace Tests.BridgeModule
{
    // the GCHandle slots through which the native agent holds a bridge server
    public unsafe class BridgeModuleTests
    {
        [Fact]
        public void SlotGivesBackItsBridgeAndRefusesAnotherType()
        {
            InterfaceImplementation first = new InterfaceImplementation(), second = new InterfaceImplementation();
            GC.SuppressFinalize(first); GC.SuppressFinalize(second); // their destructors write to a console that is gone at exit
            long slot = (long)GCHandle.ToIntPtr(GCHandle.Alloc(first)), copy = 0;
            long other = (long)GCHandle.ToIntPtr(GCHandle.Alloc(second)), text = (long)GCHandle.ToIntPtr(GCHandle.Alloc("no bridge"));
            Module1.CopyHandle((es*)&copy, (es*)&slot);
            Assert.NotEqual(slot, copy);
            Assert.Same(first, Module1.GetBridgeInterface((es*)&copy));
            Module1.AssignHandle((es*)&copy, (es*)&other);
            Assert.Same(second, Module1.GetBridgeInterface((es*)&copy));
            Assert.Same(first, Module1.GetBridgeInterface((es*)&slot));
            bool refused = false;
            try { Module1.AssignHandle((es*)&copy, (es*)&text); } catch (InvalidCastException) { refused = true; }
            Assert.True(refused);
            Assert.Same(second, Module1.GetBridgeInterface((es*)&copy));
            Module1.FreeHandle((es*)&copy);
            Assert.Equal(0L, copy);
        }
    }
}
