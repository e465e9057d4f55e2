/*
 * Static helpers: reading app.config settings, building restore and timestamped directory paths,
 * loading CI server configurations, resolving client ids and names through the database classes,
 * and converting between DateTime and Unix seconds. populateConfiguredCIServers fills the shared
 * static fastServersDT on first use and reuses it afterwards. getFastServer falls back to that
 * list when FAST_SERVER_URI cannot be read. Most lookups return a default such as an empty string,
 * an empty list, 0, 512 or -1 instead of throwing.
 */
using System;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Data;
using DM2ContentIndexingDataContract;

namespace CVSearchAndDBWrapper
{
    public class Utils
    {
        /// <summary>
        /// The numeric values are fixed explicitly, and there is no level 4.
        /// </summary>
        public enum TraceLvl { TRACE_LVL_1 = 1, TRACE_LVL_2 = 2, TRACE_LVL_3 = 3, TRACE_LVL_5 = 5 }
        static DM2WebLib.EvDebugDM2Wrapper     debug = new DM2WebLib.EvDebugDM2Wrapper();
        /// <summary>
        /// A shared cache kept across calls. If the database load returns null, it stays null and
        /// the next call tries again.
        /// </summary>
        public static DataTable                fastServersDT;

        public static string getAppSettingFromConfigFile(string settingName)
        {
            string retVal = string.Empty;
            // AppSettingsReader throws when the key is absent; the empty catch turns that, and any
            // other error, into an empty string.
            try
            {
                System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
                retVal = (string)settingsReader.GetValue(settingName, typeof(System.String));
            }
            catch{}
            return retVal;
        }

        public static string getWebServerPathForFiles(string userGUID)
        {
            string retVal = DM2WebLib.dmConf.getRestoreFolderPath();
            // The result has the form "<restore folder>\<userGUID>"; a null value on either side
            // gives an empty string rather than a partial path.
            if ( userGUID != null && retVal != null )
            {
                return retVal + "\\" + userGUID;
            }
            return string.Empty;
        }
        public delegate void ResultPageFetchNotification(DM2WebLib.IdmResultSetBase currResultPage, bool isLastPage);

        public static string CreateTimeStampedSubDirectory(string desiredPath)
        {
            string  subDirectoryPath = string.Empty;

            // Returns the full path of the new subdirectory, or an empty string when the input is
            // empty, the folder does not exist, or creation fails.
            if (!string.IsNullOrEmpty(desiredPath))
            {
                try
                {
                    // Create a new subdirectory under the desired directory. 
                       DirectoryInfo dir = new DirectoryInfo(desiredPath);

                    // Check if the directory exists, if yes create the subdirectory.
                    if (dir.Exists == false )
                    {
                        return subDirectoryPath;
                    }

                    // Long date and time text follow the current culture and can contain
                    // characters that are not allowed in folder names, so the replacements below
                    // map them, plus commas and spaces, to underscores; for example, a time
                    // "10:30:15 AM" becomes "10_30_15_AM".
                    string subpath = DateTime.Now.ToLongDateString() + "-" + DateTime.Now.ToLongTimeString();
                    subpath = subpath.Replace(':', '_');
                    subpath = subpath.Replace('/', '_');
                    subpath = subpath.Replace('\\', '_');
                    subpath = subpath.Replace('*', '_');
                    subpath = subpath.Replace('?', '_');
                    subpath = subpath.Replace('"', '_');
                    subpath = subpath.Replace('\'', '_');
                    subpath = subpath.Replace('\'', '_');
                    subpath = subpath.Replace(',', '_');
                    subpath = subpath.Replace(' ', '_');

                    DirectoryInfo dirSub = dir.CreateSubdirectory(subpath);

                    if (dirSub.Exists == true )
                    {
                        subDirectoryPath = dirSub.FullName;
                    }
                }
                catch (Exception e)
                {
                    // Errors are written only to the console; the caller just sees an empty
                    // string.
                    Console.WriteLine(" Could not create subdirectory/directory. Error {0} occurred ", e.Message );
                }
            }
            return subDirectoryPath;
        }

        public static ArrayList populateConfiguredCIServers()
        {
            ArrayList CIServerList  = new ArrayList();

            // This could be null if CISTOS webservice is not available.
            if (fastServersDT == null)
            {
                DM2WebDB.dmFastServer   fastServer = new DM2WebDB.dmFastServer();
                fastServersDT = fastServer.GetFastServers();
            }
            if (fastServersDT == null)
            {
                // Callers get an empty list, not null, when the servers cannot be loaded.
                return CIServerList;
            }

            // Each row becomes one CIServerConfig, in table order; the casts expect the id columns
            // to hold boxed int values.
            foreach (System.Data.DataRow    row in fastServersDT.Rows)
            {
                CIServerConfig  cis     = new CIServerConfig();
                cis.CIServerURL         = row[DM2WebDB.dmFastServer.Columns_GetFastServers.serverName.ToString()].ToString();
                cis.ClientID            = (int) row[DM2WebDB.dmFastServer.Columns_GetFastServers.clientId.ToString()];
                cis.ClientName          = row[DM2WebDB.dmFastServer.Columns_GetFastServers.clientName.ToString()].ToString();
                cis.CloudID             = (int) row[DM2WebDB.dmFastServer.Columns_GetFastServers.cloudId.ToString()];
                CIServerList.Add(cis);
            }
            return CIServerList;
        }


        
        public static string getFastServer()
        {
            string fastServerURL    = string.Empty;
            try
            {
                AppSettingsReader   settingsReader      = new AppSettingsReader();
                // A present key is returned as is, even when it is empty; only an exception, such
                // as a missing key, reaches the fallback, which is the only path that uses
                // fastServerURL.
                return (string) settingsReader.GetValue("FAST_SERVER_URI",  typeof(System.String));
            }
            catch
            {
                //
                // If there is an exception obtaining the server info from the settings file,
                // obtain the fastserver list from  SQL Database.
                //

                // default to first one from the list
                ArrayList   temp    = populateConfiguredCIServers();
                if ( temp != null && temp.Count > 0 )
                {
                    // The first configured server becomes the default; the result stays empty when
                    // none is configured.
                    CIServerConfig  aCIS    = temp[0] as CIServerConfig;
                    fastServerURL           = aCIS.CIServerURL;
                }
            }
            return fastServerURL;
        }

