/*
 * Gathers every setting a search, restore or bulk job needs into one object that is passed to each
 * worker class. Most properties forward straight to one of two helpers created in the constructor:
 * ServerParams for server and connection settings, and SearchParams for query, user, tagging and
 * legal hold options. Their defaults therefore come from those constructors. The job ID, focus,
 * application name, operation flags, result set name and serialized compliance object are kept in
 * fields of this class instead. No setter validates its value.
 */
using DM2WebLib;
using DM2WebDB;

namespace CVSearchAndDBWrapper 
{
    public class CVSearchAndDBParams
    {
        /// <summary>
        /// Both helpers are created here and never replaced, so a value set once is read back by
        /// every holder of this instance.
        /// </summary>
        public CVSearchAndDBParams() {
            m_serverParams = new ServerParams();
            m_searchParams = new SearchParams();
        }
        /// <summary>
        /// Forwards to SearchParams.DoAddToResultSet, which its constructor leaves at false.
        /// </summary>
        public bool DoAddToResultSet
        {
            get
            {
                return m_searchParams.DoAddToResultSet;
            }
            set
            {
                m_searchParams.DoAddToResultSet = value;
            }

        }
        /// <summary>
        /// Default false; when true, CVWebServerSearchAPI.processAllResultsAfterSearch submits the
        /// results for legal hold after any tagging.
        /// </summary>
        public bool DoLegalHold
        {
            get
            {
                return m_searchParams.DoLegalHold;
            }
            set
            {
                m_searchParams.DoLegalHold = value;
            }

        }

        /// <summary>
        /// Default false, set in the SearchParams constructor.
        /// </summary>
        public bool DoReferenceCopy {
            get {
                return m_searchParams.DoReferenceCopy;
            }
            set {
                m_searchParams.DoReferenceCopy = value;
            }
        }
        public string LegalHoldName
        {
            get
            {
                return m_searchParams.LegalHoldName;
            }
            set
            {
                m_searchParams.LegalHoldName = value;
            }
        }
        /// <summary>
        /// Defaults to -1 from the SearchParams constructor, with LHretentionTime at 0 and
        /// CreateNewLH at false.
        /// </summary>
        public int LegalHoldSP
        {
            get
            {
                return m_searchParams.LegalHoldSP;
            }
            set
            {
                m_searchParams.LegalHoldSP = value;
            }
        }
        public int LHretentionTime
        {
            get
            {
                return m_searchParams.LHretentionTime;
            }
            set
            {
                m_searchParams.LHretentionTime = value;
            }
        }

        public bool CreateNewLH
        {
            get
            {
                return m_searchParams.CreateNewLH;
            }
            set
            {
                m_searchParams.CreateNewLH = value;
            }
        }

        /// <summary>
        /// Returns the same ArrayList instance that SearchParams holds, so adding to the returned
        /// list changes the stored tags. It starts empty; processAllResultsAfterSearch reads its
        /// Count, so it must not be set to null.
        /// </summary>
        public System.Collections.ArrayList TagListAdd
        {
            get
            {
                return m_searchParams.TagsToAdd;
            }
            set
            {
                m_searchParams.TagsToAdd = value;
            }
        }

        /// <summary>
        /// Same rules as TagListAdd: it is a shared instance, starts empty and must not be null. A
        /// non-empty delete list alone is enough to start tagging.
        /// </summary>
        public System.Collections.ArrayList TagListDelete
        {
            get
            {
                return m_searchParams.TagsToDelete;
            }
            set
            {
                m_searchParams.TagsToDelete = value;
            }
        }

        /// <summary>
        /// This and the next three settings are what both job classes pass to dmConf.SetDBInfo in
        /// their init; DM2StagingPath has no default and is null until set.
        /// </summary>
        public string DM2StagingPath {
            get {
                return m_serverParams.DM2StagingPath;
            }
            set {
                m_serverParams.DM2StagingPath = value;
            }
        }

