/*
 * Holds the summary of one search run: the query id, keywords, hit counts, timing, paging offset
 * and size, a search hint and the names of the buckets applied. It may own several Navigator
 * children. Its overrides accept Navigator as the only child type, report it as repeatable and
 * exempt from the uniqueness check, and treat it as optional. ProccessingInformationXMLBuilder and
 * ProccessingInformationXMLParser are the writer and reader it hands out.
 */
namespace DM2WebLib.Result_XML_Classes
{
    using System;
    using System.Collections.Generic;

    [Serializable()]
    public class ProccessingInformation : dmResultBase
    {
        private string _queryId;
        private string _keywordstring;
        private UInt64 _totalHits;
        private UInt64 _samplingHits;
        /// <summary>
        /// Despite the name, this holds milliseconds: it is set through TimeTakeninMilliSeconds and
        /// divided by 1000 when read.
        /// </summary>
        private UInt64 _timeTakenSeconds;
        private UInt64 _fromResultOffset;
        private UInt64 _pageSize;
        private string _searchHint;
        /// <summary>
        /// Created once in the constructor and exposed only through a getter, so callers add names
        /// to this list directly.
        /// </summary>
        private List<string> _appliedBuckets; // list of applied bucket names

        public string QueryId
        {
            get
            {
                return _queryId;
            }
            set
            {
                _queryId = value;
            }
        }

        public string KeyWordString
        {
            get
            {
                return _keywordstring;
            }
            set
            {
                _keywordstring = value;
            }
        }
        public UInt64 TotalHits
        {
            get
            {
                return _totalHits;
            }
            set
            {
                _totalHits = value;
            }
        }

        /// <summary>
        /// Converts the stored milliseconds to seconds: 2500 stored gives 2.5.
        /// </summary>
        public double TimeTakenInSeconds
        {
            get
            {
                return _timeTakenSeconds / 1000.0;
            }
        }

        /// <summary>
        /// Set the time taken in miliseconds
        /// </summary>
        public UInt64 TimeTakeninMilliSeconds
        {
            // Write-only; the value can be read back only in seconds, through TimeTakenInSeconds.
            set
            {
                _timeTakenSeconds = value;
            }
        }

        public UInt64 FromResultOffset
        {
            get
            {
                return _fromResultOffset;
            }
            set
            {
                _fromResultOffset = value;
            }
        }

        public UInt64 PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        public string SearchHint
        {
            get
            {
                return _searchHint;
            }
            set
            {
                _searchHint = value;
            }
        }
        public UInt64 SamplingHits
        {
            get
            {
                return _samplingHits;
            }
            set
            {
                _samplingHits = value;
            }
        }

        public List<string> AppliedBuckets
        {
            get
            {
                return _appliedBuckets;
            }          
        }

        public ProccessingInformation()
        {
            // Starts as an empty string, which ValidatePrivateData rejects until a real id is
            // assigned.
            _queryId = "";
            _keywordstring = null;
            _totalHits = 0;
            _samplingHits = 0;
            _timeTakenSeconds = 0;
            _fromResultOffset = 0;
            _pageSize = 0;
            _searchHint = null;
            _appliedBuckets = new List<string>();
        }

        protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new ProccessingInformationXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new ProccessingInformationXMLParser();
            return true;
        }   

        protected override bool ValidatePrivateData()
        {
            // A null or empty query id fails validation.
            if ((_queryId == null) || (_queryId.Length <= 0))
            {
                return false;
            }
            return true;
        }

        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
        {
            // Only a Navigator child, matched by type name ignoring case, is acceptable; the
            // modifyRequest flag is not consulted.
            if (resultStructure.GetType().ToString().Equals(typeof(Navigator).ToString(),StringComparison.InvariantCultureIgnoreCase))
            {
                return ValidationReturnTypes.acceptable;
            }
            return ValidationReturnTypes.error;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // Both branches return true, so every child type is optional.
            if (nodeType.ToString().Equals(typeof(Navigator).ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return true;
        }

        protected override bool CheckUniqueNodeAlreadyPresent(string typeName)
        {
            // Navigator is exempt from the uniqueness check so that several can be attached; other
            // type names defer to the base rule.
            if (typeName == typeof(Navigator).ToString())
            {
                // navigator is not a unique Object so return false
                return false; 
            }
            return base.CheckUniqueNodeAlreadyPresent(typeName);
        }

        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // Navigator is the only type reported as one that may occur more than once.
            if (nodeTypeString == typeof(Navigator).ToString())
            {
                return true;
            }
            return false;
        }     
    }
}
