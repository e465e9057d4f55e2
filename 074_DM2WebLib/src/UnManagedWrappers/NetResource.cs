/*
 * Sequential layout marshals the class field by field, so the order and types must match the
 * native NETRESOURCE. Because it is a class, it is passed by reference, which gives
 * WNetAddConnection2 the pointer it expects.
 */
using System.Runtime.InteropServices;

namespace DM2WebLib.UnManagedWrappers
{
    /// <summary>The NETRESOURCE block that mpr.dll's WNetAddConnection2 takes by pointer.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class NetResource
    {
        public ResourceScope Scope;
        public ResourceType ResourceType;
        public ResourceDisplaytype DisplayType;
        public int Usage;
        public string LocalName;
        public string RemoteName;
        public string Comment;
        public string Provider;
    }

    /// <summary>
    /// A new NetResource starts with DisplayType Generic, since 0 is the default value of an enum
    /// field.
    /// </summary>
    public enum ResourceDisplaytype
    {
        Generic = 0x0,
        Domain = 0x01,
        Server = 0x02,
        Share = 0x03,
        File = 0x04,
        Group = 0x05,
        Network = 0x06,
        Root = 0x07,
        Shareadmin = 0x08,
        Directory = 0x09,
        Tree = 0x0a,
        Ndscontainer = 0x0b
    }
}
