/*
 * Wraps web-layer requests as calls on lower-level data classes and turns legal-hold backup jobs
 * into XML. LegalHoldBackupJobList gathers jobs and writes a chosen range of them as a run of Job
 * elements. Each dbBase-derived class can copy every key of an existing dbBase into itself, then
 * passes itself to a DorneNia, SQL2005 or dmResultSet helper, so those copied keys go with each
 * call. The record management methods encode request objects to XML with XMLHelper.encode and
 * forward them with the user id. They log on entry and exit, and most catch exceptions, log them
 * and return null or an empty value.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Text;


using DM2WebDB;
using DM2WebLib;

using DM2ContentIndexingDataContract;
using Utils = DM2WebLib.Utils;

namespace DM2WebDB
{
    /// <summary>
    /// A backup job placed under legal hold
    /// </summary>
    public class LegalHoldBackupJob
    {
        private int p_JobId;
        private int p_CommCellId;
        private int p_archGroupId;

        /// <summary>
        /// Starts every id at zero, so a job that is not set up writes zeros into its XML.
        /// </summary>
        public LegalHoldBackupJob()
        {
            p_JobId = 0;
            p_CommCellId = 0;
            p_archGroupId = 0;
        }
        public LegalHoldBackupJob(int _JobId, int _CommCellId, int _archGroupId)
        {
            this.p_JobId = _JobId;
            this.p_CommCellId = _CommCellId;
            this.p_archGroupId = _archGroupId;
        }

        /// <summary>
        /// Joins the integer properties into one self-closing Job element, with copyId always 0;
        /// job 5, commcell 2 and archGroup 7 give &lt;Job jobId="5" commCellId="2" archGroupId="7"
        /// copyId="0"/&gt;.
        /// </summary>
        internal string ToXml()
        {
            return "<Job jobId=\"" + this.JobId + "\" commCellId=\"" + this.CommcellId + 
                                "\" archGroupId=\"" + this.archGroupId + "\" copyId=\"0\"/>";
        }

        public int JobId
        {
            get { return this.p_JobId; }
            set { this.p_JobId = value; }
        }

        public int CommcellId
        {
            get { return this.p_CommCellId; }
            set { this.p_CommCellId = value; }
        }

        public int archGroupId
        {
            get { return this.p_archGroupId; }
            set { this.p_archGroupId = value; }
        }
    }

    public class LegalHoldBackupJobList
    {
        /// <summary>
        /// An untyped ArrayList, so the indexer and ToXml cast each item back to
        /// LegalHoldBackupJob; AddLHBackupJob only accepts that type, which keeps those casts
        /// valid.
        /// </summary>
        private ArrayList BackupJobList;

        public LegalHoldBackupJobList()
        {
            BackupJobList = new ArrayList();
        }

        public void AddLHBackupJob(LegalHoldBackupJob LHJob)
        {
            BackupJobList.Add(LHJob);
        }

        public int BackupJobCount { get { return BackupJobList.Count; } }

        public LegalHoldBackupJob this[int index]
        {
            get { return (LegalHoldBackupJob)BackupJobList[index]; }
        }

        /// <summary>
        /// endIndex is exclusive and is clamped to the list count, and an empty range gives an
        /// empty string; with 3 jobs, ToXml(1, 10) clamps the end to 3 and writes jobs 1 and 2.
        /// startIndex is not checked against zero.
        /// </summary>
        internal string ToXml(int startIndex, int endIndex)
        {
            if (endIndex >= BackupJobList.Count)
                endIndex = BackupJobList.Count;

            if (startIndex >= endIndex)
                return "";

            StringBuilder sb = new StringBuilder();

            for (int i = startIndex; i < endIndex; i++)
            {
                LegalHoldBackupJob lhj = (LegalHoldBackupJob)BackupJobList[i];
                sb.Append( lhj.ToXml() );
            }
            return sb.ToString();
        }
    }

public class dmMedia : dbBase
{
    public dmMedia() { }
    /// <summary>
    /// Copies every key that dmKeys returns from the source, so a new wrapper carries the same
    /// values as the object it was built from.
    /// </summary>
    public dmMedia(dbBase _base) { foreach (string key in _base.dmKeys()) { this[key] = _base[key]; } }
}

public class dmObjectServer : dbBase, dmInterface.IdmObjectServer
{
    /// <summary>
    /// Names the columns of the table that GetObjectServers returns, in that order.
    /// </summary>
    public enum Columns_GetObjectServers
    {
         ccn
        ,Id
        ,name
        ,clientHostName
        ,appTypeId
        ,subclientId
        ,subClientName
        ,content
    }
    public dmObjectServer() { }
    public dmObjectServer(dbBase _base) { foreach (string key in _base.dmKeys()) { this[key] = _base[key]; } }
    
    /// <summary>
    /// Factory methods that hand out the object through the IdmObjectServer interface, with or
    /// without keys copied from an existing dbBase.
    /// </summary>
    public static dmInterface.IdmObjectServer instance()
    {
        return new dmObjectServer();
    }

    public static dmInterface.IdmObjectServer instance(dbBase _base)
    {
        return new dmObjectServer(_base);
    }

    #region IdmObjectServer Memebers
    public DataTable GetObjectServers(string userGUID, int serviceType)
    {
        // Passes this object to csObjectServer, so any keys copied in by the constructor are
        // visible to the query.
        return new DorneNia.csObjectServer(this).GetObjectServers(userGUID, serviceType);
    }
    #endregion
}

public class dmPanelColumnConfig : dbBase
{
    public enum Columns
    {
          ColumnName
        , ResourceKey
        , PropertyName
        , DisplayOrder
        , Alignment
        , Width
        , PanelTypeId
    }
    public dmPanelColumnConfig() { }
    public dmPanelColumnConfig(dbBase _base) { foreach (string key in _base.dmKeys()) { this[key] = _base[key]; } }

    public DataTable GetPanelColumnConfig(string siteMode, string panelType)
    {
        // The logger is fetched on each call, not kept in a field; the second value in the log
        // line is panelType.
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmPanelColumnConfig ::GetPanelColumnConfig", 5, "Received Parameters : siteMode[{0}], groupId[{1}]", siteMode, panelType);
        // Hands the work to the SQL2005 panel column class and returns its table without change.
        return new SQL2005.sqlPanelColumnConfig(this).Select(siteMode, panelType);
    }
}

public class dmRecordManagement : dbBase
{
    /// <summary>
    /// Column names of the record center table; the order follows the declared values.
    /// </summary>
    public enum Column
    {
          RecordId,
          URL,
          name,
          type,
          description,
          status, 
          userName, 
          password, 
          domain, 
          xmlValue
    }
    
    /// <summary>
    /// Result of the license check holds a single column.
    /// </summary>
    public enum IsValidRecordCenterLicense_Columns
    {
        retVal
    }

    public dmRecordManagement() { }
    public dmRecordManagement(dbBase _base) { foreach (string key in _base.dmKeys()) { this[key] = _base[key]; } }


    /// <summary>
    /// Returns null when the lower layer throws, so callers must check for null before reading the
    /// table.
    /// </summary>
    public DataTable GetRegisteredRecordCenters(GetRecordCentersReq recordCenterReq, int userId )
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::GetRegisteredRecordCenters", 3, "Request received.. ");
        DataTable dtTable = null;
        try
        {
            string strRequest = string.Empty;

            if (recordCenterReq != null)
            {
                // Sets isTableOutput on the caller's own request object before encoding, so the
                // caller sees that change.
                recordCenterReq.isTableOutput = true;
                strRequest = DM2WebLib.XMLHelper.encode(recordCenterReq);
            }
            else
                strRequest = "<DM2ContentIndexing_GetRecordCentersReq isTableOutput=\"1\" />";

            dtTable = new DorneNia.csRecordManagement(this).GetRegisteredRecordCenters(userId, strRequest); 
        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::GetRegisteredRecordCenters", ex);
            dtTable = null;
        }
       m_logger.DebugLvl("dmRecordManagement::GetRegisteredRecordCenters", 3, "Response Sent.. ");
       return dtTable;
    }

    /// <summary>
    /// Gives an empty string both on failure and whenever the lower layer returns one, so callers
    /// cannot tell those two cases apart.
    /// </summary>
    public string GetRegisteredRecordConnectors(RecordConnectorListReq ermConnectorListRequestMessage, int userId)
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::GetRegisteredRecordConnectors", 3, "Request received.. ");
        string strResponse = string.Empty;
        try
        {
            string strRequest = DM2WebLib.XMLHelper.encode(ermConnectorListRequestMessage);
            strResponse = new DorneNia.csRecordManagement(this).getRegisteredRecordConnectors(userId, strRequest);
        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::GetRegisteredRecordConnectors", ex);
            strResponse = string.Empty;
        }
        m_logger.DebugLvl("dmRecordManagement::GetRegisteredRecordConnectors", 3, "Response Sent.. ");
        return strResponse;
    }

    /// <summary>
    /// This method handls record center add/edit/delete operations
    /// </summary>
    public string performRecordCenterOperation(RecordCenterOperation recordCenterOperation, string encryptedPassword, int userId)
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::performRecordCenterOperation", 3, "Request received.. ");
        string strResponse = string.Empty;
        try
        {
            // The encrypted password travels as its own argument beside the encoded operation XML.
            strResponse = new DorneNia.csRecordManagement(this).performRecordCenterOperation(userId, DM2WebLib.XMLHelper.encode(recordCenterOperation),encryptedPassword); 
        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::performRecordCenterOperation", ex);
            strResponse = string.Empty;
        }
        m_logger.DebugLvl("dmRecordManagement::performRecordCenterOperation", 3, "Response Sent.. ");
        return strResponse;
    }

    /// <summary>
    /// This method handles ermConnector add/modify/delete/update  Operations
    /// </summary>
    public string performRecordConnectorOperation(RecordConnectorOperation recordConnectorOperation, int userId)
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::performRecordConnectorOperation", 3, "Request received.. ");
        // Unlike the record center methods, this one starts at null and returns null on failure.
        string strResponse = null;
        try
        {
            strResponse = new DorneNia.csRecordManagement(this).performRecordConnectorOperation(userId, DM2WebLib.XMLHelper.encode(recordConnectorOperation));

        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::performRecordConnectorOperation", ex);
            strResponse = null;
        }
        m_logger.DebugLvl("dmRecordManagement::performRecordConnectorOperation", 3, "Response Sent.. ");
        return strResponse;
    }

    public string RecordConnectorDeleteOperation(RecordConnectorDeleteReq deleteReq, int userId)
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::RecordConnectorDeleteOperation", 3, "Request received.. ");
        // Starts as an empty string, but a caught exception sets it to null, so callers may get
        // either value.
        string strResponse = string.Empty;
        try
        {
            strResponse = new DorneNia.csRecordManagement(this).RecordConnectorDeleteOperation(userId,DM2WebLib.XMLHelper.encode(deleteReq) );

        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::RecordConnectorDeleteOperation", ex);
            strResponse = null;
        }
        m_logger.DebugLvl("dmRecordManagement::RecordConnectorDeleteOperation", 3, "Response Sent.. ");
        return strResponse;
    }

    /// <summary>
    /// Internal, so only code in this assembly can call it; it gives null on failure, like the
    /// connector delete.
    /// </summary>
    internal string RecordCenterDeleteOperation(RecordCenterDeleteReq deleteReq, int userId)
    {
        EvDebugDM2Wrapper m_logger = Utils.LogUtil.getLogger();
        m_logger.DebugLvl("dmRecordManagement::RecordCenterDeleteOperation", 3, "Request received.. ");
        string strResponse = string.Empty;
        try
        {
            strResponse = new DorneNia.csRecordManagement(this).RecordCenterDeleteOperation(userId, DM2WebLib.XMLHelper.encode(deleteReq));
        }
        catch (Exception ex)
        {
            m_logger.logException("dmRecordManagement::RecordCenterDeleteOperation", ex);
            strResponse = null;
        }
        m_logger.DebugLvl("dmRecordManagement::RecordCenterDeleteOperation", 3, "Response Sent.. ");
        return strResponse;
    }

    /// <summary>
    /// Takes the first column of the first row; a null table or no rows gives an empty string, and
    /// a DBNull cell also becomes empty through Convert.ToString. Exceptions from the query are not
    /// caught here.
    /// </summary>
    public string GetRecordCenterXmlValue(int recordCenterId)
    {
        DataTable dtTable = new DorneNia.csRecordManagement(this).GetRecordCenterXmlValue(recordCenterId);
        string strValue = string.Empty;
        if (dtTable != null && dtTable.Rows.Count > 0)
        {
            strValue = Convert.ToString(dtTable.Rows[0][0]);
        }
        return strValue;
    }

    public bool IsValidRecordCenterLicense()
    {
        // No logging or exception handling, so failures in the license check reach the caller.
        return new DorneNia.csRecordManagement(this).IsValidRecordCenterLicense();
    }
}   

/// <summary>
/// A restore bin derives from dmContainer and reads its items through a result set.
/// </summary>
public class dmRestoreBin : dmContainer
{
    public dmRestoreBin() { }
    public dmRestoreBin(dbBase _base) { foreach (string key in _base.dmKeys()) { this[key] = _base[key]; } }
    
    public DataTable Select(
    /*in*/      string resultSetItemList)
    {
        // Builds a dmResultSet from this object so the copied keys apply, then returns its Select
        // result for the given item list.
        return new dmResultSet(this).Select(resultSetItemList);
    
    }
    
    /// <summary>
    /// Returns a new empty bin as IdmContainer; unlike dmObjectServer, no overload copies keys from
    /// a dbBase.
    /// </summary>
    public static dmInterface.IdmContainer instance()
    {
        return new dmRestoreBin();
    }
}

        
}
