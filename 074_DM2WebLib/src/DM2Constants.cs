/*
 * Holds shared constants for the library: paging, sampling and precision defaults, tick
 * conversions, query-syntax tokens, job file-status codes and integer application-type
 * identifiers. APPTYPECONSTANTS defines each identifier once. AppTypes groups the identifiers into
 * AppTypeMapping arrays, each entry pairing an identifier with the exact name of its constant. The
 * broad email and file arrays are unions of the narrower arrays, so a new identifier normally has
 * to be added to APPTYPECONSTANTS, to a narrow array and to its broad one. The two job-state lists
 * in DM2Constants are the only members filled at run time, by its static constructor.
 */
using System.Collections.Generic;

namespace DM2WebLib
{
    /// <summary>
    /// Declares no instance fields; its members are constants and two static lists, so it is a
    /// named holder reached through the type name rather than a value to create.
    /// </summary>
    public struct DM2Constants
    {
        /// <summary>
        /// Size and time share the same precision of 3, but as separate constants either can change
        /// without touching the other.
        /// </summary>
        public const int SIZEPRECISION = 3;
        public const int TIMEPRECISION = 3;

        public const int DEFAULT_NUM_RESULTS_IN_PAGE = 10;
        /// <summary>
        /// A .NET tick is 100 nanoseconds, so one second is 10,000,000 ticks; multiplying seconds
        /// by this gives DateTime or TimeSpan ticks, for example 5 seconds gives 50,000,000 ticks.
        /// </summary>
        public const long SECONDTOTICKSCONVERTOR = 10000000;
        public const int DEFAULT_INTEGER_TIMEVALUE = 0;

        /// <summary>
        /// These paging defaults are ulong, unlike the int DEFAULT_NUM_RESULTS_IN_PAGE above, so
        /// unsigned page arithmetic can use them without a cast; the first-result offset counts
        /// from 1, not 0.
        /// </summary>
        public const ulong DEFAULT_PAGE_SIZE = 10;
        public const ulong DEFAULT_SAMPLING_INCREMENT = 1;
        public const ulong DEFAULT_FROM_RESULT_OFFSET = 1;

        public const string APPLICATION_NAME = "SearchVault";
        /// <summary>
        /// Registry path relative to a hive; the verbatim string keeps the backslashes literal, so
        /// no escaping is needed.
        /// </summary>
        public const string REGISTRY_INSTALLATIONROOT = @"Software\PelveVel Systems\DM2";

        /// <summary>
        /// Ticks in one day: 86,400 seconds times SECONDTOTICKSCONVERTOR (10,000,000) gives
        /// 864,000,000,000. It is written as a literal, so changing the tick constant would not
        /// update it.
        /// </summary>
        public const long ONEDAYTICKS = 864000000000;
        /// <summary>
        /// Security identifier in the standard Windows string form; S-1-0-0 is the well-known Null
        /// SID.
        /// </summary>
        public const string SID_NULL = @"S-1-0-0";
        /// <summary>
        /// App type kept as the string -1, which matches no identifier in APPTYPECONSTANTS, since
        /// all of those are positive.
        /// </summary>
        public const string INVALIDAPPTYPE = "-1";

        /// <summary>
        /// Three comma-separated entries, the middle one joining two names with a slash.
        /// </summary>
        public const string DUPLICATEREMOVALTUPLE1 = "bsumclid,bsumurl/bsumlnks,bsumattname";

        /// <summary>
        /// Per-file status codes are strings, not ints, so comparisons against them are string
        /// comparisons: "2" marks a failed file and "1" a successful one.
        /// </summary>
        public const string FAILEDFILE = "2";
        public const string SUCCESSFULFILE = "1";
        /// <summary>
        /// Filled by the static constructor below, not declared inline; they are public mutable
        /// fields, so any caller that adds or removes entries changes them for the whole process.
        /// </summary>
        public static List<string> JOBFAILEDFILESTATES;
        public static List<string> JOBSUCCESSFILESTATES;

        /// <summary>
        /// Multi-character separator for bulk-insert data; a field value that contained it would be
        /// cut in two by a split on it.
        /// </summary>
        public const string BULK_INSERT_SEPARATOR = "CV0X12";

