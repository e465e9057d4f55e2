namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Size 0x94 is 148 decimal; the int field covers four bytes, the layout reserves the rest.
    /// </summary>
    [NativeCppClass, MiscellaneousBits(0x41), DebugInfoInPDB, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=148)]
    internal struct CVSPOptHeader
    {
        // Fields
        private int storage;
    }
}
