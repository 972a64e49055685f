/*
 * Looks up one setting in configuration text, either INI lines of name=value or XML turned into a
 * dynamic object. The string overload does the lookup, and the generic overload calls it and then
 * converts the text to a value type. Both report any exception to Telemetry before rethrowing it.
 */
using System;
using System.Linq;
using QuabeTix.Backup.Schema;

using QuabeTix.DynamicUtils;

namespace QuabeTix.Backup.Core.Utils
{
    public class ConfigFileUtil : IConfigFileUtil
    {
        public string GetValueByKey(string contentFile, ConfigurationFileType configurationFileType, string key)
        {
            string response = string.Empty;
            try
            {
                // An empty or null key returns null instead of the empty-string default.
                if (string.IsNullOrEmpty(key)) return null;
                if (configurationFileType == ConfigurationFileType.INI) // configuration.ini
                {
                    // Lines split only on CRLF, and the first line whose name before '=' equals
                    // the key matches.
                    response = contentFile.Split("\r\n").ToList()
                    .FirstOrDefault(p => p.Contains("=") && p.Substring(0, p.IndexOf("=")).Trim() == key);
                    // Everything after the first '=' is taken and outer spaces trimmed, so "Path =
                    // C:\My Files" becomes "C:\My Files". No matching line throws here.
                    response = response.Substring(
                       response.IndexOf("=") + 1,
                       response.Length - response.IndexOf("=") - 1
                       )
                       .Trim()
                       ;
                }
                else // tconfig.xml
                {
                    dynamic myObject = contentFile.ConvertXMLToDynamic();
                    // An indexed key picks one element of a repeated section, e.g.
                    // "Backups[2]Path" gives section "Backups", zero-based index 2 and name
                    // fragment "Path".
                    if (key.Contains("["))
                    {
                        var word = key.Substring(0, key.IndexOf("["));
                        var first = int.Parse(key.Substring(key.IndexOf("[") + 1, key.LastIndexOf("]") - key.IndexOf("[") - 1));
                        var toFindLast = key.Substring(key.IndexOf("]") + 1, key.Length - key.IndexOf("]") - 1);

                        var firstConfigs = (DynamicUtil.GetDynamicValues(myObject, word) as DictionaryA<string, object>)
                            .Items.Select(p => p.Value);

                        // The loop body runs once, with i equal to the parsed index.
                        for (var i = first; i <= first; i++)
                        {
                            // Takes the first entry of that element whose key contains the
                            // fragment as a substring, so "Path" would also match "BackupPath".
                            response = (firstConfigs.ToArray()[i] as DictionaryA<string, object>).Items.FirstOrDefault(p => p.Key.Contains(toFindLast))
                                .Value.ToString();
                        }
                    }
                    else
                    {
                        // A key without brackets is resolved directly by DynamicUtil as a string.
                        response = DynamicUtil.GetDynamicValues<string>(myObject, key);
                    }
                }
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
                throw e;
            }
            return response;
        }

        public T GetValueByKey<T>(string contentFile, ConfigurationFileType configurationFileType, string key) where T : struct
        {
            string response = string.Empty;
            try
            {
                response = GetValueByKey(contentFile, configurationFileType, key);
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
                throw e;
            }
            // Convert.ChangeType uses the current culture, so "30" gives 30 for int; a null from
            // an empty key cannot be converted to a value type and throws.
            return (T)Convert.ChangeType(response,typeof(T));
        }
    }
}
