/*
 * Shared values for the wrapper: text separators, a default page size, search-operation flags,
 * legal hold and retention codes, a culture name and the app type used for restores. The class has
 * no access modifier, so it is internal to this assembly.
 */
using System.ServiceModel;
using System.Xml.Serialization;

using DM2WebLib;
using DM2WebLib.Utils;
using DM2WebDB;
using DM2ContentIndexingDataContract;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CVSearchAndDBWrapper
{
    class Constants
    {
        public const string MODULENAME = "CVSearchAndDBWrapper";
        public static string COMMA_SEPARATOR = ",";
        public static string SEMICOLON_SEPARATOR = ";";
        public static string HTML_QUOTE = "&quot;";
        public static string COLON_SEPARATOR = ":";
        public static string COLUMN_SEPERATOR = "^";
        /// <summary>
        /// SearchParams starts PageSize with this value.
        /// </summary>
        public const int DEFAULT_PAGE_SIZE = 1000;
        /// <summary>
        /// The four operation values are distinct powers of two, so they can be combined in one int
        /// and tested bit by bit.
        /// </summary>
        public const int CV_SEARCHDBOP_SEARCH = 1;
        public const int CV_SEARCHDBOP_MAKERESULTSET_WITH_RESULTS = 2;
        public const int CV_SEARCHDBOP_RESTORE_RESULTS = 4;
        public const int CV_SEARCHDBOP_WRITE_RESULT_XML = 8;
        public static int EXISTING_LH = 1;
        public static int NEW_LH = 2;
        public static string INFINITE_RETENTION = "-1";
        public static string NO_RETENTION = "0";
        public const string CULTURE_INFO = "en-US";
        //To identify FSiD search
        public const int FSiDA_AppType = 42;

        //Name of the client suffixed with Comm will be considered as the web server and thus search results will be made accessible.
        public const string  WEB_SERVER_CLIENT_NAME = "CommClientName";

    }
}
