namespace DM2WebLib.Result_XML_Classes
{
    using System;
    using System.Text;
    using System.Xml;
    using System.IO;
    
    /* DM2 does not suppor Unicode , tanslation of XLM encoding to unicode will be considered to
       be encoding error in systems.xml and systems.csv */


    /// <summary>
    /// For Unicode Support (to avoid translation of XML
    /// encoding from UTF-8 to Unicode), the memory stream should be explictly set to UTF8.
    /// Note that this is a size heavy function 
    /// </summary>
    #region dmResultBaseXMLBuilder
    public class dmResultBaseXMLBuilder : IXMLBuilder
    {
        /// <summary>
        /// Builds XML out of an given class structure
        /// </summary>
        /// <param name="queryStructure">Instance of the class which is to be converted.</param>
        /// <returns>An XML string.</returns>        
        public String BuildXML(IdmQueryBase queryStructure)
        {
            return null;
        }

        /// <summary>
        /// Build the XML out of a class structure.
        /// </summary>
        /// <param name="resultStructure">the structure to make XML out of</param>
        /// <returns>The translated XML in string.</returns>
        public String BuildXML(IdmResultSetBase resultStructure)
        {
            // The writer is set to UTF-8 so the bytes in the stream can be read back with the same
            // encoding before the string is returned.
            MemoryStream ms = new MemoryStream();
			XmlTextWriter xmlw = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
                     
            // Writes the XML declaration with standalone="no".
            xmlw.WriteStartDocument(false);
            // On failure the partial stream is dropped and null is returned, so callers have to
            // check for null.
            if (!this.BuildXML(ref xmlw, resultStructure))
            {
                return null;
            }

            // Without Flush, bytes still buffered in the writer would be missing from the stream
            // that is read back.
            xmlw.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            // The reader must use the writer's encoding. It also drops the UTF-8 byte order mark,
            // so the returned string begins with the declaration.
            StreamReader r = new StreamReader(ms, System.Text.Encoding.UTF8);
            string returnback = r.ReadToEnd();
            return returnback.ToString();
        }

        /// <summary>
        /// Used internally to recursively build the XML. Child classes can reimplement this if they 
        /// want to do thier own checking for the kind of thier node.
        /// </summary>
        /// <param name="resultStructure">The result structure.</param>
        /// <returns>true if the XML was built correctly.</returns>
        internal bool BuildXML(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            // Fixed order of steps: check type, open element, write attributes, write children,
            // close element. Attributes must be written before any child element, because
            // XmlTextWriter refuses attributes once content has been written.
            if (!CheckCorrectNodeType(resultStructure))
            {
                return false;
            }

            if (!StartThisNode(ref xmlw))
            {
                return false;
            }

            if (!PopulateThisNode(ref xmlw, resultStructure))
            {
                return false;
            }

            if (!PopulateSubNodes(ref xmlw, resultStructure))
            {
                return false;
            }

            if (!CloseThisNode(ref xmlw))
            {
                return false;
            }

            // Each nested call flushes, so the stream holds complete output even while building is
            // partway through.
            xmlw.Flush();

            return true;
        }

        /// <summary>
        /// child classes which want to check that the type of thier result structure is correct
        /// can reimplement this 
        /// </summary>
        /// <param name="resultStructure"></param>
        /// <returns></returns>
        protected virtual bool CheckCorrectNodeType(IdmResultSetBase resultStructure)
        {
            // The base versions all return false, so a builder must override every step or its
            // build fails.
            return false;
        }

        /// <summary>
        /// child classes can reimplement this method to do thier own bit.
        /// </summary>
        /// <param name="xmlw">the stream to write the XML to</param>
        /// <returns>true  if the node has been written correctly</returns>
        protected virtual bool StartThisNode(ref XmlTextWriter xmlw)
        {
            return false;
        }

        /// <summary>
        /// child chlasses can reimplement this
        /// </summary>
        /// <param name="xmlw">the stream to write the XML to</param>
        /// <returns>true if the node was written correctly.</returns>
        protected virtual bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            return false;
        }

        protected virtual bool PopulateThisNode(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            return false;
        }

        protected virtual bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmResultSetBase resultStructure)
        {
            return false;
        }
    }
    #endregion

    #region dmResultBaseXMLParser

    public class dmResultBaseXMLParser : IXMLParser
    {
        /// <summary>
        /// Protected, so only a subclass that supplies the three override methods can be created.
        /// </summary>
        protected dmResultBaseXMLParser()
        {
        }

        public bool ParseXML(string xmlString, ref object thisObjectInstance)
        {
            // Null or empty input throws. Input that holds no element returns false.
            if( xmlString == null || xmlString == "")
            {
                throw new ArgumentException("Invalid Argument passed to ParseXML");
            }

            StringReader xmlS = new StringReader(xmlString);
            XmlTextReader xmlr = new XmlTextReader(xmlS);
            // With no resolver, external entities and DTDs are not fetched while parsing.
            xmlr.XmlResolver = null;

            // need to account for cases where there is no whitespace between the xml at the start
            bool XMLElementFound = false; // set this to true, if there is an element in the xmlString. Needed for checking
            // Skips the declaration, whitespace and comments, then hands only the first element to
            // the typed parser. Anything after that element is never read.
            while (xmlr.Read())
            {
                if (xmlr.NodeType == XmlNodeType.Element)
                {
                    XMLElementFound = true;
                    return ParseXML(ref xmlr, ref thisObjectInstance);
                }

            }
            if (!XMLElementFound)
            {
                return false;
            }
            
            return true;
        }

        internal virtual bool ParseXML(ref XmlTextReader xmlr, ref Object objInstance)
        {
            if (!CheckCorrectNodeType(xmlr))
            {
                return false;
            }

            // Must be read before GetAttributeValues, because moving through attributes changes
            // which node the reader is on. Without children there is no end tag, and GetSubNodes
            // would read past the element.
            bool isEmpty = xmlr.IsEmptyElement;
            if (!GetAttributeValues(ref xmlr, ref objInstance))
            {
                return false;
            }
            
            if (!isEmpty)            
            {
                if (!GetSubNodes(ref xmlr, ref objInstance))
                {
                    return false;
                }                
            }

            return true;
            
        }

        protected virtual bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            // The base versions throw rather than return false, so a parser that forgets an
            // override fails loudly.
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


    }

    #endregion


}
