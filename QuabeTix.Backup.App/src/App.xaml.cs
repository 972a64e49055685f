/*
 * Starts the WPF application. The constructor turns on native drag for Telerik drag-and-drop.
 * OnStartup sets the UI thread culture to es-MX and then checks whether another process with the
 * same name is running. If one is, it shows a Telerik confirm dialog, requests shutdown, and
 * leaves the answer to OnConfirmClose, which kills every same-named process when the user accepts.
 * Otherwise it builds the dependency-injection container into the static ServiceProvider, shows a
 * splash image, resolves and shows ManWindowPretty, and closes the splash.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.App.ViewModel;
using QuabeTix.Backup.Core.Context;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Globalization;
using QuabeTix.Backup.Core.Utils;
using Telerik.Windows.Controls.DragDrop;


namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Stays null until GetServiceProvider runs in OnStartup, and on the duplicate-instance
        /// path it is never set.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }

        public App()
        {
            // Set in the constructor, so it is in place before OnStartup creates any window or
            // control.
            RadDragAndDropManager.EnableNativeDrag = true;

        }

        private void GetServiceProvider()
        {
            // Registrations only describe types here; nothing is created until
            // BuildServiceProvider and the later GetService calls.
            var service = new ServiceCollection();

            //Window

            service.AddTransient<MainWindow>();
            service.AddTransient<LoginWindow>();

            //UServices

            service.AddSingleton<BackupUserControl>();
            // Singleton controls are built once by the container and reused on every resolve, so
            // each one keeps its state for the whole run.
            service.AddSingleton<LogUserControl>();
            service.AddSingleton<BackupOtherFilesControl>();
            service.AddSingleton<BackupOtherFilesList>();
            service.AddSingleton<CloudBackupControl>();
            service.AddSingleton<ApplicationLogControl>();
            service.AddSingleton<DashboardUserControl>();
            service.AddTransient<ManWindowPretty>();
            // InterfaceDetails has two one-parameter constructors; the container takes the one its callers use.
            service.AddTransient(provider => new InterfaceDetails(provider.GetService<IInterfaceViewModel>()));
            service.AddTransient<MigrationUserControl>();

            //Conexiones

            service.AddTransient<IProductManager, Core.ProductManager>();
            service.AddTransient<IImportXMLManager, ImportXMLManager>();
            service.AddTransient<IRepository, Repository>();
            service.AddTransient<IBackupManager, BackupManager>();
            service.AddSingleton<IRunningActionsValidationsManager, RunningActionsValidationsManager>();
            service.AddTransient<IAWSManager, AWSManager>();
            service.AddTransient<ISchedulerManager, SchedulerManager>();
            service.AddSingleton<IToken, LoginManager>();
            service.AddSingleton<ILicensingManager, LicensingManager>();
            service.AddTransient<Core.Utils.IRegistryUtil, Core.Utils.RegistryUtil>();
            service.AddTransient<IConfigFileUtil, Core.Utils.ConfigFileUtil>();
            service.AddSingleton<ITrackingUtil, Core.Utils.TrackingUtil>();

            //ViewModels

            service.AddSingleton<IMainWindowViewModel, MainWindowViewModel>();
            service.AddSingleton<ICloudBackupViewModel, CloudBackupViewModel>();
            service.AddSingleton<IApplicationLogViewModel, ApplicationLogViewModel>();
            service.AddSingleton<IDashboardViewModel, DashboardViewModel>();
            service.AddSingleton<ILogUserControlViewModel, LogUserControlViewModel>();
            service.AddSingleton<IBackupOtherFilesListViewModel, BackupOtherFilesListViewModel>();
            service.AddSingleton<IBackupOtherFilesControlViewModel, BackupOtherFilesControlViewModel>();
            service.AddSingleton<IInterfaceViewModel, InterfaceViewModel>();
            service.AddSingleton<IImportXMLViewModel, ImportXMLViewModel>();
            service.AddSingleton<ISchedulerViewModel, SchedulerViewModel>();
            service.AddSingleton<ISchedulerOtherFilesViewModel, SchedulerOtherFilesViewModel>();
            service.AddTransient<IConfigurationWindowsViewModel, ConfigurationWindowsViewModel>();
            service.AddSingleton<IBackupLimitWindowsViewModel, BackupLimitWindowsModel>();
            service.AddSingleton<IEmailConfigurationControlViewModel, EmailConfigurationControlViewModel>();

            // Registers the built provider itself under IServiceProvider as a singleton so it can
            // be injected into consumers.
            service.AddSingleton<IServiceProvider>(provider => provider);

            ServiceProvider = service.BuildServiceProvider();
        }

        protected override void OnStartup(StartupEventArgs e)
        {

            // Only the thread running OnStartup gets this culture; threads started later keep the
            // process defaults.
            CultureInfo CustomCulture = new CultureInfo("es-MX");
            Thread.CurrentThread.CurrentCulture = CustomCulture;
            Thread.CurrentThread.CurrentUICulture = CustomCulture;

            // Null when no open window is Topmost; the dialog owner then falls back to MainWindow.
            var currentWin = Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            string thisprocessname = Process.GetCurrentProcess().ProcessName;
            // The count includes this process, so one earlier instance plus this one gives 2,
            // which is greater than 1 and shows the dialog.
            if (Process.GetProcesses().Count(p => p.ProcessName == thisprocessname) > 1)
            {
                RadWindow.Confirm(new DialogParameters
                {
                    Content = "La aplicación ya se encuentra en ejecución.\n ¿Deseas terminar los procesos?",
                    Theme = new Office2016TouchTheme(),
                    Closed = OnConfirmClose,
                    Header = "Información",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "Cancelar",
                    Owner = (ContentControl)(currentWin ?? Current.MainWindow)
                });
                // Shutdown is requested here and the rest of OnStartup is skipped; the user's
                // answer is handled later in OnConfirmClose.
                Current.Shutdown();
                return;

            }


            // Runs only after the single-instance check, so a second instance never raises the
            // Startup event.
            base.OnStartup(e);

            // The container must exist before any of the GetService calls below.
            GetServiceProvider();

            SplashScreen splashScreen = new SplashScreen(typeof(App).Assembly, "images/cloud.png");
            // Show(false, true) keeps the splash on top and stops it from closing by itself, so it
            // stays until the explicit Close below.
            splashScreen.Show(false, true);

            // Resolving these singletons here creates their single instances before the main
            // window is shown.
            var win = ServiceProvider.GetService<IMainWindowViewModel>();
            var tracking = ServiceProvider.GetService<ITrackingUtil>();
            var w = ServiceProvider.GetService<ManWindowPretty>();
            w.Show();
            // TimeSpan.Zero closes the splash at once with no fade, after the main window is
            // shown.
            splashScreen.Close(TimeSpan.Zero);
            ExtensionClass.DeleteLog(); // BORRAR LOGS VIEJOS.
        }
        private void OnConfirmClose(object sender, WindowClosedEventArgs e)
        {
            var currentWin = Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            string thisprocessname = Process.GetCurrentProcess().ProcessName;
            try
            {


                // DialogResult is a nullable bool, so Cancel (false) or a dialog closed without an
                // answer (null) kills nothing.
                if (e.DialogResult == true)
                {
                    int currentId = Process.GetCurrentProcess().Id;
                    // OrderBy on a bool key puts false before true; with process ids 12 and 40,
                    // where 40 is this process, the order is 12 then 40.
                    var processes = Process.GetProcesses().Where(p => p.ProcessName == thisprocessname).OrderBy(p => p.Id == currentId);
                    foreach (Process process in processes)
                    {
                        // The list also contains the current process, ordered last, so this ends
                        // this instance too after the others.
                        process.Kill();
                    }
                }
            }
            catch (Exception)
            {

            }

        }
    }
}
