/*
 * Archives SharePoint documents for a data-migration job and keeps a SQLite record of each
 * archived item. MigrateDocument handles one item at a time. It opens the site and web, finds the
 * file or history version and prepares the library's Stub and Archived fields once per library. It
 * then either overwrites the current file with a small stub through AddItemToSharePoint or deletes
 * the file or version through DeleteItemFromSharePoint, and records the result with
 * PopulateStubDatabase. The open SPSite and SPWeb, the last site, web and list, and the per-item
 * path and record flag are instance state that successive calls read and update in order.
 * ShouldMigrate, the prune methods and GetAFileIdsFromPostStub query and trim the ItemInfo and
 * ItemVersion tables through DBAccess while holding a CVMutex, and EBS mode replaces the
 * Stub-field checks with an archive flag read after opening the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using Finisar.SQLite;
using SP2K3DocServer.XMLUtil;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ManagedLogging;
using ManagedUtils;
using XMLHelper = SP2K3DocServer.XMLUtil.XMLHelper;

namespace SP2K3DocServer.DataMigration
{
    using System.Web.Services;
    using System.IO;

    public partial class DMHandler
    {
        /// <summary>
        /// Job number stored at construction; MigrateDocument turns it into text and
        /// PopulateStubDatabase writes it as the JobId parameter.
        /// </summary>
        private long m_nJobID = 0;
        /// <summary>
        /// When true, MigrateDocument replaces a current file with a stub instead of deleting it
        /// and turns on the database record for the item; history versions are still deleted. When
        /// false, items are only deleted and no record is written.
        /// </summary>
        private bool m_bCreateStubs = false;
        /// <summary>
        /// Batch size exposed through RecordsToProcessAtATime, 200 unless a caller sets another
        /// value.
        /// </summary>
        private int m_nRecordCount = 200;
        /// <summary>
        /// UTC cut-off built in the constructor from a Unix time; a current file whose
        /// TimeLastModified is later is refused by MigrateDocument and reported by
        /// IsFileModifiedSinceArchiving.
        /// </summary>
        private System.DateTime m_referenceTime;
        /// <summary>
        /// Database wrapper behind every query, update and insert in this class; it is null until
        /// set through DBAccess, so the database methods, and MigrateDocument when stubs are on,
        /// need it assigned first.
        /// </summary>
        protected DBInterface m_pDBAccess = null;
        /// <summary>
        /// Site and web opened by OpenSiteAndWeb and held by this instance; they are closed and
        /// replaced when MigrateDocument sees a different site or web.
        /// </summary>
        protected SPWeb m_spWeb = null;
        protected SPSite m_spSite = null;
        /// <summary>
        /// Last site seen. MigrateDocument stores its sSiteUrl argument here, and ShouldMigrate in
        /// EBS mode stores the library's site Url here, so each method compares against whatever
        /// the other wrote last.
        /// </summary>
        protected string m_previousSite = "";
        /// <summary>
        /// Last web URL; together with m_previousSite it decides whether MigrateDocument must
        /// reopen the site and web.
        /// </summary>
        protected string m_previousWeb = "";
        /// <summary>
        /// GUID text of the last library whose migration fields were prepared; it changes only
        /// after that preparation succeeds, so a library that failed is prepared again on its next
        /// item.
        /// </summary>
        protected string m_previousListGuid = "";
        /// <summary>
        /// Restore path of the current item, rebuilt by MigrateDocument before any change and read
        /// by PopulateStubDatabase, which stores it URL-encoded as FilePath.
        /// </summary>
        protected string m_sFilePath = "";
        /// <summary>
        /// EBS mode skips the Stub and Archived field setup in MigrateDocument, makes ShouldMigrate
        /// use the archive flag, lets AddHiddenDateField act, makes IsFileModifiedSinceArchiving
        /// read CVModifiedTime, and lets MigrateDocument return 0 even when the record insert
        /// fails.
        /// </summary>
        protected bool m_bEBSMode = false;
        /// <summary>
        /// True when the current MigrateDocument call names a different site than the previous
        /// call; set at the start of each call.
        /// </summary>
        protected bool m_bSiteChanged = false;
        /// <summary>
        /// Per-item switch for writing the database record: MigrateDocument clears it, sets it when
        /// stubs are on, and AddItemToSharePoint clears it again for a library with versioning
        /// enabled.
        /// </summary>
        protected bool m_bPopulateSqlLiteDb = false;
        /// <summary>
        /// Byte that GetFolderNameOrTitleFromPath turns into the separator between a folder's name
        /// and its title.
        /// </summary>
        protected Byte[] m_sepNameTitleBytes = { 0x0e };
	               
        public DBInterface DBAccess { get { return m_pDBAccess; } set { m_pDBAccess = value; } }
        public int RecordsToProcessAtATime { get { return m_nRecordCount; } set { m_nRecordCount = value; } }
        public bool EBSMode { get { return m_bEBSMode; } set { m_bEBSMode = value; } }
        /// <summary>
        /// Stores the job settings; referenceTime is seconds since the Unix epoch and is converted
        /// once to a UTC DateTime for the later modified-time checks.
        /// </summary>
        public DMHandler(long nJobID, bool createStubs, UInt32 referenceTime)
        {
            m_nJobID = nJobID;
            m_bCreateStubs = createStubs;
            m_referenceTime = UnixTimeToDateTime(referenceTime);
        }

        /// <summary>
        /// Rebases Unix seconds onto Windows file time, which counts 100-nanosecond ticks from 1601
        /// and reaches the Unix epoch at 116444736000000000 ticks. For unixTime 1 the timestamp is
        /// 116444736010000000, one second after the epoch. The UInt32 input keeps the value
        /// non-negative, and the Int64 multiplication has room for the full UInt32 range.
        /// </summary>
        public static System.DateTime UnixTimeToDateTime(UInt32 unixTime)
	    {      
    		Int64 timestamp = (Int64)10000000 * unixTime + 116444736000000000;
            return System.DateTime.FromFileTimeUtc(timestamp);
	    }

        /// <summary>
        /// Writes the UTF-8 bytes of sInStr joined by cSeperator: a byte above 127 becomes its
        /// decimal value, any other byte is written as its character, with a single quote doubled.
        /// For example "é" has bytes 195 and 169 and becomes "195", separator, "169", while "ab"
        /// becomes "a", separator, "b". An empty string gives an empty result, and the method
        /// always returns true.
        /// </summary>
        public static Boolean EncodeString(string sInStr, char cSeperator, out string sOutStr)
        {
            System.Text.UTF8Encoding u2custom_enc = new System.Text.UTF8Encoding();
            Byte[] u2custom_enc_buf = u2custom_enc.GetBytes(sInStr);
            StringBuilder sb = new StringBuilder();
            for (int j=0; j<u2custom_enc_buf.GetLength(0); j++)
            {
                if (j>0)
                    sb.Append(cSeperator);
                // Keeping bytes above 127 as decimal numbers leaves the output within ASCII;
                // DecodeString reads any token longer than one character back as such a number.
                if (u2custom_enc_buf[j] > 127)
                {
                    sb.Append(u2custom_enc_buf[j]);
                }
                else
                {
                    if (u2custom_enc_buf[j] == '\'')
                    {
                        sb.Append('\'');
                    }
                    sb.Append((Char)u2custom_enc_buf[j]);
                }
            }
            sOutStr = sb.ToString();
            return true;
        }
 
        /// <summary>
        /// Reverses EncodeString: it splits on cSeperator, turns a token longer than one character
        /// into a byte with Convert.ToByte and a single-character token into that character's code,
        /// then decodes all bytes as UTF-8. For "195", separator, "169" the bytes 195 and 169
        /// decode to "é". Convert.ToByte throws for text that is not a decimal number from 0 to
        /// 255.
        /// </summary>
        public static Boolean DecodeString(string sInStr, char cSeperator, out string sOutStr)
        {
            StringBuilder sb = new StringBuilder();
            string[] sDecodeArray = sInStr.Split(cSeperator);
            Byte[] u2custom_enc_buf = new Byte[sDecodeArray.GetLength(0)];
            for (int j=0; j<sDecodeArray.GetLength(0); j++)
            {
                if (sDecodeArray[j].Length > 1)
                    u2custom_enc_buf[j] = Convert.ToByte(sDecodeArray[j]);
                else
                    u2custom_enc_buf[j] = (Byte) sDecodeArray[j][0];
                           
            }
            sOutStr = new System.Text.UTF8Encoding().GetString(u2custom_enc_buf);
            return true;
        }

        /// <summary>
        /// Finds a file from its folder and name: the folder is the part of strFileUrl before the
        /// last '/', or an empty path when there is none, and the file is read as that folder's Url
        /// plus "/" plus strFileName, so the last segment of strFileUrl is not used for the name.
        /// spVersions is filled only when strIsVersioned is "1". Any exception from these lookups
        /// leaves its text in errExceptionMsg and returns -1; otherwise 0.
        /// </summary>
        public static int GetSPFileObject(ref string errExceptionMsg, string strListId, string strFileUrl, string strFileName, string strIsVersioned,
                                   SPWeb spwCurr, ref SPFileVersionCollection spVersions, ref SPFile spFile)
        {
            try
            {
                string strParentUrl = "";
                int nIndex = strFileUrl.LastIndexOf("/");
                if (nIndex > -1)
                {
                    strParentUrl = strFileUrl.Substring(0, nIndex);
                }
                SPFolder spfThis = spwCurr.GetFolder(strParentUrl);
                SPFileCollection files = spfThis.Files;

                strFileUrl = spfThis.Url + "/" + strFileName;
                spFile = files[strFileUrl];

                if (strIsVersioned == "1")
                {
                    spVersions = spFile.Versions;
                }
                
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Always returns true here, so every caller takes its success branch and the logging
        /// branches after a false result are not entered.
        /// </summary>
        protected static bool UpdateFieldReadOnlyProperty(ref string errExceptionMsg, ref SPField spField, bool spFieldValue)
        {
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in an SQL literal, for
        /// example a'b becomes a''b; null is returned as null.
        /// </summary>
        private static string EscapeSqlString(string sValue)
        {
            if (sValue == null)
                return null;
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Accepts only text that long.TryParse reads, such as "42" or "-7"; the delete and prune
        /// methods check an AFileId with it before placing it unquoted in SQL.
        /// </summary>
        private static bool IsNumericId(string sValue)
        {
            long nValue;
            return long.TryParse(sValue, out nValue);
        }

        /// <summary>
        /// Deletes the whole file when strIsVersioned is "0"; otherwise it deletes only the history
        /// version whose ID is strVersion. It returns -1 when the file cannot be found or the
        /// delete fails; a failed delete is logged, with the exception text left in
        /// errExceptionMsg.
        /// </summary>
        public virtual int DeleteItemFromSharePoint(ref string errExceptionMsg, SPWeb web, ref SPFileVersionCollection spFileVersionCollection, string strListGuid, string strWebUrl,
                                     string strFileUrl, string strFileName, string strVersion, string strIsVersioned)
        {
            SPFile spFile = null;

            // GetSPFileObject reads the file again and, for a history version, refills
            // spFileVersionCollection from it, replacing the collection the caller passed in.
            if (GetSPFileObject(ref errExceptionMsg, strListGuid, strFileUrl,
                                strFileName, strIsVersioned, web, ref spFileVersionCollection, ref spFile) < 0)
            {
                return -1;
            }
            try
            {
                // For a history version, GetSPFileVersion returns null when nothing matches
                // strVersion; reading ID then throws, and the catch turns that into -1.
                if (strIsVersioned == "0")
                {
                    // Deleting through the parent folder's file collection removes the file itself
                    // rather than one version.
                    SPFileCollection files = spFile.ParentFolder.Files;
                    files.Delete(spFile.Url);
                }
                else
                {
                    // strVersion is what GetVersionString(SPFileVersion) returns: the version
                    // ID here, the version label in the 2007/2010 engine.
                    spFileVersionCollection.DeleteByID(GetSPFileVersion(ref spFileVersionCollection, strVersion).ID);
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                EvEventLogger.Instance.DebugLvl(2, "DeleteItemFromSharePoint", "Coudl not delete file {0}", spFile.Title);
                return -1;
            }

            return 0;
        }
        
        /// <summary>
        /// Replaces the file with a small stub and sets its Stub and Archived fields. It returns 0
        /// at once, with nothing written, when the library has versioning enabled. On success
        /// sPrevVersion gets the stub's UIVersion minus one. The strMigrateData argument, which the
        /// caller passes as the stub contents, is replaced by a fixed message only when empty.
        /// </summary>
        public virtual int AddItemToSharePoint(ref string errExceptionMsg, SPWeb web, SPDocumentLibrary docLib, ref SPFile spFile, ref string sPrevVersion, string strListGuid, string strWebUrl, 
                                               string strFolderUrl, string strFileUrl, string strDecodedFileName,
                                               string strVersion, string strIsVersioned, string strMigrateData, int nGivenFileSize)
        {
            try
            {               
                if (string.IsNullOrEmpty(strMigrateData))
                    strMigrateData = "The file has been archived";
                // A strListGuid that is not a GUID throws FormatException here, which the outer
                // catch returns as -1 before anything is written.
                Guid guidListId = new Guid(strListGuid);

                if (docLib.EnableVersioning)
                {
                    // For a versioned library this returns success without replacing the file, and
                    // turns off the record, so the caller leaves the item unrecorded.
                    m_bPopulateSqlLiteDb = false;
                    return 0;
                }
                
                SPFolder spActiveItemFolder= web.GetFolder(strFolderUrl);
                var targetFileUrl = spActiveItemFolder.Url + "/" + strDecodedFileName;
                // Files.Add with overwrite true writes the stub over the original document at the
                // same folder and name; the text is stored as UTF-16 bytes from UnicodeEncoding,
                // and the new SPFile goes back to the caller through spFile.
                spFile = spActiveItemFolder.Files.Add(targetFileUrl,
                                                     new UnicodeEncoding().GetBytes(strMigrateData), 
                                                     true);
                
                // Because the document library may have been re-added, get the current one from the added file
                Guid guidCurList = spFile.ParentFolder.ContainingDocumentLibrary;
                docLib = (SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(guidCurList, false);

                SPFieldCollection fields = docLib.Fields;                                                 
                SPField spField = null;
                bool bIsFieldRequired = false;                
                // The indexer throws when the library has no Stub field, leaving bIsFieldRequired
                // false; when the lookup succeeds the flag is set to true whatever Required holds,
                // so it records that the field exists.
                try
                {
                    spField = fields["Stub"];
                    bIsFieldRequired = spField.Required;
                    bIsFieldRequired = true;
                }
                catch (System.Exception)
                {
                }

                try
                {
                    // Adds Stub as a non-required Boolean field only when the lookup above failed;
                    // a failure to add ends the call with -1 and the exception text.
                    if (!bIsFieldRequired)
                    {
                        string fldName = fields.Add("Stub", SPFieldType.Boolean, bIsFieldRequired);
                        spField = fields["Stub"];
                    }                    
                }
                catch (System.Exception stubadd)
                {
                    errExceptionMsg = stubadd.ToString();
                    return -1;
                }

                // Retrieve again
                SPFolder spStubItemFolder = web.GetFolder(strFolderUrl);
                // The library is fetched again by GUID after the possible field add, so the
                // versioning disabler below is created with a library object read after that
                // change.
                docLib = (SPDocumentLibrary)spStubItemFolder.ParentWeb.Lists.GetList(guidCurList, false);

                // Keep the history entries for the item
                using (TemporaryVersioningDisabler loVersioningDisabled = new TemporaryVersioningDisabler(docLib))
                {
                    // UpdateFieldReadOnlyProperty returns true as defined here, so Stub and
                    // Archived are both set to true and saved inside the using block while the
                    // disabler is active.
                    if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
                    {
                        spFile.Item["Stub"] = true;
                        spFile.Item["Archived"] = true;
                        spFile.Item.Update();
                        // Hands the disabler a library object fetched after the item update, in
                        // place of the one it was created with.
                        loVersioningDisabled.DocumentLibrary = (SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(guidCurList, false);
                    }
                    else
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                               String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));
                    }
                         
                }
                
                // The stub's UIVersion minus one, as text; a stub at UIVersion 1024 gives "1023".
                sPrevVersion = (spFile.UIVersion - 1).ToString();

                // The second call asks for the field to be made read-only again; its result is
                // only logged.
                if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                {
                    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                           String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));

                }
            }
            catch (System.Exception e)
            {
				errExceptionMsg = e.ToString();
                return -1;
			}
			return 0;
        }

        /// <summary>
        /// Tests for a field by using the collection's indexer, which throws for a missing name;
        /// any exception counts as absent.
        /// </summary>
        private bool IsFieldExist(SPFieldCollection fieldCollect, string sFieldName)
        {
            bool bRes = false;
            try
            {
                SPField field = fieldCollect[sFieldName];
                bRes = true;
            }
            catch (System.Exception)
            {
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// Acts only in EBS mode and returns 0 with no change otherwise. The existence check looks
        /// up the Stub field, and only when Stub is missing does it add the hidden CVModifiedTime
        /// text field from its XML definition and save the library. Any exception returns -1 with
        /// its text.
        /// </summary>
        private int AddHiddenDateField(ref string errExceptionMsg, SPDocumentLibrary docLib)
        {
            if (!m_bEBSMode)
                return 0;

            bool bFieldExists = false;
            SPFieldCollection fields = docLib.Fields;

            bFieldExists = IsFieldExist(fields, "Stub");

            try
            {
                // Add a hidden field for scenararios that the global file object does not have modified time property
                if (!bFieldExists)
                {
                    string strHiddenFieldXML = "<Field DisplayName=\"CVModifiedTime\" Type=\"Text\" Required=\"FALSE\" " +
                                                "Name=\"CVModifiedTime\" CanToggleHidden=\"TRUE\" Hidden=\"TRUE\"/>";

                    fields.AddFieldAsXml(strHiddenFieldXML);
                    docLib.Update();
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 with no work in this class; because it is virtual, a derived class can supply
        /// the behaviour.
        /// </summary>
        public virtual int ActivateEventHandlerFeature(ref string errExceptionMsg, string sWebUrl)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 with no change in this class; it is virtual so a derived class can set the
        /// archiving values.
        /// </summary>
        public virtual int SetArchivingFieldValues(ref string errExceptionMsg, SPDocumentLibrary docLib, ref SPFile spFile, SPFileVersion spVersion, bool bStubValue, bool bUseModifiedItemDate, string strVersion, bool bCheckOutIfRequired)
        {
            return 0;
        }
        /// <summary>
        /// Prepares a library for migration by adding Archived and then Stub as non-required
        /// Boolean fields when missing, each with a fixed description, and saving each field.
        /// MigrateDocument calls it once per new library outside EBS mode. A failure while adding
        /// Archived returns -1 before Stub is checked, and a failure on Stub also returns -1, each
        /// with the exception text.
        /// </summary>
        public int AddMigrationFieldsToDocumentLibrary(ref string errExceptionMsg, SPDocumentLibrary docLib)
        {
            SPFieldCollection fields = docLib.Fields;   
            SPField spField = null;
            bool bIsFieldRequired = false;
           
            // Same existence probe as in AddItemToSharePoint: the flag ends true whenever the
            // field exists, whatever its Required value.
            try
            {
                spField = fields["Archived"];
                bIsFieldRequired = spField.Required;
                bIsFieldRequired = true;
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (!bIsFieldRequired)
                {
                    string fldName = fields.Add("Archived", SPFieldType.Boolean, bIsFieldRequired);
                    spField = fields["Archived"];
                    spField.Description = "PelveVel Internal Use.  Do Not Modify.";

                    if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                               String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));

                    }

                    spField.Update();
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            // Reset so that the Stub probe starts fresh and does not reuse the result for
            // Archived.
            spField = null;
            bIsFieldRequired = false;

            try
            {
                spField = fields["Stub"];
                bIsFieldRequired = spField.Required;
                bIsFieldRequired = true;
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (!bIsFieldRequired)
                {
                    string fldName = fields.Add("Stub", SPFieldType.Boolean, bIsFieldRequired);
                    spField = fields["Stub"];
                    spField.Description = "PelveVel Internal Use.  Do Not Modify.";

                    if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                               String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));

                    }

                    spField.Update();
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Sets Archived to true on one file inside a TemporaryVersioningDisabler scope. The docLib
        /// argument supplies only the versioning setting; the disabler gets its own library object,
        /// looked up by GUID from web. It returns 0, and exceptions are not caught here but reach
        /// the caller.
        /// </summary>
        protected virtual int EnableArchivedCheckBoxForFile(ref string errExceptionMsg, SPWeb web, SPDocumentLibrary docLib, 
                                          ref SPFile spFile, string strFolderUrl, string strFileUrl)
        {
            Guid guidListId = spFile.ParentFolder.ContainingDocumentLibrary;
            bool isDocLibVersioning = docLib.EnableVersioning;
            string folderUrl = spFile.ParentFolder.ServerRelativeUrl;
            SPFieldCollection fields = docLib.Fields;
            using (TemporaryVersioningDisabler loVersioningDisabled = new TemporaryVersioningDisabler((SPDocumentLibrary)web.Lists.GetList(guidListId, false)))
            {
                spFile.Item["Archived"] = true;
                spFile.Item.Update();

                // Need to set the values again since the old instance is getting closed here
                if (isDocLibVersioning)
                {
                    // The file is looked up again by its URL in strFolderUrl, and because spFile
                    // is passed by ref the caller also receives this re-read file.
                    strFileUrl = spFile.Url;
                    SPFolder spfThis = web.GetFolder(strFolderUrl);
                    SPFileCollection files = spfThis.Files;
                    spFile = files[strFileUrl];
                    guidListId = spFile.ParentFolder.ContainingDocumentLibrary;
                    loVersioningDisabled.DocumentLibrary = (SPDocumentLibrary)web.Lists.GetList(guidListId, false);
                }
            }

            return 0;
        }

        

        /// <summary>
        /// Makes sure the file's library has Archived and Stub fields, then sets Archived on the
        /// file. When Archived is first added it is also placed in the library's default view.
        /// Creating Archived is outside any try, so its exceptions reach the caller, while a
        /// failure adding Stub returns -1 with the exception text.
        /// </summary>
        protected virtual int AddCheckBoxToSharePoint(ref string errExceptionMsg, SPWeb web, ref SPFile spFile, string strFolderUrl, string strFileUrl)
        {
            Guid guidListId = spFile.ParentFolder.ContainingDocumentLibrary;
            SPDocumentLibrary docLib = (SPDocumentLibrary)web.Lists.GetList(guidListId, false);
            bool isDocLibVersioning = docLib.EnableVersioning;
            string folderUrl = spFile.ParentFolder.ServerRelativeUrl;
            SPFieldCollection fields = docLib.Fields;
            SPField spField = null;
            bool bIsFieldRequired = false;           
            try
            {
                spField = fields["Archived"];
                bIsFieldRequired = spField.Required;
                bIsFieldRequired = true;
            }
            catch (System.Exception)
            {
            }
                                    
            // This runs only when the probe above found no Archived field, so the default view
            // gains the column just once per library.
            if (!bIsFieldRequired)
            {
                string fldName = fields.Add("Archived", SPFieldType.Boolean, bIsFieldRequired);
                spField = fields["Archived"];
                spField.Description = "PelveVel Internal Use.  Do Not Modify.";
                if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                {
                    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                           String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));
                }
                spField.Update();

                // Adding the 'Archived' field to default view will help us for showing the status of the doc library as archived.
                // The migrated docs will be shown as 'yes'. Customer can also sort it based on the migration status.
                SPView docLibDefaultView = docLib.DefaultView;
                SPViewFieldCollection viewFields = docLibDefaultView.ViewFields;
                viewFields.Add(spField);
                docLibDefaultView.Update();
            }
            
            spField = null;
            bIsFieldRequired = false;
            try
            {
                spField = fields["Stub"];
                bIsFieldRequired = spField.Required;
                bIsFieldRequired = true;
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (!bIsFieldRequired)
                {
                    string fldName = fields.Add("Stub", SPFieldType.Boolean, bIsFieldRequired);
                    spField = fields["Stub"];
                    spField.Description = "PelveVel Internal Use.  Do Not Modify.";
                    if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                               String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));
                    }
                    spField.Update();
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            // Disable versioning if the document library has versioning enabled because we do not 
            // need the versions that will be stored otherwise. 
            using (TemporaryVersioningDisabler loVersioningDisabled = new TemporaryVersioningDisabler((SPDocumentLibrary)web.Lists.GetList(guidListId, false)))
            {
                 // spField here is the Stub field from the probe above; the read-only toggle
                 // returns true as defined here, so Archived is set before the item is saved.
                 if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
                 {
                     spFile.Item["Archived"] = true;     
                 }
                 spFile.Item.Update();

                 if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                 {
                     EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                            String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));
                 }
                
                // Need to reassign all these values again since the old instance is getting closed here
                if (isDocLibVersioning)
                {
                    // The re-read file replaces the caller's spFile through the ref parameter, and
                    // the disabler gets the library fetched from it.
                    strFileUrl = spFile.Url;
                    SPFolder spfThis = web.GetFolder(strFolderUrl);
                    SPFileCollection files = spfThis.Files;
                    spFile = files[strFileUrl];
                    guidListId = spFile.ParentFolder.ContainingDocumentLibrary;
                    loVersioningDisabled.DocumentLibrary = (SPDocumentLibrary)web.Lists.GetList(guidListId, false);
                }
            }

            return 0;
        }


        /// <summary>
        /// Reports whether an item still needs archiving as a code: 2 when the current file is
        /// already marked Stub, 3 when the history version is, 1 when the database already holds a
        /// matching record, 0 when it should be migrated, and -1 on a database or mutex failure. In
        /// EBS mode an item that is not skipped returns 0 without any database query. bStubAlready
        /// is set in the history-version branch and selects the version-based checks below.
        /// </summary>
        private int ShouldMigrate(ref string errExceptionMsg, ref int nOriginalVersion,
                                  SPFile spFile, SPFileVersion spVersion, string strIsVersioned, string strVersion,
                                  string strModifiedTime, string strFileUrl, string strWebUrl)
        {
            Guid guidListId;
            SPDocumentLibrary docLib = null;
            int nThisVersion = 0;
            bool bStubAlready = false;
            bool bSkipForStubbingByValue = false;
            int lnFileSize = 0;
            string curFile;
            string errabsent;
            string funcName = "ShouldMigrate";

            // A current file supplies its UIVersion, size and library; otherwise the version's ID
            // and size and its file's library are used.
            if (strIsVersioned == "0")
            {
                guidListId = spFile.ParentFolder.ContainingDocumentLibrary;
                
                docLib = (SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(guidListId, false);
                
                nThisVersion = spFile.UIVersion;
                lnFileSize = (int)spFile.Length;
                curFile = spFile.Name;
            }
            else
            {
                bStubAlready = true;
                lnFileSize = spVersion.Size;
                guidListId = spVersion.File.ParentFolder.ContainingDocumentLibrary;
                
                docLib = (SPDocumentLibrary)spVersion.File.ParentFolder.ParentWeb.Lists.GetList(guidListId, false);
                
                nThisVersion = spVersion.ID;
                curFile = spVersion.File.Name;
            }

            if (m_bEBSMode)
            {
                int readFlag = 0;
                string webUrlname = docLib.ParentWeb.Site.Url;
                // A new site starts EBSGarbageCollector.exe with the site URL without waiting for
                // it. m_previousSite is then overwritten, the same field MigrateDocument compares
                // for its own site changes.
                if (m_previousSite != webUrlname)
                {
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(2, funcName, "Launching {0} {1}", "EBSGarbageCollector.exe", webUrlname);
                    Process.Start("EBSGarbageCollector.exe", webUrlname);
                }
                m_previousSite = webUrlname;

                // The flag is cleared, then the content is opened so that the read can set it; an
                // exception while opening is ignored and the flag is read as it stands. A value of
                // 1 makes the item a skip, while 0 or 2 lets it through, and since nothing is
                // skipped the method then returns 0.
                try
                {
                    ManagedUtils.Utils.WrapSetEBSArchiveFlag(0);
                    if (bStubAlready) // version based
                    {
                        spVersion.OpenBinary();
                    }
                    else
                    {
                        spFile.OpenBinary();
                    }
                }
                catch
                {
                }
                readFlag = ManagedUtils.Utils.WrapGetEBSArchiveFlag();
                if (readFlag == 0)   // contents live in content DB, stub
                {
                    EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                String.Format("Contents of File {0} are in SharePoint Database. Qualifies to be migrated", curFile));
                    bSkipForStubbingByValue = false;
                }
                else if (readFlag == 2)  // contents live in EBS content DB, stub
                {
                    EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                String.Format("Contents of File {0} are in EBS content cache. Qualifies to be migrated", curFile));
                    bSkipForStubbingByValue = false;
                }
                else if (readFlag == 1)   // contents live in magnetic libary tiered by EBS. skip stubbing when GCing
                {
                    EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                String.Format("Contents of File {0} were already migrated to magnetic library. No need to migrate", curFile));
                    bSkipForStubbingByValue = true;
                }
                else
                {
                    EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                String.Format("Unexpected condition reached {0}, {1}", readFlag, curFile));
                }
            }
            else
            {
                // Outside EBS mode the item's own Stub value decides: true on the version's
                // properties or on the list item means it was stubbed before. A missing Stub field
                // or a value that cannot be read throws, which is swallowed and leaves the item
                // not skipped.
                SPFieldCollection fields = docLib.Fields;
                SPField spField = null;
                try
                {
                    spField = fields["Stub"];
                    bool bIsFieldRequired = spField.Required;
                    if (bStubAlready)
                    {
                        object stubObj = spVersion.Properties["Stub"];
                        if (stubObj != null && Convert.ToBoolean(stubObj))
                        {
                            bSkipForStubbingByValue = true;
                        }
                    }
                    else
                    {
                        if ((Boolean)spFile.Item["Stub"])
                        {
                            bSkipForStubbingByValue = true;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    errabsent = e.Message;
                }
            }

            if (bSkipForStubbingByValue)
            {
                if (bStubAlready)
                    return 3;
                else
                    return 2;
            }
            else
            {
                if (m_bEBSMode)
                    return 0;
            }

            // The lookup joins ItemInfo to ItemVersion on ID for the item's URL-encoded file and
            // web URLs. A history version is matched by Version against its ID, and a current file
            // by ModifiedTime against strModifiedTime. The quoted values pass through
            // EscapeSqlString.
            try
            {
                string tempQuery;
                if (bStubAlready)
                    tempQuery = String.Format("SELECT * From {0}, {1} WHERE {0}.{2}='{3}' AND {0}.{4}='{5}' AND {1}.{6}='{7}' AND {0}.{8} = {1}.{8}",
                                              "ItemInfo", "ItemVersion",
                                              "FileUrl", EscapeSqlString(SPEncode.UrlEncode(strFileUrl)),
                                              "WebUrl", EscapeSqlString(SPEncode.UrlEncode(strWebUrl)),
                                              "Version", nThisVersion.ToString(),
                                              "ID");
                else
                    tempQuery = String.Format("SELECT * From {0}, {1} WHERE {0}.{2}='{3}' AND {0}.{4}='{5}' AND {1}.{6}='{7}' AND {0}.{8} = {1}.{8}",
                                              "ItemInfo", "ItemVersion",
                                              "FileUrl", EscapeSqlString(SPEncode.UrlEncode(strFileUrl)),
                                              "WebUrl", EscapeSqlString(SPEncode.UrlEncode(strWebUrl)),
                                              "ModifiedTime", EscapeSqlString(strModifiedTime),
                                              "ID");
                // Continue to hold the Database lock for the entire sequence
                CVMutex cvMutex = new CVMutex();
                // The CVMutex is taken before the query and disposed in the finally block, so the
                // query and the read happen under one lock.
                try
                {
                    // If the mutex cannot be taken, the method returns -1 without querying; the
                    // finally block still disposes the mutex.
                    if (!cvMutex.GetMutex())
                        return -1;

                    SQLiteDataReader odr1;
                    if (m_pDBAccess.Query(ref errExceptionMsg, tempQuery, out odr1) < 0)
                        return -1;
                    bool bFileFoundFromDb = false;
                    string strGroupNumber = "";
                    string strAFileId = "";
                    string strCommCellId = "";
                    string strCommCellNumber = "";
                    string strOffset = "";
                    int nSQLiteBusyHandlerRetryWait = 1000; //millisecond

                    using (odr1)
                    {
                        int nSQLiteBusyHandlerRetryCount = 0; // Retry count

                        // Only the first matching row is read. A SQLiteException while reading is
                        // retried up to three times with a one-second pause: with four failed
                        // reads in a row the method waits three seconds in total and then returns
                        // -1, and if the fourth read succeeds it carries on normally.
                        while (true)
                        {
                            try
                            {
                                while (odr1.Read())
                                {
                                    strAFileId = odr1["AFileId"].ToString();
                                    strCommCellNumber = odr1["CommCellNumber"].ToString();
                                    strCommCellId = odr1["CommCellId"].ToString();
                                    strGroupNumber = odr1["GroupNumber"].ToString();
                                    strOffset = odr1["Offset"].ToString();
                                    bFileFoundFromDb = true;
                                    break;
                                }
                                break;
                            }
                            catch (SQLiteException excep)
                            {
                                ++nSQLiteBusyHandlerRetryCount;
                                if (nSQLiteBusyHandlerRetryCount <= 3)
                                {
                                    Thread.Sleep(nSQLiteBusyHandlerRetryWait);
                                    // Some error occured accessing the database. Retry;
                                    errExceptionMsg = "Caught Exception in SQLiteDataReader::Read(). This could be timing issue, going to retry again retry count = " + nSQLiteBusyHandlerRetryCount;
                                    ManagedLogging.EvEventLogger.Instance.Debug(3, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
                                    continue;
                                }
                                else
                                {
                                    nSQLiteBusyHandlerRetryCount = 0;  // reset;
                                    errExceptionMsg = "SQLite Error: '" + excep.ToString() + "'";
                                    return -1;
                                }
                            }
                        }
                        odr1.Close();
                    }
                    
                    // No matching row returns 0; a found row falls through to return 1.
                    if (bFileFoundFromDb == false)
                        return 0;
                }
                finally
                {
                    if (cvMutex != null)
                        cvMutex.Dispose();
                }
            }
            catch (SQLiteException excep)
            {
                errExceptionMsg = "SQLite Error: '" + excep.ToString() + "'";
                return -1;
            }
                        
            return 1;
        }


        /// <summary>
        /// Sets IsStubbed to 1 on the ItemVersion row with that ID and version text; the version is
        /// quoted through EscapeSqlString and the ID is an int. Errors return -1 with
        /// errExceptionMsg set.
        /// </summary>
        private int AddToPostStubTable(ref string errExceptionMsg, int nId, string sVersion)
        {
            try
            {
                string UDPateID = "UPDATE {0} SET {1} = 1 WHERE {2} = {3} AND {4} = '{5}'";
                string sQuery = String.Format(UDPateID, "ItemVersion", "IsStubbed", "ID", nId, "Version", EscapeSqlString(sVersion));
                if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, sQuery) < 0)
                    return -1;
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Deletes ItemVersion rows whose ModifiedTime lies more than iNumDays days before now,
        /// compared as SQLite julianday values; PopulateStubDatabase stores ModifiedTime as
        /// yyyy-MM-dd HH:mm:ss, which julianday reads. With iNumDays 30, a row from 30.5 days ago
        /// is removed and one from 29 days ago stays. Zero or a negative count deletes nothing and
        /// returns 0.
        /// </summary>
        public int PruneStubsOlderThan(ref string errExceptionMsg, int iNumDays)
        {
            try
            {
                // 1: Prune post stub table;
                if (iNumDays > 0)
                {
                    string sQuery = String.Format("DELETE From {0} WHERE julianday('now')   - julianday({1}) > {2}", "ItemVersion", "ModifiedTime", iNumDays);
                    if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, sQuery) < 0)
                        return -1;
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Deletes every ItemVersion row with the given AFileId. The ID goes into the SQL unquoted,
        /// so it must pass IsNumericId first; otherwise the call returns -1 with "Invalid
        /// aFileId.".
        /// </summary>
        private int DeleteFromPostStubTable(ref string errExceptionMsg, string strAFileId)
        {
            try
            {
                if (!IsNumericId(strAFileId))
                {
                    errExceptionMsg = "Invalid aFileId.";
                    return -1;
                }
                string sQuery = String.Format("DELETE From {0} WHERE {1} = {2}", "ItemVersion", "AFileId", strAFileId);
                if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, sQuery) < 0)
                    return -1;
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        protected virtual int CheckAndEnableRecallMenuForPicLib(ref string errExceptionMsg, ref SPList list)
        {            
            return 0;
        }

        
        /// <summary>
        /// Lists each distinct AFileId, CommCellNumber and GroupNumber combination in ItemVersion
        /// as XML: a StubCollection root holding one Stub element per row, numbered from 0 by an ID
        /// attribute, with AfileIdentifier, GroupIdentifier and CommCellNumber children.
        /// PrunePostStub reads the AfileIdentifier children back. An empty table gives a root with
        /// no children and 0; only SQLiteException is turned into -1 here.
        /// </summary>
        public int GetAFileIdsFromPostStub(ref string errExceptionMsg, ref IXMLHelper fileIds)
        {
            try
            {
                string sQuery = String.Format("SELECT DISTINCT {0}, {1}, {2} From {3}", "AFileId", "CommCellNumber", "GroupNumber", "ItemVersion");
                // Continue to hold the Database lock for the entire sequence
                CVMutex cvMutex = new CVMutex();
                try
                {
                    if (!cvMutex.GetMutex()) 
                        return -1;

                    SQLiteDataReader odr1;
                    if (m_pDBAccess.Query(ref errExceptionMsg, sQuery, out odr1) < 0)
                        return -1;
                    // A new XMLHelper replaces whatever fileIds held, and only after the query has
                    // succeeded.
                    fileIds = new XMLHelper();
                    XmlNode node;
                    XmlNode rootNode = fileIds.CreateRoot("StubCollection");
                    if (null == rootNode)
                    {
                        errExceptionMsg = "Error: Failed to create root XML node.";
                        return -1;
                    }
                    string sAFileId;
                    string sCommCellNumber, sGroupNumber;

                    sAFileId = "";
                    sCommCellNumber = "";
                    sGroupNumber = "";

                    int nId = 0;
                    using (odr1)
                    {
                        while (odr1.Read())
                        {
                            node = fileIds.AppendChildNode(rootNode, "Stub");
                            fileIds.SetAttribute(node, "ID", nId.ToString());
                            sAFileId = odr1["AFileId"].ToString();;
                            sCommCellNumber = odr1["CommCellNumber"].ToString();;
                            sGroupNumber = odr1["GroupNumber"].ToString();
                            fileIds.CreateChildElement(node, "AfileIdentifier", sAFileId);
                            fileIds.CreateChildElement(node, "GroupIdentifier", sGroupNumber);
                            fileIds.CreateChildElement(node, "CommCellNumber", sCommCellNumber);
                            nId++;
                        }
                    }
                    odr1.Close();
                }
                finally
                {
                    if ( cvMutex != null )
                        cvMutex.Dispose();
                }
            }
            catch ( SQLiteException excep )
            {
                errExceptionMsg = "SQLite Error: '" + excep.ToString() + "'";
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Removes ItemVersion rows for the AFileIds listed in fileIds, in the shape
        /// GetAFileIdsFromPostStub builds, then deletes ItemInfo rows that no ItemVersion row
        /// points to. A null fileIds returns -1 and a missing root returns 0. A child without
        /// AfileIdentifier or a non-numeric ID returns -1 before any delete runs. Only
        /// SQLiteException becomes -1 here; other exceptions reach the caller.
        /// </summary>
        public int PrunePostStub(ref string errExceptionMsg, ref IXMLHelper fileIds)
        {
            if (null == fileIds)
                return -1;

            XmlNode node = fileIds.GetRootNode();
            if (null == node)
                return 0;  // probably no stubs to process

            try
            {
                // 1: Prune post stub table;
                string sAFileId = "";
                string sNewAFileId = "";
                SQLiteDataReader odr1 = null;
                
                ArrayList list = new ArrayList();
                // Get all the AFileIds
                IEnumerator odr = fileIds.GetChildren(node);
                XmlNode child;
                ArrayList sAFileIds = new ArrayList();
                while ( (odr!=null) && (odr.MoveNext()) )
                {
                    child = (XmlNode) (odr.Current);
                    try
                    {
                        // SelectSingleNode returns null when a child lacks AfileIdentifier, and
                        // reading InnerText then throws, which is reported as a missing ID.
                        sAFileId = child.SelectSingleNode(@"AfileIdentifier").InnerText;
                    }
                    catch (System.Exception)
                    {
                        errExceptionMsg = "Missing aFileId.";
                        return -1;
                    }
                    sAFileIds.Add(sAFileId);
                }

                // Start pruning
                foreach (Object obj in sAFileIds)
                {
                    sAFileId = (string)obj;
                    if (!IsNumericId(sAFileId))
                    {
                        errExceptionMsg = "Invalid aFileId.";
                        return -1;
                    }
                    // Each listed ID is checked against the table under its own mutex; only IDs
                    // still present are queued for deletion, so entries already gone are passed
                    // over without error.
                    string sQuery = String.Format("SELECT DISTINCT {0} From {1} WHERE {2} = {3}", "AFileId", "ItemVersion", "AFileId", sAFileId);
                    // Continue to hold the Database lock for the entire sequence
                    CVMutex cvMutex = new CVMutex();
                    try
                    {
                        if (!cvMutex.GetMutex())
                            return -1;

                        if (m_pDBAccess.Query(ref errExceptionMsg, sQuery, out odr1) < 0)
                            return -1;
                        while (odr1.Read())
                        {
                            sNewAFileId = (odr1["AFileId"]).ToString();
                            if (sAFileId == sNewAFileId)
                            {
                                list.Add(sNewAFileId);
                                break;
                            }
                        }
                        odr1.Close();
                    }
                    finally
                    {
                        if ( cvMutex != null )
                            cvMutex.Dispose();
                    }
                }

                // The deletes run after each mutex has been released, one DeleteFromPostStubTable
                // call per queued ID, and the first failure stops the remaining ones.
                if (list.Count > 0)
                {
                    foreach (Object obj in list)
                    {
                        sAFileId = (string)obj;
                        if (DeleteFromPostStubTable(ref errExceptionMsg, sAFileId) < 0)
                        {
                            return -1;
                        }
                    }
                }

                // 2: Prune all orphan ItemInfo rows.
                string sIDQuery;
                // Orphan pass under cvMutex1: every ID in ItemVersion goes into a hashtable, and
                // each ItemInfo ID missing from it is collected. For ItemVersion IDs {1, 2} and
                // ItemInfo IDs {1, 2, 3, 5}, the statement becomes "DELETE From ItemInfo WHERE ID
                // in (3,5)".
                sIDQuery = String.Format("SELECT DISTINCT {0} From {1} ", "ID", "ItemVersion");
                Hashtable htPresenceBy1 = new Hashtable();
                ArrayList orphanInfos = new ArrayList();
                CVMutex cvMutex1 = new CVMutex();
                try
                {
                    if (!cvMutex1.GetMutex())
                        return -1;
                    if (m_pDBAccess.Query(ref errExceptionMsg, sIDQuery, out odr1) < 0)
                        return -1;
                                        
                    while (odr1!=null && odr1.Read())
                    {
                        if (!htPresenceBy1.ContainsKey(odr1[0]))
                            htPresenceBy1.Add(odr1[0], odr1[0]);
                    }
                    odr1.Close();
                    odr1 = null;

                    sIDQuery = String.Format("SELECT DISTINCT {0} From {1} ", "ID", "ItemInfo");
                    if (m_pDBAccess.Query(ref errExceptionMsg, sIDQuery, out odr1) < 0)
                        return -1;

                    while (odr1 != null && odr1.Read())
                    {
                        if (!htPresenceBy1.ContainsKey(odr1[0]))
                            orphanInfos.Add(odr1[0]);
                    }
                    odr1.Close();

                    StringBuilder str1 = new StringBuilder();
                    foreach (Object obj1 in orphanInfos)
                    {
                        if (str1.Length > 0)
                            str1.Append(',');
                        str1.Append(obj1.ToString());
                    }
                    sIDQuery = String.Format("DELETE From {0} WHERE {1} in ({2})", "ItemInfo", "ID", str1.ToString());
                    if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, sIDQuery) < 0)
                        return -1;
                }
                finally
                {
                    if ( cvMutex1 != null )
                        cvMutex1.Dispose();
                }

            }
            catch (SQLiteException excep)
            {
                errExceptionMsg = "SQLite Error: '" + excep.ToString() + "'";
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Public entry to ShouldMigrate with the same return codes; the original-version output is
        /// dropped.
        /// </summary>
        public int ShouldMigratePublic(ref string errExceptionMsg,
                                 SPFile spFile, SPFileVersion spVersion, string strIsVersioned, string strVersion,
                                 string strModifiedTime, string strFileUrl, string strWebUrl, string strListGuid)
        {
            int nReadFlag = 0;
            int nOriginalVersion = 0;
            nReadFlag = ShouldMigrate(ref errExceptionMsg, ref nOriginalVersion, spFile, spVersion, strIsVersioned, strVersion, strModifiedTime, strFileUrl, strWebUrl);
            return nReadFlag;
        }
        /// <summary>
        /// Version text for a current file: its UIVersion, which MigrateDocument and
        /// PopulateStubDatabase store. It is virtual, so a derived class can choose another form.
        /// </summary>
        public virtual string GetVersionString(SPFile file)
        {
            return file.UIVersion.ToString();
        }
        /// <summary>
        /// Version text for a history version: its ID. GetSPFileVersion and MigrateDocument compare
        /// sVersion against this value, and DeleteItemFromSharePoint uses it to pick the version to
        /// remove.
        /// </summary>
        public virtual string GetVersionString(SPFileVersion file)
        {
            return file.ID.ToString();
        }

        /// <summary>
        /// Checks whether sInVersion names a history version of spFile and reports the result in
        /// strIsVersioned. An empty sInVersion means the current file and gives "0" and true. A
        /// version found by GetSPFileVersion gives "1" and true, and an unknown one gives false
        /// with a message naming the file, leaving "0". Exceptions give false with only the
        /// exception's Message.
        /// </summary>
        public Boolean GetFileVersion(ref string errExceptionMsg, SPFile spFile, string sInVersion, ref string strIsVersioned)
        {
            try
            {
                strIsVersioned = "0";
                if (sInVersion != "") // use "" to represent current
                {
                    SPFileVersionCollection spVersions = spFile.Versions;
                    SPFileVersion spVersion = GetSPFileVersion(ref spVersions, sInVersion);                    
                    if (spVersion == null)
                    {
                        errExceptionMsg = spFile.Name + " could not find version " + sInVersion;
                        return false;
                    }

                    strIsVersioned = "1";
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Archives a single item. sVersion "" means the current file and otherwise the history
        /// version with that ID. If stubs are on and the item is the current file, it is replaced
        /// by a stub; in every other case it is deleted. The record is then written when stubs are
        /// on, except for a current file that AddItemToSharePoint leaves in place. A missing file
        /// returns 0 and is skipped.
        /// </summary>
        public int MigrateDocument(ref string errExceptionMsg, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPathCombo, string sFileName, string sVersion,
                                   string sCommCellId, string sCommCellNumber, string sAGroupNumber, string sAFileId, string sOffset, string sStubFileContents)
        {
            string funcName = "MigrateDocument";
            try
            {
                string strJobId = m_nJobID.ToString();

                // prepare current spsite, spweb for manupulation
                if (sSiteUrl != m_previousSite)
                    m_bSiteChanged = true;
                else
                    m_bSiteChanged = false;

                // A new site or a new web reopens both objects from sWebUrl. The comparison uses
                // the arguments, so a site Url that ShouldMigrate wrote into m_previousSite in EBS
                // mode can also force a reopen.
                if ((sSiteUrl != m_previousSite) || (sWebUrl != m_previousWeb))
                {
                    OpenSiteAndWeb(sWebUrl);
                }

                // These are recorded before the item is processed, so a failure later in this call
                // still leaves this site and web marked as the open ones.
                m_previousSite = sSiteUrl;
                m_previousWeb = sWebUrl;
                // FilePath in DB is used for restoration. so added /MB even if it may not be actual scenario.

                m_bPopulateSqlLiteDb = false;

                // The restore path is assembled from the arguments with backslashes: virtual
                // server "vs", site "s", web "w", folder "f" and file "a.doc" give
                // \MB\vs\s\w\f\a.doc. The folder argument goes in as given, without the name and
                // title split used for the lookup below.
                m_sFilePath = "\\MB\\";
                m_sFilePath += sVirtualServerUrl;
                m_sFilePath += "\\";
                m_sFilePath += sSiteUrl;
                m_sFilePath += "\\";
                m_sFilePath += sWebUrl;
                m_sFilePath += "\\";
                m_sFilePath += sFolderPathCombo;
                m_sFilePath += "\\";
                m_sFilePath += sFileName;

                SPFileVersionCollection spVersions = null;
                SPFileVersion spVersion = null;
                SPFile spFile = null;

                // The SharePoint URL uses only the folder title taken from sFolderPathCombo by
                // GetFolderNameOrTitleFromPath with eSPFolder, joined to the web URL and file name
                // with '/'.
                string sOrigFileFullName = sWebUrl + "/" + GetFolderNameOrTitleFromPath(sFolderPathCombo, PDBStruct.URLFolderType.eSPFolder) + "/" + sFileName;

                try
                {
                    string spFileName = "";
                    // GetFile returns an object whose Exists decides the outcome: a missing file
                    // is skipped with 0 rather than reported as an error, and when Name cannot be
                    // read the log shows the requested path instead.
                    spFile = m_spWeb.GetFile(sOrigFileFullName);

                    try
                    {
                        spFileName = spFile.Name;
                    }
                    catch
                    {
                        spFileName = sOrigFileFullName;
                    }

                    if (spFile.Exists == false)
                    {
                        EvEventLogger.Instance.DebugLvl(4, funcName, "Skipping File {0} for stubbing", spFileName);
                        // Skip item now.
                        return 0;
                    }
                    // Can throw exception if target file not found.  Caught by the try wrapping this call

                    if (sVersion != "")
                    {
                        // first lookup to see if this is a history version
                        spVersions = spFile.Versions;
                        // Searches the history using GetVersionString, the same match
                        // GetSPFileVersion uses. An unmatched version returns -1 from inside the
                        // try, so the catch below does not replace its message.
                        Boolean first = false;
                        foreach (SPFileVersion v in spVersions)
                        {
                            if (GetVersionString(v) == sVersion)
                            {
                                spVersion = v;

                                if (first != true)
                                    first = true;
                                break;
                            }
                        }
                        if (spVersion == null)
                        {
                            errExceptionMsg = sOrigFileFullName + " could not find version " + sVersion;
                            return -1;
                        }
                    }
                }
                catch
                {
                    // This is not a file.
                    errExceptionMsg = sOrigFileFullName + " is not a document";
                    // Any exception in the lookup above ends the call here with the "is not a
                    // document" message.
                    return -1;
                }

                // The library GUID is kept as text so it can be compared with m_previousListGuid
                // and parsed back into docGuid.
                string spStrListGuid = "{0}";
                spStrListGuid = String.Format(spStrListGuid, spFile.ParentFolder.ContainingDocumentLibrary.ToString());

                string spStrWebUrl = spFile.ParentFolder.ParentWeb.ServerRelativeUrl;
                string spStrFolderUrl = spFile.ParentFolder.ServerRelativeUrl;
                string spStrFileUrl = spFile.ServerRelativeUrl;
                string spStrFileName = spFile.Name;
                string spStrModifiedTime = "";
                string spStrIsVersioned = "0";

                // spStrModifiedTime receives the GetVersionString result: the UIVersion for the
                // current file and the version ID for a history version.
                if (sVersion == "")
                {
                    spStrModifiedTime = GetVersionString(spFile);
                    spStrIsVersioned = "0";
                }
                else
                {                 	
                    if (spVersion != null)
                    {
                        spStrModifiedTime = GetVersionString(spVersion);
                        spStrIsVersioned = "1";
                    }
                    else
                    {
                        spStrModifiedTime = GetVersionString(spFile);
                        spStrIsVersioned = "0";
                    }
                }
                
                Guid docGuid = new Guid(spStrListGuid);
                SPDocumentLibrary docLib;

                SPList list = m_spWeb.Lists.GetList(docGuid, false);
                                
                docLib = (SPDocumentLibrary)list;

                bool isDocLibVersioning = docLib.EnableVersioning;
                
                // One-time setup, repeated only when the GUID differs from the last prepared one:
                // a picture library goes through CheckAndEnableRecallMenuForPicLib, and outside
                // EBS mode Archived and Stub are added. Either failure returns -1 before
                // m_previousListGuid is updated.
                if (spStrListGuid != m_previousListGuid)
                {
                    if (list.BaseTemplate == SPListTemplateType.PictureLibrary)
                    {
                        if (CheckAndEnableRecallMenuForPicLib(ref errExceptionMsg, ref list) < 0)
                        {
                            return -1;
                        }
                    }
                    if ( ! m_bEBSMode )
                    {
                        if (AddMigrationFieldsToDocumentLibrary(ref errExceptionMsg, docLib) < 0)
                        {
                            EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "Error adding Migration Fields to document library {0}", errExceptionMsg);
                            return -1;
                        }
                    }
                    m_previousListGuid = spStrListGuid;
                }

                // A checked-out file blocks archiving: a history version is skipped with 0, while
                // the current file returns -1 with "file is checked out".
                if (spFile.CheckOutStatus != SPFile.SPCheckOutStatus.None)
                {
                    if (spStrIsVersioned != "0")
                        return 0;
                    errExceptionMsg = "file is checked out";
                    return -1;
                }
                
                // Only the current file is compared with the reference time; a file edited after
                // it is refused, and both times go into the message. History versions are not
                // checked here.
                if (spStrIsVersioned == "0")
                {
                    if (spFile.TimeLastModified > m_referenceTime)
                    {
                        errExceptionMsg = String.Format("file was modified since archival {0} {1}", m_referenceTime.ToString(), spFile.TimeLastModified.ToString());
                        return -1;
                    }
                }

                if (m_bCreateStubs)
                {
                    m_bPopulateSqlLiteDb = true;
                }

                // sPrevVersion starts as the requested version. AddItemToSharePoint overwrites it,
                // while DeleteItemFromSharePoint receives it unchanged as the version ID to
                // remove.
                string sPrevVersion = sVersion;
                SPFile spStubFile = spFile;

                // Only a current file with stubs on becomes a stub; a history version, or any item
                // when stubs are off, is deleted. With stubs off, m_bPopulateSqlLiteDb stays
                // false, so a deleted item leaves no record.
                if (m_bCreateStubs && (spStrIsVersioned == "0"))
                {
                    if (AddItemToSharePoint(ref errExceptionMsg, m_spWeb, docLib, ref spStubFile, ref sPrevVersion, spStrListGuid, spStrWebUrl, spStrFolderUrl,
                                                 spStrFileUrl, spStrFileName, sPrevVersion, spStrIsVersioned, sStubFileContents,0) < 0)
                    {
                        EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
                        return -1;
                    }
                }
                else
                {
                    if (DeleteItemFromSharePoint(ref errExceptionMsg, m_spWeb, ref spVersions, spStrListGuid, spStrWebUrl, spStrFileUrl, spStrFileName, sPrevVersion, spStrIsVersioned) < 0)
                    {
                        EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
                        return -1;
                    }
                }

                // The record is built from the original spFile and spVersion, not from the stub.
                // In EBS mode an insert failure still ends with 0, with the error text left in
                // errExceptionMsg.
                if (m_bPopulateSqlLiteDb)
                {
                    int result = PopulateStubDatabase(ref errExceptionMsg, spFile, spVersion, strJobId, sCommCellId, sCommCellNumber, sAGroupNumber, sAFileId, sOffset);
                    if ((result < 0) && (!m_bEBSMode))
                    {
                        return -1;
                    }
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0; // successful return
        }

        /// <summary>
        /// Returns -1 with both times in errExceptionMsg when spFile changed after archiving, and 0
        /// otherwise. In EBS mode a non-empty CVModifiedTime decides on its own and must equal
        /// TimeLastModified.ToString() character for character. When that value is empty, cannot be
        /// read, or EBS mode is off, TimeLastModified is compared with the reference time instead.
        /// </summary>
        public int IsFileModifiedSinceArchiving(ref string errExceptionMsg, SPFile spFile)
        {
            string strCVModifiedTime = "";
            string strSPModifiedTime = "";

            if (m_bEBSMode)
            {
                try
                {
                    SPListItem item = spFile.Item;
                    strCVModifiedTime = (String)item["CVModifiedTime"];
                    strSPModifiedTime = spFile.TimeLastModified.ToString();
                    // If the contents of the file have been changed after archiving, strCVModifiedTime will hold the modified date of the file
                    // and will be greater than the migration date of the file
                    // Else if the metadata of the file has been changed after archiving, strCVModifiedTime will hold the modified date of the file at 
                    // migration 
                    // and will NOT be greater than the file migration date
                    if ( ( strCVModifiedTime != null ) && (strCVModifiedTime.Length > 0) )
                    {
                        if ( strCVModifiedTime.CompareTo(strSPModifiedTime) != 0 )
                        {
                            errExceptionMsg = String.Format("file was modified since archiving {0} {1}", strSPModifiedTime, strCVModifiedTime);
                            return -1;
                        }
                        else
                            return 0;
                    }
                }
                catch
                {
                }
            }
            
            if ((strCVModifiedTime == null) || (strCVModifiedTime.Length == 0))
            {
                if (spFile.TimeLastModified > m_referenceTime)
                {
                    errExceptionMsg = String.Format("file was modified since archiving {0} {1}", spFile.TimeLastModified.ToString(), m_referenceTime.ToString());
                    return -1;
                }
            }
            
            return 0;
        }
        /// <summary>
        /// Writes one ItemVersion record through m_pDBAccess. Parameters are cleared first so
        /// nothing from the previous item remains, then set from the current file when spVersion is
        /// null or from the version otherwise, and inserted with InsertVersion. URLs, FilePath and
        /// the check-in comment are URL-encoded. Any failed SetParameter returns -1 at once,
        /// leaving the parameter set partly filled.
        /// </summary>
        public int PopulateStubDatabase(ref string errExceptionMsg, SPFile spFile, SPFileVersion spVersion, string strJobId, string strCommCellId,
                                        string strCommCellNumber, string strAGroupNumber, string strAFileId, string strOffset)
        {
            string name = "";
            string strIsMigratedVersion = "";
            string strWebUrl = "";
            SPSite pSite;
            string strCheckinComment = "";
            try
            {                
                m_pDBAccess.ClearParameters();
                if (spVersion == null)
                {
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FileUrl", SPEncode.UrlEncode(spFile.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "WebUrl", SPEncode.UrlEncode(spFile.ParentFolder.ParentWeb.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FilePath", SPEncode.UrlEncode(m_sFilePath)) < 0) return -1;

                    strCheckinComment = spFile.CheckInComment;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "CheckinComment", SPEncode.UrlEncode(strCheckinComment)) < 0) return -1;
                    // ModifiedTime uses yyyy-MM-dd HH:mm:ss, the form PruneStubsOlderThan reads
                    // with julianday; the version branch stores the version's Created time in the
                    // same form.
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ModifiedTime", spFile.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss")) < 0) return -1;
                    name = spFile.Name;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FolderUrl", SPEncode.UrlEncode(spFile.ParentFolder.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Size", spFile.Length.ToString()) < 0) return -1;
                    string spStrListGuid = "{0}";
                    spStrListGuid = String.Format(spStrListGuid, spFile.ParentFolder.ContainingDocumentLibrary.ToString());
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ListGuid", spStrListGuid) < 0) return -1;

                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Version", GetVersionString(spFile)) < 0) return -1;
                    // FromVersionHistory is 0 here and 1 in the version branch, and Version holds
                    // the matching UIVersion or version ID.
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FromVersionHistory", 0) < 0) return -1;
                    
                    pSite = spFile.ParentFolder.ParentWeb.Site;
                }
                else
                {
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"FileUrl", SPEncode.UrlEncode(spVersion.File.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"WebUrl", SPEncode.UrlEncode(spVersion.File.ParentFolder.ParentWeb.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"FilePath", SPEncode.UrlEncode(m_sFilePath)) < 0) return -1;
                    
                    strCheckinComment = spVersion.CheckInComment;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"CheckinComment", SPEncode.UrlEncode(strCheckinComment)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"FolderUrl", SPEncode.UrlEncode(spVersion.File.ParentFolder.ServerRelativeUrl)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"ModifiedTime", spVersion.Created.ToString("yyyy-MM-dd HH:mm:ss")) < 0) return -1;
                    name = spVersion.File.Name;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Version", GetVersionString(spVersion)) < 0) return -1;
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"Size", spVersion.Size.ToString()) < 0) return -1;

                    string spStrListGuid2 = "{0}";
                    spStrListGuid2 = String.Format(spStrListGuid2, spVersion.File.ParentFolder.ContainingDocumentLibrary.ToString());
                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"ListGuid", spStrListGuid2) < 0) return -1;

                    if (m_pDBAccess.SetParameter(ref errExceptionMsg,"FromVersionHistory", 1) < 0) return -1;

                    pSite = spVersion.File.ParentFolder.ParentWeb.Site;
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            string encodedName;   
            try
            {
                if ( ! EncodeString(name, '\u0012', out encodedName) )
                {
                    errExceptionMsg = String.Format("Error encoding file name '{0}'.", name);
                    return -1;
                }

                // The virtual server URL is the site Url cut before the first occurrence of its
                // server-relative path. For a site whose Url is "S/sites/a" with relative path
                // "/sites/a" this leaves "S". A root site, whose relative path "/" has length 1,
                // keeps the full Url, as does a path found at index 0 or not at all.
                string sRelativeUrl = pSite.ServerRelativeUrl;
                string sUrl = pSite.Url;
                string sVirtualServerUrl = sUrl;

                if (sRelativeUrl.Length > 1)
                {
                    int pIndex = sUrl.IndexOf(sRelativeUrl);
                    if (pIndex > 0)
                    {
                        sVirtualServerUrl = sUrl.Substring(0, pIndex);
                    }
                }

                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"VirtualServerUrl", sVirtualServerUrl) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"JobId", strJobId) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"Name", encodedName) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"CommCellId", strCommCellId) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"CommCellNumber", strCommCellNumber) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"GroupNumber", strAGroupNumber) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"AFileId", strAFileId) < 0) return -1;
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"Offset", strOffset) < 0) return -1;
                // Every record written here has IsStubbed set to 1.
                if (m_pDBAccess.SetParameter(ref errExceptionMsg,"IsStubbed", 1) < 0) return -1;

                if (m_pDBAccess.InsertVersion(ref errExceptionMsg) < 0)
                    return -1;
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            
            return 0;
        }
        /// <summary>
        /// Puts the item's existing editor back into Modified By before the caller's Update. The
        /// field holds a lookup value such as "15;#x"; the digits before the first ';' are parsed
        /// as a user ID, and that user from AllUsers is assigned. Any failure, such as a value
        /// without ';', is swallowed and the field is not assigned.
        /// </summary>
        protected static void SetSPModifiedByUser(ref string errExceptionMsg, ref SPFile spFile)
        {
            try
            {
                SPUser pUser = spFile.ParentFolder.ParentWeb.CurrentUser;
                string origModifiedUser = spFile.Item["Modified By"].ToString();
                int nSeparatorIndex = origModifiedUser.IndexOf(';');
                int id = int.Parse(origModifiedUser.Substring(0, nSeparatorIndex));
                pUser = spFile.ParentFolder.ParentWeb.AllUsers.GetByID(id);
                spFile.Item["Modified By"] = pUser;
            }
            catch (System.Exception)
            {
            }
        }
        // disables the archived checkbox
        public static int DisableCheckBox(ref string errExceptionMsg, ref SPFile spFile)
        {
            // Clears Stub on a file and sets Archived to match the library: false when versioning
            // is off, true when it is on. The file is re-read from its folder and replaces the
            // caller's spFile. Each field step runs inside the versioning disabler, restores
            // Modified By and swallows its own exceptions; only failures before those steps, such
            // as the library lookup, return 1 with the exception text, and otherwise the result is
            // 0.
            SPFieldCollection fields;
            try
            {
                Guid docId = spFile.ParentFolder.ContainingDocumentLibrary;
                SPDocumentLibrary docLib = (SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(docId, false);

                string folderUrl = spFile.ParentFolder.ServerRelativeUrl;
                string fileUrl = spFile.ServerRelativeUrl;

                fields = docLib.Fields;

                bool bDocLibSupportsVersioning = docLib.EnableVersioning;

                SPFolder spfThis = docLib.ParentWeb.GetFolder(folderUrl);
                SPFileCollection files = spfThis.Files;
                spFile = files[fileUrl];

                SPField spField = null;
                SPField spField2 = null;
                // Need to disable versioning if the document library has versioning enabled. Otherwise, multiple
                // versions are (wastefully)  archived and stubbed.
                using (TemporaryVersioningDisabler loVersioningDisabled = new TemporaryVersioningDisabler(docLib))
                {
                    try
                    {
                        spField = fields["Stub"];
                        bool bIsFieldRequired = spField.Required;
                        if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
                        {
                            spFile.Item["Stub"] = false;     
                        }
                        SetSPModifiedByUser(ref errExceptionMsg, ref spFile);
                        spFile.Item.Update();
                        if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                        {
                            EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                    String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));

                        }
                        
                    }
                    catch (System.Exception)
                    {
                        // fall thrrough
                    }
                    // After the Stub update, when the library has versioning and the disabler
                    // reports Disabled, the disabler is given a freshly fetched library object.
                    if (bDocLibSupportsVersioning && loVersioningDisabled.Disabled)
                    {
                        try
                        {
                            loVersioningDisabled.DocumentLibrary = (SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(docId, false);
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    if (!bDocLibSupportsVersioning)
                    {
                        try
                        {
                            spField = fields["Archived"];
                            bool bIsFieldRequired = spField.Required;
                            if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
                            {
                                spFile.Item["Archived"] = false;     
                            }
                            SetSPModifiedByUser(ref errExceptionMsg, ref spFile);
                            spFile.Item.Update();
                            if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                            {
                                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                        String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));                                
                            }
                            
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            spField = fields["Archived"];
                            bool bIsFieldRequired = spField.Required;
                            if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
                            {
                                spFile.Item["Archived"] = true;     
                            }
                            SetSPModifiedByUser(ref errExceptionMsg, ref spFile);
                            spFile.Item.Update();
                            if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
                            {
                                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name),
                                        String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));                                
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                    }                    
                }
            }
            catch (System.Exception e)
            {
                errExceptionMsg = e.ToString();
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Splits a combined folder string at the last separator built from m_sepNameTitleBytes:
        /// text before it is the folder name and text after it is the title. Without a separator,
        /// or if splitting throws, the input comes back unchanged. Type 102 returns the name with
        /// any part of the title from its first backslash or slash appended; past that case,
        /// eSPFolder returns the title and other types return the name. Returned names have the two
        /// translation characters turned back into backslash and slash.
        /// </summary>
        protected string GetFolderNameOrTitleFromPath(string strFolderNameCombo, int type)
        {
            Encoding ascii = Encoding.ASCII;
            char[] chars = new char[ascii.GetCharCount(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length)];
            ascii.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length, chars, 0);
            string sepNameTitle = new string(chars);

            Byte[] bstr1 = { 0x11 /*FIRST_BYTE_BACKSLASH_TRANSLATION*/};
            chars = new char[ascii.GetCharCount(bstr1, 0, bstr1.Length)];
            ascii.GetChars(bstr1, 0, bstr1.Length, chars, 0);
            string backSlashTranslation = new string(chars);

            Byte[] bstr2 = {0x0f /*SECOND_BYTE_FORWARD_SLASH_TRANSLATION*/ };
            chars = new char[ascii.GetCharCount(bstr2, 0, bstr2.Length)];
            ascii.GetChars(bstr2, 0, bstr2.Length, chars, 0);
            string forwardSlashTranslation = new string(chars);
          
            // For input "N", separator, "T/x": type 102 gives "N/x", eSPFolder gives "T/x" and any
            // other type gives "N".
            int nIndex = strFolderNameCombo.LastIndexOf(sepNameTitle);
            string strFolderName = "";
            string strFolderTitle = "";
            if (nIndex > -1)
            {
                try
                {
                    strFolderName = strFolderNameCombo.Substring(0, nIndex);
                    nIndex = nIndex + 1;
                    strFolderTitle = strFolderNameCombo.Substring(nIndex);
                    int nIndexBSF = strFolderTitle.IndexOf("\\");
                    if (nIndexBSF <= -1)
                    {
                        nIndexBSF = strFolderTitle.IndexOf("/");
                    }
                    if (nIndexBSF > -1)
                    {
                        strFolderTitle = strFolderTitle.Substring(0, nIndexBSF) + strFolderTitle.Substring(nIndexBSF);
                        if (type == 102) /*FC_FOLDER_FULL_PATH*/
                        {
                            strFolderName = strFolderName + strFolderTitle.Substring(nIndexBSF);
                            strFolderName = strFolderName.Replace(backSlashTranslation, "\\");
                            strFolderName = strFolderName.Replace(forwardSlashTranslation, "/");
                            return strFolderName;
                        }
                    }
                    else
                    {
                        if (type == 102)
                        {
                            strFolderName = strFolderName.Replace(backSlashTranslation, "\\");
                            strFolderName = strFolderName.Replace(forwardSlashTranslation, "/");                               
                            return strFolderName;
                        }
                        strFolderTitle = strFolderTitle;
                    }
                }
                catch (System.Exception)
                {
                    return strFolderNameCombo;
                }
            }
            else
            {
                return strFolderNameCombo;
            }
                       
            if (type == PDBStruct.URLFolderType.eSPFolder)
                return strFolderTitle;
            else
            {
                strFolderName = strFolderName.Replace(backSlashTranslation, "\\");
                strFolderName = strFolderName.Replace(forwardSlashTranslation, "/");
                return strFolderName;
            }
        }

        /// <summary>
        /// Switches the instance to the web at sWebUrl. The previous web has AllowUnsafeUpdates
        /// turned off and is closed, then the previous site is closed, and errors while closing are
        /// ignored. A new SPSite is opened from the URL and OpenWeb returns the web that URL
        /// addresses; failures while opening reach the caller.
        /// </summary>
        protected void OpenSiteAndWeb(string sWebUrl)
        {            
            try
            {
                // dispose of old object if exists
                if (m_spWeb != null)
                {
                    if (m_spWeb.AllowUnsafeUpdates)
                    {
                        m_spWeb.AllowUnsafeUpdates = false;
                    }
                    m_spWeb.Close();
                }
                
                if (m_spSite != null)
                {
                    m_spSite.Close();
                }
            }
            catch (System.Exception)
            {
                // Ignore any exception in closing.
            }

            m_spSite = new SPSite(sWebUrl);
            m_spWeb = m_spSite.OpenWeb();

            // File and item writes through m_spWeb are made with AllowUnsafeUpdates on; it stays
            // on until the next switch turns it off before closing.
            if (!m_spWeb.AllowUnsafeUpdates)
            {
                m_spWeb.AllowUnsafeUpdates = true;
            }
        }
        /// <summary>
        /// Returns the first version in spVersions whose GetVersionString text equals sVersion, or
        /// null when none matches. Because it is virtual, a derived class can change the matching,
        /// and the ref collection is only read here.
        /// </summary>
        protected virtual SPFileVersion GetSPFileVersion(ref SPFileVersionCollection spVersions, string sVersion)
        {
            foreach (SPFileVersion v in spVersions)
            {
                if (GetVersionString(v) == sVersion)
                {
                    return v;
                }
            }
            return null;
        }
    }
}
