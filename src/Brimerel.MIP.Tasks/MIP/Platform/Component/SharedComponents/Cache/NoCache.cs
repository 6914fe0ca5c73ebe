/*
 * Pass-through provider holding values in a plain Dictionary owned by each instance, so separate
 * NoCache objects never share entries. Values are stored and returned as given, with no copying,
 * and the clone and duration arguments are ignored. There is no locking and no catch around casts,
 * unlike the other providers.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Linq;
    using Brimerel.MIP.Platform.Domain;

    public class NoCache : CacheProvider<Dictionary<string, object>>
    {
        public NoCache(IEntityCopier copier) : base(copier)
        {
        }

        public override bool Get<T>(string key, out T value, bool clone = true)
        {
            object result;
            // The return value comes from TryGetValue, so a key stored with null gives true with
            // value default(T).
            var retVal = this.Cache.TryGetValue(key, out result);
            // A stored value of another type makes the cast throw; nothing catches the exception
            // here.
            value = result != null ? (T)result : default(T);
            return retVal;
        }

        public override void Set<T>(string key, T value, bool clone = true)
        {
            Set<T>(key, value, CacheDuration, clone);
        }

        public override void Set<T>(string key, T value, int duration, bool clone = true)
        {
            // The reference is stored as given, and a value already stored under the key is
            // replaced.
            this.Cache[key] = value;
        }

        public override void Clear(string key)
        {
            // Empties the whole dictionary rather than removing only the given key.
            this.Cache.Clear();
        }

        public override IEnumerable<KeyValuePair<string, object>> GetAll(bool clone = true)
        {
            // Returns a list snapshot of the stored references, not copies.
            return this.Cache
                .Select(kvp => new KeyValuePair<string, object>(kvp.Key, kvp.Value))
                .ToList();
        }

        public override bool Get<T>(Guid key, out T value, bool clone = true)
        {
            return Get<T>(key.ToString(), out value, clone);
        }

        public override void Set<T>(Guid key, T value, bool clone = true)
        {
            Set<T>(key.ToString(), value, clone);
        }

        public override void Set<T>(Guid key, T value, int duration, bool clone =true)
        {
            Set<T>(key.ToString(), value, duration, clone);
        }

        public override void Clear(Guid key)
        {
            Clear(key.ToString());
        }

        public override void ClearAll()
        {
            this.Cache.Clear();
        }

        public override bool HasKey(Guid key)
        {
            return HasKey(key.ToString());
        }

        public override bool HasKey(string key)
        {
            return this.Cache.ContainsKey(key);
        }

        protected override Dictionary<string, object> InitCache()
        {
            // Each instance gets a new dictionary, unlike the shared singleton stores.
            return new Dictionary<string, object>();
        }
    }
}
