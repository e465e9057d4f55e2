/*
 * Tests three parts of DM2WebLib. SearchRequestConverter turns an old content-indexing search
 * request, read from XML by XMLHelper, or a plain keyword into a CVSearchReq. The query and result
 * XML classes parse and build their own XML. dmConf keeps static connection settings. The
 * converter is used in order: construct it, optionally add paths and parameters, then call
 * getNewRequest.
 */
using System.Collections.Generic;
using DM2ContentIndexingMsg;
using Xunit;
using DM2WebLib.Query_XML_Classes;
using DM2WebLib.Result_XML_Classes;

namespace Tests.DM2WebLib
{
    using global::DM2WebLib;

    public class SearchRequestConverterTests
    {
        /// <summary>
        /// Wraps the given attributes and inner elements in a cFieldsAllUsers element and adds a
        /// fixed e-mail filter whose from and to receive dates are equal. It then reads the XML
        /// into the old SearchRequest and converts that.
        /// </summary>
        private static CVSearchReq Convert(string allUsersAttrs, string inner)
        {
            string xml = "<DM2ContentIndexing_SearchRequest><cFieldsAllUsers " + allUsersAttrs + ">" + inner + "</cFieldsAllUsers>"
                + "<appTypeSpecific><eMail from=\"alice\" receiveFromDate=\"5\" receiveToDate=\"5\" /></appTypeSpecific></DM2ContentIndexing_SearchRequest>";
            SearchRequest old = (SearchRequest)XMLHelper.ReadXml(xml, new SearchRequest());
            return new SearchRequestConverter(old).getNewRequest();
        }

        [Fact]
        public void OldRequestBecomesCVSearchReq()
        {
            // sizeRangeMax alone becomes an integer range from 0 to 1024, and sortDirection 1
            // becomes Ascending. searchPrimarySecondary Offline sets the galaxy filter's search
            // type, while the request mode stays ONLINE.
            CVSearchReq req = Convert("searchRequestId=\"r1\" keyWords=\"budget\" pageSize=\"20\" sortBy=\"path\" sortDirection=\"1\" sizeRangeMax=\"1024\" searchPrimarySecondary=\"Offline\"",
                "<tags>t1</tags><client>0</client><client>3</client><iDAs>33</iDAs>");
            Assert.Equal("r1", req.requestId);
            Assert.Equal("budget", req.advSearchGrp.cvSearchKeyword.keyword);
            Assert.Equal(SiteMode.ONLINE, req.mode);
            Assert.Equal(20u, req.searchProcessingInfo.pageSize);

            FieldValue tags = req.advSearchGrp.commonFilter[0].filter.filters[0];
            Assert.Equal("TAGS", tags.field);
            Assert.Equal("phrase", tags.fieldValues.valtype.modifiers[0].value);
            FieldValue size = req.advSearchGrp.fileFilter[0].filter.filters[0];
            Assert.Equal(new List<string> { "0", "1024" }, size.fieldValues.values);
            Assert.Equal(ValueDataType.integer, size.fieldValues.valtype.valTyp);
            Assert.Equal("range", size.fieldValues.valtype.modifiers[0].field);
            Assert.Equal(IRBooleanOperator.OR, req.advSearchGrp.emailFilter[0].interGroupOP);

            // equal receive dates add no date filter; client 0 is skipped, the kept one carries the iDAs
            Assert.Single(req.advSearchGrp.emailFilter[0].filter.filters);
            CVGalaxySecurityGroup site = req.advSearchGrp.galaxyFilter[0];
            Assert.Equal(CVSearchType.OFFLINE, site.searchType);
            Assert.Equal(3, Assert.Single(site.clients).clientId);
            Assert.Equal(new List<string> { "33" }, site.clients[0].appTypeGroups);

            // old sort names map to the new ones, an unknown one falls back to size
            List<SearchParameters> ps = req.searchProcessingInfo.queryParams;
            Assert.Equal("filePath", ps.Find(p => p.param == "SORTFIELD").value);
            Assert.Equal("Ascending", ps.Find(p => p.param == "SORT_STYLE").value);
            // Path differs from the path used above only in case, yet it still falls back to
            // sizeKB.
            Assert.Equal("sizeKB", LegacySearchSortName.getNewSortName("Path"));
        }

