/*
 * Shared enums and constants: process result, call mode, query type, package visibility flags,
 * saved-state attributes, REST parameter names, request sources and intra-field operators.
 */
using System.Web;

namespace DM2WebLib
{
    #region Enums

    public enum ProcessExitCode
    {
        Success,
        Warning,
        Failed
    };

    /// <summary>
    /// Values start at 1, so default(CALLMODE) is 0 and matches no named mode.
    /// </summary>
    public enum CALLMODE
    {
        WEBMODE = 1,
        SERVICEMODE = 2
    };

    public enum QueryType
    {
        Any,
        Exact_Phrase,
        All,
        Boolean
    };

    #endregion

    #region Data Contracts

    #region Constants
    public struct CultureConstants
    {
        public const string US_CULTURE = "en-US";
    }

    /// <summary>
    /// Each flag is a single bit and they can be OR-ed together; VisibleTo with EarlyPreviewUsers
    /// gives 0x0005.
    /// </summary>
    public struct PackageUserFlag
    {
        public const int VisibleTo = 0x0001;
        public const int NotVisibleTo = 0x0002;
        public const int EarlyPreviewUsers = 0x0004;
        public const int NotificatonUsers = 0x0008;
    }

    /// <summary>
    /// Each attribute uses its own bit, so SystemSaved OR SoftDeleted gives 5.
    /// </summary>
    public enum DCAttribute
    {
        None = 0x0000,
        SystemSaved = 0x0001,
        AdminSaved = 0x0002,
        SoftDeleted = 0x0004
    } // DataContractAttribute

    public struct IRestParamName
    {
        public const string SEARCH_KEYWORD = "SEARCH_KEYWORD";
        public const string COMMCELL_ID = "COMMCELL_ID";
        public const string SUBCLIENT_ID = "SUBCLIENT_ID";
        public const string MODIFIED_TIME = "MODIFIED_TIME";
        public const string ITEM_PATH = "ITEM_PATH";
        public const string COMMCELL_NUMBER = "COMMCELL_NUMBER";
        public const string ITEM_SIZE = "ITEM_SIZE";
        public const string CLIENT_ID = "CLIENT_ID";
        public const string GET_FULL_IMAGE = "GET_FULL_IMAGE";
    }

    /// <summary>
    /// The names galaxy and web spell the same text as QUERYSOURCE_GALAXY and QUERYSOURCE_WEB, so
    /// ToString yields those values.
    /// </summary>
    public enum FastRequestSource
    {
        none,
        galaxy,
        web,
        PowerRestore
    }

    #endregion


    #region Enums
    /// <summary>
    /// Enumeration supporting different intra field relational 
    /// operators available to users
    /// containsAll => All terms
    /// containsAny => Any of the terms
    /// doesnotContain => Exclude the terms that we do not want
    /// exactPhrase => Can search this object to exact match
    /// </summary>
    /// 
    public enum IntraFieldRelationOperator
    {
        /// <summary>
        /// Implicit values 0 to 3 follow the order of the INTRAOPERATOR codes "0" to "3", so the
        /// int value turned into a string gives the matching code; reordering these members would
        /// break that.
        /// </summary>
        containsAll,
        containsAny,
        doesnotContain,
        exactPhrase
    }
    #endregion

    #endregion
}
