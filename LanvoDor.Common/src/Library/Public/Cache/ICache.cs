using System;

namespace LanvoDor.Common.Library.Public.Cache
{
    public interface ICache
    {
        /// <summary>
        /// Null when the key was never stored or its entry has expired.
        /// </summary>
        CacheObject Get(string key);

        /// <summary>
        /// Stores the object under its key, replacing what was there; it expires after
        /// expiryTime, or never when expiryTime is null.
        /// </summary>
        void Add(CacheObject cacheObject, TimeSpan? expiryTime);
    }
}
