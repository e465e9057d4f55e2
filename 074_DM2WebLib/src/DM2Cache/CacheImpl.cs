using System;

namespace DM2WebLib.DM2Cache
{
    /// <summary>
    /// The console's cache. An item of an entity is kept under "entity:key" and expires after the
    /// entity's configured time (dmConf.GetExpirationTimeForCacheEntityInSec); STATIC items never
    /// expire; an item without entity takes the general expiration time.
    /// </summary>
    public class CacheImpl : CacheBase
    {
        public enum CacheEntity
        {
            CACHE_Entity_STATIC,
            Registry,
            AppSetting,
            CSDB,
            Security,
            LDAPInfo,
            LDAPMemberGrp,
            LDAPParentGrp,
            LDAPRIDGrp,
            UserGUID_7_0,
            CommcellGroup_7_0,
            CloudId_7_0
        }

        /// <summary>Format of the marker cached for a value known to be missing.</summary>
        public const string CACHE_NULL_STRING = "CACHE_NULL_{0}";

        public static new void Add(string key, object value)
        {
            CacheBase.Add(key, value);
        }

        public static void Add(string key, object value, CacheEntity entity)
        {
            if (entity == CacheEntity.CACHE_Entity_STATIC)
                AddWithNoExpiration(EntityKey(key, entity.ToString()), value);
            else
                CacheBase.Add(EntityKey(key, entity.ToString()), value, null, dmConf.GetExpirationTimeForCacheEntityInSec(entity.ToString()));
        }

        /// <summary>Keeps an item of a caller-named entity (a user's GUID, a lock name) for the general time.</summary>
        public static void AddToCustomEntity(string key, object value, string customEntity)
        {
            CacheBase.Add(EntityKey(key, customEntity), value);
        }

        public static new object Get(string key)
        {
            return CacheBase.Get(key);
        }

        public static object Get(string key, CacheEntity entity)
        {
            return CacheBase.Get(EntityKey(key, entity.ToString()));
        }

        public static object Get(string key, string customEntity)
        {
            return CacheBase.Get(EntityKey(key, customEntity));
        }

        public static new object Remove(string key)
        {
            return CacheBase.Remove(key);
        }

        public static object Remove(string key, CacheEntity entity)
        {
            return CacheBase.Remove(EntityKey(key, entity.ToString()));
        }

        private static string EntityKey(string key, string entity)
        {
            return string.IsNullOrWhiteSpace(key) ? key : entity + ":" + key;
        }
    }
}
