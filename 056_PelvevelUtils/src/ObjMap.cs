/*---------------------------------------------------
* File:     ObjMap.cs

* Description : 
	This file contains the declaration of Class ObjectMap which provides a wrapper over Dictionary class
* APIs:

* ObjectMap obj = ObjectMap.Instance();
*       To get the instance of the singleton class ObjectMap
 
* void ObjectMap.InsertItem(string key, Object obj);
* void ObjectMap.InsertItem(string key, Container obj);
*       To insert an object(obj) with a Unique string(key).
*       Items that are not used for 20 mins are evicted by a periodic cleanup.

*  Object ObjectMap.GetItem(string key)
*       To Get an item that was inserted earlier.
 
* void ObjectMap.RemoveItem(string key)
*       To Remove an item that was inserted earlier.
 
* ICollection<string> ObjectMap.GetItems()
*       To get the keys of all the items inserted.

---------------------------------------------------*/
using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;


namespace Pelvevel.Utils
{
    public class ObjectMap
    {
        
        static private object _instance_lock_ = new Object();
        static private ObjectMap _instance_;
        //The Actual map for holding all the objects
        Dictionary<string, Container> map;
        //Timer for removing the objections from the map beyond a time limit
        Timer objectTimeoutNotifier;

        /// <summary>
        /// Returns the singleton instance of the class
        /// </summary>
        /// <returns></returns>
        public static ObjectMap Instance()
        {
            // The outer null check skips the lock once the instance exists; the inner check under
            // the lock stops two first callers from each creating a map.
            if (_instance_ == null)
            {
                lock (_instance_lock_)
                {
                    if (_instance_ == null)
                        _instance_ = new ObjectMap();
                }
            }
            return _instance_;
        }
       
        /// <summary>
        /// Private constructor that should never be called explicitly
        /// which get called during the instance() call the very first time
        /// </summary>
        private ObjectMap()
        {
            // One map and one timer per process, because the constructor runs only once through
            // Instance().
            map = new Dictionary<string, Container>();
            //Lets check every 20 mins (1,200,000 miliseconds) if any object is inactive for more than 20 mins.
            objectTimeoutNotifier = new Timer(1200000);
            // AutoReset makes the timer fire every 20 minutes, not just once, so eviction keeps
            // running for the life of the process.
            objectTimeoutNotifier.AutoReset = true;
            // The handler runs on a thread-pool thread, so every access to map is made under lock
            // (map).
            objectTimeoutNotifier.Elapsed += new ElapsedEventHandler(this.ClearExpiredDictionaryItems);
            objectTimeoutNotifier.Enabled = true;
            objectTimeoutNotifier.Start();            
        }
        /// <summary>
        /// Public interface to store items in the dictionary. 
        /// The object is wrapped in a Container before it is stored.
        /// </summary>
        /// <param name="key">This is the key with which to get the stroed item, when needed</param>
        /// <param name="obj">Actual object to store in the dictionary</param>
        public void InsertItem(string key, Object obj)
        {
            if (String.IsNullOrEmpty(key))
                return;
            Container switchMyContainer = new Container(obj);
            InsertItem(key, switchMyContainer);
        }

        /// <summary>
        /// Public interface to store Container item in the dictionary. 
        /// The last used timestamp of the container is set to the current time.
        /// </summary>
        /// <param name="key">This is the key with which to get the stroed item, when needed.</param>
        /// <param name="paramContobj">Container holding the object to be inserted.</param>
        public void InsertItem(string key, Container paramContobj)
        {
            // Null keys and null containers are ignored silently, and no exception reaches the
            // caller.
            if (String.IsNullOrEmpty(key) || paramContobj == null)
                return;

            lock (map)
            {
                // The timestamp is set under the lock, so the sweep never sees the entry with an
                // old time. Inserting counts as a use and restarts the 20 minute idle window.
                paramContobj.LastUsedTimeStamp = System.DateTime.Now;
                // The indexer overwrites any existing entry with the same key, so a duplicate key
                // replaces the item without throwing.
                map[key] = paramContobj;
            }
        }

