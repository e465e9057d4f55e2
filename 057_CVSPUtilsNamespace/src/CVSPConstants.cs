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
    }
}
