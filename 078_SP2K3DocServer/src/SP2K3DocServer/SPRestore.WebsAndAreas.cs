/*
 * Restores one SharePoint web, or a portal area, from a backup file. RestoreWeb reads a
 * length-prefixed UTF-16 XML blob and optionally escapes it before loading it. GetXmlData then
 * flattens it into a hashtable of string properties, which drives every later step. Entries whose
 * Type is "Area" go to RestoreArea, which builds the area through the CVArea singleton. Other
 * entries become a new site collection (falling back to a subweb) or a subweb, and the cached
 * properties are then applied to it one by one. Instance state links the steps:
 * m_bIsRestoreOutOfPlace and m_bIsEnableXmlModification steer the path, m_webPermissions is filled
 * while reading and used when users are restored, and m_sOutOfPlaceRestoreWebCreated records the
 * web that was created.
 */
using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using CVComDocServerAssist;
using System.Security.Principal;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Xml;
using AxComAdmin;
using AxCOMRes;
using AxefssnmgLib;
using ComAdmin;
using COMRes;
using EFSSNMGLib;
using efstorageLib;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;
using SP2K3DocServer;
using SP2K3DocServer.CustomProperty;
using SP2K3DocServer.XMLUtil;
using SPDocInterface;

namespace SP2K3DocServer
{
	public partial class SPRestore : ISPRestore
	{
		//*******************************************
		//***   SP restore functions
		//*******************************************

