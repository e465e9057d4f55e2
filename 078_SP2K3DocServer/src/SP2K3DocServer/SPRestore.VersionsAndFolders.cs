/*
 * Restores SharePoint content from backup files. ParseXMLFile splits a backup file into XML
 * metadata, held in a Hashtable, and document bytes, or stages large content to a local folder;
 * RestoreVersion then writes one document version with its metadata, author, editor and
 * timestamps; RestoreFolder makes sure the target web and folder path exist and restores webs
 * where needed. Initialize, or InitializeDM for data-migration mode, must run first, because these
 * methods read the instance fields it sets. ParseXMLFile sets m_bDDBackup, which RestoreVersion
 * reads next. RestoreFolder records restored webs and folders in per-instance hashtables.
 * ImportThread runs a content-deployment import on its own thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ManagedLogging;
using System.Web.Configuration;
using System.Threading;
using Microsoft.SharePoint.WebPartPages;
using System.Security.Cryptography;
using Microsoft.SharePoint.Deployment;
using System.Web;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        #region Method Definitions

        #region Restore Version Method
        /******************************************************************************
        * Function:    RestoreVersion()
        * Description: Restore Version
        *****************************************************************************/
        int RestoreVersion(ref string errExceptionMsg, ref SPWeb srcWeb, SPFolder destFolder, string sFolderpath, string sFilename, bool fileExists, byte[] data, Hashtable htCachedMetaData, ref SPFile newSPFile, bool isDMModeAndParentTopicArea)
        {
            // versioningOffList and versioningOffMinor are declared outside the try so the outer
            // catch can turn versioning back on for a library this method switched it off for.
            // They stay null and false until that switch happens.
            SPList versioningOffList = null;
            bool versioningOffMinor = false;
            try
            {
                int offsetLen = 0;
                byte[] directIPData = null;
                string sSpecificFilename = destFolder.Url + "/" + sFilename;
                // The backup blob may hold a block of direct-access data ahead of the document
                // bytes. Its byte count comes from spdirectdipdatalength; without that key
                // offsetLen stays 0 and the whole blob is treated as file content.
                if (htCachedMetaData.ContainsKey("spdirectdipdatalength"))
                {
                    string sDataLength = (string)htCachedMetaData["spdirectdipdatalength"];
                    offsetLen = System.Convert.ToInt32(sDataLength);
                }

                if (offsetLen > 0)
                {
                    directIPData = new byte[offsetLen];
                    Array.Copy(data, 0, directIPData, 0, offsetLen);
                }

                // fileData is whatever follows that block. Example: 1000 bytes of data with
                // spdirectdipdatalength "120" gives directIPData as bytes 0 to 119 and fileData as
                // the 880 bytes starting at offset 120.
                byte[] fileData = new byte[data.Length - offsetLen];
                Array.Copy(data, offsetLen, fileData, 0, data.Length - offsetLen);

                // When ParseXMLFile flagged a direct-access backup, the leading bytes go to
                // RestoreVersionWithDD first. A true result ends the method with 0 and skips
                // everything below; a false result falls through to the regular restore.
                if (m_bDDBackup)
                {
                    bool bRestoredWithDD = RestoreVersionWithDD(ref errExceptionMsg, ref srcWeb, destFolder, sFolderpath, sFilename, fileExists, directIPData, htCachedMetaData, ref newSPFile, isDMModeAndParentTopicArea);
                    if (bRestoredWithDD)
                    {
                        return 0;
                    }
                }

                // A missing VersionHistoryID returns 2 rather than -1, and nothing is written to
                // the destination. When present, the ID is later appended to the check-in comment.
                string sourceVersionHistoryId = (string)htCachedMetaData["VersionHistoryID"];
                if (sourceVersionHistoryId == null)
                {
                    return 2;
                }

                // When ContainingDocumentLibrary equals the all-zero GUID, the list held in
                // m_otherList is used instead of a lookup on the parent web. Either way the result
                // is cast to SPDocumentLibrary, so a list of another kind throws into the outer
                // catch.
                Guid destParentListGuid = destFolder.ContainingDocumentLibrary;
                SPDocumentLibrary destParentDocLib = null;
                if (destParentListGuid.ToString() == "00000000-0000-0000-0000-000000000000")
                {
                    destParentDocLib = (SPDocumentLibrary)m_otherList;
                }
                else
                {
                    destParentDocLib = (SPDocumentLibrary)destFolder.ParentWeb.Lists.GetList(destParentListGuid, false);
                }

                //Flag to indicate whether Force Checkout is enabled for the library.
                bool libForceCheckedout = false;
                // Forced-checkout status decides two later steps: whether an existing checked-out
                // file is checked in before the add, and whether the fallback add checks the file
                // out first.
                libForceCheckedout = DataMigration.DMHandler.IsDocLibSetToForceCheckOutV3(destParentDocLib);

                // ParentFileName, not sFilename, names the document in docPath for the FPRPC
                // calls. Without it the method fails with -1 and a message.
                string sBaseFileName = (string)htCachedMetaData["ParentFileName"];
                if (sBaseFileName == null)
                {
                    errExceptionMsg = "Error: Cannot find 'ParentFileName' in meta-data";
                    return -1;
                }

                string sAuthor = (string)htCachedMetaData["Author"];
                // The NOT_AVAILABLE marker clears the author, so the current user stays the
                // creator. Any other value is HTML-decoded into a login name.
                if (sAuthor == "NOT_AVAILABLE")
                {
                    sAuthor = null;
                }
                else
                {
                    sAuthor = SPEncode.HtmlDecode(sAuthor);
                }

                // Both timestamps default to the current UTC time and are replaced only when their
                // metadata keys are present. GetDateTime is called with true for each.
                DateTime timeCreated = DateTime.UtcNow;
                DateTime timeLastModified = DateTime.UtcNow;

                string sTimeCreated = (string)htCachedMetaData["TimeCreated"];
                if (sTimeCreated != null)
                {
                    timeCreated = GetDateTime(sTimeCreated, true);
                }

                string sTimeLastModified = (string)htCachedMetaData["TimeLastModified"];
                if (sTimeLastModified != null)
                {
                    timeLastModified = GetDateTime(sTimeLastModified, true);
                }

                // The creator is looked up in the site's AllUsers by login. When that throws, the
                // login is resolved to a name and e-mail, added to the Contribute role and looked
                // up again. Any failure there leaves the current user, and in DM mode with a
                // topic-area parent the current user is always used.
                SPUser author = destFolder.ParentWeb.CurrentUser;
                //Author cannot be empty, so default Author to the current user.
                if ((!isDMModeAndParentTopicArea) && (sAuthor != null))
                {
                    try
                    {
                        author = destFolder.ParentWeb.AllUsers[sAuthor];
                    }
                    catch (System.Exception)
                    {
                        try
                        {
                            SPUtility.GetNTFullNameandEmailfromLogin(destFolder.ParentWeb, sAuthor, out string sLoginName, out string sEmail);
                            destFolder.ParentWeb.Roles["Contribute"].AddUser(sAuthor, sEmail, sLoginName, "");
                            author = destFolder.ParentWeb.AllUsers[sAuthor];
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // The loop below builds FPRPCFieldsMetaData as a flat name;value;name;value
                // string. Along the way it picks out the modifier login and the vti_title value.
                string sModifiedBy = "";
                bool bSubmitBy = false;
                bool bGotSubmitBy = false;
                string sTitle = "";
                bool bFoundTitle = false;
                bool bGotTitle = false;

                // Fields are stored as Field_{i}_Name and Field_{i}_Value pairs numbered 0 to
                // TotalFields-1. Convert.ToInt32 turns a missing TotalFields into 0, so the loop
                // then does not run. A name whose value is missing or "N/A" adds nothing.
                int iTotalFieldsValues = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
                string FPRPCFieldsMetaData = "";
                for (int i = 0; i < iTotalFieldsValues; i++)
                {
                    String sFieldName = "";
                    sFieldName = String.Format("Field_{0}_Name", i);
                    string sFieldNameVal = (string)htCachedMetaData[sFieldName];
                    if (sFieldNameVal != null)
                    {
                        // For SharePoint version 2 each field name goes through
                        // XmlConvert.EncodeName before any comparison, so names with characters
                        // not allowed in XML are matched in encoded form.
                        if (GetSPVersion() == 2)
                        {
                            sFieldNameVal = System.Xml.XmlConvert.EncodeName(sFieldNameVal);
                        }

                        // Seeing vti_modifiedby only raises bSubmitBy. The modifier is read from
                        // the first usable value processed from that field onward, and
                        // bGotSubmitBy then stops any further reads.
                        if (!bSubmitBy && sFieldNameVal.ToLower() == "vti_modifiedby")
                        {
                            bSubmitBy = true;
                        }
                        sFieldName = String.Format("Field_{0}_Value", i);
                        string sFieldValueVal = (string)htCachedMetaData[sFieldName];
                        if (sFieldValueVal != null && sFieldValueVal != "N/A")
                        {
                            // The first field named title that has a value is consumed here and
                            // never added to the metadata string. It is added back after the loop
                            // from the vti_title value.
                            if (!bFoundTitle && sFieldNameVal.ToLower() == "title")
                            {
                                bFoundTitle = true;
                            }
                            else
                            {
                                if (bSubmitBy && !bGotSubmitBy)
                                {
                                    int iOffset = sFieldValueVal.IndexOf("|");
                                    if (iOffset != -1)
                                    {
                                        iOffset++;
                                        sModifiedBy = SPEncode.HtmlDecode(sFieldValueVal.Substring(iOffset));
                                    }
                                    bGotSubmitBy = true;
                                }

                                // Only values containing "W|" are forwarded to FPRPC. Literal
                                // backslash-r and backslash-n sequences become real line breaks,
                                // then the value is HTML-decoded and encoded for the request.
                                if (sFieldValueVal.IndexOf("W|") != -1)
                                {
                                    sFieldValueVal = sFieldValueVal.Replace("\\r", "\r");
                                    sFieldValueVal = sFieldValueVal.Replace("\\n", "\n");

                                    sFieldValueVal = EncodeStringForFPRequest(SPEncode.HtmlDecode(sFieldValueVal));

                                    // The encoded vti_title value is kept in sTitle for the Title
                                    // entry added after the loop. Only its first occurrence
                                    // counts.
                                    if (!bGotTitle && sFieldNameVal.ToLower() == "vti_title")
                                    {
                                        bGotTitle = true;
                                        sTitle = sFieldValueVal;
                                    }
                                    sFieldNameVal = EncodeStringForFPRequest(SPEncode.HtmlDecode(sFieldNameVal));
                                    // Entries are joined with ';' and have no leading separator.
                                    // Example: vti_title "SW|Plan" followed by vti_foo "IW|3"
                                    // produce "vti_title;SW|Plan;vti_foo;IW|3", with each part
                                    // after encoding.
                                    if (FPRPCFieldsMetaData == "")
                                    {
                                        FPRPCFieldsMetaData += String.Format("{0};{1}", sFieldNameVal, sFieldValueVal);
                                    }
                                    else
                                    {
                                        FPRPCFieldsMetaData += String.Format(";{0};{1}", sFieldNameVal, sFieldValueVal);
                                    }
                                }
                            }
                        }
                    }
                }

                // Title is appended only when a title field was consumed in the loop and a
                // non-empty vti_title value was captured. Otherwise no Title entry is sent.
                if (bFoundTitle)
                {
                    if (bGotTitle && sTitle != "")
                    {
                        FPRPCFieldsMetaData += String.Format(";Title;{0}", sTitle);
                    }
                }

                // For direct-access backups, each pair of backslashes in the modifier login is
                // collapsed to a single backslash. A DOMAIN, two backslashes and user therefore
                // become DOMAIN, one backslash and user.
                if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
                {
                    if (sModifiedBy.Length > 0)
                    {
                        String sNewSubmitBy = sModifiedBy.Replace("\\\\", "\\");
                        if (sNewSubmitBy.Length > 0)
                        {
                            sModifiedBy = sNewSubmitBy;
                        }
                    }
                }

                // With UseOmApi set, the separate vti_modifiedby metadata key overrides whatever
                // the field loop and the backslash step produced.
                if ((string)htCachedMetaData["UseOmApi"] == "true")
                {
                    string sSubmitby = (string)htCachedMetaData["vti_modifiedby"];
                    if (sSubmitby != null)
                    {
                        sModifiedBy = SPEncode.HtmlDecode(sSubmitby);
                    }
                }

                string checkinComment = (string)htCachedMetaData["CheckinComment"];
                // The source version number is added to the comment. Example: CheckinComment
                // "Fixed" with VersionHistoryID "3.0" gives "Fixed (Version at backup time was:
                // 3.0)". A missing comment formats as empty, leaving only the text in parentheses
                // after a space.
                checkinComment = string.Format(CultureInfo.CurrentCulture, "{0} (Version at backup time was: {1})", checkinComment, sourceVersionHistoryId);

                // The check-in comment also goes into the metadata string as
                // vti_sourcecontrolcheckincomment with an SW| prefix. It is HTML-decoded and
                // joined the same way as the field entries.
                if (FPRPCFieldsMetaData == "")
                {
                    FPRPCFieldsMetaData += String.Format("vti_sourcecontrolcheckincomment;SW|{0}", SPEncode.HtmlDecode(checkinComment));
                }
                else
                {
                    FPRPCFieldsMetaData += String.Format(";vti_sourcecontrolcheckincomment;SW|{0}", SPEncode.HtmlDecode(checkinComment));
                }

                // docPath is the absolute URL that FPRPC writes to, built from the web URL, the
                // folder URL and ParentFileName.
                string docPath = destFolder.ParentWeb.Url + "/" + destFolder.Url + "/" + sBaseFileName;

                //FPRPC Options
                AuthenticationMode iAuthType = AuthenticationMode.None;
                bool bFormsMode = false;
                bool bNegotiateMode = false;
                bool bNTLMMode = false;
                // Authentication settings are read once and passed into the FPSEPublish helper,
                // together with the stored credentials and job identifiers. fp serves both the
                // FPRPC upload and the SetDocsMetaInfo metadata write.
                GetAuthenticationMode(ref iAuthType, ref bNTLMMode, ref bFormsMode, ref bNegotiateMode, ref errExceptionMsg);
                SPFile stubbedFile = null;
                // IsFileStubbed may replace fileData through its ref parameter. The flag it
                // returns is used later to fetch the real contents in EBS mode.
                bool isFileStubbed = IsFileStubbed(ref stubbedFile, ref fileData);
                FPSEHandler.FPSEPublish fp = new FPSEHandler.FPSEPublish();
                fp.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_lJobID, m_iDebugLevel, m_sUserName,
                    m_sPassword, Convert.ToInt32(iAuthType),
                    bNTLMMode, bFormsMode, bNegotiateMode);

                // In libraries without forced checkout, an existing file left checked out is
                // checked in with an empty comment so the add below can overwrite it. Any error
                // here, including a missing file, is ignored.
                if (!libForceCheckedout)
                {
                    if (fileExists)
                    {
                        try
                        {
                            SPFile checkOutfile = destFolder.Files[sSpecificFilename];
                            if (checkOutfile.CheckOutStatus != SPFile.SPCheckOutStatus.None)
                            {
                                checkOutfile.CheckIn("");
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                bool versioningDisabled = false;
                bool isPathRelativetoLibrary = false;

                //Added to unpublish the file before restoring to an approved destination
                try
                {
                    SPFile spFileToBeOverwritten;
                    // Libraries whose root folder sits under "Lists/" need the path prefixed again
                    // and resolved through the web rather than the folder's Files collection.
                    // sSpecificFilename keeps this new value for the rest of the method, and
                    // isPathRelativetoLibrary tells later steps which lookup to use.
                    if (destParentDocLib.RootFolder.Url.StartsWith("Lists/"))
                    {
                        //Lists/tolibrary/new folder/publish-a-page.aspx
                        sSpecificFilename = "Lists/" + destFolder.Url + "/" + sFilename;
                        spFileToBeOverwritten = srcWeb.GetFile(sSpecificFilename);
                        isPathRelativetoLibrary = true;
                    }
                    else
                    {
                        sSpecificFilename = destFolder.Url + "/" + sFilename;
                        //tolibrary/new folder/publish-a-page.aspx
                        spFileToBeOverwritten = destFolder.Files[sSpecificFilename];
                    }
                    //Added for page, pageimage, wikidocument content based libraries only with publishing enabled
                    if ((spFileToBeOverwritten.Item.ParentList.EnableVersioning) && (spFileToBeOverwritten.Level == SPFileLevel.Published))
                    {
                        string file_checkin_comment = spFileToBeOverwritten.CheckInComment;
                        UnpublishDoc(ref spFileToBeOverwritten, file_checkin_comment);
                    }
                }
                catch (Exception ex1)
                {
                    EvEventLogger.Instance.DebugLvl((int)MessageLevel.ERROR, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), string.Format("Error tryying to check/unpublish the UI version. If UI version is Published, it may be overwritten: '{0}'", ex1.ToString()));
                }

                //Get the version creator details
                SPUser versionEditor = destFolder.ParentWeb.CurrentUser;
                // The version editor is resolved from sModifiedBy in the same way as the author.
                // It uses the same Contribute-role fallback and defaults to the current user.
                if ((!isDMModeAndParentTopicArea) && (sModifiedBy != ""))
                {
                    try
                    {
                        versionEditor = destFolder.ParentWeb.AllUsers[sModifiedBy];
                    }
                    catch (System.Exception)
                    {
                        //Exception is thrown when there is no such user in the destFolder.ParentWeb.AllUsers. Add the user to the site.
                        try
                        {
                            SPUtility.GetNTFullNameandEmailfromLogin(destFolder.ParentWeb, sModifiedBy, out string sLoginName, out string sEmail);
                            destFolder.ParentWeb.Roles["Contribute"].AddUser(sModifiedBy, sEmail, sLoginName, "");
                            versionEditor = destFolder.ParentWeb.AllUsers[sModifiedBy];
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                //RESTORE THE VERSION
                if (m_bAddDocWithFPRPC)
                {
                    // The FPRPC path uploads content and metadata in one call, and a false result
                    // returns -1. The resulting SPFile is then fetched again, through the web for
                    // Lists/ libraries or through a freshly resolved destination folder otherwise.
                    EvEventLogger.Instance.DebugLvl((int)MessageLevel.TRACE, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "ADDING DOCUMENT USING FPRPC...");
                    if (!fp.PutDocumentWithMigrationSematics(docPath, fileData, FPRPCFieldsMetaData, checkinComment))
                    {
                        return -1;
                    }
                    if (isPathRelativetoLibrary)
                    {
                        newSPFile = srcWeb.GetFile(sSpecificFilename);
                    }
                    else
                    {
                        destFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath, 100));
                        newSPFile = destFolder.Files[sSpecificFilename];
                    }
                }
                else
                {
                    // sourceVersionCheckedout records that this method itself checked the file
                    // out, so it must check the file back in after the add.
                    bool sourceVersionCheckedout = false;
                    //Check-out document for preserving check-out state.
                    if (destParentDocLib.ForceCheckout == true)
                    {
                        // With forced checkout, the existing file is checked out before the add.
                        // Failures, such as a file that does not exist yet, are swallowed and
                        // leave the flag false.
                        try
                        {
                            SPFile checkOutFile;
                            if (isPathRelativetoLibrary)
                            {
                                checkOutFile = srcWeb.GetFile(sSpecificFilename);
                            }
                            else
                            {
                                checkOutFile = destFolder.Files[sSpecificFilename];
                            }

                            checkOutFile.CheckOut();
                            sourceVersionCheckedout = true;
                        }
                        catch
                        {
                        }
                    }

                    SPFile fileObj;
                    // DM mode with a topic-area parent skips the attributed add, so the plain
                    // fallback add below always runs for it.
                    if (isDMModeAndParentTopicArea)
                    {
                        fileObj = null;
                    }
                    else
                    {
                        // The attributed add passes author, versionEditor, timeCreated and the
                        // current UTC time as the modified time. Only an
                        // UnauthorizedAccessException falls back to the plain add; other
                        // exceptions reach the outer catch.
                        try
                        {
                            // Stubbed files in EBS mode, outside DM mode, get their real contents
                            // loaded into fileData first. A failure there returns -1 before
                            // anything is added.
                            if (isFileStubbed && m_bEBSMode && !m_bDMMode)
                            {
                                if (GetFileContentsDataForStubbedFile(ref htCachedMetaData, ref fileData) == -1)
                                {
                                    return -1;
                                }
                            }
                            //If we specify time, it is set as local time, which is not good
                            fileObj = destFolder.Files.Add(sSpecificFilename, fileData, author, versionEditor, timeCreated, DateTime.UtcNow);
                        }
                        catch (System.UnauthorizedAccessException)
                        {
                            fileObj = null;
                        }
                    }

                    // In the fallback, an existing file in a forced-checkout library that is not
                    // yet checked out is first checked out through the web. The file is then added
                    // with overwrite set and without user or time attributes.
                    if (fileObj == null)
                    {
                        if (libForceCheckedout)
                        {
                            // Try checking out for SetupPath users
                            SPFile checkOutFile = srcWeb.GetFile(sSpecificFilename);
                            if ((checkOutFile.Exists) && (checkOutFile.CheckOutStatus == SPFile.SPCheckOutStatus.None))
                            {
                                checkOutFile.CheckOut();
                            }
                        }
                        fileObj = destFolder.Files.Add(sSpecificFilename, fileData, true);
                    }

                    newSPFile = fileObj;

                    // The check-in uses the comment that carries the backup-time version number,
                    // closing the checkout this method opened.
                    if (sourceVersionCheckedout)
                    {
                        //Since we have checked-out the file ourselves prior to updating with the source version, we must
                        //be sure to check it back in and keep the 'Undo Check Out' operation introduced by this restore from disturbing the source version.
                        //At the end of this restore, by checking in with the backed up version comment, we ensure the sanctity of the S Version.
                        newSPFile.CheckIn(checkinComment);
                        EvEventLogger.Instance.DebugLvl((int)MessageLevel.TRACE, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Checked in document");
                    }

                    bool minorVersioningSatus = false;
                    // Versioning is switched off on the parent list while metadata is written,
                    // after recording whether minor versions were on. versioningOffList and
                    // versioningOffMinor let the outer catch undo this.
                    if (fileObj.Item.ParentList.EnableVersioning)
                    {
                        minorVersioningSatus = GetMinorVersioningStatus(fileObj.Item.ParentList);
                        versioningDisabled = true;
                        fileObj.Item.ParentList.EnableVersioning = false;
                        fileObj.Item.ParentList.Update();
                        versioningOffList = fileObj.Item.ParentList;
                        versioningOffMinor = minorVersioningSatus;
                    }

                    //Use the temp variable to be passed to the ref methods for Submit By, Created and Modified By
                    bool bOverrideMetadataWithDDVersioning = false;
                    // versionItem is a separate variable because addDocumentVersionMetaData takes
                    // the item by ref.
                    SPListItem versionItem = fileObj.Item;

                    //This flag will set the override annotations only for the version that needs to be restored using DD
                    if (openRegistryKey("SharePointDM") != null && (string)htCachedMetaData["DirectAccessBackup"] == "True")
                    {
                        // Direct-access backups take the object-model metadata path only when the
                        // SharePointDM registry key can be opened.
                        bOverrideMetadataWithDDVersioning = true;
                    }
                    //This flag will set the override annotations for restore using OM
                    if ((string)htCachedMetaData["UseOmApi"] == "true")
                    {
                        // UseOmApi alone also selects the object-model path. Otherwise the
                        // metadata goes through FPRPC SetDocsMetaInfo.
                        bOverrideMetadataWithDDVersioning = true;
                    }

                    // If the object-model write fails, the method returns -1 after trying to
                    // restore versioning. It finds the file again from sFolderpath (through the
                    // web for Lists/ libraries), re-enables versioning, restores minor versioning
                    // if it had been on, and updates the list. Errors in that cleanup are
                    // swallowed.
                    if (bOverrideMetadataWithDDVersioning && addDocumentVersionMetaData(ref errExceptionMsg, htCachedMetaData, ref versionItem) < 0)
                    {
                        EvEventLogger.Instance.DebugLvl((int)MessageLevel.CRITICAL, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), string.Format("Error during version metdata: {0}", errExceptionMsg));
                        try
                        {
                            if (versioningDisabled)
                            {
                                SPFolder tempFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath, 100));
                                if (destParentDocLib.RootFolder.Url.StartsWith("Lists/"))
                                {
                                    //Lists/library/new folder/publish-a-page.aspx
                                    sSpecificFilename = "Lists/" + tempFolder.Url + "/" + sFilename;
                                    fileObj = srcWeb.GetFile(sSpecificFilename);
                                }
                                else
                                {
                                    //library/new folder/publish-a-page.aspx
                                    sSpecificFilename = tempFolder.Url + "/" + sFilename;
                                    fileObj = tempFolder.Files[sSpecificFilename];
                                }
                                fileObj.Item.ParentList.EnableVersioning = true;

                                if (minorVersioningSatus)
                                {
                                    SPList itemParentList = fileObj.Item.ParentList;
                                    SetMinorVersioningStatus(ref itemParentList);
                                }

                                //Commit the versioning re-enable to the destination library
                                fileObj.Item.ParentList.Update();
                            }
                        }
                        catch
                        {
                        }
                        return -1;
                    }
                    else if ((!bOverrideMetadataWithDDVersioning) && (!fp.SetDocsMetaInfo(docPath, FPRPCFieldsMetaData)))
                    {
                        // The same cleanup runs when the FPRPC metadata write fails. Because of
                        // short-circuit evaluation, SetDocsMetaInfo is called only when the
                        // object-model path was not selected.
                        try
                        {
                            if (versioningDisabled)
                            {
                                SPFolder tempFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath, 100));
                                if (destParentDocLib.RootFolder.Url.StartsWith("Lists/"))
                                {
                                    //Lists/library/new folder/publish-a-page.aspx
                                    sSpecificFilename = "Lists/" + tempFolder.Url + "/" + sFilename;
                                    fileObj = srcWeb.GetFile(sSpecificFilename);
                                }
                                else
                                {
                                    //library/new folder/publish-a-page.aspx
                                    sSpecificFilename = tempFolder.Url + "/" + sFilename;
                                    fileObj = tempFolder.Files[sSpecificFilename];
                                }
                                fileObj.Item.ParentList.EnableVersioning = true;

                                if (minorVersioningSatus)
                                {
                                    SPList itemParentList = fileObj.Item.ParentList;
                                    SetMinorVersioningStatus(ref itemParentList);
                                }

                                //Commit the versioning re-enable to the destination library
                                fileObj.Item.ParentList.Update();
                            }
                        }
                        catch
                        {
                        }
                        return -1;
                    }

                    // For UseOmApi restores, a checkout followed by a check-in with the version
                    // comment commits the written metadata as a version. Any failure here is
                    // ignored.
                    if ((string)htCachedMetaData["UseOmApi"] == "true")
                    {
                        try
                        {
                            fileObj.CheckOut();
                            fileObj.CheckIn(checkinComment);
                            fileObj.Update();
                        }
                        catch
                        {
                        }
                    }

                    // On the normal exit from the object-model path, the file is found again by
                    // path and versioning is re-enabled. With minor versions, the list is updated
                    // and UnpublishDoc is run on the file with the version comment.
                    if (versioningDisabled)
                    {
                        SPFolder tempFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath, 100));
                        if (destParentDocLib.RootFolder.Url.StartsWith("Lists/"))
                        {
                            //Lists/library/new folder/publish-a-page.aspx
                            sSpecificFilename = "Lists/" + tempFolder.Url + "/" + sFilename;
                            fileObj = srcWeb.GetFile(sSpecificFilename);
                        }
                        else
                        {
                            //library/new folder/publish-a-page.aspx
                            sSpecificFilename = tempFolder.Url + "/" + sFilename;
                            fileObj = tempFolder.Files[sSpecificFilename];
                        }

                        fileObj.Item.ParentList.EnableVersioning = true;

                        if (minorVersioningSatus)
                        {
                            SPList itemParentList = fileObj.Item.ParentList;
                            SetMinorVersioningStatus(ref itemParentList);
                            fileObj.Item.ParentList.Update();

                            //Approve the previously unapproved pages in list based libraries
                            UnpublishDoc(ref fileObj, checkinComment);
                        }
                        else
                        {
                            fileObj.Item.ParentList.Update();
                        }
                    }

                    // newSPFile is set to the re-fetched file, so both the caller and the step
                    // below see the current object.
                    newSPFile = fileObj;
                }

                //Update the Created and Modified By and At columns
                int sourceModifiedById = versionEditor.ID;
                // Both branches end here. The created-by, modified-by, created and modified values
                // are stamped from the resolved users and the backup timestamps. The method
                // returns 0 whatever UpdateItemSystemProperties returns, and any message it sets
                // stays in errExceptionMsg.
                int sourceCreatedById = author.ID;
                SPListItem fileItem1 = newSPFile.Item;
                UpdateItemSystemProperties(ref fileItem1, sourceModifiedById, sourceCreatedById, timeLastModified, timeCreated, ref errExceptionMsg);
            }
            catch (System.Exception exp)
            {
                // Any exception returns -1 with its full text. versioningOffList is never cleared
                // after versioning is turned back on, so RestoreVersioningState runs for every
                // exception raised after the switch-off point.
                errExceptionMsg = exp.ToString();
                if (null != versioningOffList)
                {
                    try { RestoreVersioningState(versioningOffList, versioningOffMinor); }
                    catch {}
                }
                return -1;
            }
            return 0;
        }
        #endregion

        #region Support for Data Migration Mode Restore and Initialization

        /******************************************************************************
        * Function:    InitializeDM()
        * Description: Initializes the plugin in Data Migration Mode.
        *****************************************************************************/
        public void InitializeDM(String sAppName, String sBaseDirectory, String sInstance, int iAppTYpe, long lJobId, int iDebugLevel, bool bSkipIfFileExists, string sUserName, string sPassword)
        {
            // DM mode reuses Initialize with out-of-place, check-in-after-restore and FPRPC off,
            // view toolbar restore on, and an empty staging directory. m_bDMMode is set
            // afterwards, and with it set ParseXMLFile never stages large files, so the empty
            // directory is not used.
            Initialize(bSkipIfFileExists, false, false, false, sAppName, sBaseDirectory, sInstance, iAppTYpe, lJobId, iDebugLevel, true, 52428800L, "", sUserName, sPassword);
            m_bDMMode = true;
            // The EBS archive flag in the managed utilities layer is set to the data-migration
            // restore mode value.
            ManagedUtils.Utils.WrapSetEBSArchiveFlag((int)(ManagedUtils.Utils.restoreTypes.DATA_MIGRATION_RESTORE_MODE));
        }
        #endregion

        #region Initialize and Restore Folder
        /******************************************************************************
        * Function:    Initialize()
        * Description: Initialization function.
        *****************************************************************************/
        public void Initialize(bool bSkipIfExist, bool bIsOutOfPlaceRestore, bool bCheckinAfterRestore, bool bAddDocWithFPRPC, String sAppName, String sBaseDirectory, String sInstance, int iAppType, long lJobId, int iDebugLevel, bool bRestoreViewToolbar, long nLargeFileSizeThresholdVal, String strStagingDir, string sUserName, string sPassword)
        {
            // Must run before any restore call. It fills the fields that RestoreFolder,
            // ParseXMLFile and RestoreVersion read, and it initializes the shared logger with app
            // name, instance and job ID.
            m_lJobID = lJobId;
            EvEventLogger.Instance.Initialize(sAppName, sInstance, lJobId);
            m_bSkipIfExist = bSkipIfExist;
            m_bIsRestoreOutOfPlace = bIsOutOfPlaceRestore;
            m_bAddDocWithFPRPC = bAddDocWithFPRPC;
            m_sAppName = sAppName;
            m_sBaseDirectory = sBaseDirectory;
            m_sInstance = sInstance;
            m_iAppTypeId = iAppType;
            m_lJobID = lJobId;
            m_iDebugLevel = iDebugLevel;

            // A one-character string is built from a single byte through ASCII decoding and kept
            // in m_asciiSepFileNameVersionString.
            byte[] encryptChar = { 20 };
            Encoding asciiEnc = Encoding.ASCII;
            Char[] asciiChars = new Char[asciiEnc.GetCharCount(encryptChar, 0, encryptChar.Length)];
            asciiEnc.GetChars(encryptChar, 0, encryptChar.Length, asciiChars, 0);
            m_asciiSepFileNameVersionString = new string(asciiChars);

            // Clearing this field makes out-of-place restores start from the caller's web URL
            // until the field is set elsewhere.
            m_sOutOfPlaceRestoreWebCreated = "";
            m_bRestoreViewToolbar = bRestoreViewToolbar;
            m_nLargeFileSizeThresholdVal = nLargeFileSizeThresholdVal;
            m_strStagingDir = strStagingDir;
            m_sUserName = sUserName;
            m_sPassword = sPassword;
            // The three feature flags are read once here and kept for the life of the instance.
            m_bIsEnableXmlModification = IsEnableXmlModification();
            m_bIsUseOMAPIForRestore = IsUseOMAPI();
            m_bIsEnableItemTitleCheck = IsEnableListItemTitleCheck();
        }

        /******************************************************************************
        * Function:    RestoreFolder()
        * Description: Restore Folder.
        *****************************************************************************/
        public int RestoreFolder(ref string errExceptionMsg, string filepath, string sVirtualServerUrl, string sSiteUrl, string sWebUrlIn, string sFolderPath, int folderType)
        {
            try
            {
                // Out-of-place restores skip top-level folders that IsStandardTemplateGallery
                // recognises, returning success without creating anything.
                if (m_bIsRestoreOutOfPlace)
                {
                    string topLevelFolderToRestore = GetFolderNameOrTitleFromPath(sFolderPath, 100);
                    // Don't precreate Token Groups subsite
                    if (IsStandardTemplateGallery(topLevelFolderToRestore))
                    {
                        return 0;
                    }
                }

                // A null web URL is treated as nothing to do and returns 0.
                if (sWebUrlIn == null)
                {
                    return 0;
                }

                string sWebUrl;
                // Out-of-place restores use the web recorded as created for this job when there is
                // one, and otherwise the web URL passed in.
                if (m_bIsRestoreOutOfPlace)
                {
                    //If a directory first is to be restored when restoring to OOP location
                    if (m_sOutOfPlaceRestoreWebCreated != "")
                    {
                        sWebUrl = m_sOutOfPlaceRestoreWebCreated;
                    }
                    else
                    {
                        sWebUrl = sWebUrlIn;
                    }
                }
                else
                {
                    sWebUrl = sWebUrlIn;
                }

                //Restore a Web
                if (sFolderPath == null || sFolderPath.Length == 0)
                {
                    // An empty folder path means the web itself. The key "virtualServer|site|web"
                    // is cached only after RestoreWeb returns 0, so a web is restored once per
                    // instance and a failed one is retried on its next call.
                    string sTempExistedWebFolderPath = sVirtualServerUrl + "|" + sSiteUrl + "|" + sWebUrl;
                    if (!m_htCachedWebFolderPaths.ContainsKey(sTempExistedWebFolderPath))
                    {
                        int iRet = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sSiteUrl, sWebUrl);
                        if (iRet == 0)
                        {
                            m_htCachedWebFolderPaths.Add(sTempExistedWebFolderPath, sTempExistedWebFolderPath);
                        }
                        return iRet;
                    }
                    return 0;
                }

                //Restore a Folder
                String s = sFolderPath;
                String ts = "";
                if ((s.IndexOf('/') != -1) && (s.IndexOf('\\') != -1))
                {
                    int iOffSetIndex;
                    iOffSetIndex = s.IndexOf("\\");
                    try
                    {
                        ts = s.Substring(0, iOffSetIndex);
                        iOffSetIndex++;
                        sFolderPath = s.Substring(iOffSetIndex);
                    }
                    catch (System.Exception)
                    {
                        // A parse error here only records a message, and processing continues with
                        // the values already set.
                        errExceptionMsg = "Error parsing '" + sFolderPath + "'";
                    }

                    iOffSetIndex = ts.LastIndexOf('/');
                    try
                    {
                        iOffSetIndex++;
                        sWebUrl = String.Format("{0}/{1}", sWebUrl, ts.Substring(iOffSetIndex));
                    }
                    catch (System.Exception)
                    {
                        errExceptionMsg = "Error parsing '" + ts + "'";
                    }
                }

                // Out-of-place restores skip entries whose incoming web URL contains a backslash,
                // treating them as sub-webs.
                if ((m_bIsRestoreOutOfPlace) && (sWebUrlIn.IndexOf('\\') != -1))
                {
                    //Skip the sub-webs.
                    return 0;
                }

                // The object type comes from the backup file. A null type fails the call with -1,
                // and list view backups are skipped with 0.
                string objectType = GetObjectType(ref errExceptionMsg, filepath);
                if (objectType == null)
                {
                    return -1;
                }

                if (objectType == "List View")
                {
                    // Skip list view backup files.
                    return 0;
                }

                SPSite site = null;
                SPWeb web = null;

                //If not restoring to top level web site
                if (sSiteUrl.ToLower() != sWebUrl.ToLower())
                {
                    // For a sub-web, existence is tested by opening it and reading web.ID, which
                    // throws when the web is missing. When OpenWeb lands on a different URL, the
                    // web is taken from AllWebs by name instead.
                    string sWebName = "";
                    bool webExists = false;

                    //Check whether the web exists in the top level site
                    try
                    {
                        sWebName = GetWebNameFromUrl(ref errExceptionMsg, sWebUrl);
                        if (sWebName == null)
                        {
                            site = new SPSite(sWebUrl);
                            web = site.OpenWeb();
                            int idTemp = web.ID;
                            webExists = true;
                        }
                        else
                        {
                            //Sometime, web Url can start with "/"
                            site = new SPSite(sWebUrl);
                            web = site.OpenWeb();
                            if (web.Url.ToLower() != sWebUrl.ToLower())
                            {
                                web = site.AllWebs[sWebName];
                                int idTemp = web.ID;
                            }
                            webExists = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        webExists = false;
                    }

                    if (!webExists)
                    {
                        string sCheckRelativeURL = "";
                        // A web that cannot be opened may be an area known to CVArea. In that case
                        // sWebUrl is rewritten to the area's absolute URL, the handles from the
                        // probe are closed, and the web is reopened by its relative URL.
                        if (IsWebAnArea(ref sWebUrl, ref sCheckRelativeURL))
                        {
                            if (web != null)
                            {
                                web.Close();
                            }
                            if (site != null)
                            {
                                site.Close();
                            }
                            site = new SPSite(sWebUrl);
                            web = site.AllWebs[sCheckRelativeURL];
                            webExists = true;
                        }
                    }

                    //IF the web does not exist and if the path is a folder, do not create anything.
                    if (!webExists)
                    {
                        // With the web still missing, a folder cannot be placed, so 1001 is
                        // returned. The exception is an entry that is itself a Web or Area: it is
                        // restored as a child named from the folder path, and RestoreWeb's result
                        // is returned.
                        int iRestoreLocalChunk = 1001;
                        //IF the web does not exist and if the path is a folder, the folder can't be restored since the web doesn't exist.
                        //Create the web and return success message.
                        if ((objectType == "Web") || (objectType == "Area"))
                        {
                            string sExpectedParentWebUrl = String.Format("{0}/{1}", sWebUrl, GetWebNameFromUrl(ref errExceptionMsg, sFolderPath));
                            iRestoreLocalChunk = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sWebUrl, sExpectedParentWebUrl);
                        }

                        if (web != null)
                        {
                            web.Close();
                        }
                        if (site != null)
                        {
                            site.Close();
                        }
                        return iRestoreLocalChunk;
                    }
                }
                else//RESTORING TO TOP LEVEL WEB SITE
                {
                    try
                    {
                        // For the top-level site the web must open; otherwise 1001 reports a
                        // folder whose web was not found.
                        site = new SPSite(sWebUrl);
                        web = site.OpenWeb();
                        int idTemp = web.ID;
                    }
                    catch (System.Exception)
                    {
                        //Attempting to restore a folder but the web is not found
                        return 1001;
                    }
                }

                //Check and create folder
                String sTempSubFolderPath = sFolderPath.Replace('\\', '/');
                // Backslashes in the folder path become '/', and "webUrl|folder/path" is the key
                // for m_htCachedFolderPaths.
                string sTempNewFolderPath = sWebUrl + "|" + sTempSubFolderPath;
                // Results from checkAndCreateFolder: a negative value fails with -1; 2 means the
                // entry is a web, which is restored with RestoreWeb after the handles are closed;
                // 1000 closes the handles early. Every other non-negative result caches the folder
                // path and returns 0.
                int iTempRetVal = checkAndCreateFolder(ref errExceptionMsg, web, sTempSubFolderPath, filepath);

                if (iTempRetVal < 0)
                {
                    //Close the web and site
                    web.Close();
                    site.Close();
                    return -1;
                }

                if (iTempRetVal == 2)
                {
                    //Restore the Web
                    web.Close();
                    site.Close();
                    iTempRetVal = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sWebUrl, sFolderPath);
                    if (!m_htCachedFolderPaths.ContainsKey(sTempNewFolderPath))
                    {
                        m_htCachedFolderPaths.Add(sTempNewFolderPath, sTempNewFolderPath);
                    }
                    return iTempRetVal;
                }

                if (iTempRetVal == 1000)
                {
                    //close the web
                    web.Close();
                    site.Close();
                }

                if (!m_htCachedFolderPaths.ContainsKey(sTempNewFolderPath))
                {
                    m_htCachedFolderPaths.Add(sTempNewFolderPath, sTempNewFolderPath);
                }

                //Close the web
                web.Close();
                site.Close();

            }
            catch (System.Exception exception)
            {
                // Any exception, including one from the SPSite constructor, returns -1 with the
                // folder path and the incoming web URL in front of the message.
                string sTempAddnErrDesc = string.Format("Error creating folder {0} in Web {1}\n\n", sFolderPath, sWebUrlIn);
                errExceptionMsg = sTempAddnErrDesc + exception.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Overridable area check. When CVArea has data for the URL, both ref parameters are
        /// rewritten to the area's absolute URL and relative web URL and true is returned;
        /// otherwise they are left unchanged.
        /// </summary>
        protected virtual bool IsWebAnArea(ref string sWebUrl, ref string sRelativeURL)
        {
            AreaData areaData = CVArea.Instance.GetAreaData(sWebUrl);
            if (areaData != null)
            {
                sWebUrl = CVArea.Instance.GetAbsoluteAreaUrl(areaData.AreaID);
                sRelativeURL = areaData.WebUrl;
                return true;
            }
            return false;
        }

        /******************************************************************************
        * Function:    RestoreToLocalFolder()
        * Description: Restores the file to a local location.
        *****************************************************************************/
        protected int RestoreToLocalFolder(ref string errExceptionMsg, ref string rstrRestoreFolder, ref string rstrFileName, ref Stream inStream, long nFileSize)
        {
            try
            {
                // Copies nFileSize bytes from the current position of inStream, which ParseXMLFile
                // leaves just after the metadata, in chunks of at most 51200 bytes.
                byte[] aBufferFromSource = new byte[51200];
                long lSizeRemaining = nFileSize;
                String strTempLocalFileName = rstrRestoreFolder + "\\" + rstrFileName;
                // Both paths are made absolute, and the file must lie strictly inside the folder.
                // Example: folder "C:\stage" with name "..\x.bin" resolves to "C:\x.bin", which
                // lacks the "C:\stage\" prefix, so an IOException ends the call with -1. An empty
                // name resolves to the folder itself and fails the length test.
                String strFullRestoreFolder = Path.GetFullPath(rstrRestoreFolder + "\\");
                String strFullLocalFileName = Path.GetFullPath(strTempLocalFileName);
                if (!strFullLocalFileName.StartsWith(strFullRestoreFolder, StringComparison.OrdinalIgnoreCase)
                    || strFullLocalFileName.Length <= strFullRestoreFolder.Length)
                {
                    throw new IOException("The file name does not resolve to a location inside the local folder.");
                }
                // FileMode.Create replaces any existing file of the same name.
                Stream outStream = new FileStream(strFullLocalFileName, FileMode.Create, FileAccess.Write);
                while (lSizeRemaining > 0)
                {
                    int nBytesRead = inStream.Read(aBufferFromSource, 0, (int)Math.Min(51200, lSizeRemaining));
                    lSizeRemaining = lSizeRemaining - nBytesRead;
                    outStream.Write(aBufferFromSource, 0, nBytesRead);
                }
                outStream.Flush();
                outStream.Close();
            }
            catch (System.Exception exception)
            {
                // On any failure the message names the file and the folder, and the method returns
                // -1.
                string sTempAddnErrDesc = string.Format("Error restoring file {0} to local folder {1}\n\n", rstrFileName, rstrRestoreFolder);
                errExceptionMsg = sTempAddnErrDesc + exception.Message;
                return -1;
            }

            return 0;
        }

        /******************************************************************************
        * Function:    RestoreFile()
        * Description: Restore a file.
        *****************************************************************************/
        public int RestoreFile(ref string errExceptionMsg, string filepath, string sVirtualServerUrl, string sSiteUrl, string sWebUrlIn, string sFolderPath, string sFilename)
        {
            // Convenience overload for callers that do not need the restored SPFile; the SPFile
            // result goes into a local variable and is dropped.
            SPFile tempFileObj = null;
            return RestoreFile(ref errExceptionMsg, filepath, sVirtualServerUrl, sSiteUrl, sWebUrlIn, sFolderPath, sFilename, ref tempFileObj);
        }

        /******************************************************************************
        * Function:    CreateParentFolders()
        * Description: Create Folders recursively.
        *****************************************************************************/
        int CreateParentFolders(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref SPWeb srcWeb, string sFolderPath)
        {
            // The path is split on '/'. The first segment must name an existing list or library in
            // srcWeb; otherwise 1000 is returned and nothing is created.
            String[] sFolder = null;
            char[] delimiters = new char[] { '/' };
            sFolder = sFolderPath.Split(delimiters);
            if (sFolder.Length < 1)
            {
                return -1;
            }
            {
                String sTempFolder = sFolder[0];
                // Check first element which indicates the name of the list and library
                if (!doesFolderExist(ref errExceptionMsg, srcWeb, sTempFolder, 2))
                {
                    //Log warning/error message
                    return 1000;
                }
                else
                {
                    SPList lib_list = null;
                    try
                    {
                        try
                        {
                            // The list is looked up first by the name GetFolderNameOrTitleFromPath
                            // returns with 101, then with 100. Its template and base type must
                            // match ParentListType from the metadata, or -1 is returned. Lookup
                            // exceptions are swallowed and folder creation continues.
                            lib_list = srcWeb.Lists[GetFolderNameOrTitleFromPath(sTempFolder, 101)];
                        }
                        catch
                        {
                            lib_list = srcWeb.Lists[GetFolderNameOrTitleFromPath(sTempFolder, 100)];
                        }

                        if (!AreSrcAndDstListsOfSameType((string)htCachedMetaData["ParentListType"], lib_list.BaseTemplate.ToString(), lib_list.BaseType.ToString()))
                        {
                            errExceptionMsg = string.Format("Cannot restore item from List type '{0}' to '{1}'.", (string)htCachedMetaData["ParentListType"], lib_list.BaseTemplate.ToString());
                            return -1;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // Each remaining segment is checked against the path built so far and created
                // under it when missing. Example: "Docs/A/B" checks "Docs", then "Docs/A"
                // (creating A in Docs), then "Docs/A/B" (creating B in Docs/A).
                for (int iTemp = 1; iTemp < sFolder.Length; iTemp++)
                {
                    String sSubWebFolderPath = sTempFolder + "/" + sFolder[iTemp];

                    if (!doesFolderExist(ref errExceptionMsg, srcWeb, sSubWebFolderPath, 2))
                    {
                        if (createFolder(ref errExceptionMsg, srcWeb, sTempFolder, sFolder[iTemp]) < 0)
                        {
                            return -1;
                        }
                    }

                    sTempFolder = sTempFolder + "/" + sFolder[iTemp];
                }
            }
            return 0;
        }

        /******************************************************************************
        * Function:    ParseXMLFile()
        * Description: Parses the meta data file.
        *****************************************************************************/
        int ParseXMLFile(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref Byte[] fileData, String filepath, ref string sXMLString, ref string rsFileName)
        {
            int iRetVal = 0;
            // m_bDDBackup is reset on every parse and set again only when the metadata has
            // spdirectdip. RestoreVersion reads it afterwards.
            m_bDDBackup = false;

            // Backup file layout: a 4-byte unsigned length in the machine's byte order, then that
            // many bytes of UTF-16 XML metadata, then the document content up to the end of the
            // file.
            Stream s = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            // Read the Int32 for metadata length
            Byte[] intIn = new Byte[4];
            s.Read(intIn, 0, 4);
            UInt32 nLenIn = BitConverter.ToUInt32(intIn, 0);

            // Read metadata contents
            Byte[] metaDataInBytes = new Byte[(Int32)nLenIn];
            s.Read(metaDataInBytes, 0, (Int32)nLenIn);
            Encoding EncodingFormat = Encoding.Unicode;

            sXMLString = EncodingFormat.GetString(metaDataInBytes, 0, metaDataInBytes.Length);
            htCachedMetaData = new Hashtable();

            // An XML parse error adds the file path to the front of the message, but the content
            // is still read. The negative code is returned at the end.
            int iXmlRetVal = GetXmlData(ref errExceptionMsg, sXMLString, ref htCachedMetaData);
            if (iXmlRetVal < 0)
            {
                String sTempErrorMsg = string.Format("Failed to Parse XML file {0} \n\n", filepath);
                errExceptionMsg = sTempErrorMsg + errExceptionMsg;
            }

            if (htCachedMetaData.ContainsKey("spdirectdip"))
            {
                m_bDDBackup = true;
            }

            // The content size is the file length minus the 4-byte header and the metadata.
            // Example: a 10,000-byte file with 2,000 bytes of metadata holds 7,996 bytes of
            // content.
            long iFileSize = s.Length - 4 - metaDataInBytes.Length;
            Console.WriteLine("File Size = " + iFileSize);

            // Outside DM mode, content at or above m_nLargeFileSizeThresholdVal is copied to the
            // staging directory instead of into memory, unless GetItemType reports 4. fileData is
            // left untouched in that case.
            if (!m_bDMMode && (GetItemType(ref errExceptionMsg, ref htCachedMetaData) != 4)
                && (iFileSize >= m_nLargeFileSizeThresholdVal))
            {
                //Restore the file to a local disk location.
                iRetVal = RestoreToLocalFolder(ref errExceptionMsg, ref m_strStagingDir, ref rsFileName, ref s, iFileSize);
                if (iRetVal == 0)
                {
                    //Log a warning message and override return code.
                    String sTempErrorMsg = string.Format("Restored a LARGE file:\"{0}\" to local folder:\"{1}\". This file will have to be uploaded to sharepoint server manually.", rsFileName, m_strStagingDir);
                    EvEventLogger.Instance.DebugLvl((int)MessageLevel.TRACE, "", sTempErrorMsg);
                    errExceptionMsg = sTempErrorMsg;
                    // Staging sets errExceptionMsg to the warning text and returns 1002, except
                    // for direct-access backups, which keep 0. A staging failure returns -1.
                    if (!m_bDDBackup)
                    {
                        iRetVal = 1002;
                    }
                }
                else
                    return -1;
            }
            else
            {
                //Get the File Contents.
                fileData = new Byte[iFileSize];
                // Content below the threshold is read into fileData in one call, with its length
                // cast to Int32.
                s.Read(fileData, 0, (Int32)iFileSize);
            }

            //Clean caches and close streams.
            intIn = null;
            metaDataInBytes = null;
            s.Close();
            // A non-zero code from GetXmlData takes precedence over the staging code.
            if (iXmlRetVal != 0)
                return iXmlRetVal;

            return iRetVal;
        }
        #endregion

        #region Import  Thread
        /******************************************************************************
        * Function:    ImportThread()
        * Description: Import thread to perform the import operation
        *****************************************************************************/
        private void ImportThread()
        {
            try
            {
                // Runs SPImport synchronously with m_importSettings, which must be assigned before
                // this thread starts. Any exception is logged at CRITICAL and not rethrown, so the
                // caller sees no failure from this method.
                EvEventLogger.Instance.DebugLvl((int)MessageLevel.VERBOSE, "ImportThread", "Invoke import.");
                SPImport import = new SPImport(m_importSettings);
                import.Run();
            }
            catch (Exception exception)
            {
                EvEventLogger.Instance.DebugLvl((int)MessageLevel.CRITICAL, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Error exporting:" + exception.ToString());
            }
        }
        #endregion
        #endregion
    }
}
