namespace DM2WebLib
{
    /// <summary>
    /// Option masks written as strings of 52 '0' and '1' characters. Each position is one option,
    /// so length and positions must be kept exactly when editing.
    /// </summary>
    public struct ExtendedOptionConstants
    {
        public const string EXTENDED_OPTIONS = "0000000000000000000000000000000000000010010000000000";//<MQ_RESUBMITTED, MSG_IS_NOT_RCALL_VALIDATED, MQ_RETAINED_ON_FAILURE, MSG_IS_DCSMIME_SIGNED, MSG_ITEM_WAS_ARCHIVED, MQ_IS_PRESERVED, <MQ_WAS_DELETED>> 
        /// <summary>
        /// This differs from EXTENDED_OPTIONS by one extra '1' in position 47 counted from the
        /// left.
        /// </summary>
        public const string COMPLIANCE_SEARCH_EXTENDED_OPTIONS = "0000000000000000000000000000000000000010010000100000"; //includes MSG_IS_COMPLIANCE_SEARCH_RESULT
        /*EvolveRestoreOptions enum, refer QCInterface.hpp for the definition*/
        public const string REGULAR_SEARCH_EXT_OPTIONS_WITH_ZIP = "0000000000000000000000000000000000000010010100000000"; // includes MQ_RESTORE_TO_FS_MSG_ZIP
        public const string COMPLIANCE_SEARCH_EXT_OPTIONS_WITH_ZIP = "0000000000000000000000000000000000000010010100100000"; //includes MQ_RESTORE_TO_FS_MSG_ZIP and MSG_IS_COMPLIANCE_SEARCH_RESULT
        /*EvolveRestoreOptions enum Refer EvolveRestoreOptions in QCInterface.hpp*/
        public const string ER_EX_LGL_HLD_RUN = "0000000000000000000000000000000000000010010000110000"; //includes MSG_IS_COMPLIANCE_SEARCH_RESULT and MSG_RESTORE_TO_FOLDER_ONLY
        public const string ER_EX_LGL_HLD_SKIP_RESTORE = "0000000000000000000000000000000000000010010000101000"; //includes MSG_IS_COMPLIANCE_SEARCH_RESULT and MQ_SKIP_RESTORE only
        /// <summary>
        /// Only the last position is set.
        /// </summary>
        public const string ER_EX_LGL_HLD_IDX_FREE_RESTORE = "0000000000000000000000000000000000000000000000000001"; //includes ER_I_AM_IN_WEBSERVICE only
    }

}
