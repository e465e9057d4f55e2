/*
 * Restores backed-up SharePoint content from files on disk: web meta-data documents with their web
 * parts, area listings and items in non-library lists, plus helpers that classify item types and
 * split web URLs. Each backup file read here starts with a 4-byte length, then that many bytes of
 * UTF-16 XML that GetXmlData loads into a Hashtable, then the payload. RestoreWebMetaDataFile adds
 * the payload as a file and hands it to SetWebParts, which rebuilds parts from the indexed
 * "WebPart_n_DATA" keys. RestoreOtherListItem keeps instance state (m_bOtherListExists,
 * m_otherList, m_htCachedFolderPaths), so the target list is created and opened on the first item
 * and reused for later ones. Methods return 0 on success and a negative code with text in
 * errExceptionMsg on failure.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Web.Services;
using System.Collections.Generic;
using FPSEHandler;
using ManagedLogging;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
	public partial class SPRestore : SPDocInterface.ISPRestore
	{
		/// <summary>
		/// Sets webparts in the file or web specified in the web meta data
		/// </summary>
		/// <param name="errExceptionMsg">exception</param>
		/// <param name="spFile">file on which web parts has to be shown</param>
		/// <param name="htCachedMetaData">metadata containing web part informationl/</param>
		/// <param name="isWebMetaDataFile">true is web meta data file, false if webpart files</param>
		/// <returns>0 on success, -1 on failure</returns>
		private int SetWebParts(ref string errExceptionMsg, ref SPFile spFile, ref Hashtable htCachedMetaData, bool isWebMetaDataFile)
		{
			int retval = 0;
			int webpartsWithErrors = 0;
			SPWeb spWeb;
			spWeb = spFile.ParentFolder.ParentWeb;
			// A missing "TotalWebParts" key converts from a null string to 0, so the loop adds
			// nothing and the method returns 0.
			int nTotalWebParts = Convert.ToInt32((string)htCachedMetaData["TotalWebParts"]);
			string webServiceURL = spWeb.Url + "/_vti_bin/webpartpages.asmx";
			// This service object is bound to spWeb and is used only on the web meta-data path;
			// the other path edits the file's own web part collection.
			Microsoft.SharePoint.SoapServer.WebPartPagesWebService pages = new Microsoft.SharePoint.SoapServer.WebPartPagesWebService(spWeb);

			// Indexes run from 0 to TotalWebParts - 1. For example, "3" reads WebPart_0_DATA,
			// WebPart_1_DATA and WebPart_2_DATA, and any index whose key is missing is skipped
			// without counting as an error.
			for (int webPartIndex = 0; webPartIndex < nTotalWebParts; webPartIndex++)
			{
				string webPartMetaDataKey = String.Format("WebPart_{0}_DATA", webPartIndex);
				string sWebPartMetaData = (string)htCachedMetaData[webPartMetaDataKey];
				if (sWebPartMetaData != null)
				{
					if (isWebMetaDataFile)
					{

						// The page address assumes the file sits at the web root, which matches
						// the itemUrl that RestoreWebMetaDataFile uses when it adds the file.
						string sWebUrl = spWeb.Url + "/" + spFile.Name;

						try
						{
							pages.AddWebPart(sWebUrl, sWebPartMetaData, Storage.Shared);
						}
						catch (Microsoft.SharePoint.SoapServer.SoapServerException ex)
						{
							webpartsWithErrors++;
							// Plain assignment replaces earlier text, so only the last SOAP
							// failure's detail is kept, while webpartsWithErrors still counts
							// every failure.
							errExceptionMsg = "The List has a different GUID than that was at the backup time, ignore the below error\n\n" + ex.Detail.InnerText;
							continue;
						}
					}
					else
					{
						SPWebPartCollection webParts = spFile.GetWebPartCollection(Storage.Shared);
						try
						{
							// When the returned flag is true, the part is added first, then
							// fetched by its new Guid, moved into the TitleBar zone, marked as
							// included and saved by its storage key.
							bool fWithTitleBar = RemoveXMLNodeWithValue(ref sWebPartMetaData, "ZoneID", "TitleBar");
							Guid guidNewWebPart = webParts.Add(sWebPartMetaData);

							if (fWithTitleBar)
							{
								WebPart webPart = webParts[guidNewWebPart];
								webPart.ZoneID = "TitleBar";
								webPart.IsIncluded = true;
								webParts.SaveChanges(webPart.StorageKey);
							}
						}
						catch (Exception e)
						{
							webpartsWithErrors++;
							// On this path each failure's full exception text is appended, so the
							// message collects all the failures.
							errExceptionMsg += "\n\n" + e.ToString();
							continue;
						}
					}

				}
			}
			// One failed part makes the whole call return -1, even though the parts that succeeded
			// stay on the page.
			if (webpartsWithErrors > 0)
			{
				string errmsg = String.Format("Error setting '{0}' WebPart(s) in file '{1}'.",
								webpartsWithErrors,
								spFile.Url);

				// The count and file URL summary goes in front of the collected detail.
				errExceptionMsg = errmsg + errExceptionMsg;
				return -1;
			}

			return retval;
		}

		/// <summary>
		/// Restores one web meta-data backup as a file at the root of srcWeb and then re-adds its
		/// web parts. Returns 0 on success or when the file exists and m_bSkipIfExist is set, 1
		/// when an offline backup has an empty payload, and -1 on any failure. htCachedMetaData is
		/// replaced through ref and is empty again when the method succeeds.
		/// </summary>
		private int RestoreWebMetaDataFile(
			ref string errExceptionMsg,
			ref Hashtable htCachedMetaData, 
			SPWeb srcWeb, 
			string filepath,
			string sSiteUrl, string sWebUrl,
			string sListName, string sItemName)
		{
			string itemUrl;
			uint version;
			SPFileCollection files;
			System.IO.Stream stmFile;
			byte[] objType, objTypeBuffer;
			System.Text.Encoding encoding;
			string sObjType;
			long length;
			byte[] fileDataBuffer;
	
			try
			{
				itemUrl = srcWeb.Url + '/' + sItemName;
				files = srcWeb.Files;
				
				#region 3 versions check
				//check if item already exists
				try
				{
					// An exception from the lookup is swallowed and the restore goes on. An
					// existing file with the skip flag off goes on to be overwritten.
					if (files[itemUrl].Exists)
					{
						//if item exists and skip if exists flag is true, return 0
						if (m_bSkipIfExist)
						{
							return 0;
						}
					}
				}
				catch (Exception)
				{
				}
				#endregion
				stmFile = new FileStream(filepath, FileMode.Open, FileAccess.Read);

				// Seek pass meta-data.
				objType = new byte[4];
				stmFile.Read(objType, 0, 4);
				// The value read here is the header's byte length. For example, a prefix of 528
				// means the next 528 bytes decode as 264 UTF-16 characters of XML.
				version = System.BitConverter.ToUInt32(objType, 0);
				objTypeBuffer = new Byte[version];
				stmFile.Read(objTypeBuffer, 0, (int)version);
				encoding = System.Text.Encoding.Unicode;
				sObjType = encoding.GetString(objTypeBuffer, 0, objTypeBuffer.Length);

				// A fresh table replaces whatever the caller passed in, so the caller sees this
				// file's keys afterwards.
				htCachedMetaData = new Hashtable();
				if (GetXmlData(ref errExceptionMsg, sObjType, ref htCachedMetaData) < 0)
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("GetXmlData(): Error restoring web meta-data file '{0}' to  Web '{1}'.\n\n",
						sItemName,
						sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}

				string sParentListType = (string)htCachedMetaData["ParentListType"];
				// The two checks below reject any backup that is not a web meta-data document,
				// naming the wrong value in the message.
				if (sParentListType != "WebMetaDataFolder")
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("Error restoring web meta-data file '{0}' to  Web '{1}'. Parent list type is '{2}'",
						sItemName,
						sWebUrl,
						sParentListType);
					errExceptionMsg = errmsg;
					return -1;
				}

				string sFileType = (string)htCachedMetaData["FileType"];
				if (sFileType != "WebMetaDataDocument")
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("Error restoring web meta-data file '{0}' to  Web '{1}'. File type is '{2}'",
						sItemName,
						sWebUrl,
						sFileType);
					errExceptionMsg = errmsg;
					return -1;
				}

				// The payload is everything after the prefix and header. For example, a
				// 10,000-byte file with a 528-byte header leaves 9,468 bytes of file data.
				length = stmFile.Length - 4 - objTypeBuffer.Length;
				Console.WriteLine("File Size = " + length);
				fileDataBuffer = new Byte[length];
				stmFile.Read(fileDataBuffer, 0, (int)length);

				stmFile.Close();

				string author = "";
				string modifiedBy = "";
				string timeLastModified = "";
				string timecreated = "";
				string fileName = "";

				DateTime dtTimeCreated = DateTime.Now;
				DateTime dtTimeLastModified = DateTime.Now;

				try
				{
					// Returns 1, not 0, when an offline backup holds no bytes, so the caller can
					// tell a skip from a real restore. A failure in this check is swallowed.
					if (fileDataBuffer.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true")
					{
						string msgInfo = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";
						EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), msgInfo);
						return 1;
					}
				}
				catch (Exception exp)
				{
					string errMsg = exp.ToString();
				}

				// The "NOT_AVAILABLE" marker becomes null, which keeps the current user as author.
				// Other values are stored HTML-encoded and are decoded here.
				author = (string)htCachedMetaData["Author"];
				if (author == "NOT_AVAILABLE")
				{
					author = null;
				}
				else
				{
					author = SPEncode.HtmlDecode(author);
				}
				
				modifiedBy = (string)htCachedMetaData["ModifiedBy"];
				if (modifiedBy == "NOT_AVAILABLE")
				{
					modifiedBy = null;
				}
				else
				{
					modifiedBy = SPEncode.HtmlDecode(modifiedBy);
				}

				// Timestamps that are absent stay at DateTime.Now, as set above.
				timecreated = (string)htCachedMetaData["TimeCreated"];
				if (timecreated != null)
				{
					dtTimeCreated = GetDateTime(timecreated, true);
				}
				
				timeLastModified = (string)htCachedMetaData["TimeLastModified"];
				if (timeLastModified != null)
				{
					dtTimeLastModified = GetDateTime(timeLastModified, true);
				}
			
				fileName = (string)htCachedMetaData["Name"];

				// Both users default to the account running the restore, and stay that way when a
				// lookup below fails.
				SPUser auth = srcWeb.CurrentUser;
				SPUser modified = srcWeb.CurrentUser;

				if (author != null)
				{
					try
					{
						// If the user is not on the web, the login is resolved to a name and
						// email, added to the Contributor role and looked up again. Any failure
						// there is swallowed.
						auth = srcWeb.AllUsers[author];
					}
					catch
					{
						try
						{
							string LoginName, Email;
							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, author, out LoginName, out Email);
							srcWeb.Roles["Contributor"].AddUser(author, Email, LoginName, "");
							auth = srcWeb.AllUsers[author];
						}
						catch (Exception e961)
						{
						}
					}
				}
				if (modifiedBy != null)
				{
					try
					{
						modified = srcWeb.AllUsers[modifiedBy];
					}
					catch
					{

						try
						{
							string LoginName, Email;
							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, modifiedBy, out LoginName, out Email);
							srcWeb.Roles["Contributor"].AddUser(modifiedBy, Email, LoginName, "");
							modified = srcWeb.AllUsers[modifiedBy];
						}
						catch (Exception e962)
						{

						}
					}
				}
				SPFile spFile;
				try
				{
					// The first attempt keeps authorship and timestamps. Any failure falls back to
					// a plain add with overwrite on, which does not carry them.
					spFile = files.Add(itemUrl, fileDataBuffer, auth, modified, dtTimeCreated, dtTimeLastModified);
				}
				catch (Exception e81)
				{
					spFile = files.Add(itemUrl, fileDataBuffer, true);
				}
				// Set Web Parts

				int res = SetWebParts(ref errExceptionMsg, ref spFile, ref htCachedMetaData, true);
				// Cleared before the result is checked, so a web part failure returns -1 with the
				// file already added and the table empty.
				htCachedMetaData.Clear();

				objType = null;
				objTypeBuffer = null;
				fileDataBuffer = null;

				if (res < 0)
				{
					return -1;
				}
			}
			catch (Exception ecmo)
			{
				string errmsg = String.Format("Error restoring web meta-data file '{0}' to Web '{1}'. \n\n",
				sItemName,
				sWebUrl);
				// Any exception in the steps above ends here with the full exception text after
				// the summary.
				errExceptionMsg = errmsg + ecmo.ToString();				
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Restores one area listing into the area that srcWeb stands for. Returns 0 on success or
		/// when the listing already exists in this area, -2 when the file is not from an area
		/// listing folder, and -1 on failure.
		/// </summary>
		private int RestoreAreaListing(
		ref string errExceptionMsg,
		ref Hashtable htCachedMetaData,
		SPWeb srcWeb,
		string filepath,
		string sSiteUrl,
		string sWebUrl)
		{
			System.IO.Stream stmFile;
			byte[] objType, objTypeBuffer;
			System.Text.Encoding encoding;
			string sObjType;
			uint version;
			try
			{
				stmFile = new FileStream(filepath, FileMode.Open, FileAccess.Read);

				// Seek pass meta-data.
				objType = new byte[4];
				stmFile.Read(objType, 0, 4);
				version = System.BitConverter.ToUInt32(objType, 0);

				objTypeBuffer = new Byte[version];
				stmFile.Read(objTypeBuffer, 0, (int)version);

				encoding = System.Text.Encoding.Unicode;
				sObjType = encoding.GetString(objTypeBuffer, 0, objTypeBuffer.Length);

				htCachedMetaData = new Hashtable();
				if (GetXmlData(ref errExceptionMsg, sObjType, ref htCachedMetaData) < 0)
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("GetXmlData(): Error restoring Area Listing MetaData file to  Area '{0}'.\n\n",
						sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}

				// This check reads the "ParentType" key, unlike the web meta-data check, which
				// reads "ParentListType".
				string sParentListType = (string)htCachedMetaData["ParentType"];
				if (sParentListType != "AreaListingFolder")
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					// -2 tells the caller the file is skipped, not failed, so errExceptionMsg is
					// left untouched.
					return -2;//no need to restore
				}

				string sFileType = (string)htCachedMetaData["FileType"];
				if (sFileType != "AreaListing")
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("Error restoring Area Listing file to  Area '{0}'. File type is '{1}'",
						sWebUrl,
						sFileType);
					errExceptionMsg = errmsg;
					return -1;
				}

				long length = stmFile.Length - 4 - objTypeBuffer.Length;
				Console.WriteLine("File Size = " + length);
				byte[] dataBuffer = new Byte[length];
				stmFile.Read(dataBuffer, 0, (int)length);

				// The payload carries its own 4-byte prefix, which is skipped. The rest decodes as
				// UTF-16 XML and is loaded into the same table that already holds the header keys.
				sObjType = encoding.GetString(dataBuffer, 4, dataBuffer.Length - 4);

				stmFile.Close();

				if (GetXmlData(ref errExceptionMsg, sObjType, ref htCachedMetaData) < 0)
				{
					objType = null;
					objTypeBuffer = null;
					stmFile.Close();
					string errmsg = String.Format("GetXmlData(): Error restoring Area Listing Data file to  Area '{0}'.\n\n",
						sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}

				AreaListingData areaData = new AreaListingData();

				// The backed-up ID is used only to test for an existing listing. A restored
				// listing gets the new ID that CreateAreaListing returns.
				string text = (string)htCachedMetaData["ListingID"];
				if (text != null)
				{
					areaData.ListingID = new System.Guid(text);
				}


				AreaListingData data2 = CVArea.Instance.GetAreaListingData(areaData.ListingID);
				if (data2 != null)
				{
					// A listing with this ID that sits in a different area does not stop the
					// restore, so a new copy is created here.
					if (data2.AreaID == srcWeb.ID)
					{
						// Listing already exists in this Area.
						return 0;
					}
				}

				text = (string)htCachedMetaData["Title"];
				if (text != null)
				{
					areaData.Title = text;
				}
				text = (string)htCachedMetaData["Description"];
				if (text != null)
				{
					areaData.Description = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["Type"];
				if (text != null)
				{
					// Parsing ignores case. A name with no matching enum value throws and ends in
					// the outer catch with -1.
					areaData.Type = (ListingType)Enum.Parse(typeof(ListingType), text, true);
				}
				text = (string)htCachedMetaData["Url"];
				if (text != null)
				{
					areaData.url = SPEncode.HtmlDecode(text);
				}

				Guid listingID;
				// The listing is created from the core fields first; the remaining fields can only
				// be written afterwards through SetAreaListingData on the new ID.
				if (!CVArea.Instance.CreateAreaListing(sSiteUrl, areaData.Title, new Guid(srcWeb.ID.ToString()), areaData.Description, areaData.Type, areaData.url, out listingID))
				{
					string errmsg = String.Format("Failed to Create Area Listing '{0}'.\n\n", areaData.Title);
					errExceptionMsg = errmsg + CVArea.Instance.LastError;
					return -1;
				}

				// The freshly read data replaces areaData, so the fields below are laid over the
				// stored listing rather than over the backup copy.
				areaData = CVArea.Instance.GetAreaListingData(listingID);

				text = (string)htCachedMetaData["AppearanceDate"];
				if (text != null)
				{
					areaData.AppearanceDate = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["Bool1"];
				if (text != null)
				{
					areaData.Bool1 = Convert.ToBoolean(text);
				}
				text = (string)htCachedMetaData["Bool2"];
				if (text != null)
				{
					areaData.Bool2 = Convert.ToBoolean(text);
				}
				text = (string)htCachedMetaData["Bool3"];
				if (text != null)
				{
					areaData.Bool3 = Convert.ToBoolean(text);
				}
				// CreationDate is written again from "TimeCreated" further down, so that key wins
				// when both are present.
				text = (string)htCachedMetaData["CreationDate"];
				if (text != null)
				{
					areaData.CreationDate = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["Datetime1"];
				if (text != null)
				{
					areaData.Datetime1 = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["ExpirationDate"];
				if (text != null)
				{
					areaData.ExpirationDate = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["Int1"];
				if (text != null)
				{
					areaData.Int1 = Convert.ToInt32(text);
				}
				text = (string)htCachedMetaData["Int2"];
				if (text != null)
				{
					areaData.Int2 = Convert.ToInt32(text);
				}
				text = (string)htCachedMetaData["Int3"];
				if (text != null)
				{
					areaData.Int3 = Convert.ToInt32(text);
				}
				text = (string)htCachedMetaData["LargeIconUrl"];
				if (text != null)
				{
					areaData.LargeIconUrl = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["NText1"];
				if (text != null)
				{
					areaData.NText1 = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["NVarChar1"];
				if (text != null)
				{
					areaData.NVarChar1 = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["NVarChar2"];
				if (text != null)
				{
					areaData.NVarChar2 = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["NVarChar3"];
				if (text != null)
				{
					areaData.NVarChar3 = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["NVarChar4"];
				if (text != null)
				{
					areaData.NVarChar4 = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["Order"];
				if (text != null)
				{
					areaData.Order = Convert.ToInt32(text);
				}
				text = (string)htCachedMetaData["PersonEmail"];
				if (text != null)
				{
					areaData.PersonEmail = text;
				}
				text = (string)htCachedMetaData["PersonGuid"];
				if (text != null)
				{
					areaData.PersonGuid = new System.Guid(text);
				}

				text = (string)htCachedMetaData["PersonPreferredName"];
				if (text != null)
				{
					areaData.PersonPreferredName = text;
				}
				text = (string)htCachedMetaData["SmallIconUrl"];
				if (text != null)
				{
					areaData.SmallIconUrl = SPEncode.HtmlDecode(text);
				}
				text = (string)htCachedMetaData["TimeLastModified"];
				if (text != null)
				{
					areaData.LastModified = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["TimeCreated"];
				if (text != null)
				{
					areaData.CreationDate = GetDateTime(text, true);
				}
				text = (string)htCachedMetaData["Status"];
				if (text != null)
				{
					areaData.Status = (ListingStatus)Enum.Parse(typeof(ListingStatus), text, true);
				}

				// One call saves all the overlaid fields. On failure the listing is left in place
				// as created and the method returns -1.
				if (!CVArea.Instance.SetAreaListingData(listingID, areaData))
				{
					string errmsg = String.Format("Failed to Set Data for Area Listing '{0}'.\n\n", areaData.Title);
					errExceptionMsg = errmsg + CVArea.Instance.LastError;
					return -1;
				}
			}
			catch (Exception ecmo)
			{
				string errmsg = String.Format("Error restoring Area Listing to Area '{0}'. \n\n",
					sWebUrl);
				errExceptionMsg = errmsg + ecmo.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Maps the backed-up parent list type to a metaTypes code. The named libraries map to
		/// document, picture, form or knowledge base codes. "1010" maps to a generic list item only
		/// when BaseType is "GenericList", and to a document otherwise. Any other or missing type
		/// maps to a generic list item, and errExceptionMsg is never set.
		/// </summary>
		private int GetItemType(ref string errExceptionMsg, ref Hashtable htCachedMetaData)
		{
			string temp;
			string type = (string)htCachedMetaData["ParentListType"];
			switch (type)
			{
				case "Document Library":
				case "Wiki Page Library":
				case "Data Connection Library":
				case "Slide Library":
				case "Report Library":
				case "Pages Library":
				case "HomePageLibrary":
				case "NoCodeWorkflows":
				case "Translation Management Library":
					return (int)SPBACKMTA.metaTypes.TYPE_DOC_LIB_DOCUMENT;

				case "Picture Library":
					return (int)SPBACKMTA.metaTypes.TYPE_PIC_LIB_DOCUMENT;

				case "XmlForm Library":
					return (int)SPBACKMTA.metaTypes.TYPE_XSN_LIB_DOCUMENT;

				case "KnowledgeBase":
					return (int)SPBACKMTA.metaTypes.TYPE_KB_LIB_ITEM;

				case "1010":
					temp = (string)htCachedMetaData["BaseType"];
					if (temp == "GenericList")
						return (int)SPBACKMTA.metaTypes.TYPE_GENERIC_LIST_ITEM;
					else
						return (int)SPBACKMTA.metaTypes.TYPE_DOC_LIB_DOCUMENT;

				default:
					return (int)SPBACKMTA.metaTypes.TYPE_GENERIC_LIST_ITEM;
			}
		}
		/// <summary>
		/// Restores one item into a list that is not a document, picture or form library. Returns 0
		/// or 1 on success, ERROR_WARN_DIR_INFO passed up from the non-gallery path, and -1
		/// otherwise.
		/// </summary>
		protected virtual int RestoreOtherListItem(ref string errExceptionMsg,
					 ref Hashtable htCachedMetaData,
					 ref byte[] fileData,
					 SPWeb srcWeb,
					 string filepath,
					 string sSiteUrl, string sWebUrl,
					 string sListName, string sItemName, XMLUtil.XMLHelper xmlPrivileges)
		{
			bool bSetPrivileges = true;
			int retval = 0;
			string key = sWebUrl + "|" + sListName;
			
			string ParentListType = (string)htCachedMetaData["ParentListType"];
			string sListFullName = "";
			// IndexOf finds the first slash, so "Lists/Tasks" gives "Tasks". A name with no slash,
			// or one that starts with a slash, leaves sListFullName empty.
			int lastSlash = sListName.IndexOf('/');
			if (lastSlash> 0)
			{
				sListFullName=sListName.Substring( lastSlash+1);
			}

			switch (ParentListType)
			{
			case "Document Library":
			case "Picture Library":
			case "XmlForm Library":
			case "WebMetaDataFolder":
				bSetPrivileges = false;
				break;
			}

			if (!bSetPrivileges)
			{
				// The library and web meta-data types listed above return -1 here without a
				// message.
				return -1;
			}

			string parentType = (string)htCachedMetaData["FileType"];
			// If the parent type is not Item return error
			if (parentType != "Item")
			{
				// A non-Item entry whose name has no colon returns -1 silently. A name with a
				// colon gets an error message first.
				if( sItemName.IndexOf(":") == -1 )
					return -1;

				errExceptionMsg = string.Format("Error: Cannot restore '{0}' '{1}' to  '{2}'. Target not an acceptable list type.",
								parentType,
								sItemName,
								sListName);
				return -1;
			}

			// On the first item only, the list template is checked and the list is created. The
			// key goes into m_htCachedFolderPaths once, however often this runs.
			if (!m_bOtherListExists)
			{
				if (getListTemplateType(ref errExceptionMsg, ParentListType) < 0)
				{
					return -1;
				}

				if (createList(ref errExceptionMsg, srcWeb, sListName, null, (int)METADATA_TYPE.OTHER) < 0)
				{
					return -1;
				}

				if (!m_htCachedFolderPaths.ContainsKey(key))
				{
					m_htCachedFolderPaths.Add(key, key);
				}
			}

			if (!m_bOtherListExists)
			{
				try
				{
					SPListCollection lc = srcWeb.Lists;
					lc.IncludeRootFolder = true;
					// The list is opened after it is created above. m_bOtherListExists is set only
					// when the open succeeds, so later items skip both steps.
					m_otherList = lc[GetFolderNameOrTitleFromPath(sListName,(int)SPBACKMTA.Constants.SP_TYPE_LIST)];
					m_bOtherListExists = true;
				}
				catch (Exception e10)
				{
					string errmsg = String.Format("Error opening List {0} in Web {1}\n\n",
									sListName,
									sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}

				if (!AreSrcAndDstListsOfSameType(ParentListType, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
				{
					errExceptionMsg = string.Format("Cannot restore Item from List type '{0}' to '{1}'.",
									ParentListType,
									m_otherList.BaseTemplate.ToString());
					return -1;
				}
			}
			else
			{
				// Later items also check the type against the list, so every item is tested
				// against the source list type.
				if (!AreSrcAndDstListsOfSameType(ParentListType, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
				{
					errExceptionMsg = string.Format("Cannot restore Item from List type '{0}' to '{1}'.",
									ParentListType,
									m_otherList.BaseTemplate.ToString());
					return -1;
				}
			}

			try
			{
				// A missing or bad "SPVersion" is swallowed, leaving m_ItemSPVersion at its
				// previous value.
				m_ItemSPVersion = System.Convert.ToInt32((string)htCachedMetaData["SPVersion"]);
			}
			catch
			{
			}

			// For galleries, m_otherList is swapped for the same list opened through a new SPSite
			// and SPWeb while the catalog item is added. The finally block puts the original back
			// and disposes both, even on the early -1 return.
			if (IsSupportedGallery(m_otherList.BaseTemplate))
			{

				#region Fix for Catalog Item is not getting restored from Backup
				SPWeb web = m_otherList.ParentWeb;
				SPList srcList = m_otherList;
				SPSite site = new SPSite(web.Site.Url);

				SPWeb newWeb = null;
				try
				{
				newWeb = site.OpenWeb();
				SPListCollection lc = newWeb.Lists;
				lc.IncludeRootFolder = true;
				m_otherList = lc[GetFolderNameOrTitleFromPath(sListName, (int)SPBACKMTA.Constants.SP_TYPE_LIST)];
				#endregion

				retval = addCatalogListItemMetaData(ref errExceptionMsg, htCachedMetaData, fileData, sItemName);

				if (retval < 0)
				{
					string errmsg = String.Format("Error restoring item {0} to List {1} in Web {2}\n\n",
					sItemName,
					sListName,
					sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}

				//Set Privileges if True
				if (htCachedMetaData["HasUniqueRoleAssignments"] != null)
				{
					// Privileges are restored on m_listItem only when the flag is exactly "True".
					if ((string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
						RestorePrivileges(m_listItem, xmlPrivileges);
				}

				fileData = null;
				}
				finally
				{
					m_otherList = srcList;
					if (newWeb != null)
						newWeb.Dispose();
					site.Dispose();
				}
			}
			else
			{
				// This path passes the backup file path, not fileData, and also takes the short
				// list name and the privileges XML.
				int otherRetval = addOtherListItemMetaData(ref errExceptionMsg, htCachedMetaData, filepath, sListFullName, xmlPrivileges, sItemName);

				if (otherRetval < 0)
				{
					string errmsg = String.Format("Error restoring item {0} to List {1} in Web {2}\n\n",
						sItemName,
						sListName,
						sWebUrl);
					errExceptionMsg = errmsg + errExceptionMsg;
					return -1;
				}
				else if (otherRetval == (int)ERROR_CODES.ERROR_WARN_DIR_INFO)
				{
					return (int) ERROR_CODES.ERROR_WARN_DIR_INFO;
				}
			}

			// Returns 1 only when the catalog add returned 1; every other success returns 0.
			return (retval == 1 ? 1 : 0);
		}
		private string GetWebNameFromUrl(ref string errExceptionMsg, string sWebUrl)
		{
			string strFolderURI = "";
			string sWebName = "";
			int lastSlash=sWebUrl.LastIndexOf("/");
			if( lastSlash > -1  )
			{
				try
				{
					strFolderURI=sWebUrl.Substring(0, lastSlash);
					lastSlash ++;
					sWebName = sWebUrl.Substring(lastSlash);

				}
				catch(Exception ex)
				{
					errExceptionMsg = string.Format("Error parsing Web '{0}'.", sWebUrl);
					return null;
				}
			}			
			else
			{
				errExceptionMsg = string.Format("Invalid Web format '{0}'.", sWebUrl);
				return null;
			}
			if ( !( sWebName.Length > 0) )
			{
				errExceptionMsg = string.Format("Empty Web name in Web Url '{0}'.", sWebUrl);
				return null;
			}

			return sWebName;
		}
		/// <summary>
		/// Reads only a backup file's length-prefixed XML header and returns its "Type" value, or
		/// null when parsing fails or the key is missing. It uses a local table and leaves the
		/// caller's metadata alone.
		/// </summary>
		private string GetObjectType(ref string errExceptionMsg, string filepath)
		{
			System.IO.Stream stmFile = new FileStream(filepath, FileMode.Open, FileAccess.Read);

			byte[] objType = new byte[4];
			stmFile.Read(objType, 0, 4);
			uint version = System.BitConverter.ToUInt32(objType, 0);
			byte[] objTypeBuffer = new Byte[version];
			stmFile.Read(objTypeBuffer, 0, (int)version);

			System.Text.Encoding encoding = System.Text.Encoding.Unicode;
			string sObjType = encoding.GetString(objTypeBuffer, 0, objTypeBuffer.Length);
			
			stmFile.Close();
			objType = null;
			objTypeBuffer = null;

			Hashtable cachedMetaData = new Hashtable();
			if (GetXmlData(ref errExceptionMsg, sObjType, ref cachedMetaData) < 0)
			{
				cachedMetaData.Clear();
				return null;
			}

			string folderType = (string)cachedMetaData["Type"];
			if (folderType == null)
			{
				errExceptionMsg = "Cannot obtain  folder type.";
				cachedMetaData.Clear();
				return null;
			}

			cachedMetaData.Clear();
			return folderType;
		}
		private string GetSiteRelativeWebPath(string sSiteUrl, string sWebUrl , string strWebName)
		{
			string webPath;
			int siteLen = sSiteUrl.Length;
			int curWebLen = sWebUrl.Length;
			bool badSiteRelPath = true;

			// be sure to not include "/" when computing the relative url
			webPath = sWebUrl.Substring(siteLen+1, (curWebLen-siteLen-1));
			int lastSlash = webPath.LastIndexOf("/");
			if ( lastSlash != -1 )
			{
				lastSlash++;
				if (strWebName.ToLower() == webPath.Substring(lastSlash).ToLower())
				{
					badSiteRelPath = false;
				}
			}
			else
			{
				if (strWebName.ToLower() == webPath.ToLower())
				{
					badSiteRelPath = false;
				}
			}
			if (badSiteRelPath) 
			{
				return string.Format("{0}/{1}", webPath, strWebName);
			}
			else
			{
				return webPath;
			}
		}
		
	}
}
