using System;
using System.Collections;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using SPDocInterface;
using ManagedLogging;

namespace SP2K3DocServer
{
	// State of one restore job and the helpers the SPRestore partials share.
	public partial class SPRestore : ISPRestore
	{
		// gallery folder names that IsStandardTemplateGallery skips besides the template type names
		protected const string sSiteTemplateGallery = "Site Template Gallery";
		protected const string sWebPartGallery = "Web Part Gallery";
		protected const string sMasterPageGallery = "Master Page Gallery";
		protected const string sListTemplateGallery = "List Template Gallery";
		// folder paths of the two pseudo folders that the backup writes beside the lists
		protected const string WEB_METADATA_FILES = CVConstants.kWebMetaDataFiles;
		protected const string AREA_LISTINGS = CVConstants.kAreaListings;
		// read-only item fields whose backed-up values are written back all the same
		protected static readonly string[] strArrayItemReadOnlyProperties = { "Created", "Modified", "Created By", "Modified By" };

		// the parts of a "title<sep>name" folder path that GetFolderNameOrTitleFromPath returns
		protected enum enumSPE25Constants
		{
			enumSPDocFolderName = 100,
			enumSPSitePath = 101
		}

		protected string m_sAppName;
		protected string m_sBaseDirectory;
		protected string m_sInstance;
		protected int m_iAppTypeId;
		protected long m_lJobID;
		protected int m_iDebugLevel;
		protected string m_sUserName;
		protected string m_sPassword;
		protected string m_strStagingDir;
		protected long m_nLargeFileSizeThresholdVal;
		protected string m_asciiSepFileNameVersionString;
		protected bool m_bEBSMode = ManagedUtils.Utils.IsEBSMode();
		protected bool m_bDMMode = false;
		protected bool m_bSkipIfExist;
		protected bool m_bIsRestoreOutOfPlace;
		protected bool m_bAddDocWithFPRPC;
		protected bool m_bRestoreViewToolbar;
		protected bool m_bIsEnableXmlModification;
		protected bool m_bIsUseOMAPIForRestore;
		protected bool m_bIsEnableItemTitleCheck;
		protected int iWaitForXmlModification;
		protected string m_sOutOfPlaceRestoreWebCreated = "";
		protected string m_sStubFileContents;
		protected bool m_bDDBackup = false;
		protected bool m_bDDRestoreWorkflowAssoc = false;
		protected int m_ItemSPVersion;

		protected SPList m_otherList;
		protected bool m_bOtherListExists = false;
		protected SPListTemplateType m_otherListTemplateType;
		protected SPListItem m_listItem;
		protected SPList m_viewList;
		protected SPViewCollection m_views;
		protected XmlNodeList m_webPermissions;
		protected XmlNodeList m_listPermissions;
		// restored folders and root webs of this job, and "displayName:listGuid" -> internal field name
		protected Hashtable m_htCachedFolderPaths = new Hashtable();
		protected Hashtable m_htCachedWebFolderPaths = new Hashtable();
		protected Hashtable m_htFieldInternalNames = new Hashtable();

		// to check what version it is during runtime
		protected virtual int GetSPVersion()
		{ return 2; }

		/// <summary>
		/// Splits a backed-up "title&lt;0x0E&gt;name" folder path: type 100 gives the name part (with its
		/// sub folders), 102 the title part with the sub folders, any other type the title part. The
		/// title part gets back the '\' and '/' that the backup replaced by 0x11 and 0x0F.
		/// </summary>
		protected string GetFolderNameOrTitleFromPath(string strFolderNameCombo, int type)
		{
			int sepIndex = strFolderNameCombo.LastIndexOf('\x0E');
			if (sepIndex < 0)
				return strFolderNameCombo;
			string path = strFolderNameCombo.Substring(0, sepIndex);
			string folderName = strFolderNameCombo.Substring(sepIndex + 1);
			if (type == PDBStruct.URLFolderType.eSPFolder)
				return folderName;
			if (type == 102)
			{
				int index = folderName.IndexOf("\\");
				if (index == -1)
					index = folderName.IndexOf("/");
				if (index > -1)
					path += folderName.Substring(index);
			}
			return path.Replace('\x11', '\\').Replace('\x0F', '/');
		}

