/*
 * Reads an XML configuration file into memory and edits it to add or remove `appSettings` `add`
 * entries and `SharePoint/SafeControls` `SafeControl` entries. The document is loaded once by
 * `Initialize`, and every later method works on that in-memory `XmlDocument`. Each method that
 * changes the document saves it straight back to the same path. Any write method returns early if
 * the load failed. `SetSkipFlag` and `SetSharePointVersion` change how later writes behave, so
 * call them before the writes. Failures are logged through the inherited `Log` and turned into
 * return codes rather than thrown.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.IO;

class CXmlSharePointDM : CXmlUtil
{
    /// <summary>
    /// Shared by every method. Any method that changes this document writes it back to `m_sXmlFile`
    /// itself, so edits never wait for a separate save step.
    /// </summary>
    private XmlDocument m_xmlDoc;
    private string m_sXmlFile;
    /// <summary>
    /// Stays false (the field default) if loading fails, and every write or lookup method checks it
    /// first.
    /// </summary>
    private bool m_bInitialized;
    /// <summary>
    /// When true, the write methods return 2 without touching the file if the entries they would
    /// add are already present. Otherwise they delete and re-add those entries.
    /// </summary>
    private bool m_bSkipIfDataExists;
    /// <summary>
    /// A value of 2 selects the `DMWebPart` assembly strings; any other value selects the
    /// `DMWebPartV3` strings.
    /// </summary>
    private int m_nSPVersion;
    
    public CXmlSharePointDM(string sXmlFile, string sLogFileName)
        : base(sLogFileName)
    {
        Initialize(sXmlFile);
    }

    /// <summary>
    /// We'll use default Log File name and path.
    /// </summary>
    public CXmlSharePointDM(string sXmlFile)
    {
        Initialize(sXmlFile);
    }

    /// <summary>
    /// Initialize attributes.
    /// </summary>
    public void Initialize(string sXmlFile)
    {
        // Exceptions are caught and only logged. A caller learns of a failed load only through
        // later methods returning their "not initialized" codes.
        XmlException xmlEx = null;
        Exception ex = null;

        m_sXmlFile = sXmlFile;

        Log(string.Format("CXmlSharePointDM(sXmlFile={0})", sXmlFile));
        try
        {
            m_xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            m_xmlDoc.XmlResolver = null;
            m_xmlDoc.Load(m_sXmlFile);
            // The skip flag and version are reset only after a successful `Load`. A caller who
            // changes them must do so after construction.
            m_bSkipIfDataExists = false;
            m_nSPVersion = 2; // intial value..
            m_bInitialized = true;
        }
         catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
        }
    }

    /// <summary>
    /// Write DM2 instance name
    /// </summary>
    public int WriteDM2Instance(string sGalaxyInstance)
    {
        XmlNodeList xmlNodeList = null;
        string addString = null;
        string AssemblyValue = null;

        XmlNode root = null;
        IEnumerator NodeEnum = null;
        XmlNode xmlNode = null;
        bool bNodeFound = false;

        try
        {
            bNodeFound = false;
            Log("CXmlSharePointDM::WriteDM2Instance() started.");

            if (!m_bInitialized)
            {
                Log("CXmlSharePointDM::WriteDM2AssemblyData(): Could n't initialize CXmlSharePointDM()");
                return -1;
            }
            // Only direct children of the root element are searched. An `appSettings` element
            // nested deeper is not found by this method.
            root = m_xmlDoc.DocumentElement;

            string xmlns = root.NamespaceURI;

            xmlNodeList = root.ChildNodes;

            if (xmlNodeList.Count == 0)
            {
                Log("CXmlSharePointDM::WriteDM2AssemblyData(): Node ../appSettings does n't exist");
                return 1;
            }
            else
            {
                NodeEnum = xmlNodeList.GetEnumerator();
                while (NodeEnum.MoveNext())
                {
                    xmlNode = (XmlNode)NodeEnum.Current;
                    // `string.Compare` is case-sensitive here, so an element named `AppSettings`
                    // does not match.
                    if (string.Compare(xmlNode.Name, "appSettings") == 0)
                    {
                        Log("<appSettings> found adding instance name");
                        // The instance name is inserted into raw markup. A value containing a
                        // double quote or `<` makes the markup invalid, so setting `InnerXml`
                        // throws and the method returns -1. The key `INSTANCE_NAME` differs from
                        // the `InstanceName` key used by `WriteAppSettingsData` and
                        // `DeleteDataFromWebConfigFile`, so those methods neither detect nor
                        // remove this entry.
                        AssemblyValue = string.Format(@"<add key=""INSTANCE_NAME"" value=""{0}""/>", sGalaxyInstance);
                        // Setting `InnerXml` re-parses all existing children together with the new
                        // string. The old entries are kept as text, and the `add` element is
                        // appended last. If the same instance is written twice, two identical
                        // entries result.
                        addString = xmlNode.InnerXml;
                        addString += AssemblyValue;
                        xmlNode.InnerXml = addString;
                        m_xmlDoc.Save(m_sXmlFile);
                        bNodeFound = true;
                        // Only the first matching `appSettings` child is modified.
                        break;
                    }
                } // Enum move next.

                if (bNodeFound == false)
                {
                    Log("CXmlSharePointDM::/assemblies (): failed to find <appSettings>");
                    // Not found 
                    return -1;
                }
            }

            Log("CXmlSharePointDM::WriteDM2AssemblyData(): saving xml file");
            m_xmlDoc.Save(m_sXmlFile);

            Log("CXmlSharePointDM::WriteDM2AssemblyData() succeeded.");
            return 0;
        }
        catch (XmlException e)
        {
            Log(e.Message);
            return -1;
        }
         catch (Exception e)
        {
            Log(e.Message);
            return -1;
        }
    }

    /// <summary>
    /// Removes the three keyed `appSettings` entries and the `SafeControl` entries for both
    /// assembly variants, whatever `m_nSPVersion` is. Each `DeleteChildNode` call saves the file
    /// itself if it removed anything. The result is always true; individual delete failures are
    /// only logged.
    /// </summary>
    public bool DeleteDataFromWebConfigFile()
    {
        string DmWebPartV3DllFormatString = null;
        DeleteChildNode("/configuration/appSettings/add", "add", "key", "ClientName");

        DeleteChildNode("/configuration/appSettings/add", "add", "key", "BinDirectory");

        DeleteChildNode("/configuration/appSettings/add", "add", "key", "InstanceName");

        // The formatted assembly name comes back through the `ref` argument. The same variable is
        // reused for the second assembly variant below.
        Module1.GetDllFormattedString("DMWebPart.dll", "DMWebPart, Version={0}, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce", ref DmWebPartV3DllFormatString);
        DeleteChildNode("/configuration/SharePoint/SafeControls/SafeControl", "SafeControl", "Assembly", DmWebPartV3DllFormatString);

        Module1.GetDllFormattedString("DMWebPartV3.dll", "DMWebPartV3, Version={0}, Culture=neutral, PublicKeyToken=491c4c8e1e5b9471", ref DmWebPartV3DllFormatString);
        DeleteChildNode("/configuration/SharePoint/SafeControls/SafeControl", "SafeControl", "Assembly", DmWebPartV3DllFormatString);

        return true;
    }

    public void SetSkipFlag(bool bSkipIfDataExists)
    {
        m_bSkipIfDataExists = bSkipIfDataExists;
    }

    public void SetSharePointVersion(int nSPVersion)
    {
        m_nSPVersion = nSPVersion;
    }


    /// <summary>
    /// Returns 0 after appending a `SafeControl`, 1 if `configuration/SharePoint/SafeControls` is
    /// absent, 2 if skipping because the entry exists, and -1 when not initialized, on the
    /// not-found branch, or on any exception.
    /// </summary>
    public int WriteSafeControlData()
    {
        string addString = null;
        string SafeControlsValue = null;

        string AssemblyValue = null;

        XmlNodeList xmlNodeList = null;

        IEnumerator NodeEnum = null;
        XmlNode xmlNode = null;
        XmlException xmlEx = null;
        Exception ex = null;
         
        try
        {
            Log("CXmlSharePointDM::WriteSafeControlData() started.");
            if (!m_bInitialized)
            {
                Log("CXmlSharePointDM::WriteSafeControlData(): Could n't initialize CXmlSharePointDM()");
                return -1;
            }

            xmlNodeList = m_xmlDoc.SelectNodes("/configuration/SharePoint/SafeControls");
            if (xmlNodeList.Count == 0)
            {
                Log("CXmlSharePointDM::WriteSafeControlData(): Node SharePoint/SafeControls does n't exist");
                return 1;
            }
            else
            {
                // Version 2 uses the `DMWebPart` assembly; every other version uses `DMWebPartV3`.
                // The same choice is repeated below when the element markup is built.
                if (m_nSPVersion == 2)
                {
                    Module1.GetDllFormattedString("DMWebPart.dll", "DMWebPart, Version={0}, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce", ref SafeControlsValue);
                    // `addString` is still null here, so `AssemblyValue` is just the formatted
                    // assembly name. It is compared against the `Assembly` attribute of existing
                    // entries.
                    AssemblyValue = addString + SafeControlsValue;
                }
                else
                {
                    Module1.GetDllFormattedString("DMWebPartV3.dll", "DMWebPartV3, Version={0}, Culture=neutral, PublicKeyToken=491c4c8e1e5b9471", ref SafeControlsValue);
                    AssemblyValue = addString + SafeControlsValue;
                }
                

                // When skipping is off, or no match exists, any existing entry with the same
                // `Assembly` value is removed first. This makes the append below replace the entry
                // rather than duplicate it.
                if ((m_bSkipIfDataExists == true) &&
                    IsChildNodeExists("/configuration/SharePoint/SafeControls/SafeControl", "SafeControl", "Assembly", AssemblyValue) == true)
                {
                    Log("CXmlSharePointDM::WriteSafeControlData(): Node SharePoint/SafeControls already exist");
                    return 2;
                }
                else
                {
                    DeleteChildNode("/configuration/SharePoint/SafeControls/SafeControl", "SafeControl", "Assembly", AssemblyValue);
                }
                Log("CXmlSharePointDM::WriteSafeControlData(): Node /SharePoint/SafeControls already exists");
                NodeEnum = xmlNodeList.GetEnumerator();
                // Only the first `SafeControls` node returned by the XPath query receives the new
                // entry.
                if (NodeEnum.MoveNext())
                {
                    xmlNode = (XmlNode)NodeEnum.Current;
                    // The existing children are taken as markup, the new `SafeControl` string is
                    // concatenated, and the combination is parsed back through `InnerXml`. A
                    // malformed formatted string makes that assignment throw and the method return
                    // -1.
                    addString = xmlNode.InnerXml;
                    // Append the assembly stuff..
                    if (m_nSPVersion == 2)
                    {
                        // SafeControl
                        Module1.GetDllFormattedString("DMWebPart.dll", @"<SafeControl Assembly=""DMWebPart, Version={0}, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce"" Namespace=""DMWebPartNameSpace"" TypeName=""*"" Safe=""True"" />", ref SafeControlsValue);
                        addString += SafeControlsValue;

                    }
                    else
                    {
                        Module1.GetDllFormattedString("DMWebPartV3.dll", @"<SafeControl Assembly=""DMWebPartV3, Version={0}, Culture=neutral, PublicKeyToken=491c4c8e1e5b9471"" Namespace=""DMWebPartNameSpace"" TypeName=""*"" Safe=""True"" />", ref SafeControlsValue);
                        addString += SafeControlsValue;
                    }
                    xmlNode.InnerXml = addString;
                    Log("CXmlSharePointDM::WriteSafeControlData(): saving xml file");
                    m_xmlDoc.Save(m_sXmlFile);
                }
                else
                {
                    Log("CXmlSharePointDM::WriteAppSettingsData(): failed to find <SafeControls>");
                    // Not found 
                    return -1;
                }
            }

            Log("CXmlSharePointDM::WriteSafeControlData() succeeded.");
            return 0;
        }
        catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
            return -1;
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
            return -1;
        }
    }

    /// <summary>
    /// Returns 0 on success, 2 if skipping because all three keys exist, -1 if creating a child
    /// fails, -2 when not initialized, and -3 on an exception.
    /// </summary>
    private int WriteAppSettingsData(string sClientName, string sTargetDir, string sGalaxyInstance)
    {
        XmlNode xmlNode  = null;
        XmlNodeList xmlNodeList  = null;
        XmlException xmlEx = null;
        Exception ex = null;
        IEnumerator NodeEnum = null;
        bool bCreateNode = false;
                    
        try
        {
            bCreateNode = false;
            Log("CXmlSharePointDM::WriteAppSettingsData() started.");

            Log(string.Format("sClientName={0},  sTargetDir={1}, sGalaxyInstance = {2}", sClientName, sTargetDir, sGalaxyInstance));

            if (!m_bInitialized)
            {
                Log("CXmlSharePointDM::WriteAppSettingsData(): Could n't initialize CXmlSharePointDM()");
                return -2;
            }
            Log(string.Format("sClientName={0},  sTargetDir={1}, sGalaxyInstance = {2}", sClientName, sTargetDir, sGalaxyInstance));

            // Skipping needs all three keys to be present. If even one is missing, all three are
            // deleted and rewritten with the new values.
            if ((m_bSkipIfDataExists == true) &&
                IsChildNodeExists("/configuration/appSettings/add", "add", "key", "ClientName") == true &&
                IsChildNodeExists("/configuration/appSettings/add", "add", "key", "BinDirectory") == true &&
                IsChildNodeExists("/configuration/appSettings/add", "add", "key", "InstanceName") == true)
            {
                Log("CXmlSharePointDM::WriteAppSettingsData(): Node configuration/appSettings already exist");
                return 2;
            }
            // first remove it..       


            DeleteChildNode("/configuration/appSettings/add", "add", "key", "ClientName");


            DeleteChildNode("/configuration/appSettings/add", "add", "key", "BinDirectory");

            DeleteChildNode("/configuration/appSettings/add", "add", "key", "InstanceName");

            xmlNodeList = m_xmlDoc.SelectNodes("/configuration/appSettings");
            
            if (xmlNodeList.Count == 0)
            {
                Log("CXmlSharePointDM::WriteAppSettingsData(): Node configuration/appSettings does n't exist");
                // The new `appSettings` element is not yet in the document. `bCreateNode` tells
                // `CreateChldNode` to attach it under the document element.
                xmlNode = (XmlNode)m_xmlDoc.CreateElement("appSettings");
                bCreateNode = true;
            }
            else
            {
                Log("CXmlSharePointDM::WriteAppSettingsData(): Node configuration/appSettings already exists");
                NodeEnum = xmlNodeList.GetEnumerator();
                if (NodeEnum.MoveNext())
                    xmlNode = (XmlNode)NodeEnum.Current;
                else
                {
                    Log("CXmlSharePointDM::WriteAppSettingsData(): failed to find <appSettings>");
                    // Not found 
                    return -1;
                }
            }

            Log("CXmlSharePointDM::WriteAppSettingsData(): Creating Node <add>");
            // Short-circuit evaluation stops at the first failed child, so later keys are not
            // written in that case.
            if (!CreateChldNode(xmlNode, "ClientName", sClientName, bCreateNode) || 
                !CreateChldNode(xmlNode, "BinDirectory", sTargetDir, bCreateNode) || 
                !CreateChldNode(xmlNode, "InstanceName", sGalaxyInstance, bCreateNode))
            {
                Log("CXmlSharePointDM::WriteAppSettingsData(): failed to create child nodes");
                return -1;
            }

            Log("CXmlSharePointDM::WriteAppSettingsData(): saving xml file");
            m_xmlDoc.Save(m_sXmlFile);

            Log("CXmlSharePointDM::WriteAppSettingsData() succeeded.");
            return 0;
        }
        catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
            return -3;
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
            return -3;
        }
    }

    /// <summary>
    /// Despite the parameter name, `sParentNodePath` selects the candidate elements themselves (for
    /// example `/configuration/appSettings/add`). `sElement` then filters those nodes by name.
    /// Returns true if any selected element has an attribute whose name and value both match
    /// exactly. Missing paths, an uninitialized document and exceptions all give false.
    /// </summary>
    private bool IsChildNodeExists(string sParentNodePath, string sElement, string sPropertyName, string sPropertyValue)
    {
        XmlNodeList xmlNodeList = null;

        IEnumerator NodeEnum = null;
        XmlNode xmlNode = null;

        IEnumerator AttributeEnum = null;
        XmlAttributeCollection xmlNodeMap  = null;
        // XmlAttribute
        XmlAttribute xmlAttr = null;
        XmlException xmlEx = null;
        Exception ex = null;
        bool bElementFound = false;
        
        try
        {
            bElementFound = false;
            Log("CXmlSharePointDM::IsChildNodeExists() Started");
            Log(string.Format("sParentNodePath={0}, sElement={1}, sPropertyName={2}", sParentNodePath, sElement, sPropertyName));

            if (!m_bInitialized)
            {
                Log("CXmlSharePointDM::IsChildNodeExists(): Could n't initialize CXmlSharePointDM()");
                return false;
            }

            // The XPath has no namespace prefixes, so it matches only elements in no namespace.
            xmlNodeList = m_xmlDoc.SelectNodes(sParentNodePath);
            if (xmlNodeList.Count == 0)
            {
                Log("CXmlSharePointDM::IsChildNodeExists():  parent path does n't exist");
                return false;
            }


            NodeEnum = xmlNodeList.GetEnumerator();
            while(NodeEnum.MoveNext())
            {
                xmlNode = (XmlNode)NodeEnum.Current;
                if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name.Equals(sElement))
                { // Found given element in configuration file
                    Log("CXmlSharePointDM::IsChildNodeExists() found given element");
                    xmlNodeMap = xmlNode.Attributes;
                    AttributeEnum = xmlNodeMap.GetEnumerator();

                    while(AttributeEnum.MoveNext())
                    {
                        xmlAttr = (XmlAttribute)AttributeEnum.Current;
                        // Name and value comparisons are ordinal and case-sensitive. For example,
                        // `key="clientname"` does not match `ClientName`.
                        if (xmlAttr.Name.Equals(sPropertyName) && xmlAttr.Value.Equals(sPropertyValue))
                        {
                            Log(string.Format("CXmlSharePointDM::DeleteChildNode() given child node exists {0}", xmlAttr.Name) );
                            bElementFound = true;
                            break;
                        } // If Property match
                    } // While AttributeEnum.MoveNext()
                } // If - Element
            }// While - NodeEnum.MoveNext()

            Log("CXmlSharePointDM::IsChildNodeExists() succeeded.");
            return bElementFound;
        }
        catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
            return false;
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Removes every selected element whose named attribute has the given value. The `break` below
    /// leaves only the attribute loop, so the outer loop keeps checking the remaining nodes.
    /// Returns true when nothing matched or the path is absent, and false only when not initialized
    /// or on an exception.
    /// </summary>
    private bool DeleteChildNode(string sParentNodePath, string sElement, string sPropertyName, string sPropertyValue)
    {
        XmlNodeList xmlNodeList = null;
        IEnumerator NodeEnum = null;
        XmlNode xmlNode = null;

        
        IEnumerator AttributeEnum = null;
        XmlAttributeCollection xmlNodeMap = null;
        XmlAttribute xmlAttr = null;
        XmlException xmlEx = null;
        Exception ex = null;
        XmlNode xmlParentNode = null;
        bool bElementFound = false;
        
        try
        {
            bElementFound = false;
            Log("CXmlSharePointDM::DeleteChildNode() Started");
            Log(string.Format("sParentNodePath={0}, sElement={1}, sPropertyName={2}", sParentNodePath, sElement, sPropertyName));

            if (!m_bInitialized)
            {
                Log("CXmlSharePointDM::DeleteChildNode(): Could n't initialize CXmlSharePointDM()");
                return false;
            }

            xmlNodeList = m_xmlDoc.SelectNodes(sParentNodePath);
            if (xmlNodeList.Count == 0)
            {
                Log("CXmlSharePointDM::DeleteChildNode():  parent path does n't exist");
                return true;
            }


            NodeEnum = xmlNodeList.GetEnumerator();
            while(NodeEnum.MoveNext())
            {
                xmlNode = (XmlNode)NodeEnum.Current;
                if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name.Equals(sElement))
                { // Found given element in configuration file
                    Log(string.Format("CXmlSharePointDM::DeleteChildNode() found given element{0}", xmlNode.Name));
                    xmlNodeMap = xmlNode.Attributes;
                    AttributeEnum = xmlNodeMap.GetEnumerator();

                    while(AttributeEnum.MoveNext())
                    {
                        xmlAttr = (XmlAttribute)AttributeEnum.Current;
                        if (xmlAttr.Name.Equals(sPropertyName) && xmlAttr.Value.Equals(sPropertyValue))
                        {
                            Log("CXmlSharePointDM::DeleteChildNode():  removing child node");
                            xmlParentNode = xmlNode.ParentNode;
                            xmlParentNode.RemoveChild(xmlNode);
                            bElementFound = true;
                            break;
                        } // If Property match
                    } // While AttributeEnum.MoveNext()
                } // If - Element
            }// While - NodeEnum.MoveNext()
            // The file is written only when at least one element was removed, so a call that finds
            // nothing leaves the file unchanged.
            if (bElementFound == true)
            {
                Log("CXmlSharePointDM::DeleteChildNode():  saving xml file");
                m_xmlDoc.Save(m_sXmlFile);
            }
            
            Log("CXmlSharePointDM::DeleteChildNode() succeeded.");
            return true;
        }
        catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
            return false;
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
            return false;
        }
    }
   
    /// <summary>
    /// Create child node 
    /// </summary>
    private bool CreateChldNode(XmlNode xmlParentNode, string sKey, string sValue, bool bAppendParentNodeToXmlDoc)
    {
        XmlNode newChildNode  = null;
        XmlAttribute xmlAttr = null;
        XmlException xmlEx = null;
        Exception ex = null;
        
        
        try
        {
            Log("CXmlSharePointDM::CreateChldNode() Started");
            Log(string.Format("xmlParentNode={0},  sKey={1}, sValue = {2}", xmlParentNode.Name, sKey, sValue));

            // The element is created with an empty namespace URI, so it has no namespace.
            newChildNode = m_xmlDoc.CreateNode(XmlNodeType.Element, "add", "");

            xmlAttr = m_xmlDoc.CreateAttribute("key");
            xmlAttr.Value = sKey;
            newChildNode.Attributes.Append(xmlAttr);

            xmlAttr = m_xmlDoc.CreateAttribute("value");
            xmlAttr.Value = sValue;
            newChildNode.Attributes.Append(xmlAttr);

            xmlParentNode.AppendChild(newChildNode);

            // `WriteAppSettingsData` passes true for all three calls when it created the parent.
            // On the second and third calls the parent is already in the tree, and `AppendChild`
            // moves it again rather than adding a copy, so one `appSettings` element remains at
            // the end of the document element.
            if (bAppendParentNodeToXmlDoc == true)
            {
                m_xmlDoc.DocumentElement.AppendChild(xmlParentNode);
            }
        }
        catch (XmlException e)
        {
            xmlEx = e;
            Log(xmlEx.Message);
            return false;
        }
        catch (Exception e)
        {
            ex = e;
            Log(ex.Message);
            return false;
        }

        Log("CXmlSharePointDM::CreateChldNode() succeeded");
        return true;

    }
}
