using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Text;
using System.IO;
using ManagedLogging;
using System.Reflection;

namespace CVSPUtilsNamespace
{
    public enum CVspBackupLevel
    {
        /// <summary>
        /// Indicates the Backup is invalid
        /// </summary>
        INVALID = 0x00,
        /// <summary>
        /// Indicates the Backup is Full type
        /// </summary>
        FULL = 0x01,
        /// <summary>
        /// Indicates the Backup is incremental type
        /// </summary>
        INC = 0x02,
        /// <summary>
        /// Indicates the backup is differential type
        /// </summary>
        DIFF = 0x04
    };

    public class CVSPUtils
    {
        /// <summary>
        /// One shared instance holds the last error for the whole process; every caller reads and
        /// overwrites the same object.
        /// </summary>
        public static CMessageInfo m_message = new CMessageInfo();
        #region Constant Declarations
        private const string S_FULL_PREFIX   = "Full_Start";
        private const string S_INC_PREFIX    = "Inc_Start";
        private const string S_DIFF_PREFIX   = "Diff_Start";
        private const string S_FULL_POSTFIX  = "Full_End";
        private const string S_INC_POSTFIX   = "Inc_End";
        private const string S_DIFF_POSTFIX  = "Diff_End";

        /// <summary>
        /// The threshold is kept below the usual 260 character Windows path limit, leaving room for
        /// file names appended below a shortened folder.
        /// </summary>
        private const int nPathThreshold     = 220;
        /// <summary>
        /// Leaves 70 characters below the path threshold for the directory part.
        /// </summary>
        private const int nDirThreshold      = nPathThreshold - 70;

        private const int nMessageId = 0x1B0000D0;
        #endregion

        #region Private Member Variables
        private static Dictionary<string, string> m_trimmedPaths = new Dictionary<string, string>();
        #endregion

        #region Public Static Functions
        /// <summary>
        /// This function compares two urls case-insensitively, ignoring trailing
        /// slashes, backslashes and spaces.
        /// </summary>
        /// <param name="url1">The first url</param>
        /// <param name="url2">The second url</param>
        /// <returns></returns>
        public static bool CompareUrl(string url1, string url2)
        {
            url1 = url1.TrimEnd(new char[] { '/', '\\', ' ' });
            url2 = url2.TrimEnd(new char[] { '/', '\\', ' ' });


            // The comparison ignores case, and the trim is only at the end, so leading spaces or
            // differences in the middle still count.
            if( 0==string.Compare(url1, url2, true))
                return true;
            else
                return false;

        }
        public static CMessageInfo GetLastUtilsError()
        {
            return m_message;

        }
        /// <summary>
        /// Create a directory at the path specified
        /// </summary>
        /// <param name="path">The path of the directory to be created</param>
        /// <param name="DeletePreviousStagedFiles">Delete the Previously staged files</param>
        /// <returns>A boolean value indication failure or success</returns>
        public static bool CreatePath(string path, bool DeletePreviousStagedFiles)
        {
            try
            {
                if (DeletePreviousStagedFiles)
                {
                    // Staged files other than .cvf are removed first, so the directory that
                    // remains holds no output from an earlier stage.
                    CleanStagedFolder(path, ".cvf");
                }

                    Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                CVSPLogger.Error("CreatePath", "Exception - [{0}]", e.ToString());
                // The failure is recorded in the shared message object as well as returned, so
                // GetLastUtilsError can report it afterwards.
                m_message.MessageID = nMessageId;
                // Arguments are added to those already held by the shared message, so they build
                // up when several errors occur without the arguments being reset.
                m_message.AddArguments(e.Message);

                return false;
            }
            return true;
        }
 
      
        /// <summary>
        /// APPEND To Path without considering \
        /// </summary>
        /// <param name="parentPath"></param>
        /// <param name="childPath"></param>
        public static String AppendPath(String parentPath, String childPath)
        {
            return Path.Combine(parentPath, childPath);
        }

