using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
using CVSPBackwardCompatibility;
using RootObjectMap = PrideZa.RootObjectMap;
using LookupListMap = PrideZa.LookupListMap;
using ViewFormsList = PrideZa.ViewFormsList;
using ExportSettings = PrideZa.ExportSettings;
using System.Globalization;

namespace ZenriVio
{
    /// <summary>
    /// Each instance reads the ghost-page setting from the agent registry when it is constructed.
    /// MergeImport clears only the merged-object set, the folder dictionary and the root-map Url
    /// list. The skip list, merge items, skipped parent ids, recorded library ids, processed
    /// version manifests and the data-file counter therefore carry over if one instance runs more
    /// than one import.
    /// </summary>
    public class CVSPImportMerger
    {
        /// <summary>
        /// Attachment Urls gathered while items are merged: from list-item versions in in-place
        /// imports, and from the destination copy's attachments. Each Url is added once, and
        /// nothing in this class clears the list, so callers read it after MergeImport.
        /// </summary>
        public List<string> m_attachmentFiles = new List<string>();
        /// <summary>
        /// Searched recursively under the package path. Item version manifests sit in a folder
        /// named by the version number, e.g. Item\2.0\Manifest.xml, and the sorting and merge code
        /// parse that folder name as a decimal.
        /// </summary>
        private const string MANIFEST_XML_FILE_NAME = "Manifest.xml";
        private const string EXPORTSETTINGS_XML_FILE_NAME = "ExportSettings.xml";
        private const string VIEWFORMSLIST_XML_FILE_NAME = "ViewFormsList.xml";
        private const string ROOTOBJECTMAP_XML_FILE_NAME = "RootObjectMap.xml";
        private const string LOOKUPLISTMAP_XML_FILE_NAME = "LookupListMap.xml";
        /// <summary>
        /// The Manifest_ files are append-only scratch files, one per category, holding SPObject
        /// fragments with no root element. MergeManifest concatenates them into the new root in the
        /// order roots, default folders, default items, lists, folder objects, items, others, so
        /// containers come before what they contain.
        /// </summary>
        private const string MANIFEST_XML_ROOTOBJECTS_FILE_NAME = "Manifest_RootObjects.xml";
        private const string MANIFEST_XML_DEFAULTFOLDER_FILE_NAME = "Manifest_DefaultFolders.xml";
        private const string MANIFEST_XML_DEFAULTITEM_FILE_NAME = "Manifest_DefaultItems.xml";
        private const string MANIFEST_XML_LIST_FILE_NAME = "Manifest_Lists.xml";
        private const string MANIFEST_XML_FOLDER_FILE_NAME = "Manifest_Folders.xml";
        private const string MANIFEST_XML_ITEM_FILE_NAME = "Manifest_Items.xml";
        private const string MANIFEST_XML_OTHER_FILE_NAME = "Manifest_Others.xml";
        /// <summary>
        /// Per-item scratch manifest in which an item's versions are folded together. It is deleted
        /// when a new manifest starts and is moved into the items file once the item is finished.
        /// </summary>
        private const string MANIFEST_XML_CURRENT_ITEM_FILE_NAME = "Manifest_CurrentItem.xml";
        /// <summary>
        /// Lives in the item's CV_Item_Temp folder and holds one reconciled Attachments element,
        /// written by MergeAttachmentsNode and read by UpdateAttachmentsNode.
        /// </summary>
        private const string MANIFEST_XML_CURRENT_ITEM_ATTACHMENTS = "Manifest_Attachments.xml";

        /// <summary>
        /// A manifest whose path contains this text is treated as a stage-failure file: its items
        /// bypass version folding and go straight to the items file.
        /// </summary>
        private const string CV_STAGE_FAILURE_OBJECTS = "CVStageFailureObjects";
        /// <summary>
        /// Folder under the package path holding destination copies of items, one subfolder per
        /// item id. Manifests whose path contains it are never merged directly, and their data
        /// files are moved out of it into the package path.
        /// </summary>
        private const string CV_ITEM_TEMP = "CV_Item_Temp";
        /// <summary>
        /// Temporary file under the package path into which fragment files are wrapped, so an
        /// XmlReader can parse them as one document.
        /// </summary>
        private const string CV_ITEM_VERSION_TEMP = "CV_Version_Temp";

        private Dictionary<string, System.Xml.XmlNode> m_childObjects = new Dictionary<string, System.Xml.XmlNode>();
     
        /// <summary>
        /// Urls of objects accepted into the merged manifest. MergeManifestFile adds each Url
        /// before routing it, and the skip paths in MergeSPObject and
        /// PopulateRequiredFilesForFolder remove it again.
        /// </summary>
        private HashSet<string> m_spMergedObjects = new HashSet<string>();
        /// <summary>
        /// Folders that carry a ListItemIntId, keyed by Url. SortedDictionary orders them by key,
        /// so a parent such as /a/b is written before /a/b/c, because a prefix sorts first.
        /// </summary>
        private SortedDictionary<string, string> m_spFolderObjects = new SortedDictionary<string, string>();

        /// <summary>
        /// Urls to leave out. In in-place imports any listed Url stops the file it is in;
        /// out-of-place imports react only to listed containers.
        /// </summary>
        private List<string> m_spSkipObjects = new List<string>();
        /// <summary>
        /// Maps an item Url to an item id, and a match compares that id with the current DocId,
        /// ignoring case. An empty dictionary turns off the destination merge step entirely.
        /// </summary>
        private Dictionary<String,string> m_spMergeItems = new Dictionary<string, string>() ;
        private string m_destWebRelativeUrl = "";
        private string m_destdestSubPath = "";
        private bool m_isOutOfPlace = false;
        /// <summary>
        /// Version manifests already folded into an item. The outer loop in MergeManifest meets
        /// them again because the search is recursive, and MergeManifestFile returns early for
        /// them.
        /// </summary>
        private HashSet<string> m_spVersionManifestFiles = new HashSet<string>();
        /// <summary>
        /// Version strings present on the destination copy of the current item.
        /// ValidateItemforMergeOption refills it for each merge item, and it is used to drop import
        /// versions the destination already has.
        /// </summary>
        private List<string> m_spListOfVersionsForItem = new List<string>() ;
        /// <summary>
        /// DocId of the last SPListItem routed by MergeSPObject. It names the item's CV_Item_Temp
        /// subfolder, which the merge, file-move and attachment helpers all use.
        /// </summary>
        private string m_currentItemId = "";
        private string m_lasterror = "";
        private bool m_isSkipRootObjects = false;
        private CMessageInfo m_lastexporterror = new CMessageInfo();

        /// <summary>
        /// Counter for generated data-file names. It starts at 1 and rises by one per renamed file,
        /// so generated names stay distinct within an instance.
        /// </summary>
        private int m_dataFileId = 1;
        private bool m_isDestRootWeb = false;
        /// <summary>
        /// Any registry value above zero enables dropping _catalogs folders and the ghosted items
        /// beneath them. A non-numeric value makes int.Parse throw while the instance is being
        /// constructed.
        /// </summary>
        private bool m_isSkipGhostPages = GetBSkipGhostPages();
        /// <summary>
        /// Destination attachment name mapped to its TimeLastModified for the current merge item.
        /// It is cleared at the start of each item and compared against the import in
        /// MergeAttachmentsNode; a repeated name makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, DateTime> m_itemAttachments = new Dictionary<string, DateTime>();
        /// <summary>
        /// Urls of containers already given an out-of-place root-map entry; objects whose parent
        /// Url is here get no entry of their own.
        /// </summary>
        private List<string> m_rootMapObjects = new List<string>();
        /// <summary>
        /// Ids of _catalogs folders skipped under the ghost-page setting; ghosted items whose
        /// ParentFolderId is one of them are dropped.
        /// </summary>
        private List<string> m_skippedParentList = new List<string>();
        /// <summary>
        /// Ids of document libraries with the fixed TemplateFeatureId, and of _t or _w folders
        /// found inside them. A skipped folder adds its own Id, so each deeper level is skipped in
        /// turn, and an object under _t/ or _w/ whose ParentId is listed ends its manifest.
        /// </summary>
        private List<string> m_ParentFolderId = new List<string>();

        public string GetLastError()
        {
            return m_lasterror;
        }

        /// <summary>
        /// Returns the one CMessageInfo instance that every failure path writes into, not a
        /// snapshot of it.
        /// </summary>
        public CMessageInfo GetLastExportError()
        {
            return m_lastexporterror;
        }

        /// <summary>
        /// Runs a whole merge for the package at path. Returns false as soon as the manifest merge
        /// or settings generation fails, with the reason left in m_lasterror and m_lastexporterror;
        /// an exception that escapes a helper is caught here and reported the same way.
        /// </summary>
        public bool MergeImport(string rootUrl, string path, string destWebRelativeUrl, string destSubPath, bool outOfPlace, bool isRootWeb)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string methodname = mb.Name;

