/*
 * Restores one backed-up file into a SharePoint web. RestoreFile works out the target site and web
 * from the URLs it is given, including out-of-place restores, sub-web names carried before a
 * backslash in the folder path, and areas. It passes views, web metadata files and area listings
 * to their own restorers. For other files it checks that the target list exists, parses the XML
 * properties file into a metadata hashtable, creates the parent folders, and then hands off to
 * RestoreOtherListItem or RestoreDocumentLibraryItem. RestoreFile leaves m_otherList,
 * m_bOtherListExists and m_htCachedFolderPaths in instance fields, and RestoreDocumentLibraryItem
 * later falls back on m_otherList.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Administration;
using ManagedLogging;
using SP2K3DocServer.DataMigration;
using SP2K3DocServer.XMLUtil;

namespace SP2K3DocServer
{
	public partial class SPRestore : SPDocInterface.ISPRestore
	{
		// -------------------------------------------------------------
		// RestoreFile
		// -------------------------------------------------------------
		public int RestoreFile(ref string errExceptionMsg, string filepath, string sVirtualServerUrl, string sSiteUrl, string sWebUrlIn, string sFolderPath, string sFilename, ref Microsoft.SharePoint.SPFile newSPFile)
		{
			// RestoreFile returns 0 on success or skip, and -1 with errExceptionMsg set on error.
			// It returns 1001 when no web can be opened for the URL and 1000 when the target list
			// is not found. Otherwise it passes on the value from RestoreView, ParseXMLFile,
			// CreateParentFolders or the item restorer.
			int ret = -1;
			string sPath;
			string webUrlTmp;
			string sTmpFolder				= "";

			int nPos;
			int iPos;
			SPSite rootSite					= null;
			SPWeb rootWeb					= null;
			bool bFound;
			string subWeb;
			string correctedWeb;
			Guid subWebID;

			string absWebUrl;
			string absFolderPath;
			System.Collections.Hashtable htCachedMetadata = null;
			string sItemsPath;
			SPWeb spOriginalWeb;
			bool popWeb;
			SPSite tempSite;
			bool foundOtherList = true;
			SPListCollection listCollection;

			string sCachedItems = "";
			int itemType;

			byte[] fileData				= null; 
			bool useUrlHeaderData		= false;

			// Skip restoring StandardTemplate's in the out-of-place gallery when restoring to a new site collection
			try
			{
				// In an out-of-place restore, files whose folder lies in the standard template
				// gallery are skipped with 0 before any site is opened.
				if (m_bIsRestoreOutOfPlace)
				{
					string serverRelativePath;

					serverRelativePath = GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder);
					if (IsStandardTemplateGallery(serverRelativePath))
						return 0;
				}
				
				// Reset our uploaded file info
				if (ManagedUtils.Utils.WrapSetUploadedFileInfo("", 0) == -1) return -1;
				ManagedUtils.Utils.WrapSetStoreDataFlag(0);

				// Out-of-place restore?
				if (m_bIsRestoreOutOfPlace && m_sOutOfPlaceRestoreWebCreated != "")
					webUrlTmp = m_sOutOfPlaceRestoreWebCreated;
				else
					webUrlTmp = sWebUrlIn;

				// When the folder path holds both '/' and '\\', the part before the first
				// backslash names a sub-web. For example "a/b/sub\\Docs/x" gives sCachedItems
				// "a/b/sub" and sFolderPath "Docs/x", and it appends "/sub" (the text after the
				// last '/') to webUrlTmp.
				sItemsPath	= sFolderPath; 

				// need to check before stripping back-slashes out for future param needs
				if (sItemsPath.IndexOf('/') != -1 && sItemsPath.IndexOf('\\') != -1)
				{
					iPos = sItemsPath.IndexOf("\\");
				
					try
					{
						sCachedItems = sItemsPath.Substring(0,iPos);
						iPos = iPos + 1;
						sFolderPath = sItemsPath.Substring(iPos);
					}
					catch(Exception)
					{
						errExceptionMsg = "Error parsing '" + sFolderPath + "'"; 
					}
				
					nPos = sCachedItems.LastIndexOf('/');
				
					try
					{
						nPos = nPos + 1;
						webUrlTmp = String.Format("{0}/{1}", webUrlTmp , sCachedItems.Substring(nPos));
					}
					catch(Exception)
					{
						errExceptionMsg = "Error parsing '" + sCachedItems + "'"; 
					}
				}

				// when we're restoring out-of-place the target web is going to be the site root anyway and we will be subsequently using sWebUrlIn
				if (m_bIsRestoreOutOfPlace)
				{
					// strip back so we can get the site
					if (sWebUrlIn.IndexOf('\\') != -1)
					{
						iPos = sWebUrlIn.IndexOf("\\");
						try
						{
							webUrlTmp = sWebUrlIn.Substring(0, iPos);
						}
						catch(Exception)
						{
							errExceptionMsg = String.Format("Error removing back-slash from Web Url '{0}'.", sWebUrlIn);
							return -1;
						}
					}
				}

				rootWeb = null;
				rootSite = null;
				// If the site and web URLs differ (compared case-insensitively), the web is opened
				// through AllWebs by its site-relative path, or as the root web when that path is
				// blank. Any failure leaves bFound false so the area lookup gets a chance.
				if (sSiteUrl.ToLower() != webUrlTmp.ToLower())
				{
					bFound = false;
					correctedWeb = "";
					try
					{
						correctedWeb = GetWebNameFromUrl(ref errExceptionMsg, webUrlTmp) ;
						if (correctedWeb != null && correctedWeb.Length > 0)
						{
							correctedWeb = GetSiteRelativeWebPath(sSiteUrl, webUrlTmp, correctedWeb);
						}
						rootSite = new SPSite(sSiteUrl);
						// If the web url is blank, open the site's root web
						if (correctedWeb == null || correctedWeb.Length == 0)
							rootWeb = rootSite.OpenWeb();
						else
							rootWeb = rootSite.AllWebs[correctedWeb];

						subWebID = rootWeb.ID;
						bFound = true;
					}
					catch(Exception)
					{
						bFound = false;
					}

					if (!bFound)
					{
						// Look to see if its an area
						sTmpFolder= "";
						// IsWebAnArea may rewrite webUrlTmp and supplies the web name in
						// sTmpFolder. Any half-opened site or web is closed before a new site is
						// opened at the rewritten URL.
						if (IsWebAnArea(ref webUrlTmp, ref sTmpFolder))
						{
							if (null != rootWeb)
								rootWeb.Close();
							if (null != rootSite)
								rootSite.Close();
							rootSite = new SPSite(webUrlTmp);
							rootWeb = rootSite.AllWebs[sTmpFolder];
							bFound = true;
						}
					}
					
					if (!bFound)
					{
						if (null != rootWeb)
							rootWeb.Close();
						if (null != rootSite)
							rootSite.Close();
						return 1001;
					}
				}
				else
				{
					// When the site and web URLs match, the site's own web is the target, and a
					// failure to open it yields 1001.
					try
					{
						rootSite = new SPSite(webUrlTmp);
						rootWeb = rootSite.OpenWeb();
						subWebID = rootWeb.ID;
					}
					catch(Exception)
					{
						if (null != rootWeb)
							rootWeb.Close();
						if (null !=	rootSite)
							rootSite.Close();
						return 1001;
					}
				}

				// absFolderPath uses forward slashes for SharePoint lookups. sFolderPath keeps its
				// backslashes for RestoreView and the metadata restorers.
				absFolderPath = sFolderPath.Replace('\\', '/');

				// Only a result of 2 from RestoreView lets the restore go on. Any other value
				// closes the web and site and is returned as is.
				ret = RestoreView(ref errExceptionMsg, filepath, rootWeb, webUrlTmp, sFolderPath, sFilename);

				if (ret != 2)
				{
					if (null != rootWeb)
						rootWeb.Close();
					if (null != rootSite)
						rootSite.Close();
					return ret;
				}

				// Web metadata files and area listings sit at fixed folder paths and are finished
				// here. For area listings, -1 and 0 end the call, while -2 or any other value
				// falls through to the ordinary file restore.
				if (absFolderPath == WEB_METADATA_FILES)
				{
					if (RestoreWebMetaDataFile(ref errExceptionMsg, ref htCachedMetadata, rootWeb, filepath, sSiteUrl, webUrlTmp, sFolderPath, sFilename) < 0)
					{
						htCachedMetadata.Clear();
						if (null != rootWeb)
							rootWeb.Close();
						if (null != rootSite)
							rootSite.Close();
											
						return -1;
					}
					try
					{
						htCachedMetadata.Clear();
					}
					catch(Exception) {}
					if (null != rootWeb)
						rootWeb.Close();
					if (null != rootSite)
						rootSite.Close();

					return 0;
				}
					//----------------------------------------------------------------
					//Restore the AreaListings file.
				else if (absFolderPath == AREA_LISTINGS)
				{	
					ret = RestoreAreaListing(ref errExceptionMsg, ref htCachedMetadata,
												rootWeb, filepath, sSiteUrl, webUrlTmp);
					switch (ret)
					{
						case -1:
							htCachedMetadata.Clear();
							if (null != rootWeb)
								rootWeb.Close();
							if (null != rootSite)
								rootSite.Close();

							return -1;
						case -2:
							break;
						case 0:
							try
							{
								htCachedMetadata.Clear();
							}
							catch(Exception) {}
							if (null != rootWeb)
								rootWeb.Close();
							if (null !=	rootSite)
								rootSite.Close();

							return 0;
					}
				}
		
				// Allows the object-model writes that follow on this web.
				rootWeb.AllowUnsafeUpdates = true;

				absWebUrl = GetFolderNameOrTitleFromPath(absFolderPath, PDBStruct.URLFolderType.eSPFolder);
				tempSite = null;
				popWeb = false;
				// For the standard template gallery, the lists are read from a second SPSite
				// opened at the root web's site URL. popWeb makes sure that web is closed right
				// after.
				if (IsStandardTemplateGallery(absWebUrl))
				{
					tempSite = new SPSite(rootWeb.Site.Url);
					spOriginalWeb = tempSite.OpenWeb();
					popWeb = true;
				}
				else
				{
					spOriginalWeb = rootWeb;
				}

				// Outside DM mode, the first segment of absFolderPath names the target list. It is
				// looked up by title first and by URL folder name if that throws, and the result
				// is kept in m_otherList. If both lookups fail the restore ends with 1000. In DM
				// mode foundOtherList stays true.
				if (!m_bDMMode)
				{
					listCollection = spOriginalWeb.Lists;
					listCollection.IncludeRootFolder = true;
				
					//Get this list so we can check its type later
					try
					{
						iPos = absFolderPath.IndexOf('/');
						subWeb = absFolderPath;
						if (iPos > 0)
							subWeb = absFolderPath.Substring(0, iPos);
						try
						{
							m_otherList = listCollection[GetFolderNameOrTitleFromPath(subWeb, PDBStruct.URLFolderType.eSPFolderTitle)];
						}
						catch
						{		
							m_otherList = listCollection[GetFolderNameOrTitleFromPath(subWeb, PDBStruct.URLFolderType.eSPFolder)];
						}
					}
					catch(Exception )
					{
						foundOtherList = false;
					}
					
				}
				if (popWeb)
					spOriginalWeb.Close();

				m_bOtherListExists = foundOtherList;

				if (!m_bOtherListExists)
				{
					if (null != rootWeb)
						rootWeb.Close();
					if (null != rootSite)
						rootSite.Close();
					return 1000;
				}

				sPath = "";

				// Always use 'filepath' to get at the all-important Xml document properties file
				ret = ParseXMLFile(ref errExceptionMsg, ref htCachedMetadata, ref fileData, filepath, ref sPath, ref sFilename);
				
				if(ret < 0)
				{
					return ret;
				}
				
				if (ret == 1002)
				{
					useUrlHeaderData = true;
				}

				// When iWaitForXmlModification is 1, the XML in sPath is escaped before loading.
				if (iWaitForXmlModification == 1)
				{
					sPath = EscapeXMLData(sPath);
				}

				// Instantiate our XML utility class
				XMLHelper xml = null;
				
				// The loaded document is passed on to the item restorers as the privileges source.
				xml = new XMLHelper();

				if (!xml.Load(sPath)) return -1;

				itemType = GetItemType(ref errExceptionMsg, ref htCachedMetadata);

				// The cache key joins the web URL and folder path with '|', so the same folder in
				// two webs gives two keys.
				string __cachedPath = webUrlTmp + "|" + absFolderPath;

				bool isFolderPathInCache = false;
				if (m_htCachedFolderPaths.ContainsKey(__cachedPath))
				{
					isFolderPathInCache = true;
				}

				// Outside DM mode, the parent folders are created before upload, and any non-zero
				// result closes the web and site and is returned.
				if (!m_bDMMode)
				{
					SPFolder spFolder = null;
					SPFileCollection files = null;
					string target = "";
					try 
					{
						spFolder = rootWeb.GetFolder(GetFolderNameOrTitleFromPath(absFolderPath, PDBStruct.URLFolderType.eSPFolder));
						files = spFolder.Files;
						target = spFolder.Url + "/" + sFilename;
						if (!isFolderPathInCache && spFolder.Exists) isFolderPathInCache = true;
					}
					catch(Exception ex)
					{
						string __LogEntry = ex.ToString();
					}

					ret = CreateParentFolders(ref errExceptionMsg, ref htCachedMetadata, ref rootWeb, absFolderPath);

					if (ret != 0)
					{
						htCachedMetadata.Clear();
						if (null != rootWeb)
							rootWeb.Close();
						if (null != rootSite)
							rootSite.Close();

						return ret;
					}
				}
				else
				{
					isFolderPathInCache = true;
				}

				// If its a path we havent seen so far, then add it to our throw-away cache
				if(!m_htCachedFolderPaths.ContainsKey(__cachedPath))
				{
					m_htCachedFolderPaths.Add(__cachedPath,__cachedPath);
				}

				// An item type of 4 goes to RestoreOtherListItem. Every other type is restored as
				// a document library file.
				if(4 == itemType)
				{
					ret = RestoreOtherListItem(ref errExceptionMsg, ref htCachedMetadata, ref fileData, rootWeb, filepath, sSiteUrl, webUrlTmp, 
						absFolderPath, 	sFilename, xml);
				}
				else
				{
					if(useUrlHeaderData)
					{
						ret = 0;
					}
					else
					{
						ret = RestoreDocumentLibraryItem(ref errExceptionMsg, ref htCachedMetadata, ref rootWeb,
							ref fileData, webUrlTmp , sFilename, filepath, absFolderPath, xml, ref newSPFile);
						// RestoreDocumentLibraryItem returns 1 for a skipped file, and outside DM
						// mode that value is returned at once.
						if (ret == 1 && !m_bDMMode)
							// exit with success
							return ret;

						// It's a success - disable the Checkout on the restored Document
						if (ret >= 0 && m_bDMMode && !m_bEBSMode)
						{
							ret = DMHandler.DisableCheckBox(ref errExceptionMsg, ref newSPFile);
							if (ret < 0)
								return ret;
						}
					}
				}

				htCachedMetadata.Clear();
				rootWeb.Dispose();
				if (null != rootSite)
					rootSite.Close();
			}
			catch(Exception e)
			{
				// The message names the file, the folder and the web URL the caller passed in,
				// followed by the exception text.
				string exceptionMessage = String.Format(
					"Error restoring file {0} to folder {1} in Web {2}\n\n",
					sFilename, sFolderPath, sWebUrlIn);
				errExceptionMsg = exceptionMessage + e.Message;
				return -1;
			}

			return ret;
		}


		/// <summary>
		/// Hook that does nothing here and reports 0.
		/// </summary>
		protected virtual int SetMinorVersionUpdate(SPDocumentLibrary docLib, bool bEnable)
		{
			return 0;
		}

		/// <summary>
		/// Turns versioning back on for the list and reapplies minor versioning before a single
		/// Update. RestoreDocumentLibraryItem calls it on its failure exits after it has switched
		/// versioning off.
		/// </summary>
		private void RestoreVersioningState(SPList list, bool isMinorVersionState)
		{
			list.EnableVersioning = true;
			if (isMinorVersionState)
				SetMinorVersioningStatus(ref list);
			list.Update();
		}

		/// <summary>
		/// Hook that does nothing here and reports 0, so audience restore never fails in this
		/// class.
		/// </summary>
		protected virtual int RestoreAudienceList(ref string errExceptionMsg, ref Microsoft.SharePoint.SPListItem spListItem, ref System.Collections.Hashtable htCachedMetadata)
		{
			return 0;
		}

		/// <summary>
		/// Hook with an empty body. RestoreDocumentLibraryItem calls it on each re-fetched item
		/// before the audiences are restored.
		/// </summary>
		protected virtual void ApplyColmnDfltValSettings
			(ref string errExceptionMsg, ref Microsoft.SharePoint.SPListItem spListItem)
		{
		}

		/// <summary>
		/// Hook with no effect here.
		/// </summary>
		protected virtual void UpdateAudienceTargetingSetting(ref SPList list, System.Collections.Hashtable htCachedMetaData)
		{
			return;
		}

		/// <summary>
		/// Restores the approval comment and status of the item from "ModerationInfo_Comment"
		/// (HTML-decoded) and "ModerationInfo_Status". The status is parsed by enum name. For
		/// "Pending", UpdateItemProperty runs before the status is assigned, and for any other or
		/// missing status it runs after. An unknown status name throws inside Enum.Parse and yields
		/// -1.
		/// </summary>
		protected int RestoreListItemModerationInfo(ref string errExceptionMsg, ref SPListItem spListItem, ref System.Collections.Hashtable htCachedMetadata)
		{
			int ret = 0;
			
			try
			{		
				SPModerationInformation moderationInfo = spListItem.ModerationInformation;

				if(null != moderationInfo)
				{
					string approvalComments = (string)htCachedMetadata["ModerationInfo_Comment"];

					if(null != approvalComments)
					{
						moderationInfo.Comment = SPEncode.HtmlDecode(approvalComments);
					}

					string approvalStatus = (string)htCachedMetadata["ModerationInfo_Status"];

					if(approvalStatus == "Pending")
					{
						UpdateItemProperty(ref spListItem);
					}

					if(null != approvalStatus)
					{
						moderationInfo.Status = (SPModerationStatusType)Enum.Parse
							(typeof(SPModerationStatusType), approvalStatus);
					}
					
					if(approvalStatus != "Pending")
					{
						UpdateItemProperty(ref spListItem);
					}
				}
			}
			catch(Exception e)
			{
				string exceptionMessage = String.Format(
					"Error restoring List item moderation information\n");
				errExceptionMsg = exceptionMessage + e.ToString();
				ret = -1;
			}

			return (ret);			
		}

		/// <summary>
		/// Replaces the stub bytes of a stubbed file with blank content of the reported size, and
		/// records the stub text and size for the upload. Returns -1 on failure.
		/// </summary>
		private int GetFileContentsDataForStubbedFile(ref System.Collections.Hashtable htCachedMetaData, ref byte[] fileData)
		{
			string _fnName = "GetFileContentsDataForStubbedFile";

			try
			{
				EvEventLogger.Instance.DebugLvl(2, _fnName, "Attempting to get data for stubbed file.");

				int iReportedFileSize = 0;

				string sFileData = System.Text.Encoding.Unicode.GetString(fileData);

				// try now to get the file size from the data streams
				int idxEndObj = sFileData.LastIndexOf('"');

				if (idxEndObj > 0)
				{
					// put inclusive
					if ((idxEndObj = idxEndObj + 1) < sFileData.Length)
						sFileData = sFileData.Remove(idxEndObj);
				}

				iReportedFileSize = ManagedUtils.Utils.WrapGetFileSizeFromEBSId(
					sFileData);
				// If the stub text yields no size, the backed-up "Size" metadata is used instead,
				// and a missing entry gives 0 and so an empty array.
				if (iReportedFileSize <= 0)
				{
					EvEventLogger.Instance.DebugLvl(2, _fnName, "failed to get file size from stub data, using meta data info.");
					iReportedFileSize = Convert.ToInt32(htCachedMetaData["Size"]);
				}

				// fill with Empty'd spaces;

				string sPadding = "";
				// Builds the spaces as UTF-16 and keeps only the first iReportedFileSize bytes.
				// For size 3, "   " encodes to 6 bytes and the copy keeps 20 00 20.
				sPadding = sPadding.PadRight(iReportedFileSize);

				byte[] tmpBytes = new System.Text.UnicodeEncoding().GetBytes(sPadding);
                
				fileData = new byte[iReportedFileSize];
				Array.Copy(tmpBytes, fileData, iReportedFileSize);

				if (ManagedUtils.Utils.WrapSetUploadedFileInfo(
					sFileData, iReportedFileSize) == -1) return -1;

				// Sets the store flag to 16 once the uploaded-file info has been recorded.
				// RestoreFile clears both before the next file.
				ManagedUtils.Utils.WrapSetStoreDataFlag(16);

			}
			catch (Exception ex)
			{
				EvEventLogger.Instance.DebugLvl(1, _fnName,
					"Caught exception {0}", ex.Message);

				return -1;
			}

			return 0;
		}

		/// <summary>
		/// A file counts as stubbed when its data decoded as UTF-16 begins with the marker prefix,
		/// or when the existing file's "Stub" field reads "true" in any case. A null spFile skips
		/// the field check. Any exception, such as a missing field, is logged and leaves the result
		/// false.
		/// </summary>
		private bool IsFileStubbed(ref SPFile spFile, ref byte[] fileData)
		{
			bool bReturn		= false;
			string _fnName		= "IsFileStubbed";

			try
			{
				string sFileData	= System.Text.Encoding.Unicode.GetString(fileData);

				if (sFileData.StartsWith("!CV!EBS!ID,"))
				{
					bReturn = true;
					return true;
				}

				if (null != spFile)
				{
					if (spFile.Item["Stub"].ToString().ToLower() == "true")
						bReturn = true;
				}
			}
			catch (Exception e)
			{
				EvEventLogger.Instance.DebugLvl(3, _fnName, "Caught exception {0}", e.Message);
			}

			return bReturn;
		}

		#region Virtual Methods

		/// <summary>
		/// Uploads one file into its document library and then restores its metadata, audiences,
		/// moderation info, web parts, alerts and versioning state. Returns 1 when the file is
		/// skipped, 0 on success and -1 on error.
		/// </summary>
		protected virtual int RestoreDocumentLibraryItem(ref string errExceptionMsg, ref System.Collections.Hashtable htCachedMetaData,
			ref SPWeb srcWeb, ref byte[] fileData, string sWebURL, string sFilename, string filepath, string sFolderPath, 
			SP2K3DocServer.XMLUtil.XMLHelper xmlPrivileges, ref Microsoft.SharePoint.SPFile newSPFile)
		{
			int ret = 0;
			string sSrcURL = "";
			bool bUnderListsFolder = false;
			//++++ Skip File if Empty ++++++++++++++++++++++++++++++++++
			try
			{
				// An empty file from an offline backup is skipped with 1. A throw here, such as
				// with null fileData, is swallowed and the restore goes on.
				if( fileData.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true")
				{
					EvEventLogger.Instance.DebugLvl(
						2, 
						EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
						"Skipping File with Empty Data.");
					return 1;

				}
			}
			catch(Exception e)
			{
				sSrcURL = e.ToString();
			}

			SPFolder spfolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder));

			// If the folder's ContainingDocumentLibrary string equals the zero GUID text, the list
			// that RestoreFile cached in m_otherList is used. Otherwise the list is fetched by
			// that GUID from the folder's web.
			Guid guidList	= spfolder.ContainingDocumentLibrary;
			 
			SPDocumentLibrary spList = null;

			if (guidList.ToString() == "00000000-0000-0000-0000-000000000000")
			{
				EvEventLogger.Instance.DebugLvl(
					1,
					EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,  System.Reflection.MethodBase.GetCurrentMethod().Name),
					String.Format("Fetch list using web lists property."));

				spList = (SPDocumentLibrary)m_otherList;
			}
			else
			{
				spList = (SPDocumentLibrary)spfolder.ParentWeb.Lists.GetList(guidList, false) ;
			}

			bool bInDocLib = false;
			SPFileCollection foldedFiles = spfolder.Files;

			// When the library's root folder sits under "Lists/", the file URL gets that prefix
			// and the file is fetched with GetFile on the web rather than the folder's Files. For
			// example, folder "Foo/Bar" and "a.doc" give "Lists/Foo/Bar/a.doc".
			bUnderListsFolder = spList.RootFolder.Url.StartsWith("Lists/");

			if (bUnderListsFolder)
			{
				sSrcURL = "Lists/" + spfolder.Url + "/" + sFilename;
			}
			else
			{
				sSrcURL = spfolder.Url + "/" + sFilename;
			}

			// origsrcURL is the absolute URL handed to addDocumentMetaData.
			string origsrcURL = sWebURL + "/" + sSrcURL;
			bool	fileExists	= false;
			bool	isFileStubbed	= false;
			SPFile spFile = null;

			try
			{
				spFile = null;
				if (bUnderListsFolder)
				{
					spFile = srcWeb.GetFile(sSrcURL);
					if (spFile.Exists)
					{
						fileExists = true;
					}

				}
				else if ((spFile = foldedFiles[sSrcURL]).Exists)
				{
					fileExists = true;
				}
				
				// An existing file is skipped with 1 only when m_bSkipIfExist is set, its list has
				// versioning off, and the file is not stubbed. If the lookup throws, stub
				// detection falls back to the data alone.
				if (fileExists)
				{
					fileExists = true;
					bool bIsVersioningEnabled = false;
					try
					{
						if(spFile.InDocumentLibrary)
						{
							if(spFile.Item.ParentList.EnableVersioning)
							{
								bIsVersioningEnabled = true;
							}
						}
					}
					catch (Exception)
					{
					}

					isFileStubbed = IsFileStubbed(ref spFile, ref fileData);
					
                    if (m_bSkipIfExist && !bIsVersioningEnabled && !isFileStubbed)
					{
						SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, spfolder);
						return 1;
					}

                }
			}
			catch
			{ 
				if (!fileExists)
				{
					SPFile tmpspFile = null;
					isFileStubbed = IsFileStubbed(ref tmpspFile, ref fileData);
				}
			}

			bool bIsDMTarget = false;

			// In DM mode a web whose template is "SPSTOC" is a DM target. That target skips author
			// lookup and the upload with users and dates.
			if(m_bDMMode)
			{
				if(srcWeb.WebTemplate.Length != 0)
				{
					if(srcWeb.WebTemplate.ToUpper() == "SPSTOC")
					{
						bIsDMTarget = true;
					}
				}
			}

			// "View" and "Item" entries cannot be written as files and end the call with -1.
			string sType = (string)htCachedMetaData["FileType"];
			if(sType == "View" || sType == "Item")
			{
				errExceptionMsg = String.Format(
					"Error: Cannot restore View/Item '{0}' to  '{1}'. Target not an acceptable list type.",
					sFilename, sFolderPath);
				return -1;
			}

			// sCheckedOutBy holds the creator, kept as Author in the metadata.
			string sCheckedOutBy		= "";
			string sModifiedBy			= "";
			string sTimeCreated			= "";
			string sTimeLastMod			= "";
			string sRestoreName			= "";
			string sListDocTemplateUrl	= "";

			DateTime createDateTime = DateTime.UtcNow;
			DateTime modifyDateTime = DateTime.UtcNow;
			
			// "NOT_AVAILABLE" for author or editor becomes null, which keeps the current user
			// below. Any other value is an HTML-encoded login and is decoded.
			sCheckedOutBy = (string)htCachedMetaData["Author"];
			if(sCheckedOutBy == "NOT_AVAILABLE")
			{
				sCheckedOutBy = null;
			}
			else
			{
				sCheckedOutBy = SPEncode.HtmlDecode(sCheckedOutBy);
			}

			sModifiedBy = (string)htCachedMetaData["ModifiedBy"];
			if(sModifiedBy == "NOT_AVAILABLE")
			{
				sModifiedBy = null;
			}
			else
			{
				sModifiedBy = SPEncode.HtmlDecode(sModifiedBy);
			}

			// Missing timestamps leave the creation and modification times at the current UTC
			// time.
			sTimeCreated = (string)htCachedMetaData["TimeCreated"];

			if(null != sTimeCreated)
			{
				createDateTime = GetDateTime(sTimeCreated, true);
			}

			sTimeLastMod = (string)htCachedMetaData["TimeLastModified"];

			if(null != sTimeLastMod)
			{
				modifyDateTime = GetDateTime(sTimeLastMod, true);
			}

			sRestoreName = (string)htCachedMetaData["Name"];

			if(sType == "DocumentFromVersionHistory")
			{
				if(!srcWeb.AllowUnsafeUpdates)
				{
					srcWeb.AllowUnsafeUpdates = true;
				}

				// A version-history entry goes through RestoreVersion, and a result of 0 means
				// nothing further is needed.
				ret = RestoreVersion(ref errExceptionMsg, ref srcWeb, spfolder, sFolderPath, sFilename, 
					fileExists, fileData, htCachedMetaData, ref newSPFile, bIsDMTarget);
				
				if(ret == 0)
				{
					return 0;
				}

                // Only -1 is fatal here; on any other result we go on and
                // restore the last version under its final name.
                //--------------------------------------------------------------
                if (ret == -1)
                {

                    string exceptionMessage = String.Format(
                        "Error restoring file/version {0} to folder {1}\n\n",
                        sFilename, sFolderPath);
                    errExceptionMsg = exceptionMessage + errExceptionMsg;
                    return -1;
                }
			}

			// Minor versioning counts as on when the digits after the first '.' of "Version" are
			// non-zero: "3.2" gives true, and "3.0" gives false. No dot, non-numeric text or a
			// null version also leave it false.
			string sVersion = (string)htCachedMetaData["Version"];
			bool minorVersioningEnabled = false;
			try 
			{
				int iPos = sVersion.IndexOf(".");
				if (iPos > -1)
				{
					string MinorVersion=sVersion.Substring(iPos+1);
					int MinorVersionValue = Convert.ToInt32(MinorVersion);
					if (MinorVersionValue !=0)
						minorVersioningEnabled = true;
				}
			}
			catch(Exception)
			{;}
			
			// Both users default to the current user. They are replaced only if the backed-up
			// login can be found.
			SPUser	createdby  = srcWeb.CurrentUser;

			SPUser	modifiedby = srcWeb.CurrentUser;

			if (!bIsDMTarget)
			{
				if(null != sCheckedOutBy)
				{
					// If the login is not among the web's users, its name and email are looked up,
					// it is added to the "Contributor" role, and it is looked up again. Failure
					// keeps the current user, silently for the author and logged for the editor.
					try
					{
						createdby = srcWeb.AllUsers[sCheckedOutBy];
					}
					catch
					{
						try
						{
							// add this user
							string sName			= "";
							string sEmail			= "";

							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sCheckedOutBy, out sName, out sEmail);
							
							SPRole roleDefinition = srcWeb.Roles["Contributor"];

							roleDefinition.AddUser(sCheckedOutBy, sEmail, sName, "");

							// a whole other stab at it
							createdby = srcWeb.AllUsers[sCheckedOutBy];
						}
						catch(Exception)
						{
						}
					}
				}

				if(null != sModifiedBy)
				{
					try
					{
						modifiedby = srcWeb.AllUsers[sModifiedBy];
					}
					catch
					{
						try
						{
							// add this user
							string sName			= "";
							string sEmail			= "";

							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sModifiedBy, out sName, out sEmail);
							
							SPRole roleDefinition = srcWeb.Roles["Contributor"];
							
							roleDefinition.AddUser(sModifiedBy, sEmail, sName, "");

							// a whole other stab at it
							modifiedby = srcWeb.AllUsers[sModifiedBy];
						}
						catch(Exception e)
						{
							EvEventLogger.Instance.DebugLvl(
								0, 
								EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,  System.Reflection.MethodBase.GetCurrentMethod().Name),
								String.Format("Could not add user '{0}': '{1}'", sModifiedBy, e.Message));		
						}
					}
				}
			}

			bool isUploadingAnFpPageProperty = false;

			sListDocTemplateUrl = (string)htCachedMetaData["ListDocumentTemplateUrl"];

			// A file whose template URL is "NONE" and whose parent folder is "Forms" is only
			// uploaded. Metadata is cleared first and no further metadata is restored. It tries
			// Add with users and dates, then falls back to an overwriting Add, and returns 0.
			if(null != sListDocTemplateUrl && sListDocTemplateUrl.CompareTo("NONE") == 0)
			{
				string parentFolderName = (string)htCachedMetaData["ParentFolderName"];	

				if(null != parentFolderName && parentFolderName.CompareTo("Forms") == 0)
				{
					isUploadingAnFpPageProperty = true;
				}
			}

			if(isUploadingAnFpPageProperty)
			{
				bool did_it = false;
				htCachedMetaData.Clear();

				try
				{		
					spFile = foldedFiles.Add(sSrcURL, fileData, createdby, modifiedby, createDateTime, modifyDateTime);
                    
					did_it = true;
				}
				catch(Exception){}

				if(!did_it)
				{
					try
					{
						spFile = foldedFiles.Add(sSrcURL, fileData, true);
					}
					catch(Exception ex)
					{
						errExceptionMsg = ex.ToString();
						return -1;
					}
				}
				
				return 0;
			}

			System.Web.Configuration.AuthenticationMode authMode		= System.Web.Configuration.AuthenticationMode.None;
			bool bAnonymousAccessEnabled	= false;
			bool bWindowsAuthentication		= false;
			bool bMixedMode					= false;

			// Determine whether we're in mixed mode or only Windows authentication
			GetAuthenticationMode(ref authMode, ref bMixedMode, ref bAnonymousAccessEnabled, ref bWindowsAuthentication, ref errExceptionMsg);

			// An existing file that is checked out is checked in with an empty comment before it
			// is overwritten. Errors are ignored.
			if (!bInDocLib)
			{
				if( fileExists )
				{
					try
					{
						SPFile tmpFile = spfolder.Files[sSrcURL];
						if(tmpFile.CheckOutStatus != SPFile.SPCheckOutStatus.None)
							tmpFile.CheckIn("");
					}
					catch(Exception){}
				}
			}

			bool fToReEnableVersioning = false;
			bool isMinorVersionState = false;

			SPListItem item = null;

			int iAddWebPartRet = 0;
			try
			{	
				spFile = null;

				if(!srcWeb.AllowUnsafeUpdates)
				{
					srcWeb.AllowUnsafeUpdates = true;
				}
				
				// In the FPRPC path, addDocumentMetaData uploads through origsrcURL. The file is
				// then fetched again to set users, dates and moderation info, and saved with a
				// single item Update.
				if(m_bAddDocWithFPRPC)
				{
					EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "ADDING DOCUMENT USING FPRPC...");

					ret = addDocumentMetaData(ref errExceptionMsg, origsrcURL, htCachedMetaData, ref fileData);

					if (bUnderListsFolder)
					{
						newSPFile = srcWeb.GetFile(sSrcURL);
					}
					else
					{
						spfolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder));
						newSPFile = spfolder.Files[sSrcURL];
					}
						
					item = newSPFile.Item;

					int modifiedbyID = modifiedby.ID;
					int createdbyID = createdby.ID;

					UpdateItemSystemProperties(ref item, modifiedbyID, createdbyID, modifyDateTime, createDateTime, ref errExceptionMsg);

					if(0 != RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData))
					{ 
						EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));		
					}
					item.Update();
				}
				else
				{
					bool bIsGlobalAdmin = false;
					
					if(!bIsDMTarget)
					{
						// The upload with users and dates is tried only for a global admin on a
						// non-DM target. Stubbed data in EBS mode outside DM mode is first
						// replaced by blank content of the reported size. An
						// UnauthorizedAccessException leaves spFile null for the fallback.
						SPGlobalAdmin ga = new SPGlobalAdmin();

						if(ga.IsCurrentUserGlobalAdmin())
						{
							try
							{
								if(isFileStubbed && m_bEBSMode && !m_bDMMode)
								{
									if (-1 == GetFileContentsDataForStubbedFile(ref htCachedMetaData, ref fileData))
										return -1;
								}

								spFile = foldedFiles.Add(
									sSrcURL, fileData, createdby, modifiedby, 
									createDateTime, modifyDateTime);
							}
							catch(UnauthorizedAccessException UAE)
							{
								string ES = UAE.ToString();
								spFile = null;
							}
						}
					}
					else
					{
						// file check-in\out issue when bIsDMTarget, get new file reference each time
						spFile = null;
					}

					// The fallback is a plain overwriting Add, used for DM targets, non-admins and
					// denied uploads.
					if(null == spFile)
					{
                        if (bInDocLib)
                        {
                            SPFile existingFile = srcWeb.GetFile(sSrcURL);
                            if (existingFile.Exists)
                            {
                                if (existingFile.CheckOutStatus == SPFile.SPCheckOutStatus.None)
                                {
                                    existingFile.CheckOut();
                                }
                            }
                        }
                        spFile = foldedFiles.Add(sSrcURL, fileData, true);
					}

					newSPFile = spFile;

					if(bIsGlobalAdmin)
					{
						string checkinComment = (string)htCachedMetaData["CheckinComment"];
						newSPFile.CheckIn(checkinComment);
						EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Checked in document");
					}

					try
					{
						// If the file has no list item, the template URL is set and the call
						// succeeds with 0. A throw while reading the item also returns 0.
						item = spFile.Item;

						if(null == item)
						{
							SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, spfolder);
							return 0;
						}
					}
					catch(Exception)
					{
						return 0;
					}

					// Versioning is switched off while metadata is written, and the
					// minor-versioning state is recorded. The failure exits below call
					// RestoreVersioningState, and the success path re-enables versioning inline.
					isMinorVersionState = false;

					//To set the versioning status to what it was at the time of backup
					if (item.ParentList.EnableVersioning) 
					{
						isMinorVersionState = GetMinorVersioningStatus(spFile.Item.ParentList);

						//Setup resetting of versioning to what it was before the restore
						fToReEnableVersioning = true;

						item.ParentList.EnableVersioning = false;

						item.ParentList.Update();
					}

					// For lists whose BaseTemplate text is "850", the file is checked out around
					// the metadata write and checked in afterwards, with check-in errors ignored.
					if (item.ParentList.BaseTemplate.ToString() == "850")
					{
						spFile.CheckOut();
					}
					
					// Item permissions are restored only when the metadata marks unique role
					// assignments as "True".
					if(null != (string)htCachedMetaData["HasUniqueRoleAssignments"])
					if((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
						RestorePrivileges(item, xmlPrivileges); 

					int addDocumentVersionRet = 0;

					// The object-model writer is used only when m_bIsUseOMAPIForRestore is set and
					// the backup is not a direct-access one. Otherwise the metadata is written
					// through origsrcURL.
					if(m_bIsUseOMAPIForRestore && (String)htCachedMetaData["DirectAccessBackup"] != "True")
					{
						addDocumentVersionRet = addDocumentVersionMetaData(ref errExceptionMsg, htCachedMetaData, ref item);
					}
					else
					{
						addDocumentVersionRet = addDocumentMetaData(ref errExceptionMsg, origsrcURL, htCachedMetaData, ref fileData);
					}

					if (item.ParentList.BaseTemplate.ToString() == "850")
					{
						try 
						{
							spFile.CheckIn("");
						}
						catch(Exception){;}
					}

					// The file and item are fetched again after the metadata write, so the later
					// updates act on a fresh object. For non-"Lists/" libraries, sSrcURL is
					// rebuilt from the folder URL.
					if (bUnderListsFolder)
					{
						spFile = srcWeb.GetFile(sSrcURL);
					}
					else
					{
						spfolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder));
						sSrcURL = spfolder.Url + "/" + sFilename;
						spFile = spfolder.Files[sSrcURL];
					}

					item = spFile.Item;
					ApplyColmnDfltValSettings(ref errExceptionMsg, ref item);
					
					// Any failure to restore audiences puts versioning back and ends with -1.
					if(0 != RestoreAudienceList(
						ref errExceptionMsg, 
						ref item, 
						ref htCachedMetaData))
					{
						if (fToReEnableVersioning)
						{
							try { RestoreVersioningState(item.ParentList, isMinorVersionState); }
							catch(Exception) {}
						}
						return -1;
					}
					int modifiedbyID = modifiedby.ID;
					int createdbyID = createdby.ID;

					// Users and dates are applied after the other metadata. A failure to restore
					// moderation info is only logged.
					UpdateItemSystemProperties(ref item, modifiedbyID, createdbyID, modifyDateTime, createDateTime, ref errExceptionMsg);

					if(0 != RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData))
					{ 
						EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,  System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));		
					}
					
					string restoreComment = (string)htCachedMetaData["CheckinComment"];

					//To re-enable the versioning to the state it was left in when the backup was done
					if (fToReEnableVersioning)
					{
						spFile.Item.ParentList.EnableVersioning = true;

						if (isMinorVersionState)
						{
							SPList list = spFile.Item.ParentList;
							
							SetMinorVersioningStatus(ref list);
							spFile.Item.ParentList.Update();

							if (minorVersioningEnabled)
							{
								UnpublishDoc(ref spFile, restoreComment);
							}
						}
						else
						{
							spFile.Item.ParentList.Update();
						}
					}

					newSPFile = spFile;
				}
			}
			catch (Exception e)
			{
				string exceptionMessage = String.Format(
					"Error restoring file {0} to folder {1} in Web {2}\n\n",
					sFilename, sFolderPath, sWebURL);
				errExceptionMsg = exceptionMessage + e.Message;
				if (fToReEnableVersioning && null != item)
				{
					try { RestoreVersioningState(item.ParentList, isMinorVersionState); }
					catch(Exception) {}
				}
				return -1;
			}

			string sParentListType = (string)htCachedMetaData["ParentListType"];

			// For ".aspx" files in a "Document Library" or "HomePageLibrary" list, the file is
			// fetched again and its web parts are restored. For "home.aspx", the text after the
			// last '.' is "aspx".
			if (sParentListType == "Document Library" || sParentListType == "HomePageLibrary")
			{
				int i = sFilename.LastIndexOf(".");
				
				if(i > -1)
				{
					i++;
					string sTest = sFilename.Substring(i);
					
					if(sTest.ToLower() == "aspx")
					{
						spfolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder));
						foldedFiles = spfolder.Files;
						spFile = null;
						
						if(bUnderListsFolder)
							spFile = srcWeb.GetFile(sSrcURL);
						else
							spFile = foldedFiles[sSrcURL];

						newSPFile = spFile;

						iAddWebPartRet = SetWebParts(ref errExceptionMsg, ref spFile, ref htCachedMetaData, false);
					}
				}
			}

			try
			{
				// When "TotalDocAlerts" is above zero, the alerts are added to the restored file.
				// Any error, including non-numeric text, is ignored.
				string tmpAlertCount = (string)htCachedMetaData["TotalDocAlerts"];

				if(null != tmpAlertCount)
				{
					int i = Convert.ToInt32(tmpAlertCount);

					if(0 < i)
					{
						spfolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder));
						
						SPFile alertFile = null;
						if(bUnderListsFolder)
							alertFile = srcWeb.GetFile(sSrcURL);
						else
							alertFile = spfolder.Files[sSrcURL];

						addAlert(ref errExceptionMsg, null, alertFile, htCachedMetaData, 1001);			
					}
				}
			}
			catch(Exception){}
			
			// The list template URL is set on every path that reaches the end.
			SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, spfolder);

			// A web-part failure turns the result into -1 only when an item was fetched.
			if(null != item)
			{
				if( iAddWebPartRet < 0 )
				{	    
					return -1;
				}
			}
			
			return 0;
		}
		#endregion
    }
}
