/*
 * Maps readable names to the short field keys stored in the search result index. The keys cover
 * common item fields, mail properties, ownership and ACL fields, and index-specific fields.
 * Several names share one key, so reading either name returns the same field, and changing that
 * key moves both names.
 */
using System;
using System.Linq;

namespace DM2WebLib
{
    #region Result Index Profile Fields
    public struct ResultIndexProfileFields
    {
        public const string APPTYPE = "atyp";
        public const string COMMCELLNO = "ccn";
        public const string CLIENTID = "clid";
        public const string APPID = "apid";
        public const string PROCESSINGERROR = "err";
        public const string SIZEINKB = "szkb";
        public const string MODIFIEDTIME = "mtm";
        public const string JOBID = "jid";
        public const string CIJOBID = "cijid";
        public const string BACKUPTIME = "bktm";
        public const string BODY = "body";
        public const string AFILEID = "afid";
        public const string AFILEOFFSET = "afof";
        public const string AFILELENGTH = "afln";

        public const string FAST_TAGS = "tags";
        public const string FAST_TAGUSERPAIRS = "tagusers";

        //exchange mail properties
        public const string EMAIL_MBNAME = "mbox";
        /// <summary>
        /// Subject and FILE_NAME both read the conv key, so one field holds the title of either a
        /// mail or a file.
        /// </summary>
        public const string EMAIL_SUBJECT = "conv";
        public const string FILE_NAME = "conv";
        /// <summary>
        /// The receive time of a mail shares the mtm key with MODIFIEDTIME.
        /// </summary>
        public const string EMAIL_RECEIVETIME = "mtm";
        public const string EMAIL_ATTACHEDTO = "atto";
        public const string EMAIL_ATTACHMENTS = "atts";
        public const string EMAIL_TO = "to";
        public const string EMAIL_FROM = "from";
        public const string EMAIL_CC = "cc";
        public const string EMAIL_BCC = "bcc";
        public const string LINKS = "lnks";
        public const string LINKOWNERS = "lnkows";
        public const string EMAIL_SMTPTO = "tosmtp";
        public const string EMAIL_SMTPFROM = "fmsmtp";
        public const string EMAIL_SMTPCC = "ccsmtp";
        public const string EMAIL_SMTPBCC = "bcsmtp";
        public const string EMAIL_RECIPIENTLIST = "rclst";
        public const string EMAIL_FROMRECIPIENTLIST = "fmrclst";
        public const string EMAIL_ATTACHMENTNAME = "attname";
        public const string EMAIL_MSGFLAGS = "msgflags";

        //lotus messages
        public const string OWNER = "cvowner";
        public const string FILE_READACLS = "cvreadacls";
        public const string FILE_DENYACLS = "cvdenyacls";

        //exchange mail and file fast body
        public const string FAST_URL = "url";
        public const string FAST_RANK = "rank";
        public const string FAST_TEASER = "teaser";
        /// <summary>
        /// Same body key as BODY, so leaving one name out of a field list also leaves out the
        /// other.
        /// </summary>
        public const string FAST_DYNTEASER = "body";//don't retrieve this field
        public const string FAST_VIEWSOURCEURL = "viewsourceurl";
        public const string FAST_HTMLSOURCE = "htmlsource";
        public const string FILE_CREATEDTIME = "crtm";
        public const string FILE_ACCESSEDTIME = "actm";
        public const string SIZENAVIGATOR = "sizenavigator";
        public const string FAST_MIME = "contenttype";

        public const string CISTATE = "cistate";
        public const string CONTENTID = "contentid";
        public const string CVFASTID = "cvfastid";


        public const string DCFLAGS = "dcflags";

        /// <summary>
        /// Same keys as FAST_TAGUSERPAIRS and FAST_TAGS, so either pair of names reaches the same
        /// fields.
        /// </summary>
        public const string USERTAGPAIRS = "tagusers";
        public const string TAGS = "tags";
        
        
        public const string FOLDER="folder";
    }
    #endregion Result Index Profile Fields
}
