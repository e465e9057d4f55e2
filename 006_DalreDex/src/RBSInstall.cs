using System;
using System.Collections.Generic;


namespace DalreDex
{
    /// <summary>
    /// A default instance has null strings and a null StatusList, a zero size, and bRBSEnabled
    /// equal to RBSType.Invalid, since that member is zero.
    /// </summary>
    public struct RBSProperties
    {
        public String sWebApplicaton;
        public String sDatabaseName;
        public String sRBSCacheLocation;
        public RBSType bRBSEnabled;
        public long                                   nMinimumBlobStorageSize;
        public Dictionary<string, string>             StatusList;
        public string                                   sDatabaseServer;
    };

    public enum RBSType
    {
        Invalid = 0,
        Pelvevel = 1,
        Others = 2
    }
    public enum Status
    {
        None =0,
        /// <summary>
        /// The values after None are distinct powers of two, so several can be combined with
        /// bitwise OR and tested separately.
        /// </summary>
        Failed = 1,
        Started = 2,
        Initialize = 4,
        Msi = 8,
        CVRBSProvider = 16,
        Running = 32,
        RBSEnabled = 64
    }
}
