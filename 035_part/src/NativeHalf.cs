// The native half of the remote-browse module (035): its native types and entry points, declared from the call sites; no bodies.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

// GetBrowseInstance allocates 664 bytes for one SoldeRa
[NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 664)]
internal unsafe struct SoldeRa { }
[NativeCppClass, StructLayout(LayoutKind.Sequential)]
internal unsafe struct RemoteBrowseObject { }
namespace stlp_std
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ct { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct uc { }
}
// the native EVGui messages of the browse calls; the managed EVGuiMsg library holds the XML messages, none of these names
namespace EVGuiMsg
{
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BrowseReq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RemoteBrowseDeInitReq { }
    [NativeCppClass, StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RemoteBrowseDeInitResp { }
}
unsafe partial class Module1
{
    [MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    internal static extern SoldeRa* dek(SoldeRa* p0);
}