		private int RestoreWeb(
									ref string	errExceptionMsg,
									string		filepath,
									string		sVirtualServerUrl,
									string		sSiteURL1,
									string		sWebUrl)
		{
			// Filled by GetXmlData with property name to string value pairs; every later step
			// reads from it, and most exit paths clear it.
			Hashtable htCachedMetaData	= new Hashtable();
			string sUrl					= "test";
			bool bPortalWeb				= false;
			// Set when creating a site collection fails and the loop below falls back to adding a
			// subweb; it tells later code to keep, or to clear, the first failure's message.
			bool bRetry					= false;


			// Starts as the caller's site URL; for in-place restores it may be replaced below by
			// the parent of sWebUrl.
			string sSiteURL				= sSiteURL1;
			string sParentPath			= "";
			int iHasRootWeb1In			= 0;
			int index					= 0;

			//*******************************
			//		Get Site URL
			//*******************************

			if(m_bIsRestoreOutOfPlace == false)
			{
				if (sSiteURL1.Length > 0 && String.Compare(sSiteURL1, sWebUrl, true) != 0)
				{
					//*** Check if Restore Destination is Site itself
					//		Then IGNORE the Restore SITE URL

					iHasRootWeb1In = String.Compare(sSiteURL1, 0, sWebUrl, 0, sSiteURL1.Length, true);

					// Zero means sWebUrl starts with sSiteURL1, compared without regard to case.
					if (iHasRootWeb1In == 0)
					{
						index = sWebUrl.LastIndexOf('/');
						// The index > 0 guard leaves sSiteURL unchanged when sWebUrl has no '/' or
						// has one only at position zero.
						if (index > 0)
						{
							sSiteURL = sWebUrl.Substring(0, index);
						}
					}
				}
			}




			//****************************
			//*  Read the Document
			//***************************

			try
			{
				// The file holds a 4-byte unsigned length in the machine's byte order, followed by
				// that many bytes of UTF-16 text.
				FileStream fileStream = new FileStream(
					filepath,
					FileMode.Open,
					FileAccess.Read);


				// An empty backup file counts as success and restores nothing.
				if( fileStream.Length == 0 )
				{
					fileStream.Close();
					return 0;
				}


				byte[] lengthInByte	= new byte[4];
				fileStream.Read(lengthInByte,0,4);

				UInt32 strLength = BitConverter.ToUInt32(lengthInByte,0);
				// The buffer is sized from the length prefix, so a prefix beyond int range or the
				// file size affects this allocation and read.
				byte[] unEncodedData = new byte[(int)strLength];
				fileStream.Read(unEncodedData,0,(int)strLength);



				//*** Step 5: Decode

				Encoding enc		= Encoding.Unicode;
				// Encoding.Unicode is UTF-16 little-endian, so each character takes two of the
				// bytes just read.
				string xmlData	= enc.GetString(unEncodedData, 0, unEncodedData.Length);
				fileStream.Close();

				lengthInByte		= null;
				unEncodedData	= null;


				//*** Step 6: Modifiy the parse XSL data if enabled
				if(m_bIsEnableXmlModification)
				{
					// Escaping runs on the raw text before XMLHelper parses it, so it has to leave
					// well-formed XML.
					xmlData = EscapeXMLData(xmlData);
				}
				XMLHelper xmlHelper = new XMLHelper();

				//*** Step 7: Load XML
				if(!xmlHelper.Load(xmlData))
				{
					// A load failure returns -1 without putting any text in errExceptionMsg.
					return -1;
				}

				// Get Permissions for SPVERSION 3
				if(GetSPVersion() == 3)
				{
					// Only version 3 reads the role assignments; on other versions
					// m_webPermissions keeps whatever it held before. The value is consumed at
					// Step 12.11 when DirectAccessBackup is "True".
					XmlNode oRootNode = xmlHelper.GetRootNode();
					m_webPermissions = oRootNode.SelectNodes("Permissions_Web/SPRoleAssignment");
				}

				//*** Step 8:	Parse Data
				if(GetXmlData(ref errExceptionMsg, xmlData, ref htCachedMetaData) < 0)
				{
					string errStr;
					lengthInByte = null;
					unEncodedData = null;

					fileStream.Close();
					// Adds the web URL in front of the detail that GetXmlData wrote into
					// errExceptionMsg.
					errStr = String.Format("Error parsing XML data while restoring Web {0}.\n\n", sWebUrl);
					errExceptionMsg = errStr + errExceptionMsg;

					return -1;
				}


				//*** Step 8.5:	Call Area Implementation if the type says "Area"
				string sWebType = (string)htCachedMetaData["Type"];

				// An "Area" entry is restored entirely by RestoreArea, and its result is returned
				// directly. A missing Type key leaves sWebType null, so this call throws into the
				// outer catch and is reported as "Error restoring Web".
				if (sWebType.CompareTo("Area") == 0)
				{
					int iReturnCode = RestoreArea (ref errExceptionMsg, ref htCachedMetaData, 
						sVirtualServerUrl, sSiteURL1, sWebUrl);
					return (iReturnCode);
				}

				//*** Step 9:	Extract MetaData

				string sLoginName	= "";
				string sDisplayName	= "";
				string sEmail		= "";
				string sLanguage	= "";
				string sWebTemplate	= "";
				string sUrl1			= "";
				string sConfiguration = "";
				string sTitleValue = "";
				string sDescriptionValue = "";

				bool bHasUniquePerm = false;

				uint lLanguage		= 0;
				uint webTemplateId = 0;

				// Title and Description are optional; when present they are HTML-decoded, and when
				// absent they become empty strings.
				sTitleValue = (string)htCachedMetaData["Title"];
				if (sTitleValue == null)
				{
					sTitleValue = "";
				}
				else
				{
					sTitleValue = SPEncode.HtmlDecode(sTitleValue);
				}
				
				sDescriptionValue = (string)htCachedMetaData["Description"];
				if (sDescriptionValue == null)
				{
					sDescriptionValue = "";
				}
				else
				{
					sDescriptionValue = SPEncode.HtmlDecode(sDescriptionValue);
				}

				//*** Step 9.1:			Get LoginName

				sLoginName = (string)htCachedMetaData["LoginName"];
				// LoginName, DisplayName and Email are optional and default to empty strings;
				// LoginName is used only when the process owner cannot be found.
				if(sLoginName == null)
				{
					sLoginName = "";
				}

				//*** Step 9.2:			Get DisplayName

				sDisplayName = (string)htCachedMetaData["DisplayName"];
				if(sDisplayName == null)
				{
					sDisplayName = "";
				}

				//*** Step 9.3:			Get Email

				sEmail = (string)htCachedMetaData["Email"];
				if(sEmail == null)
				{
					sEmail = "";
				}

				//*** Step 9.4:			Get WebTemplate

				sLanguage = (string)htCachedMetaData["Language"];
				// Language, WebTemplate, Configuration and Url are required; each missing one
				// clears the cache and returns -1 naming the property. sLanguage is reused as
				// scratch for every property read from here on.
				if(sLanguage == null)
				{
					htCachedMetaData.Clear();
					errExceptionMsg = String.Format("Error getting property 'Language' for Web '{0}'.", sWebUrl);
					return -1;
				}
				// A non-numeric Language makes Convert throw, and the outer catch reports it.
				lLanguage = Convert.ToUInt32(sLanguage);

				sLanguage = (string)htCachedMetaData["WebTemplate"];
				if(sLanguage == null)
				{
					htCachedMetaData.Clear();
					errExceptionMsg = String.Format("Error getting property 'WebTemplate' for Web '{0}'.", sWebUrl);
					return -1;
				}
				// WebTemplate is HTML-decoded but Configuration is not; the two are later joined
				// as "template#configuration".
				sWebTemplate = SPEncode.HtmlDecode(sLanguage);

				//*** Step 9.5:			Get Configuration

				sLanguage = (string)htCachedMetaData["Configuration"];
				if(sLanguage == null)
				{
					htCachedMetaData.Clear();
					errExceptionMsg = String.Format("Error getting property 'Configuration' for Web '{0}'.", sWebUrl);
					return -1;
				}
				sConfiguration = sLanguage;


				//*** Step 9.6:			Get has Unique Perm

				sLanguage = (string)htCachedMetaData["HasUniquePerm"];
				if(sLanguage != null)
				{
					// Only the exact, case-sensitive text "True" sets the flag; "true" or any
					// other value leaves it false.
					if(sLanguage == "True")
					{
						bHasUniquePerm = true;
					}
				}

				//*** Step 9.7:			Get Url
				SPWeb webSiteObject		= null;
				SPSite siteObject		= null;


				sLanguage = (string)htCachedMetaData["Url"];
				if(sLanguage == null)
				{
					htCachedMetaData.Clear();
					errExceptionMsg = String.Format("Error getting property 'Url' for Web '{0}'.", sWebUrl);
					return -1;
				}
				sUrl1 = sLanguage;

				// The value of ParentSiteUrl metdata property was introduced in SP2007. If
				// ParentSiteUrl is not found (SP2003 backups), we assume that the restoring is
				// within site and hence % to be used as the home site. Many error checkings are done
				// downstream to ensure the ParentSiteUrl matches with the 'within site' assumption.
				sParentPath	= "";
				// A backup without ParentSiteUrl falls back to the site URL, as the note above says.
				sParentPath = (string)htCachedMetaData["ParentSiteUrl"];
				if(sParentPath == null)
				{
					sParentPath = sSiteURL;
				}

				// For in-place restores, a non-empty sSiteURL overrides any ParentSiteUrl read
				// from the backup.
				if(m_bIsRestoreOutOfPlace == false)
				{
					//*** if NOT, then modify sParentPath = sSiteUrl1
					if(sSiteURL.Length > 0)
					{
						sParentPath = sSiteURL;
					}
				}

				//*** Get the parent path Name
				int index1 = sUrl1.LastIndexOf("/");
				// webName is the last segment of the backed-up Url: "/sites/a/b" gives "b". A Url
				// with no '/' returns -1 and leaves errExceptionMsg untouched.
				string webName = "";

				if (index1 != -1)
				{
					index1 = index1 + 1;
					webName = sUrl1.Substring(index1);
				}
				else
				{
					return -1;
				}

				bPortalWeb = false;


				// The web counts as the top of a site collection only when, in place, its
				// backed-up Url equals the parent path exactly (case-sensitive). That path creates
				// a site collection instead of a subweb.
				if(m_bIsRestoreOutOfPlace == false && sParentPath == sUrl1)
				{
					bPortalWeb			= true;
				}


				// Runs at most twice. The first pass may try Sites.Add; if that throws, bPortalWeb
				// is cleared and the second pass adds a subweb. It then either breaks out or
				// returns through the catch.
				while(true)
				{
					try
					{

						//*** Step 10:	Check for Portal Web
						if(bPortalWeb == true)
						{
							SPGlobalAdmin spGlobalAdmin = new SPGlobalAdmin();
							bool bVirtualServerFound = false;
							SPVirtualServer oNewVirtualServer = null;

							// Finds the target virtual server, skipping servers offline for
							// backup/restore or upgrade. Only the first match is used.
							foreach (SPVirtualServer vs in spGlobalAdmin.VirtualServers)
							{
								//DO NOT READ from Offline Virtual servers
								switch (vs.State)
								{
									case SPVirtualServerState.OfflineForBackupRestore:
										continue;
									case SPVirtualServerState.OfflineForUpgrade:
										continue;
									default:
										break;
								}

								//*** Are we restoring to the same Virtual Server
								string temp1 = "";

								temp1 = vs.Url.ToString().ToLower();
								// Compared as lower-case strings, so a difference such as a
								// trailing slash prevents a match.
								if(temp1 == sVirtualServerUrl.ToLower())
								{
									oNewVirtualServer = vs;
									bVirtualServerFound = true;
									break;
								}
										//***	To support restoring the VS from https:// to http://
								else if(!bVirtualServerFound)
								{
									if (vs.Url.Scheme.ToLower() == "https")
									{
										// For https servers, the value from GetVirtualServerIP is
										// also tried against the requested URL, so a backup taken
										// over https can be matched to the server.
										temp1 = GetVirtualServerIP(ref errExceptionMsg, vs);
										if(temp1 != null)
										{
											if(temp1 == sVirtualServerUrl.ToLower())
											{
												oNewVirtualServer = vs;
												bVirtualServerFound = true;
												break;
											}
										}
									}
								}
							}

							if(bVirtualServerFound == false)
							{
								// No usable server matched, so nothing is created.
								errExceptionMsg = String.Format ("Could not find Virtual Server '{0}'.", sVirtualServerUrl);
								return -1;
							}

							// Check for out of place restore

							// One rule is applicable for both within site an out of place restore.
							// The out of place restore path must be under the original path of the backup.
							if(m_bIsRestoreOutOfPlace)
							{
								try
								{
									index1 = sWebUrl.LastIndexOf("/");

									if (index1 != -1)
									{
										index1 = index1 + 1;
										sParentPath = sWebUrl.Substring(index1);
                                                                                //NOTE:
                                                                                //    Even if index1 == 0, because sWebUrl does not end with "/",
                                                                                //    it is still OOP. Currently this block cannot distinguish
                                                                                //    that sWebUrl = http://myServer/webApp (site) or http://myServer (webApp).
                                                                                //    E.g. suppose a webApp is restored to webApp/whatever, then a site backup
                                                                                //    whose path is webApp will be reported as OOP. The following if statement
                                                                                //    prevents that.
                                                                                if (sParentPath.ToLower() == webName.ToLower())
                                                                                {
											sUrl = GetServerBasedSiteUrl(String.Format(sWebUrl));
                                                                                }
                                                                                else
                                                                                {
											sUrl = GetServerBasedSiteUrl(String.Format("{0}/{1}", sWebUrl, webName));
										}
									}
								}
								catch(Exception) 
								{
									// If we are trying to restore the same way as we backed up, free of conflict.
									sUrl = GetServerBasedSiteUrl(String.Format("{0}/{1}", sWebUrl, webName));
								}
							}
							else
							{
								if(sUrl1.ToLower() == sParentPath.ToLower())
								{
									sUrl = GetServerBasedSiteUrl(sWebUrl);
								}
								else // allow restoring the web from root to pathwise to the identical URL
								{
									sUrl = webName;
								}
							}

							// In place, a null server-relative URL becomes ".", which addresses
							// the position directly under the server.
							if(sUrl == null)
							{
								if(m_bIsRestoreOutOfPlace == false)
								{
									sUrl = ".";
								}
								else
								{
									errExceptionMsg = String.Format("Cannot Perform Out of Place Restore of Site: '{0}'", sSiteURL);
									return -1;
								}
							}


							//*** WSS: Add Site Collection

							string owner_loginName = GetCurrentProcessOwner();

							// The backed-up LoginName becomes the owner only when the current
							// process owner cannot be found.
							if (owner_loginName == null)
								owner_loginName = sLoginName;

							// catch the exception of Site already exists
							try
							{
								// Reading ID forces the lookup to succeed or throw. Any exception
								// is treated as "not present", so the site collection is created;
								// an existing one is reused and only opened.
								siteObject = oNewVirtualServer.Sites[sUrl];
								int siteID = siteObject.ID;
							}
							catch
							{
								siteObject = null;
							}

							if(siteObject == null)
							{
								// hacking to get around the portal web template: "Template" to "Default"							
								if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
								{
									// For direct-access backups, the template whose ID equals
									// WebTemplateId supplies the template name before its last
									// '#': "STS#1" gives "STS". If WebTemplateId is missing (ID 0)
									// or no template matches, the decoded WebTemplate value stays.
									sLanguage = (string)htCachedMetaData["WebTemplateId"];
									if(sLanguage != null)
									{
										webTemplateId = Convert.ToUInt32(sLanguage);
									}

									foreach (SPWebTemplate spWebTemplate in oNewVirtualServer.GetWebTemplates((uint)lLanguage))
									{
										if (spWebTemplate.ID == (int)webTemplateId)
										{
											string sn = spWebTemplate.Name;
											int stringPos = sn.LastIndexOf('#');

											// stringPos > 0 leaves sWebTemplate unchanged when the
											// name has no '#' or starts with one.
											if (stringPos > 0)
											{
												sWebTemplate = sn.Substring(0, stringPos);
											}
											break;
										}
									}
								}
								try
								{
									// The template argument joins name and configuration, e.g.
									// "STS" and "0" give "STS#0"; the display name is passed as
									// null.
									siteObject = oNewVirtualServer.Sites.Add(sUrl, 
																			sTitleValue, 
																			sDescriptionValue, 
																			(uint)lLanguage,
                                                                            String.Format("{0}#{1}", sWebTemplate, sConfiguration),
																			owner_loginName, // User login Name
																			null, // User Name
																			sEmail); // Email
								}
								catch(Exception ex)
								{
									// The failure text is kept so that a later failure can report
									// both. If the subweb path then succeeds, the text is cleared
									// at the end of the else branch.
									errExceptionMsg = ex.ToString();
									bRetry = true;
									bPortalWeb = false;
									continue;
								}
							}

							// The site collection's top-level web receives all the metadata below.
							webSiteObject = siteObject.OpenWeb();
						}
						else
						{
							// Opens the web at sWebUrl as the parent; the restored web is added to
							// its Webs collection.
							siteObject = new SPSite(sWebUrl);

							SPWebCollection webSiteObjectCollection = null;
							SPWeb webSiteObject1 = siteObject.OpenWeb();
							webSiteObjectCollection = webSiteObject1.Webs;

							// Chooses the new web's URL: webName out of place; in place, the
							// server-relative form of sWebUrl when the backed-up Url equals the
							// parent path ignoring case, otherwise webName.
							if(m_bIsRestoreOutOfPlace)
							{
								sUrl = webName;
							}
							else if(sUrl1.ToLower() == sParentPath.ToLower())
							{
								sUrl = GetServerBasedSiteUrl(sWebUrl);
							}
							else
							{
								sUrl = webName;
							}

							// hacking to get around the portal web template: "Template" to "Default"
							if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
							{
								// Same template-name substitution as the site collection path, but
								// the templates come from the site rather than the virtual server.
								sLanguage = (string)htCachedMetaData["WebTemplateId"];
								if(sLanguage != null)
								{
									webTemplateId = Convert.ToUInt32(sLanguage);
								}

								foreach (SPWebTemplate spWebTemplate in siteObject.GetWebTemplates((uint)lLanguage))
								{
									if (spWebTemplate.ID == (int)webTemplateId)
									{
										string sn = spWebTemplate.Name;
										int stringPos = sn.LastIndexOf('#');

										if (stringPos > 0)
										{
											sWebTemplate = sn.Substring(0, stringPos);
										}
										break;
									}
								}
							}

							//*** WSS: Add Web

							webSiteObject		= webSiteObjectCollection.Add(
							//*** "." will indicate that we want to add
							//*** the web immediately under the site.
							sUrl,
							sTitleValue,
							sDescriptionValue,
							(uint)lLanguage,
                                                        String.Format("{0}#{1}", sWebTemplate, sConfiguration), 
							bHasUniquePerm,
							false);
							// Records the new web's full URL on every successful subweb creation,
							// in place or out of place.
							m_sOutOfPlaceRestoreWebCreated = webSiteObject.Url;

							if(bRetry)
							{
								errExceptionMsg = "";
							}
						}

						// Leaves the loop only after webSiteObject has been obtained.
						break;	// while(true)

					}
					catch(Exception ex)
					{
						string errStr;

						// sUrl or sSiteURL may still hold their initial values if the failure came
						// before they were assigned.
						errStr = String.Format("Error creating Adding Site/Web '{0}' under '{1}'.\n\n", sUrl, sSiteURL);


						if(bRetry)
						{
							errExceptionMsg = errStr + errExceptionMsg + "\n\n" + ex.ToString();
						}
						else
						{
							errExceptionMsg = errStr + ex.ToString();
						}
						

						return -1;
					}
				}



				//*** Step 12:	Set MetaData

				//*** Step 12.1:	Set AlternateHeader

				sLanguage = (string)htCachedMetaData["AlternateHeader"];
				// Each Step 12 property is optional and set inside its own try that swallows
				// errors, so one rejected value neither stops the others nor fails the restore.
				if(sLanguage != null)
				{
					try
					{
						webSiteObject.AlternateHeader = sLanguage;
					}
					catch(Exception) {}
				}

				//*** Step 12.2:	Set CurrencyLocaleID

				sLanguage = (string)htCachedMetaData["CurrencyLocaleID"];
				if(sLanguage != null)
				{
					try
					{
						// A non-numeric CurrencyLocaleID throws inside the try and is ignored.
						webSiteObject.CurrencyLocaleID = Convert.ToInt32(sLanguage);
					}
					catch(Exception) {}
				}


				//*** Step 12.3:	Set HasUniquePerm

				sLanguage = (string)htCachedMetaData["HasUniquePerm"];
				if(sLanguage != null)
				{
					bHasUniquePerm = false;
					if(sLanguage == "True")
					{
						bHasUniquePerm = true;
					}

					try
					{
						//*** AddWeb is always created with SameAsParent setting, SharePoint documentation says always create it with
						//*** UniquePerm as False, So set it at the end
						webSiteObject.HasUniquePerm = bHasUniquePerm;
					}
					catch(Exception) {}
				}

				//*** Step 12.4:	Set IncludeSupportingFolders

				sLanguage = (string)htCachedMetaData["IncludeSupportingFolders"];
				if(sLanguage != null)
				{
					bool flag = false;
					if(sLanguage == "True")
					{
						flag = true;
					}

					try
					{
						webSiteObject.IncludeSupportingFolders = flag;
					}
					catch(Exception) {}
				}


				//*** Step 12.5:	Set PresenceEnabled

				sLanguage = (string)htCachedMetaData["PresenceEnabled"];
				if(sLanguage != null)
				{
					bool flag = false;
					if(sLanguage == "True")
					{
						flag = true;
					}

					try
					{
						webSiteObject.PresenceEnabled = flag;
					}
					catch(Exception) {}
				}


				//*** Step 12.6:	Set Theme

				sLanguage = (string)htCachedMetaData["Theme"];
				if(sLanguage != null)
				{
					try
					{
						// The cached text is passed to ApplyTheme unchanged.
						webSiteObject.ApplyTheme(sLanguage);
					}
					catch(Exception) {}
				}


				//*** Step 12.7:	Set RequestAccessEmail

				sLanguage = (string)htCachedMetaData["RequestAccessEmail"];
				if(sLanguage != null)
				{
					try
					{
						webSiteObject.Permissions.RequestAccessEmail = sLanguage;
					}
					catch(Exception) {}
				}


				//*** Step 12.8:	Set RequestAccess

				sLanguage = (string)htCachedMetaData["RequestAccess"];
				if(sLanguage != null)
				{
					try
					{
						// Any RequestAccess value other than "True" clears the access-request
						// email. Because this runs after Step 12.7, it overrides the address just
						// set.
						if(sLanguage != "True")
						{
							webSiteObject.Permissions.RequestAccessEmail = "";
						}
					}
					catch(Exception) {}
				}

				// Both helpers read the cache and change the web in place; any error text they
				// write does not change this method's return value.
				SetRegionalSettings(ref errExceptionMsg, ref htCachedMetaData, ref webSiteObject);

				SetWebNavigationProperties(ref webSiteObject,  ref htCachedMetaData, ref errExceptionMsg);


				//*** Step 12.10:	Set PortalUrl, PortalName

				sLanguage = (string)htCachedMetaData["PortalUrl"];
				if(sLanguage != null)
				{
					try
					{
						// These values go on the site collection (webSiteObject.Site), not the
						// web. PortalName is read only when PortalUrl is present.
						webSiteObject.Site.PortalUrl = SPEncode.HtmlDecode(sLanguage);
					}
					catch(Exception) {}

					sLanguage = (string)htCachedMetaData["PortalName"];
					try
					{
						webSiteObject.Site.PortalName = SPEncode.HtmlDecode(sLanguage);
					}
					catch(Exception) {}
				}

				//*** Step 12.11:	Add Users

				if ((string)htCachedMetaData["DirectAccessBackup"] == "True")
				{
					// Restore new style permissions
					RestorePrivileges(webSiteObject, m_webPermissions);
				}
				else
				{
					//*** Step 12.7.1:	Add Users
					addWebUsers(ref errExceptionMsg, htCachedMetaData, ref webSiteObject);
					// Backups not taken by direct access restore users from the cache first, then
					// their permissions.
					addWebPermissions(ref errExceptionMsg, htCachedMetaData, webSiteObject);
				}

				//*** Step 12.12: Restore Anonymous Properties

				RestoreAnonymousProperties(ref webSiteObject, ref htCachedMetaData);

				try
				{
					// Update saves the changes made above; an exception here is discarded and the
					// method still returns 0.
					webSiteObject.Update();
				}
				catch(Exception ex1)
				{
					ex1.ToString();
				}
				
				// Clears the cache and closes the web and site now that the restore has finished.
				htCachedMetaData.Clear();
				webSiteObject.Close();
				siteObject.Close();

			}
			catch(Exception ex)
			{
				string errStr;

				// Any exception in the read, create or property steps ends here, reported with the
				// target URL and the full exception text.
				htCachedMetaData.Clear();


				errStr = String.Format("Error restoring Web '{0}'.\n\n", sWebUrl);
				errExceptionMsg = errStr + ex.ToString();

				return -1;
			}

			return 0;
		}

