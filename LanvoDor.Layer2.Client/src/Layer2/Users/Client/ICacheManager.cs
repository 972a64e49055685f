/*
 * Asynchronous keyed cache contract with typed reads, removal, and writes that carry an
 * expiration.
 */
using System.Threading.Tasks;

namespace LanvoDor.Layer2.Users.Client
{
    public interface ICacheManager
    {
        Task<T> GetAsync<T>(string keyname);
        Task RemoveAsync(string key);
        Task SetAsync(string keyname, object value, System.TimeSpan expiration);
    }
}
