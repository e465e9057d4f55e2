/*
 * XML element names and fixed values shared by search request and response XML. They cover tags
 * for query fields and for tag and user lists, plus boolean and namespace values.
 */
using System;
using System.Linq;

namespace DM2WebLib
{
    public struct CommonXMLTags
    {
        public const String QUERY_ID = "searchRequestId";
        public const String FROM_RESULT_OFFSET = "fromResultOffset";
        public const String KEYWORDS = "keyWords";
        public const String SEARCHHINT = "searchHint";
        public const String SUBJECT = "subject";
        public const String TO = "to";
        public const String FROM = "from";
        public const String CC = "cc";
        public const String BCC = "bcc";
        /// <summary>
        /// Two constants sit on this line: XMLTAG is a separate constant from the eMail tag.
        /// </summary>
        public const String EMAIL = "eMail"; public const String XMLTAG = "xml";
        public const String JOBID = "jobId";
        public const String NAVIGATIONBRANCHID = "navigationBranchId";
        public const String SMTPTO = "smtpto";
        public const String SMTPFROM = "smtpfrom";
        public const String SMTPCC = "smtpcc";
        public const String SMTPBCC = "smtpbcc";

        public const String ATTACHMENTNAME = "attachmentName";

        public const string TAG = "tag";
        public const string TAGS = "tags";
        public const string INTRAOPERATOR = "intraoperator";
        /// <summary>
        /// Several tags join with ';', for example a;b, and a tag joins to its user with '/'.
        /// </summary>
        public const string TAG_SEPARATOR = ";";
        public const string TAG_USER_SEPARATOR = "/";

        public const string USERID = "userId";
        public const string TAGID = "id";
    }

    public struct CommonXMLValues
    {
        // Boolean mappings
        public const string TRUEINTVALUE = "1";
        public const string FALSEINTVALUE = "0";

        /// <summary>
        /// The standard W3C XML Schema instance namespace, used for xsi attributes.
        /// </summary>
        public const String XML_NS = "http://www.w3.org/2001/XMLSchema-instance";

        public const String PUSHERRORPREFIX = "C3V3F3A3I3L3D3D3O3C";
    }
}
