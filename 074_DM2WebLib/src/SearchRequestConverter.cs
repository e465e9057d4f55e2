/*
 * Builds a CVSearchReq, either by translating a legacy SearchRequest or from a keyword, site mode,
 * user and paging values, and lets callers add query parameters, file paths and client search
 * scopes afterwards. The legacy constructor runs convert at once. convert fills the new request in
 * a fixed order: request id and keyword, security groups, query parameters, paging and sort, field
 * filters, then discovery filters. Several private helpers create nested containers on demand so
 * later steps can append without null checks. All builders share the single newRequest instance,
 * which getNewRequest returns as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using DM2WebLib.Utils;

namespace DM2WebLib
{
    /**This class is designed to take oldish requests and convert them to
     * the newish and improved versions
     */
    public class SearchRequestConverter
    {
        /// <summary>
        /// Legacy input; convert and its helpers read it but never write to it.
        /// </summary>
        private DM2ContentIndexingMsg.SearchRequest oldRequest;
        /// <summary>
        /// The request being built; the constructors, convert, its helpers and the public Add
        /// methods all mutate this one object.
        /// </summary>
        private DM2ContentIndexingMsg.CVSearchReq newRequest;
        /// <summary>
        /// Filled by convert when a step throws; cleared at the start of each conversion.
        /// </summary>
        private List<DM2ContentIndexingMsg.Error> errors;

        /// <summary>
        /// Conversion happens eagerly here, so by the time the constructor returns, newRequest is
        /// already populated, or partly populated if a step failed.
        /// </summary>
        public SearchRequestConverter(DM2ContentIndexingMsg.SearchRequest oldRequest)
        {
            this.errors = new List<Error>();
            this.oldRequest = oldRequest;
            // errors must exist before convert runs, because convert clears it and adds to it.
            this.convert();
        }

        /// <summary>
        /// Returns the shared instance, not a copy, so later Add calls on this converter still
        /// change the returned object.
        /// </summary>
        public DM2ContentIndexingMsg.CVSearchReq getNewRequest()
        {
            return this.newRequest;
        }

        /// <summary>
        /// Builds a fresh request without a legacy source; oldRequest stays null, so none of the
        /// private conversion helpers should be called on an object built this way.
        /// </summary>
        public SearchRequestConverter( string keyword, SiteMode mode, string user, int startIndex, int pageSize)
        {
            this.newRequest = new CVSearchReq();
            DM2ContentIndexingMsg.CvAdvancedSearchGroup advsrch = new DM2ContentIndexingMsg.CvAdvancedSearchGroup();
            this.newRequest.advSearchGrp = advsrch;
            advsrch.cvSearchKeyword = new DM2ContentIndexingMsg.CVSearchKeyword();
            advsrch.cvSearchKeyword.keyword = keyword;
            this.newRequest.mode = mode;
            this.newRequest.userInformation = new UserInfo();
            this.newRequest.userInformation.userGuid=user;
            this.newRequest.searchProcessingInfo= new SearchProcessingInfo();
            // A non-positive page size falls back to 50, so pageSize 0 or -5 gives 50 and pageSize
            // 20 gives 20.
            this.newRequest.searchProcessingInfo.pageSize=(uint)(pageSize>0?pageSize:50);
            // Negative offsets clamp to 0, so startIndex -1 gives 0 and startIndex 10 stays 10.
            this.newRequest.searchProcessingInfo.resultOffset=startIndex>-1?startIndex:0;
        }
        /**Allows adding query operators.
         * eg. ignore_case=true
         */
        public void AddQueryParameters(Dictionary<string, string> queryParamList)
        {
            // The call does nothing when there is no request or the dictionary is null or empty.
            // The second constructor leaves queryParams null, so the list is created on first use
            // below.
            if (this.newRequest != null && queryParamList!=null && queryParamList.Count>0)
            {
                if (this.newRequest.searchProcessingInfo.queryParams == null)
                {
                    this.newRequest.searchProcessingInfo.queryParams = new List<SearchParameters>();
                }
                DM2ContentIndexingMsg.SearchParameters param;
                // Each pair is appended as its own SearchParameters entry with no duplicate check,
                // so it sits after any SORTFIELD or LANGUAGE entries already added by conversion.
                foreach (KeyValuePair<String, String> pair in queryParamList)
                {
                    param = new SearchParameters();
                    param.param = pair.Key;
                    param.value = pair.Value;
                    this.newRequest.searchProcessingInfo.queryParams.Add(param);
                }
            }
        }

        /// <summary>
        /// Each step below relies on objects created by the earlier ones. Any exception stops the
        /// remaining steps, is turned into an Error by ErrorUtil, and leaves newRequest holding
        /// whatever was built up to that point. A null oldRequest fails at the first field access
        /// and yields a bare request in ONLINE mode.
        /// </summary>
        private void convert()
        {
            try
            {
                this.errors.Clear();
                this.newRequest = new DM2ContentIndexingMsg.CVSearchReq();
                DM2ContentIndexingMsg.CvAdvancedSearchGroup advsrch = new DM2ContentIndexingMsg.CvAdvancedSearchGroup();
                    this.newRequest.advSearchGrp=advsrch;
                    advsrch.cvSearchKeyword = new DM2ContentIndexingMsg.CVSearchKeyword();
                // Converted requests always start in ONLINE mode; the legacy request carries no
                // mode for this field.
                this.newRequest.mode = SiteMode.ONLINE;

                if (this.oldRequest.cFieldsAllUsers != null)
                {
                    this.newRequest.requestId = this.oldRequest.cFieldsAllUsers.searchRequestId;
                    advsrch.cvSearchKeyword.keyword = this.oldRequest.cFieldsAllUsers.keyWords;

                    // A raw flag of exactly 1 switches to RAW querying and reuses the keyword text
                    // as the raw query; any other value keeps the default querying mode.
                    if (this.oldRequest.cFieldsAllUsers.isRawQuery == 1)
                    {
                        advsrch.modeOfQuerying = SearchMode.RAW;
                        advsrch.rawQuery = this.oldRequest.cFieldsAllUsers.keyWords;
                    }
                    //need to make sure the new object contains the appropriate site groups now
                    setCVGalaxySecurityGroups();
                    

                }
                // Search parameters run before processing info, so LEMMATIZATION, LANGUAGE and
                // SYNONYM entries come before SORTFIELD and SORT_STYLE in queryParams.
                setSearchParameters();
                setSearchProcessingInfo();
                setFields();
                setDiscoveryFilter();
            }
            catch (Exception ex)
            {
                this.errors.Add(ErrorUtil.buildError(ex));
            }
        }

        
        /// <summary>
        /// Tag filters go into the common group, then email filters, then file filters, and all of
        /// them are skipped when cFieldsAllUsers is null.
        /// </summary>
        private void setFields()
        {
            if (this.newRequest.advSearchGrp == null)
                this.newRequest.advSearchGrp = new CvAdvancedSearchGroup();
            // ensureSearchGroup treats an empty commonFilter list as absent and replaces it, so
            // this pre-created empty list only matters when no tags are added.
            if (this.newRequest.advSearchGrp.commonFilter == null)
                this.newRequest.advSearchGrp.commonFilter = new List<CVSearchGroup>();
            if (this.oldRequest.cFieldsAllUsers != null)
            {
                List<String> tags = this.oldRequest.cFieldsAllUsers.tags;
                if (tags != null && tags.Count > 0)
                {
                    // Returns null when every tag is null or empty, in which case no tag filter is
                    // added.
                    DM2ContentIndexingMsg.FieldValue fv = this.getFieldValue(tags, "TAGS");
                    if (fv != null)
                        this.getGroup(GroupName.TAGANDMETA).filter.filters.Add(fv);
                }
                this.setEmailFields();
                this.setFileFields();
            }
            
            
        }

        /// <summary>
        /// Owner names and owner groups each become a separate discovery filter entry, so when both
        /// lists are present the request gets two entries in discoveryFilter.
        /// </summary>
        private void setDiscoveryFilter()
        {
            if (this.oldRequest.cFieldsAdminComp != null)
            {
                bool hasOwner = this.oldRequest.cFieldsAdminComp.ownerList != null && this.oldRequest.cFieldsAdminComp.ownerList.Count > 0;
                bool hasGroup = this.oldRequest.cFieldsAdminComp.ownerGroupList != null && this.oldRequest.cFieldsAdminComp.ownerGroupList.Count > 0;
                if (hasOwner || hasGroup)
                {
                    // The discoveryFilter list has to exist before buildDiscoveryFilter runs,
                    // because that method appends to it without checking.
                    if (this.newRequest.advSearchGrp == null)
                        this.newRequest.advSearchGrp = new CvAdvancedSearchGroup();
                    if (this.newRequest.advSearchGrp.discoveryFilter == null)
                        this.newRequest.advSearchGrp.discoveryFilter = new List<CVDiscoveryFilter>();
                    
                }
                if (hasOwner)
                {
                    this.buildDiscoveryFilter(oldRequest.cFieldsAdminComp.ownerList);
                    
                }
                if (hasGroup)
                    this.buildDiscoveryFilter(oldRequest.cFieldsAdminComp.ownerGroupList);
            }
        }
        /// <summary>
        /// Builds one OR'ed set of values with an empty field name and wraps it in a discovery
        /// filter whose mode depends on the email and file owner flags.
        /// </summary>
        private void buildDiscoveryFilter(List<String> inputs)
        {
            DM2ContentIndexingMsg.FieldValue owners = this.getFieldValue(inputs, String.Empty);
            if (owners == null)
                return;
            // OR overrides the AND default from getFieldValue, so a match on any listed owner is
            // enough.
            owners.intraFieldOp = IRBooleanOperator.OR;

            DM2ContentIndexingMsg.CVDiscoveryFilter dfilter = new CVDiscoveryFilter();
            dfilter.filters = new List<FieldValue>();
            dfilter.filters.Add(owners);
            // Both flags zero or both positive mean ALL. For example email=1 and file=0 gives
            // EMAIL, and email=0 and file=2 gives FILE. If one flag is negative and neither is
            // positive, no branch runs and mode keeps its default value.
            bool includeEmailAndFile = this.oldRequest.cFieldsAdminComp.searchEmailOwners == 0 && this.oldRequest.cFieldsAdminComp.searchFileOwners == 0 ||
                 (this.oldRequest.cFieldsAdminComp.searchEmailOwners > 0 && this.oldRequest.cFieldsAdminComp.searchFileOwners > 0);
            if (includeEmailAndFile)
            {
                dfilter.mode = DiscoveryOptions.ALL;
            }
            else
            {
                if (this.oldRequest.cFieldsAdminComp.searchEmailOwners > 0)
                    dfilter.mode = DiscoveryOptions.EMAIL;
                else if (this.oldRequest.cFieldsAdminComp.searchFileOwners > 0)
                    dfilter.mode = DiscoveryOptions.FILE;
            }
            this.newRequest.advSearchGrp.discoveryFilter.Add(dfilter);
        }

        /// <summary>
        /// Adds size, name, folder and modified-time filters to the file group. The size filter
        /// depends only on cFieldsAllUsers, while the others need appTypeSpecific.files.
        /// </summary>
        private void setFileFields()
        {

            // A range is sent when either bound is positive. For example min 0 and max 100 gives
            // the values "0" and "100", and an unset max stays "0" in the range.
            if (this.oldRequest.cFieldsAllUsers != null &&
                (this.oldRequest.cFieldsAllUsers.sizeRangeMax > 0 || this.oldRequest.cFieldsAllUsers.sizeRangeMin > 0))
            {
                long min = this.oldRequest.cFieldsAllUsers.sizeRangeMin;
                long max = this.oldRequest.cFieldsAllUsers.sizeRangeMax;

                DM2ContentIndexingMsg.FieldValue fieldValue = this.getFieldValue(min.ToString(), max.ToString(), "SIZEINKB");
                // The range overload returns null only when both strings are empty, which a long's
                // ToString never produces, so the result is added without a null check.
                this.getGroup(GroupName.FILEFILTER).filter.filters.Add(fieldValue);
            }
            if (oldRequest.appTypeSpecific != null && oldRequest.appTypeSpecific.files != null)
            {
                GFilesQuery files = oldRequest.appTypeSpecific.files;
                if (!String.IsNullOrEmpty(files.fileName))
                {
                    DM2ContentIndexingMsg.FieldValue fv = this.getFieldValue(createList(files.fileName), "FILE_NAME");
                    if (fv != null)
                        this.getGroup(GroupName.FILEFILTER).filter.filters.Add(fv);
                }
                if (!String.IsNullOrEmpty(files.folderPath))
                {
                    DM2ContentIndexingMsg.FieldValue fv = this.getFieldValue(createList(files.folderPath), "CI_URL");
                    if (fv != null)
                        this.getGroup(GroupName.FILEFILTER).filter.filters.Add(fv);
                }
                // Both dates must be nonzero and must differ, so a from value equal to the to
                // value adds no time filter.
                if (files.modifiedFromDate != 0 && files.modifiedToDate != 0 && (files.modifiedFromDate != files.modifiedToDate))//leaving out appendnode as don't see the point in it
                {

                    DM2ContentIndexingMsg.FieldValue fieldValue = this.getFieldValue(files.modifiedFromDate.ToString(), files.modifiedToDate.ToString(), "MODIFIEDTIME");
                    this.getGroup(GroupName.FILEFILTER).filter.filters.Add(fieldValue);
                }
            }            
        }
        /// <summary>
        /// Each non-empty email property becomes one filter in the email group. The recipient list
        /// is passed through as several values, and the received-time range follows the same
        /// nonzero-and-different rule as the file dates.
        /// </summary>
        private void setEmailFields()
        {
            if (this.oldRequest.appTypeSpecific != null && this.oldRequest.appTypeSpecific.eMail != null)
            {
                GEMailQuery email = this.oldRequest.appTypeSpecific.eMail;
                DM2ContentIndexingMsg.FieldValue fieldValue;
                if (!String.IsNullOrEmpty(email.from))
                {
                    fieldValue = this.getFieldValue(createList(email.from), "EMAIL_FROM");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (!String.IsNullOrEmpty(email.subject))
                {
                    fieldValue = this.getFieldValue(createList(email.subject), "EMAIL_SUBJECT");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (!String.IsNullOrEmpty(email.to))
                {
                    fieldValue = this.getFieldValue(createList(email.to), "EMAIL_TO");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (!String.IsNullOrEmpty(email.cc))
                {
                    fieldValue = this.getFieldValue(createList(email.cc), "EMAIL_CC");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (!String.IsNullOrEmpty(email.bcc))
                {
                    fieldValue = this.getFieldValue(createList(email.bcc), "EMAIL_BCC");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (!String.IsNullOrEmpty(email.attachmentName))
                {
                    fieldValue = this.getFieldValue(createList(email.attachmentName), "EMAIL_ATTACHMENTNAME");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (email.recipient != null && email.recipient.Count > 0)
                {
                    fieldValue = this.getFieldValue(email.recipient, "EMAIL_RECIPIENTLIST");
                    if (fieldValue != null)
                        this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
                if (email.receiveFromDate != 0 && email.receiveToDate != 0 && (email.receiveFromDate != email.receiveToDate))
                {
                    fieldValue = this.getFieldValue(email.receiveFromDate.ToString(), email.receiveToDate.ToString(), "EMAIL_RECEIVED_TIME");
                    this.getGroup(GroupName.EMAILFILTER).filter.filters.Add(fieldValue);
                }
            }
        }

        /// <summary>
        /// Wraps a single string so it can go to the list overload of getFieldValue.
        /// </summary>
        private List<string> createList(string value)
        {
            return new List<string>() { value };
        } 
        /// <summary>
        /// Processing info is created even when there is no cFieldsAllUsers; only the paging, sort
        /// and user name copying is skipped then.
        /// </summary>
        private void setSearchProcessingInfo()
        {
            this.ensureSearchParamObject();
            if (this.oldRequest.cFieldsAllUsers == null)
                return;
            // Copied without the default used by the second constructor, so a legacy page size of
            // 0 stays 0.
            this.newRequest.searchProcessingInfo.pageSize = this.oldRequest.cFieldsAllUsers.pageSize;
            newRequest.searchProcessingInfo.resultOffset = this.oldRequest.cFieldsAllUsers.fromResultOffset;
            SearchParameters sp = this.addParam("SORTFIELD");
            // addParam already set a valtype from the field name, and the literal phrase type here
            // overwrites it for both sort entries.
            sp.value = LegacySearchSortName.getNewSortName(this.oldRequest.cFieldsAllUsers.sortBy);
            sp.valtype = SearchUtils.getLiteralPhraseValueType();
            sp = this.addParam("SORT_STYLE");
            // Positive directions sort ascending; zero or negative directions sort descending. The
            // enum name text is what gets sent.
            sp.value = this.oldRequest.cFieldsAllUsers.sortDirection > 0 ? SortDir.Ascending.ToString() : SortDir.Descending.ToString();
            sp.valtype = SearchUtils.getLiteralPhraseValueType();
            if (this.newRequest.userInformation == null)
                this.newRequest.userInformation = new DM2ContentIndexingMsg.UserInfo();
            this.newRequest.userInformation.userName = this.oldRequest.cFieldsAllUsers.userName;
        }
        /// <summary>
        /// Creates searchProcessingInfo and its queryParams list only when they are missing, so
        /// repeated calls keep existing entries.
        /// </summary>
        private void ensureSearchParamObject()
        {
            if (this.newRequest.searchProcessingInfo==null)
            {
                this.newRequest.searchProcessingInfo = new DM2ContentIndexingMsg.SearchProcessingInfo();
            }
            if (this.newRequest.searchProcessingInfo.queryParams == null)
            {
                this.newRequest.searchProcessingInfo.queryParams = new List<SearchParameters>();
            }
        }

        
        private void setSearchParameters()
        {
            ensureSearchParamObject();
            if (this.oldRequest.cFieldsAllUsers != null)
            {
                SearchParameters sp; 
                // The entry is added only when the flag is true, so its value is always "true"
                // here. Synonym search below works the same way.
                if (this.oldRequest.cFieldsAllUsers.lemmatization)
                {
                    sp = this.addParam("ENABLE_LEMMATIZATION");
                    sp.value = this.oldRequest.cFieldsAllUsers.lemmatization ? "true" : "false";
                    
                    
                }
                if (!String.IsNullOrEmpty(this.oldRequest.cFieldsAllUsers.language))
                {
                    sp = this.addParam("LANGUAGE");
                    sp.value = this.oldRequest.cFieldsAllUsers.language;
                }
                if (this.oldRequest.cFieldsAllUsers.synonymSearch)
                {
                    sp = this.addParam("ENABLE_SYNONYM");
                    sp.value = this.oldRequest.cFieldsAllUsers.synonymSearch ? "true" : "false";
                }
            }
        }
        /// <summary>
        /// Appends the new parameter to queryParams before returning it, so callers fill in its
        /// value on an object that is already part of the request. The caller must have run
        /// ensureSearchParamObject first.
        /// </summary>
        private SearchParameters addParam(String paramName)
        {
            SearchParameters sp = new SearchParameters();
            sp.param = paramName;
            sp.valtype = SearchUtils.getValueTypeForField(paramName);
            this.newRequest.searchProcessingInfo.queryParams.Add(sp);
            return sp;
        }

        private CVSearchGroup getFileFilterGroup()
        {
            CVSearchGroup fileGroup = null;            
            List<DM2ContentIndexingMsg.FieldValue> fields = new List<DM2ContentIndexingMsg.FieldValue>();
            
            DM2ContentIndexingMsg.CVSearchFilter searchFilter = new DM2ContentIndexingMsg.CVSearchFilter();
            
            searchFilter.interFilterOP=DM2ContentIndexingMsg.IRBooleanOperator.AND;
            
            return fileGroup;
        }

        
        /// <summary>
        /// Returns the first group of the list that matches the name, creating the list and the
        /// group when the list is null or empty. It also resets the identifier, the numeric id and
        /// the operator on every call.
        /// </summary>
        private CVSearchGroup ensureSearchGroup(GroupName group)
        {
            CVSearchGroup cSearchGrp = null;
            if (this.newRequest.advSearchGrp == null)
                this.newRequest.advSearchGrp = new CvAdvancedSearchGroup();
            // Only TAGANDMETA, FILEFILTER and EMAILFILTER are handled, and each is stored in its
            // own list.
            if (group == GroupName.TAGANDMETA)
            {
                if (this.newRequest.advSearchGrp.commonFilter == null ||
                    this.newRequest.advSearchGrp.commonFilter.Count == 0)
                {
                    this.newRequest.advSearchGrp.commonFilter = new List<CVSearchGroup>();
                    cSearchGrp = new CVSearchGroup();
                    this.newRequest.advSearchGrp.commonFilter.Add(cSearchGrp);
                }
                else
                {
                    cSearchGrp = this.newRequest.advSearchGrp.commonFilter[0];
                }
            }
            else if (group == GroupName.FILEFILTER)
            {
                if (this.newRequest.advSearchGrp.fileFilter == null ||
                    this.newRequest.advSearchGrp.fileFilter.Count == 0)
                {
                    this.newRequest.advSearchGrp.fileFilter = new List<CVSearchGroup>();
                    cSearchGrp = new CVSearchGroup();
                    this.newRequest.advSearchGrp.fileFilter.Add(cSearchGrp);
                }
                else
                {
                    cSearchGrp = this.newRequest.advSearchGrp.fileFilter[0];
                }
            }
            else if (group == GroupName.EMAILFILTER)
            {
                if (this.newRequest.advSearchGrp.emailFilter == null ||
                    this.newRequest.advSearchGrp.emailFilter.Count == 0)
                {
                    this.newRequest.advSearchGrp.emailFilter = new List<CVSearchGroup>();
                    cSearchGrp = new CVSearchGroup();
                    this.newRequest.advSearchGrp.emailFilter.Add(cSearchGrp);
                }
                else
                {
                    cSearchGrp = this.newRequest.advSearchGrp.emailFilter[0];
                }
            }
            cSearchGrp.groupIdentifier = group;
            // groupId is the enum's integer value.
            cSearchGrp.groupId = (int)group;
            // File and email groups are joined to other groups with OR, while the tag group uses
            // AND.
            if(group == GroupName.EMAILFILTER ||
                group ==GroupName.FILEFILTER )
                cSearchGrp.interGroupOP = IRBooleanOperator.OR;
            else
                cSearchGrp.interGroupOP = IRBooleanOperator.AND;
            return cSearchGrp;

        }

        /// <summary>
        /// Builds on ensureSearchGroup by also making sure the group has a filter with an AND
        /// between filters and a filters list, so callers can append field values directly.
        /// </summary>
        private CVSearchGroup getGroup(GroupName group)
        {
            CVSearchGroup cSearchGrp = this.ensureSearchGroup(group);
            
            if (cSearchGrp.filter == null)
            {
                cSearchGrp.filter = new CVSearchFilter();
                cSearchGrp.filter.interFilterOP = IRBooleanOperator.AND;
            }
            if (cSearchGrp.filter.filters == null)
            {
                cSearchGrp.filter.filters = new List<FieldValue>();
            }
            return cSearchGrp;
        }
        private FieldValue getFieldValue(String baseValue,  String fieldFriendlyName)
        {
            List<String> basevalues = new List<string>();
            basevalues.Add(baseValue);
            return this.getFieldValue(basevalues, fieldFriendlyName);
        }
        /// <summary>
        /// Returns null only when the list is non-empty and every entry is null or empty. For
        /// example ["", "x"] is kept because the loop breaks on "x", while a null or empty list
        /// still produces a FieldValue with those values.
        /// </summary>
        private FieldValue getFieldValue(List<String> baseValues, String fieldFriendlyName)
        {
            bool empty = false;
            if (baseValues != null && baseValues.Count > 0)
            {
                foreach (string value in baseValues)
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        empty = false;
                        break;
                    }
                    else
                        empty = true;
                }
            }
            if (empty)
                return null;
                
            FieldValue fv = new DM2ContentIndexingMsg.FieldValue();
            fv.fieldValues = new Value();
            // The caller's list object is stored as is, not copied.
            fv.fieldValues.values = baseValues;
            fv.field = fieldFriendlyName;

            fv.fieldValues.valtype = SearchUtils.getValueTypeForField(fieldFriendlyName);
            fv.intraFieldOp = IRBooleanOperator.AND; //single value

            return fv;
        }
        /// <summary>
        /// Builds a two-value range in from-to order and uses the range form of the value type. It
        /// returns null only when both ends are empty.
        /// </summary>
        private FieldValue getFieldValue(String fromValue, string toValue, String fieldFriendlyName)
        {
            if (String.IsNullOrEmpty(toValue) && string.IsNullOrEmpty(fromValue))
                return null;
                
            FieldValue fv = new FieldValue();
            fv.field = fieldFriendlyName;
            fv.fieldValues = new Value();
            fv.fieldValues.values = new List<string>();
            fv.fieldValues.valtype = SearchUtils.getValueTypeForField(fieldFriendlyName,true);
            fv.fieldValues.values.Add(fromValue);
            fv.fieldValues.values.Add(toValue);
            fv.intraFieldOp = IRBooleanOperator.AND; //single value

            return fv;
        }
        //The format is different, so we'll need to convert that as well
        private void setCVGalaxySecurityGroups()
        {
            GCFieldsAllUsers users = this.oldRequest.cFieldsAllUsers;

            List<CVGalaxySecurityGroup> securityGrp = new List<CVGalaxySecurityGroup>();
            
            CVGalaxySecurityGroup site = new CVGalaxySecurityGroup();
            site.clients = new List<CVGalaxySecurityClient>();
            // Case-insensitive match, so "Offline" or "OFFLINE" both select OFFLINE. Any other
            // text leaves searchType at its default.
            if (String.Compare("offline", this.oldRequest.cFieldsAllUsers.searchPrimarySecondary, true) == 0)
            {
                site.searchType = CVSearchType.OFFLINE;
            }
            else if (String.Compare("online", this.oldRequest.cFieldsAllUsers.searchPrimarySecondary, true) == 0)
            {
                site.searchType = CVSearchType.ONLINE;
            }
            CVGalaxySecurityClient client = null;
            if (users.client != null && users.client.Count > 0)
            {
                // Non-positive client ids are skipped. Every kept client gets the same iDAs list
                // as strings; for example clients [5,0,7] with iDAs [33] give clients 5 and 7,
                // each with appTypeGroups ["33"].
                foreach (int clientId in users.client)
                {
                    if (clientId <= 0)
                        continue;
                    client = new CVGalaxySecurityClient();
                    client.appTypeGroups = new List<String>();
                    client.clientId = clientId;
                    if (users.iDAs != null)
                    {
                        foreach (int idaId in users.iDAs)
                        {
                            int iidaId = idaId;
                            client.appTypeGroups.Add(iidaId.ToString());
                        }
                    }
                    site.clients.Add(client);
                }
            }
            else if (users.iDAs != null && users.iDAs.Count > 0)
            {
                client = new CVGalaxySecurityClient();
                client.appTypeGroups = new List<string>();
                client.clientId = 0;
                foreach (int idaId in users.iDAs)
                {
                    int iidaId = idaId;
                    client.appTypeGroups.Add(iidaId.ToString());
                }
                site.clients.Add(client);
            }
            // The site group is added only when it has at least one client; otherwise galaxyFilter
            // becomes an empty list.
            if (site.clients.Count > 0)
            {
                securityGrp.Add(site);
            }
            if (this.newRequest.advSearchGrp == null)
                this.newRequest.advSearchGrp = new CvAdvancedSearchGroup();
            // Replaces any galaxyFilter list already on the request rather than appending to it.
            this.newRequest.advSearchGrp.galaxyFilter = securityGrp;
        }



        /// <summary>
        /// Always registers a FILE search scope for the client, even when the path is blank, in
        /// which case no path filter is added.
        /// </summary>
        public void AddFilePath(string clientName, String path)
        {
            this.AddSearchForClient(clientName, CVSearchType.FILE);
            if (String.IsNullOrWhiteSpace(path))
                return;
            
            CVSearchGroup filterGrp = this.getGroup(GroupName.FILEFILTER);
            DM2ContentIndexingMsg.FieldValue fv = this.getFieldValue(path, "CI_URL");
            // The path is non-blank here, so getFieldValue returns a value, and its operator
            // changes from the default AND to OR.
            fv.intraFieldOp = DM2ContentIndexingMsg.IRBooleanOperator.OR;

            filterGrp.filter.filters.Add(fv);
        }
        public void AddSearchAllEmailsForClient(string clientName)
        {
            this.AddSearchForClient(clientName, CVSearchType.EMAIL);
            
        }
        /// <summary>
        /// Each call appends a new OFFLINE security group with the given application type. A blank
        /// client name leaves clients null. The request and its containers are created if missing,
        /// so this also works on a converter whose newRequest is otherwise empty.
        /// </summary>
        public void AddSearchForClient(string clientName, CVSearchType type)
        {
            CVGalaxySecurityGroup cvGalaxySec = new CVGalaxySecurityGroup();
            cvGalaxySec.applicationType = type;
            cvGalaxySec.searchType = CVSearchType.OFFLINE;
            
            if (!String.IsNullOrWhiteSpace(clientName))
            {
                CVGalaxySecurityClient cvClient = new DM2ContentIndexingMsg.CVGalaxySecurityClient();
                cvClient.clientName = clientName;
                cvGalaxySec.clients = new List<CVGalaxySecurityClient>();
                cvGalaxySec.clients.Add(cvClient);
            }
            if (this.newRequest == null)
                this.newRequest = new CVSearchReq();
            if (this.newRequest.advSearchGrp == null)
                this.newRequest.advSearchGrp = new CvAdvancedSearchGroup();
            if (this.newRequest.advSearchGrp.galaxyFilter == null)
                this.newRequest.advSearchGrp.galaxyFilter = new List<CVGalaxySecurityGroup>();
            // Groups added here after conversion sit alongside the list that
            // setCVGalaxySecurityGroups assigned. Repeated calls for the same client add duplicate
            // groups.
            this.newRequest.advSearchGrp.galaxyFilter.Add(cvGalaxySec);
        }
    }
}
