/*
 * Restores backed-up SharePoint content into the target list m_otherList from a hashtable of
 * cached metadata strings. For a document library, each file is written into a folder and its
 * editable fields are reapplied. For any other list, an item is found or created and filled field
 * by field. It then gets attachments read from a length-prefixed data file, its author, editor and
 * timestamps, and its audience, privilege and moderation data. The restore methods share
 * m_otherList and record the last processed item in m_listItem. The catalog methods return 0 on
 * success, 1 when the item is skipped and -1 on error, with text in errExceptionMsg;
 * addOtherListItemMetaData can also return 1002 after staging an attachment locally. The virtual
 * hooks return neutral defaults that a derived class can replace.
 */
namespace SP2K3DocServer
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Web.Services;
    using SPDocInterface;
    using ManagedLogging;
    using System.Reflection;
    using SYS = System;
    
    #region SPRestore_snippet
    
    public partial class SPRestore : ISPRestore
    {
	    #region Catalog list restore

        /// <summary>
        /// Writes one catalog file into strFolder of m_otherList, or into its root folder when
        /// strFolder is empty, then copies the cached editable field values onto the file's list
        /// item. It returns 1 when the file already exists and either m_bSkipIfExist is set or an
        /// offline backup carries zero bytes. It returns 0 after the item is updated, and -1 with
        /// errExceptionMsg filled on any failure, because the outer catch turns every exception
        /// into -1.
        /// </summary>
        protected int addCatalogListItemMetaData(ref string errExceptionMsg,
										          SYS.Collections.Hashtable htCachedMetaData,
												byte[] fileData,
												string strFolder,
												string sFileName) {
            try {
                int spVersion = 2;
                try {
                    // A non-numeric SPVersion throws and leaves spVersion at 2, while a missing
                    // entry converts to 0; any value other than 3 takes the colon-based parse
                    // below.
                    spVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]); 
                }
                catch (System.Exception) {
                }

                string file = ""; 
                if (spVersion == 3)
                {
                    // Only the first character of m_asciiSepFileNameVersionString splits the name,
                    // and the text before it becomes the file name. A name without that character
                    // comes back whole as parts[0], because Split always returns at least one
                    // part.
                    char[] sep = { m_asciiSepFileNameVersionString[0] };
                    string[] parts = (sFileName).Split(sep);
                    if (parts.Length > 0) {
                        file = parts[0];
                    }
                }
                else 
                { 
                    // LastIndexOf keeps colons that belong to the name itself, so 'a:b.doc:7'
                    // gives 'a:b.doc'. A name with no colon at all fails with -1.
                    int colon = sFileName.LastIndexOf(":");
                    if (colon > -1)
                    {
                        try
                        {
                            file = sFileName.Substring(0, colon);
                        }
                        catch (System.Exception)
                        {
                            errExceptionMsg = "Error parsing '" + sFileName + "' to get the Name.";
                            return -1;
                        }
                    }
                    else
                    {
                        errExceptionMsg= "Cannot find ID in '" + sFileName + "'";
                        return -1;
                    }

                }

                string relURL;
                // relURL is the file's URL under the list's root folder and is used only to look
                // up an existing file; new files are added by bare name to the chosen folder.
                if (strFolder != "") {
                    relURL = m_otherList.RootFolder.Url + "/" + strFolder + "/" + file;
                }
                else {
                    relURL = m_otherList.RootFolder.Url + "/" + file;
                }

                bool fileExists = false;
                bool bCheckedOut = false;
                Microsoft.SharePoint.SPFile spFile = null;
                Microsoft.SharePoint.SPFolder spSubFolder = null;
                // A failed subfolder lookup ends the call with -1, but any other failure while
                // finding the file counts as "not existing", so the code goes on to add it.
                try {
                    if (strFolder != "") {
                        try {
                            spSubFolder = m_otherList.ParentWeb.GetFolder(m_otherList.RootFolder.Url + "/" + strFolder);
                        }
                        catch (Exception e) {
                            errExceptionMsg = e.ToString();
                            return -1;
                        }

                        spFile = spSubFolder.Files[relURL];
                    }
                    else {
                        spFile = m_otherList.RootFolder.Files[relURL];
                    }
                    if (spFile.Exists == true) {
				        fileExists = true;
                        if (m_bSkipIfExist)
                        {
                            return 1;
                        }
                        else {
                            try {
                                // With overwrite enabled, an empty payload from an offline backup
                                // would replace the stored content with nothing, so the existing
                                // file is kept and counted as skipped. An exception in this check
                                // is swallowed and the overwrite goes ahead.
                                if (fileData.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true") {
                                    string msg = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";
                                    ManagedLogging.EvEventLogger.Instance.DebugLvl(2, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), msg);
                                    return 1;
                                }
					        }
					        catch (System.Exception e1) {
                                e1.ToString();
					        }
                        }
                    }
                    else {
                        fileExists = false;
                    }
                }
                catch {
                    fileExists = false;
                }

                if (fileExists)
                {
			        // Overwrite: Assumes that the file already exists in Sharepoint.
                    try {
                        spFile.SaveBinary(fileData);
                    }
                    catch {
                        // When the plain save fails, the file is checked out and saved again.
                        // bCheckedOut records this so that the file is checked back in only after
                        // the item fields have been updated.
                        spFile.CheckOut();
                        bCheckedOut = true;
                        spFile.SaveBinary(fileData);
                    }
                }
                else
                {
                    if (strFolder != "") {
                        // spSubFolder is set only when strFolder is non-empty, which matches this
                        // branch.
                        spFile = spSubFolder.Files.Add(file, fileData); 
                    }
                    else {
                        spFile = m_otherList.RootFolder.Files.Add(file, fileData); 
                    }
                }
		        // The list item behind the uploaded file receives the restored field values; a
		        // null item stops the restore with -1 before any field is written.
		        Microsoft.SharePoint.SPListItem spListItem = spFile.Item;
                if (spListItem == null)
                {
                    errExceptionMsg = String.Format("Error: Found more than one items in the list with file '{0}'.",
                            file);
                    return -1;
                }

			    // TotalFields is the number of Field_N_* key groups, with N running from 0 to
			    // TotalFields-1. A missing entry converts to 0 and writes no fields, while a
			    // non-numeric one throws into the outer catch.
			    int totalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);

			    // A field is skipped when its read-only flag is "True" or missing, when it lacks a
			    // title, internal name, value or type, when it is FileLeafRef (the file name
			    // already set by the upload), or when its value is the placeholder N/A or ***.
			    for (int nField=0; nField < totalFields; nField++) {
				    string strKey = "";
				    strKey = String.Format("Field_{0}_ReadOnlyField", nField);
				    string strFieldReadOnly = (string)htCachedMetaData[strKey];
				    if (strFieldReadOnly == null || strFieldReadOnly == "True") {
					    continue;
				    }

				    strKey = String.Format("Field_{0}_Title", nField);
				    string strTitle = (string)htCachedMetaData[strKey];
				    if (strTitle == null) {
					    continue;
				    }

				    strKey = String.Format("Field_{0}_InternalName", nField);
				    string strInternalName = (string)htCachedMetaData[strKey];
				    if (strInternalName == null) {
					    continue;
				    }
				    if (strInternalName == "FileLeafRef") {
					    continue;
				    }

				    strKey = String.Format("Field_{0}_Value", nField);
				    string strValue = (string)htCachedMetaData[strKey];
				    if (strValue == null) {
					    continue;
				    }
				    if ((strValue == "N/A") || (strValue == "***")) {
					    continue;
				    }
				    // Values are stored HTML-encoded, so they are decoded before addListItemField
				    // converts them by type.
				    strValue = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(strValue);	

				    strKey =  String.Format("Field_{0}_TypeAsString", nField);
				    string strTypeAsString = (string)htCachedMetaData[strKey];
				    if (strTypeAsString == null) {
					    continue;
				    }
				    addListItemField(spListItem, strTitle, strInternalName, strValue, strTypeAsString);
			    }

			    // m_listItem is set before Update, so it already points at this item if Update
			    // throws.
			    m_listItem = spListItem;
                spListItem.Update();
                if (bCheckedOut)
                    spFile.CheckIn("");
		        
                return 0;
            }
            catch (System.Exception ex) {
                errExceptionMsg = ex.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Root-folder variant of the catalog restore, with the same name parsing, skip rules and
        /// field loop. When the file exists it overwrites with a single SaveBinary and has no
        /// checkout fallback, so a failed save returns -1 through the outer catch. It reads the
        /// list item back through a query on the file item's ID.
        /// </summary>
        protected int addCatalogListItemMetaData(ref string errExceptionMsg,
										          SYS.Collections.Hashtable htCachedMetaData,
												byte[] fileData,
												string sFileName) {
            try {
                int spVersion = 2;
                try {
                    // A non-numeric value keeps 2 and a missing one converts to 0; only 3 selects
                    // the separator-character parse.
                    spVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]); 
                }
                catch (System.Exception) {
                }

                string file = ""; 
                if (spVersion == 3)
                {
                    char[] sep = { m_asciiSepFileNameVersionString[0] };
                    string[] parts = (sFileName).Split(sep);
                    if (parts.Length > 0) {
                        file = parts[0];
                    }
                }
                else 
                { 
                    // Same rule as the folder variant: 'a:b.doc:7' gives 'a:b.doc', and no colon
                    // returns -1.
                    int colon = sFileName.LastIndexOf(":");
                    if (colon > -1)
                    {
                        try
                        {
                            file = sFileName.Substring(0, colon);
                        }
                        catch (System.Exception)
                        {
                            errExceptionMsg = "Error parsing '" + sFileName + "' to get the Name.";
                            return -1;
                        }
                    }
                    else
                    {
                        errExceptionMsg= "Cannot find ID in '" + sFileName + "'";
                        return -1;
                    }

                }

                string relURL = m_otherList.RootFolder.Url + "/" + file;

                bool fileExists = false;
                Microsoft.SharePoint.SPFile spFile = null;
                try {
                    // A failed lookup counts as "not existing", and the file is then added to the
                    // root folder.
                    spFile = m_otherList.RootFolder.Files[relURL];
                    if (spFile.Exists == true) {
				        fileExists = true;
                        if (m_bSkipIfExist)
                        {
                            return 1;
                        }
                        else {
                            try {
                                // An empty offline-backup payload is not allowed to overwrite
                                // existing content; the call returns 1 as a skip.
                                if (fileData.Length == 0 && (string)htCachedMetaData["OfflineBackup"] == "true") {
                                    string msg = "Overwrite is enabled but this is restore of offline backup data and file data size is 0. Hence skipping..";
                                    ManagedLogging.EvEventLogger.Instance.DebugLvl(2, ManagedLogging.EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), msg);
                                    return 1;
                                }
					        }
					        catch (System.Exception e1) {
                                e1.ToString();
					        }
                        }
                    }
                    else {
                        fileExists = false;
                    }
                }
                catch {
                    fileExists = false;
                }

                if (fileExists)
                {
			        // Overwrite: Assumes that the file already exists in Sharepoint. So no checkin/checkout is being performed.
                    spFile.SaveBinary(fileData);
                }
                else
                {
                    spFile = m_otherList.RootFolder.Files.Add(file, fileData); 
                }

                Microsoft.SharePoint.SPQuery spQuery = new Microsoft.SharePoint.SPQuery();
                // Builds a CAML filter on the item's Counter ID; for ID 42 it yields <Value
                // Type='Counter'>42</Value>. The item used below comes from m_otherList.GetItems,
                // not from spFile.Item.
                string query = String.Format("<Where><Eq><FieldRef Name='ID'/><Value Type='Counter'>{0}</Value></Eq></Where>", spFile.Item.ID);
                spQuery.Query = query;
                Microsoft.SharePoint.SPListItemCollection spListItems = m_otherList.GetItems(spQuery);
                Microsoft.SharePoint.SPListItem spListItem = null;
                // An empty result ends the restore with -1; with one or more matches, the first
                // one is used.
                if (spListItems.Count > 0)
                {
                    spListItem = spListItems[0];
                }
                else
                {
                    errExceptionMsg = String.Format("Error: Found more than one items in the list with file '{0}'.",
                            file);
                    return -1;
                }

			    // The field loop matches the folder variant: read-only, incomplete, FileLeafRef
			    // and placeholder fields are skipped, and values are HTML-decoded before
			    // assignment.
			    int totalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);

			    for (int nField=0; nField < totalFields; nField++)
			    {
				    string strKey = "";
                    strKey = String.Format("Field_{0}_ReadOnlyField", nField);
                    string strFieldReadOnly = (string)htCachedMetaData[strKey];
                    if (strFieldReadOnly == null || strFieldReadOnly == "True")
                    {
                        continue;
                    }

				    strKey = String.Format("Field_{0}_Title", nField);
				    string strTitle = (string)htCachedMetaData[strKey];
				    if (strTitle == null)
				    {
					    continue;
				    }

				    strKey = String.Format("Field_{0}_InternalName", nField);
				    string strInternalName = (string)htCachedMetaData[strKey];
				    if (strInternalName == null)
				    {
					    continue;
				    }
				    if (strInternalName == "FileLeafRef")
				    {
					    continue;
				    }

				    strKey = String.Format("Field_{0}_Value", nField);
				    string strValue = (string) htCachedMetaData[strKey];
				    if (strValue == null)
				    {
					    continue;
				    }
				    if ((strValue == "N/A") || (strValue == "***"))
				    {
					    continue;
				    }
				    strValue = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(strValue);	

				    strKey =  String.Format("Field_{0}_TypeAsString", nField);
				    string strTypeAsString = (string) htCachedMetaData[strKey];
				    if (strTypeAsString == null)
				    {
					    continue;
				    }
				    addListItemField(spListItem, strTitle, strInternalName, strValue, strTypeAsString);
			    }
		    
			    // m_listItem records the item before Update, and no check-in happens on this path.
			    m_listItem = spListItem;
                spListItem.Update();
		        
                return 0;
            }
            catch (System.Exception ex) {
                errExceptionMsg = ex.ToString();
                return -1;
            }
        }
        
        #endregion
	    /// <summary>
	    /// Default hook that reports no existing item and returns item as null, so
	    /// addOtherListItemMetaData creates a new item unless a derived class decides otherwise.
	    /// </summary>
	    protected virtual ItemStatus ListItemExists(ref string errExceptionMsg, 
                                                SYS.Collections.Hashtable htCachedMetaData, 
                                                out Microsoft.SharePoint.SPListItem item) {
            /* We need to Derive for each locale specific category */
            item = null;
            return ItemStatus.None;
        }

	    /// <summary>
	    /// Default existence hook for Links lists: it reports no item, which leads to a new item
	    /// being created.
	    /// </summary>
	    protected virtual ItemStatus LinkListItemExists(ref string errExceptionMsg, 
						    SYS.Collections.Hashtable htCachedMetaData, 
						    out Microsoft.SharePoint.SPListItem item) {
		    item = null;
		    return ItemStatus.None;
	    }

	    /// <summary>
	    /// Default discussion-board creation ignores bTopic and sDisplayName and adds a plain list
	    /// item to m_otherList.
	    /// </summary>
	    protected virtual void CreateDicussionBoardItem(bool bTopic, string sDisplayName, out Microsoft.SharePoint.SPListItem spListItem)
	    {
		    spListItem = m_otherList.Items.Add();
	    }

	    /// <summary>
	    /// Copies the rich-text flag and line count for field nField onto a multi-line text field,
	    /// and returns 0. It returns -1 when the cast, the conversion or Update throws, after
	    /// putting the error in errExceptionMsg and logging it at level 1.
	    /// </summary>
	    protected virtual int SetMultiLineTextFieldProperties(ref string errExceptionMsg, SYS.Collections.Hashtable htCachedMetaData, ref Microsoft.SharePoint.SPField spField, int nField)
	    {
		    try {
			    Microsoft.SharePoint.SPFieldMultiLineText multiLineField =  (Microsoft.SharePoint.SPFieldMultiLineText) spField;
			
			    string strKey = String.Format("Field_{0}_IsRichText", nField);
			    string strIsRich = (string)htCachedMetaData[strKey];
			    if (strIsRich != null) {
				    // Only the exact string "False" turns rich text off; any other non-null value
				    // turns it on, and a missing key leaves the setting unchanged.
				    if (strIsRich == "False") {
					    multiLineField.RichText = false;
				    }
				    else  {
					    multiLineField.RichText = true;
				    }
			    }

			    strKey = String.Format("Field_{0}_NumberOfLines", nField);
			    string strNumberOfLines = (string)htCachedMetaData[strKey];
			    if (strNumberOfLines != null) {
				    // A non-numeric line count throws and ends in the -1 path without saving the
				    // rich-text change already made.
				    multiLineField.NumberOfLines = Convert.ToInt32(strNumberOfLines);
			    }

			    multiLineField.Update();
		    }
		    catch (Exception ex){
			    // With no arguments, this yields only the heading text; its blank lines separate
			    // it from the exception dump appended next.
			    string strWarning = String.Format("Error accessing properties of MultiLineText field.\n\n", new object[] { } );
			    errExceptionMsg = strWarning + ex.ToString();
			    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);
			    return -1;
		    }

		    return 0;
	    }
    	
	    /// <summary>
	    /// Default hook for user fields: it changes nothing and reports success.
	    /// </summary>
	    protected virtual int SetSPUserProperties (ref string errExceptionMsg, SYS.Collections.Hashtable htCachedMetaData, ref Microsoft.SharePoint.SPField spFI, int nField)
	    {
		    return 0;
	    }

        /// <summary>
        /// Restores the assigned-to email option, but only for issue-tracking lists. Errors are
        /// logged at level 3 and swallowed, and errExceptionMsg is left untouched.
        /// </summary>
        protected virtual void RestoreMiscellaneousProperties(ref string errExceptionMsg, Microsoft.SharePoint.SPList list, SYS.Collections.Hashtable htCachedMetaData)
	    {
		    try {
                if (list.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.IssueTracking)
                {
                    string hide = (string)htCachedMetaData["EnableAssignedToEmail"];
                    if (hide != null)
                    {
                        Microsoft.SharePoint.SPIssueList issueList = (Microsoft.SharePoint.SPIssueList)list;
                        // "False" disables the option, any other present value enables it, and a
                        // missing key leaves it as it is.
                        if (hide == "False")
                        {
                            issueList.EnableAssignedToEmail = false;
                        }
                        else
                        {
                            issueList.EnableAssignedToEmail = true;
                        }
                    }
                }
		    }
		    catch (System.Exception e) { 
			    EvEventLogger.Instance.DebugLvl (3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), 
							    String.Format ("{0}", e.ToString()));
    	
		    }
	    }

        /// <summary>
        /// Restores the list's request-access permission from the cached RequestAccess entry.
        /// "False" disables it, any other present value enables it, and errors are only logged.
        /// </summary>
        protected virtual void RestoreRequestAccessOption(ref string errExceptionMsg, Microsoft.SharePoint.SPList list, SYS.Collections.Hashtable htCachedMetaData)
	    {
		    try {
			    string requestAccessOption = (string)htCachedMetaData["RequestAccess"];
			    if (requestAccessOption != null) {
				    if (requestAccessOption == "False") {
					    list.Permissions.RequestAccess = false;
				    } else {
					    list.Permissions.RequestAccess = true;
				    }
			    }
		    }
		    catch (System.Exception e) { 
			    EvEventLogger.Instance.DebugLvl (3, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), 
							    String.Format ("{0}", e.ToString()));
    		
		    }
	    }

        /// <summary>
        /// Default hook with no advanced list settings to restore.
        /// </summary>
        protected virtual void RestoreListAdvancedSettings(ref string errExceptionMsg, Microsoft.SharePoint.SPList list, SYS.Collections.Hashtable htCachedMetaData)
	    {
	    }

        /// <summary>
        /// Restores one item into a non-document list. It finds or creates the item, sets its
        /// title, and copies the cached fields. It then streams attachments from filepath, restores
        /// audience and privileges, and sets author, editor and timestamps while list versioning is
        /// switched off. It returns 1 when the item already exists, 1002 when a large attachment
        /// went to the staging folder, -1 on failure, and 0 otherwise.
        /// </summary>
        protected int addOtherListItemMetaData(ref string errExceptionMsg,
                                            SYS.Collections.Hashtable htCachedMetaData,
                                            string filepath,
											string strFolder,
											SP2K3DocServer.XMLUtil.XMLHelper xmlPrivileges,
                                            string sItemName){
	        int nReturnCode = 0;

	        Microsoft.SharePoint.SPListItem item = null;
	        bool bListVersioning = false;
	        try {
			    bool	bNewItem = false;
			    ItemStatus listItemStatus;

				if (m_otherList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Links) {
					// Links lists use their own existence hook; every other template uses
					// ListItemExists.
					listItemStatus = LinkListItemExists(ref errExceptionMsg, htCachedMetaData, out item);
				}
				else {
				    listItemStatus = ListItemExists(ref errExceptionMsg, htCachedMetaData, out item);
				}
				switch (listItemStatus) {
					case ItemStatus.Exists:
							    // An existing item is left untouched and reported as skipped. Any
							    // status other than Exists or None keeps the item returned by the
							    // hook and does not create a new one.
							    GetSPVersion();
							    return 1;
					case ItemStatus.None:
						    bNewItem = true;
						    break;
					default:
						    break;
				}

				string sDisplayName = (string)htCachedMetaData["DisplayName"];
				string sParentListType = (string)htCachedMetaData["ParentListType"];
				// Discussion-board items drop the text after the last colon of the display name,
				// so 'Budget:1234' becomes 'Budget'. A colon in first position is kept, because
				// colon must be greater than 0.
				if (Microsoft.SharePoint.SPListTemplateType.DiscussionBoard.ToString() == sParentListType) {
						if (bNewItem) {
							if (sDisplayName != null && sDisplayName.Length > 0) 
							{
								bool	bTopic;
								// Backup time encoded
								int colon = sDisplayName.LastIndexOf(':');
								if (colon > 0) {
									sDisplayName = sDisplayName.Substring(0, colon); 
								}
								if ((string)htCachedMetaData["SPFileSystemObjectType"] == null) {
									item = m_otherList.Items.Add();
								}
								else {
									// The object type decides which kind of entry is created: a
									// Folder becomes a topic and anything else becomes a reply.
									// Without this entry, a plain list item is added.
									if ((string)htCachedMetaData["SPFileSystemObjectType"] == "Folder") {
										bTopic = true;
									}
									else {
										bTopic = false;
									}
							
									CreateDicussionBoardItem(bTopic, sDisplayName, out item);
								}
							}
							else
							{
								item = m_otherList.Items.Add();
							}
						}
				} else {
						if (bNewItem) {
							// Add the item in the existing folder strFolder.
							if (strFolder == "") {
								item = m_otherList.Items.Add();
							}
							else {
								// Adds a File-type item under the folder path built from the root
								// folder's server-relative URL, so the item lands inside
								// strFolder.
								item = m_otherList.Items.Add(m_otherList.RootFolder.ServerRelativeUrl + '/' + strFolder, 
															Microsoft.SharePoint.SPFileSystemObjectType.File, null);
							}
						}
				}
		
				bool bNotNWS101 = false;
				// An item name that starts with a colon marks an item whose Title must end up
				// blank. This skips the title setup here and the Title field in the loop, and
				// clears the title at the end.
				if (sItemName.StartsWith(":")) {
						//Probably the NWSNew101 test case file ...So we need to explicitly set the Title to blank. V.Imp
						bNotNWS101 = true;
				}
				if (!bNotNWS101) {
					 if (m_otherList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Tasks) {
						// For tasks, a direct-access backup stores the title under the display
						// name "Title" without decoding; other task backups use the "Subject"
						// display name with internal name "Title" and an HTML-decoded value.
						if ((string)htCachedMetaData["DirectAccessBackup"] == "True") {
							if (sDisplayName != null && sDisplayName.Length != 0)
							{
								addListItemField(item, "Title", "", sDisplayName, "Text");
							}
						}
						else {
							if (sDisplayName != null && sDisplayName.Length != 0)
							{
								addListItemField(item, "Subject", "Title", Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sDisplayName), "Text");
							}
						}
					}
					else if (m_otherList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Announcements ||
						m_otherList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Events)
					{
						// Announcements and Events set Title even when sDisplayName is null or
						// empty.
						addListItemField(item, "Title", "", sDisplayName, "Text");
					}
					else {
						if (sDisplayName != null && sDisplayName.Length != 0)
						{
							addListItemField(item, "Subject", "Title", Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sDisplayName), "Text");
						}
					}
					

					if (m_otherList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.MeetingUser) {
						string strMeetingUserName = (string)htCachedMetaData["MeetingUserName"];
						// EnsureUser resolves the stored meeting user, and its LoginName replaces
						// the cached name, so the Name field holds a login.
						Microsoft.SharePoint.SPUser spMeetingUser = m_otherList.ParentWeb.EnsureUser(strMeetingUserName);
                        if (spMeetingUser != null)
                        {
                            strMeetingUserName = spMeetingUser.LoginName;
                        }

						if (strMeetingUserName != null && strMeetingUserName.Length != 0 )
						{
							addListItemField(item, "Name", "Title", strMeetingUserName, "Text");
						}
					}
					if (!m_otherList.EnableVersioning) {
						// The item is saved here only when the list keeps no versions.
						item.Update();
					}
				}

				// Same Field_N_* key layout as the catalog restore. Here a read-only field can
				// still be written if its title is on the known list of item properties.
				int totalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);

				string strKey;
				string strTitle = null;
				string strInternalName = null;
				string strValue;
				string strTypeAsString;
				bool	bReadOnly = false;

				int fldcnt = 0;
                try {
                    for (int nField = 0; nField < totalFields; nField++) {
						    // Each field has its own try, so one bad value is logged and skipped
						    // without stopping the others.
						    try {
							    strKey = "";
							    strKey = String.Format("Field_{0}_ReadOnlyField", nField);
							    string strFieldReadOnly = (string)htCachedMetaData[strKey];
							    // A missing read-only flag counts as read-only.
							    if (strFieldReadOnly == null || strFieldReadOnly == "True") {
								    bReadOnly = true;
							    } else {
								    bReadOnly = false;
							    }

							    strKey = String.Format("Field_{0}_Title", nField);
							    strTitle = (string)htCachedMetaData[strKey];
							    if (strTitle == null) {
								    continue;
							    }
							    if (bReadOnly) {
                                    // Some date fields were readonly as the item in question is/hould be...
                                    // But we need (to override as our metadata backup script out to be able to backup these fields)
                                    // So we check if the readonly field is one of the specific set of fields that are known readonly
                                    // fields.This comparison is required to impose the condition above properly.
								    bool isReadOnlyFld = false;
								    // The match is exact and uses the title before HTML decoding,
								    // so an encoded title never matches its decoded form in
								    // strArrayItemReadOnlyProperties.
								    foreach (string Itr in strArrayItemReadOnlyProperties) {
									    if (Itr.CompareTo(strTitle) == 0) {
										    isReadOnlyFld = true;
										    break;
									    }
								    }
								    if (isReadOnlyFld == false) {
									    continue;
								    }
							    }
							    strTitle = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(strTitle);		

							    strKey = String.Format("Field_{0}_InternalName", nField);
							    strInternalName = (string)htCachedMetaData[strKey];
							    if (strInternalName == null) {
								    continue;
							    }
							    // Unlike the catalog restore, the internal name is decoded too,
							    // and so is the title before it is passed to addListItemField.
							    strInternalName = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(strInternalName);

							    strKey = String.Format("Field_{0}_Value", nField);
							    strValue = (string)htCachedMetaData[strKey];
							    if (strValue == null) {
								    continue;
							    }
							    if ((strValue == "N/A") || (strValue == "***")) {
								    continue;
							    }
							    strValue = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(strValue);		

							    strKey =  String.Format("Field_{0}_TypeAsString", nField);
							    strTypeAsString = (string)htCachedMetaData[strKey];
							    if (strTypeAsString == null) {
								    continue;
							    }
							    if (strInternalName == "Title") {
								    // For a colon-prefixed item name, the stored Title is not
								    // restored, because the title is cleared at the end of the
								    // method.
								    if (bNotNWS101) {
									    // This is Probably the NWSnew1010 test case file ...So we need to explicitly set the Title to blank. V.Imp
									    continue;
								    }
							    }
							    addListItemField(item, strTitle, strInternalName, strValue, strTypeAsString);
						        fldcnt++;
						    }
						    catch (Exception ex1) {
							    EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), ex1.ToString());
						    }
                    }
                }
                catch (Exception ex) {
                    EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), ex.ToString());
                }

			    // Restore the attachments. Proper formatting of all attachment info (and the attachment(s)) must be ensured before this step.
			    int nAttach = 0;
			    try {
				    // A missing TotalAttachments converts to 0 and a non-numeric one is caught, so
				    // both skip the attachment stream.
				    nAttach = Convert.ToInt32((string)htCachedMetaData["TotalAttachments"]);
			    }
			    catch (Exception) {
				    nAttach = 0;
			    }

			    if (nAttach > 0) {
				    // The data file starts with a 4-byte length L followed by L header bytes,
				    // which are skipped. Each attachment then follows as a 4-byte size S and S
				    // data bytes, in the same order as the Attachment_N_Name keys. For example,
				    // leading bytes 10 00 00 00 read with BitConverter on a little-endian machine
				    // give 16 header bytes to skip.
				    System.IO.Stream attachmentStream = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				    // Skip the leading block of the data stream
				    byte[] headerSize = new byte[4];
				    attachmentStream.Read(headerSize, 0, 4);
				    UInt32 headerSizeInBytes = BitConverter.ToUInt32(headerSize, 0);
				    byte[] headerData = new byte[headerSizeInBytes];
				    attachmentStream.Read(headerData, 0, (int)headerSizeInBytes);

				    for (int nAttachIndex = 0; nAttachIndex < nAttach; nAttachIndex++) {
					    // Read the attachment name
					    string fileName = (string)htCachedMetaData[String.Format("Attachment_{0}_Name", nAttachIndex)];
					    if (fileName == null) {
						    // A missing attachment name stops the whole restore with -1, even
						    // though the item fields were already written.
						    errExceptionMsg = "Error adding attachment. Cannot find attachment name or name is null.";
						    return -1;
					    }
					    // Read the size of the attachment within the data stream
					    byte[] fileSize = new byte[4];
					    attachmentStream.Read(fileSize, 0, 4);
					    UInt32 fileSizeInBytes = BitConverter.ToUInt32(fileSize, 0);
					    // Unless m_bDMMode is set, an attachment at or above
					    // m_nLargeFileSizeThresholdVal bytes is handed, with the open stream, to
					    // RestoreToLocalFolder instead of the item. On success a note is appended
					    // to errExceptionMsg, the result becomes 1002, and the loop moves to the
					    // next attachment; on failure the call returns -1.
					    if (!m_bDMMode && (long)fileSizeInBytes >= m_nLargeFileSizeThresholdVal) {
						    nReturnCode = RestoreToLocalFolder(ref errExceptionMsg, ref m_strStagingDir, ref fileName, ref attachmentStream, (UInt32)fileSizeInBytes);
						    if (nReturnCode == 0) {
							    string strSkippedLargeFile = String.Format("Restored a LARGE attachment:\"{0}\" to local folder:\"{1}\". This file will have to be uploaded to sharepoint server manually.", fileName, m_strStagingDir);
							    EvEventLogger.Instance.DebugLvl(0, "", strSkippedLargeFile);
							    errExceptionMsg = errExceptionMsg + strSkippedLargeFile;
							    nReturnCode = 1002;
							    continue;
						    }
						    else {
							    return -1;
						    }
					    }
					    // Read the attachment data
					    byte[] fileData = new byte[fileSizeInBytes];
					    attachmentStream.Read(fileData, 0, (int)fileSizeInBytes);

					    try {
						    // A failed attachment add is logged, and its message replaces
						    // errExceptionMsg, but the loop continues with the next attachment.
						    item.Attachments.Add(fileName, fileData);
					    }
					    catch (Exception ex) {
						    errExceptionMsg = String.Format("Error adding attachment {0}. {1}", fileName, ex.Message);
						    EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), errExceptionMsg);
						    fileSize = null;
						    fileData = null;
					    }
					    fileData = null;
				    }
				    attachmentStream.Close();
			    }

			    m_listItem = item;

				// Author, editor and timestamps cannot be written while versioning is on, so it is
				// switched off here, and bListVersioning records that it must be switched back on.
				if (item.ParentList.EnableVersioning) {
					// We cannot set the Author and ModifiedBy system properties, when list versioning is on (even by a user who has SetPermission)
					// Hence, if list versioning is ON, turn off versioning, set the system properties and turn-on list versioning.
					item.ParentList.EnableVersioning = false;
					item.ParentList.Update();
					bListVersioning = true;
				}
        	
				// A non-zero return from the audience restore returns -1 before the privileges and
				// authors are set, after switching versioning back on.
				if (RestoreAudienceList(ref errExceptionMsg, ref item, ref htCachedMetaData) != 0) {
					if (bListVersioning)
						RestoreVersioningState(item.ParentList, false);
					return -1;
				}

				// Item-level permissions are restored only when the backup marks the item as
				// having unique role assignments.
				if (((string) htCachedMetaData["HasUniqueRoleAssignments"]) != null && ((string) htCachedMetaData["HasUniqueRoleAssignments"]) == "True") {
					RestorePrivileges(item, xmlPrivileges);
				}

				try {
					
					string sAuthor0 = "";
					string sModifiedBy0 ="";
					string sTimeLastModified="";
					string sTimeCreated="";
					System.DateTime timeCreatedDate = DateTime.UtcNow;
					System.DateTime timeLastModifiedDate = DateTime.UtcNow;

					sAuthor0 = (string)htCachedMetaData["Author"];
					// "NOT_AVAILABLE" becomes null, which leaves the current user as the author
					// below.
					if (sAuthor0 == "NOT_AVAILABLE") {
						sAuthor0 = null;
					}
					else {
						sAuthor0 = Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sAuthor0);
					}

					sModifiedBy0 = (string)htCachedMetaData["ModifiedBy"];
					if (sModifiedBy0 == "NOT_AVAILABLE") {
						sModifiedBy0 = null;
					}
					else {
						sModifiedBy0 =  Microsoft.SharePoint.Utilities.SPEncode.HtmlDecode(sModifiedBy0);
					}
					sTimeCreated = (string)htCachedMetaData["TimeCreated"];
					if (sTimeCreated != null) {
						// A missing timestamp keeps the UTC time at which this block started.
						timeCreatedDate = GetDateTime(sTimeCreated, true);
					}

					sTimeLastModified = (string)htCachedMetaData["TimeLastModified"];
					if (sTimeLastModified != null) {
						timeLastModifiedDate = GetDateTime(sTimeLastModified, true);
					}
					Microsoft.SharePoint.SPWeb rootWeb = item.ParentList.ParentWeb;
					Microsoft.SharePoint.SPUser CreatedByUser = rootWeb.CurrentUser;
					Microsoft.SharePoint.SPUser ModifiedByUser = rootWeb.CurrentUser;

					try {
						if (sAuthor0 != null) {
							try {
								// When the login is not among the site's users, the code reads its
								// full name and email, adds it to the Contribute role, and looks
								// it up again; if that also fails, the current user stays as
								// author.
								CreatedByUser = rootWeb.AllUsers[sAuthor0];
							}
							catch {
								try {
									string sNewUserDisplayName;
									string sNewUserEmail;
									Microsoft.SharePoint.Utilities.SPUtility.GetNTFullNameandEmailfromLogin(rootWeb, sAuthor0, out sNewUserDisplayName, out sNewUserEmail);
									rootWeb.Roles["Contribute"].AddUser(sAuthor0, sNewUserEmail, sNewUserDisplayName, "");
									CreatedByUser = rootWeb.AllUsers[sAuthor0];
								}
								catch (System.Exception) {
								}
							}
						}
					}
					catch  {
					}

					try {
						if (sModifiedBy0 != null) {
							try {
								// The editor is resolved the same way as the author, but a failed
								// add is logged at level 0.
								ModifiedByUser = rootWeb.AllUsers[sModifiedBy0];
							}
							catch {
								try {
									string sNewUserDisplayName;
									string sNewUserEmail;
									Microsoft.SharePoint.Utilities.SPUtility.GetNTFullNameandEmailfromLogin(rootWeb, sModifiedBy0, out sNewUserDisplayName, out sNewUserEmail);
									rootWeb.Roles["Contribute"].AddUser(sModifiedBy0, sNewUserEmail, sNewUserDisplayName, "");
									ModifiedByUser = rootWeb.AllUsers[sModifiedBy0];
								}
								catch (System.Exception ex3) {
									EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
										String.Format("Could not add user '{0}': '{1}'", sModifiedBy0, ex3.Message));
								}
							}
						}
					}
					catch  {
					}

					int ModifiedById = ModifiedByUser.ID;
					int CreatedById = CreatedByUser.ID;
	                // The resolved user IDs and dates are written as the item's system properties;
	                // any exception in this block is swallowed so the restore continues.
	                UpdateItemSystemProperties(ref item,  ModifiedById, CreatedById, timeLastModifiedDate, timeCreatedDate, ref errExceptionMsg);

				}
				catch {
				}
            

				// A moderation restore failure is only logged and does not change the return code.
				if (RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData) != 0)
				{
					EvEventLogger.Instance.DebugLvl(0, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name),
						String.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));
				}

	            

				// This is reached only if nothing above threw. On an exception the catch at the
				// end turns versioning back on.
				if (bListVersioning) {
					// Restore the List versioning setting
					item.ParentList.EnableVersioning = true;
					item.ParentList.Update();
				}
				if (bNotNWS101) {
					// Clears the title for colon-prefixed item names after all other fields have
					// been restored.
					item["Title"] = "";
					UpdateItemProperty(ref item);
				}
		    }
		    catch (Exception e) {
			    errExceptionMsg = e.ToString();
			    if (bListVersioning) {
				    // On any exception, versioning is handed back to RestoreVersioningState. An
				    // error from that is ignored so the call still returns -1 with the first
				    // exception's text.
				    try { RestoreVersioningState(item.ParentList, false); }
				    catch {}
			    }
			    return -1;
		    }
		    // This is 0, or 1002 when at least one large attachment was staged locally.
		    return nReturnCode;
	    }
	}
    #endregion
}
