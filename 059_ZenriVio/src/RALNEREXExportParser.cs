/*
 * Turns a staged export folder into a flat dictionary of objects keyed by destination folder path,
 * then hands those objects out one at a time. ParseExport resets all state and attaches the
 * top-level XML files to the root entry. It reads user SIDs from UserGroup.xml, then streams
 * Manifest.xml: root-level elements stay in a rebuilt top-level manifest, every other object is
 * cut out into its own folder (one subfolder per version) with its own Manifest.xml, and role
 * assignments are copied into those manifests and optionally turned into ACL strings.
 * VerifyParsing then requires every non-empty file under the folder to be referenced by some
 * object. Callers loop over GetNextObject and call GetFileList for the entry just returned;
 * ExtractMergeSPObject is a separate pass that moves leaf items into per-id folders beside the
 * staged folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using ZenriVio;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;
using System.Xml.Serialization;
using PrideZa.UserGroupMap;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections;
using System.Globalization;

namespace ZenriVio
{
    /// <summary>
    /// This module gets information about a SharePoint export that is staged on the server as a folder.
    /// 
    /// ParseExport: This call parses the export manifest and collects information of SharePoint objects. Every SPObject is stored in
    /// a dictionary (m_objects) together with its files, File Date/Time Created, Modified, version and ACL information.
    /// 
    /// GetNextObject: This call returns the next object in the dictionary.
    /// 
    /// GetFileList: Returns the files associated with the object obtained last from GetNextObject.
    /// 
    /// </summary>
    public class RALNEREXExportParser
    {
        /// <summary>
        /// Manifest.xml names both the export's top-level manifest and every per-object manifest
        /// written by ExtractSPObject. The temp name holds the original top-level manifest while
        /// ParseExportManifest rewrites it in place, and that temp file is deleted only after a
        /// successful save.
        /// </summary>
        const string MANIFEST_XML_FILE_NAME = "Manifest.xml";
        const string MANIFEST_XML_TEMP_FILE_NAME = "Manifest_temp.xml";

        /// <summary>
        /// Message IDs stored in m_lastexportparsererror: the first for any parse, verification or
        /// extraction failure, the second when GetNextObject has nothing left or ParseExport has
        /// not succeeded.
        /// </summary>
        const int MSG_EXPORT_PARSER_EXCEPTION = 452985043;
        const int MSG_NO_MORE_OBJECTS = 452985042;

        /// <summary>
        /// Most of the functions catch exception internally and return false when failing; 
        /// Use this to get more information about the failure (like which object failed and how) neatly printed.
        /// </summary>
        private string m_lastError;
        /// <summary>
        /// Reset to empty at the start of ParseExport, GetNextObject and GetFileList; the private
        /// failure paths overwrite it, and ParseExport keeps a message set deeper down instead of
        /// writing its generic one.
        /// </summary>
        public string LastError
        {
            get { return m_lastError; }
            private set { m_lastError = value; }
        }

        /// <summary>
        /// Every parsed object keyed by its destination folder: "" is the export root, and other
        /// keys are folder paths under the export built by ExtractSPObject. Dictionary.Add throws
        /// on a repeated key, so entries whose key can recur go through AddOrUpdateObject.
        /// </summary>
        private Dictionary<string, RALNEREXExportParserObject> m_objects = new Dictionary<string, RALNEREXExportParserObject>();
        /// <summary>
        /// Set only after ParseExport fully succeeds, and set back to null when exhausted; null
        /// makes GetNextObject report no more objects. GetFileList reads its Current, so it belongs
        /// after a GetNextObject call that returned true.
        /// </summary>
        private IEnumerator m_objectEnumerator = null;

        /// <summary>
        /// Role definitions element from the manifest. ExtractSPRoleAssignments writes it into each
        /// target manifest, so it has to come from an element earlier in the manifest than the
        /// assignments.
        /// </summary>
        private XmlNode m_DeploymentRoles = null;
        /// <summary>
        /// User id to login name and SID, filled by ParseUserInfo. GetNextObject maps an object's
        /// author id through it, and UpdateIdxAclInfo maps role principal ids through it.
        /// </summary>
        private Dictionary<string, RALNEREXSecurityObject> m_userObjects = new Dictionary<string, RALNEREXSecurityObject>();
        /// <summary>
        /// Concatenation of one ACL entry per user in UserGroup.xml, built only when ACL collection
        /// is on; GetNextObject falls back to it for objects that have no ACL of their own.
        /// </summary>
        private string m_currentWebDfltAclInfo = "";
        /// <summary>
        /// Highest version string of the item being split by ParseItem; ParseSPObjectXML marks a
        /// parsed object as latest when its Version equals this text. It is cleared at the start of
        /// each ParseItem call and otherwise carries the value from the last item.
        /// </summary>
        private string m_currentItemLatestVersion = "";
        /// <summary>
        /// The same instance serves every failure: the class sets MessageID and adds arguments to
        /// it but never replaces or clears it, ParseExport included.
        /// </summary>
        private CMessageInfo m_lastexportparsererror = new CMessageInfo();

        /// <summary>
        /// Read during parsing by ParseUserInfo and ExtractSPRoleAssignments, so it must be set
        /// before ParseExport to have any effect.
        /// </summary>
        public Boolean m_IsAclCollectionEnabled = false;

        /**
        *   Return CMessageInfo
        **/
        public CVSPUtilsNamespace.CMessageInfo GetLastExportParserError()
        {
            return m_lastexportparsererror;
        }
        /// <summary>
        /// Parse the export manifest, export and build object list.
        /// </summary>
        /// <param name="path">Path of Export folder</param>
        /// <returns>True if Success, False otherwise</returns>
        public bool ParseExport(string rootUrl, string path)
        {
            string constMethodName = "ParseExport";

            try
            {
                CVSPLogger.Debug(constMethodName, "Parsing Export of {0} at {1}", rootUrl, path);

                LastError = "";

                // Clears every collection and cursor so one instance can parse another export; the
                // error record in m_lastexportparsererror is left as it was.
                m_objects.Clear();
                m_objectEnumerator = null;
                m_DeploymentRoles = null;
                m_userObjects.Clear();
                m_currentWebDfltAclInfo = "";

                // Add the root element with empty path.
                AddObject("", CVSPObjectType.SP_INVALID);

                // Only XML files directly in the export folder are listed (GetFileSystemEntries is
                // not recursive); attaching them to the root entry makes VerifyParsing count them
                // as referenced.
                string[] xmlFileList = Directory.GetFileSystemEntries(path, "*.xml");
                foreach (string xmlFilePath in xmlFileList)
                {
                    AddFileToObject("", xmlFilePath);

                    // Parsing User Info only for UserGroup.xml
                    if(xmlFilePath.Contains("UserGroup.xml"))
                    {
                        CVSPLogger.TraceLow(constMethodName, "Parsing UserInfo from {0}", xmlFilePath);
                        // Matched by substring, so any top-level name containing UserGroup.xml is
                        // parsed. Failures inside are logged and stored in LastError but do not
                        // stop the parse, which can leave m_userObjects partly filled.
                        ParseUserInfo(xmlFilePath);
                        CVSPLogger.TraceLow(constMethodName, "Completed Parsing UserInfo from {0}", xmlFilePath);
                    }
                }

                // For better diagnostics in case of failure before check-in succeeds
                AddFileToObject("", Path.Combine(path, "export.log"));

                // Walk over the manifest and add objects and files to the dictionary.
                if (!ParseExportManifest(rootUrl, path, MANIFEST_XML_FILE_NAME))
                {
                    // ParseExportManifest sets a specific LastError in its catch paths; the
                    // generic text is used only when a nested step returned false without leaving
                    // a message.
                    if (LastError.Length == 0)
                        LastError = "Failed to parse export manifest for " + rootUrl + " at " + path;

                    return false;
                }

                CVSPLogger.Trace(constMethodName, "Completed Parsing Export of {0} at {1}", rootUrl, path);

                // Runs after the manifest split because it relies on every per-object manifest and
                // data file already being recorded in m_objects; as a side effect it also fills
                // each object's size.
                if (!VerifyParsing(path))
                {
                    CVSPLogger.Error(constMethodName, "Verification failed for {0} at {1}", rootUrl, path);
                    LastError = "Verification failed";
                    m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                    m_lastexportparsererror.AddArguments(String.Format("Verification failed for {0} at {1}", rootUrl,path));
                    return false;
                }

                // The cursor is created only on full success, so after any failed parse
                // GetNextObject returns false straight away.
                m_objectEnumerator = m_objects.GetEnumerator();
            }
            catch (Exception ex)
            {
                // Anything thrown outside the nested try blocks ends here, for example a missing
                // export folder when GetFileSystemEntries runs.
                CVSPLogger.Error(constMethodName, "Exception while parsing export - {0}", ex.ToString());
                LastError = String.Format("Exception while parsing export for {0} at {1}, {2}", rootUrl, path, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while parsing export for {0} at {1}, {2}", rootUrl, path, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get next object in the list from the pre-parsed export.
        /// </summary>
        /// <param name="objectName">Exported Object Name</param>
        /// <param name="objectInfo">Object info for the exported object</param>
        /// <returns>True if Success, False otherwise</returns>
        public bool GetNextObject(out string objectName, ref CVSPObjectInfo objectInfo)
        {
            // Outputs are reset first so that a false return always leaves an empty name.
            objectName = "";
            LastError = "";

            // Null means ParseExport has not succeeded or an earlier call has already reached the
            // end.
            if (m_objectEnumerator == null)
            {
                m_lastexportparsererror.MessageID = MSG_NO_MORE_OBJECTS;
                m_lastexportparsererror.AddArguments("");
                return false;
            }

            if (!m_objectEnumerator.MoveNext())
            {
                // Dropping the cursor sends every later call into the null branch above until the
                // next successful ParseExport.
                m_objectEnumerator = null;
                m_lastexportparsererror.MessageID = MSG_NO_MORE_OBJECTS;
                m_lastexportparsererror.AddArguments("");
                return false;
            }

            // The non-generic IEnumerator yields boxed KeyValuePair values, hence the cast.
            KeyValuePair<string, RALNEREXExportParserObject> currentObject = (KeyValuePair<string, RALNEREXExportParserObject>)m_objectEnumerator.Current;

            // objectInfo is passed by ref and several of its fields (owner, version, ACL, failure
            // message) are assigned only on some paths, so any field not set here keeps whatever
            // the caller's object held before.
            objectInfo.isHidden = false;

            // The root entry, key "", is reported with an empty name; every other entry reports
            // its stored url. Version entries of one item share the same url, so successive calls
            // can return the same name with different versions.
            if (currentObject.Key != "")
                objectName = currentObject.Value.url;
            else
                objectName = "";

            objectInfo.type = currentObject.Value.type;
            // Only list items and files are leaves; for containers the version field is left
            // untouched.
            objectInfo.isParent = IsSPObjectTypeParent(objectInfo.type);
            objectInfo.created = currentObject.Value.timeCreated;
            objectInfo.modified = currentObject.Value.timeModified;
            if (!objectInfo.isParent)
                objectInfo.version = currentObject.Value.version;
            // Every object is reported with bAltPath true and isHidden false, whatever the stored
            // entry's own flags are.
            objectInfo.bAltPath = true;
            objectInfo.isLatestVersion = currentObject.Value.bLatestVersion;
            objectInfo.isDeleted = currentObject.Value.bIsDeleted;
            // A deleted object is always reported as the latest version, regardless of its own
            // version flag.
            if (objectInfo.isDeleted)
                objectInfo.isLatestVersion = true;

            // The author id is looked up in m_userObjects; an id with no entry leaves owner and
            // ownerSid as they were.
            if (currentObject.Value.author != null)
            {
                string authorId = currentObject.Value.author;
                if (m_userObjects.Count > 0 && m_userObjects.ContainsKey(authorId))
                {
                    RALNEREXSecurityObject user = m_userObjects[authorId];
                    objectInfo.owner = user.LoginName;
                    objectInfo.ownerSid = user.SID;
                }
            }

            objectInfo.title = currentObject.Value.title;
            objectInfo.size = currentObject.Value.size;
            // The object's own ACL, set by UpdateIdxAclInfo and possibly an empty string, takes
            // priority. Only objects without one get the web default built from the UserGroup.xml
            // users, and with neither, nothing is assigned.
            if (1 == currentObject.Value.isAclInfoSet)
            {
                objectInfo.isAclInfoSet = 1;
                objectInfo.aclInfo = currentObject.Value.aclInfo;
            }
            else
            {
                if (m_currentWebDfltAclInfo.Length > 0)
                {
                    objectInfo.isAclInfoSet = 1;
                    objectInfo.aclInfo = m_currentWebDfltAclInfo;
                }
            }

            if (!String.IsNullOrEmpty(currentObject.Value.failureMessage))
                objectInfo.failureMessage = currentObject.Value.failureMessage;
            return true;
        }

        /// <summary>
        /// Get list of files associated with the object we obtained last from GetNextObject
        /// </summary>
        /// <param name="objectName">Object Url</param>
        /// <param name="files">List of files associated with the object</param>
        /// <returns>True if Success, False otherwise</returns>
        public bool GetFileList(string objectName, out string[] files)
        {
            files = null;
            // Works on the entry last returned by GetNextObject; the objectName argument only
            // serves as a consistency check.
            KeyValuePair<string, RALNEREXExportParserObject> currentObject = (KeyValuePair<string, RALNEREXExportParserObject>)m_objectEnumerator.Current;

            LastError = "";

            if (objectName != "")
            {
                // Accepts the name either exactly or with the stored url's first character
                // removed, e.g. a stored "/Docs/a.txt" matches "Docs/a.txt". An empty objectName,
                // which is what the root entry reports, skips the check.
                if (currentObject.Value.url != objectName && currentObject.Value.url.Substring(1) != objectName)
                {

                    CVSPLogger.error("Requested object {0} is not the current object {1}", objectName, currentObject.Value.url);
                    m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                    m_lastexportparsererror.AddArguments(String.Format("Requested object {0} is not the current object {1}",objectName,currentObject.Value.url));
                    return false;
                }
            }

            // Entries created with their file set cleared, such as the alt-view copies, end up
            // here.
            if (currentObject.Value.files == null)
            {
                CVSPLogger.error("There is no file list for {0}", objectName);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("There is no file list for {0}",objectName));
                return false;
            }

            // ToArray hands back a new array, so the caller gets a snapshot rather than the stored
            // set.
            files = currentObject.Value.files.ToArray();
            return true;
        }

        /// <summary>
        /// Cross-checks the disk against m_objects: every file under the export, at any depth, must
        /// be referenced by some object unless it is empty. As a side effect, each object's size
        /// becomes the sum of its files' lengths.
        /// </summary>
        private bool VerifyParsing(string path)
        {
            try
            {
                // Separators are normalised to backslash on both sides so that disk paths and
                // recorded paths compare as plain strings; the comparison stays case-sensitive.
                List<string> exportedFiles = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Select(f => f.Replace(Path.DirectorySeparatorChar, '\\')).ToList();

                foreach (string dstDir in m_objects.Keys)
                {
                    ulong size = 0;
                    // Objects with no file set are skipped and keep their previous size.
                    if (m_objects[dstDir].files == null)
                        continue;
                    foreach (string objFile in m_objects[dstDir].files)
                    {
                        // Removing a path that is absent or already removed is harmless, so a file
                        // shared by two objects is removed once here but still adds to both
                        // objects' sizes.
                        exportedFiles.Remove(objFile.Replace(Path.DirectorySeparatorChar, '\\'));
                        // FileInfo.Length throws for a recorded file that does not exist, which
                        // sends control to the catch and fails verification.
                        FileInfo fi = new FileInfo(objFile);
                        size += (ulong)fi.Length;
                    }

                    m_objects[dstDir].size = size;
                }

                // Starts from all leftovers and subtracts the zero-length ones. For example, three
                // unreferenced files of which two are empty leave a count of 1 and fail, while
                // leftovers that are all empty pass.
                int size0FileCount = exportedFiles.Count;
                // Skip Files with 0 size
                foreach (string file in exportedFiles)
                {
                    FileInfo fi = new FileInfo(file);
                    if (fi.Length <= 0)
                    {
                        CVSPLogger.error("Skip Verification for [{0}] as file size is Zero", file);
                        size0FileCount--;
                    }
                    else
                    {
                        CVSPLogger.error("File {0} is not referenced by the parsed export", file);
                    }
                }

                if (size0FileCount > 0)
                {
                    // The message counts all leftover files, empty ones included.
                    LastError = string.Format("{0} data files are not referenced by the export", exportedFiles.Count);
                    return false;
                }
                return true;
            }

            catch (Exception ex)
            {
                CVSPLogger.error("Exception while verifying export - {0}", ex.ToString());
                LastError = String.Format("Exception while verifying export at {0}, {1}", path, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while verifying export at {0}, {1}", path, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Logs every entry and its files at debug level 2 when lowLevel is set, otherwise at level
        /// 1.
        /// </summary>
        public void DumpParsedObjects(Boolean lowLevel)
        {
            int dbgLvl = 1;

            if (lowLevel)
                dbgLvl = 2;

            foreach (string dstDir in m_objects.Keys)
            {
                CVSPLogger.debugLvl(dbgLvl, "[{0}]  Type: [{1}]  Modified: [{2}] Created: [{3}]", m_objects[dstDir].url, m_objects[dstDir].type, m_objects[dstDir].timeModified, m_objects[dstDir].timeCreated);
                foreach (string objFile in m_objects[dstDir].files)
                {
                    CVSPLogger.debugLvl(dbgLvl, "   {0}", objFile);
                }
            }
        }

        /// <summary>
        /// Adds an entry under key dstDir + "_ALTVIEW" holding a copy of the object with bAltPath
        /// set and no files, and, if asked, the object itself under dstDir. For example, "Docs\a"
        /// also gets "Docs\a_ALTVIEW". AddObject throws if either key already exists.
        /// </summary>
        private void AddObjectWithAltView(string dstDir, RALNEREXExportParserObject objectValue, bool bAddOrignalItem)
        {
            if (bAddOrignalItem)
                AddObject(dstDir, objectValue);

            RALNEREXExportParserObject altViewObject = RALNEREXExportParserObject.Copy(objectValue);
            string thePath = string.Format("{0}_ALTVIEW", dstDir);
            altViewObject.bAltPath = true;
            altViewObject.files = null;
            AddObject(thePath, altViewObject);
        }

        /// <summary>
        /// Registers one version of an item. When no "VersionFolder_" + dstDir entry exists yet, it
        /// adds that folder entry and an alt-view entry; then it rewrites the object's url to
        /// url\version and adds the object under dstDir. For example, url "/Docs/a.txt" with
        /// version "2.0" becomes "/Docs/a.txt\2.0". An empty version throws.
        /// </summary>
        private void AddObjectWithAltViewVersions(string dstDir, RALNEREXExportParserObject objectValue)
        {
            // Item in AltView is always the same no matter how many versions
            RALNEREXExportParserObject altObject = RALNEREXExportParserObject.Copy(objectValue);
            string altViewFolderPath = string.Format("{0}_{1}", "VersionFolder", dstDir);
            if (!m_objects.ContainsKey(altViewFolderPath))
            {
                altObject.type = CVSPObjectType.SP_FOLDER;
                altObject.files = null;
                AddObject(altViewFolderPath, altObject);

                altObject.type = objectValue.type;
                AddObjectWithAltView(dstDir, altObject, false);
            }

            if (altObject.version.Length == 0)
            {
                throw new System.Exception("Unexpected condition for versioned file");
            }
            string versionPath = string.Format("{0}\\{1}", altObject.url, altObject.version);
            objectValue.url = versionPath;

            AddObject(dstDir, objectValue);

            if (objectValue.bLatestVersion)
                altObject.linkPath = versionPath;
        }

        /// <summary>
        /// Plain insert: Dictionary.Add throws ArgumentException when dstDir is already a key, so
        /// callers that may see a key twice use AddOrUpdateObject instead.
        /// </summary>
        private void AddObject(string dstDir, RALNEREXExportParserObject objectValue)
        {
            m_objects.Add(dstDir, objectValue);
        }

        /// <summary>
        /// Creates an entry with only its type set; ParseExport uses it for the export root.
        /// </summary>
        private void AddObject(string dstDir, CVSPObjectType objectType)
        {
            RALNEREXExportParserObject objectValue = new RALNEREXExportParserObject();
            objectValue.type = objectType;

            m_objects.Add(dstDir, objectValue);
        }

        /// <summary>
        /// Merges a later element for the same folder into the existing entry. Type goes through
        /// UpdateSPObjectType, created and modified times keep the later of the two values, and
        /// author, modifier id, title and failure message are replaced when the new one is set.
        /// File sets are unioned. A new record whose modified time is earlier than the stored one
        /// leaves the stored time in place.
        /// </summary>
        private void AddOrUpdateObject(string dstDir, RALNEREXExportParserObject objectValue)
        {
            if (m_objects.ContainsKey(dstDir))
            {
                m_objects[dstDir].type = UpdateSPObjectType(m_objects[dstDir].type, objectValue.type);
                if (m_objects[dstDir].timeCreated < objectValue.timeCreated) m_objects[dstDir].timeCreated = objectValue.timeCreated;
                if (m_objects[dstDir].timeModified < objectValue.timeModified) m_objects[dstDir].timeModified = objectValue.timeModified;
                if (objectValue.author != "") m_objects[dstDir].author = objectValue.author;
                if (objectValue.modifiedById != 0) m_objects[dstDir].modifiedById = objectValue.modifiedById;
                if (objectValue.title != "") m_objects[dstDir].title = objectValue.title;
                if (!String.IsNullOrEmpty(objectValue.failureMessage))
                {
                    m_objects[dstDir].failureMessage = objectValue.failureMessage;
                }
                m_objects[dstDir].files.UnionWith(objectValue.files);
            }
            else
            {
                AddObject(dstDir, objectValue);
            }
        }

        /// <summary>
        /// Ignores folders that have no entry, so a file can be attached only after its object
        /// exists; ExtractSPObject therefore records the object before its manifest file.
        /// </summary>
        private void AddFileToObject(string dstDir, string file)
        {
            if (m_objects.ContainsKey(dstDir))
            {
                m_objects[dstDir].files.Add(file);
            }
        }

        /// <summary>
        /// Streams the export's Manifest.xml element by element. Elements whose Url is empty or
        /// equals the root URL stay in a rebuilt top-level manifest and may feed the root entry,
        /// the role definitions or the role assignments. Every other element is cut out into its
        /// own folder by ExtractSPObject. The original is renamed first so the rebuilt document can
        /// be written back under the original name.
        /// </summary>
        private bool ParseExportManifest(string rootUrl, string path, string manifestFile)
        {
            string constMethodName = "ParseExportManifest";
            try
            {
                CVSPLogger.TraceLow(constMethodName, "Parse manifest metainfo.");

                XmlDocument srcDoc = new XmlDocument();            
                XmlDocument dstDoc = new XmlDocument();

                string fullManifestFilePath = path + "\\" + manifestFile;
                string manifestTempFile = manifestFile.Replace(MANIFEST_XML_FILE_NAME, MANIFEST_XML_TEMP_FILE_NAME);
                string fullManifestTempFilePath = path + "\\" + manifestTempFile;

                // From here until the save below, Manifest.xml is absent; if parsing fails, the
                // original content remains under the temp name.
                File.Move(fullManifestFilePath, fullManifestTempFilePath);

                XmlReaderSettings readSettings = new XmlReaderSettings();
                // Character checking is off for both reading and writing, so characters that are
                // invalid in XML inside the export pass through unchanged instead of throwing.
                readSettings.CheckCharacters = false;
                using (XmlReader srcReader = XmlReader.Create(fullManifestTempFilePath, readSettings))
                {
                    srcReader.MoveToContent();
                    // New root element that collects the root-level objects for the rewritten
                    // top-level manifest.
                    XmlNode dstRootNode = dstDoc.CreateNode(XmlNodeType.Element, "SPObjects", "urn:deployment-manifest-schema");
                    bool advancedPastNode = false;

                // ReadNode leaves the reader on the node after the one it consumed;
                // advancedPastNode skips the next Read so that this following sibling is not
                // skipped.
                while (advancedPastNode || srcReader.Read())
                {
                    advancedPastNode = false;
                    if (srcReader.NodeType == XmlNodeType.Element)
                    {
                        // Elements without attributes, such as the enclosing SPObjects element,
                        // are only stepped into by Read, which is how their children get reached.
                        if (srcReader.HasAttributes)
                        {
                            // ReadNode consumes the element together with its whole subtree, so
                            // nested elements are never visited separately by this loop.
                            XmlNode srcNode = srcDoc.ReadNode(srcReader);
                            advancedPastNode = true;
                            string url = "";
                            string objectTypeString = "";
                            CVSPObjectType objectType = CVSPObjectType.SP_INVALID;

                            if (srcNode.Attributes["Url"] != null)
                                url = srcNode.Attributes["Url"].Value;
                            if (srcNode.Attributes["ObjectType"] != null)
                            {
                                objectTypeString = srcNode.Attributes["ObjectType"].Value;
                                // Unknown names, including the role elements, map to SP_INVALID;
                                // the raw string is kept for the role checks below.
                                objectType = ParseSPObjectTypeString(srcNode.Attributes["ObjectType"].Value);
                            }

                            if (ShouldSPObjectBeIncludedWithRoot(rootUrl, url))
                            {
                                // The imported copy is first appended to the document and then
                                // moved under dstRootNode, which takes it back out of the
                                // document. So the document never holds more than one element
                                // before the root is attached after the loop.
                                dstRootNode.AppendChild(dstDoc.AppendChild(dstDoc.ImportNode(srcNode, true)));

                                // Root-level objects with a known type are merged into the ""
                                // entry that ParseExport created.
                                if (objectType != CVSPObjectType.SP_INVALID)
                                {
                                    RALNEREXExportParserObject objectValue = new RALNEREXExportParserObject();
                                    if (!ParseSPObjectXML(url, srcNode, false, path, out objectValue))
                                        return false;
                                    AddOrUpdateObject("", objectValue);
                                }
                                // Role definitions are kept for the role assignments that follow.
                                if (objectTypeString == "DeploymentRoles")
                                {
                                    // Kept for ExtractSPRoleAssignments, which copies it into
                                    // every manifest that receives an assignment.
                                    m_DeploymentRoles = srcNode;
                                }
                                else if (objectTypeString == "DeploymentRoleAssignments")
                                {
                                    // Assignments are processed as soon as they are met, so ACLs
                                    // can reach only objects already present in m_objects at that
                                    // point.
                                    if (!ExtractSPRoleAssignments(rootUrl, path, srcNode))
                                        return false;
                                }
                            }
                            else
                            {
                                // Save the manifest of every other object individually.
                                if (!ExtractSPObject(rootUrl, url, path, srcNode))
                                    return false;
                            }
                        }

                    }
                }

                // Attached only now; see the move into dstRootNode above.
                dstDoc.AppendChild(dstRootNode);

                srcReader.Close();
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.CheckCharacters = false;
                // Overwrites whatever is at the original manifest path with the rebuilt root-level
                // document.
                using (XmlWriter writer = XmlWriter.Create(fullManifestFilePath, settings))
                {
                    dstDoc.Save(writer);
                    writer.Close();
                }
                File.Delete(fullManifestTempFilePath);
                CVSPLogger.TraceLow(constMethodName, "Completed Parsing manifest metainfo.");
            }

            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception while parsing export manifest - {0}", ex.ToString());
                LastError = String.Format("Exception while parsing export manifest {0}, {1}", manifestFile , ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while parsing export manifest {0}, {1}", manifestFile, ex.Message));
                return false;
            }

            return true;
        }

        //We only want to read the exported folder/manifest at Root.
        private bool ShouldSPObjectBeIncludedWithRoot(string rootUrl, string url)
        {
            // An empty url counts as root-level, as does any url equal to the root ignoring case.
            if (url.Length == 0 || String.Compare(url, rootUrl, true) == 0)
                return true;
            return false;
        }

        /* This function looks at the spObjectXmlNode child Folder tags */
        /* which represent files & folders exported. */
        private bool ShouldSPObjectBeIncludedWithParent(string rootUrl, string url, string path, XmlNode spObjectXmlNode)
        {
            // Only the first Folder child is examined: the loop breaks after it whether or not a
            // setup path was found.
            bool isSetupPathFound = false;
            foreach (XmlNode node in spObjectXmlNode.ChildNodes)
            {
                if (node is XmlWhitespace)
                    continue;

                if (node.Name != "Folder")
                    continue;

                // A Folder that carries a list item id is kept as its own object.
                if (node.Attributes["ListItemIntId"] != null)
                {
                    return false; //this is to guard against listitems
                }

                string setupUrl = "";                
                if (node.Attributes["Url"] != null)
                    setupUrl = node.Attributes["Url"].Value;

                string parentUrl = "";
                // Two patterns map a folder onto a parent. Under Lists/, the parent is the list
                // itself: "Lists/Tasks/Sub" and "Lists/Tasks" both give root + "/Lists/Tasks".
                // Elsewhere, a path containing "/Forms" gives root + "/" + the part before it,
                // e.g. "Shared Documents/Forms" gives root + "/Shared Documents".
                if (setupUrl.StartsWith("Lists/") && !setupUrl.Contains("Forms"))
                {
                    int startIndex = setupUrl.IndexOf(@"/"); // Forced / as that's what export url has
                    int secondSlashIndex = setupUrl.IndexOf(@"/", startIndex + 1);
                    if (secondSlashIndex > 0)
                    {
                        parentUrl = rootUrl.TrimEnd(new char[] { '/' }) + "/" + setupUrl.Substring(0, secondSlashIndex);                        
                    }
                    else
                    {
                        parentUrl = rootUrl.TrimEnd(new char[] { '/' }) + "/" + setupUrl;
                    }

                    isSetupPathFound = true;
                }
                else if (setupUrl.Contains("/Forms"))
                {
                    int index = setupUrl.IndexOf(@"/Forms");
                    parentUrl = rootUrl + "/" + setupUrl.Substring(0, index);
                    isSetupPathFound = true;
                }

                if (isSetupPathFound)
                {
                    // Writes the folder's element into the parent's folder manifest instead of its
                    // own folder; the empty version means no version subfolder.
                    if (!ExtractSPObject(rootUrl, parentUrl, path, spObjectXmlNode, "") )                        
                        return false;
                }

                break; //only update once in upload

            }
            // True tells ExtractSPObject the folder is done. A failed extraction above also yields
            // false, after which the caller extracts the folder again under its own url.
            return isSetupPathFound;
        }

        /// <summary>
        /// Routes one non-root manifest element. Leaf types (list items, files) go through
        /// ParseItem for version splitting, folders first try to merge into a parent list or
        /// library folder, and every other type, unknown ones included, is written to its own
        /// folder with no version.
        /// </summary>
        private bool ExtractSPObject(string rootUrl, string url, string path, XmlNode spObjectXmlNode)
        {
            string constFuncName = "ExtractSPObject";

            try
            {
                CVSPObjectType objectType = CVSPObjectType.SP_INVALID;
                if (spObjectXmlNode.Attributes["ObjectType"] != null)
                {
                    objectType = ParseSPObjectTypeString(spObjectXmlNode.Attributes["ObjectType"].Value);

                }

                if (!IsSPObjectTypeParent(objectType))
                {
                    if (!ParseItem(rootUrl, url, path, objectType, spObjectXmlNode))
                        return false;
                }
                else
                {
                    if (objectType == CVSPObjectType.SP_FOLDER)
                    {
                        if (ShouldSPObjectBeIncludedWithParent(rootUrl, url, path, spObjectXmlNode) == true)
                        {
                         return true; //done here for this case, the parent has already been extracted
                         }
                    }
                    if (!ExtractSPObject(rootUrl, url, path, spObjectXmlNode, ""))
                        return false;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constFuncName, "Exception wile Extracting SPObject {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while extracing SPObject {0}, {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracing SPObject {0}, {1}", url, ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes an element into the Manifest.xml of the folder that mirrors its url under the
        /// export folder, and records that folder as an object. version doubles as a mode: "" means
        /// the item's own folder, and "FolderItem" means the same folder but neither a version nor
        /// latest. Any other value adds a subfolder named after the version and marks the parse as
        /// a version.
        /// </summary>
        private bool ExtractSPObject(string rootUrl, string url, string path, XmlNode spObjectXmlNode, string version)
        {
            string constFuncName = "ExtractSPObject";

            try
            {
                Boolean isVersion = false;
                int prLen = rootUrl.Length;
                if (!rootUrl.EndsWith("/"))
                    prLen += 1;
                // A url shorter than prLen makes Substring throw, which the catch reports as an
                // extraction failure.
                string relativePathUrl = url.Substring(prLen);

                // URL slashes become backslashes, e.g. export path "\\srv\exp" and "Docs/a.txt"
                // give "\\srv\exp\Docs\a.txt".
                string folderPath = path + "\\" + relativePathUrl.Replace('/', '\\');
                if (CVSPUtils.TrimPath(ref folderPath))
                {
                    CVSPLogger.DebugLow(constFuncName, "Trimmed Path - [{0}] -> [{1}]", relativePathUrl, folderPath);
                }

                bool bIsFolderItem = false;
                if (String.Compare(version, "FolderItem") == 0)
                {
                    bIsFolderItem = true;
                }

                if (version.Length > 0 && !bIsFolderItem)
                {                    
                    // Each version gets its own subfolder, e.g. "...\Docs\a.txt\2.0", which also
                    // gives every version a distinct dictionary key.
                    folderPath = folderPath + "\\" + version;
                    isVersion = true;
                }

                // Drops the first two characters, collapses doubled backslashes in the rest, then
                // puts two backslashes back in front, so the result always starts with a double
                // backslash. For example, "\\srv\exp\\Docs" becomes "\\srv\exp\Docs".
                String shortFolderPath = folderPath.Substring(2);
                shortFolderPath = shortFolderPath.Replace("\\\\","\\");
                folderPath = "\\\\" + shortFolderPath;
                string dstManifest = folderPath + "\\" + MANIFEST_XML_FILE_NAME;
                // Refuses urls whose relative part climbs out of the export with "..", and does so
                // before any directory is created.
                if (!IsPathInsideFolder(path, dstManifest))
                    throw new System.Exception(String.Format("Object {0} is outside the export folder", url));
                Directory.CreateDirectory(folderPath);
                // Appends to an existing Manifest.xml in that folder, so several elements mapped
                // to one folder, such as a folder merged into its list, share one manifest.
                if (!WriteSPObjectXML(dstManifest, spObjectXmlNode))
                {
                    CVSPLogger.Error(constFuncName, "Error writing SPObjectXML for {0} to {1}, {2}", url, dstManifest, LastError);
                    LastError = String.Format("Error writing SPObjectXML for {0} to {1}, {2}", url, dstManifest, LastError);
                    m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                    m_lastexportparsererror.AddArguments(String.Format("Error writing SPObjectXML for {0} to {1}, {2}", url, dstManifest, LastError));

                    return false;
                }

                RALNEREXExportParserObject spObjectValue = new RALNEREXExportParserObject();
                if (!ParseSPObjectXML(url, spObjectXmlNode, isVersion, path, out spObjectValue))
                    return false;

                // Only an unversioned leaf item is marked as its own latest version. Versioned
                // items rely on ParseSPObjectXML matching m_currentItemLatestVersion, and
                // FolderItem entries are never marked here.
                if(!isVersion && !IsSPObjectTypeParent(spObjectValue.type) && !bIsFolderItem)
                {
                    spObjectValue.bLatestVersion = true;
                }

                // Must come before AddFileToObject, which ignores folders not yet in m_objects.
                AddOrUpdateObject(folderPath, spObjectValue);
                AddFileToObject(folderPath, dstManifest);
                // A web's folder also references the shared top-level files: SystemData.xml and
                // UserGroup.xml unconditionally, the other two only when present.
                if (spObjectValue.type == CVSPObjectType.SP_WEB)
                {
                    AddFileToObject(folderPath, CVSPUtils.AppendPath(path, "SystemData.xml"));
                    AddFileToObject(folderPath, CVSPUtils.AppendPath(path, "UserGroup.xml"));

                    if( File.Exists(CVSPUtils.AppendPath(path, "LookupListMap.xml")))
                        AddFileToObject(folderPath, CVSPUtils.AppendPath(path, "LookupListMap.xml"));

                    if( File.Exists(CVSPUtils.AppendPath(path, "Requirements.xml")))
                        AddFileToObject(folderPath, CVSPUtils.AppendPath(path, "Requirements.xml"));
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constFuncName, "Exception wile Extracting SPObject {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while extracting SPObject {0}, {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracting SPObject {0}, {1}", url, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the role assignment element two levels deep: groups, then single assignments. For
        /// each assignment whose ObjectType is not "0", it finds the object's folder and appends to
        /// its manifests the role definitions plus a copy of the assignment tree reduced to that
        /// one assignment. With ACL collection on, each assignment's principals also become the ACL
        /// of that folder's entry and of everything below it.
        /// </summary>
        private bool ExtractSPRoleAssignments(string rootUrl, string path, XmlNode spRoleAssignmentsNode)
        {
            string constMethodName = "ExtractSPRoleAssignments";
            try
            {
                // Go into the role assignments for each item or folder
                foreach (XmlNode roleFolder in spRoleAssignmentsNode)
                {
                    if (roleFolder is XmlWhitespace)
                        continue;

                    foreach (XmlNode spRoleAssignmentNode in roleFolder.ChildNodes)
                    {
                        // Need to ignore XmlWhiteSpace Nodes
                        if (spRoleAssignmentNode is XmlWhitespace)
                            continue;

                        string objectUrl = "", dstDir = "";
                        if (spRoleAssignmentNode.Attributes["ObjectUrl"] != null)
                            objectUrl = spRoleAssignmentNode.Attributes["ObjectUrl"].Value;

                        // A missing ObjectType throws here and fails the whole extraction through
                        // the catch. Type "0" leaves dstDir empty, so only the ACL step runs, and
                        // it targets the root entry.
                        if (spRoleAssignmentNode.Attributes["ObjectType"].Value != "0")
                        {
                            // prLen is the root's length when it has no trailing slash and one
                            // less when it has one, so the relative part keeps a leading slash.
                            int prLen = rootUrl.Length - 1;
                            if (!rootUrl.EndsWith("/"))
                                prLen += 1;
                            string relativePathUrl = objectUrl.Substring(prLen);
                            dstDir = path + "\\" + relativePathUrl.Replace('/', '\\');

                            Boolean isManifestExport = false;
                            // A folder with its own Manifest.xml means the object was split out.
                            // In that case every file beneath it whose path contains
                            // "Manifest.xml", version subfolders included, receives the
                            // assignment; otherwise the export's top-level manifest does.
                            if (File.Exists(CVSPUtils.AppendPath(dstDir, MANIFEST_XML_FILE_NAME)))
                                isManifestExport = true;

                            List<string> files = null;
                            if (isManifestExport)
                                files = Directory.GetFiles(dstDir, "*", SearchOption.AllDirectories).ToList();
                            else
                            {
                                files = new List<string>();
                                files.Add(CVSPUtils.AppendPath(path, MANIFEST_XML_FILE_NAME));
                            }
                            if (files.Count > 0)
                            {
                                foreach (String filePath in files)
                                {
                                    if (filePath.Contains(MANIFEST_XML_FILE_NAME))
                                    {
                                        // Role definitions are written before the assignment. If
                                        // no DeploymentRoles element came earlier,
                                        // m_DeploymentRoles is null, ImportNode throws inside
                                        // WriteSPObjectXML, and this write fails.
                                        if (!WriteSPObjectXML(filePath, m_DeploymentRoles))
                                        {
                                            CVSPLogger.Error(constMethodName, "Error writing SPObjectXML Role Assignments for {0} to {1}, {2}", objectUrl, filePath, LastError);
                                            CVSPLogger.Error(constMethodName, "  rootUrl = {0}, dstDir = {1}", rootUrl, dstDir);
                                            LastError = String.Format("Error writing SPObjectXML Role Assignments for {0} to {1}, {2}", objectUrl, filePath, LastError);
                                            m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                                            m_lastexportparsererror.AddArguments(LastError);
                                            return false;
                                        }

                                        // Shallow clones of the outer element and of the group
                                        // keep their attributes but no children, so the written
                                        // copy holds just this one assignment inside its two
                                        // original wrappers.
                                        XmlNode newRoleAssignmentNode = spRoleAssignmentsNode.CloneNode(false);
                                        XmlNode newRoleFolder = roleFolder.CloneNode(false);

                                        newRoleFolder.AppendChild(spRoleAssignmentNode.Clone());
                                        newRoleAssignmentNode.AppendChild(newRoleFolder);

                                        if (!WriteSPObjectXML(filePath, newRoleAssignmentNode))
                                            return false;
                                    }
                                }
                            }
                        }

                        // Runs for every assignment, whether or not a manifest was written; a
                        // failure here is only logged.
                        if (m_IsAclCollectionEnabled)
                        {
                            // Build the AclInfo from the role assignment definitions of the object
                            if (!UpdateIdxAclInfo(dstDir, spRoleAssignmentNode))
                            {
                                CVSPLogger.DebugLow(constMethodName, "Failed to add AclInfo for object {0}", objectUrl);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception while extracting Role Assignments {0}", ex.ToString());
                LastError = String.Format("Exception while extracting role assignments from {0}, {1}", path, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracting role assignments from {0}, {1}", path, ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits a leaf element (list item or file) by version. While its children are scanned, a
        /// folder list item, or a file with a setup path and no list item id or failure message,
        /// stops the scan and leads to a non-versioned FolderItem. Otherwise each child is checked
        /// for a Versions node. Versioned items are written once per version; the others once,
        /// possibly redirected to their parent folder.
        /// </summary>
        private bool ParseItem(string rootUrl, string url, string path, CVSPObjectType objectType, XmlNode spObjectNode)
        {
            string constMethodName = "ExtractSPVersionObject";
            try
            {
                bool versions = false;
                XmlNode spVersionsNode = null;
                XmlNode spVersionDefaultNode = null;
                bool isListItem = false;
                bool isListItem1 = false;
                string listItem1Path = "";
                // Cleared per item so that the latest-version string of a previous item cannot
                // match this item's versions.
                m_currentItemLatestVersion = "";

                // Parse Children of the spObjectNode
                foreach (XmlNode childXmlNode in spObjectNode.ChildNodes)
                {
                    // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                    if (childXmlNode is XmlWhitespace)
                        continue;

                    // Dont update versions for ListItem of type Folder
                    if (childXmlNode.Name == "ListItem")
                    {
                        if(childXmlNode.Attributes["DocType"] != null){
                            if (childXmlNode.Attributes["DocType"].Value == "Folder")
                            {
                                isListItem = true;
                                break;
                            }
                        }
                    }                
                
                    // Files marked with a setup path belong to their parent folder
                    if (childXmlNode.Name == "File")
                    {
                        // Such a file belongs to its parent folder (see
                        // GetDefaultItemParentFolder); files that carry a failure message keep
                        // their own folder.
                        if (childXmlNode.Attributes["SetupPath"] != null && childXmlNode.Attributes["ListItemIntId"] == null)
                        {
                            if (childXmlNode.Attributes["FailureMessage"] == null)
                            {
                                isListItem1 = true;
                                listItem1Path = GetDefaultItemParentFolder(childXmlNode);
                                break;
                            }
                        }
                    }

                    // GetItemVersionsNode detaches a Versions child when one is present; the child
                    // it came from then becomes the default-version template via
                    // GetVersionDefaultNode.
                    if (!isListItem1)
                    {
                        // Seperate out versions and update spVersionsNode
                        if (!GetItemVersionsNode(url, childXmlNode, ref versions, out spVersionsNode))
                            return false;

                        if (versions == true)
                        {
                            // Seperate out the default node
                            if (!GetVersionDefaultNode(url, objectType, childXmlNode, out spVersionDefaultNode))
                                return false;
                        }
                    }
                }

                // We have a versioned file/ List type asset
                if (versions)
                {
                    // Extract each version of the item.
                    foreach (XmlNode versionChildXmlNode in spVersionsNode.ChildNodes)
                    {
                        // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                        if (versionChildXmlNode is XmlWhitespace)
                            continue;
                        // Every version entry must carry a Version attribute; a missing one
                        // throws, and the catch fails the item.
                        string version = versionChildXmlNode.Attributes["Version"].Value;
                        //lets build only what we need in a new xml doc and save it or add it
                        XmlNode newObjectNode = spObjectNode.CloneNode(false);

                        var newVersionDefaultNode = spVersionDefaultNode.Clone();
                        var newVersionsNode = spVersionsNode.CloneNode(false);
                        newVersionsNode.AppendChild(versionChildXmlNode.Clone());
                        newVersionDefaultNode.PrependChild(newVersionsNode.Clone());
                        newObjectNode.AppendChild(newVersionDefaultNode.Clone());

                        // Each call lands in its own version subfolder, so the versions never
                        // merge into one entry.
                        if (!ExtractSPObject(rootUrl, url, path, newObjectNode, version))
                        return false;
                    }
                }
                else
                {
                    // Unversioned case: folder list items become FolderItem in their own folder,
                    // and setup-path files become FolderItem with url rewritten to root + "/" +
                    // parent. For example, "Lists/Tasks/x.aspx" goes to root + "/Lists/Tasks".
                    string parentFolder = "";
                    if (!isListItem1)
                    {
                        if (isListItem)
                            parentFolder = "FolderItem";
                    }
                    else
                    {
                        parentFolder = "FolderItem";
                        url = rootUrl + "/" + listItem1Path;
                    }

                    if (!ExtractSPObject(rootUrl, url, path, spObjectNode, parentFolder))
                        return false;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception wile Extracting Versions {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while extracting versions from {0}, {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracting versions from {0}, {1}", url, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Derives the parent folder from the element's Url. Under Lists/ it keeps the first two
        /// segments ("Lists/Tasks/AllItems.aspx" gives "Lists/Tasks"), otherwise the first segment
        /// ("Docs/Forms/x.aspx" gives "Docs"). A Url with no slash after its first character is
        /// returned whole, and a missing Url gives "".
        /// </summary>
        private string GetDefaultItemParentFolder(XmlNode spObject)
        {
            string parentFolder = "";
            if (spObject.Attributes["Url"] != null)
            {
                string setupUrl = spObject.Attributes["Url"].Value;
                int startIndex = setupUrl.IndexOf('/');
                if (startIndex > 0)
                {
                    if (setupUrl.StartsWith("Lists/"))
                    {
                        int endIndex = setupUrl.IndexOf('/', startIndex + 1);
                        if (endIndex > 0)
                            parentFolder = setupUrl.Substring(0, endIndex);
                        else
                            parentFolder = setupUrl;
                    }
                    else
                        parentFolder = setupUrl.Substring(0, startIndex);
                }
                else
                    parentFolder = setupUrl;
            }            
            return parentFolder;
        }

        /// <summary>
        /// Returns whichever of two version numbers is larger, comparing the whole part first and,
        /// on a tie, the digits after the point as an integer. So 1.10 beats 1.9 (10 &gt; 9) and
        /// 3.0 beats 2.9, while equal versions return d1. The fraction is read from the invariant
        /// string form, so the decimal's scale matters: 1.5 against 1.50 compares 5 with 50.
        /// </summary>
        private decimal CompareVersions(decimal d1, decimal d2)
        {
            // Lets default to build 0
            decimal theBuild = decimal.Parse("0");

            // get major versions
            decimal major_ver1 = Math.Truncate(d1);
            decimal major_ver2 = Math.Truncate(d2);

            // compare major versions
            int ret = decimal.Compare(major_ver1, major_ver2);

            // return bigger
            if (ret > 0)
                theBuild = d1;
            else if (ret < 0)
                theBuild = d2;
            else if (ret == 0)
            {
                // if the major version numbers are same, determine
                // bigger one by getting the biggest minor number
                // if bigger one is still same, then no problem since
                // version numbers are equal

                string ver1 = Convert.ToString(d1, CultureInfo.InvariantCulture);
                string ver2 = Convert.ToString(d2, CultureInfo.InvariantCulture);

                // For a value without a point, IndexOf gives -1, so the whole string is read; e.g.
                // 2 gives minor 2.
                int minor_ver1 = Convert.ToInt32(ver1.Substring(ver1.IndexOf('.') + 1), CultureInfo.InvariantCulture);
                int minor_ver2 = Convert.ToInt32(ver2.Substring(ver2.IndexOf('.') + 1), CultureInfo.InvariantCulture);

                if (minor_ver1 > minor_ver2)
                    theBuild = d1;
                else if (minor_ver1 < minor_ver2)
                    theBuild = d2;
                else
                    theBuild = d1;
            }

            return theBuild;
        }

        /// <summary>
        /// Looks for the first Versions child of one item child. If one is found, it sets
        /// isVersion, detaches the node from the item (leaving the rest as the default-version
        /// template), returns it, and stores the highest Version among its entries. isVersion is
        /// never reset here, so once set it stays true across calls.
        /// </summary>
        private bool GetItemVersionsNode(string url, XmlNode spItemNode, ref bool isVersion, out XmlNode spVersionsObjectNode)
        {
            string constMethodName = "GetItemVersionsNode";
            spVersionsObjectNode = null;

            try
            {
                foreach (XmlNode childXmlNode in spItemNode.ChildNodes)
                {
                    // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                    if (childXmlNode is XmlWhitespace)
                        continue;

                    if (childXmlNode.Name == "Versions")
                    {
                        isVersion = true;
                        spVersionsObjectNode = spItemNode.RemoveChild(childXmlNode);

                        // record latest version
                        decimal currentVersion = decimal.Parse("0");
                        foreach (XmlNode versionNode in childXmlNode.ChildNodes)
                        {
                            if (versionNode is XmlWhitespace)
                                continue;

                            if (versionNode.Attributes["Version"] != null)
                            {
                                decimal tempVersion = Convert.ToDecimal(versionNode.Attributes["Version"].Value, CultureInfo.InvariantCulture);
                                // Starts from 0 and keeps the larger value each time: entries 1.0,
                                // 2.0 and 1.5 leave 2.0.
                                currentVersion = CompareVersions(tempVersion, currentVersion);                                                                
                            }
                        }
                        // The stored string is left untouched when no entry had a version above 0.
                        if (!currentVersion.Equals(decimal.Parse("0")))
                            m_currentItemLatestVersion = Convert.ToString(currentVersion, CultureInfo.InvariantCulture); 
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception wile Extracting Versions Node {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while extracting item {0}, {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracting versions from {0}, {1}", url, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the node to use as each version's base: a file's child unchanged, or a list
        /// item's child with its first Fields child removed. A list item child with no Fields child
        /// yields null.
        /// </summary>
        private bool GetVersionDefaultNode(string url, CVSPObjectType objectType, XmlNode spItemNode, out XmlNode spItemDefaultNode)
        {
            string constMethodName = "GetVersionDefaultNode";
            spItemDefaultNode = null;

            try
            {
                // For List items remove the Fields node of the default version.
                if (objectType == CVSPObjectType.SP_LISTITEM)
                {
                    bool indexDefaultFileNode = false;
                    int count = 0;
                    // An index loop rather than foreach, so the found child can be removed by
                    // position after the scan.
                    while (count < spItemNode.ChildNodes.Count)
                    {
                        XmlNode childXmlNode = spItemNode.ChildNodes[count];
                        // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                        if (childXmlNode is XmlWhitespace)
                        {
                            count += 1;
                            continue;
                        }

                        if (childXmlNode.Name == "Fields")
                        {
                            indexDefaultFileNode = true;
                            break;
                        }
                        count += 1;
                    }

                    if (indexDefaultFileNode)
                    {
                        spItemNode.RemoveChild(spItemNode.ChildNodes[count]);
                        spItemDefaultNode = spItemNode;
                    }
                }
                // For Files or Documents
                else
                    spItemDefaultNode = spItemNode;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception while Extracting version default node {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while extracting item {0} , {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while extracting versions from {0}, {1}", url, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills one object record from an element: type, deletion, referenced data files, times,
        /// author, modifier, version, title and failure message. For a version element the values
        /// come from the single entry inside the Versions wrapper built by ParseItem; otherwise
        /// they come from the element's direct children, where a later child overwrites an earlier
        /// one's values.
        /// </summary>
        private bool ParseSPObjectXML(string url, XmlNode spObjectXmlNode, bool isVersion, string path, out RALNEREXExportParserObject objectValue)
        {
            string constMethodName = "ParseSPObjectXML";
            objectValue = new RALNEREXExportParserObject();

            try
            {
                XmlNode spObjectNode = null;
                // An empty url leaves the record's default url, as for root-level elements.
                if (url.Length > 0)
                {
                    objectValue.url = url;
                }

                objectValue.bIsDeleted = false;
                // The mere presence of the IsDeleted attribute marks the object deleted, whatever
                // its value.
                if (spObjectXmlNode.Attributes["IsDeleted"] != null)
                    objectValue.bIsDeleted = true;

                if (spObjectXmlNode.Attributes["ObjectType"] != null)
                {
                    CVSPObjectType parsedType = ParseSPObjectTypeString(spObjectXmlNode.Attributes["ObjectType"].Value);
                    // Lists are refined by GetListType into plain or external lists.
                    if (parsedType == CVSPObjectType.SP_LIST)
                        objectValue.type = GetListType(spObjectXmlNode);
                    else
                        objectValue.type = parsedType;
                }


                if (objectValue.type == CVSPObjectType.SP_LIST
                    || objectValue.type == CVSPObjectType.SP_LIBRARY
                    || objectValue.type == CVSPObjectType.SP_EXTERNLIST)
                {
                    // A list-level unique permissions file at the top of the export is attached to
                    // every list, library and external list when it exists.
                    string uniquePerm = Path.Combine(path, "ListUniquePermissions.xml");
                    if (File.Exists(uniquePerm))
                    {
                        objectValue.files.Add(uniquePerm);
                    }
                }

                if (isVersion)
                {
                    // Searches grandchildren: the element's child is the default node, and the
                    // Versions wrapper sits inside it.
                    foreach (XmlNode childXmlNode in spObjectXmlNode.ChildNodes)
                    {
                        // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                        if (childXmlNode is XmlWhitespace)
                            continue;

                        foreach (XmlNode versionNode in childXmlNode.ChildNodes)
                        {
                            if (versionNode is XmlWhitespace)
                                continue;

                            if (versionNode.Name != "Versions")
                                continue;
                            spObjectNode = versionNode;
                            break;
                        }
                    }
                }
                else
                {
                    spObjectNode = spObjectXmlNode;
                }

                bool bIsListItemFolder = false;
                // List items are checked for folder type and for attachments in any child's
                // Attachments group; each attachment file is resolved under the export and must
                // stay inside it.
                if (objectValue.type == CVSPObjectType.SP_LISTITEM)
                {
                    foreach (XmlNode childXmlNode in spObjectXmlNode.ChildNodes)
                    {
                        if (childXmlNode is XmlWhitespace)
                            continue;

                        if (childXmlNode.Name == "ListItem")
                        {                            
                            if (childXmlNode.Attributes["DocType"] != null)
                                if (childXmlNode.Attributes["DocType"].Value == "Folder")
                                {
                                    bIsListItemFolder = true;
                                }
                        }

                        foreach (XmlNode childXmlNodeField in childXmlNode.ChildNodes)
                        {
                            // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                            if (childXmlNodeField is XmlWhitespace)
                                continue;
                            if (childXmlNodeField.Name != "Attachments")
                                continue;
                            foreach (XmlNode attachment in childXmlNodeField.ChildNodes)
                            {
                                if (attachment is XmlWhitespace)
                                    continue;

                                if (attachment.Attributes["FileValue"] != null)
                                {
                                    string fullPath = path + "\\" + attachment.Attributes["FileValue"].Value;
                                    if (!IsPathInsideFolder(path, fullPath))
                                        throw new System.Exception(String.Format("File reference {0} is outside the export folder", attachment.Attributes["FileValue"].Value));
                                    objectValue.files.Add(fullPath);
                                }
                            }
                        }
                    }
                }

                if (spObjectNode != null)
                {
                    foreach (XmlNode childXmlNode in spObjectNode.ChildNodes)
                    {
                        // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                        if (childXmlNode is XmlWhitespace)
                            continue;

                        // Go Over all Version list nodes and update times.
                        if (childXmlNode.Attributes["TimeCreated"] != null)
                            DateTime.TryParse(childXmlNode.Attributes["TimeCreated"].Value, out objectValue.timeCreated);

                        if (childXmlNode.Attributes["TimeLastModified"] != null)
                            DateTime.TryParse(childXmlNode.Attributes["TimeLastModified"].Value, out objectValue.timeModified);

                        if (childXmlNode.Attributes["Author"] != null)
                            objectValue.author = childXmlNode.Attributes["Author"].Value;

                        // A non-numeric ModifiedBy likewise sets 0.
                        if (childXmlNode.Attributes["ModifiedBy"] != null)
                            Int32.TryParse(childXmlNode.Attributes["ModifiedBy"].Value, out objectValue.modifiedById);

                        // Folder list items get no version, so they are never matched as a latest
                        // version.
                        if (!bIsListItemFolder)
                        {
                            if (childXmlNode.Attributes["Version"] != null)
                                objectValue.version = childXmlNode.Attributes["Version"].Value;
                        }

                        // The data file named in FileValue is resolved under the export folder; a
                        // reference that escapes it throws and fails the object.
                        if (childXmlNode.Attributes["FileValue"] != null)
                        {
                            string fullPath = path + "\\" + childXmlNode.Attributes["FileValue"].Value;
                            if (!IsPathInsideFolder(path, fullPath))
                                throw new System.Exception(String.Format("File reference {0} is outside the export folder", childXmlNode.Attributes["FileValue"].Value));
                            objectValue.files.Add(fullPath);
                        }

                        // List item titles take the first match within a Fields group: a Title
                        // field with a Value; else a Title field carrying that specific FieldId,
                        // which gives "View Response#" plus the item's IntId; else a URL field's
                        // Value2. An empty result becomes "N/A".
                        if (objectValue.type == CVSPObjectType.SP_LISTITEM)
                        {
                            foreach (XmlNode fieldNode in childXmlNode.ChildNodes)
                            {
                                // Dont parse whitespace nodes as Attributes we require are stored as attributes.
                                if (fieldNode is XmlWhitespace)
                                    continue;

                                if (fieldNode.Name == "Fields")
                                {
                                    foreach (XmlNode newNode in fieldNode.ChildNodes)
                                    {
                                        if (newNode is XmlWhitespace)
                                            continue;

                                        if (newNode.Attributes["Name"] != null
                                         && newNode.Attributes["Name"].Value == "Title")
                                        {
                                            if (newNode.Attributes["Value"] != null)
                                            {
                                                objectValue.title = newNode.Attributes["Value"].Value;
                                                break;
                                            }

                                            if (newNode.Attributes["FieldId"] != null)
                                            {
                                                if (newNode.Attributes["FieldId"].Value == "e6f528fb-2e22-483d-9c80-f2536acdc6de")
                                                {
                                                    if (childXmlNode.Attributes["IntId"] != null)
                                                        objectValue.title = "View Response#" + childXmlNode.Attributes["IntId"].Value;
                                                    break;
                                                }
                                            }

                                        }

                                        if (newNode.Attributes["Name"] != null
                                         && newNode.Attributes["Name"].Value == "URL")
                                        {
                                            if (newNode.Attributes["Value2"] != null)
                                            {
                                                objectValue.title = newNode.Attributes["Value2"].Value;
                                                break;
                                            }

                                        }
                                    }

                                    if (String.IsNullOrEmpty(objectValue.title))
                                        objectValue.title = "N/A";
                                }
                            }
                        }
                        else if (objectValue.type == CVSPObjectType.SP_LIST
                              || objectValue.type == CVSPObjectType.SP_LIBRARY)
                        {
                            if (childXmlNode.Attributes["Title"] != null)
                                objectValue.title = childXmlNode.Attributes["Title"].Value;
                        }
                        else
                        {
                            if (childXmlNode.Attributes["Name"] != null)
                                objectValue.title = childXmlNode.Attributes["Name"].Value;
                        }
                        if (childXmlNode.Attributes["FailureMessage"] != null)
                        {
                            objectValue.failureMessage = childXmlNode.Attributes["FailureMessage"].Value;
                        }
                    }
                }
                // Exact text match against the latest version recorded by the current ParseItem
                // call, e.g. "2.0" matches "2.0" but not "2".
                if (m_currentItemLatestVersion.Length > 0 &&
                    String.Compare(m_currentItemLatestVersion, objectValue.version) == 0)
                    objectValue.bLatestVersion = true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Exception wile Parsing SPObject XML {0} - {1}", url, ex.ToString());
                LastError = String.Format("Exception while parsing SPObject XML for {0}, {1}", url, ex.Message);
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(String.Format("Exception while parsing SPObject XML for {0}, {1}", url, ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends a deep copy of a node under the SPObjects root of the manifest at dstManifest,
        /// creating the file with a new root if absent, then rewrites the whole file. Repeated
        /// calls therefore accumulate nodes in call order.
        /// </summary>
        private bool WriteSPObjectXML(string dstManifest, XmlNode xmlNode)
        {
            string constMethodName = "WriteSPObjectXML";
            try
            {
                XmlDocument dstDoc = new XmlDocument();
                XmlNode dstRootNode;

                if (File.Exists(dstManifest))
                {
                    XmlReaderSettings readSettings = new XmlReaderSettings();
                    readSettings.CheckCharacters = false;
                    using (XmlReader reader = XmlReader.Create(dstManifest, readSettings))
                    {
                        dstDoc.Load(reader);
                        // The indexer finds the first child element named SPObjects; a file whose
                        // root has another name leaves this null, and the append below throws into
                        // the catch.
                        dstRootNode = dstDoc["SPObjects"];
                    }
                }
                else
                {
                    dstRootNode = dstDoc.CreateNode(XmlNodeType.Element, "SPObjects", "urn:deployment-manifest-schema");
                    dstDoc.AppendChild(dstRootNode);
                }

                XmlNode element = dstDoc.ImportNode(xmlNode, true);
                dstRootNode.AppendChild(element);
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.CheckCharacters = false;
                using (XmlWriter writer = XmlWriter.Create(dstManifest, settings))
                {
                    dstDoc.Save(writer);
                }
            }

            catch (Exception ex)
            {
                CVSPLogger.Error(constMethodName, "Error while writing SPObject XML to {0} - {1}", dstManifest, ex.ToString());
                // Only the raw message is stored; callers prefix it with their own context.
                LastError = ex.Message;
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the type to keep when one folder receives several elements. A folder never
        /// replaces an existing valid type, a container beats a leaf in either order, and between
        /// two of the same kind the larger enum value wins. For example, an existing SP_LIST with a
        /// new SP_FOLDER stays SP_LIST, and an existing SP_FILE with a new SP_WEB becomes SP_WEB.
        /// </summary>
        private CVSPObjectType UpdateSPObjectType(CVSPObjectType oldObjectType, CVSPObjectType newObjectType)
        {
            if (newObjectType == CVSPObjectType.SP_FOLDER && oldObjectType != CVSPObjectType.SP_INVALID)
                return oldObjectType;

            bool oldObjectTypeParent = IsSPObjectTypeParent(oldObjectType);
            bool newObjectTypeParent = IsSPObjectTypeParent(newObjectType);

            if (oldObjectTypeParent != newObjectTypeParent)
                return (oldObjectTypeParent ? oldObjectType : newObjectType);
            else if (newObjectType > oldObjectType)
                return newObjectType;

            return oldObjectType;
        }

        /// <summary>
        /// Exact, case-sensitive match of manifest ObjectType names; anything else, such as the
        /// role elements, becomes SP_INVALID.
        /// </summary>
        private CVSPObjectType ParseSPObjectTypeString(string objectTypeString)
        {
            switch (objectTypeString)
            {
                case "SPListItem":
                    return CVSPObjectType.SP_LISTITEM;
                case "SPFile":
                    return CVSPObjectType.SP_FILE;
                case "SPFolder":
                    return CVSPObjectType.SP_FOLDER;
                case "SPList":
                    return CVSPObjectType.SP_LIST;
                case "SPDocumentLibrary":
                    return CVSPObjectType.SP_LIBRARY;
                case "SPSite":
                    return CVSPObjectType.SP_SITE;
                case "SPWeb":
                    return CVSPObjectType.SP_WEB;
                default:
                    return CVSPObjectType.SP_INVALID;
            }
        }

        /// <summary>
        /// Only list items and files are leaves; every other value, SP_INVALID and SP_EXTERNLIST
        /// included, counts as a container.
        /// </summary>
        protected bool IsSPObjectTypeParent(CVSPObjectType spObjectType)
        {
            switch (spObjectType)
            {
                case CVSPObjectType.SP_LISTITEM:
                case CVSPObjectType.SP_FILE:
                    return false;
                default:
                    return true;
            }
        }
        /// Reads the exported user map and stores login name and SID of every user by user id.
        private void ParseUserInfo(string userInfoFile)
        {
            string constFuncName = "ParseUserInfo";

            try
            {
                CVSPLogger.TraceLow(constFuncName, "IsAclCollectionEnabled - {0}", m_IsAclCollectionEnabled.ToString());


                // The registry flag forces a directory lookup for every user; otherwise the lookup
                // happens only when the binary SystemId cannot be converted.
                bool isGetSIDFromAD = IsGetSIDFromAD();
                CVSPLogger.TraceLow(constFuncName, "isGetSIDFromAD - {0}", isGetSIDFromAD.ToString());

                XmlSerializer mySerializer = new XmlSerializer(typeof(DeploymentUserGroupMap));

                XmlReaderSettings readSettings = new XmlReaderSettings();
                readSettings.CheckCharacters = false;

                DeploymentUserGroupMap dUserGroupMap = null;
                using (XmlReader readerUserGroup = XmlReader.Create(userInfoFile, readSettings))
                {
                    dUserGroupMap = (DeploymentUserGroupMap)mySerializer.Deserialize(readerUserGroup);
                    readerUserGroup.Close();
                }

                CVSPLogger.TraceLow(constFuncName, "Parse Users.");
                foreach (DeploymentUser user in dUserGroupMap.Users)
                {
                    CVSPLogger.Trace(constFuncName, "Parsing User {0}", user.Login);

                    // Deleted users get no entry, so objects they authored report no owner.
                    if (user.IsDeleted)
                    {
                        CVSPLogger.Debug(constFuncName, "User {0} has been deleted", user.Login);
                        continue;
                    }

                    string userLoginName = user.Login; // Example - SHAREPOINT\user2
                    string returnString = string.Empty;                  

                    string fetchedUserSid = string.Empty;

                    // ConvertToSID
                    bool isStatus = ConvertToSID(user.SystemId, out returnString);
                    // When a lookup runs and its result differs, the looked-up value wins, even if
                    // it is null from a failed lookup; a failed conversion leaves a partial string
                    // that will differ.
                    if (isGetSIDFromAD || isStatus == false)
                    {
                        fetchedUserSid = GetUserSid(user.Login);

                        if (fetchedUserSid != returnString)
                        {
                            CVSPLogger.Error(constFuncName, "Converted UserSID [{0}] and FetchedUserID [{1}] doesnt match for user {2}", returnString, fetchedUserSid, user.Login);
                            returnString = fetchedUserSid;
                        }
                    }

                    RALNEREXSecurityObject securityObj = new RALNEREXSecurityObject(userLoginName, returnString);
                    // Dictionary.Add throws on a repeated user id; the catch logs it, and the user
                    // loop ends early.
                    m_userObjects.Add(user.Id, securityObj);

                    if(m_IsAclCollectionEnabled)
                        UpdateDfltAclInfo(returnString);
                }
                
                CVSPLogger.TraceLow(constFuncName, "Completed Parsing Users.");

                // System User
                RALNEREXSecurityObject systemUserSecurityObj = new RALNEREXSecurityObject("SHAREPOINT\\system", "S-1-0-0");
                // A fixed entry for that system user id is added after the loop; if the map
                // already had that id, Add throws into the catch.
                m_userObjects.Add("1073741823", systemUserSecurityObj);
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constFuncName, "Exception while parsing User Info from {0} - {1} ", userInfoFile, ex.ToString());
                LastError = ex.Message;
                m_lastexportparsererror.MessageID = MSG_EXPORT_PARSER_EXCEPTION;
                m_lastexportparsererror.AddArguments(ex.Message);

            }
        }

        /// <summary>
        /// Rebuilds the text SID form from the binary one (revision, six-byte identifier authority,
        /// then four-byte sub-authorities) as "S-revision-authority-sub-...". Returns false when
        /// the input is not base64 or is shorter than 8 bytes, leaving returnString partly built.
        /// </summary>
        private bool ConvertToSID(string systemId, out string returnString)
        {
            returnString = "S";
            string constFuncName = "ConvertToSID";
            try
            {
                // Total length of System ID and subsequent Bytes to determine length of SID
                byte[] byteArray = Convert.FromBase64String(systemId);

                // Revision of SID
                returnString = returnString + "-" + (Convert.ToInt32(byteArray[0], CultureInfo.InvariantCulture)).ToString("x");

                string longArrayStr = "";
                // Authority bytes 2 to 7 are joined as hex digits without padding and read back as
                // one number, e.g. bytes 00 00 00 00 00 05 give "000005", i.e. 5. Byte 1 is not
                // read; the sub-authority count follows from the array length.
                for (int i = 2; i <= 7; ++i)
                {
                    longArrayStr = longArrayStr + Convert.ToInt32(byteArray[i]).ToString("x");
                }

                long returnLongVal = long.Parse(longArrayStr, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                string returnLongStr = returnLongVal.ToString();
                returnString = returnString + "-" + returnLongStr;

                string tempLongVal;

                // Each following group of four bytes is read in reverse order, two hex digits per
                // byte; e.g. 15 00 00 00 gives "00000015", i.e. 21. Trailing bytes short of a full
                // group are ignored.
                for (int i = 8; (i + 4) <= byteArray.Length; i = i + 4)
                {
                    longArrayStr = "";
                    for (int j = 3; j >= 0; --j)
                    {
                        tempLongVal = Convert.ToInt32(byteArray[i + j], CultureInfo.InvariantCulture).ToString("x");
                        // For array cells with lower byte, formatting is an issue
                        if (tempLongVal.Length == 1)
                            tempLongVal = "0" + tempLongVal;

                        longArrayStr = longArrayStr + tempLongVal;
                    }

                    returnLongVal = long.Parse(longArrayStr, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    returnLongStr = returnLongVal.ToString();
                    returnString = returnString + "-" + returnLongStr;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(constFuncName, "Exception converting SID - {0}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends one "A&lt;sid|1180063&gt;" entry for a non-empty SID, with no separator between
        /// entries; two users give "A&lt;s1|1180063&gt;A&lt;s2|1180063&gt;".
        /// </summary>
        private void UpdateDfltAclInfo(string objectSID)
        {
            if (!String.IsNullOrEmpty(objectSID))
            {
                string addStr = String.Format("A<{0}|{1}>", objectSID, "1180063");
                m_currentWebDfltAclInfo += addStr;
            }
        }

        private CVSPObjectType GetListType( XmlNode spObjectNode )
        {
            CVSPObjectType type = CVSPObjectType.SP_LIST;
            if (spObjectNode.ChildNodes.Count > 0)
            {
                string baseType;

                // Only the first non-whitespace child is looked at.
                foreach ( XmlNode childNode in spObjectNode.ChildNodes )
                {
                    if(childNode is XmlWhitespace)
                        continue;

                    // Figure out Base Type
                    baseType = childNode.Attributes["BaseTemplate"].Value;
                    switch ( baseType )
                    {
                        case "ExternalList":
                            return CVSPObjectType.SP_EXTERNLIST;
                        default:
                            break;
                    }
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// Maps the system login, ignoring case, to a fixed SID and resolves any other account
        /// through NTAccount.Translate; any failure, an unknown account included, returns null.
        /// </summary>
        private string GetUserSid(string userLoginName)
        {
            string sid = null;

            try
            {
                // Translate user name to a security id   
                if (userLoginName.ToLower() == "sharepoint\\system")
                    sid = "S-1-0-0";
                else
                {
                    NTAccount ntUser = new NTAccount(userLoginName);
                    SecurityIdentifier sidUser = (ntUser.Translate(typeof(SecurityIdentifier))) as SecurityIdentifier;
                    sid = sidUser.ToString();
                }
            }
            catch
            {
            }

            return sid;
        }

        /// <summary>
        /// Builds one ACL string from those principals of an assignment that have a known SID. It
        /// stores that string on the entry for dstDir and on every entry whose key is a directory
        /// beneath dstDir on disk. Unknown principals are skipped, which can leave an empty ACL
        /// that still counts as set and so overrides the web default in GetNextObject.
        /// </summary>
        private bool UpdateIdxAclInfo(string dstDir, XmlNode roleAssignmentNode)
        {
            try
            {
                string resultAclInfoString = "";

                foreach (XmlNode roleAssignment in roleAssignmentNode.ChildNodes)
                {
                    // Need to ignore XmlWhiteSpace Nodes
                    if (roleAssignment is XmlWhitespace)
                        continue;

                    // Get PrincipalID out of it
                    // Fetch the corresponding SID
                    if (roleAssignment.Attributes["PrincipalId"] != null)
                    {
                        string principalId = roleAssignment.Attributes["PrincipalId"].Value;
                        if (m_userObjects.ContainsKey(principalId))
                        {
                            RALNEREXSecurityObject userObject = m_userObjects[principalId];
                            resultAclInfoString += String.Format("A<{0}|{1}>", userObject.SID, "1180063");
                        }
                    }
                }

                // Apply the generated string to the object and to all objects below it

                if (m_objects.ContainsKey(dstDir))
                {
                    m_objects[dstDir].isAclInfoSet = 1;
                    m_objects[dstDir].aclInfo = resultAclInfoString;
                }

                // The root entry "" is updated alone, with no subtree walk.
                if (dstDir != "")
                {
                    // A recursive listing of real directories, so version subfolders and nested
                    // items inherit the ACL when their keys match as exact strings; a dstDir that
                    // does not exist throws, and the method returns false.
                    string[] dirlist = Directory.GetDirectories(dstDir,"*",SearchOption.AllDirectories);
                    foreach (var dir in dirlist)
                    {
                        if (m_objects.ContainsKey(dir))
                        {
                            m_objects[dir].isAclInfoSet = 1;
                            m_objects[dir].aclInfo = resultAclInfoString;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extract items from Manifest to be merged.
        /// </summary>
        /// <param name="stagedFolder">Export Folder contains Manifest.xml</param>
        /// <param name="mergeItems">Objects to be moved to corresponding folder.</param>
        /// <returns>True if success, False otherwise.</returns>
        public bool ExtractMergeSPObject(string stagedFolder, ref Dictionary<string, string> mergeItems)
        {
            string manifestPath = CVSPUtils.AppendPath(stagedFolder, MANIFEST_XML_FILE_NAME);

            if (File.Exists(manifestPath))
            {
                XmlDocument srcDoc = new XmlDocument();
                XmlReaderSettings readSettings = new XmlReaderSettings();
                readSettings.CheckCharacters = false;
                using (XmlReader srcReader = XmlReader.Create(manifestPath, readSettings))
                {
                    // ReadNode already advances past the node it reads, so Read is called only on
                    // the other branches.
                    while (!srcReader.EOF)
                    {
                        if (srcReader.Name != "SPObjects" && srcReader.NodeType == XmlNodeType.Element)
                        {
                            if (srcReader.HasAttributes)
                            {
                                // The whole subtree is consumed, so elements nested inside a
                                // container element are never visited.
                                XmlNode node = srcDoc.ReadNode(srcReader);
                                if (node.Attributes["ObjectType"] != null)
                                {
                                    CVSPObjectType objectType = CVSPObjectType.SP_INVALID;
                                    objectType = ParseSPObjectTypeString(node.Attributes["ObjectType"].Value);
                                    if (!IsSPObjectTypeParent(objectType)) 
                                        ExtractSPObject(stagedFolder, objectType, node, ref mergeItems);
                                }
                            }
                            else
                                srcReader.Read();
                        }
                        else
                            srcReader.Read();
                    }
                    srcReader.Close();
                }
            }
            return true;
        }

        // Separate all to be merged (new added) items to targeting path from manifest.
        private bool ExtractSPObject(string stagedFolder, CVSPObjectType objType, XmlNode xmlNode, ref Dictionary<string, string> mergeItems)
        {
            List<string> files = new List<string>();
            string url = "";
            string docId = "";
            // The target root is the staged folder's parent, e.g. "C:\stage\exp1" gives
            // "C:\stage"; the staged path must contain a backslash.
            string destPath = stagedFolder.Substring(0, stagedFolder.LastIndexOf("\\"));

            // The first ListItem or File child decides everything, since both branches break;
            // children with other names are passed over.
            foreach (XmlNode childXmlNode in xmlNode.ChildNodes)
            {
                if (childXmlNode is XmlWhitespace)
                    continue;

                if (xmlNode.Attributes["Url"] != null)
                    url = xmlNode.Attributes["Url"].Value;

                if (childXmlNode.Name == "ListItem")
                {
                    if (childXmlNode.Attributes["SetupPath"] == null)
                    {
                        if (childXmlNode.Attributes["DocId"] != null)
                            docId = childXmlNode.Attributes["DocId"].Value;

                        if (childXmlNode.Attributes["DocType"] != null)
                        {
                            // Folder list items are left in place.
                            if (childXmlNode.Attributes["DocType"].Value == "Folder")
                                return true;
                        }

                        // Attachments are taken from the first Attachments child only.
                        foreach (XmlNode childNodeField in childXmlNode.ChildNodes)
                        {
                            if (childNodeField.Name == "Attachments")
                            {
                                foreach (XmlNode attachment in childNodeField.ChildNodes)
                                {
                                    if (attachment is XmlWhitespace)
                                        continue;

                                    if (attachment.Attributes["FileValue"] != null)
                                        files.Add(attachment.Attributes["FileValue"].Value);
                                }
                                break;
                            }
                        }
                    }
                    break;
                }
                else if (childXmlNode.Name == "File")
                {
                    if (childXmlNode.Attributes["SetupPath"] == null)
                    {
                        if (childXmlNode.Attributes["Id"] != null)
                            docId = childXmlNode.Attributes["Id"].Value;

                        // The file's current content and the content of every version File entry
                        // are all moved.
                        if (childXmlNode.Attributes["FileValue"] != null)
                            files.Add(childXmlNode.Attributes["FileValue"].Value);

                        foreach (XmlNode versionsNode in childXmlNode.ChildNodes)
                        {
                            if (versionsNode is XmlWhitespace)
                                continue;

                            if (versionsNode.Name == "Versions")
                            {
                                foreach (XmlNode childNodeFile in versionsNode.ChildNodes)
                                {
                                    if (childNodeFile is XmlWhitespace)
                                        continue;

                                    if (childNodeFile.Name == "File")
                                    {
                                        if (childNodeFile.Attributes["FileValue"] != null)
                                        {
                                            files.Add(childNodeFile.Attributes["FileValue"].Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }

            // Nothing happens without an id; with one, every path is checked before anything is
            // created or moved.
            if (!string.IsNullOrEmpty(docId))
            {
                string seperatedFolder = CVSPUtils.AppendPath(destPath, docId);
                // An id such as ".." resolves outside the parent folder and is refused.
                if (!IsPathInsideFolder(destPath, seperatedFolder))
                {
                    CVSPLogger.error("Item id {0} of {1} does not name a folder inside {2}", docId, url, destPath);
                    return false;
                }

                foreach (string fileName in files)
                {
                    // Each file name must stay inside both the staged and the target folder, so a
                    // move cannot read or write elsewhere.
                    if (!IsPathInsideFolder(stagedFolder, stagedFolder + "\\" + fileName) ||
                        !IsPathInsideFolder(seperatedFolder, seperatedFolder + "\\" + fileName))
                    {
                        CVSPLogger.error("File reference {0} of {1} is outside the staged folder", fileName, url);
                        return false;
                    }
                }

                // A url already recorded keeps its first id.
                if (!mergeItems.Keys.Contains(url))
                    mergeItems.Add(url, docId);

                Directory.CreateDirectory(seperatedFolder);

                string itemManifest = CVSPUtils.AppendPath(seperatedFolder, MANIFEST_XML_FILE_NAME);
                if (files.Count > 0)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        string newFileName = files.ElementAt(i);
                        string oldFilePath = stagedFolder + "\\" + newFileName;
                        string newFilePath = seperatedFolder + "\\" + newFileName;
                        // File.Move throws if the target file already exists or its directory is
                        // missing, and there is no catch in this method.
                        File.Move(oldFilePath, newFilePath);
                    }
                }

                // Appends the element to the item folder's manifest, so several elements with the
                // same id share one manifest.
                if (!WriteSPObjectXML(itemManifest, xmlNode))
                {
                    CVSPLogger.error("Failed to write merge manifest file for {0}", url);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves both paths, ".." included, and requires the candidate to start with the base
        /// plus a separator, ignoring case. Base "C:\exp" accepts "C:\exp\a" but refuses
        /// "C:\exp2\a", "C:\exp\..\x" and "C:\exp" itself.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string candidatePath)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(candidatePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks the agent registry setting that tells whether user SIDs are fetched from the directory.
        /// </summary>
        /// <returns>True if the setting is greater than 0.</returns>
        private static bool IsGetSIDFromAD()
        {
            const string VALUE_DEFAULT = "0";
            string returnString = CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent", "dwGetUserSID", VALUE_DEFAULT);
            // int.Parse throws on a non-numeric registry value; ParseUserInfo's catch then skips
            // all users.
            int iReturnVal = int.Parse(returnString);
            return (iReturnVal > 0) ? true : false;
        }
    }
}
