/*
 * Holds the shared search parameters of a request (keywords, paging, size range, sorting, client,
 * filter, job and tag lists) and reads them from a cFieldsAllUsers XML element. The parser's
 * GetAttributeValues maps the element's attributes onto CommonFields properties. Its GetSubNodes
 * then reads child elements and feeds their values to the Insert methods until the matching end
 * tag. List fields start null and are created on first insert, and most setters are left unchanged
 * when the input text does not parse or match. The keyword text is kept both raw and passed
 * through FQL.FilterInvalidFQLString, so the IsRawQuery flag can switch between the two at any
 * time.
 */
using Pelvevel.Utils;
namespace DM2WebLib.Query_XML_Classes
{
    using DM2WebLib.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    public class CommonFields : dmQueryBase
    {
        private string _fqUserName;
        private string _keywordString;
        /// <summary>
        /// Boxed ulong client ids; stays null until InsertClient runs, which is why Clients can
        /// return null.
        /// </summary>
        private ArrayList _clientList = null;
        /// <summary>
        /// Filter strings, checked for duplicates ignoring case; null until InsertFilter runs.
        /// </summary>
        private ArrayList _filterList = null;
        /// <summary>
        /// Boxed ulong iDA values; null until InsertIDA runs.
        /// </summary>
        private ArrayList _iDAList = null;
        private bool _isRawQuery = false;
        /// <summary>
        /// Unfiltered copy of the last KeyWords value, kept so IsRawQuery can recompute
        /// _keywordString whenever the flag changes.
        /// </summary>
        private string _origKeywordString = null;
        private SearchDataResidingOn _searchdata;
        private string _queryId;
        private FastRequestSource _querySource;
        private SortDirection _sortDirection;
        private SortFields _sortByField;
        private ulong _pageSize;
        private ulong _options;
        private ulong _samplingIncrement;
        private ulong _sizeRangeMaximum;
        /// <summary>
        /// True once a nonzero MaximumFileSize has been assigned; assigning zero later does not
        /// clear it.
        /// </summary>
        private bool _sizeRangeMaxSpecified;
        private ulong _sizeRangeMinumum;
        /// <summary>
        /// True once MinumumFileSize has been assigned, even with zero.
        /// </summary>
        private bool _sizeRangeMinSpecified;
        private ulong _startoffset;
        private bool _searchHintRequired;

        private QueryType _queryType;

        /// <summary>
        /// Search job ids kept as text; ids from InsertSearchJobId are stored in decimal form.
        /// </summary>
        private List<string> _searchJobIdList = null;
        private SearchJobOptionType _searchJobOption;

        private List<string> _searchWithinResultsList;

        private string _previousQuery;
        private string _queryLanguage;
        /* #### Tags and TagUsers - BEGIN #### */
        private List<string> _tagList;
        private List<string> _TagUserPairList;
        
        private IntraFieldRelationOperator _tagListOperator;
        private IntraFieldRelationOperator _TagUserPairOperator;
        /* #### Tags and TagUsers - END #### */
        /* #### Tags and TagUsers - BEGIN #### */
        public IntraFieldRelationOperator TagOperator
        {
            get { return _tagListOperator; }
            set { _tagListOperator = value; }
        }
        public IntraFieldRelationOperator TagUserPairOperator
        {
            get{ return _TagUserPairOperator;}
            set{_TagUserPairOperator = value;}
        }

        /// <summary>
        /// Created on first read, so unlike Clients, iDAs and Filters this never returns null; the
        /// stored list itself is returned, so callers can add to it directly without going through
        /// InsertTag.
        /// </summary>
        public List<string> TagList
        {
            get
            {
                if (_tagList == null)
                {
                    _tagList = new List<string>();
                }
                return _tagList;
            }

        }
        /// <summary>
        /// Same lazy creation as TagList, for the tag-user pair strings.
        /// </summary>
        public List<string> TagUserPairList
        {
            get
            {
                if (_TagUserPairList == null)
                {
                    _TagUserPairList = new List<string>();
                }
                return _TagUserPairList;
            }
        }
        /* #### Tags and TagUsers - END #### */

        public ulong[] Clients
        {
            // Returns null before the first InsertClient; otherwise a new ulong array copied from
            // the list, so changing the array does not change the stored clients.
            get
            {
                if (_clientList == null)
                    return null;
                else
                    return (_clientList.ToArray(typeof(ulong)) as ulong[]);
            }
        }

        /// <summary>
        /// Same as Clients, for the iDA list: null before the first InsertIDA, otherwise a fresh
        /// copy.
        /// </summary>
        public ulong[] iDAs
        {
            get
            {
                if (_iDAList == null)
                    return null;
                else
                    return (_iDAList.ToArray(typeof(ulong)) as ulong[]);
            }
        }


        /// <summary>
        /// Null before the first InsertFilter, otherwise a fresh string array copy of the filters.
        /// </summary>
        public string[] Filters
        {
            get
            {
                if (_filterList == null)
                    return null;
                else
                    return (_filterList.ToArray(typeof(string)) as string[]);
            }
        }

        /// <summary>
        /// Defaults are page size 10 and sampling increment 1; both size-range flags start false so
        /// an unset bound can be told apart from a zero bound.
        /// </summary>
        public CommonFields()
        {
            _sizeRangeMinSpecified = false;
            _sizeRangeMaxSpecified = false;
            _pageSize = 10;
            _samplingIncrement = 1;
        }

        /// <summary>
        /// Accepts only a SearchAppTypes child, compared by full type name; any other child type is
        /// reported as error.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            if (queryStructure.GetType().ToString() == typeof(SearchAppTypes).ToString())
            {
                return ValidationReturnTypes.acceptable;
            }
            else
                return ValidationReturnTypes.error;
        }

