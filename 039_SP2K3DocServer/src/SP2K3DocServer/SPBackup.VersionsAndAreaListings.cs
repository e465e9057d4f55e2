/*
 * Builds backup records for three kinds of SharePoint items: a past version of a document, a
 * web-level file with its shared web parts, and a portal area listing. Each backup method reads
 * the current item from instance fields set before the call (m_spVersion, m_spFile,
 * m_idAreaListing) and returns 0 or 1 on success and -1 on failure, with the reason in
 * errExceptionMsg. On success it fills fileMetaData with a 4-byte length followed by UTF-16 XML,
 * fileData with the content bytes, and itemAttributes with fields joined by a one-character
 * separator. Initialize stores the job settings, credentials and large-file threshold that these
 * methods read, so it must run first. Two IsDocumentLibrary overloads test whether a folder or
 * list counts as a document library.
 */
using System;
using System.Text;
using System.IO;
using System.Web.Services;
using System.Web;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.SoapServer;
using Microsoft.SharePoint.WebPartPages;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Reflection;
using ManagedLogging;
using ManagedUtils;
using FPSEHandler;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
    public partial class SPBackup : SPDocInterface.ISPBackup, System.IDisposable
	{
        /// <summary>
        /// Backs up the version held in m_spVersion. Metadata comes from a FrontPage-style request
        /// through FPSEPublish unless m_bIsUseOMAPIForBackup is set. Content comes either from a
        /// chunked read or from an in-memory OpenBinary call, with any direct-dip data placed in
        /// front of it. The result is 1 after a chunked read, 0 after an in-memory read and -1 on
        /// failure.
        /// </summary>
        private int BackupVersion(ref string errExceptionMsg, ref
            string itemAttributes, ref byte[] fileMetaData, ref
            byte[] fileData, ref string sUserSID) // User SID added for SharePoint 2010
        {
          // Stays 0 unless the chunked read succeeds. It decides the final return value.
          long nReadInChunks = 0;
            try
            {
              System.Text.StringBuilder strMeta = new
                System.Text.StringBuilder();
              System.Text.Encoding enc = System.Text.Encoding.ASCII;
              byte[] bSep;
              char[] cSep = null;
              string sSep;
              byte[] spdirectdipdata = null;
                // SharePoint direct data uses the actual SharePoint api
                bool isnotspdirectdip = true;
                // When direct dip is on, spdirectdipdata is filled here and the bool result goes
                // into isnotspdirectdip. Both are checked later when the metadata tags and the
                // fileData layout are built.
                if (UseSPDirectDip) {
                  isnotspdirectdip = GetBackupVersionDataWithDD(ref
                      errExceptionMsg, ref spdirectdipdata, null, m_spVersion,
                      false);
                }
                
              // The same version string is used in the publish request, the VersionHistoryID tag,
              // error messages and itemAttributes, so they all agree.
              string sVersionHistoryID = this.GetVersionString(m_spVersion);
              
              System.Web.Configuration.AuthenticationMode authMode = AuthenticationMode.None;
              bool bFoundUserOnWeb = false;
              bool bFoundUserOnWebApp = false;
			  bool bRollbackCheckoutOption = false;
			 
			 
			  // A failure is only logged. authMode stays None and the three flags stay false, and
			  // the backup goes on with those defaults.
			  if (!GetAuthenticationMode(ref authMode, ref bRollbackCheckoutOption, ref bFoundUserOnWeb, ref bFoundUserOnWebApp, ref errExceptionMsg))
			  {
				  EvEventLogger.Instance.Debug(3,EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}",errExceptionMsg);
			  }
              
            //Create the FPSEPublish class and call Intialize with known attributes.
            FPSEHandler.FPSEPublish Publish = new FPSEHandler.FPSEPublish();
            // Publish receives the job identity, the credentials and the resolved authentication
            // settings. Its ResponseStub is parsed further down.
            Publish.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_nJobId, m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(authMode), bRollbackCheckoutOption, bFoundUserOnWeb, bFoundUserOnWebApp);

            //Call the GetDocVersionMetaData method to try and gather the web headers.	
            string DocumentURL = m_spVersion.File.ParentFolder.ParentWeb.Url +
            "/" + m_spVersion.File.Url;
            // Stays as this placeholder when CreatedBy is null or reading it throws. It feeds the
            // Author tag and itemAttributes.
            string userLogin = "NOT_AVAILABLE";

            try
            {
              if (m_spVersion.CreatedBy != null)

                userLogin = m_spVersion.CreatedBy.LoginName;

            }
            catch (Exception)
            {
              // this error *probably* means that the creating user isn't in
              // the user list anymore
            }
            string exmsg;
              // With the object-model option on, this whole metadata block is skipped and strMeta
              // stays empty. fileMetaData then ends up as just a 4-byte length of zero.
              if (!m_bIsUseOMAPIForBackup)
              {
                // The version is requested as "V" followed by the version string. A false result
                // ends the backup with -1 before any content is read.
                if (Publish.GetDocVersionMetaData(DocumentURL, string.Format("V{0}", sVersionHistoryID)) == false)
                {
                    exmsg = string.Format("Error getting meta-data for version '{0}' of file '{1}'.\n\n", sVersionHistoryID, DocumentURL);
                   
					// Goes in front of whatever errExceptionMsg already holds, such as a message
					// left by GetAuthenticationMode.
					errExceptionMsg = exmsg + errExceptionMsg;
                    return -1;
                }
                //Append Attributes based upon VERSION not docId
                string sFileHistoryMetaData = "<FileMetaData><VersionHistoryID>" + sVersionHistoryID + "</VersionHistoryID>";
              
              strMeta.Append(sFileHistoryMetaData);
                strMeta.Append("<SPVersion>" + GetSPVersion().ToString() +
                    "</SPVersion>");
              strMeta.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_spVersion.File.Name);

                if (UseSPDirectDip)
                {
                  // Both tags are written only when the direct-dip call reported true and returned
                  // bytes. The length tag records how many leading bytes of fileData are that
                  // data.
                  if (isnotspdirectdip && spdirectdipdata != null &&
                      spdirectdipdata.Length > 0)
                  {
                    strMeta.Append("<spdirectdip>1</spdirectdip>");
                    strMeta.Append("<spdirectdipdatalength>" + spdirectdipdata.Length + "</spdirectdipdatalength>");
                  }
                }


                string aListType = "Document Library";

                // An unmatched list type keeps the "Document Library" default. OtherList stops the
                // backup with -1, so no content is read for such lists.
                switch (m_currentListType)
                {
                    case (int)VersionListType.DocumentLibrary: aListType = "Document Library"; break;
                    case (int)VersionListType.WikiPageLibrary: aListType = "Wiki Page Library"; break;
					case (int)VersionListType.TranslationManagementLibrary: aListType = "Translation Management Library"; break;
                    case (int)VersionListType.SlideLibrary: aListType = "Slide Library"; break;
                    case (int)VersionListType.PagesLibrary: aListType = "Pages Library"; break;
					case (int)VersionListType.ReportLibrary: aListType = "Report Library"; break;
					case (int)VersionListType.DataConnectionLibrary: aListType = "Data Connection Library"; break;
                    case (int)VersionListType.PictureLibrary: aListType = "Picture Library"; break;
                    case (int)VersionListType.XmlFormLibrary: aListType = "XmlForm Library"; break;
                    case (int)VersionListType.HomePageLibrary: aListType = "HomePageLibrary"; break;
                    case (int)VersionListType.KnowledgeBase: aListType = "KnowledgeBase"; break;
                    case (int)VersionListType.OtherList: aListType = m_currentOtherListTypeName;
                        errExceptionMsg = string.Format("Error: Version History backup isn't for List type '{0}'", aListType);
                        return -1;
                }

                strMeta.AppendFormat("<ParentListType>{0}</ParentListType>", aListType);
                strMeta.Append("<FileType>DocumentFromVersionHistory</FileType>");
                // TimeCreated comes from the parent file, while TimeLastModified is the creation
                // time of this particular version.
                strMeta.AppendFormat("<TimeCreated>{0}</TimeCreated>", 
                    m_spVersion.File.TimeCreated.ToString());
                strMeta.AppendFormat("<TimeLastModified>{0}</TimeLastModified>",
                    m_spVersion.Created.ToString());
                strMeta.AppendFormat("<Author>{0}</Author>", userLogin);
                // A check-in comment that cannot be read is left out and does not fail the backup.
                // When it is present, it is HTML-encoded so it stays text inside the XML.
                try
                {
                    string checkinComment = m_spVersion.CheckInComment;
                    if (checkinComment != null)
                    {
                        strMeta.AppendFormat("<CheckinComment>{0}</CheckinComment>", SPEncode.HtmlEncode(checkinComment));
                    }
                }
                catch (Exception)
                {
                }

                // A one-character separator made from a single ASCII byte. It temporarily replaces
                // semicolons inside values so the split below does not cut them apart.
                bSep = new byte[] { 20 };
                enc = System.Text.Encoding.ASCII;
                cSep = new char[enc.GetCharCount(bSep, 0, bSep.Length)];
                enc.GetChars(bSep, 0, bSep.Length, cSep, 0);
                sSep = new string(cSep);

                // Only the text before the first "</html>" is parsed. A response without that tag
                // fails the backup.
                int i_startHTML = Publish.ResponseStub.IndexOf("</html>");
                String c_response = "";
                if (i_startHTML > -1)
                {
                    c_response = Publish.ResponseStub.Substring(0, i_startHTML);
                }
                else
                {
                    exmsg = string.Format("Error backing version '{0}' of file '{1}'.\n\n", this.GetVersionString(m_spVersion), m_spVersion.File.Name);
                    
					errExceptionMsg = exmsg + "Cannot find proper HTML tags.";
                    return -1;
                }
                // Each "meta_info=" marker starts a new segment of field data in the response.
                String[] searchTerms = System.Text.RegularExpressions.Regex.Split(c_response, "meta_info=");
                string pattern = @"[\r\n]+";
                bool bFirstSegment = true;

                // The first segment is the text before the first "meta_info=" marker; bFirstSegment skips
                // it, and every later segment adds its own TotalFields tag.
                foreach (string result in searchTerms)
                {         
                    if (bFirstSegment == false)
                    {
                        // Removes every tag with a non-greedy match, so only the text between tags
                        // is left.
                        String tagless = System.Text.RegularExpressions.Regex.Replace(result, @"\<.*?>", "", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
                        // For wiki pages the literal "&#194;" entity text is also removed from the
                        // values.
                        if (aListType == "Wiki Page Library")
                            tagless = System.Text.RegularExpressions.Regex.Replace(tagless, @"&#194;", "");

                        // Runs of semicolons become the separator. Newline runs then become single
                        // semicolons, so each line of the response turns into one token.
                        String myValue = System.Text.RegularExpressions.Regex.Replace(tagless, @"[;]+", sSep);
                        String myReplacement = System.Text.RegularExpressions.Regex.Replace(myValue, pattern, ";");
                        String[] values = System.Text.RegularExpressions.Regex.Split(myReplacement, ";");

                        bool haveField = false;
                        string fieldName = "";
                        // totalIndex restarts at 0 in each segment. Field numbering therefore
                        // begins again at Field_0 for every segment, and each segment writes its
                        // own TotalFields.
                        int valueIndex = 0, totalIndex = 0;
                        // Tokens are paired by position. For example, the tokens a, b, c, d, e
                        // produce Field_0 with name b and value c, and Field_1 with name d and
                        // value e, so TotalFields is 2. A token starting with "document_name=" is
                        // not counted and clears haveField, so the token after it can only become
                        // a name.
                        foreach (String item in values)
                        {
                            valueIndex += 1;
                            if (item.StartsWith("document_name="))
                            {
                                valueIndex -= 1;
                                haveField = false;
                            }
                            else
                            {
                                if (haveField == true && valueIndex % 2 != 0)
                                {
                                    strMeta.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", totalIndex, fieldName, totalIndex);
                                    // Turns the separator back into semicolons, giving the value
                                    // its original text.
                                    strMeta.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", totalIndex, item.Replace(sSep, ";"), totalIndex);
                                    totalIndex += 1;
                                }

                                haveField = true;
                                fieldName = item;
                            }
                        }
                        strMeta.AppendFormat("<TotalFields>{0}</TotalFields>", totalIndex.ToString());
                    }
                    bFirstSegment = false;
                }
					// Closes the root element only inside this block. In the object-model case no
					// XML at all is produced.
					strMeta.Append("</FileMetaData>");
				}

				// The XML is encoded as UTF-16 and prefixed with its byte length as a 4-byte uint
				// in the machine's byte order. For example, 100 characters give 200 bytes, a
				// prefix value of 200 and a 204-byte fileMetaData.
				byte[] MetaItemsInfo = new System.Text.UnicodeEncoding().GetBytes(strMeta.ToString());

              byte[] metaInfoLengthBytes = System.BitConverter.GetBytes((uint)MetaItemsInfo.Length);
              fileMetaData = new byte[metaInfoLengthBytes.Length + MetaItemsInfo.Length];
              metaInfoLengthBytes.CopyTo(fileMetaData, 0);
              MetaItemsInfo.CopyTo(fileMetaData, metaInfoLengthBytes.Length);

                byte[] versionData = null;
                // Non-DM versions at or above the threshold are read in chunks through Publish.
                // With a threshold of 0, every non-DM version takes this path.
                if (m_bIsDM == false && m_spVersion.Size >= m_nLargeFileSizeThresholdVal)
                {
                    string nURL = "";
                    // Knowledge-base and wiki items are read from the current file URL. Every
                    // other list uses the version's own URL.
                    if (((int)m_spVersion.File.Item.ParentList.BaseTemplate) == (int)VersionListType.KnowledgeBase || ((int)m_spVersion.File.Item.ParentList.BaseTemplate) == (int)VersionListType.WikiPageLibrary)
                        nURL = m_spVersion.File.ParentFolder.ParentWeb.Url + "/" + m_spVersion.File.Url;
                    else
                        nURL = m_spVersion.File.ParentFolder.ParentWeb.Url + "/" + m_spVersion.Url;

                    // The stream in m_FileInStream is passed by reference, so the chunked read can
                    // leave it set on this object. A result of -1 returns at once, keeping the
                    // message it wrote into errExceptionMsg.
                    int ret = Publish.ReadFileDataInChunks(ref errExceptionMsg, ref versionData, ref nURL, true, ref m_FileInStream);
                    if (-1 == ret)
                        return -1;
                    // A return of 1 from the chunked read is treated as a read failure, and nReadInChunks
                    // is reset so the method reports no chunked data.
                    if (1 == ret)
                    {
                        errExceptionMsg = "Error reading file. Could not read data for file....[" + m_spFile.ServerRelativeUrl + "]";
                        nReadInChunks = 0;
                        return -1;
                    }

                    // Marks the chunked path, so the method returns 1.
                    nReadInChunks = 1;
                }
                else
                {
                    // For knowledge-base and wiki lists, the current file content is stored
                    // instead of the version's content.
                    if (((int)(m_spVersion.File.Item.ParentList.BaseTemplate)) == (int)VersionListType.KnowledgeBase || ((int)m_spVersion.File.Item.ParentList.BaseTemplate) == (int)VersionListType.WikiPageLibrary)
                    {
                        versionData = new Byte[m_spVersion.File.OpenBinary().Length];
                        m_spVersion.File.OpenBinary().CopyTo(versionData, 0);
                    }
                    else
                    {
                        // If the version's content cannot be opened, the current file content is
                        // stored in its place and the backup still succeeds.
                        try
                        {
                            versionData = new Byte[m_spVersion.OpenBinary().Length];
                            m_spVersion.OpenBinary().CopyTo(versionData, 0);
                        }
                        catch
                        {
                            versionData = new Byte[m_spVersion.File.OpenBinary().Length];
                            m_spVersion.File.OpenBinary().CopyTo(versionData, 0);
                        }
                    }
                }


                // fileData layout: the direct-dip bytes first, then the version bytes. For
                // example, 10 dip bytes and 500 version bytes give 510 bytes, with the version
                // starting at offset 10.
                int ntheDataLen = spdirectdipdata != null ? spdirectdipdata.Length : 0;
                int ntheDataLen1 = ntheDataLen + versionData.Length;
				
                fileData = new byte[ntheDataLen1];
                if (spdirectdipdata != null && spdirectdipdata.Length > 0)
                    spdirectdipdata.CopyTo(fileData, 0);

                versionData.CopyTo(fileData, ntheDataLen);

                // itemAttributes uses a separator built from a different single byte than the one
                // used in the field parsing above.
                bSep = new byte[] { 18 };
                enc = System.Text.Encoding.ASCII;
                cSep = new char[enc.GetCharCount(bSep, 0, bSep.Length)];
                enc.GetChars(bSep, 0, bSep.Length, cSep, 0);
                sSep = new string(cSep);
                
                // Produces version string, login, file name and size joined by the separator, for
                // example "2.0", sep, "NOT_AVAILABLE", sep, "a.docx", sep, "1024".
                itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                    sVersionHistoryID, sSep,
                    userLogin, sSep,
                    m_spVersion.File.Name, sSep,
                    m_spVersion.Size.ToString());
                // If the creator's SID cannot be read, sUserSID keeps the value the caller passed
                // in.
                try
                {
                    sUserSID = m_spVersion.CreatedBy.Sid;
                }
                catch (Exception exsid)
                {
                  string ej = exsid.ToString();
                }
                bSep = null;
                cSep = null;
                sSep = null;
                MetaItemsInfo = null;
                metaInfoLengthBytes = null;
                strMeta = null;
            }
            catch (Exception exc)
            {
                // Any exception anywhere in the backup becomes -1, with the version, the file name
                // and the full exception text in errExceptionMsg.
                string exmsg = string.Format("Error backing version '{0}' of file '{1}'.\n\n", this.GetVersionString(m_spVersion), m_spVersion.File.Name);
                errExceptionMsg = exmsg + exc.ToString();
                return -1;
            }
			
			// Returns 1 only when the version content was read through the chunked path (nReadInChunks
			// set to 1), 0 when it was loaded fully into memory, and -1 on any failure, with the
			// reason in errExceptionMsg.
			return ((1L == nReadInChunks) ? 1 : 0);
        }
        /// <summary>
        /// Returns a web part's XML from shared storage through the web part pages service bound to
        /// the given web. guidVal must parse as a Guid, otherwise the constructor throws.
        /// </summary>
        private string GetWebPart(string guidVal, string pageUrl, SPWeb web)
        {
            WebPartPagesWebService pw = new WebPartPagesWebService(web);

            Guid guid = new Guid(guidVal);
          return pw.GetWebPart(pageUrl, guid, Storage.Shared);
        }
		/// <summary>
		/// Backs up m_spFile as a web metadata document. File properties go into XML, every shared
		/// web part that can be fetched goes in as encoded XML, and the whole file content is
		/// loaded into fileData. It returns 0 or -1.
		/// </summary>
		private int BackupWebMetaDataFile(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
		{
			// Both names keep this placeholder when the user is null or cannot be read, so a
			// missing author or editor never fails the backup.
			string userLogin = "NOT_AVAILABLE";
            string modifiedUser = "NOT_AVAILABLE";

            try
            {
                if (m_spFile.Author != null)
                    userLogin = m_spFile.Author.LoginName;
            }
            catch (Exception)
            {
            }

            try
            {
                if (m_spFile.ModifiedBy != null)
                    modifiedUser = m_spFile.ModifiedBy.LoginName;
            }
            catch (Exception)
            {
            }

            try
            {
                System.Text.StringBuilder strMeta = new System.Text.StringBuilder();
                // TimeCreated is converted to UTC, while TimeLastModified is written as returned.
                string MetaInfo = "<FileMetaData><Name>" + m_spFile.Name + "</Name><Author>" +
                    SPEncode.HtmlEncode(userLogin) + "</Author><ModifiedBy>" + SPEncode.HtmlEncode(modifiedUser) + "</ModifiedBy>" +
                    "<Size>" + m_spFile.TotalLength.ToString() + "</Size><Url>" + m_spFile.Url +
                    "</Url><ServerRelativeUrl>" + m_spFile.ServerRelativeUrl + 
                    "</ServerRelativeUrl><Version>" + GetVersionString(m_spFile) + "</Version><TimeCreated>" +
                    m_spFile.TimeCreated.ToUniversalTime().ToString() + "</TimeCreated>" +
                    "<TimeLastModified>" + m_spFile.TimeLastModified.ToString() +
                    "</TimeLastModified><UserEmail>" + m_spDocUser.Email.ToString() +
                    "</UserEmail>";

                strMeta.Append(MetaInfo);
                strMeta.Append("<ParentListType>WebMetaDataFolder</ParentListType>");
                strMeta.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                strMeta.Append("<FileType>WebMetaDataDocument</FileType>");

                // Backing up WebParts data
                int nUniqueWebPartCount = 0;

                SPWeb web = m_spFile.ParentFolder.ParentWeb;

                SPWebPartCollection webPartCollection = null;
                bool bHaveWebParts = true;
                // If the collection cannot be fetched, the page is treated as having no web parts
                // and TotalWebParts is written as 0.
                try
                {
                    webPartCollection = web.GetWebPartCollection(m_spFile.Name, Storage.Shared);
                }
                catch (Exception)
                {
                    //Most probably there is no web-parts on this document
                    bHaveWebParts = false;
                }

                if (bHaveWebParts)
                {
                    System.Web.Configuration.AuthenticationMode authMode = AuthenticationMode.None;
                    bool bFoundUserOnWeb = false;
                    bool bFoundUserOnWebApp = false;
                    bool bRollbackCheckoutOption = false;
                    // As in the version backup, a failure here is only logged and the defaults are
                    // kept.
                    if (!GetAuthenticationMode(ref authMode, ref bRollbackCheckoutOption, ref bFoundUserOnWeb, ref bFoundUserOnWebApp, ref errExceptionMsg))
                    {
                        EvEventLogger.Instance.Debug(3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", errExceptionMsg);
                    }
                    string wName = webPartCollection.Storage.ToString();

                    string pageUrl = web.Url + "/" + m_spFile.Name;

                    FPSEHandler.FPSEPublish publish = new FPSEHandler.FPSEPublish();
                    publish.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_nJobId, m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(authMode), bRollbackCheckoutOption, bFoundUserOnWeb, bFoundUserOnWebApp);

                    //Enumerate through all the WebParts
                    foreach (WebPart wPart in webPartCollection)
                    {
                        Guid webPartGuid = wPart.StorageKey;
                        string strWebPartGuid = webPartGuid.ToString();
                        string webPartXML = "";
                        try
                        {
                            // A web part whose XML cannot be fetched is skipped without increasing
                            // the count, so the WebPart_N numbering stays without gaps.
                            webPartXML = GetWebPart(strWebPartGuid, pageUrl, web);
                        }
                        catch (Exception)
                        {
                            //Cannot backup this particular web part
                            continue;
                        }

                        string sWPGUIDNode = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>", nUniqueWebPartCount, strWebPartGuid, nUniqueWebPartCount);
                        // The web part XML is HTML-encoded so it sits inside the element as text
                        // and not as nested markup.
                        string sWPDataNode = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>", nUniqueWebPartCount, SPEncode.HtmlEncode(webPartXML), nUniqueWebPartCount);

                        strMeta.Append(sWPGUIDNode);
                        strMeta.Append(sWPDataNode);

                        nUniqueWebPartCount++;
                    }
                }

                // Written even when there are no web parts, so a reader always finds the count.
                strMeta.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", nUniqueWebPartCount);
                //end-Backing of WebParts data

                strMeta.Append("</FileMetaData>");

                // Same framing as the version backup: a 4-byte length, then the UTF-16 XML.
                byte[] MetaInfo2 = new System.Text.UnicodeEncoding().GetBytes(strMeta.ToString());
                byte[] MetaInfoLen2 = System.BitConverter.GetBytes((uint)MetaInfo2.Length);
                fileMetaData = new byte[MetaInfoLen2.Length + MetaInfo2.Length];
                MetaInfoLen2.CopyTo(fileMetaData, 0);
                MetaInfo2.CopyTo(fileMetaData, MetaInfoLen2.Length);

                // The whole file is read into memory here. The large-file threshold is not checked
                // on this path.
                fileData = new byte[m_spFile.OpenBinary().Length];
                m_spFile.OpenBinary().CopyTo(fileData, 0);

                byte[] bSep = new byte[] { 18 };
                System.Text.Encoding enc = System.Text.Encoding.ASCII;
                char[] cSep = new char[enc.GetCharCount(bSep, 0, bSep.Length)];
                enc.GetChars(bSep, 0, bSep.Length, cSep, 0);
                string sSep = new string(cSep);

                // Starts with the version string followed by "!" and then the separator, for
                // example "1.0!", sep, login, sep, name, sep, length.
                itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                    GetVersionString(m_spFile), sSep,
                    userLogin, sSep,
                    m_spFile.Name, sSep,
                    m_spFile.TotalLength.ToString());
                bSep = null;
                cSep = null;
                sSep = null;
                MetaInfo2 = null;
                MetaInfoLen2 = null;
                strMeta = null;
            }
            catch (Exception exc)
            {
                string exmsg = string.Format("Error backing up web meta-data file.\n\n");
                errExceptionMsg = exmsg + exc.ToString();
                return -1;
            }

            return 0;
        }
		/// <summary>
		/// Backs up the area listing named by m_idAreaListing. Both fileMetaData and fileData hold
		/// length-prefixed UTF-16 XML. The listing's properties are stored in fileData because it
		/// has no file content.
		/// </summary>
		private int BackupAreaListing(ref string errExceptionMsg, ref string
				itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            string userLogin = "NOT_AVAILABLE";
            string modifiedUser = "NOT_AVAILABLE";
            // An empty id returns -1 without setting errExceptionMsg.
            if (m_idAreaListing.Length == 0)
                return -1;

            // This parse runs outside the try block, so a malformed id throws to the caller and
            // does not return -1.
            Guid listingGUID = new Guid(m_idAreaListing);
            // A null result means the lookup failed, and the reason is copied from LastError.
            AreaListingData areaListingData = CVArea.Instance.GetAreaListingData(listingGUID);
            if (areaListingData == null)
            {
              errExceptionMsg = CVArea.Instance.LastError;
                return -1;
            }

            // userLogin is never taken from the listing, so Author stays "NOT_AVAILABLE". Only
            // ModifiedBy can take a real name.
            if (areaListingData.LastModifiedBy.Length != 0)
                modifiedUser = areaListingData.LastModifiedBy;

            try
            {
                System.Text.StringBuilder strMeta = new System.Text.StringBuilder();
                System.Text.StringBuilder vMetaData = new System.Text.StringBuilder();

                // Size, ServerRelativeUrl and Version do not apply to a listing and are written as
                // "NOT_AVAILABLE". Both dates are converted to UTC.
                string MetaInfo = "<FileMetaData><Name>" + SPEncode.HtmlEncode(areaListingData.Title) + "</Name><Author>" +
                    SPEncode.HtmlEncode(userLogin) + "</Author><ModifiedBy>" + SPEncode.HtmlEncode(modifiedUser) + "</ModifiedBy>" +
                    "<Size>NOT_AVAILABLE</Size><Url>" + SPEncode.HtmlEncode(areaListingData.url) +
                    "</Url><ServerRelativeUrl>NOT_AVAILABLE</ServerRelativeUrl>" +
                    "<Version>NOT_AVAILABLE</Version><TimeCreated>" +
                    areaListingData.CreationDate.ToUniversalTime().ToString() + "</TimeCreated>" +
                    "<TimeLastModified>" + areaListingData.LastModified.ToUniversalTime().ToString() +
                    "</TimeLastModified><UserEmail>" + SPEncode.HtmlEncode(areaListingData.PersonEmail) +
                    "</UserEmail>";

                strMeta.Append(MetaInfo);
                strMeta.Append("<ParentType>AreaListingFolder</ParentType>");
                strMeta.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                strMeta.Append("<FileType>AreaListing</FileType>");
                strMeta.Append("</FileMetaData>");

                // Each property is read in its own try block. A property that throws leaves out
                // only its own element, and the rest of the listing is still backed up.
                vMetaData.Append("<FileData>");
                string strTarget;
                try
                {
                    strTarget = areaListingData.AppearanceDate.ToString();
                    vMetaData.AppendFormat("<AppearanceDate>{0}</AppearanceDate>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.AreaID.ToString();
                    vMetaData.AppendFormat("<AreaID>{0}</AreaID>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Title;
                    vMetaData.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Bool1.ToString();
                    vMetaData.AppendFormat("<Bool1>{0}</Bool1>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Bool2.ToString();
                    vMetaData.AppendFormat("<Bool2>{0}</Bool2>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Bool3.ToString();
                    vMetaData.AppendFormat("<Bool3>{0}</Bool3>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Datetime1.ToString();
                    vMetaData.AppendFormat("<Datetime1>{0}</Datetime1>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Description;
                    vMetaData.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.ExpirationDate.ToString();
                    vMetaData.AppendFormat("<ExpirationDate>{0}</ExpirationDate>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Int1.ToString();
                    vMetaData.AppendFormat("<Int1>{0}</Int1>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Int2.ToString();
                    vMetaData.AppendFormat("<Int2>{0}</Int2>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Int3.ToString();
                    vMetaData.AppendFormat("<Int3>{0}</Int3>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.LargeIconUrl;
                    vMetaData.AppendFormat("<LargeIconUrl>{0}</LargeIconUrl>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.ListingID.ToString();
                    vMetaData.AppendFormat("<ListingID>{0}</ListingID>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.NText1;
                    vMetaData.AppendFormat("<NText1>{0}</NText1>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.NVarChar1;
                    vMetaData.AppendFormat("<NVarChar1>{0}</NVarChar1>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.NVarChar2;
                    vMetaData.AppendFormat("<NVarChar2>{0}</NVarChar2>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.NVarChar3;
                    vMetaData.AppendFormat("<NVarChar3>{0}</NVarChar3>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.NVarChar4;
                    vMetaData.AppendFormat("<NVarChar4>{0}</NVarChar4>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Order.ToString();
                    vMetaData.AppendFormat("<Order>{0}</Order>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.PersonEmail;
                    vMetaData.AppendFormat("<PersonEmail>{0}</PersonEmail>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.PersonGuid.ToString();
                    vMetaData.AppendFormat("<PersonGuid>{0}</PersonGuid>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.PersonPreferredName;
                    vMetaData.AppendFormat("<PersonPreferredName>{0}</PersonPreferredName>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.SmallIconUrl;
                    vMetaData.AppendFormat("<SmallIconUrl>{0}</SmallIconUrl>", SPEncode.HtmlEncode(strTarget));
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Type.ToString();
                    vMetaData.AppendFormat("<Type>{0}</Type>", strTarget);
                }
                catch (Exception)
                {
                }
                try
                {
                    strTarget = areaListingData.Status.ToString();
                    vMetaData.AppendFormat("<Status>{0}</Status>", strTarget);
                }
                catch (Exception)
                {
                }
                vMetaData.Append("</FileData>");

                // Both buffers are framed the same way: a 4-byte uint byte length followed by the
                // UTF-16 bytes.
                byte[] MetaInfo2 = new UnicodeEncoding().GetBytes(strMeta.ToString());
                byte[] MetaInfoLen2 = BitConverter.GetBytes((uint)MetaInfo2.Length);
                byte[] vMeta = new UnicodeEncoding().GetBytes(vMetaData.ToString());
                byte[] vMetaLen = BitConverter.GetBytes((uint)vMeta.Length);

                fileMetaData = new byte[MetaInfoLen2.Length + MetaInfo2.Length];
                MetaInfoLen2.CopyTo(fileMetaData, 0);
                MetaInfo2.CopyTo(fileMetaData, MetaInfoLen2.Length);

                // For example, a 300-character FileData string gives 600 bytes, so fileData is 604
                // bytes long.
                fileData = new byte[vMetaLen.Length + vMeta.Length];
                vMetaLen.CopyTo(fileData, 0);
                vMeta.CopyTo(fileData, vMetaLen.Length);

                byte[] bSep = new byte[] { 18 };
                System.Text.Encoding enc = System.Text.Encoding.ASCII;
                char[] cSep = new char[enc.GetCharCount(bSep, 0, bSep.Length)];
                enc.GetChars(bSep, 0, bSep.Length, cSep, 0);
                string sSep = new string(cSep);

                // Fixed "1!" in front and "0" in the size position, for example "1!", sep,
                // "NOT_AVAILABLE", sep, title, sep, "0".
                itemAttributes = string.Format("1!{0}{1}{2}{3}{4}0",
                    sSep,
                    userLogin, sSep,
                    areaListingData.Title, sSep);
                bSep = null;
                cSep = null;
                sSep = null;
                vMeta = null;
                vMetaLen = null;
                vMetaData = null;
                MetaInfo2 = null;
                MetaInfoLen2 = null;
                strMeta = null;
            }
            catch (Exception exc)
            {
                string exmsg = string.Format("Error backing up Area Listing.\n\n");
                errExceptionMsg = exmsg + exc.ToString();
                return -1;
            }

            return 0;
        }

		// public members
		public int Initialize(
			ref string errExceptionMsg,
			string sAgentDirectory,
			string sBaseDirectory,
			string sInstance,
			string sAppName,
			int iAppType,
			long nJobId,
			int iDebugLevel,
			bool bBackupAllVersions,
			bool bBackupAlerts,
			long nLargeFileSizeThresholdVal,
            string sUserName,
            string sPassword)
		{
			// Any exception while setting up returns -1 with the exception text. Fields assigned
			// before the failure keep their new values.
			try
			{
				// The logger is set up first so that later steps, and the backup methods, can log
				// under this job's application, instance and job id.
				EvEventLogger.Instance.Initialize(sAppName,sInstance,nJobId);
				
				// note: SeqId is insured by the engine - trust the engine SeqId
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
				
				System.Text.Encoding enc = System.Text.Encoding.ASCII;
				byte[] bSep;
				char[] cSep;
				// Builds the one-character separator kept for file-name and version strings, from
				// the same byte the version metadata parser uses.
				bSep = new byte[] { 20 };
				enc = System.Text.Encoding.ASCII;
				cSep = new char[enc.GetCharCount(bSep, 0, bSep.Length)];
				enc.GetChars(bSep, 0, bSep.Length, cSep, 0);
				m_asciiSepFileNameVersionString = new string(cSep);
				// Compared against the version size in the version backup to choose between a
				// chunked read and an in-memory read.
				m_nLargeFileSizeThresholdVal = nLargeFileSizeThresholdVal;
                
                m_sUserName = sUserName;
                m_sPassword = sPassword;
                // These probes run after the credentials are stored. Their results decide whether
                // the backups use the object model and the export interface.
                m_bIsUseOMAPIForBackup = IsUseOMAPI();
                m_bIsUseExportInterfaceForASPXFileBackup = IsUseExportAPIForASPXFileBackup();
                
                m_iGetItemCollRetryCount = GetSP2k3ItemCollRetryCount();
           }
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}

            return (0);
        }

        /// <summary>
        /// True only when the folder reports a containing document library id other than
        /// Guid.Empty. An exception gives false.
        /// </summary>
        public virtual bool IsDocumentLibrary(SPFolder folder)
        {
            try
            {
                Guid oldList = folder.ContainingDocumentLibrary;
                if (oldList == Guid.Empty)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for lists whose base type is DocumentLibrary and whose template
        /// IsSupportedGallery does not accept. An exception gives false.
        /// </summary>
        public virtual bool IsDocumentLibrary(SPList list)
        {
           try
           {
              if (list.BaseType == SPBaseType.DocumentLibrary && IsSupportedGallery(list.BaseTemplate) == false)
              {
                  return true;
              }
           }
           catch (Exception)
           {
           }
           return false;
        }
	}
}
