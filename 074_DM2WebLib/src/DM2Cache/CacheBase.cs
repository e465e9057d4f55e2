using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Caching;
using DM2WebLib.Utils;


namespace DM2WebLib.DM2Cache
{
    /// <summary>
    /// CacheBase class implements the caching methods based on .net caching capabilities.
    /// Use ASP.NET Cache which has Lot of important uses such as
    /// 1) Automatic removal of items based on expiration (absolute/sliding)
    /// 2) File, Folder and key based expiration
    /// 3) Call back funtionality when an item is removed from the cache
    /// 4) Automatic removal of items when memory limit is reached.
    /// 5) Thread safe and locking is to be provided by the users.
    /// </summary>
    public abstract class CacheBase
    {
        /// <summary>
        /// Reads the configured time once and keeps it; a zero or negative setting is read again on
        /// every access.
        /// </summary>
        private static int ExpirationTime
        {
            get
            {
                if (expirationTime <= 0)
                {
                    expirationTime = dmConf.GetExpirationTimeInSec();
                }
                return expirationTime;
            }
        }

        /// <summary>
        /// One lock shared by every CacheBase subclass, so all cache calls across them serialise
        /// writes.
        /// </summary>
        private static readonly ReaderWriterLockSlim lockObj = new ReaderWriterLockSlim();

        /// <summary>
        /// Cache object
        /// </summary>
        private static System.Web.Caching.Cache m_cache = null;
        /// <summary>
        /// Time in s to keep the item in cache.
        /// </summary>
        private static int expirationTime = 0;
        /// <summary>
        /// Gets the current cache
        /// </summary>
        private static System.Web.Caching.Cache cache
        {
            get
            {
                if (m_cache == null)
                {
                    // HttpRuntime.Cache is process-wide, so every subclass shares one store and
                    // keys must not collide.
                    m_cache = System.Web.HttpRuntime.Cache;
                }

                return m_cache;
            }
        }

        /// <summary>
        /// Adds the object to the cache.
        /// Nobody explicitly removes it from the cache unless it is removed by the system
        /// due to memory pressure.
        /// </summary>
        /// <param name="key">Key to identify cached item</param>
        /// <param name="value">Value to be cached</param>
        protected static void AddWithNoExpiration(string key, object value)
        {
            if (!string.IsNullOrWhiteSpace(key) && (value != null))
            {
                using (ReadWriterLockMgr lockMgr = new ReadWriterLockMgr(lockObj))
                {
                    lockMgr.WriteLock();
                    // Insert with no expiry or dependency, so the item stays until removed or
                    // evicted under memory pressure.
                    cache.Insert(GetKey(key), value);
                }
            }
        }

