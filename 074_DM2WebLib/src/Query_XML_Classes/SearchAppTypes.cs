/*
 * Holds which application types a search covers: the EMail, FileSystem, LotusNotes and SharePoint
 * flags, an All switch, and archive, backup and journal sub-flags under email, file system and
 * SharePoint. AllEMail and AllFiles work out whether only the plain top-level type is chosen, with
 * none of its related flags. As a dmQueryBase node, it hands serialization to
 * SearchAppTypesXMLBuilder and parsing to SearchAppTypesXMLParser. It requires at least one
 * top-level flag.
 */
using System;

namespace DM2WebLib.Query_XML_Classes
{
    public class SearchAppTypes : dmQueryBase
    {
        #region Private Members

        /// <summary>
        /// AllEMail and AllFiles do not consult _all; SearchAppTypesXMLBuilder uses it to write
        /// every top-level flag as set.
        /// </summary>
        private bool _all;
        private bool _eMail;
        /// <summary>
        /// Each indented field is a sub-flag of the unindented field above it, giving separate
        /// groups for email, file system and SharePoint.
        /// </summary>
        private bool _exEMailArchived;
            private bool _exEMailJournaled;
            private bool _exEMailBackedup;
            
       private bool _fileSystem;
            private bool _fileArchived;
            private bool _fileBackeup;
            
        private bool _lotusNotes;
        private bool _sharePoint;
            private bool _sharePointArchived;
            private bool _sharePointBackedup;

        #endregion

        #region Public Members

        /// <summary>
        /// selects all applications for search
        /// </summary>
        public bool All
        {
            get { return _all; }
            set { _all = value; }
        }

        /// <summary>
        /// returns if all email applicaitons are selected
        /// </summary>
        public bool AllEMail
        {
            get 
            {
                // True only when EMail is set and none of the three ExEMail sub-flags nor
                // LotusNotes is set; for example, EMail together with ExEMailJournaled gives
                // false.
                if (!_exEMailArchived && !_exEMailBackedup && !_exEMailJournaled && !_lotusNotes)
                {
                    if (_eMail)
                        return true;
                    else
                        return false;
                }
                return false;
            }
        }

        /// <summary>
        /// selects email application for search
        /// </summary>
        public bool EMail
        {
            get { return _eMail; }
            set { _eMail = value; }
        }

        /// <summary>
        /// selects File system application for search
        /// </summary>
        public bool FileSystem
        {
            get { return _fileSystem; }
            set { _fileSystem = value; }
        }

        /// <summary>
        /// returns if all the file apps are selected or not.
        /// </summary>
        public bool AllFiles
        {
            get
            {
                // True only when FileSystem is set and neither file sub-flag nor any SharePoint
                // flag is set; for example, FileSystem together with SPBackedUp gives false.
                if (!_fileArchived && !_fileBackeup && !_sharePoint && !_sharePointArchived && !_sharePointBackedup)
                {
                    if (_fileSystem)
                        return true;
                    else
                        return false;
                }
                return false;
            }
        }

        /// <summary>
        /// selects lotus notes applicaiton for search
        /// </summary>
        public bool LotusNotes
        {
            get { return _lotusNotes; }
            set { _lotusNotes = value; }
        }

        /// <summary>
        /// selects share point application for search
        /// </summary>
        public bool SharePoint
        {
            get { return _sharePoint; }
            set { _sharePoint = value; }
        }


        /// <summary>
        /// Get\Set the exchange email archive 
        /// </summary>
        public bool ExEMailArchived
        {
            get
            {
                return _exEMailArchived;
            }
            set
            {
                _exEMailArchived = value;
            }
        }

        /// <summary>
        /// Get\Set the exchange email journaled
        /// </summary>
        public bool ExEMailJournaled
        {
            get
            {
                return _exEMailJournaled;
            }
            set
            {
                _exEMailJournaled = value;
            }
        }


        /// <summary>
        /// Get\Set the exchange email Backedup
        /// </summary>
        public bool ExEMailBackedup
        {
            get
            {
                return _exEMailBackedup;
            }
            set
            {
                _exEMailBackedup = value;
            }
        }


        /// <summary>
        /// Get\Set the File Saved to Archive
        /// </summary>
        public bool FileArchived
        {
            get
            {
                return _fileArchived;
            }
            set
            {
                _fileArchived = value;
            }
        }

        /// <summary>
        /// Get\Set the File Backedup
        /// </summary>
        public bool FilesBackedUp
        {
            get
            {
                return _fileBackeup;
            }
            set
            {
                _fileBackeup = value;
            }
        }

        /// <summary>
        /// Get\Set the Sharepoint archived
        /// </summary>
        public bool SPArchived
        {
            get
            {
                return _sharePointArchived;
            }
            set
            {
                _sharePointArchived = value;
            }
        }
        /// <summary>
        /// Get\Set the Sharepoint backed up
        /// </summary>
        public bool SPBackedUp
        {
            get
            {
                return _sharePointBackedup;
            }
            set
            {
                _sharePointBackedup = value;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Supplies the builder that writes this node as a searchAppTypes element.
        /// </summary>
        protected override bool CreateQueryBuilder(out IXMLBuilder xmlbuilder)
        {
            xmlbuilder = new SearchAppTypesXMLBuilder();
            if (xmlbuilder != null)
            {
                return true;
            }
            return false;
        }

        protected override bool CreateXMLParser(out IXMLParser xmlParser)
        {
            xmlParser = new SearchAppTypesXMLParser();
            if (xmlParser != null)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// Every branch returns error, so no structure is accepted here as child data.
        /// </summary>
        protected override ValidationReturnTypes ValidateAgainstChildData(IdmQueryBase queryStructure, bool modifyRequest)
        {
            //nothing to validate with other structures
            if (queryStructure.GetType().ToString() == typeof(SearchAppTypes).ToString())
            {
                return ValidationReturnTypes.error;
            }
            return ValidationReturnTypes.error;
        }

        /// <summary>
        /// At least one of All, EMail, FileSystem, LotusNotes or SharePoint must be set. Sub-flags
        /// alone do not count, so an object with only SPArchived set fails.
        /// </summary>
        protected override bool ValidatePrivateData()
        {
            if (!_all && !_eMail && !_fileSystem && !_lotusNotes && !_sharePoint)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// No sub-node type may repeat, and IsOptionalSubNode marks none as optional.
        /// </summary>
        protected override bool IsMultipleSubNodeType(string nodeTypeString)
        {
            return false;
        }

        internal override bool IsOptionalSubNode(Type nodeType)
        {
            return false;
        }
        #endregion
    }
}
