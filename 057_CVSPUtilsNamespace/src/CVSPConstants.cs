namespace CVSPUtilsNamespace
{
    /// <summary>
    /// Shared path prefixes; both forms name the same farm marker, with and without the leading
    /// backslash, and path code compares against each.
    /// </summary>
    public class CVSPConstants
    {
        public const string S_FARM = "Farm";
        public const string S_MB_PREFIX_BACK_SLASH = @"\MB";
        public const string S_MB_PREFIX = @"MB";
        // the buffer the agent servers fill per Read call (the site-level servers allocate the same 128 KB)
        public const int CV_COMPUTE_DEFAULT_IO_SIZE = 131072;
    }
}