        /// <summary>
        /// Forwards to ServerParams.WebClientHostName, whose name differs from this property's.
        /// </summary>
        public string DM2WebClientHostName {
            get {
                return m_serverParams.WebClientHostName;
            }
            set {
                m_serverParams.WebClientHostName = value;
            }
        }

        /// <summary>
        /// Forwards to ServerParams.DM2ConnectString; it starts as an empty string, as does
        /// CSConnectionString.
        /// </summary>
        public string DM2ConnectionString {
            get {
                return m_serverParams.DM2ConnectString;
            }
            set {
                m_serverParams.DM2ConnectString = value;
            }
        }

        public string CSConnectionString {
            get {
                return m_serverParams.CSConnectString;
            }
            set {
                m_serverParams.CSConnectString = value;
            }
        }

        /// <summary>
        /// The query can come as XMLInputFile, XMLString, Keywords, RawFQLInputFile or
        /// RawFQLString; none has a default, so each unset one reads as null.
        /// </summary>
        public string XMLInputFile
        {
            get
            {
                return m_searchParams.XMLInputFile;
            }
            set
            {
                m_searchParams.XMLInputFile = value;
            }
        }
        
        public string Keywords {
                get {
                return m_searchParams.Keywords;
            }
            set {
                m_searchParams.Keywords = value;
            }
        }
        
        public string RawFQLInputFile
        {
            get
            {
                return m_searchParams.RawFQLInputFile;
            }
            set
            {
                m_searchParams.RawFQLInputFile = value;
            }
        }

        public string XMLString
        {
            get
            {
                return m_searchParams.XMLString;
            }
            set
            {
                m_searchParams.XMLString = value;
            }
        }

        public string RawFQLString
        {
            get
            {
                return m_searchParams.RawFQLString;
            }
            set
            {
                m_searchParams.RawFQLString = value;
            }
        }

        /// <summary>
        /// Defaults to UserType.endUser from the SearchParams constructor.
        /// </summary>
        public UserType UserType
        {
            get
            {
                return m_searchParams.UserType;
            }
            set
            {
                m_searchParams.UserType = value;
            }
        }

        public string User
        {
            get
            {
                return m_searchParams.User;
            }
            set
            {
                m_searchParams.User = value;
            }
        }

        /// <summary>
        /// Defaults to 13000 from the ServerParams constructor.
        /// </summary>
        public int BasePort
        {
            get
            {
                return m_serverParams.BasePort;
            }
            set
            {
                m_serverParams.BasePort = value;
            }
        }

        /// <summary>
        /// FastServer, Domain and Host have no defaults and read as null until set;
        /// RestoreManager.PrepareForRestore looks up the client ID by the Host name.
        /// </summary>
        public string FastServer
        {
            get
            {
                return m_serverParams.FastServer;
            }
            set
            {
                m_serverParams.FastServer = value;
            }
        }

        /// <summary>
        /// Starts as an empty string. RestoreManager turns it into a time-stamped subdirectory path
        /// and disables restore when that path is empty.
        /// </summary>
        public string RestoreFolder
        {
            get
            {
                return m_serverParams.RestoreFolder;
            }
            set
            {
                m_serverParams.RestoreFolder = value;
            }
        }

        public string Domain
        {
            get
            {
                return m_serverParams.Domain;
            }
            set
            {
                m_serverParams.Domain = value;
            }
        }

        public string Host
        {
            get
            {
                return m_serverParams.Host;
            }
            set
            {
                m_serverParams.Host = value;
            }
        }

        public string OutputFolder
        {
            get
            {
                return m_serverParams.OutputFolder;
            }
            set
            {
                m_serverParams.OutputFolder = value;
            }
        }

        /// <summary>
        /// Defaults to ResultXMLs from the ServerParams constructor.
        /// </summary>
        public string ResultXMLFolder
        {
            get 
            {
                return m_serverParams.ResultXMLFolder; 
            }
            set 
            {
                m_serverParams.ResultXMLFolder = value; 
            }
        }

