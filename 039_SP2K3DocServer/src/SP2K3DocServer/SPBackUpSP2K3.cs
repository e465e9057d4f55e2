/*
 * Backs up a single SharePoint document, or hands off to a specialised routine, for a backup job,
 * returning an XML metadata block, the file contents and a delimited attribute string through ref
 * parameters. BackupItem first checks mode flags held on the object (view, other list, version
 * history, web metadata file, area listing) and calls the matching routine. Otherwise it
 * serialises m_spFile's properties, user fields, property bag, web parts, moderation info and
 * alerts into a FileMetaData element, prefixed by its byte length. Files at or above
 * m_nLargeFileSizeThresholdVal get a stream kept in m_FileInStream and are returned chunk by
 * chunk, while smaller files are returned whole. Large attachments wait in two parallel lists, and
 * GetNextLargeAttachmentFileInfo takes them one at a time; several protected virtual methods
 * return neutral defaults that derived classes can replace.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.IO;
using System.Text;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using ManagedLogging;
using System.Runtime.InteropServices;
using SPDocInterface;

namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup
    {
        /// <summary>
        /// This is virtual function and should be overriden as appropiate in derived class
        /// If the list versions changes must return true else false. By default returns false
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected virtual bool GetListVersioning(SPList list)
        {
            // The base class reports no versioning change; returning true is left to derived
            // classes.
            return false; //nothing to do here
        }

        /// <summary>
        /// This is virtual function and should be overriden as appropiate in derived class
        /// Return if this doc library/list belongs to quick launch bar or not. 
        /// If the list belongs to quick launch, must return true else false. 
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected virtual bool GetQuickLaunchProperty(SPList list)
        {
            // Any exception while reading OnQuickLaunch is swallowed and reported as false, so a
            // list whose property can't be read is treated as not on the quick launch bar.
            try
            {
                return list.OnQuickLaunch? true : false;
            }
            catch
            {
                return false; //nothiug to do here
            }
        }

        /// <summary>
        /// This is virtual function and should be overriden as appropiate in derived class
        /// Must retrieve the valid permission string, if any for the doc/item/list/view 
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="item"></param>
        /// <param name="sPermissionString"></param>
        /// <returns></returns>
        protected virtual int GetPermissions(ref string errExceptionMsg,
                                            SPListItem item,
                                            ref string sPermissionString)
		{
            // Base implementation yields an empty permission string and success code 0; BackupItem
            // appends the string only when it is non-empty, so nothing reaches the metadata from
            // here.
            sPermissionString = "";

			return 0;
		}

        /// <summary>
        /// This is virtual function and should be overriden as appropiate in derived class
        /// Must retrieve the valid permission string, if any for the doc/item/list/view
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="item"></param>
        /// <param name="spFile"></param>
        /// <param name="sPermissionString"></param>
        /// <returns></returns>
        protected virtual int GetPermissions(ref string errExceptionMsg,
                                            SPListItem item,
                                            SPFile spFile,
                                            ref string sPermissionString)
        {
            // Same neutral default as the item overload; this file-level variant is the one
            // BackupItem calls, and its empty result adds no permission elements.
            sPermissionString = "";

            return 0;
        }

        /// <summary>
        /// This is virtual function and should be overriden as appropiate in derived class
        /// Must retrieve the valid permission string, if any for the doc/item/list/view
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="list"></param>
        /// <param name="sPermissionString"></param>
        /// <returns></returns>
        protected virtual int GetPermissions(ref string errExceptionMsg,
                                            SPList list, 
                                            ref string sPermissionString)
        {
            // List-level default: an empty string and 0, leaving any permission XML to derived
            // classes.
            sPermissionString = "";
            
			return 0;
		}

        /// <summary>
        /// Check is we need to backup this property.
        /// We will not backup some properties. 
        /// Also, there is no easy way to determine if the property is read only. 
        /// So we are reading only some limited properties.
        /// </summary>
        /// <param name="sType"></param>
        /// <returns></returns>
        protected bool IsSupportedProppertyType(string sType)
        {
            // Compares the upper-cased type name, so "DateTime" from SPFieldType.ToString()
            // matches "DATETIME"; a null sType throws on ToUpper. Any type not listed here returns
            // false, and BackupItem then drops that field entirely.
            if (sType.ToUpper() == "TEXT")
                return true;
            else if (sType.ToUpper() == "NUMBER")
                return true;
            else if (sType.ToUpper() == "BOOLEAN")
                return true;
            else if (sType.ToUpper() == "DATETIME")
                return true;
            else if (sType.ToUpper() == "FILE")
                return true;
            else if (sType.ToUpper() == "URL")
                return true;
            else if (sType.ToUpper() == "LOOKUP")
                return true;
            else if (sType.ToUpper() == "NOTE")
                return true;
            else if (sType.ToUpper() == "MULTICHOICE")
                return true;
            else if (sType.ToUpper() == "CHOICE")
                return true;
            else if (sType.ToUpper() == "CURRENCY")
                return true;
            else if (sType.ToUpper() == "USER")
                return true;
            else
                return false;
        }

        protected virtual bool IsUnderFormsFolder(SPFile spFile)
        {
            // Only a parent folder named exactly Forms qualifies; CompareTo is a
            // culture-sensitive, case-sensitive comparison, so "forms" is rejected.
            if ((spFile.ParentFolder.Name.CompareTo("Forms")) != 0)
                return false;
            
            Guid guid = Guid.Empty;
            // The folder holding Forms must belong to a document library; otherwise this is an
            // ordinary folder that happens to be named Forms.
            guid = spFile.ParentFolder.ParentFolder.ContainingDocumentLibrary;

            if ((guid.Equals(Guid.Empty)))
                return false;


            // The folder one level higher must belong to no library, which places Forms directly
            // under the library's root folder rather than inside a nested subfolder.
            guid = spFile.ParentFolder.ParentFolder.ParentFolder.ContainingDocumentLibrary;
            if ((!(guid.Equals(Guid.Empty))))
                return false;

            return true;
        }

        public int HasLargeAttachments()
        {
            // Turns the flag into the 1/0 integer the interface returns;
            // GetNextLargeAttachmentFileInfo clears the flag once the queue is empty.
            if (m_bHasLargeAttachments == true)
                return 1;
            return 0;
        }

        public int GetNextLargeAttachmentFileInfo(ref string errExceptionMsg,
                                                    ref string strFileUrl,
                                                    ref byte[] fileSize)
        {
            // Takes entries from the front of two parallel lists, m_alistLargeAttachmentFileUrls
            // and m_alistLargeAttachmentSize, which must stay in step because index 0 of each is
            // read and removed together. Returns 0 with data, 1 when the queue is empty, or -1
            // with the exception text.
            int retVal = 0;
            try
            {
                if (0 != m_alistLargeAttachmentFileUrls.Count)
                {
                    strFileUrl = (string)m_alistLargeAttachmentFileUrls[0];
                    m_alistLargeAttachmentFileUrls.RemoveAt(0);

                    // The size entry is unboxed as a long, so the list must hold boxed Int64
                    // values; anything else throws InvalidCastException and the method returns -1.
                    // The eight bytes follow the machine's byte order, e.g. 1048576 on a
                    // little-endian host gives 00 00 10 00 00 00 00 00.
                    long nFileSizeLongVal = (long)m_alistLargeAttachmentSize[0];
                    byte[] nFsByteArrVal = BitConverter.GetBytes(nFileSizeLongVal);
                    // fileSize is replaced by a new 8-byte array holding a copy, so the caller's
                    // previous buffer is not written into.
                    fileSize = new byte[nFsByteArrVal.Length];
                    nFsByteArrVal.CopyTo(fileSize, 0);
                    m_alistLargeAttachmentSize.RemoveAt(0);
                }
                else
                {
                    // Empty queue: report completion with 1 and drop the flag, so
                    // HasLargeAttachments then returns 0.
                    retVal = 1;
                    m_bHasLargeAttachments = false;
                }
            }
            catch (Exception exc)
            {
                errExceptionMsg = exc.ToString();
                retVal = -1;
            }

            return retVal;
        }

        public int ReadFileDataInChunks(ref string errExceptionMsg,
                                        ref byte[] fileData, 
                                        ref string fileUrl,
                                        bool bFirstTime)
        {
            // Each call returns at most 51200 bytes. With bFirstTime the HTTP GET is issued and
            // its response stream kept in m_FileInStream, and later calls with bFirstTime false
            // continue on that same stream, so reads for one file must not interleave with
            // another's. Returns 0 with data, 1 at end of stream (stream closed, fileData null),
            // -1 on error.
            const int ChunkReadNoOfBytes = 51200;
            int nNoOfBytesRead;
            int nRetVal = 0;
            try
            {
                if (bFirstTime)
                {
                    // fileUrl must be an absolute URI; a relative one makes the Uri constructor
                    // throw and the call returns -1.
                    Uri uri = new Uri(fileUrl);
                    WebRequest webReq = WebRequest.Create(uri);
                    webReq.Method = "GET";
                    // A timeout of -1 means no request timeout, so a slow transfer is never
                    // aborted by the client; the request authenticates with the process's default
                    // credentials.
                    webReq.Timeout = -1;
                    webReq.Credentials = CredentialCache.DefaultCredentials;

                    WebResponse webResp = webReq.GetResponse();
                    // Only the response stream is kept between calls; the response object itself
                    // is not stored.
                    m_FileInStream = webResp.GetResponseStream();
                }

                fileData = new byte[ChunkReadNoOfBytes];

                // Example for a 120000-byte file: calls return 51200, 51200 and then 17600 bytes,
                // and a fourth call reads 0, closes the stream and returns 1. Stream.Read may also
                // return fewer than 51200 bytes before the end, which is handled like a final
                // short chunk.
                nNoOfBytesRead = m_FileInStream.Read(fileData, 0, ChunkReadNoOfBytes);
                if (0 == nNoOfBytesRead)
                {
                    m_FileInStream.Close();
                    fileData = null;
                    nRetVal = 1;
                }
                else if (ChunkReadNoOfBytes == nNoOfBytesRead)
                {
                }
                else if (nNoOfBytesRead < ChunkReadNoOfBytes && nNoOfBytesRead > 0)
                {
                    // Short read: the buffer is trimmed so fileData.Length equals the bytes
                    // actually read, letting the caller write the array as it is.
                    byte[] newFileData = new byte[nNoOfBytesRead];
                    Array.Copy(fileData, newFileData, nNoOfBytesRead);
                    fileData = null;
                    fileData = new byte[nNoOfBytesRead];
                    newFileData.CopyTo(fileData, 0);
                }
                else
                {
                    // Stream.Read does not return negative counts, so this branch only completes
                    // the comparison chain; it closes the stream and reports -1 with a fixed
                    // message.
                    fileData = null;
                    nRetVal = -1;
                    m_FileInStream.Close();
                    errExceptionMsg = "Stream read returned < 0 no of bytes as ret val.";
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a failed request or read, returns -1 with the full
                // exception text in errExceptionMsg.
                errExceptionMsg = exc.ToString();
                nRetVal = -1;
            }

            return nRetVal;
        }

        /// <summary>
        /// virtual to be overrridden
        /// </summary>
        /// <param name="xmlDataString"></param>
        /// <param name="spLI"></param>
        protected virtual void BackupAudienceList(ref StringBuilder xmlDataString,
                                                ref SPListItem spLI)
        {
            // Base version writes nothing; BackupItem calls it for each document item, so a
            // derived class can append audience XML to the same builder.
            return;
        }

        protected void BackupListItemModerationInfo(ref StringBuilder xmlDataString,
                                                    ref SPListItem spLI)
        {
            SPModerationInformation info = spLI.ModerationInformation;
            // Items without moderation data are skipped, so no ModerationInfo elements appear in
            // the metadata.
            if (null == info)
                return;

            // The comment is HTML-encoded because it is free text placed inside an XML element;
            // the status is an enum name and is written unencoded.
            string str = info.Comment;
            if(null != str)
            xmlDataString.AppendFormat("<ModerationInfo_Comment>{0}</ModerationInfo_Comment>",
                                        SPEncode.HtmlEncode(str));


            str = info.Status.ToString();
            if (null != str)
                xmlDataString.AppendFormat("<ModerationInfo_Status>{0}</ModerationInfo_Status>",
                                            str);
        }

        /// <summary>
        /// must be overriden at the lower level
        /// </summary>
        /// <param name="listItem"></param>
        /// <returns></returns>
        protected virtual bool IsListItemHasUniqueRoleAssignments(SPListItem listItem)
        {
            // Base answer is false, so on SharePoint version 3 BackupItem writes False in
            // HasUniqueRoleAssignments unless a derived class overrides this.
            return false;
        }

        public int BackupItem(ref string errExceptionMsg,
                              ref string itemAttributes,
                              ref byte[] fileMetaData,
                              ref byte[] fileData,
                              ref string sUserSID)
        {
            // Returns 0 when fileData holds the whole file, 1 when it holds only the first chunk
            // of a large file with the rest still to be read through m_FileInStream, and -1 on
            // error with errExceptionMsg set. The mode flags below are tested in a fixed order,
            // and the first one that is set decides the whole call.
            int retVal = 0;
            int ret;

            try
            {
                //backup for views is handled here
                if (m_bIsView)
                {
                    // Views take a separate path; the flag is reset on both success and failure,
                    // so the next call is not routed here again.
                    if (BackupView(ref errExceptionMsg, 
                        ref itemAttributes, 
                        ref fileMetaData, 
                        ref fileData) != 0)
                    {
                        m_bIsView = false;
                        return -1;
                    }
                    m_bIsView = false;
                    return 0;
                }

                if (m_bIsOtherList)//handled else where new method to handle these items
                {
                    // Unlike the other mode flags, m_bIsOtherList is not reset here, so each call
                    // keeps going to BackupOtherListItem for as long as it stays set.
                    if (BackupOtherListItem(ref errExceptionMsg,
                                            ref itemAttributes,
                                            ref fileMetaData,
                                            ref fileData) != 0)
                    {
                        return -1;
                    }
                    return 0;
                }

                //backup documents from version history
                if (m_bIsDocFromVersionHistory)
                {
                    // BackupVersion may return 1 for a chunked version, which is passed through;
                    // any other non-error result becomes 0. The flag is cleared either way.
                    ret = BackupVersion(ref errExceptionMsg,
                                        ref itemAttributes,
                                        ref fileMetaData,
                                        ref fileData,
                                        ref sUserSID);
                    if (-1 == ret)
                    {
                        m_bIsDocFromVersionHistory = false;
                        return -1;
                    }
                    m_bIsDocFromVersionHistory = false;
                    return 1 == ret ? 1 : 0;
                }

                //backup for view XML file in web meta data files folder (under xml folder in disk)
                if (m_bIsWebMetaDataFilesFolder)
                {
                    // Web metadata files are backed up by their own routine, and the flag is
                    // cleared whatever the outcome.
                    if(BackupWebMetaDataFile(ref errExceptionMsg,
                                            ref itemAttributes,
                                            ref fileMetaData,
                                            ref fileData) != 0)
                    {
                        m_bIsWebMetaDataFilesFolder = false;
                        return -1;
                    }
                    m_bIsWebMetaDataFilesFolder = false;
                    return 0;
                }

                //backup for view XML file in area listing files folder (under listings folder in disk)
                if (m_bIAreaListingFilesFolder)
                {
                    // Same one-shot handling for area listing files.
                    if(BackupAreaListing(ref errExceptionMsg,
                                        ref itemAttributes,
                                        ref fileMetaData,
                                        ref fileData) != 0)
                    {
                        m_bIAreaListingFilesFolder = false;
                        return - 1;
                    }
                    m_bIAreaListingFilesFolder = false;
                    return 0;
                }

                //otherwise, fill in standard document metadata
                //first, get author and modifying user info
                //this first attempt gets the login name, and if no user info, it gets the
                //raw item with the ID of the user
                string sAuthor = "NOT_AVAILABLE", sModifiedBy = "NOT_AVAILABLE";

                // Prefers the SPUser login name; when Author is null the raw Author field is
                // parsed instead. Its value has the form id;#name, e.g. "12;#Some User": IndexOf
                // gives 2, Substring(0,2) is "12", and user 12 is looked up in AllUsers. A value
                // without ';', a non-numeric id or an unknown user throws, and the name falls back
                // to NOT_AVAILABLE.
                try
                {
                    if (m_spFile.Author != null)
                        sAuthor = m_spFile.Author.LoginName;
                    else
                    {
                        sAuthor = m_spFile.Item["Author"].ToString();
                        int idx = sAuthor.IndexOf(';');
                        int id = Int32.Parse(sAuthor.Substring(0, idx));
                        Microsoft.SharePoint.SPUser spSPUser = m_spFile.ParentFolder.ParentWeb.AllUsers.GetByID(id);
                        sAuthor = spSPUser.LoginName;
                    }
                }

                catch (Exception)
                {
                    sAuthor = "NOT_AVAILABLE";
                }

                // Same parse on the Editor field for the last modifier, with the same
                // NOT_AVAILABLE fallback.
                try
                {
                    if (m_spFile.ModifiedBy != null)
                        sModifiedBy = m_spFile.ModifiedBy.LoginName;
                    else
                    {
                        sModifiedBy = m_spFile.Item["Editor"].ToString();
                        int idx = sModifiedBy.IndexOf(';');
                        int id = Int32.Parse(sModifiedBy.Substring(0, idx));
                       SPUser spSPUser = 
                            m_spFile.ParentFolder.ParentWeb.AllUsers.GetByID(id);
                        sModifiedBy = spSPUser.LoginName;
                    }
                }
                catch (Exception)
                {
                    sModifiedBy = "NOT_AVAILABLE";
                }

                // All metadata collects in this one builder and is only turned into bytes after
                // the closing FileMetaData tag is appended.
                StringBuilder xmlDataString = new StringBuilder();
                // Of the values in this block, only the two user names go through HtmlEncode; the
                // rest are inserted as SharePoint returns them.
                string xmlTemp = "<FileMetaData>"
                                 + "<Name>" + m_spFile.Name + "</Name>"
                                 + "<Author>" + SPEncode.HtmlEncode(sAuthor) + "</Author>"
                                 + "<ModifiedBy>" + SPEncode.HtmlEncode(sModifiedBy) + "</ModifiedBy>"
                                 + "<Size>" + m_spFile.TotalLength.ToString() + "</Size>"
                                 + "<Url>" + m_spFile.Url + "</Url>"
                                 + "<ServerRelativeUrl>" + m_spFile.ServerRelativeUrl + "</ServerRelativeUrl>"
                                 + "<Version>" + GetVersionString(m_spFile) + "</Version>"
                                 + "<TimeCreated>" + m_spFile.TimeCreated.ToString() + "</TimeCreated>"
                                 + "<TimeLastModified>" + m_spFile.TimeLastModified.ToString()
                                 + "</TimeLastModified>"
                                 + "<CheckOutStatus>" + m_spFile.CheckOutStatus
                                 + "</CheckOutStatus>"
                                 + "<UserEmail>" + m_spDocUser.Email.ToString() + "</UserEmail>";
                xmlDataString.Append(xmlTemp);
                xmlTemp = "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
                xmlDataString.Append(xmlTemp);

                string permstr = "";
                // The unique-role-assignment element is written only when GetSPVersion reports 3.
                if(GetSPVersion() == 3)
                {
                    xmlTemp = "<HasUniqueRoleAssignments>" +
                        IsListItemHasUniqueRoleAssignments(m_spFile.Item).ToString() +
                            "</HasUniqueRoleAssignments>";
                    xmlDataString.Append(xmlTemp);
                }

                //try to get proper permissions here
                this.GetPermissions(ref errExceptionMsg, m_spFile.Item, m_spFile, ref permstr);
                // The return code of GetPermissions is ignored; only a non-empty permission
                // string, which must already be well-formed XML, is appended.
                if (permstr.Length != 0)
                    xmlDataString.Append(permstr);

                // Reading CheckInComment can throw; the comment is then simply left out.
                try
                {
                    string checkInComment = m_spFile.CheckInComment;
                    if (checkInComment != null)
                    {
                        xmlDataString.AppendFormat("<CheckinComment>{0}</CheckinComment>",
                            SPEncode.HtmlEncode(checkInComment));
                    }
                }
                catch (Exception)
                {
                }

                // Maps the numeric list type to the ParentListType label. Most library types also
                // turn on the ParentFolderName and template URL output; HOMEPAGE_LIBRARY and LIST
                // get a label only, LIST using m_currentOtherListTypeName, and an unmatched type
                // keeps the Document Library label with no extra properties.
                bool bNeedTheseAdditionalProperties = false;
                string sParentListType = "Document Library";
                switch (m_currentListType)
                {
                    case (int)GenericListTypes.DOC_LIBRARY:
                        sParentListType = "Document Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.WIKIPAGELIB:
                        sParentListType = "Wiki Page Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.TRANSLATION_MANAGEMENT_LIBRARY:
                        sParentListType = "Translation Management Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.SLIDE_LIBRARY:
                        sParentListType = "Slide Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.PAGES_LIBRARY:
                        sParentListType = "Pages Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.REPORT_LIBRARY:
                        sParentListType = "Report Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.DATACONNECTION_LIBRARY:
                        sParentListType = "Data Connection Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.PICTURE_LIBRARY:
                        sParentListType = "Picture Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.XMLFORM:
                        sParentListType = "XmlForm Library";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.HOMEPAGE_LIBRARY:
                        sParentListType = "HomePageLibrary";
                        break;
                    case (int)GenericListTypes.KNOWLEDGE_BASE:
                        sParentListType = "KnowledgeBase";
                        bNeedTheseAdditionalProperties = true;
                        break;
                    case (int)GenericListTypes.LIST:
                        sParentListType = m_currentOtherListTypeName;
                        break;
                    default:
                        break;
                }
                xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", sParentListType);

                try
                {
                    // Any exception in this block, such as a failed list lookup or cast, drops
                    // only the rest of this block; the remaining metadata is still built.
                    if (bNeedTheseAdditionalProperties)
                    {
                        xmlDataString.AppendFormat("<ParentFolderName>{0}</ParentFolderName>", 
                            m_spFile.ParentFolder.Name);
                        if (m_spFile.ParentFolder.Name == "Forms")
                        {
                            // For a file in a Forms folder, the owning library's document template
                            // URL is recorded, or NONE when it has none. The cast to
                            // SPDocumentLibrary throws for a list that is not a library, and the
                            // element is skipped.
                            Guid containingDocLib = m_spFile.ParentFolder.ContainingDocumentLibrary;
                            SPDocumentLibrary docLib = (SPDocumentLibrary)m_spFile.ParentFolder.ParentWeb.Lists.GetList(containingDocLib, false);
                            string sTemplateUrl;
                            if (docLib.DocumentTemplateUrl == null)
                                sTemplateUrl = "NONE";
                            else
                                sTemplateUrl = docLib.DocumentTemplateUrl;
                            xmlDataString.AppendFormat("<ListDocumentTemplateUrl>{0}</ListDocumentTemplateUrl>", 
                                SPEncode.HtmlEncode(sTemplateUrl));
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Each named property is read on its own: a missing key or null value makes
                // ToString throw, the catch swallows it, and only that element is left out. The
                // key name becomes the XML tag name, and the value is HTML-encoded.
                IDictionary props = m_spFile.Properties;
                string key = "vti_title";
                string tempstr;

                try
                {
                    tempstr = props[key].ToString();
                    if (tempstr != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                            SPEncode.HtmlEncode(tempstr), key);
                    }
                }
                catch (Exception)
                {
                }

                // SPSDescription, Owner and Status follow the same pattern as vti_title, each in
                // its own try.
                key = "SPSDescription";
                try
                {
                    tempstr = props[key].ToString();
                    if (tempstr != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                            SPEncode.HtmlEncode(tempstr), key);
                    }
                }
                catch (Exception)
                {
                }

                key = "Owner";
                try
                {
                    tempstr = props[key].ToString();
                    if (tempstr != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                            SPEncode.HtmlEncode(tempstr), key);
                    }
                }
                catch (Exception)
                {
                }

                key = "Status";
                try
                {
                    tempstr = props[key].ToString();
                    if (tempstr != null)
                    {
                        xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                            SPEncode.HtmlEncode(tempstr), key);
                    }
                }
                catch (Exception)
                {
                }

                //read vti_imgdate field value
                if (m_currentListType == (int)GenericListTypes.PICTURE_LIBRARY)
                {
                    // For picture libraries the image date text is parsed with the server culture
                    // and converted to UTC with the server's local time zone, then written in the
                    // default DateTime format; unparsable text drops the element.
                    key = "vti_imgdate";
                    try
                    {
                        tempstr = props[key].ToString();
                        if (tempstr != null)
                        {
                            DateTime tempdate = Convert.ToDateTime(tempstr);
                            tempstr = tempdate.ToUniversalTime().ToString();
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>",
                                                        key,
                                                        SPEncode.HtmlEncode(tempstr),
                                                        key);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Keywords and description are copied as text, encoded like the other
                    // properties.
                    key = "vti_keywords";
                    try
                    {
                        tempstr = props[key].ToString();
                        if (tempstr != null)
                        {
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                                SPEncode.HtmlEncode(tempstr), key);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    key = "vti_description";
                    try
                    {
                        tempstr = props[key].ToString();
                        if (tempstr != null)
                        {
                            xmlDataString.AppendFormat("<{0}>{1}</{2}>", key,
                                SPEncode.HtmlEncode(tempstr), key);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // A fixed type marker for items that reach this standard document path.
                xmlDataString.Append("<FileType>Document</FileType>");

                //process the item of the document
                SPListItem spLI = m_spFile.Item;
                // Field output depends on the list item; a file with no item gets no Field,
                // TotalFields, web part, moderation or audience elements.
                if (null != spLI)
                {
                    // iUsercolcount counts only the fields actually written, so the numbers stay
                    // contiguous. Example: fields A (Text), B (read-only), C (unsupported type)
                    // and D (Number) produce Field_0 for A and Field_1 for D, and TotalFields is
                    // 2.
                    int iUsercolcount = 0;
                    for (int i = 0; i < spLI.Fields.Count; i++)
                    {
                        string xmlData = "";
                        SPField spF = spLI.Fields[i];
                        if (spF.ReadOnlyField)
                        {
                            continue; /* Formula type Fields are read only, they are not editable.
                            Hence they can't be restored to target and are skipped */
                        }
                        string field_title = spF.Title;
                        if (null == field_title)
                            continue;
                        string field_internalname = spF.InternalName;
                        if (null == field_internalname)
                            continue;

                        // The hidden MetaInfo field holds the document's property bag; rather than
                        // being written as one field, its entries are expanded into separate
                        // Field_n groups.
                        if (field_title.ToUpper() == "PROPERTY BAG" &&
                            field_internalname.ToUpper() == "METAINFO")
                        {
                            /*'PropertyBag' this is hidden field, see how we get the actual
                             display name lower in the code */
                            string metainfoStr = null;
                            // The value is read by internal name and, if that throws, by title;
                            // Convert.ToString turns a null value into an empty string, which the
                            // next check skips.
                            try
                            {
                                metainfoStr = Convert.ToString(spLI[spF.InternalName]);
                            }
                            catch
                            {
                                metainfoStr = Convert.ToString(spLI[spF.Title]);
                            }

                            if (metainfoStr.Length == 0)
                                continue;

                            ArrayList metaList = new ArrayList(50);
                            // If the property bag can't be parsed, the whole bag is skipped
                            // without ending the backup.
                            if (ParsePropertyBagProperties(ref errExceptionMsg, metainfoStr, metaList) != 0)
                                continue;
                            for (int iterm = 0; iterm < metaList.Count; iterm++)
                            {
                                // Entries are dropped when read-only, when named WikiField (that
                                // column is written by the normal branch below), or when a field
                                // with the same name already exists on the item.
                                if (((SPDocInterface.PropertyInformation)metaList[iterm]).IsReadonly)
                                    continue;
                                if (((SPDocInterface.PropertyInformation)metaList[iterm]).Name == "WikiField")
                                    continue;
                                // The field indexer throws for an unknown name; if it succeeds,
                                // the property is already a real column and would be written
                                // twice, so the loop moves on. Only names with no matching field
                                // reach the catch and fall through to be written.
                                try
                                {
                                    string title = spLI.Fields[((SPDocInterface.PropertyInformation)metaList[iterm]).Name].Title;
                                    continue; // it means that the field exists. It is not readonly and shouldn't be imported again
                                }
                                catch
                                {
                                }
                                // Property bag entries carry an FPRPC_Type element instead of Type
                                // and have no InternalName or Description, so they have a
                                // different element set from real columns.
                                xmlData = string.Format("<Field_{0}_Title>{1}</Field_{0}_Title>",
                                        iUsercolcount, 
                                        SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)metaList[iterm]).Name));

                                xmlData += string.Format("<Field_{0}_FPRPC_Type>{1}</Field_{0}_FPRPC_Type>",
                                                        iUsercolcount,
                                                        SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)metaList[iterm]).Type));
                                // An entry with a null value is discarded after its title and type
                                // were built; the counter is not advanced, so the next entry
                                // reuses the number.
                                if (((SPDocInterface.PropertyInformation)metaList[iterm]).Value == null)
                                    continue;
                                xmlData += string.Format("<Field_{0}_Value>{1}</Field_{0}_Value>",
                                    iUsercolcount,
                                    SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)metaList[iterm]).Value));
                                iUsercolcount++;
                                xmlDataString.Append(xmlData);
                            }
                        }
                        else
                        {
                            // The WikiField column is written under the title WikiField whatever
                            // its display title is.
                            if (field_internalname == "WikiField") field_title = "WikiField";
                            // The format puts iUsercolcount in both the opening and closing tag
                            // ({0} and {2}), e.g. <Field_3_Title>...</Field_3_Title>.
                            xmlData = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>",
                                iUsercolcount,
                                SPEncode.HtmlEncode(field_title), iUsercolcount);
                            xmlData += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>",
                                iUsercolcount,
                                SPEncode.HtmlEncode(field_internalname), iUsercolcount);

                            //Get field description
                            string fieldDescription = spF.Description;
                            // The description is optional and added only when non-null.
                            if (null != fieldDescription)
                            {
                                xmlData += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>",
                                    iUsercolcount,
                                    SPEncode.HtmlEncode(fieldDescription), iUsercolcount);
                            }

                            string fieldType = spF.Type.ToString();
                            // An unsupported type abandons the partly built xmlData, so the title,
                            // name and description of that field are never written and the counter
                            // stays put.
                            if (!IsSupportedProppertyType(fieldType))
                            {
                                continue;
                            }
                            xmlData += string.Format("<Field_{0}_Type>{1}</Field_{2}_Type>", 
                                                        iUsercolcount,
                                                        fieldType,
                                                        iUsercolcount);
                            
                            try
                            {
                                // Fields whose value is null, or whose lookup by internal name
                                // throws, are skipped the same way.
                                if (null == spLI[spF.InternalName])
                                    continue;
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            if (fieldType.ToUpper() == "DATETIME")
                            {
                                // Date values are parsed from their string form with the server
                                // culture, then converted from the web's regional time zone to
                                // UTC, unlike vti_imgdate above, which uses the server's local
                                // zone. A parse failure here is not caught locally and ends the
                                // whole call in the outer catch with -1.
                                DateTime dTime = Convert.ToDateTime(spLI[spF.InternalName].ToString());
                                dTime = spLI.ParentList.ParentWeb.RegionalSettings.TimeZone.LocalTimeToUTC(dTime);
                                xmlData += string.Format("<Field_{0}_Value>{1}</Field_{2}_Value>",
                                    iUsercolcount,
                                    SPEncode.HtmlEncode(dTime.ToString()), iUsercolcount);
                            }
                            else
                                xmlData += string.Format("<Field_{0}_Value>{1}</Field_{2}_Value>",
                                    iUsercolcount,
                                    SPEncode.HtmlEncode(spLI[spF.InternalName].ToString()), iUsercolcount);
                            iUsercolcount++;
                            xmlDataString.Append(xmlData);
                        }
                    }
                    // TotalFields tells the reader how many Field_n groups to expect, numbered 0
                    // to TotalFields-1.
                    xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", iUsercolcount.ToString());

                    //SP: If this is a Document Library or a Home Page Library, gets the web part on aspx pages
                    if (m_currentListType == (int)GenericListTypes.DOC_LIBRARY ||
                        m_currentListType == (int)GenericListTypes.HOMEPAGE_LIBRARY)
                    {
                        //determine if this is a page
                        string strFileName = m_spFile.Name;
                        // The extension is taken after the last dot, e.g. "default.aspx":
                        // LastIndexOf gives 7, extDot becomes 8 and Substring yields "aspx";
                        // ToLower makes the compare case-insensitive. Names without a dot are not
                        // treated as pages.
                        int extDot = strFileName.LastIndexOf(".");
                        if (extDot > -1)
                        {
                            // Errors anywhere in page processing are swallowed, so the page is
                            // still backed up, only without web part elements.
                            try
                            {
                                extDot++;
                                string strFileNameExtension = strFileName.Substring(extDot);

                                if (strFileNameExtension.ToLower() == "aspx")
                                {
                                    SPWeb parentWeb = m_spFile.ParentFolder.ParentWeb;
                                    string strWebPartPage = m_spFile.Url;
                                    // Web parts come from the page's shared storage scope; a
                                    // failure is logged twice at debug level 1, once as full text
                                    // and once as the message only.
                                    SPWebPartCollection webparts = null;
                                    try
                                    {
                                        //added for SSS.Net framework4.0 port
                                        webparts = parentWeb.GetWebPartCollection(strWebPartPage, Microsoft.SharePoint.WebPartPages.Storage.Shared);
                                    }
                                    catch (Exception webPartExc)
                                    {
                                        ManagedLogging.EvEventLogger.Instance.DebugLvl(1,
                                            ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), webPartExc.ToString(), new object[0]);
                                        string strWebPartException = webPartExc.Message;
                                        ManagedLogging.EvEventLogger.Instance.DebugLvl(1,
                                            ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), strWebPartException, new object[0]);
                                    }
                                    string strWebPartStorageKey = webparts.Storage.ToString();

                                    // The absolute page URL is the web URL, a slash and the file
                                    // URL, e.g. a web at <web url> and file Pages/home.aspx give
                                    // <web url>/Pages/home.aspx.
                                    string webPartSiteCollectionUrl = string.Concat(parentWeb.Url,
                                                                            "/",
                                                                            strWebPartPage);
                                    System.Web.Configuration.AuthenticationMode authentcationmode = System.Web.Configuration.AuthenticationMode.None;
                                    bool bisSPDirectDip = false;
                                    bool bisLegacy = false;
                                    bool bIgnoreCredentials = false;
                                    // If the authentication settings can't be read, the failure is
                                    // logged at level 3 and the defaults (AuthenticationMode.None,
                                    // all flags false) are used.
                                    if (!GetAuthenticationMode(ref authentcationmode, ref bIgnoreCredentials,
                                                                    ref bisSPDirectDip, ref bisLegacy, ref errExceptionMsg))
                                    {
                                        ManagedLogging.EvEventLogger.Instance.Debug(3,
                                            ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", new object[1] { errExceptionMsg });
                                    }

                                    long webPartIndex = 0;
                                    FPSEHandler.FPSEPublish objFPSE = new FPSEHandler.FPSEPublish();
                                    objFPSE.Initialize(m_iAppTypeId,
                                                       m_sAppName,
                                                       m_sInstance,
                                                       m_sBaseDirectory,
                                                       m_nJobId,
                                                       m_iDebugLevel,
                                                       m_sUserName,
                                                       m_sPassword,
                                                       Convert.ToInt32(authentcationmode),
                                                       bIgnoreCredentials,
                                                       bisSPDirectDip,
                                                       bisLegacy);

                                    // Each web part's storage key identifies it to GetWebPart,
                                    // which returns its XML; that XML is HTML-encoded inside
                                    // WebPart_n_DATA and paired with WebPart_n_GUID, n counting
                                    // from 0.
                                    foreach (Microsoft.SharePoint.WebPartPages.WebPart webPart in webparts)
                                    {
                                        Guid webPartStorageKey = webPart.StorageKey;
                                        string strWebPartKey = webPartStorageKey.ToString();
                                        string strWebPartXml = "";
                                        strWebPartXml = GetWebPart(strWebPartKey,
                                                                    webPartSiteCollectionUrl,
                                                                    parentWeb);
                                        string webPartKeyStr = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>",
                                                                        webPartIndex,
                                                                        strWebPartKey,
                                                                        webPartIndex);
                                        string webPartXmlStr = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>",
                                                                        webPartIndex,
                                                                        SPEncode.HtmlEncode(strWebPartXml),
                                                                        webPartIndex);
                                        xmlDataString.Append(webPartKeyStr);
                                        xmlDataString.Append(webPartXmlStr);

                                        webPartIndex++;
                                    }

                                    // TotalWebParts gives the number of GUID/DATA pairs; a page
                                    // with no web parts writes 0.
                                    xmlDataString.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", webPartIndex);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    } /* WebPart Documents*/

                    // Moderation and audience data go after the fields and web parts, inside the
                    // same FileMetaData element.
                    BackupListItemModerationInfo(ref xmlDataString, ref spLI);

                    BackupAudienceList(ref xmlDataString, ref spLI);

                }

                // Alerts are collected only outside DM mode and only for document and picture
                // libraries; 1001 is passed to GetAlerts unchanged, and a failure there just
                // leaves the alerts out.
                if (!m_bIsDM)
                {
                    if (m_currentListType == (int)GenericListTypes.DOC_LIBRARY ||
                        m_currentListType == (int)GenericListTypes.PICTURE_LIBRARY)
                    {
                        string alertData = "";
                        try
                        {
                            GetAlerts(ref errExceptionMsg,
                                        ref alertData,
                                        m_spFile.Item.ParentList,
                                        m_currentListType,
                                        1001);
                            xmlDataString = xmlDataString.Append(alertData);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                //set spdirectdip flag
                if (UseSPDirectDip)
                {
                    // The element is added only when the flag is set; its absence means false.
                    xmlDataString.Append("<spdirectdip>1</spdirectdip>");
                }
                xmlDataString.Append("</FileMetaData>");

                // The metadata is sent as UTF-16 bytes (GetBytes adds no byte order mark) behind a
                // 4-byte length prefix in machine byte order. Example: 100 characters of XML give
                // 200 bytes, so fileMetaData is 204 bytes and its first four bytes hold 200.
                UnicodeEncoding ue = new UnicodeEncoding();

                byte[] value = ue.GetBytes(xmlDataString.ToString());
                UInt32 len = (UInt32)value.Length;
                byte[] lenArr = BitConverter.GetBytes(len);

                fileMetaData = new byte[lenArr.Length + value.Length];

                lenArr.CopyTo(fileMetaData, 0);
                value.CopyTo(fileMetaData, lenArr.Length);

                //spme:note: in case of DM, we will hit only this single get filedata API in SP2K3
                //backup for big files
                if (!m_bIsDM && m_spFile.Length >= m_nLargeFileSizeThresholdVal)
                {
                    // Outside DM mode, files at or above m_nLargeFileSizeThresholdVal are not
                    // loaded whole: FPSEPublish opens the file over HTTP by its absolute URL,
                    // keeps the stream in m_FileInStream through the ref argument and returns only
                    // the first chunk in fileData. Later chunks can then be read from that stream
                    // with ReadFileDataInChunks and bFirstTime false.
                    string fileUrl = string.Concat(m_spFile.ParentFolder.ParentWeb.Url,
                                                    "/",
                                                    m_spFile.Url);
                    System.Web.Configuration.AuthenticationMode authentcationmode = System.Web.Configuration.AuthenticationMode.None;
                    bool bisSPDirectDip = false;
                    bool bisLegacy = false;
                    bool bIgnoreCredentials = false;
                    if (!GetAuthenticationMode(ref authentcationmode, ref bIgnoreCredentials,
                                                    ref bisSPDirectDip, ref bisLegacy, ref errExceptionMsg))
                    {
                        ManagedLogging.EvEventLogger.Instance.Debug(3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", new object[1] { errExceptionMsg });
                    }

                    // FPSEPublish gets the job's application, instance, directory, job id, debug
                    // level, account and the authentication settings just read.
                    FPSEHandler.FPSEPublish objFPSE = new FPSEHandler.FPSEPublish();
                    objFPSE.Initialize(m_iAppTypeId,
                                       m_sAppName,
                                       m_sInstance,
                                       m_sBaseDirectory,
                                       m_nJobId,
                                       m_iDebugLevel,
                                       m_sUserName,
                                       m_sPassword,
                                       Convert.ToInt32(authentcationmode),
                                       bIgnoreCredentials,
                                       bisSPDirectDip,
                                       bisLegacy);

                    ret = objFPSE.ReadFileDataInChunks(ref errExceptionMsg,
                                                        ref fileData,
                                                        ref fileUrl,
                                                        true, //first time
                                                        ref m_FileInStream);
                    // -1 is passed straight up; 1 here means no data could be read for the first
                    // chunk, which is also reported as -1 with the file URL in the message.
                    if (-1 == ret)
                    {
                        return -1;
                    }
                    else if (1 == ret)
                    {
                        errExceptionMsg = "Error reading file. Could not read data for file....[" +
                            m_spFile.Url + "]";
                        retVal = 0;
                        return -1;
                    }

                    // Signals the caller that fileData holds only the first chunk.
                    retVal = 1;
                }
                else
                {
                    // Smaller files, and every file in DM mode, are returned whole in one array.
                    fileData = new byte[m_spFile.OpenBinary().Length];
                    m_spFile.OpenBinary().CopyTo(fileData, 0);
                }

                // A one-character separator is built from the single byte 0x12 through ASCII
                // decoding; it splits the fields of itemAttributes.
                byte[] test = new byte[1] { 0x12 };
                Encoding enc = System.Text.Encoding.ASCII;
                char[] charArr = new char[enc.GetCharCount(test, 0, test.Length)];
                enc.GetChars(test, 0, test.Length, charArr, 0);
                string sAttributeSeparator = new string(charArr);

                bool bIsList = false;
                // bIsList is set only when the parent list has versioning enabled; any failure
                // reading that, such as a file with no item, counts as off.
                try
                {
                    if (m_spFile.Item.ParentList.EnableVersioning)
                    {
                        bIsList = true;
                    }
                }
                catch (Exception)
                {
                    //nothing to do here
                }

                // itemAttributes is the version string, author, file name and total length, joined
                // by the separator. Without versioning, a '!' is placed directly after the version
                // string, before the first separator.
                if (bIsList)
                {
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                                                   GetVersionString(m_spFile),
                                                   sAttributeSeparator,
                                                   sAuthor,
                                                   sAttributeSeparator,
                                                   m_spFile.Name,
                                                   sAttributeSeparator,
                                                   m_spFile.TotalLength.ToString());
                }
                else
                {
                    itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                                                   GetVersionString(m_spFile),
                                                   sAttributeSeparator,
                                                   sAuthor,
                                                   sAttributeSeparator,
                                                   m_spFile.Name,
                                                   sAttributeSeparator,
                                                   m_spFile.TotalLength.ToString());
                }

                try
                {
                    // sUserSID is left as passed in when the author or its SID can't be read.
                    sUserSID = m_spFile.Author.Sid;
                }
                catch (Exception)
                {
                    //nothing to do here
                }

                test = null;
                charArr = null;
                sAttributeSeparator = null;
                value = null;
                lenArr = default(byte[]);
                xmlDataString = null;
            }

            

            catch (Exception exc)
            {
                // Any uncaught failure is written to the console and returned as -1 with the
                // exception text; the ref outputs may be partly filled by then.
                Console.WriteLine(exc.ToString());
                errExceptionMsg = exc.ToString();
                return -1;
            }

            // retVal becomes 1 only on the large-file path, so callers see 1 for a chunked result
            // and 0 for a whole-file result.
            return 1 == retVal ? 1 : 0;
        }
    }
}
