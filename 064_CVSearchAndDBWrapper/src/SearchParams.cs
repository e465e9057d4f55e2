using System;
using System.Collections;
using System.Text;
using DM2WebLib;

namespace CVSearchAndDBWrapper
{
    class SearchParams
    {
        /// <summary>
        /// Defaults: a page size of 1000, a normal user, empty tag lists and no legal hold. The tag
        /// lists are created here so that callers can read .Count without a null check.
        /// </summary>
        public SearchParams() {
            PageSize = Constants.DEFAULT_PAGE_SIZE;        
            UserType = UserType.endUser;
            TagsToAdd = new ArrayList();
            TagsToDelete = new ArrayList();
            // -1 marks that no storage policy is chosen.
            LegalHoldSP = -1; //default none
            LHretentionTime = 0; //default none
            CreateNewLH = false; //default use existing one
            DoLegalHold = false;
            DoReferenceCopy = false;
        }
        /// <summary>
        /// Nothing here limits the value, so a zero or negative page size passes through unchanged.
        /// </summary>
        public int PageSize
        {
            get; set;
        }

        /// <summary>
        /// Input File containing the search query in XML format.
        /// </summary>
        public string XMLInputFile
        {
            get; set;
        }
        /// <summary>
        /// Search Query String in XML format.
        /// </summary>
        public string XMLString
        {
            get; set;
        }
        /// <summary>
        /// Specify preferred Keywords for the search.
        /// </summary>
        public string Keywords
        {
            get; set;
        }
        /// <summary>
        /// Search Query String in Fast Format for raw search.
        /// </summary>
        public string RawFQLString
        {
            get; set;
        }
        /// <summary>
        /// Input File containing the search query in Fast Format for raw search.
        /// </summary>
        public string RawFQLInputFile
        {
            get; set;
        }
        /// <summary>
        /// Database user Type
        /// 
        /// </summary>
        public UserType UserType
        {
            get; set;
        }
        /// <summary>
        /// Database user
        /// </summary>
        public string User
        {
            get; set;
        }
        /// <summary>
        /// User's password
        /// </summary>
        public string Password
        {
            get; set;
        }
        /// <summary>
        /// User's guid in Database or the guid from directory provider
        /// </summary>
        public string UserGUID
        {
            get; set;
        }
        /// <summary>
        /// Tags to add to search results.
        /// </summary>
        public ArrayList TagsToAdd
        {
            get; set;
        }
        /// <summary>
        /// Tags to be deleted
        /// </summary>
        public ArrayList TagsToDelete
        {
            get; set;
        }

        /// <summary>
        /// Name of the Legal holds to which the search item file paths will be exported.
        /// This name is used either to create a new Legal hold or to check for pre 
        /// existence.
        /// </summary>
        public string LegalHoldName
        {
            get;
            set;
        }

        /// <summary>
        /// ID of the Legal Hold Storage policy for which the search result
        /// datapaths will be added.
        /// </summary>
        public int LegalHoldSP
        {
            get;
            set;
        }

        /// <summary>
        /// Retention time of the legal hold. This is specified when the Legal 
        /// Hold will be newly created.
        /// -ve value specifies no retention.
        /// </summary>
        public int LHretentionTime
        {
            get;
            set;
        }

        /// <summary>
        /// Specify if a new one will be created - used when legal hold name is
        /// specified. If not specified existing one will be used provided the name
        /// specified with LegalHoldName matches one in the database.
        /// </summary>
        public bool CreateNewLH
        {
            get;
            set;
        }

        /// <summary>
        /// Specify if search results will be added to legal holds 
        /// </summary>
        public bool DoLegalHold
        {
            get;
            set;
        }

        /// <summary>
        /// Specify if search results will be added to the same Result set.
        /// </summary>
        public bool DoAddToResultSet
        {
            // Not set in the constructor, so it starts as false.
            get;
            set;
        }

        public int LHDestClientID {
            get;
            set;
        }

        /// <summary>
        /// Left null by default. processAllResultsAfterSearch reads .Length on it, so the caller
        /// has to set it, even if only to an empty string.
        /// </summary>
        public string EMRConnectorInfo {
            get;
            set;
        }

        /// <summary>
        /// Left at 0 by default, which is neither 1 (new review set) nor 2 (existing review set).
        /// </summary>
        public int ReviewSetOpt
        {
            get;
            set;
        }

        public bool DoReferenceCopy
        {
            get;
            set;
        }


        public CVSearchAndDBParams.CVSearchObjectType SearchObjType
        {
            get;
            set;
        }

        public override string ToString()
        {
            StringBuilder paramsInfo = new StringBuilder();
            paramsInfo.Append(" SearchParams:  ");
            paramsInfo.AppendFormat(" PageSize: [{0}]", PageSize);
            return paramsInfo.ToString();
        }
    }
}
