/*
 * Gathers the parameter name strings used in requests as constants, and at type initialization
 * builds a private map from upper-case friendly keys to those parameter strings.
 */
using System.Collections.Generic;

namespace DM2WebLib
{
    public struct RestParamName
    {
        public const string REPLACE_IMAGE = "replaceimg";

        public const string SEARCH_KEYWORD = "keyword";
        public const string CLOUD_ID = "cloudId";
        public const string RETURN_TYPE = "returnType";
        public const string ATTACHMENT_ID = "attachmentId";

        public const string ENGINE_NAME = "engineName";

        public const string IS_THUMBNAIL_REQUEST = "isThumbnailReq";

        public const string ARCHIVE_FILE_ID = "afileid";

        public const string CCN = "ccn";

        public const string CCID = "ccid";

        /// <summary>
        /// The constant's name and value differ: SUBCLIENT_ID is the string "apid", not
        /// "subclientid".
        /// </summary>
        public const string SUBCLIENT_ID = "apid";

        public const string MODIFIED_TIME = "mtm";

        public const string ITEM_PATH = "docUrl";

        public const string ITEM_SIZE = "itemSize";

        public const string CLIENT_ID = "clientid";

        // Download / view full size image parameter name
        public const string GET_FULL_IMAGE = "getFullImage";

        // HTML , XML, THUMBNAIL, PREVIEW, HLS, MP4
        public const string EXPECTED_MIME_TYPE = "returnMimeType";

        /// <summary>
        /// delegateName is being added because ccn cannot be used for magic data actions
        /// </summary>
        public const string DELEGATE_NAME = "delegateName";

        /// <summary>
        /// Private map from friendly keys to parameter strings; within this struct it is written
        /// only by the static constructor.
        /// </summary>
        private static Dictionary<string, string> DotXFriendlyToActualArgument;

        static RestParamName()
        {
            // Uses the default string comparer, so keys are case-sensitive; indexer assignment
            // overwrites an existing key instead of throwing.
            DotXFriendlyToActualArgument = new Dictionary<string, string>();
            DotXFriendlyToActualArgument["SEARCH_KEYWORD"] = SEARCH_KEYWORD;
            // The friendly key differs from the constant name here: looking up "COMMCELL_ID" gives
            // CCID's value, "ccid". The other keys match their constant names.
            DotXFriendlyToActualArgument["COMMCELL_ID"] = CCID;
            DotXFriendlyToActualArgument["SUBCLIENT_ID"] = SUBCLIENT_ID;
            DotXFriendlyToActualArgument["MODIFIED_TIME"] = MODIFIED_TIME;
            DotXFriendlyToActualArgument["ITEM_PATH"] = ITEM_PATH;
            DotXFriendlyToActualArgument["CLIENT_ID"] = CLIENT_ID;

        }




    }
}
