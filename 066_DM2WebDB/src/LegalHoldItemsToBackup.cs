/*
 * Turns legal hold items queued for backup into XML records and delimited listing lines.
 * LegalHoldBackupItem holds one item's identifiers, names, paths and its raw result-set and
 * container XML. getLegalHoldContainerItem parses the result XML and merges it with assigned-user,
 * tag and comment rows fetched through GetLegalHoldXMLData. getLegalHoldMetaDataXML wraps that one
 * record with the parsed container, and writeToFile stores the metadata on the item and returns
 * one line. LegalHoldItemsToBackup keeps items in insertion order and builds container records for
 * a slice of them, handing each item the states and tags XML it loaded when it was created.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.Linq;

namespace DM2WebDB
{
    /// <summary>
    /// One legal hold item to back up. The constructor with arguments adjusts CommCellNumber and
    /// UserComments as it stores them, while the parameterless one leaves every string empty and
    /// every number zero.
    /// </summary>
    public class LegalHoldBackupItem
    {
        private int p_JobId;
        private int p_CommCellId;
        /// <summary>
        /// After the argument constructor or the setter this never holds -1, because both map -1 to
        /// 2. writeToFile prints it in hexadecimal inside the restore path.
        /// </summary>
        private int p_CommCellNumber;
        private string p_CompPolicyId;
        private string p_ContainerID;
        private string p_ResultSetID;
        private string p_ResultSetXML;
        private string p_OriginalPath;
        private string p_LegalHoldName;
        private string p_ClientName;
        private string p_AppTypeName;
        private string p_FileBaseName;
        /// <summary>
        /// writeToFile overwrites this with the output of getLegalHoldMetaDataXML, replacing
        /// anything the constructor or setter stored.
        /// </summary>
        private string p_MetaDataXML;
        private string p_ContainerXML;
        private string p_userComments;
        private string p_ownerField;
        private string p_fromField;
        private string p_folderPath;

        /// <summary>
        /// CommCellNumber stays 0 here, because the -1 to 2 mapping applies only to values that are
        /// passed in.
        /// </summary>
        public LegalHoldBackupItem()
        {
            p_JobId = 0;
            p_CommCellId = 0;
            p_CommCellNumber = 0;
            p_CompPolicyId = "";
            p_ContainerID = "";
            p_ResultSetID = "";
            p_ResultSetXML = "";
            p_OriginalPath = "";
            p_LegalHoldName = "";
            p_ClientName = "";
            p_AppTypeName = "";
            p_FileBaseName = "";
            p_MetaDataXML = "";
            p_ContainerXML = "";
            p_userComments = "";
            p_ownerField = string.Empty;
            p_fromField = string.Empty;
            p_folderPath = string.Empty;
        }
        public LegalHoldBackupItem(int _JobId, int _CommCellId, int _CommCellNumber, string _CompPolicyID, string _ContainerID, string _ResultSetID, string _ResultSetXML, string _OriginalPath, string _LegalHoldName, string _ClientName, string _AppTypeName, string _FileBaseName, string _MetaDataXML, string _ContainerXML, string _userComment,string _ownerField,string _fromField,string _folderPath)
        {
            p_JobId = _JobId;
            p_CommCellId = _CommCellId;
            // Only -1 is replaced, by 2. Any other value, 0 included, is kept. Example: -1 is
            // stored as 2, which writeToFile later prints as "CC#-2".
            p_CommCellNumber = _CommCellNumber == -1 ? 2 : _CommCellNumber;
            p_CompPolicyId = _CompPolicyID;
            p_ContainerID = _ContainerID;
            p_ResultSetID = _ResultSetID;
            p_ResultSetXML = _ResultSetXML;
            p_OriginalPath = _OriginalPath;
            p_LegalHoldName = _LegalHoldName;
            p_ClientName = _ClientName;
            p_AppTypeName = _AppTypeName;
            p_FileBaseName = _FileBaseName;
            p_MetaDataXML = _MetaDataXML;
            p_ContainerXML = _ContainerXML;
            p_userComments = _userComment;
            // The comment text goes through FormatXMLString first and then through
            // EscapeWhiteSpaces. The UserComments setter skips both steps, so only text given to
            // this constructor is transformed.
            p_userComments = DM2WebLib.Utilities.FormatXMLString(p_userComments);
            p_userComments = DM2WebLib.Utilities.EscapeWhiteSpaces(p_userComments);
            // FormatResultSetXML returns its argument as is, so this reassignment keeps the result
            // XML exactly as passed.
            p_ResultSetXML = FormatResultSetXML(p_ResultSetXML);
            p_ownerField = _ownerField;
            p_fromField = _fromField;
            p_folderPath = _folderPath;
        }

        // This method returns the CIT (just one record that will later be embedded into a bigger XML by an upper-level code)
        internal DM2ContentIndexingMsg.LHContainerItem getLegalHoldContainerItem(string StateXML, string TagsXML)
        {
            // The result XML is parsed into a GResultItem that becomes the record's resultItem.
            // StateXML and TagsXML are not read here and are only passed on to the database query.
            DM2ContentIndexingMsg.GResultItem p_resultItem = new DM2ContentIndexingMsg.GResultItem();

            DM2WebLib.XMLHelper.ReadXml(ResultSetXML, p_resultItem);
            
            DM2ContentIndexingMsg.LHContainerItem p_Item = new DM2ContentIndexingMsg.LHContainerItem();
            p_Item.resultItem = p_resultItem;

            // DataType 1 rows feed assigned users and their tags, and DataType 2 rows feed
            // comments. Grouping compares a row's UserGUID only with the previous row's, so one
            // user's rows interrupted by another user's rows produce separate AssignedUser
            // entries.
            DataTable dt = GetLegalHoldXMLData(ContainerID, ResultSetID, StateXML, TagsXML);

            #region Assigned User Information

            // With a null or empty table, assignedUserInfo and userCommentInformation stay unset
            // on the record instead of holding empty lists.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                System.Collections.Generic.List<DM2ContentIndexingMsg.AssignedUser> p_assignedUserInfoList = new System.Collections.Generic.List<DM2ContentIndexingMsg.AssignedUser>();
                System.Collections.Generic.List<DM2ContentIndexingMsg.UserCommentInfo> p_userCommentInformationList = new System.Collections.Generic.List<DM2ContentIndexingMsg.UserCommentInfo>();
                DM2ContentIndexingMsg.AssignedUser p_assignedUserInfo = new DM2ContentIndexingMsg.AssignedUser();
                DM2ContentIndexingMsg.UserCommentInfo p_userCommentInformation = new DM2ContentIndexingMsg.UserCommentInfo();

                // The first user is built from row 0 before the loop, whatever that row's DataType
                // is. Row 0's own tag is added inside the loop, because on the first pass its GUID
                // equals prevUserGUID.
                p_assignedUserInfo = new DM2ContentIndexingMsg.AssignedUser();
                p_assignedUserInfo.assignID = Convert.ToInt32(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.AssignId.ToString()]);
                p_assignedUserInfo.userInformation = new DM2ContentIndexingMsg.UserInfo();
                p_assignedUserInfo.userInformation.userGuid = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserGUID.ToString()]);
                p_assignedUserInfo.userInformation.userName = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserName.ToString()]);
                p_assignedUserInfo.docState = new DM2ContentIndexingMsg.State();
                p_assignedUserInfo.docState.stateID = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateId.ToString()]);
                p_assignedUserInfo.docState.stateValue = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateValue.ToString()]);
                p_assignedUserInfo.docState.stateDescription = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateNotes.ToString()]);
                p_assignedUserInfo.ReviewSetTags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();
                p_assignedUserInfo.CITags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();

                // Both prev values start out equal to row 0, so the first iteration never counts
                // as a change of user.
                int prevDataType = Convert.ToInt32(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.DataType.ToString()]);
                string prevUserGUID = Convert.ToString(dt.Rows[0][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserGUID.ToString()]);
                // Set when a comment row has already appended the current user, so that a
                // following GUID change does not append that user a second time.
                bool p_assignedUserAdded = false;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int currentDataType = Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.DataType.ToString()]);
                    string currentUserGUID = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserGUID.ToString()]);

                    // User grouping runs only for a DataType 1 row or for the row right after one.
                    // A DataType 2 row that follows another DataType 2 row only adds a comment.
                    if (prevDataType == 1 || currentDataType == 1)
                    {
                        if (currentDataType == 1)
                        {
                            // A changed GUID closes the user being built and starts a new one from
                            // this row. Example: rows (1,A,tag r1), (1,A,tag r2), (1,B,tag r3),
                            // (2,B,comment). A collects r1 and r2, row 3 appends A and starts B
                            // with r3, and row 4 appends B and records the comment. The result is
                            // users A and B and one comment.
                            if (prevUserGUID != currentUserGUID)
                            {
                                if (!p_assignedUserAdded)
                                    p_assignedUserInfoList.Add(p_assignedUserInfo);
                                p_assignedUserAdded = false;
                                p_assignedUserInfo = new DM2ContentIndexingMsg.AssignedUser();
                                p_assignedUserInfo.assignID = Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.AssignId.ToString()]);
                                p_assignedUserInfo.userInformation = new DM2ContentIndexingMsg.UserInfo();
                                p_assignedUserInfo.userInformation.userGuid = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserGUID.ToString()]);
                                p_assignedUserInfo.userInformation.userName = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserName.ToString()]);
                                p_assignedUserInfo.docState = new DM2ContentIndexingMsg.State();
                                p_assignedUserInfo.docState.stateID = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateId.ToString()]);
                                p_assignedUserInfo.docState.stateValue = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateValue.ToString()]);
                                p_assignedUserInfo.docState.stateDescription = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.StateNotes.ToString()]);
                                p_assignedUserInfo.ReviewSetTags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();
                                p_assignedUserInfo.CITags = new System.Collections.Generic.List<DM2ContentIndexingMsg.Tag>();

                                // TagType 1 goes to ReviewSetTags and TagType 2 goes to CITags. A
                                // row whose TagId is DBNull adds no tag, but it still creates or
                                // continues the user.
                                if (Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagType.ToString()]) == 1)
                                {
                                    if (dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()] != DBNull.Value)
                                    {
                                        DM2ContentIndexingMsg.Tag p_assignedUserTagInfo = new DM2ContentIndexingMsg.Tag();
                                        p_assignedUserTagInfo.id = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()]);
                                        p_assignedUserTagInfo.name = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagValue.ToString()]);
                                        p_assignedUserInfo.ReviewSetTags.Add(p_assignedUserTagInfo);
                                    }
                                }
                                if (Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagType.ToString()]) == 2)
                                {

                                    if (dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()] != DBNull.Value)
                                    {
                                        DM2ContentIndexingMsg.Tag p_assignedUserTagInfo = new DM2ContentIndexingMsg.Tag();
                                        p_assignedUserTagInfo.id = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()]);
                                        p_assignedUserTagInfo.name = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagValue.ToString()]);
                                        p_assignedUserInfo.CITags.Add(p_assignedUserTagInfo);
                                    }
                                }
                            }
                            else
                            {
                                // Same GUID as the previous row, so this row only adds its tag to
                                // the user already being built.
                                if (Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagType.ToString()]) == 1)
                                {
                                    if (dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()] != DBNull.Value)
                                    {
                                        DM2ContentIndexingMsg.Tag p_assignedUserTagInfo = new DM2ContentIndexingMsg.Tag();
                                        p_assignedUserTagInfo.id = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()]);
                                        p_assignedUserTagInfo.name = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagValue.ToString()]);
                                        p_assignedUserInfo.ReviewSetTags.Add(p_assignedUserTagInfo);
                                    }
                                }
                                if (Convert.ToInt32(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagType.ToString()]) == 2)
                                {
                                    if (dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()] != DBNull.Value)
                                    {
                                        DM2ContentIndexingMsg.Tag p_assignedUserTagInfo = new DM2ContentIndexingMsg.Tag();
                                        p_assignedUserTagInfo.id = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagId.ToString()]);
                                        p_assignedUserTagInfo.name = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.TagValue.ToString()]);
                                        p_assignedUserInfo.CITags.Add(p_assignedUserTagInfo);
                                    }
                                }
                            }

                            // No later row can close the user being built, so a DataType 1 last
                            // row appends it here.
                            if (i == (dt.Rows.Count - 1))
                            {
                                p_assignedUserInfoList.Add(p_assignedUserInfo);
                            }
                        }
                        // A DataType 2 row right after a DataType 1 row appends the user being
                        // built and sets the flag checked on the next GUID change.
                        if (currentDataType == 2)
                        {
                            p_assignedUserInfoList.Add(p_assignedUserInfo);
                            p_assignedUserAdded = true;
                        }
                    }

                    // Every DataType 2 row becomes a comment entry, whatever row came before it.
                    // Convert.ToString turns DBNull columns into empty strings, so missing comment
                    // text or times appear as "".
                    if (currentDataType == 2)
                    {
                        p_userCommentInformation = new DM2ContentIndexingMsg.UserCommentInfo();
                        p_userCommentInformation.userInfo = new DM2ContentIndexingMsg.UserInfo();
                        p_userCommentInformation.userInfo.userGuid = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserGUID.ToString()]);
                        p_userCommentInformation.userInfo.userName = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserName.ToString()]);
                        p_userCommentInformation.userComment = new DM2ContentIndexingMsg.UserComment();
                        p_userCommentInformation.userComment.comments = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.UserComment.ToString()]);
                        p_userCommentInformation.userComment.creationDateTime = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.CreationTime.ToString()]);
                        p_userCommentInformation.userComment.modifiedDateTime = Convert.ToString(dt.Rows[i][dmLegalHoldItemsToBackup.GetLegalHoldXMLData_Columns.LastModifiedTime.ToString()]);
                        p_userCommentInformationList.Add(p_userCommentInformation);
                    }
                    prevDataType = currentDataType;
                    prevUserGUID = currentUserGUID;
                }

                // The lists are attached only after the loop, so users and comments keep the order
                // in which the rows were read.
                p_Item.assignedUserInfo = new DM2ContentIndexingMsg.AssignedUserList();
                p_Item.assignedUserInfo.assignedUser = p_assignedUserInfoList;
                p_Item.userCommentInformation = new DM2ContentIndexingMsg.UserCommentInfoList();
                p_Item.userCommentInformation.userCommentInfo = p_userCommentInformationList;
            }

            #endregion
            return p_Item;
        }

        /// <summary>
        /// Parses ContainerXML into a Container and puts it beside a one-element item list holding
        /// getLegalHoldContainerItem's record. The LegalHoldItemMetaData is returned encoded as an
        /// XML string, and each call runs the database query again.
        /// </summary>
        internal string getLegalHoldMetaDataXML(string StateXML, string TagsXML)
        {
            DM2ContentIndexingMsg.Container clh = new DM2ContentIndexingMsg.Container();
            
            DM2WebLib.XMLHelper.ReadXml(ContainerXML, clh);

            DM2ContentIndexingMsg.LegalHoldItemMetaData p_legalHoldMetaData = new DM2ContentIndexingMsg.LegalHoldItemMetaData();
            DM2ContentIndexingMsg.ContainerItemList p_containerInfoList = new DM2ContentIndexingMsg.ContainerItemList();
            System.Collections.Generic.List<DM2ContentIndexingMsg.LHContainerItem> p_containerInfo = new System.Collections.Generic.List<DM2ContentIndexingMsg.LHContainerItem>();

            p_containerInfo.Add(getLegalHoldContainerItem(StateXML, TagsXML));
            
            p_containerInfoList.contItem = p_containerInfo;
            p_legalHoldMetaData.containerInfo = clh;
            p_legalHoldMetaData.containerItems = p_containerInfoList;
            
            return DM2WebLib.XMLHelper.encode(p_legalHoldMetaData);
        }

        /// <summary>
        /// Builds and returns one delimited line for this item; it does not write a file itself. It
        /// changes the item along the way: MetaDataXML is replaced and FileBaseName gets an index
        /// prefix. Calling it twice on the same item therefore prefixes the name again.
        /// </summary>
        internal string writeToFile(string StateXML, string TagsXML, string seperator, int index)
        {
            // The result XML is parsed a second time, separately from getLegalHoldContainerItem,
            // to supply appType, sizeKB, modifiedTime, filePath and clientId for the line.
            DM2ContentIndexingMsg.GResultItem p_resultItem = new DM2ContentIndexingMsg.GResultItem();

            DM2WebLib.XMLHelper.ReadXml(ResultSetXML, p_resultItem);
            
            p_MetaDataXML = getLegalHoldMetaDataXML(StateXML, TagsXML);

            // The index is zero-based but is shown one-based. Index 0 gives "(1)_", so "memo.msg"
            // becomes "(1)_memo.msg" before FormatFileNameString runs on the whole name.
            string FileNamePrefix = "(" + (index + 1).ToString() + ")_";
            this.FileBaseName = this.FileBaseName.Insert(0, FileNamePrefix);
            FileBaseName = DM2WebLib.Utilities.FormatFileNameString(FileBaseName);

            // CommCellNumber is written in uppercase hexadecimal: 2 gives "CC#-2" and 26 gives
            // "CC#-1A". Example result: \LegalHold\Hold1\CC#-2\Client1\App1\(1)_memo.msg.
            string RestorePath = "" + "\\LegalHold\\" + LegalHoldName + "\\CC#-"+ CommCellNumber.ToString("X") + "\\" + ClientName + "\\" + AppTypeName + "\\" + FileBaseName;

            // The line holds sixteen fields, each followed by seperator, and ends with the literal
            // "RT". The field order is fixed here, and values such as MetaDataXML are inserted
            // without any escaping of the separator.
            string listingText = JobId.ToString() + seperator;
            listingText = listingText + CommCellId.ToString() + seperator;
            listingText = listingText + CompPolicyID + seperator;
            listingText = listingText + ContainerID + seperator;
            listingText = listingText + ResultSetID + seperator;
            listingText = listingText + OriginalPath + seperator;
            listingText = listingText + RestorePath + seperator;
            listingText = listingText + MetaDataXML + seperator;
            listingText = listingText + p_resultItem.appType.ToString() + seperator;
            listingText = listingText + p_resultItem.sizeKB.ToString() + seperator;
            listingText = listingText + p_resultItem.modifiedTime.ToString() + seperator;
            listingText = listingText + p_resultItem.filePath + seperator;
            listingText = listingText + p_resultItem.clientId.ToString() + seperator;
            listingText = listingText + OwnerField + seperator;
            listingText = listingText + FromField + seperator;
            listingText = listingText + FolderPath + seperator;
            listingText = listingText+"RT";

            return listingText;
        }

        /// <summary>
        /// Creates a new SQL-layer object on every call and returns its table unchanged. The
        /// parameters shadow the same-named properties, so callers choose which IDs are queried.
        /// </summary>
        internal System.Data.DataTable GetLegalHoldXMLData(string ContainerID, string ResultSetID, string StateXML, string TagsXML)
        {
            return new SQL2005.sqlLegalHoldItemsToBackup().GetLegalHoldXMLData(ContainerID, ResultSetID, StateXML, TagsXML);
        }

        public int JobId { get { return p_JobId; } set { p_JobId = value; } }
        public int CommCellId { get { return p_CommCellId; } set { p_CommCellId = value; } }
        /// <summary>
        /// The same -1 to 2 mapping as in the constructor, so both ways of setting the value agree.
        /// </summary>
        public int CommCellNumber { get { return p_CommCellNumber; } set { p_CommCellNumber = value == -1 ? 2 : value; } }
        public string CompPolicyID { get { return p_CompPolicyId; } set { p_CompPolicyId = value; } }
        public string ContainerID { get { return p_ContainerID; } set { p_ContainerID = value; } }
        public string ResultSetID { get { return p_ResultSetID; } set { p_ResultSetID = value; } }
        /// <summary>
        /// Values pass through FormatResultSetXML, which leaves them as they are.
        /// </summary>
        public string ResultSetXML { get { return p_ResultSetXML; } set { p_ResultSetXML = FormatResultSetXML(value); } }
        public string OriginalPath { get { return p_OriginalPath; } set { p_OriginalPath = value; } }
        public string LegalHoldName { get { return p_LegalHoldName; } set { p_LegalHoldName = value; } }
        public string ClientName { get { return p_ClientName; } set { p_ClientName = value; } }
        public string AppTypeName { get { return p_AppTypeName; } set { p_AppTypeName = value; } }
        /// <summary>
        /// writeToFile changes this in place by adding the index prefix and formatting the name.
        /// </summary>
        public string FileBaseName { get { return p_FileBaseName; } set { p_FileBaseName = value; } }
        public string MetaDataXML { get { return p_MetaDataXML; } set { p_MetaDataXML = value; } }
        public string ContainerXML { get { return p_ContainerXML; } set { p_ContainerXML = value; } }
        public string UserComments { get { return p_userComments; } set { p_userComments = value; } }
        public string OwnerField { get { return p_ownerField; } set { p_ownerField = value; } }
        public string FromField { get { return p_fromField; } set { p_fromField = value; } }
        public string FolderPath { get { return p_folderPath; } set { p_folderPath = value; } }

        /// <summary>
        /// Returns val as it is, so a null stays null and an empty string stays empty.
        /// </summary>
        private string FormatResultSetXML(string val)
        {
            string retVal = "";
            retVal = val;
            
            return retVal;
        }
    }

    /// <summary>
    /// Ordered, index-addressable collection of LegalHoldBackupItem, kept in the order
    /// AddItemToBackup received the items.
    /// </summary>
    public class LegalHoldItemsToBackup
    {
        private const string MODULENAME = "DM2WebDB";

        /// <summary>
        /// Untyped list. Only AddItemToBackup adds to it and it takes LegalHoldBackupItem, which
        /// keeps the casts in the indexer and in getContainerItemList valid.
        /// </summary>
        private ArrayList ItemsToBackupList;

        /// <summary>
        /// Field initializers run on every construction, so each new collection calls dmLegalHold
        /// once for states and once for tags. All items then share the results, and because these
        /// are public fields a caller can replace them before building lists.
        /// </summary>
        public string StateXML = new dmLegalHold().getStatesXML();
        public string TagsXML = new dmLegalHold().getTagsXML();
        
        public LegalHoldItemsToBackup()
        {
            ItemsToBackupList = new ArrayList();
        }

        /// <summary>
        /// Appends at the end without checking for null or for duplicates.
        /// </summary>
        public void AddItemToBackup(LegalHoldBackupItem item)
        {
            ItemsToBackupList.Add(item);
        }

        public int BackupItemCount
        {
            get 
            {
                return ItemsToBackupList.Count;
            }
        }

        /// <summary>
        /// An index outside 0 to BackupItemCount - 1 makes the ArrayList throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public LegalHoldBackupItem this[int index]
        {
            get
            {
                return (LegalHoldBackupItem)ItemsToBackupList[index];
            }
        }

        /// <summary>
        /// Builds container records for items from startIndex up to, but not including, endIndex,
        /// with endIndex clamped to the item count. Example: 250 items with (200, 300) gives items
        /// 200 to 249. A startIndex at or past the clamped end gives an empty list.
        /// </summary>
        internal DM2ContentIndexingMsg.ContainerItemList getContainerItemList(int startIndex, int endIndex)
        {
            if (endIndex >= ItemsToBackupList.Count)
                endIndex = ItemsToBackupList.Count;
            
            DM2ContentIndexingMsg.ContainerItemList itList = new DM2ContentIndexingMsg.ContainerItemList();
            System.Collections.Generic.List<DM2ContentIndexingMsg.LHContainerItem> Items = new System.Collections.Generic.List<DM2ContentIndexingMsg.LHContainerItem>();
            for (int i = startIndex; i < endIndex; i++)
            {
                LegalHoldBackupItem bi = (LegalHoldBackupItem)ItemsToBackupList[i];
                // Every item shares this collection's StateXML and TagsXML, and each record comes
                // from its own database query.
                Items.Add(bi.getLegalHoldContainerItem(StateXML, TagsXML));
            }
            itList.contItem = Items;
            return itList;
        }
    }
}
