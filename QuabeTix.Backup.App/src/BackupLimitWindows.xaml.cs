/*
 * Edits the backup-limit setting, either for the companies listed in the view model or as the
 * single global configuration, depending on the view model's globalConfiguration flag. A save
 * click runs Save_backupLimitNumber, which validates the first record. SaveData then copies that
 * record's values to every record and sends them down the company or global path. Either path may
 * first open a non-blocking RadWindow.Confirm. Because its Closed callback only receives the
 * dialog args, the pending records and message are parked in the *quiz fields and read back by the
 * matching *Process handler. Each save writes TrackingConfiguration records and TrackingAction
 * events with a success flag, then shows an alert whose closing closes this window.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupLimitWindows.xaml
    /// </summary>
    public partial class BackupLimitWindows : Window
    {
        /// <summary>
        /// Set on every save or erase click to the inverse of the updateWindow check box and
        /// exposed through getRefresh.
        /// </summary>
        private bool refreshParent;
        private IBackupLimitWindowsViewModel _backupLimitWindowViewModel;
        private IRepository _backupRepository;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Holds the spin box value cleared when the toggle is switched off, so switching it back
        /// on restores what the user had typed.
        /// </summary>
        private double? _originalData;
        /// <summary>
        /// Toggle state when the window opened. SaveCompanySchedulerDataValidations compares it
        /// with the new state to detect that a previously active company setting is being turned
        /// off.
        /// </summary>
        private bool _origDataToggle;
        /// <summary>
        /// Pending records and message for the global confirmation dialog, filled just before
        /// RadWindow.Confirm and consumed in SaveGlobalSchedulerDataProcess.
        /// </summary>
        private List<SchedulerDate> _registerGlobalquiz;
        private string _successMessageGlobalquiz;
        /// <summary>
        /// Same hand-off as the global pair, but for the company confirmation dialog handled by
        /// SaveCompanySchedulerDataProcess.
        /// </summary>
        private List<SchedulerDate> _registerCompanyquiz;
        private string _successMessageCompanyquiz;
        public BackupLimitWindows(IBackupLimitWindowsViewModel backupLimitWindowViewModel, IRepository backupRepository,
            IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {
            InitializeComponent();
            _backupLimitWindowViewModel = backupLimitWindowViewModel;
            _backupRepository = backupRepository;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            this.DataContext = _backupLimitWindowViewModel;
            _token = token;
            // In global mode there is no per-company setting to remove, so the remove button is
            // hidden instead of merely disabled.
            if (_backupLimitWindowViewModel.globalConfiguration) {
                btnRemoveConfiguration.Visibility = Visibility.Hidden;
            } else {
                btnRemoveConfiguration.Visibility = Visibility.Visible;
            }
            _originalData = null;
            // Only the first record decides the toggle state; "1" means the limit is in use, and
            // any other value, including null, leaves it off.
            btnActivateConfiguration.IsChecked = _backupLimitWindowViewModel.schedulerDates[0].BackupsLimitNumberUseConfiguration == "1";
            // IsChecked was just assigned a bool, so .Value cannot be null here; the spin box and
            // remove button follow the toggle.
            limitNumberRad.IsEnabled = btnActivateConfiguration.IsChecked.Value;
            btnRemoveConfiguration.IsEnabled = btnActivateConfiguration.IsChecked.Value;
            _origDataToggle = btnActivateConfiguration.IsChecked.Value;
        }
        /// <summary>
        /// Save button handler. The refresh flag is set before saving, so it holds even when the
        /// save fails. Exceptions that escape Save_backupLimitNumber end up here and show a generic
        /// error alert.
        /// </summary>
        private async void Save_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {
            // Dialogs are owned by the first Topmost window, falling back to the main window when
            // none is topmost; the same pattern is repeated throughout.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try {
                if (updateWindow.IsChecked == true) setRefresh(false);
                else setRefresh(true);
                await Save_backupLimitNumber();
            } catch (Exception ex) {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dialogParameters = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(dialogParameters);
                }));
            };
        }
        /// <summary>
        /// Persists company records with UpdateAsync, then runs a continuation whether or not the
        /// update faulted. The continuation builds tracking records and events, saves them with a
        /// success or failure mark, and shows the matching alert. omitSuccessResponse suppresses
        /// only the success alert, which lets the global flow reset companies silently before its
        /// own message.
        /// </summary>
        private async Task SaveCompanySchedulerData(List<SchedulerDate> register,
            string successMessage = null,
            bool omitSuccessResponse = false)
        {
            // Recupera TopMost Window
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // ContinueWith receives the finished task instead of rethrowing its error, so
            // a.Exception selects the branch below. Unwrap makes the outer await wait for the
            // async lambda itself and not just its start.
            await _backupRepository.UpdateAsync(register).ContinueWith(async (Task a) =>
            {
                List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
                string configKey = "BackupLimitNumber Updating";
                List<TrackingAction> eventProperties = new List<TrackingAction>();
                // One tracking record and one event per company. Errors building a single item are
                // swallowed, so the remaining items are still tracked.
                foreach (var item in register) {
                    try {
                        List<SchedulerDate> lItem = new List<SchedulerDate>();
                        lItem.Add(item);
                        String detail = string.Empty;
                        // Detail examples: flag "0" gives the disabled text; flag "1" with a null
                        // limit gives "Configurar"; flag "1" with limit 5 gives "5".
                        if (item.BackupsLimitNumberUseConfiguration != "1") {
                            detail = $"Configuración por empresa deshabilitada";
                        } else {
                            detail = item.BackupsLimitNumber == null ? $"Configurar" : $"{item.BackupsLimitNumber}";
                        }
                        TrackingConfiguration trackingModel = new TrackingConfiguration
                        {
                            ID = item.GUID,
                            Alias = item.Alias,
                            Name = item.Name,
                            ProductName = item.ProductName,
                            TS = DateTime.Now,
                            Action = "Save BackupLimitNumber",
                            Detail = detail
                        };
                        lTrackingUpdates.Add(trackingModel);
                        TrackingAction eventProperty = new TrackingAction
                        {
                            Timestamp = trackingModel.TS,
                            Action = configKey,
                            Detail = trackingModel.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = trackingModel.Name,
                            CompanyProduct = trackingModel.ProductName,
                            CompanyAlias = trackingModel.Alias,
                        };
                        eventProperties.Add(eventProperty);
                    } catch {
                    }
                }
                // Null only when UpdateAsync completed without faulting.
                if (a.Exception == null) {
                    try {
                        foreach (var item in lTrackingUpdates) {
                            item.Success = "1";
                        }
                        // Tracking failures are swallowed so the user still gets the success alert
                        // for the data that was saved.
                        await _backupRepository.UpdateAsync(lTrackingUpdates);
                        foreach (var item in eventProperties) {
                            item.Success = true;
                            _trackingUtil.TrackEvent(item);
                        }
                    } catch { }
                    if (!omitSuccessResponse) {
                        if (String.IsNullOrEmpty(successMessage)) {
                            successMessage = "¡Se guardó exitosamente!\nNOTA: La configuración de " +
                            "eliminación de respaldos surtirá efecto la próxima ocasión que se genere " +
                            "un respaldo manual o programado.";
                        }
                        // Dialogs are marshalled through the Dispatcher because the continuation
                        // may run off the UI thread. OnConfirm closes this window once the alert
                        // is dismissed.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                            {
                                Content = successMessage,
                                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow,
                                Closed = OnConfirm
                            });
                        }));
                    }
                } else {
                    // Failure path: tracking rows are stored with Success "0" and an error comment
                    // before the error alert is shown.
                    try {
                        foreach (var item in lTrackingUpdates) {
                            item.Success = "0";
                            item.Comment = "Ocurrió un error al guardar.";
                        }
                        await _backupRepository.UpdateAsync(lTrackingUpdates);
                        foreach (var item in eventProperties) {
                            item.Success = false;
                            item.Comments = "Ocurrió un error al guardar.";
                            _trackingUtil.TrackEvent(item);
                        }
                    } catch { }
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Telerik.Windows.Controls.DialogParameters dialogParameters = new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = this.Resources["IconTemplate"] as System.Windows.DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        };
                        RadWindow.Alert(dialogParameters);
                    }));
                }
                return;
            }).Unwrap();
        }
        /// <summary>
        /// When the new global setting is active and at least one company in the main list has its
        /// own active limit, the user is asked whether to override those companies, and saving
        /// continues in SaveGlobalSchedulerDataProcess. Otherwise the global record is saved
        /// directly. In the confirm case this method returns before the user answers.
        /// </summary>
        private async Task SaveGlobalSchedulerDataValidations(List<SchedulerDate> register,
            string successMessage = null)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // Si esta inactivo, no preguntes 
            Boolean asignPreguntar = (register[0].BackupsLimitNumberUseConfiguration == "0" ? false : true);
            if (asignPreguntar && _mainWindowViewModel.SchedulerDates.Count(x => x.BackupsLimitNumberUseConfiguration == "1") > 0) {
                _registerGlobalquiz = register;
                _successMessageGlobalquiz = successMessage;
                RadWindow.Confirm(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = "¿Deseas aplicar el cambio a todas las empresas/BDD, incluyendo a las previamente personalizadas?",
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Closed = SaveGlobalSchedulerDataProcess,
                    Header = "Información",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "No",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
            } else {
                await SaveGlobalSchedulerData(register, successMessage);
            }
            return;
        }
        /// <summary>
        /// Saves immediately unless a previously active company setting is being turned off or the
        /// limit is null. Tracing the condition: originally off and now on, off and off, or on and
        /// on all pass, while on then off fails. Example: originally on, now on, limit 7 saves with
        /// no dialog; originally on, now off always asks for confirmation.
        /// </summary>
        private async Task SaveCompanySchedulerDataValidations(List<SchedulerDate> register,
            string successMessage = null)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            Boolean asignPreguntar = (register[0].BackupsLimitNumberUseConfiguration == "0" ? false : true);
            if (asignPreguntar == _origDataToggle ||
                    !_origDataToggle && asignPreguntar) {
                if (register[0].BackupsLimitNumber != null) {
                    await SaveCompanySchedulerData(register, successMessage);
                    return;
                }
            }
            string msg1 = "Se dejarán de eliminar los respaldos antiguos automáticamente.";
            // When disabling, the wording depends on whether a global limit is active ("1"). If it
            // is, the company is told it will fall under the global setting; otherwise old backups
            // simply stop being removed.
            if (!asignPreguntar) {
                GlobalConfiguration g = await _mainWindowViewModel.GetGlobalConfigurations();
                if (g.GlobalBackupLimitNumerActive == "1") {
                    msg1 = "Ha desactivado una configuración personalizada, se agregará la empresa a la configuración global existente.";
                }
            }
            _registerCompanyquiz = register;
            _successMessageCompanyquiz = successMessage;
            RadWindow.Confirm(new Telerik.Windows.Controls.DialogParameters
            {
                Content = msg1,
                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                Closed = SaveCompanySchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Confirmar",
                CancelButtonContent = "Cancelar",
                Owner = topWindow ?? Application.Current.MainWindow
            });
        }
        /// <summary>
        /// Handles the answer to the global override question. "Sí" resets every company with an
        /// active custom limit to a null limit and flag "0" and saves them without a success alert.
        /// Any other result, including "No" or closing the dialog, skips that reset, but the global
        /// record is still saved with the parked records and message.
        /// </summary>
        private async void SaveGlobalSchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            try {
                if (e.DialogResult == true) {
                    var processedCompanies = _mainWindowViewModel.SchedulerDates
                        .Where(x => x.BackupsLimitNumberUseConfiguration == "1").ToList();
                    // These are the objects held by the main window view model, so the reset is
                    // visible there even before the save finishes.
                    foreach (var item in processedCompanies) {
                        item.BackupsLimitNumber = null;
                        item.BackupsLimitNumberUseConfiguration = "0";
                    }
                    await SaveCompanySchedulerData(processedCompanies, null, true);
                }
                await SaveGlobalSchedulerData(_registerGlobalquiz, _successMessageGlobalquiz);
            } catch (Exception) {
                Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = this.Resources["IconTemplate"] as System.Windows.DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                });
            }
        }
        /// <summary>
        /// Only a confirmed dialog saves; cancelling leaves the repository unchanged.
        /// </summary>
        private async void SaveCompanySchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true) {
                await SaveCompanySchedulerData(_registerCompanyquiz, _successMessageCompanyquiz, false);
            }
        }
        /// <summary>
        /// Builds the global record from the first entry, then chooses between update and insert
        /// depending on whether any global configuration already exists. Tracking is recorded the
        /// same way as for companies. Repository failures inside the try lead to the error branch,
        /// which marks the tracking as failed and shows the error alert.
        /// </summary>
        private async Task SaveGlobalSchedulerData(List<SchedulerDate> register,
            string successMessage = null)
        {
            // Recupera TopMost Window
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            GlobalConfiguration item = new GlobalConfiguration(register[0]);
            List<GlobalConfiguration> globalRegisters = new List<GlobalConfiguration>();
            globalRegisters.Add(item);
            // This read sits outside the try, so a failure here propagates to the caller instead
            // of reaching the error branch below.
            List<GlobalConfiguration> existsGlobalConfiguration = await _backupRepository.GetAllAsync<GlobalConfiguration>();
            List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
            string configKey = "BackupLimitNumber Updating";
            List<TrackingAction> eventProperties = new List<TrackingAction>();
            try {
                foreach (var item2 in register) {
                    try {
                        List<SchedulerDate> lItem = new List<SchedulerDate>();
                        lItem.Add(item2);
                        String detail = string.Empty;
                        if (item2.BackupsLimitNumberUseConfiguration != "1") {
                            detail = $"Configuración global deshabilitada";
                        } else {
                            detail = item2.BackupsLimitNumber == null ? $"Configurar" : $"{item2.BackupsLimitNumber}";
                        }
                        TrackingConfiguration trackingModel = new TrackingConfiguration
                        {
                            ID = item2.GUID,
                            Alias = item2.Alias,
                            Name = item2.Name,
                            ProductName = item2.ProductName,
                            TS = DateTime.Now,
                            Action = "Save BackupLimitNumber",
                            Detail = detail
                        };
                        lTrackingUpdates.Add(trackingModel);
                        TrackingAction eventProperty = new TrackingAction
                        {
                            Timestamp = trackingModel.TS,
                            Action = configKey,
                            Detail = trackingModel.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = trackingModel.Name,
                            CompanyProduct = trackingModel.ProductName,
                            CompanyAlias = trackingModel.Alias,
                        };
                        eventProperties.Add(eventProperty);
                    } catch {
                    }
                }
                // A null or empty result means no global row exists yet, so the record is added;
                // otherwise the existing row is updated.
                if (existsGlobalConfiguration != null && existsGlobalConfiguration.Count > 0) {
                    await _backupRepository.UpdateAsync(globalRegisters);
                } else {
                    await _backupRepository.AddAsync(globalRegisters);
                }
                try {
                    foreach (var item2 in lTrackingUpdates) {
                        item2.Success = "1";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (var item2 in eventProperties) {
                        item2.Success = true;
                        _trackingUtil.TrackEvent(item2);
                    }
                } catch { }
                // Show successMessage
                if (String.IsNullOrEmpty(successMessage)) {
                    successMessage = "¡Se guardó exitosamente!\nNOTA: La configuración de " +
                        "eliminación de respaldos surtirá efecto la próxima ocasión que se genere " +
                        "un respaldo manual o programado.";
                }
                // OnConfirm closes the window after the success alert is acknowledged.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = successMessage,
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));
            } catch (Exception ex) {
                try {
                    foreach (var item2 in lTrackingUpdates) {
                        item2.Success = "0";
                        item2.Comment = "Ocurrió un error al guardar.";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (var item2 in eventProperties) {
                        item2.Success = false;
                        item2.Comments = "Ocurrió un error al guardar.";
                        _trackingUtil.TrackEvent(item2);
                    }
                } catch { }
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dialogParameters = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(dialogParameters);
                }));
            };
        }
        /// <summary>
        /// Makes every record match the first one and then routes to the company or global flow.
        /// Example: records [5,"1"], [null,"0"] and [2,"1"] all become [5,"1"] before validation
        /// and saving.
        /// </summary>
        private async Task SaveData(List<SchedulerDate> register, String successMessage = null)
        {
            // Index 0 is the source of the values, so only later entries are overwritten.
            for (int i = 0, l = register.Count(); i < l; i++) {
                if (i > 0) { //Generales, todo por empresa deben tener los mismos valores
                    register[i].BackupsLimitNumber = register[0].BackupsLimitNumber;
                    register[i].BackupsLimitNumberUseConfiguration = register[0].BackupsLimitNumberUseConfiguration;
                }
            }
            if (!_backupLimitWindowViewModel.globalConfiguration) {
                await SaveCompanySchedulerDataValidations(register, successMessage);
            } else {
                await SaveGlobalSchedulerDataValidations(register, successMessage);
            }
        }
        /// <summary>
        /// Only the first record is checked. A limit of 0 or -2 shows an alert and returns false,
        /// and a limit of 3 returns true. The explicit null test is needed because a lifted
        /// comparison of null with 0 is false.
        /// </summary>
        public bool validLimitNumber(List<SchedulerDate> listscheduler)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            if (listscheduler[0].BackupsLimitNumber <= 0 || listscheduler[0].BackupsLimitNumber == null) {
                RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = $"El número límite de respados '{listscheduler[0].BackupsLimitNumber}' no es válido. Ingrese un valor válido.",
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                return false;
            };
            return true;
        }
        /// <summary>
        /// The list copy still holds the view model's objects, so the alias fix below and the
        /// copying in SaveData change the records the window is bound to. The limit is validated
        /// only when the toggle is on; a disabled setting is saved with whatever limit it has.
        /// </summary>
        private async Task Save_backupLimitNumber()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            List<SchedulerDate> register = _backupLimitWindowViewModel.schedulerDates.ToList();
            string key = register[0].Alias;
            List<SchedulerDate> registerlist = new List<SchedulerDate>();
            if (register[0].BackupsLimitNumberUseConfiguration == "1") {
                if (!validLimitNumber(register)) return;
            }
            // An empty alias is replaced by the company name. A null alias is not equal to "" and
            // is left as it is.
            if (register[0].Alias == "") {
                register[0].Alias = register[0].Name;
            }
            await SaveData(register);
        }

        /// <summary>
        /// Looks up the main list's record that matches the window's first record on GUID, alias,
        /// RFC, name, product and base directory, clears its limit and saves it through SaveData.
        /// If nothing matches, indexing the empty list throws and the click handler shows the error
        /// alert.
        /// </summary>
        private async Task Erase_backupLimitNumber()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            List<SchedulerDate> register = _backupLimitWindowViewModel.schedulerDates.ToList();
            Guid updateguid = register[0].GUID;
            String Alias = register[0].Alias;
            String RFC = register[0].RFC;
            String Name = register[0].Name;
            String productname = register[0].ProductName;
            String directorybase = register[0].DirectoryBase;
            List<SchedulerDate> findItemRegister = null;
            findItemRegister = (
                from a in _mainWindowViewModel.SchedulerDates
                where a.GUID == updateguid && a.Alias == Alias && a.RFC == RFC && a.Name.Equals(Name) && a.ProductName == productname && a.DirectoryBase.Equals(directorybase)
                select a
                ).ToList();
            // A limit of 0 or less means there is nothing to erase. A null limit compares false
            // here, so it goes to the else branch and is saved again as null; a limit of 4 is
            // cleared to null and saved.
            if (findItemRegister[0].BackupsLimitNumber <= 0) {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "No tiene configuración.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));
                return;
            } else {
                findItemRegister[0].BackupsLimitNumber = null;
                await SaveData(findItemRegister, "Se borró la configuración correctamente.");
            }
        }

        /// <summary>
        /// Erase button handler. It sets the refresh flag just like the save handler and turns any
        /// escaping exception into an error alert.
        /// </summary>
        private async void Erase_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try {
                if (updateWindow.IsChecked == true) setRefresh(false);
                else setRefresh(true);
                await Erase_backupLimitNumber();
            } catch (Exception ex) {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Telerik.Windows.Controls.DialogParameters dialogParameters = new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(dialogParameters);
                }));
            };
        }

        /// <summary>
        /// Attached to the success and "no configuration" alerts, so dismissing them also closes
        /// this window.
        /// </summary>
        private void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Reports the refresh value last set by a save or erase click; it stays false if neither
        /// button was used.
        /// </summary>
        public bool getRefresh { get { return refreshParent; } }
        public void setRefresh(bool rp)
        {
            this.refreshParent = rp;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            openLink(sender, e);
        }
        /// <summary>
        /// Opens the link's absolute URI through the shell so the system's default handler takes
        /// it. Handled stops further navigation processing of the event.
        /// </summary>
        private void openLink(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var psi = new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            };
            Process.Start(psi);
            e.Handled = true;
        }
        /// <summary>
        /// Writes flag "1" straight into the view model's first record and re-enables editing. The
        /// limit shown is restored from the value kept by the last uncheck, which is null if there
        /// was none.
        /// </summary>
        private void RadToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            List<SchedulerDate> register = _backupLimitWindowViewModel.schedulerDates.ToList();
            register[0].BackupsLimitNumberUseConfiguration = "1";
            limitNumberRad.IsEnabled = true;
            limitNumberRad.Value = _originalData;
            btnRemoveConfiguration.IsEnabled = true;
        }

        /// <summary>
        /// Writes flag "0" to the first record, keeps the current limit in _originalData and blanks
        /// the spin box. The blank value is what gets saved while the setting is off.
        /// </summary>
        private void RadToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            List<SchedulerDate> register = _backupLimitWindowViewModel.schedulerDates.ToList();
            register[0].BackupsLimitNumberUseConfiguration = "0";
            limitNumberRad.IsEnabled = false;
            _originalData = limitNumberRad.Value;
            limitNumberRad.Value = null;
            btnRemoveConfiguration.IsEnabled = false;
        }

        /// <summary>
        /// Closes without saving. Flag changes that the toggle handlers already wrote into the view
        /// model records are not undone here.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