        /// <summary>
        /// Supplies the writer for this node, returning true with a new CommonFieldsXMLBuilder.
        /// </summary>
        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new CommonFieldsXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Supplies the reader for this node, returning true with a new CommonFieldsXMLParser.
        /// </summary>
        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new CommonFieldsXMLParser();
            if (xmlParser != null)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Checks the size range. A minimum above the maximum is accepted only when the maximum is
        /// 0, which therefore acts as no upper bound: min 100 with max 0 passes, min 100 with max
        /// 50 fails, min 50 with max 100 passes.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            if (MinumumFileSize > MaximumFileSize)
            {
                if (MaximumFileSize == 0)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// No child element type may repeat under this node.
        /// </summary>
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }

        /// <summary>
        /// The SearchAppTypes child may be left out; every other type is treated as required.
        /// </summary>
        internal override bool IsOptionalSubNode(Type nodeType)
        {
            if (nodeType.ToString() == typeof(SearchAppTypes).ToString())
            {
                return true;
            }
            else
                return false;
        }

        /////////////////////////////////////////////////////////////////
        private bool Insert(ref ArrayList itemList, ulong item)
        {
            // Linear scan for an equal value: on a duplicate it returns false and leaves the list
            // unchanged, otherwise it appends and returns true. Each element is unboxed as ulong,
            // so the list must hold only ulong values, which is the case for the lists filled by
            // InsertClient and InsertIDA.
            bool found = false;

            foreach (ulong listItem in itemList)
            {
                found = (listItem == item);
                if (found)
                {
                    break;
                }
            } //foreach

            if (found)
            {
                //The item with this value already exists.
                return false;
            }
            else
            {
                //The item does not exist.
                itemList.Add(item);
                return true;
            }
        }
        /// <summary>
        /// String version: the duplicate test ignores case under the invariant culture, so
        /// inserting ABC after abc returns false. Null entries are skipped during the scan, and a
        /// null item never matches anything, so each null insert is appended.
        /// </summary>
        private bool Insert(ref ArrayList itemList, string item)
        {
            bool found = false;

            foreach (string listItem in itemList)
            {
                //Null check added as this was reporting NullReference exception when we have value null in itemlist[%10 time]
                if (listItem == null)
                {
                    continue;
                }
                found = listItem.Equals(item, StringComparison.InvariantCultureIgnoreCase);
                if (found)
                {
                    break;
                }
            } //foreach

            if (found)
            {
                //The item with this value already exists.
                return false;
            }
            else
            {
                //The item does not exist.
                itemList.Add(item);
                return true;
            }
        }
        //////////////////////////////////////////////////////////////////

        public bool InsertClient(ulong clientId)
        {
            // Creates the list on first use; Clients returns null until then.
            if (_clientList == null)
            {
                _clientList = new ArrayList();
            }

            // Returns false when the id is already present.
            return Insert(ref _clientList, clientId);
        }

