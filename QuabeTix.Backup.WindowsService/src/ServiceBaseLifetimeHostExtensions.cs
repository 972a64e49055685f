using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Extensions.Hosting
{
    /// <summary>
    /// Runs a host under the service control manager: the Windows service lifetime (a ServiceBase
    /// that starts and stops the host with the service). Both services use it; the other-files
    /// service compiles this same file.
    /// </summary>
    internal static class ServiceBaseLifetimeHostExtensions
    {
        public static Task RunAsServiceAsync(this IHostBuilder hostBuilder, CancellationToken cancellationToken = default)
        {
            return hostBuilder.UseWindowsService().Build().RunAsync(cancellationToken);
        }
    }
}
