/*
 * Lets the user switch a backup-count limit on or off and save one limit value across a view
 * model's file scheduler records. The constructor sets the toggle from the first record, and the
 * toggle handlers enable the number box and stash or restore its value. Saving runs
 * Save_backupLimitNumber, then SaveData copies the first record's limit to every record it saves.
 * SaveCompanySchedulerDataValidations then either saves at once or asks for confirmation first,
 * and SaveCompanySchedulerData writes the records, logs tracking entries and shows the result. A
 * refresh flag is raised when a save starts and is exposed through getRefresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para BackupOtherFilesLimitWindows.xaml
    /// </summary>
    public partial class BackupOtherFilesLimitWindows : Window
    {
        /// <summary>
        /// Set to true when a save or erase starts, whatever the outcome, and read through
        /// getRefresh.
        /// </summary>
        private bool refreshParent = false;
        private ISchedulerOtherFilesViewModel _schedulerOtherFilesViewModel;
        private IRepository _backupRepository;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Holds the number box value while the toggle is off, so switching it back on restores it;
        /// it stays null until the first uncheck.
        /// </summary>
        private double? _originalData;
        /// <summary>
        /// Toggle state at construction. SaveCompanySchedulerDataValidations uses it to decide
        /// whether a non-positive limit needs confirmation.
        /// </summary>
        private bool _origDataToggle = false;
        /// <summary>
        /// Records kept for SaveCompanySchedulerDataProcess, because the confirm dialog's Closed
        /// callback receives only a sender and event args.
        /// </summary>
        private List<MyFilesScheduler> _registerCompanyquiz;
        private string _successMessageCompanyquiz;

        public BackupOtherFilesLimitWindows(
            ISchedulerOtherFilesViewModel schedulerotherfiles,
            IRepository backupRepository,
            ITrackingUtil trackingUtil,
            IToken token)
        {
            InitializeComponent();
            _schedulerOtherFilesViewModel = schedulerotherfiles;
            _backupRepository = backupRepository;
            _trackingUtil = trackingUtil;
            DataContext = _schedulerOtherFilesViewModel;
            _token = token;

            // The toggle starts on only when there is at least one record and the first one's
            // limit is above zero. A null limit compares false and leaves it off.
            var activateToggle = (_schedulerOtherFilesViewModel.MyFilesScheduler.Count() != 0 &&
                                 _schedulerOtherFilesViewModel.MyFilesScheduler[0].BackupsLimitNumber > 0) ? true : false;
            _originalData = null;

            btnActivateConfiguration.IsChecked = activateToggle;
            limitNumberRad.IsEnabled = (bool)btnActivateConfiguration.IsChecked;

            _origDataToggle = (bool)btnActivateConfiguration.IsChecked;
        }

        /// <summary>
        /// Click handler for saving. The refresh flag is raised before the save, so it stays true
        /// even if validation stops the save or the save fails. An exception thrown outside the
        /// repository continuation, such as indexing the first record of an empty list, ends in the
        /// error alert here.
        /// </summary>
        private async void Save_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {

            // Taken before any await, while still on the UI thread, so the alert can be owned by
            // the topmost window, with the main window as fallback.
            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            try
            {
                setRefresh(true);
                await Save_backupLimitNumber();

            }
            catch (Exception)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters()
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
        /// Persists the records, then in a continuation builds one TrackingConfiguration and one
        /// TrackingAction per record and reports the outcome. The outcome is read from a.Exception,
        /// so an UpdateAsync error is not rethrown to the caller. With omitSuccessResponse true the
        /// success alert is skipped, and with it the window close that OnConfirm performs.
        /// </summary>
        private async Task SaveCompanySchedulerData(List<MyFilesScheduler> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            // The continuation runs whether or not UpdateAsync failed; its outcome is read from
            // a.Exception. The continuation is unwrapped, so the await also waits for the tracking
            // and dialog work inside it.
            await this._backupRepository.UpdateAsync(register)
                .ContinueWith(async (a) =>
                {
                    var trackingConfigList = new List<TrackingConfiguration>();
                    string trackingAction = "BackupLimitNumber Updating";
                    var eventProperties = new List<TrackingAction>();

                    foreach (var g in register)
                    {

                        // A record that throws while its entries are built is skipped silently,
                        // and the other records are still logged.
                        try
                        {

                            var addItems = new List<MyFilesScheduler>();
                            addItems.Add(g);

                            var detail = string.Empty;
                            // A null limit fails this lifted comparison and falls to the else
                            // branch. Examples: 0 gives the disabled text, null gives
                            // "Configurar", and 5 gives "5".
                            if (g.BackupsLimitNumber < 1)
                            {
                                detail = "Configuración por empresa deshabilitada";
                            }
                            else
                            {
                                detail = (g.BackupsLimitNumber == null) ? "Configurar" : $"{g.BackupsLimitNumber}";
                            }


                            var trackingConfigOne = new TrackingConfiguration()
                            {
                                TS = System.DateTime.Now,
                                Action = "Save BackupLimitNumber",
                                Detail = detail,
                                ProductName = "FILES",
                                ID = g.ID,
                                Alias = null,
                                Name = g.PathFile
                            };
                            trackingConfigList.Add(trackingConfigOne);

                            
                            // Mirrors the configuration entry and adds the current user from the
                            // token, for the event tracker.
                            var trackingActionEvent = new TrackingAction()
                            {
                                Timestamp = trackingConfigOne.TS,
                                Action = trackingAction,
                                Detail = trackingConfigOne.Detail,
                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),
                                CompanyName = trackingConfigOne.Name,
                                CompanyProduct = trackingConfigOne.ProductName,
                                CompanyAlias = trackingConfigOne.Alias
                            };
                            eventProperties.Add(trackingActionEvent);

                        }

                        catch (Exception)
                        {
                        }
                    }

                    if (a.Exception == null)
                    {
                        // Logging errors are swallowed so they never stop the success alert below.
                        try
                        {
                            foreach (var t in trackingConfigList)
                            {
                                t.Success = "1";
                            }
                            // Tracking entries go through the same repository method as the
                            // records, marked as successful.
                            await this._backupRepository.UpdateAsync(trackingConfigList);

                            foreach (var t in eventProperties)
                            {
                                t.Success = true;
                                _trackingUtil.TrackEvent(t, null, false);
                            }
                        }
                        catch (Exception)
                        {
                        }


                        if (!omitSuccessResponse)
                        {
                            if (string.IsNullOrEmpty(successMessage))
                            {
                                successMessage = "¡Se guardó exitosamente!\nNOTA: La configuración de eliminación de respaldos surtirá efecto la próxima ocasión que se genere un respaldo manual o programado.";
                            }
                            // The continuation is not bound to the UI thread's scheduler, so the
                            // alert is created through the dispatcher. Closing it calls OnConfirm,
                            // which closes this window.
                            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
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

                        // Same logging as the success branch, but marked as failed with a comment.
                        // Its own errors are swallowed so the error alert still shows.
                        try
                        {
                            foreach (var t in trackingConfigList)
                            {
                                t.Success = "0";
                                t.Comment = "Ocurrió un error al guardar.";
                            }
                            await this._backupRepository.UpdateAsync(trackingConfigList);

                            foreach (var t in eventProperties)
                            {
                                t.Success = false;
                                t.Comments = "Ocurrió un error al guardar.";
                                _trackingUtil.TrackEvent(t, null, false);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Unlike the success alert, this one has no Closed handler, so the window
                        // stays open for another try.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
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
        /// Saves straight away when the first record's limit is above zero, or when the toggle
        /// started off and the limit is non-null but zero or below. Otherwise it asks the user to
        /// confirm that old backups will stop being deleted. That covers every null limit, and any
        /// non-positive limit when the toggle started on. Example: toggle started on and limit now
        /// 0 opens the dialog; toggle started off and limit 0 saves directly.
        /// </summary>
        private async Task SaveCompanySchedulerDataValidations(List<MyFilesScheduler> register, string successMessage = null)
        {

            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            if ( (register[0].BackupsLimitNumber > 0) || (_origDataToggle == false && (register[0].BackupsLimitNumber > 0)==false) )
            {
                if (register[0].BackupsLimitNumber != null)
                {
                    await SaveCompanySchedulerData(register, successMessage);
                    return;
                }
            }

            string mostrarMensaje = $"Se dejarán de eliminar los respaldos antiguos automáticamente.";
            // The Closed callback cannot receive these values, so they wait in fields until the
            // user answers.
            _registerCompanyquiz = register;
            _successMessageCompanyquiz = successMessage;
            RadWindow.Confirm(new DialogParameters()
            {
                Content = mostrarMensaje,
                Theme = new Office2016TouchTheme(),
                Closed = SaveCompanySchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Confirmar",
                CancelButtonContent = "Cancelar",
                Owner = (topWindow ?? Application.Current.MainWindow)
            });

        }

        /// <summary>
        /// Runs when the confirm dialog closes. Only an explicit OK (DialogResult true) saves;
        /// Cancel or a null result does nothing.
        /// </summary>
        private async void SaveCompanySchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                await SaveCompanySchedulerData(_registerCompanyquiz, _successMessageCompanyquiz);
            }
        }

        /// <summary>
        /// Copies the first record's limit to every record that will be saved. When PathsFiles is
        /// null or empty, the passed records themselves are aligned; for example, limits 3, 7 and
        /// null become 3, 3 and 3. Otherwise every PathsFiles entry gets the limit, and those
        /// entries are saved in place of the passed list.
        /// </summary>
        private async Task SaveData(List<MyFilesScheduler> register, string successMessage = null)
        {



            if (_schedulerOtherFilesViewModel.PathsFiles == null || _schedulerOtherFilesViewModel.PathsFiles.Count() == 0)
            {
                for (int i = 0; i < register.Count(); i++)
                {
                    if (i > 0)
                    {
                        register[i].BackupsLimitNumber = register[0].BackupsLimitNumber;
                    }
                }

                await SaveCompanySchedulerDataValidations(register, successMessage);

            }
            else
            {
                var c = _schedulerOtherFilesViewModel.PathsFiles.Count();
                for (int i = 0; i < c; i++)
                {
                    _schedulerOtherFilesViewModel.PathsFiles[i].BackupsLimitNumber = register[0].BackupsLimitNumber;
                }

                var register2 = _schedulerOtherFilesViewModel.PathsFiles.ToList();
                await SaveCompanySchedulerDataValidations(register2, successMessage);

            }


        }

        /// <summary>
        /// Accepts the first record's limit only when it is non-null and above zero. Otherwise it
        /// shows an error alert quoting the value and returns false. It runs before any await in
        /// the save path, so the alert is shown directly on the UI thread.
        /// </summary>
        public bool validLimitNumber(List<MyFilesScheduler> listscheduler)
        {
            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            if (listscheduler[0].BackupsLimitNumber == null || listscheduler[0].BackupsLimitNumber <= 0)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = $"El número límite de respados '{listscheduler[0].BackupsLimitNumber}' no es válido. Ingrese un valor válido.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = (topWindow ?? Application.Current.MainWindow)
                });

                return false;
            }
            else
            {
                return true;
            }
        }

        private async Task Save_backupLimitNumber()
        {

            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            var listscheduler = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
            var listscheduler2 = new List<MyFilesScheduler>();
            // Validation applies only with the toggle on. With the toggle off the records go to
            // SaveData as they are, and a null or non-positive limit is then handled by the
            // confirmation step.
            if (btnActivateConfiguration.IsChecked == true && !validLimitNumber(listscheduler)) { return; } 
            await SaveData(listscheduler);
        }

        private async Task Erase_backupLimitNumber()
        {
            var register = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
            var ID_ = register[0].ID;
            var pathfile = register[0].PathFile;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Click handler that raises the refresh flag and shows the error alert if
        /// Erase_backupLimitNumber throws.
        /// </summary>
        private async void Erase_backupLimitNumber_refresh(object sender, RoutedEventArgs e)
        {

            Window topWindow = Application.Current.Windows
                                    .Cast<Window>()
                                    .FirstOrDefault(win => win.Topmost);

            try
            {
                setRefresh(true);
                await Erase_backupLimitNumber();

            }
            catch (Exception)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters()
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
        /// Closed handler of the success alert, so the window closes only after the user dismisses
        /// it.
        /// </summary>
        private void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Read-only view of the refresh flag that setRefresh changes.
        /// </summary>
        public bool getRefresh
        {
            get
            {
                return refreshParent;
            }
        }
        public void setRefresh(bool rp)
        {
            refreshParent = rp;
        }


        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            openLink(sender, e);
        }

        /// <summary>
        /// Hands the link's absolute URI to the shell so the system's default handler opens it, and
        /// marks the event handled so the Hyperlink does not navigate on its own. UseShellExecute
        /// must be true for a URI, because without it Process.Start looks for an executable by that
        /// name.
        /// </summary>
        private void openLink(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var ps = new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            };
            Process.Start(ps);
            e.Handled = true;
        }

        /// <summary>
        /// Re-enables the number box and restores the value saved at the last uncheck. If the
        /// toggle has not been switched off since the window opened, that value is null.
        /// </summary>
        private void RadToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {

            var listscheduler = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();

            limitNumberRad.IsEnabled = true;
            limitNumberRad.Value = _originalData;
        }

        /// <summary>
        /// Stashes the current value before clearing it, so the box shows empty while off. Example:
        /// 5 is kept in _originalData, the box becomes null, and switching back on shows 5 again.
        /// </summary>
        private void RadToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {

            var listscheduler = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();

            limitNumberRad.IsEnabled = false;
            _originalData = limitNumberRad.Value;
            limitNumberRad.Value = null;
        }

        /// <summary>
        /// Closes without saving and without changing the refresh flag.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