        /// <summary>
        /// Query-syntax tokens: grouping parentheses, operator keywords, string-match modes, the
        /// colon between index and field, the comma between operands, Boolean connectives and
        /// boundary-match names. Each is a case-sensitive literal, so an ordinal comparison only
        /// matches this exact casing.
        /// </summary>
        public const string LEFT_PARANTHESIS = @"(";
        public const string RIGHT_PARANTHESIS = @")";
        public const string FILTER_OPERATOR = @"filter";
        public const string STRING_OPERATOR = @"string";
        public const string STRING_MODE = @"mode";
        public const string PHRASE = @"PHRASE";
        public const string ANY = @"ANY";
        public const string ALL = @"ALL";
        public const string INDEX_FIELD_DELIMITER = @":";
        public const string OPERAND_SEPARATOR = @",";
        public const string BOOLEAN_AND = @"AND";
        public const string BOOLEAN_OR = @"OR";
        public const string BOOLEAN_ANDNOT = @"ANDNOT";
        public const string BOOLEAN_NOT = @"NOT";
        public const string BOUNDARY_MATCH_EQUALS = @"equals";
        public const string BOUNDARY_MATCH_STARTSWITH = @"starts-with";
        public const string BOUNDARY_MATCH_ENDSWITH = @"ends-with";
        public const string RANGE = @"range";

        //
        // Return type tokens
        //
        public const string NOSINGLEINSTANCING = "NOSIS";
        /// <summary>
        /// A struct's static constructor runs before the first access to a static field such as
        /// JOBFAILEDFILESTATES. Reading a const does not trigger it, because C# inlines constants
        /// at compile time.
        /// </summary>
        static DM2Constants()
        {
            //
            // Populate the List of Successfuland Failed File's Job File Status
            //
            JOBFAILEDFILESTATES = new List<string>();
            // The failed statuses are 10, 11, 15 and 16 and the successful ones are 12, 13 and 14.
            // The two lists share no value, so a status is in at most one of them, and any other
            // status is in neither.
            JOBFAILEDFILESTATES.Add("10");
            JOBFAILEDFILESTATES.Add("11");
            JOBFAILEDFILESTATES.Add("15");
            JOBFAILEDFILESTATES.Add("16");

            JOBSUCCESSFILESTATES = new List<string>();
            JOBSUCCESSFILESTATES.Add("12");
            JOBSUCCESSFILESTATES.Add("13");
            JOBSUCCESSFILESTATES.Add("14");
        }
    }

    /// <summary>
    /// Pairs an application-type name with its integer identifier; every entry in AppTypes uses the
    /// exact name of the APPTYPECONSTANTS constant whose value it carries.
    /// </summary>
    public struct AppTypeMapping
    {
        /// <summary>
        /// Positional constructor, so each array initialiser in AppTypes builds a pair in one
        /// expression; a default-valued struct has a null name and identifier 0.
        /// </summary>
        public AppTypeMapping(string aTypeString, int aTypeValue)
        {
            appTypeString = aTypeString;
            appTypeValue = aTypeValue;
        }
        
        public string appTypeString;
        public int appTypeValue;
    }

