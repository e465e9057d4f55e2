/*
 * Models one list item read directly from a content database with hand-built SQL, and fetches what
 * belongs to it: its versions, file, attachments, author and editor, alerts and parsed meta info.
 * The constructors and SetAllUserData fill the fields, and every query method reads them to build
 * a "use [database]" batch. Each batch runs through the singleton SPSQLConnection, and the result
 * rows become new CvSPListItem, CvSPFile, CvSPUser or CvSPAlert objects. Failures come back as
 * null or -1, usually with m_sError set, instead of as exceptions, and the DataSet is disposed in
 * finally. SetAllUserData should run before GetFile, GetMetaInfo, GetAuthor, GetEditor or
 * GetAttachments, because they depend on the version, author, editor, current and attachment
 * fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;

namespace SPDirectDip
{
    /// <summary>
    /// One item with its location in the content database, document columns and per-item user data;
    /// it also caches its file, author and editor once they are fetched.
    /// </summary>
    public class CvSPListItem
    {
        /// <summary>
        /// Site and web ids are copied into every derived object; the site id also filters UserInfo
        /// rows by tp_SiteId.
        /// </summary>
        private Guid m_gSiteGuid, m_gWebGuid;
        /// <summary>
        /// List id, used to filter the attachment and alert queries by ListId.
        /// </summary>
        public Guid m_gListGuid;
        /// <summary>
        /// Content database name, bracketed after EscapeSqlName in the "use" statement that starts
        /// every query.
        /// </summary>
        private String m_sContentDB;
        /// <summary>
        /// Document id matched against the Id column of Docs and DocVersions.
        /// </summary>
        public Guid m_gItemGuid;
        /// <summary>
        /// Stays -1 when the parameterless constructor is used; the other constructor sets 0, 1 or
        /// 2 as documented there.
        /// </summary>
        public int m_nFileSystemObjectType = -1;
        /// <summary>
        /// m_s_nDoclibRowId is the ItemId in alert queries and the last part of the attachment
        /// folder path; GetVersionFromID returns null when it is empty.
        /// </summary>
        public String m_sDirName, m_sDisplayName = "", m_sLeafName, m_s_nDoclibRowId, m_s_nSize;
        /// <summary>
        /// UI version number; m_sUIVersionString holds its decimal text, but only the parameterized
        /// constructor sets it.
        /// </summary>
        public int m_nUIVersion;
        public string m_sUIVersionString;
        /// <summary>
        /// Document flags as text; GetFile parses it with Convert.ToInt32, so non-numeric text
        /// makes GetFile fail with m_sError set.
        /// </summary>
        public string m_s_nDocFlags;
        /// <summary>
        /// May be overwritten by SetAllUserData when it is given a non-empty modified time.
        /// </summary>
        public DateTime m_dtTimeLastModified;
        /// <summary>
        /// A non-empty setup path lets GetFile build the file object without running a query.
        /// </summary>
        string m_sSetupPath, m_s_nVirusVendorID, m_s_nVirusStatus, m_sVirusInfo;
        /// <summary>
        /// Parent item id; attachments always get Guid.Empty here.
        /// </summary>
        Guid m_gParentId;
        /// <summary>
        /// Extension that GetDisplayName strips from the leaf name.
        /// </summary>
        string m_sExtension;

        /// <summary>
        /// Public, so callers can fill it; only the setup-path branch of GetFile passes it on, and
        /// the query branch reads the size from the database instead.
        /// </summary>
        public string m_s_nMetaInfoSize;
        /// <summary>
        /// Version set by SetAllUserData; for non-current, non-attachment items it selects the
        /// DocVersions row in GetFile and GetMetaInfo.
        /// </summary>
        private int m_nVersion;
        /// <summary>
        /// Author user id as text, pasted unquoted into the tp_ID filter of GetAuthor; null makes
        /// GetAuthor report "No user found.".
        /// </summary>
        String m_s_nAuthor;
        /// <summary>
        /// Editor user id as text, used by GetEditor in the same way as the author id.
        /// </summary>
        String m_s_nEditor;
        /// <summary>
        /// Creation time text, passed as-is to the CvSPFile constructor.
        /// </summary>
        public string m_s_dtCreated;
        string m_sOrdering;
        /// <summary>
        /// When false, GetAttachments returns 0 without querying.
        /// </summary>
        public bool m_bHasAttachment;
        public int m_nModerationStatus;
        /// <summary>
        /// Chooses the Docs table (true) or DocVersions (false) in GetFile and GetMetaInfo; items
        /// built by GetVersions and GetVersionFromID are always false.
        /// </summary>
        public bool m_bIsCurrent;
        string m_s_fItemOrder, m_s_nInstanceID;
        /// <summary>
        /// For version items this is set to the owning item's id.
        /// </summary>
        public Guid m_gGUID;
        /// <summary>
        /// Set to true by GetAttachments on each item it builds; it makes GetFile and GetMetaInfo
        /// read Docs and is copied onto the CvSPFile.
        /// </summary>
        public bool m_bIsAttachment = false;
        /// <summary>
        /// Lazily built file; once set, GetFile returns it unchanged even if other fields change.
        /// </summary>
        private CvSPFile m_File;
        /// <summary>
        /// Owning list, shared by reference with every version item built from this one.
        /// </summary>
        public CvSPList m_ParentList;
        /// <summary>
        /// Cached author; stays null after a failed lookup, so the next call queries again.
        /// </summary>
        private CvSPUser m_Author;
        /// <summary>
        /// Cached editor, with the same retry behaviour as m_Author.
        /// </summary>
        private CvSPUser m_Editor;
        /// <summary>
        /// Last error text; most query methods clear it on entry, so a null result with an empty
        /// m_sError means nothing was found.
        /// </summary>
        public String m_sError;

        /// <summary>
        /// Field definitions with their values; SetFields fills the list and SetFieldValue loads
        /// values from a row.
        /// </summary>
        public List<CvSPField> m_Fields;

        /// <summary>
        /// Empty item with all ids at Guid.Empty; the setup path is "", so GetFile takes the query
        /// branch. m_s_nSize and m_sExtension stay null.
        /// </summary>
        public CvSPListItem()
        {
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_gListGuid = Guid.Empty;
            m_sContentDB = "";
            m_gItemGuid = Guid.Empty;
            m_sDirName = "";
            m_sLeafName = "";
            m_s_nDoclibRowId = "";
            m_nUIVersion = 0;
            m_sSetupPath = "";
            m_s_nVirusVendorID = "";
            m_s_nVirusStatus = "";
            m_sVirusInfo = "";
            m_gParentId = Guid.Empty;
        }

        /// <summary>
        /// Stores the location and document columns as given; user data such as author, version and
        /// current flag must come from SetAllUserData afterwards.
        /// </summary>
        public CvSPListItem(Guid gSiteId, Guid gWebId, Guid gListGuid, String sContentDB, Guid gItemGuid,
            String sDirName, String sLeafName, String s_nDoclibRowId, String s_nSize, Int32 nUIVersion,
            String s_nDocFlags, DateTime dtTimeLastModified, String sSetupPath, string s_nVirusVendorID, string s_nVirusStatus,
            string sVirusInfo, Guid gParentId, string sExtension, int nFileSystemObjectType /* Document = 0, Folder = 1, Web = 2 */)
        {
            m_gSiteGuid = gSiteId;
            m_gWebGuid = gWebId;
            m_gListGuid = gListGuid;
            m_sContentDB = sContentDB;
            m_gItemGuid = gItemGuid;
            m_sDirName = sDirName;
            m_sLeafName = sLeafName;
            m_s_nDoclibRowId = s_nDoclibRowId;
            m_s_nSize = s_nSize;
            m_nUIVersion = nUIVersion;
            // Keeps the string form in step with the number; later changes to m_nUIVersion do not
            // update it.
            m_sUIVersionString = nUIVersion.ToString();
            m_s_nDocFlags = s_nDocFlags;
            m_dtTimeLastModified = dtTimeLastModified;
            m_sSetupPath = sSetupPath;
            m_s_nVirusVendorID = s_nVirusVendorID;
            m_s_nVirusStatus = s_nVirusStatus;
            m_sVirusInfo = sVirusInfo;
            m_gParentId = gParentId;
            m_sExtension = sExtension;
            m_nFileSystemObjectType = nFileSystemObjectType;
        }

        /// <summary>
        /// Doubles each closing bracket so the name cannot end a [..] identifier early, e.g. "a]b"
        /// becomes "a]]b"; null becomes "".
        /// </summary>
        static String EscapeSqlName(String sName)
        {
            return sName == null ? "" : sName.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for use inside an N'..' literal, e.g. "O'Neil" becomes "O''Neil";
        /// null becomes "".
        /// </summary>
        static String EscapeSqlString(String sValue)
        {
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Fills the per-item user data that the lookup methods rely on. All arguments except
        /// s_dtModified overwrite fields unconditionally, including the size.
        /// </summary>
        public void SetAllUserData(int nVersion, String s_nAuthor, String s_nEditor, String s_dtModified, String s_dtCreated,
            string sOrdering, bool bHasAttachment, int nModerationStatus, bool bIsCurrent, String s_fItemOrder, String s_nInstanceID, Guid gGUID, String s_nSize)
        {
            m_nVersion = nVersion;
            m_s_nAuthor = s_nAuthor;
            m_s_nEditor = s_nEditor;
            // An empty string keeps the time given to the constructor; the string itself must not
            // be null, because its Length is read.
            if (s_dtModified.Length > 0)
            {
                // Parsed with the current culture, so the text must be in a format that culture
                // accepts.
                m_dtTimeLastModified = Convert.ToDateTime(s_dtModified);
            }
            m_s_dtCreated = s_dtCreated;
            m_sOrdering = sOrdering;
            m_bHasAttachment = bHasAttachment;
            m_nModerationStatus = nModerationStatus;
            m_bIsCurrent = bIsCurrent;
            m_s_fItemOrder = s_fItemOrder;
            m_s_nInstanceID = s_nInstanceID;
            m_gGUID = gGUID;
            m_s_nSize = s_nSize;
        }

        /// <summary>
        /// Maps a SQL column type name to CvSPDataType by case-sensitive prefix, e.g.
        /// "nvarchar(255)" gives DT_VARCHAR and "INT" gives DT_UNKNOWN. Anything unmatched, such as
        /// "smallint", is DT_UNKNOWN, and DT_BYTEARRAY is never returned here.
        /// </summary>
        static public CvSPDataType CheckAndReturnDataType(string sColumnDataType)
        {
            if (sColumnDataType.StartsWith("int", StringComparison.Ordinal)) 
            {
                return CvSPDataType.DT_INT;
            }
            if (sColumnDataType.StartsWith("bit", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_BOOLEAN;
            }
            if (sColumnDataType.StartsWith("short", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_SHORT;
            }
            if (sColumnDataType.StartsWith("float", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_FLOAT;
            }
            if (sColumnDataType.StartsWith("ntext", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_TEXT;
            }
            if (sColumnDataType.StartsWith("nvarchar", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_VARCHAR;
            }
            if (sColumnDataType.StartsWith("datetime", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_DATETIME;
            }
            if (sColumnDataType.StartsWith("sql_variant", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_STRING;
            }
            if (sColumnDataType.StartsWith("uniqueidentifier", StringComparison.Ordinal))
            {
                return CvSPDataType.DT_GUID;
            }
            return CvSPDataType.DT_UNKNOWN;
        }

        /// <summary>
        /// Returns one item for each DocVersions row with this item's id. Each copy takes Version,
        /// DocFlags, Size and the virus columns from its row and everything else from this item.
        /// The result is null on failure (m_sError set) and also when there are no rows (m_sError
        /// empty).
        /// </summary>
        public List<CvSPListItem> GetVersions()
        {
            DataSet Results = null;
            m_sError = "";
            try
            {
                String sErrMessage;

                // The item id is a Guid and the database name is escaped, so only these two values
                // enter the statement.
                String sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n" + 
                    "SELECT Version, TimeCreated, DocFlags, MetaInfoSize, Size, VirusStatus, VirusVendorID, " +
                    "VirusInfo from DocVersions where Id = '" + m_gItemGuid.ToString() + "' ";
                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }
                // No versions is not treated as an error, so m_sError stays empty.
                if (Results.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    CvSPListItem Item = null;
                    List<CvSPListItem> Items = new List<CvSPListItem>();
                    foreach (DataRow Row in Results.Tables[0].Rows)
                    {
                        // The row's Version becomes the copy's UI version and, through
                        // SetAllUserData below, its m_nVersion too.
                        Item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_sDirName,
                            m_sLeafName, m_s_nDoclibRowId, m_s_nSize, (int)Row["Version"], Row["DocFlags"].ToString(),
                            m_dtTimeLastModified, m_sSetupPath, Row["VirusVendorID"].ToString(), Row["VirusStatus"].ToString(),
                            Row["VirusInfo"].ToString(), m_gParentId, m_sExtension, m_nFileSystemObjectType);
                        // The modified time is round-tripped through ToString and
                        // Convert.ToDateTime. Passing false as the current flag makes the copy's
                        // GetFile and GetMetaInfo read DocVersions at its own version, and its
                        // m_gGUID becomes the owning item's id.
                        Item.SetAllUserData((int)Row["Version"], m_s_nAuthor, m_s_nEditor, m_dtTimeLastModified.ToString(), m_s_dtCreated,
                            m_sOrdering, m_bHasAttachment, m_nModerationStatus, false, m_s_fItemOrder, m_s_nInstanceID, m_gItemGuid,
                            Row["Size"].ToString());
                        // SetFields makes a new list but adds the same CvSPField objects, so
                        // SetFieldValue on any version changes the values all of them see.
                        Item.m_ParentList = m_ParentList;
                        if (m_Fields != null)
                        {
                            Item.SetFields(m_Fields);
                        }
                        Items.Add(Item);
                    }
                    return Items;
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as a Version column that is not an int, are turned into a null
                // result with the message kept.
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetches one version by its number from DocVersions, building the copy the same way
        /// GetVersions does. Null means an empty row id, no matching row, more than one row or a
        /// failure; only the last two set m_sError.
        /// </summary>
        public CvSPListItem GetVersionFromID(int nUIVersion)
        {
            m_sError = "";
            // Checked before any query runs and leaves m_sError empty, even though the DocVersions
            // query below does not use the row id.
            if (m_s_nDoclibRowId == "")
            {
                return null;
            }
            DataSet Results = null;
            try
            {
                String sErrMessage;

                string sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n" +
                    "SELECT Version, TimeCreated, DocFlags, MetaInfoSize, Size, VirusStatus, VirusVendorID, " +
                    "VirusInfo from DocVersions where Id = '" + m_gItemGuid.ToString() + "' and Version = " + nUIVersion + " ";
                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }
                if (Results.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                else if (Results.Tables[0].Rows.Count > 1)
                {
                    // Id and Version should pick out at most one row, so more rows count as an
                    // error and the query text is kept in the message.
                    m_sError = "Invalid number of rows returned by query [" + sQuery + "].";
                    return null;
                }
                else
                {
                    CvSPListItem Item = null;
                    DataRow Row = Results.Tables[0].Rows[0];
                    Item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_sDirName, m_sLeafName,
                        m_s_nDoclibRowId, m_s_nSize, (int)Row["Version"], Row["DocFlags"].ToString(), m_dtTimeLastModified, m_sSetupPath,
                        Row["VirusVendorID"].ToString(), Row["VirusStatus"].ToString(), Row["VirusInfo"].ToString(),
                        m_gParentId, m_sExtension, m_nFileSystemObjectType);
                    Item.SetAllUserData((int)Row["Version"], m_s_nAuthor, m_s_nEditor, m_dtTimeLastModified.ToString(),
                        m_s_dtCreated, m_sOrdering, m_bHasAttachment, m_nModerationStatus, false, m_s_fItemOrder, m_s_nInstanceID, 
                        m_gItemGuid, Row["Size"].ToString());
                    Item.m_ParentList = m_ParentList;
                    if (m_Fields != null)
                    {
                        Item.SetFields(m_Fields);
                    }
                    return Item;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the cached file or builds one. With a setup path no query runs: the file id is
        /// Guid.Empty and the version is m_nVersion. Otherwise Size and MetaInfoSize are read from
        /// exactly one row, the file id is the item id, and the version is m_nUIVersion.
        /// </summary>
        public CvSPFile GetFile()
        {
            m_sError = "";
            // A cached file skips the query, so m_sError stays cleared.
            if (m_File != null)
            {
                return m_File;
            }
            DataSet Results = null;
            try
            {
                if (m_sSetupPath != "")
                {
                    // Convert.ToInt32 turns a null flags string into 0 and throws on non-numeric
                    // text; the catch below turns that into a null result.
                    m_File = new CvSPFile(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, Guid.Empty, m_s_nSize,
                        m_sLeafName, m_bIsCurrent, m_nVersion, Convert.ToInt32(m_s_nDocFlags), m_s_dtCreated, m_s_nMetaInfoSize,
                        m_s_nVirusVendorID, m_s_nVirusStatus, m_sVirusInfo);
                    m_File.m_sSetupPath = m_sSetupPath;
                    return m_File;
                }
                else
                {
                    string sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n";
                    // Current items and attachments live in Docs; older versions are read from
                    // DocVersions at m_nVersion.
                    if (m_bIsCurrent || m_bIsAttachment)
                    {
                        sQuery += "SELECT MetaInfoSize, Size from Docs where Id = '" + m_gItemGuid.ToString() + "' ";
                    }
                    else
                    {
                        sQuery += "select MetaInfoSize, Size from DocVersions where Id = '" + m_gItemGuid.ToString() +
                            "' and Version = " + m_nVersion + " ";
                    }
                    String sErrMessage;
                    SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                    if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                    {
                        sErrMessage = SQLConnection.getErrorString();
                        m_sError = sErrMessage;
                        return null;
                    }
                    // Zero or several rows both count as errors, and the count and query are put
                    // into the message.
                    if (Results.Tables[0].Rows.Count != 1)
                    {
                        m_sError = "Query [" + sQuery + "] returned [" + Results.Tables[0].Rows.Count + "] invalid no of result.";
                        return null;
                    }
                    m_File = new CvSPFile(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_gItemGuid, Results.Tables[0].Rows[0]["Size"].ToString(),
                        m_sLeafName, m_bIsCurrent, m_nUIVersion, Convert.ToInt32(m_s_nDocFlags), m_s_dtCreated, Results.Tables[0].Rows[0]["MetaInfoSize"].ToString(),
                        m_s_nVirusVendorID, m_s_nVirusStatus, m_sVirusInfo);
                    // Carries the attachment flag onto the file so it can be told apart from the
                    // item's main document.
                    if (m_bIsAttachment)
                    {
                        m_File.m_bIsAttachment = true;
                    }
                    return m_File;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        //if ReturnValue = -1, the error appeared
        //if ReturnValue = 0, there are no attachments
        //if ReturnValue = some positive value, there was some attachments and them returned in Attachments
        public int GetAttachments(out List<CvSPListItem> Attachments)
        {
            // Attachments stays null on every path that does not return a positive count.
            Attachments = null;
            m_sError = "";
            // The flag from SetAllUserData avoids a query for items without attachments.
            if (!m_bHasAttachment){
                return 0;
            }
            DataSet Results = null;
            try
            {
                String sErrMessage;

                // Attachments are Docs rows of type 0 in the folder "<item
                // folder>/Attachments/<row id>". For example, DirName "sites/a/Lists/Tasks" and
                // row id "7" give "sites/a/Lists/Tasks/Attachments/7". The selected columns must
                // include those read below.
                String sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n" + 
                    "SELECT " + CDirectAccessQuery.sQueryGetAttachments + 
                    " from Docs where ListId = '" + m_gListGuid.ToString() + "' and DirName = N'" + EscapeSqlString(m_sDirName) +
                    "/Attachments/" + EscapeSqlString(m_s_nDoclibRowId) + "' and Type = 0 ";

                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return -1;
                }

                // The count returned later equals the number of items added to the list.
                int RowsCount = Results.Tables[0].Rows.Count;
                if (RowsCount == 0)
                {
                    return 0;
                }
                else
                {
                    Attachments = new List<CvSPListItem>(RowsCount);
                    Guid gParentId = System.Guid.Empty;
                    CvSPListItem Item = null;

                    foreach (DataRow Row in Results.Tables[0].Rows)
                    {
                        // Each row becomes an item of type 0 (document). No user data is set on
                        // it, so m_bIsCurrent and m_nVersion keep their defaults, and
                        // m_bIsAttachment below is what makes its file come from Docs.
                        Item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(Row["Id"].ToString()),
                            Row["DirName"].ToString(), Row["LeafName"].ToString(), Row["DoclibRowId"].ToString(), Row["Size"].ToString(), (int)Row["UIVersion"],
                            Row["DocFlags"].ToString(), Convert.ToDateTime(Row["TimeLastModified"].ToString()), Row["SetupPath"].ToString(),
                            Row["VirusVendorID"].ToString(), Row["VirusStatus"].ToString(), Row["VirusInfo"].ToString(),
                            gParentId, Row["Extension"].ToString(), 0);
                        Item.m_bIsAttachment = true;
                        Attachments.Add(Item);
                    }

                    return RowsCount;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return -1;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Cuts the leaf name at the last occurrence of the extension, e.g. "a.pdf" with extension
        /// ".pdf" gives "a". If the extension is not found, Remove(-1) throws, and the result is
        /// null with m_sError set.
        /// </summary>
        public String GetDisplayName()
        {
            m_sError = "";
            try
            {
                return m_sLeafName.Remove(m_sLeafName.LastIndexOf(m_sExtension));
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up the author in UserInfo by site id and tp_ID, requires exactly one row, and
        /// caches the CvSPUser it builds, which is given this item's web id.
        /// </summary>
        public CvSPUser GetAuthor()
        {
            m_sError = "";
            if (m_Author != null)
            {
                return m_Author;
            }
            DataSet Results = null;
            try
            {
                // Checked inside try, so this early return still passes through the finally block,
                // where Results is still null.
                if (m_s_nAuthor == null)
                {
                    m_sError = "No user found.";
                    return null;
                }
                String sErrMessage;

                String sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n";
                sQuery += "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, "
                    + "tp_Notes from UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID = "
                    + m_s_nAuthor + " ";
                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }
                if (Results.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of Author rows [" + Results.Tables[0].Rows.Count + "] received from query ["
                        + sQuery + "].";
                    return null;
                }
                else
                {
                    DataRow Row = Results.Tables[0].Rows[0];
                    // A bit column's ToString gives "True" or "False", which Convert.ToBoolean
                    // parses back; a NULL there would give "" and throw, and the catch below
                    // handles that.
                    m_Author = new CvSPUser((int)Row["tp_ID"], Convert.ToBoolean(Row["tp_DomainGroup"].ToString()),
                            new Guid(Row["tp_GUID"].ToString()), Convert.ToBoolean(Row["tp_SiteAdmin"].ToString()),
                            Row["tp_Login"].ToString(), Row["tp_Title"].ToString(), Row["tp_Email"].ToString(),
                            Row["tp_Notes"].ToString(), m_gWebGuid, null);
                    return m_Author;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Same lookup as GetAuthor, but for the editor id, with its own cache.
        /// </summary>
        public CvSPUser GetEditor()
        {
            m_sError = "";
            if (m_Editor != null)
            {
                return m_Editor;
            }                
            DataSet Results = null;
            try
            {
                if (m_s_nEditor == null)
                {
                    m_sError = "No user found.";
                    return null;
                }
                String sErrMessage;

                String sQuery = "use [" + EscapeSqlName(m_sContentDB) + "]\n";
                sQuery += "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_Login, tp_Title, tp_Email, "
                    + "tp_Notes from UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID = "
                    + m_s_nEditor + " ";
                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }
                if (Results.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of Author rows [" + Results.Tables[0].Rows.Count + "] received from query ["
                        + sQuery + "].";
                    return null;
                }
                else
                {
                    DataRow Row = Results.Tables[0].Rows[0];
                    m_Editor = new CvSPUser((int)Row["tp_ID"], Convert.ToBoolean(Row["tp_DomainGroup"].ToString()),
                            new Guid(Row["tp_GUID"].ToString()), Convert.ToBoolean(Row["tp_SiteAdmin"].ToString()),
                            Row["tp_Login"].ToString(), Row["tp_Title"].ToString(), Row["tp_Email"].ToString(),
                            Row["tp_Notes"].ToString(), m_gWebGuid, null);
                    return m_Editor;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Turns a column of a row into text according to the field's data type. For text, numbers
        /// and Guids this is ToString, so a DBNull gives "". Dates and booleans are parsed and
        /// formatted again, and types with no case give "".
        /// </summary>
        String ConvertColumnToString(DataRow Row, String column, CvSPDataType dataType)
        {
            switch (dataType)
            {
                case CvSPDataType.DT_TEXT:
                case CvSPDataType.DT_VARCHAR:
                case CvSPDataType.DT_STRING:
                case CvSPDataType.DT_SHORT:
                case CvSPDataType.DT_INT:
                case CvSPDataType.DT_FLOAT:
                case CvSPDataType.DT_GUID:
                    return Row[column].ToString();
                case CvSPDataType.DT_DATETIME:
                    // DBNull.ToString is empty, so NULL dates come back as "" instead of failing
                    // to parse.
                    if (Row[column].ToString() == "")
                    {
                        return "";
                    }
                    return Convert.ToDateTime(Row[column].ToString()).ToString();
                case CvSPDataType.DT_BOOLEAN:
                    if (Row[column].ToString() == "")
                    {
                        return "";
                    }
                    return Convert.ToBoolean(Row[column].ToString()).ToString();
                case CvSPDataType.DT_BYTEARRAY:
                    // The cast needs real bytes, so a DBNull here throws InvalidCastException to
                    // the caller; the bytes are decoded as UTF-16.
                    byte[] data = (byte[])Row[column];
                    return System.Text.Encoding.Unicode.GetString(data);
                default:
                    return "";
            }

        }

        /// <summary>
        /// Replaces the list with a new one holding the same field objects, in the same order; a
        /// null argument throws when it is enumerated.
        /// </summary>
        public void SetFields(List<CvSPField> fields)
        {
            m_Fields = new List<CvSPField>();
            foreach (CvSPField Field in fields)
            {
                m_Fields.Add(Field);
            }
        }

        /// <summary>
        /// Reads the item's immediate and scheduled subscriptions in one batch, builds an alert for
        /// each, then fills in login names with a second query. It returns null for no
        /// subscriptions, for no matching users or on any failure; it does not clear m_sError, and
        /// its catch does not set it.
        /// </summary>
        public List<CvSPAlert> GetAlerts()
        {
            DataSet Results = null;
            List<CvSPAlert> Alerts = null;
            try
            {
                String sErrMessage;
                // Two SELECTs in one batch give two result tables: Tables[0] holds immediate and
                // Tables[1] scheduled subscriptions. The row id is pasted unquoted, so it must be
                // numeric text.
                string sQuery = "use [" + EscapeSqlName(m_sContentDB) + "] "
                    + "select Id, EventType, UserId, ListTitle, ListServerTemplate "
                        + " from ImmedSubscriptions "
                        + " where ImmedSubscriptions.ListId = '" + m_gListGuid.ToString() + "' and ItemId = "
                        + m_s_nDoclibRowId + "  \n"
                    + "select Id, NotifyFreq, EventType, UserId, ListTitle, ListServerTemplate "
                        + " from SchedSubscriptions "
                        + " where ListId = '" + m_gListGuid.ToString() + "' and ItemId = "
                        + m_s_nDoclibRowId + " ";

                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }

                int nIRowsCount = Results.Tables[0].Rows.Count;
                int nSRowsCount = Results.Tables[1].Rows.Count;
                // No subscriptions gives null rather than an empty list.
                if ((nIRowsCount == 0) && (nSRowsCount == 0))
                {
                    return null;
                }
                else
                {
                    Alerts = new List<CvSPAlert>();
                    DataRow Row = null;
                    // Comma-separated user ids for the IN list; e.g. immediate users 5 and 9 and
                    // scheduled user 5 give "5,9,5", and duplicates are harmless inside IN.
                    String sUsers = "";
                    bool bFirst = true;
                    for (int i = 0; i < nIRowsCount; ++i)
                    {
                        CvSPAlert Alert = null;
                        Row = Results.Tables[0].Rows[i];
                        String sTitle = Row["ListTitle"].ToString();
                        sTitle += ": " + m_sLeafName;
                        // The title is the list title plus the leaf name, e.g. "Tasks: plan.docx".
                        Alert = new CvSPAlert(new Guid(Row["Id"].ToString()), m_gSiteGuid, m_gListGuid,
                            m_s_nDoclibRowId, (int)Row["EventType"], (int)Row["UserId"],
                            sTitle);
                        Alerts.Add(Alert);
                        if ((i == 0) && (bFirst == true))
                        {
                            sUsers = ((int)Row["UserId"]).ToString();
                            bFirst = false;
                        }
                        else
                            sUsers += "," + ((int)Row["UserId"]).ToString();
                    }

                    for (int i = 0; i < nSRowsCount; ++i)
                    {
                        CvSPAlert Alert = null;
                        Row = Results.Tables[1].Rows[i];
                        String sTitle = Row["ListTitle"].ToString();
                        sTitle += ": " + m_sLeafName;
                        Alert = new CvSPAlert(new Guid(Row["Id"].ToString()), m_gSiteGuid, m_gListGuid,
                            m_s_nDoclibRowId, (int)Row["EventType"], (int)Row["UserId"],
                            (int)Row["NotifyFreq"], sTitle);
                        Alerts.Add(Alert);
                        // When there were no immediate rows, bFirst is still true, so the first
                        // scheduled id starts the list without a leading comma.
                        if ((i == 0) && (bFirst == true))
                        {
                            sUsers += ((int)Row["UserId"]).ToString();
                            bFirst = false;
                        }
                        else
                            sUsers += "," + ((int)Row["UserId"]).ToString();
                    }

                    // Always true here, because at least one subscription row added an id.
                    if (sUsers != "")
                    {
                        // distinct removes the repeated ids from the lookup result.
                        sQuery = "use [" + EscapeSqlName(m_sContentDB) + "] "
                        + "select distinct tp_ID, tp_Login from UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString()
                        + "' and tp_ID in (" + sUsers + ") ";

                        // Results now refers to the second DataSet, and that is the one the
                        // finally block disposes.
                        Results = null;
                        if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                        {
                            sErrMessage = SQLConnection.getErrorString();
                            m_sError = sErrMessage;
                            return null;
                        }

                        int nURowsCount = Results.Tables[0].Rows.Count;
                        // If no user rows come back, the alerts already built are dropped and null
                        // is returned.
                        if (nURowsCount == 0)
                        {
                            return null;
                        }
                        else
                        {
                            // Keyed by the boxed int tp_ID; the ContainsKey check keeps Add from
                            // throwing on a repeated id.
                            Hashtable hTable = new Hashtable(nURowsCount);
                            for (int i = 0; i < nURowsCount; ++i)
                            {
                                Row = Results.Tables[0].Rows[i];
                                if (!hTable.ContainsKey((int)Row["tp_ID"]))
                                {
                                    hTable.Add((int)Row["tp_ID"], Row["tp_Login"].ToString());
                                }
                            }

                            foreach (CvSPAlert Alert in Alerts)
                            {
                                // A user id with no row gets a null login name, because the
                                // Hashtable indexer returns null for a missing key.
                                string sLoginName = (string)hTable[Alert.m_nUserId];
                                Alert.m_sLoginName = sLoginName;
                            }
                        }
                    }
                }
                return Alerts;
            }
            catch
            {
                // Any exception yields null, with m_sError left as it was.
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads each field's value from a query row through ConvertColumnToString. Reference and
        /// plain fields both read sColumnName when it is set. Only plain fields of type "URL" also
        /// read a second column, and such a field must be a CvSPFieldLink or the cast throws.
        /// </summary>
        public void SetFieldValue(DataRow Row)
        {
            if (m_Fields == null)
            {
                return;
            }
            foreach (CvSPField Field in m_Fields)
            {
                if (Field.bIsRefField)
                {
                    if (Field.sColumnName != null)
                    {
                        Field.sValue = ConvertColumnToString(Row, Field.sColumnName, Field.DataType);
                    }
                }
                else
                {
                    if (Field.sColumnName != null)
                    {
                        Field.sValue = ConvertColumnToString(Row, Field.sColumnName, Field.DataType);
                    }
                    if (Field.sType == "URL")
                    {
                        CvSPFieldLink FLink = (CvSPFieldLink)Field;
                        FLink.sCol2Value = ConvertColumnToString(Row, FLink.sCol2Name, FLink.col2DataType);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first field whose name matches exactly, with case counting; null when there
        /// is no list or no match.
        /// </summary>
        public CvSPField GetField(String sName)
        {
            if (m_Fields == null)
            {
                return null;
            }
            foreach (CvSPField Field in m_Fields)
            {
                if (Field.sName == sName)
                {
                    return Field;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the MetaInfo blob, decodes it as UTF-8 and parses each CRLF-separated line into a
        /// property. Null means failure (m_sError set), a row count other than one, or an empty
        /// blob.
        /// </summary>
        public ArrayList GetMetaInfo()
        {
            DataSet Results = null;
            try
            {
                String sQuery = "use [" + EscapeSqlName(m_sContentDB) + "] ";
                // Current items and attachments read Docs and other versions read DocVersions at
                // m_nVersion. Only Type = 0 rows are considered, and exactly one row must come back.
                if (m_bIsCurrent || m_bIsAttachment)
                {
                    sQuery += "SELECT MetaInfoSize, MetaInfo from Docs where Id = '" + m_gItemGuid.ToString() +
                    "' and Type = 0 ";
                }
                else
                {
                    sQuery += "SELECT MetaInfoSize, MetaInfo from DocVersions where Id = '" + m_gItemGuid.ToString() +
                    "' and Type = 0 and Version = " + m_nVersion.ToString() + " ";
                }
                String sErrMessage;
                SPSQLConnection.CSPSQLConnection SQLConnection = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!SQLConnection.runQueryWithResults(sQuery, out Results))
                {
                    sErrMessage = SQLConnection.getErrorString();
                    m_sError = sErrMessage;
                    return null;
                }
                if (Results.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of MetaInfo rows [" + Results.Tables[0].Rows.Count + "] received from query ["
                        + sQuery + "].";
                    return null;
                }
                else
                {
                    // MetaInfoSize must hold an int, or the cast throws; the decoded bytes are
                    // those of the MetaInfo column itself.
                    byte[] data = new byte[(int)Results.Tables[0].Rows[0]["MetaInfoSize"]];
                    data = (byte[])Results.Tables[0].Rows[0]["MetaInfo"];
                    String metainfo = System.Text.Encoding.UTF8.GetString(data);
                    if (metainfo.Length == 0)
                    {
                        return null;
                    }
                    String sPLine;
                    String[] sLine;
                    // Empty lines, such as a trailing CRLF, are dropped.
                    sLine = metainfo.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                    int m, j = 0;
                    ArrayList arlist = new ArrayList(sLine.GetLength(0));
                    MetaInfoPropertyInformation nlprop = null;

                    // Each line is "name:value|type": the name ends at the first ':', the value
                    // runs to the first '|' after it, and the rest is the type. For example,
                    // "Title:SW|Q3" gives name "Title", value "SW" and type "Q3". Lines with no
                    // ':' or no later '|' are skipped.
                    for (int i = 0; i < sLine.GetLength(0); i++)
                    {
                        sPLine = sLine[i];
                        m = sPLine.IndexOf(':');
                        if (m >= 0)
                        {
                            String name = sPLine.Substring(0, m);
                            j = sPLine.IndexOf('|', m + 1);
                            if (j >= 0)
                            {
                                String value = sPLine.Substring(m + 1, j - (m + 1));
                                String type = sPLine.Substring(j + 1);
                                nlprop = new MetaInfoPropertyInformation(name, type, value);
                                // Only properties whose type passes ValidateType are kept.
                                if (nlprop.ValidateType())
                                {
                                    arlist.Add(nlprop);
                                }
                            }
                        }
                    }
                    // Can be an empty list when no line parsed, which is not the same as the null
                    // returned for an empty blob.
                    return arlist;
                }
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (Results != null)
                {
                    Results.Dispose();
                }
            }
        }
    }
}
