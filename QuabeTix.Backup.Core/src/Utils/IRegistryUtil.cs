/*
 * Declares registry lookups: a value by key path, and installed products listed, filtered or
 * checked by name, with caching options.
 */
using System.Collections.Generic;
using System.Collections;

namespace QuabeTix.Backup.Core.Utils
{
    public interface IRegistryUtil
    {
        string GetKeyByPath(string path, string value);

        IEnumerable<string> GetAllProductsInstalled(bool useCache = true);

        IEnumerable<string> GetProductsInstalledByName(string name);
        bool ExistsProductInstalledByName(string name, bool refreshDataIfExist = false);
    }
}
