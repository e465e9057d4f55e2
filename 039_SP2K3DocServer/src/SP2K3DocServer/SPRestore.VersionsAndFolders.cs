#region Using directives
using System;
using System.Collections;
using System.Web;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Runtime.InteropServices;
using System.Web.Configuration;
using System.Collections.Generic;

using System.IO;
using System.Security.Cryptography;
using System.Security.AccessControl;
using Microsoft.SharePointPortalServer.WebQueryService;
#endregion

namespace SP2K3DocServer
{
	/// <summary>
	/// Restores documents, folders and webs to a SharePoint server.
	/// Document metadata is pushed with FrontPage RPC calls through FPSEHandler.
	/// </summary>
	public partial class SPRestore: SPDocInterface.ISPRestore 
	{
		private int RestoreVersion(ref string errExceptionMsg, ref SPWeb srcWeb, SPFolder destFolder, string sFolderpath,
			string sFilename, bool fileExists, byte[] data, System.Collections.Hashtable htCachedMetaData, ref SPFile newSPFile, bool isDMModeAndParentTopicArea)
		{
			SPList versioningOffList = null;
			bool versioningOffMinor = false;
			try
			{
				int unmanagedMetatDataLength = 0;
				byte[] unmanagedMetaData = null;
				String fileURL = destFolder.Url + "/" + sFilename;

				//Check if there is Unmanaged Metadata in the file
				String strUnmanagedMetadataLength;
				if (htCachedMetaData.ContainsKey("spdirectdipdatalength")) 
				{
					strUnmanagedMetadataLength = (String) htCachedMetaData["spdirectdipdatalength"];
					unmanagedMetatDataLength = Convert.ToInt32(strUnmanagedMetadataLength);
				}
				
				//Load the Unmanaged Metadata
				if (unmanagedMetatDataLength > 0)
				{
					unmanagedMetaData = new byte[unmanagedMetatDataLength];
					// The unmanaged block is taken from the start of data. Example: with data of
					// 1000 bytes and spdirectdipdatalength "200", bytes 0..199 become unmanaged
					// metadata and 200..999 become the managed file.
					System.Array.Copy(data, 0, unmanagedMetaData, 0, unmanagedMetatDataLength);
				}

				//Load the Managed File
				byte[] managedData = new byte[data.Length - unmanagedMetatDataLength];
				// The managed file data is whatever follows the unmanaged block. If the cached
				// length is larger than data.Length, the copy throws and the method returns
				// ERR_GENERAL from the outer catch.
				System.Array.Copy(data, unmanagedMetatDataLength, managedData, 0, data.Length - unmanagedMetatDataLength);
		
				bool bSPDDRestored = false;

				//If the backup is Direct Dip backup, restore it
				if (m_bDDBackup) 
				{
					bSPDDRestored = RestoreVersionWithDD(ref errExceptionMsg, ref srcWeb, destFolder, sFolderpath, sFilename, fileExists, unmanagedMetaData, htCachedMetaData, ref newSPFile, isDMModeAndParentTopicArea);
					// A successful direct-dip restore ends here with 0, and none of the metadata,
					// author or timestamp handling below runs. If it fails, the normal restore
					// path continues with the same data.
					if (true == bSPDDRestored) return 0;
				}

				//Get the source version number
				string sVersionNumber = (string)htCachedMetaData["VersionHistoryID"];
				if (null == sVersionNumber) 
				{
					// Return code 2 means the version history ID is missing. It is separate from
					// the -1 and ERR_GENERAL failure codes.
					return 2;		//Version not found;
				}

				//Determine which document list to use for restore
				Guid guidListId = destFolder.ContainingDocumentLibrary;
				SPDocumentLibrary docLib = null;
				//Check if it is system list 
				if (guidListId.ToString() == "00000000-0000-0000-0000-000000000000")
				{
					docLib = (SPDocumentLibrary)m_otherList;
				}
				else
					docLib = (SPDocumentLibrary)(destFolder.ParentWeb.Lists.GetList(guidListId, false));
				
				bool isOutOfPlaceRestore = false;

				//Get mandatory "ParentFileName" key
				String sOriginalFileName = (String)htCachedMetaData["ParentFileName"];
				if (null == sOriginalFileName) 
				{
					errExceptionMsg = "Error: Cannot find 'ParentFileName' in meta-data";
					return -1;
				}

				//Prepare Time Stamps
				string sAuthor = (String)htCachedMetaData["Author"];
				// "NOT_AVAILABLE" clears the author, so the current user of the destination web
				// stays as author.
				if (sAuthor == "NOT_AVAILABLE")
					sAuthor = null;
				else
				{
					sAuthor = SPEncode.HtmlDecode(sAuthor);
				}
				// If a timestamp key is missing, it defaults to the current UTC time.
				System.DateTime dtTimeCreatedInUtc = System.DateTime.UtcNow;
				System.DateTime dtTimeLastModifiedInUtc = System.DateTime.UtcNow;

				String sTimeCreated = (String)htCachedMetaData["TimeCreated"];
				if (null != sTimeCreated)
				{
					dtTimeCreatedInUtc = GetDateTime(sTimeCreated, true);
				}
				String sTimeLastModified = (String)htCachedMetaData["TimeLastModified"];
				if (null != sTimeLastModified)
				{
					dtTimeLastModifiedInUtc = GetDateTime(sTimeLastModified, true);
				}

				// Get current user
				// Note: the SPWeb.CurrentUser is 'system' account when the library is visited through native UI
				//       that's why we will use the AllUsers() method to get user
				SPUser spAuthorUser = destFolder.ParentWeb.CurrentUser;
			
				string fullusername, email;
				if(!isDMModeAndParentTopicArea) {
					if (null != sAuthor) 
					{	
						try 
						{
							spAuthorUser = destFolder.ParentWeb.AllUsers[sAuthor];
						}
						catch 
						{
							try
							{
								//The user is no more available in the Active Directory, hence resolving for fullname using the login name of the user.
								//The user's login name is made available while constructing the httpcommands lookup string in the StubFetchAndStoreIfNecessary function through 
								//CVTreeViewHandler_Restore.cs
								//In few cases when login name of the user is not available, the fullname is used as the login name for this user.
								SPUtility.GetNTFullNameandEmailfromLogin(destFolder.ParentWeb, sAuthor, out fullusername, out email);
								// The user is added to the Contributor role first so that the
								// AllUsers lookup on the next line can find them. Any failure here
								// is ignored and the current user is kept.
								destFolder.ParentWeb.Roles["Contributor"].AddUser(sAuthor, email, fullusername, "");
								spAuthorUser = destFolder.ParentWeb.AllUsers[sAuthor];
							}
							catch (Exception) { } // Continue if we fail to find user....
						}
					}
				}

				//Prepare addtional metadata to restore
				string sModifiedBy = "";
				bool bFoundModifiedKey = false;
				bool bFoundModifiedValue = false;
				string sTitle = "";
				string sVtiTitle = "";
				bool bFoundTitleKey = false;
				bool bFoundTitleValue = false;
				string sCacheString = "";
				// If the "TotalFields" key is missing, Convert.ToInt32 of null gives 0, so no
				// fields are processed.
				int iNumFields = System.Convert.ToInt32((String)htCachedMetaData["TotalFields"]);
				string sFieldMetaData = "";

				for (int curField = 0; curField < iNumFields; curField++) 
				{
					string sFieldNameKey = "";
					sFieldNameKey = string.Format("Field_{0}_Name", curField);
					string sFieldNameValue = (String) htCachedMetaData[sFieldNameKey];
					if(null == sFieldNameValue) 
					{
						continue;
					}

					//Check for V1 backup and encode the name to make sure it is valid XML element name.
					if (GetSPVersion() == 2) 
					{
						sFieldNameValue = XmlConvert.EncodeName(sFieldNameValue);
					}

					// The vti_modifiedby name is detected before the null and "N/A" value checks.
					// Because of this, the next field that does have a value supplies sModifiedBy.
					if (!bFoundModifiedKey) 
					{
						if (sFieldNameValue.ToLower() == "vti_modifiedby") 
						{
							bFoundModifiedKey = true;
						}
					}
					string sFieldValueKey = "";
					sFieldValueKey = string.Format("Field_{0}_Value", curField);
					string sFieldValueValue = (String) htCachedMetaData[sFieldValueKey];
					if(null == sFieldValueValue)
						continue;
					
					//"N/A" is definitely not a valid value for any column in SP, where as "NA" is valid. Hence checking only for N/A
					if(sFieldValueValue == "N/A")
						continue;

					if (!bFoundTitleKey)
					{
						//This should take care of both Title and title in cases where either of them exist.
						if (sFieldNameValue.ToLower() == "title") 
						{
							bFoundTitleKey = true;
							sTitle = sFieldValueValue;
							// Only the first title field, in any letter case, is held back from
							// the cache string. Later title fields go through the normal path.
							continue;
						}
					}
					if (bFoundModifiedKey && !bFoundModifiedValue) 
					{
						int iSepPos = sFieldValueValue.IndexOf("|");
						if (-1 != iSepPos) 
						{
							iSepPos++;
							sModifiedBy = SPEncode.HtmlDecode(sFieldValueValue.Substring(iSepPos));
						}
						bFoundModifiedValue = true;
					}

					// Only values containing "W|" go into the metadata string sent to FrontPage
					// RPC. The escaped \r and \n sequences are turned back into real line breaks
					// before the value is encoded.
					if (sFieldValueValue.IndexOf("W|") != -1)
					{
						sFieldValueValue = sFieldValueValue.Replace("\\r", "\r");
						sFieldValueValue = sFieldValueValue.Replace("\\n", "\n");	
						sFieldValueValue = FPSEHandler.FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(sFieldValueValue));
						if (!bFoundTitleValue)
						{
							if (sFieldNameValue.ToLower() == "vti_title") 
							{
								bFoundTitleValue = true;
								sVtiTitle = sFieldValueValue;
							}
						}
						sFieldNameValue = FPSEHandler.FPSEPublish.EncodeStringForFPRequest(SPEncode.HtmlDecode(sFieldNameValue));
						if ("" == sCacheString) 
						{
							// The cache string is a flat list of name;value pairs joined by ';'.
							// No separator is placed before the first pair.
							sCacheString += string.Format("{0};{1}", sFieldNameValue, sFieldValueValue);
						}
						else 
						{
							sCacheString += string.Format(";{0};{1}", sFieldNameValue, sFieldValueValue);
						}
					}
				}

				if (bFoundTitleKey)
				{
					if (bFoundTitleValue)
					{
						// Title is set from the encoded vti_title value, and only when a title
						// field was also found.
						if (sVtiTitle != "") 
						{
							sCacheString += string.Format(";Title;{0}", sVtiTitle);
						}
					}
				}

				if ((String)htCachedMetaData["DirectAccessBackup"] == "True")  
				{
					if (sModifiedBy.Length > 0) 
					{
						String temp;
						temp = sModifiedBy.Replace("\\\\","\\");
						if (temp.Length > 0) 
							sModifiedBy = temp;
					}
				}

				if ((String)htCachedMetaData["UseOmApi"] == "true") 
				{
					// In OM API mode, the top-level vti_modifiedby key takes the place of the
					// value taken from the fields.
					string sModifiedBy2 = (String)htCachedMetaData["vti_modifiedby"];
					if (null != sModifiedBy2) 
					{
						sModifiedBy = SPEncode.HtmlDecode(sModifiedBy2);
					}	
				}

				//Checkin the file after version restore
				string strCheckInComment = (String)htCachedMetaData["CheckinComment"];
				//Add the version information to the check-in comment.
				strCheckInComment = string.Format("{0} (Version at backup time was: {1})", strCheckInComment, sVersionNumber);
				
				if (sCacheString == "") 
				{
					// The check-in comment is always added as the last pair, so the cache string
					// is never empty past this point.
					sCacheString += string.Format("vti_sourcecontrolcheckincomment;SW|{0}", SPEncode.HtmlDecode(strCheckInComment));
				}
				else 
				{
					sCacheString += string.Format(";vti_sourcecontrolcheckincomment;SW|{0}", SPEncode.HtmlDecode(strCheckInComment));
				}

				string strServerName = destFolder.ParentWeb.Url + "/" + destFolder.Url + "/" + sOriginalFileName;

				System.Web.Configuration.AuthenticationMode authMode = System.Web.Configuration.AuthenticationMode.None;
				bool bAnonymousAccessMode = false;
				bool isFBA = false;
				bool isNTLMAndPureFormsMixedAuth = false;
				
				GetAuthenticationMode(ref authMode, ref isNTLMAndPureFormsMixedAuth, ref bAnonymousAccessMode, ref isFBA, ref errExceptionMsg);
				
				SPFile file_unmanageddataEmbedded = null;
				// IsFileStubbed may replace managedData, so it has to run before any upload that
				// uses the data.
				bool isStubbedFile = IsFileStubbed(ref file_unmanageddataEmbedded, ref managedData);

				FPSEHandler.FPSEPublish fpPublish = new FPSEHandler.FPSEPublish();
				fpPublish.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_lJobID,
					m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(authMode),
					isNTLMAndPureFormsMixedAuth, bAnonymousAccessMode, isFBA);


