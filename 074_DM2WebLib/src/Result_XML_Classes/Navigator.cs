/*
 * Holds one navigation group of a result: a display name, units, a branch id and a table that maps
 * bucket names to entry counts. It also supplies the NavigatorXMLBuilder and NavigatorXMLParser
 * that write and read it as a navigator element. The parser adds buckets only through
 * InsertNavigationElement, once per bucket element, and the object accepts no child structures.
 */
namespace DM2WebLib.Result_XML_Classes
{
    using System;
    using System.Collections.Generic;

    [Serializable()]
    public class Navigator : dmResultBase
    {
        private string _navigationBranchId; // the branch id in navigation (though this is not used after results are serialized)
        private string _displayName;
        private string _displayUnits;
        /// <summary>
        /// Keyed by bucket display name, so each name can appear only once; each value is the entry
        /// count for that bucket.
        /// </summary>
        private Dictionary<string, UInt64> _navigationElements; // display name to number of elements
        /// <summary>
        /// Set separately and not derived from the dictionary's Count.
        /// </summary>
        private UInt64 _numberOfNavigationElements;

        public Navigator()
        {
            _navigationElements = new Dictionary<string,UInt64>(); 
        }

        public string NavigationBranchId
        {
            get
            {
                return _navigationBranchId;
            }
            set
            {
                _navigationBranchId = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public string DisplayUnits
        {
            get
            {
                return _displayUnits;
            }
            set
            {
                _displayUnits = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so anything added through it is seen by the
        /// builder.
        /// </summary>
        public Dictionary<string, UInt64> Buckets
        {
            get
            {
                return _navigationElements;
            }           
        }

        public UInt64 NumberOfBuckets
        {
            get
            {
                return _numberOfNavigationElements;
            }
            set
            {
                _numberOfNavigationElements = value;
            }
        }

        protected override bool CreateXMLBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new NavigatorXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new NavigatorXMLParser();
            return true;
        }

        protected override bool ValidatePrivateData()
        {
            // Both the display name and the branch id must be non-empty; DisplayUnits may be null
            // or empty.
            if ((_displayName == null) || (_displayName.Length == 0) ||
                (_navigationBranchId == null) || (_navigationBranchId.Length == 0))
            {
                return false;
            }

            return true;
        }

        // does not need to do this
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmResultSetBase resultStructure, bool modifyRequest)
        {
            // Any child structure is refused.
            return ValidationReturnTypes.error;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            return true;
        }

        /// <summary>
        /// Returns false for a null or empty name. A name already present makes Dictionary.Add
        /// throw ArgumentException; for example, inserting "2010" twice fails on the second call.
        /// </summary>
        public bool InsertNavigationElement(string elementDisplayName, UInt64 numberOfElements)
        {
            if ((_navigationElements != null) && (elementDisplayName != null) && (elementDisplayName.Length > 0))
            {
                _navigationElements.Add(elementDisplayName, numberOfElements);
                return true;
            }
            return false;
        }
        


    }
}
