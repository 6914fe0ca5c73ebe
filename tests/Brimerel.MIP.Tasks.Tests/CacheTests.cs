/*
 * Checks the cache implementations against the ICacheProvider contract. Each theory runs once for
 * DictionaryCache and once for MemCache, built by reflection with a copier that counts its calls.
 * Keys carry the type name, so the keys of the two runs differ.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimerel.MIP.Platform.Common;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.Platform.SharedComponents.Cache;
    using Xunit;

    public class CacheTests
    {
        /// <summary>
        /// Copies entities through a JSON round trip and counts how often it is called, so tests
        /// can tell when the cache used it.
        /// </summary>
        private class Copier : IEntityCopier
        {
            public int Calls { get; private set; }

            public Entity Copy(Entity entity)
            {
                Calls++;
                return entity.Copy(false);
            }
        }

        private static ICacheProvider Create(Type type, Copier copier)
        {
            // The cache type needs a public constructor that accepts the copier, or CreateInstance
            // throws.
            return (ICacheProvider)Activator.CreateInstance(type, copier);
        }

        [Theory]
        [InlineData(typeof(DictionaryCache))]
        [InlineData(typeof(MemCache))]
        public void GetReturnsACopyOfTheValueThatWasSet(Type type)
        {
            var cache = Create(type, new Copier());
            var key = type.Name + "-copy";
            var value = new List<string> { "a" };

            // The stored value is ["a"]. Adding "b" to the original and "c" to the returned list
            // must change neither copy, so the second Get still yields ["a"].
            cache.Set(key, value);
            value.Add("b");
            Assert.True(cache.Get(key, out List<string> got));
            got.Add("c");

            Assert.True(cache.Get(key, out got));
            Assert.Equal(new[] { "a" }, got);
            // A key that was never set makes Get return false.
            Assert.False(cache.Get(type.Name + "-missing", out got));
        }

        [Theory]
        [InlineData(typeof(DictionaryCache))]
        [InlineData(typeof(MemCache))]
        public void EntityIsCopiedThroughTheCopier(Type type)
        {
            var copier = new Copier();
            var cache = Create(type, copier);
            var user = new User { Name = "reader", Rights = new List<Activity> { Activity.ReadSettings } };

            cache.Set(type.Name + "-user", user);
            cache.Get(type.Name + "-user", out User got);

            // One copy is made when the user is stored and one when it is read, so the count is 2
            // and got is a different object with equal contents.
            Assert.Equal(2, copier.Calls);
            Assert.NotSame(user, got);
            Assert.Equal(("reader", Activity.ReadSettings), (got.Name, got.Rights.Single()));
        }

        [Theory]
        [InlineData(typeof(DictionaryCache))]
        [InlineData(typeof(MemCache))]
        public void ClearRemovesOneKeyAndClearAllEvery(Type type)
        {
            var cache = Create(type, new Copier());
            cache.Set(type.Name + "-a", "first");
            cache.Set(type.Name + "-b", "second");

            // GetAll yields key/value pairs whose values are typed object.
            Assert.Contains(new KeyValuePair<string, object>(type.Name + "-b", "second"), cache.GetAll());
            cache.Clear(type.Name + "-a");
            Assert.False(cache.HasKey(type.Name + "-a"));
            Assert.True(cache.HasKey(type.Name + "-b"));
            cache.ClearAll();
            Assert.False(cache.HasKey(type.Name + "-b"));
            Assert.Empty(cache.GetAll());
        }

        [Fact]
        public void NoCacheKeepsValuesUntilCleared()
        {
            // NoCache still keeps values: a second Set replaces the first, so Get yields 2, and
            // after Clear, Get returns false.
            var cache = new NoCache(new Copier());
            Assert.False(cache.HasKey("a"));
            cache.Set("a", 1);
            cache.Set("a", 2);

            Assert.True(cache.HasKey("a"));
            Assert.True(cache.Get("a", out int a));
            Assert.Equal(2, a);
            cache.Clear("a");
            Assert.False(cache.Get("a", out a));
        }

        [Fact]
        public void LockGivesOneObjectPerKey()
        {
            var cache = new DictionaryCache(new Copier());
            var id = Guid.NewGuid();

            // A Guid and its string form share one lock object, while a new Guid gets its own.
            Assert.Same(cache.Lock(id), cache.Lock(id.ToString()));
            Assert.NotSame(cache.Lock(id), cache.Lock(Guid.NewGuid()));
        }
    }
}
