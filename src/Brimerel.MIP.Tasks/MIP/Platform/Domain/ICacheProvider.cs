/*
 * A cache addressed by string or Guid keys. With clone left true, tests expect both stored and
 * returned values to be copies, so later edits on either side don't reach the cache.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System;
    using System.Collections.Generic;

    public interface ICacheProvider
    {
        int CacheDuration { get; set; }

        bool Get<T>(string key, out T value, bool clone = true);

        void Set<T>(string key, T value, bool clone = true);

        void Set<T>(string key, T value, int duration, bool clone = true);

        void Clear(string key);

        IEnumerable<KeyValuePair<string, object>> GetAll(bool clone = true);

        bool Get<T>(Guid key, out T value, bool clone = true);

        void Set<T>(Guid key, T value, bool clone = true);

        void Set<T>(Guid key, T value, int duration, bool clone = true);

        void Clear(Guid key);

        void ClearAll();

        bool HasKey(Guid key);

        bool HasKey(string key);

        /// <summary>
        /// In DictionaryCache, Lock(id) and Lock(id.ToString()) return the same object, and
        /// different ids return different objects.
        /// </summary>
        object Lock(Guid id);

        object Lock(string id);
    }
}
