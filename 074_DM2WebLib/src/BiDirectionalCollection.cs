/*
 * Stores key/value pairs in a list that allows duplicate keys and values and can be searched from
 * either side. Each lookup is a linear scan using Equals. The single-result getters return the
 * first match in insertion order, or the type's default when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace DM2WebLib
{
    public class BiDirectionalCollection<TKey, TValue> : List<KeyValuePair<TKey, TValue> >
    {
        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public List<KeyValuePair<TKey, TValue> > FindByKey(TKey key)
        {
            // Calls Equals on each stored key, so a stored pair with a null key throws
            // NullReferenceException here.
            return FindAll(item => item.Key.Equals(key));
        }

        public TValue getByKey(TKey key)
        {
            List<KeyValuePair<TKey, TValue> > found = FindByKey(key);

            return ((found != null && found.Count >0) ? found[0].Value : default(TValue));
        }

        public List<KeyValuePair<TKey, TValue> > FindByValue(TValue value)
        {
            return FindAll(item => item.Value.Equals(value));
        }

        public TKey getByValue(TValue value)
        {
            List<KeyValuePair<TKey, TValue> > found = FindByValue(value);

            return ((found != null && found.Count >0) ? found[0].Key : default(TKey));
        }
    }
}
