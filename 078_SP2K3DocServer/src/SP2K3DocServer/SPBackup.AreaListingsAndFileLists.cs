/*
 * Exports SharePoint content for a backup job in two ways: it builds length-prefixed XML records
 * for a single area listing, and it writes per-folder lists of item or file names to a numbered
 * file in the agent directory. Initialize must run first, because it stores the job settings,
 * resets the file sequence counter and builds the separator placed between a file name and its
 * version. GetFileList is the entry point for listings. It reuses or reopens the cached site and
 * web, then tries views, web-level files and area listings in turn, and otherwise hands the path
 * to GetFilesInList for ordinary lists or to GetFilesInDocLibrary for document libraries. In
 * migration mode the document library walk asks the migration handler and the rules engine which
 * files and versions to list. Several virtual property hooks are empty here and can be overridden.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using taxonomy = Microsoft.SharePoint.Taxonomy;

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Xml.Xsl;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reflection;
using SPDocInterface;
using CVAreaEncoding;
using CVManagedUtils;
using ManagedLogging;
using ReporterSourceInteg;
using SP2K3DocServer.DataMigration;
using Rules;

namespace SP2K3DocServer
{
    //////////////////////////////////////////////////////////
    //
    // SPBACKUP
    //

    /// <summary>
    /// Handles the export of data from SharePoint into files.
    /// </summary>
    public partial class SPBackup : ISPBackup, IDisposable
    {
        /// <summary>
        /// Serialises the area listing whose GUID string is in m_idAreaListing. It returns 0 on
        /// success and -1 on failure. On success, fileMetaData and fileData each hold a four-byte
        /// length prefix followed by UTF-16 XML, and itemAttributes holds a separator-delimited
        /// summary. errExceptionMsg is set only when the listing lookup or serialisation fails.
        /// </summary>
        private Int32 BackupAreaListing(ref string errExceptionMsg,
                                    ref string itemAttributes,
                                    ref byte[] fileMetaData,
                                    ref byte[] fileData)
        {
            // author is never reassigned below, so every record carries this placeholder in both
            // the Author element and itemAttributes.
            string author = "NOT_AVAILABLE";
            string modifiedBy = "NOT_AVAILABLE";

            //*** Check if Area Listing GUID was specified
            if (m_idAreaListing.Length == 0)
            {
                // An empty identifier fails without setting errExceptionMsg, so callers see -1
                // with whatever message they passed in.
                return -1;
            }

            // This runs outside the try block. A malformed GUID string throws a FormatException
            // out of this method instead of returning -1.
            Guid areaListingGUID = new Guid(m_idAreaListing);
            // A null result means the lookup failed, and the area helper's LastError text is
            // handed back as the error message.
            AreaListingData alData = CVArea.Instance.GetAreaListingData(areaListingGUID);
            if (alData == null)
            {
                errExceptionMsg = CVArea.Instance.LastError;
                return -1;
            }

            // An empty LastModifiedBy keeps the placeholder, so the ModifiedBy element is never
            // empty.
            if (alData.LastModifiedBy.Length != 0)
                modifiedBy = alData.LastModifiedBy;

            StringBuilder sbFileMetaData;
            StringBuilder sbFileData;
            string xmlDataString;

            try
            {

                //***************************************************
                //***** Construct Meta Data and Extended Data    ****
                //***************************************************
                sbFileMetaData = new StringBuilder();
                // The metadata and data XML are built in separate builders because each becomes
                // its own length-prefixed byte array.
                sbFileData = new StringBuilder();

                //*** File Information ***
                xmlDataString = "<FileMetaData><Name>" + SPEncode.HtmlEncode(alData.Title) + "</Name><Author>"
                                         + SPEncode.HtmlEncode(author)
                                         + "</Author><ModifiedBy>"
                                         + SPEncode.HtmlEncode(modifiedBy)
                                         + "</ModifiedBy><Size>NOT_AVAILABLE</Size><Url>"
                                         + SPEncode.HtmlEncode(alData.url) + "</Url><ServerRelativeUrl>"
                                         + "NOT_AVAILABLE</ServerRelativeUrl><Version>"
                                         + "NOT_AVAILABLE" + "</Version><TimeCreated>"
                                         + alData.CreationDate.ToUniversalTime().ToString()
                                         + "</TimeCreated><TimeLastModified>"
                                         + alData.LastModified.ToUniversalTime().ToString()
                                         + "</TimeLastModified><UserEmail>"
                                         + SPEncode.HtmlEncode(alData.PersonEmail) + "</UserEmail>";

                sbFileMetaData.Append(xmlDataString);
                //*** End File Information ***

                sbFileMetaData.Append("<ParentType>AreaListingFolder</ParentType>");
                // The SharePoint version number is recorded beside the file type so a reader can
                // tell which object model produced the record.
                sbFileMetaData.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                sbFileMetaData.Append("<FileType>AreaListing</FileType>");
                sbFileMetaData.Append("</FileMetaData>");

                // add area listing data
                sbFileData.Append("<FileData>");
                // Each element sits in its own try block, so a property that throws drops only
                // that element while the rest of FileData is still written. Elements always appear
                // in this fixed order when present.
                try
                {
                    // Unlike the metadata timestamps, this date and the other data dates are
                    // written without a UTC conversion.
                    xmlDataString = alData.AppearanceDate.ToString();
                    sbFileData.AppendFormat("<AppearanceDate>{0}</AppearanceDate>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.AreaID.ToString();
                    sbFileData.AppendFormat("<AreaID>{0}</AreaID>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Title;
                    // Only string-valued fields are HTML-encoded. Numbers, booleans, GUIDs and
                    // dates are written through ToString as they are.
                    sbFileData.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }


                try
                {
                    xmlDataString = alData.Bool1.ToString();
                    sbFileData.AppendFormat("<Bool1>{0}</Bool1>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Bool2.ToString();
                    sbFileData.AppendFormat("<Bool2>{0}</Bool2>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Bool3.ToString();
                    sbFileData.AppendFormat("<Bool3>{0}</Bool3>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Datetime1.ToString();
                    sbFileData.AppendFormat("<Datetime1>{0}</Datetime1>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Description;
                    // A null Description makes HtmlEncode either return null or throw. Either way
                    // no exception leaves this block; at worst the element is omitted.
                    sbFileData.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.ExpirationDate.ToString();
                    sbFileData.AppendFormat("<ExpirationDate>{0}</ExpirationDate>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Int1.ToString();
                    sbFileData.AppendFormat("<Int1>{0}</Int1>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Int2.ToString();
                    sbFileData.AppendFormat("<Int2>{0}</Int2>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Int3.ToString();
                    sbFileData.AppendFormat("<Int3>{0}</Int3>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.LargeIconUrl;
                    sbFileData.AppendFormat("<LargeIconUrl>{0}</LargeIconUrl>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.ListingID.ToString();
                    // The ListingID and AreaID written here tie the listing back to its area when
                    // the data is read again.
                    sbFileData.AppendFormat("<ListingID>{0}</ListingID>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.NText1;
                    sbFileData.AppendFormat("<NText1>{0}</NText1>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.NVarChar1;
                    sbFileData.AppendFormat("<NVarChar1>{0}</NVarChar1>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.NVarChar2;
                    sbFileData.AppendFormat("<NVarChar2>{0}</NVarChar2>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.NVarChar3;
                    sbFileData.AppendFormat("<NVarChar3>{0}</NVarChar3>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.NVarChar4;
                    sbFileData.AppendFormat("<NVarChar4>{0}</NVarChar4>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Order.ToString();
                    sbFileData.AppendFormat("<Order>{0}</Order>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.PersonEmail;
                    sbFileData.AppendFormat("<PersonEmail>{0}</PersonEmail>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    // The person GUID uses Guid.ToString's default hyphenated format.
                    xmlDataString = alData.PersonGuid.ToString();
                    sbFileData.AppendFormat("<PersonGuid>{0}</PersonGuid>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.PersonPreferredName;
                    sbFileData.AppendFormat("<PersonPreferredName>{0}</PersonPreferredName>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.SmallIconUrl;
                    sbFileData.AppendFormat("<SmallIconUrl>{0}</SmallIconUrl>", SPEncode.HtmlEncode(xmlDataString));
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Type.ToString();
                    sbFileData.AppendFormat("<Type>{0}</Type>", xmlDataString);
                }
                catch (Exception)
                { }

                try
                {
                    xmlDataString = alData.Status.ToString();
                    // Status is the last element, and the closing tag follows immediately.
                    sbFileData.AppendFormat("<Status>{0}</Status>", xmlDataString);
                }
                catch (Exception)
                { }


                // The FileData root closes even when every field above failed, leaving an empty
                // element pair.
                sbFileData.Append("</FileData>");

                // GetBytes on UnicodeEncoding yields UTF-16 little-endian bytes with no byte-order
                // mark, two bytes per character for ordinary text.
                byte[] metaDataBytes = new UnicodeEncoding().GetBytes(sbFileMetaData.ToString());
                // The length prefix is the byte count, not the character count, stored as a
                // four-byte unsigned integer in machine byte order. For example, a 100-character
                // XML string gives 200 bytes, so fileMetaData becomes 204 bytes with the value 200
                // in its first four.
                byte[] metaDataLengthBytes = BitConverter.GetBytes((uint)metaDataBytes.Length);

                byte[] fileDataBytes = new UnicodeEncoding().GetBytes(sbFileData.ToString());
                byte[] fileDataLengthBytes = BitConverter.GetBytes((uint)fileDataBytes.Length);

                // The output array is the prefix immediately followed by the payload, with no
                // padding between them.
                fileMetaData = new byte[metaDataLengthBytes.Length + metaDataBytes.Length];
                metaDataLengthBytes.CopyTo(fileMetaData, 0);
                metaDataBytes.CopyTo(fileMetaData, metaDataLengthBytes.Length);

                fileData = new byte[fileDataLengthBytes.Length + fileDataBytes.Length];

                // fileData uses the same prefix-then-payload layout as fileMetaData.
                fileDataLengthBytes.CopyTo(fileData, 0);
                fileDataBytes.CopyTo(fileData, fileDataLengthBytes.Length);
                //***************************************************
                //***** End Construct Meta Data and Extended Data ****
                //***************************************************

                //*** Construct attribute strings ***
                byte[] seperatorBytes = new byte[1];
                // The attribute fields are delimited by the one-character string made from byte
                // value 18.
                seperatorBytes[0] = 18;

                System.Text.Encoding ascii = System.Text.Encoding.ASCII;
                // Decoding the single byte through ASCII produces exactly one char, which becomes
                // the separator string.
                char[] seperatorChars = new char[ascii.GetCharCount(seperatorBytes, 0, seperatorBytes.Length)];
                ascii.GetChars(seperatorBytes, 0, seperatorBytes.Length, seperatorChars, 0);
                string seperator = new string(seperatorChars);

                // The format places the separator between each field. For a listing titled News
                // the result is "1!", sep, "NOT_AVAILABLE", sep, "News", sep, "0". The title is
                // not encoded, so a title containing the separator character would shift the
                // fields.
                itemAttributes = string.Format("1!{0}{1}{2}{3}{4}0", seperator, author, seperator, alData.Title, seperator);
                seperatorBytes = null;
                seperatorChars = null;
                seperator = null;
                fileDataBytes = null;
                fileDataLengthBytes = null;
                sbFileData = null;
            }
            catch (Exception e)
            {
                // The returned message includes the full exception text with its stack trace.
                string msg = "Error backing up Area Listing.\n\n";
                errExceptionMsg = msg + e.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Stores the job settings used by every later call and must run before GetFileList. It
        /// returns 0 on success, or -1 with the exception text if the logger or any of the settings
        /// helpers throws.
        /// </summary>
        public Int32 Initialize(ref string errExceptionMsg, string sAgentDirectory, string sBaseDirectory, 
                                string sInstance, string sAppName, Int32 iAppType,
                                Int64 nJobId, Int32 iDebugLevel, bool bBackupAllVersions, bool bBackupAlerts,
                                Int64 nLargeFileSizeThresholdVal,
                                string sUserName, string sPassword)
        {
            try
            {
                // The logger is set up first. If it throws, none of the fields below are assigned.
                EvEventLogger.Instance.Initialize(sAppName, sInstance, nJobId);
                // Resetting the sequence makes the first GetFileList call of this job produce file
                // number 1.
                mFileSequence = 0;

                m_sAgentDirectory = sAgentDirectory;
                m_sBaseDirectory = sBaseDirectory;
                m_nJobId = nJobId;
                m_sInstance = sInstance;
                m_sAppName = sAppName;
                m_iAppTypeId = iAppType;
                m_iDebugLevel = iDebugLevel;
                m_bBackupAllVersions = bBackupAllVersions;
                m_bBackupAlerts = bBackupAlerts;

                System.Text.Encoding ascii = System.Text.Encoding.ASCII;
                byte[] seperatorBytes = new byte[1];
                // Byte value 20 becomes the separator that GetFilesInDocLibrary places between a
                // file name and its version string.
                seperatorBytes[0] = 20;
                char[] seperatorChars = new char[ascii.GetCharCount(seperatorBytes, 0, seperatorBytes.Length)];
                ascii.GetChars(seperatorBytes, 0, seperatorBytes.Length, seperatorChars, 0);
                // This separator differs from the byte-18 separator used inside area listing
                // attribute strings.
                m_asciiSepFileNameVersionString = new string(seperatorChars);

                // The threshold is stored here as given. This method does no range check on it.
                m_nLargeFileSizeThresholdVal = nLargeFileSizeThresholdVal;

                m_sUserName = sUserName;
                m_sPassword = sPassword;
                // These three flags are computed once per Initialize call from their helpers and
                // cached for the rest of the job.
                m_bIsUseOMAPIForBackup = IsUseOMAPI();
                m_bIsUseExportInterfaceForASPXFileBackup = IsUseExportAPIForASPXFileBackup();
                m_iGetItemCollRetryCount = GetSP2k3ItemCollRetryCount();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns true only when the folder reports a non-empty containing library GUID. A null
        /// folder or any exception reading the property yields false.
        /// </summary>
        public virtual bool IsDocumentLibrary(SPFolder folder)
        {
            try
            {
                // Guid.Empty here means the folder is not inside a document library, for example a
                // folder at the root of a web.
                Guid guid = folder.ContainingDocumentLibrary;
                if (guid == Guid.Empty)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only for document-library lists whose template is not a supported gallery.
        /// Galleries therefore go through GetFilesInList, and a null list or any exception yields
        /// false.
        /// </summary>
        public virtual bool IsDocumentLibrary(SPList list)
        {
            try
            {
                if (list.BaseType == SPBaseType.DocumentLibrary &&
                     !IsSupportedGallery(list.BaseTemplate))
                        
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Writes one "label:id" line per item of a non-library list to filename, sorted, and
        /// returns 0. Exceptions from opening the site or list are not caught here, so they reach
        /// GetFileList's handler.
        /// </summary>
        protected virtual Int32 GetFilesInList(ref string errExceptionMsg,
                                    ref string filename,  
                                    string sWebUrl,
                                    string sFolderPathCombo)
        {
            // A backslash marks a subfolder path. Such paths return 0 without creating the output
            // file, which GetFileList has already deleted.
            if (sFolderPathCombo.IndexOf('\\') != -1)
            {
                return 0;
            }

            string name = "";
            string title = "";
            string url = "";
            string id = "";
            string docName = "";
            string myfilename = "";

            // These flags are reset for each item so that the label and the ID are paired within a
            // single item only.
            bool idFound = false;
            bool titleFound = false;
            bool urlFound = false;
            bool docFound = false;

            ArrayList fileNameList = new ArrayList(); 

            // This opens its own site and web from the URL, separate from the cached m_spSite and
            // m_spWeb, and disposes them when the block ends.
            using (SPSite sSite = new SPSite(sWebUrl))
            {
                using (SPWeb sWeb = sSite.OpenWeb())
                {
                    SPList sList = null;
                    try
                    {
                        // The list is looked up by the name derived with argument 101. If that
                        // indexer throws, the lookup is retried with argument 100, and a second
                        // failure propagates.
                        sList = sWeb.Lists[GetFolderNameOrTitleFromPath(sFolderPathCombo, 101)];
                    }
                    catch
                    {
                        sList = sWeb.Lists[GetFolderNameOrTitleFromPath(sFolderPathCombo, 100)];
                    }
                    
                    SPQuery query = new SPQuery();
                    // Fix for Google Search Appliance having a Pages list. Issue is only for this type of list
                    query.ViewAttributes = @"ModerationType='Moderator'";

                    SPListItemCollection items = null;
                    items = sList.GetItems(query);

                    // The label field depends on the list template: URL for Links lists,
                    // FileLeafRef for supported galleries, and Title for everything else. Fields
                    // can arrive in any order, so whichever of the label and the ID is seen second
                    // adds the entry, and break stops scanning that item. For example, Title
                    // "Budget" with ID 7 gives "Budget:7".
                    foreach (SPListItem item in items)
                    {
                        idFound = false;
                        titleFound = false;
                        urlFound = false;
                        docFound = false;

                        foreach (SPField field in item.Fields)
                        {
                            name = field.InternalName;

                            try
                            {
                                // In a Links list the Title field is never used as a label. It
                                // falls through to the ID test below and is ignored because its
                                // name is not ID.
                                if (sList.BaseTemplate == SPListTemplateType.Links)
                                {
                                    if (name == "URL")
                                    {
                                        urlFound = true;
                                        try
                                        {
                                            // A null field value throws on ToString, and the catch
                                            // turns it into an empty label, so the entry is still
                                            // written as ":id".
                                            url = item[name].ToString();
                                        }
                                        catch (Exception)
                                        {
                                            url = "";
                                        }

                                        if (idFound)
                                        {
                                            fileNameList.Add(String.Format("{0}:{1}", url, id));
                                            break;
                                        }
                                        // continue skips the ID test below, since this field has
                                        // already been handled as the label.
                                        continue;
                                    }
                                }
                                else if (IsSupportedGallery(sList.BaseTemplate))
                                {
                                    if (name == "FileLeafRef")
                                    {
                                        docFound = true;
                                        try
                                        {
                                            docName = item[name].ToString();
                                        }
                                        catch (Exception)
                                        {
                                            docName = "";
                                        }

                                        if (idFound)
                                        {
                                            fileNameList.Add(String.Format("{0}:{1}", docName, id));
                                            break;
                                        }
                                        // Gallery items are labelled by their file leaf name, so
                                        // two items with the same Title still produce distinct
                                        // lines.
                                        continue;
                                    }
                                }
                                else if (name == "Title")
                                {
                                    titleFound = true;

                                    try
                                    {
                                        title = item[name].ToString();
                                    }
                                    catch (Exception)
                                    {
                                        title = "";
                                    }

                                    if (idFound)
                                    {
                                        fileNameList.Add(String.Format("{0}:{1}", title, id));
                                        break;
                                    }
                                    continue;
                                }

                                // The ID branch runs for every list type. It adds the entry only
                                // if that type's label field was already seen on this item, so an
                                // item lacking its label field contributes nothing.
                                if (name == "ID")
                                {
                                    idFound = true;
                                    try
                                    {
                                        id = item[name].ToString();
                                    }
                                    catch (Exception)
                                    {
                                        id = "";
                                    }

                                    // The template check here mirrors the one above so the ID is
                                    // paired with the same label field that the first branch would
                                    // use.
                                    if (sList.BaseTemplate == SPListTemplateType.Links)
                                    {
                                        if (urlFound)
                                        {
                                            fileNameList.Add(String.Format("{0}:{1}", url, id));
                                            break;
                                        }
                                    }
                                    else if (IsSupportedGallery(sList.BaseTemplate))
                                    {
                                        if (docFound)
                                        {
                                            fileNameList.Add(String.Format("{0}:{1}", docName, id));
                                            break;
                                        }
                                    }
                                    else if (titleFound)
                                    {
                                        fileNameList.Add(String.Format("{0}:{1}", title, id));
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            // ArrayList.Sort uses the default comparer, which orders strings by the current
            // culture, so the output order does not depend on enumeration order.
            fileNameList.Sort();

            // The file is overwritten, not appended, and Encoding.UTF8 writes a byte-order mark at
            // its start.
            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
            foreach (object fileName in fileNameList)
            {
                // Backslashes, carriage returns and line feeds are removed so each entry stays on
                // one line. For example, "a\b:3" is written as "ab:3".
                myfilename = System.Text.RegularExpressions.Regex.Replace(fileName.ToString(), @"[\\\n\r]", String.Empty);
                sw.WriteLine(myfilename);
            }
            sw.Flush();
            sw.Close();
            fileNameList.Clear();
            return 0;
        }

        /// <summary>
        /// Writes the names of the files directly in one document library folder to filename, one
        /// per line, with each name optionally suffixed by the version separator and a version
        /// string. It returns 0 on success, -1 on errors and the handler's negative status in
        /// migration mode.
        /// </summary>
        protected virtual Int32 GetFilesInDocLibrary(ref string errExceptionMsg,
                                        ref string filename, 
                                        SPFolder folderFromUI,
                                        SPWeb srcWeb,
                                        string sWebUrl, 
                                        string sFolderPathComboFromUI)
        {
            ArrayList fileNameList = new ArrayList();           

            string strDocLibOriginalUrl = "";
            SPDocumentLibrary docLibrary = null;
            // The UI path is resolved to a web-relative folder URL and its library. A negative
            // result ends the call before any file is written.
            if (GetFolderPathRelativeToWeb(ref errExceptionMsg, srcWeb, sFolderPathComboFromUI, ref strDocLibOriginalUrl, ref docLibrary) < 0)
            {
                return -1;
            }

            SPFolder srcFolder = srcWeb.GetFolder(strDocLibOriginalUrl);
            // Files holds only the folder's immediate files. Subfolders are not walked here.
            SPFileCollection files = srcFolder.Files;
            // Outside migration mode, a path with a segment named "Forms" lists every file except
            // those whose extension is aspx. No versions are listed for these files.
            if (!m_bIsDM && Array.IndexOf(strDocLibOriginalUrl.Split('/', '\\'), "Forms") >= 0)// if no DM, this is the original condition - this whole if loop is to NOT migrate aspx from forms folder
            {
                // A file whose extension lookup throws is skipped silently.
                foreach (SPFile fileittemp in files)
                {
                    string fname = fileittemp.Name;

                    try
                    {
                        string fileExtensionName = GetFileExtension(fname);

                        // The comparison is done in lower case, so ASPX, Aspx and aspx are all
                        // excluded.
                        if (fileExtensionName.ToLower() != @"aspx")
                        {
                            fileNameList.Add(fileittemp.Name);
                        }
                    }
                    catch(Exception ex)
                    {
                        ex.ToString();
                    }
                }
            }
            else
            {
                // Older versions are listed only when the job asks for all versions and the
                // library has versioning enabled. If reading EnableVersioning throws, the flag
                // stays false.
                bool bShouldBackupOlderVersions = false;
                if (m_bBackupAllVersions)
                {
                    try
                    {
                        bShouldBackupOlderVersions = docLibrary.EnableVersioning;
                    }
                    catch{}
                }

                // This holds the IDs of versions that the migration handler marks with status 3.
                // It is cleared for each file.
                ArrayList migrateArchiveArrayList = new ArrayList();

                string fileExtensionName = "";

                foreach (SPFile fileitem in files)
                {
                    string docLibID = docLibrary.ID.ToString();

                    // In this branch every historical version is considered first, then the
                    // current file. Entries take the form name, separator, version string.
                    if (bShouldBackupOlderVersions)//multiple versions are versioning enabled - backup previous versions
                    {
                        try
                        {
                            migrateArchiveArrayList.Clear();
                            SPFileVersionCollection versions = fileitem.Versions;
                            string fname = fileitem.Name;
                            fileExtensionName = GetFileExtension(fname);
                            foreach (SPFileVersion fileversionitem in versions)
                            {
                                if (m_bIsDM)// if DM, only backup those older versions who should be backed up - including archive
                                {
                                    // The "1" argument marks the call as being about a historical
                                    // version, which is described by its creation time in
                                    // "yyyy-MM-dd HH:mm:ss" form, for example "2010-03-04
                                    // 15:07:09", along with its file URL, web URL and library ID.
                                    int iStatus = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg, null/*fileitem - not used here*/,
                                                                                fileversionitem//file version item
                                                                                , "1" //if so, then need to back this up
                                                                                , GetVersionString(fileversionitem)//version number
                                                                                , fileversionitem.Created.ToString("yyyy-MM-dd HH:mm:ss") //last modified timestamp of fileitem backed up
                                                                                , fileversionitem.File.ServerRelativeUrl//file server relartive url being backed up
                                                                                , fileversionitem.File.ParentFolder.ParentWeb.Url
                                                                                , docLibID);//parent web URL of file being backed up 
                                    // A negative handler status aborts the whole listing and is
                                    // returned as is, and no output file is written.
                                    if (iStatus < 0)
                                        return iStatus;

                                    // Status 0 means the version is a migration candidate, but it
                                    // is still listed only if the rules accept it.
                                    if (iStatus == 0)
                                    {
                                        Rules.FileInformation fi = new Rules.FileInformation(fileitem, fileversionitem, this.m_spWeb);
                                        fi.SharePointVersion = GetSPVersion();
                                        // When no rules object is set, nothing is listed in this
                                        // branch, because the first condition short-circuits to
                                        // the filtered case.
                                        if (m_pRules == null || m_pRules.Evaluate(fi) == false)
                                        {
                                            // return filtered
                                        }
                                        else
                                        {
                                            fileNameList.Add(
                                                    string.Format("{0}{1}{2}",
                                                        fname,
                                                        m_asciiSepFileNameVersionString,
                                                        GetVersionString(fileversionitem)));
                                        }
                                    }

                                    // Versions with status 3 are not listed. Their IDs are
                                    // collected for deletion after the loop.
                                    if (iStatus == 3)// some versions will go only to archive, not in migrate
                                    {
                                        //add to Archive arrayList
                                        migrateArchiveArrayList.Add(fileversionitem.ID);
                                    }
                                }
                                else
                                {
                                    fileNameList.Add(
                                            string.Format("{0}{1}{2}",
                                                fname,
                                                m_asciiSepFileNameVersionString,
                                                GetVersionString(fileversionitem)));
                                }
                            }

                            // The deletions happen after the enumeration ends, so the version
                            // collection is not changed while it is being walked. They remove
                            // those versions from the source file's history.
                            if (migrateArchiveArrayList.Count > 0)// for migration and versioning
                            {
                                foreach (int idtoBeArchived in migrateArchiveArrayList)
                                {
                                    versions.DeleteByID(idtoBeArchived);
                                }
                            }

                            // For migration jobs, the current version of a non-aspx file is
                            // decided by the handler. In other cases it is always listed.
                            if (m_bIsDM && fileExtensionName.ToLower() != @"aspx")// for migration 
                            {
                                bool bIsCheckedOut = false;
                                // If reading CheckOutStatus throws, the file is treated as not
                                // checked out and goes to the handler.
                                try
                                {
                                    //Check if file is checked out
                                    if (fileitem.CheckOutStatus != SPFile.SPCheckOutStatus.None)
                                    {
                                        bIsCheckedOut = true;
                                    }
                                }
                                catch (Exception) { }

                                if (!bIsCheckedOut)
                                {
                                    // The "0" argument marks the current file, which is described
                                    // by its last-modified time in the same timestamp format as
                                    // versions.
                                    int iStatus = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg, fileitem
                                                                                , null //fileversionitem - not used here
                                                                                , "0" //if so, then need to back this up
                                                                                , GetVersionString(fileitem)//version number
                                                                                , fileitem.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss") //last modified timestamp of fileitem backed up
                                                                                , fileitem.ServerRelativeUrl//file server relartive url being backed up
                                                                                , fileitem.ParentFolder.ParentWeb.Url
                                                                                , docLibID);//parent web URL of file being backed up  
                                    if (iStatus < 0)
                                        return iStatus;

                                    // Status 0 goes through the rules. Status 2 skips the current
                                    // file. Any other non-negative status, such as 1 or 3, lists
                                    // it without consulting the rules.
                                    if (iStatus == 0)
                                    {
                                        Rules.FileInformation fi = new Rules.FileInformation(fileitem, true, this.m_spWeb);
                                        fi.SharePointVersion = GetSPVersion();
                                        if (m_pRules == null || m_pRules.Evaluate(fi) == false)
                                        {
                                            // return filtered
                                        }
                                        else
                                        {
                                            fileNameList.Add(
                                                    string.Format("{0}{1}{2}",
                                                        fname,
                                                        m_asciiSepFileNameVersionString,
                                                        GetVersionString(fileitem)
                                                        ));
                                        }
                                    }
                                    else if (iStatus != 2)
                                    {
                                        fileNameList.Add(
                                            string.Format("{0}{1}{2}",
                                                fname,
                                                m_asciiSepFileNameVersionString,
                                                GetVersionString(fileitem)
                                                ));
                                    }
                                }
                                else
                                {
                                    // Checked-out files are always listed with their version
                                    // string, without asking the handler.
                                    fileNameList.Add(
                                            string.Format("{0}{1}{2}",
                                                fname,
                                                m_asciiSepFileNameVersionString,
                                                GetVersionString(fileitem)
                                                ));
                                }
                            }
                            else
                            {
                                fileNameList.Add(
                                        string.Format("{0}{1}{2}",
                                            fname,
                                            m_asciiSepFileNameVersionString,
                                            GetVersionString(fileitem)
                                            ));
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception on any file ends the whole call with -1 and its text,
                            // and no output file is written for the folder.
                            errExceptionMsg = e.ToString();
                            return -1;
                        }
                    }
                    else //no versioning or previous versions don't need to be backed up
                    {
                        // Without older versions, entries are bare file names with no separator or
                        // version suffix.
                        string fname = fileitem.Name;
                        fileExtensionName = GetFileExtension(fname);
                        // For migration jobs, non-aspx files must pass the rules before the
                        // handler is asked. A missing rules object skips the file.
                        if (m_bIsDM && fileExtensionName.ToLower() != @"aspx")// for migration 
                        {
                            // check if file is in rules
                            Rules.FileInformation fi = new Rules.FileInformation(fileitem, false, this.m_spWeb);
                            fi.SharePointVersion = GetSPVersion();
                            if (m_pRules == null || m_pRules.Evaluate(fi) == false)
                            {
                                continue;
                            }

                            int iStatus = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg, fileitem
                                                                                , null //fileversionitem - not used here
                                                                                , "0" //if so, then need to back this up
                                                                                , GetVersionString(fileitem)//version number
                                                                                , fileitem.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss") //last modified timestamp of fileitem backed up
                                                                                , fileitem.ServerRelativeUrl//file server relartive url being backed up
                                                                                , fileitem.ParentFolder.ParentWeb.Url
                                                                                , docLibID);//parent web URL of file being backed up 
                            // Only status 0 lists the file here. Other non-negative statuses leave
                            // it out.
                            if (iStatus == 0)
                                fileNameList.Add(fileitem.Name);

                            if (iStatus < 0)
                                return iStatus;
                        }
                        else
                        {
                            // Outside migration, and for aspx files, every current file is listed.
                            fileNameList.Add(fileitem.Name);
                        }
                    }
                }
            }

            // Unlike the other listings, these names are not sorted. They are written in the order
            // the collections returned them.
            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
            foreach (object fileName in fileNameList)
            {
                sw.WriteLine(fileName.ToString());
            }

            // The count accumulates across calls for as long as the v2 flag is set, and nothing in
            // this method resets it.
            if (m_bIsV2DocumentLibrary)
            {
                m_nNoOfFilesInV2DocumentLibrary += fileNameList.Count;
            }

            sw.Flush();
            sw.Close();

            return 0;
        }


        /// <summary>
        /// Entry point for one listing request. It picks a fresh output file name, returns it
        /// through filename, and routes the path to the matching handler. It returns 0 or the
        /// handler's result, or -1 with the exception text.
        /// </summary>
        public virtual Int32 GetFileList(ref string errExceptionMsg,
                                    ref string filename, 
                                    string sVirtualServerUrl,
                                    string sSiteUrl, 
                                    string sWebUrl,
                                    string sFolderPathCombo)
        {
            try
            {
                // The sequence number makes each call's file unique within the job. For example,
                // the third call of job 42 writes "{agent directory}\42_3.spv2".
                mFileSequence++;
                filename = string.Format(@"{0}\{1}_{2}.spv2", m_sAgentDirectory, m_nJobId, mFileSequence);
                // Deleting any existing file ensures that branches which write nothing leave no
                // stale content behind.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                DateTime backupStartTime = DateTime.Now;

                // The cached site and web are reopened only when the site URL or the web URL
                // changes from the previous call. Errors while closing the old ones are ignored.
                if ((this.m_previousSite != sSiteUrl) || (this.m_previousWeb != sWebUrl))
                {

                    try
                    {
                        if (m_spWeb != null)
                        {
                            m_spWeb.Close();
                            m_spWeb.Dispose();
                        }

                        if (m_spSite != null)
                        {
                            m_spSite.Close();
                            m_spSite.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The cached site is opened from the web URL, not the site URL, so OpenWeb
                    // returns the web at that URL.
                    m_spSite = new SPSite(sWebUrl);
                    m_spWeb = m_spSite.OpenWeb();
                }
                // The URLs are recorded after any reopen so the next call can compare against
                // them.
                this.m_previousSite = sSiteUrl;
                this.m_previousWeb = sWebUrl;

                // CheckAndGetViews gives a negative result for failure, 0 when it has handled the
                // path itself, and a positive value to continue with the handlers below.
                if (!m_bIsDM) // only do this for no dm since Views not handled in migrate format
                {
                    Int32 errCode = CheckAndGetViews(ref errExceptionMsg, filename, sWebUrl, sFolderPathCombo, null, ref backupStartTime);
                    if (errCode < 0)
                    {
                        return -1;
                    }
                    else if (errCode == 0)
                    {
                        return 0;
                    }
                }


                // A second site and web are opened for this call and disposed when the using
                // blocks exit, including on every return.
                using (SPSite sSite = new SPSite(sWebUrl))
                using (SPWeb sWeb = sSite.OpenWeb())
                {
                    // Handle File based path
                    try
                    {
                        // The WebMetaDataFiles path lists the files stored directly in the web's
                        // root folder, sorted.
                        if (sFolderPathCombo == @"WebMetaDataFiles")
                        {
                            ArrayList fileNames = new ArrayList();
                            SPFileCollection files = sWeb.Files;

                            foreach (SPFile file in files)
                            {
                                fileNames.Add(file.Name);
                            }

                            fileNames.Sort();

                            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
                            foreach (object fileName in fileNames)
                            {
                                sw.WriteLine(fileName.ToString());
                            }
                            sw.Flush();
                            sw.Close();
                            fileNames.Clear();
                            return 0;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Handle reverse of GetAreaSubAreas
                    try
                    {
                        // The AreaListings path writes the GUID of each listing in the current
                        // area, one per line in Guid's default format. A web that is not an area
                        // returns 0 with no file written.
                        if (sFolderPathCombo == @"AreaListings")
                        {
                            if (!CVArea.Instance.IsArea(sWeb, sVirtualServerUrl))
                            {
                                return 0;
                            }

                            AreaData myAreaData = CVArea.Instance.GetAreaData(sWeb.Url);
                            Guid areaID = myAreaData.AreaID;

                            Guid[] areaListingGuids = CVArea.Instance.GetAreaListings(areaID);

                            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
                            foreach (Guid areaListingGUID in areaListingGuids)
                            {

                                sw.WriteLine(areaListingGUID.ToString());
                            }
                            sw.Flush();
                            sw.Close();
                            return 0;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Handle Views/Pages and Lists
                    string sListDirectoryPath = sFolderPathCombo;
                    // Only the part before the first backslash names the list. For example,
                    // "Shared Documents\Sub" gives "Shared Documents". A leading backslash gives
                    // index 0, so the whole string is kept.
                    int slashLocation = sFolderPathCombo.IndexOf('\\');

                    if (slashLocation > 0)
                    {
                        sListDirectoryPath = sFolderPathCombo.Substring(0, slashLocation);
                    }

                    SPList sList = null;
                    try
                    {
                        // The same 101-then-100 lookup as in GetFilesInList. A second failure is
                        // caught by the outer handler.
                        sList = sWeb.Lists[GetFolderNameOrTitleFromPath(sListDirectoryPath, 101)];
                    }
                    catch
                    {
                        sList = sWeb.Lists[GetFolderNameOrTitleFromPath(sListDirectoryPath, 100)];
                    }

                    // Plain lists and galleries are written as "label:id" entries, and their
                    // subfolder paths return early there.
                    if (!IsDocumentLibrary(sList))
                    {
                        return GetFilesInList(ref errExceptionMsg,
                                                 ref filename, 
                                                 sWebUrl,
                                                sFolderPathCombo);
                    }

                    // Handle DocLibrary files
                    SPFolder sFolder = sWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPathCombo, 100));
                    return GetFilesInDocLibrary(ref errExceptionMsg, ref filename, sFolder, sWeb, sWebUrl, sFolderPathCombo);
                }
            }
            catch (Exception e)
            {
                // Exceptions are printed to the console as well as returned through
                // errExceptionMsg.
                Console.WriteLine(e.ToString());
                errExceptionMsg = e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Empty here, so xmlDataString is returned unchanged. Overrides can append library
        /// properties.
        /// </summary>
        protected virtual void GetDocLibAdvancedProperties(ref string xmlDataString, SPDocumentLibrary docLibrary)
        {
            return;
        }

        /// <summary>
        /// Empty here. Minor-versioning state is not added at this level.
        /// </summary>
        protected virtual void GetMinorVersioningStatus(ref string xmlDataString, SPList list)
        {
            return;
        }

        /// <summary>
        /// Empty here, leaving xmlDataString as passed in.
        /// </summary>
        protected virtual void GetListAdvancedProperties(ref string xmlDataString, SPList list)
        {
            return;
        }

        /// <summary>
        /// Empty here. Audience targeting is not written by this class.
        /// </summary>
        protected virtual void GetAudienceTargetingSetting(ref string xmlDataString, SPList list)
        {
            return;
        }

        /// <summary>
        /// Appends EnableAssignedToEmail only for issue-tracking lists. A failed cast or property
        /// read is logged at debug level 3, and xmlDataString keeps its earlier content.
        /// </summary>
        protected virtual void GetMiscellaneousProperties(ref string xmlDataString, SPList list)
        {
            // Do not include SPList Template Id. As it is not to be migrated.
            if (list.BaseTemplate == SPListTemplateType.IssueTracking) // Required to check if list is Issues list
            {
                try
                {
                    SPIssueList issueList = (SPIssueList)list;
                    xmlDataString += "<EnableAssignedToEmail>" + issueList.EnableAssignedToEmail.ToString() + "</EnableAssignedToEmail>";
                }
                catch (Exception e)
                {
                    EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), e.ToString());
                }
            }
        }
    }
}