        /// <summary>
        /// Same as InsertClient, for the iDA list.
        /// </summary>
        public bool InsertIDA(ulong iDA)
        {
            if (_iDAList == null)
            {
                _iDAList = new ArrayList();
            }

            return Insert(ref _iDAList, iDA);
        }

        /// <summary>
        /// Adds a filter string unless an entry equal to it ignoring case already exists.
        /// </summary>
        public bool InsertFilter(string filterString)
        {
            if (_filterList == null)
            {
                _filterList = new ArrayList();
            }

            return Insert(ref _filterList, filterString);
        }

        /// <summary>
        /// Adds a job id through CollectionUtils.Insert with a CustomStringComparer built for
        /// current-culture, case-insensitive comparison, and passes back that call's result.
        /// </summary>
        public bool InsertSearchJobIdString(string searchJobId)
        {
            CustomStringComparer comparer = new CustomStringComparer(StringComparison.CurrentCultureIgnoreCase);
            if (_searchJobIdList == null)
            {
                _searchJobIdList = new List<string>();
            }

            return CollectionUtils.Insert<string, CustomStringComparer>(_searchJobIdList, searchJobId, comparer);
        }

        /// <summary>
        /// Numeric form: the id is stored as its decimal text, so it shares the list with string
        /// ids and SearchJobIdList converts it back.
        /// </summary>
        public bool InsertSearchJobId(ulong searchJobId)
        {
            CustomStringComparer comparer = new CustomStringComparer(StringComparison.CurrentCultureIgnoreCase);
            if (_searchJobIdList == null)
            {
                _searchJobIdList = new List<string>();
            }

            return CollectionUtils.Insert<string, CustomStringComparer>(_searchJobIdList, searchJobId.ToString(), comparer);
        }

        /// <summary>
        /// Adds a tag with the same comparer setup as the job id methods; a new comparer is built
        /// on every call.
        /// </summary>
        public bool InsertTag(string tag)
        {
            CustomStringComparer comparer = new CustomStringComparer(StringComparison.CurrentCultureIgnoreCase);
            if (_tagList == null)
            {
                _tagList = new List<string>();
            }

            return CollectionUtils.Insert<string, CustomStringComparer>(_tagList, tag, comparer);
        }

        /// <summary>
        /// Same as InsertTag, for the tag-user pair list.
        /// </summary>
        public bool InsertTagUserPair(string tagUserPair)
        {
            CustomStringComparer comparer = new CustomStringComparer(StringComparison.CurrentCultureIgnoreCase);
            if (_TagUserPairList == null)
            {
                _TagUserPairList = new List<string>();
            }

            return CollectionUtils.Insert<string, CustomStringComparer>(_TagUserPairList, tagUserPair, comparer);
        }


        public FastRequestSource QuerySource
        {
            get { return _querySource; }
            set { _querySource = value; }
        }

        public string QueryId
        {
            get { return _queryId; }
            set { _queryId = value; }
        }

        /// <summary>
        /// The setter always keeps the unfiltered value in _origKeywordString. The readable value
        /// is that text as given when IsRawQuery is true, otherwise the result of
        /// FQL.FilterInvalidFQLString.
        /// </summary>
        public string KeyWords
        {
            get { return _keywordString; }
            set
            {
                if (_isRawQuery)
                {
                    _keywordString = value;
                    _origKeywordString = value;
                }
                else
                {
                    _keywordString = FQL.FilterInvalidFQLString(value);
                    _origKeywordString = value;
                }
            }
        }

        /// <summary>
        /// Changing the flag recomputes the keyword text from the stored original, so the result
        /// does not depend on whether keywords or the flag are set first. Setting false before any
        /// keywords have been set passes null to FQL.FilterInvalidFQLString.
        /// </summary>
        public bool IsRawQuery
        {
            get { return _isRawQuery; }
            set
            {
                _isRawQuery = value;
                if (value)
                {
                    _keywordString = _origKeywordString;
                }
                else
                {
                    _keywordString = FQL.FilterInvalidFQLString(_origKeywordString);
                }
            }
        }
        
        public SearchDataResidingOn SearchDataOn
        {
            get { return _searchdata; }
            set { _searchdata = value; }
        }

