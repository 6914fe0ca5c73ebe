/*
 * Cache backed by a single MemoryCache named "MIP", shared by every MemCache instance in the
 * process. Each Set stores the value with an absolute expiry time in UTC, CacheDuration minutes
 * from now unless a duration is given. Guid keys use their string form. When clone is true, values
 * are copied through the base GetCopy on the way in and on the way out.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Linq;
    using Brimerel.MIP.Platform.Common;
    using Brimerel.MIP.Platform.Domain;
    using System.Runtime.Caching;

    public class MemCache : CacheProvider<MemoryCache>
    {
        public MemCache(IEntityCopier copier) : base(copier)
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
                // MemoryCache returns null for a missing or expired key, which is treated here as
                // a miss.
                if (this.Cache[key] == null)
                {
                    value = default(T);
                    return false;
                }
                // A cast to the wrong type throws, and the catch returns false with default(T).
                value = (T)this.Cache[key];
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
            T cacheItem = clone ? this.GetCopy<T>(value) : value;
            // The expiry is absolute, so reads do not extend it; a value set with duration 30
            // expires 30 minutes after this call.
            this.Cache.Set(key, cacheItem, DateTime.UtcNow.AddMinutes(duration));
        }

        public override void Clear(Guid key)
        {
            // Removes directly by the Guid's string form; the effect is the same as calling Clear
            // with that string.
            this.Cache.Remove(key.ToString());
        }

        public override void Clear(string key)
        {
            this.Cache.Remove(key);
        }

        public override void ClearAll()
        {
            // The entries are collected into a list first and then removed one by one, so an entry
            // added during the loop may remain.
            foreach (var item in this.Cache.ToList())
            {
                this.Cache.Remove(item.Key);
            }
        }

        public override IEnumerable<KeyValuePair<string, object>> GetAll(bool clone = true)
        {
            var data = this.Cache.ToList();

            if (clone)
            {
                // Clone here always uses Copy(false), even for Entity values, and never goes
                // through the Copier.
                return data
                .Select(kvp => new KeyValuePair<string, object>(kvp.Key, kvp.Value.Copy(false)))
                .ToList();
            }
            
            // Without clone, the list holds the stored objects themselves.
            return data;
        }
        public override bool HasKey(Guid key)
        {
            return HasKey(key.ToString());
        }

        public override bool HasKey(string key)
        {
            return this.Cache.Contains(key);
        }

        protected override MemoryCache InitCache()
        {
            return SingletonWrapper.Instance;
        }

        protected class SingletonWrapper
        {
            private SingletonWrapper()
            {
            }

            private static readonly Lazy<MemoryCache> CacheInstance =
                new Lazy<MemoryCache>(() => new MemoryCache("MIP"));

            public static MemoryCache Instance
            {
                get
                {
                    return CacheInstance.Value;
                }
            }
        }
    }
}
