// Stands in for the document server (Microsoft.SharePoint.dll): elevation. The stand-in farm has no accounts
// to switch to, so the code runs as the calling process.
namespace Microsoft.SharePoint
{
    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}
