/*
 * Holds the settings for one search request: query kind, source and id, keywords, paging,
 * file-size bounds and which content kinds to cover. It also carries the library's query XML
 * option objects. The constructor creates the common fields with language "en", the e-mail and
 * file advanced options, and the admin-component fields, and leaves apptypeAdv null. Most
 * properties read and write their private field directly. The e-mail sub-flags take a value only
 * while SearchEmails is true, and the file and SharePoint sub-flags only while SearchFiles is
 * true, so callers must turn those two switches on before setting the sub-flags.
 */
using System;

using DM2WebLib;

namespace CVSearchAndDBWrapper
{
    public class BasicSearchOptions
    {
        /// <summary>
        /// Created by the constructor and exposed through EmailOptions, whose setter stores
        /// whatever it is given, null included.
        /// </summary>
        private DM2WebLib.Query_XML_Classes.EMailsAdvanced        _emailOptions;
        /// <summary>
        /// Created by the constructor and exposed through FileOptions, which replaces it without
        /// checks.
        /// </summary>
        private DM2WebLib.Query_XML_Classes.FilesAdvanced          _fileOptions;
        /// <summary>
        /// Created by the constructor with QueryLanguage "en"; a caller that assigns a new object
        /// here drops that default unless it sets the language again.
        /// </summary>
        public DM2WebLib.Query_XML_Classes.CommonFields           fields;
        /// <summary>
        /// The constructor does not create this one, so it stays null until a caller assigns it.
        /// </summary>
        public DM2WebLib.Query_XML_Classes.AppTypeAdvanced        apptypeAdv;
        public DM2WebLib.Query_XML_Classes.CommonFieldsAdminComp  commonFieldAdminComp;

        /// <summary>
        /// These start false and change only through setters gated on searchEmail; once set, they
        /// keep their value even if SearchEmails is later turned off.
        /// </summary>
        private bool _exEMailArchived         = false;
        private bool _exEMailJournaled        = false;
        private bool _exEMailBackedup         = false;
       
        /// <summary>
        /// Gated on searchfile, like the SharePoint flags below; they also keep their value after
        /// SearchFiles is turned off.
        /// </summary>
        private bool _fileArchived            = false;
        private bool _fileBackeup             = false;

        /// <summary>
        /// Gated on searchEmail in its setter, although it is declared next to the SharePoint
        /// flags, which are gated on searchfile.
        /// </summary>
        private bool _lotusNotes              = false;
        private bool _sharePoint              = false;
        private bool _sharePointArchived      = false;
        private bool _sharePointBackedup      = false;
        /// <summary>
        /// Unlike the content flags, these two have ungated setters.
        /// </summary>
        private bool _hasAdvancedCriteria     = false;
        private bool _hasFailedCriteria       = false;



        SearchDataResidingOn            SearchOn;
        QueryType                       QType;
        FastRequestSource               QSource;
        /// <summary>
        /// Stays Guid.Empty until a caller supplies an id through QueryId.
        /// </summary>
        Guid                            QId                 = Guid.Empty;
        string                          Keywrds;
        /// <summary>
        /// Paging starts at offset 0; PgeSize has no initializer, so the page size is 0 until it is
        /// set.
        /// </summary>
        ulong                           StrOffset           = 0;
        ulong                           PgeSize;
        /// <summary>
        /// Both bounds stay 0 until set, and this class does not check that the minimum is at most
        /// the maximum.
        /// </summary>
        ulong                           MinFileSize         = 0;
        ulong                           MaxFileSize         = 0;
        bool                            SearchHint          = false;
        bool                            searchfile               = false;
        /// <summary>
        /// Has no initializer, so it is false by default, like searchfile; while it is false, every
        /// e-mail sub-flag setter ignores its value.
        /// </summary>
        bool                            searchEmail;
        bool                            isRaw                    = false;

        public BasicSearchOptions()
        {
            fields = new DM2WebLib.Query_XML_Classes.CommonFields();
            // The default query language is applied only here, at construction.
            fields.QueryLanguage = "en";
            _emailOptions = new DM2WebLib.Query_XML_Classes.EMailsAdvanced();
            _fileOptions =  new DM2WebLib.Query_XML_Classes.FilesAdvanced();
            commonFieldAdminComp = new DM2WebLib.Query_XML_Classes.CommonFieldsAdminComp();
        }
        
