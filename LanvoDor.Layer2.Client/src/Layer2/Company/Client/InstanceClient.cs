/*
 * Client for the company-instance endpoints: it creates, looks up, renames, flags and deletes
 * instances through the API caller, and caches the user's instance list in the distributed cache
 * under a key built from the auth header. Each operation has an async method and a synchronous
 * wrapper that blocks on it. GetInstancesAsync is the only method that fills the list cache.
 * Creation, every update method and CleanCacheAsync remove that entry, so the next list read goes
 * back to the service. Different auth headers use separate cache entries.
 */
using LanvoDor.ApiUtils.Client;
using LanvoDor.CommonComponents.Client;
using LanvoDor.CommonComponents.Client.Instances;
using LanvoDor.CommonComponents.Client.Utils;
using LanvoDor.Layer2.Users.Client;
using LanvoDor.Platform.Layer2.Company.Schema;
using LanvoDor.Platform.Layer2.Company.Schema.Results;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvoDor.Layer2.Company.Client
{
    public class InstanceClient : BaseClient, IInstanceClient
    {
        #region Parameters

        /// <summary>
        /// Relative endpoint paths handed to the API caller; INSTANCEEP is also the root of the
        /// lookup, favorite, alias and pre-creation routes.
        /// </summary>
        private const string CMPEP = "api/Companies";
        private const string INSTANCEEP = "api/Instances";
        /// <summary>
        /// Prefix of the instance-list cache key: for an auth header h the key is "INS|h", and
        /// GetInstancesAsync stores "INS|h|App" beside it.
        /// </summary>
        private const string INSTKEYPREFFIX = "INS";

        #endregion Parameters

        public InstanceClient(IDistributedCache cache, IAPICaller apiCaller) : base(cache, apiCaller){}

        public InstanceClient(string host) : base(host){}

        #region CacheFunctions

        /// <summary>
        /// Drops only the list entry; the companion "|App" entry stays, but GetInstancesAsync
        /// refetches whenever the list entry is missing.
        /// </summary>
        public async Task CleanCacheAsync(string authHeader)
        {
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;
            await _chmgr.RemoveAsync(INSKEY);
        }

        /// <summary>
        /// Blocks the calling thread until the async removal finishes; Wait reports failures
        /// wrapped in an AggregateException.
        /// </summary>
        public void CleanCache(string authHeader)
        {
            CleanCacheAsync(authHeader).Wait();
        }

        #endregion CacheFunctions

        #region Create Instance Functions

        /// <summary>
        /// Synchronous wrapper; reading Result blocks until both creation requests finish.
        /// </summary>
        public InstanceCreationResult CreateInstance(string authHeader, Guid licenseServiceID, string rfc, string instanceName)
        {
            return CreateInstanceAsync(authHeader, licenseServiceID, rfc, instanceName).Result;
        }

        /// <summary>
        /// Creates the company first and then the instance, because the instance request needs the
        /// CompanyID and GrantedLicenseServiceID that the company response returns.
        /// </summary>
        public async Task<InstanceCreationResult> CreateInstanceAsync(string authHeader, Guid licenseServiceID, string rfc, string instanceName)
        {
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;
            var cmpResponse = await _restClient.PostAsync(CMPEP, new
            {
                rfc = rfc,
                licenseServiceID = licenseServiceID,
            }, authHeader);

            CompanyCreationResult cmpRes = await cmpResponse.ToAsync<CompanyCreationResult>();
            var insResponse = await _restClient.PostAsync(INSTANCEEP, new
            {
                name = instanceName,
                companyID = cmpRes.CompanyID,
                licenseServiceID = cmpRes.GrantedLicenseServiceID
            }, authHeader);

            // The instance response body is read as the new instance's Guid. The cached list is
            // removed only after both requests, so it is rebuilt on the next GetInstancesAsync.
            Guid insid = await insResponse.ToAsync<Guid>();
            await _chmgr.RemoveAsync(INSKEY);

            // LicenseServiceID in the result is the one the caller passed, while the instance
            // request used the granted one from the company response.
            return new InstanceCreationResult(cmpRes.CompanyID, insid, cmpRes.LicenseID, licenseServiceID);
        }

        public CreateIfNotExistsResult CreateInstanceIfNotExists(string authHeader, Guid licenseServiceID, string rfc,
            string instanceName)
        {
            return CreateInstanceIfNotExistsAsync(authHeader, licenseServiceID, rfc, instanceName).Result;
        }

        /// <summary>
        /// Looks the instance up by license service, rfc and name. A non-null match is returned
        /// with IsNewInstance false and nothing is created; otherwise CreateInstanceAsync runs and
        /// the result is marked new.
        /// </summary>
        public async Task<CreateIfNotExistsResult> CreateInstanceIfNotExistsAsync(string authHeader, Guid licenseServiceID,
            string rfc, string instanceName)
        {
            InstanceResult ins = await GetInstanceAsync(authHeader, licenseServiceID, rfc, instanceName);

            if (ins != null)
            {
                return new CreateIfNotExistsResult
                {
                    CompanyID = ins.CompanyID,
                    InstanceID = ins.ID,
                    LicenseID = ins.LicenseID,
                    LicenseServiceID = licenseServiceID,
                    IsNewInstance = false
                };
            }

            InstanceCreationResult newins = await CreateInstanceAsync(authHeader, licenseServiceID, rfc, instanceName);
            return new CreateIfNotExistsResult
            {
                CompanyID = newins.CompanyID,
                InstanceID = newins.InstanceID,
                LicenseID = newins.LicenseID,
                LicenseServiceID = licenseServiceID,
                IsNewInstance = true
            };
        }

        /// <summary>
        /// Posts the intended name, rfc and license service to the BeforeCreation route and hands
        /// the response to CheckIfErrorAsync. It returns nothing and leaves the cache untouched.
        /// </summary>
        public async Task BeforeCreateAsync(string authHeader, Guid licenseServiceID, string rfc, string instanceName)
        {

            var response = await _restClient.PostAsync($"{INSTANCEEP}/BeforeCreation", new
            {
                name = instanceName,
                rfc = rfc,
                licenseServiceID = licenseServiceID
            }, authHeader);

            await response.CheckIfErrorAsync();

        }

        public void BeforeCreate(string authHeader, Guid licenseServiceID, string rfc, string instanceName)
        {

            BeforeCreateAsync(authHeader, licenseServiceID, rfc, instanceName).Wait();

        }

        #endregion Create Instance Functions

        #region Delete Instance Functions

        /// <summary>
        /// Blocks on DeleteAsync through Result and then uses the synchronous CheckIfError on the
        /// response.
        /// </summary>
        public void DeleteInstance(string authheader, Guid instanceID)
        {

            _restClient.DeleteAsync($"{INSTANCEEP}/{instanceID}", authheader).Result.CheckIfError();

        }

        #endregion Delete Instance Functions

        #region Get Instance Functions

        public List<UserCompaniesResult> GetInstances(string authHeader, Guid appID,
            TimeSpan cacheExpiration = default(TimeSpan))
        {
            return GetInstancesAsync(authHeader, appID, cacheExpiration).Result;
        }

        /// <summary>
        /// Returns the cached list when it belongs to the same app, otherwise fetches the app's
        /// instances and stores both the list and the app marker with the same expiration.
        /// </summary>
        public async Task<List<UserCompaniesResult>> GetInstancesAsync(string authHeader, Guid appID,
            TimeSpan cacheExpiration = default(TimeSpan))
        {
            // The default TimeSpan becomes one millisecond, so a caller that passes no expiration
            // gets entries that lapse almost at once, while TimeSpan.FromMinutes(5) keeps them for
            // five minutes.
            cacheExpiration = (cacheExpiration == default(TimeSpan)) ? TimeSpan.FromMilliseconds(1) : cacheExpiration;

            // The list key ignores appID; a companion entry records which app the cached list
            // belongs to, and a list cached for another app is not reused.
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;
            string APPKEY = INSKEY + "|App";

            List<UserCompaniesResult> result = await _chmgr.GetAsync<List<UserCompaniesResult>>(INSKEY);
            // A cached list is discarded when the app entry is missing or holds another appID, for
            // example a list stored for app A and read for app B. GetAsync returns null for a
            // missing entry, which never equals the appID string.
            if (result != null && await _chmgr.GetAsync<string>(APPKEY) != appID.ToString())
                result = null;

            if (result == null)
            {
                var response = await _restClient.GetAsync(INSTANCEEP + $"/Apps/{appID}", authHeader);
                result = await response.ToAsync<List<UserCompaniesResult>>();
                await _chmgr.SetAsync(APPKEY, appID.ToString(), cacheExpiration);
                await _chmgr.SetAsync(INSKEY, result, cacheExpiration);
            }

            return result;
        }

        public InstanceResult GetInstance(string authHeader, Guid instanceID)
        {
            return GetInstanceAsync(authHeader, instanceID).Result;
        }

        /// <summary>
        /// Fetches one instance by ID straight from the service; nothing is read from or written to
        /// the cache.
        /// </summary>
        public async Task<InstanceResult> GetInstanceAsync(string authHeader, Guid instanceID)
        {
            var response = await _restClient.GetAsync($"{INSTANCEEP}/{instanceID}", authHeader);
            return await response.ToAsync<InstanceResult>();
        }

        public InstanceResult GetInstance(string authHeader, Guid licenseServiceID, string rfc, string name)
        {
            return GetInstanceAsync(authHeader, licenseServiceID, rfc, name).Result;
        }

        public async Task<InstanceResult> GetInstanceAsync(string authHeader, Guid licenseServiceID, string rfc, string name)
        {
            // A null name or rfc becomes an empty string, and both values are escaped for the
            // query string, so a name such as "A&B" is sent as "A%26B" and cannot split the
            // parameters.
            var response = await _restClient.GetAsync(
                INSTANCEEP + $"/ByParameters?licenseserviceid={licenseServiceID}&name={Uri.EscapeDataString(name ?? string.Empty)}&rfc={Uri.EscapeDataString(rfc ?? string.Empty)}",
                authHeader);
            return await response.ToAsync<InstanceResult>();
        }

        public List<UserCompaniesResult> GetInstances(string authHeader, Guid appID, Func<UserCompaniesResult, bool> query)
        {
            return GetInstancesAsync(authHeader, appID, query).Result;
        }


        /// <summary>
        /// Filters in memory after loading the full list. new TimeSpan() equals the default, so the
        /// list is cached for only one millisecond.
        /// </summary>
        public async Task<List<UserCompaniesResult>> GetInstancesAsync(string authHeader, Guid appID, 
            Func<UserCompaniesResult, bool> query)
        {
            List<UserCompaniesResult> result = await GetInstancesAsync(authHeader, appID, new TimeSpan());
            return result.Where(query).ToList();
        }

        #endregion Get Instance Functions

        #region Update Instance Functions

        public void UpdateInstance(string authHeader, Guid instanceID, string name)
        {
            UpdateInstanceAsync(authHeader, instanceID, name).Wait();
        }

        /// <summary>
        /// Sends the new name with PUT, checks the response and then removes the cached list, so
        /// the next list read comes from the service.
        /// </summary>
        public async Task UpdateInstanceAsync(string authHeader, Guid instanceID, string name)
        {
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;

            var response =
                await _restClient.PutAsync($"{INSTANCEEP}/{instanceID}", new
                {
                    name = name
                }, authHeader);

            await response.CheckIfErrorAsync();
            
            await _chmgr.RemoveAsync(INSKEY);
            
        }

        public void UpdateFavorite(string authHeader, Guid userinstanceID, bool isfav)
        {
            UpdateFavoriteAsync(authHeader, userinstanceID, isfav).Wait();
        }

        /// <summary>
        /// Same sequence as UpdateInstanceAsync, but the ID is a user-instance ID and the body
        /// carries the favorite flag.
        /// </summary>
        public async Task UpdateFavoriteAsync(string authHeader, Guid userinstanceID, bool isfav)
        {
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;

            var response = 
                await _restClient.PutAsync($"{INSTANCEEP}/Favorite/{userinstanceID}", new
                {
                    isfavorite = isfav
                }, authHeader);

            await response.CheckIfErrorAsync();
            await _chmgr.RemoveAsync(INSKEY);
        }

        public void UpdateAlias(string authHeader, Guid userinstanceID, string alias)
        {
            UpdateAliasAsync(authHeader, userinstanceID, alias).Wait();
        }

        /// <summary>
        /// Same sequence for a user-instance alias; the cached list is cleared afterward so the
        /// next read comes from the service.
        /// </summary>
        public async Task UpdateAliasAsync(string authHeader, Guid userinstanceID, string alias)
        {
            string INSKEY = INSTKEYPREFFIX + "|" + authHeader;

            var response =
                await _restClient.PutAsync($"{INSTANCEEP}/Alias/{userinstanceID}", new
                {
                    alias = alias
                }, authHeader);

            await response.CheckIfErrorAsync();
            
            await _chmgr.RemoveAsync(INSKEY);
        }
        #endregion Update Instance Functions
    }
}
