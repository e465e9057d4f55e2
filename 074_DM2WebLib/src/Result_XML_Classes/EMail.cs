/*
 * Holds one e-mail result as a flat set of header and attachment fields, and supplies the
 * EMailXMLBuilder and EMailXMLParser that turn it into and out of an eMail element. It has no
 * child nodes of its own: ValidateAgainstChildData refuses every child, while IsOptionalSubNode
 * reports any child type as optional. Fields start empty and are filled through the properties,
 * either by callers or by the parser as it reads attributes.
 */
namespace DM2WebLib.Result_XML_Classes
{
    using System;

    [Serializable()]
    public class EMail : dmResultBase
    {
        private string _mailBox;
        private string _subject;

        /// <summary>
        /// The constructor does not set this, so it stays at DateTime.MinValue until assigned; the
        /// builder writes that value as a receive time of 0.
        /// </summary>
        private DateTime _recieveTime;

        private string _links;
        private string _linkOwners;
        private string _attachedTo;
        private string _attachments;
        private string _to;
        private string _from;
        private string _cc;
        private string _bcc;
        private string _smtpTo;
        private string _smtpFrom;
        private string _smtpCC;
        private string _smtpBCC;
        private string _attachmentName;
        /// <summary>
        /// Kept as a raw integer; the builder writes it with ToString, and the parser replaces it
        /// only when the attribute parses as Int32.
        /// </summary>
        private int _messageFlags;

        public string MailBox
        {
            get { return _mailBox; }
            set { _mailBox = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public DateTime RecieveTime
        {
            get { return _recieveTime; }
            set { _recieveTime = value; }
        }

        public string Links
        {
            get { return _links; }
            set { _links = value; }
        }

        public string LinkOwners
        {
            get { return _linkOwners; }
            set { _linkOwners = value; }
        }

        public string AttachedTo
        {
            get { return _attachedTo; }
            set { _attachedTo = value; }
        }

        public string Attachments
        {
            get { return _attachments; }
            set { _attachments = value; }
        }

        public string To
        {
            get { return _to; }
            set { _to = value; }
        }

        public string From
        {
            get { return _from; }
            set { _from = value; }
        }

        public string CC
        {
            get { return _cc; }
            set { _cc = value; }
        }

        public string BCC
        {
            get { return _bcc; }
            set { _bcc = value; }
        }

        public string SMTPTo
        {
            get { return _smtpTo; }
            set { _smtpTo = value; }
        }

        public string SMTPFrom
        {
            get { return _smtpFrom; }
            set { _smtpFrom = value; }
        }

        public string SMTPCC
        {
            get { return _smtpCC; }
            set { _smtpCC = value; }
        }

        public string SMTPBCC
        {
            get { return _smtpBCC; }
            set { _smtpBCC = value; }
        }
        
        public string AttachmentName
        {
            get { return _attachmentName; }
            set { _attachmentName = value; }
        }

        public int MessageFlags
        {
            get { return _messageFlags; }
            set { _messageFlags = value; }
        }

        /// <summary>
        /// Every string starts null so that the builder's SMTP fallbacks apply: with SMTPTo left
        /// null, the smtpto attribute carries the To value instead.
        /// </summary>
        public EMail()
        {
            _mailBox = null;
            _subject = null;
            _links = null;
            _linkOwners = null;
            _attachedTo = null;
            _attachments = null;
            _to = null;
            _from = null;
            _cc = null;
            _bcc  = null;
            _smtpTo = null;
            _smtpFrom = null;
            _smtpCC = null;
            _smtpBCC = null;
            _attachmentName = null;
            _messageFlags = 0;            
        }

        protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
        {
            // A newly constructed builder is never null, so this returns true.
            xmlbuilder = new EMailXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new EMailXMLParser();
            return true;
        }

        /// <summary>
        /// No field is required, so an EMail with every property unset still passes.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            return true;
        }

        /// <summary>
        /// Any child structure is refused, since an e-mail result carries no sub-nodes.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
        {
	        return ValidationReturnTypes.error;
        }

        /// <summary>
        /// Returns true for every type, so a missing child of any kind is never an error here.
        /// </summary>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            return true;
        }
	
    }
}
