/*
 * Exports a SharePoint web, list, list item or site collection to a folder through the
 * content-deployment API, and imports such a folder back into a site. Errors are recorded both as
 * a plain string and as a message id with arguments. On export, ExportObject resolves the target
 * to a web, id and deployment type, runs the private ExportSPObject, fills web metadata and writes
 * any captured list permissions. On import, ImportSite probes the target and decides on object
 * identity, then ImportSPObject runs the import on a worker thread that it joins at once, while
 * event handlers collect imported and failed source URLs. Settings and the change token must be
 * set through the setters before an export, and several virtual no-op hooks are there for derived
 * classes to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;
using System.IO;
using System.Threading;
using System.Diagnostics;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;

namespace ZenriVio
{
	/// <summary>
	/// Instance fields are shared between calls and with the import worker thread, so each export
	/// or import overwrites the state left by the one before it.
	/// </summary>
	public class RALNEREXContentDeployment
	{
		/// <summary>
		/// Handed from ImportSPObject to ImportThread and read again by OnImport_Started; it is
		/// assigned just before the worker thread starts.
		/// </summary>
		private SPImportSettings m_importSettings = null;
		/// <summary>
		/// Written by the worker thread and read by ImportSPObject only after Join; both values are
		/// reset at the start of each import.
		/// </summary>
		private bool m_importRet = false;
		private string m_importErrorMessage = "";
		public string m_lastErrorString = "";
		/// <summary>
		/// AddArguments appends to this object and nothing in this class resets it, so arguments
		/// from successive failures pile up on the same instance.
		/// </summary>
		public CMessageInfo m_contentdeplomentlasterror = new CMessageInfo();
		/// <summary>
		/// Filled only on the unattached-content-database path, by
		/// GetSPObjectForUnattachedContentDB.
		/// </summary>
		public ExportObjectInfo m_ExportObjectInfo;

		/// <summary>
		/// The defaults export the current version only and include all security; the private
		/// ExportSPObject reads both flags.
		/// </summary>
		private bool m_exportAllVersions = false;
		private bool m_exportSecurity = true;

		/// <summary>
		/// Starts true and is set false by ImportSite when the opened web URL differs from the
		/// requested one; this class never sets it back to true, and OnImport_Started reads it.
		/// </summary>
		private bool m_importSiteExists = true;
		/// <summary>
		/// A non-empty token turns an export of a Web into an incremental export; the token
		/// produced by the last export is kept in m_currentChangeToken.
		/// </summary>
		private string m_exportChangeToken = "";
		private string m_currentChangeToken = "";
		/// <summary>
		/// When true, ExportObject uses the unattached lookup hook and ExportSPObject uses
		/// setUnattachedContentdb instead of the snapshot hook.
		/// </summary>
		public bool m_bUnattachedContentdbenabled = false;
		private bool m_outOfPlace = false;
        /// <summary>
        /// Keyed by import source URL; both collections are cleared at the start of every
        /// ImportSPObject call.
        /// </summary>
        private HashSet<string> m_objectsImported = new HashSet<string>();
        private Dictionary<string, string> m_objectsFailed = new Dictionary<string, string>();

		// user cred to access SP locally
		public string m_PathforUnattachedContentDb = "";
		public CVSPOfflineBrowseCred m_BrowseCred = new CVSPOfflineBrowseCred();

        /// <summary>
        /// Reset by each ExportObject call, filled by GetSPObjectToExport for a list with unique
        /// permissions, and written to disk by ExportObject after a successful export.
        /// </summary>
        private bool m_hasUniqueRoleAssignments = false;
        private string m_uniqueRoleAssignments = String.Empty;

		public RALNEREXContentDeployment()
		{ }

		/// <summary>
		/// A null argument is stored as an empty string, so GetLastError never returns null.
		/// </summary>
		public void SetLastError(string error)
		{
			if (error == null)
				error = "";
			m_lastErrorString = error;
		}
		public void SetlastcdMessageId(int MessageId)
		{
			m_contentdeplomentlasterror.MessageID = MessageId;
		}
		public void AddArguments(string Messageinfo)
		{
			m_contentdeplomentlasterror.AddArguments(Messageinfo);
		}
		public string GetLastError()
		{
			return m_lastErrorString;
		}
		public CMessageInfo GetLastContentDeploymentError()
		{
			return m_contentdeplomentlasterror;
		}

		public void Initialize(string focus) { }
		public virtual void Set_OfflineMining_Cred(CVSPOfflineBrowseCred userCred) { }

		/// <summary>
		/// Returns false when the lookup fails, when the type is Invalid, when the export fails or
		/// when an exception is thrown; on success it sets serverRelativeUrl and spObject from the
		/// web that holds the object. The web from the lookup is disposed in finally on every path.
		/// </summary>
		public bool ExportObject(CVSPObject exportObject, string exportLocation, out string serverRelativeUrl, out CVSPObject spObject)
		{
			const string logHeader = "ExportObject";
			SPWeb spObjWeb = null;
			serverRelativeUrl = "";
			spObject = new CVSPObject();
			try
			{
				bool ret = false;
				Guid id;
				SPDeploymentObjectType type = SPDeploymentObjectType.Invalid;
                // Cleared here so permissions captured for an earlier list are not written to this
                // export's folder.
                m_hasUniqueRoleAssignments = false;
                m_uniqueRoleAssignments = String.Empty;
				if (m_bUnattachedContentdbenabled)
				{
					if (!GetSPObjectForUnattachedContentDB(exportObject.sContentPath.GetSPPath(), out spObjWeb, out id, out type, out m_ExportObjectInfo))
					{
						CVSPLogger.Debug(logHeader, "Invalid export Object :[{0}]", exportObject.sFullPath);
						return false;
					}
				}
				else
				{
					if (!GetSPObjectToExport(exportObject, out spObjWeb, out id, out type))
					{
						CVSPLogger.Debug(logHeader, "Invalid export Object :[{0}]", exportObject.sFullPath);
						return false;
					}
				}
				// GetSPObjectToExport also returns true when the URL did not match an existing web
				// or the object type was neither WEB nor LIST, leaving the type Invalid; this
				// check stops those cases.
				if (type == SPDeploymentObjectType.Invalid)
				{
					CVSPLogger.Debug(logHeader, "Invalid export Object :[{0}]", exportObject.sFullPath);
					return false;
				}

                var excludeDependencies = true;
                CVSPLogger.Debug(logHeader, "Export Object url:[{0}]", exportObject.sFullPath);

				//export current url
				ret = ExportSPObject(spObjWeb.Site, id, type, exportLocation, excludeDependencies);
				if (ret == false)
				{
					CVSPLogger.Error(logHeader, "Export of object {0} has failed with error {1}", exportObject.sFullPath, m_lastErrorString);
					return false;
				}
				CVSPLogger.Error(logHeader, "Export of {0} Completed Successfully", exportObject.sFullPath);

				// This is the URL of the web that holds the object, not of the list itself.
				serverRelativeUrl = spObjWeb.ServerRelativeUrl;

				// retrieve export web meta-data
				FillExportObjectMetadata(spObjWeb, out spObject);

                if (m_hasUniqueRoleAssignments)
                {
                    var fileName = Path.Combine(exportLocation, "ListUniquePermissions.xml");
                    // AppendAllText creates the file when it is missing; otherwise the text is
                    // added to whatever the folder already holds.
                    File.AppendAllText(fileName, m_uniqueRoleAssignments);
                }
				return true;
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				AddArguments(e.Message);
				SetlastcdMessageId(452985043);
				CVSPLogger.Error(logHeader, "Exception in ExportSite - {0}", m_lastErrorString);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				return false;
			}
			finally
			{
				if (spObjWeb != null)
					spObjWeb.Dispose();
			}
		}


		/// <summary>
		/// ParseSPObjectType maps LIST_ITEM, SITE_COLLECTION and LIST; any other type, WEB
		/// included, becomes Invalid and is passed on as it is. Dependencies are excluded here as
		/// well.
		/// </summary>
		public bool ExportSPObject(string webUrl, Guid id, string exportLocation, CVSPObjectType objType)
		{
			const string logHeader = "ExportSPObject";
			bool ret = false;
			SPDeploymentObjectType type = ParseSPObjectType(objType);
			try
			{
				using (SPSite site = new SPSite(webUrl))
				{
					using (site.OpenWeb())
					{
						ret = ExportSPObject(site, id, type, exportLocation, true);
						if (ret == false)
						{
							CVSPLogger.Error(logHeader, "Export of object has failed with error {0}", m_lastErrorString);
							return false;
						}
						return true;
					}
				}
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				AddArguments(e.Message);
				SetlastcdMessageId(452985043);
				CVSPLogger.Error(logHeader, "Exception exporting object - {0}", m_lastErrorString);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Builds SPExportSettings from the instance flags and runs one SPExport for a single
		/// object. It stores the resulting change token and returns false with message id and
		/// arguments set if anything throws.
		/// </summary>
		private bool ExportSPObject(SPSite spSite, Guid id, SPDeploymentObjectType type, string exportLocation, bool excludeDependencies)
		{
			const string logHeader = "ExportSPObject";
			try
			{
				SPExportSettings settings = new SPExportSettings();
				settings.SiteUrl = spSite.Url;
				settings.FileCompression = false;
				settings.CommandLineVerbose = false;
				settings.ExcludeDependencies = excludeDependencies;
				// No compression and overwriting of data files mean the export folder holds loose
				// files that replace any earlier run's files.
				settings.OverwriteExistingDataFile = true;
				if (m_exportAllVersions)
					settings.IncludeVersions = SPIncludeVersions.All;
				else
					settings.IncludeVersions = SPIncludeVersions.CurrentVersion;
				if (m_exportSecurity)
					settings.IncludeSecurity = SPIncludeSecurity.All;
				else
					settings.IncludeSecurity = SPIncludeSecurity.None;
				settings.FileLocation = exportLocation;
				settings.LogFilePath = exportLocation + '\\' + "export.log";

				// incremental
				if (type == SPDeploymentObjectType.Web && !String.IsNullOrEmpty(m_exportChangeToken))
				{
					settings.ExportChangeToken = m_exportChangeToken;
					settings.ExportMethod = SPExportMethodType.ExportChanges;
				}
				else
				{
					settings.ExportMethod = SPExportMethodType.ExportAll;
				}

				SPExportObject exportInfo = new SPExportObject();
				exportInfo.Id = id;
				exportInfo.Type = type;
				// A site collection brings all descendants; every other type brings its content
				// only.
				if (type == SPDeploymentObjectType.Site)
				{
					exportInfo.IncludeDescendants = SPIncludeDescendants.All;
				}
				else
				{
					exportInfo.IncludeDescendants = SPIncludeDescendants.Content;
				}

				bool useSnapshot = true;
				// The snapshot is skipped for host-named site collections or when
				// CVSPUtils.GetBUseSqlSnapshot("1") returns false.
				if (spSite.HostHeaderIsSiteName || !CVSPUtils.GetBUseSqlSnapshot("1"))
				{
					CVSPLogger.DebugLow(logHeader, "Export will not use snapshot of content DB");
					useSnapshot = false;
				}
				// The unattached path takes priority over the snapshot; in this class both hooks
				// do nothing unless a subclass overrides them.
				if (m_bUnattachedContentdbenabled) // offline conversion
				{
					setUnattachedContentdb(ref settings);
				}
				else if (useSnapshot)
				{
					UpdateExportSettingsForSnapshot(ref settings, spSite);
				}

				settings.ExportObjects.Add(exportInfo);
				SPExport export = new SPExport(settings);
				EventHandler<SPDeploymentEventArgs> OnProgress = new EventHandler<SPDeploymentEventArgs>(this.OnProgressUpdated_Export);
				export.ProgressUpdated += OnProgress;
				// RunWithElevatedPrivileges runs the export under the application pool identity,
				// not the caller's.
				SPSecurity.RunWithElevatedPrivileges(delegate()
				{
					export.Run();
				});

				CVSPLogger.debug("Change Token: {0}", settings.CurrentChangeToken);
				// Kept for GetCurrentChangeToken; a caller passes it back through
				// SetExportChangeToken to make the next Web export incremental.
				m_currentChangeToken = settings.CurrentChangeToken;
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				CVSPLogger.Error(logHeader, "Exception exporting object - {0}", m_lastErrorString);
				AddArguments(e.Message);
				AddArguments(" ");
				SetlastcdMessageId(452985046);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				return false;
			}
			return true;
		}

		protected virtual void setUnattachedContentdb(ref SPExportSettings settings) { }
		/// <summary>
		/// The base version finds nothing and returns false, so the unattached export path fails
		/// unless a subclass overrides it.
		/// </summary>
		protected virtual bool GetSPObjectForUnattachedContentDB(string objUrl, out SPWeb spWeb, out Guid id, out SPDeploymentObjectType objType, out ExportObjectInfo objInfo)
		{
			spWeb = null;
			id = new Guid();
			objType = SPDeploymentObjectType.Invalid;
			objInfo.Url = "";
			objInfo.parentWebUrl = "";
			objInfo.objType = CVSPObjectType.RALNEREX_TYPE_NONE;
			objInfo.ID = "";
			return false;
		}


		protected virtual void UpdateExportSettingsForSnapshot(ref SPExportSettings settings, SPSite spSite) { }


		/// <summary>
		/// Returns false when the URL is invalid, when no site collection exists or when the import
		/// fails. In-place imports may retarget siteUrl to the web that actually opened, and
		/// m_outOfPlace is stored for OnImport_Started.
		/// </summary>
		public bool ImportSite(string siteUrl, string importLocation, bool outOfPlace, bool overwrite)
		{
			const string logHeader = "ImportSite";
			// Trimmed so that CompareUrl and the import settings see the same form of the URL.
			siteUrl = CVSPUtils.TrimRedundantSlash(siteUrl);
			bool ret = false;
			SPSite spSite = null;
			SPWeb spWeb = null;
			bool bSite = false;
			string parentWebUrl = "";
			m_lastErrorString = "";
			m_outOfPlace = outOfPlace;
			try
			{
				// determine if site exists
				try
				{
					spSite = new SPSite(siteUrl);
					if (spSite != null)
					{
						bSite = true;
						spWeb = spSite.OpenWeb();
						if (spWeb != null)
						{
							if (CVSPUtils.CompareUrl(siteUrl, spWeb.Url) == false)
							{
								CVSPLogger.Error(logHeader, "Site {0} does not exist, opened Web URL {1} does not match", siteUrl, spWeb.Url);
								m_importSiteExists = false;
								if (!outOfPlace)
									siteUrl = spWeb.Url;
							}
						}
						else
						{
							// certian sites like Reporting Service do not have an implicitly created web.
							CVSPLogger.Error(logHeader, "Site {0} does not exist", siteUrl);
						}
					}
				}
				catch (FileNotFoundException e)
				{
					CVSPLogger.Error(logHeader, "Invalid Url - {0}", siteUrl);
					m_lastErrorString = e.Message;
					AddArguments(e.Message);
					SetlastcdMessageId(452985045);
					return false;
				}
				catch (Exception e)
				{
					m_lastErrorString = e.Message;
					AddArguments(e.Message);
					SetlastcdMessageId(452985045);
					CVSPLogger.DebugLow(logHeader, "Exception opening url {0} - {1}", siteUrl, e.ToString());
					// not necessarily an error
				}
				finally
				{
					// Both objects are disposed before the import starts; only bSite, siteUrl and
					// m_importSiteExists carry the result forward.
					if (spSite != null)
						spSite.Dispose();
					if (spWeb != null)
						spWeb.Dispose();
				}

				if (bSite == false)
				{
					CVSPLogger.Error(logHeader, "No Site collection exists for {0}", siteUrl);
					m_lastErrorString = "Site Collection does not exist";
					AddArguments("Site Collection does not exist");
					SetlastcdMessageId(452985045);
					return false;
				}

				bool retainIdentity = false;

                // In place imports retain the object identity by default; the registry setting can override it.
                if (!outOfPlace)
                {
                    // No Out Of Place
                    retainIdentity = true;
                }

				// The registry value overrides the default; for example, an out-of-place import
				// starts from "0" but a stored "1" makes it retain identity.
				retainIdentity = GetImportRetainObjectIdentity(retainIdentity);

				if (retainIdentity)
					CVSPLogger.DebugLow(logHeader, "Retaining Identity");
				// For an out-of-place import the target URL becomes the parent web URL, which
				// ImportSPObject passes as WebUrl.
				if (outOfPlace)
				{
					parentWebUrl = siteUrl;
					CVSPLogger.DebugLow(logHeader, "Out of place restore - parentWebUrl[{0}]", parentWebUrl);
				}

				ret = ImportSPObject(siteUrl, parentWebUrl, importLocation, retainIdentity, overwrite);

				return ret;
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				AddArguments(e.Message);
				SetlastcdMessageId(452985045);
				CVSPLogger.Error(logHeader, "Exception in ImportSite - {0}", m_lastErrorString);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				return false;
			}
		}

		public string getLogDirectory()
		{
			return CVSPUtils.GetSPAgentRegistryValue("EventManager", "dEVLOGDIR", "");
		}
		
		/// <summary>
		/// Builds SPImportSettings, resets the per-import state and runs ImportThread on a new
		/// thread joined at once, so the call is synchronous. It returns the worker's result and
		/// copies its error message into m_lastErrorString on failure.
		/// </summary>
		private bool ImportSPObject(string siteUrl, string parentWebUrl, string importLocation, bool retainIdentity, bool overwrite)
		{
			const string logHeader = "ImportSPObject";
			try
			{
				SPImportSettings settings = new SPImportSettings();
				settings.SiteUrl = siteUrl;
				// WebUrl is set only when a parent web was given, which happens only for
				// out-of-place imports.
				if (parentWebUrl.Length > 0)
					settings.WebUrl = parentWebUrl;
				settings.FileCompression = false;
				settings.RetainObjectIdentity = retainIdentity;	// true - Related to Retain Identity
				// Non-fatal errors do not stop the import; they reach OnObjectErrored and are
				// recorded in m_objectsFailed.
				settings.HaltOnNonfatalError = false;
				settings.FileLocation = importLocation;
				// Overwrite replaces existing versions of imported items, and Append adds the
				// imported versions after them.
				if (!overwrite)
					settings.UpdateVersions = SPUpdateVersions.Append;
				else
					settings.UpdateVersions = SPUpdateVersions.Overwrite;
				settings.IncludeSecurity = SPIncludeSecurity.All;
				settings.UserInfoDateTime = SPImportUserInfoDateTimeOption.ImportAll;
				settings.CommandLineVerbose = true;
				settings.LogFilePath = getLogDirectory() + "\\import.log";
				CVSPLogger.Debug(logHeader, "Import Log file [{0}]", settings.LogFilePath);

				// Reset before the thread starts so the handlers and the result flags describe
				// only this import.
				m_objectsImported.Clear();
				m_objectsFailed.Clear();
				m_importRet = false;
				m_importErrorMessage = "";
				m_importSettings = settings;

				Thread importThread = new Thread(new ThreadStart(this.ImportThread));
				CVSPLogger.Error(logHeader, "Import started for {0}", siteUrl);
				importThread.Start();
				// Join blocks until the import ends; exceptions inside the worker are caught
				// there, so this catch covers only the setup.
				importThread.Join();
				CVSPLogger.Error(logHeader, "Import completed for {0}", siteUrl);
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				CVSPLogger.Error(logHeader, "Exception importing object - {0}", e.Message);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				AddArguments(e.Message);
				AddArguments("");
				SetlastcdMessageId(452985047);
				return false;
			}

			if (m_importRet == false)
				m_lastErrorString = m_importErrorMessage;
			return m_importRet;
		}


		/// <summary>
		/// Handlers are attached before Run; the Started handler is added only when identity is not
		/// retained, because it changes the parent of root webs.
		/// </summary>
		private void ImportThread()
		{
			const string logHeader = "ImportThread";
			try
			{
				SPImport import = new SPImport(m_importSettings);
				EventHandler<SPDeploymentEventArgs> OnProgress = new EventHandler<SPDeploymentEventArgs>(this.OnProgressUpdated_Import);
				import.ProgressUpdated += OnProgress;
				EventHandler<SPObjectImportedEventArgs> OnObject = new EventHandler<SPObjectImportedEventArgs>(this.OnObjectImported);
				import.ObjectImported += OnObject;
				EventHandler<SPDeploymentErrorEventArgs> OnError = new EventHandler<SPDeploymentErrorEventArgs>(this.OnObjectErrored);
				import.Error += OnError;

				if (!m_importSettings.RetainObjectIdentity)
				{
					EventHandler<SPDeploymentEventArgs> OnStarted = new EventHandler<SPDeploymentEventArgs>(this.OnImport_Started);
					import.Started += OnStarted;
					CVSPLogger.Debug(logHeader, "Set Import handler for re-parenting");
				}
				import.Run();
				// Reached only when Run returns without throwing, so an import can report true
				// while m_objectsFailed still holds non-fatal failures.
				m_importRet = true;
			}
			catch (Exception e)
			{
				// A message already set by OnObjectErrored is kept because it names the failing
				// object.
				if (String.IsNullOrEmpty(m_importErrorMessage))
					m_importErrorMessage = e.Message;
				CVSPLogger.Error(logHeader, "Exception importing object - {0}", m_importErrorMessage);
				CVSPLogger.DebugLvl(5, logHeader, "Exception StackTrace - {0}", e.StackTrace);
				AddArguments(e.Message);
				SetlastcdMessageId(452985045);
			}
		}

		private void OnImport_Started(object sender, SPDeploymentEventArgs args)
		{
			const string logHeader = "OnImport_Started";
			CVSPLogger.DebugLow(logHeader, "Root Objects [{0}]", args.RootObjects.Count);
			foreach (SPImportObject importObject in args.RootObjects)
			{
				CVSPLogger.DebugLow(logHeader, "Id[{0}], Type[{1}], SourceUrl[{2}]", importObject.Id, importObject.Type, importObject.SourceUrl);
				if (importObject.Type == SPDeploymentObjectType.Web)
				{
					// Change Parent
					CVSPLogger.DebugLow(logHeader, "Changing - ParentId[{0}] and TargetParentUrl[{1}] for TargetName[{2}]", importObject.ParentId, importObject.TargetParentUrl, importObject.TargetName);
					SPSite spSite = new SPSite(m_importSettings.SiteUrl);
					importObject.ParentId = spSite.ID;
					SPWeb spWeb = spSite.OpenWeb();
					if (m_importSiteExists)
					{
						// not relative so need to get the parent
						if (!spWeb.IsRootWeb && !m_outOfPlace)
							spWeb = spWeb.ParentWeb;
					}
					importObject.TargetParentUrl = spWeb.Url;
					spWeb.Dispose();
					spSite.Dispose();

					CVSPLogger.DebugLow(logHeader, "New - ParentId[{0}] and TargetParentUrl[{1}]", importObject.ParentId, importObject.TargetParentUrl);
				}
			}
		}

		/// <summary>
		/// A missing folder is not an error; a failed delete is recorded as the last error and
		/// logged, not thrown.
		/// </summary>
		public void Cleanup(string exportLocation)
		{
			const string logHeader = "Cleanup";
			try
			{
				if (Directory.Exists(exportLocation))
					Directory.Delete(exportLocation, true);
			}
			catch (Exception e)
			{
				m_lastErrorString = e.Message;
				AddArguments(e.Message);
				SetlastcdMessageId(452985045);
				CVSPLogger.DebugLow(logHeader, "Exception removing directory {0} - {1}", exportLocation, e.ToString());
			}
		}

		/// <summary>
		/// Logs only at the start, when nothing has been processed, and at the end, when processed
		/// reaches or passes the total.
		/// </summary>
		private void OnProgressUpdated_Export(object sender, SPDeploymentEventArgs args)
		{
			int total = args.ObjectsTotal;
			int completed = args.ObjectsProcessed;

			if (completed == 0)
				CVSPLogger.debugLvl(5, "Starting export of {0}", args.ObjectsTotal);
			else if (completed == total || completed > total)
				CVSPLogger.debugLvl(5, "End export of {0}", args.ObjectsTotal);
		}

		private void OnProgressUpdated_Import(object sender, SPDeploymentEventArgs args)
		{
			int total = args.ObjectsTotal;
			int completed = args.ObjectsProcessed;

			if (completed == 0)
				CVSPLogger.debugLvl(5, "Starting import of {0}", args.ObjectsTotal); 
			else if (completed == total || completed > total)
				CVSPLogger.debugLvl(5, "End import of {0}", args.ObjectsTotal);
		}

		/// <summary>
		/// Source URLs are kept in a set, so an object reported twice is counted once.
		/// </summary>
		private void OnObjectImported(object sender, SPObjectImportedEventArgs args)
		{
			CVSPLogger.debugLow("Imported {0} {1} to {2}", args.Type.ToString(), args.SourceUrl, args.TargetUrl);
			m_objectsImported.Add(args.SourceUrl);
		}

		/// <summary>
		/// Casts the deployment object to SPImportObject, so it serves import only; events without
		/// a deployment object are ignored. A .master file with an error of type Error is logged as
		/// a warning and not recorded, while every other case counts as a failure.
		/// </summary>
		private void OnObjectErrored(object sender, SPDeploymentErrorEventArgs args)
		{
			String IntendedTargetObject = null;
			String RecommendedActionString = null;

			if (args.DeploymentObject != null)
			{
				SPImportObject importObject = (SPImportObject)args.DeploymentObject;

				if (args.Recommendation != null)
				{
					RecommendedActionString = String.Format("and recommended {0}", args.Recommendation);
				}

				if (importObject.TargetName != null)
				{
					IntendedTargetObject = String.Format("to {0}", importObject.TargetName);
				}
				if (importObject.SourceUrl.EndsWith(".master") && args.ErrorType == SPDeploymentErrorType.Error)
				{
					CVSPLogger.debugLow("Imported {0} {1} {2} with warning \"{3}\" {4}",
						importObject.Type.ToString(), importObject.SourceUrl, IntendedTargetObject, args.ErrorMessage, RecommendedActionString);
				}
				else
				{
					CVSPLogger.error("Failed {0} {1} {2} with error \"{3}\" {4}",
						importObject.Type.ToString(), importObject.SourceUrl, IntendedTargetObject, args.ErrorMessage, RecommendedActionString);
					// Only the first message for each source URL is kept in the dictionary.
					if (!m_objectsFailed.ContainsKey(importObject.SourceUrl))
						m_objectsFailed.Add(importObject.SourceUrl, args.ErrorMessage);
					// return first error
					m_importErrorMessage = String.Format("Failed {0} {1} - {2}", importObject.Type.ToString(), importObject.SourceUrl, args.ErrorMessage);
				}
			}
		}

		/// <summary>
		/// The export setters take effect only on exports started after they are called.
		/// </summary>
		public void SetExportAllVersions(bool exportAllVersions)
		{
			m_exportAllVersions = exportAllVersions;
		}
		public void SetExportSecurity(bool exportSecurity)
		{
			m_exportSecurity = exportSecurity;
		}

		public void SetExportChangeToken(string exportChangeToken)
		{
			m_exportChangeToken = exportChangeToken;
		}
		public string GetCurrentChangeToken()
		{
			return m_currentChangeToken;
		}


		/// <summary>
		/// These return the live collections, which the next import clears.
		/// </summary>
		public HashSet<string> GetImportedObjects()
		{
			return m_objectsImported;
		}
		public Dictionary<string, string> GetFailedObjects()
		{
			return m_objectsFailed;
		}

		/// <summary>
		/// Returns true for any URL without consulting m_objectsImported.
		/// </summary>
		public bool CheckObjectImported(string objectUrl)
		{
			return true;
		}

		private bool GetImportRetainObjectIdentity(bool retainObjectIdentity)
		{
			string registryDefaultValue = retainObjectIdentity ? "1" : "0";
			string importRetainObjectIdentity = CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent", 
							"dImportRetainObjectIdentity", registryDefaultValue);
			// int.Parse throws on a non-numeric registry value, and ImportSite's outer catch turns
			// that into a failed import; any value above zero, such as "2", means true.
			int iRetain = int.Parse(importRetainObjectIdentity);
			return (iRetain > 0 ? true : false);
		}


		/// <summary>
		/// Returns true whenever no exception occurs, even when the URL names no existing web or
		/// the type is neither WEB nor LIST; in those cases objType stays Invalid. The opened web
		/// goes to the caller, who disposes it.
		/// </summary>
		public virtual bool GetSPObjectToExport(CVSPObject spObject, out SPWeb spWeb, out Guid id, out SPDeploymentObjectType objType)
		{
			const string logHeader = "GetSPObjectToExport";
			spWeb = null;
			id = new Guid();
			objType = SPDeploymentObjectType.Invalid;
			try
			{
				using (SPSite spSite = new SPSite(spObject.sWebUrl))
				{
					spWeb = spSite.OpenWeb();

					// The comparison makes sure the URL names an existing web and not the nearest
					// ancestor that SharePoint opened in its place.
					if (CVSPUtils.CompareUrl(spObject.sWebUrl, spWeb.Url) == true)
					{
						switch (spObject.ObjType)
						{
							case CVSPObjectType.WEB:
								id = spWeb.ID;
								objType = SPDeploymentObjectType.Web;
								break;
							case CVSPObjectType.LIST:
								// Looked up by the object's full path; a missing list throws and
								// is handled by the catch below.
								SPList spList = spWeb.GetList(spObject.sFullPath);
								if ((spList != null) && (spList.RootFolder != null))
								{
									id = spList.ID;
									objType = SPDeploymentObjectType.List;

									// check if unique role assignment. 
                                    if (spList.HasUniqueRoleAssignments)
                                    {
                                        try
                                        {
                                            m_hasUniqueRoleAssignments = true;
                                            // The text begins with the list title followed by the
                                            // literal "0x13", then has one
                                            // CvList_{index}_RoleAssgn element per assignment that
                                            // wraps that assignment's role-definition XML, with
                                            // index counting from 0.
                                            m_uniqueRoleAssignments = spList.Title + "0x13";
                                            int index = 0;
                                            foreach (SPRoleAssignment assgn in spList.RoleAssignments)
                                            {
                                                String loginName = assgn.Member.Name;
                                                try
                                                {
                                                    // Lookup by member ID succeeds only for users; for
                                                    // other members the exception is swallowed and the
                                                    // member name is kept as loginName.
                                                    SPUser user = spWeb.AllUsers.GetByID(assgn.Member.ID);
                                                    loginName = user.LoginName;
                                                }
                                                catch { }
                                                String xml = assgn.RoleDefinitionBindings.Xml;
                                                m_uniqueRoleAssignments += string.Format("<CvList_{0}_RoleAssgn loginName = \"{1}\">",index,loginName);
                                                m_uniqueRoleAssignments += xml;
                                                m_uniqueRoleAssignments += string.Format("</CvList_{0}_RoleAssgn>",index);
                                                ++index;
                                            }
                                        }
                                        catch { }
                                    }
								}
								break;
						}
					}
				}
				return true;
			}
			catch (Exception e)
			{
                CVSPLogger.Error(logHeader, "Exception to extract object {0} info - {1}", spObject.sFullPath, e.ToString());
				m_lastErrorString = e.Message;
				AddArguments(e.Message);
				SetlastcdMessageId(452985043);
				return false;
			}
		}

		public virtual void DeleteSnapshots() { }

		/// <summary>
		/// Only LIST_ITEM, SITE_COLLECTION and LIST have a mapping; every other type returns
		/// Invalid.
		/// </summary>
		private SPDeploymentObjectType ParseSPObjectType(CVSPObjectType objectType)
		{
			switch (objectType)
			{
				case CVSPObjectType.LIST_ITEM:
					return SPDeploymentObjectType.ListItem;
				case CVSPObjectType.SITE_COLLECTION:
					return SPDeploymentObjectType.Site;
				case CVSPObjectType.LIST:
					return SPDeploymentObjectType.List;
			}
			return SPDeploymentObjectType.Invalid;
		}

		private bool FillExportObjectMetadata(SPWeb spWeb, out CVSPObject spObject)
		{
			const string logHeader = "FillExportObjectMetadata";
			spObject = new CVSPObject();

			try
			{
				spObject.sFullPath = spWeb.Url;
				spObject.sRelativePath = spWeb.ServerRelativeUrl;
				spObject.ObjType = CVSPObjectType.WEB;
				spObject.sSiteCollectionUrl = spWeb.Site.Url;
				spObject.sWebAppUrl = spWeb.Site.WebApplication.AlternateUrls.GetResponseUrl(Microsoft.SharePoint.Administration.SPUrlZone.Default).Uri.ToString().TrimEnd(new Char[] { '/' });
			}
			catch (Exception e)
			{
				CVSPLogger.Error(logHeader, "Exception getting Export web metadata {0}", e.Message);
				return false;
			}
			return true;
		}
	}
}