    /// <summary>
    /// Constants are in declaration order by group, not numeric order; 82 appears before 67, for
    /// instance. No two constants share a value, and adding a duplicate would make two names map to
    /// one identifier in the AppTypes arrays.
    /// </summary>
    public class APPTYPECONSTANTS
    {
        public const int UNUSED_CV_APPTYPE_8 = 8;
        public const int LEGACY_CV_APPTYPE_14 = 14;
        public const int UNUSED_CV_APPTYPE_35 = 35;
        public const int UNUSED_CV_APPTYPE_45 = 45;
        public const int CV_APPTYPE_MSEXCHANGE_MAILBOX = 54;
        public const int CV_APPTYPE_MSEXCHANGE_MAILBOX_ARCHIVER = 56;
        public const int UNUSED_CV_APPTYPE_57 = 57;
        public const int CV_EXCHANGE_PF_ARCHIVER = 82;
        public const int CV_APPTYPE_MS_EXCHANGE_ARCHIVER = 67;
        public const int UNUSED_CV_APPTYPE_68 = 68;
        public const int CV_APPTYPE_NOTES_DOC_DATA_MIGRATOR = 90;
        public const int CV_APPTYPE_LOTUSNOTES_DOC = 52;
        public const int UNUSED_CV_APPTYPE_1 = 1;
        public const int UNUSED_CV_APPTYPE_11 = 11;
        public const int CV_APPTYPE_NETWARE_FS = 12;
        public const int CV_APPTYPE_HPUX32_FS = 17;
        public const int UNUSED_CV_APPTYPE_18 = 18;
        public const int CV_APPTYPE_SOLARIS32_FS = 19;
        public const int UNUSED_CV_APPTYPE_20 = 20;
        public const int CV_APPTYPE_AIX_FS = 21;
        public const int CV_APPTYPE_LINUX_FS = 29;
        public const int CV_APPTYPE_WINDOWS_FILESYSTEM = 33;
        public const int LEGACY_CV_APPTYPE_XP64_BIT = 34;
        public const int CV_APPTYPE_UNIX_TRU64_FS_64 = 36;
        public const int LEGACY_CV_APPTYPE_WIN2003_32BIT = 42;
        public const int LEGACY_CV_APPTYPE_WIN2003_64BIT = 43;
        public const int CV_APPTYPE_MS_FILE_ARCHIVER = 58;
        public const int CV_APPTYPE_APPLEMAC_FS = 63;
        public const int CV_APPTYPE_SGI_FS = 64;
        public const int LEGACY_CV_APPTYPE_FILE_SHARE_ARCHIVER = 73;
        public const int CV_APPTYPE_FREE_BSD = 74;
        public const int CV_APPTYPE_LINUX_OES_FS = 86;
        public const int CV_APPTYPE_DPM_AGENT = 91;
         
        //
        // Sharepoint
        //
        public const int CV_APPTYPE_MS_SHAREPOINTV2_DOC = 78;
        public const int CV_APPTYPE_SPP_DATA_MIGRATOR = 89;

        public const int UNUSED_CV_APPTYPE_46 = 46;

        //
        // Online CI DATA
        //

        public const int CV_ONLINE_DATA = 93;

        public const int CV_APPTYPE_UNIX_FS_DATA_MIGRATOR = 66;

        //
        // NAS
        //
        public const int CV_APPTYPE_NAS_FS = 13;

        public const int CV_APPTYPE_OCI_EXCH_MB_IDA = 105;
        public const int CV_APPTYPE_WBA_IDA = 107;
        public const int CV_APPTYPE_DOCUMENTUM_IDA = 128;

        //
        // VM
        //
        public const int CV_APPTYPE_VIRTUAL_SERVER = 106;
    }

