/*
 * Serializes the backup description of one SharePoint node into a byte blob returned through
 * folderData. The node can be a web, a list view, one of two special folders, a top-level list or
 * library, or a nested folder. One-shot flags on the SPBackup instance pick the case first,
 * checked in a fixed order, and then m_folderPath decides by whether it contains a '/'. Webs are
 * handed to BackupWeb or, for an SP2K3 area cloned under a parent, to BackupArea; every other case
 * builds a <FolderMetaData> XML string here, UTF-16 encodes it and prefixes its byte count as a
 * 4-byte unsigned integer. List and library cases also append an unprefixed UTF-16 block of
 * workflow association data ending in '\0', and update instance fields such as m_currentListType
 * that describe the list just processed.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Web.Services;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

using SPDocInterface;
using ManagedLogging;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
	public partial class SPBackup
	{
		/// <summary>
		/// Both parameters are in/out. In the branches built here, folderData is assigned only
		/// after all strings are complete, so an exception raised while gathering properties leaves
		/// the caller's array as it was and returns -1 from the outer catch.
		/// </summary>
		public int BackupFolder(ref string errExceptionMsg, ref byte[] folderData)
		{
			ManagedLogging.EvEventLogger.Instance.DebugLvl(2, "BackupFolder", "In BackupFolder..");

			// strMetaData holds the length-prefixed XML, while strMetadataAux collects workflow
			// association data that is written after it, outside the counted section.
			string strMetaData = "";
			string strMetadataAux = "";
			try
			{
				// The flag checks run in this order, so if more than one is set only the first is
				// served on this call. Each served flag is cleared, so a later call is routed by
				// the remaining flags and by m_folderPath.
				if (m_bIsWeb)
				{
					// Area handling applies only on SP2K3. The virtual server is opened from the
					// web's URL so that its root URL can be passed to IsArea.
					if (GetSPVersion() == (int)SP_VERSION.SP2K3)
					{
						SPVirtualServer vs = m_globalAdmin.OpenVirtualServer(new Uri(m_spWeb.Url));
						// When m_bIsDM is set, or the web is not an area, control skips to the
						// ordinary BackupWeb call below.
						if (!m_bIsDM && CVArea.Instance.IsArea(m_spWeb, vs.Url.ToString()))
						{
							AreaData agAreaData = CVArea.Instance.GetAreaData(m_spWeb.Url);
							Guid gParentID = agAreaData.ParentID;
							SPSite spSite = m_spWeb.Site;
							// An empty ParentID means there is no parent to clone from, so such an
							// area is also backed up through BackupWeb.
							if (gParentID.CompareTo(Guid.Empty) != 0)
							{
								// Clone area case
								string strUrl;
								// The parent web is opened from the site's web collection by its
								// GUID and disposed by the using block; only its URL is kept for
								// BackupArea.
								using (SPWeb spWeb = spSite.AllWebs[gParentID])
								{
									strUrl = spWeb.Url;
								}
								return BackupArea(agAreaData, strUrl, ref errExceptionMsg, ref folderData);
							}
						}
					}
					// BackupWeb's return value is passed back unchanged. m_bIsWeb is cleared after
					// it returns.
					int nRetVal = BackupWeb(ref errExceptionMsg, ref folderData);
					m_bIsWeb = false;
					return (nRetVal);
				}
				else if (m_bIsView)
				{
					// A list view carries no properties of its own, only its type and SharePoint
					// version. The '\0' is appended before encoding, so the terminator is part of
					// the counted bytes: a 60-character string becomes 61 characters, 122 bytes,
					// and folderData is 4 + 122 = 126 bytes.
					strMetaData = "<FolderMetaData><Type>List View</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
					strMetaData += '\0';

					// UnicodeEncoding with default settings yields UTF-16 little-endian without a
					// byte-order mark from GetBytes, so each character here takes two bytes.
					byte[] utf8Encoded = (new UnicodeEncoding()).GetBytes(strMetaData);

					// The cast to UInt32 makes the prefix exactly 4 bytes; BitConverter writes it
					// in the machine's byte order.
					byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)utf8Encoded.Length);
					folderData = new byte[byteMetadataLength.Length + utf8Encoded.Length];

					// Layout: the 4-byte length at offset 0, then the encoded XML starting at
					// offset 4.
					byteMetadataLength.CopyTo(folderData, 0);
					utf8Encoded.CopyTo(folderData, byteMetadataLength.Length);
					m_bIsView = false;

					utf8Encoded = null;
					byteMetadataLength = null;
					return 0;
				}
				else if (m_bIsWebMetaDataFilesFolder)
				{
					// Same layout as the list-view case; only the Type value differs.
					strMetaData = "<FolderMetaData><Type>WebMetaDataFilesFolder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
					strMetaData += '\0';

					byte[] utf8Encoded = (new UnicodeEncoding()).GetBytes(strMetaData);

					byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)utf8Encoded.Length);
					folderData = new byte[byteMetadataLength.Length + utf8Encoded.Length];

					byteMetadataLength.CopyTo(folderData, 0);
					utf8Encoded.CopyTo(folderData, byteMetadataLength.Length);
					m_bIsWebMetaDataFilesFolder = false;

					utf8Encoded = null;
					byteMetadataLength = null;
					return 0;
				}
				else if (m_bIAreaListingFilesFolder)
				{
					// Same layout again for the area listings folder, with its flag cleared once
					// the blob is built.
					strMetaData = "<FolderMetaData><Type>AreaListingsFolder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
					strMetaData += '\0';

					byte[] utf8Encoded = (new UnicodeEncoding()).GetBytes(strMetaData);

					byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)utf8Encoded.Length);
					folderData = new byte[byteMetadataLength.Length + utf8Encoded.Length];

					byteMetadataLength.CopyTo(folderData, 0);
					utf8Encoded.CopyTo(folderData, byteMetadataLength.Length);
					m_bIAreaListingFilesFolder = false;

					utf8Encoded = null;
					byteMetadataLength = null;
					return 0;
				}

				// A path with no '/' names a list or library directly under the web. Any deeper
				// path takes the final else and gets only the minimal Folder metadata.
				if (m_folderPath.IndexOf('/') == -1)
				{
					// IncludeRootFolder is set on the web's list collection before the collection
					// is enumerated below.
					m_spWeb.Lists.IncludeRootFolder = true;
					SPList spList = null;
					bool bFound = false;
					string strField = "";

					// Supported galleries are matched by their Title, every other list by the path
					// GetFolderPathCombo builds. On both sides only the title component returned
					// by GetFolderNameOrTitleFromPath is compared, and the first list that matches
					// wins.
					foreach (SPList curList in m_spWeb.Lists)
					{
						if (IsSupportedGallery(curList.BaseTemplate))
							strField = curList.Title;

						else
							strField = GetFolderPathCombo(curList);

						if (GetFolderNameOrTitleFromPath(strField, (int)FOLDERTITLEORNAME.FOLDER_TITLE) == GetFolderNameOrTitleFromPath(m_folderPath, (int)FOLDERTITLEORNAME.FOLDER_TITLE))
						{
							bFound = true;
							spList = curList;
							break;
						}
					}

					// With no match the call fails with -1 before any list-related instance field
					// is changed.
					if (!bFound)
					{
						errExceptionMsg = "Could not locate list " + m_folderPath;
						return -1;
					}

					// The parent web's template ID sets the ParentWebTemplateId text: 2 maps to
					// Meetings, 1 to TeamSite, -1 is rejected, and any other value is written as
					// its number, so 9 becomes "9".
					int template = spList.ParentWeb.WebTemplateId;
					string parentWebTemplateID = "";
					switch (template)
					{
						case 2:
							parentWebTemplateID = "Meetings";
							// In a web with template 2, only the library templates listed here
							// continue to the full handling below. Any other list gets a short
							// metadata block and returns at once, without alerts, permissions, RSS
							// or advanced settings, and without touching the V2 document library
							// fields or the file counter.
							if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary ||
								spList.BaseTemplate == SPListTemplateType.PictureLibrary ||
								spList.BaseTemplate == SPListTemplateType.XMLForm ||
								spList.BaseTemplate == SPListTemplateType.WebPageLibrary ||
								spList.BaseTemplate == SlideLibraryTemplate ||
								spList.BaseTemplate == ReportLibraryTemplate ||
								spList.BaseTemplate == SPListTemplateType.TranslationManagementLibrary ||
								spList.BaseTemplate == PublishingPagesTemplate ||
								spList.BaseTemplate == SPListTemplateType.DataConnectionLibrary ||
								spList.BaseTemplate == SPListTemplateType.HomePageLibrary)
							{
							}
							else
							{
								// m_currentOtherListTypeName keeps the template name as text for
								// lists handled as the generic LIST type.
								m_currentListType = (int)GenericListTypes.LIST;
								m_currentOtherListTypeName = spList.BaseTemplate.ToString();

								strMetaData = "<FolderMetaData>";
								strMetaData += "<Type>" + spList.BaseTemplate.ToString() + "</Type>";
								strMetaData += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
								strMetaData += "<ParentWebTemplateId>" + parentWebTemplateID + "</ParentWebTemplateId>";
								GetUserDefinedListProperties(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.LIST);
								// Even in this short block the workflow associations go to
								// strMetadataAux, so the output has the same three-part layout as
								// the full list branches.
								GetListWorkFlowAssociations(ref errExceptionMsg, ref strMetadataAux, spList, (int)GenericListTypes.LIST);
								strMetaData += "</FolderMetaData>";
								// Only the auxiliary block gets the '\0' here. The XML is encoded
								// without one, so the length prefix covers exactly the XML and the
								// terminator ends the workflow data that follows it.
								strMetadataAux += '\0';
								byte[] utf8Encoded = (new UnicodeEncoding()).GetBytes(strMetaData);
								byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)utf8Encoded.Length);
								byte[] utf8Extra = (new UnicodeEncoding()).GetBytes(strMetadataAux);
								// Layout: 4-byte length, XML, then the auxiliary bytes with no
								// length of their own, starting at offset 4 plus the prefixed
								// length. With no workflow data that block is just the '\0', two
								// bytes.
								folderData = new byte[byteMetadataLength.Length + utf8Encoded.Length + utf8Extra.Length];
								byteMetadataLength.CopyTo(folderData, 0);
								utf8Encoded.CopyTo(folderData, byteMetadataLength.Length);
								utf8Extra.CopyTo(folderData, byteMetadataLength.Length + utf8Encoded.Length);
								return 0;
							}
							// Library templates in a meeting web reach here and continue below
							// with parentWebTemplateID set to Meetings.
							break;

						case 1:
							parentWebTemplateID = "TeamSite";
							break;

						case -1:
							errExceptionMsg = String.Format("Invalid WebTemplate ID '{0}' for web '{1}'", template.ToString(), m_spWeb.Url.ToString());
							return -1;

						default:
							parentWebTemplateID = template.ToString();
							break;
					}

					// Only on SP2K3 are the V2 document library fields refreshed: a
					// DocumentLibrary list sets the flag and keeps its title, any other list
					// clears both. On other versions the two fields keep whatever values they
					// already had.
					if (GetSPVersion() == (int)SP_VERSION.SP2K3)
					{		//setting the variables for back up of V2 document library if needed
						if (spList.BaseTemplate == SPListTemplateType.DocumentLibrary)
						{
							m_bIsV2DocumentLibrary = true;
							m_sDocumentLibName = spList.Title;
						}
						else
						{
							m_sDocumentLibName = "";
							m_bIsV2DocumentLibrary = false;
						}
					}

					// The file counter restarts at 0 for each list that reaches this point.
					m_nNoOfFilesInV2DocumentLibrary = 0;

					// IsDocumentLibrary chooses between the library branch, split by base template
					// into picture, XML form and all other libraries, and the generic list branch
					// further down.
					if (IsDocumentLibrary(spList))
					{
						switch (spList.BaseTemplate)
						{
							// InvalidType is rejected in both branches with the same message
							// naming the item path and web URL.
							case SPListTemplateType.InvalidType:
								{
									errExceptionMsg = String.Format("Invalid list type '{0}' for item '{1}' in web '{2}'", spList.BaseTemplate.ToString(), m_folderPath, m_spWeb.Url.ToString());
									return -1;
								}
							case SPListTemplateType.PictureLibrary:
								{
									m_currentListType = (int)GenericListTypes.PICTURE_LIBRARY;
									// The cast to SPPictureLibrary gives access to the thumbnail
									// and web image sizes; if it throws, the outer catch returns
									// -1.
									SPPictureLibrary pictureLibrary = (SPPictureLibrary)spList;
									// Title and Description pass through SPEncode.HtmlEncode, so
									// characters such as < and & in them are escaped inside the
									// XML; the other values are enum, number, date or URL text
									// written as is.
									strMetaData = "<FolderMetaData><Type>Picture Library</Type>" + "<SPVersion>" +
													GetSPVersion().ToString() + "</SPVersion>" + "<ParentWebTemplateId>" +
													parentWebTemplateID + "</ParentWebTemplateId>" + "<ThumbnailSize>" +
													pictureLibrary.ThumbnailSize.ToString() + "</ThumbnailSize>" + "<WebImageHeight>" +
													pictureLibrary.WebImageHeight.ToString() + "</WebImageHeight>" + "<WebImageWidth>" +
													pictureLibrary.WebImageWidth.ToString() + "</WebImageWidth>" + "<Title>" +
													SPEncode.HtmlEncode(pictureLibrary.Title.ToString()) + "</Title>" + "<Description>" +
													SPEncode.HtmlEncode(pictureLibrary.Description.ToString()) + "</Description>" + "<Direction>" +
													pictureLibrary.Direction.ToString() + "</Direction>" + "<ReadSecurity>" +
													pictureLibrary.ReadSecurity.ToString() + "</ReadSecurity>" + "<WriteSecurity>" +
													pictureLibrary.WriteSecurity.ToString() + "</WriteSecurity>" +
													"<EnableVersioning>" + pictureLibrary.EnableVersioning.ToString() + "</EnableVersioning>" +
													"<AllowMultipleResponses>" + pictureLibrary.AllowMultiResponses.ToString() + "</AllowMultipleResponses>" +
													"<EnableAttachments>" + pictureLibrary.EnableAttachments.ToString() + "</EnableAttachments>" +
													"<EnableModeration>" + pictureLibrary.EnableModeration.ToString() + "</EnableModeration>" +
													"<Hidden>" + pictureLibrary.Hidden.ToString() + "</Hidden>" +
													"<MultipleDataList>" + pictureLibrary.MultipleDataList.ToString() + "</MultipleDataList>" +
													"<Ordered>" + pictureLibrary.Ordered.ToString() + "</Ordered>" +
													"<ShowUser>" + pictureLibrary.ShowUser.ToString() + "</ShowUser>" +
													"<Created>" + pictureLibrary.Created.ToString() + "</Created>" +
													"<ParentWebUrl>" + pictureLibrary.ParentWeb.Url.ToString() + "</ParentWebUrl>" +
													"<RequestAccess>" + pictureLibrary.Permissions.RequestAccess.ToString() + "</RequestAccess>" +
													"<RootFolderUrl>" + pictureLibrary.RootFolder.Url + "</RootFolderUrl>";
									// These helpers append their elements to strMetaData in call
									// order, so the element order in the output follows the order
									// of the calls. Workflow associations alone go to
									// strMetadataAux.
									GetMinorVersioningStatus(ref strMetaData, spList);
									GetUserDefinedListProperties(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.PICTURE_LIBRARY);
									GetListWorkFlowAssociations(ref errExceptionMsg, ref strMetadataAux, spList, (int)GenericListTypes.PICTURE_LIBRARY);

									// AnonymousPermMask is read inside its own try: if reading it
									// throws, the element is left out and the backup goes on.
									try
									{
										Int32 nDocLibAnonymousPermMask = (Int32)pictureLibrary.AnonymousPermMask;
										strMetaData += "<AnonymousPermissionMask>" + nDocLibAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
									}
									catch (System.Exception) { }

									GetAlerts(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY, 1000);
                                    // OnQuickLaunch is written only when the property is true;
                                    // nothing is written when it is false.
                                    if (GetQuickLaunchProperty(spList))
										strMetaData += "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

									// On SP2K7, permissions are collected into a separate string
									// and appended only if it is non-empty. On other versions
									// GetListPermissions appends straight into strMetaData.
									if (GetSPVersion() == (int)SP_VERSION.SP2K7)
									{
										string strPermissions = "";
										GetPermissions(ref errExceptionMsg, spList, ref strPermissions);
										if (strPermissions.Length > 0)
											strMetaData += strPermissions;
									}
									else
									{
										GetListPermissions(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY);
									}

									GetListRssProperties(ref strMetaData, spList);
									GetListAdvancedSettings(ref strMetaData, spList);

									// The closing tag must follow every helper that appends to
									// strMetaData. Only after it is strMetadataAux terminated and
									// encoded.
									strMetaData += "</FolderMetaData>";
									strMetadataAux += '\0';
									byte[] pictureLibBytes = (new UnicodeEncoding()).GetBytes(strMetaData);
									byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)pictureLibBytes.Length);
									byte[] byteExtraMetadata = (new UnicodeEncoding()).GetBytes(strMetadataAux);
									folderData = new byte[byteMetadataLength.Length + pictureLibBytes.Length + byteExtraMetadata.Length];
									byteMetadataLength.CopyTo(folderData, 0);
									pictureLibBytes.CopyTo(folderData, byteMetadataLength.Length);
									byteExtraMetadata.CopyTo(folderData, byteMetadataLength.Length + pictureLibBytes.Length);

									break;
								}

							case SPListTemplateType.XMLForm:
								{
									m_currentListType = (int)GenericListTypes.XMLFORM;
									// XML form libraries are read through SPList directly, unlike
									// the picture branch, and Direction is HTML-encoded here as
									// well.
									strMetaData = "<FolderMetaData><Type>XMLForm Library</Type>" + "<SPVersion>" +
													GetSPVersion().ToString() + "</SPVersion>" + "<ParentWebTemplateId>" +
													parentWebTemplateID + "</ParentWebTemplateId>" + "<DefaultViewUrl>" +
													spList.DefaultViewUrl + "</DefaultViewUrl>" + "<Title>" +
													SPEncode.HtmlEncode(spList.Title.ToString()) + "</Title>" + "<Description>" +
													SPEncode.HtmlEncode(spList.Description.ToString()) + "</Description>" + "<Direction>" +
													SPEncode.HtmlEncode(spList.Direction.ToString()) + "</Direction>" + "<ReadSecurity>" +
													spList.ReadSecurity.ToString() + "</ReadSecurity>" + "<WriteSecurity>" +
													spList.WriteSecurity.ToString() + "</WriteSecurity>" + "<EnableVersioning>" +
													spList.EnableVersioning.ToString() + "</EnableVersioning>" + "<AllowMultipleResponses>" +
													spList.AllowMultiResponses.ToString() + "</AllowMultipleResponses>" + "<EnableAttachments>" +
													spList.EnableAttachments.ToString() + "</EnableAttachments>" + "<EnableModeration>" +
													spList.EnableModeration.ToString() + "</EnableModeration>" + "<Hidden>" +
													spList.Hidden.ToString() + "</Hidden>" + "<MultipleDataList>" + spList.MultipleDataList.ToString() + "</MultipleDataList>" + "<Ordered>" +
													spList.Ordered.ToString() + "</Ordered>" + "<ShowUser>" +
													spList.ShowUser.ToString() + "</ShowUser>" + "<Created>" +
													spList.Created.ToString() + "</Created>" + "<ParentWebUrl>" +
													spList.ParentWeb.Url.ToString() + "</ParentWebUrl>" + "<RequestAccess>" +
													spList.Permissions.RequestAccess.ToString() + "</RequestAccess>" + "<RootFolderUrl>" +
													spList.RootFolder.Url + "</RootFolderUrl>";
									// EmailInsertsFolder needs the SPDocumentLibrary type. If the
									// cast or the property read throws, the element is simply
									// omitted.
									try
									{
										SPDocumentLibrary docLibrary = (SPDocumentLibrary)spList;
										string sEmailInsertFolder = "<EmailInsertsFolder>" +
											docLibrary.EmailInsertsFolder +
											"</EmailInsertsFolder>";
										strMetaData += sEmailInsertFolder;
									}
									catch { }
									GetMinorVersioningStatus(ref strMetaData, spList);
									GetUserDefinedListProperties(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY);
									GetListWorkFlowAssociations(ref errExceptionMsg, ref strMetadataAux, spList, (int)GenericListTypes.DOC_LIBRARY);


									// The three event sink elements are written together or not at
									// all. The whole string is built before it is appended, so an
									// exception from any ToString leaves none of them in the
									// output.
									try
									{
										string sEventHandlerInfo = "";
										sEventHandlerInfo = "<EventSinkAssembly>" +
											spList.EventSinkAssembly.ToString() +
											"</EventSinkAssembly>" +
											"<EventSinkClass>" +
											spList.EventSinkClass.ToString() +
											"</EventSinkClass>" +
											"<EventSinkData>" +
											spList.EventSinkData.ToString() +
											"</EventSinkData>";
										strMetaData += sEventHandlerInfo;
									}
									catch { }

									try
									{
										Int32 nDocLibAnonymousPermMask = (Int32)spList.AnonymousPermMask;
										strMetaData += "<AnonymousPermissionMask>" + nDocLibAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
									}
									catch (System.Exception) { }
									// This branch passes its own XMLFORM type code to GetAlerts.
									GetAlerts(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.XMLFORM, 1000);
									if (GetQuickLaunchProperty(spList))
										strMetaData += "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

									if (GetSPVersion() == (int)SP_VERSION.SP2K7)
									{
										string strPermissions = "";
										GetPermissions(ref errExceptionMsg, spList, ref strPermissions);
										if (strPermissions.Length > 0)
											strMetaData += strPermissions;
									}
									else
									{
										GetListPermissions(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.XMLFORM);
									}
									GetListRssProperties(ref strMetaData, spList);
									GetListAdvancedSettings(ref strMetaData, spList);

									strMetaData += "</FolderMetaData>";
									strMetadataAux += '\0';
									byte[] docLibByteArray = (new UnicodeEncoding()).GetBytes(strMetaData);
									byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)docLibByteArray.Length);
									byte[] byteExtraMetadata = (new UnicodeEncoding()).GetBytes(strMetadataAux);
									folderData = new byte[byteMetadataLength.Length + docLibByteArray.Length + byteExtraMetadata.Length];
									byteMetadataLength.CopyTo(folderData, 0);
									docLibByteArray.CopyTo(folderData, byteMetadataLength.Length);
									byteExtraMetadata.CopyTo(folderData, byteMetadataLength.Length + docLibByteArray.Length);

									break;
								}

							// Every other library template lands here, including the wiki page,
							// slide, report, pages, translation, data connection and home page
							// libraries marked further down.
							default:
								{
									m_currentListType = (int)GenericListTypes.DOC_LIBRARY;
									SPDocumentLibrary base_doclibrary = null; ;
									try
									{
										// Unlike the XML form branch, a failed cast here is fatal.
										// The message names the list's title, template and base
										// type, and the call returns -1.
										base_doclibrary = (SPDocumentLibrary)spList;
									}
									catch (System.Exception ex)
									{
										errExceptionMsg = String.Format("SPDocumentLibrary conversion failed for {0} BaseTemplate = {1} BaseType = {2} - {3}", spList.Title, spList.BaseTemplate.ToString(), spList.BaseType.ToString(), ex.ToString());
										return(-1);
									}

									// sListTemplateFeatureId stays null, and concatenating null
									// gives an empty string, so ListTemplateFeatureID is written
									// as an empty element.
									string sListTemplateFeatureId = null;
									strMetaData = "<FolderMetaData><Type>Document Library</Type>" + "<BaseType>" + spList.BaseType.ToString() + "</BaseType>" + "<BaseTemplate>" + spList.BaseTemplate.ToString() + "</BaseTemplate>" + "<SPVersion>" +
												  GetSPVersion().ToString() + "</SPVersion>" + "<ParentWebTemplateId>" +
												  parentWebTemplateID + "</ParentWebTemplateId>" + "<ListTemplateFeatureID>" +
												  sListTemplateFeatureId + "</ListTemplateFeatureID>" + "<DefaultViewUrl>" +
												  base_doclibrary.DefaultViewUrl + "</DefaultViewUrl>" + "<EmailInsertsFolder>" +
												  base_doclibrary.EmailInsertsFolder + "</EmailInsertsFolder>" +
												  "<IsCatalog>" + base_doclibrary.IsCatalog.ToString() + "</IsCatalog>" + "<Title>" +
													SPEncode.HtmlEncode(base_doclibrary.Title.ToString()) + "</Title>" +
												  "<Description>" + SPEncode.HtmlEncode(base_doclibrary.Description.ToString()) + "</Description>" + "<Direction>" +
													base_doclibrary.Direction.ToString() +
												  "</Direction>" + "<ReadSecurity>" +
													base_doclibrary.ReadSecurity.ToString() + "</ReadSecurity>" + "<WriteSecurity>" +
													base_doclibrary.WriteSecurity.ToString() + "</WriteSecurity>" +
												  "<EnableVersioning>" + base_doclibrary.EnableVersioning.ToString() + "</EnableVersioning>" +
												  "<AllowMultipleResponses>" + base_doclibrary.AllowMultiResponses.ToString() + "</AllowMultipleResponses>" +
												  "<EnableAttachments>" + base_doclibrary.EnableAttachments.ToString() + "</EnableAttachments>" +
												  "<EnableModeration>" + base_doclibrary.EnableModeration.ToString() + "</EnableModeration>" +
												  "<Hidden>" + base_doclibrary.Hidden.ToString() + "</Hidden>" + "<MultipleDataList>" +
													base_doclibrary.MultipleDataList.ToString() + "</MultipleDataList>" +
												  "<Ordered>" + base_doclibrary.Ordered.ToString() + "</Ordered>" +
												  "<ShowUser>" + base_doclibrary.ShowUser.ToString() + "</ShowUser>" +
												  "<Created>" + base_doclibrary.Created.ToString() + "</Created>" +
												  "<ParentWebUrl>" + base_doclibrary.ParentWeb.Url.ToString() + "</ParentWebUrl>" +
												  "<RequestAccess>" + base_doclibrary.Permissions.RequestAccess.ToString() + "</RequestAccess>" +
												  "<RootFolderUrl>" + base_doclibrary.RootFolder.Url + "</RootFolderUrl>";

									GetMinorVersioningStatus(ref strMetaData, spList);
									GetDocLibAdvancedProperties(ref strMetaData, base_doclibrary);

									GetAudienceTargetingSetting(ref strMetaData, base_doclibrary);

									// Each matching template adds a marker element and overwrites
									// m_currentListType, which starts as DOC_LIBRARY. The area
									// library and knowledge base checks compare the raw template
									// number against GenericListTypes values rather than
									// SPListTemplateType members.
									if ((int)spList.BaseTemplate == (int)GenericListTypes.AREA_DOCUMENT_LIBRARY)
									{
										strMetaData += "<AreaDocumentLibrary>yes</AreaDocumentLibrary>";
										m_currentListType = (int)GenericListTypes.AREA_DOCUMENT_LIBRARY;
									}
									if (spList.BaseTemplate == SPListTemplateType.WebPageLibrary)
									{
										strMetaData += "<WikiPageLibrary>yes</WikiPageLibrary>";
										m_currentListType = (int)GenericListTypes.WIKIPAGELIB;
									}
									if (spList.BaseTemplate == SPListTemplateType.TranslationManagementLibrary)
									{
										strMetaData += "<TranslationManagementLibrary>yes</TranslationManagementLibrary>";
										m_currentListType = (int)GenericListTypes.TRANSLATION_MANAGEMENT_LIBRARY;
									}
									if (spList.BaseTemplate == SPListTemplateType.DataConnectionLibrary)
									{
										strMetaData += "<DataConnectionLibrary>yes</DataConnectionLibrary>";
										m_currentListType = (int)GenericListTypes.DATACONNECTION_LIBRARY;
									}
									if ((int)spList.BaseTemplate == (int)GenericListTypes.KNOWLEDGE_BASE)
									{
										strMetaData += "<KnowledgeBase>yes</KnowledgeBase>";
										m_currentListType = (int)GenericListTypes.KNOWLEDGE_BASE;
									}
									if (spList.BaseTemplate == SlideLibraryTemplate)
									{
										strMetaData += "<SlideLibrary>yes</SlideLibrary>";
										m_currentListType = (int)GenericListTypes.SLIDE_LIBRARY;
									}
									if (spList.BaseTemplate == ReportLibraryTemplate)
									{
										strMetaData += "<ReportLibrary>yes</ReportLibrary>";
										m_currentListType = (int)GenericListTypes.REPORT_LIBRARY;
									}
									if (spList.BaseTemplate == PublishingPagesTemplate)
									{
										strMetaData += "<PagesLibrary>yes</PagesLibrary>";
										m_currentListType = (int)GenericListTypes.PAGES_LIBRARY;
									}
									if (spList.BaseTemplate == SPListTemplateType.HomePageLibrary)
									{
										strMetaData += "<HomePageLibrary>yes</HomePageLibrary>";
										m_currentListType = (int)GenericListTypes.HOMEPAGE_LIBRARY;
									}
									GetUserDefinedListProperties(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY);
									GetListWorkFlowAssociations(ref errExceptionMsg, ref strMetadataAux, spList, (int)GenericListTypes.DOC_LIBRARY);

									// As in the XML form branch, the event sink elements are built
									// in full before being appended, so any failure drops all
									// three.
									try
									{
										string sEventHandlerInfo = "";
										sEventHandlerInfo = "<EventSinkAssembly>" +
											base_doclibrary.EventSinkAssembly.ToString() +
											"</EventSinkAssembly>" +
											"<EventSinkClass>" +
											base_doclibrary.EventSinkClass.ToString() +
											"</EventSinkClass>" +
											"<EventSinkData>" +
											base_doclibrary.EventSinkData.ToString() +
											"</EventSinkData>";
										strMetaData += sEventHandlerInfo;
									}
									catch { }

									try
									{
										Int32 nDocLibAnonymousPermMask = (Int32)base_doclibrary.AnonymousPermMask;
										strMetaData += "<AnonymousPermissionMask>" + nDocLibAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
									}
									catch (System.Exception) { }

									GetAlerts(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY, 1000);
                                    if (GetQuickLaunchProperty(spList))
										strMetaData += "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

									// On SP2K7 the permissions are appended first and then
									// ForceCheckout; other versions get neither GetPermissions nor
									// the ForceCheckout element.
									if (GetSPVersion() == (int)SP_VERSION.SP2K7)
									{
										string strPermissions = "";
										GetPermissions(ref errExceptionMsg, base_doclibrary, ref strPermissions);
										if (strPermissions.Length > 0)
											strMetaData += strPermissions;
										//Get Force Checkout Property for V3 Document Libraries
										strMetaData += "<ForceCheckout>" + IsDocLibEnabledForceCheckout (ref spList) + "</ForceCheckout>";
									}
									else
									{
										GetListPermissions(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.DOC_LIBRARY);
									}
									GetListRssProperties(ref strMetaData, spList);
									GetListAdvancedSettings(ref strMetaData, spList);

									strMetaData += "</FolderMetaData>";
									strMetadataAux += '\0';
									byte[] docLibByteArray = (new UnicodeEncoding()).GetBytes(strMetaData);
									byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)docLibByteArray.Length);
									byte[] byteExtraMetadata = (new UnicodeEncoding()).GetBytes(strMetadataAux);
									folderData = new byte[byteMetadataLength.Length + docLibByteArray.Length + byteExtraMetadata.Length];
									byteMetadataLength.CopyTo(folderData, 0);
									docLibByteArray.CopyTo(folderData, byteMetadataLength.Length);
									byteExtraMetadata.CopyTo(folderData, byteMetadataLength.Length + docLibByteArray.Length);
									break;
								}
						}
					}
					else
					{
						// Lists that are not document libraries: InvalidType is rejected, and
						// every other template is backed up as a generic LIST with its template
						// name kept in m_currentOtherListTypeName.
						switch (spList.BaseTemplate)
						{
							case SPListTemplateType.InvalidType:
								{
									errExceptionMsg = String.Format("Invalid list type '{0}' for item '{1}' in web '{2}'", spList.BaseTemplate.ToString(), m_folderPath, m_spWeb.Url.ToString());
									return -1;
								}

							default:
								{
									m_currentListType = (int)GenericListTypes.LIST;
									m_currentOtherListTypeName = spList.BaseTemplate.ToString();

									strMetaData = "<FolderMetaData>";

									strMetaData += "<Type>" + spList.BaseTemplate.ToString() + "</Type>";
									strMetaData += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
									// BaseTemplate and BaseType are concatenated without ToString,
									// which still gives the enum name text.
									strMetaData = strMetaData + "<BaseTemplate>" + spList.BaseTemplate + "</BaseTemplate>";
									strMetaData = strMetaData + "<BaseType>" + spList.BaseType + "</BaseType>";
									strMetaData += "<ParentWebTemplateId>" + parentWebTemplateID + "</ParentWebTemplateId>";

									strMetaData += "<ReadSecurity>" + spList.ReadSecurity.ToString() + "</ReadSecurity>";
									strMetaData += "<WriteSecurity>" + spList.WriteSecurity.ToString() + "</WriteSecurity>";
									strMetaData += "<AllowMultipleResponses>" + spList.AllowMultiResponses.ToString() + "</AllowMultipleResponses>";
									// EnableVersioning appears only when GetListVersioning returns
									// true; no element is written when it is false.
									if (GetListVersioning(spList))
										strMetaData += "<EnableVersioning>" + true.ToString() + "</EnableVersioning>";
									strMetaData += "<EnableAttachments>" + spList.EnableAttachments.ToString() + "</EnableAttachments>";
									strMetaData += "<EnableModeration>" + spList.EnableModeration.ToString() + "</EnableModeration>";
									strMetaData += "<Hidden>" + spList.Hidden.ToString() + "</Hidden>";
									strMetaData += "<MultipleDataList>" + spList.MultipleDataList.ToString() + "</MultipleDataList>";
									strMetaData += "<Ordered>" + spList.Ordered.ToString() + "</Ordered>";
									strMetaData += "<ShowUser>" + spList.ShowUser.ToString() + "</ShowUser>";
									strMetaData += "<Direction>" + spList.Direction.ToString() + "</Direction>";
									strMetaData += "<RequestAccess>" + spList.Permissions.RequestAccess.ToString() + "</RequestAccess>";
									strMetaData += "<Description>" + SPEncode.HtmlEncode(spList.Description.ToString()) + "</Description>";

									// These helpers add the generic list's own property groups in
									// place of the library-only ones such as
									// GetDocLibAdvancedProperties.
									GetListAdvancedProperties(ref strMetaData, spList);
									GetAudienceTargetingSetting(ref strMetaData, spList);
									GetMiscellaneousProperties(ref strMetaData, spList);

									try
									{
										Int32 nListAnonymousPermMask = (Int32)spList.AnonymousPermMask;
										strMetaData += "<AnonymousPermissionMask>" + nListAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
									}
									catch (System.Exception) { }

									GetUserDefinedListProperties(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.LIST);
									GetListWorkFlowAssociations(ref errExceptionMsg, ref strMetadataAux, spList, (int)GenericListTypes.LIST);
									// Alerts are gathered with the LIST type code here, after the
									// user-defined properties and workflow associations.
									GetAlerts(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.LIST, 1000);

                                    if (GetQuickLaunchProperty(spList))
										strMetaData += "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

									if (GetSPVersion() == (int)SP_VERSION.SP2K7)
									{
										string strPermissions = "";
										GetPermissions(ref errExceptionMsg, spList, ref strPermissions);
										if (strPermissions.Length > 0)
											strMetaData += strPermissions;
									}
									else
									{
										GetListPermissions(ref errExceptionMsg, ref strMetaData, spList, (int)GenericListTypes.LIST);
									}

									GetListRssProperties(ref strMetaData, spList);
									GetListAdvancedSettings(ref strMetaData, spList);

									strMetaData += "</FolderMetaData>";
									strMetadataAux += '\0';
									// Same three-part layout as the library branches: length
									// prefix, XML, then the auxiliary workflow block ending in
									// '\0'.
									byte[] listByteArray = (new UnicodeEncoding()).GetBytes(strMetaData);
									byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)listByteArray.Length);
									byte[] byteExtraMetadata = (new UnicodeEncoding()).GetBytes(strMetadataAux);
									folderData = new byte[byteMetadataLength.Length + listByteArray.Length + byteExtraMetadata.Length];
									byteMetadataLength.CopyTo(folderData, 0);
									listByteArray.CopyTo(folderData, byteMetadataLength.Length);
									byteExtraMetadata.CopyTo(folderData, byteMetadataLength.Length + listByteArray.Length);
									break;
								}
						}
					}
				}
				else
				{
					// Nested folders carry only their type and version. As in the view case, the
					// '\0' is inside the counted bytes and there is no auxiliary block.
					strMetaData = "<FolderMetaData><Type>Folder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
					strMetaData += '\0';

					byte[] utf8Encoded = (new UnicodeEncoding()).GetBytes(strMetaData);

					byte[] byteMetadataLength = BitConverter.GetBytes((UInt32)utf8Encoded.Length);
					folderData = new byte[byteMetadataLength.Length + utf8Encoded.Length];

					byteMetadataLength.CopyTo(folderData, 0);
					utf8Encoded.CopyTo(folderData, byteMetadataLength.Length);
				}
			}
			catch (System.Exception e)
			{
				// Any exception from the branches above, including the SharePoint lookups and
				// calls to BackupArea or BackupWeb, is reported as its full ToString text with -1.
				errExceptionMsg = e.ToString();
				return -1;
			}
			// The library, list and nested-folder branches reach this line by leaving their switch
			// or else block rather than returning directly.
			return 0;
		}
	}
}