				//Check in file if it already exists and is checked out
				if (false == isOutOfPlaceRestore)
				{	
					if (true == fileExists) 
					{
						try 
						{
							SPFile file = destFolder.Files[fileURL];
							// A file left checked out is checked in before being overwritten.
							// Errors here are ignored so that the add below can still recreate the
							// file.
							if (file.CheckOutStatus
								!= SPFile.SPCheckOutStatus.None)
								file.CheckIn("");
						} //Eat up the thrown exception and recreate the file
						catch (Exception) { }
					}
				}

				// Get current user
				SPUser spModifiedUser = destFolder.ParentWeb.CurrentUser;
				if(!isDMModeAndParentTopicArea) {
					if (sModifiedBy != "")
					{	
						try 
						{
							spModifiedUser = destFolder.ParentWeb.AllUsers[sModifiedBy];
						}
						catch 
						{
							try
							{
								//The user is no more available in the Active Directory, hence resolving for fullname using the login name of the user.
								//The user's login name is made available while constructing the httpcommands lookup string in the StubFetchAndStoreIfNecessary function through 
								//CVTreeViewHandler_Restore.cs
								//In few cases when login name of the user is not available, the fullname is used as the login name for this user.
								SPUtility.GetNTFullNameandEmailfromLogin(destFolder.ParentWeb, sModifiedBy, out fullusername, out email);
								destFolder.ParentWeb.Roles["Contributor"].AddUser(sModifiedBy, email, fullusername, "");
								spModifiedUser = destFolder.ParentWeb.AllUsers[sModifiedBy];
							}
							catch (Exception) { } // Continue if we fail to find user....
						}
					}
				}