		// the site URL relative to its virtual server ("sites/team" for http://server/sites/team), null for a root or bad URL
		protected string GetServerBasedSiteUrl(string sUrl)
		{
			try
			{
				string path = new Uri(sUrl).AbsolutePath.Trim('/');
				return path.Length == 0 ? null : path;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// login of the account the agent runs as, null when it cannot be read
		protected string GetCurrentProcessOwner()
		{
			try
			{
				return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes one backed-up field value into the item, converted to the field's type. The field is
		/// addressed by its internal name, or by its title when no internal name is given.
		/// </summary>
		protected void addListItemField(SPListItem item, string sFieldTitle, string sFieldName, string sValue, string sFieldType)
		{
			SetListItemProperty(item, sFieldTitle, sFieldType, sValue, sFieldName);
		}

		protected virtual int SetListItemProperty(SPListItem item, string sFieldTitle, string sFieldType, string sValue, string sFieldName)
		{
			string sField = (sFieldName == null || sFieldName.Length == 0) ? sFieldTitle : sFieldName;
			switch (sFieldType)
			{
				case "Number":
				case "Currency":
					item[sField] = Convert.ToDouble(sValue);
					break;
				case "Integer":
					item[sField] = Convert.ToInt32(sValue);
					break;
				case "Boolean":
					item[sField] = Convert.ToBoolean(sValue);
					break;
				case "DateTime":
					item[sField] = Convert.ToDateTime(sValue);
					break;
				case "Lookup":
				case "User":
					// "id;#value": the id is what the list stores
					int pos = sValue.IndexOf(";#");
					item[sField] = pos > -1 ? (object)Convert.ToInt32(sValue.Substring(0, pos)) : sValue;
					break;
				default:
					item[sField] = sValue;
					break;
			}
			return 0;
		}

		// The 2003 server has no minor versions, content types, workflows, ratings or publishing: the
		// 2007/2010 classes override these.
		protected virtual bool GetMinorVersioningStatus(SPList list)
		{
			return false;
		}

		protected virtual void SetMinorVersioningStatus(ref SPList list)
		{
		}

		protected virtual void UnpublishDoc(ref SPFile file, string strComment)
		{
		}

		protected virtual int AddContentTypes(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int nField)
		{
			errExceptionMsg = "Content types are not supported by this server version.";
			return -1;
		}

		protected virtual int AddRatingFeature(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int nField)
		{
			errExceptionMsg = "Ratings are not supported by this server version.";
			return -1;
		}

		protected virtual int SetSPWorkFlows(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData, int listType, string workflowAssociation)
		{
			return 0;
		}

		protected virtual SPViewCollection.SPViewType GetViewType(string strViewType)
		{
			switch (strViewType.ToLower())
			{
				case "html":
					return SPViewCollection.SPViewType.Html;
				case "grid":
					return SPViewCollection.SPViewType.Grid;
				case "calendar":
					return SPViewCollection.SPViewType.Calendar;
				default:
					return (SPViewCollection.SPViewType)(-1);
			}
		}

		// Gives the library that holds the folder the document template saved with the backup ("NONE": it had none).
		protected void SetListTemplateUrl(ref string errExceptionMsg, Hashtable htCachedMetaData, SPFolder spfolder)
		{
			string sTemplateUrl = (string)htCachedMetaData["ListDocumentTemplateUrl"];
			if (sTemplateUrl == null || sTemplateUrl.CompareTo("NONE") == 0)
				return;
			try
			{
				SPDocumentLibrary docLib = spfolder.ParentWeb.Lists[spfolder.ContainingDocumentLibrary] as SPDocumentLibrary;
				if (docLib != null && docLib.DocumentTemplateUrl != SPEncode.HtmlDecode(sTemplateUrl))
				{
					docLib.DocumentTemplateUrl = SPEncode.HtmlDecode(sTemplateUrl);
					docLib.Update();
				}
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
			}
		}

		/// <summary>
		/// Adds the web's backed-up users (User_n_*) to the web, each in the roles (User_n_RoleType_m)
		/// it had. A user that cannot be added is logged and skipped.
		/// </summary>
		protected int addWebUsers(ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPWeb web)
		{
			int nUsers = Convert.ToInt32((string)htCachedMetaData["TotalUsers"]);
			for (int i = 0; i < nUsers; i++)
			{
				string sLogin = SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("User_{0}_LoginName", i)]);
				string sEmail = SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("User_{0}_Email", i)]);
				string sName = SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("User_{0}_Name", i)]);
				string sNotes = SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("User_{0}_Notes", i)]);
				int nRoles = Convert.ToInt32((string)htCachedMetaData[string.Format("Total_User_{0}_RoleTypes", i)]);
				try
				{
					if (nRoles == 0)
						web.SiteUsers.Add(sLogin, sEmail, sName, sNotes);
					for (int j = 0; j < nRoles; j++)
						web.Roles[(string)htCachedMetaData[string.Format("User_{0}_RoleType_{1}", i, j)]].AddUser(sLogin, sEmail, sName, sNotes);
				}
				catch (Exception e)
				{
					errExceptionMsg = e.ToString();
					EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
						String.Format("Could not add user '{0}': '{1}'", sLogin, e.Message));
				}
			}
			return 0;
		}

		/// <summary>
		/// Puts back the web's roles (Role_n_*: missing ones are created, the others get the backed-up
		/// rights) with their users, and the members of its site groups (Group_n_*) that exist.
		/// </summary>
		protected virtual int addWebPermissions(ref string errExceptionMsg, Hashtable htCachedMetaData, SPWeb web)
		{
			try
			{
				int nRoles = Convert.ToInt32((string)htCachedMetaData["TotalRoles"]);
				for (int i = 0; i < nRoles; i++)
				{
					string sRole = SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Role_{0}_Name", i)]);
					SPRights rights = (SPRights)Enum.Parse(typeof(SPRights), (string)htCachedMetaData[string.Format("Role_{0}_PermissionMask", i)]);
					SPRole role;
					try
					{
						role = web.Roles[sRole];
						role.PermissionMask = rights;
						role.Update();
					}
					catch (SPException)
					{
						web.Roles.Add(sRole, SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Role_{0}_Description", i)]), rights);
						role = web.Roles[sRole];
					}
					int nUsers = Convert.ToInt32((string)htCachedMetaData[string.Format("Total_Role_{0}_Users", i)]);
					for (int j = 0; j < nUsers; j++)
						role.AddUser(web.SiteUsers[SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Role_{0}_User_{1}_LoginName", i, j)])]);
				}

				int nGroups = Convert.ToInt32((string)htCachedMetaData["TotalGroups"]);
				for (int i = 0; i < nGroups; i++)
				{
					SPGroup group = web.SiteGroups[SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Group_{0}_Name", i)])];
					int nUsers = Convert.ToInt32((string)htCachedMetaData[string.Format("Total_Group_{0}_Users", i)]);
					for (int j = 0; j < nUsers; j++)
						group.AddUser(web.SiteUsers[SPEncode.HtmlDecode((string)htCachedMetaData[string.Format("Group_{0}_User_{1}_LoginName", i, j)])]);
					group.Update();
				}
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				return -1;
			}
			return 0;
		}
	}
}
