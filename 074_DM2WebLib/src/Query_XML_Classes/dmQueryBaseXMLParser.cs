using System;
using System.Xml;
using System.IO;
namespace DM2WebLib.Query_XML_Classes
{
    /// <summary>
    /// Template-method parser: checks the element name, reads attributes, then child nodes unless
    /// the element is empty.
    /// </summary>
    public class dmQueryBaseXMLParser : IXMLParser
    {
        #region IXMLParser Members

        protected dmQueryBaseXMLParser()
        {
        }

        /// <summary>
        /// This method parses the xml in the xmlString starting at its first element.
        /// </summary>
        /// <param name="xmlString">An XML that should be parsed.</param>
        /// <param name="thisObjectInstance"></param>
        /// <returns>
        /// <para>True: If there is an XML element and it is parsed successfully.</para>
        /// <para>False: If there is no XML element or it cannot be parsed.</para>
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Is thrown when <paramref name="xmlString"/>
        /// is a null reference or empty string.
        /// </exception>
        public bool ParseXML(string xmlString, ref object thisObjectInstance)
        {
            // Null or empty input throws instead of returning false, unlike input that contains no
            // element.
            if (xmlString == null || xmlString == "")
            {
                throw new ArgumentException("Invalid Argument passed to ParseXML");
            }

            StringReader strr = new StringReader(xmlString);
            XmlTextReader xmlr = new XmlTextReader(strr);
            // Without a resolver the reader does not fetch external entities or DTDs named in the
            // input.
            xmlr.XmlResolver = null;

            while (xmlr.Read())
            {
                if (xmlr.NodeType == XmlNodeType.Element)
                {
                    // Only the first element is parsed; anything after it is ignored.
                    return this.ParseXML(ref xmlr, ref thisObjectInstance);
                }
            }
            return false;
        }

        #endregion

        #region dmQueryBaseXMLParser

        internal virtual bool ParseXML(ref XmlTextReader xmlr, ref object objInstance)
        {
            if (!CheckCorrectNodeType(xmlr))
            {
                return false;
            }

            // Must be read before the attributes are visited, because moving to an attribute
            // changes what IsEmptyElement reports.
            bool isEmptyElement = xmlr.IsEmptyElement;

            if (!this.GetAttributeValues(ref xmlr, ref objInstance))
            {
                return false;
            }

            // An empty element has no end tag, so GetSubNodes would read past the node and into
            // the parent's content.
            if (!isEmptyElement)
            {
                if (!this.GetSubNodes(ref xmlr, ref objInstance))
                {
                    return false;
                }
            }
            
            return true;
        }
        #endregion

        #region virtual methods overridden by child
        protected virtual bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        protected virtual bool GetAttributeValues(ref XmlTextReader xmlr, ref object thisNode)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        protected virtual bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            throw new ApplicationException("Base Class implementation used");


        }

        #endregion
    }
}
