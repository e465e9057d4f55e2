/*
 * Holds the file-specific criteria of a query: a folder path, six date bounds, a set of file
 * names, and an accessor list and a group list, each name list, path and access list with its own
 * IntraFieldRelationOperator. DateTime.MinValue marks an unset date. ValidatePrivateData rejects
 * the node only when no date, path, name or access entry is set. File names can be set as a list,
 * or as one semicolon-separated string whose tokens each go through InsertFileName, which filters
 * the token with FQL.FilterInvalidFQLString and inserts it with a case-insensitive comparer. The
 * XML work is done by the builder and parser types returned from the two factory overrides.
 */
using System;
using System.Collections.Generic;
using DM2WebLib.Utils;
using Pelvevel.Utils;

namespace DM2WebLib.Query_XML_Classes
{
    public class FilesAdvanced : dmQueryBase
    {
        /// <summary>
        /// Null until set; a null or whitespace-only path counts as no criterion in
        /// ValidatePrivateData.
        /// </summary>
        private string _folderPath;
        private IntraFieldRelationOperator _folderPathIntraOperator;

        //
        // Date/Time Values
        //
        private DateTime _modifiedFromDate;
        private DateTime _modifiedToDate;
        private DateTime _createdFromDate;
        private DateTime _createdToDate;
        private DateTime _accessedFromDate;
        private DateTime _accessedToDate;

        //
        // File Name values
        //
        private List<string> _fileNames;
        private IntraFieldRelationOperator _fileNameIntraOperator;

        //
        // File ACL's
        //
        private List<string> _fqFileaccessorList;
        private IntraFieldRelationOperator _fqFileAccessListIntraOperator;

        //
        // File group SIDs
        //
        private List<string> _fqFileaccessorGroupList;
        private IntraFieldRelationOperator _fqFileAccessGroupListIntraOperator;

        /// <summary>
        /// Only stored and exposed; ValidatePrivateData ignores it, as it does the operators, so
        /// setting it alone does not make the node valid.
        /// </summary>
        private bool _fqFileAccessGroupBreakdown;

        //
        // Constructors
        //
        public FilesAdvanced()
        {
            // Every date starts at DateTime.MinValue, the value ValidatePrivateData treats as not
            // set, so a bound of exactly MinValue cannot be told apart from an unset one.
            _modifiedFromDate = DateTime.MinValue;
            _modifiedToDate = DateTime.MinValue;
            _createdFromDate = DateTime.MinValue;
            _createdToDate = DateTime.MinValue;
            _accessedFromDate = DateTime.MinValue;
            _accessedToDate = DateTime.MinValue;
            // Both access lists start empty rather than null, because ValidatePrivateData reads
            // their Count with no null check.
            _fqFileaccessorList = new List<string>();
            _fqFileaccessorGroupList = new List<string>();
            _fqFileAccessGroupBreakdown = false;
            _fileNames = new List<string>();
        }

        public string FolderPath 
        {
            get 
            {
                return _folderPath;
            }
            set 
            {
                _folderPath = value;
            }
        }

        public IntraFieldRelationOperator FolderPathIntraOperator 
        {
            get 
            {
                return _folderPathIntraOperator;
            }
            set
            {
                _folderPathIntraOperator = value;
            }
        }

        //
        //  Data Time values
        //
        public DateTime ModifiedFromDate 
        {
            get 
            {
                return _modifiedFromDate;
            }
            set 
            {
                _modifiedFromDate = value;
            }
        }

        public DateTime ModifiedToDate
        {
            get
            {
                return _modifiedToDate;
            }
            set 
            {
                _modifiedToDate = value;
            }
        }

        public DateTime CreatedFromDate 
        {
            get 
            {
                return _createdFromDate;
            }
            set 
            {
                _createdFromDate = value;
            }
        }

        public DateTime CreatedToDate 
        {
            get 
            {
                return _createdToDate;
            }
            set 
            {
                _createdToDate = value;
            }
        }

        public DateTime AccessedFromDate
        {
            get 
            {
                return _accessedFromDate;
            }
            set
            {
                _accessedFromDate = value;
            }
        }

        public DateTime AccessedToDate
        {
            get 
            {
                return _accessedToDate;
            }
            set 
            {
                _accessedToDate = value;
            }
        }
        //
        // File name values
        //
        public string FileName 
        {
            get 
            {
                string str = string.Empty;
                // Joins the names with a semicolon in list order; a null or empty list yields
                // string.Empty, never null.
                if ((_fileNames != null) && (_fileNames.Count > 0))
                {
                    str = CollectionUtils.ConvertItemsToDelimiterSeparatedString<string>(_fileNames, ";", new CollectionUtils.TypeConvertor<string, string>(CollectionUtils.StringConvertor));
                }
                return str;
            }
            set 
            {
                // Null or empty input leaves the list unchanged. Otherwise each
                // semicolon-separated token is passed to InsertFileName, and nothing here clears
                // the names already held, so an assignment adds to them.
                if (!string.IsNullOrEmpty(value))
                {
                    CollectionUtils.ExtractTokens<string>(value, ";",
                        new CollectionUtils.GenericOperation<string>(InsertFileName),
                        new CollectionUtils.TypeConvertor<string, string>(CollectionUtils.StringConvertor));
                }
            }
        }

