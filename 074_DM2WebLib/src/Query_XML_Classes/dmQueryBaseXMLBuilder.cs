/*
 * Provides the template for turning a query node tree into XML. The internal BuildXML fixes the
 * order of five steps that each subclass overrides: checking the node type, opening the element,
 * writing attributes, writing children and closing. It stops at the first step that returns false.
 * The string overload wraps this around an in-memory UTF-8 writer, while nested nodes reuse the
 * same writer through BuildChainedXML.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
namespace DM2WebLib.Query_XML_Classes
{
    public class dmQueryBaseXMLBuilder : IXMLBuilder
    {
        #region IXMLBuilder Members

        protected internal dmQueryBaseXMLBuilder()
        {
        }


        public string BuildXML(IdmQueryBase queryStructure)
        {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter xmlw = new XmlTextWriter(ms, Encoding.UTF8);
            // WriteStartDocument is never called, so the output has no XML declaration, only the
            // node's element. A failing step returns null and discards any partial output.
            if (!this.BuildXML(ref xmlw, queryStructure))
            {
                return null;
            }

            // Flushing pushes buffered text into the stream before it is rewound and read back.
            xmlw.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            StreamReader strmr = new StreamReader (ms, Encoding.UTF8);
            String retString = strmr.ReadToEnd();
            return retString.ToString();
        }

        public string BuildXML(IdmResultSetBase resultStructure)
        {
            // Result structures are not handled; this overload always returns null.
            return null;
        }

        #endregion

        #region dmQueryXMLBuilder

        internal bool BuildXML(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            if (!this.CheckCorrectNodeType(queryStructure))
            {
                return false;
            }

            if (!this.StartThisNode(ref xmlw))
            {
                return false;
            }

            // Attributes must be written before children, because the writer only accepts them
            // while the start tag is open.
            if (!this.PopulateThisNode(ref xmlw, queryStructure))
            {
                return false;
            }

            if (!this.PopulateSubNodes(ref xmlw, queryStructure))
            {
                return false;
            }

            if (!this.CloseThisNode(ref xmlw))
            {
                return false;
            }

            xmlw.Flush();
            return true;
        }

        #endregion

        #region virtual methods to be overridden

        protected virtual bool CheckCorrectNodeType(IdmQueryBase queryStructure)
        {
            // Each of the five steps throws ApplicationException here, so a subclass must override
            // all of them.
            throw new ApplicationException("Base Class implementation used");
        }


        protected virtual bool StartThisNode(ref XmlTextWriter xmlw)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        protected virtual bool CloseThisNode(ref XmlTextWriter xmlw)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        protected virtual bool PopulateThisNode(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        protected virtual bool PopulateSubNodes(ref XmlTextWriter xmlw, IdmQueryBase queryStructure)
        {
            throw new ApplicationException("Base Class implementation used");
        }

        #endregion
    }
}