        public ulong StartOffset
        {
            get { return _startoffset; }
            set { _startoffset = value; }
        }

        /// <summary>
        /// Defaults to 10 from the constructor; any value, including 0, is stored as given.
        /// </summary>
        public ulong PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        /// <summary>
        /// Any assignment, including 0, marks the minimum as specified.
        /// </summary>
        public ulong MinumumFileSize
        {
            get { return (_sizeRangeMinumum); }
            set
            {
                _sizeRangeMinumum = value;
                _sizeRangeMinSpecified = true;
            }
        }

        /// <summary>
        /// Only a nonzero value marks the maximum as specified, matching ValidatePrivateData where
        /// 0 means no upper bound; assigning 0 after a nonzero value keeps the flag true.
        /// </summary>
        public ulong MaximumFileSize
        {
            get { return (_sizeRangeMaximum); }
            set
            {
                _sizeRangeMaximum = value;
                if (_sizeRangeMaximum != 0) _sizeRangeMaxSpecified = true;
            }
        }

        public bool SizeRangeMinSpecified
        {
            get { return _sizeRangeMinSpecified; }
        }

        public bool SizeRangeMaxSpecified
        {
            get { return _sizeRangeMaxSpecified; }
        }
        
        public SortFields SortByField
        {
            get { return _sortByField; }
            set { _sortByField = value; }
        }

        public SortDirection SortDirection
        {
            get { return _sortDirection; }
            set { _sortDirection = value; }
        }

        public string UserNameFullyQualified
        {
            get { return _fqUserName; }
            set { _fqUserName = value; }
        }

        public QueryType Query_Type
        {
            get { return _queryType; }
            set { _queryType = value; }

        }

        public bool SearchHintIsRequired
        {
            get { return _searchHintRequired; }
            set { _searchHintRequired = value; }
        }

        /// <summary>
        /// Defaults to 1 from the constructor; for example assigning 0 reads back as 1 and
        /// assigning 5 reads back as 5.
        /// </summary>
        public ulong SamplingIncrement
        {
            get { return _samplingIncrement; }
            set
            {
                if (value == 0)
                {
                    //If value passed is 0 then we can not divide by 0, must ensure always > 0.
                    _samplingIncrement = 1;
                }
                else
                {
                    _samplingIncrement = value;
                }
            }
        }

        public ulong Options
        {
            get { return _options; }
            set { _options = value; }
        }