        public static ArrayList getListofArcFilesTobeSkipped()
        {
            ArrayList   files   = new ArrayList();
            try
            {
                System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
                string  fileList            = (string) settingsReader.GetValue("ARCHIVE_FILE_LIST", typeof(System.String));
                if (fileList != null)
	            {
                    // For example, "a.arc,,b.arc" gives a.arc and b.arc; spaces are not trimmed,
                    // so "a, b" gives "a" and " b".
                    string[]  fileNames     = fileList.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    for(int i=0; i< fileNames.Length; i++)
                    {
                        files.Add(fileNames[i]);
                    }
                }
            }
            catch{return files;}
            return files;
        }

        public static int getDestinationClientID()
        {
            // 0 means unresolved. It is returned when the setting is empty, the host name is
            // empty, or either client lookup fails.
            int     DestinationClientID = 0;
            // A null setting becomes an empty string here, so the check below returns 0 for it.
            string  destinationClientName = Convert.ToString((new DM2WebDB.dmSetting()).GetSetting("CommClientName"));
            if ( destinationClientName != null && destinationClientName != string.Empty )
            {
                string  webServerHostName   = DM2WebLib.dmConf.getWebServerHostName(destinationClientName);
                if ( webServerHostName != null && webServerHostName != string.Empty )
                {
                    int     destClientID = (-1);
                    DM2WebDB.dmClient   client      = new DM2WebDB.dmClient();
                    // Both lookups must succeed: the first turns the host name into a client id,
                    // and the second replaces that id, via ref, with the destination client id.
                    if (client.GetClient(ref webServerHostName, ref destClientID) == true &&
                        client.GetDestinationClient(ref destClientID) == true )
                    {
                        DestinationClientID = destClientID;
                    }
                }
            }
            return DestinationClientID;
        }

        //This method converts MadLib time to unix time
        public static double GetUnixTime(DateTime inDate)
        {
            //calculate number of seconds from 1/1/1970 
            TimeSpan span = inDate - new DateTime(1970, 1, 1, 0, 0, 0);
            // Subtraction ignores DateTime.Kind, so a local-time value is measured as if it were
            // UTC; one day after the epoch gives 86400, and earlier instants give negative values.
            return span.TotalSeconds;
        }
        //This method convert unix time to Madlib format
        public static DateTime GetDateTimeFromUnixTime(double unixTime)
        {
            DateTime retTime = new DateTime(1970, 1, 1, 0, 0, 0);
            // The result has Kind Unspecified. 86400 gives one day after the epoch, and fractional
            // seconds become sub-second time.
            retTime = retTime.AddSeconds(unixTime);
            return retTime;
        }

        public static int getTruncateLength()
        {
            // This stays 512 only when the setting is null; a non-numeric setting yields 0,
            // because int.TryParse writes 0 on failure, while "300" yields 300.
            int defaultValue = 512;
            object settingsValue = (new DM2WebDB.dmSetting()).GetSetting("MaxDynTeaserLength");
            if (settingsValue != null)
            {
                int.TryParse(settingsValue.ToString(), out defaultValue);
            }
            return defaultValue;
        }
        public static int getMaxSubjectLineLength()
        {
            int defaultValue = 512;
            // Same rules as getTruncateLength: a null setting keeps 512, and an unparsable one
            // gives 0.
            object settingsValue = (new DM2WebDB.dmSetting()).GetSetting("MaxSubjectLineLength");
            if (settingsValue != null)
            {
                int.TryParse(settingsValue.ToString(), out defaultValue);
            }
            return defaultValue;
        }
        
        public static string GetClientName(int clientID)
        {
            string clientName = string.Empty;
            DM2WebDB.dmClient client = new DM2WebDB.dmClient();
            // The name starts empty and is filled by ref; it stays empty if the lookup leaves it
            // unchanged.
            client.GetClient(ref clientName, ref clientID);
            return clientName;
        }

        public static int GetClientID(string clientName)
        {
            // -1 is returned when the lookup does not set an id.
            int clientID = -1;
            DM2WebDB.dmClient client = new DM2WebDB.dmClient();
            client.GetClient(ref clientName, ref clientID);
            return clientID;
        }
    } // end Utils
}   // end ns
