/*
 * Code-behind for a WPF control that edits the backup-limit setting, which is how many backups to
 * keep, either for one company or for the global configuration, chosen by the view model's
 * globalConfiguration flag. The save and erase button handlers set the container's refresh flag
 * and then reach SaveData. SaveData copies the first entry's values to the rest and passes them to
 * a company or global validation step. That step may open a Telerik confirm dialog, whose Closed
 * callback picks up the register and message stashed in the quiz fields. Each save writes through
 * IRepository, then writes tracking rows and events, then shows an alert whose OnConfirm close
 * handler shuts the container window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction lógica para BackupLimitContol.xaml
    /// </summary>
    public partial class BackupLimitContol : UserControl
    {
        /// <summary>
        /// Also becomes the DataContext; its schedulerDates[0] is the entry that every read,
        /// validation and toggle change in this control works on, so the list must not be empty.
        /// </summary>
        IBackupLimitWindowsViewModel _backupLimitWindowViewModel;
        IConfigurationWindows _windowContainer;
        IRepository _backupRepository;
        IMainWindowViewModel _mainWindowViewModel;
        ITrackingUtil _trackingUtil;
        IToken _token;
        /// <summary>
        /// Remembers the numeric input's value when the toggle is switched off, so switching it
        /// back on restores it; it starts as null, so a first switch-on leaves the input empty.
        /// </summary>
        double? _originalData;
        /// <summary>
        /// Toggle state when the control was built; SaveCompanySchedulerDataValidations compares
        /// the new state against it to decide whether to ask for confirmation.
        /// </summary>
        bool _origDataToggle;

        /// <summary>
        /// Holds the register and message from SaveGlobalSchedulerDataValidations until the confirm
        /// dialog closes and SaveGlobalSchedulerDataProcess reads them; a later call before the
        /// dialog closes would overwrite them.
        /// </summary>
        List<SchedulerDate> _registerGlobalquiz;
        string _successMessageGlobalquiz;

        /// <summary>
        /// The same hand-off for the company path, read by SaveCompanySchedulerDataProcess after
        /// its confirm dialog closes.
        /// </summary>
        List<SchedulerDate> _registerCompanyquiz;
        string _successMessageCompanyquiz;

        public BackupLimitContol(IBackupLimitWindowsViewModel backupLimitWindowViewModel, IConfigurationWindows windowContainer, IRepository backupRepository, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {
            InitializeComponent();
            _backupLimitWindowViewModel = backupLimitWindowViewModel;
            _windowContainer = windowContainer;
            _backupRepository = backupRepository;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            this.DataContext = _backupLimitWindowViewModel;
            _token = token;

            if (_backupLimitWindowViewModel.globalConfiguration)
            {
                // In global mode the remove button is hidden; Hidden still reserves its layout
                // space, unlike Collapsed.
                this.btnRemoveConfiguration.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btnRemoveConfiguration.Visibility = Visibility.Visible;
            }

            _originalData = null;

            // Only the exact string "1" turns the toggle on; "0", null or any other value leaves
            // it off.
            this.btnActivateConfiguration.IsChecked = _backupLimitWindowViewModel.schedulerDates[0].BackupsLimitNumberUseConfiguration == "1";

            // Input and remove button follow the toggle here, just as the Checked and Unchecked
            // handlers keep them in step later.
            this.limitNumberRad.IsEnabled = this.btnActivateConfiguration.IsChecked.Value;
            this.btnRemoveConfiguration.IsEnabled = this.btnActivateConfiguration.IsChecked.Value;

            _origDataToggle = this.btnActivateConfiguration.IsChecked.Value;
        }

        /// <summary>
        /// Save button handler: checked updateWindow means setRefresh(false), and unchecked or null
        /// means true. Any exception thrown before the first await that yields inside
        /// Save_backupLimitNumber ends in the error alert below.
        /// </summary>
        private async void Save_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {
            // The first Topmost window owns the dialogs, and the main window is the fallback when
            // none is topmost.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                if (this.updateWindow.IsChecked == true)
                {
                    this.setRefresh(false);
                }
                else
                {
                    this.setRefresh(true);
                }

                await this.Save_backupLimitNumber();
            }
            catch (Exception)
            {

                // BeginInvoke runs the alert on the UI thread, and awaiting the
                // DispatcherOperation waits until that action has run.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
        }

        /// <summary>
        /// Company save: writes the register with UpdateAsync, then in the continuation builds one
        /// tracking row and one tracking event per entry, marks them as success or failure by the
        /// save's outcome, stores the rows and sends the events, and shows an alert. The
        /// omitSuccessResponse flag suppresses the success alert; SaveGlobalSchedulerDataProcess
        /// uses it so that only the global save's message appears and OnConfirm closes the window
        /// once.
        /// </summary>
        private async Task SaveCompanySchedulerData(List<SchedulerDate> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // ContinueWith runs for both a completed and a faulted save, so the exception is never
            // thrown to the caller. Success or failure is read from a.Exception instead. The
            // continuation is unwrapped, so the await finishes only when its inner task completes.
            await _backupRepository.UpdateAsync(register).ContinueWith(async (a) =>
            {
                #region Tracking
                // Tracking records are built before the outcome is checked, so the same rows and
                // events serve both branches.
                List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();

                var actionName = "BackupLimitNumber Updating";
                var eventProperties = new List<TrackingAction>();

                foreach (var x in register)
                {
                    // Each entry has its own try, so an entry that throws (for example in a token
                    // call) is left out of tracking while the others are still recorded.
                    try
                    {
                        var configurationDescription = string.Empty;

                        // Detail text: a flag other than "1" gives the disabled text, "1" with a
                        // null number gives "Configurar", and "1" with 7 gives "7".
                        if (x.BackupsLimitNumberUseConfiguration != "1")
                        {
                            configurationDescription = "Configuración por empresa deshabilitada";
                        }
                        else
                        {
                            if (x.BackupsLimitNumber == null)
                            {
                                configurationDescription = "Configurar";
                            }
                            else
                            {
                                configurationDescription = $"{x.BackupsLimitNumber}";
                            }
                        }

                        var configurationTracking = new TrackingConfiguration()
                        {
                            TS = DateTime.Now,
                            Action = "Save BackupLimitNumber",
                            Detail = configurationDescription,
                            ProductName = x.ProductName
                        };

                        configurationTracking.ID = x.GUID;
                        configurationTracking.Alias = x.Alias;
                        configurationTracking.Name = x.Name;

                        lTrackingUpdates.Add(configurationTracking);

                        var configurationEventProperty = new TrackingAction()
                        {
                            Timestamp = configurationTracking.TS,
                            Action = actionName,
                            Detail = configurationTracking.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = configurationTracking.Name,
                            CompanyProduct = configurationTracking.ProductName,
                            CompanyAlias = configurationTracking.Alias
                        };
                        eventProperties.Add(configurationEventProperty);
                    }
                    catch
                    {

                    }
                }

                #endregion

                // A null Exception means UpdateAsync did not fault; a canceled task also has a
                // null Exception, so it takes this branch as well.
                if (a.Exception == null)
                {
                    #region Tracking
                    // Tracking errors are swallowed, so a failed tracking write cannot change
                    // which alert the user sees.
                    try
                    {
                        foreach (var x in lTrackingUpdates)
                            x.Success = "1";
                        await _backupRepository.UpdateAsync(lTrackingUpdates);

                        foreach (var x in eventProperties)
                        {
                            x.Success = true;
                            _trackingUtil.TrackEvent(x, null, false);
                        }
                    }
                    catch
                    {
                    }
                    #endregion

                    if (!omitSuccessResponse)
                    {
                        if (String.IsNullOrEmpty(successMessage))
                            successMessage = "¡Se guardó exitosamente!\nNOTA: La configuración de eliminación de respaldos surtirá efecto la próxima ocasión que se genere un respaldo manual o programado.";

                        // The success alert closes the container through OnConfirm, while the
                        // error alert below has no Closed handler, so the window stays open for
                        // another try.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = successMessage,
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = (topWindow ?? Application.Current.MainWindow),
                                Closed = OnConfirm
                            });
                        }));
                    }
                }
                else
                {
                    #region Tracking
                    try
                    {
                        foreach (var x in lTrackingUpdates)
                        {
                            x.Success = "0";
                            x.Comment = "Ocurrió un error al guardar.";
                        }
                        await _backupRepository.UpdateAsync(lTrackingUpdates);

                        foreach (var x in eventProperties)
                        {
                            x.Success = false;
                            x.Comments = "Ocurrió un error al guardar.";
                            _trackingUtil.TrackEvent(x, null, false);
                        }
                    }
                    catch
                    {
                    }
                    #endregion

                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                            Owner = (topWindow ?? Application.Current.MainWindow)
                        });
                    }));
                }
            }).Unwrap();
        }

        /// <summary>
        /// Global path: saves at once when the global setting is being turned off ("0") or when no
        /// company has its own active setting. Example: flag "1" with two companies flagged "1"
        /// opens the confirm dialog instead, and the save continues in
        /// SaveGlobalSchedulerDataProcess.
        /// </summary>
        private async Task SaveGlobalSchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // The count runs over the main view model's list, so it reflects the per-company
            // settings currently loaded there.
            if (register[0].BackupsLimitNumberUseConfiguration == "0" || _mainWindowViewModel.SchedulerDates.Count(x => x.BackupsLimitNumberUseConfiguration == "1") == 0)
            {
                await SaveGlobalSchedulerData(register, successMessage);
            }
            else
            {
                // Stashed for the dialog's Closed callback, which cannot receive these values
                // directly.
                _registerGlobalquiz = register;
                _successMessageGlobalquiz = successMessage;

                RadWindow.Confirm(new DialogParameters
                {
                    Content = "¿Deseas aplicar el cambio a todas las empresas/BDD, incluyendo a las previamente personalizadas?",
                    Theme = new Office2016TouchTheme(),
                    Closed = SaveGlobalSchedulerDataProcess,
                    Header = "Información",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "No",
                    Owner = (topWindow ?? Application.Current.MainWindow)
                });
            }
        }

        /// <summary>
        /// Company path: saves at once only when the toggle was not switched from on to off and a
        /// number is present. Every other case shows a confirm dialog; switching off with the
        /// global setting active ("1") uses a message saying the company joins the global
        /// configuration.
        /// </summary>
        private async Task SaveCompanySchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // Any value other than "0", including null, counts as on here, while the constructor
            // counts only "1" as on.
            bool newToggle = register[0].BackupsLimitNumberUseConfiguration != "0";
            // This test fails only for on-to-off: true/true, false/false and false/true pass. With
            // a number of 5 the last two save directly, and a null number, as erase produces,
            // always goes to the dialog.
            if (_origDataToggle == newToggle || (!_origDataToggle && newToggle))
            {
                if (register[0].BackupsLimitNumber != null)
                {
                    await SaveCompanySchedulerData(register, successMessage);
                    return;
                }
            }

            var msg1 = "Se dejarán de eliminar los respaldos antiguos automáticamente.";
            if (!newToggle)
            {
                // The global configuration is fetched only when switching off, because only that
                // case changes the message.
                var globalConfiguration = await _mainWindowViewModel.GetGlobalConfigurations();
                if (globalConfiguration.GlobalBackupLimitNumerActive == "1")
                {
                    msg1 = "Ha desactivado una configuración personalizada, se agregará la empresa a la configuración global existente.";
                }
            }

            _registerCompanyquiz = register;
            _successMessageCompanyquiz = successMessage;


            RadWindow.Confirm(new DialogParameters
            {
                Content = msg1,
                Theme = new Office2016TouchTheme(),
                Closed = SaveCompanySchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Confirmar",
                CancelButtonContent = "Cancelar",
                Owner = (topWindow ?? Application.Current.MainWindow)
            });
        }

        /// <summary>
        /// Runs when the global confirm dialog closes. On "Sí" every company with its own active
        /// setting is reset to no number and flag "0" and saved silently. The global save then runs
        /// whether the answer was yes, no or the dialog was closed (DialogResult null), so "No"
        /// keeps the customised companies as they are.
        /// </summary>
        private async void SaveGlobalSchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                // These are the objects held by the main view model, so the reset is visible there
                // even before the save completes.
                var registerList = _mainWindowViewModel.SchedulerDates.Where(x => x.BackupsLimitNumberUseConfiguration == "1").ToList();
                foreach (var item in registerList)
                {
                    item.BackupsLimitNumber = null;
                    item.BackupsLimitNumberUseConfiguration = "0";
                }
                // The success alert is suppressed so that the global save's alert is the only one
                // shown.
                await SaveCompanySchedulerData(registerList, null, true);
            }

            await SaveGlobalSchedulerData(_registerGlobalquiz, _successMessageGlobalquiz);
        }

        private async void SaveCompanySchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            // Cancel or closing the dialog saves nothing and leaves the window open.
            if (e.DialogResult == true)
            {
                await SaveCompanySchedulerData(_registerCompanyquiz, _successMessageCompanyquiz);
            }
        }

        /// <summary>
        /// Global save: builds one GlobalConfiguration from register[0], updates the stored one if
        /// any exists, otherwise adds it, then writes tracking and shows the success alert. Any
        /// exception from the read or the write goes to the catch, which records failure tracking
        /// and shows the error alert.
        /// </summary>
        private async Task SaveGlobalSchedulerData(List<SchedulerDate> register, string successMessage = null)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            var globalConfiguration = new GlobalConfiguration(register[0]);
            var globalRegisters = new List<GlobalConfiguration>();
            globalRegisters.Add(globalConfiguration);

            #region Tracking
            List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();

            var actionName = "BackupLimitNumber Updating";
            var eventProperties = new List<TrackingAction>();
            #endregion

            try
            {
                // Reads all stored global configurations, but only the first is used, for the
                // email-alert fields.
                var existingGlobalConfigurations = await _backupRepository.GetAllAsync<GlobalConfiguration>(null);

                #region Tracking
                foreach (var x in register)
                {
                    try
                    {
                        var configurationDescription = string.Empty;

                        if (x.BackupsLimitNumberUseConfiguration != "1")
                        {
                            configurationDescription = "Configuración global deshabilitada";
                        }
                        else
                        {
                            if (x.BackupsLimitNumber == null)
                            {
                                configurationDescription = "Configurar";
                            }
                            else
                            {
                                configurationDescription = $"{x.BackupsLimitNumber}";
                            }
                        }

                        var configurationTracking = new TrackingConfiguration()
                        {
                            TS = DateTime.Now,
                            Action = "Save BackupLimitNumber",
                            Detail = configurationDescription,
                            ProductName = x.ProductName
                        };

                        configurationTracking.ID = x.GUID;
                        configurationTracking.Alias = x.Alias;
                        configurationTracking.Name = x.Name;

                        lTrackingUpdates.Add(configurationTracking);

                        var configurationEventProperty = new TrackingAction()
                        {
                            Timestamp = configurationTracking.TS,
                            Action = actionName,
                            Detail = configurationTracking.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = configurationTracking.Name,
                            CompanyProduct = configurationTracking.ProductName,
                            CompanyAlias = configurationTracking.Alias
                        };
                        eventProperties.Add(configurationEventProperty);
                    }
                    catch
                    {

                    }
                }
                #endregion

                if (existingGlobalConfigurations != null && existingGlobalConfigurations.Count > 0)
                {
                    // Copies the stored email-alert values onto the new object, so that the update
                    // leaves them as they were instead of taking whatever the constructor set.
                    globalConfiguration.DayEmailAlert = existingGlobalConfigurations[0].DayEmailAlert;
                    globalConfiguration.UTSEmailAlert = existingGlobalConfigurations[0].UTSEmailAlert;

                    await _backupRepository.UpdateAsync(globalRegisters);
                }
                else
                {
                    await _backupRepository.AddAsync(globalRegisters);
                }

                #region Tracking
                // Swallowed here so that a tracking error after a successful write does not reach
                // the outer catch and report the save as failed.
                try
                {
                    foreach (var x in lTrackingUpdates)
                        x.Success = "1";
                    await _backupRepository.UpdateAsync(lTrackingUpdates);

                    foreach (var x in eventProperties)
                    {
                        x.Success = true;
                        _trackingUtil.TrackEvent(x, null, false);
                    }
                }
                catch
                {
                }
                #endregion

                if (String.IsNullOrEmpty(successMessage))
                    successMessage = "¡Se guardó exitosamente!\nNOTA: La configuración de eliminación de respaldos surtirá efecto la próxima ocasión que se genere un respaldo manual o programado.";


                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = successMessage,
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (topWindow ?? Application.Current.MainWindow),
                        Closed = OnConfirm
                    });
                }));
            }
            catch (Exception)
            {
                #region Tracking
                try
                {
                    foreach (var x in lTrackingUpdates)
                    {
                        x.Success = "0";
                        x.Comment = "Ocurrió un error al guardar.";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);

                    foreach (var x in eventProperties)
                    {
                        x.Success = false;
                        x.Comments = "Ocurrió un error al guardar.";
                        _trackingUtil.TrackEvent(x, null, false);
                    }
                }
                catch
                {
                }
                #endregion
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
        }

        /// <summary>
        /// Copies the first entry's number and flag onto every later entry, so all are saved with
        /// one setting. Example: [5,"1"] and [null,"0"] both become 5 and "1". The register then
        /// goes to the company or global validation, chosen by globalConfiguration.
        /// </summary>
        private async Task SaveData(List<SchedulerDate> register, string successMessage = null)
        {
            // Index 0 is the source, so only indexes 1 and up are overwritten.
            for (int i = 0; i < register.Count(); i++)
            {
                if (i > 0)
                {
                    register[i].BackupsLimitNumber = register[0].BackupsLimitNumber;
                    register[i].BackupsLimitNumberUseConfiguration = register[0].BackupsLimitNumberUseConfiguration;
                }
            }

            if (!_backupLimitWindowViewModel.globalConfiguration)
            {
                await SaveCompanySchedulerDataValidations(register, successMessage);
            }
            else
            {
                await SaveGlobalSchedulerDataValidations(register, successMessage);
            }
        }

        /// <summary>
        /// Rejects a null or non-positive number with an alert that shows the value, then returns
        /// false. String.Format shows null as an empty string, so null displays as '' and 0
        /// displays as '0'.
        /// </summary>
        public bool validLimitNumber(List<SchedulerDate> listscheduler)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            if (listscheduler[0].BackupsLimitNumber == null || listscheduler[0].BackupsLimitNumber <= 0)
            {

                RadWindow.Alert(new DialogParameters
                {
                    Content = String.Format("El número límite de respados '{0}' no es válido. Ingrese un valor válido.", listscheduler[0].BackupsLimitNumber),
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = (topWindow ?? Application.Current.MainWindow)
                });
                return false;
            }
            return true;
        }

        private async Task Save_backupLimitNumber()
        {
            // ToList makes a new list, but its items are the view model's own objects, so the
            // changes below affect the view model too.
            List<SchedulerDate> list = _backupLimitWindowViewModel.schedulerDates.ToList();

            // The number is validated only while the setting is on, so switching off saves
            // whatever number is present.
            if (list[0].BackupsLimitNumberUseConfiguration == "1" && !this.validLimitNumber(list))
                return;

            // Only an exactly empty Alias is replaced by Name; a null Alias stays as it is.
            if (list[0].Alias == "")
            {
                list[0].Alias = list[0].Name;
            }

            await SaveData(list);
        }

        /// <summary>
        /// Erase: finds the matching entry in the main view model by GUID, Alias, RFC, Name,
        /// ProductName and DirectoryBase. When its number is zero or negative, an alert closes the
        /// window on dismissal. Otherwise the number is cleared and saved through SaveData with the
        /// erase message. No match makes registerNext[0] throw, and the caller's catch turns that
        /// into the error alert.
        /// </summary>
        private async Task Erase_backupLimitNumber()
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            List<SchedulerDate> list = _backupLimitWindowViewModel.schedulerDates.ToList();
            Guid updateguid = list[0].GUID;
            string Alias = list[0].Alias;
            string RFC = list[0].RFC;
            string Name = list[0].Name;
            string productname = list[0].ProductName;
            string directorybase = list[0].DirectoryBase;
            List<SchedulerDate> registerNext = null;

            registerNext = _mainWindowViewModel.SchedulerDates.Where(q => q.GUID == updateguid && q.Alias == Alias && q.RFC == RFC && q.Name.Equals(Name) && q.ProductName == productname && q.DirectoryBase.Equals(directorybase)).ToList();

            // A lifted comparison with null is false, so an entry whose number is already null
            // takes the else branch, and a null number then sends
            // SaveCompanySchedulerDataValidations to its confirm dialog.
            if (registerNext[0].BackupsLimitNumber <= 0)
            {
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "No tiene configuración.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = (topWindow ?? Application.Current.MainWindow),
                        Closed = OnConfirm
                    });
                }));
            }
            else
            {
                // Changes the main view model's own object; SaveData then copies the null to any
                // further matches.
                registerNext[0].BackupsLimitNumber = null;

                await SaveData(registerNext, "Se borró la configuración correctamente.");
            }
        }

        /// <summary>
        /// Erase button handler, with the same refresh setting and error alert as the save handler.
        /// </summary>
        private async void Erase_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                if (this.updateWindow.IsChecked == true)
                {
                    this.setRefresh(false);
                }
                else
                {
                    this.setRefresh(true);
                }

                await this.Erase_backupLimitNumber();
            }
            catch (Exception)
            {
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
        }

        /// <summary>
        /// Closed handler for the success and "no configuration" alerts: closing the alert also
        /// closes the container window.
        /// </summary>
        private void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            _windowContainer.Close();
        }

        /// <summary>
        /// Passes the refresh flag straight to the container window.
        /// </summary>
        public void setRefresh(bool rp)
        {
            _windowContainer.setRefresh(rp);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            openLink(sender, e);
        }

        /// <summary>
        /// UseShellExecute lets the operating system open the URI with its default handler. It is
        /// needed on .NET Core, where it defaults to false and a URI cannot be started as a
        /// program. Setting Handled keeps WPF from also trying to navigate within the app.
        /// </summary>
        private void openLink(object sender, RequestNavigateEventArgs e)
        {
            var sI = new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            };

            Process.Start(sI);

            e.Handled = true;
        }

        /// <summary>
        /// Turning on sets flag "1" on the edited entry and restores the value saved by the last
        /// switch-off. Example: 10 before switching off brings 10 back; with no earlier switch-off,
        /// null leaves the input empty.
        /// </summary>
        private void RadToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            var list = _backupLimitWindowViewModel.schedulerDates.ToList();
            list[0].BackupsLimitNumberUseConfiguration = "1";
            this.limitNumberRad.IsEnabled = true;
            this.limitNumberRad.Value = _originalData;

            this.btnRemoveConfiguration.IsEnabled = true;
        }

        /// <summary>
        /// Turning off sets flag "0", keeps the current value in _originalData and then clears the
        /// input; the order matters, because clearing first would save null.
        /// </summary>
        private void RadToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var list = _backupLimitWindowViewModel.schedulerDates.ToList();
            list[0].BackupsLimitNumberUseConfiguration = "0";
            this.limitNumberRad.IsEnabled = false;
            _originalData = this.limitNumberRad.Value;
            this.limitNumberRad.Value = null;

            this.btnRemoveConfiguration.IsEnabled = false;
        }

        /// <summary>
        /// Closes the container without running any save path.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            _windowContainer.Close();
        }
    }
}