		public void StripEndingSlash(ref string sURL)
		{
			string stripURL = sURL.ToString().Trim();

			if (stripURL.EndsWith("/"))
			{
				sURL = stripURL.Substring(0, stripURL.Length - 1);
			}
		}

		/// <summary>
		/// Creates a portal area under the portal home area or under an existing area, copies the
		/// cached area properties onto it, and returns 0 or -1 with errExceptionMsg. Conversion
		/// errors are not caught here; they reach RestoreWeb's outer catch.
		/// </summary>
		int RestoreArea (ref string errExceptionMsg, ref Hashtable htCachedMetaData, 
			string sVirtualServerUrl, string sSiteURL1, string sWebUrl)
		{
			// Check if the request is to restore an Area to a SharePoint Portal Server
			// 
			// Step 1: Cosntruct the Destination URL.  Check if it is the same as
			// Virtual Server URL.
			string sDestinationURL;
			// Out of place, the caller's site URL is the destination; in place, the ParentURL
			// stored in the backup is used.
			if (m_bIsRestoreOutOfPlace)
			{
				sDestinationURL = sSiteURL1;
			}
			else
			{
				sDestinationURL = (string) htCachedMetaData["ParentURL"];
			}

			// Strip off ending slash (/), if there are any
			StripEndingSlash (ref sVirtualServerUrl);
			StripEndingSlash (ref sDestinationURL);


			// Step 2: Check if the destination URL is a SharePoint Portal Server
			Guid oParentID;

			// After slashes are stripped, a case-sensitive match with the virtual server URL means
			// a restore to the portal root, whose home area becomes the parent.
			if (sDestinationURL.CompareTo (sVirtualServerUrl) == 0)
			{
				if (!CVArea.Instance.GetHomeAreaID (sVirtualServerUrl, out oParentID))
				{
					string errStr = String.Format ("Area can be only restored to a SharePoint Portal Server." + 
						"'{0}' is not a Portal Server.\n\n", sVirtualServerUrl);

					errExceptionMsg = errStr + CVArea.Instance.LastError;
					return -1;
				}
			}
			else
			{
				// Step 3: Check if the destiation web is an Area
				SPSite oSPSite = new SPSite(sDestinationURL);
				// Any other destination must itself be an area; its web ID becomes the parent ID.
				using (SPWeb oParentWeb = oSPSite.OpenWeb())
				{
					if (!CVArea.Instance.IsArea (oParentWeb, sVirtualServerUrl))
					{
						string errStr = String.Format ("Area can be only restored to a SharePoint " + 
							"Portal Server Root or as a Sub Area." + 
							"'{0}' is not an Area.\n\n", oParentWeb.Url);

						errExceptionMsg = errStr + CVArea.Instance.LastError;
						return (-1);
					}

					oParentID = oParentWeb.ID;
				}
			}

			// Step 4:  Start creating the Area now for the input data
			string sWebTemplate = (string) htCachedMetaData["WebTemplate"];
			// AreaName is decoded here and applied later only when it is non-empty.
			string sAreaName	= Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode((string) htCachedMetaData["AreaName"]);
			string sAreaUrl		= (string) htCachedMetaData["Url"];
			string sWebUrl1        = sAreaUrl;

			// Step 5:  Get the Area Name
			int iIndex = sAreaUrl.LastIndexOf('/');
			// Example: "/sites/x/news" gives "news". A Url with no '/' is used whole.
			if (iIndex >= 0)
			{
				sWebUrl1 = sAreaUrl.Substring(iIndex + 1);
			}

			// Step 6:  Check if the area already exist.  If the Guid exist,
			// return that else create a new one.

			Guid oAreaID;
			// From here on, sAreaID is reused as scratch for every cached property.
			string sAreaID = (string) htCachedMetaData["AreaID"];
			if (sAreaID != null)
			{
				oAreaID = new Guid (sAreaID);
				AreaData oAreaData = CVArea.Instance.GetAreaData (oAreaID);

				// When an area with the backed-up ID already sits under the same parent, nothing
				// is restored and the call succeeds. If it sits under a different parent, a new
				// area is created.
				if (oAreaData != null && oAreaData.ParentID == oParentID)
				{
					// This Area already exist.  Nothing to be done.
					return (0);
				}
			}

			// Step 7:  Create the Area now
			{
				string sNewWebTemplate = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sWebTemplate);
				// CreateArea returns the new area's ID through oAreaID, and all later reads and
				// writes use that ID.
				if (!CVArea.Instance.CreateArea (sVirtualServerUrl, sWebUrl1, oParentID,
					sNewWebTemplate, out oAreaID))
				{
					string errStr = String.Format ("Failed to Create Area '{0}'.\n\n", sWebUrl1);
					errExceptionMsg = errStr + CVArea.Instance.LastError;
					return (-1);
				}

				// Step 8:  Read the current meta data
				AreaData oAreaData = CVArea.Instance.GetAreaData(oAreaID);

				if(oAreaData.WebUrl != sAreaUrl)
				{
					string sCompareUrl = sVirtualServerUrl + sAreaUrl;

					if(sVirtualServerUrl.EndsWith("/") && sAreaUrl.StartsWith("/"))
					{
						sCompareUrl = sVirtualServerUrl + sAreaUrl.Substring(1);
					}

					if(!sVirtualServerUrl.EndsWith("/") && !sAreaUrl.StartsWith("/"))
					{
						sCompareUrl = sVirtualServerUrl + "/" + sAreaUrl;
					}

					CVArea.Instance.AddUrlToMap(sCompareUrl, oAreaID);
				}

				// Update the Properties now
				sAreaID = (string) htCachedMetaData["AppearanceDate"];
				if (sAreaID != null)
				{
					oAreaData.AppearanceDate = GetDateTime (sAreaID, true);
				}

				if (sAreaName.Length > 0)
				{
					oAreaData.AreaName = sAreaName;
				}
                
				// The first save stores only AppearanceDate and AreaName, and its failure aborts
				// the restore.
				bool bReturnValue = CVArea.Instance.SetAreaData(sVirtualServerUrl, oAreaID, oAreaData);

				if (!bReturnValue)
				{
					string errStr = String.Format ("Failed to Set Area Data'{0}'.\n\n", sWebUrl1);
					errExceptionMsg = errStr + CVArea.Instance.LastError;
					return (-1);
				}

				sAreaID = (string) htCachedMetaData["Bool1"];
				if (sAreaID != null)
				{
					oAreaData.Bool1 = Convert.ToBoolean (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["Bool2"];
				if (sAreaID != null)
				{
					oAreaData.Bool2 = Convert.ToBoolean (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["Bool3"];
				if (sAreaID != null)
				{
					oAreaData.Bool3 = Convert.ToBoolean (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["CreationDate"];
				if (sAreaID != null)
				{
					oAreaData.CreationDate = GetDateTime (sAreaID, true);
				}

				sAreaID = (string) htCachedMetaData["Datetime1"];
				if (sAreaID != null)
				{
					oAreaData.Datetime1 = GetDateTime (sAreaID, true);
				}

				sAreaID = (string) htCachedMetaData["ExpirationDate"];
				if (sAreaID != null)
				{
					oAreaData.ExpirationDate = GetDateTime (sAreaID, true);
				}

				sAreaID = (string) htCachedMetaData["LastModified"];
				if (sAreaID != null)
				{
					oAreaData.LastModified = GetDateTime (sAreaID, true);
				}

				sAreaID = (string) htCachedMetaData["Depth"];
				if (sAreaID != null)
				{
					oAreaData.Depth = Convert.ToInt32 (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Description"];
				if (sAreaID != null)
				{
					oAreaData.Description = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}

				sAreaID = (string) htCachedMetaData["HonorOrder"];
				if (sAreaID != null)
				{
					oAreaData.HonorOrder = Convert.ToBoolean (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["InheritUrl"];
				if (sAreaID != null)
				{
					oAreaData.InheritUrl = Convert.ToByte (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Int1"];
				if (sAreaID != null)
				{
					oAreaData.Int1 = Convert.ToInt32 (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Int2"];
				if (sAreaID != null)
				{
					oAreaData.Int2 = Convert.ToInt32 (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Int3"];
				if (sAreaID != null)
				{
					oAreaData.Int3 = Convert.ToInt32 (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["IsPublicNav"];
				if (sAreaID != null)
				{
					oAreaData.IsPublicNav = Convert.ToBoolean (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["LargeIconUrl"];
				if (sAreaID != null)
				{
					oAreaData.LargeIconUrl = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}

				sAreaID = (string) htCachedMetaData["ListingCount"];
				if (sAreaID != null)
				{
					oAreaData.ListingCount = Convert.ToInt32 (sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Navigation"];
				if (sAreaID != null)
				{
					// Only the exact text "Hide" hides the area; any other value shows it.
					oAreaData.Navigation =  (sAreaID.CompareTo("Hide") == 0)? AreaNavigation.hide: AreaNavigation.show;
				}

				sAreaID = (string) htCachedMetaData["NText1"];
				if (sAreaID != null)
				{
					oAreaData.NText1 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}
				sAreaID = (string) htCachedMetaData["NVarChar1"];
				if (sAreaID != null)
				{
					oAreaData.NVarChar1 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}
				sAreaID = (string) htCachedMetaData["NVarChar2"];
				if (sAreaID != null)
				{
					oAreaData.NVarChar2 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}
				sAreaID = (string) htCachedMetaData["NVarChar3"];
				if (sAreaID != null)
				{
					oAreaData.NVarChar3 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}
				sAreaID = (string) htCachedMetaData["NVarChar4"];
				if (sAreaID != null)
				{
					oAreaData.NVarChar4 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}

				sAreaID = (string) htCachedMetaData["Order"];
				if (sAreaID != null)
				{
					oAreaData.Order = Convert.ToInt32 (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["Owner"];
				if (sAreaID != null)
				{
					oAreaData.Owner = sAreaID;
				}
				sAreaID = (string) htCachedMetaData["OwnerEmail"];
				if (sAreaID != null)
				{
					oAreaData.OwnerEmail = sAreaID;
				}
				sAreaID = (string) htCachedMetaData["OwnerGuid"];
				if (sAreaID != null)
				{
					oAreaData.OwnerGuid = new Guid (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["OwnerPicture"];
				if (sAreaID != null)
				{
					oAreaData.OwnerPicture = sAreaID;
				}
				sAreaID = (string) htCachedMetaData["ParentID"];
				if (sAreaID != null)
				{
					// The presence of ParentID triggers the write, but the value written is the
					// resolved parent, not the backed-up ID.
					oAreaData.ParentID = oParentID;
				}
				sAreaID = (string) htCachedMetaData["SmallIconUrl"];
				if (sAreaID != null)
				{
					oAreaData.SmallIconUrl = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}

				sAreaID = (string) htCachedMetaData["System"];
				if (sAreaID != null)
				{
					oAreaData.System = Convert.ToBoolean (sAreaID);
				}
				sAreaID = (string) htCachedMetaData["UrlNavigation"];
				if (sAreaID != null)
				{
					oAreaData.UrlNavigation = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAreaID);
				}

				// Second save with all remaining properties; its result is not checked, and the
				// method returns 0 either way.
				bReturnValue = CVArea.Instance.SetAreaData (sVirtualServerUrl, oAreaID, oAreaData);
				return (0);
			}
		}
	}
}
