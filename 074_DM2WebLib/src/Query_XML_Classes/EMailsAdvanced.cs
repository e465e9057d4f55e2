using System;
using System.Text;
using System.Collections.Generic;

using DM2WebLib.Utils;
using Pelvevel.Utils;

namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// One delegate entry: a user, the folders to search, and the operators for those folders and
    /// for user versus folders.
    /// </summary>
    public class DelegateInfo
    {
        public string user;
        public List<string> folders;

        public IntraFieldRelationOperator folderOperator;
        public IntraFieldRelationOperator userfolderOperator;

        public DelegateInfo(string usr, List<string> fldrs)
        {
            user = usr;
            folders = fldrs;
            // The defaults pair the user with folders using containsAll and match folders using
            // containsAny. Both constructors set the same defaults.
            userfolderOperator = IntraFieldRelationOperator.containsAll;
            folderOperator = IntraFieldRelationOperator.containsAny;
        }

        public DelegateInfo()
        {
            userfolderOperator = IntraFieldRelationOperator.containsAll;
            folderOperator = IntraFieldRelationOperator.containsAny;
        }
    }

    /// <summary>
    /// Two delegates are equal when their user names compare equal under the given
    /// StringComparison; folders and operators are ignored.
    /// </summary>
    public class DelegateInfoComparer : IEqualityComparer<DelegateInfo>
    {
        private StringComparison stringComparison;

        public DelegateInfoComparer(StringComparison scomparison)
        {
            stringComparison = scomparison;
        }

        public bool Equals(DelegateInfo lhsDelegate, DelegateInfo rhsDelegate)
        {
            bool delgateEquals = false;
            if (String.Compare(lhsDelegate.user, rhsDelegate.user, stringComparison) == 0)
            {
                delgateEquals = true;
            }

            return delgateEquals;
        }

        public int GetHashCode(DelegateInfo obj)
        {
            // Every entry returns the same hash, so equality rests only on Equals. This keeps
            // hashing consistent with case-insensitive comparisons.
            return 0;
        }
    }

    /// <summary>
    /// Implementation of the query structure for eMailsAdvanced query XML
    /// </summary>
    public class EMailsAdvanced : dmQueryBase
    {
        private string _subject;
        private IntraFieldRelationOperator _subjectIntraOperator;
        private string _to;
        private IntraFieldRelationOperator _toIntraOperator;
        private string _from;
        private IntraFieldRelationOperator _fromIntraOperator;
        private string _cc;
        private IntraFieldRelationOperator _ccIntraOperator;
        private string _bcc;
        private IntraFieldRelationOperator _bccIntraOperator;
        private string _folderPath;
        private IntraFieldRelationOperator _folderPathIntraOperator;
        private string _attachmentName;
        private IntraFieldRelationOperator _attachNameIntraOperator;
        private DateTime _receiveFromDate;
        private DateTime _receiveToDate;
        private List<string> _smtpAddresses;
        private IntraFieldRelationOperator _smtpAddrIntraOperator;
        private List<string> _recipientList;
        private IntraFieldRelationOperator _recipientListIntraOperator;

        public  List<DelegateInfo> Delegates {get { return _Delegates; } set { _Delegates = value; }}
        public IntraFieldRelationOperator DelegateOperator  {get { return _DelegateOperator; } set { _DelegateOperator = value; }}

        private List<DelegateInfo> _Delegates;
        private IntraFieldRelationOperator _DelegateOperator;
        


        /// <summary>
        /// Default constructor
        /// </summary>
        public EMailsAdvanced()
        {
            _bcc = "";
            _cc = "";
            _folderPath = "";
            _from = "";
            _subject = "";
            _to = "";
            // MinValue stands for "no date", and both the builder and ValidatePrivateData test for
            // it.
            _receiveFromDate = DateTime.MinValue;
            _receiveToDate = DateTime.MinValue;
            _smtpAddresses = new List<string>();
            _attachmentName = "";
            _recipientList = new List<string>();

            //Delegate list dafault values
            Delegates = new List<DelegateInfo>();
            // Delegates default to an empty list, matched with containsAny.
            DelegateOperator = IntraFieldRelationOperator.containsAny;
        }

        #region Public Properties
                
        /// <summary>
        /// The subject value used in the query
        /// </summary>
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// The intra operator to be used on the Subject String
        /// </summary>
        public IntraFieldRelationOperator SubjectIntraOperator
        {
            get { return _subjectIntraOperator; }
            set { _subjectIntraOperator = value; }
        }

        /// <summary>
        /// The value of the to metadata.
        /// </summary>
        /// <remarks>
        /// A plain, simple, string.
        /// </remarks>
        public string To
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>
        /// The value of the To emails, in a list
        /// </summary>
        public List<string> ToList
        {
            get
            {
                List<String> tempString = new List<string>();

                if (_to != null && _to.Length > 0)
                {
                    // Empty entries are dropped, so "a;;b;" gives ["a","b"]. A new list is built
                    // on every get, so adding to the result does not change To.
                    string[] tmp = _to.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        tempString.Add(tmp[i]);
                    }
                }

                return tempString;
            }
        }

        /// <summary>
        /// The intra operator to be used on the To String
        /// </summary>
        public IntraFieldRelationOperator ToIntraOperator
        {
            get { return _toIntraOperator; }
            set { _toIntraOperator = value; }
        }

        /// <summary>
        /// The value of the from metadata
        /// </summary>
        /// <remarks>
        /// A plain simple string
        /// </remarks>
        public string From
        {
            get { return _from; }
            set { _from = value; }
        }

        /// <summary>
        /// The intra operator to be used on the From String
        /// </summary>
        public IntraFieldRelationOperator FromIntraOperator
        {
            get { return _fromIntraOperator; }
            set { _fromIntraOperator = value; }
        }

        /// <summary>
        /// Get the from list
        /// </summary>
        public List<string> FromList
        {
            get
            {
                List<String> tempString = new List<string>();

                if (_from != null && _from.Length > 0)
                {
                    string[] tmp = _from.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        tempString.Add(tmp[i]);
                    }
                }

                return tempString;
            }
        }

        /// <summary>
        /// The value of the cc metadata
        /// </summary>
        /// <remarks>
        /// A semi colon separated string
        /// </remarks>
        public string CC
        {
            get { return _cc; }
            set { _cc = value; }
        }

        /// <summary>
        /// The value of the cc list
        /// </summary>
        public List<string> CCList
        {
            get
            {
                List<String> tempString = new List<string>();

                if (_cc != null && _cc.Length > 0)
                {
                    string[] tmp = _cc.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        tempString.Add(tmp[i]);
                    }
                }

                return tempString;
            }
        }

        /// <summary>
        /// The intra operator to be used on the CC String
        /// </summary>
        public IntraFieldRelationOperator CCIntraOperator
        {
            get { return _ccIntraOperator; }
            set { _ccIntraOperator = value; }
        }

        /// <summary>
        /// The value of the bcc metadata
        /// </summary>
        /// <remarks>
        /// A semi colon separated string
        /// </remarks>
        public string BCC
        {
            get { return _bcc; }
            set { _bcc = value; }
        }

        /// <summary>
        /// The value of the bcc list
        /// </summary>
        public List<string> BCCList
        {
            get
            {
                List<String> tempString = new List<string>();

                if (_bcc != null && _bcc.Length > 0)
                {
                    string[] tmp = _bcc.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        tempString.Add(tmp[i]);
                    }
                }

                return tempString;
            }
        }

        /// <summary>
        /// The intra operator to be used on the BCC String
        /// </summary>
        public IntraFieldRelationOperator BCCIntraOperator
        {
            get { return _bccIntraOperator; }
            set { _bccIntraOperator = value; }
        }

        /// <summary>
        /// The receiveFromDateTime value for the query
        /// </summary>
        public DateTime ReceiveFromDate
        {
            get { return _receiveFromDate; }
            set { _receiveFromDate = value; }
        }

        /// <summary>
        /// The receiveToDateTime value for the query
        /// </summary>
        public DateTime ReceiveToDate
        {
            get { return _receiveToDate; }
            set { _receiveToDate = value; }
        }

        /// <summary>
        /// The folder path
        /// </summary>
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }

        /// <summary>
        /// The intra operator to be used on the FolderPath String
        /// </summary>
        public IntraFieldRelationOperator FolderPathIntraOperator
        {
            get { return _folderPathIntraOperator; }
            set { _folderPathIntraOperator = value; }
        }

        /// <summary>
        /// The list of smtp addresses
        /// </summary>
        public List<String> SmtpAddresses
        {
            get { return _smtpAddresses; }
            set { _smtpAddresses = value; }
        }

        /// <summary>
        /// The intra operator to be used on the smptp addresses list
        /// </summary>
        public IntraFieldRelationOperator SmtpAddressesIntraOperator
        {
            get { return _smtpAddrIntraOperator; }
            set { _smtpAddrIntraOperator = value; }
        }

        /// <summary>
        /// The recipient list
        /// </summary>
        public List<string> RecipientList
        {
            get { return _recipientList; }
            set { _recipientList = value; }
        }

        /// <summary>
        /// A semi-colon delimited string
        /// </summary>
        public string RecipientListDelimString
        {
            get
            {
                // Items are joined with ";" and no trailing separator, so ["a","b"] gives "a;b".
                StringBuilder retString = new StringBuilder();
                bool firstLoopFlag = true;
                foreach (string item in _recipientList)
                {
                    if (!firstLoopFlag)
                    {
                        retString.Append(";");
                    }
                    retString.Append(item);
                    firstLoopFlag = false;
                }
                return retString.ToString();
            }
            set
            {
                // Setting this property appends to the existing list instead of replacing it. A
                // null value throws on Split.
                if (_recipientList == null)
                {
                    _recipientList = new List<string>();
                }
                string[] strArray = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string tmpstr in strArray)
                {
                    _recipientList.Add(tmpstr);
                }
            }
        }

        /// <summary>
        /// The intra operator to be used on the RecipientList.
        /// </summary>
        public IntraFieldRelationOperator RecipientListIntraOperator 
        {
            get { return _recipientListIntraOperator; }
            set { _recipientListIntraOperator = value; }
        }

        /// <summary>
        /// The attachment name 
        /// </summary>
        public string AttachmentName
        {
            get { return _attachmentName; }
            set { _attachmentName = value; }
        }

        /// <summary>
        /// The intra operator to be used on the AttachementName
        /// </summary>
        public IntraFieldRelationOperator AttachmentNameIntraOperator
        {
            get { return _attachNameIntraOperator; }
            set { _attachNameIntraOperator = value; }
        }

        #endregion

        /// <summary>
        /// Factory method to create the corresponding <see cref="IXMLBuilder"/> implementation for the current concrete Query Structure, viz. EMailsAdvanced.
        /// </summary>
        /// <param name="xmlbuilder"></param>
        /// <returns></returns>
        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new EMailsAdvancedXMLBuilder();
            if (null != xmlbuilder)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Factory method to create the corresponding <see cref="IXMLParser"/> implementation for the current concrete Query Structure, viz. EMailsAdvanced.
        /// </summary>
        /// <param name="xmlParser"></param>
        /// <returns></returns>
        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new EMailsAdvancedXMLParser();
            if (null != xmlParser)
                return true;
            else
                return false;
        }

        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            // An EMailsAdvanced child is reported as an error; any other child type is ignored.
            if (queryStructure.GetType().ToString() == typeof(EMailsAdvanced).ToString())
                return ValidationReturnTypes.error;
            else return ValidationReturnTypes.ignored;
        }

        public bool InsertDelegate(string delegateUser, List<string> delegateFolders)
        {
            // Delegate users are compared ignoring case in the current culture, so Insert sees
            // "Bob" and "bob" as the same delegate.
            DelegateInfoComparer comparer = new DelegateInfoComparer(StringComparison.CurrentCultureIgnoreCase);

            //Replace - with X. 
            delegateUser = delegateUser.Replace('-', 'X');


            if (Delegates == null)
            {
                Delegates = new List<DelegateInfo>();
            }

            return CollectionUtils.Insert<DelegateInfo, DelegateInfoComparer>(Delegates, new DelegateInfo(delegateUser, delegateFolders), comparer);
        }

        protected override bool ValidatePrivateData()
        {
            bool eMailsAdvancedHasData;
            // The structure is valid only when at least one criterion is set: a non-blank string,
            // a date other than MinValue, a non-empty list, or a delegate. _smtpAddresses and
            // _recipientList are dereferenced directly, so they must not be null.
            if ((_subject == null || _subject.Trim().Length == 0) && (_from == null || _from.Trim().Length == 0)
                    && (_to == null || _to.Trim().Length == 0) && (_cc == null || _cc.Trim().Length == 0)
                    && (_bcc == null || _bcc.Trim().Length == 0) && (_folderPath == null || _folderPath.Trim().Length == 0)
                    && _receiveFromDate == DateTime.MinValue && _receiveToDate == DateTime.MinValue && _smtpAddresses.Count == 0 
                    && _recipientList.Count == 0 && (_attachmentName == null || _attachmentName.Trim().Length == 0)
                    && (Delegates == null || Delegates.Count == 0))
            {
                eMailsAdvancedHasData = false;
            }
            else
            {
                eMailsAdvancedHasData = true;
            }

            if (eMailsAdvancedHasData == false)
            {
                return false;
            }
            else
                return true;
        }


        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // No child node type of this structure may appear more than once.
            return false;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            return true;
        }
    }
}