    /// <summary>
    /// Static arrays built from APPTYPECONSTANTS when the type initialises. EMAILAPPTYPEMAPPING and
    /// FILEAPPTYPEMAPPING are unions of the narrower arrays below them, so an identifier added only
    /// to a narrow array will not appear in the broad one.
    /// </summary>
    public class AppTypes
    {
        /// <summary>
        /// Twelve entries, exactly the union of EXCHANGEBACKEDUPAPPTYPES (8, 14, 35, 54),
        /// EXCHANGEMAILARCHIVEDAPPTYPES (45, 56, 57, 82), EMAILCOMPLIANCEARCHIVERAPPTYPEMAPPING
        /// (67, 68) and LNARCHIVEDMAILAPPTYPES (90, 52); no value belongs to two of those subsets.
        /// </summary>
        public static AppTypeMapping[] EMAILAPPTYPEMAPPING = 
        {
            new AppTypeMapping("UNUSED_CV_APPTYPE_8",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_8),
            new AppTypeMapping("LEGACY_CV_APPTYPE_14",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_14),
            new AppTypeMapping("UNUSED_CV_APPTYPE_35",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_35),
            new AppTypeMapping("UNUSED_CV_APPTYPE_45",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_45),
            new AppTypeMapping("CV_APPTYPE_MSEXCHANGE_MAILBOX",APPTYPECONSTANTS.CV_APPTYPE_MSEXCHANGE_MAILBOX),
            new AppTypeMapping("CV_APPTYPE_MSEXCHANGE_MAILBOX_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MSEXCHANGE_MAILBOX_ARCHIVER),
            new AppTypeMapping("UNUSED_CV_APPTYPE_57",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_57),
            new AppTypeMapping("CV_APPTYPE_MS_EXCHANGE_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MS_EXCHANGE_ARCHIVER),
            new AppTypeMapping("UNUSED_CV_APPTYPE_68",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_68),
            new AppTypeMapping("CV_APPTYPE_NOTES_DOC_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_NOTES_DOC_DATA_MIGRATOR),
            new AppTypeMapping("CV_EXCHANGE_PF_ARCHIVER",APPTYPECONSTANTS.CV_EXCHANGE_PF_ARCHIVER),
            new AppTypeMapping("CV_APPTYPE_LOTUSNOTES_DOC",APPTYPECONSTANTS.CV_APPTYPE_LOTUSNOTES_DOC)
        };

        /// <summary>
        /// Values 67 and 68 appear in EMAILAPPTYPEMAPPING but in no other narrow email array.
        /// </summary>
        public static AppTypeMapping[] EMAILCOMPLIANCEARCHIVERAPPTYPEMAPPING = 
        {
            new AppTypeMapping("CV_APPTYPE_MS_EXCHANGE_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MS_EXCHANGE_ARCHIVER),
            new AppTypeMapping("UNUSED_CV_APPTYPE_68",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_68)
        };

        public static AppTypeMapping[] EXCHANGEMAILARCHIVEDAPPTYPES = 
        {
            new AppTypeMapping("UNUSED_CV_APPTYPE_45",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_45),
            new AppTypeMapping("CV_APPTYPE_MSEXCHANGE_MAILBOX_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MSEXCHANGE_MAILBOX_ARCHIVER),
            new AppTypeMapping("UNUSED_CV_APPTYPE_57",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_57),
            new AppTypeMapping("CV_EXCHANGE_PF_ARCHIVER",APPTYPECONSTANTS.CV_EXCHANGE_PF_ARCHIVER)
        };

        public static AppTypeMapping[] EXCHANGEBACKEDUPAPPTYPES = 
        {
            new AppTypeMapping("UNUSED_CV_APPTYPE_8",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_8),
            new AppTypeMapping("LEGACY_CV_APPTYPE_14",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_14),
            new AppTypeMapping("UNUSED_CV_APPTYPE_35",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_35),
            new AppTypeMapping("CV_APPTYPE_MSEXCHANGE_MAILBOX",APPTYPECONSTANTS.CV_APPTYPE_MSEXCHANGE_MAILBOX)
        };

        public static AppTypeMapping[] LNARCHIVEDMAILAPPTYPES = 
        {
            new AppTypeMapping("CV_APPTYPE_NOTES_DOC_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_NOTES_DOC_DATA_MIGRATOR),
            new AppTypeMapping("CV_APPTYPE_LOTUSNOTES_DOC",APPTYPECONSTANTS.CV_APPTYPE_LOTUSNOTES_DOC)
        };

        /// <summary>
        /// Twenty-seven entries: the 20 of BACKEDUPFILESAPPTYPES, ARCHIVEDFILESAPPTYPES (58, 73,
        /// 66), SPARCHIVEDDOCSAPPTYPES (89) and SPBACKEDUPDOCSAPPTYPES (78, 46), plus
        /// CV_APPTYPE_VIRTUAL_SERVER (106), which belongs to none of those narrower arrays.
        /// </summary>
        public static AppTypeMapping[] FILEAPPTYPEMAPPING =
        {
            new AppTypeMapping("UNUSED_CV_APPTYPE_1",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_1),
            new AppTypeMapping("UNUSED_CV_APPTYPE_11",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_11),
            new AppTypeMapping("CV_APPTYPE_NETWARE_FS",APPTYPECONSTANTS.CV_APPTYPE_NETWARE_FS),
            new AppTypeMapping("CV_APPTYPE_HPUX32_FS",APPTYPECONSTANTS.CV_APPTYPE_HPUX32_FS),
            new AppTypeMapping("UNUSED_CV_APPTYPE_18",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_18),
            new AppTypeMapping("CV_APPTYPE_SOLARIS32_FS",APPTYPECONSTANTS.CV_APPTYPE_SOLARIS32_FS),
            new AppTypeMapping("UNUSED_CV_APPTYPE_20",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_20),
            new AppTypeMapping("CV_APPTYPE_AIX_FS",APPTYPECONSTANTS.CV_APPTYPE_AIX_FS),
            new AppTypeMapping("CV_APPTYPE_LINUX_FS",APPTYPECONSTANTS.CV_APPTYPE_LINUX_FS),
            new AppTypeMapping("CV_APPTYPE_WINDOWS_FILESYSTEM",APPTYPECONSTANTS.CV_APPTYPE_WINDOWS_FILESYSTEM),
            new AppTypeMapping("LEGACY_CV_APPTYPE_XP64_BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_XP64_BIT),
            new AppTypeMapping("CV_APPTYPE_UNIX_TRU64_FS_64",APPTYPECONSTANTS.CV_APPTYPE_UNIX_TRU64_FS_64),
            new AppTypeMapping("LEGACY_CV_APPTYPE_WIN2003_32BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_WIN2003_32BIT),
            new AppTypeMapping("LEGACY_CV_APPTYPE_WIN2003_64BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_WIN2003_64BIT),
            new AppTypeMapping("CV_APPTYPE_MS_FILE_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MS_FILE_ARCHIVER),
            new AppTypeMapping("CV_APPTYPE_APPLEMAC_FS",APPTYPECONSTANTS.CV_APPTYPE_APPLEMAC_FS),
            new AppTypeMapping("CV_APPTYPE_SGI_FS",APPTYPECONSTANTS.CV_APPTYPE_SGI_FS),
            new AppTypeMapping("LEGACY_CV_APPTYPE_FILE_SHARE_ARCHIVER",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_FILE_SHARE_ARCHIVER),
            new AppTypeMapping("CV_APPTYPE_FREE_BSD",APPTYPECONSTANTS.CV_APPTYPE_FREE_BSD),
            new AppTypeMapping("CV_APPTYPE_LINUX_OES_FS",APPTYPECONSTANTS.CV_APPTYPE_LINUX_OES_FS),
            new AppTypeMapping("CV_APPTYPE_DPM_AGENT",APPTYPECONSTANTS.CV_APPTYPE_DPM_AGENT),
            new AppTypeMapping("CV_APPTYPE_MS_SHAREPOINTV2_DOC",APPTYPECONSTANTS.CV_APPTYPE_MS_SHAREPOINTV2_DOC),
            new AppTypeMapping("CV_APPTYPE_SPP_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_SPP_DATA_MIGRATOR),
            new AppTypeMapping("UNUSED_CV_APPTYPE_46", APPTYPECONSTANTS.UNUSED_CV_APPTYPE_46),
            new AppTypeMapping("CV_APPTYPE_UNIX_FS_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_UNIX_FS_DATA_MIGRATOR),
            new AppTypeMapping("CV_APPTYPE_NAS_FS",APPTYPECONSTANTS.CV_APPTYPE_NAS_FS),
            new AppTypeMapping("CV_APPTYPE_VIRTUAL_SERVER", APPTYPECONSTANTS.CV_APPTYPE_VIRTUAL_SERVER)

         };

        /// <summary>
        /// Holds only 13, which BACKEDUPFILESAPPTYPES also lists, so the NAS array overlaps the
        /// backed-up file array.
        /// </summary>
        public static AppTypeMapping[] NASFILEAPPTYPES =
        {
            new AppTypeMapping("CV_APPTYPE_NAS_FS",APPTYPECONSTANTS.CV_APPTYPE_NAS_FS)
        };

        public static AppTypeMapping[] ARCHIVEDFILESAPPTYPES = 
        {
            new AppTypeMapping("CV_APPTYPE_MS_FILE_ARCHIVER",APPTYPECONSTANTS.CV_APPTYPE_MS_FILE_ARCHIVER),
            new AppTypeMapping("LEGACY_CV_APPTYPE_FILE_SHARE_ARCHIVER",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_FILE_SHARE_ARCHIVER),
            new AppTypeMapping("CV_APPTYPE_UNIX_FS_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_UNIX_FS_DATA_MIGRATOR)
        };

        /// <summary>
        /// The FILEAPPTYPEMAPPING entries minus the archiver, SharePoint and virtual-server ones,
        /// in the same relative order as in that array.
        /// </summary>
        public static AppTypeMapping[] BACKEDUPFILESAPPTYPES = 
        {    
            new AppTypeMapping("UNUSED_CV_APPTYPE_1",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_1),
            new AppTypeMapping("UNUSED_CV_APPTYPE_11",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_11),
            new AppTypeMapping("CV_APPTYPE_NETWARE_FS",APPTYPECONSTANTS.CV_APPTYPE_NETWARE_FS),
            new AppTypeMapping("CV_APPTYPE_HPUX32_FS",APPTYPECONSTANTS.CV_APPTYPE_HPUX32_FS),
            new AppTypeMapping("UNUSED_CV_APPTYPE_18",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_18),
            new AppTypeMapping("CV_APPTYPE_SOLARIS32_FS",APPTYPECONSTANTS.CV_APPTYPE_SOLARIS32_FS),
            new AppTypeMapping("UNUSED_CV_APPTYPE_20",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_20),
            new AppTypeMapping("CV_APPTYPE_AIX_FS",APPTYPECONSTANTS.CV_APPTYPE_AIX_FS),
            new AppTypeMapping("CV_APPTYPE_LINUX_FS",APPTYPECONSTANTS.CV_APPTYPE_LINUX_FS),
            new AppTypeMapping("CV_APPTYPE_WINDOWS_FILESYSTEM",APPTYPECONSTANTS.CV_APPTYPE_WINDOWS_FILESYSTEM),
            new AppTypeMapping("LEGACY_CV_APPTYPE_XP64_BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_XP64_BIT),
            new AppTypeMapping("CV_APPTYPE_UNIX_TRU64_FS_64",APPTYPECONSTANTS.CV_APPTYPE_UNIX_TRU64_FS_64),
            new AppTypeMapping("LEGACY_CV_APPTYPE_WIN2003_32BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_WIN2003_32BIT),
            new AppTypeMapping("LEGACY_CV_APPTYPE_WIN2003_64BIT",APPTYPECONSTANTS.LEGACY_CV_APPTYPE_WIN2003_64BIT),
            new AppTypeMapping("CV_APPTYPE_APPLEMAC_FS",APPTYPECONSTANTS.CV_APPTYPE_APPLEMAC_FS),
            new AppTypeMapping("CV_APPTYPE_SGI_FS",APPTYPECONSTANTS.CV_APPTYPE_SGI_FS),
            new AppTypeMapping("CV_APPTYPE_FREE_BSD",APPTYPECONSTANTS.CV_APPTYPE_FREE_BSD),
            new AppTypeMapping("CV_APPTYPE_LINUX_OES_FS",APPTYPECONSTANTS.CV_APPTYPE_LINUX_OES_FS),
            new AppTypeMapping("CV_APPTYPE_DPM_AGENT",APPTYPECONSTANTS.CV_APPTYPE_DPM_AGENT),
            new AppTypeMapping("CV_APPTYPE_NAS_FS",APPTYPECONSTANTS.CV_APPTYPE_NAS_FS)
        };
        


        public static AppTypeMapping[] SPARCHIVEDDOCSAPPTYPES = 
        {
            new AppTypeMapping("CV_APPTYPE_SPP_DATA_MIGRATOR",APPTYPECONSTANTS.CV_APPTYPE_SPP_DATA_MIGRATOR)
        };

        public static AppTypeMapping[] SPBACKEDUPDOCSAPPTYPES = 
        {
            new AppTypeMapping("CV_APPTYPE_MS_SHAREPOINTV2_DOC",APPTYPECONSTANTS.CV_APPTYPE_MS_SHAREPOINTV2_DOC),
            new AppTypeMapping("UNUSED_CV_APPTYPE_46",APPTYPECONSTANTS.UNUSED_CV_APPTYPE_46)
        };

        /// <summary>
        /// The four single-entry arrays from here down (93, 105, 107, 128) are in neither
        /// EMAILAPPTYPEMAPPING nor FILEAPPTYPEMAPPING, so code that consults only those two broad
        /// arrays will not see them.
        /// </summary>
        public static AppTypeMapping[] ONLINECIDATA =
        {
            new AppTypeMapping("CV_ONLINE_DATA",APPTYPECONSTANTS.CV_ONLINE_DATA)
        };

        public static AppTypeMapping[] ONLINE_EXCHANGE_CI =
        {
            new AppTypeMapping("CV_APPTYPE_OCI_EXCH_MB_IDA", APPTYPECONSTANTS.CV_APPTYPE_OCI_EXCH_MB_IDA)
        };

        public static AppTypeMapping[] WBA =
        {
            new AppTypeMapping("CV_APPTYPE_WBA_IDA",APPTYPECONSTANTS.CV_APPTYPE_WBA_IDA)
        };

        public static AppTypeMapping[] DOCUMENTUM =
        {
             new AppTypeMapping("CV_APPTYPE_DOCUMENTUM_IDA",APPTYPECONSTANTS.CV_APPTYPE_DOCUMENTUM_IDA)
        };
    }
}
