/*
 * Declares an opaque value type of 0x858 bytes with no managed fields, used only through pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size=0x858), DebugInfoInPDB, MiscellaneousBits(0x40), NativeCppClass, UnsafeValueType]
internal struct NativePasswordState
{
}