        public List<string> FileNames 
        {
            get 
            {
                return _fileNames;
            }
            set 
            {
                // May be set to null: the FileName getter then returns string.Empty,
                // InsertFileName recreates the list, and ValidatePrivateData treats null as no
                // names.
                _fileNames = value;
            }
        }

        public IntraFieldRelationOperator FileNameIntraOperator
        {
            get 
            {
                return _fileNameIntraOperator;
            }
            set 
            {
                _fileNameIntraOperator = value;
            }
        }

        //
        // File Access values
        //
        public List<string> FQFileAccessList
        {
            get 
            {
                return _fqFileaccessorList;
            }
            set 
            {
                // ValidatePrivateData reads Count on this list directly, so assigning null would
                // make validation throw; assign an empty list instead.
                _fqFileaccessorList = value;
            }
        }

        public IntraFieldRelationOperator FQFileAccessListIntraOperator
        {
            get 
            {
                return _fqFileAccessListIntraOperator;
            }
            set 
            {
                _fqFileAccessListIntraOperator = value;
            }
        }


        //
        // File group acls
        //
        public List<string> FQFileAccessGroupList 
        {
            get 
            {
                return _fqFileaccessorGroupList;
            }
            set 
            {
                // Same as the accessor list: ValidatePrivateData reads Count here without a null
                // check, so this list must stay non-null.
                _fqFileaccessorGroupList = value;
            }
        }

        public IntraFieldRelationOperator FQFileAccessGroupListIntraOperator 
        {
            get 
            {
                return _fqFileAccessGroupListIntraOperator;
            }
            set 
            {
                _fqFileAccessGroupListIntraOperator = value;
            }
        }

        public bool FQFileAccessGroupBreakdown 
        {
            get 
            {
                return _fqFileAccessGroupBreakdown;
            }
            set 
            {
                _fqFileAccessGroupBreakdown = value;
            }
        }

        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new FilesAdvancedXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new FilesAdvancedXMLParser();
            if (xmlParser != null)
            {
                return true;
            }
            return false;
        }

        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            // Only a nested FilesAdvanced is rejected; every other child type is ignored rather
            // than accepted.
            if (queryStructure.GetType().ToString() == typeof(FilesAdvanced).ToString())
                return ValidationReturnTypes.error;
            return ValidationReturnTypes.ignored;
        }

        #region file names helpers
        public bool InsertFileName(string name)
        {
            // Current-culture, case-insensitive comparison, so for example README.TXT and
            // readme.txt compare equal under it.
            CustomStringComparer c = new CustomStringComparer(StringComparison.CurrentCultureIgnoreCase);
            string filterString = FQL.FilterInvalidFQLString(name);
            // Recreates the list if FileNames was set to null, so the insert below never receives
            // a null list.
            if(_fileNames == null)
            {
                _fileNames = new List<string>();
            }
            // Returns the result of CollectionUtils.Insert, which the FileName setter's
            // ExtractTokens receives through its GenericOperation delegate.
            return CollectionUtils.Insert<string, CustomStringComparer>(_fileNames, filterString, c);
        }
        #endregion
        
        #region interface functions
        protected override bool ValidatePrivateData()
        {
            // Fails only when every criterion is empty: all six dates are MinValue, the folder
            // path is null or whitespace, there are no file names and both access lists are empty.
            // For example, a FolderPath of three spaces trims to length 0, so with nothing else
            // set the result is false.
            if (_accessedFromDate == DateTime.MinValue
                && _accessedToDate == DateTime.MinValue
                && _createdFromDate == DateTime.MinValue
                && _createdToDate == DateTime.MinValue
                && (_folderPath == null || _folderPath.Trim().Length == 0)
                && _modifiedFromDate == DateTime.MinValue
                && _modifiedToDate == DateTime.MinValue
                && (_fileNames == null || _fileNames.Count == 0)
                && _fqFileaccessorGroupList.Count == 0 
                && _fqFileaccessorList.Count == 0)
                return false;
            return true;
        }

        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            // Reports no child type as repeatable under this node.
            return false;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            // Reports every type passed as optional.
            return true;
        }
        #endregion
    }
}
