/*
 * Runs a content search for a policy job and then acts on the hits: it adds them to a review set
 * container, submits restores, places them on legal hold or tags them. The constructor copies the
 * inputs from the parameters, picks one search mode in priority order (XML string, XML file,
 * keyword, raw query file) and maps each mode to its preparation method. CreateSearchObject has to
 * run before PerformSearch or GetNextPage, because it creates the service instance that carries
 * the request. Preparation is where m_searchRequestStr gets its serialized SearchRequest, and the
 * search, paging, restore-all and legal hold paths each decode it and send its searchReq90 part.
 * getResultSetID finds or creates the review set and caches its GUID in m_resultSetID, which the
 * restore, legal hold and tagging paths read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Diagnostics;
using DM2WebLib;
using CommonMsg;
using CVInfoMgmt.Service;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using System.Runtime.Remoting.Contexts;
using System.Globalization;

namespace CVSearchAndDBWrapper
{
    /// <summary>
    /// Keeps the state of one search across calls: the chosen mode, the built request, the page
    /// counters and the review set GUID. Later calls rely on values that earlier calls leave in
    /// these fields.
    /// </summary>
    internal class SearchResultsManager
    {
        /// <summary>
        /// Added to the configured base port to form the query server URL in getQueryServerURL. For
        /// example, a base port of 8400 gives port 10500.
        /// </summary>
        private const int SearchPortOffset = 2100;

        /// <summary>
        /// Set once, by DetermineSearchMode in the constructor. If none of the four inputs is
        /// non-empty, no branch assigns it and it keeps the enum default 0, which is keyword mode.
        /// </summary>
        private SearchMode eSearchMode;

        /// <summary>
        /// Maps each search mode to the method that prepares its request.
        /// PopulateSearchPrepDictionary fills it with all four modes, so the lookup in
        /// PrepareForSearch finds every mode.
        /// </summary>
        Dictionary<SearchMode, SearchPreparationDelegate> searchPreparationDictionary;

        /// <summary>
        /// Multicast delegate built by RegisterForResultPageNotification; OnResultPageFetch invokes
        /// it.
        /// </summary>
        private Utils.ResultPageFetchNotification ResPageNotfnPublisher;

        /// <summary>
        /// True only after the last search or page request succeeded. SearchNextPage clears it
        /// before it sends, so a failed page leaves it false, and IsThisLastPage then answers
        /// false.
        /// </summary>
        private bool searchStatus;
        /// <summary>
        /// Page size used both for the page count in PerformSearch and for the offsets in
        /// GetNextPage. The constructor sets it to 1000, the same size PopulateBasicSearchOptions
        /// writes into the query.
        /// </summary>
        private int pageSize;
        private int startPage;
        /// <summary>
        /// Set to the page count after a successful PerformSearch; IsThisLastPage compares
        /// currentPageNum against it.
        /// </summary>
        private int lastPage;
        /// <summary>
        /// Hit count reported by the last successful PerformSearch; it stays 0 until then.
        /// </summary>
        private int resultCount;
        private string keyword;
        private string xmlfile;
        private string rawFQLFile;
        /// <summary>
        /// Starts as the XML string from the parameters. Preparation overwrites it with the
        /// serialized SearchRequest that later calls decode, so it must not be changed between
        /// PerformSearch and the paging or restore calls.
        /// </summary>
        private string m_searchRequestStr;
        private string rawFQLString;
        /// <summary>
        /// Query tree created in the constructor. The keyword and raw paths add structures to it,
        /// and the XML paths parse their input into it.
        /// </summary>
        private DM2WebLib.Query_XML_Classes.DM2Search searchCriteria;

        /// <summary>
        /// Created by CreateSearchObject. populateRestoreBinItem refuses to write any item while it
        /// is null.
        /// </summary>
        private DM2WebLib.Result_XML_Classes.ProccessingInformation piNode;

        /// <summary>
        /// Counts the pages fetched so far. It becomes 1 after a PerformSearch that finds hits, and
        /// each successful SearchNextPage adds one.
        /// </summary>
        private int currentPageNum;
        private int totalNumOfPages;
        /// <summary>
        /// Offset of the page last requested by GetNextPage, computed as currentPageNum times
        /// pageSize.
        /// </summary>
        private int currentOffset;
        private string queryID;

        CVInfoMgmtService.CVSearchServiceFactory searchFactory;
        CVInfoMgmtService.ICVSearchSvc searchServiceInst;

        /// <summary>
        /// Decoded payload of the most recent search or page response; each new request replaces
        /// it.
        /// </summary>
        DM2ContentIndexingDataContract.CVSearchResp searchResponse;

        private CVSearchAndDBParams m_Params;
        /// <summary>
        /// GUID of the review set container. It is null until getResultSetID runs, a GUID once a
        /// container is found or created, and an empty string after a failed creation.
        /// </summary>
        private string m_resultSetID;

        private DM2WebLib.EvDebugDM2Wrapper debug;

        /// <summary>
        /// Legal hold rows loaded once, by whichever of GetCompliancePolicyId or GetBackupSetId
        /// runs first, and then reused by both.
        /// </summary>
        private DataTable legalHoldDT;
        private DataTable tagTable;
        /// <summary>
        /// Cache of tag ID to tag name filled by GetTagName, so each ID is looked up in the
        /// database at most once while its name is non-empty.
        /// </summary>
        private Dictionary<string, string> tagDict;

        /// <summary>
        /// Input kinds a search can start from. DetermineSearchMode picks one, and the numeric
        /// values double as the dictionary keys.
        /// </summary>
        private enum SearchMode
        {
            keyword = 0,
            inputXML = 1,
            rawFQL = 2,
            xmlString = 3
        }

        /// <summary>
        /// Signature shared by the four preparation methods; each returns true when a request is
        /// ready to send.
        /// </summary>
        private delegate bool SearchPreparationDelegate();

        /// <summary>
        /// Copies the inputs from the parameters, chooses the mode and registers the preparation
        /// methods. The service objects are not created here. Any failure is logged with its
        /// message and rethrown as a plain Exception with a fixed text, so the cause appears only
        /// in the log.
        /// </summary>
        public  SearchResultsManager(CVSearchAndDBParams p_Params)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            debug = new DM2WebLib.EvDebugDM2Wrapper();
            this.m_Params = p_Params;
            try
            {
                this.startPage = 0;
                this.lastPage = 0;
                this.resultCount = 0;
                this.xmlfile = this.m_Params.XMLInputFile;
                this.keyword = this.m_Params.Keywords;
                this.rawFQLFile = this.m_Params.RawFQLInputFile;
                this.m_searchRequestStr = this.m_Params.XMLString;
                this.rawFQLString = this.m_Params.RawFQLString;
                // Must come after the four input fields are assigned, because it reads them to
                // choose the mode.
                this.DetermineSearchMode();
                this.pageSize = 1000;
                this.searchStatus = false;
                // A fresh, empty query tree. The keyword and raw paths fill it; the XML paths
                // parse into it.
                this.searchCriteria = new DM2WebLib.Query_XML_Classes.DM2Search();
                this.totalNumOfPages = 0;
                this.currentPageNum = 0;
                this.currentOffset = 0;
                this.m_resultSetID = null;
                // Called once per instance. A second call would try to add keys that already
                // exist, and Dictionary.Add throws on that.
                this.PopulateSearchPrepDictionary();
            }
            catch (Exception e)
            {
                Logger.instance().DebugLvl(MethodTrace.GetFullyQualifiedMethodName(), (byte)DebugLevel.LogAlways, (ulong)m_Params.JobID, e.Message);
                throw new Exception(" SearchResultsManager Initialization Failed ");
            }
        }

        /// <summary>
        /// Must be called before PerformSearch or GetNextPage, since both send through
        /// searchServiceInst. It also creates piNode, which populateRestoreBinItem requires.
        /// </summary>
        public void CreateSearchObject()
        {
            this.searchFactory = new CVInfoMgmtService.CVSearchServiceFactory();
            this.searchServiceInst = this.searchFactory.searchServiceInstance();
            this.piNode = new DM2WebLib.Result_XML_Classes.ProccessingInformation();
        }

        /// <summary>
        /// Returns the number of Results
        /// </summary>
        public int NumResults
        {
            // Returns 0 until PerformSearch succeeds; after that it returns the totalHits from the
            // response, cast to int.
            get
            {
                return resultCount;
            }
        }
        
        private string getQueryServerURL()
        {
            string serverURL = "";
            try
            {
                if (this.m_Params.FastServer == null || this.m_Params.FastServer.Length == 0)
                {
                    serverURL = Utils.getFastServer();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    string urlPattern = "http://{0}:{1}";
                    int portPattern = this.m_Params.BasePort;
                    int urlPort = portPattern + SearchPortOffset;
                    string server = this.m_Params.FastServer;
                    if (string.IsNullOrEmpty(server))
                    {
                        server = "localhost";
                    }

                    sb.AppendFormat(urlPattern, server, urlPort);
                    serverURL = sb.ToString();
                }
                return serverURL;
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Builds a raw query request. It first fills the default options, then reads the query
        /// text from the raw file into KeyWords, copies the options onto the query fields and
        /// builds the stored request. It returns false if the file cannot be read or is empty.
        /// </summary>
        private bool PrepareSearchFromRawFQL()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" Preparing Search from RawFQLFile:[{0}] ", m_Params.RawFQLInputFile);

            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, (ulong)m_Params.JobID, sb.ToString());

            BasicSearchOptions basicOpt = new BasicSearchOptions();
            this.PopulateBasicSearchOptions(basicOpt);

            // Must follow PopulateBasicSearchOptions, which sets IsRawQuery to false; this call
            // sets it back to true and replaces KeyWords with the file contents.
            if (!SetRawFQLQuerySearchOptions(basicOpt))
            {
                //error already logged.
                return status;
            }

            // Copies the option values, including the raw flag, onto the fields node before
            // PopulateSearchCriteria reads that node.
            PopulateBasicOptions(basicOpt);
            status = this.PopulateSearchCriteria(basicOpt);
            return status;
        }

        /// <summary>
        /// Builds a request from the keyword parameter: default options (which already carry the
        /// keywords), copied onto the fields node, then turned into the stored request. It returns
        /// the status from PopulateSearchCriteria.
        /// </summary>
        private bool PrepareSearchFromKeyword()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Preparing Search from Keyword:[{0}]", m_Params.Keywords);
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, (ulong)m_Params.JobID, sb.ToString());

            BasicSearchOptions basicOpt = new BasicSearchOptions();
            this.PopulateBasicSearchOptions(basicOpt);

            PopulateBasicOptions(basicOpt);
            status = this.PopulateSearchCriteria(basicOpt);
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, (ulong)m_Params.JobID, "Preparing Search from Keyword ", status);

            return status;
        }

        /// <summary>
        /// Adds the fields node, plus the app type and admin nodes when present, to searchCriteria,
        /// then serializes the result into m_searchRequestStr. It returns true whenever the options
        /// and their fields node are non-null, but it replaces m_searchRequestStr only when the
        /// built XML decodes into a SearchRequest.
        /// </summary>
        private bool PopulateSearchCriteria(BasicSearchOptions basicSearchCriteria)
        {
            bool status = false;
            if ((basicSearchCriteria != null) && (basicSearchCriteria.fields != null))
            {
                this.searchCriteria.AddQueryStructure(basicSearchCriteria.fields);	
                // Keeps the query ID as a string; the XML paths set the same field from the parsed
                // CommonFields node.
                this.queryID = basicSearchCriteria.QueryId.ToString();
                if (basicSearchCriteria.apptypeAdv != null)
                {
                    this.searchCriteria.AddQueryStructure(basicSearchCriteria.apptypeAdv);
                }
                if (basicSearchCriteria.commonFieldAdminComp != null)
                {
                    this.searchCriteria.AddQueryStructure(basicSearchCriteria.commonFieldAdminComp);
                }
                // The criteria become the stored request that PerformSearch sends, as the XML modes
                // store theirs: the old request with its 9.0 form in searchReq90.
                DM2ContentIndexingMsg.SearchRequest searchReq = XmlManagedMsg.XMLDecoder.ReadXml(this.searchCriteria.BuildQueryXML(), new DM2ContentIndexingMsg.SearchRequest()) as DM2ContentIndexingMsg.SearchRequest;
                if (searchReq != null)
                {
                    searchReq.searchReq90 = new SearchRequestConverter(searchReq).getNewRequest();
                    this.m_searchRequestStr = XmlManagedMsg.XMLEncoder.encode(searchReq);
                }
                status = true;
            }
            return status;
        }

        /// <summary>
        /// Parses the XML string from the parameters into searchCriteria, gives the query a new ID
        /// and the current page size, and derives the start page. An empty string returns false
        /// without logging. If the XML has no CommonFields node, GetNode returns null, the next
        /// line throws, and the catch logs the error and returns false.
        /// </summary>
        private bool prepareSearchFromXMLQuery()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;
            StringBuilder sb = null;
            // Reads m_Params.XMLString rather than m_searchRequestStr; PrepareSearchFromInputXML
            // sets both to the file text before calling this method.
            string inputXMLString = this.m_Params.XMLString;
            try
            {
                if (!string.IsNullOrEmpty(inputXMLString))
                {
                    //create scanning criteria from supplied xml
                    if ( this.searchCriteria != null)
                    {                    
                        status = this.searchCriteria.ParseXML(inputXMLString);
                        if (status)
                        {
                            DM2WebLib.Query_XML_Classes.CommonFields queryCommonNode = GetNode(this.searchCriteria.NodeCollection, typeof(DM2WebLib.Query_XML_Classes.CommonFields)) as DM2WebLib.Query_XML_Classes.CommonFields;
                            queryCommonNode.QueryId = System.Guid.NewGuid().ToString();
                            queryCommonNode.PageSize = (ulong)this.pageSize;
                            this.queryID = queryCommonNode.QueryId;
                            if (this.pageSize < 1000) //search engine doesn't support anything less than 1000
                            {
                                this.pageSize = 1000;
                            }
                            // Integer division by the page size. For example, a start offset of
                            // 2500 with 1000 per page gives start page 2.
                            this.startPage = (int)queryCommonNode.StartOffset / this.pageSize; //set the searchStart
                        }
                        else
                        {
                            Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, (ulong)m_Params.JobID, "XML Parsing Failed: Invalid XML [{0}]", inputXMLString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                sb = new StringBuilder();
                sb.AppendFormat("Preparing Search from XML string failed due to [{0}].", e.Message);
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, (ulong)m_Params.JobID, sb.ToString());
                sb = null;
            }
            return status;
        }

        /// <summary>
        /// Reads the whole XML file, logs its text, stores it as both the parameter XML string and
        /// the stored request, and then parses it through prepareSearchFromXMLQuery. A missing file
        /// returns false, and a read error is logged and returns false.
        /// </summary>
        private bool PrepareSearchFromInputXML()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" Preparing Search from InputXML:[{0}] ", m_Params.XMLInputFile);
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, (ulong)m_Params.JobID, sb.ToString());

            try
            {
                sb = null;
                string inputXmlString = "";
                if (System.IO.File.Exists(xmlfile))
                {
                    inputXmlString = System.IO.File.ReadAllText(xmlfile);
                }
                else
                {
                    sb = new StringBuilder();
                    sb.AppendFormat(" InputXML:[{0}] doesn't exist ", xmlfile);
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, (ulong)m_Params.JobID, sb.ToString());
                    sb = null;
                    return status;
                }

                sb = new StringBuilder();
                sb.AppendFormat(" XML String was - [{0}]", inputXmlString);
                Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, (ulong)m_Params.JobID, sb.ToString());
                sb = null;

                // Both assignments are needed: prepareSearchFromXMLQuery parses
                // m_Params.XMLString, while PerformSearch decodes m_searchRequestStr.
                this.m_Params.XMLString = this.m_searchRequestStr = inputXmlString;

                status = prepareSearchFromXMLQuery();
            }
            catch (System.Exception e)
            {
                sb = new StringBuilder();
                sb.AppendFormat("Preparing Search from XML File failed due to [{0}].", e.Message);
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, (ulong)m_Params.JobID, sb.ToString());
                sb = null;
            }
            return status;
        }

        /// <summary>
        /// Runs the preparation method registered for the mode chosen in the constructor. It
        /// returns false only when the dictionary is missing or the chosen preparation fails.
        /// </summary>
        private bool PrepareForSearch()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose, (ulong)m_Params.JobID, "Determining Search Mode and Preparing for Search");

            if (null == searchPreparationDictionary)
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose, "No searchPrepDictionary set");
                return status;
            }

            status = searchPreparationDictionary[eSearchMode]();

            return status;
        }

        /// <summary>
        /// Prepares the request, sends its searchReq90 part as a "Search.Search" version 9.0
        /// message, and reads the hit count from the reply. It then sets the page count, lastPage
        /// and the first page number. It returns false if preparation fails, the stored request
        /// does not decode, or either the envelope or the payload reports errors.
        /// </summary>
        public bool PerformSearch()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool status = false;

            if (this.PrepareForSearch())
            {
                DM2ContentIndexingDataContract.GenericReq req = new DM2ContentIndexingDataContract.GenericReq();

                DM2ContentIndexingMsg.SearchRequest searchReq = new DM2ContentIndexingMsg.SearchRequest();
                // The stored string must decode as the SearchRequest wrapper; only its searchReq90
                // part is sent.
                if (null == XmlManagedMsg.XMLDecoder.ReadXml(m_searchRequestStr, searchReq))
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                        "Failed to unserizlize the search request [{0}]", m_searchRequestStr);

                    return false;
                }

                string searchString = XmlManagedMsg.XMLEncoder.encode(searchReq.searchReq90);
                
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                        "New search request is [{0}]", searchString);

                req.messageName = "Search.Search";
                req.ver = "9.0";
                // The inner request travels as serialized text inside the generic envelope, which
                // is itself serialized before processMessage.
                req.genericReqObject = searchString;
                req.token = "SEARCH-SERVICE-TOKEN-PLACEHOLDER";
                string genericReqXMLString = XmlManagedMsg.XMLEncoder.encode(req);
                string strWSResponse = this.searchServiceInst.processMessage(genericReqXMLString);

                DM2ContentIndexingDataContract.GenericResp genericResp = new DM2ContentIndexingDataContract.GenericResp();
                // Pre-set to an empty list so the Count check below has a list to read when the
                // reply carries no error entries.
                genericResp.errList = new List<DM2ContentIndexingMsg.Error>();
                XmlManagedMsg.XMLDecoder.ReadXml(strWSResponse, genericResp);
                if (genericResp.errList.Count > 0)
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Search failed. Error reported in the Generic Response");
                    for (int i = 0; i < genericResp.errList.Count; i++)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error [{0}]", genericResp.errList[i].errLogMessage);
                    }
                    status = false;
                }
                else
                {
                    this.searchResponse = new DM2ContentIndexingDataContract.CVSearchResp();
                    // The search reply is nested as text in genericRespObject and needs its own
                    // decode.
                    XmlManagedMsg.XMLDecoder.ReadXml(genericResp.genericRespObject, this.searchResponse);
                    if (this.searchResponse.errList != null && this.searchResponse.errList.Count > 0)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Search failed. Error reported in the Search Response");
                        for (int i = 0; i < genericResp.errList.Count; i++)
                        {
                            Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error [{0}]", genericResp.errList[i].errLogMessage);
                        }
                        status = false;
                    }
                    else
                    {
                        // A reply without processing info counts as zero hits.
                        if (this.searchResponse.proccessingInfo == null)
                        {
                            this.resultCount = 0;
                        }
                        else
                        {
                            this.resultCount = (int)this.searchResponse.proccessingInfo.totalHits;
                        }

                        status = true;
                        this.searchStatus = true;

                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat(" Search Resulted in \"{0}\" Hits ", this.resultCount.ToString());
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, sb.ToString());
                        sb = null;

                        int totalPages = 0;
                        // This is a ceiling division of the hit count by the page size. 2500 hits
                        // at 1000 per page gives 2 full pages plus a remainder of 500, so 3 pages;
                        // 2000 hits gives exactly 2; 0 hits gives 0 pages. The count is the
                        // resultCount read from the response above.
                        ulong residualItems = (ulong)this.resultCount % (ulong)pageSize;
                        ulong divisible = (ulong)this.resultCount / (ulong)pageSize;
                        if (residualItems == 0)
                        {
                            totalPages = (int)divisible;
                        }
                        else
                        {
                            totalPages = (int)(divisible + (ulong)(1));
                        }
                        // The page count is kept so that IsThisLastPage can compare against
                        // lastPage.
                        this.totalNumOfPages = totalPages;

                        this.lastPage = this.totalNumOfPages;

                        // Only a search with hits moves to page 1. With 0 hits both currentPageNum
                        // and lastPage stay 0, so IsThisLastPage then answers true at once.
                        if (this.totalNumOfPages > 0)
                        {
                            this.currentPageNum++;
                            this.searchStatus = true;
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// When the requested page number is out of bounds, fast crashes. So instead of asking for a arbitrary 
        /// page number, we call for a new page with "offset" values only based on user selection of "pagesize" 
        /// selection from the GUI.
        /// </summary>
        private bool SearchNextPage(ulong offset, int pagesizereq)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool retStatus = false;

            this.searchStatus = false;


            // The stored request is the SearchRequest wrapper that PerformSearch reads; its
            // searchReq90 part is what is sent, as there.
            DM2ContentIndexingMsg.SearchRequest searchReq = new DM2ContentIndexingMsg.SearchRequest();
            XmlManagedMsg.XMLDecoder.ReadXml(m_searchRequestStr, searchReq);
            DM2ContentIndexingMsg.CVSearchReq curReq = searchReq.searchReq90;
            // Adds processing info when the stored request has none, so that the offset and page
            // size can be set.
            curReq.searchProcessingInfo = curReq.searchProcessingInfo ?? new DM2ContentIndexingMsg.SearchProcessingInfo();
            // The offset is zero-based; GetNextPage passes currentPageNum times pageSize.
            curReq.searchProcessingInfo.resultOffset = (long)offset;
            curReq.searchProcessingInfo.pageSize = (uint)pagesizereq;
            // Unlike PerformSearch, this encodes the inner request object directly after its
            // paging fields are edited; the stored string is not changed.
            string searchRequestXmlNode = XmlManagedMsg.XMLEncoder.encode(curReq);

            DM2ContentIndexingDataContract.GenericReq req = new DM2ContentIndexingDataContract.GenericReq();
            req.messageName = "Search.Search";
            req.ver = "9.0";
            req.genericReqObject = searchRequestXmlNode;
            req.token = "SEARCH-SERVICE-TOKEN-PLACEHOLDER";
            string genericReqXMLString = XmlManagedMsg.XMLEncoder.encode(req);
            string strWSResponse = this.searchServiceInst.processMessage(genericReqXMLString);
            
            DM2ContentIndexingDataContract.GenericResp genericResp = new DM2ContentIndexingDataContract.GenericResp();
            genericResp.errList = new List<DM2ContentIndexingMsg.Error>();
            XmlManagedMsg.XMLDecoder.ReadXml(strWSResponse, genericResp);
            

            if(genericResp.errList.Count > 0)
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Search failed. Error reported in the Generic Response");
                for (int i = 0; i < genericResp.errList.Count; i++)
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error [{0}]", genericResp.errList[i].errLogMessage);
                }
                retStatus = false;
            }
            else
            {
                this.searchResponse = new DM2ContentIndexingDataContract.CVSearchResp();
                XmlManagedMsg.XMLDecoder.ReadXml(genericResp.genericRespObject, this.searchResponse);

                if (this.searchResponse.errList != null && this.searchResponse.errList.Count > 0)
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Search failed. Error reported in the Search Response");
                    for (int i = 0; i < genericResp.errList.Count; i++)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error [{0}]", genericResp.errList[i].errLogMessage);
                    }
                    retStatus = false;
                }
                else
                {
                    this.searchStatus = true;
                    retStatus = true;
                    // Counts this page as fetched, so the next GetNextPage asks for the following
                    // offset.
                    this.currentPageNum++;
                }
            }

            return retStatus;
        }

        //Utility method for verification
        public static bool IsEmptyResultPage(DM2WebLib.IdmResultSetBase resultPage)
        {
            bool status = true;
            DM2WebLib.Result_XML_Classes.ResultItems resultItems = (DM2WebLib.Result_XML_Classes.ResultItems)resultPage.GetNode(typeof(DM2WebLib.Result_XML_Classes.ResultItems).ToString());
            DM2WebLib.IdmResultSetBase[] resultPageArray = null;
            if (resultItems != null)
            {
                resultPageArray = resultItems.GetNodeList(typeof(DM2WebLib.Result_XML_Classes.ResultItem).ToString());
                if ((resultPageArray != null) && (resultPageArray.Length > 0))
                {
                    status = false;
                }
            }
            return status;
        }

        /// <summary>
        /// Makes sure a review set exists, then submits a restore of its items. The restore kind is
        /// chosen in order: legal hold when DoLegalHold is set, otherwise an enterprise restore
        /// when connector information is non-empty, otherwise a plain restore. It returns false
        /// when no review set could be found or created.
        /// </summary>
        public bool submitQuickViewOfResults()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            string resultSetID = getResultSetID();
            if(resultSetID == null)
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "No result set ID.");
                return false;
            }

            // Passed by reference; RestoreItems hands both IDs to the scheduler, which may update
            // them.
            int powerRestoreJobID = m_Params.JobID;
            int legalHoldJobID = 0;

            if(m_Params.DoLegalHold) //restore items and add to legal hold
            {
                return this.RestoreItems(false, false, true, ref powerRestoreJobID, ref legalHoldJobID, null, false);
            }

            if(m_Params.ERMConnectorInformation.Length > 0) //if this is enterprise discovery manager restore
            {
                return this.RestoreItems(false, false, false, ref powerRestoreJobID, ref legalHoldJobID, null, true);
            }

            return this.RestoreItems(false, false, false, ref powerRestoreJobID, ref legalHoldJobID, null, false);
        }

        /// <summary>
        /// Fetches the next page of results, starting after the pages already fetched.
        /// </summary>
        public bool GetNextPage()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();
            
            bool status = false;

            // Offsets here are 0-based, as the first search's offset of 0 is, and skip the pages
            // already read. After the first search, currentPageNum is 1, so with a page size of
            // 1000 the next request starts at 1000, then at 2000, and so on.
            this.currentOffset = this.currentPageNum * this.pageSize;
            // With 2500 hits, PerformSearch leaves currentPageNum at 1, so this asks for offset
            // 1000 and then 2000; success raises the page number to 2 and then 3.
            status = this.SearchNextPage((ulong)this.currentOffset, this.pageSize);
            
            return status;
        }

        /// <summary>
        /// Returns false whenever the last request failed, even on the final page. Otherwise it
        /// returns true when the pages fetched equal the page count; for example, 2500 hits give 3
        /// pages, which are reached after PerformSearch and two successful GetNextPage calls.
        /// </summary>
        public bool IsThisLastPage()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            if (!this.searchStatus)
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Previous search had failed.");
                return false;
            }

            if (this.currentPageNum == this.lastPage)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If someone needs a callback when PageNeeded is determined
        /// </summary>
        public void RegisterForResultPageNotification(Utils.ResultPageFetchNotification resPageNotfcn)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" Registering For Result Page Notification using {0}", resPageNotfcn.Method.Name);
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, sb.ToString());
            sb = null;

            if (resPageNotfcn != null)
            {
                if( this.ResPageNotfnPublisher == null)
                {
                    this.ResPageNotfnPublisher = resPageNotfcn;
                }
                else
                {
                    this.ResPageNotfnPublisher += resPageNotfcn;
                }
            }
        }

        /// <summary>
        /// Unsubscribe the callback for page needed announcement
        /// </summary>
        public void UnregisterForResultPageNotification(Utils.ResultPageFetchNotification resPageNotfcn)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" UnRegistering {0}From Result Page Notification ", resPageNotfcn.Method.Name);
            Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose1, sb.ToString());
            sb = null;

            if (this.ResPageNotfnPublisher != null)
            {
                // Delegate removal leaves the list unchanged when the callback was never
                // registered.
                this.ResPageNotfnPublisher -= resPageNotfcn;
            }
        }

        /// <summary>
        /// Calls every registered callback with the current page and whether it is the last one; it
        /// does nothing when none are registered.
        /// </summary>
        private void OnResultPageFetch(IdmResultSetBase currResultPage, bool bIsLastPage)
        {
            if (this.ResPageNotfnPublisher != null)
            {
                this.ResPageNotfnPublisher(currResultPage, bIsLastPage);
            }
        }

        /// <summary>
        /// The first non-empty input in this order wins: XML string, XML file, keyword, raw query
        /// file. For example, if both a keyword and an XML file are given, the XML file is used.
        /// </summary>
        private void DetermineSearchMode()
        {
            if (!string.IsNullOrEmpty(this.m_searchRequestStr))
            {
                eSearchMode = SearchMode.xmlString;
            }
            else if (!string.IsNullOrEmpty(this.xmlfile))
            {
                eSearchMode = SearchMode.inputXML;
            }
            else if (!string.IsNullOrEmpty(this.keyword))
            {
                eSearchMode = SearchMode.keyword;
            }
            else if (!string.IsNullOrEmpty(this.rawFQLFile))
            {
                eSearchMode = SearchMode.rawFQL;
            }
        }

        /// <summary>
        /// Registers one preparation method per mode. The null check creates the dictionary only
        /// once, but adding a key that is already present still throws.
        /// </summary>
        private void PopulateSearchPrepDictionary()
        {
            if (null == searchPreparationDictionary)
            {
                searchPreparationDictionary = new Dictionary<SearchMode, SearchPreparationDelegate>();
            }

            this.searchPreparationDictionary.Add(SearchMode.keyword, this.PrepareSearchFromKeyword);
            this.searchPreparationDictionary.Add(SearchMode.inputXML, this.PrepareSearchFromInputXML);
            this.searchPreparationDictionary.Add(SearchMode.rawFQL, this.PrepareSearchFromRawFQL);
            this.searchPreparationDictionary.Add(SearchMode.xmlString, this.prepareSearchFromXMLQuery);
        }

        /// <summary>
        /// Marks the options as a raw query and loads the whole raw file into KeyWords. It returns
        /// true only for a file that exists and is non-empty. The raw flag is set before any check,
        /// so the options stay marked raw even when this returns false.
        /// </summary>
        internal bool SetRawFQLQuerySearchOptions(BasicSearchOptions basicSearchCriteria)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();
            bool status = false;
            basicSearchCriteria.IsRawQuery = true;

            string filePath = m_Params.RawFQLInputFile;
            try
            {
                // A missing path or missing file returns false here, before any read.
                if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("File:'{0}' could not be found/opened ", filePath);
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, sb.ToString());
                    sb = null;
                    return status;
                }

                //otherwise, continue
                //read the raw query from the file.
                basicSearchCriteria.KeyWords = System.IO.File.ReadAllText(filePath);

                if (!string.IsNullOrEmpty(basicSearchCriteria.KeyWords))
                {
                    status = true;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(" File:'{0}' was empty ", filePath);
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, sb.ToString());
                    sb = null;
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(" File:{0} related Error. Error was:\n {1} ", filePath, e.Message);
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, sb.ToString());
                sb = null;
            }
            return status;
        }

        /// <summary>
        /// Fills the defaults shared by the keyword and raw modes: a new query ID, offset 0, 1000
        /// per page, file sizes from 0 to 1,073,741,824 bytes (1024 cubed), boolean query type, and
        /// both files and emails searched. It returns false in every case; the preparation methods
        /// do not read the result. The fields node must already exist, because it is written to
        /// here.
        /// </summary>
        internal bool PopulateBasicSearchOptions(BasicSearchOptions basicOpt)
        {
            bool status = false;

            if (basicOpt != null)
            {
                basicOpt.IsRawQuery = false;
                basicOpt.QuerySource = FastRequestSource.PowerRestore;
                basicOpt.QueryId = Guid.NewGuid(); //new GUID
                basicOpt.SearchDataOn = SearchDataResidingOn.Arcfile;
                basicOpt.StartOffset = (ulong)0;
                basicOpt.PageSize = 1000;
                basicOpt.MinumumFileSize = 0;
                basicOpt.MaximumFileSize = (ulong)1024 * (ulong)1024 * (ulong)1024;
                basicOpt.Query_Type = QueryType.Boolean;
                basicOpt.SearchHintIsRequired = true;
                basicOpt.SearchFiles = true; //search file system
                basicOpt.SearchEmails = true; //search email system too
                //enable the DocumentFields node with documentfield.keyword
                basicOpt.fields.Options |= (ulong)DM2WebLib.Query_XML_Classes.DocumentFields.DMSearchOptions.KeyWords;
                basicOpt.KeyWords = this.m_Params.Keywords; //keyword is populated here
            }
            return status;
        }

        /// <summary>
        /// Copies the option values onto the fields node, which is what ends up in the query, and
        /// then builds its app type sub-nodes. It does nothing when the fields node is null.
        /// </summary>
        internal static void PopulateBasicOptions(BasicSearchOptions basicOpt)
        {
            if (basicOpt.fields != null)
            {
                basicOpt.fields.KeyWords = basicOpt.KeyWords;
                basicOpt.fields.QuerySource = basicOpt.QuerySource;
                // The GUID is stored as a string; PopulateSearchCriteria later reads the same ID
                // from the options for queryID.
                basicOpt.fields.QueryId = basicOpt.QueryId.ToString(); //new GUID
                basicOpt.fields.SearchDataOn = basicOpt.SearchDataOn;
                basicOpt.fields.StartOffset = basicOpt.StartOffset;
                basicOpt.fields.PageSize = basicOpt.PageSize;
                basicOpt.fields.MinumumFileSize = basicOpt.MinumumFileSize;
                basicOpt.fields.MaximumFileSize = basicOpt.MaximumFileSize;
                basicOpt.fields.Query_Type = basicOpt.Query_Type;
                basicOpt.fields.SearchHintIsRequired = basicOpt.SearchHintIsRequired;
                basicOpt.fields.IsRawQuery = basicOpt.IsRawQuery;

                PopulateCommonfieldSubNodes(basicOpt);
            }
        }

        /// <summary>
        /// Builds the app type node and the advanced node from the email and file flags, with email
        /// handled first and then files. The app type node is added to the fields node, and any
        /// error from that add is ignored. The advanced node is stored on the options so that
        /// PopulateSearchCriteria can add it to the query.
        /// </summary>
        private static void PopulateCommonfieldSubNodes(BasicSearchOptions basicOpt)
        {
            DM2WebLib.Query_XML_Classes.SearchAppTypes appType = new DM2WebLib.Query_XML_Classes.SearchAppTypes();
            appType.EMail = basicOpt.SearchEmails;

            DM2WebLib.Query_XML_Classes.AppTypeAdvanced apptypeAdv = new DM2WebLib.Query_XML_Classes.AppTypeAdvanced();

            if (appType.EMail)
            {
                PopulateGranularEmailApptype(appType, basicOpt);
                PopulateEmailOptions(apptypeAdv, basicOpt);
            }

            appType.FileSystem = basicOpt.SearchFiles;
            if (appType.FileSystem)
            {
                PopulateGranularFileApptype(appType, basicOpt);
                PopulateFileSystemOptions(apptypeAdv, basicOpt);
            }


            try
            {
                basicOpt.fields.AddQueryStructure(appType);
            }
            catch
            {
            }

            basicOpt.apptypeAdv = apptypeAdv;

        }

        /// <summary>
        /// Copies the file and share archive/backup flags onto the app type node; a null node is
        /// skipped.
        /// </summary>
        private static void PopulateGranularFileApptype(DM2WebLib.Query_XML_Classes.SearchAppTypes apptypeOptions, BasicSearchOptions basicOpt)
        {
            if (apptypeOptions != null)
            {
                apptypeOptions.FileArchived = basicOpt.FileArchived; //file archived generally discovered
                apptypeOptions.FilesBackedUp = basicOpt.FilesBackedUp;
                apptypeOptions.SPArchived = basicOpt.SPArchived;
                apptypeOptions.SPBackedUp = basicOpt.SPBackedUp;
            }
        }

        /// <summary>
        /// Copies the email archive, backup and journal flags onto the app type node; a null node
        /// is skipped.
        /// </summary>
        private static void PopulateGranularEmailApptype(DM2WebLib.Query_XML_Classes.SearchAppTypes apptypeOptions, BasicSearchOptions basicOpt)
        {
            if (apptypeOptions != null)
            {
                apptypeOptions.ExEMailArchived = basicOpt.ExEMailArchived;
                apptypeOptions.ExEMailBackedup = basicOpt.ExEMailBackedup;
                apptypeOptions.ExEMailJournaled = basicOpt.ExEMailJournaled;
                apptypeOptions.LotusNotes = basicOpt.LotusNotes;
            }
        }

        /// <summary>
        /// Adds the options' email advanced node under the advanced app type node.
        /// </summary>
        private static void PopulateEmailOptions(DM2WebLib.Query_XML_Classes.AppTypeAdvanced appType, BasicSearchOptions basicOpt)
        {
            if (appType != null)
            {
                DM2WebLib.Query_XML_Classes.EMailsAdvanced emailAdvOptions = basicOpt.EmailOptions;
                appType.AddQueryStructure(emailAdvOptions);
            }
        }

        /// <summary>
        /// Adds the options' file advanced node under the advanced app type node.
        /// </summary>
        private static void PopulateFileSystemOptions(DM2WebLib.Query_XML_Classes.AppTypeAdvanced appType, BasicSearchOptions basicOpt)
        {
            if (appType != null)
            {
                DM2WebLib.Query_XML_Classes.FilesAdvanced fileAdvOptions = basicOpt.FileOptions;
                appType.AddQueryStructure(fileAdvOptions);
            }
        }


        /// <summary>
        /// Returns the first node whose runtime type equals the given type exactly, so a subclass
        /// does not match. It returns null when there is no such node.
        /// </summary>
        internal static DM2WebLib.IdmQueryBase GetNode(System.Collections.ArrayList nodeCollection, System.Type nodeType)
        {
            foreach (DM2WebLib.IdmQueryBase node in nodeCollection)
            {
                if (node.GetType() == nodeType)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds all the results to the restore window.
        /// If a result set already exists with the same name, adds to that result set.
        /// </summary>
        public bool AddAllItemsToRestoreBin()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();
            bool retStatus = false;
            com.pelvevel.biz.restore.RestoreAll restoreAll = new com.pelvevel.biz.restore.RestoreAll();
            DM2ContentIndexingDataContract.RestoreAllReq restoreReq = new DM2ContentIndexingDataContract.RestoreAllReq();
            restoreReq.userInfo = new DM2ContentIndexingMsg.UserInfo();
            restoreReq.container = new DM2ContentIndexingMsg.Container();

            // This call also runs getResultSetID, so afterwards m_resultSetID holds either the
            // container GUID or an empty string after a failed creation. That is why the check
            // below tests for empty.
            UpdateItemStatusForPrevRun();

            if (m_resultSetID == "")
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                    "Result set GUID is empty. Cannot add items to review set. Failing ");
                return false;
            }

            DM2ContentIndexingMsg.SearchRequest searchReq = new DM2ContentIndexingMsg.SearchRequest();
            if (null == XmlManagedMsg.XMLDecoder.ReadXml(m_searchRequestStr, searchReq))
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                    "Failed to unserizlize the search request [{0}]", m_searchRequestStr);

                return false;
            }


            // Sends the inner 9.0 request, as PerformSearch does.
            restoreReq.searchRequest = XmlManagedMsg.XMLEncoder.encode(searchReq.searchReq90);
            restoreReq.userInfo.userGuid = m_Params.UserGUID;
            restoreReq.userInfo.userName = m_Params.User;
            restoreReq.container.containerGuid = m_resultSetID;
            restoreReq.container.containerType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerReviewSet;
            restoreReq.eContext = DM2ContentIndexingDataContract.ERetrieveAllContext.eFromDirectorPolicy;

            DM2ContentIndexingDataContract.EventOperation evtOp = null;
            evtOp = populateEventOperation(restoreReq, searchReq.searchReq90);

            CVGuiDataContract.StartPowerRestoreResp resp = restoreAll.restoreAll(restoreReq, true, true, m_Params.JobID, evtOp);

            if (resp.errList != null && resp.errList.Count > 0)
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Failed to add items to review set");
                for (int i = 0; i < resp.errList.Count; i++)
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error: [{0}", resp.errList[i].errorString);
                }
                retStatus = false;
            }
            else
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Successsfully added items into Review set and schedular table");

                retStatus = true;
            }
            return retStatus;
        }

        /// <summary>
        /// Builds the event record for a restore-all. It carries four name/value pairs: the source,
        /// the container GUID, the search keyword (an empty string when the request has none), and
        /// maximum items "0".
        /// </summary>
        private DM2ContentIndexingDataContract.EventOperation populateEventOperation(DM2ContentIndexingDataContract.RestoreAllReq restoreReq, DM2ContentIndexingMsg.CVSearchReq searchReq)
        {
            DM2ContentIndexingDataContract.EventOperation evtOp = new DM2ContentIndexingDataContract.EventOperation();
            evtOp.type = DM2ContentIndexingDataContract.EventType.RestoreAll;
            evtOp.containerGuid = m_resultSetID;
            evtOp.userGuid = m_Params.UserGUID;
            List<DM2ContentIndexingDataContract.ParamNameValuePair> valpairList = new List<DM2ContentIndexingDataContract.ParamNameValuePair>();

            DM2ContentIndexingDataContract.ParamNameValuePair valPair = new DM2ContentIndexingDataContract.ParamNameValuePair();
            valPair.paramName = DM2ContentIndexingDataContract.ParamName.searchSource;
            valPair.paramValue = Convert.ToString(DM2ContentIndexingDataContract.ItemSource.FromDirectorPolicy);
            valpairList.Add(valPair);

            valPair = new DM2ContentIndexingDataContract.ParamNameValuePair();
            valPair.paramName = DM2ContentIndexingDataContract.ParamName.containerguid;
            valPair.paramValue = m_resultSetID;
            valpairList.Add(valPair);

            valPair = new DM2ContentIndexingDataContract.ParamNameValuePair();
            valPair.paramName = DM2ContentIndexingDataContract.ParamName.keyword;
            valPair.paramValue = (searchReq != null && searchReq.advSearchGrp != null && searchReq.advSearchGrp.cvSearchKeyword != null) ? searchReq.advSearchGrp.cvSearchKeyword.keyword : string.Empty;
            valpairList.Add(valPair);

            valPair = new DM2ContentIndexingDataContract.ParamNameValuePair();
            valPair.paramName = DM2ContentIndexingDataContract.ParamName.maximumitems;
            valPair.paramValue = 0.ToString();
            valpairList.Add(valPair);

            evtOp.paramList = valpairList;

            return evtOp;
        }

        /// <summary>
        /// Builds a flag value from the job options, with 2 for legal hold and 4 for an enterprise
        /// restore, so both together give 6. It then has the database update the status of the
        /// review set's items for this policy. It returns early, doing nothing, when no review set
        /// can be found or created.
        /// </summary>
        public void UpdateItemStatusForPrevRun()
        {
            int LEGAL_HOLD = 2; 
            int ERM_RESTORE = 4; 
            int flags = 0;
            if (m_Params.DoLegalHold)
            {
                flags |= LEGAL_HOLD;
            }
            if (m_Params.ERMConnectorInformation != null && m_Params.ERMConnectorInformation.Length > 0)
            {
                flags |= ERM_RESTORE;
            }

            // getResultSetID may create the review set here as a side effect.
            if (getResultSetID() == null)
            {
                Logger.instance().DebugLvl("SearchManager:UpdateItemStatusForPrevRun" , (byte)DebugLevel.LogAlways, "No result set ID.");
                return;
            }

            bool status = new DM2WebDB.dmComplianceDirector().UpdateItemStatusForCompDirectorPolicy(m_Params.ReviewSetOption, m_Params.UserGUID, m_resultSetID, flags, m_Params.JobID);
            Logger.instance().DebugLvl("SearchManager:UpdateItemStatusForPrevRun", (byte)DebugLevel.LogAlways, "Updated status of the items");
            if (!status)
            {
                Logger.instance().DebugLvl("SearchManager:UpdateItemStatusForPrevRun", (byte)DebugLevel.LogAlways, "Failed to update status. See DM2WebLog");
            }
        }

        /// <summary>
        /// Writes one result item as a delimited row through setValuesOnFile. It returns false when
        /// piNode is null or resultSetID is null. A size above 0 and at most 1 KB is raised to
        /// exactly 1, and each item gets a new ResultItemID. The object passed back by reference is
        /// created but not filled in.
        /// </summary>
        private  bool populateRestoreBinItem(string resultSetID, DM2WebLib.Result_XML_Classes.ResultItem eachItem, int index, DM2WebLib.TextFileWriter txtWriterObj, ref DM2WebDB.dmRestoreBinItem _restBinItem)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool retStatus = false;

            DM2WebDB.dmRestoreBinItem restBinItem = null;

            if (this.piNode != null)
            {
                restBinItem = new DM2WebDB.dmRestoreBinItem();
                _restBinItem = restBinItem;

                if (resultSetID != null)
                {
                    if ((eachItem.SizeinKB > 0) && (eachItem.SizeinKB <= 1))
                    {
                        eachItem.SizeinKB = 1;
                    }

                    //update the ResultItemID
                    eachItem.ResultItemID = System.Guid.NewGuid().ToString();
                    retStatus = setValuesOnFile(txtWriterObj, eachItem);
                }
            }
            else
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose, "Error : FAST PI Node is null");
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Returns the cached GUID when it is non-empty. Otherwise it takes the first of the user's
        /// review sets whose name equals ResultSetName, or creates one with that name. A failed
        /// creation stores an empty string and returns null; because the cache test needs a
        /// non-empty value, the next call tries again.
        /// </summary>
        private string getResultSetID()
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            bool resultSetFound = false;
            if (m_resultSetID != null && m_resultSetID.Length > 0)
            {
                return m_resultSetID;
            }

            //Review Container Operation
            com.pelvevel.biz.container.ContainerManagement reviewSetObj = new com.pelvevel.biz.container.ContainerManagement();
            DM2ContentIndexingDataContract.GetContainersReq getReviewSetReq = new DM2ContentIndexingDataContract.GetContainersReq();
            getReviewSetReq.userGuid = m_Params.UserGUID;
            getReviewSetReq.entityType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerReviewSet;
            DM2ContentIndexingDataContract.GetContainersResp getReviewSetResp = reviewSetObj.getContainers(getReviewSetReq);
            if (getReviewSetResp != null)
            {
                foreach (DM2ContentIndexingMsg.Container container in getReviewSetResp.containers)
                {
                    if (container.containerName == m_Params.ResultSetName)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Already exisiting container has been selected");
                        m_resultSetID = container.containerGuid;
                        resultSetFound = true;
                        break;
                    }
                }
            }

            if (!resultSetFound)
            {
                //if the container wasn't found earlier. create a new one.
                Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Going to create a new container");

                DM2ContentIndexingDataContract.ContainerOperationReq newContReq = new DM2ContentIndexingDataContract.ContainerOperationReq();
                newContReq.container = new DM2ContentIndexingMsg.Container();
                newContReq.container.containerName = m_Params.ResultSetName;
                newContReq.container.containerType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerReviewSet;
                newContReq.container.description = "Created by Content Director policy";
                newContReq.entityType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerReviewSet;
                newContReq.operationType = CommonMsg.OperationType.CreateReviewSet;
                newContReq.userGuid = m_Params.UserGUID;
                newContReq.fromSite = DM2ContentIndexingMsg.SiteMode.SiteCustomized;

                DM2ContentIndexingDataContract.ContainerOperationResp containerResp = reviewSetObj.performContainerOperation(newContReq);
                // && binds tighter than ||, so this is true when there is no response at all or
                // when the response lists errors.
                if (containerResp == null || containerResp.errList != null && containerResp.errList.Count > 0)
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Failed to create a review set");
                    for (int i = 0; containerResp != null && i < containerResp.errList.Count; i++)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error: [{0}", containerResp.errList[i].errLogMessage);
                    }
                    m_resultSetID = "";
                    return null;
                }

                m_resultSetID = containerResp.container.containerGuid;
            }

            Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Container GUID is : [{0}", m_resultSetID);
            return m_resultSetID;
        }

        /// <summary>
        /// Builds one bulk-import row. The columns are separated by the DMBulkInsert_Delim setting,
        /// or by the built-in default when that setting is null, and the column order has to match
        /// the import. The row ends with the tag IDs that belong to the current user, separated by
        /// semicolons. It returns the result of the writer's write call.
        /// </summary>
        private bool setValuesOnFile(DM2WebLib.TextFileWriter txtWriterObj, DM2WebLib.Result_XML_Classes.ResultItem eachItem)
        {
            string m = MethodTrace.GetFullyQualifiedMethodName();

            StringBuilder strValues = new StringBuilder(4096);

            String WSBulkRstPathImportDelimiter = new DM2WebDB.dmSetting().GetSetting("DMBulkInsert_Delim") == null ? "CV0X12" : new DM2WebDB.dmSetting().GetSetting("DMBulkInsert_Delim").ToString();
            
            strValues.Append(eachItem.ResultItemID);                                    //ResultItemID
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.CommCellNo);                                      //CommCellNo
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.AFileId);                                         //AFileId
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.AFileOffset);                                     //AFileOffset
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.AFileLength);                                     //FileLen
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.AppType);                                         //AppType
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.SizeinKB);                                        //SizeinKB
            strValues.Append(WSBulkRstPathImportDelimiter);

            // Formats the time with a fixed en-US culture, so the row has the same format whatever
            // the server's locale.
            strValues.Append(eachItem.ModifiedTime.ToString(new CultureInfo("en-US")));                           //ModifiedTime 
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.JobId);
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.BuildXML());                             //Data Column
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.FilePath);
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.ContentId);                                       //ContentId
            strValues.Append(WSBulkRstPathImportDelimiter);

            strValues.Append(eachItem.ClientId);                                        //Client Id
            strValues.Append(WSBulkRstPathImportDelimiter);

            DM2WebLib.Result_XML_Classes.Tags tags = (DM2WebLib.Result_XML_Classes.Tags)eachItem.GetNode(typeof(DM2WebLib.Result_XML_Classes.Tags).ToString());
            DM2WebLib.IdmResultSetBase[] tagNodes = tags.GetNodeList(typeof(DM2WebLib.Result_XML_Classes.Tag).ToString());
            if (tagNodes != null)
            {
                for (int i = 0; i < tagNodes.Length; i++)
                {
                    DM2WebLib.Result_XML_Classes.Tag tagnode = (DM2WebLib.Result_XML_Classes.Tag)tagNodes[i];

                    // Only tags owned by the job's user go into the row; other users' tags are
                    // logged and skipped.
                    if (tagnode.UserID == m_Params.UserGUID)
                    {
                        //tag GUID
                        strValues.Append(tagnode.TagID);
                        if (i != (tagNodes.Length - 1))
                        {
                            strValues.Append(Constants.SEMICOLON_SEPARATOR);
                        }
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose5, "Tag GUIDs added to ResultSet for the current User[{0}] :[{1}]", tagnode.UserID, tagnode.TagID);
                    }
                    else
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose5, "Tag GUIDs not added to ResultSet for the current User[{0}] :[{1}]", m_Params.UserGUID, tagnode.TagID);
                    }
                }
            }
            else
            {
                Logger.instance().DebugLvl(m, (byte)DebugLevel.Verbose5, "Tag list was null so no tags are added{0}.......", string.Empty);
            }

            return txtWriterObj.write(strValues.ToString(), false, true);
        }

        /// <summary>
        /// Loads the review set's unrestored items, sorts each into the to-restore or
        /// already-restored list as addRestoreSearchItems decides, and submits the to-restore list
        /// to the scheduler. It returns false when the destination client ID is not positive, when
        /// the container has no rows (the loader then returns null), or when the submission fails.
        /// </summary>
        protected bool RestoreItems(bool isPSTRestore, bool isRestoreToZIP, bool isLegalHold, ref int jobId, ref int LHJobId, object[] options, bool isERM)
        {
            string METHOD_NAME = "SearchResultsManager::RestoreItems";
            int clientId = Utils.getDestinationClientID();
            if (clientId <= 0)
            {
                Logger.instance().DebugLvl(METHOD_NAME,DM2WebLib.EvDebugDM2Wrapper.DEBUG_LEVEL1,
                    "RESTORE CANNOT PROCEED. DESTINATION CLIENT ID:[{0}].", clientId);
                return false;
            }
            DM2WebDB.InsertPowerRstSearchPathReq rstItemList = new DM2WebDB.InsertPowerRstSearchPathReq();
            DM2WebDB.InsertPowerRstSearchPathReq restoredList = new DM2WebDB.InsertPowerRstSearchPathReq();

            System.Collections.ArrayList arcFilesToSkip = null;
            ArrayList _items = GetRestoreBinItemsByContainerID(m_resultSetID);

            if (_items != null)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    ResultItemDataHolder holdingItem = _items[i] as ResultItemDataHolder;
                    DM2WebLib.Result_XML_Classes.ResultItem resultItem = holdingItem.ResultItemData;
                    // Bit test: an item whose attribute has the composite bit set is restored as a
                    // mailbox.
                    if ((resultItem.Attribute & System.Convert.ToInt32(DM2WebDB.EDMResultSetAttribute.IS_COMPOSITE)) == System.Convert.ToInt32(DM2WebDB.EDMResultSetAttribute.IS_COMPOSITE))
                    {
                        resultItem.AppType = DM2WebLib.APPTYPECONSTANTS.CV_APPTYPE_MSEXCHANGE_MAILBOX;
                    }

                    //arc files configured to be excluded are skipped
                    arcFilesToSkip = Utils.getListofArcFilesTobeSkipped();
                    double toBeViewedTotalSizeInKB = 0;
                    if (arcFilesToSkip != null)
                    {
                        if (!arcFilesToSkip.Contains(resultItem.AFileId.ToString()))
                        {
                            DM2WebDB.dmResultSet.ERestoreStatus status = holdingItem.RestoreStatus;
                            this.addRestoreSearchItems(resultItem, status,
                                isPSTRestore, isRestoreToZIP, isLegalHold, ref rstItemList, ref restoredList, ref toBeViewedTotalSizeInKB, isERM);
                        }
                    }
                    else
                    {
                        DM2WebDB.dmResultSet.ERestoreStatus status = holdingItem.RestoreStatus;
                        this.addRestoreSearchItems(resultItem, status,
                            isPSTRestore, isRestoreToZIP, isLegalHold, ref rstItemList, ref restoredList, ref toBeViewedTotalSizeInKB, isERM);
                    }
                }
            }
            else
            {
                Logger.instance().DebugLvl(METHOD_NAME, DM2WebLib.EvDebugDM2Wrapper.DEBUG_LEVEL2, (ulong)m_Params.JobID,
                    "Failed to get the list of items that should be populated in the schedular table for restore");
                return false;
            }

            Logger.instance().DebugLvl(METHOD_NAME, DM2WebLib.EvDebugDM2Wrapper.DEBUG_LEVEL2, (ulong)m_Params.JobID,
                "To-be-Restored list count [{0}], Restored list count [{1}].", 
                rstItemList.RestoreItemCount, restoredList.RestoreItemCount);

            // jobId and LHJobId are passed on by reference, so the scheduler's values reach
            // submitQuickViewOfResults.
            if (!new DM2WebDB.dmSchedule().SubmitRestoreToScheduler(m_Params.UserGUID, rstItemList, null, ref jobId,ref LHJobId, false))
            {
                Logger.instance().DebugLvl(METHOD_NAME, DM2WebLib.EvDebugDM2Wrapper.DEBUG_LEVEL1, "Restore job could not be submitted.");
                return false;
            }
            Logger.instance().DebugLvl(METHOD_NAME, DM2WebLib.EvDebugDM2Wrapper.DEBUG_LEVEL1, "Restore job submitted successfully.");
            return true;
        }

        /// <summary>
        /// Builds a restore item from the result. For email types it takes the link names from the
        /// email node, using an empty string when there are none; for file system types outside PST
        /// restores it uses the full path as the file name. It then routes the item by restore kind
        /// and its earlier status.
        /// </summary>
        private void addRestoreSearchItems(DM2WebLib.Result_XML_Classes.ResultItem eachItem, DM2WebDB.dmResultSet.ERestoreStatus status,
                            bool isPSTRestore, bool isRestoreToZIP, bool isLegalHold, ref DM2WebDB.InsertPowerRstSearchPathReq rstSearchItemList, ref DM2WebDB.InsertPowerRstSearchPathReq restoredList, ref double toBeViewedTotalSizeInKB, bool isERM)
        {
            DM2WebDB.PowerRstSearchItem item = new DM2WebDB.PowerRstSearchItem(0, 0, eachItem.CommCellNo, eachItem.AppType, eachItem.AppId, (int)eachItem.AFileId,
                                (long)eachItem.AFileOffset, eachItem.FileName, "");
            if (DM2WebLib.Utilities.isEmailTypeIDA(eachItem.AppType))
            {
                DM2WebLib.Result_XML_Classes.EMail email = (DM2WebLib.Result_XML_Classes.EMail)eachItem.GetNode(typeof(DM2WebLib.Result_XML_Classes.AppTypeSpecific).ToString()).GetNode(typeof(DM2WebLib.Result_XML_Classes.EMail).ToString());
                item.exchLinkName = email.Links; //start with the legacy NSF file links. 
                if (email.Links == null)
                {
                    item.exchLinkName = "";
                }
            }
            else if(!isPSTRestore && DM2WebLib.Utilities.isFileSystemTypeIDA(eachItem.AppType))
            {
                item.fileName = eachItem.FilePath;
            }

            item.status = (int)status;
            // add only those files that were not restored or page object
            if (!isPSTRestore && !isLegalHold && !isERM)
            {
                if ((item.status != (int)DM2WebDB.dmResultSet.ERestoreStatus.UI_RESTORE) && (item.status != (int)DM2WebDB.dmResultSet.ERestoreStatus.ARCFILE_INPROG))
                {
                    rstSearchItemList.AddRestoreItem(item);
                    toBeViewedTotalSizeInKB = toBeViewedTotalSizeInKB + eachItem.SizeinKB;
                }
                else
                {
                    restoredList.AddRestoreItem(item);
                }
            }
            //restore all for legal hold and ERM
            else if (isLegalHold || isERM)
            {
                rstSearchItemList.AddRestoreItem(item);
                
            }
            //the pst restore is limited to email apptypes
            else if (isPSTRestore && DM2WebLib.Utilities.isEmailTypeIDA(eachItem.AppType))
            {
                rstSearchItemList.AddRestoreItem(item);
            }
        }

        /// <summary>
        /// Reads the container's unrestored items and parses each row's XML into a result item,
        /// with its ID, attribute flags and restore status taken from the row. It returns null when
        /// there are no rows; rows whose XML does not parse are left out, so the list may be empty.
        /// </summary>
        private ArrayList GetRestoreBinItemsByContainerID(string containerId)
        {
            ArrayList retArrayList = null;
            DataTable dt = new DM2WebDB.dmRestoreBinItem().SelectNonRestoredItemsByContainerId(containerId, true);

            if (dt.Rows.Count > 0)
            {
                retArrayList = new ArrayList();
                foreach (DataRow dr in dt.Rows)
                {
                    string xmlData = dr[((int)DM2WebDB.dmResultSet.Columns.xmlData).ToString()].ToString();
                    string resultItemID = dr[((int)DM2WebDB.dmResultSet.Columns.ResultItemID).ToString()].ToString();
                    int dbflag = Convert.ToInt32(dr[((int)DM2WebDB.dmResultSet.Columns.Attribute).ToString()]);
                    DM2WebDB.dmResultSet.ERestoreStatus restoreStatus = (DM2WebDB.dmResultSet.ERestoreStatus)dr[((int)DM2WebDB.dmResultSet.Columns.Restored).ToString()];

                    DM2WebLib.Result_XML_Classes.ResultItem resultItem = new DM2WebLib.Result_XML_Classes.ResultItem();
                    if (resultItem.ParseXML(xmlData))
                    {
                        resultItem.ResultItemID = resultItemID;
                        resultItem.Attribute = dbflag;
                        retArrayList.Add(new ResultItemDataHolder(resultItem, restoreStatus));
                    }
                }
            }
            return retArrayList;
        }


        #region DM_CONTENT_INDEXING version of Legal Hold Code


        /// <summary>
        /// Creates a compliance policy legal hold when CreateNewLH is set and no hold with the
        /// trimmed name exists; otherwise it looks up the existing hold's policy ID and backup set
        /// ID. In both cases it then adds the review set's items through
        /// AddItemsToExistingLegalHold. It returns false on an empty name, a retention date that is
        /// not in the future, storage policy 0, a failed insert, or IDs that cannot be found.
        /// </summary>
        internal bool SubmitForLegalHoldOldWay(bool isTaggingSelected, bool isERMSeletected)
        {
            string m = "SearchManager:SubmitForLegalHold";

            bool retStatus = false;
            string legalHoldName = m_Params.LegalHoldName.Trim();
            if (this.m_Params.CreateNewLH && !new DM2WebDB.dmLegalHold().Exists(legalHoldName))
            {
                if (!string.IsNullOrEmpty(legalHoldName))
                {
                    DateTime retentionDate = DateTime.MinValue.Date;
                    DateTime retentionTime = retentionDate;
                    //1 to signify to set it as system default
                    if (this.m_Params.LHretentionTime > 0)
                    {
                        retentionTime = Utils.GetDateTimeFromUnixTime(this.m_Params.LHretentionTime);
                        retentionDate = retentionTime; //same thing with cleaner interface.
                    }

                    if (retentionDate.Date != DateTime.MinValue.Date && retentionDate.Date != DateTime.MaxValue.Date)
                    {
                        // A date equal to today is rejected as well; for example, a retention time
                        // that falls today returns false, while tomorrow passes.
                        if (retentionDate.Date <= DateTime.Now.Date)
                        {
                            Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                                "Retention date selected is not valid. Please provide a different date. Retention time Provided in Unix Time: [{0}], DateTime: [{1}]",
                                this.m_Params.LHretentionTime, retentionTime);                                
                            return false;
                        }
                    }
                    
                    string comppolicyID = string.Empty;
                    int backupSetID = -1;
                    int sp = this.m_Params.LegalHoldSP;
                    if (sp == 0)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                           "Please select Retention Policy for the Hold. The retention policy ID:[{0}]", sp);
                        return false;
                    }

                    DM2WebDB.dmLegalHold dmLegalhold = new DM2WebDB.dmLegalHold();
                    retStatus = dmLegalhold.Insert(legalHoldName, "Compliance Policy Created", retentionDate, sp, this.m_Params.LHDestClientID,
                        m_Params.UserGUID, "", DM2WebDB.dmLegalHold.DM2CompliancePolicy_Flags.eCPBackupSet, ref comppolicyID, ref backupSetID);
                    // The insert returns the new policy ID and backup set ID by reference, and
                    // items can be added only when the backup set ID is positive.
                    if (retStatus && backupSetID > 0)
                    {
                        //add items to backup created above
                        if (!AddItemsToExistingLegalHold(comppolicyID, backupSetID, retentionDate, legalHoldName, Constants.NEW_LH))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                            "Unable to create new Legal Hold. compPolicyID: [{0}], backupSetID: [{1}], clientTime : [{2}], legalHoldName : [{3}] ",
                            comppolicyID, backupSetID, retentionDate, legalHoldName);
                        return false;
                    }
                }
                else
                {
                    debug.DebugLvl(m, (byte)DebugLevel.LogAlways, "Legal hold name is empty or null");
                    return false;
                }
            }
            else
            {
                //get the comp policy ID for specified - a legalhold id is just a comp policyID
                string compPolicyID = GetCompliancePolicyId(legalHoldName);
                //get the backupsetID for specified - this requires legalhold's DID 
                int backupSetID = GetBackupSetId(legalHoldName);
                // GetCompliancePolicyId returns an empty string and GetBackupSetId returns -1 (or
                // 0 when the stored value does not parse) when the hold is not found.
                if (compPolicyID == string.Empty || backupSetID <= 0)
                {
                    debug.DebugLvl(m, (byte)DebugLevel.LogAlways, "Failed to find the compliance id or backupset id to add items to legal hold");
                    debug.DebugLvl(m, (byte)DebugLevel.LogAlways, "For LegalHoldName :[{0}], LegalHoldID: [{1}], BackupSetId [{2}] ", legalHoldName, compPolicyID, backupSetID);
                    return false;
                }

                DateTime retentionDate = DateTime.MinValue.Date;
                if (m_Params.LHretentionTime > 0)
                {
                    retentionDate = Utils.GetDateTimeFromUnixTime(m_Params.LHretentionTime);
                }

                //add items to backup existing (existing means LH already existed)
                if (!AddItemsToExistingLegalHold(compPolicyID, backupSetID, retentionDate, legalHoldName, Constants.EXISTING_LH))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region DM2_CONTENT_INDEXING version of Legal hold
        /// <summary>
        /// Uses the container-based legal hold path with reference copy turned off.
        /// </summary>
        internal bool SubmitForLegalHold(bool isTaggingSelected, bool isERMSeletected)
        {            
            return SubmitToLH(false);
        }

        /// <summary>
        /// Checks the retention date, creates the legal hold container when no hold with that name
        /// exists, and then adds items to it. With reference copy on, the items come from the
        /// stored search request; otherwise they come from the review set in m_resultSetID. Any
        /// exception is logged and returns false.
        /// </summary>
        public bool SubmitToLH(bool isReferenceCopy)
        {
            string m = "SearchManager:SubmitToLH";

            bool retStatus = false;
            try
            {
                debug.DebugLvl(m, (byte)DebugLevel.LogAlways, " Submit to Legalhold with ReferenceCopy enabled = [{0}]", isReferenceCopy);
                DateTime retentionDate = DateTime.MinValue.Date;
                DateTime retentionTime = retentionDate;
                //1 or -1 to signify to set it as system default
                if (this.m_Params.LHretentionTime > 0)
                {
                    retentionTime = Utils.GetDateTimeFromUnixTime(this.m_Params.LHretentionTime);
                    retentionDate = retentionTime; //same thing with cleaner interface.
                }

                if (retentionDate.Date != DateTime.MinValue.Date && retentionDate.Date != DateTime.MaxValue.Date)
                {
                    if (retentionDate.Date <= DateTime.Now.Date)
                    {
                        debug.DebugLvl(m, (byte)DebugLevel.LogAlways,
                            "Retention date selected is not valid. Please provide a different date. Retention time Provided in Unix Time: [{0}], DateTime: [{1}]",
                            this.m_Params.LHretentionTime, retentionTime);
                        return false;
                    }
                }

                com.pelvevel.biz.legalhold.LegalHoldImpl lhObj = new com.pelvevel.biz.legalhold.LegalHoldImpl();

                if (!lhObj.isLegalHoldNameExist(this.m_Params.LegalHoldName))
                {
                    // LH - Create Legal Hold 
                    com.pelvevel.biz.container.ContainerManagement containerMgmtObj = new com.pelvevel.biz.container.ContainerManagement();
                    DM2ContentIndexingDataContract.ContainerOperationReq createContReq = new DM2ContentIndexingDataContract.ContainerOperationReq();
                    createContReq.container = new DM2ContentIndexingMsg.Container();
                    createContReq.container.containerName = m_Params.LegalHoldName;
                    createContReq.container.containerType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerLegalHold;
                    createContReq.container.description = "Created by Content Director policy";
                    createContReq.entityType = DM2ContentIndexingMsg.DM2EntityType.DM2ContainerLegalHold;
                    createContReq.operationType = CommonMsg.OperationType.CreateLegalHold;
                    createContReq.userGuid = m_Params.UserGUID;
                    createContReq.fromSite = DM2ContentIndexingMsg.SiteMode.SiteCustomized;
                    createContReq.container.legalHold = new DM2ContentIndexingMsg.LegalHold();
                    createContReq.container.legalHold.description = "Created by Content Director policy";
                    createContReq.container.legalHold.emailIds = "";
                    createContReq.container.legalHold.name = m_Params.LegalHoldName;
                    createContReq.container.legalHold.userId = m_Params.UserGUID;
                    createContReq.container.legalHold.storagePolicy = m_Params.LegalHoldSP;
                    // The retention value is passed in the same units as it arrives in the
                    // parameters; only the date check above converts it.
                    createContReq.container.legalHold.retentionPeriod = m_Params.LHretentionTime;
                    if (isReferenceCopy)
                    {
                        createContReq.container.legalHold.isReferenceCopy = 1;
                    }
                    DM2ContentIndexingDataContract.ContainerOperationResp containerOpResp = containerMgmtObj.performContainerOperation(createContReq);
                    if (containerOpResp.errList != null && containerOpResp.errList.Count > 0)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Failed to create a legal hold");
                        for (int i = 0; i < containerOpResp.errList.Count; i++)
                        {
                            Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error: [{0}", containerOpResp.errList[i].errLogMessage);
                        }
                        retStatus = false;
                        return retStatus;
                    }
                    else
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Created legal hold [{0}]", m_Params.LegalHoldName);
                    }
                }
                else
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Legal hold [{0}] already exisits", m_Params.LegalHoldName);
                }

                com.pelvevel.biz.container.ContainerManagement containerMgmtObj2 = new com.pelvevel.biz.container.ContainerManagement();
                DM2ContentIndexingDataContract.ContainerItemOpearationReq reqContainerOpOnItems = new DM2ContentIndexingDataContract.ContainerItemOpearationReq();

                reqContainerOpOnItems.jobId = m_Params.JobID;
                reqContainerOpOnItems.isCompliancePolicy = true;
                
                if (isReferenceCopy)
                {
                    reqContainerOpOnItems.operationOn = DM2ContentIndexingDataContract.ContainerItemOpOn.FromSearchRequest;
                    DM2ContentIndexingMsg.SearchRequest searchReq = new DM2ContentIndexingMsg.SearchRequest();
                    if (null == XmlManagedMsg.XMLDecoder.ReadXml(m_searchRequestStr, searchReq))
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                            "Failed to unserizlize the search request [{0}]", m_searchRequestStr);

                        return false;
                    }

                    reqContainerOpOnItems.searchRequest = XmlManagedMsg.XMLEncoder.encode(searchReq.searchReq90);
                }
                else
                {
                    reqContainerOpOnItems.operationOn = DM2ContentIndexingDataContract.ContainerItemOpOn.FromContainer;
                    reqContainerOpOnItems.orgContainer = new DM2ContentIndexingMsg.Container();
                    reqContainerOpOnItems.orgContainer.containerGuid = this.m_resultSetID;
                }
                reqContainerOpOnItems.operationType = DM2ContentIndexingDataContract.ContainerItemOpType.Add;
                reqContainerOpOnItems.userInfo = new DM2ContentIndexingMsg.UserInfo();
                reqContainerOpOnItems.userInfo.userGuid = m_Params.UserGUID;
                com.pelvevel.biz.legalhold.LegalHoldImpl legalholdObj = new com.pelvevel.biz.legalhold.LegalHoldImpl();
                // The hold is fetched by name whether or not it was created just now, so both
                // branches above reach the same container.
                reqContainerOpOnItems.container = legalholdObj.getLegalHold(m_Params.LegalHoldName, m_Params.UserGUID);

                //run pruning operation here.
                DM2ContentIndexingDataContract.EventOperation evtOp = null;
                // Pruning runs only for container-based adds with a positive job ID and a hold
                // that was found.
                if (!isReferenceCopy && m_Params.JobID > 0 && reqContainerOpOnItems.container != null)
                {
                    bool prunelhstatus = legalholdObj.PruneLegalHoldItemsToBackup(reqContainerOpOnItems.container.containerGuid, reqContainerOpOnItems.jobId);
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways,
                    "Pruning for JobId [{0}] returned with value [{1}]..", m_Params.JobID, prunelhstatus);
                }
                DM2ContentIndexingDataContract.ContainerOperationResp resp = containerMgmtObj2.PerformContainerItemOperation(reqContainerOpOnItems, evtOp);

                if (resp.errList != null && resp.errList.Count > 0)
                {
                    retStatus = false;
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Failed to add items to legal hold");
                    for (int i = 0; i < resp.errList.Count; i++)
                    {
                        Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Error: [{0}", resp.errList[i].errLogMessage);
                    }
                }
                else
                {
                    Logger.instance().DebugLvl(m, (byte)DebugLevel.LogAlways, "Added items to LegalHold");
                    retStatus = true;
                }

            }
            catch (Exception e)
            {
                Logger.instance().logException(m, e);
                retStatus = false;
            }
            return retStatus;
        }
       
        #endregion

        public bool PopulateERMOptions()
        {
            return true;
        }
        #region helper routines to query or update DB from DM2WebDB directly.

        /// <summary>
        /// Returns the policy ID of the first legal hold row whose name matches, or an empty string
        /// if none does. The table is loaded once, with the name given on the first call, and is
        /// then reused by this method and GetBackupSetId.
        /// </summary>
        public string GetCompliancePolicyId(string legalHoldName)
        {
            string m = "SearchManager:GetCompliancePolicyId";

            string compPolicyID = string.Empty;
            if (legalHoldDT == null)
            {
                legalHoldDT = new DM2WebDB.dmLegalHold().Select(legalHoldName, null);
            }
            if (legalHoldDT != null && legalHoldDT.Rows.Count > 0)
            {
                for (int i = 0; i < legalHoldDT.Rows.Count; i++)
                {
                    DataRow row = legalHoldDT.Rows[i];
                    string compName = row[((int)DM2WebDB.dmLegalHold.Columns.CompPolicyName).ToString()].ToString();
                    if (legalHoldName == compName)
                    {
                        compPolicyID = row[((int)DM2WebDB.dmLegalHold.Columns.CompPolicyID).ToString()].ToString();
                        break;
                    }
                }
            }
            debug.DebugLvl(m, (byte)DebugLevel.Verbose4, "For LegalHoldName :[{0}], LegalHoldID: [{1}]", legalHoldName, compPolicyID);
            return compPolicyID;
        }


        /// <summary>
        /// Returns the backup set ID of the first legal hold row whose name matches, or -1 if none
        /// does. If the stored value does not parse, TryParse leaves 0, which callers treat as not
        /// found through their "&lt;= 0" check.
        /// </summary>
        public int GetBackupSetId(string legaholdName)
        {
            string m = "SearchManager:GetBackupSetId";
            int backupSetId = -1;
            if (legalHoldDT == null)
            {
                legalHoldDT = new DM2WebDB.dmLegalHold().Select(legaholdName, null);
            }
            if (legalHoldDT != null && legalHoldDT.Rows.Count > 0)
            {
                for (int i = 0; i < legalHoldDT.Rows.Count; i++)
                {
                    DataRow row = legalHoldDT.Rows[i];
                    string compName = row[((int)DM2WebDB.dmLegalHold.Columns.CompPolicyName).ToString()].ToString();
                    if (legaholdName == compName)
                    {
                        int.TryParse(row[((int)DM2WebDB.dmLegalHold.Columns.BackupsetId).ToString()].ToString(), out backupSetId);
                        break;
                    }
                }
            }
            debug.DebugLvl(m, (byte)DebugLevel.Verbose4, "For LegalHoldName :[{0}], BackupSetID: [{1}]", legaholdName, backupSetId);
            return backupSetId;
        }

        /// <summary>
        /// Turns each item of the review set into a legal hold backup row with the given policy and
        /// backup set, and bulk-inserts the rows from a staging path made of DM2StagingPath
        /// followed by the user GUID. It returns true when there are no items to insert, and false
        /// only when the bulk insert fails or an exception is thrown.
        /// </summary>
        private bool AddItemsToExistingLegalHold(string compPolicyID, int backupSetID, DateTime clientTime, string legalHoldName, int attr)
        {
            string meth = "AddItemsToLegalHold";
            try
            {
                int restoreJobId = m_Params.JobID;
                int LHJobId = m_Params.JobID;

                //get source items to backup by query on request id
                ArrayList items = GetRestoreBinItemsByContainerID(m_resultSetID);
                object[] args = new object[] { backupSetID, clientTime };

                //begin populating legal hold.
                DM2WebDB.LegalHoldItemsToBackup allItemsToBackup = new DM2WebDB.LegalHoldItemsToBackup();
                string legalHoldPolicy = compPolicyID;

                if (!string.IsNullOrEmpty(legalHoldName) && items != null && items.Count > 0)
                {
                    #region populate legal hold items in Bulk manner.
                    string startTime = "<ContainerInfo />";
                    int truncLength = Utils.getTruncateLength();
                    // Settings of zero or less fall back to 512 characters, both here and for the
                    // subject length below.
                    if (truncLength <= 0)
                    {
                        //set a reasonable default incase it returned a null or negative value
                        truncLength = 512;
                    }
                    int maxSubjectLength = Utils.getMaxSubjectLineLength();
                    if (maxSubjectLength <= 0)
                    {
                        //set a reasonable default incase it returned a null or negative value
                        maxSubjectLength = 512;
                    }

                    for (int nItems = 0; nItems < items.Count; nItems++)
                    {
                        ResultItemDataHolder item = items[nItems] as ResultItemDataHolder;
                        DM2WebLib.Result_XML_Classes.ResultItem resultItem = item.ResultItemData;

                        string fileName = string.Empty;

                        string userEmailId = string.Empty;
                        string userAlias = string.Empty;
                        string vaultDocumentName = string.Empty;

                        if (DM2WebLib.Utilities.isEmailTypeIDA(resultItem.AppType))
                        {
                            // Email items are named after their subject with ".msg" added; for
                            // types that isLotusNotesTypeIDA accepts, no extension is added.
                            string attachmentNodeNameSpec = ".msg";
                            if (DM2WebLib.Utilities.isLotusNotesTypeIDA(resultItem.AppType))
                            {
                                attachmentNodeNameSpec = "";
                            }

                            DM2WebLib.Result_XML_Classes.EMail email = (DM2WebLib.Result_XML_Classes.EMail)resultItem.GetNode(typeof(DM2WebLib.Result_XML_Classes.AppTypeSpecific).ToString()).GetNode(typeof(DM2WebLib.Result_XML_Classes.EMail).ToString());
                            if (email != null && email.Subject != null
                                && email.Subject.Trim() != string.Empty)
                            {
                                if (email.Subject.Length > maxSubjectLength)
                                {
                                    //truncate if necessary to the maximum supported subject length setting available in DB
                                    email.Subject = email.Subject.Substring(0, maxSubjectLength - 1);
                                }
                                fileName = email.Subject + attachmentNodeNameSpec;
                            }
                            else
                            {
                                //no subject line, use genericized text
                                fileName = "Untitled" + attachmentNodeNameSpec;
                            }
                            if (email != null && !string.IsNullOrEmpty(email.From))
                            {
                                userEmailId = com.pelvevel.biz.container.ContainerUtils.getOwnerName(email.From);
                            }
                            
                        }
                        else
                        {
                            fileName = resultItem.FileName;
                            vaultDocumentName = resultItem.FolderPath;
                        }

                        //truncate the CDRDynTeaser column to match the db limits.
                        if (resultItem.DynTeaser != null && resultItem.DynTeaser.Length > truncLength)
                        {
                            // Shortens the teaser by the same rule as the subject, to truncLength
                            // minus one characters.
                            resultItem.DynTeaser = resultItem.DynTeaser.Substring(0, truncLength - 1);
                        }
                        DM2WebDB.LegalHoldBackupItem backupItem = new DM2WebDB.LegalHoldBackupItem(LHJobId, 2,
                            resultItem.CommCellNo, legalHoldPolicy, m_resultSetID,
                            resultItem.ResultItemID, resultItem.BuildXML(), string.Empty, legalHoldName,
                            Utils.GetClientName(resultItem.ClientId), DM2WebLib.Utilities.GetAppTypeDescription(resultItem.AppType),
                            fileName, string.Empty, startTime, resultItem.Comments,
                            userEmailId, userAlias, vaultDocumentName);
                        allItemsToBackup.AddItemToBackup(backupItem);
                    }
                    #endregion
                }
                // Both IDs were copied from JobID, so this holds whenever the job ID is positive.
                if (restoreJobId > 0 || LHJobId > 0)
                {
                    if (allItemsToBackup.BackupItemCount > 0)
                    {
                        for (int i = 0; i < allItemsToBackup.BackupItemCount; i++)
                        {
                            // Stamps every row with the legal hold job ID before the insert.
                            allItemsToBackup[i].JobId = LHJobId;
                        }

                        String stagingPath = m_Params.DM2StagingPath + m_Params.UserGUID;

                        if (new DM2WebDB.dmLegalHoldItemsToBackup().BulkInsertLegalHoldItemsToBackup(allItemsToBackup, stagingPath))
                        {
                            debug.DebugLvl(meth, (byte)DebugLevel.Verbose, "Received Parameters : Power Restore JobID [{0}]", restoreJobId);
                            debug.DebugLvl(meth, (byte)DebugLevel.Verbose, "Received Parameters : Legal Hold JobID [{0}]", LHJobId);
                            debug.DebugLvl(meth, (byte)DebugLevel.Verbose, "Inserted Legal Hold items successfully");
                        }
                        else
                        {
                            debug.DebugLvl(meth, (byte)DebugLevel.LogAlways, "Received Parameters : Power Restore JobID [{0}]", restoreJobId);
                            debug.DebugLvl(meth, (byte)DebugLevel.LogAlways, "Received Parameters : Legal Hold JobID [{0}]", LHJobId);
                            debug.DebugLvl(meth, (byte)DebugLevel.LogAlways, "Failed to insert Legal Hold items.");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                debug.logException(meth, e);
                return false; ;
            }
            return true;
        }
        #endregion


        /// <summary>
        /// Returns the name of a tag, first from the cache and otherwise from the database, caching
        /// each row it reads. An empty ID returns an empty string. A miss leaves tagName null,
        /// because TryGetValue resets it, so an ID with no database row returns null.
        /// </summary>
        private string GetTagName(string tagID)
        {
            string tagName = string.Empty;

            if (!string.IsNullOrEmpty(tagID))
            {
                if (tagDict == null)
                {
                    tagDict = new Dictionary<string, string>();
                }

                //get the tag name by using the accumulated dict if possible
                tagDict.TryGetValue(tagID, out tagName);

                //if dict doesn't have it, go back to the db and re-query it
                if (string.IsNullOrEmpty(tagName))
                {
                    // The minus-one cast needs unchecked because it is a constant outside the
                    // enum's named values; it is passed to the query as given.
                    tagTable = new DM2WebDB.dmTagging().getTagInfo(tagID, 0, unchecked((DM2WebDB.EDMEnabledDisabledTag)(-1)));
                    foreach (DataRow row in tagTable.Rows)
                    {
                        tagName = row[((int)DM2WebDB.dmTagging.Columns.name).ToString()].ToString();
                        tagDict.Add(tagID, tagName);
                    }
                }
            }
            return tagName;
        }
        /// <summary>
        /// Adds the listed tags to, and then removes the listed tags from, all items of the review
        /// set in m_resultSetID. It returns true when adding succeeded; otherwise it returns the
        /// removal result. For example, with no tags to add and a successful removal it returns
        /// true, and with both lists empty it returns false.
        /// </summary>
        internal bool SubmitForTagging()
        {
            string m = "SearchManager:SubmitForTagging";

            string requestID = this.m_resultSetID; //this is RequestID
            string user = this.m_Params.UserGUID;
            bool belongstoSet = true;

            bool status = true;
            bool retstatusAdd = false;
            bool retstatusDel = false;
            if (this.m_Params.TagListAdd.Count > 0)
            {
                System.Collections.ArrayList tagAddList = this.m_Params.TagListAdd;
                // Both lists are applied to the whole set through the database layer, with the job
                // ID passed on.
                retstatusAdd = new DM2WebDB.dmTagging().AddTagsOnAllItems(requestID, user, tagAddList, belongstoSet, -1, status, this.m_Params.JobID);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Adding all tags returned [{0}]", retstatusAdd);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "RestoreBinID :[{0}]", requestID);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Logged in User :[{0}]", user);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Number of tags :[{0}]", (tagAddList != null) ? tagAddList.Count : 0);
            }
            //now do the same for tags to be removed.
            if (this.m_Params.TagListDelete.Count > 0)
            {
                System.Collections.ArrayList tagDelList = this.m_Params.TagListDelete;
                retstatusDel = new DM2WebDB.dmTagging().RemoveTagsOnAllItems(requestID, user, tagDelList, belongstoSet, -1, status, this.m_Params.JobID);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Removing all tags returned [{0}]", retstatusDel);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "RestoreBinID :[{0}]", requestID);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Logged in User :[{0}]", user);
                debug.DebugLvl(m, (byte)DebugLevel.Verbose5, "Number of tags :[{0}]", (tagDelList != null) ? tagDelList.Count : 0);
            }

            // The add result takes precedence; the removal result matters only when adding did not
            // succeed or was not attempted.
            if (!retstatusAdd)
            {
                //if adding was unsuccessful, return whatever we got back from deleted as it is.
                return retstatusDel;
            }
            else
            {
                //always return success since it means the tags were added.
                return true;
            }
        }
    }
}
