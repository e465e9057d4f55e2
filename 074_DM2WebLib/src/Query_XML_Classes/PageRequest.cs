/*
 * Parses a page request XML string into a query id, a result offset and an options value.
 * CreateObject parses and then validates, and ParseXML reads the attributes of the first
 * DM2ContentIndexing_PageRequest element and stops there.
 */
using System;
using System.Xml;
using System.IO;

namespace DM2WebLib.Query_XML_Classes
{
    public class PageRequest
    {
        #region Private Members

        private String _queryId;
        private UInt64 _fromResultOffset;
        private UInt64 _options;

        #endregion

        #region Public Members

        public string QueryId
        {
            get { return this._queryId; }
            set { this._queryId = value; }
        }
        /// <summary>
        /// Zero is stored as 1, so a request for offset 0 and one for offset 1 end up the same;
        /// every other value is kept as given.
        /// </summary>
        public UInt64 FromResultOffset
        {
            get { return this._fromResultOffset; }
            set
            {
                if (value == 0)
                {
                    this._fromResultOffset = 1;
                }
                else
                {
                    this._fromResultOffset = value;
                }
            }
        }
        public UInt64 Options
        {
            get { return _options; }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// A parse error gives null, while a parsed request with an empty query id throws
        /// ApplicationException.
        /// </summary>
        public static PageRequest CreateObject(string xmlString)
        {
            PageRequest req = new PageRequest();

            try
            {
                req.ParseXML(xmlString);
            }
            catch 
            {
                return null;
            }

            if (req.ValidatePrivateData())
            {
                return req;
            }
            else
            {
                throw new ApplicationException(String.Format("Invalid page request {0}", xmlString));
            }
        }

        #endregion

        #region "Xml Parsing Methods"

        public void ParseXML(string xmlString)
        {
            StringReader reader = new StringReader(xmlString);

            XmlTextReader xmlr = new XmlTextReader(reader);
            xmlr.XmlResolver = null;

            bool bPageReqTagFound = false;
            while (xmlr.Read())
            {
                if (xmlr.NodeType == XmlNodeType.Element)
                {
                    if (xmlr.Name == "DM2ContentIndexing_PageRequest")
                    {
                        bPageReqTagFound = true;

                        while (xmlr.MoveToNextAttribute())
                        {
                            switch (xmlr.Name)
                            {
                                case "searchRequestId": QueryId = xmlr.Value; break;
                                // Goes through the property, so "0" is stored as 1; if the
                                // attribute is absent, the field keeps its default of 0. A
                                // negative or non-numeric value throws, which CreateObject turns
                                // into null.
                                case "fromResultOffset": FromResultOffset = UInt64.Parse(xmlr.Value); break;
                                case "options": _options = UInt64.Parse(xmlr.Value); break;
                            }
                        }
                        // Stops at the first request element, so later elements are not read.
                        break;
                    }
                }
            }
            if (!bPageReqTagFound)
            {
                throw new ApplicationException(String.Format("Invalid page request {0}", xmlString));
            }
        }

        #endregion

        internal bool ValidatePrivateData()
        {
            // Only the query id is checked; the offset and options may hold any value.
            if (_queryId == "")
            {
                return false;
            }
            return true;
        }
    }
}