        /// <summary>
        /// Interface to remove an item from the dictionary when the caller must have released it.
        /// </summary>
        /// <param name="key">Item to be removed</param>
        public void RemoveItem(string key)
        {
            if (String.IsNullOrEmpty(key))
                return;

            lock (map)
            {
                // Removing a key that is missing does nothing.
                if (map != null && map.ContainsKey(key))
                    map.Remove(key);
            }
        }

        /// <summary>
        /// Get Data inside the container for the given key. Also update the last used timestamp for the kept container.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Object GetItem(string key)
        {
            // Null comes back both for a missing key and for a key stored with null Data, so
            // callers cannot tell the two apart.
            Object returnItem = null;

            if (String.IsNullOrEmpty(key))
                return returnItem;

            Container paramContainer = null;

            lock (map)
            {
                //if there is a item in the map, return it
                if (map.ContainsKey(key))
                {
                    paramContainer = map[key];
                    if(paramContainer != null)
                    {
                        // Reading counts as a use, so an item read at least once every 20 minutes
                        // is never evicted.
                        paramContainer.LastUsedTimeStamp = System.DateTime.Now;
                        map[key] = paramContainer;
                        returnItem = paramContainer.Data;
                    }
                }
            }
            return returnItem;
        }

        //Evict items from the dictionary which haven't been used in long time
        void ClearExpiredDictionaryItems(object sender, ElapsedEventArgs e)
        {
            // SignalTime is the local time of the timer tick. It is compared with
            // LastUsedTimeStamp, which InsertItem sets from DateTime.Now.
            DateTime currenttime = e.SignalTime;
            //A list of held references
            List<string> alreadyClearedItems = new List<string>();

            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            lock (map)
            {
                foreach(KeyValuePair<string, Container> entry in map)
                {
                    
                    // A value stored as null would throw here, but InsertItem never stores a null
                    // container.
                    TimeSpan t = currenttime - entry.Value.LastUsedTimeStamp;

                    //if it is been more than 20 mins since it was last used, evict it
                    if (t.TotalMilliseconds >= 1200000)
                        alreadyClearedItems.Add(entry.Key);
                }
            }

            //Now call remove on the keys
            foreach(String key in alreadyClearedItems)
            {
                // An item read or inserted again between the two locks is still removed, because
                // the key was picked from the earlier scan.
                lock (map)
                {
                    map.Remove(key);
                }
            }
        }

        public ICollection<string> GetItems()
        {
            // This returns null, not an empty collection, when nothing is stored, so callers must
            // check for null.
            lock (map)
            {
                if (map == null || map.Count < 1)
                    return null;

                // This is a copy of the keys taken under the lock, so later changes to the map
                // do not affect it.
                return map.Keys.ToList();
            }
        }
        
    }

    /// <summary>
    /// A container to hold the object inserted in teh Dictionary.
    /// Need for keeping track of the last time it was used. So that cleanup procedure can be
    /// run later
    /// </summary>
    public class Container
    {
        
        //Object to store in the map
        public Object Data { get; set; }
        //Last time this container was accessed ( can be insert or get  )
        internal DateTime LastUsedTimeStamp { get; set; }

        /// <summary>
        /// Constructor which initializes the LastUsedTimeInUTC
        /// </summary>
        /// <param name="obj"></param>
        public Container(Object obj)
        {
            this.Data = obj;
            // This is UTC, while the map stamps with local time. InsertItem overwrites it before
            // the item is stored, so the value only matters for a Container that is never
            // inserted.
            this.LastUsedTimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// The parameterless form stores a fresh placeholder object, so Data is never null for it.
        /// </summary>
        public Container() : this(new Object()) { }
    }
}
