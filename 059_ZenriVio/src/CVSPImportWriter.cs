/*
 * Stages an import on disk: an item is opened as a folder under the import location, its buffers
 * are written as files, and closing it writes the item's manifest. Open picks the item folder, the
 * Write overloads stream buffers into files or into an in-memory manifest, and Close rewrites that
 * manifest and saves it. Either Write overload may be used; the first call to the two-argument
 * overload marks the whole writer as old format, and Close then skips the manifest step. Open,
 * Write and Close share the current-item fields, so calls must run in that order for each item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;

namespace ZenriVio
{
    public class CVSPImportWriter
    {
        /// <summary>
        /// Name of the manifest saved into each item folder by UpdateManifestXML.
        /// </summary>
        private const string MANIFEST_XML_FILE_NAME = "Manifest.xml";
        /// <summary>
        /// Folder under the import location that holds every item whose own folder could not be
        /// created; manifests landing here are merged rather than overwritten.
        /// </summary>
        private const string CV_STAGE_FAILURE_OBJECTS = "CVStageFailureObjects";

        /// <summary>
        /// Root of the staged import; data and settings files from the four-argument Write go
        /// directly here, not into item folders.
        /// </summary>
        private string m_importLocation;
        private string m_currentItemName;
        /// <summary>
        /// Folder of the current item; Open sets it, the two-argument Write extends it with a
        /// numbered subfolder, and UpdateManifestXML saves Manifest.xml into it.
        /// </summary>
        private string m_currentItemDir;
        /// <summary>
        /// Full path of the last data file created by the two-argument Write; Close does not reset
        /// it.
        /// </summary>
        private string m_currentItemPath;

        /// <summary>
        /// Trims the given path and creates it, swallowing any exception, so a writer is built even
        /// when the location cannot be created.
        /// </summary>
        public CVSPImportWriter(string importLocation)
        {
            m_importLocation = importLocation;
            try
            {
                if (CVSPUtils.TrimPath(ref m_importLocation))
                {
                    CVSPLogger.DebugLow(MethodInfo.GetCurrentMethod().Name, "Trimmed Path - [{0}] -> [{1}]", importLocation, m_importLocation);
                }
                
                // Ensure location exists
                Directory.CreateDirectory(m_importLocation);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the shared error object that WriteSPObjectXML and UpdateManifestXML fill on
        /// failure; each failure adds another argument to it, and nothing here resets it.
        /// </summary>
        public CVSPUtilsNamespace.CMessageInfo GetLastImportWriterError()
        {
            return m_lastimportwritererror;
        }


        public string GetImportLocation()
        {
            return m_importLocation;
        }

        /// <summary>
        /// Stores the path as given, without the trimming or folder creation done by the
        /// constructor.
        /// </summary>
        public void SetImportLocation(string importLocation)
        {
            m_importLocation = importLocation;
        }

        public string GetCurrentItemStagedLocation()
        {
            return m_currentItemPath;
        }
        
        /// <summary>
        /// Starts a new item: rejects names that escape the import location, then makes the item
        /// folder, falling back to the shared failure folder when creation throws. An empty name
        /// stages the item in the import location itself.
        /// </summary>
        public bool Open(string objectName)
        {
            // Replace ^N with _
            objectName = objectName.Replace('\u000e', '_');
            if (!IsRelativeToImportLocation(objectName))
            {
                CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Object name [{0}] does not resolve under the import location", objectName);
                return false;
            }
            m_currentItemName = objectName;
            if( objectName.Length > 0)
            {
                // Forward slashes in the object name become backslashes, so "a/b" becomes the
                // nested folder a\b under the import location.
                m_currentItemDir = CVSPUtils.AppendPath(m_importLocation, m_currentItemName.Replace('/', '\\'));
                if (CVSPUtils.TrimPath(ref m_currentItemDir))
                {
                    CVSPLogger.DebugLow(MethodInfo.GetCurrentMethod().Name, "Trimmed Path - [{0}] -> [{1}]", objectName, m_currentItemDir);
                }
                
                // Ensure location exists
                try
                {
                    Directory.CreateDirectory(m_currentItemDir);
                }
                catch
                {
                    //System path length exceeded and SPImport fails. Returning true so that rest of the processing is continued. 
                    GetCVFailureStageLocation();
                }
            }
            else
            {
                // An empty object name means the item shares the root, so its Manifest.xml lands
                // in the import location.
                m_currentItemDir = m_importLocation;
            }
            return true;
        }

        /// <summary>
        /// Redirects the current item to CVStageFailureObjects; if even that folder cannot be
        /// created, the item falls back to the import location root.
        /// </summary>
        private void GetCVFailureStageLocation()
        {
            m_currentItemDir = CVSPUtils.AppendPath(m_importLocation, CV_STAGE_FAILURE_OBJECTS);
            try
            {
                Directory.CreateDirectory(m_currentItemDir); // Ensure location exists
            }
            catch
            {
                m_currentItemDir = m_importLocation;
            }
        }

        /// <summary>
        /// Ends the current item: closes any open file, rewrites and saves the buffered manifest
        /// unless the writer is in old format, then frees the manifest stream and clears per-item
        /// state. Returns false only when the manifest update fails.
        /// </summary>
        public bool Close()
        {
            bool result = true;
            CloseCurrentComponent();
            // Old format is latched by the two-argument Write and never cleared, so once set no
            // later item gets its manifest saved.
            if (m_isOldDataFormat == false)
            {
                if (null != m_currentItemManifestWriter)
                    result = UpdateManifestXML();
            }
            if (null != m_currentItemManifestWriter)
            {
                m_currentItemManifestWriter.Close();
                m_currentItemManifestWriter = null;
            }
            m_currentItemName = "";
            m_currentItemDir = "";
            // Clearing the map keeps buffer names from one item from colliding with the next;
            // m_nextDataFileId is not reset, so data file names stay unique across items.
            m_currentItemFileValueMap.Clear();
            return result;
        }

        /// <summary>
        /// Old-format write: the first call for an item creates a numbered subfolder and data file,
        /// and later calls append to it. For id 10 the file is 10\0000000A.dat under the item
        /// folder, since the folder uses the decimal id and the file name uses hex.
        /// </summary>
        public bool Write(int bufferSize, byte[] buffer)
        {
            // The flag pair makes the first call decide the format for the writer's whole
            // lifetime.
            if(m_isOldDataFormatFlagSet == false)
            {
                m_isOldDataFormatFlagSet = true;
                m_isOldDataFormat = true;
            }
            if (null == m_currentItemFileWriter)
            {
                // We write generic content to logical file names, as "00000001.dat", "00000002.dat" etc...
                int dataFileId = m_nextDataFileId++;
                // m_currentItemDir itself is extended here, so Close's manifest step, if it ran,
                // would target this subfolder.
                m_currentItemDir = CVSPUtils.AppendPath(m_currentItemDir, dataFileId.ToString());
                Directory.CreateDirectory(m_currentItemDir); // ensure path exists
                m_currentItemPath = CVSPUtils.AppendPath(m_currentItemDir, GenerateDataFileName(dataFileId));
                m_currentItemFileWriter = new FileStream(m_currentItemPath, FileMode.Create);
                m_currentItemWriter = m_currentItemFileWriter;
            }
            if (null != m_currentItemWriter)
                m_currentItemWriter.Write(buffer, 0, bufferSize);
            return true;
        }

        /// <summary>
        /// Structured write: a change of buffer type or name closes the previous file and opens a
        /// target for the new buffer, while repeated calls with the same pair append to the same
        /// target. Returns false for a duplicate user-data name within an item or an item name
        /// outside the import location.
        /// </summary>
        public bool Write(CVSPBufferType bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            if (bufferType != m_lastBufferType || bufferName != m_lastBufferName)
            {
                // Buffer type changed. Close off current buffer...
                string logicalFileName = "";
                // Resets the last type and name too, so the values assigned below decide whether
                // the next call continues this buffer.
                CloseCurrentComponent();

                // For UserDataBuffers we need to put the actual file on the file system...
                switch (bufferType)
                {
                    case CVSPBufferType.CVSPUserDataBuffer:
                        // we write generic content to logical file names, as "00000001.dat", "00000002.dat" etc...
                        if (m_currentItemFileValueMap.ContainsKey(bufferName))
                        {
                            CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Data File Id {0} is already allocated for {1}::{2}", m_currentItemFileValueMap[bufferName], m_currentItemName, bufferName); 
                            return false;
                        }
                        // For example, with the counter at 3 the buffer named "Body" is recorded
                        // as "Body" -> "00000003.dat", and the file is created under the import
                        // location root.
                        int dataFileId = m_nextDataFileId++;
                        logicalFileName = GenerateDataFileName(dataFileId);
                        m_currentItemFileValueMap[bufferName] = logicalFileName;
                        break;
                    case CVSPBufferType.CVSPItemNameBuffer:
                        if (!IsRelativeToImportLocation(bufferName))
                        {
                            CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Item name [{0}] does not resolve under the import location", bufferName);
                            return false;
                        }
                        // The buffer name is used directly as a file path relative to the import
                        // location, which is why it must pass IsRelativeToImportLocation first.
                        logicalFileName = bufferName;
                        break;
                    case CVSPBufferType.CVSPManifestXMLBuffer:
                        // manifest.xml always goes to memory, because we need to rewrite it later after mapping dynamic file paths to actual content...
                        if (null == m_currentItemManifestWriter)
                        {
                            m_currentItemManifestWriter = new MemoryStream();
                        }
                        m_currentItemWriter = m_currentItemManifestWriter;
                        break;
                    case CVSPBufferType.CVSPExportSettingsXMLBuffer:
                        logicalFileName = "ExportSettings.xml";
                        break;
                    case CVSPBufferType.CVSPRequirementsXMLBuffer:
                        logicalFileName = "Requirements.xml";
                        break;
                    case CVSPBufferType.CVSPRootObjectMapXMLBuffer:
                        logicalFileName = "RootObjectMap.xml";
                        break;
                    case CVSPBufferType.CVSPSingletonSPObjectXMLBuffer:
                        logicalFileName = "SystemData.xml";
                        break;
                    case CVSPBufferType.CVSPSiteUsersAndGroupsXMLBuffer:
                        logicalFileName = "UserGroup.xml";
                        break;
                    case CVSPBufferType.CVSPViewFormsListXMLBufferType:
                        logicalFileName = "ViewFormsList.xml";
                        break;
                    case CVSPBufferType.CVSPLookupListXMLBufferType:
                        // The counter is static, so lookup list files are numbered 0_, 1_, 2_ and
                        // onward across every writer in the process, not per item.
                        logicalFileName = m_lookupFileSequence.ToString() + "_LookupListMap.xml";
                        m_lookupFileSequence++;
                        break;
                    case CVSPBufferType.CVSPListUniquePermissionsXMLBufferType:
                        logicalFileName = "ListUniquePermissions.xml";
                        break;
                }
                // The manifest case leaves the name empty, so no file is opened and the memory
                // stream chosen above stays the target.
                if (logicalFileName.Length > 0)
                {
                    string itemDataFileName = CVSPUtils.AppendPath(m_importLocation, logicalFileName);
                    m_currentItemFileWriter = new FileStream(itemDataFileName, FileMode.Create);
                    m_currentItemWriter = m_currentItemFileWriter;
                }
                m_lastBufferType = bufferType;
                m_lastBufferName = bufferName;
            }
            if (null != m_currentItemWriter)
                m_currentItemWriter.Write(buffer, 0, bufferSize);
            return true;
        }


        #region privates

        private int m_nextDataFileId = 1;
        private Dictionary<string, string> m_currentItemFileValueMap = new Dictionary<string, string>();
        private Stream m_currentItemWriter = null;
        private MemoryStream m_currentItemManifestWriter = null;    // buffering manifest.xml
        private FileStream m_currentItemFileWriter = null;
        private CVSPBufferType m_lastBufferType = CVSPBufferType.CVSPInvalidBufferType;
        private string m_lastBufferName = "";
        private bool m_isOldDataFormat = false;
        private bool m_isOldDataFormatFlagSet = false;
        private static Int32 m_lookupFileSequence = 0;
        private CMessageInfo m_lastimportwritererror = new CMessageInfo();


        /// <summary>
        /// Closes only the on-disk file; the manifest memory stream stays open until Close so that
        /// later pieces can still append to it.
        /// </summary>
        private void CloseCurrentComponent()
        {
            m_lastBufferType = CVSPBufferType.CVSPInvalidBufferType;
            m_lastBufferName = "";
            if (null != m_currentItemFileWriter)
            {
                m_currentItemFileWriter.Close();
                m_currentItemFileWriter = null;
            }
        }

        /// <summary>
        /// Merges one SPObject node into an SPObjects element: the first child with the same Url
        /// and ObjectType is replaced, or the node is appended when none matches. Children with no
        /// ObjectType attribute never match.
        /// </summary>
        private void UpdateSPObjectsWNode(ref XmlNode spObjectsNode, XmlNode newXmlNode)
        {
            bool bExists = false;

            string sNewUrl = "";
            string sNewObjType = "";

            if (newXmlNode.Attributes["Url"] != null)
                sNewUrl = newXmlNode.Attributes["Url"].Value;
            if (newXmlNode.Attributes["ObjectType"] != null)
                sNewObjType = newXmlNode.Attributes["ObjectType"].Value;

            foreach (XmlNode xmlnode in spObjectsNode.ChildNodes)
            {
                string sCurUrl = "";
                string sCurObjType = "";

                if (xmlnode is XmlWhitespace)
                    continue;
                
                // First check if the objecttype is same since objects and documents of same name can be present in the same list. Second is so that output file is smaller.
                // Check if the url is same. If yes then check the modified time to figure out which one to keep
                if (xmlnode.Attributes["Url"] != null)
                    sCurUrl = xmlnode.Attributes["Url"].Value;

                if (String.Compare(sNewUrl, sCurUrl) != 0)
                    continue;

                if (xmlnode.Attributes["ObjectType"] == null)
                    continue;
                sCurObjType = xmlnode.Attributes["ObjectType"].Value;

                if (String.Compare(sNewObjType, sCurObjType) != 0)
                    continue;

                bExists = true;

                // If modified time attribute is present then check which recent is to be kept
                if (newXmlNode.Attributes["TimeLastModified"] != null)
                {
                    DateTime newTime = DateTime.MinValue;
                    DateTime curTime = DateTime.MinValue;
                    DateTime.TryParse(newXmlNode.Attributes["TimeLastModified"].Value, out newTime);                    
                    
                    if(xmlnode.Attributes["TimeLastModified"] != null)
                        DateTime.TryParse(xmlnode.Attributes["TimeLastModified"].Value, out curTime);

                    if (curTime < newTime)
                        spObjectsNode.ReplaceChild(newXmlNode, xmlnode); 
                }
                else
                {
                    // Without a time on the new node, the newer arrival always wins.
                    spObjectsNode.ReplaceChild(newXmlNode, xmlnode); // Replace the old node
                }
                // Only the first matching child is considered; any later duplicates stay as they
                // are.
                break;
            }

            if(!bExists)
                spObjectsNode.AppendChild(newXmlNode);
        }

        /// <summary>
        /// If failure manifest XML already exists then add the new spobjects xml to it otherwise create it.
        /// </summary>
        private bool WriteSPObjectXML(string failureManifestFile, XmlNode xmlNode)
        {
            string sMethodName = "WriteSPObjectXML";
            try
            {
                XmlDocument failureManifestXmlDoc = new XmlDocument();

                // The XML declaration node is named "xml"; it is skipped so a second declaration
                // is never added inside SPObjects.
                if (xmlNode.Name == "xml")
                    return true;

                // If failure file already exists. We should append to it
                XmlNode spObjectsNode;
                if (File.Exists(failureManifestFile))
                {
                    XmlReaderSettings strictSettings = new XmlReaderSettings();
                    // Character checking is off on both read and write, so characters outside the
                    // XML character range that the manifest carries can round-trip.
                    strictSettings.CheckCharacters = false;
                    using (XmlReader reader = XmlReader.Create(failureManifestFile, strictSettings))
                    {
                        failureManifestXmlDoc.Load(reader);   
                        spObjectsNode = failureManifestXmlDoc["SPObjects"];
                    }
                }
                else
                {
                    spObjectsNode = failureManifestXmlDoc.CreateNode(XmlNodeType.Element, "SPObjects", "urn:deployment-manifest-schema");
                    failureManifestXmlDoc.AppendChild(spObjectsNode);
                }

                // An incoming SPObjects root is flattened into the existing one child by child, so
                // the file keeps a single root with duplicates resolved by UpdateSPObjectsWNode.
                if (xmlNode.Name == "SPObjects")
                {
                    // Update/append existing SPObjects node, because we don't support multiple SPObjects in the same document, so merge them...
                    foreach (XmlNode spObjectNode in xmlNode.ChildNodes)
                    {
                        if (spObjectNode is XmlWhitespace) 
                            continue;
                        XmlNode newSPObjectXmlNode = failureManifestXmlDoc.ImportNode(spObjectNode, true);
                        UpdateSPObjectsWNode(ref spObjectsNode, newSPObjectXmlNode);
                    }
                }
                else
                {
                    // Any other node is appended as is, without the Url and ObjectType duplicate
                    // check.
                    XmlNode el = failureManifestXmlDoc.ImportNode(xmlNode, true);
                    spObjectsNode.AppendChild(el);
                }
                
                // Save the xml document
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.CheckCharacters = false;

                using (XmlWriter xmlwriter = XmlWriter.Create(failureManifestFile, settings))
                {
                    failureManifestXmlDoc.Save(xmlwriter);
                }

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(sMethodName, "Error while writing stage failure spobject XML to {0} - {1}", failureManifestFile, ex.ToString());
                m_lastimportwritererror.MessageID = 452985045;
                m_lastimportwritererror.AddArguments(ex.Message);
                return false;
            }
            return true; 
        }

        /// <summary>
        /// Parses the buffered manifest, replaces FileValue references with generated data file
        /// names, and saves it as Manifest.xml in the item folder. Returns false if parsing, the
        /// replacement or saving throws, or if a FileValue has no mapping.
        /// </summary>
        private bool UpdateManifestXML()
        {
            string fileLocation; // Use this extra variable to prevent trimming of the m_currentItemDirectory everytime

            try
            {
                XmlDocument m_currentItemManifestXmlDoc = new XmlDocument();
                
                // Read contents of the current manifest XML from memory
                m_currentItemManifestWriter.Seek(0, SeekOrigin.Begin);

                XmlReaderSettings strictSettings = new XmlReaderSettings();
                strictSettings.CheckCharacters = false;
                using (XmlReader reader = XmlReader.Create(m_currentItemManifestWriter, strictSettings))
                {
                    m_currentItemManifestXmlDoc.Load(reader);
                    reader.Close();
                }

                // Update content of the current manifest...
                if (m_currentItemFileValueMap.Count > 0)
                {
                    // Mapping runs only when user-data buffers were written; with an empty map,
                    // FileValue attributes are kept unchanged.
                    if (!UpdateManifestXMLDocFileValues(ref m_currentItemManifestXmlDoc, m_currentItemFileValueMap))
                        return false;
                }
                
                // Save the manifest.xml
                fileLocation = Path.Combine(m_currentItemDir, MANIFEST_XML_FILE_NAME);
                CVSPLogger.Debug(MethodInfo.GetCurrentMethod().Name, "Saving manifest xml to {0}", fileLocation);

                // The failure folder is shared by many items, and an existing manifest may belong
                // to another item mapped to the same folder, so both cases merge node by node
                // instead of overwriting. The results of WriteSPObjectXML are not checked here, so
                // this path returns true even when a merge fails.
                if (m_currentItemDir.EndsWith(CV_STAGE_FAILURE_OBJECTS) || File.Exists(fileLocation))
                {
                    foreach (XmlNode spObjectXml in m_currentItemManifestXmlDoc.ChildNodes)
                        WriteSPObjectXML(fileLocation, spObjectXml);
                }
                else
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.CheckCharacters = false;
                    using (XmlWriter xmlwriter = XmlWriter.Create(fileLocation, settings))
                    {
                        m_currentItemManifestXmlDoc.Save(xmlwriter);
                        xmlwriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Exception - {0}", ex.ToString());
                m_lastimportwritererror.MessageID = 452985045;
                m_lastimportwritererror.AddArguments(ex.Message);

                return false;
            }
            return true;
        }


        /// <summary>
        /// Walks each top-level node of the document and stops at the first failure.
        /// </summary>
        private bool UpdateManifestXMLDocFileValues(ref XmlDocument xmldoc, Dictionary<string, string> fileValueMap)
        {
            foreach (XmlNode childNode in xmldoc.ChildNodes)
            {
                if (!UpdateManifestXMLNodeFileValues(childNode, fileValueMap))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Recursively rewrites every FileValue attribute from buffer name to generated file name.
        /// For example, FileValue="Body" becomes "00000003.dat" when the map holds "Body" -&gt;
        /// "00000003.dat". Any FileValue not found in the map makes the whole update fail.
        /// </summary>
        private bool UpdateManifestXMLNodeFileValues(XmlNode xmlNode, Dictionary<string, string> fileValueMap)
        {
            if ((null != xmlNode.Attributes) && (null != xmlNode.Attributes["FileValue"]))
            {
                bool sFlag = false;
                string val = xmlNode.Attributes["FileValue"].Value; //Logical filename like 001.dat

                foreach (string key in fileValueMap.Keys)
                {
                    if (key==val)
                    {
                        xmlNode.Attributes["FileValue"].InnerText = fileValueMap[key]; //Real filename like UserData.dat
                        sFlag = true; // Field already has a logical filename and it has been updated.
                    }
                }

                if (!sFlag) // Field has name pointing to raw data but manifest is not updated
                {
                    CVSPLogger.Error(MethodInfo.GetCurrentMethod().Name, "Manifest for {0} was not updated with new file value for {1}", m_currentItemName, val);
                    return false;
                }

            }

            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                if (!UpdateManifestXMLNodeFileValues(childNode, fileValueMap))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Formats the id as eight upper-case hex digits, so 26 gives "0000001A.dat".
        /// </summary>
        private string GenerateDataFileName(int dataFileId)
        {
            return string.Format("{0:X8}.dat", dataFileId);
        }

        /// <summary>
        /// Accepts a name only if it contains no ':' and none of its '\' or '/' segments is made
        /// solely of spaces and dots with at least two dots. For example, "a/../b" fails on "..",
        /// while "a/./b" and "" pass.
        /// </summary>
        private static bool IsRelativeToImportLocation(string name)
        {
            if (name == null || name.IndexOf(':') >= 0)
                return false;
            foreach (string segment in name.Split('\\', '/'))
            {
                // A single dot gives equal first and last indexes, so "." passes while ".." and ".
                // ." are rejected.
                if (segment.Trim(' ', '.').Length == 0 && segment.IndexOf('.') != segment.LastIndexOf('.'))
                    return false;
            }
            return true;
        }

        #endregion

    }
}