				if(m_bAddDocWithFPRPC == true)
				{
					ManagedLogging.EvEventLogger.Instance.DebugLvl(0, 
						ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName,
						System.Reflection.MethodInfo.GetCurrentMethod().Name), 
						"ADDING DOCUMENT USING FPRPC...");

					// In the FrontPage RPC mode, the upload, metadata and check-in comment go in
					// one call. The file is then looked up again to fill newSPFile.
					if (false == fpPublish.PutDocumentWithMigrationSematics(strServerName, managedData, sCacheString, strCheckInComment))
					{
						return -1;
					}
					if(isOutOfPlaceRestore)
					{
						//For OOPR the file is always added in the root folder - since folder creation is not working inside sites.
						newSPFile = srcWeb.GetFile(fileURL);
					}
					else
					{
						destFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath, PDBStruct.URLFolderType.eSPFolder));
						newSPFile = destFolder.Files[fileURL];
					}
				}
				else
				{
					bool bCheckInAfterRestore = false;
					SPFile spFile;
					if(isDMModeAndParentTopicArea) 
					{
						spFile = null;
					}
					else 
					{
						try
						{
							if (isStubbedFile && m_bEBSMode && !m_bDMMode)
							{
								// Getting the file Content Type and File Data Asynchronously
								if (GetFileContentsDataForStubbedFile(ref htCachedMetaData, ref managedData) == CommonUtils.ERR_GENERAL)
									return CommonUtils.ERR_GENERAL;
							}
								// This add sets author, editor and created time directly. The
								// modified time is set to now here and corrected later by
								// UpdateItemSystemProperties.
								spFile = destFolder.Files.Add(fileURL, managedData, spAuthorUser, spModifiedUser, dtTimeCreatedInUtc, System.DateTime.UtcNow);
						}
						catch (UnauthorizedAccessException)
						{
							spFile = null;
						}
					}

					if( null == spFile)//add as Admin, and change author and ignore failures.
					{
						//file already exists, so check it out first
						if (isOutOfPlaceRestore == true)
						{
							Microsoft.SharePoint.SPFile file = srcWeb.GetFile(fileURL);
							if (file.Exists)
							{
								if (file.CheckOutStatus
									== SPFile.SPCheckOutStatus.None)
								{
									file.CheckOut();
								}
							}
						}

						// This is the fallback when the user-preserving add was denied or skipped.
						// Authors are fixed afterwards through UpdateItemSystemProperties.
						spFile = destFolder.Files.Add(fileURL, managedData, true);
					}

					newSPFile = spFile;

					bool bIsMinorVersioningEnabled = false;
					if ((newSPFile.Item).ParentList.EnableVersioning)
					{
						bIsMinorVersioningEnabled = GetMinorVersioningStatus((newSPFile.Item).ParentList);

						bCheckInAfterRestore = true;
						// Versioning is switched off while metadata is written, so those writes do
						// not create extra versions. Every exit path below after this point must
						// switch it back on and restore the minor-versioning state.
						newSPFile.Item.ParentList.EnableVersioning = false;
						newSPFile.Item.ParentList.Update();
						versioningOffList = newSPFile.Item.ParentList;
						versioningOffMinor = bIsMinorVersioningEnabled;
					}

					//Write metadata for file.
					bool bIsVersionMDWritingRequired = false;
					SPListItem metadataEditorItem = newSPFile.Item;

					if (openRegistryKey("SharePointDM") != null)
					{
						if ((String)htCachedMetaData["DirectAccessBackup"] == "True")
							bIsVersionMDWritingRequired = true;
					}

					if ((String)htCachedMetaData["UseOmApi"] == "true")
						bIsVersionMDWritingRequired = true;

					if (bIsVersionMDWritingRequired)
					{
						if (addDocumentVersionMetaData(ref errExceptionMsg, htCachedMetaData, ref metadataEditorItem) < 0)
						{
							ManagedLogging.EvEventLogger.Instance.DebugLvl(1, ManagedLogging.EvEventLogger.Instance.GetMethodName(
								System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName,
								System.Reflection.MethodInfo.GetCurrentMethod().Name), string.Format("Error during version metdata: {0}", errExceptionMsg));
							try
							{
								if (bCheckInAfterRestore)
								{
									//destFolder is a Root Folder for Document Library
									destFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath,
													PDBStruct.URLFolderType.eSPFolder));
									// Libraries under "Lists/" need the prefix in the URL and are
									// looked up on the web instead of on the folder.
									if (docLib.RootFolder.Url.StartsWith("Lists/"))
									{
										fileURL = "Lists/" + destFolder.Url + "/" + sFilename;
										spFile = srcWeb.GetFile(fileURL);
									}
									else
									{
										fileURL = destFolder.Url + "/" + sFilename;
										spFile = destFolder.Files[fileURL];
									}
									spFile.Item.ParentList.EnableVersioning = true;
									if (bIsMinorVersioningEnabled)
									{
										SPList list = spFile.Item.ParentList;
										SetMinorVersioningStatus(ref list);
									}
									spFile.Item.ParentList.Update();
								}
							}
							catch {}
							return CommonUtils.ERR_GENERAL;
						}
					}

					// The RPC metadata write is used only when the OM API path did not already
					// write the version metadata.
					if (!bIsVersionMDWritingRequired)
					{
						if (false == fpPublish.SetDocsMetaInfo(strServerName, sCacheString))
						{
							try
							{
								if (bCheckInAfterRestore)
								{
									//destFolder is a Root Folder for Document Library
									destFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath,
										PDBStruct.URLFolderType.eSPFolder));
									if (docLib.RootFolder.Url.StartsWith("Lists/"))
									{
										fileURL = "Lists/" + destFolder.Url + "/" + sFilename;
										spFile = srcWeb.GetFile(fileURL);
									}
									else
									{
										fileURL = destFolder.Url + "/" + sFilename;
										spFile = destFolder.Files[fileURL];
									}
									spFile.Item.ParentList.EnableVersioning = true;
									if (bIsMinorVersioningEnabled)
									{
										SPList list = spFile.Item.ParentList;
										SetMinorVersioningStatus(ref list);
									}
									spFile.Item.ParentList.Update();
								}
							}
							//Most of the times this is not necessary, but does not hurt!
							catch {}

							return CommonUtils.ERR_GENERAL;
						}
					}
					if (bCheckInAfterRestore)
					{
						//destFolder is a Root Folder for Document Library
						destFolder = destFolder.ParentWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderpath,
							PDBStruct.URLFolderType.eSPFolder));
						if(docLib.RootFolder.Url.StartsWith("Lists/"))
						{
							fileURL = "Lists/" + destFolder.Url +  "/" + sFilename;
							spFile = srcWeb.GetFile(fileURL);
						}
						else
						{
							fileURL = destFolder.Url +  "/" + sFilename;
							spFile = destFolder.Files[fileURL];
						}

						spFile.Item.ParentList.EnableVersioning = true;
						if (bIsMinorVersioningEnabled)
						{
							SPList list = spFile.Item.ParentList;
							
							SetMinorVersioningStatus(ref list);
							spFile.Item.ParentList.Update();
							// With minor versioning the restored file is unpublished again, so it
							// stays a minor version after re-enabling.
							UnpublishDoc(ref spFile, strCheckInComment);
						}
						else
						{
							spFile.Item.ParentList.Update();
						}
					}
				
					//Restoring the file to be referring to the re-created file.
					newSPFile = spFile;
				}

				
				//Update modified and created time
				int modifiedById = spModifiedUser.ID;
				int createdById = spAuthorUser.ID;
				SPListItem item = newSPFile.Item;

				UpdateItemSystemProperties(ref item, modifiedById, createdById, dtTimeLastModifiedInUtc, dtTimeCreatedInUtc, ref errExceptionMsg);
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				if (null != versioningOffList)
				{
					try { RestoreVersioningState(versioningOffList, versioningOffMinor); }
					catch {}
				}
				return CommonUtils.ERR_GENERAL;
			}
			return 0;
		}

		public void InitializeDM(string sAppName, string sBaseDirectory, string sInstance, int iAppTYpe, long lJobId,
			int iDebugLevel, bool bSkipIfFileExists, string sUserName, string sPassword)
		{
			//Initialize the DM flag correctly in Initialize2
			//We cannot use m_bDMMode in this overload
			Initialize(bSkipIfFileExists, false, false, false,
				sAppName, sBaseDirectory, sInstance, iAppTYpe,
				lJobId, iDebugLevel, true, 52428800L,
				"", sUserName, sPassword);

			// DM mode is set after Initialize, which does not touch m_bDMMode.
			m_bDMMode = true;
			ManagedUtils.Utils.WrapSetEBSArchiveFlag(8);
		}

		public void Initialize(bool bSkipIfExist, bool bIsOutOfPlaceRestore, bool bCheckinAfterRestore, bool bAddDocWithFPRPC,
			string sAppName, string sBaseDirectory, string sInstance, int iAppType, long lJobId, int iDebugLevel,
			bool bRestoreViewToolbar, long nLargeFileSizeThresholdVal, string strStagingDir, string sUserName, string sPassword)
		{
			m_lJobID = lJobId;
			ManagedLogging.EvEventLogger.Instance.Initialize(sAppName, sInstance, lJobId);

			m_bSkipIfExist = bSkipIfExist;
			m_bIsRestoreOutOfPlace = bIsOutOfPlaceRestore;
			m_bAddDocWithFPRPC = bAddDocWithFPRPC;
			m_sAppName = sAppName;
			m_sBaseDirectory = sBaseDirectory;
			m_sInstance = sInstance;
			m_iAppTypeId = iAppType;
			m_lJobID = lJobId;
			m_iDebugLevel = iDebugLevel;
			System.Text.Encoding ASCII = System.Text.Encoding.ASCII;
			//Build the separator string placed between file name and version.
			byte[] bytes = {20};
			char[] chars = new char[ASCII.GetCharCount(bytes, 0, bytes.Length)];
			ASCII.GetChars(bytes, 0, bytes.Length, chars, 0);
			m_asciiSepFileNameVersionString = new string(chars);
			m_sOutOfPlaceRestoreWebCreated = "";
			m_bRestoreViewToolbar = bRestoreViewToolbar;
			m_nLargeFileSizeThresholdVal = nLargeFileSizeThresholdVal;
			m_strStagingDir = strStagingDir;
			m_sUserName = sUserName;
			m_sPassword = sPassword;
			
			// Read the flag from the registry. Will use for restore v1
			m_bIsEnableXmlModification = IsEnableXmlModification();

			m_bIsUseOMAPIForRestore = IsUseOMAPI();

			m_bIsEnableItemTitleCheck = IsEnableListItemTitleCheck();

		}

		public int RestoreFolder(ref string errExceptionMsg,string filepath, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrlIn, string sFolderPath, int folderType)
		{
			int err = 0;
			try
			{
				//Ignore StandardTemplateGallery Galeery
				if (true == m_bIsRestoreOutOfPlace)
				{
					string sSPGalleriesFolderName = GetFolderNameOrTitleFromPath(sFolderPath, PDBStruct.URLFolderType.eSPFolder);
					if (IsStandardTemplateGallery(sSPGalleriesFolderName)) return CommonUtils.ERR_SUCCESS;
				}

				if (null == sWebUrlIn)
				{
					return CommonUtils.ERR_SUCCESS;
				}
				
				// logic for making sure out of place restore works
				string sNewWebUrl;
				// After a web has been created for an out-of-place restore, every later folder is
				// put under that web.
				if (m_bIsRestoreOutOfPlace && m_sOutOfPlaceRestoreWebCreated != "")
					sNewWebUrl = m_sOutOfPlaceRestoreWebCreated;
				else
					sNewWebUrl = sWebUrlIn;

				//If no folderpath specified, assume a root level web
				if ((sFolderPath == null) || (sFolderPath.Length == 0))
				{
					// Root webs are cached by server, site and web. Only a successful RestoreWeb
					// result is cached, so a failed web is tried again on the next call.
					string webKey = sVirtualServerUrl + "|" + sSiteUrl + "|" + sNewWebUrl;
					
					if(!m_htCachedWebFolderPaths.ContainsKey(webKey)) 
					{
						err = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sSiteUrl, sNewWebUrl);
						if(CommonUtils.ERR_SUCCESS == err)
						{
							m_htCachedWebFolderPaths.Add(webKey, webKey);
						}
						return err;
					}
					return CommonUtils.ERR_SUCCESS;
				}


				//when we get here, the folder path defined by the source parameter, is really a subweb
				//we make sure that we create the site.
				string asOriginalFolderPath, sOrigWebPath;
				asOriginalFolderPath = sFolderPath;
				sOrigWebPath = "";
				// A path holding both '/' and '\' is read as "web path\folder path". The part
				// before the first '\' names the subweb, and its last segment is added to the web
				// URL.
				if (asOriginalFolderPath.IndexOf('/') != -1 && asOriginalFolderPath.IndexOf('\\') != -1)
				{
					//This is a Web....
					int nLastIndexMatch = asOriginalFolderPath.IndexOf("\\");
					try
					{
						sOrigWebPath = asOriginalFolderPath.Substring(0, nLastIndexMatch);				
						nLastIndexMatch  = nLastIndexMatch + 1;
						sFolderPath = asOriginalFolderPath.Substring(nLastIndexMatch);
					}
					catch (Exception )
					{
						errExceptionMsg = "Error parsing '" + sFolderPath + "'";
					}

					//Append the appropriate "/" to the restore backstore folder
					int nLastSlashIndex = sOrigWebPath.LastIndexOf('/');
					try
					{
						nLastSlashIndex = nLastSlashIndex + 1;
						sNewWebUrl = String.Format("{0}/{1}", sNewWebUrl, sOrigWebPath.Substring(nLastSlashIndex));
					}
					catch (Exception )
					{
						errExceptionMsg = "Error parsing '" + sOrigWebPath + "'";
					}
				} 

				if (m_bIsRestoreOutOfPlace)
				{
					//Need to return here for -- for SP2007 out-of-place restore, sites are not restored through restore Folders code.
					if (sWebUrlIn.IndexOf('\\') != -1)
					{
						// For out-of-place restore, web URLs containing '\' name sites that are
						// created elsewhere, so nothing more is done here.
						return CommonUtils.ERR_SUCCESS;
					}
				}

				//Identify the folder type (and whether it is really a folder)
				String strObjectType = GetObjectType(ref errExceptionMsg, filepath);
				if(null == strObjectType) 
				{
					return CommonUtils.ERR_GENERAL;
				}
				if (strObjectType == "List View") return CommonUtils.ERR_SUCCESS;

				SPSite spSite = null;
				SPWeb spWeb = null;
				//create the web only if the source and the destination web urls are different.
				if(sSiteUrl.ToLower() != sNewWebUrl.ToLower())
				{
					String webName = "";
					bool createWebReturnStatus = false;
					
					try
					{
						webName = GetWebNameFromUrl(ref errExceptionMsg, sNewWebUrl);
						if(null == webName)
						{
							spSite = new SPSite(sNewWebUrl);
							spWeb = spSite.OpenWeb();
							Guid sbsWebId = spWeb.ID;
							createWebReturnStatus = true;
						}
						else
						{
							spSite = new SPSite(sNewWebUrl);
							spWeb = spSite.OpenWeb();
							if(spWeb.Url.ToLower() != sNewWebUrl.ToLower())
							{
								spWeb = spSite.AllWebs[webName];
								Guid sbsWebId = spWeb.ID;
							}
							createWebReturnStatus = true;
						}
					}
					catch (Exception)
					{
						createWebReturnStatus = false;
					}

					//Check to see whether the web object is an area in SP2003, if yes, then fetch the right url.
					if(false == createWebReturnStatus)
					{
						String sWebUrlTemp2 = "";
						if(IsWebAnArea(ref sNewWebUrl, ref sWebUrlTemp2))
						{
							// When an area is detected, the objects opened above are closed before
							// the area's own site is opened.
							if (null != spWeb) spWeb.Close();
							if (null != spSite) spSite.Close();
							spSite = new SPSite(sNewWebUrl);
							spWeb = spSite.AllWebs[sWebUrlTemp2];
							createWebReturnStatus = true;
						}
					}

					if(false == createWebReturnStatus)//Creating the web itself is failing
					{
						// Return code 1001 means the destination web could not be opened. Only Web
						// and Area objects get a RestoreWeb attempt, and that result replaces
						// 1001.
						err = 1001;
						//Certain types of objects are cannot be created except through the RestoreWeb.
						if(strObjectType == "Web" || strObjectType == "Area")
						{
							//these web names should be concatenation of parentweb and the current url
							string newWebUrl = String.Format("{0}/{1}", sNewWebUrl, GetWebNameFromUrl(ref errExceptionMsg, sFolderPath));
							err = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sNewWebUrl, newWebUrl);
						}
						if (null != spWeb) spWeb.Close();
						if (null != spSite) spSite.Close();
						return err;
					}

				}
				else
				{
					try
					{
						spSite = new SPSite(sNewWebUrl);
						spWeb = spSite.OpenWeb();
						//arrived at the destination..
						Guid sbsWebId = spWeb.ID;
					}
					catch (Exception)
					{
						err = 1001;
						return err;
					}
				}

				//If we reach this point, it means that the web specified is open and valid.
				String strTransformedFolderPath = sFolderPath.Replace('\\', '/');
				String strFolderKey = sNewWebUrl + "|" + strTransformedFolderPath;
				err = checkAndCreateFolder(ref errExceptionMsg, spWeb, strTransformedFolderPath, filepath);
				if(err < 0) 
				{
					spWeb.Close();
					spSite.Close();

					return CommonUtils.ERR_GENERAL;
				}

				// When checkAndCreateFolder returns 2, the path is a web rather than a folder, so
				// it is restored as a web and cached.
				if (2 == err)
				{
					spWeb.Close();
					spSite.Close();

					err = RestoreWeb(ref errExceptionMsg, filepath, sVirtualServerUrl, sNewWebUrl, sFolderPath);
					if(!m_htCachedFolderPaths.ContainsKey(strFolderKey)) 
					{
						m_htCachedFolderPaths.Add(strFolderKey, strFolderKey);
					}
					return err;
				}

				// On 1000 the objects are closed here and then closed a second time below.
				if (1000 == err)
				{
					spWeb.Close();
					spSite.Close();
				}

				//This optimization is to only CACHE folders that exist -- which have been restored.
				if(!m_htCachedFolderPaths.ContainsKey(strFolderKey)) 
				{
					m_htCachedFolderPaths.Add(strFolderKey, strFolderKey);
				}
		
				spWeb.Close();
				spSite.Close();
			}
			catch (Exception e)
			{
				string message;
				message = String.Format("Error creating folder {0} in Web {1}\n\n", sFolderPath, sWebUrlIn);
				errExceptionMsg = message + e.Message;
				return CommonUtils.ERR_GENERAL;
			}

			return CommonUtils.ERR_SUCCESS;
		}


		
		protected virtual bool IsWebAnArea(ref string sWebUrl, ref string sRelativeURL)
		{
			//Get the web for this ID
			AreaData objArea = CVArea.Instance.GetAreaData(sWebUrl);
			if(null != objArea) 
			{
				sWebUrl = CVArea.Instance.GetAbsoluteAreaUrl(objArea.AreaID);
				sRelativeURL = objArea.WebUrl;
				return true;
			}
			else
				return false;
		}

		protected int RestoreToLocalFolder(ref string errExceptionMsg, ref string rstrRestoreFolder, ref string rstrFileName, ref System.IO.Stream inStream, long nFileSize)
		{
			try
			{
				byte[] buffer = new byte[51200];

				//Restore the file!
				long nLeft = nFileSize;
				String sRestoreFileName = rstrRestoreFolder + "\\" + rstrFileName;

				//Create the local file
				System.IO.Stream outStream = new System.IO.FileStream(sRestoreFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);

				//Copy the file to the local folder in buffer sized chunks
				while(nLeft > 0)
				{	
					// Reads are capped at the buffer size of 51200 bytes. The amount left is
					// reduced by the number of bytes actually read. If the stream ends early, Read
					// returns 0 and the loop does not end.
					int nBytes = inStream.Read(buffer,0, (int)Math.Min(51200L, nLeft));

					nLeft -= nBytes;

					outStream.Write(buffer, 0, nBytes);
				}

				outStream.Flush();
				outStream.Close();
			}
			catch (Exception e)
			{
				string message;

				message = String.Format("Error restoring file {0} to local folder {1}\n\n", rstrFileName, rstrRestoreFolder);
				errExceptionMsg = message + e.Message;
				return CommonUtils.ERR_GENERAL;
			}
			return CommonUtils.ERR_SUCCESS;
		}

		public int RestoreFile(ref string errExceptionMsg, string filepath, string sVirtualServerUrl, string sSiteUrl,
			string sWebUrlIn, string sFolderPath, string sFilename)
		{
			//Call the extended RestoreFile function
			SPFile removed = null;
			return RestoreFile(ref errExceptionMsg, filepath, sVirtualServerUrl, sSiteUrl,
				sWebUrlIn, sFolderPath, sFilename, ref removed);
		}

		/// <summary>
		/// Creates every missing folder below the top level folder of the path.
		/// The list holding the folders must be of the same type as the source list.
		/// </summary>
		private int CreateParentFolders(ref string errExceptionMsg, ref System.Collections.Hashtable htCachedMetaData, ref SPWeb srcWeb, string sFolderPath)
		{
			string[] folderNames = sFolderPath.Split(new char[] { '/' });
			// Split always returns at least one element, so the -1 branch is never taken. An empty
			// path gives [""].
			if (folderNames.Length < 1)
				return -1;

			string sCurrentPath = folderNames[0];
			// Return code 1000 means the top-level folder, which is the list, does not exist. No
			// folders are created in that case.
			if (!doesFolderExist(ref errExceptionMsg, srcWeb, sCurrentPath, 2))
				return 1000;

			SPList parentList = null;
			try
			{
				try
				{
					parentList = srcWeb.Lists[GetFolderNameOrTitleFromPath(sCurrentPath, PDBStruct.URLFolderType.eSPFolderTitle)];
				}
				catch
				{
					parentList = srcWeb.Lists[GetFolderNameOrTitleFromPath(sCurrentPath, PDBStruct.URLFolderType.eSPFolder)];
				}

				// The list type check only runs when the list lookup succeeds. Lookup errors are
				// swallowed and the folders are still created.
				if (!AreSrcAndDstListsOfSameType((string)htCachedMetaData["ParentListType"], parentList.BaseTemplate.ToString(), parentList.BaseType.ToString()))
				{
					errExceptionMsg = string.Format("Cannot restore item from List type '{0}' to '{1}'.", (string)htCachedMetaData["ParentListType"], parentList.BaseTemplate.ToString());
					return -1;
				}
			}
			catch (Exception) { }

			for (int curFolder = 1; curFolder < folderNames.Length; curFolder++)
			{
				string sSubFolderPath = sCurrentPath + "/" + folderNames[curFolder];
				if (!doesFolderExist(ref errExceptionMsg, srcWeb, sSubFolderPath, 2))
				{
					// Folders are created one level at a time, each under its parent path, so the
					// order of creation matters.
					if (createFolder(ref errExceptionMsg, srcWeb, sCurrentPath, folderNames[curFolder]) < 0)
						return -1;
				}
				sCurrentPath = sCurrentPath + "/" + folderNames[curFolder];
			}
			return 0;
		}

		/// <summary>
		/// Reads the restored file: a 4 byte length, the XML metadata in Unicode and then the file data.
		/// Large files are written to the staging folder instead of being loaded.
		/// </summary>
		private int ParseXMLFile(ref string errExceptionMsg, ref System.Collections.Hashtable htCachedMetaData, ref byte[] fileData, string filepath, ref string sXMLString, ref string rsFileName)
		{
			int err = 0;
			m_bDDBackup = false;
			System.IO.Stream inStream = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

			byte[] lengthBytes = new byte[4];
			inStream.Read(lengthBytes, 0, 4);
			// The header is a 4-byte length in host (little-endian) order that counts the bytes of
			// the UTF-16 XML, not its characters.
			uint nXmlLength = BitConverter.ToUInt32(lengthBytes, 0);
			byte[] xmlBytes = new byte[nXmlLength];
			inStream.Read(xmlBytes, 0, (int)nXmlLength);

			System.Text.Encoding unicode = System.Text.Encoding.Unicode;
			sXMLString = unicode.GetString(xmlBytes, 0, xmlBytes.Length);
			htCachedMetaData = new System.Collections.Hashtable();
			int parseResult = GetXmlData(ref errExceptionMsg, sXMLString, ref htCachedMetaData);

			string message;
			if (parseResult < 0)
			{
				message = string.Format("Failed to Parse XML file {0} \n\n", filepath);
				errExceptionMsg = message + errExceptionMsg;
			}

			if (htCachedMetaData.ContainsKey("spdirectdip"))
			{
				m_bDDBackup = true;
			}

			// The file data length is everything after the header and the XML. Example: a
			// 10000-byte file with 996 bytes of XML holds 10000 − 4 − 996 = 9000 bytes of file
			// data.
			long nFileSize = inStream.Length - 4L - xmlBytes.Length;
			Console.WriteLine("File Size = " + nFileSize);

			// Large files are staged only outside DM mode and only when the item type is not 4. In
			// that case fileData stays unset.
			if (!m_bDMMode && GetItemType(ref errExceptionMsg, ref htCachedMetaData) != 4 && nFileSize >= m_nLargeFileSizeThresholdVal)
			{
				err = RestoreToLocalFolder(ref errExceptionMsg, ref m_strStagingDir, ref rsFileName, ref inStream, nFileSize);
				if (0 == err)
				{
					message = string.Format("Restored a LARGE file:\"{0}\" to local folder:\"{1}\". This file will have to be uploaded to sharepoint server manually.", rsFileName, m_strStagingDir);
					ManagedLogging.EvEventLogger.Instance.DebugLvl(0, "", message);
					errExceptionMsg = message;
					if (!m_bDDBackup)
						err = 1002;
				}
				else
				{
					inStream.Close();
					return -1;
				}
			}
			else
			{
				fileData = new byte[nFileSize];
				inStream.Read(fileData, 0, (int)nFileSize);
			}

			lengthBytes = null;
			xmlBytes = null;
			inStream.Close();

			// A parse failure takes precedence over the staging result.
			if (0 != parseResult)
			{
				return parseResult;
			}
			else
			{
				return err;
			}
		}
	}
}