        [Fact]
        public void RawQueryAndBlankValues()
        {
            // With isRawQuery 1 the keywords become the raw query text, and an empty tags element
            // adds no common filter.
            CVSearchReq req = Convert("keyWords=\"title:x\" isRawQuery=\"1\" sortBy=\"size\"", "<tags></tags>");
            Assert.Equal(SearchMode.RAW, req.advSearchGrp.modeOfQuerying);
            Assert.Equal("title:x", req.advSearchGrp.rawQuery);
            Assert.Empty(req.advSearchGrp.commonFilter);

            // a null old request is recorded as an error, not thrown
            Assert.Null(new SearchRequestConverter((SearchRequest)null).getNewRequest().advSearchGrp.cvSearchKeyword.keyword);
        }

        [Fact]
        public void KeywordRequestWithClientPath()
        {
            // With -5 and 0 as the last two arguments, the request still ends up with page size 50
            // and result offset 0.
            SearchRequestConverter c = new SearchRequestConverter("invoice", SiteMode.DM, "g1", -5, 0);
            // A client name and path become a CI_URL file filter whose values are joined by OR,
            // plus a FILE galaxy filter that names the client.
            c.AddFilePath("fs01", "C:\\data");
            c.AddQueryParameters(new Dictionary<string, string> { { "ignore_case", "true" } });
            CVSearchReq req = c.getNewRequest();
            Assert.Equal(50u, req.searchProcessingInfo.pageSize);
            Assert.Equal(0, req.searchProcessingInfo.resultOffset);
            FieldValue path = req.advSearchGrp.fileFilter[0].filter.filters[0];
            Assert.Equal("CI_URL", path.field);
            Assert.Equal(IRBooleanOperator.OR, path.intraFieldOp);
            Assert.Equal(CVSearchType.FILE, req.advSearchGrp.galaxyFilter[0].applicationType);
            Assert.Equal("fs01", req.advSearchGrp.galaxyFilter[0].clients[0].clientName);
            Assert.Equal("ignore_case", req.searchProcessingInfo.queryParams[0].param);
        }
    }

    public class QueryResultXmlTests
    {
        [Fact]
        public void SharePointSelectionSurvivesRoundTrip()
        {
            // Both FileSystem and SharePoint are set, so the round trip shows that SharePoint
            // survives beside another selected type.
            string xml = new SearchAppTypes { FileSystem = true, SharePoint = true }.BuildQueryXML();
            SearchAppTypes parsed = new SearchAppTypes();
            Assert.True(parsed.ParseXML(xml));
            Assert.True(parsed.SharePoint);
        }

        [Fact]
        public void TagOperatorBeforeValIsKept()
        {
            CommonFields cf = new CommonFields();
            // intraoperator comes before val in the element and 1 is read as containsAny; the
            // trailing semicolon in a;b; adds no third tag.
            Assert.True(cf.ParseXML("<cFieldsAllUsers keyWords=\"x\"><tags intraoperator=\"1\" val=\"a;b;\" /></cFieldsAllUsers>"));
            Assert.Equal(IntraFieldRelationOperator.containsAny, cf.TagOperator);
            Assert.Equal(2, cf.TagList.Count);
        }

        [Fact]
        public void ResultItemTakesAnEmptyPath()
        {
            ResultItem item = new ResultItem();
            // An empty path must give an empty FileName instead of failing.
            item.FilePath = "";
            Assert.Equal("", item.FileName);
        }
    }

    public class DmConfTests
    {
        [Fact]
        public void ServiceModeKeepsTheGivenStrings()
        {
            // dmConf is static, so these values stay set for any later code in the same process.
            dmConf.SetDBInfo("server=x;database=dornenia;", "server=x;database=dm2;", "C:\\stage", "web01", "Instance001");
            Assert.Equal("server=x;database=dornenia;", dmConf.GetDorneNiaDBConnectionString());
            Assert.Equal("server=x;database=dm2;", dmConf.GetDBConnectionString());
            // the SRM string is the DorneNia one with the database name replaced, case-sensitively
            Assert.Equal("server=x;database=srm;", dmConf.GetSRMDBConnectionString());
            Assert.Equal("Instance001", dmConf.getInstanceName());
        }
    }
}
