/*
 * Binds to Active Directory over LDAP with a user's credentials, then resolves identity data for a
 * searched account. That data is its SID and SID history, its GUID, display name and mail
 * addresses, the groups it belongs to directly or through nesting, and the members nested under a
 * group. AuthenticateUser must run first, because it stores the login name and the naming-context
 * entry (_dNCEntry) that most lookup methods search from. Lazy properties compute their value for
 * _searchUserName on first read and keep it in a field until SearchUserName is set again.
 * Hierarchies are walked one level at a time by GetHierarcyDNs through GetPropertiesInNextLevel,
 * which batches DNs into OR filters. Results are shared across instances through CacheImpl, with a
 * static reader-writer lock around each re-check and add, and accessors then join the per-instance
 * lists with ';'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;
using System.Data;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebLib.DM2Cache;
using DM2WebLib.UnManagedWrappers;

namespace DM2WebLib.Security
{
    /// <summary>
    /// An instance keeps one LDAP binding and the data for one searched account at a time. Property
    /// getters and lookup methods write its fields without locking; only the shared CacheImpl
    /// updates go through the static lockObj.
    /// </summary>
    class ADAuthenticator
    {


        /// <summary>
        /// Bind paths are built from LDAPPROTOCOLPREFIX. When AuthenticateUser is asked for SSL, it
        /// keeps this prefix and adds AuthenticationTypes.Encryption to the DirectoryEntry instead.
        /// The remaining constants are LDAP attribute names, filter values and the Users container
        /// name.
        /// </summary>
        private const string LDAPPROTOCOLPREFIX = "LDAP://";
        private const string SECURELDAPPROTOCOLPREFIX = "LDAPS://";
        private const string OBJECTSID = "objectSid";
        private const string OBJECTGUID = "objectGUID";
        private const string OBJECTCLASS = "objectClass";
        private const string SMTP = "SMTP";
        private const string DISPLAYNAME = "displayName";
        private const string SAMACCOUNTNAME = "sAMAccountName";
        private const string SMTPMAILADDRESS = "mail";
        private const string USERPRINCIPALNAME = "userPrincipalName";
        private const string PROXYADDRESSES = "proxyAddresses";
        private const string DUMMYUSERGROUP = "Users";
        private const string MEMBEROF = "memberOf";
        private const string MEMBER = "member";
        private const string DEFAULTNAMINGCONTEXT = "defaultNamingContext";
        private const string CN = "cn";
        private const string DISTINGUISHEDNAME = "distinguishedName";
        private const string SIDHISTORY = "sIDHistory";
        private const string PRIMARYGROUPTOKEN = "primaryGroupToken";
        private const string PRIMARYGROUPID = "primaryGroupID";
        /// <summary>
        /// Set by initLogger, which the constructor calls first so that the constructor's closing
        /// debug call and every method can use it.
        /// </summary>
        EvDebugDM2Wrapper debug;

        /// <summary>
        /// These are mutable statics shared by all instances. EVERYONE_SID is the well-known SID
        /// for Everyone, which GetUserandGroupSIDS places after the user's own SID in each resolved
        /// result. msExchMasterAccountSid is the attribute GetResourceDomainUserDisplayName filters
        /// on.
        /// </summary>
        internal static string GROUPCLASS = "group";
        internal static string USERCLASS = "user";
        internal static string EVERYONE_SID = "S-1-1-0";
        internal static string msExchMasterAccountSid = "msExchMasterAccountSid";

        private string _currentLoginFQUserName;
        private string _searchUserName;
        /// <summary>
        /// Column order is a contract: GetPropertiesInNextLevel adds DataTable rows positionally as
        /// DN, cn, displayName, sAMAccountName, objectSid, sIDHistory, objectGUID. Reordering or
        /// inserting columns here shifts every stored value. Every column is a string, including
        /// the SID and GUID, which are converted to text before the row is added.
        /// </summary>
        private DataColumn[] _tableColumnList;

        /// <summary>
        /// These hold the member-side results of GetMemberDNswithCacheLookup; the table schema is
        /// cloned per lookup, and the three lists are refilled from its rows on each call.
        /// _groupMemberSIDs can be longer than the DN list because a row's SID history is appended
        /// as an extra entry.
        /// </summary>
        private DataTable _memberInfoTable;
        private List<string> _groupMemberDNs;
        private List<string> _groupMemberSIDs;
        private List<string> _groupMemberGUIDs;

        /// <summary>
        /// Parent-group side, refilled by GetGroupDNswithCacheLookup in table row order. Index i
        /// lines up across _groupDNs, _groupNames, _groupCommonNames and _groupGUIDs. It does not
        /// line up in _groupSIDs, where a group with SID history adds a second entry.
        /// </summary>
        private DataTable _parentGroupInfoTable;
        private List<string> _groupDNs;
        private List<string> _groupNames;
        private List<string> _groupCommonNames;
        private List<string> _groupGUIDs;
        private List<string> _groupSIDs;

        /// <summary>
        /// Uses the same columns as the other two tables but is keyed on sAMAccountName rather than
        /// on the DN.
        /// </summary>
        private DataTable _objectInfoTable;

        private string _serverName;

        private DirectoryEntry _dNCEntry;
        private string _defaultNamingContext;
        /// <summary>
        /// Built by AuthenticateUser as "(cn=Users,&lt;naming context&gt;)"; for a naming context
        /// of DC=example,DC=com it reads "(cn=Users,DC=example,DC=com)".
        /// </summary>
        private string _dummyUserGroupDN;

        private string _userSID;
        private string _userSIDHistory;
        private string _aDUserGUID;
        /// <summary>
        /// The "CommaDelimited" fields hold values joined with ';'. For these GUID strings, for
        /// _sidCommaDelimitedString and for the with-members SID string, only null means not yet
        /// computed, so an empty string is kept as a result.
        /// </summary>
        private string _guidCommaDelimitedString;
        private string _guidMembersCommaDelimitedString;
        private string[] _guidArrayList;
        private string _adUserDisplayName;
        private string _sidCommaDelimitedString;
        private string _sidCommaDelimitedStringExclWKSids;
        private string _sidCommaDelimitedStringWithMembers;
        private string _sidCommaDelimitedStringWithMembersExclWKSids;
        private string[] _sidArrayList;
        private string _smtpAddress;
        private string _smtpHistory;
        private string _resourceDomainUserDisplayName;
        /// <summary>
        /// Maps a group's primaryGroupToken to its DN. PopulatePrimaryGroupIDMap fills it with
        /// Dictionary.Add, so a token already present makes that call throw.
        /// </summary>
        private Dictionary<int, string> _rid_DN_Map;


        /// <summary>
        /// Static, so one lock serves every instance and every cache kind. Only the write lock is
        /// taken, and only around the second CacheImpl lookup and the add that follows it. The
        /// first lookup and the LDAP queries run without it, so concurrent misses for the same key
        /// can query AD in parallel.
        /// </summary>
        static readonly System.Threading.ReaderWriterLockSlim lockObj = new System.Threading.ReaderWriterLockSlim();


        /// <summary>
        /// Turns a binary SID into its "S-1-…" string in a buffer the system allocates. The pointer
        /// must be released with LocalFree, which GetTextualSID does in a finally block.
        /// SetLastError lets a failure surface through Win32Exception.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool ConvertSidToStringSid(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pSID, out IntPtr ptrSid);

        [DllImport("Kernel32.dll")]
        static extern IntPtr LocalFree(IntPtr ptrSid);

        #region PROPERTIES

        /// <summary>
        /// Set only by AuthenticateUser, before it tries to bind, so it holds the last attempted
        /// login even when that attempt failed.
        /// </summary>
        public string CurrentLoginFQUserName
        {
            get { return _currentLoginFQUserName; }

        }

        public string ServerName
        {
            get { return _serverName; }

        }

        internal string SearchUserName
        {
            get { return _searchUserName; }

            // Switching the user invalidates every lazily computed value for the previous user.
            // Each cached string is reset to null so the next getter recomputes it, and the group
            // lists are emptied rather than replaced, so existing references to them stay valid.
            // _userSIDHistory is not reset here, so it keeps the previous user's value until
            // recomputed.
            set
            {
                _searchUserName = value;
                _aDUserGUID = null;
                _guidCommaDelimitedString = null;
                _guidMembersCommaDelimitedString = null;
                _guidArrayList = null;
                _adUserDisplayName = null;
                _sidCommaDelimitedString = null;
                _sidCommaDelimitedStringWithMembers = null;
                _sidCommaDelimitedStringExclWKSids = null;
                _sidCommaDelimitedStringWithMembersExclWKSids = null;
                _sidArrayList = null;
                _userSID = null;
                _smtpAddress = null;
                _smtpHistory = null;
                _resourceDomainUserDisplayName = null;

                _groupDNs.Clear();
                _groupNames.Clear();
                _groupCommonNames.Clear();
                _groupMemberDNs.Clear();
                _groupGUIDs.Clear();
                _groupSIDs.Clear();
            }

        }


        /// <summary>
        /// Null and empty both count as not yet computed, so an unknown name triggers GetUserGUID
        /// again on every read. The object lookup behind it goes through CacheImpl, so repeat reads
        /// do not necessarily reach AD.
        /// </summary>
        internal string ADUserGUID
        {
            get
            {
                if (_aDUserGUID != null && _aDUserGUID.Length > 0)
                {
                    return _aDUserGUID;
                }
                else
                {
                    _aDUserGUID = GetUserGUID(_searchUserName);
                    return _aDUserGUID;
                }
            }
            set { _aDUserGUID = value; }
        }

        internal string GuidCommaDelimitedString
        {
            get
            {
                if (_guidCommaDelimitedString == null)
                {
                    if (_searchUserName != null)
                    {
                        _guidArrayList = GetUserandGroupGUIDS(_searchUserName, ref _guidCommaDelimitedString);
                    }
                    else
                    {
                        _guidArrayList = GetUserandGroupGUIDS(_currentLoginFQUserName?.Substring(_currentLoginFQUserName.LastIndexOf('\\') + 1), ref _guidCommaDelimitedString);
                    }
                    return _guidCommaDelimitedString;
                }
                else
                {
                    return _guidCommaDelimitedString;
                }
            }
            set { _guidCommaDelimitedString = value; }
        }

        /// <summary>
        /// Same fallback and caching rule as GuidCommaDelimitedString. Here GetUserandMemberGUIDS
        /// hands the account name to GetGroupMemberGUIDs, which walks the member attribute down
        /// from that object. The result is the object's GUID followed by the GUIDs collected on
        /// that walk.
        /// </summary>
        internal string GuidMembersCommaDelimitedString
        {
            get
            {
                if (_guidMembersCommaDelimitedString == null)
                {
                    if (_searchUserName != null)
                    {
                        GetUserandMemberGUIDS(_searchUserName, ref _guidMembersCommaDelimitedString);
                    }
                    else
                    {
                        GetUserandMemberGUIDS(_currentLoginFQUserName?.Substring(_currentLoginFQUserName.LastIndexOf('\\') + 1), ref _guidMembersCommaDelimitedString);
                    }
                    return _guidMembersCommaDelimitedString;
                }
                else
                {
                    return _guidMembersCommaDelimitedString;
                }
            }
            set { _guidMembersCommaDelimitedString = value; }
        }

        /// <summary>
        /// GetUserDisplayName also fills _smtpAddress and _smtpHistory through its ref parameters,
        /// so a lookup from any of these three properties refreshes all three. An empty display
        /// name is not kept as computed, so it is looked up again on the next read.
        /// </summary>
        internal string UserDisplayName
        {
            get
            {
                if (_adUserDisplayName != null && _adUserDisplayName.Length > 0)
                {
                    return _adUserDisplayName;
                }
                else
                {
                    _adUserDisplayName = GetUserDisplayName(_searchUserName, ref _smtpAddress, ref _smtpHistory);
                    return _adUserDisplayName;
                }
            }
            set { _adUserDisplayName = value; }
        }

        internal string ResourceDomainUserDisplayName
        {
            get { return _resourceDomainUserDisplayName; }
            set { _resourceDomainUserDisplayName = value; }
        }


        /// <summary>
        /// Shares its lookup with UserDisplayName and SMTPHistory, so a miss here also overwrites
        /// _adUserDisplayName and _smtpHistory. An account with no mail value gets its
        /// userPrincipalName instead, as chosen in GetUserDisplayName.
        /// </summary>
        internal string SMTPAddress
        {
            get
            {
                if (_smtpAddress != null && _smtpAddress.Length > 0)
                {
                    return _smtpAddress;
                }
                else
                {
                    _adUserDisplayName = GetUserDisplayName(_searchUserName, ref _smtpAddress, ref _smtpHistory);
                    return _smtpAddress;
                }
            }
            set { _smtpAddress = value; }
        }

        /// <summary>
        /// Returns the proxyAddresses values as GetPropertiesInNextLevel formats them, each
        /// followed by ';', so a non-empty value ends with a semicolon.
        /// </summary>
        internal string SMTPHistory
        {
            get
            {
                if (_smtpHistory != null && _smtpHistory.Length > 0)
                {
                    return _smtpHistory;
                }
                else
                {
                    _adUserDisplayName = GetUserDisplayName(_searchUserName, ref _smtpAddress, ref _smtpHistory);
                    return _smtpHistory;
                }
            }
            set { _smtpHistory = value; }
        }

        /// <summary>
        /// The string lists the user's SID, then any SID history, then S-1-1-0, then the group
        /// SIDs; it is "S-1-0-0" when the user cannot be resolved. Without a search name, the
        /// parameterless overload is used, which throws when nobody has authenticated. The matching
        /// array goes into _sidArrayList in the same call.
        /// </summary>
        internal string SidCommaDelimitedString
        {
            get
            {
                if (_sidCommaDelimitedString == null)
                {
                    if (_searchUserName != null)
                    {
                        _sidArrayList = GetUserandGroupSIDS(_searchUserName, ref _sidCommaDelimitedString);
                    }
                    else
                    {
                        _sidArrayList = GetUserandGroupSIDS(ref _sidCommaDelimitedString);
                    }
                    return _sidCommaDelimitedString;
                }
                else
                {
                    return _sidCommaDelimitedString;
                }
            }
            set { _sidCommaDelimitedString = value; }
        }

        /// <summary>
        /// Null and empty both trigger recomputation, so a list made up only of well-known SIDs is
        /// filtered again on each read. Utilities.isAWellKnownSID1 decides which SIDs count as
        /// well-known.
        /// </summary>
        internal string SidCommaDelimitedStringExclWKSids
        {
            get
            {
                if (_sidCommaDelimitedStringExclWKSids == null || _sidCommaDelimitedStringExclWKSids.Length == 0)
                {
                    _sidCommaDelimitedStringExclWKSids = SiftOutWellKnownSids(SidCommaDelimitedString);
                }
                return _sidCommaDelimitedStringExclWKSids;
            }
        }

        /// <summary>
        /// Combines the user's own SID list with the SIDs found by walking member links downward
        /// from the same account name. "S-1-0-0" is the marker for nothing found on either side,
        /// which is why it is tested alongside empty strings.
        /// </summary>
        internal string SidCommaDelimitedStringWithGrpMembers
        {
            get
            {
                if (_sidCommaDelimitedStringWithMembers == null)
                {
                    // get user sid and the sids of the hierachy
                    string sidh = SidCommaDelimitedString;
                    // An unresolved user yields only the marker, and no member lookup is
                    // attempted.
                    if (sidh == null || sidh.Trim().Length == 0 || sidh == "S-1-0-0")
                    {
                        _sidCommaDelimitedStringWithMembers = "S-1-0-0";
                        return _sidCommaDelimitedStringWithMembers;
                    }

                    // GetMemberDNswithCacheLookup keeps the starting object's own row. For a user
                    // account, this part therefore contains the user's own SID again, followed by
                    // anything reached through its member attribute.
                    string memberSIDs = GetGroupMemberSIDs(_searchUserName);
                    if (memberSIDs == null || memberSIDs == "S-1-0-0")
                    {
                        _sidCommaDelimitedStringWithMembers = sidh;
                        return _sidCommaDelimitedStringWithMembers;
                    }

                    // Example: "S-1-5-21-1-2-3-1105;S-1-1-0" plus the member part
                    // "S-1-5-21-1-2-3-1105" gives
                    // "S-1-5-21-1-2-3-1105;S-1-1-0;S-1-5-21-1-2-3-1105". Duplicates are not
                    // removed.
                    _sidCommaDelimitedStringWithMembers = sidh + ";" + memberSIDs;
                    return _sidCommaDelimitedStringWithMembers;
                }
                else
                {
                    return _sidCommaDelimitedStringWithMembers;
                }
            }
            set { _sidCommaDelimitedStringWithMembers = value; }
        }


        /// <summary>
        /// Like SidCommaDelimitedStringExclWKSids but filters the combined user, group and member
        /// list; an empty result is recomputed on each read.
        /// </summary>
        internal string SidCommaDelimitedStringWithGrpMembersExclWKSids
        {
            get
            {
                if (_sidCommaDelimitedStringWithMembersExclWKSids == null || _sidCommaDelimitedStringWithMembersExclWKSids.Length == 0)
                {
                    _sidCommaDelimitedStringWithMembersExclWKSids = SiftOutWellKnownSids(SidCommaDelimitedStringWithGrpMembers);
                }
                return _sidCommaDelimitedStringWithMembersExclWKSids;
            }
        }

        /// <summary>
        /// Checks _sidCommaDelimitedString rather than _sidArrayList, because GetUserandGroupSIDS
        /// fills both together; assigning this property alone does not prevent a recompute while
        /// the string is still null. The array carries the user SID, S-1-1-0 and the group SIDs but
        /// not the user's SID history, so it can hold fewer entries than the string.
        /// </summary>
        internal string[] SidArrayList
        {
            get
            {
                if (_sidCommaDelimitedString == null)
                {
                    if (_searchUserName != null)
                    {
                        _sidArrayList = GetUserandGroupSIDS(_searchUserName, ref _sidCommaDelimitedString);
                    }
                    else
                    {
                        _sidArrayList = GetUserandGroupSIDS(ref _sidCommaDelimitedString);
                    }
                    return _sidArrayList;
                }
                else
                {
                    return _sidArrayList;
                }
            }
            set { _sidArrayList = value; }
        }

        /// <summary>
        /// No lookup happens here. The field is filled as a side effect of GetUserSID, which the
        /// SID-list getters call.
        /// </summary>
        internal string ADUserSID
        {
            get { return _userSID; }
            set { _userSID = value; }
        }

        /// <summary>
        /// An empty list triggers the full parent-group walk for _searchUserName. GetGroupNames
        /// returns the same _groupNames instance it refilled, and ToArray hands out a copy. If the
        /// lookup fails, GetGroupDNswithCacheLookup only logs it, so the caller gets an empty or
        /// partial array and the next read tries again.
        /// </summary>
        internal string[] ADUserGroupNames
        {
            get
            {
                if (_groupNames == null || _groupNames.Count == 0)
                {
                    _groupNames = GetGroupNames(_dNCEntry, GetObjectDN(_dNCEntry, _searchUserName));
                }
                return _groupNames.ToArray();
            }
        }

        /// <summary>
        /// Returns cn values instead of account names. Both properties run the same walk, which
        /// refills all five group lists, so reading this after ADUserGroupNames does not repeat the
        /// walk unless the list is still empty.
        /// </summary>
        internal string[] ADUserGroupCommonNames
        {
            get
            {
                if (_groupCommonNames == null || _groupCommonNames.Count == 0)
                {
                    _groupCommonNames = GetGroupCommonNames(_dNCEntry, GetObjectDN(_dNCEntry, _searchUserName));
                }
                return _groupCommonNames.ToArray();
            }
        }

        #endregion
        #region CONSTRUTOR

        /// <summary>
        /// The logger is set up first because the constructor logs at its end. The three tables
        /// share one column layout. The parent-group table takes the DataColumn objects themselves,
        /// while the other two get new columns by name and type, since a DataColumn can belong to
        /// only one table and adding it to a second throws.
        /// </summary>
        internal ADAuthenticator(string serverName)
        {
            string strMethodName = "ADAuthenticator:ADAuthenticator";

            initLogger();

            _tableColumnList = new DataColumn[] {
                new DataColumn(DISTINGUISHEDNAME, typeof(string)),
                new DataColumn(CN, typeof(string)),
                new DataColumn(DISPLAYNAME, typeof(string)),
                new DataColumn(SAMACCOUNTNAME, typeof(string)),
                new DataColumn(OBJECTSID, typeof(string)),
                new DataColumn(SIDHISTORY, typeof(string)),
                new DataColumn(OBJECTGUID, typeof(string))
            };
            _serverName = serverName;

            _parentGroupInfoTable = new DataTable("Parent Group Table" + serverName);
            _parentGroupInfoTable.Columns.AddRange(_tableColumnList);
            // The DN primary key is what lets Rows.Find in GetGroupDNswithCacheLookup locate the
            // starting row. It also rejects a second row with the same DN, which
            // GetPropertiesInNextLevel catches, so each group appears once even when it is reached
            // by several paths.
            _parentGroupInfoTable.PrimaryKey = new DataColumn[] { _parentGroupInfoTable.Columns[DISTINGUISHEDNAME] };

            _objectInfoTable = new DataTable("Object Info Table" + serverName);
            foreach (DataColumn col in _tableColumnList)
                _objectInfoTable.Columns.Add(col.ColumnName, col.DataType);
            _objectInfoTable.PrimaryKey = new DataColumn[] { _objectInfoTable.Columns[SAMACCOUNTNAME] };

            _memberInfoTable = new DataTable("Group Member Table" + serverName);
            foreach (DataColumn col in _tableColumnList)
                _memberInfoTable.Columns.Add(col.ColumnName, col.DataType);
            _memberInfoTable.PrimaryKey = new DataColumn[] { _memberInfoTable.Columns[DISTINGUISHEDNAME] };

            _groupNames = new List<string>();
            _groupDNs = new List<string>();
            _groupCommonNames = new List<string>();
            _groupGUIDs = new List<string>();
            _groupSIDs = new List<string>();

            _groupMemberDNs = new List<string>();
            _groupMemberSIDs = new List<string>();
            _groupMemberGUIDs = new List<string>();

            // A null server name becomes "", so AuthenticateUser's length check leaves the host
            // out of the LDAP path and the bind is made without a named server.
            if (serverName != null)
            {
                _serverName = serverName;
            }
            else
            {
                _serverName = "";
            }

            // Starts empty, meaning no SID history, until GetUserSID reads the real value.
            _userSIDHistory = "";
            _rid_DN_Map = new Dictionary<int, string>();

            debug.DebugLvl(strMethodName, 4, "The Ad server name is [{0}]", _serverName);
        }



        #endregion


        #region METHODS

        internal bool AuthenticateUser(string userAlias, string pwd, string domain, bool bUseSSL)
        {
            string strMethodName = "ADAuthenticator:AuthenticateUser";
            string LDAP_BIND_STR = LDAPPROTOCOLPREFIX;
            if (_serverName != null && _serverName.Length > 0)
            {
                LDAP_BIND_STR = LDAP_BIND_STR + _serverName + "/";
            }

            string fqUserName = null;
            if (domain != null)
            {
                fqUserName = domain + "\\" + userAlias;
            }
            else
            {
                fqUserName = userAlias;
            }

            // Stored before any bind, so it changes even when authentication fails.
            // GetObjectADInfo and the SID and GUID getters read it.
            _currentLoginFQUserName = fqUserName;
            DirectoryEntry entry = null;
            string ldapSearchPath = LDAP_BIND_STR + "rootDSE";

            debug.DebugLvl(strMethodName, 2, "Ad server path [{0}], username [{1}]", ldapSearchPath, fqUserName);
            // please note secure channel dependent on AD settings right now it is set at default
            if (bUseSSL)
            {
                entry = new DirectoryEntry(ldapSearchPath, fqUserName, pwd, AuthenticationTypes.Encryption);
            }
            else
            {
                entry = new DirectoryEntry(ldapSearchPath, fqUserName, pwd);
            }

            string defaultNamingContext = null;
            try
            {
                // Constructing a DirectoryEntry does not contact the server; reading NativeObject
                // forces the bind. Bad credentials or an unreachable server therefore throw here
                // and reach the outer catch.
                object nativeObject = entry.NativeObject;
                try
                {
                    // rootDSE's defaultNamingContext is the DN of the domain the bind reached,
                    // such as "DC=example,DC=com". If the attribute has no value, the indexer
                    // throws inside the inner try.
                    defaultNamingContext = entry.Properties[DEFAULTNAMINGCONTEXT][0] as string;
                    // since we obtained the users defaultnamingcontext which is the same as the domain name
                    // we re invoke the authentication method by specifying the server name  and the defaultnamingcontext
                    // this can be done even if no server name is given
                    // if this method fails with invalid credentials, then the user is trying to login to a different domain than his own
                    if (bUseSSL)
                    {
                        entry = new DirectoryEntry(LDAP_BIND_STR + defaultNamingContext, fqUserName, pwd, AuthenticationTypes.Encryption);
                    }
                    else
                    {

                        entry = new DirectoryEntry(LDAP_BIND_STR + defaultNamingContext, fqUserName, pwd);
                    }
                    // Forces the second bind. A failure here is wrapped in the
                    // ApplicationException below, which names the domain and user.
                    nativeObject = entry.NativeObject;
                }
                catch (Exception exp)
                {
                    debug.DebugLvl(strMethodName, 1, "Unable to bind to domain {0} using userName {1}", defaultNamingContext, fqUserName);
                    throw new ApplicationException(String.Format("Unable to bind to domain {0} using userName {1}", defaultNamingContext, fqUserName), exp);
                }
                _defaultNamingContext = defaultNamingContext;
                _dummyUserGroupDN = String.Format("({0}={1},{2})", CN, DUMMYUSERGROUP, _defaultNamingContext);



                // _dNCEntry is assigned before the presence check, so even when this method
                // returns false the instance stays bound and later lookups can run.
                _dNCEntry = entry;
                // The check uses the bare userAlias, not the domain-qualified name. It goes
                // through GetObjectADInfo, so a cached entry can answer it without a query.
                if (!IsUserPresentinDIT(entry, userAlias))
                {
                    debug.DebugLvl(strMethodName, 1, "User [{0}] not present in ", userAlias);
                    return false;
                }
            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception occured. Message [{0}], inner Exception [{1}], source [{2}] stacktrace [{3}] targetsite [{4}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                throw exc;
            }

            return true;
        }

        /// <summary>
        /// GetObjectADInfo logs and swallows its errors, so an LDAP failure during the lookup is
        /// reported here as an absent user rather than an exception; only a null entry throws.
        /// </summary>
        bool IsUserPresentinDIT(DirectoryEntry entry, string userName)
        {
            string strMethodName = "ADAuthenticator:IsUserPresentinDIT";
            if (entry == null)
            {
                debug.DebugLvl(strMethodName, 1, "LDAP Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            DirectorySearcher search = new DirectorySearcher(entry);
            Dictionary<string, string> objectInfo = new Dictionary<string, string>();
            GetObjectADInfo(search, userName, ref objectInfo);
            if (objectInfo == null || objectInfo.Count == 0)
            {
                debug.DebugLvl(strMethodName, 1, "No user found with account name [{0}]", userName);
                return false;
            }

            return true;
        }

        public bool IsUserPresentinDIT(string userName)
        {
            return IsUserPresentinDIT(_dNCEntry, userName);
        }

        /// <summary>
        /// Lists every group under the root with its DN and primaryGroupToken, skipping any group
        /// with token 0 or no DN. Referral chasing is off, so referrals to other domains are not
        /// followed. A null entry falls back to _dNCEntry.
        /// </summary>
        void PopulatePrimaryGroupIDMap(DirectoryEntry entry)
        {
            string strMethodName = "ADAuthenticator:PopulatePrimaryGroupIDMap";

            if (entry == null && _dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "LDAP Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            if (entry == null)
            {
                entry = _dNCEntry;
            }
            debug.DebugLvl(strMethodName, 4, "Searching root [{0}] ", entry.Name);
            DirectorySearcher search = new DirectorySearcher(entry);
            search.ReferralChasing = System.DirectoryServices.ReferralChasingOption.None;
            search.Filter = String.Format("({0}={1})", OBJECTCLASS, GROUPCLASS);
            search.PropertiesToLoad.Add(DISTINGUISHEDNAME);
            search.PropertiesToLoad.Add(PRIMARYGROUPTOKEN);
            debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);
            SearchResultCollection results = search.FindAll();
            debug.DebugLvl(strMethodName, 4, "Count of Number of Groups Found [{0}]", results.Count);
            if (results != null)
            {
                foreach (SearchResult foundGroup in results)
                {
                    int primaryGroupToken = 0;
                    ResultPropertyValueCollection searchResult = foundGroup.Properties[PRIMARYGROUPTOKEN];
                    if (searchResult != null && searchResult.Count > 0)
                    {
                        primaryGroupToken = (int)searchResult[0];
                    }
                    string strDI = "";
                    searchResult = foundGroup.Properties[DISTINGUISHEDNAME];

                    if (searchResult != null && searchResult.Count > 0)
                    {
                        strDI = searchResult[0] as string;
                    }
                    if (primaryGroupToken != 0 && strDI != null && strDI.Length > 0)
                    {
                        _rid_DN_Map.Add(primaryGroupToken, strDI);
                        debug.DebugLvl(strMethodName, 4, "Added token:[{0}] an dn:[{1}] in _rid_DN_Map", primaryGroupToken.ToString(), strDI.ToString());
                    }

                }
            }
            results.Dispose();
        }

        /// <summary>
        /// Returns the distinguishedName from the cached object info, or null when the
        /// sAMAccountName matched nothing. Callers such as GetGroupSIDs pass that null on to
        /// GetGroupDNswithCacheLookup, whose catch logs the resulting failure.
        /// </summary>
        private string GetObjectDN(DirectoryEntry entry, string objectSamName)
        {
            string strMethodName = "ADAuthenticator:GetObjectDN";
            DirectorySearcher search = new DirectorySearcher(entry);
            Dictionary<string, string> objectInfo = new Dictionary<string, string>();
            GetObjectADInfo(search, objectSamName, ref objectInfo);
            if (objectInfo == null || objectInfo.Count == 0)
            {
                debug.DebugLvl(strMethodName, 1, "No user found with this account name [{0}]", objectSamName);
                return null;
            }
            string objectDN = objectInfo[DISTINGUISHEDNAME];
            debug.DebugLvl(strMethodName, 4, "user [{0}] DN [{1}]", objectSamName, objectDN);
            return objectDN;
        }


        /// <summary>
        /// Both wrappers run the full parent-group walk and then return the shared list it
        /// refilled; the returned reference is the field itself, not a copy.
        /// </summary>
        List<string> GetGroupNames(DirectoryEntry entry, string userDN)
        {
            GetGroupDNswithCacheLookup(entry, userDN);
            return _groupNames;
        }

        List<string> GetGroupCommonNames(DirectoryEntry entry, string userDN)
        {
            GetGroupDNswithCacheLookup(entry, userDN);
            return _groupCommonNames;
        }

        /// <summary>
        /// Runs one query per DN by distinguishedName and keeps the first non-empty cn of each hit.
        /// DNs with no match are skipped, so the result can be shorter than dnList and its
        /// positions need not line up with it. A null entry falls back to _dNCEntry.
        /// </summary>
        List<string> ConvertDNsToCommonNames(DirectoryEntry entry, List<string> dnList)
        {
            string strMethodName = "ADAuthenticator:ConvertDNsToCommonNames";

            if (entry == null && _dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "LDAP Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            if (dnList == null)
            {
                debug.DebugLvl(strMethodName, 1, "DN list is null");
                throw new ApplicationException(String.Format("Invalid argument [{0}]", "Null DN List"));
            }
            if (entry == null) entry = _dNCEntry;

            List<string> listDisplayNames = new List<string>();
            foreach (string objDN in dnList)
            {

                DirectorySearcher search = new DirectorySearcher(entry);
                search.PropertiesToLoad.Add(CN);
                search.Filter = String.Format("({0}={1})", DISTINGUISHEDNAME, ReplaceSpecialCharacters(objDN));

                debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);
                SearchResult oneRecord = search.FindOne();
                if (oneRecord == null)
                {
                    debug.DebugLvl(strMethodName, 4, "Did not find a display name for user [{0}]. Skipping", objDN);
                }
                else
                {
                    string strDisplayName = "";
                    ResultPropertyValueCollection results = oneRecord.Properties[CN];
                    if (results != null)
                    {
                        for (int i = 0; i < results.Count; ++i)
                        {
                            strDisplayName = results[i] as string;

                            if (strDisplayName != null && strDisplayName.Length > 0)
                            {
                                listDisplayNames.Add(strDisplayName);
                                debug.DebugLvl(strMethodName, 4, "Found display name [{0}] for user [{1}] ", strDisplayName, objDN);
                                break;
                            }
                        }
                    }
                }
            }
            return listDisplayNames;
        }


        /// <summary>
        /// Works like ConvertDNsToCommonNames but without the break, so every non-empty
        /// sAMAccountName value of a hit is added.
        /// </summary>
        List<string> ConvertDNsToSAMNames(DirectoryEntry entry, List<string> dnList)
        {
            string strMethodName = "ADAuthenticator:ConvertDNsToSAMNames";

            if (entry == null && _dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "LDAP Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            if (dnList == null)
            {
                debug.DebugLvl(strMethodName, 1, "DN list is null");
                throw new ApplicationException(String.Format("Invalid argument [{0}]", "Null DN List"));
            }
            if (entry == null) entry = _dNCEntry;
            List<string> listDisplayNames = new List<string>();
            foreach (string objDN in dnList)
            {
                DirectorySearcher search = new DirectorySearcher(entry);
                search.PropertiesToLoad.Add(SAMACCOUNTNAME);
                search.Filter = String.Format("({0}={1})", DISTINGUISHEDNAME, ReplaceSpecialCharacters(objDN));

                debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);
                SearchResult oneRecord = search.FindOne();
                if (oneRecord == null)
                {
                    debug.DebugLvl(strMethodName, 4, "Failed to find SAM name for user [{0}]. Continuing", objDN);
                }
                else
                {
                    string strDisplayName = "";
                    ResultPropertyValueCollection results = oneRecord.Properties[SAMACCOUNTNAME];
                    if (results != null)
                    {
                        for (int i = 0; i < results.Count; ++i)
                        {
                            strDisplayName = results[i] as string;

                            if (strDisplayName != null && strDisplayName.Length > 0)
                            {
                                debug.DebugLvl(strMethodName, 4, "Object DN [{0}] SAM name [{1}]", objDN, strDisplayName);
                                listDisplayNames.Add(strDisplayName);
                            }
                        }
                    }
                }
            }
            return listDisplayNames;
        }

        /// <summary>
        /// objectSid is a binary attribute, so an LDAP filter can match it only as escaped bytes.
        /// For "S-1-1-0" the binary form is 12 bytes (revision 1, one subauthority, authority 1,
        /// subauthority 0), giving "\01\01\00\00\00\00\00\01\00\00\00\00". A malformed SID string
        /// makes the SecurityIdentifier constructor throw.
        /// </summary>
        void ConvertStringSIDToBinarySIDStr(ref string strStringSID, ref string strBinarySIDStr)
        {
            SecurityIdentifier sid = new SecurityIdentifier(strStringSID);
            Byte[] arraySID = new Byte[sid.BinaryLength];

            // Get byte form of SID
            sid.GetBinaryForm(arraySID, 0);

            StringBuilder strBinarySIDBuilder = new StringBuilder();

            // Prepare string of format: \xx\xx\xx\xx ...
            for (int i = 0; i < sid.BinaryLength; i++)
            {
                // X2 gives two uppercase hex digits, so a byte of value 10 becomes "\0A".
                strBinarySIDBuilder.AppendFormat("\\{0}", arraySID[i].ToString("X2"));
            }

            strBinarySIDStr = strBinarySIDBuilder.ToString();
        }

        /// <summary>
        /// Finds the group whose objectSid equals the given SID string and returns its DN through
        /// the ref parameter, which is set to "" first. It reuses the caller's searcher, replacing
        /// its filter and adding to PropertiesToLoad; GetPropertiesInNextLevel rebuilds both before
        /// its next batch.
        /// </summary>
        void GetPrimaryGroupDN(DirectorySearcher search, string strPrimaryGroupSID, ref string strPrimaryGroupDN)
        {
            string strMethodName = "ADAuthenticator:GetPrimaryGroupDN";

            string strBinarySIDStr = null;
            ConvertStringSIDToBinarySIDStr(ref strPrimaryGroupSID, ref strBinarySIDStr);

            strPrimaryGroupDN = "";

            debug.DebugLvl(strMethodName, 5, "Searching root [{0}] for group Object Sid [{1}] Binary Sid [{2}]. Referral chasing is off", search.SearchRoot.Name, strPrimaryGroupSID, strBinarySIDStr);
            search.ReferralChasing = System.DirectoryServices.ReferralChasingOption.None;
            search.Filter = String.Format("({0}={1})", OBJECTSID, strBinarySIDStr);
            debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);

            search.PropertiesToLoad.Add(DISTINGUISHEDNAME);
            using (SearchResultCollection results = search.FindAll())
            if (results != null)
            {
                ResultPropertyValueCollection searchResult = results[0].Properties[DISTINGUISHEDNAME];
                if (searchResult != null && searchResult.Count > 0)
                {
                    strPrimaryGroupDN = (string)searchResult[0];
                }
                debug.DebugLvl(strMethodName, 5, "Primary group DN found [{0}]", strPrimaryGroupDN);
            }
            else
            {
                debug.DebugLvl(strMethodName, 1, "Could not retrieve group object for Object Sid [{0}]", strPrimaryGroupSID);
                throw new ApplicationException(String.Format("Could not retrieve group object for Object Sid [{0}]", strPrimaryGroupSID));
            }
        }

        /// <summary>
        /// On failure, the Win32Exception is built from the last error the call recorded. The
        /// returned buffer is freed in finally, whether or not the string copy succeeds.
        /// </summary>
        void GetTextualSID(byte[] bytesSID, ref string strSID)
        {
            string strMethodName = "ADAuthenticator:GetTextualSID";
            IntPtr ptrSid;
            if (!ConvertSidToStringSid(bytesSID, out ptrSid))
            {
                debug.DebugLvl(strMethodName, 1, "Failed to convert Sid to String Sid");
                throw new Win32Exception();
            }
            try
            {
                strSID = Marshal.PtrToStringAuto(ptrSid);
            }
            finally
            {
                LocalFree(ptrSid);
            }

        }

        /// <summary>
        /// The primary group's SID is the user's SID with its last part replaced by primaryGroupID,
        /// because a primary group lives in the account's own domain. Example: user SID
        /// "S-1-5-21-1-2-3-1105" and primaryGroupID 1200 keep everything through the last '-',
        /// giving "S-1-5-21-1-2-3-1200". GetPrimaryGroupDN2 then resolves that SID to a DN, trying
        /// CacheImpl first.
        /// </summary>
        void RetrievePrimaryGroupDN(DirectorySearcher search, int primaryGroupID, byte[] bytesSID, ref string strPrimaryGroupDN)
        {
            string strMethodName = "ADAuthenticator:RetrievePrimaryGroupDN";
            string strSidOfUser = "";
            GetTextualSID(bytesSID, ref strSidOfUser);
            int lastIndexOfDash = strSidOfUser.LastIndexOf("-");
            string strPrimaryGroupSid = "";
            strPrimaryGroupSid = strSidOfUser.Substring(0, lastIndexOfDash + 1);
            strPrimaryGroupSid += primaryGroupID.ToString();
            debug.DebugLvl(strMethodName, 5, "Primary Group SID generated : [{0}] ", strPrimaryGroupSid);
            GetPrimaryGroupDN2(search, strPrimaryGroupSid, ref strPrimaryGroupDN);


            return;
        }

        /// <summary>
        /// Breadth-first walk from objectDN. The first call loads the start object and collects its
        /// next-level DNs. Each loop turn adds the current generation to
        /// totalGroupInformationTable, loads it, and keeps only DNs never seen before as the next
        /// generation, stopping when none are left. propertiesToLoad decides the direction:
        /// memberOf and primaryGroupID lead upward, member leads downward. Every loaded object also
        /// adds a row to masterTable.
        /// </summary>
        void GetHierarcyDNs(DirectoryEntry entry, string objectDN, List<string> propertiesToLoad, ref List<string> totalGroupInformationTable, ref DataTable masterTable)
        {
            string strMethodName = "ADAuthenticator:GetHierarcyDNs";
            if (entry == null && _dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            if (objectDN == null)
            {
                debug.DebugLvl(strMethodName, 1, "user DN is null");
                throw new ApplicationException(String.Format("Invalid argument [{0}]", String.Format("User Distinguished Name is null")));
            }
            if (entry == null) entry = _dNCEntry;
            debug.DebugLvl(strMethodName, 5, "Searching root [{0}] for User/group[{1}]. Referral chasing is off", entry.Name, objectDN);
            DirectorySearcher search = new DirectorySearcher(entry);
            HashSet<string> outList = new HashSet<string>();
            List<string> currentGenSet = new List<string>();
            // add the original search class to the current set of searchable distinguishednames
            currentGenSet.Add(objectDN);

            // Passed as object so GetPropertiesInNextLevel can fill either a DataTable or a
            // dictionary; the reference is reset to masterTable before each call.
            object datastructure = masterTable;
            GetPropertiesInNextLevel(search, DISTINGUISHEDNAME, propertiesToLoad, ref outList, currentGenSet, ref datastructure);

            // clear the current gen set and add the new members to the current Gen Set
            currentGenSet.Clear();
            currentGenSet.AddRange(outList);

            // Example: user U is in A and B, A and B are both in C, and C is in A. Generation one
            // is {A, B}. Loading it yields {C}, which is new and becomes generation two. Loading C
            // yields {A}, already in the total, so the generation is empty and the loop ends.
            // Cyclic nesting therefore terminates.
            bool foundMoreMembers = true;
            while (foundMoreMembers)
            {
                outList.Clear();
                // add to total info set
                totalGroupInformationTable.AddRange(currentGenSet);

                // get next projection until no more new members are obtained
                datastructure = masterTable;
                GetPropertiesInNextLevel(search, DISTINGUISHEDNAME, propertiesToLoad, ref outList, currentGenSet, ref datastructure);
                // current gen set is now the next projection ie all the members of the previous projection
                List<string> newlyObtained = new List<string>();
                newlyObtained.AddRange(outList);

                // sort all lists for easy scanning
                newlyObtained.Sort();
                totalGroupInformationTable.Sort();

                // get the enumeration 
                IEnumerator<string> totalEnum = totalGroupInformationTable.GetEnumerator();
                IEnumerator<string> newEnum = newlyObtained.GetEnumerator();
                bool totalNext = totalEnum.MoveNext();
                bool newNext = newEnum.MoveNext();

                // clear current gen set for getting the new set generated for next time
                currentGenSet.Clear();
                // Merges two sorted lists. Equal names advance both sides. A smaller total name
                // advances only the total. A smaller new name has no match in the total and joins
                // the next generation. List.Sort and CompareTo use the same default string
                // comparison, so the merge sees both lists in one order.
                while (newNext && totalNext)
                {
                    int compareResults = totalEnum.Current.CompareTo(newEnum.Current);
                    if (compareResults == 0)
                    {
                        totalNext = totalEnum.MoveNext();
                        newNext = newEnum.MoveNext();
                    }
                    else if (compareResults < 0)
                    {
                        totalNext = totalEnum.MoveNext();
                    }
                    else if (compareResults > 0)
                    {
                        currentGenSet.Add(newEnum.Current);
                        newNext = newEnum.MoveNext();
                    }
                }
                // Whatever remains in the new list after the total list runs out sorts after every
                // known DN and is therefore new.
                while (newNext)
                {
                    // all new objects are added
                    currentGenSet.Add(newEnum.Current);
                    newNext = newEnum.MoveNext();
                }
                // if we havent hit any new objects or relations then we are done 
                foundMoreMembers = currentGenSet.Count > 0 ? true : false;

            } // end while foundMoreMembers
        }

        #region LDAP_Methods

        /// <summary>
        /// Loads one object's basic attributes by sAMAccountName, using a cache key of "&lt;domain
        /// of signed-in user&gt;\&lt;name&gt;". When _currentLoginFQUserName has no backslash, the
        /// default naming context stands in for the domain part of the key. Any failure is logged
        /// and swallowed, so callers see an empty or
        /// partial dictionary rather than an exception.
        /// </summary>
        void GetObjectADInfo(DirectorySearcher search, string userSamAccountName, ref Dictionary<string, string> objectInfo)
        {
            string strMethodName = "ADAuthenticator:GetObjectADInfo";
            string cacheKey = "";
            try
            {
                int slash = _currentLoginFQUserName.LastIndexOf('\\');
                string d = slash >= 0 ? _currentLoginFQUserName.Substring(0, slash) : _defaultNamingContext;
                cacheKey = d + '\\' + userSamAccountName;

                object objectCacheValue = CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.LDAPInfo);
                bool bAddToCache = true;
                // A hit hands back the cached dictionary instance itself. Callers share it with
                // the cache and with other instances, so a change made by a caller would show up
                // in every later lookup of the key.
                if (objectCacheValue != null && objectCacheValue is Dictionary<string, string>)
                {
                    objectInfo = objectCacheValue as Dictionary<string, string>;
                    if (objectInfo != null)
                    {
                        bAddToCache = false;
                        debug.DebugLvl(strMethodName, 3, "Simple Object information for object  [{0}] found in cache", cacheKey);
                    }
                    else
                    {
                        debug.DebugLvl(strMethodName, 2, "Info: Simple object information is emtpy for object [{0}]...", cacheKey);
                    }
                }
                if (bAddToCache)
                {
                    debug.DebugLvl(strMethodName, 3, "Simple Object information for object [{0}] not found in cache, retrieving from AD", cacheKey);

                    List<string> propertiesToLoad = new List<string>();
                    propertiesToLoad.Add(PRIMARYGROUPID);
                    propertiesToLoad.Add(OBJECTSID);
                    propertiesToLoad.Add(SIDHISTORY);
                    propertiesToLoad.Add(OBJECTGUID);
                    propertiesToLoad.Add(CN);
                    propertiesToLoad.Add(SAMACCOUNTNAME);
                    propertiesToLoad.Add(DISPLAYNAME);
                    propertiesToLoad.Add(DISTINGUISHEDNAME);
                    propertiesToLoad.Add(SMTPMAILADDRESS);
                    propertiesToLoad.Add(PROXYADDRESSES);
                    propertiesToLoad.Add(USERPRINCIPALNAME);

                    HashSet<string> outList = new HashSet<string>();
                    List<string> currentGenSet = new List<string>();
                    // The lookup is a single-name generation matched on sAMAccountName. No
                    // memberOf or member is requested, so nothing further is walked. The caller's
                    // dictionary is passed through the object reference and filled in place. If
                    // several objects match, the second one's first Add throws on the duplicate
                    // key and is caught, so the first result's values are kept.
                    currentGenSet.Add(userSamAccountName);
                    object objInfo = objectInfo;
                    GetPropertiesInNextLevel(search, SAMACCOUNTNAME, propertiesToLoad, ref outList, currentGenSet, ref objInfo);

                    lockObj.EnterWriteLock();
                    objectCacheValue = CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.LDAPInfo);
                    if (objectCacheValue != null && objectCacheValue is Dictionary<string, DataTable>)
                    {
                        objectInfo = objectCacheValue as Dictionary<string, string>;
                        if (objectInfo != null)
                        {
                            bAddToCache = false;
                            debug.DebugLvl(strMethodName, 3, "Simple Object information for object  [{0}] found in cache in second lookup", cacheKey);
                        }

                    }
                    // A name that matched nothing is cached as an empty dictionary too. Later
                    // lookups therefore report it missing without asking AD for as long as
                    // CacheImpl keeps the entry.
                    if (bAddToCache)
                    {
                        CacheImpl.Add(cacheKey, objectInfo, CacheImpl.CacheEntity.LDAPInfo);
                    }
                    lockObj.ExitWriteLock();
                }
            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception while retrieving the simple object information for [{0}], exc: [{1}]", cacheKey, exc.Message);
                debug.DebugLvl(strMethodName, 1, "Stack trace \n {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Resolves every group userDN belongs to, whether directly, by nesting or through its
        /// primary group, and refills the five group lists from the result. The table is cached
        /// under the DN in LDAPParentGrp, so another instance asking for the same DN reuses it
        /// without walking AD. Any exception is logged and swallowed.
        /// </summary>
        void GetGroupDNswithCacheLookup(DirectoryEntry entry, string userDN)
        {
            string strMethodName = "ADAuthenticator:GetGroupDNswithCacheLookup";
            List<string> propertiesToLoad;
            // Clone copies the columns and the DN primary key but no rows.
            DataTable masterTable = _parentGroupInfoTable.Clone();
            try
            {
                object objectCacheValue = CacheImpl.Get(userDN, CacheImpl.CacheEntity.LDAPParentGrp);
                bool bAddToCache = true;
                if (objectCacheValue != null && objectCacheValue is DataTable)
                {
                    masterTable = objectCacheValue as DataTable;
                    if (masterTable != null)
                    {
                        bAddToCache = false;
                        debug.DebugLvl(strMethodName, 3, "Object parent group information for object  [{0}] found in cache", userDN);
                    }
                    else
                    {
                        debug.DebugLvl(strMethodName, 2, "Info: Object [{0}] information is empty in the parent group cache...", userDN);
                    }
                }
                if (bAddToCache)
                {
                    debug.DebugLvl(strMethodName, 3, "Object parent group information for object [{0}] not found in cache, retrieving from AD", userDN);

                    // memberOf does not list an account's primary group, so primaryGroupID is
                    // requested too, and GetPropertiesInNextLevel turns it into the group's DN.
                    propertiesToLoad = new List<string>();
                    propertiesToLoad.Add(MEMBEROF);
                    propertiesToLoad.Add(PRIMARYGROUPID);
                    propertiesToLoad.Add(OBJECTSID);
                    propertiesToLoad.Add(SIDHISTORY);
                    propertiesToLoad.Add(OBJECTGUID);
                    propertiesToLoad.Add(CN);
                    propertiesToLoad.Add(SAMACCOUNTNAME);
                    propertiesToLoad.Add(DISPLAYNAME);
                    propertiesToLoad.Add(DISTINGUISHEDNAME);
                    propertiesToLoad.Add(OBJECTCLASS);
                    List<string> totalProjectionDNList = new List<string>(250);
                    GetHierarcyDNs(entry, userDN, propertiesToLoad, ref totalProjectionDNList, ref masterTable);
                    // The walk stores the starting object's own row; deleting it leaves only
                    // groups. Rows just added are still in the Added state, so Delete removes the
                    // row outright rather than marking it. This happens before caching, so cached
                    // tables already lack the row.
                    masterTable.Rows.Find(userDN).Delete();
                    lockObj.EnterWriteLock();
                    // Re-reading under the write lock lets a table cached by another thread in the
                    // meantime win over the one just built, so callers share one instance.
                    objectCacheValue = CacheImpl.Get(userDN, CacheImpl.CacheEntity.LDAPParentGrp);
                    if (objectCacheValue != null && objectCacheValue is DataTable)
                    {
                        DataTable existingTable = objectCacheValue as DataTable;
                        if (existingTable != null)
                        {
                            bAddToCache = false;
                            masterTable = existingTable;
                            debug.DebugLvl(strMethodName, 3, "Object parent group information for object  [{0}] found in cache in second lookup", userDN);
                        }
                        else
                        {
                            debug.DebugLvl(strMethodName, 2, "Info: Object [{0}] information is empty in the parent group cache...", userDN);
                        }
                    }
                    if (bAddToCache)
                    {
                        CacheImpl.Add(userDN, masterTable, CacheImpl.CacheEntity.LDAPParentGrp);
                    }
                    lockObj.ExitWriteLock();
                }
                debug.DebugLvl(strMethodName, 2, "User [{0}] is part of [{1}] groups (direct/indirect)", userDN, masterTable.Rows.Count);

                // The lists are cleared after the lookup rather than before, so all five end up
                // describing the same table.
                _groupDNs.Clear();
                _groupCommonNames.Clear();
                _groupNames.Clear();
                _groupGUIDs.Clear();
                _groupSIDs.Clear();
                foreach (DataRow drow in masterTable.Rows)
                {
                    string strDn = drow[DISTINGUISHEDNAME] as string;
                    _groupDNs.Add(strDn);
                    debug.DebugLvl(strMethodName, 3, "Group: [{0}]", strDn);
                    _groupCommonNames.Add(drow[CN] as string);
                    _groupNames.Add(drow[SAMACCOUNTNAME] as string);
                    _groupGUIDs.Add(drow[OBJECTGUID] as string);
                    _groupSIDs.Add(drow[OBJECTSID] as string);
                    // if there is a sidhistory add it also
                    string sidhistory = drow[SIDHISTORY] as string;
                    // A group's SID history arrives as one ';'-joined string and is added as a
                    // single entry, so String.Join in GetGroupSIDs still yields a flat
                    // ';'-separated list. The Length > 1 test skips the "" stored for groups
                    // without history.
                    if (sidhistory.Length > 1) _groupSIDs.Add(drow[SIDHISTORY] as string);

                }

            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception while retrieving the parent group info for object [{0}], exc: [{1}]", userDN, exc.Message);
            }
        }

        /// <summary>
        /// Caches primary-group DNs by SID string in LDAPRIDGrp, so a SID that any instance has
        /// resolved is answered from the cache afterwards. Errors are logged and swallowed, leaving
        /// strPrimaryGroupDN as GetPrimaryGroupDN last set it.
        /// </summary>
        public void GetPrimaryGroupDN2(DirectorySearcher search, string strPrimaryGroupSID, ref string strPrimaryGroupDN)
        {
            string strMethodName = "ADAuthenticator:GetPrimaryGroupDN2";
            try
            {
                object objectCacheValue = CacheImpl.Get(strPrimaryGroupSID, CacheImpl.CacheEntity.LDAPRIDGrp);
                bool bAddToCache = true;
                if (objectCacheValue != null && objectCacheValue is string)
                {
                    strPrimaryGroupDN = objectCacheValue as string;
                    bAddToCache = false;
                    debug.DebugLvl(strMethodName, 3, "Primary Group for SID [{0}] found in cache [{1}]", strPrimaryGroupSID, strPrimaryGroupDN);
                }
                if (bAddToCache)
                {
                    debug.DebugLvl(strMethodName, 3, "Primary Group for SID [{0}] not found in cache, retrieving from AD", strPrimaryGroupSID);

                    GetPrimaryGroupDN(search, strPrimaryGroupSID, ref strPrimaryGroupDN);
                    lockObj.EnterWriteLock();
                    objectCacheValue = CacheImpl.Get(strPrimaryGroupSID, CacheImpl.CacheEntity.LDAPRIDGrp);
                    if (objectCacheValue != null && objectCacheValue is string)
                    {
                        string objClass = objectCacheValue as string;
                        // A non-empty DN that another thread cached meanwhile replaces the one
                        // just found.
                        if (objClass.Length > 0) strPrimaryGroupDN = objClass;
                        bAddToCache = false;
                    }
                    if (bAddToCache)
                    {
                        CacheImpl.Add(strPrimaryGroupSID, strPrimaryGroupDN, CacheImpl.CacheEntity.LDAPRIDGrp);
                    }
                    lockObj.ExitWriteLock();
                }
            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception while retrieving the primary group DN for SID [{0}], exc: [{1}]", strPrimaryGroupSID, exc.Message);
            }
        }

        /// <summary>
        /// Loads propertiesToFetch for every name in listOfCurrentGen, matched on
        /// searchfilterClass, and fills datastructure with one entry per result. It also collects
        /// the DNs the results point at (parents for memberOf, members for member) into outList,
        /// whose HashSet drops duplicates within a level. Names are sent in batches joined into one
        /// OR filter to cut round trips.
        /// </summary>
        void GetPropertiesInNextLevel(DirectorySearcher search, string searchfilterClass, List<string> propertiesToFetch, ref HashSet<string> outList, List<string> listOfCurrentGen, ref object datastructure)
        {
            string strMethodName = "ADAuthenticator:GetPropertiesInNextLevel";
            search.ReferralChasing = System.DirectoryServices.ReferralChasingOption.None;

            // Example with a batch count of 3 and names a to g on distinguishedName. The inner
            // loop breaks when k reaches 3 and 6, giving
            // (|(distinguishedName=a)(distinguishedName=b)(distinguishedName=c)), the same shape
            // for d to f, and a plain (distinguishedName=g) for the last name alone.
            int batchsize = dmConf.getLDAPBatchCount();

            int k = 0;
            while (k < listOfCurrentGen.Count)
            {

                string strBigFilter = "";
                int batchedFilters = 0;

                while (k < listOfCurrentGen.Count)
                {
                    string strTempName = listOfCurrentGen[k];

                    strBigFilter += String.Format("({0}={1})", searchfilterClass, ReplaceSpecialCharacters(strTempName));
                    k++;
                    batchedFilters++;
                    if (k % batchsize == 0) break;
                }
                // A single term is a valid filter by itself; "(|" is needed only to join two or
                // more.
                if (batchedFilters > 1) strBigFilter = "(|" + strBigFilter + ")";

                search.Filter = strBigFilter;
                // The property list is rebuilt for each batch because GetPrimaryGroupDN adds to it
                // on the same searcher.
                search.PropertiesToLoad.Clear();
                search.PropertiesToLoad.AddRange(propertiesToFetch.ToArray());

                debug.DebugLvl(strMethodName, 3, "Firing the LDAP query [{0}]", search.Filter);
                // One converter serves all results of the batch.
                UMDataConversionWrapper dataConversion = new UMDataConversionWrapper();

                using (SearchResultCollection results = search.FindAll())
                if (results != null)
                {
                    ResultPropertyValueCollection searchResult;
                    byte[] bytesSID = null;
                    foreach (SearchResult child in results)
                    {
                        string strSid = "";
                        string strGUIDInBinary = "";
                        string strAlias = "";
                        string strEmailAddress = "";
                        string proxyAddress = "";
                        string strProxyAddresses = "";
                        string strGroupSIDFromToken = "";
                        string strDisplayName = "";
                        string strObjectDN = "";
                        string strCommonName = "";
                        string strGuid = "";

                        searchResult = child.Properties[DISTINGUISHEDNAME];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            strObjectDN = searchResult[0] as string;
                            if (strObjectDN == null && strObjectDN.Length == 0)
                            {
                                debug.DebugLvl(strMethodName, 5, "Error: Unable to obtain DN, coninuing with next search result");
                                continue;
                            }
                        }
                        // When sAMAccountName has several values, the loop keeps the last one.
                        searchResult = child.Properties[SAMACCOUNTNAME];
                        if (searchResult != null)
                        {
                            for (int i = 0; i < searchResult.Count; ++i)
                            {
                                strAlias = searchResult[i] as string;
                            }
                        }

                        searchResult = child.Properties[DISPLAYNAME];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            strDisplayName = searchResult[0] as string;
                        }

                        searchResult = child.Properties[CN];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            strCommonName = searchResult[0] as string;
                        }

                        // The SID bytes are kept in bytesSID because RetrievePrimaryGroupDN needs
                        // them below to build the primary group's SID.
                        if (child.Properties[OBJECTSID] != null && child.Properties[OBJECTSID].Count > 0)
                        {
                            searchResult = child.Properties[OBJECTSID];
                            if (searchResult != null && searchResult.Count > 0)
                            {
                                bytesSID = searchResult[0] as byte[];
                                if (bytesSID != null)
                                {
                                    dataConversion.ManagedConvertSIDToStringSID(bytesSID, ref strSid);
                                }
                            }
                        }

                        // Each SID history value is converted separately and joined with ';'. A
                        // value that fails with ApplicationException is skipped, and an account
                        // without history ends with "".
                        searchResult = child.Properties[SIDHISTORY];
                        if (searchResult != null)
                        {
                            System.Text.StringBuilder sb = new StringBuilder();
                            bool firstOne = true;
                            for (int i = 0; i < searchResult.Count; ++i)
                            {
                                string strSIDHistory = "";

                                try
                                {
                                    dataConversion.ManagedConvertSIDToStringSID(searchResult[i] as byte[], ref strSIDHistory);
                                }
                                catch (ApplicationException exc)
                                {
                                    debug.DebugLvl(strMethodName, 1, "Exception in converting SID history to string [{0}] [{1}] [{2}] [{4}] [{5}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                                    continue;

                                }

                                if (strSIDHistory != null)
                                {
                                    if (firstOne)
                                    {
                                        sb.Append(strSIDHistory);
                                        firstOne = false;
                                    }
                                    else
                                    {
                                        sb.Append(';');
                                        sb.Append(strSIDHistory);
                                    }
                                }
                            }
                            strGroupSIDFromToken = sb.ToString();
                        }
                        // new Guid(byte[]) reads the 16 bytes in the layout Active Directory uses
                        // for objectGUID, and ToString gives the hyphenated 36-character form. An
                        // empty value yields Guid.Empty's string.
                        searchResult = child.Properties[OBJECTGUID];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            try
                            {
                                byte[] strGuidAsByteString = searchResult[0] as byte[];
                                if (strGuidAsByteString == null || strGuidAsByteString.Length == 0)
                                {
                                    strGuid = Guid.Empty.ToString();
                                }
                                else
                                {
                                    strGuid = new Guid(strGuidAsByteString).ToString();
                                }
                            }
                            catch (ApplicationException exc)
                            {
                                debug.DebugLvl(strMethodName, 1, "Exception [{0}] [{1}] [{2}] [{3}] [{4}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                            }
                        }
                        searchResult = child.Properties[SMTPMAILADDRESS];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            strEmailAddress = searchResult[0] as string;
                        }
                        searchResult = child.Properties[USERPRINCIPALNAME];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            proxyAddress = searchResult[0] as string;
                        }

                        // Every value, including the last, is followed by ';'.
                        searchResult = child.Properties[PROXYADDRESSES];
                        if (searchResult != null && searchResult.Count > 0)
                        {
                            foreach (object foundAddr in searchResult)
                            {
                                strProxyAddresses += foundAddr as string;
                                strProxyAddresses += ';';
                            }
                        }

                        debug.DebugLvl(strMethodName, 5, "object DN [{0}] displayname [{1}], samaccountname [{2}], commonname [{3}], smtpmailaddress [{4}], userprincipalname [{5}], proxysmtpAddress [{6}]",
                            strObjectDN, strDisplayName, strAlias, strCommonName, strEmailAddress, proxyAddress, strProxyAddresses);

                        // The runtime type decides which structure is filled: a DataTable gets one
                        // positional row matching _tableColumnList, and a dictionary gets ten
                        // keyed values. A duplicate DN row or a duplicate key throws. The catch
                        // only skips storing this result, so its memberOf, primary group and
                        // member links below are still followed.
                        try
                        {
                            if (datastructure is DataTable)
                            {
                                DataTable dTable = datastructure as DataTable;
                                dTable.Rows.Add(new object[] { strObjectDN, strCommonName, strDisplayName, strAlias, strSid, strGroupSIDFromToken, strGuid });
                            }
                            if (datastructure is Dictionary<string, string>)
                            {
                                Dictionary<string, string> objInfo = datastructure as Dictionary<string, string>;
                                objInfo.Add(DISTINGUISHEDNAME, strObjectDN);
                                objInfo.Add(CN, strCommonName);
                                objInfo.Add(DISPLAYNAME, strDisplayName);
                                objInfo.Add(SAMACCOUNTNAME, strAlias);
                                objInfo.Add(OBJECTSID, strSid);
                                objInfo.Add(SIDHISTORY, strGroupSIDFromToken);
                                objInfo.Add(OBJECTGUID, strGuid);
                                objInfo.Add(SMTPMAILADDRESS, strEmailAddress);
                                objInfo.Add(USERPRINCIPALNAME, proxyAddress);
                                objInfo.Add(PROXYADDRESSES, strProxyAddresses);
                            }
                        }
                        catch (Exception exc)
                        {
                            debug.DebugLvl(strMethodName, 4, "Not Adding group to datastructure because of the exception {0}", exc.Message);
                        }

                        // The requested properties choose the direction of the walk: memberOf with
                        // primaryGroupID follows parents, and member follows children.
                        if (propertiesToFetch.Contains(MEMBEROF))
                        {

                            searchResult = child.Properties[MEMBEROF];
                            if (searchResult != null)
                            {
                                for (int i = 0; i < searchResult.Count; ++i)
                                {
                                    string strParentGroup = searchResult[i] as string;
                                    if (strParentGroup != null)
                                    {
                                        debug.DebugLvl(strMethodName, 5, "Found parent group name DN [{0}] for object [{1}]", strParentGroup, strObjectDN);

                                        outList.Add(strParentGroup);
                                    }
                                }
                            }
                            // The primary group is not in memberOf, so its DN is derived from
                            // primaryGroupID and the SID read above, then added as a parent.
                            if (child.Properties[PRIMARYGROUPID] != null && child.Properties[PRIMARYGROUPID].Count > 0)
                            {
                                int primaryGroupID = 0;
                                searchResult = child.Properties[PRIMARYGROUPID];
                                if (searchResult != null && searchResult.Count > 0)
                                {
                                    primaryGroupID = (int)searchResult[0];
                                    debug.DebugLvl(strMethodName, 5, "PrimaryGroupID: [{0}]", primaryGroupID.ToString());
                                    string strPrimaryGroupDN = String.Empty;
                                    RetrievePrimaryGroupDN(search, primaryGroupID, bytesSID, ref strPrimaryGroupDN);
                                    debug.DebugLvl(strMethodName, 5, "Found parent group name DN [{0}] for object [{1}]", strPrimaryGroupDN, strObjectDN);

                                    outList.Add(strPrimaryGroupDN);
                                }
                            }
                        }
                        // Each member value is a DN and goes into outList for the next level.
                        if (propertiesToFetch.Contains(MEMBER))
                        {
                            debug.DebugLvl(strMethodName, 4, " number of members in object [{0}] are [{1}]", strObjectDN, child.Properties[MEMBER].Count);

                            searchResult = child.Properties[MEMBER];
                            if (searchResult != null)
                            {
                                for (int i = 0; i < searchResult.Count; ++i)
                                {
                                    string strMemberObjectDN = searchResult[i] as string;
                                    if (strMemberObjectDN != null)
                                    {
                                        debug.DebugLvl(strMethodName, 5, "Found member name DN [{0}] for object [{2}]",
                                                       strMemberObjectDN, strObjectDN);
                                        outList.Add(strMemberObjectDN);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        private void initLogger()
        {
            if (debug == null) debug = DM2WebLib.Utils.LogUtil.getLogger();

        }

        /// <summary>
        /// Walks member links down from the group found by sAMAccountName and joins the collected
        /// SIDs with ';'. The group's own row stays in the member table, so its own SID is
        /// included. An unknown name returns the "S-1-0-0" marker.
        /// </summary>
        internal string GetMemberSIDs(string groupSAMName)
        {
            string strMethodName = "ADAuthenticator:GetMemberSIDs";
            string grpDN = GetObjectDN(_dNCEntry, groupSAMName);
            if (grpDN == null || grpDN.Length == 0)
            {
                debug.DebugLvl(strMethodName, 1, "No group DN for account name [{0}]. Returning null", groupSAMName);
                return "S-1-0-0";
            }

            GetMemberDNswithCacheLookup(_dNCEntry, grpDN);
            debug.DebugLvl(strMethodName, 1, "Total Members in [{0}]: [{1}]", grpDN, _groupMemberDNs.Count);
            string csvMemberSIDs = "";
            bool bf = true;
            foreach (string sid in _groupMemberSIDs)
            {
                if (!bf) csvMemberSIDs += ";";
                bf = false;
                csvMemberSIDs += sid;

            }
            debug.DebugLvl(strMethodName, 4, "Member SIDs [{0}]", csvMemberSIDs);
            return csvMemberSIDs;
        }

        /// <summary>
        /// Like GetMemberSIDs but for GUIDs, and it skips empty entries. An unknown name returns
        /// Guid.Empty's string rather than "S-1-0-0".
        /// </summary>
        internal string GetMemberGUIDs(string groupSAMName)
        {
            string strMethodName = "ADAuthenticator:GetMemberGUIDs";
            string grpDN = GetObjectDN(_dNCEntry, groupSAMName);
            if (grpDN == null || grpDN.Length == 0)
            {
                debug.DebugLvl(strMethodName, 1, "No group DN for account name [{0}]. Returning null", groupSAMName);
                return Guid.Empty.ToString();
            }
            GetMemberDNswithCacheLookup(_dNCEntry, grpDN);

            debug.DebugLvl(strMethodName, 1, "Total Members in [{0}]: [{1}]", grpDN, _groupMemberDNs.Count);
            string csvMemberGUIDs = "";
            bool bf = true;
            foreach (string sid in _groupMemberGUIDs)
            {
                if (sid != String.Empty)
                {
                    if (!bf) csvMemberGUIDs += ";";
                    bf = false;
                    csvMemberGUIDs += sid;
                }

            }
            debug.DebugLvl(strMethodName, 4, "Member GUIDs [{0}]", csvMemberGUIDs);
            return csvMemberGUIDs;
        }

        /// <summary>
        /// Member-side twin of GetGroupDNswithCacheLookup, cached under the group DN in
        /// LDAPMemberGrp. Only member is followed, so accounts that belong solely through their
        /// primaryGroupID are not reached. The starting group's own row is kept in the table.
        /// </summary>
        void GetMemberDNswithCacheLookup(DirectoryEntry entry, string groupDN)
        {
            string strMethodName = "ADAuthenticator:GetMemberDNswithCacheLookup";

            debug.DebugLvl(strMethodName, 2, "Going to get all members of group DN [{0}]", groupDN);

            List<string> propertiesToLoad;
            DataTable masterTable = _memberInfoTable.Clone();
            try
            {
                object objectCacheValue = CacheImpl.Get(groupDN, CacheImpl.CacheEntity.LDAPMemberGrp);
                bool bAddToCache = true;
                if (objectCacheValue != null && objectCacheValue is DataTable)
                {
                    masterTable = objectCacheValue as DataTable;
                    if (masterTable != null)
                    {
                        bAddToCache = false;
                        debug.DebugLvl(strMethodName, 3, "Object member information for object  [{0}] found in cache", groupDN);
                    }
                    else
                    {
                        debug.DebugLvl(strMethodName, 2, "Info: Object [{0}] information is empty in the cache...", groupDN);
                    }
                }
                if (bAddToCache)
                {
                    debug.DebugLvl(strMethodName, 3, "Retrieving [{0}] member information from AD", groupDN);

                    propertiesToLoad = new List<string>();
                    propertiesToLoad.Add(MEMBER);
                    propertiesToLoad.Add(OBJECTSID);
                    propertiesToLoad.Add(SIDHISTORY);
                    propertiesToLoad.Add(OBJECTGUID);
                    propertiesToLoad.Add(CN);
                    propertiesToLoad.Add(SAMACCOUNTNAME);
                    propertiesToLoad.Add(DISPLAYNAME);
                    propertiesToLoad.Add(DISTINGUISHEDNAME);
                    propertiesToLoad.Add(OBJECTCLASS);
                    List<string> totalProjectionDNList = new List<string>(250);
                    GetHierarcyDNs(entry, groupDN, propertiesToLoad, ref totalProjectionDNList, ref masterTable);
                    lockObj.EnterWriteLock();
                    objectCacheValue = CacheImpl.Get(groupDN, CacheImpl.CacheEntity.LDAPMemberGrp);
                    if (objectCacheValue != null && objectCacheValue is DataTable)
                    {
                        DataTable existingTable = objectCacheValue as DataTable;
                        if (existingTable != null)
                        {
                            bAddToCache = false;
                            masterTable = existingTable;
                            debug.DebugLvl(strMethodName, 3, "Object member information for object  [{0}] found in cache in second lookup", groupDN);
                        }
                        else
                        {
                            debug.DebugLvl(strMethodName, 2, "Info: Object [{0}] information is empty in the cache...", groupDN);
                        }
                    }
                    if (bAddToCache)
                    {
                        CacheImpl.Add(groupDN, masterTable, CacheImpl.CacheEntity.LDAPMemberGrp);
                    }
                    lockObj.ExitWriteLock();
                }
                debug.DebugLvl(strMethodName, 2, "Total number of members in [{0}] (direct/indirect) : [{1}]", groupDN, masterTable.Rows.Count);

                _groupMemberDNs.Clear();
                _groupMemberGUIDs.Clear();
                _groupMemberSIDs.Clear();
                foreach (DataRow drow in masterTable.Rows)
                {
                    _groupMemberDNs.Add(drow[DISTINGUISHEDNAME] as string);
                    _groupMemberGUIDs.Add(drow[OBJECTGUID] as string);
                    _groupMemberSIDs.Add(drow[OBJECTSID] as string);

                    // if there is a sidhistory add it also
                    string sidhistory = drow[SIDHISTORY] as string;
                    if (sidhistory.Length > 1) _groupMemberSIDs.Add(drow[SIDHISTORY] as string);
                }
            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception while retrieving the parent group info for object [{0}], exc: [{1}]", groupDN, exc.Message);
            }
        }

        /// <summary>
        /// Runs one query per DN. Every objectSid and sIDHistory value of each hit is converted,
        /// added to the array and appended to the ';'-joined string in the same order, so the two
        /// outputs match entry for entry. The shared searcher changes only its filter between DNs.
        /// </summary>
        internal string[] GetSIDs(ref string semicolonDelimitedSIDs, List<string> dnList)
        {
            string strMethodName = "ADAuthenticator:GetSIDs";
            // get the complete member as distinguished names
            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            search.PropertiesToLoad.Add(OBJECTSID);
            search.PropertiesToLoad.Add(SIDHISTORY);
            System.Collections.ArrayList sidArrayList = new System.Collections.ArrayList();
            StringBuilder sidStringBuilder = new StringBuilder();
            bool first = true;
            foreach (string strDN in dnList)
            {
                debug.DebugLvl(strMethodName, 2, "Going to get the SIDs of DN [{0}]", strDN);

                search.Filter = String.Format("({0}={1})", DISTINGUISHEDNAME, ReplaceSpecialCharacters(strDN));

                debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);
                SearchResultCollection results = search.FindAll();
                if (results == null)
                {
                    debug.DebugLvl(strMethodName, 1, "Did not find SIDs for DN [{0}]. Continuing", strDN);
                    continue;
                }
                foreach (SearchResult result in results)
                {
                    // get current users SID
                    ResultPropertyValueCollection searchResult = result.Properties[OBJECTSID];

                    if (searchResult != null)
                    {
                        for (int i = 0; i < searchResult.Count; ++i)
                        {
                            string currentSid = "";
                            try
                            {
                                UMDataConversionWrapper dataConversion = new UMDataConversionWrapper();
                                dataConversion.ManagedConvertSIDToStringSID(searchResult[i] as byte[], ref currentSid);
                            }
                            catch (ApplicationException exc)
                            {
                                debug.DebugLvl(strMethodName, 1, "Exception in converting SID to string [{0}] [{1}] [{2}] [{4}] [{5}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                                continue;
                            }

                            if (currentSid != null)
                            {
                                sidArrayList.Add(currentSid);

                                if (first)
                                {
                                    sidStringBuilder.Append(currentSid);
                                    first = false;
                                }
                                else
                                {
                                    sidStringBuilder.Append(';');
                                    sidStringBuilder.Append(currentSid);
                                }

                            }
                        }
                    }
                    searchResult = result.Properties[SIDHISTORY];

                    if (searchResult != null)
                    {

                        for (int i = 0; i < searchResult.Count; ++i)
                        {
                            string currentSid = "";
                            try
                            {
                                UMDataConversionWrapper dataConversion = new UMDataConversionWrapper();
                                dataConversion.ManagedConvertSIDToStringSID(searchResult[i] as byte[], ref currentSid);
                            }
                            catch (ApplicationException exc)
                            {
                                debug.DebugLvl(strMethodName, 1, "Exception in converting SID history to string [{0}] [{1}] [{2}] [{4}] [{5}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                                continue;

                            }

                            if (currentSid != null)
                            {
                                sidArrayList.Add(currentSid);
                                if (first)
                                {
                                    sidStringBuilder.Append(currentSid);
                                    first = false;
                                }
                                else
                                {
                                    sidStringBuilder.Append(';');
                                    sidStringBuilder.Append(currentSid);
                                }

                            }
                        }
                    }
                }
                results.Dispose();
            }
            semicolonDelimitedSIDs = sidStringBuilder.ToString();
            debug.DebugLvl(strMethodName, 5, "SID list [{0}]", sidArrayList.ToString());
            return (string[])sidArrayList.ToArray(typeof(System.String));
        }

        /// <summary>
        /// The array can have fewer entries than the string has SIDs, because a group's SID history
        /// is stored as one ';'-joined entry.
        /// </summary>
        internal string[] GetGroupSIDs(string userName, ref string semicolonDelimitedSIDs)
        {
            GetGroupDNswithCacheLookup(_dNCEntry, GetObjectDN(_dNCEntry, userName));
            semicolonDelimitedSIDs = String.Join(";", _groupSIDs.ToArray());
            return _groupSIDs.ToArray();
        }

        /// <summary>
        /// Same shape as GetSIDs but for objectGUID, writing Guid.Empty's string for an empty
        /// value. Entries in the array and in the ';'-joined string correspond one to one.
        /// </summary>
        internal string[] GetGUIDs(ref string semicolonDelimitedGUIDs, List<string> dnList)
        {
            string strMethodName = "ADAuthenticator:GetGUIDs";
            // get the complete member as distinguished names
            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            search.PropertiesToLoad.Add(OBJECTGUID);
            System.Collections.ArrayList sidArrayList = new System.Collections.ArrayList();
            StringBuilder sidStringBuilder = new StringBuilder();
            bool first = true;
            foreach (string strDN in dnList)
            {
                search.Filter = String.Format("({0}={1})", DISTINGUISHEDNAME, ReplaceSpecialCharacters(strDN));

                debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);
                SearchResultCollection results = search.FindAll();
                if (results == null)
                {
                    debug.DebugLvl(strMethodName, 1, "Search for GUID for user [{0}] returned null. Continuing", strDN);
                    continue;
                }
                foreach (SearchResult result in results)
                {
                    ResultPropertyValueCollection searchResult = result.Properties[OBJECTGUID];

                    if (searchResult != null)
                    {
                        for (int i = 0; i < searchResult.Count; ++i)
                        {
                            string currentSid = "";
                            try
                            {
                                byte[] str = (searchResult[i] as byte[]);
                                if (str == null || str.Length == 0)
                                {
                                    currentSid = Guid.Empty.ToString();
                                }
                                else
                                {
                                    currentSid = new Guid(str).ToString();
                                }
                            }
                            catch (ApplicationException exc)
                            {
                                debug.DebugLvl(strMethodName, 1, "Exception [{0}] [{1}] [{2}] [{3}] [{4}]", exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
                                continue;
                            }

                            if (currentSid != null)
                            {
                                sidArrayList.Add(currentSid);

                                if (first)
                                {
                                    sidStringBuilder.Append(currentSid);
                                    first = false;
                                }
                                else
                                {
                                    sidStringBuilder.Append(';');
                                    sidStringBuilder.Append(currentSid);
                                }

                            }
                        }
                    }
                }
                results.Dispose();
            }
            semicolonDelimitedGUIDs = sidStringBuilder.ToString();

            return (string[])sidArrayList.ToArray(typeof(System.String));
        }

        /// <summary>
        /// Same as GetGroupSIDs but returns the group GUIDs, which line up with _groupDNs because
        /// each row adds exactly one GUID.
        /// </summary>
        internal string[] GetGroupGUIDs(string userName, ref string semicolonDelimitedGUIDs)
        {
            GetGroupDNswithCacheLookup(_dNCEntry, GetObjectDN(_dNCEntry, userName));
            semicolonDelimitedGUIDs = String.Join(";", _groupGUIDs.ToArray());
            return _groupGUIDs.ToArray();
        }

        /// <summary>
        /// Reads objectGUID from the cached object info; null means no object was found for
        /// userName.
        /// </summary>
        internal string GetUserGUID(string userName)
        {
            string strMethodName = "ADAuthenticator:GetUserGUID";
            debug.DebugLvl(strMethodName, 2, "Going to find the GUID for user [{0}]", userName);
            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            Dictionary<string, string> objectInfo = new Dictionary<string, string>();
            GetObjectADInfo(search, userName, ref objectInfo);
            string objectGUID = "";
            if (objectInfo == null || objectInfo.Count == 0)
            {
                debug.DebugLvl(strMethodName, 2, "Object GUID is null for user [{0}]", userName);
                return null;
            }
            objectGUID = objectInfo[OBJECTGUID];
            debug.DebugLvl(strMethodName, 2, "Object GUID [{0}]", objectGUID.ToString());
            return objectGUID;

        }

        /// <summary>
        /// An empty alias returns "" and leaves both ref values untouched. An empty mail value
        /// falls back to userPrincipalName. The history is the raw ';'-terminated proxyAddresses
        /// string.
        /// </summary>
        internal string GetUserDisplayName(string alias, ref string smtpAddress, ref string smtpHistory)
        {
            string strMethodName = "ADAuthenticator:GetUserDisplayName";
            if (alias == null || alias.Length == 0)
            {
                debug.DebugLvl(strMethodName, 2, "Alias name is empty");
                return "";
            }

            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            Dictionary<string, string> objectInfo = new Dictionary<string, string>();
            GetObjectADInfo(search, alias, ref objectInfo);

            string strDisplayName = objectInfo[DISPLAYNAME];
            smtpAddress = objectInfo[SMTPMAILADDRESS];
            if (smtpAddress.Length == 0)
            {
                smtpAddress = objectInfo[USERPRINCIPALNAME];
            }
            smtpHistory = objectInfo[PROXYADDRESSES];
            debug.DebugLvl(strMethodName, 2, "Display Info for user [{0}]: displayname [{1}], smtpAddress [{2}], smtphistory [{3}]", alias, strDisplayName, smtpAddress, smtpHistory);
            return strDisplayName;

        }

        /// <summary>
        /// Also stores the SID history, which is the ';'-joined string GetPropertiesInNextLevel
        /// built and may hold several SIDs; GetUserandGroupSIDS places it after the user's SID.
        /// </summary>
        internal string GetUserSID(string userName)
        {
            string strMethodName = "ADAuthenticator:GetUserSID";
            // get current users SID
            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            Dictionary<string, string> objectInfo = new Dictionary<string, string>();
            GetObjectADInfo(search, userName, ref objectInfo);

            if (objectInfo == null || objectInfo.Count == 0)
            {
                debug.DebugLvl(strMethodName, 2, "Error: Object SID is null for user [{0}]", userName);
                return null;
            }
            _userSID = objectInfo[OBJECTSID];
            _userSIDHistory = objectInfo[SIDHISTORY];
            debug.DebugLvl(strMethodName, 2, "User SID [{0}], sidhistory [{1}]", _userSID, _userSIDHistory);
            return _userSID;
        }

        /// <summary>
        /// An empty result becomes the "S-1-0-0" marker, which
        /// SidCommaDelimitedStringWithGrpMembers tests for.
        /// </summary>
        internal string GetGroupMemberSIDs(string groupName)
        {
            // get the sids of the hierarchical members of the group
            string semicolonDelimitedMemberSIDs = GetMemberSIDs(groupName);
            if (semicolonDelimitedMemberSIDs == null || semicolonDelimitedMemberSIDs.Length == 0)
            {
                semicolonDelimitedMemberSIDs = "S-1-0-0";
            }

            return semicolonDelimitedMemberSIDs;

        }
        internal string GetGroupMemberGUIDs(string groupName)
        {
            // get the guid of the hierarchical members of the group
            string semicolonDelimitedMemberGUIDS = GetMemberGUIDs(groupName);
            if (semicolonDelimitedMemberGUIDS == null || semicolonDelimitedMemberGUIDS.Length == 0)
            {
                semicolonDelimitedMemberGUIDS = Guid.Empty.ToString();
            }

            return semicolonDelimitedMemberGUIDS;

        }
        /// <summary>
        /// Sets _searchUserName directly, so the setter's reset does not run. Example: user SID
        /// "S-1-5-21-1-2-3-1105", no history and one group "S-1-5-21-1-2-3-1200" give
        /// "S-1-5-21-1-2-3-1105;S-1-1-0;S-1-5-21-1-2-3-1200" and a three-element array. An
        /// unresolved user gives the single marker "S-1-0-0" in both.
        /// </summary>
        internal string[] GetUserandGroupSIDS(string userName, ref string semicolonDelimitedSIDs)
        {
            string[] sidArrayList = null;
            _searchUserName = userName;
            string currentUsersSid = GetUserSID(userName);
            if (currentUsersSid == null || currentUsersSid.Length == 0)
            {
                sidArrayList = new string[1];
                sidArrayList[0] = "S-1-0-0";

                semicolonDelimitedSIDs = "S-1-0-0";
                return sidArrayList;
            }


            string csvGroupSIDs = null;
            string[] groupSIDs = GetGroupSIDs(userName, ref csvGroupSIDs);
            if (groupSIDs != null && groupSIDs.Length > 0)
            {

                // User ; sidhis; everyone; groups
                if (_userSIDHistory != null && _userSIDHistory.Trim().Length > 0)
                    semicolonDelimitedSIDs = currentUsersSid + ";" + _userSIDHistory + ";" + EVERYONE_SID + ";" + csvGroupSIDs;
                else
                    semicolonDelimitedSIDs = currentUsersSid + ";" + EVERYONE_SID + ";" + csvGroupSIDs;

                // Two fixed slots hold the user SID and S-1-1-0, and the groups follow from index
                // 2. The SID history that the string carries is not in the array.
                sidArrayList = new string[1 + 1 + groupSIDs.Length];

                sidArrayList[0] = currentUsersSid;
                sidArrayList[1] = EVERYONE_SID;
                groupSIDs.CopyTo(sidArrayList, 2);
            }
            else
            {
                semicolonDelimitedSIDs = currentUsersSid + ";" + EVERYONE_SID;

                sidArrayList = new string[2];
                sidArrayList[0] = currentUsersSid;
                sidArrayList[1] = EVERYONE_SID;
            }
            return sidArrayList;
        }

        /// <summary>
        /// Same layout as GetUserandGroupSIDS without Everyone or history: the user's GUID first,
        /// then the group GUIDs. Guid.Empty's string marks an unresolved user in both outputs.
        /// </summary>
        internal string[] GetUserandGroupGUIDS(string userName, ref string semicolonDelimitedGUIDs)
        {
            string[] guidArrayList = null;
            _searchUserName = userName;

            string currentUsersGuid = GetUserGUID(userName);

            if (currentUsersGuid == null || currentUsersGuid.Length == 0)
            {
                guidArrayList = new string[1];
                guidArrayList[0] = Guid.Empty.ToString();

                semicolonDelimitedGUIDs = Guid.Empty.ToString();
                return guidArrayList;
            }


            string csvGroupGUIDs = null;
            string[] groupGUIDs = GetGroupGUIDs(userName, ref csvGroupGUIDs);
            if (groupGUIDs != null && groupGUIDs.Length > 0)
            {
                semicolonDelimitedGUIDs = currentUsersGuid + ";" + csvGroupGUIDs;
                guidArrayList = new string[1 + groupGUIDs.Length];
                guidArrayList[0] = currentUsersGuid;
                groupGUIDs.CopyTo(guidArrayList, 1);
            }
            else
            {
                semicolonDelimitedGUIDs = currentUsersGuid;

                guidArrayList = new string[1];
                guidArrayList[0] = currentUsersGuid;
            }
            return guidArrayList;
        }

        /// <summary>
        /// Fills only the string: the user's GUID followed by the GUIDs reached through member
        /// links from the same name. GetMemberGUIDs keeps the starting row, so the user's own GUID
        /// usually appears twice. If that walk finds nothing, GetGroupMemberGUIDs supplies
        /// Guid.Empty's string, which is appended.
        /// </summary>
        internal void GetUserandMemberGUIDS(string userName, ref string semicolonDelimitedGUIDs)
        {
            _searchUserName = userName;

            string currentUsersGuid = GetUserGUID(userName);

            if (currentUsersGuid == null || currentUsersGuid.Length == 0)
            {
                semicolonDelimitedGUIDs = Guid.Empty.ToString();
                return;
            }

            string csvMemberGUIDs = GetGroupMemberGUIDs(userName);
            if (csvMemberGUIDs != null && csvMemberGUIDs.Length > 0)
            {
                semicolonDelimitedGUIDs = currentUsersGuid + ";" + csvMemberGUIDs;

            }
            else
            {
                semicolonDelimitedGUIDs = currentUsersGuid;
            }
        }

        /// <summary>
        /// Uses the part after the last backslash of the login name, and throws when
        /// AuthenticateUser has not stored one.
        /// </summary>
        internal string[] GetUserandGroupSIDS(ref string semicolonDelimitedSIDs)
        {
            string strMethodName = "ADAuthenticator:GetUserandGroupSIDS";
            if (_currentLoginFQUserName == null)
            {
                debug.DebugLvl(strMethodName, 1, "Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }

            return GetUserandGroupSIDS(_currentLoginFQUserName.Substring(_currentLoginFQUserName.LastIndexOf('\\') + 1), ref semicolonDelimitedSIDs);

        }

        /// <summary>
        /// Substring search on sAMAccountName, displayName and proxyAddresses. For input "ab" the
        /// filter is "(|(sAMAccountName=*ab*)(displayName=*ab*)(proxyAddresses=*ab*))". The input
        /// is escaped first, so a '*' in it matches a literal asterisk instead of widening the
        /// search. Null or empty input returns an empty list.
        /// </summary>
        internal List<string> GetUserAliases(string user)
        {
            string strMethodName = "ADAuthenticator:GetUserAliases";
            if (_dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }

            List<string> lstAliases = new List<string>();

            // this method does a display name based search and returns a list of users that match
            // the displayname

            if (user == null || user.Length == 0)
            {
                return lstAliases;
            }

            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            search.PropertiesToLoad.Add(SAMACCOUNTNAME);
            search.PropertiesToLoad.Add(SMTPMAILADDRESS);

            search.Filter = String.Format("(|({1}={0})({2}={0})({3}={0}))", "*" + ReplaceSpecialCharacters(user) + "*", SAMACCOUNTNAME, DISPLAYNAME, PROXYADDRESSES);
            debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);

            using (SearchResultCollection results = search.FindAll())

            if (results != null)
            {
                foreach (SearchResult foundUser in results)
                {
                    ResultPropertyValueCollection searchResult = foundUser.Properties[SAMACCOUNTNAME];
                    if (searchResult != null)
                    {
                        for (int i = 0; i < searchResult.Count; ++i)
                        {
                            string strUser = searchResult[i] as string;
                            if (strUser != null)
                            {
                                debug.DebugLvl(strMethodName, 4, "user alias [{0}]", strUser);
                                lstAliases.Add(strUser);
                            }
                        }
                    }

                }
            }
            return lstAliases;
        }

        /// <summary>
        /// Returns every objectClass value of the first match, such as top, person,
        /// organizationalPerson and user for a user account. An empty list means no match or empty
        /// input.
        /// </summary>
        internal List<string> GetObjectClass(string objectSamName)
        {
            string strMethodName = "ADAuthenticator:GetObjectClass";
            List<string> lstObjectClass = new List<string>();
            if (_dNCEntry == null)
            {
                debug.DebugLvl(strMethodName, 1, "Root object is null");
                throw new ApplicationException("Root search object not initiated, please authenticate using proper user name, password and domain name");
            }
            if (objectSamName == null || objectSamName.Length == 0)
            {
                return lstObjectClass;
            }

            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            search.PropertiesToLoad.Add(OBJECTCLASS);
            search.Filter = String.Format("({0}={1})", SAMACCOUNTNAME, ReplaceSpecialCharacters(objectSamName));
            debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);

            SearchResult result = search.FindOne();

            if (result == null)
            {
                debug.DebugLvl(strMethodName, 1, "Search query to get the object class returned null");

                return lstObjectClass;
            }

            ResultPropertyValueCollection searchResult = result.Properties[OBJECTCLASS];
            if (searchResult != null)
            {
                for (int i = 0; i < searchResult.Count; ++i)
                {
                    string strObjectClass = searchResult[i] as string;
                    if (strObjectClass != null)
                    {
                        debug.DebugLvl(strMethodName, 4, "Object class is [{0}]", strObjectClass);
                        lstObjectClass.Add(strObjectClass);
                    }
                }
            }

            return lstObjectClass;
        }

        /// <summary>
        /// Splits on ';', dropping empty pieces, and rejoins the SIDs that
        /// Utilities.isAWellKnownSID1 rejects. The firstTime flag turns true after the first kept
        /// SID and puts a ';' before each later one, so "A;;B" with neither SID well-known gives
        /// "A;B".
        /// </summary>
        internal string SiftOutWellKnownSids(string semicolondelimitedSIDList)
        {

            char[] split = { ';' };
            string[] splitted = semicolondelimitedSIDList.Split(split, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new StringBuilder();
            bool firstTime = false;

            foreach (string strSID in splitted)
            {

                if (!Utilities.isAWellKnownSID1(strSID))
                {
                    if (firstTime)
                    {
                        sb.Append(';');
                    }
                    sb.Append(strSID);
                    firstTime = true;
                }
            }
            return sb.ToString();
        }



        /// <summary>
        /// Escapes LDAP filter metacharacters as in RFC 4515, plus '/'. The backslash goes first,
        /// because replacing it later would also hit the backslashes just added and turn "\2a" into
        /// "\5c2a". Example: "a*(b)" becomes "a\2a\28b\29". Null or empty input is returned as is.
        /// </summary>
        internal string ReplaceSpecialCharacters(string inputString)
        {
            if (String.IsNullOrEmpty(inputString))
                return inputString;

            StringBuilder outSb = new StringBuilder(inputString);

            outSb = outSb.Replace("\\", "\\5c").Replace("*", "\\2a").
                         Replace("(", "\\28").Replace(")", "\\29").
                         Replace("\0", "\\00").
                         Replace("/", "\\2f");

            return outSb.ToString();
        }

        /// <summary>
        /// Looks for the account whose msExchMasterAccountSid equals the argument and returns its
        /// sAMAccountName, which is also kept in _resourceDomainUserDisplayName. The argument
        /// enters the filter without escaping, so it must already be in filter form. With no match
        /// or an error, the field's earlier value is returned.
        /// </summary>
        internal string GetResourceDomainUserDisplayName(string objectSidOfAdminDomain)
        {
            string strMethodName = "ADAuthenticator:GetResourceDomainUserDisplayName";
            DirectorySearcher search = new DirectorySearcher(_dNCEntry);
            search.PropertiesToLoad.Add(SAMACCOUNTNAME);
            search.Filter =
                 String.Format("({0}={1})", msExchMasterAccountSid, objectSidOfAdminDomain);

            debug.DebugLvl(strMethodName, 2, "Firing the LDAP query [{0}]", search.Filter);

            try
            {
                SearchResult result = search.FindOne();

                if (result == null)
                {
                    debug.DebugLvl(strMethodName, 1, "The display name could not be found for: [{0}={1}]", msExchMasterAccountSid, objectSidOfAdminDomain);
                }
                else
                {
                    _resourceDomainUserDisplayName =
                        result.Properties[SAMACCOUNTNAME][0] as string;
                }
            }
            catch (Exception exc)
            {
                debug.DebugLvl(strMethodName, 1, "Exception [{0}] [{1}] [{2}] [{4}] [{5}]",
                   exc.Message, exc.InnerException, exc.Source, exc.StackTrace, exc.TargetSite);
            }

            return _resourceDomainUserDisplayName;
        }


        /// <summary>
        /// Searches proxyAddresses for "SMTP:" plus the escaped address and returns the first
        /// non-empty sAMAccountName found. It returns String.Empty when nothing matches or the
        /// search fails; errors are logged, not thrown.
        /// </summary>
        internal string DoesADContainSMTPAddress(string smtp)
        {
            String strMethodName = "ADAuthenticator:DoesADContainSMTPAddress";

            bool bFlag = false;
            String result = String.Empty;
            try
            {
                DirectorySearcher search = new DirectorySearcher(_dNCEntry);
                search.Filter = String.Format("({0}={1}:{2})", PROXYADDRESSES, SMTP, ReplaceSpecialCharacters(smtp));
                List<string> propertiesToLoad = new List<string>();
                propertiesToLoad.Add(SAMACCOUNTNAME);

                search.PropertiesToLoad.Clear();
                search.PropertiesToLoad.AddRange(propertiesToLoad.ToArray());

                using (SearchResultCollection results = search.FindAll())

                foreach (SearchResult child in results)
                {
                    if (child.Properties[SAMACCOUNTNAME] != null)
                    {
                        ResultPropertyValueCollection searchResult = child.Properties[SAMACCOUNTNAME];
                        if (searchResult.Count > 0)
                        {
                            for (int i = 0; i < searchResult.Count; ++i)
                            {
                                result = searchResult[i] as String;

                                if (!String.IsNullOrEmpty(result))
                                {
                                    bFlag = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (bFlag)
                    {
                        break;
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                debug.logException(strMethodName, exc);
            }
            catch (NotSupportedException exc)
            {
                debug.logException(strMethodName, exc);
            }
            catch (Exception exc)
            {
                debug.logException(strMethodName, exc);
            }

            debug.DebugLvl(strMethodName, 4, "Smtp Addr:[{0}], AD:[{1}], Found Smtp?:[{2}]", smtp, _serverName, bFlag);
            return result;
        }
        #endregion
    }
}
