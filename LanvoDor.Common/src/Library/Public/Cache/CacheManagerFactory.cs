using System;
using Microsoft.Extensions.Caching.Memory;

namespace LanvoDor.Common.Library.Public.Cache
{
    /// <summary>
    /// Hands out the process's one in-memory cache.
    /// </summary>
    public static class CacheManagerFactory
    {
        /// <summary>
        /// Created once per process and shared by all callers, so all their keys share one space.
        /// </summary>
        private static readonly ICache _instance = new MemoryCacheManager();

        public static ICache GetInstance()
        {
            return _instance;
        }

        private sealed class MemoryCacheManager : ICache
        {
            private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

            public CacheObject Get(string key)
            {
                // A stored null value still counts as found.
                return _cache.TryGetValue(key, out var value) ? new CacheObject(key, value) : null;
            }

            public void Add(CacheObject cacheObject, TimeSpan? expiryTime)
            {
                var options = new MemoryCacheEntryOptions();
                if (expiryTime.HasValue)
                    options.AbsoluteExpirationRelativeToNow = expiryTime.Value > TimeSpan.Zero ? expiryTime.Value : TimeSpan.FromTicks(1);
                _cache.Set(cacheObject.Key, cacheObject.Value, options);
            }
        }
    }
}
