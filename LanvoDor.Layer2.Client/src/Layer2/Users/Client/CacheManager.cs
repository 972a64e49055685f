/*
 * Stores and reads values in an IDistributedCache as JSON strings. It uses either a cache supplied
 * by the caller or a new in-memory one owned by this instance.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace LanvoDor.Layer2.Users.Client
{
    public class CacheManager : ICacheManager
    {
        private IDistributedCache _cache;

        public CacheManager(IDistributedCache cache)
        {
            this._cache = cache;
        }

        public CacheManager()
        {
            // Each parameterless construction makes its own memory cache, so separate instances
            // never see each other's entries.
            this._cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        }

        public async Task SetAsync(string keyname, Object value, TimeSpan expiration)
        {
            string toSet = JsonConvert.SerializeObject(value);
            // Expiration is absolute from the moment of writing; reads do not extend it.
            await _cache.SetStringAsync(keyname, toSet, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = expiration });
        }

        public async Task<T> GetAsync<T>(string keyname)
        {
            string value = await _cache.GetStringAsync(keyname);

            // A missing or empty entry yields default(T), which is null for the list and string
            // types the clients read.
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(value);
        }

        public async Task RemoveAsync(string key)
        {
            await this._cache.RemoveAsync(key);
        }
    }
}
