/*
 * Enum naming server kinds; None (0) is the default.
 */
namespace DM2WebLib
{
    #region Enums
    
    public enum DCServerType
    {
        None = 0,
        WebServer = 1,
        NetworkFileServer = 2
    }
    #endregion
}
