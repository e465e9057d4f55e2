/*
 * Holds power restore requests and turns them into XML strings. InsertPowerRstSearchPathReq keeps
 * PowerRstSearchItem objects in insertion order and emits a chosen slice of them inside a
 * CVGui_InsertPowerRstSearchPathReq element, or all of them as ResultSet lines.
 * StartPowerRstSearchReq carries the job-level settings and renders one
 * CVGui_StartPowerRstSearchReq element, with a StartRestoreReq created on first access. Before
 * building output, the ToXml methods pass their string fields through Utilities.FormatXMLString
 * and store the results back in the fields, so the properties return the formatted text
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Globalization;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2WebDB.SQL2005;

namespace DM2WebDB
{
    /// <summary>
    /// Ordered list of restore items, read back by position through the indexer and serialized in
    /// slices by ToXml.
    /// </summary>
    public class InsertPowerRstSearchPathReq
    {
        const string MODULENAME = "DM2WebDB";
        /// <summary>
        /// Untyped ArrayList, so the indexer and both serializers cast each element back to
        /// PowerRstSearchItem.
        /// </summary>
        private ArrayList powerRstSearchItemList;

        public InsertPowerRstSearchPathReq()
        {
            powerRstSearchItemList = new ArrayList();
        }

        /// <summary>
        /// Appends with no null or duplicate check; a duplicate is serialized once for each time it
        /// was added.
        /// </summary>
        public void AddRestoreItem(PowerRstSearchItem item)
        {
            powerRstSearchItemList.Add(item);
        }

        public int RestoreItemCount
        {
            get
            {
                return powerRstSearchItemList.Count;
            }
        }

        /// <summary>
        /// An index outside 0..RestoreItemCount-1 throws ArgumentOutOfRangeException from the
        /// ArrayList.
        /// </summary>
        public PowerRstSearchItem this[int index]
        {
            get
            {
                return (PowerRstSearchItem)powerRstSearchItemList[index];
            }
        }

        /// <summary>
        /// Serializes the half-open range [startIndex, endIndex) under one wrapper element carrying
        /// searchId. Example: with 7 items, ToXml(id, 5, 10) clamps endIndex to 7 and emits items 5
        /// and 6.
        /// </summary>
        internal string ToXml(uint searchId, int startIndex, int endIndex)
        {
            // Clamping lets a caller step through fixed-size windows without checking the list
            // length itself.
            if (endIndex >= powerRstSearchItemList.Count)
                endIndex = powerRstSearchItemList.Count;

            // An empty or inverted range returns an empty string rather than an empty wrapper
            // element; for example, start 7 with 7 items gives "".
            if (startIndex >= endIndex)
            {
                return "";
            }

            // Log the POWER restore request object
            StringBuilder retBuilder = new StringBuilder();
            retBuilder.Append("<CVGui_InsertPowerRstSearchPathReq searchId=\"" + searchId + "\">");
            for (int index = startIndex; index < endIndex; index++)
            {
                // A negative startIndex reaches the ArrayList indexer here and throws.
                PowerRstSearchItem item  = (PowerRstSearchItem)powerRstSearchItemList[index];
                // Each item's ToXml formats its file name and link name in place before they are
                // appended.
                retBuilder.Append(item.ToXml());
            }
            retBuilder.Append("</CVGui_InsertPowerRstSearchPathReq>");

            return retBuilder.ToString();
        }

        /// <summary>
        /// Covers every item regardless of any slice: one ResultSet element per item, each followed
        /// by "\n", including the last. An empty list returns "".
        /// </summary>
        public string ToResultSetXml()
        {            
            // Log the POWER restore request object
            StringBuilder retBuilder = new StringBuilder();
           
            for (int index = 0; index < powerRstSearchItemList.Count; index++)
            {
                PowerRstSearchItem item = (PowerRstSearchItem)powerRstSearchItemList[index];
                retBuilder.Append(item.ToXmlBasicInfo());
                retBuilder.Append("\n");
                
            }

            return retBuilder.ToString();
        }        

    }

    /// <summary>
    /// One restore entry: numeric identifiers, an archive file id with a 64-bit offset, and two
    /// strings that are formatted for XML when serialized.
    /// </summary>
    public class PowerRstSearchItem
    {
        const string MODULENAME = "DM2WebDB";
        int p_searchPathId;
        int p_ccId;
        int p_ccNumber;
        int p_appType;
        int p_appId;
        int p_archiveFileId;
        /// <summary>
        /// Neither constructor sets this, so it stays 0 until the status setter runs; only
        /// ToXmlBasicInfo reads it.
        /// </summary>
        int p_restoreStatus;
        /// <summary>
        /// Int64 so that offsets beyond the int range are kept intact.
        /// </summary>
        Int64 p_archiveFileOffset;
        string p_fileName;
        string p_exchLinkName;

        public PowerRstSearchItem()
        {
            p_searchPathId = 0;
            p_ccId = 0;
            p_ccNumber = 0;
            p_appType = 0;
            p_appId = 0;
            p_archiveFileId = 0;
            p_archiveFileOffset = 0;
            p_fileName = "";
            p_exchLinkName = "";
        }

        /// <summary>
        /// There is no status parameter; strings are stored exactly as given.
        /// </summary>
        public PowerRstSearchItem(int searchPathId, int ccId, int ccNumber, int appType, int appId, int archiveFileId, Int64 archiveFileOffset, string fileName, string exchLinkName)
        {
            p_searchPathId = searchPathId;
            p_ccId = ccId;
            p_ccNumber = ccNumber;
            p_appType = appType;
            p_appId = appId;
            p_archiveFileId = archiveFileId;
            p_archiveFileOffset = archiveFileOffset;
            p_fileName = fileName;
            p_exchLinkName = exchLinkName;
        }

        /// <summary>
        /// Formats the two string fields in place, then builds a single paths element from all the
        /// other fields except status.
        /// </summary>
        internal string ToXml()
        {
            // Format the string first
            p_fileName = Utilities.FormatXMLString(p_fileName);
            p_exchLinkName = Utilities.FormatXMLString(p_exchLinkName);

            // The values are read through the properties, so fileName and exchLinkName carry the
            // text just formatted above.
            return ("<paths searchPathId=\"" + searchPathId + "\" ccId=\"" + ccId + "\" ccNumber=\"" + ccNumber + "\" " +
                    "appType=\"" + appType + "\" appId=\"" + appId + "\" archiveFileId=\"" + archiveFileId + "\" " +
                    "archiveFileOffset=\"" + archiveFileOffset + "\" fileName=\"" + fileName + "\" exchLinkName=\"" + exchLinkName + "\"></paths>");
        }

        /// <summary>
        /// Only numeric fields are written, so nothing is formatted here; Status comes from the
        /// status property.
        /// </summary>
        public string ToXmlBasicInfo()
        {
            return ("<ResultSet CommCellNumber=\"" + ccNumber + "\" aFileID=\"" + archiveFileId + 
                "\" aFileOffset=\"" + archiveFileOffset + "\" AppType=\"" + appType + "\" Status=\"" + status + "\" />" );
        }

        public int searchPathId
        {
            get { return p_searchPathId;  }
            set { p_searchPathId = value; }
        }

        public int ccId
        {
            get { return p_ccId; }
            set { p_ccId = value; }
        }

        public int ccNumber
        {
            get { return p_ccNumber; }
            set { p_ccNumber = value; }
        }

        public int appType
        {
            get { return p_appType; }
            set { p_appType = value; }
        }

        public int appId
        {
            get { return p_appId; }
            set { p_appId = value; }
        }

        public int archiveFileId
        {
            get { return p_archiveFileId; }
            set { p_archiveFileId = value; }
        }

        public int status
        {
            get { return p_restoreStatus; }
            set { p_restoreStatus = value; }
        }

        public Int64 archiveFileOffset
        {
            get { return p_archiveFileOffset; }
            set { p_archiveFileOffset = value; }
        }

        public string fileName
        {
            get { return p_fileName; }
            set { p_fileName = value; }
        }

        public string exchLinkName
        {
            get { return p_exchLinkName; }
            set { p_exchLinkName = value; }
        }
    }
    /// <summary>
    /// Job-level restore request: search id, source and destination clients, destination path,
    /// credentials, application type, backup set and an expiration date.
    /// </summary>
    public class StartPowerRstSearchReq
    {
        uint p_searchId;
        uint p_srcClientId;
        uint p_destClientId;
        string p_destPath;
        string p_extendedOpts;
        string p_userName;
        string p_netUserName;
        string p_netUserPswd;
        int p_appType;
        int p_backupSetId;
        /// <summary>
        /// The constructor default of DateTime.MinValue.Date serializes as "0" in ToXml.
        /// </summary>
        DateTime p_LHJobExpirationDate;
        /// <summary>
        /// Stays null until the restoreReq getter first runs; ToXml does not include it.
        /// </summary>
        StartRestoreReq p_restoreReq;

        public StartPowerRstSearchReq()
        {
            p_searchId = 0;
            p_srcClientId = 0;
            p_destClientId = 0;
            p_destPath = "";
            p_extendedOpts = "";
            p_userName = "";
            p_netUserName = "";
            p_netUserPswd = "";
            p_appType = 0;
            // -1 is the default backup set id, as opposed to 0 for the other numeric fields.
            p_backupSetId = -1;
            p_LHJobExpirationDate = DateTime.MinValue.Date;
        }

        public StartPowerRstSearchReq(uint _searchId, uint _srcClientId, uint _destClientId, string _destPath, string _extendedOpts, string _userName,
        string _netUserName, string _netUserPswd, int _appType, int _backupSetId, DateTime _LHJobExpirationDate)
        {
            p_searchId = _searchId;
            p_srcClientId = _srcClientId;
            p_destClientId = _destClientId;
            p_destPath = _destPath;
            p_extendedOpts = _extendedOpts;
            p_userName = _userName;
            p_netUserName = _netUserName;
            p_netUserPswd = _netUserPswd;
            p_appType = _appType;
            p_backupSetId = _backupSetId;
            p_LHJobExpirationDate = _LHJobExpirationDate;
        }

        /// <summary>
        /// Formats destPath, userName, netUserName and netUserPswd in place; extendedOpts is
        /// written exactly as stored.
        /// </summary>
        internal string ToXml()
        {
            // Format the string first
            p_destPath = Utilities.FormatXMLString(p_destPath);
            p_userName = Utilities.FormatXMLString(p_userName);
            p_netUserName = Utilities.FormatXMLString(p_netUserName);
            p_netUserPswd = Utilities.FormatXMLString(p_netUserPswd);
            string strLHExpirationTime = string.Empty;
            // Only the date part is compared, so any time on the minimum day becomes "0" and any
            // time on the maximum day becomes "-1". Any other date is printed with the en-US
            // culture as month/day/year with a midnight time, whatever the server culture is.
            if (LHJobExpirationDate.Date == DateTime.MinValue.Date)
                strLHExpirationTime = "0";
            else if (LHJobExpirationDate.Date == DateTime.MaxValue.Date)
                strLHExpirationTime = "-1";
            else
                strLHExpirationTime = LHJobExpirationDate.Date.ToString(new CultureInfo("en-US"));
                
            // Attribute values are concatenated directly; each string attribute holds whatever its
            // field contains after the formatting above.
            return ("<CVGui_StartPowerRstSearchReq searchId=\"" + searchId + "\" " +
                                                 "JobExpirationDate=\"" + strLHExpirationTime + "\" " + 
                                                 "netUserName=\"" + netUserName + "\" " +
                                                 "netUserPswd=\"" + netUserPswd + "\" " +
                                                 "appType=\"" + appType + "\" " +
                                                 "backupSetId=\"" + backupSetId + "\" " +
                                                 "srcClientId=\"" + srcClientId + "\" " +
                                                 "destClientId=\"" + destClientId + "\" " +
                                                 "destPath=\"" + destPath + "\" " +
                                                 "extendedOpts=\"" + extendedOpts + "\" " +
                                                 "userName=\"" + userName + "\"></CVGui_StartPowerRstSearchReq>");
        }


        public uint searchId
        {
            get { return p_searchId; }
            set { p_searchId = value; }
        }

        public uint srcClientId
        {
            get { return p_srcClientId; }
            set { p_srcClientId = value; }
        }

        public uint destClientId
        {
            get { return p_destClientId; }
            set { p_destClientId = value; }
        }

        public string destPath
        {
            get { return p_destPath; }
            set { p_destPath = value; }
        }

        public string extendedOpts
        {
            get { return p_extendedOpts; }
            set { p_extendedOpts = value; }
        }

        public string userName
        {
            get { return p_userName; }
            set { p_userName = value; }
        }

        public string netUserName
        {
            get { return p_netUserName; }
            set { p_netUserName = value; }
        }

        public string netUserPswd
        {
            get { return p_netUserPswd; }
            set { p_netUserPswd = value; }
        }

        public int appType
        {
            get { return p_appType; }
            set { p_appType = value; }
        }

        public int backupSetId
        {
            get { return p_backupSetId; }
            set { p_backupSetId = value; }
        }

        public DateTime LHJobExpirationDate
        {
            get { return p_LHJobExpirationDate; }
            set { p_LHJobExpirationDate = value; }
        }

        /// <summary>
        /// Lazily creates a StartRestoreReq, so reading this property never returns null unless
        /// null was assigned and not yet read again.
        /// </summary>
        public StartRestoreReq restoreReq
        {
            get
            {
                if (p_restoreReq == null)
                    p_restoreReq = new StartRestoreReq();
                return p_restoreReq;
            }
            set { p_restoreReq = value; }
        }
    }

    /// <summary>
    /// Restore options: source, filter and destination path lists, a time range, and boolean
    /// switches that all default to false.
    /// </summary>
    public class StartRestoreReq
    {
        int p_instanceId;
        List<string > p_SourceItems;
        List<string> p_FilterItems;
        /// <summary>
        /// Paths for files at the destination.
        /// </summary>
        List<string> p_DestinationPath;//this one is file path
        // empty folder path needs to be filled before the request is sent
        int p_fromTime;
        int p_toTime;
        bool p_inPlaceRestore;
        bool p_restoreDataAndACL;
        bool p_restoreOnlyMissingFile;
        bool p_unconditionalOverwrite;
        bool p_restoreDeletedFiles;

  /// <summary>
  /// Creates the source and destination lists, but not the filter list; the filterItems getter
  /// creates that list on first read.
  /// </summary>
  public StartRestoreReq()
        {
            p_SourceItems = new List<string>();
            p_DestinationPath = new List<string>();
            p_inPlaceRestore = false;
        }


        public int instanceId
        {
            get
            {
                return p_instanceId;
            }
            set
            {
                p_instanceId = value;
            }
        }
        /// <summary>
        /// Each list getter replaces a null list with a new empty one, so assigning null is undone
        /// by the next read.
        /// </summary>
        public List<string> sourceItems
        {
            get
            {
                if (p_SourceItems == null)
                    p_SourceItems = new List<string>();
                return p_SourceItems;

            }
            set { p_SourceItems = value; }
        }
        public List<string> destFilePaths
        {
            get
            {
                if (p_DestinationPath == null)
                    p_DestinationPath = new List<string>();

                return p_DestinationPath;
            }
            set
            {
                p_DestinationPath = value;
            }
        }

        public List<string> filterItems
        {
            get
            {
                if (p_FilterItems == null)
                    p_FilterItems = new List<string>();
                return p_FilterItems;
            }
            set
            {
                p_FilterItems = value;
            }
        }

        public int fromTime
        {
            get
            {
                return p_fromTime;
            }
            set
            {
                p_fromTime = value;
            }
        }

        public int toTime
        {
            get
            {
                return p_toTime;
            }
            set
            {
                p_toTime = value;
            }
        }


        public bool inPlaceRestore
        {
            get
            {
                return p_inPlaceRestore;
            }
            set
            {
                p_inPlaceRestore = value;
            }
        }
        public bool restoreDataAndACL
        {
            get
            {
                return p_restoreDataAndACL;
            }
            set
            {
                p_restoreDataAndACL = value;
            }
        }
        public bool restoreOnlyMissingFile
        {
            get
            {
                return p_restoreOnlyMissingFile;
            }
            set
            {
                p_restoreOnlyMissingFile = value;
            }
        }
        public bool unconditionalOverwrite
        {
            get
            {
                return p_unconditionalOverwrite;
            }
            set
            {
                p_unconditionalOverwrite = value;
            }
        }
        public bool restoreDeletedFiles
        {
            get
            {
                return p_restoreDeletedFiles;
            }
            set
            {
                p_restoreDeletedFiles = value;
            }
        }
    }
}
