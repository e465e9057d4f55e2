/*
 * Restores one web or one portal area from a backup file. RestoreWeb reads a length-prefixed
 * UTF-16 XML payload, parses it into a hashtable of string properties through GetXmlData, and
 * passes control to RestoreArea when the Type entry is "Area". Otherwise it either recreates a
 * top-level web as a site collection on a matching virtual server or adds it as a subweb, and then
 * applies optional properties, regional and navigation settings, users and permissions before
 * calling Update. RestoreArea resolves the parent area, returns early if the area already sits
 * under that parent, and otherwise creates it and writes the cached fields through CVArea.Instance
 * in two SetAreaData passes. Both methods return 0 on success and -1 on failure, putting the
 * reason in errExceptionMsg, and both read instance state such as m_bIsRestoreOutOfPlace.
 */
using System;
using System.Xml;
using System.IO;
using SPDocInterface;
using SP2K3DocServer.XMLUtil;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
    public partial class SPRestore : ISPRestore
    {
        /// <summary>
        /// Returns 0 when the web is restored or the backup file is empty, and -1 otherwise. The
        /// outer catch turns any exception after the file is opened into -1, including parse,
        /// conversion and RestoreArea errors. On an out of place restore, sWebUrl is the
        /// destination that the source web is placed under or at.
        /// </summary>
        private int RestoreWeb(ref string errExceptionMsg,
            string filepath,
            string sVirtualServerUrl,
            string sSiteURL1,
            string sWebUrl)
        {
            // Holds every property parsed from the backup, as strings keyed by property name. It
            // is cleared on the required-property failures, at the end of a successful restore and
            // in the outer catch.
            System.Collections.Hashtable htCachedMetaData = new System.Collections.Hashtable();
            // Set when creating a site collection failed and the loop retries the restore as a
            // subweb. The first error text is then kept in errExceptionMsg: it is joined to any
            // later creation error, or cleared if the subweb is created.
            bool bAddNewMember = false;
            string sParentSiteUrl = sSiteURL1;
            string sSourceParentUrl = "";
            if (!m_bIsRestoreOutOfPlace && sSiteURL1.Length != 0)
            {
                if (string.Compare(sSiteURL1, sWebUrl,  true) != 0)
                {
                    // A case-insensitive compare over sSiteURL1.Length characters tests whether
                    // sWebUrl starts with the site URL. The result 0 means it does.
                    int nPos = string.Compare(sSiteURL1, 0, sWebUrl,  0, sSiteURL1.Length, true);
                    if (nPos == 0)
                    {
                        nPos = sWebUrl.LastIndexOf('/');
                        if (nPos > 0)
                        {
                            sParentSiteUrl = sWebUrl.Substring(0,nPos);
                        }
                    }
                }
            }
			FileStream fd;
            try
            {
				// The file holds a 4-byte length, read with BitConverter in machine byte order,
				// followed by that many bytes of UTF-16 little-endian text.
				fd = new FileStream(filepath, FileMode.Open, FileAccess.Read);

				// An empty file means there is nothing to restore, and it counts as success.
				if(0 == fd.Length)
				{
                    fd.Close();
                    return 0;
				}

            byte[] nbyte = new byte[4];
            fd.Read(nbyte, 0, 4);
            uint stringLinght;
            stringLinght = System.BitConverter.ToUInt32(nbyte, 0);
            byte[] bSource = new byte[stringLinght];
            fd.Read(bSource, 0, (int)stringLinght);

            System.Text.Encoding encoding = System.Text.Encoding.Unicode;
            string sSource1 = encoding.GetString(bSource, 0, bSource.Length);
			fd.Close();
            nbyte = null;
            bSource = null;

            // fix the dangerous XML Symbols
            if (m_bIsEnableXmlModification)
            {
                // The text is escaped once, before both the XMLHelper load and GetXmlData, so both
                // parsers see the same string.
                sSource1 = EscapeXMLData(sSource1);
            }

            XMLHelper XMLHelper1 = new XMLHelper();

            bool bRet = XMLHelper1.Load(sSource1);
            if (bRet == false) return -1;

            // For version 3, the saved role assignments go into the shared field m_webPermissions.
            // RestorePrivileges uses it later for direct access backups, and each call overwrites
            // it.
            if (GetSPVersion() == 3)
            {
                // Get the permissions node since its used in the restore.
                XmlNode rootNode = XMLHelper1.GetRootNode();
                m_webPermissions = rootNode.SelectNodes("Permissions_Web/SPRoleAssignment");
            }
            
            // GetXmlData fills htCachedMetaData from the same text. A negative result ends the
            // restore and puts the web URL in front of the parser's message.
            int nRet = GetXmlData(ref errExceptionMsg, sSource1, ref htCachedMetaData);
            if (nRet<0)
            {
                nbyte = null;
                bSource = null;
                fd.Close();
                errExceptionMsg = string.Format("Error parsing XML data while restoring Web {0}.\n\n",sWebUrl) + errExceptionMsg;
                return -1;
            }

            string sType = (string)htCachedMetaData["Type"];
            
            // Area backups reuse the parsed cache in RestoreArea. Everything below applies only to
            // webs. The file stream is already closed at this point.
            if (sType.CompareTo("Area") == 0)
                return RestoreArea(ref errExceptionMsg, ref htCachedMetaData, sVirtualServerUrl, sSiteURL1, sWebUrl);

            string sTitle="";
            string sDescription;
            string sLoginName;
            string sDisplayName;
            string sEmail;
            string sWebTemplate;
            string sConfiguration="";
            bool bHasUniquePerm = false;

            uint nLanguage = 0;
            uint nWebTemplateId = 0;

			sTitle="";
			sLoginName="";
			sDisplayName="";
			sEmail="";
            sDescription="";

            // Title and Description are stored HTML-encoded, so they are decoded here. A missing
            // value becomes an empty string.
            string tmpstr = (string)htCachedMetaData["Title"];
            if (tmpstr == null)
            {
                sTitle = "";
            }
            else
            {
                sTitle = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(tmpstr);
            }
            tmpstr = (string)htCachedMetaData["Description"];
            if (tmpstr == null)
            {
                sDescription = "";
            }
            else
            {
                sDescription = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(tmpstr);
            }

            // LoginName and Email are used as stored. LoginName is the fallback owner of a new
            // site collection, and Email is passed to Sites.Add.
            sLoginName = (string)htCachedMetaData["LoginName"];
            if (sLoginName == null)
            {
                sLoginName = "";
            }
            sDisplayName = (string)htCachedMetaData["DisplayName"];
            if (sDisplayName == null)
            {
                sDisplayName = "";
            }
            sEmail = (string)htCachedMetaData["Email"];
            if (sEmail == null)
            {
                sEmail = "";
            }
            // Language, WebTemplate, Configuration and Url are all required. If any
            // one is missing, the cache is cleared and the method fails. Convert.ToUInt32 throws
            // on a Language value that is not a number, and the outer catch turns that into a
            // failure.
            string sTemp = (string)htCachedMetaData["Language"];
            if (sTemp == null)
            {
                htCachedMetaData.Clear();
                errExceptionMsg = string.Format("Error getting property \'Language\' for Web '{0}'.", sWebUrl);
                return -1;
            }
            nLanguage = System.Convert.ToUInt32(sTemp);
            
            
            sTemp = (string)htCachedMetaData["WebTemplate"];
            
            if (sTemp == null)
            {
                htCachedMetaData.Clear();
                errExceptionMsg = string.Format("Error getting property \'WebTemplate\' for Web '{0}'.", sWebUrl);
                return -1;
            }
            // The decoded template is later joined with Configuration as "template#configuration",
            // so STS and 1 give STS#1.
            sWebTemplate = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sTemp);

            sConfiguration = (string)htCachedMetaData["Configuration"];
            if (sConfiguration == null)
            {
                htCachedMetaData.Clear();
                errExceptionMsg = string.Format("Error getting property \'Configuration\' for Web '{0}'.", sWebUrl);
                 return -1;
            }

            // Only the exact text "True" sets the flag, so "true" leaves it false. The flag is
            // passed to Webs.Add when a subweb is created.
            sTemp = (string)htCachedMetaData["HasUniquePerm"];
            if (sTemp != null)
            {
                if (sTemp == "True")
                {
                    bHasUniquePerm = true;
                }
            }

            Microsoft.SharePoint.SPWeb spWeb = null;
            Microsoft.SharePoint.SPSite spSite = null;
            string sFullTargetUrl = "";
            string sTargetUrl = "test";
            string sSourceTargetUrl = (string)htCachedMetaData["Url"];
            if (sSourceTargetUrl == null)
            {
                htCachedMetaData.Clear();
                errExceptionMsg = string.Format("Error getting property \'Url\' for Web '{0}'.", sWebUrl);
                return -1;
            }
            sSourceParentUrl = (string)htCachedMetaData["ParentSiteUrl"];
            if (sSourceParentUrl == null)
            {
                // An older backup has no ParentSiteUrl: the restore is taken to be within the site.
                sSourceParentUrl = sParentSiteUrl;
            }
            // On an in-place restore with a known parent, the parent computed from the arguments
            // overrides the backup's ParentSiteUrl.
            if (!m_bIsRestoreOutOfPlace && sParentSiteUrl.Length != 0)
            {
                sSourceParentUrl = sParentSiteUrl;
            }
            string sSourceWebName;
            // The source web name is the last segment of the backup Url, so /sites/a/b gives b. A
            // Url with no slash makes the method return -1.
            int sourcepos = sSourceTargetUrl.LastIndexOf("/");
            if (sourcepos != -1)
            {
                sourcepos = sourcepos + 1;
                sSourceWebName = sSourceTargetUrl.Substring(sourcepos);
            }
            else
            {
				return -1;
			}
			
			// bIsOwner marks an in-place restore whose backup Url equals its parent, meaning the
			// top-level web of a site collection. Such a web is restored as a site collection on a
			// virtual server, and every other web is added as a subweb.
			bool bIsOwner = false;
			if (!m_bIsRestoreOutOfPlace && sSourceParentUrl == sSourceTargetUrl)
			{
				bIsOwner = true;
			}

           	// The loop runs at most twice. Only a failed Sites.Add continues, and it clears
           	// bIsOwner first, so the second pass takes the subweb branch. Every other path breaks
           	// or returns.
           	while(true)
            {
				try
				{
				if (bIsOwner)
				{
					// Virtual servers in the Unsupported or Deleted state are skipped. The first
					// one whose lowercased URL equals the lowercased sVirtualServerUrl is used. A
					// break inside the switch leaves only the switch, so the bFound check below
					// ends the foreach.
					Microsoft.SharePoint.Administration.SPGlobalAdmin spGlobal  = new Microsoft.SharePoint.Administration.SPGlobalAdmin();
					bool bFound = false;
					Microsoft.SharePoint.Administration.SPVirtualServer spVirtualServer = null;
					foreach(Microsoft.SharePoint.Administration.SPVirtualServer vs in spGlobal.VirtualServers)
					{
                        switch (vs.State)
                        {
                        case Microsoft.SharePoint.Administration.SPVirtualServerState.Unsupported:
                        case Microsoft.SharePoint.Administration.SPVirtualServerState.Deleted:
                            break;
                        default: 
							{
								sFullTargetUrl = "";
								sFullTargetUrl = vs.Url.ToString().ToLower();
								
								if (sFullTargetUrl == sVirtualServerUrl.ToLower())
								{
									spVirtualServer = vs;
									bFound = true;
									break;
								}
								// If the URL did not match, an https virtual server may have been
								// passed in by its IP address, so compare against that as well.
								if (bFound == false && vs.Url.Scheme.ToLower() == "https")
								{
									// For https servers, the address from
									// SPBackup.GetVirtualServerIP is compared as well. A null
									// result moves on to the next virtual server.
									sFullTargetUrl = SPBackup.GetVirtualServerIP(ref errExceptionMsg, vs);
									if (sFullTargetUrl == null)
										break;
									if (sFullTargetUrl == sVirtualServerUrl.ToLower())
									{
										spVirtualServer = vs;
										bFound = true;
										break;
									}
								}
								break;
							}
						}
						if (bFound)
							break;
					}
					if (bFound == false)
					{
						errExceptionMsg = string.Format("Could not find Virtual Server '{0}'.", sVirtualServerUrl);
						return -1;
					}
					// Out of place, the target is sWebUrl itself when its last segment equals the
					// source web name (ignoring case), and sWebUrl/name otherwise. Example:
					// .../dest with source b gives .../dest/b.
					if (m_bIsRestoreOutOfPlace)
					{
						try
						{
							int nPos = sWebUrl.LastIndexOf("/");
							if (nPos != -1)
							{
								nPos = nPos + 1;
								string sLastSegment = sWebUrl.Substring(nPos);
								if (sLastSegment.ToLower() == sSourceWebName.ToLower())
								{
									sTargetUrl = GetServerBasedSiteUrl( string.Format(sWebUrl));
								}
								else
								{
									sTargetUrl = GetServerBasedSiteUrl( string.Format("{0}/{1}", sWebUrl, sSourceWebName));
								}
							}
						}
						catch (Exception) 
						{
							// If computing the target throws, the source web name is appended to
							// sWebUrl.
							sTargetUrl = GetServerBasedSiteUrl( string.Format("{0}/{1}", sWebUrl, sSourceWebName));
						}
						
					}
					else
					{
						// In place, a web whose backup Url equals its parent is placed at the
						// server-based form of sWebUrl. Otherwise only its own name is used as the
						// key.
						if (sSourceTargetUrl.ToLower() == sSourceParentUrl.ToLower())
						{
							sTargetUrl = GetServerBasedSiteUrl( sWebUrl);
						}
						else
						{
							sTargetUrl = sSourceWebName;
						}
					}
					// If GetServerBasedSiteUrl returns null, an in-place restore uses "." as the
					// site key, while an out of place restore fails.
					if (sTargetUrl == null)
					{
						if (!m_bIsRestoreOutOfPlace)
							sTargetUrl = ".";
						else
						{
							errExceptionMsg = string.Format("Cannot Perform Out of Place Restore of Site: '{0}'", sParentSiteUrl);
							return -1;
						}
					}
						string sPath;
						// The new site collection's owner is the current process owner, or the
						// backup's LoginName when that is null.
						sPath = GetCurrentProcessOwner();
						if (sPath == null)
							sPath = sLoginName;

						try
						{
							// Reading spSite.ID makes a lookup failure surface here, so any
							// exception from the indexer or the ID read is treated as no existing
							// site, and the site is created.
							spSite = spVirtualServer.Sites[sTargetUrl];
							Guid dummy = spSite.ID;
						}
						catch 
						{
							spSite = null;
						}
							// It's new.
                        if (spSite == null)
                        {
							// For direct access backups, the template is looked up by
							// WebTemplateId among the virtual server's templates for the language.
							// The text before the last '#' replaces sWebTemplate, so STS#1 gives
							// STS. With no match, the backup's WebTemplate stays. A missing
							// WebTemplateId leaves the id at 0.
							if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
							{
								sTemp = (string)htCachedMetaData["WebTemplateId"];
								if (sTemp != null)
								{
									nWebTemplateId = System.Convert.ToUInt32(sTemp);
								}
								foreach (Microsoft.SharePoint.SPWebTemplate wt in spVirtualServer.GetWebTemplates(nLanguage))
								{
									if (wt.ID == nWebTemplateId)
									{
										 string tt= wt.Name;
										 int nFind = tt.LastIndexOf('#');
										 if (nFind > 0)
											 sWebTemplate = tt.Substring(0, nFind);
										 break;
									}
								}
							}
                            try
                            {
                                spSite = spVirtualServer.Sites.Add(sTargetUrl, sTitle, sDescription, nLanguage,
                                    string.Format("{0}#{1}",sWebTemplate,sConfiguration), sPath, null, sEmail);
                            }
							catch (Exception sse)
							{
								// The exception text is kept so that it can be reported together
								// with the error of the subweb attempt if that also fails.
								errExceptionMsg = sse.ToString();
								// Site collection could not be created, add it as a web instead.
								bAddNewMember = true;
								bIsOwner = false;
								continue;
							}
                    	}

                        // An existing site collection is opened as it is, and the properties below
                        // are applied to its top web.
                        spWeb = spSite.OpenWeb();
						break;
					}
					else
					{
						// Subweb path: a site is opened from sWebUrl, and the new web is added to
						// the Webs collection of the web it opens.
						spSite = new Microsoft.SharePoint.SPSite(sWebUrl);
						Microsoft.SharePoint.SPWeb tempWeb = spSite.OpenWeb();
						Microsoft.SharePoint.SPWebCollection Webs;
						Webs = tempWeb.Webs;
						if (m_bIsRestoreOutOfPlace)
						{
							sTargetUrl = sSourceWebName;
						}
						else
						{
							if (sSourceTargetUrl.ToLower() == sSourceParentUrl.ToLower())
							{
								sTargetUrl = GetServerBasedSiteUrl( sWebUrl);
							}
							else
							{
								sTargetUrl = sSourceWebName;
							}
						}

                        // The same template-name lookup as above, but against the templates of the
                        // opened site rather than the virtual server.
                        if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
                        {
                            sTemp = (string)htCachedMetaData["WebTemplateId"];
                            if (sTemp != null)
                            {
                                nWebTemplateId = System.Convert.ToUInt32(sTemp);
                            }
                            foreach (Microsoft.SharePoint.SPWebTemplate wt in spSite.GetWebTemplates(nLanguage))
                            {
                                if (wt.ID == nWebTemplateId)
                                {
                                    string tt = wt.Name;
                                    int nFind = tt.LastIndexOf('#');
                                    if (nFind > 0)
                                        sWebTemplate = tt.Substring(0, nFind);
                                    break;
                                }
                            }

                        }

							// Creates the web with the unique-permission flag read earlier. The
							// new URL is recorded in m_sOutOfPlaceRestoreWebCreated for every
							// subweb created here, whether or not the restore is out of place.
							spWeb = Webs.Add(sTargetUrl, sTitle, sDescription, nLanguage, 
							                 string.Format("{0}#{1}",sWebTemplate,sConfiguration), bHasUniquePerm, false);
							m_sOutOfPlaceRestoreWebCreated = spWeb.Url;
							// When the subweb fallback succeeds, the stored site-collection error
							// is discarded.
							if (bAddNewMember == true)
							{
								errExceptionMsg = "";
							}
						break;
					}

				}
				catch (Exception ssc)
                {
					sTemp = "";
					// A creation error names the target and parent. After a fallback, the message
					// also carries the earlier site-collection error.
					sTemp = string.Format("Error creating Adding Site/Web '{0}' under '{1}'.\n\n", sTargetUrl, sParentSiteUrl);
					if (bAddNewMember == true)
					{
						errExceptionMsg = sTemp + errExceptionMsg + "\n\n" + ssc.ToString();
					}
					else
					{
						errExceptionMsg = sTemp + ssc.ToString();
					}
					return -1;
				}//Site Creation Exception
            }

                // Each optional property is applied only if present, and each setter's exception
                // is swallowed, so one bad value does not stop the rest of the restore.
                sTemp = (string)htCachedMetaData["AlternateHeader"];
                if (sTemp != null)
                {
                    try
                    {
                        spWeb.AlternateHeader = sTemp;
                    }
                    catch
                    {
                    }
                }

                sTemp = (string)htCachedMetaData["CurrencyLocaleID"];
                if (sTemp != null)
                {
                    try
                    {
                        spWeb.CurrencyLocaleID = System.Convert.ToInt32(sTemp);
                    }
                    catch
                    {
                    }
                }

                // HasUniquePerm is set again here because an existing site collection's web was
                // opened without it.
                sTemp = (string)htCachedMetaData["HasUniquePerm"];
                if (sTemp != null)
                {
                    bool bUniquePerm = false;
                    if (sTemp == "True")
                    {
                        bUniquePerm = true;
                    }
                    try
                    {
                        spWeb.HasUniquePerm = bUniquePerm;
                    }
                    catch
                    {
                    }
                }

                sTemp = (string)htCachedMetaData["IncludeSupportingFolders"];
                if (sTemp != null)
                {
                    bool bIncludeSupportingFolders = false;
                    if (sTemp == "True")
                    {
                        bIncludeSupportingFolders = true;
                    }
                    try
                    {
                        spWeb.IncludeSupportingFolders = bIncludeSupportingFolders;
                    }
                    catch
                    {
                    }
                }

                sTemp = (string)htCachedMetaData["PresenceEnabled"];
                if (sTemp != null)
                {
                    bool bPresenceEnabled = false;
                    if (sTemp == "True")
                    {
                        bPresenceEnabled = true;
                    }
                    try
                    {
                        spWeb.PresenceEnabled = bPresenceEnabled;
                    }
                    catch
                    {
                    }
                }

                sTemp = (string)htCachedMetaData["Theme"];
                if (sTemp != null)
                {
                    try
                    {
                        spWeb.ApplyTheme(sTemp);
                    }
                    catch
                    {
                    }
                }

                sTemp = (string)htCachedMetaData["RequestAccessEmail"];
                if (sTemp != null)
                {
                    try
                    {
                        spWeb.Permissions.RequestAccessEmail = sTemp;
                    }
                    catch
                    {
                    }
                }

                // A RequestAccess value other than "True" clears the access email. It must run
                // after RequestAccessEmail, or the email would be set again.
                sTemp = (string)htCachedMetaData["RequestAccess"];
                if (sTemp != null)
                {
                    try
                    {
                        if (sTemp != "True")
                        {
                            spWeb.Permissions.RequestAccessEmail = "";
                        }
                    }
                    catch
                    {
                    }
                }

                // Regional and navigation settings come from the same cache and are applied to the
                // opened web before the portal, permission and anonymous settings.
                SetRegionalSettings(ref errExceptionMsg, ref htCachedMetaData, ref spWeb);

                SetWebNavigationProperties(ref spWeb, ref htCachedMetaData, ref errExceptionMsg);

                // PortalName is applied only when PortalUrl is present. Any failure, including one
                // from a missing PortalName, is swallowed.
                sTemp = (string)htCachedMetaData["PortalUrl"];
                if (sTemp != null)
                {
                    try
                    {
                        spWeb.Site.PortalUrl = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sTemp);
                    }
                    catch
                    {
                    }
                    sTemp = (string)htCachedMetaData["PortalName"];
                    try
                    {
                        spWeb.Site.PortalName = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sTemp);
                    }
                    catch
                    {
                    }
                }

                // Direct access backups restore the role assignments captured in m_webPermissions.
                // Other backups add users from the cache first and then their permissions.
                if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
                {
                    RestorePrivileges(spWeb, m_webPermissions);
                }
                else
                {
                    addWebUsers(ref errExceptionMsg, htCachedMetaData, ref spWeb);
                    addWebPermissions(ref errExceptionMsg, htCachedMetaData, spWeb);
                }

                RestoreAnonymousProperties(ref spWeb, ref htCachedMetaData);

                    // An Update failure does not fail the restore: the exception text goes only
                    // into sTemp, and the method still returns 0.
                    try
                    {
                        spWeb.Update();
                    }
                    catch (Exception sEx)
                    {
                        sTemp = sEx.ToString();
                    }

                htCachedMetaData.Clear();
                spWeb.Close();
                spSite.Close();

            } catch (Exception oex) { 
                // Reached for any exception after the file is opened, including those from
                // GetXmlData, Convert calls, RestoreArea and the property code.
                htCachedMetaData.Clear();
                string sError = string.Format("Error restoring Web '{0}'.\n\n", sWebUrl);
                errExceptionMsg = sError + oex.ToString();
                return -1; }
            return 0;
        }

        public void StripEndingSlash(ref string sURL)
        {
            string sRetVal = sURL.ToString().Trim();
            if (sRetVal.EndsWith("/"))
            {
                sURL = sRetVal.Substring(0, sRetVal.Length - 1);
            }
        }

        /// <summary>
        /// Returns 0 when the area already exists under the resolved parent or was created, and -1
        /// with a message when the parent is not an area or creation or the first data write fails.
        /// Exceptions from conversions propagate to the caller.
        /// </summary>
        private int RestoreArea(ref string errExceptionMsg, ref System.Collections.Hashtable htCachedMetaData, string sVirtualServerUrl, string sSiteURL1, string sWebUrl)
        {
            string sbstr = "";
            string sParentURL;
            // On an out of place restore the area goes under the given site,
            // otherwise under the parent stored in the backup.
            if (m_bIsRestoreOutOfPlace)
            {
                sParentURL = sSiteURL1;
            }
            else
            {
                sParentURL = (string)htCachedMetaData["ParentURL"];
            }
            
            StripEndingSlash(ref sVirtualServerUrl);
            StripEndingSlash(ref sParentURL);
            Guid guidParentID;
            string sRet;
            if (sParentURL.CompareTo(sVirtualServerUrl) == 0)
            {
                // Top level area: its parent is the portal's home area.
                if (!CVArea.Instance.GetHomeAreaID(sVirtualServerUrl, out guidParentID))
                {
                    sRet = string.Format("Area can be only restored to a SharePoint Portal Server.'{0}' is not a Portal Server.\n\n", sVirtualServerUrl );
                    errExceptionMsg = sRet + CVArea.Instance.LastError;
                    return -1;
                }
            }
            else
            {	// SubArea - Is the Parent URL valid Area in this portal Site?
                // For a sub area, the parent URL must open a web that CVArea reports as an area of
                // this portal. That web's ID becomes the parent ID, and both objects are disposed
                // by the using blocks.
                using (Microsoft.SharePoint.SPSite spSite = new Microsoft.SharePoint.SPSite(sParentURL))
                using (Microsoft.SharePoint.SPWeb spWeb = spSite.OpenWeb())
                {
                    if (!CVArea.Instance.IsArea(spWeb, sVirtualServerUrl))
                    {
                        sRet = string.Format("Area can be only restored to a SharePoint Portal Server Root or as a Sub Area.'{0}' is not an Area.\n\n", spWeb.Url );
                        errExceptionMsg = sRet + CVArea.Instance.LastError;
                        return -1;
                    }
                    guidParentID = spWeb.ID;
                }
            }
            string sWebTemplate = (string)htCachedMetaData["WebTemplate"];
            string sAreaName = (string)htCachedMetaData["AreaName"];
            sAreaName = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaName);
            string sTargetURL = (string)htCachedMetaData["Url"];
            // The area key is the last segment of the backup Url, or the whole Url when it has no
            // slash.
            string sArea = sTargetURL;
            int nPos;
            nPos = sTargetURL.LastIndexOf('/');
            if (nPos >= 0)
            {
                sArea = sTargetURL.Substring(nPos + 1);
            }
            
            sbstr = (string)htCachedMetaData["AreaID"];
            Guid guidArea;
            // if this area already exists in the portal site area config
            if (sbstr!=null)
            {
                guidArea = new Guid(sbstr);
                AreaData ad1 = CVArea.Instance.GetAreaData(guidArea);
                if (ad1 != null)
                {
                    // An area with the stored AreaID already under the same parent is left
                    // untouched, and the call succeeds. One under a different parent does not stop
                    // a new area from being created.
                    if (ad1.ParentID == guidParentID)
                    {
                        return 0;
                    }
                }
            }

            string sTemp = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sWebTemplate);

            // CreateArea returns the new area's ID in guidArea, replacing any ID parsed above.
            if (false == CVArea.Instance.CreateArea(sVirtualServerUrl, sArea, guidParentID, sTemp, out guidArea))
            {
                sRet = string.Format("Failed to Create Area '{0}'.\n\n", sArea);
                errExceptionMsg =   sRet + CVArea.Instance.LastError;
                return -1;
            }

            AreaData ad = CVArea.Instance.GetAreaData(guidArea);
            if (ad.WebUrl != sTargetURL)
            {
                string sHostedSite = sVirtualServerUrl + sTargetURL;
                if (sVirtualServerUrl.EndsWith("/") && sTargetURL.StartsWith("/"))
                    sHostedSite = sVirtualServerUrl + sTargetURL.Substring(1);
                if (!sVirtualServerUrl.EndsWith("/") && !sTargetURL.StartsWith("/"))
                    sHostedSite = sVirtualServerUrl + "/" + sTargetURL;
                CVArea.Instance.AddUrlToMap(sHostedSite, guidArea);
            }
            
            // First write: only the appearance date and the name are set before SetAreaData. An
            // empty AreaName keeps the name CreateArea assigned.
            sbstr = (string)htCachedMetaData["AppearanceDate"];
            if (sbstr != null)
            {
                ad.AppearanceDate = GetDateTime(sbstr, true);
            }
            
            if (sAreaName.Length != 0)
                ad.AreaName = sAreaName;
            
            bool bRetval = CVArea.Instance.SetAreaData(sVirtualServerUrl, guidArea, ad);
            
            // Only this first write is checked, and its failure fails the restore.
            if (!bRetval)
            {
                sRet = string.Format("Failed to Set Area Data'{0}'.\n\n", sArea );
                errExceptionMsg =  sRet + CVArea.Instance.LastError;
                return -1;
            }

            // The remaining cached fields are copied onto the same AreaData object. Convert and
            // Guid throw on malformed text, and nothing here catches it.
            sbstr = (string)htCachedMetaData["Bool1"];
            if (sbstr != null)
            {
                ad.Bool1 = System.Convert.ToBoolean(sbstr);
            }
            sbstr = (string)htCachedMetaData["Bool2"];
            if (sbstr != null)
            {
                ad.Bool2 = System.Convert.ToBoolean(sbstr);
            }
            sbstr = (string)htCachedMetaData["Bool3"];
            if (sbstr != null)
            {
                ad.Bool3 = System.Convert.ToBoolean(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["CreationDate"];
            if (sbstr != null)
            {
                ad.CreationDate = GetDateTime(sbstr, true);
            }
            
            sbstr = (string)htCachedMetaData["Datetime1"];
            if (sbstr != null)
            {
                ad.Datetime1 = GetDateTime(sbstr, true);
            }
            
            sbstr = (string)htCachedMetaData["ExpirationDate"];
            if (sbstr != null)
            {
                ad.ExpirationDate = GetDateTime(sbstr, true);
            }
            
            sbstr = (string)htCachedMetaData["LastModified"];
            if (sbstr != null)
            {
                ad.LastModified = GetDateTime(sbstr, true);
            }
            
            sbstr = (string)htCachedMetaData["Depth"];
            if (sbstr != null)
            {
                ad.Depth = System.Convert.ToInt32(sbstr);
            }
            
            
            sbstr = (string)htCachedMetaData["Description"];
            if (sbstr != null)
            {
                ad.Description = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["HonorOrder"];
            if (sbstr != null)
            {
                ad.HonorOrder = System.Convert.ToBoolean(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["InheritUrl"];
            if (sbstr != null)
            {
                ad.InheritUrl = System.Convert.ToByte(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Int1"];
            if (sbstr != null)
            {
                ad.Int1 = System.Convert.ToInt32(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Int2"];
            if (sbstr != null)
            {
                ad.Int2 = System.Convert.ToInt32(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Int3"];
            if (sbstr != null)
            {
                ad.Int3 = System.Convert.ToInt32(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["IsPublicNav"];
            if (sbstr != null)
            {
                ad.IsPublicNav = System.Convert.ToBoolean(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["LargeIconUrl"];
            if (sbstr != null)
            {
                ad.LargeIconUrl = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["ListingCount"];
            if (sbstr != null)
            {
                ad.ListingCount = System.Convert.ToInt32(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Navigation"];
            if (sbstr != null)
            {
                // Only the exact text "Hide" hides the area, and any other value shows it.
                ad.Navigation = sbstr.CompareTo("Hide") == 0 ? AreaNavigation.Hide : AreaNavigation.Show;
            }
            
            sbstr = (string)htCachedMetaData["NText1"];
            if (sbstr != null)
            {
                ad.NText1 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["NVarChar1"];
            if (sbstr != null)
            {
                ad.NVarChar1 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["NVarChar2"];
            if (sbstr != null)
            {
                ad.NVarChar2 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["NVarChar3"];
            if (sbstr != null)
            {
                ad.NVarChar3 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["NVarChar4"];
            if (sbstr != null)
            {
                ad.NVarChar4 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Order"];
            if (sbstr != null)
            {
                ad.Order = System.Convert.ToInt32(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["Owner"];
            if (sbstr != null)
            {
                ad.Owner = sbstr;
            }
            
            sbstr = (string)htCachedMetaData["OwnerEmail"];
            if (sbstr != null)
            {
                ad.OwnerEmail = sbstr;
            }
            
            sbstr = (string)htCachedMetaData["OwnerGuid"];
            if (sbstr != null)
            {
                ad.OwnerGuid = new Guid(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["OwnerPicture"];
            if (sbstr != null)
            {
                ad.OwnerPicture = sbstr ;
            }
            
            // The presence of ParentID only triggers the assignment. The stored value is ignored,
            // and the parent resolved above is used.
            sbstr = (string)htCachedMetaData["ParentID"];
            if (sbstr != null)
            {
                ad.ParentID = guidParentID;
            }
            
            sbstr = (string)htCachedMetaData["SmallIconUrl"];
            if (sbstr != null)
            {
                ad.SmallIconUrl = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["System"];
            if (sbstr != null)
            {
                ad.System = System.Convert.ToBoolean(sbstr);
            }
            
            sbstr = (string)htCachedMetaData["UrlNavigation"];
            if (sbstr != null)
            {
                ad.UrlNavigation = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sbstr);
            }
            
            // The second write's result is not checked, so the method returns 0 even if it fails.
            CVArea.Instance.SetAreaData(sVirtualServerUrl, guidArea, ad );
            
            return 0;
        }
    }
}
