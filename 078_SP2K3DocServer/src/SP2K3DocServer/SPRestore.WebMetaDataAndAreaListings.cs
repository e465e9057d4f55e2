/*
 * Restores backed-up SharePoint content from files that share one layout: a 4-byte length, then
 * that many bytes of UTF-16 XML metadata, then the item's raw bytes. GetXmlData turns the metadata
 * into a Hashtable that drives every restore step. Web metadata documents go back into the web's
 * file collection with their author, editor and times, and then SetWebParts is applied to them.
 * Area listings are recreated through CVArea, and other list items go to a list that is cached
 * across calls in m_otherList and m_bOtherListExists. The methods return a negative number on
 * error, with the reason in errExceptionMsg, 0 on success, and other positive codes for skipped
 * items.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;
using System.Web;
using System.Text;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using SP2K3DocServer.XMLUtil;
using CVArea = CVManagedUtils.CVAreaClass;
using CVDocMgr = CVManagedUtils.CVDocumentMgrClass;
using ManagedLogging;
using SP2010DocServer;
using OfficeDocMetaData;

namespace SP2K3DocServer
{
	public partial class SPRestore : ISPRestore
	{
		/// <summary>
		/// Reads one web metadata backup file, checks that it is a WebMetaDataDocument from a
		/// WebMetaDataFolder, and adds its contents to srcWeb's files under srcWeb.Url + "/" +
		/// sItemName. It returns 0 when the file is restored or skipped because it exists, 1 when
		/// an empty offline backup is skipped, and -1 on any failure.
		/// </summary>
		private int RestoreWebMetaDataFile(ref string errExceptionMsg,
										ref Hashtable htCachedMetaData,
										SPWeb srcWeb,
										string filepath,
										string sSiteUrl,
										string sWebUrl,
										string sListName,
										string sItemName)
		{
			string webPartFileFullUrl;
			SPFileCollection srcFiles;
			try
			{
				webPartFileFullUrl = srcWeb.Url + "/" + sItemName;

				srcFiles = srcWeb.Files;
				try
				{
					// Any exception from the existence lookup is swallowed, so the restore goes
					// on. It also goes on over an existing file when m_bSkipIfExist is false.
					if (srcFiles[webPartFileFullUrl].Exists)
					{
						if (m_bSkipIfExist == true)
							return 0;
					}
				}
				catch (Exception ) { }

				FileStream mstrFileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
				byte[] bytes = new byte[4];

				// this is how long...
				int ret = mstrFileStream.Read(bytes, 0, 4);
				// The first four bytes give the byte length of the XML metadata block, read in the
				// machine's byte order by BitConverter.
				uint Length = BitConverter.ToUInt32(bytes, 0);
				// the xml data
				byte[] xml = new byte[Length];
				ret = mstrFileStream.Read(xml, 0, (int)Length);
				System.Text.Encoding orgenc = System.Text.Encoding.Unicode;
				// Encoding.Unicode is UTF-16 little-endian, two bytes per character, so a 200-byte
				// block yields a 100-character XML string.
				string mstrXmlMetaData = orgenc.GetString(xml, 0, xml.Length);

				// The ref parameter is replaced with a fresh table, so the caller sees the
				// metadata parsed here.
				htCachedMetaData = new Hashtable();
				if (GetXmlData(ref errExceptionMsg, mstrXmlMetaData, ref htCachedMetaData) < 0)
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("GetXmlData(): Error restoring web meta-data file '{0}' to  Web '{1}'.\n\n", sItemName, sWebUrl);
					errExceptionMsg = stemp + errExceptionMsg;
					return -1;
				}
				string parentlisttype = (string)htCachedMetaData["ParentListType"];
				// Both the parent list type and the file type must match exactly, with case
				// counting. Any other value, or a missing key (null), fails with -1.
				if (parentlisttype != "WebMetaDataFolder")
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("Error restoring web meta-data file '{0}' to  Web '{1}'. Parent list type is '{2}'", sItemName, sWebUrl, parentlisttype);
					errExceptionMsg = stemp;
					return -1;
				}
				string filetype = (string)htCachedMetaData["FileType"];
				if (filetype != "WebMetaDataDocument")
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("Error restoring web meta-data file '{0}' to  Web '{1}'. File type is '{2}'", sItemName, sWebUrl, filetype);
					errExceptionMsg = stemp;
					return -1;
				}

				// the file contents after the XmlMetaData that was stored in front of the actual file data
				// + 4 because we had serialized the size of the xml meta-data to the file
				long FileLength = mstrFileStream.Length - 4 - xml.Length;
				System.Console.WriteLine("File Size = " + FileLength);
				// Whatever follows the header is the document itself. For example, a 1000-byte
				// backup with a 200-byte XML block leaves 1000 - 4 - 200 = 796 content bytes.
				byte[] cachedFileContents = new byte[FileLength];
				mstrFileStream.Read(cachedFileContents, 0, (int)FileLength);
				mstrFileStream.Close();
				try
				{
					if (cachedFileContents.Length == 0)
					{

						// An empty payload from an offline backup is not written as a zero-byte
						// file. It returns 1 so the caller can count it as skipped.
						if ((string)htCachedMetaData["OfflineBackup"] == "true")
						{
							string skipping = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";
							EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodInfo.GetCurrentMethod().ReflectedType.FullName, MethodInfo.GetCurrentMethod().Name), skipping);
							return 1;
						}
					}
				}
				catch (Exception ex)
				{
					ex.ToString();
				}

				string sAuthor = "";
				string sModifiedBy = "";
				string sName = "";
				string sTimeCreated = "";
				DateTime CreationTime = DateTime.Now;
				string sTimeLastModified = "";
				DateTime LastModifiedTime = DateTime.Now;

				sAuthor = (string)htCachedMetaData["Author"];
				// "NOT_AVAILABLE" marks an unknown user. Setting it to null keeps the current user
				// as author below.
				if (sAuthor == "NOT_AVAILABLE")
					sAuthor = null;
				else
					sAuthor = SPEncode.HtmlDecode(sAuthor);

				sModifiedBy = (string)htCachedMetaData["ModifiedBy"];
				if (sModifiedBy == "NOT_AVAILABLE")
					sModifiedBy = null;
				else
					sModifiedBy = SPEncode.HtmlDecode(sModifiedBy);

				sTimeCreated = (string)htCachedMetaData["TimeCreated"];
				// A missing timestamp leaves DateTime.Now in place as the creation or modification
				// time.
				if (sTimeCreated != null)
					CreationTime = GetDateTime(sTimeCreated, true);

				sTimeLastModified = (string)htCachedMetaData["TimeLastModified"];
				if (sTimeLastModified != null)
					LastModifiedTime = GetDateTime(sTimeLastModified, true);

				sName = (string)htCachedMetaData["Name"];

				SPFile srcWebPartFile;
				SPUser sAuthUser;
				SPUser sAuthBy;

				// Both users default to the account running the restore and are replaced only if
				// the stored login resolves.
				sAuthUser = srcWeb.CurrentUser;
				sAuthBy = srcWeb.CurrentUser;

				if (sAuthor != null)
				{
					// A user missing from AllUsers is added to the web's "Contribute" role with
					// the name and email SPUtility resolves, then looked up again. If any of this
					// fails, the current user is kept.
					try
					{   // does the user exist already?
						sAuthUser = srcWeb.AllUsers[sAuthor];

					}
					catch
					{
						try
						{
							string sLogin, sEmail;
							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sAuthor, out sLogin, out sEmail);
							// Add Site User
							srcWeb.Roles["Contribute"].AddUser(sAuthor, sEmail, sLogin, "");
							sAuthUser = srcWeb.AllUsers[sAuthor];
						}
						catch (Exception) { }

					}
				}

				if (sModifiedBy != null)
				{
					try
					{
						// does the user exist already?
						sAuthBy = srcWeb.AllUsers[sModifiedBy];
					}
					catch
					{
						try
						{
							string sLogin, sEmail;
							SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sModifiedBy, out sLogin, out sEmail);
							// Add Site User
							srcWeb.Roles["Contribute"].AddUser(sModifiedBy, sEmail, sLogin, "");
							sAuthBy = srcWeb.AllUsers[sModifiedBy];
						}
						catch (Exception) { }

					}
				}

				try
				{
					// If the add with author and times throws, the file is added again with
					// overwrite set and without the stored authorship.
					srcWebPartFile = srcFiles.Add(webPartFileFullUrl, cachedFileContents, sAuthUser, sAuthBy, CreationTime, LastModifiedTime);
				}
				catch (Exception ex) {
                    ex.ToString();
                    srcWebPartFile = srcFiles.Add(webPartFileFullUrl, cachedFileContents, true);
				}

				// Web part settings from the metadata are applied to the new file. The table is
				// then cleared so stale keys do not reach the next item.
				int res = SetWebParts(ref errExceptionMsg, ref srcWebPartFile, ref htCachedMetaData, true);
				htCachedMetaData.Clear();
				bytes = null;
				xml = null;
				cachedFileContents = null;
				if (res < 0)
				{
					return -1;
				}
			}
			catch (Exception e)
			{
				string stemp = string.Format("Error restoring web meta-data file '{0}' to Web '{1}'. \n\n", sItemName, sWebUrl);
				errExceptionMsg = stemp + e.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Restores one area listing from its backup file. The outer XML names the item, and the
		/// payload holds a second length-prefixed UTF-16 XML block with the listing fields. It
		/// returns 0 when the listing is created or already in this area, -2 when the file is not
		/// an area listing, and -1 on error.
		/// </summary>
		private int RestoreAreaListing(ref string errExceptionMsg,
			ref Hashtable htCachedMetaData,
			SPWeb			srcWeb,
			string			filepath,
			string			sSiteUrl,
			string			sWebUrl)
		{
			try
			{
				FileStream mstrFileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
				byte[] bytes = new byte[4];

				// this is how long...
				int ret = mstrFileStream.Read(bytes, 0, 4);
				uint Length = BitConverter.ToUInt32(bytes, 0);
				// the xml data
				byte[] xml = new byte[Length];
				ret = mstrFileStream.Read(xml, 0, (int)Length);
				System.Text.Encoding orgenc = System.Text.Encoding.Unicode;
				string mstrXmlMetaData = orgenc.GetString(xml, 0, xml.Length);

				htCachedMetaData = new Hashtable();
				if (GetXmlData(ref errExceptionMsg, mstrXmlMetaData, ref htCachedMetaData) < 0)
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("GetXmlData(): Error restoring Area Listing MetaData file to  Area '{0}'.\n\n", sWebUrl);
					errExceptionMsg = stemp + errExceptionMsg;
					return -1;
				}

				string strtemp = (string)htCachedMetaData["ParentType"];
				// -2 comes back with no message, which tells the caller the file belongs to
				// another kind of folder rather than that the restore failed.
				if (strtemp != "AreaListingFolder")
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					return -2; 
				}

				string filetype = (string)htCachedMetaData["FileType"];
				if (filetype != "AreaListing")
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("Error restoring Area Listing file to  Area '{0}'. File type is '{1}'", sWebUrl, filetype);
					errExceptionMsg = stemp;
					return -1;
				}

				// the file contents after the XmlMetaData that was stored in front of the actual file data
				// + 4 because we had serialized the size of the xml meta-data to the file
				long FileLength = mstrFileStream.Length - 4 - xml.Length;
				System.Console.WriteLine("File Size = " + FileLength);
				byte[] cachedFileContents = new byte[FileLength];
				mstrFileStream.Read(cachedFileContents, 0, (int)FileLength);

				// The payload has its own 4-byte prefix, which is skipped here. The rest is
				// decoded as UTF-16 XML.
				mstrXmlMetaData = orgenc.GetString(cachedFileContents, 4, cachedFileContents.Length - 4);
				mstrFileStream.Close();

				// The payload XML is parsed into the same table that holds the outer metadata, so
				// the lookups below read keys from both blocks.
				if (GetXmlData(ref errExceptionMsg, mstrXmlMetaData, ref htCachedMetaData) < 0)
				{
					bytes = null; xml = null;
					mstrFileStream.Close();
					string stemp = string.Format("GetXmlData(): Error restoring Area Listing Data file to  Area '{0}'.\n\n", sWebUrl);
					errExceptionMsg = stemp + errExceptionMsg;
					return -1;
				}

				AreaListingData stData = new AreaListingData();
				string strTemp1 = (string)htCachedMetaData["ListingID"];
				if(strTemp1 != null)
					stData.ListingID = new Guid(strTemp1);

				// A listing with the backed-up ID that already sits in this web's area is left as
				// it is, and 0 is returned.
				AreaListingData stAreaListing = CVArea.Instance.GetAreaListingData(stData.ListingID);
				if (stAreaListing != null && stAreaListing.AreaID == srcWeb.ID)
				 return 0;
				
				strTemp1 = (string)htCachedMetaData["Title"];
				if(strTemp1 != null)
					stData.Title = strTemp1;
				strTemp1 = (string)htCachedMetaData["Description"];
				if(strTemp1 != null)
					stData.Description = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["Type"];
				if(strTemp1 != null)
					stData.Type = (ListingType)Enum.Parse(typeof(ListingType), strTemp1, true);
				strTemp1 = (string)htCachedMetaData["Url"];
				if(strTemp1 != null)
					stData.url = SPEncode.HtmlDecode(strTemp1);

				Guid returnguid;

				// The listing is created from only the core fields. The server assigns a new ID in
				// returnguid, and the backed-up ListingID is not reused.
				if(!CVArea.Instance.CreateAreaListing(sSiteUrl,
					stData.Title, srcWeb.ID, stData.Description, stData.Type,
					stData.url, out returnguid))
				{
					string stemp = string.Format("Failed to Create Area Listing '{0}'.\n\n", stData.Title);
					errExceptionMsg = stemp + CVArea.Instance.LastError;
					return -1;
				}

				// The new listing is read back, so fields absent from the backup keep whatever the
				// created listing already has when the overlay below is saved.
				stData = CVArea.Instance.GetAreaListingData(returnguid);

				strTemp1 = (string)htCachedMetaData["AppearanceDate"];
				if(strTemp1 != null)
					stData.AppearanceDate = GetDateTime(strTemp1, true);
				strTemp1 = (string)htCachedMetaData["Bool1"];
				// Convert.ToBoolean accepts only "True" or "False" in any case. Other text throws
				// and reaches the outer catch, which returns -1.
				if(strTemp1 != null)
					stData.Bool1 = Convert.ToBoolean(strTemp1);
				strTemp1 = (string)htCachedMetaData["Bool2"];
				if(strTemp1 != null)
					stData.Bool2 = Convert.ToBoolean(strTemp1);
				strTemp1 = (string)htCachedMetaData["Bool3"];
				if(strTemp1 != null)
					stData.Bool3 = Convert.ToBoolean(strTemp1);
				strTemp1 = (string)htCachedMetaData["CreationDate"];
				// CreationDate is set here but is overwritten further down when "TimeCreated" is
				// also present.
				if(strTemp1 != null)
					stData.CreationDate = GetDateTime(strTemp1, true);
				strTemp1 = (string)htCachedMetaData["Datetime1"];
				if(strTemp1 != null)
					stData.Datetime1 = GetDateTime(strTemp1, true);
				strTemp1 = (string)htCachedMetaData["ExpirationDate"];
				if(strTemp1 != null)
					stData.ExpirationDate = GetDateTime(strTemp1, true);
				strTemp1 = (string)htCachedMetaData["Int1"];
				if(strTemp1 != null)
					stData.Int1 = Convert.ToInt32(strTemp1);
				strTemp1 = (string)htCachedMetaData["Int2"];
				if(strTemp1 != null)
					stData.Int2 = Convert.ToInt32(strTemp1);
				strTemp1 = (string)htCachedMetaData["Int3"];
				if(strTemp1 != null)
					stData.Int3 = Convert.ToInt32(strTemp1);
				strTemp1 = (string)htCachedMetaData["LargeIconUrl"];
				if(strTemp1 != null)
					stData.LargeIconUrl =  SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["NText1"];
				if(strTemp1 != null)
					stData.NText1 = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["NVarChar1"];
				if(strTemp1 != null)
					stData.NVarChar1 = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["NVarChar2"];
				if(strTemp1 != null)
					stData.NVarChar2 = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["NVarChar3"];
				if(strTemp1 != null)
					stData.NVarChar3 = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["NVarChar4"];
				if(strTemp1 != null)
					stData.NVarChar4 = SPEncode.HtmlDecode(strTemp1);
				strTemp1 = (string)htCachedMetaData["Order"];
				if(strTemp1 != null)
					stData.Order = Convert.ToInt32(strTemp1);
				strTemp1 = (string)htCachedMetaData["PersonEmail"];
				if(strTemp1 != null)
					stData.PersonEmail = strTemp1;
				strTemp1 = (string)htCachedMetaData["PersonGuid"];
				if(strTemp1 != null)
					stData.PersonGuid = new Guid(strTemp1);
				strTemp1 = (string)htCachedMetaData["PersonPreferredName"];
				if(strTemp1 != null)
					stData.PersonPreferredName = strTemp1;
				strTemp1 = (string)htCachedMetaData["SmallIconUrl"];
				if(strTemp1 != null)
					stData.SmallIconUrl = SPEncode.HtmlDecode(strTemp1);

				strTemp1 = (string)htCachedMetaData["TimeLastModified"];
				if(strTemp1 != null)
					stData.LastModified = GetDateTime(strTemp1, true);
				// Because this comes after "CreationDate", a stored TimeCreated wins whenever both
				// keys exist.
				strTemp1 = (string)htCachedMetaData["TimeCreated"];
				if(strTemp1 != null)
					stData.CreationDate = GetDateTime(strTemp1, true);
				strTemp1 = (string)htCachedMetaData["Status"];
				if(strTemp1 != null)
					stData.Status = (ListingStatus)Enum.Parse(typeof(ListingStatus), strTemp1, true);

				// All overlaid fields are written back in one call. A failure reports CVArea's
				// LastError.
				if(!CVArea.Instance.SetAreaListingData(returnguid, stData))
				{
					string stemp = string.Format("Failed to Set Data for Area Listing '{0}'.\n\n", stData.Title);
					errExceptionMsg = stemp + CVArea.Instance.LastError;
					return -1;
				}
			}
			catch (Exception e)
			{
				string stemp = string.Format("Error restoring Area Listing to Area '{0}'. \n\n", sWebUrl);
				errExceptionMsg = stemp + e.ToString();
				return -1;
			}
			return 0;
		}
		/// <summary>
		/// Maps ParentListType to an item-type code: document-style libraries give 0, Picture
		/// Library 1, XmlForm Library 3 and KnowledgeBase 1010.
		/// </summary>
		private int GetItemType(ref string errExceptionMsg, ref Hashtable htCachedMetaData)
		{
			string parentlisttype = (string)htCachedMetaData["ParentListType"];
			switch (parentlisttype)
			{
				case "Document Library":
				case "Wiki Page Library":
				case "Report Library":
				case "Data Connection Library":
				case "Slide Library":
				case "Pages Library":
				case "HomePageLibrary":
				case "Translation Management Library":
					return 0;
				case "Picture Library":
					return 1;
				case "XmlForm Library":
					return 3;
				case "KnowledgeBase":
					return 1010;
				// "1010" gives 4 only when BaseType is "GenericList". Otherwise the break falls
				// through to 0, so BaseType "DocumentLibrary" gives 0.
				case "1010":
					string basetype = (string)htCachedMetaData["BaseType"];
					if (basetype == "GenericList")
						return 4;
					break;
				// Unlisted types give 4, and so does a missing key, because a null switch value
				// goes to default.
				default:
					return 4;
			}
			return 0;
		}

		/// <summary>
		/// Restores a non-library list item into the list cached in m_otherList, creating and
		/// opening that list on the first call. Galleries go through a freshly opened web. It
		/// returns 1 or 1002 when the add helpers report those codes, 0 on success and -1
		/// otherwise.
		/// </summary>
		protected virtual int RestoreOtherListItem(ref string errExceptionMsg, ref Hashtable htCachedMetaData,
															ref byte[] fileData,
															SPWeb srcWeb,
															string filepath,
															string sSiteUrl,
															string sWebUrl,
															string sListName,
															string sItemName,
															XMLHelper xmlPrivileges)
		{
			bool bToProceed = true;
			int ret = 0;
			string key_WebUrl_ListUrl = sWebUrl + "|" + sListName;

			string parentlisttype = (string)htCachedMetaData["ParentListType"];

			string sListNameWithFullUrl = "";
			// Keeps the text after the first '/', so "Lists/Tasks" gives "Tasks". A name with no
			// slash, or one that starts with a slash, leaves it empty.
			int index = sListName.IndexOf('/');
			if (index > 0) {
                sListNameWithFullUrl = sListName.Substring(++index);
			}

			switch (parentlisttype)
			{
				// Library and web-metadata items belong to other restore paths and are rejected
				// here without a message.
				case "Document Library":
				case "Picture Library":
				case "XmlForm Library":
				case "WebMetaDataFolder":
					bToProceed = false;
					break;
			}
			if (bToProceed == false) return -1;

			string filetype = (string)htCachedMetaData["FileType"];
			if (filetype != "Item")
			{
				// A non-Item entry sets an error message only when its name contains a colon.
				// Otherwise -1 comes back silently.
				if (sItemName.IndexOf(":") == -1)
					return -1;
				// log cannot create file here. Not an acceptable IRM list type
				errExceptionMsg = string.Format("Error: Cannot restore '{0}' '{1}' to  '{2}'. Target not an acceptable list type.", filetype, sItemName, sListName);
				return -1;
			}

			#region Create List if it does not exist.

			// The first call resolves the template, creates the list and records "web|list" in
			// m_htCachedFolderPaths. It then opens the list and sets m_bOtherListExists, so later
			// calls reuse m_otherList.
			if (!m_bOtherListExists)
			{
				if (getListTemplateType(ref errExceptionMsg, parentlisttype) < 0)
				{
					return -1;
				}
				// create list here.
				if (createList(ref errExceptionMsg, srcWeb, sListName, null, 4) < 0)
				{
					return -1;
				}
				if (!m_htCachedFolderPaths.ContainsKey(key_WebUrl_ListUrl))
				{
					m_htCachedFolderPaths.Add(key_WebUrl_ListUrl, key_WebUrl_ListUrl);
				}
			}
			if (!m_bOtherListExists)
			{
				try
				{
					SPListCollection srcLcoll = srcWeb.Lists;
					srcLcoll.IncludeRootFolder = true;
					m_otherList = srcLcoll[GetFolderNameOrTitleFromPath(sListName, 101)];

					m_bOtherListExists = true;
				}
				catch (Exception)
				{
					string sTemp = string.Format("Error opening List {0} in Web {1}\n\n", sListName, sWebUrl);
					errExceptionMsg = sTemp + errExceptionMsg;
					return -1;
				}

				if (!AreSrcAndDstListsOfSameType(parentlisttype, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
				{
					errExceptionMsg = string.Format("Cannot restore Item from List type '{0}' to '{1}'.",
						parentlisttype, m_otherList.BaseTemplate.ToString());
					return -1;
				}
			}
			else if (!AreSrcAndDstListsOfSameType(parentlisttype, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
			{
				errExceptionMsg = string.Format("Cannot restore Item from List type '{0}' to '{1}'.",
					parentlisttype, m_otherList.BaseTemplate.ToString());
				return -1;
			}

			#endregion

			try
			{
				// A missing or non-numeric SPVersion is ignored, which leaves m_ItemSPVersion at
				// its previous value.
				m_ItemSPVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]);
			}
			catch { }

			// Gallery items are added through a list opened from a new SPSite on the site
			// collection URL. m_otherList is swapped for that list while
			// addCatalogListItemMetaData runs.
			if (IsSupportedGallery(m_otherList.BaseTemplate))
			{
				SPWeb currentWeb = m_otherList.ParentWeb;
				SPList srcList = m_otherList;
				SPSite siteFromGallery = new SPSite(currentWeb.Site.Url);
				SPWeb srcWebFromGallery = null;
				try
				{
				srcWebFromGallery = siteFromGallery.OpenWeb();
				SPListCollection srcLcollFromGallery = srcWebFromGallery.Lists;
				srcLcollFromGallery.IncludeRootFolder = true;
				m_otherList = srcLcollFromGallery[GetFolderNameOrTitleFromPath(sListName, 101)];
				ret = addCatalogListItemMetaData(ref errExceptionMsg, htCachedMetaData, fileData, sItemName);

				if (ret < 0)
				{
					string stemp = string.Format("Error restoring item {0} to List {1} in Web {2}\n\n", sItemName, sListName, sWebUrl);
					errExceptionMsg = stemp + errExceptionMsg;
					return -1;
				}
				// The comparison is exact, so only the string "True" triggers privilege
				// restoration on m_listItem.
				if (htCachedMetaData["HasUniqueRoleAssignments"] != null && ((string)htCachedMetaData["HasUniqueRoleAssignments"]) == "True")
				{
					RestorePrivileges(m_listItem, xmlPrivileges);
				}
				fileData = null;
				}
				finally
				{
					// The cached list is put back and the gallery objects are disposed even when
					// the error path returns -1 inside the try.
					m_otherList = srcList;
					if (srcWebFromGallery != null)
						srcWebFromGallery.Dispose();
					siteFromGallery.Dispose();
				}
			}
			else
			{
				// Non-gallery items are handed to addOtherListItemMetaData with the list name
				// suffix worked out above. Its 1002 result is passed through unchanged.
				int otherRet = addOtherListItemMetaData(ref errExceptionMsg, htCachedMetaData, filepath,sListNameWithFullUrl,
				 xmlPrivileges,sItemName);
				if (otherRet < 0)
				{
					string stemp = string.Format("Error restoring item {0} to List {1} in Web {2}\n\n", sItemName, sListName, sWebUrl);
					errExceptionMsg = stemp + errExceptionMsg;
					return -1;
				}
				if (otherRet == 1002)
					return 1002;

			}
			// ret is set only on the gallery path, so 1 can come back only from
			// addCatalogListItemMetaData.
			if (ret == 1)
			{
				return 1;
			}
			return 0;
		}
		private string GetWebNameFromUrl(ref string errExceptionMsg, string sWebUrl)
		{
			string strWebName = "";
			int nIndex = sWebUrl.LastIndexOf("/");
			if (nIndex > -1)
			{
				try
				{
					string strWebUrl = sWebUrl.Substring(0, nIndex);
					nIndex++;
					strWebName = sWebUrl.Substring(nIndex);
				}
				catch (Exception)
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
			if (strWebName.Length <= 0)
			{
				errExceptionMsg = string.Format("Empty Web name in Web Url '{0}'.", sWebUrl);
				return null;
			}
			return strWebName;
		}
		/// <summary>
		/// Reads only the XML header of a backup file and returns its "Type" value. It returns
		/// null, with errExceptionMsg set, when parsing fails or the key is missing.
		/// </summary>
		private string GetObjectType(ref string errExceptionMsg, string filepath)
		{
			FileStream mstrFileStream = new FileStream(filepath,
				FileMode.Open,
				FileAccess.Read);
			byte[] bytes = new byte[4];

			// this is how long...
			int ret = mstrFileStream.Read(bytes, 0, 4);
			uint Length = BitConverter.ToUInt32(bytes, 0);
			// the xml data
			byte[] xml = new byte[Length];
			ret = mstrFileStream.Read(xml, 0, (int)Length);
			System.Text.Encoding orgenc = System.Text.Encoding.Unicode;
			string mstrXmlMetaData = orgenc.GetString(xml, 0, xml.Length);
			mstrFileStream.Close();
			bytes = null; xml = null;
			Hashtable htCachedMetaData = new Hashtable();
			if (GetXmlData(ref errExceptionMsg, mstrXmlMetaData, ref htCachedMetaData) < 0)
			{
				htCachedMetaData.Clear();
				return null;
			}
			string sFolderType = (string)htCachedMetaData["Type"];
			if (sFolderType == null)
			{
				errExceptionMsg = "Cannot obtain  folder type.";
				htCachedMetaData.Clear();
				return null;
			}
			htCachedMetaData.Clear();
			return sFolderType;
		}
		private string GetSiteRelativeWebPath(string sSiteUrl, string sWebUrl, string strWebName)
		{
			int nSiteUrlLen = sSiteUrl.Length;
			int nWebUrlLen = sWebUrl.Length;
			bool bEqualName = true;
			// sWebUrl must start with sSiteUrl and run at least one separator character past it.
			// An equal-length URL makes Substring throw.
			string strWebPath = sWebUrl.Substring(nSiteUrlLen + 1, nWebUrlLen - nSiteUrlLen - 1);
			int nCompareIndex = strWebPath.LastIndexOf("/");
			if (nCompareIndex != -1)
			{
				nCompareIndex++;
				if (strWebName.ToLower() == strWebPath.Substring(nCompareIndex).ToLower())
				{
					bEqualName = false;
				}
			}
			else if (strWebName.ToLower() == strWebPath.ToLower())
			{
				bEqualName = false;
			}
			// bEqualName stays true only when the last segment differs from strWebName, and only
			// then is the name appended.
			if (bEqualName == true)
			{
				return string.Format("{0}/{1}", strWebPath, strWebName);
			}
			return strWebPath;
		}
	} // End class
} // End Namespace
