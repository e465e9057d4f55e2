/*
 * Download choices, and the four kinds of principal that can be secured: CommCell or external
 * users and groups.
 */
namespace DM2WebLib
{
    #region Enums

    public enum DownloadAction
    {
        None,
        Download_Only,
        Download_And_Install
    } // DownloadAction

    public enum DCSecuredEntity
    {
        None = 0,
        CommCellGroup = 1,
        ExternalGroup = 2,
        CommCellUser = 3,
        ExternalUser = 4,
    }
    #endregion
}