        /// <summary>
        /// Returns null before any job id is inserted; otherwise converts every stored string
        /// through CollectionUtils.StringToUlong into a new array, in list order.
        /// </summary>
        public ulong[] SearchJobIdList
        {
            get
            {
                List<ulong> rv = null;
                if (_searchJobIdList == null)
                    return null;
                else
                {
                    rv = _searchJobIdList.ConvertAll<ulong>(CollectionUtils.StringToUlong);
                    return rv.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the stored string list itself, or null before any insert; changes made through
        /// it affect this object.
        /// </summary>
        public List<string> JobIdList
        {
            get
            {
                return _searchJobIdList;
            }
        }

        public SearchJobOptionType SearchJobOption
        {
            get{ return _searchJobOption; }
            set{ _searchJobOption = value; }
        }

        public string PreviousQuery
        {
            get { return _previousQuery; }
            set { _previousQuery = value; }
        }

        /// <summary>
        /// The getter creates an empty list when none is set, including after the setter was given
        /// null.
        /// </summary>
        public List<string> SearchWithinResultsList
        {
            get 
            {
                if (_searchWithinResultsList == null)
                    _searchWithinResultsList = new List<string>();
                return _searchWithinResultsList;
            }
            set
            {
                _searchWithinResultsList = value;
            }
        }

        public string QueryLanguage
        {
            get { return _queryLanguage; }
            set { _queryLanguage = value; }
        }
    }//class

    /// <summary>
    /// Reads a cFieldsAllUsers element into a CommonFields instance.
    /// </summary>
    class CommonFieldsXMLParser : dmQueryBaseXMLParser
    {
        /// <summary>
        /// Accepts the element name in any letter case, while the end-tag check in GetSubNodes
        /// compares it with exact case.
        /// </summary>
        protected override bool CheckCorrectNodeType(XmlTextReader xmlr)
        {
            if (xmlr.Name.Equals("cFieldsAllUsers", StringComparison.OrdinalIgnoreCase) == false)
            {
                //this is not the right node for this class!
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Reads nodes until the cFieldsAllUsers end tag, returning true there. Child names are
        /// matched with exact case, and each child's value is taken from its first attribute,
        /// whatever that attribute is called. End tags of the attribute-based children carry no
        /// attributes, so they pass through their cases without effect.
        /// </summary>
        protected override bool GetSubNodes(ref XmlTextReader xmlr, ref object objInstance)
        {
            // Returns false when the object is not a CommonFields.
            CommonFields cfields = objInstance as CommonFields;

            if (cfields == null)
            {
                return false;
            }

            while (xmlr.Read())
            {
                ulong i;
                switch (xmlr.Name)
                {
                    // A first attribute that does not parse as ulong is skipped without error.
                    case "client":
                        if (xmlr.MoveToFirstAttribute())
                        {
                            if (ulong.TryParse(xmlr.Value, out i))
                            {
                                cfields.InsertClient(i);
                            }
                        }
                        break;

                    // A SearchAppTypes child that fails to parse aborts the whole element with
                    // false.
                    case "searchAppTypes":
                        SearchAppTypes sAT = new SearchAppTypes();
                        if (sAT.ParseXML(ref xmlr))
                        {
                            cfields.AddQueryStructure(sAT);
                        }
                        else
                            return false;
                        break;

                    case "filter":
                        if (xmlr.MoveToFirstAttribute())
                        {
                            cfields.InsertFilter(xmlr.Value);
                        }
                        break;

                    case "iDAs":
                        if (xmlr.MoveToFirstAttribute())
                        {
                            if (ulong.TryParse(xmlr.Value, out i))
                            {
                                cfields.InsertIDA(i);
                            }
                        }
                        break;

                    // A second cFieldsAllUsers start tag inside this element is rejected with
                    // false.
                    case "cFieldsAllUsers" :
                        if (xmlr.NodeType == XmlNodeType.EndElement)
                        {
                            return true;
                        }
                        else return false;

                    // Empty values are ignored; non-empty ones are appended with no duplicate
                    // check, so repeated elements add repeated entries.
                    case "searchWithinResults":
                        if (xmlr.MoveToFirstAttribute())
                        {
                            if (xmlr.Value.Length > 0)
                            {
                                if (cfields.SearchWithinResultsList == null)
                                    cfields.SearchWithinResultsList = new List<string>();
                                cfields.SearchWithinResultsList.Add(xmlr.Value);
                            }
                        }
                        break;
                    /* #### Tags and TagUsers - BEGIN #### */

                    case "tags":
                        // TagOperator is reset to containsAll for an element with attributes. An
                        // element with a val attribute but no intraoperator attribute therefore
                        // resets the operator to containsAll.
                        if (xmlr.HasAttributes)
                        {
                            cfields.TagOperator = IntraFieldRelationOperator.containsAll;
                            // Each attribute goes through TagAttributeRetriever: a val attribute
                            // is split on ';' by CollectionUtils.ExtractTokens with InsertTag as
                            // the callback. Tags from several tags elements therefore accumulate.
                            while (xmlr.MoveToNextAttribute())
                            {
                                IntraFieldRelationOperator intraOp = IntraFieldRelationOperator.containsAll;

                                TagAttributeRetriever(xmlr.Name, xmlr.Value, ";", cfields.InsertTag, out intraOp);
                                // Only an intraoperator attribute updates the operator, because
                                // the retriever reports containsAll for every other attribute
                                // name.
                                if (xmlr.Name == "intraoperator")
                                    cfields.TagOperator = intraOp;
                            }
                        }
                        break;
                    // Same handling as tags, for tag-user pairs and their operator.
                    case "tagusers":
                        if (xmlr.HasAttributes)
                        {
                            cfields.TagUserPairOperator = IntraFieldRelationOperator.containsAll;
                            while (xmlr.MoveToNextAttribute())
                            {
                                IntraFieldRelationOperator intraOp1 = IntraFieldRelationOperator.containsAll;

                                TagAttributeRetriever(xmlr.Name, xmlr.Value, ";", cfields.InsertTagUserPair, out intraOp1);
                                if (xmlr.Name == "intraoperator")
                                    cfields.TagUserPairOperator = intraOp1;
                            }
                        }
                        break;
                    /* #### Tags and TagUsers - END #### */


                }
            }

            // Reached when the input ends before the closing tag.
            return true;
        }
        /* #### Tags and TagUsers - BEGIN #### */
        private static void TagAttributeRetriever(string tagname, string tagValue, string tagSeparator, CollectionUtils.GenericOperation<string> tokIns, out IntraFieldRelationOperator tagOperator)
        {
            int i;
            // The out value is assigned first, so every path yields containsAll unless
            // intraoperator parses as an integer; for example intraoperator abc yields
            // containsAll, while 1 yields the value 1 cast to IntraFieldRelationOperator.
            tagOperator = IntraFieldRelationOperator.containsAll;

            switch (tagname)
            {
                case "val":
                    CollectionUtils.ExtractTokens<string>(tagValue, tagSeparator, tokIns, CollectionUtils.StringConvertor);
                    break;
                case "intraoperator":
                    if (int.TryParse(tagValue, out i))
                    {
                        tagOperator = (IntraFieldRelationOperator)i;
                    }
                    break;
                // Other attribute names are ignored.
                default:
                    break;
            }
        }
        /* #### Tags and TagUsers - END #### */

        protected override bool GetAttributeValues(ref XmlTextReader xmlr, ref object objInstance)
        {
            // Walks every attribute of the element and maps known names onto properties; unknown
            // names are ignored, and most values that do not parse or match leave the property
            // unchanged. Returns false when the object is not a CommonFields.
            CommonFields cfields = objInstance as CommonFields;

            if (cfields == null)
            {
                return false;
            }

            while (xmlr.MoveToNextAttribute())
            {
                uint ui;
                ulong ul;

                switch (xmlr.Name)
                {
                    // querySource is the one attribute whose unrecognised value fails the parse:
                    // the method returns false and the attributes after it are not read.
                    case "querySource":
                        if (xmlr.Value.Equals("web", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.QuerySource = FastRequestSource.web;
                        }
                        else if (xmlr.Value.Equals("galaxy", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.QuerySource = FastRequestSource.galaxy;
                        }
                        else
                            return false;
                        break;

                    case "searchRequestId":
                        cfields.QueryId = xmlr.Value;
                        break;

                    case "keyWords":
                        cfields.KeyWords = xmlr.Value;
                        break;

                    case "searchPrimarySecondary":
                        if (xmlr.Value.Equals("offline", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SearchDataOn = SearchDataResidingOn.offline;
                        }
                        else if (xmlr.Value.Equals("online", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SearchDataOn = SearchDataResidingOn.online;
                        }
                        else if (xmlr.Value.Equals("both", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SearchDataOn = SearchDataResidingOn.both;
                        }

                        break;

                    // Parsed as uint and then widened, so a value above 4294967295 does not parse
                    // and is ignored.
                    case "fromResultOffset":
                        if (uint.TryParse(xmlr.Value, out ui))
                        {
                            cfields.StartOffset = ui;
                        }
                        break;

                    case "pageSize":
                        if (ulong.TryParse(xmlr.Value, out ul))
                        {
                            cfields.PageSize = ul;
                        }
                        break;

                    // Goes through the MinumumFileSize setter, so this attribute always sets the
                    // specified flag, even for 0.
                    case "sizeRangeMin":
                        if (ulong.TryParse(xmlr.Value, out ul))
                        {
                            cfields.MinumumFileSize = ul;
                        }
                        break;

                    // Goes through the MaximumFileSize setter, so sizeRangeMax 0 leaves the
                    // specified flag as it was.
                    case "sizeRangeMax":
                        if (ulong.TryParse(xmlr.Value, out ul))
                        {
                            cfields.MaximumFileSize = ul;
                        }
                        break;

                    // Goes through SamplingIncrement, so 0 is stored as 1.
                    case "samplingIncrement":
                        if (ulong.TryParse(xmlr.Value, out ul))
                        {
                            cfields.SamplingIncrement = ul;
                        }
                        break;

                    case "options":
                        if (ulong.TryParse(xmlr.Value, out ul))
                        {
                            cfields.Options = ul;
                        }
                        break;

                    // The XML name path maps to SortFields.url; every other accepted name maps to
                    // the member with the same name, ignoring case, and unknown names leave the
                    // sort field unchanged.
                    case "sortBy":
                        if (xmlr.Value.Equals("path", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.url;
                        }
                        else if (xmlr.Value.Equals("modifiedTime", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.modifiedTime;
                        }
                        else if (xmlr.Value.Equals("relevance", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.relevance;
                        }
                        else if (xmlr.Value.Equals("size", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.size;
                        }
                        else if (xmlr.Value.Equals("client", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.client;
                        }
                        else if (xmlr.Value.Equals("from", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.from;
                        }
                        else if (xmlr.Value.Equals("to", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.to;
                        }
                        else if (xmlr.Value.Equals("mailBox", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.mailBox;
                        }
                        else if (xmlr.Value.Equals("mimeType", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.mimeType;
                        }
                        else if (xmlr.Value.Equals("jobId", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.jobId;
                        }
                        else if (xmlr.Value.Equals("jId", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.jId;
                        }
                        else if (xmlr.Value.Equals("cijId", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.cijId;
                        }
                        else if (xmlr.Value.Equals("appType", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.appType;
                        }
                        else if (xmlr.Value.Equals("appId", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.appId;
                        }
                        else if (xmlr.Value.Equals("subject", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortByField = SortFields.subject;
                        }

                        break;

                    // Only the texts 0 and 1 are recognised, as ascending and descending.
                    case "sortDirection":
                        if (xmlr.Value.Equals("0", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortDirection = SortDirection.ascending;
                        }
                        else if (xmlr.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
                        {
                            cfields.SortDirection = SortDirection.descending;
                        }

                        break;

                    case "userName":
                        cfields.UserNameFullyQualified = xmlr.Value;
                        break;

                    // Matched with exact case, unlike the other enum-like attributes: ANY sets
                    // Any, but any in lower case leaves the type unchanged.
                    case "queryType":
                        if (xmlr.Value.Equals("ANY"))
                        {
                            cfields.Query_Type = QueryType.Any;
                        }
                        if (xmlr.Value.Equals("ALL"))
                        {
                            cfields.Query_Type = QueryType.All;
                        }
                        if (xmlr.Value.Equals("EXACT_PHRASE"))
                        {
                            cfields.Query_Type = QueryType.Exact_Phrase;
                        }
                        break;

                    // Only 0 and 1 are recognised; other text leaves the flag as it was.
                    case "searchHint":
                        if (xmlr.Value.Equals("0"))
                        {
                            cfields.SearchHintIsRequired = false;
                            break;
                        }
                        if (xmlr.Value.Equals("1"))
                        {
                            cfields.SearchHintIsRequired = true;
                        }
                        break;

                    // Goes through IsRawQuery, which recomputes the keyword text, so this
                    // attribute may come before or after keyWords.
                    case "isRawQuery":
                        if (xmlr.Value.Equals("0"))
                        {
                            cfields.IsRawQuery = false;
                            break;
                        }
                        if (xmlr.Value.Equals("1"))
                        {
                            cfields.IsRawQuery = true;
                        }
                        break;

                    // The value is a ';' separated list handed to CollectionUtils.ExtractTokens,
                    // with InsertSearchJobIdString as the callback.
                    case "searchJobId":
                        {
                            string searchJobIds = xmlr.Value;
                            CollectionUtils.ExtractTokens<string>(searchJobIds, ";", cfields.InsertSearchJobIdString, CollectionUtils.StringConvertor);
                        }
                        break;

                    // Accepts a non-negative integer below the number of SearchJobOptionType
                    // names, then converts the same text with Enum.Parse; for example, with three
                    // names, 2 is applied, while 3 or x leave the option unchanged.
                    case "searchJobOption":
                        {
                            ushort indexOption;
                            if (UInt16.TryParse(xmlr.Value, out indexOption))
                            {
                                if (indexOption < Enum.GetNames(typeof(SearchJobOptionType)).Length)
                                {
                                    cfields.SearchJobOption = (SearchJobOptionType)Enum.Parse(typeof(SearchJobOptionType), xmlr.Value);
                                    break;//exit out of switch
                                }
                            }
                        }

                        break;

                    case "previousQuery":
                        cfields.PreviousQuery = xmlr.Value;
                        break;

                    case "language":
                        cfields.QueryLanguage = xmlr.Value;
                        break;

                    default:
                        break;
                }
            }

            return true;
        }
    } //class
}
