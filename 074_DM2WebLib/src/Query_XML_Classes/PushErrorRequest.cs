/*
 * Parses a push-error request XML string into a job id, query id, page size, result offset and
 * search-error option. CreateObject runs ParseXML on the first DM2ContentIndexing_PushErrorRequest
 * element and then ValidatePrivateData, which requires a non-zero job id and a non-empty query id.
 */
using System;
using System.Xml;
using System.IO;

namespace DM2WebLib.Query_XML_Classes
{
    public class PushErrorRequest
    {
        #region Private Members

        private String _queryId;        // Pass 0 for the advance search management interface
        private UInt64 _jobId;
        private UInt64 _pageSize;
        private UInt64 _fromResultOffset;
        /// <summary>
        /// Holds the SearchJobOptionType member parsed from the searchErrors attribute.
        /// </summary>
        private SearchJobOptionType _searchErrors;

        #endregion

        #region Public Members

        /// <summary>
        /// Get/Set  Job Id.
        /// It is initialized to zero.
        /// </summary>
        public UInt64 JobId
        {
            get { return this._jobId; }
            set { this._jobId = value; }
        }

        /// <summary>
        /// For the Advance search management interface, pass zero.
        /// For any other search, pass it an already assigned ot the actual query id.
        /// </summary>
        public string QueryId
        {
            get { return this._queryId; }
            set { this._queryId = value; }
        }

        /// <summary>
        /// Gets the requested number of results to be fetched.
        /// </summary>
        public UInt64 PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>
        /// Get/Set The results fetch offset.
        /// </summary>
        public UInt64 FromResultOffSet
        {
            get { return _fromResultOffset; }
            set { _fromResultOffset = value; }
        }

        /// <summary>
        /// Get/Set Search job option search errors.
        /// </summary>
        public SearchJobOptionType SearchErrors
        {
            get { return _searchErrors; }
            set { _searchErrors = value; }
        }

        #endregion

        /// <summary>
        /// Because _jobId starts at 0, a request without a jobId attribute fails validation.
        /// </summary>
        public PushErrorRequest()
        {
            _jobId = 0;
        }

        #region "Static Methods"

        /// <summary>
        /// Any exception inside ParseXML returns null, including the ones it throws for a bad
        /// searchErrors value. A parsed request that fails validation throws ApplicationException;
        /// for example, XML without jobId parses with job id 0 and is then rejected by throwing.
        /// </summary>
        public static PushErrorRequest CreateObject(string xmlString)
        {
            PushErrorRequest req = new PushErrorRequest();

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
                throw new ApplicationException(String.Format("Invalid push error request {0}", xmlString));
            }
        }

        #endregion

        #region Xml Parsing Methods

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
                    if (xmlr.Name == "DM2ContentIndexing_PushErrorRequest")
                    {
                        bPageReqTagFound = true;

                        while (xmlr.MoveToNextAttribute())
                        {
                            switch (xmlr.Name)
                            {
                                // UInt64.Parse throws on negative or non-numeric text, which ends
                                // the parse; the same holds for fromResultOffset and pageSize.
                                // Unlike in PageRequest, an offset of 0 is stored as 0.
                                case "jobId": _jobId = UInt64.Parse(xmlr.Value); break;
                                case "searchRequestId": _queryId = xmlr.Value; break;
                                case "fromResultOffset": _fromResultOffset = UInt64.Parse(xmlr.Value); break;
                                case "pageSize": _pageSize = UInt64.Parse(xmlr.Value); break;
                                case "searchErrors":
                                    {
                                        UInt16 result;
                                        // The value must be an unsigned 16-bit number smaller than
                                        // the count of SearchJobOptionType names; with three
                                        // names, "2" passes and "3" throws. Only then is the text
                                        // converted by Enum.Parse.
                                        if (!UInt16.TryParse(xmlr.Value, out result))
                                        {
                                            throw new ApplicationException(String.Format("Invalid page request {0}", xmlString));
                                        }
                                        if (result >= Enum.GetNames(typeof(SearchJobOptionType)).Length)
                                        {
                                            throw new ApplicationException(String.Format("Invalid page request {0}", xmlString));
                                        }
                                        _searchErrors = (SearchJobOptionType)Enum.Parse(typeof(SearchJobOptionType), xmlr.Value);
                                        break;
                                    }
                            }
                        }
                        // Only the first request element is read.
                        break;
                    }
                }
            }
            if (!bPageReqTagFound)
            {
                throw new ApplicationException(string.Format("Invalid page request {0}", xmlString));
            }
        }

        #endregion

        #region Internal Methods

        internal bool ValidatePrivateData()
        {
            // A job id of 0 or an empty query id makes the request invalid.
            if (_jobId == 0 || _jobId <= 0 || _queryId == "")
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
