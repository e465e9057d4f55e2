/*
 * Drives a search through one SearchResultsManager and then acts on the hits: restore-bin adds per
 * page, tagging, legal hold, ERM options or a reference-copy legal hold submission. init runs in
 * the constructor and sets up logging and the dmConf database settings, while getSearchMgr builds
 * the manager on first use and reuses it afterwards. Callers either run doOperations, which
 * searches every page and then applies the tagging and legal hold choices, or step through
 * PerformSearch, ContinueSearching and CheckForLastPage themselves. Each page goes through
 * processResultsPerPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Diagnostics;
using DM2WebLib;
using DM2WebDB;
using System.ServiceModel;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DM2WebLib.Utils;
using com.pelvevel.search;

namespace CVSearchAndDBWrapper
{
    /// <summary>
    /// WebServerSearchAPI is a wrapper to be called by web services COM interface.
    /// This implementation of the search manager asumes a single search object.
    /// </summary>
    public class CVWebServerSearchAPI
    {
        private CVSearchAndDBParams m_Params;
        private Logger m_logger;
        /// <summary>
        /// Set true only as the last step of init, after logging and dmConf are configured;
        /// doOperations refuses to run without it.
        /// </summary>
        private bool m_isInited;
        private SearchResultsManager m_searchMgr;
        /// <summary>
        /// Reset to false at the start of processAllResultsAfterSearch, whose return value is its
        /// negation; the other methods only assign it.
        /// </summary>
        private bool m_failed;

        /// <summary>
        /// Set to true in init; when false, processResultsPerPage skips the restore-bin call and
        /// reports every page as processed.
        /// </summary>
        public bool EnableResultsProcessing
        {
            get;set;
        }

        /// <summary>
        /// This flag and isERMSelected are set to true inside processAllResultsAfterSearch and
        /// never set back, so a later call on the same instance still sees the earlier choice.
        /// </summary>
        private bool isTaggingSelected = false;

        private bool isERMSelected = false;


        //default constructor    
        public CVWebServerSearchAPI(CVSearchAndDBParams p_params) {
            m_Params = p_params;
            init();
        }
        private void init() {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            EnableResultsProcessing = true;
            EvDebugDM2Wrapper ev = new EvDebugDM2Wrapper(m_Params.Focus, m_Params.ApplicationName);
            ev.ModuleName = m_Params.ApplicationName;
            m_logger = new Logger(ev);
            // Runs before any SearchResultsManager exists, since getSearchMgr only builds one on
            // first use after construction.
            dmConf.SetDBInfo(m_Params.CSConnectionString, m_Params.DM2ConnectionString, m_Params.DM2StagingPath, m_Params.DM2WebClientHostName,m_Params.Focus);
            m_isInited = true;
        }

        #region Main functional methods

        /// <summary>
        /// This function does basic search followed by options such as legal hold, tagging, restore to bin
        /// and not other complex/expensive operations like auto restore and xml dump.
        /// </summary>
        /// <returns></returns>
        public bool doOperations() {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            bool isCIServerUpdatePossible = false;
            // init runs in the constructor, so this fails only if init did not reach its last
            // line.
            if (m_isInited == false) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID,"Not Inited properly{0}.");
                m_failed = true;
                return false;
            }

            // doSearch returns true once paging reaches its end when every page succeeded,
            // so this check depends on how doSearch reports the end of paging.
            if (!doSearch()) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID,"Unable to perform search.");

                m_failed = false;
                return false;
            }

            // The method returns true only when there is at least one result and
            // processAllResultsAfterSearch succeeds; every other path returns false.
            if (this.getSearchMgr().NumResults > 0) {
                if (!processAllResultsAfterSearch()) {
                    m_failed = false;
                    return false;
                }
                else {
                    isCIServerUpdatePossible = true;
                }
            }
            else {
                m_failed = false;
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, "Nothing found on search so ignoring other options if they are selected like restore/legal hold/tagging.", string.Empty);
            }
            return isCIServerUpdatePossible;
        }

        /// <summary>
        /// Create a new instance of searchResultsManager if it does not exist
        /// else returns the existing object.
        /// This maintains singleton behavior for the lifetime of CVSearchAndDBWrapper object
        /// instance.
        /// </summary>
        /// <returns></returns>
        private SearchResultsManager getSearchMgr() {
            if (m_searchMgr == null) {
                m_searchMgr = new SearchResultsManager(m_Params);
                // CreateSearchObject runs once, right after construction, so later calls get a
                // manager whose search object already exists.
                this.m_searchMgr.CreateSearchObject();
            }
            return m_searchMgr;
        }
        private bool validateForSearch() {
            return true;
        }
        #endregion

        #region Button processing
     
  

        /// <summary>
        /// This function is used to submit search results to LegalHold with reference copy enabled.
        /// </summary>
        /// <returns></returns> 
        public bool SubmitItemsForReferenceCopy() {
            string TimedPerfName = "SubmitItemsForReferenceCopy()";
            Logger.instance().DebugLvl(TimedPerfName,(int) LogLevel.WARNING, " Items will be submitted to LegalHold with RefCopy enabled");
            bool isSubmitSuccessful = false;
            try {
                // Runs the manager's search without processing any page, then submits to legal
                // hold with the reference-copy flag set to true. A search failure, a false from
                // SubmitToLH or any exception gives false.
                isSubmitSuccessful = getSearchMgr().PerformSearch();

                if (isSubmitSuccessful) {
                    if (getSearchMgr().SubmitToLH(true) == false) {
                        Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE,  "Submit to Legalhold with reference copy failed.");
                        m_failed = true;
                        isSubmitSuccessful = false;
                    }
                    else {
                        isSubmitSuccessful = true;
                    }

                }
                else {

                    Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE,  "Search failed to get total count of hits.");
                    m_failed = true;

                }
            }
            catch (Exception e) {
                Logger.instance().logException(TimedPerfName, e);
                m_failed = true;
                isSubmitSuccessful = false;
            }
            return isSubmitSuccessful;
        }

        #endregion

        #region Simple implementation covering single query exec and operation set
        /// <summary>
        /// Needs no search: it builds a new SearchImpl on each call and returns its list for the
        /// given job ID map, cloud ID and commcell ID.
        /// </summary>
        public System.Collections.Generic.List<long> GetElligbleJobIds(System.Collections.Generic.Dictionary<long, long> jobIdMap, int cloudId, int commcellID) {
            SearchImpl searchImplObject = new SearchImpl();
            return searchImplObject.GetEligbleJobIds(jobIdMap, cloudId, commcellID);
        }
        /// <summary>
        /// This function does basic search and processes the first page of results
        /// </summary>
        /// <returns></returns> 
        public bool PerformSearch() {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            bool isSearchSuccessful = false;
            try {
                if (validateForSearch() == false) {
                    Logger.instance().DebugLvl(TimedPerfName,(int) LogLevel.SEVERE, (ulong)m_Params.JobID,"Invalid parameters specified for search.");
                    m_failed = true;
                    return false;
                }
                // Only the first page is processed here; ContinueSearching handles the rest. When
                // the search fails, UpdateItemStatusForPrevRun is called on the manager before
                // returning false.
                isSearchSuccessful = getSearchMgr().PerformSearch();
                if (isSearchSuccessful) {
                    if (!processResultsPerPage()) {
                        m_failed = true;
                        return false;
                    }
                }
                else {
                    getSearchMgr().UpdateItemStatusForPrevRun();
                    m_failed = true;
                    return false;
                }
                return true;
            }
            catch (Exception e) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, "Message: [{0}] ", e.Message);
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, "Stack Trace [{0}]", e.StackTrace);
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, "Source [{0}]", e.Source);
                return false;
            }
        }
        /// <summary>
        /// Get the next page, calls as long as it returns true
        /// </summary>
        /// <returns></returns> 
        public bool ContinueSearching() {
            bool ret = false;
            // Uses the field directly instead of getSearchMgr, so PerformSearch or another call
            // that creates the manager must come first. A false return means either that no page
            // is left or that a page failed, so callers cannot tell these apart by the result.
            ret= m_searchMgr.GetNextPage();
            if (ret) {
                if (!processResultsPerPage()) {
                    m_failed = true;
                    return false;
                }
            }
            else {
                m_failed = false;
                return false;
            }
            return true;
        }
        public bool CheckForLastPage() {
            // Like ContinueSearching, this needs the manager to exist already.
            return m_searchMgr.IsThisLastPage();
        }
        /// <summary>
        /// Does a basic search and processes each page of results
        /// </summary>
        private bool doSearch() {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            bool searchSuccess = false;
            bool isMoreResults = false; 
            if (validateForSearch() == false) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, "Invalid parameters specified for search.");
                m_failed = true;
                return false;
            }
            searchSuccess = getSearchMgr().PerformSearch();
            // A failed search and a search with zero results both end here with false, so
            // doOperations sees no difference between them.
            isMoreResults = searchSuccess && getSearchMgr().NumResults > 0;

            if (isMoreResults) {
                if (!processResultsPerPage())  {
                    m_failed = true;
                    return false;
                }
            }
            else {
                m_failed = true;
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID,
                    "No results found for search.");
                return false;
            }

            while (isMoreResults) {
                // The && stops GetNextPage from being called once the manager reports the last
                // page. With three pages, page one is processed above, pages two and three are
                // fetched and processed here, and the next pass finds the last page and returns
                // true.
                isMoreResults = !m_searchMgr.IsThisLastPage() && m_searchMgr.GetNextPage();
                if (isMoreResults) {
                    if (!processResultsPerPage()) {
                        m_failed = true;
                        return false;
                    }
                }
                else {
                    m_failed = false;
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        ///  Returns total results from the search.
        /// </summary>    
        public int getTotalResultsFromSearch() {
            // Creates the manager on first use, so calling this before any search gives whatever
            // count a fresh manager reports.
            return this.getSearchMgr().NumResults;
        }
        /// <summary>
        /// Process results on per page basis as received
        /// </summary>
        /// <returns></returns>
        private bool  processResultsPerPage() {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            bool isSuccess = false;
            // The && skips AddAllItemsToRestoreBin when processing is off, so the page counts as
            // processed. The result is false only when processing is on and that call returns
            // false.
            if (EnableResultsProcessing && !getSearchMgr().AddAllItemsToRestoreBin())
            {
                m_failed = false;
            }
            else
            {
                isSuccess = true;
            }
            return isSuccess;
        }
        /// <summary>
        /// Make calls for "legalhold" and "tagging" in an all in one operation call
        /// Based on what the user has selected from UI
        /// </summary>
        /// <returns></returns>
        public bool processAllResultsAfterSearch()
        {
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            m_failed = false;

            // Tagging runs first and ends the method on failure, so legal hold and ERM are then
            // not attempted; both tag lists must be non-null here.
            if (m_Params.TagListAdd.Count > 0 || m_Params.TagListDelete.Count > 0)
            {
                isTaggingSelected = true;

                if (!getSearchMgr().SubmitForTagging())
                {
                    m_failed = true;
                    return !m_failed;
                }
            }

            // ERM counts as selected whenever the connector string is non-empty; the string must
            // not be null.
            if (m_Params.ERMConnectorInformation.Length > 0)
            {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, "ERM option has been selected for this job");
                isERMSelected = true;
            }

            // Legal hold receives both selection flags; without legal hold, ERM options are
            // populated on their own. A failure in either sets m_failed, which the method returns
            // negated.
            if (m_Params.DoLegalHold)
            {
                if (!getSearchMgr().SubmitForLegalHold(isTaggingSelected ,isERMSelected))
                {
                    m_failed = true;
                }
            }
            else if (isERMSelected && !getSearchMgr().PopulateERMOptions())
            {
                m_failed = true;
            }
            return !m_failed;
        }
        #endregion
    }
}
