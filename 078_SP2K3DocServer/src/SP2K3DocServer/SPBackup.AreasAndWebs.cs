/*
 * Serializes SharePoint webs, portal areas and file versions into byte buffers for a backup, and
 * lists or selects the views of a list through a "~Views" pseudo-folder. BackupArea and BackupWeb
 * build a <FolderMetaData> XML string one field at a time, reading each property in its own try so
 * a failing property only drops its element. They then null-terminate the string, encode it as
 * UTF-16 and prefix a four-byte byte count. BackupWeb also pulls elements from overridable helpers
 * and other methods of the partial class, which all append to the same StringBuilder, so element
 * order follows call order. BackupVersionWithDD fetches a version's rows straight from the content
 * database through GetBackupVersionDataWithDD, then frames the version metadata in the same way.
 * All of these read the shared m_spWeb, which must point to the web being processed, and
 * CheckAndGetViews also sets m_spView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.XPath;

using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;

using ManagedUtils;
using ManagedLogging;
using System.Security;
using SPSQLConnection;
using System.Security.Cryptography;


namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup, IDisposable
    {

        /// <summary>
        /// Returns 1 when the path is not a list's "~Views" pseudo-folder or a real folder exists
        /// at that path, 0 when the request was handled, and -1 with errExceptionMsg set on
        /// failure. When filename is given, it writes the list's views to that file as sorted
        /// "Title:ID" lines. When filename is empty, it selects the view whose ID follows the last
        /// ':' in sFileName into m_spView and sets modifyTime.
        /// </summary>
        protected int CheckAndGetViews(ref string errExceptionMsg, string filename, 
            string sWebUrl, string sFolderPathCombo, string sFileName, ref System.DateTime modifyTime)
		{
			string viewFolderName = "";
			string listname = "";
			string sListTitle = "";

			// A path with no backslash cannot be split into a list part and a last segment, so it
			// cannot be a view folder.
			if (sFolderPathCombo.IndexOf('\\') == -1)
				return 1;

			// Two forms of the same path are taken. The first is split below into list name and
			// last segment. The second is the fallback list title and is also used for the
			// real-folder probe.
			string sFolderPath = GetFolderNameOrTitleFromPath(sFolderPathCombo, 102);
			sListTitle = GetFolderNameOrTitleFromPath(sFolderPathCombo, 100);

			// Example: "Shared Documents\~Views" gives listname "Shared Documents" and
			// viewFolderName "~Views". With no backslash both stay empty, and the check below
			// returns 1.
			int n = sFolderPath.LastIndexOf("\\");
			if (n > -1)
			{
				try
				{
					listname = sFolderPath.Substring(0, n);
					n++;
					viewFolderName = sFolderPath.Substring(n);
				}
				catch (Exception)
				{
					errExceptionMsg = "Error parsing '" + sFolderPath + "'";
					return -1;
				}          
			}

			try
			{
                // Only the pseudo-folder "~Views" is handled here; any other last segment returns
                // 1 and is left to the normal folder handling.
                if (viewFolderName != "~Views")
					return 1;
			}
			catch (Exception)
			{
				return 1;
			}

            Microsoft.SharePoint.SPFileCollection formFiles = null;
			
			// If a real folder exists at this path, it is ordinary content rather than the view
			// listing, so the method returns 1. Errors from this lookup are ignored, and the code
			// falls through to view handling.
			try
			{
				SPFolder spFolder = m_spWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPathCombo, 100));
				formFiles = spFolder.Files;
				int n1 = formFiles.Count;
				if (spFolder.Exists)
					return 1;
			}
			catch (Exception ex)
			{
				ex.ToString();
			}

			try
			{
				SPList list = null;

				// The list is looked up by the parsed list name first. If that indexer throws, the
				// title form is tried, cut at its first backslash. If the second lookup also
				// fails, the outer catch returns -1.
				try
				{
					list = m_spWeb.Lists[listname];
				}
				catch
				{
					int slashPos = sListTitle.IndexOf('\\');
					if (slashPos > 0)
						sListTitle = sListTitle.Substring(0, slashPos);
					list = m_spWeb.Lists[sListTitle];
				}


                SPViewCollection coll = list.Views;
				
				// Means we are drilling down
				if (filename == null || filename.Length == 0)
				{
					// Drilling down with no view name succeeds without touching m_spView or
					// modifyTime.
					if (sFileName == null || sFileName.Length == 0)
						return 0;

					// The current time, converted to UTC, is reported as the modification time of
					// the selected view.
					modifyTime = System.DateTime.Now; // Now in UTC
					modifyTime = modifyTime.ToUniversalTime();

					// Find the view id
					bool bFound = false;
					// sFileName has the same "Title:ID" shape as the lines written below. The ID
					// is the text after the last colon, so a title that contains colons still
					// works. The match is an exact string compare against Guid.ToString(), which
					// gives lowercase hyphenated text with no braces, so a braced or uppercase ID
					// will not match.
					n = sFileName.LastIndexOf(":");
					if (n > -1)
					{
						n++;
						string viewid = sFileName.Substring(n);
                        foreach (SPView view in coll)
						{
							if (view.ID.ToString() == viewid)
							{
                                bFound = true;
								m_spView = view;
								break;
							}

						}

						// An ID that matches no view is an error, and the message quotes the full
						// sFileName.
						if (!bFound)
						{
							errExceptionMsg = string.Format("Cannot find view '{0}' in list '{1}'.", sFileName, listname);
							return -1;
						}

						return 0;
					}
				}

				// Views with an empty title are left out. The entries are sorted as plain strings,
				// so the listing is ordered by title, and the ID breaks ties between equal titles.
				System.Collections.ArrayList arr = new System.Collections.ArrayList();
                foreach (SPView view in coll)
				{
					if (view.Title.Length > 0)
						arr.Add(view.Title + ":" + view.ID);
				}
				arr.Sort();
				System.IO.StreamWriter wr = null;

                // The target file is overwritten rather than appended to, and written as UTF-8.
                wr = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8);
				
                foreach (object obj in arr)
				{
					wr.WriteLine(obj.ToString());
				}
				wr.Flush();
				wr.Close();
				arr.Clear();

			}
			catch (Exception ex)
			{
				// Any failure from the list lookup onward, including opening or writing the
				// listing file, returns -1 with the full exception text.
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}





        /// <summary>
        /// Serializes one portal area into folderData as a length-prefixed UTF-16
        /// &lt;FolderMetaData&gt; document of type Area, and returns 0, or -1 with errExceptionMsg
        /// set. Most values come from data, but ParentURL comes from sParentURL and WebTemplate
        /// from m_spWeb.
        /// </summary>
        private int BackupArea(AreaData data, string sParentURL, ref string errExceptionMsg, ref byte[] folderData)
        {
            StringBuilder strMetadata = new StringBuilder();

            try
            {
                string strNodeOpen = null;

                strNodeOpen = "<FolderMetaData><Type>Area</Type>";
                strMetadata.Append(strNodeOpen);

                strMetadata.AppendFormat("<Url>{0}</Url>", data.WebUrl);
                
                // <SPVersion>
                strMetadata.Append("<SPVersion>" + (GetSPVersion()).ToString() + "</SPVersion>");

                // Each property is read inside its own try, so a getter that throws only drops
                // that element, not the whole area record. Date values are written with
                // DateTime.ToString(), which uses the current culture, so their text depends on
                // the server's culture settings.
                try
                {
                    strNodeOpen = data.AppearanceDate.ToString();
                    strMetadata.AppendFormat("<AppearanceDate>{0}</AppearanceDate>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.AreaID.ToString();
                    strMetadata.AppendFormat("<AreaID>{0}</AreaID>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.AreaName;
                    strMetadata.AppendFormat("<AreaName>{0}</AreaName>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Bool1.ToString();
                    strMetadata.AppendFormat("<Bool1>{0}</Bool1>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Bool2.ToString();
                    strMetadata.AppendFormat("<Bool2>{0}</Bool2>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Bool3.ToString();
                    strMetadata.AppendFormat("<Bool3>{0}</Bool3>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.CreationDate.ToString();
                    strMetadata.AppendFormat("<CreationDate>{0}</CreationDate>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Datetime1.ToString();
                    strMetadata.AppendFormat("<Datetime1>{0}</Datetime1>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Depth.ToString();
                    strMetadata.AppendFormat("<Depth>{0}</Depth>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Description;
                    strMetadata.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.ExpirationDate.ToString();
                    strMetadata.AppendFormat("<ExpirationDate>{0}</ExpirationDate>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.HonorOrder.ToString();
                    strMetadata.AppendFormat("<HonorOrder>{0}</HonorOrder>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.InheritUrl.ToString();
                    strMetadata.AppendFormat("<InheritUrl>{0}</InheritUrl>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Int1.ToString();
                    strMetadata.AppendFormat("<Int1>{0}</Int1>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Int2.ToString();
                    strMetadata.AppendFormat("<Int2>{0}</Int2>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Int3.ToString();
                    strMetadata.AppendFormat("<Int3>{0}</Int3>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.IsPublicNav.ToString();
                    strMetadata.AppendFormat("<IsPublicNav>{0}</IsPublicNav>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.LargeIconUrl;
                    strMetadata.AppendFormat("<LargeIconUrl>{0}</LargeIconUrl>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.LastModified.ToString();
                    strMetadata.AppendFormat("<LastModified>{0}</LastModified>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.ListingCount.ToString();
                    strMetadata.AppendFormat("<ListingCount>{0}</ListingCount>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Navigation.ToString();
                    strMetadata.AppendFormat("<Navigation>{0}</Navigation>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.NText1;
                    strMetadata.AppendFormat("<NText1>{0}</NText1>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.NVarChar1;
                    strMetadata.AppendFormat("<NVarChar1>{0}</NVarChar1>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.NVarChar2;
                    strMetadata.AppendFormat("<NVarChar2>{0}</NVarChar2>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.NVarChar3;
                    strMetadata.AppendFormat("<NVarChar3>{0}</NVarChar3>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.NVarChar4;
                    strMetadata.AppendFormat("<NVarChar4>{0}</NVarChar4>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }
                
                try
                {
                    strNodeOpen = data.Order.ToString();
                    strMetadata.AppendFormat("<Order>{0}</Order>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.Owner;
                    strMetadata.AppendFormat("<Owner>{0}</Owner>", strNodeOpen);

                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.OwnerEmail;
                    strMetadata.AppendFormat("<OwnerEmail>{0}</OwnerEmail>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.OwnerGuid.ToString();
                    strMetadata.AppendFormat("<OwnerGuid>{0}</OwnerGuid>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.OwnerPicture;
                    strMetadata.AppendFormat("<OwnerPicture>{0}</OwnerPicture>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.ParentID.ToString();
                    strMetadata.AppendFormat("<ParentID>{0}</ParentID>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = sParentURL;
                    strMetadata.AppendFormat("<ParentURL>{0}</ParentURL>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.SmallIconUrl;
                    strMetadata.AppendFormat("<SmallIconUrl>{0}</SmallIconUrl>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.System.ToString();
                    strMetadata.AppendFormat("<System>{0}</System>", strNodeOpen);
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.UrlNavigation;
                    strMetadata.AppendFormat("<UrlNavigation>{0}</UrlNavigation>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                try
                {
                    strNodeOpen = data.UrlOverride;
                    strMetadata.AppendFormat("<UrlOverride>{0}</UrlOverride>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                // <WebTemplate>
                try
                {
                    // WebTemplate is read from m_spWeb rather than from data, so the value
                    // reflects whichever web m_spWeb points to at the time of the call.
                    strNodeOpen = m_spWeb.WebTemplate;
                    strMetadata.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                strMetadata.Append("</FolderMetaData>");
                // The trailing null character is part of the encoded payload and is counted in the
                // length prefix.
                strMetadata.Append("\0");

                // Framing: a four-byte length from BitConverter, in machine byte order
                // (little-endian on x86 and x64), holds the byte count of the UTF-16LE text that
                // follows. Example: 50 characters including the null give 100 data bytes, so
                // folderData is 104 bytes and its first four bytes hold 100.
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                byte[] bDataBuff = uniEncoding.GetBytes(strMetadata.ToString());
                byte[] len = System.BitConverter.GetBytes((UInt32)bDataBuff.Length);
                folderData = new byte[len.Length + bDataBuff.Length];
                len.CopyTo(folderData, 0);
                bDataBuff.CopyTo(folderData, len.Length);
                bDataBuff = null;
                len = null;
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("Error backing up Web '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = errMsg + ex.ToString();
                return -1;
            }

            return 0;
        }

        // this function is broken out to a separate function that can be overriden for custom reasons
        protected virtual void GetRegionalSettings(ref string errExceptionMsg, ref StringBuilder xmlDataString)
        {
            // All six values share one try, unlike the per-field reads in BackupWeb. A failure
            // stops at that element, sets errExceptionMsg and rethrows. BackupWeb's own catch then
            // ends the web backup with -1 and replaces the message with its own.
            string strNodeOpen = null;

            SPRegionalSettings rs = m_spWeb.RegionalSettings;
            try
            {
                // Locale is written as the numeric LCID, and TimeZone as the time zone's numeric
                // ID rather than its name.
                strNodeOpen = m_spWeb.Locale.LCID.ToString();
                xmlDataString.AppendFormat("<Locale>{0}</Locale>", strNodeOpen);

                strNodeOpen = rs.Collation.ToString();
                xmlDataString.AppendFormat("<Collation>{0}</Collation>", strNodeOpen);

                strNodeOpen = rs.Time24.ToString();
                xmlDataString.AppendFormat("<Time24>{0}</Time24>", strNodeOpen);

                strNodeOpen = rs.TimeZone.ID.ToString();
                xmlDataString.AppendFormat("<TimeZone>{0}</TimeZone>", strNodeOpen);

                strNodeOpen = rs.AdjustHijriDays.ToString();
                xmlDataString.AppendFormat("<AdjustHijriDays>{0}</AdjustHijriDays>", strNodeOpen);

                strNodeOpen = rs.CalendarType.ToString();
                xmlDataString.AppendFormat("<CalendarType>{0}</CalendarType>", strNodeOpen);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Error Reading Regional Settings information for website '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = msg + ex.ToString();
                throw (ex);
            }
        }

        // this function is broken out to a separate function that can be overriden for custom reasons
        protected virtual void BackupAnonymousProperties(ref SPWeb web, ref StringBuilder xmlDataString)
        {
            // Only webs with unique permissions get an <AnonymousState> element; a web that
            // inherits its permissions writes nothing here. Every exception is swallowed, so this
            // method never fails the backup.
            try
            {
				if(!web.HasUniquePerm)
				{
					return;
				}
				
                try
                {
					// We send this back as the Int, NOT as the Enum because if the v3 API changes, our build
					// will break, which is bad. Instead we will hardcode the values and if the API changes, our code 
					// remains functional.
					long anonymousState = (int)m_spWeb.AnonymousState;
					// The state is read from m_spWeb, not from the web parameter. BackupWeb passes
					// m_spWeb itself, so both refer to the same object in that call.
					xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", anonymousState );
                }
                catch (Exception)
                {
                    // If AnonymousState cannot be read, the same element carries
                    // AllowAnonymousAccess as True or False instead of a number. A reader of
                    // <AnonymousState> must therefore accept either form.
                    try
                    {
						bool val = m_spWeb.AllowAnonymousAccess;
						xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", (bool)val);
                    }
                    catch (Exception) { }
                }
			}
            catch (Exception) { }
		}


		/// <summary>
		/// Serializes m_spWeb into folderData as a length-prefixed, null-terminated UTF-16
		/// &lt;FolderMetaData&gt; document of type Web, framed exactly like BackupArea. Returns 0,
		/// or -1 with errExceptionMsg set.
		/// </summary>
		private int BackupWeb(ref string errExceptionMsg, ref byte[] folderData)
		{
			StringBuilder strMetadata = new StringBuilder();

            try
            {
                string strNodeOpen = null;

                strNodeOpen = "<FolderMetaData><Type>Web</Type>";
                strMetadata.Append(strNodeOpen);

                // Url, SPVersion and ParentSiteUrl are not wrapped in per-field tries, so a
                // failure reading any of them aborts the whole web backup through the outer catch.
                strMetadata.AppendFormat("<Url>{0}</Url>", m_spWeb.Url);

                // <SPVersion>
                strMetadata.Append("<SPVersion>" + (GetSPVersion()).ToString() + "</SPVersion>");

                strMetadata.AppendFormat("<ParentSiteUrl>{0}</ParentSiteUrl>", m_spWeb.Site.Url);

                // <Name>
                try
                {
                    strNodeOpen = m_spWeb.Name;
                    strMetadata.AppendFormat("<Name>{0}</Name>", strNodeOpen);
                }
                catch (Exception) {} //No Name in this case.

                // <Title>
                try
                {
                    strNodeOpen = SPEncode.HtmlEncode(m_spWeb.Title);
                    strMetadata.AppendFormat("<Title>{0}</Title>", strNodeOpen);
                }
                catch (Exception) { } //No Title in this case.



                // <Description>
                try
                {
                    strNodeOpen = SPEncode.HtmlEncode(m_spWeb.Description);
                    strMetadata.AppendFormat("<Description>{0}</Description>", strNodeOpen);
                }
                catch (Exception) { } //No Description in this case.

                try
                {
					strNodeOpen = m_spWeb.AlternateHeader;
                    strMetadata.AppendFormat("<AlternateHeader>{0}</AlternateHeader>", strNodeOpen);
                }
                catch (Exception) { } //No AlternateHeader in this case.

				// Anonymous state and regional settings come from virtual helpers, so a subclass
				// can change what they append. Their elements, and the navigation elements, land
				// between AlternateHeader/Configuration and PresenceEnabled because every helper
				// writes into the same builder.
				BackupAnonymousProperties(ref m_spWeb, ref strMetadata);

                // <CurrencyLocaleID>
                try
                {
                    strNodeOpen = m_spWeb.CurrencyLocaleID.ToString();
                    strMetadata.AppendFormat("<CurrencyLocaleID>{0}</CurrencyLocaleID>", strNodeOpen);
                }
                catch (Exception) { }

                // <HasUniquePerm>
                try
                {
                    strNodeOpen = m_spWeb.HasUniquePerm.ToString();
                    strMetadata.AppendFormat("<HasUniquePerm>{0}</HasUniquePerm>", strNodeOpen);
                }
                catch (Exception) { }

                // <IncludeSupportingFolders>
                try
                {
                    strNodeOpen = m_spWeb.IncludeSupportingFolders.ToString();
                    strMetadata.AppendFormat("<IncludeSupportingFolders>{0}</IncludeSupportingFolders>", strNodeOpen);
                }
                catch (Exception) { }

                // <Language>
                try
                {
                    strNodeOpen = m_spWeb.Language.ToString();
                    strMetadata.AppendFormat("<Language>{0}</Language>", strNodeOpen);
                }
                catch (Exception) { }

                // <WebTemplate>
                try
                {
                    strNodeOpen = m_spWeb.WebTemplate;
                    strMetadata.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                // <WebTemplateId>
                try
                {
                    strNodeOpen = m_spWeb.WebTemplateId.ToString();
                    strMetadata.AppendFormat("<WebTemplateId>{0}</WebTemplateId>", strNodeOpen);
                }
                catch (Exception) { }

                // <Configuration>
                 try
                {
                    strNodeOpen = m_spWeb.Configuration.ToString();
                    strMetadata.AppendFormat("<Configuration>{0}</Configuration>", strNodeOpen);
                }
                catch (Exception){}
                
                 // <RegionalSettings> 
                GetRegionalSettings(ref errExceptionMsg, ref strMetadata);

                // <Navigation>
                GetWebNavigationProperties(ref m_spWeb, ref strMetadata, ref errExceptionMsg);

                // <PresenceEnabled>
                try
                {
                    strNodeOpen = m_spWeb.PresenceEnabled.ToString();
                    strMetadata.AppendFormat("<PresenceEnabled>{0}</PresenceEnabled>", strNodeOpen);
                }
                catch (Exception) { }

                // <Theme>
                try
                {
                    strNodeOpen = m_spWeb.Theme;
                    strMetadata.AppendFormat("<Theme>{0}</Theme>", strNodeOpen);
                }
                catch (Exception) { }

                // <LoginName>
                try
                {
                    // Author is fetched separately for each of these three elements. A web whose
                    // author cannot be resolved lacks LoginName, DisplayName and Email without any
                    // error.
                    strNodeOpen = m_spWeb.Author.LoginName;
                    strMetadata.AppendFormat("<LoginName>{0}</LoginName>", strNodeOpen);
                }
                catch (Exception) { }

                // <DisplayName>
                try
                {
					strNodeOpen = m_spWeb.Author.Name;
					strMetadata.AppendFormat("<DisplayName>{0}</DisplayName>", SPEncode.HtmlEncode(strNodeOpen));
                }
                catch (Exception) { }

                // <Email>
                try
                {
                    strNodeOpen = m_spWeb.Author.Email;
                    strMetadata.AppendFormat("<Email>{0}</Email>", strNodeOpen);
                }
                catch (Exception) { }

                // <RequestAccess>
                try
                {
                    strNodeOpen = m_spWeb.Permissions.RequestAccess.ToString();
                    strMetadata.AppendFormat("<RequestAccess>{0}</RequestAccess>", strNodeOpen);
                }
                catch (Exception) { }

                // <RequestAccessEmail>
                try
                {
                    strNodeOpen = m_spWeb.Permissions.RequestAccessEmail;
                    strMetadata.AppendFormat("<RequestAccessEmail>{0}</RequestAccessEmail>", strNodeOpen);
                }
                catch (Exception) { }

                // <IsRootWeb>
				try
				{
					strNodeOpen = m_spWeb.IsRootWeb.ToString();
					strMetadata.AppendFormat("<IsRootWeb>{0}</IsRootWeb>", strNodeOpen);
				}
				catch (Exception) { } //No IsRootWeb in this case.

				// The portal elements are written only as a pair. Both PortalUrl and PortalName
				// must read without error and be non-empty, otherwise neither element appears.
				string sPortalUrl = "";
				string sPortalName = "";
				try
				{
						sPortalUrl = m_spWeb.PortalUrl;
				}
				catch(Exception) {}
				try
				{
						sPortalName = m_spWeb.PortalName;
				}
				catch(Exception) {}
				if(	sPortalUrl != "" && sPortalName != "" )
				{
                    strMetadata.AppendFormat("<PortalUrl>{0}</PortalUrl>", SPEncode.HtmlEncode(sPortalUrl));
                    strMetadata.AppendFormat("<PortalName>{0}</PortalName>", SPEncode.HtmlEncode(sPortalName));
				}

                // <Permissions>
                GetWebPermissions(ref errExceptionMsg, ref strMetadata);

                // <Users>
                GetWebUsers(ref errExceptionMsg, ref strMetadata);
                // Permissions and users are appended by the helpers above before the document is
                // closed. The framing that follows matches BackupArea.
                strMetadata.Append("</FolderMetaData>");
                strMetadata.Append("\0");

                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                byte[] bDataBuff = uniEncoding.GetBytes(strMetadata.ToString());
                byte[] len = System.BitConverter.GetBytes((UInt32)bDataBuff.Length);
                folderData = new byte[len.Length + bDataBuff.Length];
                len.CopyTo(folderData, 0);
                bDataBuff.CopyTo(folderData, len.Length);
                bDataBuff = null;
                len = null;
            }
            catch (Exception ex)
            {
                // A failure before the framing step leaves folderData as it was passed in, so
                // callers must check for -1 before using the buffer.
                string errMsg = string.Format("Error backing up Web '{0}'.\n\n", m_spWeb.Url);
                errExceptionMsg = errMsg + ex.ToString();
                return -1;
            }

            

            return 0;
        }

        /// <summary>
        /// Reads one file or file version directly from the site's content database. It builds a
        /// query from SQLQueries.backupDocumentQuery, runs it through the shared SQL connection
        /// singleton, and returns the first four columns of each row as UTF-16 text in fileData.
        /// Returns false on failure. The connect and exception paths set errExceptionMsg, but a
        /// failed query or an empty result leaves it unchanged.
        /// </summary>
        private bool GetBackupVersionDataWithDD(ref string errExceptionMsg, ref byte[] fileData,
        SPFile file, SPFileVersion fileVersion, bool isUIVersionBackup)
        {
            try
            {
                string versionStr;

                SPFile tempFile = file;
                // With a version, the version's File and the version's own version string are
                // used; otherwise the current file and its version string. In both cases the
                // location values below come from tempFile.
                if (fileVersion != null)
                {
                    tempFile = fileVersion.File;
                    versionStr = GetVersionString(fileVersion);
                }
                else
                    versionStr = GetVersionString(tempFile);

                long cnt, cnt1;
  
                string folderUrl = tempFile.ParentFolder.ServerRelativeUrl;
                string fileName = tempFile.Name;
                string siteid = tempFile.ParentFolder.ParentWeb.Site.ID.ToString();
                string webId = tempFile.ParentFolder.ParentWeb.ID.ToString();
                string contentDb = "";
                string parentListId= ""; 
                string dbServer= ""; 

                parentListId = tempFile.ParentFolder.ParentListId.ToString();

                dbServer = tempFile.ParentFolder.ParentWeb.Site.ContentDatabase.Server;
                contentDb = tempFile.ParentFolder.ParentWeb.Site.ContentDatabase.Name;

                // The leading slash is dropped from the server-relative folder URL, e.g.
                // "/sites/hr/Shared Documents" becomes "sites/hr/Shared Documents".
                if (folderUrl.StartsWith("/") == true)
                    folderUrl = folderUrl.Remove(0, 1);

                // Folder and file names go inside SQL string literals, so single quotes are
                // doubled, e.g. "team's plan.doc" becomes "team''s plan.doc". The IDs and the
                // version string are inserted unchanged. Placeholders {0} to {6} are the content
                // database name, folder, file, web ID, site ID, list ID and version string.
                string query = string.Format(SQLQueries.backupDocumentQuery, contentDb, folderUrl.Replace("'", "''"), fileName.Replace("'", "''"), webId, siteid, parentListId, versionStr);

                // The connection manager is a process-wide singleton. It is connected to the
                // content database's server on each call and released after the results are
                // written.
                SPSQLConnection.CSingletonSPSQLConnection sqlConnManager = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                string errRetStr = "";
                if (sqlConnManager.Connect(dbServer, out errRetStr) == false)
                {
                    errExceptionMsg = errRetStr;
                    return false;
                }

                DataSet rowSet;
                bool ret1 = sqlConnManager.runQueryWithResults(query, out rowSet);
                if (ret1 == false)
                {
                    return false;
                }
                // Only the first table of the result set is read. Zero rows means the document was
                // not found, and the method returns false.
                if (rowSet.Tables[0].Rows.Count == 0)
                {
                    return false;
                }
                StringBuilder retStr = new StringBuilder();
                // Each row contributes its columns 0 to 3 in order, with a line break after each
                // non-empty value. Empty values, including database nulls, and columns past index
                // 3 add nothing. Example: a row "a", "", "c", "d", "e" adds "a", "c" and "d" on
                // three lines.
                for (cnt = 0; cnt < rowSet.Tables[0].Rows.Count; cnt++)
                {
                    for (cnt1 = 0; cnt1 < rowSet.Tables[0].Columns.Count; cnt1++)
                    {
                        string retStr2 = "";
                        switch (cnt1)
                        {
                            case 0:
                                retStr2 = rowSet.Tables[0].Rows[(int)cnt][(int)cnt1].ToString();
                                break;
                            case 1:
                                retStr2 = rowSet.Tables[0].Rows[(int)cnt][(int)cnt1].ToString();
                                break;
                            case 2:
                                retStr2 = rowSet.Tables[0].Rows[(int)cnt][(int)cnt1].ToString();
                                break;
                            case 3:
                                retStr2 = rowSet.Tables[0].Rows[(int)cnt][(int)cnt1].ToString();
                                break;
                            default:
                                break;
                        }
                        if (retStr2.Length > 0)
                        {
                            retStr.Append(retStr2);
                            retStr.AppendLine();
                        }
                    }
                }
                // The query and its text result are appended as UTF-8 to BACKUPQUERYFILE and
                // BACKUPQUERYRESULTSFILE. GetBytes writes no byte-order mark, and successive
                // queries are appended with no separator between them.
                System.IO.FileStream fStream1 = new FileStream(BACKUPQUERYFILE, FileMode.Append);
                byte[] bArr = new UTF8Encoding(true).GetBytes(query);
                fStream1.Write(bArr, 0, bArr.Length);
                fStream1.Close();

                System.IO.FileStream fStream = new FileStream(BACKUPQUERYRESULTSFILE, FileMode.Append);
                bArr = new UTF8Encoding(true).GetBytes(retStr.ToString());
                fStream.Write(bArr, 0, bArr.Length);
                fStream.Close();

                // Unlike the metadata buffers, fileData holds the UTF-16 text with no length
                // prefix and no null terminator.
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                byte[] bDataBuff = uniEncoding.GetBytes(retStr.ToString());
                fileData = new byte[bDataBuff.Length];
                bDataBuff.CopyTo(fileData, 0);
                sqlConnManager.releaseSqlConnection();
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return false;
            }

            return (true);
        }

        /// <summary>
        /// Produces the content and metadata for one file version. fileData comes from the database
        /// read, and fileMetaData is framed as a four-byte byte count followed by the UTF-16
        /// metadata text. Returns 0, or -1 with errExceptionMsg set or the failure logged.
        /// </summary>
        private int BackupVersionWithDD(
            ref string errExceptionMsg,
            ref string itemAttributes,
            ref byte[] fileMetaData,
            ref byte[] fileData,
            ref string sUserSID,
            SPFile fileObj, SPFileVersion fileVersionObj, bool isUIVersionBackup)
        {
            try
            {
                string metaData = "";
                // A failed database read is logged at debug level 1 under this method's qualified
                // name. It ends the backup of this version, and the metadata step is skipped.
                if (!GetBackupVersionDataWithDD(ref errExceptionMsg, ref fileData, fileObj, fileVersionObj, isUIVersionBackup))
                {
                    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
                    return -1;
                }

                // Metadata is gathered only after the content read has succeeded. If this step
                // fails, the method returns -1 without logging here, even though fileData has
                // already been filled.
                if (!GetBackupFileVersionMetadata(ref errExceptionMsg, ref itemAttributes, ref metaData))
                {
                    return -1;
                }

                string strFileVersion = metaData;
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                byte[] bDataBuff = uniEncoding.GetBytes(strFileVersion.ToString());
                // The framing matches BackupArea and BackupWeb, except that no null character is
                // appended here. The length counts only the bytes of metaData.
                byte[] len = System.BitConverter.GetBytes((UInt32)bDataBuff.Length);
                fileMetaData = new byte[len.Length + bDataBuff.Length];
                len.CopyTo(fileMetaData, 0);
                bDataBuff.CopyTo(fileMetaData, len.Length);
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }

            return 0;
        }
    }
}
