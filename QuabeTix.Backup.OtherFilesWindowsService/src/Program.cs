/*
 * Hosts BackupService through the generic host, either as a Windows service or as a console app
 * depending on how the process starts. While the host configures its services, Initialize adds the
 * core managers and utilities to the same collection. It then builds a provider from that
 * collection and keeps it in the static ServiceProvider property.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;
using QuabeTix.Backup.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Core.Context;

namespace QuabeTix.Backup.OtherFilesWindowsService
{
    class Program
    {
        /// <summary>
        /// Set in Initialize while the host configures services, so it stays null until the host
        /// has been built.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }
        private static void Initialize(IServiceCollection serviceCollection)
        {
            // Singletons get one instance per provider, while transient services are created again
            // on each resolve.
            serviceCollection.AddTransient<IProductManager, ProductManager>();
            serviceCollection.AddTransient<IRepository, Repository>();
            serviceCollection.AddTransient<IBackupManager, BackupManager>();
            serviceCollection.AddSingleton<IRunningActionsValidationsManager, RunningActionsValidationsManager>();
            serviceCollection.AddTransient<IAWSManager, AWSManager>();
            serviceCollection.AddSingleton<IToken, LoginManager>();
            serviceCollection.AddSingleton<ISchedulerManager, SchedulerManager>();
            serviceCollection.AddSingleton<ILicensingManager, LicensingManager>();
            serviceCollection.AddTransient<IRegistryUtil, RegistryUtil>();
            serviceCollection.AddTransient<IConfigFileUtil, ConfigFileUtil>();
            serviceCollection.AddSingleton<ITrackingUtil, TrackingUtil>();

            // IServiceProvider resolves to the provider that is asked for it.
            serviceCollection.AddSingleton<IServiceProvider>(provider => provider);
            // This provider is separate from the one the host builds from the same collection, so
            // each holds its own singleton instances.
            ServiceProvider = serviceCollection.BuildServiceProvider();
        }
        static async Task Main(string[] args)
        {
            // For example, passing "--console" with no debugger attached gives false, so the host
            // runs in the console.
            bool isService = !(Debugger.IsAttached || args.Contains("--console"));

            var builder = new HostBuilder()
            .ConfigureServices((hostContext, services) =>
            {
                services.AddHostedService<BackupService>();//aca inicia el servicio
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
                catch(Exception e)
                    {
                        // Exceptions are caught only on the console path; after printing, Main
                        // returns normally.
                        Console.WriteLine("x "+e);
                    }
            }
        }
    }
}
