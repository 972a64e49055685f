using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace LanvoDor.Common.Config
{
    /// <summary>
    /// The program's settings: appsettings.json beside the program, overridden by environment
    /// variables of the same name.
    /// </summary>
    public static class ConfigManager
    {
        public const string SettingsFile = "appsettings.json";

        /// <summary>
        /// Throws KeyNotFoundException when no setting holds the key.
        /// </summary>
        public static string GetValue(string key)
        {
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile(SettingsFile, optional: true)
                .AddEnvironmentVariables()
                .Build();
            var value = configuration[key];
            if (value == null)
                throw new KeyNotFoundException($"La llave '{key}' no está definida en la configuración.");
            return value;
        }
    }
}