        /// <summary>
        /// This function divides a path into a folder  and file name. 
        /// </summary>
        /// <param name="sPath">The original path</param>
        /// <param name="sFolderName">The folder name</param>
        /// <param name="sFileName">The file name</param>
        /// <returns>A boolean value indicating success of failure</returns>
        public static bool SplitFolderAndFileName(string sPath, out string sFolderName, out string sFileName)
        {
 
            int nLastIndex;

            sFolderName = "";
            sFileName   = "";

            // First find the last index of the BackWardSlash 
            // This will do the parsing work for us
            nLastIndex = sPath.LastIndexOf("\\");

            // A path with no backslash is all file name and an empty folder.
            if (-1 == nLastIndex)
            {
                sFileName = sPath;
                return true;
            }
            // All the strings till the last index will give us the Parent 
            // folder and all the string from this last index gives us the 
            // file name.
            sFolderName = sPath.Substring(0, nLastIndex);            
            sFileName = sPath.Substring(nLastIndex+1);

            return true;            
        }
        
        /// <summary>
        /// This function gets the relative path of the complete path with respect to the parent path
        /// </summary>
        /// <param name="sParentPath">The parent path</param>
        /// <param name="sCompletePath">The complete path</param>
        /// <returns>The relative path</returns>
        public static string GetRelativeFilePath(string sParentPath, string sCompletePath)
        {
            string sRelativePath = "";
            int nIndex;
            // Identical paths return the parent path itself, not an empty relative path.
            if (0 == sParentPath.CompareTo(sCompletePath))
                return sParentPath;
            // The parent may match anywhere, not only at the start, yet the cut is always taken at
            // the parent's length plus one for the separator. A complete path exactly one
            // character longer gives "".
            nIndex = sCompletePath.IndexOf(sParentPath);
            if (-1 == nIndex)
                return sRelativePath;
            sRelativePath = sCompletePath.Substring(sParentPath.Length + 1);
            return sRelativePath;
        }

        /// <summary>
        /// This function reads from the Registry Key
        /// </summary>
        /// <param name="key">The key to be read upon</param>
        /// <returns>Returns the read key</returns>
        private static RegistryKey OpenSimpanaRegistryKey(string key)
        {
            string strSubKeyPath = "SOFTWARE\\PelveVel Systems\\Galaxy\\";

            // The subkey sits under the current focus from the logger, so the same agent name
            // reads different keys on different focuses.
            strSubKeyPath += CVSPLogger.GetFocus();

            if (key.Length > 0)
            {
                strSubKeyPath += "\\";
                strSubKeyPath += key;
            }
            RegistryKey subKey = null;
            try
            {
                subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKeyPath);
            }
            catch
            {
                subKey = null;
            }

            return subKey;
        }

        /// <summary>
        /// This function returns an entry in the Sharepoint Agent registry, in case
        /// of failure of reading the expected entry, it returns the default value
        /// that is passed in as a parameter.
        /// </summary>
        /// <param name="agent">The name of the agent int he registry, exactly as written in the reg.</param>
        /// <param name="entry">The entry string, exactly as written in the reg.</param>
        /// <param name="defaultValue">The default value in case the entry is missing.</param>
        /// <returns>The requested entry or the default value.</returns>
        public static String GetSPAgentRegistryValue(String agent, String entry, String defaultValue)
        {
            RegistryKey subKey = OpenSimpanaRegistryKey(agent);
            String value;

            if (subKey != null)
            {
                // The default is used only when the key exists but the entry does not; a missing
                // key falls through to the else branch with the same default.
                value = subKey.GetValue(entry, defaultValue).ToString();
                subKey.Close();
            }
            else
            {
                // Set the value to the default as that was sent.
                value = defaultValue;
            }

            return value;
        }

        public static Boolean GetBUseSqlSnapshot(String defaultValue)
        {
            String val = GetSPAgentRegistryValue("MSSharepointDocAgent", "bUseSqlSnapshot", defaultValue);
            // Int32.Parse throws on a stored value that is not numeric; any value above zero
            // counts as enabled.
            return (Int32.Parse(val) > 0) ? true : false;
        }

