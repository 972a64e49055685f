/*
 * Builds two configurations, each read once, from an appsettings file named after env, with
 * environment variables overriding file values.
 */
using Microsoft.Extensions.Configuration;

namespace QuabeTix.Backup.Core.Utils
{
  public class SettingsUtil
  {
    /// <summary>
    /// Read during static initialization, so changing it later rebuilds neither configuration.
    /// </summary>
    public static string env = "prod";
    public static IConfiguration Configuration { get;} = new ConfigurationBuilder()
      .AddJsonFile("appsettings."+env+".json", optional: true, reloadOnChange: true)
      .AddEnvironmentVariables().Build();
    /// <summary>
    /// Same sources, but the file is looked up inside the directory that
    /// AssemblyHelper.GetSpecifiedDirectory returns.
    /// </summary>
    public static IConfiguration ConfigurationInstall { get; } = new ConfigurationBuilder()
      .AddJsonFile(AssemblyHelper.GetSpecifiedDirectory() + "\\appsettings." + env + ".json", optional: true, reloadOnChange: true)
      .AddEnvironmentVariables().Build();
  }

}
