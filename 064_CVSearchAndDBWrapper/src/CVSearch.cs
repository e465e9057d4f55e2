/*
 * Runs one search through a SearchResultsManager built from the given parameters and pages through
 * every result page without processing any of them. The manager is created once in the
 * constructor, so calling doSearch twice reuses it.
 */
using Diagnostics;
using DM2WebLib;
using DM2WebDB;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CVSearchAndDBWrapper
{
    /// <summary>
    /// Class used to preform a search on a single client with given parameters
    /// </summary>
    public class CVSearch
    {
        private SearchResultsManager m_searchMgr;
        private CVSearchAndDBParams m_Params;

        //default constructor    
        public CVSearch(CVSearchAndDBParams p_params) {
            m_Params = p_params;
            m_searchMgr = new SearchResultsManager(m_Params);
        }
        /// <summary>
        /// Returns true for every input, so doSearch goes straight to the search.
        /// </summary>
        private bool validateForSearch() {
            return true;
        }
        ///<summary>
        /// Returns the number of results found so far
        ///</summary>
        public bool doSearch(out int numResults) {
            bool searchSuccess = false;
            bool isMoreResults = false;
            numResults = 0;
            string TimedPerfName = MethodTrace.GetFullyQualifiedMethodName();
            if (validateForSearch() == false) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE,"Invalid parameters specified for search.");
                return false;
            }
            searchSuccess = m_searchMgr.PerformSearch();
            // The count is read right after the first search and before paging, so it holds what
            // the manager reports at that point; the return value is the first search's success,
            // not that of later pages.
            numResults = m_searchMgr.NumResults;
            isMoreResults = searchSuccess;

            while (isMoreResults) {
                isMoreResults = m_searchMgr.GetNextPage();
            }
            
            return searchSuccess;
        }
        
    }
}