        /// <summary>
        /// This function reads from the Registry Key
        /// </summary>
        /// <param name="regPath">The key to be read upon</param>
        /// <returns>Returns the read key</returns>
        public static RegistryKey OpenRegistryKey(string regPath)
        {
            RegistryKey subKey = null;
            try
            {
                subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
            }
            catch
            {
                subKey = null;
            }

            return subKey;
        }

        /// <summary>
        /// This function reads the value of an entry in the Registry. 
        /// </summary>
        /// <param name="regPath">
        /// The path of the Registry for the given value.
        /// </param>
        /// <param name="entry">
        /// The entry whose value is to be read
        /// </param>
        /// <returns>
        /// The entry value or "" in case of failure.
        /// </returns>
        public static string GetRegistryValue(string regPath, string entry)
        {
            RegistryKey subKey;
            string value = "";

            subKey = OpenRegistryKey(regPath);

            if (null != subKey)
            {
                value = subKey.GetValue(entry, "").ToString();
                subKey.Close();
            }
            return value;
        }

        /// <summary>
        /// This function returns the Log Directory for the CVSharepointAgent
        /// </summary>
        /// <returns>Returns the Log Directory</returns>
        public static string GetLogDirectory()
        {
            return GetSPAgentRegistryValue("EventManager", "dEVLOGDIR", "");
        }
        /// <summary>
        /// This function formats the SharePoint path by applying the ../Subpath as single value to the subpath
        /// </summary>
        /// <returns>CVSPPath object</returns>
        public static CVSPPath SPFormatPath(string spObjectPath)
        {
            CVSPPath spPath = new CVSPPath(spObjectPath);
            CVSPPath formattedPath = null;
            // A site collection that is already an absolute url is used as it is; otherwise the
            // site collection and web are built under the web application url.
            if (spPath.GetSiteCollection().StartsWith("http:") || spPath.GetSiteCollection().StartsWith("https:"))
            {
                if (spPath.GetWeb().StartsWith("http:") || spPath.GetWeb().StartsWith("https:"))
                  formattedPath = spPath;
                else
                  formattedPath = new CVSPPath(spPath.GetWebApp(), spPath.GetSiteCollection(), CVSPPath.CombineSPUrl('/', spPath.GetSiteCollection(), spPath.GetWeb()), spPath.GetSubPath(), true);
            }
            else
            {
                formattedPath = new CVSPPath(spPath.GetWebApp(), CVSPPath.CombineSPUrl('/', spPath.GetWebApp(), spPath.GetSiteCollection()), CVSPPath.CombineSPUrl('/', spPath.GetWebApp(), spPath.GetSiteCollection(), spPath.GetWeb()), spPath.GetSubPath(), true);
            }

            return formattedPath;
        }
        /// <summary>
        /// Function to generate Stage folder based on the guidid (will be used to stage multiple streams of the same subclient)
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GenerateStageLocation(CVSPPath path, string parentFileLocation,int nextRootWebStageFolderId ,string guid)
        {
            /// Modification to store full data for sites and subsites

				string stageFileLocation = parentFileLocation;
				stageFileLocation += "\\";

				string source = path.GetWeb();
				// The root web "/" would reduce to a bare "_", so a numbered folder id is used
				// instead to keep root webs of different stages apart.
				if (source == "/")
					source = nextRootWebStageFolderId.ToString();

				// Slashes and colons in the web url are replaced so that the url becomes a single
				// folder name; for example "/sites/a" becomes "_sites_a".
				source = source.Replace('/', '_');
				source = source.Replace(':', '_');

                /// Ensure that Guids have to be appended if supplied. e.g. CV8.0 Continuity
                if (guid.Length > 0)
                {
                    source = source + "_" + guid;
                }


				stageFileLocation += source;

				return stageFileLocation;
        }
        /// <summary>
        /// Function to get SPSite shortcut name based on the guidid (will be used to stage multiple streams of the same subclient)
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetShortcutPath(CVSPPath path, int nextRootWebStageFolderId, string guid)
        {
            string source = path.GetWeb();
            if (source == "/")
                source = nextRootWebStageFolderId.ToString();

            source = source.Replace('/', '_');
            source = source.Replace(':', '_');

            /// Ensure that Guids have to be appended if supplied. e.g. CV8.0 Continuity
            if (guid.Length > 0)
            {
                source = source + "_" + guid;
            }

            // Same naming as the staging folder, but placed directly at the root of the system
            // drive.
            source = System.Environment.GetEnvironmentVariable("SystemDrive") + "\\" + source;

            return source;
        }
        /// <summary>
        /// This function will parse a path string to get the child name.
        /// The final direcotry name specified in the Path will be taken as child by default
        /// </summary>
        /// <param name="path">The Path string that needs to be parsed</param>
        /// <param name="delim">The delimiter that separates the fields of the path</param>
        /// <param name="charToTrim">Character array upto wich the pat will be trimmed to get the child</param>
        /// <returns>The child name</returns>
        public static string GetChildName(string path, char delim, char[] charToTrim)
        {
           int nSplitPointInd = 0;
           string childName   = "";
           string trimmedPath = path.TrimEnd(charToTrim);
           nSplitPointInd = trimmedPath.LastIndexOf(delim);
           // With no delimiter the original path is returned untrimmed, not the trimmed copy.
           if (-1 == nSplitPointInd)
               return path;
           nSplitPointInd ++;
           
           childName   = trimmedPath.Substring(nSplitPointInd);
           return childName;

        }

