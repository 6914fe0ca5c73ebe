/*
 * In-process cache whose entries live in one ConcurrentDictionary shared by every DictionaryCache
 * instance in the process, so all instances read and write the same entries. Guid overloads
 * forward to the string overloads using the Guid's string form. When clone is true, values are
 * copied on the way in and again on the way out through the base GetCopy. No expiry is applied, so
 * entries stay until Clear or ClearAll removes them.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Cache
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Brimerel.MIP.Platform.Domain;

    public class DictionaryCache : CacheProvider<ConcurrentDictionary<string, Lazy<object>>>
    {
        public DictionaryCache(IEntityCopier copier) : base(copier)
        {
        }

        public override bool Get<T>(Guid key, out T value, bool clone = true)
        {
            return Get<T>(key.ToString(), out value, clone);
        }

        public override bool Get<T>(string key, out T value, bool clone = true)
        {
            try
            {
                // The check and the indexer read are separate steps, so a concurrent removal
                // between them makes the indexer throw; the catch then turns that into a false
                // result.
                if (!Cache.ContainsKey(key))
                {
                    value = default(T);
                    return false;
                }
                // If the stored object is not a T the cast throws, and the catch returns false
                // with value set to default(T).
                value = (T)this.Cache[key].Value;
                value = clone ? this.GetCopy<T>(value) : value;
            }
            catch
            {
                value = default(T);
                return false;
            }

            return true;
        }

        public override void Set<T>(Guid key, T value, bool clone = true)
        {
            Set<T>(key.ToString(), value, CacheDuration, clone);
        }

        public override void Set<T>(string key, T value, bool clone = true)
        {
            Set<T>(key, value, CacheDuration, clone);
        }

        public override void Set<T>(Guid key, T value, int duration, bool clone = true)
        {
            Set<T>(key.ToString(), value, duration, clone);
        }

        public override void Set<T>(string key, T value, int duration, bool clone = true)
        {
            // The copy is made before storing, so the cache does not hold the object the caller
            // passed in.
            T cacheItem = clone ? this.GetCopy<T>(value) : value;
            // Each entry is wrapped in a Lazy that only returns the value already computed; an
            // existing key is replaced with a new wrapper.
            Cache.AddOrUpdate(key,
               new Lazy<object>(() => cacheItem),
               (k, l) => new Lazy<object>(() => cacheItem));
            //Not currently invalidating cache entries based on cacheDuration parameter
        }

        public override void Clear(Guid key)
        {
            Clear(key.ToString());
        }

        public override void Clear(string key)
        {

            Lazy<object> result;
            // TryRemove on a key that is not present changes nothing and does not throw.
            Cache.TryRemove(key, out result);
        }

        public override void ClearAll()
        {
            // Empties the process-wide dictionary, so every DictionaryCache instance loses its
            // entries.
            this.Cache.Clear();
        }

        public override IEnumerable<KeyValuePair<string, object>> GetAll(bool clone = true)
        {
            // Every value is copied whatever the clone argument says, and because GetCopy is
            // called with object, Entity values take the Copy(false) path; ToList takes a snapshot
            // of the entries.
            return this.Cache
                .Select(kvp => new KeyValuePair<string, object>(kvp.Key, GetCopy<object>(kvp.Value.Value)))
                .ToList();
        }

        public override bool HasKey(Guid key)
        {
            return HasKey(key.ToString());
        }

        public override bool HasKey(string key)
        {
            return this.Cache.ContainsKey(key);
        }

        protected override ConcurrentDictionary<string, Lazy<object>> InitCache()
        {
            // Returns the shared instance rather than a new dictionary, which is why all instances
            // see the same entries.
            return SingletonWrapper.Instance;
        }

        protected class SingletonWrapper
        {
            private SingletonWrapper()
            {
            }

            /// <summary>
            /// Lazy creates the dictionary once, on first use, in a thread-safe way.
            /// </summary>
            private static readonly Lazy<ConcurrentDictionary<string, Lazy<object>>> CacheInstance =
                new Lazy<ConcurrentDictionary<string, Lazy<object>>>(() => new ConcurrentDictionary<string, Lazy<object>>());

            public static ConcurrentDictionary<string, Lazy<object>> Instance
            {
                get
                {
                    return CacheInstance.Value;
                }
            }
        }
    }
}
