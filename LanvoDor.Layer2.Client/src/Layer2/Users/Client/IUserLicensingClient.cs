/*
 * Contract for reading a user's apps and licenses, with blocking and Task-returning forms, each
 * taking an authorization header, plus a cache-clearing pair.
 */
using LanvoDor.Layer2.Users.Schema.DTO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoDor.Layer2.Users.Client
{
    public interface IUserLicensingClient
    {
        void CleanCache(string authHeader);
        Task CleanCacheAsync(string authHeader);
        /// <summary>
        /// An omitted cacheExpiration is passed as TimeSpan.Zero.
        /// </summary>
        List<UserAppDTO> GetApps(string authHeader, TimeSpan cacheExpiration = default(TimeSpan));
        Task<List<UserAppDTO>> GetAppsAsync(string authHeader, TimeSpan cacheExpiration = default(TimeSpan));
        List<LicensesInfoDTO> GetLicenses(string authHeader, TimeSpan cacheExpiration = default(TimeSpan));
        Task<List<LicensesInfoDTO>> GetLicensesAsync(string authHeader, TimeSpan cacheExpiration = default(TimeSpan));
    }
}
