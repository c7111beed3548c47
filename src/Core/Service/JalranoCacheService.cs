/*
 * Wraps the injected IMemoryCache with string-keyed exist, get, set and remove calls; Startup
 * registers it as a singleton, so every consumer shares one cache. The Set overloads differ only
 * in expiry: none, a TimeSpan, or full entry options.
 */
using Jalrano;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;

namespace EvneZa.Core.Service
{
    public class JalranoCacheService : IService
    {
        private readonly IMemoryCache memoryCache;
        public JalranoCacheService(IMemoryCache memoryCache)
        {
            this.memoryCache = memoryCache;
        }

        public bool Exist(string key)
        {
            // A stored null is treated the same as a missing key.
            return memoryCache.Get(key) != null;
        }

        public T Get<T>(string key)
        {
            // A missing key gives default(T), for example null for a class.
            return memoryCache.Get<T>(key);
        }

        /// <summary>
        /// Entries set without an expiry stay until they are removed or evicted by the cache.
        /// </summary>
        public void Set<T>(string key, T entity) where T : class
        {
            memoryCache.Set(key, entity);
        }

        /// <summary>
        /// The TimeSpan is an absolute expiry measured from now, not a sliding one.
        /// </summary>
        public void Set<T>(string key, T entity, TimeSpan timeSpan) where T : class
        {
            memoryCache.Set(key, entity, timeSpan);
        }

        public void Set<T>(string key, T entity, MemoryCacheEntryOptions options) where T : class
        {
            memoryCache.Set(key, entity, options);
        }

        public void Remove(string key)
        {
            memoryCache.Remove(key);
        }

       
    }
}