        /// <summary>
        /// This function is used to parse the stored change token from the index file
        /// If the stored CT is a FULL CT stored as [Full_Start]CT[Full_End]
        /// If the stored CT is an INC CT stored as baseCT[Inc_Start]CT[Inc_end]
        /// If the stored CT is an Diff CT stored as baseCT[Diff_Start]CT[Inc_end]
        /// </summary>
        /// <param name="sChangeToken">The full change token from the index file</param>
        /// <param name="nBackupLevel">The level of backup being attempted. Which could be BFULL,BINC or BDIFF</param>
        /// <returns>CT to be returned to the database</returns>
        public static string ParseChangeToken(string sChangeToken, CVspBackupLevel nBackupLevel, bool bStripPrePostFix)
        {
            string sPrePostFix = "";
            string sPostFix = "";
            int ctStart = -1;
            int ctEnd   = -1;

            // Any level other than FULL, DIFF or INC leaves both markers empty; IndexOf of ""
            // returns 0, so the result is then an empty substring rather than a failure.
            switch (nBackupLevel)
            {
                case CVspBackupLevel.FULL:
                    sPrePostFix = S_FULL_PREFIX;
                    sPostFix    = S_FULL_POSTFIX;
                    break;
                case CVspBackupLevel.DIFF:
                    sPrePostFix = S_DIFF_PREFIX;
                    sPostFix    = S_DIFF_POSTFIX;
                    break;
                case CVspBackupLevel.INC:
                    sPrePostFix = S_INC_PREFIX;
                    sPostFix    = S_INC_POSTFIX;
                    break;
             }

            // IndexOf finds the first occurrence, so if a token string ever held a marker twice
            // the earlier one wins; either marker missing yields "" rather than a partial token.
            ctStart = sChangeToken.IndexOf(sPrePostFix);
            ctEnd   = sChangeToken.IndexOf(sPostFix);

            if ((-1 == ctStart) || (-1 == ctEnd))
            {
                return "";
            }

            int ctLength = 0;

            if (bStripPrePostFix)
            {
                // Stripping skips the prefix text and stops before the postfix. For the same
                // string the start moves to 10 and the length is 13 - 10 = 3, giving "ABC".
                ctStart += sPrePostFix.Length;
                ctLength = ctEnd - ctStart;
            }
            else
            {
                // Keeping the markers returns the whole span from the start of the prefix to the
                // end of the postfix. For example "Full_StartABCFull_End" gives ctStart 0, ctEnd
                // 13, length 13 - 0 + 8 = 21, the full string.
                ctLength = ctEnd - ctStart + sPostFix.Length;
            }

            return sChangeToken.Substring(ctStart, ctLength);
        }