        /// <summary>
        /// Defaults to Constants.DEFAULT_PAGE_SIZE, which is 1000.
        /// </summary>
        public int PageSize
        {
            get
            {
                return m_searchParams.PageSize;
            }
            set
            {
                m_searchParams.PageSize = value;
            }
        }

        public string Password
        {
            get
            {
                return m_searchParams.Password;
            }
            set
            {
                m_searchParams.Password = value;
            }
        }

        /// <summary>
        /// RestoreManager reads this once in its constructor and passes it to
        /// dmSchedule.SubmitRestoreToScheduler, so a later change does not reach a RestoreManager
        /// that is already built.
        /// </summary>
        public string UserGUID
        {
            get
            {
                return m_searchParams.UserGUID;
            }
            set
            {
                m_searchParams.UserGUID = value;
            }
        }

        /// <summary>
        /// Stored in this class rather than in either helper, like ResultSetName, ApplicationName,
        /// Focus, JobID and CompDirectorObject.
        /// </summary>
        public int OpFlags
        {
            get
            {
                return m_opFlags;
            }
            set
            {
                m_opFlags = value;
            }
        }

        public string ResultSetName
        {
            get
            {
                return m_ResultSetName;
            }
            set
            {
                m_ResultSetName = value;
            }
        }

        /// <summary>
        /// ApplicationName and Focus set up logging in both job classes; Focus is also handed to
        /// dmConf.SetDBInfo.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return m_appName;
            }
            set
            {
                m_appName = value;
            }
        }

        public string Focus
        {
            get
            {
                return m_focus;
            }
            set
            {
                m_focus = value;
            }
        }

        /// <summary>
        /// Cast to an unsigned 64-bit value in every log call that uses it.
        /// </summary>
        public int JobID
        {
            get
            {
                return m_jobId;
            }
            set
            {
                m_jobId = value;
            }
        }

        public int LHDestClientID {
            get {
                return m_searchParams.LHDestClientID;
            }
            set {
                m_searchParams.LHDestClientID = value;
            }
        }

        /// <summary>
        /// Forwards to SearchParams.EMRConnectorInfo, which has no default.
        /// processAllResultsAfterSearch reads its Length, so set it before that call, to an empty
        /// string when no connector is used.
        /// </summary>
        public string ERMConnectorInformation {
            get {
                return m_searchParams.EMRConnectorInfo;
            }
            set {
                m_searchParams.EMRConnectorInfo = value;
            }
        }

        
        /// <summary>
        /// Review set option while submitting to Legal Hold - For a new Review Set - 1, for an Existing Review Set - 2 
        /// </summary>
        public int ReviewSetOption
        {
            get
            {
                return m_searchParams.ReviewSetOpt;
            }
            set
            {
                m_searchParams.ReviewSetOpt = value;
            }
        }

        /// <summary>
        /// FAST_90 takes the value 2. SearchParams never sets SearchObjType, so an unset value
        /// reads as 0, which matches neither member.
        /// </summary>
        public enum CVSearchObjectType { FAST_70 = 1, FAST_90 };

   
        public CVSearchObjectType SearchObjectType
        {
            get
            {
                return m_searchParams.SearchObjType;
            }
            set 
            {
                m_searchParams.SearchObjType = value;
            }
        }

        


        /// <summary>
        /// Serialized text that CVBulkOperationJob.doOperation hands to Helper.getCompDireObj to
        /// rebuild a ComplianceDirector; if the rebuild fails, that job ends with false.
        /// </summary>
        public string CompDirectorObject
        {
            get { return m_compDirectorObject; }
            set { m_compDirectorObject = value; }
        }

        
        private ServerParams m_serverParams;
        private SearchParams m_searchParams;
        private int m_opFlags;
        private string m_ResultSetName;
        private string m_appName;
        private string m_focus;
        private int m_jobId;
        private string m_compDirectorObject;
    }
}