            try
            {     
                CVSPLogger.Error(methodname, "Merging Import of {0} at {1} with skip {2}", rootUrl, path, m_isSkipGhostPages.ToString());

                // Only these three collections are reset per run; the remaining instance state is
                // kept.
                m_spMergedObjects.Clear();
                m_spFolderObjects.Clear();
                m_rootMapObjects.Clear();
                m_destWebRelativeUrl = destWebRelativeUrl;
                m_destdestSubPath = destSubPath;
                m_isOutOfPlace = outOfPlace;
                m_isDestRootWeb = isRootWeb;

                // PopulateRequredFilesForOOPImport extends an existing root object map, so a stale
                // file from an earlier run is removed first and the map is rebuilt from this
                // package only.
                if(m_isOutOfPlace)
                {
                     string rootMapFile = CVSPUtils.AppendPath(path, ROOTOBJECTMAP_XML_FILE_NAME);
                     if (File.Exists(rootMapFile)) File.Delete(rootMapFile);
                }

                // Must come first: it replaces Manifest.xml with the merged one, and creates the
                // category, view-form, root-map and lookup files as it goes.
                if (!MergeManifest(rootUrl, path, MANIFEST_XML_FILE_NAME))
                     return false;
                                     
                string exportsettingsFile = CVSPUtils.AppendPath(path, EXPORTSETTINGS_XML_FILE_NAME);
                // A package that already carries ExportSettings.xml keeps it; a generated file is
                // written only when it is missing.
                if (!File.Exists(exportsettingsFile))
                {
                    if (!PopulateRequiredFilesForImport(path))  return false;
                }

                CVSPLogger.Error(methodname, "Completed Merging Import of {0} at {1}", rootUrl, path);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception while merging import - {0}", e.ToString());

                m_lasterror = "Exception while merging import " + e.Message;
                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while merging import " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewrites Urls in the root manifest at path so that objects under fromUrl's location
        /// point at toUrl's. The Url and ParentWebUrl of each SPObject, and the ServerRelativeUrl
        /// and ParentWebUrl of its first child, change only when they start with the relative path
        /// CVSPPath gives for fromUrl against its web application. For example, with /sites/a and
        /// /sites/b, /sites/a/Docs becomes /sites/b/Docs while /other/x is kept. Returns false if
        /// the file cannot be loaded or has no SPObjects root.
        /// </summary>
        public bool RewriteManifest(string fromUrl, string toUrl, string path)
        {
            string rootManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_FILE_NAME);
            CVSPLogger.debug("Param: fromUrl[{0}], toUrl[{1}]", fromUrl, toUrl);
            try
            {
                XmlDocument xmlDoc = LoadXmlDocument(rootManifestFile);
                // LoadXmlDocument has already logged and stored the error.
                if (xmlDoc == null) return false;
                XmlNode spObjectsNode = FindSPObjectsNode(xmlDoc, rootManifestFile);
                if (spObjectsNode == null)
                {
                    return false;
                }

                CVSPPath git1Path = new CVSPPath(fromUrl);
                CVSPPath git2Path = new CVSPPath(toUrl);

                foreach (XmlNode spObjectNode in spObjectsNode.ChildNodes)
                {
                    string url = "";
                    CVSPObjectType spObjectType = default(CVSPObjectType);
                    if (spObjectNode.Attributes["ObjectType"] != null)
                    {
                        spObjectType = ParseSPObjectTypeString(spObjectNode.Attributes["ObjectType"].Value);
                        // A web's Name becomes toUrl's path below its site collection; when that
                        // is empty, fromUrl's path below its own site collection is used.
                        if (spObjectType == CVSPObjectType.SPWeb)
                        {
                            // FirstChild is the property element. XmlDocument.Load drops
                            // insignificant whitespace by default, so no whitespace node comes
                            // first.
                            if (spObjectNode.FirstChild.Attributes["Name"] != null)
                            {
                                string webName = git2Path.GetRelativeSPPath(new CVSPPath(git2Path.GetSiteCollection()));
                                if (webName.Length < 1) webName = git1Path.GetRelativeSPPath(new CVSPPath(git1Path.GetSiteCollection()));
                                CVSPLogger.debug("webName: [{0}]", webName);
                                spObjectNode.FirstChild.Attributes["Name"].Value = webName;
                            }
                        }
                    }

                    // Both prefixes depend only on the arguments, so every object is compared
                    // against the same pair.
                    string git1RelativePath = git1Path.GetRelativeSPPath(new CVSPPath(git1Path.GetWebApp()));
                    string git2RelativePath = git2Path.GetRelativeSPPath(new CVSPPath(git2Path.GetWebApp()));
                    CVSPLogger.debug("RelativePath - from:[{0}] to:[{1}]", git1RelativePath, git2RelativePath);

                    if (spObjectNode.Attributes["Url"] != null)
                    {
                        url = spObjectNode.Attributes["Url"].Value;
                        if (url.StartsWith(git1RelativePath))
                        {
                            // String.Replace changes every occurrence of the prefix inside the
                            // value, not only the leading one.
                            spObjectNode.Attributes["Url"].Value = url.Replace(git1RelativePath, git2RelativePath);
                            CVSPLogger.debug("Url [{0}] changed to [{1}] for type [{2}]", url, spObjectNode.Attributes["Url"].Value, spObjectType);
                        }
                        else
                        {
                            CVSPLogger.debug("Keeping original Url [{0}] for [{1}] type", url, spObjectType);
                        }
                    }


                    if (spObjectNode.Attributes["ParentWebUrl"] != null)
                    {
                        url = spObjectNode.Attributes["ParentWebUrl"].Value;
                        if (url.StartsWith(git1RelativePath))
                        {
                            spObjectNode.Attributes["ParentWebUrl"].Value = url.Replace(git1RelativePath, git2RelativePath);
                            CVSPLogger.debug("ParentWebUrl [{0}] changed to [{1}] for type [{2}]", url, spObjectNode.Attributes["ParentWebUrl"].Value, spObjectType);
                        }
                        else
                        {
                            CVSPLogger.debug("Keeping original ParentWebUrl [{0}] for [{1}] type", url, spObjectType);
                        }
                    }

                    // The same prefix rule applies to the attributes of the object's property
                    // element.
                    XmlNode spPropertyNode = spObjectNode.FirstChild;
                    if (spPropertyNode != null)
                    {
                        if (spPropertyNode.Attributes["ServerRelativeUrl"] != null)
                        {
                            url = spPropertyNode.Attributes["ServerRelativeUrl"].Value;
                            if (url.StartsWith(git1RelativePath))
                            {
                                spPropertyNode.Attributes["ServerRelativeUrl"].Value = url.Replace(git1RelativePath, git2RelativePath);
                                CVSPLogger.debug("ServerRelativeUrl [{0}] changed to [{1}] for type [{2}]", url, spPropertyNode.Attributes["ServerRelativeUrl"].Value, spObjectType);
                            }
                            else
                            {
                                CVSPLogger.debug("Keeping original ServerRelativeUrl [{0}] for [{1}] type", url, spObjectType);
                            }
                        }

                        if (spPropertyNode.Attributes["ParentWebUrl"] != null)
                        {
                            url = spPropertyNode.Attributes["ParentWebUrl"].Value;
                            if (url.StartsWith(git1RelativePath))
                            {
                                spPropertyNode.Attributes["ParentWebUrl"].Value = url.Replace(git1RelativePath, git2RelativePath);
                                CVSPLogger.debug("ParentWebUrl [{0}] changed to [{1}] for type [{2}]", url, spPropertyNode.Attributes["ParentWebUrl"].Value, spObjectType);
                            }
                            else
                            {
                                CVSPLogger.debug("Keeping original ParentWebUrl [{0}] for [{1}] type", url, spObjectType);
                            }
                        }

                    }
                    else   CVSPLogger.error("Real child node of SP Objects Node not found");

                }

                CVSPLogger.debug("Saving Merged Manifest to {0}", rootManifestFile);
               
                // Only the SPObjects element's OuterXml is written over the file, so the XML
                // declaration and any other top-level node of the loaded document are not kept.
                using (StreamWriter DataFile = new StreamWriter(rootManifestFile))
                {
                    DataFile.Write(spObjectsNode.OuterXml);
                    DataFile.Close();
                }

                return true;
            }
            catch(Exception e)
            {
                MethodBase mb = MethodInfo.GetCurrentMethod();
                string methodname = mb.Name;
                CVSPLogger.Error(methodname, "exception - [{0}]", e.ToString());

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while merging import " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Merges every file named manifestFile under path, replaces them all with one root file
        /// built from the category files and the folder dictionary, then merges the lookup maps.
        /// Deletion happens only after every file has merged, so on a failure the originals stay in
        /// place, along with the partly filled category files.
        /// </summary>
        private bool MergeManifest(string rootUrl, string path, string manifestFile)
        {
            try
            {

                // The recursive search returns the root manifest and every nested one, including
                // item version folders and CV_Item_Temp copies, which MergeManifestFile recognises
                // and skips.
                string[] files = Directory.GetFiles(path, manifestFile, SearchOption.AllDirectories);

                if (files.Length == 0)
                {
                    MethodBase mb = MethodInfo.GetCurrentMethod();
                    string methodname = mb.Name;

                    CVSPLogger.Error(methodname, "No manifest files found in {0}", path);

                    m_lasterror = "Cannot find Manifest File";
                    return false;
                }

                string rootManifestFile = CVSPUtils.AppendPath(path, manifestFile);

                for (int i = 0; i < files.Length; i++)
                {
                    // IsSkipRootObjects(true) leaves the top-level manifest out of the merge,
                    // comparing paths while ignoring case. That file is still deleted and
                    // rewritten below.
                    if (m_isSkipRootObjects)
                    {
                        if (String.Compare(rootManifestFile, files[i], true) == 0)
                            continue;
                    }

                    // Files are handled in the order Directory.GetFiles returns them; version
                    // manifests that an item folded in earlier are recorded and skipped when
                    // reached.
                    if (!MergeManifestFile(files[i], path)) return false;
                }

                // Every found manifest is deleted, including the root one, before the new root is
                // written under the same name.
                foreach (var file in files)
                {
                    File.Delete(file);
                }

                CVSPLogger.debug("Saving Merged Manifest to {0}", rootManifestFile);

                // CheckCharacters is off here for writing, and elsewhere for reading, so
                // characters not allowed in XML pass through instead of raising errors.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.CheckCharacters = false;
                using (XmlWriter DataFile = XmlWriter.Create(rootManifestFile, settings))
                {
                    // New root in the deployment manifest namespace. The category files are copied
                    // in with WriteRaw and are not parsed, so each must already hold well-formed
                    // element fragments.
                    DataFile.WriteStartElement("SPObjects", "urn:deployment-manifest-schema");


                    string rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_ROOTOBJECTS_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        // The file is streamed in chunks of 1024 characters, so a large category
                        // file is never loaded whole.
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0; 
                        Char[] buffer = new Char[1024];   
                        while((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);                        
                        file.Close();
                    }

                    rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_DEFAULTFOLDER_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0;
                        Char[] buffer = new Char[1024];
                        while ((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);
                        file.Close();
                    }

                    rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_DEFAULTITEM_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0;
                        Char[] buffer = new Char[1024];
                        while ((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);
                        file.Close();
                    }

             

                    rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_LIST_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0;
                        Char[] buffer = new Char[1024];
                        while ((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);                        
                        file.Close();
                    }

                    string folderObjects = "";
                    // Folder objects with list-item ids come after the lists and before the items,
                    // in ascending Url order.
                    if (GetFolderObjects(ref folderObjects)) DataFile.WriteRaw(folderObjects);
                    
                    rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_ITEM_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0;
                        Char[] buffer = new Char[1024];
                        while ((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);                        
                        file.Close();
                    }

                    // Objects of types with no category of their own are written last.
                    rootPath = CVSPUtils.AppendPath(path, MANIFEST_XML_OTHER_FILE_NAME);
                    if (File.Exists(rootPath))
                    {
                        StreamReader file = new StreamReader(rootPath);
                        int numRead = 0;
                        Char[] buffer = new Char[1024];
                        while ((numRead = (file.Read(buffer, 0, 1024))) > 0) DataFile.WriteRaw(buffer, 0, numRead);
                        file.Close();
                    }

                    DataFile.WriteEndElement();
                    DataFile.Flush();
                    DataFile.Close();
                }

                // Lookup maps are merged after the manifest is closed; failures there are only
                // logged and do not fail the merge.
                UpdateLookupXML(path);
            }
            catch (Exception e)
            {
                MethodBase mb = MethodInfo.GetCurrentMethod();
                string methodname = mb.Name;

                CVSPLogger.Error(methodname, "exception - {0}", e.ToString());

                m_lasterror = "Exception - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while merging import " + e.Message);

                return false;
            }   
            
            return true;
        }        
        
        /// <summary>
        /// Streams one manifest and routes each SPObject element through MergeSPObject. When any
        /// object was an item left for version folding, PopulateRequiredFilesForItem runs once at
        /// the end with the last Url and type read. Skip rules can end the file early in two ways:
        /// by leaving the loop, which still allows the item step, or by returning true at once,
        /// which does not.
        /// </summary>
        private bool MergeManifestFile(string manifestFile, string path)
        {    
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string methodname = mb.Name;

            try
            {

                bool bIsItem = false;
                bool bIsStageFailureFile = false;

                XmlDocument xmlDoc = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CheckCharacters = false;
                string url = "";

                CVSPObjectType objectType = default(CVSPObjectType);

                // Version manifests already folded into an item, and destination copies under
                // CV_Item_Temp, produce nothing here.
                if ( m_spVersionManifestFiles.Contains(manifestFile) ) return true;
                if ( manifestFile.Contains(CV_ITEM_TEMP) ) return true;
                if ( manifestFile.Contains(CV_STAGE_FAILURE_OBJECTS)) bIsStageFailureFile = true;

                // A leftover current-item file from an earlier manifest is removed, so its
                // fragments cannot mix with this one.
                string currentItemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);
                if (File.Exists(currentItemManifestPath))  File.Delete(currentItemManifestPath);

                using (XmlReader reader = XmlReader.Create(manifestFile, settings))
                {
                    // MoveToContent lands on the root. Read steps through nodes until it reaches
                    // an object element, and ReadNode then consumes that whole element and leaves
                    // the reader after it, so the loop advances only through these two calls.
                    reader.MoveToContent();
                    while (!reader.EOF)
                    {
                        if (reader.Name != "SPObjects" && reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.HasAttributes)
                            {
                                if (reader.GetAttribute("ObjectType") != null)
                                {
                                    objectType = ParseSPObjectTypeString(reader.GetAttribute("ObjectType"));
                                }

                                if (reader.GetAttribute("Url") != null)
                                {
                                    url = reader.GetAttribute("Url");

                                    // A listed Url stops reading the rest of this file. In
                                    // out-of-place mode only containers do this; listed items are
                                    // merged as usual.
                                    if (m_spSkipObjects.Contains(url))
                                    {
                                        if (m_isOutOfPlace)
                                        {
                                            if (IsSPObjectTypeParent(objectType))
                                            {
                                                CVSPLogger.Error(methodname, "Skip Object - {0}", url);
                                                break;
                                            }
                                        }
                                        else
                                        {    
                                            CVSPLogger.Error(methodname, "Skip Object - {0}", url);
                                            break;
                                        }                                       
                                    }

                                    // A _catalogs folder ends the whole file, without the item
                                    // step, and records its Id, so ghosted items naming it as
                                    // ParentFolderId are dropped later in MergeSPObject.
                                    if (m_isSkipGhostPages)
                                    {
                                        if (url.Contains("_catalogs/") && objectType ==  CVSPObjectType.SPFolder)
                                        {
                                            string strId = reader.GetAttribute("Id");
                                            CVSPLogger.Error(methodname, "Skip Object - {0}", url);
                                            m_skippedParentList.Add(strId);
                                            return true;
                                        }           
                                    }

                                    // An object under a _t/ or _w/ Url whose ParentId is a
                                    // recorded library or folder id ends the file without output.
                                    if (url.Contains("_t/") || url.Contains("_w/"))
                                    {
                                        if (reader.GetAttribute("ParentId") != null)
                                        {
                                            string strParentId = reader.GetAttribute("ParentId");
                                            CVSPLogger.Error(methodname, "Parent Id -- {0} --- of Object {1}", strParentId, url);
                                            if(m_ParentFolderId.Contains(strParentId) )
                                            {
                                                CVSPLogger.Error(methodname, "Skip Object - {0}", url);
                                                return true;
                                            }
                                            
                                        }
                                    }

                                    // Added before routing; the skip paths in MergeSPObject and
                                    // PopulateRequiredFilesForFolder remove it again.
                                    m_spMergedObjects.Add(url);
                                }
                                // An element with attributes but no Url is still routed, and url
                                // keeps the previous object's value.
                                XmlNode spObjectNode = xmlDoc.ReadNode(reader);

                                if (!MergeSPObject(spObjectNode, objectType, url, path, bIsStageFailureFile, ref bIsItem)) return false;
                            }                            
                        }
                        else
                            reader.Read();   
                    }
                    reader.Close();
                }

                // url and objectType hold the last object read, which for an item manifest is the
                // object whose versions are then folded.
                if (bIsItem)
                {
                    if (!PopulateRequiredFilesForItem(url, manifestFile, path, objectType)) return false;
                }

                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "exception - {0}", e.ToString());

                m_lasterror = "Exception - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while merging import " + e.Message);