        public DM2WebLib.Query_XML_Classes.EMailsAdvanced EmailOptions
        {
            get
            {
                return _emailOptions;
            }
            set
            {
                _emailOptions = value;
            }
        }
        public DM2WebLib.Query_XML_Classes.FilesAdvanced FileOptions
        {
            get
            {
                return _fileOptions;
            }
            set
            {
                _fileOptions = value;
            }
        }
        public SearchDataResidingOn SearchDataOn
        {
            get
            {
                return SearchOn;
            }
            set
            {
                SearchOn = value;
            }
        }
        public QueryType Query_Type
        {
            get
            {
                return QType;
            }
            set
            {
                QType = value;
            }
        }
        public FastRequestSource QuerySource
        {
            get
            {
                return QSource;
            }
            set
            {
                QSource = value;
            }
        }
        public Guid QueryId
        {
            get
            {
                return QId;
            }
            set
            {
                QId = value;
            }
        }
        public string KeyWords
        {
            get
            {
                return Keywrds;
            }
            set
            {
                Keywrds = value;
            }
        }
        public ulong StartOffset
        {
            get
            {
                return StrOffset;
            }
            set
            {
                StrOffset = value;
            }
        }
        public ulong PageSize
        {
            get
            {
                return PgeSize;
            }
            set
            {
                PgeSize = value;
            }
        }
        public ulong MinumumFileSize
        {
            get
            {
                return MinFileSize;
            }
            set
            {
                MinFileSize = value;
            }
        }
        public ulong MaximumFileSize
        {
            get
            {
                return MaxFileSize;
            }
            set
            {
                MaxFileSize = value;
            }
        }
        public bool SearchHintIsRequired
        {
            get
            {
                return SearchHint;
            }
            set
            {
                SearchHint = value;
            }
        }
        public bool SearchFiles
        {
            get
            {
                return searchfile;
            }
            set
            {
                searchfile = value;
            }
        }
        public bool SearchEmails
        {
            get
            {
                return searchEmail;
            }
            set
            {
                searchEmail = value;
            }
        }
        public bool IsRawQuery
        {
            get
            {
                return isRaw;
            }
            set
            {
                isRaw = value;
            }
        }
        public bool LotusNotes
        {
            get
            {
                return _lotusNotes;
            }
            set
            {
                // The value is dropped silently while SearchEmails is false. For example, setting
                // LotusNotes = true before SearchEmails = true leaves LotusNotes false.
                if (searchEmail)
                {
                    _lotusNotes = value;
                }
            }
        }
        public bool SharePoint
        {
            get
            {
                return _sharePoint;
            }
            set
            {
                // Gated on SearchFiles; if this is set before SearchFiles is turned on, it stays
                // false.
                if (searchfile)
                {
                    _sharePoint = value;
                }
            }
        }
        public bool ExEMailArchived
        {
            get
            {
                return _exEMailArchived;
            }
            set
            {
                // The same searchEmail gate applies to the journaled and backed-up e-mail flags
                // below.
                if (searchEmail)
                {
                    _exEMailArchived = value;
                }
            }
        }
        public bool ExEMailJournaled
        {
            get
            {
                return _exEMailJournaled;
            }
            set
            {
                if (searchEmail)
                {
                    _exEMailJournaled = value;
                }
            }
        }
        public bool ExEMailBackedup
        {
            get
            {
                return _exEMailBackedup;
            }
            set
            {
                if (searchEmail)
                {
                    _exEMailBackedup = value;
                }
            }
        }
        public bool FileArchived
        {
            get
            {
                return _fileArchived;
            }
            set
            {
                // Ignored unless SearchFiles is already true, as are FilesBackedUp, SPArchived and
                // SPBackedUp.
                if (searchfile)
                {
                    _fileArchived = value;
                }
            }
        }
        public bool FilesBackedUp
        {
            get
            {
                return _fileBackeup;
            }
            set
            {
                if (searchfile)
                {
                    _fileBackeup = value;
                }
            }
        }
        public bool SPArchived
        {
            get
            {
                return _sharePointArchived;
            }
            set
            {
                // SharePoint archive and backup flags are gated on searchfile, not on the
                // SharePoint flag itself, so they can be true while SharePoint is false.
                if (searchfile)
                {
                    _sharePointArchived = value;
                }
            }
        }
        public bool SPBackedUp
        {
            get
            {
                return _sharePointBackedup;
            }
            set
            {
                if (searchfile)
                {
                    _sharePointBackedup = value;
                }
            }
        }
        public bool isAdvCriteria
        {
            get
            {
                return _hasAdvancedCriteria;
            }
            set
            {
                // Stored unconditionally, whatever the content switches are.
                _hasAdvancedCriteria = value;
            }
        }
        public bool isFailedJobCriteria
        {
            get
            {
                return _hasFailedCriteria;
            }
            set
            {
                _hasFailedCriteria = value;
            }
        }
    }
}
