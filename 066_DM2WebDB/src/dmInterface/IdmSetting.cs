#region


#endregion

namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// This interface holds all the setting and presetting functions used by the application
    /// </summary>
    public interface IdmSetting
    {
        #region Methods

        /// <summary>
        /// This function is used aggregate all the user specific, default presettings and settings and return</summary>
        /// <param name="settingName">Name of the setting corresponding the xml tag</param>
        /// <returns>Resultset containing the setting name and value</returns>
        object GetSetting(string settingName);

        #endregion
    }
}
