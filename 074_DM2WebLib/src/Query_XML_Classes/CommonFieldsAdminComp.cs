/*
 * Holds the common admin search fields that the CFieldsAdminComp builder and parser translate to
 * and from XML. These are a browse time range, owner and owner-group name lists with their
 * relation operators, breakdown and search flags, and a map of service account credentials keyed
 * by lower-cased domain. As a query node it accepts only a single SearchClients child, marks that
 * child optional, and reports itself valid whatever its field values. Credentials holds one
 * account per domain, and the builder reads its internal fields directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DM2WebLib.Query_XML_Classes
{
    public class Credentials
    {
        internal string _adServiceUserName;
        internal string _adServicePassword;
        internal string _adServerName;
        internal bool _useSecureLDAP;

        internal Credentials( string username, string password , string adServerName , bool buseSecureLDAP )
        {
            _adServiceUserName = username;
            _adServicePassword = password;
            _adServerName = adServerName;
            _useSecureLDAP = buseSecureLDAP;
        }

        public string ADServiceUserName
        {
            get { return _adServiceUserName; }
            set { _adServiceUserName = value; }
        }

        public string ADServicePassword
        {
            get { return _adServicePassword; }
            set { _adServicePassword = value; }
        }

        public string ADServerName
        {
            get { return _adServerName; }
            set { _adServerName = value; }
        }

        public bool UseSecureLDAP
        {
            get { return _useSecureLDAP; }
            set { _useSecureLDAP = value; }
        }
    }

    public class CommonFieldsAdminComp : dmQueryBase
    {
        private DateTime _browseFromTime;
        private DateTime _browseToTime;
        /// <summary>
        /// Both InsertDomainCredentials overloads lower-case the key, so Corp and corp name the
        /// same entry. CredentialMap has no setter but returns this same dictionary, so callers can
        /// also change entries through it directly, without that lower-casing.
        /// </summary>
        private Dictionary<string, Credentials> _domainCredentialList;
        private List<string> _ownerList;
        private IntraFieldRelationOperator _ownerListIntraOperator;

        private List<string> _ownerGroupList;
        private IntraFieldRelationOperator _ownerGroupListIntraOperator;
        private bool _ownerGroupBreakdown;
        private bool _searchFileOwners;
        private bool _searchEmailOwners;

        public DateTime BrowseFromTime
        {
            get { return _browseFromTime; }
            set { _browseFromTime = value; }
        }

        public DateTime BrowseToTime
        {
            get { return _browseToTime; }
            set { _browseToTime = value; }
        }

        public List<string> OwnerList
        {
            get { return _ownerList; }
            set { _ownerList = value; }
        }

        public IntraFieldRelationOperator OwnerListIntraOperator
        {
            get { return _ownerListIntraOperator; }
            set { _ownerListIntraOperator = value; }
        }

        public List<string> OwnerGroupList
        {
            get { return _ownerGroupList; }
            set { _ownerGroupList = value; }
        }

        public IntraFieldRelationOperator OwnerGroupListIntraOperator
        {
            get { return _ownerGroupListIntraOperator; }
            set { _ownerGroupListIntraOperator = value; }
        }

        public bool OwnerGroupBreakdown
        {
            get { return _ownerGroupBreakdown; }
            set { _ownerGroupBreakdown = value; }
        }

        public bool SearchFileOwners
        {
            get { return _searchFileOwners; }
            set { _searchFileOwners = value; }
        }

        public bool SearchEmailOwners
        {
            get { return _searchEmailOwners; }
            set { _searchEmailOwners = value; }
        }

        public Dictionary<string, Credentials> CredentialMap
        {
            get { return _domainCredentialList; }
        }

        /// <summary>
        /// Every collection starts empty rather than null, and both times start at
        /// DateTime.MinValue. These are the values the builder writes and the parser keeps when the
        /// attributes are absent or invalid. The two operators keep their enum default.
        /// </summary>
        public CommonFieldsAdminComp()
        {
            _browseFromTime = DateTime.MinValue;
            _browseToTime = DateTime.MinValue;
            _domainCredentialList = new Dictionary<string, Credentials>();
            _ownerList = new List<string>();
            _ownerGroupList = new List<string>();
            _ownerGroupBreakdown = false;
            _searchEmailOwners = false;
            _searchFileOwners = false;
        }

        /// <summary>
        /// This method inserts a single item into a list, but if the item is already present
        /// in the list, it returns false, otherwise it returns true.
        /// </summary>
        /// <param name="itemList">List to insert item into</param>
        /// <param name="item">item to insert into list</param>
        /// <returns>true if the item is successfully added to the list, false otherwise</returns>
        private bool Insert(ref ArrayList itemList, string item)
        {
            // Matching ignores case under the invariant culture and skips null entries. So with
            // Owner1 already present, inserting owner1 returns false and leaves the list
            // unchanged.
            bool found = false;

            foreach (string listItem in itemList)
            {
                if (listItem == null) continue;
                found = listItem.Equals(item, StringComparison.InvariantCultureIgnoreCase);
                if (found)
                    break;
            }
            if (found)
            {
                return false;
            }
            else
            {
                itemList.Add(item);
                return true;
            }
        }


        public void InsertDomainCredentials(string adServiceUserName, string adServicePassword, string adServerName, bool useSecureLDAP)
        {
            // The name must have the form domain\account, split at the first backslash. corp\svc
            // gives domain corp and account svc, while a\b\c gives domain a and account b\c. A
            // name with no backslash throws ApplicationException.
            int pos = adServiceUserName.IndexOf('\\');

            if( pos < 0 )
                throw new ApplicationException(string.Format("Wrong service user name passed in, {0}", adServiceUserName));

            string domainName = adServiceUserName.Substring(0, pos);

            string servicename = adServiceUserName.Substring(pos + 1);

            // The domain is lower-cased with the current culture before it is used as the key.
            // Dictionary.Add throws ArgumentException if that domain already has credentials, so
            // corp\x after Corp\y fails.
            _domainCredentialList.Add(domainName.ToLower() , new Credentials(servicename, adServicePassword, adServerName , useSecureLDAP));
        }

        /// <summary>
        /// Takes the domain separately and stores the account name unsplit; the builder later
        /// writes it as domain\account. The same lower-casing and duplicate rule apply as in the
        /// other overload.
        /// </summary>
        public void InsertDomainCredentials(string domainName, string adServiceUserName, string adServicePassword, string adServerName, bool useSecureLDAP)
        {
            _domainCredentialList.Add(domainName.ToLower(), new Credentials(adServiceUserName, adServicePassword, adServerName, useSecureLDAP));
        }

        #region Protected Methods

        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            // Any child other than SearchClients yields error, which ValidateData turns into an
            // ApplicationException rather than a false return.
            if (queryStructure.GetType().ToString() == typeof(SearchClients).ToString())
                return ValidationReturnTypes.acceptable;
            return ValidationReturnTypes.error;
        }

        protected override bool CreateQueryBuilder(out DM2WebLib.IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new CFieldsAdminCompXMLBuilder();
            if (xmlbuilder != null)
                return true;
            else
                return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new CFieldsAdminCompXMLParser();
            if (xmlParser != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// No fields are checked, so AddQueryStructure accepts this node as a child whatever its
        /// values.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            return true;
        }

        /// <summary>
        /// Every child type is treated as single, so GetNode finds the SearchClients child and
        /// GetNodeList returns null. A second SearchClients is rejected in ValidateData.
        /// </summary>
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// The builder consults this when no SearchClients child exists; returning true lets it
        /// leave the element out instead of throwing.
        /// </summary>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            if (nodeType.ToString() == typeof(SearchClients).ToString())
                return true;
            return false;
        }
        #endregion
    }
}
