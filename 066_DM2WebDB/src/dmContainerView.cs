/*
 * Turns saved container-view filter criteria into queries over the ResultItemView table and
 * returns one page of matching items as search results. GetViewFilters reads a view's stored
 * criteria and GetSearchRequestForView repackages them as a search request. GetItems walks the
 * criteria, maps each CriteriaFieldId through criteriaFieldMap to one of the per-field Test
 * helpers, and joins their predicates with And into one where-expression. It then limits that
 * expression to the user's containers, sorts, counts, pages and returns each row as its
 * ContainerID followed by its ResultSet text. createResponse splits those strings back apart to
 * build the response that the GetContainerViewItems overloads return.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;


using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebDB.dataContext;
using DM2WebDB.SQL2005;


namespace DM2WebDB
{
    /// <summary>
    /// Summary description for dmContainerView
    /// </summary>
    /// 

    public class dmContainerView : dmBase
    {
        /*
         * v1.2 R2 [Hybrid View] Enhanced CV with filtering
         * 
         * Adding new methods to support CV filtering in C# layer for CVSearch results
         * 
         * Contols
         * Input item guid set
         * Input criteria
         * Ouput item guid subset
         * 
         * */

        //v1.2 R2 [Hybrid View] Enhanced CV with filtering
        private static Dictionary<string, string> criteriaFieldMap = new Dictionary<string, string>();
        /// <summary>
        /// Values of FilterValues that the tag, comment and legal-hold status tests read as include
        /// ("1") or exclude ("2"); any other value makes those tests add no condition.
        /// </summary>
        private static readonly string includeStr = "1";
        private static readonly string excludeStr = "2";

        /// <summary>
        /// Fills criteriaFieldMap once, keyed by the ItemViewFilterOption name, with the fixed
        /// field id that a stored criterion carries in CriteriaFieldId. GetItems and
        /// TaggedItemsTest look up these keys with the indexer, so every option they use must be
        /// added here or the lookup throws KeyNotFoundException.
        /// </summary>
        static dmContainerView()
        {
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.TAGGEDITEMS.ToString(), "04AE3265-0A02-448F-B919-5BEAD6A620BC");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.FILENAME.ToString(), "17F863C7-8602-49C8-9936-F1CE43A6FA61");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.ITEMMODIFIEDTIME.ToString(), "30F982E6-F0C2-4575-B6A4-8A564BCE8CB6");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.CREATEDTIME.ToString(), "652DDC92-6BC7-4D92-A421-E5A6C6E90286");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.COMMENTSTATUS.ToString(), "6E93548D-83C4-4926-871D-172714329023");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.INCLUDEEXCLUDELEGALHOLD.ToString(), "7E4EE992-33A4-47B9-AE45-2A5102E5FBF3");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.APPTYPE.ToString(), "A5960B22-19B2-47F9-8B28-10D717A27FD3");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.CONTAINERGUID.ToString(), "245B72FF-187E-492B-897D-1BA2EF8C177D");
            criteriaFieldMap.Add(DM2ContentIndexingMsg.ItemViewFilterOption.TAGSTATUS.ToString(), "086BC036-BE6A-4A49-8D2C-3E7CCF468139");
        }

        /// <summary>
        /// Exposes the shared map itself, not a copy, so a change made through this property is
        /// seen by every later GetItems call.
        /// </summary>
        public static Dictionary<string, string> CriteriaFieldMap
        {
            get { return dmContainerView.criteriaFieldMap; }
        }

        /// <summary>
        /// Adds the container view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="UserGUID">The user GUID.</param>
        /// <param name="ContainerType">Type of the container.</param>
        /// <returns></returns>
        public static string AddContainerView(string viewName, string UserGUID, int ContainerType)
        {
            // Starts as string.Empty and is returned as whatever AddContainerView writes back
            // through the ref argument.
            string newViewGuid = string.Empty;
            // The data context is disposed as soon as the insert returns; only the new view id
            // leaves the block.
            using (ResultItemViewDataContext dataContext = new ResultItemViewDataContext(dmConf.GetDBConnectionString()))
            {
                dataContext.AddContainerView(viewName, ContainerType, UserGUID, ref newViewGuid);
            }
            return newViewGuid;
        }


        /// <summary>
        /// Deletes the container view.
        /// </summary>
        /// <param name="viewId">The view id.</param>
        /// <returns></returns>
        public static bool deleteContainerView (string viewId)
        {
            // A null or empty id returns false without creating sqlContainerView or reaching the
            // database.
            if (!string.IsNullOrEmpty(viewId))
            {
                return new sqlContainerView().deleteContainerView(viewId);
                
            }

            return false;
        }

        /// <summary>
        /// Returns view filters for the given view id.
        /// </summary>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public static DM2ContentIndexingMsg.ItemViewFilterReq GetViewFilters(string viewId)
        {
            List<DM2ContentIndexingMsg.ViewFilterCriteria> filters = new List<DM2ContentIndexingMsg.ViewFilterCriteria>();
            DM2ContentIndexingMsg.ViewFilterCriteria filter = null;

            // filterReq holds a reference to the filters list, so rows added in the loop below
            // show up in the returned request without any further assignment.
            DM2ContentIndexingMsg.ItemViewFilterReq filterReq = new DM2ContentIndexingMsg.ItemViewFilterReq();
            filterReq.filters = filters;
            DataTable dtViewFilters = new sqlContainerView().getContainerViewDetails(viewId);

            // No table or no rows returns null rather than a request with an empty list, so
            // callers must check for null.
            if (dtViewFilters != null && dtViewFilters.Rows.Count > 0)
            {
                foreach (DataRow row in dtViewFilters.Rows)
                {
                    filter = new DM2ContentIndexingMsg.ViewFilterCriteria();
                    filter.RequestId = Convert.ToString(row["RequestId"]);
                    filter.Seperator = Convert.ToString(row["Seperator"]);
                    filter.Id = Convert.ToInt32(row["Id"]);
                    filter.CriteriaFieldId = Convert.ToString(row["CriteriaFieldId"]);
                    filter.FilterValues = Convert.ToString(row["FilterValues"]);
                    //v1.3
                    filter.intraFieldOperator = row["IntraFieldOperator"] != DBNull.Value && Enum.IsDefined(typeof(DM2ContentIndexingMsg.IRBooleanOperator), row["IntraFieldOperator"]) ? (DM2ContentIndexingMsg.IRBooleanOperator)Convert.ToInt32(row["IntraFieldOperator"]) : DM2ContentIndexingMsg.IRBooleanOperator.NOOPERATOR;
                    filters.Add(filter);
                }

                return filterReq;
            }

            return null;
        }

        /// <summary>
        /// Builds a search request with one common group that holds a FieldValue for each stored
        /// criterion of the view; the view id also serves as the request id.
        /// </summary>
        public static DM2ContentIndexingMsg.CVSearchReq GetSearchRequestForView(string viewId)
        {
            DM2ContentIndexingMsg.CVSearchReq searchReq = new DM2ContentIndexingMsg.CVSearchReq();
            searchReq.requestId = viewId;
            searchReq.advSearchGrp = new DM2ContentIndexingMsg.CvAdvancedSearchGroup();
            searchReq.advSearchGrp.commonFilter = new List<DM2ContentIndexingMsg.CVSearchGroup>();

            DM2ContentIndexingMsg.CVSearchGroup group1 = new DM2ContentIndexingMsg.CVSearchGroup();
            group1.filter = new DM2ContentIndexingMsg.CVSearchFilter();
            group1.filter.filters = new List<DM2ContentIndexingMsg.FieldValue>();

            // group1 is added before it is filled; it is a reference, so the values set in the
            // loop still reach the request.
            searchReq.advSearchGrp.commonFilter.Add(group1);

            // When the view has no stored criteria this is null and the request goes back with one
            // group and an empty filter list.
            DM2ContentIndexingMsg.ItemViewFilterReq viewFilter = dmContainerView.GetViewFilters(viewId);

            if (viewFilter != null && viewFilter.filters != null && viewFilter.filters.Count > 0)
            {
                DM2ContentIndexingMsg.FieldValue tagFieldvalue = null;
                string value;
                string[] values;
                foreach (DM2ContentIndexingMsg.ViewFilterCriteria viewfilter in viewFilter.filters)
                {
                    tagFieldvalue = new DM2ContentIndexingMsg.FieldValue();
                    tagFieldvalue.fieldValues = new DM2ContentIndexingMsg.Value();
                    group1.filter.filters.Add(tagFieldvalue);

                    tagFieldvalue.fieldGuid = viewfilter.CriteriaFieldId;
                    value = viewfilter.FilterValues;
                    // Every character of Seperator is a split character and empty pieces are
                    // dropped; for example FilterValues "a,,b" with Seperator "," gives ["a",
                    // "b"].
                    values = value.Split(viewfilter.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    tagFieldvalue.fieldValues.values = values != null ? values.ToList<string>() : new List<string>();
                    tagFieldvalue.fieldValues.isRange = viewfilter.IsRange;
                    // group1 is shared by every criterion, so each pass overwrites groupId and the
                    // last criterion's GroupId is what remains.
                    group1.groupId = viewfilter.GroupId;
                    //v1.3
                    tagFieldvalue.intraFieldOp = viewfilter.intraFieldOperator;

                    // Only an id that names a GroupName member sets groupIdentifier; the GetName
                    // and Parse pair turns the number into that enum member, and any other id
                    // leaves groupIdentifier as it was.
                    if (Enum.IsDefined(typeof(DM2ContentIndexingMsg.GroupName), group1.groupId))
                    {
                        string groupName = Enum.GetName(typeof(DM2ContentIndexingMsg.GroupName), group1.groupId);
                        group1.groupIdentifier = (DM2ContentIndexingMsg.GroupName)Enum.Parse(typeof(DM2ContentIndexingMsg.GroupName), groupName);
                    }
                }
            }

            return searchReq;
        }

        /// <summary>
        ///  This method returns list of active containers from QS SDK
        /// </summary>
        /// <returns>DM2ContentIndexingDataContract.GetContainersResp containing list of active containers</returns>
        public static DM2ContentIndexingDataContract.GetContainersResp getContainers(string userGuid)
        {
            // Asks for all attributes of the ARCHIVE containers that belong to the given user,
            // through dmRestoreBin.
            DM2ContentIndexingDataContract.GetContainersReq getContainersRequest = new DM2ContentIndexingDataContract.GetContainersReq();
            DM2ContentIndexingMsg.AttributeFlag flags = new DM2ContentIndexingMsg.AttributeFlag();
            flags.all = true;
            getContainersRequest.attribute = flags;
            getContainersRequest.attribute = flags;
            DM2ContentIndexingDataContract.DM2GetEntityOptions option = DM2ContentIndexingDataContract.DM2GetEntityOptions.USER_ONLY;
            getContainersRequest.getContainerOptions = option;
            getContainersRequest.userGuid = userGuid;
            getContainersRequest.entityType = DM2ContentIndexingMsg.DM2EntityType.ARCHIVE;
            DM2ContentIndexingDataContract.GetContainersResp retVal = new DM2ContentIndexingDataContract.GetContainersResp();
            object response = dmRestoreBin.instance().GetContainerList(getContainersRequest);
            // A null response or one of another type gives an empty GetContainersResp instead of
            // null, so callers can read containers without a null check on the response.
            if (response != null && response is DM2ContentIndexingDataContract.GetContainersResp)
            {
                retVal = (DM2ContentIndexingDataContract.GetContainersResp)response;
            }
            return retVal;
        }

        /// <summary>
        /// Gets the container list as strings.
        /// </summary>
        /// <param name="userGuid">The user GUID.</param>
        /// <returns></returns>
        public static string[] getContainerListAsStrings(string userGuid)
        {
            // Null, not an empty array, means the user has no containers.
            string[] containers = null;

            // getContainers never returns null, but its containers list can be null, which the
            // check below covers.
            DM2ContentIndexingDataContract.GetContainersResp retVal = getContainers(userGuid);
            if (retVal.containers != null && retVal.containers.Count > 0)
            {
                containers = new string[retVal.containers.Count];

                // Keeps the order of the response, one containerGuid per container.
                for (int i = 0; i < retVal.containers.Count; i++)
                {
                    containers[i] = retVal.containers[i].containerGuid;
                }

                return containers;
            }

            return null;
        }

        /// <summary>
        /// This method will handle the request for Getting items for container view
        /// </summary>
        /// <param name="request">request object</param>
        /// <param name="req">filters</param>
        /// <returns></returns>
        public DM2ContentIndexingMsg.GetContainerItemResp GetContainerViewItems(DM2ContentIndexingMsg.GetContainerItemReq request, DM2ContentIndexingMsg.ItemViewFilterReq req)
        {
            // totalCount is overwritten by GetItems through its out parameter.
            int totalCount = 0;
            // Paging comes from request.pagingData and the user from request.containerOpReq, while
            // the filters come from the separate req argument. startIndex is passed as GetItems'
            // pageNumber, which GetItems uses as a row offset.
            List<string> items = GetItems(req, SortDirection.ascending, DM2ContentIndexingMsg.ItemViewFilterOption.CREATEDTIME, request.pagingData.pageSize, request.pagingData.startIndex, request.containerOpReq.userGuid, out totalCount);
            if (items == null)
                return null;
            // totalHits is the count of all matching rows, not the size of this page; for example
            // 20 items on the page with 135 matches gives totalHits 135.
            DM2ContentIndexingMsg.GetContainerItemResp getContainerItemResp = createResponse(items);
            getContainerItemResp.totalHits = totalCount;
            getContainerItemResp.fromResultOffset = request.pagingData.startIndex;
            return getContainerItemResp;
        }

        /// <summary>
        /// This method will handle the request for Getting items for container view
        /// </summary>
        /// <param name="request">request object</param>
        /// <param name="req">filters</param>
        /// <param name="userGuid"></param>
        /// <param name="gInfo"></param>
        /// <returns></returns>
        public DM2ContentIndexingMsg.GetContainerItemResp GetContainerViewItems(DM2ContentIndexingMsg.ItemViewFilterReq request, string userGuid, DM2ContentIndexingMsg.SearchProcessingInfo gInfo)
        {            
            int totalCount = 0;
            // pageSize and resultOffset are cast to int before the call; resultOffset is the
            // number of rows GetItems skips.
            List<string> items = GetItems(request, SortDirection.ascending, DM2ContentIndexingMsg.ItemViewFilterOption.CREATEDTIME, (int)gInfo.pageSize, (int)gInfo.resultOffset, userGuid, out totalCount);
            // If GetItems failed it returns null, and so does this method.
            if (items == null)
                return null;
            DM2ContentIndexingMsg.GetContainerItemResp getContainerItemResp = createResponse(items);
            getContainerItemResp.totalHits = totalCount;
            // Echoes the offset that was used, so the caller can place this page in the full
            // result set.
            getContainerItemResp.fromResultOffset = (int)gInfo.resultOffset;
            return getContainerItemResp;
        }

        /// <summary>
        /// Creates the response.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        private DM2ContentIndexingMsg.GetContainerItemResp createResponse(List<string> items)
        {
            DM2ContentIndexingMsg.GetContainerItemResp retVal = new DM2ContentIndexingMsg.GetContainerItemResp();
            retVal.FilterContainerItems = new DM2ContentIndexingMsg.GetFilterContainerItemResp();
            retVal.FilterContainerItems.containerItems = new List<DM2ContentIndexingMsg.FilteredContainerItem>();
            DM2ContentIndexingMsg.GResultItem gResultItem = null;
            DM2ContentIndexingMsg.Container container = null;

            DM2ContentIndexingMsg.FilteredContainerItem item = null;
            string xmlData = null;

            // Produces one FilteredContainerItem for each string, in input order, so the page
            // order set by GetItems is kept.
            foreach (string result in items)
            {
                gResultItem = new DM2ContentIndexingMsg.GResultItem();
                container = new DM2ContentIndexingMsg.Container();
                item = new DM2ContentIndexingMsg.FilteredContainerItem();

                //process the container
                container.containerGuid = result.Substring(0, 36);
                // Owner type, container type, legal hold and owner info are fixed values here, not
                // read from the row.
                container.containerOwnerType = DM2ContentIndexingMsg.DM2OwnerType.DM2_OT_USER;
                container.containerType = DM2ContentIndexingMsg.DM2EntityType.ARCHIVE;
                container.legalHold = null;
                container.ownerInfo = null;

                //Populate the DM2 Search container
                xmlData = result.Substring(36);
                // XMLHelper.ReadXml fills the GResultItem from the text that follows the
                // 36-character id.
                XMLHelper.ReadXml(xmlData, gResultItem);

                item.containerInfo = container;
                item.result = gResultItem;

                //Add to the final result list
                retVal.FilterContainerItems.containerItems.Add(item);
            }

            return retVal;
        }

        /// <summary>
        /// Adds a CreateTime range condition when FilterValues holds a start and an end value: the
        /// first piece is the start and the second is the end, and any further pieces are ignored.
        /// </summary>
        private void CreateTimeTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            string value = criteria.FilterValues;
            string[] values = value != null ? value.Split(criteria.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) : null;

            // Fewer than two pieces adds nothing; for example "1500" alone leaves whereFilter as
            // it was.
            if (values != null && values.Length >= 2)
            {
                ulong startDateInUlong = 0, endDateInUlong = 0;
                bool isItemValid = ulong.TryParse(values[1], out endDateInUlong);
                bool isStartDateValid = ulong.TryParse(values[0], out startDateInUlong);

                //either both of the dates or nothing
                if (!isItemValid || !isStartDateValid)
                    return;

                Expression<Func<ResultItemView, bool>> modifiedTimeFilter = PredicateBuilder.True<ResultItemView>();

                // Both ends are converted by Utilities.UnixTimeToDateTime and then shifted to
                // local time before they are compared with CreateTime.
                DateTime? endDate = Utilities.UnixTimeToDateTime(endDateInUlong).ToNullableDateTime();
                DateTime? endDateLocalTime = endDate.Value.ToLocalTime().ToNullableDateTime();
                DateTime? startDate = Utilities.UnixTimeToDateTime(startDateInUlong).ToNullableDateTime();
                DateTime? startDateLocal = startDate.Value.ToLocalTime().ToNullableDateTime();

                // The bounds are inclusive, so an item created at exactly the start or end time
                // matches; for example pieces "100" and "200" keep items whose CreateTime lies
                // between the two converted, local-time values, ends included.
                modifiedTimeFilter = modifiedTimeFilter.And(item => item.CreateTime >= startDateLocal);
                modifiedTimeFilter = modifiedTimeFilter.And(item => item.CreateTime <= endDateLocalTime);

                // The helpers in this class follow one pattern: the first condition becomes
                // whereFilter, and later ones are joined to it with And.
                if (whereFilter == null)
                    whereFilter = modifiedTimeFilter;
                else
                    whereFilter = whereFilter.And(modifiedTimeFilter);
            }
        }

        /// <summary>
        /// Adds an ItemModifiedTime range from the first two pieces of FilterValues, parsed and
        /// checked the same way as in CreateTimeTest.
        /// </summary>
        private void ModifiedTimeTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            string value = criteria.FilterValues;
            string[] values = value != null ? value.Split(criteria.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) : null;

            if (values != null && values.Length >= 2)
            {
                ulong startDateInUlong = 0, endDateInUlong = 0;
                bool isItemValid = ulong.TryParse(values[1], out endDateInUlong);
                bool isStartDateValid = ulong.TryParse(values[0], out startDateInUlong);

                //either both of the dates or nothing
                if (!isItemValid || !isStartDateValid)
                    return;

                Expression<Func<ResultItemView, bool>> modifiedTimeFilter = PredicateBuilder.True<ResultItemView>();

                // Unlike CreateTimeTest, the converted values are used as they are, without
                // ToLocalTime.
                DateTime? endDate = Utilities.UnixTimeToDateTime(endDateInUlong).ToNullableDateTime();
                DateTime? startDate = Utilities.UnixTimeToDateTime(startDateInUlong).ToNullableDateTime();

                // Both bounds are exclusive here, so an item modified exactly at the start or end
                // time does not match.
                modifiedTimeFilter = modifiedTimeFilter.And(item => item.ItemModifiedTime > startDate);
                modifiedTimeFilter = modifiedTimeFilter.And(item => item.ItemModifiedTime < endDate);

                if (whereFilter == null)
                    whereFilter = modifiedTimeFilter;
                else
                    whereFilter = whereFilter.And(modifiedTimeFilter);
            }
        }

        /// <summary>
        /// Filters on whether an item has any tags: include keeps rows whose Tags trimmed is not
        /// empty, and exclude keeps rows whose trimmed Tags is empty.
        /// </summary>
        private void TagStatusTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            Expression<Func<ResultItemView, bool>> statusFilter = PredicateBuilder.True<ResultItemView>();
            DM2ContentIndexingMsg.IncludeFilterOption option = DM2ContentIndexingMsg.IncludeFilterOption.NONE;
            string value = criteria.FilterValues;

            if (value != null && string.Equals(includeStr, value, StringComparison.OrdinalIgnoreCase))
                option = DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE;
            else if (value != null && string.Equals(excludeStr, value, StringComparison.OrdinalIgnoreCase))
                option = DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE;

            // Any FilterValues other than "1" or "2", including null, leaves whereFilter
            // unchanged.
            if (option == DM2ContentIndexingMsg.IncludeFilterOption.NONE)
                return;

            if (option == DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE)
            {
                statusFilter = statusFilter.And(item => item.Tags.Trim() != string.Empty);
            }
            else if (option == DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE)
            {
                statusFilter = statusFilter.And(item => item.Tags.Trim() == string.Empty);
            }

            if (whereFilter == null)
                whereFilter = statusFilter;
            else
                whereFilter = whereFilter.And(statusFilter);
        }

        /// <summary>
        /// Merges the values of every criterion in the list and builds a condition that keeps rows
        /// for which fn_dm2_SearchStrings returns false on the item's Tags. For example, criteria
        /// "a;b" with separator ";" and "c" with separator "," give strSelTags "a,b,c".
        /// </summary>
        private Expression<Func<ResultItemView, bool>> TaggedItemsExcludeTest(List<DM2ContentIndexingMsg.ViewFilterCriteria> criterias, ResultItemViewDataContext dataContext)
        {
            string value = null;
            string[] values = null;

            List<string> valuesList = new List<string>();

            foreach (DM2ContentIndexingMsg.ViewFilterCriteria criteria in criterias)
            {
                value = criteria.FilterValues;
                values = value != null ? value.Split(criteria.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) : null;

                if (values != null && values.Length > 0)
                    valuesList.AddRange(values);
            }

            Expression<Func<ResultItemView, bool>> filter = PredicateBuilder.True<ResultItemView>();

            // Returns null when no criterion has a value left after splitting, so callers add no
            // exclude condition.
            if (valuesList != null && valuesList.Count > 0)
            {
                string strSelTags = string.Join(",", valuesList.ToArray());
                // The data context function fn_dm2_SearchStrings is part of the expression tree,
                // so the call is translated into the query rather than run in .NET; the comma
                // passed as third argument is the delimiter used in strSelTags.
                filter = filter.And(item => dataContext.fn_dm2_SearchStrings(item.Tags, strSelTags, ",") == false);
                return filter;
            }

            return null;
        }

        /// <summary>
        /// Mirrors TaggedItemsExcludeTest but keeps rows for which fn_dm2_SearchStrings returns
        /// true, and returns null when all values split to nothing.
        /// </summary>
        private Expression<Func<ResultItemView, bool>> TaggedItemsIncludeTest(List<DM2ContentIndexingMsg.ViewFilterCriteria> criterias, ResultItemViewDataContext dataContext)
        {
            string value = null;
            string[] values = null;

            List<string> valuesList = new List<string>();

            foreach (DM2ContentIndexingMsg.ViewFilterCriteria criteria in criterias)
            {
                value = criteria.FilterValues;
                values = value != null ? value.Split(criteria.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) : null;

                if (values != null && values.Length > 0)
                {
                    valuesList.AddRange(values);
                }
            }

            if (valuesList != null && valuesList.Count > 0)
            {
                Expression<Func<ResultItemView, bool>> filter = PredicateBuilder.True<ResultItemView>();
                string strSelTags = string.Join(",", valuesList.ToArray());
                filter = filter.And(item => dataContext.fn_dm2_SearchStrings(item.Tags, strSelTags, ",") == true);
                return filter;
            }

            return null;
        }

        /// <summary>
        /// Scans every criterion in the request, not just the one that triggered the call, and
        /// splits the TAGGEDITEMS ones by operator: NOT goes to exclude and any other operator goes
        /// to include.
        /// </summary>
        private void TaggedItemsTest(List<DM2ContentIndexingMsg.ViewFilterCriteria> allCriteria, ref Expression<Func<ResultItemView, bool>> whereFilter, ResultItemViewDataContext dataContext)
        {
            List<DM2ContentIndexingMsg.ViewFilterCriteria> includeCriterias = new List<DM2ContentIndexingMsg.ViewFilterCriteria>();
            List<DM2ContentIndexingMsg.ViewFilterCriteria> exludeCriterias = new List<DM2ContentIndexingMsg.ViewFilterCriteria>();

            // GetItems calls this once for each TAGGEDITEMS criterion it meets, so a request with
            // two such criteria joins the same combined tag condition to whereFilter twice.
            foreach (DM2ContentIndexingMsg.ViewFilterCriteria criteria in allCriteria)
            {
                if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.TAGGEDITEMS.ToString()]))
                {
                    //v1.3
                    if (criteria.intraFieldOperator == DM2ContentIndexingMsg.IRBooleanOperator.NOT)
                        exludeCriterias.Add(criteria);
                    else
                        includeCriterias.Add(criteria);
                }
            }

            // With both kinds present, a row must match the include list and also avoid the
            // exclude list.
            if (exludeCriterias.Count > 0 && includeCriterias.Count > 0)
            {
                Expression<Func<ResultItemView, bool>> andFilter = PredicateBuilder.True<ResultItemView>();
                Expression<Func<ResultItemView, bool>> inclideFilter = TaggedItemsIncludeTest(includeCriterias, dataContext);
                Expression<Func<ResultItemView, bool>> excludeFilter = TaggedItemsExcludeTest(exludeCriterias, dataContext);

                // Either test result can be null when all its values split to nothing, and is
                // then left out.
                if (inclideFilter != null)
                    andFilter = andFilter.And(inclideFilter);
                if (excludeFilter != null)
                    andFilter = andFilter.And(excludeFilter);

                if (whereFilter == null)
                {
                    // Starts from an always-true predicate, so the And below has a non-null left
                    // side.
                    whereFilter = PredicateBuilder.True<ResultItemView>();
                }
                whereFilter = whereFilter.And(andFilter);
            }
            else if (exludeCriterias.Count > 0)
            {
                if (whereFilter == null)
                {
                    whereFilter = PredicateBuilder.True<ResultItemView>();
                }
                Expression<Func<ResultItemView, bool>> excludeOnlyFilter = TaggedItemsExcludeTest(exludeCriterias, dataContext);
                if (excludeOnlyFilter != null)
                    whereFilter = whereFilter.And(excludeOnlyFilter);
            }
            else if (includeCriterias.Count > 0)
            {
                if (whereFilter == null)
                {
                    whereFilter = PredicateBuilder.True<ResultItemView>();
                }
                Expression<Func<ResultItemView, bool>> includeOnlyFilter = TaggedItemsIncludeTest(includeCriterias, dataContext);
                if (includeOnlyFilter != null)
                    whereFilter = whereFilter.And(includeOnlyFilter);
            }
        }

        /// <summary>
        /// Filters on comments: include keeps rows with CommentLength above zero, and exclude keeps
        /// rows with CommentLength equal to zero.
        /// </summary>
        private void CommentsStatusTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            Expression<Func<ResultItemView, bool>> commentFilter = PredicateBuilder.True<ResultItemView>();
            DM2ContentIndexingMsg.IncludeFilterOption option = DM2ContentIndexingMsg.IncludeFilterOption.NONE;


            string value = criteria.FilterValues;

            if (value != null && string.Equals(includeStr, value, StringComparison.OrdinalIgnoreCase))

                option = DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE;
            else if (value != null && string.Equals(excludeStr, value, StringComparison.OrdinalIgnoreCase))
                option = DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE;

            // Values other than "1" or "2", including null, add no condition.
            if (option == DM2ContentIndexingMsg.IncludeFilterOption.NONE)
                return;

            if (option == DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE)
            {
                commentFilter = commentFilter.And(item => item.CommentLength > 0);
            }
            else if (option == DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE)
            {
                commentFilter = commentFilter.And(item => item.CommentLength == 0);
            }

            if (whereFilter == null)
                whereFilter = commentFilter;
            else
                whereFilter = whereFilter.And(commentFilter);
        }

        /// <summary>
        /// Filters on legal hold: include keeps rows with LegallyHeldFlag above zero, and exclude
        /// keeps rows where it is zero.
        /// </summary>
        private void LegalHoldStatusTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            Expression<Func<ResultItemView, bool>> legalFilter = PredicateBuilder.True<ResultItemView>();
            DM2ContentIndexingMsg.IncludeFilterOption option = DM2ContentIndexingMsg.IncludeFilterOption.NONE;


            string value = criteria.FilterValues;

            if (value != null && string.Equals(includeStr, value, StringComparison.OrdinalIgnoreCase))
                option = DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE;
            else if (value != null && string.Equals(excludeStr, value, StringComparison.OrdinalIgnoreCase))
                option = DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE;

            // Any other value, including null, leaves whereFilter as it was.
            if (option == DM2ContentIndexingMsg.IncludeFilterOption.NONE)
                return;

            if (option == DM2ContentIndexingMsg.IncludeFilterOption.INCLUDE)
            {
                legalFilter = legalFilter.And(item => item.LegallyHeldFlag > 0);
            }
            else if (option == DM2ContentIndexingMsg.IncludeFilterOption.EXCLUDE)
            {
                legalFilter = legalFilter.And(item => item.LegallyHeldFlag == 0);
            }

            if (whereFilter == null)
                whereFilter = legalFilter;
            else
                whereFilter = whereFilter.And(legalFilter);
        }

        /// <summary>
        /// Keeps rows whose OriginalFullPath contains the trimmed FilterValues; a null or empty
        /// value adds nothing.
        /// </summary>
        private void FileNameTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            if (!string.IsNullOrEmpty(criteria.FilterValues))
            {
                Expression<Func<ResultItemView, bool>> fileNameFilter = PredicateBuilder.True<ResultItemView>();
                // The lambda captures criteria, so FilterValues is read when the query is
                // translated, which happens later in GetItems.
                fileNameFilter = fileNameFilter.And(item => item.OriginalFullPath.Contains(criteria.FilterValues.Trim()));

                if (whereFilter == null)
                    whereFilter = fileNameFilter;
                else
                    whereFilter = whereFilter.And(fileNameFilter);
            }
        }

        /// <summary>
        /// Matches FilterValues against the names of DiscoveryOptions.EMAIL and NONEMAIL, ignoring
        /// case, and filters on IsEmailAppType; any other value adds no condition.
        /// </summary>
        private void AppTypeTest(DM2ContentIndexingMsg.ViewFilterCriteria criteria, ref Expression<Func<ResultItemView, bool>> whereFilter)
        {
            DM2ContentIndexingMsg.DiscoveryOptions option = DM2ContentIndexingMsg.DiscoveryOptions.NONE;


            string value = criteria.FilterValues;

            if (value != null && string.Equals(value, DM2ContentIndexingMsg.DiscoveryOptions.EMAIL.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                option = DM2ContentIndexingMsg.DiscoveryOptions.EMAIL;
            }
            else if (value != null && string.Equals(value, DM2ContentIndexingMsg.DiscoveryOptions.NONEMAIL.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                option = DM2ContentIndexingMsg.DiscoveryOptions.NONEMAIL;
            }           

            // NONE covers both a null value and an unrecognized one, and in that case whereFilter
            // is not touched.
            if (option != DM2ContentIndexingMsg.DiscoveryOptions.NONE)
            {
                Expression<Func<ResultItemView, bool>> appTypeFilter = PredicateBuilder.True<ResultItemView>();
                if (option == DM2ContentIndexingMsg.DiscoveryOptions.EMAIL)
                {
                    appTypeFilter = appTypeFilter.And(item => item.IsEmailAppType == true);
                }
                else if (option == DM2ContentIndexingMsg.DiscoveryOptions.NONEMAIL)
                {
                    appTypeFilter = appTypeFilter.And(item => item.IsEmailAppType == false);
                }

                if (whereFilter == null)
                    whereFilter = appTypeFilter;
                else
                    whereFilter = whereFilter.And(appTypeFilter);
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <param name="req">The req.</param>
        /// <param name="sortOrder">The sort order.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="userGuid">The user unique identifier.</param>
        /// <param name="totalCount">The total count.</param>
        /// <returns></returns>
        public List<string> GetItems(DM2ContentIndexingMsg.ItemViewFilterReq req, SortDirection sortOrder,
            DM2ContentIndexingMsg.ItemViewFilterOption orderByOption, int pageSize, int pageNumber, string userGuid, out int totalCount)
        {
            // Stays null if an exception is thrown before the list is created below, which the
            // GetContainerViewItems overloads pass on as a null response.
            List<string> retVal = null;
            totalCount = 0;

            try
            {
                string logInput;
                // Logging has its own try block, so a failure in building the message is only
                // logged as a warning and never stops the query.
                try
                {
                    logInput = string.Format("Input request filter count: [{0}] with page size: [{1}] and offset: [{2}] for user: [{3}]",
                        req != null && req.filters != null ? req.filters.Count : 0, pageSize, pageNumber, userGuid);
                    LogUtil.getLogger().DebugLvl("dmContainerView.GetItems()", 5, logInput);
                }
                catch
                {
                    LogUtil.getLogger().DebugLvl("dmContainerView.GetItems()", 2, "Warning: Unexpected error in verbose logging");
                }
                // pageNumber is used as the number of rows to skip, not as a page index.
                int from = pageNumber;

                IQueryable<ResultItemView> results = null;


                using (ResultItemViewDataContext dataContext = new ResultItemViewDataContext(dmConf.GetDBConnectionString()))
                {
                    // LINQ to SQL writes the SQL it generates to the console through this Log
                    // property.
                    dataContext.Log = Console.Out;

                    Expression<Func<ResultItemView, bool>> whereFilter = null;
                    string[] selectedContainers = null;

                    if (req != null && req.filters != null)
                    {
                        /*
                         * New filter set as of AT07/08
                         * ------------------------------
                         * 1.Container Guid
                         * 2.Item Name
                         * 3.Created Date and Time
                         * 4.Modified Date and Time
                         * 5.Application Type
                         * 6.Comment Status
                         * 7.Tag Status
                         * 8.Tagged Item
                         * 9.Include/Exclude Legal Hold Item
                         * */

                        foreach (DM2ContentIndexingMsg.ViewFilterCriteria criteria in req.filters)
                        {
                            if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.TAGSTATUS.ToString()]))
                            {
                                TagStatusTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.TAGGEDITEMS.ToString()]))
                            {
                                // Passes all filters, not just this criterion, because
                                // TaggedItemsTest merges every TAGGEDITEMS criterion into one
                                // condition.
                                TaggedItemsTest(req.filters, ref whereFilter, dataContext);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.CREATEDTIME.ToString()]))
                            {
                                CreateTimeTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.ITEMMODIFIEDTIME.ToString()]))
                            {
                                ModifiedTimeTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.COMMENTSTATUS.ToString()]))
                            {
                                CommentsStatusTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.INCLUDEEXCLUDELEGALHOLD.ToString()]))
                            {
                                LegalHoldStatusTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.APPTYPE.ToString()]))
                            {
                                AppTypeTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.FILENAME.ToString()]))
                            {
                                FileNameTest(criteria, ref whereFilter);
                            }
                            else if (criteria.CriteriaFieldId.Equals(criteriaFieldMap[DM2ContentIndexingMsg.ItemViewFilterOption.CONTAINERGUID.ToString()]))
                            {
                                // Stores the requested container ids, split on each separator
                                // character; if several container criteria are present, the last
                                // one wins.
                                selectedContainers = criteria.FilterValues != null ? criteria.FilterValues.Split(criteria.Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries) : null;
                            }
                        }
                    }

                    // Holds only when at least one non-empty container id was asked for.
                    bool containersRequested = selectedContainers != null && selectedContainers.Length > 0;
                    // The user's own containers bound the result: requested ids are cut down to
                    // them, and with no request the user's full list is used.
                    string[] userContainers = getContainerListAsStrings(userGuid);

                    if (containersRequested)
                        selectedContainers = userContainers != null ? selectedContainers.Intersect(userContainers, StringComparer.OrdinalIgnoreCase).ToArray() : new string[0];
                    else
                        selectedContainers = userContainers ?? new string[0];

                    // An empty list still adds the filter, so the query returns no rows.
                    if (selectedContainers != null)
                    {
                        Expression<Func<ResultItemView, bool>> containersFilter = PredicateBuilder.True<ResultItemView>();
                        // Contains on the captured array is translated into the query as a
                        // membership test on ContainerID.
                        containersFilter = containersFilter.And(item => selectedContainers.Contains(item.ContainerID));

                        if (whereFilter == null)
                        {
                            whereFilter = PredicateBuilder.True<ResultItemView>();
                        }
                        whereFilter = whereFilter.And(containersFilter);
                    }

                    // whereFilter always holds at least the container filter here.
                    results = dataContext.ResultItemViews.Where(whereFilter);
                    // Only ITEMMODIFIEDTIME and FILENAME are handled here; any other option,
                    // including the CREATEDTIME that both GetContainerViewItems overloads pass,
                    // falls to the last branch and sorts by ItemModifiedTime.
                    if (orderByOption == DM2ContentIndexingMsg.ItemViewFilterOption.ITEMMODIFIEDTIME)
                    {
                        results = sortOrder == SortDirection.ascending ? results.OrderBy(p => p.ItemModifiedTime) :
                                                                   results.OrderByDescending(p => p.ItemModifiedTime);
                    }
                    else if (orderByOption == DM2ContentIndexingMsg.ItemViewFilterOption.FILENAME)
                    {
                        results = sortOrder == SortDirection.ascending ? results.OrderBy(p => p.OriginalFullPath) :
                                                                   results.OrderByDescending(p => p.OriginalFullPath);
                    }
                    else
                    {
                        results = sortOrder == SortDirection.ascending ? results.OrderBy(p => p.ItemModifiedTime) :
                                                                   results.OrderByDescending(p => p.ItemModifiedTime);
                    }

                    // Count runs as its own query before paging, so totalCount is the number of
                    // all matching rows, not the page size.
                    totalCount = results.Count();
                    // The rows are ordered before paging; for example from 40 and pageSize 20
                    // return rows 41 to 60 of the ordered set.
                    results = results.Skip(from).Take(pageSize);

                    // ToList runs the paged query while the data context is still open.
                    List<ResultItemView> dataCount = results.ToList();

                    retVal = new List<string>();
                    if (dataCount != null && dataCount.Count > 0)
                    {
                        foreach (ResultItemView record in dataCount)
                        {
                            // Joins the id and the result text with no separator; createResponse
                            // relies on the id taking up the first 36 characters.
                            retVal.Add(string.Concat(record.ContainerID, record.ResultSet));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not thrown again; retVal keeps whatever it held when
                // the exception was thrown.
                LogUtil.getLogger().logException("dmContainerView.GetItems()", ex);
            }
            finally
            {
                // Runs on success and on failure alike, and reports totalCount, which stays 0 if
                // the failure came before the Count query.
                LogUtil.getLogger().DebugLvl("dmContainerView.GetItems()", 3, 
                    "Container View execution is done. Result count: [{0}]", totalCount);
            }

            return retVal;
        }

        /// <summary>
        /// Selects the container views from DB table
        /// </summary>
        /// <param name="userGUID">The user GUID.</param>
        /// <param name="tableOutput">if set to <c>true</c> [table output].</param>
        /// <returns></returns>
        public object SelectContainerViews(string userGUID, bool tableOutput)
        {
            sqlContainerView sql_container_view = new sqlContainerView();
            DataTable containerViews = sql_container_view.SelectContainerViews(userGUID, tableOutput);
            string xmlString = null;

            if (containerViews != null && containerViews.Rows != null && containerViews.Rows.Count > 0)
            {
                xmlString = Convert.ToString(containerViews.Rows[0][0]);

                // Only the first cell is used, so the stored procedure is expected to return its
                // whole result as one XML value.
                return getObjectFromXml(xmlString, QueryConstants.END_OF_PARSING_BLOCK, string.Empty);
            }

            return null;

        }

        /// <summary>
        /// A null or empty list returns true without a database call; otherwise the result of the
        /// database save is returned.
        /// </summary>
        public bool saveContainerViewDetails(List<DM2ContentIndexingMsg.ViewFilterCriteria> list)
        {
            sqlContainerView sql_container_view = new sqlContainerView();

            if (list == null || list.Count == 0)
            {
                return true;
            }

            return sql_container_view.saveContainerViewDetails(list);
        }

        /// <summary>
        /// Column positions numbered from zero: UserGUID is 0, Name 1, RequestId 2 and
        /// ContainerType 3.
        /// </summary>
        public enum Columns
        {
            UserGUID = 0,
            Name,
            RequestId,
            ContainerType
        }

    }
}
