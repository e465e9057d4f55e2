using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("4ED4AC9F-CDDB-441b-9D79-336EB10C4A19")]
    public interface IXMLHelper
    {
        /// <summary>
        /// Parses the string; false reports a failure to load.
        /// </summary>
        bool Load(string sXMLString);

        //getting
        XmlNode GetRootNode();

        /// <summary>
        /// Lets a caller walk the children of a node.
        /// </summary>
        IEnumerator GetChildren(XmlNode Node);

        //setting
        // Creates the root node and must be called first to create sample XML file.
        XmlNode CreateRoot(string sRootName);

        //these are really generic, but its a fine to make a dedictated function for each type of node
        XmlNode AppendChildNode(XmlNode Node, string sTag);

        /// <summary>
        /// Adds a child element holding sValue under Node.
        /// </summary>
        bool CreateChildElement(XmlNode Node, string sTag, string sValue);
        /// <summary>
        /// Sets an attribute on Node.
        /// </summary>
        bool SetAttribute(XmlNode Node, string sAttributeName, string sAttributeValue);

        /// <summary>
        /// Returns the current document serialized as a string.
        /// </summary>
        string getXMLString();
    }
}
