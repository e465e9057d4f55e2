
namespace TMMsgMsg
{
    /// <summary>
    /// The kind of farm item a SharePointMetaData restore option is for. The XML carries the
    /// member name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "SharePointMetaDataType")]
    public enum SharePointMetaDataType
    {
        WEBAPPLICATION,

        DATABASE,

        WEBAPPLICATIONAPPPOOL,

        WINSERVICE,

        CENTRALADMIN,

        PASSWORD,

        CONFIGURATIONDATABASE,

        CENTRALADMINCONFIG,

        CONFIGSERVICEINSTANCE,

        CENTRALADMIN_CONTENT,
    }

    public static class Msg
    {
        /// <summary>
        /// The backup level the agent passes; full is 1, as CVSPUtilsNamespace.CVspBackupLevel.FULL
        /// (0 stands for a restore).
        /// </summary>
        public enum CVSPBackupJobType
        {
            BackupFull = 1,
        }

        /// <summary>
        /// Ids of the agent's message catalogue. The catalogue is not in the tree and no part spells
        /// these two as numbers, so they carry no catalogue number of their own here.
        /// </summary>
        public enum MessageID
        {
            STIMoreInfoForError,

            STIMoreInfoForSPErrors,
        }
    }
}
