/*
 * Tests the GCHandle slots through which the native side holds a bridge server. CopyHandle gives
 * the target slot a new handle to the same object. AssignHandle points a slot at another bridge
 * and throws InvalidCastException for a non-bridge object, leaving the slot as it was. FreeHandle
 * zeroes the slot.
 */
extern alias bridgemodule;
using System;
using System.Runtime.InteropServices;
using SPV2BridgeServer;
using Xunit;
using Module1 = bridgemodule::Module1;
using SPV2BridgeHandle = bridgemodule::SPV2BridgeHandle;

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
            // Each handle is stored as a long so its address can be passed as an SPV2BridgeHandle
            // pointer.
            long slot = (long)GCHandle.ToIntPtr(GCHandle.Alloc(first)), copy = 0;
            long other = (long)GCHandle.ToIntPtr(GCHandle.Alloc(second)), text = (long)GCHandle.ToIntPtr(GCHandle.Alloc("no bridge"));
            Module1.CopyHandle((SPV2BridgeHandle*)&copy, (SPV2BridgeHandle*)&slot);
            // A copy is a separate handle with a different value that still resolves to the same
            // bridge.
            Assert.NotEqual(slot, copy);
            Assert.Same(first, Module1.GetBridgeInterface((SPV2BridgeHandle*)&copy));
            Module1.AssignHandle((SPV2BridgeHandle*)&copy, (SPV2BridgeHandle*)&other);
            Assert.Same(second, Module1.GetBridgeInterface((SPV2BridgeHandle*)&copy));
            // Reassigning the copy leaves the original slot pointing at the first bridge.
            Assert.Same(first, Module1.GetBridgeInterface((SPV2BridgeHandle*)&slot));
            bool refused = false;
            // The text handle does not hold a bridge, so assignment must throw. The check at the
            // next step then shows the copy still holds the second bridge.
            try { Module1.AssignHandle((SPV2BridgeHandle*)&copy, (SPV2BridgeHandle*)&text); } catch (InvalidCastException) { refused = true; }
            Assert.True(refused);
            Assert.Same(second, Module1.GetBridgeInterface((SPV2BridgeHandle*)&copy));
            Module1.FreeHandle((SPV2BridgeHandle*)&copy);
            Assert.Equal(0L, copy);
        }
    }
}
