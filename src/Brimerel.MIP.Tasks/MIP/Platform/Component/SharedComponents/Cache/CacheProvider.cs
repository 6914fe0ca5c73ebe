/*
 * Abstract base for the key-value caches, holding the shared settings, per-key lock objects and
 * value copying that every backing store uses. The constructors set CacheDuration and Copier and
 * then call the subclass's InitCache to obtain the store, which is exposed to subclasses as Cache.
 * Subclasses implement every Get, Set, Clear, GetAll and HasKey member against that store and call
 * GetCopy when a value must be copied. Lock gives callers one shared object per key to synchronise
 * on.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Cache
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime.Caching;
    using Brimerel.MIP.Platform.Common;
    using Brimerel.MIP.Platform.Domain;

    public abstract class CacheProvider<TCache> : ICacheProvider
    {
        /// <summary>
        /// Applies only through the one-argument constructor; the two-argument constructor or a
        /// later write to CacheDuration replaces it.
        /// </summary>
        readonly int _defaultCacheDurationInMinutes = 30;

        public CacheProvider(IEntityCopier copier)
        {
            CacheDuration = _defaultCacheDurationInMinutes;
            Copier = copier;
            // InitCache runs last, after CacheDuration and Copier have been assigned.
            this.Cache = InitCache();
        }

        public CacheProvider(int durationInMinutes, IEntityCopier copier)
        {
            CacheDuration = durationInMinutes;
            Copier = copier;
            this.Cache = InitCache();
        }

        /// <summary>
        /// Holds one lock object per key string; nothing in this class removes entries, so the set
        /// only grows.
        /// </summary>
        private ConcurrentDictionary<string, object> _lockObjects = new ConcurrentDictionary<string, object>();

        public int CacheDuration
        {
            get;
            set;
        }

        protected TCache Cache
        {
            get;
            private set;
        }

        protected IEntityCopier Copier
        {
            get;
            private set;
        }

        public abstract bool Get<T>(string key, out T value, bool clone = true);

        public abstract void Set<T>(string key, T value, bool clone = true);

        public abstract void Set<T>(string key, T value, int duration, bool clone = true);

        public abstract void Clear(string key);

        public abstract IEnumerable<KeyValuePair<string, object>> GetAll(bool clone = true);

        public abstract bool Get<T>(Guid key, out T value, bool clone = true);

        public abstract void Set<T>(Guid key, T value, bool clone = true);

        public abstract void Set<T>(Guid key, T value, int duration, bool clone = true);

        public abstract void Clear(Guid key);

        public abstract void ClearAll();

        public abstract bool HasKey(Guid key);
        public abstract bool HasKey(string key);

        public object Lock(Guid id){
            // Uses the Guid's string form, so a Guid and its string text share the same lock
            // object.
            return Lock(id.ToString());
        }

        public object Lock(string id){
            // GetOrAdd returns the object already stored for an id, so every caller asking for the
            // same id gets the same instance to lock on.
            return this._lockObjects.GetOrAdd(id, new object());
        }

        protected abstract TCache InitCache();

        protected T GetCopy<T>(T value)
        {
            // The test uses the compile-time type T, not the runtime type, so an Entity passed as
            // object (as in GetCopy<object>) skips the Copier and takes the Copy(false) path
            // below.
            if (typeof(Entity).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)Copier.Copy((Entity)(object)value);
            }

            return value.Copy(false);
        }
    }
}
