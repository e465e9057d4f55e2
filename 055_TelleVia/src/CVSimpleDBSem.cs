/*
 * Sized at 8 bytes for a native C++ type, so its one long field spans the whole layout with
 * nothing reserved.
 */
namespace TelleVia
{
    using Microsoft.VisualC;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct CVSimpleDBSem
    {
        // Fields
        private long storage;
    }
}