        /// <summary>
        /// This function is used to get a readable path for an object based on its name. It will correctly reflect
        /// an object's url including sxpath(ViewStyleId, & ListViewId).
        /// </summary>
        /// <param name="name">The original name of the object</param>
        /// <returns>The object url</returns>
        public static string GetReadablePath(string name)
        {
            string webApp = "";
            string siteCollection = "";
            string web = "";
            string subpath = "";

            string objUrl = "";

            CVSPPath.ParsePath(name, out webApp, out siteCollection, out web, out subpath);

            objUrl += webApp;

            if (siteCollection.Length != 0)
                objUrl += siteCollection;

            if (web.Length != 0)
                objUrl += web;

            if (subpath.Length != 0)
                objUrl += subpath;

            objUrl = objUrl.TrimEnd(new char[] { '/' });

            return objUrl;
        }

        /// <summary>
        /// This function extracts the change token to be sent to the database for the given backup level
        /// from the change token stored in the index file
        /// </summary>
        /// <param name="sChangeTokenFromIndex">Full Change Token from the Index</param>
        /// <param name="nBackupLevel">The Backup Level for which the CT is required</param>
        /// <returns>The CT to be sent to the Database</returns>
        public static string ExtractChangeToken(string sChangeTokenFromIndex, int nBackupLevel)
        {
            string changeToken = "";

            // If CT from index is empty means no backups were performed successfully
            // so no changes to be sent.
            if ((CVspBackupLevel.FULL != (CVspBackupLevel)nBackupLevel) && (0 == sChangeTokenFromIndex.Length))
            {
                // No Changes
            }
            else if (CVspBackupLevel.INC == (CVspBackupLevel)nBackupLevel)
            {
                // An incremental continues from the latest incremental token when one exists, and
                // falls back to the full token when the index holds only a full backup.
                changeToken = ParseChangeToken(sChangeTokenFromIndex, CVspBackupLevel.INC, true);

                if (0 == changeToken.Length)
                    changeToken = ParseChangeToken(sChangeTokenFromIndex, CVspBackupLevel.FULL, true);

            }
            else if (CVspBackupLevel.DIFF == (CVspBackupLevel)nBackupLevel)
            {
                // A differential always measures changes since the last full backup, so only the
                // full token is read, even when incremental tokens follow it.
                changeToken = ParseChangeToken(sChangeTokenFromIndex, CVspBackupLevel.FULL, true);
            }

            return changeToken;
        }
        /// <summary>
        /// This function is used to format the list of object names that will be stored in the index file
        /// with the changetoken in between these tokens.
        /// </summary>
        /// <param name="sChangeTokenFromIndex">Full Change token from the index</param>
        /// <param name="sNewChangeToken">New CT to incorporate and store</param>
        /// <param name="nBackupLevel">The backup level that just got completed</param>
        /// <returns>The formatted CT string that will be saved back into the index</returns>
        public static string FormatChangeToken(string sChangeTokenFromIndex, string sNewChangeToken, int nBackupLevel)
        {
            string formattedChangeToken = "";
            // The full token is kept with its markers so it can be placed, unchanged, at the head
            // of any incremental or differential string built below.
            string fullCT = ParseChangeToken(sChangeTokenFromIndex, CVspBackupLevel.FULL, false);
  
            // Have a similar check as in the Extract CT function to make
            // sure that CT is formed only if some successful backup has been
            // performed prior to creating a new CT
            if ((CVspBackupLevel.FULL == (CVspBackupLevel)nBackupLevel) || (0 == sChangeTokenFromIndex.Length))
            {
                formattedChangeToken = string.Format("{0}{1}{2}",
                                                     S_FULL_PREFIX,
                                                     sNewChangeToken,
                                                     S_FULL_POSTFIX);
            }
            else if (CVspBackupLevel.INC == (CVspBackupLevel)nBackupLevel)
            {
                // An incremental needs a full base to chain from; without one the result is "" so
                // that no token string without a base is saved.
                if (0 == fullCT.Length)
                    return "";

                // The result is the full span followed by the new incremental span. Any earlier
                // incremental is dropped, so the index holds at most one of each kind.
                formattedChangeToken = string.Format("{0}{1}{2}{3}",
                                                     fullCT,
                                                     S_INC_PREFIX,
                                                     sNewChangeToken,
                                                     S_INC_POSTFIX);
            }
            else if (CVspBackupLevel.DIFF == (CVspBackupLevel)nBackupLevel)
            {
                if (0 == fullCT.Length)
                    return "";

                // The latest incremental span, markers included, is kept between the full span and
                // the new differential span, so a later incremental can still find it.
                string incCT = ParseChangeToken(sChangeTokenFromIndex, CVspBackupLevel.INC, false);
                // An empty CT sent for differential backup is acceptable

                if (0 == incCT.Length)
                {
                    formattedChangeToken = string.Format("{0}{1}{2}{3}",
                                                         fullCT,
                                                         S_DIFF_PREFIX,
                                                         sNewChangeToken,
                                                         S_DIFF_POSTFIX);
                }
                else
                {
                    formattedChangeToken = string.Format("{0}{1}{2}{3}{4}",
                                                         fullCT,
                                                         incCT,
                                                         S_DIFF_PREFIX,
                                                         sNewChangeToken,
                                                         S_DIFF_POSTFIX);
                }
            }

            return formattedChangeToken;
        }

