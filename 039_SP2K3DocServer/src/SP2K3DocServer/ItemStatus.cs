/*
 * Three item states, None, Exists and VersionExists, numbered 0 to 2.
 */
namespace SP2K3DocServer
{
    public enum ItemStatus
    {
        None,
        Exists,
        VersionExists,
    }
}