        /// <summary>
        /// This functions adds to the cache by defining for how much time the item 
        /// has to exist in the cache.
        /// </summary>
        /// <param name="key">Key to identify cached item.</param>
        /// <param name="value">Value to be cached .</param>
        protected static void Add(string key, object value)
        {
            // Passing neither expiry makes the main Add apply the configured sliding expiration
            // instead.
            Add(key, value, null, System.Web.Caching.Cache.NoAbsoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration,
                    System.Web.Caching.CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// This Add function is used when depenedents of a cached item 
        /// have to be monitored for change.
        /// </summary>
        /// <param name="key">Key to identify cached item.</param>
        /// <param name="value">Value to be cached .</param>
        /// <param name="dependencies">List of dependents of cached item that should be monitored for change .</param>
        protected static void Add(string key, object value, System.Web.Caching.CacheDependency dependencies)
        {
            Add(key, value, dependencies, System.Web.Caching.Cache.NoAbsoluteExpiration,
                            System.Web.Caching.Cache.NoSlidingExpiration,
                            System.Web.Caching.CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// This Add function is used to cache like other Add functions 
        /// and set the expiration interval from the current time (duration).
        /// </summary>
        /// <param name="key">Key to identify cached item.</param>
        /// <param name="value">Value to be cached .</param>
        /// <param name="dependencies">List of dependents of cached item that should be monitored for change .</param>
        /// <param name="slidingExpirationInSeconds">Duration after which the item should be removed. Uses SlidingExpiration. (if set to 0, the item is not removed)</param>
        protected static void Add(string key, object value, System.Web.Caching.CacheDependency dependencies,
                                  int slidingExpirationInSeconds)
        {
            // Zero or negative seconds become NoSlidingExpiration, which again falls back to the
            // configured time.
            Add(key, value, dependencies, System.Web.Caching.Cache.NoAbsoluteExpiration,
                            (slidingExpirationInSeconds > 0) ? TimeSpan.FromSeconds(slidingExpirationInSeconds) : System.Web.Caching.Cache.NoSlidingExpiration,
                            System.Web.Caching.CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// This function adds the time passed as an absolute expiration parameter.
        /// This parameter allows us to specify a fixed time on which our cached 
        /// item will expire.
        /// </summary>
        /// <param name="key">Key to identify cached item.</param>
        /// <param name="value">Value to be cached .</param>
        /// <param name="dependencies">List of dependents of cached item that should be monitored for change .</param>
        /// <param name="absoluteExpiration">Time at which the cached item should expire.This has to be DateTime</param>
        /// <param name="slidingExpiration">Time in seconds.This is the duration from the 
        /// last access time at which the cached item must expire.</param>
        /// <param name="priority">The priority of the cached item compared to other cached objects.</param>
        /// <param name="onRemoveCallback"> Delegate that contains information about the method to be called 
        /// when cached item is removed.</param>
        protected static void Add(string key, object value, System.Web.Caching.CacheDependency dependencies,
                                    DateTime absoluteExpiration, TimeSpan slidingExpiration,
                                    System.Web.Caching.CacheItemPriority priority,
                                    System.Web.Caching.CacheItemRemovedCallback onRemoveCallback)
        {
            string methodName = "CacheBase:Add";

            try
            {
                // Null value or blank key is logged at level 2 and skipped without error.
                if (string.IsNullOrWhiteSpace(key) || (value == null))
                {
                    LogUtil.getLogger().DebugLvl(methodName, 2, " Either key or value is null. key : [{0}], value : [{1}] ", string.IsNullOrWhiteSpace(key) ? "NULL" : key,
                    (value == null) ? "NULL" : "Valid object");
                    return;
                }

                // Neither expiry set: use the configured sliding time, e.g. 600 s keeps an item
                // while it is read at least every 10 minutes.
                if ((slidingExpiration == System.Web.Caching.Cache.NoSlidingExpiration) &&
                    (absoluteExpiration == System.Web.Caching.Cache.NoAbsoluteExpiration))
                {
                    absoluteExpiration = System.Web.Caching.Cache.NoAbsoluteExpiration;
                    slidingExpiration = TimeSpan.FromSeconds(ExpirationTime);
                }
                else if ((slidingExpiration != System.Web.Caching.Cache.NoSlidingExpiration) &&
                         (absoluteExpiration != System.Web.Caching.Cache.NoAbsoluteExpiration))
                {
                    absoluteExpiration = System.Web.Caching.Cache.NoAbsoluteExpiration;
                    slidingExpiration = TimeSpan.FromSeconds(ExpirationTime);
                }
                else if ((slidingExpiration != System.Web.Caching.Cache.NoSlidingExpiration) &&
                         ((slidingExpiration < TimeSpan.Zero) ||
                          (slidingExpiration > TimeSpan.FromDays(365.0f))))
                {
                    absoluteExpiration = System.Web.Caching.Cache.NoAbsoluteExpiration;
                    slidingExpiration = TimeSpan.FromSeconds(ExpirationTime);
                }

                // Default callback logs every removal with its reason.
                if (onRemoveCallback == null)
                    onRemoveCallback = new System.Web.Caching.CacheItemRemovedCallback(RemoveCallBack);

                using (ReadWriterLockMgr lockMgr = new ReadWriterLockMgr(lockObj))
                {

                    lockMgr.WriteLock();

                    // Keys are lowercased so lookups ignore case; Get, Remove and isExists apply
                    // the same rule.
                    key = GetKey(key);

                    // dont need to do this check if log level is not even debug
                    if (LogUtil.getLogger().GetLogLevel() >= 5)
                    {
                        // Extra lookup is done only at debug level 5 or higher so it costs nothing
                        // normally.
                        if (cache.Get(key) != null)
                        {
                            LogUtil.getLogger().DebugLvl(methodName, 5, " Overwriting the existing Key - [{0}] ", key);
                        }
                        else
                        {
                            LogUtil.getLogger().DebugLvl(methodName, 5, " Adding new key - [{0}] ", key);
                        }
                    }

                    // Insert replaces any existing item with the same key.
                    cache.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers cannot tell whether the item was
                // stored.
                LogUtil.getLogger().logException(methodName, ex);
            }
        }


        /// <summary>
        /// This function retrieves the object from the cache.Returns null if the object is not found.
        /// </summary>
        /// <param name="key">Key to identify cached item</param>
        /// <returns>The cached item</returns>
        protected static object Get(string key)
        {
            // Blank keys return null, the same result as a miss.
            if (!string.IsNullOrWhiteSpace(key))
            {
                using (ReadWriterLockMgr lockMgr = new ReadWriterLockMgr(lockObj))
                {
                    lockMgr.ReadLock();
                    return cache.Get(GetKey(key));
                }
            }

            return null;
        }

        /// <summary>
        /// Remove the item from the cache if the key passed is present in the cache.
        /// </summary>
        /// <param name="key">Key to identify cached item</param>
        /// <returns>The cached item that is being removed.</returns>
        protected static object Remove(string key)
        {
            object removedObj = null;

            if (!string.IsNullOrWhiteSpace(key))
            {
                using (ReadWriterLockMgr lockMgr = new ReadWriterLockMgr(lockObj))
                {
                    lockMgr.WriteLock();

                    removedObj = cache.Remove(GetKey(key));
                }
            }

            return removedObj;
        }

        /// <summary>
        /// This functions is used to identify whether the specific key exists in cache.
        /// </summary>
        /// <param name="key">Key to be examined for existence</param>
        /// <returns>True if the particular key is present , else returns false.</returns>
        protected static bool isExists(string key)
        {
            if (!string.IsNullOrWhiteSpace(key))
            {
                using (ReadWriterLockMgr lockMgr = new ReadWriterLockMgr(lockObj))
                {
                    lockMgr.ReadLock();
                    // A stored null is impossible because Add rejects null values, so non-null
                    // means present.
                    return ((cache.Get(GetKey(key)) != null) ? true : false);
                }
            }

            return false;
        }

        /// <summary>
        /// Provides the call back function besed on the parameters given.This will be called whenever an item is removed from the cache.
        /// </summary>
        /// <param name="key">Key of the cached item being removed</param>
        /// <param name="value">Value of the cached item being removed</param>
        /// <param name="reason">Reason that the cached item was removed</param>
        private static void RemoveCallBack(string key, object value, CacheItemRemovedReason reason)
        {
            LogUtil.getLogger().DebugLvl("Cache:RemoveCallBack", 2, " Removed Key - [{0}] for reason [{1}]", key, reason.ToString());
        }

        protected static string GetKey(string key)
        {
            // Blank keys map to the empty string.
            return ((string.IsNullOrWhiteSpace(key) ? string.Empty : key.ToLower()));
        }

    }
}
