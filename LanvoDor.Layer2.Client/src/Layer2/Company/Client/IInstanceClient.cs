/*
 * Contract for instances named either by a Guid or by a license service ID, RFC and name. It
 * covers pre-creation checks, creation, lookup, listing, renaming, alias and favorite changes,
 * deletion and cache clearing. Every operation takes an authorization header string as its first
 * parameter. Most operations come as a blocking method paired with a Task-returning one, but
 * DeleteInstance has only the blocking form.
 */
using LanvoDor.CommonComponents.Client.Instances;
using LanvoDor.Platform.Layer2.Company.Schema;
using LanvoDor.Platform.Layer2.Company.Schema.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvoDor.Layer2.Company.Client
{
    public interface IInstanceClient
    {
        /// <summary>
        /// Takes the same four arguments as CreateInstance but returns no value.
        /// </summary>
        void BeforeCreate(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        Task BeforeCreateAsync(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        /// <summary>
        /// Takes only the authorization header, so no instance or app is passed to narrow what gets
        /// cleared.
        /// </summary>
        void CleanCache(string authHeader);
        Task CleanCacheAsync(string authHeader);
        InstanceCreationResult CreateInstance(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        Task<InstanceCreationResult> CreateInstanceAsync(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        /// <summary>
        /// Crea una instancia de no existir previamente
        /// </summary>
        CreateIfNotExistsResult CreateInstanceIfNotExists(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        /// <summary>
        /// Crea una instancia de no existir previamente
        /// </summary>
        Task<CreateIfNotExistsResult> CreateInstanceIfNotExistsAsync(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string instanceName);

        /// <summary>
        /// The header parameter is spelled authheader here, so callers using named arguments must
        /// match that casing.
        /// </summary>
        void DeleteInstance(string authheader, Guid instanceID);
        InstanceResult GetInstance(string authHeader, Guid instanceID);
        /// <summary>
        /// The second lookup overload uses the same license service, RFC and name triple that the
        /// creation methods take, instead of an instance Guid.
        /// </summary>
        InstanceResult GetInstance(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string name);

        Task<InstanceResult> GetInstanceAsync(string authHeader, Guid instanceID);
        Task<InstanceResult> GetInstanceAsync(
            string authHeader,
            Guid licenseServiceID,
            string rfc,
            string name);

        /// <summary>
        /// Método para obtener todas las instancias asociadas a un usuario y aplicación
        /// </summary>
        List<UserCompaniesResult> GetInstances(
            string authHeader,
            Guid appID,
            TimeSpan cacheExpiration = default(TimeSpan));

        /// <summary>
        /// Takes a predicate over each UserCompaniesResult in place of a cache expiration; in the
        /// other overload, an omitted cacheExpiration becomes default(TimeSpan), which is
        /// TimeSpan.Zero.
        /// </summary>
        List<UserCompaniesResult> GetInstances(
            string authHeader,
            Guid appID,
            Func<UserCompaniesResult, bool> query);

        /// <summary>
        /// Método para obtener todas las instancias asociadas a un usuario y aplicación
        /// </summary>
        Task<List<UserCompaniesResult>> GetInstancesAsync(
            string authHeader,
            Guid appID,
            TimeSpan cacheExpiration = default(TimeSpan));

        Task<List<UserCompaniesResult>> GetInstancesAsync(
            string authHeader,
            Guid appID,
            Func<UserCompaniesResult, bool> query);

        /// <summary>
        /// Alias and favorite updates take a user-instance ID, not the instance ID that
        /// UpdateInstance and DeleteInstance take.
        /// </summary>
        void UpdateAlias(string authHeader, Guid userinstanceID, string alias);
        Task UpdateAliasAsync(string authHeader, Guid userinstanceID, string alias);
        void UpdateFavorite(string authHeader, Guid userinstanceID, bool isfav);
        Task UpdateFavoriteAsync(string authHeader, Guid userinstanceID, bool isfav);
        void UpdateInstance(string authHeader, Guid instanceID, string name);
        Task UpdateInstanceAsync(string authHeader, Guid instanceID, string name);
    }
}
