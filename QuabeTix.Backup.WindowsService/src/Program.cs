/*
 * Entry point that builds a generic host with BackupService as its hosted service. It runs the
 * host as a service or as a console app depending on how the process was started. Repository is
 * registered as transient and TrackingUtil as a singleton, and that singleton is the one
 * BackupService receives.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Context;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using QuabeTix.Backup.Core.Utils;

namespace QuabeTix.Backup.WindowsService
{
    class Program
    {
        public static IServiceProvider ServiceProvider { get; set; }

        private static void Initialize(IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<IRepository, Repository>();
            serviceCollection.AddSingleton<ITrackingUtil, TrackingUtil>();
        }

        static async Task Main(string[] args)
        {
            // Console mode is chosen when a debugger is attached or the --console argument is
            // present; otherwise the host runs as a service.
            bool isService = !(Debugger.IsAttached || args.Contains("--console"));

            var builder = new HostBuilder()
                .ConfigureServices((hostContext, services) =>
                {
                    services.AddHostedService<BackupService>();
                    Initialize(services);
                });

            if (isService)
            {
                await builder.RunAsServiceAsync();
            }
            else
            {
                try
                {
                    await builder.RunConsoleAsync();
                }
                catch(Exception ex)
                {
                    // In console mode a startup or run failure is printed with an "x " prefix
                    // instead of ending the process with an exception.
                    Console.WriteLine("x " + ex);
                } 
            }
        }
    }
}
