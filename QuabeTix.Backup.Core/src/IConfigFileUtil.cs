/*
 * Declares a key lookup in configuration file text that depends on the file type, with a generic
 * overload constrained to value types.
 */
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.Core
{
    public interface IConfigFileUtil
    {
        string GetValueByKey(string contentFile, ConfigurationFileType configurationFileType, string key);
        T GetValueByKey<T>(string contentFile, ConfigurationFileType configurationFileType, string key) where T : struct;
    }
}
