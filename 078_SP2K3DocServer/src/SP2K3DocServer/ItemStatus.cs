/*
 * Item states numbered 0 to 2: None, Exists and VersionExists.
 */
namespace SP2K3DocServer
{
    public enum ItemStatus
    {
        None = 0,
        Exists = 1,
        VersionExists = 2,
    }
}
