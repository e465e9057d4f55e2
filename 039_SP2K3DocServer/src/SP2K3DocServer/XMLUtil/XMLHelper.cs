/*
 * Wraps a single XmlDocument for COM callers, who build, load, query and serialize it through
 * these members. Load, Loadfile or CreateRoot must run first: they create the document and set the
 * flag that most other members check. Before that, the gated members return null, false or an
 * empty string. Only XmlException is caught, and it becomes one of those same return values.
 * XPathQuery, AddEntry, SaveTofile and SetAttribute use the document without checking the flag, so
 * they also need one of the three setup calls first.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.IO;
using System.Text;

namespace SP2K3DocServer.XMLUtil
{
	#region Interface XMLHelper & OP
	[ClassInterface   ( ClassInterfaceType  . None )]  
	[ComVisible       ( true            )]  
	[Guid             ( "8F6DAA8D-13C6-4a09-99FE-87A334CBF079")]  

    public class XMLHelper :  SPDocInterface.IXMLHelper
	{
		/// <summary>
		/// The document every member works on; Load, Loadfile and CreateRoot replace it.
		/// </summary>
		private XmlDocument m_XMlDoc ;
		/// <summary>
		/// Set only after a successful parse or CreateRoot, and cleared only by Reset.
		/// </summary>
		private bool m_bRootElementCreated ;


		#region Constructor

		public XMLHelper ()
		{
			m_bRootElementCreated = false ;
		}

		#endregion
		
		#region IXMLHelper Members

		
		public XmlNodeList XPathQuery (string sXPathQuery)
		{
			return (m_XMlDoc . SelectNodes (sXPathQuery)) ;
		}

		/// <summary>
		/// Takes the first node matching the XPath in sParentElement and appends an empty element
		/// named sEntry to it. For example, ("/root/items", "item") adds &lt;item/&gt; under the
		/// first items element. It returns null if nothing matches or AppendChildNode fails.
		/// </summary>
		public XmlNode AddEntry (string  sParentElement,
			string sEntry)
		{
			XmlNode xn = null ;

			try
			{
				//Extract the nodelist
				XmlNodeList xnl = m_XMlDoc . SelectNodes (sParentElement) ;
	
				if (xnl . Count == 0)
					return null ;
			
				XmlNode xnP = xnl [0] ;

				xn = AppendChildNode(xnP, sEntry);
			}
			catch (XmlException xmlx)
			{
				string er = xmlx . ToString () ;
				return null ;
			}

			return (xn);
		}

		// Loads the document from an xml string

		[ComVisible( true )]  
		public bool Load (string sXMLString)
		{

			// The document is replaced before the empty-string check, so a call that returns false
			// still discards the earlier content and leaves the flag as it was.
			m_XMlDoc = new XmlDocument ();
			// With no resolver, external DTDs and entities are not fetched while parsing.
			m_XMlDoc.XmlResolver = null;

			if (sXMLString . Length == 0)
				return false ;
			string szXMLStringWithNull = "";

			try
			{

				//  this is a step to get it to escape properly
				byte[] abyte = new byte[1] {0x14};
				System.Text.Encoding enc = System.Text.Encoding.ASCII;
				char[] charBytes = new char[enc.GetCharCount(abyte, 0, abyte.Length)];
				enc.GetChars(abyte, 0, abyte.Length, charBytes, 0);
				string sEncoded = new String(charBytes);
				szXMLStringWithNull = sXMLString.Replace(sEncoded, ";");
				m_XMlDoc.RemoveAll();
				m_XMlDoc.LoadXml(szXMLStringWithNull);
				// Reached only if LoadXml did not throw.
				m_bRootElementCreated = true ;

			}
			catch (XmlException xmlx)
			{
				string er = xmlx.ToString();
				return (false);
			}


			return (true);
		}

		/// <summary>
		/// Same pattern as Load, but reads from a path. Only XmlException is caught, so I/O errors
		/// such as a missing file propagate to the caller.
		/// </summary>
		public bool Loadfile (string sFilename)
		{

			m_XMlDoc = new XmlDocument () ;
			m_XMlDoc.XmlResolver = null;

			if (sFilename . Length == 0)
				return false ;
			
			try 
			{

				m_XMlDoc.RemoveAll() ;
				m_XMlDoc.Load (sFilename) ;

				m_bRootElementCreated = true ;

			}
			catch (XmlException xmlx)
			{
				string er = xmlx.ToString () ;
				return (false) ;
			}

			return(true) ;
		}
		
		/// <summary>
		/// Saves whatever document is current; the flag is not checked.
		/// </summary>
		public bool SaveTofile (string sFilename)
		{
			try {m_XMlDoc.Save (sFilename) ;}
			catch (XmlException xmlx)
			{
				string er = xmlx.ToString () ;
				return false ;
			}
			return true ;
		}


        [ComVisible(true)]
        public XmlNode GetRootNode()
        { 
	  
		    if (!m_bRootElementCreated)
			    return null;
    
		    try
		    {		
			    return (m_XMlDoc.DocumentElement);
		    }
		    catch(XmlException)
		    { 
		    }
		    return null;
	    }


        [ComVisible(true)]
        public IEnumerator GetChildren(XmlNode Node)
        {

            if (!m_bRootElementCreated)
                return null;

            try
            {
                if (!Node.HasChildNodes)
                    return null;

                return (Node.GetEnumerator());
            }
            catch (XmlException)
            {
            }
            return null;
        }

        [ComVisible(true)]
        public XmlNode CreateRoot(string sRootName)
        {
            XmlDeclaration xmldecl;
            XmlElement xmlelem;
            XmlNode rootnode;

            try
            {

                // Once a document exists, its root is returned and sRootName is ignored. For
                // example, after Load("<a/>"), CreateRoot("b") returns the a element.
                if (m_bRootElementCreated)
                {
                    rootnode = m_XMlDoc.DocumentElement;
                    return rootnode;
                }

                m_XMlDoc = new XmlDocument();

               xmldecl = m_XMlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
	 
	           xmlelem = m_XMlDoc.CreateElement(sRootName);		
	   
	           // With no root yet, DocumentElement is null, so InsertBefore appends the
	           // declaration and it ends up ahead of the root.
	           m_XMlDoc.InsertBefore(xmldecl, m_XMlDoc.DocumentElement);

	           m_XMlDoc.AppendChild(xmlelem );
               
               m_bRootElementCreated = true;

                rootnode = xmlelem;
            }
            catch (XmlException)
            {
                rootnode = null;
            }
            return (rootnode);
        }

        [ComVisible(true)]
        public void Reset()
        {
           // Leaves the document in place; the next CreateRoot builds a new one, and gated members
           // fail until then.
           m_bRootElementCreated = false;
        }

        [ComVisible(true)]
        public  XmlNode AppendChildNode(XmlNode Node, string sTag)
        {

            XmlElement xmlelem;

            XmlNode newnode;

            if (!m_bRootElementCreated)
                return null;

            try
            {


                // The element belongs to m_XMlDoc, so Node must come from the same document, or
                // AppendChild throws an ArgumentException that is not caught.
                xmlelem = m_XMlDoc.CreateElement(sTag);

                newnode = Node.AppendChild(xmlelem);
                return (newnode);
            }
            catch (XmlException)
            {
            }
            return null;
        }

        [ComVisible(true)]
        public bool CreateChildElement(XmlNode Node, string sTag, string sValue)
        {
            XmlElement xmlelem;
            XmlText xmltext;
            if (!m_bRootElementCreated)
                return false;
            try
            {
                xmlelem = m_XMlDoc.CreateElement(sTag);
                xmltext = m_XMlDoc.CreateTextNode(sValue);
                // The element is attached before its text is added; both must succeed for true.
                Node.AppendChild(xmlelem);
                xmlelem.AppendChild(xmltext);

                return (true);
            }
            catch (XmlException)
            {
            }
            return false;
        }


        [ComVisible(true)]
        public bool SetAttribute(XmlNode Node,
            string sAttributeName, string sAttributeValue)
        {
            if (Node == null)
                return false;
            try
            {
                XmlNode attrnode;
                // The attribute has no namespace; SetNamedItem replaces any attribute with the
                // same name.
                attrnode = m_XMlDoc.CreateNode(XmlNodeType.Attribute, sAttributeName, "");
                attrnode.Value = sAttributeValue;
                Node.Attributes.SetNamedItem(attrnode);
                return (true);
            }
            catch (XmlException)
            {
            }
            return false;
        }

        [ComVisible(true)]
        public string getXMLString()
        {
            StringWriter sw;
            XmlTextWriter xmlw;
            string sXMLString;
	  
	        if(!m_bRootElementCreated)
		        return "";
	  
	        try
	        {
		        sw = new StringWriter ();
		        // Indented output goes into the StringWriter, and the whole document is written,
		        // including any declaration.
		        xmlw = new XmlTextWriter (sw);
		        xmlw.Formatting = System.Xml.Formatting.Indented;
		        m_XMlDoc.WriteTo (xmlw);
		        sXMLString = sw.ToString ();
	        }
	        catch(XmlException)
	        {
		        sXMLString = "";
	        }
	        return sXMLString;
        }

        #endregion
    }
	#endregion 
}
