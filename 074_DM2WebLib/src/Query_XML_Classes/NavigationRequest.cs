/*
 * Parses a navigation request XML string into an object whose values are read-only except for
 * QueryId. CreateObject runs ParseXML and then ValidatePrivateData. ParseXML takes the query id,
 * options, delete flag, branch id and bucket name from the DM2ContentIndexing_NavigationRequest
 * element, and it collects bucket names from any deleteBucketNames element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace DM2WebLib.Query_XML_Classes
{
    public class NavigationRequest
    {
        #region Private Members

        private String _queryId;
        private ulong _options;

        private String _navigationBranchId;        // New xml token navigationBranchId
        private String _bucketName;                // New xml token bucketName for error information
        private bool _delete;                      // New xml token deleteBucket
        private List<String> _deleteBucketList;    // New xml token deleteBucketNames to hold Old & New(bucket name List)
        #endregion

        public string QueryId
        {
            get { return _queryId; }
            set { _queryId = value; }
        }

        public ulong Options
        {
            get { return _options; }
        }

        public String NavigationBranchId
        {
            get { return _navigationBranchId; }
        }

        public string BucketName
        {
            get { return _bucketName; }
        }

        public bool Delete
        {
            get { return _delete; }
        }

        /// <summary>
        /// Stays null unless at least one non-blank bucket name was parsed.
        /// </summary>
        public List<String> DeleteBucketNames
        {
            get { return _deleteBucketList; }
        }
        #region Static Methods

        /// <summary>
        /// Any failure during parsing returns null, including a missing request element or a
        /// non-numeric options value. Parsed data that fails validation throws ApplicationException
        /// instead.
        /// </summary>
        public static NavigationRequest CreateObject(string xmlString)
        {
            NavigationRequest req = new NavigationRequest();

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
                throw new ApplicationException(String.Format("Invalid xml navigation request {0}", xmlString));
            }
        }

        #endregion

        #region Xml Parsing Methods

        public void ParseXML(string xmlString)
        {
            StringReader reader = new StringReader(xmlString);

            XmlTextReader xmlr = new XmlTextReader(reader);
            // With no resolver, the reader does not fetch external resources, such as a DTD named
            // in the document.
            xmlr.XmlResolver = null;

            bool bNavigationReqTagFound = false;
            // The whole document is read without stopping, so if the request element appears more
            // than once, later attributes overwrite earlier ones.
            while (xmlr.Read())
            {
                if (xmlr.NodeType == XmlNodeType.Element)
                {
                    if (xmlr.Name == "DM2ContentIndexing_NavigationRequest")
                    {
                        bNavigationReqTagFound = true;

                        while (xmlr.MoveToNextAttribute())
                        {
                            switch (xmlr.Name)
                            {
                                case "searchRequestId": QueryId = xmlr.Value; break;
                                case "options": _options = ulong.Parse(xmlr.Value); break;
                                // Any non-zero number sets the flag: "2" gives true and "0" gives
                                // false. Non-numeric text throws FormatException.
                                case "deleteBucket": _delete = ulong.Parse(xmlr.Value) != 0 ? true : false; break;
                                case "navigationBranchId": _navigationBranchId = xmlr.Value; break;
                                case "bucketName": _bucketName = xmlr.Value; break;
                            }
                        }
                    }
                    // Every non-blank attribute of this element is taken as a bucket name,
                    // whatever the attribute is called. The blank test trims the value, but the
                    // stored value keeps its spaces.
                    if (xmlr.Name == "deleteBucketNames")
                    {
                        while (xmlr.MoveToNextAttribute())
                        {
                            if (xmlr.Value.Trim().Length > 0)
                            {
                                if (_deleteBucketList == null)
                                {
                                    _deleteBucketList = new List<string>();
                                }
                                _deleteBucketList.Add(xmlr.Value);
                            }
                        }
                    }
                }
            }
            if (!bNavigationReqTagFound)
            {
                throw new ApplicationException(String.Format("Invalid xml navigation request {0}", xmlString));
            }

        }

        #endregion

        internal bool ValidatePrivateData()
        {
            // Rejects an empty query id or an empty branch id.
            if (_queryId == "" || _navigationBranchId == "")
            {
                return false;
            }

            return true;
        }
    }
}
