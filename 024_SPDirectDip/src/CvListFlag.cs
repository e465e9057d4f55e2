/*
 * Defines long flag constants for lists. Most are single powers of two, but DraftVersion (524416)
 * equals MajorVersion (128) plus 524288.
 */
namespace SPDirectDip
{
    internal class CvListFlag
    {
        public const long AttchmentsEnabled = 8L;
        public const long RequireCheckout = 262144L;
        public const long AllowContentTypes = 4194304L;
        public const long EnableModeration = 10486784L;
        public const long DefaultItemOpen = 268435456L;
        public const long EnableFolderCreation = 536870912L;
        public const long Crawl = 34359738368L;
        public const long MajorVersion = 128L;
        public const long DraftVersion = 524416L;
    }
}
