/*
 * Static helpers for a web layer. Lookup tables of application type values are built lazily from
 * AppTypes arrays, and predicates and list getters use them to sort an app type into file,
 * archive, mail, SharePoint, Lotus Notes and similar groups. Well-known SIDs are cached the same
 * way from SecurityConstants. The other methods are stateless: they convert sizes, Unix times and
 * GUIDs into display or query text, quote search terms for FQL with wildcards, escape file names
 * and XML text, and parse '/'-separated tag strings. The only shared state is the static
 * dictionaries, which each query method fills on its first call. The EmailAppTypesMap property
 * does not fill them, so it depends on an earlier call to another member.
 */
namespace DM2WebLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Text;
    using Microsoft.Win32;
    using DM2WebLib;
    using DM2WebLib.Utils;
    
    
    /// <summary>
    /// Every member is static and the class holds no instance state, so all callers share the same
    /// cached dictionaries.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Position of the tag id among the '/'-separated parts that getTagID reads; in "u1/t1" the
        /// tag id is "t1".
        /// </summary>
        private const int TAG_ID = 1;

        /// <summary>
        /// Position of the user id in the same '/'-separated string; in "u1/t1" the user id is
        /// "u1".
        /// </summary>
        private const int USER_ID = 0;

        /// <summary>
        /// Each Dictionary&lt;int, string&gt; below maps an app type value to its string from one
        /// AppTypes array. Each one stays null until InitializeAppTypeMaps builds it, and the
        /// predicates and list getters only test or copy its keys.
        /// </summary>
        private static Dictionary<int, string> fileAppTypesMap;

        private static Dictionary<int, string> archivedFiles;

        private static Dictionary<int, string> backedupFiles;

        private static Dictionary<int, string> sharepointArchivedDocs;

        private static Dictionary<int, string> sharepointBackedupDocs;

        private static Dictionary<int, string> lotusNotesArchivedMails;

        private static Dictionary<int, string> emailAppTypesMap;

        private static Dictionary<int, string> emailComplianceArchiverAppTypesMap;

        private static Dictionary<int, string> exchangeArchivedMails;

        private static Dictionary<int, string> exchangeBackedupMails;

        private static Dictionary<int, string> onlineCIAppTypes;

        /// <summary>
        /// Maps a SID string to its object name from SecurityConstants.WELLKNOWNSIDLIST1. The
        /// default string comparer is ordinal, so lookups are case-sensitive.
        /// </summary>
        private static Dictionary<string, string> wellKnownSidsList1;

        private static Dictionary<int, string> onlineExchangeCIAppTypes;

        private static Dictionary<int, string> nasAppTypeMap;

        private static Dictionary<int, string> wbaAppTypeMap;

        private static Dictionary<int, string> DocumentumAppTypeMap;

        /// <summary>
        /// Builds each app type dictionary that is still null, one independent block per map. Every
        /// predicate and list getter calls it first, so callers never need to call it themselves.
        /// Once every map exists, a call only runs the null checks.
        /// </summary>
        public static void InitializeAppTypeMaps()
        {
            AppTypeMapping[] appMaps;
            int i = 0;
			AppTypeMapping map;
            // The null check lets this method run on every query but fill each map only once. A
            // map that already exists is never refreshed from its AppTypes array.
            if (fileAppTypesMap == null)
            {
                fileAppTypesMap = new Dictionary<int, string>();
                appMaps = AppTypes.FILEAPPTYPEMAPPING;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    // Dictionary.Add throws ArgumentException on a repeated appTypeValue, so each
                    // AppTypes source array must hold distinct values; the same holds for every
                    // block below.
                    fileAppTypesMap.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (nasAppTypeMap == null)
            {
                nasAppTypeMap = new Dictionary<int, string>();
                appMaps = AppTypes.NASFILEAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    nasAppTypeMap.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (archivedFiles == null)
            {
                archivedFiles = new Dictionary<int, string>();
                appMaps = AppTypes.ARCHIVEDFILESAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    archivedFiles.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (backedupFiles == null)
            {
                backedupFiles = new Dictionary<int, string>();
                appMaps = AppTypes.BACKEDUPFILESAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    backedupFiles.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (sharepointArchivedDocs == null)
            {
                sharepointArchivedDocs = new Dictionary<int, string>();
                appMaps = AppTypes.SPARCHIVEDDOCSAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    sharepointArchivedDocs.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (sharepointBackedupDocs == null)
            {
                sharepointBackedupDocs = new Dictionary<int, string>();
                appMaps = AppTypes.SPBACKEDUPDOCSAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    sharepointBackedupDocs.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (lotusNotesArchivedMails == null)
            {
                lotusNotesArchivedMails = new Dictionary<int, string>();
                appMaps = AppTypes.LNARCHIVEDMAILAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    lotusNotesArchivedMails.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (emailAppTypesMap == null)
            {
                emailAppTypesMap = new Dictionary<int, string>();
                appMaps = AppTypes.EMAILAPPTYPEMAPPING;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    emailAppTypesMap.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (emailComplianceArchiverAppTypesMap == null)
            {
                emailComplianceArchiverAppTypesMap = new Dictionary<int, string>();
                appMaps = AppTypes.EMAILCOMPLIANCEARCHIVERAPPTYPEMAPPING;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    emailComplianceArchiverAppTypesMap.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (exchangeArchivedMails == null)
            {
                exchangeArchivedMails = new Dictionary<int, string>();
                appMaps = AppTypes.EXCHANGEMAILARCHIVEDAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    exchangeArchivedMails.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (exchangeBackedupMails == null)
            {
                exchangeBackedupMails = new Dictionary<int, string>();
                appMaps = AppTypes.EXCHANGEBACKEDUPAPPTYPES;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    exchangeBackedupMails.Add(map.appTypeValue, map.appTypeString);
                }
            }
            
            if (onlineCIAppTypes == null)
            {
                onlineCIAppTypes = new Dictionary<int, string>();
                appMaps = AppTypes.ONLINECIDATA;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    onlineCIAppTypes.Add(map.appTypeValue, map.appTypeString);
                }
            }

            if (onlineExchangeCIAppTypes == null)
            {
                onlineExchangeCIAppTypes = new Dictionary<int, string>();
                appMaps = AppTypes.ONLINE_EXCHANGE_CI;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    onlineExchangeCIAppTypes.Add(map.appTypeValue, map.appTypeString);
                }
            }

            if (wbaAppTypeMap == null)
            {
                wbaAppTypeMap = new Dictionary<int, string>();
                appMaps = AppTypes.WBA;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    wbaAppTypeMap.Add(map.appTypeValue, map.appTypeString);
                }
            }

            if (DocumentumAppTypeMap == null)
            {
                DocumentumAppTypeMap = new Dictionary<int, string>();
                appMaps = AppTypes.DOCUMENTUM;
                for (i = 0; i < appMaps.Length; i++)
                {
                    map = appMaps[i];
                    DocumentumAppTypeMap.Add(map.appTypeValue, map.appTypeString);
                }
            }
        }

        /// <summary>
        /// Only the presence of the key matters; the looked-up description is discarded. Any value
        /// listed in EMAILCOMPLIANCEARCHIVERAPPTYPEMAPPING returns true.
        /// </summary>
        public static bool isComplianceArchiverApptype(int appId)
        {
            InitializeAppTypeMaps();
            string desc;
            if (emailComplianceArchiverAppTypesMap.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isFileSystemTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            // Online CI types also count as file system types here. A value found only in
            // onlineCIAppTypes still returns true, so use isOnlineFileSystemTypeIDA to tell the
            // two apart.
            if (fileAppTypesMap.TryGetValue(appId, out desc))
            {
                return true;
            }
            else if (onlineCIAppTypes.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        /** archived files **/
        public static bool isArchivedFileType(int appId)
        {
            // Consults only the archived-files map; backed-up file types return false here and are
            // exposed through BackedupFilesAppTypeList.
            InitializeAppTypeMaps();

            string desc;
            if (archivedFiles.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Added AppTypeIDs for LotusNotes ArchivedMails
        /// </summary>
        public static bool isArchivedMailType(int appId)
        {
            // Checks Exchange archived, compliance archiver and Lotus Notes archived maps in that
            // order, and any match returns true. The Exchange backed-up map is not consulted.
            InitializeAppTypeMaps();

            string desc;
            if (exchangeArchivedMails.TryGetValue(appId, out desc))
            {
                return true;
            }
            else if (emailComplianceArchiverAppTypesMap.TryGetValue(appId, out desc))
            {
                return true;
            }
            else if (lotusNotesArchivedMails.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isArchiveExMailType(int appId)
        {
            // Same test as isArchivedMailType but without the Lotus Notes map, so a value listed
            // only there returns false.
            InitializeAppTypeMaps();

            string desc;
            if (exchangeArchivedMails.TryGetValue(appId, out desc))
            {
                return true;
            }
            else if (emailComplianceArchiverAppTypesMap.TryGetValue(appId, out desc))
            {
                return true;
            }
            return false;
        }

        public static bool isOnlineFileSystemTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            if (onlineCIAppTypes.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isOnlineExchangeTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            if (onlineExchangeCIAppTypes.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isSharePointTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            // The || short-circuits, so the backed-up map is searched only when the archived map
            // misses; desc serves only as the out target.
            if (sharepointArchivedDocs.TryGetValue(appId, out desc) || sharepointBackedupDocs.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isLotusNotesTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            if (lotusNotesArchivedMails.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        public static bool isEmailTypeIDA(int appId)
        {
            InitializeAppTypeMaps();

            string desc;
            if (emailAppTypesMap.TryGetValue(appId, out desc))
            {
                return true;
            }

            return false;
        }

        //getters for all AppType lists
        public static int[] FileAppTypesList //file
        {
            // Each list getter copies the keys into a new array, so a caller can change the array
            // without touching the cached map. The element order follows the dictionary's key
            // enumeration.
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[fileAppTypesMap.Keys.Count];
                fileAppTypesMap.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] FileAndOnlineCIAppTypesList //file
        {
            get
            {
                InitializeAppTypeMaps();
                // The array holds both key sets back to back. With 3 file keys and 2 online CI
                // keys, the file keys fill indexes 0-2 and the online keys 3-4. A value present in
                // both maps appears twice.
                int[] appTypes = new int[fileAppTypesMap.Keys.Count + onlineCIAppTypes.Keys.Count];
                fileAppTypesMap.Keys.CopyTo(appTypes, 0);
                onlineCIAppTypes.Keys.CopyTo(appTypes, fileAppTypesMap.Keys.Count);

                return appTypes;
            }
        }

        public static int[] ArchivedFilesAppTypeList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[archivedFiles.Keys.Count];
                archivedFiles.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] BackedupFilesAppTypeList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[backedupFiles.Keys.Count];
                backedupFiles.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] SPArchivedDocsAppTypeList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[sharepointArchivedDocs.Keys.Count];
                sharepointArchivedDocs.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] SPBackedupDocsAppTypeList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[sharepointBackedupDocs.Keys.Count];
                sharepointBackedupDocs.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] LNArchivedMailsAppTypeList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[lotusNotesArchivedMails.Keys.Count];
                lotusNotesArchivedMails.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] EmailAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[emailAppTypesMap.Keys.Count];
                emailAppTypesMap.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static Dictionary<int, string> EmailAppTypesMap
        {
            get
            {
                // Unlike the other getters this does not call InitializeAppTypeMaps, so it returns
                // null until another member has run it. It hands out the live dictionary, so
                // changes made through it affect isEmailTypeIDA and EmailAppTypesList.
                return emailAppTypesMap;
            }
        }

        public static int[] EmailComplianceArchiverAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[emailComplianceArchiverAppTypesMap.Keys.Count];
                emailComplianceArchiverAppTypesMap.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] ExArchivedMailsAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[exchangeArchivedMails.Keys.Count];
                exchangeArchivedMails.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] ExBackedupMailsAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[exchangeBackedupMails.Keys.Count];
                exchangeBackedupMails.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] OnlineAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[onlineCIAppTypes.Keys.Count];
                onlineCIAppTypes.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }

        public static int[] ExchOnlineAppTypesList
        {
            get
            {
                InitializeAppTypeMaps();
                int[] appTypes = new int[onlineExchangeCIAppTypes.Keys.Count];
                onlineExchangeCIAppTypes.Keys.CopyTo(appTypes, 0);

                return appTypes;
            }
        }
        //end of getters for all AppType lists

        //general utilities

        public static string getSizeString(double size)
        {
            // Thresholds are powers of 1024, from 1024^5 for PB down to 1024 for KB, and they are
            // tested largest first. The first match divides and formats with "N2", giving two
            // decimals and the current culture's group separator. 1536 gives "1.50 KB", and
            // 1048575 gives "1,024.00 KB" because N2 rounds 1023.999.
            string sSize = "";
            double x = size;

            if (x >= 1125899906842624.0)
            {
                x = x / 1125899906842624.0;
                sSize = x.ToString("N2") + " PB";
            }
            else if (x >= 1099511627776.0)
            {
                x = x / 1099511627776.0;
                sSize = x.ToString("N2") + " TB";
            }
            else if (x >= 1073741824.0)
            {
                x = x / 1073741824.0;
                sSize = x.ToString("N2") + " GB";
            }
            else if (x >= 1048576.0)
            {
                x = x / 1048576.0;
                sSize = x.ToString("N2") + " MB";
            }
            else if (x >= 1024.0)
            {
                x = x / 1024.0;
                sSize = x.ToString("N2") + " KB";
            }
            else
            {
                // Below 1024 the fraction is truncated. Any value from 0 up to under 1 yields "0"
                // with no unit, and 512.7 yields "512 Bytes".
                int y = (int)x;
                if (y == 0) sSize = "0"; else sSize = ((int)x) + " Bytes";
            }

            return sSize;
        }

        public static int DateTimeToUnixTime(DateTime argTime)
        {
            DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ToUniversalTime treats Local and Unspecified times as local and leaves Utc
            // unchanged. The cast drops fractional seconds, so 1970-01-01 00:01:30.9 UTC gives 90.
            return (int)(argTime.ToUniversalTime() - unixStartTime).TotalSeconds;
        }

        /// <summary>
        /// Unix timestamp integer to DateTime
        /// </summary>
        /// <param name="unixTime"></param>
        /// <returns></returns>
        public static DateTime UnixTimeToDateTime(ulong unixTime)
        {
            //we assume the unixTime is in seconds
            DateTime unixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One second is 10,000,000 ticks. For example, 86400 becomes 864,000,000,000 ticks and
            // yields 1970-01-02 00:00 with Kind Utc.
            long tickAdjustment = (long)unixTime * 10000000L;
            TimeSpan timeAdustment = new TimeSpan(tickAdjustment);
            return new DateTime(unixStartTime.Add(timeAdustment).Ticks, DateTimeKind.Utc);
        }

        public static string ConvertToValidXML(string inString)
        {
            // Delegates entirely to CharacterDictionary and returns its EncodedString for the
            // input.
            CharacterDictionary dict = new CharacterDictionary(inString);
            return dict.EncodedString;
        }

        public static string GetModuleWorkingDirectory()
        {
            // Reads the "Base" value under a subkey of HKEY_LOCAL_MACHINE. A missing key throws
            // ApplicationException, while a missing or non-string value returns null through the
            // as-cast.
            RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"Software\PelveVel Systems\DM2");
            if (reg == null)
            {
                throw new System.ApplicationException("Application not installed properly");
            }

            return reg.GetValue("Base") as string;
        }

        public static string EncodeSpecialCharacter(string inString)
        {
            return CharacterDictionary.EncodeSpecialUnicodeCharacters(inString);
        }

        public static string EncodeSpecialCharacter(char inChar)
        {
            return CharacterDictionary.GetXMLEncoding(inChar);
        }

        public static string EncodeSpecialCharacter(string inString, char replaceChar)
        {
            return CharacterDictionary.ReplaceSpecialUnicodeCharacters(inString, replaceChar);
        }

        //utilities for the new searching stuff
        public static string[] ExtractPhrasesAsStrings(string str)
        {

            // Splits the text into unquoted runs and quoted phrases in their original order.
            // Closed phrases keep both quotes, and no part is trimmed. For ab "cd ef" gh, the loop
            // cuts off "ab " and then "\"cd ef\"", and the leftover " gh" is added after the loop,
            // giving three elements.
            bool foundQuotes = false;
            int quotePos = -1;
            int quoteFromPos = -1;

            System.Collections.ArrayList temp = new System.Collections.ArrayList();

            // foundQuotes means str currently begins with an opening quote. The search starts at
            // quoteFromPos + 1: that is 1 in this state, skipping the opening quote, and 0 after a
            // phrase has been cut off.
            while ((quotePos = str.IndexOf('\"', (quoteFromPos + 1))) != -1)
            {
                if (foundQuotes)
                {
                    #region found quotes
                    // The phrase taken includes both quotes. When the closing quote is the last
                    // character, str becomes null and the loop ends, so no tail is added
                    // afterwards.
                    temp.Add(str.Substring(0, (quotePos + 1)));

                    if (quotePos != (str.Length - 1))
                    {
                        str = str.Substring(quotePos + 1);
                        quotePos = quoteFromPos = -1;
                    }
                    else
                    {
                        str = null;
                        break;
                    }

                    foundQuotes = false;
                    #endregion
                }
                else
                {
                    #region not found quotes
                    // Text before an opening quote becomes its own element, while a quote at
                    // position 0 adds nothing. str is then cut so that it begins at that quote.
                    if (quotePos != 0)
                    {
                        temp.Add(str.Substring(0, quotePos));
                        str = str.Substring(quotePos);
                    }

                    foundQuotes = true;
                    quoteFromPos = 0;
                    quotePos = -1;
                    #endregion
                }

            }// end of while

            // What is left is either an unquoted tail or an unclosed phrase. For an unclosed
            // phrase the opening quote is stripped, so ab "cd yields "ab " and "cd", and a lone
            // quote is dropped.
            if (str != null && str.Length != 0)
            {
                if (!foundQuotes)
                    temp.Add(str);
                else
                {
                    if (!str.Equals("\""))
                        temp.Add(str.Substring(1));
                }
            }

            string[] tempArr = null;

            // temp is empty only when the input is "" or a single quote character; both cases
            // return one empty string.
            if (temp.Count == 0)
            {
                tempArr = new string[1];
                if (str.Equals("\""))
                    tempArr[0] = "";
                else
                    tempArr[0] = str;
            }
            else
            {
                tempArr = new string[temp.Count];
                for (int j = 0; j < temp.Count; j++)
                {
                    tempArr[j] = (temp[j] as string);
                }
            }

            return tempArr;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. In the reverse order, the backslash
        /// added for each quote would be doubled as well. Input a"b\c becomes a\"b\\c before
        /// trimming, and null or empty input returns "".
        /// </summary>
        public static string ParseStringForFQLWhiteSpaces(string inString)
        {
            string outString = "";

            if (inString == null || inString.Length == 0)
                return outString;

            outString = inString.Replace("\\", "\\\\");
            outString = outString.Replace("\"", "\\\"");

            return outString.Trim();
        }

        /// <summary>
        /// Three paths produce the result: several parts become a comma-separated list of quoted
        /// terms, an already quoted term is re-quoted with its inside trimmed, and a plain term is
        /// wrapped as "*term*" once characters are stripped from both ends. The stripped characters
        /// are those for which CharacterDictionary.GetXMLEncoding returns non-null.
        /// </summary>
        public static string ParseStringForFQLWildCardContains(string arg)
        {
            if (arg == null)
                return "";

            string[] parts = ExtractPhrasesAsStrings(arg);

            // Each part is quoted unless it already is. For ab "cd ef" the parts give "ab " , "cd
            // ef", and the space inside the first part is kept.
            if (parts.Length > 1)
            {
                bool bFirst = true;
                System.Text.StringBuilder builder = new System.Text.StringBuilder("");

                foreach (string t in parts)
                {
                    if (bFirst)
                    {
                        if (t.StartsWith("\"") && t.EndsWith("\""))
                        {
                            builder.Append(t);
                        }
                        else
                        {
                            builder.Append("\"" + t + "\"");
                        }
                        bFirst = false;
                    }
                    else
                    {
                        if (t.StartsWith("\"") && t.EndsWith("\""))
                        {
                            builder.Append(" , " + t);
                        }
                        else
                        {
                            builder.Append(" , \"" + t + "\"");
                        }
                    }
                }

                return builder.ToString();
            }
            else if (arg.StartsWith("\"") && arg.EndsWith("\""))
            {
                if (arg.Length <= 2)
                    return "";
                else
                    return "\"" + arg.Substring(1, arg.Length - 2).Trim() + "\"";
            }

            // Now we check whether the term begins with an escape character.
            // If that is the case, we omit it from the search term.

            int StartIndex = 0;
            int LastIndex = arg.Length - 1;

            while (StartIndex <= LastIndex)
            {
                if (CharacterDictionary.GetXMLEncoding(arg.ToCharArray()[StartIndex]) == null)
                {
                    break;
                }

                StartIndex++;
            }
            while (StartIndex <= LastIndex)
            {
                if (CharacterDictionary.GetXMLEncoding(arg.ToCharArray()[LastIndex]) == null)
                {
                    break;
                }

                LastIndex--;
            }

            // When one character or none remains between the indexes, the whole trimmed argument
            // is quoted with no wildcards. Both "a" and the empty string take this path, the
            // latter returning a pair of quotes. For "report" the indexes span all six characters
            // and the result is "*report*".
            if (StartIndex >= LastIndex)
            {
                return "\"" + arg.Trim() + "\"";
            }
            else
            {
                return "\"*" + arg.Substring(StartIndex, LastIndex - StartIndex + 1).Trim() + "*\"";
            }
        }

        /// <summary>
        /// Drops trailing characters for which GetXMLEncoding returns non-null, then appends a
        /// wildcard, so "abc" becomes "abc*". When every character is dropped, or the input is
        /// empty, the trimmed argument is quoted with no wildcard.
        /// </summary>
        public static string ParseStringForFQLWildCardStartWith(string arg)
        {
            if (arg == null)
            {
                return "";
            }

            int LastIndex = arg.Length - 1;
            while (0 <= LastIndex)
            {
                if (CharacterDictionary.GetXMLEncoding(arg[LastIndex]) == null)
                {
                    break;
                }

                LastIndex--;
            }

            if (0 > LastIndex)
                return "\"" + arg.Trim() + "\"";
            else
                return "\"" + arg.Substring(0, LastIndex + 1).Trim() + "*\"";
        }

        /// <summary>
        /// Mirrors the StartWith variant on the leading side: leading characters with an XML
        /// encoding are dropped and "abc" becomes "*abc". An all-dropped or empty input is quoted
        /// without a wildcard.
        /// </summary>
        public static string ParseStringForFQLWildCardEndWith(string arg)
        {
            if (arg == null)
            {
                return "";
            }

            int StartIndex = 0;
            while (StartIndex <= (arg.Length - 1))
            {
                if (CharacterDictionary.GetXMLEncoding(arg[StartIndex]) == null)
                {
                    break;
                }

                StartIndex++;
            }

            if (arg.Length == StartIndex)
                return "\"" + arg.Trim() + "\"";
            else
                return "\"*" + arg.Substring(StartIndex, arg.Length - StartIndex).Trim() + "\"";
        }

        //end

        //utilities for wellknown SIDs

        public static void InitializeWellKnownSids()
        {
            // Rebuilds the map when it is null or empty, so an empty source array causes a rebuild
            // on every call. A repeated SID in the source makes Add throw.
            if (wellKnownSidsList1 != null && wellKnownSidsList1.Count > 0)
            {
                return;
            }

            wellKnownSidsList1 = new Dictionary<string, string>();
            SecurityConstants.SIDMap[] sidList;
            sidList = SecurityConstants.WELLKNOWNSIDLIST1;
            foreach (SecurityConstants.SIDMap map in sidList)
            {
                wellKnownSidsList1.Add(map._wellKnownObjectSID, map._wellKnownObjectName);
            }
        }

        public static string[] GetWellKnowSidList1()
        {
            InitializeWellKnownSids();

            // Returns a new array of the SID keys, so callers cannot alter the cache through it.
            string[] well_know_sids = new string[wellKnownSidsList1.Keys.Count];
            wellKnownSidsList1.Keys.CopyTo(well_know_sids, 0);
            return well_know_sids;
        }

        /// <summary>
        /// Checks whether the given sid is a well known sid.
        /// </summary>
        /// <param name="sid">Sid to compare against the well known sid list.</param>
        /// <param name="optionalParamList">Some stub we might need later.</param>
        /// <returns></returns>
        public static bool isAWellKnownSID1(string sid, params object[] optionalParamList)
        {
            // A null sid makes TryGetValue throw ArgumentNullException. The match is exact and
            // case-sensitive.
            InitializeWellKnownSids();

            string desc;
            if (wellKnownSidsList1.TryGetValue(sid, out desc))
            {
                return true;
            }

            return false;
        }
        //end

        //utility to filter special chars from file names - conf request for http543-3
        public static string FormatFileNameString(string FileName)
        {
            // Each of the nine characters becomes a space, so the length is unchanged: "a/b:c.txt"
            // becomes "a b c.txt". Null and empty input are returned as given.
            if (FileName == null) return FileName;
            if (FileName.Length <= 0) return FileName;

            //Remove the below special special chars from FileName during download file
            //\ / : * < > " ? |
            //now replace it with " "
            FileName = FileName.Replace("\\", " ");
            FileName = FileName.Replace("/", " ");
            FileName = FileName.Replace(":", " ");
            FileName = FileName.Replace("*", " ");
            FileName = FileName.Replace("<", " ");
            FileName = FileName.Replace(">", " ");
            FileName = FileName.Replace("\"", " ");
            FileName = FileName.Replace("?", " ");
            FileName = FileName.Replace("|", " ");

            return FileName;
        }

        //version3 of the utility handles more chars
        public static string EscapeFileNameForIIS(string FileName)
        {
            if (FileName == null) return FileName;
            if (FileName.Length <= 0) return FileName;

            // Replaces the same characters plus '+' with underscores, so "a+b?.txt" becomes
            // "a_b_.txt".
            FileName = FileName.Replace("\\", "_");
            FileName = FileName.Replace("/", "_");
            FileName = FileName.Replace(":", "_");
            FileName = FileName.Replace("*", "_");
            FileName = FileName.Replace("<", "_");
            FileName = FileName.Replace(">", "_");
            FileName = FileName.Replace("\"", "_");
            FileName = FileName.Replace("?", "_");
            FileName = FileName.Replace("|", "_");
            FileName = FileName.Replace("+", "_");

            return FileName;
        }
        //end

        public static string FormatXMLString(string xml)
        {
            if (xml == null) return xml;
            if (xml.Length <= 0) return xml;

            // The ampersand is replaced first, so the ampersands of references added by later
            // steps are not escaped again. "a<b & c" becomes "a&#60;b &#38; c".
            xml = xml.Replace("&", "&#38;");
            xml = xml.Replace("©", "&#169;");
            xml = xml.Replace("®", "&#174;");
            xml = xml.Replace("™", "&#153;");
            xml = xml.Replace("<", "&#60;");
            xml = xml.Replace(">", "&#62;");
            xml = xml.Replace("\"", "&quot;");
            xml = xml.Replace("'", "&apos;");
            xml = xml.Replace("£", "&#163;");
            xml = xml.Replace("€", "&#128;");
            xml = xml.Replace("¥", "&#165;");
            return xml;
        }

        public static string FormatXMLAttributes(string xml)
        {
            if (xml == null) return xml;
            if (xml.Length <= 0) return xml;

            // Leaves &, <, > and double quotes untouched and replaces only the listed symbols and
            // the apostrophe, so "it's" becomes "it&apos;s".
            xml = xml.Replace("©", "&#169;");
            xml = xml.Replace("®", "&#174;");
            xml = xml.Replace("™", "&#153;");
            xml = xml.Replace("'", "&apos;");
            xml = xml.Replace("£", "&#163;");
            xml = xml.Replace("€", "&#128;");
            xml = xml.Replace("¥", "&#165;");
            return xml;
        }

        public static string EscapeWhiteSpaces(string str)
        {
            if (str == null) return str;
            if (str.Length <= 0) return str;

            // Control characters 0-8 and 14-31 become spaces. Characters 9-13 (tab, line feed,
            // vertical tab, form feed, carriage return) become numeric character references, so
            // tab becomes "&#9;".
            for (int i = 0; i < 32; i++)
            {
                // Each of the 32 codes costs one Replace pass over the whole string; "a\tb"
                // followed by the character 1 becomes "a&#9;b ".
                switch (i)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                        str = str.Replace(((char)i).ToString(), " ");
                        break;

                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        str = str.Replace(((char)i).ToString(), "&#" + i.ToString() + ";");
                        break;
                }
            }

            return str;
        }
        //end

        //html rendering utilities
        public static string getJobStatus(int status)
        {
            // Only codes 1 to 4 have labels; 0 and every other value give "Unknown".
            string jobStatus = "";

            switch (status)
            {
                case 1:
                    jobStatus = "Completed";
                    break;
                case 2:
                    jobStatus = "Failed";
                    break;
                case 3:
                    jobStatus = "Completed with errors";
                    break;
                case 4:
                    jobStatus = "Killed";
                    break;
                default:
                    jobStatus = "Unknown";
                    break;
            }

            return jobStatus;
        }

        public static string getBackupType(int appTypeId, int level)
        {
            string backupType = "";

            // The level chooses the label. For levels 1, 2 and 4, the listed appTypeId values
            // switch to an alternate label. Level 2 with appTypeId 4 gives "Transaction Log" but
            // with 33 gives "Incremental", and unlisted levels such as 3 or 8 give "Unknown".
            switch (level)
            {
                case 1:
                    if (appTypeId == 45 ||
                        appTypeId == 57 ||
                        appTypeId == 56 ||
                        appTypeId == 58 ||
                        appTypeId == 73)
                        backupType = "New Index";
                    else
                        backupType = "Full";
                    break;
                case 2:
                    if (appTypeId == 4 ||
                        appTypeId == 16 ||
                        appTypeId == 70 ||
                        appTypeId == 5 ||
                        appTypeId == 81)
                        backupType = "Transaction Log";
                    else
                        backupType = "Incremental";
                    break;
                case 512:
                    backupType = "ASR";
                    break;
                case 4:
                    if (appTypeId == 37 ||
                        appTypeId == 62)
                        backupType = "Delta";
                    else
                        backupType = "Differential";
                    break;
                case 64:
                // Levels 64 and 128 both map to the same label.
                case 128:
                    backupType = "Synthetic Full";
                    break;
                case 256:
                    backupType = "Trans. Log No Trunc.";
                    break;
                case 1024:
                    backupType = "Offline Full";
                    break;
                case 32768:
                    backupType = "Online Full";
                    break;
                case 2048:
                    backupType = "Snapshot";
                    break;
                case 4096:
                    backupType = "Create Replica";
                    break;
                case 8192:
                    backupType = "Update Replica";
                    break;
                default:
                    backupType = "Unknown";
                    break;
            }

            return backupType;
        }
        //end


        public static string reformatSID(String origSID)
        {
            // Every hyphen becomes 'X', so "S-1-5-18" becomes "SX1X5X18". A null argument throws
            // NullReferenceException.
            return origSID.Replace('-', 'X');
        }

        public static string identifyParentheses(String instring)
        {
            char[] parenthesis = { '(', ')' };
            System.Text.StringBuilder sb = new StringBuilder("");
            int index = 0;
            int fromIndex = 0;

            // Puts a space after the text before each parenthesis and after the parenthesis
            // itself. "a(b)c" becomes "a ( b ) c", and "(x)" becomes " ( x ) ". The final piece
            // after the last parenthesis is appended unchanged.
            while (true)
            {
                index = instring.IndexOfAny(parenthesis, fromIndex);
                if (index == -1)
                {
                    sb.Append(instring.Substring(fromIndex));
                    break;
                }

                sb.Append(instring.Substring(fromIndex, index - fromIndex) + " ");
                sb.Append(instring.Substring(index, 1) + " ");
                fromIndex = index + 1;
            }

            return sb.ToString();
        }

        public static string GetAppTypeDescription(int appid)
        {
            // The first matching group wins, so the order matters. isFileSystemTypeIDA also
            // matches online CI types, which are caught earlier as "OnlineFileSystem". A
            // compliance archiver value also listed elsewhere is reported as "ComplianceArchiver".
            if (isComplianceArchiverApptype(appid))
            {
                return "ComplianceArchiver";
            }
            else if (isOnlineFileSystemTypeIDA(appid))
            {
                return "OnlineFileSystem";
            }
            else if (isSharePointTypeIDA(appid))
            {
                return "SharePoint";
            }
            else if (isLotusNotesTypeIDA(appid))
            {
                return "LotusNotes";
            }
            else if (isFileSystemTypeIDA(appid))
            {
                return "FileSystem";
            }
            else if (isEmailTypeIDA(appid))
            {
                return "Email";
            }
            else return "Not Supported";
        }

        public static ArrayList parseTags(string value)
        {
            ArrayList tags = null;
            if (!(string.IsNullOrEmpty(value)))
            {
                // "u1/t1;u2/t2" yields two tags, the first with UserID "u1" and TagID "t1". Null
                // or empty input returns null, not an empty list. Empty entries are removed, and
                // parts after the second in each entry are ignored.
                string[] tagsvalue = value.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (tagsvalue != null && tagsvalue.Length > 0)
                {
                    tags = new ArrayList();
                    for (int i = 0; i < tagsvalue.Length; i++)
                    {
                        string[] tagvalue = tagsvalue[i].Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        Result_XML_Classes.Tag tag = new Result_XML_Classes.Tag();
                        // Each entry needs at least two non-empty '/' parts; "u1" or "/t1" alone
                        // leaves one element and indexing [1] throws IndexOutOfRangeException.
                        tag.TagID = tagvalue[1];
                        tag.UserID = tagvalue[0];
                        tags.Add(tag);
                    }
                }
            }
            return tags;
        }

        public static string getTagID(string value)
        {
            string tagid = string.Empty;
            if (!string.IsNullOrEmpty(value))
            {
                string[] tagvalue = value.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // As in parseTags, empty parts are removed, so a value such as "/t1" leaves only
                // one element and index TAG_ID throws.
                tagid = tagvalue[TAG_ID];
            }
            return tagid;
        }
		
		public static string getUserID(string value)
        {
            string userid = string.Empty;
            if (!string.IsNullOrEmpty(value))
            {
                string[] userIdValue = value.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                userid = userIdValue[USER_ID];
			}
			return userid;



        }

        public static string parseDynamicTeaser(string value)
        {
            return value;
        }

        public static CommonMsg.OperationType GetOperationTypeEnum(Object opType)
        {
            CommonMsg.OperationType operationType = CommonMsg.OperationType.Default;
            if (opType != null)
            {
                // The unboxing cast requires a boxed int or an int-based enum. A boxed long or a
                // string throws InvalidCastException, and values outside 0 to 7 fall back to
                // Default.
                switch ((int) opType)
                {
                    case 0: operationType = CommonMsg.OperationType.Default;
                        break;
                    case 1: operationType = CommonMsg.OperationType.DataRestore;
                        break;
                    case 2: operationType = CommonMsg.OperationType.DataView;
                        break;
                    case 3: operationType = CommonMsg.OperationType.DataDownload;
                        break;
                    case 4: operationType = CommonMsg.OperationType.SearchAllVersions;
                        break;
                    case 5: operationType = CommonMsg.OperationType.SeachSelfRestoreView;
                        break;
                    case 6: operationType = CommonMsg.OperationType.mixed;
                        break;
                    case 7: operationType = CommonMsg.OperationType.MessageRecall;
                        break;
                    default: operationType = CommonMsg.OperationType.Default;
                        break;

                }
            }
            return operationType;
        }

        public static bool isNASApptype(int apptype)
        {
            InitializeAppTypeMaps();
            string desc;
            // Uses the same lazy-map lookup as the other predicates, against the NAS map.
            if (nasAppTypeMap.TryGetValue(apptype, out desc))
            {
                return true;
            }
            return false;

        }

        public static bool isWebContext()
        {
            bool webcontext = false;
            string procName = Process.GetCurrentProcess().ProcessName;

            // w3wp is compared case-insensitively, but the two-argument Compare for aspnet_wp is
            // case-sensitive.
            webcontext = (string.Compare(procName, "w3wp", true) == 0) || (string.Compare(procName, "aspnet_wp") == 0);
            return webcontext;
        }

        public static bool isCvLegalHoldProcess()
        {
            bool bres = false;
            string procName = Process.GetCurrentProcess().ProcessName;

            // A case-insensitive match on the current process name only; the path and arguments
            // are not examined.
            bres = (string.Compare(procName, "CvLegalHold", true) == 0);
            return bres;
        }

        public static bool isValidGUID(string guidStr)
        {
            // The Guid constructor accepts several layouts, such as hyphenated, plain 32 digits or
            // braced. Null and malformed strings throw, and the catch turns any exception into
            // false.
            try
            {
                //Convert the passed string to a GUID.
                Guid g = new Guid(guidStr);
                return true;
            }
            catch
            {
                return false;
            }

        }

        public static bool isWBAAppType(int apptype)
        {
            InitializeAppTypeMaps();
            string desc;
            if (wbaAppTypeMap.TryGetValue(apptype, out desc))
            {
                return true;
            }
            return false;

        }

        public static bool isDocumentumTypeIDA(int apptype)
        {
            InitializeAppTypeMaps();
            string desc;
            if (DocumentumAppTypeMap.TryGetValue(apptype, out desc))
            {
                return true;
            }
            return false;

        }

        //****************   Added Common Utilities. *************************
        public static int getUnixTimeFromDateTime(DateTime date)
        {
            string funcName = "Utilities:getUnixTimeFromDateTime";
            int retVal = 0;
            // DateTime.MinValue counts as "no date" and gives 0. The epoch has Kind Unspecified
            // and the date is not converted, so the wall-clock difference is used as given, unlike
            // DateTimeToUnixTime. 1970-01-02 00:00 gives 86400, and the cast truncates fractional
            // seconds.
            if (date != DateTime.MinValue)
            {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                retVal = (int)((date - epoch).TotalSeconds);
            }
            else
            {
                retVal = 0;
            }
            LogUtil.getLogger().DebugLvl(funcName, 10, "DateTime conversion [{0}] for input : [{1}] ", retVal, date);
            return retVal;

        }

        public static bool isUnixTimeOlderByGivenDays(int unixSeconds, int days)
        {
            // A zero timestamp always counts as older. Otherwise the cutoff is the current time
            // minus days * 24 hours, so with days = 7 any time earlier than 168 hours ago returns
            // true.
            DateTime givenDate = DateTime.Now.Subtract(new TimeSpan(days * 24, 0, 0));
            return (unixSeconds == 0) || (getDateTimeFromUnixSeconds(unixSeconds) < givenDate);
        }

        public static bool isDateTimeOlderByGivenDays(DateTime dtTime, int days)
        {
            DateTime givenDate = DateTime.Now.Subtract(new TimeSpan(days * 24, 0, 0));
            // Uses the same cutoff with no special case, so DateTime.MinValue is always older.
            return dtTime < givenDate;
        }

        public static bool isDataRowEntryExist(System.Data.DataTable dt, string colName, object value)
        {
            if (dt == null || dt.Rows.Count == 0)
                return false;

            // Builds a DataTable filter with single quotes doubled, so "O'Brien" in column Name
            // becomes Name = 'O''Brien'. A null value converts to an empty string and tests Name =
            // ''.
            DataRow[] drArr = dt.Select(string.Format("{0} = '{1}'", colName, Convert.ToString(value).Replace("'", "''")));

            return (drArr != null && drArr.Length > 0);
        }

        public static DateTime getDateTimeFromUnixSeconds(long  unixSeconds)
        {
            // Negative seconds give times before 1970, and the result has Kind Utc.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixSeconds);
        }

        public static string GetExchangeFormatGuid(string guid)
        {
            string methodName = "Utilities:GetExchangeFormatGuid";
            string retVal = string.Empty;
            LogUtil.getLogger().DebugLvl(methodName, 5, "Input Guid : [{0}]", ( guid ?? "Null/Empty"));
            if (!string.IsNullOrEmpty(guid))
            {
                try
                {
                    // Parsing only validates the input; the original text, with its case and any
                    // braces kept, is reformatted. "12345678-aaaa-bbbb-cccc-1234567890ab" becomes
                    // "{12345678XaaaaXbbbbXccccX1234567890ab}". Invalid input is logged and yields
                    // an empty string.
                    Guid gid = new Guid(guid);
                    retVal = "{" + guid.Replace("-", "X") + "}";
                    LogUtil.getLogger().DebugLvl(methodName, 5, "After conversion to exch format : [{0}]", retVal);
                }
                catch (Exception e)
                {
                    LogUtil.getLogger().DebugLvl(methodName, 1, "Exception : [{0}]", e.ToString());
                }
            }
            return retVal;
        }

        public static string GetOctetFormatGuid(string guid)
        {
            string methodName = "Utilities:GetOctetFormatGuid";
            string retVal = string.Empty;
            LogUtil.getLogger().DebugLvl(methodName, 5, "Input Guid : [{0}]", (guid ?? "Null/Empty"));
            if (!string.IsNullOrEmpty(guid))
            {
                try
                {
                    Guid gid = new Guid(guid);

                    // ToByteArray stores the first three groups byte-reversed, so
                    // 00112233-4455-6677-8899-aabbccddeeff becomes
                    // "33221100554477668899aabbccddeeff" once the hyphens are removed and the text
                    // is lowercased. Invalid input is logged and yields an empty string.
                    retVal = BitConverter.ToString(gid.ToByteArray()) ?? string.Empty;
                    retVal = !string.IsNullOrEmpty(retVal) ? retVal.Replace("-", "").ToLower() : string.Empty;
                    LogUtil.getLogger().DebugLvl(methodName, 5, "After conversion to octet format: [{0}]", retVal);
                }
                catch (Exception e)
                {
                    LogUtil.getLogger().DebugLvl(methodName, 2, "Exception : [{0}]", e.ToString());
                }
            }
            return retVal;
        }

        //****************   End Common Utilities.   *************************
    }
}
