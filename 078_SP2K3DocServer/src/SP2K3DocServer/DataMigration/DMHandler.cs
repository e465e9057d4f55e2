/*
 * Moves SharePoint documents and single versions out of their document library, either replacing a
 * file with a short stub or deleting it, and records each stubbed item in a SQLite database
 * through DBInterface. MigrateDocument handles one item per call. It reopens the site and web when
 * they change, checks that the file exists, is not checked out and is not newer than the job's
 * reference time, and adds the Archived and Stub boolean fields once per list. It then calls
 * AddItemToSharePoint or DeleteItemFromSharePoint, and finally PopulateStubDatabase. ShouldMigrate
 * works out beforehand whether an item is already a stub or already recorded. Other routines list
 * and prune the stub records and clear the flags on a recalled file. The instance keeps the open
 * SPSite and SPWeb, the last site, web and list seen, and the current document's path between
 * calls, so items are handled one after another on one instance.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Threading;
using ManagedLogging;

namespace SP2K3DocServer.DataMigration
{
	/// <summary>
	/// Holds one migration job's settings and the SharePoint and database handles its methods
	/// share; most methods report success as 0 and failure as -1, with the exception text in
	/// errExceptionMsg.
	/// </summary>
	public class DMHandler
	{
		/// <summary>
		/// Job number, written as text into the JobId column of every record that
		/// PopulateStubDatabase inserts.
		/// </summary>
		private long m_nJobID = 0;
		/// <summary>
		/// Cut-off time in UTC, converted from Unix seconds in the constructor; an unversioned file
		/// modified after it is refused by MigrateDocument and IsFileModifiedSinceArchiving.
		/// </summary>
		private DateTime m_referenceTime;
		/// <summary>
		/// When true, MigrateDocument replaces unversioned files with stubs and records them in the
		/// database; when false it deletes the item and writes no record.
		/// </summary>
		private bool m_bCreateStubs = false;
		/// <summary>
		/// Database wrapper used by every query and insert here; it must be assigned through
		/// DBAccess before any of those methods run.
		/// </summary>
		protected DBInterface m_pDBAccess;
		//Datamigration Vars
		protected Microsoft.SharePoint.SPWeb m_spWeb = null;
		/// <summary>
		/// Site and web opened by OpenSiteAndWeb and replaced whenever MigrateDocument sees a new
		/// site or web URL; the web is left with AllowUnsafeUpdates on.
		/// </summary>
		protected Microsoft.SharePoint.SPSite m_spSite = null;
		/// <summary>
		/// Switches ShouldMigrate to reading the archive flag through ManagedUtils, and in
		/// MigrateDocument skips the field setup and ignores a failed database insert.
		/// </summary>
		protected bool m_bEBSMode = false;
		/// <summary>
		/// Set by each MigrateDocument call to whether its site URL differs from the previous
		/// call's.
		/// </summary>
		protected bool m_bSiteChanged = false;
		//We would create a sql lite db to populate the information
		protected bool m_bPopulateSqlLiteDb = false;
		private int m_nRecordCount = 200; //Number of recrds to process at a time (default 200 records)
		/// <summary>
		/// Written by MigrateDocument with the site URL argument and by ShouldMigrate in EBS mode
		/// with the site collection URL, so both methods compare against whichever wrote last.
		/// </summary>
		protected string m_previousSite = "";
		protected string m_previousWeb = "";
		/// <summary>
		/// GUID of the last list whose fields were prepared; MigrateDocument skips field setup
		/// while items keep coming from this list.
		/// </summary>
		protected string m_previousListGuid = "";
		/// <summary>
		/// Backslash-joined path of the current document, built in MigrateDocument and stored by
		/// PopulateStubDatabase, so the two must run in that order for the same item.
		/// </summary>
		protected string m_sFilePath = "";
		/// <summary>
		/// Single byte that splits a folder's name from its title in the combined folder strings
		/// read by GetFolderNameOrTitleFromPath.
		/// </summary>
		protected byte[] m_sepNameTitleBytes = { 0x0E };

		public DBInterface DBAccess
		{
			get { return m_pDBAccess; }
			set { m_pDBAccess = value; }
		}
		public int RecordsToProcessAtATime
		{
			get { return m_nRecordCount; }
			set { m_nRecordCount = value; }
		}
		/// <summary>
		/// Also decides whether AddHiddenDateField does anything and whether
		/// IsFileModifiedSinceArchiving reads the CVModifiedTime column first.
		/// </summary>
		public bool EBSMode
		{
			get { return m_bEBSMode; }
			set { m_bEBSMode = value; }
		}

		/// <summary>
		/// Reports the library's Require Check Out setting; callers check the file out before
		/// editing its item when this is true.
		/// </summary>
		public static bool IsDocLibSetToForceCheckOutV3(Microsoft.SharePoint.SPDocumentLibrary docLib)
		{
			return docLib.ForceCheckout;
		}

		/// <summary>
		/// Only sets the job fields; the database wrapper, EBS mode and record count are set
		/// afterwards through the properties.
		/// </summary>
		public DMHandler(long nJobID, bool createStubs, uint referenceTime)
		{
			m_nJobID = nJobID;
			m_bCreateStubs = createStubs;
			m_referenceTime = UnixTimeToDateTime(referenceTime);
		}

		/// <summary>
		/// Converts Unix seconds to a UTC DateTime by shifting them onto the Windows file-time
		/// scale and passing that to DateTime.FromFileTimeUtc.
		/// </summary>
		public static DateTime UnixTimeToDateTime(uint unixTime)
		{
			ulong kNs100TimeConversionFactor = 10000000;
			// Seconds between the two epochs: (369 × 365 + 89) days = 134774 days, and × 86400 =
			// 11644473600 seconds.
			ulong kTimeAdjust = (((ulong)369 * 365) + 89) * 24 * 3600;
			// The sum is counted in 100-nanosecond ticks, the unit FromFileTimeUtc expects. For
			// unixTime 0 it is 116444736000000000, which gives midnight 1 January 1970 UTC. The
			// largest uint input still fits in a long.
			ulong nanoSecondsSince1601 = (kNs100TimeConversionFactor * unixTime) + (kTimeAdjust * kNs100TimeConversionFactor);
			return DateTime.FromFileTimeUtc((long)nanoSecondsSince1601);
		}

		/// <summary>
		/// Turns a string into its UTF-8 bytes joined by cSeperator. ASCII bytes are written as
		/// themselves, and bytes above 127 as their decimal value. For example, "a" followed by "é"
		/// gives "a", sep, "195", sep, "169". Empty input gives an empty result, and the method
		/// always returns true.
		/// </summary>
		public static bool EncodeString(string sInStr, char cSeperator, out string sOutStr)
		{
			// To convert a string array to UTF-8 byte array
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			byte[] binaryData = encoding.GetBytes(sInStr);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < binaryData.GetLength(0); i++)
			{
				if (i > 0)
					sb.Append(cSeperator);
				// Bytes over 127 always print as three digits, so DecodeString can tell them from
				// one-character ASCII pieces.
				if (binaryData[i] > 127)
				{
					sb.Append(binaryData[i]);
				}
				else
				{
					// A single quote is written twice, the same doubling SQL text literals use.
					if(binaryData[i] == '\'')
						sb.Append('\'');
					sb.Append((char)binaryData[i]);
				}
			}
			sOutStr = sb.ToString();
			return true;
		}

		/// <summary>
		/// Rebuilds a string from pieces joined by cSeperator. A piece longer than one character is
		/// parsed as a decimal byte, and a one-character piece gives that character's code. The
		/// bytes are then read as UTF-8. For example, "a", sep, "195", sep, "169" gives "a"
		/// followed by "é". An empty piece, such as the one from empty input, throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static bool DecodeString(string sInStr, char cSeperator, out string sOutStr)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string s = sInStr;
			string[] arr = s.Split(cSeperator);
			byte[] bArray = new byte[arr.GetLength(0)];
			for (int iter = 0; iter < arr.GetLength(0); iter++)
			{
				// Convert.ToByte throws on text that is not a number from 0 to 255; nothing here
				// catches it.
				if (arr[iter].Length > 1)
					bArray[iter] = System.Convert.ToByte(arr[iter]);
				else
					bArray[iter] = (byte) arr[iter][0];
			}
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			sOutStr = encoding.GetString(bArray);
			return true;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQLite literal: O'Neil becomes
		/// O''Neil. Null is passed through as null.
		/// </summary>
		private static string EscapeSqlText(string sValue)
		{
			if (sValue == null)
				return null;
			return sValue.Replace("'", "''");
		}

		/// <summary>
		/// True only when the text parses as a long, so it can be put unquoted into a SQL
		/// statement.
		/// </summary>
		private static bool IsNumericId(string sValue)
		{
			long nValue;
			return long.TryParse(sValue, out nValue);
		}

		//-------
		//Get the SP File object
		//-------

		///<summary>Return -1 for error</summary>
		public static int GetSPFileObject(ref string errExceptionMsg, string strListId, string strFileUrl, string strFileName, string strIsVersioned, Microsoft.SharePoint.SPWeb spwCurr, ref Microsoft.SharePoint.SPFileVersionCollection spVersions, ref Microsoft.SharePoint.SPFile spFile)
		{
			try
			{
				string sFolderPath = "";
				// The folder is everything before the last slash of strFileUrl. A URL with no
				// slash gives an empty folder path, which GetFolder takes relative to the web.
				int pos = strFileUrl.LastIndexOf("/");
				if (pos > -1)
					sFolderPath = strFileUrl.Substring(0, pos);

				Microsoft.SharePoint.SPFolder dstFolder = spwCurr.GetFolder(sFolderPath);
				Microsoft.SharePoint.SPFileCollection spFiles = dstFolder.Files;
				// The file URL is rebuilt from the folder's own Url and strFileName, so only the
				// folder part of the incoming URL matters.
				strFileUrl = dstFolder.Url + "/" + strFileName;

				spFile = spFiles[strFileUrl];

				// The version collection is filled only for "1"; for any other value spVersions is
				// left as the caller passed it.
				if (strIsVersioned == "1")
				{
					spVersions = spFile.Versions;
				}
			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// In this class it changes nothing and returns true, so callers always take the branch
		/// that writes the field and never log the failure message.
		/// </summary>
		protected static bool UpdateFieldReadOnlyProperty(ref string errExceptionMsg, ref Microsoft.SharePoint.SPField spField, bool spFieldValue)
		{
			return true;
		}
		
		/// <summary>
		/// Deletes the whole file when it is unversioned, otherwise only the version with the given
		/// label. If the delete throws, it returns -1 and the error text is left in
		/// errExceptionMsg.
		/// </summary>
		public virtual int DeleteItemFromSharePoint(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, ref Microsoft.SharePoint.SPFileVersionCollection spFileVersionCollection, string strListGuid, string strWebUrl, string strFileUrl, string strFileName, string strVersion, string strIsVersioned)
		{
			Microsoft.SharePoint.SPFile spFile = null;
			if (DMHandler.GetSPFileObject(ref errExceptionMsg, strListGuid, strFileUrl, strFileName, strIsVersioned, web, ref spFileVersionCollection, ref spFile) < 0)
			{
				return -1;
			}
			try
			{
				// Only "0" deletes the whole file; any other value goes to the version branch,
				// which relies on the collection GetSPFileObject filled.
				if (strIsVersioned == "0")
				{
					// Deleting through the parent folder's collection by the file's own Url
					// removes the file and all of its history.
					Microsoft.SharePoint.SPFileCollection spFiles = spFile.ParentFolder.Files;
					spFiles.Delete(spFile.Url);
				}
				else
				{

					spFileVersionCollection.DeleteByLabel(strVersion); // this is the version number of version file
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				// spFile was set by GetSPFileObject before this try, so its Title can be logged
				// here.
				EvEventLogger.Instance.DebugLvl(2, "DeleteItemFromSharePoint", "Coudl not delete file {0}", spFile.Title);
				return -1;
			}
			return 0;
		}

		//------
		//Add Item back to SharePoint Document Library
		//------
		public virtual int AddItemToSharePoint(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, ref string sPrevVersion, string strListGuid, string strWebUrl, string strFolderUrl, string strFileUrl, string strDecodedFileName, string strVersion, string strIsVersioned, string strMigrateData, int nGivenFileSize)
		{
			try
			{
				// An empty stub text is replaced by a fixed default so the new file never has zero
				// bytes.
				if (string.IsNullOrEmpty(strMigrateData))
					strMigrateData = "The file has been archived";
				// A malformed GUID throws here and is reported through the outer catch as -1.
				Guid theGuid = new Guid(strListGuid);

				// A library with versioning on gets no stub; clearing m_bPopulateSqlLiteDb makes
				// MigrateDocument skip the database record for this item while still returning 0.
				if (docLib.EnableVersioning)
				{
					m_bPopulateSqlLiteDb = false;
					return 0;
				}

				Microsoft.SharePoint.SPFolder folder = web.GetFolder(strFolderUrl);
				string path = folder.Url + "/" + strDecodedFileName;
				// Overwrites the document with the stub text encoded as UTF-16, so the original
				// content is gone from the library after this call.
				spFile = folder.Files.Add(path, new System.Text.UnicodeEncoding().GetBytes(strMigrateData), true);

				// The library is fetched again from the new file's folder so the field work below
				// uses the list that holds the stub.
				theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
				docLib = spFile.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;

				Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
				Microsoft.SharePoint.SPField spField = null;
				bool bAlreadyExists = false;
				// The field lookup throws when Stub is missing, so an exception here means the
				// field must be added.
				try
				{
					spField = fieldCollect["Stub"];
					bool bMandatory = spField.Required;
					bAlreadyExists = true;
				}
				catch (Exception)
				{
				}
				try
				{
					if (!bAlreadyExists)
					{
						fieldCollect.Add("Stub", Microsoft.SharePoint.SPFieldType.Boolean, false);
						spField = fieldCollect["Stub"];
					}
				}
				catch (Exception exc)
				{
					errExceptionMsg = exc.ToString();
					return -1;
				}

				folder = web.GetFolder(strFolderUrl);
				docLib = folder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;

				// The Stub and Archived flags are written inside the TemporaryVersioningDisabler
				// scope. Its DocumentLibrary is set to a freshly fetched library before the scope
				// ends.
				using (TemporaryVersioningDisabler disableVersions = new TemporaryVersioningDisabler(docLib))
				{
					if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
					{
						spFile.Item["Stub"] = true;
						spFile.Item["Archived"] = true;
						spFile.Item.Update();

						// Refetched after Item.Update so the disabler holds a library object that
						// reflects the update.
						disableVersions.DocumentLibrary = spFile.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
					}
					else
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Stub' field property: '{0}'", errExceptionMsg);
				}
				// Hands the caller the UI version number one below the stub's.
				sPrevVersion = (spFile.UIVersion - 1).ToString();

				if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
					EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Stub' field property: '{0}'", errExceptionMsg);
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// A field exists when the collection's indexer returns it; any exception from the lookup
		/// counts as absent.
		/// </summary>
		private bool IsFieldExist(Microsoft.SharePoint.SPFieldCollection fieldCollect, string sFieldName)
		{
			bool bAlreadyExists = false;
			try
			{
				Microsoft.SharePoint.SPField spField = fieldCollect[sFieldName];
				bAlreadyExists = true;
			}
			catch (Exception)
			{
				bAlreadyExists = false;
			}
			return bAlreadyExists;
		}

		/// <summary>
		/// Adds a hidden text column named CVModifiedTime, which IsFileModifiedSinceArchiving reads
		/// in EBS mode. Outside EBS mode it returns 0 at once.
		/// </summary>
		private int AddHiddenDateField(ref string errExceptionMsg, Microsoft.SharePoint.SPDocumentLibrary docLib)
		{
			if (m_bEBSMode == false)
				return 0;

			bool bAlreadyExists = false;

			Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
			bAlreadyExists = IsFieldExist(fieldCollect, "Stub");
			try
			{
				if (!bAlreadyExists)
				{
					// Hidden with CanToggleHidden, so the column stays out of forms but can still
					// be read from the item.
					string strXmlField = "<Field DisplayName=\"CVModifiedTime\" Type=\"Text\" Required=\"FALSE\" Name=\"CVModifiedTime\" CanToggleHidden=\"TRUE\" Hidden=\"TRUE\"/>";
					fieldCollect.AddFieldAsXml(strXmlField);
					docLib.Update();
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// In this class it does nothing and reports success.
		/// </summary>
		virtual public int ActivateEventHandlerFeature(ref string errExceptionMsg, string sWebUrl)
		{
			return 0;
		}

		/// <summary>
		/// In this class it sets nothing and reports success.
		/// </summary>
		virtual public int SetArchivingFieldValues(ref string errExceptionMsg, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, Microsoft.SharePoint.SPFileVersion spVersion, bool bStubValue, bool bUseModifiedItemDate, string strVersion, bool bCheckOutIfRequired)
		{
			return 0;
		}

		/// <summary>
		/// Makes sure the library has the Archived and Stub boolean columns, each added with a
		/// description when missing. MigrateDocument calls it once per new list outside EBS mode. A
		/// failure to add either column returns -1.
		/// </summary>
		public int AddMigrationFieldsToDocumentLibrary(ref string errExceptionMsg, Microsoft.SharePoint.SPDocumentLibrary docLib)
		{
			Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
			Microsoft.SharePoint.SPField spField = null;
			bool bAlreadyExists = false;
			try
			{
				// A lookup that throws means Archived is missing; reading Required forces the
				// field object to be used.
				spField = fieldCollect["Archived"];
				bool bMandatory = spField.Required;
				bAlreadyExists = true;
			}
			catch (Exception)
			{
			}

			try
			{
				if (!bAlreadyExists)
				{
					// Added as not required so existing items stay valid without a value.
					fieldCollect.Add("Archived", Microsoft.SharePoint.SPFieldType.Boolean, false);
					spField = fieldCollect["Archived"];
					spField.Description = "PelveVel Internal Use.  Do Not Modify.";
					if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Archived' field property: '{0}'", errExceptionMsg);
					spField.Update();
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}

			// Reset so the Stub check starts fresh rather than seeing the Archived result.
			spField = null;
			bAlreadyExists = false;
			try
			{
				spField = fieldCollect["Stub"];
				bool bMandatory = spField.Required;
				bAlreadyExists = true;
			}
			catch (Exception)
			{
			}
			try
			{
				if (!bAlreadyExists)
				{
					fieldCollect.Add("Stub", Microsoft.SharePoint.SPFieldType.Boolean, false);
					spField = fieldCollect["Stub"];
					spField.Description = "PelveVel Internal Use.  Do Not Modify.";
					if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Stub' field property: '{0}'", errExceptionMsg);
					spField.Update();
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Sets Archived on one file's item inside a TemporaryVersioningDisabler scope. When the
		/// library is versioned, it swaps the caller's spFile for a fresh copy fetched by URL from
		/// strFolderUrl.
		/// </summary>
		protected virtual int EnableArchivedCheckBoxForFile(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, string strFolderUrl, string strFileUrl)
		{
			Guid theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
			bool bVersioning = docLib.EnableVersioning;
			string strTemp;

			strTemp = spFile.ParentFolder.ServerRelativeUrl;
			Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
			// The library passed to the disabler is fetched from the web by the file's library
			// GUID, not taken from the docLib parameter.
			using (TemporaryVersioningDisabler disableVersions = new TemporaryVersioningDisabler(web.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary))
			{
				spFile.Item["Archived"] = true;
				spFile.Item.Update();

				// After an update on a versioned library the old file object is replaced, and the
				// disabler gets the library again, before the scope ends.
				if (bVersioning)
				{
					strFileUrl = spFile.Url;
					Microsoft.SharePoint.SPFolder folder = web.GetFolder(strFolderUrl);
					Microsoft.SharePoint.SPFileCollection spFiles = folder.Files;
					spFile = spFiles[strFileUrl];
					theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
					disableVersions.DocumentLibrary = web.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
				}
			}
			return 0;
		}

		/// <summary>
		/// Makes sure the file's library has Archived and Stub columns, then sets Archived on the
		/// file. A newly created Archived column is also added to the default view. Errors while
		/// adding Archived are not caught here and reach the caller; Stub errors return -1.
		/// </summary>
		protected virtual int AddCheckBoxToSharePoint(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, ref Microsoft.SharePoint.SPFile spFile, string strFolderUrl, string strFileUrl)
		{
			Guid theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
			Microsoft.SharePoint.SPDocumentLibrary docLib = web.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
			bool bVersioning = docLib.EnableVersioning;
			string strTemp;

			strTemp = spFile.ParentFolder.ServerRelativeUrl;
			Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
			Microsoft.SharePoint.SPField spField = null;
			bool bAlreadyExists = false;

			try
			{
				spField = fieldCollect["Archived"];
				bool bMandatory = spField.Required;
				bAlreadyExists = true;
			}
			catch (Exception)
			{
			}

			// The view change runs only when Archived was just created, so the default view never
			// gets the column twice from this method.
			if (!bAlreadyExists)
			{
				fieldCollect.Add("Archived", Microsoft.SharePoint.SPFieldType.Boolean, false);
				spField = fieldCollect["Archived"];
				spField.Description = "PelveVel Internal Use.  Do Not Modify.";
				if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
					EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Archived' field property: '{0}'", errExceptionMsg);
				spField.Update();
				Microsoft.SharePoint.SPView viewDefault = docLib.DefaultView;
				Microsoft.SharePoint.SPViewFieldCollection viewFields = viewDefault.ViewFields;
				viewFields.Add(spField);
				viewDefault.Update();
			}

			spField = null;
			bAlreadyExists = false;
			try
			{
				spField = fieldCollect["Stub"];
				bool bMandatory = spField.Required;
				bAlreadyExists = true;
			}
			catch (Exception)
			{
			}
			try
			{
				if (!bAlreadyExists)
				{
					fieldCollect.Add("Stub", Microsoft.SharePoint.SPFieldType.Boolean, false);
					spField = fieldCollect["Stub"];
					spField.Description = "PelveVel Internal Use.  Do Not Modify.";
					if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Stub' field property: '{0}'", errExceptionMsg);
					spField.Update();
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}

			// The file may be checked out and checked in here, and the steps run inside the
			// disabler scope for the library.
			using (TemporaryVersioningDisabler disableVersions = new TemporaryVersioningDisabler(web.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary))
			{
				// Need to enforce check out state if Require Check box has been checked for document library
				bool bEnforcedCheckOut = false;
				bool bCheckOutFailed = false;
				// When the library requires check-out, the item can only be updated while checked
				// out. A file already checked out is used as it is.
				if (DMHandler.IsDocLibSetToForceCheckOutV3(docLib))
				{
					try
					{
						if (spFile.CheckOutStatus == Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
							spFile.CheckOut();
						bEnforcedCheckOut = true;
					}
					catch (Exception exc)
					{
						EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot add 'Archived' field to document '{0}' because: '{1}'", strFileUrl, exc.Message);
						// A failed check-out skips the item update entirely, but the method still
						// returns 0.
						bCheckOutFailed = true;
					}
				}

				if (!bCheckOutFailed)
				{
					if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
					{
						spFile.Item["Archived"] = true;
					}
					spFile.Item.Update();
					if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
						EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Archived' field property: '{0}'", errExceptionMsg);
					// Checks in with an empty comment only when the check-out requirement applied,
					// even if the file was already checked out before.
					if (bEnforcedCheckOut)
					{
						spFile.CheckIn("");
					}
				}

				// Same refetch as in EnableArchivedCheckBoxForFile, so the caller ends up with the
				// file object after the update.
				if (bVersioning)
				{
					// always assume that versioning will change updating the same file
					strFileUrl = spFile.Url;
					Microsoft.SharePoint.SPFolder folder = web.GetFolder(strFolderUrl);
					Microsoft.SharePoint.SPFileCollection spFiles = folder.Files;
					spFile = spFiles[strFileUrl];
					theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
					disableVersions.DocumentLibrary = web.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
				}
			}
			return 0;
		}

        #region internal routines

		/// <summary>
		/// Decides whether an item still needs migrating. It returns 0 to migrate, 1 when the
		/// SQLite database already has a matching record, 2 for an unversioned stub, 3 for a
		/// versioned stub and -1 on error. strIsVersioned "0" means spFile is used; any other value
		/// means spVersion is used.
		/// </summary>
		private int ShouldMigrate(ref string errExceptionMsg, ref int nOriginalVersion, Microsoft.SharePoint.SPFile spFile, Microsoft.SharePoint.SPFileVersion spVersion, string strIsVersioned, string strVersion, string strModifiedTime, string strFileUrl, string strWebUrl)
		{
			Guid theGuid;
			Microsoft.SharePoint.SPDocumentLibrary docLib = null;
			int nVersion = 0;
			bool bVersioning = false;
			bool bStub = false;
			string sFileName = "";
			string strWebVersion;
			string strMethod = "ShouldMigrate";

			// For a file the compared version is UIVersion; for a version it is the version's ID,
			// the same value GetVersionString(SPFileVersion) stores in the Version column.
			if (strIsVersioned == "0")
			{
				theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
				docLib = spFile.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
				nVersion = spFile.UIVersion;
				sFileName = spFile.Name;
			}
			else
			{
				bVersioning = true;
				theGuid = spVersion.File.ParentFolder.ContainingDocumentLibrary;
				docLib = spVersion.File.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
				nVersion = spVersion.ID;
				sFileName = spVersion.File.Name;
			}

			// Blob storage section (EBSMode)
			if (m_bEBSMode)
			{
				int nStatus = 0;
				// The external collector process is started once each time the site collection URL
				// changes from the one last stored in m_previousSite.
				strWebVersion = docLib.ParentWeb.Site.Url;
				if (m_previousSite != strWebVersion) // Detect new site and launch the garbage collector for it
				{
					EvEventLogger.Instance.DebugLvl(2, strMethod, "Launching {0} {1}", "EBSGarbageCollector.exe", strWebVersion);
					System.Diagnostics.Process.Start("EBSGarbageCollector.exe", strWebVersion);
				}
				m_previousSite = strWebVersion;
				try
				{
					// The flag is cleared and the content opened so that the call below reports
					// where this item's data lives. Exceptions from opening a stub are swallowed
					// on purpose.
					ManagedUtils.Utils.WrapSetEBSArchiveFlag(0); // Not likely to be necessary or useful, but no harm
					if (bVersioning)
						spVersion.OpenBinary();
					else
						spFile.OpenBinary();
				}
				catch { } // we expect exceptions if stub

				// 0 and 2 mean the content is still held and can be migrated, 1 means it was
				// already moved, and any other value is logged and treated as not a stub.
				nStatus = ManagedUtils.Utils.WrapGetEBSArchiveFlag();
				if (nStatus == 0)
				{
					EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Contents of File {0} are in SharePoint Database. Qualifies to be migrated", sFileName);
					bStub = false;
				}
				else if (nStatus == 2)
				{
					EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Contents of File {0} are in EBS content cache. Qualifies to be migrated", sFileName);
					bStub = false;
				}
				else if (nStatus == 1)
				{
					EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Contents of File {0} were already migrated to magnetic library. No need to migrate", sFileName);
					bStub = true;
				}
				else
				{
					EvEventLogger.Instance.DebugLvl(4, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Unexpected condition reached {0}, {1}", nStatus, sFileName);
				}
			}
			else
			{
				Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
				Microsoft.SharePoint.SPField spField = null;
				// Reads the Stub value from the version's properties or the file's item. Any
				// exception, such as a missing column or an empty value, leaves bStub false.
				try
				{
					spField = fieldCollect["Stub"];
					bool bMandatory = spField.Required;
					if (bVersioning)
					{
						object objC = spVersion.Properties["Stub"];
						if (objC != null && System.Convert.ToBoolean(objC) == true)
						{
							bStub = true;
						}
					}
					else
					{
						if ((bool)spFile.Item["Stub"] == true)
						{
							bStub = true;
						}
					}

				}
				catch (Exception exc)
				{
					exc.Message.ToString();
				}
			}


			// If the contents of the file (version) are already migrated to magnetic storage, then do not proceed to Magnetic Archive Section.
			if (bStub)
			{
				if (bVersioning)
					return 3; // No need to Archive again
				return 2; // No need to Archive again
			}


            
			// In EBS mode the duplicate check against SQLite is skipped and the item always
			// qualifies.
			if (m_bEBSMode)
			{
				return 0;	// If m_bEbsmMode then skip to EBS Archive Section
			}
            
			try
			{ // Magnetic Archive Section
				// Check in SQL LITE database for duplicates
				string strCondition;
				// Both queries join ItemInfo to ItemVersion on ID and match the URL-encoded file
				// and web URLs, as PopulateStubDatabase stores them. Versions also match on the
				// version number, and files on ModifiedTime, which must be in yyyy-MM-dd HH:mm:ss
				// form to match the stored text.
				if (bVersioning)
				{
					strCondition = String.Format
					   ("SELECT * From {0}, {1} WHERE {0}.{2}='{3}' AND {0}.{4}='{5}' AND {1}.{6}='{7}' AND {0}.{8} = {1}.{8}",
					   "ItemInfo", "ItemVersion", "FileUrl", EscapeSqlText(Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strFileUrl)), "WebUrl", EscapeSqlText(Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strWebUrl)), "Version", nVersion, "ID");
				}
				else
				{
					strCondition = String.Format
					   ("SELECT * From {0}, {1} WHERE {0}.{2}='{3}' AND {0}.{4}='{5}' AND {1}.{6}='{7}' AND {0}.{8} = {1}.{8}",
					   "ItemInfo", "ItemVersion", "FileUrl", EscapeSqlText(Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strFileUrl)), "WebUrl", EscapeSqlText(Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strWebUrl)), "ModifiedTime", EscapeSqlText(strModifiedTime), "ID");
				}
				// The query runs only while CVMutex.GetMutex has returned true; otherwise the
				// method returns -1 without querying.
				using (CVMutex lockMutex = new CVMutex())
				{
					if (lockMutex.GetMutex() != true)
					{
						return -1;
					}
					if (m_pDBAccess.Query(ref errExceptionMsg, strCondition, out Finisar.SQLite.SQLiteDataReader reader) < 0)
					{
						return -1;
					}
					bool bDuplicate = false;
					const int nRetryDelay = 1000; // milliseconds to wait between retries
					using (Finisar.SQLite.SQLiteDataReader dataReader = reader)
					{
						int retry_count = 0;
						// Reading the first row is enough to mark a duplicate. A SQLiteException
						// while reading is retried up to three times with one second between
						// tries; a fourth failure returns -1.
						while (true)
						{
							try
							{
								while (reader.Read())
								{
									string aFileId = reader["AFileId"].ToString();
									string commCellNumber = reader["CommCellNumber"].ToString();
									string commCellId = reader["CommCellId"].ToString();
									string groupNumber = reader["GroupNumber"].ToString();
									string offset = reader["Offset"].ToString();
									bDuplicate = true;
									break;
								}
								break;
							}
							catch (Finisar.SQLite.SQLiteException exc)
							{
								retry_count++;
								if (retry_count <= 3)
								{
									Thread.Sleep(nRetryDelay);
									errExceptionMsg = "Caught Exception in SQLiteDataReader::Read(). This could be timing issue, going to retry again retry count = " + retry_count.ToString();
									EvEventLogger.Instance.Debug(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
									continue;
								}
								// Otherwise, if retry count has exeeded the maximum (limits):
								retry_count = 0;
								errExceptionMsg = String.Format("SQLite Error: '{0}'", exc.ToString());
								return -1;
							}
						}
						reader.Close();
					}
					if (bDuplicate == false)
						return 0;
				}
			}
			catch (Finisar.SQLite.SQLiteException exc)
			{
				errExceptionMsg = String.Format("SQLite Error: '{0}'", exc.ToString());
				return -1;
			}
			return 1; // skip to next file
		}

		/// <summary>
		/// Marks every ItemVersion row with this ID and version as stubbed by setting IsStubbed to
		/// 1. nId is an int and goes in unquoted, while the version text is quote-escaped.
		/// </summary>
		private int AddToPostStubTable(ref string errExceptionMsg, int nId, string sVersion)
		{
			try
			{
				string strCondition = string.Format("UPDATE {0} SET {1} = 1 WHERE {2} = {3} AND {4} = '{5}'",
					"ItemVersion", "IsStubbed", "ID", nId, "Version", EscapeSqlText(sVersion));

				if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, strCondition) < 0)
				{
					return -1;
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Deletes ItemVersion rows whose ModifiedTime is more than iNumDays days before now, as
		/// SQLite's julianday counts it. With iNumDays 30, a row 31 days old is removed and one 29
		/// days old is kept. Zero or a negative number deletes nothing and returns 0.
		/// </summary>
		public int PruneStubsOlderThan(ref string errExceptionMsg, int iNumDays)
		{
			try
			{
				if (iNumDays > 0)
				{
					// The day count is an int, so it can be put into the statement as a number.
					string strCondition = string.Format("DELETE From {0} WHERE julianday('now')   - julianday({1}) > {2}",
					"ItemVersion", "ModifiedTime", iNumDays);

					if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, strCondition) < 0)
					{
						return -1;
					}
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Deletes every ItemVersion row carrying the given AFileId.
		/// </summary>
		private int DeleteFromPostStubTable(ref string errExceptionMsg, string strAFileId)
		{
			try
			{
				// The id is put into the statement unquoted, so anything that is not a whole
				// number is refused with -1 before any SQL is built.
				if (!IsNumericId(strAFileId))
				{
					errExceptionMsg = "Invalid aFileId.";
					return -1;
				}

				string strCondition = string.Format("DELETE From {0} WHERE {1} = {2}",
					"ItemVersion", "AFileId", strAFileId);

				if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, strCondition) < 0)
				{
					return -1;
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// In this class it changes nothing on the list and reports success.
		/// </summary>
		protected virtual int CheckAndEnableRecallMenuForPicLib(ref string errExceptionMsg, ref Microsoft.SharePoint.SPList list)
		{
			return 0;
		}

		#endregion

		#region public routines

		/// <summary>
		/// Lists each distinct AFileId, CommCellNumber and GroupNumber combination in ItemVersion
		/// as XML. The root is StubCollection, with one Stub child per row numbered by an ID
		/// attribute from 0 upward. An empty table gives a root with no children. PrunePostStub
		/// reads the same shape back.
		/// </summary>
		public int GetAFileIdsFromPostStub(ref string errExceptionMsg, ref SPDocInterface.IXMLHelper fileIds)
		{
			try
			{
				string strCondition = string.Format("SELECT DISTINCT {0}, {1}, {2} From {3}",
					"AFileId", "CommCellNumber", "GroupNumber", "ItemVersion"); // No need to query a  field 'CommMediaFileId' 

				using (CVMutex lockMutex = new CVMutex())
				{
					if (lockMutex.GetMutex() != true)
					{
						return -1;
					}
					if (m_pDBAccess.Query(ref errExceptionMsg, strCondition, out Finisar.SQLite.SQLiteDataReader reader) < 0)
					{
						return -1;
					}
					// A new XMLHelper replaces whatever the caller passed in, and it is created
					// only after the query has succeeded.
					fileIds = new SP2K3DocServer.XMLUtil.XMLHelper();

					System.Xml.XmlNode s1 = fileIds.CreateRoot("StubCollection");
					if (s1 == null)
					{
						errExceptionMsg = "Error: Failed to create root XML node.";
						return -1;
					}
					System.Xml.XmlNode node;
					string aFileId = "";
					string commCellNumber = "";
					string groupNumber = "";
					int id = 0;
					using (Finisar.SQLite.SQLiteDataReader dataReader = reader)
					{
						while (reader.Read())
						{
							node = fileIds.AppendChildNode(s1, "Stub");
							fileIds.SetAttribute(node, "ID", id.ToString());
							aFileId = reader["AFileId"].ToString();
							commCellNumber = reader["CommCellNumber"].ToString();
							groupNumber = reader["GroupNumber"].ToString();
							fileIds.CreateChildElement(node, "AfileIdentifier", aFileId);
							fileIds.CreateChildElement(node, "GroupIdentifier", groupNumber);
							fileIds.CreateChildElement(node, "CommCellNumber", commCellNumber);
							id++;
						}
					}
					reader.Close();
				}
			}
			catch (Finisar.SQLite.SQLiteException exc)
			{
				errExceptionMsg = String.Format("SQLite Error: '{0}'", exc.ToString());
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Takes XML in the form GetAFileIdsFromPostStub produces, deletes the ItemVersion rows for
		/// every listed AFileId that is present, then deletes ItemInfo rows that no version still
		/// references. Null input returns -1, and input with no root returns 0.
		/// </summary>
		public int PrunePostStub(ref string errExceptionMsg, ref SPDocInterface.IXMLHelper fileIds)
		{
			string aFileId = "";

			if (fileIds == null)
			{
				return -1;
			}

			System.Xml.XmlNode s1 = fileIds.GetRootNode();
			if (s1 == null)
			{
				// no aFileIds passed so nothing to prune
				return 0;
			}

			try
			{
				aFileId = "";

				// get list of aFileIds
				System.Collections.ArrayList deleteAFileIds = new System.Collections.ArrayList();
				System.Collections.ArrayList incomingAFileIds = new System.Collections.ArrayList();
				// Each child must have an AfileIdentifier element; the first child without one
				// stops the whole call with -1 before anything is queried or deleted.
				System.Collections.IEnumerator nodes = fileIds.GetChildren(s1);
				while (nodes != null && nodes.MoveNext())
				{
					System.Xml.XmlNode currNode = (System.Xml.XmlNode)nodes.Current;
					try
					{
						aFileId = currNode.SelectSingleNode("AfileIdentifier").InnerText;
					}
					catch (Exception)
					{
						errExceptionMsg = "Missing aFileId.";
						return -1;
					}
					incomingAFileIds.Add(aFileId);
				}


				string strCondition;
				// All ids are checked and looked up before any deletion, so an invalid id anywhere
				// in the list returns -1 with the database unchanged.
				foreach (object o in incomingAFileIds)
				{
					if (!IsNumericId(o.ToString()))
					{
						errExceptionMsg = "Invalid aFileId.";
						return -1;
					}
					// The lookup confirms the id is still in ItemVersion, so only ids present in
					// the table are queued for deletion.
					strCondition = String.Format("SELECT DISTINCT {0} From {1} WHERE {2} = {3}", "AFileId", "ItemVersion", "AFileId", o.ToString());
					using (CVMutex lockMutex = new CVMutex())
					{
						if (lockMutex.GetMutex() != true)
						{
							return -1;
						}
						if (m_pDBAccess.Query(ref errExceptionMsg, strCondition, out Finisar.SQLite.SQLiteDataReader reader) < 0)
							return -1;

						while (reader.Read())
						{
							aFileId = reader["AFileId"].ToString();
							if (o.ToString() == aFileId)
							{
								deleteAFileIds.Add(aFileId);
								break;
							}
						}
						reader.Close();
					}
				}

				// delete the matched aFileIds from ItemVersion
				if (deleteAFileIds.Count > 0)
				{
					foreach (object o in deleteAFileIds)
					{
						aFileId = o.ToString();
						if (DeleteFromPostStubTable(ref errExceptionMsg, aFileId) < 0)
						{
							return -1;
						}
					}
				}


				// delete all orphaned ItemInfo rows - any whose ID does not
				// exist on any ItemVersion row
				strCondition = String.Format("SELECT DISTINCT {0} From {1} ",
						"ID", "ItemVersion");
				// The hashtable holds every ID still used by a version row, so the ItemInfo pass
				// can test membership directly.
				System.Collections.Hashtable orphanedVersionIds = new System.Collections.Hashtable();
				System.Collections.ArrayList orphanedItemInfoIds = new System.Collections.ArrayList();

				// first gather the IDs still referenced by versions
				using (CVMutex lockMutex = new CVMutex())
				{
					if (lockMutex.GetMutex() != true)
					{
						return -1;
					}
					if (m_pDBAccess.Query(ref errExceptionMsg, strCondition, out Finisar.SQLite.SQLiteDataReader reader) < 0)
						return -1;

					while (reader != null && reader.Read())
					{
						if (!orphanedVersionIds.ContainsKey(reader[0]))
							orphanedVersionIds.Add(reader[0], reader[0]);
					}
					reader.Close();
					reader = null;

					// get list of ItemInfo IDs that are orphaned (has no versions)
					strCondition = String.Format("SELECT DISTINCT {0} From {1} ",
						"ID", "ItemInfo");
					if (m_pDBAccess.Query(ref errExceptionMsg, strCondition, out reader) < 0)
						return -1;

					// ItemInfo IDs missing from the version set are collected. With versions using
					// IDs 1 and 2 and ItemInfo holding 1, 2 and 3, only 3 is collected.
					while (reader != null && reader.Read())
					{
						if (!orphanedVersionIds.ContainsKey(reader[0]))
							orphanedItemInfoIds.Add(reader[0]);
					}

					reader.Close();

					// build formatted comma deliminted list of ID's
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					foreach (object o in orphanedItemInfoIds)
					{
						if (sb.Length != 0) sb.Append(',');
						sb.Append(o.ToString());
					}

					// The collected IDs become one comma-separated IN list; the example above
					// gives DELETE From ItemInfo WHERE ID in (3).
					strCondition = string.Format("DELETE From {0} WHERE {1} in ({2})",
						"ItemInfo", "ID", sb.ToString());

					if (m_pDBAccess.ExecuteNonQuery(ref errExceptionMsg, strCondition) < 0)
					{
						return -1;
					}
				}
			}
			catch (Finisar.SQLite.SQLiteException exc)
			{
				errExceptionMsg = String.Format("SQLite Error: '{0}'", exc.ToString());
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Public entry to ShouldMigrate with the same return codes; the original-version output is
		/// discarded.
		/// </summary>
		public int ShouldMigratePublic(ref string errExceptionMsg, Microsoft.SharePoint.SPFile spFile, Microsoft.SharePoint.SPFileVersion spVersion, string strIsVersioned, string strVersion, string strModifiedTime, string strFileUrl, string strWebUrl, string strListGuid)
		{
			int nRet = 0;
			int nOrig = 0;
			nRet = ShouldMigrate(ref errExceptionMsg, ref nOrig, spFile, spVersion, strIsVersioned, strVersion, strModifiedTime, strFileUrl, strWebUrl);
			return nRet;
		}

		/// <summary>
		/// Sets strIsVersioned to "1" when sInVersion names an existing version of spFile, and to
		/// "0" when sInVersion is empty. A version that is not found, or any exception, returns
		/// false with a message.
		/// </summary>
		public bool GetFileVersion(ref string errExceptionMsg, Microsoft.SharePoint.SPFile spFile, string sInVersion, ref string strIsVersioned)
		{
			try
			{
				strIsVersioned = "0";
				if (sInVersion != "")
				{
					Microsoft.SharePoint.SPFileVersionCollection spVersions = spFile.Versions;
					Microsoft.SharePoint.SPFileVersion spVersion = this.GetSPFileVersion(ref spVersions, sInVersion);
					if (spVersion == null)
					{
						errExceptionMsg = spFile.Name + " could not find version " + sInVersion;
						return false;
					}
					strIsVersioned = "1";
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.Message;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Version text for a current file, taken from UIVersion. It is what PopulateStubDatabase
		/// stores in the Version column for an unversioned item.
		/// </summary>
		public virtual string GetVersionString(Microsoft.SharePoint.SPFile file)
		{
			return file.UIVersion.ToString();
		}
		/// <summary>
		/// Version text for a historic version, taken from its ID. It is the value GetSPFileVersion
		/// matches labels against and what the Version column holds for versions.
		/// </summary>
		public virtual string GetVersionString(Microsoft.SharePoint.SPFileVersion file)
		{
			return file.ID.ToString();
		}

		//-------
		//Migrate Document from SharePoint storage to the given Disk Path
		//-------
		public int MigrateDocument(
 ref string errExceptionMsg,
 string sVirtualServerUrl,
 string sSiteUrl,
 string sWebUrl,
 string sFolderPathCombo,
 string sFileName,
 string sVersion,
 string sCommCellId,
 string sCommCellNumber,
 string sAGroupNumber,
 string sAFileId,
 string sOffset,
 string sStubFileContents)
		{
			string strMethod = "MigrateDocument";
			string strJobId;
			Microsoft.SharePoint.SPFileVersionCollection spFileVersionCollection;
			Microsoft.SharePoint.SPFileVersion spVersion;
			Microsoft.SharePoint.SPFile spFile;
			string strFileUrl;
			string strListGuid;
			string strVersion;
			string strIsVersioned;
			Guid theGuid;
			Microsoft.SharePoint.SPList list;
			Microsoft.SharePoint.SPDocumentLibrary docLib;

			try
			{
				strJobId = m_nJobID.ToString();
				// Works out m_bSiteChanged from the previous call's site before the cached URLs
				// are overwritten below.
				if (sSiteUrl != m_previousSite)
					m_bSiteChanged = true;
				else
					m_bSiteChanged = false;
				// A new site or web closes the cached objects and opens a new web from sWebUrl. A
				// failure to open it throws, which the outer catch turns into -1.
				if (sSiteUrl != m_previousSite || sWebUrl != m_previousWeb)
				{
					OpenSiteAndWeb(sWebUrl);
				}
				m_previousSite = sSiteUrl;
				m_previousWeb = sWebUrl;

				// set to ignore ifile processing
				m_bPopulateSqlLiteDb = false;

				// Get file path in terms of aFile for database
				m_sFilePath = "\\MB\\";
				// The path is backslash-joined under \MB\. With server srv, site s, web w, folder
				// f and file a.doc it reads \MB\srv\s\w\f\a.doc.
				m_sFilePath += sVirtualServerUrl;
				m_sFilePath += "\\";
				m_sFilePath += sSiteUrl;
				m_sFilePath += "\\";
				m_sFilePath += sWebUrl;
				m_sFilePath += "\\";
				m_sFilePath += sFolderPathCombo;
				m_sFilePath += "\\";
				m_sFilePath += sFileName;

				// start fresh
				spFileVersionCollection = null;
				spVersion = null;
				spFile = null;
				// Only the title half of the combined folder string is used to build the URL the
				// file is fetched by.
				strFileUrl = sWebUrl + "/" + GetFolderNameOrTitleFromPath(sFolderPathCombo, (int)enumFolderNameExtractionType.eTitle) + "/" + sFileName;
				string strFileUrl1;
				try
				{
					strFileUrl1 = "";
					// Anything thrown while fetching the file or its version is reported as not a
					// document, with the original exception dropped.
					spFile = m_spWeb.GetFile(strFileUrl);
					try
					{
						strFileUrl1 = spFile.Name; // if file doens't exist we don't have these through getFile, since it throws an exception
					}
					catch
					{
						strFileUrl1 = strFileUrl;
					}

					// A missing file is logged and skipped with 0, so a batch carries on past it.
					if (spFile.Exists != true)
					{
						EvEventLogger.Instance.DebugLvl(4, strMethod, "Skipping File {0} for stubbing", strFileUrl1);
						return 0;
					}

					// An unknown label fails the call; the current file is left as it is.
					if (sVersion != "")
					{
						spFileVersionCollection = spFile.Versions;
						spVersion = spFileVersionCollection.GetVersionFromLabel(sVersion);
						if (spVersion == null)
						{
							errExceptionMsg = strFileUrl + " could not find version " + sVersion;
							return -1;
						}
					}
				}
				catch
				{
					errExceptionMsg = strFileUrl + " is not a document";
					return -1;
				}
				string strWebName;
				// The list GUID and the server-relative URLs are read from the file's own folder,
				// so later steps use SharePoint's spelling rather than the arguments.
				strListGuid = spFile.ParentFolder.ContainingDocumentLibrary.ToString();
				strWebName = spFile.ParentFolder.ParentWeb.ServerRelativeUrl;
				string strFolderUrl = spFile.ParentFolder.ServerRelativeUrl;
				string strOnlyFileUrl = spFile.ServerRelativeUrl;
				string sFileName1 = spFile.Name;
				// The version text is computed only for versions; for files it is not kept, and
				// strIsVersioned alone selects file or version handling below.
				if (sVersion == "")
				{
					GetVersionString(spFile);
					strIsVersioned = "0";
				}
				else if (spVersion != null)
				{
					strVersion = GetVersionString(spVersion);
					strIsVersioned = "1";
				}
				else
				{
					GetVersionString(spFile);
					strIsVersioned = "0";
				}
				bool bVersioning;
				theGuid = new Guid(strListGuid);
				list = m_spWeb.Lists.GetList(theGuid, false);
				docLib = list as Microsoft.SharePoint.SPDocumentLibrary;
				bVersioning = docLib.EnableVersioning;
				// The per-list setup runs only when the list GUID differs from the last one. The
				// GUID is stored only after both steps succeed, so after a failure the next item
				// from the same list tries the setup again.
				if (strListGuid != m_previousListGuid)
				{
					if ((list.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.PictureLibrary) && CheckAndEnableRecallMenuForPicLib(ref errExceptionMsg, ref list) < 0)
						return -1;

					if (!m_bEBSMode && AddMigrationFieldsToDocumentLibrary(ref errExceptionMsg, docLib) < 0)
					{
						EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Error adding Migration Fields to document library {0}", errExceptionMsg);
						return -1;
					}

					m_previousListGuid = strListGuid;
				}

				// A checked-out file blocks stubbing. A version of it is skipped quietly with 0,
				// while the current file fails with -1.
				if (spFile.CheckOutStatus != Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
				{
					if (strIsVersioned != "0")
					{
						return 0;
					}
					errExceptionMsg = "file is checked out";
					return -1;
				}

				// Make sure the file has not been modified since the reference time
				if (strIsVersioned == "0" && spFile.TimeLastModified > m_referenceTime)
				{
					errExceptionMsg = String.Format("file was modified since archival {0} {1}", spFile.TimeLastModified.ToString(), m_referenceTime.ToString());
					return -1;
				}
				// Stub creation turns database recording on; AddItemToSharePoint can turn it off
				// again when the library is versioned.
				if (m_bCreateStubs)
				{
					m_bPopulateSqlLiteDb = true;
				}


				string strTargetVersion = sVersion;
				Microsoft.SharePoint.SPFile spStubFile = spFile;
				// Only an unversioned file becomes a stub. A version, or any item when stubs are
				// off, is deleted instead, so a deleted unversioned file gets no database record.
				if (m_bCreateStubs && strIsVersioned == "0")
				{
					if (AddItemToSharePoint(ref errExceptionMsg, m_spWeb, docLib, ref spStubFile, ref strTargetVersion, strListGuid, strWebName, strFolderUrl, strOnlyFileUrl, sFileName1,
						strTargetVersion, strIsVersioned, sStubFileContents, 0) < 0)
					{
						EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
						return -1;
					}
				}
				else
				{
					if (DeleteItemFromSharePoint(ref errExceptionMsg, m_spWeb, ref spFileVersionCollection, strListGuid, strWebName, strOnlyFileUrl, sFileName1, strTargetVersion, strIsVersioned) < 0)
					{
						EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), errExceptionMsg);
						return -1;
					}
				}

				// Record the stub in the database
				if (m_bPopulateSqlLiteDb)
				{
					// A failed insert fails the item only outside EBS mode; in EBS mode the status
					// is ignored and the item still returns 0.
					int nStatus = PopulateStubDatabase(ref errExceptionMsg, spFile, spVersion, strJobId, sCommCellId, sCommCellNumber, sAGroupNumber, sAFileId, sOffset);
					if (nStatus < 0 && !m_bEBSMode)
					{
						return -1;
					}
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Returns -1 when the file changed after archiving, and 0 otherwise. In EBS mode a
		/// non-empty CVModifiedTime value is compared as text with TimeLastModified.ToString().
		/// Without that value, it compares TimeLastModified with the job's reference time.
		/// </summary>
		public int IsFileModifiedSinceArchiving(ref string errExceptionMsg, Microsoft.SharePoint.SPFile spFile)
		{
			string CVModifiedTime = "";
			string strSPModifiedTime = "";

			// Any exception while reading the column is swallowed, which leaves CVModifiedTime
			// empty and falls through to the reference-time check.
			if (m_bEBSMode)
			{
				try
				{
					Microsoft.SharePoint.SPListItem spItem = spFile.Item;
					CVModifiedTime = (string)spItem["CVModifiedTime"];
					DateTime modTime = spFile.TimeLastModified;
					strSPModifiedTime = modTime.ToString();
					if (CVModifiedTime != null && CVModifiedTime.Length > 0)
					{
						// The match is an exact string comparison, so the stored text must be in
						// the same format TimeLastModified.ToString() produces on this machine.
						if (CVModifiedTime.CompareTo(strSPModifiedTime) != 0)
						{
							errExceptionMsg = String.Format("file was modified since archiving {0} {1}", strSPModifiedTime, CVModifiedTime);
							return -1;
						}
						else
							return 0;
					}
				}
				catch { }
			}

			if ((CVModifiedTime == null) || (CVModifiedTime.Length == 0))
			{
				if (spFile.TimeLastModified > m_referenceTime)
				{
					errExceptionMsg = String.Format("file was modified since archiving {0} {1}", spFile.TimeLastModified.ToString(), m_referenceTime.ToString());
					return -1;
				}
			}

			return 0;
		}

		/// <summary>
		/// Fills DBInterface parameters for one stubbed item and inserts it with InsertVersion.
		/// With spVersion null it records the current file with FromVersionHistory 0; otherwise it
		/// records the version with FromVersionHistory 1. It also stores m_sFilePath, so
		/// MigrateDocument must have set that path for the same item first.
		/// </summary>
		public int PopulateStubDatabase(ref string errExceptionMsg, Microsoft.SharePoint.SPFile spFile, Microsoft.SharePoint.SPFileVersion spVersion,
			string strJobId,
			string strCommCellId,
			string strCommCellNumber,
			string strAGroupNumber,
			string strAFileId,
			string strOffset)
		{
			string strTemp = "";
			string strFilename = "";
			Microsoft.SharePoint.SPSite siteInfo;

			try
			{
				// Clearing first ensures no parameter left over from the previous item reaches
				// this insert.
				m_pDBAccess.ClearParameters();
				string strWebVersion;
				if (spVersion == null)
				{
					//---------------------------------------------------------------------------------
					// Fill in the database with the file information
					//---------------------------------------------------------------------------------
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FileUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spFile.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "WebUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spFile.ParentFolder.ParentWeb.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FilePath", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(m_sFilePath)) < 0)
					{
						return -1;
					}
					strTemp = spFile.CheckInComment;
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "CheckinComment", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strTemp)) < 0)
					{
						return -1;
					}
					// The format matches the text ShouldMigrate compares ModifiedTime against, and
					// the date form SQLite's julianday reads in PruneStubsOlderThan.
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ModifiedTime", spFile.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss")) < 0)
					{
						return -1;
					}
					strFilename = spFile.Name;
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FolderUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spFile.ParentFolder.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Size", spFile.Length.ToString()) < 0)
					{
						return -1;
					}
					strWebVersion = string.Format("{0}", spFile.ParentFolder.ContainingDocumentLibrary.ToString());
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ListGuid", strWebVersion) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Version", GetVersionString(spFile)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FromVersionHistory", 0) < 0)
					{
						return -1;
					}
					siteInfo = spFile.ParentFolder.ParentWeb.Site;
				}
				else
				{
					//---------------------------------------------------------------------------------
					// Fill in the database with the file version information
					//---------------------------------------------------------------------------------
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FileUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spVersion.File.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "WebUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spVersion.File.ParentFolder.ParentWeb.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FilePath", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(m_sFilePath)) < 0)
					{
						return -1;
					}
					strTemp = spVersion.CheckInComment;
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "CheckinComment", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(strTemp)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FolderUrl", Microsoft.SharePoint.Utilities.SPEncode.UrlEncode(spVersion.File.ParentFolder.ServerRelativeUrl)) < 0)
					{
						return -1;
					}
					// A version's creation time is used as its modified time.
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ModifiedTime", spVersion.Created.ToString("yyyy-MM-dd HH:mm:ss")) < 0)
					{
						return -1;
					}
					strFilename = spVersion.File.Name;
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Version", GetVersionString(spVersion)) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Size", spVersion.Size.ToString()) < 0)
					{
						return -1;
					}
					strWebVersion = string.Format("{0}", spVersion.File.ParentFolder.ContainingDocumentLibrary.ToString());
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "ListGuid", strWebVersion) < 0)
					{
						return -1;
					}
					if (m_pDBAccess.SetParameter(ref errExceptionMsg, "FromVersionHistory", 1) < 0)
					{
						return -1;
					}
					siteInfo = spVersion.File.ParentFolder.ParentWeb.Site;
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}

			try
			{
				string strEncodedFilename;
				// The name is stored through EncodeString with a control character as separator,
				// so non-ASCII names are kept as decimal byte values.
				if (!EncodeString(strFilename, (char)18, out strEncodedFilename))
				{
					errExceptionMsg = String.Format("Error encoding file name '{0}'.", strFilename);
					return -1;
				}

				string strRelUrl;
				string strVirtualServerUrl;
				string strVirtualServerUrlResolved;
				strRelUrl = siteInfo.ServerRelativeUrl;
				strVirtualServerUrl = siteInfo.Url; // this returns combination of VirtualServerp+ FullUri+ RelativeUri

				strVirtualServerUrlResolved = strVirtualServerUrl;
				// A root site has server-relative URL "/" and keeps its full Url. For a site whose
				// Url is scheme and host followed by /sites/a, the part before the first /sites/a
				// is kept.
				if (strRelUrl.Length > 1)
				{
					// if site is in form of "MySite/WebSite" then Url method returns http://servername/MySite/WebSite. 
					// So we need get the virtual server url by removing the  the server relative url (MySite/WebSite) 
					int ip;
					ip = strVirtualServerUrl.IndexOf(strRelUrl);
					if (ip > 0)
					{
						strVirtualServerUrlResolved = strVirtualServerUrl.Substring(0, ip);
					}
				}

				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "VirtualServerUrl", strVirtualServerUrlResolved) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "JobId", strJobId) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Name", strEncodedFilename) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "CommCellId", strCommCellId) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "CommCellNumber", strCommCellNumber) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "GroupNumber", strAGroupNumber) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "AFileId", strAFileId) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "Offset", strOffset) < 0)
				{
					return -1;
				}
				if (m_pDBAccess.SetParameter(ref errExceptionMsg, "IsStubbed", 1) < 0)
				{
					return -1;
				}
				// The insert runs only after every parameter above has been set; any failure on
				// the way returns -1 before it.
				if (m_pDBAccess.InsertVersion(ref errExceptionMsg) < 0)
				{
					return -1;
				}

			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return -1;
			}
			return 0;
		}

		#endregion

		/// <summary>
		/// Writes the item's current Modified By value back as the user it names, so the next
		/// Item.Update keeps that user. Any failure is swallowed.
		/// </summary>
		protected static void SetSPModifiedByUser(ref string errExceptionMsg, ref Microsoft.SharePoint.SPFile spFile)
		{
			try
			{
				Microsoft.SharePoint.SPUser m_spModifiedByUser = spFile.ParentFolder.ParentWeb.CurrentUser;
				// The value has the form id;#name, for example 12;#Name; the digits before the
				// semicolon are parsed, giving 12. With no semicolon the Substring call throws and
				// nothing changes.
				string sModValue = spFile.Item["Modified By"].ToString();
				// remove before ';'
				int i = sModValue.IndexOf(';');
				// exclude the ';' from parsing.
				int id = Int32.Parse(sModValue.Substring(0, i));
				//properly update user info.
				m_spModifiedByUser = spFile.ParentFolder.ParentWeb.AllUsers.GetByID(id);
				spFile.Item["Modified By"] = m_spModifiedByUser;
			}
			catch (Exception exc)
			{
				exc.Message.ToString();
			}
		}

		//-------
		//Disable the Stub Check box for a given file
		//from SharePoint
		//-------
		public static int DisableCheckBox(
			ref string errExceptionMsg,
			ref Microsoft.SharePoint.SPFile spFile)
		{
			// Clears the Stub flag on a recalled file. It sets Archived false when the library is
			// unversioned and true when it is versioned. Errors outside the field updates return
			// 1, not -1.
			bool bFileModifiedByEnforcingCheckOut = false;
			try
			{
				Guid theGuid = spFile.ParentFolder.ContainingDocumentLibrary;
				Microsoft.SharePoint.SPDocumentLibrary docLib = spFile.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
				string strFolderPath = spFile.ParentFolder.ServerRelativeUrl;
				string strFileUrl = spFile.ServerRelativeUrl;
				Microsoft.SharePoint.SPFieldCollection fieldCollect = docLib.Fields;
				bool bVersioning = docLib.EnableVersioning;

				Microsoft.SharePoint.SPFolder folder = docLib.ParentWeb.GetFolder(strFolderPath);
				Microsoft.SharePoint.SPFileCollection spFiles = folder.Files;
				// The file is fetched again through its folder, and the caller's reference is
				// replaced with the new object.
				spFile = spFiles[strFileUrl];

				// Need to enforce check out state if Require Check box has been checked for document library
				if (DMHandler.IsDocLibSetToForceCheckOutV3(docLib))
				{
					if (spFile.CheckOutStatus == Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
						spFile.CheckOut();
					bFileModifiedByEnforcingCheckOut = true;
				}

				Microsoft.SharePoint.SPField spField = null;
				Microsoft.SharePoint.SPField reportField = null;
				// Each field update is in its own try block, so a missing Stub or Archived column
				// skips only that update.
				using (TemporaryVersioningDisabler disableVersions = new TemporaryVersioningDisabler(docLib))
				{
					try
					{
						spField = fieldCollect["Stub"];
						bool bMandatory = spField.Required;

						if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, false))
						{
							spFile.Item["Stub"] = false;
						}

						SetSPModifiedByUser(ref errExceptionMsg, ref spFile);

						spFile.Item.Update();

						if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref spField, true))
							EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Stub' field property: '{0}'", errExceptionMsg);
					}
					catch (Exception exc)
					{
						exc.ToString();
					}
					// The library object is refreshed only when versioning is on and the disabler
					// reports that it disabled something.
					if (bVersioning && disableVersions.Disabled)
					{
						try
						{
							disableVersions.DocumentLibrary = spFile.ParentFolder.ParentWeb.Lists.GetList(theGuid, false) as Microsoft.SharePoint.SPDocumentLibrary;
						}
						catch (Exception) { }
					}

					// Unversioned files lose the Archived mark; versioned files keep it set,
					// because older versions may still be archived.
					if (!bVersioning)
					{
						try
						{
							reportField = fieldCollect["Archived"];
							bool bMandatory = reportField.Required;
							if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref reportField, false))
							{
								spFile.Item["Archived"] = false;
							}

							SetSPModifiedByUser(ref errExceptionMsg, ref spFile);

							spFile.Item.Update();

							if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref reportField, true))
								EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Archived' field property: '{0}'", errExceptionMsg);
						}
						catch (Exception exc)
						{
							exc.ToString();
						}
					}
					else
					{
						try
						{
							reportField = fieldCollect["Archived"];
							bool bMandatory = reportField.Required;
							if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref reportField, false))
							{
								spFile.Item["Archived"] = true;
							}

							SetSPModifiedByUser(ref errExceptionMsg, ref spFile);

							spFile.Item.Update();

							if (!UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref reportField, true))
								EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodInfo.GetCurrentMethod().Name), "Cannot update 'Archived' field property: '{0}'", errExceptionMsg);
						}
						catch (Exception exc)
						{
							exc.ToString();
						}
					}
				}
			}
			catch (Exception exc)
			{
				errExceptionMsg = exc.ToString();
				return 1;
			}
			finally
			{
				// The check-in in finally runs on every exit once check-out was required,
				// including after an exception.
				if (bFileModifiedByEnforcingCheckOut)
				{
					spFile.CheckIn("");
				}
			}
			return 0;
		}

		/// <summary>
		/// Splits a combined folder string of the form name, separator, title. eTitle returns the
		/// title part after the last separator. eName returns the name part, plus any path tail
		/// that follows the title, with two marker characters turned back into \ and /. A string
		/// with no separator comes back unchanged.
		/// </summary>
		protected string GetFolderNameOrTitleFromPath(string strFolderNameCombo, int type)
		{
			System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
			char[] charArray = new char[asciiEncoding.GetCharCount(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length)];
			asciiEncoding.GetChars(m_sepNameTitleBytes, 0, m_sepNameTitleBytes.Length, charArray, 0);
			string sep = new string(charArray);
			byte[] b1 = { 17 };
			char[] charArray1 = new char[asciiEncoding.GetCharCount(b1, 0, b1.Length)];
			asciiEncoding.GetChars(b1, 0, b1.Length, charArray1, 0);
			string skp = new string(charArray1);
			byte[] b2 = { 15 };
			char[] charArray2 = new char[asciiEncoding.GetCharCount(b2, 0, b2.Length)];
			asciiEncoding.GetChars(b2, 0, b2.Length, charArray2, 0);
			string stb = new string(charArray2);
			string strName;
			string strTitle;

			// The last separator is used, so a name containing the separator keeps its earlier
			// copies.
			int sepPos = strFolderNameCombo.LastIndexOf(sep);
			if (sepPos <= -1)
			{
				return strFolderNameCombo;
			}

			try
			{
				strName = strFolderNameCombo.Substring(0, sepPos);
				sepPos++;
				strTitle = strFolderNameCombo.Substring(sepPos);
				int bpos = strTitle.IndexOf(@"\");
				if (bpos <= -1)
				{
					bpos = strTitle.IndexOf(@"/");
				}
				// With a slash in the title, the tail from that slash is added to the name. For
				// name N, title T and tail /sub, eName gives N/sub and eTitle gives T/sub.
				if (bpos > -1)
				{
					if (type == (int)enumFolderNameExtractionType.eName)
					{
						strName = strName + strTitle.Substring(bpos);
						strName = strName.Replace(skp, @"\");
						strName = strName.Replace(stb, "/");
						return strName;
					}
				}
				else if (type == (int)enumFolderNameExtractionType.eName)
				{
					strName = strName.Replace(skp, @"\");
					strName = strName.Replace(stb, "/");
					return strName;
				}
			}
			catch
			{
				return strFolderNameCombo;
			}

			// Any type other than eTitle ends up with the name part, markers replaced.
			if (type == (int)enumFolderNameExtractionType.eTitle)
			{
				return strTitle;
			}
			strName = strName.Replace(skp, @"\");
			strName = strName.Replace(stb, "/");
			return strName;
		}

		/// <summary>
		/// Closes the previously opened web and site, ignoring any error, and opens the web at
		/// sWebUrl. Updates are allowed on that web so the item changes in this class can be saved.
		/// </summary>
		protected void OpenSiteAndWeb(string sWebUrl)
		{
			try
			{
				// AllowUnsafeUpdates is switched off before the old web is closed, so no object is
				// closed with it on.
				if (m_spWeb != null)
				{
					if (m_spWeb.AllowUnsafeUpdates == true)
					{
						m_spWeb.AllowUnsafeUpdates = false;
					}
					m_spWeb.Close();
				}
				if (m_spSite != null)
					m_spSite.Close();
			}
			catch (Exception) { }
			// The SPSite constructor accepts any URL inside the site collection, and OpenWeb then
			// returns the web at that URL.
			m_spSite = new Microsoft.SharePoint.SPSite(sWebUrl);
			m_spWeb = m_spSite.OpenWeb();
			if (m_spWeb.AllowUnsafeUpdates == false)
			{
				m_spWeb.AllowUnsafeUpdates = true;
			}
		}

		/// <summary>
		/// Scans the versions in order and returns the first whose GetVersionString text equals
		/// sVersion, or null when none does; overriding GetVersionString changes what matches.
		/// </summary>
		protected virtual Microsoft.SharePoint.SPFileVersion GetSPFileVersion(ref Microsoft.SharePoint.SPFileVersionCollection spVersions, string sVersion)
		{
			foreach (Microsoft.SharePoint.SPFileVersion v in spVersions)
			{
				if (GetVersionString(v) == sVersion)
				{
					return v;
				}
			}
			return null;
		}
	}
}