        /// <summary>
        /// This function is used to supply the arguments to be supplied for error messages
        /// that are logged in the job result
        /// </summary>
        /// <param name="Id"> Id of the Message to be logged.</param>
        /// <param name="args"> List of arguments needed to format the message</param>
        public static void FillJPR(int Id, List<string> args)
        {
            m_message.MessageID = Id;

            CVSPLogger.Error("FillJPR ", "Error {0}", m_message.MessageID); 

            if (null != args)
            {
                // The argument list is replaced rather than appended to; when args is null the
                // previous arguments stay in place.
                m_message.arguments = new List<string>(args.Count);
                foreach (string arg in args)
                {
                    m_message.arguments.Add(arg);
                }
            }
        }

        /// <summary>
        /// This function is used to call the default function 
        /// when no arguments are needed to format the message
        /// </summary>
        /// <param name="Id"> The ID of the message to be logged.</param>
        public static void SetMessageID(int Id)
        {
            m_message.MessageID = Id;
        }

        /// <summary>
        /// returns the errormessage 
        /// </summary>
        /// <returns></returns>
        public static CMessageInfo getErrorMessage()
        {
            return m_message;
        }

        public static bool IsContentOrConfigDb(object obj)
        {
            // The match is on the exact runtime type name only, so derived types with other names
            // do not count.
            if ((obj.GetType().Name.CompareTo("SPContentDatabase") == 0) ||
               (obj.GetType().Name.CompareTo("SPConfigurationDatabase") == 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function reads from registry if a flag is set to preserve backed up staged files till next
        /// backup overrides it.
        /// </summary>
        public static bool GetKeepStagedFiles()
        {
            bool keepStagedFiles = false;
            string DEFAULT = "0";
            string value = CVSPUtils.GetSPAgentRegistryValue("MSSharepointDocAgent", "bKeepstagedfiles", DEFAULT);
            // Off by default; a non-numeric registry value throws from int.Parse.
            keepStagedFiles = ((int.Parse(value) > 0) ? true : false);

            return keepStagedFiles;
        }
        /// <summary>
        /// This function is used to clean all the files in the given staging directory. This is useful when
        /// 1. A previous staging has been left out in some other location.
        /// 2. Current staging is happening for a view that is already registered by appending a dot (.) string.
        /// </summary>
        /// <param name="StagedDirectory"></param>
        /// <returns></returns>
        public static bool CleanStagedFolder(string StagedDirectory, string sIgnoreFilesWithExtension)
        {
            try
            {
                if (Directory.Exists(StagedDirectory))
                {
                    DirectoryInfo stagedInfo = new DirectoryInfo(StagedDirectory);

                    FileInfo[] files = stagedInfo.GetFiles();
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo file = files[i];
                        // Files with the ignored extension, compared without regard to case, are
                        // kept. When the extension argument is null no file is deleted, although
                        // subfolders still are.
                        if ((null != sIgnoreFilesWithExtension) && 0 != (string.Compare(file.Extension, sIgnoreFilesWithExtension, true)))
                        {
                            file.Delete();
                        }
                    }
                    DirectoryInfo[] dirs = stagedInfo.GetDirectories();
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        DirectoryInfo dir = dirs[i];
                        // Every subfolder is removed recursively whatever its contents, so the
                        // ignored extension protects only files at the top level.
                        dir.Delete(true);
                    }

                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error("CleanStagedFolder", "Exception - [{0}]", e.ToString());
            }
            // Failures are logged and swallowed, so callers always see true and a partial clean
            // looks the same as a full one.
            return true;
        }       

        /// <summary>
        /// This function replaces repeated slashes after the scheme with a single slash
        /// </summary>
        /// <param name="InputUrl">The input url which needs to verified</param>
        /// <returns>Trimmed Url</returns>
        public static string TrimRedundantSlash(string InputUrl)
        {
            string retString = InputUrl;
            // With no "://" IndexOf returns -1, so the index becomes 2 and the first two
            // characters are kept as the prefix instead of a scheme.
            int slashSlashIndex = retString.IndexOf(@"://") + 3;
            string trimPart = retString.Substring(slashSlashIndex);

            Regex r = new Regex(@"[/]{2,}");
            trimPart = r.Replace(trimPart, @"/");
            retString = retString.Substring(0, slashSlashIndex) + trimPart;


            return retString.TrimEnd(new char[] { '/' });
        }

        /// <summary>
        /// This function trims a directory to avoid 260 limit.
        /// As of now, the folder name i.e. child is being trimmed if the complete path
        /// crosses the limit. A folder with a GUID name  is being appended to the path to stage
        /// the folder. This function can be remodeled to be completely sure that a stage folder
        /// is always created and not compromised.
        /// </summary>
        /// <param name="strDir">The directory to be trimmed</param>
        public static bool TrimPath(ref string strDir)
        {
            if (strDir.CompareTo(string.Empty) == 0)
            {
                return false;
            }

            // Paths at or under the threshold are left as they are; a return of false means strDir
            // was not changed.
            if (strDir.Length <= nPathThreshold)
            {
                return false;
            }

            string trimDirNameOut = "";
            // A path shortened earlier reuses its stored result, so repeated calls for one
            // directory never create a second GUID folder.
            if (m_trimmedPaths.TryGetValue(strDir, out trimDirNameOut))
            {
                strDir = trimDirNameOut;
                return true;
            }

            //get child/base name of the dir
            int pos = strDir.LastIndexOf("\\");
            if (pos > -1)
            {
                string childDir = strDir.Substring(pos + 1);
                string baseDir = strDir.Substring(0, pos);

                double dChildName;
                //if child name is too long, if it is a digit, it should be folder name like 0000.1243
                //directly convert its base path
                // Changes made to support site names in other languages.
                if (double.TryParse(childDir, out dChildName))
                {
                    // baseDir is also the out variable here, so a failed lookup sets it to null;
                    // this is harmless only because it is not read again after that branch.
                    if (m_trimmedPaths.TryGetValue(baseDir, out baseDir))
                    {
                        // A numeric child whose parent was shortened before is moved under the
                        // parent's shortened path, so numbered folders stay together under one
                        // replacement folder.
                        strDir = AppendPath(baseDir, childDir);
                        // This directory is created here, whereas the GUID path below is only
                        // returned, so the caller must create that one itself.
                        Directory.CreateDirectory(strDir);
                        return true;
                    }
                }
            }

            //if child name is not a folder name like 0000.123
            //change child to GUID, clean it
            string strGUID = System.Guid.NewGuid().ToString("B");

            // The kept prefix plus the "B" form of the GUID, which is 38 characters including
            // braces, fits within nPathThreshold. For example, 220 - 38 = 182 characters may be
            // kept.
            int trimstart = nPathThreshold - strGUID.Length;

            // The last character of the string is the Separator \\. 
            // In this case we walk one character back in the sting to see 
            // if the fixed length is greater than the threshold length allowed. 
            // if the char is a seperator, we go one character back to fit the GUID 
            // else we find the last separator index using the LastIndexOf method. 
            // We do not trim the portion before the seperator.
            if ('\\' == strDir[trimstart])
            {
                ++trimstart;
            }
            else
            {
                int lastIndex = strDir.LastIndexOf('\\', trimstart);
                // A separator at index 0, or no separator at all, leaves the cut at the raw
                // character offset.
                if (lastIndex > 0)
                {
                    trimstart = lastIndex + 1;
                }
            }

            if (strDir.EndsWith("\\"))
                strGUID += '\\';

            string oldPath = strDir;
            strDir = strDir.Substring(0, trimstart) + strGUID;

            // The mapping is remembered so the same long path always shortens to the same GUID
            // folder for the life of the process. Add throws on a duplicate key, but the lookup
            // above returns first for any path already stored.
            m_trimmedPaths.Add(oldPath, strDir);

            return true;
        }
        /// <summary>
        /// This function returns the Sharepoint Version for which this agent is running.
        /// This function will loop over the versions 15,14,12 and 11.
        /// If it sees one of these versions it will return it.
        /// If none of these versions is found it returns 0.
        /// </summary>
        /// <returns>Returns the version of sharepoint that the agent is running on</returns>
        public static int GetSharePointVersion()
        {
            Assembly assembly;
            int nSharepointVersion;

            // Versions are tried newest first, so when several are loadable the highest of 15, 14,
            // 12 and 11 is reported; 0 means none could be loaded.
            try
            {
                assembly = Assembly.Load("Microsoft.SharePoint, Version=15.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                nSharepointVersion = 15;
            }
            catch
            {
                try
                {
                    assembly = Assembly.Load("Microsoft.SharePoint, Version=14.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                    nSharepointVersion = 14;
                }
                catch
                {
                    try
                    {
                        assembly = Assembly.Load("Microsoft.SharePoint, Version=12.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                        nSharepointVersion = 12;
                    }
                    catch
                    {
                        try
                        {
                            assembly = Assembly.Load("Microsoft.SharePoint, Version=11.*.*.*, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                            nSharepointVersion = 11;
                        }
                        catch
                        {
                            nSharepointVersion = 0;
                        }
                    }
                }
            }

            return nSharepointVersion;
        }
        /// <summary>
        /// This function returns the Sharepoint LOGS directory read from the registry
        /// location of the installed Sharepoint version.
        /// </summary>
        public static string GetSharepointLogPath()
        {
            RegistryKey key;
            int SharepointTrackingKey = GetSharePointVersion();
            string DefaultDir = string.Empty;
            // With no version detected this builds a key ending in "0.0", which would then fail
            // and leave the path empty.
            string path = "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\" + SharepointTrackingKey + ".0";
            String LogPath = "";

            try
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
                // The Location value is read from the same key again through its full name, and
                // "LOGS" is appended directly, so it relies on the stored location ending in a
                // separator.
                LogPath = Microsoft.Win32.Registry.GetValue(key.Name, "Location", null).ToString();
                LogPath += "LOGS";

                if (key != null)
                {
                    DefaultDir = key.GetValue("Version").ToString();
                }
                CVSPLogger.debug("Sharepoint Build Version : {0}", LogPath);

            }
            catch (Exception e)
            {
                CVSPLogger.debug("Exception  {0}", e.ToString());
            }
            return LogPath;
        }

      
        public static String ConvertStringToGuid(String sInputValue)
        {
            using (MD5 md5 = MD5.Create())
            {
                // MD5 yields exactly 16 bytes, the size the Guid constructor requires, so the same
                // input always maps to the same GUID. Encoding.Default depends on the machine code
                // page, so non-ASCII input may map differently on other machines.
                byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(sInputValue));
                Guid guid = new Guid(data);
                return guid.ToString();
            }
        }
        #endregion
    }

}
