/*
 * Wraps an XmlDocument loaded from a file for querying and editing, or an XmlTextWriter that
 * streams a new file, depending on which constructor runs. Lookups search elements by tag name or
 * XPath and treat element content starting with "<" as child markup rather than text. In write
 * mode the constructor opens the root element, the Append methods write inside it, and EndDoc must
 * come last to close the root and the file. SetNode chooses the current node that
 * SetNodeAttribute, AppendAttribute, RemoveAttribute and AppendToParent act on, so it must be
 * called before them. Constructor failures are logged through the CXmlUtil base and not thrown.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;

/// <summary>
/// Holds one attribute name together with its value.
/// </summary>
internal class stAttributeSet
{
    // Fields
    public string sAttribute;
    public string sValue;
}

class CXmlHandler : CXmlUtil
{
    // Fields
    private XmlDocument m_xmlDoc;
    /// <summary>
    /// Current node chosen by SetNode; it stays null until SetNode is called.
    /// </summary>
    private XmlNode m_xmlNode;
    /// <summary>
    /// Result list of the latest lookup, overwritten by every query method.
    /// </summary>
    private XmlNodeList m_xmlNodeList;
    /// <summary>
    /// Set only by the two-argument constructor; AppendNode, AppendTextNode and EndDoc depend on
    /// it.
    /// </summary>
    private XmlTextWriter m_xmlWriter;
    private XmlElement m_xmlElement;
    private XmlAttribute m_xmlAttr;
    private IEnumerator m_ieNodeList;
    /// <summary>
    /// Path that SetNodeData saves back to after a change.
    /// </summary>
    private string m_sXMLFile;
    private string m_sLastError;

    // Constructors
    public CXmlHandler(string sXmlFile) : base()
    {
        this.m_sXMLFile = sXmlFile;
        this.Log(string.Format("CXmlHandler(sXmlFile={0})", sXmlFile));
        try
        {
            this.m_xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the file loads.
            this.m_xmlDoc.XmlResolver = null;
            // The document is created before Load runs, so if loading throws, an empty document
            // remains and later lookups find nothing.
            this.m_xmlDoc.Load(this.m_sXMLFile);
        }
        catch (XmlException xmlException)
        {
            this.Log(xmlException.Message);
        }
        catch (Exception exception)
        {
            this.Log(exception.Message);
        }
    }
    public CXmlHandler(string sXmlFile, string sRootElement) : base()
    {
        TextWriter writer = null;
        this.m_sXMLFile = sXmlFile;
        this.Log(string.Format("CXmlHandler(sXmlFile={0})", sXmlFile));
        try
        {
            this.m_xmlDoc = new XmlDocument();
            // StreamWriter creates the file or overwrites an existing one.
            writer = new StreamWriter(sXmlFile);
            this.m_xmlWriter = new XmlTextWriter(writer);
            this.m_xmlWriter.Formatting = Formatting.Indented;
            // The root element stays open until EndDoc writes its closing tag.
            this.m_xmlWriter.WriteStartElement(sRootElement);
        }
        catch (XmlException xmlException)
        {
            this.Log(xmlException.Message);
        }
        catch (Exception exception)
        {
            this.Log(exception.Message);
        }
    }

    public void CreateXmlHeader()
    {
        this.m_xmlDoc.CreateXmlDeclaration("1.0", "UTF-16", "yes");
    }

    public bool AppendNode(string sNode, string sValueName, string sData)
    {
        this.m_xmlWriter.WriteStartElement(sNode);
        // Writes a self-contained element with one attribute; for example, ("Item", "name", "x")
        // produces <Item name="x" />.
        this.m_xmlWriter.WriteAttributeString(sValueName, sData);
        this.m_xmlWriter.WriteEndElement();
        return true;
    }

    public bool AppendNode(string sNode)
    {
        // The element is left open, so anything written afterwards nests inside it.
        this.m_xmlWriter.WriteStartElement(sNode);
        return true;
    }

    public bool AppendTextNode(string sNode, string sData)
    {
        this.m_xmlWriter.WriteStartElement(sNode);
        // WriteString escapes markup characters, so the data is stored as text.
        this.m_xmlWriter.WriteString(sData);
        this.m_xmlWriter.WriteEndElement();
        return true;
    }

    /// <summary>
    /// For each element named sElement, every attribute must match a name/value pair at the same
    /// index in the two lists. The first attribute without a match stops the check for that
    /// element. Pairs in the lists that the element lacks are not required. For example, &lt;P
    /// a="1" b="2"/&gt; matches the lists [a,b,c] and [1,2,3], but not [a] and [1], because b finds
    /// no pair. An element with no attributes leaves bFound false.
    /// </summary>
    public bool IsChildNodeExists(string sParentNodePath, string sElement, ArrayList arPropertyName, ArrayList arPropertyValue)
    {
        try
        {
            bool bFound = false;
            this.Log("CXmlHandler::IsChildNodeExists() Started");
            this.m_xmlNodeList = this.m_xmlDoc.GetElementsByTagName(sElement);
            for (int i = 0; i < this.m_xmlNodeList.Count; i++)
            {
                XmlNode node = this.m_xmlNodeList.Item(i);
                if ((node.NodeType == XmlNodeType.Element) && node.Name.Equals(sElement))
                {
                    this.Log("CXmlHandler::IsChildNodeExists() found given element");
                    XmlAttributeCollection attributes = node.Attributes;
                    IEnumerator attributeEnumerator = attributes.GetEnumerator();
                    while (attributeEnumerator.MoveNext())
                    {
                        // Reset for each attribute, so bFound ends true only if the last attribute
                        // checked, and therefore every attribute, found a pair.
                        bFound = false;
                        XmlAttribute attribute = (XmlAttribute)attributeEnumerator.Current;
                        IEnumerator nameEnumerator = arPropertyName.GetEnumerator();
                        IEnumerator valueEnumerator = arPropertyValue.GetEnumerator();
                        // Both lists advance together, and the walk ends at the shorter one.
                        while (nameEnumerator.MoveNext() && valueEnumerator.MoveNext())
                        {
                            string sName = (string)nameEnumerator.Current;
                            string sValue = (string)valueEnumerator.Current;
                            if (attribute.Name.Equals(sName) && attribute.Value.Equals(sValue))
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            break;
                        }
                    }
                    if (bFound)
                    {
                        this.Log("CXmlHandler::IsChildNodeExists() given child node exists");
                        break;
                    }
                }
            }
            this.Log("CXmlHandler::IsChildNodeExists() succeeded.");
            return bFound;
        }
        catch (XmlException xmlException)
        {
            this.Log(xmlException.Message);
            return false;
        }
        catch (Exception exception)
        {
            this.Log(exception.Message);
            return false;
        }
    }

    public bool GetNodeData(string sNode, ref string sData)
    {
        // Returns the first element whose content is non-empty text, skipping empty elements and
        // elements that hold child markup.
        this.m_xmlNodeList = this.m_xmlDoc.GetElementsByTagName(sNode);
        for (int i = 0; i < this.m_xmlNodeList.Count; i++)
        {
            // The found text reaches the caller through sData; on a false result sData may hold a
            // skipped element's content.
            sData = this.m_xmlNodeList[i].InnerXml;
            if ((sData.Length == 0) || this.IsNode(sData))
            {
                continue;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends the content of every text-only element to the caller's list without clearing it
    /// first. The count check covers the whole list, so a list that arrived non-empty gives true
    /// even when nothing was added.
    /// </summary>
    public bool GetNodeData(string sNode, ArrayList arrayList)
    {
        this.m_xmlNodeList = this.m_xmlDoc.GetElementsByTagName(sNode);
        for (int i = 0; i < this.m_xmlNodeList.Count; i++)
        {
            string sData = this.m_xmlNodeList[i].InnerXml;
            if ((sData.Length == 0) || this.IsNode(sData))
            {
                continue;
            }
            arrayList.Add(sData);
        }
        if (arrayList.Count == 0)
        {
            return false;
        }
        return true;
    }
    public bool SetAttribute(XmlNode xmlNode, string sAttribute, string sValue)
    {
        // The attribute is created by m_xmlDoc, so it belongs to the same document as the nodes it
        // is appended to.
        this.m_xmlAttr = this.m_xmlDoc.CreateAttribute(sAttribute);
        this.m_xmlAttr.Value = sValue;
        xmlNode.Attributes.Append(this.m_xmlAttr);
        return true;
    }

    /// <summary>
    /// Acts on the node set by SetNode.
    /// </summary>
    public bool SetNodeAttribute(string sAttribute, string sValue)
    {
        this.m_xmlAttr = this.m_xmlDoc.CreateAttribute(sAttribute);
        this.m_xmlAttr.Value = sValue;
        this.m_xmlNode.Attributes.Append(this.m_xmlAttr);
        return true;
    }

    public bool SetNode(XmlNode xmlNode)
    {
        this.m_xmlNode = xmlNode;
        return true;
    }

    /// <summary>
    /// Among the nodes the XPath selects, returns the first element that has an attribute with
    /// exactly this name and value; for example, ("//Item", "id", "7") returns the first Item whose
    /// id is 7.
    /// </summary>
    public XmlNode SelectSingleNode(string sXPath, string sAttribute, string sValue)
    {
        try
        {
            // An invalid expression throws XPathException, which is not an XmlException, so the
            // general catch handles it and returns null.
            this.m_xmlNodeList = this.m_xmlDoc.SelectNodes(sXPath);
            for (int i = 0; i < this.m_xmlNodeList.Count; i++)
            {
                XmlNode node = this.m_xmlNodeList.Item(i);
                if (node.NodeType == XmlNodeType.Element)
                {
                    for (int j = 0; j < node.Attributes.Count; j++)
                    {
                        if (sAttribute.Equals(node.Attributes.Item(j).Name) && sValue.Equals(node.Attributes.Item(j).Value))
                        {
                            return node;
                        }
                    }
                }
            }
            // When no element carries the attribute and value, no node is returned.
            return null;
        }
        catch (XmlException xmlException)
        {
            this.Log(xmlException.Message);
            return null;
        }
        catch (Exception exception)
        {
            this.Log(exception.Message);
            return null;
        }
    }

    public XmlNode SelectSingleNode(string sXPath)
    {
        // No catch here: expression errors propagate to the caller, and a query that matches
        // nothing returns null.
        return this.m_xmlDoc.SelectSingleNode(sXPath);
    }

    public XmlAttribute CreateAttribute(string sName)
    {
        return this.m_xmlDoc.CreateAttribute(sName);
    }

    public bool AppendAttribute(XmlAttribute m_xmlAttr)
    {
        this.m_xmlNode.Attributes.Append(m_xmlAttr);
        return true;
    }

    public bool RemoveAttribute(XmlAttribute m_xmlAttr)
    {
        this.m_xmlNode.Attributes.Remove(m_xmlAttr);
        return true;
    }

    public bool Save(string sXmlFile)
    {
        this.m_xmlDoc.Save(sXmlFile);
        return true;
    }

    public XmlNode CreateElementNode(string sName)
    {
        // The node is created with an empty namespace and stays detached until it is appended
        // somewhere, for example by SetNode followed by AppendToParent.
        return this.m_xmlDoc.CreateNode(XmlNodeType.Element, sName, "");
    }

    public bool AppendToParent(XmlNode parentNode)
    {
        parentNode.AppendChild(this.m_xmlNode);
        return true;
    }

    /// <summary>
    /// Replaces the content of the first text-only element whose content equals sExistingData, and
    /// writes the file only when a replacement happened. For example, with
    /// &lt;Name&gt;old&lt;/Name&gt;, ("Name", "old", "new") changes it to
    /// &lt;Name&gt;new&lt;/Name&gt; and saves.
    /// </summary>
    public bool SetNodeData(string sNode, string sExistingData, string sNewData)
    {
        bool bChanged = false;
        this.m_xmlNodeList = this.m_xmlDoc.GetElementsByTagName(sNode);
        for (int i = 0; i < this.m_xmlNodeList.Count; i++)
        {
            string sData = this.m_xmlNodeList[i].InnerXml;
            if ((sData.Length == 0) || this.IsNode(sData))
            {
                continue;
            }
            if (sData.Equals(sExistingData))
            {
                // Assigning InnerXml parses sNewData as markup, so any tags in it become child
                // nodes and malformed markup throws.
                this.m_xmlNodeList[i].InnerXml = sNewData;
                bChanged = true;
                break;
            }
        }
        if (bChanged)
        {
            // Saves to the path given to the constructor, not to a path passed to Save.
            this.m_xmlDoc.Save(this.m_sXMLFile);
        }
        return bChanged;
    }

    public bool EndDoc()
    {
        // Closes the root element opened by the constructor, then flushes and closes the writer;
        // the writer cannot be used after this.
        this.m_xmlWriter.WriteEndElement();
        this.m_xmlWriter.Flush();
        this.m_xmlWriter.Close();
        return true;
    }

    public void LogMsg(string sMessage)
    {
        this.Log(sMessage);
    }

    private bool IsNode(string sData)
    {
        // Only the first character is tested, so "a<b" counts as text.
        return sData.StartsWith("<");
    }
}
