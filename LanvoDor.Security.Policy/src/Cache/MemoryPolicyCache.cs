/*
 * Caches policies as XML strings in the shared cache from CacheManagerFactory, keyed by the string
 * form of the policy ID. Add serializes the policy and stores it with a lifetime that is read once
 * per process. Get deserializes a new object on each hit and treats incomplete entries as misses.
 */
using LanvoDor.Common.Config;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.Library.Public.Cache;
using LanvoDor.Security.Policy.Schema;
using System;

namespace LanvoDor.Security.Policy.Cache
{
    public class MemoryPolicyCache : IPolicyCache
    {
        private ICache memoryCache;
        /// <summary>
        /// Read from the PolicyCacheExpiration setting, so "00:30:00" gives 30 minutes; if reading
        /// or parsing throws, the one-hour default assigned first stays.
        /// </summary>
        private static TimeSpan _policyTimeStamp;

        static MemoryPolicyCache()
        {
            _policyTimeStamp = new TimeSpan(1, 0, 0);
            try
            {
                _policyTimeStamp = TimeSpan.Parse(ConfigManager.GetValue("PolicyCacheExpiration"));
            }
            catch
            {
            }
        }

        public MemoryPolicyCache()
        {
            memoryCache = CacheManagerFactory.GetInstance();
        }

        public void Add(Schema.Policy policy)
        {
            var policyCache = SerializerXml.SerializeObject(policy);
            memoryCache.Add(new CacheObject(policy.ID.ToString(), policyCache), _policyTimeStamp);
        }
        public Schema.Policy Get(Guid policyID)
        {
            var policyCache = memoryCache.Get(policyID.ToString());
            if (policyCache == null)
            {
                return null;
            }
            else
            {
                var policyMaped = SerializerXml.DeserializeObject<Schema.Policy>(policyCache.Value.ToString());
                // An entry that lacks an ID or a Name, or has a zero CategoryID, returns null, the
                // same as a missing key.
                if(policyMaped.ID == Guid.Empty || policyMaped.Name == null || policyMaped.CategoryID == 0)
                {
                    return null;
                }
                return policyMaped;
            }
        }
    }
}