                return false;
            }
        }

        /// <summary>
        /// Sends containers to PopulateRequiredFilesForFolder. Ghosted files, _catalogs content,
        /// list-item folders and stage-failure items are written straight to their category files.
        /// A remaining list item or file only sets isItem, deferring its output to version folding,
        /// and a list item also records its DocId as the current item id. Returns false only when
        /// an exception occurs.
        /// </summary>
        private bool MergeSPObject(XmlNode spObject, CVSPObjectType objType, string url, string path, bool isStageFailureFile, ref bool isItem)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string methodname = mb.Name;
            
            try
            {
                if (IsSPObjectTypeParent(objType))
                {
                    PopulateRequiredFilesForFolder(path, spObject, objType);
                }
                else
                {
                                       
                    // A SetupPath without a ListItemIntId marks a ghosted file. Such files, and
                    // anything whose Url contains _catalogs/, go to the default items file.
                    if ((spObject.FirstChild.Attributes["SetupPath"] != null && spObject.FirstChild.Attributes["ListItemIntId"] == null) || url.Contains("_catalogs/"))
                    {				       
                        if(m_isSkipGhostPages)
                        {
                            if(spObject.FirstChild.Attributes["ParentFolderId"] != null)
                            {
                                 // Under the ghost-page setting, a ghosted item in a skipped
                                 // _catalogs folder is dropped and its Url removed from the merged
                                 // set.
                                 if (m_skippedParentList.Contains(spObject.FirstChild.Attributes["ParentFolderId"].Value))
                                 {
                                    CVSPLogger.Error(methodname, "Skip Object {0}", url);
                                    m_spMergedObjects.Remove(url);                                                                      
                                    return true ;
                                 }
                            }
                        }    
                        string manifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_DEFAULTITEM_FILE_NAME);
                        File.AppendAllText(manifestPath, spObject.OuterXml);
                        return true;
                    }

                    string itemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_ITEM_FILE_NAME);

                    if (objType == CVSPObjectType.SPListItem)
                    {
                        if (spObject.FirstChild.Attributes["DocType"] != null)
                        {
                            // List-item folders are written at once and never go through version
                            // folding; out-of-place imports also give them a root-map entry.
                            if (spObject.FirstChild.Attributes["DocType"].Value == "Folder")
                            {
                                if (m_isOutOfPlace)
                                {
                                    PopulateRequredFilesForOOPImport(spObject, path);
                                }
                                File.AppendAllText(itemManifestPath, spObject.OuterXml);
                                return true;
                            }
                        }
                        // Later steps use this id to find the item's folder under CV_Item_Temp.
                        if (spObject.FirstChild.Attributes["DocId"] != null)
                            m_currentItemId = spObject.FirstChild.Attributes["DocId"].Value;
                    }

                    // Stage-failure items are written as they stand, without their other versions.
                    if (isStageFailureFile)
                    {
                        File.AppendAllText(itemManifestPath, spObject.OuterXml);
                        return true;
                    }
                    // Nothing is written here; the item is rebuilt from its version manifests once
                    // the whole file has been read.
                    isItem = true;
                   
                }

                return true;
            }

            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "exception - {0}", e.ToString());

                m_lasterror = "Exception - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while merging object " + e.Message);

                return false;
            }

        }
   
        /// <summary>
        /// Folds one version manifest into the current item file and marks the manifest processed.
        /// A call made while the file does not yet exist seeds it with whole objects. Each later
        /// call adds, through ExtractSPVersion and UpdateSPVersionObject, the top version entry of
        /// each object type. In-place imports also collect the attachment Urls of list-item
        /// versions.
        /// </summary>
        private bool PopulateSPVersionsObject(string url, string itemVersionManifestFile, string path, bool bIsMergedItemFound)
        {
     
            //read From Current item manifest first 
            //compare versions from it to the SPObject form the manifest to be processed 
            //if current item manifest has versions entry then append the different version otherweise skip it 
            string currentItemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);
            bool bIsPreviousItemManifestPresent = false;

            string itemObject = "";
            string fileObject = "";

            // Checked once per call, so every object in the seeding manifest goes to
            // OpenCurrentItemManifest, even after the first object has created the file.
            if (File.Exists(currentItemManifestPath))
                bIsPreviousItemManifestPresent = true;

            XmlDocument spVersionXmlDoc = new XmlDocument();
            
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;

            using (XmlReader spVersionReader = XmlReader.Create(itemVersionManifestFile, settings))
            {
                spVersionReader.MoveToContent();
                while (!spVersionReader.EOF)
                {
                    if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                    {
                        if (spVersionReader.HasAttributes)
                        {
                            XmlNode versionObject = spVersionXmlDoc.ReadNode(spVersionReader);
                            // An object element without ObjectType throws here, and
                            // PopulateRequiredFilesForItem catches it and reports a failure.
                            CVSPObjectType objectType = ParseSPObjectTypeString(versionObject.Attributes["ObjectType"].Value);

                            if (!bIsPreviousItemManifestPresent)
                            {
                                // Out-of-place list items are mapped while the current item file
                                // does not yet exist, which is normally while reading the newest
                                // manifest.
                                if (m_isOutOfPlace && objectType == CVSPObjectType.SPListItem)
                                {
                                    PopulateRequredFilesForOOPImport(versionObject, path);
                                }
                                if (!OpenCurrentItemManifest(bIsMergedItemFound, currentItemManifestPath, versionObject)) return false;                                
                               
                            }
                            else
                            {
                                string spObject = "";
                                if (!ExtractSPVersion(versionObject, bIsMergedItemFound, objectType, ref spObject)) return false;
                                // When a manifest holds more than one object of a type, the last
                                // one's entry wins.
                                if (!String.IsNullOrEmpty(spObject))
                                {
                                    if ( objectType == CVSPObjectType.SPFile) fileObject = spObject;
                                    else if (objectType == CVSPObjectType.SPListItem) itemObject = spObject;
                                }
                            }

                            if (versionObject.Attributes["ObjectType"] != null)
                            {
                                // Attachment Urls are taken from every version manifest, newest
                                // first, and each Url is added once.
                                if (objectType == CVSPObjectType.SPListItem && !m_isOutOfPlace)
                                {
                                    foreach (XmlNode objectDataNode in versionObject.ChildNodes)
                                    {
                                        if (objectDataNode is XmlWhitespace) continue;

                                        foreach (XmlNode propertiesNode in objectDataNode.ChildNodes)
                                        {
                                            if (propertiesNode.Name == "Attachments")
                                            {
                                                foreach (XmlNode attachmentNode in propertiesNode.ChildNodes)
                                                {
                                                    if (attachmentNode is XmlWhitespace) continue;
                                                    if (attachmentNode.Name == "Attachment")
                                                    {
                                                        if (attachmentNode.Attributes["Url"] != null)
                                                        {
                                                            string strUrl = attachmentNode.Attributes["Url"].Value;
                                                            if (!m_attachmentFiles.Contains(strUrl)) m_attachmentFiles.Add(strUrl);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                        spVersionReader.Read();
                }

                spVersionReader.Close();
            }
   
            // The collected entries are applied only when the current item file existed before
            // this call, that is, for every manifest after the seeding one.
            if (bIsPreviousItemManifestPresent) UpdateSPVersionObject(path, itemObject, fileObject);
            // Recording the file makes MergeManifestFile return early when the outer loop reaches
            // it.
            m_spVersionManifestFiles.Add(itemVersionManifestFile);

            return true;
        }

        /// <summary>
        /// Appends one object from a version manifest to the current item file. For a merge item it
        /// is appended only when its version is not already on the destination. The check uses the
        /// first entry under Versions or, if there is no Versions node, the Version attribute of
        /// the last data node. For example, with destination versions 1.0 and 2.0, an object whose
        /// top entry is 2.0 is not appended.
        /// </summary>
        private bool OpenCurrentItemManifest(bool bIsMergedItemFound, string currentItemManifestPath, XmlNode spObject)
        {
            try
            {
                if (bIsMergedItemFound)
                {
                    //validate to check whether the version is present in current item manifest 
                    bool bIsVersionNodeFound = false;
                    string latestVersion = "";
                    foreach (XmlNode objectDataNode in spObject.ChildNodes)
                    {
                        if (objectDataNode is XmlWhitespace) continue;

                        foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                        {
                            if (objectNode.Name == "Versions")
                            {
                                bIsVersionNodeFound = true;
                                XmlNode vesionNode = objectNode.FirstChild;
                                if (vesionNode.Attributes["Version"] != null)
                                {
                                    string strVersion = vesionNode.Attributes["Version"].Value;
                                    if (!m_spListOfVersionsForItem.Contains(strVersion))
                                        File.AppendAllText(currentItemManifestPath, spObject.OuterXml);
                                }
                            }
                        }

                        if (objectDataNode.Attributes["Version"] != null)
                            latestVersion = objectDataNode.Attributes["Version"].Value;
                    }

                    // Without a Versions node the data node's own Version decides, and the last
                    // data node read takes precedence.
                    if (!bIsVersionNodeFound)
                    {
                        if (!m_spListOfVersionsForItem.Contains(latestVersion))
                            File.AppendAllText(currentItemManifestPath, spObject.OuterXml);
                    }

                }
                else File.AppendAllText(currentItemManifestPath, spObject.OuterXml);

                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "exception - {0}", e.ToString());

                m_lasterror = "Exception - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while open currentManifest " + e.Message);

                return false;
            }
        }

        /// <summary>
        /// Returns through versionObject the XML of the object's newest version entry: the first
        /// child of its Versions node or, when there is no Versions node, the object's first child.
        /// For a merge item whose entry version the destination already has, versionObject stays
        /// empty. Files and list items take the same path.
        /// </summary>
        private bool ExtractSPVersion(XmlNode spObject,bool bIsMergedItemFound,CVSPObjectType objectType,ref string versionObject) 
        {
            try
            {
                bool bIsMergeNode = false;
                bool bIsVersionNodeFound = false;
                foreach (XmlNode objectDataNode in spObject.ChildNodes)
                {
                    if (objectDataNode is XmlWhitespace) continue;

                    foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                    {
                        if (objectNode.Name == "Versions")
                        {
                            bIsVersionNodeFound = true;
                            if (bIsMergedItemFound)
                            {
                                XmlNode vesionNode = objectNode.FirstChild;
                                if (vesionNode.Attributes["Version"] != null)
                                {
                                    string streVersion = vesionNode.Attributes["Version"].Value;
                                    if (m_spListOfVersionsForItem.Contains(streVersion)) bIsMergeNode = true;
                                }
                            }
                            // bIsMergeNode is never reset inside the loop, so once a destination
                            // version has been matched, no later data node yields an entry either.
                            if (!bIsMergeNode)
                            {
                                if (objectType == CVSPObjectType.SPFile) versionObject = objectNode.FirstChild.OuterXml;
                                else versionObject = objectNode.FirstChild.OuterXml;
                            }
                            // Only the first Versions node of a data node is used, and only its
                            // first child.
                            break;
                        }
                    }
                    if (!bIsVersionNodeFound)
                    {
                        if (!bIsMergeNode)
                        {
                            if (objectType == CVSPObjectType.SPFile) versionObject = spObject.FirstChild.OuterXml;
                            else versionObject = spObject.FirstChild.OuterXml;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "exception - {0}", e.ToString());
                m_lasterror = "Exception - " + e.Message;
                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception while extracting version " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Re-reads the current item file, prepends itemXml to every Versions node of non-file
        /// objects and fileXml to every Versions node of file objects, then writes the objects back
        /// in their original order. An empty string adds nothing. Errors are logged and stored, but
        /// the caller is not told and carries on.
        /// </summary>
        private void UpdateSPVersionObject(string path, string itemXml, string fileXml)
        {
            string methodName = "UpdateSPVersionObject";
            XmlDocument spVersionXmlDoc = new XmlDocument();
            try
            {
                //Read the contents of current manifest - which should have atleast a single item 
                string currentItemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);                

                // The file is deleted once read, and is rebuilt below object by object from the
                // temp copy.
                string contents = File.ReadAllText(currentItemManifestPath);
                File.Delete(currentItemManifestPath);

                //Construct a xml object 
                string spVersionTempFile = CVSPUtils.AppendPath(path, CV_ITEM_VERSION_TEMP);
                if (File.Exists(spVersionTempFile)) File.Delete(spVersionTempFile);

                // The fragments have no single root, so they are wrapped to form a parseable
                // document.
                string tempstr = "<SPObjects>" + contents + "</SPObjects>";
                File.AppendAllText(spVersionTempFile, tempstr);

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CheckCharacters = false;

                using (XmlReader spVersionReader = XmlReader.Create(spVersionTempFile, settings))
                {
                    spVersionReader.MoveToContent();

                    while (!spVersionReader.EOF)
                    {
                        if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                        {
                            if (spVersionReader.HasAttributes)
                            {
                                XmlNode versionObject = spVersionXmlDoc.ReadNode(spVersionReader);
                                CVSPObjectType objectType = default(CVSPObjectType);
                                objectType = ParseSPObjectTypeString(versionObject.Attributes["ObjectType"].Value);

                                foreach (XmlNode objectDataNode in versionObject.ChildNodes)
                                {
                                    if (objectDataNode is XmlWhitespace) continue;

                                    foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                                    {
                                        //Pickup version object of List 
                                        if (objectNode.Name == "Versions")
                                        {
                                            // A fresh reader per Versions node gives each node its
                                            // own parsed copy of the entry.
                                            XmlTextReader xTRObject = null;
                                            
                                            if (objectType == CVSPObjectType.SPFile)
                                            {
                                                if (!String.IsNullOrEmpty(fileXml))
                                                    xTRObject = new XmlTextReader(new StringReader(fileXml));
                                            }
                                            else
                                            {
                                                if (!String.IsNullOrEmpty(itemXml))
                                                    xTRObject = new XmlTextReader(new StringReader(itemXml));
                                            }

                                            if (xTRObject != null)
                                            {
                                                XmlNode spVersionObjectNode = spVersionXmlDoc.ReadNode(xTRObject);
                                                // Manifests arrive newest first and each older entry
                                                // is prepended, so the prepended entries run from
                                                // oldest to newest. After manifests 3.0, 2.0 and
                                                // 1.0, the Versions node starts with 1.0, then 2.0,
                                                // followed by what 3.0 seeded.
                                                objectNode.PrependChild(spVersionObjectNode);
                                            }
                                        }
                                    }
                                }

                                // Objects without a Versions node are written back unchanged.
                                File.AppendAllText(currentItemManifestPath, versionObject.OuterXml);
                            }
                        }
                        else
                            spVersionReader.Read();

                    }

                    spVersionReader.Close();

                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodName, "Failed to updateVersionInfo {0} ", e.ToString());

                m_lasterror = "Failed to updateVersionInfo - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Failed to updateVersionInfo - " + e.Message);
            }
        }


        /// <summary>
        /// Loads a whole file into a DOM; when the file is missing or malformed, it stores the
        /// error and returns null.
        /// </summary>
        XmlDocument LoadXmlDocument(string fileName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                CVSPLogger.debug("Reading {0} ", fileName);
                xmlDoc.Load(fileName);
                return xmlDoc;
            }
            catch(Exception e)
            {
                MethodBase mb = MethodInfo.GetCurrentMethod();
                string methodname = mb.Name;
                CVSPLogger.Error(methodname, "exception - {0}", e.ToString());

                m_lasterror = "Failed to LoadXML - " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Failed to LoadXML - " + e.Message);

                return null;
            }
        }

        /// <summary>
        /// Looks only at the document's top-level nodes and matches the name exactly; when nothing
        /// matches, it stores the error and returns null.
        /// </summary>
        XmlNode FindSPObjectsNode(XmlDocument xmlDoc, string fileName)
        {
            foreach (XmlNode spObjectsNode in xmlDoc.ChildNodes)
            {
                if (spObjectsNode.Name == "SPObjects")
                {
                    
                    return spObjectsNode;
                }
            }

            CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Could not find SPObjects node in {0}", fileName);
            m_lasterror = "Could not find SPObjects node in " + fileName;

            m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
            m_lastexporterror.AddArguments("Could not find SPObjects node in " + fileName);

            return null;
        }


        /// <summary>
        /// Only export settings are generated; a false result stops MergeImport.
        /// </summary>
        private bool PopulateRequiredFilesForImport(string path)
        {
            if (!PopulateRequiredExportSettings(path)) return false;
            return true;
        }

        /// <summary>
        /// Serializes fixed export settings to ExportSettings.xml: the package path as location, an
        /// empty base name, all security, all versions, a full export and dependencies included. An
        /// existing file would be overwritten, though MergeImport calls this only when the file is
        /// missing.
        /// </summary>
        private bool PopulateRequiredExportSettings(string path)
        {          
            string methodname = "PopulateRequiredExportSettings";

            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ExportSettings.SPExportSettings));
                ExportSettings.SPExportSettings exportSettings = new ExportSettings.SPExportSettings();
                exportSettings.SiteUrl = "http://test/sites/cv";
                exportSettings.FileLocation = path;
                exportSettings.BaseFileName = "";
                exportSettings.IncludeSecurity = ExportSettings.SPIncludeSecurity.All;
                exportSettings.IncludeVersions = ExportSettings.SPIncludeVersions.All;
                exportSettings.ExportMethod = ExportSettings.SPExportMethodType.ExportAll;
                exportSettings.ExcludeDependencies = false;

                string exportsettingsFile = CVSPUtils.AppendPath(path, EXPORTSETTINGS_XML_FILE_NAME);
                using (StreamWriter sw = new StreamWriter(exportsettingsFile))
                {
                    xmlSerializer.Serialize(sw, exportSettings);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate settings for import - {0}", e.ToString());

                m_lasterror = "Exception to populate settings for import " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate settings for import " + e.Message);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads dRetainRootWeb from the agent registry, defaulting to 1 or 0 from the argument;
        /// any value above zero means the source IsRootWeb flag is kept. A non-numeric value makes
        /// int.Parse throw, which the caller turns into a false result.
        /// </summary>
        private bool IsRetainRootWeb(bool isRetainRootWeb)
        {
            string defRetainRootWeb = isRetainRootWeb ? "1" : "0";
            string spIDStr = CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent",
                                                               "dRetainRootWeb",defRetainRootWeb);
            int id = int.Parse(spIDStr);

            return (id > 0) ? true : false;
        }

        /// <summary>
        /// Routes one container object. Folders go to the folder dictionary or the default folders
        /// file, lists and libraries go to the lists file after their views and forms are recorded,
        /// sites and webs go to the root objects file, and anything else goes to the others file.
        /// Out-of-place imports also get root-map entries. Returns false on an exception or a
        /// failed list step.
        /// </summary>
        private bool PopulateRequiredFilesForFolder(string path, XmlNode spObjectXmlNode, CVSPObjectType spObjectType)
        {
            string methodname = "PopulateRequiredFilesForFolder";

            try
            {
                switch (spObjectType)
                {
                    case CVSPObjectType.SPFolder:
                        // Folders with a ListItemIntId are held in memory and written in Url
                        // order; folders without one are written to the default folders file in
                        // arrival order.
                        if (spObjectXmlNode.FirstChild.Attributes["ListItemIntId"] != null)
                        {
                            UpdateFolderObjects(spObjectXmlNode, path, m_destWebRelativeUrl, m_destdestSubPath);
                        }
                        else
                        {
                            // A plain substring test on the Url; only _t or _w folders whose
                            // ContainingDocumentLibrary is a recorded library or folder id are
                            // skipped.
                            if ((spObjectXmlNode.Attributes["Url"].Value.Contains("_t") || spObjectXmlNode.Attributes["Url"].Value.Contains("_w")))
                            {
                                 if (spObjectXmlNode.FirstChild != null)
                                 {
                                    if (spObjectXmlNode.FirstChild.Attributes["ContainingDocumentLibrary"] != null)
                                    {
                                        string url = spObjectXmlNode.Attributes["Url"].Value;
                                        string Id = spObjectXmlNode.Attributes["Id"].Value;
                                        string strSubFolder = spObjectXmlNode.FirstChild.Attributes["ContainingDocumentLibrary"].Value;
                                        // Recording the skipped folder's own Id lets
                                        // MergeManifestFile skip objects whose ParentId is this
                                        // folder, and lets deeper folders naming it be skipped
                                        // here.
                                        if (m_ParentFolderId.Contains(strSubFolder) )
                                        {
                                            CVSPLogger.Error(methodname, "Skip Object {0}", url);
                                            m_ParentFolderId.Add(Id);                                              
                                            m_spMergedObjects.Remove(url);
                                            // break leaves the switch, so the folder is not
                                            // written and the call still returns true.
                                            break;
                                        }
                                    }
                                 }
                            }
                            string defaultFoldersManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_DEFAULTFOLDER_FILE_NAME);
                            File.AppendAllText(defaultFoldersManifestFile, spObjectXmlNode.OuterXml);
                        }

                        break;

                    case CVSPObjectType.SPList:
                    case CVSPObjectType.SPDocumentLibrary:
                        if (!PopulateRequiredFilesForList(spObjectXmlNode, path, m_destWebRelativeUrl, m_destdestSubPath)) return false;

                        if (spObjectType == CVSPObjectType.SPDocumentLibrary)
                        {
                            if (spObjectXmlNode.FirstChild != null)
                            {
                                if (spObjectXmlNode.FirstChild.Attributes["TemplateFeatureId"] != null)
                                {
                                    string strFeatureId = spObjectXmlNode.FirstChild.Attributes["TemplateFeatureId"].Value;
                                    // Libraries with this exact TemplateFeatureId, compared
                                    // case-sensitively as text, are recorded so that _t and _w
                                    // folders inside them, and the objects under those, are
                                    // skipped.
                                    if (strFeatureId.Equals("00bfea71-52d4-45b3-b544-b1c71b620109"))
                                    {
                                        string Id = spObjectXmlNode.Attributes["Id"].Value;
                                        m_ParentFolderId.Add(spObjectXmlNode.Attributes["Id"].Value);
                                    }
                                }
                            }
                        }
                        string defaultListsManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_LIST_FILE_NAME);
                        File.AppendAllText(defaultListsManifestFile, spObjectXmlNode.OuterXml);
                        break;

                    case CVSPObjectType.SPSite:
                    case CVSPObjectType.SPWeb:
                        // Site and web objects are rewritten only for out-of-place imports; in
                        // place they are copied as they are.
                        if (m_isOutOfPlace)
                        {
                            if (spObjectType == CVSPObjectType.SPWeb)
                            {
                                if (spObjectXmlNode.ChildNodes.Count > 0)
                                {
                                    foreach (XmlNode propertiesNode in spObjectXmlNode.ChildNodes)
                                    {
                                        if (propertiesNode.Name != "Web") continue;
                                        // Retaining is the default, and only a registry value of 0
                                        // lets IsRootWeb be rewritten to match the destination.
                                        // For example, a source root web imported under a subsite
                                        // is then written with IsRootWeb false, in lower case.
                                        bool isRetainRootweb = IsRetainRootWeb(true);
                                        if (!isRetainRootweb)
                                        {
                                            if (propertiesNode.Attributes["IsRootWeb"] != null)
                                            {
                                                bool bIsCurrentWeb = Convert.ToBoolean(propertiesNode.Attributes["IsRootWeb"].Value);
                                                if (bIsCurrentWeb != m_isDestRootWeb)
                                                    propertiesNode.Attributes["IsRootWeb"].Value = m_isDestRootWeb.ToString().ToLower();
                                            }
                                        }
                                    }
                                }
                                // Only webs get a root-map entry here; sites are written without
                                // one.
                                if (!PopulateRequredFilesForOOPImport(spObjectXmlNode, path)) return false;
                            }
                        }

                        string defaultRootsManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_ROOTOBJECTS_FILE_NAME);
                        File.AppendAllText(defaultRootsManifestFile, spObjectXmlNode.OuterXml);
                        break;

                    default:
                        // Reached by any container type not matched above.
                        string defaultManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_OTHER_FILE_NAME);
                        File.AppendAllText(defaultManifestFile, spObjectXmlNode.OuterXml);
                        break;
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required folder files for import - {0}", e.ToString());

                m_lasterror = "Exception to populate required folder files for import " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate required folder files for import " + e.Message);

                return false;
            }

            return true;

        }

        /// <summary>
        /// Records the list's views and forms, then adds its out-of-place root-map entry; if either
        /// step fails, the method returns false.
        /// </summary>
        private bool PopulateRequiredFilesForList(XmlNode xmlNode, string path, string destWebRelativeUrl, string destSubPath)
        {
            string methodname = "PopulateRequiredFilesForList";
            try
            {   
                if (!PopulateViewFormsForList(xmlNode, path)) return false;
                if (m_isOutOfPlace)
                {
                    if (!PopulateRequredFilesForOOPImport(xmlNode, path)) return false;
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required list files for import - {0}", e.ToString());

                m_lasterror = "Exception to populate required list files for import  " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate required list files for import  " + e.Message);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Folds all version manifests of the item that owns manifestFile into the current item
        /// file. When the item is on the merge list, that file is merged with the destination copy,
        /// and the result is appended to the items file. An ignored item has its manifests marked
        /// processed and writes nothing.
        /// </summary>
        private bool PopulateRequiredFilesForItem(string url, string manifestFile, string path, CVSPObjectType objectType)
        {
            string methodname = "PopulateRequiredFilesForListItem";
            try
            {
                m_itemAttachments.Clear();

                // For example, ...\Item\2.0\Manifest.xml gives ...\Item\2.0 and then ...\Item, the
                // folder that holds all version folders of the item.
                string strRootFolder = manifestFile.Substring(0, manifestFile.IndexOf(MANIFEST_XML_FILE_NAME) - 1);
                strRootFolder = strRootFolder.Substring(0, strRootFolder.LastIndexOf(Path.DirectorySeparatorChar));

                // Yields one manifest per version folder, e.g. Item\1.0 and Item\2.0; with a
                // single file no sorting is needed.
                string[] mergedManifestFiles  = Directory.GetFiles(strRootFolder, MANIFEST_XML_FILE_NAME, SearchOption.AllDirectories);
                if (mergedManifestFiles.Length > 1)
                {
                    // Sorted ascending by version and then reversed, so index 0 is the newest; for
                    // example, 1.0, 2.0, 1.5 becomes 2.0, 1.5, 1.0.
                    SortItemVersionManifests(ref mergedManifestFiles);
                    Array.Reverse(mergedManifestFiles);
                }

                bool bIsMergeItemFound = false;
                bool bIsUseImportParent = false;
                bool bIgnoreItem = false;
                
                if (m_spMergeItems.Count > 0)
                {
                    // The newest manifest's folder supplies the import version that is compared
                    // with the destination.
                    string strItemPath = mergedManifestFiles[0];
                    if (!ValidateItemforMergeOption(url, path, strItemPath, ref bIsMergeItemFound,ref bIsUseImportParent,ref bIgnoreItem)) return false;
                }

                for (int i = 0; i < mergedManifestFiles.Length; i++)
                {
                    // Marking them processed keeps the outer loop from treating these manifests as
                    // new items.
                    if (bIgnoreItem)
                    {
                        m_spVersionManifestFiles.Add(mergedManifestFiles[i]);
                    }
                    else
                    {
                        CVSPLogger.Debug(methodname, "Ver ManifestFile - {0}", mergedManifestFiles[i]);
                        if (!PopulateSPVersionsObject(url, mergedManifestFiles[i], path, bIsMergeItemFound)) return false;
                    }
                }

                //Done with the merging of objects 
                if (bIgnoreItem) return true;
          
                string currentItemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);

                // A missing current item file means every version was filtered out, for example
                // because all were already on the destination, so nothing is appended.
                if (!File.Exists(currentItemManifestPath))
                {
                    CVSPLogger.Debug(methodname, "Skipping Item {0} ", url);
                    return true;
                }

                if (bIsMergeItemFound)
                {
                    // A failed merge is only logged; the current item file as it stands is still
                    // appended below.
                    if (!MergeItem(path, bIsUseImportParent))
                    {
                        CVSPLogger.Error(methodname, "Merge failed for url {0}", url);
                    }
                }

                // The finished item moves into the items file, and the scratch file is removed for
                // the next item.
                if (File.Exists(currentItemManifestPath))
                {
                    string filedata = File.ReadAllText(currentItemManifestPath);
                    string itemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_ITEM_FILE_NAME);
                    File.AppendAllText(itemManifestPath, filedata);
                    File.Delete(currentItemManifestPath);
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required listitem files for import - {0}", e.ToString());

                m_lasterror = "Exception to populate required listitem files for import " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate required listitem files for import " + e.Message);               
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether the item at url is ignored or merged with its destination copy under
        /// CV_Item_Temp. For a merge it loads the destination's versions and compares the
        /// destination's top version with the import's newest, setting bIsUseImportParent when the
        /// import is newer. It also reconciles attachments for list items. Returns false only on an
        /// exception.
        /// </summary>
        private bool ValidateItemforMergeOption(string url, string path, string latestImportVersionManifest, ref bool bIsMergeItemFound,ref bool bIsUseImportParent, ref bool bIgnoreItem)
        {
            string methodname = "ValidateItemforMergeOption";
            try
            {

                //Compare the item id with the given id 
                //Get the current version from the import 
                //Get the current version from the target 
                //If they differ, decide which one is taken as the parent 
                if (m_spMergeItems.Count > 1)
                {
                    // With several entries, an id mismatch sets bIgnoreItem without returning, so
                    // the steps below still run for that item.
                    if (m_spMergeItems.Keys.Contains(url))
                    {
                        if (String.Compare(m_spMergeItems[url], m_currentItemId, true) == 0) bIsMergeItemFound = true;
                        else
                        {
                            CVSPLogger.Error(methodname, "Failing Merge for item as destination has a similar item - {0}", url);
                            bIgnoreItem = true;
                        }
                    }
                    else
                    {
                        bIgnoreItem = true;
                        return true;
                    }
                }
                else if (m_spMergeItems.Count == 1)
                {
                    // With exactly one entry, a url that is not the key is ignored.
                    if (!m_spMergeItems.ContainsKey(url))
                    {
                        bIgnoreItem = true;
                        return true;
                    }
                    if (String.Compare(m_spMergeItems[url], m_currentItemId, true) == 0) bIsMergeItemFound = true;
                    else
                    {
                        CVSPLogger.Error(methodname, "Failing Merge for item as destination has a similar item - {0}", url);
                        bIgnoreItem = true;
                        return true;
                    }
                }
                else return true;

                //Get the latest Version # 
                String destVersion = "0";
                // Set for every Url found on the merge list, whatever the id comparison gave.
                bIsMergeItemFound = true;
                m_spListOfVersionsForItem.Clear();

                bool isList = true;

                // The destination copy is expected at path\CV_Item_Temp\item id\Manifest.xml, with
                // the backslash separators written into the string.
                string file = path + String.Format("\\{0}\\{1}", CV_ITEM_TEMP, m_currentItemId);
                string manifestXMLPath = CVSPUtils.AppendPath(file, MANIFEST_XML_FILE_NAME);
                // Besides reading versions, this moves the destination's data files into path,
                // renames them in its manifest and stages its attachments; destVersion stays 0
                // when the file is missing.
                GetListOfVersions(path, manifestXMLPath, ref destVersion,ref isList);
                
                string srcfile = latestImportVersionManifest;
                // The import version is the name of the folder holding the newest manifest; for
                // example, ...\Item\3.0\Manifest.xml gives 3.0.
                srcfile = srcfile.Substring(0, srcfile.IndexOf(MANIFEST_XML_FILE_NAME) - 1);
                string[] srcVersionFile = srcfile.Split(Path.DirectorySeparatorChar);
                string srcVersion = srcVersionFile[srcVersionFile.Length - 1];


                // Both strings must parse as invariant-culture decimals; otherwise the exception
                // fails the item.
                decimal importVersNum = Convert.ToDecimal(srcVersion, CultureInfo.InvariantCulture);
                decimal destVersNum = Convert.ToDecimal(destVersion, CultureInfo.InvariantCulture);

                // For example, import 3.0 and destination 2.5 give 3.0 from CompareVersions, which
                // equals srcVersion, so the import copy becomes the parent. Equal versions, or a
                // newer destination, keep the destination as parent.
                if (!Decimal.Equals(importVersNum, destVersNum))
                {
                    decimal returned = CompareVersions(importVersNum, destVersNum);
                    if (returned.ToString(CultureInfo.InvariantCulture).Equals(srcVersion))
                    {
                        bIsUseImportParent = true;
                    }
                }

                // Only list items reconcile attachments; a file object in the destination copy
                // sets isList to false.
                if (isList) MergeAttachmentsNode(latestImportVersionManifest, path);
             
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required listitem files for import - {0}", e.ToString());

                m_lasterror = "Exception to populate required listitem files for import " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to validate item for merge " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds one entry to RootObjectMap.xml for an out-of-place import, giving the object's Id,
        /// ParentId, deployment type and destination Url. A container already covered by a mapped
        /// parent returns true without an entry. So does an item that is neither a folder nor
        /// placed under a destination sub path.
        /// </summary>
        private bool PopulateRequredFilesForOOPImport(XmlNode xmlNode, string path)
        {
            string methodname = "PopulateRequredFilesForOOPImport";
            try
            {
                CVSPObjectType objectType = default(CVSPObjectType);
                RootObjectMap.SPRootObject rootObject = new RootObjectMap.SPRootObject();
                bool bIsFolder = false;

                if (xmlNode.Attributes["Id"] != null)  rootObject.Id = xmlNode.Attributes["Id"].Value;
                
                Guid emptyGuid = new Guid();
                // Objects without a ParentId attribute get the empty Guid's text.
                rootObject.ParentId = emptyGuid.ToString();

                if (xmlNode.Attributes["ParentId"] != null) rootObject.ParentId = xmlNode.Attributes["ParentId"].Value;

                if (xmlNode.Attributes["ObjectType"] != null)
                {
                    objectType = ParseSPObjectTypeString(xmlNode.Attributes["ObjectType"].Value);
                    rootObject.TypeSpecified = true;
                    // SPSite and any unlisted type leave Type at its default, while TypeSpecified
                    // is still set.
                    switch (objectType)
                    {
                        case CVSPObjectType.SPListItem:
                            rootObject.Type = RootObjectMap.SPDeploymentObjectType.File;
                            // A list item whose DocType is Folder is treated like a folder below.
                            if (xmlNode.FirstChild.Attributes["DocType"] != null) { if (xmlNode.FirstChild.Attributes["DocType"].Value == "Folder") bIsFolder = true; }
                            break;
                        case CVSPObjectType.SPFolder:
                            rootObject.Type = RootObjectMap.SPDeploymentObjectType.Folder;
                            bIsFolder = true;
                            break;
                        case CVSPObjectType.SPList:
                        case CVSPObjectType.SPDocumentLibrary:
                            rootObject.Type = RootObjectMap.SPDeploymentObjectType.List;
                            break;
                        case CVSPObjectType.SPWeb:
                            rootObject.Type = RootObjectMap.SPDeploymentObjectType.Web;
                            break;
                        default:
                            break;
                    }
                }


                if (IsSPObjectTypeParent(objectType))
                {
                    // Sites and webs are mapped at their own Url and recorded, so containers
                    // beneath them return early.
                    if (objectType == CVSPObjectType.SPWeb || objectType == CVSPObjectType.SPSite)
                    {
                        if (xmlNode.Attributes["Url"] != null)
                        {
                            rootObject.Url = xmlNode.Attributes["Url"].Value;
                            m_rootMapObjects.Add(xmlNode.Attributes["Url"].Value);
                        }
                    }
                    else
                    {
                        // Recorded before the parent check, so this container's own children are
                        // suppressed later even when the container itself is suppressed.
                        m_rootMapObjects.Add(xmlNode.Attributes["Url"].Value);
                        int index = xmlNode.Attributes["Url"].Value.LastIndexOf(@"/");
                        if (index > 0)
                        {
                            string parent = xmlNode.Attributes["Url"].Value.Substring(0, index);

                            // For example, with /sites/a/Docs already mapped, /sites/a/Docs/Sub
                            // returns here without an entry.
                            if (m_rootMapObjects.Contains(parent)) return true;
                            if (xmlNode.Attributes["ParentWebUrl"] != null)
                            {
                                parent = xmlNode.Attributes["ParentWebUrl"].Value;
                                if (m_rootMapObjects.Contains(parent)) return true;
                            }
                        }
                        // With a destination sub path, the object is placed at destination web/sub
                        // path/Name.
                        if (m_destdestSubPath.Length > 0)
                        {
                            if (xmlNode.FirstChild.Attributes["Name"] != null)
                            {
                                string name = xmlNode.FirstChild.Attributes["Name"].Value;
                                rootObject.Url = m_destWebRelativeUrl +"/"+ m_destdestSubPath + "/" + name;
                            }
                        }
                        else
                        {                           
                            string parentWebUrl = "";
                            string strUrl = "";
                            string newWebPath = "";
                            if(xmlNode.Attributes["Url"] != null)
                            {
                                parentWebUrl = xmlNode.Attributes["ParentWebUrl"].Value;
                                strUrl = xmlNode.Attributes["Url"].Value;
                                // The part of the Url below the parent web moves under the
                                // destination web. For example, Url /sites/a/Docs, ParentWebUrl
                                // /sites/a and destination /sites/b give /sites/b//Docs, which is
                                // collapsed to /sites/b/Docs below.
                                newWebPath = strUrl.Substring(parentWebUrl.Length);                     
                            }
                            rootObject.Url = m_destWebRelativeUrl + "/" + newWebPath;  
                        }
                    }
                }
                else
                {
                    // An item is mapped only if its property element has a Name.
                    if (xmlNode.FirstChild.Attributes["Name"] != null)
                    {
                        int index = xmlNode.Attributes["Url"].Value.LastIndexOf(@"/");
                        if (index > 0)
                        {
                            string tempstr = xmlNode.Attributes["Url"].Value.Substring(0, index);
                            if (m_rootMapObjects.Contains(tempstr)) return true;
                        }
                       
                        // Without a sub path, only folders and list-item folders are mapped, by
                        // their own Url or FileUrl under the destination web; other items return
                        // without an entry.
                        if (bIsFolder && m_destdestSubPath.Length == 0)
                        {
                            if (objectType == CVSPObjectType.SPFolder)
                            {
                                if(xmlNode.FirstChild.Attributes["Url"] != null)
                                {
                                    rootObject.Url = m_destWebRelativeUrl + "/" + xmlNode.FirstChild.Attributes["Url"].Value;
                                }

                            }
                            else
                            {
                                if (xmlNode.FirstChild.Attributes["FileUrl"] != null)
                                {
                                    rootObject.Url = m_destWebRelativeUrl + "/" + xmlNode.FirstChild.Attributes["FileUrl"].Value;                                   
                                }
                            }
                        }
                        else if (m_destdestSubPath.Length != 0)
                        {
                            string name = xmlNode.FirstChild.Attributes["Name"].Value;
                            rootObject.Url = m_destWebRelativeUrl +"/"+ m_destdestSubPath + "/" + name;
                        }
                        else
                            return true;
                    }
                }
                   
                // Collapses every run of two or more slashes into one.
                Regex rgx = new Regex("[/]{2,}");
                rootObject.Url = rgx.Replace(rootObject.Url, "/");

                if (m_destWebRelativeUrl.Length > 0)
                {
                    rootObject.WebUrl = rgx.Replace(m_destWebRelativeUrl, "/");
                    // Trailing slashes are trimmed unless the web is the root "/" itself.
                    if (!rootObject.WebUrl.Equals("/")) rootObject.WebUrl = rootObject.WebUrl.TrimEnd(new Char[] { '/' });
                }

                rootObject.IsDependencySpecified = true;
                // The attribute's presence is enough; its value is not read.
                if (xmlNode.Attributes["IsDependency"] != null)
                {
                    rootObject.IsDependency = true;
                }  

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(RootObjectMap.SPRootObjects));
                RootObjectMap.SPRootObjects rootObjects = null;
                string filename = CVSPUtils.AppendPath(path, ROOTOBJECTMAP_XML_FILE_NAME);

                // The whole map is read, extended and rewritten on every call.
                if (File.Exists(filename))
                {   
                    List<RootObjectMap.SPRootObject> rootFolder;
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;
                    using (XmlReader spReader = XmlReader.Create(filename, settings))
                    {
                        rootObjects = (RootObjectMap.SPRootObjects)xmlSerializer.Deserialize(spReader);                            
                        rootFolder = rootObjects.RootObject.ToList();
                        spReader.Close();
                    }

                    // Folders are always added, so a repeated folder gives repeated entries; other
                    // objects are added only if no entry has the same Url.
                    if (bIsFolder)
                    {
                        rootFolder.Add(rootObject);
                        rootObjects.RootObject = rootFolder.ToArray<RootObjectMap.SPRootObject>();
                    }
                    else
                    {
                        string strUrl = rootObject.Url;
                        RootObjectMap.SPRootObject itemFound = rootFolder.Find(delegate(RootObjectMap.SPRootObject rootChildNode)
                        {
                            return rootChildNode.Url == strUrl;

                        });

                        if (itemFound == null)
                        {
                            rootFolder.Add(rootObject);
                            rootObjects.RootObject = rootFolder.ToArray<RootObjectMap.SPRootObject>();
                        }
                      
                       
                    }
                    
                }
                else
                {
                    // First entry of a new map.
                    rootObjects = new RootObjectMap.SPRootObjects();
                    rootObjects.RootObject = new RootObjectMap.SPRootObject[1];
                    rootObjects.RootObject[0] = rootObject;
                }

                using (StreamWriter sw = new StreamWriter(filename))
                {
                    xmlSerializer.Serialize(sw, rootObjects);
                    sw.Close();
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required files for out of place import - {0}", e.ToString());

                m_lasterror = "Exception to populate required files for out of place import" + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate required files for out of place import" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one entry to ViewFormsList.xml for each child of the list's Views or Forms property
        /// nodes; the file is read, extended and rewritten on each call. Each entry takes the
        /// child's Name attribute as its Id, and a child without one makes the method return false.
        /// </summary>
        private bool PopulateViewFormsForList(XmlNode xmlNode,string path)
        {
            string methodname = "PopulateViewFormsForList";
            try
            {
                List<ViewFormsList.SPViewForm> spViewForms = new List<ViewFormsList.SPViewForm>();

                foreach (XmlNode dataNode in xmlNode.ChildNodes)
                {
                    foreach (XmlNode propertyNode in dataNode.ChildNodes)
                    {
                        if (propertyNode.Name == "Views" || propertyNode.Name == "Forms")
                        {
                            string getname = propertyNode.Name;
                            if (propertyNode.Name == "Views")
                            {
                                int len = propertyNode.Name.Length;
                                // For example, Views becomes View, while Forms keeps its name.
                                getname = propertyNode.Name.Substring(0, len - 1);
                            }
                            foreach (XmlNode viewFormNode in propertyNode.ChildNodes)
                            {
                                ViewFormsList.SPViewForm spViewForm = new ViewFormsList.SPViewForm();
                                spViewForm.Id = viewFormNode.Attributes["Name"].Value;
                                spViewForm.Type = getname;
                                spViewForms.Add(spViewForm);
                            }
                        }
                    }
                }

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ViewFormsList.SPViewFormsList));
                ViewFormsList.SPViewFormsList spViewFormsList = null;

                string filename = CVSPUtils.AppendPath(path, VIEWFORMSLIST_XML_FILE_NAME);
                if (File.Exists(filename))
                {   
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;
                    List<ViewFormsList.SPViewForm> viewForms;
                    using (XmlReader spReader = XmlReader.Create(filename, settings))
                    {
                        spViewFormsList = (ViewFormsList.SPViewFormsList)xmlSerializer.Deserialize(spReader);
                        viewForms = spViewFormsList.ViewForm.ToList();
                        spReader.Close();
                    }
                    if (spViewForms.Count > 0) viewForms.AddRange(spViewForms);
                    spViewFormsList.ViewForm = viewForms.ToArray<ViewFormsList.SPViewForm>();
                }
                else
                {
                    spViewFormsList = new ViewFormsList.SPViewFormsList();
                    // With nothing collected and no existing file, the list is written with
                    // ViewForm left unset.
                    if (spViewForms.Count > 0) spViewFormsList.ViewForm = spViewForms.ToArray<ViewFormsList.SPViewForm>();
                }

                using (StreamWriter sw = new StreamWriter(filename))
                {
                    xmlSerializer.Serialize(sw, spViewFormsList);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception to populate required folder files for import - {0}", e.ToString());

                m_lasterror = "Exception to populate required folder files for import " + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception to populate required folder files for import " + e.Message);

                return false;
            }

            return true;
        }
        #region Helpers

        /// <summary>
        /// Exact, case-sensitive match on the ObjectType text; any other string yields
        /// default(CVSPObjectType).
        /// </summary>
        private CVSPObjectType ParseSPObjectTypeString(string objectTypeString)    
        {
            switch (objectTypeString)
            {
                case "SPListItem": return CVSPObjectType.SPListItem;
                case "SPFile": return CVSPObjectType.SPFile;
                case "SPFolder": return CVSPObjectType.SPFolder;
                case "SPList": return CVSPObjectType.SPList;
                case "SPDocumentLibrary": return CVSPObjectType.SPDocumentLibrary;
                case "SPSite": return CVSPObjectType.SPSite;
                case "SPWeb": return CVSPObjectType.SPWeb;
                default: break;
            }
            return default(CVSPObjectType);
        }
      
        /// <summary>
        /// List items and files are the only leaves; every other value is treated as a container.
        /// </summary>
        protected bool IsSPObjectTypeParent(CVSPObjectType spObjectType)
        {
            switch (spObjectType)
            {

                case CVSPObjectType.SPListItem:
                case CVSPObjectType.SPFile:
                    return false;

                default:
                    return true;
            }
        }

  
        /// <summary>
        /// Returns the live set, which the next MergeImport clears.
        /// </summary>
        public HashSet<string> GetMergedObjects()
        {
            return m_spMergedObjects;
        }

        /// <summary>
        /// True for an empty url, or for one equal to rootUrl ignoring case.
        /// </summary>
        private bool ShouldSPObjectBeIncludedWithRoot(string rootUrl, string url)
        {
            if (url.Length == 0 || String.Compare(url, rootUrl, true) == 0) return true;   
            else  return false;           
        }

        /// <summary>
        /// Keeps the first folder fragment seen for each Url and, in out-of-place mode, adds its
        /// root-map entry; returns false only on an exception.
        /// </summary>
        private bool UpdateFolderObjects(XmlNode spFolObjNode, string path, string destWebRelativeUrl, string destSubPath)
        {
            string methodname = "UpdateFolderObjects";
            try
            {

                string strUrl = "";
                if (spFolObjNode.Attributes["Url"] != null)
                {
                    strUrl = spFolObjNode.Attributes["Url"].Value;
                }

                // A repeated Url keeps the earlier fragment, but still reaches the root-map step
                // below.
                if (!m_spFolderObjects.ContainsKey(strUrl)) m_spFolderObjects.Add(strUrl, spFolObjNode.OuterXml);


                if (m_isOutOfPlace)
                {
                    if (!PopulateRequredFilesForOOPImport(spFolObjNode, path)) return false;
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception - {0}", e.ToString());

                m_lasterror = "Exception  in " + methodname + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception  in " + methodname + e.Message);

                return false;
            }

            return true;
        }
        /// <summary>
        /// Appends every stored folder fragment to strFolderObjects in ascending Url order. With
        /// none stored, the string is left as it was and the result is still true, so an empty
        /// fragment is written.
        /// </summary>
        private bool GetFolderObjects(ref string strFolderObjects)
        {
            string methodname = "GetFolderObjects";
            try
            {
                foreach (string strFolder in m_spFolderObjects.Keys)
                {
                    strFolderObjects += m_spFolderObjects[strFolder];
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception - {0}", e.ToString());

                m_lasterror = "Exception  in " + methodname + e.Message;

                m_lastexporterror.MessageID = (int)CVSPTypes.ECVSPErrorCodes.CVSP_CMD_FAILED;
                m_lastexporterror.AddArguments("Exception  in " + methodname + e.Message);

                return false;
            }

            return true;
        }
        /// <summary>
        /// Adds to the existing list rather than replacing it, so repeated calls accumulate.
        /// </summary>
        public void SetSkipObjects(List<string> spSkipObjects)
        {
            m_spSkipObjects.AddRange(spSkipObjects);
        }

        /// <summary>
        /// Keeps a reference to the caller's dictionary, so later changes the caller makes are seen
        /// here; it must be set before MergeImport.
        /// </summary>
        public void SetMergeItems(Dictionary<string, string> spMergeItems)
        {
            m_spMergeItems = spMergeItems;
        }

        /// <summary>
        /// Reads bImportSkipGhostPages from the agent registry, with 0 as the default; any value
        /// above zero turns skipping on.
        /// </summary>
        private static bool GetBSkipGhostPages()
        {     
            string ISkipGhostPages = "0";
            string ISkipGhostPagesData = CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent",
                                                                           "bImportSkipGhostPages",ISkipGhostPages);
            int id = int.Parse(ISkipGhostPagesData);

            return (id > 0) ? true : false;
        }

        /// <summary>
        /// Takes effect on the next MergeImport.
        /// </summary>
        public void IsSkipRootObjects(bool bSkip)
        {
            m_isSkipRootObjects = bSkip;
        }

        /// <summary>
        /// Reads the destination copy of the current item at spItemManifestFile. Each data file
        /// named by FileValue is moved into path and renamed on collision, and those renames are
        /// written back into the manifest as text. Through GetListOfVersionsFromObject it also
        /// returns the item's top version, fills the destination version list and stages
        /// attachments. It sets isList to false when a file object is present, and a missing file
        /// changes nothing.
        /// </summary>
        private void GetListOfVersions(string path, string spItemManifestFile, ref string topVersion,ref bool isList)
        {
            //Get List of Versions in the previous file File 
            Dictionary<string, string> dConversionNeeded = new Dictionary<string, string>();

            if (File.Exists(spItemManifestFile))
            {
                XmlDocument spVersionXmlDoc = new XmlDocument();
                XmlNode itemObject = null;

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CheckCharacters = false;

                using (XmlReader spVersionReader = XmlReader.Create(spItemManifestFile, settings))
                {
                    spVersionReader.MoveToContent();

                    while (!spVersionReader.EOF)
                    {
                        if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                        {
                            if (spVersionReader.HasAttributes)
                            {
                                XmlNode spVersionObject = spVersionXmlDoc.ReadNode(spVersionReader);

                                CVSPObjectType objectType = default(CVSPObjectType);
                                objectType = ParseSPObjectTypeString(spVersionObject.Attributes["ObjectType"].Value);

                                // The last SPListItem read is kept for the version scan after the
                                // loop.
                                if (objectType == CVSPObjectType.SPListItem) itemObject = spVersionObject.Clone();

                                // Versions are taken from the list item, so a file object only
                                // contributes data-file moves and clears isList.
                                if (objectType == CVSPObjectType.SPFile)
                                {
                                    isList = false;
                                    foreach (XmlNode objectNode in spVersionObject.ChildNodes)
                                    {
                                        if (objectNode.Name != "File")
                                            continue;

                                        string Version = "";
                                        string FileValue = "";

                                        // The File's own Version says which version entry holds
                                        // its current content.
                                        if (objectNode.Attributes["Version"] != null)
                                            Version = objectNode.Attributes["Version"].Value;

                                        bool bIsVersionsNodeFound = false;
                                        foreach (XmlNode versionsNode in objectNode.ChildNodes)
                                        {
                                            if (versionsNode.Name != "Versions")
                                                continue;

                                            bIsVersionsNodeFound = true;

                                            foreach (XmlNode filedataNode in versionsNode.ChildNodes)
                                            {

                                                if (filedataNode is XmlWhitespace) continue;
                                                string tempVersion = filedataNode.Attributes["Version"].Value;
                                                if (filedataNode.Attributes["FileValue"] != null)
                                                {
                                                    string OldFileName = filedataNode.Attributes["FileValue"].Value;
                                                    // Moves the data file out of the item's temp folder
                                                    // into path; the returned name differs from the old
                                                    // one only on a collision.
                                                    string newFileName = GetModifiedFileValue(path, OldFileName);                                                        
                                                    filedataNode.Attributes["FileValue"].Value = newFileName;
                                                    if (tempVersion == Version)
                                                    {
                                                        FileValue = newFileName;
                                                    }

                                                    // Adding the same old name twice makes
                                                    // Dictionary.Add throw, which fails the item.
                                                    dConversionNeeded.Add(OldFileName, newFileName);

                                                }


                                            }

                                        }
                                        // Without a Versions node, the File's own FileValue is
                                        // moved and renamed.
                                        if (!bIsVersionsNodeFound)
                                        {
                                            if (objectNode.Attributes["FileValue"] != null)
                                            {

                                                string OldFileName = objectNode.Attributes["FileValue"].Value;
                                                string newFileName = GetModifiedFileValue(path, OldFileName);                                                   
                                                objectNode.Attributes["FileValue"].Value = newFileName;
                                                dConversionNeeded.Add(OldFileName, newFileName);
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the File's FileValue is set to the new
                                            // name of the entry that matches its Version.
                                            if (FileValue.Length > 0)
                                            {
                                                if (objectNode.Attributes["FileValue"] != null)
                                                    objectNode.Attributes["FileValue"].Value = FileValue;
                                            }
                                        }

                                    }

                                }
                            }

                        }
                        else
                            spVersionReader.Read();
                    }

                    spVersionReader.Close();
                }

                //Get List of Versions for Item; 
                GetListOfVersionsFromObject(path, itemObject, ref topVersion);

                //replace the internal Files 
                string contents = File.ReadAllText(spItemManifestFile);

                // The attribute edits above are made on nodes that are never saved, so only these
                // text replacements change the file. For example, a mapping from an old name to a
                // generated name such as 0002.dat rewrites every occurrence of the old name in the
                // manifest.
                for (int i = 0; i < dConversionNeeded.Count; i++)
                    contents = contents.Replace(dConversionNeeded.ElementAt(i).Key, dConversionNeeded.ElementAt(i).Value);

                File.WriteAllText(spItemManifestFile, contents);

            }
        }

        /// <summary>
        /// Reads each ListItem of spItemObject: it stages the item's attachments, records each
        /// version string in m_spListOfVersionsForItem, and sets topVersion to the highest
        /// according to CompareVersions. With no Versions node, the ListItem's own Version is used.
        /// For example, versions 1.0, 1.5 and 2.0 give topVersion 2.0. A null object changes
        /// nothing.
        /// </summary>
        private void GetListOfVersionsFromObject(string path, XmlNode spItemObject, ref string topVersion)
        {
            bool islist = false;
            if(spItemObject != null)
            {
                foreach(XmlNode objectNode in spItemObject.ChildNodes)
                {
                    if(objectNode.Name != "ListItem")
                        continue;
                
                    // Running maximum, starting from 0; a result that is still 0 leaves topVersion
                    // unchanged.
                    decimal newVersion = decimal.Parse("0");
                    foreach(XmlNode propertyNode in objectNode.ChildNodes)
                    {   
                        // Attachments are staged wherever they appear among the properties, before
                        // or after Versions.
                        if(propertyNode.Name == "Attachments")
                        {
                            CreateAttachmentsNode(path,propertyNode);
                            continue;
                        }

                        if(propertyNode.Name != "Versions")
                            continue;
                        islist = true;
                        foreach(XmlNode versionNode in propertyNode.ChildNodes)
                        {
                            if (versionNode is XmlWhitespace) continue;
                            if(versionNode.Attributes["Version"] != null)
                            {
                                string readVersion = versionNode.Attributes["Version"].Value;
                                // The version text must parse as an invariant-culture decimal, or
                                // the exception fails the item.
                                decimal newReadVersion = Convert.ToDecimal(readVersion, CultureInfo.InvariantCulture);
                                //Compare with existing version 
                                newVersion = CompareVersions(newReadVersion, newVersion);
                                m_spListOfVersionsForItem.Add(readVersion);
                            }
                        }
                    }
                    // islist is shared across ListItem nodes, so once one of them has a Versions
                    // node, the fallback is not used for later ones.
                    if (islist == false)
                    {
                        if(objectNode.Attributes["Version"] != null)
                        {
                            string strVersion = objectNode.Attributes["Version"].Value;
                            newVersion = Convert.ToDecimal(strVersion, CultureInfo.InvariantCulture);
                            m_spListOfVersionsForItem.Add(strVersion);
                        }
                    }
                    if(!newVersion.Equals(Decimal.Parse("0"))) topVersion = Convert.ToString(newVersion, CultureInfo.InvariantCulture);                                          
                }

            
            }
        }
        
        /// <summary>
        /// Thin wrapper; false means the current item file was not rewritten.
        /// </summary>
        private bool MergeItem(string path, bool bIsUseImportParent)
        {
            if (!UpdateCurrenItemVersions(path, bIsUseImportParent)) return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the current item file from the merge of import and destination.
        /// GetParentNodesForItem picks the parent objects, MergeMissingVersions inserts the other
        /// side's versions into them, and the reconciled attachments replace the list item's. The
        /// file is then rewritten with the file object first and the list item second. The two
        /// helpers agree on which side each reads, and GetParentNodesForItem may delete the current
        /// item file, so they must run in this order.
        /// </summary>
        private bool UpdateCurrenItemVersions(string path, bool bIsUseImportParent)
        {
            //Get last version node and time last modified, add attachments node 
            //Insert the versions node at the top 
            string methodname = "UpdateCurrenItemVersions";
            XmlNode spItemVersionNode = null;
            XmlNode spFileVersionNode = null;
            string strCurrentItemManifestFile;

            if (!GetParentNodesForItem(path, bIsUseImportParent, ref spItemVersionNode, ref spFileVersionNode))
            {
               CVSPLogger.Error(methodname, "Failed to fetch parent nodes for item with Id {0} ", m_currentItemId);
               return false;
            }
            if (!MergeMissingVersions(path, bIsUseImportParent, ref spItemVersionNode, ref spFileVersionNode))
            {
                CVSPLogger.Error(methodname, "Failed to merge versions node for item with Id {0} ", m_currentItemId);
                return false;
            }
            // Written by MergeAttachmentsNode during validation; absent when nothing was
            // reconciled.
            string spVersionFileNode = string.Format("{0}\\{1}\\{2}\\{3}", path, CV_ITEM_TEMP, m_currentItemId, MANIFEST_XML_CURRENT_ITEM_ATTACHMENTS);
            if (File.Exists(spVersionFileNode)) UpdateAttachmentsNode(spVersionFileNode, ref spItemVersionNode);
            strCurrentItemManifestFile = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);
            if (File.Exists(strCurrentItemManifestFile)) File.Delete(strCurrentItemManifestFile);
            if (spFileVersionNode != null)
            {
                // Nodes parsed from plain strings have no namespace, so their serialized form
                // carries xmlns=""; replacing it puts them back into the deployment manifest
                // namespace.
                string tempVersionNode = spFileVersionNode.OuterXml.Replace("xmlns=\"\"", "xmlns=\"urn:deployment-manifest-schema\"");
                File.AppendAllText(strCurrentItemManifestFile, tempVersionNode);
            }
            if (spItemVersionNode != null)
            {
                string tempVersionNode = spItemVersionNode.OuterXml.Replace("xmlns=\"\"", "xmlns=\"urn:deployment-manifest-schema\"");
                File.AppendAllText(strCurrentItemManifestFile, tempVersionNode);
            }
            return true;
        }

        /// <summary>
        /// Loads the objects that will receive merged versions: from the current item file when
        /// bIsUseImportParent is set, otherwise from the destination copy. The last SPFile and
        /// SPListItem read are returned as detached clones, and either stays as passed in when
        /// absent. Always returns true; read errors propagate as exceptions.
        /// </summary>
        private bool GetParentNodesForItem(string path, bool bIsUseImportParent, ref XmlNode spItemNode, ref XmlNode spFileNode)
        {
            string methodname = "GetParentNodesForItem";
            string searchPath = "";
           
            XmlDocument spVersionXmlDoc = new XmlDocument();
            // The import side is a fragment file, so its content moves into the wrapped temp file
            // and the current item file is deleted; UpdateCurrenItemVersions writes that file
            // again at the end.
            if (bIsUseImportParent)
            {
                string currentItemManifestPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);

                string contents = File.ReadAllText(currentItemManifestPath);
                File.Delete(currentItemManifestPath);

                searchPath = CVSPUtils.AppendPath(path, CV_ITEM_VERSION_TEMP);
                if (File.Exists(searchPath)) File.Delete(searchPath);

                string tempstr = "<SPObjects>" + contents + "</SPObjects>";
                File.AppendAllText(searchPath, tempstr);
            }
            else
            {
                // The destination copy already has its SPObjects root and is read directly.
                searchPath = path + String.Format("\\{0}\\{1}", CV_ITEM_TEMP, m_currentItemId);
                searchPath = CVSPUtils.AppendPath(searchPath, MANIFEST_XML_FILE_NAME);
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;

            using (XmlReader spVersionReader = XmlReader.Create(searchPath, settings))
            {
                spVersionReader.MoveToContent();

                while (!spVersionReader.EOF)
                {
                    if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                    {
                        if (spVersionReader.HasAttributes)
                        {
                            XmlNode spVersionObject = spVersionXmlDoc.ReadNode(spVersionReader);

                            CVSPObjectType objectType = default(CVSPObjectType);
                            objectType = ParseSPObjectTypeString(spVersionObject.Attributes["ObjectType"].Value);

                            if (objectType == CVSPObjectType.SPFile) spFileNode = spVersionObject.Clone();
                            else if (objectType == CVSPObjectType.SPListItem) spItemNode = spVersionObject.Clone();
                        }

                    }
                    else
                        spVersionReader.Read();

                }

                spVersionReader.Close();

            }

            return true;
        }

        /// <summary>
        /// Inserts every version of the side that is not the parent into the parent objects'
        /// Versions nodes, in version order. That other side is the destination copy when the
        /// import is the parent, and the current item file otherwise. A parent without a Versions
        /// node gets the synthesized node attached at the end. Returns false only when the versions
        /// lookup fails.
        /// </summary>
        private bool MergeMissingVersions(string path, bool bIsUseImportParent, ref XmlNode spItemNode, ref XmlNode spFileNode)
        {

            string methodname = "MergeMissingVersions"; 
            string searchPath = "";

            if (bIsUseImportParent)
                searchPath = path + String.Format("\\{0}\\{1}\\{2}", CV_ITEM_TEMP, m_currentItemId, MANIFEST_XML_FILE_NAME);
            else
                searchPath = CVSPUtils.AppendPath(path, MANIFEST_XML_CURRENT_ITEM_FILE_NAME);

            XmlNode spItemVersionNode = null, spFileVersionNode = null;
            bool bIsVersionsNodeFound;

            if (!GetVersionsNodeFromObject(path, bIsUseImportParent, spItemNode, spFileNode, ref spItemVersionNode, ref spFileVersionNode, out bIsVersionsNodeFound))
            {
                CVSPLogger.Error(methodname, "Failed to fetch versions node for item with Id {0} ", m_currentItemId);
                return false;
            }
           
            XmlDocument spVersionXmlDoc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;

            string contents = File.ReadAllText(searchPath);
            // The current item file holds fragments and needs a root; the destination copy already
            // has one.
            if (!bIsUseImportParent)  contents = "<SPObjects>" + contents + "</SPObjects>";
            
            StringReader sr = new StringReader(contents);
            using (XmlReader spVersionReader = XmlReader.Create(sr, settings))
            {
                spVersionReader.MoveToContent();

                while (!spVersionReader.EOF)
                {
                    if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                    {
                        if (spVersionReader.HasAttributes)
                        {
                            XmlNode spVersionObject = spVersionXmlDoc.ReadNode(spVersionReader);

                            CVSPObjectType objectType = default(CVSPObjectType);
                            objectType = ParseSPObjectTypeString(spVersionObject.Attributes["ObjectType"].Value);

                            // Each version entry of a file or list item, or the data node itself
                            // when it has no Versions child, is placed by
                            // CheckandInsertVersionNode; file entries are dropped when the parent
                            // has no file object.
                            if (objectType == CVSPObjectType.SPFile || objectType == CVSPObjectType.SPListItem)
                            {
                                foreach (XmlNode objectDataNode in spVersionObject.ChildNodes)
                                {
                                    if (objectDataNode is XmlWhitespace) continue;

                                    bool bIsObjectVersionsNodeFound = false;
                                    foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                                    {
                                        if (objectNode.Name == "Versions")
                                        {
                                            bIsObjectVersionsNodeFound = true;
                                            foreach (XmlNode versionNode in objectNode.ChildNodes)
                                            {
                                                if (versionNode is XmlWhitespace) continue;
                                                    
                                                string version = versionNode.Attributes["Version"].Value;
                                                XmlTextReader xxr = null;
                                                // Re-parsing the entry's text gives a standalone
                                                // copy to import.
                                                xxr = new XmlTextReader(new StringReader(versionNode.OuterXml));
                                                XmlNode spVersionNode = spVersionXmlDoc.ReadNode(xxr);

                                                if (objectType == CVSPObjectType.SPFile)
                                                {
                                                    if (spFileVersionNode != null)
                                                    {
                                                        // ImportNode copies the entry into the parent's
                                                        // document so that it can be inserted there.
                                                        XmlNode newVersionNode = spFileVersionNode.OwnerDocument.ImportNode(spVersionNode, true);
                                                        CheckandInsertVersionNode(version, ref spFileVersionNode, newVersionNode);
                                                    }

                                                }
                                                else
                                                {
                                                    if (spItemVersionNode != null)
                                                    {
                                                        XmlNode newVersionNode = spItemVersionNode.OwnerDocument.ImportNode(spVersionNode, true);
                                                        CheckandInsertVersionNode(version, ref spItemVersionNode, newVersionNode);
                                                    }
                                                }

                                            }

                                        }

                                    }
                                    if (!bIsObjectVersionsNodeFound)
                                    {
                                        String version = "";
                                        if (objectDataNode.Attributes["Version"] != null)
                                            version = objectDataNode.Attributes["Version"].Value;

                                        if (objectType == CVSPObjectType.SPFile)
                                        {
                                            if (spFileVersionNode != null)
                                            {
                                                XmlNode newVersionNode = spFileVersionNode.OwnerDocument.ImportNode(objectDataNode, true);
                                                CheckandInsertVersionNode(version, ref spFileVersionNode, newVersionNode);
                                            }
                                        }
                                        else
                                        {
                                            XmlNode newVersionNode = spItemVersionNode.OwnerDocument.ImportNode(objectDataNode, true);
                                            CheckandInsertVersionNode(version, ref spItemVersionNode, newVersionNode);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    else
                        spVersionReader.Read();

                }

                spVersionReader.Close();

            }

            // bIsVersionsNodeFound reflects only the list item. When it is false, the synthesized
            // Versions node is attached to the ListItem as its first child.
            if (!bIsVersionsNodeFound)
            {
                if (spItemNode != null)
                {
                    foreach (XmlNode objectDataNode in spItemNode.ChildNodes)
                    {
                        if (objectDataNode.Name != "ListItem")
                            continue;
                        objectDataNode.PrependChild(spItemVersionNode);
                        break;
                    }
                }

                // A file Versions node with no parent is the synthesized one; a real one is
                // already in place.
                if (spFileNode != null && spFileVersionNode != null && spFileVersionNode.ParentNode == null)
                {
                    foreach (XmlNode objectDataNode in spFileNode.ChildNodes)
                    {
                        if (objectDataNode.Name != "File") continue;
                        bool bfound = false;
                        foreach (XmlNode propertyNode in objectDataNode.ChildNodes)
                        {
                            if (propertyNode.Name == "Properties")
                            {
                                // Placed directly after Properties when present, otherwise first
                                // under File.
                                objectDataNode.InsertAfter(spFileVersionNode, propertyNode);
                                bfound = true;
                                break;
                            }
                        }
                        if (!bfound) objectDataNode.PrependChild(spFileVersionNode);
                        break;
                    }

                }


            }  

            return true;
        }

        /// <summary>
        /// Finds the Versions node under the first ListItem and under the first File. When one is
        /// missing, a detached Versions node is built around a copy of that data node, so the
        /// current state becomes the only entry. Always returns true.
        /// </summary>
        private bool GetVersionsNodeFromObject(string path, bool bIsUseImportParent, XmlNode spItemObject, XmlNode spFileObject, 
                                               ref XmlNode spItemVersionNode, ref XmlNode spFileVersionNode, out bool bIsVersionsNodeFound)
        {
            bIsVersionsNodeFound = false;
            if(spItemObject != null)
            {   
                
                foreach(XmlNode objectDataNode in spItemObject.ChildNodes)
                {
                    if(objectDataNode.Name != "ListItem")
                        continue;
                    foreach(XmlNode objectNode in objectDataNode.ChildNodes)
                    {
                        if(objectNode.Name != "Versions")
                            continue;
                        bIsVersionsNodeFound = true;
                        spItemVersionNode = objectNode;      
                        break;
                    }
                    if (!bIsVersionsNodeFound)
                    {
                        // For example, <ListItem Version="2.0" .../> gives <Versions><ListItem
                        // Version="2.0" .../></Versions>, read into the same document but not
                        // attached.
                        string dummy = string.Format("<Versions>{0}</Versions>", objectDataNode.OuterXml);
                        XmlTextReader dx = new XmlTextReader(new StringReader(dummy));
                        spItemVersionNode = objectDataNode.OwnerDocument.ReadNode(dx);
                    }
                    break;
                }
            }
            if(spFileObject != null)
            {
                foreach (XmlNode objectDataNode in spFileObject.ChildNodes)
                {
                    if (objectDataNode.Name != "File")
                        continue;
                    bool bIsFileVersionsNodeFound = false;
                    foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                    {
                        if (objectNode.Name != "Versions")
                            continue;
                        bIsFileVersionsNodeFound = true;
                        spFileVersionNode = objectNode;
                        break;
                    }
                    // A File without its own Versions element gets a synthesised node.
                    if (!bIsFileVersionsNodeFound)
                    {
                        string dummy = string.Format("<Versions>{0}</Versions>", objectDataNode.OuterXml);
                        XmlTextReader dx = new XmlTextReader(new StringReader(dummy));
                        spFileVersionNode = objectDataNode.OwnerDocument.ReadNode(dx);
                    }
                    break;

                }

            }

            return true;

        }
        /// <summary>
        /// Inserts node before the first existing entry that CompareVersions rates as larger or
        /// equal, otherwise appends it, so an ascending list stays ascending. For example, entries
        /// 1.0 and 3.0 with a new 2.0 give 1.0, 2.0, 3.0. A new 2.0 next to an existing 2.0 goes
        /// before it, so equal versions are both kept.
        /// </summary>
        private void CheckandInsertVersionNode(string version, ref XmlNode spVersionsNode, XmlNode node)
        { 
            bool bInserted = false;           
            decimal dReadNewVersion = decimal.Parse(version, CultureInfo.InvariantCulture);
            foreach (XmlNode spVersion in spVersionsNode.ChildNodes)
            {
                if (spVersion is XmlWhitespace) continue;
                string strCurrentVersion = spVersion.Attributes["Version"].Value;
                decimal dOverWritteNode = decimal.Parse(strCurrentVersion, CultureInfo.InvariantCulture);
                // CompareVersions returns its first argument on a tie, so a result matching the
                // existing text means existing is at least the new version.
                decimal dcalNode = CompareVersions(dOverWritteNode, dReadNewVersion);
                if (dcalNode.ToString(CultureInfo.InvariantCulture).Equals(strCurrentVersion))
                {
                    spVersionsNode.InsertBefore(node, spVersion);
                    bInserted = true;
                    break;
                }

            }

            // Appended when the new entry is newer than every existing one, or when the list is
            // empty.
            if (!bInserted) spVersionsNode.AppendChild(node);

        }
        /// <summary>
        /// Formats the counter as at least four uppercase hex digits: 1 gives 0001.dat, 26 gives
        /// 001A.dat and 70000 gives 11170.dat.
        /// </summary>
        private string GenerateDataFileName()
        {
            return string.Format("{0:X4}.dat", m_dataFileId);
        }

        /// <summary>
        /// Moves a data file named fileValue from the current item's CV_Item_Temp folder into path
        /// and returns the name it now has there. The name is kept unless path already holds a file
        /// of that name; in that case a generated name is used and the counter advanced. File.Move
        /// throws when the source is missing or the target exists.
        /// </summary>
        private string GetModifiedFileValue(string path, string fileValue)
        {
            string newFileValue = fileValue;

            string file = path + String.Format("\\{0}\\{1}", CV_ITEM_TEMP, m_currentItemId);
           
            string filepath = CVSPUtils.AppendPath(file, fileValue);
            string newfilepath = CVSPUtils.AppendPath(path, fileValue);

            if (File.Exists(newfilepath))
            {
                newFileValue = GenerateDataFileName();
                string newfilename = CVSPUtils.AppendPath(path, newFileValue);
                File.Move(filepath, newfilename);
                m_dataFileId++;
            }
            else File.Move(filepath, newfilepath);


            return newFileValue;
        }

        /// <summary>
        /// Returns the greater of two versions, comparing integer parts first and then the digits
        /// after the point as a whole number. For example, 2.0 against 1.9 gives 2.0, and 1.10
        /// against 1.9 gives 1.10, because decimal keeps the written scale and 10 &gt; 9. A value
        /// with no point is read whole, so 1 against 1.5 compares 1 with 5 and gives 1.5. Ties
        /// return d1.
        /// </summary>
        private decimal CompareVersions(decimal d1, decimal d2)
        {
            decimal ReturnNumber = decimal.Parse("0");
            decimal d1Posn = Math.Truncate(d1);
            decimal d2Posn = Math.Truncate(d2);
            int retnum = decimal.Compare(d1Posn, d2Posn);
            if (retnum > 0)
                ReturnNumber = d1;
            else if (retnum < 0)
                ReturnNumber = d2;
            else if (retnum == 0)
            {
                //Compare the minor versions 
                string d1Dec = Convert.ToString(d1, CultureInfo.InvariantCulture);
                string d2Dec = Convert.ToString(d2, CultureInfo.InvariantCulture);
                int d1Num = Convert.ToInt32(d1Dec.Substring(d1Dec.IndexOf('.') + 1), CultureInfo.InvariantCulture);
                int d2Num = Convert.ToInt32(d2Dec.Substring(d2Dec.IndexOf('.') + 1), CultureInfo.InvariantCulture);
                if (d1Num > d2Num)
                    ReturnNumber = d1;
                else if (d1Num < d2Num)
                    ReturnNumber = d2;
                else
                    ReturnNumber = d1;

            }
            return ReturnNumber;

        }


        /// <summary>
        /// Selection sort, ascending by version, of manifest paths whose parent folder name is a
        /// version number. The sort works on a copy that is copied back only at the end. On an
        /// exception, e.g. a folder name that is not a number, the array keeps its original order
        /// and the error is only logged.
        /// </summary>
        private void SortItemVersionManifests(ref string[] inputArray)
        {
            try
            {
                string[] sortArray = new string[inputArray.Length];
                inputArray.CopyTo(sortArray, 0);

                decimal tempMinVal, readVal, returnVal;
                for (int pos = 0; pos < sortArray.Length; pos++)
                {
                    int index = pos;
                    string[] locate = sortArray[pos].Split(Path.DirectorySeparatorChar);
                    // For example, ...\Item\2.0\Manifest.xml gives 2.0.
                    string itemStr = locate[locate.Length - 2];
                    tempMinVal = Convert.ToDecimal(itemStr, CultureInfo.InvariantCulture);

                    for (int innerScan = pos + 1; innerScan < sortArray.Length; innerScan++)
                    {
                        string returned = "";

                        string[] loca = sortArray[innerScan].Split(Path.DirectorySeparatorChar);
                        string strReadVal = loca[loca.Length - 2];
                        readVal = Convert.ToDecimal(strReadVal, CultureInfo.InvariantCulture);
                        returnVal = CompareVersions(tempMinVal, readVal);
                        returned = returnVal.ToString(CultureInfo.InvariantCulture);
                        // The larger of the two differs from the scanned value only when the
                        // scanned one is smaller, which makes it the new minimum; equal versions
                        // keep their order.
                        if (!returned.Equals(strReadVal))
                        {
                            tempMinVal = readVal;
                            index = innerScan;
                        }
                    }
                    if (pos != index)
                    {
                        string tempString;
                        tempString = sortArray[index];
                        sortArray[index] = sortArray[pos];
                        sortArray[pos] = tempString;
                    }
                }

                // Reached only when the whole sort succeeded.
                sortArray.CopyTo(inputArray, 0);
            }
            catch (Exception e)
            {
                CVSPLogger.Debug("SortItemVersionManifests", "Exception - {0} {1}", e.Message, e.InnerException);
            }
        }
       
        /// <summary>
        /// Loads the reconciled Attachments element and places it under each ListItem of spItemNode
        /// that has no SetupPath, replacing an existing Attachments child or appending one. Errors
        /// are only logged.
        /// </summary>
        private void UpdateAttachmentsNode(string attachmentManifest, ref XmlNode spItemNode)
        {
            string methodname = "UpdateCurrenItemVersions";
            try
            {
                bool bIsattachmentNodeInserted = false;
                XmlDocument xmlAttachmentNodeDoc = new XmlDocument();
                string contents = File.ReadAllText(attachmentManifest);
                xmlAttachmentNodeDoc.LoadXml(contents);
                XmlNode xmlattachmentNode = xmlAttachmentNodeDoc.DocumentElement;

                foreach (XmlNode listItemNode in spItemNode.ChildNodes)
                {
                    if (listItemNode.Name != "ListItem") continue;

                    XmlNode xmlTempNode = listItemNode.OwnerDocument.ImportNode(xmlattachmentNode, true);
                   
                    // Ghosted list items, which carry SetupPath, keep their attachments as they
                    // are.
                    if (listItemNode.Attributes["SetupPath"] == null)
                    {
                        foreach (XmlNode xmlPropNode in listItemNode.ChildNodes)
                        {
                            if (xmlPropNode.Name != "Attachments") continue;
                            bIsattachmentNodeInserted = true;
                            listItemNode.ReplaceChild(xmlTempNode, xmlPropNode);
                            break;
                        }

                        if (!bIsattachmentNodeInserted) listItemNode.AppendChild(xmlTempNode);
                    }
                }
               
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception - {0}", e.ToString());
            }
        }

        /// <summary>
        /// Stages the destination's attachments for the current item. For each one it records the
        /// name with its TimeLastModified, adds its Url to m_attachmentFiles, and moves its data
        /// file into path, possibly under a new name. It then writes the updated Attachment element
        /// to CV_Attachment_name.xml in the item's temp folder. An exception, such as a missing
        /// attribute or a repeated name, is logged and ends the loop.
        /// </summary>
        private void CreateAttachmentsNode(string path,XmlNode spAttachmentNode)
        {
            string methodname = "CreateAttachmentsNode";
            try
            {
                foreach (XmlNode attachmentNode in spAttachmentNode.ChildNodes)
                {
                    if (attachmentNode.Name != "Attachment") continue;
                    if (attachmentNode.Attributes["Name"] != null)
                    {
                        string strAttachmentFile = attachmentNode.Attributes["Name"].Value;
                        string strTimeLastModified = attachmentNode.Attributes["TimeLastModified"].Value;
                        string strAttachmentURL = attachmentNode.Attributes["Url"].Value;
                        DateTime dTimeLastModified;
                        
                        // An unparseable time leaves DateTime.MinValue, so any import copy with a
                        // valid time counts as newer.
                        DateTime.TryParse(strTimeLastModified, out dTimeLastModified);
                        
                        m_itemAttachments.Add(strAttachmentFile, dTimeLastModified);

                        if (!m_attachmentFiles.Contains(strAttachmentURL)) m_attachmentFiles.Add(strAttachmentURL);

                        string OldValue = attachmentNode.Attributes["FileValue"].Value;
                        string NewValue = GetModifiedFileValue(path, OldValue);
                        attachmentNode.Attributes["FileValue"].Value = NewValue;

                        // One fragment file per attachment name; MergeAttachmentsNode deletes it
                        // when the import copy wins, and otherwise appends its content.
                        string spAttachmentFile = path + String.Format("\\{0}\\{1}\\", CV_ITEM_TEMP, m_currentItemId) +
                                                         "CV_Attachment_" + strAttachmentFile + ".xml";
                        string strNodeValue = attachmentNode.OuterXml;
                        File.AppendAllText(spAttachmentFile, strNodeValue);

                    }
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception - {0}", e.ToString());
            }

        }

        /// <summary>
        /// Builds the reconciled Attachments list from the newest import manifest. An import entry
        /// whose name is absent from the destination is kept. When the import time is later
        /// than the destination's, the import entry is used and the destination's saved file is deleted.
        /// All destination files still left afterwards are appended.
        /// </summary>
        private void MergeAttachmentsNode(string spItemManifestFile,string path)
        {
             string methodname = "MergeAttachmentsNode";
            try
            {
                // m_itemAttachments must already hold the destination's entries, which
                // GetListOfVersions filled just before; if it is empty, every import entry is
                // kept.
                if (File.Exists(spItemManifestFile))
                {
                    XmlDocument spVersionXmlDoc = new XmlDocument();

                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;
                    string spAttachmentsNode = "";
                    using (XmlReader spVersionReader = XmlReader.Create(spItemManifestFile, settings))
                    {
                        spVersionReader.MoveToContent();

                        while (!spVersionReader.EOF)
                        {
                            if (spVersionReader.Name != "SPObjects" && spVersionReader.NodeType == XmlNodeType.Element)
                            {
                                if (spVersionReader.HasAttributes)
                                {
                                    XmlNode spVersionObject = spVersionXmlDoc.ReadNode(spVersionReader);

                                    if (spVersionObject.Name == "SPObject")
                                    {
                                        foreach (XmlNode objectDataNode in spVersionObject.ChildNodes)
                                        {
                                            if (objectDataNode.Name != "ListItem") continue;

                                            foreach (XmlNode objectNode in objectDataNode.ChildNodes)
                                            {
                                                if (objectNode.Name != "Attachments") continue;
                                                foreach (XmlNode versionNode in objectNode.ChildNodes)
                                                {
                                                    if (versionNode is XmlWhitespace) continue;

                                                    // Name and TimeLastModified are required on each
                                                    // import entry; a missing or unparseable one aborts
                                                    // the reconciliation, and the error is only logged.
                                                    string strAttachmentName = versionNode.Attributes["Name"].Value;
                                                    DateTime dTimeLastModified = Convert.ToDateTime(versionNode.Attributes["TimeLastModified"].Value, CultureInfo.InvariantCulture);
                                                    DateTime dReadTimeLastModified;
                                                    // For example, with the destination's a.txt at 10:00
                                                    // and the import's at 11:00, the import entry is
                                                    // kept and the destination fragment deleted. With
                                                    // the import at 09:00 or 10:00, the import entry is
                                                    // dropped and the destination fragment is appended
                                                    // below.
                                                    if (m_itemAttachments.TryGetValue(strAttachmentName, out dReadTimeLastModified))
                                                    {
                                                        if (dReadTimeLastModified < dTimeLastModified)
                                                        {
                                                            spAttachmentsNode += versionNode.OuterXml;
                                                            string spAttachmentFile = path + String.Format("\\{0}\\{1}\\", CV_ITEM_TEMP, m_currentItemId) +
                                                                "CV_Attachment_" + strAttachmentName + ".xml";
                                                            File.Delete(spAttachmentFile);

                                                        }
                                                    }
                                                    else
                                                    {
                                                        spAttachmentsNode += versionNode.OuterXml;
                                                    }
                                                }
                                            }

                                        }

                                    }

                                }

                            }
                            else
                                spVersionReader.Read();

                        }

                        spVersionReader.Close();
                    }
                   
                    // The remaining fragment files are the destination entries that were not
                    // superseded; each is appended after the import entries and then removed.
                    if (m_itemAttachments.Count > 0)
                    {
                        string DataFolder = path + String.Format("\\{0}\\{1}\\", CV_ITEM_TEMP, m_currentItemId);
                        string[] manifestFiles = Directory.GetFiles(DataFolder, "CV_Attachment_*.xml", SearchOption.AllDirectories);
                        foreach (string file in manifestFiles)
                        {
                            spAttachmentsNode += File.ReadAllText(file);
                            File.Delete(file);
                        }
                    }

                    // Nothing is written when neither side has attachments, so
                    // UpdateCurrenItemVersions finds no file and leaves the attachments as they
                    // are.
                    if (!String.IsNullOrEmpty(spAttachmentsNode))
                    {
                        string spItemAttachmentFile = path +
                                                      String.Format("\\{0}\\{1}\\", CV_ITEM_TEMP, m_currentItemId) + MANIFEST_XML_CURRENT_ITEM_ATTACHMENTS;
                        spAttachmentsNode = "<Attachments>" + spAttachmentsNode + "</Attachments>";
                        File.AppendAllText(spItemAttachmentFile, spAttachmentsNode);
                    }

                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(methodname, "Exception - {0}", e.ToString());
            }

        }
          
        /// <summary>
        /// Combines the per-part lookup maps named *_LookupListMap.xml at the top of path into
        /// LookupListMap.xml, then sets every Included="true" in it to false by text replacement. A
        /// single part is simply renamed; several parts are merged into the first by name order.
        /// Errors are logged at low level, and the remaining steps are skipped.
        /// </summary>
        private void UpdateLookupXML(string path)
        {
            string spLookupList = CVSPUtils.AppendPath(path, LOOKUPLISTMAP_XML_FILE_NAME);
            // Outside the try, so a directory failure here reaches MergeManifest's handler.
            string[] lookupListMapPaths = Directory.GetFiles(path, "*_"+ LOOKUPLISTMAP_XML_FILE_NAME, SearchOption.TopDirectoryOnly);
                    
            try
            {
                if (lookupListMapPaths.Length == 0) return;

                // File.Move throws if LookupListMap.xml already exists; the handler below catches
                // that.
                if (lookupListMapPaths.Length == 1) File.Move(lookupListMapPaths[0], spLookupList);
                else
                {

                    // The first file in name order is the base that later files merge into.
                    Array.Sort(lookupListMapPaths);
                    XmlSerializer xmlListSerializer = new XmlSerializer(typeof(LookupListMap.SPLookupLists));
                    string strLookupList = lookupListMapPaths[0];
                    LookupListMap.SPLookupLists spLookupLists1;
                    LookupListMap.SPLookupLists spLookupLists2;

                    StreamReader r1 = new StreamReader(strLookupList);
                    spLookupLists1 = (LookupListMap.SPLookupLists)xmlListSerializer.Deserialize(r1);
                    List<LookupListMap.SPLookupList> rootLookupListFolder = spLookupLists1.LookupList.ToList();
                    
                    for (int i = 1; i < lookupListMapPaths.Length; i++)
                    {
                        string temp = lookupListMapPaths[i];

                        StreamReader r = new StreamReader(temp);
                        spLookupLists2 = (LookupListMap.SPLookupLists)xmlListSerializer.Deserialize(r);
                        Predicate<LookupListMap.SPLookupList> rootLookupflder = null;
                        LookupListMap.SPLookupList tempLL = null;

                        foreach (var tempLookupList in spLookupLists2.LookupList)
                        {
                            tempLL = tempLookupList;
                            rootLookupflder = delegate(LookupListMap.SPLookupList ChildNode)
                            {
                                return ChildNode.Url == tempLL.Url;
                            };

                            // A list Url not yet in the base is added whole; otherwise its items
                            // are merged one by one.
                            LookupListMap.SPLookupList spCurLookupList = rootLookupListFolder.Find(rootLookupflder);
                           
                            if(spCurLookupList == null)
                            {
                                rootLookupListFolder.Add(tempLL);
                                continue;
                            }
                          
                            List<LookupListMap.SPLookupItem> rootLookupItemFolder = spCurLookupList.LookupItems.ToList();
                            Predicate<LookupListMap.SPLookupItem> existingChildItemObject = null;
                            
                            foreach (var curLookupItem in tempLL.LookupItems)
                            {
                                LookupListMap.SPLookupItem spCurLookupItem = curLookupItem;

                                // Items whose DocId is the empty Guid's text, or whose Url is
                                // empty, are not carried over.
                                if (spCurLookupItem.DocId == Guid.Empty.ToString() || spCurLookupItem.Url == "") continue;

                                existingChildItemObject = delegate(LookupListMap.SPLookupItem childItem)
                                {
                                    return (childItem.Url == spCurLookupItem.Url && childItem.Id == spCurLookupItem.Id);
                                };
                                
                                // An item with the same Url and Id is replaced, so the later file
                                // in name order wins and the item moves to the end of the list.
                                LookupListMap.SPLookupItem itemFound = rootLookupItemFolder.Find(existingChildItemObject);
                                if (itemFound != null)  rootLookupItemFolder.Remove(itemFound); 
                                rootLookupItemFolder.Add(spCurLookupItem);

                            }

                            spCurLookupList.LookupItems = rootLookupItemFolder.ToArray<LookupListMap.SPLookupItem>();

                        }

                        r.Close();
                        // Merged parts are renamed with a .CV_Merged suffix rather than deleted.
                        File.Move(temp, temp + ".CV_Merged");
                    }

                    r1.Close();


                    spLookupLists1.LookupList = rootLookupListFolder.ToArray<LookupListMap.SPLookupList>();
                    StreamWriter w = new StreamWriter(spLookupList);
                    xmlListSerializer.Serialize(w, spLookupLists1);
                    w.Close();

                    // The base file is renamed only after the combined file has been written under
                    // the fixed name.
                    File.Move(strLookupList, strLookupList + ".CV_Merged");

                   
                }

                string contents = File.ReadAllText(spLookupList);
                // Plain text replacement: only the exact form with one leading space and double
                // quotes is changed.
                contents = contents.Replace(" Included=\"true\"", " Included=\"false\"");
                File.WriteAllText(spLookupList, contents);
            }
            catch (Exception e)
            {
                CVSPLogger.DebugLow(MethodInfo.GetCurrentMethod().Name, "Exception processing Lookup manifest {0}", e.Message);
            }                           
        }


        #endregion
    }
}
