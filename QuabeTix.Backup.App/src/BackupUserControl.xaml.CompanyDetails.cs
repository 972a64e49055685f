/*
 * Part of the backup control: it opens the global configuration dialog, reacts to the control
 * being loaded, shrinks a CompanyDetails payload until its compressed text fits, and opens the
 * space calculator. The configuration handler gathers the global configuration, the scheduler
 * executions, the log entries and the email alerts into view models taken from the service
 * provider. It then shows a modal ConfigurationWindows and refreshes the scheduler data if that
 * window asks for it. PrepareCompanyDetails calls PrepareJsonCompressCompanyDetails to serialize
 * and compress the payload. While the result is longer than 1612 characters, it uses
 * ObtainCompanyData to find the largest entry, RemoveFirstCompanyDataBySize to drop one entry that
 * large, and then calls itself again on the smaller payload. Load handling depends on the
 * firstLoad and firstRefresh flags and on the view model's logout flag, which together decide when
 * the data context is rebuilt.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl
    {
        #region "Class parameters"

        private delegate void BackupErrorsProcessV2();
        /// <summary>
        /// Signature used by the space calculator window to ask this control to switch views,
        /// through a forwarding lambda set in Space_calculator_click.
        /// </summary>
        public delegate bool ChangeViewDelegate(int indexItem);
        #endregion

        /// <summary>
        /// Builds the view models for the global configuration dialog, shows the dialog modally and
        /// refreshes the scheduler data afterwards if the dialog reports a change. Any failure,
        /// including having no scheduler executions, ends in an alert and the backup and refresh
        /// buttons being enabled again.
        /// </summary>
        private async void BackupLimitNumber_globalconfiguration(object sender, RoutedEventArgs e)
        {
            // Taken before the try block so the catch block can use the topmost window as the
            // alert's owner, falling back to the main window when there is none.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                InitializeComponent();
                // The token is validated before any repository or view model call that follows.
                await _token.ValidateToken();
                List<SchedulerDate> schedulers = new List<SchedulerDate>();
                List<BitacoraScheduler> bitacora = null;
                List<SchedulerExecute> schedulerexecute = null;

                // The single global configuration becomes the one SchedulerDate in the list shared
                // by both tabs.
                GlobalConfiguration globalConfiguration = await _mainWindowViewModel.GetGlobalConfigurations();
                schedulers.Add(globalConfiguration.toSchedulerDate());
                string showadd = "Hidden";
                // The same collection instance is given to the backup limit view model and to the
                // scheduler view model, so both tabs see any change made through either.
                System.Collections.ObjectModel.ObservableCollection<SchedulerDate> schedulers1 = new System.Collections.ObjectModel.ObservableCollection<SchedulerDate>(schedulers);

                IConfigurationWindowsViewModel configurationWindowsViewModel = App.ServiceProvider.GetService<IConfigurationWindowsViewModel>();
                configurationWindowsViewModel.title = "Configuración General";
                configurationWindowsViewModel.backupLimitWindowViewModel = App.ServiceProvider.GetService<IBackupLimitWindowsViewModel>();
                configurationWindowsViewModel.backupLimitWindowViewModel.schedulerDates = schedulers1;
                configurationWindowsViewModel.backupLimitWindowViewModel.showadd = showadd;
                configurationWindowsViewModel.backupLimitWindowViewModel.globalConfiguration = true;
                configurationWindowsViewModel.backupLimitWindowViewModel.TagTitleResource = "Base de datos";
                configurationWindowsViewModel.backupLimitWindowViewModel.MarginName = "102, -17, 0, 0";
                configurationWindowsViewModel.backupLimitWindowViewModel.TagTitleElement = "Activar configuración global de límite de respaldos";
                configurationWindowsViewModel.backupLimitWindowViewModel.TagInfoElement = "Aplica a cada empresa/BDD existente y automáticamente a las futuras que sean creadas.";

                // A null SchedulerExecutes ends the method here, and the exception message is
                // shown in the alert from the catch block.
                if (_mainWindowViewModel.SchedulerExecutes == null)
                {
                    throw new Exception("No cuenta con empresas, no es posible realizar la configuración.");
                }

                // Log entries whose Comment contains the marker "--borrado--" are excluded from
                // the list shown in the dialog.
                var bitacoraSchedulerOriginal = _mainWindowViewModel.BitacoraSchedulers.Where(q => !q.Comment.Contains("--borrado--"));

                schedulerexecute = _mainWindowViewModel.SchedulerExecutes.ToList();
                // Date is parsed with Convert.ToDateTime so the entries sort newest first by real
                // date and time.
                bitacora = bitacoraSchedulerOriginal.OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList();

                var showaddgrid = false;

                System.Collections.ObjectModel.ObservableCollection<BitacoraScheduler> bitacora1 = new System.Collections.ObjectModel.ObservableCollection<BitacoraScheduler>(bitacora);
                System.Collections.ObjectModel.ObservableCollection<SchedulerExecute> schedulerexecute1 = new System.Collections.ObjectModel.ObservableCollection<SchedulerExecute>(schedulerexecute);

    
                // The scheduler tab gets the shared schedulers collection together with its own
                // collections of log entries and executions.
                configurationWindowsViewModel.schedulerViewModel = App.ServiceProvider.GetService<ISchedulerViewModel>();
                var bitacoraSchedulerViewModelInterface = App.ServiceProvider.GetService<IBitacoraSchedulerViewModel>();
                //scheduler
                configurationWindowsViewModel.schedulerViewModel.schedulerDates = schedulers1;
                configurationWindowsViewModel.schedulerViewModel.bitacora = bitacora1;
                configurationWindowsViewModel.schedulerViewModel.schedulerexecute = schedulerexecute1;
                configurationWindowsViewModel.schedulerViewModel.showadd = showadd;
                configurationWindowsViewModel.schedulerViewModel.globalConfiguration = true;
                // With showaddgrid false and showadd set to "Hidden", both tabs are set up to hide
                // their add controls in global mode.
                configurationWindowsViewModel.schedulerViewModel.showaddgrid = showaddgrid;
                configurationWindowsViewModel.schedulerViewModel.TagTitleResource = "Base de datos";
                configurationWindowsViewModel.schedulerViewModel.TagTitleElement = "Activar configuración global de respaldos programados";
                configurationWindowsViewModel.schedulerViewModel.MarginName = "102, -17, 0, 0";
                configurationWindowsViewModel.schedulerViewModel.AliasHeader = "Base de datos";

                configurationWindowsViewModel.emailConfigurationControlViewModel = App.ServiceProvider.GetService<IEmailConfigurationControlViewModel>();
                var emailsCollection = await _backupRepository.GetAllAsync<EmailAlert>();
                // The list is cleared before AddRange so it holds only what the repository
                // returned, even if the resolved view model already had entries.
                configurationWindowsViewModel.emailConfigurationControlViewModel.EmailAlerts.Clear();
                configurationWindowsViewModel.emailConfigurationControlViewModel.EmailAlerts.AddRange(emailsCollection);

                ConfigurationWindows configurationWindows = new ConfigurationWindows(configurationWindowsViewModel, _backupRepository, _backupManager,
                    _mainWindowViewModel, _trackingUtil, _token);
                // The dialog's owner is set through the native window handle of the window hosting
                // this control, so the dialog stays tied to that window.
                var parentWindow = PresentationSource.FromVisual(this) as HwndSource;
                var windowInteropHelper = new WindowInteropHelper(configurationWindows);
                windowInteropHelper.Owner = parentWindow.Handle;
                // ShowDialog blocks until the dialog closes, so getRefresh is read only after the
                // user has finished.
                configurationWindows.ShowDialog();

                var getRefresh = configurationWindows.getRefresh;

                // The scheduler data is reloaded only when the dialog reports that something
                // changed.
                if (getRefresh)
                {
                    await RefreshDataScheduler();
                }
            }
            catch (Exception ex)
            {
                // The alert is built and shown on the UI thread through the dispatcher, and the
                // handler waits until it has been queued.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters rm = new DialogParameters();
                    rm.Content = ex.Message.ToString().MessageRepleace();
                    rm.Theme = new Office2016TouchTheme();
                    rm.Header = "Error";
                    rm.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    rm.Owner = (ContentControl)(topWindow ?? Application.Current.MainWindow);

                    RadWindow.Alert(rm);
                }));

                // The buttons are enabled again so the user can retry after a failure.
                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;
                _trackingUtil.TrackException(ex);
                // The error is recorded twice: once with TrackException and once as a tracking
                // entry that holds the message and the full exception text.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
            }
        }

        /// <summary>
        /// The Loaded event can fire each time the control is added back to the visual tree, so the
        /// flags decide which steps run on a given load.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                //In case you are executing from 0 applications, and you have any company
                if (firstLoad)
                {
                    // Cleared right away so the buttons are enabled and the trace is written only
                    // on the first load.
                    firstLoad = false;
                    btn_Backup.IsEnabled = true;
                    btn_Refresh.IsEnabled = true;
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Trace, "First load BackupUserControl", string.Empty));
                }

                //In case the token expire.
                if (_token.AccessToken != null
                && _mainWindowViewModel.Products == null
                && firstRefresh)
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Trace, "First refresh load BackupUserControl", string.Empty));
                    // firstRefresh is cleared before the refresh so later loads do not reload the
                    // data context again. It is set back to true only on logout.
                    firstRefresh = false;
                    await RefreshDataContext();
                }

                //logout option, codigo nuevo
                if (_mainWindowViewModel.logout)
                {
                    // On logout the bindings are cleared, and firstRefresh is reset so the next
                    // load with a token and no products rebuilds the data context.
                    DataContext = null;
                    firstRefresh = true;
                }
            }
            catch (Exception ex)
            {
                // Load errors are tracked and shown, and the buttons are enabled. Unlike the
                // configuration handler, no tracking entry is written here.
                _trackingUtil.TrackException(ex);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters rm = new DialogParameters();
                    rm.Content = ex.Message.ToString().MessageRepleace();
                    rm.Theme = new Office2016TouchTheme();
                    rm.Header = "Error";
                    rm.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    rm.Owner = (ContentControl)(topWindow ?? Application.Current.MainWindow);

                    RadWindow.Alert(rm);
                }));

                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;
            }
        }

        /// <summary>
        /// Metodo que obtiene el tamaño maximo de contenido para una determinada instancia de
        /// una clase Company.
        /// El primer valor de la tupla es el numero de elementos encontrados.
        /// El segundo valor es la longitud maxima encontrada en caracteres.
        /// </summary>
        /// <param name="companyDetails"></param>
        /// <returns></returns>
        private (int, int) ObtainCompanyData<T>(List<T> companyDetails)
        {
            // Returns the number of entries and the longest serialized JSON length, counted in
            // characters. For example, entries that serialize to 40, 85 and 60 characters give (3,
            // 85), and a null or empty list gives (0, 0).
            var output = 0;
            var maxByteSizeFound = 0;
            if (companyDetails != null)
                foreach (var entry in companyDetails)
                {
                    var companyDetailsEntry = JsonConvert.SerializeObject(entry);
                    var companyDetailsByteSize = companyDetailsEntry.Length;
                    if (companyDetailsByteSize > maxByteSizeFound)
                        maxByteSizeFound = companyDetailsByteSize;
                    output++;
                }

            return (output, maxByteSizeFound);
        }

        /// <summary>
        /// Metodo que serializa el companyDetails a json y lo devuelve comprimido.
        /// </summary>
        /// <param name="companyDetails"></param>
        private string PrepareJsonCompressCompanyDetails(CompanyDetails companyDetails)
        {
            //Metodo que prepara el json para el companyDetails comprimido para asignar en customConnection.
            var jsonCompanyDetails = JsonConvert.SerializeObject(companyDetails);

            // The logging is wrapped in an empty catch so a failure while logging never stops the
            // payload from being produced.
            try
            {
                var dict = new Dictionary<string, string>();

                // Both branches write the same keys. For an empty JSON string the size is written
                // as 0.
                if (!string.IsNullOrEmpty(jsonCompanyDetails))
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "OriginalData");
                    dict.Add("Size", jsonCompanyDetails.Length.ToString());
                    dict.Add("Full text", jsonCompanyDetails);
                }
                else
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "OriginalData");
                    dict.Add("Size", 0.ToString());
                    dict.Add("Full text", jsonCompanyDetails);
                }

                var values = JsonConvert.SerializeObject(dict);
                TrackingUtil.WriteLog(new Tracking(TrackingType.Exception, string.Format("Values: {0}", values), string.Empty));
            }
            catch
            {

            }

            var jsonCompanyDetailsB64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonCompanyDetails));

            // The return value is whatever ExtensionClass.Compress produces for the plain JSON
            // text.
            var jsonCompanyDetailsB64Compressed = ExtensionClass.Compress(jsonCompanyDetails);

            return jsonCompanyDetailsB64Compressed;
        }

        /// <summary>
        /// Metodo que obtiene un companyDetails que en su propiedad string es posible acomodar para enviar a
        /// SQS. El metodo remueve los elementos no requeridos en el proceso de respaldos (los nombres
        /// de las empresas en el manifiesto de respaldo.) La remocion de las empresas en una aproximacion se
        /// hace en base a que cada empresa aporte un numero de bytes similar al otorgado por el mas grande de
        /// ellas.
        /// </summary>
        /// <param name="companyDetails"></param>
        /// <param name="tryNumber"></param>
        private string PrepareCompanyDetails(CompanyDetails companyDetails, int tryNumber = 0)
        {
            // The payload is compressed on each call. If it is too long, entries are removed from
            // companyDetails itself and this method calls itself on the smaller object, so the
            // caller's object is changed.
            var jsonCompanyDetailsB64Compressed = PrepareJsonCompressCompanyDetails(companyDetails);

            try
            {
                // The compressed text is logged before any trimming, tagged as "Entry" with the
                // number passed in.
                var dict = new Dictionary<string, string>();

                if (!string.IsNullOrEmpty(jsonCompanyDetailsB64Compressed))
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "Entry");
                    dict.Add("Number", tryNumber.ToString());
                    dict.Add("Size", jsonCompanyDetailsB64Compressed.Length.ToString());
                    dict.Add("Full text", jsonCompanyDetailsB64Compressed);
                }
                else
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "Entry");
                    dict.Add("Number", tryNumber.ToString());
                    dict.Add("Size", 0.ToString());
                    dict.Add("Full text", jsonCompanyDetailsB64Compressed);
                }

                var values = JsonConvert.SerializeObject(dict);
                TrackingUtil.WriteLog(new Tracking(TrackingType.Exception, string.Format("Values: {0}", values), string.Empty));
            }
            catch
            {

            }

            //The maximum length is 1612 for companyDetails b64 compressed

            //In case is not valid the comanyDetails b64 compresed container, is valid, we recalculate it.
            if (jsonCompanyDetailsB64Compressed != null
            && jsonCompanyDetailsB64Compressed.Length > 1612
            && tryNumber < 50)
            {
                // These totals cover all six lists. The removal step needs the largest entry found
                // in any list, not just the largest within each list.
                var cantItems = 0;
                var byteSizeOfCompanyDetails = 0;
                var localByteSizeOfCompanyDetails = 0;
                var localCantItems = 0;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.ContaCompanyDetailsList);
                cantItems += localCantItems;
                // Keeps the larger of the running maximum and this list's maximum. For example,
                // maxima of 85 from Conta and 120 from Premium leave 120.
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.PremiumCompanyDetailsList);
                cantItems += localCantItems;
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.NominaCompanyDetailslist);
                cantItems += localCantItems;
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.FacturaCompanyDetailsList);
                cantItems += localCantItems;
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.AdminPAQCompanyDetailsList);
                cantItems += localCantItems;
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                (localCantItems, localByteSizeOfCompanyDetails) = ObtainCompanyData(companyDetails.BDGeneralesDetailList);
                cantItems += localCantItems;
                byteSizeOfCompanyDetails = byteSizeOfCompanyDetails > localByteSizeOfCompanyDetails ? byteSizeOfCompanyDetails : localByteSizeOfCompanyDetails;

                // Trimming happens only when more than one entry exists in total. With one entry
                // or none, the oversized text is returned as it is.
                if (cantItems > 1)
                {
                    // Because of the && chain, lists are tried in the order AdminPAQ, Factura,
                    // Nomina, Premium, BDGenerales. The first list that removes an entry stops the
                    // chain, so only one entry is dropped per pass.
                    if (!RemoveFirstCompanyDataBySize(companyDetails.AdminPAQCompanyDetailsList, byteSizeOfCompanyDetails)
                      && !RemoveFirstCompanyDataBySize(companyDetails.FacturaCompanyDetailsList, byteSizeOfCompanyDetails)
                      && !RemoveFirstCompanyDataBySize(companyDetails.NominaCompanyDetailslist, byteSizeOfCompanyDetails)
                      && !RemoveFirstCompanyDataBySize(companyDetails.PremiumCompanyDetailsList, byteSizeOfCompanyDetails)
                      && !RemoveFirstCompanyDataBySize(companyDetails.BDGeneralesDetailList, byteSizeOfCompanyDetails))
                    {
                        // Conta entries are removed only when none of the other five lists had an
                        // entry as large as the maximum.
                        RemoveFirstCompanyDataBySize(companyDetails.ContaCompanyDetailsList, byteSizeOfCompanyDetails);
                    }

                    // The smaller payload is compressed and checked again, and the result of that
                    // call replaces this pass's text.
                    jsonCompanyDetailsB64Compressed = PrepareCompanyDetails(companyDetails, tryNumber++);
                }
            }

            // The final text is logged as "Output" before it is returned, whether or not any
            // trimming happened.
            try
            {
                var dict = new Dictionary<string, string>();

                if (!string.IsNullOrEmpty(jsonCompanyDetailsB64Compressed))
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "Output");
                    dict.Add("Number", tryNumber.ToString());
                    dict.Add("Size", jsonCompanyDetailsB64Compressed.Length.ToString());
                    dict.Add("Full text", jsonCompanyDetailsB64Compressed);
                }
                else
                {
                    dict.Add("Validation", "Metadata");
                    dict.Add("Type", "Output");
                    dict.Add("Number", tryNumber.ToString());
                    dict.Add("Size", 0.ToString());
                    dict.Add("Full text", jsonCompanyDetailsB64Compressed);
                }

                var values = JsonConvert.SerializeObject(dict);
                TrackingUtil.WriteLog(new Tracking(TrackingType.Exception, string.Format("Values: {0}", values), string.Empty));
            }
            catch
            {

            }

            return jsonCompanyDetailsB64Compressed;
        }

        /// <summary>
        /// Removes the first entry whose serialized length is at least maxSize and returns true if
        /// an entry was removed. Because callers pass the overall maximum, only an entry of exactly
        /// that length matches. For example, with maxSize 85 and entries of 40 and 85 characters,
        /// the 85-character entry is removed.
        /// </summary>
        private bool RemoveFirstCompanyDataBySize<T>(List<T> companyDetails, int maxSize)
        {
            var hasChanged = false;
            // The placeholder is created with Activator.CreateInstance, so T needs a public
            // parameterless constructor even when nothing is removed.
            var companyDataRemoved = (T)Activator.CreateInstance(typeof(T));
            var tryAssign = false;
            if (companyDetails != null)
                foreach (var entry in companyDetails)
                {
                    var companyDetailsEntry = JsonConvert.SerializeObject(entry);
                    var companyDetailsByteSize = companyDetailsEntry.Length;
                    // The loop stops at the first match, so at most one entry is removed per call.
                    if (companyDetailsByteSize >= maxSize)
                    {
                        companyDataRemoved = entry;
                        tryAssign = true;
                        break;
                    }
                }

            if (tryAssign)
            {
                // List.Remove deletes the first item equal to the matched entry.
                companyDetails.Remove(companyDataRemoved);
                hasChanged = true;

                try
                {
                    var msg = "Removed company: " + JsonConvert.SerializeObject(companyDataRemoved);
                    // WriteAsync is not awaited, and this logging sits in an empty catch, so the
                    // removal counts even if logging fails.
                    _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, msg, string.Empty));
                    IDictionary<string, string> p = new Dictionary<string, string>();
                    p.Add("Company detail removed", msg);
                    _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("RemoveFirstCompanyDataBySize"), Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information, p);
                }
                catch
                {

                }
                
            }

            return hasChanged;
        }

        /// <summary>
        /// Opens the space calculator as a modal window owned by the window that hosts this
        /// control.
        /// </summary>
        private void Space_calculator_click(object sender, RoutedEventArgs e)
        {
            SpaceCalculatorWindow spaceCalculatorWindow = new SpaceCalculatorWindow(_backupRepository, _awsManger);

            // The lambda reads this.changeViewDelegate when it is called, so a delegate assigned
            // later is still the one used.
            spaceCalculatorWindow.changeViewDelegate = (int indexItem) => { return this.changeViewDelegate(indexItem); };
            var parentWindow = PresentationSource.FromVisual(this) as HwndSource;
            var windowInteropHelper = new WindowInteropHelper(spaceCalculatorWindow);
            // The owner is set through the native handle before ShowDialog, which keeps the
            // calculator tied to the host window.
            windowInteropHelper.Owner = parentWindow.Handle;
            spaceCalculatorWindow.ShowDialog();
        }
    }
}
