/*
 * Builds XML metadata for SharePoint areas, webs and single document versions, and hands it back
 * as byte buffers for the backup stream. BackupArea and BackupWeb each fill a <FolderMetaData>
 * document, wrapping almost every property read in its own try so one unreadable property drops
 * only that element, then pack the UTF-16 text behind a four-byte length. BackupVersionWithDD
 * first gets the version's document rows through the CSingletonSPSQLConnection singleton
 * (GetBackupVersionDataWithDD), then builds <FileMetaData> by parsing an FPSEPublish response
 * (GetBackupFileVersionMetadata). The methods share class state rather than parameters: m_spWeb
 * for the web being backed up, and m_spVersion, m_currentListType and m_currentOtherListTypeName
 * for the version, so callers must set these first. The registry helpers at the end read
 * per-instance switches and counts, falling back to the given defaults when a key is absent.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;
using SPDocInterface;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.Win32;

using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using SPSQLConnection;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Microsoft.SharePointPortalServer.WebQueryService;


namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup, IDisposable
    {
        //
        // List types handled by the version history backup
        //
        private enum VersionListType
        {
            /// <summary>
            /// The values are compared with the int m_currentListType in
            /// GetBackupFileVersionMetadata; OtherList makes that method fail, and a type number
            /// not listed here keeps the default label "Document Library".
            /// </summary>
            DocumentLibrary = 0,
            PictureLibrary = 1,
            XmlFormLibrary = 3,
            OtherList = 4,
            WikiPageLibrary = 119,
            DataConnectionLibrary = 130,
            HomePageLibrary = 212,
            ReportLibrary = 433,
            PagesLibrary = 850,
            KnowledgeBase = 1010,
            TranslationManagementLibrary = 1300,
            SlideLibrary = 2100
        }

        //
        // Backup the area information (needed for SP2k3)
        //
        // Inputs:  data - area data that will be backed up
        // Outputs: folderData - has web meta-data
        //          errExceptionMsg   - error message from SPAgent's point of view
        // Ret val: 0 if success, -1 if an  error encountered
        //
        private int BackupArea(AreaData data, string sParentURL, 
                                ref string errExceptionMsg, ref byte[] folderData)
        {
            // The whole document is built in one StringBuilder and only turned into bytes at the
            // end, so an exception outside the per-property guards leaves folderData untouched.
            StringBuilder sb = new StringBuilder();
            string tmpStr;
            byte[] tempbuff;
            byte[] lenbuf;

            string errMsg;

            try
            {
                tmpStr = "<FolderMetaData><Type>Area</Type>";
                sb.Append(tmpStr);

                sb.AppendFormat("<Url>{0}</Url>", data.WebUrl);
                // SPVersion is written before the optional fields so every area document carries
                // it even when most properties fail to read.
                sb.Append("<SPVersion>" + this.GetSPVersion().ToString() + "</SPVersion>");

                // Appearance Date
                try
                {
                    // Each property read sits in its own try: if one getter or ToString throws,
                    // only that element is missing and the rest of the document is still produced.
                    tmpStr = data.AppearanceDate.ToString();
                    sb.AppendFormat("<AppearanceDate>{0}</AppearanceDate>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Area ID
                try
                {
                    tmpStr = data.AreaID.ToString();
                    sb.AppendFormat("<AreaID>{0}</AreaID>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Area Name
                try
                {
                    tmpStr = data.AreaName;
                    // Free-text values such as names, descriptions and URLs go through
                    // SPEncode.HtmlEncode so characters like '<' and '&' cannot break the
                    // surrounding XML.
                    sb.AppendFormat("<AreaName>{0}</AreaName>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Bool1
                try
                {
                    tmpStr = data.Bool1.ToString();
                    sb.AppendFormat("<Bool1>{0}</Bool1>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Bool2
                try
                {
                    tmpStr = data.Bool2.ToString();
                    sb.AppendFormat("<Bool2>{0}</Bool2>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Bool3
                try
                {
                    tmpStr = data.Bool3.ToString();
                    sb.AppendFormat("<Bool3>{0}</Bool3>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Creation Date
                try
                {
                    tmpStr = data.CreationDate.ToString();
                    sb.AppendFormat("<CreationDate>{0}</CreationDate>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // DateTime1
                try
                {
                    tmpStr = data.Datetime1.ToString();
                    sb.AppendFormat("<Datetime1>{0}</Datetime1>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Depth
                try
                {
                    tmpStr = data.Depth.ToString();
                    sb.AppendFormat("<Depth>{0}</Depth>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Description
                try
                {
                    tmpStr = data.Description;
                    sb.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Expiration Date
                try
                {
                    tmpStr = data.ExpirationDate.ToString();
                    sb.AppendFormat("<ExpirationDate>{0}</ExpirationDate>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Honor Order
                try
                {
                    tmpStr = data.HonorOrder.ToString();
                    sb.AppendFormat("<HonorOrder>{0}</HonorOrder>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Inherit URL
                try
                {
                    tmpStr = data.InheritUrl.ToString();
                    sb.AppendFormat("<InheritUrl>{0}</InheritUrl>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Int1
                try
                {
                    tmpStr = data.Int1.ToString();
                    sb.AppendFormat("<Int1>{0}</Int1>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Int2
                try
                {
                    tmpStr = data.Int2.ToString();
                    sb.AppendFormat("<Int2>{0}</Int2>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Int3
                try
                {
                    tmpStr = data.Int3.ToString();
                    sb.AppendFormat("<Int3>{0}</Int3>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // IsPublicNav
                try
                {
                    tmpStr = data.IsPublicNav.ToString();
                    sb.AppendFormat("<IsPublicNav>{0}</IsPublicNav>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Large Icon URL
                try
                {
                    tmpStr = data.LargeIconUrl;
                    sb.AppendFormat("<LargeIconUrl>{0}</LargeIconUrl>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Last Modified
                try
                {
                    tmpStr = data.LastModified.ToString();
                    sb.AppendFormat("<LastModified>{0}</LastModified>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Listing Count
                try
                {
                    tmpStr = data.ListingCount.ToString();
                    sb.AppendFormat("<ListingCount>{0}</ListingCount>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Navigation
                try
                {
                    tmpStr = data.Navigation.ToString();
                    sb.AppendFormat("<Navigation>{0}</Navigation>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // NText1
                try
                {
                    tmpStr = data.NText1;
                    sb.AppendFormat("<NText1>{0}</NText1>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // NVarChar1
                try
                {
                    tmpStr = data.NVarChar1;
                    sb.AppendFormat("<NVarChar1>{0}</NVarChar1>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // NVarChar2
                try
                {
                    tmpStr = data.NVarChar2;
                    sb.AppendFormat("<NVarChar2>{0}</NVarChar2>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                   // Go ahead and move on
                }

                // NVarChar3
                try
                {
                    tmpStr = data.NVarChar3;
                    sb.AppendFormat("<NVarChar3>{0}</NVarChar3>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // NVarChar4
                try
                {
                    tmpStr = data.NVarChar4;
                    sb.AppendFormat("<NVarChar4>{0}</NVarChar4>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Order
                try
                {
                    tmpStr = data.Order.ToString();
                    sb.AppendFormat("<Order>{0}</Order>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Owner
                try
                {
                    tmpStr = data.Owner;
                    sb.AppendFormat("<Owner>{0}</Owner>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Owner Email
                try
                {
                    tmpStr = data.OwnerEmail;
                    sb.AppendFormat("<OwnerEmail>{0}</OwnerEmail>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Owner GUID
                try
                {
                    tmpStr = data.OwnerGuid.ToString();
                    sb.AppendFormat("<OwnerGuid>{0}</OwnerGuid>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Owner Picure
                try
                {
                    tmpStr = data.OwnerPicture;
                    sb.AppendFormat("<OwnerPicture>{0}</OwnerPicture>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Parent ID
                try
                {
                    tmpStr = data.ParentID.ToString();
                    sb.AppendFormat("<ParentID>{0}</ParentID>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Parent URL
                try
                {
                    // ParentURL comes from the sParentURL argument, not from the area data, so the
                    // caller decides which parent this area is restored under.
                    sb.AppendFormat("<ParentURL>{0}</ParentURL>", sParentURL);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Small Icon URL
                try
                {
                    tmpStr = data.SmallIconUrl;
                    sb.AppendFormat("<SmallIconUrl>{0}</SmallIconUrl>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // System
                try
                {
                    tmpStr = data.System.ToString();
                    sb.AppendFormat("<System>{0}</System>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Url Navigation
                try
                {
                    tmpStr = data.UrlNavigation;
                    sb.AppendFormat("<UrlNavigation>{0}</UrlNavigation>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Url Override
                try
                {
                    tmpStr = data.UrlOverride;
                    sb.AppendFormat("<UrlOverride>{0}</UrlOverride>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Web template
                try
                {
                    // The template is read from m_spWeb, not from the area data, so m_spWeb must
                    // already point at the web that hosts this area.
                    tmpStr = m_spWeb.WebTemplate;
                    sb.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }
                //
                // End of Web Attributes
                //
                sb.Append("</FolderMetaData>");
                // A trailing NUL character is part of the encoded text, so the receiver gets a
                // terminated UTF-16 string and the length prefix counts the terminator's two
                // bytes.
                sb.Append("\0");

                // Convert Sb to folderData byte[]
                tempbuff = System.Text.Encoding.Unicode.GetBytes(sb.ToString());
                // The prefix is the byte count of the UTF-16 text, not the character count: 99
                // characters of XML plus the NUL are 100 characters, 200 bytes, and folderData
                // becomes 204 bytes with the four-byte value 200 first.
                lenbuf = BitConverter.GetBytes((uint)tempbuff.Length);
                folderData = new byte[lenbuf.Length+tempbuff.Length];
                lenbuf.CopyTo(folderData, 0);
                tempbuff.CopyTo(folderData, lenbuf.Length);
                tempbuff = null;
                lenbuf = null;
            }
            catch (Exception ex)
            {
				// The message names the web from m_spWeb because the area data may not be
				// readable; the full exception text follows it for the agent's log.
				errMsg = string.Format("Error backing up Web '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = errMsg + ex.ToString();
                return -1;
            }

            return 0;
        }

        //
        // Added for SP2k3
        // retrieves the regional settings of the web site
        //
        // Outputs: errExceptionMsg - error messages
        //          xmlDataString - xml representation of web meta-data
        //
        protected virtual void GetRegionalSettings(ref string errExceptionMsg,
                                            ref StringBuilder xmlDataString)
        {
            // RegionalSettings is read before the try, so a failure there escapes without
            // errExceptionMsg being set.
            string tmpStr;
            SPRegionalSettings spRS = m_spWeb.RegionalSettings;
			string errMsg;
			try
            {
                // Locale 
                tmpStr = m_spWeb.Locale.LCID.ToString();
                // The locale is written as its numeric LCID, so a restore can rebuild the culture
                // from the number alone.
                xmlDataString.AppendFormat("<Locale>{0}</Locale>", tmpStr);
                
                // Collation
                tmpStr = spRS.Collation.ToString();
                xmlDataString.AppendFormat("<Collation>{0}</Collation>", tmpStr);                

                // Time24
                tmpStr = spRS.Time24.ToString();
                xmlDataString.AppendFormat("<Time24>{0}</Time24>", tmpStr);                

                // TimeZone
                tmpStr = spRS.TimeZone.ID.ToString();
                // Only the time zone's ID is stored; the ID is enough to select the same zone
                // again on restore.
                xmlDataString.AppendFormat("<TimeZone>{0}</TimeZone>", tmpStr);     

                // AdjustHijriDays
                tmpStr = spRS.AdjustHijriDays.ToString();
                xmlDataString.AppendFormat("<AdjustHijriDays>{0}</AdjustHijriDays>", tmpStr);

                // CalendarType
                tmpStr = spRS.CalendarType.ToString();
                xmlDataString.AppendFormat("<CalendarType>{0}</CalendarType>", tmpStr); 

            }
            catch (Exception ex)
            {
                errMsg = string.Format("Error Reading Regional Settings information for website '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = errMsg + ex.ToString();
                // The exception is rethrown; in BackupWeb this call has no guard of its own, so
                // the outer handler there replaces errExceptionMsg with its own text and the whole
                // web backup returns -1, unlike the single-property failures.
                throw ex;
            }
        }

        //
        // Added for SP2k3
        // retrieves the info about anonymous access to the web site
        //
        // Inputs: web - the web to get the permission
        // Outputs: xmlDataString - xml representation of web meta-data
        //
        protected virtual void BackupAnonymousProperties(
                                    ref Microsoft.SharePoint.SPWeb web,
                                    ref StringBuilder xmlDataString)
        {
            try
            {
                // Anonymous settings are only written for a web with its own permissions; for a
                // web that inherits them nothing is appended and the element is absent from the
                // document.
                if (!web.HasUniquePerm)
                    return;

                // Anonymous State                
                try
                {
                    // The enum is cast to its integer value, so the XML holds a number rather than
                    // the enum name.
                    long tmpLong = (int)m_spWeb.AnonymousState;
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", tmpLong);
                }
                catch (Exception)
                {
                    // Go ahead and move on
					ManagedLogging.EvEventLogger.Instance.DebugLvl(1, 
					ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, 
					MethodInfo.GetCurrentMethod().Name), MethodInfo.GetCurrentMethod().ReflectedType.FullName, 
					"Description: Error getting Anonymous state. ");
                }
            }
            catch (Exception)
            {
                // Go ahead and move on
				ManagedLogging.EvEventLogger.Instance.DebugLvl(9, 
				ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, 
				MethodInfo.GetCurrentMethod().Name), MethodInfo.GetCurrentMethod().ReflectedType.FullName, 
				"Exception: Cannot get Anonymous state.");
            }
        }






        // This function is different from SPAgent implementation. Added some 
        // new properties, like RegionalSettings, Navigation, etc
        //
        private int BackupWeb(ref string errExceptionMsg,
                              ref byte[] folderData)
        {
            // Builds the Type Web document from m_spWeb; property order here is the order elements
            // appear in the XML, with permissions and users appended last.
            StringBuilder sb = new StringBuilder();
            string tmpStr;
            string portalUrl;
            string portalName;
            byte[] tempbuff;
            byte[] lenbuf;

            string errMsg;            
            

            try
            {
                // Create metadata document
                tmpStr = "<FolderMetaData><Type>Web</Type>";
                sb.Append(tmpStr);

                sb.AppendFormat("<Url>{0}</Url>", m_spWeb.Url);
                sb.Append("<SPVersion>" + this.GetSPVersion().ToString() + "</SPVersion>");
                // ParentSiteUrl is the URL of the site collection that owns the web, taken from
                // m_spWeb.Site.
                sb.AppendFormat("<ParentSiteUrl>{0}</ParentSiteUrl>", m_spWeb.Site.Url);
               

                //
                // Note: we are skipping these ones because they are internal properties, it is 
                // not safe to restore these values
                // Author name, ID, Member's ID, LeadFormRowNo, ProjectID
                // ReorderingRequired
                //
                // Skipping Site object because there is no need to back up for Web Backup

                // Name
                try
                {
                    // Name is written without encoding while Title and Description below are
                    // encoded, so the two kinds of value are handled differently on restore.
                    tmpStr = m_spWeb.Name;
                    sb.AppendFormat("<Name>{0}</Name>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Title
                try
                {
                    tmpStr = SPEncode.HtmlEncode(m_spWeb.Title);
                    sb.AppendFormat("<Title>{0}</Title>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Description
                try
                {
                    tmpStr = SPEncode.HtmlEncode(m_spWeb.Description);
                    sb.AppendFormat("<Description>{0}</Description>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // AlternateHeader
                try
                {
                    tmpStr = m_spWeb.AlternateHeader;
                    sb.AppendFormat("<AlternateHeader>{0}</AlternateHeader>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                //Anonymous Properties properties
                BackupAnonymousProperties(ref m_spWeb, ref sb);

                // CurrencyLocaleID
                try
                {
                    // Each of these blocks follows the same rule as in BackupArea: a property that
                    // throws is skipped and the backup carries on.
                    tmpStr = m_spWeb.CurrencyLocaleID.ToString();
                    sb.AppendFormat("<CurrencyLocaleID>{0}</CurrencyLocaleID>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }



                // HasUniquePermissions
                try
                {
                    // HasUniquePerm is recorded here as well as being used above to decide whether
                    // anonymous settings are written, so a restore can tell why they may be
                    // missing.
                    tmpStr = m_spWeb.HasUniquePerm.ToString();
                    sb.AppendFormat("<HasUniquePerm>{0}</HasUniquePerm>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                

                // IncludeSupportingFolders
                try
                {
                    tmpStr = m_spWeb.IncludeSupportingFolders.ToString();
                    sb.AppendFormat("<IncludeSupportingFolders>{0}</IncludeSupportingFolders>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Language
                try
                {
                    tmpStr = m_spWeb.Language.ToString();
                    sb.AppendFormat("<Language>{0}</Language>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // WebTemplate
                try
                {
                    tmpStr = m_spWeb.WebTemplate;
                    sb.AppendFormat("<WebTemplate>{0}</WebTemplate>",
                            SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // WebTemplateId
                try
                {
                    // Both the template name and its numeric ID are stored; the name is encoded,
                    // the ID is a plain number.
                    tmpStr = m_spWeb.WebTemplateId.ToString();
                    sb.AppendFormat("<WebTemplateId>{0}</WebTemplateId>",
                            tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Configuration
                try
                {
                    tmpStr = m_spWeb.Configuration.ToString();
                    sb.AppendFormat("<Configuration>{0}</Configuration>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }





                ////////////////////////////////////////////////////////////////////
                //  Get Regional Settings properties
                ////////////////////////////////////////////////////////////////////
                GetRegionalSettings(ref errExceptionMsg, ref sb);

                ////////////////////////////////////////////////////////////////////
                // Nagivation properties                
                ////////////////////////////////////////////////////////////////////
                GetWebNavigationProperties(ref m_spWeb, ref sb, ref  errExceptionMsg);

                // PresenceEnabled //Server
                try
                {
                    // The regional settings and navigation helpers called just above append to the
                    // same builder, so their elements come before PresenceEnabled in the output.
                    tmpStr = m_spWeb.PresenceEnabled.ToString();
                    sb.AppendFormat("<PresenceEnabled>{0}</PresenceEnabled>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Theme
                try
                {
                    tmpStr = m_spWeb.Theme;
                    sb.AppendFormat("<Theme>{0}</Theme>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }
                
                //
                // Author Information
                //
                // Login Name
                try
                {
                    // Author login, display name and e-mail come from separate getters, so any one
                    // of them can be missing while the others are present.
                    tmpStr = m_spWeb.Author.LoginName;
                    sb.AppendFormat("<LoginName>{0}</LoginName>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Author Name
                try
                {
                    tmpStr = m_spWeb.Author.Name;
                    sb.AppendFormat("<DisplayName>{0}</DisplayName>", SPEncode.HtmlEncode(tmpStr));
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Author Email
                try
                {
                    tmpStr = m_spWeb.Author.Email;
                    sb.AppendFormat("<Email>{0}</Email>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                try
                {
                    // RequestAccess is written as the text of the boolean, "True" or "False".
                    tmpStr = m_spWeb.Permissions.RequestAccess.ToString();
                    sb.AppendFormat("<RequestAccess>{0}</RequestAccess>", tmpStr);
                }
                catch (Exception)
                {
                    //Go ahead and move on
                }

                try
                {
                    tmpStr = m_spWeb.Permissions.RequestAccessEmail;
                    sb.AppendFormat("<RequestAccessEmail>{0}</RequestAccessEmail>", tmpStr);
                }
                catch (Exception)
                {
                    //Go ahead and move on
                }

                // Portal Url and Portal Name
                try
                {
                    // IsRootWeb is written under the portal heading but does not depend on the
                    // portal values below.
                    tmpStr = m_spWeb.IsRootWeb.ToString();
                    sb.AppendFormat("<IsRootWeb>{0}</IsRootWeb>", tmpStr);
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Both values start empty so that a getter which throws leaves them empty and the
                // check below skips them.
                portalUrl = "";
                portalName = "";
                try
                {
                    portalUrl = m_spWeb.PortalUrl;
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                try
                {
                    portalName = m_spWeb.PortalName;
                }
                catch (Exception)
                {
                    // Go ahead and move on
                }

                // Portal URL and name are written only as a pair: if either is empty, neither
                // element appears.
                if (portalUrl != "" && portalName != "")
                {
                    sb.AppendFormat("<PortalUrl>{0}</PortalUrl>", 
					SPEncode.HtmlEncode(portalUrl));
                    sb.AppendFormat("<PortalName>{0}</PortalName>", 
					SPEncode.HtmlEncode(portalName));
                }
                //
                // End of Web Attributes
                //

                //
                // Web Permissions
                //
                this.GetWebPermissions(ref errExceptionMsg,ref sb);
                // Permissions and users are appended after all web attributes; an exception
                // escaping either helper reaches the outer handler and fails the whole web with
                // -1.
                this.GetWebUsers(ref errExceptionMsg, ref sb);
                //
                // End Web Permissions
                //
                sb.Append("</FolderMetaData>");
                // As in BackupArea, the NUL terminator is encoded with the text and counted in the
                // length prefix.
                sb.Append("\0");
                
                // Convert Sb to folderData byte[]
                tempbuff = System.Text.Encoding.Unicode.GetBytes(sb.ToString());
                // The four-byte prefix comes from BitConverter in the machine's byte order and
                // holds the UTF-16 byte count of the text, terminator included.
                lenbuf = BitConverter.GetBytes((uint)tempbuff.Length);
                folderData = new byte[lenbuf.Length+tempbuff.Length];
                lenbuf.CopyTo(folderData, 0);
                tempbuff.CopyTo(folderData, lenbuf.Length);
                tempbuff = null;
                lenbuf = null;
            }
            catch (Exception ex)
            {
                // On any failure folderData keeps whatever the caller passed in and the return
                // value -1 is the only signal besides errExceptionMsg.
                errMsg = string.Format("Error backing up Web '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = errMsg + ex.ToString();
                return -1;
            }

            return 0;
        }



        // Retrieves file (document-level) meta-data and version data
        // for any given version
        //
        // Inputs: file - the file to back up
        //         fileVersion - file version or null
        // Outputs: errExceptionMsg - error message (if any)
        //          fileData - version binary data, if false, errorMsg contains reason
        // Ret val: true for OK, false otherwise
        private bool GetBackupVersionDataWithDD(
                                ref string errExceptionMsg,
                                ref byte[] fileData,
                                SPFile file, SPFileVersion fileVersion,
                                bool isUIVersionBackup)
        {
            // Logs the file URL before anything else so a failure below can be matched to the file
            // in the debug log.
            ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "inside GetBackupVersionDataWithDD. File Name: " +file.Url, "");
            try
            {
                //
                // get ALL (!) required information from parameters
                string versionID;
                // With no fileVersion the current file itself is used; with one, the version's
                // file and the version's own string are used, so versionID always matches the
                // object being read.
                SPFile versionFile = file;
                if (fileVersion != null)
                {
                    versionFile = fileVersion.File;
                    versionID = GetVersionString(fileVersion);
                }
                else
                {
                    versionID = GetVersionString(versionFile);
                }

                //
                // more data that we need
                string ParentFolderURL = versionFile.ParentFolder.ServerRelativeUrl;
                string FileNameOnly = versionFile.Name;

                string siteID = versionFile.ParentFolder.ParentWeb.Site.ID.ToString();
                string webID = versionFile.ParentFolder.ParentWeb.ID.ToString();
                string DBVersion = "";
                string connectionStr = "";
                string SQL_DB = "";

                // The server-relative folder URL starts with '/', which is removed before it goes
                // into the query: "/sites/a/Shared Documents" becomes "sites/a/Shared Documents".
                if (ParentFolderURL.StartsWith("/"))
                {
                    ParentFolderURL = ParentFolderURL.Remove(0, 1);
                }

                // Folder and file names are put inside SQL string literals, so each single quote
                // is doubled first: "It's.doc" becomes "It''s.doc".
                string szSQLstr = string.Format(SQLQueries.backupDocumentQuery,
                                                DBVersion,
                                                ParentFolderURL.Replace("'", "''"),
                                                FileNameOnly.Replace("'", "''"),
                                                webID,
                                                siteID,
                                                SQL_DB,
                                                versionID);

                // One shared connection object serves every call; it is connected here for each
                // version and released at the end of the success path.
                CSingletonSPSQLConnection sqlConnection = CSingletonSPSQLConnection.GetInstance();
                string connectErrMsg = "";
                bool bResult = sqlConnection.Connect(connectionStr, out connectErrMsg);
                if (!bResult)
                {
                    // A failed connect copies the connection's own message into errExceptionMsg,
                    // which is the only failure here that fills it.
                    errExceptionMsg = connectErrMsg;
                    return false;
                }

                DataSet resultSet;
                bResult = sqlConnection.runQueryWithResults(szSQLstr, out resultSet);
                if (!bResult)
                {
                    return false;
                }
                // No matching row means the version was not found in the database; false is
                // returned and errExceptionMsg is left as it was.
                if (resultSet.Tables[0].Rows.Count == 0)
                {
                    return false;
                }

                // Only the first four columns of each row hold document data
                StringBuilder sbResults = new StringBuilder();
                // Every row is read, but only columns 0 to 3 are used; later columns and empty
                // cells add nothing, and each non-empty cell is followed by a line break.
                for (int row = 0; row < resultSet.Tables[0].Rows.Count; row++)
                {
                    for (int col = 0; col < resultSet.Tables[0].Columns.Count; col++)
                    {
                        string cellValue = "";
                        if (col <= 3)
                        {
                            cellValue = resultSet.Tables[0].Rows[row][col].ToString();
                        }
                        if (cellValue.Length > 0)
                        {
                            sbResults.Append(cellValue);
                            sbResults.AppendLine();
                        }
                    }
                }

                // The query text and the gathered results are each appended to a fixed file, so
                // these files grow with every version backed up.
                FileStream queryFile = new FileStream(BACKUPQUERYFILE, FileMode.Append);
                byte[] queryBytes = new UTF8Encoding(true).GetBytes(szSQLstr);
                queryFile.Write(queryBytes, 0, queryBytes.Length);
                queryFile.Close();

                FileStream resultsFile = new FileStream(BACKUPQUERYRESULTSFILE, FileMode.Append);
                byte[] resultBytes = new UTF8Encoding(true).GetBytes(sbResults.ToString());
                resultsFile.Write(resultBytes, 0, resultBytes.Length);
                resultsFile.Close();

                // fileData is the UTF-16 form of the gathered text with no length prefix and no
                // terminator, unlike the metadata buffers.
                byte[] dataBytes = new UnicodeEncoding().GetBytes(sbResults.ToString());
                fileData = new byte[dataBytes.Length];
                dataBytes.CopyTo(fileData, 0);

                sqlConnection.releaseSqlConnection();
            }
            catch (Exception ex1)
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), MethodInfo.GetCurrentMethod().ReflectedType.FullName, "Exception mesage: " + ex1.Message);
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), MethodInfo.GetCurrentMethod().ReflectedType.FullName, "Exception stack track: " + ex1.StackTrace);
                // Only the stack trace is added to errExceptionMsg, appended to whatever it
                // already holds; the exception message goes to the debug log.
                errExceptionMsg += ex1.StackTrace;
                return false;
            }
            return true;
        }



        /// <summary>
        /// Returns 0 or -1; it fills fileData from the database first and fileMetaData second, so a
        /// metadata failure returns -1 with fileData already set.
        /// </summary>
        private int BackupVersionWithDD(ref string errExceptionMsg,
                                        ref string itemAttributes,
                                        ref byte[] fileMetaData,
                                        ref byte[] fileData,
                                        ref string sUserSID,
                                        SPFile fileObj,
                                        SPFileVersion fileVersionObj,
                                        bool isUIVersionBackup)
        {
            bool res = true;
            try
            {
                string sfileMetaData = "";

                // Retrieve meta-data for the latest release
                if (!GetBackupVersionDataWithDD(ref errExceptionMsg,
                                        ref fileData, fileObj,
                                        fileVersionObj, isUIVersionBackup))
                {
                    // A data failure is logged with whatever errExceptionMsg holds, which may be
                    // empty when the query found no rows.
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), errExceptionMsg, "");
                    return -1;
                }

                // fails to retrieve file meta-data so we won't backup the file
                res = GetBackupFileVersionMetadata(ref errExceptionMsg,
                                                   ref itemAttributes,
                                                   ref sfileMetaData);
                // The metadata step reads m_spVersion, m_currentListType and
                // m_currentOtherListTypeName rather than fileObj, so these must describe the same
                // version before this call.
                if (!res)
                {
                    return -1;
                }
                string str = sfileMetaData;
                
                //apply UTF-16 encoding and convert the content to bytes
                byte[] tempbuff;
                // The metadata XML is encoded without a NUL terminator, so here the length prefix
                // counts only the XML text.
                tempbuff = new UnicodeEncoding().GetBytes(str.ToString());

                // get the total length of the data
                byte[] lenbuf = BitConverter.GetBytes((uint)tempbuff.Length);

                // construct a byte array to hold both the file size and file meta data
                fileMetaData = new byte[lenbuf.Length + tempbuff.Length];
                // Layout is the four-byte UTF-16 byte count followed by the text; for 50
                // characters of XML, 100 bytes follow a prefix holding 100.
                lenbuf.CopyTo(fileMetaData, 0);
                tempbuff.CopyTo(fileMetaData, lenbuf.Length);
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Builds the &lt;FileMetaData&gt; XML for m_spVersion in metadata and a separator-joined
        /// summary in itemAttributes; it returns false for a failed fetch, an OtherList list type
        /// or a response without "&lt;/html&gt;".
        /// </summary>
        private bool GetBackupFileVersionMetadata(ref string errExceptionMsg,
                                                 ref string itemAttributes,
                                                 ref string metadata)
        {
                //
                // get all army of attributes, first (warning!: token "versionID" takes performance!)
            string versionID =  GetVersionString(m_spVersion);
                
                // The file URL is joined to the web URL below to make the address passed to the
                // FPSEPublish helper.
                string versionFilename = m_spVersion.File.Url;
            // These defaults are used when GetAuthenticationMode fails; the failure is only logged
            // at level 3 and the fetch still goes ahead.
            System.Web.Configuration.AuthenticationMode authMode = System.Web.Configuration.AuthenticationMode.None;
            bool bFoundUserOnWeb = false;
            bool bFoundUserOnWebApp = false;
            bool bRollbackCheckoutOption = false;
            string authModeErr = "";
            if (!GetAuthenticationMode(ref authMode, ref bRollbackCheckoutOption, ref bFoundUserOnWeb, ref bFoundUserOnWebApp, ref authModeErr))
            {
                ManagedLogging.EvEventLogger.Instance.Debug(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", authModeErr);
            }
            FPSEHandler.FPSEPublish fpsePub = new FPSEHandler.FPSEPublish();
            // The helper receives the job's identity, instance and credential fields plus the
            // authentication mode as an int, and must be initialized before GetDocVersionMetaData
            // is called.
            fpsePub.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_nJobId, m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(authMode), bRollbackCheckoutOption, bFoundUserOnWeb, bFoundUserOnWebApp);
                string fileName = m_spVersion.File.ParentFolder.ParentWeb.Url +
                                  "/" + versionFilename;
            try
            {
                
                // The version is requested with a "V" prefix, so a versionID of "512" is sent as
                // "V512". A failed fetch or any exception here returns false before any XML is built.
                if (!fpsePub.GetDocVersionMetaData(fileName,
                                              string.Format("V{0}", versionID)))
                {
                    errExceptionMsg = string.Format("Error getting meta-data for version '{0}' of file '{1}'.\n\n",
                                                    versionID, fileName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("Error getting meta-data for version '{0}' of file '{1}'.\n\n",
                                              versionID, fileName);

                errExceptionMsg = errMsg + ex.ToString();
                return false;
            }

            StringBuilder sb = new StringBuilder();

            
            // VersionHistoryID opens the document, so every version record can be matched to its
            // number even if later fields are missing.
            string tmpStr = "<FileMetaData><VersionHistoryID>" + versionID + "</VersionHistoryID>";
            sb.Append(tmpStr);
            sb.Append("<SPVersion>" + this.GetSPVersion().ToString() + "</SPVersion>");
            //Indicate that Sharepoint DeepInspection APIs have been used if we need to
            if (UseSPDirectDip)
            {
                // The spdirectdip flag is written only when UseSPDirectDip is set; when it is not,
                // the element is simply absent.
                sb.Append("<spdirectdip>1</spdirectdip>");
            }   
            sb.AppendFormat("<ParentFileName>{0}</ParentFileName>", 
                            m_spVersion.File.Name);

            //
            //Added for SP2k3
            //
            string listTypeStr = "Document Library";
            // Any list type not named in a case keeps "Document Library"; only OtherList ends the
            // method early.
            switch (m_currentListType)
            {
                case (int)VersionListType.DocumentLibrary:
                    listTypeStr = "Document Library";
                    break;
                case (int)VersionListType.WikiPageLibrary:
                    listTypeStr = "Wiki Page Library";
                    break;
                case (int)VersionListType.TranslationManagementLibrary:
                    listTypeStr = "Translation Management Library";
                    break;
                case (int)VersionListType.SlideLibrary:
                    listTypeStr = "Slide Library";
                    break;
                case (int)VersionListType.PagesLibrary:
                    listTypeStr = "Pages Library";
                    break;
                case (int)VersionListType.ReportLibrary:
                    listTypeStr = "Report Library";
                    break;
                case (int)VersionListType.DataConnectionLibrary:
                    listTypeStr = "Data Connection Library";
                    break;
                case (int)VersionListType.PictureLibrary:
                    listTypeStr = "Picture Library";
                    break;
                case (int)VersionListType.XmlFormLibrary:
                    listTypeStr = "XmlForm Library";
                    break;
                case (int)VersionListType.HomePageLibrary:
                    listTypeStr = "HomePageLibrary";
                    break;
                case (int)VersionListType.KnowledgeBase:
                    listTypeStr = "KnowledgeBase";
                    break;
                case (int)VersionListType.OtherList:
                    // For OtherList the type name from m_currentOtherListTypeName goes into the
                    // error message and false is returned before anything else is appended.
                    listTypeStr = m_currentOtherListTypeName;
                    errExceptionMsg = string.Format("Error: Version History backup isn't for List type '{0}'", listTypeStr);
                    return false;
            }
            sb.AppendFormat("<ParentListType>{0}</ParentListType>",
                            listTypeStr);

            sb.Append("<FileType>DocumentFromVersionHistory</FileType>");
            // Creation time is converted to UTC before being written, so the stored value does not
            // depend on the server's time zone.
            sb.AppendFormat("<TimeCreated>{0}</TimeCreated>", m_spVersion.File.TimeCreated.ToUniversalTime().ToString());

            // If the author is null or cannot be read, the placeholder text is kept and used both
            // in the XML and in itemAttributes.
            string userStr = "NOT_AVAILABLE";
            try
            {
                if (m_spVersion.File.Author != null)
                {
                    userStr = m_spVersion.File.Author.LoginName;
                }
            }
            catch (Exception)
            {
            }
                sb.AppendFormat("<Author>{0}</Author>", SPEncode.HtmlEncode(userStr));

            try
            {
                // CheckinComment is written only when the comment is not null; a read that throws
                // is skipped.
                string tmpValue = m_spVersion.CheckInComment;
                if (tmpValue != null)
                    sb.AppendFormat("<CheckinComment>{0}</CheckinComment>",
                                    SPEncode.HtmlEncode(tmpValue));
            }
            catch (Exception)
            {
            }

            // Get the high order ASCII string of character number 20 (0x14, 020, 20)
            byte[] tmpByte = { 20 };
            char[] tmpChar;
            string sepStr;
            int chars;
            Encoding tmpEnc = System.Text.ASCIIEncoding.ASCII;
            chars = tmpEnc.GetCharCount(tmpByte, 0, tmpByte.Length);
            tmpChar = new char[chars];
            tmpEnc.GetChars(tmpByte, 0, tmpByte.Length, tmpChar, 0);
            sepStr = new string(tmpChar);

            // Grab response stub
            int posFirstHtmlEnd;
            string respStub = "";
            // Only the text before the first "</html>" is used; without that tag the method fails
            // and names the version and file in the message.
            posFirstHtmlEnd = fpsePub.ResponseStub.IndexOf("</html>");
            if (posFirstHtmlEnd > -1)
            {
                respStub = fpsePub.ResponseStub.Substring(0, posFirstHtmlEnd);
            }
            else
            {
                string errMsg = string.Format("Error backing version '{0}' of file '{1}'.\n\n",
                                              GetVersionString(m_spVersion),
                                              m_spVersion.File.Name);
                errExceptionMsg = errMsg + "Cannot find proper HTML tags.";
                return false;
            }

            // Grab meta-data from response stub
            string[] tempStrArr = Regex.Split(respStub, "meta_info=");
            // The stub is split on "meta_info="; the text before the first marker has no fields
            // and is skipped by the flag below.
            string tempString;
            string newline = "[\\r\\n]+";

            // Each later segment is parsed on its own and gets its own TotalFields element, with
            // field numbering restarting from 0 in each segment.
            bool skipIteration = true;
            foreach (string keyVal in tempStrArr)
            {
                if (!skipIteration)
                {
                    // Tags are removed non-greedily with Singleline, so a tag that spans lines is
                    // removed whole and only its inner text stays.
                    tempString = Regex.Replace(keyVal, @"\<.*?>",
                               "", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

                    // Remove this non-displayable, non-printable character which is coming
                    // up as Ã‚ with an accent over it
                    if (listTypeStr == "Wiki Page Library")
                    {
                        // Only for wiki pages, the "&#194;" entity is removed from the text before
                        // it is split.
                        tempString = Regex.Replace(tempString, @"&#194;", "");
                    }
                    // Runs of semicolons become one placeholder character, so "a;;b" turns into
                    // "a", U+0014, "b" and later comes back as "a;b".
                    tempString = Regex.Replace(tempString, @"[;]+", sepStr);
                    // Line breaks then become the real separators: runs of CR and LF collapse into
                    // one ';', and the split below cuts the text on them.
                    tempString = Regex.Replace(tempString, newline, ";");
                    string[] sectionsArr = Regex.Split(tempString, ";");

                    bool isValue = false;
                    string fieldName = "";
                    int arrSize = 0;

                    int fieldCount = 0;

                    foreach (string token in sectionsArr)
                    {
                        // arrSize counts the tokens seen, and its parity decides pairing: a field
                        // is written when the count is odd and a token came before, naming it
                        // after the previous token with the current token as value.
                        arrSize++;
                        // A "document_name=" token is not counted and clears isValue, so the next
                        // token cannot become a value; fieldName keeps its old text until that
                        // next token replaces it.
                        if (token.StartsWith("document_name="))
                        {
                            arrSize--;
                            isValue = false;
                        }
                        else
                        {

                            // Traced for tokens a, b, c, d, e with no document_name: a and b are
                            // remembered only, c writes the field (b, c), d is remembered, e
                            // writes (d, e); a itself is never written.
                            if (isValue && arrSize % 2 != 0)
                            {
                                sb.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", fieldCount, fieldName,
                                                    fieldCount);
                                // The placeholder is turned back into ';' only in values; field
                                // names are written as they came from the split.
                                sb.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", fieldCount,
                                                token.Replace(sepStr, ";"), fieldCount);
                                fieldCount++;
                            }
                            isValue = true;
                            fieldName = token;
                        }

                    }
                    // TotalFields holds the number of fields this segment wrote, which is one more
                    // than the last index used.
                    sb.AppendFormat("<TotalFields>{0}</TotalFields>", fieldCount.ToString());
                }
                skipIteration = false;
            }

            sb.Append("</FileMetaData>");

            // metadata is set only after the whole XML is built, so on any earlier false return it
            // keeps the caller's value.
            metadata = sb.ToString();

            // Get the high order ASCII string of character number 18 (0x12, 018, 18)
            byte[] tmpByte2 = { 18 };
            char[] tmpChar2;
            string sepStr2;
            int chars2;
            // The same ASCII decoding yields the one-character separator U+0012 for
            // itemAttributes.
            chars2 = tmpEnc.GetCharCount(tmpByte2, 0, tmpByte2.Length);
            tmpChar2 = new char[chars2];
            tmpEnc.GetChars(tmpByte2, 0, tmpByte2.Length, tmpChar2, 0);
            sepStr2 = new string(tmpChar2);
            // itemAttributes joins version ID, author, file name and size with that separator:
            // version 512 by user1 of a.docx at 2048 bytes gives "512", sep, "user1", sep,
            // "a.docx", sep, "2048".
            itemAttributes = String.Format("{0}{1}" +
                                                    "{2}{3}" +
                                                    "{4}{5}" +
                                                    "{6}",
                                                    versionID, sepStr2,
                                                    userStr, sepStr2,
                                                    m_spVersion.File.Name, sepStr2,
                                                    m_spVersion.Size.ToString());
            return true;
        }

        /// <summary>
        /// Reads dwIncludeExportDependency with a default of "0"; any value above zero means true.
        /// </summary>
        private bool IsIncludeExportDependency()
        {
            int dwValue = 0;

            string regValue = getSPAgentRegistryValue("dwIncludeExportDependency", dwValue.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("Using Object Model Approach: {0}", (int.Parse(regValue) > 0 ? true : false)), "");
            // int.Parse throws on a value that is not an integer, and nothing here catches it, so
            // the exception goes to the caller.
            return (int.Parse(regValue) > 0 ? true : false);
        }

        /// <summary>
        /// Reads how many times item collection fetches are retried, defaulting to 5 when the value
        /// is missing.
        /// </summary>
        private int GetSP2k3ItemCollRetryCount()
        {
            int __SP2K3_MAX_RETRIES = 5;

            string strRetryCount = getSPAgentRegistryValue("dwGetItemCollRetryCount", __SP2K3_MAX_RETRIES.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), "SP2k3 Item Coll Retry Count: " + int.Parse(strRetryCount), "");

            return int.Parse(strRetryCount);
        }
    /// <summary>
    /// Returns true at once when the SharePointDM subkey exists; otherwise dwUseOmApi decides, with
    /// zero or a missing value meaning false.
    /// </summary>
    private bool IsUseOMAPI()
        {
            int dwValue = 0;

            // Check if this is a non-dedicated server instance
            if (this.openRegistryKey("SharePointDM") != null)
                return true;

            // This read picks its subkey by m_bIsDM in getSPAgentRegistryValue, not by the check
            // above.
            string regValue = getSPAgentRegistryValue("dwUseOmApi", dwValue.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("Using Object Model Approach: {0}", (int.Parse(regValue) > 0 ? true : false)), "");
            return (int.Parse(regValue) > 0 ? true : false);
        }

        /// <summary>
        /// Reads dwUseExportApiForAspxFiles with a default of "0"; a value above zero turns the
        /// option on.
        /// </summary>
        private bool IsUseExportAPIForASPXFileBackup()
        {
            int dwValue = 0;
            string regValue = getSPAgentRegistryValue("dwUseExportApiForAspxFiles", dwValue.ToString());
            ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), string.Format("Use Export Interface for ASPX files: {0}", (int.Parse(regValue) > 0 ? true : false)), "");
            return (int.Parse(regValue) > 0 ? true : false);
        }
        /// <summary>
        /// Opens the instance's registry key under HKEY_LOCAL_MACHINE, or a subkey of it when key
        /// is not empty; the key is opened read-only.
        /// </summary>
        private RegistryKey openRegistryKey(string key)
        {
            // The path ends with m_sInstance, so each instance has its own settings; with key
            // "SharePointDM" the path gains "\SharePointDM" after the instance name.
            string strRegKey = "SOFTWARE\\PelveVel Systems\\Galaxy\\" + m_sInstance;
            // Check for other parameters
            if (key.Length > 0)
            {
                strRegKey += "\\";
                strRegKey += key;
            }

            RegistryKey tmpKey = null;
            try
            {
                // A missing key and any exception both give null, so callers only need to check
                // for null.
                tmpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegKey);
            }
            catch
            {
                tmpKey = null;
            }

            return tmpKey;

        }
        /// <summary>
        /// Returns the named value as text from the agent's subkey, or defaultValue when the key or
        /// the value is absent.
        /// </summary>
        private string getSPAgentRegistryValue(string entry, string defaultValue)
        {
			RegistryKey tmpKey;
			// m_bIsDM selects the SharePointDM subkey; otherwise MSSharepointDocAgent is read.
			if(m_bIsDM)
				tmpKey = this.openRegistryKey("SharePointDM");
			else
                tmpKey = this.openRegistryKey("MSSharepointDocAgent");
            string tmpValue = defaultValue;
            if (tmpKey != null)
            {
                // GetValue returns defaultValue for a missing entry, and a DWORD value comes back
                // as its decimal text, which the int.Parse calls above expect; the key is closed
                // right after.
                tmpValue = tmpKey.GetValue(entry, defaultValue).ToString();
                tmpKey.Close();
            }

            return tmpValue;

        }

	}
}
