/*
 * Reads and writes application settings stored as name/value rows, with a static cache (CacheImpl,
 * entity CACHE_Entity_STATIC) in front of the database lookups done through sqlSetting. GetSetting
 * is the central path: it checks the cache under the setting name, queries on a miss, and caches
 * either the value or a null-marker string. The static typed helpers create a throwaway dmSetting,
 * call GetSetting and parse the result against a fixed default. Several of them then overwrite the
 * same cache key with their validated, typed value, so later cache hits skip the parsing.
 * Instances also carry column values through dbBase for Save and Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.IO;
using System.Threading;

using DM2WebLib.DM2Cache; 
using DM2WebLib.Utils;
using DM2WebLib;
using DM2WebDB;
using DM2WebDB.SQL2005;
using DM2WebDB.dmInterface;

namespace DM2WebDB
{
    public class dmSetting : dbBase, IdmSetting
    {
        /// <summary>
        /// Member names are used through ToString as the DataRow column names read in GetSettings
        /// and GetSetting, so renaming a member changes which column is read.
        /// </summary>
        public enum Columns
        {
            SettingName,
            SettingValue,
            CreateTime
        }

        /// <summary>
        /// Serves both as the static cache key for the upgrade flag and as a setting name that
        /// GetSettings answers from isUpgrade rather than from the query result.
        /// </summary>
        private const string IS_UPGRADE = "IS_UPGRADE";

        public enum simAllGalaxyRelColumns
        {
            id,
            release
        }


        public dmSetting()
            : base()
        {
            // Each new instance is stamped with the local time under CreateTime; the copy
            // constructor runs this first, so a CreateTime key in the source overwrites the stamp.
            this[Columns.CreateTime.ToString()] = DateTime.Now;
        }

        public dmSetting(dbBase v)
            : this()
        {
            // Copies every key reported by dmKeys, not only those named in Columns.
            foreach (string key in v.dmKeys())
            {
                this[key] = v[key];
            }
        }

        public static IdmSetting instance()
        {
            return new dmSetting();
        }

        public static IdmSetting instance(dbBase v)
        {
            return new dmSetting(v);
        }

        public static int getSessionTimeOut()
        {
            int sto = 30;
            object sessionTimeoutFromCache;
            sessionTimeoutFromCache = CacheImpl.Get("SESSION_TIME_OUT", CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            // A missing, non-integer or zero cached value sends the lookup to GetSetting; a failed
            // TryParse leaves sto at 0, which the zero test also catches. A cached null marker
            // fails the parse here, then GetSetting turns it into null and the default 30 applies.
            if (sessionTimeoutFromCache == null || !int.TryParse(sessionTimeoutFromCache.ToString(), out sto) || sto == 0)
            {
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                sessionTimeoutFromCache = (new dmSetting()).GetSetting("SESSION_TIME_OUT");
                if (sessionTimeoutFromCache == null || !int.TryParse(sessionTimeoutFromCache.ToString(), out sto) || sto == 0)
                {
                    sto = 30;
                    log.DebugLvl("dmSetting::getSessionTimeOut", EvDebugDM2Wrapper.DEBUG_LEVEL3,
                                 "Could not get session timeout.Setting to default value [30]. Value in setting table [{0}] ", (sessionTimeoutFromCache != null) ? sessionTimeoutFromCache.ToString() : "Null/Empty");
                }

                // Negative setting values, e.g. -5, pass the parse and zero checks above and are
                // clamped here to 30.
                if(sto<=0)
                    sto = 30;

                log.DebugLvl("dmSetting::getSessionTimeOut", EvDebugDM2Wrapper.DEBUG_LEVEL3,
                             "Session Timeout Value : [{0}]", sto);

                // Overwrites the raw value GetSetting cached under the same key with the validated
                // integer, so the next call returns from the first cache check.
                CacheImpl.Add("SESSION_TIME_OUT", sto, CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            }
            return sto;
        }

        public static int GetTimeoutInMSForRetrieveAPI()
        {
            // Default is 300000 ms (5 minutes). A missing setting makes GetSetting return null so
            // ToString throws, and a non-numeric value makes Convert.ToInt32 throw; both land in
            // the empty catch and keep the default.
            int timeoutMs = 5 * 60 * 1000;
            try
            {
                string temp = (new dmSetting()).GetSetting("RETRIEVE_API_TIMEOUT_MS").ToString();
                if (null != temp)
                {
                    timeoutMs = System.Convert.ToInt32(temp);
                }        
            }
            catch
            {
            }
            return timeoutMs;
        }

        public static int GetRetrievePollIntervalInMS()
        {
            // Default is 10000 ms (10 seconds), kept the same way when a missing or non-numeric
            // setting throws.
            int pollInterval = 10 * 1000;
            try
            {
                string temp = (new dmSetting()).GetSetting("RETRIEVE_POLL_INTERVAL_MS").ToString();
                if (null != temp)
                {
                    pollInterval = System.Convert.ToInt32(temp);
                }        
            }
            catch
            {
            }
            return pollInterval;
        }

        public static int GetSettingIntValue(string settingName, int defaultValue)
        {
            int value = defaultValue;
            object temp = (new dmSetting()).GetSetting(settingName);
            // TryParse writes 0 on failure, so the default is reassigned; e.g. a value "abc" with
            // default 7 returns 7, not 0.
            if(temp == null || !int.TryParse(temp.ToString(), out value))
            {
                value = defaultValue;
            }
            return value;
        }
        public static bool GetSettingBoolValue(string settingName, bool defaultValue)
        {
            bool value = defaultValue;
            object temp = (new dmSetting()).GetSetting(settingName);
            // bool.TryParse accepts only "true" or "false" in any case, with surrounding
            // whitespace; "1" or "yes" fall back to defaultValue.
            if (temp == null || !bool.TryParse(temp.ToString(), out value))
            {
                value = defaultValue;
            }
            return value;
        }

        public static bool isUpgrade()
        {
            bool isUpgrading = false;
            // The flag is cached as the string "True" or "False" and parsed back on each hit, with
            // an unparsable cached value yielding false; it is read through sqlSetting.isUpgrade,
            // not GetSetting.
            object temp = CacheImpl.Get(IS_UPGRADE, CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            if (temp == null)
            {
                isUpgrading = (new sqlSetting()).isUpgrade();
                CacheImpl.Add(IS_UPGRADE, isUpgrading.ToString(),
                                    CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            }
            else
            {
                bool.TryParse(temp.ToString(), out isUpgrading);
            }
            return isUpgrading;
        }
       
        public Dictionary<string, string> GetSettings(List<string> settingNameList)
        {
            EvDebugDM2Wrapper log = LogUtil.getLogger();
            string nameList = string.Empty;           

            Dictionary<string, string> dictSetting = new Dictionary<string, string>();
                        
            // A null list returns an empty dictionary.
            if (settingNameList != null)
            {
                // The joined list is built before IS_UPGRADE is removed, so the query still names
                // IS_UPGRADE; the duplicate test in the loop keeps a returned row from clashing
                // with the flag added below.
                nameList = string.Join(",", settingNameList.ToArray());
                if (settingNameList.Contains(IS_UPGRADE))
                {
                    // Removes the first occurrence from the caller's own list, so the caller sees
                    // it changed after the call.
                    settingNameList.Remove(IS_UPGRADE);
                    dictSetting[IS_UPGRADE] = isUpgrade().ToString();
                }

                log.DebugLvl("dmSetting::GetSettings", EvDebugDM2Wrapper.DEBUG_LEVEL5, "Received Parameters : settingNameList [{0}]", nameList);
                // This batch path queries the database directly and neither reads nor fills the
                // per-setting cache that GetSetting uses.
                DataTable dt = (new sqlSetting(this)).Select(nameList);
                string name;
                string value;

                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows with a null or empty name are skipped, as is an IS_UPGRADE row when
                        // the flag is already set. Add throws on any other duplicate name.
                        name = (dr[dmSetting.Columns.SettingName.ToString()] != DBNull.Value) ? dr[dmSetting.Columns.SettingName.ToString()].ToString() : "";
                        if (string.IsNullOrEmpty(name))
                        {
                            continue;
                        }
                        if (name == IS_UPGRADE && dictSetting.ContainsKey(IS_UPGRADE))
                        {
                            continue;
                        }

                        // A NULL SettingValue becomes an empty string, so callers cannot tell it
                        // apart from an empty value.
                        value = (dr[dmSetting.Columns.SettingValue.ToString()] != DBNull.Value) ? dr[dmSetting.Columns.SettingValue.ToString()].ToString() : "";

                        dictSetting.Add(name, value);

                    }

                }
            }
            return dictSetting;
        }

        public static char GetReplaceCharforInvalidFileNameChar()
        {
            char retValue = '_';
            object temp = DM2WebLib.DM2Cache.CacheImpl.Get("REPLACE_CHAR_FOR_INVALID_FILENAME_CHAR", DM2WebLib.DM2Cache.CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            // A cached value must be exactly one character for char.TryParse to succeed; e.g. "ab"
            // fails and the setting is read again.
            if (temp == null || !char.TryParse(temp.ToString(), out retValue))
            {
                EvDebugDM2Wrapper log = LogUtil.getLogger();
                if ((temp = (new dmSetting()).GetSetting("REPLACE_CHAR_FOR_INVALID_FILENAME_CHAR")) == null  ||
                   !char.TryParse(temp.ToString(), out retValue))
                {
                    retValue = '_';
                    log.DebugLvl("GetReplaceCharforInvalidFileNameChar", EvDebugDM2Wrapper.DEBUG_LEVEL3,
                                 " Value found in setting to replace character for the invalid character found while creating filename : [{0}] ", 
                                 (temp != null)?(temp.ToString()):"Null/Empty");
                }

                log.DebugLvl("GetReplaceCharforInvalidFileNameChar", EvDebugDM2Wrapper.DEBUG_LEVEL3,
                             " Replace character : [{0}]", retValue);

                // Rejects '@' and any character in Path.GetInvalidFileNameChars, e.g. a setting of
                // "/" ends up as '_'.
                if (retValue == '@' || (new ArrayList(Path.GetInvalidFileNameChars())).Contains(retValue))
                {
                    log.DebugLvl("GetReplaceCharforInvalidFileNameChar", EvDebugDM2Wrapper.DEBUG_LEVEL1,
                                 "Replace character [{0}] itself a invalid character, so using default '_' character", retValue);

                    retValue = '_';
                }


                // Replaces the raw value GetSetting cached under this same key with the checked
                // character, so the next call's first TryParse succeeds without a database read.
                DM2WebLib.DM2Cache.CacheImpl.Add("REPLACE_CHAR_FOR_INVALID_FILENAME_CHAR", retValue, DM2WebLib.DM2Cache.CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            }
            return retValue;
        }

        public static List<string> GetSkipNodeListForPreview()
        {
            List<String> listSkipNode = null;
            object temp = DM2WebLib.DM2Cache.CacheImpl.Get("SKIP_NODES_FOR_PREVIEW", DM2WebLib.DM2Cache.CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            // A hit counts only when the cached object is already a List<string>; the raw string
            // GetSetting caches under this same key fails the type test and is re-read and split.
            if (temp == null || !(temp is List<string>))
            {
                EvDebugDM2Wrapper log = LogUtil.getLogger();

                listSkipNode = new List<string>(); ;
                temp = (new dmSetting()).GetSetting("SKIP_NODES_FOR_PREVIEW");

                if (temp == null || temp.ToString().Trim().Length == 0)
                {
                    log.DebugLvl("GetSkipNodeListForPreview", EvDebugDM2Wrapper.DEBUG_LEVEL3,
                                 " Skip node list value is not set");
                }
                else
                {
                    log.DebugLvl("GetSkipNodeListForPreview", EvDebugDM2Wrapper.DEBUG_LEVEL1,
                                 " Value found : [{0}]", temp.ToString());

                    // Splits on ';', dropping empty pieces without trimming, e.g. "a;;b; c;" gives
                    // "a", "b" and " c".
                    string[] skipNodes = temp.ToString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    if (skipNodes != null && skipNodes.Length > 0)
                    {
                        listSkipNode.AddRange(skipNodes);
                        log.DebugLvl("GetSkipNodeListForPreview", EvDebugDM2Wrapper.DEBUG_LEVEL2,
                                 " Total number of entries : [{0}]", listSkipNode.Count);
                    }
                }

                // An empty list is cached too when the setting is missing or blank, so the lookup
                // is not repeated.
                CacheImpl.Add("SKIP_NODES_FOR_PREVIEW", listSkipNode, CacheImpl.CacheEntity.CACHE_Entity_STATIC);
            }
            else
            {
                listSkipNode = temp as List<string>;
            }

            return listSkipNode;
        }

        public static bool IsTrimSlashForUNCDisabled()
        {            
            bool disableTrimSlashForUNC = false;
            // Convert.ToString maps a null result to an empty string, leaving the default false;
            // only a value bool.TryParse accepts, such as "true", changes it.
            string str = Convert.ToString((new dmSetting()).GetSetting("DISABLE_STRIP_SLASH_CHAR_FOR_UNC"));
            if(!string.IsNullOrEmpty(str))
                bool.TryParse(str, out disableTrimSlashForUNC);
            return disableTrimSlashForUNC;
        }

        public object GetSetting(String settingName)
        {
            object objSetting = null;
            // Sentinel cached for a name with no row, so later calls return null without querying
            // again.
            string nullStr = string.Format(CacheImpl.CACHE_NULL_STRING, string.Empty);
            // Null, empty or whitespace names return null without touching the cache or the
            // database.
            if (!string.IsNullOrWhiteSpace(settingName) ) 
            {
                if ((objSetting = CacheImpl.Get(settingName, CacheImpl.CacheEntity.CACHE_Entity_STATIC)) == null)
                {
                    EvDebugDM2Wrapper log = LogUtil.getLogger();
                    if (settingName != null && settingName.Length > 0)
                    {
                        try
                        {
                            // Only the first returned row is used; a NULL column gives
                            // DBNull.Value rather than null, and that is cached and returned as
                            // is.
                            DataTable dt = (new sqlSetting(this)).Select(settingName);
                            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                            {
                                objSetting = dt.Rows[0][dmSetting.Columns.SettingValue.ToString()];
                            }
                            // Caches the value or the sentinel; getSessionTimeOut,
                            // GetReplaceCharforInvalidFileNameChar and GetSkipNodeListForPreview
                            // later overwrite the same key with a typed value.
                            CacheImpl.Add(settingName, (objSetting != null) ? objSetting : nullStr, CacheImpl.CacheEntity.CACHE_Entity_STATIC);
                            log.DebugLvl("dmSetting::GetSetting", EvDebugDM2Wrapper.DEBUG_LEVEL1,
                                          " Adding setting [{0}] with value [{1}] to cache ", settingName, (objSetting != null) ? objSetting : "Null value");
                        }
                        catch(Exception e)
                        {
                            // Nothing is cached on failure, so the next call queries again.
                            log.logException("dmSetting::GetSetting", e);
                            objSetting = null;
                        }                         
                    }
                    else
                    {
                        log.DebugLvl("dmSetting::GetSetting", EvDebugDM2Wrapper.DEBUG_LEVEL2, "Input Setting Name is empty.");
                    }
                }
                else
                {
                    // Maps the cached sentinel back to null; any other cached object, including
                    // typed values stored by the static helpers, is returned unchanged.
                    if (objSetting != null && objSetting.ToString().Equals(nullStr))
                        objSetting = null;
                }
            }
            return objSetting;
        }

        /// <summary>
        /// Gets the configured restore offset sync option.
        /// </summary>
        /// <returns> RESTORE_OFFSET_SYNC_OPTION </returns>
        public static EDMRestoreOffsetSyncOption GetRestoreOffsetSyncOption()
        {
            // A missing setting or a string Enum.TryParse rejects (the match is case-sensitive
            // here) gives SYNC_NEVER; Enum.TryParse also accepts numeric strings, even ones with
            // no named member.
            object objSetting = (new dmSetting()).GetSetting(EDMSetting.RESTORE_OFFSET_SYNC_OPTION.ToString());
            EDMRestoreOffsetSyncOption option = EDMRestoreOffsetSyncOption.SYNC_NEVER;
            if (objSetting != null)
            {
                if (!Enum.TryParse(Convert.ToString(objSetting), out option))
                {
                    option = EDMRestoreOffsetSyncOption.SYNC_NEVER;
                }
            }

            return option;
        }

        /// <summary>
        /// Tells whether the restore offset sync option is set to anything other than SYNC_NEVER.
        /// </summary>
        /// <returns> true or false </returns>
        public static bool isOffsetSyncNeeded()
        {
            // Parses exactly as GetRestoreOffsetSyncOption does, so a missing or unparsable
            // setting reports false.
            object objSetting = (new dmSetting()).GetSetting(EDMSetting.RESTORE_OFFSET_SYNC_OPTION.ToString());
            EDMRestoreOffsetSyncOption option = EDMRestoreOffsetSyncOption.SYNC_NEVER;
            if (objSetting != null)
            {
                if (!Enum.TryParse(Convert.ToString(objSetting), out option))
                {
                    option = EDMRestoreOffsetSyncOption.SYNC_NEVER;
                }
            }

            return (!((option == EDMRestoreOffsetSyncOption.SYNC_NEVER)));
        }

        public DataTable SelectAll()
       {
            // Not cached: each call goes to sqlSetting with a null name list.
            return (new sqlSetting(this)).Select(null);
       }

       public bool Save(DbConnection conn)
       {
           sqlSetting ss = new sqlSetting(this);
           // Inserts this instance's values on the caller's connection; this method does not
           // itself update any entry GetSetting has cached for the same name.
           return ss.Insert(conn);
       }

       public bool Delete(DbConnection conn)
       {
           sqlSetting ss = new sqlSetting(this);
           // Deletes on the caller's connection and, as with Save, leaves any cached value for the
           // name untouched here.
           return ss.Delete(conn);
       }
    }
}
