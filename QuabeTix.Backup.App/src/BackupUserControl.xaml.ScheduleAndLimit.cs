/*
 * Opens the backup-limit and scheduled-backup configuration dialogs for the row a user clicks,
 * either a general database or a company. Each handler reads the clicked TextBlock's DataContext
 * and filters the main view model's SchedulerDates (and, for scheduling, BitacoraSchedulers) down
 * to that row. It then fills a freshly resolved configuration view model and shows
 * ConfigurationWindows modally, owned by the window hosting this control. When the dialog reports
 * a change, the scheduler data is reloaded. Any exception in the flow becomes an error alert,
 * re-enables the backup and refresh buttons, and is recorded through the tracking utility.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using TextBlock = System.Windows.Controls.TextBlock;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl : UserControl
    {
        /// <summary>
        /// Handles a click on a general-database row and opens the backup-limit dialog scoped to
        /// that one database.
        /// </summary>
        private async void GUID_BackupLimitNumber_databasegeneral(object sender, MouseButtonEventArgs e)
        {
            // Captured before the try so the catch block can still parent its alert to the topmost
            // window; if no window is topmost, the alert falls back to the main window.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                InitializeComponent();
                // The token is validated before any data is read, so a failed validation skips the
                // dialog and lands in the catch as an error alert.
                await _token.ValidateToken();

                List<SchedulerDate> list1 = null;

                TextBlock Sended = (TextBlock)sender;
                var MySendData = Sended.DataContext;
                // The sender must be a TextBlock whose DataContext is a DBGeneral; any other
                // binding throws an InvalidCastException, which is reported like every other
                // error.
                DBGeneral generaldatabase = (DBGeneral)MySendData;

                // A database row matches a schedule entry when the entry's Alias equals the
                // database name and its ProductName equals this one fixed product name.
                list1 = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == generaldatabase.DataBase && q.ProductName.Equals("BriteVex® BD Generales")).ToList();

                // For a general database the view model gets "Hidden" in showadd, where the
                // company handler passes "Visible" when a GUIDDSL exists.
                string showadd = "Hidden";
                var schedulerDatesCollection = new ObservableCollection<SchedulerDate>(list1);

                IConfigurationWindowsViewModel vm = App.ServiceProvider.GetService<IConfigurationWindowsViewModel>();
                vm.title = "Config. Límite Respaldos"; //define el título de la ventana 

                // A new limit view model is resolved and filled on each click, so settings from an
                // earlier dialog are not carried over.
                vm.backupLimitWindowViewModel = App.ServiceProvider.GetService<IBackupLimitWindowsViewModel>();
                vm.backupLimitWindowViewModel.schedulerDates = schedulerDatesCollection;
                vm.backupLimitWindowViewModel.showadd = showadd;
                // false keeps the dialog in per-item mode, applying only to the filtered entries
                // instead of the global configuration.
                vm.backupLimitWindowViewModel.globalConfiguration = false;
                vm.backupLimitWindowViewModel.TagTitleResource = "Base de datos";
                vm.backupLimitWindowViewModel.MarginName = "102, -17, 0, 0";
                vm.backupLimitWindowViewModel.TagTitleElement = "Activar configuración por empresa de límite de respaldos";
                // The info text takes its name from the first matching entry; if the filter found
                // nothing, indexing [0] throws ArgumentOutOfRangeException and the user sees the
                // error alert instead of the dialog.
                vm.backupLimitWindowViewModel.TagInfoElement = "Aplica sólo a la BDD " + vm.backupLimitWindowViewModel.schedulerDates[0].Name + " seleccionada.";

                ConfigurationWindows w = new ConfigurationWindows(vm, _backupRepository, _backupManager, _mainWindowViewModel, _trackingUtil, _token);

                // Setting the native owner to the hosting window's handle keeps the dialog above
                // that window and centred on it while ShowDialog blocks.
                HwndSource hWndWindowModalEffect = (HwndSource)PresentationSource.FromVisual(this);
                new WindowInteropHelper(w).Owner = hWndWindowModalEffect.Handle;
                w.ShowDialog();

                // Scheduler data is reloaded only when the closed window reports a change through
                // getRefresh.
                bool trueRefresh = (bool)w.getRefresh;
                if (trueRefresh)
                {
                    await RefreshDataScheduler();
                }
            }
            catch (Exception ex)
            {
                // The alert is built on the UI dispatcher, and awaiting the operation makes the
                // button re-enabling and tracking below run only after it has been queued and
                // executed.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters d = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        //parent map from topmost window map -v2.0.45
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(d);
                    return;
                }));

                // Both buttons are re-enabled so an error here does not leave the main actions
                // disabled.
                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;

                // The exception is sent to the tracker and also written as an Error tracking
                // record holding the message and full stack text.
                _trackingUtil.TrackException(ex);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }


        }


        /// <summary>
        /// Handles a click on a company row and opens the backup-limit dialog for that company,
        /// after first refusing companies whose effective name and RFC are duplicated.
        /// </summary>
        private async void GUID_BackupLimitNumber(object sender, MouseButtonEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                InitializeComponent();
                await _token.ValidateToken();

                List<SchedulerDate> list1 = null;

                Guid companyGuid;

                TextBlock Sended = (TextBlock)sender;
                var MySendData = Sended.DataContext;
                Company dataparse = (Company)MySendData;

                // Spaces are removed from the RFC before comparing, e.g. "ABC 123" becomes
                // "ABC123"; the stored values it is compared with are not normalised.
                var RFC = dataparse.RFC.Replace(" ", string.Empty);
                var GUIDDSL = dataparse.GUIDDSL;
                var Alias = dataparse.Alias;
                var name = dataparse.Name;
                var directoryBasePath = dataparse.DirectoryBase;
                // The product name is looked up from the upper-cased ProductID text and is used
                // both for the duplicate check and for the fallback match.
                var productNamePath = ProductsID.GetProductName(dataparse.ProductID.ToString().ToUpper());

                companyGuid = Guid.Empty;
                string showadd = "Visible";

                List<Product> products = await _mainWindowViewModel.GetProductsDatabaseCache();


                // The effective name is Name when Alias is null or empty or when the product name
                // contains either of two substrings, and Alias otherwise.
                string aliasRevisar = string.IsNullOrEmpty(dataparse.Alias) || productNamePath.ToLower().Contains("factura electrónica") || productNamePath.ToLower().Contains("adminpaq") ? dataparse.Name : dataparse.Alias;


                // If no cached product has exactly this name, the duplicate check is skipped.
                Product productAux = products.Where(q => productNamePath.Equals(q.Name)).FirstOrDefault();

                if (productAux != null)
                {
                    // A duplicate is another company of the same product with the same effective
                    // name and RFC but a different DirectoryBase; for example, two companies
                    // "Norte" with one RFC in folders A and B would block both.
                    var objEmpresa = productAux.Companies.Where(x => (string.IsNullOrEmpty(x.Alias) ? x.Name : x.Alias) == aliasRevisar && x.RFC == RFC && !x.DirectoryBase.Equals(directoryBasePath));

                    // Throwing routes the duplicate message through the catch, so the user sees it
                    // as an error alert and no dialog opens.
                    if (objEmpresa.Count() > 0)
                    {
                        throw new Exception("La configuración no aplica para esta empresa ya que se encuentra duplicada. Es necesario modificar el nombre de la empresa duplicada para poder implementar la eliminación de respaldos.");
                    }
                }

                if (!string.IsNullOrEmpty(GUIDDSL))
                {
                    showadd = "Visible";
                    // A GUIDDSL that is not valid Guid text throws a FormatException here, which
                    // is reported as an error.
                    companyGuid = new Guid(GUIDDSL);

                    // With a GUIDDSL, entries match on Alias and GUID only.
                    list1 = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == Alias && q.GUID.Equals(companyGuid)).ToList();
                }
                else
                {
                    showadd = "Hidden";
                    companyGuid = new Guid("00000000-0000-0000-0000-000000000000");
                    // Only an empty Alias is replaced by the company name; a null Alias stays null
                    // and is compared as such.
                    Alias = Alias == "" ? name : Alias;

                    // Without a GUIDDSL, an entry must match on Alias, Name, RFC, DirectoryBase
                    // and product name together.
                    list1 = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == Alias
                   && q.Name == name && q.RFC == RFC && q.DirectoryBase.Equals(directoryBasePath) && productNamePath.Equals(q.ProductName)).ToList();
                }

                var itemCollection = new ObservableCollection<SchedulerDate>(list1);

                IConfigurationWindowsViewModel vm = App.ServiceProvider.GetService<IConfigurationWindowsViewModel>();
                vm.title = "Config. Límite Respaldos"; //define el título de la ventana 

                vm.backupLimitWindowViewModel = App.ServiceProvider.GetService<IBackupLimitWindowsViewModel>();
                vm.backupLimitWindowViewModel.schedulerDates = itemCollection;
                vm.backupLimitWindowViewModel.showadd = showadd;
                vm.backupLimitWindowViewModel.globalConfiguration = false;
                vm.backupLimitWindowViewModel.TagTitleResource = "Empresa:";
                vm.backupLimitWindowViewModel.MarginName = "82, -17, 0, 0";
                vm.backupLimitWindowViewModel.TagTitleElement = "Activar configuración por empresa de límite de respaldos";
                // As in the database handler, an empty match list makes [0] throw, and the error
                // alert replaces the dialog.
                vm.backupLimitWindowViewModel.TagInfoElement = "Aplica sólo a la empresa " + vm.backupLimitWindowViewModel.schedulerDates[0].Name + " seleccionada.";

                ConfigurationWindows w = new ConfigurationWindows(vm, _backupRepository, _backupManager, _mainWindowViewModel, _trackingUtil, _token);

                HwndSource hWndWindowModalEffect = (HwndSource)PresentationSource.FromVisual(this);
                new WindowInteropHelper(w).Owner = hWndWindowModalEffect.Handle;
                w.ShowDialog();

                bool trueRefresh = (bool)w.getRefresh;
                if (trueRefresh)
                {
                    await RefreshDataScheduler();
                }
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters d = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        //parent map from topmost window map -v2.0.45
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(d);
                    return;
                }));

                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;

                _trackingUtil.TrackException(ex);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }
        }

        /// <summary>
        /// Handles a click on a company row and opens the scheduled-backup dialog with that
        /// company's schedules, its filtered log entries and every execution record.
        /// </summary>
        private async void GUID_Scheduler(object sender, MouseButtonEventArgs e)
        {

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                InitializeComponent();
                await _token.ValidateToken();

                List<SchedulerDate> list1 = null;
                List<BitacoraScheduler> list2 = null;

                List<SchedulerExecute> SchedulerExecute = null;

                // Execution records are copied whole, without filtering by company.
                SchedulerExecute = _mainWindowViewModel.SchedulerExecutes.ToList();

                Guid companyGuid;

                TextBlock Sended = (TextBlock)sender;
                var MySendData = Sended.DataContext;
                Company dataparse = (Company)MySendData;

                var RFC = dataparse.RFC.Replace(" ", string.Empty);
                var GUIDDSL = dataparse.GUIDDSL;
                var Alias = dataparse.Alias;
                var name = dataparse.Name;
                var directoryBasePath = dataparse.DirectoryBase;
                var productNamePath = ProductsID.GetProductName(dataparse.ProductID.ToString().ToUpper());

                companyGuid = Guid.Empty;
                string showbitacoralast = "Visible";
                bool showadd = true;

                // When a GUIDDSL is present, the last-log area and the add grid are both shown.
                if (!string.IsNullOrEmpty(GUIDDSL))
                {
                    showbitacoralast = "Visible";
                    showadd = true;
                    companyGuid = new Guid(GUIDDSL);

                    list1 = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == Alias && q.GUID.Equals(companyGuid)).ToList(); //return list


                    try
                    {
                        //primeraordenacion
                        list2 = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && !q.Comment.Contains("--borrado--") && q.GUIDDSL.ToLower().Equals(companyGuid.ToString().ToLower())).OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList(); //return list 
                    }
                    catch (Exception)
                    {
                        // OrderByDescending runs lazily inside ToList, so a Date that
                        // Convert.ToDateTime cannot parse throws inside the try; this fallback
                        // gives the same entries in their original order.
                        list2 = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && !q.Comment.Contains("--borrado--") && q.GUIDDSL.ToLower().Equals(companyGuid.ToString().ToLower())).ToList(); //return list 
                    }
                }
                else
                {
                    // Without a GUIDDSL, the last-log area and the add grid are hidden.
                    showbitacoralast = "Hidden";
                    showadd = false;
                    companyGuid = new Guid("00000000-0000-0000-0000-000000000000");
                    Alias = Alias == "" ? name : Alias;

                    list1 = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == Alias
                   && q.Name == name && q.RFC == RFC && q.DirectoryBase.Equals(directoryBasePath) && productNamePath.Equals(q.ProductName)).ToList(); //return list

                    try
                    {
                        // This branch also requires a matching product name and RFC, because there
                        // is no company GUID to tell companies apart.
                        list2 = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && productNamePath.Equals(q.ProductName) 
                        && !q.Comment.Contains("--borrado--") && q.RFC == RFC && q.GUIDDSL.ToLower().Equals(companyGuid.ToString().ToLower())).OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList(); //return list 
                    }
                    catch (Exception)
                    {
                        // Same filter as above without the date sort, used when any Date fails to
                        // parse.
                        list2 = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && productNamePath.Equals(q.ProductName) 
                        && !q.Comment.Contains("--borrado--") && q.RFC == RFC && q.GUIDDSL.ToLower().Equals(companyGuid.ToString().ToLower())).ToList(); //return list 
                    }
                }

                var schedulerDatesCollection = new ObservableCollection<SchedulerDate>(list1);
                // Unlike the limit handlers, nothing here indexes the lists, so empty matches
                // still open the dialog.
                var itemCollection = new ObservableCollection<BitacoraScheduler>(list2);
                var schedulerexecutecollection = new ObservableCollection<SchedulerExecute>(SchedulerExecute);

                IConfigurationWindowsViewModel vm = App.ServiceProvider.GetService<IConfigurationWindowsViewModel>();
                vm.schedulerViewModel = App.ServiceProvider.GetService<ISchedulerViewModel>();
                vm.title = "Config. Respaldos Programados"; //define el título de la ventana 

                IBitacoraSchedulerViewModel bitacoraschedulerViewModel = App.ServiceProvider.GetService<IBitacoraSchedulerViewModel>();
                vm.schedulerViewModel.schedulerDates = schedulerDatesCollection;
                vm.schedulerViewModel.bitacora = itemCollection;
                vm.schedulerViewModel.schedulerexecute = schedulerexecutecollection;
                // The visibility string goes to showadd and the bool goes to showaddgrid, so the
                // two flags drive different parts of the view.
                vm.schedulerViewModel.showadd = showbitacoralast;
                vm.schedulerViewModel.globalConfiguration = false;
                vm.schedulerViewModel.showaddgrid = showadd;
                vm.schedulerViewModel.TagTitleResource = "Empresa";
                vm.schedulerViewModel.TagTitleElement = "Activar configuración por empresa de respaldos programados";
                vm.schedulerViewModel.MarginName = "82, -17, 0, 0";
                vm.schedulerViewModel.AliasHeader = "Alias";


                // The window receives the shared repository, backup manager, view model, tracker
                // and token, so its changes act on the same data this control shows.
                ConfigurationWindows w = new ConfigurationWindows(vm, _backupRepository, _backupManager, _mainWindowViewModel, _trackingUtil, _token);

                HwndSource hWndWindowModalEffect = (HwndSource)PresentationSource.FromVisual(this);
                new WindowInteropHelper(w).Owner = hWndWindowModalEffect.Handle;
                w.ShowDialog();
                // Only a reported change triggers the reload of scheduler data.
                bool trueRefresh = (bool)w.getRefresh;
                if (trueRefresh)
                {
                    await RefreshDataScheduler();
                }
            }
            catch (Exception ex)
            {
                // Same error path as the other handlers: the alert is built and shown on the UI
                // dispatcher, then the buttons are re-enabled and the error is tracked.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters d = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        //parent map from topmost window map -v2.0.45
                        Owner = topWindow ?? Application.Current.MainWindow
                    };

                    RadWindow.Alert(d);
                    return;
                }));

                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;

                _trackingUtil.TrackException(ex);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }

        }
    }
}
